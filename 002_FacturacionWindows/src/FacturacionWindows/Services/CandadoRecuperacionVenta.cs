/*
 * Serializes sale saving and sale recovery across tills with SQL Server application locks, and
 * refuses a save when a document that already covers the same sale is found. A factory call opens
 * a dedicated connection and takes session-owned locks in a fixed order: buyer, then family root,
 * then hashed basket resources. On the save path it then queries for matching reserved drafts,
 * accepted invoices and marked sales, and signals each match with CoincidenciaVentaException. The
 * instance records every lock it was granted and must be disposed after the save, which releases
 * them in reverse order and closes the connection. A timeout during these checks surfaces as
 * ConsultaPreviaAgotadaException naming the step that was running.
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
using System.Xml.Linq;
using Dapper;
using FacturacionWindows.Infrastructure.Configuration;
using FacturacionWindows.Utilidades;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FacturacionWindows.Services
{
    /// <summary>
    /// The locks are owned by the session, so they last exactly as long as this connection. The
    /// connection is built with pooling turned off, so disposing it ends the server session that
    /// owns them.
    /// </summary>
    public sealed class CandadoRecuperacionVenta : IDisposable
    {
        /// <summary>
        /// Raised when the pre-save checks run out of time. Etapa carries the step label that was
        /// active, for example "buscar ventas en recuperación", so the caller can tell which query
        /// stalled.
        /// </summary>
        public sealed class ConsultaPreviaAgotadaException : TimeoutException
        {
            public string Etapa { get; private set; }
            /// <summary>
            /// Internal, so only this class raises it: either when a SQL timeout (error -2) is
            /// caught, or when PlazoRestante finds the shared time budget spent.
            /// </summary>
            internal ConsultaPreviaAgotadaException(string etapa, Exception causa)
                : base("La base de datos tardó demasiado al comprobar la venta antes de guardarla.", causa)
            { Etapa = etapa; }
        }
        /// <summary>
        /// One basket row. Callers fill it from the sale on screen, and Dapper fills it from
        /// FacturasVentaDetalle when stored candidates are compared.
        /// </summary>
        public sealed class Linea
        {
            public int? IdProducto { get; set; }
            public int? IdServicio { get; set; }
            public int IdTipoItem { get; set; }
            public decimal Cantidad { get; set; }
            public decimal ValorNeto { get; set; }
            /// <summary>
            /// Item identity plus quantity, without price. A null id renders as empty text. For
            /// example, type 1, product 5, no service and quantity 2.50 give "1:5::2.5", because
            /// G29 drops trailing zeros. The invariant culture keeps the dot separator on every
            /// machine, so tills with different locales build the same lock hash.
            /// </summary>
            internal string Articulo
            {
                get { return IdTipoItem + ":" + IdProducto + ":" + IdServicio + ":" + Cantidad.ToString("G29", CultureInfo.InvariantCulture); }
            }
            /// <summary>
            /// Adds the net value to Articulo. It is used only when a candidate's stored detail is
            /// compared line by line, so a price difference makes two baskets differ here even when
            /// they share a basket lock.
            /// </summary>
            internal string Clave
            {
                get { return Articulo + ":" + ValorNeto.ToString("G29", CultureInfo.InvariantCulture); }
            }
        }
        /// <summary>
        /// Signals that the save was refused because another till holds a lock or a matching
        /// document exists. Its properties tell the caller which document to show instead of
        /// creating a new charge.
        /// </summary>
        public sealed class CoincidenciaVentaException : InvalidOperationException
        {
            public string Numero { get; private set; }
            public int? IdAceptada { get; private set; }
            public bool Pendiente { get; private set; }
            public bool OrigenComprobado { get; private set; }
            /// <summary>
            /// Set only by TomarCanastaElectronica when the basket lock is busy. The caller can
            /// pass it back to AbrirParaGuardar to widen the next search to rows the other till
            /// wrote.
            /// </summary>
            public ContencionCanasta Contencion { get; internal set; }
            internal CoincidenciaVentaException(string mensaje, string numero = null, int? idAceptada = null,
                bool pendiente = true, bool origenComprobado = false) : base(mensaje)
            {
                Numero = numero; IdAceptada = idAceptada; Pendiente = pendiente;
                OrigenComprobado = origenComprobado;
            }
        }
        /// <summary>
        /// Snapshot taken at the moment of a basket collision: the lock name, the server time, the
        /// highest invoice id at that time, and up to 16 ids that were in progress.
        /// SqlFilaEnContencion uses it to recognize rows the competing till wrote afterwards.
        /// </summary>
        public sealed class ContencionCanasta
        {
            internal string Recurso; internal DateTime Hora; internal int UltimoId;
            internal int[] EnCurso;
        }
        /// <summary>
        /// Maps the first result set of LeerContencion. Its property names must match the column
        /// aliases Hora and UltimoId.
        /// </summary>
        private sealed class CabeceraContencion { public DateTime Hora { get; set; } public int UltimoId { get; set; } }
        /// <summary>
        /// Receives the TotalNeto column through the alias Total in ProtegerFilaRecuperada.
        /// </summary>
        private sealed class CabeceraCanasta { public decimal Total { get; set; } }
        /// <summary>
        /// Maps the reservation row produced at the end of SqlBorradorPendiente. DocumentoPendiente
        /// is 1 only for the row from the contention branch.
        /// </summary>
        private sealed class ReservaCoincidente { public string Numero { get; set; } public int? FacturaId { get; set; } public bool MismaRaiz { get; set; } public bool DocumentoPendiente { get; set; } public string Factura { get; set; } }
        /// <summary>
        /// Ahora is the server time returned with each row, so EsRecuperacionReciente measures
        /// freshness on the database clock rather than the till's clock.
        /// </summary>
        private sealed class Aceptada { public int Id { get; set; } public string Numero { get; set; } public bool Fiscal { get; set; } public string Uuid { get; set; } public string Evidencia { get; set; } public DateTime FechaInserto { get; set; } public DateTime Ahora { get; set; } public bool DuranteContencion { get; set; } }
        /// <summary>
        /// Result of DocumentoFamiliaPendiente: the id and the trimmed number of the first marked
        /// document in a family.
        /// </summary>
        public sealed class DocumentoMarcado { public int Id { get; set; } public string Numero { get; set; } }
        public SqlConnection Conexion { get { return conexion; } }
        private SqlConnection conexion;
        /// <summary>
        /// Name of the electronic basket lock this instance holds. A contention snapshot is reused
        /// only when its Recurso equals this name, so it always refers to the same basket.
        /// </summary>
        private string recursoCanasta;
        /// <summary>
        /// Every lock name granted to this session, in acquisition order. Dispose walks the list
        /// backwards to release them.
        /// </summary>
        private readonly List<string> recursos = new List<string>();
        /// <summary>
        /// Freshness window in minutes, shared by the SQL parameters and the C# check in
        /// EsRecuperacionReciente.
        /// </summary>
        private const int MinutosParaReintento = 15;
        private const string SqlFilaEnContencion =
            @"(@HoraColision IS NOT NULL AND (F.Id IN @EnCurso OR
            (F.Id>@IdColision AND F.FechaInserto BETWEEN @HoraColision AND DATEADD(minute,@Minutos,@HoraColision))))";

        /// <summary>
        /// Builds a predicate that is true when the evidence column contains either marker text. An
        /// empty alias yields the unqualified column name. ISNULL turns a null column into an empty
        /// string, so such rows count as unmarked instead of producing NULL.
        /// </summary>
        public static string SqlMarca(string alias)
        {
            string trazas = string.IsNullOrEmpty(alias) ? "RespuestaSoenac" : alias + ".RespuestaSoenac";
            return "(CHARINDEX('\"bradavel_recuperacion\":1',ISNULL(" + trazas + ",''))>0"
                 + " OR CHARINDEX('RECUPERACION_MISMO_NUMERO',ISNULL(" + trazas + ",''))>0)";
        }

        // Fuera de una misma transacción el Motor de base de datos nunca deja dos
        // cajas dentro del mismo candado; la segunda no genera otro consecutivo.
        public static CandadoRecuperacionVenta Abrir(int cliente, bool recuperacion, int? origen = null,
            decimal total = 0, IEnumerable<Linea> lineas = null)
        { return Abrir(cliente, recuperacion, origen, total, lineas, true); }

        /// <summary>
        /// Forwards with no screen invoice and no contention snapshot. The shorter overload above
        /// calls this one with basket comparison turned on.
        /// </summary>
        public static CandadoRecuperacionVenta Abrir(int cliente, bool recuperacion, int? origen,
            decimal total, IEnumerable<Linea> lineas, bool compararCanastaElectronica)
        {
            return AbrirInterno(cliente, recuperacion, origen, total, lineas,
                compararCanastaElectronica, null, null);
        }

        /// <summary>
        /// Normal save path. With recuperacion false the buyer and family locks are shared, basket
        /// locks are taken and the duplicate search runs. A contention snapshot from a previously
        /// refused attempt widens that search.
        /// </summary>
        public static CandadoRecuperacionVenta AbrirParaGuardar(int cliente, int? origen, decimal total,
            IEnumerable<Linea> lineas, bool electronica, int? idAceptadaEnPantalla = null,
            ContencionCanasta contencion = null)
        {
            return AbrirInterno(cliente, false, origen, total, lineas, electronica,
                idAceptadaEnPantalla, contencion);
        }

        /// <summary>
        /// Recovery limited to one invoice. The bounded flag keeps the buyer lock shared, the
        /// family lock is exclusive, the company comes from the profile, and the row itself is then
        /// pinned by ProtegerFilaRecuperada.
        /// </summary>
        public static CandadoRecuperacionVenta AbrirRecuperacion(int cliente, int factura)
        {
            return AbrirInterno(cliente, true, factura, 0, null, true, null, null, true, null, null);
        }

        /// <summary>
        /// Same as AbrirRecuperacion, but the connection string and company are given by the caller
        /// instead of being read from AppConfig and the global profile.
        /// </summary>
        internal static CandadoRecuperacionVenta AbrirRecuperacionConContexto(
            int cliente, int factura, string cadena, int empresa)
        {
            return AbrirInterno(cliente, true, factura, 0, null, true, null, null, true,
                cadena, empresa);
        }

        /// <summary>
        /// The order of steps matters: buyer lock, family lookup, family lock, re-read, then basket
        /// locks and duplicate queries. Every failure disposes the instance first, which releases
        /// the locks granted so far, and then rethrows. Only SQL timeouts are rewrapped with the
        /// step label.
        /// </summary>
        private static CandadoRecuperacionVenta AbrirInterno(int cliente, bool recuperacion, int? origen,
            decimal total, IEnumerable<Linea> lineas, bool compararCanastaElectronica,
            int? idAceptadaEnPantalla, ContencionCanasta contencion,
            bool recuperacionAcotada = false, string cadenaExplicita = null, int? empresaExplicita = null)
        {
            if (cliente <= 0) throw new InvalidOperationException("No se identificó el comprador de la venta.");
            // An explicit company wins. Otherwise saves and bounded recoveries take it from the
            // profile, while an unbounded recovery gets null, which turns off the company filter
            // in the family queries.
            int? empresa = empresaExplicita ?? (!recuperacion || recuperacionAcotada ? (int?)VariablesGlobales.IdEmpresaPerfil : null);
            if (!recuperacion || recuperacionAcotada)
            {
                if (!empresa.HasValue || empresa.Value <= 0)
                    throw new InvalidOperationException(
                        "No se identificó la empresa del perfil que guardará esta venta. Revise el perfil antes de continuar.");
            }
            // Pooling is disabled so that disposing the connection ends the session and, with it,
            // any session lock still held.
            var builder = new SqlConnectionStringBuilder(cadenaExplicita ?? AppConfig.GetConnectionString()) { Pooling = false };
            var candado = new CandadoRecuperacionVenta {
                conexion = PrioridadInterbloqueo.Nueva(builder.ConnectionString)
            };
            // Updated before each query so that a timeout can report which step stalled.
            string paso = "abrir conexión";
            try
            {
                candado.conexion.Open();
                paso = "candado del comprador";
                // LockTimeout=0 returns at once instead of waiting. An unbounded recovery asks for
                // Exclusive, so it fails while any save holds Shared, and the reverse also holds;
                // two saves for the same buyer can share the lock.
                int comprador = candado.conexion.ExecuteScalar<int>(
                    @"DECLARE @R INT;
                    EXEC @R=sp_getapplock @Resource=@Recurso,@LockMode=@Modo,@LockOwner='Session',@LockTimeout=0;
                    SELECT @R;",
                    new {
                        Recurso = "BradavelRecuperacionCliente_" + cliente,
                        Modo = recuperacion && !recuperacionAcotada ? "Exclusive" : "Shared"
                    }, commandTimeout: 5);
                // sp_getapplock returns a negative code when the lock is not granted.
                if (comprador < 0) throw new CoincidenciaVentaException("Otra caja está procesando una venta de este comprador. Esta caja no registró otro cobro.");
                // A lock name is recorded only after it is granted, so Dispose never releases a
                // lock this session does not own.
                candado.recursos.Add("BradavelRecuperacionCliente_" + cliente);
                paso = "identificar familia";
                // Root of the sale family: the origin's parent if it has one, otherwise the origin
                // itself. For example, origin 42 with IdFacturaVentaOrigen 30 gives 30, and origin
                // 30 with no parent also gives 30. When a company is set, both the row and its
                // root must belong to that company.
                int? raiz = origen == null ? null :
                    candado.conexion.ExecuteScalar<int?>(
                        @"SELECT ISNULL(F.IdFacturaVentaOrigen,F.Id) FROM dbo.FacturasVenta F WHERE F.Id=@Id
                    AND (@Empresa IS NULL OR (F.IdEmpresa=@Empresa AND EXISTS(SELECT 1 FROM dbo.FacturasVenta O
                        WHERE O.Id=ISNULL(F.IdFacturaVentaOrigen,F.Id) AND O.IdEmpresa=F.IdEmpresa)))",
                        new { Id = origen, Empresa = empresa });
                // The origin was given but cannot be seen in this company, so nothing is locked by
                // family.
                if (origen != null && raiz == null)
                    throw new InvalidOperationException("El origen de la venta no está disponible en esta empresa. Actualice la búsqueda.");
                if (raiz != null)
                {
                    paso = "candado y relectura de familia";
                    // Any recovery locks the family exclusively; saves share it. A recovery and a
                    // save on the same family therefore exclude each other.
                    int raizLibre = candado.conexion.ExecuteScalar<int>(
                        @"DECLARE @R INT;
                        EXEC @R=sp_getapplock @Resource=@Recurso,@LockMode=@Modo,@LockOwner='Session',@LockTimeout=0;SELECT @R;",
                        new { Recurso = "BradavelRecuperacionFamilia_" + raiz, Modo = recuperacion ? "Exclusive" : "Shared" }, commandTimeout: 5);
                    if (raizLibre < 0) throw new CoincidenciaVentaException("Otra caja está procesando esta venta. Esta caja no registró otro cobro.");
                    candado.recursos.Add("BradavelRecuperacionFamilia_" + raiz);
                    // Same query as before, run again under the family lock. The row may have been
                    // re-parented or removed between the first read and the lock. A null or
                    // different root means the selection on screen is stale.
                    int? leida = candado.conexion.ExecuteScalar<int?>(
                        @"SELECT ISNULL(F.IdFacturaVentaOrigen,F.Id) FROM dbo.FacturasVenta F WHERE F.Id=@Id
                    AND (@Empresa IS NULL OR (F.IdEmpresa=@Empresa AND EXISTS(SELECT 1 FROM dbo.FacturasVenta O
                        WHERE O.Id=ISNULL(F.IdFacturaVentaOrigen,F.Id) AND O.IdEmpresa=F.IdEmpresa)))",
                        new { Id = origen, Empresa = empresa }, commandTimeout: 5);
                    if (leida != raiz) throw new InvalidOperationException("El borrador seleccionado cambió o fue archivado. Actualice la búsqueda antes de continuar.");
                }
                // Only bounded recoveries reach this, and they always pass an invoice id, so
                // origen has a value. empresa was already checked to be positive above.
                if (recuperacionAcotada)
                    candado.ProtegerFilaRecuperada(empresa.Value, cliente, origen.Value);
                // Save path only. The recovery basket lock is taken shared before anything else,
                // so a recovery of the same basket cannot start while this save is in progress.
                if (!recuperacion)
                {
                    // El intento nuevo no pertenece todavía a la lista exclusiva
                    // de borradores: primero toma su canasta mientras la base la
                    // excluye, así una recuperación posterior no lo lee a medias.
                    candado.TomarCanastaRecuperacion(empresa.Value, cliente, total, lineas, false);
                    // The origin check runs only when there is both a family root and a basket.
                    paso = "comprobar venta de origen";
                    if (raiz != null && lineas != null)
                    {
                        // El origen no exige estado fiscal ni CUFE digitado: debe
                        // responder aunque el documento siga en recuperación.
                        var aceptadas = candado.conexion.Query<Aceptada>(
                            @"SELECT TOP(2) F.Id,F.Numero,F.uuid Uuid,
                            CASE WHEN F.Anulado=0 AND F.status_code='00' AND F.is_valid=1 AND LEN(F.Numero)>0 AND LEN(F.uuid)=96
                                AND F.uuid COLLATE Latin1_General_BIN2 NOT LIKE '%[^a-fA-F0-9]%' THEN 1 ELSE 0 END Fiscal
                            FROM FacturasVenta F WHERE F.IdEmpresa=@Empresa AND (F.Id=@Raiz OR F.IdFacturaVentaOrigen=@Raiz)
                                AND F.IdResolucion<>@Borrador AND (F.Id=@Raiz OR F.Anulado=0)
                                AND F.status_code IN ('00','PENDIENTE') ORDER BY F.Id",
                            new { Empresa = empresa, Raiz = raiz, Borrador = (int)Enumeradores.ResolucionesFacturasVenta.Borrador }, commandTimeout: 12).ToList();
                        // Any non-draft row of the family with status '00' or PENDIENTE means the
                        // origin was already saved. Reserved drafts are reported first, then a
                        // single fiscal invoice, and anything else gets the generic message.
                        if (aceptadas.Count > 0)
                        {
                            // Up to two drafts of the family that hold a reserved number in state
                            // R or D. Two rows are enough to tell one draft from several.
                            var borradores = candado.conexion.Query<string>(
                                @"SELECT TOP(2) F.Numero FROM FacturasVenta F
                                WHERE F.IdEmpresa=@Empresa AND (F.Id=@Raiz OR F.IdFacturaVentaOrigen=@Raiz)
                                AND F.IdResolucion=@Borrador AND F.Anulado=0 AND F.NumeroReservado IS NOT NULL
                                AND F.EstadoNumeroReservado IN ('R','D') ORDER BY F.Id",
                                new { Empresa = empresa, Raiz = raiz, Borrador = (int)Enumeradores.ResolucionesFacturasVenta.Borrador }, commandTimeout: 12).ToList();
                            // A fiscal match is kept only when exactly one accepted row exists and
                            // it passed the Fiscal CASE.
                            var fiscal = aceptadas.Count == 1 && aceptadas[0].Fiscal ? aceptadas[0] : null;
                            // With exactly one draft, its number is reported and the family match
                            // is flagged. With two drafts, no number is given.
                            if (borradores.Count != 0) throw PendienteExistente(borradores.Count == 1 ? borradores[0] : null, fiscal, borradores.Count == 1);
                            if (fiscal != null) throw AceptadaExistente(fiscal, true);
                            throw new CoincidenciaVentaException("La venta de origen ya está registrada. Se conserva su documento sin generar otro cobro.");
                        }
                    }
                    paso = "buscar ventas en recuperación";
                    // Passing null lines when comparison is off makes the method return null
                    // without locking. With no basket XML, the accepted-invoice search and the
                    // basket-based reservation match are skipped.
                    string canastaElectronica = candado.TomarCanastaElectronica(empresa.Value, cliente, total,
                        compararCanastaElectronica ? lineas : null);
                    ReservaCoincidente reservaBorrador;
                    List<Aceptada> aceptadasComparar;
                    // The contention snapshot is forwarded only if it was taken on the same basket
                    // lock this instance has just acquired.
                    var recientes = BuscarMarcadasYReservadas(candado.conexion, cliente, total, raiz, empresa, canastaElectronica,
                        idAceptadaEnPantalla, contencion != null && contencion.Recurso == candado.recursoCanasta ? contencion : null,
                        out reservaBorrador, out aceptadasComparar);
                    // Only the contention branch of SqlBorradorPendiente sets DocumentoPendiente,
                    // so this case is a pending document the competing till wrote.
                    if (reservaBorrador != null && reservaBorrador.DocumentoPendiente)
                    {
                        string numero = string.IsNullOrWhiteSpace(reservaBorrador.Numero) ? "Hay documentos guardados que coinciden con esta venta" : "La venta ya está guardada en " + reservaBorrador.Numero.Trim();
                        throw new CoincidenciaVentaException(numero + ". Su envío sigue pendiente. No se generó otro cobro.", reservaBorrador.Numero);
                    }
                    // A reserved draft matched by family or basket. If an accepted invoice was
                    // inserted after it, that invoice is attached to the exception.
                    if (reservaBorrador != null) throw PendienteExistente(reservaBorrador.Numero,
                        reservaBorrador.FacturaId == null ? null : new Aceptada { Id = reservaBorrador.FacturaId.Value, Numero = reservaBorrador.Factura }, reservaBorrador.MismaRaiz);
                    // The SQL stops after 101 matches, so a count above 100 means the cap was
                    // reached and the list is incomplete.
                    if (recientes.Count > 100)
                        throw new InvalidOperationException("Hay recuperaciones pendientes que requieren revisión de soporte.");
                    // Sorted price-bearing keys of the basket. Null when no lines were given, in
                    // which case any candidate counts as a match below.
                    string[] articulos = lineas == null ? null : lineas.Select(l => l.Clave)
                        .OrderBy(x => x, StringComparer.Ordinal).ToArray();
                    foreach (int id in recientes)
                    {
                        paso = "comprobar familia de candidata";
                        // A marked candidate that belongs to the same family means this sale is
                        // itself in recovery.
                        if (raiz != null && candado.conexion.ExecuteScalar<int>(
                            @"SELECT COUNT(*) FROM FacturasVenta
                            WHERE Id=@Id AND (Id=@Raiz OR IdFacturaVentaOrigen=@Raiz)", new { Id = id, Raiz = raiz }) > 0)
                            throw new CoincidenciaVentaException("Esta venta sigue en recuperación. Se conserva el documento original sin generar otro cobro.");
                        paso = "leer evidencia de candidata";
                        string evidenciaPrevia = candado.conexion.ExecuteScalar<string>(
                            "SELECT RespuestaSoenac FROM FacturasVenta WHERE Id=@Id", new { Id = id }, commandTimeout: 5);
                        // Candidates whose evidence EsRevisionLocalSinEnvio accepts are not
                        // compared and do not block the save.
                        if (PendienteNumeroLibreService.EsRevisionLocalSinEnvio(evidenciaPrevia))
                            continue;
                        paso = "comparar detalle de candidata";
                        // Duplicates are kept, so the comparison below is by multiset: two
                        // identical lines must also appear twice in the stored detail.
                        string[] articulosGuardados = candado.conexion.Query<Linea>(
                            @"SELECT IdProducto,IdServicio,IdTipoItem,Cantidad,ValorNeto
                            FROM FacturasVentaDetalle WHERE IdFacturaVenta=@Id", new { Id = id }, commandTimeout: 12).Select(l => l.Clave)
                            .OrderBy(x => x, StringComparer.Ordinal).ToArray();
                        // Refuses the save when the basket is unknown, when the candidate has no
                        // stored detail, or when both sorted key lists are equal.
                        if (articulos == null || articulosGuardados.Length == 0 || articulos.SequenceEqual(articulosGuardados))
                            throw new CoincidenciaVentaException("Una venta con este comprador y estos productos está en recuperación. Se conserva el documento original sin generar otro cobro.");
                    }
                    // Runs only after no marked candidate matched. The accepted rows were returned
                    // by the same batch query.
                    ComprobarAceptadas(aceptadasComparar, idAceptadaEnPantalla);
                }
                // Returned with every lock still held; the caller releases them by disposing.
                return candado;
            }
            catch (SqlException ex) when (ex.Number == -2)
            { candado.Dispose(); throw new ConsultaPreviaAgotadaException(paso, ex); }
            catch { candado.Dispose(); throw; }
        }

        // Confirma que el identificador todavía pertenece a esta empresa, al comprador y
        // al documento de origen antes de leerlo o modificarlo.
        private void ProtegerFilaRecuperada(int empresa, int cliente, int factura)
        {
            // Uses the same row lock name as MarcarFilaEnCurso, so a till that is still saving
            // this invoice makes the recovery fail instead of reading a half-written row.
            if (!Tomar("BradavelIntentoFila_" + factura))
                throw new CoincidenciaVentaException("La caja que inició esta venta todavía la está guardando. Consulte el mismo documento cuando termine.");
            // The header is read only for the given company and buyer; a mismatch gives null.
            var cab = conexion.QuerySingleOrDefault<CabeceraCanasta>(
                "SELECT TotalNeto Total FROM FacturasVenta WHERE Id=@Id AND IdEmpresa=@Empresa AND IdCliente=@Cliente",
                new { Id = factura, Empresa = empresa, Cliente = cliente }, commandTimeout: 5);
            if (cab == null)
                throw new InvalidOperationException("La venta no corresponde al comprador o empresa del perfil.");
            // The row order does not affect the lock names, because both basket methods sort the
            // lines before hashing.
            Linea[] lineas = conexion.Query<Linea>(
                "SELECT IdProducto,IdServicio,IdTipoItem,Cantidad,ValorNeto FROM FacturasVentaDetalle WHERE IdFacturaVenta=@Id ORDER BY Id",
                new { Id = factura }, commandTimeout: 5).ToArray();
            // Without detail no basket lock name can be built, and both basket methods would
            // silently skip locking.
            if (lineas.Length == 0)
                throw new InvalidOperationException("La venta no tiene detalle completo para recuperarla.");
            // The recovery basket lock is exclusive here but shared on saves, so saves of the same
            // basket fail while it is held. The electronic basket lock is always exclusive and can
            // throw with a contention snapshot.
            TomarCanastaRecuperacion(empresa, cliente, cab.Total, lineas, true);
            TomarCanastaElectronica(empresa, cliente, cab.Total, lineas);
        }

        /// <summary>
        /// Reads the server time and the current highest id, then up to 16 newest rows with the
        /// same company, buyer and total. A row qualifies when another session holds its row lock
        /// (APPLOCK_TEST returns 0) or when it is a draft inserted within the last 15 minutes.
        /// </summary>
        private ContencionCanasta LeerContencion(string recurso, int empresa, int cliente, decimal total)
        {
            using (var multi = conexion.QueryMultiple(
                @"DECLARE @Ahora datetime=GETDATE();
                SELECT @Ahora Hora,ISNULL(MAX(Id),0) UltimoId FROM dbo.FacturasVenta;
                SELECT TOP(16) F.Id FROM dbo.FacturasVenta F WHERE F.IdEmpresa=@Empresa AND F.IdCliente=@Cliente
                    AND F.TotalNeto=@Total AND F.Anulado=0 AND
                    (APPLOCK_TEST('public',CONCAT('BradavelIntentoFila_',F.Id),'Exclusive','Session')=0
                    OR F.IdResolucion=@Borrador AND F.FechaInserto BETWEEN DATEADD(minute,-@Minutos,@Ahora) AND @Ahora)
                    ORDER BY F.Id DESC",
                new {
                    Empresa = empresa, Cliente = cliente, Total = total,
                    Borrador = (int)Enumeradores.ResolucionesFacturasVenta.Borrador,
                    Minutos = MinutosParaReintento }, commandTimeout: 5))
            {
                // The first result set is an aggregate without GROUP BY, so it always holds
                // exactly one row, even on an empty table (UltimoId 0).
                var hora = multi.Read<CabeceraContencion>().Single();
                return new ContencionCanasta { Recurso = recurso, Hora = hora.Hora,
                    UltimoId = hora.UltimoId, EnCurso = multi.Read<int>().ToArray() };
            }
        }
        /// <summary>
        /// Called with the id of a newly saved row. The lock lasts until Dispose. Meanwhile
        /// LeerContencion in other tills sees the row as in progress, and ProtegerFilaRecuperada
        /// refuses to recover it.
        /// </summary>
        public void MarcarFilaEnCurso(int id)
        {
            if (id <= 0) throw new InvalidOperationException("No se identificó la fila guardada.");
            if (!Tomar("BradavelIntentoFila_" + id))
                throw new InvalidOperationException("La venta guardada está siendo revisada. Se conserva su registro; no vuelva a guardarla.");
        }

        /// <summary>
        /// Locks the basket exclusively and returns it as XML for the SQL comparison, or returns
        /// null with no lock. The key is company:buyer:total:sorted items. For example, company 3,
        /// buyer 77, total 10000 and the single item "1:5::2" give "3:77:10000:1:5::2". Line prices
        /// are not part of the key, only the total.
        /// </summary>
        private string TomarCanastaElectronica(int empresa, int cliente, decimal total, IEnumerable<Linea> lineas)
        {
            // Missing lines and buyer id 1 both produce no lock and no basket.
            if (lineas == null || cliente == 1) return null;
            var cuerpo = lineas.OrderBy(l => l.Articulo, StringComparer.Ordinal).ToArray();
            if (cuerpo.Length == 0) return null;
            string valor = empresa + ":" + cliente + ":" + total.ToString("G29", CultureInfo.InvariantCulture)
                + ":" + string.Join("|", cuerpo.Select(l => l.Articulo));
            using (var sha = SHA256.Create())
            {
                string canasta = "BradavelIntentoVenta_" + BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(valor)));
                // On a busy basket, the snapshot is read before throwing so that the caller can
                // retry with it.
                if (!Tomar(canasta))
                {
                    var contencion = new CoincidenciaVentaException("Otra caja está procesando esta venta. Esta caja no registró otro cobro.");
                    contencion.Contencion = LeerContencion(canasta, empresa, cliente, total);
                    throw contencion;
                }
                // Remembered so that AbrirInterno accepts a contention snapshot only for this same
                // basket.
                recursoCanasta = canasta;
            }
            // One i element per line with type, product, service and quantity. Missing ids become
            // 0, matching the ISNULL(...,0) in SqlBorradorPendiente. Repeated lines stay repeated,
            // and the SQL counts them with COUNT_BIG.
            return new XElement("items", cuerpo.Select(l => new XElement("i",
                new XAttribute("t", l.IdTipoItem), new XAttribute("p", l.IdProducto.GetValueOrDefault()),
                new XAttribute("s", l.IdServicio.GetValueOrDefault()), new XAttribute("c", l.Cantidad)))).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Builds the same key as TomarCanastaElectronica under a different prefix. It has no
        /// exception for buyer 1 and, unlike Tomar, it can ask for a shared mode.
        /// </summary>
        private void TomarCanastaRecuperacion(int empresa, int cliente, decimal total, IEnumerable<Linea> lineas, bool exclusiva)
        {
            // No graba artículos ni precios; solo impide que dos cajas
            // reutilicen el mismo intento mientras la venta sigue en recuperación.
            if (lineas == null) return;
            var cuerpo = lineas.Select(l => l.Articulo).OrderBy(x => x, StringComparer.Ordinal).ToArray();
            if (cuerpo.Length == 0) return;
            string valor = empresa + ":" + cliente + ":" + total.ToString("G29", CultureInfo.InvariantCulture)
                + ":" + string.Join("|", cuerpo);
            using (var sha = SHA256.Create())
            {
                string canasta = "BradavelRecuperacionCanasta_" + BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(valor)));
                int tomado = conexion.ExecuteScalar<int>(
                    @"DECLARE @R int; EXEC @R=sp_getapplock @Resource=@Recurso,
                    @LockMode=@Modo,@LockOwner='Session',@LockTimeout=0; SELECT @R;",
                    new { Recurso = canasta, Modo = exclusiva ? "Exclusive" : "Shared" }, commandTimeout: 5);
                // Any negative sp_getapplock code means another session holds the basket in an
                // incompatible mode.
                if (tomado < 0) throw new CoincidenciaVentaException("Esta venta está siendo revisada en otra caja. Consulte el mismo documento; no se registró otro cobro.");
                recursos.Add(canasta);
            }
        }

        /// <summary>
        /// Pendiente is always true here; mismaRaiz becomes OrigenComprobado. With no draft number,
        /// the message speaks of drafts in the plural.
        /// </summary>
        private static CoincidenciaVentaException PendienteExistente(string borrador, Aceptada factura, bool mismaRaiz = false)
        {
            string mensaje = string.IsNullOrWhiteSpace(borrador) ? "Los borradores coincidentes siguen pendientes." : "El borrador " + borrador.Trim() + " sigue pendiente.";
            if (factura != null) mensaje += " Coincide con la factura aceptada " + factura.Numero.Trim() + ".";
            return new CoincidenciaVentaException(mensaje + " No se generó otro cobro.", borrador, factura?.Id, true, mismaRaiz);
        }
        /// <summary>
        /// Pendiente is always false here, and the trimmed number is stored so the caller can show
        /// that invoice.
        /// </summary>
        private static CoincidenciaVentaException AceptadaExistente(Aceptada factura, bool mismaRaiz = false)
        {
            string numero = factura.Numero.Trim();
            return new CoincidenciaVentaException((mismaRaiz ? "La venta ya tiene la factura aceptada " : "Esta entrada coincide con la factura aceptada ") + numero + ". No se generó otro cobro.", numero, factura.Id, false, mismaRaiz);
        }

        /// <summary>
        /// Recognizes two shapes of evidence. The first is "A: promovido a &lt;number&gt;
        /// &lt;time&gt;", followed by the fixed separator and a doubtful earlier response. The
        /// second starts with one of three headers and carries JSON that must describe a completed
        /// recovery for this very uuid after a doubtful response. In both cases the time must fall
        /// within the last 15 minutes of server time.
        /// </summary>
        private static bool EsRecuperacionReciente(Aceptada fila)
        {
            if (string.IsNullOrWhiteSpace(fila.Evidencia) || string.IsNullOrWhiteSpace(fila.Numero)) return false;
            DateTime fecha;
            string prefijo = "A: promovido a " + fila.Numero.Trim() + " ";
            if (fila.Evidencia.StartsWith(prefijo, StringComparison.Ordinal))
            {
                int separador = fila.Evidencia.IndexOf(" (la DIAN lo tenía aceptado) | ", StringComparison.Ordinal);
                // A separator that is missing (-1) or that sits before the end of the prefix also
                // fails this check.
                if (separador < prefijo.Length
                    || !EsDudaAnterior(fila.Evidencia.Substring(separador + " (la DIAN lo tenía aceptado) | ".Length))
                    || !LeerHora(fila.Evidencia.Substring(prefijo.Length, separador - prefijo.Length), out fecha))
                    return false;
            }
            else if (fila.Evidencia.StartsWith("A: recuperación automática completada\n", StringComparison.Ordinal)
                  || fila.Evidencia.StartsWith("A: recuperación completada\n", StringComparison.Ordinal)
                  || fila.Evidencia.StartsWith("RECUPERACION_MISMO_NUMERO\n", StringComparison.Ordinal))
            {
                try
                {
                    // Malformed JSON, or a missing or wrongly typed field, raises one of the
                    // exception types caught below, and the row is then treated as not recent.
                    JObject diag = ReglasRecuperacionBorrador.LeerEstricto(DiagnosticoReserva.RespuestaCruda(fila.Evidencia));
                    Guid intento;
                    bool completa = (string)diag["fase"] == "completa"
                        && (string)diag["bradavel_recuperacion_completada"] == "1";
                    bool mismoNumero = (string)diag["fase"] == "finalizacion"
                        && (string)diag["bradavel_recuperacion"] == "1";
                    if (!(completa || mismoNumero) || !Guid.TryParseExact((string)diag["intento"], "N", out intento)
                        || !string.Equals((string)diag["uuid_aceptado"], fila.Uuid, StringComparison.Ordinal)
                        || !EsDudaAnterior((string)diag["respuesta_anterior"]))
                        return false;
                    // Falls back to the insert time unless the JSON carries aceptada_en_sql, which
                    // must then parse.
                    fecha = fila.FechaInserto;
                    if (diag["aceptada_en_sql"] != null && !LeerHora((string)diag["aceptada_en_sql"], out fecha))
                        return false;
                }
                catch (Exception ex) when (ex is JsonException || ex is InvalidOperationException || ex is ArgumentException || ex is FormatException) { return false; }
            }
            else return false;
            // For example, with server time 10:30, 10:20 passes, 10:10 fails, and 10:31 fails
            // because it lies in the future.
            return fecha <= fila.Ahora && fecha >= fila.Ahora.AddMinutes(-MinutosParaReintento);
        }
        /// <summary>
        /// Only the exact pattern with invariant culture is accepted; any other layout returns
        /// false.
        /// </summary>
        private static bool LeerHora(string texto, out DateTime hora)
        { return DateTime.TryParseExact(texto, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out hora); }
        // El mismo transporte ya pudo aceptar el documento antes de que esta caja cortara la conexión.
        private static bool EsDudaAnterior(string previo)
        { return previo != null && (previo.StartsWith("D|BLOQUEO_BORDE|http=429|", StringComparison.Ordinal)
            || previo.StartsWith("D|NO_ENVIADO|http=0|", StringComparison.Ordinal)); }

        /// <summary>
        /// Flags a row when it is the invoice on screen, was written during the contention window,
        /// or shows a recent recovery. A null screen id never equals an Id. Taking two rows is
        /// enough to tell one match from several.
        /// </summary>
        private static void ComprobarAceptadas(List<Aceptada> filas, int? idAceptadaEnPantalla)
        {
            var enUso = filas.Where(f => f.Id == idAceptadaEnPantalla || f.DuranteContencion
                || EsRecuperacionReciente(f)).Take(2).ToList();
            if (enUso.Count == 1) throw AceptadaExistente(enUso[0]);
            if (enUso.Count > 1) throw new CoincidenciaVentaException("Hay varias facturas aceptadas que coinciden con esta venta. No se generó otro cobro.");
        }

        /// <summary>
        /// Passes no company, basket, screen id or contention. autorizacionPendiente is therefore
        /// false, the batch returns only marked ids, and both outputs are ignored.
        /// </summary>
        internal static List<int> BuscarVentasEnRecuperacion(SqlConnection conexion, int cliente, decimal total, int? raiz)
        {
            ReservaCoincidente reservaIgnorada;
            List<Aceptada> aceptadasIgnoradas;
            return BuscarMarcadasYReservadas(conexion, cliente, total, raiz, null, null, null, null,
                out reservaIgnorada, out aceptadasIgnoradas);
        }

        // Candidatas, reservas y aceptadas: una sola lectura acotada por total.
        // Las aceptadas se comparan después por clave y por la frescura de su traza.
        private static List<int> BuscarMarcadasYReservadas(SqlConnection conexion, int cliente, decimal total,
            int? raiz, int? empresa, string canasta, int? idAceptadaEnPantalla, ContencionCanasta contencion,
            out ReservaCoincidente reserva, out List<Aceptada> aceptadas)
        {
            // Starts the 12-second budget shared by the whole search, including the checks after
            // reading.
            var reloj = Stopwatch.StartNew();
            // With a root, rows of that family are also included whatever their buyer or total.
            string aliasRaiz = raiz == null ? "" : " OR F.Id=@Raiz OR F.IdFacturaVentaOrigen=@Raiz";
            // Leaves out rows that already carry status '00', the valid flag, a non-draft
            // resolution and a non-empty uuid.
            string denegadaNoLista = "NOT(ISNULL(F.status_code,'')='00' AND ISNULL(F.is_valid,0)=1"
                + " AND F.IdResolucion<>@Borrador AND ISNULL(F.uuid,'')<>'')";
            // Accepted invoices are searched only for a basket save without an origin; an origin
            // is handled earlier in AbrirInterno.
            bool buscarAceptadas = canasta != null && raiz == null;
            // Adds accepted rows of the same company, buyer and total that are recent, were
            // modified recently, are on screen, or fall in the contention window.
            string extension = buscarAceptadas ? @" OR (F.IdEmpresa=@Empresa AND F.IdCliente=@Cliente AND F.TotalNeto=@Total
                AND (F.FechaInserto>=@DesdeReserva OR F.FechaModifico>=@DesdeReintento OR F.Id=@IdVista OR " + SqlFilaEnContencion + @") AND F.Anulado=0 AND F.IdResolucion<>@Borrador
                AND F.status_code='00' AND F.is_valid=1 AND F.EstadoNumeroReservado='A' AND F.uuid IS NOT NULL)" : "";
            // The company filter is added only when a company is known; the unbounded path has
            // none.
            string filtro = (empresa != null ? "F.IdEmpresa=@Empresa AND " : "")
                + "(F.IdCliente=@Cliente AND F.TotalNeto=@Total AND " + denegadaNoLista + aliasRaiz + extension + ")";
            // Also leaves out pending non-draft rows in state A whose evidence carries either
            // continuity origin marker, so they are not taken as sales in recovery.
            string filtroPendiente = "(F.IdCliente=@Cliente AND F.TotalNeto=@Total AND " + denegadaNoLista + @"
                AND NOT (ISNULL(F.status_code,'')='PENDIENTE' AND ISNULL(F.EstadoNumeroReservado,'')='A'
                    AND F.IdResolucion<>@Borrador AND (CHARINDEX('""origen"":""continuidad_f12""',F.RespuestaSoenac)>0
                        OR CHARINDEX('""origen"":""continuidad_f12_v80""',F.RespuestaSoenac)>0))" + aliasRaiz + ")";
            // Reservation analysis needs a company and either a family or a basket to compare
            // against.
            bool autorizacionPendiente = empresa != null && (raiz != null || canasta != null);
            // Tags each row: 1 for a reserved draft of the family or of the same basket inserted
            // recently, 3 for a pending row in the contention window, 2 for an accepted row, and 0
            // otherwise. Rows tagged 2 or 3 are kept out of the marked list.
            string reservaPendiente = autorizacionPendiente
                ? @"CASE WHEN F.IdEmpresa=@Empresa AND F.IdResolucion=@Borrador
                AND F.Anulado=0 AND F.NumeroReservado IS NOT NULL AND F.EstadoNumeroReservado IN('R','D') AND
                ((@Raiz IS NOT NULL AND (F.Id=@Raiz OR F.IdFacturaVentaOrigen=@Raiz)) OR
                 (@Canasta IS NOT NULL AND F.IdCliente=@Cliente AND F.TotalNeto=@Total
                  AND F.FechaInserto>=@DesdeReserva AND F.FechaInserto<=@Ahora)) THEN 1 "
                + (contencion != null ? @" WHEN F.IdResolucion<>@Borrador AND F.status_code='PENDIENTE' AND F.EstadoNumeroReservado='A' AND (" + SqlFilaEnContencion + @") THEN 3 " : "")
                + (buscarAceptadas ? @" WHEN F.IdResolucion<>@Borrador AND F.status_code='00' AND F.is_valid=1 THEN 2 " : "")
                + @" ELSE 0 END"
                : "0";
            string cabeceraFacturas = "dbo.FacturasVenta";

            // @DesdeReserva is the earlier of 15 minutes ago and today's midnight. At 00:05 that
            // is 23:50 of the previous day; at 10:00 it is midnight. The loop pages through ids
            // 128 at a time, collects every tagged row into @Pendientes, and stops after 101
            // marked matches, on a short page, or at the largest int id, which guards the +1
            // against overflow.
            string sql = @"
                DECLARE @Ahora datetime=GETDATE(), @DesdeReintento datetime, @DesdeReserva datetime;
                SET @DesdeReintento=DATEADD(minute,-@Minutos,@Ahora);
                SET @DesdeReserva=CASE WHEN @DesdeReintento<CONVERT(date,@Ahora) THEN @DesdeReintento ELSE CONVERT(date,@Ahora) END;
                DECLARE @Lote TABLE (Id int PRIMARY KEY, ConReserva tinyint NOT NULL);
                DECLARE @Pendientes TABLE (Id int PRIMARY KEY);
                DECLARE @Encontradas TABLE (Id int PRIMARY KEY);
                DECLARE @Desde int = -2147483648, @Ultimo int, @Filas int, @Faltan int = 101;
                WHILE @Faltan > 0
                BEGIN
                    DELETE FROM @Lote;
                    INSERT INTO @Lote (Id,ConReserva)
                        SELECT TOP (128) F.Id," + reservaPendiente + " FROM " + cabeceraFacturas + @" F
                        WHERE F.Id >= @Desde AND " + filtro + @" ORDER BY F.Id;
                    SET @Filas = @@ROWCOUNT;
                    IF @Filas = 0 BREAK;

                    INSERT INTO @Pendientes SELECT Id FROM @Lote WHERE ConReserva<>0;
                    INSERT INTO @Encontradas (Id)
                        SELECT TOP (@Faltan) F.Id FROM @Lote L
                        INNER LOOP JOIN " + cabeceraFacturas + @" F ON F.Id = L.Id
                        WHERE L.ConReserva NOT IN (2,3) AND " + SqlMarca("F") + @" AND " + filtroPendiente + @" ORDER BY F.Id;
                    SET @Faltan = @Faltan - @@ROWCOUNT;
                    SELECT @Ultimo = MAX(Id) FROM @Lote;
                    IF @Filas < 128 OR @Ultimo = 2147483647 BREAK;
                    SET @Desde = @Ultimo + 1;
                END;
                SELECT Id FROM @Encontradas ORDER BY Id;";
            // Appends the reservation result set and, when requested, the accepted result set;
            // both read the @Pendientes table filled by the loop.
            if (autorizacionPendiente) sql += SqlBorradorPendiente(buscarAceptadas, contencion != null);

            try
            {
                // With no contention, EnCurso becomes an empty array, which Dapper expands for the
                // IN list.
                var parametros = new
                {
                    Cliente = cliente, Total = total, Raiz = raiz, Empresa = empresa,
                    Canasta = canasta, IdVista = idAceptadaEnPantalla,
                    Minutos = MinutosParaReintento, HoraColision = contencion?.Hora,
                    IdColision = contencion?.UltimoId, EnCurso = contencion?.EnCurso ?? new int[0],
                    Borrador = Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador)
                };
                List<int> encontradas;
                // Without reservation analysis the batch has a single result set.
                if (!autorizacionPendiente)
                {
                    encontradas = conexion.Query<int>(sql, parametros,
                        commandTimeout: PlazoRestante(reloj, "buscar ventas en recuperación")).ToList();
                    reserva = null;
                    aceptadas = new List<Aceptada>();
                }
                else
                {
                    // Results must be read in the order the batch produces them: marked ids,
                    // reservation rows, then accepted rows only when that query was appended.
                    using (var multi = conexion.QueryMultiple(sql, parametros,
                        commandTimeout: PlazoRestante(reloj, "buscar ventas en recuperación")))
                    {
                        encontradas = multi.Read<int>().ToList();
                        // The union can return a reservation row or a contention row; both carry
                        // HAVING COUNT(*)>0, so no row gives null, and only the first row is used.
                        reserva = multi.Read<ReservaCoincidente>().FirstOrDefault();
                        aceptadas = buscarAceptadas ? multi.Read<Aceptada>().ToList() : new List<Aceptada>();
                    }
                }
                // Checked again after reading, so a result that arrived past the 12-second budget
                // is rejected instead of being used.
                PlazoRestante(reloj, "buscar ventas en recuperación");
                return encontradas;
            }
            catch (SqlException ex) when (ex.Number == -2)
            { throw new ConsultaPreviaAgotadaException("buscar ventas en recuperación", ex); }
        }

        private static string SqlBorradorPendiente(bool buscarAceptadas, bool huboContencion)
        {
            var sql = @"DECLARE @Iguales TABLE(Id int PRIMARY KEY);
                IF EXISTS(SELECT 1 FROM @Pendientes) BEGIN
                    DECLARE @Xml xml=CONVERT(xml,@Canasta);
                    DECLARE @Items TABLE(Tipo int,Producto int,Servicio int,Cantidad decimal(28,3),Veces bigint);
                    INSERT INTO @Items SELECT T,P,S,C,COUNT_BIG(*) FROM
                      (SELECT A.I.value('@t','int') T,A.I.value('@p','int') P,A.I.value('@s','int') S,
                        A.I.value('@c','decimal(28,3)') C FROM @Xml.nodes('/items/i') A(I)) X GROUP BY T,P,S,C;
                    INSERT INTO @Iguales SELECT F.Id FROM @Pendientes X JOIN FacturasVenta F ON F.Id=X.Id
                    WHERE F.IdEmpresa=@Empresa AND F.Anulado=0 AND
                        ((@Raiz IS NOT NULL AND (F.Id=@Raiz OR F.IdFacturaVentaOrigen=@Raiz)) OR
                        (@Canasta IS NOT NULL AND F.IdCliente=@Cliente AND F.TotalNeto=@Total
                        AND (F.FechaInserto BETWEEN @DesdeReserva AND @Ahora OR (F.IdResolucion<>@Borrador AND (F.FechaModifico>=@DesdeReintento OR F.Id=@IdVista OR (@HoraColision IS NOT NULL AND (F.Id IN @EnCurso OR
            (F.Id>@IdColision AND F.FechaInserto BETWEEN @HoraColision AND DATEADD(minute,@Minutos,@HoraColision)))))))
                        AND NOT EXISTS (SELECT Tipo,Producto,Servicio,Cantidad,Veces FROM @Items EXCEPT SELECT D.IdTipoItem,ISNULL(D.IdProducto,0),ISNULL(D.IdServicio,0),D.Cantidad,COUNT_BIG(*)
                FROM FacturasVentaDetalle D WHERE D.IdFacturaVenta=F.Id
                GROUP BY D.IdTipoItem,ISNULL(D.IdProducto,0),ISNULL(D.IdServicio,0),D.Cantidad) AND NOT EXISTS (SELECT D.IdTipoItem,ISNULL(D.IdProducto,0),ISNULL(D.IdServicio,0),D.Cantidad,COUNT_BIG(*)
                FROM FacturasVentaDetalle D WHERE D.IdFacturaVenta=F.Id
                GROUP BY D.IdTipoItem,ISNULL(D.IdProducto,0),ISNULL(D.IdServicio,0),D.Cantidad EXCEPT SELECT Tipo,Producto,Servicio,Cantidad,Veces FROM @Items)));
                END;
                DECLARE @Reservas TABLE(Id int PRIMARY KEY,Numero nvarchar(100),Fecha datetime,Raiz int);
                INSERT INTO @Reservas SELECT TOP(2) F.Id,F.Numero,F.FechaInserto,ISNULL(F.IdFacturaVentaOrigen,F.Id)
                    FROM @Iguales X JOIN FacturasVenta F ON F.Id=X.Id
                    JOIN ResolucionesFacturaVenta R ON R.IdEmpresa=F.IdEmpresa AND CONVERT(nvarchar(50),R.Id)=F.CorrelativoUnicoCarga AND R.Tipo IN(4,7)
                    WHERE F.IdEmpresa=@Empresa AND F.IdResolucion=@Borrador AND F.Anulado=0 AND F.NumeroReservado IS NOT NULL
                      AND F.EstadoNumeroReservado IN('R','D') ORDER BY F.Id;
                DECLARE @Otras TABLE(Id int PRIMARY KEY, Numero nvarchar(100));
                IF (SELECT COUNT(*) FROM @Reservas)=1 AND @Canasta IS NOT NULL
                    INSERT INTO @Otras SELECT TOP(2) F.Id,F.Numero FROM @Reservas B CROSS JOIN @Iguales I
                      JOIN FacturasVenta F ON F.Id=I.Id JOIN ResolucionesFacturaVenta R ON R.Id=F.IdResolucion AND R.IdEmpresa=F.IdEmpresa
                      WHERE F.IdEmpresa=@Empresa AND R.Tipo IN(4,7) AND F.Anulado=0 AND F.status_code='00'
                      AND F.is_valid=1 AND F.EstadoNumeroReservado='A' AND LEN(F.uuid)=96
                      AND F.uuid COLLATE Latin1_General_BIN2 NOT LIKE '%[^a-fA-F0-9]%' AND LEN(F.Numero)>0
                      AND F.Id>B.Id AND F.FechaInserto>=B.Fecha AND F.FechaInserto<=@Ahora
                      AND (F.IdFacturaVentaOrigen=B.Raiz OR (F.IdFacturaVentaOrigen IS NULL AND F.FechaInserto<=DATEADD(minute,@Minutos,B.Fecha)))
                      ORDER BY F.Id;
                SELECT CASE WHEN COUNT(*)=1 THEN MIN(Numero) END Numero, 0 AS DocumentoPendiente,
                    CASE WHEN COUNT(*)=1 AND MIN(Raiz)=@Raiz THEN 1 ELSE 0 END MismaRaiz,
                    (SELECT CASE WHEN COUNT(*)=1 THEN MIN(Id) END FROM @Otras) FacturaId,
                    (SELECT CASE WHEN COUNT(*)=1 THEN MIN(Numero) END FROM @Otras) Factura
                    FROM @Reservas HAVING COUNT(*)>0";
            // Reports a pending document from the contention window only when no reserved draft
            // was found; DocumentoPendiente is 1.
            if (huboContencion)
                sql += @" UNION ALL
                SELECT CASE WHEN COUNT(*)=1 THEN MIN(F.Numero) END, 1, 0, NULL, NULL
                FROM @Iguales X JOIN FacturasVenta F ON F.Id=X.Id
                JOIN ResolucionesFacturaVenta R ON R.Id=F.IdResolucion AND R.IdEmpresa=F.IdEmpresa AND R.Tipo IN(4,7)
                WHERE NOT EXISTS (SELECT 1 FROM @Reservas) AND F.IdEmpresa=@Empresa AND F.Anulado=0
                    AND F.IdResolucion<>@Borrador AND F.EstadoNumeroReservado='A' AND F.status_code='PENDIENTE'
                    AND LEN(F.Numero)>0 AND (" + SqlFilaEnContencion + ") HAVING COUNT(*)>0";
            // Ends the previous SELECT, so the common table expression that may follow starts a
            // new statement.
            sql += ";";
            // Evidence is blank for the screen and contention rows, which need no parsing, cut to
            // 300 characters for promoted rows, and kept whole up to 1 MiB otherwise. Larger
            // evidence becomes NULL and the row is dropped. The running total newest-first keeps
            // transfer under 1 MiB: rows of 600, 300 and 200 KiB add up to 600, 900 and 1100, so
            // the third is dropped unless it is the screen or contention row.
            if (buscarAceptadas)
                sql += @";WITH Trazas AS (
                SELECT F.Id,F.Numero,F.uuid AS Uuid,F.FechaInserto,
                    CASE WHEN " + SqlFilaEnContencion + @" THEN 1 ELSE 0 END DuranteContencion,
                    CASE WHEN F.Id=@IdVista OR (" + SqlFilaEnContencion + @") THEN N'' WHEN F.RespuestaSoenac LIKE N'A: promovido a %' THEN LEFT(F.RespuestaSoenac,300)
                         WHEN DATALENGTH(F.RespuestaSoenac)<=1048576 THEN F.RespuestaSoenac END AS Evidencia
                FROM @Iguales X JOIN FacturasVenta F ON F.Id=X.Id
                JOIN ResolucionesFacturaVenta R ON R.Id=F.IdResolucion AND R.IdEmpresa=F.IdEmpresa AND R.Tipo IN(4,7)
                WHERE F.IdEmpresa=@Empresa AND F.Anulado=0 AND F.EstadoNumeroReservado='A' AND F.status_code='00'
                    AND F.is_valid=1 AND LEN(F.uuid)=96 AND LEN(F.Numero)>0 AND F.uuid COLLATE Latin1_General_BIN2 NOT LIKE '%[^a-fA-F0-9]%'
                    AND (F.Id=@IdVista OR (" + SqlFilaEnContencion + @") OR F.RespuestaSoenac LIKE N'A: recuperación automática completada'+CHAR(10)+'%'
                      OR F.RespuestaSoenac LIKE N'A: recuperación completada'+CHAR(10)+'%'
                      OR F.RespuestaSoenac LIKE N'RECUPERACION_MISMO_NUMERO'+CHAR(10)+'%' OR F.RespuestaSoenac LIKE N'A: promovido a %')),
                Acumulado AS (SELECT *,SUM(DATALENGTH(Evidencia)) OVER(ORDER BY Id DESC ROWS UNBOUNDED PRECEDING) AS Bytes
                              FROM Trazas WHERE Evidencia IS NOT NULL)
                SELECT Id,Numero,Uuid,FechaInserto,Evidencia,@Ahora Ahora,DuranteContencion FROM Acumulado WHERE Bytes<=1048576 OR Id=@IdVista OR DuranteContencion=1 ORDER BY Id;";
            return sql;
        }

        /// <summary>
        /// Seconds left of the 12-second budget, rounded up and at least 1. For example, 3.4 s
        /// elapsed gives 8.6, so 9 is used as the command timeout; 12.1 s elapsed throws.
        /// </summary>
        private static int PlazoRestante(Stopwatch reloj, string etapa)
        {
            var restante = 12d - reloj.Elapsed.TotalSeconds;
            if (restante <= 0)
                throw new ConsultaPreviaAgotadaException(etapa,
                    new TimeoutException("Se agotó el plazo total de la búsqueda previa; no se aprobó una lista parcial."));
            return Math.Max(1, (int)Math.Ceiling(restante));
        }

        /// <summary>
        /// Uses its own short-lived connection and counts marked documents of the family: the root
        /// itself when it has no parent, or any of its children.
        /// </summary>
        public static bool FamiliaPendiente(int id)
        {
            using (var cn = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
                return cn.ExecuteScalar<int>(@"SELECT COUNT(*) FROM (SELECT ISNULL(IdFacturaVentaOrigen,Id) Raiz FROM FacturasVenta WHERE Id=@Id) R
                    CROSS APPLY (SELECT F.Id FROM FacturasVenta F
                            WHERE F.Id=R.Raiz AND F.IdFacturaVentaOrigen IS NULL AND " + SqlMarca("F") + @"
                        UNION ALL
                        SELECT F.Id FROM FacturasVenta F
                            WHERE F.IdFacturaVentaOrigen=R.Raiz AND " + SqlMarca("F") + ") X", new { Id = id }, commandTimeout: 12) > 0;
        }
        /// <summary>
        /// Same family search as FamiliaPendiente, but returns the lowest marked id with its
        /// trimmed number, or null when none is marked.
        /// </summary>
        public static DocumentoMarcado DocumentoFamiliaPendiente(int id)
        {
            using (var cn = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
                return cn.QueryFirstOrDefault<DocumentoMarcado>(@"SELECT TOP(1) X.Id,LTRIM(RTRIM(ISNULL(X.Numero,''))) Numero
                    FROM (SELECT ISNULL(IdFacturaVentaOrigen,Id) Raiz FROM FacturasVenta WHERE Id=@Id) R
                    CROSS APPLY (SELECT F.Id,F.Numero FROM FacturasVenta F
                            WHERE F.Id=R.Raiz AND F.IdFacturaVentaOrigen IS NULL AND " + SqlMarca("F") + @"
                        UNION ALL
                        SELECT F.Id,F.Numero FROM FacturasVenta F
                            WHERE F.IdFacturaVentaOrigen=R.Raiz AND " + SqlMarca("F") + @") X
                    ORDER BY X.Id", new { Id = id }, commandTimeout: 12);
        }

        /// <summary>
        /// A second call does nothing, because the connection is set to null. Locks are released in
        /// reverse order only while the connection is open. A failure is logged with its type name
        /// only, and the connection is still disposed, which ends the session and frees any lock
        /// left.
        /// </summary>
        public void Dispose()
        {
            if (conexion == null) return;
            try
            {
                for (int i = recursos.Count - 1; i >= 0; i--)
                    if (conexion.State == ConnectionState.Open)
                        conexion.Execute("EXEC sp_releaseapplock @Resource=@Recurso,@LockOwner='Session'",
                                         new { Recurso = recursos[i] }, commandTimeout: 5);
            }
            catch (Exception ex)
            {
                LogBradavel.Escribir("WARN", "Cerrar candado de recuperación: " + ex.GetType().Name);
            }
            finally
            {
                recursos.Clear();
                conexion.Dispose();
                conexion = null;
            }
        }

        /// <summary>
        /// Exclusive and without waiting. Returns false instead of throwing, records the name only
        /// on success, and lets each caller choose its own message.
        /// </summary>
        internal bool Tomar(string recurso)
        {
            int tomado = conexion.ExecuteScalar<int>(
                @"DECLARE @R INT; EXEC @R=sp_getapplock @Resource=@Recurso,
                @LockMode='Exclusive',@LockOwner='Session',@LockTimeout=0;SELECT @R;", new { Recurso = recurso }, commandTimeout: 5);
            if (tomado < 0) return false;
            recursos.Add(recurso);
            return true;
        }
    }
}
