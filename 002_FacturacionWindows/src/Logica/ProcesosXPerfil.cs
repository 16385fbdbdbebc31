/*
 * Holds one link between a profile and a process and drives its four stored procedures. A caller
 * fills the nullable properties and calls one method. That method sends all seven values as
 * SqlParameters on the command of this instance's Datos.Conexion, names the procedure through
 * SpName and runs the matching Conexion call. The outcome goes to DT for a query, IdGenerado for
 * an insert, or FilasAfectadas for an update or delete. Every method shares the single Conexion
 * created with the instance, so its command is reused across calls.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Logica
{
    public class ProcesosXPerfil
    {
        //declaracion de variables
        private Datos.Conexion objConexion = new Datos.Conexion();
        /// <summary>
        /// Empty table at first; ConsultarProcesosXPerfil swaps in the table returned through
        /// Conexion.
        /// </summary>
        private DataTable _dt = new DataTable();
        /// <summary>
        /// -1 until IngresarProcesosXPerfil records the key Conexion reports.
        /// </summary>
        private int _idGenerado = -1;
        /// <summary>
        /// -1 until an update or delete records the row count Conexion reports.
        /// </summary>
        private int _filasAfectadas = -1;
        /// <summary>
        /// Null means not set; such a value is passed as an unsupplied parameter, letting the
        /// procedure apply its default.
        /// </summary>
        private int? _id = null;
        private int? _idPerfil = null;
        private int? _idProceso = null;
        private int? _idUsuarioInserto = null;
        private DateTime? _fechaInserto = null;
        private int? _idUsuarioModifico = null;
        private DateTime? _fechaModifico = null;


        #region Accesos
        public DataTable DT { get => _dt; set => _dt = value; }
        public int IdGenerado { get => _idGenerado; set => _idGenerado = value; }
        public int FilasAfectadas { get => _filasAfectadas; set => _filasAfectadas = value; }

        public int? Id { get => _id; set => _id = value; }
        public int? IdPerfil { get => _idPerfil; set => _idPerfil = value; }
        public int? IdProceso { get => _idProceso; set => _idProceso = value; }
        public int? IdUsuarioInserto { get => _idUsuarioInserto; set => _idUsuarioInserto = value; }
        public DateTime? FechaInserto { get => _fechaInserto; set => _fechaInserto = value; }
        public int? IdUsuarioModifico { get => _idUsuarioModifico; set => _idUsuarioModifico = value; }
        public DateTime? FechaModifico { get => _fechaModifico; set => _fechaModifico = value; }


        #endregion

        #region Metodos
        public void ConsultarProcesosXPerfil()
        {
            string NombreSP = "ConsultarProcesosXPerfil";
            // Unset properties are still added, with a null value, rather than left out of the
            // parameter list.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdPerfil", IdPerfil));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProceso", IdProceso));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));


            objConexion.SpName = NombreSP;
            objConexion.ConsultarComandoSP();
            // Points DT at the table Conexion filled, so later changes to that table show through
            // DT.
            DT = objConexion.DT;
        }
        public void IngresarProcesosXPerfil()
        {
            string NombreSP = "IngresarProcesosXPerfil";
            // No value is checked or normalized before sending; validation, if any, rests with the
            // procedure.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdPerfil", IdPerfil));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProceso", IdProceso));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));


            objConexion.SpName = NombreSP;
            objConexion.InsertarComandoSP();
            // Writes the backing field, so IdGenerado reports the new key once this returns.
            _idGenerado = objConexion.IdGenerado;
        }
        public void ModificarProcesosXPerfil()
        {
            string NombreSP = "ModificarProcesosXPerfil";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdPerfil", IdPerfil));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProceso", IdProceso));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));


            objConexion.SpName = NombreSP;
            objConexion.ModificarComandoSP();
            // The reported count overwrites any earlier value in FilasAfectadas.
            FilasAfectadas = objConexion.FilasAfectadas;
        }
        public void EliminarProcesosXPerfil()
        {
            string NombreSP = "EliminarProcesosXPerfil";
            // The same seven parameters go to the delete procedure, so filters set for an earlier
            // query on this instance are still sent.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdPerfil", IdPerfil));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProceso", IdProceso));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = NombreSP;
            objConexion.EliminarComandoSP();
            // FilasAfectadas tells the caller how many profile–process links the delete removed.
            FilasAfectadas = objConexion.FilasAfectadas;
        }


        #endregion

    }
}
