/*
 * Withholding entry; unlike tax_totals_Model_X, its percent is decimal, so a value such as 2.5
 * stays exact.
 */
namespace Logica
{
  
    public class withholding_tax_totals_Model_X
    {
        public int tax_id { get; set; }
        public decimal percent { get; set; }
        public decimal tax_amount { get; set; }
        public decimal taxable_amount { get; set; }
    }
}
