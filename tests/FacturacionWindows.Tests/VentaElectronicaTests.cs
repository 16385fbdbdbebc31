/*
 * Drives the sales form end to end for an electronic numbering. It prepares the database with the
 * numbering rows and a fresh product, fills the form's private controls and calls its handlers by
 * reflection. It then reads the saved invoice back and checks its numbering, its prefix, its uuid
 * against the provider's records, and its QR and PDF columns.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace FacturacionWindows.Tests
{
    // F12 en la pantalla de ventas con una numeración electrónica (FE SETP, resolución 1 del servidor
    // SOENAC de stubs/soenac, o POS): la venta queda guardada con su número, el CUFE/CUDE que dio
    // SOENAC, su QR y su PDF.
    public class VentaElectronicaTests
    {
        /// <summary>
        /// Searches public and non-public instance fields by name; a wrong name makes GetField
        /// return null and the call throw.
        /// </summary>
        static T Campo<T>(Form f, string nombre) => (T)f.GetType().GetField(nombre, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(f);
        /// <summary>
        /// Passes the form itself as sender along with EventArgs.Empty, so the target must be a
        /// handler taking (object, EventArgs).
        /// </summary>
        static void Llamar(Form f, string metodo) => f.GetType().GetMethod(metodo, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(f, new object[] { f, EventArgs.Empty });

        static object Consultar(string sql, params object[] valores)
        {
            using (var cn = new SqlConnection(Datos.Conexion.ConnectionStringActivo))
            using (var cmd = new SqlCommand(sql, cn))
            {
                for (int i = 0; i < valores.Length; i++) cmd.Parameters.AddWithValue("@p" + i, valores[i]);
                cn.Open();
                return cmd.ExecuteScalar();
            }
        }

        [Theory]
        [InlineData((int)Enumeradores.ResolucionesFacturasVenta.ElectronicaInicial, "SETP")]
        [InlineData(990104, "POSE")]
        public void VentaElectronicaGuardadaConF12QuedaConSuCufeYSuQr(int idNumeracion, string prefijo)
        {
            Datos.Conexion.InicializarConexion(ServidorArranque.Nombre, true, null);
            // The Entrar helper of MenuFormBaseTests runs only while FormaPago is still null, so
            // it is skipped once the globals are set.
            if (typeof(FormBase).Assembly.GetType("FacturacionWindows.VariablesGlobales").GetField("FormaPago").GetValue(null) == null)
                typeof(MenuFormBaseTests).GetMethod("Entrar", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            // La numeración SETP de la base es la resolución 1 del servidor SOENAC; la POS la crea la prueba.
            Consultar("UPDATE ResolucionesFacturaVenta SET resolution_id = 1 WHERE Id = @p0", (int)Enumeradores.ResolucionesFacturasVenta.ElectronicaInicial);
            // The guard keeps re-runs from inserting the POS numbering twice.
            Consultar("IF NOT EXISTS (SELECT 1 FROM ResolucionesFacturaVenta WHERE Id = @p0) INSERT INTO ResolucionesFacturaVenta (Id, IdEmpresa, NumeroInicial, NumeroFinal, NumeroActual, Activo, Orden, Prefijo, Resolucion, Tipo, DuracionMeses, FechaExpedicion) " +
                "VALUES (@p0, 1, 1, 99999999, 1, 1, 3, @p1, 'AUTORIZACION DE NUMERACION 18764000000201', @p2, 24, GETDATE())", 990104, "POSE", (int)Enumeradores.TiposResolucion.POS);
            // A random six-digit code keeps each run's product apart from the products of earlier
            // runs.
            string codigo = "VE" + new Random().Next(100000, 999999);
            Consultar("INSERT INTO Productos (IdEmpresa, Codigo, Nombre, Iva, ImpuestoConsumo, IdTipoImpuestoSaludable, ImpuestoSaludable, PrecioVenta, SaldoActual, Activo) VALUES (1, @p0, @p0, 19, 0, @p1, 0, 1190, 10, 1)",
                codigo, (int)Enumeradores.TiposImpuestoSaludable.Ninguno);

            var venta = new IngresarFacturasVenta();
            List<string> dialogos = DialogosArranque.Cerrando(() =>
            {
                venta.Show();
                Campo<ComboBox>(venta, "ddlResolucion").SelectedValue = idNumeracion;
                Llamar(venta, "ddlResolucion_SelectionChangeCommitted");
                Campo<TextBox>(venta, "txtCodigoProductoServicio").Text = codigo;
                Llamar(venta, "txtCodigoProductoServicio_Validated");
                Llamar(venta, "btnAgregarItem_Click");
                // Copying the displayed total into the cash box makes the payment equal to the
                // amount due.
                Campo<TextBox>(venta, "txtEfectivo").Text = Campo<TextBox>(venta, "txtTotalAPagar").Text;
                Llamar(venta, "btnGuardar_Click");
            });
            DialogosArranque.Cerrando(() => venta.Close());

            // Any dialog text collected during the sale fails the test, with those texts joined as
            // the message.
            Assert.True(dialogos.Count == 0, string.Join("\n", dialogos));
            // The highest Id is taken as the new invoice, which holds only if nothing else inserts
            // invoices during the test.
            int idFactura = Convert.ToInt32(Consultar("SELECT MAX(Id) FROM FacturasVenta"));
            Func<string, object> columna = c => Consultar("SELECT " + c + " FROM FacturasVenta WHERE Id = @p0", idFactura);
            string numero = (string)columna("Numero");
            Assert.Equal(idNumeracion, Convert.ToInt32(columna("IdResolucion")));
            Assert.StartsWith(prefijo, numero);
            // El CUFE/CUDE guardado es el que el servidor SOENAC dio a ese documento.
            var bandeja = new Services.PendienteNumeroLibreService.ProveedorActual().Consultar(numero, "soenac-pruebas", CancellationToken.None);
            // Passes if any record for that number is valid and carries the same uuid as the saved
            // row.
            Assert.Contains(bandeja, r => r.is_valid == true && r.uuid == (string)columna("uuid"));
            Assert.StartsWith("iVBOR", (string)columna("QRBase64"));
            Assert.StartsWith("JVBER", (string)columna("PDFBase64FE"));
        }
    }
}
