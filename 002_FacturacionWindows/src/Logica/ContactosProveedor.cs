/*
 * Carries the fields of one supplier contact, tied to IdEmpresa and IdProveedor, and runs one of
 * four stored procedures on them through a Datos.Conexion. The caller fills the properties first.
 * Each method then adds one SqlParameter per field to objConexion.ObjComando, names the procedure
 * in SpName and triggers the matching Conexion call. The query leaves a table in DT, the insert a
 * key in IdGenerado, and update and delete a row count in FilasAfectadas. Unlike the
 * client-contact class, it has a Cargo field, which insert and update upper-case along with names
 * and phones.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Logica
{
    public class ContactosProveedor
    {
        /// <summary>
        /// One Conexion per instance, shared by every method; each call adds its parameters to this
        /// object's ObjComando instead of to a new command.
        /// </summary>
        Datos.Conexion objConexion = new Datos.Conexion();
        /// <summary>
        /// Empty at construction, so DT yields an empty table rather than null until
        /// ConsultarContactosProveedor assigns the query result or a caller sets DT.
        /// </summary>
        DataTable _dt = new DataTable();
        /// <summary>
        /// Written only by IngresarContactosProveedor, from objConexion.IdGenerado, so -1 means no
        /// insert has run here and no caller has set IdGenerado.
        /// </summary>
        private int _idGenerado = -1;
        /// <summary>
        /// Update and delete both store their count here through FilasAfectadas, so the value
        /// reflects whichever of them ran last on this instance.
        /// </summary>
        private int _filasAfectadas = -1;
        #region Propiedades
        /// <summary>
        /// All entity fields are nullable and default to null, and each method still adds a
        /// parameter for every field it uses, with a null value when the property was never set.
        /// </summary>
        private int? _id = null;
        private int? _idEmpresa = null;
        private int? _idProveedor = null;
        private string _sexo = null;
        private string _nombres = null;
        private string _apellidos = null;
        private string _telOficina = null;
        private string _telCelular1 = null;
        private string _telCelular2 = null;
        private string _emailEmpresarial = null;
        private string _emailPersonal = null;
        private string _twitter = null;
        private string _facebook = null;
        private string _cargo = null;
        private int? _idUsuarioInserto = null;
        private DateTime? _fechaInserto = null;
        private int? _idUsuarioModifico = null;
        private DateTime? _fechaModifico = null;
        private string _nombreCompleto = null;
        #endregion
        #region Setter & Getter
               
        /// <summary>
        /// Holds whatever objConexion.DT returns after ConsultarContactosProveedor; insert, update
        /// and delete leave it unchanged.
        /// </summary>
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

        public int? IdEmpresa
        {
            get { return _idEmpresa; }
            set { _idEmpresa = value; }
        }

        public int? IdProveedor
        {
            get { return _idProveedor; }
            set { _idProveedor = value; }
        }

        /// <summary>
        /// Trimmed and upper-cased on insert and update, so " m " is sent as "M"; the query and
        /// delete pass it as typed.
        /// </summary>
        public string Sexo
        {
            get { return _sexo; }
            set { _sexo = value; }
        }

        public string Nombres
        {
            get { return _nombres; }
            set { _nombres = value; }
        }

        public string Apellidos
        {
            get { return _apellidos; }
            set { _apellidos = value; }
        }

        public string TelOficina
        {
            get { return _telOficina; }
            set { _telOficina = value; }
        }

        public string TelCelular1
        {
            get { return _telCelular1; }
            set { _telCelular1 = value; }
        }

        public string TelCelular2
        {
            get { return _telCelular2; }
            set { _telCelular2 = value; }
        }

        /// <summary>
        /// Insert and update trim and lower-case this, together with EmailPersonal, Twitter and
        /// Facebook, while names, phones and Cargo are upper-cased.
        /// </summary>
        public string EmailEmpresarial
        {
            get { return _emailEmpresarial; }
            set { _emailEmpresarial = value; }
        }

        public string EmailPersonal
        {
            get { return _emailPersonal; }
            set { _emailPersonal = value; }
        }

        public string Twitter
        {
            get { return _twitter; }
            set { _twitter = value; }
        }

        public string Facebook
        {
            get { return _facebook; }
            set { _facebook = value; }
        }

        /// <summary>
        /// Included in all four parameter lists, raw on query and delete, trimmed and upper-cased
        /// on insert and update.
        /// </summary>
        public string Cargo
        {
            get { return _cargo; }
            set { _cargo = value; }
        }

        /// <summary>
        /// The audit ids and dates are sent unchanged by every method and are never filled inside
        /// this class, so the caller sets them before the call.
        /// </summary>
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
        /// <summary>
        /// Added as a parameter only by ConsultarContactosProveedor; the other three methods do not
        /// send it.
        /// </summary>
        public string NombreCompleto
        {
            get { return _nombreCompleto; }
            set { _nombreCompleto = value; }
        }
        #endregion
        #region Metodos
        /// <summary>
        /// Sends every field, Cargo and NombreCompleto included, with no trimming or case change,
        /// so the procedure sees the values as the caller set them.
        /// </summary>
        public void ConsultarContactosProveedor()
        {
            string nombreSp = "ConsultarContactosProveedor";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProveedor", IdProveedor));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Sexo", Sexo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombres", Nombres));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Apellidos", Apellidos));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelOficina", TelOficina));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelCelular1", TelCelular1));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelCelular2", TelCelular2));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("EmailEmpresarial", EmailEmpresarial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("EmailPersonal", EmailPersonal));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Twitter", Twitter));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Facebook", Facebook));
            // Cargo is sent raw here, the same as the other text fields in the query.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Cargo", Cargo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NombreCompleto", NombreCompleto));
            // Parameters go in first, then the procedure name, then the call; DT is copied only
            // after ConsultarComandoSP returns.
            objConexion.SpName = nombreSp;
            objConexion.ConsultarComandoSP();
            // Replaces the table reference held by this instance, discarding the empty table
            // created by the field initializer.
            DT = objConexion.DT;
        }
        /// <summary>
        /// Uses the query's parameter list without NombreCompleto, and normalizes text before
        /// adding it. Every text value is null-checked before Trim, since Trim on a null string
        /// throws NullReferenceException; a null value stays null.
        /// </summary>
        public void IngresarContactosProveedor()
        {

            string nombreSp = "IngresarContactosProveedor";
            // Id is passed on insert too, as whatever the caller assigned, or null by default.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProveedor", IdProveedor));
            // Example: " ana " becomes "ANA". ToUpper and ToLower with no arguments use the
            // current culture.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Sexo", Sexo != null ? Sexo.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombres", Nombres != null ? Nombres.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Apellidos", Apellidos != null ? Apellidos.Trim().ToUpper() : null));
            // Phone text is upper-cased as well: " 2222 ext 5 " is sent as "2222 EXT 5", with
            // digits unchanged.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelOficina", TelOficina != null ? TelOficina.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelCelular1", TelCelular1 != null ? TelCelular1.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelCelular2", TelCelular2 != null ? TelCelular2.Trim().ToUpper() : null));
            // Email and social fields are lower-cased rather than upper-cased, so " @Cuenta " is
            // sent as "@cuenta".
            objConexion.ObjComando.Parameters.Add(new SqlParameter("EmailEmpresarial", EmailEmpresarial != null ? EmailEmpresarial.Trim().ToLower() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("EmailPersonal", EmailPersonal != null ? EmailPersonal.Trim().ToLower() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Twitter", Twitter != null ? Twitter.Trim().ToLower() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Facebook", Facebook != null ? Facebook.Trim().ToLower() : null));
            // Cargo is upper-cased like names, so " gerente " goes out as "GERENTE".
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Cargo", Cargo != null ? Cargo.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = nombreSp;
            objConexion.InsertarComandoSP();
            // Assigns the backing field rather than the IdGenerado setter; DT and FilasAfectadas
            // are not touched by an insert.
            _idGenerado = objConexion.IdGenerado;
        }
        /// <summary>
        /// Has the same parameter list and normalization as the insert, insert audit fields
        /// included. Only the procedure name differs, and the row count is read back in place of a
        /// generated key.
        /// </summary>
        public void ModificarContactosProveedor()
        {

            string nombreSp = "ModificarContactosProveedor";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProveedor", IdProveedor));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Sexo", Sexo != null ? Sexo.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombres", Nombres != null ? Nombres.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Apellidos", Apellidos != null ? Apellidos.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelOficina", TelOficina != null ? TelOficina.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelCelular1", TelCelular1 != null ? TelCelular1.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelCelular2", TelCelular2 != null ? TelCelular2.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("EmailEmpresarial", EmailEmpresarial != null ? EmailEmpresarial.Trim().ToLower() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("EmailPersonal", EmailPersonal != null ? EmailPersonal.Trim().ToLower() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Twitter", Twitter != null ? Twitter.Trim().ToLower() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Facebook", Facebook != null ? Facebook.Trim().ToLower() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Cargo", Cargo != null ? Cargo.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = nombreSp;
            objConexion.ModificarComandoSP();
            // Uses the FilasAfectadas setter, whereas the insert assigns _idGenerado directly.
            FilasAfectadas = objConexion.FilasAfectadas;
        }
        /// <summary>
        /// Sends every field except NombreCompleto without trimming or recasing, so text is passed
        /// as set rather than in the form insert and update store it.
        /// </summary>
        public void EliminarContactosProveedor()
        {
            string nombreSp = "EliminarContactosProveedor";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProveedor", IdProveedor));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Sexo", Sexo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombres", Nombres));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Apellidos", Apellidos));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelOficina", TelOficina));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelCelular1", TelCelular1));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelCelular2", TelCelular2));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("EmailEmpresarial", EmailEmpresarial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("EmailPersonal", EmailPersonal));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Twitter", Twitter));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Facebook", Facebook));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Cargo", Cargo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = nombreSp;
            objConexion.EliminarComandoSP();
            // Replaces any count left by a previous update on this instance.
            FilasAfectadas = objConexion.FilasAfectadas;
        }
        #endregion
    }
}
