using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using FacturacionWindows.Infrastructure.Configuration;
using FacturacionWindows.Models;
using Logica;
using Dapper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FacturacionWindows.Utilidades
{
    /// <summary>
    /// Consulta la bandeja de respuestas (/logs) del proveedor SOENAC para un documento y clasifica lo que respondió.
    /// Solo lee; no firma, no envía y no guarda nada.
    /// </summary>
    public static class ConsultaLogsSoenac
    {
        /// <summary>
        /// The prefix and number are appended directly with no separator. For example, "FE" and
        /// "15" end the path in "FE15".
        /// </summary>
        public static readonly string URL_LOGS = (System.Configuration.ConfigurationManager.AppSettings["SoenacUrl"] ?? "https://dacn.apifacturacionelectronica.xyz") + "/api/ubl2.1/logs/";

        /// <summary>
        /// Tiempo máximo que se espera para confirmar que hay algo escuchando en el servidor antes de
        /// hacer la consulta.
        /// </summary>
        public const int MILISEGUNDOS_PRECHEQUEO_TCP = 3000;

        /// <summary>
        /// Tiempo máximo que se espera para saber si Windows usa un proxy para el servidor de facturación
        /// cuando el chequeo de arriba no pudo conectar directo. Se acota para no colgar la pantalla.
        /// </summary>
        public const int MILISEGUNDOS_DETECCION_PROXY = 2000;

        public const int MILISEGUNDOS_TIMEOUT = 15000;

        /// <summary>
        /// The same fixed body goes with every query, whatever the document.
        /// </summary>
        private const string CUERPO_PETICION = "{\"environment\":{\"type_environment_id\":1}}";

        /// <summary>
        /// Una respuesta cruda de la bandeja: el código HTTP, las entradas leídas, los primeros 300 caracteres
        /// del cuerpo y lo que tardó la consulta.
        /// </summary>
        public class RespuestaLogsCruda
        {
            public int CodigoHttp { get; set; }
            public List<RespuestaSoenacModel> Entradas { get; set; }
            public string Cuerpo300 { get; set; }
            /// <summary>ms que tardó la consulta HTTP.</summary>
            public long Milisegundos { get; set; }
        }

        /// <summary>
        /// Mismo flujo que <see cref="ConsultarLogsSoenac"/> pero devolviendo la respuesta sin clasificar nada.
        /// No se guarda nada y no se toca ningún estado ni campo de negocio.
        /// </summary>
        public static RespuestaLogsCruda ConsultarLogsCrudo(string prefijo, string numero,
                                                            int timeoutMilisegundos = MILISEGUNDOS_TIMEOUT)
        {
            using (var seguimiento = DiagnosticoHttp.Iniciar(OperacionHttpFiscal.ConsultarDocumento))
            {
                Stopwatch stopwatch = Stopwatch.StartNew();

                int codigoHttp;
                string cuerpo = PedirLogs(prefijo, numero, timeoutMilisegundos, out codigoHttp, seguimiento);

                seguimiento.Etapa(EtapaHttpFiscal.InterpretarRespuesta);

                List<RespuestaSoenacModel> entradas;
                try
                {
                    entradas = LeerEntradas(cuerpo);
                }
                catch (JsonException exJson)
                {
                    // Se deja en el log el mensaje y el inicio del cuerpo para poder ver qué respondió el proveedor.
                    seguimiento.Error(exJson);
                    Diagnostico.Error(exJson, EventoFiscal.RespuestaInterpretada);
                    LogBradavel.Escribir("WARN", string.Format(
                        "ConsultarLogsCrudo: {0} devolvió un JSON que no se pudo leer (HTTP {1}): {2} | cuerpo={3}",
                        ((prefijo ?? "").Trim() + (numero ?? "").Trim()), codigoHttp.ToString(CultureInfo.InvariantCulture),
                        DiagnosticoReserva.Sanear(exJson.Message), DiagnosticoReserva.Sanear(Recortar(cuerpo, 300))));
                    // The error is logged with the start of the body and then rethrown, so callers
                    // of the raw query receive the JsonException.
                    throw;
                }

                stopwatch.Stop();

                // This call passes no prefix, number or sent JSON. The filter therefore keeps only
                // the entries that lack is_valid and cannot add this shipment's rejections.
                if (entradas != null && entradas.Exists(e => e == null || !e.is_valid.HasValue))
                    RegistrarPendienteCompleto((prefijo ?? "").Trim() + (numero ?? "").Trim(), cuerpo, "cruda", "entrada sin is_valid");

                return new RespuestaLogsCruda
                {
                    CodigoHttp = codigoHttp,
                    Entradas = entradas,
                    Cuerpo300 = Recortar(cuerpo, 300),
                    Milisegundos = stopwatch.ElapsedMilliseconds
                };
            }
        }

        /// <summary>
        /// Consulta la bandeja y clasifica lo que respondió comparándolo con el JSON enviado.
        /// Sin respuesta HTTP del proveedor el resultado es <see cref="EstadoLogs.Timeout"/> o
        /// <see cref="EstadoLogs.SinConexion"/>; una respuesta HTTP de error queda como
        /// <see cref="EstadoLogs.RespuestaIlegible"/> con el inicio del cuerpo. No guarda nada ni muestra mensajes;
        /// solo escribe el resultado en el log. <paramref name="timeoutMilisegundos"/> permite acortar la espera
        /// en una segunda consulta.
        /// </summary>
        public static ResultadoLogs ConsultarLogsSoenac(string prefijo, int numero, string jsonEnviado, int timeoutMilisegundos = MILISEGUNDOS_TIMEOUT)
        {
            using (var seguimiento = DiagnosticoHttp.Iniciar(OperacionHttpFiscal.ConsultarDocumento))
            {
                // Invariant culture keeps the number free of group separators, so it builds the
                // same document text everywhere.
                string numeroTexto = numero.ToString(CultureInfo.InvariantCulture);
                string documento = (prefijo ?? "").Trim() + numeroTexto;
                Stopwatch stopwatch = Stopwatch.StartNew();

                ResultadoLogs resultado;
                string cuerpoHttp = null;
                try
                {
                    int codigoHttp;
                    string cuerpo = PedirLogs(prefijo, numeroTexto, timeoutMilisegundos, out codigoHttp, seguimiento);
                    // The body is kept for the Pendiente evidence further down. It stays null if
                    // the request failed, but Pendiente only comes from interpreting a body that
                    // was received.
                    cuerpoHttp = cuerpo;
                    resultado = InterpretarCuerpoConSeguimiento(codigoHttp, cuerpo, prefijo, numero, jsonEnviado, seguimiento);
                }
                catch (WebException exWeb)
                {
                    // Sin respuesta legible del proveedor no hay nada que clasificar.
                    resultado = DesdeWebException(exWeb, documento);
                }
                catch (IOException exIO)
                {
                    // La conexión se cae a la mitad de la lectura: sin la respuesta completa no hay evidencia,
                    // así que no se clasifica por adivinación y queda como Timeout.
                    resultado = new ResultadoLogs { Estado = EstadoLogs.Timeout, Documento = documento, EstadoWeb = "",
                                                    Motivo = "lectura de la respuesta cortada: " + exIO.Message };
                }
                catch (Exception ex)
                {
                    // Cualquier otro problema local: el resultado es indeterminado y se deja en el log.
                    resultado = new ResultadoLogs { Estado = EstadoLogs.RespuestaIlegible, Documento = documento, EstadoWeb = "",
                                                    Motivo = ex.GetType().Name + ": " + ex.Message };
                    LogBradavel.Escribir("ERROR", "ConsultaLogsSoenac: error inesperado consultando " + documento + ": " + ex);
                }

                stopwatch.Stop();
                // The time covers the whole flow: the token query, the TCP pre-check, proxy
                // detection, the request and the classification.
                resultado.Milisegundos = stopwatch.ElapsedMilliseconds;

                LogBradavel.Escribir("INFO", "ConsultaLogsSoenac: " + documento + " -> " + resultado.Estado
                    + " | http=" + resultado.CodigoHttp.ToString(CultureInfo.InvariantCulture)
                    + " | web=" + resultado.EstadoWeb
                    + " | entradas=" + resultado.CantidadEntradas.ToString(CultureInfo.InvariantCulture)
                    + " | " + resultado.Milisegundos.ToString(CultureInfo.InvariantCulture) + " ms"
                    + (string.IsNullOrEmpty(resultado.Motivo) ? "" : " | " + DiagnosticoReserva.Sanear(resultado.Motivo))
                    + (resultado.HuboRespuestaLegible || string.IsNullOrEmpty(resultado.Cuerpo300) ? ""
                       : " | cuerpo=" + DiagnosticoReserva.Sanear(resultado.Cuerpo300)));

                // Only Pendiente writes the full evidence, because it neither proves rejection nor
                // proves absence.
                if (resultado.Estado == EstadoLogs.Pendiente)
                    RegistrarPendienteCompleto(documento, cuerpoHttp, "clasificada", resultado.Motivo,
                                              prefijo: prefijo, numero: numero, jsonEnviado: jsonEnviado);

                return resultado;
            }
        }

        /// <summary>Clasifica un cuerpo de /logs ya recibido, sin consultar al proveedor.</summary>
        public static ResultadoLogs InterpretarCuerpo(int codigoHttp, string cuerpo, string prefijo, int numero, string jsonEnviado)
        {
            // Classification happens without tracking, so no stage or error is reported anywhere.
            return InterpretarCuerpoConSeguimiento(codigoHttp, cuerpo, prefijo, numero, jsonEnviado, null);
        }

        internal static ResultadoLogs InterpretarCuerpoConSeguimiento(int codigoHttp, string cuerpo, string prefijo, int numero,
                                                                      string jsonEnviado, SeguimientoHttpFiscal seguimiento)
        {
            if (seguimiento != null) seguimiento.Etapa(EtapaHttpFiscal.InterpretarRespuesta);

            try
            {
                // The body is trimmed to its first 300 characters. For example, a 1,200-character
                // body keeps characters 0 to 299.
                ResultadoLogs resultado = Interpretar(codigoHttp, LeerEntradas(cuerpo), Recortar(cuerpo, 300), prefijo, numero, jsonEnviado);
                // Tracking is told about an unreadable result even when the JSON parsed, for
                // example an error object from the provider.
                if (seguimiento != null && resultado.Estado == EstadoLogs.RespuestaIlegible) seguimiento.Ilegible();
                return resultado;
            }
            catch (JsonException exJson)
            {
                // Un cuerpo que no es JSON no se clasifica: se muestra el inicio tal cual.
                if (seguimiento != null) seguimiento.Error(exJson);
                return new ResultadoLogs
                {
                    Estado = EstadoLogs.RespuestaIlegible,
                    Documento = (prefijo ?? "").Trim() + numero.ToString(CultureInfo.InvariantCulture),
                    CodigoHttp = codigoHttp,
                    EstadoWeb = "",
                    Cuerpo300 = Recortar(cuerpo, 300),
                    Motivo = "el cuerpo no es JSON válido: " + exJson.Message
                };
            }
        }

        /// <summary>Documentos cuya respuesta pendiente ya se registró completa en esta sesión.</summary>
        static readonly HashSet<string> _pendientesRegistrados = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        static readonly object _candadoPendientes = new object();

        private static void RegistrarPendienteCompleto(string documento, string cuerpo, string origen, string motivo,
                                                       string prefijo = null, int numero = 0, string jsonEnviado = null)
        {
            string prefijoLog = "ConsultaLogsSoenac (" + origen + "): " + documento + " -> Pendiente (" + motivo + "); ";

            // Una sola vez por documento y sesión: las repeticiones idénticas de la misma respuesta solo llenan el log.
            // No cambia la clasificación ni lo que se guarda.
            bool yaDeclarado;
            lock (_candadoPendientes)
            {
                // Add returns false when the document is already in the set, so only the first
                // Pendiente per document in the process gets full evidence. Matching ignores case,
                // and a null document is stored as "".
                yaDeclarado = !_pendientesRegistrados.Add(documento ?? "");
            }
            if (yaDeclarado)
            {
                LogBradavel.Escribir("WARN", prefijoLog + "respuesta ya registrada en esta sesión");
                return;
            }

            // Se registra SOLO la parte de la respuesta que explica por qué el documento quedó pendiente: las entradas
            // sin estado. Además se tapan los datos sensibles del software (PIN e id del ambiente). El prefijo, el
            // número y el CUFE quedan completos a propósito: son los que localizan el documento.
            // Toda la preparación del detalle va dentro del try: es diagnóstico puro y jamás debe impedir registrar
            // la clasificación que ya ocurrió.
            string detalle = "";
            string evidencia;
            try
            {
                int aceptadasSinEstado, totalEntradas;
                string filtrada = RecortarAEntradasSinEstado(cuerpo, prefijo, numero, jsonEnviado,
                                        out aceptadasSinEstado, out totalEntradas);
                detalle = " (" + aceptadasSinEstado.ToString(CultureInfo.InvariantCulture) + " de " + totalEntradas.ToString(CultureInfo.InvariantCulture) + ")";

                // With no matching entries, the log says so instead of printing an empty array.
                if (aceptadasSinEstado == 0) evidencia = "ninguna entrada sin estado";
                else
                {
                    try { evidencia = TaparDatosDelSoftware(filtrada); }
                    catch (Exception exTapado)
                    {
                        // If masking fails, the body is omitted and only its length is logged, so
                        // an unmasked PIN never reaches the log.
                        evidencia = "(cuerpo omitido: no se pudo tapar el PIN del software: " + exTapado.Message
                                  + "; " + filtrada.Length.ToString(CultureInfo.InvariantCulture) + " caracteres)";
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while filtering still lets the Pendiente line be written, with only
                // the body length as evidence.
                evidencia = "(cuerpo omitido: no se pudo recortar a las entradas sin estado: " + ex.Message + "; "
                          + (cuerpo == null ? 0 : cuerpo.Length).ToString(CultureInfo.InvariantCulture) + " caracteres)";
            }

            LogBradavel.Escribir("WARN", prefijoLog + "entradas sin estado de /logs" + detalle + ": "
                + DiagnosticoReserva.Sanear(evidencia));
        }

        /// <summary>
        /// Deja solo las entradas sin estado (sin campo is_valid) y, si hay JSON enviado, las no aceptadas que son
        /// de este mismo envío. Un objeto suelto se conserva entero. El cuerpo original no cambia.
        /// </summary>
        private static string RecortarAEntradasSinEstado(string cuerpo, string prefijo, int numero,
                                                        string jsonEnviado, out int conservadas, out int total)
        {
            // Only a leading BOM is removed here. Leading whitespace is already skipped by the
            // JSON reader.
            JToken raiz = LeerJsonSinConvertir((cuerpo ?? "").TrimStart('\uFEFF'));

            // A loose object is kept whole and counted as "1 de 1", even if it has is_valid.
            if (raiz.Type == JTokenType.Object)
            {
                // El proveedor entrega un solo documento como un objeto suelto.
                conservadas = 1;
                total = 1;
                return raiz.ToString(Formatting.None);
            }

            JArray entradas = raiz as JArray;
            if (entradas == null)
                throw new InvalidOperationException("el cuerpo no es un arreglo ni un objeto (" + raiz.Type + ")");

            bool hayJson = !string.IsNullOrWhiteSpace(jsonEnviado);
            JArray aceptadasSinEstado = new JArray();
            foreach (JToken elemento in entradas)
            {
                JObject entrada = elemento as JObject;
                if (entrada == null)
                {
                    // Un elemento que no es objeto (p. ej. un texto suelto) no prueba rechazo de nada: es evidencia sin estado.
                    aceptadasSinEstado.Add(elemento);
                    continue;
                }

                JToken estado = entrada["is_valid"];
                // An explicit "is_valid": null counts the same as a missing field.
                bool sinEstado = estado == null || estado.Type == JTokenType.Null;

                // With sent JSON, this shipment's entries that were not accepted are kept too,
                // because they explain the pending state. Without it, only entries with no state
                // are kept.
                if (!sinEstado && hayJson)
                {
                    // The entry is converted only when it has a state and there is JSON to compare
                    // with.
                    RespuestaSoenacModel entradaModel = entrada.ToObject<RespuestaSoenacModel>();
                    sinEstado = entradaModel != null && !entradaModel.is_valid.GetValueOrDefault()
                                && EsEntradaDeEsteJson(entradaModel, prefijo, numero, jsonEnviado);
                }

                if (sinEstado) aceptadasSinEstado.Add(elemento);
            }

            conservadas = aceptadasSinEstado.Count;
            total = entradas.Count;
            return aceptadasSinEstado.ToString(Formatting.None);
        }

        /// <summary>
        /// Deja el cuerpo tal cual y tapa el <c>pin</c> y el <c>id</c> bajo <c>environment</c> en cualquier nivel,
        /// incluidos los textos que a su vez traen JSON.
        /// </summary>
        internal static string TaparDatosDelSoftware(string cuerpo)
        {
            JToken raiz = LeerJsonSinConvertir((cuerpo ?? "").TrimStart('\uFEFF'));
            return TaparValor(raiz).ToString(Formatting.None);
        }

        /// <summary>Lee JSON sin convertir fechas ni números, para que el texto quede como vino.</summary>
        private static JToken LeerJsonSinConvertir(string texto)
        {
            var lector = new JsonTextReader(new StringReader(texto))
            {
                DateParseHandling = DateParseHandling.None,
                FloatParseHandling = FloatParseHandling.Decimal
            };
            return JToken.ReadFrom(lector);
        }

        private static JToken TaparValor(JToken valor)
        {
            JObject objeto = valor as JObject;
            if (objeto != null)
            {
                // Iterate over a snapshot of the properties so that replacing values inside the
                // loop never touches the live collection being enumerated.
                foreach (JProperty propiedad in new List<JProperty>(objeto.Properties()))
                {
                    if (string.Equals(propiedad.Name, "pin", StringComparison.OrdinalIgnoreCase))
                    {
                        propiedad.Value = new JValue("***");
                        continue;
                    }

                    JObject environment = propiedad.Value as JObject;
                    if (environment != null && string.Equals(propiedad.Name, "environment", StringComparison.OrdinalIgnoreCase))
                    {
                        foreach (JProperty p in new List<JProperty>(environment.Properties()))
                            if (string.Equals(p.Name, "id", StringComparison.OrdinalIgnoreCase))
                                p.Value = new JValue("***");
                    }

                    // Se recorre el valor anidado y solo se reemplaza si cambió.
                    JToken reemplazo = TaparValor(propiedad.Value);
                    // Objects and arrays are masked in place and come back as the same instance.
                    // Only a string that carried JSON comes back as a new value, so assignment
                    // happens only in that case.
                    if (!ReferenceEquals(reemplazo, propiedad.Value)) propiedad.Value = reemplazo;
                }
                return objeto;
            }

            JArray arreglo = valor as JArray;
            if (arreglo != null)
            {
                for (int indice = 0; indice < arreglo.Count; indice++)
                {
                    JToken reemplazo = TaparValor(arreglo[indice]);
                    if (!ReferenceEquals(reemplazo, arreglo[indice])) arreglo[indice] = reemplazo;
                }
                return arreglo;
            }

            // Numbers, booleans, nulls and every other non-string token pass through unchanged.
            if (valor == null || valor.Type != JTokenType.String) return valor;
            string texto = (string)valor;

            // Un texto puede traer adentro un JSON completo: en ese caso también se tapan sus datos sensibles.
            string empieza = (texto ?? "").TrimStart();

            // Solo si realmente es JSON: un mensaje de texto libre que solo dice la palabra pin (por ejemplo un error de PIN
            // del proveedor) se deja intacto en vez de convertirse en *** y perder el mensaje real.
            if (!empieza.StartsWith("{", StringComparison.Ordinal) && !empieza.StartsWith("[", StringComparison.Ordinal)) return valor;

            try
            {
                // Embedded JSON is re-serialized compactly, so its original whitespace is lost.
                // Its dates and numbers stay as text because it is read without conversion.
                return new JValue(TaparValor(LeerJsonSinConvertir(texto)).ToString(Formatting.None));
            }
            catch (Exception)
            {
                // Text that starts like JSON but does not parse is dropped entirely if it mentions
                // "pin" anywhere. Any other such text is kept as it came.
                return texto.IndexOf("pin", StringComparison.OrdinalIgnoreCase) < 0
                    ? (JToken)valor
                    : new JValue("*** (texto con pin omitido)");
            }
        }

        private static ResultadoLogs Interpretar(int codigoHttp, List<RespuestaSoenacModel> entradas, string cuerpo300,
                                                 string prefijo, int numero, string jsonEnviado)
        {
            var resultado = new ResultadoLogs
            {
                Documento = (prefijo ?? "").Trim() + numero.ToString(CultureInfo.InvariantCulture),
                CodigoHttp = codigoHttp,
                EstadoWeb = "",
                CantidadEntradas = entradas == null ? 0 : entradas.Count
            };

            if (entradas == null)
            {
                // El cuerpo no es un arreglo de entradas: se muestra tal cual.
                resultado.Estado = EstadoLogs.RespuestaIlegible;
                resultado.Cuerpo300 = cuerpo300;
                // This also covers an error object from the provider, which LeerEntradas turns
                // into null.
                resultado.Motivo = "el cuerpo no es un arreglo de entradas";
                return resultado;
            }

            // An empty array means the number has no registered entries. It is not a rejection.
            if (entradas.Count == 0)
            {
                // Un arreglo vacío solo dice que no hay nada registrado para este número.
                resultado.Estado = EstadoLogs.SinRegistro;
                return resultado;
            }

            // ---- Orden de decisión ----
            // is_valid=true es la prueba positiva. La primera entrada aceptada decide.
            foreach (RespuestaSoenacModel entrada in entradas)
            {
                // The first accepted entry in list order decides the result. Any later accepted
                // entries are never compared.
                if (entrada == null || !entrada.is_valid.GetValueOrDefault()) continue;

                resultado.Entrada = entrada;

                // La entrada aceptada se compara con el documento enviado.
                bool hayJson = !string.IsNullOrWhiteSpace(jsonEnviado);
                string motivoComparacion = "no hay documento de Bradavel con qué comparar";
                // Without sent JSON the comparison is skipped, so the result is AceptadoAjeno and the
                // motive keeps the default text above.
                bool coincide = hayJson && CoincidenciaBorradorSoenac.Coincide(entrada, prefijo, numero, jsonEnviado, out motivoComparacion);
                resultado.Estado = coincide ? EstadoLogs.AceptadoPropio : EstadoLogs.AceptadoAjeno;
                resultado.Motivo = motivoComparacion;

                // AceptadoAjeno nunca es aceptado como propio: se marca si solo difiere la fecha/hora para que el operario decida a mano.
                if (!coincide && hayJson)
                {
                    string motivoFecha;
                    // This only adds a flag for the operator and never changes the state set
                    // above.
                    resultado.SoloDifiereFechaHora = CoincidenciaBorradorSoenac.CoincideSalvoFechaHora(
                        entrada, prefijo,
                        numero.ToString(CultureInfo.InvariantCulture), jsonEnviado, out motivoFecha);

                    // Entrada aceptada pero incompleta para comparar: nunca se acepta en silencio, queda marcada
                    // para que el operario vea la evidencia y confirme a mano.
                    if (!CoincidenciaBorradorSoenac.EntradaEsComparable(entrada))
                    {
                        // Marked for manual confirmation. The state stays AceptadoAjeno and is never
                        // promoted to AceptadoPropio.
                        resultado.AceptadoNoComparable = true;
                        resultado.Motivo = "la entrada aceptada viene incompleta y no se pudo comparar (" + motivoComparacion + ")";
                    }
                }
                return resultado;
            }

            // La regla 90 (número ya procesado) gana sobre el resto de estados.
            foreach (RespuestaSoenacModel entrada in entradas)
            {
                // Rule 90 is checked only when there is no accepted entry, and the first match
                // wins. It is also checked before any entry lacking is_valid is considered.
                if (FirmaRespuestaSoenac.DiceNumeroYaProcesado(entrada))
                {
                    resultado.Estado = EstadoLogs.NumeroYaProcesado;
                    resultado.Entrada = entrada;
                    resultado.Motivo = "la DIAN dice que ese número ya fue procesado (regla 90)";
                    return resultado;
                }
            }

            // Una entrada sin is_valid no es rechazo de nada.
            bool hayEntradaSinValidar = entradas.Exists(e => e == null || !e.is_valid.HasValue);
            if (hayEntradaSinValidar)
            {
                // 98 En Proceso: la DIAN sigue validando. Primero se busca uno de este envío.
                RespuestaSoenacModel enProceso = entradas.Find(e => FirmaRespuestaSoenac.EsEnProceso(e) &&
                                                      EsEntradaDeEsteJson(e, prefijo, numero, jsonEnviado)) ??
                                                entradas.Find(e => FirmaRespuestaSoenac.EsEnProceso(e));
                if (enProceso != null)
                {
                    resultado.Estado = EstadoLogs.EnProceso;
                    resultado.Entrada = enProceso;
                    resultado.EsDeEsteEnvio = EsEntradaDeEsteJson(enProceso, prefijo, numero, jsonEnviado);
                    resultado.Motivo = "la DIAN sigue validando el documento (98 En Proceso)";
                    return resultado;
                }

                // With no in-process entry, the first entry without is_valid becomes the evidence.
                // It may be null, and EsEntradaDeEsteJson returns false for null.
                resultado.Estado = EstadoLogs.Pendiente;
                resultado.Entrada = entradas.Find(e => e == null || !e.is_valid.HasValue);
                resultado.EsDeEsteEnvio = EsEntradaDeEsteJson(resultado.Entrada, prefijo, numero, jsonEnviado);
                resultado.Motivo = "hay una entrada sin is_valid; no prueba rechazo ni ausencia en DIAN";
                resultado.RecuperableConMismoNumero = ReglasRecuperacionBorrador.SonFallosTransitoriosPropios(
                    entradas, prefijo, numero, jsonEnviado);
                return resultado;
            }

            // Rechazo definitivo de este mismo envío.
            foreach (RespuestaSoenacModel entrada in entradas)
            {
                if (EsRechazoDeEsteEnvio(entrada, prefijo, numero, jsonEnviado))
                {
                    resultado.Estado = EstadoLogs.RechazadoPropio;
                    resultado.Entrada = entrada;
                    resultado.Motivo = "la DIAN rechazó este mismo envío (" + ResumenRechazo(entrada) + ")";
                    return resultado;
                }
            }

            // En Proceso: primero uno de este envío y, si no hay, cualquiera.
            RespuestaSoenacModel transitorioPropio = null;
            foreach (RespuestaSoenacModel entrada in entradas)
            {
                if (FirmaRespuestaSoenac.EsEnProceso(entrada) &&
                    EsEntradaDeEsteJson(entrada, prefijo, numero, jsonEnviado))
                {
                    transitorioPropio = entrada;
                    resultado.EsDeEsteEnvio = true;
                    break;
                }
            }
            // If no in-process entry belongs to this shipment, any in-process entry is taken.
            // EsDeEsteEnvio then stays false.
            if (transitorioPropio == null)
            {
                foreach (RespuestaSoenacModel entrada in entradas)
                {
                    if (FirmaRespuestaSoenac.EsEnProceso(entrada))
                    { transitorioPropio = entrada; break; }
                }
            }

            if (transitorioPropio != null)
            {
                resultado.Estado = EstadoLogs.EnProceso;
                resultado.Entrada = transitorioPropio;
                resultado.Motivo = "la DIAN sigue validando el documento (98 En Proceso)";
                return resultado;
            }

            // This is reached only with every entry validated, no definitive rejection of this
            // shipment and nothing in process. An entry from this shipment here has an
            // inconclusive state.
            foreach (RespuestaSoenacModel entrada in entradas)
            {
                if (EsEntradaDeEsteJson(entrada, prefijo, numero, jsonEnviado))
                {
                    // Respuesta de ESTE mismo envío pero con un estado no concluyente: no prueba rechazo
                    // ni ausencia, así que queda pendiente.
                    resultado.Estado = EstadoLogs.Pendiente;
                    resultado.Entrada = entrada;
                    resultado.EsDeEsteEnvio = true;
                    resultado.RecuperableConMismoNumero = ReglasRecuperacionBorrador.SonFallosTransitoriosPropios(
                        entradas, prefijo, numero, jsonEnviado);
                    resultado.Motivo = "entrada de este mismo envío con un estado no concluyente (" + ResumenRechazo(entrada) + ")";
                    return resultado;
                }
            }

            // Solo quedan entradas no aceptadas que no se pueden atribuir a este envío.
            resultado.Estado = EstadoLogs.SoloRechazados;
            // The list is not empty here, and a null entry would already have sent the flow to
            // Pendiente. entradas[0] is therefore non-null, which ResumenRechazo relies on.
            resultado.Entrada = entradas[0];
            resultado.Motivo = string.IsNullOrWhiteSpace(jsonEnviado)
                ? "solo hay entradas no aceptadas y no hay documento de Bradavel con qué compararlas (" + ResumenRechazo(entradas[0]) + ")"
                : "solo hay entradas no aceptadas que no son de este envío o no se pudieron comparar (" + ResumenRechazo(entradas[0]) + ")";
            return resultado;
        }

        /// <summary>
        /// Realiza la consulta HTTP a /logs y devuelve el cuerpo con su código HTTP. Un código de error del
        /// proveedor llega como <see cref="WebException"/> a quien llama.
        /// </summary>
        private static string PedirLogs(string prefijo, string numero, int timeoutMilisegundos, out int codigoHttp,
                                        SeguimientoHttpFiscal seguimiento)
        {
            // This using has no braces, so it spans the whole try/catch below and the diagnostic
            // section closes even when the exception is rethrown.
            using (Diagnostico.Iniciar(Seccion.ConsultaProveedor, 0, 0, (prefijo ?? "").Trim() + (numero ?? "").Trim()))
            try
            {
                string url = URL_LOGS + (prefijo ?? "").Trim() + (numero ?? "").Trim();
                string token = ObtenerTokenSoenac();

                Diagnostico.Registrar(EventoFiscal.HttpIniciado, timeoutMilisegundos);
                seguimiento.Etapa(EtapaHttpFiscal.Prechequeo);
                // Antes de esperar la respuesta se confirma que haya algo escuchando en el servidor.
                PreChequeoTcp(new Uri(url));

                // This sets a process-wide setting, so it also affects every other request the
                // application makes after this point.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                // Timeout bounds getting the request stream and the response. ReadWriteTimeout
                // bounds each read of the body, and a read that runs out throws IOException, which
                // the caller classifies as Timeout.
                request.Timeout = timeoutMilisegundos;
                request.ReadWriteTimeout = timeoutMilisegundos;
                request.Method = "POST";
                request.ContentType = "application/json; charset=utf-8";
                request.Accept = "application/json";
                request.Headers.Add("Authorization", "Bearer " + token);

                byte[] datos = Encoding.UTF8.GetBytes(CUERPO_PETICION);
                // ContentLength must equal the bytes written below, otherwise the request fails
                // when the stream closes.
                request.ContentLength = datos.Length;
                seguimiento.Configurar(request);
                Diagnostico.Registrar(EventoFiscal.SolicitudPreparada);

                seguimiento.Etapa(EtapaHttpFiscal.AbrirCuerpo);
                using (Stream peticion = request.GetRequestStream())
                {
                    Diagnostico.Registrar(EventoFiscal.CuerpoAbierto);
                    seguimiento.Etapa(EtapaHttpFiscal.EscribirCuerpo);
                    peticion.Write(datos, 0, datos.Length);
                    seguimiento.CuerpoTerminado(datos.Length);
                    Diagnostico.Registrar(EventoFiscal.CuerpoTerminado, null, null, datos.Length);
                }

                seguimiento.Etapa(EtapaHttpFiscal.EsperarRespuesta);
                // Disposing the response releases the connection even when reading the body fails.
                using (HttpWebResponse respuesta = (HttpWebResponse)request.GetResponse())
                {
                    seguimiento.Respuesta(respuesta);
                    seguimiento.Etapa(EtapaHttpFiscal.LeerRespuesta);
                    // El cuerpo viene como JSON y se lee completo.
                    using (StreamReader lector = new StreamReader(respuesta.GetResponseStream(), Encoding.UTF8))
                    {
                        // Only a success status reaches this point. HttpWebRequest throws
                        // WebException for an error status, and DesdeWebException reads that body
                        // instead.
                        codigoHttp = (int)respuesta.StatusCode;
                        Diagnostico.Registrar(EventoFiscal.RespuestaRecibida, codigoHttp);
                        string cuerpoContestacion = lector.ReadToEnd();
                        seguimiento.Leida(null, cuerpoContestacion.Length);
                        Diagnostico.Registrar(EventoFiscal.RespuestaLeida, codigoHttp, null, null, null, null, cuerpoContestacion.Length);
                        return cuerpoContestacion;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is recorded and rethrown unchanged, so callers still see
                // WebException, IOException and the others by their own type.
                seguimiento.Error(ex);
                Diagnostico.Error(ex, EventoFiscal.Error);
                throw;
            }
        }

        /// <summary>
        /// El cuerpo normal es un arreglo de entradas de respuesta; también puede llegar un objeto suelto (un solo documento)
        /// o un error del proveedor en lugar de entradas. Para más de una entrada devuelve una lista con TODAS, no solo
        /// la primera: el intento rechazado y el registrado pueden venir en la misma respuesta. Null si no es un cuerpo útil.
        /// </summary>
        private static List<RespuestaSoenacModel> LeerEntradas(string cuerpo)
        {
            // Leading BOM and whitespace are removed before the first character decides the shape.
            // An empty body returns null, which becomes RespuestaIlegible.
            string texto = (cuerpo ?? "").TrimStart('\uFEFF', ' ', '\t', '\r', '\n');
            if (texto.Length == 0) return null;

            if (texto[0] == '[')
                return JsonConvert.DeserializeObject<List<RespuestaSoenacModel>>(texto);

            if (texto[0] == '{')
            {
                JObject objeto = JObject.Parse(texto);
                // Un objeto sin `is_valid` Y sin `uuid` NO es una entrada de respuesta: es la respuesta de error del proveedor.
                // Se devuelve null para que Interpretar lo catalogue como RespuestaIlegible y el operario lea el mensaje real
                // del proveedor, en vez de tomarlo como una entrada rechazada sin motivo.
                if (objeto["is_valid"] == null && objeto["uuid"] == null) return null;

                return new List<RespuestaSoenacModel> { objeto.ToObject<RespuestaSoenacModel>() };
            }

            // Any other body that starts with something other than [ or {, such as plain text or
            // HTML, is not usable and returns null.
            return null;
        }

        /// <summary>
        /// Convierte la excepción de la consulta en un resultado: si hubo respuesta HTTP queda como
        /// <see cref="EstadoLogs.RespuestaIlegible"/> con el código y el inicio del cuerpo; si no, según el estado
        /// de la conexión, como <see cref="EstadoLogs.Timeout"/> o <see cref="EstadoLogs.SinConexion"/>.
        /// </summary>
        private static ResultadoLogs DesdeWebException(WebException exWeb, string documento)
        {
            // Status and message are always kept, whether or not the provider answered.
            var recuperado = new ResultadoLogs { Documento = documento, EstadoWeb = exWeb.Status.ToString(), Motivo = exWeb.Message };

            HttpWebResponse respuesta = exWeb.Response as HttpWebResponse;
            if (respuesta != null)
            {
                // An HTTP error status is never classified as a rejection. Its code and the start
                // of its body are shown for the operator to read.
                recuperado.Estado = EstadoLogs.RespuestaIlegible;
                recuperado.CodigoHttp = (int)respuesta.StatusCode;
                try
                {
                    using (StreamReader lector = new StreamReader(respuesta.GetResponseStream(), Encoding.UTF8))
                    {
                        recuperado.Cuerpo300 = Recortar(lector.ReadToEnd(), 300);
                    }
                }
                catch (Exception exCuerpo)
                {
                    // A body that cannot be read still leaves the status code and this notice
                    // behind.
                    recuperado.Cuerpo300 = "(no se pudo leer el cuerpo: " + exCuerpo.Message + ")";
                }
                return recuperado;
            }

            // No hubo respuesta HTTP del proveedor: sin evidencia no se clasifica.
            switch (exWeb.Status)
            {
                // A connection that was lost or cut off after starting counts as Timeout. Anything
                // else, such as DNS, a refused connection or a failed pre-check, counts as
                // SinConexion.
                case WebExceptionStatus.ReceiveFailure:
                case WebExceptionStatus.RequestCanceled:
                case WebExceptionStatus.ConnectionClosed:
                case WebExceptionStatus.KeepAliveFailure:
                case WebExceptionStatus.Timeout:
                    recuperado.Estado = EstadoLogs.Timeout;
                    break;
                default:
                    recuperado.Estado = EstadoLogs.SinConexion;
                    break;
            }
            return recuperado;
        }

        /// <summary>
        /// Intenta confirmar TCP hacia el servidor del proveedor dentro de
        /// <see cref="MILISEGUNDOS_PRECHEQUEO_TCP"/>. Si no conecta, no cuenta como desconexión a internet
        /// todavía: detrás de un proxy el TCP directo puede fallar y aun así la consulta salir por el proxy.
        /// En ese caso se deja pasar a la consulta normal. Solo se avisa de desconexión cuando ni siquiera
        /// parece haber un proxy de por medio.
        /// </summary>
        private static void PreChequeoTcp(Uri uri)
        {
            string motivo = null;
            string detalle = null;

            using (var cliente = new System.Net.Sockets.TcpClient())
            {
                try
                {
                    // Wait rethrows a faulted connect as an AggregateException, and the catch
                    // below handles it. A timeout returns false without throwing.
                    Task conectar = cliente.ConnectAsync(uri.Host, uri.Port);
                    if (!conectar.Wait(MILISEGUNDOS_PRECHEQUEO_TCP))
                    {
                        // After the wait gives up, the connect task may still fault later. Reading
                        // its Exception marks it as observed, so it never surfaces as an
                        // unobserved task exception.
                        conectar.ContinueWith(t => { var observada = t.Exception; },
                            TaskContinuationOptions.OnlyOnFaulted);
                        // The text says 3 s to match MILISEGUNDOS_PRECHEQUEO_TCP, so the two must
                        // change together.
                        motivo = "sin respuesta en 3 s";
                        detalle = "No fue posible conectar con el servidor de facturación electrónica ("
                                + uri.Host + ") en 3 segundos. Sin conexión a internet o servidor inaccesible.";
                    }
                }
                catch (AggregateException aex)
                {
                    string inner = aex.InnerException != null ? aex.InnerException.Message : aex.Message;
                    motivo = inner;
                    detalle = "No fue posible conectar con el servidor de facturación electrónica ("
                            + uri.Host + "). Sin conexión a internet o servidor inaccesible. Detalle: " + inner;
                }
            }

            // A successful connection leaves detalle null and the pre-check simply returns. The
            // socket is closed by the using block.
            if (detalle == null) return;

            // If Windows routes this host through a proxy, the failed direct TCP is tolerated and
            // the real request goes ahead through that proxy.
            if (HayProxyDeWindowsPara(uri, "PreChequeoTcp", motivo)) return;

            // The ConnectFailure status ends in the default branch of DesdeWebException, so
            // ConsultarLogsSoenac reports SinConexion. ConsultarLogsCrudo lets the exception reach
            // its caller.
            throw new WebException(detalle, WebExceptionStatus.ConnectFailure);
        }

        /// <summary>
        /// Busca en la configuración de proxy de Windows si hay alguno para llegar al servidor de
        /// facturación. Se acota con <see cref="MILISEGUNDOS_DETECCION_PROXY"/> para no esperar indefinidamente.
        /// Devuelve true solo si hay un proxy para esa dirección (que no sea ella misma); false en cualquier
        /// otro caso, incluido no poder preguntar.
        /// </summary>
        internal static bool HayProxyDeWindowsPara(Uri destino, string origen, string motivoFallaTcp)
        {
            string prefijo = origen + ": sin conexión directa con " + destino.Host + ":" + destino.Port.ToString(CultureInfo.InvariantCulture)
                + " (" + motivoFallaTcp + ")";

            try
            {
                System.Net.IWebProxy proxyConfigurado = WebRequest.DefaultWebProxy;
                // With no proxy configured at all, the result is false and the direct TCP failure
                // stands.
                if (proxyConfigurado == null) return false;

                // GetProxy can block, for example on proxy auto-detection, so it runs on another
                // task with a bounded wait.
                Task<Uri> detector = Task.Run(() => proxyConfigurado.GetProxy(destino));
                if (!detector.Wait(MILISEGUNDOS_DETECCION_PROXY))
                {
                    detector.ContinueWith(t => { var observada = t.Exception; },
                        TaskContinuationOptions.OnlyOnFaulted);
                    LogBradavel.Escribir("WARN", DiagnosticoReserva.Sanear(prefijo
                        + " y no se pudo saber si Windows usa un proxy (sin respuesta en "
                        + MILISEGUNDOS_DETECCION_PROXY.ToString(CultureInfo.InvariantCulture)
                        + " ms): se toma como sin conexión, como antes"));
                    // Running out of time to detect a proxy counts as no proxy, so the pre-check
                    // reports a lost connection.
                    return false;
                }

                Uri proxy = detector.Result;
                // GetProxy returns the destination itself when the address bypasses the proxy.
                // That case means no proxy and is treated as false.
                if (proxy == null || proxy.Equals(destino))
                    return false;

                LogBradavel.Escribir("INFO", DiagnosticoReserva.Sanear(prefijo + "; Windows usa el proxy "
                    + proxy.Host + ":" + proxy.Port.ToString(CultureInfo.InvariantCulture)
                    + " para esa dirección: se sigue con la consulta normal"));
                return true;
            }
            catch (Exception exProxy)
            {
                // Wait can only wrap failures in AggregateException, and the inner exception is
                // the one that is logged.
                Exception basePrincipal = exProxy is AggregateException && exProxy.InnerException != null
                    ? exProxy.InnerException : exProxy;
                LogBradavel.Escribir("WARN", DiagnosticoReserva.Sanear(prefijo + " y no se pudo saber si Windows usa un proxy ("
                    + basePrincipal.GetType().Name + ": " + basePrincipal.Message + "): se toma como sin conexión, como antes"));
                return false;
            }
        }

        /// <summary>Lee el token de SOENAC de los parámetros del sistema.</summary>
        private static string ObtenerTokenSoenac()
        {
            using (var connection = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
            {
                // The query runs under the deadlock retry. If no row or no token is found, "" is
                // returned and the request still goes out with an empty Bearer value.
                return ReintentoInterbloqueo.Ejecutar("ConsultaLogsSoenac.ObtenerTokenSoenac",
                    () => connection.QueryFirstOrDefault<string>(
                        "SELECT TOP (1) TokenSoenac FROM ParametrosSistema ORDER BY Id")) ?? "";
            }
        }

        /// <summary>
        /// ¿Esta entrada es un rechazo definitivo de la DIAN para ESTE envío? Tiene que serlo según
        /// <see cref="FirmaRespuestaSoenac.EsRechazoDefinitivo"/> y además ser una entrada de este mismo envío.
        /// </summary>
        public static bool EsRechazoDeEsteEnvio(RespuestaSoenacModel entrada, string prefijo, int numero, string jsonEnviado)
        {
            // Both conditions are required. A definitive rejection belonging to another shipment
            // of the same number is not counted here.
            if (!FirmaRespuestaSoenac.EsRechazoDefinitivo(entrada))
                return false;

            return EsEntradaDeEsteJson(entrada, prefijo, numero, jsonEnviado);
        }

        /// <summary>
        /// Separa las filas de este envío de las de otros que SOENAC también guarda en la bandeja: el número de la
        /// entrada debe ser el documento y el payload debe traer el mismo número, fecha y hora del JSON enviado.
        /// Sin JSON enviado, sin payload o sin fecha/hora la entrada no se puede atribuir.
        /// </summary>
        public static bool EsEntradaDeEsteJson(RespuestaSoenacModel entrada, string prefijo, int numero, string jsonEnviado)
        {
            if (entrada == null || string.IsNullOrWhiteSpace(jsonEnviado)) return false;

            string numeroTexto = numero.ToString(CultureInfo.InvariantCulture);
            string documento = (prefijo ?? "").Trim() + numeroTexto;

            // El number del encabezado de la entrada debe ser exactamente el documento.
            if (!string.Equals((entrada.number ?? "").Trim(), documento, StringComparison.OrdinalIgnoreCase)) return false;

            CoincidenciaBorradorSoenac.DatosDocumentoEnviado local = CoincidenciaBorradorSoenac.ParsearJsonEnviado(jsonEnviado);
            JObject enviado = CoincidenciaBorradorSoenac.ObtenerPayload(entrada.payload);

            // Number, date and time are compared as exact ordinal text, so the same date written
            // in a different format does not match. Without a local date or time, nothing can be
            // attributed.
            return local != null && enviado != null && !string.IsNullOrWhiteSpace(local.Date) && !string.IsNullOrWhiteSpace(local.Time) &&
                   TextoDe(enviado["number"]) == numeroTexto &&
                   TextoDe(enviado["date"]) == local.Date.Trim() &&
                   TextoDe(enviado["time"]) == local.Time.Trim();
        }

        private static string ResumenRechazo(RespuestaSoenacModel entrada)
        {
            // This dereferences entrada without a null check. Every caller passes an entry already
            // proven non-null.
            string resumen = "status " + (string.IsNullOrWhiteSpace(entrada.status_code) ? "sin código" : entrada.status_code.Trim());
            if (entrada.errors_messages != null && entrada.errors_messages.Count > 0 && entrada.errors_messages[0] != null)
                resumen += ": " + Recortar(Convert.ToString(entrada.errors_messages[0], CultureInfo.InvariantCulture), 120);
            return resumen;
        }

        /// <summary>Texto de un campo anidado del JSON crudo; null si no se puede leer de forma simple.</summary>
        private static string TextoDe(JToken token)
        {
            JValue valor = token as JValue;
            if (valor == null || valor.Value == null) return null;
            // Numbers become invariant text, so the payload value 15 compares as "15". Objects and
            // arrays give null, which never matches.
            return Convert.ToString(valor.Value, CultureInfo.InvariantCulture).Trim();
        }

        private static string Recortar(string texto, int largo)
        {
            if (string.IsNullOrEmpty(texto)) return "";
            // Null or empty input gives "". For example, with largo 120 a 500-character message
            // keeps its first 120 characters.
            return texto.Length <= largo ? texto : texto.Substring(0, largo);
        }
    }
}
