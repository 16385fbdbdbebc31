/*
 * Lists sales-invoice line items in a read-only grid and, depending on the global mode string
 * VariablesGlobales.Ori, lets the user pick one line to copy into a credit-note form. On load the
 * form sets its titles from Ori. CargarDetalleFV then queries FacturasVentaDetalle with filters
 * taken from global variables, fills a ValorBruto value into each row and binds the table to
 * grvItems. FormatearGrillaItems hides, relabels and formats columns by business type and Ori. A
 * double-click on a data row or Enter in the grid calls SeleccionarFila, which for Ori "inc-p1" to
 * "inc-p5" writes the row into the matching numbered field set of the form held in
 * VariablesGlobales.FormIngresarNC, then closes this form; Escape closes it as well.
 */
using System;
using System.Windows.Forms;
using Logica;

namespace FacturacionWindows
{
    public partial class BuscarDetalleFacturaVenta : FormBase
    {
        /// <summary>
        /// InitializeComponent must run first so the designer controls exist. The two FormBase
        /// properties are set afterwards, and their effect is defined in FormBase.
        /// </summary>
        public BuscarDetalleFacturaVenta()
        {
            this.InitializeComponent();
            this.MostrarMenu = false;
            this.MostrarBotonCerrar = true;
        }

        /// <summary>
        /// Load handler. Any exception from querying, computing or formatting is shown as an
        /// "Error: " message box and the form stays open, with the grid in whatever state it
        /// reached.
        /// </summary>
        private void BuscarDetalleFacturaVenta_Load(object sender, EventArgs e)
        {
            try
            {
                // Appends the version text to the designer title. The branches below rebuild the
                // title from a fresh string rather than from this.Text, so the version text is
                // never added twice.
                this.Text = Utilidadess.AgregaVersionTextoBarraTitulo(this.Text);

                // Ori selects the mode for the whole form. "ifv" is the client-history view, and
                // the five "inc-p" values are the credit-note slots. Any other value keeps the
                // designer title.
                if (VariablesGlobales.Ori == "ifv")
                {
                    this.lblTituloFormulario.Text = "VER HISTORIAL DE PRODUCTOS/SERVICIOS VENDIDOS AL CLIENTE";
                    this.Text = Utilidadess.AgregaVersionTextoBarraTitulo("Ver Historial de Productos/Servicios Vendidos al Cliente");
                }
                else if (VariablesGlobales.Ori == "inc-p1" || VariablesGlobales.Ori == "inc-p2" || VariablesGlobales.Ori == "inc-p3" || VariablesGlobales.Ori == "inc-p4" || VariablesGlobales.Ori == "inc-p5")
                {
                    // The same title serves all five credit-note slots; only SeleccionarFila tells
                    // them apart.
                    this.lblTituloFormulario.Text = "VER PRODUCTOS DE FACTURA DE VENTA";
                    this.Text = Utilidadess.AgregaVersionTextoBarraTitulo("Ver Productos de Factura de Venta");
                }

                // Order matters: FormatearGrillaItems looks up columns by name, and those columns
                // only exist once CargarDetalleFV has bound the DataTable to the grid and the grid
                // has generated its columns.
                this.CargarDetalleFV();
                this.FormatearGrillaItems();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// KeyPreview is true in the designer, so the form sees Escape even while the grid has
        /// focus and closes through Utilidadess.CerrarFormulario.
        /// </summary>
        private void BuscarDetalleFacturaVenta_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Escape)
                {
                    Utilidadess.CerrarFormulario(this);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// A double-click on a column header arrives with RowIndex -1, and the check keeps header
        /// clicks from selecting anything.
        /// </summary>
        private void grvItems_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (e.RowIndex >= 0)
                {
                    this.SeleccionarFila(e.RowIndex);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Enter acts like a double-click on the current row.
        /// </summary>
        private void grvItems_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Enter)
                {
                    // AllowUserToAddRows is false, so a non-zero row count means at least one real
                    // data row and no empty placeholder row.
                    if (this.grvItems.Rows.Count > 0)
                    {
                        // Suppressing the key stops the grid's default Enter handling, which would
                        // move the selection down a row before the selection is read.
                        e.SuppressKeyPress = true;
                        this.SeleccionarFila(((DataGridView)sender).CurrentRow.Index);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        #region Métodos Privados

        /// <summary>
        /// Builds the filter object, runs the query and binds its table. Filter precedence: an
        /// invoice id from IdFacturaVentaNC wins, then a client id from IdClienteHistorial, and
        /// otherwise the Id filter is set to -1. The mode settings for "ifv" are applied
        /// independently of that choice.
        /// </summary>
        private void CargarDetalleFV()
        {
            FacturasVentaDetalle objD = new FacturasVentaDetalle();

            if (VariablesGlobales.Ori == "ifv")
            {
                // In history mode only, the result is capped at 100 rows, excludes rows with
                // Anulado true and is sorted by "F.Id Desc". The sort text is passed as it stands
                // to the query.
                objD.Top = 100;
                objD.Anulado = false;
                objD.OrdenarProductosPor = "F.Id Desc";
            }

            // When an invoice id is present, the client id is not set at all, even if
            // IdClienteHistorial also holds a value.
            if (VariablesGlobales.IdFacturaVentaNC != null)
                objD.IdFacturaVenta = VariablesGlobales.IdFacturaVentaNC;
            else
            {
                if (VariablesGlobales.IdClienteHistorial != null)
                    objD.IdCliente = VariablesGlobales.IdClienteHistorial;
                else
                    objD.Id = -1;
            }

            // The query fills objD.DT, which the loop below reads and then binds to the grid.
            objD.ConsultarFacturasVentaDetalle();

            // Recomputes ValorBruto for every row from five columns: quantity, unit value, IVA
            // percentage, consumption-tax percentage and the healthy-tax percentage, and
            // overwrites whatever the query returned in that column. A DBNull in any of these
            // cells makes Convert.ToDecimal throw, which the Load handler reports.
            decimal valorBruto = 0;
            for (int i = 0; i < objD.DT.Rows.Count; i++)
            {
                valorBruto = Utilidadess.CalcularValorBruto(
                    Convert.ToDecimal(objD.DT.Rows[i]["Cantidad"]),
                    Convert.ToDecimal(objD.DT.Rows[i]["ValorUnitario"]),
                    Convert.ToDecimal(objD.DT.Rows[i]["PorIva"]),
                    Convert.ToDecimal(objD.DT.Rows[i]["PorImpuestoConsumo"]),
                    Convert.ToDecimal(objD.DT.Rows[i]["PorcentajeImpuestoSaludable"]));

                // The table must already contain a ValorBruto column; this line writes into it and
                // does not create it.
                objD.DT.Rows[i]["ValorBruto"] = valorBruto;
            }

            // Binding here generates the grid columns that FormatearGrillaItems later looks up by
            // name.
            this.grvItems.DataSource = objD.DT;
            // The invoice id is cleared after each load, so the next opening of this form falls
            // back to the client id or to -1 unless a caller sets IdFacturaVentaNC again.
            VariablesGlobales.IdFacturaVentaNC = null;
        }

        /// <summary>
        /// Copies the chosen row into the credit-note form and closes this form. Each of the five
        /// branches does the same steps on its own numbered controls. It stores the detail Id and
        /// the original Cantidad in hidden fields, loads that slot's product combo with IdProducto,
        /// and writes the unit value ValorNeto divided by Cantidad to both the hidden and the
        /// visible value fields. It then sets quantity "1", focuses the quantity box and fills the
        /// concept text. Example: ValorNeto 30000 and Cantidad 3 give "10000" in hidValorN and
        /// txtValorN. A Cantidad of 0 makes the decimal division throw, so the caller shows the
        /// error and this form stays open.
        /// </summary>
        private void SeleccionarFila(int intIndex)
        {
            // Only the five "inc-p" values write anything. For any other Ori, including "ifv", the
            // method skips straight to closing the form. The cast requires FormIngresarNC to hold
            // an IngresarNotasCredito instance.
            if (VariablesGlobales.Ori == "inc-p1")
            {
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).hidIdFacturasVentaDetalle1.Text = this.grvItems.Rows[intIndex].Cells["Id"].Value.ToString();
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).CargarComboProductos1(Convert.ToInt32(this.grvItems.Rows[intIndex].Cells["IdProducto"].Value));
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).hidValor1.Text = (Convert.ToDecimal(this.grvItems.Rows[intIndex].Cells["ValorNeto"].Value) / Convert.ToDecimal(this.grvItems.Rows[intIndex].Cells["Cantidad"].Value)).ToString();
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).hidCantidad1.Text = this.grvItems.Rows[intIndex].Cells["Cantidad"].Value.ToString();
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).txtValor1.Text = (Convert.ToDecimal(this.grvItems.Rows[intIndex].Cells["ValorNeto"].Value) / Convert.ToDecimal(this.grvItems.Rows[intIndex].Cells["Cantidad"].Value)).ToString();
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).txtCantidad1.Text = "1";
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).txtCantidad1.Focus();
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).txtConcepto1.Text = "DEVOLUCIÓN";
            }
            else if (VariablesGlobales.Ori == "inc-p2")
            {
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).hidIdFacturasVentaDetalle2.Text = this.grvItems.Rows[intIndex].Cells["Id"].Value.ToString();
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).CargarComboProductos2(Convert.ToInt32(this.grvItems.Rows[intIndex].Cells["IdProducto"].Value));
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).hidValor2.Text = (Convert.ToDecimal(this.grvItems.Rows[intIndex].Cells["ValorNeto"].Value) / Convert.ToDecimal(this.grvItems.Rows[intIndex].Cells["Cantidad"].Value)).ToString();
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).hidCantidad2.Text = this.grvItems.Rows[intIndex].Cells["Cantidad"].Value.ToString();
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).txtValor2.Text = (Convert.ToDecimal(this.grvItems.Rows[intIndex].Cells["ValorNeto"].Value) / Convert.ToDecimal(this.grvItems.Rows[intIndex].Cells["Cantidad"].Value)).ToString();
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).txtCantidad2.Text = "1";
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).txtCantidad2.Focus();
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).txtConcepto2.Text = "DEVOLUCIÓN";
            }
            else if (VariablesGlobales.Ori == "inc-p3")
            {
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).hidIdFacturasVentaDetalle3.Text = this.grvItems.Rows[intIndex].Cells["Id"].Value.ToString();
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).CargarComboProductos3(Convert.ToInt32(this.grvItems.Rows[intIndex].Cells["IdProducto"].Value));
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).hidValor3.Text = (Convert.ToDecimal(this.grvItems.Rows[intIndex].Cells["ValorNeto"].Value) / Convert.ToDecimal(this.grvItems.Rows[intIndex].Cells["Cantidad"].Value)).ToString();
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).hidCantidad3.Text = this.grvItems.Rows[intIndex].Cells["Cantidad"].Value.ToString();
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).txtValor3.Text = (Convert.ToDecimal(this.grvItems.Rows[intIndex].Cells["ValorNeto"].Value) / Convert.ToDecimal(this.grvItems.Rows[intIndex].Cells["Cantidad"].Value)).ToString();
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).txtCantidad3.Text = "1";
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).txtCantidad3.Focus();
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).txtConcepto3.Text = "DEVOLUCIÓN";
            }
            else if (VariablesGlobales.Ori == "inc-p4")
            {
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).hidIdFacturasVentaDetalle4.Text = this.grvItems.Rows[intIndex].Cells["Id"].Value.ToString();
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).CargarComboProductos4(Convert.ToInt32(this.grvItems.Rows[intIndex].Cells["IdProducto"].Value));
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).hidValor4.Text = (Convert.ToDecimal(this.grvItems.Rows[intIndex].Cells["ValorNeto"].Value) / Convert.ToDecimal(this.grvItems.Rows[intIndex].Cells["Cantidad"].Value)).ToString();
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).hidCantidad4.Text = this.grvItems.Rows[intIndex].Cells["Cantidad"].Value.ToString();
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).txtValor4.Text = (Convert.ToDecimal(this.grvItems.Rows[intIndex].Cells["ValorNeto"].Value) / Convert.ToDecimal(this.grvItems.Rows[intIndex].Cells["Cantidad"].Value)).ToString();
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).txtCantidad4.Text = "1";
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).txtCantidad4.Focus();
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).txtConcepto4.Text = "DEVOLUCIÓN";
            }
            else if (VariablesGlobales.Ori == "inc-p5")
            {
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).hidIdFacturasVentaDetalle5.Text = this.grvItems.Rows[intIndex].Cells["Id"].Value.ToString();
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).CargarComboProductos5(Convert.ToInt32(this.grvItems.Rows[intIndex].Cells["IdProducto"].Value));
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).hidValor5.Text = (Convert.ToDecimal(this.grvItems.Rows[intIndex].Cells["ValorNeto"].Value) / Convert.ToDecimal(this.grvItems.Rows[intIndex].Cells["Cantidad"].Value)).ToString();
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).hidCantidad5.Text = this.grvItems.Rows[intIndex].Cells["Cantidad"].Value.ToString();
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).txtValor5.Text = (Convert.ToDecimal(this.grvItems.Rows[intIndex].Cells["ValorNeto"].Value) / Convert.ToDecimal(this.grvItems.Rows[intIndex].Cells["Cantidad"].Value)).ToString();
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).txtCantidad5.Text = "1";
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).txtCantidad5.Focus();
                ((IngresarNotasCredito)VariablesGlobales.FormIngresarNC).txtConcepto5.Text = "DEVOLUCIÓN";
            }

            // Closing runs after the field writes, so the credit-note form already holds the
            // values and the focus request when this form goes away.
            Utilidadess.CerrarFormulario(this);
        }

        /// <summary>
        /// Shapes the bound grid. Every column name used here must exist in the table returned by
        /// the query; a missing name makes Columns[...] return null and the access throws, which
        /// the Load handler reports. It first hides optional columns, then turns some back on by
        /// business type and mode, then sets fonts, headers, formats and alignment.
        /// </summary>
        private void FormatearGrillaItems()
        {
            // This hide block must stay before the business-type blocks below, which re-enable
            // some of these same columns; moving it after them would hide those columns again.
            this.grvItems.Columns["Id"].Visible = false;
            this.grvItems.Columns["IdTipoItem"].Visible = false;
            this.grvItems.Columns["TipoItem"].Visible = false;
            this.grvItems.Columns["IdProducto"].Visible = false;
            this.grvItems.Columns["IdServicio"].Visible = false;
            this.grvItems.Columns["IdFacturaVenta"].Visible = false;
            this.grvItems.Columns["IdProducto"].Visible = false;
            this.grvItems.Columns["ValorUnitario"].Visible = false;
            this.grvItems.Columns["Unidad"].Visible = false;
            this.grvItems.Columns["IdUsuarioInserto"].Visible = false;
            this.grvItems.Columns["FechaInserto"].Visible = false;
            this.grvItems.Columns["IdUsuarioModifico"].Visible = false;
            this.grvItems.Columns["FechaModifico"].Visible = false;
            this.grvItems.Columns["TallaProducto"].Visible = false;
            this.grvItems.Columns["IdQuavovel_Motos"].Visible = false;
            this.grvItems.Columns["IdContactosCliente"].Visible = false;
            this.grvItems.Columns["Producto"].Visible = false;
            this.grvItems.Columns["Servicio"].Visible = false;
            this.grvItems.Columns["CodigoProducto"].Visible = false;
            this.grvItems.Columns["CodigoServicio"].Visible = false;
            this.grvItems.Columns["Numero"].Visible = false;
            this.grvItems.Columns["NombreCompletoContactosCliente"].Visible = false;
            this.grvItems.Columns["PlacaMoto"].Visible = false;
            this.grvItems.Columns["NumDocumentoRequerido"].Visible = false;
            this.grvItems.Columns["FechaProductoServicio"].Visible = false;
            this.grvItems.Columns["Od_Esf"].Visible = false;
            this.grvItems.Columns["Od_Cil"].Visible = false;
            this.grvItems.Columns["Od_Eje"].Visible = false;
            this.grvItems.Columns["Od_Add"].Visible = false;
            this.grvItems.Columns["Od_Dp"].Visible = false;
            this.grvItems.Columns["Od_Alt"].Visible = false;
            this.grvItems.Columns["Oi_Esf"].Visible = false;
            this.grvItems.Columns["Oi_Cil"].Visible = false;
            this.grvItems.Columns["Oi_Eje"].Visible = false;
            this.grvItems.Columns["Oi_Add"].Visible = false;
            this.grvItems.Columns["Oi_Dp"].Visible = false;
            this.grvItems.Columns["Oi_Alt"].Visible = false;

            // VariablesGlobales.TipoNegocio holds an integer, so each enum member is converted to
            // int before the comparison. For Hoteles, the required-document and product/service
            // date columns come back.
            if (VariablesGlobales.TipoNegocio == Convert.ToInt32(Enumeradores.TipoNegocio.Hoteles))
            {
                this.grvItems.Columns["NumDocumentoRequerido"].Visible = true;
                this.grvItems.Columns["FechaProductoServicio"].Visible = true;
            }

            // For Talleres, the plate and client-contact name columns come back.
            if (VariablesGlobales.TipoNegocio == Convert.ToInt32(Enumeradores.TipoNegocio.Talleres))
            {
                this.grvItems.Columns["PlacaMoto"].Visible = true;
                this.grvItems.Columns["NombreCompletoContactosCliente"].Visible = true;
            }

            // For Opticas, the twelve Od_ and Oi_ columns come back only in history mode "ifv"; in
            // the credit-note modes they stay hidden.
            if (VariablesGlobales.TipoNegocio == Convert.ToInt32(Enumeradores.TipoNegocio.Opticas))
            {
                if (VariablesGlobales.Ori == "ifv")
                {
                    this.grvItems.Columns["Od_Esf"].Visible = true;
                    this.grvItems.Columns["Od_Cil"].Visible = true;
                    this.grvItems.Columns["Od_Eje"].Visible = true;
                    this.grvItems.Columns["Od_Add"].Visible = true;
                    this.grvItems.Columns["Od_Dp"].Visible = true;
                    this.grvItems.Columns["Od_Alt"].Visible = true;
                    this.grvItems.Columns["Oi_Esf"].Visible = true;
                    this.grvItems.Columns["Oi_Cil"].Visible = true;
                    this.grvItems.Columns["Oi_Eje"].Visible = true;
                    this.grvItems.Columns["Oi_Add"].Visible = true;
                    this.grvItems.Columns["Oi_Dp"].Visible = true;
                    this.grvItems.Columns["Oi_Alt"].Visible = true;
                }
            }

            // Invoice number and invoice date stay visible only in "ifv" mode, where the client
            // filter can return lines from several invoices.
            if (VariablesGlobales.Ori != "ifv")
            {
                this.grvItems.Columns["NumeroFacturaListado"].Visible = false;
                this.grvItems.Columns["FechaFactura"].Visible = false;
            }

            // Each bold font is built from the grid's own font, so only the style changes and the
            // family and size follow the grid. These styles apply even to columns hidden above.
            this.grvItems.Columns["NumeroFacturaListado"].DefaultCellStyle.Font = new System.Drawing.Font(this.grvItems.Font, System.Drawing.FontStyle.Bold);
            this.grvItems.Columns["FechaFactura"].DefaultCellStyle.Font = new System.Drawing.Font(this.grvItems.Font, System.Drawing.FontStyle.Bold);
            this.grvItems.Columns["ProductoServicio"].DefaultCellStyle.Font = new System.Drawing.Font(this.grvItems.Font, System.Drawing.FontStyle.Bold);
            this.grvItems.Columns["ValorNeto"].DefaultCellStyle.Font = new System.Drawing.Font(this.grvItems.Font, System.Drawing.FontStyle.Bold);
            this.grvItems.Columns["Cantidad"].DefaultCellStyle.Font = new System.Drawing.Font(this.grvItems.Font, System.Drawing.FontStyle.Bold);
            this.grvItems.Columns["ValorUnitarioNeto"].DefaultCellStyle.Font = new System.Drawing.Font(this.grvItems.Font, System.Drawing.FontStyle.Bold);

            // Headers are also set on columns that may be hidden; they take effect whenever a
            // business-type or mode branch shows those columns.
            this.grvItems.Columns["NumeroFacturaListado"].HeaderText = "NÚMERO FACTURA";
            this.grvItems.Columns["FechaFactura"].HeaderText = "FECHA";
            this.grvItems.Columns["CodigoProducto"].HeaderText = "COD.PROD.";
            this.grvItems.Columns["Referencia"].HeaderText = "REF";
            this.grvItems.Columns["CodigoServicio"].HeaderText = "COD.SERV.";
            this.grvItems.Columns["TipoItem"].HeaderText = "TIPO";
            this.grvItems.Columns["Producto"].HeaderText = "PRODUCTO";
            this.grvItems.Columns["Servicio"].HeaderText = "SERVICIO";
            this.grvItems.Columns["CodigoProductoServicio"].HeaderText = "CÓDIGO";
            this.grvItems.Columns["ProductoServicio"].HeaderText = "PRODUCTO/SERVICIO";
            this.grvItems.Columns["TallaProducto"].HeaderText = "TALLA";
            this.grvItems.Columns["Cantidad"].HeaderText = "CANT";
            this.grvItems.Columns["ValorUnitario"].HeaderText = "V.UNITARIO BRUTO";
            this.grvItems.Columns["ValorUnitarioNeto"].HeaderText = "V.UNITARIO";
            this.grvItems.Columns["ValorBruto"].HeaderText = "TOTAL BRUTO";
            this.grvItems.Columns["PorDescuento"].HeaderText = "%DESC";
            this.grvItems.Columns["ValorDescuento"].HeaderText = "TOTAL DESCUENTO";
            this.grvItems.Columns["PorIva"].HeaderText = "%IVA";
            this.grvItems.Columns["ValorIva"].HeaderText = "TOTAL IVA";
            this.grvItems.Columns["PorImpuestoConsumo"].HeaderText = "%CONS";
            this.grvItems.Columns["ValorImpuestoConsumo"].HeaderText = "TOTAL CONSUMO";
            this.grvItems.Columns["NumDocumentoRequerido"].HeaderText = "DOC REQ";
            this.grvItems.Columns["FechaProductoServicio"].HeaderText = "FECHA PROD/SERV";
            this.grvItems.Columns["ValorNeto"].HeaderText = "TOTAL NETO";
            this.grvItems.Columns["PlacaMoto"].HeaderText = "PLACA";
            this.grvItems.Columns["NombreCompletoContactosCliente"].HeaderText = "C.CLIENTE";

            // The optics headers keep the column names in upper case and matter only in the
            // Opticas history view.
            this.grvItems.Columns["Od_Esf"].HeaderText = "OD_ESF";
            this.grvItems.Columns["Od_Cil"].HeaderText = "OD_CIL";
            this.grvItems.Columns["Od_Eje"].HeaderText = "OD_EJE";
            this.grvItems.Columns["Od_Add"].HeaderText = "OD_ADD";
            this.grvItems.Columns["Od_Dp"].HeaderText = "OD_DP";
            this.grvItems.Columns["Od_Alt"].HeaderText = "OD_ALT";
            this.grvItems.Columns["Oi_Esf"].HeaderText = "OI_ESF";
            this.grvItems.Columns["Oi_Cil"].HeaderText = "OI_CIL";
            this.grvItems.Columns["Oi_Eje"].HeaderText = "OI_EJE";
            this.grvItems.Columns["Oi_Add"].HeaderText = "OI_ADD";
            this.grvItems.Columns["Oi_Dp"].HeaderText = "OI_DP";
            this.grvItems.Columns["Oi_Alt"].HeaderText = "OI_ALT";

            // "c" formats money with the current culture's currency symbol and decimals. The date
            // format shows day, month and four-digit year without time.
            this.grvItems.Columns["FechaFactura"].DefaultCellStyle.Format = "dd/MM/yyyy";
            this.grvItems.Columns["ValorUnitario"].DefaultCellStyle.Format = "c";
            this.grvItems.Columns["ValorUnitarioNeto"].DefaultCellStyle.Format = "c";
            this.grvItems.Columns["ValorDescuento"].DefaultCellStyle.Format = "c";
            this.grvItems.Columns["ValorIva"].DefaultCellStyle.Format = "c";
            this.grvItems.Columns["ValorImpuestoConsumo"].DefaultCellStyle.Format = "c";
            this.grvItems.Columns["ValorBruto"].DefaultCellStyle.Format = "c";
            this.grvItems.Columns["ValorNeto"].DefaultCellStyle.Format = "c";

            // Money columns are right-aligned so amounts line up by their last digit.
            this.grvItems.Columns["ValorUnitario"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.grvItems.Columns["ValorUnitarioNeto"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.grvItems.Columns["ValorIva"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.grvItems.Columns["ValorImpuestoConsumo"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.grvItems.Columns["ValorDescuento"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.grvItems.Columns["ValorBruto"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.grvItems.Columns["ValorNeto"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

            // Percentages, the product/service date and the optics values are centred.
            this.grvItems.Columns["PorIva"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.grvItems.Columns["PorImpuestoConsumo"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.grvItems.Columns["PorDescuento"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.grvItems.Columns["FechaProductoServicio"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.grvItems.Columns["Od_Esf"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.grvItems.Columns["Od_Cil"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.grvItems.Columns["Od_Eje"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.grvItems.Columns["Od_Add"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.grvItems.Columns["Od_Dp"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.grvItems.Columns["Od_Alt"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.grvItems.Columns["Oi_Esf"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.grvItems.Columns["Oi_Cil"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.grvItems.Columns["Oi_Eje"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.grvItems.Columns["Oi_Add"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.grvItems.Columns["Oi_Dp"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.grvItems.Columns["Oi_Alt"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
        }

        #endregion
    }
}
