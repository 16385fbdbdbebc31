/*
 * Wraps one profile record and its stored procedures. Callers set the nullable properties, then
 * call one method. That method copies each property into a SqlParameter on the command held by
 * this instance's Datos.Conexion, names the procedure in SpName and runs it through the matching
 * Conexion call. Results land in one of three slots: DT for queries, IdGenerado for inserts, and
 * FilasAfectadas for updates and deletes. The Conexion, and with it the command, is created once
 * per instance, so every method called on one instance adds its parameters to that same command
 * object.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Logica
{
    public class Perfiles
    {
        //declaracion de variables
        private Datos.Conexion objConexion = new Datos.Conexion();
        /// <summary>
        /// Starts as an empty table, so DT is not null before the first query unless a caller
        /// assigns null; a query replaces it with the table Conexion exposes.
        /// </summary>
        private DataTable _dt = new DataTable();
        /// <summary>
        /// -1 means no insert has run on this instance yet; of the methods here, only
        /// IngresarPerfiles writes it.
        /// </summary>
        private int _idGenerado = -1;
        /// <summary>
        /// -1 until ModificarPerfiles or EliminarPerfiles copies the row count reported by
        /// Conexion.
        /// </summary>
        private int _filasAfectadas = -1;
        /// <summary>
        /// Nullable so an unset value reaches SqlParameter as a plain null; ADO.NET then treats
        /// that parameter as not supplied, and the procedure falls back to its own default for it.
        /// </summary>
        private int? _id = null;
        private string _nombre = null;
        private int? _idEmpresa = null;
        private int? _idEmpleadoInserto = null;
        private DateTime? _fechaInserto = null;
        private int? _idEmpleadoModifico = null;
        private DateTime? _fechaModifico = null;
        /// <summary>
        /// Only ConsultarPerfiles sends this value; the insert, update and delete methods never
        /// pass it.
        /// </summary>
        private string _nombreExacto = null;


        #region Accesos
        public DataTable DT { get => _dt; set => _dt = value; }
        public int IdGenerado { get => _idGenerado; set => _idGenerado = value; }
        public int FilasAfectadas { get => _filasAfectadas; set => _filasAfectadas = value; }

        public int? Id { get => _id; set => _id = value; }
        public string Nombre { get => _nombre; set => _nombre = value; }
        public int? IdEmpresa { get => _idEmpresa; set => _idEmpresa = value; }
        public int? IdEmpleadoInserto { get => _idEmpleadoInserto; set => _idEmpleadoInserto = value; }
        public DateTime? FechaInserto { get => _fechaInserto; set => _fechaInserto = value; }
        public int? IdEmpleadoModifico { get => _idEmpleadoModifico; set => _idEmpleadoModifico = value; }
        public DateTime? FechaModifico { get => _fechaModifico; set => _fechaModifico = value; }
        public string NombreExacto { get => _nombreExacto; set => _nombreExacto = value; }


        #endregion

        #region Metodos
        public void ConsultarPerfiles()
        {
            string NombreSP = "ConsultarPerfiles";
            // Every property is sent whether or not it was set, so the procedure must declare all
            // eight of these names.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoInserto", IdEmpleadoInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoModifico", IdEmpleadoModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NombreExacto", NombreExacto));


            objConexion.SpName = NombreSP;
            objConexion.ConsultarComandoSP();
            // Keeps the reference Conexion holds after the query; whatever DT pointed to before is
            // no longer reachable from this object.
            DT = objConexion.DT;
        }
        public void IngresarPerfiles()
        {
            string NombreSP = "IngresarPerfiles";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            // Trims and upper-cases the name before it is stored, e.g. "  caja " becomes "CAJA". A
            // null Nombre stays null through the ?. chain instead of throwing, and ToUpper follows
            // the current culture.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre?.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoInserto", IdEmpleadoInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoModifico", IdEmpleadoModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));


            objConexion.SpName = NombreSP;
            objConexion.InsertarComandoSP();
            // Writes the backing field directly, so reading IdGenerado afterwards gives the key
            // Conexion reported for the new row.
            _idGenerado = objConexion.IdGenerado;
        }
        public void ModificarPerfiles()
        {
            string NombreSP = "ModificarPerfiles";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            // Same normalization as the insert, so an edited name is stored in the same trimmed,
            // upper-case form.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre?.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoInserto", IdEmpleadoInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoModifico", IdEmpleadoModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));


            objConexion.SpName = NombreSP;
            objConexion.ModificarComandoSP();
            // Copies the count Conexion reports; callers read FilasAfectadas to see how many rows
            // the update touched.
            FilasAfectadas = objConexion.FilasAfectadas;
        }
        public void EliminarPerfiles()
        {
            string NombreSP = "EliminarPerfiles";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            // Unlike the insert and update, the name is passed exactly as set, without trimming or
            // upper-casing.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoInserto", IdEmpleadoInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoModifico", IdEmpleadoModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = NombreSP;
            objConexion.EliminarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Sends only the name and company filters, so every other property on the instance is
        /// ignored by this query; the resulting rows replace DT.
        /// </summary>
        public void ConsultarPerfilesNombreRepetidoSinEmpresa()
        {
            string NombreSP = "ConsultarPerfilesNombreRepetidoSinEmpresa";
            // The name goes as set here, not trimmed or upper-cased the way IngresarPerfiles
            // stores it.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));

            objConexion.SpName = NombreSP;
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }


        #endregion

    }
}
