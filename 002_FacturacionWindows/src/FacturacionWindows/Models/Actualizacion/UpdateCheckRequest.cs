/*
 * Builds the request sent to the update server to check for a new version, serialized with
 * Newtonsoft.Json under the lowercase names set by the JsonProperty attributes. The two-argument
 * constructor fills the client identifier and current version and captures the operating system
 * and machine name from the running environment. EsValido rejects a request whose NitCliente or
 * VersionActual is null, empty or whitespace, returns the reason through its out parameter, and
 * leaves it null on success.
 */
using Newtonsoft.Json;
using System;

namespace FacturacionWindows.Models.Actualizacion
{
    /// <summary>
    /// Petición para verificar actualizaciones
    /// Servidor usa parámetros en minúsculas
    /// </summary>
    public class UpdateCheckRequest
    {
        [JsonProperty("nit")]
        public string NitCliente { get; set; }
        
        [JsonProperty("versionActual")]
        public string VersionActual { get; set; }
        
        [JsonProperty("nombreEstablecimiento")]
        public string NombreEstablecimiento { get; set; }
        
        /// <summary>
        /// This property has no JsonProperty attribute, so it serializes under its own name rather
        /// than a lowercase one.
        /// </summary>
        public DateTime? UltimaVerificacion { get; set; }
        
        [JsonProperty("sistemaOperativo")]
        public string SistemaOperativo { get; set; }
        
        [JsonProperty("nombreMaquina")]
        public string NombreMaquina { get; set; }
        
        public UpdateCheckRequest()
        {
        }
        
        public UpdateCheckRequest(string nitCliente, string versionActual)
        {
            NitCliente = nitCliente;
            VersionActual = versionActual;
            SistemaOperativo = Environment.OSVersion.ToString();
            NombreMaquina = Environment.MachineName;
        }
        
        public bool EsValido(out string error)
        {
            if (string.IsNullOrWhiteSpace(NitCliente))
            {
                error = "El NIT del cliente es requerido";
                return false;
            }
            
            if (string.IsNullOrWhiteSpace(VersionActual))
            {
                error = "La versión actual es requerida";
                return false;
            }
            
            error = null;
            return true;
        }
    }
}
