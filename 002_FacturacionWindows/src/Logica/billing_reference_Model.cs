/*
 * Points to a prior document by number, uuid and issue_date, all kept as strings.
 */
namespace Logica
{
   
    public class billing_reference_Model
    {
        public string number { get; set; }
        public string uuid { get; set; }
        public string issue_date { get; set; }
    }
}
