/*
 * A note entry holding a single text string.
 */
namespace Logica
{
    public class notes_Model_X
    {
        public string text { get; set; }
    }
}
