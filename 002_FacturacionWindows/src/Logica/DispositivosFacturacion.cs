/*
 * Stores and retrieves billing-device records through four stored procedures, with the instance
 * properties acting as both filter and values. Each method adds one parameter per property to the
 * command held by the shared Conexion, sets the procedure name, calls the matching Conexion
 * operation, and copies back a DataTable, a generated id or an affected-row count. Insert and
 * modify trim and upper-case the text fields and send blank ones as null; query and delete send
 * every value as given. Parameters are added without first clearing the command.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Datos;

namespace Logica
{
    public class DispositivosFacturacion
    {
        #region "Atributos"
        /// <summary>
        /// One Conexion per instance, shared by all four methods, so every method writes parameters
        /// into the same command object.
        /// </summary>
        Conexion objConexion = new Conexion();
        private DataTable _dt = new DataTable();
        /// <summary>
        /// Stays -1 until IngresarDispositivosFacturacion copies the id reported by Conexion.
        /// </summary>
        private int _idGenerado = -1;
        /// <summary>
        /// Stays -1 until a modify or delete copies the affected-row count.
        /// </summary>
        private int _filasAfectadas = -1;
        /// <summary>
        /// Every value field starts as null. A SqlParameter whose Value is null counts as not
        /// supplied, so the procedure uses its declared default or fails if it has none.
        /// </summary>
        private int? _id = null;
        private string _nombreLogico = null;
        private string _nombreLogicoExacto = null;
        private string _serial = null;
        private string _establecimientoComercial = null;
        private string _ubicacionEnEstablecimientoComercial = null;
        private int? _idUsuarioInserto = null;
        private DateTime? _fechaInserto = null;
        private int? _idUsuarioModifico = null;
        private DateTime? _fechaModifico = null;
        #endregion
        #region "Propiedades"
        public DataTable DT { get { return _dt; } set { _dt = value; } }
        public int IdGenerado { get { return _idGenerado; } set { _idGenerado = value; } }
        public int FilasAfectadas { get { return _filasAfectadas; } set { _filasAfectadas = value; } }
        public int? Id { get { return _id; } set { _id = value; } }
        public string NombreLogico { get { return _nombreLogico; } set { _nombreLogico = value; } }
        /// <summary>
        /// Only ConsultarDispositivosFacturacion sends this value; insert, modify and delete leave
        /// it out.
        /// </summary>
        public string NombreLogicoExacto { get { return _nombreLogicoExacto; } set { _nombreLogicoExacto = value; } }
        public string Serial { get { return _serial; } set { _serial = value; } }
        public string EstablecimientoComercial { get { return _establecimientoComercial; } set { _establecimientoComercial = value; } }
        public string UbicacionEnEstablecimientoComercial { get { return _ubicacionEnEstablecimientoComercial; } set { _ubicacionEnEstablecimientoComercial = value; } }
        public int? IdUsuarioInserto { get { return _idUsuarioInserto; } set { _idUsuarioInserto = value; } }
        public DateTime? FechaInserto { get { return _fechaInserto; } set { _fechaInserto = value; } }
        public int? IdUsuarioModifico { get { return _idUsuarioModifico; } set { _idUsuarioModifico = value; } }
        public DateTime? FechaModifico { get { return _fechaModifico; } set { _fechaModifico = value; } }
        #endregion
        #region "Metodos"
        /// <summary>
        /// Sends every property unchanged as a filter, including NombreLogicoExacto. DT is then
        /// replaced by the table that Conexion filled, so the earlier table is no longer referenced
        /// here.
        /// </summary>
        public void ConsultarDispositivosFacturacion()
        {
            String SpName = "ConsultarDispositivosFacturacion";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NombreLogico", NombreLogico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NombreLogicoExacto", NombreLogicoExacto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Serial", Serial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("EstablecimientoComercial", EstablecimientoComercial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("UbicacionEnEstablecimientoComercial", UbicacionEnEstablecimientoComercial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = SpName;
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }
        /// <summary>
        /// Id is sent even on insert. Text fields are trimmed and upper-cased with the current
        /// culture, so " caja 1 " becomes "CAJA 1". A value of only spaces becomes null and is
        /// treated as not supplied.
        /// </summary>
        public void IngresarDispositivosFacturacion()
        {
            String SpName = "IngresarDispositivosFacturacion";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NombreLogico", (NombreLogico != null && NombreLogico.Trim() != "") ? NombreLogico.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Serial", (Serial != null && Serial.Trim() != "") ? Serial.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("EstablecimientoComercial", (EstablecimientoComercial != null && EstablecimientoComercial.Trim() != "") ? EstablecimientoComercial.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("UbicacionEnEstablecimientoComercial", (UbicacionEnEstablecimientoComercial != null && UbicacionEnEstablecimientoComercial.Trim() != "") ? UbicacionEnEstablecimientoComercial.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = SpName;
            objConexion.InsertarComandoSP();
            // Writes the field directly, which has the same effect as the IdGenerado setter.
            _idGenerado = objConexion.IdGenerado;
        }
        /// <summary>
        /// Applies the same trim, upper-case and blank-to-null rules as the insert, so the stored
        /// values are normalized the same way. FilasAfectadas reports how many rows the procedure
        /// changed.
        /// </summary>
        public void ModificarDispositivosFacturacion()
        {
            String SpName = "ModificarDispositivosFacturacion";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NombreLogico", (NombreLogico != null && NombreLogico.Trim() != "") ? NombreLogico.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Serial", (Serial != null && Serial.Trim() != "") ? Serial.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("EstablecimientoComercial", (EstablecimientoComercial != null && EstablecimientoComercial.Trim() != "") ? EstablecimientoComercial.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("UbicacionEnEstablecimientoComercial", (UbicacionEnEstablecimientoComercial != null && UbicacionEnEstablecimientoComercial.Trim() != "") ? UbicacionEnEstablecimientoComercial.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = SpName;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }
        /// <summary>
        /// Unlike modify, the text values go out untrimmed and unchanged in case, and
        /// NombreLogicoExacto is not sent. Matching on these values depends on how the procedure
        /// compares them.
        /// </summary>
        public void EliminarDispositivosFacturacion()
        {
            String SpName = "EliminarDispositivosFacturacion";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NombreLogico", NombreLogico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Serial", Serial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("EstablecimientoComercial", EstablecimientoComercial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("UbicacionEnEstablecimientoComercial", UbicacionEnEstablecimientoComercial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = SpName;
            objConexion.EliminarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }
        #endregion
    }
}
