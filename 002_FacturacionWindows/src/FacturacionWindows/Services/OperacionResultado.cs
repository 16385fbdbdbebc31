/*
 * Holds the success flag and message that service operations return to callers.
 */
using System.Net.Http;
using FacturacionWindows.Models;
using Newtonsoft.Json;

namespace FacturacionWindows.Services
{
    public class OperacionResultado
    {
        public bool Exito { get; set; }
        public string Mensaje { get; set; }
    }
}
