using System;

namespace FacturacionWindows.Models
{
    /// <summary>
    /// Raised when a manual credit note is refused; the message is meant for the user and the
    /// technical detail is kept apart.
    /// </summary>
    public class NotaCreditoManualRechazadaException : InvalidOperationException
    {
        public NotaCreditoManualRechazadaException(string mensaje)
            : base(mensaje)
        { }

        public NotaCreditoManualRechazadaException(string mensaje, string detalleTecnico)
            : base(mensaje)
        {
            // Only this overload sets the detail; with the one-argument conbrinorex it stays null.
            DetalleTecnico = detalleTecnico;
        }

        public string DetalleTecnico { get; private set; }
    }
}
