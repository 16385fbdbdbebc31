/*
 * Collects the data for a new POS invoice numbering range from form 1876: resolution number,
 * prefix, from and to numbers, request type, next number, validity in months and issue date. Each
 * field change rebuilds a read-only preview of the invoice text, and a change of request type
 * turns the next-number field on or off. Saving runs through ordered local checks, then service
 * checks for range overlap and duplicate resolution. It builds the same text and inserts a
 * ResolucionFacturaVenta with Tipo 4. On success it sets DialogResult to OK and closes. Help links
 * carry their field number in Tag and show an image from resources, falling back to a text
 * explanation.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using FacturacionWindows.Formularios;
using FacturacionWindows.Models;
using FacturacionWindows.Services;

namespace FacturacionWindows.Forms
{
    /// <summary>
    /// Sets the FormBase properties MostrarMenu and MostrarBotonCerrar in the constructor, so this
    /// dialog shows no menu but keeps a close button.
    /// </summary>
    public class FrmAgregarNumeracionPOS : FormBase
    {
        /// <summary>
        /// Handles the overlap check, the duplicate-number check, the order lookup and the insert
        /// for the save path; it is assigned once in the constructor.
        /// </summary>
        private readonly ResolucionFacturaVentaService _service;

        // Controles
        private TableLayoutPanel tlpMain;
        private Label lblTitulo;
        private Label lblNumeroResolucion;
        private Label lblPrefijo;
        private Label lblDesdeNumero;
        private Label lblHastaNumero;
        private Label lblVigenciaMeses;
        private Label lblFechaExpedicion;
        private Label lblTipoSolicitud;
        private Label lblVistaPrevia;
        /// <summary>
        /// Read-only multiline box that ActualizarVistaPrevia overwrites on every relevant field
        /// change; it is skipped by Tab.
        /// </summary>
        private TextBox txtVistaPrevia;
        private FlowLayoutPanel panelBotones;
        private Button btnCancelar;
        private Button btnGuardar;

        // Panels para cada fila
        private Panel panelResolucion;
        private TextBox txtNumeroResolucion;
        /// <summary>
        /// Each help link stores its form field number in Tag (here "4"), which
        /// lnkAyuda_LinkClicked passes to MostrarAyudaCampo.
        /// </summary>
        private LinkLabel lnkAyudaResolucion;

        private Panel panelPrefijo;
        private TextBox txtPrefijo;
        private LinkLabel lnkAyudaPrefijo;

        private Panel panelDesde;
        /// <summary>
        /// The designer limits this to 1..999999999, which is why the later casts to int cannot
        /// overflow.
        /// </summary>
        private NumericUpDown nudDesdeNumero;
        private LinkLabel lnkAyudaDesde;

        private Panel panelHasta;
        private NumericUpDown nudHastaNumero;
        private LinkLabel lnkAyudaHasta;

        private Panel panelVigencia;
        /// <summary>
        /// Items are the strings "6", "12", "18" and "24"; ObtenerVigenciaMeses parses the selected
        /// one as a number of months.
        /// </summary>
        private ComboBox cboVigenciaMeses;
        private LinkLabel lnkAyudaVigencia;

        private Panel panelFecha;
        private DateTimePicker dtpFechaExpedicion;
        private LinkLabel lnkAyudaFecha;

        private Panel panelTipo;
        /// <summary>
        /// Item order matters: index 0 is Autorización and index 1 is Habilitación, and the code
        /// tests these indexes directly rather than the text.
        /// </summary>
        private ComboBox cboTipoSolicitud;
        private LinkLabel lnkAyudaTipo;

        // Próximo número o número actual
        private Label lblNumeroActual;
        private Panel panelNumeroActual;
        /// <summary>
        /// Enabled only while Habilitación is selected; in Autorización its value is kept equal to
        /// nudDesdeNumero.
        /// </summary>
        private NumericUpDown nudNumeroActual;

        private IContainer components = null;

        public FrmAgregarNumeracionPOS(ResolucionFacturaVentaService service)
        {
            // Must run first, because the styling calls below touch lblTitulo, btnGuardar and the
            // text boxes, which InitializeComponent creates.
            InitializeComponent();
            _service = service;
            MostrarMenu = false;
            MostrarBotonCerrar = true;
            lblTitulo.ForeColor = BradavelTheme.LegalStrong;
            BradavelTheme.StylePrimaryLegal(btnGuardar);
            BradavelTheme.WireLegalFocusTint(txtNumeroResolucion);
            BradavelTheme.WireLegalFocusTint(txtPrefijo);
        }

        private void FrmAgregarNumeracionPOS_Load(object sender, EventArgs e)
        {
            try
            {
                // Handlers are wired before the defaults are set, so assigning SelectedIndex below
                // fires the change handlers and already syncs the next number and preview.
                this.Text = Utilidadess.AgregaVersionTextoBarraTitulo(this.Text);
                ConfigurarTooltips();
                ConfigurarEventos();
                ConfigurarValidaciones();

                // Valores por defecto
                cboTipoSolicitud.SelectedIndex = 0; // Autorización
                // Index 3 is the "24" item, so a new numbering defaults to 24 months.
                cboVigenciaMeses.SelectedIndex = 3; // 24 meses (último)
                // MaxDate is set before Value so the picker cannot offer a future day;
                // btnGuardar_Click repeats the check in case the value changes after load.
                dtpFechaExpedicion.MaxDate = DateTime.Today;
                dtpFechaExpedicion.Value = DateTime.Today;

                // Explicit calls make the next-number state and preview correct even if setting an
                // index did not raise a change event.
                ActualizarEstadoNumeroActual();
                ActualizarVistaPrevia();
                txtNumeroResolucion.Focus();
            }
            catch (Exception ex)
            {
                // Any load failure is reported with its technical detail, and the form stays open
                // in whatever state it reached.
                FacturacionWindows.Formularios.FrmMensaje.Mostrar(this, MensajeConfig.Crear()
                    .ConTitulo("Error")
                    .ConMensaje("Error al cargar el formulario: " + ex.Message)
                    .ComoError()
                    .ConDetalleTecnico(ex.ToString())
                    .MostrandoDetalleTecnico());
            }
        }

        /// <summary>
        /// Intercepts keys before the focused control sees them so the form gets consistent
        /// shortcuts and Enter-to-advance navigation.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if ((keyData & Keys.Control) == Keys.Control)
            {
                // Masking with KeyCode drops modifiers, so Ctrl+Shift+C is treated the same as
                // Ctrl+C.
                Keys keys = keyData & Keys.KeyCode;
                int num;
                switch (keys)
                {
                    case Keys.C:
                    case Keys.V:
                    case Keys.X:
                    case Keys.Z:
                        num = 1;
                        break;
                    default:
                        num = 0;
                        break;
                }
                // Copy, paste, cut and undo go through normal processing. Any other Ctrl+letter,
                // such as Ctrl+A, is consumed and does nothing.
                if (num != 0)
                    return base.ProcessCmdKey(ref msg, keyData);
                if (keys >= Keys.A && keys <= Keys.Z)
                    return true;
            }
            // The switch uses the full keyData, so a modified key like Shift+F12 matches no case
            // and falls to the default.
            switch (keyData)
            {
                case Keys.F12:
                    btnGuardar_Click(btnGuardar, EventArgs.Empty);
                    return true;
                case Keys.Escape:
                    // Escape closes an open dropdown first; only a second Escape closes the form.
                    if (ActiveControl is ComboBox combo && combo.DroppedDown)
                    {
                        combo.DroppedDown = false;
                        return true;
                    }
                    Close();
                    return true;
                // Enter is swallowed on a link, left to an open combo so it commits its choice,
                // runs the save on the save button, and otherwise moves focus forward like Tab.
                case Keys.Return:
                    if (ActiveControl is LinkLabel)
                        return true;
                    if (ActiveControl is ComboBox combo2 && combo2.DroppedDown)
                        return false;
                    if (ActiveControl == btnGuardar)
                        btnGuardar_Click(btnGuardar, EventArgs.Empty);
                    else
                        SelectNextControl(ActiveControl, true, true, true, true);
                    return true;
                default:
                    return base.ProcessCmdKey(ref msg, keyData);
            }
        }

        private void ConfigurarTooltips()
        {
            // A new ToolTip is created per call; Load calls this once.
            ToolTip tt = new ToolTip();
            tt.SetToolTip(txtNumeroResolucion, "Campo (4) del formulario 1876 - Número de formulario");
            tt.SetToolTip(txtPrefijo, "Campo (31) del formulario 1876 - Máximo 4 caracteres. Ejemplo: P, POS, POSE");
            tt.SetToolTip(nudDesdeNumero, "Campo (32) del formulario 1876 - Desde el número");
            tt.SetToolTip(nudHastaNumero, "Campo (33) del formulario 1876 - Hasta el número");
            tt.SetToolTip(nudNumeroActual, "Próximo número de la numeración. En Habilitación puede ser diferente al inicial.");
            tt.SetToolTip(cboVigenciaMeses, "Campo (38) del formulario 1876 - Vigencia en meses (6, 12, 18 o 24)");
            tt.SetToolTip(dtpFechaExpedicion, "Campo (997) del formulario 1876 - Fecha formalización");
            tt.SetToolTip(cboTipoSolicitud, "Campo (34) del formulario 1876 - Tipo solicitud");
            tt.SetToolTip(btnGuardar, "F12 - Guardar la numeración POS");
            tt.SetToolTip(btnCancelar, "Esc - Cancelar y cerrar");
        }

        private void ConfigurarEventos()
        {
            // Actualizar vista previa al cambiar campos
            txtNumeroResolucion.TextChanged += (s, e) => ActualizarVistaPrevia();
            txtPrefijo.TextChanged += (s, e) => ActualizarVistaPrevia();
            // The next number is synced before the preview is rebuilt, so the preview and the
            // field agree after each change of Desde.
            nudDesdeNumero.ValueChanged += (s, e) =>
            {
                ActualizarNumeroActual();
                ActualizarVistaPrevia();
            };
            nudHastaNumero.ValueChanged += (s, e) => ActualizarVistaPrevia();
            cboVigenciaMeses.SelectedIndexChanged += (s, e) => ActualizarVistaPrevia();
            dtpFechaExpedicion.ValueChanged += (s, e) => ActualizarVistaPrevia();

            // Cambiar estado de NumeroActual al cambiar tipo
            cboTipoSolicitud.SelectedIndexChanged += (s, e) =>
            {
                ActualizarEstadoNumeroActual();
                ActualizarVistaPrevia();
            };

            // Configurar LinkLabels para que no capturen el foco al usar TAB
            ConfigurarLinkLabelsSaltarFoco();

            // Auto-desplegar ComboBox al recibir foco y seleccionar con Enter
            ConfigurarComboBoxAutoDesplegar();

            // Seleccionar el texto de los NumericUpDown al recibir foco
            ConfigurarNumericUpDownSeleccionarTodo();
        }

        /// <summary>
        /// Configura los LinkLabels para que pasen el foco al siguiente control
        /// </summary>
        private void ConfigurarLinkLabelsSaltarFoco()
        {
            // The links have TabStop false in the designer; if one still receives focus,
            // SaltarFocoLinkLabel passes it on to the next control.
            lnkAyudaResolucion.GotFocus += SaltarFocoLinkLabel;
            lnkAyudaPrefijo.GotFocus += SaltarFocoLinkLabel;
            lnkAyudaDesde.GotFocus += SaltarFocoLinkLabel;
            lnkAyudaHasta.GotFocus += SaltarFocoLinkLabel;
            lnkAyudaVigencia.GotFocus += SaltarFocoLinkLabel;
            lnkAyudaFecha.GotFocus += SaltarFocoLinkLabel;
            lnkAyudaTipo.GotFocus += SaltarFocoLinkLabel;
        }

        /// <summary>
        /// Salta al siguiente control cuando un LinkLabel recibe el foco
        /// </summary>
        private void SaltarFocoLinkLabel(object sender, EventArgs e)
        {
            // Arguments mean forward, tab stops only, include nested controls, and wrap around at
            // the end.
            SelectNextControl((Control)sender, true, true, true, true);
        }

        /// <summary>
        /// Configura NumericUpDown para seleccionar todo cuando entra foco
        /// </summary>
        private void ConfigurarNumericUpDownSeleccionarTodo()
        {
            // All three numeric fields share one handler that selects their whole text on entry,
            // so typing replaces the old value.
            nudDesdeNumero.Enter += NumericUpDown_Enter;
            nudHastaNumero.Enter += NumericUpDown_Enter;
            nudNumeroActual.Enter += NumericUpDown_Enter;
        }

        /// <summary>
        /// Seleccionar texto del NumericUpDown al entrar foco
        /// </summary>
        private void NumericUpDown_Enter(object sender, EventArgs e)
        {
            if (sender is NumericUpDown nud)
            {
                // BeginInvoke defers the selection until after the Enter event has returned, so it
                // is applied once focus handling has finished.
                BeginInvoke(new Action(() => nud.Select(0, nud.Text.Length)));
            }
        }

        /// <summary>
        /// Configura ComboBox para auto-desplegarse al recibir foco y cerrarse con Enter
        /// </summary>
        private void ConfigurarComboBoxAutoDesplegar()
        {
            // TipoSolicitud
            cboTipoSolicitud.Enter += ComboBox_Enter;
            // SelectionChangeCommitted fires on a user choice, not on code setting SelectedIndex,
            // so the defaults set in Load do not move focus.
            cboTipoSolicitud.SelectionChangeCommitted += ComboBox_SelectionChangeCommitted;

            // VigenciaMeses
            cboVigenciaMeses.Enter += ComboBox_Enter;
            cboVigenciaMeses.SelectionChangeCommitted += ComboBox_SelectionChangeCommitted;
        }

        /// <summary>
        /// Al recibir foco, desplegar el ComboBox automáticamente
        /// </summary>
        private void ComboBox_Enter(object sender, EventArgs e)
        {
            // The DroppedDown check avoids reopening a list that is already open.
            if (sender is ComboBox combo && !combo.DroppedDown)
            {
                // Usar BeginInvoke para que se desplegue después de recibir el foco
                BeginInvoke(new Action(() => combo.DroppedDown = true));
            }
        }

        /// <summary>
        /// Al seleccionar un valor, saltar al siguiente control (equivalente a Enter)
        /// </summary>
        private void ComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (sender is ComboBox combo)
            {
                // Deferred so the combo completes its own selection handling before focus moves
                // on.
                BeginInvoke(new Action(() => SelectNextControl(combo, true, true, true, true)));
            }
        }

        /// <summary>
        /// Habilita/deshabilita el campo Número Actual según el tipo de solicitud
        /// </summary>
        private void ActualizarEstadoNumeroActual()
        {
            // Any index other than 1, including -1 when nothing is selected, is treated as
            // Autorización.
            bool esHabilitacion = cboTipoSolicitud.SelectedIndex == 1;
            nudNumeroActual.Enabled = esHabilitacion;

            // In Autorización the next number is copied from Desde; for example Desde 20001 makes
            // it 20001. Both fields share the range 1..999999999, so the copy is always accepted.
            if (!esHabilitacion)
            {
                // Si es autorización, sincronizar con el "desde"
                nudNumeroActual.Value = nudDesdeNumero.Value;
            }
        }

        /// <summary>
        /// Actualiza el campo Número Actual cuando cambia el Desde
        /// </summary>
        private void ActualizarNumeroActual()
        {
            // Solo si es Autorización, sincroniza con el desde
            if (cboTipoSolicitud.SelectedIndex == 0)
            {
                nudNumeroActual.Value = nudDesdeNumero.Value;
            }
        }

        private void ConfigurarValidaciones()
        {
            // Filtro de pegado para los NumericUpDown
            AplicarFiltroPegadoNumerico(nudDesdeNumero);
            AplicarFiltroPegadoNumerico(nudHastaNumero);
            AplicarFiltroPegadoNumerico(nudNumeroActual);

            // Solo letras y dígitos para Prefijo
            txtPrefijo.KeyPress += (s, e) =>
            {
                if (!char.IsLetterOrDigit(e.KeyChar) &&
                    e.KeyChar != (char)Keys.Back &&
                    !char.IsControl(e.KeyChar))
                {
                    e.Handled = true;
                }
            };

            // Validación numérica para Número de Resolución (incluyendo bloqueo de espacios)
            txtNumeroResolucion.KeyPress += (s, e) =>
            {
                if (!char.IsDigit(e.KeyChar) &&
                    e.KeyChar != (char)Keys.Back &&
                    !char.IsControl(e.KeyChar))
                {
                    e.Handled = true;
                }
            };

            // Filtrado en tiempo real para Número de Resolución
            txtNumeroResolucion.TextChanged += (s, e) =>
            {
                string text = new string(txtNumeroResolucion.Text.Where(char.IsDigit).ToArray());
                if (txtNumeroResolucion.Text != text)
                {
                    int pos = txtNumeroResolucion.SelectionStart;
                    txtNumeroResolucion.Text = text;
                    txtNumeroResolucion.SelectionStart = Math.Min(pos, text.Length);
                }
            };
        }

        /// <summary>
        /// Aplica filtro a NumericUpDown para quitar letras del texto pegado
        /// </summary>
        private void AplicarFiltroPegadoNumerico(NumericUpDown nud)
        {
            // Looks for the edit box inside the NumericUpDown; if none is found the control is
            // left without a filter.
            var txtInterno = nud.Controls.OfType<TextBoxBase>().FirstOrDefault();
            if (txtInterno != null)
            {
                txtInterno.TextChanged += (s, e) =>
                {
                    string text = txtInterno.Text;
                    // Keeps digits and periods only; for example "12a3" becomes "123". The caret
                    // position is restored the same way as for the resolution number.
                    string cleanedText = new string(text.Where(c => char.IsDigit(c) || c == '.').ToArray());
                    if (txtInterno.Text != cleanedText)
                    {
                        int pos = txtInterno.SelectionStart;
                        txtInterno.Text = cleanedText;
                        txtInterno.SelectionStart = Math.Min(pos, cleanedText.Length);
                    }
                };
            }
        }

        /// <summary>
        /// Builds the preview from the current field values. The request type falls back to
        /// "Autorización" when nothing is selected, and the end date is the issue date plus the
        /// selected months.
        /// </summary>
        private void ActualizarVistaPrevia()
        {
            string resolucion = cboTipoSolicitud.SelectedItem?.ToString() ?? "Autorización";
            int vigencia = ObtenerVigenciaMeses();
            DateTime fechaVencimiento = dtpFechaExpedicion.Value.AddMonths(vigencia);

            // es-CO groups thousands with a period, so Desde 20001 and Hasta 30000 appear as
            // "Numeración del 20.001 al 30.000".
            var cultura = System.Globalization.CultureInfo.GetCultureInfo("es-CO");
            string textoFactura = $"Resolución DE/POS DIAN No. {txtNumeroResolucion.Text} " +
                                  $"del {dtpFechaExpedicion.Value:yyyy-MM-dd} {resolucion} " +
                                  $"Prefijo {txtPrefijo.Text} " +
                                  $"Numeración del {((int)nudDesdeNumero.Value).ToString("N0", cultura)} al {((int)nudHastaNumero.Value).ToString("N0", cultura)} " +
                                  $"Vence el {fechaVencimiento:yyyy-MM-dd}";

            txtVistaPrevia.Text = textoFactura;
        }

        /// <summary>
        /// Returns the selected item parsed as months, for example "18" gives 18. It falls back to
        /// 24 when nothing is selected or the text is not a number.
        /// </summary>
        private int ObtenerVigenciaMeses()
        {
            if (cboVigenciaMeses.SelectedItem != null && int.TryParse(cboVigenciaMeses.SelectedItem.ToString(), out int meses))
                return meses;
            return 24;
        }

        /// <summary>
        /// Runs the checks in order and stops at the first failure, showing a message and focusing
        /// the offending field, so nothing is saved until all pass. The UsageMonitor scope is
        /// disposed on every return path.
        /// </summary>
        private void btnGuardar_Click(object sender, EventArgs e)
        {
            using (Services.Uso.UsageMonitor.Enter(this, sender, "btnGuardar"))
            {
                var cultura = System.Globalization.CultureInfo.GetCultureInfo("es-CO");

                // Validar número de resolución
                if (string.IsNullOrWhiteSpace(txtNumeroResolucion.Text))
                {
                    MostrarError("Debe ingresar el Número de Resolución.\n\nEs el campo (4) del formulario 1876.");
                    txtNumeroResolucion.Focus();
                    return;
                }

                // Only digits can reach this box and MaxLength is 20, so an accepted number has 14
                // to 20 digits.
                if (txtNumeroResolucion.Text.Length < 14)
                {
                    MostrarError("El Número de Resolución parece incorrecto.\n\nDebe tener al menos 14 dígitos.\nEjemplo: 18764090373464");
                    txtNumeroResolucion.Focus();
                    return;
                }

                // Validar rango
                if (nudDesdeNumero.Value <= 0)
                {
                    MostrarError("El número 'Desde' debe ser mayor a 0.");
                    nudDesdeNumero.Focus();
                    return;
                }

                // Hasta must be strictly greater than Desde, so a one-number range such as 20001
                // to 20001 is rejected.
                if (nudHastaNumero.Value <= nudDesdeNumero.Value)
                {
                    MostrarError($"El número 'Hasta' debe ser mayor que 'Desde'.\n\nDesde: {nudDesdeNumero.Value.ToString("N0", cultura)}\nHasta: {nudHastaNumero.Value.ToString("N0", cultura)}");
                    nudHastaNumero.Focus();
                    return;
                }

                // Validar número actual (solo si es habilitación)
                if (cboTipoSolicitud.SelectedIndex == 1)
                {
                    if (nudNumeroActual.Value < nudDesdeNumero.Value || nudNumeroActual.Value > nudHastaNumero.Value)
                    {
                        MostrarError($"El Próximo Número debe estar entre 'Desde' y 'Hasta'.\n\nDesde: {nudDesdeNumero.Value.ToString("N0", cultura)}\nHasta: {nudHastaNumero.Value.ToString("N0", cultura)}");
                        nudNumeroActual.Focus();
                        return;
                    }
                }

                // Validar fecha de expedición
                if (dtpFechaExpedicion.Value.Date > DateTime.Today)
                {
                    MostrarError("La fecha de expedición no puede ser futura.");
                    dtpFechaExpedicion.Focus();
                    return;
                }

                // Validar solapamiento de numeración
                string prefijo = txtPrefijo.Text.Trim().ToUpper();
                int rangoDesde = (int)nudDesdeNumero.Value;
                int rangoHasta = (int)nudHastaNumero.Value;

                // A null result means no overlap; any other value is the message shown to the
                // user. The first number argument matches the Tipo 4 of the record inserted below.
                string errorSolapamiento = _service.ValidarSolapamientoRango(prefijo, rangoDesde, rangoHasta, 4, 0);
                if (errorSolapamiento != null)
                {
                    MostrarError(errorSolapamiento);
                    nudDesdeNumero.Focus();
                    return;
                }

                // Validar que no exista el número de resolución
                string numResolucion = txtNumeroResolucion.Text.Trim();
                // The duplicate check uses the trimmed number, which is the same value that goes
                // into the stored text.
                if (_service.ExisteNumeroResolucion(numResolucion))
                {
                    MostrarError($"Ya existe una numeración con el número de resolución:\n\n{numResolucion}\n\nNo se puede duplicar.");
                    txtNumeroResolucion.Focus();
                    return;
                }

                // Everything from here talks to the service; any exception is caught below and the
                // form stays open.
                try
                {
                    // Obtener próximo orden
                    int orden = _service.ObtenerOrdenEnUsoPorTipo(4);

                    // Construir texto de resolución completo
                    string tipoTexto = cboTipoSolicitud.SelectedItem?.ToString() ?? "Autorización";
                    int vigencia = ObtenerVigenciaMeses();
                    DateTime fechaVencimiento = dtpFechaExpedicion.Value.AddMonths(vigencia);
                    string textoResolucionCompleto = $"Resolución DE/POS DIAN No. {numResolucion} " +
                                                     $"del {dtpFechaExpedicion.Value:yyyy-MM-dd} {tipoTexto} " +
                                                     $"Prefijo {prefijo} " +
                                                     $"Numeración del {((int)nudDesdeNumero.Value).ToString("N0", cultura)} al {((int)nudHastaNumero.Value).ToString("N0", cultura)} " +
                                                     $"Vence el {fechaVencimiento:yyyy-MM-dd}";

                    // NumeroActual: para autorización = desde, para habilitación = valor del campo
                    int numeroActual = (int)nudNumeroActual.Value;

                    // IdEmpresa is fixed at 1, Tipo 4 matches the value passed to the service
                    // calls, the record starts active, and ResolutionIdDian is left null. A
                    // failure converting the user id is caught by the handler below.
                    var resolucion = new ResolucionFacturaVenta
                    {
                        IdEmpresa = 1,
                        Tipo = 4,
                        NumeroInicial = (int)nudDesdeNumero.Value,
                        NumeroFinal = (int)nudHastaNumero.Value,
                        NumeroActual = numeroActual,
                        Resolucion = textoResolucionCompleto,
                        Prefijo = prefijo,
                        FechaExpedicion = dtpFechaExpedicion.Value,
                        DuracionMeses = vigencia,
                        Orden = orden,
                        Activo = true,
                        ResolutionIdDian = null,
                        IdUsuarioInserto = Convert.ToInt32(VariablesGlobales.IdUsuario),
                        IdUsuarioModifico = Convert.ToInt32(VariablesGlobales.IdUsuario)
                    };

                    // A positive id counts as success. Any other result leaves the form open so
                    // the user can retry.
                    int idNuevo = _service.Insertar(resolucion);
                    if (idNuevo > 0)
                    {
                        FacturacionWindows.Formularios.FrmMensaje.Exito(this, $"✓ Numeración POS agregada correctamente.\n\nPrefijo: {prefijo}\nRango: {nudDesdeNumero.Value.ToString("N0", cultura)} - {nudHastaNumero.Value.ToString("N0", cultura)}\nPróximo número: {nudNumeroActual.Value.ToString("N0", cultura)}", "Éxito");
                        DialogResult = DialogResult.OK;
                        Close();
                    }
                    else
                    {
                        MostrarError("No se pudo guardar la numeración. Intente nuevamente.");
                    }
                }
                catch (Exception ex)
                {
                    FacturacionWindows.Formularios.FrmMensaje.Mostrar(this, MensajeConfig.Crear()
                        .ConTitulo("Error")
                        .ConMensaje("Error al guardar:\n\n" + ex.Message)
                        .ComoError()
                        .ConDetalleTecnico(ex.ToString())
                        .MostrandoDetalleTecnico());
                }
            }
        }

        /// <summary>
        /// Shows every validation message through one error dialog titled "Atención".
        /// </summary>
        private void MostrarError(string mensaje)
        {
            FacturacionWindows.Formularios.FrmMensaje.Error(this, mensaje, null, "Atención");
        }

        private void lnkAyuda_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Links without a Tag are ignored; the Tag holds the form field number used to pick
            // the help content.
            if (sender is LinkLabel linkLabel && linkLabel.Tag != null)
            {
                string numeroCampo = linkLabel.Tag.ToString();
                FrmAgregarNumeracionPOS.MostrarAyudaCampo(this, numeroCampo);
            }
        }

        /// <summary>
        /// Muestra la ayuda del campo en un formulario flotante con imagen de pantalla
        /// </summary>
        internal static void MostrarAyudaCampo(IWin32Window owner, string numeroCampo)
        {
            try
            {
                // Intentar cargar la imagen desde los recursos
                Image imagenCampo = ObtenerImagenRecurso(numeroCampo);

                if (imagenCampo == null)
                {
                    // Si no hay imagen, mostrar ayuda en texto
                    MostrarAyudaTexto(owner, numeroCampo);
                    return;
                }

                // Crear formulario de ayuda con imagen
                using (var frmAyuda = new Form())
                {
                    frmAyuda.Text = $"Campo ({numeroCampo}) - Ubicación en Formulario 1876";
                    frmAyuda.StartPosition = FormStartPosition.CenterParent;
                    frmAyuda.FormBorderStyle = FormBorderStyle.FixedToolWindow;
                    frmAyuda.BackColor = Color.White;
                    // KeyPreview lets the form's KeyDown see Escape before any child control does.
                    frmAyuda.KeyPreview = true;
                    frmAyuda.KeyDown += (s, ev) => {
                        if (ev.KeyCode == Keys.Escape) frmAyuda.Close();
                    };

                    // PictureBox para la imagen
                    var pb = new PictureBox
                    {
                        Image = imagenCampo,
                        SizeMode = PictureBoxSizeMode.AutoSize,
                        Location = new Point(10, 10)
                    };

                    // Ajustar tamaño máximo
                    int maxWidth = (int)(System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width * 0.8);
                    int maxHeight = (int)(System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height * 0.8);

                    if (imagenCampo.Width > maxWidth || imagenCampo.Height > maxHeight)
                    {
                        pb.SizeMode = PictureBoxSizeMode.Zoom;
                        pb.Size = new Size(Math.Min(imagenCampo.Width, maxWidth), Math.Min(imagenCampo.Height, maxHeight));
                    }

                    frmAyuda.Controls.Add(pb);
                    // Adds 20 pixels so the 10-pixel offset of the picture is matched on the right
                    // and bottom edges.
                    frmAyuda.ClientSize = new Size(pb.Width + 20, pb.Height + 20);
                    frmAyuda.ShowDialog(owner);
                }
            }
            catch (Exception)
            {
                // Any failure while building or showing the image window falls back to the text
                // help.
                MostrarAyudaTexto(owner, numeroCampo);
            }
        }

        /// <summary>
        /// Obtiene la imagen del recurso por nombre
        /// </summary>
        private static Image ObtenerImagenRecurso(string numeroCampo)
        {
            // Looks up a resource named "campo_" plus the field number, for example "campo_32". It
            // accepts either an Image or raw bytes, and returns null for anything else or on any
            // exception.
            try
            {
                var rm = FacturacionWindows.Properties.Resources.ResourceManager;
                string nombreImagen = $"campo_{numeroCampo}";
                var imagen = rm.GetObject(nombreImagen);
                if (imagen is Image img)
                    return img;
                // Si el recurso es byte[] (PNG embebido), convertir a Image
                if (imagen is byte[] bytes)
                {
                    using (var ms = new System.IO.MemoryStream(bytes))
                        return Image.FromStream(ms);
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// An unknown field number leaves the description and location empty, but the help message
        /// is still shown.
        /// </summary>
        private static void MostrarAyudaTexto(IWin32Window owner, string numeroCampo)
        {
            string descripcion = "";
            string ubicacion = "";

            switch (numeroCampo)
            {
                case "4":
                    descripcion = "Número de Resolución (Número de formulario)";
                    ubicacion = "Página 1, esquina superior derecha, debajo del número 1876.\nEjemplo: 18764090373464";
                    break;
                case "31":
                    descripcion = "Prefijo";
                    ubicacion = "Página 2, en la fila del rango autorizado, columna 'Prefijo'.\nEjemplo: P, POS, POSE";
                    break;
                case "32":
                    descripcion = "Desde el número";
                    ubicacion = "Página 2, columna 'Desde el número'.\nEjemplo: 20.001";
                    break;
                case "33":
                    descripcion = "Hasta el número";
                    ubicacion = "Página 2, columna 'Hasta el número'.\nEjemplo: 30.000";
                    break;
                case "38":
                    descripcion = "Vigencia en meses";
                    ubicacion = "Página 2, columna 'Vigencia'.\nEjemplo: 24 (meses)";
                    break;
                case "997":
                    descripcion = "Fecha de formalización";
                    ubicacion = "Página 1, parte inferior, campo 'Fecha formalización'.\nFormato: AAAA-MM-DD";
                    break;
                case "34":
                    descripcion = "Tipo de solicitud";
                    ubicacion = "Página 2, última columna 'Tipo solicitud'.\n• Código 1 = AUTORIZACIÓN\n• Código 2 = HABILITACIÓN";
                    break;
            }

            FacturacionWindows.Formularios.FrmMensaje.Mostrar(owner, MensajeConfig.Crear()
                .ConTitulo($"Ayuda - Campo ({numeroCampo}) - Bradavel")
                .ConMensaje($"📋 Campo ({numeroCampo}): {descripcion}\n\n📍 Ubicación en el PDF:\n{ubicacion}")
                .ComoInformacion()
                .ConBotones(BotonesMensaje.OK));
        }

        /// <summary>
        /// Releases the components container when disposing, then lets the base form dispose its
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays the fields out in an 11-row table with a 160-pixel label column. Row 9, the
        /// preview, takes the remaining height. Inside each row panel the input has TabIndex 0 and
        /// its help link is not a tab stop. The combo item order, the numeric range 1..999999999
        /// and CancelButton bound to btnCancelar are all relied on by the code above.
        /// </summary>
        private void InitializeComponent()
        {
            this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
            this.lblTitulo = new System.Windows.Forms.Label();
            this.lblNumeroResolucion = new System.Windows.Forms.Label();
            this.lblPrefijo = new System.Windows.Forms.Label();
            this.lblDesdeNumero = new System.Windows.Forms.Label();
            this.lblHastaNumero = new System.Windows.Forms.Label();
            this.lblVigenciaMeses = new System.Windows.Forms.Label();
            this.lblFechaExpedicion = new System.Windows.Forms.Label();
            this.lblTipoSolicitud = new System.Windows.Forms.Label();
            this.lblVistaPrevia = new System.Windows.Forms.Label();
            this.txtVistaPrevia = new System.Windows.Forms.TextBox();
            this.panelBotones = new System.Windows.Forms.FlowLayoutPanel();
            this.btnCancelar = new System.Windows.Forms.Button();
            this.btnGuardar = new System.Windows.Forms.Button();
            this.panelResolucion = new System.Windows.Forms.Panel();
            this.txtNumeroResolucion = new System.Windows.Forms.TextBox();
            this.lnkAyudaResolucion = new System.Windows.Forms.LinkLabel();
            this.panelPrefijo = new System.Windows.Forms.Panel();
            this.txtPrefijo = new System.Windows.Forms.TextBox();
            this.lnkAyudaPrefijo = new System.Windows.Forms.LinkLabel();
            this.panelDesde = new System.Windows.Forms.Panel();
            this.nudDesdeNumero = new System.Windows.Forms.NumericUpDown();
            this.lnkAyudaDesde = new System.Windows.Forms.LinkLabel();
            this.panelHasta = new System.Windows.Forms.Panel();
            this.nudHastaNumero = new System.Windows.Forms.NumericUpDown();
            this.lnkAyudaHasta = new System.Windows.Forms.LinkLabel();
            this.panelNumeroActual = new System.Windows.Forms.Panel();
            this.nudNumeroActual = new System.Windows.Forms.NumericUpDown();
            this.lblNumeroActual = new System.Windows.Forms.Label();
            this.panelVigencia = new System.Windows.Forms.Panel();
            this.cboVigenciaMeses = new System.Windows.Forms.ComboBox();
            this.lnkAyudaVigencia = new System.Windows.Forms.LinkLabel();
            this.panelFecha = new System.Windows.Forms.Panel();
            this.dtpFechaExpedicion = new System.Windows.Forms.DateTimePicker();
            this.lnkAyudaFecha = new System.Windows.Forms.LinkLabel();
            this.panelTipo = new System.Windows.Forms.Panel();
            this.cboTipoSolicitud = new System.Windows.Forms.ComboBox();
            this.lnkAyudaTipo = new System.Windows.Forms.LinkLabel();
            this.tlpMain.SuspendLayout();
            this.panelResolucion.SuspendLayout();
            this.panelPrefijo.SuspendLayout();
            this.panelDesde.SuspendLayout();
            this.panelHasta.SuspendLayout();
            this.panelNumeroActual.SuspendLayout();
            this.panelVigencia.SuspendLayout();
            this.panelFecha.SuspendLayout();
            this.panelTipo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudDesdeNumero)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudHastaNumero)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudNumeroActual)).BeginInit();
            this.panelBotones.SuspendLayout();
            this.SuspendLayout();
            // 
            // tlpMain
            // 
            this.tlpMain.ColumnCount = 2;
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 160F));
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpMain.Controls.Add(this.lblTitulo, 0, 0);
            this.tlpMain.Controls.Add(this.lblNumeroResolucion, 0, 1);
            this.tlpMain.Controls.Add(this.panelResolucion, 1, 1);
            this.tlpMain.Controls.Add(this.lblPrefijo, 0, 2);
            this.tlpMain.Controls.Add(this.panelPrefijo, 1, 2);
            this.tlpMain.Controls.Add(this.lblDesdeNumero, 0, 3);
            this.tlpMain.Controls.Add(this.panelDesde, 1, 3);
            this.tlpMain.Controls.Add(this.lblHastaNumero, 0, 4);
            this.tlpMain.Controls.Add(this.panelHasta, 1, 4);
            this.tlpMain.Controls.Add(this.lblTipoSolicitud, 0, 5);
            this.tlpMain.Controls.Add(this.panelTipo, 1, 5);
            this.tlpMain.Controls.Add(this.lblNumeroActual, 0, 6);
            this.tlpMain.Controls.Add(this.panelNumeroActual, 1, 6);
            this.tlpMain.Controls.Add(this.lblVigenciaMeses, 0, 7);
            this.tlpMain.Controls.Add(this.panelVigencia, 1, 7);
            this.tlpMain.Controls.Add(this.lblFechaExpedicion, 0, 8);
            this.tlpMain.Controls.Add(this.panelFecha, 1, 8);
            this.tlpMain.Controls.Add(this.lblVistaPrevia, 0, 9);
            this.tlpMain.Controls.Add(this.txtVistaPrevia, 1, 9);
            this.tlpMain.Controls.Add(this.panelBotones, 0, 10);
            this.tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpMain.Location = new System.Drawing.Point(0, 0);
            this.tlpMain.Name = "tlpMain";
            this.tlpMain.Padding = new System.Windows.Forms.Padding(20);
            this.tlpMain.RowCount = 11;
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 38F));
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 38F));
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 38F));
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 38F));
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 38F));
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 38F));
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 38F));
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 38F));
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this.tlpMain.Size = new System.Drawing.Size(540, 560);
            this.tlpMain.TabIndex = 0;
            // 
            // lblTitulo
            // 
            this.tlpMain.SetColumnSpan(this.lblTitulo, 2);
            this.lblTitulo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTitulo.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            this.lblTitulo.ForeColor = System.Drawing.Color.FromArgb(0, 90, 158);
            this.lblTitulo.Location = new System.Drawing.Point(23, 20);
            this.lblTitulo.Name = "lblTitulo";
            this.lblTitulo.Size = new System.Drawing.Size(494, 40);
            this.lblTitulo.TabIndex = 0;
            this.lblTitulo.Text = "📄 Ingrese los datos del Formulario 1876 de la DIAN";
            this.lblTitulo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblNumeroResolucion
            // 
            this.lblNumeroResolucion.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblNumeroResolucion.Font = new System.Drawing.Font("Segoe UI", 9.5F);
            this.lblNumeroResolucion.Location = new System.Drawing.Point(23, 60);
            this.lblNumeroResolucion.Name = "lblNumeroResolucion";
            this.lblNumeroResolucion.Size = new System.Drawing.Size(154, 38);
            this.lblNumeroResolucion.TabIndex = 1;
            this.lblNumeroResolucion.Text = "Nº Resolución (4):";
            this.lblNumeroResolucion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelResolucion
            // 
            this.panelResolucion.Controls.Add(this.lnkAyudaResolucion);
            this.panelResolucion.Controls.Add(this.txtNumeroResolucion);
            this.panelResolucion.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelResolucion.Location = new System.Drawing.Point(183, 63);
            this.panelResolucion.Name = "panelResolucion";
            this.panelResolucion.Size = new System.Drawing.Size(334, 32);
            this.panelResolucion.TabIndex = 1;
            // 
            // txtNumeroResolucion
            // 
            this.txtNumeroResolucion.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.txtNumeroResolucion.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.txtNumeroResolucion.Location = new System.Drawing.Point(0, 1);
            this.txtNumeroResolucion.MaxLength = 20;
            this.txtNumeroResolucion.Name = "txtNumeroResolucion";
            this.txtNumeroResolucion.Size = new System.Drawing.Size(290, 30);
            this.txtNumeroResolucion.TabIndex = 0;
            // 
            // lnkAyudaResolucion
            // 
            this.lnkAyudaResolucion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lnkAyudaResolucion.AutoSize = true;
            this.lnkAyudaResolucion.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.lnkAyudaResolucion.Location = new System.Drawing.Point(296, 6);
            this.lnkAyudaResolucion.Name = "lnkAyudaResolucion";
            this.lnkAyudaResolucion.Size = new System.Drawing.Size(35, 20);
            this.lnkAyudaResolucion.TabIndex = 1;
            this.lnkAyudaResolucion.TabStop = false;
            this.lnkAyudaResolucion.Tag = "4";
            this.lnkAyudaResolucion.Text = "¿? ▼";
            this.lnkAyudaResolucion.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkAyuda_LinkClicked);
            // 
            // lblPrefijo
            // 
            this.lblPrefijo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblPrefijo.Font = new System.Drawing.Font("Segoe UI", 9.5F);
            this.lblPrefijo.Location = new System.Drawing.Point(23, 98);
            this.lblPrefijo.Name = "lblPrefijo";
            this.lblPrefijo.Size = new System.Drawing.Size(154, 38);
            this.lblPrefijo.TabIndex = 3;
            this.lblPrefijo.Text = "Prefijo (31):";
            this.lblPrefijo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelPrefijo
            // 
            this.panelPrefijo.Controls.Add(this.lnkAyudaPrefijo);
            this.panelPrefijo.Controls.Add(this.txtPrefijo);
            this.panelPrefijo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelPrefijo.Location = new System.Drawing.Point(183, 101);
            this.panelPrefijo.Name = "panelPrefijo";
            this.panelPrefijo.Size = new System.Drawing.Size(334, 32);
            this.panelPrefijo.TabIndex = 2;
            // 
            // txtPrefijo
            // 
            this.txtPrefijo.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.txtPrefijo.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.txtPrefijo.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.txtPrefijo.Location = new System.Drawing.Point(0, 1);
            this.txtPrefijo.MaxLength = 4;
            this.txtPrefijo.Name = "txtPrefijo";
            this.txtPrefijo.Size = new System.Drawing.Size(290, 30);
            this.txtPrefijo.TabIndex = 0;
            // 
            // lnkAyudaPrefijo
            // 
            this.lnkAyudaPrefijo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lnkAyudaPrefijo.AutoSize = true;
            this.lnkAyudaPrefijo.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.lnkAyudaPrefijo.Location = new System.Drawing.Point(296, 6);
            this.lnkAyudaPrefijo.Name = "lnkAyudaPrefijo";
            this.lnkAyudaPrefijo.Size = new System.Drawing.Size(35, 20);
            this.lnkAyudaPrefijo.TabIndex = 1;
            this.lnkAyudaPrefijo.TabStop = false;
            this.lnkAyudaPrefijo.Tag = "31";
            this.lnkAyudaPrefijo.Text = "¿? ▼";
            this.lnkAyudaPrefijo.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkAyuda_LinkClicked);
            // 
            // lblDesdeNumero
            // 
            this.lblDesdeNumero.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDesdeNumero.Font = new System.Drawing.Font("Segoe UI", 9.5F);
            this.lblDesdeNumero.Location = new System.Drawing.Point(23, 136);
            this.lblDesdeNumero.Name = "lblDesdeNumero";
            this.lblDesdeNumero.Size = new System.Drawing.Size(154, 38);
            this.lblDesdeNumero.TabIndex = 5;
            this.lblDesdeNumero.Text = "Desde el Número (32):";
            this.lblDesdeNumero.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelDesde
            // 
            this.panelDesde.Controls.Add(this.lnkAyudaDesde);
            this.panelDesde.Controls.Add(this.nudDesdeNumero);
            this.panelDesde.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelDesde.Location = new System.Drawing.Point(183, 139);
            this.panelDesde.Name = "panelDesde";
            this.panelDesde.Size = new System.Drawing.Size(334, 32);
            this.panelDesde.TabIndex = 3;
            // 
            // nudDesdeNumero
            // 
            this.nudDesdeNumero.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.nudDesdeNumero.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.nudDesdeNumero.Location = new System.Drawing.Point(0, 1);
            this.nudDesdeNumero.Maximum = new decimal(new int[] { 999999999, 0, 0, 0 });
            this.nudDesdeNumero.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudDesdeNumero.Name = "nudDesdeNumero";
            this.nudDesdeNumero.Size = new System.Drawing.Size(290, 30);
            this.nudDesdeNumero.TabIndex = 0;
            this.nudDesdeNumero.ThousandsSeparator = true;
            this.nudDesdeNumero.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // lnkAyudaDesde
            // 
            this.lnkAyudaDesde.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lnkAyudaDesde.AutoSize = true;
            this.lnkAyudaDesde.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.lnkAyudaDesde.Location = new System.Drawing.Point(296, 6);
            this.lnkAyudaDesde.Name = "lnkAyudaDesde";
            this.lnkAyudaDesde.Size = new System.Drawing.Size(35, 20);
            this.lnkAyudaDesde.TabIndex = 1;
            this.lnkAyudaDesde.TabStop = false;
            this.lnkAyudaDesde.Tag = "32";
            this.lnkAyudaDesde.Text = "¿? ▼";
            this.lnkAyudaDesde.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkAyuda_LinkClicked);
            // 
            // lblHastaNumero
            // 
            this.lblHastaNumero.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblHastaNumero.Font = new System.Drawing.Font("Segoe UI", 9.5F);
            this.lblHastaNumero.Location = new System.Drawing.Point(23, 174);
            this.lblHastaNumero.Name = "lblHastaNumero";
            this.lblHastaNumero.Size = new System.Drawing.Size(154, 38);
            this.lblHastaNumero.TabIndex = 7;
            this.lblHastaNumero.Text = "Hasta el Número (33):";
            this.lblHastaNumero.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelHasta
            // 
            this.panelHasta.Controls.Add(this.lnkAyudaHasta);
            this.panelHasta.Controls.Add(this.nudHastaNumero);
            this.panelHasta.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelHasta.Location = new System.Drawing.Point(183, 177);
            this.panelHasta.Name = "panelHasta";
            this.panelHasta.Size = new System.Drawing.Size(334, 32);
            this.panelHasta.TabIndex = 4;
            // 
            // nudHastaNumero
            // 
            this.nudHastaNumero.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.nudHastaNumero.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.nudHastaNumero.Location = new System.Drawing.Point(0, 1);
            this.nudHastaNumero.Maximum = new decimal(new int[] { 999999999, 0, 0, 0 });
            this.nudHastaNumero.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudHastaNumero.Name = "nudHastaNumero";
            this.nudHastaNumero.Size = new System.Drawing.Size(290, 30);
            this.nudHastaNumero.TabIndex = 0;
            this.nudHastaNumero.ThousandsSeparator = true;
            this.nudHastaNumero.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // lnkAyudaHasta
            // 
            this.lnkAyudaHasta.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lnkAyudaHasta.AutoSize = true;
            this.lnkAyudaHasta.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.lnkAyudaHasta.Location = new System.Drawing.Point(296, 6);
            this.lnkAyudaHasta.Name = "lnkAyudaHasta";
            this.lnkAyudaHasta.Size = new System.Drawing.Size(35, 20);
            this.lnkAyudaHasta.TabIndex = 1;
            this.lnkAyudaHasta.TabStop = false;
            this.lnkAyudaHasta.Tag = "33";
            this.lnkAyudaHasta.Text = "¿? ▼";
            this.lnkAyudaHasta.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkAyuda_LinkClicked);
            // 
            // lblNumeroActual
            // 
            this.lblNumeroActual.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblNumeroActual.Font = new System.Drawing.Font("Segoe UI", 9.5F);
            this.lblNumeroActual.Location = new System.Drawing.Point(23, 212);
            this.lblNumeroActual.Name = "lblNumeroActual";
            this.lblNumeroActual.Size = new System.Drawing.Size(154, 38);
            this.lblNumeroActual.TabIndex = 18;
            this.lblNumeroActual.Text = "Próximo Número:";
            this.lblNumeroActual.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelNumeroActual
            // 
            this.panelNumeroActual.Controls.Add(this.nudNumeroActual);
            this.panelNumeroActual.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelNumeroActual.Location = new System.Drawing.Point(183, 215);
            this.panelNumeroActual.Name = "panelNumeroActual";
            this.panelNumeroActual.Size = new System.Drawing.Size(334, 32);
            this.panelNumeroActual.TabIndex = 6;
            // 
            // nudNumeroActual
            // 
            this.nudNumeroActual.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.nudNumeroActual.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.nudNumeroActual.Location = new System.Drawing.Point(0, 1);
            this.nudNumeroActual.Maximum = new decimal(new int[] { 999999999, 0, 0, 0 });
            this.nudNumeroActual.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudNumeroActual.Name = "nudNumeroActual";
            this.nudNumeroActual.Size = new System.Drawing.Size(334, 30);
            this.nudNumeroActual.TabIndex = 0;
            this.nudNumeroActual.ThousandsSeparator = true;
            this.nudNumeroActual.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudNumeroActual.Enabled = false;
            // 
            // lblVigenciaMeses
            // 
            this.lblVigenciaMeses.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblVigenciaMeses.Font = new System.Drawing.Font("Segoe UI", 9.5F);
            this.lblVigenciaMeses.Location = new System.Drawing.Point(23, 250);
            this.lblVigenciaMeses.Name = "lblVigenciaMeses";
            this.lblVigenciaMeses.Size = new System.Drawing.Size(154, 38);
            this.lblVigenciaMeses.TabIndex = 9;
            this.lblVigenciaMeses.Text = "Vigencia Meses (38):";
            this.lblVigenciaMeses.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelVigencia
            // 
            this.panelVigencia.Controls.Add(this.lnkAyudaVigencia);
            this.panelVigencia.Controls.Add(this.cboVigenciaMeses);
            this.panelVigencia.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelVigencia.Location = new System.Drawing.Point(183, 253);
            this.panelVigencia.Name = "panelVigencia";
            this.panelVigencia.Size = new System.Drawing.Size(334, 32);
            this.panelVigencia.TabIndex = 7;
            // 
            // cboVigenciaMeses
            // 
            this.cboVigenciaMeses.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.cboVigenciaMeses.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboVigenciaMeses.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.cboVigenciaMeses.FormattingEnabled = true;
            this.cboVigenciaMeses.Items.AddRange(new object[] { "6", "12", "18", "24" });
            this.cboVigenciaMeses.Location = new System.Drawing.Point(0, 1);
            this.cboVigenciaMeses.Name = "cboVigenciaMeses";
            this.cboVigenciaMeses.Size = new System.Drawing.Size(290, 31);
            this.cboVigenciaMeses.TabIndex = 0;
            // 
            // lnkAyudaVigencia
            // 
            this.lnkAyudaVigencia.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lnkAyudaVigencia.AutoSize = true;
            this.lnkAyudaVigencia.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.lnkAyudaVigencia.Location = new System.Drawing.Point(296, 6);
            this.lnkAyudaVigencia.Name = "lnkAyudaVigencia";
            this.lnkAyudaVigencia.Size = new System.Drawing.Size(35, 20);
            this.lnkAyudaVigencia.TabIndex = 1;
            this.lnkAyudaVigencia.TabStop = false;
            this.lnkAyudaVigencia.Tag = "38";
            this.lnkAyudaVigencia.Text = "¿? ▼";
            this.lnkAyudaVigencia.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkAyuda_LinkClicked);
            // 
            // lblFechaExpedicion
            // 
            this.lblFechaExpedicion.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblFechaExpedicion.Font = new System.Drawing.Font("Segoe UI", 9.5F);
            this.lblFechaExpedicion.Location = new System.Drawing.Point(23, 288);
            this.lblFechaExpedicion.Name = "lblFechaExpedicion";
            this.lblFechaExpedicion.Size = new System.Drawing.Size(154, 38);
            this.lblFechaExpedicion.TabIndex = 11;
            this.lblFechaExpedicion.Text = "Fecha Expedición (997):";
            this.lblFechaExpedicion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelFecha
            // 
            this.panelFecha.Controls.Add(this.lnkAyudaFecha);
            this.panelFecha.Controls.Add(this.dtpFechaExpedicion);
            this.panelFecha.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelFecha.Location = new System.Drawing.Point(183, 291);
            this.panelFecha.Name = "panelFecha";
            this.panelFecha.Size = new System.Drawing.Size(334, 32);
            this.panelFecha.TabIndex = 8;
            // 
            // dtpFechaExpedicion
            // 
            this.dtpFechaExpedicion.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.dtpFechaExpedicion.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.dtpFechaExpedicion.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpFechaExpedicion.Location = new System.Drawing.Point(0, 1);
            this.dtpFechaExpedicion.Name = "dtpFechaExpedicion";
            this.dtpFechaExpedicion.Size = new System.Drawing.Size(290, 30);
            this.dtpFechaExpedicion.TabIndex = 0;
            // 
            // lnkAyudaFecha
            // 
            this.lnkAyudaFecha.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lnkAyudaFecha.AutoSize = true;
            this.lnkAyudaFecha.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.lnkAyudaFecha.Location = new System.Drawing.Point(296, 6);
            this.lnkAyudaFecha.Name = "lnkAyudaFecha";
            this.lnkAyudaFecha.Size = new System.Drawing.Size(35, 20);
            this.lnkAyudaFecha.TabIndex = 1;
            this.lnkAyudaFecha.TabStop = false;
            this.lnkAyudaFecha.Tag = "997";
            this.lnkAyudaFecha.Text = "¿? ▼";
            this.lnkAyudaFecha.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkAyuda_LinkClicked);
            // 
            // lblTipoSolicitud
            // 
            this.lblTipoSolicitud.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTipoSolicitud.Font = new System.Drawing.Font("Segoe UI", 9.5F);
            this.lblTipoSolicitud.Location = new System.Drawing.Point(23, 326);
            this.lblTipoSolicitud.Name = "lblTipoSolicitud";
            this.lblTipoSolicitud.Size = new System.Drawing.Size(154, 38);
            this.lblTipoSolicitud.TabIndex = 13;
            this.lblTipoSolicitud.Text = "Tipo Numeración (34):";
            this.lblTipoSolicitud.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelTipo
            // 
            this.panelTipo.Controls.Add(this.lnkAyudaTipo);
            this.panelTipo.Controls.Add(this.cboTipoSolicitud);
            this.panelTipo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelTipo.Location = new System.Drawing.Point(183, 329);
            this.panelTipo.Name = "panelTipo";
            this.panelTipo.Size = new System.Drawing.Size(334, 32);
            this.panelTipo.TabIndex = 5;
            // 
            // cboTipoSolicitud
            // 
            this.cboTipoSolicitud.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.cboTipoSolicitud.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboTipoSolicitud.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.cboTipoSolicitud.FormattingEnabled = true;
            this.cboTipoSolicitud.Items.AddRange(new object[] { "Autorización", "Habilitación" });
            this.cboTipoSolicitud.Location = new System.Drawing.Point(0, 1);
            this.cboTipoSolicitud.Name = "cboTipoSolicitud";
            this.cboTipoSolicitud.Size = new System.Drawing.Size(290, 31);
            this.cboTipoSolicitud.TabIndex = 0;
            // 
            // lnkAyudaTipo
            // 
            this.lnkAyudaTipo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lnkAyudaTipo.AutoSize = true;
            this.lnkAyudaTipo.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.lnkAyudaTipo.Location = new System.Drawing.Point(296, 6);
            this.lnkAyudaTipo.Name = "lnkAyudaTipo";
            this.lnkAyudaTipo.Size = new System.Drawing.Size(35, 20);
            this.lnkAyudaTipo.TabIndex = 1;
            this.lnkAyudaTipo.TabStop = false;
            this.lnkAyudaTipo.Tag = "34";
            this.lnkAyudaTipo.Text = "¿? ▼";
            this.lnkAyudaTipo.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkAyuda_LinkClicked);
            // 
            // lblVistaPrevia
            // 
            this.lblVistaPrevia.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblVistaPrevia.Font = new System.Drawing.Font("Segoe UI", 9.5F);
            this.lblVistaPrevia.Location = new System.Drawing.Point(23, 364);
            this.lblVistaPrevia.Name = "lblVistaPrevia";
            this.lblVistaPrevia.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.lblVistaPrevia.Size = new System.Drawing.Size(154, 25);
            this.lblVistaPrevia.TabIndex = 15;
            this.lblVistaPrevia.Text = "Texto en factura:";
            // 
            // txtVistaPrevia
            // 
            this.txtVistaPrevia.BackColor = System.Drawing.Color.FromArgb(240, 248, 255);
            this.txtVistaPrevia.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtVistaPrevia.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtVistaPrevia.Location = new System.Drawing.Point(183, 367);
            this.txtVistaPrevia.Multiline = true;
            this.txtVistaPrevia.Name = "txtVistaPrevia";
            this.txtVistaPrevia.ReadOnly = true;
            this.txtVistaPrevia.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtVistaPrevia.Size = new System.Drawing.Size(334, 71);
            this.txtVistaPrevia.TabIndex = 16;
            this.txtVistaPrevia.TabStop = false;
            // 
            // panelBotones
            // 
            this.tlpMain.SetColumnSpan(this.panelBotones, 2);
            this.panelBotones.Controls.Add(this.btnCancelar);
            this.panelBotones.Controls.Add(this.btnGuardar);
            this.panelBotones.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelBotones.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.panelBotones.Location = new System.Drawing.Point(23, 491);
            this.panelBotones.Name = "panelBotones";
            this.panelBotones.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.panelBotones.Size = new System.Drawing.Size(494, 44);
            this.panelBotones.TabIndex = 9;
            // 
            // btnCancelar
            // 
            this.btnCancelar.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancelar.Font = new System.Drawing.Font("Segoe UI", 9.5F);
            this.btnCancelar.Location = new System.Drawing.Point(381, 8);
            this.btnCancelar.Name = "btnCancelar";
            this.btnCancelar.Size = new System.Drawing.Size(110, 32);
            this.btnCancelar.TabIndex = 9;
            this.btnCancelar.Text = "Cancelar (Esc)";
            this.btnCancelar.UseVisualStyleBackColor = true;
            // 
            // btnGuardar
            // 
            this.btnGuardar.BackColor = System.Drawing.Color.FromArgb(0, 120, 215);
            this.btnGuardar.FlatAppearance.BorderSize = 0;
            this.btnGuardar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnGuardar.Font = new System.Drawing.Font("Segoe UI", 9.5F, System.Drawing.FontStyle.Bold);
            this.btnGuardar.ForeColor = System.Drawing.Color.White;
            this.btnGuardar.Location = new System.Drawing.Point(265, 8);
            this.btnGuardar.Name = "btnGuardar";
            this.btnGuardar.Size = new System.Drawing.Size(110, 32);
            this.btnGuardar.TabIndex = 8;
            this.btnGuardar.Text = "Guardar (F12)";
            this.btnGuardar.UseVisualStyleBackColor = false;
            this.btnGuardar.Click += new System.EventHandler(this.btnGuardar_Click);
            // 
            // FrmAgregarNumeracionPOS
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.btnCancelar;
            this.ClientSize = new System.Drawing.Size(540, 560);
            this.Controls.Add(this.tlpMain);
            this.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = FacturacionWindows.Properties.Resources.favicon;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmAgregarNumeracionPOS";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Bradavel - Agregar Numeración POS";
            this.Load += new System.EventHandler(this.FrmAgregarNumeracionPOS_Load);
            this.tlpMain.ResumeLayout(false);
            this.tlpMain.PerformLayout();
            this.panelResolucion.ResumeLayout(false);
            this.panelResolucion.PerformLayout();
            this.panelPrefijo.ResumeLayout(false);
            this.panelPrefijo.PerformLayout();
            this.panelDesde.ResumeLayout(false);
            this.panelDesde.PerformLayout();
            this.panelHasta.ResumeLayout(false);
            this.panelHasta.PerformLayout();
            this.panelNumeroActual.ResumeLayout(false);
            this.panelNumeroActual.PerformLayout();
            this.panelVigencia.ResumeLayout(false);
            this.panelVigencia.PerformLayout();
            this.panelFecha.ResumeLayout(false);
            this.panelFecha.PerformLayout();
            this.panelTipo.ResumeLayout(false);
            this.panelTipo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudDesdeNumero)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudHastaNumero)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudNumeroActual)).EndInit();
            this.panelBotones.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
