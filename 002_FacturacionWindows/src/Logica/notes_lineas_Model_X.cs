/*
 * Line-level note with one text field, the same shape as notes_Model_X.
 */
namespace Logica
{
   
    public class notes_lineas_Model_X
    {
        public string text { get; set; }
    }
}
