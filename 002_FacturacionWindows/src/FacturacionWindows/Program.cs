using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Windows.Forms;
using Datos;
using FacturacionWindows.Config;
using FacturacionWindows.Formularios;
using FacturacionWindows.Migrations;
using FacturacionWindows.Services.Soporte;
using FacturacionWindows.Utilidades;
using FacturacionWindows.Services.Uso;

namespace FacturacionWindows
{
    internal static class VersionAplicacion
    {
        // Versión de ensamblado (culture-invariant).
        internal const string Numero = "3.59.16.0";

        // "x.y.z" — con revisión solo si es distinta de 0.
        internal static string Visible
        {
            get
            {
                Version v = typeof(VersionAplicacion).Assembly.GetName().Version;
                string basica = v.Major.ToString(CultureInfo.InvariantCulture) + "."
                              + v.Minor.ToString(CultureInfo.InvariantCulture) + "."
                              + v.Build.ToString("D2", CultureInfo.InvariantCulture);
                return v.Revision == 0 ? basica : basica + "." + v.Revision.ToString(CultureInfo.InvariantCulture);
            }
        }
    }

    static class Program
    {
        /// <summary>Resultado de probar una sola conexión.</summary>
        public enum ResultadoConexionNegocio { Exitosa, Cancelada, ElegirOtroNegocio }

        /// <summary>
        /// Negocios que el usuario puede elegir en el arranque en modo multi‑negocio.
        /// Cuando vale 0‑1 entradas el arranque es el flujo de siempre; con 2 o más se muestra la selección.
        /// </summary>
        public static List<NegocioConexion> NegociosArranque { get; private set; } = new List<NegocioConexion>();

        /// <summary>
        /// Punto de entrada principal de la aplicación.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Cultura colombiana para formato.
            CulturaColombiana.Inicializar();

            // Instalacion del enlace de acceso directo (elevada): sin UI ni pasos de arranque.
            if (GaldaTroBootstrap.EsInstalacion(args)) {
                // The elevated install run returns its exit code to the launching process and
                // skips all UI and startup steps.
                Environment.ExitCode = GaldaTroBootstrap.InstalarElevado();
                return;
            }

            // Registro de diagnóstico de la sesión y cierre con tiempo de vuelo.
            Diagnostico.IniciarSesion();
            // Registered right after the session starts so every later exit path, including
            // cancelled setup, closes the log with a 500 ms allowance.
            Application.ApplicationExit += (s, e) => Diagnostico.Cerrar(500);

            // Instalar el enlace al directorio del servidor.
            GaldaTroBootstrap.Iniciar();

            // Habilitar estilos visuales
            Application.EnableVisualStyles();
            // Must run before any window is created, otherwise Windows Forms throws.
            Application.SetCompatibleTextRenderingDefault(false);

            // Medición automática de uso.
            UsageMonitor.Start(() =>
            {
                // Returns null until a company and user are logged in, so metering sends nothing
                // before login.
                if (!VariablesGlobales.IdEmpresa.HasValue || !VariablesGlobales.IdUsuario.HasValue)
                    return null;
                string nit = VariablesGlobales.NitEmpresa;
                string nombre = VariablesGlobales.NombreComercialEmpresa;
                if (string.IsNullOrWhiteSpace(nit) || string.IsNullOrWhiteSpace(nombre))
                    return null;
                // Strips dots, spaces and dashes, e.g. "900.123.456-7" becomes "9001234567", which
                // then must be 6 to 20 digits to be accepted.
                string nitCanon = System.Text.RegularExpressions.Regex.Replace(nit, "[.\\s-]", "");
                if (!System.Text.RegularExpressions.Regex.IsMatch(nitCanon, @"\A[0-9]{6,20}\z"))
                    return null;
                // Identidad local completa: servidor, base, empresa y NIT,
                // sin nada del usuario/clave.
                SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder(Conexion.ConnectionStringActivo);
                // Key built from server, database, company id and canonical NIT, e.g.
                // "SRV|Factura|3|9001234567"; it holds no user name or password.
                string identidadLocal = sb.DataSource + "|" + sb.InitialCatalog + "|"
                                      + VariablesGlobales.IdEmpresa.Value + "|" + nitCanon;
                return new UsageContext(identidadLocal, nitCanon, nombre, sb.ConnectionString, VariablesGlobales.IdEmpresa.Value);
            }, VersionAplicacion.Visible);

            // Verificar e instalar Visor de Informes si es necesario
            if (!ReportViewerHelper.VerificarEInstalar())
            {
                // Usuario canceló la instalación o no se pudo instalar - cerrar app
                return;
            }

            // Cargar negocios configurados.
            List<NegocioConexion> negocios = ConfiguracionConexion.ObtenerNegocios();
            // Stored before any check so the login flow can offer the full list of businesses even
            // when the first connection fails.
            NegociosArranque = negocios;
            // With zero or one business the server is checked before login; with two or more the
            // check is left to the business selection.
            if (negocios.Count < 2)
            {
                if (!VerificarConfiguracionServidor(negocios))
                {
                    return; // El usuario canceló la configuración inicial
                }
            }
            // Con dos o más negocios se elige al servidor antes del login.

            // Ejecutar migraciones pendientes antes del login.
            if (negocios.Count < 2 && !MigrationRunner.Ejecutar())
                return; // No se puede continuar con el esquema desactualizado

            // Iniciar con formulario de login
            Application.Run(new Login());
        }

        /// <summary>
        /// Verifica el servidor del primer negocio (arranque de un solo negocio).
        /// Sin negocios configurados muestra el formulario de configuración.
        /// </summary>
        private static bool VerificarConfiguracionServidor(List<NegocioConexion> negocios)
        {
            if (negocios.Count == 0)
                return MostrarFormularioConfiguracion();
            // Only the first business is used in this path; ElegirOtroNegocio and Cancelada both
            // stop startup.
            return ConectarNegocio(negocios[0]) == ResultadoConexionNegocio.Exitosa;
        }

        /// <summary>
        /// Prueba la conexión a UN negocio y, si falla, ofrece la resolución POR
        /// NEGOCIO (reintentar, configurar otro, elegir otro o cancelar).
        /// </summary>
        public static ResultadoConexionNegocio ConectarNegocio(NegocioConexion negocio, bool modoMultiNegocio = false)
        {
            // Loops only on Reintentar; every other choice on the error form leaves the method
            // with a result.
            while (true)
            {
                if (ProbarConexionConProgreso(negocio.Servidor, negocio.BaseDatos))
                {
                    Conexion.InicializarConexion(negocio.Servidor, modoMultiNegocio, negocio.BaseDatos);
                    return ResultadoConexionNegocio.Exitosa;
                }

                using (FrmErrorConexion frmError = new FrmErrorConexion())
                {
                    frmError.ServidorConfigurado = negocio.Servidor;
                    frmError.ModoMultiNegocio = modoMultiNegocio;
                    frmError.NombreEmpresa = negocio.NombreVisible;
                    frmError.ShowDialog();

                    switch (frmError.Resultado)
                    {
                        case FrmErrorConexion.ResultadoAccion.Reintentar:
                            continue;
                        case FrmErrorConexion.ResultadoAccion.ElegirOtroNegocio:
                            return ResultadoConexionNegocio.ElegirOtroNegocio;
                        case FrmErrorConexion.ResultadoAccion.ConfigurarOtro:
                            // Configurar lo sustituye por completo.
                            ConfiguracionConexion.EliminarConfiguracion();
                            // A newly configured server counts as Exitosa for the caller even
                            // though it was not probed here; the database name is passed as null.
                            return MostrarFormularioConfiguracion()
                                ? ResultadoConexionNegocio.Exitosa
                                : ResultadoConexionNegocio.Cancelada;
                        default:
                            return ResultadoConexionNegocio.Cancelada;
                    }
                }
            }
        }

        /// <summary>
        /// Muestra el formulario de configuración e inicializa la nueva conexión.
        /// </summary>
        private static bool MostrarFormularioConfiguracion()
        {
            using (FrmConfigurarServidor frmConfig = new FrmConfigurarServidor())
            {
                if (frmConfig.ShowDialog() != DialogResult.OK)
                    return false;
            }
            // The form may return OK without saving, so the saved file is checked again before it
            // is read.
            if (!ConfiguracionConexion.ExisteConfiguracion())
                return false;

            string servidorNuevo = ConfiguracionConexion.ObtenerServidor();
            if (string.IsNullOrWhiteSpace(servidorNuevo))
            {
                FrmMensaje.Error(null, "Error inesperado: no se pudo obtener el servidor configurado.\n\nPor favor intente nuevamente.", titulo: "Error - Bradavel");
                return false;
            }

            Conexion.InicializarConexion(servidorNuevo, false, null);
            return true;
        }

        /// <summary>
        /// Intenta conectar al servidor mostrando cursor de espera.
        /// </summary>
        private static bool ProbarConexionConProgreso(string servidor, string baseDatos)
        {
            bool exitosa = false;
            try
            {
                // The wait cursor is reset in finally so it never stays on after an exception.
                Cursor.Current = Cursors.WaitCursor;
                exitosa = ProbarConexionServidor(servidor, baseDatos);
            }
            catch
            {
                exitosa = false;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
            return exitosa;
        }

        /// <summary>
        /// Ejecuta directamente la prueba de conexión y devuelve resultado.
        /// </summary>
        private static bool ProbarConexionServidor(string servidor, string baseDatos)
        {
            try
            {
                string connectionString = ConfiguracionConexion.ConstruirConnectionString(
                    servidor,
                    timeoutOverride: 5,
                    baseDatos: baseDatos
                );

                // An empty connection string counts as a failed probe rather than an error.
                if (string.IsNullOrEmpty(connectionString))
                    return false;

                // Covers connect plus query; the limit stops startup from hanging when the driver
                // exceeds its own timeout.
                const int timeoutTotalMs = 7000;
                System.Threading.Tasks.Task<bool> probarTask = System.Threading.Tasks.Task.Run(() =>
                {
                    using (SqlConnection conn = new SqlConnection(connectionString))
                    {
                        conn.Open();
                        using (SqlCommand cmd = new SqlCommand("SELECT 1", conn))
                        {
                            cmd.CommandTimeout = 5;
                            cmd.ExecuteScalar();
                        }
                        return true;
                    }
                });
                // Waits at most 7000 ms for the whole probe, a bit more than the 5 s connect
                // timeout, so a server that neither answers nor fails within that window counts as
                // unreachable; the task keeps running in the background but its result is ignored.
                bool respondio = probarTask.Wait(timeoutTotalMs);
                if (!respondio)
                    return false;
                // Result only holds true here, because a failed Open or query faults the task and
                // Result rethrows it as an AggregateException, which the catch below turns into
                // false.
                return probarTask.Result;
            }
            catch
            {
                return false;
            }
        }
    }
}
