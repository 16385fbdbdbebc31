/*
 * Classes describing the request body for a payroll document, serialized by Json.NET. JSONNE is
 * the root: it nests environment, sequence number, employer, employee, period, payment, earnings
 * and deductions, and carries the totals. Property names are the JSON keys as written, so renaming
 * a property changes the wire format unless a JsonProperty attribute pins the key. Several list
 * properties are typed List<object>, so any item shape serializes. The classes ending in _X match
 * those item shapes, but nothing here ties them to the lists.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Logica
{
    public class JSONNE
    {
        public bool sync { get; set; }

        public environmentModel environment { get; set; }

        public xml_sequence_numberModel xml_sequence_number { get; set; }

        public general_informationModel general_information { get; set; }

        public employerModel employer { get; set; }

        public employeeModel employee { get; set; }

        public periodModel period { get; set; }

        public paymentModel payment { get; set; }

        /// <summary>
        /// Items are untyped; payment_datesModel_X has the matching shape, a single date string.
        /// </summary>
        public List<object> payment_dates { get; set; }

        public earnModel earn { get; set; }

        public deductionModel deduction { get; set; }

        /// <summary>
        /// rounding and the three totals are sent as given; nothing here checks that total equals
        /// accrued_total minus deductions_total.
        /// </summary>
        public decimal rounding { get; set; }

        public decimal accrued_total { get; set; }

        public decimal deductions_total { get; set; }

        public decimal total { get; set; }
    }
    /// <summary>
    /// Also used by JSON_NA_NE, so any change here alters both request bodies.
    /// </summary>
    public class environmentModel
    {
        public int type_environment_id { get; set; }

        public string id { get; set; }

        public string pin { get; set; }
    }

    public class xml_sequence_numberModel
    {
        /// <summary>
        /// The attribute repeats the property name, so the key stays prefix even if the property is
        /// renamed.
        /// </summary>
        [JsonProperty("prefix")]
        public string prefix { get; set; }

        public int number { get; set; }
    }

    public class general_informationModel
    {
        public int payroll_period_id { get; set; }
    }

    public class employerModel
    {        

        /// <summary>
        /// This is an int, while employeeModel uses a long for its identification_number, so
        /// employer numbers above 2147483647 do not fit.
        /// </summary>
        public int identification_number { get; set; }

        public int municipality_id { get; set; }

        public string address { get; set; }

        public string name { get; set; }        
    }


    public class employeeModel
    {
        public int type_worker_id { get; set; }

        public int subtype_worker_id { get; set; }

        public bool high_risk_pension { get; set; }

        public int type_document_identification_id { get; set; }

        public long identification_number { get; set; }

        public string surname { get; set; }

        public string second_surname { get; set; }

        public string first_name { get; set; }

        public int municipality_id { get; set; }

        public string address { get; set; }

        public bool integral_salary { get; set; }

        public int type_contract_id { get; set; }

        public decimal salary { get; set; }
    }

    /// <summary>
    /// The dates are plain strings sent exactly as set; no date format is applied here.
    /// </summary>
    public class periodModel
    {
        public string admission_date { get; set; }

        public string settlement_start_date { get; set; }

        public string settlement_end_date { get; set; }

        public int amount_time { get; set; }

        public string date_issue { get; set; }
    }

    public class paymentModel
    {
        public int payment_form_id { get; set; }

        public int payment_method_id { get; set; }

        public string bank { get; set; }

        public string account_type { get; set; }

        public string account_number { get; set; }
    }
    public class payment_datesModel_X
    {
        public string date { get; set; }
    }

    /// <summary>
    /// transports, primas, layoffs, vacation, bonuses and assistances are the names
    /// IgnoreJsonAttributesResolver can hide when it is used to serialize this graph.
    /// </summary>
    public class earnModel
    {
        public basicModel basic { get; set; }

        public List<object> transports { get; set; }

        public primasModel primas { get; set; }

        public layoffsModel layoffs { get; set; }

        public vacationModel vacation { get; set; }

        public List<object> bonuses { get; set; }        

        public List<object> assistances { get; set; }
    }

    public class basicModel
    {
        public int worked_days { get; set; }

        public decimal worker_salary { get; set; }
    }

    public class transportsModel_X
    {
        public decimal transportation_assistance { get; set; }
    }

    public class primasModel
    {
        public int quantity { get; set; }

        public decimal payment { get; set; }
    }

    public class layoffsModel
    {
        public decimal payment { get; set; }

        public decimal percentage { get; set; }

        public decimal interest_payment { get; set; }
    }

    /// <summary>
    /// The resolver can hide common and compensated separately; it hides vacation itself only when
    /// both are off.
    /// </summary>
    public class vacationModel
    {
        public List<object> common { get; set; }

        public List<object> compensated { get; set; }
    }

    public class commonModel_X
    {
        public int quantity { get; set; }

        public decimal payment { get; set; }
    }

    public class compensatedModel_X
    {
        public int quantity { get; set; }

        public decimal payment { get; set; }
    }

    public class bonusesModel_X
    {
        public decimal non_salary_payment { get; set; }
    }

    
    public class assistancesModel_X
    {
        public decimal payment { get; set; }
    }

    /// <summary>
    /// Both percentage fields are int, so fractional rates cannot be expressed; the payments are
    /// decimal.
    /// </summary>
    public class deductionModel
    {
        public healthModel health { get; set; }

        public pension_fundModel pension_fund { get; set; }
    }

    public class healthModel
    {
        public int percentage { get; set; }

        public decimal payment { get; set; }
    }

    public class pension_fundModel
    {
        public int percentage { get; set; }

        public decimal payment { get; set; }
    }

}
