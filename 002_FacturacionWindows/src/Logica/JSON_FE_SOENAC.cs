/*
 * Top-level invoice-style payload that groups numbering, environment, branch office, customer,
 * payment forms, withholding totals, monetary totals and line data into one object.
 */
using System.Collections.Generic;

namespace Logica
{
    public class JSON_FE_SOENAC
    {
        public int number { get; set; }
        /// <summary>
        /// The resolution is referenced here by a plain int id, whereas the credit note payloads
        /// carry a resolution object.
        /// </summary>
        public int resolution_id { get; set; }
        public environment_Model environment { get; set; }
        public branch_office_Model branch_office { get; set; }
        public bool sync { get; set; }
        /// <summary>
        /// These List&lt;object&gt; fields accept any element type, so each entry's JSON shape is
        /// whatever object the caller adds.
        /// </summary>
        public List<object> notes { get; set; }
        public int type_operation_id { get; set; }
        public int type_document_id { get; set; }
        public string due_date { get; set; }
        public string date { get; set; }
        public string time { get; set; }
        public customer_Model customer { get; set; }
        public List<object> payment_forms { get; set; }
        public List<object> withholding_tax_totals { get; set; }

        public legal_monetary_totals_Model legal_monetary_totals { get; set; }
        public List<object> invoice_lines { get; set; }

    }
}
