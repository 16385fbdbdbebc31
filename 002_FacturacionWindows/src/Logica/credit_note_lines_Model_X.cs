/*
 * One credit note line, field for field the same shape as invoice_lines_Model_X; quantities and
 * amounts are decimal, while unit_measure_id and base_quantity are int.
 */
using System.Collections.Generic;

namespace Logica
{

    public class credit_note_lines_Model_X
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
