/*
 * Environment variant that adds a string id and pin to type_environment_id.
 */
namespace Logica
{
    public class environmentCompletaModel
    {
        public int type_environment_id { get; set; }
        public string id { get; set; }
        public string pin { get; set; }
    }
}
