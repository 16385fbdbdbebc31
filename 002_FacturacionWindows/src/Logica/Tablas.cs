/*
 * Wraps a record with an Id, a Nombre and two audit pairs, and passes it to four stored
 * procedures: ConsultarTablas, IngresarTablas, ModificarTablas and EliminarTablas. Each method
 * adds the same six SqlParameters, in the same order, to the command of this instance's
 * Datos.Conexion. It then sets the procedure name, runs the matching Conexion call and copies back
 * one result: DT for the query, IdGenerado for the insert, and FilasAfectadas for the update and
 * delete. Unlike Servicios and TiposContrato, no method here trims or upper-cases Nombre.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Logica
{
    public class Tablas
    {
        /// <summary>
        /// One Conexion per Tablas instance; all four methods go through it.
        /// </summary>
        Datos.Conexion objConexion = new Datos.Conexion();
        private DataTable _dt = new DataTable();
        /// <summary>
        /// -1 until IngresarTablas, ModificarTablas or EliminarTablas copies a result in;
        /// FilasAfectadas is shared by update and delete, so it holds whichever of the two ran
        /// last.
        /// </summary>
        private int _idGenerado = -1;
        private int _filasAfectadas = -1;
        /// <summary>
        /// A null property becomes a parameter with a null Value, which ADO.NET leaves unsupplied
        /// rather than sending as SQL NULL.
        /// </summary>
        private int? _id = null;
        private String _nombre = null;
        private int? _idEmpleadoInserto = null;
        private DateTime? _FechaInserto = null;
        private int? _idEmpleadoModifico = null;
        private DateTime? _FechaModifico = null;
        public DataTable DT { get => _dt; set => _dt = value; }
        public int IdGenerado { get => _idGenerado; set => _idGenerado = value; }
        public int FilasAfectadas { get => _filasAfectadas; set => _filasAfectadas = value; }
        public int? Id { get => _id; set => _id = value; }
        public string Nombre { get => _nombre; set => _nombre = value; }
        public int? IdEmpleadoInserto { get => _idEmpleadoInserto; set => _idEmpleadoInserto = value; }
        public DateTime? FechaInserto { get => _FechaInserto; set => _FechaInserto = value; }
        public int? IdEmpleadoModifico { get => _idEmpleadoModifico; set => _idEmpleadoModifico = value; }
        public DateTime? FechaModifico { get => _FechaModifico; set => _FechaModifico = value; }

        /// <summary>
        /// Sends all six properties as parameters and exposes the returned table through DT.
        /// </summary>
        public void ConsultarTablas()
        {
            String spName = "ConsultarTablas";
            var ObjLocal_Tablas = objConexion.ObjComando;
            ObjLocal_Tablas.Parameters.Add(new SqlParameter("Id", Id));
            ObjLocal_Tablas.Parameters.Add(new SqlParameter("Nombre", Nombre));
            ObjLocal_Tablas.Parameters.Add(new SqlParameter("IdEmpleadoInserto", IdEmpleadoInserto));
            ObjLocal_Tablas.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            ObjLocal_Tablas.Parameters.Add(new SqlParameter("IdEmpleadoModifico", IdEmpleadoModifico));
            ObjLocal_Tablas.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = spName;
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }

        /// <summary>
        /// Nombre is sent exactly as set, spaces and case included.
        /// </summary>
        public void IngresarTablas()
        {
            String spName = "IngresarTablas";
            var ObjLocal_Tablas = objConexion.ObjComando;
            ObjLocal_Tablas.Parameters.Add(new SqlParameter("Id", Id));
            ObjLocal_Tablas.Parameters.Add(new SqlParameter("Nombre", Nombre));
            ObjLocal_Tablas.Parameters.Add(new SqlParameter("IdEmpleadoInserto", IdEmpleadoInserto));
            ObjLocal_Tablas.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            ObjLocal_Tablas.Parameters.Add(new SqlParameter("IdEmpleadoModifico", IdEmpleadoModifico));
            ObjLocal_Tablas.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = spName;
            objConexion.InsertarComandoSP();
            IdGenerado = objConexion.IdGenerado;
        }

        /// <summary>
        /// Updates through ModificarTablas; the insert audit fields are sent as well, holding
        /// whatever the caller left in them.
        /// </summary>
        public void ModificarTablas()
        {
            String spName = "ModificarTablas";
            var ObjLocal_Tablas = objConexion.ObjComando;
            ObjLocal_Tablas.Parameters.Add(new SqlParameter("Id", Id));
            ObjLocal_Tablas.Parameters.Add(new SqlParameter("Nombre", Nombre));
            ObjLocal_Tablas.Parameters.Add(new SqlParameter("IdEmpleadoInserto", IdEmpleadoInserto));
            ObjLocal_Tablas.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            ObjLocal_Tablas.Parameters.Add(new SqlParameter("IdEmpleadoModifico", IdEmpleadoModifico));
            ObjLocal_Tablas.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = spName;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Deletes through EliminarTablas, sending the full record rather than only Id; the
        /// procedure decides which parameters it uses.
        /// </summary>
        public void EliminarTablas()
        {
            String spName = "EliminarTablas";
            var ObjLocal_Tablas = objConexion.ObjComando;
            ObjLocal_Tablas.Parameters.Add(new SqlParameter("Id", Id));
            ObjLocal_Tablas.Parameters.Add(new SqlParameter("Nombre", Nombre));
            ObjLocal_Tablas.Parameters.Add(new SqlParameter("IdEmpleadoInserto", IdEmpleadoInserto));
            ObjLocal_Tablas.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            ObjLocal_Tablas.Parameters.Add(new SqlParameter("IdEmpleadoModifico", IdEmpleadoModifico));
            ObjLocal_Tablas.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = spName;
            objConexion.EliminarComandoSP();
            // A later ModificarTablas on this instance overwrites this count, and the reverse.
            FilasAfectadas = objConexion.FilasAfectadas;
        }
    }
}
