/*
 * Carries a record of Id, Nombre, the Prestaciones and FechaFinConocida flags and two audit pairs
 * to four stored procedures for query, insert, update and delete. Each method adds the same eight
 * SqlParameters, in the same order, to the command of this instance's Datos.Conexion. It then sets
 * SpName, runs the matching Conexion call and copies one result back into DT, IdGenerado or
 * FilasAfectadas. Only the insert and update normalize Nombre by trimming and upper-casing it; the
 * query and delete send it unchanged.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Logica
{
    public class TiposContrato
    {
        /// <summary>
        /// Each TiposContrato owns one Conexion that all four methods use.
        /// </summary>
        Datos.Conexion objConexion = new Datos.Conexion();
        /// <summary>
        /// DT starts empty, and IdGenerado and FilasAfectadas start at -1, so before any call of
        /// the matching kind a caller reads these defaults, not null or 0.
        /// </summary>
        private DataTable _dt              = new DataTable();
        private int       _idGenerado      = -1;
        private int       _filasAfectadas  = -1;
        private int?      _id              = null;
        private string    _nombre          = null;
        /// <summary>
        /// Both flags are bool?, so null, meaning not set on this object, can be sent as well as
        /// true or false.
        /// </summary>
        private bool?     _prestaciones    = null;
        private bool?     _fechaFinConocida = null;
        private int?      _idUsuarioInserto  = null;
        private DateTime? _fechaInserto      = null;
        private int?      _idUsuarioModifico = null;
        private DateTime? _fechaModifico     = null;
        public DataTable DT             { get => _dt;               set => _dt               = value; }
        public int IdGenerado           { get => _idGenerado;       set => _idGenerado       = value; }
        public int FilasAfectadas       { get => _filasAfectadas;   set => _filasAfectadas   = value; }
        public int? Id                  { get => _id;               set => _id               = value; }
        public string Nombre            { get => _nombre;           set => _nombre           = value; }
        public bool? Prestaciones       { get => _prestaciones;     set => _prestaciones     = value; }
        public bool? FechaFinConocida   { get => _fechaFinConocida; set => _fechaFinConocida = value; }
        public int? IdUsuarioInserto    { get => _idUsuarioInserto;  set => _idUsuarioInserto  = value; }
        public DateTime? FechaInserto   { get => _fechaInserto;      set => _fechaInserto      = value; }
        public int? IdUsuarioModifico   { get => _idUsuarioModifico; set => _idUsuarioModifico = value; }
        public DateTime? FechaModifico  { get => _fechaModifico;     set => _fechaModifico     = value; }

        /// <summary>
        /// Queries through ConsultarTiposContrato using all eight properties, with Nombre sent as
        /// typed, and leaves the returned table in DT.
        /// </summary>
        public void ConsultarTiposContrato()
        {
            String spName = "ConsultarTiposContrato";
            var ObjLocal_TiposContrato = objConexion.ObjComando;
            ObjLocal_TiposContrato.Parameters.Add(new SqlParameter("Id", Id));
            ObjLocal_TiposContrato.Parameters.Add(new SqlParameter("Nombre", Nombre));
            ObjLocal_TiposContrato.Parameters.Add(new SqlParameter("Prestaciones", Prestaciones));
            ObjLocal_TiposContrato.Parameters.Add(new SqlParameter("FechaFinConocida", FechaFinConocida));
            ObjLocal_TiposContrato.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            ObjLocal_TiposContrato.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            ObjLocal_TiposContrato.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            ObjLocal_TiposContrato.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = spName;
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }

        /// <summary>
        /// Inserts through IngresarTiposContrato and stores the key reported by Conexion in
        /// IdGenerado.
        /// </summary>
        public void IngresarTiposContrato()
        {
            String spName = "IngresarTiposContrato";
            var ObjLocal_TiposContrato = objConexion.ObjComando;
            ObjLocal_TiposContrato.Parameters.Add(new SqlParameter("Id", Id));
            // Only null maps to null here. '  temporal ' becomes 'TEMPORAL', and an all-space name
            // becomes an empty string rather than null, unlike Servicios, which turns blank text
            // into null. ToUpper follows the current culture.
            ObjLocal_TiposContrato.Parameters.Add(new SqlParameter("Nombre", Nombre != null ? Nombre.Trim().ToUpper() : null));
            ObjLocal_TiposContrato.Parameters.Add(new SqlParameter("Prestaciones", Prestaciones));
            ObjLocal_TiposContrato.Parameters.Add(new SqlParameter("FechaFinConocida", FechaFinConocida));
            ObjLocal_TiposContrato.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            ObjLocal_TiposContrato.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            ObjLocal_TiposContrato.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            ObjLocal_TiposContrato.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = spName;
            objConexion.InsertarComandoSP();
            IdGenerado = objConexion.IdGenerado;
        }

        /// <summary>
        /// Updates through ModificarTiposContrato with the same parameters and Nombre normalization
        /// as the insert, and copies the reported row count into FilasAfectadas.
        /// </summary>
        public void ModificarTiposContrato()
        {
            String spName = "ModificarTiposContrato";
            var ObjLocal_TiposContrato = objConexion.ObjComando;
            ObjLocal_TiposContrato.Parameters.Add(new SqlParameter("Id", Id));
            ObjLocal_TiposContrato.Parameters.Add(new SqlParameter("Nombre", Nombre != null ? Nombre.Trim().ToUpper() : null));
            ObjLocal_TiposContrato.Parameters.Add(new SqlParameter("Prestaciones", Prestaciones));
            ObjLocal_TiposContrato.Parameters.Add(new SqlParameter("FechaFinConocida", FechaFinConocida));
            ObjLocal_TiposContrato.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            ObjLocal_TiposContrato.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            ObjLocal_TiposContrato.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            ObjLocal_TiposContrato.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = spName;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Deletes through EliminarTiposContrato, sending the whole record. Nombre goes out
        /// untrimmed, so it may differ in case or spacing from a value saved through the insert or
        /// update, both of which upper-case it.
        /// </summary>
        public void EliminarTiposContrato()
        {
            String spName = "EliminarTiposContrato";
            var ObjLocal_TiposContrato = objConexion.ObjComando;
            ObjLocal_TiposContrato.Parameters.Add(new SqlParameter("Id", Id));
            ObjLocal_TiposContrato.Parameters.Add(new SqlParameter("Nombre", Nombre));
            ObjLocal_TiposContrato.Parameters.Add(new SqlParameter("Prestaciones", Prestaciones));
            ObjLocal_TiposContrato.Parameters.Add(new SqlParameter("FechaFinConocida", FechaFinConocida));
            ObjLocal_TiposContrato.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            ObjLocal_TiposContrato.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            ObjLocal_TiposContrato.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            ObjLocal_TiposContrato.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = spName;
            objConexion.EliminarComandoSP();
            // FilasAfectadas is shared with ModificarTiposContrato, so it holds the count of
            // whichever of the two ran last on this instance.
            FilasAfectadas = objConexion.FilasAfectadas;
        }
    }
}
