/*
 * Reads and updates system parameters in ParametrosSistema through Dapper: the PermitirSoloGuardar
 * flag with the date and user of its last change, and the FE and POSE software identifier and PIN
 * pairs. Each method opens its own SqlConnection, runs one statement and disposes the connection,
 * so the only shared state is the connection string. Reads return the first row or null, and
 * writes report whether any row changed.
 */
using Dapper;
using FacturacionWindows.Infrastructure.Configuration;
using FacturacionWindows.Models;
using System.Data.SqlClient;

namespace FacturacionWindows.Repositories
{
    /// <summary>Implementación SQL Server del repositorio de parámetros del sistema.</summary>
    public class SqlServerParametrosSistemaRepository : IParametrosSistemaRepository
    {
        /// <summary>
        /// Read once in the constructor, so later configuration changes are not seen by an existing
        /// instance.
        /// </summary>
        private readonly string _connectionString;

        /// <summary>Crea el repositorio usando la cadena de conexión configurada.</summary>
        public SqlServerParametrosSistemaRepository()
        {
            _connectionString = AppConfig.GetConnectionString();
        }

        /// <summary>Consulta el parámetro PermitirSoloGuardar y quién lo cambió por última vez.</summary>
        /// <returns>Configuración actual, o null si no se encuentra el registro.</returns>
        public ConfiguracionSoloGuardar ConsultarSoloGuardar()
        {
            using (var conn = new SqlConnection(_connectionString))
            {
                // This query has no IdEmpresa filter and no ORDER BY, so with several rows TOP 1
                // returns an arbitrary one. The aliases give the column names Dapper maps onto the
                // result type.
                var sql = "\r\n"
                    + "                SELECT TOP 1\r\n"
                    + "                    P.PermitirSoloGuardar,\r\n"
                    + "                    P.PermitirSoloGuardarFecha AS Fecha,\r\n"
                    + "                    P.PermitirSoloGuardarIdUsuario AS IdUsuario,\r\n"
                    + "                    LTRIM(RTRIM(ISNULL(U.Nombres, '') + ' ' + ISNULL(U.Apellidos, ''))) AS NombreUsuario\r\n"
                    + "                FROM ParametrosSistema P\r\n"
                    + "                LEFT JOIN Usuarios U ON U.Id = P.PermitirSoloGuardarIdUsuario";
                return conn.QueryFirstOrDefault<ConfiguracionSoloGuardar>(sql);
            }
        }

        /// <summary>Actualiza el parámetro PermitirSoloGuardar y registra fecha y usuario del cambio.</summary>
        /// <returns>True si se actualizó al menos una fila, false si no se encontró el registro.</returns>
        public bool GuardarSoloGuardar(bool permitir, int idUsuario)
        {
            using (var conn = new SqlConnection(_connectionString))
            {
                // Without a WHERE clause every row of ParametrosSistema gets the new flag.
                // GETDATE() stamps the database server's clock, not the client's.
                var sql = @"
                UPDATE ParametrosSistema SET
                    PermitirSoloGuardar = @Permitir,
                    PermitirSoloGuardarFecha = GETDATE(),
                    PermitirSoloGuardarIdUsuario = @IdUsuario,
                    IdUsuarioModifico = @IdUsuario,
                    FechaModifico = GETDATE()";
                var rows = conn.Execute(sql, new { Permitir = permitir, IdUsuario = idUsuario });
                // True whenever the table has at least one row, because the update is
                // unconditional.
                return rows > 0;
            }
        }

        public IdentificadoresSoftware ConsultarIdentificadoresSoftware()
        {
            using (var conn = new SqlConnection(_connectionString))
            {
                // Restricted to the IdEmpresa = 1 row, like both writes below.
                var sql = @"
                SELECT TOP 1
                    P.IdSoftwareFE,
                    P.PinSoftwareFE,
                    P.IdSoftwarePOSE,
                    P.PinSoftwarePOSE
                FROM ParametrosSistema P
                WHERE P.IdEmpresa = 1";
                return conn.QueryFirstOrDefault<IdentificadoresSoftware>(sql);
            }
        }

        public bool GuardarIdentificadoresSoftware(IdentificadoresSoftware identificadores)
        {
            using (var conn = new SqlConnection(_connectionString))
            {
                var sql = @"
                UPDATE ParametrosSistema SET
                    IdSoftwareFE = @IdSoftwareFE,
                    PinSoftwareFE = @PinSoftwareFE,
                    IdSoftwarePOSE = @IdSoftwarePOSE,
                    PinSoftwarePOSE = @PinSoftwarePOSE
                WHERE IdEmpresa = 1";
                // The anonymous object's property names match the @ parameters, which is how
                // Dapper binds them.
                var rows = conn.Execute(sql, new {
                    identificadores.IdSoftwareFE,
                    identificadores.PinSoftwareFE,
                    identificadores.IdSoftwarePOSE,
                    identificadores.PinSoftwarePOSE
                });
                // False means no row with IdEmpresa = 1 exists; nothing is inserted in that case.
                return rows > 0;
            }
        }

        public bool GuardarIdentificadoresFE(string idSoftwareFE, string pinSoftwareFE)
        {
            using (var conn = new SqlConnection(_connectionString))
            {
                // Only the FE pair is written; the POSE columns keep their stored values.
                var sql = @"
                UPDATE ParametrosSistema SET
                    IdSoftwareFE = @IdSoftwareFE,
                    PinSoftwareFE = @PinSoftwareFE
                WHERE IdEmpresa = 1";
                var rows = conn.Execute(sql, new {
                    IdSoftwareFE = idSoftwareFE,
                    PinSoftwareFE = pinSoftwareFE
                });
                return rows > 0;
            }
        }
    }
}
