/*
 * Tax total entry; percent is an int, so a percent such as 2.5 cannot be held.
 */
namespace Logica
{
   
    public class tax_totals_Model_X
    {
        public int tax_id { get; set; }
        public decimal tax_amount { get; set; }
        public decimal taxable_amount { get; set; }
        public int percent { get; set; }
    }
}
