/*
 * Carries one ListasPrecios record (Id, Nombre and audit fields) plus the query-only filters
 * NombreExacto and IdEmpleado. It passes them to the database through this instance's own
 * Datos.Conexion. ConsultarListasPrecios, IngresarListasPrecios, ModificarListasPrecios and
 * EliminarListasPrecios each add SqlParameters from the current property values to
 * objConexion.ObjComando, set SpName, call the matching Conexion method and copy DT, IdGenerado or
 * FilasAfectadas back. The insert and modify trim and upper-case Nombre and send blank as null,
 * while the query and delete send it as set.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Logica
{
    public class ListasPrecios
    {
        /// <summary>
        /// Empty table until ConsultarListasPrecios runs, then the table objConexion returns from
        /// that query.
        /// </summary>
        public DataTable DT
        {
            get { return _dt; }
            set { _dt = value; }
        }

        public int IdGenerado
        {
            get { return _idGenerado; }
            set { _idGenerado = value; }
        }

        public int FilasAfectadas
        {
            get { return _filasAfectadas; }
            set { _filasAfectadas = value; }
        }

        public int? Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Nombre
        {
            get { return _nombre; }
            set { _nombre = value; }
        }

        /// <summary>
        /// Sent only by ConsultarListasPrecios, as a parameter separate from Nombre and with no
        /// trimming or case change.
        /// </summary>
        public string NombreExacto
        {
            get { return _nombreExacto; }
            set { _nombreExacto = value; }
        }

        /// <summary>
        /// Also query-only: no write method in this class sends it.
        /// </summary>
        public int? IdEmpleado
        {
            get { return _idEmpleado; }
            set { _idEmpleado = value; }
        }

        public int? IdUsuarioInserto
        {
            get { return _idUsuarioInserto; }
            set { _idUsuarioInserto = value; }
        }

        public DateTime? FechaInserto
        {
            get { return _fechaInserto; }
            set { _fechaInserto = value; }
        }

        public int? IdUsuarioModifico
        {
            get { return _idUsuarioModifico; }
            set { _idUsuarioModifico = value; }
        }

        public DateTime? FechaModifico
        {
            get { return _fechaModifico; }
            set { _fechaModifico = value; }
        }

        /// <summary>
        /// Shared by all four methods; IdGenerado and FilasAfectadas stay -1 until a method copies
        /// a result back from it.
        /// </summary>
        private Datos.Conexion objConexion = new Datos.Conexion();
        private DataTable _dt = new DataTable();
        private int _idGenerado = -1;
        private int _filasAfectadas = -1;
        private int? _id = null;
        private string _nombre = null;
        private string _nombreExacto = null;
        private int? _idEmpleado = null;
        private int? _idUsuarioInserto = null;
        private DateTime? _fechaInserto = null;
        private int? _idUsuarioModifico = null;
        private DateTime? _fechaModifico = null;

        /// <summary>
        /// Sends eight parameters, including both Nombre and NombreExacto unmodified, then stores
        /// the query result in DT.
        /// </summary>
        public void ConsultarListasPrecios()
        {
            string comando = "ConsultarListasPrecios";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NombreExacto", NombreExacto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleado", IdEmpleado));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = comando;
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }

        /// <summary>
        /// Sends six parameters and leaves out NombreExacto and IdEmpleado. It runs
        /// InsertarComandoSP and keeps the IdGenerado that objConexion reports.
        /// </summary>
        public void IngresarListasPrecios()
        {
            string comando = "IngresarListasPrecios";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            // "  general " is sent as "GENERAL", while null, empty or whitespace-only Nombre is
            // sent as null.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre != null && Nombre.Trim() != "" ? Nombre.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = comando;
            objConexion.InsertarComandoSP();
            _idGenerado = objConexion.IdGenerado;
        }

        /// <summary>
        /// Same six parameters and Nombre rule as the insert, but run through ModificarComandoSP,
        /// with the reported row count stored in FilasAfectadas.
        /// </summary>
        public void ModificarListasPrecios()
        {
            string comando = "ModificarListasPrecios";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre != null && Nombre.Trim() != "" ? Nombre.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = comando;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Sends Nombre exactly as set, without the trim and upper-case used by insert and modify,
        /// and stores the reported row count in FilasAfectadas.
        /// </summary>
        public void EliminarListasPrecios()
        {
            string comando = "EliminarListasPrecios";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = comando;
            objConexion.EliminarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }
    }
}
