/*
 * Software manufacturer details: person names, business name and software name, all strings.
 */
namespace Logica
{
   public class software_manufacturerModel
	{
		public string names_and_surnames { get; set; }
		public string business_name { get; set; }
		public string software_name { get; set; }
	}

}
