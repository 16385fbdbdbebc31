/*
 * Loads the sales-invoice form's client combo and the selected client's data, picks an invoice
 * numbering automatically, sets up the columns of the items, vouchers and receipts grids, exposes
 * several input text boxes as string properties, and computes a local SHA-384 hash from invoice
 * fields. CargarComboClientes is the central path: it queries the client, fills the
 * client-specific fields and the vouchers grid, binds the combo, then may switch ddlResolucion and
 * refresh the chosen numbering row from the database before showing the next number. It reads and
 * writes shared state in VariablesGlobales (ResAutomatica, IdFacturasVentaModificar,
 * InicialesCliente, ValesCliente, FacturasVentaDetalle). The Formatear methods look up columns by
 * name, so they only work after their grid has been bound to a table that has those columns.
 */
using FacturacionWindows.Utilidades;
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using static FacturacionWindows.Enumeradores;



namespace FacturacionWindows
{
    public partial class IngresarFacturasVenta : FormBase
    {

        /// <summary>
        /// Called with -1 it loads the client list with a placeholder first row; called with a
        /// client id it loads that client and fills the dependent fields. ddlClientes.ValueMember
        /// and DisplayMember must already name columns of the returned table, and in automatic
        /// numbering mode ddlResolucion must already be bound to a DataTable.
        /// </summary>
        public void CargarComboClientes(int intValueMember = -1)
        {

            Logica.Clientes objClientes = new Logica.Clientes();


            // Id carries the default -1 into the query when no client is chosen; the rows returned
            // for -1 become the full combo list.
            objClientes.Id = intValueMember;
            objClientes.ConsultarClientes();

            if (intValueMember == -1)
            {
                DataRow objNuevaFila;
                objNuevaFila = objClientes.DT.NewRow();
                // The placeholder row uses the combo's own member names as column names, so it
                // lines up with whatever columns the query returned; inserting it at index 0 makes
                // it the first item shown once the table is bound below.
                objNuevaFila[ddlClientes.ValueMember] = "-1";
                objNuevaFila[ddlClientes.DisplayMember] = "BUSQUE O INGRESE UN CLIENTE";
                objClientes.DT.Rows.InsertAt(objNuevaFila, 0);
            }
            else
            {
                // Rows[0] assumes the query found the client; an empty result for the id throws
                // here before any field is changed.
                txtNumeroDocumentoIdentidad.Text = objClientes.DT.Rows[0]["NumeroDocumentoIdentidadCompleto"].ToString();
                hidIdListasPreciosCliente.Text = objClientes.DT.Rows[0]["IdListasPrecios"].ToString();
                // Clears the gift-voucher text so a value typed for the previous client does not
                // carry over.
                txtBonosRegalo.Text = "";

                Logica.Vales objVales = new Logica.Vales();
                objVales.IdCliente = intValueMember;
                // Only non-annulled vouchers of this client are listed.
                objVales.Anulado = false;
                objVales.ConsultarVales();
                grvVales.DataSource = objVales.DT;
                // The flag is set before the column setup below, which in turn needs the grid to
                // have received the voucher table's columns first.
                VariablesGlobales.ValesCliente = true;
                grvVales.Columns["Id"].Visible = false;
                grvVales.Columns["IdCliente"].Visible = false;
                grvVales.Columns["NombreComercialCliente"].Visible = false;
                grvVales.Columns["TipoIdentidadCliente"].Visible = false;
                grvVales.Columns["NumeroDocumentoIdentidadCliente"].Visible = false;
                grvVales.Columns["Anulado"].Visible = false;
                grvVales.Columns["IdFacturaVentaUsado"].Visible = false;
                grvVales.Columns["NumeroFacturaVentaUsadoListado"].Visible = false;
                grvVales.Columns["NumeroFacturaVentaUsado"].Visible = false;
                grvVales.Columns["NumeroFacturaVentaGenerado"].Visible = false;
                grvVales.Columns["NumeroFacturaVentaGeneradoListado"].Visible = false;
                grvVales.Columns["NumeroNotaCredito"].Visible = false;
                grvVales.Columns["IdUsuarioInserto"].Visible = false;
                grvVales.Columns["FechaInserto"].Visible = false;
                grvVales.Columns["IdUsuarioModifico"].Visible = false;
                grvVales.Columns["FechaModifico"].Visible = false;
                grvVales.Columns["AnuladoSiNo"].Visible = false;
                grvVales.Columns["IdFacturaVentaGenerado"].Visible = false;
                grvVales.Columns["IdNc"].Visible = false;

                grvVales.Columns["Numero"].HeaderText = "NÚMERO";
                grvVales.Columns["Fecha"].HeaderText = "FECHA";
                grvVales.Columns["FechaVencimiento"].HeaderText = "VENCIMIENTO";
                grvVales.Columns["Valor"].HeaderText = "VALOR";
                grvVales.Columns["ValorUsado"].HeaderText = "VALOR USADO";

                // The "c" format shows the amounts with the current culture's currency symbol and
                // separators.
                grvVales.Columns["Valor"].DefaultCellStyle.Format = "c";
                grvVales.Columns["ValorUsado"].DefaultCellStyle.Format = "c";

                grvVales.Columns["Valor"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                grvVales.Columns["ValorUsado"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

                grvVales.Columns["Fecha"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                grvVales.Columns["FechaVencimiento"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

                // An empty or whitespace value leaves the due date as it was; a non-integer value
                // makes Convert.ToInt32 throw. With 30, the due date becomes the invoice date at
                // midnight plus 30 days.
                txtDiasVencimientoCliente.Text = objClientes.DT.Rows[0]["DiasVencimiento"].ToString();
                if (!string.IsNullOrWhiteSpace(txtDiasVencimientoCliente.Text))
                    txtFechaVencimiento.Value = txtFecha.Value.Date.AddDays(Convert.ToInt32(txtDiasVencimientoCliente.Text));

                // Runs after the client's fields and vouchers are filled, so it sees the new
                // client's values.
                CalcularTotalNeto("");
                ColocarFocoBusqueda();
            }

            // Binding happens in both branches, after the placeholder row has been inserted, so
            // the combo always shows the table in its final form.
            ddlClientes.DataSource = objClientes.DT;

            // Automatic numbering selection applies only to new invoices; when an existing invoice
            // is being modified its numbering is left untouched.
            if (VariablesGlobales.ResAutomatica == true && !VariablesGlobales.IdFacturasVentaModificar.HasValue)
            {
                DataTable dtResoluciones = (DataTable)ddlResolucion.DataSource;
                // The previous index is kept so the database re-read below happens only when the
                // selection actually changed.
                int indiceAnterior = ddlResolucion.SelectedIndex;

                // With the placeholder load (-1) this test fails, so the else branch runs and may
                // switch to an electronic numbering as well.
                if (intValueMember == Convert.ToInt32(Enumeradores.Clientes.ConsumidorFinal))
                {
                    // Consumidor final: se selecciona la primera numeración POS.
                    for (int i = 0; i < dtResoluciones.Rows.Count; i++)
                    {
                        // Both sides are compared as strings, so the Tipo column must hold the
                        // enum's integer form; if no row matches, the current selection stays.
                        if (dtResoluciones.Rows[i]["Tipo"].ToString() == Convert.ToInt32(TiposResolucion.POS).ToString())
                        {
                            ddlResolucion.SelectedIndex = i;
                            break;
                        }
                    }
                }
                else
                {
                    // Cliente nominado: si no está en Cotizaciones, se selecciona la primera numeración electrónica.
                    if (Convert.ToInt32(ddlResolucion.SelectedValue) != Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Cotizaciones))
                    {
                        for (int i = 0; i < dtResoluciones.Rows.Count; i++)
                        {
                            if (dtResoluciones.Rows[i]["Tipo"].ToString() == Convert.ToInt32(TiposResolucion.Electronica).ToString())
                            {
                                ddlResolucion.SelectedIndex = i;
                                break;
                            }
                        }
                    }
                }

                // Called whether or not the selection changed, so the save button reflects the
                // current numbering.
                ActualizarTextoBotonGuardar();

                // The pattern test also requires the combo to be bound to a DataTable, since only
                // then is SelectedItem a DataRowView.
                if (ddlResolucion.SelectedIndex != indiceAnterior
                    && ddlResolucion.SelectedItem is DataRowView seleccionada)
                {
                    // Releer la numeración desde BD para que el DataRow refleje el estado real de la fila.
                    DataRow rowSeleccionada = seleccionada.Row;
                    // Any exception or an empty result keeps the combo's cached row, so the next
                    // number is still shown, possibly from older data.
                    try
                    {
                        Logica.ResolucionesFacturasVenta objReqFresh = new Logica.ResolucionesFacturasVenta();
                        objReqFresh.Id = Convert.ToInt32(rowSeleccionada["Id"]);
                        objReqFresh.ConsultarResolucionesFacturaVenta(VariablesGlobales.Propietario);
                        if (objReqFresh.DT != null && objReqFresh.DT.Rows.Count > 0)
                            rowSeleccionada = objReqFresh.DT.Rows[0];
                    }
                    catch (Exception ex)
                    {
                        // The warning records the numbering id and the exception type and message,
                        // then execution continues with the cached row.
                        LogBradavel.Escribir("WARN", "Facturación (selección automática de numeración): no se pudo releer la numeración " + Convert.ToString(rowSeleccionada["Id"]) + "; se usa la fila del combo: " + ex.GetType().Name + ": " + ex.Message);
                    }
                    // Receives the freshly read row when the query succeeded, otherwise the
                    // combo's row.
                    MostrarNumeroSiguiente(rowSeleccionada);
                }
            }


            // Compares against the enum member's name as text, so InicialesCliente must hold
            // exactly that name.
            if (VariablesGlobales.InicialesCliente == InicialesClientes.Quavovel.ToString())
            {
                // Changing the client in this mode discards the items already entered and clears
                // the previous client's vehicle and contact selection.
                VariablesGlobales.FacturasVentaDetalle = null;
                grvItems.DataSource = new DataTable();
                hidIdContactoCliente.Text = "";
                IdQuavovel_Motos.Text = "";
                txtContactosClienteSeleccionado.Text = "";
                txtMotoSeleccionado.Text = "";


                Logica.Quavovel_Motos objQuavovel_Motos = new Logica.Quavovel_Motos();
                // Uses the same intValueMember as the client query, so with -1 the lookups run for
                // id -1.
                objQuavovel_Motos.IdCliente = intValueMember;
                objQuavovel_Motos.ConsultarQuavovel_Motos();

                Logica.ContactosCliente objContactosCliente = new Logica.ContactosCliente();
                objContactosCliente.IdCliente = intValueMember;
                objContactosCliente.ConsultarContactosCliente();

                // Fills vehicle and contact only when each query returns exactly one row; with
                // zero or several rows the fields stay empty for the user to choose.
                if (objQuavovel_Motos.DT.Rows.Count == 1 && objContactosCliente.DT.Rows.Count == 1)
                {
                    IdQuavovel_Motos.Text = objQuavovel_Motos.DT.Rows[0]["Id"].ToString();
                    txtMotoSeleccionado.Text = objQuavovel_Motos.DT.Rows[0]["Placa"].ToString();
                    hidIdContactoCliente.Text = objContactosCliente.DT.Rows[0]["Id"].ToString();
                    txtContactosClienteSeleccionado.Text = objContactosCliente.DT.Rows[0]["NombreCompleto"].ToString();
                }
            }
        }

        /// <summary>
        /// Binds the accounts table when it has rows; otherwise the combo gets a single text item
        /// instead of a data source.
        /// </summary>
        private void CargarComboCuentasBancoCheque()
        {

            Logica.Puc objPuc = new Logica.Puc();
            objPuc.ConsultarPuc();

            if (objPuc.DT.Rows.Count > 0)
            {
                ddlCuentaBancoCheque.DataSource = objPuc.DT;
            }
            else
            {
                ddlCuentaBancoCheque.Items.Add("-1. NO HAY CUENTAS PUC");
            }

        }

        /// <summary>
        /// Only active values of the healthy-tax types table are bound; with no rows the combo is
        /// left as it was.
        /// </summary>
        private void CargarComboTiposImpuestoSaludable()
        {
            Logica.ValoresXTabla objValoresXTabla = new Logica.ValoresXTabla();
            objValoresXTabla.IdTabla = Convert.ToInt32(Enumeradores.ValoresXTabla.TiposImpuestoSaludable);
            objValoresXTabla.Activo = true;
            objValoresXTabla.ConsultarValoresXTabla();

            if (objValoresXTabla.DT.Rows.Count > 0)
            {
                ddlIdTipoImpuestoSaludable.DataSource = objValoresXTabla.DT;
            }
        }

        /// <summary>
        /// Hides id, audit and detail columns of the items grid, shows some columns only for
        /// certain values of InicialesCliente, and sets headers, bold fonts, currency format and
        /// alignment. Every name must exist in the bound table, because a missing column yields no
        /// column object and the property access throws.
        /// </summary>
        private void FormatearGrillaItems()
        {
            grvItems.Columns["Id"].Visible=false;
            grvItems.Columns["IdTipoItem"].Visible = false;
            grvItems.Columns["FechaFactura"].Visible=false;
            grvItems.Columns["NumeroFacturaListado"].Visible=false;
            grvItems.Columns["TipoItem"].Visible=false;
            grvItems.Columns["IdProducto"].Visible=false;
            grvItems.Columns["IdServicio"].Visible=false;
            grvItems.Columns["IdFacturaVenta"].Visible=false;
            grvItems.Columns["IdProducto"].Visible=false;
            grvItems.Columns["ValorUnitario"].Visible = false;
            grvItems.Columns["Unidad"].Visible=false;
            grvItems.Columns["IdUsuarioInserto"].Visible=false;
            grvItems.Columns["FechaInserto"].Visible=false;
            grvItems.Columns["IdUsuarioModifico"].Visible=false;
            grvItems.Columns["FechaModifico"].Visible=false;
            grvItems.Columns["Numero"].Visible=false;
            grvItems.Columns["TallaProducto"].Visible=false;
            grvItems.Columns["IdQuavovel_Motos"].Visible = false;
            grvItems.Columns["IdContactosCliente"].Visible = false;
            grvItems.Columns["Producto"].Visible = false;
            grvItems.Columns["Servicio"].Visible = false;
            grvItems.Columns["CodigoProducto"].Visible = false;
            grvItems.Columns["CodigoServicio"].Visible = false;
            grvItems.Columns["Numero"].Visible = false;
            grvItems.Columns["IdTipoImpuestoSaludable"].Visible = false;
            grvItems.Columns["PorcentajeImpuestoSaludable"].Visible = false;
            grvItems.Columns["Od_Esf"].Visible = false;
            grvItems.Columns["Od_Cil"].Visible = false;
            grvItems.Columns["Od_Eje"].Visible = false;
            grvItems.Columns["Od_Add"].Visible = false;
            grvItems.Columns["Od_Dp"].Visible = false;
            grvItems.Columns["Od_Alt"].Visible = false;
            grvItems.Columns["Oi_Esf"].Visible = false;
            grvItems.Columns["Oi_Cil"].Visible = false;
            grvItems.Columns["Oi_Eje"].Visible = false;
            grvItems.Columns["Oi_Add"].Visible = false;
            grvItems.Columns["Oi_Dp"].Visible = false;
            grvItems.Columns["Oi_Alt"].Visible = false;

            // The vehicle plate and client-contact columns stay visible only when InicialesCliente
            // matches the Quavovel member.
            if (VariablesGlobales.InicialesCliente != InicialesClientes.Quavovel.ToString())
            {
                grvItems.Columns["PlacaMoto"].Visible = false;
                grvItems.Columns["NombreCompletoContactosCliente"].Visible = false;
            }

            // FechaProductoServicio stays visible only when InicialesCliente matches the ValreNo
            // member; its header and alignment are still set below in every case.
            if (VariablesGlobales.InicialesCliente != InicialesClientes.ValreNo.ToString())
            {
                grvItems.Columns["FechaProductoServicio"].Visible = false;
            }

            // Each column gets its own bold Font built from the grid's current font, so a later
            // change to grvItems.Font does not update these columns.
            grvItems.Columns["ProductoServicio"].DefaultCellStyle.Font = new Font(grvItems.Font, FontStyle.Bold);
            grvItems.Columns["ValorNeto"].DefaultCellStyle.Font = new Font(grvItems.Font, FontStyle.Bold);
            grvItems.Columns["Cantidad"].DefaultCellStyle.Font = new Font(grvItems.Font, FontStyle.Bold);
            grvItems.Columns["ValorUnitarioNeto"].DefaultCellStyle.Font = new Font(grvItems.Font, FontStyle.Bold);

            // Headers are also set on hidden columns, so they are ready if a column is made
            // visible later.
            grvItems.Columns["CodigoProducto"].HeaderText = "COD.PROD.";
            grvItems.Columns["Referencia"].HeaderText = "REF";
            grvItems.Columns["CodigoServicio"].HeaderText = "COD.SERV.";
            grvItems.Columns["TipoItem"].HeaderText = "TIPO";
            grvItems.Columns["Producto"].HeaderText = "PRODUCTO";
            grvItems.Columns["Servicio"].HeaderText = "SERVICIO";
            grvItems.Columns["CodigoProductoServicio"].HeaderText = "CÓDIGO";
            grvItems.Columns["ProductoServicio"].HeaderText = "PRODUCTO/SERVICIO";
            grvItems.Columns["TallaProducto"].HeaderText = "TALLA";
            grvItems.Columns["Cantidad"].HeaderText = "CANT";
            grvItems.Columns["ValorUnitario"].HeaderText = "VAL.UNI";
            grvItems.Columns["ValorUnitarioNeto"].HeaderText = "VAL.UNI";
            grvItems.Columns["ValorBruto"].HeaderText = "TOT.BRUTO";
            grvItems.Columns["PorDescuento"].HeaderText = "%DESC";
            grvItems.Columns["ValorDescuento"].HeaderText = "TOT.DESC";
            grvItems.Columns["PorIva"].HeaderText = "%IVA";
            grvItems.Columns["ValorIva"].HeaderText = "TOT.IVA";
            grvItems.Columns["PorImpuestoConsumo"].HeaderText = "%CONS";
            grvItems.Columns["ValorImpuestoConsumo"].HeaderText = "TOT.CONS";
            grvItems.Columns["TipoImpuestoSaludable"].HeaderText = "TIPO.IMP.SAL.";
            grvItems.Columns["ImpuestoSaludableUnitarioConSigno"].HeaderText = "IMP.SAL.UNI";
            grvItems.Columns["NumDocumentoRequerido"].HeaderText = "NOTA";
            grvItems.Columns["ValorImpuestoSaludable"].HeaderText = "IMP.SALUD.";
            grvItems.Columns["FechaProductoServicio"].HeaderText = "FECHA.PROD/SERV";
            grvItems.Columns["ValorNeto"].HeaderText = "TOT.NETO";
            grvItems.Columns["PlacaMoto"].HeaderText = "PLACA";
            grvItems.Columns["NombreCompletoContactosCliente"].HeaderText = "C.CLIENTE";

            grvItems.Columns["ValorUnitario"].DefaultCellStyle.Format = "c";
            grvItems.Columns["ValorUnitarioNeto"].DefaultCellStyle.Format = "c";
            grvItems.Columns["ValorBruto"].DefaultCellStyle.Format = "c";
            grvItems.Columns["ValorDescuento"].DefaultCellStyle.Format = "c";
            grvItems.Columns["ValorIva"].DefaultCellStyle.Format = "c";
            grvItems.Columns["ValorImpuestoConsumo"].DefaultCellStyle.Format = "c";
            grvItems.Columns["ValorImpuestoSaludable"].DefaultCellStyle.Format = "c";
            grvItems.Columns["ValorNeto"].DefaultCellStyle.Format = "c";

            grvItems.Columns["ValorUnitario"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvItems.Columns["ValorUnitarioNeto"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvItems.Columns["ValorBruto"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvItems.Columns["ValorIva"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvItems.Columns["ValorImpuestoConsumo"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvItems.Columns["ValorImpuestoSaludable"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvItems.Columns["ValorDescuento"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvItems.Columns["ValorNeto"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

            grvItems.Columns["PorIva"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvItems.Columns["PorImpuestoConsumo"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvItems.Columns["PorDescuento"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

            grvItems.Columns["FechaProductoServicio"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;


        }

        /// <summary>
        /// Hides the one column named here; the rest of the vouchers grid setup is done when a
        /// client is loaded in CargarComboClientes.
        /// </summary>
        private void FormatearGrillaVales()
        {
            grvVales.Columns["NombresApellidosNombreComercialRazonSocial"].Visible = false;
        }

        /// <summary>
        /// Hides the id, account, payment-method and audit columns of the receipts grid and leaves
        /// number, date, concept, value and annulled status visible.
        /// </summary>
        private void FormatearGrillaCI()
        {

            grvCI.Columns["Id"].Visible = false;
            grvCI.Columns["IdCi"].Visible = false;
            grvCI.Columns["IdCuenta"].Visible = false;
            grvCI.Columns["NombreCuenta"].Visible = false;
            grvCI.Columns["Cuenta"].Visible = false;
            grvCI.Columns["RazonCuenta"].Visible = false;
            grvCI.Columns["IdFactura"].Visible = false;
            grvCI.Columns["NumeroFactura"].Visible = false;
            grvCI.Columns["NumeroFacturaListado"].Visible = false;
            grvCI.Columns["IdUsuarioInserto"].Visible = false;
            grvCI.Columns["FechaInserto"].Visible = false;
            grvCI.Columns["IdUsuarioModifico"].Visible = false;
            grvCI.Columns["FechaModifico"].Visible = false;
            grvCI.Columns["InicialFactura"].Visible = false;
            grvCI.Columns["Efectivo"].Visible = false;
            grvCI.Columns["TDebito"].Visible = false;
            grvCI.Columns["TCredito"].Visible = false;
            grvCI.Columns["ValorCheque"].Visible = false;
            grvCI.Columns["NumCheque"].Visible = false;
            grvCI.Columns["IdCuentaBancoCheque"].Visible = false;
            grvCI.Columns["SucursalCheque"].Visible = false;
            grvCI.Columns["FechaCheque"].Visible = false;
            grvCI.Columns["Anulado"].Visible = false;
            grvCI.Columns["Base"].Visible = false;
            grvCI.Columns["Iva"].Visible = false;
            grvCI.Columns["DetallesConFacturaContado"].Visible = false;
            grvCI.Columns["IdVale"].Visible = false;

            grvCI.Columns["Numero"].HeaderText = "NÚMERO";
            grvCI.Columns["Fecha"].HeaderText = "FECHA";
            grvCI.Columns["Concepto"].HeaderText = "CONCEPTO";
            grvCI.Columns["Valor"].HeaderText = "VALOR";
            grvCI.Columns["AnuladoSiNo"].HeaderText = "ANULADO";

            // Value is shown as current-culture currency, right-aligned, while the date is
            // centered.
            grvCI.Columns["Valor"].DefaultCellStyle.Format = "c";
            grvCI.Columns["Valor"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvCI.Columns["Fecha"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

        }

        /// <summary>
        /// These properties read and write the Text of form controls directly as strings, with no
        /// parsing or validation; setting one changes the control immediately.
        /// </summary>
        public string Codigo
        {
            get { return txtCodigoProductoServicio.Text; }
            set { txtCodigoProductoServicio.Text = value; }
        }

        public string Referencia
        {
            get { return txtReferencia.Text; }
            set { txtReferencia.Text = value; }
        }

        public string ProductoHerramienta
        {
            get { return txtProductoServicio.Text; }
            set { txtProductoServicio.Text = value; }
        }

        public string Cantidad
        {
            get { return txtCantidad.Text; }
            set { txtCantidad.Text = value; }
        }

        public string ValUnitario
        {
            get { return txtValUnitario.Text; }
            set { txtValUnitario.Text = value; }
        }

        public string PorIva
        {
            get { return txtPorIva.Text; }
            set { txtPorIva.Text = value; }
        }


        public string ValorIva
        {
            get { return txtValorIva.Text; }
            set { txtValorIva.Text = value; }
        }

        public string ValorNeto
        {
            get { return txtValorNeto.Text; }
            set { txtValorNeto.Text = value; }
        }

        public string IdProductoServicio
        {
            get { return txtIdProductoServicio.Text; }
            set { txtIdProductoServicio.Text = value; }
        }

        public string BuscarListasPrecios
        {
            get { return btnBuscarListasPrecios.Text; }
            set { btnBuscarListasPrecios.Text = value; }
        }

        /// <summary>
        /// Builds one string from the fields in a fixed order with literal segments between the
        /// totals, hashes its UTF-8 bytes with SHA-384 and returns the hash as hex. Changing the
        /// order, a literal or a number format changes the result.
        /// </summary>
        private string GenerarCUFELocal(string prefijo, string numero, DateTime fecha,
            decimal totalBruto, decimal totalIva, decimal totalNeto,
            string nitEmisor, string nitReceptor, string clavesTecnicas)
        {
            // The date uses yyyy-MM-dd and the time uses 24-hour HH:mm:ss, so 3 PM gives 15 and
            // not 03.
            string fechaEmision = fecha.ToString("yyyy-MM-dd");
            // The offset is appended as fixed text whatever the DateTime's Kind is, so the caller
            // must pass a time already in that offset.
            string horaEmision = fecha.ToString("HH:mm:ss") + "-05:00";

            // Amounts use InvariantCulture with exactly two decimals and no grouping, so 1234.5
            // becomes "1234.50" on any machine culture, and a negative total gets a leading minus
            // sign.
            string cadena =
                prefijo + numero + fechaEmision + horaEmision +
                totalBruto.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + "01" +
                totalIva.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + "040.00030.00" +
                totalNeto.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) +
                nitEmisor + nitReceptor + clavesTecnicas + "1";

            // The using block disposes the hash object once the digest is computed.
            using (var sha384 = SHA384.Create())
            {
                byte[] bytes = Encoding.UTF8.GetBytes(cadena);
                byte[] hash = sha384.ComputeHash(bytes);

                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    // "x2" writes each byte as two lowercase hex digits, so the 48-byte SHA-384
                    // digest becomes a 96-character string.
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }

}
