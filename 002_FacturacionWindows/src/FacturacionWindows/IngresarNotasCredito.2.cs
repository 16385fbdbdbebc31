/*
 * Helpers and event handlers for the credit-note entry form, covering refund confirmation,
 * printing, submission to DIAN, the final summary, window reset, a live refund preview, and the
 * product, employee and invoice row buttons. EnviarNotaCreditoADian fills an advertencias list and
 * two out texts. Those values line up with the parameters of MostrarMensajeFinal, and
 * ImprimirNotaCredito returns a warning string that can join the same list. The field
 * _estadoFactura feeds both MostrarEstadoFactura and CalcularReembolsoPrevisto. Search dialogs get
 * their context through static VariablesGlobales fields, which are set before ShowDialog and
 * cleared after it returns.
 */
using System;
using System.Windows.Forms;
using FacturacionWindows.Services.Uso;

namespace FacturacionWindows
{
    public partial class IngresarNotasCredito : FormBase
    {
        /// <summary>
        /// Returns the combo's value as an id only when SelectedValue is non-null, parses as an int
        /// and is above zero. For example, "7" gives 7, while "-1", "0", text that is not a number,
        /// or a null SelectedValue all give null. The null check comes first, so ToString is never
        /// called on null.
        /// </summary>
        private static int? SeleccionCombo(ComboBox combo)
        {
            return combo.SelectedValue != null && int.TryParse(combo.SelectedValue.ToString(), out int id) && id > 0 ? id : (int?)null;
        }

        /// <summary>
        /// A null or empty detalleTecnico shows the plain error dialog. Any other detail shows the
        /// same title and message with the technical section already expanded.
        /// </summary>
        private void MostrarBloqueo(string mensaje, string detalleTecnico)
        {
            if (string.IsNullOrEmpty(detalleTecnico))
            {
                Formularios.FrmMensaje.Error(this, mensaje, null, "Error - Bradavel");
            }
            else
                Formularios.FrmMensaje.Mostrar(this, Formularios.MensajeConfig.Crear().ConTitulo("Error - Bradavel")
                    .ConMensaje(mensaje).ComoError().ConDetalleTecnico(detalleTecnico).MostrandoDetalleTecnico());
        }

        /// <summary>
        /// Builds the refund confirmation text from the calculation and returns true only when the
        /// dialog result is Si. Any other result counts as declining, and so does closing the
        /// dialog.
        /// </summary>
        private bool ConfirmarReembolso(Models.CalculoNotaCreditoManual calculo)
        {
            // Amounts go through Pesos, so they appear as whole pesos with es-CO grouping, e.g.
            // 150000 shows as "150.000".
            string mensaje = "Se generará un Comprobante de Egreso por $" + Pesos(calculo.Excedente)
                + " como reembolso al cliente (cuenta Caja, concepto Devoluciones por Nota Crédito)."
                + "\n\nLa factura tenía abonado $" + Pesos(calculo.SumaAbonos)
                + (calculo.SumaReembolsosPrevios > 0 ? ", ya devuelto $" + Pesos(calculo.SumaReembolsosPrevios)
                    + ", en poder del cliente $" + Pesos(calculo.PlataRecibida) : "")
                + " y saldo pendiente $" + Pesos(calculo.SaldoPendiente) + ".";
            // The retention paragraph appears only for a positive retention total. It states that
            // the refund is net of retention and shows NotaCreditoNeta.
            if (calculo.TotalRetenciones > 0)
            {
                mensaje += "\n\nLa nota crédito lleva retenciones por $" + Pesos(calculo.TotalRetenciones)
                    + " (ReteIVA $" + Pesos(calculo.ReteIva) + ", ReteICA $" + Pesos(calculo.ReteIca) + ", ReteRenta $"
                    + Pesos(calculo.ReteRenta) + "). El reembolso es neto de retención: nota crédito neta $"
                    + Pesos(calculo.NotaCreditoNeta) + ".";
            }
            // Warns that for concept lines, retention was prorated over the whole invoice total
            // rather than taken per line.
            if (calculo.HayLineasPorConcepto)
                mensaje += "\n\nHay líneas por concepto: su retención se prorrateó por el total de la factura.";
            // The question is appended last, so it is always the final paragraph, after any
            // optional retention or concept notes.
            mensaje += "\n\n¿Desea guardar la Nota Crédito y generar el Comprobante de Egreso?";
            // The full calculation trace (DetalleCalculo, one entry per line) is attached as
            // expanded technical detail, so the user can check the numbers before saying yes.
            var resultado = Formularios.FrmMensaje.Mostrar(this, Formularios.MensajeConfig.Crear().ConTitulo("Confirmar reembolso - Bradavel")
                .ConMensaje(mensaje).ComoPregunta().ConBotones(Formularios.BotonesMensaje.SiNo).ConBotonPorDefecto(2)
                .ConDetalleTecnico(string.Join(Environment.NewLine, calculo.DetalleCalculo)).MostrandoDetalleTecnico());
            return resultado == Formularios.ResultadoMensaje.Si;
        }

        // Impresión siguiendo el patrón clásico del módulo (ReportViewerHelper + dataset), igual que al imprimir
        // una Factura de Venta. Devuelve null si imprimió, mensaje de aviso si la Nota Crédito quedó guardada, pero no impresa.
        private string ImprimirNotaCredito(Models.NotaCreditoManualResult resultado)
        {
            try
            {
                // Looks up the report definitions configured for the NotasCredito type. The row
                // count decides the path: none, exactly one, or several.
                Logica.Reportes reportes = new Logica.Reportes
                {
                    Tipo = "NotasCredito"
                };
                reportes.ConsultarReportes();
                // With no configured report, nothing is printed and the returned warning lets the
                // caller report that the note was saved but not printed.
                if (reportes.DT.Rows.Count == 0)
                    return "No se imprimió: no tiene configurado ningún reporte para la Nota Crédito.";
                // For printing, both Electronica and POS resolutions count as electronic. This
                // flag is only passed to the multi-report chooser.
                bool electronica = resultado.TipoResolucion == Convert.ToInt32(Enumeradores.TiposResolucion.Electronica)
                    || resultado.TipoResolucion == Convert.ToInt32(Enumeradores.TiposResolucion.POS);
                // A single report is rendered directly in the embedded viewer. Several reports
                // open the ImprimirReportes dialog so one can be chosen.
                if (reportes.DT.Rows.Count == 1)
                {
                    // AlcanceFacturador equal to 1 selects the local connection string, and any
                    // other value selects the remote one. Both table adapters below are pointed at
                    // the chosen string before filling.
                    string cadenaReporte = VariablesGlobales.AlcanceFacturador == 1
                        ? VariablesGlobales.ConnectionStringWindows : VariablesGlobales.ConnectionStringWindowsRemoto;
                    // Reset clears the previous LocalReport and its data sources. Without it, the
                    // two Add calls below would stack onto sources from an earlier print.
                    rpvNotasCredito.Reset();
                    Utilidades.ReportViewerHelper.CargarReporte(rpvNotasCredito, reportes.DT.Rows[0]["Nombre"].ToString());
                    consultarNotaCreditoReporteTableAdapter.Connection.ConnectionString = cadenaReporte;
                    consultarReportesDatosBasicosNotasCreditoTableAdapter.Connection.ConnectionString = cadenaReporte;
                    // A failed fill is attempted once more. If the second attempt also throws, the
                    // exception reaches the outer catch and becomes a warning string.
                    try
                    {
                        consultarReportesDatosBasicosNotasCreditoTableAdapter.Fill(dataSetNotasCredito.ConsultarReportesDatosBasicos,
                            VariablesGlobales.IdUsuario);
                    }
                    catch (Exception)
                    {
                        consultarReportesDatosBasicosNotasCreditoTableAdapter.Fill(dataSetNotasCredito.ConsultarReportesDatosBasicos,
                            VariablesGlobales.IdUsuario);
                    }
                    // The Name of each ReportDataSource must match the dataset name declared in
                    // the report definition, or the viewer cannot bind the data.
                    Microsoft.Reporting.WinForms.ReportDataSource StickyNotasCreditoBasicos = new Microsoft.Reporting.WinForms.ReportDataSource
                    {
                        Name = "dataSetConsultarReportesDatosBasicos",
                        Value = dataSetNotasCredito.ConsultarReportesDatosBasicos
                    };
                    rpvNotasCredito.LocalReport.DataSources.Add(StickyNotasCreditoBasicos);
                    try
                    {
                        // The detail dataset is filtered by the saved note's id, so it must be
                        // filled after the note exists in the database.
                        consultarNotaCreditoReporteTableAdapter.Fill(dataSetNotasCredito.ConsultarNotaCreditoReporte,
                            resultado.IdNotaCredito);
                    }
                    catch (Exception)
                    {
                        consultarNotaCreditoReporteTableAdapter.Fill(dataSetNotasCredito.ConsultarNotaCreditoReporte,
                            resultado.IdNotaCredito);
                    }
                    // The same variable is reused for the second data source. Both objects stay in
                    // DataSources because each was added before reassignment.
                    StickyNotasCreditoBasicos = new Microsoft.Reporting.WinForms.ReportDataSource
                    {
                        Name = "dataSetConsultarNotaCreditoReporte",
                        Value = dataSetNotasCredito.ConsultarNotaCreditoReporte
                    };
                    rpvNotasCredito.LocalReport.DataSources.Add(StickyNotasCreditoBasicos);
                    rpvNotasCredito.RefreshReport();
                }
                else
                {
                    // The chooser form reads ReporteAImprimir and IdFiltroReporte while it is
                    // open. Both are set before ShowDialog and set back to null after it returns,
                    // so later reports do not inherit them.
                    VariablesGlobales.ReporteAImprimir = "NotasCredito";
                    ImprimirReportes notasCredito = new ImprimirReportes();
                    VariablesGlobales.IdFiltroReporte = resultado.IdNotaCredito;
                    Utilidadess.ConfigurarFormularioImpresion(notasCredito, reportes.DT, electronica);
                    notasCredito.ShowDialog();
                    VariablesGlobales.ReporteAImprimir = null;
                    VariablesGlobales.IdFiltroReporte = null;
                }
                // A null result means printing went through one of the two paths.
                return null;
            }
            catch (Exception ex)
            {
                // Any failure while printing is logged with the note number and returned as a
                // warning. The saved note is not affected by a print failure.
                Utilidades.LogBradavel.Escribir("ERROR", "IngresarNotasCredito.ImprimirNotaCredito (NC " + resultado.Numero + "): " + ex);
                return "La Nota Crédito quedó guardada pero no se pudo imprimir: " + ex.Message;
            }
        }

        // false = la DIAN RECHAZÓ la Nota Crédito. Las fallas de envío que no son rechazo devuelven true
        // con una advertencia.
        private bool EnviarNotaCreditoADian(int intIdFactura, Models.NotaCreditoManualResult resultado,
            System.Collections.Generic.List<string> advertencias, out string textoDian, out string detalleTecnicoDian)
        {
            // Both out values start as null, so every return path, including the early ones,
            // leaves them defined for MostrarMensajeFinal.
            textoDian = null;
            detalleTecnicoDian = null;
            bool electronica = resultado.TipoResolucion == Convert.ToInt32(Enumeradores.TiposResolucion.Electronica);
            bool pos = resultado.TipoResolucion == Convert.ToInt32(Enumeradores.TiposResolucion.POS);
            // Resolutions that are neither electronic nor POS have nothing to submit. They return
            // true with no DIAN text and no warning.
            if (!electronica && !pos)
                return true;
            // Factura con estado de DIAN distinto de 00: se advierte y no se envía.
            if (resultado.StatusCodeFactura != "00")
            {
                // Only a text is produced here, with no warning added, so the final message stays
                // in the success style unless other warnings exist.
                textoDian = Utilidades.TextosConfirmacionNumero.F9NotaCreditoSoloEnBradavel(resultado.NumeroFactura, resultado.Numero);
                return true;
            }
            try
            {
                // Electronic and POS notes use different send methods and different correction
                // concepts: DevolucionParcial versus DevolucionParcialPOSE. Both methods report
                // back the raw DIAN response through respuestaDian.
                ResultadoEnvioNotaCredito resultadoEnvio = electronica
                    ? Utilidadess.EnviarNotaCreditoElectronicaSoenacConEstado(intIdFactura, resultado.IdNotaCredito,
                        Convert.ToInt32(Enumeradores.Correction_Concepts_NotasCredito.DevolucionParcial), false,
                        out string respuestaDian)
                    : Utilidadess.EnviarNotaCreditoPOSElectronicoSoenacConEstado(intIdFactura, resultado.IdNotaCredito,
                        Convert.ToInt32(Enumeradores.Correction_Concepts_NotasCredito.DevolucionParcialPOSE), false,
                        out respuestaDian);
                // Rejection is the only result that returns false. The out texts stay null and no
                // warning is added.
                if (resultadoEnvio == ResultadoEnvioNotaCredito.Rechazada)
                    return false;
                // La DIAN aún no confirma la Nota Crédito: se advierte.
                if (resultadoEnvio == ResultadoEnvioNotaCredito.EnProceso)
                {
                    // An in-process note adds a warning, whose text depends on whether a
                    // disbursement voucher was created. It also adds the raw DIAN response as
                    // technical detail, and textoDian stays null.
                    advertencias.Add(Utilidades.TextosConfirmacionNumero.NotaCreditoEnProceso(resultado.Numero,
                        resultado.Reembolso.CeCreado));
                    detalleTecnicoDian = "Respuesta de la DIAN (En proceso):" + Environment.NewLine + respuestaDian;
                }
                else
                    textoDian = "Nota Crédito Electrónica enviada y aceptada por la DIAN.";
                return true;
            }
            catch (Exception ex)
            {
                // An exception during sending is not treated as a rejection. The note's recorded
                // DIAN state is checked to decide which warning to give.
                Utilidades.LogBradavel.Escribir("ERROR", "IngresarNotasCredito.EnviarNotaCreditoADian (NC " + resultado.Numero + "): " + ex);
                //Si la nota no está rechazada, se toma como aceptada por la DIAN aunque el proceso reportó error.
                bool notaAceptada = false;
                try
                {
                    // notaAceptada becomes true only if the state query succeeds and finds no
                    // rejected note. If the query itself throws, the value stays false, and the
                    // case is handled as an unconfirmed submission.
                    notaAceptada = !new Services.NotaCreditoService().ExisteNotaCreditoRechazada(resultado.IdNotaCredito);
                }
                catch (Exception exEstado)
                {
                    Utilidades.LogBradavel.Escribir("ERROR", "IngresarNotasCredito.EnviarNotaCreditoADian (NC " + resultado.Numero + "): no se pudo consultar el estado DIAN tras el fallo: " + exEstado);
                }
                if (notaAceptada)
                {
                    // When the note is not recorded as rejected, the exception is reported as a
                    // failure to email the customer, and the note is shown as accepted.
                    textoDian = "Nota Crédito Electrónica enviada y aceptada por la DIAN.";
                    advertencias.Add("No se pudo enviar al cliente el correo de la Nota Crédito: entréguele la nota impresa o envíesela por otro medio.");
                    detalleTecnicoDian = "Falla del correo al cliente:" + Environment.NewLine + ex;
                }
                else
                {
                    // An unconfirmed submission tells the user not to register a second note. The
                    // line about holding the refund is added only when a voucher was created.
                    advertencias.Add("La Nota Crédito No. " + resultado.Numero + " quedó guardada en Bradavel, pero no se pudo completar su envío a la DIAN."
                        + "\nNO registre otra nota crédito por esta devolución: comuníquese con soporte para que confirme con la DIAN cómo quedó."
                        + (resultado.Reembolso.CeCreado ? "\nNo entregue el reembolso al cliente hasta que soporte lo confirme." : "")
                        + "\nEnvíe una foto de este mensaje a soporte.");
                    detalleTecnicoDian = "Falla del envío a la DIAN:" + Environment.NewLine + ex;
                }
                // Every exception path returns true, so the caller treats the note as kept and
                // reports the outcome only through warnings and detail.
                return true;
            }
        }

        private void MostrarMensajeFinal(Models.NotaCreditoManualResult resultado, string textoDian,
            System.Collections.Generic.List<string> advertencias, string detalleTecnicoDian = null)
        {
            // The base sentence is always present. Refund, retention, DIAN and warning paragraphs
            // are appended after it, each separated by a blank line.
            string mensaje = "Nota Crédito No. " + resultado.Numero + " guardada correctamente sobre la Factura de Venta No. "
                + resultado.NumeroFactura + ".";
            // With a disbursement voucher, its number and amount are shown. Without one, the
            // message says the credit was applied to the invoice balance.
            if (resultado.Reembolso.CeCreado)
                mensaje += "\n\nSe generó el Comprobante de Egreso No. " + resultado.Reembolso.Numero
                    + " por $" + Pesos(resultado.Reembolso.Monto) + " como reembolso al cliente.";
            else
                mensaje += "\n\nSin reembolso: la Nota Crédito se aplicó al saldo de la factura.";
            if (resultado.Calculo.TotalRetenciones > 0)
            {
                mensaje += "\n\nRetenciones de la Nota Crédito: $" + Pesos(resultado.Calculo.TotalRetenciones)
                    + " (ReteIVA $" + Pesos(resultado.Calculo.ReteIva) + ", ReteICA $" + Pesos(resultado.Calculo.ReteIca)
                    + ", ReteRenta $" + Pesos(resultado.Calculo.ReteRenta) + "). Nota Crédito neta: $"
                    + Pesos(resultado.Calculo.NotaCreditoNeta) + ".";
            }
            // textoDian is null when there was nothing to send, when the note is in process, or
            // when it was rejected, so no DIAN paragraph is added in those cases.
            if (textoDian != null)
                mensaje += "\n\n" + textoDian;
            // Warnings are appended in the order they were added to the list.
            foreach (string advertencia in advertencias)
                mensaje += "\n\n" + advertencia;
            // An empty warning list gives the success title and style. One or more warnings switch
            // to the warning style, capped at 700 width, so longer texts wrap.
            var config = Formularios.MensajeConfig.Crear().ConTitulo(advertencias.Count == 0
                    ? "Nota Crédito guardada - Bradavel" : "Nota Crédito guardada con advertencias - Bradavel").ConMensaje(mensaje);
            if (advertencias.Count == 0)
                config.ComoExito();
            else
                config.ComoAdvertencia().ConAnchoMaximo(700);
            // The calculation trace is attached only when a refund was made or there are
            // retentions. The DIAN detail is attached only when it is non-blank.
            var seccionesDetalle = new System.Collections.Generic.List<string>();
            if (resultado.Reembolso.CeCreado || resultado.Calculo.TotalRetenciones > 0)
                seccionesDetalle.Add(string.Join(Environment.NewLine, resultado.Calculo.DetalleCalculo));
            if (!string.IsNullOrWhiteSpace(detalleTecnicoDian))
                seccionesDetalle.Add(detalleTecnicoDian);
            // Sections are separated by a blank line, and the technical panel appears, already
            // expanded, only if at least one section exists.
            if (seccionesDetalle.Count > 0)
                config.ConDetalleTecnico(string.Join(Environment.NewLine + Environment.NewLine, seccionesDetalle))
                    .MostrandoDetalleTecnico();
            Formularios.FrmMensaje.Mostrar(this, config);
        }

        private void LimpiarVentana()
        {
            // The form's Load handler is run again with a placeholder sender to reload its initial
            // state, and then the manual row fields are cleared.
            IngresarNotasCredito_Load(new object(), new EventArgs());
            TextBox[] conceptos = Conceptos;
            TextBox[] valores = Valores;
            TextBox[] cantidades = Cantidades;
            // Conceptos, Valores and Cantidades are indexed together, so the other two arrays need
            // at least as many boxes as Conceptos.
            for (int i = 0; i < conceptos.Length; i++)
            {
                cantidades[i].Text = "";
                conceptos[i].Text = "";
                valores[i].Text = "";
            }
            txtObservaciones.Text = "";
        }

        private void MostrarEstadoFactura()
        {
            // With no invoice state loaded, all five summary boxes are blanked, including the
            // refund preview.
            if (_estadoFactura == null)
            {
                txtAbonadoFactura.Text = "";
                txtDevueltoFactura.Text = "";
                txtSaldoPendienteFactura.Text = "";
                txtRetencionesFactura.Text = "";
                txtReembolsoPrevisto.Text = "";
                return;
            }
            txtAbonadoFactura.Text = Pesos(_estadoFactura.SumaAbonos);
            txtDevueltoFactura.Text = Pesos(_estadoFactura.SumaReembolsosPrevios);
            txtSaldoPendienteFactura.Text = Pesos(_estadoFactura.SaldoPendiente);
            // The retention box shows the sum of the three retentions. For example, 19000 + 4140 +
            // 25000 = 48140 shows as "48.140".
            txtRetencionesFactura.Text = Pesos(_estadoFactura.ReteIva + _estadoFactura.ReteIca + _estadoFactura.ReteRenta);
            // The preview is recalculated last, so it always reflects the state just displayed.
            CalcularReembolsoPrevisto();
        }

        // Reembolso = lo que le entregamos al cliente (neto de retenciones). Es solo una previsualización.
        private void CalcularReembolsoPrevisto()
        {
            // Without invoice state there is nothing to preview, so the box is blanked and the
            // service is not called.
            if (_estadoFactura == null)
            {
                txtReembolsoPrevisto.Text = "";
                return;
            }
            try
            {
                // The command is built from the current form inputs, and the service only computes
                // the result; nothing is saved here.
                var comando = ArmarComandoNotaCredito(true);
                var calculo = new Services.NotaCreditoService().PreverNotaCreditoManual(_estadoFactura, comando);
                // A blocked calculation shows a blank preview rather than an amount.
                txtReembolsoPrevisto.Text = calculo.Bloqueada ? "" : Pesos(calculo.Excedente);
            }
            catch (Exception ex)
            {
                // A failure to compute the preview only blanks the box and is logged as a notice,
                // so the user is not interrupted while editing.
                txtReembolsoPrevisto.Text = "";
                Utilidades.LogBradavel.Escribir("AVISO", "IngresarNotasCredito.CalcularReembolsoPrevisto: " + ex);
            }
        }

        private static string Pesos(decimal valor)
        {
            // N0 gives no decimal places, and es-CO uses "." as the group separator. For example,
            // 1234567.6 rounds to "1.234.568".
            return valor.ToString("N0", System.Globalization.CultureInfo.GetCultureInfo("es-CO"));
        }

        /// <summary>
        /// This handler and its siblings for rows 2 to 5 differ only in the Ori tag and in which
        /// quantity box gets focus afterwards.
        /// </summary>
        private void btnBuscarProducto1_Click(object sender, EventArgs e)
        {
            // UsageMonitor.Enter returns a disposable scope, and the using block closes it when
            // the click ends, whether or not an exception occurred.
            using (UsageMonitor.Enter(this, sender, "btnBuscarProducto1"))
            {
                try
                {
                    // "-1" in the invoice combo means no invoice has been chosen, so the product
                    // search is refused.
                    if (ddlFacturasVenta.SelectedValue.ToString() != "-1")
                    {
                        // The detail search dialog reads Ori, the invoice id and this form from
                        // the globals. "inc-p1" tells it to fill product row 1.
                        VariablesGlobales.Ori = "inc-p1";
                        // The direct cast requires SelectedValue to hold a boxed int.
                        VariablesGlobales.IdFacturaVentaNC = (int)ddlFacturasVenta.SelectedValue;
                        VariablesGlobales.FormIngresarNC = this;
                        BuscarDetalleFacturaVenta detalle = new BuscarDetalleFacturaVenta();
                        detalle.ShowDialog();
                        // After the dialog closes, focus moves to the row's quantity, and the
                        // globals are cleared so another opener does not see them.
                        txtCantidad1.Focus();
                        VariablesGlobales.Ori = null;
                        VariablesGlobales.IdFacturaVentaNC = null;
                    }
                    else
                    {
                        MessageBox.Show("Debe seleccionar una Factura de Venta antes de seleccionar el producto.");
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void btnBuscarProducto2_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, "btnBuscarProducto2"))
            {
                try
                {
                    if (ddlFacturasVenta.SelectedValue.ToString() != "-1")
                    {
                        // Same flow as row 1. The "inc-p2" tag makes the dialog fill row 2.
                        VariablesGlobales.Ori = "inc-p2";
                        VariablesGlobales.IdFacturaVentaNC = (int)ddlFacturasVenta.SelectedValue;
                        VariablesGlobales.FormIngresarNC = this;
                        BuscarDetalleFacturaVenta detalle = new BuscarDetalleFacturaVenta();
                        detalle.ShowDialog();
                        txtCantidad2.Focus();
                        VariablesGlobales.Ori = null;
                        VariablesGlobales.IdFacturaVentaNC = null;
                    }
                    else
                    {
                        MessageBox.Show("Debe seleccionar una Factura de Venta antes de seleccionar el producto.");
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void btnBuscarProducto3_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, "btnBuscarProducto3"))
            {
                try
                {
                    if (ddlFacturasVenta.SelectedValue.ToString() != "-1")
                    {
                        // Same flow as row 1. The "inc-p3" tag makes the dialog fill row 3.
                        VariablesGlobales.Ori = "inc-p3";
                        VariablesGlobales.IdFacturaVentaNC = (int)ddlFacturasVenta.SelectedValue;
                        VariablesGlobales.FormIngresarNC = this;
                        BuscarDetalleFacturaVenta detalle = new BuscarDetalleFacturaVenta();
                        detalle.ShowDialog();
                        txtCantidad3.Focus();
                        VariablesGlobales.Ori = null;
                        VariablesGlobales.IdFacturaVentaNC = null;
                    }
                    else
                    {
                        MessageBox.Show("Debe seleccionar una Factura de Venta antes de seleccionar el producto.");
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void btnBuscarProducto4_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, "btnBuscarProducto4"))
            {
                try
                {
                    if (ddlFacturasVenta.SelectedValue.ToString() != "-1")
                    {
                        // Same flow as row 1. The "inc-p4" tag makes the dialog fill row 4.
                        VariablesGlobales.Ori = "inc-p4";
                        VariablesGlobales.IdFacturaVentaNC = (int)ddlFacturasVenta.SelectedValue;
                        VariablesGlobales.FormIngresarNC = this;
                        BuscarDetalleFacturaVenta detalle = new BuscarDetalleFacturaVenta();
                        detalle.ShowDialog();
                        txtCantidad4.Focus();
                        VariablesGlobales.Ori = null;
                        VariablesGlobales.IdFacturaVentaNC = null;
                    }
                    else
                    {
                        MessageBox.Show("Debe seleccionar una Factura de Venta antes de seleccionar el producto.");
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void btnBuscarProducto5_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, "btnBuscarProducto5"))
            {
                try
                {
                    if (ddlFacturasVenta.SelectedValue.ToString() != "-1")
                    {
                        // Same flow as row 1. The "inc-p5" tag makes the dialog fill row 5.
                        VariablesGlobales.Ori = "inc-p5";
                        VariablesGlobales.IdFacturaVentaNC = (int)ddlFacturasVenta.SelectedValue;
                        VariablesGlobales.FormIngresarNC = this;
                        BuscarDetalleFacturaVenta detalle = new BuscarDetalleFacturaVenta();
                        detalle.ShowDialog();
                        txtCantidad5.Focus();
                        VariablesGlobales.Ori = null;
                        VariablesGlobales.IdFacturaVentaNC = null;
                    }
                    else
                    {
                        MessageBox.Show("Debe seleccionar una Factura de Venta antes de seleccionar el producto.");
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void btnBorrarProducto1_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, "btnBorrarProducto1"))
            {
                try
                {
                    // The row's product combo is reloaded with -1, and focus goes back to the
                    // row's search button so a new product can be chosen.
                    CargarComboProductos1(-1);
                    btnBuscarProducto1.Focus();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void btnBorrarProducto2_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, "btnBorrarProducto2"))
            {
                try
                {
                    // Same reset as row 1, applied to row 2.
                    CargarComboProductos2(-1);
                    btnBuscarProducto2.Focus();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void btnBorrarProducto3_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, "btnBorrarProducto3"))
            {
                try
                {
                    // Same reset as row 1, applied to row 3.
                    CargarComboProductos3(-1);
                    btnBuscarProducto3.Focus();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void btnBorrarProducto4_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, "btnBorrarProducto4"))
            {
                try
                {
                    // Same reset as row 1, applied to row 4.
                    CargarComboProductos4(-1);
                    btnBuscarProducto4.Focus();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void btnBorrarProducto5_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, "btnBorrarProducto5"))
            {
                try
                {
                    // Same reset as row 1, applied to row 5.
                    CargarComboProductos5(-1);
                    btnBuscarProducto5.Focus();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void btnBuscarEmpleadosElaboro_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, "btnBuscarEmpleadosElaboro"))
            {
                try
                {
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void btnBuscarEmpleadosReviso_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, "btnBuscarEmpleadosReviso"))
            {
                try
                {
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void btnBuscarEmpleadosAprobo_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, "btnBuscarEmpleadosAprobo"))
            {
                try
                {
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void btnBuscarEmpleadosContabilizo_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, "btnBuscarEmpleadosContabilizo"))
            {
                try
                {
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void btnBorrarEmpleadosReviso_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, "btnBorrarEmpleadosReviso"))
            {
                try
                {
                    // The reviewer combo is reloaded with -1.
                    CargarComboEmpleadosReviso(-1);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void btnBorrarEmpleadosAprobo_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, "btnBorrarEmpleadosAprobo"))
            {
                try
                {
                    // The approver combo is reloaded with -1.
                    CargarComboEmpleadosAprobo(-1);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void btnBorrarEmpleadosContabilizo_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, "btnBorrarEmpleadosContabilizo"))
            {
                try
                {
                    // The accountant combo is reloaded with -1.
                    CargarComboEmpleadosContabilizo(-1);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void btnBuscarFacturasVenta_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, "btnBuscarFacturasVenta"))
            {
                try
                {
                    // The invoice search dialog gets this form and the "inc" tag through the
                    // globals. Only Ori is cleared afterwards, and focus moves to the first
                    // product row.
                    VariablesGlobales.Ori = "inc";
                    VariablesGlobales.FormIngresarNC = this;
                    BuscarFacturasVenta buscarFacturasVenta = new BuscarFacturasVenta();
                    buscarFacturasVenta.ShowDialog();
                    btnBuscarProducto1.Focus();
                    VariablesGlobales.Ori = null;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void btnBorrarFacturasVenta_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, "btnBorrarFacturasVenta"))
            {
                try
                {
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Public so it can be called from outside the form. Every toggle clears the whole row,
        /// hidden fields included, so a detail id or value from a previous mode cannot carry over.
        /// </summary>
        public void chkMovProductos1_CheckedChanged(object sender, EventArgs e)
        {
            btnBuscarProducto1.Enabled = chkMovProductos1.Checked;
            btnBorrarProducto1.Enabled = chkMovProductos1.Checked;
            txtCantidad1.Enabled = chkMovProductos1.Checked;
            CargarComboProductos1(-1);
            txtCantidad1.Text = "";
            txtConcepto1.Text = "";
            txtValor1.Text = "";
            hidIdFacturasVentaDetalle1.Text = "";
            hidCantidad1.Text = "";
            hidValor1.Text = "";
            // Product mode locks the value, because it comes from the chosen invoice line, and
            // pre-fills "DEVOLUCIÓN". Free mode opens the value for typing and sends focus to the
            // concept.
            if (chkMovProductos1.Checked)
            {
                txtValor1.Enabled = false;
                txtValor1.Text = "";
                txtConcepto1.Text = "DEVOLUCIÓN";
                btnBuscarProducto1.Focus();
            }
            else
            {
                txtValor1.Enabled = true;
                txtConcepto1.Text = "";
                txtConcepto1.Focus();
            }
            // The total is recalculated after the row is cleared, so it drops this row's previous
            // amount.
            CalcularTotal();
        }

        /// <summary>
        /// Same behaviour as row 1, using row 2's controls and hidden fields.
        /// </summary>
        public void chkMovProductos2_CheckedChanged(object sender, EventArgs e)
        {
            btnBuscarProducto2.Enabled = chkMovProductos2.Checked;
            btnBorrarProducto2.Enabled = chkMovProductos2.Checked;
            txtCantidad2.Enabled = chkMovProductos2.Checked;
            CargarComboProductos2(-1);
            txtCantidad2.Text = "";
            txtConcepto2.Text = "";
            txtValor2.Text = "";
            hidIdFacturasVentaDetalle2.Text = "";
            hidCantidad2.Text = "";
            hidValor2.Text = "";
            if (chkMovProductos2.Checked)
            {
                txtValor2.Enabled = false;
                txtValor2.Text = "";
                txtConcepto2.Text = "DEVOLUCIÓN";
                btnBuscarProducto2.Focus();
            }
            else
            {
                txtValor2.Enabled = true;
                txtConcepto2.Text = "";
                txtConcepto2.Focus();
            }
            CalcularTotal();
        }
    }
}
