/*
 * Carries the fields of one client contact, tied to IdEmpresa and IdCliente, and runs one of four
 * stored procedures on them through a Datos.Conexion. A caller sets the properties first, then
 * calls a method. That method adds one SqlParameter per field to objConexion.ObjComando, sets
 * SpName and invokes the matching Conexion call. Each method leaves its result in a different
 * member: DT for the query, IdGenerado for the insert, and FilasAfectadas for update and delete.
 * Insert and update trim and recase text before sending it, while query and delete send values
 * exactly as set.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Logica
{
    public class ContactosCliente
    {
        /// <summary>
        /// Created once per instance and shared by all four methods, each of which adds its
        /// parameters to this object's ObjComando instead of building a command of its own.
        /// </summary>
        Datos.Conexion objConexion = new Datos.Conexion();
        /// <summary>
        /// Starts as an empty table, so reading DT before any query yields an empty table rather
        /// than null, unless a caller has assigned DT.
        /// </summary>
        DataTable _dt = new DataTable();
        /// <summary>
        /// Only IngresarContactosCliente writes this field, copying objConexion.IdGenerado, so -1
        /// means no insert has run on this instance and no caller has set IdGenerado.
        /// </summary>
        private int _idGenerado = -1;
        /// <summary>
        /// ModificarContactosCliente and EliminarContactosCliente both write this through
        /// FilasAfectadas, so after an update followed by a delete on the same instance it holds
        /// the delete's count.
        /// </summary>
        private int _filasAfectadas = -1;
        #region Propiedades
        /// <summary>
        /// Every entity field is nullable and starts null, so a property the caller never sets is
        /// still added by each method, as a SqlParameter whose value is null.
        /// </summary>
        private int? _id = null;
        private int? _idEmpresa = null;
        private int? _idCliente = null;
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
        private int? _idUsuarioInserto = null;
        private DateTime? _fechaInserto = null;
        private int? _idUsuarioModifico = null;
        private DateTime? _fechaModifico = null;
        private string _nombreCompleto = null;
        #endregion
        #region Setter & Getter
               
        /// <summary>
        /// Replaced by ConsultarContactosCliente with whatever objConexion.DT holds once the query
        /// has run; no other method touches it.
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

        public int? IdCliente
        {
            get { return _idCliente; }
            set { _idCliente = value; }
        }

        /// <summary>
        /// Insert and update send this trimmed and upper-cased, so " f " goes out as "F"; query and
        /// delete send it as typed.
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
        /// Insert and update trim and lower-case this field, as they do EmailPersonal, Twitter and
        /// Facebook, whereas name and phone fields are upper-cased instead.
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
        /// The two user ids and two dates are sent by all four methods exactly as set, and nothing
        /// in this class fills them, so the caller must supply them before calling.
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
        /// Only ConsultarContactosCliente adds this as a parameter; the insert, update and delete
        /// parameter lists leave it out.
        /// </summary>
        public string NombreCompleto
        {
            get { return _nombreCompleto; }
            set { _nombreCompleto = value; }
        }
        #endregion
        #region Metodos
        /// <summary>
        /// Sends every field, NombreCompleto included, with no trimming or recasing, so a value
        /// with stray spaces or mixed case reaches the procedure as typed.
        /// </summary>
        public void ConsultarContactosCliente()
        {
            string nombreSp = "ConsultarContactosCliente";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCliente", IdCliente));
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
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NombreCompleto", NombreCompleto));
            // The order is parameters, then procedure name, then execution; DT is read only after
            // ConsultarComandoSP returns.
            objConexion.SpName = nombreSp;
            objConexion.ConsultarComandoSP();
            // Swaps the instance's table for the one objConexion exposes, dropping the empty table
            // from the field initializer.
            DT = objConexion.DT;
        }
        /// <summary>
        /// Builds the query's parameter list minus NombreCompleto and normalizes text first. Each
        /// text value is null-checked before Trim because calling Trim on a null string throws
        /// NullReferenceException; null stays null.
        /// </summary>
        public void IngresarContactosCliente()
        {

            string nombreSp = "IngresarContactosCliente";
            // Id is sent on insert too, as whatever the caller set, which is null unless assigned.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCliente", IdCliente));
            // Example: " juan " becomes "JUAN". Parameterless ToUpper and ToLower follow the
            // current culture.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Sexo", Sexo != null ? Sexo.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombres", Nombres != null ? Nombres.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Apellidos", Apellidos != null ? Apellidos.Trim().ToUpper() : null));
            // Phone fields are upper-cased like names: " 2222 ext 5 " becomes "2222 EXT 5", with
            // digits unchanged.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelOficina", TelOficina != null ? TelOficina.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelCelular1", TelCelular1 != null ? TelCelular1.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelCelular2", TelCelular2 != null ? TelCelular2.Trim().ToUpper() : null));
            // Email and social fields are lower-cased instead, so " @Cuenta " goes out as
            // "@cuenta".
            objConexion.ObjComando.Parameters.Add(new SqlParameter("EmailEmpresarial", EmailEmpresarial != null ? EmailEmpresarial.Trim().ToLower() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("EmailPersonal", EmailPersonal != null ? EmailPersonal.Trim().ToLower() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Twitter", Twitter != null ? Twitter.Trim().ToLower() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Facebook", Facebook != null ? Facebook.Trim().ToLower() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = nombreSp;
            objConexion.InsertarComandoSP();
            // Writes the backing field directly rather than the IdGenerado setter; an insert
            // leaves DT and FilasAfectadas unchanged.
            _idGenerado = objConexion.IdGenerado;
        }
        /// <summary>
        /// Uses the same normalization and parameter list as the insert, including the insert audit
        /// fields. It differs only in the procedure name and in reading FilasAfectadas back instead
        /// of IdGenerado.
        /// </summary>
        public void ModificarContactosCliente()
        {

            string nombreSp = "ModificarContactosCliente";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCliente", IdCliente));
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
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = nombreSp;
            objConexion.ModificarComandoSP();
            // Goes through the property setter, unlike the insert, which assigns _idGenerado; both
            // end in backing fields.
            FilasAfectadas = objConexion.FilasAfectadas;
        }
        /// <summary>
        /// Sends all fields except NombreCompleto without normalization, so text here is not
        /// trimmed or recased the way insert and update do it.
        /// </summary>
        public void EliminarContactosCliente()
        {
            string nombreSp = "EliminarContactosCliente";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCliente", IdCliente));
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
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = nombreSp;
            objConexion.EliminarComandoSP();
            // Overwrites the same count that ModificarContactosCliente sets, so only the latest
            // update or delete result is kept.
            FilasAfectadas = objConexion.FilasAfectadas;
        }
        #endregion
    }
}
