/*
 * Keeps on this machine a fiscal response that could not be written to SQL, and decides later
 * whether a kept copy belongs to the current send. DatosDelEnvio reduces an evidence mark to seven
 * strings: operation Guid, two counters, number, type, date and time. Guardar stores them with
 * their hash and a seal over every field, writing a ".tmp" file first and then moving it over the
 * final name. Leer reads both files, validates them against company, sale and operation, and
 * reconciles them. CompararConDocumento judges a copy against the current mark as Mismo, Otro or
 * Indeterminado, and Quitar deletes both files.
 */
using System;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using FacturacionWindows.Utilidades;
using Logica;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FacturacionWindows.Services
{
    public sealed partial class PendienteNumeroLibreService
    {
        // Respuesta fiscal recibida que no alcanzó a anotarse en SQL: se conserva aquí, bajo la misma operación,
        // y la consulta siguiente la recupera.
        internal static class RespuestaRecibidaSinAnotar
        {
            /// <summary>
            /// Per-user local application data folder; each backup file lives directly in it.
            /// </summary>
            internal static string Carpeta = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Bradavel", "respuestas-sin-anotar");

            /// <summary>
            /// Built from the wait constant, so with 30 minutes it reads "sin_respuesta_30_min";
            /// history entries with this motive count as reopenings.
            /// </summary>
            internal static readonly string MotivoSinRespuesta = "sin_respuesta_" + PendienteNumeroLibreService.MinutosEsperaReenvio + "_min";
            internal const string DetalleSinClasificar = "respuesta recibida sin clasificar";
            /// <summary>
            /// Indexes 0 to 3 here match the cases in ValorDelDocumento and the fields at positions
            /// 3 to 6 of the identity data.
            /// </summary>
            private static readonly string[] CamposDelDocumento = { "number", "type_document_id", "date", "time" };
            /// <summary>
            /// Written for a counter that cannot be trusted; it never parses as a number, so
            /// CompararContador yields SinAcreditar.
            /// </summary>
            private const string ContadorIlegible = "?";

            private static string Hash(string texto)
            {
                // SHA-256 of the UTF-8 text as 64 uppercase hex digits without separators; null
                // hashes like an empty string.
                using (SHA256 sha = SHA256.Create()) return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(texto ?? ""))).Replace("-", "");
            }

            private static string Operacion(JObject marca)
            {
                Guid intento;
                // Only a non-empty Guid in N format counts, returned in N form; anything else
                // gives null.
                return marca == null || !Guid.TryParseExact((string)marca["intento"], "N", out intento) || intento == Guid.Empty ? null : intento.ToString("N");
            }

            /// <summary>
            /// The key is the operation Guid when the mark has one, otherwise the uppercased server
            /// and database; company and sale id are appended. Hashing the key makes the file name
            /// 64 hex digits plus ".json".
            /// </summary>
            private static string Ruta(string cadena, int empresa, int id, JObject marca)
            {
                string operacion = Operacion(marca);
                string clave;
                if (operacion != null) clave = "operacion|" + operacion;
                else
                {
                    SqlConnectionStringBuilder conexion = new SqlConnectionStringBuilder(cadena);
                    clave = "servidor|" + (conexion.DataSource ?? "").ToUpperInvariant() + "|" + (conexion.InitialCatalog ?? "").ToUpperInvariant();
                }
                return Path.Combine(Carpeta, Hash(clave + "|" + empresa.ToString(CultureInfo.InvariantCulture) + "|" + id.ToString(CultureInfo.InvariantCulture)) + ".json");
            }

            private static string Texto(JObject registro, string campo)
            {
                // Only scalar values give text, converted with the invariant culture; objects,
                // arrays, absent fields and JSON null give null.
                JValue valor = registro[campo] as JValue;
                return valor == null || valor.Value == null ? null : Convert.ToString(valor.Value, CultureInfo.InvariantCulture);
            }

            // Datos del envío con los que se reconoce.
            internal static string[] DatosDelEnvio(JObject marca)
            {
                JObject documento = marca["json_enviado"] as JObject;
                Func<string, string> dato = campo =>
                {
                    JValue v = documento == null ? null : documento[campo] as JValue;
                    return v == null ? "" : Convert.ToString(v.Value, CultureInfo.InvariantCulture);
                };
                Func<bool, string> contador = noSalio =>
                {
                    int? total = ContadorAcreditado(marca, noSalio);
                    return total.HasValue ? total.Value.ToString(CultureInfo.InvariantCulture) : ContadorIlegible;
                };
                return new[] { Operacion(marca) ?? "", contador(false), contador(true), dato("number"), dato("type_document_id"), dato("date"), dato("time") };
            }

            internal static string Identidad(JObject marca)
            {
                return marca == null ? null : Hash(string.Join("|", DatosDelEnvio(marca)));
            }

            // Mismo envío, nadie más avanzó entre los dos y ninguna de las dos lecturas podría representar un envío mayor.
            internal static Coincidencia Comparar(JObject marcaActual, string[] datos)
            {
                return CompararConDocumento(marcaActual, datos, null);
            }

            /// <summary>
            /// Malformed data gives Indeterminado, and a different operation gives Otro at once.
            /// Any counter or field that went backwards gives Indeterminado, and any that moved
            /// forward or differs gives Otro. Mismo needs every part accredited. For example, a
            /// backup with reaperturas "1" against a mark that now counts 2 is Otro; against 0 it
            /// is Indeterminado.
            /// </summary>
            internal static Coincidencia CompararConDocumento(JObject marcaActual, string[] datos, JObject documentoFiscal)
            {
                if (marcaActual == null || datos == null || datos.Length != 7 || datos.Any(d => d == null)) return Coincidencia.Indeterminado;
                Dato operacion = CompararOperacion(marcaActual, datos[0]);
                if (operacion == Dato.Distinto) return Coincidencia.Otro;
                Dato[] resultado = {
                    CompararContador(marcaActual, false, datos[1]), CompararContador(marcaActual, true, datos[2]),
                    CompararDelDocumento(marcaActual, 0, datos[3], documentoFiscal), CompararDelDocumento(marcaActual, 1, datos[4], documentoFiscal),
                    CompararDelDocumento(marcaActual, 2, datos[5], documentoFiscal), CompararDelDocumento(marcaActual, 3, datos[6], documentoFiscal)
                };
                // Un retroceso deja el resguardo sin decidir aunque todo lo demás coincida.
                if (resultado.Contains(Dato.Retroceso)) return Coincidencia.Indeterminado;
                if (resultado.Contains(Dato.Distinto)) return Coincidencia.Otro;
                return operacion != Dato.SinAcreditar && !resultado.Contains(Dato.SinAcreditar) ? Coincidencia.Mismo : Coincidencia.Indeterminado;
            }

            private enum Dato { Igual, Distinto, SinAcreditar, Retroceso }

            private static Dato CompararOperacion(JObject marca, string respaldada)
            {
                JToken operacion = marca["intento"];
                // A mark without intento matches only a backup whose operation is also empty.
                if (operacion == null || operacion.Type == JTokenType.Null) return respaldada.Length == 0 ? Dato.Igual : Dato.SinAcreditar;
                Guid intento;
                if (operacion.Type != JTokenType.String || !Guid.TryParseExact((string)operacion, "N", out intento) || intento == Guid.Empty) return Dato.SinAcreditar;
                return intento.ToString("N") == respaldada ? Dato.Igual : Dato.Distinto;
            }

            internal static bool EsFechaEscrita(JToken dato)
            {
                DateTime fecha;
                // Needs the ISO shape, with optional fraction of up to seven digits and an
                // optional Z or offset, and a successful round-trip parse.
                return dato != null && dato.Type == JTokenType.String && Regex.IsMatch((string)dato, @"\A[0-9]{4}-[0-9]{2}-[0-9]{2}T[0-9]{2}:[0-9]{2}:[0-9]{2}(\.[0-9]{1,7})?(Z|[+-][0-9]{2}:[0-9]{2})?\z")
                    && DateTime.TryParse((string)dato, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out fecha);
            }

            /// <summary>
            /// Counts entries whose motive is a string and whose date is written. no_salio counts
            /// for the not-sent side; soporte_nunca_llego and the no-response motive count for the
            /// reopen side. A known motive belonging to the other side is skipped, and anything
            /// else is counted as unreadable. A history that is not an array sets ilegibles to -1.
            /// </summary>
            internal static int EntradasDelHistorial(JObject marca, bool noSalio, out int ilegibles)
            {
                ilegibles = 0;
                JToken token = marca["reaperturas_historial"];
                if (token == null || token.Type == JTokenType.Null) return 0;
                JArray historial = token as JArray;
                if (historial == null) { ilegibles = -1; return 0; }
                int cuenta = 0;
                foreach (JToken entrada in historial)
                {
                    JToken motivoDato = entrada is JObject ? entrada["motivo"] : null;
                    string motivo = motivoDato != null && motivoDato.Type == JTokenType.String && EsFechaEscrita(entrada["fecha"]) ? (string)motivoDato : null;
                    if (motivo == "no_salio") { if (noSalio) cuenta++; }
                    else if (motivo == "soporte_nunca_llego" || motivo == MotivoSinRespuesta) { if (!noSalio) cuenta++; }
                    else ilegibles++;
                }
                return cuenta;
            }

            // null significa que no debe usarse: tipo imposible o que difiere de lo que dice el historial.
            private static int? ContadorAcreditado(JObject marca, bool noSalio)
            {
                int ilegibles;
                int deHistorial = EntradasDelHistorial(marca, noSalio, out ilegibles);
                if (ilegibles < 0) return null;
                JToken campo = marca[noSalio ? "reintentos_no_salio" : "reaperturas"];
                if (campo == null || campo.Type == JTokenType.Null) return deHistorial == 0 && ilegibles == 0 ? 0 : (int?)null;
                object valor = campo.Type == JTokenType.Integer ? ((JValue)campo).Value : null;
                long total;
                if (valor is long) total = (long)valor;
                else if (valor is int) total = (int)valor;
                else return null;
                return total == deHistorial ? deHistorial : (int?)null;
            }

            private static Dato CompararContador(JObject marcaActual, bool noSalio, string respaldado)
            {
                int valorRespaldado;
                int? valorActual = ContadorAcreditado(marcaActual, noSalio);
                // NumberStyles.None rejects signs, spaces and "?", so such a backup value is
                // SinAcreditar.
                if (!valorActual.HasValue || !int.TryParse(respaldado, NumberStyles.None, CultureInfo.InvariantCulture, out valorRespaldado)) return Dato.SinAcreditar;
                // A current count above the backup's means the send advanced (Distinto); a lower
                // one is a Retroceso.
                return valorActual.Value == valorRespaldado ? Dato.Igual : (valorActual.Value > valorRespaldado ? Dato.Distinto : Dato.Retroceso);
            }

            private static string TextoDelDocumento(JToken documento, int campo)
            {
                // A missing or null document, or field, reads as empty text; a non-object document
                // or a field of another type reads as null.
                if (documento == null || documento.Type == JTokenType.Null) return "";
                JObject objeto = documento as JObject;
                if (objeto == null) return null;
                JToken dato = objeto[CamposDelDocumento[campo]];
                if (dato == null || dato.Type == JTokenType.Null) return "";
                return dato.Type == JTokenType.String || dato.Type == JTokenType.Integer ? Convert.ToString(((JValue)dato).Value, CultureInfo.InvariantCulture) : null;
            }

            private static string ValorDelDocumento(string texto, int campo)
            {
                if (texto == null) return null;
                if (texto.Length == 0) return "";
                switch (campo)
                {
                    case 0:
                        int numero;
                        // The number is canonicalised, so "0015" becomes "15"; zero, signs or more
                        // than ten digits give null.
                        return Regex.IsMatch(texto, @"\A[0-9]{1,10}\z") && int.TryParse(texto, NumberStyles.None, CultureInfo.InvariantCulture, out numero) && numero > 0 ? numero.ToString(CultureInfo.InvariantCulture) : null;
                    case 1:
                        int tipoDocumento;
                        // Only document types 1 and 14 are accepted.
                        return Regex.IsMatch(texto, @"\A[0-9]{1,3}\z") && int.TryParse(texto, NumberStyles.None, CultureInfo.InvariantCulture, out tipoDocumento) && (tipoDocumento == 1 || tipoDocumento == 14) ? tipoDocumento.ToString(CultureInfo.InvariantCulture) : null;
                    case 2:
                        DateTime fecha;
                        // Date and time must match their exact formats and are returned as
                        // written.
                        return DateTime.TryParseExact(texto, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out fecha) ? texto : null;
                    default:
                        DateTime hora;
                        return DateTime.TryParseExact(texto, "HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out hora) ? texto : null;
                }
            }

            // El envío firmado manda: un dato que el documento fiscal de este intento contradecía, como el número o el tipo, no acredita nada.
            private static Dato CompararDelDocumento(JObject marca, int campo, string respaldado, JObject documentoFiscal)
            {
                // An exact text match counts as Igual without normalising; otherwise both sides
                // are canonicalised. For example, sent "15" against a backup of "16" is Distinto
                // only if the signed document also says 15, and otherwise SinAcreditar.
                string actual = TextoDelDocumento(marca["json_enviado"], campo);
                if (actual == null) return Dato.SinAcreditar;
                if (actual == respaldado) return Dato.Igual;
                string valorActual = ValorDelDocumento(actual, campo), valorRespaldado = ValorDelDocumento(respaldado, campo);
                // An empty current value, meaning nothing was sent, cannot accredit a difference.
                if (valorActual == null || valorRespaldado == null || valorActual.Length == 0) return Dato.SinAcreditar;
                if (valorActual == valorRespaldado) return Dato.Igual;
                return ValorDelDocumento(TextoDelDocumento(documentoFiscal, campo), campo) == valorActual ? Dato.Distinto : Dato.SinAcreditar;
            }

            // El documento que firma este intento, para que un envío mal leído no mande sobre el.
            internal static JObject DocumentoFiscal(string json)
            {
                // A null or unreadable JSON gives null, which leaves field differences
                // unaccredited.
                try { return ReglasRecuperacionBorrador.LeerEstricto(json ?? ""); } catch (InvalidOperationException) { return null; }
            }

            internal enum Coincidencia { Mismo, Otro, Indeterminado }

            // Sello propio: un resguardo manipulado o a medio escribir no puede servir de excusa para saltarse la reapertura.
            private static readonly string[] CamposDelRegistro = { "v", "operacion", "reaperturas", "reintentos", "numero", "tipo", "fecha", "hora", "empresa", "id", "codigo", "detalle", "identidad", "utc" };

            private static string Sello(JObject registro)
            {
                // Hashes one "field=value" line per field joined by newlines; an absent field
                // contributes "field=" with nothing after it.
                return Hash(string.Join("\n", CamposDelRegistro.Select(campo => campo + "=" + Texto(registro, campo))));
            }

            /// <summary>
            /// True when the final file was published, and also when a complete ".tmp" was written
            /// but could not be moved, since Leer picks that up later. False when the mark cannot
            /// be read or writing failed first.
            /// </summary>
            internal static bool Guardar(string cadena, int empresa, int id, string evidenciaEnvio, string codigo, string detalle)
            {
                string temporal = null;
                try
                {
                    JObject marca = RecuperacionBorradorService.LeerEvidencia(evidenciaEnvio);
                    if (marca == null) return false;
                    string[] datos = DatosDelEnvio(marca);
                    JObject registro = new JObject();
                    registro["v"] = "2"; registro["operacion"] = datos[0]; registro["reaperturas"] = datos[1];
                    registro["reintentos"] = datos[2];
                    registro["numero"] = datos[3]; registro["tipo"] = datos[4]; registro["fecha"] = datos[5]; registro["hora"] = datos[6];
                    registro["empresa"] = empresa.ToString(CultureInfo.InvariantCulture); registro["id"] = id.ToString(CultureInfo.InvariantCulture);
                    registro["codigo"] = codigo; registro["detalle"] = detalle;
                    registro["identidad"] = Hash(string.Join("|", datos));
                    registro["utc"] = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture); registro["sello"] = Sello(registro);
                    // UTF-8 without a byte-order mark.
                    byte[] buffer = new UTF8Encoding(false).GetBytes(registro.ToString(Formatting.None));
                    Directory.CreateDirectory(Carpeta);
                    string destino = Ruta(cadena, empresa, id, marca);
                    // WriteThrough and Flush(true) push the bytes to disk before the rename, so a
                    // published file is never partial.
                    using (FileStream stream = new FileStream(destino + ".tmp", FileMode.Create, FileAccess.Write, FileShare.None, 4096, FileOptions.WriteThrough))
                    {
                        stream.Write(buffer, 0, buffer.Length); stream.Flush(true);
                    }
                    // Set only after the temporary file is closed, so the catch knows whether a
                    // complete copy exists.
                    temporal = destino + ".tmp";
                    // Replace swaps in the new content over an existing final file; otherwise Move
                    // publishes it.
                    if (File.Exists(destino)) File.Replace(temporal, destino, null); else File.Move(temporal, destino);
                    return true;
                }
                catch (Exception ex)
                {
                    // Fallar en silencio dejaría el cierre reservado sin una pista de por qué.
                    LogBradavel.Escribir("WARN", "Respaldo local de la respuesta fiscal Id " + id + (temporal != null ? ": quedó en el temporal, no se pudo publicar (" : ": no se pudo guardar (") + ex.GetType().Name + ").");
                    return temporal != null;
                }
            }

            internal sealed class Entrada { internal string Codigo, Identidad, Detalle; internal string[] Datos; }

            // No existir no es un problema; no leerse, sí: anotar una aceptación a ciegas escondería un rechazo o un error.
            private static bool Abrir(string archivo, out string texto)
            {
                try { texto = File.ReadAllText(archivo, Encoding.UTF8); return true; }
                catch (FileNotFoundException) { texto = null; return false; }
                catch (DirectoryNotFoundException) { texto = null; return false; }
            }

            private static Entrada Interpretar(string texto, int empresa, int id, JObject marca)
            {
                JObject registro;
                try
                {
                    // DateParseHandling.None keeps "utc" as its original string, so the seal is
                    // recomputed on the same text that was written.
                    using (JsonTextReader reader = new JsonTextReader(new StringReader(texto)) { DateParseHandling = DateParseHandling.None })
                        registro = JObject.Load(reader);
                }
                catch (JsonException ex) { throw new InvalidDataException("El respaldo local de la respuesta fiscal está incompleto o ilegible; se conserva para revisión.", ex); }
                string codigo = Texto(registro, "codigo"), detalle = Texto(registro, "detalle"), identidad = Texto(registro, "identidad");
                // The seal, the identity hash over the seven stored strings, and the code and
                // detail shapes must all hold. The stored company, sale and operation must match
                // this mark, or an InvalidDataException keeps the file for review.
                bool valido = Texto(registro, "sello") == Sello(registro)
                    && identidad == Hash(string.Join("|", new[] { Texto(registro, "operacion"), Texto(registro, "reaperturas"), Texto(registro, "reintentos"), Texto(registro, "numero"), Texto(registro, "tipo"), Texto(registro, "fecha"), Texto(registro, "hora") }))
                    && Regex.IsMatch(codigo ?? "", @"\A([0-9A-Za-z]{1,10}|sin código)\z")
                    && (detalle == DetalleSinClasificar || detalle == "aceptación sin registrar" || detalle == "envío sin aceptación")
                    && Texto(registro, "empresa") == empresa.ToString(CultureInfo.InvariantCulture) && Texto(registro, "id") == id.ToString(CultureInfo.InvariantCulture)
                    && Texto(registro, "operacion") == (Operacion(marca) ?? "");
                if (!valido) throw new InvalidDataException("El respaldo local de la respuesta fiscal no es válido; se conserva para revisión.");
                return new Entrada { Codigo = codigo, Identidad = identidad, Detalle = detalle, Datos = new[] { Texto(registro, "operacion"), Texto(registro, "reaperturas"), Texto(registro, "reintentos"), Texto(registro, "numero"), Texto(registro, "tipo"), Texto(registro, "fecha"), Texto(registro, "hora") } };
            }

            internal static Entrada Leer(string cadena, int empresa, int id, JObject marca)
            {
                // Both the final and the temporary file are read; absence of both returns null.
                string archivo = Ruta(cadena, empresa, id, marca), temporal = archivo + ".tmp", textoFinal, textoTemporal;
                bool hayFinal = Abrir(archivo, out textoFinal), hayTemporal = Abrir(temporal, out textoTemporal);
                if (!hayFinal && !hayTemporal) return null;
                Entrada definitivo = hayFinal ? Interpretar(textoFinal, empresa, id, marca) : null;
                Entrada otro = hayTemporal ? Interpretar(textoTemporal, empresa, id, marca) : null;
                // Two copies that disagree on identity both stay in place and the read fails.
                if (definitivo != null && otro != null && definitivo.Identidad != otro.Identidad)
                    throw new InvalidDataException("Hay dos respaldos locales contradictorios de la respuesta fiscal; se conservan para revisión.");
                if (hayTemporal)
                {
                    // A leftover temporary file is deleted when a final exists, or promoted to the
                    // final name otherwise; if that fails it is only logged.
                    try { if (hayFinal) File.Delete(temporal); else File.Move(temporal, archivo); }
                    catch (Exception ex) { LogBradavel.Escribir("WARN", "Respaldo local de la respuesta fiscal Id " + id + ": sigue en el temporal (" + ex.GetType().Name + ")."); }
                }
                // The final copy wins when both exist.
                return definitivo ?? otro;
            }

            internal static void Quitar(string cadena, int empresa, int id, JObject marca)
            {
                try
                {
                    // Deletes the final and the temporary file; failures are logged and never
                    // thrown.
                    string archivo = Ruta(cadena, empresa, id, marca);
                    if (File.Exists(archivo)) File.Delete(archivo);
                    if (File.Exists(archivo + ".tmp")) File.Delete(archivo + ".tmp");
                }
                catch (Exception ex) { LogBradavel.Escribir("WARN", "Respaldo local de la respuesta fiscal Id " + id + ": no se pudo retirar (" + ex.GetType().Name + ")."); }
            }

            // Solo con un respaldo legible en su sitio; si no se puede leer, se conserva.
            internal static void QuitarDeOperacion(string cadena, int empresa, int id, JObject marca)
            {
                // Deletes only when Leer returns a valid copy; an unreadable or contradictory
                // backup throws inside, is logged and stays on disk.
                try { if (Leer(cadena, empresa, id, marca) != null) Quitar(cadena, empresa, id, marca); }
                catch (Exception ex) { LogBradavel.Escribir("WARN", "Respaldo local de la respuesta fiscal Id " + id + ": no se retiró al cerrar la aceptación (" + ex.GetType().Name + "); se conserva."); }
            }
        }
    }
}
