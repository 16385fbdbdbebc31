/*
 * Defines the data for the printed sales invoice: three named tables, one of them typed, and two
 * adapters. Every other data set here derives its company header adapter from the one declared
 * here, and the apartado also reuses the CI payments adapter. The header adapter takes a user id
 * and the CI adapter takes the invoice id.
 */
using System.Data;

namespace FacturacionWindows
{
    /// <summary>
    /// Datos de la factura de venta impresa: datos básicos de la empresa, la factura con su
    /// detalle y los abonos (CI) de apartados.
    /// </summary>
    public class DataSetFacturaVenta : DataSetProcedimientos
    {
        public DataSetFacturaVenta() : base("DataSetFacturaVenta") { }

        public DataTable ConsultarReportesDatosBasicos { get { return Tabla("ConsultarReportesDatosBasicos"); } }
        /// <summary>
        /// This is the only typed table here. Tabla&lt;T&gt; receives the same name that the nested
        /// class passes to its DataTable base.
        /// </summary>
        public ConsultarFacturasVentaReporteDataTable ConsultarFacturasVentaReporte { get { return Tabla<ConsultarFacturasVentaReporteDataTable>("ConsultarFacturasVentaReporte"); } }
        public DataTable ConsultarCIApartados { get { return Tabla("ConsultarCIApartados"); } }

        public class ConsultarFacturasVentaReporteDataTable : DataTable
        {
            public ConsultarFacturasVentaReporteDataTable() : base("ConsultarFacturasVentaReporte") { }
        }
    }
}

namespace FacturacionWindows.DataSetFacturaVentaTableAdapters
{
    using System.Data;

    public class ConsultarReportesDatosBasicosTableAdapter : AdaptadorProcedimiento
    {
        public ConsultarReportesDatosBasicosTableAdapter() : base("dbo.ConsultarReportesDatosBasicos", P("@IdUsuario", SqlDbType.Int)) { }

        /// <summary>
        /// IdUsuario is the only value sent, so the header rows are selected by the user passed in.
        /// </summary>
        public virtual int Fill(DataTable dataTable, int? IdUsuario) { return Llenar(dataTable, IdUsuario); }
    }

    public class ConsultarCIApartadosTableAdapter : AdaptadorProcedimiento
    {
        public ConsultarCIApartadosTableAdapter() : base("dbo.ConsultarCIApartados", P("@IdFactura", SqlDbType.Int)) { }

        public virtual int Fill(DataTable dataTable, int? IdFactura) { return Llenar(dataTable, IdFactura); }
    }
}
