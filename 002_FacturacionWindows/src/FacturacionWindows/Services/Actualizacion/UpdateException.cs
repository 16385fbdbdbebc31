/*
 * An exception raised by the update process that carries the server's response code, so callers
 * can branch on Codigo instead of parsing the message.
 */
using System;
using FacturacionWindows.Models.Actualizacion;

namespace FacturacionWindows.Services.Actualizacion
{
    /// <summary>
    /// Excepción de actualización con código específico de respuesta del servidor
    /// </summary>
    public class UpdateException : Exception
    {
        /// <summary>
        /// Set only by the constructors and read-only afterwards. Both overloads require a code,
        /// and the second also keeps the underlying exception.
        /// </summary>
        public UpdateResponseCode Codigo { get; }

        public UpdateException(string message, UpdateResponseCode codigo) : base(message)
        {
            Codigo = codigo;
        }

        public UpdateException(string message, UpdateResponseCode codigo, Exception innerException) : base(message, innerException)
        {
            Codigo = codigo;
        }
    }
}
