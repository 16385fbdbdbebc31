using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using FacturacionWindows.Data;
using FacturacionWindows.Services;
using FacturacionWindows.Services.Database;

namespace FacturacionWindows.Migrations
{
    /// <summary>
    /// Resultado detallado del proceso de descubrimiento de migraciones.
    /// </summary>
    internal class ResultadoDescubrimiento
    {
        /// <summary>
        /// Indica si el proceso se completó exitosamente (todas las migraciones cargadas).
        /// </summary>
        public bool Exito { get; set; } = true;
        
        /// <summary>
        /// Indica si el proceso terminó de forma parcial (algunas migraciones no se pudieron cargar).
        /// Permite continuar con las migraciones que sí se cargaron.
        /// </summary>
        public bool EsParcial { get; set; } = false;
        
        /// <summary>
        /// Mensaje de error general si el proceso falla completamente.
        /// </summary>
        public string MensajeError { get; set; }
        
        /// <summary>
        /// Migraciones descubiertas y listas para ejecutar.
        /// </summary>
        public List<IMigration> Migraciones { get; set; } = new List<IMigration>();
        
        /// <summary>
        /// Migraciones que se cargaron parcialmente (tienen metadatos pero falta el script).
        /// Estas se muestran al usuario pero no se pueden ejecutar.
        /// </summary>
        public List<IMigration> MigracionesParciales { get; set; } = new List<IMigration>();
        
        /// <summary>
        /// Errores detectados durante Reflection (advertencias, no bloqueantes).
        /// </summary>
        public List<string> ErroresReflection { get; set; } = new List<string>();
        
        /// <summary>
        /// Errores de instanciación por clase (para tracking detallado).
        /// </summary>
        public List<string> ErroresInstanciacion { get; set; } = new List<string>();
    }

    /// <summary>
    /// Estado de una migración en la base de datos.
    /// </summary>
    public class MigrationStatus
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
        public string Descripcion { get; set; }
        public DateTime FechaCreacion { get; set; }
        public bool EsCritica { get; set; }
        public bool Ejecutada { get; set; }
        public DateTime? FechaEjecucion { get; set; }
        public string VersionAplicacion { get; set; }
        
        /// <summary>Texto de visualización del estado.</summary>
        public string EstadoTexto => Ejecutada ? "✓ Ejecutada" : "○ Pendiente";
    }
}
