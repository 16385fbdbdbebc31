/*
 * Prints the cash report ("Caja") in the rpvCaja viewer when the print button is clicked. The
 * handler looks up the report of type "Caja" and loads its definition by name. It then runs
 * btnReportarCaja_Click and copies the on-screen total labels and the chosen dates into hidden
 * report parameters. Next it points every table adapter at the local or remote connection string
 * and fills one dataset table per report section. Each section's checkbox decides whether its
 * table gets the selected date range or a start date moved 3650 days ahead. Each fill is tried a
 * second time if the first throws, and any exception still left is logged and shown to the user in
 * an error dialog.
 */
using FacturacionWindows.Models;
using FacturacionWindows.Properties;
using Microsoft.Reporting.WinForms;
using System;
using System.Net.Http;
using System.Security.Policy;
using System.Windows.Forms;
namespace FacturacionWindows
{
    public partial class ReportarCaja : FormBase
    {
        /// <summary>
        /// Builds and renders the cash report in rpvCaja. It does nothing when the "Caja" report
        /// lookup returns zero rows or more than one row, and it shows no message in that case. All
        /// database work runs on the UI thread inside this handler, so the form is blocked until
        /// the last fill and RefreshReport finish.
        /// </summary>
        private void btnImprimirCaja_Click(object sender, EventArgs e)
        {
            // The object returned by UsageMonitor.Enter is disposed when this using block ends,
            // which happens after the try/catch below, whether the report succeeds or fails.
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnImprimirCaja"))
            {
            try
            {
                // AlcanceFacturador equal to 1 selects the local connection string, and any other
                // value, including 0, selects the remote one. This single string is later assigned
                // to every table adapter, so all sections of one print read from the same
                // database.
                string connectionString = VariablesGlobales.AlcanceFacturador == 1
                    ? VariablesGlobales.ConnectionStringWindows
                    : VariablesGlobales.ConnectionStringWindowsRemoto;
                // Reportes is queried with Tipo set to "Caja". The row it returns supplies the
                // "Nombre" value used to pick the report definition loaded into the viewer.
                Logica.Reportes log = new Logica.Reportes();
                log.Tipo = "Caja";
                log.ConsultarReportes();
                // Exactly one row is required. Zero rows or a duplicate definition both skip the
                // whole print silently rather than choosing one.
                if (log.DT.Rows.Count == 1)
                {
                    // Reset returns the viewer to its default state, which discards the previous
                    // report definition, its parameters and its data sources. Without it, every
                    // later DataSources.Add on a second print would stack new sources next to the
                    // ones left from the first print.
                    rpvCaja.Reset();             
                    // The report handler is called directly with a dummy sender and empty event
                    // args. This happens before any label is read, so the parameters below carry
                    // whatever text that handler leaves in the total labels.
                    btnReportarCaja_Click(new object(), new EventArgs());
                    // The definition is chosen by the "Nombre" column of the single lookup row. It
                    // must be loaded before SetParameters and the data sources are attached,
                    // because those are checked against this definition.
                    FacturacionWindows.Utilidades.ReportViewerHelper.CargarReporte(
                        rpvCaja,
                        log.DT.Rows[0]["Nombre"].ToString());
                    // Each total is passed as the label's display text, not as a number, so the
                    // report receives exactly the formatting shown on screen. Visible is set to
                    // false on every parameter, which keeps it out of the viewer's parameter
                    // prompt area.
                    ReportParameter parTotalSaldoInicial = new ReportParameter();
                    parTotalSaldoInicial.Name = "parTotalSaldoInicial";
                    parTotalSaldoInicial.Values.Add(lblTotalSaldoInicial.Text);
                    parTotalSaldoInicial.Visible = false;
                    ReportParameter parTotalIngresos = new ReportParameter();
                    parTotalIngresos.Name = "parTotalIngresos";
                    parTotalIngresos.Values.Add(lblTotalIngresos.Text);
                    parTotalIngresos.Visible = false;
                    ReportParameter parTotalEgresos = new ReportParameter();
                    parTotalEgresos.Name = "parTotalEgresos";
                    parTotalEgresos.Values.Add(lblTotalEgresos.Text);
                    parTotalEgresos.Visible = false;
                    ReportParameter parTotalEnCaja = new ReportParameter();
                    parTotalEnCaja.Name = "parTotalEnCaja";
                    parTotalEnCaja.Values.Add(lblTotalEnCaja.Text);
                    parTotalEnCaja.Visible = false;
                    // The totals whose names end in "2" come from the second set of labels, which
                    // hold the per-section subtotals. Their names are repeated verbatim in both
                    // the parameter name and the label name.
                    ReportParameter parTotalFacturasVentaContado2 = new ReportParameter();
                    parTotalFacturasVentaContado2.Name = "parTotalFacturasVentaContado2";
                    parTotalFacturasVentaContado2.Values.Add(lblTotalFacturasVentaContado2.Text);
                    parTotalFacturasVentaContado2.Visible = false;
                    ReportParameter parTotalAbonosFacturasVentaCredito2 = new ReportParameter();
                    parTotalAbonosFacturasVentaCredito2.Name = "parTotalAbonosFacturasVentaCredito2";
                    parTotalAbonosFacturasVentaCredito2.Values.Add(lblTotalAbonosFacturasVentaCredito2.Text);
                    parTotalAbonosFacturasVentaCredito2.Visible = false;
                    ReportParameter parTotalAbonosApartados2 = new ReportParameter();
                    parTotalAbonosApartados2.Name = "parTotalAbonosApartados2";
                    parTotalAbonosApartados2.Values.Add(lblTotalAbonosApartados2.Text);
                    parTotalAbonosApartados2.Visible = false;
                    ReportParameter parTotalVales2 = new ReportParameter();
                    parTotalVales2.Name = "parTotalVales2";
                    parTotalVales2.Values.Add(lblTotalVales2.Text);
                    parTotalVales2.Visible = false;
                    ReportParameter parTotalOtrosIngresos2 = new ReportParameter();
                    parTotalOtrosIngresos2.Name = "parTotalOtrosIngresos2";
                    parTotalOtrosIngresos2.Values.Add(lblTotalOtrosIngresos2.Text);
                    parTotalOtrosIngresos2.Visible = false;
                    ReportParameter parTotalFacturasCompraContado2 = new ReportParameter();
                    parTotalFacturasCompraContado2.Name = "parTotalFacturasCompraContado2";
                    parTotalFacturasCompraContado2.Values.Add(lblTotalFacturasCompraContado2.Text);
                    parTotalFacturasCompraContado2.Visible = false;
                    ReportParameter parTotalAbonosFacturasCompraCredito2 = new ReportParameter();
                    parTotalAbonosFacturasCompraCredito2.Name = "parTotalAbonosFacturasCompraCredito2";
                    parTotalAbonosFacturasCompraCredito2.Values.Add(lblTotalAbonosFacturasCompraCredito2.Text);
                    parTotalAbonosFacturasCompraCredito2.Visible = false;
                    ReportParameter parTotalNotasCreditoDevoluciones2 = new ReportParameter();
                    parTotalNotasCreditoDevoluciones2.Name = "parTotalNotasCreditoDevoluciones2";
                    parTotalNotasCreditoDevoluciones2.Values.Add(lblTotalNotasCreditoDevoluciones2.Text);
                    parTotalNotasCreditoDevoluciones2.Visible = false;
                    ReportParameter parTotalGastosXConcepto2 = new ReportParameter();
                    parTotalGastosXConcepto2.Name = "parTotalGastosXConcepto2";
                    parTotalGastosXConcepto2.Values.Add(lblTotalGastosXConcepto2.Text);
                    parTotalGastosXConcepto2.Visible = false;
                    ReportParameter parFechaInicial = new ReportParameter();
                    parFechaInicial.Name = "parFechaInicial";
                    // An unchecked date picker sends an empty string instead of a date. A checked
                    // one sends only the date part in the current culture's short date format, so
                    // the printed text depends on the machine's regional settings.
                    if (txtFechaInicial.Checked == true)
                    { parFechaInicial.Values.Add(txtFechaInicial.Value.Date.ToShortDateString()); }
                    else { parFechaInicial.Values.Add(""); }
                    parFechaInicial.Visible = false;
                    ReportParameter parFechaFinal = new ReportParameter();
                    parFechaFinal.Name = "parFechaFinal";
                    if (txtFechaFinal.Checked == true)
                    { parFechaFinal.Values.Add(txtFechaFinal.Value.Date.ToShortDateString()); }
                    else { parFechaFinal.Values.Add(""); }
                    parFechaFinal.Visible = false;
                    //Se establecen los parametros definidos arriba
                    ReportParameter[] parametros = new ReportParameter[] { parTotalSaldoInicial, parTotalIngresos, parTotalEgresos, parTotalEnCaja, parTotalFacturasVentaContado2, parTotalAbonosFacturasVentaCredito2, parTotalAbonosApartados2, parTotalVales2, parTotalOtrosIngresos2, parTotalFacturasCompraContado2, parTotalAbonosFacturasCompraCredito2, parTotalNotasCreditoDevoluciones2, parTotalGastosXConcepto2, parFechaInicial, parFechaFinal};
                    rpvCaja.LocalReport.SetParameters(parametros);
                    // All twelve adapters used below get the same connection string. This must
                    // happen before any Fill, or a fill would use whatever connection the adapter
                    // was configured with at design time.
                    consultarReportesDatosBasicosTableAdapter.Connection.ConnectionString = connectionString;
                    consultarCIXMedioPagoTableAdapter.Connection.ConnectionString = connectionString;
                    consultarFacturasVentaXFormaPagoExtractoContadoTableAdapter.Connection.ConnectionString = connectionString;
                    consultarFacturasVentaXFormaPagoExtractoCreditoTableAdapter.Connection.ConnectionString = connectionString;
                    consultarApartadosExtractoTableAdapter.Connection.ConnectionString = connectionString;
                    consultarValesExtractoTableAdapter.Connection.ConnectionString = connectionString;
                    consultarCIOtrosIngresosXConceptoExtractoTableAdapter.Connection.ConnectionString = connectionString;
                    consultarFacturasCompraXFormaPagoExtractoContadoTableAdapter.Connection.ConnectionString = connectionString;
                    consultarFacturasCompraXFormaPagoExtractoCreditoTableAdapter.Connection.ConnectionString = connectionString;
                    consultarCEDevolucionesExtractoTableAdapter.Connection.ConnectionString = connectionString;
                    consultarCEGastosXConceptoExtractoTableAdapter.Connection.ConnectionString = connectionString;
                    consultarFacturasVentaDetalleDescuentosTableAdapter.Connection.ConnectionString = connectionString;
                    // The basic-data fill is retried once with identical arguments. If the second
                    // attempt also throws, the exception is not caught here and reaches the outer
                    // catch, which aborts the print. The same retry pattern is used for every fill
                    // that follows.
                    try
                    { consultarReportesDatosBasicosTableAdapter.Fill(dataSetCaja.ConsultarReportesDatosBasicos, VariablesGlobales.IdUsuario); }
                    catch (Exception) { consultarReportesDatosBasicosTableAdapter.Fill(dataSetCaja.ConsultarReportesDatosBasicos, VariablesGlobales.IdUsuario); }
                    // The data source name is the key the report uses to find this table. It has
                    // to match the dataset name in the report definition exactly, while the Value
                    // is the filled table itself.
                    ReportDataSource consultarReportesDatosBasicos = new ReportDataSource();
                    consultarReportesDatosBasicos.Name = "dataSetConsultarReportesDatosBasicos";
                    consultarReportesDatosBasicos.Value = dataSetCaja.ConsultarReportesDatosBasicos;
                    rpvCaja.LocalReport.DataSources.Add(consultarReportesDatosBasicos);
                    // These nullable dates are what the queries receive. They stay null when a
                    // picker is unchecked, while the string parameters above get an empty string
                    // in the same case.
                    DateTime? fechaInicial = null;
                    DateTime? fechaFinal = null;
                    if (txtFechaInicial.Checked) fechaInicial = txtFechaInicial.Value.Date;
                    if (txtFechaFinal.Checked) fechaFinal = txtFechaFinal.Value.Date;
                    // The sales resolution id string is computed once and shared by the discounts,
                    // cash sales, credit sales and returns sections. The purchase sections use a
                    // separate string obtained later.
                    string idsResolucion = ObtenerIdsResolucionesFacturasVenta();
                    // This is the only section that empties its table when unchecked instead of
                    // querying with a moved start date. A failed first attempt is written to the
                    // log as a warning before the single retry.
                    if (chkMedioPagoVentas.Checked)
                    {
                        try
                        {
                            LlenarIngresosPorMedioPago(connectionString, fechaInicial, fechaFinal);
                        }
                        catch (Exception ex)
                        {
                            Utilidades.LogBradavel.Escribir("WARN", "Caja: falló la consulta de ingresos por medio de pago del impreso; se reintenta una vez: " + ex.Message);
                            LlenarIngresosPorMedioPago(connectionString, fechaInicial, fechaFinal);
                        }
                    }
                    else
                    {
                        // Clearing the table removes the rows left from a previous print. The data
                        // source added next is then empty, so that section prints no rows.
                        dataSetCaja.ConsultarCIXMedioPago.Clear();
                    }
                    // The data source is added whether or not the box is checked. The report
                    // therefore always receives a table under this name, either filled or empty.
                    ReportDataSource consultarCIXMedioPago = new ReportDataSource();
                    consultarCIXMedioPago.Name = "dataSetConsultarCIXMedioPago";
                    consultarCIXMedioPago.Value = dataSetCaja.ConsultarCIXMedioPago;
                    rpvCaja.LocalReport.DataSources.Add(consultarCIXMedioPago);
                    // Every section from here on follows one pattern. When its box is checked, the
                    // adapter gets the chosen start and end dates. When it is unchecked, the start
                    // date is replaced by a date 3650 days after today, while the end date is
                    // still the chosen one or null.
                    if (chkDescuentosVentas.Checked)
                    {
                        try
                        {
                            consultarFacturasVentaDetalleDescuentosTableAdapter.Fill(dataSetCaja.ConsultarFacturasVentaDetalleDescuentos, idsResolucion, fechaInicial, fechaFinal);
                        }
                        catch (Exception)
                        { consultarFacturasVentaDetalleDescuentosTableAdapter.Fill(dataSetCaja.ConsultarFacturasVentaDetalleDescuentos, idsResolucion, fechaInicial, fechaFinal); }
                    }
                    else
                    {
                        // For example, an unchecked box with no end date sends a start of today
                        // plus 3650 days and a null end. A checked box with both pickers unchecked
                        // sends null for both dates instead.
                        try
                        { consultarFacturasVentaDetalleDescuentosTableAdapter.Fill(dataSetCaja.ConsultarFacturasVentaDetalleDescuentos, idsResolucion, DateTime.Now.Date.AddDays(3650), fechaFinal); }
                        catch (Exception)
                        { consultarFacturasVentaDetalleDescuentosTableAdapter.Fill(dataSetCaja.ConsultarFacturasVentaDetalleDescuentos, idsResolucion, DateTime.Now.Date.AddDays(3650), fechaFinal); }
                    }
                    ReportDataSource consultarFacturasVentaDetalleDescuentos = new ReportDataSource();
                    consultarFacturasVentaDetalleDescuentos.Name = "dataSetConsultarFacturasVentaDetalleDescuentos";
                    consultarFacturasVentaDetalleDescuentos.Value = dataSetCaja.ConsultarFacturasVentaDetalleDescuentos;
                    rpvCaja.LocalReport.DataSources.Add(consultarFacturasVentaDetalleDescuentos);
                    // The cash-sales section passes the Contado payment form, converted to its
                    // integer value, so that the same kind of query can be filtered by payment
                    // type. The credit section below passes Credito instead.
                    if (chkFacturasVentaContado.Checked)
                    {
                        try
                        { consultarFacturasVentaXFormaPagoExtractoContadoTableAdapter.Fill(dataSetCaja.ConsultarFacturasVentaXFormaPagoExtractoContado, idsResolucion, Convert.ToInt32(Enumeradores.FormasPago.Contado), fechaInicial, fechaFinal); }
                        catch (Exception)
                        { consultarFacturasVentaXFormaPagoExtractoContadoTableAdapter.Fill(dataSetCaja.ConsultarFacturasVentaXFormaPagoExtractoContado, idsResolucion, Convert.ToInt32(Enumeradores.FormasPago.Contado), fechaInicial, fechaFinal); }
                    }
                    else
                    {
                        try
                        { consultarFacturasVentaXFormaPagoExtractoContadoTableAdapter.Fill(dataSetCaja.ConsultarFacturasVentaXFormaPagoExtractoContado, idsResolucion, Convert.ToInt32(Enumeradores.FormasPago.Contado), DateTime.Now.Date.AddDays(3650), fechaFinal); }
                        catch (Exception)
                        { consultarFacturasVentaXFormaPagoExtractoContadoTableAdapter.Fill(dataSetCaja.ConsultarFacturasVentaXFormaPagoExtractoContado, idsResolucion, Convert.ToInt32(Enumeradores.FormasPago.Contado), DateTime.Now.Date.AddDays(3650), fechaFinal); }
                    }
                    // The table is attached after its fill attempt, so the report always gets this
                    // dataset name even when the box is unchecked and the start date was moved
                    // ahead.
                    ReportDataSource consultarFacturasVentaXFormaPagoExtractoContado = new ReportDataSource();
                    consultarFacturasVentaXFormaPagoExtractoContado.Name = "dataSetConsultarFacturasVentaXFormaPagoExtractoContado";
                    consultarFacturasVentaXFormaPagoExtractoContado.Value = dataSetCaja.ConsultarFacturasVentaXFormaPagoExtractoContado;
                    rpvCaja.LocalReport.DataSources.Add(consultarFacturasVentaXFormaPagoExtractoContado);
                    if (chkAbonosFacturasVentaCredito.Checked)
                    {
                        try
                        { consultarFacturasVentaXFormaPagoExtractoCreditoTableAdapter.Fill(dataSetCaja.ConsultarFacturasVentaXFormaPagoExtractoCredito, idsResolucion, Convert.ToInt32(Enumeradores.FormasPago.Credito), fechaInicial, fechaFinal); }
                        catch (Exception)
                        { consultarFacturasVentaXFormaPagoExtractoCreditoTableAdapter.Fill(dataSetCaja.ConsultarFacturasVentaXFormaPagoExtractoCredito, idsResolucion, Convert.ToInt32(Enumeradores.FormasPago.Credito), fechaInicial, fechaFinal); }
                    }
                    else
                    {
                        try
                        { consultarFacturasVentaXFormaPagoExtractoCreditoTableAdapter.Fill(dataSetCaja.ConsultarFacturasVentaXFormaPagoExtractoCredito, idsResolucion, Convert.ToInt32(Enumeradores.FormasPago.Credito), DateTime.Now.Date.AddDays(3650), fechaFinal); }
                        catch (Exception)
                        { consultarFacturasVentaXFormaPagoExtractoCreditoTableAdapter.Fill(dataSetCaja.ConsultarFacturasVentaXFormaPagoExtractoCredito, idsResolucion, Convert.ToInt32(Enumeradores.FormasPago.Credito), DateTime.Now.Date.AddDays(3650), fechaFinal); }
                    }
                    ReportDataSource consultarFacturasVentaXFormaPagoExtractoCredito = new ReportDataSource();
                    consultarFacturasVentaXFormaPagoExtractoCredito.Name = "dataSetConsultarFacturasVentaXFormaPagoExtractoCredito";
                    consultarFacturasVentaXFormaPagoExtractoCredito.Value = dataSetCaja.ConsultarFacturasVentaXFormaPagoExtractoCredito;
                    rpvCaja.LocalReport.DataSources.Add(consultarFacturasVentaXFormaPagoExtractoCredito);
                    // The layaway section takes only the two dates, with no resolution ids. The
                    // vouchers, other-income and expenses-by-concept sections below have the same
                    // shape.
                    if (chkAbonosApartados.Checked)
                    {
                        try
                        { consultarApartadosExtractoTableAdapter.Fill(dataSetCaja.ConsultarApartadosExtracto, fechaInicial, fechaFinal); }
                        catch (Exception)
                        { consultarApartadosExtractoTableAdapter.Fill(dataSetCaja.ConsultarApartadosExtracto, fechaInicial, fechaFinal); }
                    }
                    else
                    {
                        try
                        { consultarApartadosExtractoTableAdapter.Fill(dataSetCaja.ConsultarApartadosExtracto, DateTime.Now.Date.AddDays(3650), fechaFinal); }
                        catch (Exception)
                        { consultarApartadosExtractoTableAdapter.Fill(dataSetCaja.ConsultarApartadosExtracto, DateTime.Now.Date.AddDays(3650), fechaFinal); }
                    }
                    ReportDataSource consultarApartadosExtracto = new ReportDataSource();
                    consultarApartadosExtracto.Name = "dataSetConsultarApartadosExtracto";
                    consultarApartadosExtracto.Value = dataSetCaja.ConsultarApartadosExtracto;
                    rpvCaja.LocalReport.DataSources.Add(consultarApartadosExtracto);
                    // As in the other sections, a second failure of either branch leaves this
                    // handler through the outer catch. In that case the sections after this one
                    // are never filled and the viewer is not refreshed.
                    if (chkVales.Checked)
                    {
                        try
                        { consultarValesExtractoTableAdapter.Fill(dataSetCaja.ConsultarValesExtracto, fechaInicial, fechaFinal); }
                        catch (Exception)
                        { consultarValesExtractoTableAdapter.Fill(dataSetCaja.ConsultarValesExtracto, fechaInicial, fechaFinal); }
                    }
                    else
                    {
                        try
                        {

                            consultarValesExtractoTableAdapter.Fill(dataSetCaja.ConsultarValesExtracto, DateTime.Now.Date.AddDays(3650), fechaFinal);
                        }
                        catch (Exception)
                        { consultarValesExtractoTableAdapter.Fill(dataSetCaja.ConsultarValesExtracto, DateTime.Now.Date.AddDays(3650), fechaFinal); }
                    }
                    ReportDataSource consultarValesExtracto = new ReportDataSource();
                    consultarValesExtracto.Name = "dataSetConsultarValesExtracto";
                    consultarValesExtracto.Value = dataSetCaja.ConsultarValesExtracto;
                    rpvCaja.LocalReport.DataSources.Add(consultarValesExtracto);
                    if (chkOtrosIngresos.Checked)
                    {
                        try
                        { consultarCIOtrosIngresosXConceptoExtractoTableAdapter.Fill(dataSetCaja.ConsultarCIOtrosIngresosXConceptoExtracto, fechaInicial, fechaFinal); }
                        catch (Exception)
                        { consultarCIOtrosIngresosXConceptoExtractoTableAdapter.Fill(dataSetCaja.ConsultarCIOtrosIngresosXConceptoExtracto, fechaInicial, fechaFinal); }
                    }
                    else
                    {
                        try
                        { consultarCIOtrosIngresosXConceptoExtractoTableAdapter.Fill(dataSetCaja.ConsultarCIOtrosIngresosXConceptoExtracto, DateTime.Now.Date.AddDays(3650), fechaFinal); }
                        catch (Exception)
                        { consultarCIOtrosIngresosXConceptoExtractoTableAdapter.Fill(dataSetCaja.ConsultarCIOtrosIngresosXConceptoExtracto, DateTime.Now.Date.AddDays(3650), fechaFinal); }
                    }
                    ReportDataSource consultarCIOtrosIngresosXConceptoExtracto = new ReportDataSource();
                    consultarCIOtrosIngresosXConceptoExtracto.Name = "dataSetConsultarCIOtrosIngresosXConceptoExtracto";
                    consultarCIOtrosIngresosXConceptoExtracto.Value = dataSetCaja.ConsultarCIOtrosIngresosXConceptoExtracto;
                    rpvCaja.LocalReport.DataSources.Add(consultarCIOtrosIngresosXConceptoExtracto);
                    // The purchase resolution id string is obtained only here, after all the sales
                    // and income sections have been filled. It feeds only the two purchase
                    // sections that follow.
                    string idsResolucionCompra = ObtenerIdsResolucionesFacturasCompra(); 
                    if (chkFacturasCompraContado.Checked)
                    {
                        try
                        { consultarFacturasCompraXFormaPagoExtractoContadoTableAdapter.Fill(dataSetCaja.ConsultarFacturasCompraXFormaPagoExtractoContado, idsResolucionCompra, Convert.ToInt32(Enumeradores.FormasPago.Contado), fechaInicial, fechaFinal); }
                        catch (Exception)
                        { consultarFacturasCompraXFormaPagoExtractoContadoTableAdapter.Fill(dataSetCaja.ConsultarFacturasCompraXFormaPagoExtractoContado, idsResolucionCompra, Convert.ToInt32(Enumeradores.FormasPago.Contado), fechaInicial, fechaFinal); }
                    }
                    else
                    {
                        try
                        { consultarFacturasCompraXFormaPagoExtractoContadoTableAdapter.Fill(dataSetCaja.ConsultarFacturasCompraXFormaPagoExtractoContado, idsResolucionCompra, Convert.ToInt32(Enumeradores.FormasPago.Contado), DateTime.Now.Date.AddDays(3650), fechaFinal); }
                        catch (Exception)
                        { consultarFacturasCompraXFormaPagoExtractoContadoTableAdapter.Fill(dataSetCaja.ConsultarFacturasCompraXFormaPagoExtractoContado, idsResolucionCompra, Convert.ToInt32(Enumeradores.FormasPago.Contado), DateTime.Now.Date.AddDays(3650), fechaFinal); }
                    }
                    // The purchase cash data source is added under its own dataset name. Like the
                    // others, it is added unconditionally, after a fill that used either the
                    // chosen dates or the moved start date.
                    ReportDataSource consultarFacturasCompraXFormaPagoExtractoContado = new ReportDataSource();
                    consultarFacturasCompraXFormaPagoExtractoContado.Name = "dataSetConsultarFacturasCompraXFormaPagoExtractoContado";
                    consultarFacturasCompraXFormaPagoExtractoContado.Value = dataSetCaja.ConsultarFacturasCompraXFormaPagoExtractoContado;
                    rpvCaja.LocalReport.DataSources.Add(consultarFacturasCompraXFormaPagoExtractoContado);
                    if (chkAbonosFacturasCompraCredito.Checked)
                    {
                        try
                        { consultarFacturasCompraXFormaPagoExtractoCreditoTableAdapter.Fill(dataSetCaja.ConsultarFacturasCompraXFormaPagoExtractoCredito, idsResolucionCompra, Convert.ToInt32(Enumeradores.FormasPago.Credito), fechaInicial, fechaFinal); }
                        catch (Exception)
                        { consultarFacturasCompraXFormaPagoExtractoCreditoTableAdapter.Fill(dataSetCaja.ConsultarFacturasCompraXFormaPagoExtractoCredito, idsResolucionCompra, Convert.ToInt32(Enumeradores.FormasPago.Credito), fechaInicial, fechaFinal); }
                    }
                    else
                    {
                        try
                        { consultarFacturasCompraXFormaPagoExtractoCreditoTableAdapter.Fill(dataSetCaja.ConsultarFacturasCompraXFormaPagoExtractoCredito, idsResolucionCompra, Convert.ToInt32(Enumeradores.FormasPago.Credito), DateTime.Now.Date.AddDays(3650), fechaFinal); }
                        catch (Exception)
                        { consultarFacturasCompraXFormaPagoExtractoCreditoTableAdapter.Fill(dataSetCaja.ConsultarFacturasCompraXFormaPagoExtractoCredito, idsResolucionCompra, Convert.ToInt32(Enumeradores.FormasPago.Credito), DateTime.Now.Date.AddDays(3650), fechaFinal); }
                    }
                    ReportDataSource consultarFacturasCompraXFormaPagoExtractoCredito = new ReportDataSource();
                    consultarFacturasCompraXFormaPagoExtractoCredito.Name = "dataSetConsultarFacturasCompraXFormaPagoExtractoCredito";
                    consultarFacturasCompraXFormaPagoExtractoCredito.Value = dataSetCaja.ConsultarFacturasCompraXFormaPagoExtractoCredito;
                    rpvCaja.LocalReport.DataSources.Add(consultarFacturasCompraXFormaPagoExtractoCredito);
                    // The returns section filters by the sales resolution ids (idsResolucion), not
                    // by the purchase ids fetched just above.
                    if (chkNotasCreditoDevoluciones.Checked)
                    {
                        try
                        { consultarCEDevolucionesExtractoTableAdapter.Fill(dataSetCaja.ConsultarCEDevolucionesExtracto, idsResolucion, fechaInicial, fechaFinal); }
                        catch (Exception)
                        { consultarCEDevolucionesExtractoTableAdapter.Fill(dataSetCaja.ConsultarCEDevolucionesExtracto, idsResolucion, fechaInicial, fechaFinal); }
                    }
                    else
                    {
                        try
                        { consultarCEDevolucionesExtractoTableAdapter.Fill(dataSetCaja.ConsultarCEDevolucionesExtracto, idsResolucion, DateTime.Now.Date.AddDays(3650), fechaFinal); }
                        catch (Exception)
                        { consultarCEDevolucionesExtractoTableAdapter.Fill(dataSetCaja.ConsultarCEDevolucionesExtracto, idsResolucion, DateTime.Now.Date.AddDays(3650), fechaFinal); }
                    }
                    ReportDataSource consultarCEDevolucionesExtracto = new ReportDataSource();
                    consultarCEDevolucionesExtracto.Name = "dataSetConsultarCEDevolucionesExtracto";
                    consultarCEDevolucionesExtracto.Value = dataSetCaja.ConsultarCEDevolucionesExtracto;
                    rpvCaja.LocalReport.DataSources.Add(consultarCEDevolucionesExtracto);
                    if (chkGastosXConcepto.Checked)
                    {
                        try
                        { consultarCEGastosXConceptoExtractoTableAdapter.Fill(dataSetCaja.ConsultarCEGastosXConceptoExtracto, fechaInicial, fechaFinal); }
                        catch (Exception)
                        { consultarCEGastosXConceptoExtractoTableAdapter.Fill(dataSetCaja.ConsultarCEGastosXConceptoExtracto, fechaInicial, fechaFinal); }
                    }
                    else
                    {
                        try
                        { consultarCEGastosXConceptoExtractoTableAdapter.Fill(dataSetCaja.ConsultarCEGastosXConceptoExtracto, DateTime.Now.Date.AddDays(3650), fechaFinal); }
                        catch (Exception)
                        { consultarCEGastosXConceptoExtractoTableAdapter.Fill(dataSetCaja.ConsultarCEGastosXConceptoExtracto, DateTime.Now.Date.AddDays(3650), fechaFinal); }
                    }
                    ReportDataSource consultarCEGastosXConcepto = new ReportDataSource();
                    // The report resolves data sources by this exact string. It must stay spelled
                    // as written here to keep matching the dataset name in the report definition,
                    // even though it differs from the table name.
                    consultarCEGastosXConcepto.Name = "dataSetConsultarCEGastosXConcpetoExtracto";
                    consultarCEGastosXConcepto.Value = dataSetCaja.ConsultarCEGastosXConceptoExtracto;
                    rpvCaja.LocalReport.DataSources.Add(consultarCEGastosXConcepto);
                    // Rendering happens only once, after the parameters and every data source are
                    // in place. Calling it earlier would render the report before all the section
                    // data is attached.
                    rpvCaja.RefreshReport();
                }
            }
            catch (Exception ex)
            {
                // The full exception, including its stack trace, goes to the log, and the same
                // text is offered as technical detail in the dialog. Any failure in the steps
                // above ends up here, including a second failed fill, an unknown parameter name or
                // a report load error.
                FacturacionWindows.Utilidades.LogBradavel.Escribir("ERROR", "Caja: no se pudo generar el reporte de caja: " + ex);
                // The dialog opens with the technical detail already expanded, and the message
                // asks the user to retry and to send a photo of it to support if the error
                // repeats.
                FacturacionWindows.Formularios.FrmMensaje.Mostrar(
                    this,
                    FacturacionWindows.Formularios.MensajeConfig.Crear()
                        .ConTitulo("Caja")
                        .ConMensaje("No se pudo generar el reporte de caja. Intente de nuevo; si el error se repite, envíe una foto de este mensaje a soporte.")
                        .ComoError()
                        .ConDetalleTecnico(ex.ToString())
                        .MostrandoDetalleTecnico());
            }
            }
        }
    }
}
