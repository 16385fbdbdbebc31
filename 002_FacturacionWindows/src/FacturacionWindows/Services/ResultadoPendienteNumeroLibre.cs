/*
 * Carries a result's flags, message and optional limit in seconds; only code in this assembly can
 * set them, while outside callers just read.
 */
namespace FacturacionWindows.Services
{
    public sealed class ResultadoPendienteNumeroLibre
    {
        public bool Aceptada { get; internal set; }
        public bool Completada { get; internal set; }
        public bool EnvioRealizado { get; internal set; }
        public bool RequiereCorreccion { get; internal set; }
        public string Mensaje { get; internal set; }
        /// <summary>
        /// Stays null unless set, and is hidden from callers outside the assembly.
        /// </summary>
        internal int? LimiteProveedorSegundos { get; set; }
    }
}
