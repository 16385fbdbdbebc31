/*
 * Runs backup work against SQL Server with connections built from the configured connection
 * string. It writes full database backups to a path on the server's disk, checks them with RESTORE
 * VERIFYONLY, reads backup headers, and queries the server's identity, activity, sizes, default
 * backup folder and service account. Each public method opens and disposes its own connection,
 * except the static LeerActividad overload, which runs on a connection the caller already opened.
 * SQL Server failures pass through RespuestaDeError, and EsErrorGrave's severity threshold decides
 * when a session counts as lost. Some methods turn every failure into null, -1 or false, while
 * others let exceptions reach the caller.
 */
using System;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using FacturacionWindows.Models;
using FacturacionWindows.Infrastructure.Configuration;

namespace FacturacionWindows.Repositories
{
    /// <summary>
    /// Implementación de repositorio para SQL Server
    /// Maneja todas las operaciones de base de datos con búsqueda automática de servidor
    /// </summary>
    public class SqlServerDatabaseRepository : IDatabaseRepository, IVerificadorBackup, IDatosServidorBackup, IInspectorBackup, ILecturasCopiaPrevia
    {
        /// <summary>
        /// Read once in the constructor; every method builds its own SqlConnection from this value.
        /// </summary>
        private readonly string _connectionString;

        /// <summary>
        /// Returns a single row whose columns LeerActividad reads by position, so their order must
        /// stay fixed: the major version (PARSENAME part 4 of a ProductVersion such as
        /// "15.0.2000.5" is 15), the two permission checks, the number of requests from other
        /// sessions, and how many of those are BACKUP or RESTORE commands.
        /// </summary>
        internal const string ConsultaActividad = @"
            SELECT CAST(PARSENAME(CAST(SERVERPROPERTY('ProductVersion') AS nvarchar(128)), 4) AS int),
                   HAS_PERMS_BY_NAME(NULL, NULL, 'VIEW SERVER STATE'),
                   HAS_PERMS_BY_NAME(NULL, NULL, 'VIEW SERVER PERFORMANCE STATE'),
                   (SELECT COUNT(*) FROM sys.dm_exec_requests WHERE session_id <> @@SPID),
                   (SELECT COUNT(*) FROM sys.dm_exec_requests WHERE session_id <> @@SPID
                        AND (command LIKE 'BACKUP%' OR command LIKE 'RESTORE%'));";

        /// <summary>
        /// Constructor que inicializa el repositorio con configuración desde AppConfig
        /// </summary>
        public SqlServerDatabaseRepository()
        {
            // The string is kept in a readonly field, so a configuration change after construction
            // does not reach this instance.
            _connectionString = AppConfig.GetConnectionString();
        }
        
        /// <inheritdoc/>
        public BackupResult CreateBackup(string backupFilePath)
        {
            // Declared outside the try so the finally block can dispose them whichever path
            // returns.
            SqlConnection connection = null;
            SqlCommand command = null;
            
            try
            {
                // A blank path fails at once, before any connection is opened.
                if (string.IsNullOrWhiteSpace(backupFilePath))
                {
                    return BackupResult.CreateFailure("La ruta del archivo de backup no puede estar vacía.");
                }
                
                // Conectar al servidor SQL con string completo
                connection = new SqlConnection(_connectionString);
                
                // Comando T-SQL para crear Copia de Seguridad directamente en el servidor
                // BACKUP DATABASE guarda el archivo .bak en el disco del servidor SQL Server
                string dbName = AppConfig.GetDatabaseName();
                // A database name cannot be passed as a parameter inside BACKUP DATABASE, so it is
                // put into the bracketed identifier with ] doubled; for example "Fact]X" becomes
                // [Fact]]X]. A null name becomes an empty identifier.
                string dbIdentificador = (dbName ?? string.Empty).Replace("]", "]]");
                // The same name goes into the N'...' literal for NAME, so single quotes are
                // doubled; for example "O'Brien" becomes 'O''Brien'.
                string dbTexto = (dbName ?? string.Empty).Replace("'", "''");

                // FORMAT and INIT overwrite whatever the target file already holds, so it ends up
                // with a single backup set. STATS = 10 asks for a progress message at every 10
                // percent. Only the path is passed as a parameter.
                string sql = $@"
                    BACKUP DATABASE [{dbIdentificador}] 
                    TO DISK = @BackupPath 
                    WITH FORMAT, 
                         INIT, 
                         NAME = N'{dbTexto}-Full Database Backup', 
                         SKIP, 
                         NOREWIND, 
                         NOUNLOAD, 
                         STATS = 10";
                
                command = new SqlCommand(sql, connection);
                command.Parameters.AddWithValue("@BackupPath", backupFilePath);
                // Uses the configured backup timeout instead of the command default, because a
                // full backup can run for a long time.
                command.CommandTimeout = AppConfig.GetBackupTimeoutSeconds();
                
                // Abrir conexión
                connection.Open();
                
                // Ejecutar comando de backup (puede tardar)
                command.ExecuteNonQuery();
                
                // Backup exitoso
                return BackupResult.CreateSuccess(
                    $"Copia de Seguridad creada correctamente en: {backupFilePath}",
                    backupFilePath
                );
            }
            catch (SqlException sqlEx)
            {
                // Error específico de SQL Server
                string errorMessage = $"Error de SQL Server al crear la Copia de Seguridad: {sqlEx.Message}";
                // SQL Server errors and other errors differ only in the wording of the message; in
                // both cases the exception goes into the result.
                return BackupResult.CreateFailure(errorMessage, sqlEx);
            }
            catch (Exception ex)
            {
                // Error general
                string errorMessage = $"Error inesperado al crear la Copia de Seguridad: {ex.Message}";
                return BackupResult.CreateFailure(errorMessage, ex);
            }
            finally
            {
                // Limpiar recursos
                if (command != null)
                {
                    command.Dispose();
                }
                
                // Disposes the command first, then closes and disposes the connection when it is
                // open.
                if (connection != null && connection.State == System.Data.ConnectionState.Open)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }
        
        /// <summary>
        /// Verifica un respaldo recién hecho recorriéndolo completo: cada página se lee
        /// y su suma de comprobación se valida contra la que se grabó al escribirla
        /// </summary>
        public BackupResult VerificarBackup(string ruta)
        {
            // With no FILE option the check covers the first backup set in the file. After the
            // FORMAT, INIT writes in this class, that is the only set. CHECKSUM validates each
            // page's checksum.
            const string sql = "RESTORE VERIFYONLY FROM DISK = @ruta WITH CHECKSUM";

            try
            {
                using (SqlConnection connection = new SqlConnection(_connectionString))
                using (SqlCommand command = new SqlCommand(sql, connection))
                {
                    command.Parameters.AddWithValue("@ruta", ruta);
                    command.CommandTimeout = AppConfig.GetBackupTimeoutSeconds();

                    connection.Open();
                    command.ExecuteNonQuery();
                }

                return BackupResult.CreateSuccess("Respaldo comprobado.", ruta);
            }
            catch (Exception ex)
            {
                // Any exception becomes a failure result. ResultadoIncierto is true only for a
                // SqlException whose Class is 20 or higher, so a lower-severity error reads as a
                // bad copy and not as an unknown outcome.
                BackupResult resultado = BackupResult.CreateFailure(
                    $"No se pudo comprobar la copia creada: {ex.Message}", ex);

                // Severidad de clase 20 o mayor: hubo un fallo de verdad, no "la copia está mal"
                resultado.ResultadoIncierto = ex is SqlException sqlEx && EsErrorGrave(sqlEx.Class);
                return resultado;
            }
        }

        /// <summary>
        /// Clase de severidad con la que SQL Server da por comprometida la sesión; a partir
        /// de ahí la conexión ya no se gobierna sola, así que recuperarla no tiene sentido
        /// </summary>
        internal static bool EsErrorGrave(byte severidad)
        {
            // For example, class 16 (an ordinary error) gives false, and classes 20 and above give
            // true. RespuestaDeError, VerificarBackup, CrearBackupDeIntento and LeerActividad all
            // use this cut-off.
            return severidad >= 20;
        }

        /// <inheritdoc/>
        public IdentidadBase ObtenerIdentidad()
        {
            // Reads both server-name sources, the name of the connection's current database, and
            // that database's family_guid. There is no catch, so connection or query errors reach
            // the caller.
            const string sql = @"
                SELECT CAST(SERVERPROPERTY('ServerName') AS nvarchar(128)),
                       CAST(@@SERVERNAME AS nvarchar(128)),
                       DB_NAME(),
                       (SELECT family_guid FROM sys.database_recovery_status WHERE database_id = DB_ID());";

            using (SqlConnection connection = new SqlConnection(_connectionString))
            using (SqlCommand command = new SqlCommand(sql, connection))
            {
                command.CommandTimeout = 30;
                connection.Open();

                using (SqlDataReader reader = command.ExecuteReader())
                {
                    // Returns null when the query yields no row, instead of an object with every
                    // field null.
                    if (!reader.Read()) return null;

                    return new IdentidadBase
                    {
                        // Ambos son del servidor y pueden divergir si se reemplazó la máquina
                        Instancia = reader.IsDBNull(0) ? null : reader.GetString(0),
                        InstanciaAlterna = reader.IsDBNull(1) ? null : reader.GetString(1),
                        Base = reader.IsDBNull(2) ? null : reader.GetString(2),
                        Familia = reader.IsDBNull(3) ? (Guid?)null : reader.GetGuid(3)
                    };
                }
            }
        }

        /// <inheritdoc/>
        public LecturaEncabezado LeerEncabezado(string ruta)
        {
            // The list is created first so Conjuntos is never null, even when the read fails.
            LecturaEncabezado encabezado = new LecturaEncabezado { Conjuntos = new System.Collections.Generic.List<ConjuntoBackup>() };

            try
            {
                using (SqlConnection connection = new SqlConnection(_connectionString))
                using (SqlCommand command = new SqlCommand("RESTORE HEADERONLY FROM DISK = @ruta", connection))
                {
                    command.Parameters.AddWithValue("@ruta", ruta);
                    // A fixed 60-second timeout, because reading only the header does not scan the
                    // whole backup.
                    command.CommandTimeout = 60;

                    connection.Open();

                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read()) encabezado.Conjuntos.Add(LeerConjunto(reader));
                    }
                }

                // Success carries an empty Numeros array and not null, so callers can enumerate it
                // without a null check.
                encabezado.Respuesta = new RespuestaSqlBackup { Exito = true, Numeros = new int[0] };
            }
            catch (Exception ex)
            {
                // Any sets read before the failure are dropped, so an error result never carries a
                // partial list.
                encabezado.Conjuntos.Clear();
                encabezado.Respuesta = RespuestaDeError(ex, ruta);
            }

            return encabezado;
        }

        /// <summary>
        /// Maps one RESTORE HEADERONLY row by column name. A set is marked incomplete when its name
        /// is the "*** INCOMPLETE ***" marker, or when it has neither a database name nor a family
        /// GUID. A missing Position or BackupType becomes 0.
        /// </summary>
        private static ConjuntoBackup LeerConjunto(SqlDataReader lector)
        {
            string nombre = Texto(lector, "BackupName");
            string baseOrigen = Texto(lector, "DatabaseName");
            Guid? familia = Identificador(lector, "FamilyGUID");

            return new ConjuntoBackup
            {
                Posicion = Entero(lector, "Position") ?? 0,
                Tipo = Entero(lector, "BackupType") ?? 0,
                Nombre = nombre,
                Instancia = Texto(lector, "ServerName"),
                Base = baseOrigen,
                Familia = familia,
                Conjunto = Identificador(lector, "BackupSetGUID"),

                // SQL Server deja la marca cuando la sesión se cortó a la mitad
                Incompleto = string.Equals(nombre, "*** INCOMPLETE ***", StringComparison.OrdinalIgnoreCase)
                             || (string.IsNullOrEmpty(baseOrigen) && !familia.HasValue),

                Danado = (Entero(lector, "IsDamaged") ?? 0) != 0,

                Terminado = Fecha(lector, "BackupFinishDate")
            };
        }

        /// <summary>
        /// Linear, case-insensitive search over the row's column names. A column the server does
        /// not return gives null, just as a DBNull value does, so the helpers below never throw for
        /// an absent column.
        /// </summary>
        private static object Valor(SqlDataReader lector, string columna)
        {
            for (int i = 0; i < lector.FieldCount; i++)
                if (string.Equals(lector.GetName(i), columna, StringComparison.OrdinalIgnoreCase))
                    return lector.IsDBNull(i) ? null : lector.GetValue(i);

            return null;
        }

        private static string Texto(SqlDataReader lector, string columna)
        {
            object valor = Valor(lector, columna);
            return valor == null ? null : valor.ToString();
        }

        private static int? Entero(SqlDataReader lector, string columna)
        {
            object valor = Valor(lector, columna);
            // Convert.ToInt32 accepts any numeric column type and also bool; for example, a bit
            // IsDamaged column that reads true becomes 1, so Danado is true.
            return valor == null ? (int?)null : Convert.ToInt32(valor);
        }

        private static Guid? Identificador(SqlDataReader lector, string columna)
        {
            object valor = Valor(lector, columna);
            if (valor == null) return null;
            // The GUID may arrive as a Guid or as text. Text that does not parse gives null and
            // does not throw.
            if (valor is Guid) return (Guid)valor;

            Guid resultado;
            return Guid.TryParse(valor.ToString(), out resultado) ? resultado : (Guid?)null;
        }

        private static DateTime? Fecha(SqlDataReader lector, string columna)
        {
            object valor = Valor(lector, columna);
            // Any value that is not a DateTime, including null, becomes null.
            return valor is DateTime ? (DateTime?)valor : null;
        }

        /// <inheritdoc/>
        public  RespuestaSqlBackup ComprobarConjunto(string ruta, int posicion)
        {
            // Checks the set at the given header position with CHECKSUM. Errors are turned into
            // the same RespuestaSqlBackup form used for header reads.
            try
            {
                using (SqlConnection connection = new SqlConnection(_connectionString))
                using (SqlCommand command = new SqlCommand("RESTORE VERIFYONLY FROM DISK = @ruta WITH FILE = @posicion, CHECKSUM", connection))
                {
                    command.Parameters.AddWithValue("@ruta", ruta);
                    command.Parameters.AddWithValue("@posicion", posicion);
                    command.CommandTimeout = AppConfig.GetBackupTimeoutSeconds();

                    connection.Open();
                    command.ExecuteNonQuery();
                }

                return new RespuestaSqlBackup { Exito = true, Numeros = new int[0] };
            }
            catch (Exception ex)
            {
                return RespuestaDeError(ex, ruta);
            }
        }

        /// <summary>
        /// Convierte lo que devolvió SQL Server en algo que el motor pueda razonar y escribir.
        /// Guarda el número de error de sistema del sistema operativo (p. ej. 1392) cuando viene
        /// junto a un error de SQL Server (p. ej. 3201); es lo que distingue "archivo dañado"
        /// de "sin acceso al archivo".
        /// </summary>
        internal static RespuestaSqlBackup RespuestaDeError(Exception ex, string ruta)
        {
            // Starts as a failure with an empty Numeros array and the exception message, then gets
            // filled in according to the exception type.
            RespuestaSqlBackup respuesta = new RespuestaSqlBackup
            {
                Exito = false,
                Numeros = new int[0],
                Mensaje = ex.Message
            };

            // A non-SQL exception carries no error list, so it is treated as a lost connection
            // with no error numbers.
            SqlException sqlEx = ex as SqlException;
            if (sqlEx == null)
            {
                // No llegó ninguna respuesta de SQL Server: tampoco hay certeza de que siga conectado
                respuesta.ConexionPerdida = true;
                return respuesta;
            }

            System.Collections.Generic.List<int> numeros = new System.Collections.Generic.List<int>();

            foreach (SqlError entrada in sqlEx.Errors)
            {
                // SqlClient reports a client-side timeout as error number -2. It is checked before
                // the severity filter so the timeout is flagged whatever its class.
                if (entrada.Number == -2) respuesta.TiempoAgotado = true;
                // Severity 10 or lower marks informational messages, such as backup progress, so
                // they add no numbers and do not raise ClaseMaxima.
                if (entrada.Class <= 10) continue;

                numeros.Add(entrada.Number);
                if (entrada.Class > respuesta.ClaseMaxima) respuesta.ClaseMaxima = entrada.Class;

                // Only the first 3201 error supplies the operating-system error; later ones do not
                // overwrite it.
                if (entrada.Number == 3201 && !respuesta.ErrorSistema.HasValue)
                    respuesta.ErrorSistema = ErrorDeSistema(entrada.Message, ruta);
            }

            respuesta.Numeros = numeros.ToArray();
            // Example: errors 3201 and 3013, both class 16, give Numeros [3201, 3013], ClaseMaxima
            // 16 and ConexionPerdida false; any error of class 20 or higher would set it to true.
            respuesta.ConexionPerdida = EsErrorGrave(respuesta.ClaseMaxima);

            return respuesta;
        }

        /// <summary>
        /// Extrae el error de Windows del mensaje: el número que va justo antes del "(".
        /// Se descarta la ruta del mensaje porque también puede contener números
        /// </summary>
        internal static int? ErrorDeSistema(string mensaje, string ruta)
        {
            // An empty or null message gives null.
            if (string.IsNullOrEmpty(mensaje)) return null;

            // The path is removed first because it can contain digits before a "(", as in
            // D:\Copias\2(1).bak. Regex.Escape is needed because backslashes and parentheses in a
            // path are regex metacharacters.
            string sinRuta = string.IsNullOrEmpty(ruta)
                ? mensaje
                : Regex.Replace(mensaje, Regex.Escape(ruta), "", RegexOptions.IgnoreCase);

            // Takes the first run of digits that is followed, possibly after spaces, by "(".
            // Example: once the path is removed from "...'D:\Copias\2(1).bak'. Operating system
            // error 5(...)", the match is "5(", which gives 5. No match gives null.
            Match coincidencia = Regex.Match(sinRuta, @"(\d+)\s*\(");
            int numero;
            return coincidencia.Success && int.TryParse(coincidencia.Groups[1].Value, out numero) ? numero : (int?)null;
        }

        /// <inheritdoc/>
        public BackupResult CrearBackupDeIntento(string ruta, string identificadorIntento)
        {
            // Becomes true only once Open succeeds, so a failure to connect is never reported as
            // an uncertain backup.
            bool hayConexion = false;

            try
            {
                // A blank path or a blank attempt identifier fails before any connection is
                // opened.
                if (string.IsNullOrWhiteSpace(ruta) || string.IsNullOrWhiteSpace(identificadorIntento))
                    return BackupResult.CreateFailure("La ruta y el identificador del intento de copia no pueden estar vacíos.");

                string dbName = AppConfig.GetDatabaseName();
                // Only the database name is spliced into the SQL text; the backup name goes in as
                // the @Nombre parameter.
                string dbIdentificador = (dbName ?? string.Empty).Replace("]", "]]");

                // NAME is set to the attempt identifier, so the BackupName that LeerConjunto reads
                // from the header can tie a file to the attempt. CHECKSUM writes the page
                // checksums that VerificarBackup and ComprobarConjunto check later. COPY_ONLY
                // leaves the database's regular backup sequence unchanged.
                string sql = $@"
                    BACKUP DATABASE [{dbIdentificador}]
                    TO DISK = @BackupPath
                    WITH CHECKSUM, COPY_ONLY, FORMAT,
                         INIT,
                         NAME = @Nombre,
                         SKIP,
                         NOREWIND,
                         NOUNLOAD,
                         STATS = 10";

                using (SqlConnection connection = new SqlConnection(_connectionString))
                using (SqlCommand command = new SqlCommand(sql, connection))
                {
                    command.Parameters.AddWithValue("@BackupPath", ruta);
                    command.Parameters.AddWithValue("@Nombre", identificadorIntento);
                    command.CommandTimeout = AppConfig.GetBackupTimeoutSeconds();

                    connection.Open();
                    // Set between Open and execution, so only a failure while the backup runs can
                    // make the result uncertain.
                    hayConexion = true;
                    command.ExecuteNonQuery();
                }

                return BackupResult.CreateSuccess($"Copia de Seguridad creada correctamente en: {ruta}", ruta);
            }
            catch (Exception ex)
            {
                SqlException sqlEx = ex as SqlException;
                string detalle = sqlEx != null
                    ? $"Error de SQL Server al crear la Copia de Seguridad: {ex.Message}"
                    : $"Error inesperado al crear la Copia de Seguridad: {ex.Message}";

                // The message wording depends on whether SQL Server produced the error.
                // RespuestaDeError then supplies the severity and timeout details.
                BackupResult resultado = BackupResult.CreateFailure(detalle, ex);

                // Solo si llegó a abrirse la conexión puede quedar incierto el resultado de la copia
                RespuestaSqlBackup respuesta = RespuestaDeError(ex, ruta);
                // ErrorGrave requires an actual SqlException with some error of class 20 or
                // higher.
                resultado.ErrorGrave = sqlEx != null && EsErrorGrave(respuesta.ClaseMaxima);
                // Example: a -2 timeout during ExecuteNonQuery makes the outcome uncertain,
                // because the server may still finish the copy. A non-SQL exception after Open
                // also counts as a lost connection. A login failure leaves hayConexion false, so
                // the result is not uncertain.
                resultado.ResultadoIncierto = hayConexion && (respuesta.TiempoAgotado || respuesta.ConexionPerdida);

                return resultado;
            }
        }

        /// <inheritdoc/>
        public LecturaActividad LeerActividad()
        {
            // Opens a short-lived connection just for the activity query and delegates to the
            // static overload.
            try
            {
                using (SqlConnection connection = new SqlConnection(_connectionString))
                {
                    connection.Open();
                    return LeerActividad(connection);
                }
            }
            catch (Exception ex)
            {
                // On failure, Grave is true for a non-SQL exception or for any error of class 20
                // or higher.
                RespuestaSqlBackup respuesta = RespuestaDeError(ex, null);
                return new LecturaActividad
                {
                    Leida = false,
                    Detalle = ex.Message,
                    Grave = respuesta.ConexionPerdida || EsErrorGrave(respuesta.ClaseMaxima)
                };
            }
        }

        /// <summary>
        /// Misma consulta sobre una conexión ya abierta, para revisar la actividad y escribir la
        /// copia por la misma sesión cuando hay que decidir entre las dos operaciones a la vez
        /// </summary>
        internal static LecturaActividad LeerActividad(SqlConnection conexionAbierta)
        {
            // Uses the caller's open connection and neither closes nor disposes it; the caller
            // keeps ownership.
            using (SqlCommand command = new SqlCommand(ConsultaActividad, conexionAbierta))
            {
                command.CommandTimeout = 30;

                using (SqlDataReader reader = command.ExecuteReader())
                {
                    // An empty result is reported as not read, with a message, instead of zero
                    // activity.
                    if (!reader.Read())
                        return new LecturaActividad { Leida = false, Detalle = "El servidor no devolvió la actividad." };

                    // A NULL version or NULL counts become 0, while a NULL permission check stays
                    // null, so "unknown" stays distinct from "denied" (0).
                    return new LecturaActividad
                    {
                        Leida = true,
                        VersionMayor = reader.IsDBNull(0) ? 0 : Convert.ToInt32(reader.GetValue(0)),
                        VerEstado = reader.IsDBNull(1) ? (int?)null : Convert.ToInt32(reader.GetValue(1)),
                        VerRendimiento = reader.IsDBNull(2) ? (int?)null : Convert.ToInt32(reader.GetValue(2)),
                        SolicitudesDeOtrasSesiones = reader.IsDBNull(3) ? 0 : Convert.ToInt32(reader.GetValue(3)),
                        CopiasDeOtrasSesiones = reader.IsDBNull(4) ? 0 : Convert.ToInt32(reader.GetValue(4))
                    };
                }
            }
        }
        
        /// <inheritdoc/>
        public double ObtenerEspacioUsadoDatosMB()
        {
            // FILEPROPERTY 'SpaceUsed' counts used 8 KB pages in the data files only (type 0). The
            // sum is cast to bigint to avoid int overflow. For example, 12800 pages × 8 / 1024 =
            // 100 MB. A NULL sum gives -1, and exceptions reach the caller.
            const string sql = @"
                SELECT CAST(SUM(CAST(FILEPROPERTY(name, 'SpaceUsed') AS bigint)) * 8.0 / 1024 AS float)
                FROM sys.database_files
                WHERE type = 0;";

            using (SqlConnection connection = new SqlConnection(_connectionString))
            using (SqlCommand command = new SqlCommand(sql, connection))
            {
                command.CommandTimeout = 30;
                connection.Open();

                object resultado = command.ExecuteScalar();
                return resultado == null || resultado == DBNull.Value ? -1 : Convert.ToDouble(resultado);
            }
        }

        /// <inheritdoc/>
        public string ObtenerNombreEquipoServidor()
        {
            // Returns the physical NetBIOS name of the server's machine, or null. Exceptions reach
            // the caller.
            using (SqlConnection connection = new SqlConnection(_connectionString))
            using (SqlCommand command = new SqlCommand("SELECT CAST(SERVERPROPERTY('ComputerNamePhysicalNetBIOS') AS nvarchar(128));", connection))
            {
                command.CommandTimeout = 30;
                connection.Open();

                object resultado = command.ExecuteScalar();
                return resultado == null || resultado == DBNull.Value ? null : resultado.ToString();
            }
        }

        /// <inheritdoc/>
        public string LeerCarpetaDeCopias()
        {
            // The same registry read and fallback as GetServerBackupPath, except that errors reach
            // the caller instead of becoming null. If no BackupDirectory is set, the fallback uses
            // the default data path; for example, ...\MSSQL\DATA\ loses its last 5 characters and
            // becomes ...\MSSQL\Backup\.
            using (SqlConnection connection = new SqlConnection(_connectionString))
            using (SqlCommand command = new SqlCommand(@"
                DECLARE @BackupPath NVARCHAR(4000);

                EXEC master.dbo.xp_instance_regread
                    N'HKEY_LOCAL_MACHINE',
                    N'Software\Microsoft\MSSQLServer\MSSQLServer',
                    N'BackupDirectory',
                    @BackupPath OUTPUT;

                IF @BackupPath IS NULL
                BEGIN
                    SELECT @BackupPath = CAST(SERVERPROPERTY('InstanceDefaultDataPath') AS NVARCHAR(4000));
                    IF @BackupPath LIKE '%\DATA\' OR @BackupPath LIKE '%\Data\'
                        SET @BackupPath = LEFT(@BackupPath, LEN(@BackupPath) - 5) + 'Backup\';
                    ELSE IF @BackupPath LIKE '%\DATA' OR @BackupPath LIKE '%\Data'
                        SET @BackupPath = LEFT(@BackupPath, LEN(@BackupPath) - 4) + 'Backup\';
                    ELSE
                        SET @BackupPath = @BackupPath + 'Backup\';
                END

                SELECT @BackupPath AS BackupPath;", connection))
            {
                command.CommandTimeout = 30;
                connection.Open();

                object resultado = command.ExecuteScalar();
                if (resultado == null || resultado == DBNull.Value) return null;

                string carpeta = resultado.ToString().Trim();
                // A trailing backslash is added so callers can append a file name directly. An
                // empty string is returned unchanged.
                if (!string.IsNullOrEmpty(carpeta) && !carpeta.EndsWith("\\"))
                    carpeta += "\\";

                return carpeta;
            }
        }

        /// <inheritdoc/>
        public double LeerTamanoAsignadoMB()
        {
            // sys.master_files lists every file of the database, data and log, with size in 8 KB
            // pages, so this is allocated space and not used space. No timeout is set, so the
            // command default applies.
            using (SqlConnection connection = new SqlConnection(_connectionString))
            using (SqlCommand command = new SqlCommand(@"
                SELECT SUM(size) * 8.0 / 1024 AS SizeMB
                FROM sys.master_files
                WHERE database_id = DB_ID()", connection))
            {
                connection.Open();
                object resultado = command.ExecuteScalar();
                return resultado == null || resultado == DBNull.Value ? -1 : Convert.ToDouble(resultado);
            }
        }

        /// <inheritdoc/>
        public string LeerCuentaServicioSql()
        {
            // The pattern 'SQL Server (%' matches the engine service but not "SQL Server Agent
            // (...)". A blank account name is returned as null, and exceptions reach the caller.
            using (SqlConnection connection = new SqlConnection(_connectionString))
            using (SqlCommand command = new SqlCommand(@"
                SELECT TOP 1 service_account
                FROM sys.dm_server_services
                WHERE servicename LIKE 'SQL Server (%';", connection))
            {
                command.CommandTimeout = 30;
                connection.Open();

                object resultado = command.ExecuteScalar();
                if (resultado == null || resultado == DBNull.Value) return null;

                string cuenta = resultado.ToString().Trim();
                return string.IsNullOrEmpty(cuenta) ? null : cuenta;
            }
        }
        
        /// <inheritdoc/>
        public bool TestConnection()
        {
            // Any exception while opening, of whatever type, gives false. No query is run.
            SqlConnection connection = null;
            
            try
            {
                connection = new SqlConnection(_connectionString);
                connection.Open();
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (connection != null && connection.State == System.Data.ConnectionState.Open)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }
        
        /// <inheritdoc/>
        public double GetDatabaseSizeMB()
        {
            // Returns -1 both for a NULL sum and for any exception, so callers cannot tell the two
            // apart. For example, files of 1024 and 128 pages give 1152 × 8 / 1024 = 9 MB.
            SqlConnection connection = null;
            SqlCommand command = null;
            
            try
            {
                connection = new SqlConnection(_connectionString);
                
                // Consulta para obtener tamaño real en MB (páginas * 8 KB / 1024)
                string sql = @"
                    SELECT 
                        SUM(size) * 8.0 / 1024 AS SizeMB
                    FROM sys.master_files
                    WHERE database_id = DB_ID()";
                
                command = new SqlCommand(sql, connection);
                connection.Open();
                
                object result = command.ExecuteScalar();
                
                if (result != null && result != DBNull.Value)
                {
                    return Convert.ToDouble(result);
                }
                
                return -1;
            }
            catch
            {
                return -1;
            }
            finally
            {
                if (command != null) command.Dispose();
                if (connection != null && connection.State == System.Data.ConnectionState.Open)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }
        
        /// <inheritdoc/>
        public string GetServerBackupPath()
        {
            // Any exception gives null, as does a NULL result. The path otherwise always ends with
            // a backslash.
            SqlConnection connection = null;
            SqlCommand command = null;
            
            try
            {
                connection = new SqlConnection(_connectionString);
                
                // Método 1: Obtener directorio de Copias de Seguridad desde el registro
                // Usa xp_instance_regread (extended stored procedure)
                string sql = @"
                    DECLARE @BackupPath NVARCHAR(4000);
                    
                    -- Intentar obtener la ruta de backups del registro
                    EXEC master.dbo.xp_instance_regread 
                        N'HKEY_LOCAL_MACHINE', 
                        N'Software\Microsoft\MSSQLServer\MSSQLServer',
                        N'BackupDirectory', 
                        @BackupPath OUTPUT;
                    
                    -- Si no existe en el registro, usar el directorio de datos + \Backup
                    IF @BackupPath IS NULL
                    BEGIN
                        SELECT @BackupPath = CAST(SERVERPROPERTY('InstanceDefaultDataPath') AS NVARCHAR(4000));
                        -- Quitar el \DATA\ final si existe y agregar \Backup
                        IF @BackupPath LIKE '%\DATA\' OR @BackupPath LIKE '%\Data\'
                            SET @BackupPath = LEFT(@BackupPath, LEN(@BackupPath) - 5) + 'Backup\';
                        ELSE IF @BackupPath LIKE '%\DATA' OR @BackupPath LIKE '%\Data'
                            SET @BackupPath = LEFT(@BackupPath, LEN(@BackupPath) - 4) + 'Backup\';
                        ELSE
                            SET @BackupPath = @BackupPath + 'Backup\';
                    END
                    
                    SELECT @BackupPath AS BackupPath;";
                
                command = new SqlCommand(sql, connection);
                command.CommandTimeout = 30;
                
                connection.Open();
                
                object result = command.ExecuteScalar();
                
                if (result != null && result != DBNull.Value)
                {
                    string backupPath = result.ToString().Trim();
                    // Asegurar que termina con backslash
                    if (!string.IsNullOrEmpty(backupPath) && !backupPath.EndsWith("\\"))
                    {
                        backupPath += "\\";
                    }
                    return backupPath;
                }
                
                return null;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (command != null) command.Dispose();
                if (connection != null && connection.State == System.Data.ConnectionState.Open)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }
        
        /// <inheritdoc/>
        public string ObtenerCuentaServicioSql()
        {
            // Any exception gives null, including a denied VIEW SERVER STATE permission, as do a
            // NULL or blank account.
            SqlConnection connection = null;
            SqlCommand command = null;
            
            try
            {
                connection = new SqlConnection(_connectionString);
                
                // Obtener la cuenta del servicio SQL Server desde sys.dm_server_services
                // Requiere VIEW SERVER STATE permission
                string sql = @"
                    SELECT TOP 1 service_account
                    FROM sys.dm_server_services
                    WHERE servicename LIKE 'SQL Server (%';";
                
                command = new SqlCommand(sql, connection);
                command.CommandTimeout = 30;
                
                connection.Open();
                
                object result = command.ExecuteScalar();
                
                if (result != null && result != DBNull.Value)
                {
                    string cuenta = result.ToString().Trim();
                    return string.IsNullOrEmpty(cuenta) ? null : cuenta;
                }
                
                return null;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (command != null) command.Dispose();
                if (connection != null && connection.State == System.Data.ConnectionState.Open)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }
    }
}
