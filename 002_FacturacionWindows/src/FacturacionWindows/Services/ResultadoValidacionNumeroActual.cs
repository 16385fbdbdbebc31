/*
 * Holds a validation outcome as plain settable properties, with nullable counts left null when
 * unset, and defines an exception that only forwards its message.
 */
using System;

namespace FacturacionWindows.Services
{
    public sealed class ResultadoValidacionNumeroActual
    {
        public bool PuedeContinuar { get; set; }
        public bool PuedeDiferir { get; set; }
        public int? LimiteProveedorSegundos { get; set; }
        public int? Numero { get; set; }
        public int Ocupados { get; set; }
        public string Mensaje { get; set; }
    }

    /// <summary>
    /// Derives from InvalidOperationException, so handlers catching that base type also catch this
    /// one.
    /// </summary>
    public sealed class DiferirVentaException : InvalidOperationException
    {
        public DiferirVentaException(string mensaje) : base(mensaje)
        {
        }
    }
}
