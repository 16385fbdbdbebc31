/*
 * One invoice line. Notes, allowance_charges and tax_totals are List<object>, so their entries are
 * untyped, and base_quantity is an int while invoiced_quantity allows decimals such as 1.5.
 */
using System.Collections.Generic;

namespace Logica
{

    public class invoice_lines_Model_X
    {
        public List<object> notes { get; set; }
        public int unit_measure_id { get; set; }
        public decimal invoiced_quantity { get; set; }
        public decimal line_extension_amount { get; set; }
        public List<object> allowance_charges { get; set; }
        public List<object> tax_totals { get; set; }
        public string description { get; set; }
        public string code { get; set; }
        public decimal price_amount { get; set; }
        public int base_quantity { get; set; }

    }
}
