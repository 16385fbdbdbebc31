/*
 * Holds only the correction concept id for a credit note, as an int.
 */
namespace Logica
{
   
    public class discrepancy_response_Model
    {
        public int correction_concept_id { get; set; }
    }
}
