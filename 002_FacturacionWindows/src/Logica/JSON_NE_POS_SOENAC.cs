/*
 * Credit note payload that points to an earlier document through billing_reference and states a
 * correction concept, with credit_note_lines in place of invoice lines and no due date.
 */
using System.Collections.Generic;

namespace Logica
{

    public class JSON_NE_POS_SOENAC
    {
        public discrepancy_response_Model discrepancy_response { get; set; }
        public billing_reference_Model billing_reference { get; set; }
        public int number { get; set; }
        public resolution_Model resolution { get; set; }
        /// <summary>
        /// Unlike JSON_NE_SOENAC, the environment here is environmentCompletaModel, so id and pin
        /// are sent alongside the environment type.
        /// </summary>
        public environmentCompletaModel environment { get; set; }
        public branch_office_Model branch_office { get; set; }
        public bool sync { get; set; }
        public List<object> notes { get; set; }
        public int type_operation_id { get; set; }
        public int type_document_id { get; set; }

        public string date { get; set; }
        public string time { get; set; }
        public customer_Model customer { get; set; }
        public List<object> payment_forms { get; set; }
        public legal_monetary_totals_Model legal_monetary_totals { get; set; }

        public List<object> credit_note_lines { get; set; }
    }
}
