/*
 * Collects diagnostic records from any thread and writes them in the background as single-line
 * JSON. MotorLogFiscal queues records from callers, and one worker thread drains them in batches
 * into an ISalidaLogFiscal that it creates when needed. ArchivoLogFiscal is such an output: it
 * buffers lines, then appends them under a shared lock file to files rotated by UTC day and size,
 * within an overall disk quota. SeguimientoHttpFiscal follows one HTTP request and publishes a
 * snapshot of it at each stage. DiagnosticoHttp attaches the last snapshot to the failing
 * exception so it can be read or summarized later.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace FacturacionWindows.Utilidades
{
    /// <summary>
    /// Only the worker thread touches salida, proximaApertura and the notified counters. Callers
    /// communicate with it only through the queues, the interlocked counters and the two wait
    /// handles.
    /// </summary>
    internal sealed class MotorLogFiscal
    {
        /// <summary>
        /// Normal events. Their count is capped at 10000 by cantidadEventos rather than by the
        /// queue itself.
        /// </summary>
        private readonly ConcurrentQueue<RegistroFiscal> eventos = new ConcurrentQueue<RegistroFiscal>();
        /// <summary>
        /// Error records, capped at 2000 by cantidadErrores. The worker drains this queue before
        /// eventos.
        /// </summary>
        private readonly ConcurrentQueue<RegistroFiscal> errores = new ConcurrentQueue<RegistroFiscal>();
        private readonly Func<ISalidaLogFiscal> crearSalida;
        /// <summary>
        /// Signalled by Publicar and Cerrar so the idle worker wakes before its one-second timeout.
        /// </summary>
        private readonly AutoResetEvent despertar = new AutoResetEvent(false);
        /// <summary>
        /// Starts set, because nothing is pending. Publicar resets it and the worker sets it again
        /// once pendientes reaches zero, which lets EsperarVaciado block instead of spinning.
        /// </summary>
        private readonly ManualResetEventSlim vacio = new ManualResetEventSlim(true);
        private readonly Thread trabajador;
        private readonly string version;
        private readonly string equipo;
        private readonly int proceso;
        /// <summary>
        /// Random for each engine instance, so lines from different runs of the same process id can
        /// be told apart.
        /// </summary>
        private readonly string sesion = Guid.NewGuid().ToString("N");
        private int cantidadEventos;
        private int cantidadErrores;
        /// <summary>
        /// Records accepted but not yet written or dropped. It is raised before the enqueue and
        /// lowered in the worker's finally, so it never undercounts work in flight.
        /// </summary>
        private int pendientes;
        private int cerrado;
        /// <summary>
        /// Number of Publicar calls in progress. The worker refuses to exit and EsperarVaciado
        /// refuses to report done while this is nonzero, because a call may be between its cerrado
        /// check and its enqueue.
        /// </summary>
        private int publicando;
        /// <summary>
        /// Set to 1 for the whole drain-and-flush pass, so a waiter cannot see pendientes at zero
        /// while the batch is still being flushed.
        /// </summary>
        private int vaciando;
        private long secuencia;
        private long descartadosCola;
        private long fallosEscritura;
        /// <summary>
        /// Loss totals already reported in a PerdidasDiagnostico record. NotificarPerdidas writes a
        /// new one only when the live totals differ.
        /// </summary>
        private long notificadosCola;
        private long notificadosEscritura;
        private ISalidaLogFiscal salida;
        /// <summary>
        /// Earliest UTC time at which a new output may be created after a failure. It is five
        /// seconds after each DescartarSalida.
        /// </summary>
        private DateTime proximaApertura;

        internal MotorLogFiscal(Func<ISalidaLogFiscal> crearSalida)
        {
            this.crearSalida = crearSalida;
            // The version stamped on every line comes from the assembly that contains Diagnostico.
            version = typeof(Diagnostico).Assembly.GetName().Version.ToString();
            equipo = Environment.MachineName;
            using (var proceso = Process.GetCurrentProcess()) this.proceso = proceso.Id;
            trabajador = new Thread(Trabajar) { IsBackground = true, Name = "Bradavel diagnostico fiscal" };
            // The worker starts with execution-context flow suppressed, so it does not capture the
            // creating caller's ambient context for its whole lifetime. If flow is already
            // suppressed, SuppressFlow would throw, so the thread is just started.
            if (ExecutionContext.IsFlowSuppressed()) trabajador.Start();
            else using (ExecutionContext.SuppressFlow()) trabajador.Start();
        }

        internal long DescartadosCola { get { return Interlocked.Read(ref descartadosCola); } }
        internal long FallosEscritura { get { return Interlocked.Read(ref fallosEscritura); } }
        internal int Pendientes { get { return Volatile.Read(ref pendientes); } }

        /// <summary>
        /// Queues a record for the worker without blocking the caller. Errors go to their own
        /// queue, read first; a full queue drops the record and counts it in DescartadosCola.
        /// </summary>
        internal void Publicar(RegistroFiscal registro, bool esError)
        {
            Interlocked.Increment(ref publicando);
            try
            {
                if (Volatile.Read(ref cerrado) != 0) return;
                // The reserve-then-check pattern keeps the count bounded without a lock. With 2000
                // errors queued, the 2001st increment exceeds the limit, is undone, and the record
                // is counted as discarded.
                if (Interlocked.Increment(ref esError ? ref cantidadErrores : ref cantidadEventos) > (esError ? 2000 : 10000))
                {
                    Interlocked.Decrement(ref esError ? ref cantidadErrores : ref cantidadEventos);
                    Interlocked.Increment(ref descartadosCola);
                    return;
                }
                // The sequence number is assigned at publish time, so it reflects the order of
                // acceptance even though errors are written ahead of events.
                registro.secuencia = Interlocked.Increment(ref secuencia);
                // vacio is reset before pendientes is raised, so a waiter never sees vacio set
                // while this record is pending.
                vacio.Reset();
                Interlocked.Increment(ref pendientes);
                (esError ? errores : eventos).Enqueue(registro);
                despertar.Set();
            }
            finally { Interlocked.Decrement(ref publicando); }
        }

        /// <summary>
        /// Each pass writes at most 64 records, then flushes. Batching keeps lock-file and disk
        /// work per flush bounded and lets new errors overtake the remaining events.
        /// </summary>
        private void Trabajar()
        {
            try
            {
                while (true)
                {
                    Interlocked.Exchange(ref vaciando, 1);
                    RegistroFiscal registro;
                    var escritos = 0;
                    while (escritos < 64)
                    {
                        // Each queue's cap counter is decremented as soon as a record leaves the
                        // queue, which frees room for new publishes before the write finishes.
                        if (errores.TryDequeue(out registro)) Interlocked.Decrement(ref cantidadErrores);
                        else if (eventos.TryDequeue(out registro)) Interlocked.Decrement(ref cantidadEventos);
                        else break;
                        // A failed write drops that record, counts it, and disposes the output so
                        // the next write reopens it after the backoff.
                        try { Escribir(registro); }
                        catch { Interlocked.Increment(ref fallosEscritura); DescartarSalida(); }
                        finally { Interlocked.Decrement(ref pendientes); }
                        escritos++;
                    }
                    try
                    {
                        if (salida != null)
                        {
                            // Loss reporting runs here as well as in Escribir, so a pass whose
                            // records were all dropped during the backoff still reports them once
                            // the output exists.
                            NotificarPerdidas();
                            salida.Vaciar();
                        }
                    }
                    catch { Interlocked.Increment(ref fallosEscritura); DescartarSalida(); }
                    Interlocked.Exchange(ref vaciando, 0);
                    // If records are still pending, the loop goes straight into another batch
                    // without waiting.
                    if (Volatile.Read(ref pendientes) == 0)
                    {
                        vacio.Set();
                        // The thread exits only when it is closed, nothing is queued and no
                        // Publicar is mid-flight. Otherwise it sleeps up to a second or until
                        // signalled.
                        if (Volatile.Read(ref cerrado) != 0 && Volatile.Read(ref publicando) == 0) break;
                        despertar.WaitOne(1000);
                    }
                }
            }
            catch { Interlocked.Increment(ref fallosEscritura); }
            finally { DescartarSalida(); vacio.Set(); }
        }

        private void Escribir(RegistroFiscal registro)
        {
            if (salida == null)
            {
                // During the five-second backoff a record is dropped and counted as a write
                // failure instead of retrying the output factory on every record.
                if (DateTime.UtcNow < proximaApertura) { Interlocked.Increment(ref fallosEscritura); return; }
                salida = crearSalida();
            }
            // The loss notice is written ahead of the record, so the file shows losses close to
            // where they happened.
            NotificarPerdidas();
            salida.Escribir(Serializar(registro));
        }

        private void NotificarPerdidas()
        {
            var cola = DescartadosCola;
            var escritura = FallosEscritura;
            if (cola == notificadosCola && escritura == notificadosEscritura) return;
            salida.Escribir(Serializar(new RegistroFiscal
            {
                utc = DateTime.UtcNow.ToString("o"),
                evento = EventoFiscal.PerdidasDiagnostico.ToString(),
                perdidos_cola = cola,
                fallos_escritura = escritura
            }));
            // The notified values advance only after a successful write. If writing the notice
            // throws, the same totals are reported again on the next attempt.
            notificadosCola = cola;
            notificadosEscritura = escritura;
        }

        private string Serializar(RegistroFiscal registro)
        {
            // Every line carries the same envelope: schema 1, the session id, the version, the
            // machine name and the process id around the record. Null fields are omitted and no
            // indentation is used, so each record stays on one line.
            return JsonConvert.SerializeObject(new
            {
                esquema = 1,
                sesion,
                version,
                equipo,
                proceso,
                registro
            }, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, Formatting = Formatting.None });
        }

        private void DescartarSalida()
        {
            // salida is cleared before Dispose, so an exception from Dispose, which is swallowed
            // anyway, cannot leave a half-closed output in use.
            var actual = salida;
            salida = null;
            if (actual != null) { try { actual.Dispose(); } catch { } }
            proximaApertura = DateTime.UtcNow.AddSeconds(5);
        }

        /// <summary>
        /// Polls in slices of at most 20 ms. With 50 ms it waits 20, 20 and then about 10, and
        /// gives up once more than 50 ms have elapsed.
        /// </summary>
        internal bool EsperarVaciado(int milisegundos)
        {
            var reloj = Stopwatch.StartNew();
            while (reloj.ElapsedMilliseconds <= milisegundos)
            {
                // All four conditions must hold together. Pendientes alone can read zero while a
                // Publicar is between its checks or while the worker is still flushing.
                if (Pendientes == 0 && vacio.IsSet && Volatile.Read(ref vaciando) == 0 && Volatile.Read(ref publicando) == 0) return true;
                vacio.Wait(Math.Min(20, Math.Max(0, milisegundos - (int)reloj.ElapsedMilliseconds)));
            }
            return false;
        }

        internal void Cerrar(int milisegundos)
        {
            Interlocked.Exchange(ref cerrado, 1);
            despertar.Set();
            // A join from the worker itself would deadlock, so in that case Cerrar only marks and
            // signals. Negative timeouts become zero.
            if (!ReferenceEquals(Thread.CurrentThread, trabajador)) trabajador.Join(Math.Max(0, milisegundos));
        }
    }

    /// <summary>
    /// Buffers lines with Escribir and commits them with Vaciar. A failed Vaciar discards the whole
    /// buffer, and the engine then disposes this output.
    /// </summary>
    internal sealed class ArchivoLogFiscal : ISalidaLogFiscal
    {
        /// <summary>
        /// 8 MiB per file and 512 MiB across all matching files by default, with files kept for 14
        /// days.
        /// </summary>
        private const long LimiteArchivo = 8388608L;
        private const long LimiteTotal = 536870912L;
        private readonly string carpeta;
        private readonly string prefijo;
        private readonly long limiteArchivo;
        private readonly long limiteTotal;
        private readonly int dias;
        private readonly List<string> lote = new List<string>();
        private FileStream archivo;
        private long bytesLote;
        private long bytes;
        private int secuencia;
        private DateTime fecha;

        internal ArchivoLogFiscal(string carpeta) : this(carpeta, LimiteArchivo, LimiteTotal, 14) { }
        internal ArchivoLogFiscal(string carpeta, long limiteArchivo, long limiteTotal, int dias)
        {
            this.carpeta = Path.GetFullPath(carpeta);
            this.limiteArchivo = limiteArchivo;
            this.limiteTotal = limiteTotal;
            this.dias = dias;
            // The process id and a fresh GUID in the prefix give each instance its own file names,
            // so several processes sharing the folder never append to the same file.
            using (var proceso = Process.GetCurrentProcess()) prefijo = "bradavel-diag-" + proceso.Id.ToString(CultureInfo.InvariantCulture) + "-" + Guid.NewGuid().ToString("N") + "-";
            Directory.CreateDirectory(this.carpeta);
            // The folder is rejected if it is a reparse point. Limpiar checks again before each
            // cleanup.
            if ((File.GetAttributes(this.carpeta) & FileAttributes.ReparsePoint) != 0) throw new IOException("Destino de diagnóstico no admitido.");
        }

        public void Escribir(string linea)
        {
            // The +1 counts the newline that Vaciar appends, so the reservation matches the bytes
            // actually written.
            var bytes = Encoding.UTF8.GetByteCount(linea) + 1;
            // A single line may not exceed 64 KiB or the file limit. Throwing here makes the
            // engine count the record as a write failure.
            if (bytes > 65536 || bytes > limiteArchivo) throw new IOException("Evento de diagnóstico excedido.");
            // The buffer between flushes is capped at 4 MiB, which also bounds the space Limpiar
            // must reserve.
            if (bytesLote + bytes > 4194304L) throw new IOException("Lote de diagnóstico excedido.");
            lote.Add(linea); bytesLote += bytes;
        }

        public void Vaciar()
        {
            if (lote.Count == 0) return;
            var bloqueo = false; FileStream candado = null;
            try
            {
                var rutaCandado = Path.Combine(carpeta, ".bradavel-diag.lock");
                if (File.Exists(rutaCandado) && (File.GetAttributes(rutaCandado) & FileAttributes.ReparsePoint) != 0) throw new IOException("Candado de diagnóstico no admitido.");
                // The lock file is shared by every process using the folder. Only byte 0 is
                // locked, so it serializes cleanup and writing across processes.
                candado = new FileStream(rutaCandado, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                var reloj = Stopwatch.StartNew();
                while (!bloqueo)
                {
                    // Lock is retried every 10 ms for up to 2 seconds, and then the IOException
                    // propagates.
                    try { candado.Lock(0, 1); bloqueo = true; }
                    catch (IOException) { if (reloj.ElapsedMilliseconds >= 2000) throw; Thread.Sleep(10); }
                }
                // An open file is closed first when the UTC day has changed or the whole buffer
                // would not fit in it.
                if (archivo != null && (fecha != DateTime.UtcNow.Date || bytes + bytesLote > limiteArchivo)) CerrarArchivo();
                // Room for the entire buffer is made before anything is written, so the quota
                // check uses the reserved size.
                Limpiar(bytesLote);
                foreach (var linea in lote)
                {
                    var contenido = Encoding.UTF8.GetBytes(linea + "\n");
                    // A new file is opened whenever the next line would pass the size limit. A
                    // buffer larger than the remaining room is therefore split across several
                    // files.
                    if (archivo == null || bytes + contenido.Length > limiteArchivo)
                    {
                        CerrarArchivo();
                        var nombre = prefijo + DateTime.UtcNow.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "-" + (++secuencia).ToString("D6", CultureInfo.InvariantCulture) + ".jsonl";
                        // CreateNew fails rather than overwriting an existing name.
                        archivo = new FileStream(Path.Combine(carpeta, nombre), FileMode.CreateNew, FileAccess.Write, FileShare.Read, 1);
                        bytes = 0;
                        fecha = DateTime.UtcNow.Date;
                    }
                    archivo.Write(contenido, 0, contenido.Length);
                    bytes += contenido.Length;
                }
                archivo.Flush();
            }
            finally
            {
                // The buffer is cleared even when the flush fails, so those lines are lost rather
                // than written twice.
                lote.Clear(); bytesLote = 0;
                if (candado != null) { 
                    try { if (bloqueo) candado.Unlock(0, 1); }
                    finally { candado.Dispose(); }
                }
            }
        }

        private static bool EsNombrePropio(string nombre)
        {
            if (!nombre.StartsWith("bradavel-diag-", StringComparison.Ordinal) || !nombre.EndsWith(".jsonl", StringComparison.Ordinal)) return false;
            // Skips "bradavel-" (11 characters) and the ".jsonl" suffix, leaving
            // "diag-pid-guid-date-seq"; that is split into 4 parts, so "diag" occupies the first
            // slot and the date check falls on the guid.
            var partes = nombre.Substring(11, nombre.Length - 17).Split('-');
            int proceso;
            DateTime fecha;
            Guid sesion;
            int numero;
            return partes.Length == 4 && int.TryParse(partes[0], out proceso) && proceso > 0 && Guid.TryParseExact(partes[1], "N", out sesion) && DateTime.TryParseExact(partes[2], "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out fecha) && int.TryParse(partes[3], out numero) && numero > 0;
        }

        /// <summary>
        /// Deletes the oldest files first until every kept file is within the age window and the
        /// total plus reservar fits the quota. If the quota still cannot be met, it throws.
        /// </summary>
        private void Limpiar(long reservar)
        {
            if ((File.GetAttributes(carpeta) & FileAttributes.ReparsePoint) != 0) throw new IOException("Destino de diagnóstico no admitido.");
            var archivos = new DirectoryInfo(carpeta).EnumerateFiles("bradavel-diag-*.jsonl")
                .Where(f => EsNombrePropio(f.Name) && (f.Attributes & FileAttributes.ReparsePoint) == 0)
                .OrderBy(f => f.LastWriteTimeUtc)
                .ToList();
            var disco = archivos.Sum(f => f.Length);
            var limite = DateTime.UtcNow.AddDays(-dias);
            foreach (var archivo in archivos)
            {
                // A file is kept only while it is recent and space is sufficient. Once the total
                // fits, older-than-window files are still removed. For example, with 510 MiB used,
                // a 4 MiB reservation and a 512 MiB quota, the oldest files are removed until 508
                // MiB or less remains.
                if (archivo.LastWriteTimeUtc >= limite && disco + reservar <= limiteTotal) continue;
                // Files that cannot be deleted are skipped, and their size stays counted toward
                // the final quota check.
                try { var bytes = archivo.Length; archivo.Delete(); disco -= bytes; }
                catch (IOException) { } catch (UnauthorizedAccessException) { }
            }
            if (disco + reservar > limiteTotal) throw new IOException("Cupo de diagnóstico agotado.");
        }

        private void CerrarArchivo() { var actual = archivo; archivo = null; if (actual != null) actual.Dispose(); }
        public void Dispose() { lote.Clear(); bytesLote = 0; CerrarArchivo(); }
    }

    /// <summary>
    /// The field names are written as-is into the JSON. Nullable fields stay out of the line when
    /// they have no value.
    /// </summary>
    internal sealed class RegistroHttpFiscal
    {
        public string operacion, etapa, metodo, contenido;
        public long duracion_ms;
        public int? timeout_ms, timeout_lectura_ms, http, retry_after_segundos;
        public int tls_configurado;
        public long? bytes_cuerpo, bytes_respuesta, caracteres_respuesta, largo_anunciado;
        public bool cuerpo_completo, respuesta_observada, cancelacion_solicitada, desafio_explicito, respuesta_ilegible;
    }

    internal static class DiagnosticoHttp
    {
        /// <summary>
        /// ConditionalWeakTable attaches the snapshot to the exception without keeping the
        /// exception alive.
        /// </summary>
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Exception, RegistroHttpFiscal> fallos = new System.Runtime.CompilerServices.ConditionalWeakTable<Exception, RegistroHttpFiscal>();

        internal static SeguimientoHttpFiscal Iniciar(OperacionHttpFiscal operacion, System.Threading.CancellationToken cancelacion = default(System.Threading.CancellationToken))
        {
            // Iniciar never throws. On failure it returns the inert Vacio tracker, whose methods
            // all return immediately.
            try { return new SeguimientoHttpFiscal(operacion, cancelacion); }
            catch { return SeguimientoHttpFiscal.Vacio; }
        }
        internal static void Conservar(Exception error, RegistroHttpFiscal datos)
        {
            // GetValue keeps the first snapshot attached to an exception. A later call with the
            // same exception leaves it unchanged.
            try { if (error != null && datos != null) fallos.GetValue(error, e => datos); } catch { }
        }
        internal static RegistroHttpFiscal Leer(Exception error)
        {
            try { RegistroHttpFiscal datos; return error != null && fallos.TryGetValue(error, out datos) ? datos : null; }
            catch { return null; }
        }
        internal static string Resumen(Exception error)
        {
            try
            {
                var linea = new StringBuilder();
                // Produces space-prefixed key=value pairs, for example " http=503
                // etapa_http=Respuesta retry_after_s=30". Any failure yields an empty string.
                foreach (var item in ErrorFiscal.Extraer(error))
                {
                    if (item.web != null) linea.Append(" web=").Append(item.web);
                    if (item.http != null) linea.Append(" http=").Append(item.http.Value.ToString(CultureInfo.InvariantCulture));
                    if (item.socket != null) linea.Append(" socket=").Append(item.socket.Value.ToString(CultureInfo.InvariantCulture));
                    if (item.error_nativo != null) linea.Append(" nativo=").Append(item.error_nativo.Value.ToString(CultureInfo.InvariantCulture));
                    if (item.transporte != null)
                    {
                        linea.Append(" etapa_http=").Append(item.transporte.etapa);
                        if (item.transporte.retry_after_segundos != null) linea.Append(" retry_after_s=").Append(item.transporte.retry_after_segundos.Value.ToString(CultureInfo.InvariantCulture));
                    }
                }
                return linea.ToString();
            }
            catch { return ""; }
        }
        internal static string TipoContenido(string valor)
        {
            if (string.IsNullOrWhiteSpace(valor)) return "NoInformado";
            // Parameters after ';' are ignored, so "application/json; charset=utf-8" maps to Json.
            var tipo = valor.Split(';')[0].Trim();
            if (tipo.Equals("application/json", StringComparison.OrdinalIgnoreCase)) return "Json";
            if (tipo.Equals("text/html", StringComparison.OrdinalIgnoreCase)) return "Html";
            if (tipo.Equals("text/plain", StringComparison.OrdinalIgnoreCase)) return "Texto";
            if (tipo.Equals("application/xml", StringComparison.OrdinalIgnoreCase) || tipo.Equals("text/xml", StringComparison.OrdinalIgnoreCase)) return "Xml";
            return "Otro";
        }
        /// <summary>
        /// Reads a Retry-After value given either as whole seconds or as an RFC 1123 date. Results
        /// outside 0 to 86400 seconds give null.
        /// </summary>
        internal static int? Espera(string valor, DateTimeOffset ahora)
        {
            if (string.IsNullOrEmpty(valor) || valor.Length > 40) return null;
            long segundos; DateTimeOffset fecha;
            // NumberStyles.None rejects signs and spaces. For example, "120" gives 120 and "-5"
            // gives null.
            if (long.TryParse(valor, NumberStyles.None, CultureInfo.InvariantCulture, out segundos)) return segundos >= 0 && segundos <= 86400 ? (int)segundos : (int?)null;
            if (!DateTimeOffset.TryParseExact(valor, "r", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out fecha)) return null;
            // A date 30.2 seconds after ahora rounds up to 31. A date in the past gives null.
            var diferencia = Math.Ceiling((fecha - ahora).TotalSeconds); return diferencia >= 0 && diferencia <= 86400 ? (int)diferencia : (int?)null;
        }
    }

    internal sealed class SeguimientoHttpFiscal : IDisposable
    {
        /// <summary>
        /// Built by the private constructor, so activo stays false and every method does nothing.
        /// </summary>
        internal static readonly SeguimientoHttpFiscal Vacio = new SeguimientoHttpFiscal();
        private readonly bool activo;
        private readonly System.Threading.CancellationToken cancelacion;
        private readonly Stopwatch reloj;
        private readonly IDisposable ambito;
        private readonly OperacionHttpFiscal operacion;
        private EtapaHttpFiscal etapa;
        private int? timeout, timeoutLectura, codigo, espera;
        private string metodo, contenido;
        private long? bytesCuerpo, bytesRespuesta, caracteresRespuesta, largo;
        private int tls; private bool escrito, respuesta, desafio, ilegible; private int cerrado;
        private SeguimientoHttpFiscal() { }
        internal SeguimientoHttpFiscal(OperacionHttpFiscal operacion, System.Threading.CancellationToken cancelacion)
        {
            // Undefined enum values are recorded as Otra, so the logged name is always a defined
            // one.
            this.operacion = Enum.IsDefined(typeof(OperacionHttpFiscal), operacion) ? operacion : OperacionHttpFiscal.Otra;
            this.cancelacion = cancelacion;
            reloj = Stopwatch.StartNew();
            // The diagnostic scope opened here is closed by Dispose. EnviarDocumento selects a
            // different section from every other operation.
            ambito = Diagnostico.Iniciar(operacion == OperacionHttpFiscal.EnviarDocumento ? Seccion.EnvioDian : Seccion.Correo, 0, 0, null);
            activo = true;
        }
        internal void Configurar(System.Net.WebRequest peticion)
        {
            if (!activo) return;
            try
            {
                // Only POST, GET or Otro is recorded, so no arbitrary method text reaches the log.
                metodo = peticion.Method == "POST" ? "POST" : (peticion.Method == "GET" ? "GET" : "Otro");
                timeout = peticion.Timeout;
                var http = peticion as System.Net.HttpWebRequest; if (http != null) timeoutLectura = http.ReadWriteTimeout;
                // The process-wide SecurityProtocol flags are captured as an int at configuration
                // time.
                tls = (int)System.Net.ServicePointManager.SecurityProtocol;
                Etapa(EtapaHttpFiscal.Preparacion);
            }
            catch { }
        }
        internal void Etapa(EtapaHttpFiscal siguiente)
        {
            if (!activo) return;
            // Each stage change publishes a full snapshot, so the log shows how far the request
            // got even if it never finishes.
            try { etapa = Enum.IsDefined(typeof(EtapaHttpFiscal), siguiente) ? siguiente : EtapaHttpFiscal.Otra; Diagnostico.Http(EventoFiscal.EtapaHttp, Captura(), null); }
            catch { }
        }
        internal void CuerpoTerminado(long cantidad)
        {
            if (!activo) return;
            try { bytesCuerpo = cantidad >= 0 ? cantidad : (long?)null; escrito = true; Diagnostico.Http(EventoFiscal.EtapaHttp, Captura(), null); }
            catch { }
        }
        internal void Respuesta(System.Net.HttpWebResponse valor)
        {
            if (!activo) return;
            try
            {
                if (valor == null) return;
                codigo = (int)valor.StatusCode; respuesta = true;
                contenido = DiagnosticoHttp.TipoContenido(valor.ContentType);
                largo = valor.ContentLength >= 0 ? valor.ContentLength : (long?)null;
                espera = DiagnosticoHttp.Espera(valor.Headers["Retry-After"], DateTimeOffset.UtcNow);
                // Flags a response whose cf-mitigated header equals "challenge", ignoring case.
                desafio = string.Equals(valor.Headers["cf-mitigated"], "challenge", StringComparison.OrdinalIgnoreCase);
                Diagnostico.Http(EventoFiscal.EtapaHttp, Captura(), null);
            }
            catch { }
        }
        internal void Leida(long? bytes = null, long? caracteres = null)
        {
            if (!activo) return;
            try { bytesRespuesta = bytes; caracteresRespuesta = caracteres; Diagnostico.Http(EventoFiscal.EtapaHttp, Captura(), null); }
            catch { }
        }
        internal void Error(Exception error)
        {
            if (!activo) return;
            try
            {
                var web = error as System.Net.WebException;
                // A WebException may carry the response, so it is recorded first and the failure
                // snapshot then includes its status code and headers.
                if (web != null) Respuesta(web.Response as System.Net.HttpWebResponse);
                var datos = Captura();
                // The snapshot is attached to the exception before the event is published, so code
                // that later catches it can recover the data through Leer or Resumen.
                DiagnosticoHttp.Conservar(error, datos);
                Diagnostico.Http(EventoFiscal.FalloHttp, datos, error);
            }
            catch { }
        }
        internal void Ilegible() { if (!activo) return; try { ilegible = true; Diagnostico.Http(EventoFiscal.FalloHttp, Captura(), null); } catch { } }
        private RegistroHttpFiscal Captura() { return new RegistroHttpFiscal { operacion = operacion.ToString(), etapa = etapa.ToString(), metodo = metodo, duracion_ms = reloj.ElapsedMilliseconds, timeout_ms = timeout, timeout_lectura_ms = timeoutLectura, tls_configurado = tls, http = codigo, contenido = contenido, retry_after_segundos = espera, largo_anunciado = largo, bytes_cuerpo = bytesCuerpo, cuerpo_completo = escrito, respuesta_observada = respuesta, bytes_respuesta = bytesRespuesta, caracteres_respuesta = caracteresRespuesta, cancelacion_solicitada = cancelacion.IsCancellationRequested, desafio_explicito = desafio, respuesta_ilegible = ilegible }; }
        /// <summary>
        /// The scope is disposed once. The interlocked exchange makes repeated or concurrent
        /// Dispose calls do nothing.
        /// </summary>
        public void Dispose() { if (!activo || Interlocked.Exchange(ref cerrado, 1) != 0) return; try { ambito.Dispose(); } catch { } }
    }

    internal static class CulturaColombiana
    {
        internal static readonly CultureInfo Cultura = CrearCultura();
        private static CultureInfo CrearCultura()
        {
            // Passing false ignores the machine's regional overrides. The culture is made
            // read-only because one shared instance is handed to every thread.
            var cultura = new CultureInfo("es-CO", false);
            cultura.NumberFormat.CurrencySymbol = "$";
            return CultureInfo.ReadOnly(cultura);
        }
        internal static void Inicializar()
        {
            // Sets the default culture and UI culture to the shared culture, then sets them
            // explicitly on the calling thread.
            CultureInfo.DefaultThreadCurrentCulture = Cultura;
            CultureInfo.DefaultThreadCurrentUICulture = Cultura;
            AplicarAlHiloActual();
        }
        internal static void AplicarAlHiloActual()
        {
            Thread.CurrentThread.CurrentCulture = Cultura;
            Thread.CurrentThread.CurrentUICulture = Cultura;
        }
    }
}
