/*
 * Gathers the sections of the cash report into one data set, with one named table per extract. The
 * adapters come in three parameter shapes: dates only, resolution ids plus dates, and resolution
 * ids plus payment form plus dates. Each shape is a base class with a protected constructor that
 * takes the procedure name, so a subclass only names its procedure and inherits the parameter list
 * and Fill. The contado and credito adapters run the same procedure and differ only in the
 * IdFormaPago value the caller passes.
 */
using System.Data;

namespace FacturacionWindows
{
    /// <summary>Datos del informe de caja: un extracto por cada sección del informe.</summary>
    public class DataSetCaja : DataSetProcedimientos
    {
        public DataSetCaja() : base("DataSetCaja") { }

        public DataTable ConsultarReportesDatosBasicos { get { return Tabla("ConsultarReportesDatosBasicos"); } }
        public DataTable ConsultarCIXMedioPago { get { return Tabla("ConsultarCIXMedioPago"); } }
        public DataTable ConsultarFacturasVentaDetalleDescuentos { get { return Tabla("ConsultarFacturasVentaDetalleDescuentos"); } }
        public DataTable ConsultarFacturasVentaXFormaPagoExtractoContado { get { return Tabla("ConsultarFacturasVentaXFormaPagoExtractoContado"); } }
        public DataTable ConsultarFacturasVentaXFormaPagoExtractoCredito { get { return Tabla("ConsultarFacturasVentaXFormaPagoExtractoCredito"); } }
        public DataTable ConsultarApartadosExtracto { get { return Tabla("ConsultarApartadosExtracto"); } }
        public DataTable ConsultarValesExtracto { get { return Tabla("ConsultarValesExtracto"); } }
        public DataTable ConsultarCIOtrosIngresosXConceptoExtracto { get { return Tabla("ConsultarCIOtrosIngresosXConceptoExtracto"); } }
        public DataTable ConsultarFacturasCompraXFormaPagoExtractoContado { get { return Tabla("ConsultarFacturasCompraXFormaPagoExtractoContado"); } }
        public DataTable ConsultarFacturasCompraXFormaPagoExtractoCredito { get { return Tabla("ConsultarFacturasCompraXFormaPagoExtractoCredito"); } }
        public DataTable ConsultarCEDevolucionesExtracto { get { return Tabla("ConsultarCEDevolucionesExtracto"); } }
        public DataTable ConsultarCEGastosXConceptoExtracto { get { return Tabla("ConsultarCEGastosXConceptoExtracto"); } }
    }
}

namespace FacturacionWindows.DataSetCajaTableAdapters
{
    using System;
    using System.Data;

    public class ConsultarReportesDatosBasicosTableAdapter : DataSetFacturaVentaTableAdapters.ConsultarReportesDatosBasicosTableAdapter { }

    /// <summary>La tabla de medios de pago se llena con la consulta del formulario; el adaptador solo lleva la conexión.</summary>
    public class ConsultarCIXMedioPagoTableAdapter : AdaptadorProcedimiento
    {
        /// <summary>
        /// Only the procedure name is given, with no parameter declarations, and the class adds no
        /// Fill of its own.
        /// </summary>
        public ConsultarCIXMedioPagoTableAdapter() : base("dbo.ConsultarCIXMedioPago") { }
    }

    /// <summary>Extractos por rango de fechas.</summary>
    public class ConsultarApartadosExtractoTableAdapter : AdaptadorProcedimiento
    {
        /// <summary>
        /// The public constructor chains to the protected one with its own procedure, while the
        /// three subclasses below chain to the protected one with theirs.
        /// </summary>
        public ConsultarApartadosExtractoTableAdapter() : this("dbo.ConsultarApartadosExtracto") { }

        protected ConsultarApartadosExtractoTableAdapter(string procedimiento)
            : base(procedimiento, P("@FechaInicial", SqlDbType.DateTime), P("@FechaFinal", SqlDbType.DateTime)) { }

        /// <summary>
        /// Both dates are nullable and go to Llenar in declaration order, FechaInicial then
        /// FechaFinal.
        /// </summary>
        public virtual int Fill(DataTable dataTable, DateTime? FechaInicial, DateTime? FechaFinal)
        {
            return Llenar(dataTable, FechaInicial, FechaFinal);
        }
    }

    /// <summary>
    /// Inherits the two date parameters and Fill, so only the procedure differs.
    /// </summary>
    public class ConsultarValesExtractoTableAdapter : ConsultarApartadosExtractoTableAdapter
    {
        public ConsultarValesExtractoTableAdapter() : base("dbo.ConsultarValesExtracto") { }
    }

    public class ConsultarCIOtrosIngresosXConceptoExtractoTableAdapter : ConsultarApartadosExtractoTableAdapter
    {
        public ConsultarCIOtrosIngresosXConceptoExtractoTableAdapter() : base("dbo.ConsultarCIOtrosIngresosXConceptoExtracto") { }
    }

    public class ConsultarCEGastosXConceptoExtractoTableAdapter : ConsultarApartadosExtractoTableAdapter
    {
        public ConsultarCEGastosXConceptoExtractoTableAdapter() : base("dbo.ConsultarCEGastosXConceptoExtracto") { }
    }

    /// <summary>Extractos por resoluciones (ids separados por coma) y rango de fechas.</summary>
    public class ConsultarFacturasVentaDetalleDescuentosTableAdapter : AdaptadorProcedimiento
    {
        public ConsultarFacturasVentaDetalleDescuentosTableAdapter() : this("dbo.ConsultarFacturasVentaDetalleDescuentos") { }

        /// <summary>
        /// IdsResoluciones is a VarChar that holds comma-separated ids, for example "1,4". This
        /// code passes the text without splitting it.
        /// </summary>
        protected ConsultarFacturasVentaDetalleDescuentosTableAdapter(string procedimiento)
            : base(procedimiento, P("@IdsResoluciones", SqlDbType.VarChar), P("@FechaInicial", SqlDbType.DateTime), P("@FechaFinal", SqlDbType.DateTime)) { }

        public virtual int Fill(DataTable dataTable, string IdsResoluciones, DateTime? FechaInicial, DateTime? FechaFinal)
        {
            return Llenar(dataTable, IdsResoluciones, FechaInicial, FechaFinal);
        }
    }

    /// <summary>
    /// Devoluciones reuse the resolutions-and-dates parameter list, so Fill takes IdsResoluciones,
    /// FechaInicial and FechaFinal just like the descuentos adapter.
    /// </summary>
    public class ConsultarCEDevolucionesExtractoTableAdapter : ConsultarFacturasVentaDetalleDescuentosTableAdapter
    {
        public ConsultarCEDevolucionesExtractoTableAdapter() : base("dbo.ConsultarCEDevolucionesExtracto") { }
    }

    /// <summary>Extractos por resoluciones, forma de pago y rango de fechas.</summary>
    public class ConsultarFacturasVentaXFormaPagoExtractoContadoTableAdapter : AdaptadorProcedimiento
    {
        /// <summary>
        /// The public constructor names dbo.ConsultarFacturasVentaXFormaPagoExtracto, without
        /// Contado, so the credito subclass that inherits this constructor runs the same procedure.
        /// </summary>
        public ConsultarFacturasVentaXFormaPagoExtractoContadoTableAdapter() : this("dbo.ConsultarFacturasVentaXFormaPagoExtracto") { }

        protected ConsultarFacturasVentaXFormaPagoExtractoContadoTableAdapter(string procedimiento)
            : base(procedimiento, P("@IdsResoluciones", SqlDbType.VarChar), P("@IdFormaPago", SqlDbType.Int),
                  P("@FechaInicial", SqlDbType.DateTime), P("@FechaFinal", SqlDbType.DateTime)) { }

        /// <summary>
        /// Values are forwarded in the declared order: resolutions, payment form, start date, end
        /// date. IdFormaPago is the only per-call value that separates a contado extract from a
        /// credito one.
        /// </summary>
        public virtual int Fill(DataTable dataTable, string IdsResoluciones, int? IdFormaPago, DateTime? FechaInicial, DateTime? FechaFinal)
        {
            return Llenar(dataTable, IdsResoluciones, IdFormaPago, FechaInicial, FechaFinal);
        }
    }

    /// <summary>
    /// Declares no constructor, so the implicit one calls the contado public constructor and uses
    /// the same procedure. The caller chooses credito through IdFormaPago.
    /// </summary>
    public class ConsultarFacturasVentaXFormaPagoExtractoCreditoTableAdapter : ConsultarFacturasVentaXFormaPagoExtractoContadoTableAdapter { }

    public class ConsultarFacturasCompraXFormaPagoExtractoContadoTableAdapter : ConsultarFacturasVentaXFormaPagoExtractoContadoTableAdapter
    {
        /// <summary>
        /// Switches to the purchases procedure but keeps the four-parameter list and Fill.
        /// </summary>
        public ConsultarFacturasCompraXFormaPagoExtractoContadoTableAdapter() : base("dbo.ConsultarFacturasCompraXFormaPagoExtracto") { }
    }

    /// <summary>
    /// Its implicit constructor calls the purchases contado constructor, so it also runs
    /// dbo.ConsultarFacturasCompraXFormaPagoExtracto.
    /// </summary>
    public class ConsultarFacturasCompraXFormaPagoExtractoCreditoTableAdapter : ConsultarFacturasCompraXFormaPagoExtractoContadoTableAdapter { }
}
