/*
 * Branch office details: municipality as an int id, plus trade name, phone and address as strings.
 */
namespace Logica
{
    public class branch_office_Model
    {
        public int municipality_id { get; set; }
        public string trade_name { get; set; }
        public string phone { get; set; }
        public string address { get; set; }
    }
}
