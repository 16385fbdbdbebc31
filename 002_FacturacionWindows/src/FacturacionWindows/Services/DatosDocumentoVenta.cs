/*
 * Carries the result of a sales-document query as separate DataTable properties (invoice, detail
 * lines, parameters, company, client, their cities, resolution, device and employee), each left
 * null until some caller assigns it.
 */
using System.Data;

namespace FacturacionWindows.Services
{
    /// <summary>
    /// Resultado de la consulta de documento de venta.
    /// </summary>
    public sealed class DatosDocumentoVenta
    {
        public DataTable Factura { get; set; }
        public DataTable Detalle { get; set; }
        public DataTable Parametros { get; set; }
        public DataTable Empresa { get; set; }
        public DataTable CiudadEmpresa { get; set; }
        public DataTable Cliente { get; set; }
        public DataTable CiudadCliente { get; set; }
        public DataTable Resolucion { get; set; }
        public DataTable Dispositivo { get; set; }
        public DataTable Empleado { get; set; }
    }
}
