/*
 * Maps user records to stored procedures: a caller fills the public properties, calls one method,
 * then reads the outcome from DT, IdGenerado or FilasAfectadas. Each method adds a fixed set of
 * named parameters, built from the properties, to the command held by this instance's Conexion. It
 * then sets the procedure name and runs the Conexion method that matches the kind of operation. In
 * the query, insert and update paths, names are trimmed and uppercased and logins and emails
 * trimmed and lowercased. Properties must be set before the call, because their values are read
 * only while the parameters are built.
 */
using System;
using Datos;

namespace Logica {
    public class Usuarios {

        #region Variables Privadas

        /// <summary>
        /// One Conexion per Usuarios instance. Every method below adds its parameters to this same
        /// object's command, so all calls made on one instance share that command.
        /// </summary>
        private readonly Conexion objConexion = new Conexion();
        /// <summary>
        /// Holds the rows of the last query. It starts as an empty table, so reading DT before any
        /// query gives zero rows rather than null.
        /// </summary>
        private System.Data.DataTable _dt = new System.Data.DataTable();
        /// <summary>
        /// Stays -1 until IngresarUsuarios copies the key that Conexion reports, so a value of -1
        /// means no insert has run on this instance.
        /// </summary>
        private int _idGenerado = -1;
        /// <summary>
        /// Stays -1 until ModificarUsuarios, EliminarUsuarios or ModificarUsuariosActivarXEmpleado
        /// copies the count from Conexion.
        /// </summary>
        private int _filasAfectadas = -1;
        /// <summary>
        /// Every nullable field starts as null. A null becomes a SqlParameter whose Value is null,
        /// which SqlClient does not send, so the procedure's own default for that parameter
        /// applies.
        /// </summary>
        private int? _id = null;
        private int? _idEmpleado = null;
        private string _nombres = null;
        private string _apellidos = null;
        private string _email = null;
        private string _usuario = null;
        private string _contrasena = null;
        private bool? _activo = null;
        private int? _idUsuarioInserto = null;
        private DateTime? _FechaInserto = null;
        private int? _idUsuarioModifico = null;
        private DateTime? _fechaModifico = null;
        /// <summary>
        /// This field and the four after it are sent only by ConsultarUsuarios, as extra filters.
        /// No insert, update or delete method passes them.
        /// </summary>
        private string _numIdentidad = null;
        private string _nombreCompleto = null;
        private int? _idEmpresa = null;
        /// <summary>
        /// Normalized like Usuario before it is sent: trimmed, then lowercased.
        /// </summary>
        private string _usuarioExacto = null;
        private string _idUsuariosNoMostrar = null;
        #endregion

        #region Variables Publicas

        /// <summary>
        /// Assigned from the Conexion's table at the end of ConsultarUsuarios and
        /// ConsultarUsuariosUsuarioRepetidoSinEmpresa.
        /// </summary>
        public System.Data.DataTable DT {
            get { return _dt; }
            set { _dt = value; }
        }
        public int IdGenerado {
            get { return _idGenerado; }
            set { _idGenerado = value; }
        }
        public int FilasAfectadas {
            get { return _filasAfectadas; }
            set { _filasAfectadas = value; }
        }
        public int? Id {
            get { return _id; }
            set { _id = value; }
        }
        public int? IdEmpleado {
            get { return _idEmpleado; }
            set { _idEmpleado = value; }
        }
        public string Nombres {
            get { return _nombres; }
            set { _nombres = value; }
        }
        public string Apellidos {
            get { return _apellidos; }
            set { _apellidos = value; }
        }
        public string Email {
            get { return _email; }
            set { _email = value; }
        }
        public string Usuario {
            get { return _usuario; }
            set { _usuario = value; }
        }
        /// <summary>
        /// Sent exactly as held here by every method that passes it, with no trimming or case
        /// change, unlike Usuario and Email.
        /// </summary>
        public string Contrasena {
            get { return _contrasena; }
            set { _contrasena = value; }
        }
        public bool? Activo {
            get { return _activo; }
            set { _activo = value; }
        }
        public int? IdUsuarioInserto {
            get { return _idUsuarioInserto; }
            set { _idUsuarioInserto = value; }
        }
        public DateTime? FechaInserto {
            get { return _FechaInserto; }
            set { _FechaInserto = value; }
        }
        public int? IdUsuarioModifico {
            get { return _idUsuarioModifico; }
            set { _idUsuarioModifico = value; }
        }
        public DateTime? FechaModifico {
            get { return _fechaModifico; }
            set { _fechaModifico = value; }
        }
        public string NumIdentidad {
            get { return _numIdentidad; }
            set { _numIdentidad = value; }
        }
        public string NombreCompleto {
            get { return _nombreCompleto; }
            set { _nombreCompleto = value; }
        }
        public int? IdEmpresa {
            get { return _idEmpresa; }
            set { _idEmpresa = value; }
        }
        public string UsuarioExacto {
            get { return _usuarioExacto; }
            set { _usuarioExacto = value; }
        }
        public string IdUsuariosNoMostrar {
            get { return _idUsuariosNoMostrar; }
            set { _idUsuariosNoMostrar = value; }
        }

        #endregion

        #region Consultas

        /// <summary>
        /// Sends the twelve user fields plus the five filter-only fields to the query procedure,
        /// then exposes the returned rows through DT. With the normalization below, "  Ana " is
        /// sent as "ANA" and " JPerez" as "jperez". Properties left null are not sent, so the
        /// procedure's defaults apply to those filters.
        /// </summary>
        public void ConsultarUsuarios() {
            string spName = ("ConsultarUsuarios");
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", this.Id));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdEmpleado", this.IdEmpleado));
            // The (object)null cast gives both branches of the conditional the same type, so a
            // null name stays null instead of reaching Trim, which would throw on null.
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Nombres", this.Nombres==null? (object)null : this.Nombres.Trim().ToUpper()));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Apellidos", this.Apellidos==null? (object)null : this.Apellidos.Trim().ToUpper()));
            // Email and Usuario are lowercased, while names above are uppercased. Both use the
            // current culture's casing rules.
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Email", this.Email==null? (object)null : this.Email.Trim().ToLower()));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Usuario", this.Usuario==null? (object)null : this.Usuario.Trim().ToLower()));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Contrasena", this.Contrasena));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Activo", this.Activo));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", this.FechaInserto));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", this.FechaModifico));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdEmpresa", this.IdEmpresa));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("NumIdentidad", this.NumIdentidad));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("NombreCompleto", this.NombreCompleto));
            // Gets the same trim-and-lowercase treatment as Usuario, so " JPerez " is sent as
            // "jperez".
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("UsuarioExacto", this.UsuarioExacto == null ? (object)null : this.UsuarioExacto.Trim().ToLower()));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuariosNoMostrar", this.IdUsuariosNoMostrar));
            this.objConexion.SpName = spName;
            this.objConexion.ConsultarComandoSP();
            // Copied only after ConsultarComandoSP returns. If that call throws, this line is
            // skipped and DT keeps its previous table.
            this.DT = this.objConexion.DT;
        }

        #endregion

        #region Inserciones
        /// <summary>
        /// Sends twelve user fields, with the same normalization as the query, to the insert
        /// procedure, then copies the key that Conexion reports into IdGenerado. The five
        /// filter-only fields are not sent.
        /// </summary>
        public void IngresarUsuarios() {

            string spName = ("IngresarUsuarios");
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", this.Id));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdEmpleado", this.IdEmpleado));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Nombres", this.Nombres==null? (object)null : this.Nombres.Trim().ToUpper()));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Apellidos", this.Apellidos==null? (object)null : this.Apellidos.Trim().ToUpper()));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Email", this.Email==null? (object)null : this.Email.Trim().ToLower()));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Usuario", this.Usuario==null? (object)null : this.Usuario.Trim().ToLower()));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Contrasena", this.Contrasena));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Activo", this.Activo));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", this.FechaInserto));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", this.FechaModifico));
            this.objConexion.SpName = spName;
            this.objConexion.InsertarComandoSP();
            // Skipped if InsertarComandoSP throws, leaving IdGenerado at its earlier value, which
            // is -1 on a fresh instance.
            this.IdGenerado = this.objConexion.IdGenerado;
        }
        #endregion

        #region Modificaciones
        /// <summary>
        /// Sends the same twelve parameters and the same normalization as IngresarUsuarios. The
        /// outcome is read from FilasAfectadas rather than IdGenerado.
        /// </summary>
        public void ModificarUsuarios() {

            string spName = ("ModificarUsuarios");
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", this.Id));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdEmpleado", this.IdEmpleado));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Nombres", this.Nombres == null ? (object)null : this.Nombres.Trim().ToUpper()));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Apellidos", this.Apellidos == null ? (object)null : this.Apellidos.Trim().ToUpper()));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Email", this.Email == null ? (object)null : this.Email.Trim().ToLower()));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Usuario", this.Usuario == null ? (object)null : this.Usuario.Trim().ToLower()));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Contrasena", this.Contrasena));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Activo", this.Activo));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", this.FechaInserto));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", this.FechaModifico));
            this.objConexion.SpName = spName;
            this.objConexion.ModificarComandoSP();
            this.FilasAfectadas = this.objConexion.FilasAfectadas;
        }

        #endregion

        #region Eliminaciones
        /// <summary>
        /// Sends the same twelve parameter names, but passes every text value as held, without
        /// trimming or case change. Any text matching inside the procedure therefore sees the raw
        /// input: " JPerez " stays " JPerez ".
        /// </summary>
        public void EliminarUsuarios() {
            string spName = ("EliminarUsuarios");
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", this.Id));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdEmpleado", this.IdEmpleado));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Nombres", this.Nombres));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Apellidos", this.Apellidos));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Email", this.Email));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Usuario", this.Usuario));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Contrasena", this.Contrasena));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Activo", this.Activo));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", this.FechaInserto));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", this.FechaModifico));
            this.objConexion.SpName = spName;
            this.objConexion.EliminarComandoSP();
            // Skipped if EliminarComandoSP throws, leaving FilasAfectadas at its earlier value,
            // which is -1 on a fresh instance.
            this.FilasAfectadas = this.objConexion.FilasAfectadas;
        }
        #endregion

        #region Otros
        /// <summary>
        /// This method sends only Usuario, trimmed and lowercased as on insert, so " JPerez " is
        /// looked up as "jperez", the same form IngresarUsuarios sends. The returned rows land in
        /// DT.
        /// </summary>
        public void ConsultarUsuariosUsuarioRepetidoSinEmpresa() {
            string spName = ("ConsultarUsuariosUsuarioRepetidoSinEmpresa");
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Usuario", this.Usuario == null ? (object)null : this.Usuario.Trim().ToLower()));
            this.objConexion.SpName = spName;
            this.objConexion.ConsultarComandoSP();
            this.DT = this.objConexion.DT;
        }
        /// <summary>
        /// Selects rows by IdEmpleado rather than Id and sends only IdEmpleado, Activo and
        /// IdUsuarioModifico. The count that Conexion reports is copied into FilasAfectadas.
        /// </summary>
        public void ModificarUsuariosActivarXEmpleado() {
            string spName = ("ModificarUsuariosActivarXEmpleado");
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdEmpleado", this.IdEmpleado));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Activo", this.Activo));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            this.objConexion.SpName = spName;
            this.objConexion.ModificarComandoSP();
            this.FilasAfectadas = this.objConexion.FilasAfectadas;
        }
        #endregion
    }
}
