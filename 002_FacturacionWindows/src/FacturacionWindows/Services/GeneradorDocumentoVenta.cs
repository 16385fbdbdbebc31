/*
 * Turns a sale stored as DataTables in a DatosDocumentoVenta into one of two request models.
 * CrearFe builds the invoice model; CrearPos builds the point-of-sale model and adds resolution,
 * software, buyer and cash-box data. Both read header values from row 0 of the Factura, Cliente,
 * Empresa and city tables and map stored ids to fixed numeric codes. They derive withholding
 * percentages from stored withholding amounts over a net base that BrutoGuardado recomputes from
 * the detail rows. They then emit one invoice line per Detalle row and sum those lines into the
 * legal monetary totals. Only CrearFe passes the finished model to RedondeoFeContado.Aplicar
 * before returning it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace FacturacionWindows.Services
{
    /// <summary>
    /// Holds no state: every call allocates a fresh model and reads only its arguments, so the two
    /// builders can be called in any order and repeatedly for the same data.
    /// </summary>
    public static class GeneradorDocumentoVenta
    {
        /// <summary>
        /// Returns a header amount as text so callers can tell a missing withholding from a zero
        /// one. DBNull in a column whose name starts with "Rete" (ordinal, case-sensitive) yields
        /// "", which the callers' IsNullOrWhiteSpace checks treat as absent. DBNull in any other
        /// column yields "0", so Convert.ToDecimal on it still succeeds. For example, a null
        /// ReteIca gives "" and a null TotalIva gives "0".
        /// </summary>
        private static string TextoImporte(DataRow fila, string campo)
        {
            // Formatting uses CurrentCulture, and the callers parse the result with
            // Convert.ToDecimal(string), which also uses the current culture, so the decimal
            // separator round-trips. Changing either side to a different culture would break
            // parsing.
            return fila[campo] == DBNull.Value ? campo.StartsWith("Rete", StringComparison.Ordinal) ? "" : "0" : Convert.ToString(fila[campo], CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Recomputes the pre-discount gross of all detail rows with
        /// Utilidadess.CalcularValorBruto, passing each tax percentage rounded to two places. It
        /// rounds each line result and the running sum to two places. An empty detail table returns
        /// 0. The callers subtract the header TotalDescuento from this sum to get the withholding
        /// base.
        /// </summary>
        private static decimal BrutoGuardado(DataTable detalle)
        {
            decimal suma=0;
            // Decimal.Round without a mode rounds half to even, unlike the AwayFromZero used by
            // the callers. For example, a line gross of 100.005 becomes 100.00, not 100.01.
            // Cantidad, ValorUnitario and the three percentage columns must be non-null, since
            // Convert.ToDecimal throws on DBNull.
            foreach (DataRow fila in detalle.Rows) suma=Decimal.Round(suma+Decimal.Round(Utilidadess.CalcularValorBruto(Convert.ToDecimal(fila["Cantidad"]),Convert.ToDecimal(fila["ValorUnitario"]),Decimal.Round(Convert.ToDecimal(fila["PorIva"]),2),Decimal.Round(Convert.ToDecimal(fila["PorImpuestoConsumo"]),2),Decimal.Round(Convert.ToDecimal(fila["PorcentajeImpuestoSaludable"]),2)),2),2);
            return suma;
        }

        /// <summary>
        /// Builds the invoice request: header, customer, payment form, three withholding entries,
        /// one line per Detalle row, and totals summed from those lines, then runs the rounding
        /// step. Factura, Cliente, Empresa, CiudadEmpresa and CiudadCliente must each have a row 0,
        /// or the indexing throws. resolucionProveedor is copied unchanged into resolution_id.
        /// </summary>
        public static Logica.JSON_FE_SOENAC CrearFe(DatosDocumentoVenta datos,int numero,int resolucionProveedor)
        {
            // Formatting numero with the invariant culture and parsing it back yields the same
            // int, so number always equals the argument.
            var modelo=new Logica.JSON_FE_SOENAC{number=Convert.ToInt32(numero.ToString(CultureInfo.InvariantCulture)),resolution_id=resolucionProveedor};
            // Every invoice is sent with the same fixed environment code 1; CrearPos uses the same
            // value.
            modelo.environment=new Logica.environment_Model{type_environment_id=1};
            // Branch data comes from the company row, and the municipality from IdSoenac of the
            // company's city row. Convert.ToInt32 throws if that column is DBNull or not an
            // integer.
            modelo.branch_office=new Logica.branch_office_Model{municipality_id=Convert.ToInt32(datos.CiudadEmpresa.Rows[0]["IdSoenac"]),trade_name=datos.Empresa.Rows[0]["NombreComercial"].ToString(),address=datos.Empresa.Rows[0]["Direccion"].ToString(),phone=datos.Empresa.Rows[0]["Telefono"].ToString()};
            modelo.sync=true;
            // Exactly one note is created. A blank or whitespace-only Observaciones is replaced by
            // "." so the note text is never empty; the same rule is applied to each line's note
            // below.
            modelo.notes=new List<object>{new Logica.notes_Model_X()};
            ((Logica.notes_Model_X)modelo.notes[0]).text=string.IsNullOrWhiteSpace(datos.Factura.Rows[0]["Observaciones"].ToString())?".":datos.Factura.Rows[0]["Observaciones"].ToString();
            // Operation type 10 and document type 1 are fixed codes; CrearPos sends the same
            // operation type but document type 14.
            modelo.type_operation_id=10;modelo.type_document_id=1;
            // Cash sales send a null due date and credit sales send FechaVencimiento as
            // yyyy-MM-dd. Any other IdFormaPago matches neither branch and leaves due_date as the
            // model's default. The comparison is between the column's string form and the enum's
            // integer rendered as a string.
            if(datos.Factura.Rows[0]["IdFormaPago"].ToString()==Convert.ToInt32(Enumeradores.FormasPago.Contado).ToString()) modelo.due_date=null;
            else if(datos.Factura.Rows[0]["IdFormaPago"].ToString()==Convert.ToInt32(Enumeradores.FormasPago.Credito).ToString()) modelo.due_date=Convert.ToDateTime(datos.Factura.Rows[0]["FechaVencimiento"]).Date.ToString("yyyy-MM-dd");
            // Date and time both come from the same Fecha value: the date as yyyy-MM-dd and the
            // time on a 24-hour clock, for example 14:05:09.
            modelo.date=Convert.ToDateTime(datos.Factura.Rows[0]["Fecha"]).Date.ToString("yyyy-MM-dd");modelo.time=Convert.ToDateTime(datos.Factura.Rows[0]["Fecha"]).ToString("HH:mm:ss");
            // The identification number is copied as text, so leading zeros or separators stored
            // in the column are kept as they are.
            modelo.customer=new Logica.customer_Model{identification_number=datos.Cliente.Rows[0]["NumeroDocumentoIdentidad"].ToString()};
            // Maps the stored identity document type to a fixed code: CC to 3, CE to 5, NIT to 6.
            // Any other type leaves type_document_identification_id at the model's default.
            if(datos.Cliente.Rows[0]["IdTipoDocumentoIdentidad"].ToString()==Convert.ToInt32(Enumeradores.TiposDocumentoIdentidad.CC).ToString()) modelo.customer.type_document_identification_id=3; else if(datos.Cliente.Rows[0]["IdTipoDocumentoIdentidad"].ToString()==Convert.ToInt32(Enumeradores.TiposDocumentoIdentidad.CE).ToString()) modelo.customer.type_document_identification_id=5; else if(datos.Cliente.Rows[0]["IdTipoDocumentoIdentidad"].ToString()==Convert.ToInt32(Enumeradores.TiposDocumentoIdentidad.NIT).ToString()) modelo.customer.type_document_identification_id=6;
            // Only the two contributor kinds shown are mapped, to 1 and 2. Other
            // IdTipoContribuyente values leave type_organization_id unset.
            if(datos.Cliente.Rows[0]["IdTipoContribuyente"].ToString()==Convert.ToInt32(Enumeradores.TiposContribuyente.PersonaJuridica).ToString()) modelo.customer.type_organization_id=1; else if(datos.Cliente.Rows[0]["IdTipoContribuyente"].ToString()==Convert.ToInt32(Enumeradores.TiposContribuyente.PersonaNaturalSucesionIliquida).ToString()) modelo.customer.type_organization_id=2;
            // The customer municipality comes from the client's city row rather than the
            // company's; it must hold an integer.
            modelo.customer.municipality_id=Convert.ToInt32(datos.CiudadCliente.Rows[0]["IdSoenac"].ToString());
            // IdRegimenIva drives two fields: type_regime_id here (1 or 2) and tax_detail_id two
            // lines below (1 or 5). An unrecognised regime leaves both at their defaults.
            if(datos.Cliente.Rows[0]["IdRegimenIva"].ToString()==Convert.ToInt32(Enumeradores.RegimenesIva.ResponsableIva).ToString()) modelo.customer.type_regime_id=1; else if(datos.Cliente.Rows[0]["IdRegimenIva"].ToString()==Convert.ToInt32(Enumeradores.RegimenesIva.NoResponsableIva).ToString()) modelo.customer.type_regime_id=2;
            // Every customer gets the same liability code "29", sent as a string rather than a
            // number.
            modelo.customer.type_liability_id="29";
            // Uses the same IdRegimenIva test as the regime mapping above, so the two fields
            // always change together.
            if(datos.Cliente.Rows[0]["IdRegimenIva"].ToString()==Convert.ToInt32(Enumeradores.RegimenesIva.ResponsableIva).ToString()) modelo.customer.tax_detail_id=1; else if(datos.Cliente.Rows[0]["IdRegimenIva"].ToString()==Convert.ToInt32(Enumeradores.RegimenesIva.NoResponsableIva).ToString()) modelo.customer.tax_detail_id=5;
            // NIT customers are named by RazonSocial. CC and CE customers are named by Nombres and
            // Apellidos joined with one space, so a blank Apellidos leaves a trailing space. Other
            // document types leave name unset.
            if(datos.Cliente.Rows[0]["IdTipoDocumentoIdentidad"].ToString()==Convert.ToInt32(Enumeradores.TiposDocumentoIdentidad.NIT).ToString()) modelo.customer.name=datos.Cliente.Rows[0]["RazonSocial"].ToString(); else if(datos.Cliente.Rows[0]["IdTipoDocumentoIdentidad"].ToString()==Convert.ToInt32(Enumeradores.TiposDocumentoIdentidad.CC).ToString()||datos.Cliente.Rows[0]["IdTipoDocumentoIdentidad"].ToString()==Convert.ToInt32(Enumeradores.TiposDocumentoIdentidad.CE).ToString()) modelo.customer.name=datos.Cliente.Rows[0]["Nombres"].ToString()+" "+datos.Cliente.Rows[0]["Apellidos"].ToString();
            // NIT customers send their NombreComercial as trade name and CC or CE customers send
            // an empty string. Other types leave it unset, mirroring the name rule above.
            if(datos.Cliente.Rows[0]["IdTipoDocumentoIdentidad"].ToString()==Convert.ToInt32(Enumeradores.TiposDocumentoIdentidad.NIT).ToString()) modelo.customer.trade_name=datos.Cliente.Rows[0]["NombreComercial"].ToString(); else if(datos.Cliente.Rows[0]["IdTipoDocumentoIdentidad"].ToString()==Convert.ToInt32(Enumeradores.TiposDocumentoIdentidad.CC).ToString()||datos.Cliente.Rows[0]["IdTipoDocumentoIdentidad"].ToString()==Convert.ToInt32(Enumeradores.TiposDocumentoIdentidad.CE).ToString()) modelo.customer.trade_name="";
            // DataRow values are turned into text with ToString, so a DBNull phone, address or
            // email is sent as an empty string.
            modelo.customer.phone=datos.Cliente.Rows[0]["Telefono"].ToString();modelo.customer.address=datos.Cliente.Rows[0]["Direccion"].ToString();modelo.customer.email=datos.Cliente.Rows[0]["Email"].ToString();
            // A single payment form entry is created and then filled according to IdFormaPago.
            modelo.payment_forms=new List<object>();modelo.payment_forms.Add(new Logica.payment_forms_Model_X());
            // Cash uses form 1, sets the payment due date to the invoice date and duration 0.
            // Credit uses form 2 and FechaVencimiento, with the duration in whole days between the
            // two dates after dropping their times. For example, Fecha at 23:50 and
            // FechaVencimiento 30 calendar days later at 00:10 gives 30, not 29.
            if(datos.Factura.Rows[0]["IdFormaPago"].ToString()==Convert.ToInt32(Enumeradores.FormasPago.Contado).ToString()){((Logica.payment_forms_Model_X)modelo.payment_forms[0]).payment_form_id=1;((Logica.payment_forms_Model_X)modelo.payment_forms[0]).payment_due_date=Convert.ToDateTime(datos.Factura.Rows[0]["Fecha"]).Date.ToString("yyyy-MM-dd");((Logica.payment_forms_Model_X)modelo.payment_forms[0]).duration_measure=0;}
            else if(datos.Factura.Rows[0]["IdFormaPago"].ToString()==Convert.ToInt32(Enumeradores.FormasPago.Credito).ToString()){((Logica.payment_forms_Model_X)modelo.payment_forms[0]).payment_form_id=2;((Logica.payment_forms_Model_X)modelo.payment_forms[0]).payment_due_date=Convert.ToDateTime(datos.Factura.Rows[0]["FechaVencimiento"]).Date.ToString("yyyy-MM-dd");((Logica.payment_forms_Model_X)modelo.payment_forms[0]).duration_measure=(int)Convert.ToDateTime(datos.Factura.Rows[0]["FechaVencimiento"]).Date.Subtract(Convert.ToDateTime(datos.Factura.Rows[0]["Fecha"]).Date).TotalDays;}
            // Payment method is 45 only when SerieNumero is exactly "TRANSFERENCIA" (ordinal,
            // case-sensitive); every other value, including lower case, gets 10.
            if(datos.Factura.Rows[0]["SerieNumero"].ToString()=="TRANSFERENCIA")((Logica.payment_forms_Model_X)modelo.payment_forms[0]).payment_method_id=45;else ((Logica.payment_forms_Model_X)modelo.payment_forms[0]).payment_method_id=10;
            // The withholding base is the recomputed gross minus the header discount, rounded away
            // from zero; for example, 1000.00 minus 50.00 gives 950.00. All withholding amounts
            // and rates start at 0, so the three withholding entries below are always sent, even
            // when the sale has none.
            decimal totalNetoFe=Decimal.Round(BrutoGuardado(datos.Detalle)-Convert.ToDecimal(datos.Factura.Rows[0]["TotalDescuento"]),2,MidpointRounding.AwayFromZero),rentePorcentaje=Decimal.Round(0,2,MidpointRounding.AwayFromZero),reteRenta=Decimal.Round(0,2,MidpointRounding.AwayFromZero),reteIcaMil=Decimal.Round(0,2,MidpointRounding.AwayFromZero),reteIca=Decimal.Round(0,2,MidpointRounding.AwayFromZero),reteIvaPorcentaje=Decimal.Round(0,2,MidpointRounding.AwayFromZero),reteIva=Decimal.Round(0,2,MidpointRounding.AwayFromZero);
            // Runs only when ReteRenta is non-blank and the base is positive, which keeps the
            // division from hitting zero. The rate is amount / base * 100; for example, 23.75 over
            // 950.00 gives 2.50. A stored ReteRenta of 0 is "0", not blank, so it passes and
            // yields a 0 rate.
            if(!string.IsNullOrWhiteSpace(TextoImporte(datos.Factura.Rows[0],"ReteRenta")) && totalNetoFe>0){reteRenta=Decimal.Round(Convert.ToDecimal(TextoImporte(datos.Factura.Rows[0],"ReteRenta")),2,MidpointRounding.AwayFromZero);rentePorcentaje=Decimal.Round(reteRenta/totalNetoFe*100,2,MidpointRounding.AwayFromZero);}            
            // ICA is expressed per thousand rather than per hundred. For example, 9.12 over 950.00
            // gives 0.0096 × 1000 = 9.60, which goes into the percent field of the second
            // withholding entry.
            if(!string.IsNullOrWhiteSpace(TextoImporte(datos.Factura.Rows[0],"ReteIca")) && totalNetoFe>0){reteIca=Decimal.Round(Convert.ToDecimal(TextoImporte(datos.Factura.Rows[0],"ReteIca")),2,MidpointRounding.AwayFromZero);reteIcaMil=Decimal.Round(reteIca/totalNetoFe*1000,2,MidpointRounding.AwayFromZero);}            
            // IVA withholding uses the header TotalIva as its base, not the net amount, and is
            // skipped unless TotalIva is positive. A null TotalIva reads as "0" through
            // TextoImporte, so it skips rather than throws. For example, 27.08 over 180.50 gives
            // 15.00.
            if(!string.IsNullOrWhiteSpace(TextoImporte(datos.Factura.Rows[0],"ReteIva")) && Convert.ToDecimal(TextoImporte(datos.Factura.Rows[0],"TotalIva"))>0){reteIva=Decimal.Round(Convert.ToDecimal(TextoImporte(datos.Factura.Rows[0],"ReteIva")),2,MidpointRounding.AwayFromZero);reteIvaPorcentaje=Decimal.Round(reteIva/Convert.ToDecimal(TextoImporte(datos.Factura.Rows[0],"TotalIva"))*100,2,MidpointRounding.AwayFromZero);}            
            // Three withholding entries are always appended in this order: code 6 with the renta
            // values, code 7 with the ICA values, and code 5 with the IVA values. Each entry is
            // filled through Count-1, so the statements on one line must stay together after their
            // Add.
            modelo.withholding_tax_totals=new List<object>();
            // Renta entry: the percentage computed above, the rounded stored amount, and the net
            // base as taxable amount.
            modelo.withholding_tax_totals.Add(new Logica.withholding_tax_totals_Model_X());((Logica.withholding_tax_totals_Model_X)modelo.withholding_tax_totals[modelo.withholding_tax_totals.Count-1]).tax_id=6;((Logica.withholding_tax_totals_Model_X)modelo.withholding_tax_totals[modelo.withholding_tax_totals.Count-1]).percent=rentePorcentaje;((Logica.withholding_tax_totals_Model_X)modelo.withholding_tax_totals[modelo.withholding_tax_totals.Count-1]).tax_amount=reteRenta;((Logica.withholding_tax_totals_Model_X)modelo.withholding_tax_totals[modelo.withholding_tax_totals.Count-1]).taxable_amount=totalNetoFe;
            // ICA entry: its percent field holds the per-thousand rate, not a percentage, with the
            // same net base as the renta entry.
            modelo.withholding_tax_totals.Add(new Logica.withholding_tax_totals_Model_X());((Logica.withholding_tax_totals_Model_X)modelo.withholding_tax_totals[modelo.withholding_tax_totals.Count-1]).tax_id=7;((Logica.withholding_tax_totals_Model_X)modelo.withholding_tax_totals[modelo.withholding_tax_totals.Count-1]).percent=reteIcaMil;((Logica.withholding_tax_totals_Model_X)modelo.withholding_tax_totals[modelo.withholding_tax_totals.Count-1]).tax_amount=reteIca;((Logica.withholding_tax_totals_Model_X)modelo.withholding_tax_totals[modelo.withholding_tax_totals.Count-1]).taxable_amount=totalNetoFe;
            // IVA withholding entry: its taxable amount is the header TotalIva, or 0 when that
            // column is null.
            modelo.withholding_tax_totals.Add(new Logica.withholding_tax_totals_Model_X());((Logica.withholding_tax_totals_Model_X)modelo.withholding_tax_totals[modelo.withholding_tax_totals.Count-1]).tax_id=5;((Logica.withholding_tax_totals_Model_X)modelo.withholding_tax_totals[modelo.withholding_tax_totals.Count-1]).percent=reteIvaPorcentaje;((Logica.withholding_tax_totals_Model_X)modelo.withholding_tax_totals[modelo.withholding_tax_totals.Count-1]).tax_amount=reteIva;((Logica.withholding_tax_totals_Model_X)modelo.withholding_tax_totals[modelo.withholding_tax_totals.Count-1]).taxable_amount=Convert.ToDecimal(TextoImporte(datos.Factura.Rows[0],"TotalIva"));
            // These sums are built from the detail rows, not copied from header totals such as
            // TotalNeto or TotalIva, so the legal totals follow the lines exactly as sent.
            decimal totalNeto=0,totalIva=0,totalImpConsumo=0,totalImpSaludable=0;
            modelo.invoice_lines=new List<object>();
            // Emits one invoice line per Detalle row in table order. An empty table produces no
            // lines and zero totals, while the withholding entries above are still sent.
            for(int i=0;i<datos.Detalle.Rows.Count;i++)
            {
                // Every amount column of the row must be non-null, since Convert.ToDecimal(object)
                // throws on DBNull. ValorIva, ValorImpuestoConsumo and ValorImpuestoSaludable are
                // taken as stored and not recomputed here.
                decimal valorUnitario=Convert.ToDecimal(datos.Detalle.Rows[i]["ValorUnitario"]),cantidad=Convert.ToDecimal(datos.Detalle.Rows[i]["Cantidad"]),valorDescuento=Convert.ToDecimal(datos.Detalle.Rows[i]["ValorDescuento"]),valorIva=Convert.ToDecimal(datos.Detalle.Rows[i]["ValorIva"]),valorImpConsumo=Convert.ToDecimal(datos.Detalle.Rows[i]["ValorImpuestoConsumo"]),valorImpSaludable=Convert.ToDecimal(datos.Detalle.Rows[i]["ValorImpuestoSaludable"]);
                // The IVA factor turns a tax-inclusive unit price into a pre-IVA price for
                // price_amount below; for example, PorIva 19 gives 1.19.
                decimal factorIvaFe=1+Convert.ToDecimal(datos.Detalle.Rows[i]["PorIva"])/100,factorImpFe=1+Convert.ToDecimal(datos.Detalle.Rows[i]["PorImpuestoConsumo"])/100,factorSalFe=1+Convert.ToDecimal(datos.Detalle.Rows[i]["PorcentajeImpuestoSaludable"])/100;
                // Computes the line gross with the same call and rounded percentages as
                // BrutoGuardado, but without rounding the result here; that unrounded value
                // becomes the allowance base_amount.
                decimal brutoLineaFe=Utilidadess.CalcularValorBruto(cantidad,valorUnitario,Decimal.Round(Convert.ToDecimal(datos.Detalle.Rows[i]["PorIva"]),2),Decimal.Round(Convert.ToDecimal(datos.Detalle.Rows[i]["PorImpuestoConsumo"]),2),Decimal.Round(Convert.ToDecimal(datos.Detalle.Rows[i]["PorcentajeImpuestoSaludable"]),2));
                // The taxable amount is the gross minus the line discount, rounded half to even;
                // for example, 1000.00 minus 50.00 gives 950.00. It feeds line_extension_amount,
                // every tax entry's taxable amount and totalNeto.
                decimal taxableFe=Decimal.Round(brutoLineaFe-valorDescuento,2);
                // The new line is always the last element, which the following statements address
                // through Count-1. It gets one note (NumDocumentoRequerido, or "." when blank),
                // fixed unit code 70, the quantity, and the taxable amount as
                // line_extension_amount. It also gets one allowance marked as a non-charge with
                // reason "DESCUENTO", whose amount is the line discount and whose base is the
                // unrounded gross.
                modelo.invoice_lines.Add(new Logica.invoice_lines_Model_X());
                ((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).notes=new List<object>{new Logica.notes_lineas_Model_X()};((Logica.notes_lineas_Model_X)((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).notes[0]).text=string.IsNullOrWhiteSpace(datos.Detalle.Rows[i]["NumDocumentoRequerido"].ToString())?".":datos.Detalle.Rows[i]["NumDocumentoRequerido"].ToString();
                ((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).unit_measure_id=70;((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).invoiced_quantity=cantidad;((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).line_extension_amount=taxableFe;
                ((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).allowance_charges=new List<object>{new Logica.allowance_charges_Model_X()};((Logica.allowance_charges_Model_X)((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).allowance_charges[0]).charge_indicator=false;((Logica.allowance_charges_Model_X)((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).allowance_charges[0]).allowance_charge_reason="DESCUENTO";((Logica.allowance_charges_Model_X)((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).allowance_charges[0]).amount=valorDescuento;((Logica.allowance_charges_Model_X)((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).allowance_charges[0]).base_amount=brutoLineaFe;
                ((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals=new List<object>();
                // Exactly one of two entries is added: code 1 with ValorIva when
                // ValorImpuestoConsumo is zero, otherwise code 4 with the consumption tax. Both
                // use the line's taxable amount. The percent goes through Convert.ToInt32, which
                // rounds half to even, so 8.5 becomes 8 and 19.00 becomes 19.
                if(valorImpConsumo==0){((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals.Add(new Logica.tax_totals_Model_X());((Logica.tax_totals_Model_X)((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals[((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals.Count-1]).tax_id=1;((Logica.tax_totals_Model_X)((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals[((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals.Count-1]).tax_amount=valorIva;((Logica.tax_totals_Model_X)((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals[((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals.Count-1]).taxable_amount=taxableFe;((Logica.tax_totals_Model_X)((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals[((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals.Count-1]).percent=Convert.ToInt32(datos.Detalle.Rows[i]["PorIva"]);}
                else {((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals.Add(new Logica.tax_totals_Model_X());((Logica.tax_totals_Model_X)((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals[((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals.Count-1]).tax_id=4;((Logica.tax_totals_Model_X)((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals[((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals.Count-1]).tax_amount=valorImpConsumo;((Logica.tax_totals_Model_X)((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals[((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals.Count-1]).taxable_amount=taxableFe;((Logica.tax_totals_Model_X)((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals[((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals.Count-1]).percent=Convert.ToInt32(datos.Detalle.Rows[i]["PorImpuestoConsumo"]);}
                // A second tax entry with code 22 is added only when IdTipoImpuestoSaludable
                // equals ProductosComestiblesUltraProcesados. The column must be non-null on every
                // row, because Convert.ToInt32 throws on DBNull even for lines without this tax.
                if(Convert.ToInt32(datos.Detalle.Rows[i]["IdTipoImpuestoSaludable"])==Convert.ToInt32(Enumeradores.TiposImpuestoSaludable.ProductosComestiblesUltraProcesados)){((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals.Add(new Logica.tax_totals_Model_X());((Logica.tax_totals_Model_X)((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals[((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals.Count-1]).tax_id=22;((Logica.tax_totals_Model_X)((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals[((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals.Count-1]).tax_amount=valorImpSaludable;((Logica.tax_totals_Model_X)((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals[((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals.Count-1]).taxable_amount=taxableFe;((Logica.tax_totals_Model_X)((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals[((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals.Count-1]).percent=Convert.ToInt32(datos.Detalle.Rows[i]["PorcentajeImpuestoSaludable"]);}
                // Product lines take their description from Producto; any other IdTipoItem reads
                // Servicio. The next statement sets code from CodigoProductoServicio,
                // base_quantity 1, and price_amount as the unit price divided by the IVA factor;
                // for example, 119.00 with PorIva 19 gives 100.00.
                if(datos.Detalle.Rows[i]["IdTipoItem"].ToString()==Convert.ToInt32(Enumeradores.TiposItemFacturaVenta.Producto).ToString()){((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).description=datos.Detalle.Rows[i]["Producto"].ToString();}
                else{((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).description=datos.Detalle.Rows[i]["Servicio"].ToString();}
                ((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).code=datos.Detalle.Rows[i]["CodigoProductoServicio"].ToString();((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).price_amount=Decimal.Round(valorUnitario/factorIvaFe,2);((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).base_quantity=1;
                // Each line adds its taxable amount and its stored IVA, consumption and healthy
                // tax values to the running sums, regardless of which tax entries the line listed.
                totalNeto+=taxableFe;totalIva+=valorIva;totalImpConsumo+=valorImpConsumo;totalImpSaludable+=valorImpSaludable;
            }
            // The pre-tax and tax-exclusive totals both equal the summed taxable amounts, and the
            // inclusive total adds all three tax sums. For example, 950.00 plus 180.50 IVA gives
            // 1130.50. Withholdings are not subtracted here.
            modelo.legal_monetary_totals=new Logica.legal_monetary_totals_Model{line_extension_amount=totalNeto,tax_exclusive_amount=totalNeto,tax_inclusive_amount=totalNeto+totalIva+totalImpConsumo+totalImpSaludable};
            // The payable amount starts equal to the tax-inclusive total.
            modelo.legal_monetary_totals.payable_amount=modelo.legal_monetary_totals.tax_inclusive_amount;
            // Runs after every line and total is in place, so it receives the finished model
            // together with the header row and detail table. Only the invoice path makes this
            // call.
            FacturacionWindows.Utilidades.RedondeoFeContado.Aplicar(modelo,datos.Factura.Rows[0],datos.Detalle);
            // Returns the same instance that was passed to the rounding step above.
            return modelo;
        }

        /// <summary>
        /// Builds the point-of-sale request with the same header, customer, withholding and line
        /// rules as CrearFe. It adds inline resolution data, the software id and pin, buyer data
        /// and cash-box data. Besides the tables CrearFe reads, it needs row 0 of Resolucion,
        /// Parametros, Dispositivo and Empleado. prefijo is used both as the resolution prefix and
        /// in the sale code.
        /// </summary>
        public static Logica.JSON_POSE_SOENAC CrearPos(DatosDocumentoVenta datos,string prefijo,int numero,string pin)
        {
            // Only the number is set at construction; unlike CrearFe there is no resolution id,
            // and the resolution is sent in full below.
            var modelo=new Logica.JSON_POSE_SOENAC{number=Convert.ToInt32(numero.ToString(CultureInfo.InvariantCulture))};
            // The resolution number is parsed from the 14 characters starting at index 27 of the
            // Resolucion text. Substring throws ArgumentOutOfRangeException when that text is
            // shorter than 41 characters, and Convert.ToDecimal throws when the slice is not
            // numeric. The number range comes from NumeroInicial and NumeroFinal.
            modelo.resolution=new Logica.resolutionCompleta_Model{prefix=prefijo,resolution=Convert.ToDecimal(datos.Resolucion.Rows[0]["Resolucion"].ToString().Substring(27,14)),resolution_date=Convert.ToDateTime(datos.Resolucion.Rows[0]["FechaExpedicion"]).Date.ToString("yyyy-MM-dd"),from=Convert.ToInt32(datos.Resolucion.Rows[0]["NumeroInicial"]),to=Convert.ToInt32(datos.Resolucion.Rows[0]["NumeroFinal"])};
            // DuracionMeses must hold an integer; it sets the length of the validity window below.
            int meses=Convert.ToInt32(datos.Resolucion.Rows[0]["DuracionMeses"]);
            // The validity window starts on the issue date, the same value sent as
            // resolution_date.
            modelo.resolution.date_from=Convert.ToDateTime(datos.Resolucion.Rows[0]["FechaExpedicion"]).Date.ToString("yyyy-MM-dd");
            // AddMonths clamps to the end of shorter months, so an issue on the 31st plus one
            // month into a 30-day month ends on the 30th.
            modelo.resolution.date_to=Convert.ToDateTime(datos.Resolucion.Rows[0]["FechaExpedicion"]).Date.AddMonths(meses).ToString("yyyy-MM-dd");
            // Uses the same fixed environment code 1 as the invoice path, plus the software id
            // from the parameters row and the pin argument.
            modelo.environment=new Logica.environmentCompletaModel{type_environment_id=1,id=datos.Parametros.Rows[0]["IdSoftwarePOSE"].ToString(),pin=pin};
            // The manufacturer names and software name are fixed literals sent unchanged with
            // every document; no table or argument changes them.
            modelo.software_manufacturer=new Logica.software_manufacturerModel{names_and_surnames="CARLOS EJEMPLO RUIZ",business_name="DESARROLLOS EJEMPLO LTDA",software_name="BRADAVEL"};
            // The buyer-benefit code is the client's identification number, the same value sent as
            // the customer's identification_number.
            modelo.buyer_benefit=new Logica.buyer_benefitModel{code=datos.Cliente.Rows[0]["NumeroDocumentoIdentidad"].ToString()};
            // Caps the buyer-benefit name at 500 characters; for example, a 620-character name
            // sends only its first 500.
            int largo=datos.Cliente.Rows[0]["NombresApellidosNombreComercialRazonSocial"].ToString().Trim().Length;
            if(largo>500) largo=500;
            modelo.buyer_benefit.names_and_surnames=datos.Cliente.Rows[0]["NombresApellidosNombreComercialRazonSocial"].ToString().Substring(0,largo);
            // Points are always sent as 0.
            modelo.buyer_benefit.points=0;
            // Serial and location are sent in upper case, and the box type is the fixed text
            // "COMPUTADOR". The sale code joins the prefix with the number in invariant digits, so
            // "POS" and 125 give "POS125". The subtotal is the stored header TotalNeto, not the
            // sum of the lines built below.
            modelo.point_sale=new Logica.point_saleModel{box_plate=datos.Dispositivo.Rows[0]["Serial"].ToString().ToUpper(),location_box=datos.Dispositivo.Rows[0]["UbicacionEnEstablecimientoComercial"].ToString().ToUpper(),cashier=datos.Empleado.Rows[0]["NombreCompleto"].ToString(),type_box="COMPUTADOR",sale_code=prefijo+numero.ToString(CultureInfo.InvariantCulture),subtotal=Convert.ToDecimal(datos.Factura.Rows[0]["TotalNeto"])};
            // Branch office data is built exactly as in CrearFe, from the company row and the
            // company city.
            modelo.branch_office=new Logica.branch_office_Model{municipality_id=Convert.ToInt32(datos.CiudadEmpresa.Rows[0]["IdSoenac"]),trade_name=datos.Empresa.Rows[0]["NombreComercial"].ToString(),address=datos.Empresa.Rows[0]["Direccion"].ToString(),phone=datos.Empresa.Rows[0]["Telefono"].ToString()};
            modelo.sync=true;
            // A single note is created, with "." replacing a blank Observaciones, as in CrearFe.
            modelo.notes=new List<object>{new Logica.notes_Model_X()};
            ((Logica.notes_Model_X)modelo.notes[0]).text=string.IsNullOrWhiteSpace(datos.Factura.Rows[0]["Observaciones"].ToString())?".":datos.Factura.Rows[0]["Observaciones"].ToString();
            // The operation type matches CrearFe; the document type is 14 instead of 1.
            modelo.type_operation_id=10;modelo.type_document_id=14;
            // Due date rule as in CrearFe: null for cash, FechaVencimiento for credit, and left
            // unset for any other form.
            if(datos.Factura.Rows[0]["IdFormaPago"].ToString()==Convert.ToInt32(Enumeradores.FormasPago.Contado).ToString()) modelo.due_date=null;
            else if(datos.Factura.Rows[0]["IdFormaPago"].ToString()==Convert.ToInt32(Enumeradores.FormasPago.Credito).ToString()) modelo.due_date=Convert.ToDateTime(datos.Factura.Rows[0]["FechaVencimiento"]).Date.ToString("yyyy-MM-dd");
            // Date and time come from Fecha, formatted the same way as in CrearFe.
            modelo.date=Convert.ToDateTime(datos.Factura.Rows[0]["Fecha"]).Date.ToString("yyyy-MM-dd");modelo.time=Convert.ToDateTime(datos.Factura.Rows[0]["Fecha"]).ToString("HH:mm:ss");
            // The customer block from here to the contact fields repeats CrearFe's mapping
            // exactly, so a change to one must be made in both.
            modelo.customer=new Logica.customer_Model{identification_number=datos.Cliente.Rows[0]["NumeroDocumentoIdentidad"].ToString()};
            // Document type codes as in CrearFe: CC 3, CE 5, NIT 6; others left unset.
            if(datos.Cliente.Rows[0]["IdTipoDocumentoIdentidad"].ToString()==Convert.ToInt32(Enumeradores.TiposDocumentoIdentidad.CC).ToString()) modelo.customer.type_document_identification_id=3; else if(datos.Cliente.Rows[0]["IdTipoDocumentoIdentidad"].ToString()==Convert.ToInt32(Enumeradores.TiposDocumentoIdentidad.CE).ToString()) modelo.customer.type_document_identification_id=5; else if(datos.Cliente.Rows[0]["IdTipoDocumentoIdentidad"].ToString()==Convert.ToInt32(Enumeradores.TiposDocumentoIdentidad.NIT).ToString()) modelo.customer.type_document_identification_id=6;
            // Organization codes 1 and 2, with other contributor kinds left unset.
            if(datos.Cliente.Rows[0]["IdTipoContribuyente"].ToString()==Convert.ToInt32(Enumeradores.TiposContribuyente.PersonaJuridica).ToString()) modelo.customer.type_organization_id=1; else if(datos.Cliente.Rows[0]["IdTipoContribuyente"].ToString()==Convert.ToInt32(Enumeradores.TiposContribuyente.PersonaNaturalSucesionIliquida).ToString()) modelo.customer.type_organization_id=2;
            // Municipality from the client's city row; it must be an integer.
            modelo.customer.municipality_id=Convert.ToInt32(datos.CiudadCliente.Rows[0]["IdSoenac"].ToString());
            // Regime codes 1 and 2, with the tax detail following the same test two lines below.
            if(datos.Cliente.Rows[0]["IdRegimenIva"].ToString()==Convert.ToInt32(Enumeradores.RegimenesIva.ResponsableIva).ToString()) modelo.customer.type_regime_id=1; else if(datos.Cliente.Rows[0]["IdRegimenIva"].ToString()==Convert.ToInt32(Enumeradores.RegimenesIva.NoResponsableIva).ToString()) modelo.customer.type_regime_id=2;
            // Same fixed liability code "29" as the invoice.
            modelo.customer.type_liability_id="29";
            // Tax detail 1 or 5, paired with the regime code above.
            if(datos.Cliente.Rows[0]["IdRegimenIva"].ToString()==Convert.ToInt32(Enumeradores.RegimenesIva.ResponsableIva).ToString()) modelo.customer.tax_detail_id=1; else if(datos.Cliente.Rows[0]["IdRegimenIva"].ToString()==Convert.ToInt32(Enumeradores.RegimenesIva.NoResponsableIva).ToString()) modelo.customer.tax_detail_id=5;
            // Name from RazonSocial for NIT, and from Nombres plus Apellidos for CC or CE.
            if(datos.Cliente.Rows[0]["IdTipoDocumentoIdentidad"].ToString()==Convert.ToInt32(Enumeradores.TiposDocumentoIdentidad.NIT).ToString()) modelo.customer.name=datos.Cliente.Rows[0]["RazonSocial"].ToString(); else if(datos.Cliente.Rows[0]["IdTipoDocumentoIdentidad"].ToString()==Convert.ToInt32(Enumeradores.TiposDocumentoIdentidad.CC).ToString()||datos.Cliente.Rows[0]["IdTipoDocumentoIdentidad"].ToString()==Convert.ToInt32(Enumeradores.TiposDocumentoIdentidad.CE).ToString()) modelo.customer.name=datos.Cliente.Rows[0]["Nombres"].ToString()+" "+datos.Cliente.Rows[0]["Apellidos"].ToString();
            // Trade name from NombreComercial for NIT, empty for CC or CE.
            if(datos.Cliente.Rows[0]["IdTipoDocumentoIdentidad"].ToString()==Convert.ToInt32(Enumeradores.TiposDocumentoIdentidad.NIT).ToString()) modelo.customer.trade_name=datos.Cliente.Rows[0]["NombreComercial"].ToString(); else if(datos.Cliente.Rows[0]["IdTipoDocumentoIdentidad"].ToString()==Convert.ToInt32(Enumeradores.TiposDocumentoIdentidad.CC).ToString()||datos.Cliente.Rows[0]["IdTipoDocumentoIdentidad"].ToString()==Convert.ToInt32(Enumeradores.TiposDocumentoIdentidad.CE).ToString()) modelo.customer.trade_name="";
            // Contact fields are sent as text, with DBNull becoming an empty string.
            modelo.customer.phone=datos.Cliente.Rows[0]["Telefono"].ToString();modelo.customer.address=datos.Cliente.Rows[0]["Direccion"].ToString();modelo.customer.email=datos.Cliente.Rows[0]["Email"].ToString();
            // One payment form entry, filled as in CrearFe.
            modelo.payment_forms=new List<object>();modelo.payment_forms.Add(new Logica.payment_forms_Model_X());
            // Cash gives form 1 with zero duration; credit gives form 2 with the whole-day gap to
            // FechaVencimiento.
            if(datos.Factura.Rows[0]["IdFormaPago"].ToString()==Convert.ToInt32(Enumeradores.FormasPago.Contado).ToString()){((Logica.payment_forms_Model_X)modelo.payment_forms[0]).payment_form_id=1;((Logica.payment_forms_Model_X)modelo.payment_forms[0]).payment_due_date=Convert.ToDateTime(datos.Factura.Rows[0]["Fecha"]).Date.ToString("yyyy-MM-dd");((Logica.payment_forms_Model_X)modelo.payment_forms[0]).duration_measure=0;}
            else if(datos.Factura.Rows[0]["IdFormaPago"].ToString()==Convert.ToInt32(Enumeradores.FormasPago.Credito).ToString()){((Logica.payment_forms_Model_X)modelo.payment_forms[0]).payment_form_id=2;((Logica.payment_forms_Model_X)modelo.payment_forms[0]).payment_due_date=Convert.ToDateTime(datos.Factura.Rows[0]["FechaVencimiento"]).Date.ToString("yyyy-MM-dd");((Logica.payment_forms_Model_X)modelo.payment_forms[0]).duration_measure=(int)Convert.ToDateTime(datos.Factura.Rows[0]["FechaVencimiento"]).Date.Subtract(Convert.ToDateTime(datos.Factura.Rows[0]["Fecha"]).Date).TotalDays;}
            // The payment method is 45 only for the exact text "TRANSFERENCIA", otherwise 10.
            if(datos.Factura.Rows[0]["SerieNumero"].ToString()=="TRANSFERENCIA")((Logica.payment_forms_Model_X)modelo.payment_forms[0]).payment_method_id=45;else ((Logica.payment_forms_Model_X)modelo.payment_forms[0]).payment_method_id=10;
            // Same withholding base as CrearFe: the recomputed gross minus TotalDescuento, rounded
            // away from zero, with every withholding starting at 0.
            decimal totalNetoPos=Decimal.Round(BrutoGuardado(datos.Detalle)-Convert.ToDecimal(datos.Factura.Rows[0]["TotalDescuento"]),2,MidpointRounding.AwayFromZero),rentePorcentaje=Decimal.Round(0,2,MidpointRounding.AwayFromZero),reteRenta=Decimal.Round(0,2,MidpointRounding.AwayFromZero),reteIcaMil=Decimal.Round(0,2,MidpointRounding.AwayFromZero),reteIca=Decimal.Round(0,2,MidpointRounding.AwayFromZero),reteIvaPorcentaje=Decimal.Round(0,2,MidpointRounding.AwayFromZero),reteIva=Decimal.Round(0,2,MidpointRounding.AwayFromZero);
            // The renta rate is computed only for a non-blank amount and a positive base, as
            // amount / base * 100.
            if(!string.IsNullOrWhiteSpace(TextoImporte(datos.Factura.Rows[0],"ReteRenta")) && totalNetoPos>0){reteRenta=Decimal.Round(Convert.ToDecimal(TextoImporte(datos.Factura.Rows[0],"ReteRenta")),2,MidpointRounding.AwayFromZero);rentePorcentaje=Decimal.Round(reteRenta/totalNetoPos*100,2,MidpointRounding.AwayFromZero);}            
            // The ICA rate is per thousand over the same base.
            if(!string.IsNullOrWhiteSpace(TextoImporte(datos.Factura.Rows[0],"ReteIca")) && totalNetoPos>0){reteIca=Decimal.Round(Convert.ToDecimal(TextoImporte(datos.Factura.Rows[0],"ReteIca")),2,MidpointRounding.AwayFromZero);reteIcaMil=Decimal.Round(reteIca/totalNetoPos*1000,2,MidpointRounding.AwayFromZero);}            
            // The IVA withholding rate is computed over the header TotalIva, and only when that
            // total is positive.
            if(!string.IsNullOrWhiteSpace(TextoImporte(datos.Factura.Rows[0],"ReteIva")) && Convert.ToDecimal(TextoImporte(datos.Factura.Rows[0],"TotalIva"))>0){reteIva=Decimal.Round(Convert.ToDecimal(TextoImporte(datos.Factura.Rows[0],"ReteIva")),2,MidpointRounding.AwayFromZero);reteIvaPorcentaje=Decimal.Round(reteIva/Convert.ToDecimal(TextoImporte(datos.Factura.Rows[0],"TotalIva"))*100,2,MidpointRounding.AwayFromZero);}            
            // Always sends the three withholding entries, in the order 6, 7, 5.
            modelo.withholding_tax_totals=new List<object>();
            // Renta entry with the net base as its taxable amount.
            modelo.withholding_tax_totals.Add(new Logica.withholding_tax_totals_Model_X());((Logica.withholding_tax_totals_Model_X)modelo.withholding_tax_totals[modelo.withholding_tax_totals.Count-1]).tax_id=6;((Logica.withholding_tax_totals_Model_X)modelo.withholding_tax_totals[modelo.withholding_tax_totals.Count-1]).percent=rentePorcentaje;((Logica.withholding_tax_totals_Model_X)modelo.withholding_tax_totals[modelo.withholding_tax_totals.Count-1]).tax_amount=reteRenta;((Logica.withholding_tax_totals_Model_X)modelo.withholding_tax_totals[modelo.withholding_tax_totals.Count-1]).taxable_amount=totalNetoPos;
            // ICA entry whose percent field carries the per-thousand rate.
            modelo.withholding_tax_totals.Add(new Logica.withholding_tax_totals_Model_X());((Logica.withholding_tax_totals_Model_X)modelo.withholding_tax_totals[modelo.withholding_tax_totals.Count-1]).tax_id=7;((Logica.withholding_tax_totals_Model_X)modelo.withholding_tax_totals[modelo.withholding_tax_totals.Count-1]).percent=reteIcaMil;((Logica.withholding_tax_totals_Model_X)modelo.withholding_tax_totals[modelo.withholding_tax_totals.Count-1]).tax_amount=reteIca;((Logica.withholding_tax_totals_Model_X)modelo.withholding_tax_totals[modelo.withholding_tax_totals.Count-1]).taxable_amount=totalNetoPos;
            // IVA withholding entry whose taxable amount is TotalIva.
            modelo.withholding_tax_totals.Add(new Logica.withholding_tax_totals_Model_X());((Logica.withholding_tax_totals_Model_X)modelo.withholding_tax_totals[modelo.withholding_tax_totals.Count-1]).tax_id=5;((Logica.withholding_tax_totals_Model_X)modelo.withholding_tax_totals[modelo.withholding_tax_totals.Count-1]).percent=reteIvaPorcentaje;((Logica.withholding_tax_totals_Model_X)modelo.withholding_tax_totals[modelo.withholding_tax_totals.Count-1]).tax_amount=reteIva;((Logica.withholding_tax_totals_Model_X)modelo.withholding_tax_totals[modelo.withholding_tax_totals.Count-1]).taxable_amount=Convert.ToDecimal(TextoImporte(datos.Factura.Rows[0],"TotalIva"));
            // Line-based sums that feed the legal totals; the subtotal already set on point_sale
            // is not updated from them.
            decimal totalNeto=0,totalIva=0,totalImpConsumo=0,totalImpSaludable=0;
            modelo.invoice_lines=new List<object>();
            // One line per Detalle row, built exactly as in CrearFe's loop.
            for(int i=0;i<datos.Detalle.Rows.Count;i++)
            {
                // Stored per-row amounts; a DBNull in any of these columns makes Convert.ToDecimal
                // throw.
                decimal valorUnitario=Convert.ToDecimal(datos.Detalle.Rows[i]["ValorUnitario"]),cantidad=Convert.ToDecimal(datos.Detalle.Rows[i]["Cantidad"]),valorDescuento=Convert.ToDecimal(datos.Detalle.Rows[i]["ValorDescuento"]),valorIva=Convert.ToDecimal(datos.Detalle.Rows[i]["ValorIva"]),valorImpConsumo=Convert.ToDecimal(datos.Detalle.Rows[i]["ValorImpuestoConsumo"]),valorImpSaludable=Convert.ToDecimal(datos.Detalle.Rows[i]["ValorImpuestoSaludable"]);
                // The IVA factor converts the unit price to its pre-IVA price_amount.
                decimal factorIvaPos=1+Convert.ToDecimal(datos.Detalle.Rows[i]["PorIva"])/100,factorImpPos=1+Convert.ToDecimal(datos.Detalle.Rows[i]["PorImpuestoConsumo"])/100,factorSalPos=1+Convert.ToDecimal(datos.Detalle.Rows[i]["PorcentajeImpuestoSaludable"])/100;
                // Unrounded line gross, later used as the allowance base.
                decimal brutoLineaPos=Utilidadess.CalcularValorBruto(cantidad,valorUnitario,Decimal.Round(Convert.ToDecimal(datos.Detalle.Rows[i]["PorIva"]),2),Decimal.Round(Convert.ToDecimal(datos.Detalle.Rows[i]["PorImpuestoConsumo"]),2),Decimal.Round(Convert.ToDecimal(datos.Detalle.Rows[i]["PorcentajeImpuestoSaludable"]),2));
                // Taxable amount: gross minus discount, rounded half to even.
                decimal taxablePos=Decimal.Round(brutoLineaPos-valorDescuento,2);
                // Appends the line and fills its note, fixed unit 70, quantity, extension amount
                // and discount allowance through Count-1.
                modelo.invoice_lines.Add(new Logica.invoice_lines_Model_X());
                ((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).notes=new List<object>{new Logica.notes_lineas_Model_X()};((Logica.notes_lineas_Model_X)((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).notes[0]).text=string.IsNullOrWhiteSpace(datos.Detalle.Rows[i]["NumDocumentoRequerido"].ToString())?".":datos.Detalle.Rows[i]["NumDocumentoRequerido"].ToString();
                ((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).unit_measure_id=70;((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).invoiced_quantity=cantidad;((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).line_extension_amount=taxablePos;
                ((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).allowance_charges=new List<object>{new Logica.allowance_charges_Model_X()};((Logica.allowance_charges_Model_X)((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).allowance_charges[0]).charge_indicator=false;((Logica.allowance_charges_Model_X)((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).allowance_charges[0]).allowance_charge_reason="DESCUENTO";((Logica.allowance_charges_Model_X)((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).allowance_charges[0]).amount=valorDescuento;((Logica.allowance_charges_Model_X)((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).allowance_charges[0]).base_amount=brutoLineaPos;
                ((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals=new List<object>();
                // Adds the IVA entry (code 1) when there is no consumption tax, otherwise the
                // consumption entry (code 4); the percent is rounded to an integer half to even.
                if(valorImpConsumo==0){((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals.Add(new Logica.tax_totals_Model_X());((Logica.tax_totals_Model_X)((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals[((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals.Count-1]).tax_id=1;((Logica.tax_totals_Model_X)((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals[((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals.Count-1]).tax_amount=valorIva;((Logica.tax_totals_Model_X)((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals[((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals.Count-1]).taxable_amount=taxablePos;((Logica.tax_totals_Model_X)((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals[((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals.Count-1]).percent=Convert.ToInt32(datos.Detalle.Rows[i]["PorIva"]);}
                else {((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals.Add(new Logica.tax_totals_Model_X());((Logica.tax_totals_Model_X)((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals[((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals.Count-1]).tax_id=4;((Logica.tax_totals_Model_X)((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals[((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals.Count-1]).tax_amount=valorImpConsumo;((Logica.tax_totals_Model_X)((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals[((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals.Count-1]).taxable_amount=taxablePos;((Logica.tax_totals_Model_X)((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals[((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals.Count-1]).percent=Convert.ToInt32(datos.Detalle.Rows[i]["PorImpuestoConsumo"]);}
                // Adds the code-22 entry only for the ultra-processed kind;
                // IdTipoImpuestoSaludable must be non-null on every row.
                if(Convert.ToInt32(datos.Detalle.Rows[i]["IdTipoImpuestoSaludable"])==Convert.ToInt32(Enumeradores.TiposImpuestoSaludable.ProductosComestiblesUltraProcesados)){((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals.Add(new Logica.tax_totals_Model_X());((Logica.tax_totals_Model_X)((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals[((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals.Count-1]).tax_id=22;((Logica.tax_totals_Model_X)((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals[((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals.Count-1]).tax_amount=valorImpSaludable;((Logica.tax_totals_Model_X)((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals[((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals.Count-1]).taxable_amount=taxablePos;((Logica.tax_totals_Model_X)((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals[((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).tax_totals.Count-1]).percent=Convert.ToInt32(datos.Detalle.Rows[i]["PorcentajeImpuestoSaludable"]);}
                // Description from Producto or Servicio, then code, pre-IVA unit price and base
                // quantity 1.
                if(datos.Detalle.Rows[i]["IdTipoItem"].ToString()==Convert.ToInt32(Enumeradores.TiposItemFacturaVenta.Producto).ToString()){((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).description=datos.Detalle.Rows[i]["Producto"].ToString();}
                else{((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).description=datos.Detalle.Rows[i]["Servicio"].ToString();}
                ((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).code=datos.Detalle.Rows[i]["CodigoProductoServicio"].ToString();((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).price_amount=Decimal.Round(valorUnitario/factorIvaPos,2);((Logica.invoice_lines_Model_X)modelo.invoice_lines[modelo.invoice_lines.Count-1]).base_quantity=1;
                // Accumulates the taxable amount and the three stored tax values into the running
                // sums.
                totalNeto+=taxablePos;totalIva+=valorIva;totalImpConsumo+=valorImpConsumo;totalImpSaludable+=valorImpSaludable;
            }
            // Totals are computed as in CrearFe: pre-tax equals tax-exclusive, and the inclusive
            // total adds all tax sums.
            modelo.legal_monetary_totals=new Logica.legal_monetary_totals_Model{line_extension_amount=totalNeto,tax_exclusive_amount=totalNeto,tax_inclusive_amount=totalNeto+totalIva+totalImpConsumo+totalImpSaludable};
            // The payable amount equals the inclusive total; this path has no rounding step, so it
            // is returned as is.
            modelo.legal_monetary_totals.payable_amount=modelo.legal_monetary_totals.tax_inclusive_amount;
            // The caller receives the model without any later adjustment.
            return modelo;
        }
    }
}
