/*
 * Records waits that an HTTP provider asks for in two ways. One is a deadline per context key,
 * built from the connection's data source, catalog and company, and kept in a shared dictionary
 * guarded by a lock. The other is a mark attached to an exception object through a weak table.
 * Capturar marks a WebException carrying HTTP 429, using the Retry-After value or 60 seconds. Leer
 * finds such a mark through inner exceptions. ExigirEspera throws a marked exception whenever a
 * remaining wait is given, and both recording paths raise waits below 60 seconds to 60.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Net;
using System.Runtime.CompilerServices;
using FacturacionWindows.Utilidades;

namespace FacturacionWindows.Services
{
    internal static class PausaSolicitudesProveedor
    {
        private static readonly ConditionalWeakTable<Exception, Espera> pausas = new ConditionalWeakTable<Exception, Espera>();
        private static readonly Dictionary<string, DateTime> pausasContexto = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);

        internal static string Contexto(string cadena, int empresa)
        {
            var csb = new SqlConnectionStringBuilder(cadena);
            return csb.DataSource + "|" + csb.InitialCatalog + "|" + empresa.ToString(CultureInfo.InvariantCulture);
        }

        internal static void Posponer(string contexto, int segundos, DateTime ahora)
        {
            // An existing later deadline is kept, so a shorter request never shortens a pause; for
            // example, an existing 10:05 and a new 10:02 leave 10:05.
            var hasta = ahora.AddSeconds(Math.Max(60, segundos));
            lock (pausasContexto)
            {
                DateTime existente;
                if (!pausasContexto.TryGetValue(contexto, out existente) || hasta > existente) pausasContexto[contexto] = hasta;
            }
        }

        internal static int? Restante(string contexto, DateTime ahora)
        {
            lock (pausasContexto)
            {
                DateTime hasta;
                if (!pausasContexto.TryGetValue(contexto, out hasta)) return null;
                if (ahora >= hasta)
                {
                    pausasContexto.Remove(contexto);
                    return null;
                }
                // Rounds up so part of a second still counts; 0.2 seconds left returns 1, never 0.
                return (int)Math.Ceiling((hasta - ahora).TotalSeconds);
            }
        }

        internal static void ExigirEspera(int? segundos)
        {
            if (!segundos.HasValue) return;
            var ex = new InvalidOperationException("El proveedor pidió esperar; se conserva la misma venta y cobro.");
            Conservar(ex, segundos.Value);
            throw ex;
        }

        internal static void Conservar(Exception ex, int segundos)
        {
            // GetValue keeps the first mark, so a second call on the same exception does not
            // change its seconds.
            if (ex != null) pausas.GetValue(ex, _ => new Espera { Segundos = Math.Max(60, segundos) });
        }

        internal static void Capturar(WebException ex)
        {
            var marcada = false;
            try
            {
                var resp = ex.Response as HttpWebResponse;
                if (resp == null || (int)resp.StatusCode != 429) return;
                marcada = true;
                var espera = DiagnosticoHttp.Espera(resp.Headers["Retry-After"], DateTimeOffset.UtcNow) ?? 60;
                Conservar(ex, espera);
            }
            catch
            {
                // If reading Retry-After fails after the 429 was confirmed, the exception is still
                // marked with the 60-second minimum.
                if (marcada) Conservar(ex, 60);
            }
        }

        internal static int? Leer(Exception ex)
        {
            // Checks at most eight levels of the chain, outermost first, and returns the first
            // mark found.
            for (var i = 0; ex != null && i < 8; i++, ex = ex.InnerException)
                if (pausas.TryGetValue(ex, out var e)) return e.Segundos;
            return null;
        }

        private sealed class Espera
        {
            internal int Segundos;
        }
    }
}
