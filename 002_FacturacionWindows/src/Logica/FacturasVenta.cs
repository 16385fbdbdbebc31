/*
 * Holds one sale invoice's fields, plus report filters, as nullable properties, and turns them
 * into stored-procedure calls through a single Datos.Conexion. Each method adds its chosen
 * properties as SqlParameters to objConexion.ObjComando and sets the procedure name. It then runs
 * one of the consult, insert or modify helpers and copies the outcome into DT, IdGenerado or
 * FilasAfectadas. Callers set properties first, call one method, and read the matching result
 * property afterwards. Only the insert path sends money and percentage values rounded and
 * range-checked by ParametroDecimal. Other paths pass values as they stand, and several of them
 * trim, uppercase or blank-to-null text first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;

namespace Logica
{
    public class FacturasVenta
    {
        #region "Propiedades"
        /// <summary>
        /// One connection object per instance, shared by every method. Each method appends to the
        /// same ObjComando.Parameters collection, and nothing in this class clears it, so reusing
        /// an instance for a second call depends on Datos.Conexion resetting that list.
        /// </summary>
        Datos.Conexion objConexion = new Datos.Conexion();
        /// <summary>
        /// Starts as an empty table, so a caller reading DT before any query sees zero rows rather
        /// than null. Each Consultar method replaces it with whatever objConexion.DT holds after
        /// the query.
        /// </summary>
        private System.Data.DataTable _dt = new System.Data.DataTable();
        public DataTable DT { set { _dt = value; } get { return _dt; } }

        /// <summary>
        /// Stays -1 until IngresarFacturasVenta copies objConexion.IdGenerado into it.
        /// Convert.ToInt32(-1) is simply -1.
        /// </summary>
        private int _idGenerado = Convert.ToInt32(-1);
        public int IdGenerado { set { _idGenerado = value; } get { return _idGenerado; } }
        /// <summary>
        /// Starts at -1, and every modify or annul method overwrites it with
        /// objConexion.FilasAfectadas. A value left at -1 after such a call therefore comes from
        /// the connection, not from this default.
        /// </summary>
        private int _filasAfectadas = Convert.ToInt32(-1);
        public int FilasAfectadas { set { _filasAfectadas = value; } get { return _filasAfectadas; } }

        /// <summary>
        /// Filter in ConsultarFacturasVenta and target row in the modify, annul and PDF consult
        /// methods. It is also sent on insert, where the procedure decides what to do with it.
        /// </summary>
        private int? _id = null;
        public int? Id { set { _id = value; } get { return _id; } }

        private int? _idEmpresa = null;
        public int? IdEmpresa { set { _idEmpresa = value; } get { return _idEmpresa; } }

        private int? _idProyecto = null;
        public int? IdProyecto { set { _idProyecto = value; } get { return _idProyecto; } }

        /// <summary>
        /// Trimmed and uppercased by the insert and the two general modify methods, with blank
        /// becoming null. ConsultarFacturasVenta and ModificarFacturasVentaFacturaFEOK send it
        /// exactly as set.
        /// </summary>
        private string _numero = null;
        public string Numero { set { _numero = value; } get { return _numero; } }

        /// <summary>
        /// Sent as a filter in ConsultarFacturasVenta, stored on insert and modify, and also sent
        /// by ModificarFacturasVentaFacturaFEOK together with Numero.
        /// </summary>
        private int? _idResolucion = null;
        public int? IdResolucion { set { _idResolucion = value; } get { return _idResolucion; } }

        private DateTime? _fecha = null;
        public DateTime? Fecha { set { _fecha = value; } get { return _fecha; } }

        private int? _idFormaPago = null;
        public int? IdFormaPago { set { _idFormaPago = value; } get { return _idFormaPago; } }

        private DateTime? _fechaVencimiento = null;
        public DateTime? FechaVencimiento { set { _fechaVencimiento = value; } get { return _fechaVencimiento; } }

        private int? _idCliente = null;
        public int? IdCliente { set { _idCliente = value; } get { return _idCliente; } }

        /// <summary>
        /// First of the sixteen money amounts that IngresarFacturasVenta sends as decimal(18,2)
        /// after rounding to two places. The modify methods send it unrounded.
        /// </summary>
        private decimal? _totalBruto = null;
        public decimal? TotalBruto { set { _totalBruto = value; } get { return _totalBruto; } }

        private decimal? _totalDescuento = null;
        public decimal? TotalDescuento { set { _totalDescuento = value; } get { return _totalDescuento; } }

        private decimal? _totalIva = null;
        public decimal? TotalIva { set { _totalIva = value; } get { return _totalIva; } }

        private decimal? _reteIva = null;
        public decimal? ReteIva { set { _reteIva = value; } get { return _reteIva; } }

        private decimal? _reteIca = null;
        public decimal? ReteIca { set { _reteIca = value; } get { return _reteIca; } }

        private decimal? _reteRenta = null;
        public decimal? ReteRenta { set { _reteRenta = value; } get { return _reteRenta; } }

        private decimal? _ajuste = null;
        public decimal? Ajuste { set { _ajuste = value; } get { return _ajuste; } }

        private decimal? _totalNeto = null;
        public decimal? TotalNeto { set { _totalNeto = value; } get { return _totalNeto; } }

        /// <summary>
        /// Normalised the same way as Numero wherever it is saved, so "  pago parcial " is stored
        /// as "PAGO PARCIAL" and "   " as null.
        /// </summary>
        private string _observaciones = null;
        public string Observaciones { set { _observaciones = value; } get { return _observaciones; } }

        /// <summary>
        /// Filter in ConsultarFacturasVenta, stored on insert and modify, and the value
        /// AnularApartado writes. AnularFacturaVenta does not read it.
        /// </summary>
        private bool? _anulado = null;
        public bool? Anulado { set { _anulado = value; } get { return _anulado; } }

        private int? _idEmpleadoElaboro = null;
        public int? IdEmpleadoElaboro { set { _idEmpleadoElaboro = value; } get { return _idEmpleadoElaboro; } }

        private decimal? _dineroRecibido = null;
        public decimal? DineroRecibido { set { _dineroRecibido = value; } get { return _dineroRecibido; } }

        private decimal? _dineroDevuelto = null;
        public decimal? DineroDevuelto { set { _dineroDevuelto = value; } get { return _dineroDevuelto; } }

        /// <summary>
        /// Set on insert and changed on its own by ModificarFacturasVentaFacturaApartado.
        /// </summary>
        private int? _idFacturaApartado = null;
        public int? IdFacturaApartado { set { _idFacturaApartado = value; } get { return _idFacturaApartado; } }

        private int? _idUsuarioInserto = null;
        public int? IdUsuarioInserto { set { _idUsuarioInserto = value; } get { return _idUsuarioInserto; } }

        private DateTime? _fechaInserto = null;
        public DateTime? FechaInserto { set { _fechaInserto = value; } get { return _fechaInserto; } }

        private int? _idUsuarioModifico = null;
        public int? IdUsuarioModifico { set { _idUsuarioModifico = value; } get { return _idUsuarioModifico; } }

        private DateTime? _fechaModifico = null;
        public DateTime? FechaModifico { set { _fechaModifico = value; } get { return _fechaModifico; } }

        /// <summary>
        /// With FechaFinal, forms the date range that every report method below sends. A null bound
        /// is left out of the call, so the procedure's default applies.
        /// </summary>
        private DateTime? _fechaInicial = null;
        public DateTime? FechaInicial { set { _fechaInicial = value; } get { return _fechaInicial; } }

        private DateTime? _fechaFinal = null;
        public DateTime? FechaFinal { set { _fechaFinal = value; } get { return _fechaFinal; } }

        /// <summary>
        /// Due-date range used only as a filter by ConsultarFacturasVenta.
        /// </summary>
        private DateTime? _fechaInicialVencimiento = null;
        public DateTime? FechaInicialVencimiento { set { _fechaInicialVencimiento = value; } get { return _fechaInicialVencimiento; } }

        private DateTime? _fechaFinalVencimiento = null;
        public DateTime? FechaFinalVencimiento { set { _fechaFinalVencimiento = value; } get { return _fechaFinalVencimiento; } }

        private int? _idResolucionApartados = null;
        public int? IdResolucionApartados { set { _idResolucionApartados = value; } get { return _idResolucionApartados; } }

        /// <summary>
        /// On insert this is checked as decimal(4,3), so the largest accepted magnitude is 9.999. A
        /// value that rounds to 10.000 or more is rejected.
        /// </summary>
        private decimal? _porcentajeReteRenta = null;
        public decimal? PorcentajeReteRenta { set { _porcentajeReteRenta = value; } get { return _porcentajeReteRenta; } }

        private decimal? _porcentajeReteIva = null;
        public decimal? PorcentajeReteIva { set { _porcentajeReteIva = value; } get { return _porcentajeReteIva; } }

        /// <summary>
        /// On insert this is checked as decimal(6,5). That keeps five decimals and caps the
        /// magnitude at 9.99999, for example 0.0096600 is sent as 0.00966.
        /// </summary>
        private decimal? _porcentajeReteIca = null;
        public decimal? PorcentajeReteIca { set { _porcentajeReteIca = value; } get { return _porcentajeReteIca; } }

        private decimal? _baseRetenciones = null;
        public decimal? BaseRetenciones { set { _baseRetenciones = value; } get { return _baseRetenciones; } }

        /// <summary>
        /// Trimmed and uppercased on insert and on both general modify methods, like Numero.
        /// </summary>
        private string _serieNumero = null;
        public string SerieNumero { set { _serieNumero = value; } get { return _serieNumero; } }

        /// <summary>
        /// Normalised the same way as SerieNumero wherever it is saved.
        /// </summary>
        private string _som = null;
        public string Som { set { _som = value; } get { return _som; } }

        private decimal? _TotalAPagar = null;
        public decimal? TotalAPagar { set { _TotalAPagar = value; } get { return _TotalAPagar; } }

        private decimal? _comisionBase = null;
        public decimal? ComisionBase { set { _comisionBase = value; } get { return _comisionBase; } }

        private decimal? _comisionIva = null;
        public decimal? ComisionIva { set { _comisionIva = value; } get { return _comisionIva; } }

        /// <summary>
        /// First of twelve Od_ and Oi_ text fields. Only IngresarFacturasVenta and
        /// ModificarFacturasVentaWindows send them, and both send them untrimmed and with their
        /// case unchanged.
        /// </summary>
        private string _od_Esf = null;
        public string Od_Esf { set { _od_Esf = value; } get { return _od_Esf; } }

        private string _od_Cil = null;
        public string Od_Cil { set { _od_Cil = value; } get { return _od_Cil; } }

        private string _od_Eje = null;
        public string Od_Eje { set { _od_Eje = value; } get { return _od_Eje; } }

        private string _od_Add = null;
        public string Od_Add { set { _od_Add = value; } get { return _od_Add; } }

        private string _od_Dp = null;
        public string Od_Dp { set { _od_Dp = value; } get { return _od_Dp; } }

        private string _od_Alt = null;
        public string Od_Alt { set { _od_Alt = value; } get { return _od_Alt; } }

        private string _oi_Esf = null;
        public string Oi_Esf { set { _oi_Esf = value; } get { return _oi_Esf; } }

        private string _oi_Cil = null;
        public string Oi_Cil { set { _oi_Cil = value; } get { return _oi_Cil; } }

        private string _oi_Eje = null;
        public string Oi_Eje { set { _oi_Eje = value; } get { return _oi_Eje; } }

        private string _oi_Add = null;
        public string Oi_Add { set { _oi_Add = value; } get { return _oi_Add; } }

        private string _oi_Dp = null;
        public string Oi_Dp { set { _oi_Dp = value; } get { return _oi_Dp; } }

        private string _oi_Alt = null;
        public string Oi_Alt { set { _oi_Alt = value; } get { return _oi_Alt; } }

        /// <summary>
        /// Read only by ConsultarFacturasVenta as a filter.
        /// </summary>
        private decimal? _saldoMayorA = null;
        public decimal? SaldoMayorA { set { _saldoMayorA = value; } get { return _saldoMayorA; } }

        /// <summary>
        /// Total, Efectivo, TDebito, TCredito and ValorCheque are read only by
        /// ModificarFacturasVentaContadoCI, which keys on IdCI instead of Id.
        /// </summary>
        private decimal? _total = null;
        public decimal? Total { set { _total = value; } get { return _total; } }

        private decimal? _efectivo = null;
        public decimal? Efectivo { set { _efectivo = value; } get { return _efectivo; } }

        private decimal? _tDebito = null;
        public decimal? TDebito { set { _tDebito = value; } get { return _tDebito; } }

        private decimal? _tCredito = null;
        public decimal? TCredito { set { _tCredito = value; } get { return _tCredito; } }

        private decimal? _valorCheque = null;
        public decimal? ValorCheque { set { _valorCheque = value; } get { return _valorCheque; } }

        private int? _idCI = null;
        public int? IdCI { set { _idCI = value; } get { return _idCI; } }

        /// <summary>
        /// NumeroExacto and NumeroDocumentoIdentidad are extra filters sent only by
        /// ConsultarFacturasVenta.
        /// </summary>
        private string _numeroExacto = null;
        public string NumeroExacto { set { _numeroExacto = value; } get { return _numeroExacto; } }

        private string _numeroDocumentoIdentidad = null;
        public string NumeroDocumentoIdentidad { set { _numeroDocumentoIdentidad = value; } get { return _numeroDocumentoIdentidad; } }

        /// <summary>
        /// Sent to several reports as one string parameter. How several ids are packed into it is
        /// up to the receiving procedure, since this class passes the text unchanged.
        /// </summary>
        private string _idResoluciones = null;
        public string IdResoluciones { set { _idResoluciones = value; } get { return _idResoluciones; } }

        /// <summary>
        /// Single string parameter for ConsultarFacturasVentaXMedioPagoXFormaPago,
        /// ConsultarApartadosXMedioPago, ConsultarCIOtrosIngresosXConcepto and
        /// ConsultarCEDevoluciones.
        /// </summary>
        private string _idUsuarios = null;
        public string IdUsuarios { set { _idUsuarios = value; } get { return _idUsuarios; } }

        /// <summary>
        /// Sent only by ConsultarCxCReporte, alongside IdResoluciones.
        /// </summary>
        private string _resolucionesNoCxC = null;
        public string ResolucionesNoCxC { set { _resolucionesNoCxC = value; } get { return _resolucionesNoCxC; } }
        private decimal? _totalInicial = null;
        public decimal? TotalInicial { set { _totalInicial = value; } get { return _totalInicial; } }

        private decimal? _totalFinal = null;
        public decimal? TotalFinal { set { _totalFinal = value; } get { return _totalFinal; } }

        /// <summary>
        /// IvaGeneralUsado and ImpuestoBolsa reach the database only through
        /// IngresarFacturasVenta's decimal(18,2) parameters. No modify method sends them.
        /// </summary>
        private decimal? _ivaGeneralUsado = null;
        public decimal? IvaGeneralUsado { set { _ivaGeneralUsado = value; } get { return _ivaGeneralUsado; } }

        private decimal? _impuestoBolsa = null;
        public decimal? ImpuestoBolsa { set { _impuestoBolsa = value; } get { return _impuestoBolsa; } }


        /// <summary>
        /// Written on its own, unchanged, by ModificarFacturasVentaJson.
        /// </summary>
        private string _json = null;
        public string Json { set { _json = value; } get { return _json; } }

        /// <summary>
        /// Filter in ConsultarFacturasVenta, stored on insert, and replaced on its own by
        /// ModificarFacturasVentaCorrelativoUnicoCarga.
        /// </summary>
        private string _correlativoUnicoCarga = null;
        public string CorrelativoUnicoCarga { set { _correlativoUnicoCarga = value; } get { return _correlativoUnicoCarga; } }

        /// <summary>
        /// Sent only by IngresarFacturasVenta.
        /// </summary>
        private int? _idDispositivoFacturacion = null;
        public int? IdDispositivoFacturacion { set { _idDispositivoFacturacion = value; } get { return _idDispositivoFacturacion; } }

        /// <summary>
        /// This and the snake_case properties below are read only by
        /// ModificarFacturasVentaRespuestaSoenac. Each one's name matches the SQL parameter it
        /// fills, so renaming one here does not rename the parameter.
        /// </summary>
        private bool? _is_valid = null;
        public bool? is_valid { set { _is_valid = value; } get { return _is_valid; } }

        private bool? _is_restored = null;
        public bool? is_restored { set { _is_restored = value; } get { return _is_restored; } }

        private string _algorithm = null;
        public string algorithm { set { _algorithm = value; } get { return _algorithm; } }

        /// <summary>
        /// The @ prefix lets the C# keyword serve as an identifier. The SQL parameter built from it
        /// is still named "class".
        /// </summary>
        private string _class = null;
        public string @class { set { _class = value; } get { return _class; } }

        private string _number = null;
        public string number { set { _number = value; } get { return _number; } }

        private string _uuid = null;
        public string uuid { set { _uuid = value; } get { return _uuid; } }

        private DateTime? _issue_date = null;
        public DateTime? issue_date { set { _issue_date = value; } get { return _issue_date; } }

        private DateTime? _expedition_date = null;
        public DateTime? expedition_date { set { _expedition_date = value; } get { return _expedition_date; } }

        private string _zip_key = null;
        public string zip_key { set { _zip_key = value; } get { return _zip_key; } }

        private string _status_code = null;
        public string status_code { set { _status_code = value; } get { return _status_code; } }

        private string _status_description = null;
        public string status_description { set { _status_description = value; } get { return _status_description; } }

        private string _status_message = null;
        public string status_message { set { _status_message = value; } get { return _status_message; } }

        private string _mail_sending_message = null;
        public string mail_sending_message { set { _mail_sending_message = value; } get { return _mail_sending_message; } }

        private string _xml_name = null;
        public string xml_name { set { _xml_name = value; } get { return _xml_name; } }

        private string _zip_name = null;
        public string zip_name { set { _zip_name = value; } get { return _zip_name; } }

        private string _signature = null;
        public string signature { set { _signature = value; } get { return _signature; } }

        private string _qr_code = null;
        public string qr_code { set { _qr_code = value; } get { return _qr_code; } }

        private string _qr_data = null;
        public string qr_data { set { _qr_data = value; } get { return _qr_data; } }

        private string _qr_link = null;
        public string qr_link { set { _qr_link = value; } get { return _qr_link; } }

        private string _pdf_download_link = null;
        public string pdf_download_link { set { _pdf_download_link = value; } get { return _pdf_download_link; } }

        private string _xml_base64_bytes = null;
        public string xml_base64_bytes { set { _xml_base64_bytes = value; } get { return _xml_base64_bytes; } }

        private string _application_response_base64_bytes = null;
        public string application_response_base64_bytes { set { _application_response_base64_bytes = value; } get { return _application_response_base64_bytes; } }

        private string _attached_document_base64_bytes = null;
        public string attached_document_base64_bytes { set { _attached_document_base64_bytes = value; } get { return _attached_document_base64_bytes; } }

        private string _pdf_base64_bytes = null;
        public string pdf_base64_bytes { set { _pdf_base64_bytes = value; } get { return _pdf_base64_bytes; } }

        private string _zip_base64_bytes = null;
        public string zip_base64_bytes { set { _zip_base64_bytes = value; } get { return _zip_base64_bytes; } }

        /// <summary>
        /// Passed as is, with no trimming, like the two booleans and two dates in the same method.
        /// </summary>
        private int? _type_environment_id = null;
        public int? type_environment_id { set { _type_environment_id = value; } get { return _type_environment_id; } }

        /// <summary>
        /// Saved by ModificarFacturasVentaJsonSoenac and also by
        /// ModificarFacturasVentaRespuestaSoenac. Unlike the other response strings, it is never
        /// trimmed or blank-to-null.
        /// </summary>
        private string _jsonSoenac = null;
        public string JsonSoenac { set { _jsonSoenac = value; } get { return _jsonSoenac; } }

        /// <summary>
        /// Written on its own by ModificarFacturasVentaQRBase64, exactly as set.
        /// </summary>
        private string _qRBase64 = null;
        public string QRBase64 { set { _qRBase64 = value; } get { return _qRBase64; } }

        /// <summary>
        /// Written by ModificarFacturasVentaPDFBase64FE. ConsultarFacturasVentaPDFBase64FE is the
        /// read counterpart, keyed by Id.
        /// </summary>
        private string _pDFBase64FE = null;
        public string PDFBase64FE { set { _pDFBase64FE = value; } get { return _pDFBase64FE; } }

        private string _respuestaSoenac = null;
        public string RespuestaSoenac { set { _respuestaSoenac = value; } get { return _respuestaSoenac; } }

        /// <summary>
        /// The three error texts are trimmed, and blank ones become null, before
        /// ModificarFacturasVentaRespuestaSoenac stores them.
        /// </summary>
        private string _errors_messages_1 = null;
        public string errors_messages_1 { set { _errors_messages_1 = value; } get { return _errors_messages_1; } }

        private string _errors_messages_2 = null;
        public string errors_messages_2 { set { _errors_messages_2 = value; } get { return _errors_messages_2; } }

        private string _errors_messages_3 = null;
        public string errors_messages_3 { set { _errors_messages_3 = value; } get { return _errors_messages_3; } }
        #endregion
        #region "Metodos"

        /// <summary>
        /// General search: every filter property is sent, whether or not it is set. A null property
        /// gives a parameter whose Value is null, which SqlClient does not send, so the procedure's
        /// own default for it applies. Text filters go in raw, so "fv-1 " is not normalised the way
        /// insert would store it.
        /// </summary>
        public void ConsultarFacturasVenta()
        {
            // The procedure name must match the database object exactly. The same pattern is
            // repeated in every method below.
            string NombreSP = "ConsultarFacturasVenta";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProyecto", IdProyecto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Numero", Numero));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdResolucion", IdResolucion));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdResolucionApartados", IdResolucionApartados));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Fecha", Fecha));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFormaPago", IdFormaPago));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaVencimiento", FechaVencimiento));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCliente", IdCliente));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalBruto", TotalBruto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalDescuento", TotalDescuento));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalIva", TotalIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteIva", ReteIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteIca", ReteIca));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteRenta", ReteRenta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Ajuste", Ajuste));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalNeto", TotalNeto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", Observaciones));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Anulado", Anulado));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoElaboro", IdEmpleadoElaboro));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("DineroRecibido", DineroRecibido));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("DineroDevuelto", DineroDevuelto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFacturaApartado", IdFacturaApartado));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PorcentajeReteIca", PorcentajeReteIca));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PorcentajeReteIva", PorcentajeReteIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PorcentajeReteRenta", PorcentajeReteRenta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("BaseRetenciones", BaseRetenciones));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("SerieNumero", SerieNumero));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Som", Som));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalAPagar", TotalAPagar));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ComisionBase", ComisionBase));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ComisionIva", ComisionIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInicial", FechaInicial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaFinal", FechaFinal));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInicialVencimiento", FechaInicialVencimiento));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaFinalVencimiento", FechaFinalVencimiento));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("SaldoMayorA", SaldoMayorA));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NumeroExacto", NumeroExacto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NumeroDocumentoIdentidad", NumeroDocumentoIdentidad));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdResoluciones", IdResoluciones));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CorrelativoUnicoCarga", CorrelativoUnicoCarga));
            // SpName must be set before ConsultarComandoSP runs, and DT is only valid after it
            // returns.
            objConexion.SpName = NombreSP;
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }

        /// <summary>
        /// Sends only Fecha, with every other property ignored, and leaves the rows in DT.
        /// </summary>
        public void ConsultarFacturasVentaCoincideBorradorSoenacDian()
        {
            string NombreSP = "ConsultarFacturasVentaCoincideBorradorSoenacDian";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Fecha", Fecha));
            objConexion.SpName = NombreSP;
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }

        /// <summary>
        /// Raised by ParametroDecimal when a value will not fit its SQL decimal type. Because it
        /// derives from ArgumentException, ParamName carries the SQL parameter name, such as
        /// "TotalIva", while the message uses the readable label. Only this assembly can construct
        /// it.
        /// </summary>
        public sealed class ValorDecimalFueraDeRangoException : ArgumentException
        {
            /// <summary>
            /// The maximum in the message is formatted with the current culture.
            /// 9999999999999999.99 therefore appears with a comma or a point as the decimal
            /// separator, depending on the machine.
            /// </summary>
            internal ValorDecimalFueraDeRangoException(string campo, string etiqueta, decimal maximo)
                : base("El valor de " + etiqueta + " supera el límite permitido (" + maximo.ToString(CultureInfo.CurrentCulture) + "). Corrija ese dato y vuelva a guardar. La venta sigue en pantalla.", campo)
            {
            }
        }

        /// <summary>
        /// Builds one typed decimal(precision, escala) parameter. It rounds the value to escala
        /// places, half away from zero, and rejects any result whose magnitude needs more than
        /// precision minus escala integer digits. A null value is sent as an explicit SQL NULL.
        /// </summary>
        private static SqlParameter ParametroDecimal(string campo, string etiqueta, decimal? valor, byte precision, byte escala)
        {
            // Declaring SqlDbType.Decimal with Precision and Scale makes SqlClient send
            // decimal(p,s) rather than inferring the type from the value.
            var parametro = new SqlParameter(campo, SqlDbType.Decimal) { Precision = precision, Scale = escala };
            // DBNull.Value sends NULL explicitly. That differs from the plain SqlParameter(name,
            // null) used elsewhere in this class, where the parameter is left out and the
            // procedure default applies.
            if (!valor.HasValue)
            {
                parametro.Value = DBNull.Value;
                return parametro;
            }

            // Example with escala 2: 12.345 becomes 12.35 and -12.345 becomes -12.35. Default
            // banker's rounding would have given 12.34.
            var redondeado = Math.Round(valor.Value, escala, MidpointRounding.AwayFromZero);
            // limite is 10 raised to the number of integer digits allowed. For (18,2) that is
            // 10^16, and for (4,3) and (6,5) it is 10.
            decimal limite = 1m;
            for (var i = 0; i < precision - escala; i++) limite *= 10m;
            // The check uses the rounded value because rounding can push it over. For (4,3),
            // 9.9996 rounds to 10.000, which equals limite and is rejected, while 9.9994 becomes
            // 9.999 and passes.
            if (redondeado <= -limite || redondeado >= limite)
            {
                // minimoEscala is one unit in the last decimal place, 0.01 for escala 2.
                // Subtracting it from limite gives the largest storable value reported to the
                // user, such as 9999999999999999.99 for (18,2) or 9.999 for (4,3).
                decimal minimoEscala = 1m;
                for (var i = 0; i < escala; i++) minimoEscala /= 10m;
                throw new ValorDecimalFueraDeRangoException(campo, etiqueta, limite - minimoEscala);
            }

            // The rounded value is what gets stored, not the caller's original value. The property
            // itself is left unchanged.
            parametro.Value = redondeado;
            return parametro;
        }

        /// <summary>
        /// Creates the nineteen decimal parameters used on insert, in array order. Because the
        /// initializer evaluates left to right, the first out-of-range field throws and the rest
        /// are never checked, so the exception always names the earliest failing field in this
        /// list. Nothing is added to the command here.
        /// </summary>
        private SqlParameter[] PrepararDecimalesGuardado()
        {
            return new[]
            {
                ParametroDecimal("TotalBruto", "total bruto", TotalBruto, 18, 2),
                ParametroDecimal("TotalDescuento", "descuento total", TotalDescuento, 18, 2),
                ParametroDecimal("TotalIva", "IVA total", TotalIva, 18, 2),
                ParametroDecimal("ReteIva", "retención de IVA", ReteIva, 18, 2),
                ParametroDecimal("ReteIca", "retención de ICA", ReteIca, 18, 2),
                ParametroDecimal("ReteRenta", "retención de renta", ReteRenta, 18, 2),
                ParametroDecimal("Ajuste", "ajuste", Ajuste, 18, 2),
                ParametroDecimal("TotalNeto", "total neto", TotalNeto, 18, 2),
                ParametroDecimal("DineroRecibido", "dinero recibido", DineroRecibido, 18, 2),
                ParametroDecimal("DineroDevuelto", "dinero devuelto", DineroDevuelto, 18, 2),
                ParametroDecimal("BaseRetenciones", "base de retenciones", BaseRetenciones, 18, 2),
                ParametroDecimal("TotalAPagar", "total a pagar", TotalAPagar, 18, 2),
                ParametroDecimal("ComisionBase", "comisión base", ComisionBase, 18, 2),
                ParametroDecimal("ComisionIva", "comisión de IVA", ComisionIva, 18, 2),
                ParametroDecimal("IvaGeneralUsado", "IVA general", IvaGeneralUsado, 18, 2),
                ParametroDecimal("ImpuestoBolsa", "impuesto de bolsa", ImpuestoBolsa, 18, 2),
                ParametroDecimal("PorcentajeReteRenta", "porcentaje de retención de renta", PorcentajeReteRenta, 4, 3),
                ParametroDecimal("PorcentajeReteIva", "porcentaje de retención de IVA", PorcentajeReteIva, 4, 3),
                ParametroDecimal("PorcentajeReteIca", "porcentaje de retención de ICA", PorcentajeReteIca, 6, 5)
            };
        }

        // Valida los decimales antes de guardar; un valor fuera de límite lanza
        // ValorDecimalFueraDeRangoException con el campo que falló.
        public void ValidarDecimalesGuardado()
        {
            // The returned array is discarded. The call exists only to raise
            // ValorDecimalFueraDeRangoException, and since it adds nothing to objConexion it can
            // run before IngresarFacturasVenta without changing what that method sends.
            PrepararDecimalesGuardado();
        }

        /// <summary>
        /// Inserts the invoice and leaves the new key in IdGenerado. Money and percentage fields go
        /// through ParametroDecimal, and the other fields are added directly.
        /// </summary>
        public void IngresarFacturasVenta()
        {
            string NombreSP = "IngresarFacturasVenta";
            // Validation runs before any parameter is added, so an out-of-range decimal throws
            // while the shared command's parameter list is still untouched by this call.
            var decimalesGuardado = PrepararDecimalesGuardado();
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProyecto", IdProyecto));
            // Example: "  fv-12 " is sent as "FV-12", and null or whitespace-only text is sent as
            // a null-valued parameter. ToUpper uses the current culture.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Numero", Numero != null && Numero.Trim() != "" ? Numero.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdResolucion", IdResolucion));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Fecha", Fecha));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFormaPago", IdFormaPago));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaVencimiento", FechaVencimiento));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCliente", IdCliente));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", Observaciones != null && Observaciones.Trim() != "" ? Observaciones.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Anulado", Anulado));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoElaboro", IdEmpleadoElaboro));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFacturaApartado", IdFacturaApartado));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("SerieNumero", SerieNumero != null && SerieNumero.Trim() != "" ? SerieNumero.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Som", Som != null && Som.Trim() != "" ? Som.Trim().ToUpper() : null));
            // The Od_ and Oi_ values are sent exactly as typed, with no trimming or case change.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Od_Esf", Od_Esf));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Od_Cil", Od_Cil));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Od_Eje", Od_Eje));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Od_Add", Od_Add));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Od_Dp", Od_Dp));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Od_Alt", Od_Alt));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Oi_Esf", Oi_Esf));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Oi_Cil", Oi_Cil));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Oi_Eje", Oi_Eje));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Oi_Add", Oi_Add));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Oi_Dp", Oi_Dp));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Oi_Alt", Oi_Alt));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdDispositivoFacturacion", IdDispositivoFacturacion));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CorrelativoUnicoCarga", CorrelativoUnicoCarga));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            // The validated decimal parameters are appended after the others. They are the only
            // parameters in this method that carry an explicit SQL NULL when empty.
            objConexion.ObjComando.Parameters.AddRange(decimalesGuardado);
            objConexion.SpName = NombreSP;
            // InsertarComandoSP runs the procedure, and IdGenerado is read from the connection
            // only after it returns.
            objConexion.InsertarComandoSP();
            IdGenerado = objConexion.IdGenerado;
        }

        /// <summary>
        /// General update. Unlike the insert, it passes decimals through the object overload, with
        /// no rounding or range check, and a null decimal is left out rather than sent as NULL. It
        /// does not send IvaGeneralUsado, ImpuestoBolsa, the Od_ and Oi_ fields,
        /// IdDispositivoFacturacion or CorrelativoUnicoCarga.
        /// </summary>
        public void ModificarFacturasVenta()
        {
            string NombreSP = "ModificarFacturasVenta";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProyecto", IdProyecto));
            // Same trim, uppercase and blank-to-null rule as on insert, so a record read back and
            // saved again keeps the same form.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Numero", Numero != null && Numero.Trim() != "" ? Numero.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdResolucion", IdResolucion));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Fecha", Fecha));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFormaPago", IdFormaPago));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaVencimiento", FechaVencimiento));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCliente", IdCliente));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalBruto", TotalBruto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalDescuento", TotalDescuento));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalIva", TotalIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteIva", ReteIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteIca", ReteIca));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteRenta", ReteRenta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Ajuste", Ajuste));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalNeto", TotalNeto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", Observaciones != null && Observaciones.Trim() != "" ? Observaciones.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Anulado", Anulado));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoElaboro", IdEmpleadoElaboro));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PorcentajeReteIca", PorcentajeReteIca));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PorcentajeReteIva", PorcentajeReteIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PorcentajeReteRenta", PorcentajeReteRenta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("BaseRetenciones", BaseRetenciones));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("SerieNumero", SerieNumero != null && SerieNumero.Trim() != "" ? SerieNumero.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Som", Som != null && Som.Trim() != "" ? Som.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalAPagar", TotalAPagar));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ComisionBase", ComisionBase));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ComisionIva", ComisionIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("DineroRecibido", DineroRecibido));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("DineroDevuelto", DineroDevuelto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = NombreSP;
            // FilasAfectadas reflects this procedure's run alone. Callers compare it with the rows
            // they expected to change.
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Sends only Id and IdUsuarioModifico. Whatever marks the invoice as annulled is decided
        /// by the procedure, not by the Anulado property.
        /// </summary>
        public void AnularFacturaVenta()
        {
            string NombreSP = "AnularFacturaVenta";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.SpName = NombreSP;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Product sales report for a date range, optionally narrowed by IdEmpleadoElaboro. The
        /// rows land in DT.
        /// </summary>
        public void ConsultarVentasProductos()
        {
            string NombreSP = "ConsultarVentasProductos";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInicial", FechaInicial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaFinal", FechaFinal));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoElaboro", IdEmpleadoElaboro));
            objConexion.SpName = NombreSP;
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }

        /// <summary>
        /// Update used by the Windows screen. It sends totals, withholding data, client, due date,
        /// the Od_ and Oi_ fields, and the normalised Observaciones, SerieNumero and Som, but not
        /// Numero, Fecha, IdEmpresa or Ajuste. Decimals are sent unrounded.
        /// </summary>
        public void ModificarFacturasVentaWindows()
        {
            string NombreSP = "ModificarFacturasVentaWindows";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalBruto", TotalBruto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalDescuento", TotalDescuento));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalIva", TotalIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteIva", ReteIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteIca", ReteIca));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteRenta", ReteRenta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalNeto", TotalNeto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", Observaciones != null && Observaciones.Trim() != "" ? Observaciones.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("DineroRecibido", DineroRecibido));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("DineroDevuelto", DineroDevuelto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PorcentajeReteIca", PorcentajeReteIca));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PorcentajeReteIva", PorcentajeReteIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PorcentajeReteRenta", PorcentajeReteRenta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("BaseRetenciones", BaseRetenciones));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoElaboro", IdEmpleadoElaboro));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCliente", IdCliente));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaVencimiento", FechaVencimiento));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("SerieNumero", SerieNumero != null && SerieNumero.Trim() != "" ? SerieNumero.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Som", Som != null && Som.Trim() != "" ? Som.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalAPagar", TotalAPagar));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ComisionBase", ComisionBase));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ComisionIva", ComisionIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Od_Esf", Od_Esf));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Od_Cil", Od_Cil));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Od_Eje", Od_Eje));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Od_Add", Od_Add));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Od_Dp", Od_Dp));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Od_Alt", Od_Alt));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Oi_Esf", Oi_Esf));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Oi_Cil", Oi_Cil));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Oi_Eje", Oi_Eje));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Oi_Add", Oi_Add));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Oi_Dp", Oi_Dp));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Oi_Alt", Oi_Alt));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.SpName = NombreSP;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Keyed by IdCI, not Id. It sends the payment split into Efectivo, TDebito, TCredito and
        /// ValorCheque alongside Total, each passed as is.
        /// </summary>
        public void ModificarFacturasVentaContadoCI()
        {
            string NombreSP = "ModificarFacturasVentaContadoCI";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCI", IdCI));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Total", Total));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Efectivo", Efectivo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TDebito", TDebito));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TCredito", TCredito));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ValorCheque", ValorCheque));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.SpName = NombreSP;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Changes only the IdFacturaApartado link on invoice Id. A null IdFacturaApartado is left
        /// out, so the procedure default applies.
        /// </summary>
        public void ModificarFacturasVentaFacturaApartado()
        {
            string NombreSP = "ModificarFacturasVentaFacturaApartado";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFacturaApartado", IdFacturaApartado));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.SpName = NombreSP;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Sends IdResolucion and Numero for invoice Id. Numero goes in raw here, without the trim
        /// and uppercase applied on insert and modify.
        /// </summary>
        public void ModificarFacturasVentaFacturaFEOK()
        {
            string NombreSP = "ModificarFacturasVentaFacturaFEOK";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdResolucion", IdResolucion));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Numero", Numero));
            objConexion.SpName = NombreSP;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Stores Json for invoice Id exactly as set, with no trimming.
        /// </summary>
        public void ModificarFacturasVentaJson()
        {
            string NombreSP = "ModificarFacturasVentaJson";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Json", Json));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.SpName = NombreSP;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Replaces CorrelativoUnicoCarga for invoice Id, with the value passed unchanged.
        /// </summary>
        public void ModificarFacturasVentaCorrelativoUnicoCarga()
        {
            string NombreSP = "ModificarFacturasVentaCorrelativoUnicoCarga";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CorrelativoUnicoCarga", CorrelativoUnicoCarga));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.SpName = NombreSP;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Saves a full response record for invoice Id. Text fields are trimmed and turned to null
        /// when blank but keep their case, so " ABC " is stored as "ABC". Booleans, dates and
        /// type_environment_id are passed as they stand.
        /// </summary>
        public void ModificarFacturasVentaRespuestaSoenac()
        {
            string NombreSP = "ModificarFacturasVentaRespuestaSoenac";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("is_valid", is_valid));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("is_restored", is_restored));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("algorithm", algorithm != null && algorithm.Trim() != "" ? algorithm.Trim() : null));
            // The SQL parameter is literally named "class" and takes its value from the @class
            // property.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("class", @class != null && @class.Trim() != "" ? @class.Trim() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("number", number != null && number.Trim() != "" ? number.Trim() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("uuid", uuid != null && uuid.Trim() != "" ? uuid.Trim() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("issue_date", issue_date));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("expedition_date", expedition_date));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("zip_key", zip_key != null && zip_key.Trim() != "" ? zip_key.Trim() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("status_code", status_code != null && status_code.Trim() != "" ? status_code.Trim() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("status_description", status_description != null && status_description.Trim() != "" ? status_description.Trim() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("status_message", status_message != null && status_message.Trim() != "" ? status_message.Trim() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("mail_sending_message", mail_sending_message != null && mail_sending_message.Trim() != "" ? mail_sending_message.Trim() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("xml_name", xml_name != null && xml_name.Trim() != "" ? xml_name.Trim() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("zip_name", zip_name != null && zip_name.Trim() != "" ? zip_name.Trim() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("signature", signature != null && signature.Trim() != "" ? signature.Trim() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("qr_code", qr_code != null && qr_code.Trim() != "" ? qr_code.Trim() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("qr_data", qr_data != null && qr_data.Trim() != "" ? qr_data.Trim() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("qr_link", qr_link != null && qr_link.Trim() != "" ? qr_link.Trim() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("pdf_download_link", pdf_download_link != null && pdf_download_link.Trim() != "" ? pdf_download_link.Trim() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("xml_base64_bytes", xml_base64_bytes != null && xml_base64_bytes.Trim() != "" ? xml_base64_bytes.Trim() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("application_response_base64_bytes", application_response_base64_bytes != null && application_response_base64_bytes.Trim() != "" ? application_response_base64_bytes.Trim() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("attached_document_base64_bytes", attached_document_base64_bytes != null && attached_document_base64_bytes.Trim() != "" ? attached_document_base64_bytes.Trim() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("pdf_base64_bytes", pdf_base64_bytes != null && pdf_base64_bytes.Trim() != "" ? pdf_base64_bytes.Trim() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("zip_base64_bytes", zip_base64_bytes != null && zip_base64_bytes.Trim() != "" ? zip_base64_bytes.Trim() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("type_environment_id", type_environment_id));
            // JsonSoenac is the one text field here that skips the trim and blank-to-null step.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("JsonSoenac", JsonSoenac));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("RespuestaSoenac", RespuestaSoenac != null && RespuestaSoenac.Trim() != "" ? RespuestaSoenac.Trim() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("errors_messages_1", errors_messages_1 != null && errors_messages_1.Trim() != "" ? errors_messages_1.Trim() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("errors_messages_2", errors_messages_2 != null && errors_messages_2.Trim() != "" ? errors_messages_2.Trim() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("errors_messages_3", errors_messages_3 != null && errors_messages_3.Trim() != "" ? errors_messages_3.Trim() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.SpName = NombreSP;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Replaces JsonSoenac for invoice Id, unchanged.
        /// </summary>
        public void ModificarFacturasVentaJsonSoenac()
        {
            string NombreSP = "ModificarFacturasVentaJsonSoenac";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("JsonSoenac", JsonSoenac));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.SpName = NombreSP;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Replaces QRBase64 for invoice Id, unchanged.
        /// </summary>
        public void ModificarFacturasVentaQRBase64()
        {
            string NombreSP = "ModificarFacturasVentaQRBase64";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("QRBase64", QRBase64));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.SpName = NombreSP;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Replaces PDFBase64FE for invoice Id. ConsultarFacturasVentaPDFBase64FE reads it back.
        /// </summary>
        public void ModificarFacturasVentaPDFBase64FE()
        {
            string NombreSP = "ModificarFacturasVentaPDFBase64FE";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PDFBase64FE", PDFBase64FE));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.SpName = NombreSP;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Unlike AnularFacturaVenta, this passes the Anulado value itself, so the caller chooses
        /// what is written. A null Anulado is left out of the call.
        /// </summary>
        public void AnularApartado()
        {
            string NombreSP = "AnularApartado";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Anulado", Anulado));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.SpName = NombreSP;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Sales report filtered by the IdResoluciones and IdUsuarios strings, IdFormaPago and the
        /// date range. The rows land in DT.
        /// </summary>
        public void ConsultarFacturasVentaXMedioPagoXFormaPago()
        {
            string NombreSP = "ConsultarFacturasVentaXMedioPagoXFormaPago";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdResoluciones", IdResoluciones));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarios", IdUsuarios));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFormaPago", IdFormaPago));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInicial", FechaInicial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaFinal", FechaFinal));
            objConexion.SpName = NombreSP;
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }

        /// <summary>
        /// Collection report by payment method over IdResoluciones and the date range.
        /// </summary>
        public void ConsultarFacturasVentaRecaudoXMedioPago()
        {
            string NombreSP = "ConsultarFacturasVentaRecaudoXMedioPago";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdResoluciones", IdResoluciones));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInicial", FechaInicial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaFinal", FechaFinal));
            objConexion.SpName = NombreSP;
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }

        /// <summary>
        /// Looks up layaway figures for one IdCliente. A null IdCliente is left out, so the
        /// procedure default decides the scope.
        /// </summary>
        public void ConsultarApartadosCantidadValor()
        {
            string NombreSP = "ConsultarApartadosCantidadValor";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCliente", IdCliente));
            objConexion.SpName = NombreSP;
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }

        /// <summary>
        /// Layaway report for the date range, filtered by the IdUsuarios string.
        /// </summary>
        public void ConsultarApartadosXMedioPago()
        {
            string NombreSP = "ConsultarApartadosXMedioPago";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInicial", FechaInicial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaFinal", FechaFinal));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarios", IdUsuarios));
            objConexion.SpName = NombreSP;
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }

        /// <summary>
        /// Layaway collections for the date range only. No user or resolution filter is sent.
        /// </summary>
        public void ConsultarApartadosRecaudoXMedioPago()
        {
            string NombreSP = "ConsultarApartadosRecaudoXMedioPago";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInicial", FechaInicial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaFinal", FechaFinal));
            objConexion.SpName = NombreSP;
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }

        /// <summary>
        /// Report for the date range and IdUsuarios. It reuses this class only for its parameters
        /// and DT.
        /// </summary>
        public void ConsultarCIOtrosIngresosXConcepto()
        {
            string NombreSP = "ConsultarCIOtrosIngresosXConcepto";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInicial", FechaInicial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaFinal", FechaFinal));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarios", IdUsuarios));
            objConexion.SpName = NombreSP;
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }

        /// <summary>
        /// Report over IdResoluciones, IdUsuarios and the date range. It uses the same parameter
        /// set as ConsultarFacturasVentaXMedioPagoXFormaPago, minus IdFormaPago.
        /// </summary>
        public void ConsultarCEDevoluciones()
        {
            string NombreSP = "ConsultarCEDevoluciones";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdResoluciones", IdResoluciones));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarios", IdUsuarios));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInicial", FechaInicial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaFinal", FechaFinal));
            objConexion.SpName = NombreSP;
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }

        /// <summary>
        /// Receivables report. It combines the date range, IdCliente, IdResoluciones and
        /// ResolucionesNoCxC, with both string lists passed unchanged.
        /// </summary>
        public void ConsultarCxCReporte()
        {
            string NombreSP = "ConsultarCxCReporte";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInicial", FechaInicial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaFinal", FechaFinal));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCliente", IdCliente));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdResoluciones", IdResoluciones));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ResolucionesNoCxC", ResolucionesNoCxC));
            objConexion.SpName = NombreSP;
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }

        /// <summary>
        /// Reads the stored PDF data for invoice Id into DT. It is the read side of
        /// ModificarFacturasVentaPDFBase64FE.
        /// </summary>
        public void ConsultarFacturasVentaPDFBase64FE()
        {
            string NombreSP = "ConsultarFacturasVentaPDFBase64FE";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.SpName = NombreSP;
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }

        #endregion
    }
}
