/*
 * Decides whether the next number of an active sales numbering can be used for a new sale, asking
 * an external provider for that number's fiscal history before anything is reserved. Validar runs
 * the checks, and the later calls depend on the state it leaves in the instance. On success,
 * Reservar or ReservarPreparacion claim the checked number. If Validar defers instead,
 * ReservarPendiente or the deferred branch of ReservarPreparacion save the sale against the
 * counter. Numbers with unclear history are parked in the __BradavelNumerosLibres pool as 'I'
 * (under review), and numbers already accepted elsewhere are marked 'O'. Provider outages and rate
 * limits pause further queries through a process-wide table and the shared
 * PausaSolicitudesProveedor context.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Globalization;
using System.Threading;

namespace FacturacionWindows.Services
{
    /// <summary>Confirma el contador antes de preparar una venta y protege la respuesta real sin emitir copias.</summary>
    public sealed class ValidacionNumeroActualService
    {
        /// <summary>
        /// Adjusted connection string built once in the constructor, with pooling off, a 3 second
        /// connect timeout and a fixed application name.
        /// </summary>
        private readonly string conexion;
        private readonly int empresa, usuario;
        /// <summary>
        /// Id of the earlier sale this attempt continues, if any; when set, the instance never
        /// defers and never writes review rows.
        /// </summary>
        private readonly int? origen;
        /// <summary>
        /// Provider used for company validation and number history; when the caller supplies none,
        /// the default one is used and pauses become process-wide.
        /// </summary>
        private readonly IConsultaPendientesAutomatica proveedor;
        /// <summary>
        /// Session liveness check run by Comprobar before each step; a false result cancels the
        /// work.
        /// </summary>
        private readonly Func<bool> vigente;
        private readonly Func<DateTime> reloj;
        private readonly string contextoLimite;
        /// <summary>
        /// Snapshot set by Validar and read by the reserve methods; it is cleared at the start of
        /// each Validar, so a reserve call must follow a Validar for the same resolution id.
        /// </summary>
        private FacturacionWindows.Models.ResolucionFacturaVenta resolucionValidada;
        private Configuracion configuracionValidada;
        /// <summary>
        /// numeroValidado holds the number cleared for direct reservation; numeroEnRevision holds
        /// the number left under review, which is passed on to the pending reservation.
        /// </summary>
        private int? numeroValidado, numeroEnRevision;
        /// <summary>
        /// True only after a deferral with no origin sale; ReservarPendiente and the pending branch
        /// of ReservarPreparacion require it.
        /// </summary>
        private bool diferida;
        /// <summary>
        /// Pause deadlines shared by every instance in the process and keyed by server, database,
        /// company and user; all access is under a lock on this dictionary.
        /// </summary>
        private static readonly Dictionary<string, DateTime> pausas = new Dictionary<string, DateTime>();
        private readonly string clavePausa;
        /// <summary>
        /// Per-instance pause deadline, used instead of the shared table when clavePausa is null.
        /// </summary>
        private DateTime pausaInyectada;

        /// <summary>
        /// Prefix written into pool Detalle for numbers under review; FamiliaConNumeroRetenido
        /// finds those rows with LIKE on this prefix plus '%'.
        /// </summary>
        internal const string MarcaRevision = "Revisar disponibilidad fiscal: ";
        /// <summary>
        /// Begins with MarcaRevision, so the same LIKE search also matches rows written with this
        /// variant.
        /// </summary>
        internal const string MarcaContadorSinVenta = MarcaRevision + "contador sin venta asignada";

        public ValidacionNumeroActualService(string cadena, int idEmpresa, int idUsuario, int? idOrigen = null,
            IConsultaPendientesAutomatica consulta = null, Func<bool> contextoVigente = null)
            : this(cadena, idEmpresa, idUsuario, idOrigen, consulta, contextoVigente, () => DateTime.UtcNow)
        {
        }

        /// <summary>
        /// Testable constructor: the clock is injectable, and a null clock falls back to UTC now.
        /// </summary>
        public ValidacionNumeroActualService(string cadena, int idEmpresa, int idUsuario, int? idOrigen,
            IConsultaPendientesAutomatica consulta, Func<bool> contextoVigente, Func<DateTime> ahora)
        {
            // Rejects a blank connection string and non-positive company or user ids before
            // anything is stored.
            if (string.IsNullOrWhiteSpace(cadena) || idEmpresa <= 0 || idUsuario <= 0)
                throw new ArgumentException("Falta el contexto de facturación.");
            conexion = new SqlConnectionStringBuilder(cadena) { Pooling = false, ConnectTimeout = 3,
                ApplicationName = "Bradavel validacion numero actual" }.ConnectionString;
            empresa = idEmpresa; usuario = idUsuario; origen = idOrigen;
            // Null arguments fall back to defaults: the default provider, an always-true liveness
            // check and the UTC clock.
            proveedor = consulta ?? new RecuperacionPendientesAutomatica.ConsultaProveedor();
            vigente = contextoVigente ?? (() => true); reloj = ahora ?? (() => DateTime.UtcNow);
            // The shared rate-limit context is keyed on the adjusted connection string and the
            // company, so every user of the same company and database sees the same provider
            // limit.
            contextoLimite = PausaSolicitudesProveedor.Contexto(conexion, empresa);
            var b = new SqlConnectionStringBuilder(cadena);
            // clavePausa stays null when a provider is injected, which keeps the pause inside this
            // instance instead of the shared table.
            if (consulta == null) clavePausa = b.DataSource + "|" + b.InitialCatalog + "|" + empresa + "|" + usuario;
        }
        /// <summary>
        /// Raises OperationCanceledException for a cancelled token or an ended session, so callers
        /// handle both cases the same way.
        /// </summary>
        private void Comprobar(CancellationToken ct) { ct.ThrowIfCancellationRequested(); if (!vigente()) throw new OperationCanceledException("Terminó la sesión de facturación."); }

        /// <summary>
        /// Opens a new connection for each unit of work; because pooling is off, every call gets a
        /// fresh session.
        /// </summary>
        private SqlConnection Abrir(CancellationToken ct)
        {
            Comprobar(ct);
            var c = new SqlConnection(conexion);
            // Low deadlock priority makes this session the victim in a deadlock, and the 500 ms
            // lock timeout makes blocked statements fail fast. If the open or the SET fails, the
            // connection is disposed before the exception is rethrown.
            try { c.Open();Dapper.SqlMapper.Execute(c,"SET DEADLOCK_PRIORITY LOW;SET LOCK_TIMEOUT 500;",null,null,3,CommandType.Text);return c; }
            catch { c.Dispose(); throw; }
        }
        /// <summary>
        /// Loads the resolution only if it belongs to this company, has type 4 or 7, is active and
        /// today's server date lies between the issue date and the issue date plus DuracionMeses
        /// months, both ends inclusive. The prefix comes back trimmed, with null turned into an
        /// empty string.
        /// </summary>
        private FacturacionWindows.Models.ResolucionFacturaVenta LeerResolucion(SqlConnection c, int id)
        {
            var r = Dapper.SqlMapper.QuerySingleOrDefault<FacturacionWindows.Models.ResolucionFacturaVenta>(c,
                @"SELECT Id,IdEmpresa,Tipo,RTRIM(ISNULL(Prefijo,'')) Prefijo,
                NumeroInicial,NumeroFinal,NumeroActual,FechaExpedicion,DuracionMeses,Activo,resolution_id ResolutionIdDian
                FROM ResolucionesFacturaVenta WHERE Id=@Id AND IdEmpresa=@Empresa AND Tipo IN(4,7) AND Activo=1
                AND CONVERT(date,GETDATE()) BETWEEN CONVERT(date,FechaExpedicion)
                    AND CONVERT(date,DATEADD(MONTH,DuracionMeses,FechaExpedicion))",
                new { Id = id, Empresa = empresa }, commandTimeout: 3);
            // Any failed condition surfaces as one message, so the caller cannot tell an inactive
            // row from an expired or missing one.
            if (r == null) throw new InvalidOperationException("La numeración no está activa o vigente para esta empresa.");
            return r;
        }
        /// <summary>
        /// Reads token, identifier and tax id for the company, but only if the user is active and
        /// is either an employee of this company or the super administrator id. QuerySingle throws
        /// when no row matches.
        /// </summary>
        private Configuracion LeerConfiguracion(SqlConnection c)
        {
            var cfg = Dapper.SqlMapper.QuerySingle<Configuracion>(c,
                @"SELECT P.TokenSoenac Token,P.IdentificadorEmpresa Identificador,E.NumIdentidad Nit
                FROM ParametrosSistema P JOIN Empresas E ON E.Id=P.IdEmpresa WHERE P.IdEmpresa=@Empresa
                AND EXISTS(SELECT 1 FROM Usuarios U LEFT JOIN Empleados EM ON EM.Id=U.IdEmpleado
                    WHERE U.Id=@Usuario AND U.Activo=1 AND (EM.IdEmpresa=@Empresa OR U.Id=@Administrador))",
                new { Empresa = empresa, Usuario = usuario,
                    Administrador = Convert.ToInt32(Enumeradores.Usuarios.SUPERADMINISTRADOR) }, commandTimeout: 3);
            // The company's tax id and the configured identifier must agree after normalisation,
            // and an empty tax id is refused.
            if (SoloNit(cfg.Nit).Length == 0 || SoloNit(cfg.Nit) != SoloNit(cfg.Identificador))
                throw new InvalidOperationException("La identidad de la empresa no coincide.");
            return cfg;
        }
        /// <summary>
        /// Keeps only the digits before the first hyphen, so "900.123.456-7" becomes "900123456";
        /// null gives an empty string.
        /// </summary>
        private static string SoloNit(string s) { return new string((s ?? "").Split('-')[0].Where(char.IsDigit).ToArray()); }
        /// <summary>
        /// Builds a terminal result: neither PuedeContinuar nor PuedeDiferir is set, so callers
        /// stop with the message.
        /// </summary>
        private static ResultadoValidacionNumeroActual Detener(string mensaje, int ocupados)
        { return new ResultadoValidacionNumeroActual { Mensaje = mensaje, Ocupados = ocupados }; }

        /// <summary>
        /// With an origin sale, the result carries only the message and limit, and the instance
        /// state stays cleared. Without one, the resolution and configuration are stored, diferida
        /// is set and PuedeDiferir is returned, which enables ReservarPendiente.
        /// </summary>
        private ResultadoValidacionNumeroActual Diferir(FacturacionWindows.Models.ResolucionFacturaVenta r,
            Configuracion cfg, string mensaje, int ocupados, CancellationToken ct, int? limiteProveedorSegundos = null)
        {
            Comprobar(ct);
            if (origen.HasValue)
                return new ResultadoValidacionNumeroActual { Mensaje = mensaje, Ocupados = ocupados,
                    LimiteProveedorSegundos = limiteProveedorSegundos };
            resolucionValidada = r; configuracionValidada = cfg; diferida = true;
            return new ResultadoValidacionNumeroActual { PuedeDiferir = true, Mensaje = mensaje, Ocupados = ocupados,
                LimiteProveedorSegundos = limiteProveedorSegundos };
        }

        /// <summary>Asigna sin red el contador a una venta guardada como pendiente tras la validación local.</summary>
        public FacturacionWindows.Models.ResultadoReservaNumero ReservarPendiente(int idResolucion, int factura)
        {
            // Requires a prior deferral for the same resolution from an instance with no origin
            // sale; otherwise the pending save has nothing to build on.
            if (!diferida || origen.HasValue || resolucionValidada == null || resolucionValidada.Id != idResolucion)
                throw new InvalidOperationException("Falta la validación local de la venta pendiente.");
            using (var c = Abrir(CancellationToken.None))
            {
                // Re-reads the issuer on a fresh connection. Only tax id and identifier are
                // compared, so a changed token alone does not block the pending save.
                var cfg = LeerConfiguracion(c);
                if (cfg.Nit != configuracionValidada.Nit || cfg.Identificador != configuracionValidada.Identificador)
                    throw new InvalidOperationException("Cambió el emisor antes del guardado pendiente.");
                // Any number left under review by Validar is handed over, so the repository can
                // take it into account for this sale.
                return new FacturacionWindows.Repositories.SqlServerResolucionFacturaVentaRepository()
                    .ReservarContadorPendiente(c, resolucionValidada, factura, usuario, cfg.Nit, numeroEnRevision);
            }
        }

        /// <summary>
        /// Lists the exceptions treated as "provider unavailable". Only these lead to a deferral;
        /// any other exception propagates to the caller.
        /// </summary>
        private static bool ConsultaNoDisponible(Exception ex)
        {
            return ex is WebException || ex is IOException || ex is InvalidDataException || ex is Newtonsoft.Json.JsonException
                || ex is TimeoutException || ex is HttpRequestException;
        }
        public void PausarProveedor() { PausarProveedor(30); }
        /// <summary>
        /// Extends the pause by the given seconds from the injected clock; an existing later
        /// deadline is never shortened.
        /// </summary>
        private void PausarProveedor(int segundos)
        {
            var ahora = reloj(); var hasta = ahora.AddSeconds(segundos);
            lock (pausas)
            {
                // For an injected provider, only the instance deadline moves.
                if (clavePausa == null) { if (hasta > pausaInyectada) pausaInyectada = hasta; return; }
                // Removes expired entries first, so the shared table keeps only active pauses.
                foreach (var k in pausas.Where(p => p.Value <= ahora).Select(p => p.Key).ToArray()) pausas.Remove(k);
                if (!pausas.TryGetValue(clavePausa, out var actual) || hasta > actual) pausas[clavePausa] = hasta;
            }
        }
        /// <summary>
        /// Records the provider failure in both pause mechanisms before deferring. A limit read
        /// from the error goes to the shared context and also sets the local pause length; without
        /// one, the local pause is 30 seconds.
        /// </summary>
        private ResultadoValidacionNumeroActual DiferirPorProveedor(FacturacionWindows.Models.ResolucionFacturaVenta r, Configuracion cfg,
            string mensaje, int ocupados, CancellationToken ct, Exception error)
        {
            Comprobar(ct);
            // A WebException is captured first, so the limit read on the next line can come from
            // its response.
            var we = error as WebException; if (we != null) PausaSolicitudesProveedor.Capturar(we);
            var limite = PausaSolicitudesProveedor.Leer(error); if (limite.HasValue) PausaSolicitudesProveedor.Posponer(contextoLimite, limite.Value, reloj());
            PausarProveedor(limite ?? 30);
            return Diferir(r, cfg, mensaje, ocupados, ct, limite);
        }
        /// <summary>
        /// Reads the pause under the same lock used by PausarProveedor; a deadline equal to now
        /// counts as expired.
        /// </summary>
        private bool ProveedorEnPausa()
        {
            lock (pausas)
            {
                if (clavePausa == null) return reloj() < pausaInyectada;
                return pausas.TryGetValue(clavePausa, out var hasta) && reloj() < hasta;
            }
        }
        /// <summary>
        /// Checks candidate numbers in order. The company is validated once at the provider, and
        /// then up to 8 numbers are examined. The first outcome returns: a usable number, a stop,
        /// or a deferral. Numbers found accepted by another document are marked occupied and
        /// counted in Ocupados, and the loop moves on. facturaActual excludes the current sale from
        /// the prior-attempt search.
        /// </summary>
        public ResultadoValidacionNumeroActual Validar(int idResolucion, int? facturaActual = null, CancellationToken ct = default(CancellationToken))
        {
            // Clears all state from any earlier call, so a failed or deferred validation can never
            // leave an old number ready to reserve.
            numeroValidado = null;numeroEnRevision = null; resolucionValidada = null; diferida = false; int ocupados = 0;
            Configuracion cfg; FacturacionWindows.Models.ResolucionFacturaVenta r; int? bloqueo;
            using (var c = Abrir(ct))
            {
                cfg = LeerConfiguracion(c);
                r = LeerResolucion(c, idResolucion);
                // A retry of an existing sale is stopped if any sale in its family (same root
                // origin id) already holds a number under review.
                if (origen.HasValue && FamiliaConNumeroRetenido(c))
                    return Detener("Un intento anterior de esta venta conserva un número en revisión.", ocupados);
                // The shared provider limit is checked before the local pause, so the deferral can
                // report the remaining seconds.
                bloqueo = PausaSolicitudesProveedor.Restante(contextoLimite, reloj());
                if (bloqueo.HasValue)
                    return Diferir(r, cfg, "El proveedor pidió esperar antes de otra consulta.", ocupados, ct, bloqueo);
                if (ProveedorEnPausa())
                    return Diferir(r, cfg, "El proveedor está temporalmente sin respuesta.", ocupados, ct, null);
                // Confirms the company at the provider with the digits-only tax id; unavailability
                // defers, and other errors propagate.
                try { proveedor.ValidarEmpresa(SoloNit(cfg.Nit), cfg.Token, ct); }
                catch (Exception ex) when (ConsultaNoDisponible(ex))
                {
                    return DiferirPorProveedor(r, cfg, "El proveedor no pudo confirmar la numeración.", ocupados, ct, ex);
                }
                // Caps the walk at 8 candidates. Each round that marks a number occupied or finds
                // the counter moved goes on to the next round.
                for (int intento = 0; intento < 8; intento++)
                {
                    Comprobar(ct);
                    // Re-read every round, because other tills and the occupied marks move the
                    // counter.
                    r = LeerResolucion(c, idResolucion);
                    var proximo = new FacturacionWindows.Repositories.SqlServerResolucionFacturaVentaRepository().ObtenerProximoNumeroEnConexion(c, r.Id, r.Prefijo);
                    // Stops when no number comes back, the number falls outside [NumeroInicial,
                    // NumeroFinal], or a number whose source is not "L" arrives with
                    // ContadorSinNumerosEnRango set. For example, with range 1–500, a candidate of
                    // 501 stops here.
                    if (proximo == null || !proximo.Numero.HasValue || proximo.Numero.Value < r.NumeroInicial || proximo.Numero.Value > r.NumeroFinal
                        || (proximo.Fuente != "L" && proximo.ContadorSinNumerosEnRango))
                        return Detener("La numeración no tiene otro número disponible dentro de su rango.", ocupados);
                    int n = proximo.Numero.Value;
                    // Snapshot of the pool row for this number, if any. ProtegerParaRevision later
                    // updates that row only if it still matches this snapshot.
                    var bolsa = Dapper.SqlMapper.QuerySingleOrDefault<FilaBolsa>(c, @"SELECT Id,Estado,IdFacturaVentaOrigen OrigenFactura,FechaLibre
                        FROM __BradavelNumerosLibres WHERE IdResolucion=@R AND Numero=@N", new { R = r.Id, N = n }, commandTimeout: 3);
                    IList<Logica.RespuestaSoenacModel> historial;
                    // The document key is prefix plus the number in invariant digits, so prefix
                    // "AB" and number 125 are queried as "AB125".
                    try { historial = proveedor.Consultar(r.Prefijo + n.ToString(CultureInfo.InvariantCulture), cfg.Token, ct); }
                    catch (Exception ex) when (ConsultaNoDisponible(ex))
                    {
                        return DiferirPorProveedor(r, cfg, "No se recibió una respuesta documental concluyente.", ocupados, ct, ex);
                    }
                    Comprobar(ct);
                    // Resolution and issuer are re-read after the network call; any change in
                    // prefix, type, range, provider resolution id, tax id, token or identifier
                    // stops, because the answer may belong to another context.
                    var r2 = LeerResolucion(c, idResolucion); var cfg2 = LeerConfiguracion(c);
                    if (r2.Prefijo != r.Prefijo || r2.Tipo != r.Tipo || r2.NumeroInicial != r.NumeroInicial
                        || r2.NumeroFinal != r.NumeroFinal || r2.ResolutionIdDian != r.ResolutionIdDian
                        || cfg2.Nit != cfg.Nit || cfg2.Token != cfg.Token || cfg2.Identificador != cfg.Identificador)
                        return Detener("Cambió la empresa o la numeración durante la consulta.", ocupados);
                    // A null history is inconclusive, so the number is neither used nor protected.
                    if (historial == null) return Diferir(r, cfg, "No se obtuvo una respuesta concluyente para validar el número.", ocupados, ct);
                    if (historial.Count == 0)
                    {
                        // With no history, the number is used only if the counter still points at
                        // it. Otherwise the next round checks the new candidate.
                        var refreshed = new FacturacionWindows.Repositories.SqlServerResolucionFacturaVentaRepository().ObtenerProximoNumeroEnConexion(c, r.Id, r.Prefijo);
                        if (refreshed == null || refreshed.Numero != n) continue;
                        bool proteccionCompleta;
                        try { proteccionCompleta = HayIntentoAnterior(c, r, n, facturaActual); }
                        catch (HistorialExcedeLimiteException)
                        {
                            // Too many or too large prior attempts: the number is recorded as
                            // under review, and the pending save carries it forward.
                            numeroEnRevision = n;
                            return Diferir(r, cfg, "La revisión de intentos anteriores continuará fuera de caja.", ocupados, ct);
                        }
                        // Protects the number when its pool row is free ('L') but the origin sale
                        // already holds a provider payload, or when a local draft already tried
                        // this number.
                        if ((bolsa != null && bolsa.Estado == "L" && bolsa.OrigenFactura.HasValue && Dapper.SqlMapper.ExecuteScalar<int>(c,
                            "SELECT COUNT(*) FROM FacturasVenta WHERE Id=@Id AND IdEmpresa=@Empresa AND DATALENGTH(JsonSoenac)>0",
                            new { Id = bolsa.OrigenFactura, Empresa = empresa }, commandTimeout: 3) != 0) || proteccionCompleta)
                        {
                            ProtegerParaRevision(c, r, cfg, n, bolsa, ct);
                            return Diferir(r, cfg, "Hay un intento anterior con este número sin confirmar; se conserva protegido.", ocupados, ct);
                        }
                        Comprobar(ct);
                        // The only success path for an empty history; Reservar and
                        // ReservarPreparacion need these three values.
                        numeroValidado = n; resolucionValidada = r; configuracionValidada = cfg;
                        return new ResultadoValidacionNumeroActual { PuedeContinuar = true, Numero = n, Ocupados = ocupados };
                    }
                    // Keeps only valid production acceptances whose payload matches this
                    // resolution's document type, prefix and number.
                    var aceptadas = historial.Where(a => EsAceptacionPropia(a, r, n)).ToList();
                    // A number from source "L" with no own acceptance may be reused if its
                    // rejection history is proven conclusive.
                    if (aceptadas.Count == 0 && proximo.Fuente == "L" && LibreConRechazoConcluyente(c, r, n, historial))
                    {
                        Comprobar(ct);
                        numeroValidado = n; resolucionValidada = r; configuracionValidada = cfg;
                        return new ResultadoValidacionNumeroActual { PuedeContinuar = true, Numero = n, Ocupados = ocupados };
                    }
                    // No acceptance, several acceptances, or any valid entry that is not an own
                    // acceptance leaves the number ambiguous, so it is parked for review.
                    if (aceptadas.Count != 1 || historial.Any(a => a != null && a.is_valid == true && !EsAceptacionPropia(a, r, n)))
                    {
                        // True only when every entry is an invalid answer with no uuid, no number,
                        // no payload and no "already processed" signature. That condition,
                        // together with no pool row and no local attempt, picks the
                        // counter-without-sale marker.
                        bool sinDocumentoAjeno = historial.All(a => a != null && a.is_valid != true && string.IsNullOrWhiteSpace(a.uuid)
                            && string.IsNullOrWhiteSpace(a.number) && a.payload == null
                            && !FacturacionWindows.Utilidades.FirmaRespuestaSoenac.DiceNumeroYaProcesado(a));
                        ProtegerParaRevision(c, r, cfg, n, bolsa, ct, sinDocumentoAjeno);
                        return Diferir(r, cfg, "El número tiene historia fiscal pendiente de revisión.", ocupados, ct);
                    }
                    var a0 = aceptadas[0];
                    // For a retry, an acceptance that belongs to this sale's family means the
                    // document already exists, so no copy is issued.
                    if (EsDeLaFamilia(c, r, n, a0))
                        return Detener("Esta venta corresponde a un documento ya aceptado. Se revisará su registro sin emitir una copia.", ocupados);
                    // A false result means the pool row is already in use ('U'); the number is
                    // skipped without being counted.
                    if (!ProtegerOcupado(c, r, n, a0, cfg, ct)) continue;
                    ocupados++;
                }
                // After 8 rounds, the deferral uses fresh reads, because the rows may have changed
                // during the loop.
                var rFinal = LeerResolucion(c, idResolucion); var cfgFinal = LeerConfiguracion(c);
                return Diferir(rFinal, cfgFinal, "Se protegieron varios números aceptados; la siguiente consulta continuará en segundo plano.", ocupados, ct);
            }
        }

        private bool FamiliaConNumeroRetenido(SqlConnection c)
        {
            // A family is all sales sharing ISNULL(IdFacturaVentaOrigen, Id) with the origin sale.
            // Pool rows count when their state is 'I' and their Detalle starts with MarcaRevision.
            return Dapper.SqlMapper.ExecuteScalar<int>(c, @"SELECT COUNT(*) FROM __BradavelNumerosLibres NL
                JOIN FacturasVenta F ON F.Id=NL.IdFacturaVentaOrigen JOIN FacturasVenta O ON O.Id=@Origen
                WHERE O.IdEmpresa=@Empresa AND F.IdEmpresa=@Empresa AND ISNULL(F.IdFacturaVentaOrigen,F.Id)=ISNULL(O.IdFacturaVentaOrigen,O.Id)
                    AND NL.Estado='I' AND NL.Detalle LIKE @Marca",
                new { Origen = origen, Empresa = empresa, Marca = MarcaRevision + "%" }, commandTimeout: 3) != 0;
        }

        /// <summary>
        /// Parks number n as under review, inside a transaction that first locks the resolution row
        /// and checks that resolution, counter and issuer still match the values Validar read. If
        /// any differ, nothing is written. A retry with an origin sale returns before touching
        /// anything.
        /// </summary>
        private void ProtegerParaRevision(SqlConnection c, FacturacionWindows.Models.ResolucionFacturaVenta r,
            Configuracion cfg, int n, FilaBolsa anterior, CancellationToken ct, bool sinDocumentoAjeno = false)
        {
            Comprobar(ct);
            if (origen.HasValue) return;
            // Set before the write and even if the guarded SQL writes nothing, so a later pending
            // reservation still knows which number was in doubt.
            numeroEnRevision = n;
            // Without a pool row, the counter's sole local attempt is looked up: a positive id, 0
            // for none, or -1 when it cannot be told. With a pool row, the value is -1 and no
            // lookup runs.
            int intento = anterior == null ? IntentoDelContador(c, empresa, r.Id, r.Prefijo, n) : -1;
            // The counter-without-sale marker needs all three: no pool row, a lookup that found no
            // attempt, and no foreign document in the history.
            string detalle = anterior == null && intento == 0 && sinDocumentoAjeno ? MarcaContadorSinVenta : MarcaRevision;
            // XACT_ABORT rolls back the whole transaction on any error. With no snapshot row and
            // none present, a new 'I' row is inserted. Otherwise the update matches only the
            // snapshot row while it is still unused, in L, C or V, and unchanged in state,
            // FechaLibre and origin. If a row appeared after the snapshot, the Id=NULL filter
            // matches nothing, so that row is left as is. The marker is prepended and Detalle is
            // cut to 400 characters.
            Dapper.SqlMapper.Execute(c, @"SET XACT_ABORT ON; BEGIN TRAN;
                IF EXISTS(SELECT 1 FROM ResolucionesFacturaVenta WITH(UPDLOCK,ROWLOCK)
                    WHERE Id=@R AND IdEmpresa=@Empresa AND Tipo=@Tipo AND ISNULL(Prefijo,'')=@Prefijo AND Activo=1
                    AND NumeroInicial=@Inicial AND NumeroFinal=@Final AND NumeroActual=@Contador
                    AND ISNULL(resolution_id,-1)=ISNULL(@ResolucionDian,-1)
                    AND CONVERT(date,GETDATE()) BETWEEN CONVERT(date,FechaExpedicion)
                        AND CONVERT(date,DATEADD(MONTH,DuracionMeses,FechaExpedicion)))
                    AND EXISTS(SELECT 1 FROM ParametrosSistema P JOIN Empresas E ON E.Id=P.IdEmpresa
                        WHERE P.IdEmpresa=@Empresa AND E.NumIdentidad=@Nit AND P.IdentificadorEmpresa=@Identificador AND P.TokenSoenac=@Token)
                BEGIN
                    IF @Fila IS NULL AND NOT EXISTS(SELECT 1 FROM __BradavelNumerosLibres WITH(UPDLOCK,HOLDLOCK)
                        WHERE IdResolucion=@R AND Numero=@N)
                        INSERT __BradavelNumerosLibres(IdResolucion,Numero,Estado,Origen,Detalle,IdUsuarioLibero,IdFacturaVentaOrigen)
                        VALUES(@R,@N,'I','G',@Marca,@Usuario,@Intento);
                    ELSE
                        UPDATE __BradavelNumerosLibres SET Estado='I',Detalle=LEFT(@Marca+ISNULL(Detalle,''),400)
                        WHERE Id=@Fila AND IdResolucion=@R AND Numero=@N AND Estado=@Estado AND Estado IN('L','C','V')
                            AND IdFacturaVentaUso IS NULL AND FechaLibre=@FechaLibre
                            AND ISNULL(IdFacturaVentaOrigen,-1)=ISNULL(@Origen,-1);
                END
                COMMIT;", new { R = r.Id, Empresa = empresa, Tipo = r.Tipo, Prefijo = r.Prefijo, Inicial = r.NumeroInicial,
                    Final = r.NumeroFinal, Contador = r.NumeroActual, ResolucionDian = r.ResolutionIdDian,
                    Nit = cfg.Nit, Identificador = cfg.Identificador, Token = cfg.Token,
                    N = n, Fila = anterior == null ? (int?)null : anterior.Id,
                    Estado = anterior == null ? null : anterior.Estado,
                    Origen = anterior == null ? null : anterior.OrigenFactura,
                    FechaLibre = anterior == null ? (DateTime?)null : anterior.FechaLibre,
                    Marca = detalle, Usuario = usuario, Intento = intento > 0 ? (int?)intento : null }, commandTimeout: 3);
        }

        /// <summary>
        /// Finds the single draft that tried the given number for this resolution. It returns the
        /// draft id, 0 when no draft did, or -1 when the number is already issued or the drafts
        /// cannot be read unambiguously.
        /// </summary>
        internal static int IntentoDelContador(SqlConnection c, int empresa, int resolucion, string prefijo, int numero)
        {
            // Drafts are rows whose IdResolucion equals the Borrador value; their target
            // resolution id is stored as text in CorrelativoUnicoCarga.
            int borrador = Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador);
            var param = new { Empresa = empresa, R = resolucion, Prefijo = prefijo, N = numero,
                Cabecera = "{\"number\":" + numero.ToString(CultureInfo.InvariantCulture) + ",",
                Documento = prefijo + numero.ToString(CultureInfo.InvariantCulture), B = borrador };
            // An issued sale with this prefix and number in a type 4 or 7 resolution already owns
            // it, so -1.
            if (Dapper.SqlMapper.ExecuteScalar<int>(c, @"SELECT COUNT(*) FROM FacturasVenta F JOIN ResolucionesFacturaVenta R ON R.Id=F.IdResolucion
                WHERE F.IdEmpresa=@Empresa AND R.Tipo IN(4,7) AND F.Numero=@Documento", param, commandTimeout: 3) != 0) return -1;
            var filas = Dapper.SqlMapper.Query<Intento>(c, @"SELECT TOP(1001) F.Id,F.NumeroReservado Reserva,
                CASE WHEN COUNT(*) OVER()<=1000 AND SUM(CONVERT(bigint,ISNULL(DATALENGTH(F.JsonSoenac),0))
                    +CONVERT(bigint,ISNULL(DATALENGTH(F.RespuestaSoenac),0))) OVER()<=4194304 THEN ISNULL(F.JsonSoenac,'') END Json,
                CASE WHEN COUNT(*) OVER()<=1000 AND SUM(CONVERT(bigint,ISNULL(DATALENGTH(F.JsonSoenac),0))
                    +CONVERT(bigint,ISNULL(DATALENGTH(F.RespuestaSoenac),0))) OVER()<=4194304
                    AND " + CandadoRecuperacionVenta.SqlMarca("F") + @" THEN F.RespuestaSoenac END Evidencia
                FROM FacturasVenta F JOIN ResolucionesFacturaVenta R ON CONVERT(nvarchar(50),R.Id)=F.CorrelativoUnicoCarga
                CROSS APPLY(SELECT CHARINDEX(',',F.JsonSoenac,11) Coma) K
                WHERE F.IdEmpresa=@Empresa AND F.IdResolucion=@B AND R.IdEmpresa=@Empresa AND R.Tipo IN(4,7) AND ISNULL(R.Prefijo,'')=@Prefijo
                AND (F.NumeroReservado=@N OR " + CandadoRecuperacionVenta.SqlMarca("F") + @" OR (DATALENGTH(F.JsonSoenac)>0 AND NOT(
                    LEFT(F.JsonSoenac,10)='{""number"":' AND K.Coma BETWEEN 12 AND 20
                    AND SUBSTRING(F.JsonSoenac,11,1) BETWEEN '1' AND '9'
                    AND SUBSTRING(F.JsonSoenac,11,CASE WHEN K.Coma BETWEEN 12 AND 20 THEN K.Coma-11 ELSE 0 END) NOT LIKE '%[^0-9]%'
                    AND LEFT(F.JsonSoenac,K.Coma)<>@Cabecera AND CHARINDEX('""number""',F.JsonSoenac,11)=0
                    AND CHARINDEX('\u',F.JsonSoenac)=0)))", param, commandTimeout: 3).ToList();
            // Too many rows, or payloads blanked by the size cap, make the answer unknowable, so
            // -1.
            if (filas.Count > 1000 || filas.Any(f => f.Json == null)) return -1;
            int ganador = 0;
            foreach (var f in filas)
            {
                try
                {
                    // A draft matches when its reservation, its payload number, or the original or
                    // sent JSON stored in its evidence equals the number.
                    bool reserva = f.Reserva == numero;
                    if (f.Json.Length > 0)
                    {
                        // Strict parsing; any parse or conversion error in this loop is caught
                        // below and returns -1.
                        var jo = FacturacionWindows.Utilidades.ReglasRecuperacionBorrador.LeerEstricto(f.Json);
                        int? intentado = (int?)jo["number"];
                        // A payload without a positive number cannot be ruled out, so the whole
                        // lookup gives up with -1.
                        if (intentado == null || intentado <= 0) return -1;
                        reserva = reserva || intentado == numero;
                    }
                    if (!String.IsNullOrEmpty(f.Evidencia))
                    {
                        var ev = RecuperacionBorradorService.LeerEvidencia(f.Evidencia);
                        if (ev == null || !(ev["json_original"] is Newtonsoft.Json.Linq.JObject)) return -1;
                        reserva = reserva || (int?)ev["json_original"]["number"] == numero;
                        if (ev["json_enviado"] is Newtonsoft.Json.Linq.JObject)
                            reserva = reserva || (int?)ev["json_enviado"]["number"] == numero;
                    }
                    if (!reserva) continue;
                    // A second matching draft makes the owner ambiguous, so -1.
                    if (ganador != 0) return -1; ganador = f.Id;
                }
                catch (FormatException) { return -1; } catch (InvalidOperationException) { return -1; }
                catch (OverflowException) { return -1; } catch (ArgumentException) { return -1; }
            }
            return ganador;
        }
        /// <summary>
        /// Proves that every earlier attempt at this number ended in a definitive rejection, so the
        /// number may be reused. With propietario null, the pool row must be free and unused. With
        /// propietario set, the row must be in use by that sale. Any unreadable, oversized or
        /// unexpected draft returns false. protegerHistoria re-reads each matching draft under an
        /// update lock to confirm it has not changed.
        /// </summary>
        internal static bool HistorialRechazadoConcluyente(SqlConnection c, int empresa, int resolucion,
            string prefijo, int numero, int tipo, IList<Logica.RespuestaSoenacModel> entradas,
            int? propietario, bool protegerHistoria = false)
        {
            // Only positive numbers, types 4 and 7, and a non-empty provider history are eligible.
            if (entradas == null || entradas.Count == 0 || numero <= 0 || tipo != 4 && tipo != 7) return false;
            int borrador = Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador);
            var param = new { Empresa = empresa, R = resolucion, Prefijo = prefijo, N = numero, B = borrador,
                Documento = prefijo + numero.ToString(CultureInfo.InvariantCulture),
                Cabecera = "{\"number\":" + numero.ToString(CultureInfo.InvariantCulture) + "," };
            var bolsa = Dapper.SqlMapper.QuerySingleOrDefault<BolsaRechazada>(c, @"SELECT Estado,IdFacturaVentaUso Uso,IdFacturaVentaOrigen Origen
                FROM __BradavelNumerosLibres WHERE IdResolucion=@R AND Numero=@N", param, commandTimeout: 3);
            // The pool row must exist with an origin sale. Without an owner it must be 'L' with no
            // user sale; with an owner it must be 'U' and used by exactly that sale.
            if (bolsa == null || !bolsa.Origen.HasValue || (propietario == null ? bolsa.Estado != "L" || bolsa.Uso != null
                : bolsa.Estado != "U" || bolsa.Uso != propietario)) return false;
            if (Dapper.SqlMapper.ExecuteScalar<int>(c, @"SELECT COUNT(*) FROM FacturasVenta F JOIN ResolucionesFacturaVenta R ON R.Id=F.IdResolucion
                WHERE F.IdEmpresa=@Empresa AND R.Tipo IN(4,7) AND F.Numero=@Documento", param, commandTimeout: 3) != 0) return false;
            // Same draft selection as IntentoDelContador, but across every resolution sharing this
            // prefix, with both payload and evidence required and ordered by Id. Any row blanked
            // by the 1000-row or 4194304-byte cap fails the proof.
            var filas = Dapper.SqlMapper.Query<IntentoRechazado>(c, @"SELECT TOP(1001) F.Id,R.Id Resolucion,F.NumeroReservado Reserva,
                F.EstadoNumeroReservado Estado,F.status_code Status,F.is_valid Valida,F.uuid Uuid,
                CASE WHEN COUNT(*) OVER()<=1000 AND SUM(CONVERT(bigint,ISNULL(DATALENGTH(F.JsonSoenac),0))
                    +CONVERT(bigint,ISNULL(DATALENGTH(F.RespuestaSoenac),0))) OVER()<=4194304 THEN ISNULL(F.JsonSoenac,'') END Json,
                CASE WHEN COUNT(*) OVER()<=1000 AND SUM(CONVERT(bigint,ISNULL(DATALENGTH(F.JsonSoenac),0))
                    +CONVERT(bigint,ISNULL(DATALENGTH(F.RespuestaSoenac),0))) OVER()<=4194304 THEN ISNULL(F.RespuestaSoenac,'') END Evidencia
                FROM FacturasVenta F JOIN ResolucionesFacturaVenta R ON CONVERT(nvarchar(50),R.Id)=F.CorrelativoUnicoCarga
                CROSS APPLY(SELECT CHARINDEX(',',F.JsonSoenac,11) Coma) K
                WHERE F.IdEmpresa=@Empresa AND F.IdResolucion=@B AND R.IdEmpresa=@Empresa AND R.Tipo IN(4,7) AND ISNULL(R.Prefijo,'')=@Prefijo
                AND (F.NumeroReservado=@N OR " + CandadoRecuperacionVenta.SqlMarca("F") + @" OR (DATALENGTH(F.JsonSoenac)>0 AND NOT(
                    LEFT(F.JsonSoenac,10)='{""number"":' AND K.Coma BETWEEN 12 AND 20
                    AND SUBSTRING(F.JsonSoenac,11,1) BETWEEN '1' AND '9'
                    AND SUBSTRING(F.JsonSoenac,11,CASE WHEN K.Coma BETWEEN 12 AND 20 THEN K.Coma-11 ELSE 0 END) NOT LIKE '%[^0-9]%'
                    AND LEFT(F.JsonSoenac,K.Coma)<>@Cabecera AND CHARINDEX('""number""',F.JsonSoenac,11)=0
                    AND CHARINDEX('\u',F.JsonSoenac)=0))) ORDER BY F.Id", param, commandTimeout: 3).ToList();
            if (filas.Count == 0 || filas.Count > 1000 || filas.Any(f => f.Json == null || f.Evidencia == null)) return false;

            int rechazosPropios = 0, propio = 0; bool libre = false;
            foreach (var f in filas)
            {
                try
                {
                    // The payload must hold a plain positive integer string as its number;
                    // anything else ends the proof with false.
                    var jo = string.IsNullOrWhiteSpace(f.Json) ? null : FacturacionWindows.Utilidades.ReglasRecuperacionBorrador.LeerEstricto(f.Json);
                    if (jo == null || !Int32.TryParse((string)jo["number"], NumberStyles.None,
                        CultureInfo.InvariantCulture, out int intentado) || intentado <= 0) return false;
                    bool reserva = f.Reserva == numero || intentado == numero;
                    // Evidence fields are read only when the draft's evidence is recognised as
                    // recovery evidence.
                    bool cubierto = RecuperacionBorradorService.TieneEvidencia(f.Evidencia);
                    if (cubierto)
                    {
                        var ev = RecuperacionBorradorService.LeerEvidencia(f.Evidencia);
                        if (ev == null || !(ev["json_original"] is Newtonsoft.Json.Linq.JObject)) return false;
                        reserva = reserva || (int?)ev["json_original"]["number"] == numero;
                        if (ev["json_enviado"] is Newtonsoft.Json.Linq.JObject)
                            reserva = reserva || (int?)ev["json_enviado"]["number"] == numero;
                    }
                    if (!reserva) continue;
                    if (protegerHistoria)
                    {
                        // Locks the draft row and re-reads it; any difference from the first read
                        // means it changed in between, so the proof fails.
                        var actual = Dapper.SqlMapper.QuerySingleOrDefault<IntentoRechazado>(c, @"SELECT Id,@R Resolucion,NumeroReservado Reserva,
                            EstadoNumeroReservado Estado,status_code Status,is_valid Valida,uuid Uuid,
                            CASE WHEN CONVERT(bigint,ISNULL(DATALENGTH(JsonSoenac),0))+CONVERT(bigint,ISNULL(DATALENGTH(RespuestaSoenac),0))<=4194304
                                THEN ISNULL(JsonSoenac,'') END Json,
                            CASE WHEN CONVERT(bigint,ISNULL(DATALENGTH(JsonSoenac),0))+CONVERT(bigint,ISNULL(DATALENGTH(RespuestaSoenac),0))<=4194304
                                THEN ISNULL(RespuestaSoenac,'') END Evidencia
                            FROM FacturasVenta WITH(UPDLOCK,ROWLOCK) WHERE Id=@Id AND IdEmpresa=@Empresa
                                AND IdResolucion=@B AND CorrelativoUnicoCarga=CONVERT(nvarchar(50),@R)",
                            new { Id = f.Id, Empresa = empresa, B = borrador, R = f.Resolucion }, commandTimeout: 3);
                        if (actual == null || actual.Reserva != f.Reserva || actual.Estado != f.Estado
                            || actual.Status != f.Status || actual.Valida != f.Valida || actual.Uuid != f.Uuid
                            || actual.Json != f.Json || actual.Evidencia != f.Evidencia) return false;
                    }
                    // A draft from another resolution that tried this exact number and has no
                    // evidence, uuid or validity, no "00" status, and a type_document_id other
                    // than the one expected for this type fails the proof.
                    if (f.Resolucion != resolucion && !cubierto && intentado == numero
                        && string.IsNullOrWhiteSpace(f.Uuid) && f.Valida != true && f.Status != "00"
                        && (string)jo["type_document_id"] != (tipo == 4 ? "14" : "1")) return false;
                    bool propietaria = propietario != null && f.Id == propietario;
                    // The owner draft must hold the reservation for this number and be in state D,
                    // X or R.
                    if (propietaria && (f.Reserva != numero || f.Estado != "D" && f.Estado != "X" && f.Estado != "R")) return false;
                    if (!propietaria)
                    {
                        // Any other matching draft must be unreserved, in state L, with status
                        // "99" and is_valid false, and its own stored response must be a complete
                        // rejection.
                        if (f.Reserva == null && f.Estado == "L" && f.Status == "99" && f.Valida == false)
                        {
                            if (!RechazoLocalCompleto(f.Evidencia, prefijo, numero, tipo, f.Json)) return false;
                        }
                        else return false;
                        // The free pool row must point at one of these verified rejected drafts.
                        if (f.Id == bolsa.Origen.Value) libre = true;
                    }
                    // Counts drafts whose payload the supplied history rejects exactly; exactly
                    // one may match.
                    if (RechazosPropiosCompletos(entradas, prefijo, numero, tipo, f.Json))
                    {
                        rechazosPropios++; propio = f.Id;
                    }
                }
                catch (Newtonsoft.Json.JsonException) { return false; }
                catch (InvalidOperationException) { return false; }
                catch (ArgumentException) { return false; }
                catch (OverflowException) { return false; }
            }
            // Needs the free-row link, exactly one draft covered by the supplied rejections and,
            // with an owner, that draft to be the owner.
            return libre && rechazosPropios == 1 && (propietario == null || propio == propietario.Value);
        }
        private static bool RechazosPropiosCompletos(IEnumerable<Logica.RespuestaSoenacModel> entradas,
            string prefijo, int numero, int tipo, string json)
        {
            // Every entry must be a production answer (environment 1) of the class expected for
            // the type ("POS" for 4, "FE" or "Invoice" otherwise), a definitive rejection and an
            // exact match for the prefix, number and payload. An empty list is never complete.
            return entradas != null && entradas.Any() && entradas.All(a => a != null && a.type_environment_id == 1
                && (String.Equals(a.@class, tipo == 4 ? "POS" : "FE", StringComparison.OrdinalIgnoreCase)
                    || tipo != 4 && String.Equals(a.@class, "Invoice", StringComparison.OrdinalIgnoreCase))
                && FacturacionWindows.Utilidades.FirmaRespuestaSoenac.EsRechazoDefinitivo(a)
                && FacturacionWindows.Utilidades.ReglasRecuperacionBorrador.PayloadExacto(a, prefijo, numero, json));
        }

        private static bool RechazoLocalCompleto(string evidencia, string prefijo, int numero, int tipo, string json)
        {
            // Re-reads the provider response stored in the draft's evidence and applies the same
            // completeness test to it; an empty response fails.
            string respuesta = FacturacionWindows.Utilidades.DiagnosticoReserva.RespuestaCruda(evidencia);
            if (String.IsNullOrWhiteSpace(respuesta)) return false;
            var token = FacturacionWindows.Utilidades.ReglasRecuperacionBorrador.LeerTokenEstricto(respuesta);
            // A single response object is wrapped into an array, so one shape is handled below.
            var items = token is Newtonsoft.Json.Linq.JArray ? (Newtonsoft.Json.Linq.JArray)token
                : new Newtonsoft.Json.Linq.JArray(token);
            var entradas = new List<Logica.RespuestaSoenacModel>();
            foreach (var item in items)
            {
                // Any array element that is not an object makes the stored response unusable.
                if (!(item is Newtonsoft.Json.Linq.JObject)) return false;
                entradas.Add(item.ToObject<Logica.RespuestaSoenacModel>());
            }
            return RechazosPropiosCompletos(entradas, prefijo, numero, tipo, json);
        }

        internal static bool EsAceptacionPropia(Logica.RespuestaSoenacModel a, FacturacionWindows.Models.ResolucionFacturaVenta r, int n)
        {
            // Only valid answers with status "00", environment 1 and a uuid of 1–200 characters
            // can be an acceptance.
            if (a == null || a.is_valid != true || a.status_code != "00" || a.type_environment_id != 1
                || string.IsNullOrWhiteSpace(a.uuid) || a.uuid.Length > 200) return false;
            try
            {
                var payloadToken = a.payload ?? Newtonsoft.Json.Linq.JToken.FromObject(a.payload);
                // The payload may come as a JSON string, which is parsed strictly, or as an
                // object; other token kinds give null and fail.
                Newtonsoft.Json.Linq.JObject payload = payloadToken.Type == Newtonsoft.Json.Linq.JTokenType.String
                    ? FacturacionWindows.Utilidades.ReglasRecuperacionBorrador.LeerEstricto((string)payloadToken)
                    : payloadToken as Newtonsoft.Json.Linq.JObject;
                // The payload's document type must be the one expected for the resolution type.
                if (payload == null || (string)payload["type_document_id"] != (r.Tipo == 4 ? "14" : "1")) return false;
                return RecuperacionBorradorService.JsonAceptado(a, payload.ToString(Newtonsoft.Json.Formatting.None), null,
                    r.Prefijo, n) != null;
            }
            catch (ArgumentException) { return false; }
            catch (Newtonsoft.Json.JsonException) { return false; }
            catch (InvalidOperationException) { return false; }
        }

        /// <summary>
        /// Loads the drafts that may hold an earlier attempt at n. With familia set, it takes the
        /// root sale and its derived sales. Without it, it takes this resolution's drafts that are
        /// not annulled and not in state F or O. A draft in state L also qualifies when it carries
        /// the recovery mark or is not the origin of a free pool row for n. excluir leaves out the
        /// current sale.
        /// </summary>
        private List<Intento> LeerIntentos(SqlConnection c, FacturacionWindows.Models.ResolucionFacturaVenta r, int n, int? excluir, int? familia = null)
        {
            int borrador = Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador);
            string marca = CandadoRecuperacionVenta.SqlMarca("F");
            // The size cap counts evidence bytes only for marked rows, and only marked rows return
            // Evidencia.
            var filas = Dapper.SqlMapper.Query<Intento>(c, @"SELECT TOP(1001) Id,NumeroReservado Reserva,uuid Uuid,
                CASE WHEN COUNT(*) OVER()<=1000 AND SUM(CONVERT(bigint,ISNULL(DATALENGTH(JsonSoenac),0))
                     +CONVERT(bigint,CASE WHEN " + marca + @" THEN ISNULL(DATALENGTH(RespuestaSoenac),0) ELSE 0 END)) OVER()<=4194304 THEN JsonSoenac ELSE NULL END Json,
                CASE WHEN COUNT(*) OVER()<=1000 AND SUM(CONVERT(bigint,ISNULL(DATALENGTH(JsonSoenac),0))
                     +CONVERT(bigint,CASE WHEN " + marca + @" THEN ISNULL(DATALENGTH(RespuestaSoenac),0) ELSE 0 END)) OVER()<=4194304
                     AND (" + marca + @") THEN RespuestaSoenac ELSE NULL END Evidencia
                FROM FacturasVenta F WHERE IdEmpresa=@Empresa AND IdResolucion=@Borrador AND Id<>ISNULL(@Excluir,-1)
                AND DATALENGTH(JsonSoenac)>0 AND (
                    (@Familia IS NOT NULL AND (Id=@Familia OR IdFacturaVentaOrigen=@Familia))
                    OR (@Familia IS NULL AND CorrelativoUnicoCarga=CONVERT(nvarchar(50),@R) AND Anulado=0
                        AND ISNULL(EstadoNumeroReservado,'') NOT IN('F','O')
                        AND (ISNULL(EstadoNumeroReservado,'')<>'L' OR (" + marca + @") OR NOT EXISTS(
                            SELECT 1 FROM __BradavelNumerosLibres NL WHERE NL.IdResolucion=@R AND NL.Numero=@Numero
                            AND NL.Estado='L' AND NL.IdFacturaVentaOrigen=F.Id)))) ORDER BY Id",
                new { Empresa = empresa, Borrador = borrador, Excluir = excluir, R = r.Id, Numero = n, Familia = familia },
                buffered: true, commandTimeout: 3).ToList();
            // Over 1000 rows or a payload blanked by the cap raises
            // HistorialExcedeLimiteException, which Validar turns into a review deferral.
            if (filas.Count > 1000 || filas.Any(x => x.Json == null)) throw new HistorialExcedeLimiteException();
            return filas;
        }

        private bool HayIntentoAnterior(SqlConnection c, FacturacionWindows.Models.ResolucionFacturaVenta r, int n, int? excluir)
        {
            // Any draft reserved for n, or whose payload number equals n as text, counts as an
            // earlier attempt.
            foreach (var f in LeerIntentos(c, r, n, excluir))
            {
                if (f.Reserva == n) return true;
                // An unreadable payload cannot be ruled out, so it also counts as an earlier
                // attempt.
                try { if ((string)FacturacionWindows.Utilidades.ReglasRecuperacionBorrador.LeerEstricto(f.Json)["number"] == n.ToString(CultureInfo.InvariantCulture)) return true; }
                catch (Newtonsoft.Json.JsonException) { return true; }
                catch (InvalidOperationException) { return true; }
            }
            return false;
        }

        private bool EsDeLaFamilia(SqlConnection c, FacturacionWindows.Models.ResolucionFacturaVenta r, int n, Logica.RespuestaSoenacModel a)
        {
            // Only a retry of an existing sale can belong to a family.
            if (!origen.HasValue) return false;
            int? raiz = Dapper.SqlMapper.ExecuteScalar<int?>(c, "SELECT ISNULL(IdFacturaVentaOrigen,Id) FROM FacturasVenta WHERE Id=@Id AND IdEmpresa=@Empresa", new { Id = origen, Empresa = empresa }, commandTimeout: 3);
            // A missing origin sale is treated as family, so Validar stops rather than issuing a
            // document.
            if (raiz == null) return true;
            int borrador = Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador);
            // Matches when a family sale already holds this uuid, or when a non-draft,
            // non-annulled family sale has status "00" or "PENDIENTE".
            if (Dapper.SqlMapper.ExecuteScalar<int>(c, @"SELECT COUNT(*) FROM FacturasVenta WHERE IdEmpresa=@Empresa AND (Id=@Raiz OR IdFacturaVentaOrigen=@Raiz)
                AND (uuid=@Uuid OR (IdResolucion<>@Borrador AND Anulado=0 AND status_code IN('00','PENDIENTE')))",
                new { Empresa = empresa, Raiz = raiz, Uuid = a.uuid, Borrador = borrador }, commandTimeout: 3) > 0) return true;
            // Otherwise, any family draft whose payload or evidence matches the acceptance ties it
            // to this sale.
            return LeerIntentos(c, r, n, null, raiz).Any(f => RecuperacionBorradorService.JsonAceptado(a, f.Json, f.Evidencia, r.Prefijo, n) != null);
        }

        private bool LibreConRechazoConcluyente(SqlConnection c, FacturacionWindows.Models.ResolucionFacturaVenta r,
            int n, IList<Logica.RespuestaSoenacModel> entradas)
        {
            int borrador = Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador);
            // Looks for the draft that freed the number: a free pool row whose origin is an
            // unreserved state-L draft of this resolution, with 1–4194304 bytes of payload and no
            // recovery mark.
            var previa = Dapper.SqlMapper.QuerySingleOrDefault<Intento>(c, @"SELECT B.Id,B.JsonSoenac Json FROM __BradavelNumerosLibres NL
                JOIN FacturasVenta B ON B.Id=NL.IdFacturaVentaOrigen WHERE NL.IdResolucion=@R AND NL.Numero=@Numero AND NL.Estado='L'
                AND B.IdEmpresa=@Empresa AND B.IdResolucion=@Borrador AND B.NumeroReservado IS NULL AND B.EstadoNumeroReservado='L'
                AND B.CorrelativoUnicoCarga=CONVERT(nvarchar(50),@R) AND DATALENGTH(B.JsonSoenac) BETWEEN 1 AND 4194304
                AND NOT(" + CandadoRecuperacionVenta.SqlMarca("B") + ")",
                new { R = r.Id, Numero = n, Empresa = empresa, Borrador = borrador }, commandTimeout: 3);
            // && binds tighter than ||, so the first test is complete only when a previous draft
            // exists, every entry is a complete rejection of its payload, and IntentoDelContador
            // names that same draft. Otherwise the full ownerless proof in
            // HistorialRechazadoConcluyente decides.
            return previa != null && entradas.Count > 0 && entradas.All(a => a != null && a.type_environment_id == 1
                && (String.Equals(a.@class, r.Tipo == 4 ? "POS" : "FE", StringComparison.OrdinalIgnoreCase)
                    || r.Tipo != 4 && String.Equals(a.@class, "Invoice", StringComparison.OrdinalIgnoreCase))
                && FacturacionWindows.Utilidades.FirmaRespuestaSoenac.EsRechazoDefinitivo(a)
                && FacturacionWindows.Utilidades.ReglasRecuperacionBorrador.PayloadExacto(a, r.Prefijo, n, previa.Json))
                && IntentoDelContador(c, empresa, r.Id, r.Prefijo, n) == previa.Id
                || HistorialRechazadoConcluyente(c, empresa, r.Id, r.Prefijo, n, r.Tipo, entradas, null);
        }

        /// <summary>
        /// Marks number n as occupied ('O') because another document was accepted with it. The
        /// transaction locks the resolution and raises an error if resolution, range or issuer
        /// changed. That error is not a provider outage, so it propagates out of Validar.
        /// </summary>
        private bool ProtegerOcupado(SqlConnection c, FacturacionWindows.Models.ResolucionFacturaVenta r, int n, Logica.RespuestaSoenacModel a, Configuracion cfg, CancellationToken ct)
        {
            Comprobar(ct);
            var rows = Dapper.SqlMapper.ExecuteScalar<int>(c, @"SET XACT_ABORT ON;BEGIN TRAN;
                DECLARE @X int,@Estado char(1);
                SELECT @X=Id FROM ResolucionesFacturaVenta WITH(UPDLOCK,ROWLOCK) WHERE Id=@R AND IdEmpresa=@Empresa
                    AND ISNULL(Prefijo,'')=@Prefijo AND Tipo=@Tipo AND NumeroInicial=@Inicial AND NumeroFinal=@Final AND Activo=1
                    AND ISNULL(resolution_id,-1)=ISNULL(@ResolutionId,-1)
                    AND CONVERT(date,GETDATE()) BETWEEN CONVERT(date,FechaExpedicion) AND CONVERT(date,DATEADD(MONTH,DuracionMeses,FechaExpedicion));
                IF @X IS NULL OR @Numero NOT BETWEEN @Inicial AND @Final OR NOT EXISTS(
                    SELECT 1 FROM ParametrosSistema P JOIN Empresas E ON E.Id=P.IdEmpresa WHERE P.IdEmpresa=@Empresa
                    AND P.TokenSoenac=@Token AND P.IdentificadorEmpresa=@Identificador AND E.NumIdentidad=@Nit)
                BEGIN ROLLBACK;RAISERROR('Cambio el contexto o la numeracion durante la consulta.',16,1);RETURN;END
                SET @X=NULL;
                SELECT @X=Id,@Estado=Estado FROM __BradavelNumerosLibres WITH(UPDLOCK,HOLDLOCK) WHERE IdResolucion=@R AND Numero=@Numero;
                IF @Estado='U' BEGIN COMMIT;SELECT CAST(0 AS int);RETURN;END
                IF @X IS NULL INSERT __BradavelNumerosLibres(IdResolucion,Numero,Origen,Estado,IdUsuarioLibero,Detalle)
                    VALUES(@R,@Numero,'G','O',@Usuario,@Detalle);
                ELSE IF @Estado IN('L','C','V') UPDATE __BradavelNumerosLibres SET Estado='O',Detalle=LEFT(ISNULL(Detalle,'')+' | '+@Detalle,400) WHERE Id=@X;
                ELSE IF @Estado NOT IN('O','I') BEGIN ROLLBACK;RAISERROR('Estado del numero no reconocido.',16,1);RETURN;END
                COMMIT;SELECT CAST(1 AS int);", new { R = r.Id, Empresa = empresa, Prefijo = r.Prefijo,
                    Tipo = r.Tipo, Inicial = r.NumeroInicial, Final = r.NumeroFinal, Numero = n, ResolutionId = r.ResolutionIdDian,
                    Token = cfg.Token, Identificador = cfg.Identificador, Nit = cfg.Nit, Usuario = usuario,
                    Detalle = "O: aceptación 00 producción verificada al guardar; UUID " + a.uuid }, commandTimeout: 3);
            return rows == 1;
        }
        /// <summary>
        /// Claims the number for a prepared sale. After a deferral it takes the pending path with
        /// the stored evidence. Otherwise it tries the validated number up to 4 times,
        /// re-validating whenever another till took it first. If re-validation does not allow
        /// continuing, including a deferral, an InvalidOperationException is thrown, carrying any
        /// provider wait.
        /// </summary>
        internal FacturacionWindows.Models.ResultadoReservaNumero ReservarPreparacion(int idResolucion, int factura, string evidencia)
        {
            // The pending path needs a deferral for this resolution; only tax id and identifier
            // are re-checked before the repository call.
            if (diferida && resolucionValidada != null && resolucionValidada.Id == idResolucion && configuracionValidada != null)
            {
                using (var c = Abrir(CancellationToken.None))
                {
                    var cfg = LeerConfiguracion(c);
                    if (cfg.Nit != configuracionValidada.Nit || cfg.Identificador != configuracionValidada.Identificador)
                        throw new InvalidOperationException("Cambió el emisor de la preparación pendiente.");
                    PreparacionF12Service.Leer(evidencia, empresa, factura, idResolucion);
                    return new FacturacionWindows.Repositories.SqlServerResolucionFacturaVentaRepository()
                        .ReservarPreparacionPendiente(c, resolucionValidada, factura, usuario, cfg.Nit,
                            numeroEnRevision, evidencia);
                }
            }
            for (int i = 0; i < 4; i++)
            {
                Comprobar(CancellationToken.None);
                // Validar inside the loop resets the state, so this check runs on every round.
                if (!numeroValidado.HasValue || resolucionValidada == null
                    || resolucionValidada.Id != idResolucion)
                    throw new InvalidOperationException("Falta validar el número de la preparación.");
                FacturacionWindows.Models.ResultadoReservaNumero resultado;
                using (var c = Abrir(CancellationToken.None))
                {
                    PreparacionF12Service.Leer(evidencia, empresa, factura, idResolucion);
                    resultado = new FacturacionWindows.Repositories.SqlServerResolucionFacturaVentaRepository()
                        .ReservarPreparacionValidada(idResolucion, resolucionValidada.Prefijo, factura, usuario,
                            numeroValidado.Value, c, resolucionValidada, configuracionValidada.Nit, evidencia);
                    // Any result other than "number changed" is final and returned as is.
                    if (!resultado.CambioNumeroValidado) return resultado;
                }
                // The current sale is passed as facturaActual, so its own draft does not count as
                // an earlier attempt.
                var validado = Validar(idResolucion, factura);
                if (!validado.PuedeContinuar)
                {
                    var x = new InvalidOperationException(validado.Mensaje);
                    // A provider wait is attached to the exception, so the caller can honour it.
                    if (validado.LimiteProveedorSegundos != null)
                        PausaSolicitudesProveedor.Conservar(x, validado.LimiteProveedorSegundos.Value);
                    throw x;
                }
            }
            throw new InvalidOperationException("El número cambió entre cajas; la venta conserva su preparación.");
        }
        /// <summary>
        /// Claims the validated number for a sale, with up to 4 attempts. Each lost race leads to
        /// re-validation, either through the supplied delegate or through Validar, and the next
        /// round reserves whatever numeroValidado then holds.
        /// </summary>
        public FacturacionWindows.Models.ResultadoReservaNumero Reservar(int idResolucion, int factura, int? raiz,
            Func<ResultadoValidacionNumeroActual> revalidar = null)
        {
            for (int i = 0; i < 4; i++)
            {
                Comprobar(CancellationToken.None);
                if (!numeroValidado.HasValue || resolucionValidada == null || resolucionValidada.Id != idResolucion)
                    throw new InvalidOperationException("Falta comprobar el número actual de esta venta.");
                FacturacionWindows.Models.ResultadoReservaNumero resultado;
                using (var c = Abrir(CancellationToken.None))
                {
                    // The lock timeout is raised from 500 to 2500 ms for this session only, giving
                    // the reservation more time to wait for other tills.
                    Dapper.SqlMapper.Execute(c, "SET LOCK_TIMEOUT 2500;", commandTimeout: 3);
                    resultado = new FacturacionWindows.Repositories.SqlServerResolucionFacturaVentaRepository()
                        .ReservarNumeroValidado(idResolucion, resolucionValidada.Prefijo, factura, raiz, usuario,
                            numeroValidado.Value, c, resolucionValidada, configuracionValidada.Nit);
                }
                if (!resultado.CambioNumeroValidado) return resultado;
                // The current sale is passed to Validar, so its own draft is excluded from the
                // prior-attempt search.
                var estado = revalidar == null ? Validar(idResolucion, factura) : revalidar();
                // A deferral becomes DiferirVentaException, so the caller saves the sale as
                // pending instead of failing it.
                if (estado.PuedeDiferir)
                {
                    var d = new DiferirVentaException(estado.Mensaje);
                    if (estado.LimiteProveedorSegundos != null) PausaSolicitudesProveedor.Conservar(d, estado.LimiteProveedorSegundos.Value);
                    throw d;
                }
                if (!estado.PuedeContinuar)
                {
                    var x = new InvalidOperationException(estado.Mensaje);
                    if (estado.LimiteProveedorSegundos != null) PausaSolicitudesProveedor.Conservar(x, estado.LimiteProveedorSegundos.Value);
                    throw x;
                }
            }
            // After 4 lost races, a sale without an origin is switched to the deferred path by
            // setting diferida, which lets ReservarPendiente proceed with the stored resolution.
            if (!origen.HasValue && resolucionValidada != null && configuracionValidada != null)
            {
                diferida = true;
                throw new DiferirVentaException("Otras cajas tomaron los números consultados. La venta se guardará con el contador.");
            }
            // A retry of an existing sale cannot defer, so it ends with an error and the sale
            // stays a draft.
            throw new InvalidOperationException("El número cambió varias veces entre cajas. Se conserva la misma venta y su cobro como borrador, sin enviar.");
        }

        /// <summary>
        /// Snapshot of a pool row. Id, Estado, OrigenFactura and FechaLibre are the exact values
        /// that ProtegerParaRevision's guarded update must still find.
        /// </summary>
        private sealed class FilaBolsa { public int Id { get; set; } public int? OrigenFactura { get; set; } public string Estado { get; set; } public DateTime FechaLibre { get; set; } }
        /// <summary>
        /// Issuer values compared across reads to detect a change of company or credentials.
        /// </summary>
        private sealed class Configuracion { public string Token { get; set; } public string Nit { get; set; } public string Identificador { get; set; } }
        /// <summary>
        /// A draft row read for attempt analysis; Json or Evidencia is null when the query's size
        /// or row cap blanked it.
        /// </summary>
        private sealed class Intento { public int Id { get; set; } public int? Reserva { get; set; } public string Uuid { get; set; } public string Json { get; set; } public string Evidencia { get; set; } public long Bytes { get; set; } }
        /// <summary>
        /// A draft row with status fields, compared field by field against a locked re-read when
        /// protegerHistoria is set.
        /// </summary>
        private sealed class IntentoRechazado { public int Id { get; set; } public int Resolucion { get; set; } public int? Reserva { get; set; }
            public string Estado { get; set; } public string Status { get; set; } public bool? Valida { get; set; } public string Uuid { get; set; }
            public string Json { get; set; } public string Evidencia { get; set; } }
        private sealed class BolsaRechazada { public string Estado { get; set; } public int? Uso { get; set; } public int? Origen { get; set; } }
        /// <summary>
        /// Signals that the prior-attempt history was too large to read, which Validar turns into a
        /// deferral with the number under review.
        /// </summary>
        private sealed class HistorialExcedeLimiteException : InvalidOperationException
        { internal HistorialExcedeLimiteException() : base("Los intentos anteriores requieren una revisión adicional.") { } }
    }
}
