using System;
using System.IO;

namespace FacturacionWindows.Config
{
    /// <summary>
    /// Configuración del sistema de actualizaciones automáticas
    /// </summary>
    public static class UpdateConfig
    {
        /// <summary>
        /// Every URL below is built from this base, so changing it moves the check, renewal and
        /// portal endpoints together.
        /// </summary>
        public static string UrlServidorBase { get; } = System.Configuration.ConfigurationManager.AppSettings["UpdateUrl"] ?? "https://api.proveedor.example";

        /// <summary>
        /// URL para verificar actualizaciones
        /// </summary>
        public static string EndpointVerificarActualizacion { get; } = "/api/update/check";

        /// <summary>
        /// URL para verificar actualizaciones (URL + endpoint)
        /// </summary>
        public static string UrlVerificarActualizacion => UrlServidorBase + EndpointVerificarActualizacion;

        /// <summary>
        /// Ruta donde están los archivos de descarga
        /// </summary>
        public static string RutaDescargas { get; } = "/downloads";

        /// <summary>
        /// URL para renovar suscripción/soporte
        /// </summary>
        public static string UrlRenovarSoporte { get; } = UrlServidorBase + "/renovar-soporte";

        /// <summary>
        /// URL del portal de cliente
        /// </summary>
        public static string UrlPortalClientes { get; } = UrlServidorBase + "/portal";

        /// <summary>
        /// Tiempo de espera para la conexión (segundos)
        /// </summary>
        public static int TimeoutSegundos { get; } = 30;

        /// <summary>
        /// Número de reintentos si falla la descarga
        /// </summary>
        public static int NumeroReintentos { get; } = 3;

        /// <summary>
        /// Tiempo de espera entre reintentos (milisegundos)
        /// </summary>
        public static int EsperaEntreReintentosMs { get; } = 2000;

        /// <summary>
        /// Habilitar verificación automática al iniciar
        /// </summary>
        public static bool VerificarAlIniciar { get; } = true;

        /// <summary>
        /// Tiempo mínimo entre verificaciones (horas) - 0 = siempre verificar
        /// </summary>
        public static int IntervaloMinimoVerificacionHoras { get; } = 0;

        /// <summary>
        /// Ruta de carpeta de datos en AppData\Roaming
        /// </summary>
        public static string CarpetaBradavelAppData
        {
            // Each read creates the folder if it is missing, so the paths derived from it below
            // can be written to straight away.
            get
            {
                var appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                var bradavelPath = Path.Combine(appData, "Bradavel");

                if (!Directory.Exists(bradavelPath))
                    Directory.CreateDirectory(bradavelPath);

                return bradavelPath;
            }
        }

        /// <summary>
        /// Carpeta temporal para descargas
        /// </summary>
        public static string CarpetaTemporal
        {
            // Also creates the folder on read; the temp path belongs to the current Windows user.
            get
            {
                var tempPath = Path.Combine(Path.GetTempPath(), "BradavelUpdates");

                if (!Directory.Exists(tempPath))
                    Directory.CreateDirectory(tempPath);

                return tempPath;
            }
        }

        /// <summary>
        /// Archivo de configuración local
        /// </summary>
        public static string ArchivoConfigLocal => Path.Combine(CarpetaBradavelAppData, "update_config.json");

        /// <summary>
        /// Archivo de actualización pendiente
        /// </summary>
        public static string ArchivoActualizacionPendiente => Path.Combine(CarpetaBradavelAppData, "pending_update.json");

        /// <summary>
        /// Nombre del ejecutable del actualizador
        /// </summary>
        public static string NombreActualizador { get; } = "BradavelUpdater.exe";

        /// <summary>
        /// Ruta del actualizador
        /// </summary>
        public static string RutaActualizador => Path.Combine(CarpetaBradavelAppData, NombreActualizador);

        /// <summary>
        /// Verificar si el actualizador existe
        /// </summary>
        public static bool ExisteActualizador => File.Exists(RutaActualizador);

        /// <summary>
        /// Número de WhatsApp para soporte
        /// </summary>
        public static string WhatsAppSoporte { get; } = "3000000000";

        /// <summary>
        /// Email de soporte
        /// </summary>
        public static string EmailSoporte { get; } = "soporte@proveedor.example";

        /// <summary>
        /// Nombre del desarrollador/empresa
        /// </summary>
        public static string NombreDesarrollador { get; } = "Equipo de Soporte - Bradavel";

        /// <summary>
        /// Genera el link para WhatsApp con mensaje predefinido
        /// </summary>
        public static string GenerarLinkWhatsApp(string mensaje)
        {
            // EscapeDataString percent-encodes spaces and accents, so the text survives as a query
            // value, e.g. "hola mundo" becomes "hola%20mundo".
            var mensajeEncoded = Uri.EscapeDataString(mensaje);
            // Separators are stripped so "300-000 0000" and "3000000000" build the same link; the
            // country prefix 57 is added below, so the stored number must not include it.
            var numero = WhatsAppSoporte.Replace("+", "").Replace(" ", "").Replace("-", "");
            return $"https://wa.me/57{numero}?text={mensajeEncoded}";
        }

        /// <summary>
        /// Mensaje cuando el soporte está vencido
        /// </summary>
        public static string MensajeSoporteVencido { get; } =
            "Su soporte ha vencido. Para recibir actualizaciones y soporte técnico, " +
            "por favor renueve su suscripción contactando a soporte.";

        /// <summary>
        /// Mensaje cuando el soporte está por vencer
        /// </summary>
        public static string MensajeSoportePorVencer(int diasRestantes) =>
            $"Su soporte vence en {diasRestantes} días. Renueve ahora para no perder acceso a actualizaciones.";

        /// <summary>
        /// Mensaje de actualización obligatoria
        /// </summary>
        public static string MensajeActualizacionObligatoria { get; } =
            "Esta actualización es obligatoria para continuar usando el sistema. Por favor actualice ahora.";

        /// <summary>
        /// Verificar que toda la configuración sea válida
        /// </summary>
        public static bool EsConfiguracionValida(out string error)
        {
            // A blank base URL, or one still containing "tu-servidor.com", is rejected.
            if (string.IsNullOrWhiteSpace(UrlServidorBase) || UrlServidorBase.Contains("tu-servidor.com"))
            {
                error = "La URL del servidor de actualizaciones no está configurada.";
                return false;
            }

            // error is always assigned because it is an out parameter, null on success.
            error = null;
            return true;
        }
    }
}
