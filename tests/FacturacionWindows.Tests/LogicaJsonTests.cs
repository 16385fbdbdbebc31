/*
 * Builds a DatosDocumentoVenta from one-row tables made by Fila and passes it to
 * GeneradorDocumentoVenta.CrearPos with "POS", 42 and "1234". The result is serialized with
 * Newtonsoft.Json and parsed back into a JObject, so the assertions see property names, values and
 * order as the serializer writes them, not as the objects' members are named. The single test
 * covers a credit sale with one discounted line. It checks the resolution, point-of-sale, payment,
 * line, discount, totals and customer blocks.
 */
using System;
using System.Data;
using System.Linq;
using FacturacionWindows.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FacturacionWindows.Tests
{
    // El documento POS que la venta manda al proveedor: GeneradorDocumentoVenta.CrearPos arma los
    // objetos de Logica con las filas leídas de la base y se serializa como en
    // ReconstruccionJsonVenta. Se comprueba el JSON con los nombres que espera SOENAC.
    public class LogicaJsonTests
    {
        // Una tabla de una fila con las columnas y valores dados en pares nombre, valor.
        private static DataTable Fila(params object[] pares)
        {
            // Every column lives in this one table, and the single row is added only after all
            // names and values have been walked.
            var tabla = new DataTable();
            // The array holds one value per name-value pair. An odd count of arguments throws
            // IndexOutOfRangeException when the loop reads pares[i + 1] for the last name.
            var valores = new object[pares.Length / 2];
            for (int i = 0; i < pares.Length; i += 2)
            {
                // DBNull.Value carries no useful data type, so a column given only DBNull is typed
                // decimal, which suits the retention columns it is used for here. A null value,
                // unlike DBNull, throws at GetType.
                tabla.Columns.Add((string)pares[i], pares[i + 1] == DBNull.Value ? typeof(decimal) : pares[i + 1].GetType());
                valores[i / 2] = pares[i + 1];
            }
            // Rows.Add with an object array fills the columns by position, matching the order in
            // which they were added above.
            tabla.Rows.Add(valores);
            return tabla;
        }

        [Fact]
        public void VentaPosACreditoSaleConSusBloquesYTotales()
        {
            var datos = new DatosDocumentoVenta
            {
                Factura = Fila("Fecha", new DateTime(2026, 3, 10, 14, 5, 9), "FechaVencimiento", new DateTime(2026, 4, 9),
                    "IdFormaPago", 2, "Observaciones", "", "SerieNumero", "TRANSFERENCIA", "TotalDescuento", 100m,
                    "TotalNeto", 2261m, "TotalIva", 361m, "ReteRenta", DBNull.Value, "ReteIca", DBNull.Value, "ReteIva", DBNull.Value),
                Detalle = Fila("Cantidad", 2m, "ValorUnitario", 1190m, "ValorDescuento", 100m, "ValorIva", 361m,
                    "ValorImpuestoConsumo", 0m, "ValorImpuestoSaludable", 0m, "PorIva", 19m, "PorImpuestoConsumo", 0m,
                    "PorcentajeImpuestoSaludable", 0m, "IdTipoImpuestoSaludable", 60122, "IdTipoItem", 1,
                    "Producto", "Arroz", "Servicio", "", "CodigoProductoServicio", "A1", "NumDocumentoRequerido", ""),
                Resolucion = Fila("Resolucion", "Autorización de numeración 18764000001234 del 2026-01-31",
                    "FechaExpedicion", new DateTime(2026, 1, 31), "NumeroInicial", 1, "NumeroFinal", 5000, "DuracionMeses", 1),
                Parametros = Fila("IdSoftwarePOSE", "sw-pos-1"),
                Empresa = Fila("NombreComercial", "Tienda", "Direccion", "Calle 1", "Telefono", "3000000"),
                CiudadEmpresa = Fila("IdSoenac", 149),
                Cliente = Fila("NumeroDocumentoIdentidad", "1020304050", "IdTipoDocumentoIdentidad", 2, "IdTipoContribuyente", 30001,
                    "IdRegimenIva", 67, "RazonSocial", "", "Nombres", "Ana", "Apellidos", "Gómez", "NombreComercial", "",
                    "NombresApellidosNombreComercialRazonSocial", "Ana Gómez", "Telefono", "1", "Direccion", "Cra 2", "Email", "ana@correo.co"),
                CiudadCliente = Fila("IdSoenac", 485),
                Dispositivo = Fila("Serial", "caja-1", "UbicacionEnEstablecimientoComercial", "mostrador"),
                Empleado = Fila("NombreCompleto", "Luis Cajero")
            };

            // Serializing and re-parsing means the test checks the JSON text actually produced,
            // including the property order asserted for the discount.
            JObject json = JObject.Parse(JsonConvert.SerializeObject(GeneradorDocumentoVenta.CrearPos(datos, "POS", 42, "1234")));

            Assert.Equal(14, (int)json["type_document_id"]);
            var resolucion = json["resolution"];
            // The expected resolution number is the digit run inside the Resolucion text, read as
            // a number.
            Assert.Equal(18764000001234m, (decimal)resolucion["resolution"]);
            Assert.Equal("2026-01-31", (string)resolucion["date_from"]);
            // The end date is expected to be one month (DuracionMeses) after FechaExpedicion. Here
            // it lands on the last day of February, because February has no 31st.
            Assert.Equal("2026-02-28", (string)resolucion["date_to"]);
            Assert.Equal(5000, (int)resolucion["to"]);
            var caja = json["point_sale"];
            // sale_code is the prefix "POS" followed by the number 42.
            Assert.Equal("POS42", (string)caja["sale_code"]);
            // box_plate is the device Serial in upper case.
            Assert.Equal("CAJA-1", (string)caja["box_plate"]);
            Assert.Equal("Luis Cajero", (string)caja["cashier"]);
            // The subtotal equals the invoice's TotalNeto, 2261.
            Assert.Equal(2261m, (decimal)caja["subtotal"]);
            var pago = json["payment_forms"].Single();
            Assert.Equal(2, (int)pago["payment_form_id"]);
            Assert.Equal(45, (int)pago["payment_method_id"]);
            Assert.Equal("2026-04-09", (string)pago["payment_due_date"]);
            // The expected 30 is the count of days between Fecha and FechaVencimiento.
            Assert.Equal(30, (int)pago["duration_measure"]);
            var linea = json["invoice_lines"].Single();
            // ValorUnitario 1190 includes 19% IVA, so the price is 1190 / 1.19 = 1000. The line is
            // 2 × 1000 − 100 of discount = 1900, and the discount base is the undiscounted 2000.
            // Then 19% of 1900 = 361 IVA, and 1900 + 361 = 2261 payable.
            Assert.Equal(1900m, (decimal)linea["line_extension_amount"]);
            Assert.Equal(1000m, (decimal)linea["price_amount"]);
            var descuento = (JObject)linea["allowance_charges"].Single();
            // The names are compared as a sequence, so both the set of properties and their order
            // must match exactly.
            Assert.Equal(new[] { "charge_indicator", "allowance_charge_reason", "amount", "base_amount" },
                descuento.Properties().Select(p => p.Name));
            Assert.False((bool)descuento["charge_indicator"]);
            Assert.Equal(100m, (decimal)descuento["amount"]);
            Assert.Equal(2000m, (decimal)descuento["base_amount"]);
            Assert.Equal(2261m, (decimal)json["legal_monetary_totals"]["payable_amount"]);
            Assert.Equal("Ana Gómez", (string)json["customer"]["name"]);
        }
    }
}
