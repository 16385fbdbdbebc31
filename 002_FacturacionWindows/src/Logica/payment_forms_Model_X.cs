namespace Logica
{
    /// <summary>
    /// One payment form of a sale: form (1 cash, 2 credit), method, due date and days to it.
    /// </summary>
    public class payment_forms_Model_X
    {
        public int payment_form_id { get; set; }
        public int payment_method_id { get; set; }
        public string payment_due_date { get; set; }
        public int duration_measure { get; set; }
    }
}
