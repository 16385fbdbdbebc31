/*
 * Maps one row of a mail-template table to properties and runs four stored procedures against it
 * (query, insert, update and delete), plus two helpers that turn stored templates into outgoing
 * messages. Each data method adds one SqlParameter per property to the command of the shared
 * Conexion instance, sets the procedure name and calls the matching Conexion method. It then
 * copies the result into DT, IdGenerado or FilasAfectadas. Insert and update normalize the text
 * fields before sending them; query and delete pass them as set. The mail helpers create fresh
 * instances, look a template up by an enumerated Id, replace placeholder tokens in its body and
 * pass the result to Utilidadess.EnviarMail.
 */
using System.Data;
using Datos;
using System.Data.SqlClient;
using System;
using Logica;

namespace FacturacionWindows
{
    public class Quavovel_PlantillasMail
    {
        /// <summary>
        /// Connection wrapper whose command receives the parameters that each data method adds; all
        /// four data methods go through this one instance.
        /// </summary>
        private Conexion objConexion = new Conexion();
        /// <summary>
        /// Filled by ConsultarQuavovel_PlantillasMail with the table that the query procedure
        /// returns; it stays empty until then.
        /// </summary>
        private DataTable _dt = new DataTable();
        public DataTable DT
        {
            get { return _dt; }
            set { _dt = value; }
        }
        /// <summary>
        /// Starts at -1 and keeps that value until IngresarQuavovel_PlantillasMail copies the id
        /// reported by Conexion, so -1 means no insert has run on this instance.
        /// </summary>
        private int _idGenerado = -1;
        public int IdGenerado
        {
            get { return _idGenerado; }
            set { _idGenerado = value; }
        }
        /// <summary>
        /// Starts at -1 and is set from Conexion only after an update or delete, so -1 means
        /// neither has run yet.
        /// </summary>
        private int _filasAfectadas = -1;
        public int FilasAfectadas
        {
            get { return _filasAfectadas; }
            set { _filasAfectadas = value; }
        }
        /// <summary>
        /// The record fields are nullable, so an unset value goes into its parameter as null rather
        /// than as 0 or a default date.
        /// </summary>
        private int? _id = null;
        public int? Id
        {
            get { return _id; }
            set { _id = value; }
        }
        private string _nombre = null;
        public string Nombre
        {
            get { return _nombre; }
            set { _nombre = value; }
        }
        private string _asunto = null;
        public string Asunto
        {
            get { return _asunto; }
            set { _asunto = value; }
        }
        private string _cuerpo = null;
        public string Cuerpo
        {
            get { return _cuerpo; }
            set { _cuerpo = value; }
        }
        private int? _idUsuarioInserto = null;
        public int? IdUsuarioInserto
        {
            get { return _idUsuarioInserto; }
            set { _idUsuarioInserto = value; }
        }
        private DateTime? _fechaInserto = null;
        public DateTime? FechaInserto
        {
            get { return _fechaInserto; }
            set { _fechaInserto = value; }
        }
        private int? _idUsuarioModifico = null;
        public int? IdUsuarioModifico
        {
            get { return _idUsuarioModifico; }
            set { _idUsuarioModifico = value; }
        }
        private DateTime? _fechaModifico = null;
        public DateTime? FechaModifico
        {
            get { return _fechaModifico; }
            set { _fechaModifico = value; }
        }


        //Constructor de la clase
        public Quavovel_PlantillasMail()
        {

        }



        /// <summary>
        /// Sends every property to the query procedure and stores the returned table in DT; the
        /// mail helpers set only Id and leave the rest null.
        /// </summary>
        public void ConsultarQuavovel_PlantillasMail()
        {
            string strSpName = "ConsultarQuavovel_PlantillasMail";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Asunto", Asunto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Cuerpo", Cuerpo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = strSpName;
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }

        /// <summary>
        /// Inserts one template and stores the key reported by Conexion in IdGenerado; Id is still
        /// sent, as it is for every procedure here.
        /// </summary>
        public void IngresarQuavovel_PlantillasMail()
        {
            string strSpName = "IngresarQuavovel_PlantillasMail";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            // Trims and uppercases text, and blank or whitespace-only text becomes null: "
            // bienvenida " is sent as "BIENVENIDA" and "   " as null. Asunto and Cuerpo follow the
            // same rule, so a body saved here is fully uppercase, which matches the uppercase
            // tokens the mail helpers replace.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre != null && Nombre.Trim() != "" ? Nombre.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Asunto", Asunto != null && Asunto.Trim() != "" ? Asunto.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Cuerpo", Cuerpo != null && Cuerpo.Trim() != "" ? Cuerpo.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = strSpName;
            objConexion.InsertarComandoSP();
            _idGenerado = objConexion.IdGenerado;
        }

        /// <summary>
        /// Updates with the same text normalization as the insert and records the affected row
        /// count reported by Conexion in FilasAfectadas.
        /// </summary>
        public void ModificarQuavovel_PlantillasMail()
        {
            string strSpName = "ModificarQuavovel_PlantillasMail";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre != null && Nombre.Trim() != "" ? Nombre.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Asunto", Asunto != null && Asunto.Trim() != "" ? Asunto.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Cuerpo", Cuerpo != null && Cuerpo.Trim() != "" ? Cuerpo.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = strSpName;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Like the query, passes every property without normalization, then records the affected
        /// row count.
        /// </summary>
        public void EliminarQuavovel_PlantillasMail()
        {
            string strSpName = "EliminarQuavovel_PlantillasMail";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Asunto", Asunto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Cuerpo", Cuerpo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = strSpName;
            objConexion.EliminarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Fills the template selected by the BienvenidaClienteRegistrado value and returns the
        /// result of EnviarMail. The template must exist: if no row comes back, Rows[0] throws
        /// IndexOutOfRangeException before any mail is sent.
        /// </summary>
        public bool EnviarMailBienvenidaClienteRegistrado(string strDestinatario, string strNombres, string strContrasena)
        {
            Quavovel_PlantillasMail objPlantilla = new Quavovel_PlantillasMail();
            objPlantilla.Id = Convert.ToInt32(Enumeradores.QuavovelPlantillasMail.BienvenidaClienteRegistrado);
            objPlantilla.ConsultarQuavovel_PlantillasMail();
            // Only the first returned row is read.
            string strAsunto = objPlantilla.DT.Rows[0]["Asunto"].ToString();
            string strCuerpo = objPlantilla.DT.Rows[0]["Cuerpo"].ToString();

            // Replace is case-sensitive and replaces every occurrence, so each token must appear
            // in the template exactly as written; names go in uppercased and the address
            // lowercased.
            strCuerpo = strCuerpo.Replace("#NOMBRES", strNombres.ToUpper());
            // The login link is DireccionHost followed directly by PaginaLogin from appSettings,
            // with no separator added; a missing key reads as null and concatenates as empty text.
            strCuerpo = strCuerpo.Replace("#DIRECCION_LOGIN", System.Configuration.ConfigurationManager.AppSettings["DireccionHost"] + System.Configuration.ConfigurationManager.AppSettings["PaginaLogin"]);
            strCuerpo = strCuerpo.Replace("#EMAIL", strDestinatario.ToLower());
            // The password is inserted exactly as passed, with no case change.
            strCuerpo = strCuerpo.Replace("#CLAVE", strContrasena);
            // The fixed fourth argument is the sender address.
            return new Utilidadess().EnviarMail(strDestinatario, strAsunto, strCuerpo, "notificaciones@tienda.example");

        }

        /// <summary>
        /// Looks up the registered client by email to get the name, then fills the restore-password
        /// template and sends it. Both lookups read Rows[0], so an unknown email or a missing
        /// template throws before anything is sent.
        /// </summary>
        public void EnviarMailRestaurarContrasena(string strDestinatario)
        {
            Quavovel_ClientesRegistrados objCliente = new Quavovel_ClientesRegistrados();
            // Only this lookup uses the trimmed, lowercased form; the encrypted link and the
            // recipient below use strDestinatario as passed.
            objCliente.Email = strDestinatario.Trim().ToLower();
            objCliente.ConsultarQuavovel_ClientesRegistrados();
            string strNombres = objCliente.DT.Rows[0]["Nombres"].ToString();

            Quavovel_PlantillasMail objPlantilla = new Quavovel_PlantillasMail();
            objPlantilla.Id = Convert.ToInt32(Enumeradores.QuavovelPlantillasMail.RestaurarContrasena);
            objPlantilla.ConsultarQuavovel_PlantillasMail();
            string strAsunto = objPlantilla.DT.Rows[0]["Asunto"].ToString();
            string strCuerpo = objPlantilla.DT.Rows[0]["Cuerpo"].ToString();

            strCuerpo = strCuerpo.Replace("#NOMBRES", strNombres.ToUpper());
            // The encrypted address becomes the Email query value of the link.
            string strEmailEncriptado = Utilidadess.EncriptarCadena(strDestinatario);
            // For host H and page P the link is H + P + "?Email=" + the encrypted text.
            string strLink = System.Configuration.ConfigurationManager.AppSettings["DireccionHost"] + System.Configuration.ConfigurationManager.AppSettings["PaginaRestaurarContrasena"] + "?Email=" + strEmailEncriptado;

            strCuerpo = strCuerpo.Replace("#LINK", strLink);
            // The same link fills both #LINK and #COPIARPEGAR.
            strCuerpo = strCuerpo.Replace("#COPIARPEGAR", strLink);


            // The sender argument is an empty string here, unlike the welcome mail, and the bool
            // from EnviarMail is not returned, so callers get no send result.
            new Utilidadess().EnviarMail(strDestinatario, strAsunto, strCuerpo, "");
        }


    }
}
