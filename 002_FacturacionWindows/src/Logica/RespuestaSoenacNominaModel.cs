/*
 * Shape of the reply to a payroll document submission: status, identifiers, QR data, a download
 * link, and generated files as base64 strings. Every value-type field is nullable, so keys missing
 * from the reply stay null rather than taking a default. payload reuses the request model JSONNE.
 */
using System;
using System.Collections.Generic;

namespace Logica
{
    public class RespuestaSoenacNominaModel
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

        /// <summary>
        /// The base64 fields hold encoded file contents as text; Convert.FromBase64String turns
        /// them into bytes.
        /// </summary>
        public string xml_base64_bytes { get; set; }

        public string application_response_base64_bytes { get; set; }

        public string attached_document_base64_bytes { get; set; }

        public string pdf_base64_bytes { get; set; }

        public string zip_base64_bytes { get; set; }

        public int? type_environment_id { get; set; }

        public JSONNE payload { get; set; }
    }
}
