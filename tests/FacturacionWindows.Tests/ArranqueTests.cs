using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FacturacionWindows.Config;
using Xunit;

namespace FacturacionWindows.Tests
{
    /// <summary>
    /// Only the DataSource of the connection string is kept. Callers pass it to InicializarConexion
    /// with a null catalog, unlike EsquemaConsultasTests, which also passes InitialCatalog.
    /// </summary>
    static class ServidorArranque
    {
        // El servidor de pruebas (FACT_TEST_CONN, o 127.0.0.1 por omisión).
        internal static string Nombre => Environment.GetEnvironmentVariable("FACT_TEST_CONN") is string cadena
            ? new System.Data.SqlClient.SqlConnectionStringBuilder(cadena).DataSource : "127.0.0.1";
    }

    // Cierra cada diálogo modal que se abra mientras corre un paso y anota su tipo y su texto.
    static class DialogosArranque
    {
        /// <summary>
        /// The step runs synchronously on the calling thread. Timer ticks are handled only while
        /// that step pumps messages, as a modal dialog's loop or Application.DoEvents does. A step
        /// that blocks without pumping is never interrupted. The result lists each dialog once, in
        /// the order it was first seen.
        /// </summary>
        internal static List<string> Cerrando(Action paso)
        {
            var dialogos = new List<string>();
            // A dialog can still be open on the next tick because Close has not been processed
            // yet. The set keeps it from being recorded twice, while Close is still called on
            // every tick that finds it open.
            var vistos = new HashSet<Form>();
            // This is the System.Windows.Forms timer, so its ticks run on the UI thread and may
            // touch forms. Any dialog stays open for at most about 300 ms. Disposing the timer at
            // the end of the using block stops it.
            using (Timer cerrar = new Timer { Interval = 300 })
            {
                cerrar.Tick += (s, e) =>
                {
                    // ToList takes a snapshot because Close changes OpenForms during the loop.
                    // Only modal forms are taken, so the main menu and screens opened with Show
                    // stay open.
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        // The record is "TypeName: title text labels". msgbox_text is read from a
                        // private field; when the form has no such field, ?. yields null and
                        // string.Join writes it as empty. The supporting-document test matches the
                        // prefix "MessageBoxForm:".
                        if (vistos.Add(f)) dialogos.Add(f.GetType().Name + ": " + string.Join(" ", new[] { f.Text, f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f) as string }.Concat(Textos(f))));
                        f.Close();
                    }
                };
                cerrar.Start();
                paso();
            }
            return dialogos;
        }

        /// <summary>
        /// Walks child controls depth-first and keeps only Label and TextBox texts, so messages
        /// inside nested panels are recorded too.
        /// </summary>
        static IEnumerable<string> Textos(Control c) =>
            c.Controls.Cast<Control>().SelectMany(h => (h is Label || h is TextBox ? new[] { h.Text } : new string[0]).Concat(Textos(h)));
    }

    // Arranque de Program.Main: la verificación del servidor antes de las migraciones y el login.
    public class ArranqueTests
    {
        /// <summary>
        /// The program class is found by its name in FormBase's assembly, because the tests reach
        /// it only through reflection.
        /// </summary>
        static readonly Type Programa = typeof(FormBase).Assembly.GetType("FacturacionWindows.Program");

        // Corre un paso del arranque; un temporizador cierra cada diálogo modal que se abra y anota su tipo.
        static bool Arrancar(List<NegocioConexion> negocios, List<string> dialogos)
        {
            MethodInfo verificar = Programa.GetMethod("VerificarConfiguracionServidor", BindingFlags.NonPublic | BindingFlags.Static);
            bool resultado = false;
            // The check runs inside Cerrando so that a modal configuration form is closed and
            // recorded. The boolean comes back through the closure, because Cerrando returns only
            // the dialogs.
            dialogos.AddRange(DialogosArranque.Cerrando(() => resultado = (bool)verificar.Invoke(null, new object[] { negocios })));
            return resultado;
        }

        [Fact]
        public void SinServidorConfiguradoAbreLaConfiguracionDelServidor()
        {
            var dialogos = new List<string>();
            // An empty business list means no server is configured. The check must refuse to
            // continue and show exactly one dialog, the server configuration form.
            Assert.False(Arrancar(new List<NegocioConexion>(), dialogos));
            Assert.Collection(dialogos, d => Assert.StartsWith("FrmConfigurarServidor:", d));
        }

        [Fact]
        public void ConServidorAlcanzableSigueAlLogin()
        {
            var dialogos = new List<string>();
            var negocio = new NegocioConexion { Servidor = ServidorArranque.Nombre };
            // A business that points at the reachable test server must pass with no dialog at all
            // and leave that server as the active connection.
            Assert.True(Arrancar(new List<NegocioConexion> { negocio }, dialogos));
            Assert.Empty(dialogos);
            Assert.Equal(ServidorArranque.Nombre, Datos.Conexion.ServidorActivo);
        }
    }

    // Cada opción del menú de FormBase abre su pantalla y la carga sin mensajes de error.
    public class MenuFormBaseTests
    {
        // Como Program.Main: las migraciones y luego el login como admin (fija las variables de la sesión); cierra lo que abre.
        internal static void Entrar()
        {
            // The backup delegate reports no backup, with its reason, and the error handler
            // returns true for every error it receives.
            Migrations.DatabaseMigrator.EjecutarProcesoCompleto(() => (false, null, "el servidor de pruebas no hace BACKUP"), null, null, error => true);
            // La empresa de pruebas ya tiene su software FE (sin él, Parámetros lo consulta en la DIAN y avisa).
            var parametros = new Services.ParametrosSistemaService();
            Models.IdentificadoresSoftware software = parametros.ConsultarIdentificadoresSoftware();
            // A blank software id is filled once with a random GUID and saved, so later runs find
            // it already set.
            if (string.IsNullOrWhiteSpace(software.IdSoftwareFE)) { software.IdSoftwareFE = Guid.NewGuid().ToString(); parametros.GuardarIdentificadoresSoftware(software); }
            var login = new Login();
            // Both the user and password boxes are reached through their private fields and set to
            // "admin".
            foreach (var campo in new[] { "txtUsuario", "txtContrasena" })
                ((TextBox)typeof(Login).GetField(campo, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(login)).Text = "admin";
            DialogosArranque.Cerrando(() =>
            {
                // The click handler is called directly. Every open form is then closed, including
                // any the login opened, and the login itself. All of this runs inside Cerrando so
                // login dialogs are dismissed, and their record is discarded.
                typeof(Login).GetMethod("btnEntrar_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(login, new object[] { login, EventArgs.Empty });
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) f.Close();
                login.Close();
            });
        }

        [Theory]
        [InlineData("ingresarFacturasDeVentaToolStripMenuItem", "IngresarFacturasVenta")]
        [InlineData("ingresarNotasCreditoToolStripMenuItem", "IngresarNotasCredito")]
        [InlineData("buscarFacturasDeVentaToolStripMenuItem", "BuscarFacturasVenta")]
        [InlineData("buscarNotasCreditoToolStripMenuItem", "BuscarNotasCredito")]
        [InlineData("cajaToolStripMenuItem", "ReportarCaja")]
        [InlineData("reportarTotalesVentasToolStripMenuItem", "ReportarFacturasVenta")]
        [InlineData("ingresarComprobanteDeIngresoToolStripMenuItem", "IngresarCI")]
        [InlineData("ingresarComprobantesDeEgresoAbonosAComprasToolStripMenuItem", "IngresarCE")]
        [InlineData("ingresarNominaToolStripMenuItem", "IngresarNomina")]
        [InlineData("ingresarDocumentoSoporteToolStripMenuItem", "IngresarDocumentoSoporte")]
        [InlineData("buscarComprobantesDeEgresoAbonosAComprasToolStripMenuItem", "BuscarCE")]
        [InlineData("buscarNominasElectronicasToolStripMenuItem", "BuscarNominasElectronicas")]
        [InlineData("buscarDocumentosSoporteElectronicosToolStripMenuItem", "BuscarDocumentosSoporteElectronicos")]
        [InlineData("ventasReporteToolStripMenuItem", "FrmReportesVentas")]
        [InlineData("FrmBuscarNumeracionesToolStripMenuItem", "FrmBuscarNumeraciones")]
        [InlineData("FrmDispositivosFacturacionToolStripMenuItem", "FrmDispositivosFacturacion")]
        [InlineData("FrmParametrosSistemaToolStripMenuItem", "FrmParametrosSistema")]
        [InlineData("cerrarSesionToolStripMenuItem", "Login")]
        public void LaOpcionAbreSuPantalla(string opcion, string pantalla)
        {
            // Each test connects on its own, so it does not depend on another test having
            // connected first.
            Datos.Conexion.InicializarConexion(ServidorArranque.Nombre, true, null);
            Type globales = typeof(FormBase).Assembly.GetType("FacturacionWindows.VariablesGlobales");
            // A null FormaPago is taken to mean that no login has run yet in this process. After
            // Entrar sets it, later tests skip the login.
            if (globales.GetField("FormaPago").GetValue(null) == null) Entrar();
            // IdPerfil is overwritten with the administrator profile every time. The other globals
            // are filled only while they are still null.
            foreach (var valor in new (string, object)[] { ("IdEmpresa", 1), ("IdUsuario", 1), ("IdPerfil", (int)Enumeradores.Perfiles.ADMINISTRADOR), ("TokenSoenac", "soenac-pruebas") })
                if (globales.GetField(valor.Item1).GetValue(null) == null || valor.Item1 == "IdPerfil")
                    globales.GetField(valor.Item1).SetValue(null, valor.Item2);
            var menu = new FormBase();
            menu.Show();
            // The menu item is read from FormBase's private field named in the test data. A
            // misspelled name makes GetField return null, and the call then throws.
            var item = (ToolStripMenuItem)typeof(FormBase).GetField(opcion, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu);
            List<string> dialogos = DialogosArranque.Cerrando(() =>
            {
                item.PerformClick();
                // Pumps messages for about one second (10 × 100 ms) so the screen's load handlers
                // and the 300 ms dialog timer both get to run.
                for (int i = 0; i < 10; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(100); }
            });
            // The opened screen is found by its type name. For the log-out option that screen is
            // Login.
            Form abierta = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == pantalla);
            Assert.NotNull(abierta);
            // Any dialog raised while opening the screen fails the test, even an informational
            // one.
            Assert.Empty(dialogos);
            // Al cerrar, el login valida la contraseña vacía y avisa: ese aviso también se cierra.
            DialogosArranque.Cerrando(() => { abierta.Close(); menu.Close(); Application.DoEvents(); });
        }

        // La búsqueda con los filtros de inicio corre sin mensajes (conceptos del sistema, columnas de la grilla).
        [Theory]
        [InlineData("BuscarCE", "btnBuscarComprobantesEgreso_Click")]
        [InlineData("BuscarFacturasVenta", "btnBuscar_Click")]
        public void LaBusquedaCorreSinMensajes(string pantalla, string boton)
        {
            Datos.Conexion.InicializarConexion(ServidorArranque.Nombre, true, null);
            // This is the same lazy login as in LaOpcionAbreSuPantalla.
            if (typeof(FormBase).Assembly.GetType("FacturacionWindows.VariablesGlobales").GetField("FormaPago").GetValue(null) == null) Entrar();
            // The screen is created by name through its parameterless constructor.
            var buscar = (Form)Activator.CreateInstance(typeof(FormBase).Assembly.GetType("FacturacionWindows." + pantalla));
            List<string> dialogos = DialogosArranque.Cerrando(() =>
            {
                buscar.Show();
                // The search handler is called with a null sender, so it must not depend on who
                // raised the click.
                buscar.GetType().GetMethod(boton, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(buscar, new object[] { null, EventArgs.Empty });
            });
            // Closing also runs under Cerrando, so dialogs shown on close are dismissed and are
            // not part of the assertion.
            DialogosArranque.Cerrando(() => buscar.Close());
            Assert.Empty(dialogos);
        }
    }

    // Un documento soporte guardado en su pantalla aparece en la búsqueda por su número, con el
    // neto ya descontada la retención.
    public class DocumentoSoporteTests
    {
        /// <summary>
        /// Reads a public or private field of the form by name. An unknown name makes GetField
        /// return null, and GetValue then throws.
        /// </summary>
        static T Control<T>(Form f, string nombre) => (T)f.GetType().GetField(nombre, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(f);
        static void Clic(Form f, string manejador) => f.GetType().GetMethod(manejador, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, new object[] { null, EventArgs.Empty });

        [Fact]
        public void SeGuardaYSeEncuentraPorSuNumero()
        {
            Datos.Conexion.InicializarConexion(ServidorArranque.Nombre, true, null);
            Type globales = typeof(FormBase).Assembly.GetType("FacturacionWindows.VariablesGlobales");
            // IdEmpresa is set to 1 only when no earlier test set it. This matches the IdEmpresa 1
            // used for the supplier and the numbering row below.
            if (globales.GetField("IdEmpresa").GetValue(null) == null) globales.GetField("IdEmpresa").SetValue(null, 1);
            // The random suffix, for example "DS483120", serves as the supplier's identity number,
            // its names and the document number, which keeps each run's records apart.
            string numero = "DS" + new Random().Next(100000, 999999);
            var proveedor = new Logica.Proveedores { IdEmpresa = 1, IdTipoIdentidad = 1, NumIdentidad = numero, NombreComercial = "PROVEEDOR " + numero, RazonSocial = "PROVEEDOR " + numero, Activo = true };
            // The test then relies on IdGenerado holding the new supplier's id, both to select it
            // on the screen and to check the search result.
            proveedor.IngresarProveedores();
            using (var cn = new System.Data.SqlClient.SqlConnection(Datos.Conexion.ConnectionStringActivo))
            using (var cmd = new System.Data.SqlClient.SqlCommand("IF NOT EXISTS (SELECT 1 FROM ResolucionesFacturaVenta WHERE Tipo = @Tipo AND Activo = 1) INSERT INTO ResolucionesFacturaVenta (Id, IdEmpresa, NumeroInicial, NumeroFinal, NumeroActual, Activo, Orden, Prefijo, Resolucion, Tipo, FechaInserto, FechaModifico) VALUES (@Id, 1, 1, 1000, 1, 1, 99, 'DS', 'DOCUMENTO SOPORTE', @Tipo, GETDATE(), GETDATE())", cn))
            {
                cmd.Parameters.AddWithValue("@Id", 990011);
                cmd.Parameters.AddWithValue("@Tipo", (int)Enumeradores.TiposResolucionesFacturasVenta.DocumentoSoporte);
                cn.Open();
                cmd.ExecuteNonQuery();
            }

            var ingresar = new IngresarDocumentoSoporte();
            List<string> dialogos = DialogosArranque.Cerrando(() =>
            {
                ingresar.Show();
                ingresar.CargarComboProveedor(proveedor.IdGenerado);
                Control<TextBox>(ingresar, "txtNumero").Text = numero;
                Control<TextBox>(ingresar, "txtTotalBruto").Text = "100000";
                Control<TextBox>(ingresar, "txtPorcentajeReteRenta").Text = "2";
                // Saves a document with a gross total of 100000 and 2% income withholding.
                Clic(ingresar, "btnGuardar_Click");
            });
            ingresar.Close();
            // Saving must produce exactly one dialog, and it must be a MessageBoxForm.
            Assert.Collection(dialogos, d => Assert.StartsWith("MessageBoxForm:", d));

            var buscar = new BuscarDocumentosSoporteElectronicos();
            Assert.Empty(DialogosArranque.Cerrando(() =>
            {
                buscar.Show();
                Control<TextBox>(buscar, "txtNumero").Text = numero;
                Clic(buscar, "btnBuscarDocumentosSoporte_Click");
            }));
            // The grid's DataSource is read before the form is closed.
            var filas = (System.Data.DataTable)Control<DataGridView>(buscar, "grvDocumentosSoporte").DataSource;
            buscar.Close();
            Assert.Single(filas.Rows);
            Assert.Equal(proveedor.IdGenerado, Convert.ToInt32(filas.Rows[0]["IdProveedor"]));
            // The expected net is 100000 − 2% × 100000 = 100000 − 2000 = 98000.
            Assert.Equal(98000m, Convert.ToDecimal(filas.Rows[0]["TotalNeto"]));
        }
    }
}
