/*
 * Maps one menu item record to stored procedure calls. Callers set the nullable properties and
 * then call one of four methods. Each method turns the properties into SqlParameters on the
 * command of this instance's Datos.Conexion, sets the procedure name and runs it. The result comes
 * back through one property per method: DT for the query, IdGenerado for the insert, and
 * FilasAfectadas for the update and delete. Insert and update trim and upper-case the five text
 * fields before sending them, while query and delete send them unchanged. The properties are plain
 * get/set wrappers, so no value is checked before it is sent.
 */
using System;
using System.Data;

namespace Logica
{
    /// <summary>
    /// Every method adds to the Parameters collection of the same objConexion, which is created
    /// once for each instance. Properties keep their values after a call, so they are still set for
    /// any later call on the same instance.
    /// </summary>
    public class MenuItems
    {
        /// <summary>
        /// Created with the object and shared by all four methods; its command, procedure name and
        /// result values are the only route to the database here.
        /// </summary>
        Datos.Conexion objConexion = new Datos.Conexion();
        /// <summary>
        /// Starts as an empty table with no columns, so DT is not null before ConsultarMenuItems
        /// runs unless a caller assigns null to it.
        /// </summary>
        private DataTable _dt = new DataTable();
        /// <summary>
        /// Stays -1 until IngresarMenuItems copies objConexion.IdGenerado into it.
        /// </summary>
        private Int32 _idGenerado = -1;
        /// <summary>
        /// Stays -1 until ModificarMenuItems or EliminarMenuItems copies objConexion.FilasAfectadas
        /// into it. Both methods write this one field, so it holds the count from whichever ran
        /// last.
        /// </summary>
        private Int32 _filasAfectadas = -1;
        /// <summary>
        /// The record fields below are nullable, so an unset value stays null. A null becomes a
        /// parameter whose Value is null, which SqlClient treats as a parameter not supplied rather
        /// than as SQL NULL, so the procedure's own default applies.
        /// </summary>
        private Int32? _id = null;
        private String _texto = null;
        private String _valor = null;
        private String _imageUrl = null;
        private String _navigateUrl = null;
        private String _target = null;
        private Int32? _idPadre = null;
        private Int32? _nivel = null;
        private Int32? _orden = null;
        private Int32? _idUsuarioInserto = null;
        private DateTime? _fechaInserto = null;
        private Int32? _idUsuarioModifico = null;
        private DateTime? _fechaModifico = null;
        /// <summary>
        /// Sent only by ConsultarMenuItems and EliminarMenuItems; the insert and update methods
        /// leave it out of their parameter lists.
        /// </summary>
        private Boolean? _superAdmor = null;

        /// <summary>
        /// Replaced by ConsultarMenuItems with the table objConexion holds after the query; the
        /// other three methods do not touch it.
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

        public String Texto
        {
            get
            {
                return _texto;
            }

            set
            {
                _texto = value;
            }
        }

        public String Valor
        {
            get
            {
                return _valor;
            }

            set
            {
                _valor = value;
            }
        }

        public String ImageUrl
        {
            get
            {
                return _imageUrl;
            }

            set
            {
                _imageUrl = value;
            }
        }

        public String NavigateUrl
        {
            get
            {
                return _navigateUrl;
            }

            set
            {
                _navigateUrl = value;
            }
        }

        public String Target
        {
            get
            {
                return _target;
            }

            set
            {
                _target = value;
            }
        }

        public Int32? IdPadre
        {
            get
            {
                return _idPadre;
            }

            set
            {
                _idPadre = value;
            }
        }

        public Int32? Nivel
        {
            get
            {
                return _nivel;
            }

            set
            {
                _nivel = value;
            }
        }

        public Int32? Orden
        {
            get
            {
                return _orden;
            }

            set
            {
                _orden = value;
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

        public Boolean? SuperAdmor
        {
            get
            {
                return _superAdmor;
            }

            set
            {
                _superAdmor = value;
            }
        }





        /// <summary>
        /// Sends all fourteen record properties exactly as set, with no trimming or case change, to
        /// the ConsultarMenuItems procedure. It then stores the table that objConexion holds after
        /// the call in DT.
        /// </summary>
        public void ConsultarMenuItems()
        {
            String spName = "ConsultarMenuItems";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", this.Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Texto", this.Texto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Valor", this.Valor));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ImageUrl", this.ImageUrl));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("NavigateUrl", this.NavigateUrl));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Target", this.Target));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdPadre", this.IdPadre));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Nivel", this.Nivel));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Orden", this.Orden));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", this.FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", this.FechaModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("SuperAdmor", this.SuperAdmor));
            // The procedure name is set after the parameters and before ConsultarComandoSP, the
            // call that runs the command; every method in this class keeps that order.
            objConexion.SpName = spName;
            objConexion.ConsultarComandoSP();
            this.DT = objConexion.DT;
        }

        /// <summary>
        /// Sends the thirteen properties other than SuperAdmor to IngresarMenuItems and afterwards
        /// copies objConexion.IdGenerado into IdGenerado. Id is sent too, whatever value it holds.
        /// </summary>
        public void IngresarMenuItems()
        {
            String spName = "IngresarMenuItems";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", this.Id));
            // Texto, Valor, ImageUrl, NavigateUrl and Target are trimmed and upper-cased with the
            // current culture, so "  frmFacturas " is sent as "FRMFACTURAS". Each one is checked
            // for null before Trim, so a null is sent as null instead of throwing. A blank string
            // becomes "" rather than null.
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Texto", this.Texto != null ? this.Texto.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Valor", this.Valor != null ? this.Valor.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ImageUrl", this.ImageUrl != null ? this.ImageUrl.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("NavigateUrl", this.NavigateUrl != null ? this.NavigateUrl.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Target", this.Target != null ? this.Target.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdPadre", this.IdPadre));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Nivel", this.Nivel));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Orden", this.Orden));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", this.FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", this.FechaModifico));
            objConexion.SpName = spName;
            objConexion.InsertarComandoSP();
            // Runs only after InsertarComandoSP returns; if that call throws, IdGenerado keeps its
            // previous value.
            this.IdGenerado = objConexion.IdGenerado;
        }


        /// <summary>
        /// Uses the same parameter list and text handling as IngresarMenuItems, also without
        /// SuperAdmor. It runs ModificarMenuItems instead and reports through FilasAfectadas rather
        /// than IdGenerado.
        /// </summary>
        public void ModificarMenuItems()
        {
            String spName = "ModificarMenuItems";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", this.Id));
            // Trimming and upper-casing on both insert and update keeps every text value written
            // through this class in the same form, whichever of the two methods wrote it.
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Texto", this.Texto != null ? this.Texto.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Valor", this.Valor != null ? this.Valor.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ImageUrl", this.ImageUrl != null ? this.ImageUrl.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("NavigateUrl", this.NavigateUrl != null ? this.NavigateUrl.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Target", this.Target != null ? this.Target.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdPadre", this.IdPadre));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Nivel", this.Nivel));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Orden", this.Orden));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", this.FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", this.FechaModifico));
            objConexion.SpName = spName;
            objConexion.ModificarComandoSP();
            // Copied back only after ModificarComandoSP returns, so an exception leaves
            // FilasAfectadas unchanged.
            this.FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Sends all fourteen properties unchanged, including SuperAdmor and untrimmed text. The
        /// text it sends is therefore not upper-cased, unlike the values IngresarMenuItems and
        /// ModificarMenuItems send.
        /// </summary>
        public void EliminarMenuItems()
        {
            String spName = "EliminarMenuItems";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", this.Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Texto", this.Texto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Valor", this.Valor));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ImageUrl", this.ImageUrl));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("NavigateUrl", this.NavigateUrl));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Target", this.Target));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdPadre", this.IdPadre));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Nivel", this.Nivel));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Orden", this.Orden));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", this.FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", this.FechaModifico));
            objConexion.SpName = spName;
            objConexion.EliminarComandoSP();
            // Copied after EliminarComandoSP returns, overwriting any count an earlier
            // ModificarMenuItems call left in the same field.
            this.FilasAfectadas = objConexion.FilasAfectadas;
        }


    }
}
