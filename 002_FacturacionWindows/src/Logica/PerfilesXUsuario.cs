/*
 * Holds one link between a user and a profile and runs its query, insert, update and delete
 * procedures. Each method copies all seven nullable properties into SqlParameters on the command
 * owned by this instance's Datos.Conexion, sets SpName and calls the matching Conexion method.
 * Queries leave their rows in DT, inserts leave the new key in IdGenerado, and updates and deletes
 * leave the affected-row count in FilasAfectadas. No value is transformed on the way, so the
 * procedure receives exactly what the caller set.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Logica
{
    public class PerfilesXUsuario
    {
        //declaracion de variables
        private Datos.Conexion objConexion = new Datos.Conexion();
        /// <summary>
        /// Empty until ConsultarPerfilesXUsuario assigns the table Conexion produced.
        /// </summary>
        private DataTable _dt = new DataTable();
        /// <summary>
        /// -1 until IngresarPerfilesXUsuario copies the key reported by Conexion.
        /// </summary>
        private int _idGenerado = -1;
        /// <summary>
        /// -1 until an update or delete copies the count reported by Conexion.
        /// </summary>
        private int _filasAfectadas = -1;
        /// <summary>
        /// Left null when unset; a null SqlParameter value is sent as not supplied, so the
        /// procedure's default applies.
        /// </summary>
        private int? _id = null;
        private int? _idUsuario = null;
        private int? _idPerfil = null;
        private int? _idUsuarioInserto = null;
        /// <summary>
        /// Backing field for FechaInserto despite its capitalized name.
        /// </summary>
        private DateTime? _FechaInserto = null;
        private int? _idUsuarioModifico = null;
        private DateTime? _fechaModifico = null;


        #region Accesos
        public DataTable DT { get => _dt; set => _dt = value; }
        public int IdGenerado { get => _idGenerado; set => _idGenerado = value; }
        public int FilasAfectadas { get => _filasAfectadas; set => _filasAfectadas = value; }

        public int? Id { get => _id; set => _id = value; }
        public int? IdUsuario { get => _idUsuario; set => _idUsuario = value; }
        public int? IdPerfil { get => _idPerfil; set => _idPerfil = value; }
        public int? IdUsuarioInserto { get => _idUsuarioInserto; set => _idUsuarioInserto = value; }
        public DateTime? FechaInserto { get => _FechaInserto; set => _FechaInserto = value; }
        public int? IdUsuarioModifico { get => _idUsuarioModifico; set => _idUsuarioModifico = value; }
        public DateTime? FechaModifico { get => _fechaModifico; set => _fechaModifico = value; }


        #endregion

        #region Metodos
        public void ConsultarPerfilesXUsuario()
        {
            string NombreSP = "ConsultarPerfilesXUsuario";
            // The full set of seven parameters is sent on every call, set or not, so each
            // procedure must accept all of these names.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuario", IdUsuario));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdPerfil", IdPerfil));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));


            objConexion.SpName = NombreSP;
            objConexion.ConsultarComandoSP();
            // DT now refers to the table Conexion holds, not to a copy built here.
            DT = objConexion.DT;
        }
        public void IngresarPerfilesXUsuario()
        {
            string NombreSP = "IngresarPerfilesXUsuario";
            // Id is passed on insert too; if left null it reaches the procedure as not supplied.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuario", IdUsuario));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdPerfil", IdPerfil));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));


            objConexion.SpName = NombreSP;
            objConexion.InsertarComandoSP();
            // Stores the new key in the field behind IdGenerado.
            _idGenerado = objConexion.IdGenerado;
        }
        public void ModificarPerfilesXUsuario()
        {
            string NombreSP = "ModificarPerfilesXUsuario";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuario", IdUsuario));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdPerfil", IdPerfil));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));


            objConexion.SpName = NombreSP;
            objConexion.ModificarComandoSP();
            // The count from Conexion replaces the -1 start value, or the count from an earlier
            // call on this instance.
            FilasAfectadas = objConexion.FilasAfectadas;
        }
        public void EliminarPerfilesXUsuario()
        {
            string NombreSP = "EliminarPerfilesXUsuario";
            // The delete sends the same seven values as the other methods, so each property set on
            // the instance still reaches the procedure.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuario", IdUsuario));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdPerfil", IdPerfil));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = NombreSP;
            objConexion.EliminarComandoSP();
            // Callers read FilasAfectadas after the call to learn how many links were removed.
            FilasAfectadas = objConexion.FilasAfectadas;
        }


        #endregion

    }
}
