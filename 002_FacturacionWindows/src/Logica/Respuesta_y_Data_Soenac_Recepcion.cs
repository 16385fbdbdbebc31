/*
 * Models a paged listing of received invoices: RespuestaSoenacRecepcionModel carries the page
 * counters and a data list whose dataModel items each hold one invoice.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Logica
{
    public class RespuestaSoenacRecepcionModel
    {
        /// <summary>
        /// Every counter is nullable, so a missing value reads as null rather than 0.
        /// </summary>
        public int? current_page { get; set; }
        public List<dataModel> data { get; set; }
        public int? total { get; set; }
        public int? per_page { get; set; }
        public int? last_page { get; set; }
        public int? from { get; set; }
        public int? to { get; set; }
    }

    /// <summary>
    /// Its fields share the names and types of FacturasCompraRecepcion's matching properties,
    /// without Id or the audit fields.
    /// </summary>
    public class dataModel
    {
        public bool? is_valid { get; set; }
        public DateTime? date { get; set; }
        public string number { get; set; }
        public string uuid { get; set; }
        public DateTime? issue_date { get; set; }
        public DateTime? expedition_date { get; set; }
        public DateTime? due_date { get; set; }
        public string name { get; set; }
        public string identification_number { get; set; }
        public decimal? total { get; set; }
    }

    
}
