/*
 * Drives WinForms screens and menus end to end against the test database, the provider stub and a
 * printer stub, reaching private controls and methods by reflection. NotaCreditoPantallaTests gets
 * an invoice accepted by the stub and inserts it with its detail. It then fills and saves the
 * credit note screen and checks the stored rows. CopiaDeSeguridadMenuTests clicks FormBase menu
 * items while Respondiendo answers each modal dialog from a queue of button texts. Each test first
 * initializes the connection, and logs in only while VariablesGlobales.FormaPago is still null, so
 * login state carries over between tests in one process.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace FacturacionWindows.Tests
{
    // La nota crédito guardada en su pantalla sobre una factura electrónica aceptada por el
    // servidor SOENAC de stubs/soenac queda en la base con el CUDE que este le dio.
    public class NotaCreditoPantallaTests
    {
        /// <summary>
        /// An unknown name makes GetField return null, so a renamed control fails here with
        /// NullReferenceException. A field of another type fails with InvalidCastException.
        /// </summary>
        static T Campo<T>(object f, string nombre) => (T)f.GetType().GetField(nombre, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(f);
        /// <summary>
        /// Only non-public instance methods are searched; a public or static method would not be
        /// found and the call would throw.
        /// </summary>
        static void Llamar(object f, string metodo, params object[] argumentos) => f.GetType().GetMethod(metodo, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, argumentos);

        /// <summary>
        /// Each call opens and disposes its own connection. ExecuteScalar returns the first column
        /// of the first row, or null when the query returns no rows.
        /// </summary>
        static object Sql(string sql, params (string, object)[] parametros)
        {
            using (var cn = new SqlConnection(Datos.Conexion.ConnectionStringActivo))
            using (var cmd = new SqlCommand(sql, cn))
            {
                foreach (var p in parametros) cmd.Parameters.AddWithValue(p.Item1, p.Item2);
                cn.Open();
                return cmd.ExecuteScalar();
            }
        }

        [Fact]
        public void NotaCreditoSobreFacturaElectronicaSeGuardaYQuedaConSuCude()
        {
            Datos.Conexion.InicializarConexion(ServidorArranque.Nombre, true, null);
            if (VariablesGlobales.FormaPago == null) MenuFormBaseTests.Entrar();
            // Una factura electrónica aceptada por SOENAC, con una línea de un producto.
            int numero = 990000000 + (int)(DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond % 5000000);
            string json = "{\"number\":" + numero + ",\"resolution_id\":1,\"environment\":{\"type_environment_id\":2},\"sync\":true,\"type_document_id\":1," +
                "\"date\":\"" + DateTime.Now.ToString("yyyy-MM-dd") + "\",\"time\":\"10:20:30\",\"customer\":{\"identification_number\":\"222222222222\",\"name\":\"CONSUMIDOR FINAL\"}," +
                "\"legal_monetary_totals\":{\"line_extension_amount\":1000.00,\"tax_exclusive_amount\":1000.00,\"tax_inclusive_amount\":1190.00,\"payable_amount\":1190.00}," +
                "\"invoice_lines\":[{\"invoiced_quantity\":1,\"line_extension_amount\":1000.00,\"description\":\"Producto\",\"tax_totals\":[{\"tax_id\":1,\"tax_amount\":190.00,\"taxable_amount\":1000.00,\"percent\":19}]}]}";
            // The stub's reply supplies number, uuid and issue_date, which the insert below stores
            // so the saved invoice matches what the stub accepted.
            var respuesta = Utilidadess.EnviarInformacionSoenac("http://127.0.0.1:5081/api/ubl2.1/invoice", json, "soenac-pruebas", "SETP",
                numero.ToString(CultureInfo.InvariantCulture), DateTime.Now, true, true, false);
            Assert.True(respuesta.is_valid, respuesta.CuerpoRespuesta);
            // One batch creates the product, the invoice and its detail line. Each SCOPE_IDENTITY
            // carries the new id into the next insert, and the final SELECT returns the invoice id
            // as the scalar. The product's code and name are the number, to keep them unique per
            // run. The totals 1000 + 190 = 1190 agree with the JSON and the detail line.
            int idFactura = Convert.ToInt32(Sql(
                "INSERT INTO Productos (IdEmpresa, Codigo, Nombre, Iva, ImpuestoConsumo, ImpuestoSaludable, PrecioVenta, SaldoActual, Activo) VALUES (1, @Numero, @Numero, 19, 0, 0, 1190, 5, 1); " +
                "DECLARE @IdProducto int = SCOPE_IDENTITY(); " +
                "INSERT INTO FacturasVenta (IdEmpresa, Numero, IdResolucion, Fecha, IdFormaPago, IdCliente, TotalBruto, TotalDescuento, TotalIva, ReteIva, ReteIca, ReteRenta, Ajuste, TotalNeto, DineroRecibido, DineroDevuelto, IdEmpleadoElaboro, Anulado, JsonSoenac, is_valid, number, uuid, issue_date, status_code, IdUsuarioInserto) " +
                "VALUES (1, @number, 10103, GETDATE(), 1, 1, 1000, 0, 190, 0, 0, 0, 0, 1190, 1190, 0, 1, 0, @Json, 1, @number, @uuid, @issue_date, '00', 1); " +
                "DECLARE @IdFactura int = SCOPE_IDENTITY(); " +
                "INSERT INTO FacturasVentaDetalle (IdFacturaVenta, IdTipoItem, IdProducto, Cantidad, ValorUnitario, ValorBruto, PorDescuento, ValorDescuento, PorIva, ValorIva, ValorNeto, PorImpuestoConsumo, ValorImpuestoConsumo, PorcentajeImpuestoSaludable, ValorImpuestoSaludable) " +
                "VALUES (@IdFactura, 1, @IdProducto, 1, 1000, 1000, 0, 0, 19, 190, 1190, 0, 0, 0, 0); SELECT @IdFactura",
                ("@Numero", numero.ToString(CultureInfo.InvariantCulture)), ("@Json", json), ("@number", respuesta.number), ("@uuid", respuesta.uuid), ("@issue_date", respuesta.issue_date.Value)));

            // En la pantalla: la factura elegida en su búsqueda y la línea en su detalle, luego Guardar.
            var nota = new IngresarNotasCredito();
            // Cerrando returns the texts of the dialogs shown while the action runs; the save
            // message is searched for in them at the end.
            List<string> dialogos = DialogosArranque.Cerrando(() =>
            {
                nota.Show();
                nota.CargarComboFacturasVenta(idFactura);
                // The checkbox is set directly through its private field before the detail search
                // opens.
                Campo<CheckBox>(nota, "chkMovProductos1").Checked = true;
                VariablesGlobales.Ori = "inc-p1";
                // These globals are set before BuscarDetalleFacturaVenta is created, so the detail
                // search opens with the chosen invoice and the note screen already in shared
                // state.
                VariablesGlobales.IdFacturaVentaNC = idFactura;
                VariablesGlobales.FormIngresarNC = nota;
                var detalle = new BuscarDetalleFacturaVenta();
                detalle.Show();
                // Row 0 is the invoice's only detail line.
                Llamar(detalle, "SeleccionarFila", 0);
                detalle.Close();
                // Ori is reset to null before saving, so it is set only while the detail search is
                // open.
                VariablesGlobales.Ori = null;
                var guardar = Campo<Button>(nota, "btnGuardar");
                // Making the button the active control first moves focus to it as a mouse click
                // would, so the previous control's validation runs before PerformClick raises
                // Click.
                nota.ActiveControl = guardar;
                guardar.PerformClick();
            });
            // Closing also goes through Cerrando, so a dialog raised on close cannot block the
            // test.
            DialogosArranque.Cerrando(() => nota.Close());

            Assert.Contains(dialogos, d => d.Contains("guardada correctamente"));
            // status_code "00" is the same value the test stored for the accepted invoice.
            Assert.Equal("00", Sql("SELECT status_code FROM NotasCredito WHERE IdFactura = @Id", ("@Id", idFactura)));
            // The note's uuid must have the same 96-hex-character shape as the invoice's.
            Assert.Matches("^[0-9a-f]{96}$", (string)Sql("SELECT uuid FROM NotasCredito WHERE IdFactura = @Id", ("@Id", idFactura)));
            // The single detail value must add up to the invoice total of 1190.
            Assert.Equal(1190m, Convert.ToDecimal(Sql("SELECT SUM(Valor) FROM NotasCreditoDetalle D INNER JOIN NotasCredito N ON N.Id = D.IdNotaCredito WHERE N.IdFactura = @Id", ("@Id", idFactura))));
        }
    }

    // La copia de seguridad del menú de FormBase: elegida la carpeta que propone y confirmada, el
    // servidor escribe el archivo y el programa lo lee de vuelta como copia de su base.
    public class CopiaDeSeguridadMenuTests
    {
        // Responde cada diálogo modal que se abra mientras corre un paso pulsando, en orden, el botón
        // con el texto dado (o lo cierra si no lo tiene) y anota su tipo y su texto.
        static List<string> Respondiendo(Action paso, params string[] botones)
        {
            // Answers are used in order, one per dialog, whatever dialog appears.
            var respuestas = new Queue<string>(botones);
            var dialogos = new List<string>();
            var vistos = new HashSet<Form>();
            // A WinForms Timer ticks on the UI thread whenever messages are pumped, including
            // inside a modal dialog's own loop. That is how it reaches dialogs opened by paso
            // while paso is still blocked.
            using (var responder = new Timer { Interval = 300 })
            {
                responder.Tick += (s, e) =>
                {
                    // ToList takes a snapshot because clicking or closing a form changes
                    // OpenForms. vistos.Add returns false for a form already handled, so each
                    // dialog is answered once.
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && vistos.Add(f)).ToList())
                    {
                        // The msgbox_text field is read only when the form has one; otherwise null
                        // is appended as nothing.
                        dialogos.Add(f.GetType().Name + ": " + f.Text + " " + f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f));
                        string texto = respuestas.Count > 0 ? respuestas.Dequeue() : null;
                        // Ampersands are removed because they mark mnemonics in button texts. When
                        // the queue is empty, texto is null, no button matches, and the dialog is
                        // closed.
                        Button boton = Controles(f).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == texto);
                        if (boton != null) boton.PerformClick(); else f.Close();
                    }
                };
                responder.Start();
                paso();
                // About one second of extra pumping lets dialogs that open after paso returns
                // still be answered and recorded.
                for (int i = 0; i < 10; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(100); }
            }
            // Leaving the using block disposes the timer, so it stops answering before the list is
            // returned.
            return dialogos;
        }

        /// <summary>
        /// Returns every descendant control depth first, each parent before its children.
        /// </summary>
        static IEnumerable<Control> Controles(Control c) => c.Controls.Cast<Control>().SelectMany(h => new[] { h }.Concat(Controles(h)));

        [Fact]
        public void LaCopiaDelMenuQuedaEnLaCarpetaYSeLeeComoCopiaDeLaBase()
        {
            Datos.Conexion.InicializarConexion(ServidorArranque.Nombre, true, null);
            if (VariablesGlobales.FormaPago == null) MenuFormBaseTests.Entrar();
            var menu = new FormBase();
            menu.Show();
            // The menu item is the form's private designer field, clicked directly rather than
            // through the menu UI.
            var item = (ToolStripMenuItem)typeof(FormBase).GetField("copiaDeSeguridadToolStripMenuItem", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu);
            // Carpeta propuesta: Aceptar; confirmar: Sí; hecho: Aceptar; abrir la carpeta: No.
            List<string> dialogos = Respondiendo(() => item.PerformClick(), "OK", "Yes", "OK", "No");
            // With no answers given, any dialog raised while closing is simply closed.
            Respondiendo(() => menu.Close());

            string hecho = dialogos.FirstOrDefault(d => d.Contains("creada correctamente en: "));
            Assert.True(hecho != null, string.Join("\n", dialogos));
            // 25 is the length of "creada correctamente en: ", so everything after it in the
            // dialog text is taken as the path.
            string ruta = hecho.Substring(hecho.IndexOf("creada correctamente en: ") + 25);
            var encabezado = new Repositories.SqlServerDatabaseRepository().LeerEncabezado(ruta);
            // The file is deleted right after reading its header, so it is not left behind when a
            // later assertion fails.
            System.IO.File.Delete(ruta);
            var conjunto = Assert.Single(encabezado.Conjuntos);
            // The database name comparison ignores case.
            Assert.Equal(Infrastructure.Configuration.AppConfig.GetDatabaseName(), conjunto.Base, true);
            Assert.False(conjunto.Incompleto);
        }

        [Fact]
        public void AbrirCajonEnviaElPulsoALaImpresoraPOS()
        {
            // The printer stub directory comes from PRINTER_STUB_DIR when it is set.
            string cola = System.IO.Path.Combine(Environment.GetEnvironmentVariable("PRINTER_STUB_DIR") ?? "/tmp/printer-stub", "POS.raw");
            // The prior length lets the test compare only the bytes this click appends to the
            // file.
            long antes = System.IO.File.Exists(cola) ? new System.IO.FileInfo(cola).Length : 0;
            Datos.Conexion.InicializarConexion(ServidorArranque.Nombre, true, null);
            if (VariablesGlobales.FormaPago == null) MenuFormBaseTests.Entrar();
            var menu = new FormBase();
            menu.Show();
            var item = (ToolStripMenuItem)typeof(FormBase).GetField("abrirCajonToolStripMenuItem", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu);
            List<string> dialogos = Respondiendo(() => item.PerformClick());
            Respondiendo(() => menu.Close());
            // No answers were queued, so any dialog would have been closed and recorded; opening
            // the drawer must show none.
            Assert.Empty(dialogos);
            // ESC p 0 25 250: el pulso al conector del cajón, tal cual lo recibe la impresora.
            Assert.Equal(new byte[] { 0x1B, (byte)'p', 0x00, 0x19, 0xFA }, System.IO.File.ReadAllBytes(cola).Skip((int)antes).ToArray());
        }
    }
}
