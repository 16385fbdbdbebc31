/*
 * Handles the save button of a payment voucher entry form: it validates the five concept lines,
 * the payment methods, the cheque data, the payee and the invoices, then stores a header record
 * and one detail record per filled line, shows the printed voucher, and clears the form. Checks
 * run as a chain of nested ifs that share one Error string and one control to focus, so only the
 * first failing rule is reported and later rules are not evaluated. Saving uses the CE and
 * CEDetalle objects from Logica: the header is inserted first so its generated id can be stamped
 * on every detail row and passed to the report query. Any exception anywhere in the handler ends
 * up in a single catch that only shows its message.
 */
using FacturacionWindows.Utilidades;

using Logica;
using Microsoft.Reporting.WinForms;
using System;
using System.Windows.Forms;

namespace FacturacionWindows
{
    public partial class IngresarCE : FormBase
    {
        // CE
        private void btnGuardar_Click(object sender, EventArgs e)
        {
            // The whole handler runs inside the IDisposable returned by UsageMonitor.Enter, so the
            // monitored scope is closed on every exit path, including the early message-box
            // returns and the catch below.
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnGuardar"))
            {
                // One try covers validation, the database inserts and the report loading; a parse
                // error in any text box or a failing query lands in the catch at the end instead
                // of crashing the form.
                try
                {
                    // Error stays empty while every rule passes; each branch tests Error.Length ==
                    // 0 or Error == "" before going on, so the first message written is the one
                    // the user sees.
                    string Error = "";
                    // Holds the text box to focus when the failing rule is about typed input; the
                    // branches that show Error use it to put the cursor where the user must type.
                    TextBox txtFoco = null;
                    // Used instead of txtFoco when the missing value is chosen through a search
                    // button rather than typed, as with the payee lookup.
                    Button btnFoco = null;
                    bool Exacto = true;

                    //Verifico que si hay Concepto Contable, también haya Valor
                    if (ddlConceptosContables1.SelectedValue.ToString() != "-1" ||
                        ddlConceptosContables2.SelectedValue.ToString() != "-1" ||
                        ddlConceptosContables3.SelectedValue.ToString() != "-1" ||
                        ddlConceptosContables4.SelectedValue.ToString() != "-1" ||
                        ddlConceptosContables5.SelectedValue.ToString() != "-1")
                    {
                        // This runs only when at least one of the five concept lists has something
                        // other than "-1" selected; with all five at "-1" the outer else asks for
                        // a concept and focuses the first concept search button.
                        if (ddlConceptosContables1.SelectedValue.ToString() != "-1" && Exacto == true)
                            if (txtValor1.Text.Trim().Length == 0 && Exacto == true)
                            {
                                Error = "Si seleccionó un Concepto en el item 1 el Valor es requerido.";
                                txtFoco = txtValor1;
                                Exacto = false;
                            }
                        if (ddlConceptosContables2.SelectedValue.ToString() != "-1" && Exacto == true)
                            if (txtValor2.Text.Trim().Length == 0 && Exacto == true)
                            {
                                Error = "Si seleccionó un Concepto en el item 2 el Valor es requerido.";
                                txtFoco = txtValor2;
                                Exacto = false;
                            }
                        if (ddlConceptosContables3.SelectedValue.ToString() != "-1" && Exacto == true)
                            if (txtValor3.Text.Trim().Length == 0 && Exacto == true)
                            {
                                Error = "Si seleccionó un Concepto en el item 3 el Valor es requerido.";
                                txtFoco = txtValor3;
                                Exacto = false;
                            }
                        if (ddlConceptosContables4.SelectedValue.ToString() != "-1" && Exacto == true)
                            if (txtValor4.Text.Trim().Length == 0 && Exacto == true)
                            {
                                Error = "Si seleccionó un Concepto en el item 4 el Valor es requerido.";
                                txtFoco = txtValor4;
                                Exacto = false;
                            }
                        if (ddlConceptosContables5.SelectedValue.ToString() != "-1" && Exacto == true)
                            if (txtValor5.Text.Trim().Length == 0 && Exacto == true)
                            {
                                Error = "Si seleccionó un Concepto en el item 5 el Valor es requerido.";
                                txtFoco = txtValor5;
                                Exacto = false;
                            }
                        // All concept lines that have a concept also have a value at this point,
                        // so the payment breakdown is checked next.
                        if (Error.Length == 0)
                        {
                            //Verifico que haya alguna Forma de Pago seleccionada
                            if (txtEfectivo.Text.Trim().Length > 0 ||
                                txtVisaCredito.Text.Trim().Length > 0 ||
                                txtCuentaCuatro.Text.Trim().Length > 0 ||
                                txtCuentaDos.Text.Trim().Length > 0 ||
                                txtCuentaUno.Text.Trim().Length > 0 ||
                                txtFalabellaCredito.Text.Trim().Length > 0 ||
                                txtFalabellaDebito.Text.Trim().Length > 0 ||
                                txtNequi.Text.Trim().Length > 0 ||
                                txtCuentaTres.Text.Trim().Length > 0 ||
                                txtDaviPlata.Text.Trim().Length > 0 ||
                                txtCodensaCredito.Text.Trim().Length > 0 ||
                                txtCuentaCinco.Text.Trim().Length > 0 ||
                                txtBonosSodexho.Text.Trim().Length > 0 ||
                                txtBonosBigPass.Text.Trim().Length > 0 ||
                                txtBonosRegalo.Text.Trim().Length > 0 ||
                                txtValorCheque.Text.Trim().Length > 0)
                            {
                                // Cheque details are demanded only when the cheque box is ticked,
                                // checking value, then number, then branch, and stopping at the
                                // first empty one; the payment-method test above already passes if
                                // the cheque value alone is filled.
                                if (chkUsarCheque.Checked == true)
                                {
                                    if (txtValorCheque.Text.Trim().Length == 0)
                                    {
                                        Error = "EL Valor del Cheque es requerido.";
                                        txtFoco = txtValorCheque;
                                    }
                                    else if (txtNumCheque.Text.Trim().Length == 0)
                                    {
                                        Error = "El Número de Cheque es requerido.";
                                        txtFoco = txtNumCheque;
                                    }
                                    else if (txtSucursalCheque.Text.Trim().Length == 0)
                                    {
                                        Error = "La Sucursal del Banco es requerido.";
                                        txtFoco = txtSucursalCheque;
                                    }
                                }
                                // Reached with Error set only by the cheque checks, whose else
                                // focuses txtFoco, which every cheque branch assigns.
                                if (Error.Length == 0)
                                {
                                    //Verifico que si hay aplicado a, haya Número de Identidad (Cliente, Proveedor o Empleado)
                                    if (ddlTipoPagadoA.Text.Split('.')[0] != Convert.ToInt32(Enumeradores.TiposRecibidoDe.Ninguno).ToString())
                                    {
                                        // Employee, supplier and client payees must be picked from
                                        // ddlPagadoA, where "-1" means nothing picked; the error
                                        // focuses the search button that fills that list.
                                        if (ddlTipoPagadoA.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.TiposPagadoA.Empleado).ToString())
                                        {
                                            if (ddlPagadoA.SelectedValue.ToString() == "-1")
                                            {
                                                Error = "El Empleado que firma el Comprobante de Egreso es requerido.";
                                                btnFoco = btnBuscarPagadoA;
                                            }
                                        }
                                        else if (ddlTipoPagadoA.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.TiposPagadoA.Proveedor).ToString())
                                        {
                                            if (ddlPagadoA.SelectedValue.ToString() == "-1")
                                            {
                                                Error = "El Proveedor que firma el Comprobante de Egreso es requerido.";
                                                btnFoco = btnBuscarPagadoA;
                                            }
                                        }
                                        else if (ddlTipoPagadoA.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.TiposPagadoA.Cliente).ToString())
                                        {
                                            if (ddlPagadoA.SelectedValue.ToString() == "-1")
                                            {
                                                Error = "El Cliente que firma el Comprobante de Egreso es requerido.";
                                                btnFoco = btnBuscarPagadoA;
                                            }
                                        }
                                        else if (ddlTipoPagadoA.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.TiposPagadoA.Otro).ToString())
                                        {
                                            // For the Otro type there is no list entry, so the
                                            // identity number and then the name must be typed, and
                                            // the first empty one gets the focus.
                                            if (txtNumIdentidadOtro.Text.Trim().Length == 0)
                                            {
                                                Error = "El Número de Identidad de quien firma el Comprobante de Egreso es requerido.";
                                                txtFoco = txtNumIdentidadOtro;
                                            }
                                            else
                                                if (txtPagadoAOtro.Text.Trim().Length == 0)
                                            {
                                                Error = "El Nombre de quien firma el Comprobante de Egreso es requerido.";
                                                txtFoco = txtPagadoAOtro;
                                            }
                                        }

                                    }
                                    // From here on every payment box is known to hold either
                                    // nothing or text that must parse as a decimal.
                                    if (Error.Length == 0)
                                    {
                                        //Verifico que el Valor total sea igual a la suma de todos los medios de pago
                                        decimal Efectivo = 0,
                                                VisaCredito = 0,
                                                CuentaCuatro = 0,
                                                CuentaDos = 0,
                                                CuentaUno = 0,
                                                FalabellaCredito = 0,
                                                FalabellaDebito = 0,
                                                Nequi = 0,
                                                CuentaTres = 0,
                                                DaviPlata = 0,
                                                CodensaCredito = 0,
                                                CuentaCinco = 0,
                                                BonosSodexho = 0,
                                                BonosBigPass = 0,
                                                BonosRegalo = 0,
                                                ValorCheque = 0;

                                        // Each payment box is parsed only when it has text, so
                                        // empty boxes count as zero in the sum below; text that is
                                        // not a number makes Convert.ToDecimal throw, which the
                                        // outer catch reports.
                                        if (txtEfectivo.Text.Trim().Length != 0)
                                            Efectivo = Convert.ToDecimal(txtEfectivo.Text);
                                        if (txtVisaCredito.Text.Trim().Length != 0)
                                            VisaCredito = Convert.ToDecimal(txtVisaCredito.Text);
                                        if (txtCuentaCuatro.Text.Trim().Length != 0)
                                            CuentaCuatro = Convert.ToDecimal(txtCuentaCuatro.Text);
                                        if (txtCuentaDos.Text.Trim().Length != 0)
                                            CuentaDos = Convert.ToDecimal(txtCuentaDos.Text);
                                        if (txtCuentaUno.Text.Trim().Length != 0)
                                            CuentaUno = Convert.ToDecimal(txtCuentaUno.Text);
                                        if (txtFalabellaCredito.Text.Trim().Length != 0)
                                            FalabellaCredito = Convert.ToDecimal(txtFalabellaCredito.Text);
                                        if (txtFalabellaDebito.Text.Trim().Length != 0)
                                            FalabellaDebito = Convert.ToDecimal(txtFalabellaDebito.Text);
                                        if (txtNequi.Text.Trim().Length != 0)
                                            Nequi = Convert.ToDecimal(txtNequi.Text);
                                        if (txtCuentaTres.Text.Trim().Length != 0)
                                            CuentaTres = Convert.ToDecimal(txtCuentaTres.Text);
                                        if (txtDaviPlata.Text.Trim().Length != 0)
                                            DaviPlata = Convert.ToDecimal(txtDaviPlata.Text);
                                        if (txtCodensaCredito.Text.Trim().Length != 0)
                                            CodensaCredito = Convert.ToDecimal(txtCodensaCredito.Text);
                                        if (txtCuentaCinco.Text.Trim().Length != 0)
                                            CuentaCinco = Convert.ToDecimal(txtCuentaCinco.Text);
                                        if (txtBonosSodexho.Text.Trim().Length != 0)
                                            BonosSodexho = Convert.ToDecimal(txtBonosSodexho.Text);
                                        if (txtBonosBigPass.Text.Trim().Length != 0)
                                            BonosBigPass = Convert.ToDecimal(txtBonosBigPass.Text);
                                        if (txtBonosRegalo.Text.Trim().Length != 0)
                                            BonosRegalo = Convert.ToDecimal(txtBonosRegalo.Text);
                                        if (txtValorCheque.Text.Trim().Length != 0)
                                            ValorCheque = Convert.ToDecimal(txtValorCheque.Text);

                                        // The voucher total must equal the sum of all sixteen
                                        // payment amounts exactly; for example, a total of 100000
                                        // with 60000 cash and 40000 Nequi passes, while 60000 and
                                        // 30000 shows the mismatch message and focuses the cash
                                        // box. An empty total box makes Convert.ToDecimal throw.
                                        if (Convert.ToDecimal(txtTotal.Text) == (Efectivo + ValorCheque + VisaCredito + CuentaCuatro + CuentaDos + CuentaUno + FalabellaCredito + FalabellaDebito + Nequi + CuentaTres + DaviPlata + CodensaCredito + CuentaCinco + BonosSodexho + BonosBigPass + BonosRegalo))
                                        {
                                            //Verifico que si es un Provedor, las facturas seleccionadas correspondan a ese proveedor
                                            if (ddlTipoPagadoA.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.TiposPagadoA.Proveedor).ToString())
                                            {
                                                // The invoice-to-supplier check applies only when
                                                // the payee type is Proveedor; for other payee types
                                                // invoices are not matched against the payee.
                                                FacturasCompra eFactura = new FacturasCompra();
                                                // One FacturasCompra object serves all five lines:
                                                // Id is set, the query is run, and DT is read right
                                                // after, so each comparison uses the rows of the
                                                // invoice just queried.
                                                if (ddlFacturasCompra1.SelectedValue.ToString() != "-1" && Error == "")
                                                {
                                                    eFactura.Id = Convert.ToInt32(ddlFacturasCompra1.SelectedValue.ToString());
                                                    eFactura.ConsultarFacturasCompra();
                                                    // The IdProveedor of the first returned row is
                                                    // compared as text with the supplier picked in
                                                    // ddlPagadoA; a mismatch stops the chain with a
                                                    // message naming the line.
                                                    if (eFactura.DT.Rows[0]["IdProveedor"].ToString() != ddlPagadoA.SelectedValue.ToString())
                                                    {
                                                        Error = "LA FACTURA DEL ITEM 1 NO CORRESPONDE AL PROVEEDOR SELECCIONADO.";
                                                    }
                                                }
                                                if (ddlFacturasCompra2.SelectedValue.ToString() != "-1" && Error == "")
                                                {
                                                    eFactura.Id = Convert.ToInt32(ddlFacturasCompra2.SelectedValue.ToString());
                                                    eFactura.ConsultarFacturasCompra();
                                                    if (eFactura.DT.Rows[0]["IdProveedor"].ToString() != ddlPagadoA.SelectedValue.ToString())
                                                    {
                                                        Error = "LA FACTURA DEL ITEM 2 NO CORRESPONDE AL PROVEEDOR SELECCIONADO.";
                                                    }
                                                }
                                                if (ddlFacturasCompra3.SelectedValue.ToString() != "-1" && Error == "")
                                                {
                                                    eFactura.Id = Convert.ToInt32(ddlFacturasCompra3.SelectedValue.ToString());
                                                    eFactura.ConsultarFacturasCompra();
                                                    if (eFactura.DT.Rows[0]["IdProveedor"].ToString() != ddlPagadoA.SelectedValue.ToString())
                                                    {
                                                        Error = "LA FACTURA DEL ITEM 3 NO CORRESPONDE AL PROVEEDOR SELECCIONADO.";
                                                    }
                                                }
                                                if (ddlFacturasCompra4.SelectedValue.ToString() != "-1" && Error == "")
                                                {
                                                    eFactura.Id = Convert.ToInt32(ddlFacturasCompra4.SelectedValue.ToString());
                                                    eFactura.ConsultarFacturasCompra();
                                                    if (eFactura.DT.Rows[0]["IdProveedor"].ToString() != ddlPagadoA.SelectedValue.ToString())
                                                    {
                                                        Error = "LA FACTURA DEL ITEM 4 NO CORRESPONDE AL PROVEEDOR SELECCIONADO.";
                                                    }
                                                }
                                                if (ddlFacturasCompra5.SelectedValue.ToString() != "-1" && Error == "")
                                                {
                                                    eFactura.Id = Convert.ToInt32(ddlFacturasCompra5.SelectedValue.ToString());
                                                    eFactura.ConsultarFacturasCompra();
                                                    if (eFactura.DT.Rows[0]["IdProveedor"].ToString() != ddlPagadoA.SelectedValue.ToString())
                                                    {
                                                        Error = "LA FACTURA DEL ITEM 5 NO CORRESPONDE AL PROVEEDOR SELECCIONADO.";
                                                    }
                                                }
                                            }

                                            // Each line's value may not exceed the balance shown
                                            // for its invoice; lines with no invoice selected
                                            // ("-1") are not limited by this rule.
                                            if (Error.Length == 0)
                                            {
                                                //Verifico que el Valor no sea mayor que el Saldo de la Factura seleccionada
                                                if (ddlFacturasCompra1.SelectedValue.ToString() != "-1" && Error == "")
                                                {
                                                    // Both the value and the balance box are parsed
                                                    // here, and equality is allowed: a value of 500
                                                    // against a balance of 500 passes, 501 fails.
                                                    if (Convert.ToDecimal(txtValor1.Text) > Convert.ToDecimal(txtTotalSaldoFactura1.Text))
                                                    {
                                                        Error = "El Valor del Item 1 no puede ser mayor al Saldo de la Factura de Venta seleccionada.";
                                                    }
                                                }
                                                if (ddlFacturasCompra2.SelectedValue.ToString() != "-1" && Error == "")
                                                {
                                                    if (Convert.ToDecimal(txtValor2.Text) > Convert.ToDecimal(txtTotalSaldoFactura2.Text))
                                                    {
                                                        Error = "El Valor del Item 2 no puede ser mayor al Saldo de la Factura de Venta seleccionada.";
                                                    }
                                                }
                                                if (ddlFacturasCompra3.SelectedValue.ToString() != "-1" && Error == "")
                                                {
                                                    if (Convert.ToDecimal(txtValor3.Text) > Convert.ToDecimal(txtTotalSaldoFactura3.Text))
                                                    {
                                                        Error = "El Valor del Item 3 no puede ser mayor al Saldo de la Factura de Venta seleccionada.";
                                                    }
                                                }
                                                if (ddlFacturasCompra4.SelectedValue.ToString() != "-1" && Error == "")
                                                {
                                                    if (Convert.ToDecimal(txtValor4.Text) > Convert.ToDecimal(txtTotalSaldoFactura4.Text))
                                                    {
                                                        Error = "El Valor del Item 4 no puede ser mayor al Saldo de la Factura de Venta seleccionada.";
                                                    }
                                                }
                                                if (ddlFacturasCompra5.SelectedValue.ToString() != "-1" && Error == "")
                                                {
                                                    if (Convert.ToDecimal(txtValor5.Text) > Convert.ToDecimal(txtTotalSaldoFactura5.Text))
                                                    {
                                                        Error = "El Valor del Item 5 no puede ser mayor al Saldo de la Factura de Venta seleccionada.";
                                                    }
                                                }
                                                if (Error.Length == 0)
                                                {
                                                    //Verifico que no haya dos facturas repetidas
                                                    if (ddlFacturasCompra1.SelectedValue.ToString() != "-1" && Error == "")
                                                    {
                                                        if (ddlFacturasCompra1.SelectedValue.ToString() == ddlFacturasCompra2.SelectedValue.ToString() || ddlFacturasCompra1.SelectedValue.ToString() == ddlFacturasCompra3.SelectedValue.ToString() || ddlFacturasCompra1.SelectedValue.ToString() == ddlFacturasCompra4.SelectedValue.ToString() || ddlFacturasCompra1.SelectedValue.ToString() == ddlFacturasCompra5.SelectedValue.ToString())
                                                        {
                                                            Error = "La Factura del Item 1 ya está siendo usada en este Comprobante de Egreso.";
                                                        }
                                                    }
                                                    if (ddlFacturasCompra2.SelectedValue.ToString() != "-1" && Error == "")
                                                    {
                                                        if (ddlFacturasCompra2.SelectedValue.ToString() == ddlFacturasCompra3.SelectedValue.ToString() || ddlFacturasCompra2.SelectedValue.ToString() == ddlFacturasCompra4.SelectedValue.ToString() || ddlFacturasCompra2.SelectedValue.ToString() == ddlFacturasCompra5.SelectedValue.ToString())
                                                        {
                                                            Error = "La Factura del Item 2 ya está siendo usada en este Comprobante de Egreso.";
                                                        }
                                                    }
                                                    if (ddlFacturasCompra3.SelectedValue.ToString() != "-1" && Error == "")
                                                    {
                                                        if (ddlFacturasCompra3.SelectedValue.ToString() == ddlFacturasCompra4.SelectedValue.ToString() || ddlFacturasCompra3.SelectedValue.ToString() == ddlFacturasCompra5.SelectedValue.ToString())
                                                        {
                                                            Error = "La Factura del Item 3 ya está siendo usada en este Comprobante de Egreso.";
                                                        }
                                                    }
                                                    if (ddlFacturasCompra4.SelectedValue.ToString() != "-1" && Error == "")
                                                    {
                                                        if (ddlFacturasCompra4.SelectedValue.ToString() == ddlFacturasCompra5.SelectedValue.ToString())
                                                        {
                                                            Error = "La Factura del Item 4 ya está siendo usada en este Comprobante de Egreso.";
                                                        }
                                                    }
                                                    // All rules have passed; from here the header and
                                                    // its detail rows are written and nothing in this
                                                    // method undoes an insert if a later step throws.
                                                    if (Error.Length == 0)
                                                    {
                                                        //Guardo el CE
                                                        CE eCE = new CE();
                                                        // The company comes from the global profile rather
                                                        // than the form, so the voucher belongs to whichever
                                                        // company profile is active.
                                                        eCE.IdEmpresa = VariablesGlobales.IdEmpresaPerfil;
                                                        // The next voucher number is asked for before the
                                                        // insert and stored as text.
                                                        eCE.Numero = eCE.ConsultarCEProximoNum().ToString();
                                                        // The form only supplies a day, so the current hour,
                                                        // minute and second are added to it; for a date read
                                                        // as midnight and a clock at 14:05:09, the stored
                                                        // time is 14:05:09 on that date.
                                                        eCE.Fecha = (Convert.ToDateTime(txtFecha.Text)).AddHours(DateTime.Now.Hour).AddMinutes(DateTime.Now.Minute).AddSeconds(DateTime.Now.Second);
                                                        // Cheque number, bank account, branch and date are
                                                        // stored only when the cheque box is ticked; the
                                                        // bank account list value must parse as an int.
                                                        if (chkUsarCheque.Checked == true)
                                                        {
                                                            eCE.NumCheque = txtNumCheque.Text;
                                                            eCE.ValorCheque = Convert.ToDecimal(txtValorCheque.Text);
                                                            eCE.IdCuentaBancoCheque = Convert.ToInt32(ddlCuentaBancoCheque.SelectedValue.ToString());
                                                            eCE.SucursalCheque = txtSucursalCheque.Text;
                                                            eCE.FechaCheque = Convert.ToDateTime(txtFechaCheque.Text);
                                                        }
                                                        // Cash is copied to the header only when typed, so
                                                        // an empty box leaves Efectivo at whatever the CE
                                                        // object holds by default.
                                                        if (txtEfectivo.Text.Trim().Length > 0) eCE.Efectivo = Convert.ToDecimal(txtEfectivo.Text);
                                                        // Debit total groups three of the parsed amounts:
                                                        // with CuentaCuatro 10000, CuentaUno 20000 and
                                                        // FalabellaDebito 0 it is 30000. The local decimals
                                                        // are used, so empty boxes add zero.
                                                        eCE.TDebito = CuentaCuatro + CuentaUno + FalabellaDebito;
                                                        // Credit total groups the eight remaining card and
                                                        // wallet amounts, cash, cheque and vouchers being
                                                        // kept out of it.
                                                        eCE.TCredito = VisaCredito + CuentaDos + FalabellaCredito + Nequi + CuentaTres + DaviPlata + CodensaCredito + CuentaCinco;
                                                        // Voucher total adds the three bonus amounts;
                                                        // together with cash, cheque, debit and credit these
                                                        // cover the same sixteen amounts checked against the
                                                        // total.
                                                        eCE.TBonos = BonosSodexho + BonosBigPass + BonosRegalo;
                                                        if (txtVisaCredito.Text.Trim().Length != 0) eCE.VisaCredito = Convert.ToDecimal(txtVisaCredito.Text);
                                                        if (txtCuentaCuatro.Text.Trim().Length != 0) eCE.CuentaCuatro = Convert.ToDecimal(txtCuentaCuatro.Text);
                                                        if (txtCuentaDos.Text.Trim().Length != 0) eCE.CuentaDos = Convert.ToDecimal(txtCuentaDos.Text);
                                                        if (txtCuentaUno.Text.Trim().Length != 0) eCE.CuentaUno = Convert.ToDecimal(txtCuentaUno.Text);
                                                        if (txtFalabellaCredito.Text.Trim().Length != 0) eCE.FalabellaCredito = Convert.ToDecimal(txtFalabellaCredito.Text);
                                                        if (txtFalabellaDebito.Text.Trim().Length != 0) eCE.FalabellaDebito = Convert.ToDecimal(txtFalabellaDebito.Text);
                                                        if (txtNequi.Text.Trim().Length != 0) eCE.Nequi = Convert.ToDecimal(txtNequi.Text);
                                                        if (txtCuentaTres.Text.Trim().Length != 0) eCE.CuentaTres = Convert.ToDecimal(txtCuentaTres.Text);
                                                        if (txtDaviPlata.Text.Trim().Length != 0) eCE.DaviPlata = Convert.ToDecimal(txtDaviPlata.Text);
                                                        if (txtCodensaCredito.Text.Trim().Length != 0) eCE.CodensaCredito = Convert.ToDecimal(txtCodensaCredito.Text);
                                                        if (txtCuentaCinco.Text.Trim().Length != 0) eCE.CuentaCinco = Convert.ToDecimal(txtCuentaCinco.Text);
                                                        if (txtBonosSodexho.Text.Trim().Length != 0) eCE.BonosSodexho = Convert.ToDecimal(txtBonosSodexho.Text);
                                                        if (txtBonosBigPass.Text.Trim().Length != 0) eCE.BonosBigPass = Convert.ToDecimal(txtBonosBigPass.Text);
                                                        if (txtBonosRegalo.Text.Trim().Length != 0) eCE.BonosRegalo = Convert.ToDecimal(txtBonosRegalo.Text);
                                                        if (txtValorCheque.Text.Trim().Length != 0) eCE.ValorCheque = Convert.ToDecimal(txtValorCheque.Text);
                                                        // The preparer must be a real selection, since its
                                                        // value is converted without a "-1" check, while
                                                        // reviewer, approver and bookkeeper are stored only
                                                        // when chosen.
                                                        eCE.IdEmpleadoElaboro = Convert.ToInt32(ddlEmpleadosElaboro.SelectedValue);
                                                        if (ddlEmpleadosReviso.SelectedValue.ToString() != "-1") eCE.IdEmpleadoReviso = Convert.ToInt32(ddlEmpleadosReviso.SelectedValue);
                                                        if (ddlEmpleadosAprobo.SelectedValue.ToString() != "-1") eCE.IdEmpleadoAprobo = Convert.ToInt32(ddlEmpleadosAprobo.SelectedValue);
                                                        if (ddlEmpleadosContabilizo.SelectedValue.ToString() != "-1") eCE.IdEmpleadoContabilizo = Convert.ToInt32(ddlEmpleadosContabilizo.SelectedValue);
                                                        // The payee type id is parsed from the same
                                                        // number-before-the-dot prefix used in validation,
                                                        // so the list text must always start with an
                                                        // integer.
                                                        eCE.IdTipoPagadoA = Convert.ToInt32(ddlTipoPagadoA.Text.Split('.')[0]);
                                                        // Employee, supplier and client payees store the
                                                        // picked list id; any other non-Ninguno type stores
                                                        // the typed identity type, number and name instead.
                                                        if (ddlTipoPagadoA.Text.Split('.')[0] != Convert.ToInt32(Enumeradores.TiposPagadoA.Ninguno).ToString())
                                                        {
                                                            if (ddlTipoPagadoA.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.TiposPagadoA.Proveedor).ToString() || ddlTipoPagadoA.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.TiposPagadoA.Empleado).ToString() || ddlTipoPagadoA.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.TiposPagadoA.Cliente).ToString())
                                                            {
                                                                eCE.IdPagadoA = Convert.ToInt32(ddlPagadoA.SelectedValue);
                                                            }
                                                            else
                                                            {
                                                                eCE.IdTipoIdentidadOtro = Convert.ToInt32(ddlTiposIdentidadOtro.SelectedValue);
                                                                eCE.NunIdentidadOtro = txtNumIdentidadOtro.Text;
                                                                eCE.OtroPagadoA = txtPagadoAOtro.Text;
                                                            }
                                                        }
                                                        if (txtObservaciones.Text.Trim().Length > 0) eCE.Observaciones = txtObservaciones.Text;
                                                        // The stored total is the typed total, which the sum
                                                        // check has already matched against the payment
                                                        // amounts.
                                                        eCE.Total = Convert.ToDecimal(txtTotal.Text);
                                                        eCE.Anulado = false;
                                                        eCE.InicialFactura = false;
                                                        eCE.IdCiudad = Convert.ToInt32(ddlCiudades.SelectedValue);
                                                        eCE.IdUsuarioInserto = VariablesGlobales.IdUsuario;
                                                        eCE.IdUsuarioModifico = VariablesGlobales.IdUsuario;
                                                        if (ddlFacturasCompra1.SelectedValue.ToString() != "-1") eCE.IdFactura = Convert.ToInt32(ddlFacturasCompra1.SelectedValue);
                                                        // IngresarCE performs the insert, and IdGenerado is
                                                        // read afterwards, kept in a local because it is
                                                        // needed again for the report query.
                                                        eCE.IngresarCE();
                                                        int IdGenerado = eCE.IdGenerado;

                                                        //Guardo el detalle del CE
                                                        CEDetalle eCEDetalle = new CEDetalle();
                                                        // One CEDetalle object is reused for every line,
                                                        // with the header id and users set once and the line
                                                        // fields set before each insert.
                                                        eCEDetalle.IdCE = eCE.IdGenerado;
                                                        eCEDetalle.IdUsuarioInserto = VariablesGlobales.IdUsuario;
                                                        eCEDetalle.IdUsuarioModifico = VariablesGlobales.IdUsuario;
                                                        // A detail row is written only for lines whose
                                                        // concept is selected, so lines left at "-1" produce
                                                        // no row and the number of rows equals the number of
                                                        // filled lines.
                                                        if (ddlConceptosContables1.SelectedValue.ToString() != "-1")
                                                        {
                                                            // Every detail row is posted against the CajaGeneral
                                                            // account, whatever payment method was used.
                                                            eCEDetalle.IdCuenta = Convert.ToInt32(Enumeradores.CuentasPuc.CajaGeneral);
                                                            eCEDetalle.IdConceptoContable = Convert.ToInt32(ddlConceptosContables1.SelectedValue.ToString());
                                                            if (txtConcepto1.Text.Trim().Length > 0) eCEDetalle.Concepto = txtConcepto1.Text;
                                                            // The value text was checked non-empty for every
                                                            // line with a concept, so this parse sees typed
                                                            // text.
                                                            eCEDetalle.Valor = Convert.ToDecimal(txtValor1.Text);
                                                            if (ddlFacturasCompra1.SelectedValue.ToString() != "-1") eCEDetalle.IdFactura = Convert.ToInt32(ddlFacturasCompra1.SelectedValue.ToString());
                                                            eCEDetalle.IngresarCEDetalle();
                                                        }
                                                        if (ddlConceptosContables2.SelectedValue.ToString() != "-1")
                                                        {
                                                            eCEDetalle.IdCuenta = Convert.ToInt32(Enumeradores.CuentasPuc.CajaGeneral);
                                                            eCEDetalle.IdConceptoContable = Convert.ToInt32(ddlConceptosContables2.SelectedValue.ToString());
                                                            if (txtConcepto2.Text.Trim().Length > 0) eCEDetalle.Concepto = txtConcepto2.Text;
                                                            eCEDetalle.Valor = Convert.ToDecimal(txtValor2.Text);
                                                            if (ddlFacturasCompra2.SelectedValue.ToString() != "-1") eCEDetalle.IdFactura = Convert.ToInt32(ddlFacturasCompra2.SelectedValue.ToString());
                                                            eCEDetalle.IngresarCEDetalle();
                                                        }
                                                        if (ddlConceptosContables3.SelectedValue.ToString() != "-1")
                                                        {
                                                            eCEDetalle.IdCuenta = Convert.ToInt32(Enumeradores.CuentasPuc.CajaGeneral);
                                                            eCEDetalle.IdConceptoContable = Convert.ToInt32(ddlConceptosContables3.SelectedValue.ToString());
                                                            if (txtConcepto3.Text.Trim().Length > 0) eCEDetalle.Concepto = txtConcepto3.Text;
                                                            eCEDetalle.Valor = Convert.ToDecimal(txtValor3.Text);
                                                            if (ddlFacturasCompra3.SelectedValue.ToString() != "-1") eCEDetalle.IdFactura = Convert.ToInt32(ddlFacturasCompra3.SelectedValue.ToString());
                                                            eCEDetalle.IngresarCEDetalle();
                                                        }
                                                        if (ddlConceptosContables4.SelectedValue.ToString() != "-1")
                                                        {
                                                            eCEDetalle.IdCuenta = Convert.ToInt32(Enumeradores.CuentasPuc.CajaGeneral);
                                                            eCEDetalle.IdConceptoContable = Convert.ToInt32(ddlConceptosContables4.SelectedValue.ToString());
                                                            if (txtConcepto4.Text.Trim().Length > 0) eCEDetalle.Concepto = txtConcepto4.Text;
                                                            eCEDetalle.Valor = Convert.ToDecimal(txtValor4.Text);
                                                            if (ddlFacturasCompra4.SelectedValue.ToString() != "-1") eCEDetalle.IdFactura = Convert.ToInt32(ddlFacturasCompra4.SelectedValue.ToString());
                                                            eCEDetalle.IngresarCEDetalle();
                                                        }
                                                        if (ddlConceptosContables5.SelectedValue.ToString() != "-1")
                                                        {
                                                            eCEDetalle.IdCuenta = Convert.ToInt32(Enumeradores.CuentasPuc.CajaGeneral);
                                                            eCEDetalle.IdConceptoContable = Convert.ToInt32(ddlConceptosContables5.SelectedValue.ToString());
                                                            if (txtConcepto5.Text.Trim().Length > 0) eCEDetalle.Concepto = txtConcepto5.Text;
                                                            eCEDetalle.Valor = Convert.ToDecimal(txtValor5.Text);
                                                            if (ddlFacturasCompra5.SelectedValue.ToString() != "-1") eCEDetalle.IdFactura = Convert.ToInt32(ddlFacturasCompra5.SelectedValue.ToString());
                                                            eCEDetalle.IngresarCEDetalle();
                                                        }

                                                        // Shown after every detail insert has returned, so
                                                        // the user is told of success before the report is
                                                        // prepared.
                                                        MessageBox.Show("Comprobante de Egreso ingresado correctamente.");

                                                        string InicialesCliente = VariablesGlobales.InicialesCliente;
                                                        string ConnectionStringReportes;
                                                        // The report adapters are pointed at the same local
                                                        // or remote database the facturador is configured
                                                        // for.
                                                        if ((VariablesGlobales.AlcanceFacturador == 1)) //Alcance Facturador: 1, Local; 2, Remoto
                                                            ConnectionStringReportes = VariablesGlobales.ConnectionStringWindows;
                                                        else
                                                            ConnectionStringReportes = VariablesGlobales.ConnectionStringWindowsRemoto;

                                                        // The report definition for type "CE" is looked up;
                                                        // it is shown only when exactly one is found, and
                                                        // with zero or several the save still completes and
                                                        // only the preview is skipped.
                                                        Reportes eReporte = new Reportes();
                                                        eReporte.Tipo = "CE";
                                                        eReporte.ConsultarReportes();
                                                        if (eReporte.DT.Rows.Count == 1)
                                                        {
                                                            // Reset comes before loading so that the viewer
                                                            // starts from a new local report, and the data
                                                            // sources added below do not pile up on top of those
                                                            // from an earlier save.
                                                            rpvCE.Reset();
                                                            // The report file name comes from the Nombre column
                                                            // of the single matching row.
                                                            ReportViewerHelper.CargarReporte(rpvCE, eReporte.DT.Rows[0]["Nombre"].ToString());

                                                            // Both adapters must get the connection string
                                                            // before their Fill calls, otherwise they query the
                                                            // database their designer connection names.
                                                            consultarCEReporteTableAdapter.Connection.ConnectionString = ConnectionStringReportes;
                                                            consultarReportesDatosBasicosTableAdapter.Connection.ConnectionString = ConnectionStringReportes;

                                                            // A failed Fill is tried once more; a second failure
                                                            // propagates to the outer catch, after the voucher
                                                            // has already been saved.
                                                            try
                                                            {
                                                                this.consultarReportesDatosBasicosTableAdapter.Fill(this.dataSetCE.ConsultarReportesDatosBasicos, VariablesGlobales.IdUsuario);
                                                            }
                                                            catch (Exception)
                                                            {
                                                                this.consultarReportesDatosBasicosTableAdapter.Fill(this.dataSetCE.ConsultarReportesDatosBasicos, VariablesGlobales.IdUsuario);
                                                            }
                                                            // The data source names must match the dataset names
                                                            // in the report definition, or the viewer cannot
                                                            // bind the report's data.
                                                            ReportDataSource rdsConsultarReportesDatosBasicos = new ReportDataSource();
                                                            rdsConsultarReportesDatosBasicos.Name = "dataSetConsultarReportesDatosBasicos";
                                                            rdsConsultarReportesDatosBasicos.Value = dataSetCE.ConsultarReportesDatosBasicos;
                                                            rpvCE.LocalReport.DataSources.Add(rdsConsultarReportesDatosBasicos);
                                                            //Cargo el dataset del CE
                                                            try
                                                            {
                                                                // The voucher data is queried by the id just
                                                                // generated, so the preview shows the record that
                                                                // was inserted.
                                                                consultarCEReporteTableAdapter.Fill(dataSetCE.ConsultarCEReporte, IdGenerado);
                                                            }
                                                            catch (Exception)
                                                            {
                                                                consultarCEReporteTableAdapter.Fill(dataSetCE.ConsultarCEReporte, IdGenerado);
                                                            }
                                                            // The viewer is refreshed only after both data
                                                            // sources have been added.
                                                            ReportDataSource rdsConsultarCEReporte = new ReportDataSource();
                                                            rdsConsultarCEReporte.Name = "dataSetConsultarCEReporte";
                                                            rdsConsultarCEReporte.Value = dataSetCE.ConsultarCEReporte;
                                                            rpvCE.LocalReport.DataSources.Add(rdsConsultarCEReporte);
                                                            //Refresco los Reportes
                                                            rpvCE.RefreshReport();
                                                        }

                                                        // The form's Load handler is run again with
                                                        // placeholder sender and arguments, before the
                                                        // fields below are blanked, to set the form up for
                                                        // the next voucher.
                                                        IngresarCE_Load(new object(), new EventArgs());
                                                        HabilitaObjetosCuandoFacturaCompra(1, true);
                                                        // Concept texts, values, total, remarks, every
                                                        // payment amount and the cheque and other-payee
                                                        // fields are emptied so none of the saved voucher
                                                        // carries into the next one.
                                                        txtConcepto1.Text = "";
                                                        txtConcepto2.Text = "";
                                                        txtConcepto3.Text = "";
                                                        txtConcepto4.Text = "";
                                                        txtConcepto5.Text = "";
                                                        txtValor1.Text = "";
                                                        txtValor2.Text = "";
                                                        txtValor3.Text = "";
                                                        txtValor4.Text = "";
                                                        txtValor5.Text = "";
                                                        txtTotal.Text = "";
                                                        txtObservaciones.Text = "";
                                                        txtEfectivo.Text = "";
                                                        txtVisaCredito.Text = "";
                                                        txtCuentaCuatro.Text = "";
                                                        txtCuentaDos.Text = "";
                                                        txtCuentaUno.Text = "";
                                                        txtFalabellaCredito.Text = "";
                                                        txtFalabellaDebito.Text = "";
                                                        txtNequi.Text = "";
                                                        txtCuentaTres.Text = "";
                                                        txtDaviPlata.Text = "";
                                                        txtCodensaCredito.Text = "";
                                                        txtCuentaCinco.Text = "";
                                                        txtBonosSodexho.Text = "";
                                                        txtBonosBigPass.Text = "";
                                                        txtBonosRegalo.Text = "";
                                                        txtValorCheque.Text = "";
                                                        // Unticking the cheque box here means the next save
                                                        // only asks for cheque details if the user ticks it
                                                        // again.
                                                        chkUsarCheque.Checked = false;
                                                        txtNumCheque.Text = "";
                                                        txtSucursalCheque.Text = "";
                                                        txtNumIdentidadOtro.Text = "";
                                                        txtPagadoAOtro.Text = "";
                                                        // The payee type list is enabled again and set back
                                                        // to its first entry.
                                                        ddlTipoPagadoA.Enabled = true;
                                                        ddlTipoPagadoA.SelectedIndex = 0;
                                                    }
                                                    else
                                                    {
                                                        // The errors from the duplicate-invoice, balance and
                                                        // supplier-invoice checks set no focus, so only the
                                                        // message is shown.
                                                        MessageBox.Show(Error);
                                                    }
                                                }
                                                else
                                                {
                                                    MessageBox.Show(Error);
                                                }
                                            }
                                            else
                                            {
                                                MessageBox.Show(Error);
                                            }
                                        }
                                        else
                                        {
                                            // A sum mismatch always focuses the cash box, as the
                                            // first payment field.
                                            MessageBox.Show("El Valor Total del Comprobante y la suma de los Medios de Pago deben coincidir.");
                                            txtEfectivo.Focus();
                                        }
                                    }
                                    else
                                    {
                                        // Payee errors set either a text box or the search button,
                                        // so whichever was set receives the focus.
                                        MessageBox.Show(Error);
                                        if (txtFoco != null) txtFoco.Focus();
                                        else if (btnFoco != null) btnFoco.Focus();
                                    }
                                }
                                else
                                {
                                    // Only cheque errors reach here, and each of them assigned
                                    // txtFoco.
                                    MessageBox.Show(Error);
                                    txtFoco.Focus();
                                }
                            }
                            else
                            {
                                // No payment box had any text, counting the cheque value among
                                // them, so cash is focused as the first one.
                                MessageBox.Show("La Forma de Pago es requerida.");
                                txtEfectivo.Focus();
                            }
                        }
                        else
                        {
                            // Only the missing-value check for concept lines reaches this else,
                            // and it always sets txtFoco.
                            MessageBox.Show(Error);
                            txtFoco.Focus();
                        }
                    }
                    else
                    {
                        MessageBox.Show("El Concepto es requerido.");
                        btnBuscarConceptosContables1.Focus();
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from parsing, querying or inserting is shown with its message
                    // and the form is left as it was, so nothing is cleared and the user can
                    // correct and retry.
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }
    }
}
