using System;

namespace FacturacionWindows.Repositories
{
    /// <summary>
    /// Identidad del servidor y de la base de datos a la que apunta la conexión
    /// </summary>
    public sealed class IdentidadBase
    {
        public string Instancia { get; set; }
        public string InstanciaAlterna { get; set; }
        public string Base { get; set; }
        /// <summary>
        /// Null when the server returned no row for the current database in
        /// sys.database_recovery_status.
        /// </summary>
        public Guid? Familia { get; set; }
    }
}
