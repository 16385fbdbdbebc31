/*
 * Holds one service record as nullable properties and moves it to and from the database through
 * three stored procedures. A caller sets the properties it needs, then calls ConsultarServicios,
 * IngresarServicios or ModificarServicios. Each method adds one SqlParameter per property to the
 * command exposed by this instance's Datos.Conexion, sets the procedure name and runs it. It then
 * copies one result back: the table into DT, the new key into IdGenerado, or the row count into
 * FilasAfectadas. The two write methods trim and upper-case the three text fields before sending
 * them, while the query sends every value exactly as set.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Logica
{
    public class Servicios
    {
        /// <summary>
        /// Each Servicios instance creates and keeps its own Datos.Conexion, and every method of
        /// that instance works through this same object.
        /// </summary>
        Datos.Conexion objConexion = new Datos.Conexion();
        /// <summary>
        /// DT reads as an empty table, not null, until ConsultarServicios or a caller assigns it.
        /// </summary>
        private DataTable _dt = new DataTable();
        /// <summary>
        /// -1 is the starting value; among the methods here, only IngresarServicios writes
        /// IdGenerado and only ModificarServicios writes FilasAfectadas below.
        /// </summary>
        private int _idGenerado = -1;
        private int _filasAfectadas = -1;
        /// <summary>
        /// Every record field is nullable and starts as null, so a property the caller never sets
        /// becomes a parameter whose Value is null. ADO.NET does not send such a parameter as SQL
        /// NULL but leaves it unsupplied, and the procedure decides what that means.
        /// </summary>
        private int?       _id                  = null;
        private int?       _idEmpresa           = null;
        private string     _codigo              = null;
        private string     _nombre              = null;
        private string     _observaciones       = null;
        private decimal?   _iva                 = null;
        private decimal?   _utilidad            = null;
        private decimal?   _precioCosto         = null;
        private decimal?   _precioVenta         = null;
        private bool?      _activo              = null;
        private int?       _idFamiliaServicios  = null;
        private decimal?   _impuestoConsumo     = null;
        private bool?      _documentoRequerido  = null;
        private bool?      _porFecha            = null;
        private int?       _idUsuarioInserto    = null;
        private DateTime?  _fechaInserto        = null;
        private int?       _idUsuarioModifico   = null;
        private DateTime?  _fechaModifico       = null;
        /// <summary>
        /// Sent only by ConsultarServicios; neither write method passes it.
        /// </summary>
        private string     _codigoExacto        = null;
        public DataTable DT { get => _dt; set => _dt = value; }
        public int IdGenerado { get => _idGenerado; set => _idGenerado = value; }
        public int FilasAfectadas { get => _filasAfectadas; set => _filasAfectadas = value; }
        public int? Id                  { get => _id;                  set => _id                  = value; }
        public int? IdEmpresa           { get => _idEmpresa;           set => _idEmpresa           = value; }
        public string Codigo            { get => _codigo;              set => _codigo              = value; }
        public string Nombre            { get => _nombre;              set => _nombre              = value; }
        public string Observaciones     { get => _observaciones;       set => _observaciones       = value; }
        public decimal? Iva             { get => _iva;                 set => _iva                 = value; }
        public decimal? Utilidad        { get => _utilidad;            set => _utilidad            = value; }
        public decimal? PrecioCosto     { get => _precioCosto;         set => _precioCosto         = value; }
        public decimal? PrecioVenta     { get => _precioVenta;         set => _precioVenta         = value; }
        public bool? Activo             { get => _activo;              set => _activo              = value; }
        public int? IdFamiliaServicios  { get => _idFamiliaServicios;  set => _idFamiliaServicios  = value; }
        public decimal? ImpuestoConsumo { get => _impuestoConsumo;     set => _impuestoConsumo     = value; }
        public bool? DocumentoRequerido { get => _documentoRequerido;  set => _documentoRequerido  = value; }
        public bool? PorFecha           { get => _porFecha;            set => _porFecha            = value; }
        public int? IdUsuarioInserto    { get => _idUsuarioInserto;    set => _idUsuarioInserto    = value; }
        public DateTime? FechaInserto   { get => _fechaInserto;        set => _fechaInserto        = value; }
        public int? IdUsuarioModifico   { get => _idUsuarioModifico;   set => _idUsuarioModifico   = value; }
        public DateTime? FechaModifico  { get => _fechaModifico;       set => _fechaModifico       = value; }
        public string CodigoExacto      { get => _codigoExacto;        set => _codigoExacto        = value; }

        /// <summary>
        /// Runs the ConsultarServicios procedure with the properties as parameters and leaves the
        /// result in DT. Text values go out exactly as the caller set them, without the trimming
        /// and upper-casing the write methods apply, so ' corte' is sent with its leading space and
        /// lower case.
        /// </summary>
        public void ConsultarServicios()
        {
            String spName = "ConsultarServicios";
            var ObjLocal_ConsultarServicios = objConexion.ObjComando;
            ObjLocal_ConsultarServicios.Parameters.Add(new SqlParameter("Id",                  Id));
            ObjLocal_ConsultarServicios.Parameters.Add(new SqlParameter("IdEmpresa",           IdEmpresa));
            ObjLocal_ConsultarServicios.Parameters.Add(new SqlParameter("Codigo",              Codigo));
            ObjLocal_ConsultarServicios.Parameters.Add(new SqlParameter("Nombre",              Nombre));
            ObjLocal_ConsultarServicios.Parameters.Add(new SqlParameter("Observaciones",       Observaciones));
            ObjLocal_ConsultarServicios.Parameters.Add(new SqlParameter("Iva",                 Iva));
            ObjLocal_ConsultarServicios.Parameters.Add(new SqlParameter("Utilidad",            Utilidad));
            ObjLocal_ConsultarServicios.Parameters.Add(new SqlParameter("PrecioCosto",         PrecioCosto));
            ObjLocal_ConsultarServicios.Parameters.Add(new SqlParameter("PrecioVenta",         PrecioVenta));
            ObjLocal_ConsultarServicios.Parameters.Add(new SqlParameter("Activo",              Activo));
            ObjLocal_ConsultarServicios.Parameters.Add(new SqlParameter("ImpuestoConsumo",     ImpuestoConsumo));
            ObjLocal_ConsultarServicios.Parameters.Add(new SqlParameter("DocumentoRequerido",  DocumentoRequerido));
            ObjLocal_ConsultarServicios.Parameters.Add(new SqlParameter("PorFecha",            PorFecha));
            ObjLocal_ConsultarServicios.Parameters.Add(new SqlParameter("IdUsuarioInserto",    IdUsuarioInserto));
            ObjLocal_ConsultarServicios.Parameters.Add(new SqlParameter("FechaInserto",        FechaInserto));
            ObjLocal_ConsultarServicios.Parameters.Add(new SqlParameter("IdUsuarioModifico",   IdUsuarioModifico));
            ObjLocal_ConsultarServicios.Parameters.Add(new SqlParameter("FechaModifico",       FechaModifico));
            // This query sends CodigoExacto and does not send IdFamiliaServicios, the reverse of
            // IngresarServicios and ModificarServicios, so setting IdFamiliaServicios does not
            // change what this method sends.
            ObjLocal_ConsultarServicios.Parameters.Add(new SqlParameter("CodigoExacto",        CodigoExacto));
            // SpName is assigned after all parameters are added and just before the run call; the
            // other methods follow the same order.
            objConexion.SpName = spName;
            objConexion.ConsultarComandoSP();
            // DT now refers to whatever table the connection object exposes after the run, so a
            // caller reads results only after this method returns.
            DT = objConexion.DT;
        }

        /// <summary>
        /// Inserts a service through the IngresarServicios procedure and stores the key reported by
        /// the connection object in IdGenerado. Id is sent too, as whatever the caller set.
        /// </summary>
        public void IngresarServicios()
        {
            String spName = "IngresarServicios";
            var ObjLocal_IngresarServicios = objConexion.ObjComando;
            ObjLocal_IngresarServicios.Parameters.Add(new SqlParameter("Id",                  Id));
            ObjLocal_IngresarServicios.Parameters.Add(new SqlParameter("IdEmpresa",           IdEmpresa));
            // Blank text becomes null, and other text is trimmed and upper-cased with the current
            // culture. For example, null or '   ' is sent as null, while '  corte fino ' is sent
            // as 'CORTE FINO'. The test trims twice, once to check and once to build the value,
            // and Nombre and Observaciones below follow the same rule.
            ObjLocal_IngresarServicios.Parameters.Add(new SqlParameter("Codigo",              Codigo              != null && Codigo.Trim() != ""              ? Codigo.Trim().ToUpper()              : null));
            ObjLocal_IngresarServicios.Parameters.Add(new SqlParameter("Nombre",              Nombre              != null && Nombre.Trim() != ""              ? Nombre.Trim().ToUpper()              : null));
            ObjLocal_IngresarServicios.Parameters.Add(new SqlParameter("Observaciones",       Observaciones       != null && Observaciones.Trim() != ""       ? Observaciones.Trim().ToUpper()       : null));
            ObjLocal_IngresarServicios.Parameters.Add(new SqlParameter("Iva",                 Iva));
            ObjLocal_IngresarServicios.Parameters.Add(new SqlParameter("Utilidad",            Utilidad));
            ObjLocal_IngresarServicios.Parameters.Add(new SqlParameter("PrecioCosto",         PrecioCosto));
            ObjLocal_IngresarServicios.Parameters.Add(new SqlParameter("PrecioVenta",         PrecioVenta));
            ObjLocal_IngresarServicios.Parameters.Add(new SqlParameter("Activo",              Activo));
            ObjLocal_IngresarServicios.Parameters.Add(new SqlParameter("IdFamiliaServicios",  IdFamiliaServicios));
            ObjLocal_IngresarServicios.Parameters.Add(new SqlParameter("ImpuestoConsumo",     ImpuestoConsumo));
            ObjLocal_IngresarServicios.Parameters.Add(new SqlParameter("DocumentoRequerido",  DocumentoRequerido));
            ObjLocal_IngresarServicios.Parameters.Add(new SqlParameter("PorFecha",            PorFecha));
            // Both audit pairs, the inserting user and date and the modifying user and date, are
            // sent as set; nothing here fills in the current time or user.
            ObjLocal_IngresarServicios.Parameters.Add(new SqlParameter("IdUsuarioInserto",    IdUsuarioInserto));
            ObjLocal_IngresarServicios.Parameters.Add(new SqlParameter("FechaInserto",        FechaInserto));
            ObjLocal_IngresarServicios.Parameters.Add(new SqlParameter("IdUsuarioModifico",   IdUsuarioModifico));
            ObjLocal_IngresarServicios.Parameters.Add(new SqlParameter("FechaModifico",       FechaModifico));
            objConexion.SpName        = spName;
            objConexion.InsertarComandoSP();
            // IdGenerado keeps -1 from initialization until this line runs; after it, the value is
            // whatever Conexion.IdGenerado holds, which this class does not check.
            IdGenerado                = objConexion.IdGenerado;
        }

        /// <summary>
        /// Updates a service through the ModificarServicios procedure with the same parameter list
        /// and text normalization as IngresarServicios, and records the row count reported by the
        /// connection object in FilasAfectadas.
        /// </summary>
        public void ModificarServicios()
        {
            String spName = "ModificarServicios";
            var ObjLocal_ModificarServicios = objConexion.ObjComando;
            // Id is sent as set, including null when the caller never assigned it.
            ObjLocal_ModificarServicios.Parameters.Add(new SqlParameter("Id",                  Id));
            ObjLocal_ModificarServicios.Parameters.Add(new SqlParameter("IdEmpresa",           IdEmpresa));
            ObjLocal_ModificarServicios.Parameters.Add(new SqlParameter("Codigo",              Codigo              != null && Codigo.Trim() != ""              ? Codigo.Trim().ToUpper()              : null));
            ObjLocal_ModificarServicios.Parameters.Add(new SqlParameter("Nombre",              Nombre              != null && Nombre.Trim() != ""              ? Nombre.Trim().ToUpper()              : null));
            ObjLocal_ModificarServicios.Parameters.Add(new SqlParameter("Observaciones",       Observaciones       != null && Observaciones.Trim() != ""       ? Observaciones.Trim().ToUpper()       : null));
            ObjLocal_ModificarServicios.Parameters.Add(new SqlParameter("Iva",                 Iva));
            ObjLocal_ModificarServicios.Parameters.Add(new SqlParameter("Utilidad",            Utilidad));
            ObjLocal_ModificarServicios.Parameters.Add(new SqlParameter("PrecioCosto",         PrecioCosto));
            ObjLocal_ModificarServicios.Parameters.Add(new SqlParameter("PrecioVenta",         PrecioVenta));
            ObjLocal_ModificarServicios.Parameters.Add(new SqlParameter("Activo",              Activo));
            ObjLocal_ModificarServicios.Parameters.Add(new SqlParameter("IdFamiliaServicios",  IdFamiliaServicios));
            ObjLocal_ModificarServicios.Parameters.Add(new SqlParameter("ImpuestoConsumo",     ImpuestoConsumo));
            ObjLocal_ModificarServicios.Parameters.Add(new SqlParameter("DocumentoRequerido",  DocumentoRequerido));
            ObjLocal_ModificarServicios.Parameters.Add(new SqlParameter("PorFecha",            PorFecha));
            ObjLocal_ModificarServicios.Parameters.Add(new SqlParameter("IdUsuarioInserto",    IdUsuarioInserto));
            ObjLocal_ModificarServicios.Parameters.Add(new SqlParameter("FechaInserto",        FechaInserto));
            ObjLocal_ModificarServicios.Parameters.Add(new SqlParameter("IdUsuarioModifico",   IdUsuarioModifico));
            ObjLocal_ModificarServicios.Parameters.Add(new SqlParameter("FechaModifico",       FechaModifico));
            objConexion.SpName      = spName;
            objConexion.ModificarComandoSP();
            // Until this line runs, FilasAfectadas reads -1 on this instance.
            FilasAfectadas          = objConexion.FilasAfectadas;
        }
    }
}
