/*
 * Supplies the apartado receipt with three named tables, each filled by a stored-procedure
 * adapter. The company header and CI payment adapters are empty subclasses of the factura de venta
 * ones. Only the invoice report adapter is declared here, and it takes an invoice id and a copy
 * flag.
 */
using System.Data;

namespace FacturacionWindows
{
    /// <summary>Datos del comprobante de apartado (mismos procedimientos que la factura).</summary>
    public class DataSetApartado : DataSetProcedimientos
    {
        public DataSetApartado() : base("DataSetApartado") { }

        public DataTable ConsultarReportesDatosBasicos { get { return Tabla("ConsultarReportesDatosBasicos"); } }
        public DataTable ConsultarFacturasVentaReporte { get { return Tabla("ConsultarFacturasVentaReporte"); } }
        public DataTable ConsultarCIApartados { get { return Tabla("ConsultarCIApartados"); } }
    }
}

namespace FacturacionWindows.DataSetApartadoTableAdapters
{
    using System.Data;

    public class ConsultarReportesDatosBasicosTableAdapter : DataSetFacturaVentaTableAdapters.ConsultarReportesDatosBasicosTableAdapter { }

    public class ConsultarCIApartadosTableAdapter : DataSetFacturaVentaTableAdapters.ConsultarCIApartadosTableAdapter { }

    public class ConsultarFacturasVentaReporteTableAdapter : AdaptadorProcedimiento
    {
        /// <summary>
        /// CopiaFactura is sent as a bit parameter. Fill passes Id and CopiaFactura to Llenar in
        /// the same order as these declarations, and both are nullable.
        /// </summary>
        public ConsultarFacturasVentaReporteTableAdapter() : base("dbo.ConsultarFacturasVentaReporte", P("@Id", SqlDbType.Int), P("@CopiaFactura", SqlDbType.Bit)) { }

        public virtual int Fill(DataTable dataTable, int? Id, bool? CopiaFactura) { return Llenar(dataTable, Id, CopiaFactura); }
    }
}
