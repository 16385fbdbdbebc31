/*
 * Decides whether a database update may go ahead after a pre-update backup attempt, and builds the
 * dialog where the user picks retry, cancel or continue without a copy. ResolverRespaldo calls a
 * backup creator repeatedly, asking the caller for a DecisionRespaldo after each failure, until a
 * copy exists or the answer is not a retry. PermiteOmitir and the form's Caso mapping apply the
 * same rule: only a plain failure, neither uncertain nor grave, may be skipped. TextoOmision and
 * RenglonDecision turn a skip decision into single-line, pipe-free text.
 */
using FacturacionWindows.Models;
using FacturacionWindows.Services.Database;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FacturacionWindows.Migrations
{
    /// <summary>
    /// When Exito is false, ResolverRespaldo sets exactly one of OmisionConfirmada and Cancelado,
    /// since Cancelado is the negation of the skip flag.
    /// </summary>
    internal sealed class ResultadoRespaldoMigracion
    {
        internal bool Exito;
        internal string RutaBackup;
        internal string MensajeError;
        internal bool OmisionConfirmada;
        internal bool Cancelado;
    }

    internal static class PoliticaRespaldoMigracion
    {
        /// <summary>
        /// Returns true without calling confirmar when the copy was created with a non-blank path;
        /// a blank path, such as "  ", still goes to confirmation. A null confirmar means no, and
        /// the confirmer's answer is both returned and stored in omitido.
        /// </summary>
        internal static bool PuedeContinuar(bool creado,
            string ruta,
            Func<string, bool> confirmar,
            string error,
            out bool omitido)
        {
            omitido = false;
            if (creado && !string.IsNullOrWhiteSpace(ruta)) return true;
            if (confirmar == null) return false;
            omitido = confirmar(error);
            return omitido;
        }

        /// <summary>
        /// A successful or null result yields false, so skipping is offered only for a real failure
        /// that is neither uncertain nor grave.
        /// </summary>
        internal static bool PermiteOmitir(BackupResult resultado)
        {
            return resultado != null && !resultado.Success
                && !resultado.ResultadoIncierto && !resultado.ErrorGrave;
        }

        /// <summary>
        /// Each Reintentar runs crear again with no cap on attempts. ContinuarSinCopia on a result
        /// that PermiteOmitir rejects becomes a cancellation, so the rule holds whatever preguntar
        /// returns.
        /// </summary>
        internal static ResultadoRespaldoMigracion ResolverRespaldo(Func<BackupResult> crear,
            Func<BackupResult, DecisionRespaldo> preguntar)
        {
            while (true)
            {
                BackupResult resultado = crear();
                if (resultado.Success) return new ResultadoRespaldoMigracion { Exito = true, RutaBackup = resultado.BackupFilePath };
                DecisionRespaldo decision = preguntar(resultado);
                if (decision == DecisionRespaldo.Reintentar) continue;
                bool omitido = decision == DecisionRespaldo.ContinuarSinCopia && PermiteOmitir(resultado);
                return new ResultadoRespaldoMigracion
                {
                    Exito = false,
                    OmisionConfirmada = omitido,
                    Cancelado = !omitido,
                    MensajeError = omitido ? resultado.Message : "Actualización cancelada. " + resultado.Message
                };
            }
        }

        /// <summary>
        /// Every field is flattened to one line. An empty motivo becomes "(sin detalle)". A longer
        /// one is cut to 500 characters, or to 499 when the 500th is a high surrogate, so a
        /// surrogate pair is never split. For example, a 600-character motivo keeps 500.
        /// </summary>
        internal static string TextoOmision(string equipo, string usuarioWindows, string servidor, string baseDatos, string version, string motivo)
        {
            string m = EnUnRenglon(motivo); if (m.Length == 0) m = "(sin detalle)";
            if (m.Length > 500) m = m.Substring(0, char.IsHighSurrogate(m[499]) ? 499 : 500).TrimEnd(' ');
            return "el usuario decidió actualizar SIN copia de seguridad; equipo=" + EnUnRenglon(equipo)
                + "; usuario de Windows=" + EnUnRenglon(usuarioWindows)
                + "; servidor=" + EnUnRenglon(servidor) + "; base=" + EnUnRenglon(baseDatos)
                + "; versión=" + EnUnRenglon(version) + "; motivo=" + m;
        }

        /// <summary>
        /// The "o" format gives a round-trip timestamp. Because EnUnRenglon removes every '|' from
        /// the values, the line splits into exactly four " | "-separated fields.
        /// </summary>
        internal static string RenglonDecision(DateTime utc, string version, string texto)
        {
            return utc.ToString("o") + " | " + EnUnRenglon(version) + " | Usuario confirmó actualizar sin copia nueva. | " + EnUnRenglon(texto);
        }

        /// <summary>
        /// Collapses each run of whitespace or control characters into one space and drops leading
        /// and trailing runs, because a space is added only before a later visible character. For
        /// example, "  a\r\n b  " becomes "a b". Null yields an empty string.
        /// </summary>
        private static string EnUnRenglon(string valor)
        {
            var sb = new System.Text.StringBuilder();
            bool espacio = false;
            foreach (char c in valor ?? "")
            {
                if (char.IsWhiteSpace(c) || char.IsControl(c)) { espacio = true; continue; }
                if (espacio && sb.Length > 0) sb.Append(' ');
                espacio = false;
                sb.Append(c);
            }
            return sb.ToString().Replace('|', '/');
        }
    }

    internal sealed class FrmDecisionRespaldo : Form
    {
        internal readonly CheckBox Aceptacion;
        internal readonly Button Continuar;
        /// <summary>
        /// Stays Cancelar unless a button calls Terminar, so closing the window by other means
        /// reads as a cancellation.
        /// </summary>
        internal DecisionRespaldo Decision { get; private set; }

        internal FrmDecisionRespaldo(string detalle, bool resultadoIncierto, string servidor = null)
            : this(detalle, resultadoIncierto, servidor, false) { }

        /// <summary>
        /// An uncertain result always maps to SinConfirmar, whatever remoto says; this constructor
        /// never produces ErrorGrave.
        /// </summary>
        internal FrmDecisionRespaldo(string detalle, bool resultadoIncierto, string servidor, bool remoto)
            : this(detalle, resultadoIncierto ? Caso.SinConfirmar : (remoto ? Caso.FalloEnCaja : Caso.FalloEnServidor), servidor) { }

        internal FrmDecisionRespaldo(BackupResult resultado)
            : this(resultado.Message, CasoDe(resultado), resultado.Servidor) { }

        /// <summary>
        /// Uncertainty is checked before a grave error, so a result with both flags is shown as
        /// SinConfirmar. Among plain failures, EnEsteEquipo chooses the local-server case and
        /// anything else the remote one.
        /// </summary>
        private static Caso CasoDe(BackupResult resultado)
        {
            if (resultado.ResultadoIncierto) return Caso.SinConfirmar;
            if (resultado.ErrorGrave) return Caso.ErrorGrave;
            return resultado.EnEsteEquipo ? Caso.FalloEnServidor : Caso.FalloEnCaja;
        }

        private enum Caso { FalloEnServidor, FalloEnCaja, ErrorGrave, SinConfirmar }
        private FrmDecisionRespaldo(string detalle, Caso caso, string servidor)
        {
            // Matches PolicaRespaldoMigracion.PermiteOmitir: only the two plain-failure cases let
            // the user skip the copy.
            bool permiteOmitir = caso == Caso.FalloEnServidor || caso == Caso.FalloEnCaja;
            Text = "No se pudo crear la copia de seguridad";
            ClientSize = new Size(710, 487);
            Font = new Font("Segoe UI", 10f);
            AutoScaleMode = AutoScaleMode.Dpi;
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog; MaximizeBox = false; MinimizeBox = false;
            Decision = DecisionRespaldo.Cancelar;
            // The server name is shown in parentheses only when it is non-blank.
            string dbServer = string.IsNullOrWhiteSpace(servidor) ? "" : " (" + servidor.Trim() + ")";
            string instruccion;
            if (caso == Caso.SinConfirmar) instruccion = "No se pudo confirmar si la copia terminó: puede seguir en curso en el servidor" + dbServer
                + ". Espere un momento y elija Volver a comprobar. Si se repite, cancele y llame a soporte: en este caso no se ofrece continuar sin copia.";
            else if (caso == Caso.ErrorGrave) instruccion = "Se perdió la conexión con el servidor, o este reportó un error grave, mientras se hacía la copia. Puede volver a comprobar. Si se repite, cancele y llame a soporte: en este caso no se ofrece continuar sin copia.";
            else if (caso == Caso.FalloEnCaja) instruccion = "La base de datos está en otro computador" + dbServer + ". Desde aquí Bradavel no puede revisar sus discos ni usar una USB: para eso, cancele y abra Bradavel en ese computador. Volver a comprobar solo reintenta la carpeta de copias del servidor.\nSi continúa sin una copia nueva y la actualización falla, podría perder información o no poder recuperar el estado anterior de sus datos.";
            else instruccion = "Conecte una USB o un disco externo a este computador" + dbServer + " y elija Volver a comprobar.\nSi continúa sin una copia nueva y la actualización falla, podría perder información o no poder recuperar el estado anterior de sus datos.";
            Label titulo = new Label
            {
                Text = "La actualización todavía no ha comenzado",
                AutoSize = false,
                Location = new Point(22, 20),
                Size = new Size(666, 28),
                Font = new Font(Font, FontStyle.Bold)
            };
            Label mensaje = new Label
            {
                Text = instruccion,
                Location = new Point(22, 57),
                Size = new Size(666, 114)
            };
            TextBox detalleBox = new TextBox
            {
                Text = (detalle ?? "").Replace("\r\n", "\n").Replace("\n", "\r\n"),
                ReadOnly = true,
                Multiline = true,
                ScrollBars = ScrollBars.Vertical,
                Location = new Point(22, 177),
                Size = new Size(666, 160),
                TabStop = false
            };
            // Disabled in the SinConfirmar and ErrorGrave cases, so the risk can't even be
            // acknowledged there.
            Aceptacion = new CheckBox
            {
                Text = "Entiendo el riesgo y acepto actualizar sin crear una copia de seguridad.",
                Location = new Point(22, 350),
                Size = new Size(666, 48),
                Checked = false,
                Enabled = permiteOmitir
            };
            Button reintentar = new Button { Text = "Volver a comprobar", Location = new Point(22, 425), Size = new Size(175, 40) };
            Button cancelar = new Button { Text = "Cancelar actualización", Location = new Point(207, 425), Size = new Size(205, 40) };
            Continuar = new Button { Text = "Continuar sin copia", Location = new Point(422, 425), Size = new Size(266, 40), Enabled = false };
            // Continuar becomes enabled only while the box is checked and skipping is allowed.
            Aceptacion.CheckedChanged += (s, e) => Continuar.Enabled = Aceptacion.Checked && permiteOmitir;
            reintentar.Click += (s, e) => Terminar(DecisionRespaldo.Reintentar);
            cancelar.Click += (s, e) => Terminar(DecisionRespaldo.Cancelar);
            // The click handler checks both conditions again before recording ContinuarSinCopia,
            // in case Continuar is enabled from outside through the exposed field.
            Continuar.Click += (s, e) => { if (Aceptacion.Checked && permiteOmitir) Terminar(DecisionRespaldo.ContinuarSinCopia); };
            // Both Escape and Enter map to cancel, so no keyboard default can skip the copy.
            CancelButton = cancelar; AcceptButton = cancelar;
            Controls.AddRange(new Control[] { titulo, mensaje, detalleBox, Aceptacion, reintentar, cancelar, Continuar });
            Shown += (s, e) => cancelar.Focus();
        }
        /// <summary>
        /// Decision is set before Close so the caller reads the choice after the dialog returns.
        /// </summary>
        private void Terminar(DecisionRespaldo decision) { Decision = decision; Close(); }
    }
}
