/*
 * Holds one payroll record as nullable properties and moves it to and from SQL Server through
 * stored procedures run by a Conexion object. Each public method appends SqlParameter objects
 * built from the current property values to objConexion.ObjComando, sets SpName to the procedure
 * name, calls one Conexion method, and copies one result back: DT for the query, IdGenerado for
 * the two inserts, and FilasAfectadas for the two updates and the delete. The caller sets the
 * properties first and then calls a method. The methods differ in which properties they send and
 * in whether they trim and uppercase text before sending.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Datos;

namespace Logica
{
    public class Nominas
    {
        /// <summary>
        /// Connection helper shared by every method of this instance: each method adds to its
        /// ObjComando.Parameters, sets its SpName and reads back its DT, IdGenerado or
        /// FilasAfectadas. Nothing in this class removes parameters from that command, so any
        /// clearing between two calls on the same instance is up to Conexion.
        /// </summary>
        Conexion objConexion = new Conexion();

        /// <summary>
        /// Starts as an empty table, so DT is not null until a caller or ConsultarNominas assigns
        /// it; ConsultarNominas replaces it with whatever objConexion.DT returns.
        /// </summary>
        private DataTable _dt = new DataTable();
        public DataTable DT
        {
            get { return _dt; }
            set { _dt = value; }
        }

        /// <summary>
        /// -1 means no insert has completed on this instance. IngresarNominas and
        /// IngresarNotasAjusteEliminacion overwrite it from objConexion.IdGenerado only after
        /// InsertarComandoSP returns, so if that call throws the earlier value stays.
        /// </summary>
        private int _idGenerado = -1;
        public int IdGenerado
        {
            get { return _idGenerado; }
            set { _idGenerado = value; }
        }

        /// <summary>
        /// -1 until ModificarNominas, ModificarNominasRespuestaSoenac or EliminarNominas copies
        /// objConexion.FilasAfectadas after its Conexion call returns; a throwing call leaves the
        /// previous value in place.
        /// </summary>
        private int _filasAfectadas = -1;
        public int FilasAfectadas
        {
            get { return _filasAfectadas; }
            set { _filasAfectadas = value; }
        }

        #region Propiedades

        /// <summary>
        /// Every property below starts as null. A null Int32?, Decimal?, Boolean? or DateTime?
        /// boxes to a null object, and ADO.NET treats a parameter whose Value is null as not
        /// supplied, so the procedure uses its declared default or fails if it has none. Id is the
        /// only property sent by all six methods.
        /// </summary>
        private Int32? _id = null;
        public Int32? Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Sent by every method except ModificarNominasRespuestaSoenac.
        /// </summary>
        private Int32? _idEmpresa = null;
        public Int32? IdEmpresa
        {
            get { return _idEmpresa; }
            set { _idEmpresa = value; }
        }

        /// <summary>
        /// Sent by ConsultarNominas, IngresarNominas, ModificarNominas and EliminarNominas, but not
        /// by IngresarNotasAjusteEliminacion or ModificarNominasRespuestaSoenac.
        /// </summary>
        private Int32? _idEmpleado = null;
        public Int32? IdEmpleado
        {
            get { return _idEmpleado; }
            set { _idEmpleado = value; }
        }

        /// <summary>
        /// IngresarNominas, IngresarNotasAjusteEliminacion and ModificarNominas send this trimmed
        /// and uppercased, with blank text turned into null. ConsultarNominas and EliminarNominas
        /// send it exactly as stored, so ' n-7 ' reaches those two procedures with its spaces and
        /// lower case.
        /// </summary>
        private String _numero = null;
        public String Numero
        {
            get { return _numero; }
            set { _numero = value; }
        }

        /// <summary>
        /// Only ConsultarNominas sends this, as a parameter separate from Numero; none of the
        /// writing methods reads it.
        /// </summary>
        private String _numeroExacto = null;
        public String NumeroExacto
        {
            get { return _numeroExacto; }
            set { _numeroExacto = value; }
        }

        /// <summary>
        /// Sent by every method except ModificarNominasRespuestaSoenac.
        /// </summary>
        private Int32? _idPeriodoPago = null;
        public Int32? IdPeriodoPago
        {
            get { return _idPeriodoPago; }
            set { _idPeriodoPago = value; }
        }

        private Int32? _idTipoTrabajador = null;
        public Int32? IdTipoTrabajador
        {
            get { return _idTipoTrabajador; }
            set { _idTipoTrabajador = value; }
        }

        private Int32? _idSubTipoTrabajador = null;
        public Int32? IdSubTipoTrabajador
        {
            get { return _idSubTipoTrabajador; }
            set { _idSubTipoTrabajador = value; }
        }

        /// <summary>
        /// As a Boolean? this and SalarioIntegral have three states: true, false, or null, and null
        /// leaves the parameter unsupplied.
        /// </summary>
        private Boolean? _pensionAltoRiesgo = null;
        public Boolean? PensionAltoRiesgo
        {
            get { return _pensionAltoRiesgo; }
            set { _pensionAltoRiesgo = value; }
        }

        private Boolean? _salarioIntegral = null;
        public Boolean? SalarioIntegral
        {
            get { return _salarioIntegral; }
            set { _salarioIntegral = value; }
        }

        private Int32? _idTipoContrato = null;
        public Int32? IdTipoContrato
        {
            get { return _idTipoContrato; }
            set { _idTipoContrato = value; }
        }

        private Decimal? _salarioBasico = null;
        public Decimal? SalarioBasico
        {
            get { return _salarioBasico; }
            set { _salarioBasico = value; }
        }

        /// <summary>
        /// Dates are passed as .NET DateTime values with no time zone or date-only conversion in
        /// this class.
        /// </summary>
        private DateTime? _fechaAdmision = null;
        public DateTime? FechaAdmision
        {
            get { return _fechaAdmision; }
            set { _fechaAdmision = value; }
        }

        private DateTime? _fechaInicio = null;
        public DateTime? FechaInicio
        {
            get { return _fechaInicio; }
            set { _fechaInicio = value; }
        }

        private DateTime? _fechaFin = null;
        public DateTime? FechaFin
        {
            get { return _fechaFin; }
            set { _fechaFin = value; }
        }

        /// <summary>
        /// Sent as set; nothing in this class derives it from FechaInicio and FechaFin, so the
        /// procedures receive whatever the caller assigned.
        /// </summary>
        private Int32? _diasPeriodo = null;
        public Int32? DiasPeriodo
        {
            get { return _diasPeriodo; }
            set { _diasPeriodo = value; }
        }

        private DateTime? _fechaEmision = null;
        public DateTime? FechaEmision
        {
            get { return _fechaEmision; }
            set { _fechaEmision = value; }
        }

        /// <summary>
        /// Sent by ConsultarNominas, IngresarNominas, ModificarNominas and EliminarNominas.
        /// </summary>
        private Int32? _idFormaPagoSoenac = null;
        public Int32? IdFormaPagoSoenac
        {
            get { return _idFormaPagoSoenac; }
            set { _idFormaPagoSoenac = value; }
        }

        private Int32? _idMedioPago = null;
        public Int32? IdMedioPago
        {
            get { return _idMedioPago; }
            set { _idMedioPago = value; }
        }

        /// <summary>
        /// Normalized like Numero in IngresarNominas and ModificarNominas and sent raw by
        /// ConsultarNominas. EliminarNominas sends neither this nor IdTipoCuentaBanco nor
        /// NumeroCuentaBanco.
        /// </summary>
        private String _banco = null;
        public String Banco
        {
            get { return _banco; }
            set { _banco = value; }
        }

        /// <summary>
        /// Numeric, so it is passed as set by ConsultarNominas, IngresarNominas and
        /// ModificarNominas, with no normalization.
        /// </summary>
        private Int32? _idTipoCuentaBanco = null;
        public Int32? IdTipoCuentaBanco
        {
            get { return _idTipoCuentaBanco; }
            set { _idTipoCuentaBanco = value; }
        }

        /// <summary>
        /// The insert and update methods uppercase the whole account text, so any letters in it are
        /// sent in upper case; ' 12ab ' becomes '12AB' and '   ' becomes null.
        /// </summary>
        private String _numeroCuentaBanco = null;
        public String NumeroCuentaBanco
        {
            get { return _numeroCuentaBanco; }
            set { _numeroCuentaBanco = value; }
        }

        private DateTime? _fechaPago = null;
        public DateTime? FechaPago
        {
            get { return _fechaPago; }
            set { _fechaPago = value; }
        }

        private Int32? _diasTrabajadosPeriodo = null;
        public Int32? DiasTrabajadosPeriodo
        {
            get { return _diasTrabajadosPeriodo; }
            set { _diasTrabajadosPeriodo = value; }
        }

        private Decimal? _salarioPeriodo = null;
        public Decimal? SalarioPeriodo
        {
            get { return _salarioPeriodo; }
            set { _salarioPeriodo = value; }
        }

        private Decimal? _auxilioTransporte = null;
        public Decimal? AuxilioTransporte
        {
            get { return _auxilioTransporte; }
            set { _auxilioTransporte = value; }
        }

        /// <summary>
        /// The four vacation properties are sent only by ConsultarNominas and IngresarNominas.
        /// ModificarNominas and EliminarNominas leave them out, so an update through
        /// ModificarNominas passes no vacation values.
        /// </summary>
        private Int32? _vacacionesComunesCantidadDias = null;
        public Int32? VacacionesComunesCantidadDias
        {
            get { return _vacacionesComunesCantidadDias; }
            set { _vacacionesComunesCantidadDias = value; }
        }

        private Decimal? _vacacionesComunesPago = null;
        public Decimal? VacacionesComunesPago
        {
            get { return _vacacionesComunesPago; }
            set { _vacacionesComunesPago = value; }
        }

        /// <summary>
        /// Decimal? rather than the Int32? used for common vacation days, so a fractional count
        /// such as 1.5 can be carried.
        /// </summary>
        private Decimal? _vacacionesCompensadasCantidadDias = null;
        public Decimal? VacacionesCompensadasCantidadDias
        {
            get { return _vacacionesCompensadasCantidadDias; }
            set { _vacacionesCompensadasCantidadDias = value; }
        }

        private Decimal? _vacacionesCompensadasPago = null;
        public Decimal? VacacionesCompensadasPago
        {
            get { return _vacacionesCompensadasPago; }
            set { _vacacionesCompensadasPago = value; }
        }

        /// <summary>
        /// DiasCalculoPrima and PagoPrima are sent by ConsultarNominas, IngresarNominas and
        /// ModificarNominas, but not by EliminarNominas.
        /// </summary>
        private Int32? _diasCalculoPrima = null;
        public Int32? DiasCalculoPrima
        {
            get { return _diasCalculoPrima; }
            set { _diasCalculoPrima = value; }
        }

        private Decimal? _pagoPrima = null;
        public Decimal? PagoPrima
        {
            get { return _pagoPrima; }
            set { _pagoPrima = value; }
        }

        /// <summary>
        /// The three cesantías properties go out only from ConsultarNominas and IngresarNominas.
        /// </summary>
        private Decimal? _pagoCesantias = null;
        public Decimal? PagoCesantias
        {
            get { return _pagoCesantias; }
            set { _pagoCesantias = value; }
        }

        private Decimal? _porcentajeInteresCesantias = null;
        public Decimal? PorcentajeInteresCesantias
        {
            get { return _porcentajeInteresCesantias; }
            set { _porcentajeInteresCesantias = value; }
        }

        private Decimal? _pagoInteresCesantias = null;
        public Decimal? PagoInteresCesantias
        {
            get { return _pagoInteresCesantias; }
            set { _pagoInteresCesantias = value; }
        }

        /// <summary>
        /// BonificacionPagoNoSalarial and the two auxilio payments after it are sent by
        /// IngresarNominas alone; no query, update or delete passes them.
        /// </summary>
        private Decimal? _bonificacionPagoNoSalarial = null;
        public Decimal? BonificacionPagoNoSalarial
        {
            get { return _bonificacionPagoNoSalarial; }
            set { _bonificacionPagoNoSalarial = value; }
        }

        private Decimal? _auxilioAlimentacionPago = null;
        public Decimal? AuxilioAlimentacionPago
        {
            get { return _auxilioAlimentacionPago; }
            set { _auxilioAlimentacionPago = value; }
        }

        private Decimal? _auxilioHospedajePago = null;
        public Decimal? AuxilioHospedajePago
        {
            get { return _auxilioHospedajePago; }
            set { _auxilioHospedajePago = value; }
        }

        /// <summary>
        /// PorcentajeSalud, PagoSalud, PorcentajePension and PagoPension are sent by
        /// ConsultarNominas, IngresarNominas, ModificarNominas and EliminarNominas. This class does
        /// not compute either payment from its percentage.
        /// </summary>
        private Decimal? _porcentajeSalud = null;
        public Decimal? PorcentajeSalud
        {
            get { return _porcentajeSalud; }
            set { _porcentajeSalud = value; }
        }

        private Decimal? _pagoSalud = null;
        public Decimal? PagoSalud
        {
            get { return _pagoSalud; }
            set { _pagoSalud = value; }
        }

        private Decimal? _porcentajePension = null;
        public Decimal? PorcentajePension
        {
            get { return _porcentajePension; }
            set { _porcentajePension = value; }
        }

        private Decimal? _pagoPension = null;
        public Decimal? PagoPension
        {
            get { return _pagoPension; }
            set { _pagoPension = value; }
        }

        /// <summary>
        /// Passed through unchanged by the same four methods, like the three totals below.
        /// </summary>
        private Decimal? _redondeo = null;
        public Decimal? Redondeo
        {
            get { return _redondeo; }
            set { _redondeo = value; }
        }

        /// <summary>
        /// Totals are only carried here. No method adds up devengado and deducido or checks
        /// TotalDocumento against them, so the procedures receive whatever the caller computed.
        /// </summary>
        private Decimal? _totalDevengado = null;
        public Decimal? TotalDevengado
        {
            get { return _totalDevengado; }
            set { _totalDevengado = value; }
        }

        private Decimal? _totalDeducido = null;
        public Decimal? TotalDeducido
        {
            get { return _totalDeducido; }
            set { _totalDeducido = value; }
        }

        private Decimal? _totalDocumento = null;
        public Decimal? TotalDocumento
        {
            get { return _totalDocumento; }
            set { _totalDocumento = value; }
        }

        /// <summary>
        /// IngresarNominas sends none of the properties from is_valid through RespuestaSoenac.
        /// ConsultarNominas, ModificarNominas, ModificarNominasRespuestaSoenac and EliminarNominas
        /// send all of them.
        /// </summary>
        private Boolean? _is_valid = null;
        public Boolean? is_valid
        {
            get { return _is_valid; }
            set { _is_valid = value; }
        }

        private Boolean? _is_restored = null;
        public Boolean? is_restored
        {
            get { return _is_restored; }
            set { _is_restored = value; }
        }

        private String _algorithm = null;
        public String algorithm
        {
            get { return _algorithm; }
            set { _algorithm = value; }
        }

        /// <summary>
        /// Uses the verbatim prefix because class is a C# keyword; the SqlParameter name is the
        /// plain string "class".
        /// </summary>
        private String _class = null;
        public String @class
        {
            get { return _class; }
            set { _class = value; }
        }

        private String _number = null;
        public String number
        {
            get { return _number; }
            set { _number = value; }
        }

        private String _uuid = null;
        public String uuid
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

        private String _zip_key = null;
        public String zip_key
        {
            get { return _zip_key; }
            set { _zip_key = value; }
        }

        private String _status_code = null;
        public String status_code
        {
            get { return _status_code; }
            set { _status_code = value; }
        }

        private String _status_description = null;
        public String status_description
        {
            get { return _status_description; }
            set { _status_description = value; }
        }

        private String _status_message = null;
        public String status_message
        {
            get { return _status_message; }
            set { _status_message = value; }
        }

        private String _mail_sending_message = null;
        public String mail_sending_message
        {
            get { return _mail_sending_message; }
            set { _mail_sending_message = value; }
        }

        private String _xml_name = null;
        public String xml_name
        {
            get { return _xml_name; }
            set { _xml_name = value; }
        }

        private String _zip_name = null;
        public String zip_name
        {
            get { return _zip_name; }
            set { _zip_name = value; }
        }

        private String _signature = null;
        public String signature
        {
            get { return _signature; }
            set { _signature = value; }
        }

        private String _qr_code = null;
        public String qr_code
        {
            get { return _qr_code; }
            set { _qr_code = value; }
        }

        private String _qr_data = null;
        public String qr_data
        {
            get { return _qr_data; }
            set { _qr_data = value; }
        }

        private String _qr_link = null;
        public String qr_link
        {
            get { return _qr_link; }
            set { _qr_link = value; }
        }

        private String _pdf_download_link = null;
        public String pdf_download_link
        {
            get { return _pdf_download_link; }
            set { _pdf_download_link = value; }
        }

        /// <summary>
        /// ModificarNominas sends this and the other base64 properties trimmed and uppercased.
        /// ModificarNominasRespuestaSoenac sends them trimmed with case kept. ConsultarNominas and
        /// EliminarNominas send them unchanged.
        /// </summary>
        private String _xml_base64_bytes = null;
        public String xml_base64_bytes
        {
            get { return _xml_base64_bytes; }
            set { _xml_base64_bytes = value; }
        }

        private String _application_response_base64_bytes = null;
        public String application_response_base64_bytes
        {
            get { return _application_response_base64_bytes; }
            set { _application_response_base64_bytes = value; }
        }

        private String _attached_document_base64_bytes = null;
        public String attached_document_base64_bytes
        {
            get { return _attached_document_base64_bytes; }
            set { _attached_document_base64_bytes = value; }
        }

        private String _pdf_base64_bytes = null;
        public String pdf_base64_bytes
        {
            get { return _pdf_base64_bytes; }
            set { _pdf_base64_bytes = value; }
        }

        private String _zip_base64_bytes = null;
        public String zip_base64_bytes
        {
            get { return _zip_base64_bytes; }
            set { _zip_base64_bytes = value; }
        }

        /// <summary>
        /// Numeric, so no method trims it; it is sent by the same four methods as the text fields
        /// around it.
        /// </summary>
        private Int32? _type_environment_id = null;
        public Int32? type_environment_id
        {
            get { return _type_environment_id; }
            set { _type_environment_id = value; }
        }

        private String _jsonSoenac = null;
        public String JsonSoenac
        {
            get { return _jsonSoenac; }
            set { _jsonSoenac = value; }
        }

        private String _respuestaSoenac = null;
        public String RespuestaSoenac
        {
            get { return _respuestaSoenac; }
            set { _respuestaSoenac = value; }
        }

        /// <summary>
        /// The three error message properties are trimmed but never uppercased, even in
        /// ModificarNominas. ConsultarNominas sends them raw, and EliminarNominas does not send
        /// them.
        /// </summary>
        private String _errors_messages_1 = null;
        public String errors_messages_1
        {
            get { return _errors_messages_1; }
            set { _errors_messages_1 = value; }
        }

        private String _errors_messages_2 = null;
        public String errors_messages_2
        {
            get { return _errors_messages_2; }
            set { _errors_messages_2 = value; }
        }

        private String _errors_messages_3 = null;
        public String errors_messages_3
        {
            get { return _errors_messages_3; }
            set { _errors_messages_3 = value; }
        }

        /// <summary>
        /// Anho and Mes are sent only by ConsultarNominas; no writing method passes them.
        /// </summary>
        private Int32? _anho = null;
        public Int32? Anho
        {
            get { return _anho; }
            set { _anho = value; }
        }

        private Int32? _mes = null;
        public Int32? Mes
        {
            get { return _mes; }
            set { _mes = value; }
        }

        /// <summary>
        /// Sent only by IngresarNominas and IngresarNotasAjusteEliminacion, so the document type
        /// goes out on insert and not with the query, updates or delete.
        /// </summary>
        private Int32? _idTipoDocumento = null;
        public Int32? IdTipoDocumento
        {
            get { return _idTipoDocumento; }
            set { _idTipoDocumento = value; }
        }

        /// <summary>
        /// Sent only by IngresarNotasAjusteEliminacion.
        /// </summary>
        private Int32? _idDocumentoAjustado = null;
        public Int32? IdDocumentoAjustado
        {
            get { return _idDocumentoAjustado; }
            set { _idDocumentoAjustado = value; }
        }

        private Int32? _idDocumentoAjustadoPor = null;
        public Int32? IdDocumentoAjustadoPor
        {
            get { return _idDocumentoAjustadoPor; }
            set { _idDocumentoAjustadoPor = value; }
        }

        /// <summary>
        /// The audit values are passed as the caller set them. Nothing here fills FechaInserto or
        /// FechaModifico with the current time, so a null leaves them to the procedure's default.
        /// Of these four, ModificarNominasRespuestaSoenac sends only IdUsuarioModifico.
        /// </summary>
        private Int32? _idUsuarioInserto = null;
        public Int32? IdUsuarioInserto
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

        private Int32? _idUsuarioModifico = null;
        public Int32? IdUsuarioModifico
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

        #endregion

        #region Metodos


        /// <summary>
        /// Sends nearly every property as input to the ConsultarNominas procedure, with no trimming
        /// or uppercasing, runs it through ConsultarComandoSP and exposes the resulting table
        /// through DT. Properties left null are not supplied. It is the only method that sends
        /// NumeroExacto, Anho and Mes. It leaves out the bonus and auxilio payments,
        /// IdTipoDocumento and both adjustment ids.
        /// </summary>
        public void ConsultarNominas()
        {
            String sp = "ConsultarNominas";

            // Each Add appends to the shared command. SqlClient passes these to the procedure by
            // name, so their order does not matter, but each name must match a parameter of the
            // procedure.
            objConexion.ObjComando.Parameters.Add( new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdEmpleado", IdEmpleado));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("Numero", Numero));
            // Numero, on the previous line, is also sent raw here, so a value with spaces or lower
            // case reaches the query as typed, unlike in the insert and update methods.
            objConexion.ObjComando.Parameters.Add( new SqlParameter("NumeroExacto", NumeroExacto));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdPeriodoPago", IdPeriodoPago));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdTipoTrabajador", IdTipoTrabajador));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdSubTipoTrabajador", IdSubTipoTrabajador));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("PensionAltoRiesgo", PensionAltoRiesgo));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("SalarioIntegral", SalarioIntegral));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdTipoContrato", IdTipoContrato));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("SalarioBasico", SalarioBasico));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("FechaAdmision", FechaAdmision));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("FechaInicio", FechaInicio));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("FechaFin", FechaFin));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("DiasPeriodo", DiasPeriodo));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("FechaEmision", FechaEmision));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdFormaPagoSoenac", IdFormaPagoSoenac));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdMedioPago", IdMedioPago));
            // Banco and NumeroCuentaBanco are sent raw here, while the insert and update store
            // trimmed upper-case text, so ' banco x ' would not be sent the same way by both.
            objConexion.ObjComando.Parameters.Add( new SqlParameter("Banco", Banco));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdTipoCuentaBanco", IdTipoCuentaBanco));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("NumeroCuentaBanco", NumeroCuentaBanco));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("FechaPago", FechaPago));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("DiasTrabajadosPeriodo", DiasTrabajadosPeriodo));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("SalarioPeriodo", SalarioPeriodo));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("AuxilioTransporte", AuxilioTransporte));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("VacacionesComunesCantidadDias", VacacionesComunesCantidadDias));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("VacacionesComunesPago", VacacionesComunesPago));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("VacacionesCompensadasCantidadDias", VacacionesCompensadasCantidadDias));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("VacacionesCompensadasPago", VacacionesCompensadasPago));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("DiasCalculoPrima", DiasCalculoPrima));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("PagoPrima", PagoPrima));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("PagoCesantias", PagoCesantias));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("PorcentajeInteresCesantias", PorcentajeInteresCesantias));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("PagoInteresCesantias", PagoInteresCesantias));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("PorcentajeSalud", PorcentajeSalud));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("PagoSalud", PagoSalud));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("PorcentajePension", PorcentajePension));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("PagoPension", PagoPension));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("Redondeo", Redondeo));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("TotalDevengado", TotalDevengado));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("TotalDeducido", TotalDeducido));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("TotalDocumento", TotalDocumento));
            // The result properties from here on are sent untouched, including the three error
            // messages that the update methods trim.
            objConexion.ObjComando.Parameters.Add( new SqlParameter("is_valid", is_valid));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("is_restored", is_restored));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("algorithm", algorithm));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("class", @class));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("number", number));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("uuid", uuid));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("issue_date", issue_date));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("expedition_date", expedition_date));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("zip_key", zip_key));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("status_code", status_code));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("status_description", status_description));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("status_message", status_message));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("mail_sending_message", mail_sending_message));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("xml_name", xml_name));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("zip_name", zip_name));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("signature", signature));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("qr_code", qr_code));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("qr_data", qr_data));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("qr_link", qr_link));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("pdf_download_link", pdf_download_link));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("xml_base64_bytes", xml_base64_bytes));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("application_response_base64_bytes", application_response_base64_bytes));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("attached_document_base64_bytes", attached_document_base64_bytes));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("pdf_base64_bytes", pdf_base64_bytes));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("zip_base64_bytes", zip_base64_bytes));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("type_environment_id", type_environment_id));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("JsonSoenac", JsonSoenac));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("RespuestaSoenac", RespuestaSoenac));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("errors_messages_1", errors_messages_1));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("errors_messages_2", errors_messages_2));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("errors_messages_3", errors_messages_3));
            // Anho and Mes appear only in this parameter set.
            objConexion.ObjComando.Parameters.Add( new SqlParameter("Anho", Anho));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("Mes", Mes));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = sp;
            // ConsultarComandoSP fills objConexion.DT. DT is copied only after it returns, so if
            // it throws DT keeps its previous table.
            objConexion.ConsultarComandoSP();

            // DT now refers to whatever table objConexion.DT returns; callers read the query
            // result from here.
            DT = objConexion.DT;
        }

        

        /// <summary>
        /// Inserts a payroll row. It sends the employee, period, payment, earning and deduction
        /// properties plus IdTipoDocumento and the audit fields, runs InsertarComandoSP and stores
        /// the id reported by Conexion in IdGenerado. None of the properties from is_valid to
        /// errors_messages_3 are sent, so on insert they are not supplied. Numero, Banco and
        /// NumeroCuentaBanco are normalized first; all other values go as set.
        /// </summary>
        public void IngresarNominas()
        {
            String sp = "IngresarNominas";

            // Id is sent on insert too; when it is null it is simply not supplied.
            objConexion.ObjComando.Parameters.Add( new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdEmpleado", IdEmpleado));
            // Null, '' and '   ' all become null, while ' nm-0012 ' becomes 'NM-0012'. The null
            // test comes first, and || short-circuits, so Trim never runs on a null Numero.
            objConexion.ObjComando.Parameters.Add( new SqlParameter("Numero", Numero == null || Numero.Trim() == "" ? null : Numero.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdPeriodoPago", IdPeriodoPago));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdTipoTrabajador", IdTipoTrabajador));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdSubTipoTrabajador", IdSubTipoTrabajador));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("PensionAltoRiesgo", PensionAltoRiesgo));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("SalarioIntegral", SalarioIntegral));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdTipoContrato", IdTipoContrato));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("SalarioBasico", SalarioBasico));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("FechaAdmision", FechaAdmision));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("FechaInicio", FechaInicio));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("FechaFin", FechaFin));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("DiasPeriodo", DiasPeriodo));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("FechaEmision", FechaEmision));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdFormaPagoSoenac", IdFormaPagoSoenac));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdMedioPago", IdMedioPago));
            // Same blank-to-null and trim-upper rule as Numero, so a bank name is stored in upper
            // case: ' banco x ' becomes 'BANCO X'.
            objConexion.ObjComando.Parameters.Add( new SqlParameter("Banco", Banco == null || Banco.Trim() == "" ? null : Banco.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdTipoCuentaBanco", IdTipoCuentaBanco));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("NumeroCuentaBanco", NumeroCuentaBanco == null || NumeroCuentaBanco.Trim() == "" ? null : NumeroCuentaBanco.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("FechaPago", FechaPago));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("DiasTrabajadosPeriodo", DiasTrabajadosPeriodo));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("SalarioPeriodo", SalarioPeriodo));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("AuxilioTransporte", AuxilioTransporte));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("VacacionesComunesCantidadDias", VacacionesComunesCantidadDias));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("VacacionesComunesPago", VacacionesComunesPago));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("VacacionesCompensadasCantidadDias", VacacionesCompensadasCantidadDias));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("VacacionesCompensadasPago", VacacionesCompensadasPago));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("DiasCalculoPrima", DiasCalculoPrima));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("PagoPrima", PagoPrima));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("PagoCesantias", PagoCesantias));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("PorcentajeInteresCesantias", PorcentajeInteresCesantias));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("PagoInteresCesantias", PagoInteresCesantias));
            // These three payments are sent by this insert and by no other method.
            objConexion.ObjComando.Parameters.Add( new SqlParameter("BonificacionPagoNoSalarial", BonificacionPagoNoSalarial));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("AuxilioAlimentacionPago", AuxilioAlimentacionPago));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("AuxilioHospedajePago", AuxilioHospedajePago));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("PorcentajeSalud", PorcentajeSalud));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("PagoSalud", PagoSalud));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("PorcentajePension", PorcentajePension));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("PagoPension", PagoPension));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("Redondeo", Redondeo));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("TotalDevengado", TotalDevengado));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("TotalDeducido", TotalDeducido));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("TotalDocumento", TotalDocumento));
            // Only this method and IngresarNotasAjusteEliminacion set the document type.
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdTipoDocumento", IdTipoDocumento));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("FechaModifico", FechaModifico));

            // SpName is set after the parameters and before the call, because InsertarComandoSP
            // runs whatever procedure SpName names at that moment.
            objConexion.SpName = sp;

            // Runs the procedure with the parameters added above; the generated key is then read
            // from objConexion.IdGenerado.
            objConexion.InsertarComandoSP();

            // Until this line runs, IdGenerado keeps -1 or the value from an earlier insert on
            // this instance.
            IdGenerado = objConexion.IdGenerado;
        }

        /// <summary>
        /// Inserts a row whose kind is given by IdTipoDocumento and that refers to another payroll
        /// through IdDocumentoAjustado. It sends only the company, number, period, document type,
        /// adjusted id and audit properties, and no employee or amount values. Like
        /// IngresarNominas, it reports the new key through IdGenerado.
        /// </summary>
        public void IngresarNotasAjusteEliminacion()
        {
            String sp = "IngresarNotasAjusteEliminacion";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            // Numero gets the same trim-upper, blank-to-null treatment as in IngresarNominas, so '
            // ' is sent as null.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Numero", Numero == null || Numero.Trim() == "" ? null : Numero.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdPeriodoPago", IdPeriodoPago));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoDocumento", IdTipoDocumento));
            // The only method that sends IdDocumentoAjustado; it links the new row to the existing
            // payroll with that id.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdDocumentoAjustado", IdDocumentoAjustado));            
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = sp;

            // Uses the same InsertarComandoSP path as IngresarNominas, so the new key comes back
            // the same way.
            objConexion.InsertarComandoSP();

            // Overwrites IdGenerado only after the insert call returns; on an exception the old
            // value stays.
            IdGenerado = objConexion.IdGenerado;
        }

        /// <summary>
        /// Updates a payroll row from the current property values through ModificarComandoSP and
        /// stores the count reported by Conexion in FilasAfectadas. It also sends the result
        /// properties, trimming and uppercasing every text one except the three error messages,
        /// which are only trimmed, and blank text becomes null in every case. It does not send the
        /// vacation, cesantías, bonus or auxilio properties or IdTipoDocumento.
        /// </summary>
        public void ModificarNominas()
        {
            String sp = "ModificarNominas";

            objConexion.ObjComando.Parameters.Add( new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdEmpleado", IdEmpleado));
            // Numero, Banco and NumeroCuentaBanco follow the same rule as in IngresarNominas, so
            // an update sends the same normalized text as an insert would.
            objConexion.ObjComando.Parameters.Add( new SqlParameter("Numero", Numero == null || Numero.Trim() == "" ? null : Numero.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdPeriodoPago", IdPeriodoPago));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdTipoTrabajador", IdTipoTrabajador));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdSubTipoTrabajador", IdSubTipoTrabajador));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("PensionAltoRiesgo", PensionAltoRiesgo));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("SalarioIntegral", SalarioIntegral));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdTipoContrato", IdTipoContrato));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("SalarioBasico", SalarioBasico));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("FechaAdmision", FechaAdmision));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("FechaInicio", FechaInicio));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("FechaFin", FechaFin));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("DiasPeriodo", DiasPeriodo));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("FechaEmision", FechaEmision));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdFormaPagoSoenac", IdFormaPagoSoenac));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdMedioPago", IdMedioPago));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("Banco", Banco == null || Banco.Trim() == "" ? null : Banco.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdTipoCuentaBanco", IdTipoCuentaBanco));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("NumeroCuentaBanco", NumeroCuentaBanco == null || NumeroCuentaBanco.Trim() == "" ? null : NumeroCuentaBanco.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("FechaPago", FechaPago));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("DiasTrabajadosPeriodo", DiasTrabajadosPeriodo));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("SalarioPeriodo", SalarioPeriodo));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("AuxilioTransporte", AuxilioTransporte));
            // The list goes from AuxilioTransporte straight to the prima fields and then to health
            // and pension, skipping all vacation and cesantías properties.
            objConexion.ObjComando.Parameters.Add( new SqlParameter("DiasCalculoPrima", DiasCalculoPrima));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("PagoPrima", PagoPrima));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("PorcentajeSalud", PorcentajeSalud));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("PagoSalud", PagoSalud));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("PorcentajePension", PorcentajePension));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("PagoPension", PagoPension));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("Redondeo", Redondeo));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("TotalDevengado", TotalDevengado));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("TotalDeducido", TotalDeducido));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("TotalDocumento", TotalDocumento));
            // The Boolean result flags are sent as set; only the text fields below are normalized.
            objConexion.ObjComando.Parameters.Add( new SqlParameter("is_valid", is_valid));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("is_restored", is_restored));
            // Text result fields: null, empty or whitespace-only become null, and anything else is
            // trimmed and uppercased, so ' abc ' is sent as 'ABC'.
            objConexion.ObjComando.Parameters.Add( new SqlParameter("algorithm", algorithm == null || algorithm.Trim() == "" ? null : algorithm.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("class", @class == null || @class.Trim() == "" ? null : @class.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("number", number == null || number.Trim() == "" ? null : number.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("uuid", uuid == null || uuid.Trim() == "" ? null : uuid.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("issue_date", issue_date));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("expedition_date", expedition_date));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("zip_key", zip_key == null || zip_key.Trim() == "" ? null : zip_key.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("status_code", status_code == null || status_code.Trim() == "" ? null : status_code.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("status_description", status_description == null || status_description.Trim() == "" ? null : status_description.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("status_message", status_message == null || status_message.Trim() == "" ? null : status_message.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("mail_sending_message", mail_sending_message == null || mail_sending_message.Trim() == "" ? null : mail_sending_message.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("xml_name", xml_name == null || xml_name.Trim() == "" ? null : xml_name.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("zip_name", zip_name == null || zip_name.Trim() == "" ? null : zip_name.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("signature", signature == null || signature.Trim() == "" ? null : signature.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("qr_code", qr_code == null || qr_code.Trim() == "" ? null : qr_code.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("qr_data", qr_data == null || qr_data.Trim() == "" ? null : qr_data.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("qr_link", qr_link == null || qr_link.Trim() == "" ? null : qr_link.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("pdf_download_link", pdf_download_link == null || pdf_download_link.Trim() == "" ? null : pdf_download_link.Trim().ToUpper()));
            // The base64 payloads, like JsonSoenac and RespuestaSoenac further down, go through
            // the same trim-and-uppercase step as the short fields in this method.
            objConexion.ObjComando.Parameters.Add( new SqlParameter("xml_base64_bytes", xml_base64_bytes == null || xml_base64_bytes.Trim() == "" ? null : xml_base64_bytes.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("application_response_base64_bytes", application_response_base64_bytes == null || application_response_base64_bytes.Trim() == "" ? null : application_response_base64_bytes.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("attached_document_base64_bytes", attached_document_base64_bytes == null || attached_document_base64_bytes.Trim() == "" ? null : attached_document_base64_bytes.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("pdf_base64_bytes", pdf_base64_bytes == null || pdf_base64_bytes.Trim() == "" ? null : pdf_base64_bytes.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("zip_base64_bytes", zip_base64_bytes == null || zip_base64_bytes.Trim() == "" ? null : zip_base64_bytes.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("type_environment_id", type_environment_id));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("JsonSoenac", JsonSoenac == null || JsonSoenac.Trim() == "" ? null : JsonSoenac.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("RespuestaSoenac", RespuestaSoenac == null || RespuestaSoenac.Trim() == "" ? null : RespuestaSoenac.Trim().ToUpper()));
            // The error messages keep their case here: ' Missing x ' is sent as 'Missing x', and '
            // ' becomes null.
            objConexion.ObjComando.Parameters.Add( new SqlParameter("errors_messages_1", errors_messages_1 == null || errors_messages_1.Trim() == "" ? null : errors_messages_1.Trim()));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("errors_messages_2", errors_messages_2 == null || errors_messages_2.Trim() == "" ? null : errors_messages_2.Trim()));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("errors_messages_3", errors_messages_3 == null || errors_messages_3.Trim() == "" ? null : errors_messages_3.Trim()));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = sp;

            // Runs the update; the affected row count is then read from
            // objConexion.FilasAfectadas.
            objConexion.ModificarComandoSP();

            // Replaces -1 or the previous count only once the update call has returned.
            FilasAfectadas = objConexion.FilasAfectadas;
        }
        /// <summary>
        /// Writes only the result properties with Id, plus IdUsuarioModifico, through the same
        /// ModificarComandoSP path as ModificarNominas. Every text value is trimmed and blank text
        /// becomes null, but case is kept, so ' aBc ' is sent as 'aBc' here and as 'ABC' by
        /// ModificarNominas. No company, employee, amount or audit-date properties are sent.
        /// </summary>
        public void ModificarNominasRespuestaSoenac()
        {
            String sp = "ModificarNominasRespuestaSoenac";

            // Id is the only non-result key sent; IdEmpresa and IdEmpleado are not passed.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("is_valid", is_valid));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("is_restored", is_restored));
            // Trim without ToUpper: ' SHA384 ' and ' sha384 ' are sent as different text.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("algorithm", algorithm == null || algorithm.Trim() == "" ? null : algorithm.Trim()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("class", @class == null || @class.Trim() == "" ? null : @class.Trim()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("number", number == null || number.Trim() == "" ? null : number.Trim()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("uuid", uuid == null || uuid.Trim() == "" ? null : uuid.Trim()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("issue_date", issue_date));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("expedition_date", expedition_date));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("zip_key", zip_key == null || zip_key.Trim() == "" ? null : zip_key.Trim()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("status_code", status_code == null || status_code.Trim() == "" ? null : status_code.Trim()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("status_description", status_description == null || status_description.Trim() == "" ? null : status_description.Trim()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("status_message", status_message == null || status_message.Trim() == "" ? null : status_message.Trim()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("mail_sending_message", mail_sending_message == null || mail_sending_message.Trim() == "" ? null : mail_sending_message.Trim()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("xml_name", xml_name == null || xml_name.Trim() == "" ? null : xml_name.Trim()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("zip_name", zip_name == null || zip_name.Trim() == "" ? null : zip_name.Trim()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("signature", signature == null || signature.Trim() == "" ? null : signature.Trim()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("qr_code", qr_code == null || qr_code.Trim() == "" ? null : qr_code.Trim()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("qr_data", qr_data == null || qr_data.Trim() == "" ? null : qr_data.Trim()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("qr_link", qr_link == null || qr_link.Trim() == "" ? null : qr_link.Trim()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("pdf_download_link", pdf_download_link == null || pdf_download_link.Trim() == "" ? null : pdf_download_link.Trim()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("xml_base64_bytes", xml_base64_bytes == null || xml_base64_bytes.Trim() == "" ? null : xml_base64_bytes.Trim()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("application_response_base64_bytes", application_response_base64_bytes == null || application_response_base64_bytes.Trim() == "" ? null : application_response_base64_bytes.Trim()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("attached_document_base64_bytes", attached_document_base64_bytes == null || attached_document_base64_bytes.Trim() == "" ? null : attached_document_base64_bytes.Trim()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("pdf_base64_bytes", pdf_base64_bytes == null || pdf_base64_bytes.Trim() == "" ? null : pdf_base64_bytes.Trim()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("zip_base64_bytes", zip_base64_bytes == null || zip_base64_bytes.Trim() == "" ? null : zip_base64_bytes.Trim()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("type_environment_id", type_environment_id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("JsonSoenac", JsonSoenac == null || JsonSoenac.Trim() == "" ? null : JsonSoenac.Trim()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("RespuestaSoenac", RespuestaSoenac == null || RespuestaSoenac.Trim() == "" ? null : RespuestaSoenac.Trim()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("errors_messages_1", errors_messages_1 == null || errors_messages_1.Trim() == "" ? null : errors_messages_1.Trim()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("errors_messages_2", errors_messages_2 == null || errors_messages_2.Trim() == "" ? null : errors_messages_2.Trim()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("errors_messages_3", errors_messages_3 == null || errors_messages_3.Trim() == "" ? null : errors_messages_3.Trim()));            
            // The only audit value in this method; FechaModifico and the insert fields are not
            // passed.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));

            objConexion.SpName = sp;

            // Shares ModificarComandoSP with ModificarNominas, so FilasAfectadas is reported the
            // same way for both updates.
            objConexion.ModificarComandoSP();

            // Set only after the update call returns; a throwing call leaves the earlier count.
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Sends a large parameter set, all raw with no trimming or uppercasing, runs
        /// EliminarComandoSP and records the affected row count in FilasAfectadas. It includes the
        /// result properties and audit fields. It omits the bank properties, the vacation, prima,
        /// cesantías, bonus and auxilio amounts, IdTipoDocumento and the three error messages.
        /// </summary>
        public void EliminarNominas()
        {
            String sp = "EliminarNominas";

            // Id is sent with many other properties; all the ones left null are not supplied.
            objConexion.ObjComando.Parameters.Add( new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdEmpleado", IdEmpleado));
            // Numero is not normalized, so ' n-7 ' is sent with its spaces and lower case, unlike
            // the text IngresarNominas sends for the same input.
            objConexion.ObjComando.Parameters.Add( new SqlParameter("Numero", Numero));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdPeriodoPago", IdPeriodoPago));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdTipoTrabajador", IdTipoTrabajador));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdSubTipoTrabajador", IdSubTipoTrabajador));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("PensionAltoRiesgo", PensionAltoRiesgo));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("SalarioIntegral", SalarioIntegral));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdTipoContrato", IdTipoContrato));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("SalarioBasico", SalarioBasico));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("FechaAdmision", FechaAdmision));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("FechaInicio", FechaInicio));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("FechaFin", FechaFin));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("DiasPeriodo", DiasPeriodo));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("FechaEmision", FechaEmision));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdFormaPagoSoenac", IdFormaPagoSoenac));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdMedioPago", IdMedioPago));
            // The bank properties are skipped here: the list goes from IdMedioPago straight to
            // FechaPago.
            objConexion.ObjComando.Parameters.Add( new SqlParameter("FechaPago", FechaPago));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("DiasTrabajadosPeriodo", DiasTrabajadosPeriodo));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("SalarioPeriodo", SalarioPeriodo));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("AuxilioTransporte", AuxilioTransporte));
            // After AuxilioTransporte the list goes straight to health and pension, so no
            // vacation, prima or cesantías values reach the delete procedure.
            objConexion.ObjComando.Parameters.Add( new SqlParameter("PorcentajeSalud", PorcentajeSalud));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("PagoSalud", PagoSalud));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("PorcentajePension", PorcentajePension));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("PagoPension", PagoPension));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("Redondeo", Redondeo));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("TotalDevengado", TotalDevengado));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("TotalDeducido", TotalDeducido));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("TotalDocumento", TotalDocumento));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("is_valid", is_valid));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("is_restored", is_restored));
            // The text result fields are sent as stored, not trimmed or uppercased as in the two
            // update methods.
            objConexion.ObjComando.Parameters.Add( new SqlParameter("algorithm", algorithm));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("class", @class));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("number", number));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("uuid", uuid));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("issue_date", issue_date));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("expedition_date", expedition_date));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("zip_key", zip_key));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("status_code", status_code));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("status_description", status_description));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("status_message", status_message));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("mail_sending_message", mail_sending_message));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("xml_name", xml_name));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("zip_name", zip_name));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("signature", signature));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("qr_code", qr_code));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("qr_data", qr_data));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("qr_link", qr_link));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("pdf_download_link", pdf_download_link));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("xml_base64_bytes", xml_base64_bytes));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("application_response_base64_bytes", application_response_base64_bytes));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("attached_document_base64_bytes", attached_document_base64_bytes));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("pdf_base64_bytes", pdf_base64_bytes));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("zip_base64_bytes", zip_base64_bytes));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("type_environment_id", type_environment_id));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("JsonSoenac", JsonSoenac));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("RespuestaSoenac", RespuestaSoenac));
            // RespuestaSoenac is followed directly by the audit fields; errors_messages_1 to 3 are
            // not sent.
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add( new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = sp;

            // Runs the delete procedure named in SpName with the parameters added above and sets
            // objConexion.FilasAfectadas.
            objConexion.EliminarComandoSP();

            // Copied only after EliminarComandoSP returns; if it throws, FilasAfectadas keeps -1
            // or the previous count.
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        #endregion
    }
}
