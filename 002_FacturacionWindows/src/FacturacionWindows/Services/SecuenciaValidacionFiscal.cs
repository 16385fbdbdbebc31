/*
 * Reads the official fiscal status of one sale from dbo.FacturasVenta and uses it to decide
 * whether printing may start. Leer opens a connection with short timeouts and checks the caller's
 * session predicate before and after the query. It cancels the running command when the token
 * fires and returns a DocumentoValidacionFiscal whose Existe stays false when no row matches. The
 * derived properties Aceptada, Lista, Rechazada and EnvioFallido classify that row.
 * ConfirmarEImprimir receives the read, confirm, session and print steps as delegates and prints
 * only when the reads before and after the confirmation both return the same sale in the Lista
 * state.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading;

namespace FacturacionWindows.Services
{
    /// <summary>Estado fiscal oficial de una venta.</summary>
    public sealed class DocumentoValidacionFiscal
    {
        public bool Existe { get; set; }
        public int Id { get; set; }
        public int Empresa { get; set; }
        public string Numero { get; set; }
        public string Estado { get; set; }
        public string Descripcion { get; set; }
        public bool? Valida { get; set; }
        public bool Anulada { get; set; }
        public bool TieneUuid { get; set; }
        public bool TieneQr { get; set; }
        public bool TienePdf { get; set; }
        public decimal Total { get; set; }
        public DateTime Fecha { get; set; }

        public bool Aceptada
        {
            get
            {
                // A null Valida (NULL is_valid) never counts as accepted, and neither does Estado
                // "00" with a blank uuid.
                return Existe && !Anulada && Estado == "00" && Valida == true && TieneUuid;
            }
        }
        /// <summary>
        /// Lista is the state both reads in ConfirmarEImprimir must reach: accepted, plus non-empty
        /// QR and PDF columns.
        /// </summary>
        public bool Lista { get { return Aceptada && TieneQr && TienePdf; } }
        public bool Rechazada
        {
            get
            {
                // Aceptada takes precedence, so an accepted row is never also Rechazada, even with
                // the rejection description.
                return Existe && !Anulada && !Aceptada && (Estado == "99" || Descripcion == "Rechazo confirmado");
            }
        }

        /// <summary>
        /// Rechazo por transporte: el documento sigue en Estado PENDIENTE y su
        /// descripción es "HTTP 4xx/5xx: envío no confirmado".
        /// </summary>
        public bool EnvioFallido
        {
            get
            {
                // The anchors require the whole description to match: "HTTP 503: envío no
                // confirmado" matches, while "HTTP 200: envío no confirmado" or the same text with
                // a trailing space does not; a null description is tested as empty and never
                // matches.
                return Existe && !Anulada && !Aceptada && Estado == "PENDIENTE" &&
                    System.Text.RegularExpressions.Regex.IsMatch(
                        Descripcion ?? string.Empty,
                        @"\AHTTP [45][0-9]{2}: envío no confirmado\z");
            }
        }

        /// <summary>
        /// True si la fila corresponde EXACTAMENTE al documento y empresa consultados.
        /// </summary>
        public bool Corresponde(int id, int empresa)
        {
            // A default instance from a read with no row has Existe false, so it never
            // corresponds, even if id and empresa are zero.
            return Existe && Id == id && Empresa == empresa;
        }
    }

    /// <summary>
    /// Barrera de consulta fiscal.
    /// Se mantiene separada de DataElectronica para verificarse sin SQL Server,
    /// sin FrmMain y sin un proceso Windows.
    /// </summary>
    public static class SecuenciaValidacionFiscal
    {
        /// <summary>
        /// Lectura cancelable: al cancelar el token se llama SqlCommand.Cancel
        /// para detener la consulta en curso.
        /// </summary>
        public static DocumentoValidacionFiscal Leer(
            string cadena,
            int id,
            int empresa,
            Func<bool> vigente,
            CancellationToken token)
        {
            // Session and token are checked before the argument check, so a stale session fails
            // with OperationCanceledException even for invalid ids.
            Comprobar(vigente, token);
            if (id <= 0 || empresa <= 0) throw new ArgumentOutOfRangeException("id");

            // Only the connect timeout, ambient-transaction enlistment and application name are
            // overridden; every other setting in cadena is kept.
            var builder = new SqlConnectionStringBuilder(cadena)
            {
                // 3 s basta para una consulta de una sola fila cuando SQL responde.
                ConnectTimeout = 3,
                Enlist = false,
                ApplicationName = "Bradavel espera validacion fiscal"
            };
            using (SqlConnection cn = new SqlConnection(builder.ConnectionString))
            using (SqlCommand cmd = cn.CreateCommand())
            {
                // Applies to ExecuteReader, separately from the 3 s connect timeout, so a slow
                // server can make the call take longer than 3 s in total.
                cmd.CommandTimeout = 3; // 3 s
                // The uuid, QR and PDF checks are computed in SQL as 0/1 integers, so only lengths
                // are evaluated and the Base64 contents are never sent to the client; a uuid made
                // only of spaces counts as missing.
                cmd.CommandText = @"SELECT Id,IdEmpresa,Numero,status_code,is_valid,Anulado,
                    CASE WHEN NULLIF(LTRIM(RTRIM(uuid)),'') IS NULL THEN 0 ELSE 1 END,
                    CASE WHEN ISNULL(DATALENGTH(QRBase64),0)>0 THEN 1 ELSE 0 END,
                    CASE WHEN ISNULL(DATALENGTH(PDFBase64FE),0)>0 THEN 1 ELSE 0 END,
                    TotalAPagar,Fecha,LEFT(status_description,80)
                    FROM dbo.FacturasVenta WHERE Id=@Id AND IdEmpresa=@Empresa";
                cmd.Parameters.Add("@Id", SqlDbType.Int).Value = id;
                cmd.Parameters.Add("@Empresa", SqlDbType.Int).Value = empresa;

                // Cancel is queued on the thread pool so it does not run on the thread that
                // cancels the token, and its exceptions are swallowed so that a failing Cancel
                // cannot escape on a pool thread.
                using (CancellationTokenRegistration kill = token.Register(() =>
                    System.Threading.ThreadPool.QueueUserWorkItem(_ =>
                    {
                        try { cmd.Cancel(); } catch { }
                    })))
                {
                    cn.Open();
                    // Rechecked after Open, which can block for up to the connect timeout.
                    Comprobar(vigente, token);
                    DocumentoValidacionFiscal r = new DocumentoValidacionFiscal();
                    using (SqlDataReader dr = cmd.ExecuteReader(CommandBehavior.SingleRow))
                    {
                        if (dr.Read())
                        {
                            // Mapping rules: Estado is trimmed so a padded "00 " still compares
                            // equal, a NULL Anulado counts as annulled, a NULL total becomes 0 and
                            // a NULL date becomes DateTime.MinValue.
                            r = new DocumentoValidacionFiscal
                            {
                                Existe = true,
                                Id = dr.GetInt32(0),
                                Empresa = dr.GetInt32(1),
                                Numero = dr.IsDBNull(2) ? null : dr.GetString(2),
                                Estado = dr.IsDBNull(3) ? null : dr.GetString(3).Trim(),
                                Valida = dr.IsDBNull(4) ? (bool?)null : dr.GetBoolean(4),
                                Anulada = dr.IsDBNull(5) || dr.GetBoolean(5),
                                TieneUuid = dr.GetInt32(6) == 1,
                                TieneQr = dr.GetInt32(7) == 1,
                                TienePdf = dr.GetInt32(8) == 1,
                                Total = dr.IsDBNull(9) ? 0m : dr.GetDecimal(9),
                                Fecha = dr.IsDBNull(10) ? DateTime.MinValue : dr.GetDateTime(10),
                                Descripcion = dr.IsDBNull(11) ? null : dr.GetString(11)
                            };
                        }
                    }
                    // A session change that happens during the query discards the result that was
                    // already read.
                    Comprobar(vigente, token);
                    return r;
                }
            }
        }

        private static void Comprobar(Func<bool> vigente, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            // A null predicate is treated as an expired session rather than as always current.
            if (vigente == null || !vigente()) throw new OperationCanceledException("La sesión cambió.");
        }

        /// <summary>
        /// Orden: última lectura → confirmación local de la respuesta ya
        /// persistida → nueva lectura del estado oficial. Solo si esta es aceptada
        /// y autocontenida se permite iniciar la impresión por su puerta única.
        /// </summary>
        public static bool ConfirmarEImprimir(
            int id,
            int empresa,
            Func<DocumentoValidacionFiscal> esperar,
            Action<DocumentoValidacionFiscal> confirmar,
            Func<bool> vigente,
            Action imprimir)
        {
            // Exceptions thrown by the delegates themselves are not caught and reach the caller.
            if (!(id > 0 && empresa > 0 && esperar != null && confirmar != null && vigente != null) || imprimir == null)
                throw new ArgumentException("La secuencia fiscal requiere la misma venta y sesión.");
            if (!vigente()) return false;
            DocumentoValidacionFiscal consultada = esperar();
            // The session is checked after every delegate call because each call may block; any
            // failed condition returns false without confirming or printing.
            if (!vigente() || consultada == null || !consultada.Corresponde(id, empresa) || !consultada.Lista) return false;
            confirmar(consultada);
            if (!vigente()) return false;
            // The state is read again after confirmar, and the second read must also correspond to
            // the same sale and be Lista before imprimir runs.
            DocumentoValidacionFiscal despues = esperar();
            if (!vigente() || despues == null || !despues.Corresponde(id, empresa) || !despues.Lista) return false;
            imprimir();
            return true;
        }
    }
}
