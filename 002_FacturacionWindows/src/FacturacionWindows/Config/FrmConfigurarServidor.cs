/*
 * Runs a Windows Forms dialog in which the user picks or types the SQL Server instance that holds
 * the company data, tests it and stores it. On load, unless a protected multi-profile list exists
 * (which makes the form read-only), it looks for instances on a worker thread behind a progress
 * dialog. That search merges local registry instance names with network enumeration into a sorted
 * list with no repeats, and fills the combo with it. Saving trims the text, opens a connection and
 * runs SELECT 1, and only after that succeeds passes the name to
 * ConfiguracionConexion.GuardarServidor and closes with DialogResult.OK. Failed searches or
 * connections enlarge the form to show a help panel with screenshots, and the form stays disabled
 * while each async step runs.
 */
using System;
using System.Collections.Generic;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using FacturacionWindows.Formularios;
using FacturacionWindows.Progreso;

namespace FacturacionWindows.Config
{
    /// <summary>
    /// Formulario para que los clientes configuren el servidor donde están los datos.
    /// Se usa cuando los computadores de la empresa forman una red y los datos
    /// están instalados en un computador diferente al que se usa para facturar.
    ///
    /// ARQUITECTURA:
    /// 1. Busca servidores en segundo plano (evita congelar la interfaz)
    /// 2. Valida la conexión antes de guardar
    /// 3. Guarda la configuración del servidor seleccionado
    /// </summary>
    public class FrmConfigurarServidor : Form
    {
        #region Constantes

        private const string MSG_INICIAL = "";
        private const string MSG_ENCONTRADOS = "✅ ¡Listo! Se encontraron {0} computador(es) disponible(s).\n" +
                                               "Seleccione uno de la lista y haga clic en \"Guardar\".";
        private const string MSG_NO_ENCONTRADOS = "⚠️ No se encontraron computadores automáticamente.\n" +
                                                   "Siga los pasos de abajo para conocer el nombre y escríbalo arriba.";
        private const string MSG_CONEXION_EXITOSA = "✅ ¡Conexión exitosa! Los datos de su empresa están accesibles.";
        private const string MSG_ERROR_CONEXION = "❌ No se pudo conectar con el computador seleccionado.";
        /// <summary>
        /// Heights applied to the form's Height when the help panel is hidden or shown; ALTO_NORMAL
        /// also sizes the client area and the root layout in InitializeComponent.
        /// </summary>
        private const int ALTO_NORMAL = 401;
        private const int ALTO_CON_AYUDA = 820;

        /// <summary>
        /// Readonly, so it can only be set in the constructor; when true the editing controls are
        /// disabled and the Load handler shows a notice instead of searching.
        /// </summary>
        readonly bool _modoSoloLectura;

        #endregion

        #region Interfaz de Usuario

        private TableLayoutPanel layoutRoot;
        private Label lblTitulo;
        private GroupBox grpConfiguracion;
        private TableLayoutPanel tblConfiguracion;
        private Label lblDescripcion;
        private Label lblServidor;
        private TableLayoutPanel pnlServidor;
        private ComboBox cboServidor;
        private Button btnBuscar;
        private Panel pnlEstado;
        private Label lblEstado;
        private TableLayoutPanel panelBottom;
        private Button btnGuardar;
        private Button btnCancelar;
        private Panel pnlAyuda;
        private TableLayoutPanel tblAyuda;
        private Label lblAyudaTitulo;
        private Label lblInstruccionAmpliar;
        private Label lblPaso1;
        private PictureBox picPaso1;
        private Label lblPaso2;
        private PictureBox picPaso2;
        private Label lblContacto;
        /// <summary>
        /// Tracks the help panel state so MostrarPanelAyuda and OcultarPanelAyuda do nothing when
        /// repeated, avoiding a resize and re-center on every call.
        /// </summary>
        private bool _ayudaVisible = false;
        private System.ComponentModel.IContainer components = null;

        #endregion

        public FrmConfigurarServidor()
        {
            InitializeComponent();

            // Computed before ConfigurarEventos wires the Load handler, which reads this flag when
            // the form loads.
            _modoSoloLectura = ConfiguracionConexion.ExisteListaMultiPerfilProtegida();

            AplicarEstilosBradavel();
            ConfigurarEventos();
            // Needed explicitly because ConfigurarEventos sets the saved server text before
            // subscribing to TextChanged, so that first change does not reach this method.
            ActualizarEstadoBotones();
            CargarImagenesAyuda();
            // Runs last so its disabling of btnGuardar overrides the Enabled value just derived
            // from the prefilled text.
            if (_modoSoloLectura) AplicarModoSoloLectura();
        }

        /// <summary>
        /// Aplica los estilos estándar Bradavel al formulario.
        /// </summary>
        private void AplicarEstilosBradavel()
        {
            // Usa el sistema de estilos estándar de Bradavel
            BradavelTheme.StylePrimaryLegal(btnGuardar);
            BradavelTheme.StyleSecondaryLegal(btnCancelar);
            BradavelTheme.StyleSecondaryLegal(btnBuscar);
            BradavelTheme.WireLegalFocusTint(cboServidor);
        }

        /// <summary>
        /// Configura los eventos del formulario.
        /// </summary>
        private void ConfigurarEventos()
        {
            // Cargar configuración existente si hay una
            string servidorActual = ConfiguracionConexion.ObtenerServidor();
            // A saved server is shown as typed text, so the later search only auto-selects an
            // entry when this left the box empty.
            if (!string.IsNullOrEmpty(servidorActual))
            {
                cboServidor.Text = servidorActual;
            }

            // Evento cuando se cambia el texto
            cboServidor.TextChanged += (s, e) => ActualizarEstadoBotones();
            cboServidor.SelectedIndexChanged += (s, e) => ActualizarEstadoBotones();

            // Buscar automáticamente al abrir (con progreso)
            this.Load += async (s, e) =>
            {
                // Awaiting hands control back to the message loop so the form can finish showing;
                // the check stops here if the form was closed or lost its handle during the wait.
                await System.Threading.Tasks.Task.Delay(100);
                if (this.IsDisposed || !this.IsHandleCreated) return;
                if (_modoSoloLectura)
                {
                    MostrarAvisoSoloLectura();
                    return;
                }
                await BuscarServidoresConProgresoAsync();
            };
        }

        /// <summary>
        /// Actualiza el estado de los botones según el contenido del campo.
        /// </summary>
        private void ActualizarEstadoBotones()
        {
            // Whitespace-only text counts as empty, matching the Trim and empty check in
            // btnGuardar_Click.
            btnGuardar.Enabled = !string.IsNullOrWhiteSpace(cboServidor.Text);
        }

        /// <summary>
        /// Aplica la política comercial cuando Bradavel entregó una lista multi-perfil protegida.
        /// El cliente puede ver la configuración actual, pero no cambiarla.
        /// </summary>
        void AplicarModoSoloLectura()
        {
            // The combo, Save and Search are disabled; Cancel stays usable so the dialog can still
            // be closed.
            cboServidor.Enabled = false;
            btnGuardar.Enabled = false;
            btnBuscar.Enabled = false;
        }

        /// <summary>
        /// Explica por qué no se puede editar esta configuración.
        /// </summary>
        void MostrarAvisoSoloLectura()
        {
            FrmMensaje.Mostrar(
                this,
                MensajeConfig.Crear()
                    .ConTitulo("Configuración Multi-Empresa - Bradavel")
                    .ConMensaje("Este equipo tiene configuración multi-empresa administrada por Soporte Bradavel. Este formulario queda en solo lectura.")
                    .ComoAdvertencia()
                    .ConBotones(BotonesMensaje.OK)
                    .ConAnchoMaximo(480));
        }

        /// <summary>
        /// Carga las imágenes de ayuda desde el archivo .resx compilado.
        /// </summary>
        private void CargarImagenesAyuda()
        {
            // Any exception while loading the embedded images is swallowed; if it happens before
            // the Click handlers are attached, the pictures stay blank and are not clickable.
            try
            {
                // Cargar imágenes desde resources (incrustadas en el .resx)
                picPaso1.Image = Properties.Resources.AyudaPaso1_ClickDerecho;
                picPaso2.Image = Properties.Resources.AyudaPaso2_NombreEquipo;

                // Configurar cursor de mano y click para ampliar
                picPaso1.Cursor = Cursors.Hand;
                picPaso2.Cursor = Cursors.Hand;
                
                // The lambdas read Image at click time, and MostrarImagenAmpliada returns at once
                // if it is null.
                picPaso1.Click += (s, e) => MostrarImagenAmpliada(picPaso1.Image, "Paso 1: Clic derecho en el botón de Windows → Sistema");
                picPaso2.Click += (s, e) => MostrarImagenAmpliada(picPaso2.Image, "Paso 2: Nombre del dispositivo");
            }
            catch
            {
                // Si hay algún error, simplemente no muestra las imágenes
                // El usuario aún puede buscar manualmente
            }
        }

        /// <summary>
        /// Muestra una imagen en tamaño grande para mejor visualización.
        /// </summary>
        private void MostrarImagenAmpliada(Image imagen, string titulo)
        {
            // Guards against a click on a picture whose image failed to load.
            if (imagen == null) return;
            
            // Crear ventana para mostrar imagen más grande
            using (Form frmVisor = new Form())
            {
                frmVisor.Text = titulo + " - Bradavel";
                frmVisor.StartPosition = FormStartPosition.CenterScreen;
                frmVisor.BackColor = Color.White;
                frmVisor.FormBorderStyle = FormBorderStyle.Sizable;
                frmVisor.MaximizeBox = true;
                frmVisor.MinimizeBox = false;
                // KeyPreview lets the viewer's KeyDown see Escape even when the PictureBox or
                // label has focus.
                frmVisor.KeyPreview = true;
                
                // Tamaño inicial: ocupar gran parte de la pantalla
                int anchoMaximo = (int)(Screen.PrimaryScreen.WorkingArea.Width * 0.8);
                int altoMaximo = (int)(Screen.PrimaryScreen.WorkingArea.Height * 0.8);
                
                int anchoVentana = Math.Min(imagen.Width + 40, anchoMaximo);
                int altoVentana = Math.Min(imagen.Height + 80, altoMaximo);
                
                frmVisor.Size = new Size(anchoVentana, altoVentana);
                
                PictureBox picVisor = new PictureBox();
                picVisor.Image = imagen;
                picVisor.SizeMode = PictureBoxSizeMode.Zoom;
                picVisor.Dock = DockStyle.Fill;
                picVisor.BackColor = Color.White;
                
                Label lblInfo = new Label();
                lblInfo.Text = "Presione ESC o cierre la ventana para volver";
                lblInfo.Dock = DockStyle.Bottom;
                lblInfo.Height = 30;
                lblInfo.TextAlign = ContentAlignment.MiddleCenter;
                lblInfo.ForeColor = Color.Gray;
                lblInfo.Font = new Font("Segoe UI", 9);
                
                // Docking is laid out from the last-added control back, so the label added second
                // takes the bottom 30 pixels and the picture fills what remains.
                frmVisor.Controls.Add(picVisor);
                frmVisor.Controls.Add(lblInfo);
                
                // Permitir cerrar con ESC
                frmVisor.KeyDown += (s, e) => { if (e.KeyCode == Keys.Escape) frmVisor.Close(); };
                
                // Modal and owned by this form; the using block disposes the viewer and its child
                // controls once it closes.
                frmVisor.ShowDialog(this);
            }
        }

        #region Panel de Ayuda

        /// <summary>
        /// Muestra el panel de ayuda con el tutorial paso a paso.
        /// </summary>
        private void MostrarPanelAyuda()
        {
            // Returns early when the panel is already visible, so the form is not resized or
            // re-centered again.
            if (_ayudaVisible) return;
            
            _ayudaVisible = true;
            pnlAyuda.Visible = true;
            
            // Ajustar altura y centrar en pantalla
            this.Height = ALTO_CON_AYUDA;
            this.CenterToScreen();
        }

        /// <summary>
        /// Oculta el panel de ayuda.
        /// </summary>
        private void OcultarPanelAyuda()
        {
            // Returns early when the panel is already hidden.
            if (!_ayudaVisible) return;
            
            _ayudaVisible = false;
            pnlAyuda.Visible = false;
            
            // Ajustar altura y centrar en pantalla
            this.Height = ALTO_NORMAL;
            this.CenterToScreen();
        }

        #endregion

        #region Búsqueda de Servidores

        /// <summary>
        /// async void event handler; BuscarServidoresConProgresoAsync catches its own exceptions,
        /// so none escape to the message loop.
        /// </summary>
        private async void btnBuscar_Click(object sender, EventArgs e)
        {
            await BuscarServidoresConProgresoAsync();
        }

        /// <summary>
        /// Busca servidores con diálogo de progreso.
        /// </summary>
        private async System.Threading.Tasks.Task BuscarServidoresConProgresoAsync()
        {
            // Deshabilitar controles durante la búsqueda
            this.Enabled = false;

            // The whole form is disabled from just before this point until the finally block,
            // which blocks re-entry through buttons or keys while the search runs.
            var config = ProgresoConfig.Crear()
                .ConTitulo("Buscando Base de Datos de Bradavel en sus Computadores")
                .ConMensaje("Buscando...")
                .ConDetalle("Esto puede tardar unos segundos, por favor espere.")
                .ConIcono(IconoAnimado.Buscando)
                .ConTema(TemaProgreso.Principal)
                .ConEstilo(EstiloBarraProgreso.Marquesina)
                .NoCancelable()
                .CerrandoAlFinalizar(300);

            // Assigned only inside the try block, and read only after EjecutarAsync has returned
            // normally.
            List<string> servidores;

            try
            {
                // The progress dialog is owned by this form and disposed once EjecutarAsync
                // completes, before the results are applied.
                using (var frmProgreso = new FrmProgreso(config))
                {
                    frmProgreso.Owner = this;

                    servidores = await frmProgreso.EjecutarAsync(async (reporter, token) =>
                    {
                        reporter.ReportarProgreso(-1, "Buscando...");

                        await System.Threading.Tasks.Task.Delay(200);

                        var resultado = await BuscarServidoresAsync();

                        reporter.ReportarProgreso(-1, $"Se encontraron {resultado.Count} computador(es)");

                        return resultado;
                    });
                }

                // The form may have been closed while the search was awaited; no control is
                // touched in that case.
                if (this.IsDisposed || !this.IsHandleCreated) return;

                // Limpiar lista anterior y agregar nuevos servidores
                cboServidor.Items.Clear();

                if (servidores != null && servidores.Count > 0)
                {
                    foreach (var servidor in servidores)
                    {
                        cboServidor.Items.Add(servidor);
                    }
                    lblEstado.Text = string.Format(MSG_ENCONTRADOS, servidores.Count);
                    lblEstado.ForeColor = BradavelTheme.LegalStrong;

                    // Seleccionar el primero si no hay ninguno escrito
                    if (cboServidor.Items.Count > 0 && string.IsNullOrEmpty(cboServidor.Text))
                    {
                        cboServidor.SelectedIndex = 0;
                    }

                    // Ocultar ayuda si ya encontró
                    OcultarPanelAyuda();
                }
                else
                {
                    // Also reached when both lookups failed, because BuscarServidoresAsync
                    // swallows their exceptions and returns an empty list instead of throwing.
                    lblEstado.Text = MSG_NO_ENCONTRADOS;
                    lblEstado.ForeColor = Color.FromArgb(180, 120, 0);

                    // Mostrar ayuda
                    MostrarPanelAyuda();
                }
            }
            catch (Exception ex)
            {
                // Exceptions reaching here come from the progress dialog or the UI updates, not
                // from the registry or network lookups, which are caught inside the worker.
                if (this.IsDisposed || !this.IsHandleCreated) return;

                lblEstado.Text = "❌ Ocurrió un error al buscar computadores.\nEscriba el nombre manualmente o contacte a soporte técnico.";
                lblEstado.ForeColor = Color.FromArgb(198, 40, 40);

                FrmMensaje.Error(
                    this,
                    "Ocurrió un error al buscar computadores disponibles.\n\nPuede escribir el nombre del computador manualmente si lo conoce.",
                    ex.Message,
                    "Error al Buscar - Bradavel");

                // Mostrar ayuda también en caso de error
                MostrarPanelAyuda();
            }
            finally
            {
                // Rehabilitar controles
                if (!this.IsDisposed && this.IsHandleCreated)
                {
                    this.Enabled = true;
                    ActualizarEstadoBotones();
                    // Focus returns to the combo so the user can pick an entry or type a name
                    // right away.
                    cboServidor.Focus();
                }
            }
        }

        /// <summary>
        /// Busca instancias de SQL Server disponibles en el equipo y la red.
        /// Se ejecuta en un hilo separado para evitar congelar la interfaz.
        /// </summary>
        private System.Threading.Tasks.Task<List<string>> BuscarServidoresAsync()
        {
            // Runs on a thread-pool thread, so only local data is touched here; the result is
            // applied to controls back on the UI thread after the await.
            return System.Threading.Tasks.Task.Run(() =>
            {
                // Case-insensitive set, so the same instance found by both lookups is listed once;
                // for example "PC01\SQLEXPRESS" from the registry and "pc01\SQLEXPRESS" from the
                // network give one entry, keeping the first spelling added.
                var servidores = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                string nombreEquipo = Environment.MachineName;

                // Buscar instancias locales en el registro SIEMPRE (rápido)
                try
                {
                    // Opens the 64-bit registry view so the SQL Server instance list is read from
                    // the native hive even when this process runs as 32-bit.
                    using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                    using (var key = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL"))
                    {
                        if (key != null)
                        {
                            foreach (var instanceName in key.GetValueNames())
                            {
                                // The value names are instance names; the default instance
                                // MSSQLSERVER is addressed by the machine name alone, and any
                                // other as MACHINE\INSTANCE, e.g. "PC01\SQLEXPRESS".
                                if (instanceName.Equals("MSSQLSERVER", StringComparison.OrdinalIgnoreCase))
                                {
                                    servidores.Add(nombreEquipo);
                                }
                                else
                                {
                                    servidores.Add($"{nombreEquipo}\\{instanceName}");
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // Si falla la búsqueda local, continuar
                }

                // Buscar servidores en la red (puede tardar)
                try
                {
                    // Network enumeration can take several seconds; any failure here leaves only
                    // the entries already found in the registry.
                    System.Data.DataTable dt = SqlDataSourceEnumerator.Instance.GetDataSources();

                    foreach (System.Data.DataRow row in dt.Rows)
                    {
                        // A missing or DBNull cell becomes an empty string; rows without a server
                        // name are skipped, and rows without an instance name give the bare server
                        // name.
                        string serverName = row["ServerName"]?.ToString() ?? "";
                        string instanceName = row["InstanceName"]?.ToString() ?? "";

                        if (!string.IsNullOrEmpty(serverName))
                        {
                            string nombreCompleto = string.IsNullOrEmpty(instanceName)
                                ? serverName
                                : $"{serverName}\\{instanceName}";

                            servidores.Add(nombreCompleto);
                        }
                    }
                }
                catch
                {
                    // Si falla la búsqueda en red, usar solo locales
                }

                // Ordenar alfabéticamente
                var listaOrdenada = new List<string>(servidores);
                // Sorted with the default string comparer, after duplicates were removed with the
                // ordinal ignore-case rule.
                listaOrdenada.Sort();

                return listaOrdenada;
            });
        }

        #endregion

        #region Validación y Guardado

        /// <summary>
        /// async void handler: validates input, tests the connection on a worker thread, then saves
        /// only if the test passed and closes with OK only if saving succeeded.
        /// </summary>
        private async void btnGuardar_Click(object sender, EventArgs e)
        {
            // The trimmed text is used for the empty check, the connection test and the saved
            // value, so leading or trailing spaces never reach the configuration.
            string servidor = cboServidor.Text.Trim();

            // Validar que haya un servidor
            if (string.IsNullOrEmpty(servidor))
            {
                FrmMensaje.Advertencia(
                    this,
                    "Por favor seleccione o escriba el nombre del computador donde están los datos de su empresa.",
                    "Información Requerida - Bradavel");
                // Returns before the form is disabled, so no finally block is involved on this
                // path.
                cboServidor.Focus();
                return;
            }

            // Deshabilitar controles durante la validación
            this.Enabled = false;

            // The target name is shown in the progress detail so the user sees which computer is
            // being tried.
            var config = ProgresoConfig.Crear()
                .ConTitulo("Verificando Conexión")
                .ConMensaje("Comprobando acceso a los datos de su empresa...")
                .ConDetalle($"Conectando con: {servidor}")
                .ConIcono(IconoAnimado.Cargando)
                .ConTema(TemaProgreso.Principal)
                .ConEstilo(EstiloBarraProgreso.Marquesina)
                .NoCancelable()
                .CerrandoAlFinalizar(300);

            ResultadoConexion resultado;

            try
            {
                using (var frmProgreso = new FrmProgreso(config))
                {
                    frmProgreso.Owner = this;

                    // The token is not used; the dialog is configured with NoCancelable, so the
                    // test runs until it returns.
                    resultado = await frmProgreso.EjecutarAsync(async (reporter, token) =>
                    {
                        reporter.ReportarProgreso(-1, "Estableciendo conexión...");

                        var res = await ValidarConexionAsync(servidor);

                        if (res.Exitoso)
                        {
                            reporter.ReportarProgreso(-1, "¡Conexión exitosa!");
                        }

                        return res;
                    });
                }

                // Stops without touching controls if the form was closed while the test ran.
                if (this.IsDisposed || !this.IsHandleCreated) return;

                // ValidarConexionAsync returns a non-null result on every path, so this branch
                // covers a null coming back from FrmProgreso.EjecutarAsync.
                if (resultado == null)
                {
                    lblEstado.Text = MSG_ERROR_CONEXION;
                    lblEstado.ForeColor = Color.FromArgb(198, 40, 40);

                    FrmMensaje.Error(
                        this,
                        "No se pudo verificar la conexión con el computador seleccionado.\n\nPor favor intente nuevamente.",
                        null,
                        "Error de Conexión - Bradavel");
                    return;
                }

                // A failed test shows the driver's message as the technical detail and opens the
                // help panel; nothing is saved.
                if (!resultado.Exitoso)
                {
                    lblEstado.Text = MSG_ERROR_CONEXION;
                    lblEstado.ForeColor = Color.FromArgb(198, 40, 40);

                    var configMensaje = MensajeConfig.Crear()
                        .ConTitulo("Error de Conexión - Bradavel")
                        .ConMensaje("No se pudo conectar con el computador seleccionado.")
                        .ConDetalle(
                            "Posibles causas:\n" +
                            "• El computador está apagado o no está en la red\n" +
                            "• El nombre del computador es incorrecto\n" +
                            "• Los datos de Bradavel no están instalados en ese computador\n" +
                            "• El firewall está bloqueando la conexión\n\n" +
                            "Si el problema persiste, tome una foto de esta pantalla y envíela a soporte técnico.")
                        .ConDetalleTecnico(resultado.Mensaje)
                        .MostrandoDetalleTecnico()
                        .ComoError()
                        .ConBotones(BotonesMensaje.OK);

                    FrmMensaje.Mostrar(this, configMensaje);
                    MostrarPanelAyuda();
                    return;
                }

                // Guardar configuración
                bool guardadoExitoso = ConfiguracionConexion.GuardarServidor(servidor);

                // Reached only after a successful test; the file path from ConfiguracionConexion
                // is shown so the write location can be checked.
                if (!guardadoExitoso)
                {
                    lblEstado.Text = "❌ Error al guardar la configuración.";
                    lblEstado.ForeColor = Color.FromArgb(198, 40, 40);

                    var configMensaje = MensajeConfig.Crear()
                        .ConTitulo("Error al Guardar - Bradavel")
                        .ConMensaje("La conexión con el computador fue exitosa, pero no se pudo guardar la configuración.")
                        .ConDetalle(
                            "Posibles causas:\n" +
                            "• No hay permisos para escribir en la carpeta de configuración\n" +
                            "• El disco está lleno\n" +
                            "• Antivirus bloqueando la escritura\n\n" +
                            "Por favor tome una foto de esta pantalla y envíela a soporte técnico.")
                        .ConDetalleTecnico($"Ruta del archivo: {ConfiguracionConexion.ObtenerRutaArchivo()}")
                        .MostrandoDetalleTecnico()
                        .ComoError()
                        .ConBotones(BotonesMensaje.OK);

                    FrmMensaje.Mostrar(this, configMensaje);
                    return;
                }

                lblEstado.Text = MSG_CONEXION_EXITOSA;
                lblEstado.ForeColor = BradavelTheme.LegalStrong;

                FrmMensaje.Exito(
                    this,
                    "¡Configuración guardada correctamente!\n\nBradavel ya sabe dónde encontrar los datos de su empresa.",
                    "Configuración Exitosa - Bradavel");

                // Setting DialogResult before Close lets the caller of ShowDialog tell a saved
                // configuration from a cancel.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                // Catches failures from the progress dialog, GuardarServidor or the message
                // dialogs; the status label reports a save error in all of these cases.
                if (this.IsDisposed || !this.IsHandleCreated) return;

                lblEstado.Text = "❌ Error inesperado al guardar la configuración.";
                lblEstado.ForeColor = Color.FromArgb(198, 40, 40);

                FrmMensaje.Error(
                    this,
                    "Ocurrió un error inesperado al guardar la configuración.\n\nPor favor intente nuevamente o contacte a soporte técnico.",
                    ex.Message,
                    "Error - Bradavel");
            }
            finally
            {
                // Rehabilitar controles
                if (!this.IsDisposed && this.IsHandleCreated)
                {
                    // Runs also after the successful Close above; the guard skips the UI updates
                    // if the form is already disposed or has no handle.
                    this.Enabled = true;
                    ActualizarEstadoBotones();
                }
            }
        }

        /// <summary>
        /// Valida que el servidor sea alcanzable y que tenga la base de datos de Bradavel.
        /// Se ejecuta en un hilo separado.
        /// </summary>
        private System.Threading.Tasks.Task<ResultadoConexion> ValidarConexionAsync(string servidor)
        {
            // Open and ExecuteScalar block, so they run on a thread-pool thread; every path
            // returns a ResultadoConexion instead of throwing.
            return System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    // Construir cadena de conexión con el servidor seleccionado
                    string connectionString = ConfiguracionConexion.ConstruirConnectionString(servidor);

                    // Treated as an invalid server name when ConfiguracionConexion cannot build a
                    // connection string for it.
                    if (string.IsNullOrEmpty(connectionString))
                    {
                        return new ResultadoConexion
                        {
                            Exitoso = false,
                            Mensaje = "No se pudo generar la cadena de conexión. Servidor inválido."
                        };
                    }

                    // Intentar conectar brevemente
                    using (var conn = new SqlConnection(connectionString))
                    {
                        // Timeouts, credentials and the target database all come from the
                        // connection string built by ConfiguracionConexion.
                        conn.Open();

                        // Verificar que podemos hacer una consulta simple
                        using (var cmd = new SqlCommand("SELECT 1", conn))
                        {
                            // The returned value is discarded; success only shows that a command
                            // runs on the opened connection.
                            _ = cmd.ExecuteScalar();
                        }

                        return new ResultadoConexion
                        {
                            Exitoso = true,
                            Mensaje = ""
                        };
                    }
                }
                catch (SqlException ex)
                {
                    // SQL errors and any other exception produce the same failed result, each
                    // carrying its message for the technical detail.
                    return new ResultadoConexion
                    {
                        Exitoso = false,
                        Mensaje = ex.Message
                    };
                }
                catch (Exception ex)
                {
                    return new ResultadoConexion
                    {
                        Exitoso = false,
                        Mensaje = ex.Message
                    };
                }
            });
        }

        #endregion

        #region Clase interna para resultado de conexión

        /// <summary>
        /// Carries the connection test outcome from the worker thread back to btnGuardar_Click;
        /// Mensaje is empty on success.
        /// </summary>
        private class ResultadoConexion
        {
            public bool Exitoso { get; set; }
            public string Mensaje { get; set; } = "";
        }

        #endregion

        #region Eventos del Formulario

        private void btnCancelar_Click(object sender, EventArgs e)
        {
            // Cancel closes the dialog without saving anything.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Receives keys before the focused control because KeyPreview is set; while the form is
        /// disabled during an operation, these shortcuts do not fire.
        /// </summary>
        private void FrmConfigurarServidor_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape cancels the dialog and marks the key handled.
            if (e.KeyCode == Keys.Escape)
            {
                btnCancelar_Click(sender, e);
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Enter && btnGuardar.Enabled)
            {
                // Enter saves only when btnGuardar is enabled, which excludes empty text and
                // read-only mode; the async void call returns at its first await.
                btnGuardar_Click(sender, e);
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.F5 && btnBuscar.Enabled)
            {
                // F5 para buscar de nuevo
                btnBuscar_Click(sender, e);
                // F5 is ignored in read-only mode because btnBuscar is disabled there.
                e.Handled = true;
            }
        }

        #endregion

        #region Diseño del Formulario

        /// <summary>
        /// Releases the components container when it exists, then lets the base Form dispose its
        /// controls.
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
        /// Builds a three-row root table: a title row fixed at 48, the settings group filling the
        /// middle, and a 60-pixel row for the buttons. The status panel stacks lblEstado at the top
        /// over the hidden help panel, whose fixed rows add up to 35+30+30+200+30+180+60 = 565
        /// pixels, which is why that panel is set to AutoScroll. AcceptButton and CancelButton map
        /// Enter and Escape to Save and Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.layoutRoot = new TableLayoutPanel();
            this.lblTitulo = new Label();
            this.grpConfiguracion = new GroupBox();
            this.tblConfiguracion = new TableLayoutPanel();
            this.lblDescripcion = new Label();
            this.lblServidor = new Label();
            this.pnlServidor = new TableLayoutPanel();
            this.cboServidor = new ComboBox();
            this.btnBuscar = new Button();
            this.pnlEstado = new Panel();
            this.lblEstado = new Label();
            this.panelBottom = new TableLayoutPanel();
            this.btnGuardar = new Button();
            this.btnCancelar = new Button();
            this.pnlAyuda = new Panel();
            this.tblAyuda = new TableLayoutPanel();
            this.lblAyudaTitulo = new Label();
            this.lblInstruccionAmpliar = new Label();
            this.lblPaso1 = new Label();
            this.picPaso1 = new PictureBox();
            this.lblPaso2 = new Label();
            this.picPaso2 = new PictureBox();
            this.lblContacto = new Label();
            this.layoutRoot.SuspendLayout();
            this.grpConfiguracion.SuspendLayout();
            this.tblConfiguracion.SuspendLayout();
            this.pnlServidor.SuspendLayout();
            this.pnlEstado.SuspendLayout();
            this.panelBottom.SuspendLayout();
            this.pnlAyuda.SuspendLayout();
            this.tblAyuda.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picPaso1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picPaso2)).BeginInit();
            this.SuspendLayout();
            // 
            // layoutRoot
            // 
            this.layoutRoot.BackColor = Color.White;
            this.layoutRoot.ColumnCount = 1;
            this.layoutRoot.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.layoutRoot.Controls.Add(this.lblTitulo, 0, 0);
            this.layoutRoot.Controls.Add(this.grpConfiguracion, 0, 1);
            this.layoutRoot.Controls.Add(this.panelBottom, 0, 2);
            this.layoutRoot.Dock = DockStyle.Fill;
            this.layoutRoot.Location = new Point(0, 0);
            this.layoutRoot.Name = "layoutRoot";
            this.layoutRoot.Padding = new Padding(12, 8, 12, 6);
            this.layoutRoot.RowCount = 3;
            this.layoutRoot.RowStyles.Add(new RowStyle(SizeType.Absolute, 48F));
            this.layoutRoot.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.layoutRoot.RowStyles.Add(new RowStyle(SizeType.Absolute, 60F));
            this.layoutRoot.Size = new Size(534, ALTO_NORMAL);
            this.layoutRoot.TabIndex = 0;
            // 
            // lblTitulo
            // 
            this.lblTitulo.AutoSize = true;
            this.lblTitulo.Dock = DockStyle.Fill;
            this.lblTitulo.Font = new Font("Segoe UI", 16F, FontStyle.Bold);
            this.lblTitulo.ForeColor = Color.FromArgb(18, 67, 25);
            this.lblTitulo.Location = new Point(12, 8);
            this.lblTitulo.Margin = new Padding(0);
            this.lblTitulo.Name = "lblTitulo";
            this.lblTitulo.Size = new Size(510, 48);
            this.lblTitulo.TabIndex = 100;
            this.lblTitulo.Text = "BÚSQUEDA DE BASE DE DATOS DE BRADAVEL";
            this.lblTitulo.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // grpConfiguracion
            // 
            this.grpConfiguracion.Controls.Add(this.tblConfiguracion);
            this.grpConfiguracion.Dock = DockStyle.Fill;
            this.grpConfiguracion.Font = new Font("Segoe UI", 9.5F);
            this.grpConfiguracion.ForeColor = Color.FromArgb(18, 67, 25);
            this.grpConfiguracion.Location = new Point(15, 59);
            this.grpConfiguracion.Name = "grpConfiguracion";
            this.grpConfiguracion.Padding = new Padding(12);
            this.grpConfiguracion.Size = new Size(504, 273);
            this.grpConfiguracion.TabIndex = 0;
            this.grpConfiguracion.TabStop = false;
            this.grpConfiguracion.Text = "Ubicación de los Datos de su Empresa";
            // 
            // tblConfiguracion
            // 
            this.tblConfiguracion.ColumnCount = 1;
            this.tblConfiguracion.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tblConfiguracion.Controls.Add(this.lblDescripcion, 0, 0);
            this.tblConfiguracion.Controls.Add(this.lblServidor, 0, 1);
            this.tblConfiguracion.Controls.Add(this.pnlServidor, 0, 2);
            this.tblConfiguracion.Controls.Add(this.pnlEstado, 0, 3);
            this.tblConfiguracion.Dock = DockStyle.Fill;
            this.tblConfiguracion.Location = new Point(12, 28);
            this.tblConfiguracion.Name = "tblConfiguracion";
            this.tblConfiguracion.RowCount = 4;
            this.tblConfiguracion.RowStyles.Add(new RowStyle(SizeType.Absolute, 70F));
            this.tblConfiguracion.RowStyles.Add(new RowStyle(SizeType.Absolute, 28F));
            this.tblConfiguracion.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            this.tblConfiguracion.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tblConfiguracion.Size = new Size(480, 233);
            this.tblConfiguracion.TabIndex = 0;
            // 
            // lblDescripcion
            // 
            this.lblDescripcion.Dock = DockStyle.Fill;
            this.lblDescripcion.Font = new Font("Segoe UI", 9.5F);
            this.lblDescripcion.ForeColor = Color.FromArgb(64, 64, 64);
            this.lblDescripcion.Location = new Point(3, 0);
            this.lblDescripcion.Name = "lblDescripcion";
            this.lblDescripcion.Size = new Size(474, 70);
            this.lblDescripcion.TabIndex = 0;
            this.lblDescripcion.Text = "Bradavel necesita saber dónde están guardados los datos de su empresa (productos, clientes, facturas, etc). Por favor seleccione el computador donde se encuentran estos datos:";
            // 
            // lblServidor
            // 
            this.lblServidor.AutoSize = true;
            this.lblServidor.Dock = DockStyle.Fill;
            this.lblServidor.Font = new Font("Segoe UI", 9.75F, FontStyle.Bold);
            this.lblServidor.ForeColor = Color.FromArgb(18, 67, 25);
            this.lblServidor.Location = new Point(3, 70);
            this.lblServidor.Name = "lblServidor";
            this.lblServidor.Size = new Size(474, 28);
            this.lblServidor.TabIndex = 1;
            this.lblServidor.Text = "Computador con los datos:";
            this.lblServidor.TextAlign = ContentAlignment.BottomLeft;
            // 
            // pnlServidor
            // 
            this.pnlServidor.ColumnCount = 2;
            this.pnlServidor.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.pnlServidor.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 120F));
            this.pnlServidor.Controls.Add(this.cboServidor, 0, 0);
            this.pnlServidor.Controls.Add(this.btnBuscar, 1, 0);
            this.pnlServidor.Dock = DockStyle.Fill;
            this.pnlServidor.Location = new Point(0, 98);
            this.pnlServidor.Margin = new Padding(0);
            this.pnlServidor.Name = "pnlServidor";
            this.pnlServidor.RowCount = 1;
            this.pnlServidor.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.pnlServidor.Size = new Size(480, 40);
            this.pnlServidor.TabIndex = 2;
            // 
            // cboServidor
            // 
            this.cboServidor.Dock = DockStyle.Fill;
            this.cboServidor.Font = new Font("Segoe UI", 11F);
            this.cboServidor.FormattingEnabled = true;
            this.cboServidor.Location = new Point(3, 5);
            this.cboServidor.Margin = new Padding(3, 5, 3, 3);
            this.cboServidor.Name = "cboServidor";
            this.cboServidor.Size = new Size(354, 28);
            this.cboServidor.TabIndex = 0;
            // 
            // btnBuscar
            // 
            this.btnBuscar.Dock = DockStyle.Fill;
            this.btnBuscar.Font = new Font("Segoe UI", 9.5F, FontStyle.Bold);
            this.btnBuscar.Location = new Point(363, 3);
            this.btnBuscar.Name = "btnBuscar";
            this.btnBuscar.Size = new Size(114, 34);
            this.btnBuscar.TabIndex = 1;
            this.btnBuscar.Text = "Buscar";
            this.btnBuscar.UseVisualStyleBackColor = true;
            this.btnBuscar.Click += new EventHandler(this.btnBuscar_Click);
            // 
            // pnlEstado
            // 
            this.pnlEstado.Controls.Add(this.pnlAyuda);
            this.pnlEstado.Controls.Add(this.lblEstado);
            this.pnlEstado.Dock = DockStyle.Fill;
            this.pnlEstado.Location = new Point(3, 141);
            this.pnlEstado.Name = "pnlEstado";
            this.pnlEstado.Size = new Size(474, 89);
            this.pnlEstado.TabIndex = 3;
            // 
            // lblEstado
            // 
            this.lblEstado.Dock = DockStyle.Top;
            this.lblEstado.Font = new Font("Segoe UI", 11F, FontStyle.Bold);
            this.lblEstado.ForeColor = Color.Gray;
            this.lblEstado.Location = new Point(0, 0);
            this.lblEstado.Name = "lblEstado";
            this.lblEstado.Padding = new Padding(0, 5, 0, 5);
            this.lblEstado.Size = new Size(474, 75);
            this.lblEstado.TabIndex = 1;
            this.lblEstado.Text = MSG_INICIAL;
            // 
            // pnlAyuda
            // 
            this.pnlAyuda.AutoScroll = true;
            this.pnlAyuda.Controls.Add(this.tblAyuda);
            this.pnlAyuda.Dock = DockStyle.Fill;
            this.pnlAyuda.Name = "pnlAyuda";
            this.pnlAyuda.Size = new Size(474, 34);
            this.pnlAyuda.TabIndex = 2;
            this.pnlAyuda.Visible = false;
            // 
            // tblAyuda
            // 
            this.tblAyuda.AutoSize = true;
            this.tblAyuda.ColumnCount = 1;
            this.tblAyuda.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tblAyuda.Controls.Add(this.lblAyudaTitulo, 0, 0);
            this.tblAyuda.Controls.Add(this.lblInstruccionAmpliar, 0, 1);
            this.tblAyuda.Controls.Add(this.lblPaso1, 0, 2);
            this.tblAyuda.Controls.Add(this.picPaso1, 0, 3);
            this.tblAyuda.Controls.Add(this.lblPaso2, 0, 4);
            this.tblAyuda.Controls.Add(this.picPaso2, 0, 5);
            this.tblAyuda.Controls.Add(this.lblContacto, 0, 6);
            this.tblAyuda.Dock = DockStyle.Top;
            this.tblAyuda.Location = new Point(0, 0);
            this.tblAyuda.Name = "tblAyuda";
            this.tblAyuda.RowCount = 7;
            this.tblAyuda.RowStyles.Add(new RowStyle(SizeType.Absolute, 35F));
            this.tblAyuda.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            this.tblAyuda.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            this.tblAyuda.RowStyles.Add(new RowStyle(SizeType.Absolute, 200F));
            this.tblAyuda.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            this.tblAyuda.RowStyles.Add(new RowStyle(SizeType.Absolute, 180F));
            this.tblAyuda.RowStyles.Add(new RowStyle(SizeType.Absolute, 60F));
            this.tblAyuda.Size = new Size(474, 565);
            this.tblAyuda.TabIndex = 0;
            // 
            // lblAyudaTitulo
            // 
            this.lblAyudaTitulo.Dock = DockStyle.Fill;
            this.lblAyudaTitulo.Font = new Font("Segoe UI", 11F, FontStyle.Bold);
            this.lblAyudaTitulo.ForeColor = Color.FromArgb(18, 67, 25);
            this.lblAyudaTitulo.Location = new Point(3, 0);
            this.lblAyudaTitulo.Name = "lblAyudaTitulo";
            this.lblAyudaTitulo.Size = new Size(468, 35);
            this.lblAyudaTitulo.TabIndex = 0;
            this.lblAyudaTitulo.Text = "📖 Cómo encontrar el nombre del computador servidor:";
            this.lblAyudaTitulo.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // lblInstruccionAmpliar
            // 
            this.lblInstruccionAmpliar.BackColor = Color.FromArgb(227, 242, 253);
            this.lblInstruccionAmpliar.Dock = DockStyle.Fill;
            this.lblInstruccionAmpliar.Font = new Font("Segoe UI", 9.5F, FontStyle.Bold);
            this.lblInstruccionAmpliar.ForeColor = Color.FromArgb(21, 101, 192);
            this.lblInstruccionAmpliar.Location = new Point(3, 35);
            this.lblInstruccionAmpliar.Name = "lblInstruccionAmpliar";
            this.lblInstruccionAmpliar.Padding = new Padding(5, 0, 0, 0);
            this.lblInstruccionAmpliar.Size = new Size(468, 30);
            this.lblInstruccionAmpliar.TabIndex = 10;
            this.lblInstruccionAmpliar.Text = "🔍 Haga clic en las imágenes para verlas más grandes";
            this.lblInstruccionAmpliar.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // lblPaso1
            // 
            this.lblPaso1.AutoSize = true;
            this.lblPaso1.Dock = DockStyle.Fill;
            this.lblPaso1.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            this.lblPaso1.ForeColor = Color.FromArgb(64, 64, 64);
            this.lblPaso1.Location = new Point(3, 65);
            this.lblPaso1.Name = "lblPaso1";
            this.lblPaso1.Size = new Size(468, 30);
            this.lblPaso1.TabIndex = 1;
            this.lblPaso1.Text = "Paso 1: Clic derecho en el botón de Windows → Sistema";
            this.lblPaso1.TextAlign = ContentAlignment.BottomLeft;
            // 
            // picPaso1
            // 
            this.picPaso1.BorderStyle = BorderStyle.FixedSingle;
            this.picPaso1.Dock = DockStyle.Fill;
            this.picPaso1.Location = new Point(3, 98);
            this.picPaso1.Name = "picPaso1";
            this.picPaso1.Size = new Size(468, 194);
            this.picPaso1.SizeMode = PictureBoxSizeMode.Zoom;
            this.picPaso1.TabIndex = 2;
            this.picPaso1.TabStop = false;
            // 
            // lblPaso2
            // 
            this.lblPaso2.AutoSize = true;
            this.lblPaso2.Dock = DockStyle.Fill;
            this.lblPaso2.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            this.lblPaso2.ForeColor = Color.FromArgb(64, 64, 64);
            this.lblPaso2.Location = new Point(3, 298);
            this.lblPaso2.Name = "lblPaso2";
            this.lblPaso2.Size = new Size(468, 30);
            this.lblPaso2.TabIndex = 3;
            this.lblPaso2.Text = "Paso 2: Busque \"Nombre del dispositivo\" y escríbalo arriba";
            this.lblPaso2.TextAlign = ContentAlignment.BottomLeft;
            // 
            // picPaso2
            // 
            this.picPaso2.BorderStyle = BorderStyle.FixedSingle;
            this.picPaso2.Dock = DockStyle.Fill;
            this.picPaso2.Location = new Point(3, 328);
            this.picPaso2.Name = "picPaso2";
            this.picPaso2.Size = new Size(468, 174);
            this.picPaso2.SizeMode = PictureBoxSizeMode.Zoom;
            this.picPaso2.TabIndex = 4;
            this.picPaso2.TabStop = false;
            // 
            // lblContacto
            // 
            this.lblContacto.Dock = DockStyle.Fill;
            this.lblContacto.Font = new Font("Segoe UI", 10F);
            this.lblContacto.ForeColor = Color.FromArgb(0, 100, 0);
            this.lblContacto.Location = new Point(3, 508);
            this.lblContacto.Name = "lblContacto";
            this.lblContacto.Size = new Size(468, 60);
            this.lblContacto.TabIndex = 5;
            this.lblContacto.Text = "💬 ¿Necesita ayuda? Contáctenos por WhatsApp: 555-010-0199";
            this.lblContacto.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // panelBottom
            // 
            this.panelBottom.ColumnCount = 3;
            this.panelBottom.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.panelBottom.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 140F));
            this.panelBottom.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 140F));
            this.panelBottom.Controls.Add(this.btnGuardar, 1, 0);
            this.panelBottom.Controls.Add(this.btnCancelar, 2, 0);
            this.panelBottom.Dock = DockStyle.Fill;
            this.panelBottom.Location = new Point(15, 338);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.RowCount = 1;
            this.panelBottom.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.panelBottom.Size = new Size(504, 54);
            this.panelBottom.TabIndex = 1;
            // 
            // btnGuardar
            // 
            this.btnGuardar.Dock = DockStyle.Fill;
            this.btnGuardar.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            this.btnGuardar.Location = new Point(227, 6);
            this.btnGuardar.Margin = new Padding(3, 6, 6, 6);
            this.btnGuardar.Name = "btnGuardar";
            this.btnGuardar.Size = new Size(131, 42);
            this.btnGuardar.TabIndex = 0;
            this.btnGuardar.Text = "Guardar";
            this.btnGuardar.UseVisualStyleBackColor = true;
            this.btnGuardar.Click += new EventHandler(this.btnGuardar_Click);
            // 
            // btnCancelar
            // 
            this.btnCancelar.Dock = DockStyle.Fill;
            this.btnCancelar.Font = new Font("Segoe UI", 10F);
            this.btnCancelar.Location = new Point(370, 6);
            this.btnCancelar.Margin = new Padding(6, 6, 3, 6);
            this.btnCancelar.Name = "btnCancelar";
            this.btnCancelar.Size = new Size(131, 42);
            this.btnCancelar.TabIndex = 1;
            this.btnCancelar.Text = "Cancelar";
            this.btnCancelar.UseVisualStyleBackColor = true;
            this.btnCancelar.Click += new EventHandler(this.btnCancelar_Click);
            // 
            // FrmConfigurarServidor
            // 
            this.AcceptButton = this.btnGuardar;
            this.AutoScaleDimensions = new SizeF(8F, 20F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.CancelButton = this.btnCancelar;
            this.ClientSize = new Size(534, ALTO_NORMAL);
            this.Controls.Add(this.layoutRoot);
            this.Font = new Font("Segoe UI", 9F);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmConfigurarServidor";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Bradavel - Búsqueda de Base de Datos de Bradavel";
            this.KeyDown += new KeyEventHandler(this.FrmConfigurarServidor_KeyDown);
            this.layoutRoot.ResumeLayout(false);
            this.layoutRoot.PerformLayout();
            this.grpConfiguracion.ResumeLayout(false);
            this.tblConfiguracion.ResumeLayout(false);
            this.tblConfiguracion.PerformLayout();
            this.pnlServidor.ResumeLayout(false);
            this.pnlEstado.ResumeLayout(false);
            this.panelBottom.ResumeLayout(false);
            this.pnlAyuda.ResumeLayout(false);
            this.pnlAyuda.PerformLayout();
            this.tblAyuda.ResumeLayout(false);
            this.tblAyuda.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picPaso1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picPaso2)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
