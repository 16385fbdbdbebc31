/*
 * Keeps a per-process diagnostic trail for invoice operations: the static Diagnostico facade turns
 * the current tracking context into RegistroFiscal records and hands them to a single
 * MotorLogFiscal created on first use. Iniciar pushes a new context into an AsyncLocal slot, and
 * disposing the returned AmbitoFiscal puts the previous one back. AsociarFactura,
 * IdentificarConexion and PreparacionSql add detail to the context that is current at the time.
 * Error and Http attach ErrorFiscal lists built by Extraer, which walks the chain of inner
 * exceptions. After Cerrar, Motor returns null, so every later entry point does nothing, and every
 * public entry point swallows its own exceptions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using FacturacionWindows.Config;
using Newtonsoft.Json;

namespace FacturacionWindows.Utilidades
{
    /// <summary>
    /// Bitácora que responde qué pasó con una factura, no solamente que ocurrió un error.
    ///
    /// Los eventos se agrupan por operación y ámbito y se escriben en un archivo local; ningún
    /// fallo de la bitácora interrumpe la operación que la llama.
    /// </summary>
    public static class Diagnostico
    {
        /// <summary>
        /// Lock object for creating the engine lazily and for closing it; cerrado is only set to
        /// true while this lock is held.
        /// </summary>
        private static readonly object inicio = new Object();
        /// <summary>
        /// Created at most once inside the lock and read with Volatile.Read on the fast path;
        /// nothing ever sets it back to null.
        /// </summary>
        private static MotorLogFiscal motor;
        /// <summary>
        /// Once true it is never reset, so the process cannot reopen logging after Cerrar.
        /// </summary>
        private static bool cerrado;
        /// <summary>
        /// A 0/1 flag switched with Interlocked.Exchange, so only the first IniciarSesion call logs
        /// the start and attaches the process handlers.
        /// </summary>
        private static int sesionIniciada;
        /// <summary>
        /// The value flows into async continuations, so each logical flow sees its own chain of
        /// scopes; a value assigned inside a child flow does not change what the parent flow sees.
        /// </summary>
        private static readonly AsyncLocal<ContextoSeguimiento> ambiente =
            new AsyncLocal<ContextoSeguimiento>();

        /// <summary>
        /// Mutable on purpose, so AsociarFactura and IdentificarConexion change the current scope
        /// in place; child scopes copy the values at the moment Iniciar runs and do not see later
        /// changes to their parent.
        /// </summary>
        private sealed class ContextoSeguimiento
        {
            internal string Operacion;
            internal string Ambito;
            internal string Padre;
            internal string Documento;
            internal string Destino;
            internal Seccion Tipo;
            internal int Factura;
            internal int Empresa;
            /// <summary>
            /// Raw Stopwatch timestamp taken when the scope opens; Crear turns the time since then
            /// into milliseconds.
            /// </summary>
            internal long Inicio;
        }

        /// <summary>
        /// Double-checked creation: the lock-free path returns an engine that already exists, and
        /// cerrado is checked again under the lock because Cerrar may have run between the two
        /// checks.
        /// </summary>
        private static MotorLogFiscal Motor()
        {
            if (cerrado)
                return null;

            MotorLogFiscal actual = Volatile.Read(ref motor);
            if (actual != null)
                return actual;

            lock (inicio)
            {
                if (cerrado)
                    return null;
                // The engine gets only a factory for the file writer, aimed at
                // LocalApplicationData\Bradavel\Diagnostico.
                if (motor == null)
                    motor = new MotorLogFiscal(() => new ArchivoLogFiscal(
                        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                        "Bradavel", "Diagnostico")));

                // Every caller gets the same instance until the process ends.
                return motor;
            }
        }

        /// <summary>
        /// Registra el inicio de la sesión y deja dispuestas las rutas de cierre.
        /// Se llama al encender la aplicación.
        /// </summary>
        public static void IniciarSesion()
        {
            try
            {
                // Exchange returns the old value, so a second call sees 1 and returns without
                // attaching duplicate handlers or logging a second start.
                if (Interlocked.Exchange(ref sesionIniciada, 1) != 0)
                    return;

                Registrar(EventoFiscal.SesionIniciada);
                // On normal exit Cerrar runs with its default 500 ms wait.
                AppDomain.CurrentDomain.ProcessExit += delegate { Cerrar(); };
                AppDomain.CurrentDomain.UnhandledException += delegate(object s,
                    UnhandledExceptionEventArgs e)
                {
                    // ExceptionObject may not be an Exception; the cast then yields null, and
                    // Extraer returns an empty list.
                    Error(e.ExceptionObject as Exception, EventoFiscal.ExcepcionNoControlada);
                    // Closes only after the error has been published, so the failure is written
                    // before the engine stops.
                    Cerrar();
                };
                System.Threading.Tasks.TaskScheduler.UnobservedTaskException += delegate(object s,
                    System.Threading.Tasks.UnobservedTaskExceptionEventArgs e)
                {
                    // Unlike the unhandled-exception path this does not close, because the process
                    // keeps running.
                    Error(e.Exception, EventoFiscal.TareaNoObservada);
                };
            }
            catch
            {
            }
        }

        /// <summary>
        /// Abre un ámbito de seguimiento guardado en AsyncLocal; hereda del ámbito previo la
        /// operación, la factura, la empresa, el documento y el destino que no se indiquen.
        /// </summary>
        public static IDisposable Iniciar(Seccion tipo, int factura = 0, int empresa = 0,
            string documento = null)
        {
            try
            {
                // A null previo marks a root scope, which starts a new operation id; nested scopes
                // reuse it and record the parent's Ambito as Padre.
                ContextoSeguimiento previo = ambiente.Value;
                // Example: the root scope has Factura 15 and Empresa 2; Iniciar(tipo) with no
                // other arguments gives a child with Factura 15, Empresa 2, the same Operacion and
                // a fresh Ambito.
                ContextoSeguimiento actual = new ContextoSeguimiento
                {
                    Operacion = previo == null ? Guid.NewGuid().ToString("N") : previo.Operacion,
                    Ambito = Guid.NewGuid().ToString("N"),
                    Padre = previo == null ? null : previo.Ambito,
                    Tipo = tipo,
                    Factura = factura > 0 ? factura : previo == null ? 0 : previo.Factura,
                    Empresa = empresa > 0 ? empresa : previo == null ? 0 : previo.Empresa,
                    Documento = DocumentoSeguro(documento) ?? (previo == null ? null : previo.Documento),
                    Destino = previo == null ? null : previo.Destino,
                    Inicio = Stopwatch.GetTimestamp()
                };
                // Assigned before Registrar so the Inicio record already carries the new scope's
                // ids.
                ambiente.Value = actual;
                Registrar(EventoFiscal.Inicio);
                // The caller must dispose the result to bring back previo; until then every record
                // in this flow belongs to this scope.
                return new AmbitoFiscal(previo, actual);
            }
            catch
            {
                // If anything fails, the shared Vacio is returned; its Dispose does nothing.
                return AmbitoFiscal.Vacio;
            }
        }

        /// <summary>
        /// Changes only the current scope and ignores non-positive numbers and rejected documents;
        /// with no open scope it does nothing.
        /// </summary>
        public static void AsociarFactura(int factura, int empresa = 0, string documento = null)
        {
            try
            {
                ContextoSeguimiento actual = ambiente.Value;
                if (actual == null)
                    return;
                if (factura > 0)
                    actual.Factura = factura;
                if (empresa > 0)
                    actual.Empresa = empresa;

                string documentoSeguro = DocumentoSeguro(documento);
                if (documentoSeguro != null)
                    actual.Documento = documentoSeguro;
            }
            catch
            {
            }
        }

        public static void IdentificarConexion(string cadena)
        {
            try
            {
                ContextoSeguimiento actual = ambiente.Value;
                if (actual == null)
                    return;

                // A malformed connection string throws here, and the catch leaves Destino
                // unchanged.
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(cadena);
                // Server and database are trimmed and upper-cased before hashing, so differences
                // in case or spacing give the same Destino, a 64-character hex SHA-256 of
                // "SERVER|DATABASE".
                string identidad = builder.DataSource.Trim().ToUpperInvariant() + "|" +
                    builder.InitialCatalog.Trim().ToUpperInvariant();
                using (SHA256 sha = SHA256.Create())
                    actual.Destino = BitConverter.ToString(
                        sha.ComputeHash(Encoding.UTF8.GetBytes(identidad))).Replace("-", "");
            }
            catch
            {
            }
        }

        public static void PreparacionSql(SqlCommand comando, int empresa)
        {
            try
            {
                // Requires an "@Id" parameter whose value converts to an integer; if it is missing
                // or not numeric the exception is swallowed and no event is logged. An Id of 0
                // still associates the company.
                int id = Convert.ToInt32(comando.Parameters["@Id"].Value, CultureInfo.InvariantCulture);
                AsociarFactura(id, empresa);
                // Reuses the generic slots: codigo holds the command timeout and filas holds the
                // parameter count.
                Registrar(EventoFiscal.PreparacionSql, comando.CommandTimeout, comando.Parameters.Count);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Registra un muestreo de espera en SQL Server con cada medida por separado: espera,
        /// duración, CPU, lecturas lógicas, lecturas y escrituras.
        /// </summary>
        public static void EsperaSql(int sesion, int bloqueador, long esperaMs, long duracionMs,
            long cpuMs, long lecturasLogicas, long lecturas, long escrituras, string espera)
        {
            try
            {
                // The engine is fetched first so that, after Cerrar, no record is built at all.
                MotorLogFiscal actual = Motor();
                if (actual == null)
                    return;

                RegistroFiscal registro = Crear(EventoFiscal.MuestreoSql);
                registro.espera_sql = new EsperaFiscal
                {
                    sesion = sesion,
                    bloqueador = bloqueador,
                    espera_ms = esperaMs,
                    duracion_ms = duracionMs,
                    cpu_ms = cpuMs,
                    lecturas_logicas = lecturasLogicas,
                    lecturas = lecturas,
                    escrituras = escrituras,
                    tipo = DocumentoSeguro(espera)
                };
                actual.Publicar(registro, true);
            }
            catch
            {
            }
        }

        public static void Registrar(EventoFiscal evento, int? codigo = null, int? filas = null,
            long? bytes = null, bool? confirmado = null, Guid? conexion = null, long? caracteres = null)
        {
            try
            {
                MotorLogFiscal actual = Motor();
                if (actual == null)
                    return;

                RegistroFiscal registro = Crear(evento, codigo, filas, bytes, confirmado, conexion);
                // Set after Crear because Crear has no parameter for the character count.
                registro.caracteres = caracteres;
                actual.Publicar(registro, false);
            }
            catch
            {
            }
        }

        public static void Error(Exception error, EventoFiscal fase = EventoFiscal.Error,
            int? factura = null, bool? confirmado = null)
        {
            try
            {
                MotorLogFiscal actual = Motor();
                if (actual == null)
                    return;

                RegistroFiscal registro = Crear(fase, confirmado: confirmado);
                // An explicit positive factura replaces the one taken from the context, for this
                // record only.
                if (factura != null && factura.Value > 0)
                    registro.factura = factura;

                // A null error gives an empty list, not null.
                registro.errores = ErrorFiscal.Extraer(error);
                actual.Publicar(registro, true);
            }
            catch
            {
            }
        }

        /// <summary>
        /// The final event is published under the lock while the engine still accepts records, then
        /// cerrado blocks new ones, and the engine is closed outside the lock with the wait clamped
        /// to 0–1000 ms (5000 becomes 1000, -10 becomes 0).
        /// </summary>
        public static void Cerrar(int plazoMilisegundos = 500)
        {
            try
            {
                lock (inicio)
                {
                    if (cerrado)
                        return;

                    // If the engine was never created, no closing event is written and no engine
                    // is created just to close it.
                    if (motor != null)
            motor.Publicar(Crear(EventoFiscal.SesionTerminada), false);

                    cerrado = true;
                }

                // Safe to read after the lock because motor is never cleared.
                MotorLogFiscal actual = Volatile.Read(ref motor);
                if (actual != null)
                    actual.Cerrar(Math.Max(0, Math.Min(plazoMilisegundos, 1000)));
            }
            catch
            {
            }
        }

        internal static void Http(EventoFiscal evento, RegistroHttpFiscal transporte, Exception error)
        {
            try
            {
                MotorLogFiscal actual = Motor();
                if (actual == null)
                    return;

                // The HTTP status from transporte goes into codigo; with no transporte, codigo
                // stays null.
                RegistroFiscal registro = Crear(evento, transporte == null ? null : transporte.http);
                registro.transporte = transporte;
                if (error != null)
                    registro.errores = ErrorFiscal.Extraer(error);
                // Passes true when there is an error or when the event is FalloHttp, and false
                // otherwise.
                actual.Publicar(registro, error != null || evento == EventoFiscal.FalloHttp);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Copies the current context at call time, so a record keeps the ids and elapsed time of
        /// the scope open when it was created.
        /// </summary>
        private static RegistroFiscal Crear(EventoFiscal evento, int? codigo = null,
            int? filas = null, long? bytes = null, bool? confirmado = null, Guid? conexion = null)
        {
            ContextoSeguimiento actual = ambiente.Value;
            RegistroFiscal registro = new RegistroFiscal
            {
                utc = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture),
                local = DateTimeOffset.Now.ToString("o", CultureInfo.InvariantCulture),
                evento = Enum.IsDefined(typeof(EventoFiscal), evento) ? evento.ToString() : "Desconocido",
                operacion = actual == null ? null : actual.Operacion,
                ambito = actual == null ? null : actual.Ambito,
                padre = actual == null ? null : actual.Padre,
                tipo = actual == null ? null : actual.Tipo.ToString(),
                factura = actual == null || actual.Factura <= 0 ? null : (int?)actual.Factura,
                empresa = actual == null || actual.Empresa <= 0 ? null : (int?)actual.Empresa,
                documento = actual == null ? null : actual.Documento,
                destino = actual == null ? null : actual.Destino,
                ms = actual == null ? null : (long?)Math.Max(0L, (long)((Stopwatch.GetTimestamp() -
                    actual.Inicio) * 1000d / Stopwatch.Frequency)),
                hilo = Thread.CurrentThread.ManagedThreadId,
                codigo = codigo,
                filas = filas,
                bytes = bytes,
                confirmado = confirmado,
                conexion = conexion
            };
            return registro;
        }

        /// <summary>
        /// Accepts 1 to 40 ASCII letters, digits, '-' or '_' and returns null for anything else:
        /// "FE-1023" is kept, while "FE 1023" (space) or a 41-character string gives null, which
        /// callers treat as "keep the previous value".
        /// </summary>
        internal static string DocumentoSeguro(string valor)
        {
            if (string.IsNullOrEmpty(valor) || valor.Length > 40)
                return null;
            foreach (char letra in valor)
                if ((letra < 'A' || letra > 'Z') && (letra < 'a' || letra > 'z') &&
                    (letra < '0' || letra > '9') && letra != '-' && letra != '_')
                    return null;
            return valor;
        }

        private sealed class AmbitoFiscal : IDisposable
        {
            private readonly ContextoSeguimiento previo;
            private readonly ContextoSeguimiento propio;
            private int dispuesto;
            /// <summary>
            /// With a null propio, Dispose returns at once, so this shared instance can be disposed
            /// any number of times.
            /// </summary>
            internal static readonly IDisposable Vacio = new AmbitoFiscal(null, null);

            internal AmbitoFiscal(ContextoSeguimiento previo, ContextoSeguimiento propio)
            {
                this.previo = previo;
                this.propio = propio;
            }

            public void Dispose()
            {
                try
                {
                    // The exchange makes a second Dispose harmless; only the first call goes on.
                    if (propio == null || Interlocked.Exchange(ref dispuesto, 1) != 0)
                        return;
                    // Restores only when this scope is still current in this flow; if not, nothing
                    // is logged or restored, and because dispuesto is already set, later calls do
                    // not try again.
                    if (ambiente.Value == propio)
                    {
                        // Logged before restoring so FinAmbito carries this scope's ids and total
                        // elapsed ms.
                        Registrar(EventoFiscal.FinAmbito);
                        ambiente.Value = previo;
                    }
                }
                catch
                {
                }
            }
        }
    }

    /// <summary>
    /// One log entry; Crear fills the context and timing fields, and callers add the event-specific
    /// parts such as errores, espera_sql, transporte or caracteres.
    /// </summary>
    internal sealed class RegistroFiscal
    {
        public string utc;
        public string local;
        public string evento;
        public string operacion;
        public string ambito;
        public string padre;
        public string tipo;
        public string documento;
        public string destino;
        public int? factura;
        public int? empresa;
        public int? codigo;
        public int? filas;
        public int hilo;
        public long? ms;
        public long? bytes;
        public long? caracteres;
        public long secuencia;
        public long? perdidos_cola;
        public long? fallos_escritura;
        public bool? confirmado;
        public Guid? conexion;
        public List<ErrorFiscal> errores;
        public EsperaFiscal espera_sql;
        public RegistroHttpFiscal transporte;
    }

    /// <summary>
    /// Holds the figures exactly as EsperaSql receives them, with no unit conversion; only tipo is
    /// filtered.
    /// </summary>
    internal sealed class EsperaFiscal
    {
        public int sesion;
        public int bloqueador;
        public long espera_ms;
        public long duracion_ms;
        public long cpu_ms;
        public long lecturas_logicas;
        public long lecturas;
        public long escrituras;
        public string tipo;
    }

    internal sealed class ErrorFiscal
    {
        public string tipo;
        public string web;
        public int hresult;
        public int? http;
        public int? socket;
        public int? error_nativo;
        public int? json_linea;
        public int? json_posicion;
        public RegistroHttpFiscal transporte;
        public Guid? conexion;
        public List<ErrorSqlFiscal> sql;
        public string[] metodos;
        public bool truncado;

        /// <summary>
        /// Walks the exception graph breadth-first with a queue, skips instances already seen and
        /// stops at 8 entries. Example: an AggregateException with 10 inner exceptions is marked
        /// truncado and enqueues 8; the list ends with the aggregate plus 7 inner entries, and
        /// because one is still queued the last entry is also marked truncado.
        /// </summary>
        internal static List<ErrorFiscal> Extraer(Exception excepcion)
        {
            List<ErrorFiscal> lista = new List<ErrorFiscal>();
            Queue<Exception> cola = new Queue<Exception>();
            HashSet<Exception> vistas = new HashSet<Exception>();
            // A single counter for the whole walk, so all SqlExceptions together contribute at
            // most 32 SqlError entries.
            int errores = 0;
            if (excepcion != null)
                cola.Enqueue(excepcion);

            while (cola.Count > 0 && lista.Count < 8)
            {
                Exception actual = cola.Dequeue();
                if (!vistas.Add(actual))
                    continue;

                ErrorFiscal diagnostico = new ErrorFiscal
                {
                    tipo = NombreTecnico(actual.GetType().FullName),
                    hresult = actual.HResult
                };
                // The transport's HTTP status is copied to http; a WebException response read
                // later may overwrite it.
                diagnostico.transporte = DiagnosticoHttp.Leer(actual);
                if (diagnostico.transporte != null)
                    diagnostico.http = diagnostico.transporte.http;

                System.Net.Sockets.SocketException socket = actual as
                    System.Net.Sockets.SocketException;
                if (socket != null)
                {
                    diagnostico.socket = (int)socket.SocketErrorCode;
                    diagnostico.error_nativo = socket.NativeErrorCode;
                }

                Newtonsoft.Json.JsonReaderException json = actual as
                    Newtonsoft.Json.JsonReaderException;
                if (json != null)
                {
                    diagnostico.json_linea = json.LineNumber;
                    diagnostico.json_posicion = json.LinePosition;
                }

                SqlException sql = actual as SqlException;
                if (sql != null)
                {
                    diagnostico.conexion = sql.ClientConnectionId;
                    diagnostico.sql = new List<ErrorSqlFiscal>();
                    foreach (SqlError error in sql.Errors)
                    {
                        // The 33rd error stops the loop; because the counter is shared, any later
                        // SqlException in the chain is marked truncado with an empty sql list.
                        if (errores++ >= 32)
                        {
                            diagnostico.truncado = true;
                            break;
                        }
                        diagnostico.sql.Add(new ErrorSqlFiscal
                        {
                            numero = error.Number,
                            estado = error.State,
                            gravedad = error.Class,
                            linea = error.LineNumber,
                            procedimiento = NombreTecnico(error.Procedure)
                        });
                    }
                }

                System.Net.WebException web = actual as System.Net.WebException;
                if (web != null)
                {
                    diagnostico.web = web.Status.ToString();
                    System.Net.HttpWebResponse respuesta = web.Response as System.Net.HttpWebResponse;
                    if (respuesta != null)
                    {
                        // Guarded because reading StatusCode from a disposed response can throw
                        // ObjectDisposedException; the entry then keeps only the web status.
                        try { diagnostico.http = (int)respuesta.StatusCode; }
                        catch (ObjectDisposedException) { }
                    }
                }

                // Frames are taken without file information; at most the first 12 are kept, and
                // names rejected by NombreTecnico are dropped.
                System.Diagnostics.StackFrame[] marcos = new
                    System.Diagnostics.StackTrace(actual, false).GetFrames();
                if (marcos != null)
                    diagnostico.metodos = marcos.Take(12).Select(f =>
                    {
                        System.Reflection.MethodBase metodo = f.GetMethod();
                        return metodo == null ? null : NombreTecnico(
                            (metodo.DeclaringType == null ? "" : metodo.DeclaringType.FullName + ".") +
                            metodo.Name);
                    }).Where(n => n != null).ToArray();

                // For an aggregate, only InnerExceptions are queued; its InnerException is the
                // first of them, so queuing both would add the same exception twice.
                AggregateException compuesto = actual as AggregateException;
                if (compuesto != null)
                {
                    foreach (Exception interna in compuesto.InnerExceptions.Take(8))
                        cola.Enqueue(interna);
                    if (compuesto.InnerExceptions.Count > 8)
                        diagnostico.truncado = true;
                }
                else if (actual.InnerException != null)
                    cola.Enqueue(actual.InnerException);

                lista.Add(diagnostico);
            }

            // Exceptions still queued when the cap is reached are noted by marking the last entry
            // truncado.
            if (cola.Count > 0 && lista.Count > 0)
                lista[lista.Count - 1].truncado = true;
            return lista;
        }

        /// <summary>
        /// Accepts up to 220 characters of letters, digits and . _ + ` &lt; &gt;;
        /// "System.Data.SqlClient.SqlException" passes, while a closed generic name containing '['
        /// or ',' returns null.
        /// </summary>
        private static string NombreTecnico(string nombre)
        {
            if (string.IsNullOrEmpty(nombre) || nombre.Length > 220)
                return null;
            foreach (char letra in nombre)
                if (!char.IsLetterOrDigit(letra) && letra != '.' && letra != '_' &&
                    letra != '+' && letra != '`' && letra != '<' && letra != '>')
                    return null;
            return nombre;
        }
    }

    internal sealed class ErrorSqlFiscal
    {
        public int numero;
        public int estado;
        public int gravedad;
        public int linea;
        public string procedimiento;
    }
}
