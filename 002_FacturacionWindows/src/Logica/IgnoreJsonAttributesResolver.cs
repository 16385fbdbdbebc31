/*
 * Json.NET contract resolver that hides optional payroll sections from serialized output, using
 * seven flags fixed at construction. For each type Json.NET resolves, CreateProperties takes the
 * base property list. It sets Ignored on any property whose JSON name is one of the section names
 * and whose flag is false. Matching is by name alone, so the rule applies to that name on every
 * type in the object graph.
 */
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;

namespace Logica
{
    internal class IgnoreJsonAttributesResolver : DefaultContractResolver
    {        
        /// <summary>
        /// True keeps the section with the matching JSON name; false hides it.
        /// </summary>
        public bool blnTransports { get; set; }
        public bool blnPrimas { get; set; }
        public bool blnCommon { get; set; }
        public bool blnCompensated { get; set; }
        public bool blnCesantias { get; set; }
        public bool blnBonuses { get; set; }
        public bool blnAssistances { get; set; }

        /// <summary>
        /// The parameters map in order onto the seven flags; the two vacation parameters feed
        /// blnCommon and blnCompensated.
        /// </summary>
        public IgnoreJsonAttributesResolver(bool blnTransportsPrivado, bool blnPrimasPrivado, bool blnVacacionesComunesPrivado, bool blnVacacionesCompensadasPrivado,
                                            bool blnCesantiasPrivado, bool blnBonusesPrivado, bool blnAssistancesPrivado) 
        {
            blnTransports = blnTransportsPrivado;
            blnPrimas = blnPrimasPrivado;
            blnCommon = blnVacacionesComunesPrivado;
            blnCompensated = blnVacacionesCompensadasPrivado;
            blnCesantias = blnCesantiasPrivado;
            blnBonuses = blnBonusesPrivado;
            blnAssistances = blnAssistancesPrivado;
        }
       
        protected override IList<JsonProperty> CreateProperties(System.Type type, Newtonsoft.Json.MemberSerialization memberSerialization)
        {
            // The loop only flips Ignored on the base list and never removes entries, so unmatched
            // properties keep their default handling.
            IList<JsonProperty> list = base.CreateProperties(type, memberSerialization);

            foreach (JsonProperty jsonProperty in list)
            {
                // Names are compared exactly, case included, with PropertyName, which is the JSON
                // key. The vacation branch is entered only when both vacation kinds are off, so it
                // always sets Ignored true. With blnCommon and blnCompensated both false, vacation
                // is dropped. With either one true, no branch matches and vacation keeps its base
                // setting.
                if (jsonProperty.PropertyName == "transports")                
                    jsonProperty.Ignored = (blnTransports) ? false : true;                
                else if (jsonProperty.PropertyName == "primas")
                    jsonProperty.Ignored = (blnPrimas) ? false : true;
                else if (jsonProperty.PropertyName == "common")
                    jsonProperty.Ignored = (blnCommon) ? false : true;
                else if (jsonProperty.PropertyName == "compensated")
                    jsonProperty.Ignored = (blnCompensated) ? false : true;
                else if (jsonProperty.PropertyName == "vacation" && (!blnCommon && !blnCompensated))
                    jsonProperty.Ignored = (blnCompensated) ? false : true;
                else if (jsonProperty.PropertyName == "layoffs")
                    jsonProperty.Ignored = (blnCesantias) ? false : true;
                else if (jsonProperty.PropertyName == "bonuses")
                    jsonProperty.Ignored = (blnBonuses) ? false : true;
                else if (jsonProperty.PropertyName == "assistances")
                    jsonProperty.Ignored = (blnAssistances) ? false : true;                
            }

            return list;
        }
    }
}
