/*
 * Supports a payment-entry form with up to five rows, each holding a value, a linked invoice
 * choice, and derived base and tax amounts. Key handlers move focus on Enter and keep amount boxes
 * to numeric characters. When a row value is validated, it is split into base and tax in
 * proportion to the chosen invoice, then the checked rows are summed into the totals. When a
 * payment field gains focus while empty, it is filled with the part of the total not yet covered
 * by the other payment fields. The remaining methods bind combo boxes to query results, most of
 * them with a "-1" placeholder row that the validation step treats as "no invoice".
 */
using System;
using System.Data;
using System.Windows.Forms;
using Microsoft.Reporting.WinForms;

namespace FacturacionWindows
{
	public partial class IngresarCI : FormBase
	{
		/// <summary>
		/// Runs in two independent stages: Enter-key navigation, then character filtering for
		/// amount boxes. Enter moves each txtConceptoN to its matching txtValorN, any listed amount
		/// box to btnGuardar, and txtObservaciones to txtValor5. Any other box, including
		/// txtValorCheque, falls through to the Tab branch.
		/// </summary>
		private void txt_KeyPress(object sender, KeyPressEventArgs e)
		{
			try
			{
				// Character 13 is the carriage return produced by the Enter key.
				if (e.KeyChar == Convert.ToChar(13))
				{
					if (((TextBox)sender).Name == "txtConcepto1")
						txtValor1.Focus();
					else if (((TextBox)sender).Name == "txtConcepto2")
						txtValor2.Focus();
					else if (((TextBox)sender).Name == "txtConcepto3")
						txtValor3.Focus();
					else if (((TextBox)sender).Name == "txtConcepto4")
						txtValor4.Focus();
					else if (((TextBox)sender).Name == "txtConcepto5")
						txtValor5.Focus();
					else if (((TextBox)sender).Name == "txtValor1" || ((TextBox)sender).Name == "txtValor2" || ((TextBox)sender).Name == "txtValor3" || ((TextBox)sender).Name == "txtValor4" || ((TextBox)sender).Name == "txtValor5" || ((TextBox)sender).Name == "txtEfectivo" || ((TextBox)sender).Name == "txtCuentaUno" || ((TextBox)sender).Name == "txtCuentaDos" || ((TextBox)sender).Name == "txtCuentaCuatro" || ((TextBox)sender).Name == "txtVisaCredito" || ((TextBox)sender).Name == "txtFalabellaDebito" || ((TextBox)sender).Name == "txtFalabellaCredito" || ((TextBox)sender).Name == "txtNequi" || ((TextBox)sender).Name == "txtDaviPlata" || ((TextBox)sender).Name == "txtCuentaTres" || ((TextBox)sender).Name == "txtCuentaCinco" || ((TextBox)sender).Name == "txtCodensaCredito" || ((TextBox)sender).Name == "txtBonosRegalo" || ((TextBox)sender).Name == "txtBonosSodexho" || ((TextBox)sender).Name == "txtBonosBigPass")
						btnGuardar.Focus();
					else if (((TextBox)sender).Name == "txtObservaciones")
						txtValor5.Focus();
					else
					{
						// Marking the key handled stops the Enter character reaching the box
						// before SendKeys moves focus to the next control in tab order.
						e.Handled = true;
						SendKeys.Send("{TAB}");
					}
				}

				// This filter runs whether or not Enter was pressed, and only for amount boxes.
				// Digits, control characters such as Backspace, separators such as space, comma
				// and period pass; any other key is discarded. Typing "12.5" is accepted, while a
				// typed "a" is dropped.
				if (((TextBox)sender).Name == "txtValor1" || ((TextBox)sender).Name == "txtValor2" || ((TextBox)sender).Name == "txtValor3" || ((TextBox)sender).Name == "txtValor4" || ((TextBox)sender).Name == "txtValor5" || ((TextBox)sender).Name == "txtEfectivo" || ((TextBox)sender).Name == "txtCuentaUno" || ((TextBox)sender).Name == "txtCuentaDos" || ((TextBox)sender).Name == "txtCuentaCuatro" || ((TextBox)sender).Name == "txtVisaCredito" || ((TextBox)sender).Name == "txtFalabellaDebito" || ((TextBox)sender).Name == "txtFalabellaCredito" || ((TextBox)sender).Name == "txtNequi" || ((TextBox)sender).Name == "txtDaviPlata" || ((TextBox)sender).Name == "txtCuentaTres" || ((TextBox)sender).Name == "txtCuentaCinco" || ((TextBox)sender).Name == "txtCodensaCredito" || ((TextBox)sender).Name == "txtBonosRegalo" || ((TextBox)sender).Name == "txtBonosSodexho" || ((TextBox)sender).Name == "txtBonosBigPass" || ((TextBox)sender).Name == "txtValorCheque")
				{
					if (char.IsDigit(e.KeyChar))
						e.Handled = false;
					else if (char.IsControl(e.KeyChar))
						e.Handled = false;
					else if (char.IsSeparator(e.KeyChar))
						e.Handled = false;
					else if (e.KeyChar == ',' || e.KeyChar == '.')
						e.Handled = false;
					else
						e.Handled = true;
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show("Error: " + ex.Message);
			}
		}

		/// <summary>
		/// The period-to-comma rewrite runs before parsing, so "1500.50" is parsed as "1500,50".
		/// With a culture whose decimal separator is a comma this is a decimal value; with a
		/// period-decimal culture, Convert.ToDecimal treats the comma as a group separator.
		/// </summary>
		private void txtTodos_Validated(object sender, EventArgs e)
		{
			((TextBox)sender).Text = ((TextBox)sender).Text.Replace('.', ',');
			try
			{
				// The parse result is thrown away; the call only validates, and a bad value jumps
				// to the catch, which clears the box. Empty text skips this check.
				if(((TextBox)sender).Text.Trim().Length > 0)
					Convert.ToDecimal(((TextBox)sender).Text);

				// Base and tax are recomputed only when the row's invoice combo holds a real
				// invoice rather than the "-1" placeholder. The invoice net and tax boxes must
				// hold numbers, and the value box must not be empty, or the conversion throws and
				// the value box is cleared.
				if (((TextBox)sender).Name == "txtValor1" && ddlFacturasVenta1.SelectedValue.ToString() != "-1")
				{
					CalcularBaseYIva(Convert.ToDecimal(txtValor1.Text), Convert.ToDecimal(txtTotalNetoFactura1.Text), Convert.ToDecimal(txtTotalIvaFactura1.Text), txtBase1, txtIva1);
				}
				else if (((TextBox)sender).Name == "txtValor2" && ddlFacturasVenta2.SelectedValue.ToString() != "-1")
				{
					CalcularBaseYIva(Convert.ToDecimal(txtValor2.Text), Convert.ToDecimal(txtTotalNetoFactura2.Text), Convert.ToDecimal(txtTotalIvaFactura2.Text), txtBase2, txtIva2);
				}
				else if (((TextBox)sender).Name == "txtValor3" && ddlFacturasVenta3.SelectedValue.ToString() != "-1")
				{
					CalcularBaseYIva(Convert.ToDecimal(txtValor3.Text), Convert.ToDecimal(txtTotalNetoFactura3.Text), Convert.ToDecimal(txtTotalIvaFactura3.Text), txtBase3, txtIva3);
				}
				else if (((TextBox)sender).Name == "txtValor4" && ddlFacturasVenta4.SelectedValue.ToString() != "-1")
				{
					CalcularBaseYIva(Convert.ToDecimal(txtValor4.Text), Convert.ToDecimal(txtTotalNetoFactura4.Text), Convert.ToDecimal(txtTotalIvaFactura4.Text), txtBase4, txtIva4);
				}
				else if (((TextBox)sender).Name == "txtValor5" && ddlFacturasVenta5.SelectedValue.ToString() != "-1")
				{
					CalcularBaseYIva(Convert.ToDecimal(txtValor5.Text), Convert.ToDecimal(txtTotalNetoFactura5.Text), Convert.ToDecimal(txtTotalIvaFactura5.Text), txtBase5, txtIva5);
				}
				// Every row value box triggers a full recomputation of totals, even when no
				// invoice is linked, and focus then jumps to the save button.
				if(((TextBox)sender).Name == "txtValor1" || ((TextBox)sender).Name == "txtValor2" || ((TextBox)sender).Name == "txtValor3" || ((TextBox)sender).Name == "txtValor4" || ((TextBox)sender).Name == "txtValor5")
				{
					CalcularTotal();
					btnGuardar.Focus();
				} 
			}
			catch(Exception)
			{
				// This catch also handles failures from CalcularBaseYIva, such as a zero invoice
				// net total, so the user sees the numeric message and loses the typed value.
				MessageBox.Show("Las cantidades y valores deben ser numéricos positivos.");
				((TextBox)sender).Text = "";
			}
		}

		/// <summary>
		/// Suggests a payment amount: an empty or "0" payment box is filled with whatever part of
		/// txtTotal the other payment boxes do not yet cover.
		/// </summary>
		private void txtTodos_Enter(object sender, EventArgs e)
		{
			try
			{
				if (((TextBox)sender).Name == "txtEfectivo" || ((TextBox)sender).Name == "txtCuentaUno" || ((TextBox)sender).Name == "txtCuentaDos" || ((TextBox)sender).Name == "txtCuentaCuatro" || ((TextBox)sender).Name == "txtVisaCredito" || ((TextBox)sender).Name == "txtFalabellaDebito" || ((TextBox)sender).Name == "txtFalabellaCredito" || ((TextBox)sender).Name == "txtNequi" || ((TextBox)sender).Name == "txtDaviPlata" || ((TextBox)sender).Name == "txtCuentaTres" || ((TextBox)sender).Name == "txtCuentaCinco" || ((TextBox)sender).Name == "txtCodensaCredito" || ((TextBox)sender).Name == "txtBonosRegalo" || ((TextBox)sender).Name == "txtBonosSodexho" || ((TextBox)sender).Name == "txtBonosBigPass" || ((TextBox)sender).Name == "txtValorCheque")
				{
					// Without a total there is nothing to distribute, so the box is left as it is.
					if (txtTotal.Text.Trim().Length > 0)
					{
						decimal decValorPagoTotal = 0; 
						decimal decValorAcumuladoParcial = 0;
						decimal decEfectivo = 0;
						decimal decValorCheque = 0;
						decimal decVisaCredito = 0;
						decimal decCuentaCuatro = 0;
						decimal decCuentaDos = 0;
						decimal decCuentaUno = 0;
						decimal decFalabellaCredito = 0;
						decimal decFalabellaDebito = 0;
						decimal decNequi = 0;
						decimal decCuentaTres = 0;
						decimal decDaviPlata = 0;
						decimal decCodensaCredito = 0;
						decimal decCuentaCinco = 0;
						decimal decBonosSodexho = 0;
						decimal decBonosBigPass = 0;
						decimal decBonosRegalo = 0;
						decimal decTotal = 0;

						if (txtEfectivo.Text.Trim().Length > 0)
							decEfectivo = Convert.ToDecimal(txtEfectivo.Text);
						if (txtValorCheque.Text.Trim().Length > 0)
							decValorCheque = Convert.ToDecimal(txtValorCheque.Text);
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
							decCodensaCredito = Convert.ToDecimal(txtCodensaCredito.Text);
						if (txtCuentaCinco.Text.Trim().Length > 0)
							decCuentaCinco = Convert.ToDecimal(txtCuentaCinco.Text);
						if (txtBonosSodexho.Text.Trim().Length > 0)
							decBonosSodexho = Convert.ToDecimal(txtBonosSodexho.Text);
						if (txtBonosBigPass.Text.Trim().Length > 0)
							decBonosBigPass = Convert.ToDecimal(txtBonosBigPass.Text);
						if (txtBonosRegalo.Text.Trim().Length > 0)
							decBonosRegalo = Convert.ToDecimal(txtBonosRegalo.Text);
						if (txtTotal.Text.Trim().Length > 0)
							decTotal = Convert.ToDecimal(txtTotal.Text);

						// The box being entered is included in this sum, but it only gets filled
						// when it is empty or "0", so it adds nothing. Example: total 100000,
						// txtEfectivo 60000, others empty; entering txtNequi fills it with 40000.
						decValorAcumuladoParcial = decEfectivo + decValorCheque + decVisaCredito + decCuentaCuatro + decCuentaDos + decCuentaUno + decFalabellaCredito + decFalabellaDebito + decNequi + decCuentaTres + decDaviPlata + decCodensaCredito + decCuentaCinco + decBonosSodexho + decBonosBigPass + decBonosRegalo;

						// Amounts the user already typed are never overwritten. When the payments
						// already cover or exceed the total, the difference is not positive and
						// the box stays empty.
						if (((TextBox)sender).Text.Trim().Length == 0 || ((TextBox)sender).Text.Trim() == "0")
						{
							if((decTotal - decValorAcumuladoParcial) > 0)
								((TextBox)sender).Text = (decTotal - decValorAcumuladoParcial).ToString();
						}
					}
				}
			}
			catch(Exception ex)
			{
				// Any parse failure in the payment boxes ends the suggestion and shows the
				// exception text.
				MessageBox.Show("Error:" + ex.Message);
			}
		}

		/// <summary>
		/// Once the report viewer finishes rendering, the print dialog is opened on it through
		/// Utilidadess; rendering has to complete first so there is content to print.
		/// </summary>
		private void rpvFacturaVenta_RenderingComplete(object sender, RenderingCompleteEventArgs e)
		{
			try
			{
				Utilidadess.AbrirCuadroImpresion(rpvFacturaVenta);
			}
			catch(Exception ex)
			{
				MessageBox.Show("Error:" + ex.Message);
			}
		}

		/// <summary>
		/// Same print-after-render step as the invoice viewer, for the rpvApartado viewer.
		/// </summary>
		private void rpvApartado_RenderingComplete(object sender, RenderingCompleteEventArgs e)
		{
			try
			{
				Utilidadess.AbrirCuadroImpresion(rpvApartado);
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error:" + ex.Message);
			}
		}

		/// <summary>
		/// Same print-after-render step, for the rpvCI viewer.
		/// </summary>
		private void rpvCI_RenderingComplete(object sender, RenderingCompleteEventArgs e)
		{
			try
			{
				Utilidadess.AbrirCuadroImpresion(rpvCI);
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error:" + ex.Message);
			}
		}

		/// <summary>
		/// Sums value, base and tax over rows whose checkbox is ticked and whose box is not empty;
		/// unticked rows are ignored even when filled. Example: rows 1 and 2 ticked with values
		/// 50000 and 30000, row 3 unticked with 20000, gives a total of 80000. Non-numeric text in
		/// a ticked row throws to the caller.
		/// </summary>
		private void CalcularTotal()
		{
			decimal decTotal = 0; 
			decimal decTotalBase = 0;
			decimal decTotalIva = 0;

			//CALCULO TOTAL
			if (txtValor1.Text.Trim().Length > 0 && chkItem1.Checked)
				decTotal += Convert.ToDecimal(txtValor1.Text);
			if (txtValor2.Text.Trim().Length > 0 && chkItem2.Checked)
				decTotal += Convert.ToDecimal(txtValor2.Text);
			if (txtValor3.Text.Trim().Length > 0 && chkItem3.Checked)
				decTotal += Convert.ToDecimal(txtValor3.Text);
			if (txtValor4.Text.Trim().Length > 0 && chkItem4.Checked)
				decTotal += Convert.ToDecimal(txtValor4.Text);
			if (txtValor5.Text.Trim().Length > 0 && chkItem5.Checked)
				decTotal += Convert.ToDecimal(txtValor5.Text);

			//CALCULO TOTAL BASE
			if (txtBase1.Text.Trim().Length > 0 && chkItem1.Checked)
				decTotalBase += Convert.ToDecimal(txtBase1.Text);
			if (txtBase2.Text.Trim().Length > 0 && chkItem2.Checked)
				decTotalBase += Convert.ToDecimal(txtBase2.Text);
			if (txtBase3.Text.Trim().Length > 0 && chkItem3.Checked)
				decTotalBase += Convert.ToDecimal(txtBase3.Text);
			if (txtBase4.Text.Trim().Length > 0 && chkItem4.Checked)
				decTotalBase += Convert.ToDecimal(txtBase4.Text);
			if (txtBase5.Text.Trim().Length > 0 && chkItem5.Checked)
				decTotalBase += Convert.ToDecimal(txtBase5.Text);

			//CALCULO TOTAL IVA
			if (txtIva1.Text.Trim().Length > 0 && chkItem1.Checked)
				decTotalIva += Convert.ToDecimal(txtIva1.Text);
			if (txtIva2.Text.Trim().Length > 0 && chkItem2.Checked)
				decTotalIva += Convert.ToDecimal(txtIva2.Text);
			if (txtIva3.Text.Trim().Length > 0 && chkItem3.Checked)
				decTotalIva += Convert.ToDecimal(txtIva3.Text);
			if (txtIva4.Text.Trim().Length > 0 && chkItem4.Checked)
				decTotalIva += Convert.ToDecimal(txtIva4.Text);
			if (txtIva5.Text.Trim().Length > 0 && chkItem5.Checked)
				decTotalIva += Convert.ToDecimal(txtIva5.Text);

			txtTotalBase.Text = decTotalBase.ToString();
			txtTotalIva.Text = decTotalIva.ToString();
			txtTotal.Text = decTotal.ToString();
			// Writing the whole total into cash overwrites any cash amount typed earlier. It also
			// leaves no remainder for txtTodos_Enter to suggest in other payment boxes until the
			// cash amount is lowered.
			txtEfectivo.Text = decTotal.ToString();

		}

		/// <summary>
		/// Splits a partial payment into base and tax in the same ratio as the invoice. The invoice
		/// net total includes tax, so base = net − tax. Example: net 119000, tax 19000, paying
		/// 59500 gives a ratio of 0.5, a base of 50000 and tax of 9500. A net total of 0 throws
		/// DivideByZeroException.
		/// </summary>
		private void CalcularBaseYIva(decimal decValor, decimal decTotalNetoFactura, decimal decTotalIvaFactura, TextBox txtBase, TextBox txtIva)
		{
			decimal decDivisionTotalFactura = decValor / decTotalNetoFactura;
			decimal decTotalBase = decTotalNetoFactura - decTotalIvaFactura;

			// Base and tax are rounded to two places separately, using Decimal.Round's default
			// round-half-to-even, so their sum can differ from decValor by a cent.
			txtBase.Text = Decimal.Round(decDivisionTotalFactura * decTotalBase,2).ToString();
			txtIva.Text = Decimal.Round(decDivisionTotalFactura * decTotalIvaFactura,2).ToString();
		}

		/// <summary>
		/// ValueMember and DisplayMember must already name columns of the returned table, because
		/// the placeholder row is filled through them. With the default -1, a "BUSQUE UN CLIENTE"
		/// row with value "-1" is inserted at index 0 before binding, so it shows first. Any other
		/// id skips the placeholder.
		/// </summary>
		public void CargarComboClientes(int intValueMember = -1)
		{
			Logica.Clientes objClientes = new Logica.Clientes();
			objClientes.Id = intValueMember;
			objClientes.ConsultarClientes();
			if (intValueMember == -1)
			{
				DataRow dr = objClientes.DT.NewRow();
				dr[ddlClientes.ValueMember] = "-1";
				dr[ddlClientes.DisplayMember] = "BUSQUE UN CLIENTE";
				objClientes.DT.Rows.InsertAt(dr, 0);
			}
			ddlClientes.DataSource = objClientes.DT;
		}

		private void CargarComboTipoIdentidadOtro()
		{
			Logica.ValoresXTabla objValoresXTabla = new Logica.ValoresXTabla();
			// Only active entries of the identity-document-type value table are loaded, with no
			// placeholder row, so the combo always starts on a real entry if the query returns
			// any.
			objValoresXTabla.IdTabla = Convert.ToInt32(Enumeradores.ValoresXTabla.TiposDocumentoIdentidad);
			objValoresXTabla.Activo = true;
			objValoresXTabla.ConsultarValoresXTabla();
			ddlTiposIdentidadOtro.DataSource = objValoresXTabla.DT;
		}

		/// <summary>
		/// Follows the same placeholder pattern as the client combo, with "NINGUNA" as the -1 row.
		/// </summary>
		public void CargarComboCiudades(int intValueMember = -1)
		{
			Logica.Ciudades objCiudades = new Logica.Ciudades();
			objCiudades.Id = intValueMember;
			objCiudades.ConsultarCiudades();
			if (intValueMember == -1)
			{
				DataRow dr = objCiudades.DT.NewRow();
				dr[ddlCiudades.ValueMember] = "-1";
				dr[ddlCiudades.DisplayMember] = "NINGUNA";
				objCiudades.DT.Rows.InsertAt(dr, 0);
			}
			ddlCiudades.DataSource = objCiudades.DT;
		}

		/// <summary>
		/// The five invoice loaders are identical apart from the target combo; each one queries
		/// again and binds its own result. The "-1" placeholder value is what txtTodos_Validated
		/// compares against to skip the base and tax split, so changes to it must be made in all
		/// five loaders and in that check.
		/// </summary>
		public void CargarComboFacturasVenta1(int intValueMember = -1)
		{
			Logica.FacturasVenta objFacturasVenta = new Logica.FacturasVenta();
			objFacturasVenta.Id = intValueMember;
			objFacturasVenta.ConsultarFacturasVenta();
			if (intValueMember == -1)
			{
				DataRow dr = objFacturasVenta.DT.NewRow();
				dr[ddlFacturasVenta1.ValueMember] = "-1";
				dr[ddlFacturasVenta1.DisplayMember] = "NINGUNA";
				objFacturasVenta.DT.Rows.InsertAt(dr, 0);
			}
			ddlFacturasVenta1.DataSource = objFacturasVenta.DT;
		}

		/// <summary>
		/// Same loader as CargarComboFacturasVenta1, bound to the second row's combo.
		/// </summary>
		public void CargarComboFacturasVenta2(int intValueMember = -1)
		{
			Logica.FacturasVenta objFacturasVenta = new Logica.FacturasVenta();
			objFacturasVenta.Id = intValueMember;
			objFacturasVenta.ConsultarFacturasVenta();
			if (intValueMember == -1)
			{
				DataRow dr = objFacturasVenta.DT.NewRow();
				dr[ddlFacturasVenta2.ValueMember] = "-1";
				dr[ddlFacturasVenta2.DisplayMember] = "NINGUNA";
				objFacturasVenta.DT.Rows.InsertAt(dr, 0);
			}
			ddlFacturasVenta2.DataSource = objFacturasVenta.DT;
		}

		/// <summary>
		/// Same loader as CargarComboFacturasVenta1, bound to the third row's combo.
		/// </summary>
		public void CargarComboFacturasVenta3(int intValueMember = -1)
		{
			Logica.FacturasVenta objFacturasVenta = new Logica.FacturasVenta();
			objFacturasVenta.Id = intValueMember;
			objFacturasVenta.ConsultarFacturasVenta();
			if (intValueMember == -1)
			{
				DataRow dr = objFacturasVenta.DT.NewRow();
				dr[ddlFacturasVenta3.ValueMember] = "-1";
				dr[ddlFacturasVenta3.DisplayMember] = "NINGUNA";
				objFacturasVenta.DT.Rows.InsertAt(dr, 0);
			}
			ddlFacturasVenta3.DataSource = objFacturasVenta.DT;
		}

		/// <summary>
		/// Same loader as CargarComboFacturasVenta1, bound to the fourth row's combo.
		/// </summary>
		public void CargarComboFacturasVenta4(int intValueMember = -1)
		{
			Logica.FacturasVenta objFacturasVenta = new Logica.FacturasVenta();
			objFacturasVenta.Id = intValueMember;
			objFacturasVenta.ConsultarFacturasVenta();
			if (intValueMember == -1)
			{
				DataRow dr = objFacturasVenta.DT.NewRow();
				dr[ddlFacturasVenta4.ValueMember] = "-1";
				dr[ddlFacturasVenta4.DisplayMember] = "NINGUNA";
				objFacturasVenta.DT.Rows.InsertAt(dr, 0);
			}
			ddlFacturasVenta4.DataSource = objFacturasVenta.DT;
		}

		/// <summary>
		/// Same loader as CargarComboFacturasVenta1, bound to the fifth row's combo.
		/// </summary>
		public void CargarComboFacturasVenta5(int intValueMember = -1)
		{
			Logica.FacturasVenta objFacturasVenta = new Logica.FacturasVenta();
			objFacturasVenta.Id = intValueMember;
			objFacturasVenta.ConsultarFacturasVenta();
			if (intValueMember == -1)
			{
				DataRow dr = objFacturasVenta.DT.NewRow();
				dr[ddlFacturasVenta5.ValueMember] = "-1";
				dr[ddlFacturasVenta5.DisplayMember] = "NINGUNA";
				objFacturasVenta.DT.Rows.InsertAt(dr, 0);
			}
			ddlFacturasVenta5.DataSource = objFacturasVenta.DT;
		}

		/// <summary>
		/// Unlike the other employee combos, -1 here means the employee id held in
		/// VariablesGlobales, and no placeholder row is added, so the combo only lists what that
		/// query returns.
		/// </summary>
		public void CargarComboEmpleadosElaboro(int intValueMember = -1)
		{
			Logica.Empleados objEmpleados = new Logica.Empleados();
			if (intValueMember == -1)
				objEmpleados.Id = VariablesGlobales.IdEmpleado;
			else
				objEmpleados.Id = intValueMember;
			objEmpleados.ConsultarEmpleados();
			ddlEmpleadosElaboro.DataSource = objEmpleados.DT;
		}

		/// <summary>
		/// Uses the same -1 placeholder pattern with "NINGUNO", so the reviewer can be left unset.
		/// </summary>
		public void CargarComboEmpleadosReviso(int intValueMember = -1)
		{
			Logica.Empleados objEmpleados = new Logica.Empleados();
			objEmpleados.Id = intValueMember;
			objEmpleados.ConsultarEmpleados();
			if (intValueMember == -1)
			{
				DataRow dr = objEmpleados.DT.NewRow();
				dr[ddlEmpleadosReviso.ValueMember] = "-1";
				dr[ddlEmpleadosReviso.DisplayMember] = "NINGUNO";
				objEmpleados.DT.Rows.InsertAt(dr, 0);
			}
			ddlEmpleadosReviso.DataSource = objEmpleados.DT;
		}

		/// <summary>
		/// Same pattern as the reviewer combo, for the approver.
		/// </summary>
		public void CargarComboEmpleadosAprobo(int intValueMember = -1)
		{
			Logica.Empleados objEmpleados = new Logica.Empleados();
			objEmpleados.Id = intValueMember;
			objEmpleados.ConsultarEmpleados();
			if (intValueMember == -1)
			{
				DataRow dr = objEmpleados.DT.NewRow();
				dr[ddlEmpleadosAprobo.ValueMember] = "-1";
				dr[ddlEmpleadosAprobo.DisplayMember] = "NINGUNO";
				objEmpleados.DT.Rows.InsertAt(dr, 0);
			}
			ddlEmpleadosAprobo.DataSource = objEmpleados.DT;
		}

		/// <summary>
		/// Same pattern as the reviewer combo, for the employee who posted the entry.
		/// </summary>
		public void CargarComboEmpleadosContabilizo(int intValueMember = -1)
		{
			Logica.Empleados objEmpleados = new Logica.Empleados();
			objEmpleados.Id = intValueMember;
			objEmpleados.ConsultarEmpleados();
			if (intValueMember == -1)
			{
				DataRow dr = objEmpleados.DT.NewRow();
				dr[ddlEmpleadosContabilizo.ValueMember] = "-1";
				dr[ddlEmpleadosContabilizo.DisplayMember] = "NINGUNO";
				objEmpleados.DT.Rows.InsertAt(dr, 0);
			}
			ddlEmpleadosContabilizo.DataSource = objEmpleados.DT;
		}

		/// <summary>
		/// Loads the account table into the cheque bank-account combo, with a "NINGUNO" row valued
		/// "-1" when called with the default id.
		/// </summary>
		public void CargarComboCuentasBancoCheque(int intValueMember = -1)
		{
			Logica.Puc objPuc = new Logica.Puc();
			objPuc.Id = intValueMember;
			objPuc.ConsultarPuc();
			if (intValueMember == -1)
			{
				DataRow dr = objPuc.DT.NewRow();
				dr[ddlCuentaBancoCheque.ValueMember] = "-1";
				dr[ddlCuentaBancoCheque.DisplayMember] = "NINGUNO";
				objPuc.DT.Rows.InsertAt(dr, 0);
			}
			ddlCuentaBancoCheque.DataSource = objPuc.DT;
		}
	}
}
