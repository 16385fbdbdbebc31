/*
 * Data access for the DispositivosFacturacion table through Dapper, mapping columns to
 * DispositivoFacturacion properties by name. The connection string is read once when the
 * repository is built, and each method then opens and disposes its own SqlConnection, so calls
 * share no connection or transaction. The three reads select the same column list, so a column
 * added to one should be added to the others. Writes stamp dates with the server's GETDATE()
 * instead of values from the object.
 */
using FacturacionWindows.Infrastructure.Configuration;
using FacturacionWindows.Models;
using Dapper;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

using FacturacionWindows.Repositories;

namespace FacturacionWindows.Repositories
{
    public class SqlServerDispositivoFacturacionRepository : IDispositivoFacturacionRepository
    {
        private readonly string _connectionString;


        public SqlServerDispositivoFacturacionRepository()
        {
            // Read once here and reused by every method of this instance.
            _connectionString = AppConfig.GetConnectionString();
        }


        public List<DispositivoFacturacion> ObtenerTodos()
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                // ISNULL turns a NULL BalanzaActiva into 0, so the flag maps as false instead of
                // null.
                var sql = @"
                SELECT 
                    Id,
                    NombreLogico,
                    Serial,
                    EstablecimientoComercial,
                    UbicacionEnEstablecimientoComercial,
                    PuertoComBalanza,
                    TipoLecturaBalanza,
                    BaudRateBalanza,
                    ISNULL(BalanzaActiva, 0) AS BalanzaActiva,
                    IdUsuarioInserto,
                    FechaInserto,
                    IdUsuarioModifico,
                    FechaModifico
                FROM DispositivosFacturacion
                ORDER BY NombreLogico";

                // An empty table gives an empty list, not null.
                return connection.Query<DispositivoFacturacion>(sql).ToList();
            }
        }


        public DispositivoFacturacion ObtenerPorId(int id)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                var sql = @"
                SELECT 
                    Id,
                    NombreLogico,
                    Serial,
                    EstablecimientoComercial,
                    UbicacionEnEstablecimientoComercial,
                    PuertoComBalanza,
                    TipoLecturaBalanza,
                    BaudRateBalanza,
                    ISNULL(BalanzaActiva, 0) AS BalanzaActiva,
                    IdUsuarioInserto,
                    FechaInserto,
                    IdUsuarioModifico,
                    FechaModifico
                FROM DispositivosFacturacion
                WHERE Id = @Id";

                // Returns null when no row has this Id.
                return connection.QueryFirstOrDefault<DispositivoFacturacion>(sql, new { Id = id });
            }
        }


        public DispositivoFacturacion ObtenerPorNombreEquipo(string nombreEquipo)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                // The equipment name is matched against the Serial column, not NombreLogico.
                var sql = @"
                SELECT 
                    Id,
                    NombreLogico,
                    Serial,
                    EstablecimientoComercial,
                    UbicacionEnEstablecimientoComercial,
                    PuertoComBalanza,
                    TipoLecturaBalanza,
                    BaudRateBalanza,
                    ISNULL(BalanzaActiva, 0) AS BalanzaActiva,
                    IdUsuarioInserto,
                    FechaInserto,
                    IdUsuarioModifico,
                    FechaModifico
                FROM DispositivosFacturacion
                WHERE Serial = @NombreEquipo";

                // If several rows share the Serial, the first is returned; with no ORDER BY, which
                // one that is isn't fixed.
                return connection.QueryFirstOrDefault<DispositivoFacturacion>(sql, new { NombreEquipo = nombreEquipo });
            }
        }


        public bool ExistePorNombreEquipo(string nombreEquipo, int? excluirId = null)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                // When @ExcluirId is NULL every matching row counts; otherwise the row with that
                // Id is skipped, so an update can keep its own Serial without finding itself as a
                // duplicate.
                var sql = @"
                SELECT COUNT(1) 
                FROM DispositivosFacturacion 
                WHERE Serial = @NombreEquipo 
                AND (@ExcluirId IS NULL OR Id != @ExcluirId)";

                // Example: a device with Id 5 and Serial "A" checks with excluirId 5; a count of 0
                // means no other row uses "A", so the result is false.
                var count = connection.ExecuteScalar<int>(sql, new { NombreEquipo = nombreEquipo, ExcluirId = excluirId });
                return count > 0;
            }
        }


        public int Insertar(DispositivoFacturacion dispositivo)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                // Both dates come from the server clock, and IdUsuarioModifico is taken from the
                // object just like IdUsuarioInserto.
                var sql = @"
                INSERT INTO DispositivosFacturacion (
                    NombreLogico,
                    Serial,
                    EstablecimientoComercial,
                    UbicacionEnEstablecimientoComercial,
                    PuertoComBalanza,
                    TipoLecturaBalanza,
                    BaudRateBalanza,
                    BalanzaActiva,
                    IdUsuarioInserto,
                    FechaInserto,
                    IdUsuarioModifico,
                    FechaModifico
                ) VALUES (
                    @NombreLogico,
                    @Serial,
                    @EstablecimientoComercial,
                    @UbicacionEnEstablecimientoComercial,
                    @PuertoComBalanza,
                    @TipoLecturaBalanza,
                    @BaudRateBalanza,
                    @BalanzaActiva,
                    @IdUsuarioInserto,
                    GETDATE(),
                    @IdUsuarioModifico,
                    GETDATE()
                );
                SELECT CAST(SCOPE_IDENTITY() AS INT);";

                // The second statement returns SCOPE_IDENTITY(), the identity created in this
                // batch, cast to int so the new Id comes back from the same call.
                return connection.ExecuteScalar<int>(sql, dispositivo);
            }
        }


        public bool Actualizar(DispositivoFacturacion dispositivo)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                // IdUsuarioInserto and FechaInserto are left as they were; only the modification
                // fields are restamped.
                var sql = @"
                UPDATE DispositivosFacturacion SET
                    NombreLogico = @NombreLogico,
                    Serial = @Serial,
                    EstablecimientoComercial = @EstablecimientoComercial,
                    UbicacionEnEstablecimientoComercial = @UbicacionEnEstablecimientoComercial,
                    PuertoComBalanza = @PuertoComBalanza,
                    TipoLecturaBalanza = @TipoLecturaBalanza,
                    BaudRateBalanza = @BaudRateBalanza,
                    BalanzaActiva = @BalanzaActiva,
                    IdUsuarioModifico = @IdUsuarioModifico,
                    FechaModifico = GETDATE()
                WHERE Id = @Id";

                // The object's Id picks the row; when no row has that Id, 0 rows change and the
                // method returns false.
                var rowsAffected = connection.Execute(sql, dispositivo);
                return rowsAffected > 0;
            }
        }


        public bool Eliminar(int id)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                var sql = "DELETE FROM DispositivosFacturacion WHERE Id = @Id";
                // Returns false when no row had this Id, so deleting twice is reported on the
                // second call rather than throwing.
                var rowsAffected = connection.Execute(sql, new { Id = id });
                return rowsAffected > 0;
            }
        }
    }
}
