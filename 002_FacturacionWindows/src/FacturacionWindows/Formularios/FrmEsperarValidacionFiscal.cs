using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using FacturacionWindows.Services;

namespace FacturacionWindows.Formularios
{
    /// <summary>
    /// Espera a que el documento electrónico de la venta quede listo, releyéndolo cada
    /// intervalo. Termina en OK con Resultado cuando el documento de esta venta está listo,
    /// anulado, rechazado o con el envío fallido. Si el usuario deja de esperar o se acaba el plazo
    /// visible (0 = sin plazo) cierra con SinEsperar; si la sesión deja de estar vigente cierra sin
    /// resultado.
    /// </summary>
    internal sealed class FrmEsperarValidacionFiscal : Form
    {
        private readonly int id;
        private readonly int empresa;
        private readonly Func<CancellationToken, DocumentoValidacionFiscal> leer;
        private readonly Func<bool> vigente;
        private readonly int plazoVisible;
        private readonly Stopwatch reloj = new Stopwatch();
        private readonly CancellationTokenSource cancelacion = new CancellationTokenSource();
        private readonly System.Windows.Forms.Timer temporizador;
        private Task<DocumentoValidacionFiscal> lectura;

        internal DocumentoValidacionFiscal Resultado { get; private set; }
        internal DocumentoValidacionFiscal UltimoLeido { get; private set; }
        internal bool SinEsperar { get; private set; }
        /// <summary>True cuando la espera terminó por el plazo y no por el usuario.</summary>
        internal bool LecturaDeCorte { get; private set; }

        internal FrmEsperarValidacionFiscal(int id, int empresa, Func<CancellationToken, DocumentoValidacionFiscal> leer,
            Func<bool> vigente, int intervaloMilisegundos, int plazoVisibleMilisegundos, Task<DocumentoValidacionFiscal> lecturaEnCurso)
        {
            this.id = id;
            this.empresa = empresa;
            this.leer = leer;
            this.vigente = vigente;
            plazoVisible = plazoVisibleMilisegundos;
            lectura = lecturaEnCurso;

            Text = "Documento electrónico";
            ClientSize = new Size(420, 120);
            Font = new Font("Segoe UI", 10f);
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog; MaximizeBox = false; MinimizeBox = false; ControlBox = false;
            var mensaje = new Label { Location = new Point(16, 14), Size = new Size(388, 44), Text = "Esperando la respuesta de la DIAN para este documento..." };
            var noEsperar = new Button { Text = "No esperar más", Location = new Point(264, 72), Size = new Size(140, 32) };
            noEsperar.Click += (s, e) => Terminar(DialogResult.Cancel, true, false);
            Controls.AddRange(new Control[] { mensaje, noEsperar });

            temporizador = new System.Windows.Forms.Timer { Interval = Math.Max(100, intervaloMilisegundos) };
            temporizador.Tick += (s, e) => Revisar();
            Shown += (s, e) => { reloj.Start(); Revisar(); temporizador.Start(); };
            FormClosed += (s, e) => { temporizador.Stop(); cancelacion.Cancel(); };
        }

        private void Revisar()
        {
            if (IsDisposed || DialogResult != DialogResult.None) return;
            if (!vigente()) { Terminar(DialogResult.Abort, false, false); return; }
            if (lectura != null && lectura.IsCompleted)
            {
                if (lectura.Status == TaskStatus.RanToCompletion && lectura.Result != null)
                {
                    UltimoLeido = lectura.Result;
                    if (UltimoLeido.Corresponde(id, empresa) && (UltimoLeido.Lista || UltimoLeido.Anulada
                        || UltimoLeido.Rechazada || UltimoLeido.EnvioFallido))
                    {
                        Resultado = UltimoLeido;
                        Terminar(DialogResult.OK, false, false);
                        return;
                    }
                }
                lectura = null;
            }
            if (plazoVisible > 0 && reloj.ElapsedMilliseconds >= plazoVisible) { Terminar(DialogResult.Cancel, true, true); return; }
            // Una sola lectura a la vez; la siguiente sale en el próximo intervalo.
            if (lectura == null)
            {
                CancellationToken token = cancelacion.Token;
                lectura = Task.Run(() => leer(token), token);
            }
        }

        private void Terminar(DialogResult resultado, bool sinEsperar, bool porPlazo)
        {
            SinEsperar = sinEsperar;
            LecturaDeCorte = porPlazo;
            DialogResult = resultado;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) { temporizador.Dispose(); cancelacion.Dispose(); }
            base.Dispose(disposing);
        }
    }
}
