/*
 * Customer block used by all four document payloads. type_liability_id is a string while the other
 * ids are ints, so its value is quoted in the JSON instead of written as a number.
 */
namespace Logica
{
    public class customer_Model
    {
        public string identification_number { get; set; }
        public int type_document_identification_id { get; set; }
        public int type_organization_id { get; set; }
        public int municipality_id { get; set; }
        public int type_regime_id { get; set; }
        public string type_liability_id { get; set; }
        public int tax_detail_id { get; set; }
        public string name { get; set; }
        public string trade_name { get; set; }
        public string phone { get; set; }
        public string address { get; set; }
        public string email { get; set; }
    }
}
