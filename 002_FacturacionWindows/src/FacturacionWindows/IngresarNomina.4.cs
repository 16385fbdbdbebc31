/*
 * Builds an electronic payroll document for one stored payroll record, posts it as JSON to a web
 * service, saves the reply back onto the record and reports the outcome. EnviarJSON_NE_Soenac
 * reads the system parameters, the payroll row, the company, the employee and several lookup rows,
 * then maps them into the JSONNE model. It serializes the model with section flags taken from the
 * form's checkboxes, sends it, and stores the parsed response through Nominas. The private helpers
 * work on the same form controls: they compute worked days, the health and pension percentages and
 * the document totals from the text boxes, and fill the combo boxes. The checkboxes are the shared
 * state, since they decide both which earnings count in the totals and which sections are sent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using Dapper;
using Newtonsoft.Json;
using Logica;
namespace FacturacionWindows
{
    public partial class IngresarNomina : FormBase
    {
        /// <summary>
        /// Returns "OK" when the reply counts as accepted, a multi-line status summary when it does
        /// not, or "Error: " plus the exception message when any step throws. Each query object is
        /// read only at row 0 of its DT, so a missing payroll, employee, parameter or lookup row
        /// throws and is caught at the end. Nothing is sent in that case.
        /// </summary>
        public string EnviarJSON_NE_Soenac(int intIdNomina)
        {
            try
            {
                // The parameters row supplies the software id and pin, the employer
                // identification, municipality and address, and the bearer token used for the
                // request.
                ParametrosSistema objParametrosSistema = new ParametrosSistema();
                objParametrosSistema.ConsultarParametrosSistema();
                Nominas objNominas = new Nominas();
                objNominas.Id = intIdNomina;
                objNominas.ConsultarNominas();
                Empresas objEmpresas = new Empresas();
                objEmpresas.ConsultarEmpresas();
                Empleados objEmpleados = new Empleados();
                // The employee id comes from the payroll row, so the payroll must be queried
                // before the employee.
                objEmpleados.Id = Convert.ToInt32(objNominas.DT.Rows[0]["IdEmpleado"]);
                objEmpleados.ConsultarEmpleados();
                // Numero is split into a four-character prefix and a numeric remainder: a Numero
                // of "NOMI15" gives prefix "NOMI" and number 15. A value shorter than four
                // characters, or one with a non-numeric tail, throws and ends in the "Error:"
                // return. type_environment_id is fixed at 1 here, whatever is stored.
                JSONNE JSON = new JSONNE() { sync = true, xml_sequence_number = new xml_sequence_numberModel() {
                    prefix = objNominas.DT.Rows[0]["Numero"].ToString().Substring(0, 4), number = Convert.ToInt32(objNominas.DT.Rows[0]["Numero"].ToString().Substring(4, objNominas.DT.Rows[0]["Numero"].ToString().Length -4))
                }, environment = new environmentModel()
                {
                    type_environment_id = 1,
                    id = objParametrosSistema.DT.Rows[0]["IdSoftwareNE"].ToString(),
                    pin = objParametrosSistema.DT.Rows[0]["PinSoftwareNE"].ToString()
                } };
                // The payroll row stores internal ids. Each ValoresXTabla query by Id returns a
                // row whose Descripcion column holds the numeric code placed in the JSON, so
                // Descripcion must parse as an integer. The object is re-created before every
                // lookup, so no earlier filter carries over.
                ValoresXTabla objValoresXTabla = new ValoresXTabla();
                objValoresXTabla.Id = Convert.ToInt32(objNominas.DT.Rows[0]["IdPeriodoPago"]);
                objValoresXTabla.ConsultarValoresXTabla();
                JSON.general_information = new general_informationModel()
                {
                    payroll_period_id = Convert.ToInt32(objValoresXTabla.DT.Rows[0]["Descripcion"])
                };
                // The identification number is converted to Int32, so the stored value must be
                // numeric and fit in a 32-bit integer. The name comes from row 0 of the company
                // table.
                JSON.employer = new employerModel()
                {
                    identification_number = Convert.ToInt32(objParametrosSistema.DT.Rows[0]["IdentificadorEmpresa"]),
                    municipality_id = Convert.ToInt32(objParametrosSistema.DT.Rows[0]["IdMunicipioNE"]),
                    address = objParametrosSistema.DT.Rows[0]["Direccion"].ToString(),
                    name = objEmpresas.DT.Rows[0]["RazonSocial"].ToString()
                };
                JSON.employee = new employeeModel();
                objValoresXTabla = new ValoresXTabla();
                objValoresXTabla.Id = Convert.ToInt32(objNominas.DT.Rows[0]["IdTipoTrabajador"]);
                objValoresXTabla.ConsultarValoresXTabla();
                JSON.employee.type_worker_id = Convert.ToInt32(objValoresXTabla.DT.Rows[0]["Descripcion"]);
                objValoresXTabla = new ValoresXTabla();
                objValoresXTabla.Id = Convert.ToInt32(objNominas.DT.Rows[0]["IdSubTipoTrabajador"]);
                objValoresXTabla.ConsultarValoresXTabla();
                JSON.employee.subtype_worker_id = Convert.ToInt32(objValoresXTabla.DT.Rows[0]["Descripcion"]);
                // high_risk_pension and integral_salary are always sent as false.
                JSON.employee.high_risk_pension = false;
                objValoresXTabla = new ValoresXTabla();
                objValoresXTabla.Id = Convert.ToInt32(objEmpleados.DT.Rows[0]["IdTipoIdentidad"]);
                objValoresXTabla.ConsultarValoresXTabla();
                JSON.employee.type_document_identification_id = Convert.ToInt32(objValoresXTabla.DT.Rows[0]["Descripcion"]);
                // NumIdentidad goes through Int64, so it must be purely numeric. Separators or
                // letters throw.
                JSON.employee.identification_number = Convert.ToInt64(objEmpleados.DT.Rows[0]["NumIdentidad"]);
                JSON.employee.surname = objEmpleados.DT.Rows[0]["ApellidoPrimero"].ToString();
                JSON.employee.second_surname = objEmpleados.DT.Rows[0]["ApellidoSegundo"].ToString();
                JSON.employee.first_name = objEmpleados.DT.Rows[0]["Nombres"].ToString();
                // The employee's municipality is the same IdMunicipioNE parameter used for the
                // employer, not a value from the employee row.
                JSON.employee.municipality_id = Convert.ToInt32(objParametrosSistema.DT.Rows[0]["IdMunicipioNE"]);
                JSON.employee.address = objEmpleados.DT.Rows[0]["DirCasa"].ToString();
                JSON.employee.integral_salary = false;
                objValoresXTabla = new ValoresXTabla();
                objValoresXTabla.Id = Convert.ToInt32(objNominas.DT.Rows[0]["IdTipoContrato"]);
                objValoresXTabla.ConsultarValoresXTabla();
                JSON.employee.type_contract_id = Convert.ToInt32(objValoresXTabla.DT.Rows[0]["Descripcion"]);
                JSON.employee.salary = Convert.ToDecimal(objNominas.DT.Rows[0]["SalarioBasico"]);
                // All dates are sent as date-only "yyyy-MM-dd" strings, so any time of day stored
                // with them is dropped.
                JSON.period = new periodModel()
                {
                    admission_date = Convert.ToDateTime(objNominas.DT.Rows[0]["FechaAdmision"]).Date.ToString("yyyy-MM-dd"),
                    settlement_start_date = Convert.ToDateTime(objNominas.DT.Rows[0]["FechaInicio"]).Date.ToString("yyyy-MM-dd"),
                    settlement_end_date = Convert.ToDateTime(objNominas.DT.Rows[0]["FechaFin"]).Date.ToString("yyyy-MM-dd"),
                    amount_time = Convert.ToInt32(objNominas.DT.Rows[0]["DiasPeriodo"]),
                    date_issue = Convert.ToDateTime(objNominas.DT.Rows[0]["FechaEmision"]).Date.ToString("yyyy-MM-dd")
                };
                JSON.payment = new paymentModel();
                objValoresXTabla = new ValoresXTabla();
                objValoresXTabla.Id = Convert.ToInt32(objNominas.DT.Rows[0]["IdFormaPagoSoenac"]);
                objValoresXTabla.ConsultarValoresXTabla();
                JSON.payment.payment_form_id = Convert.ToInt32(objValoresXTabla.DT.Rows[0]["Descripcion"]);
                objValoresXTabla = new ValoresXTabla();
                objValoresXTabla.Id = Convert.ToInt32(objNominas.DT.Rows[0]["IdMedioPago"]);
                objValoresXTabla.ConsultarValoresXTabla();
                JSON.payment.payment_method_id = Convert.ToInt32(objValoresXTabla.DT.Rows[0]["Descripcion"]);
                // IdMedioPago is compared as text against the integer values of the two enum
                // members. Only these two payment methods send a bank, an account type and an
                // account number.
                if (objNominas.DT.Rows[0]["IdMedioPago"].ToString() == Convert.ToInt32(Enumeradores.MediosPagoNE.CONSIGNACION).ToString() || objNominas.DT.Rows[0]["IdMedioPago"].ToString() == Convert.ToInt32(Enumeradores.MediosPagoNE.NEQUI_DAVIPLATA_ETC).ToString())
                {
                    JSON.payment.bank = objNominas.DT.Rows[0]["Banco"].ToString();
                    objValoresXTabla = new ValoresXTabla();
                    objValoresXTabla.Id = Convert.ToInt32(objNominas.DT.Rows[0]["IdTipoCuentaBanco"]);
                    objValoresXTabla.ConsultarValoresXTabla();
                    // The account type is taken from the lookup's Valor column, unlike the other
                    // lookups, which use Descripcion.
                    JSON.payment.account_type = objValoresXTabla.DT.Rows[0]["Valor"].ToString();
                    JSON.payment.account_number = objNominas.DT.Rows[0]["NumeroCuentaBanco"].ToString();
                }
                else
                {
                    // Other payment methods send empty strings for the three bank fields rather
                    // than leaving them unset.
                    JSON.payment.bank = "";
                    JSON.payment.account_type = "";
                    JSON.payment.account_number = "";
                }
                // payment_dates is a list of object holding a single entry, so the element is cast
                // back to its model type to set the date.
                JSON.payment_dates = new List<object>();
                JSON.payment_dates.Add(new payment_datesModel_X());
                ((payment_datesModel_X)JSON.payment_dates[0]).date = Convert.ToDateTime(objNominas.DT.Rows[0]["FechaPago"]).Date.ToString("yyyy-MM-dd");
                JSON.earn = new earnModel();
                JSON.earn.basic = new basicModel()
                {
                    worked_days = Convert.ToInt32(objNominas.DT.Rows[0]["DiasTrabajadosPeriodo"]),
                    worker_salary = Convert.ToDecimal(objNominas.DT.Rows[0]["SalarioPeriodo"])
                };
                // The transports list always gets one element. When the checkbox is off, its
                // amount keeps the model's default, and the same checkbox state is passed to
                // Serialize.
                JSON.earn.transports = new List<object>();
                JSON.earn.transports.Add(new transportsModel_X());
                // The checkboxes are read from the form at send time, not from the stored record,
                // so the form's current state decides which stored amounts are filled in.
                if (chkAuxilioTransporte.Checked)
                {
                    ((transportsModel_X)JSON.earn.transports[0]).transportation_assistance = Convert.ToDecimal(objNominas.DT.Rows[0]["AuxilioTransporte"]);
                }
                JSON.earn.primas = new primasModel();
                if (chkPrima.Checked)
                {
                    JSON.earn.primas.quantity = Convert.ToInt32(objNominas.DT.Rows[0]["DiasCalculoPrima"]);
                    JSON.earn.primas.payment = Convert.ToDecimal(objNominas.DT.Rows[0]["PagoPrima"]);
                }
                // The common and compensated vacation lists are created only when their checkbox
                // is on; otherwise they are left as vacationModel sets them.
                JSON.earn.vacation = new vacationModel();
                if (chkVacacionesComunes.Checked)
                {
                    JSON.earn.vacation.common = new List<object>();
                    JSON.earn.vacation.common.Add(new commonModel_X());
                    ((commonModel_X)JSON.earn.vacation.common[0]).quantity = Convert.ToInt32(objNominas.DT.Rows[0]["VacacionesComunesCantidadDias"]);
                    ((commonModel_X)JSON.earn.vacation.common[0]).payment = Convert.ToDecimal(objNominas.DT.Rows[0]["VacacionesComunesPago"]);
                }
                if (chkVacacionesCompensadas.Checked)
                {
                    JSON.earn.vacation.compensated = new List<object>();
                    JSON.earn.vacation.compensated.Add(new compensatedModel_X());
                    ((compensatedModel_X)JSON.earn.vacation.compensated[0]).quantity = Convert.ToInt32(objNominas.DT.Rows[0]["VacacionesCompensadasCantidadDias"]);
                    ((compensatedModel_X)JSON.earn.vacation.compensated[0]).payment = Convert.ToDecimal(objNominas.DT.Rows[0]["VacacionesCompensadasPago"]);
                }
                JSON.earn.layoffs = new layoffsModel();
                if (chkCesantias.Checked)
                {
                    // The severance payment is converted to Int32, while its percentage and
                    // interest keep decimal precision.
                    JSON.earn.layoffs.payment = Convert.ToInt32(objNominas.DT.Rows[0]["PagoCesantias"]);
                    JSON.earn.layoffs.percentage = Convert.ToDecimal(objNominas.DT.Rows[0]["PorcentajeInteresCesantias"]);
                    JSON.earn.layoffs.interest_payment = Convert.ToDecimal(objNominas.DT.Rows[0]["PagoInteresCesantias"]);
                }
                // Like transports, bonuses always holds one element, and its amount is set only
                // when the checkbox is on.
                JSON.earn.bonuses = new List<object>();
                JSON.earn.bonuses.Add(new bonusesModel_X());
                if (chkBonificacionNoSalarial.Checked)
                {
                    ((bonusesModel_X)JSON.earn.bonuses[0]).non_salary_payment = Convert.ToDecimal(objNominas.DT.Rows[0]["BonificacionPagoNoSalarial"]);
                }
                // assistances starts empty and gets one entry per checked allowance, food first
                // and then lodging, so with both checked it holds two entries in that order.
                JSON.earn.assistances = new List<object>();
                if (chkAuxilioAlimentacion.Checked)
                {
                    assistancesModel_X objAssistancesModel_X = new assistancesModel_X();
                    objAssistancesModel_X.payment = Convert.ToDecimal(objNominas.DT.Rows[0]["AuxilioAlimentacionPago"]);
                    JSON.earn.assistances.Add(objAssistancesModel_X);
                }
                if (chkAuxilioHospedaje.Checked)
                {
                    assistancesModel_X objAssistancesModel_X = new assistancesModel_X();
                    objAssistancesModel_X.payment = Convert.ToDecimal(objNominas.DT.Rows[0]["AuxilioHospedajePago"]);
                    JSON.earn.assistances.Add(objAssistancesModel_X);
                }
                JSON.deduction = new deductionModel();
                // Both percentages are converted to Int32, so a stored 4.0 is sent as 4. A
                // fractional value such as 4.5 is rounded by Convert.ToInt32 to the nearest even
                // integer, which is 4.
                JSON.deduction.health = new healthModel()
                {
                    percentage = Convert.ToInt32(objNominas.DT.Rows[0]["PorcentajeSalud"]),
                    payment = Convert.ToDecimal(objNominas.DT.Rows[0]["PagoSalud"])
                };
                JSON.deduction.pension_fund = new pension_fundModel()
                {
                    percentage = Convert.ToInt32(objNominas.DT.Rows[0]["PorcentajePension"]),
                    payment = Convert.ToDecimal(objNominas.DT.Rows[0]["PagoPension"])
                };
                // The rounding and the three totals are taken as stored on the payroll record and
                // are not recomputed here.
                JSON.rounding = Convert.ToDecimal(objNominas.DT.Rows[0]["Redondeo"]);
                JSON.accrued_total = Convert.ToDecimal(objNominas.DT.Rows[0]["TotalDevengado"]);
                JSON.deductions_total = Convert.ToDecimal(objNominas.DT.Rows[0]["TotalDeducido"]);
                JSON.total = Convert.ToDecimal(objNominas.DT.Rows[0]["TotalDocumento"]);
                // The seven flags mirror the checkboxes used above. The last one is true when
                // either the food or the lodging allowance is checked, matching the combined
                // assistances list.
                string strJson = Serialize(JSON, chkAuxilioTransporte.Checked, chkPrima.Checked, chkVacacionesComunes.Checked, chkVacacionesCompensadas.Checked, chkCesantias.Checked, chkBonificacionNoSalarial.Checked, chkAuxilioAlimentacion.Checked || chkAuxilioHospedaje.Checked);
                // The base address comes from the SoenacUrl app setting, with the built-in address
                // used when that key is absent. The payroll path is appended in either case.
                string strUrl = (System.Configuration.ConfigurationManager.AppSettings["SoenacUrl"] ?? "https://dacn.apifacturacionelectronica.xyz") + "/api/payroll/102/TEST_SET_ID";
                // ServicePointManager.SecurityProtocol is process-wide, so this TLS 1.2 setting
                // also applies to later requests made anywhere in the application.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpWebRequest objHttpWebRequest = (HttpWebRequest)WebRequest.Create(strUrl);
                // 120000 ms is two minutes. The limit applies to obtaining the request stream and
                // the response.
                objHttpWebRequest.Timeout = 120000;
                objHttpWebRequest.Method = "POST";
                objHttpWebRequest.ContentType = "application/json; charset=utf-8";
                objHttpWebRequest.Headers.Add("Authorization", "Bearer " + objParametrosSistema.DT.Rows[0]["TokenSoenac"].ToString());
                // ContentLength must be the UTF-8 byte count, not the character count: a surname
                // containing "Ñ" adds two bytes for that one character.
                byte[] bytPostmessage = Encoding.GetEncoding("UTF-8").GetBytes(strJson);
                objHttpWebRequest.ContentLength = bytPostmessage.Length;
                Stream objStream = objHttpWebRequest.GetRequestStream();
                objStream.Write(bytPostmessage, 0, bytPostmessage.Length);
                // GetResponse throws WebException for a non-success HTTP status. Such a reply goes
                // to the outer catch, and nothing is written to the record.
                HttpWebResponse objHttpWebResponse = (HttpWebResponse)objHttpWebRequest.GetResponse();
                string strRespuestaSoenac = new StreamReader(objHttpWebResponse.GetResponseStream()).ReadToEnd();
                RespuestaSoenacNominaModel objRespuestaSoenacNominaModel = JsonConvert.DeserializeObject<RespuestaSoenacNominaModel>(strRespuestaSoenac);
                // A fresh Nominas carries only the Id, the sent JSON, the raw reply, the parsed
                // response fields and the modifying user, so the update works with these values
                // alone.
                objNominas = new Nominas();
                objNominas.JsonSoenac = strJson;
                objNominas.RespuestaSoenac = strRespuestaSoenac;
                objNominas.Id = intIdNomina;
                objNominas.is_valid = objRespuestaSoenacNominaModel.is_valid;
                objNominas.is_restored = objRespuestaSoenacNominaModel.is_restored;
                objNominas.algorithm = objRespuestaSoenacNominaModel.algorithm;
                objNominas.@class = objRespuestaSoenacNominaModel.@class;
                objNominas.number = objRespuestaSoenacNominaModel.number;
                objNominas.uuid = objRespuestaSoenacNominaModel.uuid;
                objNominas.issue_date = objRespuestaSoenacNominaModel.issue_date;
                objNominas.expedition_date = objRespuestaSoenacNominaModel.expedition_date;
                objNominas.zip_key = objRespuestaSoenacNominaModel.zip_key;
                objNominas.status_code = objRespuestaSoenacNominaModel.status_code;
                objNominas.status_description = objRespuestaSoenacNominaModel.status_description;
                objNominas.status_message = objRespuestaSoenacNominaModel.status_message;
                objNominas.mail_sending_message = objRespuestaSoenacNominaModel.mail_sending_message;
                objNominas.xml_name = objRespuestaSoenacNominaModel.xml_name;
                objNominas.zip_name = objRespuestaSoenacNominaModel.zip_name;
                objNominas.signature = objRespuestaSoenacNominaModel.signature;
                objNominas.qr_code = objRespuestaSoenacNominaModel.qr_code;
                objNominas.qr_data = objRespuestaSoenacNominaModel.qr_data;
                objNominas.qr_link = objRespuestaSoenacNominaModel.qr_link;
                objNominas.pdf_download_link = objRespuestaSoenacNominaModel.pdf_download_link;
                objNominas.xml_base64_bytes = objRespuestaSoenacNominaModel.xml_base64_bytes;
                objNominas.application_response_base64_bytes = objRespuestaSoenacNominaModel.application_response_base64_bytes;
                objNominas.attached_document_base64_bytes = objRespuestaSoenacNominaModel.attached_document_base64_bytes;
                objNominas.pdf_base64_bytes = objRespuestaSoenacNominaModel.pdf_base64_bytes;
                objNominas.zip_base64_bytes = objRespuestaSoenacNominaModel.zip_base64_bytes;
                objNominas.type_environment_id = objRespuestaSoenacNominaModel.type_environment_id;
                // At most the first three error messages are kept, in order. Any further ones
                // remain only inside the raw reply saved in RespuestaSoenac.
                if (objRespuestaSoenacNominaModel.errors_messages.Count >= 1)
                    objNominas.errors_messages_1 = objRespuestaSoenacNominaModel.errors_messages[0].ToString();
                if (objRespuestaSoenacNominaModel.errors_messages.Count >= 2)
                    objNominas.errors_messages_2 = objRespuestaSoenacNominaModel.errors_messages[1].ToString();
                if (objRespuestaSoenacNominaModel.errors_messages.Count >= 3)
                    objNominas.errors_messages_3 = objRespuestaSoenacNominaModel.errors_messages[2].ToString();
                objNominas.IdUsuarioModifico = VariablesGlobales.IdUsuario;
                // The response is saved before the acceptance check below, so rejected replies are
                // stored on the record as well.
                objNominas.ModificarNominasRespuestaSoenac();
                objStream.Close();
                if (objHttpWebResponse != null)
                    objHttpWebResponse.Close();                
                
                try
                {
                    // A copy of the sent JSON is written to the user's desktop, replacing the
                    // previous copy. Any failure here is swallowed so it cannot change the
                    // method's return value.
                    string desktopUsuario = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "JSONNESOENAC.json");
                    File.WriteAllText(desktopUsuario, strJson);
                }
                catch (Exception) { }
               
                // Acceptance needs all four conditions: is_valid true, a non-blank uuid,
                // status_code equal to EnvioAceptadoSatisfactoriamente, and a non-blank qr_link.
                // Failing any one of them produces the summary instead of "OK".
                if (objNominas.is_valid == false || string.IsNullOrWhiteSpace(objNominas.uuid) || objNominas.status_code != Enumeradores.StatusCodeNE.EnvioAceptadoSatisfactoriamente ||
                    string.IsNullOrWhiteSpace(objNominas.qr_link))
                {
                    string strRespuesta = "";
                    // Null fields become empty text, so the summary always has all five labelled
                    // lines, even when the reply carried no errors.
                    string strStatus_code = objNominas.status_code != null ? objNominas.status_code.ToString() : "";
                    string strStatus_description = objNominas.status_description != null ? objNominas.status_description.ToString() : "";
                    string strErrors_messages1 = objNominas.errors_messages_1 != null ? objNominas.errors_messages_1.ToString() : "";
                    string strErrors_messages2 = objNominas.errors_messages_2 != null ? objNominas.errors_messages_2.ToString() : "";
                    string strErrors_messages3 = objNominas.errors_messages_3 != null ? objNominas.errors_messages_3.ToString() : "";
                    strRespuesta = "- status_code: " + strStatus_code + Environment.NewLine;
                    strRespuesta += "- status_description: " + strStatus_description + Environment.NewLine;
                    strRespuesta += "- errors_messages_1: " + strErrors_messages1 + Environment.NewLine;
                    strRespuesta += "- errors_messages_2: " + strErrors_messages2 + Environment.NewLine;
                    strRespuesta += "- errors_messages_3: " + strErrors_messages3; 
                    return strRespuesta; 
                }
                else
                {
                    return "OK";
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the queries, conversions, network calls or deserialization all
                // end here. Callers tell the outcomes apart by "OK", the "Error: " prefix or the
                // status summary.
                return "Error: " + ex.Message;
            }
        }
        #region Metodos privados
        /// <summary>
        /// Counts the days from admission to final settlement on a 360-day year and 30-day month
        /// basis, counting both ends. A negative month difference borrows a year and adds 12. A
        /// negative day difference borrows a month and adds the length of the end date's month.
        /// </summary>
        private int CalcularDiasTiempoTrabajado(DateTime datFechaLiquidacionFinal, DateTime FechaAdmision)
        {
            int intAnhos = datFechaLiquidacionFinal.Year - FechaAdmision.Year;
            int intMeses = datFechaLiquidacionFinal.Month - FechaAdmision.Month;
            int intDias = datFechaLiquidacionFinal.Day - FechaAdmision.Day;
            if (intMeses < 0)
            {
                intAnhos--;
                intMeses += 12;
            }
            if (intDias < 0)
            {
                intMeses--;
                intDias += DateTime.DaysInMonth(datFechaLiquidacionFinal.Year, datFechaLiquidacionFinal.Month);
            }
            // The year count goes negative when the admission falls in a later month of the same
            // year, or in a later year. In that case the result is -1.
            if (intAnhos < 0)
            {
                return -1;
            }
            // Example: admission on day 15 of month 1 and final date on day 10 of month 3 of the
            // next year give 1 year, 2 months and -5 days. The days become 26 in a 31-day month
            // and the months drop to 1, so the result is 360 + 30 + 26 + 1 = 417.
            return intAnhos * 360 + intMeses * 30 + intDias + 1;
        }
        /// <summary>
        /// Derives the health percentage from the payment and the period salary, rounded to one
        /// decimal: a salary of 1000000 with a payment of 40000 gives 4.0.
        /// </summary>
        private void CalcularPorcentajeSalud()
        {
            if (!string.IsNullOrWhiteSpace(txtSalarioPeriodo.Text) &&
                    !string.IsNullOrWhiteSpace(txtPagoSalud.Text))
            {
                if(Convert.ToDecimal(txtSalarioPeriodo.Text) > 0)
                   txtPorcentajeSalud.Text = Math.Round((Convert.ToDecimal(txtPagoSalud.Text) / Convert.ToDecimal(txtSalarioPeriodo.Text)) * 100, 1).ToString();
                else
                {
                    // A salary of zero or less resets both fields to "0", which also avoids
                    // dividing by zero.
                    txtPorcentajeSalud.Text = "0";
                    txtPagoSalud.Text = "0";
                }
            }
            else
            {
                // A blank salary or payment resets both the percentage and the payment to "0".
                txtPorcentajeSalud.Text = "0";
                txtPagoSalud.Text = "0";
            }
        }
        /// <summary>
        /// Applies the same rule as CalcularPorcentajeSalud to the pension fields, so both
        /// percentages depend on txtSalarioPeriodo holding a number.
        /// </summary>
        private void CalcularPorcentajePension()
        {
            if (!string.IsNullOrWhiteSpace(txtSalarioPeriodo.Text) &&
                    !string.IsNullOrWhiteSpace(txtPagoPension.Text))
            {
                if(Convert.ToDecimal(txtSalarioPeriodo.Text) > 0)
                   txtPorcentajePension.Text = Math.Round((Convert.ToDecimal(txtPagoPension.Text) / Convert.ToDecimal(txtSalarioPeriodo.Text)) * 100, 1).ToString();
                else
                {
                    txtPorcentajePension.Text = "0";
                    txtPagoPension.Text = "0";
                }
            }
            else
            {
                txtPorcentajePension.Text = "0";
                txtPagoPension.Text = "0";
            }
        }
        /// <summary>
        /// Rebuilds the three totals from the text boxes. The period salary always counts. Every
        /// other earning counts only when its checkbox is on and its box is not blank, which are
        /// the same checkboxes that decide the sections EnviarJSON_NE_Soenac fills.
        /// </summary>
        private void CalcularTotales()
        {           
            decimal douTotalDevengado = 0;
            decimal douTotalDeducido = 0;
            if (!string.IsNullOrWhiteSpace(txtSalarioPeriodo.Text))
                douTotalDevengado += Convert.ToDecimal(txtSalarioPeriodo.Text);
            if (chkAuxilioTransporte.Checked == true)
            {
                if (!string.IsNullOrWhiteSpace(txtAuxilioTransporte.Text))
                    douTotalDevengado += Convert.ToDecimal(txtAuxilioTransporte.Text);
            }
            if (chkPrima.Checked == true)
            {
                if (!string.IsNullOrWhiteSpace(txtPagoPrima.Text))
                    douTotalDevengado += Convert.ToDecimal(txtPagoPrima.Text);
            }
            if (chkVacacionesComunes.Checked == true)
            {
                if (!string.IsNullOrWhiteSpace(txtVacacionesComunesPago.Text))
                    douTotalDevengado += Convert.ToDecimal(txtVacacionesComunesPago.Text);
            }
            if (chkVacacionesCompensadas.Checked == true)
            {
                if (!string.IsNullOrWhiteSpace(txtVacacionesCompensadasPago.Text))
                    douTotalDevengado += Convert.ToDecimal(txtVacacionesCompensadasPago.Text);
            }
            if (chkCesantias.Checked == true)
            {
                // When severance is checked, both its payment and its interest are added to the
                // earnings.
                if (!string.IsNullOrWhiteSpace(txtPagoCesantias.Text))
                    douTotalDevengado += Convert.ToDecimal(txtPagoCesantias.Text);
                if (!string.IsNullOrWhiteSpace(txtPagoInteresCesantias.Text))
                    douTotalDevengado += Convert.ToDecimal(txtPagoInteresCesantias.Text);
            }
            if (chkBonificacionNoSalarial.Checked == true)
            {
                if (!string.IsNullOrWhiteSpace(txtBonificacionPagoNoSalarial.Text))
                    douTotalDevengado += Convert.ToDecimal(txtBonificacionPagoNoSalarial.Text);
            }
            if (chkAuxilioAlimentacion.Checked == true)
            {
                if (!string.IsNullOrWhiteSpace(txtAuxilioAlimentacionPago.Text))
                    douTotalDevengado += Convert.ToDecimal(txtAuxilioAlimentacionPago.Text);
             
            }
            if (chkAuxilioHospedaje.Checked == true)
            {
                  if (!string.IsNullOrWhiteSpace(txtAuxilioHospedajePago.Text))
                    douTotalDevengado += Convert.ToDecimal(txtAuxilioHospedajePago.Text);
              
            }
            // Deductions are always health plus pension, with no checkbox involved.
            if (!string.IsNullOrWhiteSpace(txtPagoSalud.Text))
                douTotalDeducido += Convert.ToDecimal(txtPagoSalud.Text);
            if (!string.IsNullOrWhiteSpace(txtPagoPension.Text))
                douTotalDeducido += Convert.ToDecimal(txtPagoPension.Text);
            // Earnings and deductions are rounded to two decimals. The document total is rounded
            // to whole units with Math.Round's default ties-to-even rule: 1140606.50 minus
            // 91250.00 is 1049356.50, which is shown as 1049356. ToString uses the current
            // culture's decimal separator.
            txtTotalDevengado.Text = Math.Round(douTotalDevengado, 2).ToString();
            txtTotalDeducido.Text = Math.Round(douTotalDeducido, 2).ToString();
            txtTotalDocumento.Text = Math.Round(douTotalDevengado - douTotalDeducido, 0).ToString();             
        }
        /// <summary>
        /// Produces indented JSON. The seven flags are passed positionally to the
        /// IgnoreJsonAttributesResolver constructor, so their order here must match that
        /// constructor.
        /// </summary>
        private static string Serialize(object obj, bool blnTransports, bool blnPrimas, bool blnVacacionesComunes, bool blnVacacionesCompensadas, bool blnCesantias, bool blnBonuses, bool blnAssistances)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.Formatting = Formatting.Indented;
            settings.ContractResolver = new IgnoreJsonAttributesResolver(blnTransports, blnPrimas, blnVacacionesComunes, blnVacacionesCompensadas, blnCesantias,
                blnBonuses, blnAssistances);
            return JsonConvert.SerializeObject(obj, settings);
        }
        /// <summary>
        /// Queries employees using intValueMember as the Id. With the default of -1, a placeholder
        /// row with value "-1" is added at index 0. With any other value, no placeholder is added.
        /// </summary>
        public void CargarComboEmpleados(int intValueMember = -1)
        {
            Empleados objEmpleados = new Empleados();
            objEmpleados.Id = intValueMember;
            objEmpleados.ConsultarEmpleados();
            if (intValueMember == -1)
            {
                DataRow dr = objEmpleados.DT.NewRow();
                // The column names come from the combo's ValueMember and DisplayMember, so those
                // must name columns of the employee table before this runs.
                dr[ddlEmpleados.ValueMember] = "-1";
                dr[ddlEmpleados.DisplayMember] = "SELECCIONE UN EMPLEADO";
                objEmpleados.DT.Rows.InsertAt(dr, 0);
            }
            ddlEmpleados.DataSource = objEmpleados.DT;
        }
        /// <summary>
        /// Binds only the active values of the contract-type table. The payment-method and
        /// bank-account-type combos below follow the same pattern with their own tables.
        /// </summary>
        private void CargarComboTiposContrato()
        {
            ValoresXTabla objValoresXTabla = new ValoresXTabla();
            objValoresXTabla.IdTabla = Convert.ToInt32(Enumeradores.ValoresXTabla.TiposContrato);
            objValoresXTabla.Activo = true;
            objValoresXTabla.ConsultarValoresXTabla();
            ddlTiposContrato.DataSource = objValoresXTabla.DT;
        }
        
        private void CargarComboMediosPago()
        {
            ValoresXTabla objValoresXTabla = new ValoresXTabla();
            objValoresXTabla.IdTabla = Convert.ToInt32(Enumeradores.ValoresXTabla.MediosPago);
            objValoresXTabla.Activo = true;
            objValoresXTabla.ConsultarValoresXTabla();
            ddlMediosPago.DataSource = objValoresXTabla.DT;
        }
        /// <summary>
        /// Lists five years, newest first, from the current year back to four years earlier. Id is
        /// an integer column and Anho is text.
        /// </summary>
        private void CargarComboAnhos()
        {
            DataTable dtbCombo = new DataTable("Anhos");
            dtbCombo.Columns.Add(new DataColumn("Id", Type.GetType("System.Int32")));
            dtbCombo.Columns.Add(new DataColumn("Anho"));
            DataRow drwNewRow = dtbCombo.NewRow();
            drwNewRow["Id"] = DateTime.Now.Year;
            drwNewRow["Anho"] = DateTime.Now.Year.ToString();
            dtbCombo.Rows.Add(drwNewRow);
            drwNewRow = dtbCombo.NewRow();
            drwNewRow["Id"] = DateTime.Now.AddYears(-1).Year;
            drwNewRow["Anho"] = DateTime.Now.AddYears(-1).Year.ToString();
            dtbCombo.Rows.Add(drwNewRow);
            drwNewRow = dtbCombo.NewRow();
            drwNewRow["Id"] = DateTime.Now.AddYears(-2).Year;
            drwNewRow["Anho"] = DateTime.Now.AddYears(-2).Year.ToString();
            dtbCombo.Rows.Add(drwNewRow);
            drwNewRow = dtbCombo.NewRow();
            drwNewRow["Id"] = DateTime.Now.AddYears(-3).Year;
            drwNewRow["Anho"] = DateTime.Now.AddYears(-3).Year.ToString();
            dtbCombo.Rows.Add(drwNewRow);
            drwNewRow = dtbCombo.NewRow();
            drwNewRow["Id"] = DateTime.Now.AddYears(-4).Year;
            drwNewRow["Anho"] = DateTime.Now.AddYears(-4).Year.ToString();
            dtbCombo.Rows.Add(drwNewRow);
            ddlAnhos.DataSource = dtbCombo;
        }
        /// <summary>
        /// The Ids 1 to 12 follow DateTime.Month numbering, so a selected Id can be used directly
        /// as a month number.
        /// </summary>
        private void CargarComboMeses()
        {
            DataTable dtbCombo = new DataTable("Meses");
            dtbCombo.Columns.Add(new DataColumn("Id", Type.GetType("System.Int32")));
            dtbCombo.Columns.Add(new DataColumn("Mes"));
            DataRow drwNewRow = dtbCombo.NewRow();
            drwNewRow["Id"] = 1;
            drwNewRow["Mes"] = "ENERO";
            dtbCombo.Rows.Add(drwNewRow);
            drwNewRow = dtbCombo.NewRow();
            drwNewRow["Id"] = 2;
            drwNewRow["Mes"] = "FEBRERO";
            dtbCombo.Rows.Add(drwNewRow);
            drwNewRow = dtbCombo.NewRow();
            drwNewRow["Id"] = 3;
            drwNewRow["Mes"] = "MARZO";
            dtbCombo.Rows.Add(drwNewRow);
            drwNewRow = dtbCombo.NewRow();
            drwNewRow["Id"] = 4;
            drwNewRow["Mes"] = "ABRIL";
            dtbCombo.Rows.Add(drwNewRow);
            drwNewRow = dtbCombo.NewRow();
            drwNewRow["Id"] = 5;
            drwNewRow["Mes"] = "MAYO";
            dtbCombo.Rows.Add(drwNewRow);
            drwNewRow = dtbCombo.NewRow();
            drwNewRow["Id"] = 6;
            drwNewRow["Mes"] = "JUNIO";
            dtbCombo.Rows.Add(drwNewRow);
            drwNewRow = dtbCombo.NewRow();
            drwNewRow["Id"] = 7;
            drwNewRow["Mes"] = "JULIO";
            dtbCombo.Rows.Add(drwNewRow);
            drwNewRow = dtbCombo.NewRow();
            drwNewRow["Id"] = 8;
            drwNewRow["Mes"] = "AGOSTO";
            dtbCombo.Rows.Add(drwNewRow);
            drwNewRow = dtbCombo.NewRow();
            drwNewRow["Id"] = 9;
            drwNewRow["Mes"] = "SEPTIEMBRE";
            dtbCombo.Rows.Add(drwNewRow);
            drwNewRow = dtbCombo.NewRow();
            drwNewRow["Id"] = 10;
            drwNewRow["Mes"] = "OCTUBRE";
            dtbCombo.Rows.Add(drwNewRow);
            drwNewRow = dtbCombo.NewRow();
            drwNewRow["Id"] = 11;
            drwNewRow["Mes"] = "NOVIEMBRE";
            dtbCombo.Rows.Add(drwNewRow);
            drwNewRow = dtbCombo.NewRow();
            drwNewRow["Id"] = 12;
            drwNewRow["Mes"] = "DICIEMBRE";
            dtbCombo.Rows.Add(drwNewRow);
            ddlMeses.DataSource = dtbCombo;
        }
        private void CargarComboTiposCuentaBanco()
        {
            ValoresXTabla objValoresXTabla = new ValoresXTabla();
            objValoresXTabla.IdTabla = Convert.ToInt32(Enumeradores.ValoresXTabla.TiposCuentaBanco);
            objValoresXTabla.Activo = true;
            objValoresXTabla.ConsultarValoresXTabla();
            ddlTiposCuentaBanco.DataSource = objValoresXTabla.DT;
        }
        /// <summary>
        /// Clears and disables the bank name and account number, disables the account type list and
        /// hides the three required markers. Nothing here enables these controls again. It also
        /// turns the transport allowance checkbox on.
        /// </summary>
        private void HabilitarDeshabilitarControlesBanco()
        {
            txtBanco.Text = "";
            txtBanco.Enabled = false;
            lblReqBanco.Visible = false;
            ddlTiposCuentaBanco.Enabled = false;
            lblReqTiposCuentaBanco.Visible = false;
            txtNumeroCuentaBanco.Text = "";
            txtNumeroCuentaBanco.Enabled = false;
            lblReqNumeroCuentaBanco.Visible = false;
            chkAuxilioTransporte.Checked = true;
        }
        #endregion
    }
}
