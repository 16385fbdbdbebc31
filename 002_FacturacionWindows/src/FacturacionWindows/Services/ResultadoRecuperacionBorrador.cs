/*
 * Mutable data holder with no logic; its strings and promotion result stay null and the flag false
 * until assigned.
 */
using FacturacionWindows.Models;

namespace FacturacionWindows.Services
{
    public sealed class ResultadoRecuperacionBorrador
    {
        public string Mensaje { get; set; }
        public string Detalle { get; set; }
        public bool EnvioIntentado { get; set; }
        public ResultadoPromocionBorrador Promocion { get; set; }
    }
}
