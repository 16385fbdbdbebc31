// Stand-in for Microsoft.Reporting.WinForms.ReportViewer (not served): a control that renders its
// LocalReport plainly (the same text lines as the PDF) when RefreshReport is called, raises
// RenderingComplete / ReportError, and prints those lines from PrintDialog.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Threading;
using System.Windows.Forms;

namespace Microsoft.Reporting.WinForms
{
    /// <summary>
    /// Shows the report's text lines in a read-only monospaced TextBox. DocumentMapWidth and every
    /// Show… setting are only stored, since there is no toolbar, parameter prompt area or document
    /// map, unlike Microsoft's ReportViewer.
    /// </summary>
    public sealed class RenderingCompleteEventArgs : EventArgs
    {
        internal RenderingCompleteEventArgs(Exception exception) { Exception = exception; }

        public Exception Exception { get; private set; }
    }

    public delegate void RenderingCompleteEventHandler(object sender, RenderingCompleteEventArgs e);

    public sealed class ReportErrorEventArgs : EventArgs
    {
        internal ReportErrorEventArgs(Exception exception) { Exception = exception; }

        public Exception Exception { get; private set; }

        public bool Handled { get; set; }
    }

    public delegate void ReportErrorEventHandler(object sender, ReportErrorEventArgs e);

    public class ReportViewer : UserControl
    {
        private readonly TextBox vista = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 8f) };
        private LocalReport informe = new LocalReport();
        private List<string> lineas = new List<string>();

        public ReportViewer() { Controls.Add(vista); }

        public event RenderingCompleteEventHandler RenderingComplete;

        public event ReportErrorEventHandler ReportError;

        public LocalReport LocalReport { get { return informe; } }

        public int DocumentMapWidth { get; set; }
        public bool ShowBackButton { get; set; } = true;
        public bool ShowContextMenu { get; set; } = true;
        public bool ShowCredentialPrompts { get; set; } = true;
        public bool ShowDocumentMapButton { get; set; } = true;
        public bool ShowFindControls { get; set; } = true;
        public bool ShowPageNavigationControls { get; set; } = true;
        public bool ShowParameterPrompts { get; set; } = true;
        public bool ShowProgress { get; set; } = true;
        public bool ShowPromptAreaButton { get; set; } = true;
        public bool ShowRefreshButton { get; set; } = true;
        public bool ShowStopButton { get; set; } = true;
        public bool ShowZoomControl { get; set; } = true;

        /// <summary>Deja el visor como nuevo: otro LocalReport, sin definición, datos ni parámetros.</summary>
        public void Reset()
        {
            informe.Limpiar();
            informe = new LocalReport();
            lineas = new List<string>();
            vista.Text = "";
        }

        /// <summary>Renderiza el informe después de volver (como el visor real) y avisa con RenderingComplete.</summary>
        public void RefreshReport()
        {
            SynchronizationContext contexto = SynchronizationContext.Current;
            if (contexto != null) contexto.Post(_ => Renderizar(), null);
            else Renderizar();
        }

        private void Renderizar()
        {
            if (IsDisposed) return;
            Exception fallo = null;
            try
            {
                lineas = informe.Lineas();
                vista.Text = string.Join(Environment.NewLine, lineas);
            }
            catch (Exception ex)
            {
                fallo = ex;
                lineas = new List<string>();
                ReportErrorEventArgs error = new ReportErrorEventArgs(ex);
                ReportError?.Invoke(this, error);
                vista.Text = error.Handled ? "" : ex.Message;
            }
            RenderingComplete?.Invoke(this, new RenderingCompleteEventArgs(fallo));
        }

        /// <summary>Abre el cuadro de impresión e imprime las líneas renderizadas.</summary>
        public DialogResult PrintDialog()
        {
            // Prints the rendered text lines one after another in a monospaced font, moving to a
            // new page when the margin is reached, instead of the paginated report layout that
            // Microsoft's viewer prints.
            using (PrintDocument documento = new PrintDocument())
            using (PrintDialog cuadro = new PrintDialog { Document = documento, UseEXDialog = true })
            {
                DialogResult resultado = cuadro.ShowDialog(this);
                if (resultado != DialogResult.OK) return resultado;
                int siguiente = 0;
                documento.PrintPage += (s, e) =>
                {
                    using (Font fuente = new Font(FontFamily.GenericMonospace, 8f))
                    {
                        float y = e.MarginBounds.Top, alto = fuente.GetHeight(e.Graphics);
                        while (siguiente < lineas.Count && y + alto <= e.MarginBounds.Bottom)
                        {
                            e.Graphics.DrawString(lineas[siguiente++], fuente, Brushes.Black, e.MarginBounds.Left, y);
                            y += alto;
                        }
                    }
                    e.HasMorePages = siguiente < lineas.Count;
                };
                documento.Print();
                return resultado;
            }
        }
    }
}
