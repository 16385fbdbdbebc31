/*
 * Lists the price lists of one product or service and hands a chosen price back to the
 * invoice-entry form. On load, the item id and type are read from VariablesGlobales, which must be
 * set before this form opens, and passed to Logica.ProductosXListasPrecios; its DT result is bound
 * to the grid and then formatted. Double-clicking a row writes that row's PrecioLista into the
 * invoice form held in VariablesGlobales.FormIngresarFacturaVenta, has it recalculate the item,
 * and closes this form. Pressing Escape closes it through Utilidadess.CerrarFormulario.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FacturacionWindows
{
    public partial class ListasPreciosXProducto : FormBase
    {
        public ListasPreciosXProducto()
        {
            // InitializeComponent runs first so the designer controls exist before the base-form
            // properties are assigned.
            InitializeComponent();
            MostrarMenu = false;
            MostrarBotonCerrar = true;
            ItemMenuActivo = MenuItemActivo.Ninguno;
        }

        #region Eventos Controles

        private void ListasPreciosXProducto_Load(object sender, EventArgs e)
        {
            try
            {
                // Any exception from the title update, the query or the grid formatting is caught
                // here and shown as a message box, leaving the form open with whatever the grid
                // holds at that point.
                this.Text = Utilidadess.AgregaVersionTextoBarraTitulo(this.Text);
                CargarListasPreciosXProducto();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void ListasPreciosXProducto_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // The designer sets KeyPreview to true, so Escape reaches this form handler even
                // while the grid has focus.
                if (e.KeyCode == Keys.Escape)
                    Utilidadess.CerrarFormulario(this);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void grvListasPreciosXProductos_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A double-click on the column header row gives a RowIndex of -1; returning here
            // avoids indexing Rows with a negative value.
            if (e.RowIndex < 0)
                return;

            // Se toma el valor que se seleccionó en la grilla para trasladarlo al textbox de Valor Unitario 
            ((IngresarFacturasVenta)VariablesGlobales.FormIngresarFacturaVenta).ValUnitario = grvListasPreciosXProductos.Rows[e.RowIndex].Cells["PrecioLista"].Value.ToString();
            ((IngresarFacturasVenta)VariablesGlobales.FormIngresarFacturaVenta).CalcularValoresItem("");

            // Se cierra el formulario
            this.Dispose();
            this.Close();
        }

        #endregion

        #region Metodos Generales

        private void CargarListasPreciosXProducto()
        {
            Logica.ProductosXListasPrecios Logica = new Logica.ProductosXListasPrecios();
            // The type id is compared against the Producto value of the enum; only an exact match
            // fills IdProducto, and every other type id, services included, fills IdServicio with
            // the same shared id.
            if (VariablesGlobales.IdTipoItemListasPrecios == Convert.ToInt32(Enumeradores.TiposItemFacturaVenta.Producto))
                Logica.IdProducto = VariablesGlobales.IdProductoServicioListasPrecios;
            else
                Logica.IdServicio = VariablesGlobales.IdProductoServicioListasPrecios;

            // The query must run before DT is read, because the grid binds to whatever table the
            // logic object holds after this call.
            Logica.ConsultarProductosXListasPrecios();
            // With the default AutoGenerateColumns behaviour, binding creates one grid column per
            // DT column, named after it, which is what lets FormatearGrilla address columns by
            // name.
            grvListasPreciosXProductos.DataSource = Logica.DT;
            // Formatting must follow the binding, since before it the columns that FormatearGrilla
            // looks up by name do not exist yet.
            FormatearGrilla();
        }

        private void FormatearGrilla()
        {
            // Ocultar Columnas 
            grvListasPreciosXProductos.Columns["Id"].Visible = false;
            // Each name used in this method must match a column in DT; the name indexer returns
            // null for a missing column, so the property access throws and the Load handler catch
            // shows the error.
            grvListasPreciosXProductos.Columns["IdListasPrecios"].Visible = false;
            grvListasPreciosXProductos.Columns["IdTipoItem"].Visible = false;
            grvListasPreciosXProductos.Columns["TipoItem"].Visible = false;
            grvListasPreciosXProductos.Columns["IdProducto"].Visible = false;
            grvListasPreciosXProductos.Columns["IdServicio"].Visible = false;
            grvListasPreciosXProductos.Columns["ProductoServicio"].Visible = false;
            grvListasPreciosXProductos.Columns["CodigoProductoServicio"].Visible = false;
            grvListasPreciosXProductos.Columns["IdUsuarioInserto"].Visible = false;
            grvListasPreciosXProductos.Columns["FechaInserto"].Visible = false;
            grvListasPreciosXProductos.Columns["IdUsuarioModifico"].Visible = false;
            grvListasPreciosXProductos.Columns["FechaModifico"].Visible = false;
            grvListasPreciosXProductos.Columns["MarcaProducto"].Visible = false;
            grvListasPreciosXProductos.Columns["FamiliaProducto"].Visible = false;
            grvListasPreciosXProductos.Columns["Iva"].Visible = false;
            grvListasPreciosXProductos.Columns["PrecioCompra"].Visible = false;
            grvListasPreciosXProductos.Columns["PrecioCompraConIva"].Visible = false;
            grvListasPreciosXProductos.Columns["Utilidad"].Visible = false;
            grvListasPreciosXProductos.Columns["PrecioVenta"].Visible = false;
            grvListasPreciosXProductos.Columns["VariacionPrecioVenta"].Visible = false;
            grvListasPreciosXProductos.Columns["PorVariacionPrecioVenta"].Visible = false;
            grvListasPreciosXProductos.Columns["UtilidadPrecioLista"].Visible = false;
            grvListasPreciosXProductos.Columns["VariacionUtilidad"].Visible = false;
            grvListasPreciosXProductos.Columns["PorVariacionUtilidad"].Visible = false;
            grvListasPreciosXProductos.Columns["ValorDescuento"].Visible = false;
            grvListasPreciosXProductos.Columns["Automatica"].Visible = false;
            grvListasPreciosXProductos.Columns["AutomaticaSiNo"].Visible = false;
            grvListasPreciosXProductos.Columns["PorAutomatica"].Visible = false;
            grvListasPreciosXProductos.Columns["ImpuestoConsumo"].Visible = false;

            //Formatear Columnas
            grvListasPreciosXProductos.Columns["VariacionPrecioVenta"].DefaultCellStyle.Format = "c";
            // The "P" format multiplies by 100 and adds the culture's percent sign, so a stored
            // 0.15 displays as 15.00 % in most cultures; the "c" format uses the current culture's
            // currency symbol.
            grvListasPreciosXProductos.Columns["PorVariacionPrecioVenta"].DefaultCellStyle.Format = "P";
            grvListasPreciosXProductos.Columns["UtilidadPrecioLista"].DefaultCellStyle.Format = "c";
            grvListasPreciosXProductos.Columns["VariacionUtilidad"].DefaultCellStyle.Format = "c";
            grvListasPreciosXProductos.Columns["PorVariacionUtilidad"].DefaultCellStyle.Format = "P";
            grvListasPreciosXProductos.Columns["PrecioLista"].DefaultCellStyle.Format = "c";

            //Alinear
            grvListasPreciosXProductos.Columns["VariacionPrecioVenta"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvListasPreciosXProductos.Columns["PorVariacionPrecioVenta"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvListasPreciosXProductos.Columns["UtilidadPrecioLista"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvListasPreciosXProductos.Columns["VariacionUtilidad"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvListasPreciosXProductos.Columns["PorVariacionUtilidad"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvListasPreciosXProductos.Columns["PrecioLista"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

            // Letra Negrita
            grvListasPreciosXProductos.Columns["PrecioLista"].DefaultCellStyle.Font = new Font(grvListasPreciosXProductos.Font, FontStyle.Bold);
            // Each new Font is built from the grid's own font, so the bold columns keep its family
            // and size and only change style.
            grvListasPreciosXProductos.Columns["NombreListasPrecios"].DefaultCellStyle.Font = new Font(grvListasPreciosXProductos.Font, FontStyle.Bold);

            // Nombrar Columnas
            grvListasPreciosXProductos.Columns["NombreListasPrecios"].HeaderText = "NOMBRE DE LISTA DE PRECIOS";
            // After the hiding above, the columns left visible include NombreListasPrecios and
            // PrecioLista, plus any DT columns not named in this method, which keep their source
            // names as headers.
            grvListasPreciosXProductos.Columns["PrecioLista"].HeaderText = "PRECIO LISTA";
            grvListasPreciosXProductos.Columns["VariacionPrecioVenta"].HeaderText = "VARIACIÓN DEL PRECIO DE VENTA";
            grvListasPreciosXProductos.Columns["PorVariacionPrecioVenta"].HeaderText = "% VARIACIÓN DEL PRECIO DE VENTA";
            grvListasPreciosXProductos.Columns["UtilidadPrecioLista"].HeaderText = "UTILIDAD DEL PRECIO DE LISTA";
            grvListasPreciosXProductos.Columns["VariacionUtilidad"].HeaderText = "VARIACIÓN DE LA UTILIDAD";
            grvListasPreciosXProductos.Columns["PorVariacionUtilidad"].HeaderText = "% VARIACIÓN DE LA UTILIDAD";
        }
        #endregion
    }
}
