/*
 * Prepares the printed credit note from two named tables: the company header from the shared
 * factura de venta adapter, and the note from dbo.ConsultarNotaCreditoReporte.
 */
using System.Data;

namespace FacturacionWindows
{
    /// <summary>Datos de la nota crédito impresa.</summary>
    public class DataSetNotasCredito : DataSetProcedimientos
    {
        public DataSetNotasCredito() : base("DataSetNotasCredito") { }

        public DataTable ConsultarReportesDatosBasicos { get { return Tabla("ConsultarReportesDatosBasicos"); } }
        public DataTable ConsultarNotaCreditoReporte { get { return Tabla("ConsultarNotaCreditoReporte"); } }
    }
}

namespace FacturacionWindows.DataSetNotasCreditoTableAdapters
{
    using System.Data;

    public class ConsultarReportesDatosBasicosTableAdapter : DataSetFacturaVentaTableAdapters.ConsultarReportesDatosBasicosTableAdapter { }

    public class ConsultarNotaCreditoReporteTableAdapter : AdaptadorProcedimiento
    {
        public ConsultarNotaCreditoReporteTableAdapter() : base("dbo.ConsultarNotaCreditoReporte", P("@Id", SqlDbType.Int)) { }

        /// <summary>
        /// Sends only the credit note Id and returns the result of Llenar unchanged.
        /// </summary>
        public virtual int Fill(DataTable dataTable, int? Id) { return Llenar(dataTable, Id); }
    }
}
