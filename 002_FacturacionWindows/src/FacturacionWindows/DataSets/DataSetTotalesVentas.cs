/*
 * Collects the sales totals report into named tables: company header,
 * ConsultarFacturasVentaDispositivos, sales, invoice counts, payments by medio de pago and credit
 * notes. Two parameter shapes serve them, five values with payment form and four without it. Each
 * shape is a base adapter whose protected constructor takes the procedure name. Subclasses that
 * name another procedure keep the parameter list and Fill, while the contado and credito
 * subclasses declare nothing and run the base procedure.
 */
using System.Data;

namespace FacturacionWindows
{
    /// <summary>Datos del informe de totales de ventas (informe fiscal).</summary>
    public class DataSetTotalesVentas : DataSetProcedimientos
    {
        public DataSetTotalesVentas() : base("DataSetTotalesVentas") { }

        public DataTable ConsultarReportesDatosBasicos { get { return Tabla("ConsultarReportesDatosBasicos"); } }
        public DataTable ConsultarFacturasVentaDispositivos { get { return Tabla("ConsultarFacturasVentaDispositivos"); } }
        public DataTable ConsultarFacturasVentaReporteVentas { get { return Tabla("ConsultarFacturasVentaReporteVentas"); } }
        public DataTable ConsultarFacturasVentaReporteVentasCantFacturas { get { return Tabla("ConsultarFacturasVentaReporteVentasCantFacturas"); } }
        public DataTable ConsultarCIXMedioPagoComprobanteInformeDiario { get { return Tabla("ConsultarCIXMedioPagoComprobanteInformeDiario"); } }
        public DataTable ConsultarNotasCreditoReporteVentas { get { return Tabla("ConsultarNotasCreditoReporteVentas"); } }
    }
}

namespace FacturacionWindows.DataSetTotalesVentasTableAdapters
{
    using System;
    using System.Data;

    public class ConsultarReportesDatosBasicosTableAdapter : DataSetFacturaVentaTableAdapters.ConsultarReportesDatosBasicosTableAdapter { }

    /// <summary>Filtro común: fechas, forma de pago, cliente y lista de ids de resolución separados por coma.</summary>
    public class ConsultarFacturasVentaReporteVentasTableAdapter : AdaptadorProcedimiento
    {
        public ConsultarFacturasVentaReporteVentasTableAdapter() : this("dbo.ConsultarFacturasVentaReporteVentas") { }

        /// <summary>
        /// IdsResoluciones comes last here, unlike the Caja adapters, where it comes first. Keep
        /// each Fill in its own order.
        /// </summary>
        protected ConsultarFacturasVentaReporteVentasTableAdapter(string procedimiento)
            : base(procedimiento, P("@FechaInicial", SqlDbType.DateTime), P("@FechaFinal", SqlDbType.DateTime), P("@IdFormaPago", SqlDbType.Int),
                  P("@IdCliente", SqlDbType.Int), P("@IdsResoluciones", SqlDbType.VarChar)) { }

        public virtual int Fill(DataTable dataTable, DateTime? FechaInicial, DateTime? FechaFinal, int? IdFormaPago, int? IdCliente, string IdsResoluciones)
        {
            // FechaInicial, FechaFinal, IdFormaPago, IdCliente and IdsResoluciones are forwarded
            // in the declared order. All but the last are nullable value types.
            return Llenar(dataTable, FechaInicial, FechaFinal, IdFormaPago, IdCliente, IdsResoluciones);
        }
    }

    /// <summary>
    /// Has no constructor, so it runs dbo.ConsultarFacturasVentaReporteVentas. The contado filter
    /// comes only from the IdFormaPago the caller passes, and the same holds for the credito
    /// adapter below.
    /// </summary>
    public class ConsultarFacturasVentaReporteVentasContadoTableAdapter : ConsultarFacturasVentaReporteVentasTableAdapter { }

    public class ConsultarFacturasVentaReporteVentasCreditoTableAdapter : ConsultarFacturasVentaReporteVentasTableAdapter { }

    public class ConsultarFacturasVentaReporteVentasCantFacturasTableAdapter : ConsultarFacturasVentaReporteVentasTableAdapter
    {
        public ConsultarFacturasVentaReporteVentasCantFacturasTableAdapter() : base("dbo.ConsultarFacturasVentaReporteVentasCantFacturas") { }
    }

    /// <summary>
    /// Credit notes reuse the full five-value filter, including the payment form.
    /// </summary>
    public class ConsultarNotasCreditoReporteVentasTableAdapter : ConsultarFacturasVentaReporteVentasTableAdapter
    {
        public ConsultarNotasCreditoReporteVentasTableAdapter() : base("dbo.ConsultarNotasCreditoReporteVentas") { }
    }

    /// <summary>Filtro sin forma de pago: fechas, cliente e ids de resolución.</summary>
    public class ConsultarFacturasVentaDispositivosTableAdapter : AdaptadorProcedimiento
    {
        public ConsultarFacturasVentaDispositivosTableAdapter() : this("dbo.ConsultarFacturasVentaDispositivos") { }

        protected ConsultarFacturasVentaDispositivosTableAdapter(string procedimiento)
            : base(procedimiento, P("@FechaInicial", SqlDbType.DateTime), P("@FechaFinal", SqlDbType.DateTime),
                  P("@IdCliente", SqlDbType.Int), P("@IdsResoluciones", SqlDbType.VarChar)) { }

        public virtual int Fill(DataTable dataTable, DateTime? FechaInicial, DateTime? FechaFinal, int? IdCliente, string IdsResoluciones)
        {
            return Llenar(dataTable, FechaInicial, FechaFinal, IdCliente, IdsResoluciones);
        }
    }

    /// <summary>
    /// Payments for the daily report reuse this four-value filter with their own procedure.
    /// </summary>
    public class ConsultarCIXMedioPagoComprobanteInformeDiarioTableAdapter : ConsultarFacturasVentaDispositivosTableAdapter
    {
        public ConsultarCIXMedioPagoComprobanteInformeDiarioTableAdapter() : base("dbo.ConsultarCIXMedioPagoComprobanteInformeDiario") { }
    }
}
