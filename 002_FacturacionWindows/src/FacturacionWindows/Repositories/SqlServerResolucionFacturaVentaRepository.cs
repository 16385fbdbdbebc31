/*
 * Serves the numbering ranges in ResolucionesFacturaVenta through Dapper on SQL Server. It covers
 * plain lookups and edits, the T-SQL batches that hand a number to a draft sale, and the upkeep of
 * the libres table, which records numbers released, vetoed, occupied or disabled outside the
 * counter. Each method opens its own connection with PrioridadInterbloqueo.Nueva, unless the
 * caller lends one, and runs the call through ReintentoInterbloqueo.Ejecutar with a label unless
 * it is on a lent connection. The batches that change a counter or a libres row first read the
 * range row WITH (UPDLOCK), so they serialize on that row. ObtenerProximoNumero mirrors the
 * reservation's skip rules without locks, and the methods near the end feed a sweep that registers
 * historical holes in the numbering.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using FacturacionWindows.Infrastructure.Configuration;
using FacturacionWindows.Models;
using FacturacionWindows.Services;
using FacturacionWindows.Utilidades;

namespace FacturacionWindows.Repositories
{
    /// <summary>
    /// The lookup and validation queries fix IdEmpresa = 1 in their SQL. Insertar takes the company
    /// from the model, and ReservarContadorValidado takes it from the validated range. Several
    /// reservation batches select the range by Id alone.
    /// </summary>
    public class SqlServerResolucionFacturaVentaRepository : IResolucionFacturaVentaRepository
    {
        /// <summary>
        /// Column list shared by ObtenerTodas, ObtenerPorTipos, Buscar, ObtenerPorId and
        /// ObtenerPorIdParaConfirmar. resolution_id is aliased to ResolutionIdDian so Dapper fills
        /// that property by name. ObtenerNumeracionesSolapadas writes the same list out inline, so
        /// a new column has to be added in both places.
        /// </summary>
        private const string ColumnasSelect = @"
            Id,
            IdEmpresa,
            NumeroInicial,
            NumeroFinal,
            NumeroActual,
            Resolucion,
            Orden,
            Activo,
            Prefijo,
            Tipo,
            FechaExpedicion,
            DuracionMeses,
            resolution_id AS ResolutionIdDian";

        /// <summary>
        /// Timeout de los comandos cortos del pipeline de reserva y de la busqueda de huecos: no deben
        /// colgar a las cajas ante un candado o contencion imprevista.
        /// </summary>
        private const int TIMEOUT_COMANDO_SEGUNDOS = 30;

        /// <summary>
        /// Tope de contadores que ObtenerProximoNumero recorre en el SQL para saltar numeros ocupados
        /// (facturados, dentro de un borrador en vuelo o con renglon en libres).
        /// </summary>
        private const int MAXIMO_SALTOS_PROXIMO_NUMERO = 1000;

        /// <summary>
        /// Timeout de la busqueda del mayor 'BORRn' citado en los detalles de caja del ultimo mes (M-2).
        /// </summary>
        private const int TIMEOUT_PISO_CAJA_SEGUNDOS = 120;

        /// <summary>
        /// Returns the active ranges of company 1 ordered by Tipo, then Orden, then Id, so each
        /// type's ranges come together in their configured order. An empty table gives an empty
        /// list.
        /// </summary>
        public List<ResolucionFacturaVenta> ObtenerTodas()
        {
            // The using declaration disposes the connection when the method returns, which is
            // after the lambda has run and ToList has built the list.
            using var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString());
            return ReintentoInterbloqueo.Ejecutar(
                "ResolucionFacturaVentaRepository.ObtenerTodas",
                () => connection.Query<ResolucionFacturaVenta>($@"
                SELECT {ColumnasSelect}
                FROM ResolucionesFacturaVenta
                WHERE IdEmpresa = 1 AND Activo = 1
                ORDER BY Tipo, Orden, Id").ToList());
        }

        /// <summary>
        /// Returns the active ranges of company 1 whose Tipo is in tipos. With soloVigentes it
        /// returns only those still within their validity window and not exhausted.
        /// </summary>
        public List<ResolucionFacturaVenta> ObtenerPorTipos(List<int> tipos, bool soloVigentes = false)
        {
            // A null or empty tipos returns an empty list without a round trip. The guard also
            // keeps the SQL from ending in Tipo IN (), which SQL Server rejects as a syntax error.
            if (tipos == null || tipos.Count == 0)
                return new List<ResolucionFacturaVenta>();

            // The integers are inlined as literal text; for example, tipos [1, 4] becomes Tipo IN
            // (1,4). A duplicate such as [4, 4] only repeats a value that IN treats once.
            var tiposStr = string.Join(",", tipos);
            var sql = $@"
                SELECT {ColumnasSelect}
                FROM ResolucionesFacturaVenta
                WHERE IdEmpresa = 1 
                  AND Activo = 1
                  AND Tipo IN ({tiposStr})";
            // Keeps rows with no FechaExpedicion, or whose expedition date plus DuracionMeses
            // (null counts as 0) is on or after today's date. A range issued for 6 months
            // therefore stays usable through its whole last day, and a zero-month range only on
            // its expedition day. NumeroActual <= NumeroFinal drops exhausted ranges, such as
            // final 500 with counter 501.
            if (soloVigentes)
            {
                sql += @"
                  AND (FechaExpedicion IS NULL 
                       -- Vigente TODO el día del vencimiento (mismo criterio que el modelo:
                       -- ResolucionFacturaVenta.EstaVencida = FechaVencimiento < hoy)
                       OR DATEADD(MONTH, ISNULL(DuracionMeses, 0), FechaExpedicion) >= CAST(GETDATE() AS date))
                  AND NumeroActual <= NumeroFinal";
            }
            // ORDER BY is appended last so that it follows the optional filter. Any new condition
            // has to be added before this line.
            sql += " ORDER BY Tipo, Orden, Id";

            using var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString());
            // Runs the built text without parameters, because the type list is already inlined in
            // it.
            return ReintentoInterbloqueo.Ejecutar(
                "ResolucionFacturaVentaRepository.ObtenerPorTipos",
                () => connection.Query<ResolucionFacturaVenta>(sql).ToList());
        }

        /// <summary>
        /// Same filters as ObtenerPorTipos, plus a substring match on the Resolucion text.
        /// </summary>
        public List<ResolucionFacturaVenta> Buscar(string textoBusqueda, List<int> tipos, bool soloVigentes = false)
        {
            // Blank or whitespace text means no search. The call then returns exactly what
            // ObtenerPorTipos gives, including its empty result for empty tipos.
            if (string.IsNullOrWhiteSpace(textoBusqueda))
                return ObtenerPorTipos(tipos, soloVigentes);

            // Same guard as ObtenerPorTipos. It is checked after the blank-text branch, so both
            // paths return an empty list for empty tipos.
            if (tipos == null || tipos.Count == 0)
                return new List<ResolucionFacturaVenta>();

            var tiposStr = string.Join(",", tipos);
            var sql = $@"
                SELECT {ColumnasSelect}
                FROM ResolucionesFacturaVenta
                WHERE IdEmpresa = 1 
                  AND Activo = 1
                  AND Tipo IN ({tiposStr})
                  AND Resolucion LIKE @Busqueda";
            // Copy of the validity filter in ObtenerPorTipos. The two must change together, or the
            // search and the plain list will disagree about which ranges are current.
            if (soloVigentes)
            {
                sql += @"
                  AND (FechaExpedicion IS NULL 
                       -- Vigente TODO el día del vencimiento (mismo criterio que el modelo:
                       -- ResolucionFacturaVenta.EstaVencida = FechaVencimiento < hoy)
                       OR DATEADD(MONTH, ISNULL(DuracionMeses, 0), FechaExpedicion) >= CAST(GETDATE() AS date))
                  AND NumeroActual <= NumeroFinal";
            }
            sql += " ORDER BY Tipo, Orden, Id";

            using var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString());
            // The search text is passed as a parameter wrapped in percent signs, so 123 becomes
            // %123% and matches any Resolucion containing it.
            return ReintentoInterbloqueo.Ejecutar(
                "ResolucionFacturaVentaRepository.Buscar",
                () => connection.Query<ResolucionFacturaVenta>(sql, new { Busqueda = $"%{textoBusqueda}%" }).ToList());
        }

        /// <summary>
        /// Returns the active range of company 1 with that Id. It returns null when the Id does not
        /// exist, the range is inactive or it belongs to another company, because
        /// QueryFirstOrDefault gives default for a reference type.
        /// </summary>
        public ResolucionFacturaVenta ObtenerPorId(int id)
        {
            using var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString());
            return ReintentoInterbloqueo.Ejecutar(
                "ResolucionFacturaVentaRepository.ObtenerPorId",
                () => connection.QueryFirstOrDefault<ResolucionFacturaVenta>($@"
                SELECT {ColumnasSelect}
                FROM ResolucionesFacturaVenta
                WHERE Id = @Id AND IdEmpresa = 1 AND Activo = 1", new { Id = id }));
        }

        /// <summary>
        /// Apart from the Activo filter, it still requires company 1. It returns null only when the
        /// Id is absent or belongs to another company.
        /// </summary>
        public ResolucionFacturaVenta ObtenerPorIdParaConfirmar(int id)
        {
            // Sin filtro Activo = 1: tambien lee una numeracion inactivada
            using var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString());
            return ReintentoInterbloqueo.Ejecutar(
                "ResolucionFacturaVentaRepository.ObtenerPorIdParaConfirmar",
                () => connection.QueryFirstOrDefault<ResolucionFacturaVenta>($@"
                SELECT {ColumnasSelect}
                FROM ResolucionesFacturaVenta
                WHERE Id = @Id AND IdEmpresa = 1", new { Id = id }));
        }

        /// <summary>
        /// Sets the display order of an active range of company 1 and stamps the modifying user and
        /// time. It returns false when no row matched, for example an inactive or missing range,
        /// and nothing is changed in that case.
        /// </summary>
        public bool ActualizarOrden(int id, int nuevoOrden, int idUsuario)
        {
            using var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString());
            var rows = ReintentoInterbloqueo.Ejecutar(
                "ResolucionFacturaVentaRepository.ActualizarOrden",
                () => connection.Execute(@"
                UPDATE ResolucionesFacturaVenta
                SET Orden = @Orden,
                    IdUsuarioModifico = @IdUsuario,
                    FechaModifico = GETDATE()
                WHERE Id = @Id AND IdEmpresa = 1 AND Activo = 1",
                new { Id = id, Orden = nuevoOrden, IdUsuario = idUsuario }));
            // Execute returns the UPDATE's affected row count. Id identifies a single range, so a
            // success gives 1.
            return rows > 0;
        }

        /// <summary>
        /// Row shape of the result set of ActualizarNumeroActual. Accion is a one-letter code, and
        /// Numero is either a libres number or, for code F, a status count.
        /// </summary>
        private class FilaActualizarNumeroActual
        {
            /// <summary>
            /// One of V, L, A, X or F as written by the batch. It is read after Trim and
            /// upper-casing.
            /// </summary>
            public string Accion { get; set; }
            /// <summary>
            /// The libres number for V, L, A and X. For F it is 0 when the range was not found, -1
            /// when unconfirmed libres blocked the change, and otherwise the row count of the
            /// counter update.
            /// </summary>
            public int Numero { get; set; }
        }

        /// <summary>
        /// Moves a range's counter to numeroActual in one transaction and keeps the libres table
        /// consistent with the move. Lowering the counter past L rows is allowed only for numbers
        /// listed in confirmados; those rows become V because the counter will hand them out again.
        /// With vigente set, raising the counter, or lowering an exhausted range back inside its
        /// bounds, turns suitable V rows back into L. prefijo builds the document number that is
        /// checked against existing invoices.
        /// </summary>
        public ResultadoActualizarNumeroActual ActualizarNumeroActual(
            int id, int numeroActual, int idUsuario, string prefijo, bool vigente, IList<int> confirmados)
        {
            // Private copy of confirmados, with null turned into an empty list, because Dapper
            // expands the list for NOT IN @Confirmados. With an empty list nothing counts as
            // confirmed, so any L row at or above the new counter blocks the change.
            var lstConfirmados = confirmados == null ? new List<int>() : new List<int>(confirmados);

            // The two revivals in the batch below exclude each other. Reopening needs the old
            // counter above NumeroFinal and the new one inside the range; raising needs the new
            // counter above the old one. Example of raising a current range: moving the counter
            // from 100 to 120 turns V rows 100 to 119 back into L, reported as L. A number is
            // skipped when it has an invoice outside the draft range, a draft of this range
            // reserves it, or it is an H row evaluated in an earlier year.
            using var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString());
            // The range row is locked first; a missing or inactive range answers only F 0.
            // Unconfirmed L rows at or above the new counter are collected as X, and if there are
            // any the batch rolls back and answers them plus F -1. Otherwise it sets the counter,
            // turns L rows at or above it into V, and runs at most one revival. Example: lowering
            // 120 to 100 with L rows 105 and 110, both confirmed, gives V 105, V 110 and F 1.
            // Without 110 in confirmados it gives X 110 and F -1, and nothing changes.
            var filas = ReintentoInterbloqueo.Ejecutar(
                "ResolucionFacturaVentaRepository.ActualizarNumeroActual",
                () => connection.Query<FilaActualizarNumeroActual>(@"
                SET NOCOUNT ON; SET XACT_ABORT ON;

                DECLARE @Anterior INT, @NumeroInicial INT, @NumeroFinal INT, @Filas INT;
                DECLARE @Res TABLE (Accion CHAR(1) NOT NULL, Numero INT NOT NULL);
                SET @Prefijo = ISNULL(@Prefijo, '');

                BEGIN TRAN;

                SELECT @Anterior = NumeroActual, @NumeroInicial = NumeroInicial, @NumeroFinal = NumeroFinal
                FROM ResolucionesFacturaVenta WITH (UPDLOCK, ROWLOCK)
                WHERE Id = @IdResolucion AND IdEmpresa = 1 AND Activo = 1;

                IF @@ROWCOUNT = 0 BEGIN ROLLBACK; SELECT 'F' AS Accion, 0 AS Numero; RETURN; END

                -- Guarda (D-18): ningun libre L alcanzado que no se haya mostrado y confirmado
                INSERT INTO @Res (Accion, Numero)
                SELECT 'X', Numero
                FROM __BradavelNumerosLibres
                WHERE IdResolucion = @IdResolucion AND Estado = 'L' AND Numero >= @NumeroActual AND Numero NOT IN @Confirmados;

                IF EXISTS (SELECT 1 FROM @Res)
                BEGIN
                    ROLLBACK;   -- la variable de tabla sobrevive al ROLLBACK
                    SELECT Accion, Numero FROM @Res UNION ALL SELECT 'F', -1;
                    RETURN;
                END

                UPDATE ResolucionesFacturaVenta
                SET NumeroActual = @NumeroActual,
                    IdUsuarioModifico = @IdUsuario,
                    FechaModifico = GETDATE()
                WHERE Id = @IdResolucion;

                SET @Filas = @@ROWCOUNT;

                -- Bajada: los libres L confirmados que el contador alcanza pasan a V (T13)
                UPDATE __BradavelNumerosLibres
                SET Estado = 'V',
                    Detalle = LEFT(ISNULL(Detalle, '') + ' | V: F2 puso el contador en ' + CONVERT(VARCHAR(10), @NumeroActual) + ' ' + CONVERT(VARCHAR(19), GETDATE(), 120), 400)
                OUTPUT 'V', inserted.Numero INTO @Res (Accion, Numero)
                WHERE IdResolucion = @IdResolucion
                  AND Estado = 'L'
                  AND Numero >= @NumeroActual;

                -- Agotada que vuelve a vigente (D6, O-64): los V por debajo del contador nuevo vuelven a L, con las guardas del revivir de D-14
                -- (y la de O-65: el borrador anulado que conserva el numero tambien lo bloquea). Excluyente con la subida: aqui @Anterior > @NumeroFinal >= @NumeroActual
                IF @Vigente = 1 AND @Anterior > @NumeroFinal AND @NumeroActual <= @NumeroFinal
                    UPDATE NL
                    SET Estado = 'L',
                        Detalle = LEFT(ISNULL(NL.Detalle, '') + ' | L: F2 bajo el contador de la agotada de ' + CONVERT(VARCHAR(10), @Anterior) + ' a ' + CONVERT(VARCHAR(10), @NumeroActual) + ' ' + CONVERT(VARCHAR(19), GETDATE(), 120), 400)
                    OUTPUT 'A', inserted.Numero INTO @Res (Accion, Numero)
                    FROM __BradavelNumerosLibres NL
                    WHERE NL.IdResolucion = @IdResolucion
                      AND NL.Estado = 'V'
                      AND NL.Numero < @NumeroActual
                      AND NL.Numero BETWEEN @NumeroInicial AND @NumeroFinal
                      AND NOT (NL.Origen = 'H' AND YEAR(NL.FechaLibre) < YEAR(GETDATE()))
                      AND NOT EXISTS (SELECT 1 FROM FacturasVenta F
                                      WHERE F.Numero = @Prefijo + CONVERT(NVARCHAR(20), NL.Numero)
                                        AND F.IdResolucion <> @IdResolucionBorrador
                                        AND NOT EXISTS (SELECT 1 FROM ResolucionesFacturaVenta RX WHERE RX.Id = F.IdResolucion AND RX.Tipo NOT IN (4, 7)))
                      AND NOT EXISTS (SELECT 1 FROM FacturasVenta B
                                      WHERE B.NumeroReservado = NL.Numero
                                        AND B.IdResolucion = @IdResolucionBorrador
                                        AND B.CorrelativoUnicoCarga = CONVERT(NVARCHAR(50), @IdResolucion));

                -- Subida en numeracion vigente (D-14): los V del tramo que el contador ya no recorrera vuelven a L, con las guardas del paso 3c de ReservarNumero
                IF @Vigente = 1 AND @NumeroActual > @Anterior
                    UPDATE NL
                    SET Estado = 'L',
                        Detalle = LEFT(ISNULL(NL.Detalle, '') + ' | L: F2 subio el contador de ' + CONVERT(VARCHAR(10), @Anterior) + ' a ' + CONVERT(VARCHAR(10), @NumeroActual) + ' ' + CONVERT(VARCHAR(19), GETDATE(), 120), 400)
                    OUTPUT 'L', inserted.Numero INTO @Res (Accion, Numero)
                    FROM __BradavelNumerosLibres NL
                    WHERE NL.IdResolucion = @IdResolucion
                      AND NL.Estado = 'V'
                      AND NL.Numero >= @Anterior
                      AND NL.Numero < @NumeroActual
                      AND NL.Numero BETWEEN @NumeroInicial AND @NumeroFinal
                      -- R4 (tanda 3b): un H de un año anterior no se revive; lo inhabilita la proxima reserva (ReservarNumero, paso 1b-bis)
                      AND NOT (NL.Origen = 'H' AND YEAR(NL.FechaLibre) < YEAR(GETDATE()))
                      AND NOT EXISTS (SELECT 1 FROM FacturasVenta F
                                      WHERE F.Numero = @Prefijo + CONVERT(NVARCHAR(20), NL.Numero)
                                        AND F.IdResolucion <> @IdResolucionBorrador
                                        AND NOT EXISTS (SELECT 1 FROM ResolucionesFacturaVenta RX WHERE RX.Id = F.IdResolucion AND RX.Tipo NOT IN (4, 7)))
                      AND NOT EXISTS (SELECT 1 FROM FacturasVenta B
                                      WHERE B.NumeroReservado = NL.Numero
                                        AND B.IdResolucion = @IdResolucionBorrador
                                        AND B.CorrelativoUnicoCarga = CONVERT(NVARCHAR(50), @IdResolucion));

                COMMIT;
                SELECT Accion, Numero FROM @Res UNION ALL SELECT 'F', @Filas;",
                    new { IdResolucion = id, NumeroActual = numeroActual, IdUsuario = idUsuario,
                          Prefijo = prefijo ?? "", Vigente = vigente, Confirmados = lstConfirmados,
                          IdResolucionBorrador = IdResolucionBorrador },
                    commandTimeout: TIMEOUT_COMANDO_SEGUNDOS));

            // Sorts the returned rows into the result lists by code. The count carried by the F
            // row goes into Filas.
            var mover = new ResultadoActualizarNumeroActual();
            foreach (var fila in filas)
            {
                // Accion comes back as CHAR(1). The null check, Trim and upper-casing make padding
                // or case harmless, and any code not listed is ignored.
                switch ((fila.Accion ?? "").Trim().ToUpperInvariant())
                {
                    case "V": mover.Anulados.Add(fila.Numero); break;
                    case "L": mover.Revividos.Add(fila.Numero); break;
                    case "A": mover.RevividosAlReabrirAgotada.Add(fila.Numero); break;
                    case "X": mover.NoConfirmados.Add(fila.Numero); break;
                    // Each path of the batch ends with exactly one F row, so Filas is always set
                    // to 0, -1 or the update's row count.
                    case "F": mover.Filas = fila.Numero; break;
                }
            }
            // OUTPUT and UNION ALL give no guaranteed row order, so each list is sorted ascending
            // before it is returned.
            mover.Anulados.Sort();
            mover.Revividos.Sort();
            mover.RevividosAlReabrirAgotada.Sort();
            mover.NoConfirmados.Sort();
            return mover;
        }

        /// <summary>
        /// Hands out a number in a single statement. The UPDATE raises the counter by one, and
        /// OUTPUT deleted.NumeroActual captures the value before the raise. A counter of 57
        /// therefore returns 57 and leaves 58, with no gap between the read and the increment. The
        /// number is then written to NumeroReservado of the draft row given by
        /// idFacturaVentaOrigen's sibling parameter idFacturaVenta.
        /// </summary>
        [Obsolete("Numeración sin huecos: un número electrónico ya no vuelve al contador y esta reserva solo toma el contador (no entrega los números libres ni salta los que ya tienen factura o están en vuelo); la reserva es ReservarNumero(idResolucion, prefijo, ...) con números libres. Sin llamadores; se conserva solo como referencia de lo que siguen haciendo los exes 3.58.50-53.")]
        public int ReservarNumero(int idResolucion, int idFacturaVenta)
        {
            using var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString());

            // Runs directly on the connection, outside ReintentoInterbloqueo. The RAISERROR for a
            // missing range has severity 16, so it reaches the caller as a SqlException from
            // ExecuteScalar.
            return connection.ExecuteScalar<int>(@"
                SET NOCOUNT ON;

                DECLARE @Reservado TABLE (Numero INT NOT NULL);

                -- Entrega + incremento atomicos: deleted.NumeroActual es el numero entregado
                UPDATE ResolucionesFacturaVenta
                SET NumeroActual = NumeroActual + 1
                OUTPUT deleted.NumeroActual INTO @Reservado
                WHERE Id = @IdResolucion;

                IF @@ROWCOUNT <> 1
                BEGIN
                    RAISERROR('ReservarNumero: no existe la numeracion con Id %d.', 16, 1, @IdResolucion);
                    RETURN;
                END

                DECLARE @Numero INT;
                SELECT @Numero = Numero FROM @Reservado;

                -- Anotacion del numero entregado en la fila borrador (corre en el servidor aunque el cliente muera)
                UPDATE FacturasVenta
                SET NumeroReservado = @Numero
                WHERE Id = @IdFacturaVenta;

                SELECT @Numero;",
                new { IdResolucion = idResolucion, IdFacturaVenta = idFacturaVenta });
        }

        /// <summary>
        /// Returns a number only when it was the last one handed out. With numero 57 the counter
        /// must read 58; it goes back to 57, the draft's NumeroReservado is cleared and the method
        /// returns true. If the counter reads 59, a later reservation exists, nothing changes and
        /// the method returns false.
        /// </summary>
        [Obsolete("Numeración sin huecos: un número electrónico ya no vuelve al contador (el que se suelta queda como libre en __BradavelNumerosLibres y lo entrega ReservarNumero con números libres). Sin llamadores; se conserva solo como referencia de lo que siguen haciendo los exes 3.58.50-53.")]
        public bool LiberarNumero(int idResolucion, int idFacturaVenta, int numero)
        {
            using var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString());

            // Devuelve 1 si habia relacion (numero devuelto al contador + borrador limpiado), 0 si no
            var resultado = connection.ExecuteScalar<int>(@"
                SET NOCOUNT ON;

                -- Devuelve el numero al contador SOLO si nadie tomo otro despues
                UPDATE ResolucionesFacturaVenta
                SET NumeroActual = @Numero
                WHERE Id = @IdResolucion
                  AND NumeroActual = @Numero + 1;

                IF @@ROWCOUNT = 1
                BEGIN
                    UPDATE FacturasVenta
                    SET NumeroReservado = NULL
                    WHERE Id = @IdFacturaVenta;

                    SELECT 1;
                END
                ELSE
                BEGIN
                    SELECT 0;
                END",
                new { IdResolucion = idResolucion, IdFacturaVenta = idFacturaVenta, Numero = numero });

            return resultado == 1;
        }

        // ---------------------------------------------------------------
        //  Reserva del numero interno (numeracion sin huecos)
        // ---------------------------------------------------------------

        /// <summary>Id de la resolucion sintetica de los documentos internos (Enumeradores.ResolucionesFacturasVenta)</summary>
        private static int IdResolucionBorrador => Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador);

        /// <summary>Texto de columna char(1) para los parametros de Dapper (evita depender de la version de Dapper)</summary>
        private static DbString Char1(string valor) => new DbString { Value = valor, IsAnsi = true, IsFixedLength = true, Length = 1 };

        // ---------------------------------------------
        //  Reserva del numero de un borrador (F11/F12)
        // ---------------------------------------------
        public ResultadoReservaNumero ReservarNumero(int idResolucion, string prefijo, int idFacturaVenta,
                                                     int? idFacturaVentaOrigen, int? idUsuario, bool soloContador)
        {
            // Plain reservation for a draft, with no lent connection and no recovery evidence. The
            // batch runs on this repository's connection through the wrapper, and step 4 marks the
            // draft R. soloContador decides whether step 2 may take a libre and whether step 3
            // skips counter numbers that have any libres row.
            return ReservarNumeroInterno(idResolucion, prefijo, idFacturaVenta, idFacturaVentaOrigen,
                idUsuario, soloContador, null, null);
        }

        /// <summary>
        /// Counter-only mode that still claims the oldest libre. soloContador is true, so step 3
        /// skips every number that has a libres row, but tomarLibresSoloGuardar lets step 2 run
        /// first and hand out an L number below the counter.
        /// </summary>
        public ResultadoReservaNumero ReservarNumeroSoloGuardarLibres(int resolucion, string prefijo,
                                                                     int factura, int? origen, int? usuario)
            => ReservarNumeroInterno(resolucion, prefijo, factura, origen, usuario, true, null, null,
                tomarLibresSoloGuardar: true);

        // Reserva con la numeracion ya validada: sin origen y con el contador esperado se reserva directo el contador;
        // si no, la reserva completa comprueba que entregue el numero esperado
        internal ResultadoReservaNumero ReservarNumeroValidado(int idResolucion, string prefijo, int factura,
            int? origen, int usuario, int numeroEsperado, SqlConnection conexion,
            ResolucionFacturaVenta resolucion, string nit)
        {
            // The direct path needs no origin draft and a counter that still equals the number the
            // caller validated, for example expected 300 with resolucion.NumeroActual 300. A copy
            // with an origin always goes through the full pipeline, which takes the family lock.
            if (!origen.HasValue && resolucion != null && numeroEsperado == resolucion.NumeroActual)
            {
                var directa = ReservarContadorValidado(conexion, resolucion, factura, usuario, numeroEsperado, nit);
                // A null result means the counter matched but the number could not be used as it
                // was: it had a libres row, an L row existed below it, an invoice used the
                // document, or a draft reserved it. The full pipeline then decides. A row with
                // CambioNumeroValidado set is returned unchanged.
                if (directa != null) return directa;
            }

            // Full pipeline with numeroEsperadoValidado. If the batch would hand out any other
            // number, it rolls back everything and answers Numero null, CambioNumeroValidado 1 and
            // the detected number. The caller can then report the change instead of issuing an
            // unexpected number.
            return ReservarNumeroInterno(idResolucion, prefijo, factura, origen, usuario, false,
                conexion, null, numeroEsperado, resolucion, nit);
        }

        /// <summary>
        /// Reserves the validated counter number in one transaction. The range row is re-read under
        /// UPDLOCK with every validated attribute: company, type, prefix, bounds, DIAN id, the
        /// company's NIT and today inside the validity window. A mismatch raises an error, and a
        /// different counter answers CambioNumeroValidado 1. Otherwise the number must be in range,
        /// below int.MaxValue, have no libres row, have no L row below it, and be unused by
        /// invoices and draft reservations. Only then does the draft, which must be completely
        /// untouched, get it with state R, and the counter moves to number + 1.
        /// </summary>
        private ResultadoReservaNumero ReservarContadorValidado(SqlConnection c, ResolucionFacturaVenta r,
            int factura, int usuario, int numero, string nit)
        {
            // BeginTransaction needs c to be open already. Every RAISERROR in the batch reaches C#
            // as a SqlException before Commit. Disposing the transaction then rolls back,
            // including a draft update made before the counter check failed.
            using var transaccion = c.BeginTransaction();
            // Documento is the prefix followed by the number in invariant digits, and a null
            // prefix concatenates as empty in C#, so prefix FE and 300 give FE300. ReservaLocal
            // puts a fresh GUID in N format into the draft's response column. The command timeout
            // is 5 seconds.
            var resultado = c.QueryFirstOrDefault<ResultadoReservaNumero>(@"SET NOCOUNT ON; SET XACT_ABORT ON;
                DECLARE @Actual int;
                SELECT @Actual=NumeroActual FROM ResolucionesFacturaVenta WITH(UPDLOCK,ROWLOCK)
                    WHERE Id=@R AND IdEmpresa=@Empresa AND Tipo=@Tipo AND ISNULL(Prefijo,'')=@Prefijo
                    AND NumeroInicial=@Inicial AND NumeroFinal=@Final AND Activo=1
                    AND ISNULL(resolution_id,-1)=ISNULL(@Dian,-1)
                    AND CONVERT(date,GETDATE()) BETWEEN CONVERT(date,FechaExpedicion)
                        AND CONVERT(date,DATEADD(MONTH,DuracionMeses,FechaExpedicion))
                    AND EXISTS(SELECT 1 FROM Empresas WHERE Id=@Empresa AND NumIdentidad=@Nit);
                IF @Actual IS NULL RAISERROR('La numeracion cambio antes de reservar.',16,1);
                ELSE IF @Actual<>@N SELECT CAST(NULL AS int) Numero,CAST(1 AS bit) CambioNumeroValidado;
                ELSE IF @N BETWEEN @Inicial AND @Final AND @N<2147483647
                    AND NOT EXISTS(SELECT 1 FROM __BradavelNumerosLibres WITH(UPDLOCK,HOLDLOCK)
                        WHERE IdResolucion=@R AND (Numero=@N OR Estado='L' AND Numero<@N))
                    AND NOT EXISTS(SELECT 1 FROM FacturasVenta WHERE Numero=@Documento AND IdResolucion<>@B
                        AND NOT EXISTS(SELECT 1 FROM ResolucionesFacturaVenta RX WHERE RX.Id=FacturasVenta.IdResolucion AND RX.Tipo NOT IN(4,7)))
                    AND NOT EXISTS(SELECT 1 FROM FacturasVenta WHERE CorrelativoUnicoCarga=CONVERT(nvarchar(50),@R)
                        AND NumeroReservado=@N AND IdResolucion=@B)
                BEGIN
                    UPDATE FacturasVenta SET NumeroReservado=@N,EstadoNumeroReservado='R',RespuestaSoenac=@ReservaLocal
                    WHERE Id=@Id AND IdEmpresa=@Empresa AND IdResolucion=@B AND Anulado=0
                        AND IdFacturaVentaOrigen IS NULL AND CorrelativoUnicoCarga=CONVERT(nvarchar(50),@R)
                        AND NumeroReservado IS NULL AND ISNULL(EstadoNumeroReservado,'')=''
                        AND ISNULL(uuid,'')='' AND ISNULL(status_code,'')='' AND ISNULL(is_valid,0)=0
                        AND ISNULL(DATALENGTH(JsonSoenac),0)=0 AND ISNULL(DATALENGTH(RespuestaSoenac),0)=0;
                    IF @@ROWCOUNT<>1 RAISERROR('La venta cambio antes de asignar el numero. Consulte el mismo borrador.',16,1);
                    ELSE BEGIN
                        UPDATE ResolucionesFacturaVenta SET NumeroActual=@N+1 WHERE Id=@R AND NumeroActual=@N;
                        IF @@ROWCOUNT<>1 RAISERROR('No se confirmo el contador de la venta.',16,1);
                        ELSE SELECT @N Numero,'C' Fuente,CAST(0 AS bit) CambioNumeroValidado;
                    END
                END;",
                new { R = r.Id, Empresa = r.IdEmpresa, Tipo = r.Tipo, Prefijo = r.Prefijo ?? "", Inicial = r.NumeroInicial,
                      Final = r.NumeroFinal, Dian = r.ResolutionIdDian, Nit = nit, N = numero,
                      Documento = r.Prefijo + numero.ToString(System.Globalization.CultureInfo.InvariantCulture),
                      B = IdResolucionBorrador, Id = factura,
                      ReservaLocal = "R|RESERVA_LOCAL_V76|http=0|" + Guid.NewGuid().ToString("N") },
                transaction: transaccion, commandTimeout: 5);
            // When no branch selected, for example because the number already had a libres row,
            // Dapper got no row and resultado is null. This Commit then closes a transaction that
            // changed nothing.
            transaccion.Commit();
            return resultado;
        }

        // Reserva del contador para una venta pendiente: el numero queda en uso (U) en libres por este borrador
        internal ResultadoReservaNumero ReservarContadorPendiente(SqlConnection conexion, ResolucionFacturaVenta resolucion,
            int factura, int usuario, string nit, int? numeroEnRevision)
        {
            // Reserves a counter number for a pending sale. It takes the counter only, never a
            // libre, and passes the validated range so step 1 re-checks it. numeroEnRevision is
            // skipped in step 3. Step 4 demands source C, a number inside the validated bounds and
            // an untouched draft, and then inserts a U row in the libres table owned by this
            // draft.
            return ReservarNumeroInterno(resolucion.Id, resolucion.Prefijo, factura, null, usuario, true, conexion, null,
                numeroEnRevision: numeroEnRevision, resolucionValidada: resolucion, nitValidado: nit,
                reclamarContadorPendiente: true);
        }

        // Reserva para recuperar la respuesta de este borrador: la raiz toma el candado de su familia
        internal ResultadoReservaNumero ReservarParaRecuperacion(int idResolucion, string prefijo, int idFacturaVenta,
            int raiz, int? usuario, SqlConnection conexion, string evidencia)
        {
            // Recovery must run on the connection the caller already holds. The evidence string is
            // what step 4 compares with the draft's response column, so a call missing either is
            // refused before any SQL runs.
            if (conexion == null || string.IsNullOrEmpty(evidencia)) throw new ArgumentException("Falta el reclamo de recuperación.");
            // raiz is passed as the origin, so the batch takes the family lock and runs the family
            // checks of steps 1c and 1c-S. With evidence present, step 4 marks the draft D. It
            // accepts only a draft in state L whose response equals the evidence, that is not
            // voided and that has no uuid.
            return ReservarNumeroInterno(idResolucion, prefijo, idFacturaVenta, raiz, usuario, true,
                conexion, evidencia);
        }

        internal ResultadoReservaNumero ReservarPreparacionValidada(int resolucion, string prefijo, int factura,
            int usuario, int numero, SqlConnection conexion, ResolucionFacturaVenta validada, string nit, string evidencia)
        {
            // PreparacionF12Service.Leer runs first with the evidence, the company, the draft and
            // the range. An exception from it stops the call before anything is reserved.
            PreparacionF12Service.Leer(evidencia, validada.IdEmpresa, factura, resolucion);
            // Full pipeline with the expected number and preparacionF12. Step 4 accepts the draft
            // only when its response column equals the evidence and the rest of it is blank. A
            // number taken from the counter also gets a U row in the libres table for this draft.
            return ReservarNumeroInterno(resolucion, prefijo, factura, null, usuario, false, conexion, evidencia,
                numeroEsperadoValidado: numero, resolucionValidada: validada, nitValidado: nit, preparacionF12: true);
        }

        internal ResultadoReservaNumero ReservarPreparacionPendiente(SqlConnection conexion, ResolucionFacturaVenta resolucion,
            int factura, int usuario, string nit, int? numeroEnRevision, string evidencia)
        {
            // Same PreparacionF12Service.Leer check as the validated preparation, run with the
            // range's own Id and company.
            PreparacionF12Service.Leer(evidencia, resolucion.IdEmpresa, factura, resolucion.Id);
            // Pending variant of the preparation. It works like ReservarContadorPendiente, but the
            // draft's response must equal the evidence instead of being empty. Step 4 marks the
            // draft D because evidence is present, and the U row comes from the pending branch
            // instead of the later insert.
            return ReservarNumeroInterno(resolucion.Id, resolucion.Prefijo, factura, null, usuario, true, conexion,
                evidencia, resolucionValidada: resolucion, nitValidado: nit, numeroEnRevision: numeroEnRevision,
                reclamarContadorPendiente: true, preparacionF12: true);
        }

        /// <summary>
        /// Common pipeline behind every reservation overload. On success it answers Numero with
        /// Fuente L (a libre from step 2) or C (the counter from step 3). When a family row stops a
        /// copy, it answers Numero null with Fuente P or S and the blocking IdFilaFamilia. When a
        /// validated number would change, it answers CambioNumeroValidado 1 and NumeroDetectado.
        /// Anything else is a RAISERROR after a rollback. A busy family lock and an exhausted range
        /// carry a fixed message prefix and states 42 and 43, so C# can tell them apart without
        /// reading free text.
        /// </summary>
        private ResultadoReservaNumero ReservarNumeroInterno(
            int idResolucion, string prefijo, int idFacturaVenta,
            int? idFacturaVentaOrigen, int? idUsuario, bool soloContador,
            SqlConnection conexionRecuperacion, string evidenciaRecuperacion,
            int? numeroEsperadoValidado = null, ResolucionFacturaVenta resolucionValidada = null,
            string nitValidado = null, bool tomarLibresSoloGuardar = false,
            bool reclamarContadorPendiente = false, int? numeroEnRevision = null,
            bool preparacionF12 = false)
        {
            // Paso 1c-S (B-1): mismos predicados del freno del F8 (ObtenerFamiliaresEnRevision) sobre la fila S
            string sqlNumeroEnRevision = SqlServerFacturaVentaBorradorRepository.SqlPendienteDeRegistrarPropio("S") + " OR "
                + SqlServerFacturaVentaBorradorRepository.SqlLibreEnRevision("S", SqlServerFacturaVentaBorradorRepository.SqlNumeracionDeLaFila("S"), false);

            // The family lock, taken only when an origin is passed, and the per-client lock both
            // come before the range row. The range row is then locked, the validated attributes
            // are re-checked, L rows at or above the counter become V, and earlier-year H rows in
            // L or V become I, all before a number is picked. The per-client step is skipped when
            // the draft has no client. Otherwise it refuses a number when another draft with the
            // same client and TotalNeto carries a recovery marker and has the same detail lines
            // with the same counts. The lines are compared with EXCEPT in both directions.
            var sql = @"
                SET NOCOUNT ON; SET XACT_ABORT ON;
                BEGIN TRAN;

                DECLARE @NumeroActual INT, @NumeroInicial INT, @NumeroFinal INT, @Numero INT, @Fuente CHAR(1),
                        @Intentos INT = 0, @Max INT, @Libre INT, @EstadoLibre CHAR(1);
                DECLARE @RaizFamilia INT = NULL, @Candado INT = NULL, @Recurso NVARCHAR(255), @MensajeFamilia NVARCHAR(400), @IdFamiliar INT = NULL;
                DECLARE @MensajeAgotada NVARCHAR(400);
                DECLARE @Tomado TABLE (Numero INT NOT NULL);
                SET @Prefijo = ISNULL(@Prefijo, '');

                -- I0) Copia (F8): candado de su familia ANTES del contador, el mismo de la promocion. La raiz se recalcula aqui para
                --     que el candado sea el de la familia aunque llegue un origen intermedio (pasa unicamente si fallaron la lectura del
                --     origen al cargar la copia y EscribirOrigen). El 1c mira el origen que manda C# y, con @RaizFamilia, a toda la
                --     familia; el paso 4 sigue usando el origen que manda C#. Sin candado no se reserva nada (fail-closed): RAISERROR
                --     con marca fija (prefijo y State)
                IF @IdFacturaVentaOrigen IS NOT NULL
                BEGIN
                    SELECT @RaizFamilia = ISNULL(O.IdFacturaVentaOrigen, O.Id) FROM FacturasVenta O WHERE O.Id = @IdFacturaVentaOrigen;
                    SET @RaizFamilia = ISNULL(@RaizFamilia, @IdFacturaVentaOrigen);
                    SET @Recurso = @PrefijoRecursoFamilia + CONVERT(NVARCHAR(10), @RaizFamilia);
                    EXEC @Candado = sp_getapplock @Resource = @Recurso, @LockMode = 'Exclusive', @LockOwner = 'Transaction', @LockTimeout = @MilisegundosCandado;
                    IF @Candado < 0
                    BEGIN
                        IF XACT_STATE() <> 0 ROLLBACK;
                        SET @MensajeFamilia = @PrefijoFamiliaOcupada + N': otra caja esta registrando la venta de la factura %d (familia %d, codigo %d).';
                        RAISERROR(@MensajeFamilia, 16, @EstadoFamiliaOcupada, @IdFacturaVenta, @RaizFamilia, @Candado);
                        RETURN;
                    END
                END

                -- Recuperación: serializa el reclamo y una reserva nueva del mismo comprador.
                DECLARE @ClienteRecuperacion INT, @TotalRecuperacion DECIMAL(38, 6), @LockRecuperacion INT;
                SELECT @ClienteRecuperacion=IdCliente, @TotalRecuperacion=TotalNeto FROM FacturasVenta WHERE Id=@IdFacturaVenta;
                IF @ClienteRecuperacion IS NOT NULL
                BEGIN
                    SET @Recurso = N'BradavelVentaCliente_' + CONVERT(NVARCHAR(20), @ClienteRecuperacion);
                    EXEC @LockRecuperacion = sp_getapplock @Resource=@Recurso, @LockMode='Exclusive',
                        @LockOwner='Transaction', @LockTimeout=@MilisegundosCandado;
                    IF @LockRecuperacion < 0
                    BEGIN
                        ROLLBACK;
                        RAISERROR('Otra caja esta revisando una venta de este comprador. No se asigno numero; vuelva a consultar.',16,1);
                        RETURN;
                    END
                    IF EXISTS (SELECT 1 FROM FacturasVenta P
                        WHERE P.Id<>@IdFacturaVenta AND P.IdCliente=@ClienteRecuperacion AND P.TotalNeto=@TotalRecuperacion
                          AND P.IdResolucion=@IdResolucionBorrador
                          AND (CHARINDEX('""bradavel_recuperacion"":1',ISNULL(P.RespuestaSoenac,''))>0
                               OR CHARINDEX('RECUPERACION_MISMO_NUMERO',ISNULL(P.RespuestaSoenac,''))>0)
                          AND NOT EXISTS (SELECT IdProducto,IdServicio,IdTipoItem,Cantidad,ValorNeto,COUNT(*) N FROM FacturasVentaDetalle
                            WHERE IdFacturaVenta=@IdFacturaVenta GROUP BY IdProducto,IdServicio,IdTipoItem,Cantidad,ValorNeto
                            EXCEPT SELECT IdProducto,IdServicio,IdTipoItem,Cantidad,ValorNeto,COUNT(*) N FROM FacturasVentaDetalle
                            WHERE IdFacturaVenta=P.Id GROUP BY IdProducto,IdServicio,IdTipoItem,Cantidad,ValorNeto)
                          AND NOT EXISTS (SELECT IdProducto,IdServicio,IdTipoItem,Cantidad,ValorNeto,COUNT(*) N FROM FacturasVentaDetalle
                            WHERE IdFacturaVenta=P.Id GROUP BY IdProducto,IdServicio,IdTipoItem,Cantidad,ValorNeto
                            EXCEPT SELECT IdProducto,IdServicio,IdTipoItem,Cantidad,ValorNeto,COUNT(*) N FROM FacturasVentaDetalle
                            WHERE IdFacturaVenta=@IdFacturaVenta GROUP BY IdProducto,IdServicio,IdTipoItem,Cantidad,ValorNeto))
                    BEGIN
                        ROLLBACK;
                        RAISERROR('Esta venta puede corresponder a una factura en recuperacion. Consulte el borrador con F6 antes de crear otra factura. No se asigno numero.',16,1);
                        RETURN;
                    END
                END

                -- 1) Bloqueo de la numeracion
                SELECT @NumeroActual = NumeroActual, @NumeroInicial = NumeroInicial, @NumeroFinal = NumeroFinal
                FROM ResolucionesFacturaVenta WITH (UPDLOCK, ROWLOCK)
                WHERE Id = @IdResolucion;

                IF @@ROWCOUNT = 0
                BEGIN
                    ROLLBACK;
                    RAISERROR('ReservarNumero: no existe la numeracion con Id %d.', 16, 1, @IdResolucion);
                    RETURN;
                END

                IF (@NumeroEsperadoValidado IS NOT NULL OR @ReclamarContadorPendiente=1) AND NOT EXISTS(
                    SELECT 1 FROM ResolucionesFacturaVenta WHERE Id=@IdResolucion AND IdEmpresa=@EmpresaValidada
                    AND ISNULL(Prefijo,'')=@Prefijo AND Tipo=@TipoValidado AND Activo=1
                    AND NumeroInicial=@InicialValidado AND NumeroFinal=@FinalValidado
                    AND ISNULL(resolution_id,-1)=ISNULL(@ResolutionIdValidado,-1)
                    AND EXISTS(SELECT 1 FROM Empresas E WHERE E.Id=@EmpresaValidada AND E.NumIdentidad=@NitEmpresaValidada)
                    AND CONVERT(date,GETDATE()) BETWEEN CONVERT(date,FechaExpedicion)
                        AND CONVERT(date,DATEADD(MONTH,DuracionMeses,FechaExpedicion)))
                BEGIN ROLLBACK;RAISERROR('La numeracion cambio o ya no esta vigente antes de reservar.',16,1);RETURN;END

                -- 1b) Contador retrocedido (F2 de cualquier exe o LiberarNumero de un exe viejo): los libres alcanzados
                --     pasan a V (reversible), porque el contador va a volver a entregarlos
                UPDATE __BradavelNumerosLibres
                SET Estado = 'V',
                    Detalle = LEFT(ISNULL(Detalle, '') + ' | V: contador en ' + CONVERT(VARCHAR(10), @NumeroActual) + ' ' + CONVERT(VARCHAR(19), GETDATE(), 120), 400)
                WHERE IdResolucion = @IdResolucion
                  AND Estado = 'L'
                  AND Numero >= @NumeroActual;

                -- 1b-bis) R4 (tanda 3b): un hueco historico (H) libre o anulado por el contador (L o V) evaluado en un año anterior al
                --     del servidor ya no se entrega: pasa a I (inhabilitado, terminal). Tambien el V (contador retrocedido, paso 1b o F2):
                --     el paso 3 entregaria un renglon V. Solo Origen H; los libres de un borrador (B, J, X, G) se entregan a cualquier edad
                UPDATE __BradavelNumerosLibres
                SET Estado = 'I',
                    Detalle = LEFT(ISNULL(Detalle, '') + N' | I: hueco de un año anterior (R4, cambio de año) ' + CONVERT(VARCHAR(19), GETDATE(), 120), 400)
                WHERE IdResolucion = @IdResolucion
                  AND Estado IN ('L', 'V')
                  AND Origen = 'H'
                  AND YEAR(FechaLibre) < YEAR(GETDATE());

                -- 1c) Copia cuya venta ya es factura entre el F8 y este F12, o fila ya descartada (F sin numero, tanda 3): no recibe numero.
                --     Con el candado de la familia tomado: una promocion de la misma venta ya confirmo o todavia no empezo.
                --     (i) el origen que manda C# ya no es borrador; (ii) B-1: otra fila de la familia (la raiz o una hermana) ya es factura
                --     o documento PENDIENTE no anulado, con el predicado de la promocion. La familia se lee en dos ramas por indice (con un
                --     OR el plan recorria el indice completo); primero la '00'. IdFilaFamilia dice a C# que fila freno a la copia
                IF @IdFacturaVentaOrigen IS NOT NULL
                BEGIN
                    IF EXISTS (SELECT 1 FROM FacturasVenta WHERE Id = @IdFacturaVentaOrigen AND IdResolucion <> @IdResolucionBorrador)
                        SET @IdFamiliar = @IdFacturaVentaOrigen;

                    IF @IdFamiliar IS NULL
                        SELECT TOP (1) @IdFamiliar = X.Id
                        FROM (SELECT C.Id, C.status_code
                              FROM FacturasVenta C
                              WHERE C.IdFacturaVentaOrigen = @RaizFamilia AND C.Id <> @IdFacturaVenta
                                AND C.IdResolucion <> @IdResolucionBorrador AND C.Anulado = 0 AND C.status_code IN ('00', 'PENDIENTE')
                              UNION ALL
                              SELECT C.Id, C.status_code
                              FROM FacturasVenta C
                              WHERE C.Id = @RaizFamilia AND C.Id <> @IdFacturaVenta
                                AND C.IdResolucion <> @IdResolucionBorrador AND C.Anulado = 0 AND C.status_code IN ('00', 'PENDIENTE')) X
                        ORDER BY CASE WHEN X.status_code = '00' THEN 0 ELSE 1 END, X.Id;
                END

                IF @IdFamiliar IS NOT NULL
                   OR EXISTS (SELECT 1 FROM FacturasVenta WHERE Id = @IdFacturaVenta AND IdResolucion = @IdResolucionBorrador AND EstadoNumeroReservado = 'F')
                BEGIN
                    COMMIT;
                    SELECT CAST(NULL AS INT) AS Numero, 'P' AS Fuente, @IdFamiliar AS IdFilaFamilia;
                    RETURN;
                END

                -- 1c-S) B-1: la copia tampoco recibe numero, ni se descarta (fuente S), si otro intento de su venta (la raiz o una copia,
                --     vivo o anulado) (iii) tiene un numero sin resolver (R, D o X), con el predicado de ObtenerCopiaConNumeroSinResolver
                --     y en dos ramas por indice, o (iv) esta en P (aceptada, falta registrarla) o en L con su numero en revision, con los
                --     mismos predicados del freno del F8 (ObtenerFamiliaresEnRevision) sobre la familia de @RaizFamilia. El de Id mas alto
                IF @IdFacturaVentaOrigen IS NOT NULL
                BEGIN
                    SELECT TOP (1) @IdFamiliar = X.Id
                    FROM (SELECT C.Id
                          FROM FacturasVenta C
                          WHERE C.IdFacturaVentaOrigen = @RaizFamilia AND C.Id <> @IdFacturaVenta
                            AND C.IdResolucion = @IdResolucionBorrador AND C.NumeroReservado IS NOT NULL
                            AND ISNULL(C.EstadoNumeroReservado, 'R') IN ('R', 'D', 'X')
                          UNION ALL
                          SELECT C.Id
                          FROM FacturasVenta C
                          WHERE C.Id = @RaizFamilia AND C.Id <> @IdFacturaVenta
                            AND C.IdResolucion = @IdResolucionBorrador AND C.NumeroReservado IS NOT NULL
                            AND ISNULL(C.EstadoNumeroReservado, 'R') IN ('R', 'D', 'X')) X
                    ORDER BY X.Id DESC;

                    IF @IdFamiliar IS NULL
                        SELECT TOP (1) @IdFamiliar = S.Id
                        FROM (SELECT M.Id, M.IdResolucion, M.Anulado, M.EstadoNumeroReservado, M.CorrelativoUnicoCarga, M.JsonSoenac, M.RespuestaSoenac FROM FacturasVenta M WHERE M.Id = @RaizFamilia
                              UNION ALL
                              SELECT M.Id, M.IdResolucion, M.Anulado, M.EstadoNumeroReservado, M.CorrelativoUnicoCarga, M.JsonSoenac, M.RespuestaSoenac FROM FacturasVenta M WHERE M.IdFacturaVentaOrigen = @RaizFamilia) S
                        WHERE S.Id <> @IdFacturaVenta
                          AND S.IdResolucion = @IdResolucionBorrador
                          AND ((" + sqlNumeroEnRevision + @") OR EXISTS(SELECT 1 FROM __BradavelNumerosLibres NL
                              WHERE NL.IdFacturaVentaOrigen=S.Id AND NL.Estado='I' AND NL.Detalle LIKE @MarcaRevision))
                        ORDER BY S.Id DESC;

                    IF @IdFamiliar IS NOT NULL
                    BEGIN
                        COMMIT;
                        SELECT CAST(NULL AS INT) AS Numero, 'S' AS Fuente, @IdFamiliar AS IdFilaFamilia;
                        RETURN;
                    END
                END

                -- 2) Libre mas antiguo (reclamo atomico). Solo Guardar pasa @SoloContador = 1 y salta este paso
                IF @SoloContador = 0 OR @TomarLibresSoloGuardar = 1
                BEGIN
                    ;WITH Libre AS (
                        SELECT TOP (1) NL.Estado, NL.IdFacturaVentaUso, NL.FechaUso, NL.IdUsuarioUso, NL.Numero
                        FROM __BradavelNumerosLibres NL WITH (UPDLOCK, READPAST, ROWLOCK)
                        WHERE NL.IdResolucion = @IdResolucion
                          AND NL.Estado = 'L'
                          AND NL.Numero < @NumeroActual
                          AND NL.Numero BETWEEN @NumeroInicial AND @NumeroFinal
                          -- [ELEC] el numero no tiene factura
                          AND NOT EXISTS (SELECT 1 FROM FacturasVenta F
                                          WHERE F.Numero = @Prefijo + CONVERT(NVARCHAR(20), NL.Numero)
                                            AND F.IdResolucion <> @IdResolucionBorrador
                                            AND NOT EXISTS (SELECT 1 FROM ResolucionesFacturaVenta RX WHERE RX.Id = F.IdResolucion AND RX.Tipo NOT IN (4, 7)))
                          -- ni esta en vuelo en otro borrador de esta numeracion (anulado o no: el anulado lo suelta la revision)
                          AND NOT EXISTS (SELECT 1 FROM FacturasVenta B
                                          WHERE B.NumeroReservado = NL.Numero
                                            AND B.IdResolucion = @IdResolucionBorrador
                                            AND B.CorrelativoUnicoCarga = CONVERT(NVARCHAR(50), @IdResolucion))
                        ORDER BY NL.Numero)
                    UPDATE Libre
                    SET Estado = 'U', IdFacturaVentaUso = @IdFacturaVenta, FechaUso = GETDATE(), IdUsuarioUso = @IdUsuario
                    OUTPUT inserted.Numero INTO @Tomado;

                    SELECT @Numero = Numero FROM @Tomado;
                    IF @Numero IS NOT NULL SET @Fuente = 'L';
                END

                -- 3) Contador, saltando numeros ya facturados, en vuelo, ocupados en la DIAN o inhabilitados
                WHILE @Numero IS NULL AND @Intentos < 1000
                BEGIN
                    SET @Intentos = @Intentos + 1;
                    DELETE FROM @Tomado;

                    UPDATE ResolucionesFacturaVenta
                    SET NumeroActual = NumeroActual + 1
                    OUTPUT deleted.NumeroActual INTO @Tomado
                    WHERE Id = @IdResolucion;

                    SELECT @Numero = Numero FROM @Tomado;

                    -- G08.6: agotada con marca fija (prefijo y State), como el candado de la familia: C# la reconoce sin leer texto libre
                    IF @Numero > @NumeroFinal
                    BEGIN
                        ROLLBACK;
                        SET @MensajeAgotada = @PrefijoNumeracionAgotada + N': la numeracion %d esta agotada (numero %d mayor que el final %d).';
                        RAISERROR(@MensajeAgotada, 16, @EstadoNumeracionAgotada, @IdResolucion, @Numero, @NumeroFinal);
                        RETURN;
                    END

                    SET @Libre = NULL; SET @EstadoLibre = NULL;
                    SELECT @Libre = Id, @EstadoLibre = Estado
                    FROM __BradavelNumerosLibres WITH (UPDLOCK, HOLDLOCK)
                    WHERE IdResolucion = @IdResolucion AND Numero = @Numero;

                    IF EXISTS (SELECT 1 FROM FacturasVenta F
                               WHERE F.Numero = @Prefijo + CONVERT(NVARCHAR(20), @Numero)
                                 AND F.IdResolucion <> @IdResolucionBorrador
                                 AND NOT EXISTS (SELECT 1 FROM ResolucionesFacturaVenta RX WHERE RX.Id = F.IdResolucion AND RX.Tipo NOT IN (4, 7)))
                    BEGIN
                        -- Facturado de verdad: veto reversible C solo si no hay renglon en libres; uno existente no se toca
                        IF @Libre IS NULL
                            INSERT INTO __BradavelNumerosLibres (IdResolucion, Numero, Origen, Estado, Detalle)
                            VALUES (@IdResolucion, @Numero, 'G', 'C', 'contador retrocedido: numero con fila');
                        SET @Numero = NULL;
                    END
                    ELSE IF EXISTS (SELECT 1 FROM FacturasVenta B
                                    WHERE B.NumeroReservado = @Numero
                                      AND B.IdResolucion = @IdResolucionBorrador
                                      AND B.CorrelativoUnicoCarga = CONVERT(NVARCHAR(50), @IdResolucion)
                                      AND B.Id <> @IdFacturaVenta)
                        SET @Numero = NULL;   -- en vuelo en otro borrador, anulado o no: solo se salta, lo resuelve su propio borrador
                    ELSE IF @EstadoLibre IN ('O', 'I', 'U') OR (@SoloContador = 1 AND @Libre IS NOT NULL)
                        OR @Numero=@NumeroEnRevision
                        SET @Numero = NULL;   -- O: la DIAN ya lo tiene; I: inhabilitado; Solo Guardar no toma nada que haya pasado por libres
                    ELSE IF @ReclamarContadorPendiente=1 AND EXISTS(
                        SELECT 1 FROM FacturasVenta B JOIN ResolucionesFacturaVenta RB ON CONVERT(nvarchar(50),RB.Id)=B.CorrelativoUnicoCarga
                        CROSS APPLY (SELECT REPLACE(REPLACE(REPLACE(REPLACE(CONVERT(nvarchar(max),ISNULL(B.JsonSoenac,''))+
                            CASE WHEN CHARINDEX('""bradavel_recuperacion"":1',ISNULL(B.RespuestaSoenac,''))>0 THEN B.RespuestaSoenac ELSE '' END,
                            ' ',''),CHAR(9),''),CHAR(10),''),CHAR(13),'') AS Json) H
                        WHERE B.IdEmpresa=@EmpresaValidada AND B.IdResolucion=@IdResolucionBorrador AND B.Id<>@IdFacturaVenta
                            AND RB.IdEmpresa=@EmpresaValidada AND RB.Tipo IN(4,7) AND ISNULL(RB.Prefijo,'')=@Prefijo
                            AND (H.Json LIKE '%""number"":'+CONVERT(nvarchar(20),@Numero)+'[,}]%'
                                OR H.Json LIKE '%""number"":""'+CONVERT(nvarchar(20),@Numero)+'""%'))
                        SET @Numero=NULL; -- un intento antiguo puede no tener NumeroReservado, incluso con el contador retrocedido
                    ELSE
                        SET @Fuente = 'C';    -- un renglon V o C de libres no estorba: si esta venta falla, MarcarNumeroLibre lo revive
                END

                IF @Numero IS NULL
                BEGIN
                    ROLLBACK;
                    RAISERROR('ReservarNumero: la numeracion %d no entrega un numero valido.', 16, 1, @IdResolucion);
                    RETURN;
                END

                -- 3b) Si hubo salto, el contador queda por encima del mayor numero con fila o en vuelo dentro del rango
                --     (acorta la ventana de los exes viejos). La conversion va dentro de un CASE: con prefijos que son
                --     prefijo de otros ('P' y 'POSE') o vacio, un CONVERT suelto aborta con el error 245.
                IF @Intentos > 1
                BEGIN
                    SELECT @Max = MAX(X.N)
                    FROM (
                        SELECT CASE WHEN F.Numero LIKE @Prefijo + '[0-9]%'
                                     AND F.Numero NOT LIKE @Prefijo + '%[^0-9]%'
                                     AND LEN(F.Numero) - LEN(@Prefijo) BETWEEN 1 AND 9
                                    THEN CONVERT(INT, SUBSTRING(F.Numero, LEN(@Prefijo) + 1, 9)) END AS N
                        FROM FacturasVenta F
                        WHERE F.IdResolucion <> @IdResolucionBorrador
                          AND NOT EXISTS (SELECT 1 FROM ResolucionesFacturaVenta RX WHERE RX.Id = F.IdResolucion AND RX.Tipo NOT IN (4, 7))
                        UNION ALL
                        SELECT B.NumeroReservado
                        FROM FacturasVenta B
                        WHERE B.IdResolucion = @IdResolucionBorrador
                          AND B.CorrelativoUnicoCarga = CONVERT(NVARCHAR(50), @IdResolucion)
                          AND B.NumeroReservado IS NOT NULL) X
                    WHERE X.N BETWEEN @NumeroInicial AND @NumeroFinal;

                    IF @Max IS NOT NULL AND @Max + 1 > (SELECT NumeroActual FROM ResolucionesFacturaVenta WHERE Id = @IdResolucion)
                        UPDATE ResolucionesFacturaVenta SET NumeroActual = @Max + 1 WHERE Id = @IdResolucion;

                    -- 3c) Los anulados (V) que esta misma reserva dejo atras sin entregar (el salto de 3b, o Solo Guardar que
                    --     no toma nada de libres) vuelven a L: el contador ya no va a pasar por ellos y nadie mas los reviviria.
                    --     Solo el tramo que recorrio el contador en esta llamada, nunca el numero entregado, y con las mismas
                    --     guardas del reclamo (sin factura y sin estar en vuelo en ningun borrador, anulado o no)
                    UPDATE NL
                    SET Estado = 'L',
                        Detalle = LEFT(ISNULL(NL.Detalle, '') + ' | L: el contador paso de largo ' + CONVERT(VARCHAR(19), GETDATE(), 120), 400)
                    FROM __BradavelNumerosLibres NL
                    WHERE NL.IdResolucion = @IdResolucion
                      AND NL.Estado = 'V'
                      AND NL.Numero <> @Numero
                      AND NL.Numero >= @NumeroActual
                      AND NL.Numero < (SELECT NumeroActual FROM ResolucionesFacturaVenta WHERE Id = @IdResolucion)
                      AND NL.Numero BETWEEN @NumeroInicial AND @NumeroFinal
                      AND NOT EXISTS (SELECT 1 FROM FacturasVenta F
                                      WHERE F.Numero = @Prefijo + CONVERT(NVARCHAR(20), NL.Numero)
                                        AND F.IdResolucion <> @IdResolucionBorrador
                                        AND NOT EXISTS (SELECT 1 FROM ResolucionesFacturaVenta RX WHERE RX.Id = F.IdResolucion AND RX.Tipo NOT IN (4, 7)))
                      AND NOT EXISTS (SELECT 1 FROM FacturasVenta B
                                      WHERE B.NumeroReservado = NL.Numero
                                        AND B.IdResolucion = @IdResolucionBorrador
                                        AND B.CorrelativoUnicoCarga = CONVERT(NVARCHAR(50), @IdResolucion));
                END

                IF @NumeroEsperadoValidado IS NOT NULL AND @Numero<>@NumeroEsperadoValidado
                BEGIN
                    ROLLBACK;
                    SELECT CAST(NULL AS INT) Numero,@Fuente Fuente,CAST(1 AS BIT) CambioNumeroValidado,@Numero NumeroDetectado;
                    RETURN;
                END

                -- 4) Anotacion en la fila borrador
                IF @ReclamarContadorPendiente = 1
                BEGIN
                    IF @Fuente <> 'C' OR @Numero NOT BETWEEN @InicialValidado AND @FinalValidado OR NOT EXISTS (
                        SELECT 1 FROM FacturasVenta WITH (UPDLOCK,ROWLOCK) WHERE Id=@IdFacturaVenta
                        AND IdEmpresa=@EmpresaValidada AND IdResolucion=@IdResolucionBorrador AND Anulado=0
                        AND IdFacturaVentaOrigen IS NULL AND NumeroReservado IS NULL
                        AND ISNULL(EstadoNumeroReservado,'')='' AND ISNULL(status_code,'')='' AND ISNULL(uuid,'')=''
                        AND ISNULL(DATALENGTH(JsonSoenac),0)=0
                        AND ((@PreparacionF12=0 AND ISNULL(DATALENGTH(RespuestaSoenac),0)=0)
                            OR (@PreparacionF12=1 AND RespuestaSoenac=@EvidenciaRecuperacion)))
                    BEGIN ROLLBACK; RAISERROR('La venta cambió antes de reservar el pendiente.',16,1); RETURN; END
                    INSERT INTO __BradavelNumerosLibres(IdResolucion,Numero,Origen,Estado,IdFacturaVentaUso,FechaUso,IdUsuarioUso,Detalle)
                    VALUES (@IdResolucion,@Numero,'G','U',@IdFacturaVenta,GETDATE(),@IdUsuario,'Reserva de contador para venta pendiente');
                END
                UPDATE FacturasVenta
                SET NumeroReservado = @Numero,
                    EstadoNumeroReservado = CASE WHEN @EvidenciaRecuperacion IS NULL THEN 'R' ELSE 'D' END,
                    IdFacturaVentaOrigen = CASE WHEN @IdFacturaVentaOrigen=Id THEN IdFacturaVentaOrigen ELSE ISNULL(@IdFacturaVentaOrigen, IdFacturaVentaOrigen) END
                WHERE Id = @IdFacturaVenta
                  AND IdResolucion = @IdResolucionBorrador
                  AND NumeroReservado IS NULL
                  AND ISNULL(EstadoNumeroReservado, '') <> 'F'
                  AND ((@EvidenciaRecuperacion IS NULL
                        AND CHARINDEX('""bradavel_recuperacion"":1',ISNULL(RespuestaSoenac,''))=0
                        AND CHARINDEX('RECUPERACION_MISMO_NUMERO',ISNULL(RespuestaSoenac,''))=0)
                    OR (@EvidenciaRecuperacion IS NOT NULL AND RespuestaSoenac=@EvidenciaRecuperacion
                        AND Anulado=0 AND ISNULL(uuid,'')='' AND ((@PreparacionF12=0 AND EstadoNumeroReservado='L')
                        OR (@PreparacionF12=1 AND IdEmpresa=@EmpresaValidada AND IdFacturaVentaOrigen IS NULL AND ISNULL(EstadoNumeroReservado,'')=''
                            AND ISNULL(status_code,'')='' AND ISNULL(is_valid,0)=0 AND ISNULL(DATALENGTH(JsonSoenac),0)=0
                            AND CorrelativoUnicoCarga=CONVERT(nvarchar(50),@IdResolucion)))));

                IF @@ROWCOUNT <> 1
                BEGIN
                    ROLLBACK;
                    RAISERROR('ReservarNumero: la factura %d no existe, no es borrador, esta descartada o ya tiene numero.', 16, 1, @IdFacturaVenta);
                    RETURN;
                END

                IF @PreparacionF12=1 AND @Fuente='C' AND @ReclamarContadorPendiente=0
                    INSERT INTO __BradavelNumerosLibres(IdResolucion,Numero,Origen,Estado,IdFacturaVentaUso,FechaUso,IdUsuarioUso,Detalle)
                    VALUES(@IdResolucion,@Numero,'G','U',@IdFacturaVenta,GETDATE(),@IdUsuario,'Preparación F12 sin número');
                COMMIT;
                SELECT @Numero AS Numero, @Fuente AS Fuente;";

            using var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString());
            Func<ResultadoReservaNumero> ejecutar = () => (conexionRecuperacion ?? connection).QueryFirst<ResultadoReservaNumero>(sql, new
            {
                IdResolucion = idResolucion,
                EvidenciaRecuperacion = evidenciaRecuperacion,
                PreparacionF12 = preparacionF12,
                NumeroEsperadoValidado = numeroEsperadoValidado,
                NitEmpresaValidada = nitValidado,
                EmpresaValidada = resolucionValidada?.IdEmpresa,
                TipoValidado = resolucionValidada?.Tipo,
                InicialValidado = resolucionValidada?.NumeroInicial,
                FinalValidado = resolucionValidada?.NumeroFinal,
                ResolutionIdValidado = resolucionValidada?.ResolutionIdDian,
                Prefijo = prefijo ?? "",
                IdFacturaVenta = idFacturaVenta,
                IdFacturaVentaOrigen = idFacturaVentaOrigen,
                IdUsuario = idUsuario,
                SoloContador = soloContador,
                TomarLibresSoloGuardar = tomarLibresSoloGuardar,
                ReclamarContadorPendiente = reclamarContadorPendiente,
                NumeroEnRevision = numeroEnRevision,
                MarcaRevision = "Revisar disponibilidad fiscal: %",
                IdResolucionBorrador = IdResolucionBorrador,
                PrefijoRecursoFamilia = "BradavelFamiliaVenta_",
                MilisegundosCandado = 5000,
                PrefijoFamiliaOcupada = "BRADAVEL_FAMILIA_OCUPADA",
                EstadoFamiliaOcupada = 42,
                PrefijoNumeracionAgotada = "BRADAVEL_NUMERACION_AGOTADA",
                EstadoNumeracionAgotada = 43,
                DetallePendienteRepesca = "pendiente de registrarlo (repesca)",
                SeparadorDetalle = " | ",
                DetalleReglaEnValidacion = "regla 90 con el numero en validacion"
            }, commandTimeout: TIMEOUT_COMANDO_SEGUNDOS);
            // With a lent connection the batch runs once, on the caller's session, outside
            // ReintentoInterbloqueo. Without one it runs through the wrapper on this method's own
            // connection.
            return conexionRecuperacion == null ? ReintentoInterbloqueo.Ejecutar("ResolucionFacturaVentaRepository.ReservarNumero", ejecutar) : ejecutar();
        }

        // ---------------------------------------------------------
        //  Proximo numero candidato (D-2): solo lectura, sin locks
        // ---------------------------------------------------------
        public ResultadoReservaNumero ObtenerProximoNumero(int idResolucion, string prefijo)
        {
            // Public entry point. It always uses a fresh connection with the wrapper.
            return ObtenerProximoNumeroEnConexion(null, idResolucion, prefijo);
        }

        // Con la conexion de la reserva la lectura corre en ella, sin reintento propio; sin ella usa una conexion nueva con reintento
        internal ResultadoReservaNumero ObtenerProximoNumeroEnConexion(SqlConnection conexion, int idResolucion, string prefijo)
        {
            using var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString());

            Func<ResultadoReservaNumero> ejecutar = () => (conexion ?? connection).QueryFirstOrDefault<ResultadoReservaNumero>(@"
                SET NOCOUNT ON;
                DECLARE @ContadorLeido INT, @NumeroInicial INT, @NumeroFinal INT, @Libre INT,
                        @ContadorTrasSaltos INT, @SoloGuardarTrasSaltos INT, @Vueltas INT;

                SELECT @ContadorLeido = NumeroActual, @NumeroInicial = NumeroInicial, @NumeroFinal = NumeroFinal
                FROM ResolucionesFacturaVenta WHERE Id = @IdResolucion;

                IF @ContadorLeido IS NOT NULL
                BEGIN
                    -- L: los filtros del paso 2 + R4, y el borrador que tiene el numero bloquea aunque este anulado (como el paso 2)
                    SELECT @Libre = MIN(NL.Numero)
                    FROM __BradavelNumerosLibres NL
                    WHERE NL.IdResolucion = @IdResolucion
                      AND NL.Estado = 'L'
                      AND NL.Numero < @ContadorLeido
                      AND NL.Numero BETWEEN @NumeroInicial AND @NumeroFinal
                      -- R4 (tanda 3b): el H L de un año anterior no se entrega (ReservarNumero, paso 1b-bis)
                      AND NOT (NL.Origen = 'H' AND YEAR(NL.FechaLibre) < YEAR(GETDATE()))
                      AND NOT EXISTS (SELECT 1 FROM FacturasVenta F
                                      WHERE F.Numero = @Prefijo + CONVERT(NVARCHAR(20), NL.Numero)
                                        AND F.IdResolucion <> @IdResolucionBorrador
                                        AND NOT EXISTS (SELECT 1 FROM ResolucionesFacturaVenta RX WHERE RX.Id = F.IdResolucion AND RX.Tipo NOT IN (4, 7)))
                      AND NOT EXISTS (SELECT 1 FROM FacturasVenta B
                                      WHERE B.NumeroReservado = NL.Numero
                                        AND B.IdResolucion = @IdResolucionBorrador
                                        AND B.CorrelativoUnicoCarga = CONVERT(NVARCHAR(50), @IdResolucion));

                    -- C (paso 3 de un F12): salta fila [ELEC], borrador con el numero (anulado o no) y renglon O o I.
                    -- R4 (paso 1b-bis): un hueco H en L o V de un año anterior la reserva lo pasa a I antes de entregar: cuenta como I
                    SET @ContadorTrasSaltos = @ContadorLeido; SET @Vueltas = 0;
                    WHILE @ContadorTrasSaltos <= @NumeroFinal AND @Vueltas < @MaximoSaltos
                      AND (   EXISTS (SELECT 1 FROM FacturasVenta F
                                      WHERE F.Numero = @Prefijo + CONVERT(NVARCHAR(20), @ContadorTrasSaltos)
                                        AND F.IdResolucion <> @IdResolucionBorrador
                                        AND NOT EXISTS (SELECT 1 FROM ResolucionesFacturaVenta RX WHERE RX.Id = F.IdResolucion AND RX.Tipo NOT IN (4, 7)))
                           OR EXISTS (SELECT 1 FROM FacturasVenta B
                                      WHERE B.NumeroReservado = @ContadorTrasSaltos
                                        AND B.IdResolucion = @IdResolucionBorrador
                                        AND B.CorrelativoUnicoCarga = CONVERT(NVARCHAR(50), @IdResolucion))
                           OR EXISTS (SELECT 1 FROM __BradavelNumerosLibres X
                                      WHERE X.IdResolucion = @IdResolucion AND X.Numero = @ContadorTrasSaltos
                                        AND (X.Estado IN ('O', 'I', 'U')
                                             OR (X.Origen = 'H' AND X.Estado IN ('L', 'V') AND YEAR(X.FechaLibre) < YEAR(GETDATE())))))
                    BEGIN
                        SET @ContadorTrasSaltos = @ContadorTrasSaltos + 1;
                        SET @Vueltas = @Vueltas + 1;
                    END

                    -- Solo Guardar (paso 3 con @SoloContador = 1): ademas salta todo numero con renglon en libres, en cualquier estado.
                    -- Arranca donde quedo el F12: todo lo que salta el F12 tambien lo salta Solo Guardar
                    SET @SoloGuardarTrasSaltos = @ContadorTrasSaltos; SET @Vueltas = 0;
                    WHILE @SoloGuardarTrasSaltos <= @NumeroFinal AND @Vueltas < @MaximoSaltos
                      AND (   EXISTS (SELECT 1 FROM FacturasVenta F
                                      WHERE F.Numero = @Prefijo + CONVERT(NVARCHAR(20), @SoloGuardarTrasSaltos)
                                        AND F.IdResolucion <> @IdResolucionBorrador
                                        AND NOT EXISTS (SELECT 1 FROM ResolucionesFacturaVenta RX WHERE RX.Id = F.IdResolucion AND RX.Tipo NOT IN (4, 7)))
                           OR EXISTS (SELECT 1 FROM FacturasVenta B
                                      WHERE B.NumeroReservado = @SoloGuardarTrasSaltos
                                        AND B.IdResolucion = @IdResolucionBorrador
                                        AND B.CorrelativoUnicoCarga = CONVERT(NVARCHAR(50), @IdResolucion))
                           OR EXISTS (SELECT 1 FROM __BradavelNumerosLibres X
                                      WHERE X.IdResolucion = @IdResolucion AND X.Numero = @SoloGuardarTrasSaltos))
                    BEGIN
                        SET @SoloGuardarTrasSaltos = @SoloGuardarTrasSaltos + 1;
                        SET @Vueltas = @Vueltas + 1;
                    END
                END

                -- Numero nunca sale fuera del rango: si tras los saltos el contador pasa del final, Numero es el contador leido
                -- y la reserva dara su propio error de numeracion agotada
                SELECT CASE WHEN @Libre IS NOT NULL THEN @Libre
                            WHEN @ContadorTrasSaltos > @NumeroFinal THEN @ContadorLeido
                            ELSE @ContadorTrasSaltos END AS Numero,
                       CASE WHEN @Libre IS NOT NULL THEN 'L' ELSE 'C' END AS Fuente,
                       @ContadorLeido AS ContadorLeido,
                       @ContadorTrasSaltos AS ContadorTrasSaltos,
                       @SoloGuardarTrasSaltos AS SoloGuardarTrasSaltos,
                       @NumeroFinal AS NumeroFinal
                WHERE @ContadorLeido IS NOT NULL;",
                new { IdResolucion = idResolucion, Prefijo = prefijo ?? "", IdResolucionBorrador = IdResolucionBorrador,
                      MaximoSaltos = MAXIMO_SALTOS_PROXIMO_NUMERO },
                commandTimeout: TIMEOUT_COMANDO_SEGUNDOS);
            // Example: counter 200, final 500, 200 invoiced and 201 in U gives ContadorTrasSaltos
            // 202. If 202 has a V row, SoloGuardarTrasSaltos is 203. If L 150 is usable, Numero is
            // 150 with source L. If the walk passes 500, Numero falls back to the counter that was
            // read. If the step limit stops the walk inside the range, Numero is where it stopped,
            // which may itself be occupied. A missing range returns no row, which gives null.
            return conexion == null ? ReintentoInterbloqueo.Ejecutar("ResolucionFacturaVentaRepository.ObtenerProximoNumero", ejecutar) : ejecutar();
        }

        /// <summary>
        /// Hands out the next draft document number as the prefix plus digits and never reuses one.
        /// The counter row is locked. The number starts at the counter (1 when it is null), is
        /// raised above the highest numeric document among the drafts and then above pisoCaja, and
        /// the counter is left one past it. Example with prefix P: counter 40 and highest draft P57
        /// give 58. With pisoCaja 60 the result is 61 and the counter becomes 62; a null pisoCaja
        /// gives 58 and counter 59.
        /// </summary>
        public string TomarNumeroBorrador(int idResolucionBorrador, int? pisoCaja)
        {
            // El piso de caja (M-2) se calcula antes de la transaccion (no bloquea); llega como parametro y la
            // transaccion lo compara con el piso historico
            using var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString());

            // A missing counter row raises an error after a rollback. The result is the
            // concatenated text, so a range with an empty prefix yields bare digits.
            return ReintentoInterbloqueo.Ejecutar(
                "ResolucionFacturaVentaRepository.TomarNumeroBorrador",
                () => connection.ExecuteScalar<string>(@"
                SET NOCOUNT ON; SET XACT_ABORT ON;
                BEGIN TRAN;

                DECLARE @Prefijo NVARCHAR(20), @NumeroActual INT, @Max INT, @Numero INT;

                -- 1) Bloqueo del contador de borradores: serializa a las cajas con este exe
                SELECT @Prefijo = ISNULL(Prefijo, ''), @NumeroActual = NumeroActual
                FROM ResolucionesFacturaVenta WITH (UPDLOCK, ROWLOCK)
                WHERE Id = @IdResolucionBorrador;

                IF @@ROWCOUNT = 0
                BEGIN
                    ROLLBACK;
                    RAISERROR('TomarNumeroBorrador: no existe la numeracion de borradores %d.', 16, 1, @IdResolucionBorrador);
                    RETURN;
                END

                -- 2) Piso: por encima del mayor BORRn que tenga hoy una fila de borradores (viva, anulada o descartada). Cubre el
                --    contador que baja todo exe anterior a 3.58.54: resta 1 al aceptar la FE/POS (3.58.47 en la flota y 3.58.50-53) y
                --    tambien al promover (3.58.50-53). La conversion va dentro de un
                --    CASE, con el mismo patron de ReservarNumero 3b
                SELECT @Max = MAX(CASE WHEN F.Numero LIKE @Prefijo + '[0-9]%'
                                        AND F.Numero NOT LIKE @Prefijo + '%[^0-9]%'
                                        AND LEN(F.Numero) - LEN(@Prefijo) BETWEEN 1 AND 9
                                       THEN CONVERT(INT, SUBSTRING(F.Numero, LEN(@Prefijo) + 1, 9)) END)
                FROM FacturasVenta F
                WHERE F.IdResolucion = @IdResolucionBorrador
                  AND F.Numero LIKE @Prefijo + '%';

                SET @Numero = ISNULL(@NumeroActual, 1);
                IF @Max IS NOT NULL AND @Max >= @Numero
                    SET @Numero = @Max + 1;

                -- 2b) Piso de caja (opcional, calculado en segundo plano): por encima del mayor BORR citado en los CI del ultimo mes
                IF @PisoCaja IS NOT NULL AND @PisoCaja >= @Numero
                    SET @Numero = @PisoCaja + 1;

                -- 3) El contador queda en el siguiente y ya no se devuelve nunca: un BORRn no se repite
                UPDATE ResolucionesFacturaVenta
                SET NumeroActual = @Numero + 1
                WHERE Id = @IdResolucionBorrador;

                COMMIT;
                SELECT @Prefijo + CONVERT(NVARCHAR(20), @Numero);",
                new { IdResolucionBorrador = idResolucionBorrador, PisoCaja = pisoCaja },
                commandTimeout: TIMEOUT_COMANDO_SEGUNDOS));
        }

        /// <summary>
        /// Returns the highest number cited after the marker FACTURA NO. plus the upper-cased
        /// prefix in CIDetalle rows whose Id is above the last row inserted before the one-month
        /// cutoff. It reads up to 12 characters after the marker and keeps their leading digits
        /// when there are 1 to 9, so ...FACTURA NO. P123, with prefix P yields 123. It returns null
        /// when the range is missing, its prefix is empty, or nothing matches. It connects with
        /// cadenaConexion instead of the configured string and allows 120 seconds.
        /// </summary>
        public int? ObtenerMayorBorradorEnCajaDelUltimoMes(int idResolucionBorrador, string cadenaConexion)
        {
            // Mayor numero 'BORRn' citado en los CIDetalle del ultimo mes: una caja puede citar un BORR que todavia
            // no tiene fila de borradores, y el piso historico no lo veria
            using var connection = PrioridadInterbloqueo.Nueva(cadenaConexion);

            // ExecuteScalar<int?> turns both the early NULL and an empty MAX into null, so the
            // caller receives no floor.
            return ReintentoInterbloqueo.Ejecutar(
                "ResolucionFacturaVentaRepository.ObtenerMayorBorradorEnCajaDelUltimoMes",
                () => connection.ExecuteScalar<int?>(@"
                SET NOCOUNT ON;
                DECLARE @Prefijo NVARCHAR(20), @Marca NVARCHAR(40), @LargoMarca INT, @IdCorte INT, @Desde DATETIME;
                SELECT @Prefijo = ISNULL(Prefijo, '') FROM ResolucionesFacturaVenta WHERE Id = @IdResolucionBorrador;
                IF ISNULL(@Prefijo, '') = ''
                BEGIN
                    SELECT CAST(NULL AS INT) AS MayorBorrador;
                    RETURN;
                END
                -- En mayusculas como el dato: CIDetalle.Concepto se guarda con ToUpper (Logica\CIDetalle.cs), asi no se depende de la intercalacion
                SET @Marca = N'FACTURA NO. ' + UPPER(@Prefijo);
                SET @LargoMarca = DATALENGTH(@Marca) / 2;          -- no LEN: LEN ignora espacios finales
                SET @Desde = DATEADD(MONTH, -1, GETDATE());
                -- NOLOCK a proposito: el piso es heuristico y la busqueda no debe frenar los INSERT de CIDetalle de las otras cajas
                -- (Concepto es nvarchar(max): con bloqueos, los S se retienen hasta el final de la instruccion)
                -- Ultimo detalle anterior al mes: recorrido hacia atras del indice agrupado (Id identidad), se detiene en el primero
                SELECT TOP (1) @IdCorte = Id FROM CIDetalle WITH (NOLOCK) WHERE FechaInserto < @Desde ORDER BY Id DESC;
                SELECT MAX(CASE WHEN LEN(X.Digitos) BETWEEN 1 AND 9 THEN CONVERT(INT, X.Digitos) END) AS MayorBorrador
                FROM CIDetalle CID WITH (NOLOCK)
                CROSS APPLY (SELECT SUBSTRING(CID.Concepto, CHARINDEX(@Marca, CID.Concepto) + @LargoMarca, 12) AS Resto) R
                CROSS APPLY (SELECT LEFT(R.Resto, PATINDEX(N'%[^0-9]%', R.Resto + N'x') - 1) AS Digitos) X
                WHERE CID.Id > ISNULL(@IdCorte, 0)
                  AND CID.Concepto LIKE N'%' + @Marca + N'[0-9]%';",
                new { IdResolucionBorrador = idResolucionBorrador },
                commandTimeout: TIMEOUT_PISO_CAJA_SEGUNDOS));
        }

        /// <summary>
        /// Public form of MarcarNumeroLibreEnConexion on its own connection with the wrapper.
        /// rechazoConfirmadoEnLogs and esRechazoDeLaDian default to false, so a plain call never
        /// counts a DIAN rejection.
        /// </summary>
        public ResultadoMarcarLibre MarcarNumeroLibre(int idBorrador, int idResolucion, string prefijo,
                                                      int numero, string origen, int? idUsuario, string detalle,
                                                      int segundosTrasPost, int minutosEnVuelo, bool vigente, bool desdeJson,
                                                      bool rechazoConfirmadoEnLogs = false, bool esRechazoDeLaDian = false)
        {
            return MarcarNumeroLibreEnConexion(null, idBorrador, idResolucion, prefijo, numero, origen,
                idUsuario, detalle, segundosTrasPost, minutosEnVuelo, vigente, desdeJson, rechazoConfirmadoEnLogs,
                esRechazoDeLaDian);
        }

        internal ResultadoMarcarLibre MarcarNumeroLibreEnConexion(SqlConnection prestada,
            int idBorrador, int idResolucion, string prefijo,
            int numero, string origen, int? idUsuario, string detalle,
            int segundosTrasPost, int minutosEnVuelo, bool vigente, bool desdeJson,
            bool rechazoConfirmadoEnLogs, bool esRechazoDeLaDian)
        {
            // Guardas de la fila del borrador: las usa el UPDATE que suelta el numero y la comprobacion del resultado 5
            var guardaRenglonDeFila = desdeJson ? @"Id = @IdBorrador
                  AND IdResolucion = @IdResolucionBorrador
                  AND CorrelativoUnicoCarga = CONVERT(NVARCHAR(50), @IdResolucion)
                  AND NumeroReservado IS NULL
                  AND EstadoNumeroReservado IS NULL
                  AND status_code IS NULL
                  AND CHARINDEX('{""number"":' + CONVERT(NVARCHAR(20), @Numero) + ',', JsonSoenac) = 1
                  AND DATEDIFF(MINUTE, FechaInserto, GETDATE()) > @MinutosEnVuelo
                  AND NOT EXISTS (SELECT 1 FROM FacturasVenta F
                                  WHERE F.Numero = @Prefijo + CONVERT(NVARCHAR(20), @Numero)
                                    AND F.IdResolucion <> @IdResolucionBorrador
                                    AND NOT EXISTS (SELECT 1 FROM ResolucionesFacturaVenta RX WHERE RX.Id = F.IdResolucion AND RX.Tipo NOT IN (4, 7)))
                  AND NOT EXISTS (SELECT 1 FROM FacturasVenta B
                                  WHERE B.NumeroReservado = @Numero
                                    AND B.IdResolucion = @IdResolucionBorrador
                                    AND B.CorrelativoUnicoCarga = CONVERT(NVARCHAR(50), @IdResolucion)
                                    AND B.Id <> @IdBorrador)"
                : @"Id = @IdBorrador
                  AND IdResolucion = @IdResolucionBorrador
                  AND CorrelativoUnicoCarga = CONVERT(NVARCHAR(50), @IdResolucion)
                  AND NumeroReservado = @Numero
                  AND CHARINDEX('""bradavel_recuperacion"":1', ISNULL(RespuestaSoenac,'')) = 0 AND CHARINDEX('RECUPERACION_MISMO_NUMERO', ISNULL(RespuestaSoenac,'')) = 0
                  AND ISNULL(EstadoNumeroReservado, 'R') IN ('D', 'X', 'R')
                  AND (ISNULL(EstadoNumeroReservado, 'R') <> 'R' OR DATEDIFF(MINUTE, FechaInserto, GETDATE()) > @MinutosEnVuelo)
                  AND (ISNULL(EstadoNumeroReservado, 'R') <> 'D' OR DATEDIFF(SECOND, FechaModifico, GETDATE()) >= @SegundosTrasPost)
                  AND (@RechazoConfirmadoEnLogs = 1
                       OR (ISNULL(status_code, '') <> '98' AND LEFT(ISNULL(RespuestaSoenac, ''), 13) <> 'D|EN_PROCESO|'))
                  AND NOT EXISTS (SELECT 1 FROM FacturasVenta F
                                  WHERE F.Numero = @Prefijo + CONVERT(NVARCHAR(20), @Numero)
                                    AND F.IdResolucion <> @IdResolucionBorrador
                                    AND NOT EXISTS (SELECT 1 FROM ResolucionesFacturaVenta RX WHERE RX.Id = F.IdResolucion AND RX.Tipo NOT IN (4, 7)))";
            // The guard text above matches the draft row in one of two ways. From JSON: the draft
            // has no reserved number, state or status, its JSON starts with the number, it is
            // older than minutosEnVuelo, and no invoice or other draft holds the number.
            // Otherwise: NumeroReservado equals the number, there is no recovery marker, and the
            // state is D, X or R (null counts as R). R must also be older than minutosEnVuelo, and
            // D needs segundosTrasPost since its last change. Status 98 or an EN_PROCESO response
            // blocks the release unless rechazoConfirmadoEnLogs. Both updates set state L, but
            // only the non-JSON update clears NumeroReservado.
            var updateRenglon = @"
                UPDATE FacturasVenta WITH (ROWLOCK)
                SET " + (desdeJson ?
                    @"EstadoNumeroReservado = 'L', FechaModifico = GETDATE(),
                    IdUsuarioModifico = ISNULL(@IdUsuario, IdUsuarioModifico)" :
                    @"NumeroReservado = NULL, EstadoNumeroReservado = 'L', FechaModifico = GETDATE(),
                    IdUsuarioModifico = ISNULL(@IdUsuario, IdUsuarioModifico)") + @"
                WHERE " + guardaRenglonDeFila + @"
                  AND (@Numero < @NumeroActual OR @Activo = 0);
                ";
            // When the update fails, the guard is re-run under UPDLOCK. If it still holds on an
            // active range with the number at or above the counter, the batch answers 5; otherwise
            // it answers 0. Both outcomes commit a transaction that changed nothing. The rejection
            // count rises only for a DIAN rejection from a root sale different from the previous
            // one. Across successive releases, roots 10, 10, 12 and 15 give counts 1, 1, 2 and 3,
            // and reaching MaximoRechazos turns the row into I.
            var termino = @"
                SET @Filas = @@ROWCOUNT;
                IF @Filas <> 1
                BEGIN
                    -- D22 (b): lo unico que falla es que el numero no esta por debajo del contador de una numeracion activa (un F2 lo bajo)
                    IF @Activo = 1 AND @Numero >= @NumeroActual
                       AND EXISTS (SELECT 1 FROM FacturasVenta WITH (UPDLOCK, ROWLOCK) WHERE " + guardaRenglonDeFila + @")
                    BEGIN COMMIT; SELECT 5; RETURN; END
                    COMMIT; SELECT 0; RETURN;
                END

                -- M-5: la venta de esta fila (su raiz) y la cuenta de rechazos que tendria el renglon, con sus valores ANTERIORES (el
                -- renglon sigue bajo el UPDLOCK, HOLDLOCK de arriba). Un rechazo de la DIAN por una regla del numero (@EsRechazo,
                -- decidido en C#) desde una venta distinta de la del ultimo rechazo suma 1; lo demas ni suma ni reinicia
                SELECT @Raiz = ISNULL(IdFacturaVentaOrigen, Id) FROM FacturasVenta WHERE Id = @IdBorrador;

                SELECT @Cuenta = CASE WHEN @EsRechazo = 1 AND ISNULL(IdRaizUltimoRechazo, -1) <> ISNULL(@Raiz, -1)
                                      THEN ISNULL(RechazosVentasDistintas, 0) + 1 ELSE RechazosVentasDistintas END
                FROM __BradavelNumerosLibres
                WHERE IdResolucion = @IdResolucion AND Numero = @Numero;

                -- Vuelve a L (o V) si estaba U por esta misma fila, C (colision) o V (contador movido); conserva al primer dueño.
                -- Un hueco historico (H) conserva su FechaLibre: es el año en que se evaluo, el que decide R4 (tanda 3b, paso 1b-bis)
                -- M-5: con la cuenta en @MaximoRechazos queda inhabilitado (I), este o no vigente la numeracion: nadie lo entrega ni lo revive
                UPDATE __BradavelNumerosLibres
                SET Estado = CASE WHEN @Cuenta >= @MaximoRechazos THEN 'I' ELSE @EstadoNuevo END,
                    RechazosVentasDistintas = @Cuenta,
                    IdRaizUltimoRechazo = CASE WHEN @EsRechazo = 1 THEN @Raiz ELSE IdRaizUltimoRechazo END,
                    IdFacturaVentaOrigen = ISNULL(IdFacturaVentaOrigen, @IdBorrador),
                    IdFacturaVentaUso = NULL, FechaUso = NULL, IdUsuarioUso = NULL,
                    FechaLibre = CASE WHEN Origen = 'H' THEN FechaLibre ELSE GETDATE() END, IdUsuarioLibero = @IdUsuario, Intentos = 0,
                    Detalle = LEFT(ISNULL(Detalle, '') + ' | devuelto por Id ' + CONVERT(VARCHAR(10), @IdBorrador) + ': ' + ISNULL(@Detalle, '')
                        + CASE WHEN @Cuenta >= @MaximoRechazos
                               THEN ' | I: la DIAN lo rechazo por una regla del numero en ' + CONVERT(VARCHAR(10), @Cuenta) + ' ventas distintas'
                               ELSE '' END, 400)
                OUTPUT inserted.Estado, inserted.RechazosVentasDistintas INTO @Final
                WHERE IdResolucion = @IdResolucion
                  AND Numero = @Numero
                  AND (Estado IN ('C', 'V') OR (Estado = 'U' AND IdFacturaVentaUso = @IdBorrador));

                IF @@ROWCOUNT = 0 AND @EstadoLibre IS NULL
                    INSERT INTO __BradavelNumerosLibres (IdResolucion, Numero, Origen, Estado, IdFacturaVentaOrigen, IdUsuarioLibero, Detalle,
                                                      RechazosVentasDistintas, IdRaizUltimoRechazo)
                    VALUES (@IdResolucion, @Numero, @Origen, @EstadoNuevo, @IdBorrador, @IdUsuario, LEFT(ISNULL(@Detalle, ''), 400),
                            CASE WHEN @EsRechazo = 1 THEN 1 ELSE 0 END, CASE WHEN @EsRechazo = 1 THEN @Raiz END);

                COMMIT;
                -- 4 = el renglon quedo inhabilitado por los rechazos de la DIAN en ventas distintas (M-5)
                -- 3 = marcado en una numeracion que se leyo inactiva bajo el UPDLOCK (D-48): C# arma el texto con este Activo
                SELECT CASE WHEN EXISTS (SELECT 1 FROM @Final WHERE Estado = 'I') THEN 4 WHEN @Activo = 0 THEN 3 ELSE 1 END;";
            // Start of the batch. It locks the range row (a missing range gives 0) and reads the
            // libres row under UPDLOCK, HOLDLOCK so it stays locked until the commit. The state L
            // or V for a released number is chosen from vigente. A refusal with 2 happens before
            // the draft row is touched.
            var sql = @"
                SET NOCOUNT ON; SET XACT_ABORT ON;
                BEGIN TRAN;

                DECLARE @NumeroActual INT, @Activo BIT, @EstadoLibre CHAR(1), @Uso INT,
                        @EstadoNuevo CHAR(1) = CASE WHEN @Vigente = 1 THEN 'L' ELSE 'V' END;
                DECLARE @Raiz INT, @Cuenta INT, @Filas INT;
                DECLARE @Final TABLE (Estado CHAR(1), Rechazos INT);
                SET @Prefijo = ISNULL(@Prefijo, '');

                SELECT @NumeroActual = NumeroActual, @Activo = Activo
                FROM ResolucionesFacturaVenta WITH (UPDLOCK, ROWLOCK)
                WHERE Id = @IdResolucion;

                IF @@ROWCOUNT = 0 BEGIN ROLLBACK; SELECT 0; RETURN; END

                SELECT @EstadoLibre = Estado, @Uso = IdFacturaVentaUso
                FROM __BradavelNumerosLibres WITH (UPDLOCK, HOLDLOCK)
                WHERE IdResolucion = @IdResolucion AND Numero = @Numero;

                -- Ocupado en la DIAN, inhabilitado o en uso por OTRA venta: no se libera
                IF @EstadoLibre IN ('O', 'I') OR (@EstadoLibre = 'U' AND ISNULL(@Uso, 0) <> @IdBorrador)
                BEGIN ROLLBACK; SELECT 2; RETURN; END
                " + updateRenglon + termino;

            // A lent connection is used as given and no connection is created. A null using
            // variable is legal in C# and is simply not disposed.
            using var propia = prestada == null ? PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()) : null;
            // origen is passed through Char1 as a fixed-length ANSI CHAR(1). MaximoRechazos is
            // fixed at 3, the number of distinct rejecting sales that disables a number.
            Func<int> ejecutar = () => ((prestada ?? propia).ExecuteScalar<int>(sql, new { IdBorrador = idBorrador,
                IdResolucionBorrador = IdResolucionBorrador,
                IdResolucion = idResolucion, Prefijo = prefijo ?? "", Numero = numero, Origen = Char1(origen),
                IdUsuario = idUsuario, Detalle = detalle ?? "", SegundosTrasPost = segundosTrasPost,
                MinutosEnVuelo = minutosEnVuelo, Vigente = vigente,
                RechazoConfirmadoEnLogs = rechazoConfirmadoEnLogs, EsRechazo = esRechazoDeLaDian,
                MaximoRechazos = 3 },
                commandTimeout: TIMEOUT_COMANDO_SEGUNDOS));
            // The integer is cast straight to ResultadoMarcarLibre, so the batch's codes 0 to 5
            // and the enum's values must stay aligned. With a lent connection there is no wrapper.
            return (ResultadoMarcarLibre)(prestada != null ? ejecutar() : ReintentoInterbloqueo.Ejecutar("ResolucionFacturaVentaRepository.MarcarNumeroLibre", ejecutar));
        }

        /// <summary>
        /// Records that the DIAN already holds a draft's number. The draft loses its reserved
        /// number, gets state O, and has a diagnostic built by SqlDiagnosticoAntepuesto prepended
        /// to its response column. A libres row in L, C, V, or U for this draft becomes O; a row in
        /// another state is left as it is. If there is no row, an O row is inserted with this draft
        /// as origin.
        /// </summary>
        public bool MarcarNumeroOcupado(
            int idBorrador, int idResolucion, int numero, string origen, string detalle, bool desdeJson)
        {
            // Each guard variant ends with a semicolon, which closes the draft UPDATE it is
            // appended to. The @@ROWCOUNT check that follows therefore reads that UPDATE.
            var guardaRenglon = desdeJson ? @"
                  AND NumeroReservado IS NULL
                  AND EstadoNumeroReservado IS NULL
                  AND status_code IS NULL
                  AND CHARINDEX('{""number"":' + CONVERT(NVARCHAR(20), @Numero) + ',', JsonSoenac) = 1;
                " : @"
                  AND NumeroReservado = @Numero
                  AND CHARINDEX('""bradavel_recuperacion"":1', ISNULL(RespuestaSoenac,'')) = 0 AND CHARINDEX('RECUPERACION_MISMO_NUMERO', ISNULL(RespuestaSoenac,'')) = 0
                  AND ISNULL(EstadoNumeroReservado, 'R') IN ('D', 'X', 'R');
                ";
            // The range row is locked first, then the libres row, then the draft row is updated,
            // the same order the other batches here use. If the draft does not match, the batch
            // commits without changes and answers 0.
            var sql = @"
                SET NOCOUNT ON; SET XACT_ABORT ON;
                BEGIN TRAN;

                DECLARE @Bloqueo INT, @Libre INT;

                SELECT @Bloqueo = Id
                FROM ResolucionesFacturaVenta WITH (UPDLOCK, ROWLOCK)
                WHERE Id = @IdResolucion;

                IF @@ROWCOUNT = 0 BEGIN ROLLBACK; SELECT 0; RETURN; END

                SELECT @Libre = Id
                FROM __BradavelNumerosLibres WITH (UPDLOCK, HOLDLOCK)
                WHERE IdResolucion = @IdResolucion AND Numero = @Numero;

                UPDATE FacturasVenta WITH (ROWLOCK)
                SET NumeroReservado = NULL, EstadoNumeroReservado = 'O',
                    RespuestaSoenac = " + SqlServerFacturaVentaBorradorRepository.SqlDiagnosticoAntepuesto("'O: ' + ISNULL(@Detalle, '')", null) + @",
                    FechaModifico = GETDATE()
                WHERE Id = @IdBorrador
                  AND IdResolucion = @IdResolucionBorrador
                  AND CorrelativoUnicoCarga = CONVERT(NVARCHAR(50), @IdResolucion)" + guardaRenglon + @"
                IF @@ROWCOUNT <> 1 BEGIN COMMIT; SELECT 0; RETURN; END

                IF @Libre IS NOT NULL
                    UPDATE __BradavelNumerosLibres
                    SET Estado = 'O', Detalle = LEFT(ISNULL(Detalle, '') + ' | O: ' + ISNULL(@Detalle, ''), 400)
                    WHERE IdResolucion = @IdResolucion
                      AND Numero = @Numero
                      AND (Estado IN ('L', 'C', 'V') OR (Estado = 'U' AND IdFacturaVentaUso = @IdBorrador));
                ELSE
                    INSERT INTO __BradavelNumerosLibres (IdResolucion, Numero, Origen, Estado, IdFacturaVentaOrigen, Detalle)
                    VALUES (@IdResolucion, @Numero, @Origen, 'O', @IdBorrador, LEFT(ISNULL(@Detalle, ''), 400));

                COMMIT;
                SELECT 1;";

            using var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString());

            // 1 = marcado; 0 = no estaba reclamado por este borrador o la numeracion no existe
            var filas = ReintentoInterbloqueo.Ejecutar(
                "ResolucionFacturaVentaRepository.MarcarNumeroOcupado",
                () => connection.ExecuteScalar<int>(sql, new {
                    IdBorrador = idBorrador, IdResolucionBorrador = IdResolucionBorrador,
                    IdResolucion = idResolucion,
                    Numero = numero, Origen = Char1(origen), Detalle = detalle ?? "" },
                    commandTimeout: TIMEOUT_COMANDO_SEGUNDOS));

            // Returns true only for code 1. Code 0 covers both a missing range and a draft that no
            // longer matches the guard.
            return filas == 1;
        }

        /// <summary>
        /// Registers a historical hole found by the sweep as an H row in state L, O or I. Code 0
        /// means the range is missing or the number is no longer a hole: it is at or above the
        /// counter, outside the bounds, invoiced, reserved by a draft of the prefix or of an orphan
        /// range, or named in the JSON of a draft above idFacturaLeidaHasta. Code 2 means a row
        /// exists in this range, in another range with the prefix, or in an orphan range. Code 1
        /// means inserted and code 3 inserted as I.
        /// </summary>
        public ResultadoInsertarLibreHistorico InsertarLibreHistorico(int idResolucion, string prefijo, int numero,
            string estado, int? idUsuario, string detalle, int idFacturaLeidaHasta,
            DateTime? fechaInferior, DateTime? fechaSuperior)
        {
            // L (libre), O (ocupado en la DIAN) o I (inhabilitado, R4)
            if (estado != "L"
                && estado != "O"
                && estado != "I")
                throw new ArgumentException("Un hueco histórico solo se registra como libre (L), ocupado (O) o inhabilitado (I).", nameof(estado));

            const string sql = @"
                SET NOCOUNT ON; SET XACT_ABORT ON;
                BEGIN TRAN;

                DECLARE @NumeroActual INT, @NumeroInicial INT, @NumeroFinal INT, @Libre INT, @Codigo INT = 1;
                SET @Prefijo = ISNULL(@Prefijo, '');

                SELECT @NumeroActual = NumeroActual, @NumeroInicial = NumeroInicial, @NumeroFinal = NumeroFinal
                FROM ResolucionesFacturaVenta WITH (UPDLOCK, ROWLOCK)
                WHERE Id = @IdResolucion;

                IF @@ROWCOUNT = 0 BEGIN ROLLBACK; SELECT 0; RETURN; END

                SELECT @Libre = Id
                FROM __BradavelNumerosLibres WITH (UPDLOCK, HOLDLOCK)
                WHERE IdResolucion = @IdResolucion AND Numero = @Numero;

                IF @Libre IS NOT NULL BEGIN COMMIT; SELECT 2; RETURN; END

                -- Ya evaluado en otra numeracion del mismo prefijo o en una huerfana (mismo criterio que las exclusiones del barrido):
                -- el mismo documento no queda libre en dos numeraciones. Sin candados: no hay indice que empiece por Numero y un rango
                -- bloquearia el reclamo del paso 2 de ReservarNumero (READPAST)
                IF EXISTS (SELECT 1 FROM __BradavelNumerosLibres NL
                           LEFT JOIN ResolucionesFacturaVenta R ON R.Id = NL.IdResolucion
                           WHERE NL.Numero = @Numero
                             AND NL.IdResolucion <> @IdResolucion
                             AND (R.Id IS NULL OR ISNULL(R.Prefijo, '') = @Prefijo))
                BEGIN COMMIT; SELECT 2; RETURN; END

                -- Ya no es un hueco: fuera del contador o del rango, con factura, o reservado por un borrador de cualquier numeracion
                -- del prefijo o huerfana (NumeroReservado, o el number del JSON de un borrador anterior a M025 creado despues de la lectura)
                IF @Numero >= @NumeroActual
                   OR @Numero < @NumeroInicial
                   OR @Numero > @NumeroFinal
                   OR EXISTS (SELECT 1 FROM FacturasVenta F
                              WHERE F.Numero = @Prefijo + CONVERT(NVARCHAR(20), @Numero)
                                AND F.IdResolucion <> @IdResolucionBorrador
                                AND NOT EXISTS (SELECT 1 FROM ResolucionesFacturaVenta RX WHERE RX.Id = F.IdResolucion AND RX.Tipo NOT IN (4, 7)))
                   OR EXISTS (SELECT 1 FROM FacturasVenta B
                              WHERE B.NumeroReservado = @Numero
                                AND B.IdResolucion = @IdResolucionBorrador
                                AND (B.CorrelativoUnicoCarga = CONVERT(NVARCHAR(50), @IdResolucion)
                                     OR EXISTS (SELECT 1 FROM ResolucionesFacturaVenta R WHERE CONVERT(NVARCHAR(50), R.Id) = B.CorrelativoUnicoCarga AND ISNULL(R.Prefijo, '') = @Prefijo)
                                     OR NOT EXISTS (SELECT 1 FROM ResolucionesFacturaVenta R WHERE CONVERT(NVARCHAR(50), R.Id) = B.CorrelativoUnicoCarga)))
                   OR EXISTS (SELECT 1 FROM FacturasVenta B
                              WHERE B.Id > @IdFacturaLeidaHasta
                                AND B.IdResolucion = @IdResolucionBorrador
                                AND B.NumeroReservado IS NULL
                                AND CHARINDEX('{""number"":' + CONVERT(NVARCHAR(20), @Numero) + ',', B.JsonSoenac) = 1
                                AND (B.CorrelativoUnicoCarga = CONVERT(NVARCHAR(50), @IdResolucion)
                                     OR EXISTS (SELECT 1 FROM ResolucionesFacturaVenta R WHERE CONVERT(NVARCHAR(50), R.Id) = B.CorrelativoUnicoCarga AND ISNULL(R.Prefijo, '') = @Prefijo)
                                     OR NOT EXISTS (SELECT 1 FROM ResolucionesFacturaVenta R WHERE CONVERT(NVARCHAR(50), R.Id) = B.CorrelativoUnicoCarga)))
                BEGIN COMMIT; SELECT 0; RETURN; END

                -- R4 (tanda 3b, D-15): un libre solo si los DOS vecinos son del año del servidor AHORA; si cambio el año entre la
                -- evaluacion de C# y este registro (o falta una fecha), queda inhabilitado
                IF @Estado = 'L'
                   AND (ISNULL(YEAR(@FechaInferior), 0) <> YEAR(GETDATE()) OR ISNULL(YEAR(@FechaSuperior), 0) <> YEAR(GETDATE()))
                BEGIN
                    SET @Estado = 'I';
                    SET @Detalle = ISNULL(@Detalle, '') + N' | I: cambio de año entre la evaluación y el registro (R4)';
                    SET @Codigo = 3;
                END

                INSERT INTO __BradavelNumerosLibres (IdResolucion, Numero, Origen, Estado, IdUsuarioLibero, Detalle)
                VALUES (@IdResolucion, @Numero, 'H', @Estado, @IdUsuario, LEFT(ISNULL(@Detalle, ''), 400));

                COMMIT;
                SELECT @Codigo;";

            try
            {
                using var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString());

                // 1 = insertado, 2 = ya existia, 0 = ya no es un hueco, 3 = insertado como inhabilitado (R4)
                var resultado = ReintentoInterbloqueo.Ejecutar(
                    "ResolucionFacturaVentaRepository.InsertarLibreHistorico",
                    () => connection.ExecuteScalar<int>(sql, new { IdResolucion = idResolucion, Prefijo = prefijo ?? "",
                        Numero = numero, Estado = Char1(estado), IdUsuario = idUsuario,
                        Detalle = detalle ?? "", IdFacturaLeidaHasta = idFacturaLeidaHasta,
                        FechaInferior = fechaInferior, FechaSuperior = fechaSuperior,
                        IdResolucionBorrador = IdResolucionBorrador },
                        commandTimeout: TIMEOUT_COMANDO_SEGUNDOS));
                // The code is cast to ResultadoInsertarLibreHistorico, whose values must match
                // codes 0 to 3 of the batch.
                return (ResultadoInsertarLibreHistorico)resultado;
            }
            catch (SqlException ex) when (ex.Number == 2601 || ex.Number == 2627)
            {
                // 2601 and 2627 are SQL Server's unique-index and unique-constraint violation
                // errors.
                return ResultadoInsertarLibreHistorico.YaEvaluado;   // en carrera otra caja lo marco primero
            }
        }

        /// <summary>
        /// Lists pairs of consecutive numbered documents of the prefix that have a gap between them
        /// overlapping desde..hasta. Each end comes with its lowest row Id and earliest date. Only
        /// non-draft rows count, and only when their range has Tipo 4 or 7 and this prefix or the
        /// range is missing. Example: numbers 10, 11 and 15 with desde 12 and hasta 20 give one
        /// pair, 11 and 15, whose gap is 12 to 14. Nothing is reported before the lowest number or
        /// after the highest.
        /// </summary>
        public List<TramoSinFila> ObtenerTramosSinFila(string prefijo, int desde, int hasta)
        {
            // Each end's date is the earlier of issue_date and FechaInserto over all its rows. The
            // numbers are read once into a keyed table variable, so finding the next higher number
            // is a seek on the key.
            const string sql = @"
                SET NOCOUNT ON;
                SET @Prefijo = ISNULL(@Prefijo, '');

                -- Numeros con fila del prefijo, leidos una sola vez: los pares salen de este mismo conjunto
                DECLARE @Num TABLE (N INT NOT NULL PRIMARY KEY);
                INSERT INTO @Num (N)
                SELECT DISTINCT X.N
                FROM (
                    SELECT CASE WHEN F.Numero LIKE @Prefijo + '[0-9]%'
                                 AND F.Numero NOT LIKE @Prefijo + '%[^0-9]%'
                                 AND LEN(F.Numero) - LEN(@Prefijo) BETWEEN 1 AND 9
                                THEN CONVERT(INT, SUBSTRING(F.Numero, LEN(@Prefijo) + 1, 9)) END AS N
                    FROM FacturasVenta F
                    WHERE F.Numero LIKE @Prefijo + '[0-9]%'
                      AND F.IdResolucion <> @IdResolucionBorrador
                      -- numeracion electronica con este mismo prefijo, o huerfana
                      AND NOT EXISTS (SELECT 1 FROM ResolucionesFacturaVenta RX
                                      WHERE RX.Id = F.IdResolucion
                                        AND (RX.Tipo NOT IN (4, 7) OR ISNULL(RX.Prefijo, '') <> @Prefijo))) X
                WHERE X.N IS NOT NULL;

                SELECT A.N AS Inferior, S.N AS Superior,
                       VI.IdFila AS IdInferior, VI.Fecha AS FechaInferior,
                       VS.IdFila AS IdSuperior, VS.Fecha AS FechaSuperior
                FROM @Num A
                CROSS APPLY (SELECT TOP (1) B.N FROM @Num B WHERE B.N > A.N ORDER BY B.N) S
                OUTER APPLY (SELECT MIN(F.Id) AS IdFila,
                                    MIN(CASE WHEN F.issue_date IS NOT NULL AND F.issue_date < F.FechaInserto THEN F.issue_date ELSE F.FechaInserto END) AS Fecha
                             FROM FacturasVenta F
                             WHERE F.Numero = @Prefijo + CONVERT(NVARCHAR(20), A.N)
                               AND F.IdResolucion <> @IdResolucionBorrador
                               AND NOT EXISTS (SELECT 1 FROM ResolucionesFacturaVenta RX
                                               WHERE RX.Id = F.IdResolucion
                                                 AND (RX.Tipo NOT IN (4, 7) OR ISNULL(RX.Prefijo, '') <> @Prefijo))) VI
                OUTER APPLY (SELECT MIN(F.Id) AS IdFila,
                                    MIN(CASE WHEN F.issue_date IS NOT NULL AND F.issue_date < F.FechaInserto THEN F.issue_date ELSE F.FechaInserto END) AS Fecha
                             FROM FacturasVenta F
                             WHERE F.Numero = @Prefijo + CONVERT(NVARCHAR(20), S.N)
                               AND F.IdResolucion <> @IdResolucionBorrador
                               AND NOT EXISTS (SELECT 1 FROM ResolucionesFacturaVenta RX
                                               WHERE RX.Id = F.IdResolucion
                                                 AND (RX.Tipo NOT IN (4, 7) OR ISNULL(RX.Prefijo, '') <> @Prefijo))) VS
                WHERE S.N > A.N + 1
                  AND A.N + 1 <= @Hasta
                  AND S.N - 1 >= @Desde
                ORDER BY A.N;";

            using var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString());
            return ReintentoInterbloqueo.Ejecutar(
                "ResolucionFacturaVentaRepository.ObtenerTramosSinFila",
                () => connection.Query<TramoSinFila>(sql,
                    new { Prefijo = prefijo ?? "", Desde = desde, Hasta = hasta,
                          IdResolucionBorrador = IdResolucionBorrador },
                    commandTimeout: TIMEOUT_COMANDO_SEGUNDOS).ToList());
        }

        /// <summary>
        /// Returns everything the sweep must not treat as a hole, tagged by Fuente. One M row
        /// carries the highest FacturasVenta Id and the server time. R rows carry each number
        /// reserved by a draft of the prefix or of an orphan range. J rows carry the first 40
        /// characters of draft JSON that starts with a number. L rows carry every libres number of
        /// the prefix or of an orphan range, in any state.
        /// </summary>
        public List<ExclusionHueco> ObtenerExclusionesDelBarrido(string prefijo)
        {
            // Exclusiones [M], [R], [J], [L] del barrido de huecos, en un solo round-trip
            const string sql = @"
                SET NOCOUNT ON;
                SET @Prefijo = ISNULL(@Prefijo, '');
                SELECT 'M' AS Fuente, CAST(NULL AS INT) AS Numero, CAST(NULL AS NVARCHAR(40)) AS InicioJson,
                       (SELECT MAX(Id) FROM FacturasVenta) AS IdMaximo, GETDATE() AS AhoraServidor
                UNION ALL
                SELECT 'R', B.NumeroReservado, NULL, NULL, NULL
                FROM FacturasVenta B
                WHERE B.IdResolucion = @IdResolucionBorrador
                  AND B.NumeroReservado IS NOT NULL
                  AND (EXISTS (SELECT 1 FROM ResolucionesFacturaVenta R WHERE CONVERT(NVARCHAR(50), R.Id) = B.CorrelativoUnicoCarga AND ISNULL(R.Prefijo, '') = @Prefijo)
                       OR NOT EXISTS (SELECT 1 FROM ResolucionesFacturaVenta R WHERE CONVERT(NVARCHAR(50), R.Id) = B.CorrelativoUnicoCarga))
                UNION ALL
                SELECT 'J', NULL, CONVERT(NVARCHAR(40), SUBSTRING(B.JsonSoenac, 1, 40)), NULL, NULL
                FROM FacturasVenta B
                WHERE B.IdResolucion = @IdResolucionBorrador
                  AND B.JsonSoenac LIKE '{""number"":[0-9]%'
                  AND (EXISTS (SELECT 1 FROM ResolucionesFacturaVenta R WHERE CONVERT(NVARCHAR(50), R.Id) = B.CorrelativoUnicoCarga AND ISNULL(R.Prefijo, '') = @Prefijo)
                       OR NOT EXISTS (SELECT 1 FROM ResolucionesFacturaVenta R WHERE CONVERT(NVARCHAR(50), R.Id) = B.CorrelativoUnicoCarga))
                UNION ALL
                SELECT 'L', NL.Numero, NULL, NULL, NULL
                FROM __BradavelNumerosLibres NL
                LEFT JOIN ResolucionesFacturaVenta R ON R.Id = NL.IdResolucion
                WHERE R.Id IS NULL OR ISNULL(R.Prefijo, '') = @Prefijo;";

            using var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString());
            return ReintentoInterbloqueo.Ejecutar(
                "ResolucionFacturaVentaRepository.ObtenerExclusionesDelBarrido",
                () => connection.Query<ExclusionHueco>(sql,
                    new { Prefijo = prefijo ?? "", IdResolucionBorrador = IdResolucionBorrador },
                    commandTimeout: TIMEOUT_COMANDO_SEGUNDOS).ToList());
        }

        /// <summary>
        /// Re-reads one number just before it is registered. It returns the libres state,
        /// preferring this range's row over one from another range with the same prefix or from an
        /// orphan range. It also returns whether a non-draft row has the document, and the server
        /// time. A missing range leaves the prefix empty, so the invoice check then looks for the
        /// bare number.
        /// </summary>
        public ReverificacionHueco ReverificarHueco(int idResolucion, int numero)
        {
            // TieneFila usa la misma exclusion que el barrido; no mira si el numero cae dentro del rango de la numeracion
            const string sql = @"
                SET NOCOUNT ON;
                DECLARE @Prefijo NVARCHAR(20);
                SELECT @Prefijo = ISNULL(Prefijo, '') FROM ResolucionesFacturaVenta WHERE Id = @IdResolucion;
                SET @Prefijo = ISNULL(@Prefijo, '');

                SELECT (SELECT TOP (1) NL.Estado
                        FROM __BradavelNumerosLibres NL
                        LEFT JOIN ResolucionesFacturaVenta R ON R.Id = NL.IdResolucion
                        WHERE NL.Numero = @Numero
                          AND (NL.IdResolucion = @IdResolucion OR R.Id IS NULL OR ISNULL(R.Prefijo, '') = @Prefijo)
                        ORDER BY CASE WHEN NL.IdResolucion = @IdResolucion THEN 0 ELSE 1 END) AS EstadoRenglon,
                       CASE WHEN EXISTS (SELECT 1 FROM FacturasVenta F
                                         WHERE F.Numero = @Prefijo + CONVERT(NVARCHAR(20), @Numero)
                                           AND F.IdResolucion <> @IdResolucionBorrador
                                           AND NOT EXISTS (SELECT 1 FROM ResolucionesFacturaVenta RX WHERE RX.Id = F.IdResolucion AND RX.Tipo NOT IN (4, 7)))
                            THEN CAST(1 AS BIT) ELSE CAST(0 AS BIT) END AS TieneFila,
                       GETDATE() AS AhoraServidor;";

            using var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString());
            return ReintentoInterbloqueo.Ejecutar(
                "ResolucionFacturaVentaRepository.ReverificarHueco",
                () => connection.QueryFirst<ReverificacionHueco>(sql,
                    new { IdResolucion = idResolucion, Numero = numero,
                          IdResolucionBorrador = IdResolucionBorrador },
                    commandTimeout: TIMEOUT_COMANDO_SEGUNDOS));
        }

        /// <summary>
        /// Adds one to the attempt count of the libres row and returns the new value. It returns 0
        /// when there is no row.
        /// </summary>
        public int IncrementarIntentosRepesca(int idResolucion, int numero)
        {
            const string sql = @"
                SET NOCOUNT ON;
                DECLARE @Intentos TABLE (Intentos INT NOT NULL);

                UPDATE __BradavelNumerosLibres
                SET Intentos = Intentos + 1
                OUTPUT inserted.Intentos INTO @Intentos
                WHERE IdResolucion = @IdResolucion AND Numero = @Numero;

                SELECT ISNULL((SELECT TOP (1) Intentos FROM @Intentos), 0);";

            using var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString());
            return ReintentoInterbloqueo.Ejecutar(
                "ResolucionFacturaVentaRepository.IncrementarIntentosRepesca",
                () => connection.ExecuteScalar<int>(sql, new { IdResolucion = idResolucion, Numero = numero },
                    commandTimeout: TIMEOUT_COMANDO_SEGUNDOS));
        }

        /// <summary>
        /// Returns the full libres row for the number, including RechazosVentasDistintas, or null
        /// when there is none.
        /// </summary>
        public NumeroLibre ObtenerNumeroLibre(int idResolucion, int numero)
        {
            using var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString());
            return ReintentoInterbloqueo.Ejecutar(
                "ResolucionFacturaVentaRepository.ObtenerNumeroLibre",
                () => connection.QueryFirstOrDefault<NumeroLibre>(@"
                SELECT Id, IdResolucion, Numero, Origen, Estado, IdFacturaVentaOrigen, FechaLibre, IdUsuarioLibero,
                       IdFacturaVentaUso, FechaUso, IdUsuarioUso, Intentos, Detalle, RechazosVentasDistintas
                FROM __BradavelNumerosLibres
                WHERE IdResolucion = @IdResolucion AND Numero = @Numero",
                    new { IdResolucion = idResolucion, Numero = numero },
                    commandTimeout: TIMEOUT_COMANDO_SEGUNDOS));
        }

        /// <summary>
        /// Lists a range's libres rows in one state, ascending, starting from desdeNumero when it
        /// is given. estado is passed as CHAR(1) through Char1.
        /// </summary>
        public List<NumeroLibre> ObtenerLibresDeLaNumeracion(int idResolucion, string estado, int? desdeNumero)
        {
            using var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString());
            return ReintentoInterbloqueo.Ejecutar(
                "ResolucionFacturaVentaRepository.ObtenerLibresDeLaNumeracion",
                () => connection.Query<NumeroLibre>(@"
                SELECT Id, IdResolucion, Numero, Origen, Estado, IdFacturaVentaOrigen, FechaLibre, IdUsuarioLibero,
                       IdFacturaVentaUso, FechaUso, IdUsuarioUso, Intentos, Detalle
                FROM __BradavelNumerosLibres
                WHERE IdResolucion = @IdResolucion
                  AND Estado = @Estado
                  AND (@DesdeNumero IS NULL OR Numero >= @DesdeNumero)
                ORDER BY Numero",
                    new { IdResolucion = idResolucion, Estado = Char1(estado),
                          DesdeNumero = desdeNumero }, commandTimeout: TIMEOUT_COMANDO_SEGUNDOS).ToList());
        }

        /// <summary>
        /// Moves a libres row to V from L, or to O from L or V, under the range row's lock. It
        /// reports how many rows changed and the state they came from. Filas 0 with a null
        /// EstadoAnterior means the range is missing or the row was not in an allowed state, for
        /// example asking for V on a row that is already V.
        /// </summary>
        public ResultadoCambioEstadoLibre CambiarEstadoLibre(int idResolucion, int numero, string estadoNuevo, string detalle)
        {
            if (estadoNuevo != "V"
                && estadoNuevo != "O")
                throw new ArgumentException("Un renglón libre solo pasa aquí a anulado (V, desde L) u ocupado en la DIAN (O, desde L o V).", nameof(estadoNuevo));

            // The range row is locked before the libres row, the same order as the other batches,
            // and HOLDLOCK keeps the libres row locked until the commit.
            const string sql = @"
                SET NOCOUNT ON; SET XACT_ABORT ON;
                BEGIN TRAN;

                DECLARE @Bloqueo INT, @Filas INT;
                DECLARE @Anterior TABLE (Estado CHAR(1) NOT NULL);

                SELECT @Bloqueo = Id
                FROM ResolucionesFacturaVenta WITH (UPDLOCK, ROWLOCK)
                WHERE Id = @IdResolucion;

                IF @@ROWCOUNT = 0 BEGIN ROLLBACK; SELECT 0 AS Filas, CAST(NULL AS CHAR(1)) AS EstadoAnterior; RETURN; END

                UPDATE __BradavelNumerosLibres WITH (HOLDLOCK)
                SET Estado = @EstadoNuevo,
                    Detalle = LEFT(ISNULL(Detalle, '') + ' | ' + @EstadoNuevo + ': ' + ISNULL(@Detalle, '') + ' ' + CONVERT(VARCHAR(19), GETDATE(), 120), 400)
                OUTPUT deleted.Estado INTO @Anterior (Estado)   -- D-45: desde qué estado cambió (V = otra caja lo había anulado)
                WHERE IdResolucion = @IdResolucion AND Numero = @Numero
                  AND (Estado = 'L' OR (@EstadoNuevo = 'O' AND Estado = 'V'));   -- D-45: a O también desde V

                SET @Filas = @@ROWCOUNT;   -- antes del COMMIT: COMMIT reinicia @@ROWCOUNT a 0

                COMMIT;
                SELECT @Filas AS Filas, (SELECT TOP (1) Estado FROM @Anterior) AS EstadoAnterior;";

            using var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString());
            var resultado = ReintentoInterbloqueo.Ejecutar(
                "ResolucionFacturaVentaRepository.CambiarEstadoLibre",
                () => connection.QueryFirstOrDefault<ResultadoCambioEstadoLibre>(sql, new {
                    IdResolucion = idResolucion, Numero = numero, EstadoNuevo = Char1(estadoNuevo),
                    Detalle = detalle ?? "" }, commandTimeout: TIMEOUT_COMANDO_SEGUNDOS));
            // A missing result is replaced by an empty object, so callers never receive null.
            return resultado ?? new ResultadoCambioEstadoLibre();
        }

        /// <summary>
        /// Checks that the columns and the table the reservation batches need exist, and returns
        /// the names of the missing ones; an empty list means all are present. COL_LENGTH is NULL
        /// for a missing table as well, so when the libres table is missing its two columns are
        /// listed too.
        /// </summary>
        public List<string> ObjetosFaltantesDeLaReserva()
        {
            var sql = @"
                SELECT CASE WHEN COL_LENGTH('dbo.FacturasVenta', 'EstadoNumeroReservado') IS NULL THEN 1 ELSE 0 END AS FaltaEstadoNumeroReservado,
                       CASE WHEN COL_LENGTH('dbo.FacturasVenta', 'IdFacturaVentaOrigen') IS NULL THEN 1 ELSE 0 END AS FaltaIdFacturaVentaOrigen,
                       CASE WHEN COL_LENGTH('dbo.FacturasVenta', 'NumeroReservado') IS NULL THEN 1 ELSE 0 END AS FaltaNumeroReservado,
                       CASE WHEN OBJECT_ID('dbo.__BradavelNumerosLibres', 'U') IS NULL THEN 1 ELSE 0 END AS FaltaNumerosLibres,
                       CASE WHEN COL_LENGTH('dbo.__BradavelNumerosLibres', 'RechazosVentasDistintas') IS NULL THEN 1 ELSE 0 END AS FaltaRechazosVentasDistintas,
                       CASE WHEN COL_LENGTH('dbo.__BradavelNumerosLibres', 'IdRaizUltimoRechazo') IS NULL THEN 1 ELSE 0 END AS FaltaIdRaizUltimoRechazo;";

            using var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString());
            // QuerySingle returns a dynamic row. Convert.ToInt32 reads each flag whatever numeric
            // type the provider gives.
            var fila = ReintentoInterbloqueo.Ejecutar(
                "ResolucionFacturaVentaRepository.ObjetosFaltantesDeLaReserva",
                () => connection.QuerySingle(sql, commandTimeout: TIMEOUT_COMANDO_SEGUNDOS));

            var faltantes = new List<string>();

            if (Convert.ToInt32(fila.FaltaEstadoNumeroReservado) == 1)
                faltantes.Add("FacturasVenta.EstadoNumeroReservado");
            if (Convert.ToInt32(fila.FaltaIdFacturaVentaOrigen) == 1)
                faltantes.Add("FacturasVenta.IdFacturaVentaOrigen");
            if (Convert.ToInt32(fila.FaltaNumeroReservado) == 1)
                faltantes.Add("FacturasVenta.NumeroReservado");
            if (Convert.ToInt32(fila.FaltaNumerosLibres) == 1)
                faltantes.Add("__BradavelNumerosLibres");
            if (Convert.ToInt32(fila.FaltaRechazosVentasDistintas) == 1)
                faltantes.Add("__BradavelNumerosLibres.RechazosVentasDistintas");
            if (Convert.ToInt32(fila.FaltaIdRaizUltimoRechazo) == 1)
                faltantes.Add("__BradavelNumerosLibres.IdRaizUltimoRechazo");

            return faltantes;
        }

        /// <summary>
        /// Reads the single version row and formats both values with the invariant culture. A
        /// missing row or any error comes back as text instead of an exception.
        /// </summary>
        public string LeerVersionDeEsquema()
        {
            // Mejores esfuerzos: cualquier error se devuelve como texto
            try
            {
                using var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString());
                var fila = ReintentoInterbloqueo.Ejecutar(
                    "ResolucionFacturaVentaRepository.LeerVersionDeEsquema",
                    () => connection.QueryFirstOrDefault(
                        "SELECT TOP (1) VersionAplicacion, MaxMigracionId FROM dbo.__BradavelSchemaVersion WHERE Id = 1;",
                        commandTimeout: TIMEOUT_COMANDO_SEGUNDOS));

                if (fila == null) return "sin fila Id = 1";

                return "VersionAplicacion = " + Convert.ToString(fila.VersionAplicacion,
                           System.Globalization.CultureInfo.InvariantCulture)
                    + ", MaxMigracionId = " + Convert.ToString(fila.MaxMigracionId,
                           System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                // Incluye la tabla inexistente (error 208) en una base vieja
                return "no se pudo leer: " + ex.Message;
            }
        }

        /// <summary>
        /// Returns true when a connection opens. Any exception, including one from a malformed
        /// connection string, gives false.
        /// </summary>
        public bool ProbarConexion()
        {
            try
            {
                using var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString());
                connection.Open();
                return true;
            }
            catch
            {
                return false;
            }
        }

        // Métodos para resoluciones de la DIAN

        public bool ExistePorResolutionId(int resolutionId)
        {
            using var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString());
            
            // Counts rows of company 1 with that DIAN id, active or not. The result is true when
            // at least one exists.
            var count = ReintentoInterbloqueo.Ejecutar(
                "ResolucionFacturaVentaRepository.ExistePorResolutionId",
                () => connection.QueryFirstOrDefault<int>(@"
                SELECT COUNT(1) 
                FROM ResolucionesFacturaVenta 
                WHERE resolution_id = @ResolutionId AND IdEmpresa = 1",
                new { ResolutionId = resolutionId }));
            
            return count > 0;
        }

        /// <summary>
        /// Returns the DIAN ids of every range of company 1, inactive ones included. Rows without
        /// an id are skipped, and duplicates are kept.
        /// </summary>
        public List<int> ObtenerResolutionIdsExistentes()
        {
            using var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString());
            
            return ReintentoInterbloqueo.Ejecutar(
                "ResolucionFacturaVentaRepository.ObtenerResolutionIdsExistentes",
                () => connection.Query<int>(@"
                SELECT resolution_id 
                FROM ResolucionesFacturaVenta 
                WHERE resolution_id IS NOT NULL AND IdEmpresa = 1").ToList());
        }

        /// <summary>
        /// Inserts a range and returns its new Id from SCOPE_IDENTITY. Dapper binds the model's
        /// properties by name, so ResolucionFacturaVenta must expose IdUsuarioInserto and
        /// IdUsuarioModifico. ResolutionIdDian goes into resolution_id, and IdEmpresa comes from
        /// the model rather than the fixed 1 used by the queries.
        /// </summary>
        public int Insertar(ResolucionFacturaVenta resolucion)
        {
            using var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString());
            
            return ReintentoInterbloqueo.Ejecutar(
                "ResolucionFacturaVentaRepository.Insertar",
                () => connection.QueryFirstOrDefault<int>(@"
                INSERT INTO ResolucionesFacturaVenta (
                    IdEmpresa,
                    Tipo,
                    NumeroInicial,
                    NumeroFinal,
                    NumeroActual,
                    Resolucion,
                    Prefijo,
                    FechaExpedicion,
                    DuracionMeses,
                    Orden,
                    Activo,
                    resolution_id,
                    IdUsuarioInserto,
                    FechaInserto,
                    IdUsuarioModifico,
                    FechaModifico
                ) VALUES (
                    @IdEmpresa,
                    @Tipo,
                    @NumeroInicial,
                    @NumeroFinal,
                    @NumeroActual,
                    @Resolucion,
                    @Prefijo,
                    @FechaExpedicion,
                    @DuracionMeses,
                    @Orden,
                    @Activo,
                    @ResolutionIdDian,
                    @IdUsuarioInserto,
                    GETDATE(),
                    @IdUsuarioModifico,
                    GETDATE()
                );
                SELECT CAST(SCOPE_IDENTITY() AS INT);", resolucion));
        }

        // Métodos para resoluciones ignoradas

        public List<ResolucionIgnorada> ObtenerResolucionesIgnoradas()
        {
            using var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString());
            
            // Returns every ignored resolution, unfiltered.
            return ReintentoInterbloqueo.Ejecutar(
                "ResolucionFacturaVentaRepository.ObtenerResolucionesIgnoradas",
                () => connection.Query<ResolucionIgnorada>(@"
                SELECT Id, NumeroResolucion, Prefijo, TipoDocumento,
                       RangoDesde, RangoHasta, IdUsuarioCreo, FechaCreo
                FROM __BradavelResolucionesIgnoradas").ToList());
        }

        /// <summary>
        /// Inserts the ignored resolution unless one with the same number, prefix, type and bounds
        /// already exists. Execute returns the INSERT's row count, so false means it was already
        /// there.
        /// </summary>
        public bool InsertarResolucionIgnorada(ResolucionIgnorada ignorada)
        {
            using var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString());
            
            var rows = ReintentoInterbloqueo.Ejecutar(
                "ResolucionFacturaVentaRepository.InsertarResolucionIgnorada",
                () => connection.Execute(@"
                IF NOT EXISTS (
                    SELECT 1
                    FROM __BradavelResolucionesIgnoradas
                    WHERE NumeroResolucion = @NumeroResolucion
                      AND Prefijo = @Prefijo
                      AND TipoDocumento = @TipoDocumento
                      AND RangoDesde = @RangoDesde
                      AND RangoHasta = @RangoHasta
                )
                BEGIN
                    INSERT INTO __BradavelResolucionesIgnoradas
                        (NumeroResolucion, Prefijo, TipoDocumento, RangoDesde, RangoHasta, IdUsuarioCreo)
                    VALUES
                        (@NumeroResolucion, @Prefijo, @TipoDocumento, @RangoDesde, @RangoHasta, @IdUsuarioCreo)
                END", ignorada));
            
            return rows > 0;
        }

        /// <summary>
        /// Deletes the rows matching all five identifying fields. It returns false when none
        /// matched.
        /// </summary>
        public bool EliminarResolucionIgnorada(ResolucionIgnorada ignorada)
        {
            using var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString());
            
            var rows = ReintentoInterbloqueo.Ejecutar(
                "ResolucionFacturaVentaRepository.EliminarResolucionIgnorada",
                () => connection.Execute(@"
                DELETE FROM __BradavelResolucionesIgnoradas
                WHERE NumeroResolucion = @NumeroResolucion
                  AND Prefijo = @Prefijo
                  AND TipoDocumento = @TipoDocumento
                  AND RangoDesde = @RangoDesde
                  AND RangoHasta = @RangoHasta", ignorada));
            
            return rows > 0;
        }

        // Métodos de validación

        public bool ExistePrefijoPOSActivo(string prefijo)
        {
            using var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString());
            
            // Counts active Tipo 4 ranges of company 1 whose prefix equals the given one ignoring
            // case, because both sides are upper-cased.
            var count = ReintentoInterbloqueo.Ejecutar(
                "ResolucionFacturaVentaRepository.ExistePrefijoPOSActivo",
                () => connection.QueryFirstOrDefault<int>(@"
                SELECT COUNT(1)
                FROM ResolucionesFacturaVenta
                WHERE IdEmpresa = 1 
                  AND Tipo = 4 
                  AND Activo = 1 
                  AND UPPER(Prefijo) = UPPER(@Prefijo)",
                new { Prefijo = prefijo }));
            
            return count > 0;
        }

        public bool ExisteNumeroResolucion(string numeroResolucion)
        {
            using var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString());
            
            // Matches the text anywhere inside Resolucion, for active and inactive rows alike, so
            // 12 also matches 1234.
            var count = ReintentoInterbloqueo.Ejecutar(
                "ResolucionFacturaVentaRepository.ExisteNumeroResolucion",
                () => connection.QueryFirstOrDefault<int>(@"
                SELECT COUNT(1)
                FROM ResolucionesFacturaVenta
                WHERE IdEmpresa = 1 
                  AND Resolucion LIKE '%' + @NumeroResolucion + '%'",
                new { NumeroResolucion = numeroResolucion }));
            
            return count > 0;
        }

        /// <summary>
        /// Looks for another active range of the same type and trimmed prefix whose bounds overlap
        /// desde..hasta, with both ends included. An existing 100..200 overlaps 200..300 but not
        /// 201..300. idExcluir leaves out the row being edited; the default 0 excludes only a row
        /// with Id 0.
        /// </summary>
        public bool ExisteSolapamientoRango(string prefijo, int desde, int hasta, int tipo, int idExcluir = 0)
        {
            // Trimming and turning null into an empty string matches the ISNULL(Prefijo, '')
            // comparison in the SQL, so a null prefix finds ranges that have no prefix.
            prefijo = prefijo?.Trim() ?? "";

            using var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString());
            
            var count = ReintentoInterbloqueo.Ejecutar(
                "ResolucionFacturaVentaRepository.ExisteSolapamientoRango",
                () => connection.QueryFirstOrDefault<int>(@"
        SELECT COUNT(1)
        FROM ResolucionesFacturaVenta
        WHERE IdEmpresa = 1 
          AND Activo = 1
          AND Id <> @IdExcluir
          AND Tipo = @Tipo
          AND ISNULL(Prefijo, '') = @Prefijo
          AND NumeroInicial <= @Hasta 
          AND NumeroFinal >= @Desde",
                new { Prefijo = prefijo, Desde = desde, Hasta = hasta, Tipo = tipo, IdExcluir = idExcluir }));
            
            return count > 0;
        }

        /// <summary>
        /// Same overlap rule as ExisteSolapamientoRango, but it returns the overlapping ranges
        /// ordered by NumeroInicial instead of a count.
        /// </summary>
        public List<ResolucionFacturaVenta> ObtenerNumeracionesSolapadas(string prefijo, int desde, int hasta, int tipo, int idExcluir = 0)
        {
            prefijo = prefijo?.Trim() ?? "";

            var sql = @"
        SELECT 
            Id,
            IdEmpresa,
            NumeroInicial,
            NumeroFinal,
            NumeroActual,
            Resolucion,
            Orden,
            Activo,
            Prefijo,
            Tipo,
            FechaExpedicion,
            DuracionMeses,
            resolution_id AS ResolutionIdDian
        FROM ResolucionesFacturaVenta
        WHERE IdEmpresa = 1 
          AND Activo = 1
          AND Id <> @IdExcluir
          AND Tipo = @Tipo
          AND ISNULL(Prefijo, '') = @Prefijo
          AND NumeroInicial <= @Hasta 
          AND NumeroFinal >= @Desde
        ORDER BY NumeroInicial";

            using var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString());
            
            return ReintentoInterbloqueo.Ejecutar(
                "ResolucionFacturaVentaRepository.ObtenerNumeracionesSolapadas",
                () => connection.Query<ResolucionFacturaVenta>(sql,
                    new { Prefijo = prefijo, Desde = desde, Hasta = hasta, Tipo = tipo, IdExcluir = idExcluir }).ToList());
        }
    }
}
