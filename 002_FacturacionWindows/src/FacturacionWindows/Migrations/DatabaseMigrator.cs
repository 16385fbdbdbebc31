using FacturacionWindows.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using Dapper;
using System.Reflection;
using FacturacionWindows.Utilidades;

namespace FacturacionWindows.Migrations
{
    /// <summary>
    /// Motor principal de migraciones de base de datos
    /// </summary>
    public static class DatabaseMigrator
    {
        /// <summary>
        /// Same name as the one written literally inside the SQL of ExisteTablaControl and
        /// AsegurarTablaControl; a rename must change all of them.
        /// </summary>
        private const string TABLA_MIGRACIONES = "__BradavelMigraciones";

        // Límite holgado para migraciones pesadas (reescritura de datos en cientos de miles de filas)
        private const int TIMEOUT_MIGRACION_SEGUNDOS = 3600;

        // Bloqueo de despliegue cross-sesión (sp_getapplock) para evitar que dos equipos migren a la vez
        private const string LOCK_RESOURCE_NAME = "BradavelMigraciones_Lock";
        private const int LOCK_TIMEOUT_MS = 5000;
        private const int LOCK_REINTENTOS = 3;
        private const int LOCK_PAUSA_REINTENTO_MS = 2000;

        // Última migración que conoce ESTE ejecutable. Si MigrationsFactory trae menos,
        // el assembly no se pudo cargar completo y no hay que tocar lo que dice la tabla.
        internal const int ULTIMA_MIGRACION_DEL_EXE = 34;
        
        /// <summary>
        /// Ejecuta el proceso completo de migraciones
        /// </summary>
        public static MigrationSummary EjecutarProcesoCompleto(
            Func<(bool ok, string ruta, string error)> crearBackup,
            Action<int, string> reportarProgreso = null,
            string connectionString = null,
            Func<string, bool> confirmarContinuarSinBackup = null)
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            var summary = new MigrationSummary
            {
                VersionAplicacion = ObtenerVersionAplicacion()
            };
            
            connectionString ??= FacturacionWindows.Infrastructure.Configuration.AppConfig.GetConnectionString();
            
            try
            {
                using (var connection = new SqlConnection(connectionString))
                {
                    connection.Open();

                    // High deadlock priority makes SQL Server pick other sessions as the victim
                    // when a migration batch deadlocks with normal application traffic, so a long
                    // script is less likely to be rolled back halfway.
                    connection.Execute("SET DEADLOCK_PRIORITY HIGH;");
                    
                    // Bloqueo global a nivel de BD: asegura que ningún otro equipo
                    // modifique el schema al mismo tiempo.
                    var (lockOk, lockEsperar, lockMensajeEspera) = ObtenerBloqueoMigracion(connection);
                    // When the lock is not obtained nothing has been read or changed yet, and the
                    // outer finally still records the elapsed time.
                    if (!lockOk)
                    {
                        summary.ExitoGeneral = false;
                        summary.BloqueadoPorOtroProceso = lockEsperar;
                        summary.Mensaje = lockMensajeEspera;
                        // Detener de forma segura y devolver el control al llamador
                        return summary;
                    }

                    try
                    {
                        // The control tables are created only after the lock is held, so two
                        // workstations starting on an empty database do not both run the CREATE
                        // TABLE.
                        AsegurarTablaControl(connection);

                        // a) Descubrir
                        var discoveryResult = DescubrirMigracionesSeguro();
                        if (!discoveryResult.Exito)
                        {
                            throw new Exception(discoveryResult.MensajeError);
                        }
                        var migraciones = discoveryResult.Migraciones;
                        summary.TotalMigraciones = migraciones.Count;
                        var maxDefinida = migraciones.Count > 0 ? migraciones.Max(m => m.Id) : 0;

                        // El listado puede venir con huecos cuando el assembly no se cargó completo.
                        // En un despliegue completo la lista DEBE llegar hasta la última migración que
                        // este ejecutable conoce; si no, es un error de carga y se ABORTA con mensaje
                        // claro para no dejar MaxMigracionId desfasado.
                        if (maxDefinida < ULTIMA_MIGRACION_DEL_EXE)
                        {
                            throw new Exception(
                                $"El ejecutable trae hasta la migración {ULTIMA_MIGRACION_DEL_EXE:D3}, pero " +
                                $"solo se cargaron hasta la {maxDefinida:D3}." +
                                DescribirErroresDeCarga(discoveryResult, "\n• ", "\nErrores de carga:"));
                        }

                        if (migraciones.Count == 0)
                        {
                            summary.ExitoGeneral = true;
                            summary.Mensaje = "No hay migraciones definidas.";
                            return summary;
                        }

                        // Obtener ejecutadas (ya con el bloqueo tomado, incluye lo que haya hecho otro equipo)
                        var idsEjecutados = ObtenerMigracionesEjecutadas(connection);

                        // Carga PARCIAL (huecos frente a la última migración conocida): además de no
                        // avanzar la marca, las no cargadas jamás se aplican. Hay que dejar constancia.
                        if (discoveryResult.EsParcial)
                        {
                            var faltantes = IdsSinCargarNiEjecutar(migraciones, idsEjecutados);
                            if (faltantes.Count > 0)
                            {
                                throw new Exception(
                                    "El ejecutable no pudo cargar las migraciones " +
                                    string.Join(", ", faltantes.Select(id => id.ToString("D3"))) +
                                    ", que la base todavía no tiene." +
                                    DescribirErroresDeCarga(discoveryResult, "\n• ", "\nErrores de carga:"));
                            }
                        }

                        // b) Filtrar pendientes
                        var pendientes = migraciones
                            .Where(m => !idsEjecutados.Contains(m.Id))
                            .OrderBy(m => m.Id)
                            .ToList();

                        // Because ids were checked to be unique, this equals how many loaded
                        // migrations the database already has; executed ids with no loaded class
                        // are not counted.
                        summary.YaEjecutadas = migraciones.Count - pendientes.Count;
                        
                        if (pendientes.Count == 0)
                        {
                            // Otro equipo migró mientras se esperaba el bloqueo: acá no se
                            // ejecuta un solo script ni se hace backup. Actualizar versión y salir.
                            if (discoveryResult.EsParcial)
                                RegistrarDescubrimientoParcial(discoveryResult);
                            else
                                ActualizarSchemaVersion(connection,
                                    migraciones.Max(m => m.Id),
                                    summary.VersionAplicacion);

                            summary.ExitoGeneral = true;
                            summary.SinPendientesTrasBloqueo = true;
                            summary.Mensaje = "Otro equipo ya aplicó las mejoras. La base de datos está actualizada.";
                            stopwatch.Stop();
                            summary.DuracionTotal = stopwatch.Elapsed;
                            return summary;
                        }
                        
                        // c) Backup mínimo (si alguna pendiente lo requiere)
                        bool necesitaBackup = pendientes.Any(m => m.RequiereBackup);
                        // A backup is requested only when at least one pending migration asks for
                        // one, so runs made only of lightweight scripts never call crearBackup.
                        if (necesitaBackup)
                        {
                            reportarProgreso?.Invoke(1, "Creando copia de seguridad...");
                            // A null delegate is treated as a failed backup with its own message,
                            // so the policy below still decides whether the user may continue
                            // without a copy.
                            var backupResult = crearBackup?.Invoke()
                                ?? (false, (string)null, "No está disponible el proceso de respaldo.");

                            if (!PoliticaRespaldoMigracion.PuedeContinuar(
                                    backupResult.ok,
                                    backupResult.ruta,
                                    confirmarContinuarSinBackup,
                                    backupResult.error,
                                    out bool respaldoOmitidoPorUsuario))
                            {
                                summary.ExitoGeneral = false;
                                summary.Mensaje = "Error al crear copia de seguridad: " + backupResult.error;
                                return summary;
                            }

                            summary.BackupOmitidoPorUsuario = respaldoOmitidoPorUsuario;
                            // The path is cleared when the user skipped the backup, so the summary
                            // never points at a copy that was not made for this run.
                            summary.RutaBackup = respaldoOmitidoPorUsuario ? null : backupResult.ruta;
                        }
                        
                        // d) Ejecutar
                        reportarProgreso?.Invoke(2, "Aplicando mejoras a la base de datos...");
                        
                        bool abortar = false;
                        foreach (var migration in pendientes)
                        {
                            // After a critical failure the remaining migrations are neither run
                            // nor added to Resultados; a non-critical failure only increments
                            // Fallidas and the loop continues.
                            if (abortar) break;
                            
                            var result = EjecutarMigracion(migration, connection);
                            summary.Resultados.Add(result);
                            
                            if (result.Exito)
                            {
                                summary.Ejecutadas++;
                                // Registrar luego de ejecutar el script
                                RegistrarMigracionEjecutada(migration, connection, summary.VersionAplicacion);
                            }
                            else
                            {
                                summary.Fallidas++;
                                
                                if (migration.EsCritica)
                                {
                                    abortar = true;
                                    summary.Mensaje = "Proceso detenido por fallo en migración crítica: " + migration.Nombre;
                                }
                            }
                        }
                        
                        // Máxima aplicada: las anteriores + las exitosas de hoy
                        if (summary.Ejecutadas > 0)
                        {
                            // Si alguna migración crítica falló, NO se marca la versión: la
                            // cabecera quedaría "más nueva" que la realidad y ya no se podría
                            // saber qué falta. Solo se sube MaxMigracionId hasta lo aplicado.
                            int maximaMigracion;
                            if (abortar)
                            {
                                // The maximum counts migrations already in the database plus the
                                // ones that succeeded in this run. For example, 1–20 executed, 21
                                // and 22 succeeded and 23 (critical) failed gives 22.
                                maximaMigracion = migraciones
                                    .Where(m => idsEjecutados.Contains(m.Id)
                                        || summary.Resultados.Any(r => r.MigrationId == m.Id && r.Exito))
                                    .Max(m => m.Id);

                                // Only MaxMigracionId moves, and only upward; the version column
                                // is left untouched so the header does not claim the failed
                                // version is complete.
                                ActualizarMaxMigracionSinVersion(connection, maximaMigracion);
                            }
                            else
                            {
                                maximaMigracion = migraciones
                                    .Where(m => idsEjecutados.Contains(m.Id) || summary.Resultados.Any(r=>r.MigrationId == m.Id && r.Exito))
                                    .Max(m => m.Id);

                                if (discoveryResult.EsParcial)
                                {
                                    // Con huecos frente a la última migración conocida, subir la cabecera
                                    // ocultaría las no cargadas para siempre: queda asentado lo aplicado y
                                    // la versión se marca recién en un despliegue completo.
                                    ActualizarMaxMigracionSinVersion(connection, maximaMigracion);
                                    RegistrarDescubrimientoParcial(discoveryResult);
                                }
                                else
                                {
                                    ActualizarSchemaVersion(connection, maximaMigracion, summary.VersionAplicacion);
                                }
                            }
                        }
                        
                        // The run counts as successful when nothing failed or only non-critical
                        // migrations failed; one failed critical migration makes it unsuccessful.
                        summary.ExitoGeneral = summary.Fallidas == 0 || 
                                               !pendientes.Any(m => m.EsCritica && summary.Resultados.Any(r => r.MigrationId == m.Id && !r.Exito));
                        
                        // A message set earlier (the critical-failure text) is kept and not
                        // replaced by the generic one.
                        if (string.IsNullOrEmpty(summary.Mensaje))
                        {
                            summary.Mensaje = summary.ExitoGeneral 
                                ? $"Se ejecutaron {summary.Ejecutadas} migración(es) correctamente."
                                : $"Proceso completado con {summary.Fallidas} error(es).";
                        }
                    }
                    finally
                    {
                        // Liberar el bloqueo SIEMPRE al final del proceso completo (incluso en errores)
                        LiberarBloqueoMigracion(connection);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including discovery, load-gap and registration errors, becomes a
                // failed summary instead of propagating; EjecutarProcesoCompleto does not throw
                // for these.
                summary.ExitoGeneral = false;
                summary.Mensaje = "Error crítico en el proceso de migración: " + ex.Message;
            }
            finally
            {
                stopwatch.Stop();
                summary.DuracionTotal = stopwatch.Elapsed;
            }
            
            return summary;
        }
        
        /// <summary>
        /// Obtiene el estado de todas las migraciones registradas
        /// </summary>
        public static List<MigrationStatus> ObtenerEstado(string connectionString = null)
        {
            connectionString ??= FacturacionWindows.Infrastructure.Configuration.AppConfig.GetConnectionString();
            
            var estados = new List<MigrationStatus>();
            
            try
            {
                using (var connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    
                    AsegurarTablaControl(connection);
                    
                    // Obtener migraciones disponibles
                    var discoveryResult = DescubrirMigracionesSeguro();
                    if (!discoveryResult.Exito)
                    {
                        throw new Exception(discoveryResult.MensajeError);
                    }
                    var migraciones = discoveryResult.Migraciones;
                    
                    // Obtener ejecutadas de BD
                    var ejecutadas = ObtenerMigracionesEjecutadasDetalle(connection);
                    
                    // Cruzar cada migración disponible con su registro en la BD
                    foreach (var migration in migraciones.OrderBy(m => m.Id))
                    {
                        var registroBD = ejecutadas.FirstOrDefault(e => e.Id == migration.Id);
                        
                        estados.Add(new MigrationStatus
                        {
                            Id = migration.Id,
                            Nombre = migration.Nombre,
                            Descripcion = migration.Descripcion,
                            FechaCreacion = migration.FechaCreacion,
                            EsCritica = migration.EsCritica,
                            Ejecutada = registroBD != null,
                            FechaEjecucion = registroBD?.FechaEjecucion,
                            VersionAplicacion = registroBD?.VersionAplicacion
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error al obtener estado de migraciones: " + ex.Message, ex);
            }
            
            return estados;
        }
        
        /// <summary>
        /// Verifica si hay migraciones pendientes
        /// </summary>
        public static bool HayMigracionesPendientes(string connectionString = null)
        {
            connectionString ??= FacturacionWindows.Infrastructure.Configuration.AppConfig.GetConnectionString();

            try
            {
                using (var connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    
                    // With no control table nothing has ever been registered, so everything is
                    // reported as pending without running discovery.
                    if (!ExisteTablaControl(connection)) {
                            return true;
                    }

                    var schemaVersion = ObtenerSchemaVersion(connection);
                    var versionActual = ObtenerVersionAplicacion();

                    // Fast path: the stored header says this same application version. It only
                    // ends the check when MaxMigracionId also reaches the last migration this
                    // executable knows.
                    if (schemaVersion != null && schemaVersion.VersionAplicacion == versionActual)
                    {
                        // BD dice esta versión; si la cabecera es más vieja que el código,
                        // la marca es sospechosa: revisar las migraciones.
                        if (schemaVersion.MaxMigracionId < ULTIMA_MIGRACION_DEL_EXE)
                        {
                            Utilidades.LogBradavel.Escribir("INFO", "Migraciones: la base dice "
                                + schemaVersion.VersionAplicacion + " pero MaxMigracionId = "
                                + schemaVersion.MaxMigracionId + " < " + ULTIMA_MIGRACION_DEL_EXE
                                + "; se revisan las migraciones");
                        }
                        else
                        {
                            return false;
                        }
                    }
                    
                    // c.1) Obtener ejecutadas
                    var idsEjecutados = ObtenerMigracionesEjecutadas(connection);
                    // 0 when the table is empty, so a fresh database is always below
                    // ULTIMA_MIGRACION_DEL_EXE and reports pending work.
                    var maximaEjecutada = idsEjecutados.Count > 0 ? idsEjecutados.Max() : 0;

                    // c.2) Disponibles por reflexión
                    var discoveryResult = DescubrirMigracionesSeguro();
                    if (!discoveryResult.Exito)
                    {
                        // Carga PARCIAL: si con lo descubierto no resta nada por aplicar y la BD
                        // ya llegó a la última migración conocida, no hay pendientes.
                        if (discoveryResult.MigracionesParciales.Count > 0)
                        {
                            var restantes = discoveryResult.MigracionesParciales
                                .Where(m => !idsEjecutados.Contains(m.Id)).ToList();
                            if (restantes.Count == 0
                                && maximaEjecutada >= ULTIMA_MIGRACION_DEL_EXE
                                && IdsSinCargarNiEjecutar(discoveryResult.MigracionesParciales, idsEjecutados).Count == 0)
                            {
                                return false;
                            }
                        }
                        throw new Exception(discoveryResult.MensajeError);
                    }
                    var migraciones = discoveryResult.Migraciones;
                    
                    // Compares against the highest executed id as well as the loaded list, so a
                    // database below the executable's last migration is reported as pending even
                    // when the loaded list has no gaps.
                    bool hayPendientes = migraciones.Any(m => !idsEjecutados.Contains(m.Id)) ||
                                        maximaEjecutada < ULTIMA_MIGRACION_DEL_EXE;

                    // Carga PARCIAL frente a la última conocida: la cabecera ya está al día, pero
                    // faltan migraciones sin aplicar que no se pueden ejecutar. Notificar cada vez
                    // que se abre la aplicación.
                    if (!hayPendientes && discoveryResult.EsParcial
                        && IdsSinCargarNiEjecutar(migraciones, idsEjecutados).Count > 0)
                    {
                        // Gaps that can never be applied by this executable keep the answer true,
                        // so the caller opens the migration flow each time and gets the error that
                        // lists the missing ids.
                        hayPendientes = true;
                    }

                    // Si todo está migrado y MaxMigracionId está desactualizado, sincronizarlo.
                    // Solo con descubrimiento COMPLETO (en parcial la cabecera no pasa de las cargadas).
                    if (!hayPendientes && migraciones.Count > 0 && !discoveryResult.EsParcial)
                    {
                        // Writes the header from a read-only status check; ActualizarSchemaVersion
                        // never moves the stored version backwards and only logs when it fails.
                        ActualizarSchemaVersion(connection, migraciones.Max(m => m.Id), versionActual);
                    }
                    
                    return hayPendientes;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        #region Helpers privados

        /// <summary>
        /// Returns ok when the lock was taken; otherwise "esperar" tells whether another
        /// workstation held it (true) or the lock could not be obtained because of errors (false),
        /// with a message for the user.
        /// </summary>
        private static (bool ok, bool esperar, string mensaje) ObtenerBloqueoMigracion(SqlConnection connection)
        {
            string ultimoDetalle = null;

            for (int intento = 1; intento <= LOCK_REINTENTOS; intento++)
            {
                try
                {
                    // The lock is owned by the session, not by a transaction, so it survives every
                    // per-migration commit and rollback and is held until it is released
                    // explicitly or the connection closes.
                    int resultado = connection.QuerySingle<int>(@"
                DECLARE @result INT;
                EXEC @result = sp_getapplock
                    @Resource = @ResourceName,
                    @LockMode = 'Exclusive',
                    @LockOwner = 'Session',
                    @LockTimeout = @Timeout;
                SELECT @result;",
                        new { ResourceName = LOCK_RESOURCE_NAME, Timeout = LOCK_TIMEOUT_MS });

                    // sp_getapplock returns 0 when granted at once and 1 when granted after
                    // waiting; both count as acquired.
                    if (resultado >= 0)
                    {
                        return (true, false, null);
                    }

                    // -1 means the wait timed out because another session holds the lock. It
                    // returns at once without retrying and sets the "wait" flag so the caller can
                    // tell competition apart from a failure.
                    if (resultado == -1)
                    {
                        // Otro equipo ya tenía el bloqueo y se excedió el timeout: no es un error de
                        // configuración, es competencia legítima por actualizar.
                        return (false, true,
                            "Otro equipo está actualizando Bradavel en este momento.\n\n" +
                            "Por favor espere unos minutos e intente abrir Bradavel nuevamente.\n\n" +
                            "Si el problema persiste después de 5 minutos, contacte a soporte técnico.");
                    }

                    // Any other negative code (cancelled, deadlock victim, parameter error) and
                    // any exception are retried; after the last attempt only the latest detail is
                    // reported.
                    ultimoDetalle = $"sp_getapplock devolvió el código {resultado}.";
                }
                catch (Exception ex)
                {
                    ultimoDetalle = ex.ToString();
                }

                // No pause after the last attempt. In the worst case this costs 3 × 5 s of lock
                // timeout plus 2 × 2 s of pauses, about 19 s before giving up.
                if (intento < LOCK_REINTENTOS)
                {
                    System.Threading.Thread.Sleep(LOCK_PAUSA_REINTENTO_MS);
                }
            }

            // No se pudo tomar el bloqueo por un error: no se inicia por seguridad.
            return (false, false,
                $"No se pudo asegurar el bloqueo de actualización después de {LOCK_REINTENTOS} intentos.\n\n" +
                "La aplicación NO se inició por seguridad para evitar que dos equipos actualicen al mismo tiempo.\n\n" +
                "Por favor intente nuevamente o contacte a soporte técnico.\n\n" +
                "Detalle técnico: " + (ultimoDetalle ?? "sin detalles disponibles"));
        }

        /// <summary>
        /// Uses the same resource name and session owner as the acquire, so it releases only the
        /// lock taken on this connection.
        /// </summary>
        private static void LiberarBloqueoMigracion(SqlConnection connection)
        {
            try
            {
                connection.Execute(@"
                    EXEC sp_releaseapplock 
                        @Resource = @ResourceName,
                        @LockOwner = 'Session';",
                    new { ResourceName = LOCK_RESOURCE_NAME });
            }
            catch (Exception)
            {
                // No bloquear el flujo principal si el release falla
                // El bloqueo se liberará automáticamente al desconectar la conexión.
            }
        }

        /// <summary>
        /// Versión segura de DescubrirMigraciones que maneja errores de reflection
        /// </summary>
        private static ResultadoDescubrimiento DescubrirMigracionesSeguro()
        {
            var resultado = new ResultadoDescubrimiento();
            
            try
            {
                var assembly = Assembly.GetExecutingAssembly();
                
                // Obtener todos los tipos que implementen IMigration de forma segura
                List<Type> types;
                try
                {
                    // GetTypes throws ReflectionTypeLoadException when a dependency cannot be
                    // resolved; its Types array still contains the types that did load, with null
                    // in place of the failed ones, hence the null filter.
                    types = assembly.GetTypes()
                        .Where(t => t != null && typeof(IMigration).IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract)
                        .ToList();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    // Esto ocurre cuando algunas DLLs no están disponibles
                    // Intentar cargar solo los tipos disponibles
                    types = ex.Types.Where(t => t != null && typeof(IMigration).IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract).ToList();
                    
                    // Registrar errores específicos de carga
                    resultado.ErroresReflection = ex.LoaderExceptions
                        .Where(e => e != null)
                        .Select(e => e.Message)
                        .Distinct()
                        .ToList();
                }
                
                // Intentar crear instancias de cada migración
                foreach (var type in types)
                {
                    try
                    {
                        // Each migration needs a public parameterless constructor; one failing
                        // constructor is recorded and the others still load.
                        var migration = (IMigration)Activator.CreateInstance(type);
                        resultado.Migraciones.Add(migration);
                    }
                    catch (Exception ex)
                    {
                        resultado.ErroresInstanciacion.Add($"{type.Name}: {ex.Message}");
                    }
                }

                // Copia de todo lo cargado, antes de validar duplicados y ordenar
                resultado.MigracionesParciales = new List<IMigration>(resultado.Migraciones);

                // Si hay errores de carga pero tenemos al menos algunas migraciones,
                // continuar pero marcar como parcial
                if (resultado.ErroresReflection.Count > 0)
                {
                    // Instantiation errors alone do not make discovery partial; only type-load
                    // errors do. A class that fails to construct is caught later by the gap checks
                    // against ULTIMA_MIGRACION_DEL_EXE.
                    if (resultado.Migraciones.Count == 0)
                    {
                        resultado.Exito = false;
                        resultado.MensajeError = GenerarMensajeErrorReflection(resultado.ErroresReflection);
                    }
                    else
                    {
                        // Tenemos algunas migraciones cargadas, continuar en modo parcial
                        resultado.Exito = true;
                        resultado.EsParcial = true;
                    }
                }
                else
                {
                    resultado.Exito = true;
                }

                // Validar que los IDs sean únicos antes de continuar
                var idsDuplicados = resultado.Migraciones
                    .GroupBy(m => m.Id)
                    .Where(g => g.Count() > 1)
                    .ToList();
                
                // Duplicate ids make discovery fail even in partial mode; the ids are the primary
                // key of the control table, so two classes cannot share one.
                if (idsDuplicados.Any())
                {
                    var idsRepetidos = string.Join(", ", idsDuplicados.Select(g => g.Key));
                    resultado.Exito = false;
                    resultado.MensajeError = $"Error: Hay migraciones con IDs duplicados: {idsRepetidos}";
                    return resultado;
                }
                
                // Sorted by id only on success, so callers get ascending order without sorting
                // again.
                resultado.Migraciones = resultado.Migraciones.OrderBy(m => m.Id).ToList();
            }
            catch (Exception ex)
            {
                resultado.Exito = false;
                resultado.MensajeError = "Error al descubrir migraciones: " + ex.Message;
            }
            
            return resultado;
        }

        /// <summary>
        /// Genera un mensaje de error amigable para problemas de reflection
        /// </summary>
        private static string GenerarMensajeErrorReflection(List<string> errores)
        {
            var sb = new System.Text.StringBuilder();
            sb.AppendLine("Error al descubrir migraciones: No se pueden cargar uno o varios tipos requeridos.");
            sb.AppendLine();
            sb.AppendLine("Esto puede ocurrir si faltan archivos DLL o hay versiones incompatibles.");
            sb.AppendLine();
            sb.AppendLine("Detalles técnicos:");
            
            // At most five details are listed, then a count of the rest; for example 8 errors show
            // 5 lines plus "... y 3 errores más".
            foreach (var error in errores.Take(5))
            {
                sb.AppendLine($"• {error}");
            }
            
            if (errores.Count > 5)
            {
                sb.AppendLine($"... y {errores.Count - 5} errores más");
            }
            
            sb.AppendLine();
            sb.AppendLine("Recupere la propiedad LoaderExceptions para obtener más información.");
            
            return sb.ToString();
        }

        /// <summary>
        /// IDs del 001 hasta la última migración conocida por este ejecutable que NO están
        /// cargados NI ejecutados: en la BD son hueco, y como no están cargados tampoco se
        /// pueden ejecutar.
        /// </summary>
        private static List<int> IdsSinCargarNiEjecutar(IEnumerable<IMigration> cargadas, HashSet<int> idsEjecutados)
        {
            var idsCargados = new HashSet<int>(cargadas.Select(m => m.Id));

            // Every id from 1 to ULTIMA_MIGRACION_DEL_EXE is expected to exist. For example, with
            // 34 known, loaded {1..30, 32} and executed {1..29} the result is 31, 33 and 34.
            return Enumerable.Range(1, ULTIMA_MIGRACION_DEL_EXE)
                .Where(id => !idsCargados.Contains(id) && !idsEjecutados.Contains(id))
                .ToList();
        }

        /// <summary>
        /// Texto con los errores de carga del descubrimiento (reflexión + instanciación), para
        /// anexar a los mensajes de falla del despliegue. Vacío si no hubo errores.
        /// </summary>
        private static string DescribirErroresDeCarga(ResultadoDescubrimiento resultado, string separador, string prefijo)
        {
            var errores = resultado.ErroresReflection.Concat(resultado.ErroresInstanciacion).ToList();
            if (errores.Count == 0) return "";

            // For example 7 errors with separator "; " give prefix + "; e1; …; e5; ... y 2 errores
            // más".
            var texto = prefijo + separador + string.Join(separador, errores.Take(5));
            if (errores.Count > 5)
                texto += separador + $"... y {errores.Count - 5} errores más";

            return texto;
        }

        /// <summary>
        /// Deja constancia de una carga parcial: lo aplicado queda asentado y la versión del
        /// schema NO se marca hasta un despliegue con el listado completo.
        /// </summary>
        private static void RegistrarDescubrimientoParcial(ResultadoDescubrimiento resultado)
        {
            var errores = DescribirErroresDeCarga(resultado, "; ", "");
            // Called with an empty prefix, so the text starts with the separator; the first "; "
            // is removed.
            if (errores.StartsWith("; ", StringComparison.Ordinal))
                errores = errores.Substring(2);

            Utilidades.LogBradavel.Escribir("WARN",
                $"Migraciones: descubrimiento parcial por reflexión ({resultado.Migraciones.Count} cargadas, " +
                $"sin huecos frente a la base); la versión no se marca. Errores: {errores}");
        }

        private static bool ExisteTablaControl(SqlConnection connection)
        {
            const string sql = @"
                SELECT CASE WHEN EXISTS (
                    SELECT 1 FROM sys.tables WHERE name = '__BradavelMigraciones'
                ) THEN 1 ELSE 0 END";

            var resultado = connection.QuerySingle<int>(sql);
            return resultado == 1;
        }
        
        /// <summary>
        /// Idempotent: each table is created only when missing, so it can run at the start of every
        /// process and every status check.
        /// </summary>
        private static void AsegurarTablaControl(SqlConnection connection)
        {
            // Usar script atómico que sea seguro y sin dependencias externas
            var scriptAtomico = @"
                -- Tabla principal de migraciones
                IF NOT EXISTS (SELECT 1 FROM sys.tables WHERE name = '__BradavelMigraciones')
                BEGIN
                    CREATE TABLE __BradavelMigraciones (
                        Id INT PRIMARY KEY,
                        Nombre NVARCHAR(200) NOT NULL,
                        Descripcion NVARCHAR(500) NULL,
                        FechaEjecucion DATETIME NOT NULL DEFAULT GETDATE(),
                        VersionAplicacion NVARCHAR(50) NULL,
                        DuracionMs INT NULL,
                        Usuario NVARCHAR(100) NULL DEFAULT SYSTEM_USER,
                        Servidor NVARCHAR(100) NULL DEFAULT @@SERVERNAME
                    );

                    -- Índice para consultas por fecha
                    CREATE INDEX IX_BradavelMigraciones_Fecha 
                    ON __BradavelMigraciones (FechaEjecucion);
                END

                -- Tabla de versión de schema (para verificación rápida)
                IF NOT EXISTS (SELECT 1 FROM sys.tables WHERE name = '__BradavelSchemaVersion')
                BEGIN
                    CREATE TABLE __BradavelSchemaVersion (
                        Id INT PRIMARY KEY DEFAULT 1,
                        MaxMigracionId INT NOT NULL,
                        VersionAplicacion NVARCHAR(50) NOT NULL,
                        FechaActualizacion DATETIME NOT NULL DEFAULT GETDATE(),
                        Servidor NVARCHAR(100) NULL DEFAULT @@SERVERNAME,
                        CONSTRAINT CK_BradavelSchemaVersion_SingleRow CHECK (Id = 1)
                    );
                END";

            connection.Execute(scriptAtomico);
        }
        
        private static SchemaVersionInfo ObtenerSchemaVersion(SqlConnection connection)
        {
            const string sql = @"
                IF EXISTS (SELECT 1 FROM sys.tables WHERE name = '__BradavelSchemaVersion')
                BEGIN
                    SELECT MaxMigracionId, VersionAplicacion, FechaActualizacion
                    FROM __BradavelSchemaVersion
                    WHERE Id = 1
                END";
            
            return connection.QueryFirstOrDefault<SchemaVersionInfo>(sql);
        }
        
        private static void ActualizarSchemaVersion(SqlConnection connection, int maxMigracionId, string versionApp)
        {
            // MERGE con WHEN NOT MATCHED para casos donde la fila no existe,
            // y comparar versiones para no sobreescribir con una más vieja.
            try
            {
                // The stored version is read first so that a workstation running an older build
                // never overwrites the header written by a newer one.
                var existente = ObtenerSchemaVersion(connection);
                if (existente != null)
                {
                    // Si la versión almacenada es más nueva, no actualizar.
                    if (Version.TryParse(existente.VersionAplicacion, out var verExistente) &&
                        Version.TryParse(versionApp, out var verNueva))
                    {
                        if (verExistente > verNueva)
                        {
                            // Otro equipo con una versión más nueva ya la marcó: NO retroceder
                            return;
                        }
                    }
                }

                // MERGE inserts the single row (Id 1, enforced by the CHECK constraint) the first
                // time and updates it afterwards; the outer IF skips the write when the table does
                // not exist.
                connection.Execute(@"
                    IF EXISTS (SELECT 1 FROM sys.tables WHERE name = '__BradavelSchemaVersion')
                    BEGIN
                        MERGE __BradavelSchemaVersion AS target
                        USING (SELECT 1 AS Id) AS source
                        ON target.Id = source.Id
                        WHEN MATCHED THEN
                            UPDATE SET 
                                MaxMigracionId = @MaxId,
                                VersionAplicacion = @Version,
                                FechaActualizacion = GETDATE(),
                                Servidor = @@SERVERNAME
                        WHEN NOT MATCHED THEN
                            INSERT (Id, MaxMigracionId, VersionAplicacion)
                            VALUES (1, @MaxId, @Version);
                    END",
                    new { MaxId = maxMigracionId, Version = versionApp });
            }
            catch (Exception ex)
            {
                // No lanzar excepción, solo loggear
                // El proceso debe continuar
                Utilidades.LogBradavel.Escribir("WARN", $"Migraciones: no se pudo actualizar __BradavelSchemaVersion (maxId={maxMigracionId}, versión={versionApp}): {ex.Message}");
            }
        }

        private static void ActualizarMaxMigracionSinVersion(SqlConnection connection, int maxMigracionId)
        {
            try
            {
                connection.Execute(@"
                    IF EXISTS (SELECT 1 FROM sys.tables WHERE name = '__BradavelSchemaVersion')
                    BEGIN
                        UPDATE __BradavelSchemaVersion
                        SET MaxMigracionId = @MaxId,
                            FechaActualizacion = GETDATE(),
                            Servidor = @@SERVERNAME
                        WHERE Id = 1 AND MaxMigracionId < @MaxId
                    END",
                    new { MaxId = maxMigracionId });
            }
            catch (Exception ex)
            {
                Utilidades.LogBradavel.Escribir("WARN", $"Migraciones: no se pudo subir MaxMigracionId a {maxMigracionId} tras la migración crítica fallida: {ex.Message}");
            }
        }
        
        private static HashSet<int> ObtenerMigracionesEjecutadas(SqlConnection connection)
        {
            var ids = connection.Query<int>(
                $"SELECT Id FROM {TABLA_MIGRACIONES}").ToList();
            return new HashSet<int>(ids);
        }
        
        private static List<MigracionEjecutada> ObtenerMigracionesEjecutadasDetalle(SqlConnection connection)
        {
            var resultados = connection.Query<MigracionEjecutada>(
                $@"
                SELECT Id, Nombre, FechaEjecucion, VersionAplicacion 
                FROM {TABLA_MIGRACIONES} 
                ORDER BY Id").ToList();
            return resultados;
        }
        
        private class MigracionEjecutada
        {
            public int Id { get; set; }
            public string Nombre { get; set; }
            public DateTime FechaEjecucion { get; set; }
            public string VersionAplicacion { get; set; }
        }

        private class SchemaVersionInfo
        {
            public int MaxMigracionId { get; set; }
            public string VersionAplicacion { get; set; }
            public DateTime FechaActualizacion { get; set; }
        }
        
        private static MigrationResult EjecutarMigracion(IMigration migration, SqlConnection connection)
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            
            try
            {
                // Ejecutar dentro de una transacción para atomicidad
                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        // Dividir por GO
                        var statements = DividirPorGO(migration.Script);
                        
                        foreach (var stmt in statements)
                        {
                            if (!string.IsNullOrWhiteSpace(stmt))
                            {
                                // Each batch gets the long migration timeout instead of the
                                // ADO.NET default of 30 seconds, so heavy data rewrites are not
                                // cut off mid-batch.
                                connection.Execute(stmt, transaction: transaction, commandTimeout: TIMEOUT_MIGRACION_SEGUNDOS);
                            }
                        }
                        
                        transaction.Commit();
                        stopwatch.Stop();
                        
                        return MigrationResult.Exitoso(migration, stopwatch.Elapsed);
                    }
                    catch (Exception innerEx)
                    {
                        // Rollback runs before rethrowing so the connection is left with no open
                        // transaction; the same connection is reused for the next migration, for
                        // the control-table inserts and for releasing the lock.
                        transaction.Rollback();
                        throw new Exception($"Error ejecutando script: {innerEx.Message}", innerEx);
                    }
                }
            }
            catch (Exception ex)
            {
                stopwatch.Stop();
                return MigrationResult.Fallida(migration, ex, stopwatch.Elapsed);
            }
        }

        
        private static void RegistrarMigracionEjecutada(IMigration migration, SqlConnection connection, string version)
        {
            // Runs outside the migration's transaction; the Id primary key rejects registering the
            // same migration twice.
            connection.Execute(
                $@"
                INSERT INTO {TABLA_MIGRACIONES} (Id, Nombre, Descripcion, VersionAplicacion, DuracionMs)
                VALUES (@Id, @Nombre, @Descripcion, @Version, @DuracionMs)",
                new { Id = migration.Id, Nombre = migration.Nombre, Descripcion = migration.Descripcion, Version = version, DuracionMs = 0 });
        }
        
        private static List<string> DividirPorGO(string script)
        {
            // A null, empty or blank script gives no batches, so the migration commits an empty
            // transaction and counts as successful.
            if (string.IsNullOrWhiteSpace(script)) return new List<string>();
            var partes = System.Text.RegularExpressions.Regex.Split(
                script, 
                @"^\s*GO\s*$", 
                System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            
            // Empty and whitespace-only parts are dropped, so leading, trailing or doubled GO
            // lines produce no empty commands; for example "A\nGO\n\nGO\nB" yields exactly two
            // batches, "A" and "B".
            return partes.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim()).ToList();
        }
        
        private static string ObtenerVersionAplicacion()
        {
            // Devuelve Major.Minor.Build.Revision desde el assembly principal
            try
            {
                // The entry assembly is null when called from unmanaged hosts or some test
                // runners, so the executing assembly is used instead.
                var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                var version = assembly.GetName().Version;
                return version?.ToString() ?? "1.0.0.0";
            }
            catch
            {
                return "1.0.0.0";
            }
        }
        
        #endregion
    }
}
