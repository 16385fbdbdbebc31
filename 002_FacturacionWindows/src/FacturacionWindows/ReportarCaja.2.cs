/*
 * Builds a cash report from the filters on this form: the selected sales-invoice resolutions, the
 * selected users, and an optional start and end date. It queries sales, purchases, returns,
 * layaway payments, other income, vouchers and grouped expenses in turn. Each result is bound to
 * its grid and its "Valor" column is summed into a pair of labels. When a start date is set, the
 * same queries run again for everything up to the day before it, and their net becomes the opening
 * balance added to the final cash figure. The chosen filters are also written to
 * VariablesGlobales, and any failure is shown in a message box.
 */
#region Imports

using System;
using System.Windows.Forms;
using Logica;

#endregion

namespace FacturacionWindows
{
    #region ReportarCaja
    public partial class ReportarCaja : FormBase
    {
        #region btnReportarCaja_Click
        /// <summary>
        /// Runs the whole report inside a usage-monitor scope, which the using block disposes even
        /// when the catch below handles an exception. Every query and total is recomputed from
        /// scratch on each click, so no state carries over from a previous run except what the list
        /// boxes hold.
        /// </summary>
        private void btnReportarCaja_Click(object sender, EventArgs e)
        {
            using (Services.Uso.UsageMonitor.Enter(this, sender, "btnReportarCaja"))
            {
                try
                {
                    // Resets every total label before any query runs. If a later query or
                    // conversion throws, the labels not yet reached show zero instead of the
                    // previous run's figures.
                    lblTotalFacturasVentaContado.Text = "0.00";
                    lblTotalAbonosFacturasVentaCredito.Text = "0.00";
                    lblTotalAbonosApartados.Text = "0.00";
                    lblTotalOtrosIngresos.Text = "0.00";
                    lblTotalVales.Text = "0.00";
                    lblTotalFacturasCompraContado.Text = "0.00";
                    lblTotalAbonosFacturasCompraCredito.Text = "0.00";
                    lblTotalNotasCreditoDevoluciones.Text = "0.00";
                    lblTotalGastosXConcepto.Text = "0.00";

                    // The "2" labels repeat the first group's totals; each pair gets the same
                    // formatted value below.
                    lblTotalFacturasVentaContado2.Text = "0.00";
                    lblTotalAbonosFacturasVentaCredito2.Text = "0.00";
                    lblTotalAbonosApartados2.Text = "0.00";
                    lblTotalOtrosIngresos2.Text = "0.00";
                    lblTotalVales2.Text = "0.00";
                    lblTotalFacturasCompraContado2.Text = "0.00";
                    lblTotalAbonosFacturasCompraCredito2.Text = "0.00";
                    lblTotalNotasCreditoDevoluciones2.Text = "0.00";
                    lblTotalGastosXConcepto2.Text = "0.00";
                    lblTotalSaldoInicial.Text = "0.00";

                    lblTotalIngresos.Text = "0.00";
                    lblTotalEgresos.Text = "0.00";
                    lblTotalIngresosMenosEgresos.Text = "0.00";

                    lblTotalEnCaja.Text = "0.00";

                    // Current-period totals, filled one query at a time and combined at the end
                    // into income, expenses and cash on hand.
                    Decimal TotalAbonosApartados = 0;
                    Decimal TotalFacturasCompraContado = 0;
                    Decimal TotalFacturasCompraCredito = 0;
                    Decimal TotalFacturasVentaContado = 0;
                    Decimal TotalFacturasVentaCredito = 0;
                    Decimal TotalNotasCreditoDevoluciones = 0;
                    Decimal TotalCEGastosXConcepto = 0;
                    Decimal TotalOtrosIngresosXConcepto = 0;
                    Decimal TotalVales = 0;

                    // Opening-balance totals; they are only filled inside the start-date block.
                    // With no start date they stay zero, so the opening balance and its effect on
                    // cash on hand are both zero.
                    Decimal TotalAbonosApartadosSaldosAnteriores = 0;
                    Decimal TotalFacturasCompraContadoSaldosAnteriores = 0;
                    Decimal TotalFacturasCompraCreditoSaldosAnteriores = 0;
                    Decimal TotalFacturasVentaContadoSaldosAnteriores = 0;
                    Decimal TotalFacturasVentaCreditoSaldosAnteriores = 0;
                    Decimal TotalNotasCreditoDevolucionesSaldosAnteriores = 0;
                    Decimal TotalCEGastosXConceptoSaldosAnteriores = 0;
                    Decimal TotalOtrosIngresosXConceptoSaldosAnteriores = 0;
                    Decimal TotalValesSaldosAnteriores = 0;

                    // Clears the report filters held in VariablesGlobales first, so an unchecked
                    // date is stored as null rather than the previous run's value.
                    VariablesGlobales.RCSIIdResolucionesFacturasVenta = null;
                    VariablesGlobales.RCSIIdResolucionesFacturasCompra = null;
                    VariablesGlobales.RCSIIdUsuarios = null;

                    VariablesGlobales.RCFechaInicial = null;
                    VariablesGlobales.RCFechaFinal = null;

                    // These instances are replaced with fresh ones inside the opening-balance
                    // block and are otherwise not queried.
                    FacturasVenta FacturasVentaSaldosAnteriores = new FacturasVenta();
                    FacturasCompra FacturasCompraSaldosAnteriores = new FacturasCompra();
                    CE CESaldosAnteriores = new CE();

                    FacturasVenta FacturasVenta = new FacturasVenta();

                    // The resolution and user id strings are built once and reused by every query
                    // below, including the opening-balance queries.
                    String IdResoluciones = ObtenerIdsResolucionesFacturasVenta();
                    String IdUsuarios = ObtenerIdsUsuarios();

                    FacturasVenta.IdResoluciones = IdResoluciones;
                    FacturasVenta.IdUsuarios = IdUsuarios;

                    VariablesGlobales.RCSIIdResolucionesFacturasVenta = lsbResolucionesFacturasVenta.SelectedIndices;
                    VariablesGlobales.RCSIIdUsuarios = lsbUsuarios.SelectedIndices;

                    // A DateTimePicker with its checkbox cleared leaves that bound unset, so the
                    // query stays open on that side. Taking .Date drops the time part so the
                    // filter works on whole days.
                    if (txtFechaInicial.Checked)
                    {
                        FacturasVenta.FechaInicial = txtFechaInicial.Value.Date;
                        VariablesGlobales.RCFechaInicial = txtFechaInicial.Value.Date;
                    }

                    if (txtFechaFinal.Checked)
                    {
                        FacturasVenta.FechaFinal = txtFechaFinal.Value.Date;
                        VariablesGlobales.RCFechaFinal = txtFechaFinal.Value.Date;
                    }

                    // The same object is queried twice, first for cash sales and then for credit
                    // sales. Only IdFormaPago changes between the two calls, so the resolution,
                    // user and date filters carry over.
                    FacturasVenta.IdFormaPago = Convert.ToInt32(Enumeradores.FormasPago.Contado);

                    FacturasVenta.ConsultarFacturasVentaXMedioPagoXFormaPago();

                    // The grid is bound to the DefaultView of DT as it stands after this query. It
                    // is read right away, before the next query on the same object runs.
                    grvFacturasVentaContado.DataSource = FacturasVenta.DT.DefaultView;

                    FormatearGrillaFacturasVentaContado();

                    TotalFacturasVentaContado = 0;

                    // Sums "Valor" row by row; an empty result gives zero. A null value makes
                    // Convert.ToDecimal throw, which sends control to the catch and leaves the
                    // remaining labels at zero.
                    for (int i = 0; i < FacturasVenta.DT.Rows.Count; i++)
                    {
                        TotalFacturasVentaContado = TotalFacturasVentaContado + Convert.ToDecimal(FacturasVenta.DT.Rows[i]["Valor"]);
                    }

                    // "N" formats with the current culture's group and decimal separators, for
                    // example 1234.5 as 1,234.50 under a culture that uses two decimals.
                    lblTotalFacturasVentaContado.Text = TotalFacturasVentaContado.ToString("N");
                    lblTotalFacturasVentaContado2.Text = TotalFacturasVentaContado.ToString("N");

                    // Second query on the same object, now restricted to the credit payment form.
                    FacturasVenta.IdFormaPago = Convert.ToInt32(Enumeradores.FormasPago.Credito);

                    FacturasVenta.ConsultarFacturasVentaXMedioPagoXFormaPago();

                    grvFacturasVentaCredito.DataSource = FacturasVenta.DT.DefaultView;

                    FormatearGrillaFacturasVentaCredito();

                    TotalFacturasVentaCredito = 0;

                    for (int i = 0; i < FacturasVenta.DT.Rows.Count; i++)
                    {
                        TotalFacturasVentaCredito = TotalFacturasVentaCredito + Convert.ToDecimal(FacturasVenta.DT.Rows[i]["Valor"]);
                    }

                    // The credit-sales total is shown in the labels for payments on credit sales.
                    lblTotalAbonosFacturasVentaCredito.Text = TotalFacturasVentaCredito.ToString("N");
                    lblTotalAbonosFacturasVentaCredito2.Text = TotalFacturasVentaCredito.ToString("N");

                    // Called on the object that still carries the credit payment form,
                    // resolutions, users and dates. Whether this query uses each of those is
                    // decided inside it; its rows replace DT before the grid is rebound.
                    FacturasVenta.ConsultarCEDevoluciones();

                    grvNotasCreditoDevoluciones.DataSource = FacturasVenta.DT.DefaultView;

                    FormatearGrillaNotasCreditoDevoluciones();

                    // Returns are counted as expenses in the totals at the end, not subtracted
                    // from income.
                    TotalNotasCreditoDevoluciones = 0;

                    for (int i = 0; i < FacturasVenta.DT.Rows.Count; i++)
                    {
                        TotalNotasCreditoDevoluciones = TotalNotasCreditoDevoluciones + Convert.ToDecimal(FacturasVenta.DT.Rows[i]["Valor"]);
                    }

                    lblTotalNotasCreditoDevoluciones.Text = TotalNotasCreditoDevoluciones.ToString("N");
                    lblTotalNotasCreditoDevoluciones2.Text = TotalNotasCreditoDevoluciones.ToString("N");

                    // A fresh instance drops IdResoluciones and IdFormaPago, so this query is
                    // filtered only by users and dates.
                    FacturasVenta = new FacturasVenta();

                    FacturasVenta.IdUsuarios = IdUsuarios;

                    if (txtFechaInicial.Checked)
                        FacturasVenta.FechaInicial = txtFechaInicial.Value.Date;

                    if (txtFechaFinal.Checked)
                        FacturasVenta.FechaFinal = txtFechaFinal.Value.Date;

                    FacturasVenta.ConsultarApartadosXMedioPago();

                    grvAbonosApartados.DataSource = FacturasVenta.DT.DefaultView;

                    FormatearGrillaAbonosApartados();

                    TotalAbonosApartados = 0;

                    for (int i = 0; i < FacturasVenta.DT.Rows.Count; i++)
                    {
                        TotalAbonosApartados = TotalAbonosApartados + Convert.ToDecimal(FacturasVenta.DT.Rows[i]["Valor"]);
                    }

                    lblTotalAbonosApartados.Text = TotalAbonosApartados.ToString("N");
                    lblTotalAbonosApartados2.Text = TotalAbonosApartados.ToString("N");

                    // Another fresh instance for other income, again filtered only by users and
                    // dates.
                    FacturasVenta = new FacturasVenta();

                    FacturasVenta.IdUsuarios = IdUsuarios;

                    if (txtFechaInicial.Checked)
                        FacturasVenta.FechaInicial = txtFechaInicial.Value.Date;

                    if (txtFechaFinal.Checked)
                        FacturasVenta.FechaFinal = txtFechaFinal.Value.Date;

                    FacturasVenta.ConsultarCIOtrosIngresosXConcepto();

                    grvOtrosIngresos.DataSource = FacturasVenta.DT.DefaultView;

                    FormatearGrillaOtrosIngresos();

                    TotalOtrosIngresosXConcepto = 0;

                    for (int i = 0; i < FacturasVenta.DT.Rows.Count; i++)
                    {
                        TotalOtrosIngresosXConcepto = TotalOtrosIngresosXConcepto + Convert.ToDecimal(FacturasVenta.DT.Rows[i]["Valor"]);
                    }

                    lblTotalOtrosIngresos.Text = TotalOtrosIngresosXConcepto.ToString("N");
                    lblTotalOtrosIngresos2.Text = TotalOtrosIngresosXConcepto.ToString("N");

                    // The voucher query takes the same user and date filters; its total is added
                    // to income at the end.
                    Vales Vales = new Vales();

                    Vales.IdUsuarios = IdUsuarios;

                    if (txtFechaInicial.Checked)
                        Vales.FechaInicial = txtFechaInicial.Value.Date;

                    if (txtFechaFinal.Checked)
                        Vales.FechaFinal = txtFechaFinal.Value.Date;

                    Vales.ConsultarValesXMedioPago();

                    grvVales.DataSource = Vales.DT.DefaultView;

                    FormatearGrillaVales();

                    TotalVales = 0;

                    for (int i = 0; i < Vales.DT.Rows.Count; i++)
                    {
                        TotalVales = TotalVales + Convert.ToDecimal(Vales.DT.Rows[i]["Valor"]);
                    }

                    lblTotalVales.Text = TotalVales.ToString("N");
                    lblTotalVales2.Text = TotalVales.ToString("N");

                    // Selects every item in the purchase-resolution list before its ids are read.
                    // Purchase queries therefore cover all purchase resolutions whatever the user
                    // picked, and that full selection is what gets stored in VariablesGlobales.
                    for (int i = 0; i < lsbResolucionesFacturasCompra.Items.Count; i++)
                        lsbResolucionesFacturasCompra.SelectedItems.Add(lsbResolucionesFacturasCompra.Items[i]);

                    // Purchases follow the same pattern as sales: one object, queried first for
                    // cash and then for credit.
                    FacturasCompra FacturasCompra = new FacturasCompra();

                    String IdResolucionesFC = ObtenerIdsResolucionesFacturasCompra();

                    FacturasCompra.IdResoluciones = IdResolucionesFC;
                    FacturasCompra.IdUsuarios = IdUsuarios;

                    VariablesGlobales.RCSIIdResolucionesFacturasCompra = lsbResolucionesFacturasCompra.SelectedIndices;

                    // Uses the same optional date bounds as the sales queries, so both sides of
                    // the report cover one period.
                    if (txtFechaInicial.Checked)
                        FacturasCompra.FechaInicial = txtFechaInicial.Value.Date;

                    if (txtFechaFinal.Checked)
                        FacturasCompra.FechaFinal = txtFechaFinal.Value.Date;

                    FacturasCompra.IdFormaPago = Convert.ToInt32(Enumeradores.FormasPago.Contado);

                    FacturasCompra.ConsultarFacturasCompraXMedioPagoXFormaPago();

                    grvFacturasCompraContado.DataSource = FacturasCompra.DT.DefaultView;

                    FormatearGrillaFacturasCompraContado();

                    TotalFacturasCompraContado = 0;

                    for (int i = 0; i < FacturasCompra.DT.Rows.Count; i++)
                    {
                        TotalFacturasCompraContado = TotalFacturasCompraContado + Convert.ToDecimal(FacturasCompra.DT.Rows[i]["Valor"]);
                    }

                    lblTotalFacturasCompraContado.Text = TotalFacturasCompraContado.ToString("N");
                    lblTotalFacturasCompraContado2.Text = TotalFacturasCompraContado.ToString("N");

                    // Only the payment form changes before the second purchase query, so
                    // resolutions, users and dates still apply.
                    FacturasCompra.IdFormaPago = Convert.ToInt32(Enumeradores.FormasPago.Credito);

                    FacturasCompra.ConsultarFacturasCompraXMedioPagoXFormaPago();

                    grvFacturasCompraCredito.DataSource = FacturasCompra.DT.DefaultView;

                    FormatearGrillaFacturasCompraCredito();

                    TotalFacturasCompraCredito = 0;

                    for (int i = 0; i < FacturasCompra.DT.Rows.Count; i++)
                    {
                        TotalFacturasCompraCredito = TotalFacturasCompraCredito + Convert.ToDecimal(FacturasCompra.DT.Rows[i]["Valor"]);
                    }

                    lblTotalAbonosFacturasCompraCredito.Text = TotalFacturasCompraCredito.ToString("N");
                    lblTotalAbonosFacturasCompraCredito2.Text = TotalFacturasCompraCredito.ToString("N");

                    // Filtered by users and dates only; its total is counted as an expense.
                    CE CE = new CE();

                    CE.IdUsuarios = IdUsuarios;

                    if (txtFechaInicial.Checked)
                        CE.FechaInicial = txtFechaInicial.Value.Date;

                    if (txtFechaFinal.Checked)
                        CE.FechaFinal = txtFechaFinal.Value.Date;

                    CE.ConsultarCEGastosXConcepto();

                    grvGastosXConcepto.DataSource = CE.DT.DefaultView;

                    FormatearGrillaGastosXConcepto();

                    TotalCEGastosXConcepto = 0;

                    for (int i = 0; i < CE.DT.Rows.Count; i++)
                    {
                        TotalCEGastosXConcepto = TotalCEGastosXConcepto + Convert.ToDecimal(CE.DT.Rows[i]["Valor"]);
                    }

                    lblTotalGastosXConcepto.Text = TotalCEGastosXConcepto.ToString("N");
                    lblTotalGastosXConcepto2.Text = TotalCEGastosXConcepto.ToString("N");


                    #region Saldo Inicial
                    // The opening balance is computed only when a start date is set. Every query
                    // in this block sets FechaFinal to the day before the start date and sets no
                    // FechaInicial, so it covers all earlier history. For example, a start date D
                    // gives an end of D minus one day with no lower bound, and a report over one
                    // month nets every movement before that month into the opening figure.
                    if (txtFechaInicial.Checked)
                    {
                        // Same filters as the current-period sales query, apart from the shifted
                        // end date.
                        FacturasVentaSaldosAnteriores = new FacturasVenta();
                        FacturasVentaSaldosAnteriores.IdResoluciones = IdResoluciones;
                        FacturasVentaSaldosAnteriores.IdUsuarios = IdUsuarios;

                        FacturasVentaSaldosAnteriores.FechaFinal = txtFechaInicial.Value.Date.AddDays(-1);

                        FacturasVentaSaldosAnteriores.IdFormaPago = Convert.ToInt32(Enumeradores.FormasPago.Contado);

                        // Cash and credit sales before the start date are summed into separate
                        // totals, as in the current period.
                        FacturasVentaSaldosAnteriores.ConsultarFacturasVentaXMedioPagoXFormaPago();

                        TotalFacturasVentaContadoSaldosAnteriores = 0;

                        for (int i = 0; i < FacturasVentaSaldosAnteriores.DT.Rows.Count; i++)
                        {
                            TotalFacturasVentaContadoSaldosAnteriores = TotalFacturasVentaContadoSaldosAnteriores + Convert.ToDecimal(FacturasVentaSaldosAnteriores.DT.Rows[i]["Valor"]);
                        }

                        FacturasVentaSaldosAnteriores.IdFormaPago = Convert.ToInt32(Enumeradores.FormasPago.Credito);

                        FacturasVentaSaldosAnteriores.ConsultarFacturasVentaXMedioPagoXFormaPago();

                        TotalFacturasVentaCreditoSaldosAnteriores = 0;

                        for (int i = 0; i < FacturasVentaSaldosAnteriores.DT.Rows.Count; i++)
                        {
                            TotalFacturasVentaCreditoSaldosAnteriores = TotalFacturasVentaCreditoSaldosAnteriores + Convert.ToDecimal(FacturasVentaSaldosAnteriores.DT.Rows[i]["Valor"]);
                        }

                        // Runs on the object still set to the credit payment form, matching the
                        // current-period returns query.
                        FacturasVentaSaldosAnteriores.ConsultarCEDevoluciones();

                        TotalNotasCreditoDevolucionesSaldosAnteriores = 0;

                        for (int i = 0; i < FacturasVentaSaldosAnteriores.DT.Rows.Count; i++)
                        {
                            TotalNotasCreditoDevolucionesSaldosAnteriores = TotalNotasCreditoDevolucionesSaldosAnteriores + Convert.ToDecimal(FacturasVentaSaldosAnteriores.DT.Rows[i]["Valor"]);
                        }

                        // A fresh instance again drops resolutions and payment form before the
                        // layaway query, as in the current period.
                        FacturasVentaSaldosAnteriores = new FacturasVenta();

                        FacturasVentaSaldosAnteriores.IdUsuarios = IdUsuarios;
                        FacturasVentaSaldosAnteriores.FechaFinal = txtFechaInicial.Value.Date.AddDays(-1);

                        FacturasVentaSaldosAnteriores.ConsultarApartadosXMedioPago();

                        TotalAbonosApartadosSaldosAnteriores = 0;

                        for (int i = 0; i < FacturasVentaSaldosAnteriores.DT.Rows.Count; i++)
                        {
                            TotalAbonosApartadosSaldosAnteriores = TotalAbonosApartadosSaldosAnteriores + Convert.ToDecimal(FacturasVentaSaldosAnteriores.DT.Rows[i]["Valor"]);
                        }

                        // Another fresh instance so the other-income query takes only users and
                        // the end date.
                        FacturasVentaSaldosAnteriores = new FacturasVenta();

                        FacturasVentaSaldosAnteriores.IdUsuarios = IdUsuarios;
                        FacturasVentaSaldosAnteriores.FechaFinal = txtFechaInicial.Value.Date.AddDays(-1);

                        FacturasVentaSaldosAnteriores.ConsultarCIOtrosIngresosXConcepto();

                        TotalOtrosIngresosXConceptoSaldosAnteriores = 0;

                        for (int i = 0; i < FacturasVentaSaldosAnteriores.DT.Rows.Count; i++)
                        {
                            TotalOtrosIngresosXConceptoSaldosAnteriores = TotalOtrosIngresosXConceptoSaldosAnteriores + Convert.ToDecimal(FacturasVentaSaldosAnteriores.DT.Rows[i]["Valor"]);
                        }

                        Vales ValesSaldosAnteriores = new Vales();

                        ValesSaldosAnteriores.IdUsuarios = IdUsuarios;
                        ValesSaldosAnteriores.FechaFinal = txtFechaInicial.Value.Date.AddDays(-1);

                        ValesSaldosAnteriores.ConsultarValesXMedioPago();

                        TotalValesSaldosAnteriores = 0;

                        for (int i = 0; i < ValesSaldosAnteriores.DT.Rows.Count; i++)
                        {
                            TotalValesSaldosAnteriores = TotalValesSaldosAnteriores + Convert.ToDecimal(ValesSaldosAnteriores.DT.Rows[i]["Valor"]);
                        }

                        // Reuses the purchase resolution ids built after all purchase resolutions
                        // were selected above.
                        FacturasCompraSaldosAnteriores = new FacturasCompra();

                        FacturasCompraSaldosAnteriores.IdResoluciones = IdResolucionesFC;
                        FacturasCompraSaldosAnteriores.IdUsuarios = IdUsuarios;

                        FacturasCompraSaldosAnteriores.FechaFinal = txtFechaInicial.Value.Date.AddDays(-1);

                        FacturasCompraSaldosAnteriores.IdFormaPago = Convert.ToInt32(Enumeradores.FormasPago.Contado);

                        FacturasCompraSaldosAnteriores.ConsultarFacturasCompraXMedioPagoXFormaPago();

                        TotalFacturasCompraContadoSaldosAnteriores = 0;

                        for (int i = 0; i < FacturasCompraSaldosAnteriores.DT.Rows.Count; i++)
                        {
                            TotalFacturasCompraContadoSaldosAnteriores = TotalFacturasCompraContadoSaldosAnteriores + Convert.ToDecimal(FacturasCompraSaldosAnteriores.DT.Rows[i]["Valor"]);
                        }

                        FacturasCompraSaldosAnteriores.IdFormaPago = Convert.ToInt32(Enumeradores.FormasPago.Credito);

                        FacturasCompraSaldosAnteriores.ConsultarFacturasCompraXMedioPagoXFormaPago();

                        TotalFacturasCompraCreditoSaldosAnteriores = 0;

                        for (int i = 0; i < FacturasCompraSaldosAnteriores.DT.Rows.Count; i++)
                        {
                            TotalFacturasCompraCreditoSaldosAnteriores = TotalFacturasCompraCreditoSaldosAnteriores + Convert.ToDecimal(FacturasCompraSaldosAnteriores.DT.Rows[i]["Valor"]);
                        }

                        // A fresh instance for the expense query, filtered by users and the end
                        // date.
                        CESaldosAnteriores = new CE();

                        CESaldosAnteriores.IdUsuarios = IdUsuarios;
                        CESaldosAnteriores.FechaFinal = txtFechaInicial.Value.Date.AddDays(-1);

                        CESaldosAnteriores.ConsultarCEGastosXConcepto();

                        TotalCEGastosXConceptoSaldosAnteriores = 0;

                        for (int i = 0; i < CESaldosAnteriores.DT.Rows.Count; i++)
                        {
                            TotalCEGastosXConceptoSaldosAnteriores = TotalCEGastosXConceptoSaldosAnteriores + Convert.ToDecimal(CESaldosAnteriores.DT.Rows[i]["Valor"]);
                        }
                    }
                    #endregion

                    // Income is cash sales, credit sales, layaway payments, vouchers and other
                    // income. Expenses are cash purchases, credit purchases, grouped expenses and
                    // returns. Both are rounded to two decimals.
                    lblTotalIngresos.Text = Decimal.Round(TotalFacturasVentaContado + TotalFacturasVentaCredito + TotalAbonosApartados + TotalVales + TotalOtrosIngresosXConcepto, 2).ToString("N");
                    lblTotalEgresos.Text = Decimal.Round(TotalFacturasCompraContado + TotalFacturasCompraCredito + TotalCEGastosXConcepto + TotalNotasCreditoDevoluciones, 2).ToString("N");
                    // Parses the two formatted labels back with the current culture, whose parsing
                    // accepts group separators, and shows the difference in parentheses. For
                    // example, income 1,500.00 and expenses 2,000.00 give "( -500.00 )".
                    lblTotalIngresosMenosEgresos.Text = "( " + Decimal.Round((Convert.ToDecimal(lblTotalIngresos.Text) - Convert.ToDecimal(lblTotalEgresos.Text)), 2).ToString("N") + " )";

                    // Despite the names, these two hold the totals from before the start date, not
                    // the current period's; they are zero when no start date is set.
                    Decimal TotalIngresos = Decimal.Round(TotalFacturasVentaContadoSaldosAnteriores + TotalFacturasVentaCreditoSaldosAnteriores + TotalAbonosApartadosSaldosAnteriores + TotalValesSaldosAnteriores + TotalOtrosIngresosXConceptoSaldosAnteriores, 2);
                    Decimal TotalEgresos = Decimal.Round(TotalFacturasCompraContadoSaldosAnteriores + TotalFacturasCompraCreditoSaldosAnteriores + TotalCEGastosXConceptoSaldosAnteriores + TotalNotasCreditoDevolucionesSaldosAnteriores, 2);

                    // Opening balance equals earlier income minus earlier expenses. For example,
                    // 3,000 in and 2,000 out before the start date gives 1,000.00.
                    Decimal SaldoInicial = Decimal.Round(TotalIngresos - TotalEgresos, 2);

                    lblTotalSaldoInicial.Text = SaldoInicial.ToString("N");

                    // Cash on hand is the opening balance plus current income minus current
                    // expenses, computed from the unrounded totals and rounded once. For example,
                    // an opening balance of 1,000 with income of 1,500 and expenses of 2,000 gives
                    // 500.00.
                    lblTotalEnCaja.Text = Decimal.Round(SaldoInicial + (TotalFacturasVentaContado + TotalFacturasVentaCredito + TotalAbonosApartados + TotalVales + TotalOtrosIngresosXConcepto - (TotalFacturasCompraContado + TotalFacturasCompraCredito + TotalCEGastosXConcepto + TotalNotasCreditoDevoluciones)), 2).ToString("N");
                }

                catch (Exception ex)
                {
                    // Any failure in a query, a conversion or the parsing of a label ends the
                    // report here. Labels and globals keep whatever was set before the failure.
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }
        #endregion
    }
    #endregion
}
