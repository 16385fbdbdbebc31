using System;

namespace FacturacionWindows.Utilidades
{
    /// <summary>
    /// El servicio de correo pidió esperar (HTTP 429) y la espera sigue vigente: el correo no se
    /// intentó. El mensaje es el texto que ve el usuario.
    /// </summary>
    public class CorreoSoenacEnEsperaException : Exception
    {
        public int Segundos { get; private set; }

        public CorreoSoenacEnEsperaException(int segundos)
            : base("El servicio de correo pidió esperar. La factura sigue aceptada. Intente de nuevo en " + segundos + " segundos.")
        {
            Segundos = segundos;
        }
    }
}
