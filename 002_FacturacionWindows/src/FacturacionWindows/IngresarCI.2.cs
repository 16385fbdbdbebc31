/*
 * Validates and saves an income receipt (Comprobante de Ingreso) from the form's five detail
 * items, sixteen payment-method fields, optional cheque data and "received from" data, then prints
 * it and resets the form. The save handler checks the input in stages, and each stage runs only
 * when the earlier ones found no error. A valid receipt is written as one header row through
 * Logica.CI and one row per checked item through Logica.CIDetalle, both inside a scope opened by
 * RetencionBorradoresSql.ProtegerFacturasCI. Afterwards it loads the "CI" report into rpvCI from
 * two table adapters, calls IngresarCI_Load again and clears the input controls.
 */
using System;
using System.Drawing.Printing;
using System.Windows.Forms;
using FacturacionWindows.Infrastructure.Configuration;
using FacturacionWindows.Utilidades;
using Microsoft.Reporting.WinForms;
using FacturacionWindows.Services;
using FacturacionWindows.Services.Uso;
namespace FacturacionWindows
{
	public partial class IngresarCI : FormBase
	{
		/// <summary>
		/// Handles the Save button. Validation runs in a fixed order: items, positive values,
		/// automatic-payment client, payment totals, cheque, signer, total match, invoice owner,
		/// duplicate invoices, invoice balance. The first failure shows a message and stops the
		/// save, so nothing is written to the database.
		/// </summary>
		private void btnGuardar_Click(object sender, EventArgs e)
		{
			// The UsageMonitor scope is disposed when the handler leaves this block, including on
			// the early return in the positive-value check.
			using (UsageMonitor.Enter(this, sender, "btnGuardar"))
			{
				// Any exception not handled inside, such as a Convert.ToDecimal FormatException on
				// a non-numeric amount, lands in the catch at the end and is shown as "Error: "
				// plus its message.
				try
				{
					// errores holds at most one message at a time; an empty string means "no error
					// so far" and is tested with both Length == 0 and == "".
					var errores = "";
					// controlfoco records the text box to focus for an error, and
					// controlfocoEmpresa records a search button. valido stops later item checks
					// once one item has failed.
					Control controlfoco = null; Control controlfocoEmpresa = null; var valido = true;
					// Continues when at least one item checkbox is checked or automatic payment is
					// on; the double negation reads as "not all five unchecked".
					if (!(!chkItem1.Checked && !chkItem2.Checked && !chkItem3.Checked && !chkItem4.Checked &&
						!chkItem5.Checked) || chkCIAutomaticos.Checked == true)
					{
						// For each checked item, the Concepto is checked before the Valor, so an
						// item missing both reports only the Concepto. The valido guard keeps the
						// first failing item's message and focus target.
						if (chkItem1.Checked == true && valido == true)
						{
							// The single & evaluates both operands, which only reads the text box
							// and the flag, so the result is the same as with &&.
							if (txtConcepto1.Text.Trim().Length == 0 & valido == true)
							{
								errores = "Si seleccionó el item 1 el Concepto es requerido.";
								controlfoco = txtConcepto1;
								valido = false;
							}
							else if (txtValor1.Text.Trim().Length == 0 & valido == true)
							{
								errores = "Si seleccionó el item 1 el Valor es requerido.";
								controlfoco = txtValor1;
								valido = false;
							}
						}
						if (chkItem2.Checked == true && valido == true)
						{
							if (txtConcepto2.Text.Trim().Length == 0 & valido == true)
							{
								errores = "Si seleccionó el item 2 el Concepto es requerido.";
								controlfoco = txtConcepto2;
								valido = false;
							}
							else if (txtValor2.Text.Trim().Length == 0 & valido == true)
							{
								errores = "Si seleccionó el item 2 el Valor es requerido.";
								controlfoco = txtValor2;
								valido = false;
							}
						}
						if (chkItem3.Checked == true && valido == true)
						{
							if (txtConcepto3.Text.Trim().Length == 0 & valido == true)
							{
								errores = "Si seleccionó el item 3 el Concepto es requerido.";
								controlfoco = txtConcepto3;
								valido = false;
							}
							else if (txtValor3.Text.Trim().Length == 0 & valido == true)
							{
								errores = "Si seleccionó el item 3 el Valor es requerido.";
								controlfoco = txtValor3;
								valido = false;
							}
						}
						if (chkItem4.Checked == true && valido == true)
						{
							if (txtConcepto4.Text.Trim().Length == 0 & valido == true)
							{
								errores = "Si seleccionó el item 4 el Concepto es requerido.";
								controlfoco = txtConcepto4;
								valido = false;
							}
							else if (txtValor4.Text.Trim().Length == 0 & valido == true)
							{
								errores = "Si seleccionó el item 4 el Valor es requerido.";
								controlfoco = txtValor4;
								valido = false;
							}
						}
						if (chkItem5.Checked == true && valido == true)
						{
							if (txtConcepto5.Text.Trim().Length == 0 & valido == true)
							{
								errores = "Si seleccionó el item 5 el Concepto es requerido.";
								controlfoco = txtConcepto5;
								valido = false;
							}
							else if (txtValor5.Text.Trim().Length == 0 & valido == true)
							{
								errores = "Si seleccionó el item 5 el Valor es requerido.";
								controlfoco = txtValor5;
								valido = false;
							}
						}
						// Validar valores positivos de items seleccionados
						if (valido == true)
						{
							// The two arrays are aligned by index, so chkItems[i] and
							// txtValores[i] describe the same item; item i is shown to the user as
							// i + 1.
							CheckBox[] chkItems = { chkItem1, chkItem2, chkItem3, chkItem4, chkItem5 };
							TextBox[] txtValores = { txtValor1, txtValor2, txtValor3, txtValor4, txtValor5 };
							for (int i = 0; i < chkItems.Length; i++)
							{
								decimal valor;
								// A checked item fails when its value is not a decimal in the
								// current culture or is zero or negative; for example "0", "-5" or
								// "abc" all stop here.
								if (chkItems[i].Checked && (!decimal.TryParse(txtValores[i].Text.Trim(), out valor) || valor <= 0))
								{
									// This check uses FrmMensaje.Error and returns at once, unlike
									// the other checks, which set errores and show a MessageBox.
									FacturacionWindows.Formularios.FrmMensaje.Error(this, "El Valor del Item " + (i + 1) + " debe ser mayor que cero.", null, "Error - Bradavel");
									txtValores[i].Focus();
									return;
								}
							}
						}
						// Fin Validar valores positivos de items seleccionados
						if (errores.Length == 0)
						{
							// "-1" is the SelectedValue of the "nothing selected" entry in this
							// handler's combo boxes; automatic payment with no client is rejected.
							if (chkCIAutomaticos.Checked == true && ddlClientes.SelectedValue.ToString() == "-1")
							{
								errores = "Si seleccionó el 'Pago Automático de Facturas', el Cliente es requerido.";
								controlfocoEmpresa = btnBuscarCliente;
							}
							if (errores.Length == 0)
							{
								// Each payment total defaults to 0, so an empty field adds nothing
								// to the sum.
								decimal totalEfectivo = 0; decimal totalVisaCredito = 0; decimal totalCuentaCuatro = 0; decimal totalCuentaDos = 0; decimal totalCuentaUno = 0;
								decimal totalFalabellaCredito = 0; decimal totalFalabellaDebito = 0; decimal totalNequi = 0; decimal totalCuentaTres = 0; decimal totalDaviPlata = 0;
								decimal totalCodensaCredito = 0; decimal totalCuentaCinco = 0; decimal totalBonosSodexho = 0; decimal totalBonosBigPass = 0; decimal totalBonosRegalo = 0;
								decimal totalValorCheque = 0;

								// Blank fields are skipped, but a non-blank, non-numeric field
								// makes Convert.ToDecimal throw, which goes to the outer catch.
								if (txtEfectivo.Text.Trim().Length != 0) totalEfectivo = Convert.ToDecimal(txtEfectivo.Text);
								if (txtVisaCredito.Text.Trim().Length != 0) totalVisaCredito = Convert.ToDecimal(txtVisaCredito.Text);
								if (txtCuentaCuatro.Text.Trim().Length != 0) totalCuentaCuatro = Convert.ToDecimal(txtCuentaCuatro.Text);
								if (txtCuentaDos.Text.Trim().Length != 0) totalCuentaDos = Convert.ToDecimal(txtCuentaDos.Text);
								if (txtCuentaUno.Text.Trim().Length != 0) totalCuentaUno = Convert.ToDecimal(txtCuentaUno.Text);
								if (txtFalabellaCredito.Text.Trim().Length != 0) totalFalabellaCredito = Convert.ToDecimal(txtFalabellaCredito.Text);
								if (txtFalabellaDebito.Text.Trim().Length != 0) totalFalabellaDebito = Convert.ToDecimal(txtFalabellaDebito.Text);
								if (txtNequi.Text.Trim().Length != 0) totalNequi = Convert.ToDecimal(txtNequi.Text);
								if (txtCuentaTres.Text.Trim().Length != 0) totalCuentaTres = Convert.ToDecimal(txtCuentaTres.Text);
								if (txtDaviPlata.Text.Trim().Length != 0) totalDaviPlata = Convert.ToDecimal(txtDaviPlata.Text);
								if (txtCodensaCredito.Text.Trim().Length != 0) totalCodensaCredito = Convert.ToDecimal(txtCodensaCredito.Text);
								if (txtCuentaCinco.Text.Trim().Length != 0) totalCuentaCinco = Convert.ToDecimal(txtCuentaCinco.Text);
								if (txtBonosSodexho.Text.Trim().Length != 0) totalBonosSodexho = Convert.ToDecimal(txtBonosSodexho.Text);
								if (txtBonosBigPass.Text.Trim().Length != 0) totalBonosBigPass = Convert.ToDecimal(txtBonosBigPass.Text);
								if (txtBonosRegalo.Text.Trim().Length != 0) totalBonosRegalo = Convert.ToDecimal(txtBonosRegalo.Text);
								if (txtValorCheque.Text.Trim().Length != 0) totalValorCheque = Convert.ToDecimal(txtValorCheque.Text);

								// Adds all sixteen payment fields; for example Efectivo 50000 and
								// Nequi 20000 with everything else blank gives totalCobrar 70000.
								var totalCobrar = totalEfectivo + totalVisaCredito + totalCuentaCuatro + totalCuentaDos + totalCuentaUno +
									totalFalabellaCredito + totalFalabellaDebito + totalNequi + totalCuentaTres + totalDaviPlata +
									totalCodensaCredito + totalCuentaCinco + totalBonosSodexho + totalBonosBigPass + totalBonosRegalo + totalValorCheque;

								// A sum of zero or less, such as all fields blank, is reported as
								// missing payment methods.
								if (totalCobrar > 0)
								{
									// When the cheque option is on, the value, number and branch
									// are checked in that order and only the first missing one is
									// reported.
									if (chkUsarCheque.Checked == true)
									{
										if (txtValorCheque.Text.Trim().Length == 0)
										{
											errores = "EL Valor del Cheque es requerido.";
											controlfoco = txtValorCheque;
										}
										else if (txtNumCheque.Text.Trim().Length == 0)
										{
											errores = "El Número de Cheque es requerido.";
											controlfoco = txtNumCheque;
										}
										else if (txtSucursalCheque.Text.Trim().Length == 0)
										{
											errores = "La Sucursal del Banco es requerido.";
											controlfoco = txtSucursalCheque;
										}
									}
									if (errores.Length == 0)
									{
										// ddlTipoRecibidoDe.Text is split on '.' and the part
										// before the first dot is compared with an enum member's
										// integer value written as text. Type Ninguno skips all
										// signer checks.
										if (ddlTipoRecibidoDe.Text.Split('.')[0] != Convert.ToInt32(Enumeradores.TiposRecibidoDe.Ninguno).ToString())
										{
											if (ddlTipoRecibidoDe.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.TiposRecibidoDe.Cliente).ToString())
											{
												// For a Cliente signer, a client must be chosen in
												// ddlRecibidoDe.
												if (ddlRecibidoDe.SelectedValue.ToString() == "-1")
												{
													errores = "El Cliente que firma el Comprobante de Ingreso es requerido.";
													controlfocoEmpresa = btnBuscarRecibidoDe;
												}
											}
											else if (ddlTipoRecibidoDe.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.TiposPagadoA.Otro).ToString())
											{
												if (txtNumIdentidadOtro.Text.Trim().Length == 0)
												{
													errores = "El Número de Identidad de quien firma el Comprobante de Ingreso es requerido.";
													controlfoco = txtNumIdentidadOtro;
												}
												else if (txtRecibidoDeOtro.Text.Trim().Length == 0)
												{
													errores = "El Nombre de quien firma el Comprobante de Ingreso es requerido.";
													controlfoco = txtRecibidoDeOtro;
												}
												else if (txtDireccionOtro.Text.Trim().Length == 0)
												{
													errores = "La Dirección de quien firma el Comprobante de Ingreso es requerida.";
													controlfoco = txtDireccionOtro;
												}
											}
										}
										// Focus goes to the text box if one was recorded,
										// otherwise to the search button recorded for a missing
										// client.
										if (errores.Length == 0)
										{
											// The typed total must equal the payment sum exactly.
											// Decimal equality is numeric, so 70000 and 70000.00
											// match, but 70000 against 69999.99 fails.
											if (Convert.ToDecimal(txtTotal.Text) == totalCobrar)
											{
												// The invoice owner check runs only when the signer
												// type is Cliente; other types go straight to the
												// duplicate and balance checks.
												if (ddlTipoRecibidoDe.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.TiposRecibidoDe.Cliente).ToString())
												{
													// One FacturasVenta object is reused. Each
													// ConsultarFacturasVenta call reloads DT for the
													// current Id, and the first row's IdCliente is
													// compared as text with the chosen client.
													var facturaVenta = new Logica.FacturasVenta();
													// The errores == "" guard makes the first
													// non-matching invoice the reported one; later items
													// are not queried.
													if (ddlFacturasVenta1.SelectedValue.ToString() != "-1" && errores == "")
													{
														facturaVenta.Id = Convert.ToInt32(ddlFacturasVenta1.SelectedValue.ToString());
														facturaVenta.ConsultarFacturasVenta();
														if (facturaVenta.DT.Rows[0]["IdCliente"].ToString() != ddlRecibidoDe.SelectedValue.ToString())
														{
															errores = "La Factura del Item 1 no corresponde al Cliente seleccionado.";
														}
													}
													if (ddlFacturasVenta2.SelectedValue.ToString() != "-1" && errores == "")
													{
														facturaVenta.Id = Convert.ToInt32(ddlFacturasVenta2.SelectedValue.ToString());
														facturaVenta.ConsultarFacturasVenta();
														if (facturaVenta.DT.Rows[0]["IdCliente"].ToString() != ddlRecibidoDe.SelectedValue.ToString())
														{
															errores = "La Factura del Item 2 no corresponde al Cliente seleccionado.";
														}
													}
													if (ddlFacturasVenta3.SelectedValue.ToString() != "-1" && errores == "")
													{
														facturaVenta.Id = Convert.ToInt32(ddlFacturasVenta3.SelectedValue.ToString());
														facturaVenta.ConsultarFacturasVenta();
														if (facturaVenta.DT.Rows[0]["IdCliente"].ToString() != ddlRecibidoDe.SelectedValue.ToString())
														{
															errores = "La Factura del Item 3 no corresponde al Cliente seleccionado.";
														}
													}
													if (ddlFacturasVenta4.SelectedValue.ToString() != "-1" && errores == "")
													{
														facturaVenta.Id = Convert.ToInt32(ddlFacturasVenta4.SelectedValue.ToString());
														facturaVenta.ConsultarFacturasVenta();
														if (facturaVenta.DT.Rows[0]["IdCliente"].ToString() != ddlRecibidoDe.SelectedValue.ToString())
														{
															errores = "La Factura del Item 4 no corresponde al Cliente seleccionado.";
														}
													}
													if (ddlFacturasVenta5.SelectedValue.ToString() != "-1" && errores == "")
													{
														facturaVenta.Id = Convert.ToInt32(ddlFacturasVenta5.SelectedValue.ToString());
														facturaVenta.ConsultarFacturasVenta();
														if (facturaVenta.DT.Rows[0]["IdCliente"].ToString() != ddlRecibidoDe.SelectedValue.ToString())
														{
															errores = "La Factura del Item 5 no corresponde al Cliente seleccionado.";
														}
													}
												}
												if (errores.Length == 0)
												{
													// Each selected invoice is compared only with the
													// items after it, which covers every pair once. For
													// example, if items 2 and 4 share an invoice, item
													// 2's check fires. An unselected item is skipped, so
													// two "-1" entries never count as duplicates.
													if (ddlFacturasVenta1.SelectedValue.ToString() != "-1" && errores == "")
													{
														if (ddlFacturasVenta1.SelectedValue.ToString() == ddlFacturasVenta2.SelectedValue.ToString() ||
															ddlFacturasVenta1.SelectedValue.ToString() == ddlFacturasVenta3.SelectedValue.ToString() ||
															ddlFacturasVenta1.SelectedValue.ToString() == ddlFacturasVenta4.SelectedValue.ToString() ||
															ddlFacturasVenta1.SelectedValue.ToString() == ddlFacturasVenta5.SelectedValue.ToString())
														{
															errores = "La Factura del Item 1 ya está siendo usada en este Comprobante de Ingreso.";
														}
													}
													if (ddlFacturasVenta2.SelectedValue.ToString() != "-1" && errores == "")
													{
														if (ddlFacturasVenta2.SelectedValue.ToString() == ddlFacturasVenta3.SelectedValue.ToString() ||
															ddlFacturasVenta2.SelectedValue.ToString() == ddlFacturasVenta4.SelectedValue.ToString() ||
															ddlFacturasVenta2.SelectedValue.ToString() == ddlFacturasVenta5.SelectedValue.ToString())
														{
															errores = "La Factura del Item 2 ya está siendo usada en este Comprobante de Ingreso.";
														}
													}
													if (ddlFacturasVenta3.SelectedValue.ToString() != "-1" && errores == "")
													{
														if (ddlFacturasVenta3.SelectedValue.ToString() == ddlFacturasVenta4.SelectedValue.ToString() ||
															ddlFacturasVenta3.SelectedValue.ToString() == ddlFacturasVenta5.SelectedValue.ToString())
														{
															errores = "La Factura del Item 3 ya está siendo usada en este Comprobante de Ingreso.";
														}
													}
													if (ddlFacturasVenta4.SelectedValue.ToString() != "-1" && errores == "")
													{
														if (ddlFacturasVenta4.SelectedValue.ToString() == ddlFacturasVenta5.SelectedValue.ToString())
														{
															errores = "La Factura del Item 4 ya está siendo usada en este Comprobante de Ingreso.";
														}
													}
													if (errores.Length == 0)
													{
														// An item's value may not exceed the balance shown
														// in its txtTotalSaldoFactura box. For example, a
														// balance of 80000 and a value of 90000 is rejected,
														// while 80000 is accepted.
														if (ddlFacturasVenta1.SelectedValue.ToString() != "-1" && errores == "")
														{
															if (Convert.ToDecimal(txtValor1.Text) > Convert.ToDecimal(txtTotalSaldoFactura1.Text))
															{
																errores = "El Valor del Item 1 no puede ser mayor al Saldo de la Factura de Venta seleccionada.";
															}
														}
														if (ddlFacturasVenta2.SelectedValue.ToString() != "-1" && errores == "")
														{
															if (Convert.ToDecimal(txtValor2.Text) > Convert.ToDecimal(txtTotalSaldoFactura2.Text))
															{
																errores = "El Valor del Item 2 no puede ser mayor al Saldo de la Factura de Venta seleccionada.";
															}
														}
														if (ddlFacturasVenta3.SelectedValue.ToString() != "-1" && errores == "")
														{
															if (Convert.ToDecimal(txtValor3.Text) > Convert.ToDecimal(txtTotalSaldoFactura3.Text))
															{
																errores = "El Valor del Item 3 no puede ser mayor al Saldo de la Factura de Venta seleccionada.";
															}
														}
														if (ddlFacturasVenta4.SelectedValue.ToString() != "-1" && errores == "")
														{
															if (Convert.ToDecimal(txtValor4.Text) > Convert.ToDecimal(txtTotalSaldoFactura4.Text))
															{
																errores = "El Valor del Item 4 no puede ser mayor al Saldo de la Factura de Venta seleccionada.";
															}
														}
														if (ddlFacturasVenta5.SelectedValue.ToString() != "-1" && errores == "")
														{
															if (Convert.ToDecimal(txtValor5.Text) > Convert.ToDecimal(txtTotalSaldoFactura5.Text))
															{
																errores = "El Valor del Item 5 no puede ser mayor al Saldo de la Factura de Venta seleccionada.";
															}
														}
														if (errores.Length == 0)
														{
															// All checks have passed; from here the header is
															// built, saved, and followed by the detail rows.
															var cI = new Logica.CI();
															// Five invoice ids, one per item. Slot 1 always
															// takes ddlFacturasVenta1's value, which can be -1.
															// Slots 2 to 5 take 0 when their item is unchecked.
															// The same array goes to EmpresaParaCI and
															// ProtegerFacturasCI.
															var __idsRetencion = new[] { Convert.ToInt32(ddlFacturasVenta1.SelectedValue), chkItem2.Checked ? Convert.ToInt32(ddlFacturasVenta2.SelectedValue) : 0, chkItem3.Checked ? Convert.ToInt32(ddlFacturasVenta3.SelectedValue) : 0, chkItem4.Checked ? Convert.ToInt32(ddlFacturasVenta4.SelectedValue) : 0, chkItem5.Checked ? Convert.ToInt32(ddlFacturasVenta5.SelectedValue) : 0 };
															var __cs = AppConfig.GetConnectionString();
															// The receipt's company is chosen by EmpresaParaCI
															// from the global company, profile and user and the
															// invoice ids; the result is nullable, as the ?? 0
															// below shows.
															cI.IdEmpresa = RetencionBorradoresSql.EmpresaParaCI(__cs, VariablesGlobales.IdEmpresa, VariablesGlobales.IdEmpresaPerfil, VariablesGlobales.IdUsuario, __idsRetencion);
															// The receipt number is read through cI after
															// IdEmpresa has been assigned on it.
															cI.Numero = cI.ConsultarCIProximoNum().ToString();
															// The date comes from txtFecha and the current hour,
															// minute and second are added on top. A chosen day
															// parsed at midnight and saved at 14:05:09 is stored
															// as that day at 14:05:09.
															cI.Fecha = Convert.ToDateTime(txtFecha.Text).AddHours(DateTime.Now.Hour).AddMinutes(DateTime.Now.Minute).AddSeconds(DateTime.Now.Second);
															if (chkUsarCheque.Checked)
															{
																cI.NumCheque = txtNumCheque.Text;
																cI.ValorCheque = Convert.ToDecimal(txtValorCheque.Text);
																cI.IdCuentaBancoCheque = Convert.ToInt32(ddlCuentaBancoCheque.SelectedValue.ToString());
																cI.SucursalCheque = txtSucursalCheque.Text;
																cI.FechaCheque = Convert.ToDateTime(txtFechaCheque.Text);
															}
															// Efectivo is set only when filled in. Efectivo and
															// the cheque value are kept apart from the three
															// group totals below.
															if (txtEfectivo.Text.Trim().Length > 0) cI.Efectivo = Convert.ToDecimal(txtEfectivo.Text);
															// TDebito, TCredito and TBonos split fourteen of the
															// sixteen payment fields into three groups, so
															// Efectivo + TDebito + TCredito + TBonos + cheque
															// equals totalCobrar. For example, Nequi 20000
															// counts in TCredito.
															cI.TDebito = totalCuentaCuatro + totalCuentaUno + totalFalabellaDebito;
															cI.TCredito = totalVisaCredito + totalCuentaDos + totalCuentaTres + totalFalabellaCredito + totalNequi + totalCodensaCredito + totalCuentaCinco + totalDaviPlata;
															cI.TBonos = totalBonosSodexho + totalBonosBigPass + totalBonosRegalo;
															if (txtVisaCredito.Text.Trim().Length != 0) cI.VisaCredito = Convert.ToDecimal(txtVisaCredito.Text);
															if (txtCuentaCuatro.Text.Trim().Length != 0) cI.CuentaCuatro = Convert.ToDecimal(txtCuentaCuatro.Text);
															if (txtCuentaDos.Text.Trim().Length != 0) cI.CuentaDos = Convert.ToDecimal(txtCuentaDos.Text);
															if (txtCuentaUno.Text.Trim().Length != 0) cI.CuentaUno = Convert.ToDecimal(txtCuentaUno.Text);
															if (txtFalabellaCredito.Text.Trim().Length != 0) cI.FalabellaCredito = Convert.ToDecimal(txtFalabellaCredito.Text);
															if (txtFalabellaDebito.Text.Trim().Length != 0) cI.FalabellaDebito = Convert.ToDecimal(txtFalabellaDebito.Text);
															if (txtNequi.Text.Trim().Length != 0) cI.Nequi = Convert.ToDecimal(txtNequi.Text);
															if (txtCuentaTres.Text.Trim().Length != 0) cI.CuentaTres = Convert.ToDecimal(txtCuentaTres.Text);
															if (txtDaviPlata.Text.Trim().Length != 0) cI.DaviPlata = Convert.ToDecimal(txtDaviPlata.Text);
															if (txtCodensaCredito.Text.Trim().Length != 0) cI.CodensaCredito = Convert.ToDecimal(txtCodensaCredito.Text);
															if (txtCuentaCinco.Text.Trim().Length != 0) cI.CuentaCinco = Convert.ToDecimal(txtCuentaCinco.Text);
															if (txtBonosSodexho.Text.Trim().Length != 0) cI.BonosSodexho = Convert.ToDecimal(txtBonosSodexho.Text);
															if (txtBonosBigPass.Text.Trim().Length != 0) cI.BonosBigPass = Convert.ToDecimal(txtBonosBigPass.Text);
															if (txtBonosRegalo.Text.Trim().Length != 0) cI.BonosRegalo = Convert.ToDecimal(txtBonosRegalo.Text);
															// ValorCheque is assigned here whenever the field is
															// filled, whether or not the cheque option is
															// checked.
															if (txtValorCheque.Text.Trim().Length != 0) cI.ValorCheque = Convert.ToDecimal(txtValorCheque.Text);
															// The preparer is always converted with no "-1"
															// test. Reviewer, approver and accountant are stored
															// only when something is chosen.
															cI.IdEmpleadoElaboro = Convert.ToInt32(ddlEmpleadosElaboro.SelectedValue);
															if (ddlEmpleadosReviso.SelectedValue.ToString() != "-1") cI.IdEmpleadoReviso = Convert.ToInt32(ddlEmpleadosReviso.SelectedValue);
															if (ddlEmpleadosAprobo.SelectedValue.ToString() != "-1") cI.IdEmpleadoAprobo = Convert.ToInt32(ddlEmpleadosAprobo.SelectedValue);
															if (ddlEmpleadosContabilizo.SelectedValue.ToString() != "-1") cI.IdEmpleadoContabilizo = Convert.ToInt32(ddlEmpleadosContabilizo.SelectedValue);
															// The type id is the numeric prefix of the combo
															// text; a prefix that is not an integer would make
															// Convert.ToInt32 throw.
															cI.IdTipoRecibidoDe = Convert.ToInt32(ddlTipoRecibidoDe.Text.Split('.')[0]);
															if (ddlTipoRecibidoDe.Text.Split('.')[0] != Convert.ToInt32(Enumeradores.TiposRecibidoDe.Ninguno).ToString())
															{
																if (ddlTipoRecibidoDe.Text.Split('.')[0] ==
																	Convert.ToInt32(Enumeradores.TiposRecibidoDe.Cliente).ToString())
																{
																	cI.IdRecibidoDe = Convert.ToInt32(ddlRecibidoDe.SelectedValue);
																}
																else
																{
																	cI.IdTipoIdentidadOtro = Convert.ToInt32(ddlTiposIdentidadOtro.SelectedValue);
																	cI.NunIdentidadOtro = txtNumIdentidadOtro.Text;
																	cI.RecibidoDeOtro = txtRecibidoDeOtro.Text;
																	cI.IdCiudadDireccionOtro = Convert.ToInt32(ddlCiudadesOtro.SelectedValue);
																	cI.DireccionOtro = txtDireccionOtro.Text;
																}
															}
															if (txtObservaciones.Text.Trim().Length > 0) cI.Observaciones = txtObservaciones.Text;
															cI.Total = Convert.ToDecimal(txtTotal.Text);
															cI.Anulado = false;
															cI.InicialFactura = false;
															cI.IdCiudad = Convert.ToInt32(ddlCiudades.SelectedValue);
															if (!string.IsNullOrWhiteSpace(txtTotalBase.Text)) cI.TotalBase = Convert.ToDecimal(txtTotalBase.Text);
															if (!string.IsNullOrWhiteSpace(txtTotalIva.Text)) cI.TotalIva = Convert.ToDecimal(txtTotalIva.Text);
															cI.IdUsuarioInserto = VariablesGlobales.IdUsuario;
															cI.IdUsuarioModifico = VariablesGlobales.IdUsuario;
															// The header's IdFactura is item 1's invoice when
															// one is selected; invoices of other items are
															// stored only on their detail rows.
															if (ddlFacturasVenta1.SelectedValue.ToString() != "-1") cI.IdFactura = Convert.ToInt32(ddlFacturasVenta1.SelectedValue);
															int idGeneradoCI;
															// The protection scope wraps the header insert and
															// every detail insert, and is disposed when the
															// block ends, including when an insert throws.
															using (RetencionBorradoresSql.ProtegerFacturasCI(__cs, cI.IdEmpresa ?? 0, __idsRetencion))
															{
																// The header must be inserted first, because
																// IdGenerado supplies the IdCI for each detail row
																// and the report query below.
																cI.IngresarCI();
																idGeneradoCI = cI.IdGenerado;
																// A single CIDetalle object is reused for every
																// checked item, and IngresarCIDetalle is called once
																// per item.
																var cIDetalle = new Logica.CIDetalle();
																cIDetalle.IdCI = cI.IdGenerado;
																cIDetalle.IdUsuarioInserto = VariablesGlobales.IdUsuario;
																cIDetalle.IdUsuarioModifico = VariablesGlobales.IdUsuario;
																if (chkItem1.Checked)
																{
																	// Every detail row is posted to the CajaGeneral
																	// account.
																	cIDetalle.IdCuenta = Convert.ToInt32(Enumeradores.CuentasPuc.CajaGeneral);
																	cIDetalle.Concepto = txtConcepto1.Text;
																	cIDetalle.Valor = Convert.ToDecimal(txtValor1.Text);
																	// IdFactura, Base and Iva are reset to null for each
																	// item so an earlier item's invoice, base or VAT
																	// does not carry over to an item that leaves them
																	// blank.
																	cIDetalle.IdFactura = null;
																	if (ddlFacturasVenta1.SelectedValue.ToString() != "-1") cIDetalle.IdFactura = Convert.ToInt32(ddlFacturasVenta1.SelectedValue);
																	cIDetalle.Base = null;
																	cIDetalle.Iva = null;
																	if (!string.IsNullOrWhiteSpace(txtBase1.Text)) cIDetalle.Base = Convert.ToDecimal(txtBase1.Text);
																	if (!string.IsNullOrWhiteSpace(txtIva1.Text)) cIDetalle.Iva = Convert.ToDecimal(txtIva1.Text);
																	cIDetalle.IngresarCIDetalle();
																}
																if (chkItem2.Checked)
																{
																	cIDetalle.IdCuenta = Convert.ToInt32(Enumeradores.CuentasPuc.CajaGeneral);
																	cIDetalle.Concepto = txtConcepto2.Text;
																	cIDetalle.Valor = Convert.ToDecimal(txtValor2.Text);
																	cIDetalle.IdFactura = null;
																	if (ddlFacturasVenta2.SelectedValue.ToString() != "-1") cIDetalle.IdFactura = Convert.ToInt32(ddlFacturasVenta2.SelectedValue);
																	cIDetalle.Base = null;
																	cIDetalle.Iva = null;
																	if (!string.IsNullOrWhiteSpace(txtBase2.Text)) cIDetalle.Base = Convert.ToDecimal(txtBase2.Text);
																	if (!string.IsNullOrWhiteSpace(txtIva2.Text)) cIDetalle.Iva = Convert.ToDecimal(txtIva2.Text);
																	cIDetalle.IngresarCIDetalle();
																}
																if (chkItem3.Checked)
																{
																	cIDetalle.IdCuenta = Convert.ToInt32(Enumeradores.CuentasPuc.CajaGeneral);
																	cIDetalle.Concepto = txtConcepto3.Text;
																	cIDetalle.Valor = Convert.ToDecimal(txtValor3.Text);
																	cIDetalle.IdFactura = null;
																	if (ddlFacturasVenta3.SelectedValue.ToString() != "-1") cIDetalle.IdFactura = Convert.ToInt32(ddlFacturasVenta3.SelectedValue);
																	cIDetalle.Base = null;
																	cIDetalle.Iva = null;
																	if (!string.IsNullOrWhiteSpace(txtBase3.Text)) cIDetalle.Base = Convert.ToDecimal(txtBase3.Text);
																	if (!string.IsNullOrWhiteSpace(txtIva3.Text)) cIDetalle.Iva = Convert.ToDecimal(txtIva3.Text);
																	cIDetalle.IngresarCIDetalle();
																}
																if (chkItem4.Checked)
																{
																	cIDetalle.IdCuenta = Convert.ToInt32(Enumeradores.CuentasPuc.CajaGeneral);
																	cIDetalle.Concepto = txtConcepto4.Text;
																	cIDetalle.Valor = Convert.ToDecimal(txtValor4.Text);
																	cIDetalle.IdFactura = null;
																	if (ddlFacturasVenta4.SelectedValue.ToString() != "-1") cIDetalle.IdFactura = Convert.ToInt32(ddlFacturasVenta4.SelectedValue);
																	cIDetalle.Base = null;
																	cIDetalle.Iva = null;
																	if (!string.IsNullOrWhiteSpace(txtBase4.Text)) cIDetalle.Base = Convert.ToDecimal(txtBase4.Text);
																	if (!string.IsNullOrWhiteSpace(txtIva4.Text)) cIDetalle.Iva = Convert.ToDecimal(txtIva4.Text);
																	cIDetalle.IngresarCIDetalle();
																}
																if (chkItem5.Checked)
																{
																	cIDetalle.IdCuenta = Convert.ToInt32(Enumeradores.CuentasPuc.CajaGeneral);
																	cIDetalle.Concepto = txtConcepto5.Text;
																	cIDetalle.Valor = Convert.ToDecimal(txtValor5.Text);
																	cIDetalle.IdFactura = null;
																	if (ddlFacturasVenta5.SelectedValue.ToString() != "-1") cIDetalle.IdFactura = Convert.ToInt32(ddlFacturasVenta5.SelectedValue);
																	cIDetalle.Base = null;
																	cIDetalle.Iva = null;
																	if (!string.IsNullOrWhiteSpace(txtBase5.Text)) cIDetalle.Base = Convert.ToDecimal(txtBase5.Text);
																	if (!string.IsNullOrWhiteSpace(txtIva5.Text)) cIDetalle.Iva = Convert.ToDecimal(txtIva5.Text);
																	cIDetalle.IngresarCIDetalle();
																}
															} //using protección RetencionBorradoresSql

															// The receipt is saved by this point, so an
															// exception in the report code below reaches the
															// outer catch without undoing the save.
															MessageBox.Show("Comprobante de Ingreso ingresado correctamente.");

															string conectionStringFactura;
															// AlcanceFacturador 1 selects the local connection
															// string; any other value selects the remote one.
															if (VariablesGlobales.AlcanceFacturador == 1) conectionStringFactura = VariablesGlobales.ConnectionStringWindows;
															else conectionStringFactura = VariablesGlobales.ConnectionStringWindowsRemoto;
															// The report layout is looked up by Tipo "CI" and
															// rendered only when exactly one row matches; with
															// zero or several rows, printing is skipped and the
															// form is still reset.
															var consultarReportesTabla = new Logica.Reportes();
															consultarReportesTabla.Tipo = "CI";
															consultarReportesTabla.ConsultarReportes();
															if (consultarReportesTabla.DT.Rows.Count == 1)
															{
																// Reset clears the viewer's previous report and data
																// sources before the new layout and data are loaded.
																rpvCI.Reset();

																ReportViewerHelper.CargarReporte(rpvCI,
																	consultarReportesTabla.DT.Rows[0]["Nombre"].ToString());

																// Both adapters are pointed at the chosen connection
																// before any Fill call.
																consultarCIReporteTableAdapter.Connection.ConnectionString = conectionStringFactura;
																consultarReportesDatosBasicosCITableAdapter.Connection.ConnectionString = conectionStringFactura;

																try
																{
																	// A failed Fill is tried once more; if the second
																	// attempt also fails, the exception goes to the
																	// outer catch.
																	consultarReportesDatosBasicosCITableAdapter.Fill(dataSetCI.ConsultarReportesDatosBasicos, VariablesGlobales.IdUsuario);
																}
																catch (Exception)
																{
																	consultarReportesDatosBasicosCITableAdapter.Fill(dataSetCI.ConsultarReportesDatosBasicos, VariablesGlobales.IdUsuario);
																}
																var reportDataSource1 = new ReportDataSource();
																// ReportDataSource names must match the dataset
																// names in the report definition, or the report
																// cannot bind this data.
																reportDataSource1.Name = "dataSetConsultarReportesDatosBasicos";
																reportDataSource1.Value = dataSetCI.ConsultarReportesDatosBasicos;
																rpvCI.LocalReport.DataSources.Add(reportDataSource1);

																try
																{
																	// Loads the receipt just saved, using the id taken
																	// from IdGenerado inside the protection scope.
																	consultarCIReporteTableAdapter.Fill(this.dataSetCI.ConsultarCIReporte, idGeneradoCI);
																}
																catch (Exception)
																{
																	consultarCIReporteTableAdapter.Fill(this.dataSetCI.ConsultarCIReporte, idGeneradoCI);
																}
																var reportDataSource2 = new ReportDataSource();
																reportDataSource2.Name = "dataSetConsultarCIReporte";
																reportDataSource2.Value = dataSetCI.ConsultarCIReporte;
																rpvCI.LocalReport.DataSources.Add(reportDataSource2);

																// Renders the report once both data sources are
																// attached.
																rpvCI.RefreshReport();
															}

															// The form's load routine runs first, and then every
															// item, payment, cheque and signer field is emptied
															// for the next receipt.
															IngresarCI_Load(new object(), new EventArgs());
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
															txtBase1.Text = "";
															txtBase2.Text = "";
															txtBase3.Text = "";
															txtBase4.Text = "";
															txtBase5.Text = "";
															txtIva1.Text = "";
															txtIva2.Text = "";
															txtIva3.Text = "";
															txtIva4.Text = "";
															txtIva5.Text = "";
															txtTotalNetoFactura1.Text = "";
															txtTotalNetoFactura2.Text = "";
															txtTotalNetoFactura3.Text = "";
															txtTotalNetoFactura4.Text = "";
															txtTotalNetoFactura5.Text = "";
															txtTotalIvaFactura1.Text = "";
															txtTotalIvaFactura2.Text = "";
															txtTotalIvaFactura3.Text = "";
															txtTotalIvaFactura4.Text = "";
															txtTotalIvaFactura5.Text = "";
															txtTotalSaldoFactura1.Text = "";
															txtTotalSaldoFactura2.Text = "";
															txtTotalSaldoFactura3.Text = "";
															txtTotalSaldoFactura4.Text = "";
															txtTotalSaldoFactura5.Text = "";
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
															// Turning off the cheque option along with its
															// fields leaves no cheque data for the next receipt.
															chkUsarCheque.Checked = false;
															txtNumCheque.Text = "";
															txtSucursalCheque.Text = "";
															txtNumIdentidadOtro.Text = "";
															txtRecibidoDeOtro.Text = "";
															txtDireccionOtro.Text = "";
															// The signer type combo is re-enabled and set back
															// to its first entry.
															ddlTipoRecibidoDe.Enabled = true;
															ddlTipoRecibidoDe.SelectedIndex = 0;
														}
														else
														{
															// Reports a value above an invoice balance; no
															// record has been written.
															MessageBox.Show(errores);
														}
													}
													else
													{
														// Reports a duplicate invoice among the items.
														MessageBox.Show(errores);
													}
												}
												else
												{
													// Reports an invoice that belongs to a client other
													// than the chosen signer.
													MessageBox.Show(errores);
												}
											}
											else
											{
												// Shown when the typed total differs from the
												// payment sum; focus returns to the cash field.
												MessageBox.Show("El Valor Total del Comprobante de Ingreso y la Suma de los Medios de Pago deben ser Iguales.");
												txtEfectivo.Focus();
											}
										}
										else
										{
											MessageBox.Show(errores);
											if (controlfoco != null) controlfoco.Focus();
											else if (controlfocoEmpresa != null) controlfocoEmpresa.Focus();
										}
									}
									else
									{
										// Reports the missing cheque field, whose text box was
										// recorded in controlfoco.
										MessageBox.Show(errores); controlfoco.Focus();
									}
								}
								else
								{
									// Reached when the payment sum is zero or negative.
									MessageBox.Show("Los Medios de Pago son requeridos.");
									txtEfectivo.Focus();
								}
							}
							else
							{
								// Reports automatic payment without a client and focuses the
								// client search button.
								MessageBox.Show(errores);
								controlfocoEmpresa.Focus();
							}
						}
						else
						{
							// Reports the first item missing its Concepto or Valor and focuses
							// that text box.
							MessageBox.Show(errores);
							controlfoco.Focus();
						}
					}
					else
					{
						// Reached when no item is checked and automatic payment is off.
						MessageBox.Show("Al menos un Item en el Detalle o el Pago Automático es requerido.");
						chkItem1.Focus();
					}
				}
				catch (Exception ex)
				{
					// Catches conversion errors, failed queries and inserts, and failures from the
					// second Fill attempt, and shows only the exception message.
					MessageBox.Show("Error: " + ex.Message);
				}
			}
		}
	}
}
