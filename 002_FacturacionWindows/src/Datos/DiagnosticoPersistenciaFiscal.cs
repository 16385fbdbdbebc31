/*
 * Turns a caller's command for one of two named fiscal sale updates into a single parameterized
 * text batch, and watches SQL Server in the background while such a write is slow. Preparar copies
 * the caller's parameter values, rebuilds them with fixed types, updates exactly one sale row of
 * the given company, reads the written columns back and throws unless every one matches.
 * DiagnosticoPersistenciaFiscal, started through Iniciar and stopped by Dispose, takes up to three
 * samples five seconds apart. Each sample finds requests from this same process whose SQL text
 * contains fragments of Preparar's batch, and reports their waits and blockers through the
 * supplied logger.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Linq;
using System.Data.Common;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Datos
{
    internal static class PersistenciaFiscal
    {
        /// <summary>
        /// Matching is exact and case-sensitive. Any other name makes Preparar throw.
        /// </summary>
        internal static bool Admite(string nombre)
        {
            return nombre == "ModificarFacturasVentaJsonSoenac" ||
                   nombre == "ModificarFacturasVentaRespuestaSoenac";
        }

        /// <summary>
        /// The command must already carry a value for every column of the chosen operation plus Id
        /// and IdUsuarioModifico, named with or without a leading '@'. Every check throws
        /// InvalidOperationException before anything runs, and on success the command's text, type,
        /// timeout and parameters are all replaced.
        /// </summary>
        internal static void Preparar(SqlCommand comando, string nombre, int empresa)
        {
            if (!Admite(nombre) || empresa <= 0)
                throw new InvalidOperationException("No se identificó la empresa para guardar el documento.");
            bool json = nombre == "ModificarFacturasVentaJsonSoenac";
            // Keys drop the leading '@', so "@Id" and "Id" reach the same entry; two parameters
            // that collide this way make Add throw. A null Value is stored as DBNull.
            var originales = new System.Collections.Generic.Dictionary<string, object>(
                StringComparer.Ordinal);
            foreach (SqlParameter parametro in comando.Parameters)
                originales.Add(parametro.ParameterName.TrimStart('@'), parametro.Value ?? DBNull.Value);
            string[] campos = json
                ? new[] { "JsonSoenac" }
                : new[] { "is_valid", "is_restored", "algorithm", "class", "number", "uuid",
                    "issue_date", "expedition_date", "zip_key", "status_code", "status_description",
                    "status_message", "mail_sending_message", "xml_name", "zip_name", "signature",
                    "qr_code", "qr_data", "qr_link", "pdf_download_link", "xml_base64_bytes",
                    "application_response_base64_bytes", "attached_document_base64_bytes",
                    "pdf_base64_bytes", "zip_base64_bytes", "type_environment_id", "JsonSoenac",
                    "RespuestaSoenac", "errors_messages_1", "errors_messages_2", "errors_messages_3" };

            // The originals were copied above, so clearing only swaps in typed parameters; any
            // caller parameter whose name is not in the list is dropped here.
            comando.Parameters.Clear();
            // Id and IdUsuarioModifico are appended only for the WHERE clause and the COALESCE, so
            // they are never part of the read-back comparison.
            foreach (string campo in campos.Concat(new[] { "Id", "IdUsuarioModifico" }))
            {
                object valor;
                if (!originales.TryGetValue(campo, out valor))
                    throw new InvalidOperationException("Faltan datos para guardar el documento fiscal.");
                SqlDbType tipo = campo == "Id" || campo == "IdUsuarioModifico" || campo == "type_environment_id"
                    ? SqlDbType.Int : campo == "is_valid" || campo == "is_restored"
                    ? SqlDbType.Bit : campo == "issue_date" || campo == "expedition_date"
                    ? SqlDbType.DateTime : SqlDbType.NVarChar;
                // Only class, number and status_code are limited to 50 characters; the size -1
                // used for every other text column means nvarchar(max).
                int maximo = new[] { "class", "number", "status_code" }.Contains(campo) ? 50 : -1;
                // The check expects these three values to be strings. A 51-character number is
                // rejected here, so nothing is sent to the server.
                if (tipo == SqlDbType.NVarChar && maximo > 0 && valor != DBNull.Value && ((string)valor).Length > maximo)
                    throw new InvalidOperationException("Un campo fiscal supera su longitud permitida; el documento no se guardó.");
                SqlParameter parametro = comando.Parameters.Add("@" + campo, tipo);
                if (tipo == SqlDbType.NVarChar) parametro.Size = maximo;
                parametro.Value = valor;
            }
            // Rejects 0 or a negative Id before the batch can run against a row that does not
            // exist.
            if (Convert.ToInt32(comando.Parameters["@Id"].Value) <= 0)
                throw new InvalidOperationException("No se identificó la venta guardada.");
            // The company comes from the method argument rather than from the caller's parameters,
            // and both the UPDATE and the re-read filter on it.
            comando.Parameters.Add("@BradavelEmpresa", SqlDbType.Int).Value = empresa;
            // Each read-back variable takes the type of its parameter, but text is always
            // nvarchar(max). A stored value is therefore read in full even where the parameter is
            // limited to 50.
            string declaraciones = string.Join(",", campos.Select(c => "@Leido_" + c + " " +
                (comando.Parameters["@" + c].SqlDbType == SqlDbType.NVarChar ? "nvarchar(max)" :
                 comando.Parameters["@" + c].SqlDbType == SqlDbType.DateTime ? "datetime" :
                 comando.Parameters["@" + c].SqlDbType == SqlDbType.Bit ? "bit" : "int")));
            // Two NULLs count as equal, and NULL against a value does not. Text must match in byte
            // length and under a binary collation, so 'abc ' against 'abc' fails: plain = ignores
            // the trailing space, but DATALENGTH gives 8 against 6. Differences in case or accents
            // also fail.
            string coincide = string.Join(" AND ", campos.Select(c => "((@Leido_" + c +
                " IS NULL AND @" + c + " IS NULL) OR (@Leido_" + c + " IS NOT NULL AND @" + c +
                " IS NOT NULL AND " + (comando.Parameters["@" + c].SqlDbType == SqlDbType.NVarChar
                 ? "DATALENGTH(@Leido_" + c + ")=DATALENGTH(@" + c + ") AND @Leido_" + c +
                   " COLLATE Latin1_General_BIN2=@" + c + " COLLATE Latin1_General_BIN2"
                 : "@Leido_" + c + "=@" + c) + "))"));
            comando.CommandType = CommandType.Text;
            // The batch gets 20 seconds in total for the update, the re-read and the comparison.
            comando.CommandTimeout = 20;
            // Exactly one row must be updated (51000) and re-read (51001), and the final SELECT
            // returns that count of 1. A null IdUsuarioModifico keeps the stored user. A mismatch
            // raises 51001 after the UPDATE has run, so undoing it depends on the caller's
            // transaction. The diagnostic query matches this text through "UPDATE
            // dbo.FacturasVenta WITH(ROWLOCK) SET" and "@BradavelEmpresa".
            comando.CommandText =
                "SET NOCOUNT ON; UPDATE dbo.FacturasVenta WITH(ROWLOCK) SET " +
                string.Join(",", campos.Select(c => "[" + c + "]=@" + c)) +
                ",FechaModifico=GETDATE(),IdUsuarioModifico=COALESCE(@IdUsuarioModifico,IdUsuarioModifico)" +
                " WHERE Id=@Id AND IdEmpresa=@BradavelEmpresa; DECLARE @Filas int=@@ROWCOUNT; IF @Filas<>1 THROW 51000,'No se encontró una sola venta de la empresa activa.',1; " +
                "DECLARE " + declaraciones + "; SELECT " + string.Join(",", campos.Select(c => "@Leido_" + c + "=[" + c + "]")) +
                " FROM dbo.FacturasVenta WHERE Id=@Id AND IdEmpresa=@BradavelEmpresa; IF @@ROWCOUNT<>1 THROW 51001,'No se releyó una sola venta de la empresa activa.',1; IF NOT(" +
                coincide + ") THROW 51001,'La relectura del documento fiscal no coincide.',1; SELECT @Filas;";
        }
    }

    /// <summary>
    /// Callers keep the instance for the length of the fiscal write and dispose it afterwards. Only
    /// the background task reads the connection string, and it only reads from the server.
    /// </summary>
    internal sealed class DiagnosticoPersistenciaFiscal : IDisposable
    {
        /// <summary>
        /// The background task owns this source and disposes it in its finally block. Dispose can
        /// therefore run after that and has to tolerate ObjectDisposedException.
        /// </summary>
        readonly CancellationTokenSource detener = new CancellationTokenSource();
        /// <summary>
        /// Starts sampling right away and returns without waiting. The three samples fall at about
        /// 5, 10 and 15 seconds, plus the time each query takes.
        /// </summary>
        DiagnosticoPersistenciaFiscal(string cadena, int factura, int empresa,
            string operacion, Action<string> registrar)
        {
            var token = detener.Token;
            Task.Run(async () =>
            {
                try
                {
                    for (int muestra = 1; muestra <= 3; muestra++)
                    {
                        // If Dispose cancels during the wait, OperationCanceledException leaves
                        // the loop through the outer catch and nothing is logged.
                        await Task.Delay(5000, token).ConfigureAwait(false);
                        bool finalizar = false;
                        string detalle;
                        try
                        {
                            // Application name and host are taken from the caller's connection
                            // string so the filter matches the sessions that the caller's own
                            // connections open. A blank WorkstationID falls back to the machine
                            // name.
                            var opciones = new SqlConnectionStringBuilder(cadena);
                            string aplicacion = opciones.ApplicationName;
                            string equipo = string.IsNullOrWhiteSpace(opciones.WorkstationID)
                                ? Environment.MachineName : opciones.WorkstationID;
                            int proceso = Process.GetCurrentProcess().Id;
                            // Esta consulta no escribe ni espera bloqueos de la aplicación.
                            opciones = new SqlConnectionStringBuilder(cadena) { ConnectTimeout = 2,
                                Pooling = false, ApplicationName = "Bradavel diagnostico fiscal acotado" };
                            // The sampler uses its own unpooled connection with 2-second limits
                            // and a different application name. Together with the @@SPID
                            // condition, this keeps its own session out of the results.
                            using (var conexion = new SqlConnection(opciones.ConnectionString))
                            {
                            conexion.Open();
                            using (var comando = conexion.CreateCommand())
                            {
                                comando.CommandTimeout = 2;
                                // Returns at most four active requests in the current database
                                // from this process, host and application whose batch text
                                // contains both fragments of Preparar's statement. The second
                                // sessions join supplies the blocker's process id and program
                                // name.
                                comando.CommandText =
                                    @"SELECT TOP(4) R.status,R.wait_type,R.wait_time,R.blocking_session_id,
                                        R.total_elapsed_time,R.cpu_time,R.logical_reads,R.reads,R.writes,
                                        B.host_process_id,B.program_name,R.session_id
                                        FROM sys.dm_exec_requests R
                                        JOIN sys.dm_exec_sessions S ON S.session_id=R.session_id
                                        CROSS APPLY sys.dm_exec_sql_text(R.sql_handle) T
                                        LEFT JOIN sys.dm_exec_sessions B ON B.session_id=R.blocking_session_id
                                        WHERE S.host_process_id=@Proceso AND S.host_name=@Equipo
                                            AND S.program_name=@Aplicacion AND R.database_id=DB_ID()
                                            AND R.session_id<>@@SPID
                                            AND T.text LIKE '%UPDATE dbo.FacturasVenta WITH(ROWLOCK) SET%'
                                            AND T.text LIKE '%@BradavelEmpresa%'";
                                comando.Parameters.Add("@Proceso", SqlDbType.Int).Value = proceso;
                                comando.Parameters.Add("@Equipo", SqlDbType.NVarChar, 128).Value = equipo;
                                comando.Parameters.Add("@Aplicacion", SqlDbType.NVarChar, 128).Value = aplicacion;
                                using (var lector = comando.ExecuteReader())
                                {
                                    detalle = "sin_escritura_fiscal_activa_en_este_proceso";
                                    int cantidad = 0;
                                    while (lector.Read())
                                    {
                                        // Ordinals follow the SELECT list: 11 is the session, 3
                                        // the blocker, 2 to 8 the counters and 1 the wait type.
                                        // Numero gives 0 for NULL, so a request with no blocker
                                        // passes 0.
                                        FacturacionWindows.Utilidades.Diagnostico.EsperaSql((int)Numero(lector, 11),
                                            (int)Numero(lector, 3), Numero(lector, 2),
                                            Numero(lector, 4), Numero(lector, 5),
                                            Numero(lector, 6), Numero(lector, 7),
                                            Numero(lector, 8), Texto(lector, 1));
                                        // The first row replaces the default text with a prefix,
                                        // and every row then appends one bracketed group.
                                        if (cantidad++ == 0) detalle = "solicitudes_del_mismo_proceso: ";
                                        detalle += "[spid=" + Texto(lector, 11) +
                                            "; estado=" + Texto(lector, 0) +
                                            "; espera=" + Texto(lector, 1) +
                                            "; espera_ms=" + Texto(lector, 2) +
                                            "; bloqueador_spid=" + Texto(lector, 3) +
                                            "; duracion_ms=" + Texto(lector, 4) +
                                            "; cpu_ms=" + Texto(lector, 5) +
                                            "; lecturas_logicas=" + Texto(lector, 6) +
                                            "; lecturas=" + Texto(lector, 7) +
                                            "; escrituras=" + Texto(lector, 8) +
                                            "; bloqueador_pid=" + Texto(lector, 9) +
                                            "; bloqueador_aplicacion=" + Texto(lector, 10) + "] ";
                                    }
                                }
                            }
                            }
                        }
                        catch (Exception error)
                        {
                            // Errors that arrive after cancellation end the task silently. Any
                            // other error is recorded and summarized by exception type and, for
                            // SqlException, its error number. finalizar then ends sampling once
                            // this sample is logged.
                            if (token.IsCancellationRequested) return;
                            FacturacionWindows.Utilidades.Diagnostico.Error(error, FacturacionWindows.Utilidades.EventoFiscal.MuestreoSql, factura);
                            var sql = error as SqlException;
                            detalle = "diagnostico_no_disponible=" + error.GetType().Name +
                                (sql == null ? "" : "; sql=" + sql.Number);
                            finalizar = true;
                        }
                        // A write that finished during the query produces no message for this
                        // sample.
                        if (token.IsCancellationRequested) return;
                        try
                        {
                            // A failing logger is ignored, so the loop still goes on to the next
                            // sample.
                            registrar("Persistencia fiscal lenta: operacion=" + operacion +
                                "; factura=" + factura + "; empresa=" + empresa +
                                "; muestra=" + muestra + "; " + detalle);
                        }
                        catch { }
                        if (finalizar) return;
                    }
                }
                catch (OperationCanceledException) { }
                finally { detener.Dispose(); }
            });
        }

        /// <summary>
        /// Returns null when the sampler cannot start, so callers must accept null. Without a
        /// logger, messages go to LogBradavel at level "WARN".
        /// </summary>
        internal static DiagnosticoPersistenciaFiscal Iniciar(
            string cadena,
            int factura,
            int empresa,
            string operacion,
            Action<string> registrar = null)
        {
            // Any exception while the sampler starts is swallowed, so a diagnostic failure never
            // stops the fiscal write.
            try
            {
                return new DiagnosticoPersistenciaFiscal(cadena, factura, empresa, operacion,
                    registrar ?? (s => FacturacionWindows.Utilidades.LogBradavel.Escribir("WARN", s)));
            }
            catch { return null; }
        }

        /// <summary>
        /// NULL reads as 0, and any other numeric column type is widened to long with invariant
        /// culture.
        /// </summary>
        static long Numero(SqlDataReader lector, int ordinal)
        {
            return lector.IsDBNull(ordinal) ? 0L :
                Convert.ToInt64(lector.GetValue(ordinal), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// NULL shows as "-". CR, LF and ';' become spaces so a value cannot break the "key=value;
        /// " layout, and the result is cut to its first 100 characters; a 130-character program
        /// name keeps only 100.
        /// </summary>
        static string Texto(SqlDataReader lector, int ordinal)
        {
            if (lector.IsDBNull(ordinal)) return "-";
            string valor = Convert.ToString(lector.GetValue(ordinal),
                System.Globalization.CultureInfo.InvariantCulture);
            valor = valor.Replace('\r', ' ').Replace('\n', ' ').Replace(';', ' ');
            return valor.Length <= 100 ? valor : valor.Substring(0, 100);
        }

        /// <summary>
        /// Only signals cancellation and does not wait for a query in flight, which is bounded by
        /// the 2-second limits. Repeated calls do nothing further.
        /// </summary>
        public void Dispose()
        {
            try { detener.Cancel(); }
            catch (ObjectDisposedException) { }
        }
    }
}
