using System;
using FacturacionWindows.Data;

namespace FacturacionWindows.Migrations
{
    /// <summary>
    /// Clase base para implementar migraciones de base de datos.
    /// Proporciona implementaciones por defecto para las propiedades opcionales.
    /// </summary>
    public abstract class MigrationBase : IMigration
    {
        public abstract int Id { get; }
        public abstract string Nombre { get; }
        public virtual string Descripcion => Nombre;
        public virtual DateTime FechaCreacion => DateTime.Now;
        public virtual bool EsCritica => true;
        public virtual bool RequiereBackup => true;
        public abstract string Script { get; }
    }
}
