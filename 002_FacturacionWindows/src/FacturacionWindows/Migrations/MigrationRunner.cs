using System;
using System.Data.SqlClient;
using System.Text;
using System.Windows.Forms;
using Dapper;
using FacturacionWindows.Data;
using FacturacionWindows.Formularios;
using FacturacionWindows.Services;
using FacturacionWindows.Services.Database;

namespace FacturacionWindows.Migrations
{
    /// <summary>
    /// Helper para ejecutar migraciones al iniciar la aplicación.
    /// Encapsula la lógica de mostrar progreso y errores al usuario.
    /// </summary>
    public static class MigrationRunner
    {
        /// <summary>
        /// Ruta del backup del último proceso de actualización.
        /// </summary>
        private static string _ultimoBackupPath;
        
        /// <summary>
        /// Ejecuta las migraciones pendientes con UI de progreso.
        /// Debe llamarse al iniciar la aplicación, después de inicializar DbContext.
        /// </summary>
        /// <returns>True si no hay migraciones pendientes o se ejecutaron correctamente.</returns>
        public static bool Ejecutar()
        {
            try
            {
                // Primero verificar si hay migraciones pendientes (evita intentar crear backup si no hay nada que hacer,
                // y detecta PRIMERO si otro equipo ya actualizó mientras este estaba cerrado)
                if (!DatabaseMigrator.HayMigracionesPendientes())
                {
                    // No hay migraciones pendientes (incluye el caso "otro equipo ya actualizó").
                    return true;
                }

                // Usar formulario independiente de progreso con su propio proceso
                MigrationSummary resultado = null;
                using (var frmProgreso = new FrmProgresoMigracion())
                {
                    frmProgreso.IniciarProceso();
                    resultado = frmProgreso.ResultadoProceso;
                    _ultimoBackupPath = resultado?.RutaBackup;
                    frmProgreso.Close();
                }
                
                if (resultado == null)
                {
                    MostrarErrorDetallado("No se obtuvo resultado del proceso de migración.", null);
                    return false;
                }

                // Si el usuario canceló (sin copia posible y sin omisión confirmada), la actualización se detiene sin aprobar.
                if (resultado.CanceladoPorUsuario)
                {
                    return false;
                }
                
                // Bloqueado por otro proceso → NO aprobar arranque
                if (resultado.BloqueadoPorOtroProceso)
                {
                    MostrarMensajeOtroEquipoActualizando();
                    return false;
                }
                
                // Otro equipo actualizó mientras esperábamos → Arrancar con versión actualizada
                if (resultado.SinPendientesTrasBloqueo)
                {
                    return true;
                }
                
                if (resultado.ExitoGeneral)
                {
                    return true;
                }
                else
                {
                    // Error → mostrar detalle
                    var mensaje = resultado.Mensaje;

                    // Si hubo decisión expresa de realizar actualización sin copia nueva, decirlo en clave
                    // (aplica cuando se omitió el respaldo; si además luego falló otra cosa, el motivo lo indica PostError)
                    if (resultado.BackupOmitidoPorUsuario)
                        mensaje = "ATENCIÓN: esta actualización se hizo sin copia de seguridad nueva, por decisión del usuario.\r\n\r\n" + mensaje;

                    if (resultado.Resultados != null)
                    {
                        foreach (var r in resultado.Resultados)
                        {
                            if (!r.Exito)
                            {
                                mensaje += $"\n• {r.Nombre}: {r.Error?.Message ?? "Error desconocido"}";
                            }
                        }
                    }

                    MostrarErrorDetallado(mensaje, resultado.RutaBackup);
                    return false;
                }
            }
            catch (Exception ex)
            {
                var msgConfig = Formularios.MensajeConfig.Crear()
                    .ConTitulo("Error Crítico - Bradavel")
                    .ConTituloEncabezado("Error crítico al iniciar Bradavel")
                    .ConMensaje("Ocurrió un error inesperado al iniciar la aplicación.")
                    .ConDetalle("Por favor tome una foto de este mensaje y envíela a soporte técnico por WhatsApp.")
                    .ConDetalleTecnico(ex.ToString())
                    .ComoError()
                    .ConBotones(Formularios.BotonesMensaje.OK)
                    .MostrandoDetalleTecnico();
                Formularios.FrmMensaje.Mostrar(null, msgConfig);
                return false;
            }
        }
        
        /// <summary>
        /// Muestra mensaje informativo cuando otro computador está actualizando.
        /// </summary>
        private static void MostrarMensajeOtroEquipoActualizando()
        {
            var msgConfig = Formularios.MensajeConfig.Crear()
                .ConTitulo("Bradavel se está actualizando")
                .ConTituloEncabezado("Actualizando en otro equipo")
                .ConMensaje("Otro computador está actualizando la base de datos.\n\n" +
                           "Espere 2-3 minutos e intente abrir Bradavel nuevamente.")
                .ComoAdvertencia()
                .ConBotones(Formularios.BotonesMensaje.OK);
            Formularios.FrmMensaje.Mostrar(null, msgConfig);
        }

        /// <summary>
        /// Muestra un mensaje de error con opción de restaurar backup.
        /// </summary>
        private static void MostrarErrorDetallado(string error, string rutaBackup)
        {
            string mensajeAdicional = "";
            
            if (!string.IsNullOrEmpty(rutaBackup))
            {
                mensajeAdicional = $"Se creó una copia de seguridad de sus datos ANTES del error:\n\n" +
                                  $"📁 {rutaBackup}\n\n" +
                                  $"Guarde esta ubicación por si necesita restaurar.\n\n" +
                                  $"────────────────────────────────────────\n\n" +
                                  $"¿QUÉ HACER AHORA?\n\n" +
                                  $"1. Tome una foto de este mensaje\n" +
                                  $"2. Envíela a soporte técnico por WhatsApp\n" +
                                  $"3. NO intente usar Bradavel hasta hablar con soporte";
            }
            else
            {
                mensajeAdicional = $"¿QUÉ HACER AHORA?\n\n" +
                                  $"1. Tome una foto de este mensaje\n" +
                                  $"2. Envíela a soporte técnico por WhatsApp\n" +
                                  $"3. NO intente usar Bradavel hasta hablar con soporte";
            }
            
            var msgConfig = Formularios.MensajeConfig.Crear()
                .ConTitulo("Error de Actualización - Bradavel")
                .ConTituloEncabezado("No se pudo completar la actualización de Bradavel")
                .ConMensaje("Ocurrió un error al actualizar Bradavel.")
                .ConDetalle(mensajeAdicional)
                .ConDetalleTecnico(error ?? "Sin detalles disponibles")
                .ComoError()
                .ConBotones(Formularios.BotonesMensaje.OK)
                .ConAnchoMaximo(550)
                .MostrandoDetalleTecnico();
            Formularios.FrmMensaje.Mostrar(null, msgConfig);
        }

        /// <summary>
        /// Ejecuta migraciones pendientes sin UI (modo silencioso).
        /// </summary>
        /// <returns>True si todas las migraciones se ejecutaron correctamente.</returns>
        public static bool EjecutarSilencioso()
        {
            try
            {
                // Siempre delegar a EjecutarProcesoCompleto que tiene la lógica de bloqueos.
                if (!DatabaseMigrator.HayMigracionesPendientes())
                {
                    return true; // Nada que hacer
                }
                
                // Crear función para backup inteligente
                var backupService = new FacturacionWindows.Services.BackupService();
                string carpetaBackup = backupService.ObtenerRutaBackupInteligente();
                
                Func<(bool success, string path, string error)> crearBackup = () =>
                {
                    try
                    {
                        var backupResult = backupService.CreateBackup(
                            carpetaBackup,
                            "PRE_ACTUALIZACION.bak");

                        return (backupResult.Success, backupResult.BackupFilePath, backupResult.Message);
                    }
                    catch (Exception ex)
                    {
                        return (false, null, "Error al crear copia de seguridad: " + ex.Message);
                    }
                };

                // Ejecutar con protección de exclusividad
                var result = DatabaseMigrator.EjecutarProcesoCompleto(crearBackup);
                _ultimoBackupPath = result.RutaBackup;

                // Si otro equipo está actualizando
                if (result.BloqueadoPorOtroProceso)
                {
                    return false; // No aprobar arranque
                }
                
                // Si otro equipo terminó las que este necesitaba, aprobar arranque
                if (result.SinPendientesTrasBloqueo)
                {
                    return true;
                }
                
                return result.ExitoGeneral;
            }
            catch (Exception)
            {
                return false;
            }
        }
        
        /// <summary>
        /// Muestra el estado actual de las migraciones.
        /// </summary>
        public static void MostrarEstado()
        {
            try
            {
                var estados = DatabaseMigrator.ObtenerEstado();
                var sb = new StringBuilder();
                
                sb.AppendLine("ESTADO DE MIGRACIONES DE BASE DE DATOS");
                sb.AppendLine("═══════════════════════════════════════════════════");
                sb.AppendLine();
                
                int pendientes = 0;
                int ejecutadas = 0;
                
                foreach (var estado in estados)
                {
                    var status = estado.Ejecutada ? "✓" : "○";
                    var fecha = estado.FechaEjecucion?.ToString("yyyy-MM-dd HH:mm") ?? "-";
                    
                    sb.AppendLine($"{status} [{estado.Id:D3}] {estado.Nombre}");
                    if (estado.Ejecutada)
                    {
                        sb.AppendLine($"      Ejecutada: {fecha} (v{estado.VersionAplicacion})");
                        ejecutadas++;
                    }
                    else
                    {
                        sb.AppendLine($"      Pendiente (creada: {estado.FechaCreacion:yyyy-MM-dd})");
                        pendientes++;
                    }
                    sb.AppendLine();
                }
                
                sb.AppendLine("═══════════════════════════════════════════════════");
                sb.AppendLine($"Total: {estados.Count} | Ejecutadas: {ejecutadas} | Pendientes: {pendientes}");
                
                // Mostrar backup si existe
                if (!string.IsNullOrEmpty(_ultimoBackupPath))
                {
                    sb.AppendLine();
                    sb.AppendLine($"Último backup: {_ultimoBackupPath}");
                }
                
                var msgConfig = Formularios.MensajeConfig.Crear()
                    .ConTitulo("Estado de Migraciones - Bradavel")
                    .ConTituloEncabezado("Estado de Migraciones")
                    .ConMensaje($"Total: {estados.Count} migraciones")
                    .ConDetalle($"Ejecutadas: {ejecutadas}\nPendientes: {pendientes}")
                    .ConDetalleTecnico(sb.ToString())
                    .ComoInformacion()
                    .ConBotones(Formularios.BotonesMensaje.OK)
                    .ConAnchoMaximo(600)
                    .MostrandoDetalleTecnico();
                Formularios.FrmMensaje.Mostrar(null, msgConfig);
            }
            catch (Exception ex)
            {
                var msgConfig = Formularios.MensajeConfig.Crear()
                    .ConTitulo("Error - Bradavel")
                    .ConTituloEncabezado("Error al obtener estado")
                    .ConMensaje("No se pudo obtener el estado de las migraciones.")
                    .ConDetalleTecnico(ex.ToString())
                    .ComoError()
                    .ConBotones(Formularios.BotonesMensaje.OK)
                    .MostrandoDetalleTecnico();
                Formularios.FrmMensaje.Mostrar(null, msgConfig);
            }
        }
        
        /// <summary>
        /// Obtiene la ruta del último backup creado durante el proceso de migración.
        /// </summary>
        public static string ObtenerUltimoBackupPath()
        {
            return _ultimoBackupPath;
        }
    }
}
