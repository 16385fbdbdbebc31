/*
 * Request body for a payroll note. It shares the environment, sequence number, general information
 * and employer classes with JSONNE, so changes to those classes affect both bodies.
 */
namespace Logica
{
    public class JSON_NA_NE
    {
        public int type_payroll_note_id { get; set; }

        /// <summary>
        /// number, uuid and issue_date are all strings, sent exactly as set.
        /// </summary>
        public payroll_referenceModel payroll_reference { get; set; }

        public bool sync { get; set; }

        public environmentModel environment { get; set; }

        public xml_sequence_numberModel xml_sequence_number { get; set; }

        public general_informationModel general_information { get; set; }

        public employerModel employer { get; set; }        
    }

    public class payroll_referenceModel
    {
        public string number { get; set; }

        public string uuid { get; set; }

        public string issue_date { get; set; }
    }
}
