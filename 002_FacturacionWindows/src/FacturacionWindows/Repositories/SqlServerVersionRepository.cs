/*
 * Reads and records application versions in the dbo.Versiones table through SqlClient. The
 * connection string comes from the caller or from AppConfig, and each method opens its own
 * connection, runs one command and disposes both.
 */
using FacturacionWindows.Infrastructure.Configuration;
using System;
using System.Data.SqlClient;

namespace FacturacionWindows.Repositories
{
    public class SqlServerVersionRepository : IVersionRepository
    {
        private readonly string _connectionString;

        public SqlServerVersionRepository()
        {
            _connectionString = AppConfig.GetConnectionString();
        }

        public SqlServerVersionRepository(string connectionString)
        {
            // A null string fails here rather than at the first query; an empty string is not
            // checked.
            _connectionString = connectionString ?? throw new ArgumentNullException(nameof(connectionString));
        }

        public string ObtenerUltimaVersion()
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                connection.Open();
                // Highest Id first picks the newest inserted row. An empty table gives null, while
                // a NULL Version gives DBNull, whose ToString returns an empty string.
                using (var cmd = new SqlCommand("SELECT TOP 1 Version FROM dbo.Versiones ORDER BY Id DESC", connection))
                {
                    var result = cmd.ExecuteScalar();
                    return result != null ? result.ToString() : null;
                }
            }
        }

        public bool RegistrarNuevaVersion(string version)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                connection.Open();
                using (var cmd = new SqlCommand(@"
                INSERT INTO dbo.Versiones (Pagina, Funcionalidad, Fecha, Version, Visible)
                VALUES ('Sistema', 'Actualización automática', GETDATE(), @Version, 0)", connection))
                {
                    cmd.Parameters.AddWithValue("@Version", version);
                    int rows = cmd.ExecuteNonQuery();
                    // Reports true when the single-row insert took effect; the row is stored with
                    // Visible set to 0.
                    return rows > 0;
                }
            }
        }
    }
}
