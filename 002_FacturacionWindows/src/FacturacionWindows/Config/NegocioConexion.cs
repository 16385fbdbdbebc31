namespace FacturacionWindows.Config
{
    /// <summary>
    /// Un negocio (perfil) de Conexion.json: el servidor y la base de datos a los que se conecta.
    /// </summary>
    public class NegocioConexion
    {
        public string Nombre { get; set; } = "";
        public string Servidor { get; set; } = "";
        public string BaseDatos { get; set; } = ConfiguracionConexion.BASE_DATOS;

        /// <summary>
        /// El nombre del negocio, o el servidor cuando el perfil no tiene nombre (formato antiguo).
        /// </summary>
        public string NombreVisible => string.IsNullOrWhiteSpace(Nombre) ? Servidor : Nombre;
    }
}
