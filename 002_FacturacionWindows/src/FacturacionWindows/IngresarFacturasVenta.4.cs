/*
 * Adds a line item to the sales invoice being edited on this form, and supplies quick-load helpers
 * that raise the quantity of a matching line instead of adding a second one. btnAgregarItem_Click
 * checks the entry fields in order: the item, the quantity, the caps from ValidarTopesItem, stock
 * and the unit value. It then builds a working row and a twin "initial" row, keeps both tables in
 * VariablesGlobales, rebinds grvItems and clears the entry fields for the next item.
 * AjustarCantidadLineaSeleccionada drives btnModificarItem_Click and btnAgregarItem_Click to pull
 * the selected line into the fields, change its quantity and put it back, restoring it if that
 * does not finish. txtIndiceItemMod and _itemFueraDeLista are the shared state that marks a line
 * taken out of the grid.
 */
using ClosedXML.Excel;
using Dapper;
using FacturacionWindows.Properties;
using FacturacionWindows.Services.Uso;
using Gma.QrCodeNet.Encoding;
using Microsoft.Reporting.WinForms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data.SqlTypes;
using Logica;
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using FacturacionWindows.Formularios;

namespace FacturacionWindows
{
    public partial class IngresarFacturasVenta : FormBase
    {
        /// <summary>
        /// Adds the entered product or service to the grid, or puts a line back at the index held
        /// in txtIndiceItemMod when a line is being modified. It is public and is also called
        /// directly, with a dummy sender, by AjustarCantidadLineaSeleccionada. Each failed check
        /// shows a message and moves focus without touching the grid, so the entry fields and any
        /// pending modification index stay as they were.
        /// </summary>
        public void btnAgregarItem_Click(object sender, EventArgs e)
        {
            // The usage scope covers the whole handler, including the early return after a cap
            // error and the exception path.
            using (UsageMonitor.Enter(this, sender, "btnAgregarItem"))
            {
                try
                {
                    // Collects the first quantity error; an empty string means the quantity checks
                    // passed and the later steps may run.
                    string Mensaje = "";
                    if (!string.IsNullOrWhiteSpace(txtIdProductoServicio.Text))
                    {
                        if (!string.IsNullOrWhiteSpace(txtCantidad.Text))
                        {
                            string Nombre_Tipo_Unidad_Medida = "";
                            // The combo text has the form "<id>. <name>"; only the part before the
                            // first dot is compared with the numeric value of the Producto item
                            // type.
                            if (ddlTipoItem.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.TiposItemFacturaVenta.Producto).ToString())
                            {
                                Productos objProducto = new Productos();
                                objProducto.Id = Convert.ToInt32(txtIdProductoServicio.Text);
                                objProducto.ConsultarProductos();
                                // Only products read the unit-of-measure name, so for services it
                                // stays empty and never matches "GRAMOS". If the product id
                                // returns no row, Rows[0] throws and the outer catch shows the
                                // error.
                                Nombre_Tipo_Unidad_Medida = objProducto.DT.Rows[0]["Observaciones"].ToString(); // Nombre del Tipo de Unidad de Medida
                            }
                            // In the one-scan add mode, a new item that is not sold by grams, not
                            // a modification and not part of a loading invoice gets its quantity
                            // forced to 1, whatever was typed. The zero check below then does not
                            // run.
                            if (VariablesGlobales.IdTipoAgregarProducto.ToString() == Convert.ToInt32(Enumeradores.TipoAgregarProducto.UnPistolazo).ToString() &&
                                // No aplica para ventas a granel
                                Nombre_Tipo_Unidad_Medida != "GRAMOS" && // DESCRIPCION.5186 - Al digitar el producto y la cantidad se agrega el producto a la lista pero sume la cantidad nueva
                                string.IsNullOrWhiteSpace(txtIndiceItemMod.Text) &&
                                txtBlnCargandoFacturaVenta.Text != "True")
                            {
                                // This branch is reached only when some quantity text was already
                                // present, because the enclosing check rejects an empty quantity
                                // first.
                                txtCantidad.Text = "1";
                            }
                            else if (decimal.Round(Convert.ToDecimal(txtCantidad.Text.Trim()), 3) == 0)
                                Mensaje = "La Cantidad debe ser mayor a cero(0).";
                        }
                        else
                            Mensaje = "La Cantidad es requerida.";

                        // Caps are skipped while an existing invoice is being loaded, so rows that
                        // come from a stored invoice are not rechecked here.
                        if (Mensaje.Length == 0 && txtBlnCargandoFacturaVenta.Text != "True")
                        {
                            Control ctlErrorTope;
                            // Returns an empty string when every cap passes; otherwise it returns
                            // the message and the control to focus through the out parameter.
                            string strErrorTope = ValidarTopesItem(out ctlErrorTope);
                            if (strErrorTope.Length > 0)
                            {
                                Formularios.FrmMensaje.Error(this, strErrorTope, null, "Agregar ítem");
                                // Focus moves only to an enabled control. The early return leaves
                                // every field as typed so the user can correct the value.
                                if (ctlErrorTope != null && ctlErrorTope.Enabled) ctlErrorTope.Focus();
                                return;
                            }
                        }
                        if (Mensaje.Length == 0)
                        {
                            // Only the stock check can turn this off; the unit value checks
                            // further down show their own messages instead.
                            bool blnAgregarProducto = true;
                            //27.05.2022 - Agregado para validar cantidad menor o igual al saldo de Inventario.
                            decimal decSaldoActual = 0;
                            if (ddlTipoItem.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.TiposItemFacturaVenta.Producto).ToString())
                            {
                                // Stock is checked only when selling without stock is not allowed,
                                // IdApa has no value and the chosen resolution is not the
                                // quotation one.
                                if (VariablesGlobales.ParSinStock.ToString() == Convert.ToInt32(Enumeradores.SinStock.NoPermiteSinStock).ToString())
                                {
                                    //Al modificar ítems no debe validar
                                    if (!VariablesGlobales.IdApa.HasValue &&
                                        Convert.ToInt32(ddlResolucion.SelectedValue) != Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Cotizaciones))
                                    {
                                        // The quantity to sell is this entry plus every line
                                        // already in the grid with the same IdProducto. For
                                        // example, with stock 10 and grid lines of 4 and 3 for
                                        // that product, entering 5 gives 12, which is over 10, so
                                        // the item is refused.
                                        decimal decCantidadVender = decimal.Round(Convert.ToDecimal(txtCantidad.Text), 3);

                                        Productos objProducto = new Productos();
                                        objProducto.Id = Convert.ToInt32(txtIdProductoServicio.Text);
                                        objProducto.ConsultarProductos();
                                        decSaldoActual = decimal.Round(Convert.ToDecimal(objProducto.DT.Rows[0]["SaldoActual"]), 3);

                                        // A line taken out of the grid for modification is no
                                        // longer among these rows, so its old quantity is not
                                        // counted next to the new one.
                                        for (int i = 0; i < grvItems.Rows.Count; i++)
                                        {
                                            //Si el producto seleccionado ya se encuentra en la lista de items, valida si la cantidad digitada más la cantidad 
                                            //del artículo seleccionado es menor o igual al saldo disponible del produccto y de lo contrario envía el error
                                            if (grvItems.Rows[i].Cells["IdProducto"].Value.ToString() == txtIdProductoServicio.Text)
                                                decCantidadVender = decimal.Round(decCantidadVender + Convert.ToDecimal(grvItems.Rows[i].Cells["Cantidad"].Value.ToString()), 3);
                                        }
                                        // decSaldoActual keeps the stock figure for the refusal
                                        // message. When the check is skipped it stays 0, but
                                        // blnAgregarProducto then stays true, so that message is
                                        // never shown with the skipped value.
                                        if (decCantidadVender > decSaldoActual)
                                        {
                                            blnAgregarProducto = false;
                                        }
                                    }
                                }
                            }

                            if (blnAgregarProducto)
                            {
                                if (!string.IsNullOrWhiteSpace(txtValUnitario.Text))
                                {
                                    // Zero is refused after conversion, so "0", "0,00" and similar
                                    // texts all stop here; text that does not convert throws and
                                    // goes to the catch.
                                    if (Convert.ToDecimal(txtValUnitario.Text) != 0)
                                    {
                                        //Variable para almacenar existencia del producto o servicio actual.
                                        DataTable dt = new DataTable();
                                        // dtInicial mirrors the detail lines as they were when an
                                        // invoice was loaded, next to the working table dt.
                                        DataTable dtInicial = new DataTable();
                                        // The first item of an invoice has no shared tables yet.
                                        // Querying the detail with an id that matches no row
                                        // yields empty tables with the detail columns, which
                                        // NewRow needs below.
                                        if (VariablesGlobales.FacturasVentaDetalle == null)
                                        {
                                            //Variable para almacenar existencia del producto o servicio actual.
                                            FacturasVentaDetalle objFacturasVentaDetalle = new FacturasVentaDetalle();
                                            objFacturasVentaDetalle.Id = -1; // Para que no traiga ninguna fila, representa una tabla vacía.
                                            objFacturasVentaDetalle.ConsultarFacturasVentaDetalle();
                                            dt = objFacturasVentaDetalle.DT;
                                            //Variable para almacenar existencia del producto o servicio actual Inicial.
                                            FacturasVentaDetalle objFacturasVentaDetalleInicial = new FacturasVentaDetalle();
                                            objFacturasVentaDetalleInicial.Id = -1; // Para que no traiga ninguna fila, representa una tabla vacía.
                                            objFacturasVentaDetalleInicial.ConsultarFacturasVentaDetalle();
                                            dtInicial = objFacturasVentaDetalleInicial.DT;
                                        }
                                        else
                                        {
                                            // Later items append to the same table instances kept
                                            // in VariablesGlobales, so lines added in earlier
                                            // clicks are preserved.
                                            dt = VariablesGlobales.FacturasVentaDetalle;
                                            dtInicial = VariablesGlobales.FacturasVentaDetalleInicial;
                                        }

                                        // Both rows receive identical values; filaInicial is only
                                        // kept when an invoice is being loaded.
                                        DataRow fila = dt.NewRow();
                                        DataRow filaInicial = dtInicial.NewRow();
                                        fila["IdTipoItem"] = ddlTipoItem.Text.Split('.')[0]; //Id del Tipo de Producto o Servicio.
                                        filaInicial["IdTipoItem"] = ddlTipoItem.Text.Split('.')[0]; //Id del Tipo de Producto o Servicio.
                                        fila["TipoItem"] = ddlTipoItem.Text.Split('.')[1].Trim(); //Nombre del Tipo de Producto o Servicio.
                                        filaInicial["TipoItem"] = ddlTipoItem.Text.Split('.')[1].Trim(); //Nombre del Tipo de Producto o Servicio.
                                        // Item values are recalculated before the text boxes are
                                        // copied, so the row takes the neto and tax fields as this
                                        // call leaves them.
                                        CalcularValoresItem("");

                                        // Product lines fill the product columns and service lines
                                        // fill the service columns. Both always fill the combined
                                        // CodigoProductoServicio and ProductoServicio columns
                                        // below.
                                        if (ddlTipoItem.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.TiposItemFacturaVenta.Producto).ToString())
                                        {
                                            fila["IdProducto"] = txtIdProductoServicio.Text;
                                            filaInicial["IdProducto"] = txtIdProductoServicio.Text;
                                            fila["CodigoProducto"] = txtCodigoProductoServicio.Text;
                                            filaInicial["CodigoProducto"] = txtCodigoProductoServicio.Text;
                                            fila["Producto"] = txtProductoServicio.Text;
                                            filaInicial["Producto"] = txtProductoServicio.Text;
                                            fila["Referencia"] = txtReferencia.Text;
                                            filaInicial["Referencia"] = txtReferencia.Text;
                                        }
                                        else if (ddlTipoItem.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.TiposItemFacturaVenta.Servicio).ToString())
                                        {
                                            fila["IdServicio"] = txtIdProductoServicio.Text;
                                            filaInicial["IdServicio"] = txtIdProductoServicio.Text;
                                            fila["CodigoServicio"] = txtCodigoProductoServicio.Text;
                                            filaInicial["CodigoServicio"] = txtCodigoProductoServicio.Text;
                                            fila["Servicio"] = txtProductoServicio.Text;
                                            filaInicial["Servicio"] = txtProductoServicio.Text;
                                            fila["Referencia"] = txtReferencia.Text;
                                            filaInicial["Referencia"] = txtReferencia.Text;
                                        }
                                        fila["CodigoProductoServicio"] = txtCodigoProductoServicio.Text;
                                        filaInicial["CodigoProductoServicio"] = txtCodigoProductoServicio.Text;
                                        fila["ProductoServicio"] = txtProductoServicio.Text;
                                        filaInicial["ProductoServicio"] = txtProductoServicio.Text;
                                        fila["Cantidad"] = txtCantidad.Text;
                                        filaInicial["Cantidad"] = txtCantidad.Text;
                                        fila["ValorUnitario"] = txtValUnitario.Text;
                                        filaInicial["ValorUnitario"] = txtValUnitario.Text;
                                        // Net value divided by quantity, rounded to 3 decimals.
                                        // For example, neto 11900 with quantity 3 gives 3966.667.
                                        // The quantity was already checked to be non-zero, except
                                        // in the forced one-scan case where it is 1.
                                        fila["ValorUnitarioNeto"] = decimal.Round(Convert.ToDecimal(txtValorNeto.Text) / Convert.ToDecimal(txtCantidad.Text), 3); //Valor Neto / Cantidad.
                                        filaInicial["ValorUnitarioNeto"] = decimal.Round(Convert.ToDecimal(txtValorNeto.Text) / Convert.ToDecimal(txtCantidad.Text), 3); //Valor Neto / Cantidad.
                                        // Discount percentage and value are rounded to 2 decimals,
                                        // and a blank field stores zero. The tax fields below are
                                        // copied as typed text, with zero only when they are
                                        // blank.
                                        if (!string.IsNullOrWhiteSpace(txtPorDescuento.Text))
                                        {
                                            fila["PorDescuento"] = decimal.Round(Convert.ToDecimal(txtPorDescuento.Text),2);
                                            filaInicial["PorDescuento"] = decimal.Round(Convert.ToDecimal(txtPorDescuento.Text), 2);
                                        }
                                        else
                                        {
                                            fila["PorDescuento"] = decimal.Round(Convert.ToDecimal("0,00"),2);
                                            filaInicial["PorDescuento"] = decimal.Round(Convert.ToDecimal("0,00"),2);
                                        }
                                        if (!string.IsNullOrWhiteSpace(txtValorDescuento.Text))
                                        {
                                            fila["ValorDescuento"] = decimal.Round(Convert.ToDecimal(txtValorDescuento.Text),2);
                                            filaInicial["ValorDescuento"] = decimal.Round(Convert.ToDecimal(txtValorDescuento.Text), 2);
                                        }
                                        else
                                        {
                                            fila["ValorDescuento"] = decimal.Round(Convert.ToDecimal("0,00"),2);
                                            filaInicial["ValorDescuento"] = decimal.Round(Convert.ToDecimal("0,00"),2);
                                        }
                                        if (txtPorIva.Text.Trim().Length > 0)
                                        {
                                            fila["PorIva"] = txtPorIva.Text;
                                            filaInicial["PorIva"] = txtPorIva.Text;
                                        }
                                        else
                                        {
                                            fila["PorIva"] = decimal.Round(Convert.ToDecimal("0,00"),2); // En Cualquier Caso pone 0 Cero.
                                            filaInicial["PorIva"] = decimal.Round(Convert.ToDecimal("0,00"),2); // En Cualquier Caso pone 0 Cero.
                                        }
                                        if (txtValorIva.Text.Trim().Length > 0)
                                        {
                                            fila["ValorIva"] = txtValorIva.Text;
                                            filaInicial["ValorIva"] = txtValorIva.Text;
                                        }
                                        else
                                        {
                                            fila["ValorIva"] = decimal.Round(Convert.ToDecimal("0,00"),2); // En Cualquier Caso pone 0 Cero.
                                            filaInicial["ValorIva"] = decimal.Round(Convert.ToDecimal("0,00"),2); // En Cualquier Caso pone 0 Cero.
                                        }
                                        if (txtPorImpuestoConsumo.Text.Trim().Length > 0)
                                        {
                                            fila["PorImpuestoConsumo"] = txtPorImpuestoConsumo.Text;
                                            filaInicial["PorImpuestoConsumo"] = txtPorImpuestoConsumo.Text;
                                        }
                                        else
                                        {
                                            fila["PorImpuestoConsumo"] = decimal.Round(Convert.ToDecimal("0,00"),2); // En Cualquier Caso pone 0 Cero.
                                            filaInicial["PorImpuestoConsumo"] = decimal.Round(Convert.ToDecimal("0,00"),2); // En Cualquier Caso pone 0 Cero.
                                        }
                                        if (txtValorImpuestoConsumo.Text.Trim().Length > 0)
                                        {
                                            fila["ValorImpuestoConsumo"] = txtValorImpuestoConsumo.Text;
                                            filaInicial["ValorImpuestoConsumo"] = txtValorImpuestoConsumo.Text;
                                        }
                                        else
                                        {
                                            fila["ValorImpuestoConsumo"] = decimal.Round(Convert.ToDecimal("0,00"),2); // En Cualquier Caso pone 0 Cero.
                                            filaInicial["ValorImpuestoConsumo"] = decimal.Round(Convert.ToDecimal("0,00"),2); // En Cualquier Caso pone 0 Cero.
                                        }
                                        // Inicio Impuesto Saludable - Nuevo
                                        fila["IdTipoImpuestoSaludable"] = ddlIdTipoImpuestoSaludable.SelectedValue;
                                        // Both the selected id and the display text of the health
                                        // tax type are stored, so the grid can show the name and
                                        // later matching can compare the id.
                                        filaInicial["IdTipoImpuestoSaludable"] = ddlIdTipoImpuestoSaludable.SelectedValue;
                                        fila["TipoImpuestoSaludable"] = ddlIdTipoImpuestoSaludable.Text;
                                        filaInicial["TipoImpuestoSaludable"] = ddlIdTipoImpuestoSaludable.Text;
                                        // The display column gets the percentage plus "%" for
                                        // ultra-processed foods, or "$ " followed by zero for
                                        // none. Any other type leaves the column unset here.
                                        if (ddlIdTipoImpuestoSaludable.SelectedValue.ToString() == Convert.ToInt32(Enumeradores.TiposImpuestoSaludable.ProductosComestiblesUltraProcesados).ToString())
                                        {
                                            fila["ImpuestoSaludableUnitarioConSigno"] = txtPorcentajeImpuestoSaludable.Text + "%" ;
                                            filaInicial["ImpuestoSaludableUnitarioConSigno"] = txtPorcentajeImpuestoSaludable.Text + "%";
                                        }
                                        else if (ddlIdTipoImpuestoSaludable.SelectedValue.ToString() == Convert.ToInt32(Enumeradores.TiposImpuestoSaludable.Ninguno).ToString())
                                        {
                                            fila["ImpuestoSaludableUnitarioConSigno"] = "$ " +decimal.Round(Convert.ToDecimal("0,00"),2); // En Cualquier Caso pone 0 Cero.
                                            filaInicial["ImpuestoSaludableUnitarioConSigno"] = "$ " + decimal.Round(Convert.ToDecimal("0,00"),2); // En Cualquier Caso pone 0 Cero.
                                        }
                                        // Fin Impuesto Saludable - Nuevo
                                        if (!string.IsNullOrWhiteSpace(txtValorImpuestoSaludable.Text))
                                        {
                                            // The health tax value is copied as text when present,
                                            // and zero is stored when it is blank.
                                            fila["ValorImpuestoSaludable"] = txtValorImpuestoSaludable.Text;
                                            filaInicial["ValorImpuestoSaludable"] = txtValorImpuestoSaludable.Text;
                                        }
                                        else
                                        {
                                            fila["ValorImpuestoSaludable"] = decimal.Round(Convert.ToDecimal("0,00"),2); // En Cualquier Caso pone 0 Cero.
                                            filaInicial["ValorImpuestoSaludable"] = decimal.Round(Convert.ToDecimal("0,00"),2); // En Cualquier Caso pone 0 Cero.
                                        }
                                        fila["ValorNeto"] = txtValorNeto.Text;
                                        filaInicial["ValorNeto"] = txtValorNeto.Text;
                                        // Required document number and product date are set only
                                        // when present or enabled. SumarALineaExistenteSiAplica
                                        // never merges into a line where either one is filled.
                                        if (!string.IsNullOrWhiteSpace(txtNumDocumentoRequerido.Text))
                                        {
                                            fila["NumDocumentoRequerido"] = txtNumDocumentoRequerido.Text;
                                            filaInicial["NumDocumentoRequerido"] = txtNumDocumentoRequerido.Text;
                                        }
                                        if (txtFechaProductoServicio.Enabled)
                                        {
                                            fila["FechaProductoServicio"] = txtFechaProductoServicio.Value.ToShortDateString();
                                            filaInicial["FechaProductoServicio"] = txtFechaProductoServicio.Value.ToShortDateString();
                                        }
                                        //PRUEBA VALOR BRUTO.
                                        decimal decValorBruto = Utilidadess.CalcularValorBruto
                                                                    (
                                                                        decimal.Round(Convert.ToDecimal(fila["Cantidad"]),3),
                                                                        decimal.Round(Convert.ToDecimal(fila["ValorUnitario"]),2),
                                                                        decimal.Round(Convert.ToDecimal(fila["PorIva"]),2),
                                                                        decimal.Round(Convert.ToDecimal(fila["PorImpuestoConsumo"]),2),
                                                                        decimal.Round(Convert.ToDecimal(txtPorcentajeImpuestoSaludable.Text),2)
                                                                    );
                                        // Gross value comes from the values just stored in the
                                        // row, each rounded, except the health tax percentage,
                                        // which is read from its text box. ValidarTopesItem
                                        // computes the same figure from the text boxes.
                                        fila["ValorBruto"] = decValorBruto;
                                        filaInicial["ValorBruto"] = decValorBruto;
                                        if (!string.IsNullOrWhiteSpace(txtIndiceItemMod.Text))
                                        {
                                            // A modified line goes back at its original table
                                            // index, so the invoice keeps its line order; a new
                                            // line is appended at the end.
                                            dt.Rows.InsertAt(fila, Convert.ToInt32(txtIndiceItemMod.Text));
                                        }
                                        else
                                        {
                                            dt.Rows.Add(fila);
                                        }
                                        // DESCRIPCION.3356 - un ítem agregado ya no es una línea fuera de lista (aunque el usuario no haya editado, p. ej. productos que se repiten, o partir de una Cotización).
                                        _itemFueraDeLista = false;
                                        // dtInicial grows only while an invoice is being loaded,
                                        // so items added afterwards appear in dt alone.
                                        if (txtBlnCargandoFacturaVenta.Text == "True")
                                            dtInicial.Rows.Add(filaInicial);
                                        // Both tables are stored globally so the next click and
                                        // the other methods of the form work on the same data.
                                        VariablesGlobales.FacturasVentaDetalle = dt;
                                        VariablesGlobales.FacturasVentaDetalleInicial = dtInicial;
                                        //Esta grilla de ítems-factura no usa BindingSource (existente en el código base),
                                        //así que conserva la ordenación por columna; solo se recarga la tabla.
                                        grvItems.DataSource = dt.DefaultView;
                                        // A new line is selected and scrolled into view as the
                                        // last grid row; a modified line is selected at the index
                                        // it was reinserted at.
                                        if (string.IsNullOrWhiteSpace(txtIndiceItemMod.Text)) //(1) Agregar un ítem nuevo
                                        {
                                            grvItems.Rows[grvItems.Rows.Count - 1].Selected = true;
                                            grvItems.FirstDisplayedScrollingRowIndex = grvItems.RowCount - 1;
                                        }
                                        else // (2) Modificando un ítem
                                        {
                                            grvItems.Rows[Convert.ToInt32(txtIndiceItemMod.Text)].Selected = true;
                                            //29.08.2022 - Posiciona en la fila modificada, por el evento SelectionChanged de la grilla.
                                            grvItems.FirstDisplayedScrollingRowIndex = Convert.ToInt32(txtIndiceItemMod.Text);
                                            // Clearing the index ends the modification.
                                            // AjustarCantidadLineaSeleccionada and
                                            // FrenarPorItemEnModificacion read this field to tell
                                            // that the line is back in the list.
                                            txtIndiceItemMod.Text = "";
                                        }
                                        //02-02-2022
                                        FormatearGrillaItems();
                                        // Entry fields are reset for the next item, and the health
                                        // tax type returns to none so the next line starts without
                                        // it.
                                        txtIdProductoServicio.Text = "";
                                        txtCodigoProductoServicio.Text = "";
                                        txtProductoServicio.Text = "";
                                        txtReferencia.Text = "";
                                        txtCantidad.Text = "";
                                        txtValUnitario.Text = "";
                                        txtPorDescuento.Text = "";
                                        txtValorDescuento.Text = "";
                                        txtPorIva.Text = "";
                                        txtValorIva.Text = "";
                                        txtPorImpuestoConsumo.Text = "";
                                        txtValorImpuestoConsumo.Text = "";
                                        txtPorcentajeImpuestoSaludable.Text = "";
                                        txtValorImpuestoSaludable.Text = "";
                                        ddlIdTipoImpuestoSaludable.SelectedValue = Convert.ToInt32(Enumeradores.TiposImpuestoSaludable.Ninguno);
                                        txtNumDocumentoRequerido.Text = "";
                                        txtFechaProductoServicio.Enabled = false;
                                        txtValorNeto.Text = "";
                                        // Totals are recalculated after every successful add, both
                                        // for new lines and for modified ones.
                                        CalcularTotalNeto(""); //Para que todas las veces se calcule el total y el subtotal.
                                        ColocarFocoBusqueda();
                                        btnBuscarListasPrecios.Text = "0 - LP";
                                        btnCambiarConsumo.Enabled = false;
                                        CalcularTotalItemsUnidades();
                                        // Entry controls are enabled or disabled according to the
                                        // configured add mode, which was read by value, so the
                                        // field must have a value here.
                                        Utilidadess.DeshabilitarTipoAgregarProducto(VariablesGlobales.IdTipoAgregarProducto.Value, txtCantidad, txtValUnitario, txtPorDescuento, txtValorDescuento, txtPorIva, btnModificarItem);
                                        // With the scale enabled, reading resumes after each add
                                        // or modify.
                                        if (_balanzaHabilitada) SalirDeModoLectura();  // DESCRIPCION.5138 - vuelve a leer tras Agregar/Modificar
                                    }
                                    else
                                    {
                                        // Refusing here keeps all typed fields and any
                                        // modification index, so the line stays out of the grid
                                        // until it is added again.
                                        MessageBox.Show("El Valor Unitario no puede ser Cero(0).");
                                        txtValUnitario.Focus();
                                    }
                                }
                                else
                                {
                                    MessageBox.Show("El Valor Unitario es requerido.");
                                    txtValUnitario.Focus();
                                }
                            }
                            else
                            {
                                //24.05.2022 - Agregado para validar cantidad menor o igual al saldo de Inventario.
                                MessageBox.Show("El Producto seleccionado tiene un saldo en inventario de |" + decSaldoActual.ToString() + "| que es menor a la Cantidad que se quiere vender en esta factura. Por favor digite una Cantidad menor o igual al Saldo Actual del producto seleccionado.");
                                // The message shows the product's current stock; the quantity
                                // field gets focus for correction.
                                txtCantidad.Focus();
                            }
                        }
                        else
                        {
                            // Shows the quantity error collected in Mensaje: it is either missing
                            // or rounds to zero at 3 decimals.
                            MessageBox.Show(Mensaje);
                            txtCantidad.Focus();
                        }
                    }
                    else
                    {
                        // Without a selected product or service id nothing is validated; focus
                        // returns to the search control.
                        MessageBox.Show("No ha seleccionado ningún Producto o Servicio para añadir a la Lista de Items.");
                        ColocarFocoBusqueda();
                    }
                }
                catch (Exception ex)
                {
                    // Conversion errors from the text boxes and a missing product row all end here
                    // as one message; the shared tables are left as the failing step found them.
                    MessageBox.Show("Error:" + ex.Message);
                }
            }
        }
        #region Carga rápida (modelo stateless)

        // Devuelve true y avisa si el detalle en edición (F3) no está en la lista (cancelado,
        // o agregado sin pasar por SUMAR como línea fuera de lista / "duplicada").
        private bool FrenarPorItemEnModificacion(string strAccion, string strTitulo)
        {
            // Either signal alone blocks the caller's action. Both are cleared only by a
            // successful add: the index is emptied and _itemFueraDeLista is set to false.
            if (string.IsNullOrWhiteSpace(txtIndiceItemMod.Text) && !_itemFueraDeLista)
                return false;
            FacturacionWindows.Formularios.FrmMensaje.Error(this,
                "Hay un ítem en modificación que no está en la lista. Agréguelo de nuevo con AGREGAR ITEM (F5) antes de " + strAccion + ".",
                null, strTitulo);
            return true;
        }

        // Ajusta la cantidad de la línea seleccionada sin depender de edición manual sobre la
        // grilla. Si ya hay una línea en modificación no hace nada; si el ajuste no se completa,
        // restaura la línea con sus valores originales.
        private bool AjustarCantidadLineaSeleccionada(int intUnidades)
        {
            // Returns true only when, after the automatic modify and re-add, no line is left under
            // modification; a modification already in progress is left untouched and gives false.
            if (!string.IsNullOrWhiteSpace(txtIndiceItemMod.Text)) return false;

            // A cloned copy of the selected row's values, its grid index and the starting row
            // count let RestaurarLineaSinCambios put the line back exactly if the adjustment does
            // not finish.
            object[] objValoresSeleccionados = null;
            int intIndiceSeleccionado = -1;
            int intTotalAntes = grvItems.Rows.Count;
            if (grvItems.SelectedRows.Count > 0)
            {
                var drvSeleccionado = grvItems.SelectedRows[0].DataBoundItem as DataRowView;
                if (drvSeleccionado != null) objValoresSeleccionados = (object[])drvSeleccionado.Row.ItemArray.Clone();
                intIndiceSeleccionado = grvItems.SelectedRows[0].Index;
            }

            // Payment inputs of the invoice. Their texts are saved only when the grid holds a
            // single line, because taking that line out leaves the grid empty; they are written
            // back afterwards if lines remain.
            Control[] controlesCobro = new Control[]
            {
                txtEfectivo, txtVisaCredito, txtCuentaCuatro, txtCuentaDos, txtCuentaUno, txtFalabellaCredito, txtFalabellaDebito,
                txtNequi, txtCuentaTres, txtDaviPlata, txtCodensaCredito, txtCuentaCinco,
                txtBonosSodexho, txtBonosBigPass, txtBonosRegalo, txtValorCheque
            };
            string[] valoresCobro = null;
            if (intTotalAntes == 1)
            {
                valoresCobro = new string[controlesCobro.Length];
                for (int i = 0; i < controlesCobro.Length; i++) valoresCobro[i] = controlesCobro[i].Text;
            }

            // Marks the nested modify and add calls as automatic; the finally block clears it on
            // every exit, including returns and exceptions.
            _ajusteAutomaticoDeLinea = true;
            try
            {
                // Simulates the Modify button. If that did not set a modification index, no line
                // was taken out and the method reports failure.
                btnModificarItem_Click(new object(), new EventArgs());
                if (string.IsNullOrWhiteSpace(txtIndiceItemMod.Text)) return false;
                // The quantity change runs only when exactly one row left the grid; otherwise the
                // finally block restores the line.
                if (grvItems.Rows.Count == intTotalAntes - 1)
                {
                    // New quantity is the current one plus intUnidades, for example 2 + 1 = 3. A
                    // result of zero or less, such as 1 - 1, keeps the old quantity, and the line
                    // is re-added unchanged.
                    decimal decNuevaCantidad = Convert.ToDecimal(txtCantidad.Text) + intUnidades;
                    if (decNuevaCantidad > 0) txtCantidad.Text = decNuevaCantidad.ToString();
                    // With a percentage discount, item values are recalculated from the percentage
                    // so the discount amount follows the new quantity.
                    if (!string.IsNullOrWhiteSpace(txtPorDescuento.Text) && Convert.ToDecimal(txtPorDescuento.Text) > 0)
                        CalcularValoresItem("txtPorDescuento");
                    // Re-adds the line through the normal add path, with all its validations;
                    // success clears txtIndiceItemMod.
                    btnAgregarItem_Click(new object(), new EventArgs());
                }
                return string.IsNullOrWhiteSpace(txtIndiceItemMod.Text);
            }
            finally
            {
                _ajusteAutomaticoDeLinea = false;
                // A line still under modification here means the re-add was refused or never
                // tried, so the snapshot taken at the start is put back.
                if (!string.IsNullOrWhiteSpace(txtIndiceItemMod.Text))
                    RestaurarLineaSinCambios(objValoresSeleccionados, intIndiceSeleccionado, intTotalAntes);
                // Payment texts are restored only if they were saved and the grid has lines again,
                // and the total is then recomputed.
                if (valoresCobro != null && grvItems.Rows.Count > 0)
                {
                    for (int i = 0; i < controlesCobro.Length; i++) controlesCobro[i].Text = valoresCobro[i];
                    CalcularTotalNeto("");
                }
            }
        }

        // Si la referencia ya existe en la factura actual con exactamente los mismos costos,
        // suma una unidad en esa línea y evita crear otra fila.
        private bool SumarALineaExistenteSiAplica()
        {
            // Merging is off for the Quavovel client initials and for TipoNegocio 2, 3 and 4;
            // those cases always add a separate line.
            if (VariablesGlobales.InicialesCliente == Enumeradores.InicialesClientes.Quavovel.ToString()
                || VariablesGlobales.TipoNegocio == 2 || VariablesGlobales.TipoNegocio == 3
                || VariablesGlobales.TipoNegocio == 4) return false;
            // Merging needs no out-of-list line, no modification in progress, a product id and a
            // unit value; otherwise false lets the caller add a new line.
            if (!(!_itemFueraDeLista && string.IsNullOrWhiteSpace(txtIndiceItemMod.Text)
                && !string.IsNullOrWhiteSpace(txtIdProductoServicio.Text)) || string.IsNullOrWhiteSpace(txtValUnitario.Text))
                return false;

            // Unit value is compared after rounding to 2 decimals; tax percentages are compared as
            // exact numbers once "$" and "%" are removed.
            string strTipoProducto = Convert.ToInt32(Enumeradores.TiposItemFacturaVenta.Producto).ToString();
            string strIdProducto = txtIdProductoServicio.Text.Trim();
            string strIdTipoImpuestoSaludable = Convert.ToString(ddlIdTipoImpuestoSaludable.SelectedValue);
            decimal decValorUnitario = decimal.Round(DecimalDeCelda(txtValUnitario.Text), 2);
            decimal decPorIva = DecimalDeCelda(txtPorIva.Text);
            decimal decPorImpuestoConsumo = DecimalDeCelda(txtPorImpuestoConsumo.Text);

            // The first line of type product that matches every condition wins. Lines with any
            // discount, a product date or a required document number never take the extra unit.
            for (int i = 0; i < grvItems.Rows.Count; i++)
            {
                DataGridViewRow fila = grvItems.Rows[i];
                if (Convert.ToString(fila.Cells["IdTipoItem"].Value) != strTipoProducto) continue;
                if (Convert.ToString(fila.Cells["IdProducto"].Value).Trim() != strIdProducto) continue;
                if (decimal.Round(DecimalDeCelda(fila.Cells["ValorUnitario"].Value), 2) != decValorUnitario) continue;
                if (DecimalDeCelda(fila.Cells["PorIva"].Value) != decPorIva) continue;
                if (DecimalDeCelda(fila.Cells["PorImpuestoConsumo"].Value) != decPorImpuestoConsumo) continue;
                if (Convert.ToString(fila.Cells["IdTipoImpuestoSaludable"].Value) != strIdTipoImpuestoSaludable) continue;
                if (DecimalDeCelda(fila.Cells["ValorDescuento"].Value) != 0
                    || DecimalDeCelda(fila.Cells["PorDescuento"].Value) != 0) continue;
                if (!string.IsNullOrWhiteSpace(Convert.ToString(fila.Cells["FechaProductoServicio"].Value))) continue;
                if (!string.IsNullOrWhiteSpace(Convert.ToString(fila.Cells["NumDocumentoRequerido"].Value))) continue;

                // Only the matching line is selected, because AjustarCantidadLineaSeleccionada
                // works on the first selected row.
                grvItems.ClearSelection();
                fila.Selected = true;
                AjustarCantidadLineaSeleccionada(1);
                // Returns true once a match is found, whatever the adjustment itself returned.
                return true;
            }
            return false;
        }

        // #17 — Topes de la línea antes de agregar: evita que un error tipográfico infle el IVA.
        private string ValidarTopesItem(out Control ctlFoco)
        {
            // TryParse leaves 0 when a field is blank or unparsable, so such fields pass every cap
            // as zero; the zero and required checks live in btnAgregarItem_Click.
            ctlFoco = null;
            decimal decCantidad, decValorUnitario, decPorcentajeDescuento, decValorDescuento, decPorIva, decPorImpuestoConsumo, decPorImpuestoSaludable;
            decimal.TryParse(txtCantidad.Text, out decCantidad);
            decimal.TryParse(txtValUnitario.Text, out decValorUnitario);
            decimal.TryParse(txtPorDescuento.Text, out decPorcentajeDescuento);
            decimal.TryParse(txtValorDescuento.Text, out decValorDescuento);
            decimal.TryParse(txtPorIva.Text, out decPorIva);
            decimal.TryParse(txtPorImpuestoConsumo.Text, out decPorImpuestoConsumo);
            decimal.TryParse(txtPorcentajeImpuestoSaludable.Text, out decPorImpuestoSaludable);

            // Caps are checked in this order and the first failure is returned with its control.
            // For example, quantity 1000 with unit value 2,000,000 gives a line of 2,000,000,000,
            // which fails the quantity cap.
            if (decPorcentajeDescuento > 100)
            {
                ctlFoco = txtPorDescuento;
                return "El porcentaje de descuento no puede ser mayor a 100 %.";
            }
            if (decValorUnitario > 1000000000)
            {
                ctlFoco = txtValUnitario;
                return "El valor unitario no puede ser mayor a $1.000.000.000.";
            }
            if (decValorDescuento > 1000000000)
            {
                ctlFoco = txtValorDescuento;
                return "El valor del descuento no puede ser mayor a $1.000.000.000.";
            }
            if (decCantidad > 1000000000 || decCantidad * decValorUnitario > 1000000000)
            {
                ctlFoco = txtCantidad;
                return "El valor de la línea (cantidad por valor unitario) no puede ser mayor a $1.000.000.000. Revise la cantidad.";
            }
            // Gross line value is computed with the same helper the add uses. A discount above it
            // is refused, for example a discount of 60,000 on a gross value of 50,000. No limit
            // applies when the gross value is zero or less.
            decimal decValorBruto = Utilidadess.CalcularValorBruto(
                decimal.Round(decCantidad, 3), decimal.Round(decValorUnitario, 2), decPorIva,
                decPorImpuestoConsumo, decPorImpuestoSaludable);
            if (decValorBruto > 0 && decValorDescuento > decValorBruto)
            {
                ctlFoco = txtValorDescuento;
                return "El descuento no puede ser mayor al valor de la línea antes de impuestos.";
            }
            return "";
        }
        #endregion

        //------------ Metodos de Carga Rapida en la Factura
        private static decimal DecimalDeCelda(object objValor)
        {
            // Cell and text values such as "$ 1.500" or "19%" are reduced to their number. Null or
            // blank gives 0, and any other non-numeric text makes Convert.ToDecimal throw.
            string strValor = Convert.ToString(objValor);
            return string.IsNullOrWhiteSpace(strValor) ? 0 :
                Convert.ToDecimal(strValor.Replace("$", "").Replace("%", "").Trim());
        }

    }
}
