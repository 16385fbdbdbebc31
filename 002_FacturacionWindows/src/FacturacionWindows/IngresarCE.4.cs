/*
 * Drives the data entry of the IngresarCE form: it moves focus on Enter, filters and validates the
 * amount boxes, keeps the total and the payment split in step, and fills the form's combo boxes
 * from the Logica classes. The TextBox handlers are shared by many boxes and branch on the
 * sender's Name, so renaming a control in the designer silently removes it from these lists.
 * CalcularTotal writes txtTotal and txtEfectivo, and txtTodos_Enter reads txtTotal back to propose
 * the unpaid remainder. The combo loaders add a placeholder row with value "-1" when called with
 * the default argument, and HabilitaObjetosCuandoFacturaCompra depends on that "-1" in the five
 * purchase-invoice combos.
 */
using Logica;
using Microsoft.Reporting.WinForms;
using System;
using System.Data;
using System.Windows.Forms;

namespace FacturacionWindows
{
    public partial class IngresarCE : FormBase
    {
        /// <summary>
        /// Shared KeyPress handler that casts sender to TextBox, so it only works when attached to
        /// TextBoxes; a bad cast lands in the catch and is shown as a message. The first block only
        /// reacts to Enter and decides where focus goes. The second block runs afterwards for every
        /// key, so for amount boxes the Handled value it sets is the one that stays.
        /// </summary>
        private void txt_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                // Character 13 is the carriage return that the Enter key produces in KeyPress.
                if (e.KeyChar == Convert.ToChar(13))
                {
                    // On Enter, each concept box passes focus to its matching value box, so the
                    // user types a concept and then its amount.
                    if (((TextBox)sender).Name == "txtConcepto1")
                    {
                        txtValor1.Focus();
                    }
                    else if (((TextBox)sender).Name == "txtConcepto2")
                    {
                        txtValor2.Focus();
                    }
                    else if (((TextBox)sender).Name == "txtConcepto3")
                    {
                        txtValor3.Focus();
                    }
                    else if (((TextBox)sender).Name == "txtConcepto4")
                    {
                        txtValor4.Focus();
                    }
                    else if (((TextBox)sender).Name == "txtConcepto5")
                    {
                        txtValor5.Focus();
                    }
                    else if (((TextBox)sender).Name == "txtValor1"
                        || ((TextBox)sender).Name == "txtValor2"
                        || ((TextBox)sender).Name == "txtValor3"
                        || ((TextBox)sender).Name == "txtValor4"
                        || ((TextBox)sender).Name == "txtValor5"
                        || ((TextBox)sender).Name == "txtEfectivo"
                        || ((TextBox)sender).Name == "txtCuentaUno"
                        || ((TextBox)sender).Name == "txtCuentaDos"
                        || ((TextBox)sender).Name == "txtCuentaCuatro"
                        || ((TextBox)sender).Name == "txtVisaCredito"
                        || ((TextBox)sender).Name == "txtFalabellaDebito"
                        || ((TextBox)sender).Name == "txtFalabellaCredito"
                        || ((TextBox)sender).Name == "txtNequi"
                        || ((TextBox)sender).Name == "txtDaviPlata"
                        || ((TextBox)sender).Name == "txtCuentaTres"
                        || ((TextBox)sender).Name == "txtCuentaCinco"
                        || ((TextBox)sender).Name == "txtCodensaCredito"
                        || ((TextBox)sender).Name == "txtBonosRegalo"
                        || ((TextBox)sender).Name == "txtBonosSodexho"
                        || ((TextBox)sender).Name == "txtBonosBigPass"
                        )
                    {
                        btnGuardar.Focus();
                    }
                    else if (((TextBox)sender).Name == "txtObservaciones")
                    {
                        btnGuardar.Focus();
                    }
                    else
                    {
                        // For every other box, the Enter character is swallowed and a TAB
                        // keystroke is simulated, which moves focus to the next control in tab
                        // order.
                        e.Handled = true;
                        System.Windows.Forms.SendKeys.Send("{TAB}");
                    }
                }

                // Character filter for amount boxes: digits, control keys, separators, comma and
                // dot get through, and everything else is blocked. A minus sign is blocked here,
                // so negatives cannot be typed. Enter is a control character, so it is left
                // unhandled here even after the first block.
                if (((TextBox)sender).Name == "txtValor1"
                    || ((TextBox)sender).Name == "txtValor2"
                    || ((TextBox)sender).Name == "txtValor3"
                    || ((TextBox)sender).Name == "txtValor4"
                    || ((TextBox)sender).Name == "txtValor5"
                    || ((TextBox)sender).Name == "txtEfectivo"
                    || ((TextBox)sender).Name == "txtCuentaUno"
                    || ((TextBox)sender).Name == "txtCuentaDos"
                    || ((TextBox)sender).Name == "txtCuentaCuatro"
                    || ((TextBox)sender).Name == "txtVisaCredito"
                    || ((TextBox)sender).Name == "txtFalabellaDebito"
                    || ((TextBox)sender).Name == "txtFalabellaCredito"
                    || ((TextBox)sender).Name == "txtNequi"
                    || ((TextBox)sender).Name == "txtDaviPlata"
                    || ((TextBox)sender).Name == "txtCuentaTres"
                    || ((TextBox)sender).Name == "txtCuentaCinco"
                    || ((TextBox)sender).Name == "txtCodensaCredito"
                    || ((TextBox)sender).Name == "txtBonosRegalo"
                    || ((TextBox)sender).Name == "txtBonosSodexho"
                    || ((TextBox)sender).Name == "txtBonosBigPass"
                    || ((TextBox)sender).Name == "txtValorCheque"
                    )
                {
                    if (Char.IsDigit(e.KeyChar))
                    {
                        e.Handled = false;
                    }
                    else if (Char.IsControl(e.KeyChar))//permitir teclas de control como retroceso
                    {
                        e.Handled = false;
                    }
                    else if (Char.IsSeparator(e.KeyChar))//permitir espacios
                    {
                        e.Handled = false;
                    }
                    else if (e.KeyChar == ',' || e.KeyChar == '.')
                    {
                        e.Handled = false;
                    }
                    else
                    {
                        //el resto de teclas pulsadas se desactivan
                        e.Handled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Runs when a box loses focus after validation. It turns every '.' into ',' and then
        /// parses the text only to check that it is a decimal; the parsed value is thrown away.
        /// Example: "1.500" becomes "1,500", and Convert.ToDecimal reads it with the current
        /// culture's separators. Empty text is allowed and skips the parse.
        /// </summary>
        private void txtTodos_Validated(object sender, EventArgs e)
        {
            ((TextBox)sender).Text = ((TextBox)sender).Text.Replace('.', ',');
            try
            {
                if (((TextBox)sender).Text.Trim().Length > 0)
                    Convert.ToDecimal(((TextBox)sender).Text);

                // Only the five concept amounts change the total, so only they trigger a
                // recalculation and send focus to btnGuardar. Payment-method boxes are validated
                // but do not change txtTotal.
                if (((TextBox)sender).Name == "txtValor1"
                    || ((TextBox)sender).Name == "txtValor2"
                    || ((TextBox)sender).Name == "txtValor3"
                    || ((TextBox)sender).Name == "txtValor4"
                    || ((TextBox)sender).Name == "txtValor5"
                    )
                {
                    CalcularTotal();
                    btnGuardar.Focus();
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Las cantidades y valores deben ser numéricos positivos.");
                ((TextBox)sender).Text = "";
            }
        }

        /// <summary>
        /// Runs when focus enters a box and proposes the unpaid balance. If the entered box is one
        /// of the sixteen payment-method boxes, txtTotal is filled, and the entered box is empty or
        /// "0", the box receives the total minus the sum already spread over all sixteen methods.
        /// The entered box adds nothing to that sum because it is empty or zero.
        /// </summary>
        private void txtTodos_Enter(object sender, EventArgs e)
        {
            try
            {
                if (((TextBox)sender).Name == "txtEfectivo"
                        || ((TextBox)sender).Name == "txtCuentaUno"
                        || ((TextBox)sender).Name == "txtCuentaDos"
                        || ((TextBox)sender).Name == "txtCuentaCuatro"
                        || ((TextBox)sender).Name == "txtVisaCredito"
                        || ((TextBox)sender).Name == "txtFalabellaDebito"
                        || ((TextBox)sender).Name == "txtFalabellaCredito"
                        || ((TextBox)sender).Name == "txtNequi"
                        || ((TextBox)sender).Name == "txtDaviPlata"
                        || ((TextBox)sender).Name == "txtCuentaTres"
                        || ((TextBox)sender).Name == "txtCuentaCinco"
                        || ((TextBox)sender).Name == "txtCodensaCredito"
                        || ((TextBox)sender).Name == "txtBonosRegalo"
                        || ((TextBox)sender).Name == "txtBonosSodexho"
                        || ((TextBox)sender).Name == "txtBonosBigPass"
                    || ((TextBox)sender).Name == "txtValorCheque"
                    )
                {
                    if (txtTotal.Text.Trim().Length > 0)
                    {
                        decimal decTotalFP = 0;
                        decimal decEfectivo = 0;
                        decimal decCheque = 0;
                        decimal decVisaCredito = 0;
                        decimal decCuentaCuatro = 0;
                        decimal decCuentaDos = 0;
                        decimal decCuentaUno = 0;
                        decimal decFalabellaCredito = 0;
                        decimal decFalabellaDebito = 0;
                        decimal decNequi = 0;
                        decimal decDaviPlata = 0;
                        decimal decCuentaTres = 0;
                        decimal decCodensa = 0;
                        decimal decCuentaCinco = 0;
                        decimal decSodexho = 0;
                        decimal decBigPass = 0;
                        decimal decRegalo = 0;
                        decimal decTotal = 0;

                        // Each payment box is read only when it has text, so blank boxes count as
                        // zero. A box with unparseable text throws, and the catch below shows the
                        // error.
                        if (txtEfectivo.Text.Trim().Length > 0)
                            decEfectivo = Convert.ToDecimal(txtEfectivo.Text);
                        if (txtValorCheque.Text.Trim().Length > 0)
                            decCheque = Convert.ToDecimal(txtValorCheque.Text);
                        if (txtVisaCredito.Text.Trim().Length > 0)
                            decVisaCredito = Convert.ToDecimal(txtVisaCredito.Text);
                        if (txtCuentaCuatro.Text.Trim().Length > 0)
                            decCuentaCuatro = Convert.ToDecimal(txtCuentaCuatro.Text);
                        if (txtCuentaDos.Text.Trim().Length > 0)
                            decCuentaDos = Convert.ToDecimal(txtCuentaDos.Text);
                        if (txtCuentaUno.Text.Trim().Length > 0)
                            decCuentaUno = Convert.ToDecimal(txtCuentaUno.Text);
                        if (txtFalabellaCredito.Text.Trim().Length > 0)
                            decFalabellaCredito = Convert.ToDecimal(txtFalabellaCredito.Text);
                        if (txtFalabellaDebito.Text.Trim().Length > 0)
                            decFalabellaDebito = Convert.ToDecimal(txtFalabellaDebito.Text);
                        if (txtNequi.Text.Trim().Length > 0)
                            decNequi = Convert.ToDecimal(txtNequi.Text);
                        if (txtCuentaTres.Text.Trim().Length > 0)
                            decCuentaTres = Convert.ToDecimal(txtCuentaTres.Text);
                        if (txtDaviPlata.Text.Trim().Length > 0)
                            decDaviPlata = Convert.ToDecimal(txtDaviPlata.Text);
                        if (txtCodensaCredito.Text.Trim().Length > 0)
                            decCodensa = Convert.ToDecimal(txtCodensaCredito.Text);
                        if (txtCuentaCinco.Text.Trim().Length > 0)
                            decCuentaCinco = Convert.ToDecimal(txtCuentaCinco.Text);
                        if (txtBonosSodexho.Text.Trim().Length > 0)
                            decSodexho = Convert.ToDecimal(txtBonosSodexho.Text);
                        if (txtBonosBigPass.Text.Trim().Length > 0)
                            decBigPass = Convert.ToDecimal(txtBonosBigPass.Text);
                        if (txtBonosRegalo.Text.Trim().Length > 0)
                            decRegalo = Convert.ToDecimal(txtBonosRegalo.Text);
                        if (txtTotal.Text.Trim().Length > 0)
                            decTotal = Convert.ToDecimal(txtTotal.Text);

                        // Sum of all sixteen payment methods, including the cheque amount.
                        // Example: total 200, cash 150, everything else blank gives decTotalFP
                        // 150.
                        decTotalFP = decEfectivo + decCheque + decVisaCredito + decCuentaCuatro + decCuentaDos + decCuentaUno + decFalabellaCredito + decFalabellaDebito + decNequi + decCuentaTres + decDaviPlata + decCodensa + decCuentaCinco + decSodexho + decBigPass + decRegalo;

                        // Only empty or "0" boxes are pre-filled, so an amount the user already
                        // typed is never overwritten. With the numbers above, entering an empty
                        // txtNequi sets it to 50.
                        if (((TextBox)sender).Text.Trim().Length == 0 || ((TextBox)sender).Text.Trim() == "0")
                        {
                            // When the payments already reach or exceed the total, the difference
                            // is zero or negative and the box is left untouched.
                            if ((decTotal - decTotalFP) > 0)
                                ((TextBox)sender).Text = (decTotal - decTotalFP).ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error:" + ex.Message);
            }
        }

        /// <summary>
        /// Fires once the report viewer finishes rendering, and only then hands rpvCE to
        /// Utilidadess.AbrirCuadroImpresion, so printing happens after the report content is ready.
        /// </summary>
        private void rpvCE_RenderingComplete(object sender, RenderingCompleteEventArgs e)
        {
            try
            {
                Utilidadess.AbrirCuadroImpresion(rpvCE);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error:" + ex.Message);
            }
        }

        private void CalcularTotal()
        {
            decimal decTotal = 0;
            if (txtValor1.Text.Trim().Length > 0 && chkItem1.Checked)
                decTotal = decTotal + Convert.ToDecimal(txtValor1.Text);
            if (txtValor2.Text.Trim().Length > 0 && chkItem2.Checked)
                decTotal = decTotal + Convert.ToDecimal(txtValor2.Text);
            if (txtValor3.Text.Trim().Length > 0 && chkItem3.Checked)
                decTotal = decTotal + Convert.ToDecimal(txtValor3.Text);
            if (txtValor4.Text.Trim().Length > 0 && chkItem4.Checked)
                decTotal = decTotal + Convert.ToDecimal(txtValor4.Text);
            if (txtValor5.Text.Trim().Length > 0 && chkItem5.Checked)
                decTotal = decTotal + Convert.ToDecimal(txtValor5.Text);

            txtTotal.Text = decTotal.ToString();
            txtEfectivo.Text = decTotal.ToString();
        }

        #region Conceptos
        /// <summary>
        /// Updates the enabled state of controls linked to the purchase-invoice combos. It reads
        /// SelectedValue on all five combos, so all of them must be bound and have a selection
        /// first; a null SelectedValue would throw on ToString.
        /// </summary>
        public void HabilitaObjetosCuandoFacturaCompra(int intItem, bool blnValor)
        {
            // "-1" is the placeholder value added by CargarComboFacturasCompra1 to 5. When no line
            // has a real invoice, ddlTipoPagadoA is enabled again and reset to its first item. As
            // soon as any line selects an invoice, the combo is locked at its current value.
            if (ddlFacturasCompra1.SelectedValue.ToString() == "-1" && ddlFacturasCompra2.SelectedValue.ToString() == "-1" && ddlFacturasCompra3.SelectedValue.ToString() == "-1" && ddlFacturasCompra4.SelectedValue.ToString() == "-1" && ddlFacturasCompra5.SelectedValue.ToString() == "-1")
            {
                ddlTipoPagadoA.Enabled = true;
                ddlTipoPagadoA.SelectedIndex = 0;
            }
            else
            {
                ddlTipoPagadoA.Enabled = false;
            }

            // Then only line intItem gets its accounting-concept combo and search button set to
            // blnValor. Values outside 1 to 5 change nothing here, but the ddlTipoPagadoA step
            // above still runs.
            if (intItem == 1)
            {
                ddlConceptosContables1.Enabled = blnValor;
                btnBuscarConceptosContables1.Enabled = blnValor;
            }
            else if (intItem == 2)
            {
                ddlConceptosContables2.Enabled = blnValor;
                btnBuscarConceptosContables2.Enabled = blnValor;
            }
            else if (intItem == 3)
            {
                ddlConceptosContables3.Enabled = blnValor;
                btnBuscarConceptosContables3.Enabled = blnValor;
            }
            else if (intItem == 4)
            {
                ddlConceptosContables4.Enabled = blnValor;
                btnBuscarConceptosContables4.Enabled = blnValor;
            }
            else if (intItem == 5)
            {
                ddlConceptosContables5.Enabled = blnValor;
                btnBuscarConceptosContables5.Enabled = blnValor;
            }
        }
        #endregion

        /// <summary>
        /// Loads only active entries of the identity-document-type table chosen through the
        /// Enumeradores value. No placeholder row is added, so the combo starts on the first row
        /// returned.
        /// </summary>
        private void CargarComboTipoIdentidadOtro()
        {
            Logica.ValoresXTabla obj = new Logica.ValoresXTabla();
            obj.IdTabla = Convert.ToInt32(Enumeradores.ValoresXTabla.TiposDocumentoIdentidad);
            obj.Activo = true;
            obj.ConsultarValoresXTabla();
            ddlTiposIdentidadOtro.DataSource = obj.DT;
        }

        /// <summary>
        /// Queries cities with Id set to the argument. Only for the default -1 is a "NINGUNA" row
        /// with value "-1" inserted at index 0 before binding, so the binding shows it as the
        /// first, initially selected item. With a specific id no placeholder is added.
        /// </summary>
        public void CargarComboCiudades(int intValueMember = -1)
        {
            Logica.Ciudades obj = new Logica.Ciudades();
            obj.Id = intValueMember;
            obj.ConsultarCiudades();
            if (intValueMember == -1)
            {
                // The row is built from the combo's ValueMember and DisplayMember names, so those
                // must match columns of the returned table or the indexer throws.
                DataRow dtRow = obj.DT.NewRow();
                dtRow[ddlCiudades.ValueMember] = "-1";
                dtRow[ddlCiudades.DisplayMember] = "NINGUNA";
                obj.DT.Rows.InsertAt(dtRow, 0);
            }

            ddlCiudades.DataSource = obj.DT;
        }

        /// <summary>
        /// Same pattern for the first purchase-invoice line. Its "NINGUNA" row with value "-1" is
        /// what HabilitaObjetosCuandoFacturaCompra tests to decide whether any invoice is chosen.
        /// </summary>
        public void CargarComboFacturasCompra1(int intValueMember = -1)
        {
            Logica.FacturasCompra obj = new Logica.FacturasCompra();
            obj.Id = intValueMember;
            obj.ConsultarFacturasCompra();
            if (intValueMember == -1)
            {
                DataRow dtRow = obj.DT.NewRow();
                dtRow[ddlFacturasCompra1.ValueMember] = "-1";
                dtRow[ddlFacturasCompra1.DisplayMember] = "NINGUNA";
                obj.DT.Rows.InsertAt(dtRow, 0);
            }

            ddlFacturasCompra1.DataSource = obj.DT;
        }

        /// <summary>
        /// Second purchase-invoice line. It builds a new query and table of its own, so each line's
        /// combo binds to a separate DataTable, and selection in one does not move the others.
        /// </summary>
        public void CargarComboFacturasCompra2(int intValueMember = -1)
        {
            Logica.FacturasCompra obj = new Logica.FacturasCompra();
            obj.Id = intValueMember;
            obj.ConsultarFacturasCompra();
            if (intValueMember == -1)
            {
                DataRow dtRow = obj.DT.NewRow();
                dtRow[ddlFacturasCompra2.ValueMember] = "-1";
                dtRow[ddlFacturasCompra2.DisplayMember] = "NINGUNA";
                obj.DT.Rows.InsertAt(dtRow, 0);
            }

            ddlFacturasCompra2.DataSource = obj.DT;
        }

        /// <summary>
        /// Third purchase-invoice line, with the same "-1" placeholder rule as the other four.
        /// </summary>
        public void CargarComboFacturasCompra3(int intValueMember = -1)
        {
            Logica.FacturasCompra obj = new Logica.FacturasCompra();
            obj.Id = intValueMember;
            obj.ConsultarFacturasCompra();
            if (intValueMember == -1)
            {
                DataRow dtRow = obj.DT.NewRow();
                dtRow[ddlFacturasCompra3.ValueMember] = "-1";
                dtRow[ddlFacturasCompra3.DisplayMember] = "NINGUNA";
                obj.DT.Rows.InsertAt(dtRow, 0);
            }

            ddlFacturasCompra3.DataSource = obj.DT;
        }

        /// <summary>
        /// Fourth purchase-invoice line. The placeholder text must stay "-1" in value for the
        /// all-empty test in HabilitaObjetosCuandoFacturaCompra to work.
        /// </summary>
        public void CargarComboFacturasCompra4(int intValueMember = -1)
        {
            Logica.FacturasCompra obj = new Logica.FacturasCompra();
            obj.Id = intValueMember;
            obj.ConsultarFacturasCompra();
            if (intValueMember == -1)
            {
                DataRow dtRow = obj.DT.NewRow();
                dtRow[ddlFacturasCompra4.ValueMember] = "-1";
                dtRow[ddlFacturasCompra4.DisplayMember] = "NINGUNA";
                obj.DT.Rows.InsertAt(dtRow, 0);
            }

            ddlFacturasCompra4.DataSource = obj.DT;
        }

        /// <summary>
        /// Fifth purchase-invoice line, loaded the same way as lines one to four.
        /// </summary>
        public void CargarComboFacturasCompra5(int intValueMember = -1)
        {
            Logica.FacturasCompra obj = new Logica.FacturasCompra();
            obj.Id = intValueMember;
            obj.ConsultarFacturasCompra();
            if (intValueMember == -1)
            {
                DataRow dtRow = obj.DT.NewRow();
                dtRow[ddlFacturasCompra5.ValueMember] = "-1";
                dtRow[ddlFacturasCompra5.DisplayMember] = "NINGUNA";
                obj.DT.Rows.InsertAt(dtRow, 0);
            }

            ddlFacturasCompra5.DataSource = obj.DT;
        }

        public void CargarComboConceptosContables1(int intValueMember = -1)
        {
            Logica.ConceptosContables obj = new Logica.ConceptosContables();
            obj.Id = intValueMember;
            obj.ConsultarConceptosContables();
            if (intValueMember == -1)
            {
                DataRow dtRow = obj.DT.NewRow();
                dtRow[ddlConceptosContables1.ValueMember] = "-1";
                dtRow[ddlConceptosContables1.DisplayMember] = "SELECCIONE";
                obj.DT.Rows.InsertAt(dtRow, 0);
            }

            ddlConceptosContables1.DataSource = obj.DT;
        }

        public void CargarComboConceptosContables2(int intValueMember = -1)
        {
            Logica.ConceptosContables obj = new Logica.ConceptosContables();
            obj.Id = intValueMember;
            obj.ConsultarConceptosContables();
            if (intValueMember == -1)
            {
                DataRow dtRow = obj.DT.NewRow();
                dtRow[ddlConceptosContables2.ValueMember] = "-1";
                dtRow[ddlConceptosContables2.DisplayMember] = "SELECCIONE";
                obj.DT.Rows.InsertAt(dtRow, 0);
            }

            ddlConceptosContables2.DataSource = obj.DT;
        }

        public void CargarComboConceptosContables3(int intValueMember = -1)
        {
            Logica.ConceptosContables obj = new Logica.ConceptosContables();
            obj.Id = intValueMember;
            obj.ConsultarConceptosContables();
            if (intValueMember == -1)
            {
                DataRow dtRow = obj.DT.NewRow();
                dtRow[ddlConceptosContables3.ValueMember] = "-1";
                dtRow[ddlConceptosContables3.DisplayMember] = "SELECCIONE";
                obj.DT.Rows.InsertAt(dtRow, 0);
            }

            ddlConceptosContables3.DataSource = obj.DT;
        }

        public void CargarComboConceptosContables4(int intValueMember = -1)
        {
            Logica.ConceptosContables obj = new Logica.ConceptosContables();
            obj.Id = intValueMember;
            obj.ConsultarConceptosContables();
            if (intValueMember == -1)
            {
                DataRow dtRow = obj.DT.NewRow();
                dtRow[ddlConceptosContables4.ValueMember] = "-1";
                dtRow[ddlConceptosContables4.DisplayMember] = "SELECCIONE";
                obj.DT.Rows.InsertAt(dtRow, 0);
            }

            ddlConceptosContables4.DataSource = obj.DT;
        }

        public void CargarComboConceptosContables5(int intValueMember = -1)
        {
            Logica.ConceptosContables obj = new Logica.ConceptosContables();
            obj.Id = intValueMember;
            obj.ConsultarConceptosContables();
            if (intValueMember == -1)
            {
                DataRow dtRow = obj.DT.NewRow();
                dtRow[ddlConceptosContables5.ValueMember] = "-1";
                dtRow[ddlConceptosContables5.DisplayMember] = "SELECCIONE";
                obj.DT.Rows.InsertAt(dtRow, 0);
            }

            ddlConceptosContables5.DataSource = obj.DT;
        }

        /// <summary>
        /// Unlike the other employee combos, no placeholder is added. With the default -1 the query
        /// uses VariablesGlobales.IdEmpleado, so the combo is filled from the signed-in employee's
        /// record, and with a specific id it uses that id instead.
        /// </summary>
        public void CargarComboEmpleadosElaboro(int intValueMember = -1)
        {
            Logica.Empleados obj = new Logica.Empleados();
            if (intValueMember == -1)
            {
                obj.Id = VariablesGlobales.IdEmpleado;
            }
            else
            {
                obj.Id = intValueMember;
            }
            obj.ConsultarEmpleados();
            ddlEmpleadosElaboro.DataSource = obj.DT;
        }

        /// <summary>
        /// Employee who reviewed. With -1 it prepends "NINGUNO" with value "-1" so the field can be
        /// left unassigned.
        /// </summary>
        public void CargarComboEmpleadosReviso(int intValueMember = -1)
        {
            Logica.Empleados obj = new Logica.Empleados();
            obj.Id = intValueMember;
            obj.ConsultarEmpleados();
            if (intValueMember == -1)
            {
                DataRow dtRow = obj.DT.NewRow();
                dtRow[ddlEmpleadosReviso.ValueMember] = "-1";
                dtRow[ddlEmpleadosReviso.DisplayMember] = "NINGUNO";
                obj.DT.Rows.InsertAt(dtRow, 0);
            }

            ddlEmpleadosReviso.DataSource = obj.DT;
        }

        /// <summary>
        /// Employee who approved, with the same optional "NINGUNO" / "-1" row.
        /// </summary>
        public void CargarComboEmpleadosAprobo(int intValueMember = -1)
        {
            Logica.Empleados obj = new Logica.Empleados();
            obj.Id = intValueMember;
            obj.ConsultarEmpleados();
            if (intValueMember == -1)
            {
                DataRow dtRow = obj.DT.NewRow();
                dtRow[ddlEmpleadosAprobo.ValueMember] = "-1";
                dtRow[ddlEmpleadosAprobo.DisplayMember] = "NINGUNO";
                obj.DT.Rows.InsertAt(dtRow, 0);
            }

            ddlEmpleadosAprobo.DataSource = obj.DT;
        }

        /// <summary>
        /// Employee who posted the entry, with the same optional "NINGUNO" / "-1" row.
        /// </summary>
        public void CargarComboEmpleadosContabilizo(int intValueMember = -1)
        {
            Logica.Empleados obj = new Logica.Empleados();
            obj.Id = intValueMember;
            obj.ConsultarEmpleados();
            if (intValueMember == -1)
            {
                DataRow dtRow = obj.DT.NewRow();
                dtRow[ddlEmpleadosContabilizo.ValueMember] = "-1";
                dtRow[ddlEmpleadosContabilizo.DisplayMember] = "NINGUNO";
                obj.DT.Rows.InsertAt(dtRow, 0);
            }

            ddlEmpleadosContabilizo.DataSource = obj.DT;
        }

        /// <summary>
        /// Fills the cheque bank-account combo from the Puc query. With the default -1 the
        /// "NINGUNO" row with value "-1" comes first, so no account is selected until the user
        /// picks one.
        /// </summary>
        public void CargarComboCuentasBancoCheque(int intValueMember = -1)
        {
            Logica.Puc obj = new Logica.Puc();
            obj.Id = intValueMember;
            obj.ConsultarPuc();
            if (intValueMember == -1)
            {
                DataRow dtRow = obj.DT.NewRow();
                dtRow[ddlCuentaBancoCheque.ValueMember] = "-1";
                dtRow[ddlCuentaBancoCheque.DisplayMember] = "NINGUNO";
                obj.DT.Rows.InsertAt(dtRow, 0);
            }

            ddlCuentaBancoCheque.DataSource = obj.DT;
        }
    }
}
