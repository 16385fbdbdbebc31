/*
 * Reads and writes one kind of document record by passing this object's nullable properties as
 * named parameters to SQL Server stored procedures through a Datos.Conexion instance. A caller
 * sets the properties it needs, calls one method, and then reads the result from DT for a query,
 * IdGenerado for an insert, or FilasAfectadas for an update or delete. Every method works the same
 * way: add parameters to objConexion.ObjComando, set SpName, run one command method on the
 * connection, and copy one result back. The properties form three groups. The header group is sent
 * by insert, update and delete. A response group holds trimmed strings and is written by the
 * response update. A parallel _NC group is written only by the NotaAjuste methods. Text is
 * normalized in the C# code before it is sent: header text is upper-cased, while response text is
 * only trimmed.
 */
using System;

namespace Logica
{
	/// <summary>
	/// Descripción breve de DocumentosSoporte.
	/// </summary>
	public class DocumentosSoporte
	{
		/// <summary>
		/// The constructor does no work. Every field gets its starting value from its own
		/// initializer, so a new object has all properties null, an empty DT, and -1 in both
		/// IdGenerado and FilasAfectadas.
		/// </summary>
		public DocumentosSoporte()
		{
		}
	#region Declaraciones

		/// <summary>
		/// This single Datos.Conexion is created with the object and used by every method below.
		/// Each method adds its parameters to objConexion.ObjComando, sets SpName, runs one
		/// command, and then reads a result from the same instance. Two calls on one object
		/// therefore go through the same command object.
		/// </summary>
		Datos.Conexion objConexion = new Datos.Conexion();
		/// <summary>
		/// DT starts as an empty table rather than null, so reading DT before any query does not
		/// return null. ConsultarDocumentosSoporte replaces it with the table the connection holds
		/// after the query.
		/// </summary>
		System.Data.DataTable	_dt = new System.Data.DataTable();
		/// <summary>
		/// This holds -1 until IngresarDocumentosSoporte overwrites it with objConexion.IdGenerado.
		/// No other method changes it, so after an update or delete it still shows the id from the
		/// last insert made by this object, if any.
		/// </summary>
		int 	_idGenerado = -1;
		/// <summary>
		/// This holds -1 until one of the update or delete methods copies
		/// objConexion.FilasAfectadas into it. The insert and the query never touch it, so after an
		/// insert it still shows the count from any earlier update on this object.
		/// </summary>
		int		_filasAfectadas = -1;
		
		/// <summary>
		/// Each value field below is nullable so that an unset value reaches ADO.NET as a null
		/// parameter value. A SqlParameter whose Value is null carries no value, so the stored
		/// procedure uses the default it declares for that parameter.
		/// </summary>
		int?	_id = null;
		string	_numero = null;
		/// <summary>
		/// NumeroExacto is one of four query-only filters, along with IdResoluciones, FechaInicial
		/// and FechaFinal. Only ConsultarDocumentosSoporte sends them, so setting them has no
		/// effect on insert, update or delete.
		/// </summary>
		string	_numeroExacto = null;
		int?	_idResolucion = null;
		/// <summary>
		/// This is a string, unlike the int? IdResolucion, and is sent unchanged by the query. How
		/// its text is read is decided inside the stored procedure, not here.
		/// </summary>
		string	_idResoluciones = null;
		DateTime?	_fecha = null;
		/// <summary>
		/// FechaInicial and FechaFinal are query-only. They are sent beside the single Fecha value,
		/// not in place of it, so a caller filtering by a date range normally leaves Fecha null.
		/// </summary>
		DateTime?	_fechaInicial = null;
		DateTime?	_fechaFinal = null;
		int?	_idFormaPago = null;
		DateTime?	_fechaVencimiento = null;
		int?	_idProveedor = null;
		/// <summary>
		/// Amounts are decimal? so they reach SQL Server as decimal values without binary
		/// floating-point rounding. This class does no arithmetic on them, so TotalBruto, ReteIca,
		/// ReteRenta and TotalNeto are stored exactly as the caller set them, even if they disagree
		/// with each other.
		/// </summary>
		Decimal?	_totalBruto = null;
		Decimal?	_reteIca = null;
		Decimal?	_reteRenta = null;
		Decimal?	_totalNeto = null;
		string	_observaciones = null;
		int?	_idEmpleadoElaboro = null;
		/// <summary>
		/// The percentages and BaseRetenciones are passed through without any range check in this
		/// class. For example, a value of 2.5 and a value of 250 both reach the procedure
		/// unchanged.
		/// </summary>
		Decimal?	_porcentajeReteRenta = null;
		Decimal?	_porcentajeReteIca = null;
		Decimal?	_baseRetenciones = null;
		/// <summary>
		/// From here to _errors_messages_3, the fields hold the values of one electronic response.
		/// ModificarDocumentosSoporteRespuestaSoenac writes them and the query can filter on them.
		/// Insert, update and delete never send them.
		/// </summary>
		bool? _is_valid = null;
		bool? _is_restored = null;
		string _algorithm = null;
		string _class = null;
		string _number = null;
		string _uuid = null;
		DateTime? _issue_date = null;
		DateTime? _expedition_date = null;
		string _zip_key = null;
		string _status_code = null;
		string _status_description = null;
		string _status_message = null;
		string _mail_sending_message = null;
		string _xml_name = null;
		string _zip_name = null;
		string _signature = null;
		string _qr_code = null;
		string _qr_data = null;
		string _qr_link = null;
		string _pdf_download_link = null;
		string _xml_base64_bytes = null;
		string _application_response_base64_bytes = null;
		string _attached_document_base64_bytes = null;
		string _pdf_base64_bytes = null;
		string _zip_base64_bytes = null;
		int? _type_environment_id = null;
		/// <summary>
		/// JsonSoenac is written on its own by ModificarDocumentosSoporteJsonSoenac without
		/// trimming. It is written again, trimmed, when the full response is stored.
		/// </summary>
		string _jsonSoenac = null;
		string _respuestaSoenac = null;
		string _errors_messages_1 = null;
		string _errors_messages_2 = null;
		string _errors_messages_3 = null;
		/// <summary>
		/// This is the _NC copy of the response group. It is sent only by
		/// ModificarDocumentosSoporteNotaAjusteRespuestaSoenac and, for JsonSoenac_NC alone, by
		/// ModificarDocumentosSoporteNotaAjusteJsonSoenac. The query sends none of these fields, so
		/// it cannot filter on them.
		/// </summary>
		bool? _is_valid_NC = null;
		bool? _is_restored_NC = null;
		string _algorithm_NC = null;
		string _class_NC = null;
		string _number_NC = null;
		string _uuid_NC = null;
		DateTime? _issue_date_NC = null;
		DateTime? _expedition_date_NC = null;
		string _zip_key_NC = null;
		string _status_code_NC = null;
		string _status_description_NC = null;
		string _status_message_NC = null;
		string _mail_sending_message_NC = null;
		string _xml_name_NC = null;
		string _zip_name_NC = null;
		string _signature_NC = null;
		string _qr_code_NC = null;
		string _qr_data_NC = null;
		string _qr_link_NC = null;
		string _pdf_download_link_NC = null;
		string _xml_base64_bytes_NC = null;
		string _application_response_base64_bytes_NC = null;
		string _attached_document_base64_bytes_NC = null;
		string _pdf_base64_bytes_NC = null;
		string _zip_base64_bytes_NC = null;
		int? _type_environment_id_NC = null;
		string _jsonSoenac_NC = null;
		string _respuestaSoenac_NC = null;
		string _errors_messages_1_NC = null;
		string _errors_messages_2_NC = null;
		string _errors_messages_3_NC = null;
		/// <summary>
		/// No method fills in the audit values itself. IdUsuarioInserto, FechaInserto,
		/// IdUsuarioModifico and FechaModifico reach the procedures exactly as the caller assigned
		/// them, null included.
		/// </summary>
		int?	_idUsuarioInserto = null;
		DateTime?	_fechaInserto = null;
		int?	_idUsuarioModifico = null;
		DateTime?	_fechaModifico = null;
	
	#endregion

	#region Propiedades

	/// <summary>
	/// This is the result table of the last query on this object. The public setter allows a caller
	/// to assign any table, and the next call to ConsultarDocumentosSoporte overwrites it.
	/// </summary>
	public System.Data.DataTable DT
		{
			get{ return _dt;}
			set{ _dt = value;}
		}
		/// <summary>
		/// The setter lets a caller assign any id, but IngresarDocumentosSoporte writes the backing
		/// field directly. An insert therefore always replaces whatever was set here.
		/// </summary>
		public int	IdGenerado
		{
			get {return _idGenerado;}
			set {_idGenerado = value;}
		}
		/// <summary>
		/// This is assigned through this property by every update and by the delete, each time with
		/// the count the connection reports after its command.
		/// </summary>
		public int FilasAfectadas
		{
			get {return _filasAfectadas;}
			set {_filasAfectadas = value;}
		}
        

		

		/// <summary>
		/// Id is the one parameter every method sends. It acts as a filter in the query, as a value
		/// on insert, and as the row key for updates and delete. In every case it is sent exactly
		/// as set.
		/// </summary>
		public int?	Id
		{
			set {_id = value;}
			get {return _id;}
		}
		/// <summary>
		/// Insert and update send Numero trimmed and upper-cased, with blank text sent as null. The
		/// query and delete send it exactly as set, so a filter of " fv12 " is not normalized to
		/// "FV12" before it is compared.
		/// </summary>
		public string	Numero
		{
			set {_numero = value;}
			get {return _numero;}
		}
		public string	NumeroExacto
		{
			set {_numeroExacto = value;}
			get {return _numeroExacto;}
		}
		public int?	IdResolucion
		{
			set {_idResolucion = value;}
			get {return _idResolucion;}
		}
		/// <summary>
		/// This is query-only. No other method reads this property.
		/// </summary>
		public string	IdResoluciones
		{
			set {_idResoluciones = value;}
			get {return _idResoluciones;}
		}
		public DateTime?	Fecha
		{
			set {_fecha = value;}
			get {return _fecha;}
		}
		public DateTime?	FechaInicial
		{
			set {_fechaInicial = value;}
			get {return _fechaInicial;}
		}
		public DateTime?	FechaFinal
		{
			set {_fechaFinal = value;}
			get {return _fechaFinal;}
		}
		public int?	IdFormaPago
		{
			set {_idFormaPago = value;}
			get {return _idFormaPago;}
		}
		public DateTime?	FechaVencimiento
		{
			set {_fechaVencimiento = value;}
			get {return _fechaVencimiento;}
		}
		public int?	IdProveedor
		{
			set {_idProveedor = value;}
			get {return _idProveedor;}
		}
		public Decimal?	TotalBruto
		{
			set {_totalBruto = value;}
			get {return _totalBruto;}
		}
		public Decimal?	ReteIca
		{
			set {_reteIca = value;}
			get {return _reteIca;}
		}
		public Decimal?	ReteRenta
		{
			set {_reteRenta = value;}
			get {return _reteRenta;}
		}
		public Decimal?	TotalNeto
		{
			set {_totalNeto = value;}
			get {return _totalNeto;}
		}
		/// <summary>
		/// Observaciones follows the same rule as Numero. Insert and update trim and upper-case it,
		/// with blank text becoming null, while the query and delete pass it unchanged.
		/// </summary>
		public string	Observaciones
		{
			set {_observaciones = value;}
			get {return _observaciones;}
		}
		public int?	IdEmpleadoElaboro
		{
			set {_idEmpleadoElaboro = value;}
			get {return _idEmpleadoElaboro;}
		}
		public Decimal?	PorcentajeReteRenta
		{
			set {_porcentajeReteRenta = value;}
			get {return _porcentajeReteRenta;}
		}
		public Decimal?	PorcentajeReteIca
		{
			set {_porcentajeReteIca = value;}
			get {return _porcentajeReteIca;}
		}
		public Decimal?	BaseRetenciones
		{
			set {_baseRetenciones = value;}
			get {return _baseRetenciones;}
		}
		/// <summary>
		/// A bool? is sent as a bit parameter. Null carries no value at all, which is not the same
		/// as false.
		/// </summary>
		public bool? is_valid
		{
			set {_is_valid = value;}
			get {return _is_valid;}
		}
		public bool? is_restored
		{
			set {_is_restored = value;}
			get {return _is_restored;}
		}
		public string algorithm
		{
			set {_algorithm = value;}
			get {return _algorithm;}
		}
		/// <summary>
		/// The @ prefix is C#'s verbatim identifier form, needed because class is a keyword. The
		/// SQL parameter name is the plain word "class".
		/// </summary>
		public string @class
		{
			set {_class = value;}
			get {return _class;}
		}
		public string number
		{
			set {_number = value;}
			get {return _number;}
		}
		public string uuid
		{
			set {_uuid = value;}
			get {return _uuid;}
		}
		public DateTime? issue_date
		{
			set {_issue_date = value;}
			get {return _issue_date;}
		}
		public DateTime? expedition_date
		{
			set {_expedition_date = value;}
			get {return _expedition_date;}
		}
		public string zip_key
		{
			set {_zip_key = value;}
			get {return _zip_key;}
		}
		public string status_code
		{
			set {_status_code = value;}
			get {return _status_code;}
		}
		public string status_description
		{
			set {_status_description = value;}
			get {return _status_description;}
		}
		public string status_message
		{
			set {_status_message = value;}
			get {return _status_message;}
		}
		public string mail_sending_message
		{
			set {_mail_sending_message = value;}
			get {return _mail_sending_message;}
		}
		public string xml_name
		{
			set {_xml_name = value;}
			get {return _xml_name;}
		}
		public string zip_name
		{
			set {_zip_name = value;}
			get {return _zip_name;}
		}
		public string signature
		{
			set {_signature = value;}
			get {return _signature;}
		}
		public string qr_code
		{
			set {_qr_code = value;}
			get {return _qr_code;}
		}
		public string qr_data
		{
			set {_qr_data = value;}
			get {return _qr_data;}
		}
		public string qr_link
		{
			set {_qr_link = value;}
			get {return _qr_link;}
		}
		public string pdf_download_link
		{
			set {_pdf_download_link = value;}
			get {return _pdf_download_link;}
		}
		/// <summary>
		/// The base64 fields are kept as text. This class never decodes them, and only trims
		/// surrounding whitespace before the response update.
		/// </summary>
		public string xml_base64_bytes
		{
			set {_xml_base64_bytes = value;}
			get {return _xml_base64_bytes;}
		}
		public string application_response_base64_bytes
		{
			set {_application_response_base64_bytes = value;}
			get {return _application_response_base64_bytes;}
		}
		public string attached_document_base64_bytes
		{
			set {_attached_document_base64_bytes = value;}
			get {return _attached_document_base64_bytes;}
		}
		public string pdf_base64_bytes
		{
			set {_pdf_base64_bytes = value;}
			get {return _pdf_base64_bytes;}
		}
		public string zip_base64_bytes
		{
			set {_zip_base64_bytes = value;}
			get {return _zip_base64_bytes;}
		}
		/// <summary>
		/// This int? is sent as given. Unlike the string fields, it gets no normalization.
		/// </summary>
		public int? type_environment_id
		{
			set {_type_environment_id = value;}
			get {return _type_environment_id;}
		}
		public string JsonSoenac
		{
			set {_jsonSoenac = value;}
			get {return _jsonSoenac;}
		}
		public string RespuestaSoenac
		{
			set {_respuestaSoenac = value;}
			get {return _respuestaSoenac;}
		}
		public string errors_messages_1
		{
			set {_errors_messages_1 = value;}
			get {return _errors_messages_1;}
		}
		public string errors_messages_2
		{
			set {_errors_messages_2 = value;}
			get {return _errors_messages_2;}
		}
		public string errors_messages_3
		{
			set {_errors_messages_3 = value;}
			get {return _errors_messages_3;}
		}
		/// <summary>
		/// Each _NC property mirrors the response property of the same name without the suffix. The
		/// two groups never share a parameter, so setting one group has no effect on the other
		/// group's methods.
		/// </summary>
		public bool? is_valid_NC
		{
			set {_is_valid_NC = value;}
			get {return _is_valid_NC;}
		}
		public bool? is_restored_NC
		{
			set {_is_restored_NC = value;}
			get {return _is_restored_NC;}
		}
		public string algorithm_NC
		{
			set {_algorithm_NC = value;}
			get {return _algorithm_NC;}
		}
		public string class_NC
		{
			set {_class_NC = value;}
			get {return _class_NC;}
		}
		public string number_NC
		{
			set {_number_NC = value;}
			get {return _number_NC;}
		}
		public string uuid_NC
		{
			set {_uuid_NC = value;}
			get {return _uuid_NC;}
		}
		public DateTime? issue_date_NC
		{
			set {_issue_date_NC = value;}
			get {return _issue_date_NC;}
		}
		public DateTime? expedition_date_NC
		{
			set {_expedition_date_NC = value;}
			get {return _expedition_date_NC;}
		}
		public string zip_key_NC
		{
			set {_zip_key_NC = value;}
			get {return _zip_key_NC;}
		}
		public string status_code_NC
		{
			set {_status_code_NC = value;}
			get {return _status_code_NC;}
		}
		public string status_description_NC
		{
			set {_status_description_NC = value;}
			get {return _status_description_NC;}
		}
		public string status_message_NC
		{
			set {_status_message_NC = value;}
			get {return _status_message_NC;}
		}
		public string mail_sending_message_NC
		{
			set {_mail_sending_message_NC = value;}
			get {return _mail_sending_message_NC;}
		}
		public string xml_name_NC
		{
			set {_xml_name_NC = value;}
			get {return _xml_name_NC;}
		}
		public string zip_name_NC
		{
			set {_zip_name_NC = value;}
			get {return _zip_name_NC;}
		}
		public string signature_NC
		{
			set {_signature_NC = value;}
			get {return _signature_NC;}
		}
		public string qr_code_NC
		{
			set {_qr_code_NC = value;}
			get {return _qr_code_NC;}
		}
		public string qr_data_NC
		{
			set {_qr_data_NC = value;}
			get {return _qr_data_NC;}
		}
		public string qr_link_NC
		{
			set {_qr_link_NC = value;}
			get {return _qr_link_NC;}
		}
		public string pdf_download_link_NC
		{
			set {_pdf_download_link_NC = value;}
			get {return _pdf_download_link_NC;}
		}
		public string xml_base64_bytes_NC
		{
			set {_xml_base64_bytes_NC = value;}
			get {return _xml_base64_bytes_NC;}
		}
		public string application_response_base64_bytes_NC
		{
			set {_application_response_base64_bytes_NC = value;}
			get {return _application_response_base64_bytes_NC;}
		}
		public string attached_document_base64_bytes_NC
		{
			set {_attached_document_base64_bytes_NC = value;}
			get {return _attached_document_base64_bytes_NC;}
		}
		public string pdf_base64_bytes_NC
		{
			set {_pdf_base64_bytes_NC = value;}
			get {return _pdf_base64_bytes_NC;}
		}
		public string zip_base64_bytes_NC
		{
			set {_zip_base64_bytes_NC = value;}
			get {return _zip_base64_bytes_NC;}
		}
		public int? type_environment_id_NC
		{
			set {_type_environment_id_NC = value;}
			get {return _type_environment_id_NC;}
		}
		public string JsonSoenac_NC
		{
			set {_jsonSoenac_NC = value;}
			get {return _jsonSoenac_NC;}
		}
		public string RespuestaSoenac_NC
		{
			set {_respuestaSoenac_NC = value;}
			get {return _respuestaSoenac_NC;}
		}
		public string errors_messages_1_NC
		{
			set {_errors_messages_1_NC = value;}
			get {return _errors_messages_1_NC;}
		}
		public string errors_messages_2_NC
		{
			set {_errors_messages_2_NC = value;}
			get {return _errors_messages_2_NC;}
		}
		public string errors_messages_3_NC
		{
			set {_errors_messages_3_NC = value;}
			get {return _errors_messages_3_NC;}
		}
		/// <summary>
		/// These audit properties are sent by the query as filters and by insert, update and delete
		/// as values. The two response updates send only IdUsuarioModifico.
		/// </summary>
		public int?	IdUsuarioInserto
		{
			set {_idUsuarioInserto = value;}
			get {return _idUsuarioInserto;}
		}
		public DateTime?	FechaInserto
		{
			set {_fechaInserto = value;}
			get {return _fechaInserto;}
		}
		public int?	IdUsuarioModifico
		{
			set {_idUsuarioModifico = value;}
			get {return _idUsuarioModifico;}
		}
		public DateTime?	FechaModifico
		{
			set {_fechaModifico = value;}
			get {return _fechaModifico;}
		}
		#endregion
#region Metodos
	
		/// <summary>
		/// Metodo 			: ConsultarDocumentosSoporte
		/// Descripción		: Carga una lista de DocumentosSoporte segun los filtros enviamos
		/// Parametros		: ()
		/// </summary>
		public void ConsultarDocumentosSoporte()
		{
			// Every header, response and audit property is sent here as a filter, plus the four
			// query-only filters. Values are not trimmed or upper-cased, unlike insert and update.
			// The _NC properties are never added, so the result cannot be narrowed by them.
			const string NOMBRE_SP="ConsultarDocumentosSoporte";
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("Id", Id));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("Numero", Numero));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("IdResolucion", IdResolucion));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("Fecha", Fecha));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("IdFormaPago", IdFormaPago));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("FechaVencimiento", FechaVencimiento));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("IdProveedor", IdProveedor));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("TotalBruto", TotalBruto));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("ReteIca", ReteIca));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("ReteRenta", ReteRenta));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("TotalNeto", TotalNeto));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("Observaciones", Observaciones));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("IdEmpleadoElaboro", IdEmpleadoElaboro));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("PorcentajeReteRenta", PorcentajeReteRenta));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("PorcentajeReteIca", PorcentajeReteIca));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("BaseRetenciones", BaseRetenciones));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("is_valid", is_valid));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("is_restored", is_restored));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("algorithm", algorithm));
			// The SQL name is written as the plain word "class". The C# value comes from the
			// @class property.
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("class", @class));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("number", number));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("uuid", uuid));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("issue_date", issue_date));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("expedition_date", expedition_date));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("zip_key", zip_key));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("status_code", status_code));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("status_description", status_description));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("status_message", status_message));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("mail_sending_message", mail_sending_message));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("xml_name", xml_name));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("zip_name", zip_name));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("signature", signature));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("qr_code", qr_code));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("qr_data", qr_data));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("qr_link", qr_link));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("pdf_download_link", pdf_download_link));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("xml_base64_bytes", xml_base64_bytes));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("application_response_base64_bytes", application_response_base64_bytes));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("attached_document_base64_bytes", attached_document_base64_bytes));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("pdf_base64_bytes", pdf_base64_bytes));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("zip_base64_bytes", zip_base64_bytes));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("type_environment_id", type_environment_id));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("JsonSoenac", JsonSoenac));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("RespuestaSoenac", RespuestaSoenac));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("errors_messages_1", errors_messages_1));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("errors_messages_2", errors_messages_2));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("errors_messages_3", errors_messages_3));
			// These four parameters appear only in this method. They give the query an
			// exact-number filter, a text filter over resolutions, and a date range.
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("NumeroExacto", NumeroExacto));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("IdResoluciones", IdResoluciones));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("FechaInicial", FechaInicial));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("FechaFinal", FechaFinal));
            // The audit fields are also available as query filters. Leaving them null lets the
            // procedure's defaults apply.
            objConexion.ObjComando.Parameters.Add(
                new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(
                new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(
                new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(
                new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico));
			// SpName must be set before ConsultarComandoSP runs, because the connection runs the
			// procedure named there with the parameters already added to its command.
			objConexion.SpName = NOMBRE_SP;
			objConexion.ConsultarComandoSP();
			// The result is exposed by assigning objConexion.DT to DT. Rows come back through that
			// table, not through a return value.
			DT = objConexion.DT;
		}//Cierre del método ConsultarDocumentosSoporte()
	
		/// <summary>
		/// Metodo 			: IngresarDocumentosSoporte
		/// </summary>
		public  void IngresarDocumentosSoporte()
		{
			// Only the header and audit fields are sent on insert. None of the response or _NC
			// values are included, so those columns are left to the procedure.
			const string NOMBRE_SP="IngresarDocumentosSoporte";
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("Id", Id));
			// Blank text becomes null here. For example, " fv-12 " becomes "FV-12", while null, ""
			// and "   " all become null, so an empty string never reaches the table. ToUpper uses
			// the current culture.
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("Numero", (Numero!=null && Numero.Trim() != "") ? Numero.Trim().ToUpper():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("IdResolucion", IdResolucion));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("Fecha", Fecha));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("IdFormaPago", IdFormaPago));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("FechaVencimiento", FechaVencimiento));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("IdProveedor", IdProveedor));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("TotalBruto", TotalBruto));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("ReteIca", ReteIca));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("ReteRenta", ReteRenta));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("TotalNeto", TotalNeto));
			// Observaciones gets the same trim, upper-case and blank-to-null rule as Numero. For
			// example, "  pago parcial " is stored as "PAGO PARCIAL".
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("Observaciones", (Observaciones!=null && Observaciones.Trim() != "") ? Observaciones.Trim().ToUpper():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("IdEmpleadoElaboro", IdEmpleadoElaboro));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("PorcentajeReteRenta", PorcentajeReteRenta));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("PorcentajeReteIca", PorcentajeReteIca));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("BaseRetenciones", BaseRetenciones));
			// The audit values are passed as the caller set them. The insert does not stamp a user
			// or a time itself.
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico));
			// InsertarComandoSP runs the procedure named here. Its generated id is then read from
			// the same connection.
			objConexion.SpName = NOMBRE_SP;
			objConexion.InsertarComandoSP();
			// The id is written straight to the field rather than through IdGenerado.
			// FilasAfectadas is not touched by an insert.
			this._idGenerado = objConexion.IdGenerado;
		}//Cierre del método IngresarDocumentosSoporte()
	
		/// <summary>
		/// Metodo 			: ModificarDocumentosSoporte
		/// </summary>
		public  void ModificarDocumentosSoporte()
		{
			// The parameter list and the text normalization match the insert exactly. The
			// procedure uses Id to pick the row, and every header column is resent, so a property
			// left null is sent without a value.
			const string NOMBRE_SP="ModificarDocumentosSoporte";
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("Id", Id));
			// Numero uses the same trim, upper-case and blank-to-null rule as the insert. This
			// keeps updated numbers in the same form as newly inserted ones.
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("Numero", (Numero!=null && Numero.Trim() != "") ? Numero.Trim().ToUpper():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("IdResolucion", IdResolucion));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("Fecha", Fecha));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("IdFormaPago", IdFormaPago));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("FechaVencimiento", FechaVencimiento));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("IdProveedor", IdProveedor));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("TotalBruto", TotalBruto));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("ReteIca", ReteIca));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("ReteRenta", ReteRenta));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("TotalNeto", TotalNeto));
			// Observaciones is normalized the same way. Upper-casing here means text saved through
			// update matches text saved through insert.
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("Observaciones", (Observaciones!=null && Observaciones.Trim() != "") ? Observaciones.Trim().ToUpper():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("IdEmpleadoElaboro", IdEmpleadoElaboro));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("PorcentajeReteRenta", PorcentajeReteRenta));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("PorcentajeReteIca", PorcentajeReteIca));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("BaseRetenciones", BaseRetenciones));
			// The insert-audit values are sent on update as well. A caller that leaves them null
			// passes no value for them, and the procedure decides what that means.
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico));
			// ModificarComandoSP runs the named procedure. The count of affected rows is then read
			// from the connection.
			objConexion.SpName = NOMBRE_SP;
			objConexion.ModificarComandoSP();
			// This is assigned through the property, unlike the insert's direct field write. The
			// count is whatever objConexion reports.
			this.FilasAfectadas = objConexion.FilasAfectadas;
		}//Cierre del método ModificarDocumentosSoporte()
	
		/// <summary>
		/// Metodo 			: ModificarDocumentosSoporteJsonSoenac
		/// </summary>
		public  void ModificarDocumentosSoporteJsonSoenac()
		{
			// This narrow update sends only Id, JsonSoenac and IdUsuarioModifico, so the stored
			// text can change without resending the header. JsonSoenac is passed untrimmed here,
			// while the full response update trims it.
			const string NOMBRE_SP="ModificarDocumentosSoporteJsonSoenac";
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("Id", Id));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("JsonSoenac", JsonSoenac));
            // IdUsuarioModifico is the only audit value sent. FechaModifico is not passed, so any
            // modification time is left to the procedure.
            objConexion.ObjComando.Parameters.Add(
                new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
			objConexion.SpName = NOMBRE_SP;
			objConexion.ModificarComandoSP();
			// FilasAfectadas takes the count that ModificarComandoSP left on the connection.
			this.FilasAfectadas = objConexion.FilasAfectadas;
		}//Cierre del método ModificarDocumentosSoporteJsonSoenac()
	
		/// <summary>
		/// Metodo 			: ModificarDocumentosSoporteNotaAjusteJsonSoenac
		/// </summary>
		public  void ModificarDocumentosSoporteNotaAjusteJsonSoenac()
		{
			// This has the same three-parameter shape as ModificarDocumentosSoporteJsonSoenac but
			// carries JsonSoenac_NC. The plain JsonSoenac property is ignored here even if it is
			// set.
			const string NOMBRE_SP="ModificarDocumentosSoporteNotaAjusteJsonSoenac";
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("Id", Id));
			// JsonSoenac_NC is sent without trimming. Blank text is therefore passed as it is
			// rather than turned into null.
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("JsonSoenac_NC", JsonSoenac_NC));
            objConexion.ObjComando.Parameters.Add(
                new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
			objConexion.SpName = NOMBRE_SP;
			objConexion.ModificarComandoSP();
			// This reports the affected-row count for the _NC text update through FilasAfectadas.
			this.FilasAfectadas = objConexion.FilasAfectadas;
		}//Cierre del método ModificarDocumentosSoporteNotaAjusteJsonSoenac()
	
		/// <summary>
		/// Metodo 			: ModificarDocumentosSoporteRespuestaSoenac
		/// </summary>
		public  void ModificarDocumentosSoporteRespuestaSoenac()
		{
			// This stores one full response. Each string is trimmed and blank text becomes null,
			// so " abc " becomes "abc" and "   " becomes null. Case is kept, since upper-casing
			// base64 text would change the bytes it encodes.
			const string NOMBRE_SP="ModificarDocumentosSoporteRespuestaSoenac";
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("Id", Id));
			// The flags, dates and environment id have no whitespace to remove. They are passed
			// exactly as set, with null carrying no value.
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("is_valid", is_valid));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("is_restored", is_restored));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("algorithm", (algorithm!=null && algorithm.Trim() != "") ? algorithm.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("class", (@class!=null && @class.Trim() != "") ? @class.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("number", (number!=null && number.Trim() != "") ? number.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("uuid", (uuid!=null && uuid.Trim() != "") ? uuid.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("issue_date", issue_date));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("expedition_date", expedition_date));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("zip_key", (zip_key!=null && zip_key.Trim() != "") ? zip_key.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("status_code", (status_code!=null && status_code.Trim() != "") ? status_code.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("status_description", (status_description!=null && status_description.Trim() != "") ? status_description.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("status_message", (status_message!=null && status_message.Trim() != "") ? status_message.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("mail_sending_message", (mail_sending_message!=null && mail_sending_message.Trim() != "") ? mail_sending_message.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("xml_name", (xml_name!=null && xml_name.Trim() != "") ? xml_name.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("zip_name", (zip_name!=null && zip_name.Trim() != "") ? zip_name.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("signature", (signature!=null && signature.Trim() != "") ? signature.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("qr_code", (qr_code!=null && qr_code.Trim() != "") ? qr_code.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("qr_data", (qr_data!=null && qr_data.Trim() != "") ? qr_data.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("qr_link", (qr_link!=null && qr_link.Trim() != "") ? qr_link.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("pdf_download_link", (pdf_download_link!=null && pdf_download_link.Trim() != "") ? pdf_download_link.Trim():null));
			// Trim removes only surrounding whitespace. The base64 payload itself is not checked
			// or decoded before it is sent.
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("xml_base64_bytes", (xml_base64_bytes!=null && xml_base64_bytes.Trim() != "") ? xml_base64_bytes.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("application_response_base64_bytes", (application_response_base64_bytes!=null && application_response_base64_bytes.Trim() != "") ? application_response_base64_bytes.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("attached_document_base64_bytes", (attached_document_base64_bytes!=null && attached_document_base64_bytes.Trim() != "") ? attached_document_base64_bytes.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("pdf_base64_bytes", (pdf_base64_bytes!=null && pdf_base64_bytes.Trim() != "") ? pdf_base64_bytes.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("zip_base64_bytes", (zip_base64_bytes!=null && zip_base64_bytes.Trim() != "") ? zip_base64_bytes.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("type_environment_id", type_environment_id));
			// JsonSoenac is resent here, trimmed. This can replace what
			// ModificarDocumentosSoporteJsonSoenac stored earlier with the same text minus its
			// surrounding spaces.
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("JsonSoenac", (JsonSoenac!=null && JsonSoenac.Trim() != "") ? JsonSoenac.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("RespuestaSoenac", (RespuestaSoenac!=null && RespuestaSoenac.Trim() != "") ? RespuestaSoenac.Trim():null));
			// Error messages use the same trim-to-null rule. An empty message slot becomes null
			// rather than an empty string.
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("errors_messages_1", (errors_messages_1!=null && errors_messages_1.Trim() != "") ? errors_messages_1.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("errors_messages_2", (errors_messages_2!=null && errors_messages_2.Trim() != "") ? errors_messages_2.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("errors_messages_3", (errors_messages_3!=null && errors_messages_3.Trim() != "") ? errors_messages_3.Trim():null));
            // Only IdUsuarioModifico joins the response parameters. No header values are sent, so
            // the totals and dates stay as the procedure leaves them.
            objConexion.ObjComando.Parameters.Add(
                new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
			objConexion.SpName = NOMBRE_SP;
			objConexion.ModificarComandoSP();
			// The affected-row count from the response update is copied into FilasAfectadas.
			this.FilasAfectadas = objConexion.FilasAfectadas;
		}//Cierre del método ModificarDocumentosSoporteRespuestaSoenac()
	
		/// <summary>
		/// Metodo 			: ModificarDocumentosSoporteNotaAjusteRespuestaSoenac
		/// </summary>
		public  void ModificarDocumentosSoporteNotaAjusteRespuestaSoenac()
		{
			// This mirrors the response update for the _NC fields, with the same rule of trimming,
			// keeping case and turning blank text into null. None of the response fields without
			// the suffix are sent.
			const string NOMBRE_SP="ModificarDocumentosSoporteNotaAjusteRespuestaSoenac";
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("Id", Id));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("is_valid_NC", is_valid_NC));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("is_restored_NC", is_restored_NC));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("algorithm_NC", (algorithm_NC!=null && algorithm_NC.Trim() != "") ? algorithm_NC.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("class_NC", (class_NC!=null && class_NC.Trim() != "") ? class_NC.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("number_NC", (number_NC!=null && number_NC.Trim() != "") ? number_NC.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("uuid_NC", (uuid_NC!=null && uuid_NC.Trim() != "") ? uuid_NC.Trim():null));
			// The _NC dates are passed as set, with no conversion. A null date carries no value.
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("issue_date_NC", issue_date_NC));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("expedition_date_NC", expedition_date_NC));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("zip_key_NC", (zip_key_NC!=null && zip_key_NC.Trim() != "") ? zip_key_NC.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("status_code_NC", (status_code_NC!=null && status_code_NC.Trim() != "") ? status_code_NC.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("status_description_NC", (status_description_NC!=null && status_description_NC.Trim() != "") ? status_description_NC.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("status_message_NC", (status_message_NC!=null && status_message_NC.Trim() != "") ? status_message_NC.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("mail_sending_message_NC", (mail_sending_message_NC!=null && mail_sending_message_NC.Trim() != "") ? mail_sending_message_NC.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("xml_name_NC", (xml_name_NC!=null && xml_name_NC.Trim() != "") ? xml_name_NC.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("zip_name_NC", (zip_name_NC!=null && zip_name_NC.Trim() != "") ? zip_name_NC.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("signature_NC", (signature_NC!=null && signature_NC.Trim() != "") ? signature_NC.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("qr_code_NC", (qr_code_NC!=null && qr_code_NC.Trim() != "") ? qr_code_NC.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("qr_data_NC", (qr_data_NC!=null && qr_data_NC.Trim() != "") ? qr_data_NC.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("qr_link_NC", (qr_link_NC!=null && qr_link_NC.Trim() != "") ? qr_link_NC.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("pdf_download_link_NC", (pdf_download_link_NC!=null && pdf_download_link_NC.Trim() != "") ? pdf_download_link_NC.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("xml_base64_bytes_NC", (xml_base64_bytes_NC!=null && xml_base64_bytes_NC.Trim() != "") ? xml_base64_bytes_NC.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("application_response_base64_bytes_NC", (application_response_base64_bytes_NC!=null && application_response_base64_bytes_NC.Trim() != "") ? application_response_base64_bytes_NC.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("attached_document_base64_bytes_NC", (attached_document_base64_bytes_NC!=null && attached_document_base64_bytes_NC.Trim() != "") ? attached_document_base64_bytes_NC.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("pdf_base64_bytes_NC", (pdf_base64_bytes_NC!=null && pdf_base64_bytes_NC.Trim() != "") ? pdf_base64_bytes_NC.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("zip_base64_bytes_NC", (zip_base64_bytes_NC!=null && zip_base64_bytes_NC.Trim() != "") ? zip_base64_bytes_NC.Trim():null));
			// type_environment_id_NC is passed as a raw int?, just like its counterpart in the
			// response update.
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("type_environment_id_NC", type_environment_id_NC));
			// JsonSoenac_NC is trimmed here, unlike in
			// ModificarDocumentosSoporteNotaAjusteJsonSoenac, which sends it as set.
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("JsonSoenac_NC", (JsonSoenac_NC!=null && JsonSoenac_NC.Trim() != "") ? JsonSoenac_NC.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("RespuestaSoenac_NC", (RespuestaSoenac_NC!=null && RespuestaSoenac_NC.Trim() != "") ? RespuestaSoenac_NC.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("errors_messages_1_NC", (errors_messages_1_NC!=null && errors_messages_1_NC.Trim() != "") ? errors_messages_1_NC.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("errors_messages_2_NC", (errors_messages_2_NC!=null && errors_messages_2_NC.Trim() != "") ? errors_messages_2_NC.Trim():null));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("errors_messages_3_NC", (errors_messages_3_NC!=null && errors_messages_3_NC.Trim() != "") ? errors_messages_3_NC.Trim():null));
            // IdUsuarioModifico is the only value shared with the non-_NC methods.
            objConexion.ObjComando.Parameters.Add(
                new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
			objConexion.SpName = NOMBRE_SP;
			objConexion.ModificarComandoSP();
			// FilasAfectadas reports the count from the _NC response update.
			this.FilasAfectadas = objConexion.FilasAfectadas;
		}//Cierre del método ModificarDocumentosSoporteNotaAjusteRespuestaSoenac()
	
		/// <summary>
		/// Metodo 			: EliminarDocumentosSoporte
		/// </summary>
		public  void EliminarDocumentosSoporte()
		{
			// This sends the same header and audit parameters as the update, but exactly as set,
			// with no trimming or upper-casing of Numero or Observaciones. Which of these values
			// the procedure uses to choose rows is decided there.
			const string NOMBRE_SP="EliminarDocumentosSoporte";
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("Id", Id));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("Numero", Numero));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("IdResolucion", IdResolucion));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("Fecha", Fecha));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("IdFormaPago", IdFormaPago));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("FechaVencimiento", FechaVencimiento));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("IdProveedor", IdProveedor));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("TotalBruto", TotalBruto));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("ReteIca", ReteIca));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("ReteRenta", ReteRenta));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("TotalNeto", TotalNeto));
			// Unlike in the update, Observaciones goes out raw here, with its spaces and case
			// unchanged.
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("Observaciones", Observaciones));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("IdEmpleadoElaboro", IdEmpleadoElaboro));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("PorcentajeReteRenta", PorcentajeReteRenta));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("PorcentajeReteIca", PorcentajeReteIca));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("BaseRetenciones", BaseRetenciones));
			// The audit values are sent on delete too. A caller that leaves them null passes no
			// value for them.
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
			objConexion.ObjComando.Parameters.Add(
				new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico));
			objConexion.SpName = NOMBRE_SP;
			// EliminarComandoSP runs the procedure named in SpName using every parameter added
			// above.
			objConexion.EliminarComandoSP();
			// After a delete, FilasAfectadas holds the count the connection reports. IdGenerado
			// and DT keep whatever earlier calls left in them.
			this.FilasAfectadas = objConexion.FilasAfectadas;
		}//Cierre del método EliminarDocumentosSoporte()
	
		#endregion
	}
}
