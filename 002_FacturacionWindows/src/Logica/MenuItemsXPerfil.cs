/*
 * Maps a record holding an IdMenuItem and an IdPerfil to four stored procedure calls, following
 * the same flow as MenuItems. Callers set the nullable properties; one method then adds all seven
 * as SqlParameters to the command of this instance's Datos.Conexion, sets the procedure name and
 * runs it. The query fills DT, the insert fills IdGenerado, and the update and delete fill
 * FilasAfectadas. With no text fields, every method sends the values exactly as set, so the four
 * parameter lists are identical. They differ only in the procedure name and the Conexion method
 * called.
 */
using System;
using System.Data;

namespace Logica
{
    public class MenuItemsXPerfil
    {
        /// <summary>
        /// One Conexion per instance; all four methods add their parameters to its command, and
        /// property values stay set between calls.
        /// </summary>
        Datos.Conexion objConexion = new Datos.Conexion();
        private DataTable _dt = new DataTable();
        /// <summary>
        /// Stays -1 until IngresarMenuItemsXPerfil copies objConexion.IdGenerado into it.
        /// </summary>
        private Int32 _idGenerado = -1;
        /// <summary>
        /// Stays -1 until the update or delete method copies objConexion.FilasAfectadas into it.
        /// Both share this field, so it holds the count from whichever ran last.
        /// </summary>
        private Int32 _filasAfectadas = -1;
        /// <summary>
        /// A null in any of these fields becomes a parameter with a null Value. SqlClient does not
        /// send such a parameter, so the procedure's default for it is used.
        /// </summary>
        private Int32? _id = null;
        private Int32? _idMenuItem = null;
        private Int32? _idPerfil = null;
        private Int32? _idUsuarioInserto = null;
        private DateTime? _fechaInserto = null;
        private Int32? _idUsuarioModifico = null;
        private DateTime? _fechaModifico = null;

        /// <summary>
        /// Starts as an empty DataTable and is replaced only by ConsultarMenuItemsXPerfil.
        /// </summary>
        public DataTable DT
        {
            get
            {
                return _dt;
            }

            set
            {
                _dt = value;
            }
        }

        public Int32 IdGenerado
        {
            get
            {
                return _idGenerado;
            }

            set
            {
                _idGenerado = value;
            }
        }

        public Int32 FilasAfectadas
        {
            get
            {
                return _filasAfectadas;
            }

            set
            {
                _filasAfectadas = value;
            }
        }

        public Int32? Id
        {
            get
            {
                return _id;
            }

            set
            {
                _id = value;
            }
        }

        public Int32? IdMenuItem
        {
            get
            {
                return _idMenuItem;
            }

            set
            {
                _idMenuItem = value;
            }
        }

        public Int32? IdPerfil
        {
            get
            {
                return _idPerfil;
            }

            set
            {
                _idPerfil = value;
            }
        }

        public Int32? IdUsuarioInserto
        {
            get
            {
                return _idUsuarioInserto;
            }

            set
            {
                _idUsuarioInserto = value;
            }
        }

        public DateTime? FechaInserto
        {
            get
            {
                return _fechaInserto;
            }

            set
            {
                _fechaInserto = value;
            }
        }

        public Int32? IdUsuarioModifico
        {
            get
            {
                return _idUsuarioModifico;
            }

            set
            {
                _idUsuarioModifico = value;
            }
        }

        public DateTime? FechaModifico
        {
            get
            {
                return _fechaModifico;
            }

            set
            {
                _fechaModifico = value;
            }
        }





        /// <summary>
        /// Sends Id, IdMenuItem, IdPerfil and the four user and date values to
        /// ConsultarMenuItemsXPerfil, with nulls reaching the procedure as unsupplied parameters.
        /// It then stores the table objConexion holds after the call in DT.
        /// </summary>
        public void ConsultarMenuItemsXPerfil()
        {
            String spName = "ConsultarMenuItemsXPerfil";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", this.Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdMenuItem", this.IdMenuItem));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdPerfil", this.IdPerfil));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", this.FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", this.FechaModifico));
            objConexion.SpName = spName;
            objConexion.ConsultarComandoSP();
            this.DT = objConexion.DT;
        }

        /// <summary>
        /// Sends the same seven values, Id included, to IngresarMenuItemsXPerfil and copies the id
        /// objConexion reports into IdGenerado. If InsertarComandoSP throws, IdGenerado keeps its
        /// earlier value.
        /// </summary>
        public void IngresarMenuItemsXPerfil()
        {
            String spName = "IngresarMenuItemsXPerfil";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", this.Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdMenuItem", this.IdMenuItem));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdPerfil", this.IdPerfil));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", this.FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", this.FechaModifico));
            objConexion.SpName = spName;
            objConexion.InsertarComandoSP();
            this.IdGenerado = objConexion.IdGenerado;
        }


        /// <summary>
        /// Runs ModificarMenuItemsXPerfil with the seven values unchanged and copies
        /// objConexion.FilasAfectadas back once ModificarComandoSP returns.
        /// </summary>
        public void ModificarMenuItemsXPerfil()
        {
            String spName = "ModificarMenuItemsXPerfil";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", this.Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdMenuItem", this.IdMenuItem));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdPerfil", this.IdPerfil));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", this.FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", this.FechaModifico));
            // The procedure name is assigned after the parameters and before the Conexion call
            // that runs the command; every method here follows that order.
            objConexion.SpName = spName;
            objConexion.ModificarComandoSP();
            this.FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Runs EliminarMenuItemsXPerfil with all seven values, not only Id. It copies the reported
        /// row count into FilasAfectadas, replacing any count an earlier update on this instance
        /// left there.
        /// </summary>
        public void EliminarMenuItemsXPerfil()
        {
            String spName = "EliminarMenuItemsXPerfil";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", this.Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdMenuItem", this.IdMenuItem));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdPerfil", this.IdPerfil));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", this.FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", this.FechaModifico));
            objConexion.SpName = spName;
            objConexion.EliminarComandoSP();
            this.FilasAfectadas = objConexion.FilasAfectadas;
        }


    }
}
