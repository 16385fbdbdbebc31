/*
 * Plain property bag with no logic of its own; every value is set and read by calling code.
 */
using System;

namespace FacturacionWindows.Services
{
    public sealed class EstadoPendientesAutomaticos
    {
        public int Cantidad { get; set; }
        public bool CantidadEsParcial { get; set; }
        public int Recuperados { get; set; }
        public string Mensaje { get; set; }
        public string[] Documentos { get; set; }
        public DateTime Revision { get; set; }
    }
}
