/*
 * Holds the company header and the egreso receipt tables for the printed report. The header
 * adapter is the factura de venta one, and the receipt adapter runs dbo.ConsultarCEReporte with a
 * single id.
 */
using System.Data;

namespace FacturacionWindows
{
    /// <summary>Datos del comprobante de egreso impreso.</summary>
    public class DataSetCE : DataSetProcedimientos
    {
        public DataSetCE() : base("DataSetCE") { }

        public DataTable ConsultarReportesDatosBasicos { get { return Tabla("ConsultarReportesDatosBasicos"); } }
        public DataTable ConsultarCEReporte { get { return Tabla("ConsultarCEReporte"); } }
    }
}

namespace FacturacionWindows.DataSetCETableAdapters
{
    using System.Data;

    public class ConsultarReportesDatosBasicosTableAdapter : DataSetFacturaVentaTableAdapters.ConsultarReportesDatosBasicosTableAdapter { }

    public class ConsultarCEReporteTableAdapter : AdaptadorProcedimiento
    {
        public ConsultarCEReporteTableAdapter() : base("dbo.ConsultarCEReporte", P("@Id", SqlDbType.Int)) { }

        /// <summary>
        /// Returns whatever Llenar reports for the table, with Id as the only parameter value.
        /// </summary>
        public virtual int Fill(DataTable dataTable, int? Id) { return Llenar(dataTable, Id); }
    }

    public class TableAdapterManager : System.ComponentModel.Component { }
}
