/*
 * Resolution reference: a string prefix and an int from and to range.
 */
namespace Logica
{
   
    public class resolution_Model
    {
        public string prefix { get; set; }
        public int from { get; set; }
        public int to { get; set; }
    }
}
