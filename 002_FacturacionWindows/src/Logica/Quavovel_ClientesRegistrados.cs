/*
 * Stored-procedure wrapper for registered customer rows. Each method puts its parameters on the
 * Conexion command, names the procedure, runs it and copies back DT, IdGenerado or FilasAfectadas.
 * Insert and update normalize text before sending: Nombres is trimmed and uppercased, Email is
 * trimmed and lowercased, Contrasena is trimmed only, and blanks become null. A fifth method
 * updates the password using only three parameters. Query and delete send every value exactly as
 * set.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Logica
{
    /// <summary>
    /// Data access for registered customer rows, following the same pattern and carrying the same
    /// shared-command rule as Quavovel_Clientes.
    /// </summary>
    public class Quavovel_ClientesRegistrados
    {
        #region Variables

        /// <summary>
        /// Parameters accumulate on this command across calls, so one instance serves one procedure
        /// call.
        /// </summary>
        Datos.Conexion objConexion = new Datos.Conexion();
        private DataTable _dt = new DataTable();
        /// <summary>
        /// Stays -1 until an insert copies back the key from Conexion.
        /// </summary>
        private int _idGenerado = -1;
        /// <summary>
        /// Stays -1 until a modify, password change or delete copies back the row count.
        /// </summary>
        private int _filasAfectadas = -1;
        private int? _id = null;
        private String _nombres = null;
        private String _email = null;
        /// <summary>
        /// Nullable bools are sent as true, false or a null Value; null leaves the procedure's
        /// parameter default in effect.
        /// </summary>
        private bool? _notificaciones = null;
        /// <summary>
        /// Held exactly as set; trimming applies only when insert, update or the password change
        /// sends it.
        /// </summary>
        private String _contrasena = null;
        private bool? _activo = null;
        private int? _idUsuarioInserto = null;
        private DateTime? _fechaInserto = null;
        private int? _idUsuarioModifico = null;
        private DateTime? _fechaModifico = null;
        #endregion

        #region Propiedades
        public DataTable DT
        {
            get { return _dt; }
            set { _dt = value; }
        }
        public int IdGenerado
        {
            get { return _idGenerado; }
            set { _idGenerado = value; }
        }
        public int FilasAfectadas
        {
            get { return _filasAfectadas; }
            set { _filasAfectadas = value; }
        }
        public int? Id
        {
            get { return _id; }
            set { _id = value; }
        }
        public String Nombres
        {
            get { return _nombres; }
            set { _nombres = value; }
        }
        public String Email
        {
            get { return _email; }
            set { _email = value; }
        }
        public bool? Notificaciones
        {
            get { return _notificaciones; }
            set { _notificaciones = value; }
        }
        public String Contrasena
        {
            get { return _contrasena; }
            set { _contrasena = value; }
        }
        public bool? Activo
        {
            get { return _activo; }
            set { _activo = value; }
        }
        public int? IdUsuarioInserto
        {
            get { return _idUsuarioInserto; }
            set { _idUsuarioInserto = value; }
        }
        public DateTime? FechaInserto
        {
            get { return _fechaInserto; }
            set { _fechaInserto = value; }
        }
        public int? IdUsuarioModifico
        {
            get { return _idUsuarioModifico; }
            set { _idUsuarioModifico = value; }
        }
        public DateTime? FechaModifico
        {
            get { return _fechaModifico; }
            set { _fechaModifico = value; }
        }
        #endregion

        #region Metodos
        #region ConsultarQuavovel_ClientesRegistrados

        /// <summary>
        /// Values are sent unnormalized, unlike on insert and update. If the procedure compares
        /// Email or Nombres with stored values, pass them in stored form: lowercase email,
        /// uppercase names, no outer spaces.
        /// </summary>
        public void ConsultarQuavovel_ClientesRegistrados()
        {
            string spNombre = "ConsultarQuavovel_ClientesRegistrados";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombres", Nombres));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Email", Email));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Notificaciones", Notificaciones));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Contrasena", Contrasena));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Activo", Activo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = spNombre;
            objConexion.ConsultarComandoSP();

            DT = objConexion.DT;
        }

        #endregion
        #region IngresarQuavovel_ClientesRegistrados

        /// <summary>
        /// Inserts a row and reads the generated key back into IdGenerado.
        /// </summary>
        public void IngresarQuavovel_ClientesRegistrados()
        {
            string spNombre = "IngresarQuavovel_ClientesRegistrados";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            // Trimmed and uppercased with the current culture, so " abc def " becomes "ABC DEF";
            // an all-space value becomes null.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombres", ((Nombres == null || Nombres.Trim() == "") ? null : Nombres.Trim().ToUpper())));
            // Trimmed, lowercased and turned to null when blank, so two emails that differ only in
            // case or outer spaces are sent identically.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Email", ((Email == null || Email.Trim() == "") ? null : Email.Trim().ToLower())));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Notificaciones", Notificaciones));
            // Only trimmed, with case kept: " Abc1 " is sent as "Abc1".
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Contrasena", ((Contrasena == null || Contrasena.Trim() == "") ? null : Contrasena.Trim())));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Activo", Activo));
            // The audit fields are passed as the caller set them; this class does not fill in the
            // current user or time.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = spNombre;
            // IdGenerado stays -1 until the value from this insert call is copied back below.
            objConexion.InsertarComandoSP();

            _idGenerado = objConexion.IdGenerado;
        }
        #endregion

        #region ModificarQuavovel_ClientesRegistrados
        /// <summary>
        /// Updates with the same normalization as insert, sending all ten values, and records the
        /// affected row count.
        /// </summary>
        public void ModificarQuavovel_ClientesRegistrados()
        {
            string spNombre = "ModificarQuavovel_ClientesRegistrados";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombres", ((Nombres == null || Nombres.Trim() == "") ? null : Nombres.Trim().ToUpper())));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Email", ((Email == null || Email.Trim() == "") ? null : Email.Trim().ToLower())));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Notificaciones", Notificaciones));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Contrasena", ((Contrasena == null || Contrasena.Trim() == "") ? null : Contrasena.Trim())));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Activo", Activo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = spNombre;
            // The update and the password change both use ModificarComandoSP; only the procedure
            // name and parameter set differ.
            objConexion.ModificarComandoSP();

            FilasAfectadas = objConexion.FilasAfectadas;
        }

        #endregion

        #region ModificarQuavovel_ClientesRegistradosContrasena
        /// <summary>
        /// Changes the password using only Email, Contrasena and IdUsuarioModifico. Id and the
        /// other properties are not sent, so Email is the only row key this call passes, and it is
        /// normalized as on insert.
        /// </summary>
        public void ModificarQuavovel_ClientesRegistradosContrasena()
        {
            string spNombre = "ModificarQuavovel_ClientesRegistradosContrasena";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Email", ((Email == null || Email.Trim() == "") ? null : Email.Trim().ToLower())));
            // A blank password becomes null rather than an empty string, following the same null
            // handling as the other parameters.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Contrasena", ((Contrasena == null || Contrasena.Trim() == "") ? null : Contrasena.Trim())));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));

            objConexion.SpName = spNombre;
            objConexion.ModificarComandoSP();

            // Callers can read FilasAfectadas to see whether a row matched the email; a 0 is not
            // treated as an error here.
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        #endregion

        #region EliminarQuavovel_ClientesRegistrados
        /// <summary>
        /// Deletes through the procedure with all ten values sent as set, then records the row
        /// count.
        /// </summary>
        public void EliminarQuavovel_ClientesRegistrados()
        {
            string spNombre = "EliminarQuavovel_ClientesRegistrados";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombres", Nombres));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Email", Email));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Notificaciones", Notificaciones));
            // Values here are raw, so a password with outer spaces is sent untrimmed, unlike on
            // insert.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Contrasena", Contrasena));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Activo", Activo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = spNombre;
            objConexion.EliminarComandoSP();

            FilasAfectadas = objConexion.FilasAfectadas;
        }
        #endregion
        #endregion
    }
}
