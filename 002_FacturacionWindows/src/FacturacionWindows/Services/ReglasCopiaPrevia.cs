using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Text;
using FacturacionWindows.Repositories;

namespace FacturacionWindows.Services
{
    /// <summary>
    /// Where an attempt ran and whether it ended in a serious error.
    /// </summary>
    internal sealed class UbicacionIntento
    {
        internal bool EnEsteEquipo;
        internal string Servidor;
        internal bool Grave;
    }

    // Reglas puras de la copia previa: interpretan las respuestas de SQL Server sin tocar la base.
    internal static class ReglasCopiaPrevia
    {
        internal const string PREFIJO = "PRE_ACTUALIZACION_";

        // Prefijo del identificador de cada copia previa propia.
        internal const string PREFIJO_IDENTIFICADOR = "BradavelPre-";

        // Etiqueta derivada de la base, la instancia y la familia: el nombre de la base
        // saneado, seguido de un resumen de las tres.
        internal static string Marca(IdentidadBase identidad)
        {
            // Replaces characters outside the allowed set with underscores and caps the result at
            // 40 characters.
            string nombre = Regex.Replace(identidad.Base ?? "", "[^A-Za-z0-9_-]", "_");
            if (nombre.Length > 40) nombre = nombre.Substring(0, 40);
            // Instance and database are uppercased, so the label does not change with letter case;
            // a missing family gives a fixed text.
            string firma = (identidad.Instancia ?? "").ToUpperInvariant() + "|" + (identidad.Base ?? "").ToUpperInvariant()
                + "|" + (identidad.Familia.HasValue ? identidad.Familia.Value.ToString("N")
                                                    : "sin-familia");
            using (SHA256 sha = new SHA256CryptoServiceProvider())
            {
                byte[] h = sha.ComputeHash(Encoding.UTF8.GetBytes(firma));
                // Keeps the first 5 hash bytes, i.e. 10 lowercase hex characters after the
                // underscore.
                return nombre + "_" + BitConverter.ToString(h, 0, 5).Replace("-", "").ToLowerInvariant();
            }
        }

        internal static string NuevoIdentificador()
        {
            return PREFIJO_IDENTIFICADOR + Guid.NewGuid().ToString("N");
        }

        // Es la misma base solo si coinciden el nombre, la instancia (o su alterna) y,
        // cuando se conoce, la familia.
        internal static bool MismaBase(ConjuntoBackup conjunto, IdentidadBase identidad)
        {
            if (conjunto == null || identidad == null) return false;

            if (!string.Equals(conjunto.Base, identidad.Base, StringComparison.OrdinalIgnoreCase))
                return false;

            // A set with no recorded instance never matches, even when the database name does.
            bool instancia = !string.IsNullOrEmpty(conjunto.Instancia)
                && (string.Equals(conjunto.Instancia, identidad.Instancia, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(conjunto.Instancia, identidad.InstanciaAlterna, StringComparison.OrdinalIgnoreCase));
            if (!instancia) return false;

            // Without a known family the name and instance suffice; with one, the set must carry
            // the same family.
            return !identidad.Familia.HasValue
                || (conjunto.Familia.HasValue && conjunto.Familia.Value == identidad.Familia.Value);
        }

        // Una copia de base de datos, terminada, sin señales de daño y con el conjunto informado.
        internal static bool EsCopiaCompleta(ConjuntoBackup conjunto)
        {
            return conjunto != null
                && conjunto.Tipo == 1
                && !conjunto.Incompleto
                && !conjunto.Danado
                && conjunto.Conjunto.HasValue;
        }

        internal static EstadoArchivoBackup EstadoDe(LecturaEncabezado lectura, IdentidadBase identidad)
        {
            if (lectura == null || lectura.Respuesta == null)
                return EstadoArchivoBackup.Desconocido;

            RespuestaSqlBackup r = lectura.Respuesta;
            if (!r.Exito)
            {
                // Only a reply that finished and carried error numbers is interpreted; anything
                // else stays unknown.
                bool comprendida = !r.TiempoAgotado && !r.ConexionPerdida && r.Numeros != null;
                // File-not-found counts only with error 3201 plus system error 2 or 3; other
                // failures remain unknown.
                bool sinBackup = comprendida && r.Numeros.Contains(3201)
                    && (r.ErrorSistema == 2 || r.ErrorSistema == 3);
                return sinBackup ? EstadoArchivoBackup.NoExiste : EstadoArchivoBackup.Desconocido;
            }

            List<ConjuntoBackup> conjuntos = lectura.Conjuntos;
            if (conjuntos == null || conjuntos.Count == 0)
                return EstadoArchivoBackup.Desconocido;

            // A single interrupted set is reported as incomplete before any identity check.
            if (conjuntos.Count == 1 && conjuntos[0].Incompleto)
                return EstadoArchivoBackup.Incompleto;

            // Solo un único conjunto completo de la misma base se da por válido;
            // lo demás queda sin confirmar.
            bool confirmado = conjuntos.Count == 1 && identidad != null
                && identidad.Familia.HasValue && EsCopiaCompleta(conjuntos[0])
                && MismaBase(conjuntos[0], identidad);
            // Several sets, an unknown family or another database's copy all end as not confirmed,
            // never as valid.
            return confirmado ? EstadoArchivoBackup.Valido : EstadoArchivoBackup.NoConfirmado;
        }

        // El archivo no se pudo abrir porque otro proceso lo mantiene abierto (error de sistema 32).
        internal static bool EnUso(LecturaEncabezado lectura)
        {
            return lectura != null && lectura.Respuesta != null
                && !lectura.Respuesta.Exito
                && lectura.Respuesta.Numeros != null && lectura.Respuesta.Numeros.Contains(3201)
                && lectura.Respuesta.ErrorSistema == 32;
        }

        // Números que aparecen al leer un archivo que no es una copia utilizable.
        private static readonly int[] ErroresDeArchivoQueNoEsCopia = new int[] { 3254, 3241, 3242 };

        // El archivo se abrió, pero no era una copia utilizable.
        internal static bool ArchivoVistoSinSerCopia(LecturaEncabezado lectura)
        {
            // A successful read or a missing reply is never treated as a file that is not a copy.
            if (lectura == null || lectura.Respuesta == null || lectura.Respuesta.Exito) return false;
            RespuestaSqlBackup r = lectura.Respuesta;
            if (r.TiempoAgotado || r.ConexionPerdida || r.Numeros == null) return false;
            // 3201 means the file could not be opened, so it was not seen at all.
            if (r.Numeros.Contains(3201)) return false;
            return r.Numeros.Any(n => Array.IndexOf(ErroresDeArchivoQueNoEsCopia, n) >= 0);
        }

        // Clases de error de SQL Server que se tratan como graves.
        private const int CLASE_ERROR_INTERNO_DESDE = 20;

        internal static readonly int[] ErroresDeContenidoDanado = new int[] { 3189 };

        // Comprueba el contenido de una copia ya encontrada. Cuando no se reconoce ningún
        // número, no se afirma que la copia esté dañada.
        internal static EstadoComprobacionBackup ComprobacionDe(RespuestaSqlBackup respuesta)
        {
            // Only a success counts as valid; cuts, serious classes and unrecognised numbers all
            // stay unknown.
            if (respuesta == null) return EstadoComprobacionBackup.Desconocida;
            if (respuesta.Exito) return EstadoComprobacionBackup.Valida;

            if (respuesta.TiempoAgotado || respuesta.ConexionPerdida) return EstadoComprobacionBackup.Desconocida;
            // Serious-class errors describe the server or connection, not the copy, so they do not
            // judge its content.
            if (respuesta.ClaseMaxima >= CLASE_ERROR_INTERNO_DESDE) return EstadoComprobacionBackup.Desconocida;

            if (respuesta.Numeros == null || respuesta.Numeros.Length == 0)
                return EstadoComprobacionBackup.Desconocida;

            // El 3013 se ignora; cualquier otro número fuera de la lista deja la copia sin juzgar.
            bool reconocido = false;
            foreach (int numero in respuesta.Numeros)
            {
                if (numero == 3013) continue;
                // A single unlisted number is enough to leave the copy unjudged, even alongside
                // 3189.
                if (Array.IndexOf(ErroresDeContenidoDanado, numero) < 0)
                    return EstadoComprobacionBackup.Desconocida;
                reconocido = true;
            }
            // A reply holding only 3013 recognises nothing and so stays unknown.
            return reconocido ? EstadoComprobacionBackup.Incoherente : EstadoComprobacionBackup.Desconocida;
        }

        // Un error de clase 20 o más, o un corte de conexión.
        internal static bool EsGrave(RespuestaSqlBackup respuesta)
        {
            return respuesta != null && !respuesta.Exito
                && (respuesta.ConexionPerdida || respuesta.ClaseMaxima >= CLASE_ERROR_INTERNO_DESDE);
        }

        // La misma regla sobre una excepción: alguna SqlException de la cadena con clase 20 o más.
        internal static bool EsGrave(Exception ex)
        {
            // Walks the whole inner-exception chain, checking the exception's class and every
            // error it carries.
            for (Exception actual = ex; actual != null; actual = actual.InnerException)
            {
                var sql = actual as System.Data.SqlClient.SqlException;
                if (sql == null) continue;
                if (sql.Class >= CLASE_ERROR_INTERNO_DESDE) return true;
                foreach (System.Data.SqlClient.SqlError error in sql.Errors)
                    if (error.Class >= CLASE_ERROR_INTERNO_DESDE) return true;
            }
            return false;
        }

        // Corte sin respuesta: tiempo agotado o conexión perdida.
        internal static bool SinRespuesta(RespuestaSqlBackup respuesta)
        {
            return respuesta != null && !respuesta.Exito
                && (respuesta.TiempoAgotado || respuesta.ConexionPerdida);
        }

        // Si SQL Server está ejecutando copias en otras sesiones.
        internal static EstadoActividadBackup ActividadDe(LecturaActividad lectura)
        {
            // An unread result is unknown, never free.
            if (lectura == null || !lectura.Leida) return EstadoActividadBackup.Desconocida;

            // Solo cuenta si la lectura pudo ver otras sesiones y encontró solicitudes suyas.
            bool verPropias = lectura.VerEstado == 1
                || (lectura.VersionMayor >= 16 && lectura.VerRendimiento == 1);
            // Without permission to see other sessions, or with none of their requests visible,
            // zero copies does not prove the server is free.
            if (!verPropias || lectura.SolicitudesDeOtrasSesiones <= 0)
                return EstadoActividadBackup.Desconocida;

            return lectura.CopiasDeOtrasSesiones > 0
                ? EstadoActividadBackup.Ocupada
                : EstadoActividadBackup.Libre;
        }
    }
}
