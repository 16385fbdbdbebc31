using System;

namespace FacturacionWindows.Models
{
    /// <summary>
    /// Resultado de consultar el temporizador de SOLO GUARDAR en la BD al arrancar.
    /// </summary>
    public class ConfiguracionSoloGuardar
    {
        /// <summary>True si SOLO GUARDAR está activo y su vigencia no ha expirado.</summary>
        public bool PermitirSoloGuardar { get; set; }

        /// <summary>Fecha/hora de expiración. Null si SOLO GUARDAR está apagado.</summary>
        public DateTime? Fecha { get; set; }

        /// <summary>Usuario que activó SOLO GUARDAR.</summary>
        public int? IdUsuario { get; set; }

        /// <summary>Nombre del usuario que activó SOLO GUARDAR.</summary>
        public string NombreUsuario { get; set; }
    }
}
