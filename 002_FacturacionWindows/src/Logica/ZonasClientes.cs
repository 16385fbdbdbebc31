/*
 * Manages client zone records, each a name plus insert and modify audit fields, by running stored
 * procedures through a connection object owned by each instance. Each method puts every property
 * into a SqlParameter on the connection's command, sets the procedure name and calls the matching
 * execute method. It then copies the outcome into DT, IdGenerado or FilasAfectadas. Insert and
 * update send a blank name as null and any other name trimmed and uppercased, while query and
 * delete pass Nombre exactly as set.
 */
using System;
using System.Data;

namespace Logica
{
  public class ZonasClientes
    {
        #region propiedades
        /// <summary>
        /// Each instance keeps its own connection object, and all four methods add parameters to
        /// its command.
        /// </summary>
        Datos.Conexion objConexion = new Datos.Conexion();

        #region primitivos
        /// <summary>
        /// Initialized empty, so callers reading DT before ConsultarZonasClientes get zero rows
        /// instead of null.
        /// </summary>
        private DataTable _dt = new DataTable();
        public DataTable DT
        {
            get { return _dt; }
            set { _dt = value; }
        }

        /// <summary>
        /// -1 until IngresarZonasClientes copies in the id the connection reports.
        /// </summary>
        private int _idGenerado = -1;
        public int IdGenerado
        {
            get { return _idGenerado; }
            set { _idGenerado = value; }
        }

        /// <summary>
        /// -1 until the modify or delete method stores the connection's affected-row count, which
        /// separates "not run" from 0 rows.
        /// </summary>
        private int _filasAfectadas = -1;
        public int FilasAfectadas
        {
            get { return _filasAfectadas; }
            set { _filasAfectadas = value; }
        }
        #endregion

        #region atributos
        /// <summary>
        /// Every attribute starts null. Null values are sent as null parameter values, which
        /// ADO.NET treats as arguments not supplied.
        /// </summary>
        private int? _id = null;
        private string _nombre = null;
        private int? _idUsuarioInserto = null;
        private DateTime? _fechaInserto = null;
        private int? _idUsuarioModifico = null;
        private DateTime? _fechaModifico = null;
        #endregion
        #endregion

        #region getter y setter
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

        #endregion

        #region metodos
        /// <summary>
        /// Passes all six attributes as filters without trimming or case change, then replaces DT
        /// with the connection's result table.
        /// </summary>
        public void ConsultarZonasClientes()
        {
            string Sp = "ConsultarZonasClientes";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Nombre", Nombre));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = Sp;
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }

        /// <summary>
        /// Parameters are added, then the procedure is named and run, and only then is IdGenerado
        /// read from the connection.
        /// </summary>
        public void IngresarZonasClientes()
        {
            string Sp = "IngresarZonasClientes";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));
            // A null, empty or whitespace-only name is sent as null. Any other name is trimmed and
            // uppercased with the current culture, so "  zona norte " becomes "ZONA NORTE".
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Nombre", Nombre != null && Nombre.Trim()!= "" ? Nombre.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = Sp;
            objConexion.InsertarComandoSP();
            IdGenerado = objConexion.IdGenerado;
        }

        /// <summary>
        /// Sends the same six parameters with the same name normalization as the insert, and
        /// records the affected-row count in FilasAfectadas.
        /// </summary>
        public void ModificarZonasClientes()
        {
            string Sp = "ModificarZonasClientes";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Nombre", Nombre != null && Nombre.Trim()!= "" ? Nombre.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = Sp;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Nombre is passed untouched here, so " norte" is sent as " norte" rather than the "NORTE"
        /// the insert would send. The row count is copied into FilasAfectadas.
        /// </summary>
        public void EliminarZonasClientes()
        {
            string Sp = "EliminarZonasClientes";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Nombre", Nombre));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = Sp;
            objConexion.EliminarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }
        #endregion
    }
}
