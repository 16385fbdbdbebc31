using System;

namespace FacturacionWindows.Data
{
    /// <summary>
    /// Una migración de la base de datos; DatabaseMigrator las descubre por reflexión.
    /// </summary>
    public interface IMigration
    {
        int Id { get; }
        string Nombre { get; }
        string Descripcion { get; }
        DateTime FechaCreacion { get; }
        bool EsCritica { get; }
        bool RequiereBackup { get; }
        string Script { get; }
    }
}
