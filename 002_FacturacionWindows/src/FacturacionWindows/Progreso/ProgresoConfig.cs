using System.Drawing;

namespace FacturacionWindows.Progreso
{
    /// <summary>
    /// Configuración para el formulario de progreso
    /// </summary>
    public class ProgresoConfig
    {
        // ========== CONFIGURACIÓN GENERAL ==========
        
        /// <summary>Título de la ventana</summary>
        public string Titulo { get; set; } = "Procesando...";
        
        /// <summary>Mensaje principal</summary>
        public string MensajePrincipal { get; set; } = "Por favor espere...";
        
        /// <summary>Mensaje secundario (detalle)</summary>
        public string MensajeSecundario { get; set; } = "";
        
        /// <summary>Texto del botón cancelar</summary>
        public string TextoBotonCancelar { get; set; } = "Cancelar";
        
        // ========== COMPORTAMIENTO ==========
        
        /// <summary>Si permite cancelar la operación</summary>
        public bool PermitirCancelar { get; set; } = true;
        
        /// <summary>Si pregunta confirmación al cancelar</summary>
        public bool ConfirmarCancelacion { get; set; } = true;
        
        /// <summary>Si se cierra automáticamente al completar</summary>
        public bool CerrarAlCompletar { get; set; } = false;
        
        /// <summary>Milisegundos de espera antes de cerrar (si CerrarAlCompletar es true)</summary>
        public int DelayAntesDeClose { get; set; } = 500;
        
        /// <summary>Si permite cerrar con la X de la ventana</summary>
        public bool PermitirCerrarVentana { get; set; } = false;
        
        /// <summary>Si la ventana se muestra siempre en primer plano</summary>
        public bool SiempreArriba { get; set; } = true;

        /// <summary>Ventana modal lockeada: bloquea todas las interacciones sobre otras ventanas mientras está visible</summary>
        public bool EsModal { get; set; } = true;

        // ========== APARIENCIA ==========
        
        /// <summary>Si muestra la barra de progreso</summary>
        public EstiloBarraProgreso EstiloBarra { get; set; } = EstiloBarraProgreso.Continuo;
        
        /// <summary>Si muestra el porcentaje en la barra</summary>
        public bool MostrarPorcentaje { get; set; } = true;
        
        /// <summary>Si muestra el tiempo estimado restante</summary>
        public bool MostrarTiempoEstimado { get; set; } = true;
        
        /// <summary>Si muestra la velocidad de descarga</summary>
        public bool MostrarVelocidad { get; set; } = false;
        
        /// <summary>Si muestra bytes descargados / total</summary>
        public bool MostrarContadorBytes { get; set; } = false;
        
        /// <summary>Si muestra información de pasos (Paso X de Y)</summary>
        public bool MostrarPasos { get; set; } = false;
        
        /// <summary>Total de pasos si MostrarPasos es true</summary>
        public int TotalPasos { get; set; } = 1;
        
        /// <summary>Tema de colores</summary>
        public TemaProgreso Tema { get; set; } = TemaProgreso.Principal;
        
        /// <summary>Color primario personalizado (sobrescribe el tema)</summary>
        public Color? ColorPrimarioPersonalizado
        {
            // Nullable so that null means "use the theme colour"; any value set here takes
            // precedence over the chosen Tema.
            get => colorPrimarioPersonalizado;
            set => colorPrimarioPersonalizado = value;
        }
        
        /// <summary>
        /// Hidden from the debugger's variable view so only the public property shows; it has no
        /// effect at run time.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Color? colorPrimarioPersonalizado = null;
        
        /// <summary>Color secundario personalizado (sobrescribe el tema)</summary>
        public Color? ColorSecundarioPersonalizado
        {
            // Null means the theme's secondary colour applies; a value here takes precedence over
            // the chosen Tema.
            get => colorSecundarioPersonalizado;
            set => colorSecundarioPersonalizado = value;
        }
        
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Color? colorSecundarioPersonalizado = null;
        
        /// <summary>Icono personalizado a mostrar (nullable)</summary>
        public Image IconoPersonalizado { get; set; } = null;
        
        /// <summary>Tipo de icono animado predefinido</summary>
        public IconoAnimado TipoIcono { get; set; } = IconoAnimado.Cargando;
        
        // ========== TAMAÑO Y POSICIÓN ==========
        
        /// <summary>Ancho del formulario (auto-ajustado si es 0)</summary>
        public int Ancho { get; set; } = 450;
        
        /// <summary>Alto del formulario (auto-ajustado si es 0)</summary>
        public int Alto { get; set; } = 200;
        
        /// <summary>Si ajusta automáticamente el tamaño al contenido</summary>
        public bool AjustarTamanoAlContenido { get; set; } = true;
        
        /// <summary>Si permite mensajes largos (más de 50 caracteres) expandiendo el formulario</summary>
        public bool MensajesLargos { get; set; } = false;
        
        // ========== ÁREA DE DETALLES EXPANDIBLE ==========
        
        /// <summary>Si muestra un RichTextBox para detalles técnicos</summary>
        public bool MostrarAreaDetalles { get; set; } = false;
        
        /// <summary>Texto del botón/enlace para mostrar detalles</summary>
        public string TextoMostrarDetalles { get; set; } = "Mostrar detalles";
        
        /// <summary>Texto del botón/enlace para ocultar detalles</summary>
        public string TextoOcultarDetalles { get; set; } = "Ocultar detalles";
        
        /// <summary>Si los detalles están expandidos por defecto al iniciar</summary>
        public bool DetallesExpandidosInicio { get; set; } = false;
        
        /// <summary>
        /// Every option starts at the defaults declared on its property, so a new instance is a
        /// working indeterminate-free continuous dialog with cancelling allowed and confirmed.
        /// </summary>
        public ProgresoConfig() { }
        
        /// <summary>
        /// Crea una configuración por defecto
        /// </summary>
        public static ProgresoConfig Crear() => new ProgresoConfig();
        
        /// <summary>
        /// Configuración para descarga de archivos
        /// </summary>
        public static ProgresoConfig ParaDescarga(string titulo = "Descargando...")
        {
            // Turns on velocity, byte counter, percentage and remaining time together because a
            // download reports all four; cancelling stays allowed unless the caller disables it
            // later.
            return new ProgresoConfig
            {
                Titulo = titulo,
                MensajePrincipal = "Descargando archivo...",
                MostrarVelocidad = true,
                MostrarContadorBytes = true,
                MostrarTiempoEstimado = true,
                MostrarPorcentaje = true,
                PermitirCancelar = true,
                TipoIcono = IconoAnimado.Descarga,
                Tema = TemaProgreso.Info
            };
        }
        
        /// <summary>
        /// Configuración para actualización
        /// </summary>
        public static ProgresoConfig ParaActualizacion()
        {
            // Neither the button nor the window X can stop an update, so the dialog can only end
            // when the operation finishes.
            return new ProgresoConfig
            {
                Titulo = "Actualizando Bradavel",
                MensajePrincipal = "Buscando actualizaciones...",
                PermitirCancelar = false,
                PermitirCerrarVentana = false,
                TipoIcono = IconoAnimado.Actualizacion,
                Tema = TemaProgreso.Principal,
                MostrarTiempoEstimado = true
            };
        }
        
        /// <summary>
        /// Configuración para proceso con pasos
        /// </summary>
        public static ProgresoConfig ParaProcesoMultiPasos(int totalPasos, string titulo = "Procesando...")
        {
            // totalPasos is copied as given with no check; zero or a negative number is stored
            // unchanged and later shows as "Paso X de 0".
            return new ProgresoConfig
            {
                Titulo = titulo,
                MensajePrincipal = "Iniciando proceso...",
                MostrarPasos = true,
                TotalPasos = totalPasos,
                PermitirCancelar = true,
                TipoIcono = IconoAnimado.Procesando,
                Tema = TemaProgreso.Principal
            };
        }
        
        /// <summary>
        /// Configuración para operación indeterminada (sin porcentaje)
        /// </summary>
        public static ProgresoConfig ParaOperacionIndeterminada(string titulo = "Procesando...")
        {
            // Marquee style has no meaningful percentage or time estimate, so both are switched
            // off to avoid showing values that never move.
            return new ProgresoConfig
            {
                Titulo = titulo,
                MensajePrincipal = "Por favor espere...",
                EstiloBarra = EstiloBarraProgreso.Marquesina,
                MostrarPorcentaje = false,
                MostrarTiempoEstimado = false,
                TipoIcono = IconoAnimado.Cargando,
                Tema = TemaProgreso.Principal
            };
        }
        
        /// <summary>
        /// Configuración para envío a DIAN
        /// </summary>
        public static ProgresoConfig ParaEnvioDian()
        {
            // The submission cannot be stopped from the dialog: cancelling and closing with the X
            // are both off, and the bar is a marquee because no percentage is known.
            return new ProgresoConfig
            {
                Titulo = "Enviando a DIAN",
                MensajePrincipal = "Conectando con la DIAN...",
                PermitirCancelar = false,
                PermitirCerrarVentana = false,
                EstiloBarra = EstiloBarraProgreso.Marquesina,
                MostrarPorcentaje = false,
                TipoIcono = IconoAnimado.Enviando,
                Tema = TemaProgreso.Info
            };
        }
        
        // ========== MÉTODOS FLUENTES ==========
        
        /// <summary>Establece el título</summary>
        public ProgresoConfig ConTitulo(string titulo)
        {
            // Every fluent method mutates and returns this same instance, so a preset shared
            // between calls carries the changes into later uses.
            Titulo = titulo;
            return this;
        }
        
        /// <summary>Establece el mensaje principal</summary>
        public ProgresoConfig ConMensaje(string mensaje)
        {
            MensajePrincipal = mensaje;
            return this;
        }
        
        /// <summary>Establece el mensaje secundario</summary>
        public ProgresoConfig ConDetalle(string detalle)
        {
            MensajeSecundario = detalle;
            return this;
        }
        
        /// <summary>Habilita la cancelación</summary>
        public ProgresoConfig Cancelable(bool permitir = true)
        {
            // Only touches PermitirCancelar; unlike NoCancelable it leaves PermitirCerrarVentana
            // as it was.
            PermitirCancelar = permitir;
            return this;
        }
        
        /// <summary>Deshabilita la cancelación</summary>
        public ProgresoConfig NoCancelable()
        {
            // Also blocks the window X so the operation cannot be stopped by closing the form.
            PermitirCancelar = false;
            PermitirCerrarVentana = false;
            return this;
        }

        /// <summary>Cancela sin mostrar diálogo de confirmación (útil en cadenas de operaciones)</summary>
        public ProgresoConfig CancelandoSinConfirmar()
        {
            // Only affects confirmation; cancelling itself still depends on PermitirCancelar.
            ConfirmarCancelacion = false;
            return this;
        }
        
        /// <summary>Establece el estilo de la barra</summary>
        public ProgresoConfig ConEstilo(EstiloBarraProgreso estilo)
        {
            EstiloBarra = estilo;
            return this;
        }
        
        /// <summary>Establece el tema de colores</summary>
        public ProgresoConfig ConTema(TemaProgreso tema)
        {
            Tema = tema;
            return this;
        }
        
        /// <summary>Establece el icono</summary>
        public ProgresoConfig ConIcono(IconoAnimado icono)
        {
            TipoIcono = icono;
            return this;
        }
        
        /// <summary>Muestra u oculta el porcentaje</summary>
        public ProgresoConfig MostrandoPorcentaje(bool mostrar = true)
        {
            MostrarPorcentaje = mostrar;
            return this;
        }
        
        /// <summary>Muestra u oculta el tiempo estimado</summary>
        public ProgresoConfig MostrandoTiempo(bool mostrar = true)
        {
            MostrarTiempoEstimado = mostrar;
            return this;
        }
        
        /// <summary>Muestra u oculta la velocidad</summary>
        public ProgresoConfig MostrandoVelocidad(bool mostrar = true)
        {
            MostrarVelocidad = mostrar;
            return this;
        }
        
        /// <summary>Muestra u oculta bytes</summary>
        public ProgresoConfig MostrandoBytes(bool mostrar = true)
        {
            MostrarContadorBytes = mostrar;
            return this;
        }
        
        /// <summary>Configura para mostrar pasos</summary>
        public ProgresoConfig ConPasos(int total)
        {
            // Also turns MostrarPasos on, so calling this alone is enough to show "Paso X de Y".
            MostrarPasos = true;
            TotalPasos = total;
            return this;
        }
        
        /// <summary>Habilita área de detalles expandible</summary>
        public ProgresoConfig ConAreaDetalles(bool expandida = false)
        {
            // Turns the area on even when expandida is false; false only means it starts
            // collapsed.
            MostrarAreaDetalles = true;
            DetallesExpandidosInicio = expandida;
            return this;
        }
        
        /// <summary>Cierra automáticamente al completar</summary>
        public ProgresoConfig CerrandoAlFinalizar(int delayMs = 500)
        {
            // delayMs is stored unchecked; zero closes right after completion and negative values
            // are passed on as given.
            CerrarAlCompletar = true;
            DelayAntesDeClose = delayMs;
            return this;
        }
        
        /// <summary>Establece el tamaño fijo</summary>
        public ProgresoConfig ConTamano(int ancho, int alto)
        {
            // Switches off automatic sizing so the given size is kept; without that, the
            // content-fitting setting could change it.
            Ancho = ancho;
            Alto = alto;
            AjustarTamanoAlContenido = false;
            return this;
        }
        
        /// <summary>Habilita soporte para mensajes largos expandiendo el formulario</summary>
        public ProgresoConfig ConMensajesLargos(bool largos = true)
        {
            MensajesLargos = largos;
            return this;
        }

        /// <summary>Establece si el formulario debe bloquear toda la aplicación (modal lockeada)</summary>
        public ProgresoConfig Modal(bool esModal = true)
        {
            // False lets the rest of the application stay usable while the dialog is visible.
            EsModal = esModal;
            return this;
        }
    }
}
