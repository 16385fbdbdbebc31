/*
 * Shapes the body of a document email request: a recipient list, the PDF as base64 text, and two
 * optional link fields.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Logica
{
    public class EnvioEmail_Model
    {
        public List<object> to { get; set; }

        public string pdf_base64_bytes { get; set; }

        /// <summary>
        /// With NullValueHandling.Ignore, a null page_link or document_link is left out of the JSON
        /// instead of being written as null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string page_link { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DocumentoEnlaceCorreo_Model document_link { get; set; }
    }

    public class DocumentoEnlaceCorreo_Model
    {
        public string url { get; set; }
        public string label { get; set; }
        public string notes { get; set; }
    }

    public class to_Model_X
    {
        public string email { get; set; }
    }
}
