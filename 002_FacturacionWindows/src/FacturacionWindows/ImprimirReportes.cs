/*
 * Lets the user pick a print format and prints a sales invoice or credit note through hidden
 * ReportViewer controls, opening the print dialog once a render completes. For a saved sale
 * (MostrarVentaGuardada) it can first confirm fiscal acceptance in the database. In that mode any
 * failure aborts the modal dialog and is rethrown to the caller once ShowDialog returns. Otherwise
 * it takes the report kind and record id from VariablesGlobales. The flags esperandoImpresion and
 * renderSolicitado link Imprimir to the RenderingComplete handler. In saved-sale mode they block a
 * second selection while a print is pending, and only a render started by Imprimir opens the print
 * dialog.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Microsoft.Reporting.WinForms;

using System.Drawing;
using FacturacionWindows.Utilidades;

namespace FacturacionWindows
{
    public class ImprimirReportes : FormBase
    {
        /// <summary>
        /// When set, the form runs in saved-sale mode. This changes the invoice id, how errors are
        /// reported and which render completions are acted on.
        /// </summary>
        private int? idVentaGuardada;
        /// <summary>
        /// When true, the first format is preselected and printed automatically when the form is
        /// shown. The dialog then closes with OK after the print dialog.
        /// </summary>
        private bool formatoUnico;
        /// <summary>
        /// True only when reprinting and the global MensajeCopiaFactura is true. Passed to the
        /// invoice query as the copy flag for saved sales.
        /// </summary>
        private bool marcarComoCopia;
        /// <summary>
        /// Set while a saved-sale print is in progress so that further double clicks or key presses
        /// are ignored. Cleared when rendering completes or fails.
        /// </summary>
        private bool esperandoImpresion;
        /// <summary>
        /// Set just before RefreshReport in saved-sale mode. The RenderingComplete and ReportError
        /// handlers act only while it is true, so renders not started from Imprimir are ignored.
        /// </summary>
        private bool renderSolicitado;
        /// <summary>
        /// Filled by InformarFalloImpresion in saved-sale mode. MostrarVentaGuardada wraps and
        /// rethrows it after the modal dialog closes.
        /// </summary>
        private Exception errorVentaGuardada;
        /// <summary>
        /// When true, ImprimirSeleccion queries acceptance and refuses to print until
        /// VentaGuardadaAceptada returns true.
        /// </summary>
        private bool comprobarAceptacionFiscal;
        private Label label1;
        private Button btnCancelar;
        public ListBox lstReportes;
        public ListBox lstReportesNombreReal;
        private ReportViewer rpvFacturaVenta;
        private DataSetFacturaVenta dataSetFacturaVenta;
        private FacturacionWindows.DataSetFacturaVentaTableAdapters.ConsultarCIApartadosTableAdapter consultarCIApartadosTableAdapter;
        private FacturacionWindows.DataSetFacturaVentaTableAdapters.ConsultarFacturasVentaReporteTableAdapter consultarFacturasVentaReporteTableAdapter;
        private FacturacionWindows.DataSetFacturaVentaTableAdapters.ConsultarReportesDatosBasicosTableAdapter consultarReportesDatosBasicosTableAdapter;
        public ListBox lstReportesImpresora;
        private DataSetNotasCredito dataSetNotasCredito;
        private FacturacionWindows.DataSetNotasCreditoTableAdapters.ConsultarNotaCreditoReporteTableAdapter consultarNotaCreditoReporteTableAdapter;
        private FacturacionWindows.DataSetNotasCreditoTableAdapters.ConsultarReportesDatosBasicosTableAdapter consultarReportesDatosBasicosNotasCreditoTableAdapter;
        private ReportViewer rpvNotasCredito;
        private ReportViewer rpvCotizacion;
        private DataSetCotizacion dataSetCotizacion;
        private FacturacionWindows.DataSetCotizacionTableAdapters.ConsultarFacturasVentaReporteTableAdapter consultarFacturasVentaReporteCotizacionTableAdapter;
        private FacturacionWindows.DataSetCotizacionTableAdapters.ConsultarReportesDatosBasicosTableAdapter consultarReportesDatosBasicosCotizacionTableAdapter;
        private Func<bool> _contextoVentaVigente;
        /// <summary>
        /// Optional check. When set and it returns false, ComprobarContextoVenta throws
        /// OperationCanceledException; when null, no check is made.
        /// </summary>
        internal Func<bool> ContextoVentaVigente
        { get { return _contextoVentaVigente; } set { _contextoVentaVigente = value; } }
        /// <summary>
        /// Company id for the acceptance query. When null, VentaGuardadaAceptada falls back to
        /// IdEmpresaPerfil and then IdEmpresa.
        /// </summary>
        internal int? EmpresaVentaGuardada { get; set; }
        /// <summary>
        /// When true, the title warns that the copy is pending submission, the ELECTRONICA format
        /// is refused, and the report and its data go through the copy-pending helpers.
        /// </summary>
        internal bool CopiaPendienteSinEnvio { get; set; }
        /// <summary>
        /// Works on a copy, so the caller's table is unchanged. It drops rows whose Nombre, trimmed
        /// and compared case-insensitively, is ELECTRONICA. Walking from the last row down keeps
        /// indexes valid after each RemoveAt. Example: rows "A", " electronica ", "B" leave "A",
        /// "B".
        /// </summary>
        internal static DataTable FormatosLocalesPendientes(DataTable originales)
        {
            DataTable tabla = originales.Copy();
            for (int index = tabla.Rows.Count - 1; index >= 0; index--)
                if (string.Equals(Convert.ToString(tabla.Rows[index]["Nombre"]).Trim(), "ELECTRONICA", StringComparison.OrdinalIgnoreCase)) tabla.Rows.RemoveAt(index);
            return tabla;
        }
        private void ComprobarContextoVenta()
        {
            // Called before and after steps that may run while the session changes. A thrown
            // OperationCanceledException lands in InformarFalloImpresion or escapes to the caller
            // of MostrarVentaGuardada.
            if (ContextoVentaVigente != null && !ContextoVentaVigente())
                throw new OperationCanceledException("La sesión cambió; no se imprimirá este documento en otro negocio.");
        }

        /// <summary>
        /// Saved-sale entry point. It stores the id and flags, hooks ReportError and shows the form
        /// modally. It throws only after ShowDialog returns, so callers see a failed print as an
        /// exception rather than a dialog result.
        /// </summary>
        internal void MostrarVentaGuardada(IWin32Window propietario, int id, bool unico,
            bool reimpresion, bool comprobarAceptacion = false)
        {
            ComprobarContextoVenta();
            idVentaGuardada = id;
            comprobarAceptacionFiscal = comprobarAceptacion;
            formatoUnico = unico;
            // The comparison with true also covers a null global. Example: reprint true and
            // MensajeCopiaFactura null gives false.
            marcarComoCopia = reimpresion && VariablesGlobales.MensajeCopiaFactura == true;
            // Requires lstReportes to already hold items, since setting index 0 on an empty
            // ListBox throws. Without a selection, the automatic ImprimirSeleccion would return
            // and do nothing.
            if (formatoUnico) lstReportes.SelectedIndex = 0;
            rpvFacturaVenta.ReportError += delegate(object sender, ReportErrorEventArgs args)
            {
                // Outside a requested render the error is left unhandled here, so the viewer's own
                // handling applies.
                if (!renderSolicitado) return;
                args.Handled = true;
                InformarFalloImpresion(args.Exception);
            };
            ShowDialog(propietario);
            if (errorVentaGuardada != null) throw new InvalidOperationException(
                "No se completó la impresión del documento guardado.", errorVentaGuardada);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // BeginInvoke queues the print after Shown processing, so the form is visible and has
            // a handle when the report renders and the print dialog opens.
            if (formatoUnico) BeginInvoke(new Action(ImprimirSeleccion));
        }

        private System.ComponentModel.IContainer components = null;

        public ImprimirReportes()
        {
            InitializeComponent();
            MostrarMenu = false;
            MostrarBotonCerrar = true;
            ItemMenuActivo = MenuItemActivo.Ninguno;
        }

        private void ImprimirReporte_Load(object sender, EventArgs e)
        {
            try
            {
                // Mostrar version en la barra de titulo
                this.Text = Utilidadess.AgregaVersionTextoBarraTitulo(this.Text);
                // Prefixed after the version is added, so the pending-copy warning comes first in
                // the title.
                if (CopiaPendienteSinEnvio)
                    this.Text = "Copia local · Pendiente de envío a la DIAN · " + this.Text;
            }
            catch (Exception ex) { MessageBox.Show("Error: " + ex.Message); }
        }

        private void ImprimirReporte_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Escape)
                    Utilidadess.CerrarFormulario(this);
            }
            catch (Exception ex) { MessageBox.Show("Error: " + ex.Message); }
        }

        private void btnCancelar_Click(object sender, EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnCancelar"))
            {
                try
                {
                    Dispose();
                    Close();
                }
                catch (Exception ex) { MessageBox.Show("Error: " + ex.Message); }
            }
        }

        private void lstReportes_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Any key press, not only Enter, prints the current selection.
            ImprimirSeleccion();
        }

        private void lstReportes_DoubleClick(object sender, EventArgs e)
        {
            ImprimirSeleccion();
        }

        private void ImprimirSeleccion()
        {

            // The outer catch logs and rethrows anything escaping the inner handler. The inner
            // catch sends ordinary failures to InformarFalloImpresion.
            using (FacturacionWindows.Utilidades.Diagnostico.Iniciar(
                FacturacionWindows.Utilidades.Seccion.ImprimirDocumento,
                idVentaGuardada ?? 0, VariablesGlobales.IdEmpresa ?? 0))
            try
            {
                // Ignores calls on a disposed form, while a saved-sale print is pending, or with
                // nothing selected.
                if (IsDisposed || Disposing || esperandoImpresion || lstReportes.SelectedIndex < 0)
                    return;
                try
                {
                    ComprobarContextoVenta();
                    // The format's real name comes from the hidden list at the same index as the
                    // visible selection.
                    if (CopiaPendienteSinEnvio && string.Equals(
                        Convert.ToString(lstReportesNombreReal.Items[lstReportes.SelectedIndex]).Trim(),
                        "ELECTRONICA", StringComparison.OrdinalIgnoreCase))
                        throw new InvalidOperationException("La copia pendiente sólo permite formatos locales.");
                    // esperandoImpresion stays false here, so the user can choose the format again
                    // once validation is confirmed.
                    if (comprobarAceptacionFiscal && !VentaGuardadaAceptada())
                    {
                        Diagnostico.Registrar(FacturacionWindows.Utilidades.EventoFiscal.ImpresionPendiente);
                        FacturacionWindows.Formularios.FrmMensaje.Mostrar(this,
                            FacturacionWindows.Formularios.MensajeConfig.Crear()
                                .ConTitulo("Venta guardada · Validación pendiente")
                                .ConMensaje("La venta está guardada y su validación todavía no está confirmada en Bradavel.\n\nEspere un momento y vuelva a elegir el formato para imprimir este mismo documento. No necesita guardar otra venta.")
                                .ConTipo(FacturacionWindows.Formularios.TipoMensaje.Informacion));
                        return;
                    }
                        FacturacionWindows.Utilidades.Diagnostico.Registrar(FacturacionWindows.Utilidades.EventoFiscal.ImpresionSolicitada);
                        // Only saved-sale mode blocks repeat selections; Imprimir clears the flag
                        // itself on the electronic path, where nothing is rendered.
                        esperandoImpresion = idVentaGuardada.HasValue; Imprimir();
                }
                catch (Exception ex) { InformarFalloImpresion(ex); }
            }
            catch (Exception ex) { FacturacionWindows.Utilidades.Diagnostico.Error(ex, FacturacionWindows.Utilidades.EventoFiscal.Error); throw; }
        }

        private bool VentaGuardadaAceptada()
        {
            ComprobarContextoVenta();
            // Example: EmpresaVentaGuardada null and IdEmpresaPerfil 4 gives company 4 even if
            // IdEmpresa differs.
            int? empresa = EmpresaVentaGuardada ?? VariablesGlobales.IdEmpresaPerfil ?? VariablesGlobales.IdEmpresa;
            if (!idVentaGuardada.HasValue || !empresa.HasValue)
                throw new InvalidOperationException("No se pudo identificar la venta que se va a imprimir.");
            bool aceptada = ConsultarAceptacionParaImpresion(Datos.Conexion.ConnectionStringActivo,
                idVentaGuardada.Value, empresa.Value);
            // Checked again because the query can take up to its eight-second timeout.
            ComprobarContextoVenta();
            return aceptada;
        }

        /// <summary>
        /// True only when a matching row exists with status_code "00", is_valid true, a non-blank
        /// uuid and Anulado false. A missing row or any NULL column gives false. The short-circuit
        /// keeps each IsDBNull check ahead of its Get call. Example: "00", valid, uuid "", not
        /// annulled gives false.
        /// </summary>
        internal static bool ConsultarAceptacionParaImpresion(string cadena, int id, int empresa)
        {
            using (System.Data.SqlClient.SqlConnection conexion = new System.Data.SqlClient.SqlConnection(cadena))
            using (System.Data.SqlClient.SqlCommand comando = new System.Data.SqlClient.SqlCommand(@"SELECT status_code,is_valid,uuid,Anulado
                FROM dbo.FacturasVenta WHERE Id=@Id AND IdEmpresa=@Empresa", conexion))
            {
                comando.CommandTimeout = 8;
                comando.Parameters.Add("@Id", System.Data.SqlDbType.Int).Value = id;
                comando.Parameters.Add("@Empresa", System.Data.SqlDbType.Int).Value = empresa;
                conexion.Open();
                using (System.Data.SqlClient.SqlDataReader f = comando.ExecuteReader(System.Data.CommandBehavior.SingleRow))
                    return f.Read() && !f.IsDBNull(0) && f.GetString(0) == "00" &&
                        !f.IsDBNull(1) && f.GetBoolean(1) && !f.IsDBNull(2) && !string.IsNullOrWhiteSpace(f.GetString(2)) &&
                        !f.IsDBNull(3) && !f.GetBoolean(3);
            }
        }

        /// <summary>
        /// Resets both flags so a new attempt is accepted. In saved-sale mode, setting DialogResult
        /// to Abort closes the modal dialog and MostrarVentaGuardada then throws. Otherwise the
        /// error is shown and the form stays open.
        /// </summary>
        private void InformarFalloImpresion(Exception error)
        {
            FacturacionWindows.Utilidades.Diagnostico.Error(error, FacturacionWindows.Utilidades.EventoFiscal.ImpresionSolicitada, idVentaGuardada);
            esperandoImpresion = false;
            renderSolicitado = false;
            if (idVentaGuardada.HasValue)
            {
                errorVentaGuardada = error;
                DialogResult = DialogResult.Abort;
            }
            else
            {
                MessageBox.Show(this, "Error: " + error.Message);
            }
        }

        private void rpvFacturaVenta_RenderingComplete(object sender, RenderingCompleteEventArgs e)
        {
            using (FacturacionWindows.Utilidades.Diagnostico.Iniciar(
                FacturacionWindows.Utilidades.Seccion.ImprimirDocumento,
                idVentaGuardada ?? 0, VariablesGlobales.IdEmpresa ?? 0))
            {
            // In saved-sale mode, completions without a pending request are ignored. Clearing the
            // flag before the print dialog keeps a later re-render from reopening it.
            if (IsDisposed || Disposing || (idVentaGuardada.HasValue && !renderSolicitado)) return;
            renderSolicitado = false;
            try
            {
                if (e.Exception != null) { InformarFalloImpresion(e.Exception); return; }
                ComprobarContextoVenta();
                FacturacionWindows.Utilidades.Diagnostico.Registrar(FacturacionWindows.Utilidades.EventoFiscal.ImpresionSolicitada);
                // Runs only after a successful render. The events logged before and after bracket
                // the time the print dialog is open.
                Utilidadess.AbrirCuadroImpresion(rpvFacturaVenta);
                FacturacionWindows.Utilidades.Diagnostico.Registrar(FacturacionWindows.Utilidades.EventoFiscal.CuadroImpresionCerrado);
                esperandoImpresion = false;
                if (formatoUnico) DialogResult = DialogResult.OK;
            }
            catch (Exception ex) { InformarFalloImpresion(ex); }

            }

        }

        /// <summary>
        /// No request gating here: every completed quotation render opens the print dialog, and
        /// errors only show a message.
        /// </summary>
        private void rpvCotizacion_RenderingComplete(object sender, RenderingCompleteEventArgs e)
        {
            try
            {
                Utilidadess.AbrirCuadroImpresion(rpvCotizacion);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error:" + ex.Message);
            }
        }

        /// <summary>
        /// Like the quotation handler, it opens the print dialog on every completed render. The
        /// credit note branch of Imprimir triggers it.
        /// </summary>
        private void rpvNotasCredito_RenderingComplete(object sender, RenderingCompleteEventArgs e)
        {
            try
            {
                Utilidadess.AbrirCuadroImpresion(rpvNotasCredito);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error:" + ex.Message);
            }
        }

        /// <summary>
        /// Resets all three viewers, discarding earlier report definitions and data sources. It
        /// then prints an invoice (saved sale or global FacturasVenta), a credit note
        /// (NotasCredito) or nothing (Cotizaciones).
        /// </summary>
        private void Imprimir()
        {
            ComprobarContextoVenta();
            Boolean? blnMensajeCopiaFactura = false;

            rpvFacturaVenta.Reset();
            rpvCotizacion.Reset();
            rpvNotasCredito.Reset();

            if (idVentaGuardada.HasValue || VariablesGlobales.ReporteAImprimir == "FacturasVenta")
            {
                // A saved sale's id wins over the global filter id.
                int? idFactura = idVentaGuardada ?? VariablesGlobales.IdFiltroReporte;
                // The electronic format bypasses the viewer. A PDF is opened only for the SOENAC
                // provider, and other providers do nothing.
                if (!formatoUnico && lstReportesNombreReal.Items[lstReportes.SelectedIndex].ToString() == "ELECTRONICA")
                {
                    if (VariablesGlobales.ProveedorFE == Enumeradores.ProveedorFE.SOENAC.ToString())
                    {
                        // idFactura.Value throws when neither id source is set;
                        // InformarFalloImpresion then receives the error.
                        Utilidadess.AbrirPdfElectronicaSoenac(idFactura.Value, idVentaGuardada.HasValue);
                    }
                    esperandoImpresion = false;
                    if (formatoUnico) DialogResult = DialogResult.OK;
                }
                else
                {
                    rpvFacturaVenta.Reset();
                    // Saved sale uses marcarComoCopia; Ori "ifventa" gives false; "bfventa" uses
                    // the global flag's Value, which throws if it is null. Any other Ori keeps
                    // false.
                    if (idVentaGuardada.HasValue) blnMensajeCopiaFactura = marcarComoCopia;
                    else if (VariablesGlobales.Ori == "ifventa")
                        blnMensajeCopiaFactura = false;
                    else if (VariablesGlobales.Ori == "bfventa")
                        blnMensajeCopiaFactura = VariablesGlobales.MensajeCopiaFactura.Value;
                // Report definition and data are chosen by the same hidden-list entry, so
                // lstReportes and lstReportesNombreReal must stay aligned.
                if (CopiaPendienteSinEnvio)
                    ReportViewerHelper.CargarCopiaPendiente(rpvFacturaVenta, lstReportesNombreReal.Items[lstReportes.SelectedIndex].ToString());
                else
                    ReportViewerHelper.CargarReporte(rpvFacturaVenta, lstReportesNombreReal.Items[lstReportes.SelectedIndex].ToString());
                    // All three adapters point at ConnectionStringWindows before any query runs.
                    consultarReportesDatosBasicosTableAdapter.Connection.ConnectionString = VariablesGlobales.ConnectionStringWindows;
                    consultarFacturasVentaReporteTableAdapter.Connection.ConnectionString = VariablesGlobales.ConnectionStringWindows;
                    consultarCIApartadosTableAdapter.Connection.ConnectionString = VariablesGlobales.ConnectionStringWindows;

                    // Each query runs inside ReintentoInterbloqueo.Ejecutar under a label naming
                    // it.
                    ReintentoInterbloqueo.Ejecutar("consultarReportesDatosBasicosTableAdapter.Fill",
                        delegate
                        {
                            consultarReportesDatosBasicosTableAdapter.Fill(
                                dataSetFacturaVenta.ConsultarReportesDatosBasicos, VariablesGlobales.IdUsuario);
                        });
                    // Each Name must match a dataset name declared in the loaded RDLC for the
                    // report to bind this table.
                    ReportDataSource rdsReportesDatosBasicos = new ReportDataSource();
                    rdsReportesDatosBasicos.Name = "dataSetConsultarReportesDatosBasicos";
                    rdsReportesDatosBasicos.Value = dataSetFacturaVenta.ConsultarReportesDatosBasicos;
                    rpvFacturaVenta.LocalReport.DataSources.Add(rdsReportesDatosBasicos);

                    System.Data.DataTable datosFactura = null;
                    ReintentoInterbloqueo.Ejecutar("consultarFacturasVentaReporteTableAdapter.LeerParaImpresion",
                        delegate
                        {
                            datosFactura = consultarFacturasVentaReporteTableAdapter.LeerParaImpresion(
                                dataSetFacturaVenta.ConsultarFacturasVentaReporte, idFactura, blnMensajeCopiaFactura);
                        });
                    rdsReportesDatosBasicos = new ReportDataSource();
                    rdsReportesDatosBasicos.Name = "dataSetConsultarFacturasVentaReporte";
                    // In copy-pending mode the invoice rows pass through DatosCopiaPendiente
                    // before binding.
                    rdsReportesDatosBasicos.Value = CopiaPendienteSinEnvio
                        ? ReportViewerHelper.DatosCopiaPendiente(datosFactura) : datosFactura;
                    rpvFacturaVenta.LocalReport.DataSources.Add(rdsReportesDatosBasicos);

                    ReintentoInterbloqueo.Ejecutar("consultarCIApartadosTableAdapter.Fill",
                        delegate
                        {
                            consultarCIApartadosTableAdapter.Fill(
                                dataSetFacturaVenta.ConsultarCIApartados, idFactura);
                        });
                    rdsReportesDatosBasicos = new ReportDataSource();
                    rdsReportesDatosBasicos.Name = "dataSetConsultarCIApartados";
                    rdsReportesDatosBasicos.Value = dataSetFacturaVenta.ConsultarCIApartados;
                    rpvFacturaVenta.LocalReport.DataSources.Add(rdsReportesDatosBasicos);

                    // RefreshReport starts rendering; the print dialog opens later in
                    // rpvFacturaVenta_RenderingComplete, which checks this flag.
                    renderSolicitado = idVentaGuardada.HasValue;
                    rpvFacturaVenta.RefreshReport();
                }
            }
            else
            {
                // Uses only IdFiltroReporte and never sets the saved-sale flags, so its handler
                // prints unconditionally.
                if (VariablesGlobales.ReporteAImprimir == "NotasCredito")
                {
                    rpvNotasCredito.Reset();
                    ReportViewerHelper.CargarReporte(rpvNotasCredito, lstReportesNombreReal.Items[lstReportes.SelectedIndex].ToString());
                    consultarNotaCreditoReporteTableAdapter.Connection.ConnectionString = VariablesGlobales.ConnectionStringWindows;
                    consultarReportesDatosBasicosNotasCreditoTableAdapter.Connection.ConnectionString = VariablesGlobales.ConnectionStringWindows;

                    ReintentoInterbloqueo.Ejecutar("consultarReportesDatosBasicosNotasCreditoTableAdapter.Fill",
                        delegate
                        {
                            try
                            {
                                consultarReportesDatosBasicosNotasCreditoTableAdapter.Fill(
                                    dataSetNotasCredito.ConsultarReportesDatosBasicos, VariablesGlobales.IdUsuario);
                            }
                            catch (Exception error)
                            {
                                // A deadlock is rethrown to Ejecutar. Any other error makes one
                                // direct repeat of the fill, and a second failure propagates.
                                if (ReintentoInterbloqueo.EsInterbloqueo(error)) throw;
                                consultarReportesDatosBasicosNotasCreditoTableAdapter.Fill(
                                    dataSetNotasCredito.ConsultarReportesDatosBasicos, VariablesGlobales.IdUsuario);
                            }
                        });
                    ReportDataSource rdsReportesDatosBasicos = new ReportDataSource();
                    rdsReportesDatosBasicos.Name = "dataSetConsultarReportesDatosBasicos";
                    rdsReportesDatosBasicos.Value = dataSetNotasCredito.ConsultarReportesDatosBasicos;
                    rpvNotasCredito.LocalReport.DataSources.Add(rdsReportesDatosBasicos);


                    ReintentoInterbloqueo.Ejecutar("consultarNotaCreditoReporteTableAdapter.Fill",
                        delegate
                        {
                            try
                            {
                                consultarNotaCreditoReporteTableAdapter.Fill(
                                    dataSetNotasCredito.ConsultarNotaCreditoReporte, VariablesGlobales.IdFiltroReporte);
                            }
                            catch (Exception error)
                            {
                                // Same pattern as the header fill: deadlocks go to Ejecutar, and
                                // other errors get one direct repeat.
                                if (ReintentoInterbloqueo.EsInterbloqueo(error)) throw;
                                consultarNotaCreditoReporteTableAdapter.Fill(
                                    dataSetNotasCredito.ConsultarNotaCreditoReporte, VariablesGlobales.IdFiltroReporte);
                            }
                        });
                    rdsReportesDatosBasicos = new ReportDataSource();
                    rdsReportesDatosBasicos.Name = "dataSetConsultarNotaCreditoReporte";
                    rdsReportesDatosBasicos.Value = dataSetNotasCredito.ConsultarNotaCreditoReporte;
                    rpvNotasCredito.LocalReport.DataSources.Add(rdsReportesDatosBasicos);

                    rpvNotasCredito.RefreshReport();
                }
                else if (VariablesGlobales.ReporteAImprimir == "Cotizaciones")
                {
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The components container is never assigned here, so only base disposal runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The viewers are hidden, disabled and tiny, so they serve only to render
        /// for printing. Their design-time data sources with null values are discarded by Reset in
        /// Imprimir.
        /// </summary>
        private void InitializeComponent()
        {
            ReportDataSource reportDataSource1 = new ReportDataSource();
            ReportDataSource reportDataSource2 = new ReportDataSource();
            ReportDataSource reportDataSource3 = new ReportDataSource();
            ReportDataSource reportDataSource4 = new ReportDataSource();
            this.lstReportes = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btnCancelar = new System.Windows.Forms.Button();
            this.lstReportesNombreReal = new System.Windows.Forms.ListBox();
            this.rpvFacturaVenta = new Microsoft.Reporting.WinForms.ReportViewer();
            this.dataSetFacturaVenta = new FacturacionWindows.DataSetFacturaVenta();
            this.consultarCIApartadosTableAdapter = new FacturacionWindows.DataSetFacturaVentaTableAdapters.ConsultarCIApartadosTableAdapter();
            this.consultarFacturasVentaReporteTableAdapter = new FacturacionWindows.DataSetFacturaVentaTableAdapters.ConsultarFacturasVentaReporteTableAdapter();
            this.consultarReportesDatosBasicosTableAdapter = new FacturacionWindows.DataSetFacturaVentaTableAdapters.ConsultarReportesDatosBasicosTableAdapter();
            this.lstReportesImpresora = new System.Windows.Forms.ListBox();
            this.dataSetNotasCredito = new FacturacionWindows.DataSetNotasCredito();
            this.consultarNotaCreditoReporteTableAdapter = new FacturacionWindows.DataSetNotasCreditoTableAdapters.ConsultarNotaCreditoReporteTableAdapter();
            this.consultarReportesDatosBasicosNotasCreditoTableAdapter = new FacturacionWindows.DataSetNotasCreditoTableAdapters.ConsultarReportesDatosBasicosTableAdapter();
            this.rpvNotasCredito = new Microsoft.Reporting.WinForms.ReportViewer();
            this.rpvCotizacion = new Microsoft.Reporting.WinForms.ReportViewer();
            this.dataSetCotizacion = new FacturacionWindows.DataSetCotizacion();
            this.consultarFacturasVentaReporteCotizacionTableAdapter = new FacturacionWindows.DataSetCotizacionTableAdapters.ConsultarFacturasVentaReporteTableAdapter();
            this.consultarReportesDatosBasicosCotizacionTableAdapter = new FacturacionWindows.DataSetCotizacionTableAdapters.ConsultarReportesDatosBasicosTableAdapter();
            ((System.ComponentModel.ISupportInitialize)(this.dataSetFacturaVenta)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataSetNotasCredito)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataSetCotizacion)).BeginInit();
            this.SuspendLayout();
            // 
            // lstReportes
            // 
            this.lstReportes.FormattingEnabled = true;
            this.lstReportes.Location = new System.Drawing.Point(22, 46);
            this.lstReportes.Name = "lstReportes";
            this.lstReportes.Size = new System.Drawing.Size(294, 95);
            this.lstReportes.TabIndex = 0;
            this.lstReportes.DoubleClick += new System.EventHandler(this.lstReportes_DoubleClick);
            this.lstReportes.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.lstReportes_KeyPress);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.Blue;
            this.label1.Location = new System.Drawing.Point(17, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(230, 25);
            this.label1.TabIndex = 40;
            this.label1.Text = "IMPRIMIR REPORTES";
            // 
            // btnCancelar
            // 
            this.btnCancelar.Location = new System.Drawing.Point(322, 46);
            this.btnCancelar.Name = "btnCancelar";
            this.btnCancelar.Size = new System.Drawing.Size(110, 96);
            this.btnCancelar.TabIndex = 41;
            this.btnCancelar.Text = "CANCELAR";
            this.btnCancelar.UseVisualStyleBackColor = true;
            this.btnCancelar.Click += new System.EventHandler(this.btnCancelar_Click);
            // 
            // lstReportesNombreReal
            // 
            this.lstReportesNombreReal.FormattingEnabled = true;
            this.lstReportesNombreReal.Location = new System.Drawing.Point(253, 2);
            this.lstReportesNombreReal.Name = "lstReportesNombreReal";
            this.lstReportesNombreReal.Size = new System.Drawing.Size(63, 43);
            this.lstReportesNombreReal.TabIndex = 42;
            this.lstReportesNombreReal.Visible = false;
            // 
            // rpvFacturaVenta
            // 
            this.rpvFacturaVenta.DocumentMapWidth = 8;
            this.rpvFacturaVenta.Enabled = false;
            reportDataSource1.Name = "dataSetConsultarFacturaVenta";
            reportDataSource1.Value = null;
            this.rpvFacturaVenta.LocalReport.DataSources.Add(reportDataSource1);
            this.rpvFacturaVenta.LocalReport.ReportEmbeddedResource = "FacturacionWindows.Reportes.FacturaVentaIxveNo.rdlc";
            this.rpvFacturaVenta.Location = new System.Drawing.Point(-2, 29);
            this.rpvFacturaVenta.Name = "rpvFacturaVenta";
            this.rpvFacturaVenta.Size = new System.Drawing.Size(13, 26);
            this.rpvFacturaVenta.TabIndex = 80;
            this.rpvFacturaVenta.Visible = false;
            this.rpvFacturaVenta.RenderingComplete += new Microsoft.Reporting.WinForms.RenderingCompleteEventHandler(this.rpvFacturaVenta_RenderingComplete);
            // 
            // dataSetFacturaVenta
            // 
            this.dataSetFacturaVenta.DataSetName = "DataSetFacturaVenta";
            this.dataSetFacturaVenta.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            // 
            // consultarCIApartadosTableAdapter
            // 
            this.consultarCIApartadosTableAdapter.ClearBeforeFill = true;
            // 
            // consultarFacturasVentaReporteTableAdapter
            // 
            this.consultarFacturasVentaReporteTableAdapter.ClearBeforeFill = true;
            // 
            // consultarReportesDatosBasicosTableAdapter
            // 
            this.consultarReportesDatosBasicosTableAdapter.ClearBeforeFill = true;
            // 
            // lstReportesImpresora
            // 
            this.lstReportesImpresora.Name = "lstReportesImpresora";
            this.lstReportesImpresora.Size = new System.Drawing.Size(63, 43);
            this.lstReportesImpresora.TabIndex = 82;
            this.lstReportesImpresora.Visible = false;
            // 
            // dataSetNotasCredito
            // 
            this.dataSetNotasCredito.DataSetName = "DataSetNotasCredito";
            this.dataSetNotasCredito.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            // 
            // consultarNotaCreditoReporteTableAdapter
            // 
            this.consultarNotaCreditoReporteTableAdapter.ClearBeforeFill = true;
            // 
            // consultarReportesDatosBasicosNotasCreditoTableAdapter
            // 
            this.consultarReportesDatosBasicosNotasCreditoTableAdapter.ClearBeforeFill = true;
            // 
            // rpvNotasCredito
            // 
            this.rpvNotasCredito.DocumentMapWidth = 11;
            this.rpvNotasCredito.Enabled = false;
            reportDataSource2.Name = "DataSet1";
            reportDataSource2.Value = null;
            this.rpvNotasCredito.LocalReport.DataSources.Add(reportDataSource2);
            this.rpvNotasCredito.LocalReport.ReportEmbeddedResource = "FacturacionWindows.Reportes.NotasCreditoTirilla.rdlc";
            this.rpvNotasCredito.Location = new System.Drawing.Point(-3, 80);
            this.rpvNotasCredito.Name = "rpvNotasCredito";
            this.rpvNotasCredito.Size = new System.Drawing.Size(14, 24);
            this.rpvNotasCredito.TabIndex = 86;
            this.rpvNotasCredito.Visible = false;
            this.rpvNotasCredito.RenderingComplete += new Microsoft.Reporting.WinForms.RenderingCompleteEventHandler(this.rpvNotasCredito_RenderingComplete);
            // 
            // rpvCotizacion
            // 
            this.rpvCotizacion.DocumentMapWidth = 8;
            this.rpvCotizacion.Enabled = false;
            reportDataSource3.Name = "dataSetConsultarFacturaVenta";
            reportDataSource3.Value = null;
            reportDataSource4.Name = "dataSetConsultarReportesDatosBasicos";
            reportDataSource4.Value = null;
            this.rpvCotizacion.LocalReport.DataSources.Add(reportDataSource3);
            this.rpvCotizacion.LocalReport.DataSources.Add(reportDataSource4);
            this.rpvCotizacion.LocalReport.ReportEmbeddedResource = "FacturacionWindows.Reportes.FacturaVentaIxveNo.rdlc";
            this.rpvCotizacion.Location = new System.Drawing.Point(-2, 105);
            this.rpvCotizacion.Name = "rpvCotizacion";
            this.rpvCotizacion.Size = new System.Drawing.Size(13, 26);
            this.rpvCotizacion.TabIndex = 87;
            this.rpvCotizacion.Visible = false;
            this.rpvCotizacion.RenderingComplete += new Microsoft.Reporting.WinForms.RenderingCompleteEventHandler(this.rpvCotizacion_RenderingComplete);
            // 
            // dataSetCotizacion
            // 
            this.dataSetCotizacion.DataSetName = "DataSetCotizacion";
            this.dataSetCotizacion.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            // 
            // consultarFacturasVentaReporteCotizacionTableAdapter
            // 
            this.consultarFacturasVentaReporteCotizacionTableAdapter.ClearBeforeFill = true;
            // 
            // consultarReportesDatosBasicosCotizacionTableAdapter
            // 
            this.consultarReportesDatosBasicosCotizacionTableAdapter.ClearBeforeFill = true;
            // 
            // ImprimirReportes
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(452, 158);
            this.Controls.Add(this.rpvCotizacion);
            this.Controls.Add(this.rpvNotasCredito);
            this.Controls.Add(this.lstReportesImpresora);
            this.Controls.Add(this.rpvFacturaVenta);
            this.Controls.Add(this.lstReportesNombreReal);
            this.Controls.Add(this.btnCancelar);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lstReportes);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(468, 197);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(468, 197);
            this.Name = "ImprimirReportes";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Imprimir Reporte";
            this.Load += new System.EventHandler(this.ImprimirReporte_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ImprimirReporte_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.dataSetFacturaVenta)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataSetNotasCredito)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataSetCotizacion)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
