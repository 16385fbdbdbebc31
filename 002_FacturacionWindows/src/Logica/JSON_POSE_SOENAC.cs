/*
 * Invoice-style payload that extends the JSON_FE_SOENAC fields with software manufacturer, buyer
 * benefit and point of sale sections. It also carries a full resolution object and an environment
 * with id and pin.
 */
using System.Collections.Generic;

namespace Logica
{


    public class JSON_POSE_SOENAC
    {
        /// <summary>
        /// number is a plain int, so it is sent as 0 if never assigned.
        /// </summary>
        public int number { get; set; }
        public resolutionCompleta_Model resolution { get; set; }
        public environmentCompletaModel environment { get; set; }
        public software_manufacturerModel software_manufacturer { get; set; }
        public buyer_benefitModel buyer_benefit { get; set; }
        public point_saleModel point_sale { get; set; }
        public branch_office_Model branch_office { get; set; }
        /// <summary>
        /// sync is a non-nullable bool, so with default serializer settings it is always present in
        /// the JSON, and an unset value goes out as false.
        /// </summary>
        public bool sync { get; set; }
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
