/*
 * Turns a failed electronic-document submission into a message for the user and a technical
 * diagnostic block. Status code, status description and error lines are merged into one text.
 * Validation JSON found among them is flattened and appended. The whole text is then matched
 * against the active rows of the __BradavelErroresSoenac catalog, read through Datos.Conexion, in
 * priority order; the first detection key that appears in the text supplies the message and
 * whether support is needed. Connection failures go through the same catalog only when the
 * response body holds validation JSON; otherwise they get a fixed connectivity message that does
 * not ask for support.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Newtonsoft.Json.Linq;
using FacturacionWindows.Models;

namespace FacturacionWindows.Utilidades
{
    /// <summary>
    /// Helper para mapear errores técnicos de Soenac a mensajes amigables para el usuario final.
    /// </summary>
    public static class SoenacErrorHelper
    {
        // ═══════════════════════════════════════════════════════════
        // MÉTODOS PÚBLICOS
        // ═══════════════════════════════════════════════════════════

        public static ResultadoErrorSoenac ProcesarError(
            List<string> erroresTexto,
            string statusCode,
            string statusDescription,
            string numeroDocumento,
            string nitCliente,
            string nombreCliente,
            string etiquetaTercero = "Cliente")
        {
            // The code and description go first so that catalog keys can also match on them, not
            // only on the error lines.
            string textoCompleto = UnirTextosError(erroresTexto, statusCode, statusDescription);
            // Only the first line that parses as validation JSON is used; it is appended a second
            // time, flattened with readable field names, so that keys written against those names
            // can match too.
            string erroresValidacion = IntentarParsearErrorValidacion(erroresTexto);
            if (!string.IsNullOrEmpty(erroresValidacion))
            {
                textoCompleto += " " + erroresValidacion;
            }

            // With no catalog match, an empty text or an unreadable catalog, the defaults stand:
            // the generic DIAN message with support required.
            BuscarErrorConocido(textoCompleto, out string mensajeUsuario, out bool requiereSoporte);
            string detalleTecnico = ArmarDetalleTecnico(numeroDocumento, nitCliente, nombreCliente, statusCode, statusDescription, erroresTexto, erroresValidacion, etiquetaTercero);

            return ResultadoErrorSoenac.Error(mensajeUsuario, detalleTecnico, requiereSoporte);
        }

        public static ResultadoErrorSoenac ProcesarErrorConexion(Exception ex, string responseBody, string numeroDocumento, string nitCliente, string nombreCliente, string etiquetaTercero = "Cliente")
        {
            // A body such as {"message":"...","errors":{...}} is treated as a validation rejection
            // even though the call threw. The flattened text is then both the only error line and
            // the validation detail, so it appears twice in the diagnostic.
            if (!string.IsNullOrEmpty(responseBody))
            {
                string erroresValidacion = IntentarParsearErrorValidacionDesdeJson(responseBody);
                if (!string.IsNullOrEmpty(erroresValidacion))
                {
                    var erroresTexto = new List<string> { erroresValidacion };
                    string textoCompleto = erroresValidacion;
                    BuscarErrorConocido(textoCompleto, out string mensajeUsuario, out bool requiereSoporte);
                    string detalleTecnico = ArmarDetalleTecnico(numeroDocumento, nitCliente, nombreCliente, null, null, erroresTexto, erroresValidacion, etiquetaTercero);
                    return ResultadoErrorSoenac.Error(mensajeUsuario, detalleTecnico, requiereSoporte);
                }
            }

            // Reached when there is no body, or the body is not JSON with a "message" property;
            // support is not flagged here.
            const string mensajeDefecto = "No se pudo establecer conexión con el servidor de facturación electrónica. Verifique su conexión a internet e intente nuevamente.";
            string detalleTecnicoConexion = ArmarDetalleTecnicoConexion(numeroDocumento, nitCliente, nombreCliente, ex, responseBody, etiquetaTercero);
            return ResultadoErrorSoenac.Error(mensajeDefecto, detalleTecnicoConexion, false);
        }

        // ═══════════════════════════════════════════════════════════
        // MÉTODOS PRIVADOS
        // ═══════════════════════════════════════════════════════════

        private static string UnirTextosError(List<string> erroresTexto, string statusCode, string statusDescription)
        {
            // Empty or null parts are dropped, so no double spaces appear. Example: code "99", no
            // description and lines ["A", "", "B"] give "99 A B".
            var partes = new List<string>();
            if (!string.IsNullOrEmpty(statusCode)) partes.Add(statusCode);
            if (!string.IsNullOrEmpty(statusDescription)) partes.Add(statusDescription);
            if (erroresTexto != null)
            {
                foreach (string linea in erroresTexto)
                {
                    if (!string.IsNullOrEmpty(linea)) partes.Add(linea);
                }
            }
            return string.Join(" ", partes);
        }

        private static string IntentarParsearErrorValidacion(List<string> erroresTexto)
        {
            if (erroresTexto == null) return null;

            foreach (string linea in erroresTexto)
            {
                if (string.IsNullOrEmpty(linea)) continue;
                string parseado = IntentarParsearErrorValidacionDesdeJson(linea);
                if (!string.IsNullOrEmpty(parseado)) return parseado;
            }
            return null;
        }

        /// <summary>
        /// Returns null, never throws, for anything that is not a JSON object with a "message"
        /// property. Example: {"message":"Invalid","errors":{"date":["required"]}} becomes "Invalid
        /// | Fecha: required".
        /// </summary>
        private static string IntentarParsearErrorValidacionDesdeJson(string json)
        {
            if (string.IsNullOrEmpty(json)) return null;

            string jsonTrimmed = json.Trim();
            // A cheap check that skips plain-text lines before JObject.Parse is attempted.
            if (!jsonTrimmed.StartsWith("{")) return null;

            try
            {
                var response = JObject.Parse(jsonTrimmed);
                var messageToken = response["message"];
                var errorsToken = response["errors"];

                if (messageToken == null) return null;

                var sb = new List<string> { messageToken.ToString() };

                if (errorsToken != null && errorsToken.Type == JTokenType.Object)
                {
                    foreach (var prop in (JObject)errorsToken)
                    {
                        string campoLegible = TraducirCampoValidacion(prop.Key);
                        // Only array values are expanded, one entry per item; a field whose value
                        // is a string or object adds nothing.
                        if (prop.Value.Type == JTokenType.Array)
                        {
                            foreach (JToken item in prop.Value)
                            {
                                sb.Add(string.Format("{0}: {1}", campoLegible, item));
                            }
                        }
                    }
                }
                return string.Join(" | ", sb);
            }
            catch 
            {
                // Malformed JSON is reported as "no validation detail" instead of failing the
                // whole error handling.
                return null;
            }
        }

        /// <summary>
        /// Keys are compared in lowercase, but an unknown key is returned exactly as received.
        /// </summary>
        private static string TraducirCampoValidacion(string campo)
        {
            switch (campo.ToLower())
            {
                case "customer.email": return "Correo del cliente";
                case "date": return "Fecha";
                case "customer.identification_number": return "NIT/Documento del cliente";
                case "customer.name": return "Nombre del cliente";
                case "customer.phone": return "Teléfono del cliente";
                case "customer.address": return "Dirección del cliente";
                case "resolution_id": return "Resolución";
                case "number": return "Número de factura";
                default: return campo;
            }
        }

        private static void BuscarErrorConocido(string textoErrorCompleto, out string mensajeUsuario, out bool requiereSoporte)
        {
            mensajeUsuario = "Ocurrió un error no identificado al enviar el documento a la DIAN.";
            requiereSoporte = true;

            if (string.IsNullOrEmpty(textoErrorCompleto)) return;

            try
            {
                Datos.Conexion dbHelper = new Datos.Conexion();
                // ORDER BY Prioridad ASC makes the lowest Prioridad value win when several keys
                // occur in the same text.
                string query = "SELECT ClaveDeteccion, MensajeUsuario, RequiereSoporte FROM __BradavelErroresSoenac " +
                               " WHERE Activo = 1 ORDER BY Prioridad ASC";
                
                DataSet ds = dbHelper.ConsultarComando(query);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        string claveDeteccion = row["ClaveDeteccion"].ToString();
                        // Plain substring search ignoring case, not a pattern match; the loop
                        // stops at the first hit.
                        if (textoErrorCompleto.IndexOf(claveDeteccion, StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            mensajeUsuario = row["MensajeUsuario"].ToString();
                            requiereSoporte = Convert.ToBoolean(row["RequiereSoporte"]);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Degradación intencional: sin el catálogo (red, permisos o tabla
                // ausente) el cliente igual recibe el mensaje genérico.
                // Se deja rastro en el log.
                LogBradavel.Escribir("WARN", "SoenacErrorHelper: no se pudo leer el catálogo de errores (__BradavelErroresSoenac); se usa el mensaje genérico: " + ex.Message);
            }
        }

        /// <summary>
        /// Collects the non-empty error messages of a Soenac response. The given prefix and number
        /// become the "Documento" of the diagnostic, and the client's identity number its NIT.
        /// </summary>
        public static ResultadoErrorSoenac ProcesarErrorDesdeRespuesta(Logica.RespuestaSoenacModel respuesta, DataRow rowCliente, string prefijoNumero)
        {
            var erroresTexto = new List<string>();
            if (respuesta.errors_messages != null)
            {
                foreach (object msg in respuesta.errors_messages)
                {
                    if (msg != null && !string.IsNullOrEmpty(msg.ToString()))
                        erroresTexto.Add(msg.ToString());
                }
            }

            string numeroDocumento = rowCliente["NumeroDocumentoIdentidad"].ToString();
            // Only a database NULL in RazonSocial falls back to the person's names; an empty
            // RazonSocial gives an empty name.
            string nombreCliente = rowCliente["RazonSocial"] != DBNull.Value 
                ? rowCliente["RazonSocial"].ToString() 
                : (rowCliente["Nombres"].ToString() + " " + rowCliente["Apellidos"].ToString()).Trim();

            return ProcesarError(erroresTexto, respuesta.status_code, respuesta.status_description, prefijoNumero, numeroDocumento, nombreCliente, "Cliente");
        }

        /// <summary>
        /// Null identifiers are shown as placeholders such as "(sin NIT)". etiquetaTercero replaces
        /// "Cliente" in both the NIT and the name labels.
        /// </summary>
        private static string ArmarDetalleTecnico(string numeroDocumento, string nitCliente, string nombreCliente, string statusCode, string statusDescription, List<string> erroresTexto, string erroresValidacion, string etiquetaTercero)
        {
            string separador = "══════════════════════════════════════";
            string separadorLinea = "── Errores ────────────────────────────";
            string detalle = separador + Environment.NewLine;
            
            detalle += "INFORMACIÓN DE DIAGNÓSTICO" + Environment.NewLine;
            detalle += separador + Environment.NewLine;
            detalle += "Fecha/Hora: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + Environment.NewLine;
            detalle += "Documento: " + (numeroDocumento ?? "(sin número)") + Environment.NewLine;
            detalle += "NIT " + etiquetaTercero + ": " + (nitCliente ?? "(sin NIT)") + Environment.NewLine;
            detalle += etiquetaTercero + ": " + (nombreCliente ?? "(sin nombre)") + Environment.NewLine;
            detalle += Environment.NewLine;
            
            // The status block is written when either value is present; the one that is missing is
            // shown as "(null)".
            if (!string.IsNullOrEmpty(statusCode) || !string.IsNullOrEmpty(statusDescription))
            {
                detalle += "status_code: " + (statusCode ?? "(null)") + Environment.NewLine;
                detalle += "status_description: " + (statusDescription ?? "(null)") + Environment.NewLine;
                detalle += Environment.NewLine;
            }
            
            detalle += separadorLinea + Environment.NewLine;
            if (erroresTexto != null)
            {
                // The counter only advances on non-empty lines, so numbering stays contiguous when
                // blanks are skipped.
                int idx = 1;
                foreach (string linea in erroresTexto)
                {
                    if (!string.IsNullOrEmpty(linea))
                    {
                        detalle += idx + ". " + linea + Environment.NewLine;
                        idx++;
                    }
                }
            }

            if (!string.IsNullOrEmpty(erroresValidacion))
            {
                detalle += Environment.NewLine;
                detalle += "Detalle validación: " + erroresValidacion + Environment.NewLine;
            }
            
            detalle += separador;
            return detalle;
        }

        /// <summary>
        /// Same header as the validation detail, followed by the exception's type name and message
        /// and the raw response body, so a failure with no parseable body can still be diagnosed.
        /// </summary>
        private static string ArmarDetalleTecnicoConexion(string numeroDocumento, string nitCliente, string nombreCliente, Exception ex, string responseBody, string etiquetaTercero)
        {
            string separador = "══════════════════════════════════════";
            string detalle = separador + Environment.NewLine;
            
            detalle += "INFORMACIÓN DE DIAGNÓSTICO" + Environment.NewLine;
            detalle += separador + Environment.NewLine;
            detalle += "Fecha/Hora: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + Environment.NewLine;
            detalle += "Documento: " + (numeroDocumento ?? "(sin número)") + Environment.NewLine;
            detalle += "NIT " + etiquetaTercero + ": " + (nitCliente ?? "(sin NIT)") + Environment.NewLine;
            detalle += etiquetaTercero + ": " + (nombreCliente ?? "(sin nombre)") + Environment.NewLine;
            detalle += Environment.NewLine;
            // A null exception gives "Desconocido" and "(sin mensaje)" instead of throwing.
            detalle += "Tipo error: " + (ex != null ? ex.GetType().Name : "Desconocido") + Environment.NewLine;
            detalle += "Mensaje: " + (ex != null ? ex.Message : "(sin mensaje)") + Environment.NewLine;
            
            if (!string.IsNullOrEmpty(responseBody))
            {
                detalle += Environment.NewLine;
                detalle += "Response body:" + Environment.NewLine;
                detalle += responseBody + Environment.NewLine;
            }
            
            detalle += separador;
            return detalle;
        }
    }
}
