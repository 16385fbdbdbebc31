/*
 * Drives the sales-invoice search screen: keyboard shortcuts, a filtered search, and the actions
 * taken on the rows it returns. The search handler reads the filter controls into a
 * FiltrosBusquedaFacturasVenta and copies each chosen filter into the BFV fields of
 * VariablesGlobales. It then calls BuscarFacturasVentaService, binds the resulting DataTable to
 * grvFacturasVenta and totals the non-annulled rows into the summary labels. Printing, invoicing
 * an Apartado and modifying read the selected grid rows by column name and open other forms
 * modally. They pass data through VariablesGlobales fields set just before ShowDialog and reset
 * after it returns. The KeyDown handler maps most function keys onto the same button handlers,
 * calling them only when the matching button is visible and enabled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using FacturacionWindows.Utilidades;
using FacturacionWindows.Services;
using FacturacionWindows.Models;
using FacturacionWindows.Formularios;

namespace FacturacionWindows
{
    public partial class BuscarFacturasVenta : FormBase
    {
        /// <summary>
        /// Each shortcut reuses the button's click handler and passes the button as sender, so
        /// UsageMonitor records it under the same control. The Visible and Enabled checks make a
        /// key do nothing where the button itself could not be clicked.
        /// </summary>
        private void BuscarFacturasVenta_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                //ESC
                if (e.KeyCode == Keys.Escape && !mnuGeneral.Visible)
                {
                    // SuppressKeyPress stops the key from also raising KeyPress and reaching the
                    // focused control once the form has handled it.
                    e.SuppressKeyPress = true;
                    Utilidadess.CerrarFormulario(this);
                }
                else
                {
                    switch (e.KeyCode)
                    {
                        //F1
                        case Keys.F1:
                            if (btnBuscarCliente.Visible == true && btnBuscarCliente.Enabled == true)
                            {
                                e.SuppressKeyPress = true;
                                btnBuscarCliente_Click(btnBuscarCliente, EventArgs.Empty);
                            }
                            break;
                        //F2
                        case Keys.F2:
                            // F2 has no button to check and always moves focus to the number box.
                            e.SuppressKeyPress = true;
                            txtNumero.Focus();
                            break;
                        //F6
                        case Keys.F6:
                            if (btnEnviarADian.Visible == true && btnEnviarADian.Enabled == true)
                            {
                                e.SuppressKeyPress = true;
                                btnEnviarADian_Click(btnEnviarADian, EventArgs.Empty);
                            }
                            break;
                        //F7
                        case Keys.F7:
                            if (btnReenviarFE.Visible == true && btnReenviarFE.Enabled == true)
                            {
                                e.SuppressKeyPress = true;
                                btnReenviarFE_Click(btnReenviarFE, EventArgs.Empty);
                            }
                            break;
                        //F8
                        case Keys.F8:
                            if (btnReutilizar.Visible == true && btnReutilizar.Enabled == true)
                            {
                                e.SuppressKeyPress = true;
                                btnReutilizar_Click(btnReutilizar, EventArgs.Empty);
                            }
                            break;
                        //F9
                        case Keys.F9:
                            if (btnAnular.Visible == true && btnAnular.Enabled == true)
                            {
                                e.SuppressKeyPress = true;
                                btnAnular_Click(btnAnular, EventArgs.Empty);
                            }
                            break;
                        //F10
                        case Keys.F10:
                            // Unlike the other keys, F10 is suppressed before the button check, so
                            // it is consumed even when btnModificarFactura is hidden or disabled
                            // and no action runs.
                            e.SuppressKeyPress = true;
                            if (btnModificarFactura.Visible == true && btnModificarFactura.Enabled == true)
                            {
                                btnModificarFactura_Click(btnModificarFactura, EventArgs.Empty);
                            }
                            break;
                        //F11
                        case Keys.F11:
                            if (btnImprimirFactura.Visible == true && btnImprimirFactura.Enabled == true)
                            {
                                e.SuppressKeyPress = true;
                                btnImprimirFactura_Click(btnImprimirFactura, EventArgs.Empty);
                            }
                            break;
                        //F12
                        case Keys.F12:
                            if (btnBuscarFacturasVenta.Visible == true && btnBuscarFacturasVenta.Enabled == true)
                            {
                                e.SuppressKeyPress = true;
                                // F12 calls btnBuscar_Click but passes btnBuscarFacturasVenta as
                                // sender, the same name that handler reports to UsageMonitor.
                                btnBuscar_Click(btnBuscarFacturasVenta, EventArgs.Empty);
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors raised while dispatching a key are shown as a plain message box rather
                // than rethrown.
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Reads the filter controls, fills filtros and the BFV globals with the same values,
        /// queries the service, drops rows without balance for the ici origins, binds the table and
        /// totals it. The globals are cleared first, so afterwards they hold only this search's
        /// filters. An amount that does not parse throws and lands in the catch below, after some
        /// globals have already been set.
        /// </summary>
        private void btnBuscar_Click(object sender, EventArgs e)
        {
            // The monitor scope is disposed when the using block ends, including when an error is
            // caught inside it or when the early return after a failed query is taken.
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnBuscarFacturasVenta"))
            {
                try
                {
                    // Only three totals are zeroed here; the other four summary labels keep their
                    // previous text until a successful search overwrites all seven.
                    lblTotalFacturas.Text = "0";
                    lblTotalAbonos.Text = "0";
                    lblTotalSaldos.Text = "0";

                    //Limpiamos las variables globales
                    VariablesGlobales.BFVNumero = null;
                    VariablesGlobales.BFVFechaInicial = null;
                    VariablesGlobales.BFVFechaFinal = null;
                    VariablesGlobales.BFVIdCliente = null;
                    VariablesGlobales.BFVIdFormaPago = null;
                    VariablesGlobales.BFVIdEmpleadoElaboro = null;
                    VariablesGlobales.BFVSICResoluciones = null;
                    VariablesGlobales.BFVTotalInicial = null;
                    VariablesGlobales.BFVTotalFinal = null;
                    VariablesGlobales.BFVEstadoDian = null;

                    // Properties of filtros that are not assigned below stay at their defaults,
                    // which is how an unused filter is left out of the query.
                    FiltrosBusquedaFacturasVenta filtros = new FiltrosBusquedaFacturasVenta();

                    //Si se ingreso la Número hay que guardarla en las globales
                    if (txtNumero.Text.Trim().Length > 0)
                    {
                        // The number is matched exactly as typed; Trim is used only to test for
                        // emptiness, so surrounding spaces stay in the filter value.
                        filtros.NumeroExacto = txtNumero.Text;
                        VariablesGlobales.BFVNumero = txtNumero.Text;
                    }

                    // Checked is true only when the picker shows its check box and the user ticked
                    // it. Date drops the time part, so both ends of the range are whole days.
                    if (txtFechaInicial.Checked)
                    {
                        filtros.FechaInicial = txtFechaInicial.Value.Date;
                        VariablesGlobales.BFVFechaInicial = txtFechaInicial.Value.Date;
                    }

                    if (txtFechaFinal.Checked)
                    {
                        filtros.FechaFinal = txtFechaFinal.Value.Date;
                        VariablesGlobales.BFVFechaFinal = txtFechaFinal.Value.Date;
                    }

                    //Si se ingreso el Cliente hay que guardarla en las globales
                    if (ddlClientes.SelectedValue.ToString() != "-1")
                    {
                        // "-1" is the no-client entry of ddlClientes; any other value must convert
                        // to an int, or Convert throws.
                        filtros.IdCliente = Convert.ToInt32(ddlClientes.SelectedValue);
                        VariablesGlobales.BFVIdCliente = Convert.ToInt32(ddlClientes.SelectedValue);
                    }

                    // The "all" choice of payment form is the integer value of FormasPago.Todas
                    // rather than -1, and it is compared as text against the selected value.
                    if (ddlFormaPago.SelectedValue.ToString() != Convert.ToInt32(Enumeradores.FormasPago.Todas).ToString())
                    {
                        filtros.IdFormaPago = Convert.ToInt32(ddlFormaPago.SelectedValue);
                        VariablesGlobales.BFVIdFormaPago = Convert.ToInt32(ddlFormaPago.SelectedValue);
                    }

                    if (ddlEmpleadoElaboro.SelectedValue.ToString() != "-1")
                    {
                        filtros.IdEmpleadoElaboro = Convert.ToInt32(ddlEmpleadoElaboro.SelectedValue);
                        VariablesGlobales.BFVIdEmpleadoElaboro = Convert.ToInt32(ddlEmpleadoElaboro.SelectedValue);
                    }

                    // This is a three-way choice: -1 means no DIAN filter, 1 becomes true, and any
                    // other value becomes false.
                    if (Convert.ToInt32(ddlEstadoDian.SelectedValue) != -1)
                    {
                        filtros.EstadoDian = Convert.ToInt32(ddlEstadoDian.SelectedValue) == 1;
                        VariablesGlobales.BFVEstadoDian = filtros.EstadoDian;
                    }

                    //Si se ingreso el Valor Inicial hay que guardarla en las globales
                    if (txtTotalInicial.Text.Trim().Length > 0)
                    {
                        // Convert.ToDecimal parses with the current culture, so "1.500,50" and
                        // "1,500.50" read differently depending on regional settings. Text that
                        // does not parse throws and stops the search in the catch below.
                        filtros.TotalInicial = Convert.ToDecimal(txtTotalInicial.Text);
                        VariablesGlobales.BFVTotalInicial = Convert.ToDecimal(txtTotalInicial.Text);
                    }

                    //Si se ingreso el Valor Final hay que guardarla en las globales
                    if (txtTotalFinal.Text.Trim().Length > 0)
                    {
                        filtros.TotalFinal = Convert.ToDecimal(txtTotalFinal.Text);
                        VariablesGlobales.BFVTotalFinal = Convert.ToDecimal(txtTotalFinal.Text);
                    }

                    //Validamos las resoluciones que se seleccionaron, si no se selecciono ninguna se marcan todas
                    filtros.IdResoluciones = new List<int>();
                    // Each selected item is a DataRowView, and column 0 of its row is taken as the
                    // resolution id.
                    System.Windows.Forms.ListBox.SelectedObjectCollection seleccionadas = lsbResoluciones.SelectedItems;
                    if (seleccionadas.Count > 0)
                    {
                        //Se agregan las selecciondas
                        for (int f = 0; f < seleccionadas.Count; f++)
                        {
                            filtros.IdResoluciones.Add(Convert.ToInt32(((DataRowView)seleccionadas[f]).Row.ItemArray[0]));
                            // BFVSICResoluciones receives the same SelectedIndices collection on
                            // every pass, so only the final assignment matters.
                            VariablesGlobales.BFVSICResoluciones = lsbResoluciones.SelectedIndices;
                        }
                    }
                    else
                    {
                        //Se marcan todos los items
                        btnTodasResoluciones_Click(new object(), new EventArgs());

                        seleccionadas = lsbResoluciones.SelectedItems;
                        for (int f = 0; f < seleccionadas.Count; f++)
                        {
                            filtros.IdResoluciones.Add(Convert.ToInt32(((DataRowView)seleccionadas[f]).Row.ItemArray[0]));
                            VariablesGlobales.BFVSICResoluciones = lsbResoluciones.SelectedIndices;
                        }
                    }

                    // From the "inc" origin annulled invoices are excluded; from any other origin
                    // Anulado is left unset in filtros.
                    if (VariablesGlobales.Ori == "inc")
                    {
                        filtros.Anulado = false;
                    }

                    // A new service instance is created for each search. Its result carries
                    // Success, Message, Exception and Data, and Data is the table bound below.
                    BuscarFacturasVentaService buscarFacturasVentaService = new BuscarFacturasVentaService();
                    var listadoRes = buscarFacturasVentaService.ObtenerListadoFacturas(filtros);

                    // The technical detail is the exception text when there is one, otherwise the
                    // service message. Returning here keeps the previous grid contents while the
                    // globals already hold the new filters.
                    if (!listadoRes.Success)
                    {
                        FrmMensaje.Mostrar(
                            this,
                            MensajeConfig.Crear()
                                .ConTitulo("Buscar Facturas de Venta")
                                .ConMensaje("No se pudo consultar el listado de Facturas de Venta.")
                                .ComoError()
                                .ConDetalleTecnico(listadoRes.Exception != null ? listadoRes.Exception.ToString() : listadoRes.Message)
                                .MostrandoDetalleTecnico());

                        return;
                    }
                    DataTable data = listadoRes.Data;

                    //Para las pantallas del INC se muestran solo los que tienen saldo
                    if (VariablesGlobales.Ori == "ici-1" ||
                        VariablesGlobales.Ori == "ici-2" ||
                        VariablesGlobales.Ori == "ici-3" ||
                        VariablesGlobales.Ori == "ici-4" ||
                        VariablesGlobales.Ori == "ici-5")
                    {
                        //Quitamos los registros que no tienen saldo
                        for (int r = 0; r < data.Rows.Count; r++)
                        {
                            // After each removal the scan starts again from the first row: setting
                            // r to -1 makes the next increment land on 0, so no row is skipped
                            // after the others shift down. For balances 10, 0, 0, 7, index 1 is
                            // removed and the scan restarts. The next zero, now at index 1, is
                            // removed too, leaving 10 and 7. Zero and negative balances are both
                            // removed.
                            if (Convert.ToDecimal(data.Rows[r]["SaldoFactura"]) <= 0)
                            {
                                data.Rows.RemoveAt(r);
                                r = -1;
                            }
                        }
                    }

                    // The grid is bound to the table's DefaultView, so rows removed above are
                    // already absent from what it shows.
                    grvFacturasVenta.DataSource = data.DefaultView;
                    // This flag is set only on the success path; a failed query returns before
                    // reaching it.
                    VariablesGlobales.FacturasVenta = true;

                    decimal totalFacturas = 0;
                    decimal totalNotasDebito = 0;
                    decimal totalNotasCredito = 0;
                    decimal totalAbonos = 0;
                    decimal totalReembolsos = 0;
                    decimal totalSaldos = 0;
                    decimal totalNeto = 0;

                    //Mostramos la cantidad de resultados
                    lblRegistros.Text = grvFacturasVenta.Rows.Count.ToString();

                    // Annulled rows are shown but add nothing: for rows with TotalNeto 100 and 50
                    // where the second is annulled, lblTotalFacturas shows 100. Convert.ToBoolean
                    // and Convert.ToDecimal throw on DBNull, so these columns need a value in
                    // every row.
                    for (int r = 0; r < data.Rows.Count; r++)
                    {
                        if (Convert.ToBoolean(data.Rows[r]["Anulado"]) == false)
                        {
                            totalFacturas += Convert.ToDecimal(data.Rows[r]["TotalNeto"]);
                            totalNotasDebito += Convert.ToDecimal(data.Rows[r]["TotalND"]);
                            totalNotasCredito += Convert.ToDecimal(data.Rows[r]["TotalNC"]);
                            totalNeto += Convert.ToDecimal(data.Rows[r]["TotalFinal"]);
                            totalAbonos += Convert.ToDecimal(data.Rows[r]["AbonadoFactura"]);
                            totalReembolsos += Convert.ToDecimal(data.Rows[r]["ReembolsoFactura"]);
                            totalSaldos += Convert.ToDecimal(data.Rows[r]["SaldoFactura"]);
                        }
                    }
                    // "N" formats with group separators and the current culture's default number
                    // of decimal places.
                    lblTotalFacturas.Text = totalFacturas.ToString("N");
                    lblTotalNotasDebito.Text = totalNotasDebito.ToString("N");
                    lblTotalNotasCredito.Text = totalNotasCredito.ToString("N");
                    lblTotalNeto.Text = totalNeto.ToString("N");
                    lblTotalAbonos.Text = totalAbonos.ToString("N");
                    lblTotalReembolsos.Text = totalReembolsos.ToString("N");
                    lblTotalSaldos.Text = totalSaldos.ToString("N");

                    // Formatting runs after binding and totals, so it works on the grid as filled
                    // by this search.
                    FormatearGrilla();
                    grvFacturasVenta.Focus();
                }
                catch (Exception ex)
                {
                    FrmMensaje.Mostrar(
                        this,
                        MensajeConfig.Crear()
                            .ConTitulo("Buscar Facturas de Venta")
                            .ConMensaje("Ocurrió un error al buscar las Facturas de Venta.")
                            .ComoError()
                            .ConDetalleTecnico(ex.ToString())
                            .MostrandoDetalleTecnico());
                }
            }
        }

        /// <summary>
        /// Before BuscarClientes opens, this form is stored in FormBuscarFacturasVenta and Ori2 is
        /// set to "fventa", both left in VariablesGlobales for the dialog. After the dialog closes,
        /// focus moves to the search button and Ori2 is cleared only when Ori2 still holds
        /// "fventa". If the dialog changed or cleared Ori2, both steps are skipped.
        /// </summary>
        private void btnBuscarCliente_Click(object sender, EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnBuscarCliente"))
            {
                try
                {
                    VariablesGlobales.FormBuscarFacturasVenta = this;
                    VariablesGlobales.Ori2 = "fventa";
                    BuscarClientes form = new BuscarClientes();

                    //Mostramos el formulario
                    form.ShowDialog();

                    if (VariablesGlobales.Ori2 == "fventa")
                    {
                        btnBuscarFacturasVenta.Focus();
                        VariablesGlobales.Ori2 = null;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void btnBorrarCliente_Click(object sender, EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnBorrarCliente"))
            {
                try
                {
                    // Reloads the client list with -1, the value btnBuscar_Click reads as no
                    // client filter.
                    CargarComboClientes(-1);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Prints every selected row in turn, and TipoResolucion picks the path. Interna,
        /// Computador, Cotizacion and Borrador choose a report type, look up the configured reports
        /// without the electronic ones, and either show a single report in rpvFacturaVenta or offer
        /// several in ImprimirReportes. Electronica and POS always go through ImprimirReportes.
        /// </summary>
        private void btnImprimirFactura_Click(object sender, EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnImprimirFactura"))
            {
                try
                {
                    //Obtenemos las Facturas de Venta seleccionadas
                    if (grvFacturasVenta.SelectedRows.Count > 0)
                    {
                        // Each pass builds its own Reportes. When the single-report path runs for
                        // several rows, each pass resets rpvFacturaVenta, so the viewer is left
                        // showing the last row processed.
                        for (int r = 0; r < grvFacturasVenta.SelectedRows.Count; r++)
                        {
                            //Obtenemos la data del registro seleccionado (Id)
                            int intIdGenerado = Convert.ToInt32(grvFacturasVenta.SelectedRows[r].Cells["Id"].Value);

                            //Obtenemos el Tipo del Resolución
                            int intTipoResolucion = Convert.ToInt32(grvFacturasVenta.SelectedRows[r].Cells["TipoResolucion"].Value);

                            Logica.Reportes reportes = new Logica.Reportes();
                            if (intTipoResolucion == Convert.ToInt32(Enumeradores.TiposResolucion.Interna) ||
                                intTipoResolucion == Convert.ToInt32(Enumeradores.TiposResolucion.Computador) ||
                                intTipoResolucion == Convert.ToInt32(Enumeradores.TiposResolucion.Cotizacion) ||
                                intTipoResolucion == Convert.ToInt32(Enumeradores.TiposResolucion.Borrador))
                            {
                                // Cotizacion maps to "Cotizaciones". Interna maps to
                                // "SalidasAlmacen" for a ResponsableIva company and to
                                // "FacturasVenta" for a NoResponsableIva one. Computador and
                                // Borrador always map to "FacturasVenta".
                                if (intTipoResolucion == Convert.ToInt32(Enumeradores.TiposResolucion.Cotizacion))
                                {
                                    reportes.Tipo = "Cotizaciones";
                                }
                                else
                                {
                                    if (intTipoResolucion == Convert.ToInt32(Enumeradores.TiposResolucion.Interna) && VariablesGlobales.IdRegimenTributarioEmpresa == Convert.ToInt32(Enumeradores.RegimenesIva.ResponsableIva))
                                    {
                                        reportes.Tipo = "SalidasAlmacen";
                                    }
                                    else
                                    {
                                        if (intTipoResolucion == Convert.ToInt32(Enumeradores.TiposResolucion.Interna) && VariablesGlobales.IdRegimenTributarioEmpresa == Convert.ToInt32(Enumeradores.RegimenesIva.NoResponsableIva) ||
                                            intTipoResolucion == Convert.ToInt32(Enumeradores.TiposResolucion.Computador) ||
                                            intTipoResolucion == Convert.ToInt32(Enumeradores.TiposResolucion.Borrador))
                                        {
                                            reportes.Tipo = "FacturasVenta";
                                        }
                                    }
                                }

                                //Obtenemos los reportes, sin los de Factura Electrónica
                                reportes.ConsultarReportes();
                                // Any report whose NombreMostrar contains "ELECTRONICA" is
                                // dropped, and Contains is case-sensitive. Setting r1 to -1
                                // restarts the scan, so rows that shift down after a removal are
                                // still checked.
                                for (int r1 = 0; r1 < reportes.DT.Rows.Count; r1++)
                                {
                                    if (reportes.DT.Rows[r1]["NombreMostrar"].ToString().Contains("ELECTRONICA"))
                                    {
                                        reportes.DT.Rows.RemoveAt(r1);
                                        r1 = -1;
                                    }
                                }

                                //Validamos la cantidad de listados
                                if (reportes.DT.Rows.Count == 1)
                                {
                                    //Cargamos el reporte
                                    rpvFacturaVenta.Reset(); //Limpiar el reportviewer
                                    // With exactly one report left, it is loaded straight into
                                    // rpvFacturaVenta. Reset runs first, so data sources added by
                                    // an earlier print do not remain next to the new ones.
                                    Utilidades.ReportViewerHelper.CargarReporte(rpvFacturaVenta, reportes.DT.Rows[0]["Nombre"].ToString());
                                    // All three adapters get the Windows connection string before
                                    // any Fill, because the lambdas below use them.
                                    consultarReportesDatosBasicosTableAdapter.Connection.ConnectionString = VariablesGlobales.ConnectionStringWindows;
                                    consultarFacturasVentaReporteTableAdapter.Connection.ConnectionString = VariablesGlobales.ConnectionStringWindows;
                                    consultarCIApartadosTableAdapter.Connection.ConnectionString = VariablesGlobales.ConnectionStringWindows;

                                    // Datos básicos del usuario, consultados con reintento por interbloqueo.
                                    FacturacionWindows.Utilidades.ReintentoInterbloqueo.Ejecutar("consultarReportesDatosBasicosTableAdapter.Fill", () => {
                                        // An exception that is not a deadlock makes the lambda
                                        // call Fill once more right away; if that second call
                                        // fails, its exception leaves the lambda. A deadlock
                                        // passes the filter and reaches
                                        // ReintentoInterbloqueo.Ejecutar unchanged.
                                        try
                                        {
                                            consultarReportesDatosBasicosTableAdapter.Fill(dataSetFacturaVenta.ConsultarReportesDatosBasicos, VariablesGlobales.IdUsuario);
                                        }
                                        catch (Exception ex) when (!FacturacionWindows.Utilidades.ReintentoInterbloqueo.EsInterbloqueo(ex)) { consultarReportesDatosBasicosTableAdapter.Fill(dataSetFacturaVenta.ConsultarReportesDatosBasicos, VariablesGlobales.IdUsuario); }
                                    });
                                    // Each ReportDataSource Name must match a dataset name in the
                                    // loaded report definition, or the report cannot find its
                                    // data.
                                    Microsoft.Reporting.WinForms.ReportDataSource rdsReportesDatosBasicos = new Microsoft.Reporting.WinForms.ReportDataSource();
                                    rdsReportesDatosBasicos.Name = "dataSetConsultarReportesDatosBasicos";
                                    rdsReportesDatosBasicos.Value = dataSetFacturaVenta.ConsultarReportesDatosBasicos;
                                    rpvFacturaVenta.LocalReport.DataSources.Add(rdsReportesDatosBasicos);

                                    // Datos de la factura para imprimir, con reintento por interbloqueo.
                                    System.Data.DataTable datosFacturaCopia = null;
                                    // LeerParaImpresion receives the dataset table, the invoice id
                                    // and MensajeCopiaFactura. Its return value, not the dataset
                                    // table, is what the report is given. The local is captured by
                                    // the lambda, so the result is still there after Ejecutar
                                    // returns.
                                    FacturacionWindows.Utilidades.ReintentoInterbloqueo.Ejecutar("Consultar factura para reimprimir", () => {
                                        datosFacturaCopia = consultarFacturasVentaReporteTableAdapter.LeerParaImpresion(
                                            dataSetFacturaVenta.ConsultarFacturasVentaReporte, intIdGenerado, VariablesGlobales.MensajeCopiaFactura);
                                    });
                                    // The variable is reused, but each new ReportDataSource is a
                                    // separate object added to the list, so the earlier ones stay
                                    // registered.
                                    rdsReportesDatosBasicos = new Microsoft.Reporting.WinForms.ReportDataSource();
                                    rdsReportesDatosBasicos.Name = "dataSetConsultarFacturasVentaReporte";
                                    rdsReportesDatosBasicos.Value = datosFacturaCopia;
                                    rpvFacturaVenta.LocalReport.DataSources.Add(rdsReportesDatosBasicos);

                                    FacturacionWindows.Utilidades.ReintentoInterbloqueo.Ejecutar("consultarCIApartadosTableAdapter.Fill", () => {
                                        // Same pattern as the basic-data fill: a non-deadlock
                                        // failure triggers one immediate second Fill, and a
                                        // deadlock goes to Ejecutar. The table is filled by the
                                        // same invoice id used for the invoice data.
                                        try
                                        {
                                            consultarCIApartadosTableAdapter.Fill(dataSetFacturaVenta.ConsultarCIApartados, intIdGenerado);
                                        }
                                        catch (Exception ex) when (!FacturacionWindows.Utilidades.ReintentoInterbloqueo.EsInterbloqueo(ex)) { consultarCIApartadosTableAdapter.Fill(dataSetFacturaVenta.ConsultarCIApartados, intIdGenerado); }
                                    });
                                    rdsReportesDatosBasicos = new Microsoft.Reporting.WinForms.ReportDataSource();
                                    rdsReportesDatosBasicos.Name = "dataSetConsultarCIApartados";
                                    rdsReportesDatosBasicos.Value = dataSetFacturaVenta.ConsultarCIApartados;
                                    rpvFacturaVenta.LocalReport.DataSources.Add(rdsReportesDatosBasicos);

                                    //Refrescamos el ReportViewer
                                    rpvFacturaVenta.RefreshReport();
                                }
                                else
                                {
                                    // With several reports the choice goes to ImprimirReportes.
                                    // ReporteAImprimir, Ori and IdFiltroReporte are set before the
                                    // dialog opens and cleared after it closes. Whatever Ori held
                                    // before, including the origin btnBuscar_Click checks, is
                                    // replaced and ends as null.
                                    if (reportes.DT.Rows.Count > 1)
                                    {
                                        //Imprimir Reporte
                                        VariablesGlobales.ReporteAImprimir = "FacturasVenta";
                                        VariablesGlobales.Ori = "bfventa";
                                        ImprimirReportes form = new ImprimirReportes();
                                        VariablesGlobales.IdFiltroReporte = intIdGenerado;
                                        Utilidadess.ConfigurarFormularioImpresion(form, reportes.DT, false);
                                        form.ShowDialog();
                                        VariablesGlobales.ReporteAImprimir = null;
                                        VariablesGlobales.IdFiltroReporte = null;
                                        VariablesGlobales.Ori = null;
                                    }
                                    else if (reportes.DT.Rows.Count == 0)
                                    {
                                        // When no report remains after the electronic ones are
                                        // removed, only this message is shown and nothing is
                                        // printed.
                                        MessageBox.Show("Error: No tiene configurado ningún reporte para la Factura de Venta.");
                                    }
                                }
                            }
                            else
                            {
                                //Si es factura electronica y POS
                                if (intTipoResolucion == Convert.ToInt32(Enumeradores.TiposResolucion.Electronica) ||
                                    intTipoResolucion == Convert.ToInt32(Enumeradores.TiposResolucion.POS))
                                {
                                    // Electronica and POS use "FacturasVenta" without removing the
                                    // electronic reports. They always open ImprimirReportes,
                                    // whatever the number of reports found, and pass true where
                                    // the other paths pass false. Ori ends as null here too.
                                    reportes.Tipo = "FacturasVenta";
                                    reportes.ConsultarReportes();

                                    //Imprimir Reporte Directo
                                    VariablesGlobales.ReporteAImprimir = "FacturasVenta";
                                    VariablesGlobales.Ori = "bfventa";
                                    ImprimirReportes form = new ImprimirReportes();
                                    VariablesGlobales.IdFiltroReporte = intIdGenerado;
                                    Utilidadess.ConfigurarFormularioImpresion(form, reportes.DT, true);
                                    form.ShowDialog();
                                    VariablesGlobales.ReporteAImprimir = null;
                                    VariablesGlobales.IdFiltroReporte = null;
                                    VariablesGlobales.Ori = null;
                                }
                                else
                                {
                                    //Si es tipo Cotización
                                    if (intTipoResolucion == Convert.ToInt32(Enumeradores.TiposResolucion.Cotizacion))
                                    {
                                        //Obtenemos la información para imprimir la cotización
                                        reportes = new Logica.Reportes();
                                        reportes.Tipo = "Cotizaciones";
                                        reportes.ConsultarReportes();

                                        //Validamos la cantidad de listados
                                        if (reportes.DT.Rows.Count == 1)
                                        {
                                            //Cargamos el reporte de la cotización
                                            rpvCotizacion.Reset(); //Limpiar el reportviewer
                                            Utilidades.ReportViewerHelper.CargarReporte(rpvCotizacion, reportes.DT.Rows[0]["Nombre"].ToString());
                                            consultarReportesDatosBasicosCotizacionTableAdapter.Connection.ConnectionString = VariablesGlobales.ConnectionStringWindows;
                                            consultarFacturasVentaReporteCotizacionTableAdapter.Connection.ConnectionString = VariablesGlobales.ConnectionStringWindows;

                                            // Lecturas con reintento por interbloqueo.
                                            FacturacionWindows.Utilidades.ReintentoInterbloqueo.Ejecutar("consultarReportesDatosBasicosCotizacionTableAdapter.Fill", () => {
                                                try
                                                {
                                                    consultarReportesDatosBasicosCotizacionTableAdapter.Fill(dataSetCotizacion.ConsultarReportesDatosBasicos, VariablesGlobales.IdUsuario);
                                                }
                                                catch (Exception ex) when (!FacturacionWindows.Utilidades.ReintentoInterbloqueo.EsInterbloqueo(ex)) { consultarReportesDatosBasicosCotizacionTableAdapter.Fill(dataSetCotizacion.ConsultarReportesDatosBasicos, VariablesGlobales.IdUsuario); }
                                            });
                                            Microsoft.Reporting.WinForms.ReportDataSource rdsReportesDatosBasicos = new Microsoft.Reporting.WinForms.ReportDataSource();
                                            rdsReportesDatosBasicos.Name = "dataSetConsultarReportesDatosBasicos";
                                            rdsReportesDatosBasicos.Value = dataSetCotizacion.ConsultarReportesDatosBasicos;
                                            rpvCotizacion.LocalReport.DataSources.Add(rdsReportesDatosBasicos);

                                            FacturacionWindows.Utilidades.ReintentoInterbloqueo.Ejecutar("consultarFacturasVentaReporteCotizacionTableAdapter.Fill", () => {
                                                try
                                                {
                                                    consultarFacturasVentaReporteCotizacionTableAdapter.Fill(dataSetCotizacion.ConsultarFacturasVentaReporte, intIdGenerado, VariablesGlobales.MensajeCopiaFactura);
                                                }
                                                catch (Exception ex) when (!FacturacionWindows.Utilidades.ReintentoInterbloqueo.EsInterbloqueo(ex)) { consultarFacturasVentaReporteCotizacionTableAdapter.Fill(dataSetCotizacion.ConsultarFacturasVentaReporte, intIdGenerado, VariablesGlobales.MensajeCopiaFactura); }
                                            });
                                            rdsReportesDatosBasicos = new Microsoft.Reporting.WinForms.ReportDataSource();
                                            rdsReportesDatosBasicos.Name = "dataSetConsultarFacturasVentaReporte";
                                            rdsReportesDatosBasicos.Value = dataSetCotizacion.ConsultarFacturasVentaReporte;
                                            rpvCotizacion.LocalReport.DataSources.Add(rdsReportesDatosBasicos);

                                            //Refrescamos el ReportViewer
                                            rpvCotizacion.RefreshReport();
                                        }
                                        else
                                        {
                                            if (reportes.DT.Rows.Count > 1)
                                            {
                                                //Imprimir Reporte
                                                VariablesGlobales.ReporteAImprimir = "Cotizaciones";
                                                ImprimirReportes form = new ImprimirReportes();
                                                VariablesGlobales.IdFiltroReporte = intIdGenerado;
                                                Utilidadess.ConfigurarFormularioImpresion(form, reportes.DT, false);
                                                form.ShowDialog();
                                                VariablesGlobales.ReporteAImprimir = null;
                                                VariablesGlobales.IdFiltroReporte = null;
                                            }
                                            else if (reportes.DT.Rows.Count == 0)
                                            {
                                                MessageBox.Show("Error: No tiene configurado ningún reporte para las Cotizaciones.");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Shown when no grid row is selected; nothing is printed.
                        MessageBox.Show("Necesita seleccionar una Factura de Venta para Imprimir.");
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Only the first selected row is used, and it must carry the Apartados resolution id and
        /// not be annulled. Its id and number go into IdApa and NumApa, and OriBuscarFacturaVenta
        /// and FormBuscarFacturasVenta mark the call as coming from this form.
        /// IngresarFacturasVenta is then opened modally, and all four values are reset after it
        /// closes.
        /// </summary>
        private void btnFacturarApartado_Click(object sender, EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnFacturarApartado"))
            {
                try
                {
                    //Validamos que exita la Resolución Apartados seleccionada
                    if (grvFacturasVenta.SelectedRows.Count > 0)
                    {
                        //Validamos que sea una Resolución tipo Apartado
                        if (grvFacturasVenta.SelectedRows[0].Cells["IdResolucion"].Value.ToString() == Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Apartados).ToString())
                        {
                            //Validamos que el Apartado no este anulado
                            if (Convert.ToBoolean(grvFacturasVenta.SelectedRows[0].Cells["Anulado"].Value) == false)
                            {
                                VariablesGlobales.OriBuscarFacturaVenta = true;
                                // These values are set before IngresarFacturasVenta is
                                // constructed, so they are already in place while that form is
                                // created and loaded.
                                VariablesGlobales.IdApa = Convert.ToInt32(grvFacturasVenta.SelectedRows[0].Cells["Id"].Value);
                                VariablesGlobales.NumApa = grvFacturasVenta.SelectedRows[0].Cells["Numero"].Value.ToString();

                                VariablesGlobales.FormBuscarFacturasVenta = this;
                                //Guardar Factura de Venta
                                IngresarFacturasVenta form = new IngresarFacturasVenta();
                                form.ShowDialog();

                                VariablesGlobales.OriBuscarFacturaVenta = false;
                                VariablesGlobales.FormBuscarFacturasVenta = null;

                                VariablesGlobales.IdApa = null;
                                VariablesGlobales.NumApa = null;
                            }
                            else
                            {
                                // A true Anulado value blocks the action, and this message is the
                                // only result.
                                MessageBox.Show("El Apartado seleccionado ya está facturado o ha sido anulado.");
                            }
                        }
                        else
                        {
                            MessageBox.Show("El registro seleccionado no es un Apartado.");
                        }
                    }
                    else
                    {
                        MessageBox.Show("No ha seleccionado ningún Apartado.");
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Passes the first selected row's Id through IdFacturasVentaModificar and sets
        /// OriBuscarFacturaVenta; both are cleared after the dialog closes. FormBuscarFacturasVenta
        /// is set to this form but, unlike in btnFacturarApartado_Click, it is not reset
        /// afterwards.
        /// </summary>
        private void btnModificarFactura_Click(object sender, EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnModificarFactura"))
            {
                try
                {
                    if (grvFacturasVenta.SelectedRows.Count > 0)
                    {
                        VariablesGlobales.FormBuscarFacturasVenta = this;
                        VariablesGlobales.OriBuscarFacturaVenta = true;
                        VariablesGlobales.IdFacturasVentaModificar = Convert.ToInt32(grvFacturasVenta.SelectedRows[0].Cells["Id"].Value);

                        IngresarFacturasVenta form = new IngresarFacturasVenta();
                        // ShowDialog blocks until the edit form closes. The grid is not searched
                        // again here, so it keeps the rows loaded before the edit.
                        form.ShowDialog();

                        VariablesGlobales.OriBuscarFacturaVenta = false;
                        VariablesGlobales.IdFacturasVentaModificar = null;
                    }
                    else
                    {
                        MessageBox.Show("No ha seleccionado ningún registro.");
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }
    }
}
