/*
 * Document totals, every amount held as a decimal.
 */
using Newtonsoft.Json;

namespace Logica
{
    public class legal_monetary_totals_Model
    {
        public decimal line_extension_amount { get; set; }
        public decimal tax_exclusive_amount { get; set; }
        public decimal tax_inclusive_amount { get; set; }

        /// <summary>
        /// As a decimal? with Ignore, a null payable_rounding_amount is omitted from the JSON,
        /// while 0 is still written as 0.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public decimal? payable_rounding_amount { get; set; }

        public decimal payable_amount { get; set; }
    }
}
