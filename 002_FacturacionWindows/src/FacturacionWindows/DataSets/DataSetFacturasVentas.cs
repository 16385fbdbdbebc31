/*
 * Backs the sales list report with the company header and a sales table. The sales adapter is the
 * totales-ventas one unchanged, so it runs dbo.ConsultarFacturasVentaReporteVentas with dates,
 * payment form, client and comma-separated resolution ids.
 */
using System.Data;

namespace FacturacionWindows
{
    /// <summary>Datos del listado de facturas de venta.</summary>
    public class DataSetFacturasVentas : DataSetProcedimientos
    {
        public DataSetFacturasVentas() : base("DataSetFacturasVentas") { }

        public DataTable ConsultarReportesDatosBasicos { get { return Tabla("ConsultarReportesDatosBasicos"); } }
        public DataTable ConsultarFacturasVentaReporteVentas { get { return Tabla("ConsultarFacturasVentaReporteVentas"); } }
    }
}

namespace FacturacionWindows.DataSetFacturasVentasTableAdapters
{
    public class ConsultarReportesDatosBasicosTableAdapter : DataSetFacturaVentaTableAdapters.ConsultarReportesDatosBasicosTableAdapter { }

    public class ConsultarFacturasVentaReporteVentasTableAdapter : DataSetTotalesVentasTableAdapters.ConsultarFacturasVentaReporteVentasTableAdapter { }
}
