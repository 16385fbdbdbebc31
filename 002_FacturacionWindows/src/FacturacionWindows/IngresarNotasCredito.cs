/*
 * Records a manual credit note against a sales invoice from a five-row entry form. Loading fills
 * the combos, proposes the next note number and caps the date at today. Saving runs in a fixed
 * order, and any failed step stops the save: field checks, a concept-line rule for accepted
 * electronic invoices, a service prevalidation, the POS PIN, and a refund confirmation when there
 * is an excess. Only then does it call the transactional save, print, send, clear the form and
 * show the final message. Every row-oriented helper reads the same five control sets through
 * arrays indexed 0–4, which match on-screen items 1–5.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FacturacionWindows.Formularios;
using FacturacionWindows.Models;
using FacturacionWindows.Services;
using Microsoft.Reporting.WinForms;

namespace FacturacionWindows
{
    public partial class IngresarNotasCredito : FormBase
    {
        private FacturacionWindows.Models.EstadoFacturaParaNotaCredito _estadoFactura;

        private Panel panel5;
        private Label label20;
        private Panel panel4;
        private Button btnGuardar;
        private Panel panel3;
        private Label label11;
        private ReportViewer rpvUnDataSetFacturasVenta;
        private Panel pnlDatosCliente;
        private ReportViewer rpvDosDataSetFacturasVentaApartado;
        private CheckBox chkMovProductos1;
        private Label label1;
        private DateTimePicker txtFecha;
        private Label label43;
        private TextBox txtNumero;
        private Label label44;
        private Panel panel9;
        private Label label8;
        private ComboBox ddlFacturasVenta;
        private Label label45;
        private Label label2;
        private Label label5;
        private Label label4;
        private Button btnBorrarFacturasVenta;
        private Label label3;
        private TextBox txtObservaciones;
        private Label label53;
        private TextBox txtTotal;
        private Label label51;
        private Label lblAbonadoFactura;
        private TextBox txtAbonadoFactura;
        private Label lblDevueltoFactura;
        private TextBox txtDevueltoFactura;
        private Label lblSaldoPendienteFactura;
        private TextBox txtSaldoPendienteFactura;
        private Label lblRetencionesFactura;
        private TextBox txtRetencionesFactura;
        private Label lblReembolsoPrevisto;
        private TextBox txtReembolsoPrevisto;
        private Label label42;
        private Label label46;
        private Button btnBorrarProducto5;
        private Button btnBuscarProducto5;
        private Label label47;
        private Label label48;
        private Label label17;
        private Label label18;
        private Button btnBorrarProducto4;
        private Button btnBuscarProducto4;
        private Label label19;
        private Label label29;
        private Label label13;
        private Label label14;
        private Button btnBorrarProducto3;
        private Button btnBuscarProducto3;
        private Label label15;
        private Label label16;
        private Label label6;
        private Label label7;
        private Button btnBorrarProducto2;
        private Button btnBuscarProducto2;
        private Label label10;
        private Label label12;
        private ComboBox ddlEmpleadosElaboro;
        private Label label56;
        private Panel panel1;
        private Button btnBorrarEmpleadosContabilizo;
        private Button btnBuscarEmpleadosContabilizo;
        private ComboBox ddlEmpleadosContabilizo;
        private Label label59;
        private Button btnBorrarEmpleadosAprobo;
        private Button btnBuscarEmpleadosAprobo;
        private ComboBox ddlEmpleadosAprobo;
        private Label label58;
        private Button btnBorrarEmpleadosReviso;
        private Button btnBuscarEmpleadosReviso;
        private Button btnBuscarEmpleadosElaboro;
        private ComboBox ddlEmpleadosReviso;
        private Label label57;
        private Button btnBuscarFacturasVenta;
        private Label label41;
        private Label label22;
        private Label label40;
        private Label label21;
        private Label label9;
        private CheckBox chkMovProductos5;
        private CheckBox chkMovProductos4;
        private CheckBox chkMovProductos3;
        private CheckBox chkMovProductos2;
        private Button btnBorrarProducto1;
        private ComboBox ddlProductos1;
        private ComboBox ddlProductos5;
        private ComboBox ddlProductos4;
        private ComboBox ddlProductos3;
        private ComboBox ddlProductos2;
        public TextBox txtCantidad5;
        public TextBox txtCantidad4;
        public TextBox txtCantidad3;
        public TextBox txtCantidad2;
        public TextBox txtCantidad1;
        /// <summary>
        /// Hidden per-row text holding the invoice detail id picked for that row. Validation
        /// requires it for inventory-moving rows and compares it across rows to catch duplicates.
        /// </summary>
        public TextBox hidIdFacturasVentaDetalle1;
        public TextBox hidIdFacturasVentaDetalle2;
        public TextBox hidIdFacturasVentaDetalle3;
        public TextBox hidIdFacturasVentaDetalle4;
        public TextBox hidIdFacturasVentaDetalle5;
        /// <summary>
        /// Hidden per-row text holding the invoiced quantity of the chosen detail line. Validation
        /// uses it as the ceiling for the total credited quantity.
        /// </summary>
        public TextBox hidCantidad5;
        public TextBox hidCantidad4;
        public TextBox hidCantidad3;
        public TextBox hidCantidad2;
        public TextBox hidCantidad1;
        public TextBox hidValor5;
        public TextBox hidValor4;
        public TextBox hidValor3;
        public TextBox hidValor2;
        public TextBox hidValor1;
        public TextBox txtValor1;
        public TextBox txtConcepto1;
        public TextBox txtValor5;
        public TextBox txtConcepto5;
        public TextBox txtValor4;
        public TextBox txtConcepto4;
        public TextBox txtValor3;
        public TextBox txtConcepto3;
        public TextBox txtValor2;
        public TextBox txtConcepto2;
        public TextBox hidTotalFinal;
        public TextBox hidIdFormaPago;
        protected Button btnBuscarProducto1;
        private ReportViewer rpvNotasCredito;
        private DataSetNotasCredito dataSetNotasCredito;
        private FacturacionWindows.DataSetNotasCreditoTableAdapters.ConsultarNotaCreditoReporteTableAdapter consultarNotaCreditoReporteTableAdapter;
        private FacturacionWindows.DataSetNotasCreditoTableAdapters.ConsultarReportesDatosBasicosTableAdapter consultarReportesDatosBasicosNotasCreditoTableAdapter;
        private System.ComponentModel.IContainer components = null;

        public IngresarNotasCredito()
        {
            // The designer controls must exist before the base-class menu settings below are
            // applied.
            InitializeComponent();

            MostrarMenu = true;
            MostrarBotonCerrar = false;
            ItemMenuActivo = MenuItemActivo.IngresarNotaCredito;
        }

        #region Métodos Formulario

        private void IngresarNotasCredito_Load(object sender, EventArgs e)
        {
            try
            {
                // Everything in Load runs inside one try, so a failure in any step is logged and
                // reported instead of leaving the form half-initialised without notice.
                this.Text = Utilidadess.AgregaVersionTextoBarraTitulo(this.Text);

                CalcularTotal();
                // Each combo is loaded with -1, the same value the validation treats as "nothing
                // selected".
                CargarComboFacturasVenta(-1);
                CargarComboEmpleadosAprobo(-1);
                CargarComboEmpleadosContabilizo(-1);
                CargarComboEmpleadosReviso(-1);

                this.ActiveControl = btnBuscarFacturasVenta;

                var objNotasCredito = new Logica.NotasCredito();
                objNotasCredito.IdEmpresa = Convert.ToInt32(VariablesGlobales.IdEmpresaPerfil);
                // The proposed number comes from the logic layer for the current profile's
                // company.
                txtNumero.Text = objNotasCredito.ConsultarNotaCreditoProximoNum().ToString();
                txtFecha.Text = DateTime.Now.Date.ToShortDateString();
                // Capping MaxDate at today keeps the date picker from accepting future dates.
                txtFecha.MaxDate = DateTime.Now.Date;

                // The "prepared by" employee is preselected only when there is a logged-in user
                // with a linked employee. Otherwise it stays empty, and validation will demand it.
                if (VariablesGlobales.IdUsuario != null && VariablesGlobales.IdEmpleado.HasValue)
                {
                    CargarComboEmpleadosElaboro(VariablesGlobales.IdEmpleado.Value);
                }

                // Each row's CheckedChanged handler is run once with the initial check state, as
                // though the user had toggled it, so every row starts consistent with its
                // checkbox.
                chkMovProductos1_CheckedChanged(new Object(), new EventArgs());
                chkMovProductos2_CheckedChanged(new Object(), new EventArgs());
                chkMovProductos3_CheckedChanged(new Object(), new EventArgs());
                chkMovProductos4_CheckedChanged(new Object(), new EventArgs());
                chkMovProductos5_CheckedChanged(new Object(), new EventArgs());

                // For one specific client-initials setting, seller and external-seller profiles
                // get the form without the save button, so they can view but not save.
                if (VariablesGlobales.InicialesCliente == Enumeradores.InicialesClientes.Branerio.ToString())
                {
                    if (VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR) || VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR_EXTERNO))
                        btnGuardar.Visible = false;
                }

                // Focus is set again at the end so it rests on the invoice search button after all
                // the setup steps above.
                this.ActiveControl = btnBuscarFacturasVenta;
            }
            catch (Exception ex)
            {
                FacturacionWindows.Utilidades.LogBradavel.Escribir("ERROR", "IngresarNotasCredito_Load: " + ex.ToString());
                Formularios.FrmMensaje.Mostrar(this, Formularios.MensajeConfig.Crear()
                    .ConTitulo("Error al cargar la Nota Crédito")
                    .ConMensaje("No se pudo cargar el formulario de Nota Crédito.")
                    .ComoError()
                    .ConDetalleTecnico(ex.ToString())
                    .MostrandoDetalleTecnico());
            }
        }
        #endregion
        
        
        #region Eventos

        //Bóton que guarda
        private void btnGuardar_Click(object sender, EventArgs e)
        {
            // The usage-monitor scope is disposed when the using block ends, including on the
            // early returns inside it.
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnGuardar"))
            {
                // Disabling the button blocks a second click while a save is in progress. The
                // finally block always re-enables it.
                btnGuardar.Enabled = false;
                Cursor.Current = Cursors.WaitCursor;

                try
                {
                    // The field checks return null when everything passes, or the first error
                    // message with focus already moved to the offending control.
                    string validacion = ValidarCamposNotaCredito();
                    if (validacion != null)
                    {
                        Formularios.FrmMensaje.Error(this, validacion, null, "Error - Bradavel");
                        return;
                    }

                    if (!ValidarNotaCreditoPorConceptoSobreFacturaElectronica())
                        return;

                    // The command is built with soloLineasCompletas false, so its total is the one
                    // shown on screen. Validation has already required every used value to parse.
                    var comandoInicial = ArmarComandoNotaCredito(soloLineasCompletas: false);

                    var notaCreditoService = new FacturacionWindows.Services.NotaCreditoService();
                    // The service prevalidates before any PIN prompt or write. A blocked result
                    // ends the save with its message and technical detail.
                    var prevalidacion = notaCreditoService.PrepararNotaCreditoManual(comandoInicial);
                    if (prevalidacion.Bloqueada)
                    {
                        MostrarBloqueo(prevalidacion.MensajeBloqueo, prevalidacion.DetalleTecnicoBloqueo);
                        return;
                    }

                    // The PIN is requested only after prevalidation has passed, so the user is not
                    // asked for it when the note would be rejected anyway.
                    if (!ValidarPinSoftwarePOSE(comandoInicial.IdFactura)) return;

                    // A positive excess means a refund voucher will be produced. That needs both a
                    // company city and an employee linked to the user, and both default to 0 in
                    // the command when missing.
                    if (prevalidacion.Excedente > 0)
                    {
                        if (comandoInicial.IdCiudad <= 0)
                        {
                            Formularios.FrmMensaje.Error(this,
                                "La empresa no tiene ciudad configurada: no se puede generar el comprobante de egreso del reembolso. " +
                                "Configure la ciudad de la empresa antes de registrar esta nota crédito.", null, "Error - Bradavel");
                            return;
                        }
                        if (comandoInicial.IdEmpleadoComprobanteEgreso <= 0)
                        {
                            Formularios.FrmMensaje.Error(this,
                                "El usuario actual no tiene un empleado asociado: no se puede generar el comprobante de egreso del reembolso. " +
                                "Asocie un empleado a este usuario en Seguridad antes de registrar esta nota crédito.", null, "Error - Bradavel");
                            return;
                        }

                        if (!ConfirmarReembolso(prevalidacion)) return;

                        // The excess is copied into the command only after the user has confirmed
                        // it. Without confirmation the command keeps ExcedenteConfirmado at 0 and
                        // the method returns before saving.
                        comandoInicial.ExcedenteConfirmado = prevalidacion.Excedente;
                    }

                    NotaCreditoManualResult resultado;
                    // The specific rejection exception is caught first and shown as a block. Any
                    // other failure is logged, and the user is told the transaction was rolled
                    // back.
                    try
                    {
                        resultado = notaCreditoService.GuardarNotaCreditoManual(comandoInicial);
                    }
                    catch (NotaCreditoManualRechazadaException exRechazo)
                    {
                        MostrarBloqueo(exRechazo.Message, exRechazo.DetalleTecnico);
                        return;
                    }
                    catch (Exception exGuardar)
                    {
                        FacturacionWindows.Utilidades.LogBradavel.Escribir(
                            "ERROR",
                            "IngresarNotasCredito.btnGuardar_Click: falló la transacción de la Nota Crédito: " + exGuardar.ToString());
                        Formularios.FrmMensaje.Mostrar(this, Formularios.MensajeConfig.Crear()
                            .ConTitulo("Error al guardar la Nota Crédito")
                            .ConMensaje("No se guardó la Nota Crédito: la transacción se reversó y la factura quedó como estaba.\n\n" +
                                        "Puede corregir e intentar de nuevo. Si el error persiste, envíe una foto de este mensaje a soporte.")
                            .ComoError()
                            .ConDetalleTecnico(exGuardar.ToString())
                            .MostrandoDetalleTecnico());
                        return;
                    }

                    var reportesGenerados = new List<string>();
                    // Printing returns a report path or null, and only non-null paths are
                    // collected to pass on to the send step.
                    string reportePdfEquivalente = ImprimirNotaCredito(resultado);
                    if (reportePdfEquivalente != null) reportesGenerados.Add(reportePdfEquivalente);

                    // The send step reports success and also supplies the UUID and message text
                    // used in the final summary.
                    bool envioOk = EnviarNotaCreditoADian(comandoInicial.IdFactura, resultado, reportesGenerados, out string uuidMostrar, out string mensajeEnvio);

                    // The form is cleared before the send result is checked. At this point the
                    // note is already saved, so a failed send skips only the final summary and
                    // does not leave the saved entry on screen.
                    LimpiarVentana();

                    if (!envioOk) return;

                    MostrarMensajeFinal(resultado, uuidMostrar, reportesGenerados, mensajeEnvio);
                }
                catch (Exception exInesperada)
                {
                    FacturacionWindows.Utilidades.LogBradavel.Escribir("ERROR", "IngresarNotasCredito.btnGuardar_Click: " + exInesperada.ToString());
                    Formularios.FrmMensaje.Mostrar(this, Formularios.MensajeConfig.Crear()
                        .ConTitulo("Error al procesar la Nota Crédito")
                        .ConMensaje("Ocurrió un error inesperado al procesar la Nota Crédito.\n\n" +
                                    "Revise en Buscar Notas Crédito si la Nota Crédito alcanzó a guardarse ANTES de volver a intentarlo.\n\n" +
                                    "Envíe una foto de este mensaje a soporte.")
                        .ComoError()
                        .ConDetalleTecnico(exInesperada.ToString())
                        .MostrandoDetalleTecnico());
                }
                finally
                {
                    btnGuardar.Enabled = true;
                    Cursor.Current = Cursors.Default;
                }
            }
        }
        /// <summary>
        /// Each property builds a new array on every access, so the helpers copy them into locals
        /// once. Index i always corresponds to on-screen item i + 1.
        /// </summary>
        private TextBox[] Conceptos => new[] { txtConcepto1, txtConcepto2, txtConcepto3, txtConcepto4, txtConcepto5 };
        private TextBox[] Valores => new[] { txtValor1, txtValor2, txtValor3, txtValor4, txtValor5 };
        private TextBox[] Cantidades => new[] { txtCantidad1, txtCantidad2, txtCantidad3, txtCantidad4, txtCantidad5 };
        private CheckBox[] MovProductos => new[] { chkMovProductos1, chkMovProductos2, chkMovProductos3, chkMovProductos4, chkMovProductos5 };
        private ComboBox[] Productos => new[] { ddlProductos1, ddlProductos2, ddlProductos3, ddlProductos4, ddlProductos5 };
        private Button[] BotonesBuscarProducto => new[] { btnBuscarProducto1, btnBuscarProducto2, btnBuscarProducto3, btnBuscarProducto4, btnBuscarProducto5 };
        private TextBox[] IdsDetalleFactura => new[] { hidIdFacturasVentaDetalle1, hidIdFacturasVentaDetalle2, hidIdFacturasVentaDetalle3, hidIdFacturasVentaDetalle4, hidIdFacturasVentaDetalle5 };
        private TextBox[] CantidadesFacturadas => new[] { hidCantidad1, hidCantidad2, hidCantidad3, hidCantidad4, hidCantidad5 };

        /// <summary>
        /// Checks run in this order: invoice selected; at least one concept; a positive value for
        /// each concept; product, detail and positive quantity for inventory rows; no duplicate
        /// detail ids; cumulative quantity within the invoiced amount; positive total; "prepared
        /// by" set. The first failure wins.
        /// </summary>
        private string ValidarCamposNotaCredito()
        {
            if (ddlFacturasVenta.SelectedValue == null || ddlFacturasVenta.SelectedValue.ToString() == "-1")
                return "La Factura de Venta asociada a la Nota Crédito es requerida.";

            // The arrays are taken once so every loop sees the same control instances.
            var conceptos = Conceptos;
            var valores = Valores;
            var cantidades = Cantidades;
            var movProductos = MovProductos;
            var productos = Productos;
            var botonesBuscar = BotonesBuscarProducto;
            var idsDetalle = IdsDetalleFactura;
            var cantidadesFacturadas = CantidadesFacturadas;

            bool hayAlgunConcepto = false;
            for (int i = 0; i < conceptos.Length; i++)
                hayAlgunConcepto = hayAlgunConcepto || conceptos[i].Text.Trim().Length > 0;

            if (!hayAlgunConcepto)
            {
                txtConcepto1.Focus();
                return "Al menos un ítem en el detalle es requerido.";
            }

            // 1) Si hay concepto, su valor es obligatorio, numérico y mayor a cero
            for (int i = 0; i < conceptos.Length; i++)
            {
                // Rows with a blank concept are ignored entirely, even if their value box has
                // text.
                if (conceptos[i].Text.Trim().Length == 0)
                    continue;

                if (valores[i].Text.Trim().Length == 0)
                {
                    valores[i].Focus();
                    return "Si digitó un concepto en el ítem " + (i + 1) + " el Valor es requerido.";
                }

                // The value is parsed with the current culture and Number style, and zero or
                // negative values are rejected.
                if (!decimal.TryParse(valores[i].Text.Trim(), System.Globalization.NumberStyles.Number,
                        System.Globalization.CultureInfo.CurrentCulture, out decimal valorParseado) || valorParseado <= 0)
                {
                    valores[i].Focus();
                    return "El valor del ítem " + (i + 1) + " debe ser numérico y mayor a cero.";
                }
            }

            // 2) Cuando el concepto modifica el inventario, el producto y la cantidad son obligatorios
            for (int i = 0; i < conceptos.Length; i++)
            {
                // Only rows that have a concept and are checked as moving inventory need a product
                // and a quantity.
                if (conceptos[i].Text.Trim().Length == 0 || !movProductos[i].Checked)
                    continue;

                // A row needs both a combo selection other than -1 and a hidden detail id. A
                // product picked without a detail line still fails.
                if (!(productos[i].SelectedValue != null && productos[i].SelectedValue.ToString() != "-1")
                    || idsDetalle[i].Text.Trim().Length == 0)
                {
                    botonesBuscar[i].Focus();
                    return "Si el concepto modifica el inventario en el ítem " + (i + 1) + " el Producto es requerido.";
                }

                if (cantidades[i].Text.Trim().Length == 0 ||
                    !decimal.TryParse(cantidades[i].Text.Trim(), System.Globalization.NumberStyles.Number,
                        System.Globalization.CultureInfo.CurrentCulture, out decimal cantidadParseada) || cantidadParseada <= 0)
                {
                    cantidades[i].Focus();
                    return "Si el concepto modifica el inventario en el ítem " + (i + 1) +
                           ", la cantidad del movimiento de Producto es requerida y debe ser mayor a cero.";
                }
            }

            // 3) El mismo detalle de la factura no puede repetirse en dos ítems
            for (int i = 0; i < idsDetalle.Length; i++)
            {
                // Only inventory rows with a concept and a detail id take part in the duplicate
                // check. Each pair is compared once, via j > i. For example, items 2 and 4 both
                // holding detail id 57 return the message for items 2 and 4.
                if (!(movProductos[i].Checked && conceptos[i].Text.Trim().Length != 0) || idsDetalle[i].Text.Trim().Length == 0)
                    continue;

                for (int j = i + 1; j < idsDetalle.Length; j++)
                {
                    if (movProductos[j].Checked && conceptos[j].Text.Trim().Length > 0 &&
                        idsDetalle[i].Text.Trim() == idsDetalle[j].Text.Trim())
                        return "Un ítem del detalle de la Factura está repetido (ítems " + (i + 1) + " y " + (j + 1) + ").";
                }
            }

            // The earlier loops guarantee these conversions succeed. The hidden invoiced quantity,
            // however, is converted here without a check.
            for (int i = 0; i < conceptos.Length; i++)
            {
                if (conceptos[i].Text.Trim().Length == 0 || !movProductos[i].Checked)
                    continue;

                decimal cantidadActual = Convert.ToDecimal(cantidades[i].Text.Trim());
                int idFacturasVentaDetalle = Convert.ToInt32(idsDetalle[i].Text.Trim());

                var objNotaCreditoDetalle = new Logica.NotasCreditoDetalle();
                objNotaCreditoDetalle.IdFacturasVentaDetalle = idFacturasVentaDetalle;
                objNotaCreditoDetalle.Anulado = false;
                // Existing credit-note detail rows for the same invoice detail are queried with
                // Anulado false. Their quantities are added to the amount being entered now.
                objNotaCreditoDetalle.ConsultarNotasCreditoDetalle();

                for (int j = 0; j < objNotaCreditoDetalle.DT.Rows.Count; j++)
                {
                    // Rows with a null Cantidad are skipped. For example, typing 3 when earlier
                    // rows hold 2 and 1 makes 6; against an invoiced 5, the check fails.
                    if (objNotaCreditoDetalle.DT.Rows[j]["Cantidad"] != DBNull.Value)
                        cantidadActual = cantidadActual + Convert.ToDecimal(objNotaCreditoDetalle.DT.Rows[j]["Cantidad"]);
                }

                if (cantidadActual > Convert.ToDecimal(cantidadesFacturadas[i].Text.Trim()))
                {
                    cantidades[i].Focus();
                    return "La Cantidad devuelta del Producto " + (i + 1) +
                           " no puede ser mayor a la cantidad del detalle de la Factura de Venta.";
                }
            }

            // 4) El total debe ser mayor a cero y el empleado que elabora es obligatorio
            if (!decimal.TryParse(txtTotal.Text.Trim(), System.Globalization.NumberStyles.Number,
                    System.Globalization.CultureInfo.CurrentCulture, out decimal totalParseado) || totalParseado <= 0)
            {
                return "El total de la Nota Crédito debe ser mayor a cero.";
            }

            if (ddlEmpleadosElaboro.SelectedValue == null || ddlEmpleadosElaboro.SelectedValue.ToString() == "-1")
            {
                btnBuscarEmpleadosElaboro.Focus();
                return "Seleccione el empleado que elabora la Nota Crédito.";
            }

            return null;
        }

        // Una factura electrónica aceptada (código 00, resolución electrónica o POS) no admite
        // líneas por concepto que no muevan producto.
        private bool ValidarNotaCreditoPorConceptoSobreFacturaElectronica()
        {
            // The invoice is read again from the logic layer instead of from the combo. If no row
            // comes back, the check passes.
            var objFacturasVenta = new Logica.FacturasVenta();
            objFacturasVenta.Id = Convert.ToInt32(ddlFacturasVenta.SelectedValue.ToString());
            objFacturasVenta.ConsultarFacturasVenta();
            if (objFacturasVenta.DT.Rows.Count == 0) return true;

            // A null status cell turns into an empty string, and a null resolution type becomes
            // -1, so neither of them counts as accepted.
            string statusCode = objFacturasVenta.DT.Rows[0]["status_code"]?.ToString() ?? "";
            object tipoResolucionValor = objFacturasVenta.DT.Rows[0]["TipoResolucion"];
            int tipoResolucion = tipoResolucionValor != DBNull.Value ? Convert.ToInt32(tipoResolucionValor) : -1;
            // "Accepted" means status "00" with an electronic or POS resolution type. For example,
            // status "00" with type POS and item 2 holding an unchecked concept shows the message
            // and returns false.
            bool electronicaEnviada = statusCode == "00" &&
                (tipoResolucion == Convert.ToInt32(Enumeradores.TiposResolucion.Electronica) ||
                 tipoResolucion == Convert.ToInt32(Enumeradores.TiposResolucion.POS));

            var conceptos = Conceptos;
            var movProductos = MovProductos;
            bool algunConceptoSinProducto = false;
            for (int i = 0; i < conceptos.Length; i++)
                algunConceptoSinProducto = algunConceptoSinProducto ||
                    (conceptos[i].Text.Trim().Length > 0 && !movProductos[i].Checked);

            if (electronicaEnviada && algunConceptoSinProducto)
            {
                FacturacionWindows.Formularios.FrmMensaje.Mostrar(this,
                    FacturacionWindows.Formularios.MensajeConfig.Crear()
                        .ConTitulo("Nota Crédito no permitida")
                        .ConMensaje("Esta factura electrónica ya fue aceptada por la DIAN. La nota crédito " +
                                    "debe registrarse línea por línea desde el detalle de la factura; no admite líneas por concepto.")
                        .ComoError());
                return false;
            }
            return true;
        }

        // Para una factura POS aceptada exige el PIN del software POS antes de guardar;
        // si no se obtiene, la nota crédito no se guarda.
        private bool ValidarPinSoftwarePOSE(int intIdFactura)
        {
            // The invoice is read by the id in the command, which is the same combo value that
            // validation has checked.
            var objFacturasVentaPos = new Logica.FacturasVenta();
            objFacturasVentaPos.Id = intIdFactura;
            objFacturasVentaPos.ConsultarFacturasVenta();

            // Only a POS invoice with status "00" needs a PIN. Any other invoice, or a missing
            // row, returns true straight away.
            bool esPos = objFacturasVentaPos.DT.Rows.Count > 0 &&
                         objFacturasVentaPos.DT.Rows[0]["TipoResolucion"] != DBNull.Value &&
                         Convert.ToInt32(objFacturasVentaPos.DT.Rows[0]["TipoResolucion"]) == Convert.ToInt32(Enumeradores.TiposResolucion.POS) &&
                         (objFacturasVentaPos.DT.Rows[0]["status_code"]?.ToString() ?? "") == "00";
            if (!esPos) return true;

            // A non-null PIN result lets the save continue. Otherwise the error text produced by
            // the PIN lookup is shown, with a note that the number was not used.
            if (Utilidadess.ConsultarPinSoftwarePOSE(out string strMensajeError) != null) return true;

            Formularios.FrmMensaje.Error(this, strMensajeError + "\n\nLa nota crédito no se guardó y no se consumió su número.", null, "Nota Crédito");
            return false;
        }

        // Arma el comando de la Nota Crédito con los datos de la pantalla. Con soloLineasCompletas
        // se omiten las líneas que no se pueden interpretar y el total es la suma de las líneas
        // incluidas; sin él, los valores se convierten directamente y el total es el de pantalla.
        private FacturacionWindows.Models.NotaCreditoManualCommand ArmarComandoNotaCredito(bool soloLineasCompletas)
        {
            // Reviewer, approver and accountant stay nullable, while "prepared by" falls back to
            // 0. City and voucher employee also fall back to 0, which the caller rejects when
            // there is a refund. ExcedenteConfirmado starts at 0 and is set only by the caller.
            var comando = new FacturacionWindows.Models.NotaCreditoManualCommand
            {
                IdFactura = Convert.ToInt32(ddlFacturasVenta.SelectedValue.ToString()),
                Fecha = Convert.ToDateTime(txtFecha.Text).AddHours(DateTime.Now.Hour).AddMinutes(DateTime.Now.Minute).AddSeconds(DateTime.Now.Second),
                IdEmpleadoElaboro = SeleccionCombo(ddlEmpleadosElaboro) ?? 0,
                IdEmpleadoReviso = SeleccionCombo(ddlEmpleadosReviso),
                IdEmpleadoAprobo = SeleccionCombo(ddlEmpleadosAprobo),
                IdEmpleadoContabilizo = SeleccionCombo(ddlEmpleadosContabilizo),
                Observaciones = txtObservaciones.Text,
                IdUsuario = Convert.ToInt32(VariablesGlobales.IdUsuario),
                TextoFacturaKardex = ddlFacturasVenta.Text,
                IdEmpresa = Convert.ToInt32(VariablesGlobales.IdEmpresaPerfil),
                IdCiudad = VariablesGlobales.IdCiudadEmpresa ?? 0,
                IdEmpleadoComprobanteEgreso = VariablesGlobales.IdEmpleado ?? 0,
                ExcedenteConfirmado = 0
            };

            var conceptos = Conceptos;
            var valores = Valores;
            var cantidades = Cantidades;
            var movProductos = MovProductos;
            var productos = Productos;
            var idsDetalle = IdsDetalleFactura;
            decimal total = 0;

            for (int i = 0; i < conceptos.Length; i++)
            {
                if (conceptos[i].Text.Trim().Length == 0)
                    continue;

                decimal valorLinea;
                // Values are parsed with the current culture. In the complete-lines mode an
                // unparseable value drops the whole row. In the other mode Convert.ToDecimal is
                // tried and throws on bad text.
                if (!decimal.TryParse(valores[i].Text.Trim(), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture, out valorLinea))
                {
                    if (soloLineasCompletas) continue;
                    valorLinea = Convert.ToDecimal(valores[i].Text.Trim());
                }

                var linea = new FacturacionWindows.Models.NotaCreditoManualLinea
                {
                    Posicion = i + 1,
                    Concepto = conceptos[i].Text,
                    Valor = valorLinea,
                    MovProductos = movProductos[i].Checked
                };

                if (movProductos[i].Checked)
                {
                    int idFacturasVentaDetalle = 0;
                    int idProducto = 0;
                    decimal cantidad = 0;
                    // An inventory line needs a parseable detail id, a selected product id above
                    // zero and a parseable quantity. All three must succeed for the row to be
                    // accepted as it is.
                    bool soloRecompraDatosOk =
                        int.TryParse(idsDetalle[i].Text.Trim(), out idFacturasVentaDetalle) &&
                        productos[i].SelectedValue != null &&
                        int.TryParse(productos[i].SelectedValue.ToString(), out idProducto) &&
                        idProducto > 0 &&
                        decimal.TryParse(cantidades[i].Text.Trim(), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture, out cantidad);

                    if (!soloRecompraDatosOk)
                    {
                        // In the complete-lines mode an inventory row with incomplete data is left
                        // out. In the other mode the values are forced with Convert, which throws
                        // on bad text.
                        if (soloLineasCompletas) continue;
                        idFacturasVentaDetalle = Convert.ToInt32(idsDetalle[i].Text.Trim());
                        idProducto = Convert.ToInt32(productos[i].SelectedValue.ToString());
                        cantidad = Convert.ToDecimal(cantidades[i].Text.Trim());
                    }
                    linea.IdFacturasVentaDetalle = idFacturasVentaDetalle;
                    linea.IdProducto = idProducto;
                    linea.Cantidad = cantidad;
                }

                comando.Lineas.Add(linea);
                // Only lines that were added contribute to the running total, so skipped rows
                // never count toward it.
                total += valorLinea;
            }

            // For example, with values 100 and "abc" in the complete-lines mode, the second row is
            // skipped and the total is 100. Otherwise the on-screen total is used as it stands.
            comando.Total = soloLineasCompletas
                ? total
                : Convert.ToDecimal(txtTotal.Text.Trim());
            return comando;
        }
        #endregion
    }
}
