/*
 * A dialog that creates or edits a billing device record and can test a serial scale before the
 * record is saved. The caller sets the record id with CargarDispositivo before showing the form.
 * Load then fills the combo boxes and either reads the stored record or applies defaults for a new
 * one. Events from BalanzaTestService are moved to the UI thread with BeginInvoke and shown in the
 * terminal box and the weight label. Saving stops any running test, builds a
 * DispositivoFacturacion from the controls and hands it to DispositivoFacturacionService; the
 * dialog closes with OK only when that call reports success.
 */
using FacturacionWindows.Formularios;
using FacturacionWindows.Models;
using FacturacionWindows.Services;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FacturacionWindows
{
    public class FrmEditarDispositivo : FormBase
    {
        private readonly DispositivoFacturacionService _service;
        /// <summary>
        /// Not readonly because disposal releases the service and sets this field to null.
        /// </summary>
        private BalanzaTestService _balanzaTest;
        /// <summary>
        /// Zero means a new device. Load treats only values above zero as an existing record to
        /// read.
        /// </summary>
        private int _idDispositivo = 0;

        #region Controles

        private GroupBox grpDatos;
        private TextBox txtUbicacion;
        private Label lblUbicacion;
        private TextBox txtEstablecimiento;
        private Label lblEstablecimiento;
        private TextBox txtSerial;
        private Label lblSerial;
        private TextBox txtNombreLogico;
        private Label lblNombreLogico;

        private GroupBox grpBalanza;
        private Label lblPesoDetectado;
        private Button btnDetener;
        private TextBox txtDatosRecibidos;
        private Button btnProbar;
        private ComboBox cboProtocolo;
        private Label lblProtocolo;
        private ComboBox cboBaudRate;
        private Label lblBaudRate;
        private ComboBox cboPuerto;
        private Label lblPuerto;
        private CheckBox chkBalanzaActiva;

        private Button btnCancelar;
        private Button btnGuardar;
        private ToolTip toolTip1;

        #endregion

        /// <summary>
        /// The four service events subscribed here are unsubscribed in the Disposed handler.
        /// Handlers attached in InitializeComponent are in place before the theme helpers run.
        /// </summary>
        public FrmEditarDispositivo()
        {
            InitializeComponent();
            _service = new DispositivoFacturacionService();
            _balanzaTest = new BalanzaTestService();
            MostrarMenu = false;
            MostrarBotonCerrar = true;
            ItemMenuActivo = MenuItemActivo.Ninguno;

            BradavelTheme.StylePrimaryLegal(btnGuardar);
            BradavelTheme.StyleSecondaryLegal(btnCancelar);
            BradavelTheme.StyleSecondaryLegal(btnProbar);

            BradavelTheme.WireLegalFocusTint(txtNombreLogico);
            BradavelTheme.WireLegalFocusTint(txtEstablecimiento);
            BradavelTheme.WireLegalFocusTint(txtUbicacion);
            BradavelTheme.WireLegalFocusTint(cboPuerto);
            BradavelTheme.WireLegalFocusTint(cboBaudRate);
            BradavelTheme.WireLegalFocusTint(cboProtocolo);

            _balanzaTest.DatosRecibidos += BalanzaTest_DatosRecibidos;
            _balanzaTest.PesoParseado += BalanzaTest_PesoParseado;
            _balanzaTest.ErrorOcurrido += BalanzaTest_ErrorOcurrido;
            _balanzaTest.PruebaFinalizada += BalanzaTest_PruebaFinalizada;

            Disposed += FrmEditarDispositivo_Disposed;
        }

        /// <summary>
        /// Only stores the id. It must be called before the form is shown, because Load is the only
        /// place that reads it.
        /// </summary>
        public void CargarDispositivo(int id)
        {
            _idDispositivo = id;
        }

        #region Eventos del Formulario

        /// <summary>
        /// CargarCombos must run before CargarDatosDispositivo, because the latter selects saved
        /// values by looking them up in the items that CargarCombos and the designer add. Any
        /// exception is shown to the user and the form stays open.
        /// </summary>
        private void FrmEditarDispositivo_Load(object sender, EventArgs e)
        {
            try
            {
                Text = Utilidadess.AgregaVersionTextoBarraTitulo(this.Text);
                ConfigurarTooltips();
                CargarCombos();

                if (_idDispositivo > 0)
                {
                    this.Text = Utilidadess.AgregaVersionTextoBarraTitulo("Modificar Dispositivo");
                    CargarDatosDispositivo();
                }
                else
                {
                    // Valores nuevos por defecto
                    txtSerial.Text = System.Environment.MachineName;
                    // The string must match one of the designer's baud items exactly, or nothing
                    // is selected.
                    cboBaudRate.SelectedItem = "9600";
                    // CargarCombos left the protocol combo with no selection; a new device starts
                    // on the first protocol item. HabilitarSeccionBalanza(false) then matches the
                    // unchecked checkbox.
                    cboProtocolo.SelectedIndex = 0;
                    HabilitarSeccionBalanza(false);
                }

                txtNombreLogico.Focus();
            }
            catch (Exception ex)
            {
                FrmMensaje.Mostrar(this, MensajeConfig.Crear()
                    .ConTitulo("Error al cargar")
                    .ConMensaje("No se pudo cargar el formulario.")
                    .ConDetalle(ex.ToString())
                    .ComoError().MostrandoDetalleTecnico());
            }
        }

        /// <summary>
        /// The null check skips the cleanup when the service has already been released and the
        /// field cleared. Unsubscribing before Dispose keeps late events from calling handlers on
        /// this form.
        /// </summary>
        private void FrmEditarDispositivo_Disposed(object sender, EventArgs e)
        {
            if (_balanzaTest != null)
            {
                _balanzaTest.DatosRecibidos -= BalanzaTest_DatosRecibidos;
                _balanzaTest.PesoParseado -= BalanzaTest_PesoParseado;
                _balanzaTest.ErrorOcurrido -= BalanzaTest_ErrorOcurrido;
                _balanzaTest.PruebaFinalizada -= BalanzaTest_PruebaFinalizada;
                _balanzaTest.Dispose();
                _balanzaTest = null;
            }
        }

        /// <summary>
        /// This only sees keys first because KeyPreview is set in InitializeComponent. F9 and F12
        /// check Enabled, so a shortcut cannot start a test or a save that its disabled button
        /// would block. SuppressKeyPress stops the key from reaching the focused control.
        /// </summary>
        private void FrmEditarDispositivo_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                switch (e.KeyCode)
                {
                    case Keys.F9:
                        e.SuppressKeyPress = true;
                        if (btnProbar.Enabled) btnProbar_Click(btnProbar, EventArgs.Empty);
                        break;
                    case Keys.F12:
                        e.SuppressKeyPress = true;
                        if (btnGuardar.Enabled) btnGuardar_Click(btnGuardar, EventArgs.Empty);
                        break;
                    case Keys.Escape:
                        e.SuppressKeyPress = true;
                        btnCancelar_Click(btnCancelar, EventArgs.Empty);
                        break;
                }
            }
            catch (Exception ex)
            {
                FrmMensaje.Mostrar(this, MensajeConfig.Crear()
                    .ConTitulo("Error").ConMensaje("Error al procesar tecla.")
                    .ConDetalle(ex.ToString()).ComoError().MostrandoDetalleTecnico());
            }
        }

        #endregion

        #region Eventos de Botones

        /// <summary>
        /// Only the logical name is validated. The button is disabled while saving so a second
        /// click or F12 cannot save twice, and the finally block turns it back on for every path.
        /// </summary>
        private void btnGuardar_Click(object sender, EventArgs e)
        {
            using var _trace = FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, nameof(btnGuardar));
            try
            {
                if (string.IsNullOrWhiteSpace(txtNombreLogico.Text))
                {
                    FrmMensaje.Advertencia(this, "El nombre lógico es requerido.", "Validación");
                    txtNombreLogico.Focus();
                    return;
                }

                Cursor = Cursors.WaitCursor;
                btnGuardar.Enabled = false;

                // Detener prueba si está en curso antes de guardar
                if (_balanzaTest.PruebaEnCurso)
                {
                    _balanzaTest.DetenerPrueba();
                }

                // When the checkbox is unchecked, the port and protocol are null and the baud rate
                // is 9600. For example, checked with COM3, 19200 and a chosen protocol stores
                // "COM3", that enum name and 19200; unchecked stores null, null and 9600. The
                // protocol is stored as the enum's ToString text.
                var dispositivo = new DispositivoFacturacion
                {
                    Id = _idDispositivo,
                    NombreLogico = txtNombreLogico.Text.Trim(),
                    Serial = txtSerial.Text.Trim(),
                    EstablecimientoComercial = txtEstablecimiento.Text.Trim(),
                    UbicacionEnEstablecimientoComercial = txtUbicacion.Text.Trim(),
                    BalanzaActiva = chkBalanzaActiva.Checked,
                    PuertoComBalanza = chkBalanzaActiva.Checked && cboPuerto.SelectedItem != null
                        ? cboPuerto.SelectedItem.ToString() : null,
                    TipoLecturaBalanza = chkBalanzaActiva.Checked
                        ? (cboProtocolo.SelectedValue is ProtocoloBalanza pb ? pb.ToString() : null) : null,
                    BaudRateBalanza = chkBalanzaActiva.Checked && cboBaudRate.SelectedItem != null
                        ? int.Parse(cboBaudRate.SelectedItem.ToString()) : 9600
                };

                // On failure the service message is shown and the form stays open so the user can
                // correct the data.
                var resultado = _service.Guardar(dispositivo);

                if (resultado.Exito)
                {
                    FrmMensaje.Exito(this, resultado.Mensaje, "Éxito - Bradavel");
                    // Setting DialogResult to OK is how the caller can tell that a record was
                    // saved.
                    DialogResult = DialogResult.OK;
                    Close();
                }
                else
                {
                    FrmMensaje.Advertencia(this, resultado.Mensaje, "No se pudo guardar");
                }
            }
            catch (Exception ex)
            {
                FrmMensaje.Mostrar(this, MensajeConfig.Crear()
                    .ConTitulo("Error al guardar")
                    .ConMensaje("No se pudo guardar el dispositivo.")
                    .ConDetalle(ex.ToString()).ComoError().MostrandoDetalleTecnico());
            }
            finally
            {
                Cursor = Cursors.Default;
                btnGuardar.Enabled = true;
            }
        }

        /// <summary>
        /// Stops a running test before closing, the same way saving does. No data is written.
        /// </summary>
        private void btnCancelar_Click(object sender, EventArgs e)
        {
            using var _trace = FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, nameof(btnCancelar));
            // Detener prueba si está en curso
            if (_balanzaTest.PruebaEnCurso)
            {
                _balanzaTest.DetenerPrueba();
            }
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// The port and baud rate must both be selected. The protocol has a fallback in
        /// ObtenerProtocoloSeleccionado, so it does not need a selection. int.Parse works here
        /// because every designer baud item is a numeric string.
        /// </summary>
        private void btnProbar_Click(object sender, EventArgs e)
        {
            using var _trace = FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, nameof(btnProbar));
            try
            {
                if (cboPuerto.SelectedItem == null)
                {
                    FrmMensaje.Advertencia(this, "Seleccione un puerto COM.", "Prueba de Balanza");
                    cboPuerto.Focus();
                    return;
                }

                if (cboBaudRate.SelectedItem == null)
                {
                    FrmMensaje.Advertencia(this, "Seleccione un Baud Rate.", "Prueba de Balanza");
                    cboBaudRate.Focus();
                    return;
                }

                var puerto = cboPuerto.SelectedItem.ToString();
                var baudRate = int.Parse(cboBaudRate.SelectedItem.ToString());
                var protocolo = ObtenerProtocoloSeleccionado();

                // Limpiar UI
                txtDatosRecibidos.Clear();
                txtDatosRecibidos.Text = $"Conectando a {puerto} ({baudRate} baud)...\r\n";
                lblPesoDetectado.Text = "";
                // The buttons are switched before IniciarPrueba so a second test cannot start
                // while the first is connecting. The failure branch and the catch block switch
                // them back.
                btnProbar.Enabled = false;
                btnDetener.Enabled = true;

                // Iniciar prueba
                bool iniciado = _balanzaTest.IniciarPrueba(puerto, baudRate, protocolo);

                if (iniciado)
                {
                    // TimeoutSegundos is read from the service. The test then ends on its own,
                    // which raises PruebaFinalizada.
                    txtDatosRecibidos.AppendText($"Conectado. Esperando datos ({_balanzaTest.TimeoutSegundos}s)...\r\n");
                }
                else
                {
                    txtDatosRecibidos.AppendText($"No se pudo conectar.\r\n");
                    btnProbar.Enabled = true;
                    btnDetener.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                FrmMensaje.Mostrar(this, MensajeConfig.Crear()
                    .ConTitulo("Error de Conexión")
                    .ConMensaje("Error al probar la conexión con la balanza.")
                    .ConDetalle(ex.ToString()).ComoError().MostrandoDetalleTecnico());
                btnProbar.Enabled = true;
                btnDetener.Enabled = false;
            }
        }

        /// <summary>
        /// This is the manual stop. The timeout stop is handled in BalanzaTest_PruebaFinalizada.
        /// </summary>
        private void btnDetener_Click(object sender, EventArgs e)
        {
            using var _trace = FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, nameof(btnDetener));
            _balanzaTest.DetenerPrueba();
            txtDatosRecibidos.AppendText("\r\nPrueba detenida manualmente.\r\n");
            btnProbar.Enabled = true;
            btnDetener.Enabled = false;
        }

        #endregion

        #region Eventos de BalanzaTestService

        /// <summary>
        /// All four service handlers follow the same pattern. They return early if the form is
        /// disposed or has no handle, because BeginInvoke needs a handle. When called off the UI
        /// thread they queue themselves onto it without blocking the caller. Exceptions are dropped
        /// so a race with the form closing does not reach the service.
        /// </summary>
        private void BalanzaTest_DatosRecibidos(string datos)
        {
            if (IsDisposed || !IsHandleCreated) return;
            try
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new Action<string>(BalanzaTest_DatosRecibidos), datos);
                    return;
                }

                // Mostrar datos raw en el TextBox
                var display = datos.Replace("\r", "[CR]").Replace("\n", "[LF]\r\n");
                txtDatosRecibidos.AppendText(display);
            }
            catch (Exception) { }
        }

        private void BalanzaTest_PesoParseado(decimal peso)
        {
            if (IsDisposed || !IsHandleCreated) return;
            try
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new Action<decimal>(BalanzaTest_PesoParseado), peso);
                    return;
                }

                // F3 always shows three decimals, so 12.5 is displayed as "12.500 kg", using the
                // current culture's decimal separator.
                lblPesoDetectado.Text = $"Último peso detectado: {peso:F3} kg";
            }
            catch (Exception) { }
        }

        private void BalanzaTest_ErrorOcurrido(string error)
        {
            if (IsDisposed || !IsHandleCreated) return;
            try
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new Action<string>(BalanzaTest_ErrorOcurrido), error);
                    return;
                }

                // Errors are appended to the log rather than shown in a dialog, so the test output
                // stays in one place.
                txtDatosRecibidos.AppendText($"\r\n[ERROR] {error}\r\n");
            }
            catch (Exception) { }
        }

        private void BalanzaTest_PruebaFinalizada()
        {
            if (IsDisposed || !IsHandleCreated) return;
            try
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new Action(BalanzaTest_PruebaFinalizada));
                    return;
                }

                // This is the only handler that turns the Probar button back on after a test ends
                // by itself.
                txtDatosRecibidos.AppendText("\r\nPrueba finalizada (timeout).\r\n");
                btnProbar.Enabled = true;
                btnDetener.Enabled = false;
            }
            catch (Exception) { }
        }

        #endregion

        #region Balanza

        /// <summary>
        /// Toggling the checkbox only enables or disables the scale controls; their selections are
        /// kept. btnGuardar_Click ignores those selections while the box is unchecked.
        /// </summary>
        private void chkBalanzaActiva_CheckedChanged(object sender, EventArgs e)
        {
            HabilitarSeccionBalanza(chkBalanzaActiva.Checked);
        }

        #endregion

        #region Métodos Privados

        /// <summary>
        /// When no COM port is found, a placeholder text item is added, so the combo is never
        /// empty.
        /// </summary>
        private void CargarCombos()
        {
            // Puertos COM disponibles
            cboPuerto.Items.Clear();
            var puertos = BalanzaTestService.ObtenerPuertosDisponibles();
            if (puertos.Length > 0)
                cboPuerto.Items.AddRange(puertos);
            else
                cboPuerto.Items.Add("(Sin puertos)");

            // Protocolos
            cboProtocolo.DataSource = ProtocoloBalanzaHelper.ObtenerItemsParaCombo();
            cboProtocolo.DisplayMember = "Etiqueta";
            cboProtocolo.ValueMember = "Valor";
            cboProtocolo.SelectedIndex = -1;
        }

        /// <summary>
        /// If the id has no record, a warning is shown and the form is closed. Otherwise each
        /// control is filled from the record.
        /// </summary>
        private void CargarDatosDispositivo()
        {
            var dispositivo = _service.ObtenerPorId(_idDispositivo);

            if (dispositivo == null)
            {
                FrmMensaje.Advertencia(this, "No se encontró el dispositivo.", "Error");
                Close();
                return;
            }

            txtNombreLogico.Text = dispositivo.NombreLogico;
            txtSerial.Text = dispositivo.Serial;
            txtEstablecimiento.Text = dispositivo.EstablecimientoComercial;
            txtUbicacion.Text = dispositivo.UbicacionEnEstablecimientoComercial;

            // Setting Checked raises CheckedChanged only when the value changes. The explicit
            // HabilitarSeccionBalanza call at the end also covers a record whose value equals the
            // default unchecked state.
            chkBalanzaActiva.Checked = dispositivo.BalanzaActiva;

            // Puerto
            if (!string.IsNullOrWhiteSpace(dispositivo.PuertoComBalanza))
            {
                // The match is exact. A saved port that is not currently present is appended with
                // a suffix and selected, so the stored value stays visible. For example, a missing
                // "COM7" shows as "COM7 (no disponible)".
                var idx = cboPuerto.Items.IndexOf(dispositivo.PuertoComBalanza);
                if (idx >= 0)
                    cboPuerto.SelectedIndex = idx;
                else
                {
                    // El puerto guardado no está disponible actualmente
                    cboPuerto.Items.Add(dispositivo.PuertoComBalanza + " (no disponible)");
                    cboPuerto.SelectedIndex = cboPuerto.Items.Count - 1;
                }
            }

            // Baud Rate
            if (dispositivo.BaudRateBalanza.HasValue)
            {
                // A stored rate that is not in the designer list, such as 14400, gives index -1
                // and leaves the combo with no selection. Only a null rate falls back to 9600.
                var idx = cboBaudRate.Items.IndexOf(dispositivo.BaudRateBalanza.Value.ToString());
                if (idx >= 0)
                    cboBaudRate.SelectedIndex = idx;
            }
            else
            {
                cboBaudRate.SelectedItem = "9600";
            }

            // Protocolo
            var protocoloParseado = ProtocoloBalanzaHelper.ParsearDesdeBD(dispositivo.TipoLecturaBalanza);
            if (protocoloParseado.HasValue)
                cboProtocolo.SelectedValue = protocoloParseado.Value;
            else
                cboProtocolo.SelectedIndex = -1;

            HabilitarSeccionBalanza(dispositivo.BalanzaActiva);
        }

        /// <summary>
        /// The checkbox itself stays enabled. Detener is always turned off here; only
        /// btnProbar_Click enables it while a test is running.
        /// </summary>
        private void HabilitarSeccionBalanza(bool habilitado)
        {
            cboPuerto.Enabled = habilitado;
            cboBaudRate.Enabled = habilitado;
            cboProtocolo.Enabled = habilitado;
            btnProbar.Enabled = habilitado;
            btnDetener.Enabled = false;
        }

        /// <summary>
        /// With no protocol selected, a test still runs using DIAGNOSTICO. Saving, by contrast,
        /// stores null in that case.
        /// </summary>
        private ProtocoloBalanza ObtenerProtocoloSeleccionado()
        {
            if (cboProtocolo.SelectedValue is ProtocoloBalanza pb)
                return pb;
            return ProtocoloBalanza.DIAGNOSTICO;
        }

        private void ConfigurarTooltips()
        {
            toolTip1.SetToolTip(txtSerial, "Nombre del equipo (detectado automáticamente)");
            toolTip1.SetToolTip(chkBalanzaActiva, "Activar lectura de balanza para este dispositivo");
            toolTip1.SetToolTip(btnProbar, "Probar conexión con la balanza (F9)");
            toolTip1.SetToolTip(btnDetener, "Detener la prueba de conexión");
            toolTip1.SetToolTip(btnGuardar, "Guardar dispositivo (F12)");
            toolTip1.SetToolTip(txtDatosRecibidos, "Datos recibidos de la balanza en tiempo real");
        }

        #endregion

        /// <summary>
        /// Releases the test service and the designer container, which owns toolTip1, before the
        /// base class finishes disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_balanzaTest != null)
                {
                    _balanzaTest.Dispose();
                    _balanzaTest = null;
                }
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Diseñador

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The baud list added here is the only source of valid rates; the rest of the form selects
        /// from it by string. The text boxes have MaxLength 100 for name and serial and 200 for
        /// establishment and location. txtSerial is read-only and is filled from the machine name
        /// for new devices.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.grpDatos = new System.Windows.Forms.GroupBox();
            this.txtUbicacion = new System.Windows.Forms.TextBox();
            this.lblUbicacion = new System.Windows.Forms.Label();
            this.txtEstablecimiento = new System.Windows.Forms.TextBox();
            this.lblEstablecimiento = new System.Windows.Forms.Label();
            this.txtSerial = new System.Windows.Forms.TextBox();
            this.lblSerial = new System.Windows.Forms.Label();
            this.txtNombreLogico = new System.Windows.Forms.TextBox();
            this.lblNombreLogico = new System.Windows.Forms.Label();

            this.grpBalanza = new System.Windows.Forms.GroupBox();
            this.lblPesoDetectado = new System.Windows.Forms.Label();
            this.btnDetener = new System.Windows.Forms.Button();
            this.txtDatosRecibidos = new System.Windows.Forms.TextBox();
            this.btnProbar = new System.Windows.Forms.Button();
            this.cboProtocolo = new System.Windows.Forms.ComboBox();
            this.lblProtocolo = new System.Windows.Forms.Label();
            this.cboBaudRate = new System.Windows.Forms.ComboBox();
            this.lblBaudRate = new System.Windows.Forms.Label();
            this.cboPuerto = new System.Windows.Forms.ComboBox();
            this.lblPuerto = new System.Windows.Forms.Label();
            this.chkBalanzaActiva = new System.Windows.Forms.CheckBox();

            this.btnCancelar = new System.Windows.Forms.Button();
            this.btnGuardar = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);

            this.grpDatos.SuspendLayout();
            this.grpBalanza.SuspendLayout();
            this.SuspendLayout();

            // grpDatos
            this.grpDatos.Location = new System.Drawing.Point(15, 10);
            this.grpDatos.Name = "grpDatos";
            this.grpDatos.Size = new System.Drawing.Size(505, 155);
            this.grpDatos.TabIndex = 0;
            this.grpDatos.TabStop = false;
            this.grpDatos.Text = "Datos del Dispositivo";
            this.grpDatos.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.grpDatos.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            // Fila 1: Nombre Lógico
            this.lblNombreLogico.AutoSize = true;
            this.lblNombreLogico.Location = new System.Drawing.Point(15, 28);
            this.lblNombreLogico.Name = "lblNombreLogico";
            this.lblNombreLogico.Size = new System.Drawing.Size(93, 15);
            this.lblNombreLogico.TabIndex = 0;
            this.lblNombreLogico.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblNombreLogico.Text = "Nombre Lógico:";

            this.txtNombreLogico.Location = new System.Drawing.Point(140, 25);
            this.txtNombreLogico.Name = "txtNombreLogico";
            this.txtNombreLogico.Size = new System.Drawing.Size(350, 23);
            this.txtNombreLogico.TabIndex = 1;
            this.txtNombreLogico.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtNombreLogico.MaxLength = 100;
            this.txtNombreLogico.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            // Fila 2: Serial
            this.lblSerial.AutoSize = true;
            this.lblSerial.Location = new System.Drawing.Point(15, 58);
            this.lblSerial.Name = "lblSerial";
            this.lblSerial.Size = new System.Drawing.Size(94, 15);
            this.lblSerial.TabIndex = 2;
            this.lblSerial.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblSerial.Text = "Nombre Equipo:";

            this.txtSerial.Location = new System.Drawing.Point(140, 55);
            this.txtSerial.Name = "txtSerial";
            this.txtSerial.Size = new System.Drawing.Size(350, 23);
            this.txtSerial.TabIndex = 3;
            this.txtSerial.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtSerial.MaxLength = 100;
            this.txtSerial.ReadOnly = true;
            this.txtSerial.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            // Fila 3: Establecimiento
            this.lblEstablecimiento.AutoSize = true;
            this.lblEstablecimiento.Location = new System.Drawing.Point(15, 88);
            this.lblEstablecimiento.Name = "lblEstablecimiento";
            this.lblEstablecimiento.Size = new System.Drawing.Size(94, 15);
            this.lblEstablecimiento.TabIndex = 4;
            this.lblEstablecimiento.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblEstablecimiento.Text = "Establecimiento:";

            this.txtEstablecimiento.Location = new System.Drawing.Point(140, 85);
            this.txtEstablecimiento.Name = "txtEstablecimiento";
            this.txtEstablecimiento.Size = new System.Drawing.Size(350, 23);
            this.txtEstablecimiento.TabIndex = 5;
            this.txtEstablecimiento.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtEstablecimiento.MaxLength = 200;
            this.txtEstablecimiento.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            // Fila 4: Ubicación
            this.lblUbicacion.AutoSize = true;
            this.lblUbicacion.Location = new System.Drawing.Point(15, 118);
            this.lblUbicacion.Name = "lblUbicacion";
            this.lblUbicacion.Size = new System.Drawing.Size(63, 15);
            this.lblUbicacion.TabIndex = 6;
            this.lblUbicacion.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblUbicacion.Text = "Ubicación:";

            this.txtUbicacion.Location = new System.Drawing.Point(140, 115);
            this.txtUbicacion.Name = "txtUbicacion";
            this.txtUbicacion.Size = new System.Drawing.Size(350, 23);
            this.txtUbicacion.TabIndex = 7;
            this.txtUbicacion.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtUbicacion.MaxLength = 200;
            this.txtUbicacion.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            this.grpDatos.Controls.Add(this.txtUbicacion);
            this.grpDatos.Controls.Add(this.lblUbicacion);
            this.grpDatos.Controls.Add(this.txtEstablecimiento);
            this.grpDatos.Controls.Add(this.lblEstablecimiento);
            this.grpDatos.Controls.Add(this.txtSerial);
            this.grpDatos.Controls.Add(this.lblSerial);
            this.grpDatos.Controls.Add(this.txtNombreLogico);
            this.grpDatos.Controls.Add(this.lblNombreLogico);

            // grpBalanza
            this.grpBalanza.Location = new System.Drawing.Point(15, 175);
            this.grpBalanza.Name = "grpBalanza";
            this.grpBalanza.Size = new System.Drawing.Size(505, 335);
            this.grpBalanza.TabIndex = 1;
            this.grpBalanza.TabStop = false;
            this.grpBalanza.Text = "Configuración de Balanza";
            this.grpBalanza.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.grpBalanza.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            // Checkbox: Balanza activa
            this.chkBalanzaActiva.AutoSize = true;
            this.chkBalanzaActiva.Location = new System.Drawing.Point(15, 28);
            this.chkBalanzaActiva.Name = "chkBalanzaActiva";
            this.chkBalanzaActiva.Size = new System.Drawing.Size(102, 19);
            this.chkBalanzaActiva.TabIndex = 0;
            this.chkBalanzaActiva.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.chkBalanzaActiva.Text = "Balanza Activa";
            this.chkBalanzaActiva.UseVisualStyleBackColor = true;
            this.chkBalanzaActiva.CheckedChanged += new System.EventHandler(this.chkBalanzaActiva_CheckedChanged);

            // Fila: Puerto
            this.lblPuerto.AutoSize = true;
            this.lblPuerto.Location = new System.Drawing.Point(15, 58);
            this.lblPuerto.Name = "lblPuerto";
            this.lblPuerto.Size = new System.Drawing.Size(45, 15);
            this.lblPuerto.TabIndex = 1;
            this.lblPuerto.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblPuerto.Text = "Puerto:";

            this.cboPuerto.FormattingEnabled = true;
            this.cboPuerto.Location = new System.Drawing.Point(75, 55);
            this.cboPuerto.Name = "cboPuerto";
            this.cboPuerto.Size = new System.Drawing.Size(100, 23);
            this.cboPuerto.TabIndex = 2;
            this.cboPuerto.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.cboPuerto.DropDownStyle = ComboBoxStyle.DropDownList;

            // Fila: Baud Rate
            this.lblBaudRate.AutoSize = true;
            this.lblBaudRate.Location = new System.Drawing.Point(195, 58);
            this.lblBaudRate.Name = "lblBaudRate";
            this.lblBaudRate.Size = new System.Drawing.Size(63, 15);
            this.lblBaudRate.TabIndex = 3;
            this.lblBaudRate.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblBaudRate.Text = "Baud Rate:";

            this.cboBaudRate.FormattingEnabled = true;
            this.cboBaudRate.Location = new System.Drawing.Point(265, 55);
            this.cboBaudRate.Name = "cboBaudRate";
            this.cboBaudRate.Size = new System.Drawing.Size(100, 23);
            this.cboBaudRate.TabIndex = 4;
            this.cboBaudRate.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.cboBaudRate.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboBaudRate.Items.AddRange(new object[] {
                "1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200"});

            // Fila: Protocolo
            this.lblProtocolo.AutoSize = true;
            this.lblProtocolo.Location = new System.Drawing.Point(15, 88);
            this.lblProtocolo.Name = "lblProtocolo";
            this.lblProtocolo.Size = new System.Drawing.Size(62, 15);
            this.lblProtocolo.TabIndex = 5;
            this.lblProtocolo.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblProtocolo.Text = "Protocolo:";

            this.cboProtocolo.FormattingEnabled = true;
            this.cboProtocolo.Location = new System.Drawing.Point(75, 85);
            this.cboProtocolo.Name = "cboProtocolo";
            this.cboProtocolo.Size = new System.Drawing.Size(415, 23);
            this.cboProtocolo.TabIndex = 6;
            this.cboProtocolo.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.cboProtocolo.DropDownStyle = ComboBoxStyle.DropDownList;

            // Botón Probar
            this.btnProbar.Location = new System.Drawing.Point(15, 120);
            this.btnProbar.Name = "btnProbar";
            this.btnProbar.Size = new System.Drawing.Size(160, 30);
            this.btnProbar.TabIndex = 7;
            this.btnProbar.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.btnProbar.Text = "Probar Conexión (F9)";
            this.btnProbar.UseVisualStyleBackColor = true;
            this.btnProbar.Click += new System.EventHandler(this.btnProbar_Click);

            // Terminal de datos recibidos
            this.txtDatosRecibidos.Location = new System.Drawing.Point(15, 158);
            this.txtDatosRecibidos.Multiline = true;
            this.txtDatosRecibidos.Name = "txtDatosRecibidos";
            this.txtDatosRecibidos.ReadOnly = true;
            this.txtDatosRecibidos.ScrollBars = ScrollBars.Vertical;
            this.txtDatosRecibidos.Size = new System.Drawing.Size(475, 130);
            this.txtDatosRecibidos.TabIndex = 8;
            this.txtDatosRecibidos.Font = new System.Drawing.Font("Consolas", 9F);
            this.txtDatosRecibidos.BackColor = Color.Black;
            this.txtDatosRecibidos.ForeColor = Color.Lime;
            this.txtDatosRecibidos.Text = "Esperando datos...";
            this.txtDatosRecibidos.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            // Botón Detener
            this.btnDetener.Location = new System.Drawing.Point(15, 296);
            this.btnDetener.Name = "btnDetener";
            this.btnDetener.Size = new System.Drawing.Size(90, 28);
            this.btnDetener.TabIndex = 9;
            this.btnDetener.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.btnDetener.Text = "Detener";
            this.btnDetener.UseVisualStyleBackColor = true;
            this.btnDetener.Enabled = false;
            this.btnDetener.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnDetener.Click += new System.EventHandler(this.btnDetener_Click);

            // Label peso detectado
            this.lblPesoDetectado.AutoSize = true;
            this.lblPesoDetectado.Location = new System.Drawing.Point(115, 300);
            this.lblPesoDetectado.Name = "lblPesoDetectado";
            this.lblPesoDetectado.Size = new System.Drawing.Size(0, 17);
            this.lblPesoDetectado.TabIndex = 10;
            this.lblPesoDetectado.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold);
            this.lblPesoDetectado.ForeColor = System.Drawing.Color.FromArgb(18, 67, 25);
            this.lblPesoDetectado.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;

            this.grpBalanza.Controls.Add(this.lblPesoDetectado);
            this.grpBalanza.Controls.Add(this.btnDetener);
            this.grpBalanza.Controls.Add(this.txtDatosRecibidos);
            this.grpBalanza.Controls.Add(this.btnProbar);
            this.grpBalanza.Controls.Add(this.cboProtocolo);
            this.grpBalanza.Controls.Add(this.lblProtocolo);
            this.grpBalanza.Controls.Add(this.cboBaudRate);
            this.grpBalanza.Controls.Add(this.lblBaudRate);
            this.grpBalanza.Controls.Add(this.cboPuerto);
            this.grpBalanza.Controls.Add(this.lblPuerto);
            this.grpBalanza.Controls.Add(this.chkBalanzaActiva);

            // btnCancelar
            this.btnCancelar.Location = new System.Drawing.Point(310, 520);
            this.btnCancelar.Name = "btnCancelar";
            this.btnCancelar.Size = new System.Drawing.Size(95, 36);
            this.btnCancelar.TabIndex = 2;
            this.btnCancelar.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.btnCancelar.Text = "Cancelar";
            this.btnCancelar.UseVisualStyleBackColor = true;
            this.btnCancelar.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancelar.Click += new System.EventHandler(this.btnCancelar_Click);

            // btnGuardar
            this.btnGuardar.Location = new System.Drawing.Point(415, 520);
            this.btnGuardar.Name = "btnGuardar";
            this.btnGuardar.Size = new System.Drawing.Size(105, 36);
            this.btnGuardar.TabIndex = 3;
            this.btnGuardar.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold);
            this.btnGuardar.Text = "Guardar (F12)";
            this.btnGuardar.UseVisualStyleBackColor = true;
            this.btnGuardar.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnGuardar.Click += new System.EventHandler(this.btnGuardar_Click);

            // FrmEditarDispositivo
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(535, 570);
            this.Controls.Add(this.btnGuardar);
            this.Controls.Add(this.btnCancelar);
            this.Controls.Add(this.grpBalanza);
            this.Controls.Add(this.grpDatos);
            this.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.Name = "FrmEditarDispositivo";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Agregar Dispositivo";
            this.Load += new System.EventHandler(this.FrmEditarDispositivo_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmEditarDispositivo_KeyDown);
            this.Controls.SetChildIndex(this.grpDatos, 0);
            this.Controls.SetChildIndex(this.grpBalanza, 0);
            this.Controls.SetChildIndex(this.btnCancelar, 0);
            this.Controls.SetChildIndex(this.btnGuardar, 0);
            this.grpDatos.ResumeLayout(false);
            this.grpDatos.PerformLayout();
            this.grpBalanza.ResumeLayout(false);
            this.grpBalanza.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
