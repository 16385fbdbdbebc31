using System;
using System.Data;
using System.Windows.Forms;

namespace FacturacionWindows
{
    public partial class BuscarFacturasVenta : FormBase
    {
        /// <summary>
        /// intIndex is a row index into grvFacturasVenta. The (int) casts on the Id and IdCliente
        /// cells unbox, so they throw InvalidCastException unless the cell holds an Int32. The bce
        /// branch uses Convert.ToInt32 instead, which also accepts other numeric types and numeric
        /// strings.
        /// </summary>
        private void SeleccionarFila(int intIndex)
        {
            // Each branch casts a form stored in VariablesGlobales to its concrete type. A form of
            // another type throws InvalidCastException, and a null global makes the first call on
            // Obj throw NullReferenceException. An Ori that matches no branch writes nothing, but
            // the form still closes below.
            if (VariablesGlobales.Ori == "bnc")
            {
                BuscarNotasCredito Obj = (BuscarNotasCredito)VariablesGlobales.FormBuscarNotasCredito;
                Obj.CargarComboFacturasVenta((int)grvFacturasVenta.Rows[intIndex].Cells["Id"].Value);
            }
            else if (VariablesGlobales.Ori == "ici-1")
            {
                // The ici-1 to ici-5 branches are the same except for the numbered slot they fill:
                // CargarComboFacturasVentaN, ConceptoN, ValorN and the txtTotal...FacturaN boxes.
                // A new slot needs its own branch here and a matching Ori check in
                // CargarListBoxResoluciones.
                IngresarCI Obj = (IngresarCI)VariablesGlobales.FormIngresarCI;
                Obj.CargarComboFacturasVenta1((int)grvFacturasVenta.Rows[intIndex].Cells["Id"].Value);
                // Both sides are compared as decimal text, so a cell holding the boxed integer
                // matches the enum's integer value. A DBNull cell turns into an empty string and
                // falls to the cancellation text.
                if (grvFacturasVenta.Rows[intIndex].Cells["IdResolucion"].Value.ToString() == Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Apartados).ToString())
                {
                    // Gives, for example, "ABONO A APARTADO No. 15 DEL CLIENTE " followed by the
                    // customer name column. Every other resolution gets the "CANCELACIÓN DE
                    // FACTURA" wording below.
                    Obj.Concepto1.Text = "ABONO A APARTADO No. " + grvFacturasVenta.Rows[intIndex].Cells["Numero"].Value.ToString() + " DEL CLIENTE " + grvFacturasVenta.Rows[intIndex].Cells["NombresApellidosNombreComercialRazonSocial"].Value.ToString();
                }
                else
                {
                    Obj.Concepto1.Text = "CANCELACIÓN DE FACTURA No. " + grvFacturasVenta.Rows[intIndex].Cells["Numero"].Value.ToString() + " DEL CLIENTE " + grvFacturasVenta.Rows[intIndex].Cells["NombresApellidosNombreComercialRazonSocial"].Value.ToString();
                }
                // The slot's amount starts at the whole outstanding balance. That is the same
                // SaldoFactura value shown in txtTotalSaldoFactura1.
                Obj.Valor1.Text = grvFacturasVenta.Rows[intIndex].Cells["SaldoFactura"].Value.ToString();
                // The combo is set by position, so the integer value of TiposRecibidoDe.Cliente
                // must match its index in the combo's items. It is then disabled so the payer type
                // stays locked to the invoice's customer, and the payer combo is loaded with that
                // customer's IdCliente.
                Obj.TipoRecibidoDe.SelectedIndex = Convert.ToInt32(Enumeradores.TiposRecibidoDe.Cliente);
                Obj.TipoRecibidoDe.Enabled = false;
                Obj.CargarComboRecibidoDe((int)grvFacturasVenta.Rows[intIndex].Cells["IdCliente"].Value);

                // These totals are copied as the grid's cell values turn them into text, with no
                // formatting of their own.
                Obj.txtTotalNetoFactura1.Text = grvFacturasVenta.Rows[intIndex].Cells["TotalNeto"].Value.ToString();
                Obj.txtTotalIvaFactura1.Text = grvFacturasVenta.Rows[intIndex].Cells["TotalIva"].Value.ToString();
                Obj.txtTotalSaldoFactura1.Text = grvFacturasVenta.Rows[intIndex].Cells["SaldoFactura"].Value.ToString();
            }
            else if (VariablesGlobales.Ori == "ici-2")
            {
                IngresarCI Obj = (IngresarCI)VariablesGlobales.FormIngresarCI;
                Obj.CargarComboFacturasVenta2((int)grvFacturasVenta.Rows[intIndex].Cells["Id"].Value);
                if (grvFacturasVenta.Rows[intIndex].Cells["IdResolucion"].Value.ToString() == Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Apartados).ToString())
                {
                    Obj.Concepto2.Text = "ABONO A APARTADO No. " + grvFacturasVenta.Rows[intIndex].Cells["Numero"].Value.ToString() + " DEL CLIENTE " + grvFacturasVenta.Rows[intIndex].Cells["NombresApellidosNombreComercialRazonSocial"].Value.ToString();
                }
                else
                {
                    Obj.Concepto2.Text = "CANCELACIÓN DE FACTURA No. " + grvFacturasVenta.Rows[intIndex].Cells["Numero"].Value.ToString() + " DEL CLIENTE " + grvFacturasVenta.Rows[intIndex].Cells["NombresApellidosNombreComercialRazonSocial"].Value.ToString();
                }
                Obj.Valor2.Text = grvFacturasVenta.Rows[intIndex].Cells["SaldoFactura"].Value.ToString();
                Obj.TipoRecibidoDe.SelectedIndex = Convert.ToInt32(Enumeradores.TiposRecibidoDe.Cliente);
                Obj.TipoRecibidoDe.Enabled = false;
                Obj.CargarComboRecibidoDe((int)grvFacturasVenta.Rows[intIndex].Cells["IdCliente"].Value);

                Obj.txtTotalNetoFactura2.Text = grvFacturasVenta.Rows[intIndex].Cells["TotalNeto"].Value.ToString();
                Obj.txtTotalIvaFactura2.Text = grvFacturasVenta.Rows[intIndex].Cells["TotalIva"].Value.ToString();
                Obj.txtTotalSaldoFactura2.Text = grvFacturasVenta.Rows[intIndex].Cells["SaldoFactura"].Value.ToString();
            }
            else if (VariablesGlobales.Ori == "ici-3")
            {
                IngresarCI Obj = (IngresarCI)VariablesGlobales.FormIngresarCI;
                Obj.CargarComboFacturasVenta3((int)grvFacturasVenta.Rows[intIndex].Cells["Id"].Value);
                if (grvFacturasVenta.Rows[intIndex].Cells["IdResolucion"].Value.ToString() == Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Apartados).ToString())
                {
                    Obj.Concepto3.Text = "ABONO A APARTADO No. " + grvFacturasVenta.Rows[intIndex].Cells["Numero"].Value.ToString() + " DEL CLIENTE " + grvFacturasVenta.Rows[intIndex].Cells["NombresApellidosNombreComercialRazonSocial"].Value.ToString();
                }
                else
                {
                    Obj.Concepto3.Text = "CANCELACIÓN DE FACTURA No. " + grvFacturasVenta.Rows[intIndex].Cells["Numero"].Value.ToString() + " DEL CLIENTE " + grvFacturasVenta.Rows[intIndex].Cells["NombresApellidosNombreComercialRazonSocial"].Value.ToString();
                }
                Obj.Valor3.Text = grvFacturasVenta.Rows[intIndex].Cells["SaldoFactura"].Value.ToString();
                Obj.TipoRecibidoDe.SelectedIndex = Convert.ToInt32(Enumeradores.TiposRecibidoDe.Cliente);
                Obj.TipoRecibidoDe.Enabled = false;
                Obj.CargarComboRecibidoDe((int)grvFacturasVenta.Rows[intIndex].Cells["IdCliente"].Value);

                Obj.txtTotalNetoFactura3.Text = grvFacturasVenta.Rows[intIndex].Cells["TotalNeto"].Value.ToString();
                Obj.txtTotalIvaFactura3.Text = grvFacturasVenta.Rows[intIndex].Cells["TotalIva"].Value.ToString();
                Obj.txtTotalSaldoFactura3.Text = grvFacturasVenta.Rows[intIndex].Cells["SaldoFactura"].Value.ToString();
            }
            else if (VariablesGlobales.Ori == "ici-4")
            {
                IngresarCI Obj = (IngresarCI)VariablesGlobales.FormIngresarCI;
                Obj.CargarComboFacturasVenta4((int)grvFacturasVenta.Rows[intIndex].Cells["Id"].Value);
                if (grvFacturasVenta.Rows[intIndex].Cells["IdResolucion"].Value.ToString() == Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Apartados).ToString())
                {
                    Obj.Concepto4.Text = "ABONO A APARTADO No. " + grvFacturasVenta.Rows[intIndex].Cells["Numero"].Value.ToString() + " DEL CLIENTE " + grvFacturasVenta.Rows[intIndex].Cells["NombresApellidosNombreComercialRazonSocial"].Value.ToString();
                }
                else
                {
                    Obj.Concepto4.Text = "CANCELACIÓN DE FACTURA No. " + grvFacturasVenta.Rows[intIndex].Cells["Numero"].Value.ToString() + " DEL CLIENTE " + grvFacturasVenta.Rows[intIndex].Cells["NombresApellidosNombreComercialRazonSocial"].Value.ToString();
                }
                Obj.Valor4.Text = grvFacturasVenta.Rows[intIndex].Cells["SaldoFactura"].Value.ToString();
                Obj.TipoRecibidoDe.SelectedIndex = Convert.ToInt32(Enumeradores.TiposRecibidoDe.Cliente);
                Obj.TipoRecibidoDe.Enabled = false;
                Obj.CargarComboRecibidoDe((int)grvFacturasVenta.Rows[intIndex].Cells["IdCliente"].Value);

                Obj.txtTotalNetoFactura4.Text = grvFacturasVenta.Rows[intIndex].Cells["TotalNeto"].Value.ToString();
                Obj.txtTotalIvaFactura4.Text = grvFacturasVenta.Rows[intIndex].Cells["TotalIva"].Value.ToString();
                Obj.txtTotalSaldoFactura4.Text = grvFacturasVenta.Rows[intIndex].Cells["SaldoFactura"].Value.ToString();
            }
            else if (VariablesGlobales.Ori == "ici-5")
            {
                IngresarCI Obj = (IngresarCI)VariablesGlobales.FormIngresarCI;
                Obj.CargarComboFacturasVenta5((int)grvFacturasVenta.Rows[intIndex].Cells["Id"].Value);
                if (grvFacturasVenta.Rows[intIndex].Cells["IdResolucion"].Value.ToString() == Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Apartados).ToString())
                {
                    Obj.Concepto5.Text = "ABONO A APARTADO No. " + grvFacturasVenta.Rows[intIndex].Cells["Numero"].Value.ToString() + " DEL CLIENTE " + grvFacturasVenta.Rows[intIndex].Cells["NombresApellidosNombreComercialRazonSocial"].Value.ToString();
                }
                else
                {
                    Obj.Concepto5.Text = "CANCELACIÓN DE FACTURA No. " + grvFacturasVenta.Rows[intIndex].Cells["Numero"].Value.ToString() + " DEL CLIENTE " + grvFacturasVenta.Rows[intIndex].Cells["NombresApellidosNombreComercialRazonSocial"].Value.ToString();
                }
                Obj.Valor5.Text = grvFacturasVenta.Rows[intIndex].Cells["SaldoFactura"].Value.ToString();
                Obj.TipoRecibidoDe.SelectedIndex = Convert.ToInt32(Enumeradores.TiposRecibidoDe.Cliente);
                Obj.TipoRecibidoDe.Enabled = false;
                Obj.CargarComboRecibidoDe((int)grvFacturasVenta.Rows[intIndex].Cells["IdCliente"].Value);

                Obj.txtTotalNetoFactura5.Text = grvFacturasVenta.Rows[intIndex].Cells["TotalNeto"].Value.ToString();
                Obj.txtTotalIvaFactura5.Text = grvFacturasVenta.Rows[intIndex].Cells["TotalIva"].Value.ToString();
                Obj.txtTotalSaldoFactura5.Text = grvFacturasVenta.Rows[intIndex].Cells["SaldoFactura"].Value.ToString();
            }
            else if (VariablesGlobales.Ori == "inc")
            {
                // After loading the new invoice, all five detail lines are reset. Any values left
                // on them belonged to the invoice chosen before.
                IngresarNotasCredito Obj = (IngresarNotasCredito)VariablesGlobales.FormIngresarNC;
                Obj.CargarComboFacturasVenta((int)grvFacturasVenta.Rows[intIndex].Cells["Id"].Value);

                Obj.hidIdFacturasVentaDetalle1.Text = "";
                // Passes -1, the same value this file uses for a no-selection entry, before the
                // hidden and visible fields of the line are emptied.
                Obj.CargarComboProductos1(-1);
                Obj.hidCantidad1.Text = "";
                Obj.hidValor1.Text = "";
                Obj.txtCantidad1.Text = "";
                Obj.txtConcepto1.Text = "";
                Obj.txtValor1.Text = "";
                // Calls the checkbox handler directly with a throwaway sender and empty EventArgs.
                // Controls that depend on the checkbox are then refreshed for the cleared line,
                // which only works because the handler does not read the sender.
                Obj.chkMovProductos1_CheckedChanged(new object(), new System.EventArgs());

                Obj.hidIdFacturasVentaDetalle2.Text = "";
                Obj.CargarComboProductos2(-1);
                Obj.hidCantidad2.Text = "";
                Obj.hidValor2.Text = "";
                Obj.txtCantidad2.Text = "";
                Obj.txtConcepto2.Text = "";
                Obj.txtValor2.Text = "";
                Obj.chkMovProductos2_CheckedChanged(new object(), new System.EventArgs());

                Obj.hidIdFacturasVentaDetalle3.Text = "";
                Obj.CargarComboProductos3(-1);
                Obj.hidCantidad3.Text = "";
                Obj.hidValor3.Text = "";
                Obj.txtCantidad3.Text = "";
                Obj.txtConcepto3.Text = "";
                Obj.txtValor3.Text = "";
                Obj.chkMovProductos3_CheckedChanged(new object(), new System.EventArgs());

                Obj.hidIdFacturasVentaDetalle4.Text = "";
                Obj.CargarComboProductos4(-1);
                Obj.hidCantidad4.Text = "";
                Obj.hidValor4.Text = "";
                Obj.txtCantidad4.Text = "";
                Obj.txtConcepto4.Text = "";
                Obj.txtValor4.Text = "";
                Obj.chkMovProductos4_CheckedChanged(new object(), new System.EventArgs());

                Obj.hidIdFacturasVentaDetalle5.Text = "";
                Obj.CargarComboProductos5(-1);
                Obj.hidCantidad5.Text = "";
                Obj.hidValor5.Text = "";
                Obj.txtCantidad5.Text = "";
                Obj.txtConcepto5.Text = "";
                Obj.txtValor5.Text = "";
                Obj.chkMovProductos5_CheckedChanged(new object(), new System.EventArgs());

                // The payment form Id and final total are copied into hidden fields on the
                // credit-note form. Nothing else on that form is filled from the row.
                Obj.hidIdFormaPago.Text = grvFacturasVenta.Rows[intIndex].Cells["IdFormaPago"].Value.ToString();
                Obj.hidTotalFinal.Text = grvFacturasVenta.Rows[intIndex].Cells["TotalFinal"].Value.ToString();

            }
            else if (VariablesGlobales.Ori == "bce")
            {
                BuscarCE Obj = (BuscarCE)VariablesGlobales.FormBuscarCE;
                // Only the invoice Id is handed back to BuscarCE. No customer or totals are
                // passed.
                Obj.CargarComboFacturasVenta(Convert.ToInt32(grvFacturasVenta.Rows[intIndex].Cells["Id"].Value));
            }

            // Runs after every branch, including an unknown Ori, so the search closes once any row
            // is chosen.
            Utilidadess.CerrarFormulario(this);
        }

        public void CargarComboClientes(int intValueMember = -1)
        {
            Logica.Clientes Obj = new Logica.Clientes();
            Obj.Id = intValueMember;
            Obj.ConsultarClientes();
            if (intValueMember == -1)
            {
                DataRow Fila = Obj.DT.NewRow();
                // The string "-1" is stored into the data column, which turns it into that
                // column's type. The sentinel must stay something the ValueMember column can hold.
                Fila[ddlClientes.ValueMember] = "-1";
                Fila[ddlClientes.DisplayMember] = "TODOS";
                Obj.DT.Rows.InsertAt(Fila, 0);
            }
            ddlClientes.DataSource = Obj.DT;
        }

        private void CargarComboEmpleadoElaboro()
        {
            Logica.Empleados Obj = new Logica.Empleados();
            Obj.ConsultarEmpleados();
            DataRow Fila = Obj.DT.NewRow();
            Fila[ddlEmpleadoElaboro.ValueMember] = "-1";
            Fila[ddlEmpleadoElaboro.DisplayMember] = "TODOS";
            Obj.DT.Rows.InsertAt(Fila, 0);
            ddlEmpleadoElaboro.DataSource = Obj.DT;
        }


        private void CargarListBoxResoluciones()
        {
            Logica.ResolucionesFacturasVenta Obj = new Logica.ResolucionesFacturasVenta();
            Obj.ConsultarResolucionesFacturasVentaActivas(VariablesGlobales.Propietario);
            // After a RemoveAt, i is set to -1, so the i++ restarts the scan at 0. Without this,
            // the row that shifts into position i would be skipped. The cost is a rescan after
            // every removal.
            for (int i = 0; i < Obj.DT.Rows.Count; i++)
            {
                // Drops the Nomina resolution by its Id and every resolution whose Tipo is
                // DocumentoSoporte, whatever the caller.
                if (Obj.DT.Rows[i]["Id"].ToString() == Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Nomina).ToString() || Obj.DT.Rows[i]["Tipo"].ToString() == Convert.ToInt32(Enumeradores.TiposResolucionesFacturasVenta.DocumentoSoporte).ToString())
                {
                    Obj.DT.Rows.RemoveAt(i);
                    i = -1;
                }
            }
            // For the receipt slots, only Cotizaciones is removed. The break stops at the first
            // match, so only one row with that Id is taken out.
            if (VariablesGlobales.Ori == "ici-1" || VariablesGlobales.Ori == "ici-2" || VariablesGlobales.Ori == "ici-3" || VariablesGlobales.Ori == "ici-4" || VariablesGlobales.Ori == "ici-5")
            {
                for (int i = 0; i < Obj.DT.Rows.Count; i++)
                {
                    if (Obj.DT.Rows[i]["Id"].ToString() == Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Cotizaciones).ToString())
                    {
                        Obj.DT.Rows.RemoveAt(i);
                        break;
                    }
                }
            }
            else
            {
                // Credit-note callers also lose Apartados, Cotizaciones and Otros. Any other Ori,
                // such as bce, keeps all rows left after the first pass.
                if (VariablesGlobales.Ori == "inc" || VariablesGlobales.Ori == "bnc")
                {
                    for (int i = 0; i < Obj.DT.Rows.Count; i++)
                    {
                        if (Obj.DT.Rows[i]["Id"].ToString() == Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Apartados).ToString() || Obj.DT.Rows[i]["Id"].ToString() == Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Cotizaciones).ToString() || Obj.DT.Rows[i]["Id"].ToString() == Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Otros).ToString())
                        {
                            Obj.DT.Rows.RemoveAt(i);
                            i = -1;
                        }
                    }
                }
            }
            // The list is bound only when rows remain. ClearSelected undoes the first-item
            // selection that binding gives, so no resolution starts selected.
            if (Obj.DT.Rows.Count > 0)
            {
                lsbResoluciones.DataSource = Obj.DT;
                lsbResoluciones.ClearSelected();
            }
            else
            {
                // With no rows, a plain text item is added instead of binding a DataSource.
                lsbResoluciones.Items.Add("NO HAY RESOLUCIONES");
            }
        }

        private void CargarClientePorDefecto()
        {
            Logica.Clientes Obj = new Logica.Clientes();
            Obj.PorDefecto = true;
            Obj.ConsultarClientes();
            if (Obj.DT.Rows.Count > 0)
            {
                CargarComboClientes((int)Obj.DT.Rows[0]["Id"]);
            }
        }

        private void CargarComboFormasPago()
        {
            // The table is built in memory: -1 TODAS, 1 CONTADO, 2 CRÉDITO. Binding works only if
            // the combo's ValueMember and DisplayMember are the Id and FormaPago column names.
            DataTable DT = new DataTable("FormasPago");
            DT.Columns.Add(new DataColumn("Id", System.Type.GetType("System.Int32")));
            DT.Columns.Add(new DataColumn("FormaPago", System.Type.GetType("System.String")));
            DataRow Row = DT.NewRow();
            Row["Id"] = -1;
            Row["FormaPago"] = "TODAS";
            DT.Rows.Add(Row);

            Row = DT.NewRow();
            Row["Id"] = 1;
            Row["FormaPago"] = "CONTADO";
            DT.Rows.Add(Row);

            Row = DT.NewRow();
            Row["Id"] = 2;
            Row["FormaPago"] = "CRÉDITO";
            DT.Rows.Add(Row);

            ddlFormaPago.DataSource = DT;
        }

        private void CargarComboEstadoDian()
        {
            // Here 0 is a real filter value (PENDIENTES DE ENVÍO), which is why -1, not 0, marks
            // the no-filter choice.
            DataTable DT = new DataTable("EstadoDian");
            DT.Columns.Add(new DataColumn("Id", System.Type.GetType("System.Int32")));
            DT.Columns.Add(new DataColumn("EstadoDian", System.Type.GetType("System.String")));
            DataRow Row = DT.NewRow();
            Row["Id"] = -1;
            Row["EstadoDian"] = "TODOS";
            DT.Rows.Add(Row);

            Row = DT.NewRow();
            Row["Id"] = 1;
            Row["EstadoDian"] = "ACEPTADOS";
            DT.Rows.Add(Row);

            Row = DT.NewRow();
            Row["Id"] = 0;
            Row["EstadoDian"] = "PENDIENTES DE ENVÍO";
            DT.Rows.Add(Row);

            ddlEstadoDian.DataSource = DT;
            ddlEstadoDian.SelectedValue = -1;
        }


    }
}
