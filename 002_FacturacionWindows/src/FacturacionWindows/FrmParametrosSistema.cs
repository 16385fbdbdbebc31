/*
 * Renders and saves two groups of invoicing settings: the deferred-transmission switch, and the
 * four software identifiers (the electronic-invoice ID and PIN, and the POS ID and PIN). On load,
 * the form first checks that the user has an administrator profile, then reads the saved values
 * from the server through the parameters service. After the form is shown, it may make one
 * deferred query to the DIAN. That query runs only when an e-invoicing token exists and the stored
 * electronic-invoice ID is empty, and it fills and immediately persists only the
 * electronic-invoice pair. The private flags set in Load are read by the shown-time check and by
 * the save button, so Load must complete before either can act.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FacturacionWindows.Services;
using FacturacionWindows.Services.Uso;
using FacturacionWindows.Formularios;

namespace FacturacionWindows
{
    public class FrmParametrosSistema : FormBase
    {
        /// <summary>
        /// Single service instance used for every read and write of the two settings groups.
        /// </summary>
        private readonly ParametrosSistemaService _service;
        /// <summary>
        /// Last configuration read from the server; the save handler compares the checkbox against
        /// it to detect a change, and the traceability label is built from it.
        /// </summary>
        private FacturacionWindows.Models.ConfiguracionSoloGuardar _configActual;

        // Al abrir la pantalla se consulta la DIAN por el ID/PIN de facturación electrónica y se
        // rellenan las casillas; las del POS no se tocan.
        private bool _identificadoresCargados;
        /// <summary>
        /// Snapshot of the identifiers last read from the server, or of the FE pair written back
        /// after an automatic DIAN save; the opening check looks only at its IdSoftwareFE.
        /// </summary>
        private FacturacionWindows.Models.IdentificadoresSoftware _identificadoresActuales;
        /// <summary>
        /// Set on the first run of ConsultarIdentificadoresAlAbrir so the automatic query can
        /// happen at most once per form instance.
        /// </summary>
        private bool _consultaAutomaticaLanzada;
        // Si la empresa no tiene token de facturación electrónica, no se consulta la DIAN.
        private bool _tieneTokenFacturacionElectronica;

        /// <summary>
        /// Title and message for the progress dialog, used only when the DIAN query is started by
        /// hand.
        /// </summary>
        private const string TITULO_PROGRESO_IDENTIFICADORES = "Consultando la DIAN";
        private const string MENSAJE_PROGRESO_IDENTIFICADORES =
            "Trayendo el ID y el PIN del software desde la DIAN (puede tardar hasta 3 minutos)...";

        private Label lblTitulo;
        private TabControl tabsParametros;
        private TabPage tabFacturacion;
        private GroupBox grpSoloGuardar;
        private CheckBox chkPermitirSoloGuardar;
        private Label lblTrazabilidad;
        private GroupBox grpIdentificadores;
        private Label lblIdSoftwareFE;
        /// <summary>
        /// The two electronic-invoice boxes are read-only and skipped by Tab, so the user fills
        /// them only through the DIAN query; only the POS pair is typed.
        /// </summary>
        private TextBox txtIdSoftwareFE;
        private Label lblPinSoftwareFE;
        private TextBox txtPinSoftwareFE;
        private Button btnActualizarIdentificadores;
        private Label lblIdSoftwarePOSE;
        private TextBox txtIdSoftwarePOSE;
        private Label lblPinSoftwarePOSE;
        private TextBox txtPinSoftwarePOSE;
        private Button btnGuardarIdentificadores;
        private Button btnGuardar;
        /// <summary>
        /// Designer container; Dispose releases it only when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// InitializeComponent must run first because the theme calls below style controls it
        /// creates; the menu flags and active item configure the shared base form.
        /// </summary>
        public FrmParametrosSistema()
        {
            InitializeComponent();
            _service = new ParametrosSistemaService();

            MostrarMenu = true;
            MostrarBotonCerrar = false;
            ItemMenuActivo = MenuItemActivo.ParametrosSistema;

            // Asegura que el menú superior esté al frente.
            if (mnuGeneral != null)
                Controls.SetChildIndex(mnuGeneral, Controls.Count - 1);

            // Acento legal: este formulario usa el estilo azul del tema.
            lblTitulo.ForeColor = BradavelTheme.LegalStrong;
            BradavelTheme.StylePrimaryLegal(btnGuardar);
            BradavelTheme.StyleSecondaryLegal(btnActualizarIdentificadores);
            BradavelTheme.StylePrimaryLegal(btnGuardarIdentificadores);
        }

        /// <summary>
        /// Swallows every Ctrl shortcut except Ctrl+C, V, X, Z and E, which pass to the base
        /// handling. Example: Ctrl+S becomes S after the Control bit is masked out, hits default
        /// and returns true, so it is discarded; Ctrl+Shift+C becomes C plus Shift, matches no case
        /// and is also discarded.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if ((keyData & Keys.Control) == Keys.Control)
            {
                switch (keyData & ~Keys.Control)
                {
                    case Keys.C:
                    case Keys.V:
                    case Keys.X:
                    case Keys.Z:
                    case Keys.E:
                        return base.ProcessCmdKey(ref msg, keyData);
                    default:
                        return true;
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Runs after Load, so the flags that DebeConsultarIdentificadoresEnDian reads are already
        /// set here.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // Focus goes to the first editable box, because the electronic-invoice boxes above it
            // cannot take focus.
            if (grpIdentificadores.Visible && txtIdSoftwarePOSE.CanFocus)
                txtIdSoftwarePOSE.Focus();

            // BeginInvoke queues the query until the Shown handling ends, so the window appears
            // before the blocking call to the DIAN starts.
            if (DebeConsultarIdentificadoresEnDian())
                BeginInvoke(new Action(ConsultarIdentificadoresAlAbrir));
        }

        /// <summary>
        /// Receives keys before the child controls because KeyPreview is true. F10, F11 and F12 act
        /// like clicking the matching button, but only while that button is enabled and visible.
        /// </summary>
        private void FrmParametrosSistema_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Any modifier cancels the shortcut, so Shift+F10 or Ctrl+F11 do nothing here.
                if (e.Modifiers != Keys.None)
                    return;

                switch (e.KeyCode)
                {
                    case Keys.F10:
                        e.SuppressKeyPress = true;
                        if (btnGuardar.Enabled && btnGuardar.Visible)
                            btnGuardar_Click(btnGuardar, EventArgs.Empty);
                        break;

                    case Keys.F11:
                        e.SuppressKeyPress = true;
                        // The query disables this button and the save-identifiers button before
                        // its Application.DoEvents call, so a queued F11 or F12 pumped during that
                        // call finds them disabled and cannot re-enter.
                        if (btnActualizarIdentificadores.Enabled && btnActualizarIdentificadores.Visible)
                            btnActualizarIdentificadores_Click(btnActualizarIdentificadores, EventArgs.Empty);
                        break;

                    case Keys.F12:
                        e.SuppressKeyPress = true;
                        if (btnGuardarIdentificadores.Enabled && btnGuardarIdentificadores.Visible)
                            btnGuardarIdentificadores_Click(btnGuardarIdentificadores, EventArgs.Empty);
                        break;
                }
            }
            catch (Exception ex)
            {
                FrmMensaje.Mostrar(this, MensajeConfig.Crear()
                    .ConTitulo("Error")
                    .ConMensaje("No se pudo ejecutar la acción del teclado.")
                    .ConDetalleTecnico(ex.ToString())
                    .ComoError()
                    .MostrandoDetalleTecnico());
            }
        }

        /// <summary>
        /// Access is granted only to the super-administrator and administrator profiles; other
        /// users are sent to the sales invoice screen and this form closes.
        /// </summary>
        private void FrmParametrosSistema_Load(object sender, EventArgs e)
        {
            try
            {
                bool esPerfilConAcceso =
                    VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.SUPERADMINISTRADOR) ||
                    VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.ADMINISTRADOR);

                if (!esPerfilConAcceso)
                {
                    FrmMensaje.Error(this, "Su perfil no tiene acceso a los Parámetros del Sistema.\n\nEsta pantalla es exclusiva de los perfiles administradores.",
                        null, "Acceso Denegado - Bradavel");

                    IngresarFacturasVenta frm = new IngresarFacturasVenta();
                    frm.Show();
                    this.Close();
                    return;
                }

                this.Text = Utilidadess.AgregaVersionTextoBarraTitulo(this.Text);

                bool mostrarIdentificadores = VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.SUPERADMINISTRADOR) ||
                                              VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.ADMINISTRADOR);
                grpIdentificadores.Visible = mostrarIdentificadores;

                // Loads the deferred-transmission setting before the identifiers; if it throws,
                // the catch below skips the identifier load, so _identificadoresCargados stays
                // false and both the opening query and the identifier save stay blocked.
                CargarConfiguracion();

                if (mostrarIdentificadores)
                {
                    // Aquí solo se leen los valores guardados; la consulta a la DIAN se lanza
                    // desde OnShown (ver DebeConsultarIdentificadoresEnDian).
                    CargarIdentificadores();

                    // Si no hay token de facturación electrónica no se pregunta a la DIAN.
                    _tieneTokenFacturacionElectronica = TieneTokenFacturacionElectronica();
                }
            }
            catch (Exception ex)
            {
                FrmMensaje.Mostrar(this, MensajeConfig.Crear()
                    .ConTitulo("Error al cargar")
                    .ConMensaje("No se pudo cargar la configuración de parámetros.")
                    .ConDetalle(ex.ToString())
                    .ComoError()
                    .MostrandoDetalleTecnico());
            }
        }

        /// <summary>
        /// Carga la configuración "solo guardar" desde el servidor.
        /// </summary>
        private void CargarConfiguracion()
        {
            // A null reply from the server becomes a default object, so later code can read
            // _configActual without null checks and the checkbox shows unchecked.
            _configActual = _service.ConsultarSoloGuardar() ?? new FacturacionWindows.Models.ConfiguracionSoloGuardar();

            chkPermitirSoloGuardar.Checked = _configActual.PermitirSoloGuardar;
            ActualizarLabelTrazabilidad();
        }

        /// <summary>
        /// The label stays empty when no change date is recorded. Otherwise it reads "Activado" or
        /// "Desactivado", then "por" and the user name if one exists, then "el" and the date in
        /// dd/MM/yyyy with a 12-hour time and AM/PM marker.
        /// </summary>
        private void ActualizarLabelTrazabilidad()
        {
            if (!_configActual.Fecha.HasValue)
            {
                lblTrazabilidad.Text = "";
                return;
            }

            string valor = _configActual.PermitirSoloGuardar ? "Activado" : "Desactivado";
            string fecha = _configActual.Fecha.Value.ToString("dd/MM/yyyy hh:mm tt");
            if (string.IsNullOrWhiteSpace(_configActual.NombreUsuario))
                lblTrazabilidad.Text = $"{valor} el {fecha}";
            else
                lblTrazabilidad.Text = $"{valor} por {_configActual.NombreUsuario} el {fecha}";
        }

        private void btnGuardar_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, "btnGuardar"))
            {
                try
                {
                    // A null snapshot counts as disabled, so checking the box with no prior
                    // configuration is treated as a change.
                    bool valorAnterior = _configActual != null && _configActual.PermitirSoloGuardar;
                    bool valorNuevo = chkPermitirSoloGuardar.Checked;

                    // Saving the same value again is rejected before any server call.
                    if (valorNuevo == valorAnterior)
                    {
                        FrmMensaje.Informacion(this, "No hay cambios por guardar.", "Información - Bradavel");
                        return;
                    }

                    // Only enabling asks for confirmation; disabling is saved directly. If the
                    // user declines, the checkbox is put back so it matches _configActual.
                    if (valorNuevo)
                    {
                        var respuesta = FrmMensaje.Mostrar(this, MensajeConfig.Crear()
                            .ConTitulo("ATENCIÓN - Bradavel")
                            .ConMensaje("¿Desea habilitar el botón SOLO GUARDAR?\n\nEsta opción permite guardar facturas para transmitirlas a la DIAN después (por ejemplo, ante fallas de internet o del servicio de facturación). Cada documento quedará PENDIENTE y no será válido como factura electrónica hasta que se transmita desde Buscar Facturas de Venta (F6).\n\nEs responsabilidad del negocio transmitir oportunamente cada documento conforme a la normatividad vigente.")
                            .ComoAdvertencia()
                            .ConBotones(BotonesMensaje.SiNo)
                            .ConBotonPorDefecto(2));

                        if (respuesta != ResultadoMensaje.Si)
                        {
                            // El usuario cancela: revertir el checkbox a su estado anterior.
                            chkPermitirSoloGuardar.Checked = valorAnterior;
                            return;
                        }
                    }

                    // On failure the checkbox keeps the new value while _configActual keeps the
                    // old one, so the next click compares them again and retries the save.
                    OperacionResultado resultado = _service.GuardarSoloGuardar(valorNuevo);

                    if (resultado.Exito)
                    {
                        VariablesGlobales.PermitirSoloGuardar = valorNuevo;
                        // Reloads from the server so the traceability label shows the new user and
                        // date, and updates the process-wide flag so other screens see the change
                        // immediately.
                        CargarConfiguracion();
                        FrmMensaje.Exito(this, resultado.Mensaje, "Éxito - Bradavel");
                    }
                    else
                    {
                        FrmMensaje.Error(this, resultado.Mensaje, null, "Error - Bradavel");
                    }
                }
                catch (Exception ex)
                {
                    FrmMensaje.Mostrar(this, MensajeConfig.Crear()
                        .ConTitulo("Error al guardar")
                        .ConMensaje("No se pudo guardar la configuración.")
                        .ConDetalle(ex.ToString())
                        .ComoError()
                        .MostrandoDetalleTecnico());
                }
            }
        }

        /// <summary>
        /// Carga los identificadores del software guardados en el servidor.
        /// </summary>
        private void CargarIdentificadores()
        {
            // Cleared first, so if the service call throws, the flag stays false and the save
            // button refuses to write identifiers it never read.
            _identificadoresCargados = false;

            FacturacionWindows.Models.IdentificadoresSoftware ids = _service.ConsultarIdentificadoresSoftware()
                                                                    ?? new FacturacionWindows.Models.IdentificadoresSoftware();

            // Null fields from the server become empty text, and an empty electronic-invoice ID is
            // what makes the opening DIAN query eligible.
            txtIdSoftwareFE.Text = ids.IdSoftwareFE ?? "";
            txtPinSoftwareFE.Text = ids.PinSoftwareFE ?? "";
            txtIdSoftwarePOSE.Text = ids.IdSoftwarePOSE ?? "";
            txtPinSoftwarePOSE.Text = ids.PinSoftwarePOSE ?? "";
            _identificadoresActuales = ids;
            _identificadoresCargados = true;
        }

        /// <summary>
        /// Quita las comillas y espacios que un valor copiado de una ventana o del portapapeles
        /// suele traer consigo.
        /// </summary>
        private static string LimpiarIdentificador(string valor)
        {
            // Null or empty values are returned as they are. Otherwise, outer whitespace is
            // removed, then surrounding double and single quotes, then whitespace again. Example:
            // a value of space, double quote, single quote, space, x, space, single quote, double
            // quote becomes just x.
            if (string.IsNullOrEmpty(valor))
                return valor;

            return valor.Trim().Trim('"', '\'').Trim();
        }

        /// <summary>
        /// Enter moves from the POS ID box to the POS PIN box; setting Handled and SuppressKeyPress
        /// stops the key from going any further.
        /// </summary>
        private void txtIdSoftwarePOSE_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter)
                return;

            e.Handled = true;
            e.SuppressKeyPress = true;
            txtPinSoftwarePOSE.Focus();
        }

        /// <summary>
        /// Enter in the POS PIN box moves focus to the save-identifiers button, so pressing Enter
        /// again triggers it.
        /// </summary>
        private void txtPinSoftwarePOSE_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter)
                return;

            e.Handled = true;
            e.SuppressKeyPress = true;
            btnGuardarIdentificadores.Focus();
        }

        /// <summary>
        /// A manual query shows a progress dialog, reports every failure in full, and leaves the
        /// fetched values unsaved.
        /// </summary>
        private void btnActualizarIdentificadores_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, "btnActualizarIdentificadores"))
            {
                ActualizarIdentificadoresDesdeDian(false);
            }
        }

        /// <summary>
        /// Lee de la DIAN solo las casillas de facturación electrónica: las del POS no se tocan.
        /// </summary>
        /// <param name="automatico">
        /// True cuando lo dispara la apertura de la pantalla: entonces no se muestra la barra de
        /// progreso y, si la consulta falla, solo se muestra un aviso único.
        /// </param>
        private void ActualizarIdentificadoresDesdeDian(bool automatico)
        {
            // The caption is stored so finally can restore it after the automatic mode replaces it
            // with "Consultando...".
            string textoBoton = btnActualizarIdentificadores.Text;

            try
            {
                // Both identifier buttons stay disabled for the whole query. Every return inside
                // the try still passes through finally, which turns them back on.
                btnActualizarIdentificadores.Enabled = false;
                btnGuardarIdentificadores.Enabled = false;

                // In automatic mode the call below blocks the UI thread, so DoEvents paints the
                // new caption and the wait cursor before it starts.
                if (automatico)
                {
                    btnActualizarIdentificadores.Text = "Consultando...";
                    Cursor = Cursors.WaitCursor;
                    Application.DoEvents();
                }

                var api = new SoenacApiService();

                // Al abrir la pantalla la consulta corre en el hilo de la interfaz, sin barra
                // de progreso.
                if (automatico && !api.HayConexionConSoenac())
                {
                    AvisarFalloConsultaAutomatica();
                    return;
                }

                // Automatic mode calls the sync directly on the UI thread. Manual mode wraps the
                // same call in the progress helper and ignores the reporter argument.
                SoenacApiResponse<SoenacEnvironmentResponse> respuesta = automatico
                    ? api.SincronizarConDian()
                    : FacturacionWindows.Progreso.EsperaConProgreso.Ejecutar(this,
                        TITULO_PROGRESO_IDENTIFICADORES,
                        MENSAJE_PROGRESO_IDENTIFICADORES,
                        0,
                        reporter => api.SincronizarConDian());

                // The form may have closed while messages were pumped during the wait, so nothing
                // more is touched after that.
                if (IsDisposed || Disposing)
                    return;

                // In automatic mode every failure, including no data and an exception, ends in the
                // same warning. In manual mode the error shows the service message, plus the
                // technical detail only when one was sent.
                if (!respuesta.Exito)
                {
                    if (automatico)
                    {
                        AvisarFalloConsultaAutomatica();
                        return;
                    }

                    var config = MensajeConfig.Crear()
                        .ConTitulo("Actualizar identificadores - Bradavel")
                        .ConMensaje(respuesta.Mensaje)
                        .ComoError()
                        .ConBotones(BotonesMensaje.OK);
                    if (!string.IsNullOrEmpty(respuesta.DetalleTecnico))
                        config.ConDetalleTecnico(respuesta.DetalleTecnico).MostrandoDetalleTecnico();
                    FrmMensaje.Mostrar(this, config);
                    return;
                }

                // Each value is checked on its own. Example: a reply with an identifier but a
                // blank PIN updates only the ID box, and the PIN box keeps its previous text.
                var software = respuesta.Datos?.Software;
                bool traeIdFe = software != null && !string.IsNullOrWhiteSpace(software.Identifier);
                bool traePinFe = software != null && !string.IsNullOrWhiteSpace(software.Pin);

                // Si la DIAN no trae nada útil se deja lo que había en las casillas: nunca se
                // sobreescribe un valor bueno con un vacío.
                if (!traeIdFe && !traePinFe)
                {
                    if (automatico)
                    {
                        AvisarFalloConsultaAutomatica();
                        return;
                    }

                    FrmMensaje.Error(this, "La DIAN respondió correctamente, pero no envió el ID ni el PIN del software.\n\nLas casillas de facturación electrónica se dejan como estaban.",
                        null, "Actualizar identificadores - Bradavel");
                    return;
                }

                if (traeIdFe) txtIdSoftwareFE.Text = software.Identifier;
                if (traePinFe) txtPinSoftwareFE.Text = software.Pin;

                // Only the automatic path persists right away; the manual path leaves the new
                // values in the boxes until the user presses the save-identifiers button.
                if (automatico)
                {
                    // Se trajo de la DIAN: se guarda de una vez en el servidor para no
                    // volver a consultarla en las próximas aperturas, y se deja en memoria del
                    // proceso para que se use el valor nuevo de inmediato.
                    GuardarDatosFEDeLaDian();
                    return;
                }

                FrmMensaje.Informacion(this, "Se trajeron el ID y el PIN de facturación electrónica desde la DIAN.\n\nTodavía no quedan guardados: use el botón Guardar identificadores de software.",
                    "Actualizar identificadores - Bradavel");
            }
            catch (Exception ex)
            {
                if (automatico)
                {
                    AvisarFalloConsultaAutomatica();
                    return;
                }

                FrmMensaje.Mostrar(this, MensajeConfig.Crear()
                    .ConTitulo("Error al actualizar")
                    .ConMensaje("No se pudieron consultar los identificadores en la DIAN.")
                    .ConDetalleTecnico(ex.ToString())
                    .ComoError()
                    .MostrandoDetalleTecnico());
            }
            finally
            {
                // Controls are restored only while the form is still alive. The cursor is reset in
                // both modes even though only automatic mode changed it.
                if (!IsDisposed && !Disposing)
                {
                    btnActualizarIdentificadores.Enabled = true;
                    btnGuardarIdentificadores.Enabled = true;
                    btnActualizarIdentificadores.Text = textoBoton;
                    Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// True cuando la pantalla debe salir a la DIAN al abrir: solo si la consulta automática
        /// todavía no se lanzó, los campos cargaron desde el servidor, la sección está visible,
        /// la empresa tiene token de facturación electrónica y el ID FE guardado está vacío.
        /// </summary>
        private bool DebeConsultarIdentificadoresEnDian()
        {
            // The one-shot flag is checked first so the query never starts twice, even if the form
            // is shown more than once.
            if (_consultaAutomaticaLanzada)
                return false;

            if (!_identificadoresCargados || !grpIdentificadores.Visible)
                return false;

            // The empty-ID condition reads the server snapshot, not the text box, so a value typed
            // or pasted elsewhere does not affect the decision.
            return _tieneTokenFacturacionElectronica &&
                   _identificadoresActuales != null &&
                   string.IsNullOrWhiteSpace(_identificadoresActuales.IdSoftwareFE);
        }

        /// <summary>
        /// True cuando la empresa tiene guardado su token de facturación electrónica.
        /// </summary>
        private static bool TieneTokenFacturacionElectronica()
        {
            // Reads the DIAN configuration through a new API service instance; a null
            // configuration or a blank token both count as having no token.
            var configDian = new SoenacApiService().ObtenerConfiguracionDian();
            return configDian != null && !string.IsNullOrWhiteSpace(configDian.TokenSoenac);
        }

        /// <summary>
        /// Disparador único de la consulta automática al abrir la pantalla.
        /// </summary>
        private void ConsultarIdentificadoresAlAbrir()
        {
            if (_consultaAutomaticaLanzada)
                return;

            // The flag is set before the disposal and handle checks, so a call that is cancelled
            // here still uses up the single attempt.
            _consultaAutomaticaLanzada = true;

            if (IsDisposed || Disposing || !IsHandleCreated)
                return;

            ActualizarIdentificadoresDesdeDian(true);
        }

        /// <summary>
        /// Guarda el ID/PIN de facturación electrónica traídos de la DIAN para que la próxima
        /// apertura no necesite volver a consultarla.
        /// </summary>
        private void GuardarDatosFEDeLaDian()
        {
            // The box texts are cleaned the same way as in the manual save, so the server, the
            // globals and the snapshot all receive the same trimmed values.
            string idFe = LimpiarIdentificador(txtIdSoftwareFE.Text);
            string pinFe = LimpiarIdentificador(txtPinSoftwareFE.Text);

            // Writes only the electronic-invoice pair; the POS values on the server are not part
            // of this call.
            OperacionResultado resultado = _service.GuardarIdentificadoresFE(idFe, pinFe);
            if (!resultado.Exito)
            {
                // Los campos quedan rellenos en la pantalla aunque no hayan podido guardarse:
                // el operario puede reintentarlo con el botón Guardar identificadores.
                FrmMensaje.Advertencia(this, "Se trajeron los datos de facturación electrónica de la DIAN, pero no se pudieron guardar.\n\n" + resultado.Mensaje,
                    "Facturación electrónica - Bradavel");
                return;
            }

            // Globals and the snapshot change only after a successful save. On failure the boxes
            // show the DIAN values while the snapshot still holds the old ones.
            VariablesGlobales.IdSoftwareFE = idFe;
            VariablesGlobales.PinSoftwareFE = pinFe;
            RefrescarSoloFE(idFe, pinFe);
        }

        /// <summary>
        /// Refleja las casillas y la instantánea en memoria para FE sin tocar POS.
        /// </summary>
        private void RefrescarSoloFE(string idSoftwareFE, string pinSoftwareFE)
        {
            // Writes the cleaned values back, so any quotes or spaces from the DIAN text disappear
            // from the boxes as well.
            txtIdSoftwareFE.Text = idSoftwareFE ?? "";
            txtPinSoftwareFE.Text = pinSoftwareFE ?? "";

            // Creates the snapshot if it is missing, so the two assignments below always have an
            // object to write to.
            if (_identificadoresActuales == null)
                _identificadoresActuales = new FacturacionWindows.Models.IdentificadoresSoftware();

            _identificadoresActuales.IdSoftwareFE = idSoftwareFE;
            _identificadoresActuales.PinSoftwareFE = pinSoftwareFE;
        }

        /// <summary>
        /// Aviso único cuando la consulta automática no pudo traer los datos de la DIAN.
        /// </summary>
        private void AvisarFalloConsultaAutomatica()
        {
            // Silently skipped once the form is closing, so a late failure from a closed window
            // shows no message.
            if (IsDisposed || Disposing)
                return;

            FrmMensaje.Advertencia(this, "No se pudieron consultar los datos de facturación electrónica en la DIAN.\n\nPuede intentarlo de nuevo con el botón Actualizar datos de Facturación Electrónica (F11).",
                "Facturación electrónica - Bradavel");
        }

        private void btnGuardarIdentificadores_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, "btnGuardarIdentificadores"))
            {
                try
                {
                    // Blocks saving when the initial read failed, because the boxes would hold
                    // empty values that are not the server's.
                    if (!_identificadoresCargados)
                    {
                        FrmMensaje.Error(this, "No se pudieron leer los identificadores de software al abrir la pantalla, así que tampoco se pueden guardar.\n\nCierre y vuelva a abrir Parámetros del Sistema.",
                            null, "Guardar identificadores - Bradavel");
                        return;
                    }

                    // All four values are cleaned before the confirmation, and the confirmed
                    // object is the one sent. Any text edits made while the dialog is open are not
                    // included.
                    var identificadores = new FacturacionWindows.Models.IdentificadoresSoftware
                    {
                        IdSoftwareFE = LimpiarIdentificador(txtIdSoftwareFE.Text),
                        PinSoftwareFE = LimpiarIdentificador(txtPinSoftwareFE.Text),
                        IdSoftwarePOSE = LimpiarIdentificador(txtIdSoftwarePOSE.Text),
                        PinSoftwarePOSE = LimpiarIdentificador(txtPinSoftwarePOSE.Text)
                    };

                    // Confirmación antes de guardar: un valor errado rompe la emisión de los
                    // documentos equivalentes POS electrónicos.
                    var respuesta = FrmMensaje.Mostrar(this, MensajeConfig.Crear()
                        .ConTitulo("ATENCIÓN - Bradavel")
                        .ConMensaje("¿Desea guardar los identificadores de software?\n\nEl ID software documento equivalente POS se usa al emitir: Bradavel lo envía en cada documento equivalente POS electrónico. Si queda un valor errado, la facturación POS de la empresa empezará a fallar desde el siguiente documento.\n\nRevise los cuatro valores antes de continuar.")
                        .ComoAdvertencia()
                        .ConBotones(BotonesMensaje.SiNo)
                        .ConBotonPorDefecto(2));

                    if (respuesta != ResultadoMensaje.Si)
                        return;

                    // The four identifiers are saved together in one call; on failure nothing in
                    // memory changes and the boxes keep what the user entered.
                    OperacionResultado resultado = _service.GuardarIdentificadoresSoftware(identificadores);

                    if (resultado.Exito)
                    {
                        // En memoria del proceso para que se usen los valores nuevos de inmediato.
                        VariablesGlobales.IdSoftwareFE = identificadores.IdSoftwareFE;
                        VariablesGlobales.PinSoftwareFE = identificadores.PinSoftwareFE;
                        VariablesGlobales.IdSoftwarePOSE = identificadores.IdSoftwarePOSE;
                        VariablesGlobales.PinSoftwarePOSE = identificadores.PinSoftwarePOSE;

                        // Reloads from the server after updating the globals, so the boxes and the
                        // snapshot show what was actually stored.
                        CargarIdentificadores();
                        FrmMensaje.Exito(this, resultado.Mensaje, "Éxito - Bradavel");
                    }
                    else
                    {
                        FrmMensaje.Error(this, resultado.Mensaje, null, "Error - Bradavel");
                    }
                }
                catch (Exception ex)
                {
                    FrmMensaje.Mostrar(this, MensajeConfig.Crear()
                        .ConTitulo("Error al guardar")
                        .ConMensaje("No se pudieron guardar los identificadores de software.")
                        .ConDetalleTecnico(ex.ToString())
                        .ComoError()
                        .MostrandoDetalleTecnico());
                }
            }
        }

        /// <summary>
        /// Releases the designer container only on explicit disposal and then always defers to the
        /// base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: the deferred-transmission group with its save button, then the
        /// identifiers group with read-only electronic-invoice boxes and editable POS boxes. It
        /// also wires the Load, KeyDown, Enter-key and click handlers, and sets KeyPreview so the
        /// function-key shortcuts reach the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblTitulo = new Label();
            this.tabsParametros = new TabControl();
            this.tabFacturacion = new TabPage();
            this.grpSoloGuardar = new GroupBox();
            this.chkPermitirSoloGuardar = new CheckBox();
            this.lblTrazabilidad = new Label();
            this.grpIdentificadores = new GroupBox();
            this.lblIdSoftwareFE = new Label();
            this.txtIdSoftwareFE = new TextBox();
            this.lblPinSoftwareFE = new Label();
            this.txtPinSoftwareFE = new TextBox();
            this.btnActualizarIdentificadores = new Button();
            this.lblIdSoftwarePOSE = new Label();
            this.txtIdSoftwarePOSE = new TextBox();
            this.lblPinSoftwarePOSE = new Label();
            this.txtPinSoftwarePOSE = new TextBox();
            this.btnGuardarIdentificadores = new Button();
            this.btnGuardar = new Button();
            this.tabsParametros.SuspendLayout();
            this.tabFacturacion.SuspendLayout();
            this.grpSoloGuardar.SuspendLayout();
            this.grpIdentificadores.SuspendLayout();
            this.SuspendLayout();
            //
            // lblTitulo
            //
            this.lblTitulo.AutoSize = true;
            this.lblTitulo.Font = new Font("Segoe UI", 14F, FontStyle.Bold);
            this.lblTitulo.Location = new Point(20, 32);
            this.lblTitulo.Name = "lblTitulo";
            this.lblTitulo.Size = new Size(280, 25);
            this.lblTitulo.TabIndex = 0;
            this.lblTitulo.Text = "PARÁMETROS DEL SISTEMA";
            //
            // tabsParametros
            //
            this.tabsParametros.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tabsParametros.Controls.Add(this.tabFacturacion);
            this.tabsParametros.Location = new Point(20, 65);
            this.tabsParametros.Name = "tabsParametros";
            this.tabsParametros.SelectedIndex = 0;
            this.tabsParametros.Size = new Size(894, 430);
            this.tabsParametros.TabIndex = 1;
            //
            // tabFacturacion
            //
            this.tabFacturacion.AutoScroll = true;
            this.tabFacturacion.BackColor = Color.White;
            this.tabFacturacion.Controls.Add(this.grpSoloGuardar);
            this.tabFacturacion.Controls.Add(this.grpIdentificadores);
            this.tabFacturacion.Location = new Point(4, 24);
            this.tabFacturacion.Name = "tabFacturacion";
            this.tabFacturacion.Padding = new Padding(10);
            this.tabFacturacion.Size = new Size(886, 402);
            this.tabFacturacion.TabIndex = 0;
            this.tabFacturacion.Text = "Facturación";
            //
            // grpSoloGuardar
            //
            this.grpSoloGuardar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.grpSoloGuardar.Controls.Add(this.chkPermitirSoloGuardar);
            this.grpSoloGuardar.Controls.Add(this.lblTrazabilidad);
            this.grpSoloGuardar.Controls.Add(this.btnGuardar);
            this.grpSoloGuardar.Location = new Point(15, 15);
            this.grpSoloGuardar.Name = "grpSoloGuardar";
            this.grpSoloGuardar.Size = new Size(855, 130);
            this.grpSoloGuardar.TabIndex = 0;
            this.grpSoloGuardar.TabStop = false;
            this.grpSoloGuardar.Text = "Transmisión diferida a la DIAN (botón SOLO GUARDAR)";
            //
            // chkPermitirSoloGuardar
            //
            this.chkPermitirSoloGuardar.AutoSize = true;
            this.chkPermitirSoloGuardar.Location = new Point(18, 32);
            this.chkPermitirSoloGuardar.Name = "chkPermitirSoloGuardar";
            this.chkPermitirSoloGuardar.Size = new Size(430, 19);
            this.chkPermitirSoloGuardar.TabIndex = 0;
            this.chkPermitirSoloGuardar.Text = "Permitir guardar facturas para transmitirlas después a la DIAN (botón SOLO GUARDAR)";
            this.chkPermitirSoloGuardar.UseVisualStyleBackColor = true;
            //
            // lblTrazabilidad
            //
            this.lblTrazabilidad.AutoSize = true;
            this.lblTrazabilidad.Font = new Font("Segoe UI", 9F);
            this.lblTrazabilidad.ForeColor = Color.Gray;
            this.lblTrazabilidad.Location = new Point(34, 64);
            this.lblTrazabilidad.Name = "lblTrazabilidad";
            this.lblTrazabilidad.Size = new Size(0, 15);
            this.lblTrazabilidad.TabIndex = 1;
            this.lblTrazabilidad.Text = "";
            //
            // grpIdentificadores
            //
            this.grpIdentificadores.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.grpIdentificadores.Controls.Add(this.lblIdSoftwareFE);
            this.grpIdentificadores.Controls.Add(this.txtIdSoftwareFE);
            this.grpIdentificadores.Controls.Add(this.lblPinSoftwareFE);
            this.grpIdentificadores.Controls.Add(this.txtPinSoftwareFE);
            this.grpIdentificadores.Controls.Add(this.btnActualizarIdentificadores);
            this.grpIdentificadores.Controls.Add(this.lblIdSoftwarePOSE);
            this.grpIdentificadores.Controls.Add(this.txtIdSoftwarePOSE);
            this.grpIdentificadores.Controls.Add(this.lblPinSoftwarePOSE);
            this.grpIdentificadores.Controls.Add(this.txtPinSoftwarePOSE);
            this.grpIdentificadores.Controls.Add(this.btnGuardarIdentificadores);
            this.grpIdentificadores.Location = new Point(15, 155);
            this.grpIdentificadores.Name = "grpIdentificadores";
            this.grpIdentificadores.Size = new Size(855, 190);
            this.grpIdentificadores.TabIndex = 1;
            this.grpIdentificadores.TabStop = false;
            this.grpIdentificadores.Text = "Identificadores de software (DIAN)";
            //
            // lblIdSoftwareFE
            //
            this.lblIdSoftwareFE.AutoSize = true;
            this.lblIdSoftwareFE.Location = new Point(12, 30);
            this.lblIdSoftwareFE.Name = "lblIdSoftwareFE";
            this.lblIdSoftwareFE.Size = new Size(203, 15);
            this.lblIdSoftwareFE.TabIndex = 6;
            this.lblIdSoftwareFE.Text = "ID software facturación electrónica";
            //
            // txtIdSoftwareFE
            //
            this.txtIdSoftwareFE.BackColor = Color.FromArgb(245, 245, 245);
            this.txtIdSoftwareFE.ForeColor = Color.FromArgb(80, 80, 80);
            this.txtIdSoftwareFE.Location = new Point(250, 26);
            this.txtIdSoftwareFE.Name = "txtIdSoftwareFE";
            this.txtIdSoftwareFE.ReadOnly = true;
            this.txtIdSoftwareFE.Size = new Size(260, 23);
            this.txtIdSoftwareFE.TabIndex = 0;
            this.txtIdSoftwareFE.TabStop = false;
            //
            // lblPinSoftwareFE
            //
            this.lblPinSoftwareFE.AutoSize = true;
            this.lblPinSoftwareFE.Location = new Point(12, 60);
            this.lblPinSoftwareFE.Name = "lblPinSoftwareFE";
            this.lblPinSoftwareFE.Size = new Size(215, 15);
            this.lblPinSoftwareFE.TabIndex = 7;
            this.lblPinSoftwareFE.Text = "PIN software facturación electrónica";
            //
            // txtPinSoftwareFE
            //
            this.txtPinSoftwareFE.BackColor = Color.FromArgb(245, 245, 245);
            this.txtPinSoftwareFE.ForeColor = Color.FromArgb(80, 80, 80);
            this.txtPinSoftwareFE.Location = new Point(250, 56);
            this.txtPinSoftwareFE.Name = "txtPinSoftwareFE";
            this.txtPinSoftwareFE.ReadOnly = true;
            this.txtPinSoftwareFE.Size = new Size(260, 23);
            this.txtPinSoftwareFE.TabIndex = 1;
            this.txtPinSoftwareFE.TabStop = false;
            //
            // btnActualizarIdentificadores
            //
            this.btnActualizarIdentificadores.Font = new Font("Segoe UI", 9F);
            this.btnActualizarIdentificadores.Location = new Point(518, 38);
            this.btnActualizarIdentificadores.Name = "btnActualizarIdentificadores";
            this.btnActualizarIdentificadores.Size = new Size(277, 30);
            this.btnActualizarIdentificadores.TabIndex = 2;
            this.btnActualizarIdentificadores.Text = "Actualizar datos de Facturación Electrónica (F11)";
            this.btnActualizarIdentificadores.UseVisualStyleBackColor = true;
            this.btnActualizarIdentificadores.Click += new EventHandler(this.btnActualizarIdentificadores_Click);
            //
            // lblIdSoftwarePOSE
            //
            this.lblIdSoftwarePOSE.AutoSize = true;
            this.lblIdSoftwarePOSE.Location = new Point(12, 90);
            this.lblIdSoftwarePOSE.Name = "lblIdSoftwarePOSE";
            this.lblIdSoftwarePOSE.Size = new Size(228, 15);
            this.lblIdSoftwarePOSE.TabIndex = 8;
            this.lblIdSoftwarePOSE.Text = "ID software documento equivalente POS";
            //
            // txtIdSoftwarePOSE
            //
            this.txtIdSoftwarePOSE.Location = new Point(250, 86);
            this.txtIdSoftwarePOSE.Name = "txtIdSoftwarePOSE";
            this.txtIdSoftwarePOSE.Size = new Size(260, 23);
            this.txtIdSoftwarePOSE.TabIndex = 3;
            this.txtIdSoftwarePOSE.KeyDown += new KeyEventHandler(this.txtIdSoftwarePOSE_KeyDown);
            //
            // lblPinSoftwarePOSE
            //
            this.lblPinSoftwarePOSE.AutoSize = true;
            this.lblPinSoftwarePOSE.Location = new Point(12, 120);
            this.lblPinSoftwarePOSE.Name = "lblPinSoftwarePOSE";
            this.lblPinSoftwarePOSE.Size = new Size(240, 15);
            this.lblPinSoftwarePOSE.TabIndex = 9;
            this.lblPinSoftwarePOSE.Text = "PIN software documento equivalente POS";
            //
            // txtPinSoftwarePOSE
            //
            this.txtPinSoftwarePOSE.Location = new Point(250, 116);
            this.txtPinSoftwarePOSE.Name = "txtPinSoftwarePOSE";
            this.txtPinSoftwarePOSE.Size = new Size(260, 23);
            this.txtPinSoftwarePOSE.TabIndex = 4;
            this.txtPinSoftwarePOSE.KeyDown += new KeyEventHandler(this.txtPinSoftwarePOSE_KeyDown);
            //
            // btnGuardarIdentificadores
            //
            this.btnGuardarIdentificadores.Font = new Font("Segoe UI", 9F);
            this.btnGuardarIdentificadores.Location = new Point(250, 150);
            this.btnGuardarIdentificadores.Name = "btnGuardarIdentificadores";
            this.btnGuardarIdentificadores.Size = new Size(250, 30);
            this.btnGuardarIdentificadores.TabIndex = 5;
            this.btnGuardarIdentificadores.Text = "Guardar identificadores de software (F12)";
            this.btnGuardarIdentificadores.UseVisualStyleBackColor = true;
            this.btnGuardarIdentificadores.Click += new EventHandler(this.btnGuardarIdentificadores_Click);
            //
            // btnGuardar
            //
            this.btnGuardar.Font = new Font("Segoe UI", 9F);
            this.btnGuardar.Location = new Point(250, 90);
            this.btnGuardar.Name = "btnGuardar";
            this.btnGuardar.Size = new Size(250, 30);
            this.btnGuardar.TabIndex = 2;
            this.btnGuardar.Text = "Guardar transmisión diferida (F10)";
            this.btnGuardar.UseVisualStyleBackColor = true;
            this.btnGuardar.Click += new EventHandler(this.btnGuardar_Click);
            //
            // FrmParametrosSistema
            //
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(934, 521);
            this.Controls.Add(this.tabsParametros);
            this.Controls.Add(this.lblTitulo);
            this.Font = new Font("Segoe UI", 9F);
            this.KeyPreview = true;
            this.MinimumSize = new Size(800, 450);
            this.Name = "FrmParametrosSistema";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Parámetros del Sistema";
            this.Load += new EventHandler(this.FrmParametrosSistema_Load);
            this.KeyDown += new KeyEventHandler(this.FrmParametrosSistema_KeyDown);
            this.tabsParametros.ResumeLayout(false);
            this.tabFacturacion.ResumeLayout(false);
            this.grpSoloGuardar.ResumeLayout(false);
            this.grpSoloGuardar.PerformLayout();
            this.grpIdentificadores.ResumeLayout(false);
            this.grpIdentificadores.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
