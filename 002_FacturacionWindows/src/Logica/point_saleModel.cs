namespace Logica
{
    /// <summary>
    /// Point-of-sale block: the till's plate and place, the cashier, the till type, the sale code
    /// (prefix and number) and the subtotal.
    /// </summary>
    public class point_saleModel
    {
        public string box_plate { get; set; }
        public string location_box { get; set; }
        public string cashier { get; set; }
        public string type_box { get; set; }
        public string sale_code { get; set; }
        public decimal subtotal { get; set; }
    }
}
