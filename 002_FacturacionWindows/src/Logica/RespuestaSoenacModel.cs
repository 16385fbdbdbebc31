using System;
using System.Collections.Generic;
using FacturacionWindows.Utilidades;
using Newtonsoft.Json.Linq;

namespace Logica
{
    /// <summary>
    /// Reply from the invoicing service for an invoice, POS document or note. The fields keep the
    /// service's JSON names; CodigoHttp and EstadoWebException are not in the JSON and are set by
    /// the caller that made the request.
    /// </summary>
    public class RespuestaSoenacModel
    {
        public bool? is_valid { get; set; }

        public bool? is_restored { get; set; }

        public string algorithm { get; set; }

        public string @class { get; set; }

        public string number { get; set; }

        public string uuid { get; set; }

        public DateTime? issue_date { get; set; }

        public DateTime? expedition_date { get; set; }

        public string zip_key { get; set; }

        public string status_code { get; set; }

        public string status_description { get; set; }

        public string status_message { get; set; }

        public string mail_sending_message { get; set; }

        public List<object> errors_messages { get; set; }

        public string xml_name { get; set; }

        public string zip_name { get; set; }

        public string signature { get; set; }

        public string qr_code { get; set; }

        public string qr_data { get; set; }

        public string qr_link { get; set; }

        public string pdf_download_link { get; set; }

        public string xml_base64_bytes { get; set; }

        public string application_response_base64_bytes { get; set; }

        public string attached_document_base64_bytes { get; set; }

        public string pdf_base64_bytes { get; set; }

        public string zip_base64_bytes { get; set; }

        public int? type_environment_id { get; set; }

        /// <summary>
        /// The document as the service received it; /logs gives it as an object or as JSON text.
        /// </summary>
        public JToken payload { get; set; }

        /// <summary>
        /// HTTP status of the reply; 0 when no reply arrived.
        /// </summary>
        public int CodigoHttp { get; set; }

        /// <summary>
        /// WebException status text when the request failed before a reply; empty otherwise.
        /// </summary>
        public string EstadoWebException { get; set; }

        /// <summary>
        /// Raw body of the reply, as read.
        /// </summary>
        public string CuerpoRespuesta { get; set; }

        /// <summary>
        /// The first 300 characters of the body, for messages and diagnostics.
        /// </summary>
        public string Cuerpo300 { get; set; }

        /// <summary>
        /// Failure class the sender already knows (timeout, gateway, ...); Desconocida when it
        /// has to be classified from the reply's text.
        /// </summary>
        public ClaseFallaEnvio ClaseFalla { get; set; }
    }
}
