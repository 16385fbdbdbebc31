/*
 * Feeds the printed quotation with the company header and the invoice report table. Both adapters
 * are empty subclasses, so the quotation runs dbo.ConsultarFacturasVentaReporte with the same Id
 * and CopiaFactura parameters as the apartado.
 */
using System.Data;

namespace FacturacionWindows
{
    /// <summary>Datos de la cotización impresa.</summary>
    public class DataSetCotizacion : DataSetProcedimientos
    {
        public DataSetCotizacion() : base("DataSetCotizacion") { }

        public DataTable ConsultarReportesDatosBasicos { get { return Tabla("ConsultarReportesDatosBasicos"); } }
        public DataTable ConsultarFacturasVentaReporte { get { return Tabla("ConsultarFacturasVentaReporte"); } }
    }
}

namespace FacturacionWindows.DataSetCotizacionTableAdapters
{
    public class ConsultarReportesDatosBasicosTableAdapter : DataSetFacturaVentaTableAdapters.ConsultarReportesDatosBasicosTableAdapter { }

    public class ConsultarFacturasVentaReporteTableAdapter : DataSetApartadoTableAdapters.ConsultarFacturasVentaReporteTableAdapter { }
}
