/*
 * Builds the printed ingreso receipt from two named tables: the shared company header, filled by
 * the factura de venta adapter, and the receipt itself, filled by dbo.ConsultarCIReporte from one
 * receipt id.
 */
using System.Data;

namespace FacturacionWindows
{
    /// <summary>Datos del comprobante de ingreso impreso.</summary>
    public class DataSetCI : DataSetProcedimientos
    {
        public DataSetCI() : base("DataSetCI") { }

        public DataTable ConsultarReportesDatosBasicos { get { return Tabla("ConsultarReportesDatosBasicos"); } }
        public DataTable ConsultarCIReporte { get { return Tabla("ConsultarCIReporte"); } }
    }
}

namespace FacturacionWindows.DataSetCITableAdapters
{
    using System.Data;

    public class ConsultarReportesDatosBasicosTableAdapter : DataSetFacturaVentaTableAdapters.ConsultarReportesDatosBasicosTableAdapter { }

    public class ConsultarCIReporteTableAdapter : AdaptadorProcedimiento
    {
        public ConsultarCIReporteTableAdapter() : base("dbo.ConsultarCIReporte", P("@Id", SqlDbType.Int)) { }

        public virtual int Fill(DataTable dataTable, int? Id) { return Llenar(dataTable, Id); }
    }
}
