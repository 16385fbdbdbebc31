/*
 * Small formatting and lookup helpers for a partial static class: they read per-outcome lists of
 * numbers and format counts and units using the CulturaCO culture.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Windows.Forms;
using Newtonsoft.Json;
using FacturacionWindows.Config;
using Logica;
using System.Data.SqlClient;
using Dapper;
using FacturacionWindows.Properties;
using FacturacionWindows.Forms;
using FacturacionWindows.Utilidades;
using Gma.QrCodeNet.Encoding;
using System.Globalization;
using FacturacionWindows.Models;
using System.Threading;

namespace FacturacionWindows.Utilidades
{
    public static partial class TextosConfirmacionNumero
    {
        private static List<int> NumerosDe(Dictionary<DesenlaceHueco, List<int>> porDesenlace, DesenlaceHueco desenlace)
        {
            List<int> numeros;
            // A missing outcome gets a new empty list that is not stored; a list that is found is
            // the dictionary's own, so changes to it are kept.
            return porDesenlace.TryGetValue(desenlace, out numeros) ? numeros : new List<int>();
        }

        private static int Cuantos(Dictionary<DesenlaceHueco, List<int>> porDesenlace, DesenlaceHueco desenlace)
        {
            List<int> numeros;
            return porDesenlace.TryGetValue(desenlace, out numeros) ? numeros.Count : 0;
        }

        private static string Entero(int valor)
        {
            return valor.ToString("N0", CulturaCO);
        }

        public static string Unidades(decimal unidades)
        {
            // Rounds to 3 decimals with the default to-even rule and drops trailing zeros: 1.0005
            // becomes 1.000 and shows as "1", and 4.000 shows as "4".
            return decimal.Round(unidades, 3).ToString("#,##0.###", CulturaCO);
        }


        private enum CausaEnDuda
        {
            SinConexion,
            Timeout,
            RespuestaIlegible,
            SinRegistro,
            Pendiente,
            EdadMinima,
            AceptadoNoComparable,
            ErrorAlConfirmar,
            Otra
        }

        public enum FotoDelResumenF2 { No, SiSeRepite, Siempre }
    }
}
