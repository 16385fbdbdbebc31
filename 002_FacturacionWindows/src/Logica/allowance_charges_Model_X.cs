namespace Logica
{
    /// <summary>
    /// One discount or charge on an invoice line; charge_indicator false marks a discount.
    /// </summary>
    public class allowance_charges_Model_X
    {
        public bool charge_indicator { get; set; }
        public string allowance_charge_reason { get; set; }
        public decimal amount { get; set; }
        public decimal base_amount { get; set; }
    }
}
