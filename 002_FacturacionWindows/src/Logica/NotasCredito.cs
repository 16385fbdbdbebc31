/*
 * Wraps one credit note's columns as settable properties and runs stored procedures on them
 * through a single Datos.Conexion instance. Each operation follows the same path: the caller fills
 * in properties, calls one method, and the method adds the properties to objConexion's command,
 * names the procedure, and runs a query, insert, modify or delete call. The result is copied back
 * into DT, IdGenerado or FilasAfectadas for the caller to read. Write paths normalize text before
 * sending it: the main record's text is trimmed and upper-cased, and the response fields are only
 * trimmed. Annulling a note also reads its detail rows and CE rows, and calls per-row updates on
 * Productos and CE objects.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Logica
{
    /// <summary>
    /// Every public method puts its parameters on the command owned by objConexion, so the
    /// parameter names used here must match the stored procedure each method names in procName.
    /// </summary>
    public class NotasCredito
    {
        /// <summary>
        /// Every method on this instance adds parameters to the ObjComando of this one Conexion
        /// object and reads its DT, IdGenerado or FilasAfectadas afterward.
        /// </summary>
        Datos.Conexion objConexion = new Datos.Conexion();

        /// <summary>
        /// Only ConsultarNotasCredito assigns it, from objConexion.DT after the query runs; until
        /// then it is an empty table with no columns.
        /// </summary>
        private DataTable _dt = new DataTable();
        /// <summary>
        /// Starts at -1 and stays there until IngresarNotasCredito copies objConexion.IdGenerado
        /// into it, so -1 means no insert has been run on this instance.
        /// </summary>
        private int _idGenerado = -1;
        /// <summary>
        /// Starts at -1 and is overwritten by the modify, response-update, delete and annul methods
        /// with objConexion.FilasAfectadas; the query and insert methods leave it alone.
        /// </summary>
        private int _filasAfectadas = -1;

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

        /// <summary>
        /// Most identifiers are nullable, so an unset property is passed to the procedures as a
        /// null parameter value rather than as zero.
        /// </summary>
        private int? _id = null;
        public int? Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Not sent by any procedure call in this class; it is used only when
        /// ConsultarNotaCreditoProximoNum falls back to the system parameters.
        /// </summary>
        private int? _idEmpresa = null;
        public int? IdEmpresa
        {
            get { return _idEmpresa; }
            set { _idEmpresa = value; }
        }

        /// <summary>
        /// Insert and modify send this trimmed and upper-cased, with empty or whitespace-only text
        /// sent as null; query and delete send it exactly as set.
        /// </summary>
        private string _numero = null;
        public string Numero
        {
            get { return _numero; }
            set { _numero = value; }
        }

        private int? _idFactura = null;
        public int? IdFactura
        {
            get { return _idFactura; }
            set { _idFactura = value; }
        }

        private DateTime? _fecha = null;
        public DateTime? Fecha
        {
            get { return _fecha; }
            set { _fecha = value; }
        }

        private int? _idEmpleadoElaboro = null;
        public int? IdEmpleadoElaboro
        {
            get { return _idEmpleadoElaboro; }
            set { _idEmpleadoElaboro = value; }
        }

        private int? _idEmpleadoReviso = null;
        public int? IdEmpleadoReviso
        {
            get { return _idEmpleadoReviso; }
            set { _idEmpleadoReviso = value; }
        }

        private int? _idEmpleadoAprobo = null;
        public int? IdEmpleadoAprobo
        {
            get { return _idEmpleadoAprobo; }
            set { _idEmpleadoAprobo = value; }
        }

        private int? _idEmpleadoContabilizo = null;
        public int? IdEmpleadoContabilizo
        {
            get { return _idEmpleadoContabilizo; }
            set { _idEmpleadoContabilizo = value; }
        }

        /// <summary>
        /// Normalized like Numero: insert and modify trim and upper-case it and turn blank text
        /// into null, while query and delete send it unchanged.
        /// </summary>
        private string _observaciones = null;
        public string Observaciones
        {
            get { return _observaciones; }
            set { _observaciones = value; }
        }

        private bool? _anulado = null;
        public bool? Anulado
        {
            get { return _anulado; }
            set { _anulado = value; }
        }

        private decimal? _total = null;
        public decimal? Total
        {
            get { return _total; }
            set { _total = value; }
        }

        /// <summary>
        /// Unlike the other amounts this is a plain decimal defaulting to 0, so it is never sent as
        /// null. Only IngresarNotasCredito sends it.
        /// </summary>
        private decimal _reteIva = 0;
        public decimal ReteIva
        {
            get { return _reteIva; }
            set { _reteIva = value; }
        }

        /// <summary>
        /// Same rules as ReteIva: it defaults to 0 and only the insert sends it.
        /// </summary>
        private decimal _reteIca = 0;
        public decimal ReteIca
        {
            get { return _reteIca; }
            set { _reteIca = value; }
        }

        /// <summary>
        /// Same rules as ReteIva: it defaults to 0 and only the insert sends it.
        /// </summary>
        private decimal _reteRenta = 0;
        public decimal ReteRenta
        {
            get { return _reteRenta; }
            set { _reteRenta = value; }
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

        /// <summary>
        /// FechaInicial and FechaFinal are sent only by ConsultarNotasCredito, next to the single
        /// Fecha value. Any range handling happens in that procedure.
        /// </summary>
        private DateTime? _fechaInicial = null;
        public DateTime? FechaInicial
        {
            get { return _fechaInicial; }
            set { _fechaInicial = value; }
        }

        private DateTime? _fechaFinal = null;
        public DateTime? FechaFinal
        {
            get { return _fechaFinal; }
            set { _fechaFinal = value; }
        }

        /// <summary>
        /// TotalInicial and TotalFinal are sent only by ConsultarNotasCredito, alongside Total.
        /// </summary>
        private decimal? _totalInicial = null;
        public decimal? TotalInicial
        {
            get { return _totalInicial; }
            set { _totalInicial = value; }
        }

        private decimal? _totalFinal = null;
        public decimal? TotalFinal
        {
            get { return _totalFinal; }
            set { _totalFinal = value; }
        }

        /// <summary>
        /// Sent only by ConsultarNotasCredito; no write method passes it.
        /// </summary>
        private int? _idCliente = null;
        public int? IdCliente
        {
            get { return _idCliente; }
            set { _idCliente = value; }
        }
        // SOENAC
        private bool? _is_valid = null;
        /// <summary>
        /// This property and the ones after it up to errors_messages_3 are written to the database
        /// only by ModificarNotasCreditoRespuestaSoenac. Each is sent under its own name as the
        /// parameter name.
        /// </summary>
        public bool? is_valid
        {
            get { return _is_valid; }
            set { _is_valid = value; }
        }

        private bool? _is_restored = null;
        public bool? is_restored
        {
            get { return _is_restored; }
            set { _is_restored = value; }
        }

        private string _algorithm = null;
        public string algorithm
        {
            get { return _algorithm; }
            set { _algorithm = value; }
        }

        private string _class = null;
        /// <summary>
        /// The @ prefix is needed because class is a C# keyword. The response-update method still
        /// sends it under the parameter name class.
        /// </summary>
        public string @class
        {
            get { return _class; }
            set { _class = value; }
        }

        private string _number = null;
        public string number
        {
            get { return _number; }
            set { _number = value; }
        }

        private string _uuid = null;
        public string uuid
        {
            get { return _uuid; }
            set { _uuid = value; }
        }

        private DateTime? _issue_date = null;
        public DateTime? issue_date
        {
            get { return _issue_date; }
            set { _issue_date = value; }
        }

        private DateTime? _expedition_date = null;
        public DateTime? expedition_date
        {
            get { return _expedition_date; }
            set { _expedition_date = value; }
        }

        private string _zip_key = null;
        public string zip_key
        {
            get { return _zip_key; }
            set { _zip_key = value; }
        }

        private string _status_code = null;
        public string status_code
        {
            get { return _status_code; }
            set { _status_code = value; }
        }

        private string _status_description = null;
        public string status_description
        {
            get { return _status_description; }
            set { _status_description = value; }
        }

        private string _status_message = null;
        public string status_message
        {
            get { return _status_message; }
            set { _status_message = value; }
        }

        private string _mail_sending_message = null;
        public string mail_sending_message
        {
            get { return _mail_sending_message; }
            set { _mail_sending_message = value; }
        }

        private string _xml_name = null;
        public string xml_name
        {
            get { return _xml_name; }
            set { _xml_name = value; }
        }

        private string _zip_name = null;
        public string zip_name
        {
            get { return _zip_name; }
            set { _zip_name = value; }
        }

        private string _signature = null;
        public string signature
        {
            get { return _signature; }
            set { _signature = value; }
        }

        private string _qr_code = null;
        public string qr_code
        {
            get { return _qr_code; }
            set { _qr_code = value; }
        }

        private string _qr_data = null;
        public string qr_data
        {
            get { return _qr_data; }
            set { _qr_data = value; }
        }

        private string _qr_link = null;
        public string qr_link
        {
            get { return _qr_link; }
            set { _qr_link = value; }
        }

        private string _pdf_download_link = null;
        public string pdf_download_link
        {
            get { return _pdf_download_link; }
            set { _pdf_download_link = value; }
        }

        private string _xml_base64_bytes = null;
        public string xml_base64_bytes
        {
            get { return _xml_base64_bytes; }
            set { _xml_base64_bytes = value; }
        }

        private string _application_response_base64_bytes = null;
        public string application_response_base64_bytes
        {
            get { return _application_response_base64_bytes; }
            set { _application_response_base64_bytes = value; }
        }

        private string _attached_document_base64_bytes = null;
        public string attached_document_base64_bytes
        {
            get { return _attached_document_base64_bytes; }
            set { _attached_document_base64_bytes = value; }
        }

        private string _pdf_base64_bytes = null;
        public string pdf_base64_bytes
        {
            get { return _pdf_base64_bytes; }
            set { _pdf_base64_bytes = value; }
        }

        private string _zip_base64_bytes = null;
        public string zip_base64_bytes
        {
            get { return _zip_base64_bytes; }
            set { _zip_base64_bytes = value; }
        }

        private int? _type_environment_id = null;
        public int? type_environment_id
        {
            get { return _type_environment_id; }
            set { _type_environment_id = value; }
        }

        /// <summary>
        /// Sent by the response-update method together with RespuestaSoenac, trimmed, with blank
        /// text becoming null like the other string fields there.
        /// </summary>
        private string _jsonSoenac = null;
        public string JsonSoenac
        {
            get { return _jsonSoenac; }
            set { _jsonSoenac = value; }
        }

        private string _respuestaSoenac = null;
        public string RespuestaSoenac
        {
            get { return _respuestaSoenac; }
            set { _respuestaSoenac = value; }
        }

        /// <summary>
        /// The three error message slots are independent strings; each one that is null or blank is
        /// sent as null on its own.
        /// </summary>
        private string _errors_messages_1 = null;
        public string errors_messages_1
        {
            get { return _errors_messages_1; }
            set { _errors_messages_1 = value; }
        }

        private string _errors_messages_2 = null;
        public string errors_messages_2
        {
            get { return _errors_messages_2; }
            set { _errors_messages_2 = value; }
        }

        private string _errors_messages_3 = null;
        public string errors_messages_3
        {
            get { return _errors_messages_3; }
            set { _errors_messages_3 = value; }
        }

        /// <summary>
        /// Sends Id, Numero, the employee, audit and status fields, plus the range bounds and
        /// IdCliente. Values go exactly as set, with no trimming or upper-casing. The matching rows
        /// end up in DT.
        /// </summary>
        public void ConsultarNotasCredito()
        {
            string procName = "ConsultarNotasCredito";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Numero", Numero));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFactura", IdFactura));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Fecha", Fecha));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoElaboro", IdEmpleadoElaboro));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoReviso", IdEmpleadoReviso));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoAprobo", IdEmpleadoAprobo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoContabilizo", IdEmpleadoContabilizo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", Observaciones));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Anulado", Anulado));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Total", Total));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInicial", FechaInicial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaFinal", FechaFinal));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalInicial", TotalInicial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalFinal", TotalFinal));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCliente", IdCliente));
            objConexion.SpName = procName;
            objConexion.ConsultarComandoSP();
            // DT now holds whatever objConexion.DT holds after ConsultarComandoSP, so callers read
            // the result from DT once this method returns.
            DT = objConexion.DT;
        }

        /// <summary>
        /// Sends every main column, including the three retention amounts, to IngresarNotasCredito
        /// and stores the id reported by objConexion. Text is normalized before sending.
        /// </summary>
        public void IngresarNotasCredito()
        {
            string procName = "IngresarNotasCredito";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            // For example, "  nc-12 " is sent as "NC-12", while "   " or null is sent as null. The
            // null check comes first, so Trim is never called on a null string.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Numero", (Numero != null && Numero.Trim() != "" ? Numero.Trim().ToUpper() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFactura", IdFactura));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Fecha", Fecha));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoElaboro", IdEmpleadoElaboro));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoReviso", IdEmpleadoReviso));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoAprobo", IdEmpleadoAprobo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoContabilizo", IdEmpleadoContabilizo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", (Observaciones != null && Observaciones.Trim() != "" ? Observaciones.Trim().ToUpper() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Anulado", Anulado));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Total", Total));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            // The retention amounts are sent only from this method, so a later
            // ModificarNotasCredito call does not pass new retention values.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteIva", ReteIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteIca", ReteIca));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteRenta", ReteRenta));
            objConexion.SpName = procName;
            objConexion.InsertarComandoSP();
            // IdGenerado is taken from objConexion after InsertarComandoSP; how that value is
            // produced is up to Conexion and the procedure.
            IdGenerado = objConexion.IdGenerado;
        }

        /// <summary>
        /// Sends the same columns as the insert except the three retentions. Numero and
        /// Observaciones are trimmed and upper-cased as in the insert. The affected row count is
        /// stored in FilasAfectadas.
        /// </summary>
        public void ModificarNotasCredito()
        {
            string procName = "ModificarNotasCredito";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Numero", (Numero != null && Numero.Trim() != "" ? Numero.Trim().ToUpper() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFactura", IdFactura));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Fecha", Fecha));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoElaboro", IdEmpleadoElaboro));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoReviso", IdEmpleadoReviso));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoAprobo", IdEmpleadoAprobo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoContabilizo", IdEmpleadoContabilizo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", (Observaciones != null && Observaciones.Trim() != "" ? Observaciones.Trim().ToUpper() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Anulado", Anulado));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Total", Total));
            // The insert audit fields are sent on update as well, so they must hold the values the
            // procedure expects. Unset, they go as null.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = procName;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Saves the stored response data for the note identified by Id. It sends only Id, the
        /// fields under the SOENAC marker, JsonSoenac, RespuestaSoenac, the error slots and
        /// IdUsuarioModifico, then stores the affected row count.
        /// </summary>
        public void ModificarNotasCreditoRespuestaSoenac()
        {
            string procName = "ModificarNotasCreditoRespuestaSoenac";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("is_valid", is_valid));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("is_restored", is_restored));
            // These strings are trimmed but not upper-cased. For example, " abc " becomes "abc",
            // and an all-space value becomes null. This keeps the stored text in its own case.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("algorithm", (algorithm != null && algorithm.Trim() != "" ? algorithm.Trim() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("class", (@class != null && @class.Trim() != "" ? @class.Trim() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("number", (number != null && number.Trim() != "" ? number.Trim() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("uuid", (uuid != null && uuid.Trim() != "" ? uuid.Trim() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("issue_date", issue_date));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("expedition_date", expedition_date));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("zip_key", (zip_key != null && zip_key.Trim() != "" ? zip_key.Trim() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("status_code", (status_code != null && status_code.Trim() != "" ? status_code.Trim() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("status_description", (status_description != null && status_description.Trim() != "" ? status_description.Trim() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("status_message", (status_message != null && status_message.Trim() != "" ? status_message.Trim() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("mail_sending_message", (mail_sending_message != null && mail_sending_message.Trim() != "" ? mail_sending_message.Trim() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("xml_name", (xml_name != null && xml_name.Trim() != "" ? xml_name.Trim() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("zip_name", (zip_name != null && zip_name.Trim() != "" ? zip_name.Trim() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("signature", (signature != null && signature.Trim() != "" ? signature.Trim() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("qr_code", (qr_code != null && qr_code.Trim() != "" ? qr_code.Trim() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("qr_data", (qr_data != null && qr_data.Trim() != "" ? qr_data.Trim() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("qr_link", (qr_link != null && qr_link.Trim() != "" ? qr_link.Trim() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("pdf_download_link", (pdf_download_link != null && pdf_download_link.Trim() != "" ? pdf_download_link.Trim() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("xml_base64_bytes", (xml_base64_bytes != null && xml_base64_bytes.Trim() != "" ? xml_base64_bytes.Trim() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("application_response_base64_bytes", (application_response_base64_bytes != null && application_response_base64_bytes.Trim() != "" ? application_response_base64_bytes.Trim() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("attached_document_base64_bytes", (attached_document_base64_bytes != null && attached_document_base64_bytes.Trim() != "" ? attached_document_base64_bytes.Trim() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("pdf_base64_bytes", (pdf_base64_bytes != null && pdf_base64_bytes.Trim() != "" ? pdf_base64_bytes.Trim() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("zip_base64_bytes", (zip_base64_bytes != null && zip_base64_bytes.Trim() != "" ? zip_base64_bytes.Trim() : null)));
            // Integer and boolean response fields go as set, including null; only the string
            // fields go through the trim-or-null step.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("type_environment_id", type_environment_id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("JsonSoenac", (JsonSoenac != null && JsonSoenac.Trim() != "" ? JsonSoenac.Trim() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("RespuestaSoenac", (RespuestaSoenac != null && RespuestaSoenac.Trim() != "" ? RespuestaSoenac.Trim() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("errors_messages_1", (errors_messages_1 != null && errors_messages_1.Trim() != "" ? errors_messages_1.Trim() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("errors_messages_2", (errors_messages_2 != null && errors_messages_2.Trim() != "" ? errors_messages_2.Trim() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("errors_messages_3", (errors_messages_3 != null && errors_messages_3.Trim() != "" ? errors_messages_3.Trim() : null)));
            // The only audit field this update sends; FechaModifico is not passed here.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.SpName = procName;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Sends the same main columns as the query, without normalizing the text, to
        /// EliminarNotasCredito, and stores the affected row count.
        /// </summary>
        public void EliminarNotasCredito()
        {
            string procName = "EliminarNotasCredito";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Numero", Numero));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFactura", IdFactura));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Fecha", Fecha));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoElaboro", IdEmpleadoElaboro));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoReviso", IdEmpleadoReviso));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoAprobo", IdEmpleadoAprobo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoContabilizo", IdEmpleadoContabilizo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", Observaciones));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Anulado", Anulado));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Total", Total));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = procName;
            objConexion.EliminarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Gets the next credit note number. It runs ConsultarNotasCreditoProximoNum, and only if
        /// that returns no rows does it read the starting number from ParametrosSistema for
        /// IdEmpresa.
        /// </summary>
        public int ConsultarNotaCreditoProximoNum()
        {
            string procName = "ConsultarNotasCreditoProximoNum";
            // No parameters are added before this call, so the procedure works out the next number
            // without any input from this object.
            objConexion.SpName = procName;
            objConexion.ConsultarComandoSP();
            // For example, if the procedure returns one row with ProximoNumero 15, the result is
            // 15. With zero rows the fallback branch runs instead, and the result is the
            // NotasCreditoInicial value from the system parameters.
            if (objConexion.DT.Rows.Count > 0)
            {
                // The column is converted through its string form. A DBNull column gives an empty
                // string, which Convert.ToInt32 rejects with a FormatException, so the first row
                // must hold a number.
                return Convert.ToInt32(objConexion.DT.Rows[0]["ProximoNumero"].ToString());
            }
            else
            {
                // The fallback reads row 0 of the system parameters, so ConsultarParametrosSistema
                // must return at least one row for the IdEmpresa set on this object, or indexing
                // the row throws.
                ParametrosSistema objParametrosSistema = new ParametrosSistema();
                objParametrosSistema.IdEmpresa = IdEmpresa;
                objParametrosSistema.ConsultarParametrosSistema();
                return Convert.ToInt32(objParametrosSistema.DT.Rows[0]["NotasCreditoInicial"].ToString());
            }
        }

        /// <summary>
        /// Runs AnularNotaCredito with Id, IdFactura, Anulado and IdUsuarioModifico, and stores the
        /// affected row count. It then reads the note's detail rows to update each product's
        /// balance, and reads the CE rows linked to this note to call AnularCE on each one. The
        /// steps run in that order.
        /// </summary>
        public void AnularNotaCredito()
        {
            string procName = "AnularNotaCredito";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            // The invoice id is sent under the parameter name IdFacturaVenta, not IdFactura, so
            // that name must match the AnularNotaCredito procedure.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFacturaVenta", IdFactura));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Anulado", Anulado));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.SpName = procName;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;

            // The detail lines are looked up by this note's Id after the annul procedure has
            // already run. They decide which products get their balance updated.
            NotasCreditoDetalle objDetalles = new NotasCreditoDetalle();
            objDetalles.IdNotaCredito = Id;
            objDetalles.ConsultarNotasCreditoDetalle();

            Productos objProductos = new Productos();
            // Convert.ToInt32 on a null int? returns 0, so an unset IdUsuarioModifico reaches the
            // product updates as 0, not null.
            objProductos.IdUsuarioModifico = Convert.ToInt32(IdUsuarioModifico);
            // One product object is reused; only Id changes per row. A product listed on several
            // detail lines is updated once per line, and with no detail rows the loop does not
            // run.
            for (int i = 0; i < objDetalles.DT.Rows.Count; i++)
            {
                // Convert.ToInt32 on a DBNull IdProducto throws InvalidCastException and stops the
                // remaining updates, so every detail row must carry a product id.
                objProductos.Id = Convert.ToInt32(objDetalles.DT.Rows[i]["IdProducto"]);
                objProductos.ModificarProductoSaldoActual();
            }

            // This CE object is used only to query the rows whose IdNc equals this note's Id. The
            // rows it reads go into its DT.
            CE objCE = new CE();
            objCE.IdNc = Id;
            objCE.ConsultarCE();
            // A second CE object does the per-row calls, so the query object's DT is not reused
            // for them. Its user id is converted the same way, with null becoming 0.
            CE objMovimientoInventario = new CE();
            objMovimientoInventario.IdUsuarioModifico = Convert.ToInt32(IdUsuarioModifico);
            // AnularCE is called once for each row returned, using that row's Id column. If no
            // rows come back, the loop does nothing.
            for (int j = 0; j < objCE.DT.Rows.Count; j++)
            {
                objMovimientoInventario.Id = Convert.ToInt32(objCE.DT.Rows[j]["Id"]);
                objMovimientoInventario.AnularCE();
            }
        }
    }
}
