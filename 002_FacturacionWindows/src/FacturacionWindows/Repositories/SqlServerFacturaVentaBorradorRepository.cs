/*
 * Reads and updates sale invoice rows of a draft numbering: rows inserted under the draft
 * resolution that carry a reserved number or a numbered JSON, and that are later promoted into a
 * real electronic numbering, closed with 'F', marked occupied, pending or annulled. Each public
 * method opens its own connection through PrioridadInterbloqueo.Nueva and, unless an external
 * promotion connection is set, runs its statement through ReintentoInterbloqueo.Ejecutar, so a
 * statement may run more than once. Writes are guarded UPDATEs that only change a row still in the
 * state the caller read and report the affected count, and most guards skip rows with either
 * recovery mark. Transactional batches lock in a fixed order: family application lock, numbering
 * row, free-number row, then FacturasVenta. The response field holds prepended diagnostic entries
 * separated by ' | ' and cut to 300 characters, optionally followed by a marker and a raw response
 * tail, built by the Sql* helpers.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using FacturacionWindows.Infrastructure.Configuration;
using FacturacionWindows.Models;
using FacturacionWindows.Services; // CandadoRecuperacionVenta (SqlMarca), RecuperacionBorradorService (repesca)
using FacturacionWindows.Utilidades; // DiagnosticoReserva, PrioridadInterbloqueo, ReintentoInterbloqueo

namespace FacturacionWindows.Repositories
{
    /// <summary>
    /// With no constructor arguments every method uses connections from AppConfig; with a promotion
    /// connection, ObtenerEstadoReserva and PromoverFilaSiSigueBorrador run on it without the
    /// deadlock retry, and the recovery values change what the promotion writes over the row.
    /// </summary>
    public class SqlServerFacturaVentaBorradorRepository : IFacturaVentaBorradorRepository
    {
        /// <summary>
        /// Caller-owned connection: this class never opens, closes or disposes it, and only uses
        /// its connection string or runs queries on it.
        /// </summary>
        private readonly SqlConnection _conexionPromocion;
        // Recuperacion: JSON y fechas recuperados que la promocion persiste junto con el numero aceptado.
        // Nulos en produccion normal: el comportamiento es el de siempre.
        private readonly string _jsonRecuperacion;
        /// <summary>
        /// When not null the promotion overwrites Fecha with this value; null keeps the row's own
        /// Fecha through the ISNULL in the UPDATE.
        /// </summary>
        private readonly DateTime? _fechaRecuperacion;
        /// <summary>
        /// Same rule for FechaVencimiento: null leaves the stored due date as it is.
        /// </summary>
        private readonly DateTime? _vencimientoRecuperacion;
        /// <summary>
        /// When set, a row without reserved number is promoted only if it has no reservation state
        /// and its stored JSON equals this text exactly (binary collation plus equal DATALENGTH, so
        /// trailing spaces or case differences fail); null falls back to the '{"number":N,' prefix
        /// check with states L, P or none.
        /// </summary>
        private readonly string _jsonLegadoVerificado;
        /// <summary>
        /// Applied only where commandTimeout is passed; the early read methods and the two JSON
        /// updates omit it and keep the connection's default timeout.
        /// </summary>
        private const int TIMEOUT_COMANDO_SEGUNDOS = 30;
        /// <summary>
        /// The helpers below write this same marker expression literally instead of using the
        /// constant, so changing the marker means changing every copy in the SQL strings too.
        /// </summary>
        internal const string SQL_MARCA_RESPUESTA = "(NCHAR(10) + N'<<RESPUESTA>>' + NCHAR(10))";

        /// <summary>
        /// Default constructor path: every argument null gives the plain behaviour, and the legacy
        /// verified JSON is always null here.
        /// </summary>
        public SqlServerFacturaVentaBorradorRepository(SqlConnection conexionPromocion = null,
                                                       string jsonRecuperacion = null,
                                                       DateTime? fechaRecuperacion = null,
                                                       DateTime? vencimientoRecuperacion = null)
            : this(conexionPromocion, jsonRecuperacion, fechaRecuperacion, vencimientoRecuperacion, null) { }

        /// <summary>
        /// Only stores the values; nothing is validated, so a recovery JSON without dates is
        /// allowed and only replaces the JSON on promotion.
        /// </summary>
        public SqlServerFacturaVentaBorradorRepository(SqlConnection conexionPromocion,
                                                       string jsonRecuperacion,
                                                       DateTime? fechaRecuperacion,
                                                       DateTime? vencimientoRecuperacion,
                                                       string jsonLegadoVerificado)
        {
            _conexionPromocion = conexionPromocion;
            _jsonRecuperacion = jsonRecuperacion;
            _fechaRecuperacion = fechaRecuperacion;
            _vencimientoRecuperacion = vencimientoRecuperacion;
            _jsonLegadoVerificado = jsonLegadoVerificado;
        }

        /// <summary>
        /// Returns a fresh repository sharing the same external connection; the legacy verified
        /// JSON is not carried over (the four-argument constructor sets it to null), and because
        /// fecha is not nullable the promotion will always overwrite Fecha.
        /// </summary>
        internal SqlServerFacturaVentaBorradorRepository ParaRecuperacion(string json, DateTime fecha, DateTime? vencimiento)
        {
            return new SqlServerFacturaVentaBorradorRepository(
                _conexionPromocion, json, fecha, vencimiento);
        }

        /// <summary>
        /// Lists draft rows reserved for one real numbering: CorrelativoUnicoCarga stores the
        /// target numbering Id as text, hence idResolucion.ToString(). Only rows with a reserved
        /// number, not annulled and inserted within diasAtras days count, newest Id first, at most
        /// top rows; for diasAtras = 7 the cut is GETDATE() minus 7 days on the database clock, as
        /// is MinutosDesdeInserto.
        /// </summary>
        public List<FacturaVentaBorradorReservado> ObtenerBorradoresConNumeroReservado(
            int idResolucionBorrador,
            int idResolucion,
            int diasAtras,
            int top)
        {
            using (var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
            {
                // Reintenta ante el deadlock del motor (1205): es solo un SELECT, repetir la misma consulta es inofensivo.
                return ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.ObtenerBorradoresConNumeroReservado", () => connection.Query<FacturaVentaBorradorReservado>(@"
                SELECT TOP (@Top)
                    FV.Id,
                    FV.Numero,
                    FV.CorrelativoUnicoCarga,
                    FV.NumeroReservado,
                    FV.IdCliente,
                    FV.JsonSoenac,
                    FV.uuid AS Uuid,
                    FV.FechaInserto,
                    DATEDIFF(MINUTE, FV.FechaInserto, GETDATE()) AS MinutosDesdeInserto
                FROM FacturasVenta FV
                WHERE FV.IdResolucion = @IdResolucionBorrador
                  AND FV.CorrelativoUnicoCarga = @CorrelativoUnicoCarga
                  AND FV.NumeroReservado IS NOT NULL
                  AND FV.Anulado = 0
                  AND FV.FechaInserto >= DATEADD(DAY, -@DiasAtras, GETDATE())
                ORDER BY FV.Id DESC",
                new
                {
                    Top = top,
                    IdResolucionBorrador = idResolucionBorrador,
                    CorrelativoUnicoCarga = idResolucion.ToString(),
                    DiasAtras = diasAtras
                }).ToList());
            }
        }

        public bool ExisteOtraFilaConUuid(string uuid, int idFacturaExcluir)
        {
            using (var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
            {
                var cantidad = ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.ExisteOtraFilaConUuid", () =>
                    connection.QueryFirstOrDefault<int>(@"
                SELECT COUNT(1)
                FROM FacturasVenta
                WHERE uuid = @Uuid
                  AND Id <> @IdFacturaExcluir",
                new { Uuid = uuid, IdFacturaExcluir = idFacturaExcluir }));

                return cantidad > 0;
            }
        }

        /// <summary>
        /// Compares Numero as the full stored string, so the caller must pass it with the prefix
        /// already applied; only the given numbering is searched.
        /// </summary>
        public bool ExisteOtraFilaConNumero(int idResolucion, string numero, int idFacturaExcluir)
        {
            using (var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
            {
                var cantidad = ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.ExisteOtraFilaConNumero", () =>
                    connection.QueryFirstOrDefault<int>(@"
                SELECT COUNT(1)
                FROM FacturasVenta
                WHERE IdResolucion = @IdResolucion
                  AND Numero = @Numero
                  AND Id <> @IdFacturaExcluir",
                new { IdResolucion = idResolucion, Numero = numero, IdFacturaExcluir = idFacturaExcluir }));

                return cantidad > 0;
            }
        }

        /// <summary>
        /// Returns null both when the row does not exist and when its IdResolucion is NULL; callers
        /// cannot tell the two apart.
        /// </summary>
        public int? ObtenerIdResolucionActual(int idFactura)
        {
            using (var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
            {
                return ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.ObtenerIdResolucionActual", () => connection.QueryFirstOrDefault<int?>(@"
                SELECT IdResolucion
                FROM FacturasVenta
                WHERE Id = @Id", new { Id = idFactura }));
            }
        }

        /// <summary>
        /// When several other rows share the uuid, the lowest Id is returned so repeated calls give
        /// the same answer; null when there is none.
        /// </summary>
        public int? ObtenerIdOtraFilaConUuid(string uuid, int idFacturaExcluir)
        {
            using (var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
            {
                return ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.ObtenerIdOtraFilaConUuid", () => connection.QueryFirstOrDefault<int?>(@"
                SELECT TOP 1 Id
                FROM FacturasVenta
                WHERE uuid = @Uuid
                  AND Id <> @IdFacturaExcluir
                ORDER BY Id",
                new { Uuid = uuid, IdFacturaExcluir = idFacturaExcluir }));
            }
        }

        /// <summary>
        /// Optimistic write of the JSON for a row already moved out of the draft numbering and
        /// still PENDIENTE: it changes nothing unless the stored JSON still equals jsonLeido, the
        /// row is not annulled and carries no recovery mark. Returns 0 or 1; 0 means another writer
        /// changed the row or it no longer qualifies, and a null jsonLeido never matches.
        /// </summary>
        public int ActualizarJsonEnviado(int idFactura, string jsonSoenac, DateTime fecha, int? idUsuarioModifico,
            int idResolucionBorrador, string jsonLeido)
        {
            using (var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
            {
                return ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.ActualizarJsonEnviado", () =>
                    connection.ExecuteScalar<int>(@"
                SET NOCOUNT ON;

                UPDATE FacturasVenta
                SET JsonSoenac = @JsonSoenac,
                    Fecha = @Fecha,
                    FechaModifico = GETDATE(),
                    IdUsuarioModifico = @IdUsuarioModifico
                WHERE Id = @Id
                  AND status_code = 'PENDIENTE'
                  AND Anulado = 0
                  AND IdResolucion <> @IdResolucionBorrador
                  AND JsonSoenac = @JsonLeido
                  AND CHARINDEX('""bradavel_recuperacion"":1',ISNULL(RespuestaSoenac,''))=0
                  AND CHARINDEX('RECUPERACION_MISMO_NUMERO',ISNULL(RespuestaSoenac,''))=0;

                SELECT @@ROWCOUNT;",
                    new
                    {
                        Id = idFactura,
                        JsonSoenac = jsonSoenac,
                        Fecha = fecha,
                        IdUsuarioModifico = idUsuarioModifico,
                        IdResolucionBorrador = idResolucionBorrador,
                        JsonLeido = jsonLeido
                    }));
            }
        }

        /// <summary>
        /// Undo of ActualizarJsonEnviado: puts back the previous JSON and date only while the row
        /// still holds the JSON written by this send, so a newer send is never overwritten. Unlike
        /// the forward update it does not require Anulado = 0, so an annulled pending row is still
        /// restored.
        /// </summary>
        public int RestaurarJsonDePendiente(int idFactura, string jsonAnterior, DateTime fechaAnterior,
            string jsonDeEsteEnvio, int? idUsuarioModifico, int idResolucionBorrador)
        {
            using (var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
            {
                return ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.RestaurarJsonDePendiente", () =>
                    connection.ExecuteScalar<int>(@"
                SET NOCOUNT ON;

                UPDATE FacturasVenta
                SET JsonSoenac = @JsonAnterior,
                    Fecha = @FechaAnterior,
                    FechaModifico = GETDATE(),
                    IdUsuarioModifico = @IdUsuarioModifico
                WHERE Id = @Id
                  AND status_code = 'PENDIENTE'
                  AND IdResolucion <> @IdResolucionBorrador
                  AND JsonSoenac = @JsonDeEsteEnvio
                  AND CHARINDEX('""bradavel_recuperacion"":1',ISNULL(RespuestaSoenac,''))=0
                  AND CHARINDEX('RECUPERACION_MISMO_NUMERO',ISNULL(RespuestaSoenac,''))=0;

                SELECT @@ROWCOUNT;",
                    new
                    {
                        Id = idFactura,
                        JsonAnterior = jsonAnterior,
                        FechaAnterior = fechaAnterior,
                        JsonDeEsteEnvio = jsonDeEsteEnvio,
                        IdUsuarioModifico = idUsuarioModifico,
                        IdResolucionBorrador = idResolucionBorrador
                    }));
            }
        }

        /// <summary>
        /// Builds a one-row summary or null when the Id is missing. Cliente uses the trimmed
        /// RazonSocial and, when that is empty or blank ('  ' becomes '' and NULLIF turns it into
        /// NULL), falls back to names plus surnames. Items counts detail lines and Unidades sums
        /// their quantities (0 without lines); FechaCaja is the earliest matching date from table
        /// CI only while the row's numbering is active, otherwise NULL.
        /// </summary>
        public ResumenFacturaVenta ObtenerResumenFactura(int idFactura)
        {
            using (var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
            {
                return ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.ObtenerResumenFactura", () => connection.QueryFirstOrDefault<ResumenFacturaVenta>(@"
                SELECT
                    FV.Numero,
                    FV.Fecha,
                    ISNULL(NULLIF(LTRIM(RTRIM(C.RazonSocial)), ''), LTRIM(RTRIM(ISNULL(C.Nombres, '') + ' ' + ISNULL(C.Apellidos, '')))) AS Cliente,
                    FV.IdFormaPago,
                    LTRIM(RTRIM(ISNULL(E.Nombres, '') + ' ' + ISNULL(E.ApellidoPrimero, '') + ' ' + ISNULL(E.ApellidoSegundo, ''))) AS HechoPor,
                    (SELECT COUNT(1) FROM FacturasVentaDetalle D WHERE D.IdFacturaVenta = FV.Id) AS Items,
                    (SELECT ISNULL(SUM(D.Cantidad), 0) FROM FacturasVentaDetalle D WHERE D.IdFacturaVenta = FV.Id) AS Unidades,
                    ISNULL(FV.TotalNeto, 0) AS TotalNeto,
                    ISNULL(FV.TotalAPagar, 0) AS TotalAPagar,
                    CASE WHEN EXISTS (SELECT 1 FROM ResolucionesFacturaVenta R WHERE R.Id = FV.IdResolucion AND R.Activo = 1)
                         THEN (SELECT MIN(CI.Fecha) FROM CI
                               WHERE CI.IdFactura = FV.Id AND CI.InicialFactura = 1 AND CI.Anulado = 0
                                 AND EXISTS (SELECT 1 FROM Usuarios U
                                             WHERE U.Id = CI.IdUsuarioInserto AND U.Activo = 1 AND U.Id <> @IdSuperAdministrador))
                    END AS FechaCaja
                FROM FacturasVenta FV
                LEFT JOIN Clientes C ON C.Id = FV.IdCliente
                LEFT JOIN Empleados E ON E.Id = FV.IdEmpleadoElaboro
                WHERE FV.Id = @Id",
                new { Id = idFactura, IdSuperAdministrador = Convert.ToInt32(Enumeradores.Usuarios.SUPERADMINISTRADOR) }));
            }
        }

        // VARCHAR(1) ANSI: Dapper parametriza los strings como nvarchar, lo que impedia usar el indice sobre
        // EstadoNumeroReservado (convert implicito). DbString.IsAnsi=true produce varchar.
        private static DbString Char1(string valor)
        {
            // Used for every one-letter state parameter that is compared with or written to
            // EstadoNumeroReservado.
            return new DbString { Value = valor, IsAnsi = true, IsFixedLength = true, Length = 1 };
        }

        private static string Columna(string alias)
        {
            // Alias "B" gives "B.RespuestaSoenac"; null or empty gives the bare column for
            // single-table UPDATEs.
            return (string.IsNullOrEmpty(alias) ? "" : alias + ".") + "RespuestaSoenac";
        }

        // Parte vieja del campo: el diagnostico hasta el marcador '<<RESPUESTA>>', o el campo entero si no lo hay.
        internal static string SqlDiagnosticoViejo(string alias)
        {
            string col = Columna(alias);
            // For "X: a | Y: b" + marker + "{...}" the marker is found at position p and LEFT(col,
            // p - 1) returns "X: a | Y: b"; with no marker the whole field is kept, and a NULL
            // field becomes ''.
            return "CASE WHEN CHARINDEX((NCHAR(10) + N'<<RESPUESTA>>' + NCHAR(10)), ISNULL(" + col + ", '')) > 0 THEN LEFT(" + col + ", CHARINDEX((NCHAR(10) + N'<<RESPUESTA>>' + NCHAR(10)), " + col + ") - 1) ELSE ISNULL(" + col + ", '') END";
        }

        // Cola del campo: "<<RESPUESTA>>" + cuerpo de la respuesta, tal cual esta guardada. Se concatena despues del
        // truncado del diagnostico, asi una cola larga nunca roba caracteres al diagnostico. Sin cola: string vacio.
        internal static string SqlCola(string alias)
        {
            string col = Columna(alias);
            // Takes everything from the marker to the end, marker included; 2147483647 is the
            // largest INT and serves as an unbounded SUBSTRING length, so the tail is copied
            // unchanged however long it is.
            return "CASE WHEN CHARINDEX((NCHAR(10) + N'<<RESPUESTA>>' + NCHAR(10)), ISNULL(" + col + ", '')) > 0 THEN SUBSTRING(" + col + ", CHARINDEX((NCHAR(10) + N'<<RESPUESTA>>' + NCHAR(10)), " + col + "), 2147483647) ELSE '' END";
        }

        // Diagnostico nuevo antepuesto a lo que ya hubiera (hasta 300 caracteres), conservando la cola.
        internal static string SqlDiagnosticoAntepuesto(string expresionNueva, string alias)
        {
            // Yields LEFT(new + ' | ' + old, 300) + tail: with a 40-character new entry and 280
            // characters of old diagnostic, the last 20 old characters are dropped. The newest
            // entry always comes first, which the readers relying on the text before the first ' |
            // ' depend on.
            return "LEFT(" + expresionNueva + " + ' | ' + " + SqlDiagnosticoViejo(alias) + ", 300) + " + SqlCola(alias);
        }

        // Solo el diagnostico, sin la cola: va en el SELECT y nada mas.
        internal static string SqlSoloDiagnostico(string alias)
        {
            string col = Columna(alias);
            // With the marker present it returns the text before it, otherwise the first 300
            // characters; a NULL field stays NULL because the outer LEFT is not wrapped in ISNULL.
            return "LEFT(" + col + ", CASE WHEN CHARINDEX((NCHAR(10) + N'<<RESPUESTA>>' + NCHAR(10)), ISNULL(" + col + ", '')) > 0 THEN CHARINDEX((NCHAR(10) + N'<<RESPUESTA>>' + NCHAR(10)), " + col + ") - 1 ELSE 300 END)";
        }

        /// <summary>
        /// Reads the full reservation state of one row, or null when the Id does not exist. The two
        /// SELECTs are the same text and map onto ReservaFacturaVenta by column name, so they must
        /// be changed together; SegundosDesdeModifico is NULL when FechaModifico is NULL.
        /// </summary>
        public ReservaFacturaVenta ObtenerEstadoReserva(int idFactura)
        {
            using (var connection = PrioridadInterbloqueo.Nueva(_conexionPromocion?.ConnectionString ?? AppConfig.GetConnectionString()))
            {
                if (_conexionPromocion != null)
                {
                    // On the external connection the query runs once with no deadlock retry; any
                    // exception goes straight to the caller.
                    return _conexionPromocion.QueryFirstOrDefault<ReservaFacturaVenta>(@"
                SELECT
                    FV.Id,
                    FV.IdResolucion,
                    FV.Numero,
                    FV.CorrelativoUnicoCarga,
                    FV.NumeroReservado,
                    FV.EstadoNumeroReservado,
                    FV.IdFacturaVentaOrigen,
                    FV.Anulado,
                    FV.status_code AS StatusCode,
                    FV.IdCliente,
                    FV.uuid AS Uuid,
                    FV.JsonSoenac,
                    FV.RespuestaSoenac,
                    FV.FechaInserto,
                    FV.FechaModifico,
                    DATEDIFF(MINUTE, FV.FechaInserto, GETDATE()) AS MinutosDesdeInserto,
                    DATEDIFF(SECOND, FV.FechaModifico, GETDATE()) AS SegundosDesdeModifico
                FROM FacturasVenta FV
                WHERE FV.Id = @Id", new { Id = idFactura }, commandTimeout: TIMEOUT_COMANDO_SEGUNDOS);
                }
                return ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.ObtenerEstadoReserva", () => connection.QueryFirstOrDefault<ReservaFacturaVenta>(@"
                SELECT
                    FV.Id,
                    FV.IdResolucion,
                    FV.Numero,
                    FV.CorrelativoUnicoCarga,
                    FV.NumeroReservado,
                    FV.EstadoNumeroReservado,
                    FV.IdFacturaVentaOrigen,
                    FV.Anulado,
                    FV.status_code AS StatusCode,
                    FV.IdCliente,
                    FV.uuid AS Uuid,
                    FV.JsonSoenac,
                    FV.RespuestaSoenac,
                    FV.FechaInserto,
                    FV.FechaModifico,
                    DATEDIFF(MINUTE, FV.FechaInserto, GETDATE()) AS MinutosDesdeInserto,
                    DATEDIFF(SECOND, FV.FechaModifico, GETDATE()) AS SegundosDesdeModifico
                FROM FacturasVenta FV
                WHERE FV.Id = @Id", new { Id = idFactura }, commandTimeout: TIMEOUT_COMANDO_SEGUNDOS));
            }
        }

        /// <summary>
        /// Writes D, X or A only where the row still has a reserved number and, if numeroEsperado
        /// is given, that exact number. 'A' needs nothing more, in any numbering and any state; D
        /// and X also need the row to remain in the draft numbering, not in A or F (NULL counts as
        /// R) and without recovery marks. Returns the affected count, 0 or 1.
        /// </summary>
        public int MarcarEstadoReserva(int idFactura, string estado, string diagnostico, int idResolucionBorrador,
                                       // respuesta cruda que se guarda tal cual tras el diagnostico. null = la cola
                                       // anterior se conserva; '' = se borra.
                                       string respuestaCruda = null,
                                       // Si NumeroReservado ya no es el esperado no se escribe nada (devuelve 0).
                                       // NULL = sin guarda.
                                       int? numeroEsperado = null)
        {
            // Este metodo solo escribe D, X o A: los demas estados tienen metodos atomicos propios.
            if (estado != "D" && estado != "X" && estado != "A")
                throw new ArgumentException("MarcarEstadoReserva solo escribe D, X o A; los demás estados tienen su propio método atómico.", nameof(estado));
            // The tail follows respuestaCruda: null keeps the old tail, '' removes it, other text
            // replaces it behind a new marker. The CAST to NVARCHAR(MAX) makes the whole
            // concatenation a max type, so a long raw response is not cut at the 4000-character
            // limit of non-max nvarchar.
            string sql = @"
                SET NOCOUNT ON;

                UPDATE FacturasVenta
                SET EstadoNumeroReservado = @Estado,
                    RespuestaSoenac = LEFT(ISNULL(@Diagnostico, '') + ' | ' + " + SqlDiagnosticoViejo(null) + @", 300)
                        + CASE WHEN @RespuestaCruda IS NULL THEN " + SqlCola(null) + @"
                               WHEN @RespuestaCruda = '' THEN ''
                               ELSE CAST((NCHAR(10) + N'<<RESPUESTA>>' + NCHAR(10)) AS NVARCHAR(MAX)) + @RespuestaCruda END,
                    FechaModifico = GETDATE()
                WHERE Id = @Id
                  AND NumeroReservado IS NOT NULL
                  AND (@NumeroEsperado IS NULL OR NumeroReservado = @NumeroEsperado)
                  AND (@Estado = 'A' OR (IdResolucion = @IdResolucionBorrador AND ISNULL(EstadoNumeroReservado, 'R') NOT IN ('A', 'F')
                    AND CHARINDEX('""bradavel_recuperacion"":1', ISNULL(RespuestaSoenac,'')) = 0 AND CHARINDEX('RECUPERACION_MISMO_NUMERO', ISNULL(RespuestaSoenac,'')) = 0));

                SELECT @@ROWCOUNT;";
            using (var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
            {
                // A null diagnostic becomes '', so the new entry is just ' | ' in front of the old
                // diagnostic; for an empty old diagnostic the field starts with ' | '.
                return ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.MarcarEstadoReserva", () =>
                    connection.ExecuteScalar<int>(sql,
                        new
                        {
                            Id = idFactura,
                            Estado = Char1(estado),
                            Diagnostico = diagnostico ?? "",
                            IdResolucionBorrador = idResolucionBorrador,
                            RespuestaCruda = respuestaCruda,
                            NumeroEsperado = numeroEsperado
                        },
                        commandTimeout: TIMEOUT_COMANDO_SEGUNDOS));
            }
        }

        /// <summary>
        /// Writes only the response field: state, JSON and FechaModifico stay untouched, unlike
        /// MarcarEstadoReserva. The tail follows the same null / '' / text rule, and 0 is returned
        /// when the row is no longer PENDIENTE outside the draft numbering or carries a recovery
        /// mark.
        /// </summary>
        public int GuardarDiagnosticoDePendiente(int idFactura, string diagnostico, string respuestaCruda, int idResolucionBorrador)
        {
            // Mismos candados que ActualizarJsonEnviado/RestaurarJsonDePendiente: solo toca filas que SIGUEN
            // siendo PENDIENTE y de otra resolucion que la del borrador.
            string sql = @"
                SET NOCOUNT ON;

                UPDATE FacturasVenta
                SET RespuestaSoenac = LEFT(ISNULL(@Diagnostico, '') + ' | ' + " + SqlDiagnosticoViejo(null) + @", 300)
                        + CASE WHEN @RespuestaCruda IS NULL THEN " + SqlCola(null) + @"
                               WHEN @RespuestaCruda = '' THEN ''
                               ELSE CAST((NCHAR(10) + N'<<RESPUESTA>>' + NCHAR(10)) AS NVARCHAR(MAX)) + @RespuestaCruda END
                WHERE Id = @Id
                  AND status_code = 'PENDIENTE'
                  AND IdResolucion <> @IdResolucionBorrador
                  AND CHARINDEX('""bradavel_recuperacion"":1',ISNULL(RespuestaSoenac,''))=0
                  AND CHARINDEX('RECUPERACION_MISMO_NUMERO',ISNULL(RespuestaSoenac,''))=0;

                SELECT @@ROWCOUNT;";
            using (var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
            {
                return ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.GuardarDiagnosticoDePendiente", () =>
                    connection.ExecuteScalar<int>(sql,
                        new { Id = idFactura, Diagnostico = diagnostico ?? "", RespuestaCruda = respuestaCruda, IdResolucionBorrador = idResolucionBorrador },
                        commandTimeout: TIMEOUT_COMANDO_SEGUNDOS));
            }
        }

        /// <summary>
        /// The UPDLOCK on the numbering row makes this batch wait for any other batch holding that
        /// row and keeps a second closing run out until COMMIT; a missing numbering returns 0. A
        /// draft row qualifies with a reserved number, state R, D or X, and an accepted row (status
        /// '00', outside the draft numbering, in a type 4 or 7 numbering or one with no row) whose
        /// Numero is prefix + number: prefix 'FE' and reserved 125 look for 'FE125'. Returns rows
        /// closed.
        /// </summary>
        public int CerrarBorradoresConNumeroFacturado(int idResolucionBorrador, int idResolucion)
        {
            // Cierra con 'F' los borradores cuyo numero reservado ya esta aceptado en la numeracion electronica. El
            // diagnostico distingue si la fila aceptada es la misma venta (mismo cliente y total) o una distinta.
            string sql = @"
                SET NOCOUNT ON; SET XACT_ABORT ON;
                BEGIN TRAN;

                DECLARE @Bloqueo INT, @Filas INT;

                SELECT @Bloqueo = Id
                FROM ResolucionesFacturaVenta WITH (UPDLOCK, ROWLOCK)
                WHERE Id = @IdResolucion;

                IF @@ROWCOUNT = 0 BEGIN ROLLBACK; SELECT 0; RETURN; END

                UPDATE B
                SET EstadoNumeroReservado = 'F',
                    RespuestaSoenac = " + SqlDiagnosticoAntepuesto(
                    "'F: numero ya facturado por Id ' + CONVERT(VARCHAR(10), F.Id)" +
                        " + CASE WHEN F.IdCliente = B.IdCliente AND F.TotalNeto = B.TotalNeto THEN ' (misma venta)'" +
                        "      ELSE ' (venta distinta: cliente ' + CONVERT(VARCHAR(10), F.IdCliente) + ' / ' + CONVERT(VARCHAR(10), B.IdCliente)" +
                        "           + ', total ' + CONVERT(VARCHAR(20), F.TotalNeto) + ' / ' + CONVERT(VARCHAR(20), B.TotalNeto) + ')' END", "B") + @",
                    FechaModifico = GETDATE()
                FROM FacturasVenta B
                INNER JOIN ResolucionesFacturaVenta R ON CONVERT(NVARCHAR(50), R.Id) = B.CorrelativoUnicoCarga
                -- Si hay mas de una fila aceptada con ese Numero (duplicados historicos) se elige UNA de forma estable:
                -- primero la que es la misma venta, despues la de menor Id
                INNER JOIN FacturasVenta F ON F.Id = (
                    SELECT TOP (1) F2.Id
                    FROM FacturasVenta F2
                    WHERE F2.Numero = ISNULL(R.Prefijo, '') + CONVERT(NVARCHAR(20), B.NumeroReservado)
                      AND F2.IdResolucion <> @IdResolucionBorrador
                      AND F2.status_code = '00'
                      AND NOT EXISTS (SELECT 1 FROM ResolucionesFacturaVenta RX WHERE RX.Id = F2.IdResolucion AND RX.Tipo NOT IN (4, 7))
                    ORDER BY CASE WHEN F2.IdCliente = B.IdCliente AND F2.TotalNeto = B.TotalNeto THEN 0 ELSE 1 END, F2.Id)
                WHERE B.IdResolucion = @IdResolucionBorrador
                  AND B.Anulado = 0
                  AND B.NumeroReservado IS NOT NULL
                  AND CHARINDEX('""bradavel_recuperacion"":1', ISNULL(B.RespuestaSoenac,'')) = 0 AND CHARINDEX('RECUPERACION_MISMO_NUMERO', ISNULL(B.RespuestaSoenac,'')) = 0
                  AND ISNULL(B.EstadoNumeroReservado, 'R') IN ('R', 'D', 'X')
                  AND R.Id = @IdResolucion;

                SET @Filas = @@ROWCOUNT;   -- antes del COMMIT: COMMIT reinicia @@ROWCOUNT a 0
                COMMIT;
                SELECT @Filas;";
            using (var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
            {
                // XACT_ABORT ON inside the batch makes any runtime error roll back the whole
                // transaction, so a failure never leaves the numbering lock held with half the
                // rows closed.
                return ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.CerrarBorradoresConNumeroFacturado", () =>
                    connection.ExecuteScalar<int>(sql, new { IdResolucionBorrador = idResolucionBorrador, IdResolucion = idResolucion }, commandTimeout: TIMEOUT_COMANDO_SEGUNDOS));
            }
        }

        /// <summary>
        /// Single-row variant for a legacy draft with no reserved number, no state and no
        /// status_code, whose JSON starts with '{"number":N,'. CHARINDEX = 1 requires the text at
        /// the very start, and the trailing comma keeps N = 12 from matching a JSON that starts
        /// with 123.
        /// </summary>
        public bool CerrarBorradorJsonConNumeroFacturado(int idResolucionBorrador, int idResolucion, int idBorrador, int numero)
        {
            // Cierre con 'F' de un borrador sin numero reservado cuyo JSON lleva un numero que ya esta facturado en la
            // numeracion electronica.
            string sql = @"
                SET NOCOUNT ON; SET XACT_ABORT ON;
                BEGIN TRAN;

                DECLARE @Bloqueo INT, @Filas INT;

                SELECT @Bloqueo = Id
                FROM ResolucionesFacturaVenta WITH (UPDLOCK, ROWLOCK)
                WHERE Id = @IdResolucion;

                IF @@ROWCOUNT = 0 BEGIN ROLLBACK; SELECT 0; RETURN; END

                UPDATE B
                SET EstadoNumeroReservado = 'F',
                    RespuestaSoenac = " + SqlDiagnosticoAntepuesto(
                    "'F: numero ' + CONVERT(VARCHAR(10), @Numero) + ' ya facturado por Id ' + CONVERT(VARCHAR(10), F.Id)" +
                        " + CASE WHEN F.IdCliente = B.IdCliente AND F.TotalNeto = B.TotalNeto THEN ' (misma venta)'" +
                        "      ELSE ' (venta distinta: cliente ' + CONVERT(VARCHAR(10), F.IdCliente) + ' / ' + CONVERT(VARCHAR(10), B.IdCliente)" +
                        "           + ', total ' + CONVERT(VARCHAR(20), F.TotalNeto) + ' / ' + CONVERT(VARCHAR(20), B.TotalNeto) + ')' END", "B") + @",
                    FechaModifico = GETDATE()
                FROM FacturasVenta B
                INNER JOIN ResolucionesFacturaVenta R ON CONVERT(NVARCHAR(50), R.Id) = B.CorrelativoUnicoCarga
                -- Si hay mas de una fila aceptada con ese Numero se elige UNA de forma estable: primero la misma venta, despues la de menor Id
                INNER JOIN FacturasVenta F ON F.Id = (
                    SELECT TOP (1) F2.Id
                    FROM FacturasVenta F2
                    WHERE F2.Numero = ISNULL(R.Prefijo, '') + CONVERT(NVARCHAR(20), @Numero)
                      AND F2.IdResolucion <> @IdResolucionBorrador
                      AND F2.status_code = '00'
                      AND NOT EXISTS (SELECT 1 FROM ResolucionesFacturaVenta RX WHERE RX.Id = F2.IdResolucion AND RX.Tipo NOT IN (4, 7))
                    ORDER BY CASE WHEN F2.IdCliente = B.IdCliente AND F2.TotalNeto = B.TotalNeto THEN 0 ELSE 1 END, F2.Id)
                WHERE B.Id = @IdBorrador
                  AND B.IdResolucion = @IdResolucionBorrador
                  AND B.Anulado = 0
                  AND B.NumeroReservado IS NULL
                  AND B.EstadoNumeroReservado IS NULL
                  AND B.status_code IS NULL
                  AND CHARINDEX('{""number"":' + CONVERT(NVARCHAR(20), @Numero) + ',', B.JsonSoenac) = 1
                  AND R.Id = @IdResolucion;

                SET @Filas = @@ROWCOUNT;
                COMMIT;
                SELECT @Filas;";
            using (var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
            {
                int filas = ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.CerrarBorradorJsonConNumeroFacturado", () =>
                    connection.ExecuteScalar<int>(sql, new { IdResolucionBorrador = idResolucionBorrador, IdResolucion = idResolucion, IdBorrador = idBorrador, Numero = numero }, commandTimeout: TIMEOUT_COMANDO_SEGUNDOS));
                // True when the one draft row was closed; false when it no longer qualifies, no
                // accepted row exists or the numbering is missing.
                return filas > 0;
            }
        }

        public bool MarcarBorradorLiberadoComoOcupado(int idResolucionBorrador, int idBorrador, int idResolucion, int numero, string detalle)
        {
            // After the numbering lock, the free-number row is read with UPDLOCK, HOLDLOCK:
            // HOLDLOCK keeps the key range locked even when no row exists, so another batch cannot
            // insert that number until COMMIT. A draft row in L or P whose JSON starts with the
            // number moves to 'O'; when that does not hit exactly one row the batch commits
            // nothing and returns 0. The free row then moves to 'O' only from L, C or V; a 'U' row
            // stays as it is.
            string sql = @"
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
                SET EstadoNumeroReservado = 'O',
                    RespuestaSoenac = " + SqlDiagnosticoAntepuesto(
                    "'O: ' + ISNULL(@Detalle, '')", null) + @",
                    FechaModifico = GETDATE()
                WHERE Id = @IdBorrador
                  AND CHARINDEX('""bradavel_recuperacion"":1',ISNULL(RespuestaSoenac,''))=0
                  AND CHARINDEX('RECUPERACION_MISMO_NUMERO',ISNULL(RespuestaSoenac,''))=0
                  AND IdResolucion = @IdResolucionBorrador
                  AND NumeroReservado IS NULL
                  AND EstadoNumeroReservado IN ('L', 'P')
                  AND CHARINDEX('{""number"":' + CONVERT(NVARCHAR(20), @Numero) + ',', JsonSoenac) = 1;

                IF @@ROWCOUNT <> 1 BEGIN COMMIT; SELECT 0; RETURN; END

                IF @Libre IS NOT NULL
                    UPDATE __BradavelNumerosLibres
                    SET Estado = 'O', Detalle = LEFT(ISNULL(Detalle, '') + ' | O: ' + ISNULL(@Detalle, ''), 400)
                    WHERE Id = @Libre AND Estado IN ('L', 'C', 'V');

                COMMIT;
                SELECT 1;";
            using (var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
            {
                int filas = ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.MarcarBorradorLiberadoComoOcupado", () =>
                    connection.ExecuteScalar<int>(sql, new { IdResolucionBorrador = idResolucionBorrador, IdBorrador = idBorrador, IdResolucion = idResolucion, Numero = numero, Detalle = detalle ?? "" }, commandTimeout: TIMEOUT_COMANDO_SEGUNDOS));
                // True depends only on the draft row; whether the free-number row changed is not
                // reported.
                return filas == 1;
            }
        }

        /// <summary>
        /// Works on one real numbering under its row lock. Free numbers that already have an
        /// accepted row move to 'O' when in L, C or V, or in U used by another row (a NULL user
        /// counts as 0 and therefore always differs); then every row of that numbering still in L,
        /// O, P, R, D or X is closed in 'A', skipping recovery marks. Returns the sum of both
        /// counts.
        /// </summary>
        public int NormalizarEstadosDeLaNumeracion(int idResolucionBorrador, int idResolucion)
        {
            // Equal Ids would make the second UPDATE target the draft numbering itself, which its
            // IdResolucion <> guard would then filter out entirely; the check rejects that call up
            // front.
            if (idResolucion == idResolucionBorrador)
                throw new ArgumentException("La normalización es por numeración electrónica real, nunca sobre la numeración Borrador.", nameof(idResolucion));
            // Bajo el candado de la numeracion: los libres cuyo numero ya tiene fila aceptada pasan a 'O' y los estados
            // de reserva de las filas de la numeracion electronica se cierran en 'A'.
            const string sql = @"
                SET NOCOUNT ON; SET XACT_ABORT ON;
                BEGIN TRAN;

                DECLARE @Bloqueo INT, @Filas INT = 0;

                SELECT @Bloqueo = Id
                FROM ResolucionesFacturaVenta WITH (UPDLOCK, ROWLOCK)
                WHERE Id = @IdResolucion;

                IF @@ROWCOUNT = 0 BEGIN ROLLBACK; SELECT 0; RETURN; END

                UPDATE NL
                SET Estado = 'O',
                    Detalle = LEFT(ISNULL(NL.Detalle, '') + ' | O: fila aceptada Id ' + CONVERT(VARCHAR(10), F.Id), 400)
                FROM __BradavelNumerosLibres NL
                INNER JOIN ResolucionesFacturaVenta R ON R.Id = NL.IdResolucion
                INNER JOIN FacturasVenta F ON F.Numero = ISNULL(R.Prefijo, '') + CONVERT(NVARCHAR(20), NL.Numero)
                    AND F.IdResolucion <> @IdResolucionBorrador
                    AND F.status_code = '00'
                    AND NOT EXISTS (SELECT 1 FROM ResolucionesFacturaVenta RX WHERE RX.Id = F.IdResolucion AND RX.Tipo NOT IN (4, 7))
                WHERE NL.IdResolucion = @IdResolucion
                  AND (NL.Estado IN ('L', 'C', 'V') OR (NL.Estado = 'U' AND ISNULL(NL.IdFacturaVentaUso, 0) <> F.Id));

                SET @Filas = @Filas + @@ROWCOUNT;

                -- R, D y X tambien: un exe 3.58.50-53 puede facturar por FEOK una fila que el exe nuevo dejo en vuelo, en duda o rechazada
                UPDATE FacturasVenta
                SET EstadoNumeroReservado = 'A'
                WHERE EstadoNumeroReservado IN ('L', 'O', 'P', 'R', 'D', 'X')
                  AND IdResolucion = @IdResolucion
                  AND IdResolucion <> @IdResolucionBorrador
                  AND CHARINDEX('""bradavel_recuperacion"":1',ISNULL(RespuestaSoenac,''))=0
                  AND CHARINDEX('RECUPERACION_MISMO_NUMERO',ISNULL(RespuestaSoenac,''))=0;

                SET @Filas = @Filas + @@ROWCOUNT;

                COMMIT;
                SELECT @Filas;";
            using (var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
            {
                // A missing numbering row returns 0 without touching anything, the same result as
                // a numbering with nothing to normalise.
                return ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.NormalizarEstadosDeLaNumeracion", () =>
                    connection.ExecuteScalar<int>(sql, new { IdResolucionBorrador = idResolucionBorrador, IdResolucion = idResolucion }, commandTimeout: TIMEOUT_COMANDO_SEGUNDOS));
            }
        }

        /// <summary>
        /// Moves a draft row into the real numbering in one batch, returning Filas, Motivo,
        /// IdCopiaEnVuelo and CodigoCandado (the sp_getapplock result; negative means not granted).
        /// Motives are chosen in this order: COPIA_EN_VUELO or CUFE_EN_OTRA_FILA at lock time,
        /// SIN_NUMERACION, COPIA_FACTURADA, COPIA_PENDIENTE, COPIA_EN_VUELO, NUMERO_CON_FILA,
        /// LIBRE_EN_USO; with OK the guarded UPDATE runs and 0 rows turns into YA_NO_ES_BORRADOR.
        /// Only a promoted row refreshes product balances (with recovery evidence), closes the free
        /// number and may advance the counter.
        /// </summary>
        public ResultadoPromocionFila PromoverFilaSiSigueBorrador(int idFactura, int idResolucion, string prefijo,
            int numero, bool esFallaPropia, bool incrementarNumeracion, string uuid, string statusCode,
            string numeroDian, DateTime? issueDate, int? idUsuario, int minutosEnVuelo, int idResolucionBorrador)
        {
            // El UPDATE escribe SOLO si la fila sigue siendo un borrador de esta numeracion y sigue siendo este mismo
            // envio: se cambia su numeracion y su respuesta juntas, o no se cambia nada. El motivo devuelto explica
            // por que no se promovio (copia facturada, pendiente o en vuelo, numero con fila, libre en uso...).
            var connectionString = _conexionPromocion?.ConnectionString ?? AppConfig.GetConnectionString();
            // The local connection is used only when no external one is set; the batch then goes
            // through the deadlock retry.
            using (var connection = PrioridadInterbloqueo.Nueva(connectionString))
            {
                // The anonymous parameter object is built inside the lambda, so each retry
                // re-reads the reservation state and recomputes the recovery evidence, which is
                // null unless a recovery JSON is set and the stored response has evidence. Locks:
                // the recovery-family resource with no wait (the one the annulment takes shared),
                // the family resource from @PrefijoRecursoFamilia waiting 5000 ms, then the uuid
                // hash resource with no wait. Counter advance example: NumeroActual 125 and
                // @Numero 125 give 126; NumeroActual 127 stays. The UPDATE's reserved-number path:
                // with minutosEnVuelo 10, an R row inserted 4 minutes ago is promoted only when
                // esFallaPropia is true. The batch's own BEGIN TRAN, COMMIT and ROLLBACK run on
                // whichever connection executes it.
                Func<ResultadoPromocionFila> ejecutar = () => (_conexionPromocion ?? connection).QueryFirst<ResultadoPromocionFila>(@"
                SET NOCOUNT ON; SET XACT_ABORT ON;

                DECLARE @Motivo VARCHAR(30) = 'OK', @Filas INT = 0, @Bloqueo INT, @Libre INT, @Raiz INT,
                        @RaizCandado INT, @Candado INT = NULL, @IdEnVuelo INT = NULL, @Recurso NVARCHAR(255);
                SET @Prefijo = ISNULL(@Prefijo, '');

                -- I0) La familia se lee antes de todo bloqueo para saber que candado pedir; se vuelve a leer con el candado tomado
                SELECT @RaizCandado = ISNULL(IdFacturaVentaOrigen, Id) FROM FacturasVenta WHERE Id = @Id;

                BEGIN TRAN;

                -- I0) Candado de la familia ANTES del contador (orden: familia -> contador -> libres -> FacturasVenta): la reserva de
                --     una copia toma el mismo. Si no se concede no se sigue sin el (fail-closed)
                IF @RaizCandado IS NOT NULL
                BEGIN
                    SET @Recurso = N'BradavelRecuperacionFamilia_' + CONVERT(NVARCHAR(10), @RaizCandado);
                    EXEC @Candado=sp_getapplock @Resource=@Recurso,@LockMode='Exclusive',@LockOwner='Transaction',@LockTimeout=0;
                    IF @Candado<0
                    BEGIN
                        ROLLBACK;SELECT 0 AS Filas,'COPIA_EN_VUELO' AS Motivo,CAST(NULL AS INT) AS IdCopiaEnVuelo,@Candado AS CodigoCandado;RETURN;
                    END
                    SET @Recurso = @PrefijoRecursoFamilia + CONVERT(NVARCHAR(10), @RaizCandado);
                    EXEC @Candado = sp_getapplock @Resource = @Recurso, @LockMode = 'Exclusive', @LockOwner = 'Transaction', @LockTimeout = @MilisegundosCandado;
                    IF @Candado < 0
                    BEGIN
                        IF XACT_STATE() <> 0 ROLLBACK;
                        SELECT 0 AS Filas, 'COPIA_EN_VUELO' AS Motivo, CAST(NULL AS INT) AS IdCopiaEnVuelo, @Candado AS CodigoCandado;
                        RETURN;
                    END
                END

                -- Todas las promociones cooperan por CUFE sin bloquear rangos de toda FacturasVenta.
                IF NULLIF(@Uuid,'') IS NOT NULL
                BEGIN
                    SET @Recurso=N'BradavelAceptacionUuid_'+CONVERT(varchar(64),HASHBYTES('SHA2_256',CONVERT(nvarchar(200),UPPER(@Uuid))),2);
                    EXEC @Candado=sp_getapplock @Resource=@Recurso,@LockMode='Exclusive',@LockOwner='Transaction',@LockTimeout=0;
                    IF @Candado<0 BEGIN ROLLBACK;SELECT 0 AS Filas,'COPIA_EN_VUELO' AS Motivo,CAST(NULL AS INT) AS IdCopiaEnVuelo,@Candado AS CodigoCandado;RETURN;END
                    IF EXISTS(SELECT 1 FROM FacturasVenta WHERE uuid=@Uuid AND Id<>@Id)
                    BEGIN ROLLBACK;SELECT 0 AS Filas,'CUFE_EN_OTRA_FILA' AS Motivo,CAST(NULL AS INT) AS IdCopiaEnVuelo,@Candado AS CodigoCandado;RETURN;END
                END
                -- No retener el contador durante inventario si la reserva ya fue consumida.
                IF @IncrementarNumeracion=1
                    SELECT @Bloqueo=Id FROM ResolucionesFacturaVenta WITH(UPDLOCK,ROWLOCK) WHERE Id=@IdResolucion;
                ELSE
                    SELECT @Bloqueo=Id FROM ResolucionesFacturaVenta WHERE Id=@IdResolucion;

                IF @Bloqueo IS NULL BEGIN ROLLBACK; SELECT 0 AS Filas, 'SIN_NUMERACION' AS Motivo, CAST(NULL AS INT) AS IdCopiaEnVuelo, @Candado AS CodigoCandado; RETURN; END

                SELECT @Libre = Id
                FROM __BradavelNumerosLibres WITH (UPDLOCK, HOLDLOCK)
                WHERE IdResolucion = @IdResolucion AND Numero = @Numero;

                -- La familia de la venta: la raiz y todas sus copias (una copia guarda siempre la raiz). Si la fila no existe,
                -- @Raiz queda NULL, las guardas dan falso y el UPDATE no cambia nada (YA_NO_ES_BORRADOR)
                SELECT @Raiz = ISNULL(IdFacturaVentaOrigen, Id) FROM FacturasVenta WHERE Id = @Id;

                -- Otro miembro de la familia (copia o raiz, tambien anulado) con su envio en vuelo: numero reservado en R o sin estado
                -- dentro de los minutos en vuelo. Su propia respuesta aceptada lo registraria sin pasar por estas guardas. Se lee con
                -- el candado tomado
                SELECT TOP (1) @IdEnVuelo = C.Id
                FROM FacturasVenta C
                WHERE C.IdFacturaVentaOrigen = @Raiz AND C.Id <> @Id
                  AND C.IdResolucion = @IdResolucionBorrador
                  AND C.NumeroReservado IS NOT NULL
                  AND ISNULL(C.EstadoNumeroReservado, 'R') = 'R'
                  AND DATEDIFF(MINUTE, C.FechaInserto, GETDATE()) <= @MinutosEnVuelo
                ORDER BY C.Id DESC;

                IF @IdEnVuelo IS NULL
                    SELECT @IdEnVuelo = C.Id
                    FROM FacturasVenta C
                    WHERE C.Id = @Raiz AND C.Id <> @Id
                      AND C.IdResolucion = @IdResolucionBorrador
                      AND C.NumeroReservado IS NOT NULL
                      AND ISNULL(C.EstadoNumeroReservado, 'R') = 'R'
                      AND DATEDIFF(MINUTE, C.FechaInserto, GETDATE()) <= @MinutosEnVuelo;

                IF EXISTS (SELECT 1 FROM FacturasVenta C
                           WHERE C.IdFacturaVentaOrigen = @Raiz AND C.Id <> @Id
                             AND C.IdResolucion <> @IdResolucionBorrador AND C.Anulado = 0 AND C.status_code = '00')
                   OR EXISTS (SELECT 1 FROM FacturasVenta C
                              WHERE C.Id = @Raiz AND C.Id <> @Id
                                AND C.IdResolucion <> @IdResolucionBorrador AND C.Anulado = 0 AND C.status_code = '00')
                    SET @Motivo = 'COPIA_FACTURADA';
                ELSE IF EXISTS (SELECT 1 FROM FacturasVenta C
                                WHERE C.IdFacturaVentaOrigen = @Raiz AND C.Id <> @Id
                                  AND C.IdResolucion <> @IdResolucionBorrador AND C.Anulado = 0 AND C.status_code = 'PENDIENTE')
                     OR EXISTS (SELECT 1 FROM FacturasVenta C
                                WHERE C.Id = @Raiz AND C.Id <> @Id
                                  AND C.IdResolucion <> @IdResolucionBorrador AND C.Anulado = 0 AND C.status_code = 'PENDIENTE')
                    SET @Motivo = 'COPIA_PENDIENTE';
                ELSE IF @IdEnVuelo IS NOT NULL OR ISNULL(@Raiz, -1) <> ISNULL(@RaizCandado, -1)
                    SET @Motivo = 'COPIA_EN_VUELO';   -- con la raiz cambiada al tomar el candado, el candado tomado no es el de su familia
                ELSE IF EXISTS (SELECT 1 FROM FacturasVenta F
                                WHERE F.Numero = @Prefijo + CONVERT(NVARCHAR(20), @Numero)
                                  AND F.IdResolucion <> @IdResolucionBorrador
                                  AND F.Id <> @Id
                                  AND NOT EXISTS (SELECT 1 FROM ResolucionesFacturaVenta RX WHERE RX.Id = F.IdResolucion AND RX.Tipo NOT IN (4, 7)))
                    SET @Motivo = 'NUMERO_CON_FILA';
                ELSE IF EXISTS (SELECT 1 FROM __BradavelNumerosLibres X
                                WHERE X.IdResolucion = @IdResolucion AND X.Numero = @Numero
                                  AND X.Estado = 'U' AND ISNULL(X.IdFacturaVentaUso, 0) <> @Id)
                    SET @Motivo = 'LIBRE_EN_USO';     -- otra venta reclamo el numero: lo arbitra la regla 90

                IF @Motivo = 'OK'
                BEGIN
                    UPDATE FacturasVenta WITH (ROWLOCK)
                    SET IdResolucion = @IdResolucion,
                        Numero = @Prefijo + CONVERT(NVARCHAR(20), @Numero),
                        NumeroReservado = @Numero,
                        EstadoNumeroReservado = 'A',
                        is_valid = 1,
                        status_code = @StatusCode,
                        uuid = @Uuid,
                        number = @NumeroDian,
                        issue_date = @IssueDate,
                        JsonSoenac = ISNULL(@JsonRecuperacion, JsonSoenac),
                        RespuestaSoenac = ISNULL(@EvidenciaAceptadaRecuperacion,RespuestaSoenac),
                        Fecha = ISNULL(@FechaRecuperacion, Fecha),
                        FechaVencimiento = ISNULL(@VencimientoRecuperacion, FechaVencimiento),
                        FechaModifico = GETDATE(),
                        IdUsuarioModifico = ISNULL(@IdUsuario, IdUsuarioModifico)
                    WHERE Id = @Id
                      AND IdResolucion = @IdResolucionBorrador
                      AND Anulado = 0
                      AND CorrelativoUnicoCarga = CONVERT(NVARCHAR(50), @IdResolucion)
                      AND (   (NumeroReservado = @Numero
                               AND ISNULL(EstadoNumeroReservado, 'R') IN ('R', 'D', 'X')
                               AND (@EsFallaPropia = 1
                                    OR ISNULL(EstadoNumeroReservado, 'R') <> 'R'
                                    OR DATEDIFF(MINUTE, FechaInserto, GETDATE()) > @MinutosEnVuelo))
                           OR (NumeroReservado IS NULL
                               AND ((@JsonLegadoVerificado IS NULL
                                     AND ISNULL(EstadoNumeroReservado, '') IN ('L', 'P', '')
                                     AND CHARINDEX('{""number"":' + CONVERT(NVARCHAR(20), @Numero) + ',', JsonSoenac) = 1)
                                    OR (@JsonLegadoVerificado IS NOT NULL
                                        AND ISNULL(EstadoNumeroReservado, '') = ''
                                        AND JsonSoenac COLLATE Latin1_General_BIN2 = @JsonLegadoVerificado COLLATE Latin1_General_BIN2
                                        AND DATALENGTH(JsonSoenac)=DATALENGTH(@JsonLegadoVerificado)))));

                    SET @Filas = @@ROWCOUNT;   -- antes del COMMIT: COMMIT reinicia @@ROWCOUNT a 0

                    IF @Filas = 0
                        SET @Motivo = 'YA_NO_ES_BORRADOR';
                    ELSE
                    BEGIN
                        IF @EvidenciaAceptadaRecuperacion IS NOT NULL
                        BEGIN
                            DECLARE @ProductoRecuperado INT;
                            DECLARE ProductosRecuperados CURSOR LOCAL FAST_FORWARD FOR
                                SELECT DISTINCT IdProducto FROM FacturasVentaDetalle
                                WHERE IdFacturaVenta=@Id AND IdProducto IS NOT NULL AND IdTipoItem=@TipoProducto ORDER BY IdProducto;
                            OPEN ProductosRecuperados;
                            FETCH NEXT FROM ProductosRecuperados INTO @ProductoRecuperado;
                            WHILE @@FETCH_STATUS=0
                            BEGIN
                                EXEC ModificarProductoSaldoActual @Id=@ProductoRecuperado,@IdUsuarioModifico=@IdUsuario;
                                FETCH NEXT FROM ProductosRecuperados INTO @ProductoRecuperado;
                            END
                            CLOSE ProductosRecuperados;
                            DEALLOCATE ProductosRecuperados;
                        END
                        IF @Libre IS NOT NULL
                            UPDATE __BradavelNumerosLibres
                            SET Estado = 'O',
                                Detalle = LEFT(ISNULL(Detalle, '') + ' | O: promovido Id ' + CONVERT(VARCHAR(10), @Id) + ' ' + CONVERT(VARCHAR(19), GETDATE(), 120), 400)
                            WHERE Id = @Libre AND Estado IN ('L', 'C', 'V');

                        -- Borrador anterior a M025: su numero nunca avanzo el contador. Solo se avanza si sigue EXACTAMENTE en @Numero:
                        -- si es mayor, otra caja ya lo avanzo; si es menor (contador retrocedido), ReservarNumero entrega los intermedios
                        IF @IncrementarNumeracion = 1
                            UPDATE ResolucionesFacturaVenta
                            SET NumeroActual = @Numero + 1
                            WHERE Id = @IdResolucion AND NumeroActual = @Numero;
                    END
                END

                COMMIT;
                SELECT @Filas AS Filas, @Motivo AS Motivo, @IdEnVuelo AS IdCopiaEnVuelo, @Candado AS CodigoCandado;",
                    new { Id = idFactura, IdResolucion = idResolucion, Prefijo = prefijo ?? "", Numero = numero,
                          EsFallaPropia = esFallaPropia, IncrementarNumeracion = incrementarNumeracion,
                          JsonLegadoVerificado = _jsonLegadoVerificado,
                          JsonRecuperacion = _jsonRecuperacion,
                          EvidenciaAceptadaRecuperacion = (_jsonRecuperacion == null || !RecuperacionBorradorService.TieneEvidencia(ObtenerEstadoReserva(idFactura).RespuestaSoenac)) ? null : RecuperacionBorradorService.EvidenciaAceptada(ObtenerEstadoReserva(idFactura).RespuestaSoenac, uuid, _conexionPromocion ?? connection),
                          TipoProducto=Convert.ToInt32(Enumeradores.TiposItemFacturaVenta.Producto),
                          FechaRecuperacion = _fechaRecuperacion, VencimientoRecuperacion = _vencimientoRecuperacion,
                          Uuid = uuid, StatusCode = statusCode, NumeroDian = numeroDian, IssueDate = issueDate,
                          IdUsuario = idUsuario, MinutosEnVuelo = minutosEnVuelo, IdResolucionBorrador = idResolucionBorrador,
                          PrefijoRecursoFamilia = "BradavelFamiliaVenta_", MilisegundosCandado = 5000 },
                    commandTimeout: TIMEOUT_COMANDO_SEGUNDOS);
                // Si la conexion viene de fuera la usa tal cual, sin ReintentoInterbloqueo.
                return _conexionPromocion != null ? ejecutar() : ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.PromoverFilaSiSigueBorrador", ejecutar);
            }
        }
        /// <summary>
        /// Returns, in ascending Id, the type 4 or 7 numberings with open work: draft rows reserved
        /// for them in R, D or X (NULL as R), free numbers in L, C or V, free numbers in U whose
        /// accepted row is another sale, or rows of the numbering still in L, O, P, R, D or X.
        /// These are the cases CerrarBorradoresConNumeroFacturado and
        /// NormalizarEstadosDeLaNumeracion settle.
        /// </summary>
        public List<int> ObtenerNumeracionesConPendientes(int idResolucionBorrador)
        {
            using (var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
            {
                return ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.ObtenerNumeracionesConPendientes", () => connection.Query<int>(@"
                SELECT R.Id
                FROM ResolucionesFacturaVenta R
                WHERE R.Tipo IN (4, 7)
                  AND (   EXISTS (SELECT 1 FROM FacturasVenta B
                                  WHERE B.IdResolucion = @IdResolucionBorrador
                                    AND B.CorrelativoUnicoCarga = CONVERT(NVARCHAR(50), R.Id)
                                    AND B.NumeroReservado IS NOT NULL
                                    AND ISNULL(B.EstadoNumeroReservado, 'R') IN ('R', 'D', 'X'))
                       OR EXISTS (SELECT 1 FROM __BradavelNumerosLibres NL
                                  WHERE NL.IdResolucion = R.Id AND NL.Estado IN ('L', 'C', 'V'))
                       OR EXISTS (SELECT 1 FROM __BradavelNumerosLibres NL
                                  INNER JOIN FacturasVenta F ON F.Numero = ISNULL(R.Prefijo, '') + CONVERT(NVARCHAR(20), NL.Numero)
                                      AND F.IdResolucion <> @IdResolucionBorrador
                                      AND F.status_code = '00'
                                      AND NOT EXISTS (SELECT 1 FROM ResolucionesFacturaVenta RX WHERE RX.Id = F.IdResolucion AND RX.Tipo NOT IN (4, 7))
                                  WHERE NL.IdResolucion = R.Id
                                    AND NL.Estado = 'U'
                                    AND ISNULL(NL.IdFacturaVentaUso, 0) <> F.Id)
                       OR EXISTS (SELECT 1 FROM FacturasVenta F
                                  WHERE F.IdResolucion = R.Id AND F.EstadoNumeroReservado IN ('L', 'O', 'P', 'R', 'D', 'X')))
                ORDER BY R.Id",
                    new { IdResolucionBorrador = idResolucionBorrador }, commandTimeout: TIMEOUT_COMANDO_SEGUNDOS).ToList());
            }
        }
        /// <summary>
        /// Merges three candidate sets ordered by Prioridad. Reserved draft rows get 1 for D or X,
        /// 3 for R (only once older than minutosEnVuelo), 5 when annulled, checked first so an
        /// annulled in-process row gets 5, and 6 for in-process diagnostics, held back until
        /// minutosPausaEnProceso have passed since FechaModifico. Priority 2 are L or P rows whose
        /// JSON number has a free row in O or in U mentioning 'regla 90'; priority 4 are legacy
        /// rows with a numbered JSON and no state. soloEnValidacion keeps only the in-process rows
        /// of the first set.
        /// </summary>
        public List<CandidatoRevisionBorrador> ObtenerCandidatosRevision(int idResolucionBorrador, int minutosEnVuelo, int minutosPausaEnProceso, int top, bool soloEnValidacion)
        {
            using (var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
            {
                // 'D|EN_PROCESO|' is exactly 13 characters, hence LEFT(..., 13); because
                // LEFT(NULL, 13) <> ... is unknown rather than true, the explicit IS NULL branch
                // keeps rows with no response. Within priority 6 the oldest FechaModifico comes
                // first, within 2 the lowest Id, and all others go newest Id first.
                return ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.ObtenerCandidatosRevision", () => connection.Query<CandidatoRevisionBorrador>(@"
                SELECT TOP (@Top) X.Id, X.Numero, X.IdResolucion, X.Prefijo, X.NumeroReservado, X.NumeroRepesca, X.EstadoNumeroReservado,
                       X.Anulado, X.InicioJson, X.FechaInserto, X.Prioridad
                FROM (
                    SELECT FV.Id, FV.Numero, R.Id AS IdResolucion, ISNULL(R.Prefijo, '') AS Prefijo, FV.NumeroReservado,
                           CAST(NULL AS INT) AS NumeroRepesca, FV.EstadoNumeroReservado, FV.Anulado,
                           CAST(NULL AS NVARCHAR(40)) AS InicioJson, FV.FechaInserto, FV.FechaModifico,
                           CASE WHEN FV.Anulado = 1 THEN 5
                                WHEN LEFT(FV.RespuestaSoenac, 13) = 'D|EN_PROCESO|' THEN 6
                                WHEN ISNULL(FV.EstadoNumeroReservado, 'R') IN ('D', 'X') THEN 1
                                ELSE 3 END AS Prioridad
                    FROM FacturasVenta FV
                    INNER JOIN ResolucionesFacturaVenta R ON CONVERT(NVARCHAR(50), R.Id) = FV.CorrelativoUnicoCarga AND R.Tipo IN (4, 7)
                    WHERE FV.IdResolucion = @IdResolucionBorrador
                      AND FV.NumeroReservado IS NOT NULL
                      AND ISNULL(FV.EstadoNumeroReservado, 'R') IN ('D', 'X', 'R')
                      AND (ISNULL(FV.EstadoNumeroReservado, 'R') <> 'R' OR DATEDIFF(MINUTE, FV.FechaInserto, GETDATE()) > @MinutosEnVuelo)
                      AND (LEFT(FV.RespuestaSoenac, 13) <> 'D|EN_PROCESO|' OR FV.RespuestaSoenac IS NULL
                           OR DATEDIFF(MINUTE, FV.FechaModifico, GETDATE()) >= @MinutosPausaEnProceso)
                      AND (@SoloEnValidacion = 0 OR LEFT(FV.RespuestaSoenac, 13) = 'D|EN_PROCESO|')

                    UNION ALL

                    SELECT FV.Id, FV.Numero, R.Id, ISNULL(R.Prefijo, ''), FV.NumeroReservado,
                           NL.Numero, FV.EstadoNumeroReservado, FV.Anulado,
                           CAST(NULL AS NVARCHAR(40)), FV.FechaInserto, FV.FechaModifico, 2
                    FROM FacturasVenta FV
                    INNER JOIN ResolucionesFacturaVenta R ON CONVERT(NVARCHAR(50), R.Id) = FV.CorrelativoUnicoCarga AND R.Tipo IN (4, 7)
                    INNER JOIN __BradavelNumerosLibres NL ON NL.IdResolucion = R.Id
                        AND (NL.Estado = 'O' OR (NL.Estado = 'U' AND NL.Detalle LIKE '%regla 90%'))
                        AND CHARINDEX('{""number"":' + CONVERT(NVARCHAR(20), NL.Numero) + ',', FV.JsonSoenac) = 1
                    WHERE FV.IdResolucion = @IdResolucionBorrador
                      AND FV.Anulado = 0
                      AND FV.NumeroReservado IS NULL
                      AND FV.EstadoNumeroReservado IN ('L', 'P')
                      AND @SoloEnValidacion = 0

                    UNION ALL

                    SELECT FV.Id, FV.Numero, R.Id, ISNULL(R.Prefijo, ''), FV.NumeroReservado,
                           CAST(NULL AS INT), FV.EstadoNumeroReservado, FV.Anulado,
                           CONVERT(NVARCHAR(40), SUBSTRING(FV.JsonSoenac, 1, 40)), FV.FechaInserto, FV.FechaModifico, 4
                    FROM FacturasVenta FV
                    INNER JOIN ResolucionesFacturaVenta R ON CONVERT(NVARCHAR(50), R.Id) = FV.CorrelativoUnicoCarga AND R.Tipo IN (4, 7)
                    WHERE FV.IdResolucion = @IdResolucionBorrador
                      AND FV.Anulado = 0
                      AND FV.NumeroReservado IS NULL
                      AND FV.EstadoNumeroReservado IS NULL
                      AND FV.status_code IS NULL
                      AND FV.JsonSoenac LIKE '{""number"":[0-9]%'
                      AND DATEDIFF(MINUTE, FV.FechaInserto, GETDATE()) > @MinutosEnVuelo
                      AND @SoloEnValidacion = 0
                ) X
                -- Repesca (2): la raiz L (menor Id) antes que sus copias P, para que el aceptado se atribuya al dueño en la misma tanda
                ORDER BY X.Prioridad, CASE WHEN X.Prioridad = 6 THEN X.FechaModifico END, CASE WHEN X.Prioridad = 2 THEN X.Id END, X.Id DESC",
                    new
                    {
                        Top = top,
                        IdResolucionBorrador = idResolucionBorrador,
                        MinutosEnVuelo = minutosEnVuelo,
                        MinutosPausaEnProceso = minutosPausaEnProceso,
                        SoloEnValidacion = soloEnValidacion
                    }, commandTimeout: TIMEOUT_COMANDO_SEGUNDOS).ToList());
            }
        }

        /// <summary>
        /// Returns the smallest numeric suffix of accepted or other rows whose Numero is the prefix
        /// followed by 1 to 9 digits only, outside the draft numbering and in a numbering of type 4
        /// or 7 with the same prefix or with no numbering row. With prefix 'FE': 'FE0042' gives 42,
        /// 'FE12A' and the ten-digit 'FE1234567890' give NULL and are ignored by MIN. An empty
        /// prefix scans all-digit numbers; null means no such row.
        /// </summary>
        public int? ObtenerPisoDelPrefijo(int idResolucionBorrador, string prefijo)
        {
            using (var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
            {
                // The CASE guards the CONVERT to INT, because the WHERE filter is not guaranteed
                // to run before the select-list expression; without it one bad Numero could fail
                // the whole query.
                return ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.ObtenerPisoDelPrefijo", () => connection.ExecuteScalar<int?>(@"
                SELECT MIN(X.N)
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
                                        AND (RX.Tipo NOT IN (4, 7) OR ISNULL(RX.Prefijo, '') <> @Prefijo))) X",
                    new { Prefijo = prefijo ?? "", IdResolucionBorrador = idResolucionBorrador }, commandTimeout: TIMEOUT_COMANDO_SEGUNDOS));
            }
        }

        // Miembros de la familia de la fila: la raiz (IdFacturaVentaOrigen o la propia fila) y toda fila que la tenga
        // como origen.
        private static string SqlMiembrosDeLaFamilia(string alias)
        {
            // The root is IdFacturaVentaOrigen or, for a row without origin, its own Id; copies
            // always point at the root, so one level is enough.
            string parentesco = "ISNULL(" + alias + ".IdFacturaVentaOrigen, " + alias + ".Id)";
            // Derived table S for CROSS APPLY: the root row plus every row whose origin is that
            // root, the outer row included. For copy 50 with origin 40, and for root 40 itself, S
            // holds row 40 and all copies of 40; callers may only read the seven listed columns.
            return "(SELECT M.Id, M.IdResolucion, M.Anulado, M.EstadoNumeroReservado, M.CorrelativoUnicoCarga, M.JsonSoenac, M.RespuestaSoenac FROM FacturasVenta M WHERE M.Id = " + parentesco + " UNION ALL SELECT M.Id, M.IdResolucion, M.Anulado, M.EstadoNumeroReservado, M.CorrelativoUnicoCarga, M.JsonSoenac, M.RespuestaSoenac FROM FacturasVenta M WHERE M.IdFacturaVentaOrigen = " + parentesco + ") S";
        }

        // Numeracion real de una fila del borrador: la que figura en CorrelativoUnicoCarga.
        internal static string SqlNumeracionDeLaFila(string alias)
        {
            // Scalar subquery that yields NULL when CorrelativoUnicoCarga matches no numbering Id.
            return "(SELECT RN.Id FROM ResolucionesFacturaVenta RN WHERE CONVERT(NVARCHAR(50), RN.Id) = " + alias + ".CorrelativoUnicoCarga)";
        }

        // Numero con que empieza el JSON ('{"number":N,'), o NULL si no es un entero valido sin ceros a la izquierda.
        private static string SqlNumeroDelJson(string alias)
        {
            string json = alias + ".JsonSoenac";
            // Position of the first comma within the first 21 characters: for '{"number":125,...'
            // the prefix is 10 characters, the digits sit at 11 to 13 and the comma at 14.
            string finPrefijo = "CHARINDEX(N',', LEFT(" + json + ", 21))";
            // Length is comma position minus 11, so the example takes '125'.
            string digitos = "SUBSTRING(" + json + ", 11, " + finPrefijo + " - 11)";
            // A comma at 12 means one digit and at 21 means ten digits, hence BETWEEN 12 AND 21.
            // Leading zeros are rejected except for a single '0'; with ten digits the text is
            // compared with '2147483647' as a string, which orders correctly only because both
            // have the same length. The binary collation limits [^0-9] to ASCII digits, and the
            // nested CASE runs CONVERT only after every check passes.
            return "(CASE WHEN LEFT(" + json + ", 10) = N'{\"number\":' AND " + finPrefijo + " BETWEEN 12 AND 21 THEN CASE WHEN " + digitos + " NOT LIKE N'%[^0-9]%' COLLATE Latin1_General_BIN AND (" + finPrefijo + " = 12 OR SUBSTRING(" + json + ", 11, 1) <> N'0') AND (" + finPrefijo + " < 21 OR " + digitos + " <= N'2147483647' COLLATE Latin1_General_BIN) THEN CONVERT(INT, " + digitos + ") END END)";
        }

        // Fila 'L' cuyo numero del JSON tiene renglon en __BradavelNumerosLibres en 'O', o (salvo soloRenglonOcupado) en 'U'
        // por otra venta del borrador que quedo en 'D' por numero ya procesado o en proceso tras la regla 90.
        internal static string SqlLibreEnRevision(string alias, string sqlIdNumeracion, bool soloRenglonOcupado = false)
        {
            // Extra 'U' case: the free row is used by another draft sale V of the same
            // family-independent draft numbering, holding that number in D with a newest
            // diagnostic starting 'D|NUMERO_YA_PROCESADO|' (22 characters) or an in-process entry
            // that contains the marker before its first ' | ' (or within 240 characters). The
            // caller must supply @IdResolucionBorrador and @MarcaEnProcesoTrasRegla90.
            string enRevision = @"
                                                     OR (NL.Estado = 'U'
                                                         AND EXISTS (SELECT 1 FROM FacturasVenta V
                                                                     WHERE V.Id = NL.IdFacturaVentaUso AND V.Id <> " + alias + @".Id
                                                                       AND V.IdResolucion = @IdResolucionBorrador
                                                                       AND V.NumeroReservado = NL.Numero
                                                                       AND V.EstadoNumeroReservado = 'D'
                                                                       AND (LEFT(ISNULL(V.RespuestaSoenac, ''), 22) = 'D|NUMERO_YA_PROCESADO|'
                                                                            OR (LEFT(ISNULL(V.RespuestaSoenac, ''), 13) = 'D|EN_PROCESO|'
                                                                                AND CHARINDEX(@MarcaEnProcesoTrasRegla90,
                                                                                        LEFT(V.RespuestaSoenac, CASE WHEN CHARINDEX(' | ', V.RespuestaSoenac) > 0
                                                                                                                     THEN CHARINDEX(' | ', V.RespuestaSoenac) - 1 ELSE 240 END)) > 0))))";
            // A JSON without a valid number gives NULL from SqlNumeroDelJson, and NL.Numero = NULL
            // never matches, so such L rows are never in revision.
            return "(" + alias + ".EstadoNumeroReservado = 'L'\r\n" +
                   "                                  AND EXISTS (SELECT 1 FROM __BradavelNumerosLibres NL\r\n" +
                   "                                              WHERE NL.IdResolucion = " + sqlIdNumeracion + "\r\n" +
                   "                                                AND NL.Numero = " + SqlNumeroDelJson(alias) + "\r\n" +
                   "                                                AND (NL.Estado = 'O'" + (soloRenglonOcupado ? "" : enRevision) + ")))";
        }

        // Fila con la marca de recuperacion, o 'P' cuyo diagnostico (la entrada mas reciente) lleva la marca de
        // pendiente de registrar.
        internal static string SqlPendienteDeRegistrarPropio(string alias)
        {
            string respuesta = alias + ".RespuestaSoenac";
            // The caller must supply @MarcaPendienteDeRegistrar and @SeparadorEntradas. Only the
            // newest entry (text before the first separator, or the first 240 characters) is
            // searched, so the P row counts only while the pending entry is the latest one
            // prepended.
            return "(" + CandadoRecuperacionVenta.SqlMarca(alias) + " OR (" + alias + ".EstadoNumeroReservado = 'P' AND CHARINDEX(@MarcaPendienteDeRegistrar, LEFT(" + respuesta + ", CASE WHEN CHARINDEX(@SeparadorEntradas, " + respuesta + ") > 0 THEN CHARINDEX(@SeparadorEntradas, " + respuesta + ") - 1 ELSE 240 END)) > 0))";
        }

        // Fila 'O' cuyo diagnostico lleva la marca de ocupado sin concluir.
        private static string SqlOcupadoSinConcluir(string alias)
        {
            // Searches the first 240 characters of the whole field rather than only the newest
            // entry; the caller supplies @MarcaOcupadoSinConcluir.
            return "(" + alias + ".EstadoNumeroReservado = 'O' AND CHARINDEX(@MarcaOcupadoSinConcluir, LEFT(ISNULL(" + alias + ".RespuestaSoenac, ''), 240)) > 0)";
        }

        public List<BorradorSinResolver> ObtenerBorradoresCerradosComoVentaDistinta(int idResolucionBorrador, int minutos)
        {
            // The LIKE 'F: %(venta distinta%' needs the field to start with 'F: ', so a row counts
            // only while the F closure is its newest entry; the window is on FechaModifico and the
            // list is capped at 200, newest first.
            string sql = @"
                SELECT TOP (200) FV.Id, FV.Numero, FV.FechaInserto, ISNULL(R.Prefijo, '') AS Prefijo, FV.NumeroReservado,
                       FV.EstadoNumeroReservado, " + SqlSoloDiagnostico("FV") + @" AS Diagnostico
                FROM FacturasVenta FV
                LEFT JOIN ResolucionesFacturaVenta R ON CONVERT(NVARCHAR(50), R.Id) = FV.CorrelativoUnicoCarga
                WHERE FV.IdResolucion = @IdResolucionBorrador
                  AND FV.Anulado = 0
                  AND FV.EstadoNumeroReservado = 'F'
                  AND FV.FechaModifico >= DATEADD(MINUTE, -@Minutos, GETDATE())
                  AND FV.RespuestaSoenac LIKE 'F: %(venta distinta%'
                ORDER BY FV.Id DESC";
            using (var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
            {
                return ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.ObtenerBorradoresCerradosComoVentaDistinta", () => connection.Query<BorradorSinResolver>(sql,
                    new { IdResolucionBorrador = idResolucionBorrador, Minutos = minutos }, commandTimeout: TIMEOUT_COMANDO_SEGUNDOS).ToList());
            }
        }

        public List<ReservaFacturaVenta> ObtenerTenedoresDelNumero(int idResolucionBorrador, int idResolucion, string prefijo, int numero, int idExcluir)
        {
            using (var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
            {
                // A row holds the number in either of two ways: as a draft row for that numbering
                // whose JSON starts with '{"number":N,', or as a row of the real numbering whose
                // Numero is the trimmed prefix plus N. Results come in ascending Id and exclude
                // idExcluir.
                return ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.ObtenerTenedoresDelNumero", () => connection.Query<ReservaFacturaVenta>(@"
                SELECT
                    FV.Id, FV.IdResolucion, FV.Numero, FV.CorrelativoUnicoCarga, FV.NumeroReservado, FV.EstadoNumeroReservado,
                    FV.IdFacturaVentaOrigen, FV.Anulado, FV.status_code AS StatusCode, FV.IdCliente, FV.uuid AS Uuid, FV.JsonSoenac,
                    FV.RespuestaSoenac, FV.FechaInserto, FV.FechaModifico,
                    DATEDIFF(MINUTE, FV.FechaInserto, GETDATE()) AS MinutosDesdeInserto,
                    DATEDIFF(SECOND, FV.FechaModifico, GETDATE()) AS SegundosDesdeModifico
                FROM FacturasVenta FV
                WHERE FV.Id <> @IdExcluir
                  AND (   (FV.IdResolucion = @IdResolucionBorrador
                           AND FV.CorrelativoUnicoCarga = CONVERT(NVARCHAR(50), @IdResolucion)
                           AND CHARINDEX('{""number"":' + CONVERT(NVARCHAR(20), @Numero) + ',', FV.JsonSoenac) = 1)
                       OR (FV.IdResolucion = @IdResolucion
                           AND FV.Numero = @Prefijo + CONVERT(NVARCHAR(20), @Numero)))
                ORDER BY FV.Id",
                new { IdResolucionBorrador = idResolucionBorrador, IdResolucion = idResolucion, Prefijo = (prefijo ?? "").Trim(), Numero = numero, IdExcluir = idExcluir },
                commandTimeout: TIMEOUT_COMANDO_SEGUNDOS).ToList());
            }
        }

        public int? ObtenerIdFilaFacturadaDeLaFamilia(int idRaiz, int idResolucionBorrador)
        {
            using (var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
            {
                // idRaiz must be the family root: a copy's Id would only find that copy and rows
                // pointing at it. Picks the lowest accepted ('00'), non-annulled Id outside the
                // draft numbering, or null.
                return ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.ObtenerIdFilaFacturadaDeLaFamilia", () => connection.ExecuteScalar<int?>(@"
                SELECT TOP (1) Id
                FROM FacturasVenta
                WHERE (Id = @IdRaiz OR IdFacturaVentaOrigen = @IdRaiz)
                  AND IdResolucion <> @IdResolucionBorrador
                  AND Anulado = 0
                  AND status_code = '00'
                ORDER BY Id", new { IdRaiz = idRaiz, IdResolucionBorrador = idResolucionBorrador }, commandTimeout: TIMEOUT_COMANDO_SEGUNDOS));
            }
        }

        public int? ObtenerIdFilaPendienteDeLaFamilia(int idRaiz, int idResolucionBorrador)
        {
            using (var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
            {
                // Same family rule as the accepted lookup but for status 'PENDIENTE', again the
                // lowest Id or null.
                return ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.ObtenerIdFilaPendienteDeLaFamilia", () => connection.ExecuteScalar<int?>(@"
                SELECT TOP (1) Id
                FROM FacturasVenta
                WHERE (Id = @IdRaiz OR IdFacturaVentaOrigen = @IdRaiz)
                  AND IdResolucion <> @IdResolucionBorrador
                  AND Anulado = 0
                  AND status_code = 'PENDIENTE'
                ORDER BY Id", new { IdRaiz = idRaiz, IdResolucionBorrador = idResolucionBorrador }, commandTimeout: TIMEOUT_COMANDO_SEGUNDOS));
            }
        }

        public bool MarcarNumeroYaProcesado(int idResolucionBorrador, int idVentaNueva, int idResolucion,
            int numero, string estadoVentaNueva, string diagnostico, string cufeDian)
        {
            // The new sale gives up its number and can only end as P or O; any other value is
            // rejected before touching the database.
            if (estadoVentaNueva != "P" && estadoVentaNueva != "O")
                throw new ArgumentException("La venta nueva solo puede quedar P (copia pendiente) u O (ocupado).", nameof(estadoVentaNueva));
            // Under the numbering and free-number locks, the new sale drops its reserved number
            // and takes @Estado only while it is in the draft numbering, still reserves @Numero
            // and is in R or D (NULL as R); otherwise everything rolls back. An existing free row
            // in L, U, C or V goes to 'O', clearing the user if it was this sale; a free row in
            // any other state is left alone, and with no free row a new one is inserted with
            // Origen 'G' in 'O'. Style 120 gives a 19-character 'yyyy-mm-dd hh:mi:ss' and only the
            // first 12 CUFE characters are kept.
            string sql = @"
                SET NOCOUNT ON; SET XACT_ABORT ON;
                BEGIN TRAN;

                DECLARE @Bloqueo INT, @Libre INT, @Filas INT;

                SELECT @Bloqueo = Id
                FROM ResolucionesFacturaVenta WITH (UPDLOCK, ROWLOCK)
                WHERE Id = @IdResolucion;

                IF @@ROWCOUNT = 0 BEGIN ROLLBACK; SELECT 0; RETURN; END

                SELECT @Libre = Id
                FROM __BradavelNumerosLibres WITH (UPDLOCK, HOLDLOCK)
                WHERE IdResolucion = @IdResolucion AND Numero = @Numero;

                UPDATE FacturasVenta WITH (ROWLOCK)
                SET NumeroReservado = NULL,
                    EstadoNumeroReservado = @Estado,
                    RespuestaSoenac = " + SqlDiagnosticoAntepuesto("ISNULL(@Diagnostico, '')", null) + @",
                    FechaModifico = GETDATE()
                WHERE Id = @IdVentaNueva
                  AND CHARINDEX('""bradavel_recuperacion"":1',ISNULL(RespuestaSoenac,''))=0
                  AND CHARINDEX('RECUPERACION_MISMO_NUMERO',ISNULL(RespuestaSoenac,''))=0
                  AND IdResolucion = @IdResolucionBorrador
                  AND NumeroReservado = @Numero
                  AND ISNULL(EstadoNumeroReservado, 'R') IN ('R', 'D');

                SET @Filas = @@ROWCOUNT;
                IF @Filas <> 1 BEGIN ROLLBACK; SELECT 0; RETURN; END

                IF @Libre IS NOT NULL
                    UPDATE __BradavelNumerosLibres
                    SET Estado = 'O',
                        IdFacturaVentaUso = CASE WHEN IdFacturaVentaUso = @IdVentaNueva THEN NULL ELSE IdFacturaVentaUso END,
                        Detalle = LEFT(ISNULL(Detalle, '') + ' | regla 90 ' + CONVERT(VARCHAR(19), GETDATE(), 120) + ' venta Id ' + CONVERT(VARCHAR(10), @IdVentaNueva)
                            + CASE WHEN ISNULL(@CufeDian, '') = '' THEN '' ELSE ' cufe ' + LEFT(@CufeDian, 12) END, 400)
                    WHERE Id = @Libre AND Estado IN ('L', 'U', 'C', 'V');
                ELSE
                    INSERT INTO __BradavelNumerosLibres (IdResolucion, Numero, Origen, Estado, Detalle)
                    VALUES (@IdResolucion, @Numero, 'G', 'O', LEFT('regla 90 sin renglon previo ' + CONVERT(VARCHAR(19), GETDATE(), 120) + ' venta Id ' + CONVERT(VARCHAR(10), @IdVentaNueva)
                            + CASE WHEN ISNULL(@CufeDian, '') = '' THEN '' ELSE ' cufe ' + LEFT(@CufeDian, 12) END, 400));

                COMMIT;
                SELECT 1;";
            using (var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
            {
                int filas = ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.MarcarNumeroYaProcesado", () =>
                    connection.ExecuteScalar<int>(sql, new { IdResolucionBorrador = idResolucionBorrador, IdVentaNueva = idVentaNueva, IdResolucion = idResolucion, Numero = numero, Estado = Char1(estadoVentaNueva), Diagnostico = diagnostico ?? "", CufeDian = cufeDian ?? "" }, commandTimeout: TIMEOUT_COMANDO_SEGUNDOS));
                // True only when the sale row changed and the whole batch committed.
                return filas == 1;
            }
        }

        public bool RestaurarNumeroDeVentaNueva(int idResolucionBorrador, int idVentaNueva, int idResolucion,
            int numero, int? idUsuario)
        {
            // Devuelve a 'R' con su numero una venta que quedo en 'O' o 'P', y pasa el renglon del numero a 'U' por ella.
            string sql = @"
                SET NOCOUNT ON; SET XACT_ABORT ON;
                BEGIN TRAN;

                DECLARE @Bloqueo INT, @Libre INT, @Filas INT, @FilasLibre INT = 0;

                SELECT @Bloqueo = Id
                FROM ResolucionesFacturaVenta WITH (UPDLOCK, ROWLOCK)
                WHERE Id = @IdResolucion;

                IF @@ROWCOUNT = 0 BEGIN ROLLBACK; SELECT 0; RETURN; END

                SELECT @Libre = Id
                FROM __BradavelNumerosLibres WITH (UPDLOCK, HOLDLOCK)
                WHERE IdResolucion = @IdResolucion AND Numero = @Numero;

                UPDATE FacturasVenta WITH (ROWLOCK)
                SET NumeroReservado = @Numero,
                    EstadoNumeroReservado = 'R',
                    RespuestaSoenac = " + SqlDiagnosticoAntepuesto("'R|NUMERO_YA_PROCESADO|http=0|web=|' + CONVERT(VARCHAR(19), GETDATE(), 120) + '|numero devuelto: /logs trae aceptado este mismo documento'", null) + @",
                    FechaModifico = GETDATE()
                WHERE Id = @IdVentaNueva
                  AND CHARINDEX('""bradavel_recuperacion"":1',ISNULL(RespuestaSoenac,''))=0
                  AND CHARINDEX('RECUPERACION_MISMO_NUMERO',ISNULL(RespuestaSoenac,''))=0
                  AND IdResolucion = @IdResolucionBorrador
                  AND Anulado = 0
                  AND CorrelativoUnicoCarga = CONVERT(NVARCHAR(50), @IdResolucion)
                  AND NumeroReservado IS NULL
                  AND EstadoNumeroReservado IN ('O', 'P')
                  AND CHARINDEX('{""number"":' + CONVERT(NVARCHAR(20), @Numero) + ',', JsonSoenac) = 1;

                SET @Filas = @@ROWCOUNT;
                IF @Filas <> 1 BEGIN ROLLBACK; SELECT 0; RETURN; END

                IF @Libre IS NOT NULL
                BEGIN
                    UPDATE __BradavelNumerosLibres
                    SET Estado = 'U', IdFacturaVentaUso = @IdVentaNueva, FechaUso = GETDATE(), IdUsuarioUso = @IdUsuario,
                        Detalle = LEFT(ISNULL(Detalle, '') + ' | U: la DIAN acepto el documento de la venta Id ' + CONVERT(VARCHAR(10), @IdVentaNueva) + ' (regla 90) ' + CONVERT(VARCHAR(19), GETDATE(), 120), 400)
                    WHERE Id = @Libre AND (Estado = 'O' OR (Estado = 'U' AND IdFacturaVentaUso = @IdVentaNueva));

                    SET @FilasLibre = @@ROWCOUNT;
                    IF @FilasLibre <> 1 BEGIN ROLLBACK; SELECT 0; RETURN; END
                END

                COMMIT;
                SELECT 1;";
            using (var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
            {
                int filas = ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.RestaurarNumeroDeVentaNueva", () =>
                    connection.ExecuteScalar<int>(sql, new { IdResolucionBorrador = idResolucionBorrador, IdVentaNueva = idVentaNueva, IdResolucion = idResolucion, Numero = numero, IdUsuario = idUsuario }, commandTimeout: TIMEOUT_COMANDO_SEGUNDOS));
                // True means the sale got its number back and, when a free row existed, that row
                // now points at this sale.
                return filas == 1;
            }
        }

        public bool PasarOcupadaAPendiente(int idResolucionBorrador, int idBorrador, int numero)
        {
            // Pasa a 'P' un borrador 'O' o 'P' cuyo JSON lleva el numero: la DIAN tiene aceptado el documento y queda
            // pendiente de registrarlo (repesca).
            string sql = @"
                SET NOCOUNT ON;

                UPDATE FacturasVenta
                SET EstadoNumeroReservado = 'P',
                    RespuestaSoenac = " + SqlDiagnosticoAntepuesto("'P|NUMERO_YA_PROCESADO|http=0|web=|' + CONVERT(VARCHAR(19), GETDATE(), 120) + '|la DIAN tiene aceptado este documento; pendiente de registrarlo (repesca)'", null) + @",
                    FechaModifico = GETDATE()
                WHERE Id = @IdBorrador
                  AND CHARINDEX('""bradavel_recuperacion"":1',ISNULL(RespuestaSoenac,''))=0
                  AND CHARINDEX('RECUPERACION_MISMO_NUMERO',ISNULL(RespuestaSoenac,''))=0
                  AND IdResolucion = @IdResolucionBorrador
                  AND Anulado = 0
                  AND NumeroReservado IS NULL
                  AND EstadoNumeroReservado IN ('O', 'P')
                  AND CHARINDEX('{""number"":' + CONVERT(NVARCHAR(20), @Numero) + ',', JsonSoenac) = 1;

                SELECT @@ROWCOUNT;";
            using (var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
            {
                int filas = ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.PasarOcupadaAPendiente", () =>
                    connection.ExecuteScalar<int>(sql, new { IdResolucionBorrador = idResolucionBorrador, IdBorrador = idBorrador, Numero = numero }, commandTimeout: TIMEOUT_COMANDO_SEGUNDOS));
                // False when the row left O or P, got a reserved number, was annulled, carries a
                // recovery mark or its JSON starts with another number.
                return filas == 1;
            }
        }

        public bool DescartarCopia(int idResolucionBorrador, int idCopia, int idFacturada, string documentoDelDueno, int idRaiz)
        {
            // Cierra con 'F' una copia del borrador sin numero reservado (P, L, O o sin estado); el diagnostico dice
            // que venta quedo facturada.
            string sql = @"
                SET NOCOUNT ON;

                UPDATE FacturasVenta
                SET EstadoNumeroReservado = 'F',
                    NumeroReservado = NULL,
                    RespuestaSoenac = " + SqlDiagnosticoAntepuesto("ISNULL(@Diagnostico, '')", null) + @",
                    FechaModifico = GETDATE()
                WHERE Id = @IdCopia
                  AND IdResolucion = @IdResolucionBorrador
                  AND Anulado = 0
                  AND NumeroReservado IS NULL
                  AND ISNULL(EstadoNumeroReservado, '') IN ('P', 'L', 'O', '')
                  AND CHARINDEX('""bradavel_recuperacion"":1',ISNULL(RespuestaSoenac,''))=0
                  AND CHARINDEX('RECUPERACION_MISMO_NUMERO',ISNULL(RespuestaSoenac,''))=0;

                SELECT @@ROWCOUNT;";
            using (var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
            {
                // ObtenerCopiaDe's excluirDescartadas filter looks for responses starting 'F:
                // copia descartada', so it depends on how this diagnostic begins.
                int filas = ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.DescartarCopia", () =>
                    connection.ExecuteScalar<int>(sql, new { IdResolucionBorrador = idResolucionBorrador, IdCopia = idCopia,
                        Diagnostico = DiagnosticoReserva.DiagnosticoCopiaDescartada(idFacturada, documentoDelDueno, idRaiz) }, commandTimeout: TIMEOUT_COMANDO_SEGUNDOS));
                return filas == 1;
            }
        }

        public List<int> DescartarCopiasDelOrigen(int idResolucionBorrador, int idRaiz, int idFacturada, string documentoDelDueno)
        {
            // Cierra con 'F' todas las demas copias de la familia que siguen sin numero reservado y devuelve sus Ids.
            string sql = @"
                SET NOCOUNT ON;
                DECLARE @Descartadas TABLE (Id INT NOT NULL);

                UPDATE FacturasVenta
                SET EstadoNumeroReservado = 'F',
                    RespuestaSoenac = " + SqlDiagnosticoAntepuesto("ISNULL(@Diagnostico, '')", null) + @",
                    FechaModifico = GETDATE()
                OUTPUT inserted.Id INTO @Descartadas
                WHERE IdFacturaVentaOrigen = @IdRaiz
                  AND Id <> @IdFacturada
                  AND IdResolucion = @IdResolucionBorrador
                  AND Anulado = 0
                  AND NumeroReservado IS NULL
                  AND ISNULL(EstadoNumeroReservado, '') IN ('P', 'L', 'O', '')
                  AND CHARINDEX('""bradavel_recuperacion"":1',ISNULL(RespuestaSoenac,''))=0
                  AND CHARINDEX('RECUPERACION_MISMO_NUMERO',ISNULL(RespuestaSoenac,''))=0;

                SELECT Id FROM @Descartadas ORDER BY Id;";
            using (var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
            {
                return ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.DescartarCopiasDelOrigen", () =>
                    connection.Query<int>(sql, new { IdResolucionBorrador = idResolucionBorrador, IdRaiz = idRaiz, IdFacturada = idFacturada,
                        Diagnostico = DiagnosticoReserva.DiagnosticoCopiaDescartada(idFacturada, documentoDelDueno, idRaiz) }, commandTimeout: TIMEOUT_COMANDO_SEGUNDOS).ToList());
            }
        }

        public List<ValeDeFactura> ObtenerValesDeLaFactura(int idFactura)
        {
            using (var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
            {
                // A voucher used and generated by the same invoice appears once, with EsUsado 1.
                return ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.ObtenerValesDeLaFactura", () => connection.Query<ValeDeFactura>(@"
                SELECT V.Id, V.Numero, V.ValorUsado, V.Anulado,
                       CASE WHEN V.IdFacturaVentaUsado = @Id THEN 1 ELSE 0 END AS EsUsado
                FROM Vales V
                WHERE V.IdFacturaVentaUsado = @Id OR V.IdFacturaVentaGenerado = @Id
                ORDER BY V.Id",
                new { Id = idFactura }, commandTimeout: TIMEOUT_COMANDO_SEGUNDOS).ToList());
            }
        }

        public int? EscribirOrigen(int idCopia, int idOrigen)
        {
            using (var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
            {
                // Sets the copy's origin to the root of idOrigen, so a copy of a copy still points
                // at the root: with O = 50 whose origin is 40, C gets 40. It writes only when the
                // copy has no origin yet, is not the origin itself and has no recovery mark. The
                // final SELECT returns the origin now stored, so a copy that already had one
                // reports that value and a missing copy returns null.
                return ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.EscribirOrigen", () => connection.ExecuteScalar<int?>(@"
                SET NOCOUNT ON;

                UPDATE C
                SET IdFacturaVentaOrigen = ISNULL(O.IdFacturaVentaOrigen, O.Id)
                FROM FacturasVenta C
                INNER JOIN FacturasVenta O ON O.Id = @IdOrigen
                WHERE C.Id = @IdCopia
                  AND C.Id <> O.Id
                  AND C.IdFacturaVentaOrigen IS NULL
                  AND CHARINDEX('""bradavel_recuperacion"":1',ISNULL(C.RespuestaSoenac,''))=0
                  AND CHARINDEX('RECUPERACION_MISMO_NUMERO',ISNULL(C.RespuestaSoenac,''))=0;

                SELECT IdFacturaVentaOrigen FROM FacturasVenta WHERE Id = @IdCopia;",
                new { IdCopia = idCopia, IdOrigen = idOrigen }, commandTimeout: TIMEOUT_COMANDO_SEGUNDOS));
            }
        }

        public CopiaDeBorrador ObtenerCopiaDe(int idBorrador, int idResolucionBorrador, int? idExcluir = null, bool excluirDescartadas = false)
        {
            using (var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
            {
                // Only copies of the root appear as C, never the root row itself. A copy qualifies
                // when it is newer than B or already outside the draft numbering and not annulled;
                // accepted ones come first, then pending, then the rest, newest Id first within
                // each.
                return ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.ObtenerCopiaDe", () => connection.QueryFirstOrDefault<CopiaDeBorrador>(@"
                SELECT TOP (1) C.Id, C.Numero, C.IdResolucion, C.FechaInserto, C.status_code AS StatusCode
                FROM FacturasVenta B
                INNER JOIN FacturasVenta C ON C.IdFacturaVentaOrigen = ISNULL(B.IdFacturaVentaOrigen, B.Id)
                    AND C.Id <> B.Id
                    AND (C.Id > B.Id OR C.IdResolucion <> @IdResolucionBorrador)
                    AND C.Anulado = 0
                    AND (@IdExcluir IS NULL OR C.Id <> @IdExcluir)
                    AND (@ExcluirDescartadas = 0 OR NOT (ISNULL(C.EstadoNumeroReservado, '') = 'F' AND C.RespuestaSoenac LIKE 'F: copia descartada%'))
                WHERE B.Id = @IdBorrador
                ORDER BY CASE WHEN C.status_code = '00' THEN 0 WHEN C.status_code = 'PENDIENTE' THEN 1 ELSE 2 END, C.Id DESC",
                new { IdBorrador = idBorrador, IdResolucionBorrador = idResolucionBorrador, IdExcluir = idExcluir, ExcluirDescartadas = excluirDescartadas }, commandTimeout: TIMEOUT_COMANDO_SEGUNDOS));
            }
        }

        public CopiaDeBorrador ObtenerCopiaConNumeroSinResolver(int idBorrador, int idResolucionBorrador)
        {
            // Finds the newest family copy still holding a reserved number in R, D or X inside the
            // draft numbering; annulled copies are included, and Diagnostico carries only the text
            // before the response marker.
            string sql = @"
                SELECT TOP (1) C.Id, C.Numero, C.IdResolucion, C.FechaInserto, C.status_code AS StatusCode, C.NumeroReservado,
                       C.EstadoNumeroReservado, C.Anulado, " + SqlSoloDiagnostico("C") + @" AS Diagnostico,
                       DATEDIFF(MINUTE, C.FechaInserto, GETDATE()) AS MinutosDesdeInserto
                FROM FacturasVenta B
                INNER JOIN FacturasVenta C ON C.IdFacturaVentaOrigen = ISNULL(B.IdFacturaVentaOrigen, B.Id)
                    AND C.Id <> B.Id
                WHERE B.Id = @IdBorrador
                  AND C.IdResolucion = @IdResolucionBorrador
                  AND C.NumeroReservado IS NOT NULL
                  AND ISNULL(C.EstadoNumeroReservado, 'R') IN ('R', 'D', 'X')
                ORDER BY C.Id DESC";
            using (var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
            {
                return ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.ObtenerCopiaConNumeroSinResolver", () => connection.QueryFirstOrDefault<CopiaDeBorrador>(sql,
                    new { IdBorrador = idBorrador, IdResolucionBorrador = idResolucionBorrador }, commandTimeout: TIMEOUT_COMANDO_SEGUNDOS));
            }
        }

        public CopiaDeBorrador ObtenerCopiaOcupadaSinConcluirDeLaFamilia(int idBorrador, int idResolucionBorrador)
        {
            // Uses the full family from SqlMiembrosDeLaFamilia, so the root can be returned when B
            // is a copy.
            string sql = @"
                SELECT TOP (1) S.Id, S.Anulado
                FROM FacturasVenta B
                CROSS APPLY " + SqlMiembrosDeLaFamilia("B") + @"
                WHERE B.Id = @IdBorrador
                  AND S.Id <> B.Id
                  AND S.IdResolucion = @IdResolucionBorrador
                  AND " + SqlOcupadoSinConcluir("S") + @"
                ORDER BY S.Id DESC";
            using (var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
            {
                return ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.ObtenerCopiaOcupadaSinConcluirDeLaFamilia", () => connection.QueryFirstOrDefault<CopiaDeBorrador>(sql,
                    new { IdBorrador = idBorrador, IdResolucionBorrador = idResolucionBorrador, MarcaOcupadoSinConcluir = "regla 90 sin concluir" }, commandTimeout: TIMEOUT_COMANDO_SEGUNDOS));
            }
        }

        public List<CopiaDeBorrador> ObtenerFamiliaresEnRevision(int idBorrador, int idResolucionBorrador)
        {
            // Otros miembros de la familia pendientes de registrar o con su numero libre en revision.
            string sql = @"
                SELECT S.Id, S.EstadoNumeroReservado, S.Anulado
                FROM FacturasVenta B
                CROSS APPLY " + SqlMiembrosDeLaFamilia("B") + @"
                WHERE B.Id = @IdBorrador
                  AND S.Id <> B.Id
                  AND S.IdResolucion = @IdResolucionBorrador
                  AND (" + SqlPendienteDeRegistrarPropio("S") + @"
                       OR " + SqlLibreEnRevision("S", SqlNumeracionDeLaFila("S"), false) + @")
                ORDER BY S.Id DESC";
            using (var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
            {
                // The parameters supply the markers and separator that
                // SqlPendienteDeRegistrarPropio and SqlLibreEnRevision read by name.
                return ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.ObtenerFamiliaresEnRevision", () => connection.Query<CopiaDeBorrador>(sql,
                    new { IdBorrador = idBorrador, IdResolucionBorrador = idResolucionBorrador, MarcaPendienteDeRegistrar = "pendiente de registrarlo (repesca)", SeparadorEntradas = " | ", MarcaEnProcesoTrasRegla90 = "regla 90 con el numero en validacion" },
                    commandTimeout: TIMEOUT_COMANDO_SEGUNDOS).ToList());
            }
        }

        public CopiaDeBorrador ObtenerFacturaAnuladaDeLaFamilia(int idBorrador, int idResolucionBorrador)
        {
            // Newest annulled copy of the family outside the draft numbering; the root row is not
            // considered.
            const string sql = @"
                SELECT TOP (1) C.Id, C.Numero, C.IdResolucion, C.FechaInserto, C.status_code AS StatusCode, C.Anulado
                FROM FacturasVenta B
                INNER JOIN FacturasVenta C ON C.IdFacturaVentaOrigen = ISNULL(B.IdFacturaVentaOrigen, B.Id)
                    AND C.Id <> B.Id
                WHERE B.Id = @IdBorrador
                  AND C.IdResolucion <> @IdResolucionBorrador
                  AND C.Anulado = 1
                ORDER BY C.Id DESC";
            using (var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
            {
                return ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.ObtenerFacturaAnuladaDeLaFamilia", () => connection.QueryFirstOrDefault<CopiaDeBorrador>(sql,
                    new { IdBorrador = idBorrador, IdResolucionBorrador = idResolucionBorrador }, commandTimeout: TIMEOUT_COMANDO_SEGUNDOS));
            }
        }

        // Anula el borrador solo si su estado y numero reservado siguen siendo los leidos, para no pisar un envio
        // que cambio la fila entretanto.
        public int AnularBorradorSiSigueIgual(int idFactura, int idResolucionBorrador, string estadoLeido, int? numeroReservadoLeido, int? idUsuario)
        {
            using (var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
            {
                // An empty or null read state is sent as NULL and compared as '', and a null
                // reserved number as -1: a row read with no state and no number matches only while
                // it still has neither. Returns 0 when another writer changed the row in the
                // meantime.
                return ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.AnularBorradorSiSigueIgual", () =>
                    connection.ExecuteScalar<int>(@"
                SET NOCOUNT ON;

                UPDATE FacturasVenta
                SET Anulado = 1,
                    FechaModifico = GETDATE(),
                    IdUsuarioModifico = @IdUsuario
                WHERE Id = @Id
                  AND IdResolucion = @IdResolucionBorrador
                  AND Anulado = 0
                  AND ISNULL(EstadoNumeroReservado, '') = ISNULL(@Estado, '')
                  AND ISNULL(NumeroReservado, -1) = ISNULL(@Numero, -1)
                  AND CHARINDEX('""bradavel_recuperacion"":1',ISNULL(RespuestaSoenac,''))=0
                  AND CHARINDEX('RECUPERACION_MISMO_NUMERO',ISNULL(RespuestaSoenac,''))=0;

                SELECT @@ROWCOUNT;",
                    new { Id = idFactura, IdResolucionBorrador = idResolucionBorrador, Estado = Char1(string.IsNullOrEmpty(estadoLeido) ? null : estadoLeido), Numero = numeroReservadoLeido, IdUsuario = idUsuario }, commandTimeout: TIMEOUT_COMANDO_SEGUNDOS));
            }
        }

        // Anula la factura bajo los candados de anulacion y de recuperacion de su familia, salvo que algun miembro
        // de la familia lleve la marca de recuperacion.
        public bool AnularFacturaSiNoEstaAnulada(int idFactura, int idUsuario)
        {
            // A missing row leaves @Raiz NULL, so nothing runs and 0 is returned. The
            // recovery-family lock is taken shared, so annulments do not block each other on it,
            // but they wait for the exclusive hold PromoverFilaSiSigueBorrador takes on the same
            // resource. When either lock is not granted within 2000 ms the transaction commits
            // with no change; the UPDATE also requires the row's root to be unchanged and no
            // family member to carry the recovery mark.
            string sql = @"
                SET NOCOUNT ON;
                SET XACT_ABORT ON;

                DECLARE @Filas INT = 0, @Candado INT, @Recurso NVARCHAR(255),
                        @Raiz INT = (SELECT ISNULL(IdFacturaVentaOrigen, Id) FROM FacturasVenta WHERE Id = @Id);

                IF @Raiz IS NOT NULL
                BEGIN
                    BEGIN TRANSACTION;
                    -- Dos anulaciones de la misma familia van una detrás de otra: cada una lee las filas de la otra
                    -- y, a la vez, se interbloqueaban (1205). Este recurso solo lo toma la anulación.
                    SET @Recurso = N'BradavelAnulacionFamilia_' + CONVERT(NVARCHAR(20), @Raiz);
                    EXEC @Candado = sp_getapplock @Resource = @Recurso, @LockMode = 'Exclusive', @LockOwner = 'Transaction', @LockTimeout = 2000;
                    IF @Candado >= 0
                    BEGIN
                        SET @Recurso = N'BradavelRecuperacionFamilia_' + CONVERT(NVARCHAR(20), @Raiz);
                        EXEC @Candado = sp_getapplock @Resource = @Recurso, @LockMode = 'Shared', @LockOwner = 'Transaction', @LockTimeout = 2000;
                    END

                    IF @Candado >= 0
                    BEGIN
                        UPDATE FacturasVenta
                        SET FechaModifico = GETDATE(),
                            Anulado = 1,
                            IdUsuarioModifico = @IdUsuario
                        WHERE Id = @Id
                          AND Anulado = 0
                          AND ISNULL(IdFacturaVentaOrigen, Id) = @Raiz
                          AND CHARINDEX('""bradavel_recuperacion"":1',ISNULL(RespuestaSoenac,''))=0
                          AND CHARINDEX('RECUPERACION_MISMO_NUMERO',ISNULL(RespuestaSoenac,''))=0
                          AND NOT EXISTS (SELECT 1 FROM FacturasVenta F
                                          WHERE F.Id = @Raiz AND F.IdFacturaVentaOrigen IS NULL
                                            AND " + Services.CandadoRecuperacionVenta.SqlMarca("F") + @")
                          AND NOT EXISTS (SELECT 1 FROM FacturasVenta F
                                          WHERE F.IdFacturaVentaOrigen = @Raiz
                                            AND " + Services.CandadoRecuperacionVenta.SqlMarca("F") + @");

                        SET @Filas = @@ROWCOUNT;
                    END

                    COMMIT TRANSACTION;
                END

                SELECT @Filas;";
            using (var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
            {
                // True only when exactly one row was annulled; an already annulled row, a refused
                // lock or a recovery mark all give false.
                return ReintentoInterbloqueo.Ejecutar("FacturaVentaBorradorRepository.AnularFacturaSiNoEstaAnulada", () =>
                    connection.ExecuteScalar<int>(sql, new { Id = idFactura, IdUsuario = idUsuario }, commandTimeout: TIMEOUT_COMANDO_SEGUNDOS)) == 1;
            }
        }
    }
}
