using System;
using System.Drawing;
using System.Windows.Forms;
using FacturacionWindows.Services;
using FacturacionWindows.Utilidades;

namespace FacturacionWindows.Migrations
{
    /// <summary>
    /// Ventana del proceso de actualización de la base de datos al arrancar: hace la copia previa
    /// (preguntando qué hacer si no se pudo), aplica las migraciones y deja el resumen en
    /// ResultadoProceso.
    /// </summary>
    internal sealed class FrmProgresoMigracion : Form
    {
        private readonly Label lblMensaje;
        private readonly ProgressBar barra;

        internal MigrationSummary ResultadoProceso { get; private set; }

        internal FrmProgresoMigracion()
        {
            Text = "Actualizando Bradavel";
            ClientSize = new Size(460, 110);
            Font = new Font("Segoe UI", 10f);
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog; MaximizeBox = false; MinimizeBox = false; ControlBox = false;
            lblMensaje = new Label { Location = new Point(16, 16), Size = new Size(428, 40), Text = "Preparando la actualización de la base de datos..." };
            barra = new ProgressBar { Location = new Point(16, 66), Size = new Size(428, 22), Style = ProgressBarStyle.Marquee, MarqueeAnimationSpeed = 30 };
            Controls.AddRange(new Control[] { lblMensaje, barra });
        }

        /// <summary>
        /// Corre todo el proceso en el hilo de la pantalla; al volver, ResultadoProceso tiene el resumen.
        /// </summary>
        internal void IniciarProceso()
        {
            Show();
            Reportar("Preparando la actualización de la base de datos...");
            var backupService = new BackupService();
            ResultadoRespaldoMigracion respaldo = null;
            Func<(bool ok, string ruta, string error)> crearBackup = () =>
            {
                respaldo = PoliticaRespaldoMigracion.ResolverRespaldo(
                    () => backupService.CrearBackupPreActualizacion(Reportar),
                    resultado =>
                    {
                        using (var decision = new FrmDecisionRespaldo(resultado))
                        {
                            decision.ShowDialog(this);
                            return decision.Decision;
                        }
                    });
                return (respaldo.Exito, respaldo.RutaBackup, respaldo.MensajeError);
            };
            // Continuar sin copia solo si el usuario lo confirmó en FrmDecisionRespaldo; la decisión
            // queda en el registro con quién, dónde y por qué.
            Func<string, bool> confirmarSinCopia = error =>
            {
                if (respaldo == null || !respaldo.OmisionConfirmada) return false;
                string version = Application.ProductVersion;
                LogBradavel.Escribir("WARN", PoliticaRespaldoMigracion.RenglonDecision(DateTime.UtcNow, version,
                    PoliticaRespaldoMigracion.TextoOmision(Environment.MachineName, Environment.UserName,
                        Datos.Conexion.ServidorActivo, Datos.Conexion.BaseDatosActiva, version, error)));
                return true;
            };
            ResultadoProceso = DatabaseMigrator.EjecutarProcesoCompleto(crearBackup,
                (paso, mensaje) => Reportar(mensaje), null, confirmarSinCopia);
            if (respaldo != null && respaldo.Cancelado && !ResultadoProceso.ExitoGeneral)
                ResultadoProceso.CanceladoPorUsuario = true;
        }

        private void Reportar(string mensaje)
        {
            if (string.IsNullOrEmpty(mensaje)) return;
            lblMensaje.Text = mensaje;
            lblMensaje.Refresh();
            Application.DoEvents();
        }
    }
}
