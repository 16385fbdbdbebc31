/*
 * Checks on the test database that four business-layer queries return every column their result
 * grids hide, title or format. Each query fills its object's DT table, and Tiene asserts each
 * column by name, naming the query in the failure message. Only column names are checked, never
 * rows.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Xunit;

namespace FacturacionWindows.Tests
{
    // Las búsquedas devuelven las columnas que sus grillas ocultan, titulan y formatean
    // (base de FACT_TEST_CONN, o 127.0.0.1 por omisión).
    public class EsquemaConsultasTests
    {
        private static void Tiene(DataTable tabla, string consulta, params string[] columnas)
        {
            foreach (string columna in columnas)
                Assert.True(tabla.Columns.Contains(columna), consulta + " no devuelve " + columna);
        }

        [Fact]
        public void LasBusquedasDevuelvenLasColumnasDeSusGrillas()
        {
            // Unlike the other tests, this one keeps the catalog from FACT_TEST_CONN. Without that
            // variable it builds the default connection string for 127.0.0.1.
            var cadena = new SqlConnectionStringBuilder(Environment.GetEnvironmentVariable("FACT_TEST_CONN")
                ?? Config.ConfiguracionConexion.ConstruirConnectionString("127.0.0.1"));
            Datos.Conexion.InicializarConexion(cadena.DataSource, true, cadena.InitialCatalog);

            // The filters only have to let each query run. Row contents play no part in the
            // assertions.
            var nominas = new Logica.Nominas { Anho = DateTime.Now.Year };
            nominas.ConsultarNominas();
            Tiene(nominas.DT, "ConsultarNominas", "NombreCompleto", "TipoContrato", "Anho", "Mes", "MedioPago", "TipoCuentaBanco", "IdDocumentoAjustadoPor");

            var ce = new Logica.CE { IdConceptosContables = "1" };
            ce.ConsultarCE();
            Tiene(ce.DT, "ConsultarCE", "ConceptoContable", "TipoPagadoA", "PagadoATodos", "NombreCuentaBancoCheque", "EmpleadoAproboCompleto", "Ciudad", "Proyecto", "DetallesConFacturaContado");

            var listas = new Logica.ProductosXListasPrecios();
            listas.ConsultarProductosXListasPrecios();
            Tiene(listas.DT, "ConsultarProductosXListasPrecios", "ProductoServicio", "CodigoProductoServicio", "MarcaProducto", "PrecioVenta", "Automatica", "PorAutomatica", "PorVariacionUtilidad");

            var abonos = new Logica.CIDetalle { IdFactura = -1 };
            abonos.ConsultarCIDetalle();
            Tiene(abonos.DT, "ConsultarCIDetalle", "Numero", "Fecha", "Anulado", "AnuladoSiNo", "NombreCuenta", "NumeroFacturaListado", "DetallesConFacturaContado");
        }
    }
}
