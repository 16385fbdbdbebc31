using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FacturacionWindows.Config;
using Xunit;

namespace FacturacionWindows.Tests
{
    static class Servidor
    {
        // El servidor de pruebas (FACT_TEST_CONN, o 127.0.0.1 por omisión).
        internal static string Nombre => Environment.GetEnvironmentVariable("FACT_TEST_CONN") is string cadena
            ? new System.Data.SqlClient.SqlConnectionStringBuilder(cadena).DataSource : "127.0.0.1";
    }

    // Cierra cada diálogo modal que se abra mientras corre un paso y anota su tipo.
    static class Dialogos
    {
        internal static List<string> Cerrando(Action paso)
        {
            var dialogos = new List<string>();
            var vistos = new HashSet<Form>();
            using (Timer cerrar = new Timer { Interval = 300 })
            {
                cerrar.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        if (vistos.Add(f)) dialogos.Add(f.GetType().Name);
                        f.Close();
                    }
                };
                cerrar.Start();
                paso();
            }
            return dialogos;
        }
    }

    // Arranque de Program.Main: la verificación del servidor antes de las migraciones y el login.
    public class ArranqueTests
    {
        static readonly Type Programa = typeof(FormBase).Assembly.GetType("FacturacionWindows.Program");

        // Corre un paso del arranque; un temporizador cierra cada diálogo modal que se abra y anota su tipo.
        static bool Arrancar(List<NegocioConexion> negocios, List<string> dialogos)
        {
            MethodInfo verificar = Programa.GetMethod("VerificarConfiguracionServidor", BindingFlags.NonPublic | BindingFlags.Static);
            bool resultado = false;
            dialogos.AddRange(Dialogos.Cerrando(() => resultado = (bool)verificar.Invoke(null, new object[] { negocios })));
            return resultado;
        }

        [Fact]
        public void SinServidorConfiguradoAbreLaConfiguracionDelServidor()
        {
            var dialogos = new List<string>();
            Assert.False(Arrancar(new List<NegocioConexion>(), dialogos));
            Assert.Equal(new[] { "FrmConfigurarServidor" }, dialogos);
        }

        [Fact]
        public void ConServidorAlcanzableSigueAlLogin()
        {
            var dialogos = new List<string>();
            var negocio = new NegocioConexion { Servidor = Servidor.Nombre };
            Assert.True(Arrancar(new List<NegocioConexion> { negocio }, dialogos));
            Assert.Empty(dialogos);
            Assert.Equal(Servidor.Nombre, Datos.Conexion.ServidorActivo);
        }
    }

    // Cada opción del menú de FormBase abre su pantalla y la carga sin mensajes de error.
    public class MenuFormBaseTests
    {
        [Theory]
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
            Datos.Conexion.InicializarConexion(Servidor.Nombre, true, null);
            Type globales = typeof(FormBase).Assembly.GetType("FacturacionWindows.VariablesGlobales");
            foreach (var valor in new (string, object)[] { ("IdEmpresa", 1), ("IdUsuario", 1), ("IdPerfil", (int)Enumeradores.Perfiles.ADMINISTRADOR), ("TokenSoenac", "soenac-pruebas") })
                if (globales.GetField(valor.Item1).GetValue(null) == null || valor.Item1 == "IdPerfil")
                    globales.GetField(valor.Item1).SetValue(null, valor.Item2);
            var menu = new FormBase();
            menu.Show();
            var item = (ToolStripMenuItem)typeof(FormBase).GetField(opcion, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu);
            List<string> dialogos = Dialogos.Cerrando(() =>
            {
                item.PerformClick();
                for (int i = 0; i < 10; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(100); }
            });
            Form abierta = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == pantalla);
            Assert.NotNull(abierta);
            abierta.Close();
            Assert.Empty(dialogos);
        }
    }
}
