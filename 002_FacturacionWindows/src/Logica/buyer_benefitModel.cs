/*
 * Buyer benefit entry; points is an int, so fractional points cannot be stored.
 */
namespace Logica
{
    public class buyer_benefitModel
    {
        public string code { get; set; }
        public string names_and_surnames { get; set; }
        public int points { get; set; }
    }
}
