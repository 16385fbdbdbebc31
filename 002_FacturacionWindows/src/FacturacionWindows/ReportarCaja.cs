/*
 * A cash-report form ("caja") that, on load, fills its resolution and user list boxes and restores
 * selections and a date range saved in VariablesGlobales. It then runs the report right away when
 * VariablesGlobales.ReportarCaja is set, and hides the report and print buttons for seller
 * profiles unless CajaVendedores allows them. The F12 key runs the report and F11 runs and prints
 * it, under the same profile rule. The report and print work happens in btnReportarCaja_Click and
 * btnImprimirCaja_Click, which this code calls directly with a placeholder sender and empty
 * EventArgs.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Reporting.WinForms;
using ClosedXML.Excel;

namespace FacturacionWindows
{
	public partial class ReportarCaja : FormBase
	{
		/// <summary>
		/// Designer controls: grids and totals for each income and expense extract, checkboxes that
		/// pick extracts, list boxes for resolutions and users, the two date pickers, and the
		/// ReportViewer.
		/// </summary>
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.DataGridView grvAbonosApartados;
		private System.Windows.Forms.DataGridView grvFacturasVentaCredito;
		private System.Windows.Forms.DataGridView grvFacturasVentaContado;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button btnReportarCaja;
		private System.Windows.Forms.Label lblTotalFacturasVentaContado;
		private System.Windows.Forms.Label lblTotalAbonosFacturasVentaCredito;
		private System.Windows.Forms.Label lblTotalVales;
		private System.Windows.Forms.Label lblTotalAbonosApartados;
		private System.Windows.Forms.GroupBox gbOtrosFiltros;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.ListBox lsbResolucionesFacturasVenta;
		private System.Windows.Forms.DataGridView grvVales;
		private System.Windows.Forms.DataGridView grvOtrosIngresos;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.Label lblTotalNotasCreditoDevoluciones;
		private System.Windows.Forms.Label lblTotalAbonosFacturasCompraCredito;
		private System.Windows.Forms.Label lblTotalFacturasCompraContado;
		private System.Windows.Forms.DataGridView grvNotasCreditoDevoluciones;
		private System.Windows.Forms.DataGridView grvFacturasCompraCredito;
		private System.Windows.Forms.DataGridView grvFacturasCompraContado;
		private System.Windows.Forms.Label label19;
		private System.Windows.Forms.Label label20;
		private System.Windows.Forms.Label label21;
		private System.Windows.Forms.GroupBox gbResolucionesFacturasCompra;
		private System.Windows.Forms.ListBox lsbResolucionesFacturasCompra;
		private System.Windows.Forms.GroupBox groupBox7;
		private System.Windows.Forms.Label lblTotalFacturasVentaContado2;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label lblTotalOtrosIngresos2;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.Label lblTotalVales2;
		private System.Windows.Forms.Label label25;
		private System.Windows.Forms.Label lblTotalAbonosApartados2;
		private System.Windows.Forms.Label label24;
		private System.Windows.Forms.Label lblTotalAbonosFacturasVentaCredito2;
		private System.Windows.Forms.Label label22;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Label lblTotalOtrosIngresos;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label lblTotalGastosXConcepto;
		private System.Windows.Forms.DataGridView grvGastosXConcepto;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Label lblTotalFacturasCompraContado2;
		private System.Windows.Forms.Label lblTotalGastosXConcepto2;
		private System.Windows.Forms.Label label30;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label lblTotalNotasCreditoDevoluciones2;
		private System.Windows.Forms.Label label29;
		private System.Windows.Forms.Label lblTotalAbonosFacturasCompraCredito2;
		private System.Windows.Forms.Label label28;
		private System.Windows.Forms.GroupBox groupBox5;
		private System.Windows.Forms.Label lblTotalIngresos;
		private System.Windows.Forms.Label lblTotalEnCaja;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label lblTotalEgresos;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.Label label26;
		private System.Windows.Forms.Label lblTotalSaldoInicial;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Button btnImprimirCaja;
		private Microsoft.Reporting.WinForms.ReportViewer rpvCaja;
		/// <summary>
		/// Typed DataSetCaja and its generated table adapters, one per stored query of the cash
		/// extract.
		/// </summary>
		private FacturacionWindows.DataSetCajaTableAdapters.ConsultarReportesDatosBasicosTableAdapter consultarReportesDatosBasicosTableAdapter;
		private DataSetCaja dataSetCaja;
		private System.Windows.Forms.CheckBox chkFacturasVentaContado;
		private System.Windows.Forms.CheckBox chkAbonosFacturasVentaCredito;
		private System.Windows.Forms.CheckBox chkAbonosApartados;
		private System.Windows.Forms.CheckBox chkVales;
		private System.Windows.Forms.CheckBox chkOtrosIngresos;
		private System.Windows.Forms.CheckBox chkFacturasCompraContado;
		private System.Windows.Forms.GroupBox groupBox6;
		private System.Windows.Forms.CheckBox chkGastosXConcepto;
		private System.Windows.Forms.CheckBox chkNotasCreditoDevoluciones;
		private System.Windows.Forms.CheckBox chkAbonosFacturasCompraCredito;
		private FacturacionWindows.DataSetCajaTableAdapters.ConsultarFacturasVentaXFormaPagoExtractoContadoTableAdapter consultarFacturasVentaXFormaPagoExtractoContadoTableAdapter;
		private FacturacionWindows.DataSetCajaTableAdapters.ConsultarFacturasVentaXFormaPagoExtractoCreditoTableAdapter consultarFacturasVentaXFormaPagoExtractoCreditoTableAdapter;
		private FacturacionWindows.DataSetCajaTableAdapters.ConsultarApartadosExtractoTableAdapter consultarApartadosExtractoTableAdapter;
		private FacturacionWindows.DataSetCajaTableAdapters.ConsultarValesExtractoTableAdapter consultarValesExtractoTableAdapter;
		private FacturacionWindows.DataSetCajaTableAdapters.ConsultarCIOtrosIngresosXConceptoExtractoTableAdapter consultarCIOtrosIngresosXConceptoExtractoTableAdapter;
		private FacturacionWindows.DataSetCajaTableAdapters.ConsultarFacturasCompraXFormaPagoExtractoContadoTableAdapter consultarFacturasCompraXFormaPagoExtractoContadoTableAdapter;
		private FacturacionWindows.DataSetCajaTableAdapters.ConsultarFacturasCompraXFormaPagoExtractoCreditoTableAdapter consultarFacturasCompraXFormaPagoExtractoCreditoTableAdapter;
		private FacturacionWindows.DataSetCajaTableAdapters.ConsultarCEDevolucionesExtractoTableAdapter consultarCEDevolucionesExtractoTableAdapter;
		private FacturacionWindows.DataSetCajaTableAdapters.ConsultarCEGastosXConceptoExtractoTableAdapter consultarCEGastosXConceptoExtractoTableAdapter;
		private System.Windows.Forms.Button btnLimpiarResoluciones;
		private System.Windows.Forms.Button btnTodasResoluciones;
		private System.Windows.Forms.Label lblTotalIngresosMenosEgresos;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.DateTimePicker txtFechaFinal;
		private System.Windows.Forms.DateTimePicker txtFechaInicial;
		private FacturacionWindows.DataSetCajaTableAdapters.ConsultarCIXMedioPagoTableAdapter consultarCIXMedioPagoTableAdapter;
		private FacturacionWindows.DataSetCajaTableAdapters.ConsultarFacturasVentaDetalleDescuentosTableAdapter consultarFacturasVentaDetalleDescuentosTableAdapter;
		private System.Windows.Forms.CheckBox chkDescuentosVentas;
		private System.Windows.Forms.CheckBox chkMedioPagoVentas;
		private System.Windows.Forms.Button btnDesCheckearTodosExtractos;
		private System.Windows.Forms.Button btnCheckearTodosExtractos;
		private System.Windows.Forms.GroupBox gbUsuarios;
		private System.Windows.Forms.Button btnDesCheckearTodosUsuarios;
		private System.Windows.Forms.ListBox lsbUsuarios;
		private System.Windows.Forms.Button btnCheckearTodosUsuarios;
		/// <summary>
		/// Starts as null.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Builds the designer controls first. Then it shows the menu, hides the close button and
		/// marks ReportarCaja as the active menu item.
		/// </summary>
		public ReportarCaja()
		{
			InitializeComponent();
			this.MostrarMenu = true;
			this.MostrarBotonCerrar = false;
			ItemMenuActivo = MenuItemActivo.ReportarCaja;
		}

		/// <summary>
		/// Restores the previous filter state before any report runs, because the saved selections
		/// are applied to lists that must already be loaded.
		/// </summary>
		private void ReportarCaja_Load(object sender, EventArgs e)
		{
			try
			{
				// Replaces the title with the text returned by AgregaVersionTextoBarraTitulo,
				// which is given the designer title.
				this.Text = Utilidadess.AgregaVersionTextoBarraTitulo(this.Text);
				// The three list boxes are filled before any SetSelected call below, since those
				// calls index into their items.
				CargarListBoxResolucionesFacturasVenta();
				CargarListBoxResolucionesFacturasCompra();
				CargarListBoxUsuarios();

				// Each stored value is passed to SetSelected as a list position, not matched
				// against item values, so it must be a valid index into the freshly loaded list.
				// For example, a stored 3 selects the fourth resolution. An out-of-range value
				// throws, and the catch below then skips every later step, including the dates and
				// the button rules. A null list means nothing was saved and leaves the box
				// unselected.
				if (VariablesGlobales.RCSIIdResolucionesFacturasVenta != null)
					for (int i = 0; i < VariablesGlobales.RCSIIdResolucionesFacturasVenta.Count; i++)
						lsbResolucionesFacturasVenta.SetSelected(VariablesGlobales.RCSIIdResolucionesFacturasVenta[i], true);

				if (VariablesGlobales.RCSIIdResolucionesFacturasCompra != null)
					for (int i = 0; i < VariablesGlobales.RCSIIdResolucionesFacturasCompra.Count; i++)
						lsbResolucionesFacturasCompra.SetSelected(VariablesGlobales.RCSIIdResolucionesFacturasCompra[i], true);

				if (VariablesGlobales.RCSIIdUsuarios != null)
					for (int i = 0; i < VariablesGlobales.RCSIIdUsuarios.Count; i++)
						lsbUsuarios.SetSelected(VariablesGlobales.RCSIIdUsuarios[i], true);

				// A saved start date sets the picker and checks it. Without a saved value the
				// picker keeps its designer default and checked state.
				if (VariablesGlobales.RCFechaInicial.HasValue)
				{ txtFechaInicial.Value = Convert.ToDateTime(VariablesGlobales.RCFechaInicial); txtFechaInicial.Checked = true; }

				if (VariablesGlobales.RCFechaFinal.HasValue)
				{ txtFechaFinal.Value = Convert.ToDateTime(VariablesGlobales.RCFechaFinal); txtFechaFinal.Checked = true; }

				// The purchase-invoice resolution group is always hidden here, whatever was
				// restored into its list box.
				this.gbResolucionesFacturasCompra.Visible = false;

				// Runs the report immediately with the restored filters when the global flag asks
				// for it. The handler receives a dummy sender, so it must not rely on sender or e.
				if (VariablesGlobales.ReportarCaja) btnReportarCaja_Click(new object(), new EventArgs());

				// Hides both buttons only when the user is VENDEDOR or VENDEDOR_EXTERNO and
				// CajaVendedores is false. Any other profile, or a seller with CajaVendedores
				// true, keeps them. This check runs after the automatic report call above.
				if ((VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR)
					|| (VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR_EXTERNO))) && VariablesGlobales.CajaVendedores == false)
				{
					this.btnReportarCaja.Visible = false;
					this.btnImprimirCaja.Visible = false;
				}
			}
			catch (Exception ex)
			{
				// Any failure during loading is reported by its message only. The form stays open
				// with whatever steps had completed.
				MessageBox.Show("Error: " + ex.Message);
			}
		}

		/// <summary>
		/// Keyboard shortcuts for the report. The permission test is the negation of the condition
		/// that hides the buttons on load, so the keys work exactly when the buttons stay visible.
		/// </summary>
		private void ReportarCaja_KeyDown(System.Object sender, System.Windows.Forms.KeyEventArgs e)
		{
			try
			{
				// F12 only refreshes the report. For example, a VENDEDOR with CajaVendedores false
				// gets true inside the negation, so the negation is false and the OR with false is
				// false, and nothing happens.
				if (e.KeyCode == System.Windows.Forms.Keys.F12)
				{
					if (!(VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR)
					|| (VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR_EXTERNO))) || VariablesGlobales.CajaVendedores == true) btnReportarCaja_Click(new object(), new EventArgs());
				}
				else if (e.KeyCode == System.Windows.Forms.Keys.F11)
				{
					// F11 refreshes and then prints. Reporting comes first so that the print uses
					// the data just loaded.
					if (!(VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR)
					|| (VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR_EXTERNO))) || VariablesGlobales.CajaVendedores == true)
					{ btnReportarCaja_Click(new object(), new EventArgs()); btnImprimirCaja_Click(new object(), new EventArgs()); }
				}
			}
			catch (Exception ex)
			{
				// Errors from either handler surface here as a message box instead of propagating
				// out of the key event.
				MessageBox.Show("Error: " + ex.Message);
			}
		}
	}
}
