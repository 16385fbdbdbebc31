/*
 * Per-tenant identity passed with every usage record; the SQL store is created only when a
 * connection string is supplied, otherwise Sql stays null.
 */
namespace FacturacionWindows.Services.Uso
{
    internal sealed class UsageContext
    {
        internal readonly string Scope, Nit, Name;
        internal readonly UsageSqlStore Sql;

        internal UsageContext(string scope, string nit, string name, string connectionString = null, int companyId = 0)
        {
            Scope = scope;
            Nit = nit;
            Name = name;
            if (connectionString != null) Sql = new UsageSqlStore(connectionString, companyId, nit);
        }
    }
}
