using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ClosedXML.Excel;
using FacturacionWindows.Formularios;
using FacturacionWindows.Infrastructure.Configuration;
using FacturacionWindows.Services;
using FacturacionWindows.Services.Actualizacion;
using FacturacionWindows.Models.Actualizacion;
using FacturacionWindows.Progreso;
using FacturacionWindows.Config;

namespace FacturacionWindows
{
    public partial class FormBase : Form
    {
        #region Propiedades para el menú EXTREMOS

            private bool _mostrarMenu = true;
            /// <summary>
            /// Ocultar o mostrar el menú EXTREMOS
            /// </summary>
            public bool MostrarMenu
            {
                get { return _mostrarMenu; }
                set
                {
                    _mostrarMenu = value;
                    if (mnuGeneral != null)
                    {
                        mnuGeneral.Visible = _mostrarMenu;
                    }
                }
            }

            private bool _mostrarBotonCerrar = false;
            /// <summary>
            /// Ocultar o mostrar el botón X (cerrar) en la barra superior
            /// </summary>
            public bool MostrarBotonCerrar
            {
                get { return _mostrarBotonCerrar; }
                set
                {
                    _mostrarBotonCerrar = value;
                    this.ControlBox = _mostrarBotonCerrar;
                }
            }

            private MenuItemActivo _itemActivo = MenuItemActivo.Ninguno;
            /// <summary>
            /// Ítem del menú que se marcará como seleccionado (con check)
            /// </summary>
            public MenuItemActivo ItemMenuActivo
            {
                get { return _itemActivo; }
                set
                {
                    _itemActivo = value;
                    ActualizarCheckMenus();
                }
            }
            #endregion

            public FormBase()
            {
                InitializeComponent();

                this.Icon = FacturacionWindows.Properties.Resources.favicon;

                // Configurar visibilidad del botón cerrar
                this.ControlBox = _mostrarBotonCerrar;

                // Siempre deshabilitar maximizar y minimizar
                this.MaximizeBox = false;
                this.MinimizeBox = false;

                // Aplicar visibilidad del menú
                if (mnuGeneral != null)
                {
                    mnuGeneral.Visible = _mostrarMenu;
                }

                // ===== OCULTAR OPCIONES SEGÚN PERFIL DE USUARIO =====
                // Si NO es ADMINISTRADOR ni SUPERADMINISTRADOR
                // NO mostrar "Parámetros del Sistema"
                if (VariablesGlobales.IdPerfil != Convert.ToInt32(Enumeradores.Perfiles.SUPERADMINISTRADOR) &&
                    VariablesGlobales.IdPerfil != Convert.ToInt32(Enumeradores.Perfiles.ADMINISTRADOR))
                {
                    FrmParametrosSistemaToolStripMenuItem.Visible = false;
                }
                else
                {
                    // Administradores: opción para restaurar un borrador archivado
                    // al final del menú Configuración.
                    configuracionToolStripMenuItem.DropDownItems
                        .Add("Restaurar borrador archivado…", null, RestaurarBorrador);
                }

                ConfigurarMenuExportarExcel();
            }

            // Menú Configuración > "Restaurar borrador archivado…" (solo administrador).
            private void RestaurarBorrador(object sender, EventArgs e)
            {
                if (!VariablesGlobales.IdEmpresa.HasValue || !VariablesGlobales.IdUsuario.HasValue)
                    return;
                if (VariablesGlobales.IdPerfil != 2 && VariablesGlobales.IdPerfil != 1)
                    return;
                int idEmpresa = VariablesGlobales.IdEmpresa.Value;
                int idUsuario = VariablesGlobales.IdUsuario.Value;
                string cs = AppConfig.GetConnectionString();

                using (var dlg = new OpenFileDialog())
                {
                    dlg.Title = "Seleccione el respaldo del borrador";
                    dlg.Filter = "Respaldo de borradores Bradavel (*.solapbak)|*.solapbak";
                    try
                    {
                        string dir = ArchivoBorradores.DirectorioDeEmpresa(cs, idEmpresa);
                        dlg.InitialDirectory = System.IO.Directory.Exists(dir)
                            ? dir : ArchivoBorradores.DirectorioBase;
                        if (dlg.ShowDialog(this) != DialogResult.OK) return;

                        // Confirmar antes de restaurar, mostrando los datos del respaldo.
                        using (var ds = ArchivoBorradores.Leer(cs, idEmpresa, dlg.FileName))
                        {
                            var cab = ds.Tables["FacturasVenta"].Rows[0];
                            string msg = string.Format(
                                "¿Restaurar {0} (Id {1}) del {2:d} con {3} líneas en {4}?",
                                cab["Numero"], cab["Id"], cab["Fecha"],
                                ds.Tables["FacturasVentaDetalle"].Rows.Count,
                                VariablesGlobales.NombreComercialEmpresa);
                            if (FrmMensaje.Pregunta(this, msg, "Restaurar borrador")
                                != ResultadoMensaje.Si) return;
                        }

                        RetencionBorradores.RestaurarComoAdministrador(
                            cs, idEmpresa, idUsuario, dlg.FileName);

                        FrmMensaje.Exito(this,
                            "El borrador y sus líneas están disponibles en la consulta de ventas.",
                            "Éxito - Bradavel");
                    }
                    catch (InvalidOperationException ex)
                    {
                        FrmMensaje.Error(this, ex.Message, null, "Error - Bradavel");
                    }
                    catch (Exception ex)
                    {
                        // Se registra solo el tipo de error; al usuario no se le revela el motivo.
                        Utilidades.LogBradavel.Escribir("WARN",
                            "Restaurar borrador: " + ex.GetType().Name);
                        FrmMensaje.Error(this,
                            "No se pudo verificar el respaldo con este equipo y esta base. "
                            + "Revise el archivo y el acceso e inténtelo de nuevo.",
                            null, "Error - Bradavel");
                    }
                }
            }

        // Tamaño máximo que el diseñador dejó en MaximumSize (escalado por el Designer)
        private Size _maxSizeEscalado;
        private bool _teniaMaximumSize;
        private bool _teniaMinimumSize;

        protected override void OnLoad(EventArgs e)
        {
            _teniaMaximumSize = MaximumSize != Size.Empty;
            _teniaMinimumSize = MinimumSize != Size.Empty;
            _maxSizeEscalado = MaximumSize;
            MaximumSize = Size.Empty;
            MinimumSize = Size.Empty;
            base.OnLoad(e);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // Un formulario que encaja queda exacto; uno que no cabe se acota.
            var area = Screen.FromControl(this).WorkingArea;

            if (_teniaMaximumSize)
            {
                // Se acota al área de trabajo y se centra si cambió de tamaño.
                // MaximumSize queda igual al tamaño final.
                int ancho = Math.Min(_maxSizeEscalado.Width, area.Width);
                int alto = Math.Min(_maxSizeEscalado.Height, area.Height);

                bool cambio = Width != ancho || Height != alto;
                Size = new Size(ancho, alto);
                if (_teniaMinimumSize)
                    MinimumSize = Size;
                MaximumSize = Size;

                if (cambio)
                    Location = new Point(
                        area.X + (area.Width - Width) / 2,
                        area.Y + (area.Height - Height) / 2);
            }
            else
            {
                bool cambio = false;
                if (Width > area.Width) { Width = area.Width; cambio = true; }
                if (Height > area.Height) { Height = area.Height; cambio = true; }
                if (_teniaMinimumSize)
                    MinimumSize = Size;

                if (cambio)
                    Location = new Point(
                        area.X + (area.Width - Width) / 2,
                        area.Y + (area.Height - Height) / 2);
            }
        }

        #region Métodos de Check en Menú

        /// <summary>
        /// Marca el ítem del menú correspondiente según ItemMenuActivo
        /// </summary>
        private void ActualizarCheckMenus()
        {
            if (mnuGeneral == null) return;

            // Desmarcar todos primero
            DesmarcarTodosLosItems();

            // Marcar el ítem activo
            switch (_itemActivo)
            {
                case MenuItemActivo.BuscarFacturasVenta:
                    buscarFacturasDeVentaToolStripMenuItem.Checked = true;
                    break;
                case MenuItemActivo.BuscarComprobantesEgreso:
                    buscarComprobantesDeEgresoAbonosAComprasToolStripMenuItem.Checked = true;
                    break;
                case MenuItemActivo.BuscarNotasCredito:
                    buscarNotasCreditoToolStripMenuItem.Checked = true;
                    break;
                case MenuItemActivo.BuscarNominasElectronicas:
                    buscarNominasElectronicasToolStripMenuItem.Checked = true;
                    break;
                case MenuItemActivo.BuscarDocumentosSoporte:
                    buscarDocumentosSoporteElectronicosToolStripMenuItem.Checked = true;
                    break;
                case MenuItemActivo.ReportarCaja:
                    cajaToolStripMenuItem.Checked = true;
                    break;
                case MenuItemActivo.ReportarVentas:
                    reportarTotalesVentasToolStripMenuItem.Checked = true;
                    break;
                case MenuItemActivo.IngresarFacturaVenta:
                    ingresarFacturasDeVentaToolStripMenuItem.Checked = true;
                    break;
                case MenuItemActivo.IngresarComprobanteIngreso:
                    ingresarComprobanteDeIngresoToolStripMenuItem.Checked = true;
                    break;
                case MenuItemActivo.IngresarComprobanteEgreso:
                    ingresarComprobantesDeEgresoAbonosAComprasToolStripMenuItem.Checked = true;
                    break;
                case MenuItemActivo.IngresarNotaCredito:
                    ingresarNotasCreditoToolStripMenuItem.Checked = true;
                    break;
                case MenuItemActivo.IngresarNomina:
                    ingresarNominaToolStripMenuItem.Checked = true;
                    break;
                case MenuItemActivo.IngresarDocumentoSoporte:
                    ingresarDocumentoSoporteToolStripMenuItem.Checked = true;
                    break;
                case MenuItemActivo.BuscarNumeraciones:
                    FrmBuscarNumeracionesToolStripMenuItem.Checked = true;
                    break;
                case MenuItemActivo.GestionDispositivos:
                    FrmDispositivosFacturacionToolStripMenuItem.Checked = true;
                    break;
                case MenuItemActivo.ParametrosSistema:
                    FrmParametrosSistemaToolStripMenuItem.Checked = true;
                    break;
                case MenuItemActivo.ReportesVentas:
                    ventasReporteToolStripMenuItem.Checked = true;
                    break;
            }
        }

        /// <summary>
        /// Desmarca todos los ítems del menú
        /// </summary>
        private void DesmarcarTodosLosItems()
        {
            // Facturación
            ingresarFacturasDeVentaToolStripMenuItem.Checked = false;
            ingresarComprobanteDeIngresoToolStripMenuItem.Checked = false;
            ingresarComprobantesDeEgresoAbonosAComprasToolStripMenuItem.Checked = false;
            ingresarNotasCreditoToolStripMenuItem.Checked = false;
            ingresarNominaToolStripMenuItem.Checked = false;
            ingresarDocumentoSoporteToolStripMenuItem.Checked = false;
            buscarFacturasDeVentaToolStripMenuItem.Checked = false;
            buscarComprobantesDeEgresoAbonosAComprasToolStripMenuItem.Checked = false;
            buscarNotasCreditoToolStripMenuItem.Checked = false;
            buscarNominasElectronicasToolStripMenuItem.Checked = false;
            buscarDocumentosSoporteElectronicosToolStripMenuItem.Checked = false;

            // Reportes
            ventasReporteToolStripMenuItem.Checked = false;
            cajaToolStripMenuItem.Checked = false;
            reportarTotalesVentasToolStripMenuItem.Checked = false;

            // Configuración
            FrmBuscarNumeracionesToolStripMenuItem.Checked = false;
            FrmDispositivosFacturacionToolStripMenuItem.Checked = false;
            FrmParametrosSistemaToolStripMenuItem.Checked = false;
        }
        #endregion


        #region Propiedades para ocultar el botón X
        protected override CreateParams CreateParams
    {
        get
        {
            CreateParams baseParams = base.CreateParams;

            // Si MostrarBotonCerrar es false, ocultar el botón X
            if (!_mostrarBotonCerrar)
            {
                baseParams.ClassStyle |= 0x200; // CS_NOCLOSE - deshabilita el menú de cerrar
            }

            return baseParams;
        }
    }
    #endregion


    #region Métodos para Actualización INTELIGENTE con DESCARGA VISIBLE

        private UpdateService _updateService;

        private UpdateService ObtenerUpdateService()
        {
            if (_updateService == null)
            {
                _updateService = new UpdateService(
                    () => VariablesGlobales.NitEmpresa ?? VariablesGlobales.IdentificadorEmpresa,
                    () => VariablesGlobales.NombreComercialEmpresa ?? VariablesGlobales.NomComerEmisor,
                    () => VariablesGlobales.VersionFacturador
                );
            }
            return _updateService;
        }

       

        /// <summary>
        /// Verifica actualizaciones al iniciar el sistema
        /// </summary>
        public async Task VerificarActualizacionesAsync()
        {
            try
            {
                var updateService = ObtenerUpdateService();

                if (updateService.DebeVerificarActualizacion())
                {
                    var resultado = await updateService.VerificarActualizacionSeguroAsync();

                    if (resultado.Exitoso && resultado.UpdateInfo.HayActualizacion)
                    {
                        MostrarDialogoActualizacion(resultado.UpdateInfo);
                    }
                }
            }
            catch (Exception)
            {
                // No hacer nada - no interrumpir el inicio del sistema
            }
        }


        /// <summary>
        /// Muestra diálogo cuando hay actualización disponible
        /// </summary>
        private void MostrarDialogoActualizacion(UpdateInfo info)
        {
            if (info.TieneSoporteActivo)
            {
                MessageBox.Show(
                    $"🎉 Nueva versión {info.Version} disponible\n\n" +
                    $"La actualización se descargará e instalará automáticamente.\n" +
                    $"Bradavel se reiniciará al terminar.",
                    "Actualización Disponible",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information
                );

                IniciarProcesoActualizacionConProgreso(info);
            }
            else
            {
                MostrarMensajeVentaActualizacion(info);
            }
        }

        /// <summary>
        /// Muestra mensaje de venta para renovar soporte
        /// </summary>
        private void MostrarMensajeVentaActualizacion(UpdateInfo info)
        {
            string mensaje =
                $"════════════════════════════════════════\n" +
                $"   🚀 ¡NUEVA VERSIÓN {info.Version} DISPONIBLE!\n" +
                $"════════════════════════════════════════\n\n";

            if (!string.IsNullOrEmpty(info.Changelog))
            {
                mensaje += $"✨ NOVEDADES Y MEJORAS:\n" +
                          $"────────────────────────────────────────\n" +
                          $"{info.Changelog}\n\n";
            }

            mensaje +=
                $"💎 BENEFICIOS DE ACTUALIZAR:\n" +
                $"────────────────────────────────────────\n" +
                $"✅ Nuevas funcionalidades\n" +
                $"✅ Mejoras de rendimiento\n" +
                $"✅ Corrección de errores\n" +
                $"✅ Cumplimiento con normativas DIAN\n" +
                $"✅ Soporte técnico prioritario\n\n" +

                $"════════════════════════════════════════\n" +
                $"   📞 ¡RENUEVE SU SOPORTE AHORA!\n" +
                $"════════════════════════════════════════\n\n" +
                $"📱 WhatsApp: {UpdateConfig.WhatsAppSoporte}\n" +
                $"📧 Email: {UpdateConfig.EmailSoporte}\n\n" +
                $"💬 Escríbanos para conocer nuestros planes\n" +
                $"   de soporte y actualización.\n\n" +
                $"────────────────────────────────────────\n" +
                $"Su versión actual: {info.VersionActual}\n" +
                $"────────────────────────────────────────";

            var resultado = MessageBox.Show(
                mensaje + "\n\n¿Desea abrir WhatsApp para contactarnos?",
                "🔔 Actualización Disponible - Renueve su Soporte",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Information
            );

            if (resultado == DialogResult.Yes)
            {
                AbrirWhatsAppSoporte(info);
            }
        }

        /// <summary>
        /// Abre WhatsApp con mensaje pre-cargado
        /// </summary>
        private void AbrirWhatsAppSoporte(UpdateInfo info)
        {
            try
            {
                string telefono = UpdateConfig.WhatsAppSoporte
                    .Replace(" ", "")
                    .Replace("-", "")
                    .Replace("+", "");

                string mensajePreCargado = $"Hola, uso Bradavel versión {info.VersionActual} y quiero actualizar a la versión {info.Version}. " +
                                          $"Mi NIT es: {VariablesGlobales.NitEmpresa ?? VariablesGlobales.IdentificadorEmpresa}. " +
                                          $"¿Me pueden dar información sobre los planes de soporte?";

                string url = $"https://wa.me/{telefono}?text={Uri.EscapeDataString(mensajePreCargado)}";

                System.Diagnostics.Process.Start(url);
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    $"No se pudo abrir WhatsApp.\n\n" +
                    $"Contáctenos directamente al:\n" +
                    $"📱 {UpdateConfig.WhatsAppSoporte}\n\n" +
                    $"Error: {ex.Message}",
                    "Información",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information
                );
            }
        }

        /// <summary>
        /// Inicia proceso de actualización CON diálogo de progreso VISIBLE
        /// </summary>
        private async void IniciarProcesoActualizacionConProgreso(UpdateInfo info)
        {
            var updateService = ObtenerUpdateService();

            // Crear configuración de progreso
            var config = ProgresoConfig.Crear()
                .ConTitulo($"Actualizando a versión {info.Version}")
                .ConMensaje("Preparando descarga...")
                .ConIcono(IconoAnimado.Actualizacion)
                .ConTema(TemaProgreso.Principal)
                .MostrandoPorcentaje(true)
                .MostrandoTiempo(true)
                .NoCancelable();

            using (var frmProgreso = new FrmProgreso(config))
            {
                // Deshabilitar el formulario principal (pero siguen visibles)
                this.Enabled = false;

                // Mostrar el diálogo de progreso
                frmProgreso.Show(this);
                frmProgreso.BringToFront();

                try
                {
                    // Mostrar indeterminado mientras conecta
                    frmProgreso.ReportarProgreso(-1, "Conectando con el servidor...", null);
                    await Task.Delay(500); // Pequeña pausa para que se vea

                    // Iniciar descarga con progreso
                    frmProgreso.ReportarProgreso(0, "Iniciando descarga...", null);

                    // Suscribirse a eventos de progreso
                    updateService.ProgresoDescarga += (sender, args) =>
                    {
                        frmProgreso.ReportarProgreso(
                            args.Porcentaje,
                            $"Descargando... {args.Porcentaje}%",
                            args.ProgresoFormateado
                        );
                    };

                    // Descargar la actualización
                    string rutaArchivo = await updateService.DescargarActualizacionAsync(info);

                    // Descarga completada
                    frmProgreso.ReportarProgreso(100, "✅ Descarga completada", null);
                    await Task.Delay(1000); // Mostrar "100%" por un segundo

                    // Mostrar mensaje de instalación
                    frmProgreso.ReportarProgreso(-1, "Preparando instalación...", "Bradavel se reiniciará automáticamente");
                    await Task.Delay(1500);

                    // Cerrar diálogo de progreso
                    frmProgreso.Close();

                    // Iniciar instalador
                    if (updateService.IniciarActualizacion(rutaArchivo))
                    {
                        // Cerrar balanza compartida antes de cerrar Bradavel
                        BalanzaCompartida.Cerrar();

                        // Cerrar Bradavel inmediatamente
                        System.Windows.Forms.Application.Exit();
                    }
                    else
                    {
                        this.Enabled = true;
                        MessageBox.Show(
                            $"No se pudo iniciar el instalador.\n\n" +
                            $"La actualización se descargó en:\n{rutaArchivo}\n\n" +
                            $"Puede ejecutarla manualmente.",
                            "Aviso",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning
                        );
                    }
                }
                catch (Exception ex)
                {
                    frmProgreso.Close();
                    this.Enabled = true;

                    MessageBox.Show(
                        $"Error al descargar la actualización:\n{ex.Message}",
                        "Error",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error
                    );
                }
            }
        }

        #endregion

        #region eventos menu

        private const string UrlAyudaBradavel = "https://ayuda.bradavel.example";

        private void ayudaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (Services.Uso.UsageMonitor.Enter(this, sender, "ayudaToolStripMenuItem"))
            {
                string urlAyuda = System.Configuration.ConfigurationManager.AppSettings["AyudaUrl"] ?? UrlAyudaBradavel;
                try
                {
                    System.Diagnostics.Process.Start(urlAyuda);
                }
                catch (Exception ex)
                {
                    FrmMensaje.Mostrar(this, MensajeConfig.Crear()
                        .ConTitulo("Aprende Bradavel")
                        .ConMensaje("No se pudo abrir el navegador.\n\nPuede entrar manualmente a:\n" + urlAyuda)
                        .ComoError()
                        .ConDetalleTecnico(ex.ToString())
                        .MostrandoDetalleTecnico());
                }
            }
        }

        private void acercaDeBradavelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (Services.Uso.UsageMonitor.Enter(this, sender, "acercaDeBradavelToolStripMenuItem"))
            {
                string mensaje =
                    $"BRADAVEL - Sistema de Facturación e Inventario\n\n" +
                    $"Versión: {VariablesGlobales.VersionFacturador}\n" +
                    $"Empresa: {VariablesGlobales.NombreComercialEmpresa ?? VariablesGlobales.NomComerEmisor}\n" +
                    $"NIT: {VariablesGlobales.NitEmpresa ?? VariablesGlobales.IdentificadorEmpresa}\n\n" +
                    $"© RalneFen\n" +
                    $"Soporte: {UpdateConfig.WhatsAppSoporte}";

                MessageBox.Show(mensaje, "Acerca de Bradavel", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }


        private void ingresarFacturasDeVentaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (Services.Uso.UsageMonitor.Enter(this, sender, "ingresarFacturasDeVentaToolStripMenuItem_Click"))
            {
                try
                {
                    // Simplemente crear y mostrar el nuevo formulario
                    IngresarFacturasVenta formulario = new IngresarFacturasVenta();
                    formulario.Show();
                    this.Dispose();  // Liberar recursos
                    this.Close();      // Cerrar este formulario
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error: {ex.Message}");
                }
            }
        }
        private void ingresarComprobanteDeIngresoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (Services.Uso.UsageMonitor.Enter(this, sender, "ingresarComprobanteDeIngresoToolStripMenuItem_Click"))
            {
                try
                {
                    IngresarCI formulario = new IngresarCI();
                    formulario.Show();
                    this.Dispose();  // Liberar recursos
                    this.Close();      // Cerrar este formulario
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error: {ex.Message}");
                }
            }
        }
        private void ingresarComprobantesDeEgresoAbonosAComprasToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (Services.Uso.UsageMonitor.Enter(this, sender, "ingresarComprobantesDeEgresoAbonosAComprasToolStripMenuItem_Click"))
            {
                try
                {
                    IngresarCE formulario = new IngresarCE();
                    formulario.Show();
                    this.Dispose();  // Liberar recursos
                    this.Close();      // Cerrar este formulario
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error: {ex.Message}");
                }
            }
        }
        private void ingresarNotasCreditoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (Services.Uso.UsageMonitor.Enter(this, sender, "ingresarNotasCreditoToolStripMenuItem_Click"))
            {
                try
                {
                    IngresarNotasCredito formulario = new IngresarNotasCredito();
                    formulario.Show();
                    this.Dispose();  // Liberar recursos
                    this.Close();      // Cerrar este formulario
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error: {ex.Message}");
                }
            }
        }
        private void ingresarNominaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (Services.Uso.UsageMonitor.Enter(this, sender, "ingresarNominaToolStripMenuItem_Click"))
            {
                try
                {
                    if (!string.IsNullOrWhiteSpace(VariablesGlobales.TokenSoenac))
                    {
                        IngresarNomina formulario = new IngresarNomina();
                        formulario.Show();
                        this.Dispose();  // Liberar recursos
                        this.Close();      // Cerrar este formulario
                    }
                    else
                    {
                        MessageBox.Show("La Empresa no tiene configurada la Transmisión de Nómina Electrónica");
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error: {ex.Message}");
                }
            }
        }
        private void ingresarDocumentoSoporteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (Services.Uso.UsageMonitor.Enter(this, sender, "ingresarDocumentoSoporteToolStripMenuItem_Click"))
            {
                try
                {
                    if (!string.IsNullOrWhiteSpace(VariablesGlobales.TokenSoenac))
                    {
                        IngresarDocumentoSoporte formulario = new IngresarDocumentoSoporte();
                        formulario.Show();
                        this.Dispose();  // Liberar recursos
                        this.Close();      // Cerrar este formulario
                    }
                    else
                    {
                        MessageBox.Show("La Empresa no tiene configurada la Transmisión de Documento Soporte Electrónico.");
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error: {ex.Message}");
                }
            }
        }
        private void buscarFacturasDeVentaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (Services.Uso.UsageMonitor.Enter(this, sender, "buscarFacturasDeVentaToolStripMenuItem_Click"))
            {
                try
                {
                    BuscarFacturasVenta formulario = new BuscarFacturasVenta();
                    formulario.Show();
                    this.Dispose();  // Liberar recursos
                    this.Close();      // Cerrar este formulario
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error: {ex.Message}");
                }
            }
        }
        private void buscarComprobantesDeEgresoAbonosAComprasToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (Services.Uso.UsageMonitor.Enter(this, sender, "buscarComprobantesDeEgresoAbonosAComprasToolStripMenuItem_Click"))
            {
                try
                {
                    BuscarCE formulario = new BuscarCE();
                    formulario.Show();
                    this.Dispose();  // Liberar recursos
                    this.Close();      // Cerrar este formulario
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error: {ex.Message}");
                }
            }
        }
        private void cerrarSesionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (Services.Uso.UsageMonitor.Enter(this, sender, "cerrarSesionToolStripMenuItem_Click"))
            {
                try
                {
                    // Cerrar balanza compartida antes de cerrar sesion
                    BalanzaCompartida.Cerrar();
                    VariablesGlobales.ReiniciarVariables();
                    Login formulario = new Login();
                    formulario.Show();
                    this.Dispose();  // Liberar recursos
                    this.Close();      // Cerrar este formulario
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error: {ex.Message}");
                }
            }
        }
        private void salirToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (Services.Uso.UsageMonitor.Enter(this, sender, "salirToolStripMenuItem"))
            {
                try
                {
                    // Cerrar balanza compartida antes de salir
                    BalanzaCompartida.Cerrar();
                    Application.Exit();

                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        // Metodo para mostrar solo el menu Volver
        public void MostrarSoloMenuVolver()
        {
            if (mnuGeneral == null) return;

            // Ocultar todos los menús menos Volver
            facturacionToolStripMenuItem.Visible = false;
            reportesToolStripMenuItem.Visible = false;
            configuracionToolStripMenuItem.Visible = false;
            abrirCajonToolStripMenuItem.Visible = false;
            ayudaToolStripMenuItem.Visible = false;
            acercaDeBradavelToolStripMenuItem.Visible = false;
            cerrarSesionToolStripMenuItem.Visible = false;
            salirToolStripMenuItem.Visible = false;

            // Mostrar solo Volver
            volverToolStripMenuItem.Visible = true;
        }

        private void volverToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (Services.Uso.UsageMonitor.Enter(this, sender, "volverToolStripMenuItem"))
            {
                try
                {
                    // Limpiar variables globales de factura de apartado
                    VariablesGlobales.Ori = null;
                    VariablesGlobales.IdApa = null;
                    VariablesGlobales.NumApa = null;

                    this.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }
        private void buscarNotasCreditoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (Services.Uso.UsageMonitor.Enter(this, sender, "buscarNotasCreditoToolStripMenuItem_Click"))
            {
                try
                {
                    BuscarNotasCredito formulario = new BuscarNotasCredito();
                    formulario.Show();
                    this.Dispose();  // Liberar recursos
                    this.Close();      // Cerrar este formulario
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error: {ex.Message}");
                }
            }
        }
        private void buscarNominasElectronicasToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (Services.Uso.UsageMonitor.Enter(this, sender, "buscarNominasElectronicasToolStripMenuItem_Click"))
            {
                try
                {
                    if (!string.IsNullOrWhiteSpace(VariablesGlobales.TokenSoenac))
                    {
                        BuscarNominasElectronicas formulario = new BuscarNominasElectronicas();
                        formulario.Show();
                        this.Dispose();  // Liberar recursos
                        this.Close();      // Cerrar este formulario
                    }
                    else
                    {
                        MessageBox.Show("La Empresa no tiene configurada la Transmisión de Nómina Electrónica");
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error: {ex.Message}");
                }
            }
        }
        private void buscarDocumentosSoporteElectronicosToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (Services.Uso.UsageMonitor.Enter(this, sender, "buscarDocumentosSoporteElectronicosToolStripMenuItem_Click"))
            {
                try
                {
                    if (!string.IsNullOrWhiteSpace(VariablesGlobales.TokenSoenac))
                    {
                        BuscarDocumentosSoporteElectronicos formulario = new BuscarDocumentosSoporteElectronicos();
                        formulario.Show();
                        this.Dispose();  // Liberar recursos
                        this.Close();      // Cerrar este formulario
                    }
                    else
                    {
                        MessageBox.Show("La Empresa no tiene configurada la Transmisión de Documento Soporte.");
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error: {ex.Message}");
                }
            }
        }
        private void cajaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (Services.Uso.UsageMonitor.Enter(this, sender, "cajaToolStripMenuItem_Click"))
            {
                try
                {
                    ReportarCaja formulario = new ReportarCaja();
                    formulario.Show();
                    this.Dispose();  // Liberar recursos
                    this.Close();      // Cerrar este formulario
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error: {ex.Message}");
                }
            }
        }
        private void reportarTotalesVentasToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (Services.Uso.UsageMonitor.Enter(this, sender, "reportarTotalesVentasToolStripMenuItem_Click"))
            {
                try
                {
                    ReportarFacturasVenta formulario = new ReportarFacturasVenta();
                    formulario.Show();
                    this.Dispose();  // Liberar recursos
                    this.Close();      // Cerrar este formulario
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error: {ex.Message}");
                }
            }
        }
        private void ventasReporteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (Services.Uso.UsageMonitor.Enter(this, sender, "ventasReporteToolStripMenuItem_Click"))
            {
                try
                {
                    FrmReportesVentas formulario = new FrmReportesVentas();
                    formulario.Show();
                    this.Dispose();  // Liberar recursos
                    this.Close();      // Cerrar este formulario
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error: {ex.Message}");
                }
            }
        }
        private void copiaDeSeguridadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (Services.Uso.UsageMonitor.Enter(this, sender, "copiaDeSeguridadToolStripMenuItem"))
            {
                try
                {
                    // Crear instancia del servicio
                    BackupService backupService = new BackupService();

                    // Obtener ruta por defecto
                    string defaultPath = backupService.GetDefaultBackupPath();

                    // Mostrar folder browser dialog para seleccionar carpeta de destino
                    using (FolderBrowserDialog folderDialog = new FolderBrowserDialog())
                    {
                        folderDialog.Description = "Seleccione la Carpeta donde desea Guardar la Copia de Seguridad:";
                        folderDialog.SelectedPath = defaultPath;
                        folderDialog.ShowNewFolderButton = true;

                        DialogResult result = folderDialog.ShowDialog();

                        if (result != DialogResult.OK)
                        {
                            return; // Usuario cancelo
                        }

                        string selectedPath = folderDialog.SelectedPath;

                        // Mostrar informacion de la BD y confirmar
                        string infoMessage = backupService.GetDatabaseInfo();
                        DialogResult confirmResult = MessageBox.Show(
                            $"{infoMessage}\n\n¿Desea crear la Copia de Seguridad en:\n{selectedPath}?",
                            "Confirmar Copia de Seguridad",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question);

                        if (confirmResult != DialogResult.Yes)
                        {
                            return; // Usuario cancelo
                        }

                        // Cambiar cursor
                        this.Cursor = Cursors.WaitCursor;

                        // Realizar la Copia de Seguridad
                        var backupResult = backupService.CreateBackup(selectedPath);

                        this.Cursor = Cursors.Default;

                        if (backupResult.Success)
                        {
                            MessageBox.Show(backupResult.Message,
                                           "✓ Copia de Seguridad realizada correctamente",
                                           MessageBoxButtons.OK,
                                           MessageBoxIcon.Information);

                            // Preguntar si quiere abrir la carpeta
                            DialogResult openFolder = MessageBox.Show(
                                "¿Desea abrir la carpeta donde se guardó la Copia de Seguridad?",
                                "Abrir Carpeta",
                                MessageBoxButtons.YesNo,
                                MessageBoxIcon.Question);

                            if (openFolder == DialogResult.Yes)
                            {
                                System.Diagnostics.Process.Start("explorer.exe", $"/select,\"{backupResult.BackupFilePath}\"");
                            }
                        }
                        else
                        {
                            string errorDetails = backupResult.Message;
                            if (backupResult.Exception != null)
                            {
                                errorDetails += $"\n\nDetalles técnicos:\n{backupResult.Exception.Message}";
                            }

                            MessageBox.Show(errorDetails,
                                           "❌ Error al Crear Copia de Seguridad",
                                           MessageBoxButtons.OK,
                                           MessageBoxIcon.Error);
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.Cursor = Cursors.Default;
                    MessageBox.Show($"Error inesperado al crear la copia de seguridad:\n\n{ex.Message}",
                                   "Error",
                                   MessageBoxButtons.OK,
                                   MessageBoxIcon.Error);
                }
            }
        }



        private async void abrirCajonToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (Services.Uso.UsageMonitor.Enter(this, sender, "abrirCajonToolStripMenuItem"))
            {
                try
                {
                    await Task.Run(() => SendDrawerOpenCommand());
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error: {ex.Message}");
                }
            }
        }
        private void FrmBuscarNumeracionesToolStripMenuItemToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (Services.Uso.UsageMonitor.Enter(this, sender, "FrmBuscarNumeracionesToolStripMenuItemToolStripMenuItem_Click"))
            {
                try
                {
                    FrmBuscarNumeraciones formulario = new FrmBuscarNumeraciones();
                    formulario.Show();
                    this.Dispose();  // Liberar recursos
                    this.Close();      // Cerrar este formulario
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error: {ex.Message}");
                }
            }
        }
        private void FrmDispositivosFacturacionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (Services.Uso.UsageMonitor.Enter(this, sender, "FrmDispositivosFacturacionToolStripMenuItem_Click"))
            {
                try
                {
                    FrmDispositivosFacturacion formulario = new FrmDispositivosFacturacion();
                    formulario.Show();
                    this.Dispose();  // Liberar recursos
                    this.Close();      // Cerrar este formulario
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error: {ex.Message}");
                }
            }
        }
        private void FrmParametrosSistemaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (Services.Uso.UsageMonitor.Enter(this, sender, "FrmParametrosSistemaToolStripMenuItem_Click"))
            {
                try
                {
                    FrmParametrosSistema formulario = new FrmParametrosSistema();
                    formulario.Show();
                    this.Dispose();
                    this.Close();
                }
                catch (Exception ex)
                {
                    FrmMensaje.Mostrar(this, MensajeConfig.Crear()
                        .ConTitulo("Error al abrir")
                        .ConMensaje("No fue posible abrir Parámetros del Sistema.")
                        .ConDetalle(ex.ToString())
                        .ComoError()
                        .MostrandoDetalleTecnico());
                }
            }
        }

        #endregion


        /// <summary>
        /// Envía comando al cajón de dinero conectado a la impresora POS
        /// </summary>
        private void SendDrawerOpenCommand()
        {
            try
            {
                // ESC p 0 25 250: pulso al conector del cajón (ESC/POS).
                string drawerCommand = "\x1B" + "p" + "\x00" + "\x19" + "\xFA";

                // Enviar comando a la impresora POS
                bool success = FacturacionWindows.Utilidades.RawPrinterHelper.SendStringToPrinter("POS", drawerCommand);

                if (!success)
                {
                    MessageBox.Show("Error al enviar comando a la impresora.");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error: {ex.Message}");
            }
        }

        #region Exportar a Excel

        /// <summary>
        /// Grilla que exporta el menú "Exportar a Excel"; los formularios derivados la indican
        /// </summary>
        protected virtual DataGridView GrillaExportable => null;

        /// <summary>
        /// Agrega al menú la opción "Exportar a Excel"
        /// </summary>
        protected void ConfigurarMenuExportarExcel()
        {
            if (mnuGeneral == null) return;

            ToolStripMenuItem exportarItem = new ToolStripMenuItem("Exportar a Excel");
            exportarItem.ShortcutKeys = Keys.Control | Keys.E;
            exportarItem.Click += (s, e) => ExportarGrillaAExcel();
            mnuGeneral.Items.Insert(2, exportarItem);
        }

        private void ExportarGrillaAExcel()
        {
            DataGridView grilla = GrillaExportable;
            if (grilla == null || grilla.Rows.Count == 0)
            {
                MessageBox.Show("No hay datos para exportar.", "Exportar a Excel", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            DataTable datos = ObtenerDataTableDeGrilla(grilla);
            if (datos == null || datos.Rows.Count == 0)
            {
                MessageBox.Show("No hay datos para exportar.", "Exportar a Excel", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            using (SaveFileDialog saveDialog = new SaveFileDialog())
            {
                saveDialog.Filter = "Archivo Excel|*.xlsx";
                saveDialog.FileName = $"Reporte_{DateTime.Now:yyyyMMdd_HHmmss}";
                saveDialog.Title = "Exportar a Excel";

                if (saveDialog.ShowDialog() != DialogResult.OK) return;

                try
                {
                    this.Cursor = Cursors.WaitCursor;

                    using (XLWorkbook libro = new XLWorkbook())
                    {
                        IXLWorksheet hoja = libro.Worksheets.Add("Reporte");
                        DataTable tabla = datos.Copy();

                        // Acortar los textos demasiado largos para una celda
                        foreach (DataRow fila in tabla.Rows)
                        {
                            for (int col = 0; col < tabla.Columns.Count; col++)
                            {
                                string texto = fila[col] as string;
                                if (texto != null && texto.Length > 32000)
                                {
                                    fila[col] = texto.Substring(0, 32000) + "...[truncado]";
                                }
                            }
                        }

                        IXLTable tablaExcel = hoja.Cell(1, 1).InsertTable(tabla, "Datos", true);

                        // Encabezados
                        IXLRangeRow encabezados = tablaExcel.HeadersRow();
                        encabezados.Style.Font.Bold = true;
                        encabezados.Style.Fill.BackgroundColor = XLColor.FromHtml("#124319");
                        encabezados.Style.Font.FontColor = XLColor.White;
                        encabezados.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;

                        // Formato de columnas según su nombre
                        for (int col = 0; col < tabla.Columns.Count; col++)
                        {
                            string nombreColumna = tabla.Columns[col].ColumnName.ToLower();
                            int numeroColumna = col + 1;

                            if (tabla.Rows.Count > 0)
                            {
                                IXLRange rango = hoja.Range(2, numeroColumna, tabla.Rows.Count + 1, numeroColumna);

                                if (EsColumnaMonedaExcel(nombreColumna))
                                {
                                    rango.Style.NumberFormat.Format = "#,##0";
                                    rango.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Right;
                                }
                                else if (nombreColumna.Contains("fecha"))
                                {
                                    rango.Style.DateFormat.Format = "dd/MM/yyyy";
                                    rango.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                                }
                                else if (EsColumnaNumericaExcel(nombreColumna))
                                {
                                    rango.Style.NumberFormat.Format = "#,##0";
                                    rango.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Right;
                                }
                            }
                        }

                        hoja.Columns().AdjustToContents();
                        hoja.SheetView.FreezeRows(1);

                        libro.SaveAs(saveDialog.FileName);
                    }

                    MessageBox.Show("Archivo exportado correctamente:\n" + saveDialog.FileName,
                                   "Exportar a Excel",
                                   MessageBoxButtons.OK,
                                   MessageBoxIcon.Information);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error al exportar a Excel:\n" + ex.Message,
                                   "Error",
                                   MessageBoxButtons.OK,
                                   MessageBoxIcon.Error);
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Obtiene los datos visibles de la grilla como DataTable
        /// </summary>
        private DataTable ObtenerDataTableDeGrilla(DataGridView dgv)
        {
            DataTable dtOriginal = ExtraerDataTableDeSource(dgv.DataSource);
            if (dtOriginal != null)
            {
                return ConstruirDesdeDataTable(dgv, dtOriginal);
            }

            return ConstruirDesdeCeldas(dgv);
        }

        private DataTable ExtraerDataTableDeSource(object source)
        {
            DataTable tabla = source as DataTable;
            if (tabla != null) return tabla;

            DataView vista = source as DataView;
            if (vista != null) return vista.ToTable();

            BindingSource binding = source as BindingSource;
            if (binding != null)
            {
                DataTable tablaBinding = binding.DataSource as DataTable;
                if (tablaBinding != null) return tablaBinding;

                DataView vistaBinding = binding.DataSource as DataView;
                if (vistaBinding != null) return vistaBinding.ToTable();
            }

            return null;
        }

        private string ObtenerNombreColumnaUnico(DataTable dt, DataGridViewColumn col)
        {
            string nombreBase = string.IsNullOrEmpty(col.HeaderText) ? col.Name : col.HeaderText;
            string nombre = nombreBase;
            int sufijo = 2;

            while (dt.Columns.Contains(nombre))
            {
                nombre = nombreBase + "_" + (sufijo++).ToString();
            }

            return nombre;
        }

        private static List<DataGridViewColumn> ObtenerColumnasVisiblesEnOrden(DataGridView dgv)
        {
            return dgv.Columns.Cast<DataGridViewColumn>()
                .Where(col => col.Visible)
                .OrderBy(col => col.DisplayIndex)
                .ToList();
        }

        private DataTable ConstruirDesdeDataTable(DataGridView dgv, DataTable dtOriginal)
        {
            DataTable resultado = new DataTable();
            List<DataGridViewColumn> columnas = ObtenerColumnasVisiblesEnOrden(dgv);

            foreach (DataGridViewColumn columna in columnas)
            {
                string nombre = ObtenerNombreColumnaUnico(resultado, columna);
                string propiedad = columna.DataPropertyName;

                if (!string.IsNullOrEmpty(propiedad) && dtOriginal.Columns.Contains(propiedad))
                {
                    DataColumn columnaOriginal = dtOriginal.Columns[propiedad];
                    resultado.Columns.Add(nombre, columnaOriginal.DataType);
                }
                else
                {
                    resultado.Columns.Add(nombre, typeof(string));
                }
            }

            for (int i = 0; i < dtOriginal.Rows.Count; i++)
            {
                DataRow filaOriginal = dtOriginal.Rows[i];
                DataRow fila = resultado.NewRow();
                int indice = 0;

                foreach (DataGridViewColumn columna in columnas)
                {
                    string propiedad = columna.DataPropertyName;

                    if (!string.IsNullOrEmpty(propiedad) && dtOriginal.Columns.Contains(propiedad))
                    {
                        fila[indice] = filaOriginal[propiedad];
                    }
                    else
                    {
                        object valor = dgv.Rows[i].Cells[columna.Index].Value;
                        fila[indice] = valor != null ? valor.ToString() : "";
                    }

                    indice++;
                }

                resultado.Rows.Add(fila);
            }

            return resultado;
        }

        private DataTable ConstruirDesdeCeldas(DataGridView dgv)
        {
            DataTable resultado = new DataTable();
            List<DataGridViewColumn> columnas = ObtenerColumnasVisiblesEnOrden(dgv);

            foreach (DataGridViewColumn columna in columnas)
            {
                string nombre = ObtenerNombreColumnaUnico(resultado, columna);
                resultado.Columns.Add(nombre, typeof(string));
            }

            foreach (DataGridViewRow filaGrilla in dgv.Rows)
            {
                if (filaGrilla.IsNewRow) continue;

                DataRow fila = resultado.NewRow();
                int indice = 0;

                foreach (DataGridViewColumn columna in columnas)
                {
                    object valor = filaGrilla.Cells[columna.Index].Value;
                    fila[indice] = valor != null ? valor.ToString() : "";
                    indice++;
                }

                resultado.Rows.Add(fila);
            }

            return resultado;
        }

        private bool EsColumnaMonedaExcel(string nombre)
        {
            return nombre.Contains("total") || nombre.Contains("valor") || nombre.Contains("iva") ||
                   nombre.Contains("subtotal") || nombre.Contains("monto") || nombre.Contains("base") ||
                   nombre.Contains("saldo") || nombre.Contains("abono") || nombre.Contains("costo") ||
                   nombre.Contains("descuento") || nombre.Contains("consumo") || nombre.Contains("rete") ||
                   nombre.Contains("ventas") || nombre.Contains("devoluciones") || nombre.Contains("fv_") ||
                   nombre.Contains("nc_") || nombre.Contains("neto") || nombre.Contains("brut");
        }

        private bool EsColumnaNumericaExcel(string nombre)
        {
            return nombre.Contains("cantidad") || nombre.Contains("diasmora") ||
                   nombre.Contains("facturas") || nombre.Contains("veces");
        }

        #endregion
    }


}
