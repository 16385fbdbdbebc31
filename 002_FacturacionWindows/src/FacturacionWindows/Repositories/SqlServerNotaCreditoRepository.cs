/*
 * Saves and reverses credit notes (NotasCredito) and the refund payment vouchers (CE) tied to them
 * in SQL Server through ADO.NET. Each public query or command opens its own SqlConnection from the
 * string fixed at construction. The writing operations run inside a named transaction, and
 * ReintentoInterbloqueo wraps each whole attempt, so a retried attempt starts again on a fresh
 * connection. GuardarNotaCreditoManual reads the invoice under update locks and lets
 * CalculadoraNotaCreditoManual decide; it then numbers and inserts the note, its lines and their
 * Kardex movements, and adds a voucher through CrearComprobanteEgreso when there is a surplus.
 * CrearReembolsoParaNotaCredito reuses that voucher path, and EliminarNotaCreditoRechazada deletes
 * a note and its dependents child-first and makes the invoice active again.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Datos;
using FacturacionWindows.Models;
using FacturacionWindows.Services;
using FacturacionWindows.Utilidades;

namespace FacturacionWindows.Repositories
{
    /// <summary>
    /// Implementación SQL Server del repositorio de notas crédito y del reembolso atado a ellas.
    /// Usa <see cref="Conexion.ConnectionStringActivo"/>, es decir la base DEMO o la real según quién
    /// haya iniciado sesión, y abre un <em>nuevo</em> <see cref="SqlConnection"/> por llamada.
    /// </summary>
    public class SqlServerNotaCreditoRepository : INotaCreditoRepository
    {
        /// <summary>
        /// Fixed at construction and used by every method; each call builds its own SqlConnection
        /// from it, so no connection or transaction outlives a single call.
        /// </summary>
        private readonly string _connectionString;

        /// <summary>Crea el repositorio con la base activa del proceso (DEMO si se hizo Ingreso DEMO).</summary>
        public SqlServerNotaCreditoRepository()
        {
            // Read once here, so an instance keeps the database that was active when it was
            // created even if the active connection string changes afterwards.
            _connectionString = Conexion.ConnectionStringActivo;
        }

        /// <param name="connectionString">Connection string de la base a la que se conecta.</param>
        public SqlServerNotaCreditoRepository(string connectionString)
        {
            // A null string is rejected here, so the failure shows at construction rather than at
            // the first Open.
            _connectionString = connectionString ?? throw new ArgumentNullException(nameof(connectionString));
        }

        /// <summary>
        /// Elimina de la base de datos una nota crédito que fue rechazada por la DIAN y la
        /// factura asociada vuelve a su estado original (<c>Anulado = 0</c> + <c>ModificarProductoSaldoActualTodos</c>).
        /// Todo el proceso se ejecuta dentro de una transacción para garantizar atomicidad.
        /// </summary>
        public NotaCreditoRollbackResult EliminarNotaCreditoRechazada(int idNotaCredito, int idFactura)
        {
            // Invalid ids come back as a failure result instead of an exception, which is how
            // every other failure of this operation is reported too.
            if (idNotaCredito <= 0)
                return NotaCreditoRollbackResult.CreateFailure("Id de Nota Crédito inválido.");
            if (idFactura <= 0)
                return NotaCreditoRollbackResult.CreateFailure("Id de Factura inválido.");

            // Attempt counter passed to the retry helper, starting at 1 for the first try.
            int intento = 1;
            while (true)
            {
                // Each attempt opens its own connection and transaction, so a retried attempt
                // reads the note again from scratch after the previous attempt was rolled back.
                NotaCreditoRollbackResult resultado = EliminarNotaCreditoRechazadaUnaVez(idNotaCredito, idFactura);
                // The loop ends on success, or as soon as ReintentoInterbloqueo.DebeReintentar
                // declines another try after being given the attempt's exception and count. The
                // caller receives the last result, whether it succeeded or failed.
                if (resultado.Success || !ReintentoInterbloqueo.DebeReintentar(
                        resultado.Exception, intento, "NotaCreditoRepository.EliminarNotaCreditoRechazada"))
                    return resultado;

                intento++;
            }
        }

        /// <summary>
        /// Runs one full attempt: read the note's data for the log and the result, delete its
        /// dependents and then the note, make the invoice active again, recalculate stock balances
        /// and commit. Failures are returned as failure results that carry the exception, which the
        /// retry loop in the caller inspects.
        /// </summary>
        private NotaCreditoRollbackResult EliminarNotaCreditoRechazadaUnaVez(int idNotaCredito, int idFactura)
        {
            // Running total of the rows affected by the five DELETE statements, reported in the
            // INFO log and in the result.
            int totalRegistrosEliminados = 0;
            // These locals are filled by the info query and stay null or zero when a column is
            // NULL. They must be captured before the deletes, because the rows they come from are
            // removed.
            string numeroNc = null;
            string numeroFactura = null;
            DateTime? fechaNc = null;
            decimal? totalNc = null;
            string statusCode = null;
            int cantidadCE = 0;
            string numeroCE = null;
            decimal totalCE = 0;

            using (var conn = new SqlConnection(_connectionString))
            {
                try
                {
                    // A failed Open returns before any transaction exists, so this branch has
                    // nothing to roll back.
                    conn.Open();
                }
                catch (SqlException ex)
                {
                    return NotaCreditoRollbackResult.CreateFailure(
                        "No se pudo conectar a la base de datos: " + ex.Message, ex);
                }

                // Every command below is bound to this transaction, so the deletes, the invoice
                // update and the balance recalculation commit or roll back together. The deletes
                // run from CEDetalle to CE, Kardex, NotasCreditoDetalle and finally NotasCredito,
                // so rows that point at a voucher or at the note are gone before the row they
                // point at.
                SqlTransaction transaction = conn.BeginTransaction("RollbackNCRechazada");

                try
                {
                    // 0) Leer el número de la NC y la factura para el mensaje de éxito y el log
                    using (var cmdInfo = new SqlCommand(@"
                        SELECT nc.Numero, fv.Numero AS NumeroFactura, nc.Fecha, nc.Total, nc.status_code,
                               (SELECT COUNT(1) FROM CE ce WHERE ce.IdNc = nc.Id) AS CantidadCE,
                               (SELECT MIN(ce.Numero) FROM CE ce WHERE ce.IdNc = nc.Id) AS NumeroCE,
                               (SELECT SUM(ce.Total) FROM CE ce WHERE ce.IdNc = nc.Id) AS TotalCE
                        FROM NotasCredito nc
                        INNER JOIN FacturasVenta fv ON nc.IdFactura = fv.Id
                        WHERE nc.Id = @IdNc", conn, transaction))
                    {
                        cmdInfo.Parameters.AddWithValue("@IdNc", idNotaCredito);
                        // The INNER JOIN treats a note whose invoice row is missing as not found
                        // as well. The three CE subqueries give the count, the lowest number and
                        // the sum of the vouchers tied to the note. SUM and MIN are NULL when
                        // there are no vouchers, and the reads below map that to 0 and null.
                        using (SqlDataReader reader = cmdInfo.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                numeroNc = reader["Numero"]?.ToString();
                                numeroFactura = reader["NumeroFactura"]?.ToString();
                                // The DBNull checks keep NULL columns as null instead of letting
                                // Convert throw. CantidadCE needs no check because COUNT never
                                // returns NULL.
                                fechaNc = reader["Fecha"] == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(reader["Fecha"]);
                                totalNc = reader["Total"] == DBNull.Value ? (decimal?)null : Convert.ToDecimal(reader["Total"]);
                                statusCode = reader["status_code"] == DBNull.Value ? null : reader["status_code"].ToString();
                                cantidadCE = Convert.ToInt32(reader["CantidadCE"]);
                                numeroCE = reader["NumeroCE"] == DBNull.Value ? null : reader["NumeroCE"].ToString();
                                // With two vouchers of 100 and 50, TotalCE is 150, while NumeroCE
                                // holds only the lower of the two numbers.
                                totalCE = reader["TotalCE"] == DBNull.Value ? 0m : Convert.ToDecimal(reader["TotalCE"]);
                            }
                            else
                            {
                                // This rollback is explicit because the return leaves the try
                                // without reaching any catch. Nothing has been deleted yet at this
                                // point.
                                transaction.Rollback();
                                return NotaCreditoRollbackResult.CreateFailure(
                                    $"No se encontró la Nota Crédito con Id {idNotaCredito}.");
                            }
                        }
                    }

                    // WARN: queda el rastro de lo que se va a borrar
                    LogBradavel.Escribir("WARN",
                        "EliminarNotaCreditoRechazada: se va a borrar la nota crédito No. "
                        + DiagnosticoReserva.Sanear(numeroNc) + " (Id " + idNotaCredito + ") de la factura "
                        + DiagnosticoReserva.Sanear(numeroFactura) + " (Id " + idFactura + ")"
                        + " | fecha=" + (fechaNc.HasValue ? fechaNc.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) : "")
                        + " | total=" + (totalNc.HasValue ? totalNc.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : "")
                        + " | status_code=" + DiagnosticoReserva.Sanear(statusCode)
                        + " | CE=" + cantidadCE + (cantidadCE > 0 ? " No. " + DiagnosticoReserva.Sanear(numeroCE) + " por " + totalCE.ToString(System.Globalization.CultureInfo.InvariantCulture) : ""));

                    // 1) Eliminar CEDetalle que apuntan a CEs vinculados a esta NC
                    totalRegistrosEliminados += ExecuteDelete(conn, transaction, @"
                        DELETE FROM CEDetalle 
                        WHERE IdCE IN (
                            SELECT Id FROM CE WHERE IdNc = @IdNc
                        )", idNotaCredito);

                    // 2) Eliminar CE vinculados a esta NC
                    totalRegistrosEliminados += ExecuteDelete(conn, transaction, @"
                        DELETE FROM CE WHERE IdNc = @IdNc", idNotaCredito);

                    // 3) Eliminar movimientos de Kardex de la NC
                    totalRegistrosEliminados += ExecuteDelete(conn, transaction, @"
                        DELETE FROM Kardex WHERE IdNc = @IdNc", idNotaCredito);

                    // 4) Eliminar detalles de la NC
                    totalRegistrosEliminados += ExecuteDelete(conn, transaction, @"
                        DELETE FROM NotasCreditoDetalle WHERE IdNotaCredito = @IdNc", idNotaCredito);

                    // 5) Eliminar la cabecera de la NC
                    totalRegistrosEliminados += ExecuteDelete(conn, transaction, @"
                        DELETE FROM NotasCredito WHERE Id = @IdNc", idNotaCredito);

                    // 6) Restaurar factura: Anulado=0
                    using (var cmdRestaurar = new SqlCommand(@"
                        UPDATE FacturasVenta 
                        SET Anulado = 0 
                        WHERE Id = @IdFactura", conn, transaction))
                    {
                        // Clearing Anulado makes the invoice count as active again. An id that
                        // matches no invoice updates zero rows and the attempt continues.
                        cmdRestaurar.Parameters.AddWithValue("@IdFactura", idFactura);
                        cmdRestaurar.ExecuteNonQuery();
                    }

                    // 7) Recalcular saldos del inventario
                    using (var cmdSaldo = new SqlCommand("ModificarProductoSaldoActualTodos", conn, transaction))
                    {
                        cmdSaldo.CommandType = CommandType.StoredProcedure;
                        // The procedure takes no parameters and gets 120 seconds instead of
                        // SqlCommand's default of 30. It runs inside the transaction, so a timeout
                        // here also rolls back the deletes.
                        cmdSaldo.CommandTimeout = 120;
                        cmdSaldo.ExecuteNonQuery();
                    }

                    // Nothing after the commit can undo the deletion; the remaining steps only log
                    // and build the result.
                    transaction.Commit();

                    // INFO: línea de fin del trámite
                    LogBradavel.Escribir("INFO",
                        "EliminarNotaCreditoRechazada: se borró la nota crédito No. "
                        + DiagnosticoReserva.Sanear(numeroNc) + " (Id " + idNotaCredito + ") "
                        + "y la factura " + DiagnosticoReserva.Sanear(numeroFactura) + " (Id " + idFactura + ") vuelve a estar activa"
                        + " | registros eliminados=" + totalRegistrosEliminados);

                    // The result also carries the voucher data read before the deletes, so the
                    // caller can report which refund voucher was removed with the note.
                    NotaCreditoRollbackResult exito = NotaCreditoRollbackResult.CreateSuccess(
                        idNotaCredito, idFactura, numeroNc, numeroFactura);
                    exito.RegistrosEliminados = totalRegistrosEliminados;
                    exito.CantidadComprobantesEgreso = cantidadCE;
                    exito.NumeroComprobanteEgreso = numeroCE;
                    exito.TotalComprobanteEgreso = totalCE;

                    return exito;
                }
                catch (SqlException ex)
                {
                    // Un interbloqueo no es un error que le sirva a nadie: el reintento lo recupera.
                    LogBradavel.Escribir(ReintentoInterbloqueo.EsInterbloqueo(ex) ? "WARN" : "ERROR",
                        "EliminarNotaCreditoRechazada: no se pudo borrar la nota crédito Id " + idNotaCredito + "; se reversó: " + ex);
                    // Rollback has its own try because it can throw as well. That failure is only
                    // logged, so the original error is still the one returned.
                    try { transaction.Rollback(); } catch (Exception rollEx) { LogBradavel.Escribir("ERROR", "SqlServerNotaCreditoRepository.EliminarNotaCreditoRechazada: falló el Rollback: " + rollEx); }
                    string mensaje = "Error de base de datos al eliminar Nota Crédito: " + ex.Message;
                    // 547 is SQL Server's error number for a statement that conflicts with a
                    // constraint; in this sequence it would come from a delete blocked by a row
                    // that still references it. The hint is appended to the message.
                    if (ex.Number == 547)
                        mensaje += " (Posible violación de integridad referencial. Puede que existan registros relacionados no contemplados.)";
                    // Returning the exception lets the retry loop in EliminarNotaCreditoRechazada
                    // decide from it whether to try again.
                    return NotaCreditoRollbackResult.CreateFailure(mensaje, ex);
                }
                catch (Exception ex)
                {
                    // Non-SQL failures are always logged as ERROR. They are rolled back and
                    // wrapped in the same way, and the exception is kept for the retry decision.
                    LogBradavel.Escribir("ERROR", "EliminarNotaCreditoRechazada: no se pudo borrar la nota crédito Id " + idNotaCredito + "; se reversó: " + ex);
                    try { transaction.Rollback(); } catch (Exception rollEx) { LogBradavel.Escribir("ERROR", "SqlServerNotaCreditoRepository.EliminarNotaCreditoRechazada: falló el Rollback: " + rollEx); }
                    return NotaCreditoRollbackResult.CreateFailure(
                        "Error inesperado al eliminar Nota Crédito: " + ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Verifica si existe una nota crédito rechazada (is_valid=0 o NULL) con el Id proporcionado.
        /// </summary>
        public bool ExisteNotaCreditoRechazada(int idNotaCredito)
        {
            using (var conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                using (var cmd = new SqlCommand(@"
                    SELECT COUNT(1) 
                    FROM NotasCredito 
                    WHERE Id = @IdNc 
                    AND (is_valid = 0 OR is_valid IS NULL)", conn))
                {
                    // Rows with is_valid NULL count the same as rows with 0, so either one makes
                    // the result true.
                    cmd.Parameters.AddWithValue("@IdNc", idNotaCredito);
                    // Only ExecuteScalar runs inside the retry, so a retried attempt reuses this
                    // open connection and the same command.
                    return Convert.ToInt32(ReintentoInterbloqueo.Ejecutar("NotaCreditoRepository.ExisteNotaCreditoRechazada",
                               () => cmd.ExecuteScalar())) > 0;
                }
            }
        }

        /// <summary>
        /// Crea el comprobante de egreso de reembolso de una nota crédito ya guardada, por el menor
        /// entre <paramref name="montoMaximo"/> y la plata recibida de la factura. Si no queda nada por
        /// reembolsar no crea comprobante.
        /// </summary>
        public ReembolsoNotaCreditoResult CrearReembolsoParaNotaCredito(int idNotaCredito, int idFactura, decimal montoMaximo, ReembolsoNotaCreditoCommand datos)
        {
            // The arguments are checked once, outside the retry, so an invalid call throws
            // immediately instead of being retried.
            if (idNotaCredito <= 0)
                throw new ArgumentOutOfRangeException(nameof(idNotaCredito), "El Id de la Nota Crédito debe ser mayor a cero.");
            if (idFactura <= 0)
                throw new ArgumentOutOfRangeException(nameof(idFactura), "El Id de la Factura debe ser mayor a cero.");
            if (datos == null) throw new ArgumentNullException(nameof(datos));

            // Unlike the delete path, failures here surface as exceptions. Each retry runs a full
            // attempt with a new connection and transaction.
            return ReintentoInterbloqueo.Ejecutar("NotaCreditoRepository.CrearReembolsoParaNotaCredito",
                () => CrearReembolsoParaNotaCreditoUnaVez(idNotaCredito, idFactura, montoMaximo, datos));
        }

        /// <summary>
        /// Caps the refund at what the invoice has actually received and writes a voucher only for
        /// a positive amount. The caller's datos object is modified: IdNotaCredito and Monto are
        /// overwritten on every attempt that reaches the voucher.
        /// </summary>
        private ReembolsoNotaCreditoResult CrearReembolsoParaNotaCreditoUnaVez(int idNotaCredito, int idFactura, decimal montoMaximo, ReembolsoNotaCreditoCommand datos)
        {
            using (var conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                using (SqlTransaction transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted, "ReembolsoNC"))
                {
                    try
                    {
                        // Read on the same transaction that later writes the voucher.
                        decimal plataRecibida = CalcularPlataRecibida(conn, transaction, idFactura);
                        // Example: montoMaximo 400 and plataRecibida 300 give 300. A received
                        // amount of zero or less, or a montoMaximo of zero or less, gives a value
                        // that skips the voucher.
                        decimal monto = Math.Min(montoMaximo, plataRecibida);

                        ReembolsoNotaCreditoResult resultado;
                        if (monto > 0m)
                        {
                            datos.IdNotaCredito = idNotaCredito;
                            datos.Monto = monto;
                            resultado = CrearComprobanteEgreso(conn, transaction, datos);
                        }
                        else
                        {
                            // A result with IdCe 0, no number and Monto 0 tells the caller that no
                            // voucher was created. The transaction is still committed, with
                            // nothing written.
                            resultado = new ReembolsoNotaCreditoResult { IdCe = 0, Numero = null, Monto = 0m };
                        }

                        transaction.Commit();
                        return resultado;
                    }
                    catch (Exception ex)
                    {
                        // The rollback happens first, then the log, and then the original
                        // exception is rethrown unchanged so the retry wrapper receives it.
                        try { transaction.Rollback(); } catch (Exception rollEx) { LogBradavel.Escribir("ERROR", "SqlServerNotaCreditoRepository.CrearReembolsoParaNotaCredito: falló el Rollback: " + rollEx); }
                        LogBradavel.Escribir(ReintentoInterbloqueo.EsInterbloqueo(ex) ? "WARN" : "ERROR",
                            "SqlServerNotaCreditoRepository.CrearReembolsoParaNotaCredito (NC " + idNotaCredito + ", factura " + idFactura + "): " + ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Consulta las retenciones de la factura que aún no han sido devueltas por notas crédito
        /// no anuladas (nunca negativas).
        /// </summary>
        public RetencionesRemanentesFactura ConsultarRetencionesRemanentesFactura(int idFactura)
        {
            // Validated before any connection is opened.
            if (idFactura <= 0)
                throw new ArgumentOutOfRangeException(nameof(idFactura), "El Id de la Factura debe ser mayor a cero.");

            // Returned as constructed when the invoice id matches no row, because the reader then
            // yields nothing.
            var remanentes = new RetencionesRemanentesFactura();
            using (var conn = new SqlConnection(_connectionString))
            {
                // Each column is the invoice's retention minus the sum of that retention over its
                // non-annulled credit notes. ISNULL turns a missing invoice value or an empty sum
                // into 0.
                using (var cmd = new SqlCommand(@"
                SELECT
                    ISNULL(F.ReteIva, 0)   - (SELECT ISNULL(CAST(SUM(NC.ReteIva)   AS decimal(18,2)), 0) FROM NotasCredito NC WHERE NC.IdFactura = F.Id AND NC.Anulado = 0) AS ReteIva,
                    ISNULL(F.ReteIca, 0)   - (SELECT ISNULL(CAST(SUM(NC.ReteIca)   AS decimal(18,2)), 0) FROM NotasCredito NC WHERE NC.IdFactura = F.Id AND NC.Anulado = 0) AS ReteIca,
                    ISNULL(F.ReteRenta, 0) - (SELECT ISNULL(CAST(SUM(NC.ReteRenta) AS decimal(18,2)), 0) FROM NotasCredito NC WHERE NC.IdFactura = F.Id AND NC.Anulado = 0) AS ReteRenta
                FROM FacturasVenta F
                WHERE F.Id = @IdFactura", conn))
                {
                    cmd.Parameters.AddWithValue("@IdFactura", idFactura);
                    // Opened outside the retry lambda, so retries reuse this connection and
                    // command; a retried read overwrites the three values.
                    conn.Open();
                    ReintentoInterbloqueo.Ejecutar("NotaCreditoRepository.ConsultarRetencionesRemanentesFactura", () =>
                    {
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                // Clamped at zero. Example: ReteIva 100 with notes of 30 and 80
                                // gives -10 from the query and 0 here.
                                remanentes.ReteIva = Math.Max(0m, reader.GetDecimal(0));
                                remanentes.ReteIca = Math.Max(0m, reader.GetDecimal(1));
                                remanentes.ReteRenta = Math.Max(0m, reader.GetDecimal(2));
                            }
                        }
                    });
                }
            }

            return remanentes;
        }

        /// <summary>
        /// Money received on the invoice: the abonos fragment minus the reimbursements fragment,
        /// both supplied by SqlFragmentosFacturaVenta and evaluated against the row aliased F. It
        /// runs on the caller's connection and transaction. Example: abonos of 500 and
        /// reimbursements of 200 give 300.
        /// </summary>
        internal decimal CalcularPlataRecibida(SqlConnection conn, SqlTransaction transaction, int idFactura)
        {
            string sqlPlata = @"SELECT " + SqlFragmentosFacturaVenta.SumaAbonosFactura()
                + " - " + SqlFragmentosFacturaVenta.SumaReembolsosFactura()
                + " FROM FacturasVenta F WHERE F.Id = @IdFactura";
            using (var cmdPlata = new SqlCommand(sqlPlata, conn, transaction))
            {
                cmdPlata.Parameters.AddWithValue("@IdFactura", idFactura);
                object valor = cmdPlata.ExecuteScalar();
                // A missing invoice makes ExecuteScalar return null, which becomes 0;
                // CrearReembolsoParaNotaCredito then skips the voucher.
                return valor == null || valor == DBNull.Value ? 0m : Convert.ToDecimal(valor);
            }
        }

        /// <summary>
        /// Crea el comprobante de egreso de reembolso de una nota crédito dentro de la transacción
        /// recibida (lo invocan <see cref="CrearReembolsoParaNotaCredito"/> y <see cref="GuardarNotaCreditoManual"/>).
        /// </summary>
        /// <param name="conn">Conexión abierta administrada por el repositorio.</param>
        /// <param name="transaction">Transacción activa.</param>
        /// <param name="datos">Datos del comprobante a crear.</param>
        /// <returns>Identificador, número y monto del CE creado.</returns>
        internal ReembolsoNotaCreditoResult CrearComprobanteEgreso(SqlConnection conn, SqlTransaction transaction, ReembolsoNotaCreditoCommand datos)
        {
            // These checks run before the number is read, so an invalid request throws before this
            // method writes anything. The callers' catch blocks then roll back whatever their
            // transaction already holds.
            if (datos == null) throw new ArgumentNullException(nameof(datos));

            if (datos.IdNotaCredito <= 0)
                throw new InvalidOperationException("El comprobante de egreso del reembolso debe quedar atado a una Nota Crédito.");

            if (datos.Monto <= 0m)
                throw new InvalidOperationException("El valor del reembolso debe ser mayor a cero.");

            if (datos.IdEmpleadoElaboro <= 0)
                throw new InvalidOperationException("No se puede crear el comprobante de egreso del reembolso: el usuario no tiene un empleado asociado.");

            if (datos.IdCiudad <= 0)
                throw new InvalidOperationException("No se puede crear el comprobante de egreso del reembolso: la empresa no tiene ciudad configurada.");

            // The number is read inside the caller's transaction, with CeInicial from the system
            // parameters as the fallback.
            int numeroCe = ConsultarProximoNumeroCe(conn, transaction, datos.IdEmpresa);
            string numeroCeTexto = numeroCe.ToString();
            // Null parts concatenate as empty text, and ToUpper also turns No. into NO. Example:
            // invoice 120, client cliente uno and note 15 give REEMBOLSO DE FACTURA NO. 120 AL
            // CLIENTE CLIENTE UNO POR NOTA CRÉDITO NO. 15.
            string concepto = ("REEMBOLSO DE FACTURA No. " + datos.NumeroFactura
                + " AL CLIENTE " + datos.NombreCliente
                + " POR NOTA CRÉDITO No. " + datos.NumeroNotaCredito).Trim().ToUpper();

            int idCe;
            using (var cmdCe = new SqlCommand("IngresarCE", conn, transaction))
            {
                cmdCe.CommandType = CommandType.StoredProcedure;
                cmdCe.Parameters.AddWithValue("@IdEmpresa", datos.IdEmpresa);
                cmdCe.Parameters.AddWithValue("@Numero", numeroCeTexto);
                cmdCe.Parameters.AddWithValue("@Fecha", datos.Fecha);
                cmdCe.Parameters.AddWithValue("@Efectivo", datos.Monto);
                cmdCe.Parameters.AddWithValue("@IdEmpleadoElaboro", datos.IdEmpleadoElaboro);
                // The fixed IdTipoPagadoA value is paired with the invoice's client as IdPagadoA,
                // and the same amount is sent as both Efectivo and Total.
                cmdCe.Parameters.AddWithValue("@IdTipoPagadoA", 4);
                cmdCe.Parameters.AddWithValue("@IdPagadoA", datos.IdCliente);
                cmdCe.Parameters.AddWithValue("@Observaciones", concepto);
                cmdCe.Parameters.AddWithValue("@Total", datos.Monto);
                cmdCe.Parameters.AddWithValue("@Anulado", false);
                cmdCe.Parameters.AddWithValue("@IdCiudad", datos.IdCiudad);
                cmdCe.Parameters.AddWithValue("@IdNc", datos.IdNotaCredito);
                cmdCe.Parameters.AddWithValue("@InicialFactura", false);
                cmdCe.Parameters.AddWithValue("@IdUsuarioInserto", datos.IdUsuarioInserto);
                cmdCe.Parameters.AddWithValue("@IdUsuarioModifico", datos.IdUsuarioModifico);

                // The procedure's scalar result is taken as the new voucher's Id, and the detail
                // row below links to it.
                idCe = Convert.ToInt32(cmdCe.ExecuteScalar());
            }

            using (var cmdDet = new SqlCommand("IngresarCEDetalle", conn, transaction))
            {
                cmdDet.CommandType = CommandType.StoredProcedure;
                cmdDet.Parameters.AddWithValue("@IdCE", idCe);
                // A single detail line carries the whole amount, with fixed account and
                // accounting-concept ids and the same concept text as the header.
                cmdDet.Parameters.AddWithValue("@IdCuenta", 599);
                cmdDet.Parameters.AddWithValue("@IdConceptoContable", 5);
                cmdDet.Parameters.AddWithValue("@Concepto", concepto);
                cmdDet.Parameters.AddWithValue("@Valor", datos.Monto);
                cmdDet.Parameters.AddWithValue("@IdUsuarioInserto", datos.IdUsuarioInserto);
                cmdDet.Parameters.AddWithValue("@IdUsuarioModifico", datos.IdUsuarioModifico);
                cmdDet.ExecuteNonQuery();
            }

            // Monto echoes the request, so it equals both the voucher's Total and its only detail
            // line.
            return new ReembolsoNotaCreditoResult { IdCe = idCe, Numero = numeroCeTexto, Monto = datos.Monto };
        }

        /// <summary>Consulta, fuera de transacción, el estado de la factura de venta para registrarle una nota crédito.</summary>
        public EstadoFacturaParaNotaCredito ConsultarEstadoFacturaParaNotaCredito(int idFactura)
        {
            if (idFactura <= 0)
                throw new ArgumentOutOfRangeException(nameof(idFactura), "El Id de la Factura debe ser mayor a cero.");

            using (var conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                // Reads with no transaction and no locks, so the data can change before a save.
                // GuardarNotaCreditoManual reads the invoice again under locks and compares the
                // surplus. Returns null when the invoice does not exist.
                return ReintentoInterbloqueo.Ejecutar("NotaCreditoRepository.ConsultarEstadoFacturaParaNotaCredito",
                    () => LeerEstadoFactura(conn, null, idFactura, false));
            }
        }

        /// <summary>
        /// Guarda una nota crédito manual con sus líneas (y el movimiento de inventario de las que lo
        /// mueven) y, si queda excedente, el comprobante de egreso del reembolso, todo en una transacción.
        /// </summary>
        public NotaCreditoManualResult GuardarNotaCreditoManual(NotaCreditoManualCommand command)
        {
            // All checks run once, before the retry, so an invalid command throws without touching
            // the database.
            if (command == null) throw new ArgumentNullException(nameof(command));
            if (command.IdFactura <= 0)
                throw new ArgumentOutOfRangeException(nameof(command), "El Id de la Factura debe ser mayor a cero.");
            if (command.Lineas == null || command.Lineas.Count == 0)
                throw new ArgumentException("La nota crédito debe tener al menos una línea.", nameof(command));
            if (command.IdEmpleadoElaboro <= 0)
                throw new InvalidOperationException("No se puede guardar la Nota Crédito: el empleado que la elabora es obligatorio.");
            if (command.IdUsuario <= 0)
                throw new InvalidOperationException("No se puede guardar la Nota Crédito: no hay un usuario en sesión.");

            return ReintentoInterbloqueo.Ejecutar("NotaCreditoRepository.GuardarNotaCreditoManual",
                () => GuardarNotaCreditoManualUnaVez(command));
        }

        /// <summary>
        /// One attempt runs every step, from the locked invoice read to the voucher, on one
        /// connection and one ReadCommitted transaction. A rejection or an error at any step rolls
        /// back the header, the lines, the Kardex movements and the voucher together.
        /// </summary>
        private NotaCreditoManualResult GuardarNotaCreditoManualUnaVez(NotaCreditoManualCommand command)
        {
            using (var conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                using (SqlTransaction transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted, "NotaCreditoManual"))
                {
                    try
                    {
                        // bloquear is true here. UPDLOCK with HOLDLOCK keeps the invoice row
                        // locked until commit or rollback, so a second save for the same invoice
                        // waits instead of working from the same figures.
                        EstadoFacturaParaNotaCredito estado = LeerEstadoFactura(conn, transaction, command.IdFactura, true);
                        // The calculation works on the locked state. Its result supplies the
                        // retentions for the header and the surplus to refund.
                        CalculoNotaCreditoManual calculo = CalculadoraNotaCreditoManual.Calcular(estado, command);

                        if (calculo.Bloqueada)
                            throw new NotaCreditoManualRechazadaException(calculo.MensajeBloqueo, calculo.DetalleTecnicoBloqueo);

                        // The surplus confirmed in the command must equal the one computed now
                        // under the lock. Example: confirmed 50000 against computed 80000 throws,
                        // so nothing is saved and no amount other than the confirmed one is
                        // refunded.
                        if (calculo.Excedente != command.ExcedenteConfirmado)
                            throw new NotaCreditoManualRechazadaException(
                                "Los datos de la factura de venta No. " + estado.Numero
                                + " cambiaron mientras registraba la nota crédito (otro equipo registró un abono o una devolución): el reembolso previsto pasó de $"
                                + CalculadoraNotaCreditoManual.Pesos(command.ExcedenteConfirmado) + " a $"
                                + CalculadoraNotaCreditoManual.Pesos(calculo.Excedente)
                                + ".\n\nNo se guardó nada. Revise los datos de la factura y vuelva a intentarlo.");

                        // The number is taken only after both checks pass. The lock taken by
                        // LeerProximoNumeroNotaCredito then holds it until commit.
                        string numero = LeerProximoNumeroNotaCredito(conn, transaction);
                        // The header goes in first because each line and the voucher need its Id.
                        int idNotaCredito = InsertarNotaCredito(conn, transaction, command, numero, calculo);

                        // Lines are written in list order. A failing line throws and rolls back
                        // the header and the earlier lines.
                        foreach (NotaCreditoManualLinea linea in command.Lineas)
                            InsertarLineaNotaCredito(conn, transaction, command, linea, idNotaCredito, numero);

                        var reembolso = new ReembolsoNotaCreditoResult { IdCe = 0, Numero = null, Monto = 0m };
                        // The voucher uses IdEmpleadoComprobanteEgreso, not the note's elaborating
                        // employee. If that value is not positive, CrearComprobanteEgreso throws
                        // and the whole note is undone.
                        if (calculo.Excedente > 0m)
                        {
                            reembolso = CrearComprobanteEgreso(conn, transaction, new ReembolsoNotaCreditoCommand
                            {
                                IdNotaCredito = idNotaCredito,
                                Monto = calculo.Excedente,
                                IdEmpresa = command.IdEmpresa,
                                Fecha = command.Fecha,
                                IdEmpleadoElaboro = command.IdEmpleadoComprobanteEgreso,
                                IdCliente = estado.IdCliente,
                                IdCiudad = command.IdCiudad,
                                IdUsuarioInserto = command.IdUsuario,
                                IdUsuarioModifico = command.IdUsuario,
                                NumeroFactura = estado.Numero,
                                NombreCliente = estado.NombreCliente,
                                NumeroNotaCredito = numero
                            });
                        }

                        // The commit comes after the voucher, so a note with a positive surplus is
                        // never committed without the voucher for it.
                        transaction.Commit();

                        return new NotaCreditoManualResult
                        {
                            IdNotaCredito = idNotaCredito,
                            Numero = numero,
                            Reembolso = reembolso,
                            Calculo = calculo,
                            NumeroFactura = estado.Numero,
                            TipoResolucion = estado.TipoResolucion,
                            StatusCodeFactura = estado.StatusCode
                        };
                    }
                    catch (Exception ex)
                    {
                        // Rollback can itself fail. That failure is logged, and the original
                        // exception is still rethrown below.
                        try { transaction.Rollback(); } catch (Exception rollEx) { LogBradavel.Escribir("ERROR", "SqlServerNotaCreditoRepository.GuardarNotaCreditoManual: falló el Rollback: " + rollEx); }

                        // Rule rejections are logged as AVISO with only their message. Deadlocks
                        // are logged as WARN and anything else as ERROR, both with the full
                        // exception.
                        if (ex is NotaCreditoManualRechazadaException)
                            LogBradavel.Escribir("AVISO",
                                "SqlServerNotaCreditoRepository.GuardarNotaCreditoManual (factura " + command.IdFactura + "): rechazada por regla: " + ex.Message);
                        else
                            LogBradavel.Escribir(ReintentoInterbloqueo.EsInterbloqueo(ex) ? "WARN" : "ERROR",
                                "SqlServerNotaCreditoRepository.GuardarNotaCreditoManual (factura " + command.IdFactura + "): " + ex);
                        // Rethrown unchanged, first to the retry wrapper and then to the caller.
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Lee lo que la nota crédito necesita saber de la factura de venta: el encabezado (cliente,
        /// totales, impuestos, retenciones, notas previas, saldo, abonos y reembolsos) y su detalle.
        /// </summary>
        /// <param name="conn">Conexión abierta administrada por el repositorio.</param>
        /// <param name="transaction">Transacción activa, o <c>null</c> para leer fuera de ella.</param>
        /// <param name="idFactura">Id de la factura de venta.</param>
        /// <param name="bloquear"><c>true</c> para tomar <c>UPDLOCK</c>+<c>HOLDLOCK</c> sobre la factura.</param>
        private EstadoFacturaParaNotaCredito LeerEstadoFactura(SqlConnection conn, SqlTransaction transaction, int idFactura, bool bloquear)
        {
            // The hint is placed right after FacturasVenta F, so only the invoice row is locked,
            // not the client or resolution rows.
            string hint = bloquear ? " WITH (UPDLOCK, HOLDLOCK)" : string.Empty;

            // NombreCliente joins RazonSocial, then ' - ' plus NombreComercial, then Nombres, then
            // a space plus Apellidos, leaving out NULL parts. Example: with RazonSocial and
            // NombreComercial NULL, Nombres ANA and Apellidos RUIZ give ANA RUIZ. TipoResolucion
            // is -1 when there is no resolution, and the subquery sums written here return 0
            // instead of NULL.
            string sqlEncabezado = "SELECT  F.Id, F.Numero, F.IdCliente, "
                + " ISNULL(CL.RazonSocial, '') + CASE WHEN CL.NombreComercial IS NULL THEN '' ELSE ' - ' + CL.NombreComercial END "
                + "   + ISNULL(CL.Nombres, '') + CASE WHEN CL.Apellidos IS NULL THEN '' ELSE ' ' + CL.Apellidos END AS NombreCliente, "
                + " F.Anulado, "
                + " CASE WHEN EXISTS (SELECT 1 FROM ResolucionesFacturaVenta RES WHERE RES.Id = F.IdResolucion AND RES.Tipo IN (5, 8)) THEN 1 ELSE 0 END AS EsCotizacionOBorrador, "
                + " ISNULL(R.Tipo, -1) AS TipoResolucion, "
                + " ISNULL(F.status_code, '') AS StatusCode, "
                + " F.TotalNeto, ISNULL(F.TotalIva, 0) AS TotalIva, "
                + " (SELECT ISNULL(CAST(SUM(FVD.ValorImpuestoConsumo) AS decimal(18,2)), 0) FROM FacturasVentaDetalle FVD WHERE FVD.IdFacturaVenta = F.Id) AS TotalImpuestoConsumo, "
                + " (SELECT ISNULL(CAST(SUM(FVD.ValorImpuestoSaludable) AS decimal(18,2)), 0) FROM FacturasVentaDetalle FVD WHERE FVD.IdFacturaVenta = F.Id) AS TotalImpuestoSaludable, "
                + " ISNULL(F.ReteIva, 0) AS ReteIva, ISNULL(F.ReteIca, 0) AS ReteIca, ISNULL(F.ReteRenta, 0) AS ReteRenta, "
                + " (SELECT ISNULL(CAST(SUM(NC.ReteIva)   AS decimal(18,2)), 0) FROM NotasCredito NC WHERE NC.IdFactura = F.Id AND NC.Anulado = 0) AS ReteIvaNotasCreditoPrevias, "
                + " (SELECT ISNULL(CAST(SUM(NC.ReteIca)   AS decimal(18,2)), 0) FROM NotasCredito NC WHERE NC.IdFactura = F.Id AND NC.Anulado = 0) AS ReteIcaNotasCreditoPrevias, "
                + " (SELECT ISNULL(CAST(SUM(NC.ReteRenta) AS decimal(18,2)), 0) FROM NotasCredito NC WHERE NC.IdFactura = F.Id AND NC.Anulado = 0) AS ReteRentaNotasCreditoPrevias, "
                + " " + SqlFragmentosFacturaVenta.SumaNotasDebitoFactura() + " AS SumaNotasDebito, "
                + " (SELECT ISNULL(CAST(SUM(NC.Total) AS decimal(18,2)), 0) FROM NotasCredito NC WHERE NC.IdFactura = F.Id AND NC.Anulado = 0) AS SumaNotasCreditoBrutas, "
                + " " + SqlFragmentosFacturaVenta.SaldoFactura() + " AS SaldoFactura, "
                + " " + SqlFragmentosFacturaVenta.SumaAbonosFactura() + " AS SumaAbonos, "
                + " " + SqlFragmentosFacturaVenta.SumaReembolsosFactura() + " AS SumaReembolsosPrevios"
                + " FROM FacturasVenta F" + hint
                + " LEFT JOIN Clientes CL ON CL.Id = F.IdCliente"
                + " LEFT JOIN ResolucionesFacturaVenta R ON R.Id = F.IdResolucion"
                + " WHERE F.Id = @IdFactura";

            // Stays null when no invoice matches; the method then returns null without reading any
            // details.
            EstadoFacturaParaNotaCredito estado = null;
            using (var cmd = new SqlCommand(sqlEncabezado, conn, transaction))
            {
                cmd.Parameters.AddWithValue("@IdFactura", idFactura);
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        estado = new EstadoFacturaParaNotaCredito
                        {
                            IdFactura = Convert.ToInt32(reader["Id"]),
                            Numero = Convert.ToString(reader["Numero"]),
                            IdCliente = Convert.ToInt32(reader["IdCliente"]),
                            NombreCliente = Convert.ToString(reader["NombreCliente"]),
                            Anulado = Convert.ToBoolean(reader["Anulado"]),
                            EsCotizacionOBorrador = Convert.ToInt32(reader["EsCotizacionOBorrador"]) == 1,
                            TipoResolucion = Convert.ToInt32(reader["TipoResolucion"]),
                            StatusCode = Convert.ToString(reader["StatusCode"]),
                            TotalNeto = Convert.ToDecimal(reader["TotalNeto"]),
                            TotalIva = Convert.ToDecimal(reader["TotalIva"]),
                            TotalImpuestoConsumo = Convert.ToDecimal(reader["TotalImpuestoConsumo"]),
                            TotalImpuestoSaludable = Convert.ToDecimal(reader["TotalImpuestoSaludable"]),
                            ReteIva = Convert.ToDecimal(reader["ReteIva"]),
                            ReteIca = Convert.ToDecimal(reader["ReteIca"]),
                            ReteRenta = Convert.ToDecimal(reader["ReteRenta"]),
                            ReteIvaNotasCreditoPrevias = Convert.ToDecimal(reader["ReteIvaNotasCreditoPrevias"]),
                            ReteIcaNotasCreditoPrevias = Convert.ToDecimal(reader["ReteIcaNotasCreditoPrevias"]),
                            ReteRentaNotasCreditoPrevias = Convert.ToDecimal(reader["ReteRentaNotasCreditoPrevias"]),
                            SumaNotasDebito = Convert.ToDecimal(reader["SumaNotasDebito"]),
                            SumaNotasCreditoBrutas = Convert.ToDecimal(reader["SumaNotasCreditoBrutas"]),
                            SaldoFactura = Convert.ToDecimal(reader["SaldoFactura"]),
                            SumaAbonos = Convert.ToDecimal(reader["SumaAbonos"]),
                            SumaReembolsosPrevios = Convert.ToDecimal(reader["SumaReembolsosPrevios"])
                        };
                    }
                }
            }

            if (estado == null) return null;

            string sqlDetalle = "SELECT FVD.Id, FVD.Cantidad, ISNULL(FVD.ValorIva, 0) AS ValorIva, FVD.ValorImpuestoConsumo, ISNULL(FVD.ValorImpuestoSaludable, 0) AS ValorImpuestoSaludable FROM FacturasVentaDetalle FVD WHERE FVD.IdFacturaVenta = @IdFactura";

            // Runs only after the header reader has been disposed, so the two readers never
            // overlap on the connection. It uses the same transaction, or none.
            using (var cmdDet = new SqlCommand(sqlDetalle, conn, transaction))
            {
                cmdDet.Parameters.AddWithValue("@IdFactura", idFactura);
                using (SqlDataReader reader = cmdDet.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var detalle = new DetalleFacturaParaNotaCredito
                        {
                            Id = Convert.ToInt32(reader["Id"]),
                            Cantidad = Convert.ToDecimal(reader["Cantidad"]),
                            ValorIva = Convert.ToDecimal(reader["ValorIva"]),
                            ValorImpuestoConsumo = Convert.ToDecimal(reader["ValorImpuestoConsumo"]),
                            ValorImpuestoSaludable = Convert.ToDecimal(reader["ValorImpuestoSaludable"])
                        };
                        // Keyed by the detail's Id; a repeated Id would overwrite the earlier
                        // entry instead of throwing.
                        estado.Detalles[detalle.Id] = detalle;
                    }
                }
            }

            return estado;
        }

        /// <summary>
        /// Returns the next credit-note number as text. Example: '9' sorts above '10' as text, but
        /// converted to int the highest is 10, so the result is '11'. UPDLOCK with HOLDLOCK, inside
        /// the caller's transaction, keeps the scanned rows locked until commit, so a concurrent
        /// save cannot read the same maximum.
        /// </summary>
        private string LeerProximoNumeroNotaCredito(SqlConnection conn, SqlTransaction transaction)
        {
            // Mayor número convertido a entero, no el mayor alfanumérico.
            using (var cmdActual = new SqlCommand(
                @"SELECT TOP 1 CONVERT(int, NC.Numero) + 1 FROM NotasCredito NC WITH (UPDLOCK, HOLDLOCK) ORDER BY CONVERT(int, NC.Numero) DESC",
                conn, transaction))
            {
                object valor = cmdActual.ExecuteScalar();
                // No rows gives null, which means this is the first credit note.
                if (valor != null && valor != DBNull.Value)
                    return Convert.ToInt32(valor).ToString();
            }

            using (var cmdParametros = new SqlCommand("ConsultarParametrosSistema", conn, transaction))
            {
                cmdParametros.CommandType = CommandType.StoredProcedure;
                using (SqlDataReader reader = cmdParametros.ExecuteReader())
                {
                    // The initial value is returned without adding 1, so it becomes the first
                    // number issued.
                    if (reader.Read() && reader["NotasCreditoInicial"] != DBNull.Value)
                        return Convert.ToInt32(reader["NotasCreditoInicial"]).ToString();
                }
            }

            // Throwing inside the caller's transaction rolls back the whole save.
            throw new InvalidOperationException(
                "No se pudo determinar el próximo número de nota crédito: no hay notas crédito y los parámetros del sistema no traen NotasCreditoInicial.");
        }

        /// <summary>
        /// Inserts the header and returns its Id from the procedure's scalar result. Unset optional
        /// employees and blank observations are sent as DBNull. The retentions come from the
        /// calculation and the total from the command.
        /// </summary>
        private int InsertarNotaCredito(SqlConnection conn, SqlTransaction transaction, NotaCreditoManualCommand command, string numero, CalculoNotaCreditoManual calculo)
        {
            using (var cmd = new SqlCommand("IngresarNotasCredito", conn, transaction))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@Numero", numero);
                cmd.Parameters.AddWithValue("@IdFactura", command.IdFactura);
                cmd.Parameters.AddWithValue("@Fecha", command.Fecha);
                cmd.Parameters.AddWithValue("@IdEmpleadoElaboro", command.IdEmpleadoElaboro);
                cmd.Parameters.AddWithValue("@IdEmpleadoReviso", (object)command.IdEmpleadoReviso ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@IdEmpleadoAprobo", (object)command.IdEmpleadoAprobo ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@IdEmpleadoContabilizo", (object)command.IdEmpleadoContabilizo ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@Observaciones", (object)NormalizarTexto(command.Observaciones) ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@Anulado", false);
                cmd.Parameters.AddWithValue("@Total", command.Total);
                cmd.Parameters.AddWithValue("@IdUsuarioInserto", command.IdUsuario);
                cmd.Parameters.AddWithValue("@IdUsuarioModifico", command.IdUsuario);
                cmd.Parameters.AddWithValue("@ReteIva", calculo.ReteIva);
                cmd.Parameters.AddWithValue("@ReteIca", calculo.ReteIca);
                cmd.Parameters.AddWithValue("@ReteRenta", calculo.ReteRenta);

                object valor = cmd.ExecuteScalar();
                if (valor == null || valor == DBNull.Value)
                    throw new InvalidOperationException("IngresarNotasCredito no devolvió el Id de la nota crédito.");

                return Convert.ToInt32(valor);
            }
        }

        /// <summary>
        /// Writes one line. A line that moves inventory must have a product, a quantity and an
        /// invoice detail; it gets an ENTRADA Kardex movement, then a detail row linked to that
        /// movement, and then a recalculation of that product's current balance. A line that does
        /// not move inventory writes only the detail row, with DBNull for the invoice detail and
        /// the Kardex Id.
        /// </summary>
        private void InsertarLineaNotaCredito(SqlConnection conn, SqlTransaction transaction, NotaCreditoManualCommand command, NotaCreditoManualLinea linea, int idNotaCredito, string numero)
        {
            int? idKardex = null;

            if (linea.MovProductos)
            {
                if (!linea.IdProducto.HasValue || !linea.Cantidad.HasValue || !linea.IdFacturasVentaDetalle.HasValue)
                    throw new InvalidOperationException("El ítem " + linea.Posicion + " mueve inventario pero no trae producto, cantidad o detalle de la factura.");

                using (var cmdKardex = new SqlCommand("IngresarKardex", conn, transaction))
                {
                    cmdKardex.CommandType = CommandType.StoredProcedure;
                    cmdKardex.Parameters.AddWithValue("@Tipo", "ENTRADA");
                    cmdKardex.Parameters.AddWithValue("@Fecha", command.Fecha);
                    cmdKardex.Parameters.AddWithValue("@Factura", (object)NormalizarTexto(command.TextoFacturaKardex) ?? DBNull.Value);
                    cmdKardex.Parameters.AddWithValue("@Cantidad", linea.Cantidad.Value);
                    // Every value and cost field of the movement is sent as 0. Only the quantity,
                    // product, dates and texts carry data.
                    cmdKardex.Parameters.AddWithValue("@ValUniBruto", 0m);
                    cmdKardex.Parameters.AddWithValue("@CostoBruto", 0m);
                    cmdKardex.Parameters.AddWithValue("@ValUniDes", 0m);
                    cmdKardex.Parameters.AddWithValue("@ValDes", 0m);
                    cmdKardex.Parameters.AddWithValue("@ValUniCDes", 0m);
                    cmdKardex.Parameters.AddWithValue("@CostoCDes", 0m);
                    cmdKardex.Parameters.AddWithValue("@ValUniIva", 0m);
                    cmdKardex.Parameters.AddWithValue("@ValIva", 0m);
                    cmdKardex.Parameters.AddWithValue("@ValUniCIva", 0m);
                    cmdKardex.Parameters.AddWithValue("@CostoCIva", 0m);
                    cmdKardex.Parameters.AddWithValue("@CantidadSaldo", 0m);
                    cmdKardex.Parameters.AddWithValue("@CostoSaldo", 0m);
                    cmdKardex.Parameters.AddWithValue("@CostoUnitario", 0m);
                    // Example: note number 15 gives NOTA CRÉDITO NÚMERO 15.
                    cmdKardex.Parameters.AddWithValue("@Descripcion", NormalizarTexto("NOTA CRÉDITO NÚMERO " + numero));
                    cmdKardex.Parameters.AddWithValue("@IdProducto", linea.IdProducto.Value);
                    // FechaInserto uses this machine's local clock, while Fecha is the note's date
                    // from the command.
                    cmdKardex.Parameters.AddWithValue("@FechaInserto", DateTime.Now);
                    cmdKardex.Parameters.AddWithValue("@IdNc", idNotaCredito);

                    object valor = cmdKardex.ExecuteScalar();
                    if (valor == null || valor == DBNull.Value)
                        throw new InvalidOperationException("IngresarKardex no devolvió el Id del movimiento del ítem " + linea.Posicion + ".");

                    // Kept so the detail row below can reference this movement, which is why
                    // Kardex is inserted first.
                    idKardex = Convert.ToInt32(valor);
                }
            }

            using (var cmd = new SqlCommand("IngresarNotasCreditoDetalle", conn, transaction))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@IdNotaCredito", idNotaCredito);
                cmd.Parameters.AddWithValue("@Concepto", (object)NormalizarTexto(linea.Concepto) ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@Valor", linea.Valor);
                cmd.Parameters.AddWithValue("@MovProductos", linea.MovProductos);
                cmd.Parameters.AddWithValue("@IdFacturasVentaDetalle", linea.MovProductos ? (object)linea.IdFacturasVentaDetalle.Value : DBNull.Value);
                cmd.Parameters.AddWithValue("@IdKardex", idKardex.HasValue ? (object)idKardex.Value : DBNull.Value);
                cmd.Parameters.AddWithValue("@IdUsuarioInserto", command.IdUsuario);
                cmd.Parameters.AddWithValue("@IdUsuarioModifico", command.IdUsuario);

                cmd.ExecuteScalar();
            }

            if (linea.MovProductos)
            {
                // Runs after both inserts, so the recalculated balance includes the new movement.
                using (var cmd = new SqlCommand("ModificarProductoSaldoActual", conn, transaction))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@Id", linea.IdProducto.Value);
                    cmd.Parameters.AddWithValue("@IdUsuarioModifico", command.IdUsuario);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        private static string NormalizarTexto(string texto)
        {
            // Example: '  devolución ' becomes DEVOLUCIÓN. Null, empty or whitespace-only text
            // becomes null, which the callers turn into DBNull.
            return texto == null || texto.Trim().Length == 0 ? null : texto.Trim().ToUpper();
        }

        /// <summary>
        /// Returns the next voucher number for the company from ConsultarCEProximoNum, or CeInicial
        /// from the system parameters when that returns nothing. If neither gives a value it
        /// throws, which rolls back the caller's transaction.
        /// </summary>
        private int ConsultarProximoNumeroCe(SqlConnection conn, SqlTransaction transaction, int idEmpresa)
        {
            using (var cmd = new SqlCommand("ConsultarCEProximoNum", conn, transaction))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@IdEmpresa", idEmpresa);
                object valor = cmd.ExecuteScalar();
                if (valor != null && valor != DBNull.Value)
                    return Convert.ToInt32(valor);
            }

            using (var cmd = new SqlCommand("ConsultarParametrosSistema", conn, transaction))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read() && reader["CeInicial"] != DBNull.Value)
                        return Convert.ToInt32(reader["CeInicial"]);
                }
            }

            throw new InvalidOperationException("No se pudo determinar el próximo número de comprobante de egreso: la empresa no tiene CE y los parámetros del sistema no traen CeInicial.");
        }

        private int ExecuteDelete(SqlConnection conn, SqlTransaction transaction, string sql, int idNotaCredito)
        {
            using (var cmd = new SqlCommand(sql, conn, transaction))
            {
                cmd.Parameters.AddWithValue("@IdNc", idNotaCredito);
                return cmd.ExecuteNonQuery();
            }
        }
    }
}
