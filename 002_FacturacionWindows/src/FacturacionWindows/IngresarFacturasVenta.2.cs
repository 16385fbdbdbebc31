/*
 * Handles the sales-invoice entry screen's keyboard shortcuts, its schema check on opening, and
 * what happens after a save matches a sale the system already accepted. MostrarCoincidenciaVenta
 * binds the screen to that accepted sale. It then either starts the next sale through
 * PrepararSiguienteVenta or, when PuedeApartarCaptura allows it, first parks the current capture
 * in memory through ApartarCapturaSiProcede. A parked capture lives in the ...EnEspera fields
 * together with a snapshot of the blank screen. RetomarEntradaEnEspera brings it back only while
 * the screen still equals that blank snapshot, and MostrarEstadoDeVenta keeps the toolbar notice,
 * its buttons and the window title in step with these fields.
 */
using Logica;
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Reporting.WinForms;
using Newtonsoft.Json.Linq;
using FacturacionWindows.Formularios;
using System.Drawing.Drawing2D;
using FacturacionWindows.Services;
using Dapper;
using System.Net.Http;
using FacturacionWindows.Models;
using Newtonsoft.Json;


namespace FacturacionWindows
{
    public partial class IngresarFacturasVenta : FormBase
    {
        protected override void OnShown(EventArgs e)
        {
            // The base call comes first so the Shown event is raised before the check below can
            // open a modal message over the form.
            base.OnShown(e);
            // Al abrir Facturación (no al modificar una ya guardada) se revisa el esquema de reserva:
            // si está incompleto, explica qué pasó y detalla el motivo técnico para el soporte.
            if (!VariablesGlobales.IdFacturasVentaModificar.HasValue)
            {
                // Everything here, including the conversion of the selected resolution value, is
                // inside the try, so any failure only writes a warning and the screen stays
                // usable.
                try
                {
                    ResolucionFacturaVenta resolucion = new Services.ResolucionFacturaVentaService()
                        .ObtenerPorId(Convert.ToInt32(ddlResolucion.SelectedValue));
                    // Filled by the schema check with the technical reason; it is used only when
                    // the check reports the schema as incomplete.
                    string motivoEsquema;
                    // The schema is checked only for electronic and POS resolutions; a null
                    // resolution or any other type skips the message entirely.
                    if (resolucion != null
                        && (resolucion.Tipo == Convert.ToInt32(Enumeradores.TiposResolucion.Electronica)
                            || resolucion.Tipo == Convert.ToInt32(Enumeradores.TiposResolucion.POS))
                        && Services.ResolucionFacturaVentaService.EsquemaDeReservaIncompleto(
                            "al abrir Facturación", out motivoEsquema))
                    {
                        // Shown as an error with the technical detail already expanded, so a photo
                        // of the dialog carries the reason to support.
                        Formularios.FrmMensaje.Mostrar(this, Formularios.MensajeConfig.Crear()
                            .ConTitulo(TITULO_ESQUEMA_RESERVA_INCOMPLETO)
                            .ConMensaje("Bradavel no terminó de actualizarse en esta empresa y por ahora no puede "
                                + "guardar facturas electrónicas ni documentos POS electrónicos: si intenta guardar "
                                + "una, la venta no se guardará y seguirá en pantalla.\n\nEnvíe una foto de este "
                                + "mensaje a soporte.")
                            .ComoError()
                            .ConDetalleTecnico(motivoEsquema)
                            .MostrandoDetalleTecnico());
                    }
                }
                catch (Exception error)
                {
                    // La revisión no debe bloquear facturar.
                    Utilidades.LogBradavel.Escribir("WARN",
                        "Guarda de esquema al abrir Facturación: no se pudo revisar; se sigue sin ella: "
                        + error.Message);
                }
            }
        }

        /// <summary>
        /// The handler is async void only because Escape awaits the drawer command; the other keys
        /// run synchronously inside the same try.
        /// </summary>
        private async void IngresarFacturasVenta_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // The branches form one if/else chain, so each key press triggers at most one
                // action, and the first matching branch wins.
                if(e.KeyCode==Keys.F1)
                {
                    if(txtNumeroDocumentoIdentidad.Enabled && txtNumeroDocumentoIdentidad.Visible)
                        txtNumeroDocumentoIdentidad.Focus();
                }
                else if(e.KeyCode==Keys.F2)
                {
                    // Function keys reuse the button click handlers directly, but only while the
                    // button is enabled and visible, so a shortcut never does what the screen
                    // currently disallows.
                    if(btnBuscarCliente.Enabled && btnBuscarCliente.Visible)
                        btnBuscarCliente_Click(new object(),new EventArgs());
                }
                else if(e.KeyCode==Keys.F3)
                {
                    if(btnIngresarCliente.Enabled && btnIngresarCliente.Visible)
                        btnIngresarCliente_Click(new object(), new EventArgs());
                }
                else if(e.KeyCode==Keys.F4)
                {
                    if(btnBuscarProductoServicio.Enabled && btnBuscarProductoServicio.Visible)
                        btnBuscarProductoServicio_Click(new object(), new EventArgs());
                }
                else if((e.KeyCode==Keys.D1 || e.KeyCode==Keys.NumPad1) && (e.Control==true && ddlTipoItem.Enabled==true && ddlTipoItem.Visible==true))
                {
                    // Ctrl+1 and Ctrl+2 pick the item type only while that combo is usable;
                    // otherwise Ctrl+1 falls through to the items-tab branch further down.
                    ddlTipoItem.SelectedIndex=0;    
                }
                else if((e.KeyCode==Keys.D2 || e.KeyCode==Keys.NumPad2) && (e.Control==true && ddlTipoItem.Enabled==true && ddlTipoItem.Visible==true))
                {
                    ddlTipoItem.SelectedIndex = 1;
                }
                else if(e.KeyCode==Keys.F5)
                {
                    if(btnAgregarItem.Enabled && btnAgregarItem.Visible)
                    {

                        // When a shortcut is pressed inside a field, that field's Validated event
                        // has not fired yet, so its value is validated by hand before the item is
                        // added.
                        if(this.ActiveControl.Name=="txtCantidad")
                        {
                            txtTodos_Validated(txtCantidad, new EventArgs());
                        }
                        else if (this.ActiveControl.Name == "txtValUnitario")
                        {
                            txtTodos_Validated(txtValUnitario, new EventArgs());
                        }
                        else if (this.ActiveControl.Name == "txtPorDescuento")
                        {
                            txtTodos_Validated(txtPorDescuento, new EventArgs());
                        }
                        else if (this.ActiveControl.Name == "txtValorDescuento")
                        {
                            txtTodos_Validated(txtValorDescuento, new EventArgs());
                        }
                        // The add handler runs whether or not the focused control was one of the
                        // four fields above.
                        btnAgregarItem_Click(new object(), new EventArgs());
                    }
                }
                else if(e.KeyCode==Keys.F6)
                {
                    if (btnModificarItem.Enabled && btnModificarItem.Visible)
                        btnModificarItem_Click(new object(), new EventArgs());
                }
                else if(e.KeyCode==Keys.F7)
                {
                    if (btnEliminarItem.Enabled && btnEliminarItem.Visible)
                        btnEliminarItem_Click(new object(), new EventArgs());
                }
                else if (e.KeyCode == Keys.F8)
                {
                    if (ddlResolucion.Enabled && ddlResolucion.Visible)
                    {
                        // F8 opens the resolution list and focuses it; marking the key handled
                        // stops it from reaching other controls.
                        ddlResolucion.DroppedDown = true;
                        ddlResolucion.Focus();
                        e.Handled = true;
                    }
                }
                else if (e.KeyCode == Keys.F9)
                {
                    if (btnBuscarListasPrecios.Enabled && btnBuscarListasPrecios.Visible)
                        btnBuscarListasPrecios_Click(new object(), new EventArgs());
                }
                else if (e.KeyCode == Keys.F10)
                {
                    if (btnHistorialFacturasVentaDetalle.Enabled && btnHistorialFacturasVentaDetalle.Visible)
                        btnHistorialFacturasVentaDetalle_Click(new object(), new EventArgs());
                }
                else if (e.KeyCode == Keys.F11)
                {
                    if (txtDineroRecibido.Enabled && txtDineroRecibido.Visible)
                        txtDineroRecibido.Focus();
                }
                else if (e.KeyCode == Keys.F12 && !e.Control)
                {
                    // F12 alone goes to the main save; Ctrl+F12 is kept separate by the !e.Control
                    // test so it reaches the save-only branch below.
                    if (btnGuardar.Enabled && btnGuardar.Visible)
                        btnGuardar_Click(new object(), new EventArgs());
                }
                else if (e.Control && e.KeyCode == Keys.F12)
                {
                    if (btnSoloGuardar.Enabled && btnSoloGuardar.Visible)
                        btnSoloGuardar_Click(new object(), new EventArgs());
                }
                else if (e.Control && e.KeyCode == Keys.L)
                {
                    if (btnBalanza.Enabled && btnBalanza.Visible)
                        btnBalanza_Click(new object(), new EventArgs());
                }
                else if (VariablesGlobales.IdTipoAgregarProducto.ToString() == Convert.ToInt32(Enumeradores.TipoAgregarProducto.UnPistolazo).ToString())
                {
                    if(e.KeyCode==Keys.Add)
                    {
                        // Plus and minus change the quantity of the selected line by one unit in
                        // either direction.
                        AjustarCantidadLineaSeleccionada(1);
                    }
                    else if (e.KeyCode == Keys.Subtract)
                    {
                        AjustarCantidadLineaSeleccionada(-1);
                    }
                }
                else if ((e.KeyCode == Keys.D3 || e.KeyCode == Keys.NumPad3) && (e.Control == true && txtCodigoProductoServicio.Enabled && txtCodigoProductoServicio.Visible))
                {
                    // Ctrl+3 focuses the product code field only when it is enabled and visible.
                    txtCodigoProductoServicio.Focus();
                }
                else if ((e.KeyCode == Keys.D1 || e.KeyCode == Keys.NumPad1) && (e.Control == true))
                {
                    // Ctrl+1 and Ctrl+4 both switch to the items tab and focus its grid; the tab
                    // has to be selected first, or focusing the grid would have no visible effect.
                    tabsFacturas.SelectedTab = tabItems;
                    grvItems.Focus();
                }
                else if ((e.KeyCode == Keys.D4 || e.KeyCode == Keys.NumPad4) && (e.Control == true))
                {
                    tabsFacturas.SelectedTab = tabItems;
                    grvItems.Focus();
                }
                else if ((e.KeyCode == Keys.D5 || e.KeyCode == Keys.NumPad5) && (e.Control == true))
                {
                    // Ctrl+5 and Ctrl+6 do the same for the other two grids, each on its own tab.
                    tabsFacturas.SelectedTab = tabCi;
                    grvCI.Focus();
                }
                else if ((e.KeyCode == Keys.D6 || e.KeyCode == Keys.NumPad6) && (e.Control == true))
                {
                    tabsFacturas.SelectedTab = tabVales;
                    grvVales.Focus();
                }
                else if ((e.KeyCode == Keys.D7 || e.KeyCode == Keys.NumPad7) && (e.Control == true && btnCambiarConsumo.Enabled && btnCambiarConsumo.Visible))
                {
                    btnCambiarConsumo_Click(new object(), new EventArgs());
                }
                else if (e.KeyCode == Keys.Escape)
                {
                    // The drawer command runs on a thread-pool thread so the UI thread is not held
                    // while it executes; an exception it throws is rethrown by the await and shown
                    // by the catch below.
                    await Task.Run(() => SendDrawerOpenCommand());
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                }
            }
            catch (Exception ex)
            {
                // Any failure in a shortcut becomes a support dialog with the full exception text
                // instead of reaching the message loop unhandled.
                Formularios.FrmMensaje.Mostrar(this, Formularios.MensajeConfig.Crear()
                    .ConTitulo("Error en la pantalla de facturación")
                    .ConMensaje("Ocurrió un error al procesar la tecla presionada. Envíe una foto de este mensaje a soporte.")
                    .ComoError()
                    .ConDetalleTecnico(ex.ToString())
                    .MostrandoDetalleTecnico());
            }
        }

        /// <summary>
        /// Stopping the timer here means it never runs after the form has begun closing.
        /// </summary>
        private void IngresarFacturasVenta_FormClosing(object sender, FormClosingEventArgs e)
        {
            // El vigilante pertenece a la pantalla y se apaga apenas ella deja de vivir.
            VersionCheckTimer.Detener();
        }

        /// <summary>
        /// Olvida lo que dependía del detalle anterior de la venta.
        /// </summary>
        private void CambioEnDetalle()
        {
            // La venta cambió: el número que el sistema del cliente ya aceptó ya no representa esta.
            _idAceptadaEnPantalla = null;
            // Y una venta de canasta conservada corresponde a un detalle que ya no existe.
            _contencionCanasta = null;
            // La copia que estaba en pantalla ya no coincide con la venta de origen.
            _copiaSinEdiciones = false;
            // Si la grilla queda vacía, también se olvida el cliente de la entrada conservada.
            if (grvItems.Rows.Count == 0 || (grvItems.Rows.Count == 1 && grvItems.Rows[0].IsNewRow))
                _clienteEntradaConservada = null;
        }

        /// <summary>
        /// Marca la copia como modificada apenas el cajero cambia cualquier control del contenedor,
        /// salvo lo que está dentro de las grillas.
        /// </summary>
        private void VigilarEdicionDeCopia(Control contenedor)
        {
            // Walks the control tree recursively and attaches handlers, so it should run only once
            // for a given container or each change would fire several identical handlers.
            foreach (Control control in contenedor.Controls)
            {
                // A ComboBox also receives SelectedValueChanged below, so a change of selection
                // that leaves the text the same still counts as an edit.
                if (control is TextBoxBase || control is ComboBox || control is NumericUpDown || control is DateTimePicker)
                    control.TextChanged += (s, e) => _copiaSinEdiciones = false;
                if (control is ComboBox combo)
                    combo.SelectedValueChanged += (s, e) => _copiaSinEdiciones = false;
                if (control is CheckBox chk)
                    chk.CheckedChanged += (s, e) => _copiaSinEdiciones = false;
                if (control is RadioButton rb)
                    rb.CheckedChanged += (s, e) => _copiaSinEdiciones = false;
                // The recursion skips grids because edits to their rows are tracked through the
                // detail itself, not through these handlers.
                if (control.HasChildren && !(control is DataGridView))
                    VigilarEdicionDeCopia(control);
            }
        }

        /// <summary>
        /// La venta coincide con una que el sistema ya aceptó: la pantalla queda ligada a ella. Si procede,
        /// se aparta la captura y se arranca la siguiente venta; en todo caso el aviso queda visible.
        /// </summary>
        private void MostrarCoincidenciaVenta(FacturacionWindows.Services.CandadoRecuperacionVenta.CoincidenciaVentaException aviso)
        {
            // The message is logged before any state changes, so the record exists even if
            // preparing the next sale fails later.
            Utilidades.LogBradavel.Escribir("INFO", "F12: " + aviso.Message);
            // La venta aceptada queda ligada a la pantalla.
            _idAceptadaEnPantalla = aviso.IdAceptada;
            // Si el aviso trae un candado de canasta y la pantalla no tiene uno, queda ligado a ella.
            if (aviso.Contencion != null && _contencionCanasta == null)
                _contencionCanasta = aviso.Contencion;
            // The client and resolution on screen are recorded here, and ApartarCapturaSiProcede
            // relies on them, reading both with .Value.
            _clienteEntradaConservada = Convert.ToInt32(ddlClientes.SelectedValue);
            _resolucionEntradaConservada = Convert.ToInt32(ddlResolucion.SelectedValue);
            // The first group covers an unedited copy of a verified origin draft outside modify
            // and IdApa modes. When it holds, short-circuit evaluation skips
            // ApartarCapturaSiProcede and the next sale starts without parking anything.
            if ((aviso.OrigenComprobado && _idBorradorOrigen.HasValue && _copiaSinEdiciones
                    && !VariablesGlobales.IdFacturasVentaModificar.HasValue && !VariablesGlobales.IdApa.HasValue)
                || ApartarCapturaSiProcede(aviso))
            {
                // On failure the helper has already shown its own notice, so returning avoids
                // replacing it with the plain message.
                if (!IniciarSiguienteDesdeCoincidencia(aviso.Message))
                    return;
            }
            // Reached on success or when nothing was parked; after a successful restart the
            // message stays visible on the clean screen.
            MostrarEstadoDeVenta(aviso.Message);
        }

        /// <summary>
        /// Arranca la siguiente venta. Si la preparación falla, lo registra, lo deja en el aviso visible
        /// y devuelve false.
        /// </summary>
        private bool IniciarSiguienteDesdeCoincidencia(string referencia)
        {
            // Returns true only if both the reset and the move of focus finish. Any exception,
            // including one from the reset halfway through, is logged and turned into a visible
            // notice.
            try { PrepararSiguienteVenta(); ColocarFocoBusqueda(); return true; }
            catch (Exception error)
            {
                Utilidades.LogBradavel.Escribir("ERROR", "F12: no se pudo preparar la siguiente entrada: " + error);
                // The original reference is kept at the front of the notice so the cashier still
                // sees which sale matched.
                MostrarEstadoDeVenta(referencia + " No se pudo preparar la siguiente entrada.");
                return false;
            }
        }

        /// <summary>
        /// Muestra el aviso en la barra y en el título de la ventana. Los controles del aviso se crean una
        /// sola vez sobre la barra.
        /// </summary>
        private void MostrarEstadoDeVenta(string mensaje)
        {
            // The three toolbar items are created on the first notice only; later calls just
            // update their text and visibility.
            if (_estadoCoincidencia == null)
            {
                _estadoCoincidencia = new ToolStripLabel
                {
                    ForeColor = SystemColors.InfoText, BackColor = SystemColors.Info, AutoToolTip = false,
                    AutoSize = false, Width = 355, TextAlign = ContentAlignment.MiddleLeft,
                    Margin = new Padding(4, 1, 0, 1)
                };
                _nuevaVentaTrasCoincidencia = new ToolStripButton("Nueva venta");
                // The button passes the notice's current text as the reference, so if a restart
                // fails the new notice still names the sale that matched.
                _nuevaVentaTrasCoincidencia.Click += (s, e) => IniciarSiguienteDesdeCoincidencia(_estadoCoincidencia.ToolTipText);
                _retomarEntrada = new ToolStripButton("Retomar entrada");
                // The resume button is never removed; it is only shown or hidden according to
                // whether a parked entry exists.
                _retomarEntrada.Click += (s, e) => RetomarEntradaEnEspera();
                mnuGeneral.Items.Add(_nuevaVentaTrasCoincidencia);
                mnuGeneral.Items.Add(_retomarEntrada);
                mnuGeneral.Items.Add(_estadoCoincidencia);
            }
            _retomarEntrada.Visible = _entradaEnEspera != null;
            // The plain title is saved only once, so repeated notices replace the suffix after the
            // dot instead of stacking several suffixes.
            if (_tituloAntesDeCoincidencia == null)
                _tituloAntesDeCoincidencia = Text;
            // Quien tenga varios formularios tendrá la venta revisable en la barra de tareas.
            Text = _tituloAntesDeCoincidencia + " · " + mensaje;
            _estadoCoincidencia.Text = mensaje;
            _estadoCoincidencia.ToolTipText = mensaje;
            _estadoCoincidencia.Visible = true;
            // Solo cuando hay captura para conservar.
            _nuevaVentaTrasCoincidencia.Visible = (_clienteEntradaConservada.HasValue || _cambioDeCapturaIncompleto)
                && !VariablesGlobales.IdApa.HasValue && !VariablesGlobales.IdFacturasVentaModificar.HasValue;
        }

        private void PrepararSiguienteVenta()
        {
            // This is the first step, before the detail query, so an exception from it leaves the
            // screen untouched.
            _guardado.ComprobarSiguienteVenta();
            // Con Id -1 la consulta devuelve el esquema real del detalle con cero filas.
            FacturasVentaDetalle consultaDetalleVacio = new FacturasVentaDetalle();
            consultaDetalleVacio.Id = -1;
            consultaDetalleVacio.ConsultarFacturasVentaDetalle();
            DataTable detalle = consultaDetalleVacio.DT;
            // A missing table, a table with no columns, or any returned row means the schema query
            // did not behave as expected, so preparation stops before anything on screen is
            // cleared.
            if (detalle == null || detalle.Columns.Count == 0 || detalle.Rows.Count != 0)
                throw new InvalidOperationException("No se pudo preparar el detalle vacío de la siguiente venta.");
            // Clone copies only the columns, giving an empty initial detail that shares the schema
            // but not the rows.
            System.Data.DataTable detalleInicial = detalle.Clone();
            _idBorradorOrigen = null;
            _idRaizBorradorOrigen = null;
            _regla90YaReenviada = false;
            // The same table object goes to the global detail and the grid; PuedeApartarCaptura
            // later checks that they are still the same reference.
            VariablesGlobales.FacturasVentaDetalle = detalle;
            VariablesGlobales.FacturasVentaDetalleInicial = detalleInicial;
            grvItems.DataSource = detalle;
            txtFecha.Value = DateTime.Now;
            // The stored payment form is 1-based and the combo index is 0-based; for example, a
            // value of 1 selects index 0, which PuedeApartarCaptura treats as cash payment.
            ddlFormaPago.SelectedIndex = VariablesGlobales.FormaPago.Value - 1;
            CargarComboResoluciones();
            Utilidadess.AsignarTipoItemFacturaVentaDefecto(ddlTipoItem);
            txtIdProductoServicio.Text = "";
            txtCodigoProductoServicio.Text = "";
            txtReferencia.Text = "";
            txtProductoServicio.Text = "";
            txtCantidad.Text = "";
            txtValUnitario.Text = "";
            txtPorIva.Text = "";
            txtValorIva.Text = "";
            txtValorNeto.Text = "";
            txtObservaciones.Text = "";
            VariablesGlobales.FormIngresarFacturaVenta = null;
            VariablesGlobales.FormIngresarCliente = null;
            chkUsarCheque.Checked = false;
            txtTotalBruto.Text = "";
            txtTotalDescuento.Text = "";
            txtTotalImpuestoConsumo.Text = "";
            txtTotalImpuestoSaludable.Text = "";
            txtTotalIva.Text = "";
            txtTotalNeto.Value= 0;
            txtTotalAPagar.Text = "";
            txtEfectivo.Text = "";
            txtDineroDevuelto.Text = "";
            txtDineroRecibido.Text = "";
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
            txtImpuestoBolsa.Text = "";
            // The default client is loaded after all fields are cleared, so it is not wiped by the
            // reset above.
            CargarClientePorDefecto();
            // In IdApa mode the main save stays disabled on the new sale as well.
            if (VariablesGlobales.IdApa.HasValue)
            {
                btnGuardar.Enabled = false;
            }
            CalcularTotalItemsUnidades();
            // Called after the screen is fully reset and totals are recomputed, in step with the
            // check at the start of the method.
            _guardado.PreparadaSiguienteVenta();
            // All the ties to the previous sale are dropped here, including the accepted-sale id
            // and the basket lock.
            _idAceptadaEnPantalla = null;
            _contencionCanasta = null;
            _clienteEntradaConservada = null;
            _resolucionEntradaConservada = null;
            _copiaSinEdiciones = false;
            // The notice items may not exist yet if no match has happened, hence the null checks.
            if (_estadoCoincidencia != null)
                _estadoCoincidencia.Visible = false;
            if (_nuevaVentaTrasCoincidencia != null)
                _nuevaVentaTrasCoincidencia.Visible = false;
            if (_tituloAntesDeCoincidencia != null)
                Text = _tituloAntesDeCoincidencia;
            // La captura en blanco se toma después de todo lo anterior, con la pantalla ya limpia.
            if (_entradaEnEspera != null)
                _entradaVacia = CapturaCaja.Tomar(this, DetalleVisible());
            // This is reset only after the snapshot, so it stays true for the whole reset when
            // called after parking or during a failed restore.
            _cambioDeCapturaIncompleto = false;
            if (_retomarEntrada != null)
                _retomarEntrada.Visible = _entradaEnEspera != null;
        }

        /// <summary>
        /// La tabla que muestra la grilla, tanto si su origen es la tabla como si es una vista de ella.
        /// </summary>
        private DataTable DetalleVisible()
        {
            // Returns null when the grid is bound to anything other than a DataTable or a
            // DataView, which makes the callers' checks fail.
            return (grvItems.DataSource as DataView)?.Table ?? grvItems.DataSource as DataTable;
        }

        /// <summary>
        /// El único estado seguro para apartar lo que el cajero está componiendo: una venta electrónica o
        /// POS a cliente real distinto de consumidor final, de contado, sin cheque, vales ni CI, sin campos
        /// de captura con texto y con la grilla mostrando exactamente el detalle de la venta.
        /// </summary>
        private bool PuedeApartarCaptura()
        {
            // The table is read through DetalleVisible because the grid may be bound to the table
            // or to its DefaultView after a restore.
            var detalle = DetalleVisible();
            var vista = grvItems.DataSource as DataView;
            // El tipo se toma de la fila seleccionada de la resolución.
            System.Data.DataRowView resolucionActual = ddlResolucion.SelectedItem as System.Data.DataRowView;
            // A missing selection, a missing Tipo column or a DBNull value gives 0, which matches
            // neither allowed type and blocks parking.
            int tipoResolucionActual = resolucionActual != null
                && resolucionActual.DataView.Table.Columns.Contains("Tipo")
                && resolucionActual["Tipo"] != System.DBNull.Value
                    ? Convert.ToInt32(resolucionActual["Tipo"])
                    : 0;
            // Every condition must hold. The last ones require 1 to 250 rows, no sort or filter on
            // the view, and a grid row count (without the new row) equal to the table's, so the
            // snapshot and the screen show the same rows in the same order.
            return (tipoResolucionActual == Convert.ToInt32(Enumeradores.TiposResolucion.Electronica)
                    || tipoResolucionActual == Convert.ToInt32(Enumeradores.TiposResolucion.POS))
                && Convert.ToInt32(ddlClientes.SelectedValue) > 0 && Convert.ToInt32(ddlClientes.SelectedValue) != Convert.ToInt32(Enumeradores.Clientes.ConsumidorFinal)
                && _entradaEnEspera == null
                && !_soloGuardarSinEnviar && !_balanzaHabilitada
                && !_idBorradorOrigen.HasValue && !VariablesGlobales.IdApa.HasValue
                && !VariablesGlobales.IdFacturasVentaModificar.HasValue && !VariablesGlobales.IdFacturasVentaReutilizar.HasValue
                && VariablesGlobales.InicialesCliente != Enumeradores.InicialesClientes.Quavovel.ToString() && VariablesGlobales.TipoNegocio != (int)Enumeradores.TipoNegocio.Maquilas && VariablesGlobales.TipoNegocio != (int)Enumeradores.TipoNegocio.ReciclajeChatarrizacion && VariablesGlobales.TipoNegocio != (int)Enumeradores.TipoNegocio.ElconsecionarioautorizadoPosventa
                && ddlFormaPago.SelectedIndex == 0 && string.Equals(ddlFormaPago.Text, "1. CONTADO", StringComparison.OrdinalIgnoreCase) && !chkUsarCheque.Checked
                && !grvVales.Rows.Cast<DataGridViewRow>().Any(f => !f.IsNewRow) && !grvCI.Rows.Cast<DataGridViewRow>().Any(f => !f.IsNewRow)
                && string.IsNullOrWhiteSpace(txtIdProductoServicio.Text) && string.IsNullOrWhiteSpace(txtCodigoProductoServicio.Text)
                && string.IsNullOrWhiteSpace(txtProductoServicio.Text) && string.IsNullOrWhiteSpace(txtReferencia.Text)
                && string.IsNullOrWhiteSpace(txtIndiceItemMod.Text) && string.IsNullOrWhiteSpace(txtNumeroVale.Text)
                && string.IsNullOrWhiteSpace(txtValorUsadoVale.Text) && string.IsNullOrWhiteSpace(txtNumCheque.Text)
                && string.IsNullOrWhiteSpace(txtValorCheque.Text) && string.IsNullOrWhiteSpace(txtSucursalCheque.Text)
                && string.IsNullOrWhiteSpace(txtIndexVale.Text) && string.IsNullOrWhiteSpace(txtValorVale.Text)
                && string.IsNullOrWhiteSpace(txtNumDocumentoRequerido.Text)
                && string.IsNullOrWhiteSpace(txtCantidad.Text) && string.IsNullOrWhiteSpace(txtValUnitario.Text)
                && !grvItems.IsCurrentCellInEditMode && detalle != null && object.ReferenceEquals(detalle, VariablesGlobales.FacturasVentaDetalle)
                && detalle.Rows.Count > 0 && detalle.Rows.Count <= 250
                && (vista == null || (string.IsNullOrEmpty(vista.Sort) && string.IsNullOrEmpty(vista.RowFilter)))
                && grvItems.Rows.Cast<DataGridViewRow>().Count(f => !f.IsNewRow) == detalle.Rows.Count;
        }

        /// <summary>
        /// Conserva en memoria lo que estaba escrito, con su cliente, su resolución, su canasta y el aviso,
        /// para poder retomarlo después. No se guarda nada en la base por esto.
        /// </summary>
        private bool ApartarCapturaSiProcede(FacturacionWindows.Services.CandadoRecuperacionVenta.CoincidenciaVentaException aviso)
        {
            // Sin número de documento no se aparta nada.
            if (string.IsNullOrWhiteSpace(aviso.Numero) || !PuedeApartarCaptura()) return false;
            // A failure while capturing is logged with only the exception type, and the method
            // returns false, so the usual notice is shown.
            try
            {
                // The same table is passed to the capture and to the check, so both compare
                // against exactly what the grid shows.
                DataTable original = DetalleVisible();
                var entrada = CapturaCaja.Tomar(this, original);
                // Si la captura tomada no coincide exactamente con la pantalla, se deja intacta y sale
                // el aviso de siempre.
                if (!entrada.Coincide(this, original)) return false;
                // The initial detail is copied so later resets of the global table cannot change
                // the parked version; a null initial detail stays null.
                System.Data.DataTable antes = VariablesGlobales.FacturasVentaDetalleInicial?.Copy();
                // These .Value reads depend on MostrarCoincidenciaVenta having set both fields
                // just before calling here.
                _clienteEnEspera = _clienteEntradaConservada.Value;
                _resolucionEnEspera = _resolucionEntradaConservada.Value;
                _referenciaEnEspera = aviso;
                _contencionEnEspera = _contencionCanasta;
                _detalleInicialEnEspera = antes;
                _entradaEnEspera = entrada;
                // The blank snapshot is cleared, so the entry cannot be resumed until
                // PrepararSiguienteVenta takes a new one on the clean screen.
                _entradaVacia = null;
                // Marks the switch of capture as in progress; PrepararSiguienteVenta clears it,
                // and MostrarEstadoDeVenta uses it to decide whether to show the new-sale button.
                _cambioDeCapturaIncompleto = true;
                return true;
            }
            catch (Exception error)
            {
                Utilidades.LogBradavel.Escribir("WARN", "No se pudo conservar la captura en memoria: " + error.GetType().Name);
                return false;
            }
        }

        /// <summary>
        /// Resuming requires a parked entry, a blank snapshot still equal to the screen, no cell
        /// being edited, and no rows in the other two grids, so nothing typed on the current sale
        /// is overwritten.
        /// </summary>
        private bool PuedeRetomarCaptura()
        {
            return _entradaEnEspera != null && _entradaVacia != null
                && _entradaVacia.Coincide(this, DetalleVisible())
                && !grvItems.IsCurrentCellInEditMode && !grvCI.Rows.Cast<DataGridViewRow>().Any(f => !f.IsNewRow)
                && !grvVales.Rows.Cast<DataGridViewRow>().Any(f => !f.IsNewRow);
        }

        /// <summary>
        /// Devuelve a la pantalla la entrada conservada: cliente, detalle, controles, canasta y aviso. Si no
        /// se puede restaurar completa, arranca una venta en blanco y la entrada sigue conservada.
        /// </summary>
        private void RetomarEntradaEnEspera()
        {
            // Returns without doing anything when no entry is parked, for example when the hidden
            // button's handler runs anyway.
            if (_entradaEnEspera == null) return;
            if (!PuedeRetomarCaptura())
            {
                // Lo que ya está escrito en pantalla no se reemplaza.
                MostrarEstadoDeVenta("La entrada anterior sigue conservada. Termine la que está en pantalla para retomarla.");
                return;
            }
            // A local reference is kept because _entradaEnEspera is cleared later in the try.
            var entrada = _entradaEnEspera;
            // Set before restoring so that, if anything throws, the restart in the catch runs with
            // the capture still marked as in progress.
            _cambioDeCapturaIncompleto = true;
            try
            {
                // The client combo is loaded first because the restored controls and the final
                // comparison depend on the parked client being present.
                CargarComboClientes(_clienteEnEspera);
                var detalle = entrada.CopiarDetalle();
                VariablesGlobales.FacturasVentaDetalle = detalle;
                VariablesGlobales.FacturasVentaDetalleInicial = _detalleInicialEnEspera?.Copy();
                // The grid is bound to the table's DefaultView here rather than the table;
                // DetalleVisible returns the underlying table in both cases.
                grvItems.DataSource = detalle.DefaultView;
                FormatearGrillaItems();
                entrada.RestaurarControles();
                CalcularTotalItemsUnidades();
                // If the restored screen differs from the parked capture in any way, the exception
                // sends control to the catch and the entry remains parked.
                if (!entrada.Coincide(this, DetalleVisible())) throw new InvalidOperationException("Cambió alguna opción de la entrada conservada.");
                // Solo ahora, con la pantalla igual a la entrada conservada, la entrada queda activa.
                _clienteEntradaConservada = _clienteEnEspera;
                _resolucionEntradaConservada = _resolucionEnEspera;
                _idAceptadaEnPantalla = _referenciaEnEspera.IdAceptada;
                _contencionCanasta = _contencionEnEspera;
                _contencionEnEspera = null;
                _cambioDeCapturaIncompleto = false;
                // The message is read before _referenciaEnEspera is cleared on the lines below.
                string mensaje = _referenciaEnEspera.Message;
                _entradaEnEspera = null;
                _entradaVacia = null;
                _detalleInicialEnEspera = null;
                _referenciaEnEspera = null;
                // Shown last, after the fields are cleared, so the resume button is hidden because
                // nothing is parked any more.
                MostrarEstadoDeVenta(mensaje);
            }
            catch (Exception error)
            {
                // Only the exception type is logged. The ...EnEspera fields are left as they were,
                // so the entry can be tried again after the blank restart below.
                Utilidades.LogBradavel.Escribir("WARN", "No se pudo retomar una captura completa: " + error.GetType().Name);
                // If the restart itself fails, its own notice is kept; otherwise the notice says
                // the entry is still parked but could not be fully restored.
                if (IniciarSiguienteDesdeCoincidencia("La entrada anterior sigue conservada."))
                    MostrarEstadoDeVenta("La entrada anterior sigue conservada. No se pudieron restaurar todas sus opciones.");
            }
        }
    }
}
