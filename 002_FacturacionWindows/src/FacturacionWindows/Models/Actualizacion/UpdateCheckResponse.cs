using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace FacturacionWindows.Models.Actualizacion
{
    /// <summary>
    /// Respuesta del servidor de actualizaciones
    /// Mapea directamente los nombres del servidor
    /// </summary>
    public class UpdateCheckResponse
    {
        /// <summary>
        /// Indica si hay una actualización disponible
        /// </summary>
        [JsonProperty("hayActualizacion")]
        public bool HayActualizacion { get; set; }
        
        /// <summary>
        /// Indica si tiene acceso válido (ventana de soporte)
        /// </summary>
        [JsonProperty("tieneAcceso")]
        public bool TieneAcceso { get; set; }
        
        /// <summary>
        /// Nueva versión disponible (ej: "3.59.8")
        /// </summary>
        [JsonProperty("nuevaVersion")]
        public string NuevaVersion { get; set; }
        
        /// <summary>
        /// Descripción de los cambios
        /// </summary>
        [JsonProperty("changelog")]
        public string Changelog { get; set; }
        
        /// <summary>
        /// URL para descargar el instalador
        /// </summary>
        [JsonProperty("urlDescarga")]
        public string UrlDescarga { get; set; }
        
        /// <summary>
        /// Tamaño del archivo en bytes
        /// </summary>
        [JsonProperty("tamanoArchivo")]
        public long TamanoArchivo { get; set; }
        
        /// <summary>
        /// Hash SHA256 para verificar integridad
        /// </summary>
        [JsonProperty("hashSHA256")]
        public string HashSHA256 { get; set; }
        
        /// <summary>
        /// Indica si la actualización es obligatoria
        /// </summary>
        [JsonProperty("esObligatoria")]
        public bool EsObligatoria { get; set; }
        
        /// <summary>
        /// Año de publicación esperado
        /// </summary>
        [JsonProperty("anioPublicacion")]
        public int AnioPublicacion { get; set; }
        
        /// <summary>
        /// Años para los que el cliente tiene derecho a actualizaciones
        /// </summary>
        [JsonProperty("aniosComprados")]
        public List<int> AniosComprados { get; set; } = new List<int>();
        
        /// <summary>
        /// Nombre del cliente
        /// </summary>
        [JsonProperty("nombreCliente")]
        public string NombreCliente { get; set; }
        
        /// <summary>
        /// Mensaje adicional del servidor
        /// </summary>
        [JsonProperty("mensaje")]
        public string Mensaje { get; set; }
        
        /// <summary>
        /// Mensaje de error si falló la comunicación
        /// </summary>
        [JsonProperty("error")]
        public string Error { get; set; }
        
        /// <summary>
        /// Indica si la comunicación fue exitosa (sin error)
        /// </summary>
        public bool Exitoso => string.IsNullOrEmpty(Error);
        
        /// <summary>
        /// Código de respuesta para fácil interpretación
        /// </summary>
        public UpdateResponseCode Codigo
        {
            get
            {
                // Error de comunicación
                if (!string.IsNullOrEmpty(Error))
                {
                    // The client-not-found case is picked by matching Spanish text in the server's
                    // error, so if that wording changes the result falls to ErrorServidor.
                    if (Error.Contains("no está registrado") || Error.Contains("no encontrado"))
                        return UpdateResponseCode.ClienteNoEncontrado;
                    return UpdateResponseCode.ErrorServidor;
                }
                
                // Sin actualización
                if (!HayActualizacion)
                    return UpdateResponseCode.VersionActualizada;
                
                // Hay actualización pero no tiene acceso
                if (HayActualizacion && !TieneAcceso)
                    return UpdateResponseCode.SoporteVencido;
                
                // Actualización obligatoria
                if (HayActualizacion && EsObligatoria)
                    return UpdateResponseCode.ActualizacionObligatoria;
                
                // Actualización disponible
                return UpdateResponseCode.ActualizacionDisponible;
            }
        }
        
        /// <summary>
        /// Verifica si hay una actualización que el cliente DEBE hacer
        /// </summary>
        public bool RequiereActualizacionObligatoria => EsObligatoria;
        
        /// <summary>
        /// Obtiene un mensaje amigable para el usuario
        /// </summary>
        public string ObtenerMensajeUsuario()
        {
            // A message from the server always wins, then the raw error, and only then the local
            // text chosen by Codigo.
            if (!string.IsNullOrEmpty(Mensaje))
                return Mensaje;
                
            if (!string.IsNullOrEmpty(Error))
                return Error;
                
            switch (Codigo)
            {
                case UpdateResponseCode.VersionActualizada:
                    return "Su versión está actualizada.";
                    
                case UpdateResponseCode.ActualizacionDisponible:
                    return $"Nueva versión {NuevaVersion} disponible.";
                    
                case UpdateResponseCode.ActualizacionObligatoria:
                    return $"Actualización obligatoria a versión {NuevaVersion}.";
                    
                case UpdateResponseCode.SoporteVencido:
                    return $"Hay una nueva versión ({NuevaVersion}) pero requiere las Actualizaciones del {AnioPublicacion}. " +
                           $"Contacte al soporte para adquirir las Actualizaciones del {AnioPublicacion}.";
                    
                case UpdateResponseCode.ClienteNoEncontrado:
                    return "Cliente no registrado. Contacte a soporte.";
                    
                case UpdateResponseCode.ErrorServidor:
                    return "Error en el servidor. Intente más tarde.";
                    
                // Codigo never returns ErrorConexion, so this case is reached only if that code
                // comes from somewhere else.
                case UpdateResponseCode.ErrorConexion:
                    return "No se pudo conectar al servidor.";
                    
                default:
                    return "Error desconocido.";
            }
        }
        
        /// <summary>
        /// Convierte a UpdateInfo para compatibilidad
        /// </summary>
        public UpdateInfo ToUpdateInfo(string versionActual)
        {
            return new UpdateInfo
            {
                Version = NuevaVersion,
                VersionActual = versionActual,
                HayActualizacion = HayActualizacion,
                TieneAcceso = TieneAcceso,
                RequiereActualizacionObligatoria = EsObligatoria,
                UrlDescarga = UrlDescarga,
                TamanoArchivo = TamanoArchivo,
                HashSHA256 = HashSHA256,
                Changelog = Changelog,
                FechaPublicacion = null,
                AnioPublicacion = AnioPublicacion,
                AniosComprados = AniosComprados,
                MensajeServidor = Mensaje ?? ObtenerMensajeUsuario(),
                UpdaterVersion = UpdaterVersion,
                UpdaterUrl = UpdaterUrl,
                UpdaterTamano = UpdaterTamano,
                CertificadoFechaVencimiento = CertificadoFechaVencimiento,
                CertificadoDiasRestantes = CertificadoDiasRestantes
            };
        }
        
        /// <summary>
        /// URL del updater externo (paquete que descomprime la actualización)
        /// </summary>
        [JsonProperty("updaterUrl")]
        public string UpdaterUrl { get; set; }
        
        /// <summary>
        /// Tamaño del paquete updater en bytes
        /// </summary>
        [JsonProperty("updaterTamano")]
        public long UpdaterTamano { get; set; }
        
        /// <summary>
        /// Versión del updater disponible en el servidor
        /// </summary>
        [JsonProperty("updaterVersion")]
        public string UpdaterVersion { get; set; }
        
        /// <summary>
        /// Fecha de vencimiento del certificado del cliente
        /// </summary>
        [JsonProperty("certificadoFechaVencimiento")]
        public DateTime? CertificadoFechaVencimiento { get; set; }
        
        /// <summary>
        /// Días restantes hasta que venza el certificado
        /// </summary>
        [JsonProperty("certificadoDiasRestantes")]
        public int? CertificadoDiasRestantes { get; set; }
    }
}
