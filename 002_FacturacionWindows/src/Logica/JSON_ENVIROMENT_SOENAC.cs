/*
 * Wraps one environment_Model, so it serializes as an object under the key environment holding
 * only type_environment_id.
 */
namespace Logica
{
    public class JSON_ENVIROMENT_SOENAC
    {
        public environment_Model environment { get; set; }

    }
}
