/*
 * Rebuilds and stores the outgoing JSON for a sales invoice draft that never reached the remote
 * service, keeping the same number. Three predicates sort a draft into the shapes that may be
 * rebuilt: never numbered, locally reserved without JSON, or numbered with a "not sent" response.
 * Preparar first reads the invoice, its lines, payments and related rows without a transaction and
 * fingerprints them through Huella and Lecturas. It then builds the document, opens a transaction,
 * locks and re-reads everything, and writes the JSON and an evidence mark only if nothing changed.
 * ComprobarSinCambios later re-checks that mark's fingerprint inside the caller's transaction.
 */
using Dapper;
using FacturacionWindows.Models;
using FacturacionWindows.Repositories;
using FacturacionWindows.Utilidades;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Text;

namespace FacturacionWindows.Services
{
    public static class ReconstruccionJsonVenta
    {
        /// <summary>
        /// Prefix that a locally reserved response must start with; the rest of the text must be a
        /// GUID in "N" form (32 hex digits, no hyphens).
        /// </summary>
        internal const string MarcaReservaLocal = "R|RESERVA_LOCAL_V76|http=0|";

        /// <summary>
        /// Returns false for null, for a wrong prefix, for a suffix that is not exactly an
        /// "N"-format GUID, and for Guid.Empty.
        /// </summary>
        private static bool ReservaLocalValida(string respuesta)
            => respuesta != null &&
               respuesta.StartsWith(MarcaReservaLocal, StringComparison.Ordinal) &&
               Guid.TryParseExact(
                   respuesta.Substring(MarcaReservaLocal.Length),
                   "N",
                   out Guid id) &&
               id != Guid.Empty;

        /// <summary>
        /// Accepts either of the two other shapes, or a third one: state "D" with a positive
        /// number, a blank (also whitespace-only) JSON, a response starting with the NO_ENVIADO
        /// prefix and no recovery evidence in it.
        /// </summary>
        public static bool EsCandidata(ReservaFacturaVenta f)
            => EsCandidataSinReserva(f) || EsReservaLocalSinJson(f) ||
               (f != null && !f.Anulado &&
                f.IdResolucion == 10104 &&
                string.IsNullOrWhiteSpace(f.JsonSoenac) &&
                string.IsNullOrEmpty(f.Uuid) && string.IsNullOrEmpty(f.StatusCode) &&
                f.NumeroReservado > 0 && f.EstadoNumeroReservado == "D" &&
                NoEnviado(f.RespuestaSoenac) &&
                !RecuperacionBorradorService.TieneEvidencia(f.RespuestaSoenac));

        /// <summary>
        /// Never-numbered shape: every number, state, JSON, response, status, uuid and origin field
        /// must be empty.
        /// </summary>
        public static bool EsCandidataSinReserva(ReservaFacturaVenta f)
            => f != null && !f.Anulado &&
               f.IdResolucion == 10104 &&
               !f.NumeroReservado.HasValue &&
               string.IsNullOrEmpty(f.EstadoNumeroReservado) &&
               string.IsNullOrEmpty(f.JsonSoenac) &&
               string.IsNullOrEmpty(f.RespuestaSoenac) &&
               string.IsNullOrEmpty(f.StatusCode) && string.IsNullOrEmpty(f.Uuid) &&
               !f.IdFacturaVentaOrigen.HasValue;

        /// <summary>
        /// Locally reserved shape: state "R" with a positive number, no origin invoice, no JSON,
        /// status or uuid, and a response that passes ReservaLocalValida.
        /// </summary>
        public static bool EsReservaLocalSinJson(ReservaFacturaVenta f)
            => f != null && !f.Anulado &&
               f.IdResolucion == 10104 &&
               f.NumeroReservado > 0 && f.EstadoNumeroReservado == "R" &&
               f.IdFacturaVentaOrigen == null &&
               string.IsNullOrEmpty(f.JsonSoenac) &&
               string.IsNullOrEmpty(f.StatusCode) && string.IsNullOrEmpty(f.Uuid) &&
               ReservaLocalValida(f.RespuestaSoenac);

        /// <summary>
        /// Ordinal prefix test, so case and culture never loosen the match; null gives false.
        /// </summary>
        private static bool NoEnviado(string respuesta)
            => respuesta != null &&
               respuesta.StartsWith("D|NO_ENVIADO|http=0|", StringComparison.Ordinal);

        /// <summary>
        /// Recognizes the mark written by Preparar. The "respuesta_anterior" value must agree with
        /// one of the three candidate shapes, and for the last two the matching "preparada_*" flag
        /// must be set. Missing keys cast to null, and null never equals true, so an incomplete
        /// mark is rejected.
        /// </summary>
        internal static bool EsReconstruida(JObject marca)
            => marca != null &&
               (bool?)marca["reconstruido_no_enviado"] == true &&
               (NoEnviado((string)marca["respuesta_anterior"]) ||
                ((bool?)marca["preparada_sin_reserva"] == true &&
                 string.IsNullOrEmpty((string)marca["respuesta_anterior"])) ||
                ((bool?)marca["preparada_reserva_local"] == true &&
                 ReservaLocalValida((string)marca["respuesta_anterior"])));

        /// <summary>
        /// Extracts the JSON mark from a stored response and applies the same check.
        /// </summary>
        public static bool EsReconstruida(string respuesta)
            => EsReconstruida(RecuperacionBorradorService.LeerEvidencia(respuesta));

        private static DataTable Leer(SqlConnection c, SqlTransaction t, string sql,
            int id, int empresa, bool permitirVacia = false)
        {
            using (var cmd = new SqlCommand(sql, c, t))
            {
                cmd.CommandTimeout = 12;
                cmd.Parameters.Add("@Id", SqlDbType.Int).Value = id;
                cmd.Parameters.Add("@Empresa", SqlDbType.Int).Value = empresa;
                var tabla = new DataTable();
                using (var r = cmd.ExecuteReader()) tabla.Load(r);
                if ((!permitirVacia && tabla.Rows.Count == 0) || tabla.Rows.Count > 1000)
                    throw new InvalidOperationException(
                        "Los datos guardados requieren revisión de soporte.");
                return tabla;
            }
        }

        /// <summary>
        /// Produces a SHA-256 fingerprint of the invoice header, its lines, the payments linked
        /// through IdFactura or IdFacturaApartado, and those payments' details. When a transaction
        /// is passed, the UPDLOCK hints keep these rows locked until it ends.
        /// </summary>
        private static string Huella(SqlConnection c, int id, int empresa,
            SqlTransaction t = null)
        {
            using (var ds = new DataSet("Venta"))
            {
                var cabecera = Leer(c, t,
                    "SELECT TOP(2) * FROM FacturasVenta " +
                    "WHERE Id=@Id AND IdEmpresa=@Empresa", id, empresa);
                // Drops the columns that Preparar itself rewrites. This lets the fingerprint
                // stored in the mark still match after the JSON, response and modification stamp
                // are updated.
                foreach (string campo in new[] {
                    "JsonSoenac", "RespuestaSoenac",
                    "FechaModifico", "IdUsuarioModifico"
                }) cabecera.Columns.Remove(campo);
                ds.Tables.Add(cabecera);
                cabecera.TableName = "Cabecera";
                DataTable det = Leer(c, t,
                    "SELECT TOP(1001) * FROM FacturasVentaDetalle WITH(UPDLOCK,ROWLOCK) " +
                    "WHERE IdFacturaVenta=@Id ORDER BY Id", id, empresa);
                ds.Tables.Add(det); det.TableName = "Detalle";
                // permitirVacia is true here because an invoice may have no payment rows.
                DataTable ci = Leer(c, t,
                    "SELECT TOP(1001) * FROM CI WITH(UPDLOCK,ROWLOCK) WHERE IdFactura=@Id " +
                    "OR IdFacturaApartado=@Id ORDER BY Id", id, empresa, true);
                ds.Tables.Add(ci); ci.TableName = "Cobros";
                DataTable cid = Leer(c, t,
                    "SELECT TOP(1001) * FROM CIDetalle WITH(UPDLOCK,ROWLOCK) WHERE " +
                    "IdFactura=@Id OR IdCI IN(SELECT Id FROM CI WITH(UPDLOCK,ROWLOCK) " +
                    "WHERE IdFactura=@Id OR IdFacturaApartado=@Id) ORDER BY Id",
                    id, empresa, true);
                ds.Tables.Add(cid); cid.TableName = "DetalleCobros";
                using (var sw = new System.IO.StringWriter(CultureInfo.InvariantCulture))
                using (var sha = System.Security.Cryptography.SHA256.Create())
                {
                    // Writing the schema too makes column types and names part of the fingerprint,
                    // not just the values.
                    ds.WriteXml(sw, XmlWriteMode.WriteSchema);
                    string xml = sw.ToString();
                    // The limit is 4 × 1024 × 1024 = 4,194,304 characters of XML.
                    if (xml.Length > 4 * 1024 * 1024)
                        throw new InvalidOperationException(
                            "La venta excede el límite de revisión automática.");
                    // BitConverter yields "AB-CD-…"; removing the hyphens leaves 64 uppercase hex
                    // characters.
                    return BitConverter.ToString(sha.ComputeHash(
                        Encoding.UTF8.GetBytes(xml))).Replace("-", "");
                }
            }
        }
        /// <summary>
        /// Used later inside a caller's transaction, which is required. It first takes an exclusive
        /// row lock on the invoice so no writer can slip in between the check and the caller's next
        /// steps. It then requires a valid mark whose stored fingerprint equals a fresh one taken
        /// in the same transaction.
        /// </summary>
        internal static void ComprobarSinCambios(SqlConnection c, int id,
            JObject marca, SqlTransaction transaction)
        {
            // Uses the profile company, then the global company, then 0.
            int empresa = VariablesGlobales.IdEmpresaPerfil ??
                          VariablesGlobales.IdEmpresa ?? 0;
            if (transaction == null)
                throw new InvalidOperationException(
                    "Falta la transacción de reclamo.");
            c.Execute(
                "SELECT Id FROM FacturasVenta WITH(XLOCK,ROWLOCK) " +
                "WHERE Id=@Id AND IdEmpresa=@Empresa",
                new { Id = id, Empresa = empresa }, transaction, commandTimeout: 12);
            if (!EsReconstruida(marca) ||
                (string)marca["huella_venta"] != Huella(c, id, empresa, transaction))
                throw new InvalidOperationException(
                    "La venta o su cobro cambiaron durante la revisión; no se enviará el documento reconstruido.");
        }

        /// <summary>
        /// Reads and checks everything without a transaction, then repeats the critical checks
        /// under locks before any write. On every failure it throws, and the transaction is
        /// disposed without commit.
        /// </summary>
        public static ReservaFacturaVenta Preparar(ReservaFacturaVenta leida)
        {
            if (!EsCandidata(leida))
                throw new InvalidOperationException(
                    "El borrador no acredita un fallo previo al envío.");
            int empresa = VariablesGlobales.IdEmpresaPerfil ?? VariablesGlobales.IdEmpresa ?? 0;
            // CorrelativoUnicoCarga must parse as an integer; that value is used as the resolution
            // id for every following query.
            if (empresa <= 0 || !int.TryParse(leida.CorrelativoUnicoCarga, out int resId))
                throw new InvalidOperationException(
                    "No se identificó la empresa o numeración original.");
            // When both flags are false, the draft is the "D"/NO_ENVIADO shape accepted by
            // EsCandidata.
            bool sinReserva = EsCandidataSinReserva(leida);
            bool reservaLocal = EsReservaLocalSinJson(leida);

            // The lock object owns the connection; all reads and the transaction below run on it.
            using (var candado = CandadoRecuperacionVenta.AbrirRecuperacion(leida.IdCliente, leida.Id))
            {
            SqlConnection c = candado.Conexion;
            SqlTransaction transaction = null;
            try
            {
            // Records each read with its hash, so the same queries can be re-run and compared once
            // the transaction holds locks.
            var lecturas = new Lecturas();
            // First fingerprint, taken without locks; it is compared at the transaction step.
            string huella = Huella(c, leida.Id, empresa);
            var doc = new DatosDocumentoVenta();
            doc.Resolucion = lecturas.Leer(c,
                "SELECT TOP(2) * FROM ResolucionesFacturaVenta WITH(UPDLOCK,ROWLOCK) WHERE Id=@Id AND IdEmpresa=@Empresa",
                resId, empresa);
            // Any pool history for the reserved number stops the two reserved paths. The
            // never-numbered path skips this check here and checks number n inside the transaction
            // instead.
            var historia = c.Query<int>(
                "SELECT IdFacturaVentaUso FROM __BradavelNumerosLibres WITH(UPDLOCK,ROWLOCK) " +
                "WHERE IdResolucion=@R AND Numero=@N",
                new { R = resId, N = leida.NumeroReservado }, commandTimeout: 12).ToList();
            if (!sinReserva && historia.Count > 0)
                throw new InvalidOperationException(
                    "El número tiene historia en la bolsa; requiere comparación de soporte.");
            doc.Factura = lecturas.Leer(c,
                "SELECT TOP(2) * FROM FacturasVenta WITH(UPDLOCK,ROWLOCK) WHERE Id=@Id AND IdEmpresa=@Empresa",
                leida.Id, empresa);
            DataRow fr = doc.Factura.Rows[0], rr = doc.Resolucion.Rows[0];
            // The row must still match the draft that was read, field by field. Convert.ToString
            // turns DBNull into "", which is why a null response in the draft is compared as "".
            if (!string.IsNullOrWhiteSpace(Convert.ToString(fr["JsonSoenac"])) ||
                Convert.ToString(fr["RespuestaSoenac"]) != (leida.RespuestaSoenac ?? "") ||
                Convert.ToDateTime(fr["FechaModifico"]) != leida.FechaModifico ||
                Convert.ToInt32(fr["IdCliente"]) != leida.IdCliente ||
                Convert.ToInt32(fr["IdResolucion"]) != leida.IdResolucion ||
                Convert.ToBoolean(fr["Anulado"]) ||
                Convert.ToString(fr["uuid"]) != "" ||
                Convert.ToString(fr["status_code"]) != "" ||
                (fr["is_valid"] != DBNull.Value && Convert.ToBoolean(fr["is_valid"])) ||
                (!sinReserva &&
                 (Convert.ToString(fr["EstadoNumeroReservado"]) != (reservaLocal ? "R" : "D") ||
                  Convert.ToInt32(fr["NumeroReservado"]) != leida.NumeroReservado)) ||
                (sinReserva && (fr["NumeroReservado"] != DBNull.Value ||
                                Convert.ToString(fr["EstadoNumeroReservado"]) != "" ||
                                fr["IdFacturaVentaOrigen"] != DBNull.Value)) ||
                Convert.ToString(fr["CorrelativoUnicoCarga"]) != leida.CorrelativoUnicoCarga)
                throw new InvalidOperationException("La venta cambió; consulte de nuevo antes de recuperarla.");

            // The never-numbered path takes the counter's next number; the others reuse the
            // reserved one. The resolution must be type 4 or 7, active, and n must lie between
            // NumeroInicial and NumeroFinal. For example, with a range of 1 to 5000, n = 5001 is
            // rejected.
            int tipo = Convert.ToInt32(rr["Tipo"]);
            int n = sinReserva ? Convert.ToInt32(rr["NumeroActual"]) : leida.NumeroReservado.Value;
            if (!((tipo == 4 || tipo == 7)
                  && Convert.ToBoolean(rr["Activo"]) && n >= Convert.ToInt32(rr["NumeroInicial"]))
                || n > Convert.ToInt32(rr["NumeroFinal"]))
                throw new InvalidOperationException(
                    "La reserva no corresponde a una numeración electrónica válida.");
            // Today's date comes from the database server. If today is day D, sale dates from D−6
            // through D pass. The resolution must be issued on or before the sale date, and issue
            // date plus DuracionMeses must not fall before today.
            DateTime fechaVenta = Convert.ToDateTime(fr["Fecha"]), hoy = c.ExecuteScalar<DateTime>(
                "SELECT CONVERT(date,GETDATE())");
            if (fechaVenta.Date > hoy || fechaVenta.Date < hoy.AddDays(-6) ||
                rr["FechaExpedicion"] == DBNull.Value || rr["DuracionMeses"] == DBNull.Value ||
                Convert.ToDateTime(rr["FechaExpedicion"]).Date > fechaVenta.Date ||
                Convert.ToDateTime(rr["FechaExpedicion"]).AddMonths(
                    Convert.ToInt32(rr["DuracionMeses"])).Date < hoy)
                throw new InvalidOperationException(
                    "La fecha o vigencia original requiere revisión de soporte.");
            // The family root is the origin invoice or, if there is none, this invoice; the SQL
            // maps every row to its root with ISNULL(IdFacturaVentaOrigen,Id).
            int raiz = fr["IdFacturaVentaOrigen"] == DBNull.Value ? leida.Id : Convert.ToInt32(fr["IdFacturaVentaOrigen"]);
            // Blocks on any other row in the same family, with the same correlativo and number, or
            // with the same resolution and document number. The document number is the prefix plus
            // n, so "ABC" and 120 give "ABC120".
            if (c.ExecuteScalar<int>(
                "SELECT COUNT(*) FROM FacturasVenta WHERE Id<>@Id AND IdEmpresa=@Empresa " +
                "AND (ISNULL(IdFacturaVentaOrigen,Id)=@Raiz OR (CorrelativoUnicoCarga=@Correlativo AND NumeroReservado=@Numero) " +
                "OR (IdResolucion=@Resolucion AND Numero=@Documento))",
                new
                {
                    Id = leida.Id,
                    Empresa = empresa,
                    Raiz = raiz,
                    Correlativo = leida.CorrelativoUnicoCarga,
                    Numero = n,
                    Resolucion = resId,
                    Documento = Convert.ToString(rr["Prefijo"]) + n
                }, commandTimeout: 12) > 0)
                throw new InvalidOperationException(
                    "Existe otra fila de la familia o del número; requiere comparación.");
            // Product or service names and codes are joined in; the code is chosen by IdTipoItem 1
            // or 2, and any other type gives a null code.
            doc.Detalle = lecturas.Leer(c,
                "SELECT TOP(1001) D.*,P.Nombre AS Producto,S.Nombre AS Servicio,\n" +
                "CASE WHEN D.IdTipoItem=1 THEN P.Codigo WHEN D.IdTipoItem=2 THEN S.Codigo END AS CodigoProductoServicio\n" +
                "FROM FacturasVentaDetalle D WITH(UPDLOCK,ROWLOCK) LEFT JOIN Productos P WITH(HOLDLOCK,ROWLOCK) ON P.Id=D.IdProducto\n" +
                "LEFT JOIN Servicios S WITH(HOLDLOCK,ROWLOCK) ON S.Id=D.IdServicio WHERE D.IdFacturaVenta=@Id ORDER BY D.Id",
                leida.Id, empresa);
            // Uses the company name when non-empty; otherwise it uses the trimmed given names and
            // surnames.
            doc.Cliente = lecturas.Leer(c,
                "SELECT TOP(2) *,COALESCE(NULLIF(RazonSocial,''),LTRIM(RTRIM(ISNULL(Nombres,'')+' '+ISNULL(Apellidos,'')))) AS NombresApellidosNombreComercialRazonSocial\n" +
                "FROM Clientes WITH(HOLDLOCK,ROWLOCK) WHERE Id=@Id AND IdEmpresa=@Empresa", leida.IdCliente, empresa);
            // Passes 0 as the id because this query uses only @Empresa.
            doc.Empresa = lecturas.Leer(c,
                "SELECT TOP(2) * FROM Empresas WITH(HOLDLOCK,ROWLOCK) WHERE Id=@Empresa", 0, empresa);
            doc.CiudadCliente = lecturas.Leer(c,
                "SELECT TOP(2) * FROM Ciudades WHERE Id=@Id",
                Convert.ToInt32(doc.Cliente.Rows[0]["IdCiudad"]), empresa);
            doc.CiudadEmpresa = lecturas.Leer(c,
                "SELECT TOP(2) * FROM Ciudades WHERE Id=@Id",
                Convert.ToInt32(doc.Empresa.Rows[0]["IdCiudad"]), empresa);
            doc.Parametros = lecturas.Leer(c,
                "SELECT TOP(2) * FROM ParametrosSistema WITH(HOLDLOCK,ROWLOCK) WHERE IdEmpresa=@Empresa",
                0, empresa);
            // Leer rejects only an empty result, so a second parameters row (TOP(2)) is caught
            // here.
            if (doc.Parametros.Rows.Count != 1)
                throw new InvalidOperationException(
                    "La configuración de la empresa es ambigua; requiere revisión de soporte.");
            // With payment form 1, there must be exactly one non-voided payment, equal to
            // TotalAPagar. One payment of 50000 against a total of 50000 passes; two payments of
            // 25000 fail.
            var cobros = c.Query<decimal>(
                "SELECT Total FROM CI WITH(UPDLOCK,ROWLOCK) WHERE IdFactura=@Id AND Anulado=0",
                new { Id = leida.Id }, commandTimeout: 12).ToList();
            if (Convert.ToInt32(fr["IdFormaPago"]) == 1 &&
                (cobros.Count != 1 || cobros[0] != Convert.ToDecimal(fr["TotalAPagar"])))
                throw new InvalidOperationException(
                    "El cobro original requiere conciliación; no se registrará otro ingreso.");
            // Type 7 goes to CrearFe with the resolution's resolution_id. Any other type passing
            // the range check (type 4) needs the device, the employee and a non-blank PIN for
            // CrearPos.
            object documento;
            if (tipo == 7)
                documento = GeneradorDocumentoVenta.CrearFe(doc, n,
                    Convert.ToInt32(rr["resolution_id"]));
            else
            {
                doc.Dispositivo = lecturas.Leer(c,
                    "SELECT TOP(2) * FROM DispositivosFacturacion WHERE Id=@Id",
                    Convert.ToInt32(fr["IdDispositivoFacturacion"]), empresa);
                doc.Empleado = lecturas.Leer(c,
                    "SELECT TOP(2) *,LTRIM(RTRIM(ISNULL(Nombres,'')+' '+ISNULL(ApellidoPrimero,'')+' '+ISNULL(ApellidoSegundo,''))) AS NombreCompleto FROM Empleados WHERE Id=@Id AND IdEmpresa=@Empresa",
                    Convert.ToInt32(fr["IdEmpleadoElaboro"]), empresa);
                string pin = Convert.ToString(doc.Parametros.Rows[0]["PinSoftwarePOSE"]);
                if (string.IsNullOrWhiteSpace(pin))
                    throw new InvalidOperationException(
                        "Falta la configuración protegida del software POS.");
                documento = GeneradorDocumentoVenta.CrearPos(doc,
                    Convert.ToString(rr["Prefijo"]), n, pin);
            }
            // The document is built and serialized before the transaction starts, so the slow work
            // holds no transaction locks.
            string json = JsonConvert.SerializeObject(documento);
            transaction = c.BeginTransaction();
            // XACT_ABORT makes any runtime SQL error abort the whole transaction. The lock order
            // is resolution, then pool, then invoice.
            c.Execute("SET XACT_ABORT ON; SELECT Id FROM ResolucionesFacturaVenta WITH(UPDLOCK,ROWLOCK) " +
                      "WHERE Id=@Id AND IdEmpresa=@Empresa",
                new { Id = resId, Empresa = empresa }, transaction, commandTimeout: 5);
            // Number n must have no pool row at all. HOLDLOCK keeps another session from inserting
            // one before commit.
            if (c.ExecuteScalar<int>(
                "SELECT COUNT(*) FROM __BradavelNumerosLibres WITH(UPDLOCK,HOLDLOCK) WHERE IdResolucion=@R AND Numero=@N",
                new { R = resId, N = n }, transaction, commandTimeout: 5) != 0)
                throw new InvalidOperationException(
                    "El número tiene historia en la bolsa; consulte el mismo borrador.");
            // Exclusive lock on the invoice before the re-reads, so the comparisons below see a
            // frozen row.
            c.Execute(
                "SELECT Id FROM FacturasVenta WITH(XLOCK,ROWLOCK) " +
                "WHERE Id=@Id AND IdEmpresa=@Empresa",
                new { Id = leida.Id, Empresa = empresa }, transaction, commandTimeout: 5);
            // Re-runs every recorded read within the transaction; any hash difference throws.
            lecturas.Comprobar(c, transaction);
            // The server day must also be unchanged, otherwise the date window checked earlier
            // would be stale.
            if (huella != Huella(c, leida.Id, empresa, transaction) ||
                hoy != c.ExecuteScalar<DateTime>("SELECT CONVERT(date,GETDATE())", transaction: transaction))
                throw new InvalidOperationException(
                    "La venta, el cobro o el día cambiaron durante la preparación.");
            // Same family in this company, or the same document number under another resolution
            // whose type is 4 or 7 (or that has no resolution row). A third case is the same
            // correlativo and number under resolution 10104.
            if (c.ExecuteScalar<int>(
                "SELECT COUNT(*) FROM FacturasVenta WHERE Id<>@Id AND\n" +
                "((IdEmpresa=@Empresa AND ISNULL(IdFacturaVentaOrigen,Id)=@Raiz) OR\n" +
                "(IdResolucion<>@B AND Numero=@Documento AND NOT EXISTS(SELECT 1 FROM ResolucionesFacturaVenta RX WHERE RX.Id=FacturasVenta.IdResolucion AND RX.Tipo NOT IN(4,7))) OR\n" +
                "(IdResolucion=@B AND CorrelativoUnicoCarga=@Correlativo AND NumeroReservado=@N))",
                new
                {
                    Id = leida.Id,
                    Empresa = empresa,
                    Raiz = raiz,
                    B = 10104,
                    Documento = Convert.ToString(rr["Prefijo"]) + n,
                    Correlativo = leida.CorrelativoUnicoCarga,
                    N = n
                }, transaction, commandTimeout: 5) > 0)
                throw new InvalidOperationException("Otra fila protege esta venta o número; no se enviará.");
            if (sinReserva)
            {
                // Advances the counter only if it still equals n; for example, 120 becomes 121 and
                // exactly one row must change. int.MaxValue is refused because n+1 would overflow.
                if (n == int.MaxValue ||
                    c.Execute("UPDATE ResolucionesFacturaVenta SET NumeroActual=@N+1 WHERE Id=@R AND IdEmpresa=@Empresa AND NumeroActual=@N",
                        new { N = n, R = resId, Empresa = empresa }, transaction, commandTimeout: 5) != 1)
                    throw new InvalidOperationException(
                        "El contador cambió; consulte el mismo borrador.");
                // Records n as used by this invoice in the pool and stamps the number with state
                // "D", but only while the invoice's number is still null.
                c.Execute(
                    "INSERT __BradavelNumerosLibres(IdResolucion,Numero,Origen,Estado,IdFacturaVentaUso,FechaUso,IdUsuarioUso,Detalle)\n" +
                    "VALUES(@R,@N,'G','U',@Id,GETDATE(),@Usuario,'Preparación del mismo borrador sin reserva');\n" +
                    "UPDATE FacturasVenta SET NumeroReservado=@N,EstadoNumeroReservado='D' WHERE Id=@Id AND IdEmpresa=@Empresa AND NumeroReservado IS NULL;",
                    new { R = resId, N = n, Id = leida.Id, Empresa = empresa, Usuario = VariablesGlobales.IdUsuario }, transaction, commandTimeout: 5);
            }
            // A local reservation moves from "R" to "D" once its JSON is prepared.
            if (reservaLocal)
                c.Execute("UPDATE FacturasVenta SET EstadoNumeroReservado='D' WHERE Id=@Id AND IdEmpresa=@Empresa AND EstadoNumeroReservado='R'",
                    new { Id = leida.Id, Empresa = empresa }, transaction, commandTimeout: 5);
            // Runs before the mark is built, so a throw here leaves nothing written.
            RecuperacionBorradorService.ValidarVentaGuardada(c, leida.Id, json, transaction);
            // The fingerprint is recomputed here because the number and state columns just updated
            // are part of it. The first fingerprint would no longer match. "respuesta_anterior"
            // keeps the old response so EsReconstruida can recognize the shape later.
            var marca = new JObject
            {
                ["bradavel_recuperacion"] = 1,
                ["intento"] = Guid.NewGuid().ToString("N"),
                ["fase"] = "revision",
                ["huella_venta"] = Huella(c, leida.Id, empresa, transaction),
                ["reconstruido_no_enviado"] = true,
                ["preparada_sin_reserva"] = sinReserva,
                ["preparada_reserva_local"] = reservaLocal,
                ["fecha_autorizada"] = hoy.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                ["json_original"] = ReglasRecuperacionBorrador.LeerEstricto(json),
                ["json_enviado"] = null,
                ["respuesta_anterior"] = leida.RespuestaSoenac,
                ["respuesta"] = null
            };
            string evidencia = "RECUPERACION_MISMO_NUMERO: revisión de JSON reconstruido\n<<RESPUESTA>>\n" +
                marca.ToString(Formatting.None);
            // Optimistic update that succeeds only if the modification date, JSON and response
            // still equal what was read. NOCOUNT makes @@ROWCOUNT the only scalar returned.
            int actualizadas = c.ExecuteScalar<int>(
                "SET NOCOUNT ON; UPDATE FacturasVenta SET JsonSoenac=@Json,RespuestaSoenac=@Evidencia,FechaModifico=GETDATE(),IdUsuarioModifico=@Usuario\n" +
                "WHERE Id=@Id AND IdEmpresa=@Empresa AND FechaModifico=@Anterior AND ISNULL(JsonSoenac,'')=@JsonAnterior\n" +
                "AND ISNULL(RespuestaSoenac,'')=@Respuesta; SELECT @@ROWCOUNT;",
                new
                {
                    Id = leida.Id,
                    Empresa = empresa,
                    Json = json,
                    Evidencia = evidencia,
                    Usuario = VariablesGlobales.IdUsuario,
                    Anterior = leida.FechaModifico,
                    JsonAnterior = leida.JsonSoenac ?? "",
                    Respuesta = leida.RespuestaSoenac ?? ""
                }, transaction, commandTimeout: 12);
            // Binary collation and DATALENGTH make this an exact comparison, not one loosened by
            // case or trailing spaces under the default collation.
            int confirmadas = c.ExecuteScalar<int>(
                "SELECT COUNT(*) FROM FacturasVenta WHERE Id=@Id AND IdEmpresa=@Empresa\n" +
                "AND DATALENGTH(JsonSoenac)=DATALENGTH(@Json) AND JsonSoenac COLLATE Latin1_General_BIN2=@Json COLLATE Latin1_General_BIN2\n" +
                "AND DATALENGTH(RespuestaSoenac)=DATALENGTH(@Evidencia) AND RespuestaSoenac COLLATE Latin1_General_BIN2=@Evidencia COLLATE Latin1_General_BIN2",
                new { Id = leida.Id, Empresa = empresa, Json = json, Evidencia = evidencia }, transaction, commandTimeout: 12);
            // Anything other than exactly one row in each count leaves the transaction
            // uncommitted.
            if (actualizadas != 1 || confirmadas != 1)
                throw new InvalidOperationException(
                    "No se confirmó el JSON reconstruido; no se envió nada.");
            transaction.Commit();
            }
            finally
            {
                // Disposing an uncommitted transaction rolls it back; the transaction is null when
                // the failure happened before BeginTransaction.
                if (transaction != null) transaction.Dispose();
            }
            }
            // Reads the resulting reservation state through the repository after the lock has been
            // released.
            return new FacturacionWindows.Repositories
                .SqlServerFacturaVentaBorradorRepository()
                .ObtenerEstadoReserva(leida.Id);
        }

        /// <summary>
        /// Remembers each pre-transaction read as SQL, parameters and hash, so Comprobar can replay
        /// them under the transaction.
        /// </summary>
        private sealed class Lecturas
        {
            private readonly List<Entrada> entradas = new List<Entrada>();
            public DataTable Leer(SqlConnection c, string sql, int id, int empresa)
            {
                var t = ReconstruccionJsonVenta.Leer(c, null, sql, id, empresa);
                entradas.Add(new Entrada { Sql = sql, Id = id, Empresa = empresa, Hash = Hash(t) });
                return t;
            }
            /// <summary>
            /// Replays reads in the order they were recorded; the first mismatch throws.
            /// </summary>
            public void Comprobar(SqlConnection c, SqlTransaction t)
            {
                foreach (var e in entradas)
                    using (var actual = ReconstruccionJsonVenta.Leer(c, t, e.Sql, e.Id, e.Empresa))
                        if (e.Hash != Hash(actual))
                            throw new InvalidOperationException(
                                "Los datos de la venta cambiaron; consulte el mismo borrador con F6.");
            }
            /// <summary>
            /// Renames the table first so its name never affects the XML. The Base64 form of a
            /// SHA-256 digest has 44 characters.
            /// </summary>
            private static string Hash(DataTable tabla)
            {
                using (var sw = new System.IO.StringWriter(CultureInfo.InvariantCulture))
                using (var sha = System.Security.Cryptography.SHA256.Create())
                {
                    tabla.TableName = "Insumo";
                    tabla.WriteXml(sw, XmlWriteMode.WriteSchema);
                    return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(sw.ToString())));
                }
            }
            /// <summary>
            /// One recorded read: query text, its two parameters and the hash of its result.
            /// </summary>
            private sealed class Entrada
            {
                public string Sql, Hash; public int Id, Empresa;
            }
        }
    }
}
