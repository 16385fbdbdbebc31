/*
 * Environment with only type_environment_id; environmentCompletaModel adds id and pin.
 */
namespace Logica
{
    public class environment_Model
    {
        public int type_environment_id { get; set; }
    }
}
