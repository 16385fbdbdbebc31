/*
 * Runs the login window in one of two modes chosen once in the constructor. With fewer than two
 * startup businesses, Load runs the pre-login work right away. With two or more, a company combo
 * is shown and that work waits for ENTRAR. The pre-login work reads the company identifier and
 * name, checks the update server, may download and launch an installer or show a purchase offer,
 * and records the version. ENTRAR then checks the user and this computer against the database,
 * fills VariablesGlobales from the user, profile, company and system parameter rows, and warns
 * about resolutions. Finally it hides the login and opens the sales invoice form.
 */
using FacturacionWindows.Formularios;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Logica;
using FacturacionWindows.Services.Actualizacion;
using FacturacionWindows.Models.Actualizacion;
using FacturacionWindows.Config;
using FacturacionWindows.Progreso;
using System.Collections.Generic;

namespace FacturacionWindows
{
    public partial class Login : FormBase
    {
        /// <summary>
        /// Created in VerificarActualizacionesEnInicioAsync and reused by
        /// IniciarProcesoActualizacionAsync. That second method is only reached through the check,
        /// so the download always runs on the service the check built. The field stays null until a
        /// check has run.
        /// </summary>
        private UpdateService _updateService;
        /// <summary>
        /// Taken from Program.NegociosArranque. The combo items are added in this same order, so a
        /// combo index is also an index into this list, and PrepararNegocioSeleccionadoAsync relies
        /// on that.
        /// </summary>
        private readonly List<NegocioConexion> _negocios;
        /// <summary>
        /// True only when the list exists and holds at least two entries. With a null, empty or
        /// one-entry list, the form keeps the designer layout and loads everything in Login_Load.
        /// </summary>
        private readonly bool _esModoMultiNegocio;
        /// <summary>
        /// The list entry whose connection, migrations and pre-login load last finished without
        /// failing. It is compared by reference, so pressing ENTRAR again with the same item skips
        /// the whole preparation. It is null until the first success.
        /// </summary>
        private NegocioConexion _negocioPreparado;
        /// <summary>
        /// Stops btnEntrar_Click from running twice at once. That handler is async void and can be
        /// started by the button, by PerformClick from the Enter key, and in single-business mode
        /// by the password box's Validated event.
        /// </summary>
        private bool _procesandoEntrada;

        public Login()
        {
            InitializeComponent();
            // The login form hides the base form's menu and close button and marks no menu item as
            // active.
            this.MostrarMenu = false;
            this.MostrarBotonCerrar = false;
            this.ItemMenuActivo = MenuItemActivo.Ninguno;

            // The mode is decided here, after InitializeComponent, because
            // ConfigurarModoMultiNegocio moves and shows controls that the designer has just
            // created.
            _negocios = Program.NegociosArranque;
            _esModoMultiNegocio = _negocios != null && _negocios.Count >= 2;
            if (_esModoMultiNegocio) ConfigurarModoMultiNegocio();
        }

        // El login se mantiene como puerta de entrada (una sola contraseña) y se
        // agranda para mostrar el selector de empresa. La empresa se prepara con un
        // clic explicito de ENTRAR (servidor, updates, migraciones y datos); nada se
        // ejecuta al elegir un item del combo.
        private void ConfigurarModoMultiNegocio()
        {
            // The designer wires the password box's Validated event to btnEntrar_Click, so in
            // single-business mode leaving that box starts the login. Here that wiring is removed,
            // so that moving focus (for example, back to the combo) never starts preparing a
            // business. Enter in the password box calls PerformClick instead.
            txtContrasena.Validated -= btnEntrar_Click;

            // One row step is the vertical distance between the password and user rows; with the
            // designer positions that is 137 - 111 = 26. The label is right-aligned with label2:
            // its Right is 178 + 53 = 231, so a 53-wide label gets Left 178. The combo takes over
            // the user row's position and width.
            int paso = txtContrasena.Top - txtUsuario.Top;
            lblNegocio.Left = label2.Right - lblNegocio.Width;
            lblNegocio.Top = label2.Top;
            cboNegocio.Left = txtUsuario.Left;
            cboNegocio.Top = txtUsuario.Top;
            cboNegocio.Width = txtUsuario.Width;

            // Every row from the user row down, buttons included, moves down one step. With the
            // designer values the user box goes from 111 to 137, the password box from 137 to 163,
            // and the buttons from 179 to 205, so nothing overlaps the combo.
            label2.Top += paso;
            txtUsuario.Top += paso;
            label4.Top += paso;
            txtContrasena.Top += paso;
            btnEntrar.Top += paso;
            btnSalir.Top += paso;

            // The limits and the height change in this order on purpose. Raising MaximumSize first
            // stops the new Height from being clamped at the old limit of 288. Raising MinimumSize
            // last means the minimum never goes above the current height during the change. The
            // end result is a fixed height of 288 + 26 = 314.
            MaximumSize = new System.Drawing.Size(MaximumSize.Width, MaximumSize.Height + paso);
            Height += paso;
            MinimumSize = new System.Drawing.Size(MinimumSize.Width, MinimumSize.Height + paso);

            lblNegocio.Visible = true;
            cboNegocio.Visible = true;

            // Filling the combo selects an item but starts nothing, because the designer attaches
            // no selection handler to cboNegocio. Focus goes to the user box, even though the
            // combo has the lowest TabIndex (9), so typing starts with the user name.
            CargarComboNegocios();
            ActiveControl = txtUsuario;
        }

        private void CargarComboNegocios()
        {
            // The items are cleared first, so calling this again never duplicates entries. The
            // display names are added in list order, which keeps combo indices aligned with
            // _negocios.
            cboNegocio.Items.Clear();
            foreach (var n in _negocios)
                cboNegocio.Items.Add(n.NombreVisible);
            cboNegocio.SelectedIndex = ObtenerIndicePreseleccion();
        }

        /// <summary>
        /// Picks the item to preselect in up to three steps; the first match in each step wins.
        /// </summary>
        private int ObtenerIndicePreseleccion()
        {
            // 1) Lo que Iniciar seleccionó para el arranque actual.
            string servidorActivo = Datos.Conexion.ServidorActivo;
            string baseActiva = Datos.Conexion.BaseDatosActiva;
            // The first step runs only when a server is active. An entry matches when both its
            // server and its database equal the active ones, ignoring case; a matching server
            // alone is not enough.
            if (!string.IsNullOrEmpty(servidorActivo))
            {
                for (int i = 0; i < _negocios.Count; i++)
                {
                    if (string.Equals(_negocios[i].Servidor, servidorActivo, StringComparison.OrdinalIgnoreCase)
                        && string.Equals(_negocios[i].BaseDatos, baseActiva, StringComparison.OrdinalIgnoreCase))
                        return i;
                }
            }
            // 2) Última empresa usada en esta PC.
            var ultimo = SeleccionNegocioLocal.Obtener();
            // The second step uses the business saved by SeleccionNegocioLocal.Guardar after the
            // last successful login on this computer. SeleccionNegocioLocal.Coincide decides what
            // counts as the same business. A null result skips this step.
            if (ultimo != null)
            {
                for (int i = 0; i < _negocios.Count; i++)
                {
                    if (SeleccionNegocioLocal.Coincide(ultimo, _negocios[i])) return i;
                }
            }
            // When nothing matches, the first entry is chosen. Index 0 always exists here, because
            // this mode needs at least two entries.
            return 0;
        }

        private async void Login_Load(object sender, EventArgs e)
        {
            // Load is an async void handler, so an exception that escapes would reach the UI
            // thread unhandled. This catch shows it in a message box instead.
            try
            {
                // The title bar text is passed through Utilidadess.AgregaVersionTextoBarraTitulo,
                // which adds the version to it.
                this.Text = Utilidadess.AgregaVersionTextoBarraTitulo(this.Text);
                // En modo multi-negocio la preparacion (servidor/updates/migraciones)
                // se hace al presionar ENTRAR con el item seleccionado del combo.
                if (!_esModoMultiNegocio)
                    await EjecutarCargaPreLoginAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        // Carga de empresa y verificaciones que necesitan el servidor y la base de
        // datos del negocio activo: se ejecutan en el arranque normal y, en modo
        // multi-negocio, al preparar la empresa elegida.
        private async System.Threading.Tasks.Task EjecutarCargaPreLoginAsync()
        {
            // A non-empty IdentificadorEmpresa from the first parameter row replaces the global
            // value. An empty table or value leaves the old one. NitEmpresa is set only after
            // login, so until then the update service's lambdas and the support messages fall back
            // to this identifier.
            ParametrosSistema objParametrosSistema = new ParametrosSistema();
            objParametrosSistema.ConsultarParametrosSistema();
            if (objParametrosSistema.DT.Rows.Count > 0)
            {
                if (objParametrosSistema.DT.Rows[0]["IdentificadorEmpresa"].ToString() != "")
                {
                    VariablesGlobales.IdentificadorEmpresa = objParametrosSistema.DT.Rows[0]["IdentificadorEmpresa"].ToString();
                }
            }

            // Cargar nombre comercial y razón social de la empresa al inicio
            try
            {
                // The trade name is preferred and the legal name is the fallback. If both are
                // empty, the previous global value stays. Any failure here is swallowed, so the
                // update check and the login still go ahead.
                Empresas objEmpresas = new Empresas();
                objEmpresas.ConsultarEmpresas();
                if (objEmpresas.DT.Rows.Count > 0)
                {
                    if (objEmpresas.DT.Rows[0]["NombreComercial"] != null && objEmpresas.DT.Rows[0]["NombreComercial"].ToString() != "")
                    {
                        VariablesGlobales.NombreComercialEmpresa = objEmpresas.DT.Rows[0]["NombreComercial"].ToString();
                    }
                    else if (objEmpresas.DT.Rows[0]["RazonSocial"] != null && objEmpresas.DT.Rows[0]["RazonSocial"].ToString() != "")
                    {
                        VariablesGlobales.NombreComercialEmpresa = objEmpresas.DT.Rows[0]["RazonSocial"].ToString();
                    }
                }
            }
            catch
            {
                // Si falla al cargar empresa, continuar sin afectar el inicio
            }

            // VERIFICAR Y REGISTRAR ACTUALIZACIÓN PENDIENTE ANTES DE MOSTRAR UI (Solo una vez, en segundo plano rápido)
            await UpdateService.VerificarYRegistrarActualizacionPendienteAsync(VariablesGlobales.VersionFacturador);

            // Verificar actualizaciones en BD
            await VerificarActualizacionesEnInicioAsync();
            // The steps run in a fixed order: register any pending update, then query the update
            // server, then record the version. Version recording runs even when the check found
            // nothing or showed an error, because the check handles its own failures.
            RegistrarVersionEnBD();
        }

        /// <summary>
        /// Verifica actualizaciones consultando al servidor de actualizaciones
        /// </summary>
        private async System.Threading.Tasks.Task VerificarActualizacionesEnInicioAsync()
        {
            try
            {
                // The lambdas are read each time the service asks for a value, not when it is
                // built, so later changes to the globals are picked up. The NIT falls back to the
                // identifier and then to null. The name falls back to a fixed product name.
                _updateService = new UpdateService(
                    () => VariablesGlobales.NitEmpresa ?? VariablesGlobales.IdentificadorEmpresa ?? null,
                    () => VariablesGlobales.NombreComercialEmpresa ?? "Bradavel",
                    () => VariablesGlobales.VersionFacturador
                );

                // Cargar estado de actualizaciones 2026 desde archivo local
                VariablesGlobales.TieneActualizaciones2026 = _updateService.ObtenerTieneActualizaciones2026Local();

                // The local flag is loaded before this test, so
                // VariablesGlobales.TieneActualizaciones2026 has a value even when
                // DebeVerificarActualizacion says to skip the server query.
                if (!_updateService.DebeVerificarActualizacion())
                    return;

                // Mostrar progreso mientras se verifica
                var progresoOpciones = ProgresoConfig.Crear()
                    .ConTitulo("Verificando Actualizaciones")
                    .ConMensaje("Conectando con el servidor...")
                    .ConIcono(IconoAnimado.Buscando)
                    .ConTema(TemaProgreso.Principal)
                    .ConEstilo(EstiloBarraProgreso.Marquesina)
                    .NoCancelable();

                // resultado is declared outside the using block so it can still be read after the
                // progress window has been disposed.
                UpdateCheckResult resultado;
                using (var frmProgreso = new FrmProgreso(progresoOpciones))
                {
                    // The login form is disabled while the progress window is shown without
                    // blocking, so ENTRAR can't be pressed during the awaits. The finally always
                    // closes the window and re-enables the form, even if the check throws.
                    this.Enabled = false;
                    frmProgreso.Show(this);
                    frmProgreso.BringToFront();

                    try
                    {
                        frmProgreso.ReportarProgreso(-1, "Verificando versión actual...");
                        // The two 300 ms pauses between status messages add about 0.6 seconds to
                        // every server check.
                        await System.Threading.Tasks.Task.Delay(300);

                        frmProgreso.ReportarProgreso(-1, "Consultando servidor de actualizaciones...");

                        // VERIFICACION SEGURA: usa metodo que nunca lanza excepcion
                        resultado = await _updateService.VerificarActualizacionSeguroAsync();

                        frmProgreso.ReportarProgreso(-1, "Procesando respuesta...");
                        await System.Threading.Tasks.Task.Delay(300);
                    }
                    finally
                    {
                        frmProgreso.Close();
                        this.Enabled = true;
                    }
                }

                // Three outcomes are possible. A successful check with an update opens the update
                // dialog. A failed check shows a warning with technical details. A successful
                // check without an update shows nothing here. The flag and certificate handling
                // below run for every successful check.
                if (resultado.Exitoso && resultado.UpdateInfo.HayActualizacion)
                {
                    await MostrarDialogoActualizacionAsync(resultado.UpdateInfo);
                }
                else if (!resultado.Exitoso)
                {
                    // ERROR EN VERIFICACION - MOSTRAR AL USUARIO EN LUGAR DE SILENCIAR
                    var detalleTecnico = $"Error: {resultado.MensajeError}" + Environment.NewLine +
                                        $"Código: {resultado.Codigo}" + Environment.NewLine +
                                        $"NIT: {VariablesGlobales.NitEmpresa ?? VariablesGlobales.IdentificadorEmpresa ?? "No configurado"}" + Environment.NewLine +
                                        $"Versión: {VariablesGlobales.VersionFacturador}" + Environment.NewLine +
                                        $"Equipo: {Environment.MachineName}" + Environment.NewLine +
                                        $"Fecha: {DateTime.Now:yyyy-MM-dd HH:mm:ss}";

                    var configMensaje = MensajeConfig.Crear()
                        .ConTitulo("Verificación de Actualizaciones")
                        .ConMensaje("No se pudo verificar si hay actualizaciones disponibles.")
                        .ConDetalle("Puede continuar usando el sistema normalmente.\n\nPor favor envíe una foto de este mensaje por WhatsApp a soporte técnico.")
                        .ConDetalleTecnico(detalleTecnico)
                        .ComoAdvertencia()
                        .ConBotones(BotonesMensaje.OK)
                        .ConAnchoMaximo(500)
                        .MostrandoDetalleTecnico();

                    FrmMensaje.Mostrar(this, configMensaje);
                }

                // Verificar vencimiento del certificado digital
                if (resultado != null && resultado.Exitoso && resultado.UpdateInfo != null)
                {
                    // Guardar y aplicar estado 2026 local
                    bool tiene2026 = resultado.UpdateInfo.AniosComprados != null && 
                                     resultado.UpdateInfo.AniosComprados.Any(a => a >= 2026);
                    // The flag is true only when the purchased years list is non-null and holds a
                    // year at least as large as the one in the condition; a list holding only
                    // earlier years gives false. Saving it locally lets the next startup load it
                    // even when the server check is skipped.
                    VariablesGlobales.TieneActualizaciones2026 = tiene2026;
                    _updateService.GuardarTieneActualizaciones2026Local(tiene2026);

                    // The certificate warning appears only after a successful check that returned
                    // UpdateInfo, and only after any update dialog has finished.
                    ValidarVencimientoCertificado(resultado.UpdateInfo);
                }
            }
            catch (Exception ex)
            {
                // MOSTRAR INFORMACION COMPLETA PARA SOPORTE AL CLIENTE
                var detalleTecnicoEx = $"Tipo de error: {ex.GetType().Name}" + Environment.NewLine +
                                      $"Mensaje: {ex.Message}" + Environment.NewLine +
                                      $"NIT: {VariablesGlobales.NitEmpresa ?? VariablesGlobales.IdentificadorEmpresa ?? "No configurado"}" + Environment.NewLine +
                                      $"Versión: {VariablesGlobales.VersionFacturador}" + Environment.NewLine +
                                      $"Equipo: {Environment.MachineName}" + Environment.NewLine +
                                      $"Fecha: {DateTime.Now:yyyy-MM-dd HH:mm:ss}" + Environment.NewLine +
                                      $"Origen: Login.VerificarActualizacionesEnInicioAsync";

                // Exceptions from anywhere else in this method end up here, for example from
                // building the service or from the dialogs. After OK, startup goes on as normal.
                var configMensajeEx = MensajeConfig.Crear()
                    .ConTitulo("Error de Actualización")
                    .ConMensaje("Ocurrió un error inesperado al verificar actualizaciones.")
                    .ConDetalle("Puede continuar usando el sistema normalmente.\n\nPor favor envíe una foto de este mensaje por WhatsApp a soporte técnico.")
                    .ConDetalleTecnico(detalleTecnicoEx)
                    .ComoAdvertencia()
                    .ConBotones(BotonesMensaje.OK)
                    .ConAnchoMaximo(500)
                    .MostrandoDetalleTecnico();

                FrmMensaje.Mostrar(this, configMensajeEx);
            }
        }

        /// <summary>
        /// Muestra diálogo de actualización disponible
        /// Descarga e instala automáticamente si tiene acceso
        /// </summary>
        private async System.Threading.Tasks.Task MostrarDialogoActualizacionAsync(UpdateInfo info)
        {
            // TieneAcceso chooses the path. With access, an OK-only notice is shown and the
            // download starts without asking. Without access, only the purchase offer is shown and
            // nothing is downloaded.
            if (info.TieneAcceso)
            {
                // CON ACCESO: ACTUALIZAR AUTOMÁTICAMENTE (PRIORIDAD 1)
                var tituloBanner = $"🚀 ¡NUEVA VERSIÓN {info.Version} DISPONIBLE!";

                string mensaje = "La actualización se descargará e instalará automáticamente.\nBradavel se reiniciará al terminar.";

                FrmPromocion.MostrarConBanner(
                    this,
                    mensaje,
                    "Actualización Disponible",
                    tituloBanner,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information,
                    520);

                // NO LLAMAR AL DIALOGO DE ACTUALIZACION MANUAL - SOLO AUTOMATICO
                await IniciarProcesoActualizacionAsync(info);
            }
            else
            {
                // SIN ACCESO: MOSTRAR MENSAJE DE VENTA
                MostrarMensajeVentaActualizacion(info);
            }
        }

        /// <summary>
        /// Muestra mensaje comercial para usuarios SIN acceso a actualizaciones del año requerido
        /// </summary>
        private void MostrarMensajeVentaActualizacion(UpdateInfo info)
        {
            string tituloBanner = $"🚀 ¡NUEVA VERSIÓN {info.Version} DISPONIBLE!";

            // The message is built by appending fixed sections in order: changelog, required year,
            // benefits, contact details, and a closing question.
            string mensaje = "";

            // Mostrar changelog de lo que hay en esta versión
            if (!string.IsNullOrEmpty(info.Changelog))
            {
                mensaje += "✨ NOVEDADES Y MEJORAS EN ESTA NUEVA VERSIÓN:\n\n";
                // The changelog is split on newlines and semicolons, empty pieces are dropped, and
                // each piece is trimmed into a bullet. For example, "Mejora A;Mejora B\r\n"
                // becomes the bullets "Mejora A" and "Mejora B"; the trailing "\r" is removed by
                // Trim.
                var lineas = info.Changelog.Split(new[] { '\n', ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var linea in lineas)
                {
                    mensaje += $"   • {linea.Trim()}\n";
                }
                mensaje += "\n";
            }

            mensaje += "─────────────────────────────────────────────\n\n";
            mensaje += $"📅 Esta nueva versión requiere comprar las Actualizaciones del {info.AnioPublicacion}\n\n";

            // When the license has purchased years, their text is shown next to the required year.
            // A null or empty list gives a line saying no package is active.
            if (info.AniosComprados != null && info.AniosComprados.Count > 0)
            {
                mensaje += $"   ✓ Usted tiene: Actualizaciones del {info.AniosCompradosTexto}\n";
                mensaje += $"   • Requiere: Actualizaciones del {info.AnioPublicacion}\n\n";
            }
            else
            {
                mensaje += "   • No tiene ningún paquete de actualizaciones activo.\n\n";
            }

            mensaje += $"   Su versión actual es: {info.VersionActual}\n\n";
            mensaje += "─────────────────────────────────────────────\n\n";

            // Beneficios
            mensaje += "💎 BENEFICIOS DE MANTENERSE ACTUALIZADO:\n\n" +
                       "   • Nuevas funcionalidades\n" +
                       "   • Mejoras en funcionalidades actuales\n" +
                       "   • Corrección de errores\n" +
                       "   • Cumplimiento con novedades en normativas DIAN\n\n";

            mensaje += "─────────────────────────────────────────────\n\n";
            mensaje += $"📞 ¡ADQUIERA LAS ACTUALIZACIONES DEL {info.AnioPublicacion}!\n\n" +
                      $"   📱 WhatsApp: {UpdateConfig.WhatsAppSoporte}\n\n" +
                      "   Escríbanos para conocer nuestro plan\n" +
                      "   anual de actualizaciones.\n\n";

            mensaje += "¿Desea abrir WhatsApp para contactarnos?";

            // The dialog asks Yes or No, and only Yes opens the chat.
            var result = FrmPromocion.MostrarConBanner(
                this,
                mensaje,
                $"🔔 Actualización Disponible - Requiere comprar las Actualizaciones del {info.AnioPublicacion}",
                tituloBanner,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Information,
                580);

            // SOLO SI ÉL QUIERE LLAMAR, SÍ ABRE WHATSAPP
            if (result == DialogResult.Yes)
            {
                AbrirWhatsAppSoporte(info);
            }
        }

        /// <summary>
        /// Abre WhatsApp con mensaje pre-llenado de soporte
        /// </summary>
        private void AbrirWhatsAppSoporte(UpdateInfo info)
        {
            try
            {
                // Spaces, hyphens and plus signs are removed so only the digits stay in the wa.me
                // path. For example, "+12 345-678" becomes "12345678".
                var telefono = UpdateConfig.WhatsAppSoporte.Replace(" ", "").Replace("-", "").Replace("+", "");
                var nit = VariablesGlobales.NitEmpresa ?? VariablesGlobales.IdentificadorEmpresa ?? "No disponible";
                var nombreEmpresa = VariablesGlobales.NombreComercialEmpresa ?? "No disponible";

                var mensaje = $"Hola, uso Bradavel versión {info.VersionActual} y quiero actualizar a la versión {info.Version}. " +
                              $"Mi NIT es: {nit}. Nombre de la empresa: {nombreEmpresa}. " +
                              $"¿Me pueden dar información sobre las Actualizaciones del {info.AnioPublicacion}?";

                // Uri.EscapeDataString encodes the spaces, accents and question marks in the
                // prefilled text so it survives as the text query value. If opening the link
                // fails, the catch shows the number so the user can write to it by hand.
                var url = $"https://wa.me/{telefono}?text={Uri.EscapeDataString(mensaje)}";
                Process.Start(url);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"No se pudo abrir WhatsApp.\n\n" +
                               $"Contáctenos directamente al:\n📱 {UpdateConfig.WhatsAppSoporte}\n\n" +
                               $"Error: {ex.Message}",
                    "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Inicia el proceso de actualización automática
        /// </summary>
        private async System.Threading.Tasks.Task IniciarProcesoActualizacionAsync(UpdateInfo info)
        {
            // The progress window shows a percentage and a time estimate and can't be cancelled,
            // because the download then leads straight to the installer and an application exit.
            var progresoOpciones = ProgresoConfig.Crear()
                .ConTitulo($"Actualizando a versión {info.Version}")
                .ConMensaje("Preparando descarga...")
                .ConIcono(IconoAnimado.Actualizacion)
                .ConTema(TemaProgreso.Principal)
                .MostrandoPorcentaje(true)
                .MostrandoTiempo(true)
                .NoCancelable();

            using (var frmProgreso = new FrmProgreso(progresoOpciones))
            {
                // The form stays disabled for the whole process. It is re-enabled only on the
                // failure paths, because a successful launch ends the application.
                this.Enabled = false;
                frmProgreso.Show(this);
                frmProgreso.BringToFront();

                try
                {
                    frmProgreso.ReportarProgreso(-1, "Conectando con el servidor...");
                    await System.Threading.Tasks.Task.Delay(500);

                    frmProgreso.ReportarProgreso(0, "Iniciando descarga...");

                    // Each progress event from the shared service is forwarded to this window as a
                    // percentage, a status text and the service's formatted progress text.
                    _updateService.ProgresoDescarga += (sender, args) =>
                    {
                        frmProgreso.ReportarProgreso(
                            args.Porcentaje,
                            $"Descargando... {args.Porcentaje}%",
                            args.ProgresoFormateado);
                    };

                    // The returned local path is used both to launch the installer and in the
                    // manual-install message if the launch fails.
                    var rutaArchivo = await _updateService.DescargarActualizacionAsync(info);

                    // GUARDAR INFO DE ACTUALIZACION PENDIENTE PARA REGISTRAR AL REINICIAR
                    _updateService.GuardarActualizacionPendiente(info);

                    frmProgreso.ReportarProgreso(100, "✅ Descarga completada");
                    await System.Threading.Tasks.Task.Delay(1000);

                    frmProgreso.ReportarProgreso(-1, "Preparando instalación...", "Bradavel se reiniciará automáticamente");
                    await System.Threading.Tasks.Task.Delay(1500);

                    // The progress window closes before the installer starts. Application.Exit
                    // runs only when IniciarActualizacion returns true. On false, the form is
                    // re-enabled and the file path is shown so the user can run it by hand.
                    frmProgreso.Close();

                    if (_updateService.IniciarActualizacion(rutaArchivo, info))
                    {
                        Application.Exit();
                    }
                    else
                    {
                        this.Enabled = true;
                        MessageBox.Show(
                            "No se pudo iniciar el instalador automáticamente.\n\n" +
                            $"La actualización se descargó correctamente.\n" +
                            $"Puede ejecutarla manualmente desde:\n\n{rutaArchivo}\n\n" +
                            "────────────────────────────────────────\n" +
                            "INFORMACIÓN PARA SOPORTE:\n" +
                            "────────────────────────────────────────\n" +
                            $"Versión destino: {info.Version}\n" +
                            $"Archivo: {rutaArchivo}\n" +
                            $"Equipo: {Environment.MachineName}\n" +
                            $"Fecha: {DateTime.Now:yyyy-MM-dd HH:mm:ss}\n" +
                            $"Origen: Login.IniciarProcesoActualizacionAsync\n\n" +
                            "Si el problema persiste, envíe captura de pantalla a soporte.",
                            "⚠️ Instalación Manual Requerida",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                    }
                }
                catch (Exception ex)
                {
                    // Any download or launch exception closes the progress window, re-enables the
                    // form and shows a warning. Startup then goes on, and the update can be tried
                    // again on the next launch.
                    frmProgreso.Close();
                    this.Enabled = true;

                    MessageBox.Show(
                        "Error al descargar o instalar la actualización.\n\n" +
                        "Puede continuar usando el sistema normalmente.\n" +
                        "Intente nuevamente más tarde cerrando y volviendo a abrir Bradavel.\n\n" +
                        "────────────────────────────────────────\n" +
                        "INFORMACIÓN PARA SOPORTE:\n" +
                        "────────────────────────────────────────\n" +
                        $"Tipo de error: {ex.GetType().Name}\n" +
                        $"Mensaje: {ex.Message}\n" +
                        $"Versión destino: {info?.Version ?? "Desconocida"}\n" +
                        $"URL descarga: {info?.UrlDescarga ?? "No disponible"}\n" +
                        $"NIT: {VariablesGlobales.NitEmpresa ?? VariablesGlobales.IdentificadorEmpresa ?? "No configurado"}\n" +
                        $"Equipo: {Environment.MachineName}\n" +
                        $"Fecha: {DateTime.Now:yyyy-MM-dd HH:mm:ss}\n" +
                        $"Origen: Login.IniciarProcesoActualizacionAsync\n\n" +
                        "Por favor envíe una foto de este mensaje por WhatsApp a soporte técnico.",
                        "⚠️ Error de Descarga",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Registra informacion de la version actual en la base de datos
        /// </summary>
        private void RegistrarVersionEnBD()
        {
            try
            {
                // VersionControlService is asked about the current version, and the version is
                // registered only when the check succeeds and asks for RegistrarVersion. Every
                // other action is ignored. Exceptions are swallowed so the login is not affected.
                var versionService = new FacturacionWindows.Services.VersionControlService();
                string version = VariablesGlobales.VersionFacturador;
                var resultado = versionService.VerificarVersion(version);

                if (resultado.Success && resultado.Accion == FacturacionWindows.Models.VersionCheckResult.AccionVersion.RegistrarVersion)
                {
                    versionService.RegistrarVersion(resultado.VersionLocal);
                }
            }
            catch (Exception)
            {
            }
        }

        private async void btnEntrar_Click(object sender, EventArgs e)
        {
            // If an entry attempt is already running, this call returns at once. The flag is set
            // before the first await, so a second click or a Validated event fired during
            // preparation is ignored.
            if (_procesandoEntrada) return;
            _procesandoEntrada = true;
            try
            {
                // Multi-negocio: la preparacion (servidor + updates + migraciones
                // + datos) ocurre al presionar ENTRAR.
                if (_esModoMultiNegocio && !await PrepararNegocioSeleccionadoAsync())
                {
                    // Preparation failed, was refused or ended the application. The finally below
                    // still clears the guard.
                    return;
                }

                // The pre-login trade name is kept here because ReiniciarVariables runs next.
                // Further down it is restored when the user row has no NombreComercialEmpresa.
                string strNombreComercialPreLogin = VariablesGlobales.NombreComercialEmpresa;

                // The globals are reset before the queries run. Every field below that is filled
                // only when its column is non-empty keeps whatever value ReiniciarVariables
                // leaves.
                VariablesGlobales.ReiniciarVariables();

                Usuarios objUsuario = new Usuarios();
                objUsuario = new Usuarios();
                // The user query filters by the typed name, the typed password and Activo = true.
                // Any returned row counts as a valid login, and only the first row is read.
                objUsuario.Usuario = txtUsuario.Text;
                objUsuario.Contrasena = txtContrasena.Text;
                objUsuario.Activo = true;
                objUsuario.ConsultarUsuarios();
                if (objUsuario.DT.Rows.Count > 0)
                {
                    DispositivosFacturacion objDispositivosFacturacion = new DispositivosFacturacion();
                    // The computer must be registered by its exact host name from Dns.GetHostName.
                    // With no matching row, the lockout branch below runs instead of the login.
                    objDispositivosFacturacion.NombreLogicoExacto = System.Net.Dns.GetHostName();
                    objDispositivosFacturacion.ConsultarDispositivosFacturacion();
                    if (objDispositivosFacturacion.DT.Rows.Count > 0)
                    {
                        #region Asignacion de Variables Globales
                        // Columns read without an empty check, such as Id, IdClienteNube and
                        // Propietario, must hold values. A DBNull there makes Convert throw, and
                        // the outer catch then shows the error dialog while the login stays open.
                        VariablesGlobales.IdDispositivoFacturacion = Convert.ToInt32(objDispositivosFacturacion.DT.Rows[0]["Id"].ToString());
                        VariablesGlobales.IdUsuario = Convert.ToInt32(objUsuario.DT.Rows[0]["Id"]);
                        VariablesGlobales.Usuario = objUsuario.DT.Rows[0]["Usuario"].ToString();
                        VariablesGlobales.NombreCompleto = objUsuario.DT.Rows[0]["NombreCompleto"].ToString();
                        // IdEmpresa and IdTipoBusquedaProducto are set together, and only when
                        // IdEmpresa is non-empty. Leaving IdEmpresa without a value also keeps the
                        // draft retention service from starting below.
                        if (objUsuario.DT.Rows[0]["IdEmpresa"].ToString() != "")
                        {
                            VariablesGlobales.IdEmpresa = Convert.ToInt32(objUsuario.DT.Rows[0]["IdEmpresa"]);
                            VariablesGlobales.IdTipoBusquedaProducto = Convert.ToInt32(objUsuario.DT.Rows[0]["IdTipoBusquedaProducto"]);
                        }
                        if (objUsuario.DT.Rows[0]["IdEmpleado"].ToString() != "")
                            VariablesGlobales.IdEmpleado = Convert.ToInt32(objUsuario.DT.Rows[0]["IdEmpleado"]);
                        // NombreCompletoEmpleado is optional: the column is checked with
                        // Columns.Contains before it is read, unlike the other user columns.
                        if (objUsuario.DT.Columns.Contains("NombreCompletoEmpleado") && objUsuario.DT.Rows[0]["NombreCompletoEmpleado"].ToString() != "")
                            VariablesGlobales.NombreCompletoEmpleado = objUsuario.DT.Rows[0]["NombreCompletoEmpleado"].ToString();
                        if (objUsuario.DT.Rows[0]["NombreComercialEmpresa"].ToString() != "")
                            VariablesGlobales.NombreComercialEmpresa = objUsuario.DT.Rows[0]["NombreComercialEmpresa"].ToString();
                        else
                            VariablesGlobales.NombreComercialEmpresa = strNombreComercialPreLogin;
                        VariablesGlobales.IdClienteNube = Convert.ToInt32(objUsuario.DT.Rows[0]["IdClienteNube"]);
                        if (objUsuario.DT.Rows[0]["IdCiudadCasa"].ToString() != "")
                            VariablesGlobales.IdCiudadCasaLogueado = Convert.ToInt32(objUsuario.DT.Rows[0]["IdCiudadCasa"]);
                        if (objUsuario.DT.Rows[0]["IdCiudadEmpresa"].ToString() != "")
                            VariablesGlobales.IdCiudadEmpresa = Convert.ToInt32(objUsuario.DT.Rows[0]["IdCiudadEmpresa"]);
                        VariablesGlobales.Propietario = Convert.ToBoolean(objUsuario.DT.Rows[0]["Propietario"]);

                        // The profile lookup uses the user's Id. IdEmpresaPerfil comes from the
                        // first row only when there is a row and its value is non-empty. The whole
                        // table goes to Perfiles, and IdPerfil and NombrePerfil are read from its
                        // first row.
                        PerfilesXUsuario objPerfilesXUsuario = new PerfilesXUsuario();
                        objPerfilesXUsuario.IdUsuario = Convert.ToInt32(objUsuario.DT.Rows[0]["Id"].ToString());
                        objPerfilesXUsuario.ConsultarPerfilesXUsuario();
                        if (objPerfilesXUsuario.DT.Rows.Count > 0)
                            if (objPerfilesXUsuario.DT.Rows[0]["IdEmpresa"].ToString() != "")
                                VariablesGlobales.IdEmpresaPerfil = Convert.ToInt32(objPerfilesXUsuario.DT.Rows[0]["IdEmpresa"]);
                        VariablesGlobales.Perfiles = objPerfilesXUsuario.DT;
                        VariablesGlobales.IdPerfil = Convert.ToInt32(objPerfilesXUsuario.DT.Rows[0]["IdPerfil"]);
                        VariablesGlobales.NombrePerfil = objPerfilesXUsuario.DT.Rows[0]["NombrePerfil"].ToString();

                        Empresas objEmpresas = new Empresas();
                        objEmpresas.ConsultarEmpresas();
                        // The tax regime is taken from the first company row.
                        VariablesGlobales.IdRegimenTributarioEmpresa = Convert.ToInt32(objEmpresas.DT.Rows[0]["IdRegimenTributario"]);

                        ParametrosSistema objParametrosSistema = new ParametrosSistema();
                        // Every system setting comes from the first parameter row. The same rule
                        // holds as for the user columns: unconditional reads need a value, while
                        // guarded reads keep the reset value when the column is empty.
                        objParametrosSistema.ConsultarParametrosSistema();
                        VariablesGlobales.VigenciaCotizacion = Convert.ToInt32(objParametrosSistema.DT.Rows[0]["VigenciaCotizacion"]);
                        VariablesGlobales.IdTipoBusquedaProductoPor = Convert.ToInt32(objParametrosSistema.DT.Rows[0]["IdTipoBusquedaProductoPor"]);
                        VariablesGlobales.MensajeFacturaVenta = objParametrosSistema.DT.Rows[0]["MensajeFacturaVenta"].ToString();
                        VariablesGlobales.ParSinStock = Convert.ToInt32(objParametrosSistema.DT.Rows[0]["SinStock"]);
                        if (objParametrosSistema.DT.Rows[0]["VigenciaApartados"].ToString() != "")
                            VariablesGlobales.VigenciaApartados = Convert.ToInt32(objParametrosSistema.DT.Rows[0]["VigenciaApartados"]);
                        if (objParametrosSistema.DT.Rows[0]["DiasAvisoApartados"].ToString() != "")
                            VariablesGlobales.DiasAvisoApartados = Convert.ToInt32(objParametrosSistema.DT.Rows[0]["DiasAvisoApartados"]);
                        if (objParametrosSistema.DT.Rows[0]["VigenciaVales"].ToString() != "")
                            VariablesGlobales.VigenciaVales = Convert.ToInt32(objParametrosSistema.DT.Rows[0]["VigenciaVales"]);
                        VariablesGlobales.DiasAvisoFVCredito = Convert.ToInt32(objParametrosSistema.DT.Rows[0]["DiasAvisoFVCredito"]);
                        VariablesGlobales.TipoNegocio = Convert.ToInt32(objParametrosSistema.DT.Rows[0]["TipoNegocio"]);
                        VariablesGlobales.IdTipoAgregarProducto = Convert.ToInt32(objParametrosSistema.DT.Rows[0]["IdTipoAgregarProducto"]);
                        VariablesGlobales.NumDataSetsFacturaVenta = Convert.ToInt32(objParametrosSistema.DT.Rows[0]["NumDataSetsFacturaVenta"]);
                        VariablesGlobales.DevuelveDinero = Convert.ToInt32(objParametrosSistema.DT.Rows[0]["DevuelveDinero"]);
                        VariablesGlobales.TipoBusquedaClientePor = Convert.ToInt32(objParametrosSistema.DT.Rows[0]["TipoBusquedaClientePor"]);
                        VariablesGlobales.InicialesCliente = objParametrosSistema.DT.Rows[0]["InicialesCliente"].ToString();
                        VariablesGlobales.ConnectionStringWindows = objParametrosSistema.DT.Rows[0]["ConnectionStringWindows"].ToString();
                        if (objParametrosSistema.DT.Rows[0]["PorcentajeReteRenta"].ToString() != "")
                            VariablesGlobales.PorcentajeReteRenta = Convert.ToDecimal(objParametrosSistema.DT.Rows[0]["PorcentajeReteRenta"]);
                        if (objParametrosSistema.DT.Rows[0]["PorcentajeReteIva"].ToString() != "")
                            VariablesGlobales.PorcentajeReteIva = Convert.ToDecimal(objParametrosSistema.DT.Rows[0]["PorcentajeReteIva"]);
                        if (objParametrosSistema.DT.Rows[0]["PorcentajeReteIca"].ToString() != "")
                            VariablesGlobales.PorcentajeReteIca = Convert.ToDecimal(objParametrosSistema.DT.Rows[0]["PorcentajeReteIca"]);
                        if (objParametrosSistema.DT.Rows[0]["BaseRetenciones"].ToString() != "")
                            VariablesGlobales.BaseRetenciones = Convert.ToDecimal(objParametrosSistema.DT.Rows[0]["BaseRetenciones"]);
                        if (objParametrosSistema.DT.Rows[0]["ResolucionesNoCxC"].ToString() != "")
                            VariablesGlobales.ResolucionesNoCxC = objParametrosSistema.DT.Rows[0]["ResolucionesNoCxC"].ToString();
                        VariablesGlobales.ResAutomatica = Convert.ToBoolean(objParametrosSistema.DT.Rows[0]["ResAutomatica"]);
                        VariablesGlobales.MensajeFacturaGuardada = Convert.ToBoolean(objParametrosSistema.DT.Rows[0]["MensajeFacturaGuardada"]);
                        VariablesGlobales.MensajeCopiaFactura = Convert.ToBoolean(objParametrosSistema.DT.Rows[0]["MensajeCopiaFactura"]);
                        VariablesGlobales.TipoItemFacturaVentaDefecto = Convert.ToInt32(objParametrosSistema.DT.Rows[0]["TipoItemFacturaVentaDefecto"]);
                        VariablesGlobales.TipoAgregarServicio = Convert.ToInt32(objParametrosSistema.DT.Rows[0]["TipoAgregarServicio"]);
                        VariablesGlobales.IvaGeneral = Convert.ToDecimal(objParametrosSistema.DT.Rows[0]["IvaGeneral"]);
                        VariablesGlobales.CantidadProductos = Convert.ToInt32(objParametrosSistema.DT.Rows[0]["CantidadProductos"]);
                        VariablesGlobales.OrdenarProductosPor = objParametrosSistema.DT.Rows[0]["OrdenarProductosPor"].ToString();
                        VariablesGlobales.EditarRetenciones = Convert.ToBoolean(objParametrosSistema.DT.Rows[0]["EditarRetenciones"]);
                        VariablesGlobales.ModificarFechaFacturaVenta = Convert.ToBoolean(objParametrosSistema.DT.Rows[0]["ModificarFechaFacturaVenta"]);
                        if (objParametrosSistema.DT.Rows[0]["ConnectionStringWindowsRemoto"].ToString() != "")
                            VariablesGlobales.ConnectionStringWindowsRemoto = objParametrosSistema.DT.Rows[0]["ConnectionStringWindowsRemoto"].ToString();
                        VariablesGlobales.GuardarResolucion = Convert.ToBoolean(objParametrosSistema.DT.Rows[0]["GuardarResolucion"]);
                        VariablesGlobales.ImpresionRemota = Convert.ToBoolean(objParametrosSistema.DT.Rows[0]["ImpresionRemota"]);
                        VariablesGlobales.OcultarPreciosCompraVendedor = Convert.ToBoolean(objParametrosSistema.DT.Rows[0]["OcultarPreciosCompraVendedor"]);
                        VariablesGlobales.CajaVendedores = Convert.ToBoolean(objParametrosSistema.DT.Rows[0]["CajaVendedores"]);
                        VariablesGlobales.FormaPago = Convert.ToInt32(objParametrosSistema.DT.Rows[0]["FormaPago"]);
                        VariablesGlobales.IInterna = Convert.ToBoolean(objParametrosSistema.DT.Rows[0]["IInterna"]);
                        VariablesGlobales.PreguntaVendedor = Convert.ToBoolean(objParametrosSistema.DT.Rows[0]["PreguntaVendedor"]);
                        VariablesGlobales.ReenviarFE = Convert.ToInt32(objParametrosSistema.DT.Rows[0]["ReenviarFE"]);
                        // A non-empty identifier is stored both as IdentificadorEmpresa and as
                        // NitEmpresa. After login, every NitEmpresa ?? IdentificadorEmpresa
                        // fallback in this form therefore resolves to the NIT.
                        if (objParametrosSistema.DT.Rows[0]["IdentificadorEmpresa"].ToString() != "")
                        {
                            VariablesGlobales.IdentificadorEmpresa = objParametrosSistema.DT.Rows[0]["IdentificadorEmpresa"].ToString();
                            VariablesGlobales.NitEmpresa = objParametrosSistema.DT.Rows[0]["IdentificadorEmpresa"].ToString();
                        }
                        if (objParametrosSistema.DT.Rows[0]["UsuarioEmpresa"].ToString() != "")
                            VariablesGlobales.UsuarioEmpresa = objParametrosSistema.DT.Rows[0]["UsuarioEmpresa"].ToString();
                        if (objParametrosSistema.DT.Rows[0]["AutorizacionEmpresa"].ToString() != "")
                            VariablesGlobales.AutorizacionEmpresa = objParametrosSistema.DT.Rows[0]["AutorizacionEmpresa"].ToString();
                        if (objParametrosSistema.DT.Rows[0]["idArea"].ToString() != "")
                            VariablesGlobales.idArea = objParametrosSistema.DT.Rows[0]["idArea"].ToString();
                        if (objParametrosSistema.DT.Rows[0]["TipoEmisor"].ToString() != "")
                            VariablesGlobales.TipoEmisor = objParametrosSistema.DT.Rows[0]["TipoEmisor"].ToString();
                        if (objParametrosSistema.DT.Rows[0]["DigitoVerificadorEmisor"].ToString() != "")
                            VariablesGlobales.DigitoVerificadorEmisor = objParametrosSistema.DT.Rows[0]["DigitoVerificadorEmisor"].ToString();
                        if (objParametrosSistema.DT.Rows[0]["IdDUNS"].ToString() != "")
                            VariablesGlobales.IdDUNS = objParametrosSistema.DT.Rows[0]["IdDUNS"].ToString();
                        if (objParametrosSistema.DT.Rows[0]["ApartadoPostal"].ToString() != "")
                            VariablesGlobales.ApartadoPostal = objParametrosSistema.DT.Rows[0]["ApartadoPostal"].ToString();
                        if (objParametrosSistema.DT.Rows[0]["Ciudad"].ToString() != "")
                            VariablesGlobales.Ciudad = objParametrosSistema.DT.Rows[0]["Ciudad"].ToString();
                        if (objParametrosSistema.DT.Rows[0]["Departamento"].ToString() != "")
                            VariablesGlobales.Departamento = objParametrosSistema.DT.Rows[0]["Departamento"].ToString();
                        if (objParametrosSistema.DT.Rows[0]["CodigoDepartamento"].ToString() != "")
                            VariablesGlobales.CodigoDepartamento = objParametrosSistema.DT.Rows[0]["CodigoDepartamento"].ToString();
                        if (objParametrosSistema.DT.Rows[0]["CodigoRespEmisor"].ToString() != "")
                            VariablesGlobales.CodigoRespEmisor = objParametrosSistema.DT.Rows[0]["CodigoRespEmisor"].ToString();
                        if (objParametrosSistema.DT.Rows[0]["AmbienteFE"].ToString() != "")
                            VariablesGlobales.AmbienteFE = objParametrosSistema.DT.Rows[0]["AmbienteFE"].ToString();

                        if (objParametrosSistema.DT.Rows[0]["LogoBase64"].ToString() != "")
                            VariablesGlobales.LogoBase64 = objParametrosSistema.DT.Rows[0]["LogoBase64"].ToString();
                        if (objParametrosSistema.DT.Rows[0]["PrefijoNC"].ToString() != "")
                            VariablesGlobales.PrefijoNC = objParametrosSistema.DT.Rows[0]["PrefijoNC"].ToString();
                        if (objParametrosSistema.DT.Rows[0]["PrefijoND"].ToString() != "")
                            VariablesGlobales.PrefijoND = objParametrosSistema.DT.Rows[0]["PrefijoND"].ToString();
                        if (objParametrosSistema.DT.Rows[0]["MailContacto"].ToString() != "")
                            VariablesGlobales.MailContacto = objParametrosSistema.DT.Rows[0]["MailContacto"].ToString();
                        if (objParametrosSistema.DT.Rows[0]["TokenSoenac"].ToString() != "")
                            VariablesGlobales.TokenSoenac = objParametrosSistema.DT.Rows[0]["TokenSoenac"].ToString();
                        if (objParametrosSistema.DT.Rows[0]["ProveedorFE"].ToString() != "")
                            VariablesGlobales.ProveedorFE = objParametrosSistema.DT.Rows[0]["ProveedorFE"].ToString();
                        if (objParametrosSistema.DT.Rows[0]["TopePos"].ToString() != "")
                            VariablesGlobales.TopePos = Convert.ToDecimal(objParametrosSistema.DT.Rows[0]["TopePos"]);
                        VariablesGlobales.PermitirSoloGuardar = Convert.ToBoolean(objParametrosSistema.DT.Rows[0]["PermitirSoloGuardar"]);

                        // The culture is applied to the current thread before the resolution
                        // checks, because their date and percentage text is formatted with the
                        // thread's culture.
                        FacturacionWindows.Utilidades.CulturaColombiana.AplicarAlHiloActual();
                        ValidarResolucionesVencidas();

                        // Entrada exitosa al negocio: queda como última seleccionada.
                        if (_esModoMultiNegocio)
                            SeleccionNegocioLocal.Guardar(_negocioPreparado);
                        #endregion
                        // The login form is hidden, not closed, and then the sales invoice form is
                        // shown.
                        this.Hide();
                        IngresarFacturasVenta objIngresarFacturaVenta = new IngresarFacturasVenta();
                        objIngresarFacturaVenta.Show();

                        // Draft retention starts only when both the company Id and the user Id
                        // have values. It uses the connection string from AppConfig, not the
                        // ConnectionStringWindows parameter read above.
                        if (VariablesGlobales.IdEmpresa.HasValue && VariablesGlobales.IdUsuario.HasValue)
                            FacturacionWindows.Services.RetencionBorradores.Iniciar(
                                FacturacionWindows.Infrastructure.Configuration.AppConfig.GetConnectionString(),
                                VariablesGlobales.IdEmpresa.Value,
                                VariablesGlobales.IdUsuario.Value);
                    }
                    else
                    {
                        // On a computer that is not registered, the user box, the password box and
                        // ENTRAR are disabled and focus moves to SALIR, so exiting is the only
                        // choice left in this form.
                        FrmMensaje.Error(this, "El Computador no está autorizado para hacer Documentos.", null, "Equipo No Autorizado - Bradavel");
                        txtUsuario.Enabled = false;
                        txtContrasena.Enabled = false;
                        btnEntrar.Enabled = false;
                        ActiveControl = btnSalir;
                    }
                }
                else
                {
                    // On wrong credentials, focus returns to the user box so the user can try
                    // again. Nothing is disabled.
                    FrmMensaje.Error(this, "Usuario o Contraseña incorrectos.", null, "Datos Incorrectos - Bradavel");
                    txtUsuario.Focus();
                }
            }
            catch (Exception ex)
            {
                // Any exception from preparation, the queries, the conversions or opening the
                // invoice form ends here. An error dialog with the exception type, message,
                // machine name and time is shown, and the login stays open for another attempt.
                var configError = MensajeConfig.Crear()
                    .ConTitulo("Error - Bradavel")
                    .ConMensaje("Ocurrió un error al entrar a Bradavel.")
                    .ConDetalleTecnico(
                        $"Tipo de error: {ex.GetType().Name}" + Environment.NewLine +
                        $"Mensaje: {ex.Message}" + Environment.NewLine +
                        $"Equipo: {Environment.MachineName}" + Environment.NewLine +
                        $"Fecha: {DateTime.Now:yyyy-MM-dd HH:mm:ss}" + Environment.NewLine +
                        "Origen: Login.btnEntrar_Click")
                    .MostrandoDetalleTecnico()
                    .ComoError()
                    .ConBotones(BotonesMensaje.OK)
                    .ConAnchoMaximo(500);
                FrmMensaje.Mostrar(this, configError);
            }
            finally
            {
                // The guard is cleared on every path, including the early return and the catch, so
                // ENTRAR works again afterwards.
                _procesandoEntrada = false;
            }
        }

        // Prepara la empresa seleccionada en el combo: conecta con su servidor,
        // aplica sus migraciones y carga su info. Si ya estaba preparada no repite.
        private async System.Threading.Tasks.Task<bool> PrepararNegocioSeleccionadoAsync()
        {
            // An index outside the list, such as -1 when nothing is selected, shows a prompt and
            // moves focus to the combo without touching any connection.
            if (cboNegocio.SelectedIndex < 0
                || cboNegocio.SelectedIndex >= _negocios.Count)
            {
                FrmMensaje.Error(this, "Seleccione la empresa a la que desea entrar.", null, "Entrar a Bradavel");
                cboNegocio.Focus();
                return false;
            }

            var negocioElegido = _negocios[cboNegocio.SelectedIndex];
            // The same item as the last successful preparation returns true at once, so a failed
            // password attempt doesn't reconnect or rerun migrations. Choosing a different item
            // runs everything again.
            if (ReferenceEquals(_negocioPreparado, negocioElegido))
                return true;

            // The form stays disabled while connecting, migrating and loading. The finally
            // re-enables it on every exit, including after an exception or a requested exit.
            this.Enabled = false;
            try
            {
                var resultado = Program.ConectarNegocio(negocioElegido, modoMultiNegocio: true);
                // A cancelled connection ends the whole application rather than going back to the
                // login.
                if (resultado == Program.ResultadoConexionNegocio.Cancelada)
                {
                    Application.Exit();
                    return false;
                }
                // Any result other than success or cancellation keeps the login open, so another
                // business can be chosen. _negocioPreparado stays as it was.
                if (resultado != Program.ResultadoConexionNegocio.Exitosa)
                {
                    this.Enabled = true;
                    txtUsuario.Focus();
                    return false;
                }

                // A false result from the migrations ends the application, so no login ever runs
                // against a database whose migrations failed.
                if (!Migrations.MigrationRunner.Ejecutar())
                {
                    Application.Exit();
                    return false;
                }

                // This runs the same pre-login load as a single-business startup, but for the
                // chosen business. The business is recorded as prepared only after the load
                // finishes, so if it throws, the next click starts over.
                await EjecutarCargaPreLoginAsync();
                _negocioPreparado = negocioElegido;
                return true;
            }
            finally
            {
                this.Enabled = true;
            }
        }

        /// <summary>
        /// This handler is shared by the user box, the password box and both buttons, and it acts
        /// only on Enter (character 13), which it always marks as handled. From the user box, focus
        /// moves to the password box. From the password box in multi-business mode, PerformClick
        /// runs the entry directly. In single-business mode, focus moves to ENTRAR, and leaving the
        /// password box raises Validated, which the designer wires to btnEntrar_Click. On either
        /// button, Enter is marked handled and nothing else happens.
        /// </summary>
        private void txt_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                if (e.KeyChar == Convert.ToChar(13))
                {
                    e.Handled = true;
                    if (((Control)sender).Name == "txtUsuario")
                        txtContrasena.Focus();
                    else if (((Control)sender).Name == "txtContrasena")
                    {
                        // En modo multi-negocio ENTRAR prepara la empresa del combo
                        // antes de validar el usuario contra esa base.
                        if (_esModoMultiNegocio)
                            btnEntrar.PerformClick();
                        else
                            btnEntrar.Focus();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void btnSalir_Click(object sender, EventArgs e)
        {
            // SALIR ends the whole application, not just this form.
            try
            {
                Application.Exit();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void Login_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // The designer sets KeyPreview, so the form sees Escape before the focused control
                // does. Escape from any control therefore ends the application.
                if (e.KeyCode == Keys.Escape)
                    Application.Exit();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Valida resoluciones vencidas y porcentaje de numeración usada
        /// </summary>
        private void ValidarResolucionesVencidas()
        {
            // Only active, unexpired resolutions are loaded, using the Propietario flag. The rows
            // are checked in two passes, first the numbering and then the expiry date. Each
            // matching row shows its own dialog, so one resolution can produce two warnings.
            ResolucionesFacturasVenta objResolucionesFacturasVenta = new ResolucionesFacturasVenta();
            objResolucionesFacturasVenta.ConsultarResolucionesFacturasVentaActivasNoVencidas(VariablesGlobales.Propietario);

            decimal decNumInicial = 0;
            decimal decNumFinal = 0;
            decimal decNumActual = 0;
            decimal decTotal = 0;
            decimal decTotalUtilizado = 0;
            decimal decTotalDisponible = 0;
            decimal decPorcentajeDisponible = 0;

            for (int i = 0; i < objResolucionesFacturasVenta.DT.Rows.Count; i++)
            {
                decNumInicial = Convert.ToDecimal(objResolucionesFacturasVenta.DT.Rows[i]["NumeroInicial"]);
                decNumFinal = Convert.ToDecimal(objResolucionesFacturasVenta.DT.Rows[i]["NumeroFinal"]);
                // NumeroActual is treated as the next number to issue, so subtracting 1 gives the
                // last number used.
                decNumActual = Convert.ToDecimal(objResolucionesFacturasVenta.DT.Rows[i]["NumeroActual"]) - 1;
                // Example: with NumeroInicial 1, NumeroFinal 1000 and NumeroActual 951, the last
                // number used is 950, the total is 1000, 950 are used and 50 remain, which is 5%.
                // That triggers the warning, while NumeroActual 950 leaves 51 (5.1%) and does not.
                decTotal = decNumFinal - decNumInicial + 1;
                decTotalUtilizado = decNumActual - decNumInicial + 1;
                decTotalDisponible = decTotal - decTotalUtilizado;
                decPorcentajeDisponible = (decTotalDisponible / decTotal) * 100;

                // The 5% threshold is inclusive, so exactly 5% remaining already shows the
                // warning.
                if (decPorcentajeDisponible <= 5)
                {
                    var cultura = System.Globalization.CultureInfo.GetCultureInfo("es-CO");
                    string resolucion = objResolucionesFacturasVenta.DT.Rows[i]["Resolucion"].ToString();
                    // The final and current numbers are rounded to whole numbers and formatted
                    // with es-CO group separators. The percentage is rounded to two decimals and
                    // formatted with the thread culture set before this method runs.
                    string finalFormat = Math.Round(decNumFinal, 0).ToString("N0", cultura);
                    string actualFormat = Math.Round(decNumActual, 0).ToString("N0", cultura);
                    string disponibleFormat = Math.Round(decPorcentajeDisponible, 2).ToString();

                    var configAgotando = MensajeConfig.Crear()
                        .ConTitulo("Numeración Próxima a Agotarse - Bradavel")
                        .ConTituloEncabezado("Numeración de Resolución")
                        .ConMensaje($"La Resolución {resolucion} está próxima a agotarse.")
                        .ConDetalle(
                            $"Número final autorizado: {finalFormat}\n" +
                            $"Número actual: {actualFormat}\n" +
                            $"Numeración disponible: {disponibleFormat}%\n\n" +
                            "Por favor envíe una foto de este mensaje al Contador por WhatsApp para tramitar la renovación.")
                        .ComoAdvertencia()
                        .ConBotones(BotonesMensaje.OK)
                        .ConAnchoMaximo(480);
                    FrmMensaje.Mostrar(this, configAgotando);
                }
            }

            DateTime dtmFechaInicial;
            DateTime dtmFechaFinal;
            for (int i = 0; i < objResolucionesFacturasVenta.DT.Rows.Count; i++)
            {
                // Rows with an empty FechaExpedicion are skipped in the date pass, though they
                // were still checked in the numbering pass.
                if (objResolucionesFacturasVenta.DT.Rows[i]["FechaExpedicion"].ToString().Length > 0)
                {
                    dtmFechaInicial = Convert.ToDateTime(objResolucionesFacturasVenta.DT.Rows[i]["FechaExpedicion"]);
                    // The last valid day is the issue date plus DuracionMeses months, minus one
                    // day. For example, a resolution issued on the 10th with 12 months is valid
                    // through the 9th twelve months later.
                    dtmFechaFinal = dtmFechaInicial
                        .AddMonths(Convert.ToInt32(objResolucionesFacturasVenta.DT.Rows[i]["DuracionMeses"]))
                        .AddDays(-1);

                    TimeSpan ts = dtmFechaFinal.Subtract(DateTime.Now.Date);
                    // Days is negative once the last valid day has passed and 0 on that day
                    // itself. The test "at most 5" therefore also catches resolutions that have
                    // already expired.
                    if (ts.Days <= 5)
                    {
                        string resolucion = objResolucionesFacturasVenta.DT.Rows[i]["Resolucion"].ToString();
                        string fechaVenc = dtmFechaFinal.ToShortDateString();
                        string diasRestantes = ts.Days.ToString();

                        var configVenc = MensajeConfig.Crear()
                            .ConTitulo("Resolución Próxima a Vencer - Bradavel")
                            .ConTituloEncabezado("Vencimiento de Resolución")
                            .ConMensaje($"La Resolución {resolucion} está próxima a vencer.")
                            .ConDetalle(
                                $"Fecha de vencimiento: {fechaVenc}\n" +
                                $"Días restantes: {diasRestantes}\n\n" +
                                "Por favor envíe una foto de este mensaje al Contador por WhatsApp para tramitar la renovación.")
                            .ComoAdvertencia()
                            .ConBotones(BotonesMensaje.OK)
                            .ConAnchoMaximo(480);
                        FrmMensaje.Mostrar(this, configVenc);
                    }
                }
            }
        }

        /// <summary>
        /// Valida informacion de vencimiento de certificado digital desde API
        /// </summary>
        private void ValidarVencimientoCertificado(UpdateInfo updateInfo)
        {
            try
            {
                // Verificar si la API devolvio informacion de vencimiento del certificado
                if (!updateInfo.CertificadoDiasRestantes.HasValue)
                    return;

                // No value from the API means no certificate data, so nothing is shown.
                int diasRestantes = updateInfo.CertificadoDiasRestantes.Value;

                // Mostrar alerta 15 dias antes del vencimiento
                if (diasRestantes <= 15)
                {
                    string mensajeDias;
                    FacturacionWindows.Formularios.TipoMensaje tipoMsg;

                    if (diasRestantes < 0)
                    {
                        mensajeDias = $"VENCIÓ hace {Math.Abs(diasRestantes)} día(s)";
                        tipoMsg = FacturacionWindows.Formularios.TipoMensaje.Error;
                    }
                    else if (diasRestantes == 0)
                    {
                        mensajeDias = "VENCE HOY";
                        tipoMsg = FacturacionWindows.Formularios.TipoMensaje.Error;
                    }
                    else
                    {
                        mensajeDias = $"vence en {diasRestantes} día(s)";
                        tipoMsg = FacturacionWindows.Formularios.TipoMensaje.Advertencia;
                    }

                    // The expiry date uses the fixed dd/MM/yyyy pattern whatever the culture is. A
                    // missing date shows "No disponible", but the message is still shown.
                    var fechaVencStr = updateInfo.CertificadoFechaVencimiento.HasValue ? 
                                       updateInfo.CertificadoFechaVencimiento.Value.ToString("dd/MM/yyyy") : 
                                       "No disponible";

                    var configCert = MensajeConfig.Crear()
                        .ConTitulo("Certificado Digital - Bradavel")
                        .ConTituloEncabezado("Vencimiento de Certificado Digital")
                        .ConMensaje($"El certificado digital de facturación electrónica {mensajeDias}.")
                        .ConDetalle(
                            $"Fecha de vencimiento: {fechaVencStr}\n\n" +
                            "Por favor envíe una foto de este mensaje a soporte técnico por WhatsApp para iniciar el trámite de renovación.")
                        .ConTipo(tipoMsg)
                        .ConBotones(BotonesMensaje.OK)
                        .ConAnchoMaximo(480);
                    FrmMensaje.Mostrar(this, configCert);
                }
            }
            catch
            {
                // No hacer nada si falla la validación del certificado
            }
        }
    }
}
