using FacturacionWindows.Data;
using System;
using System.Collections.Generic;
using System.Text;

namespace FacturacionWindows.Migrations
{
    /// <summary>
    /// Representa el resultado de ejecutar una migración individual.
    /// </summary>
    public class MigrationResult
    {
        /// <summary>
        /// ID de la migración.
        /// </summary>
        public int MigrationId { get; set; }
        
        /// <summary>
        /// Nombre de la migración.
        /// </summary>
        public string Nombre { get; set; }
        
        /// <summary>
        /// Indica si la migración se ejecutó correctamente.
        /// </summary>
        public bool Exito { get; set; }
        
        /// <summary>
        /// Mensaje de resultado o error.
        /// </summary>
        public string Mensaje { get; set; }
        
        /// <summary>
        /// Excepción capturada si hubo error.
        /// </summary>
        public Exception Error { get; set; }
        
        /// <summary>
        /// Tiempo de ejecución de la migración.
        /// </summary>
        public TimeSpan Duracion { get; set; }
        
        /// <summary>
        /// Indica si la migración ya estaba ejecutada (no se volvió a ejecutar).
        /// </summary>
        public bool YaEjecutada { get; set; }
        
        /// <summary>
        /// Crea un resultado exitoso.
        /// </summary>
        public static MigrationResult Exitoso(IMigration migration, TimeSpan duracion)
        {
            return new MigrationResult
            {
                MigrationId = migration.Id,
                Nombre = migration.Nombre,
                Exito = true,
                Mensaje = $"Migración '{migration.Nombre}' ejecutada correctamente.",
                Duracion = duracion,
                YaEjecutada = false
            };
        }
        
        /// <summary>
        /// Crea un resultado de migración ya ejecutada.
        /// </summary>
        public static MigrationResult Omitida(IMigration migration)
        {
            return new MigrationResult
            {
                MigrationId = migration.Id,
                Nombre = migration.Nombre,
                Exito = true,
                Mensaje = $"Migración '{migration.Nombre}' omitida (ya ejecutada).",
                Duracion = TimeSpan.Zero,
                YaEjecutada = true
            };
        }
        
        /// <summary>
        /// Crea un resultado de error.
        /// </summary>
        public static MigrationResult Fallida(IMigration migration, Exception ex, TimeSpan duracion)
        {
            return new MigrationResult
            {
                MigrationId = migration.Id,
                Nombre = migration.Nombre,
                Exito = false,
                Mensaje = $"Error en migración '{migration.Nombre}': {ex.Message}",
                Error = ex,
                Duracion = duracion,
                YaEjecutada = false
            };
        }
    }
    
    /// <summary>
    /// Resumen de la ejecución de todas las migraciones.
    /// </summary>
    public class MigrationSummary
    {
        /// <summary>
        /// Lista de resultados por migración.
        /// </summary>
        public List<MigrationResult> Resultados { get; set; }
        
        /// <summary>
        /// Indica si todas las migraciones fueron exitosas.
        /// </summary>
        public bool ExitoGeneral { get; set; }
        
        /// <summary>
        /// Total de migraciones procesadas.
        /// </summary>
        public int TotalMigraciones { get; set; }
        
        /// <summary>
        /// Número de migraciones ya ejecutadas (omitidas).
        /// </summary>
        public int YaEjecutadas { get; set; }
        
        /// <summary>
        /// Número de migraciones ejecutadas en esta corrida.
        /// </summary>
        public int Ejecutadas { get; set; }
        
        /// <summary>
        /// Número de migraciones fallidas.
        /// </summary>
        public int Fallidas { get; set; }
        
        /// <summary>
        /// Tiempo total de ejecución.
        /// </summary>
        public TimeSpan DuracionTotal { get; set; }
        
        /// <summary>
        /// Mensaje resumen.
        /// </summary>
        public string Mensaje { get; set; }
        
        /// <summary>
        /// Versión de la aplicación.
        /// </summary>
        public string VersionAplicacion { get; set; }
        
        /// <summary>
        /// Indica si el proceso fue bloqueado por otro computador actualizando.
        /// </summary>
        public bool BloqueadoPorOtroProceso { get; set; }
        
        /// <summary>
        /// Ruta donde se guardó el backup creado (si se creó).
        /// </summary>
        public string RutaBackup { get; set; }
        
        /// <summary>
        /// Indica si el usuario decidió continuar sin una copia nueva. La omisión queda registrada en la base.
        /// </summary>
        public bool BackupOmitidoPorUsuario { get; set; }

        /// <summary>
        /// Indica que el usuario canceló: la actualización se detiene porque no hay copia nueva y no se permite omitir.
        /// </summary>
        public bool CanceladoPorUsuario { get; set; }

        /// <summary>
        /// Indica si había pendientes al leer, pero otro computador applicó todas mientras este esperaba el bloqueo.
        /// </summary>
        public bool SinPendientesTrasBloqueo { get; set; }
        
        public MigrationSummary()
        {
            Resultados = new List<MigrationResult>();
            BloqueadoPorOtroProceso = false;
            SinPendientesTrasBloqueo = false;
        }
        
        /// <summary>
        /// Genera un texto resumen legible.
        /// </summary>
        public string GenerarResumen()
        {
            var sb = new StringBuilder();
            sb.AppendLine("═══════════════════════════════════════════════════════════");
            sb.AppendLine("           RESUMEN DE MIGRACIONES DE BASE DE DATOS         ");
            sb.AppendLine("═══════════════════════════════════════════════════════════");
            sb.AppendLine($"Versión de Bradavel: {VersionAplicacion}");
            sb.AppendLine($"Fecha: {DateTime.Now:yyyy-MM-dd HH:mm:ss}");
            sb.AppendLine("───────────────────────────────────────────────────────────");
            sb.AppendLine($"Total de migraciones: {TotalMigraciones}");
            sb.AppendLine($"Ya ejecutadas: {YaEjecutadas}");
            sb.AppendLine($"Ejecutadas ahora: {Ejecutadas}");
            sb.AppendLine($"Fallidas: {Fallidas}");
            sb.AppendLine($"Duración total: {DuracionTotal.TotalSeconds:F2} segundos");
            sb.AppendLine("───────────────────────────────────────────────────────────");
            
            if (BloqueadoPorOtroProceso)
            {
                sb.AppendLine("Estado: ⏳ BLOQUEADO (otro proceso está actualizando)");
            }
            else if (SinPendientesTrasBloqueo)
            {
                sb.AppendLine("Estado: ✓ SIN PENDIENTES (otro equipo ya actualizó)");
            }
            else
            {
                sb.AppendLine($"Estado: {(ExitoGeneral ? "✓ EXITOSO" : "✗ CON ERRORES")}");
            }
            
            if (BackupOmitidoPorUsuario)
                sb.AppendLine("ADVERTENCIA: copia omitida por decisión expresa del usuario.");

            if (!string.IsNullOrEmpty(RutaBackup))
            {
                sb.AppendLine($"Backup: {RutaBackup}");
            }
            
            sb.AppendLine("═══════════════════════════════════════════════════════════");
            
            return sb.ToString();
        }
    }
}
