using System;
using System.Data;
using System.Windows.Forms;
using FacturacionWindows.Formularios;
using FacturacionWindows.Models;
using FacturacionWindows.Services;
using FacturacionWindows.Utilidades;
using Logica;

namespace FacturacionWindows
{
    public partial class IngresarNotasCredito : FormBase
    {
        #region METODOS Y FUNCIONES
        public void chkMovProductos3_CheckedChanged(object sender, EventArgs e)
        {
            //si se clieca en el CheckBox de la opcion de inventario 3 de productos
            btnBuscarProducto3.Enabled = chkMovProductos3.Checked;
            btnBorrarProducto3.Enabled = chkMovProductos3.Checked;
            txtCantidad3.Enabled = chkMovProductos3.Checked;
            CargarComboProductos3(-1);
            txtCantidad3.Text = ""; txtConcepto3.Text = ""; txtValor3.Text = "";
            hidIdFacturasVentaDetalle3.Text = ""; hidCantidad3.Text = ""; hidValor3.Text = "";
            if (chkMovProductos3.Checked)
            {
                txtValor3.Enabled = false; txtValor3.Text = "";
                txtConcepto3.Text = "DEVOLUCIÓN";
                btnBuscarProducto3.Focus();
            }
            else
            {
                txtValor3.Enabled = true;
                txtConcepto3.Text = "";
                txtConcepto3.Focus();
            }
            CalcularTotal();
        }

        public void chkMovProductos4_CheckedChanged(object sender, EventArgs e)
        {
            //si se clieca en el CheckBox de la opcion de inventario 4 de productos
            btnBuscarProducto4.Enabled = chkMovProductos4.Checked;
            btnBorrarProducto4.Enabled = chkMovProductos4.Checked;
            txtCantidad4.Enabled = chkMovProductos4.Checked;
            CargarComboProductos4(-1);
            txtCantidad4.Text = ""; txtConcepto4.Text = ""; txtValor4.Text = "";
            hidIdFacturasVentaDetalle4.Text = ""; hidCantidad4.Text = ""; hidValor4.Text = "";
            if (chkMovProductos4.Checked)
            {
                txtValor4.Enabled = false; txtValor4.Text = "";
                txtConcepto4.Text = "DEVOLUCIÓN";
                btnBuscarProducto4.Focus();
            }
            else
            {
                txtValor4.Enabled = true;
                txtConcepto4.Text = "";
                txtConcepto4.Focus();
            }
            CalcularTotal();
        }

        public void chkMovProductos5_CheckedChanged(object sender, EventArgs e)
        {
            //si se clieca en el CheckBox de la opcion de inventario 5 de productos
            btnBuscarProducto5.Enabled = chkMovProductos5.Checked;
            btnBorrarProducto5.Enabled = chkMovProductos5.Checked;
            txtCantidad5.Enabled = chkMovProductos5.Checked;
            CargarComboProductos5(-1);
            txtCantidad5.Text = ""; txtConcepto5.Text = ""; txtValor5.Text = "";
            hidIdFacturasVentaDetalle5.Text = ""; hidCantidad5.Text = ""; hidValor5.Text = "";
            if (chkMovProductos5.Checked)
            {
                txtValor5.Enabled = false; txtValor5.Text = "";
                txtConcepto5.Text = "DEVOLUCIÓN";
                btnBuscarProducto5.Focus();
            }
            else
            {
                txtValor5.Enabled = true;
                txtConcepto5.Text = "";
                txtConcepto5.Focus();
            }
            CalcularTotal();
        }

        private void txt_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                if (e.KeyChar == Convert.ToChar(13))
                {
                    if (((TextBox)sender).Name == "txtObservaciones") { btnGuardar.Focus(); }
                    else if (((TextBox)sender).Name == "txtConcepto1" && chkMovProductos1.Checked == false) { txtValor1.Focus(); }
                    else if (((TextBox)sender).Name == "txtConcepto1" && chkMovProductos1.Checked == true) { btnGuardar.Focus(); }
                    else if (((TextBox)sender).Name == "txtConcepto2" && chkMovProductos1.Checked == false) { txtValor1.Focus(); }
                    else if (((TextBox)sender).Name == "txtConcepto2" && chkMovProductos1.Checked == true) { btnGuardar.Focus(); }
                    else if (((TextBox)sender).Name == "txtConcepto3" && chkMovProductos1.Checked == false) { txtValor1.Focus(); }
                    else if (((TextBox)sender).Name == "txtConcepto3" && chkMovProductos1.Checked == true) { btnGuardar.Focus(); }
                    else if (((TextBox)sender).Name == "txtConcepto4" && chkMovProductos1.Checked == false) { txtValor1.Focus(); }
                    else if (((TextBox)sender).Name == "txtConcepto4" && chkMovProductos1.Checked == true) { btnGuardar.Focus(); }
                    else if (((TextBox)sender).Name == "txtConcepto5" && chkMovProductos1.Checked == false) { txtValor1.Focus(); }
                    else if (((TextBox)sender).Name == "txtConcepto5" && chkMovProductos1.Checked == true) { btnGuardar.Focus(); }
                    else if (((TextBox)sender).Name == "txtCantidad1") { txtConcepto1.Focus(); }
                    else if (((TextBox)sender).Name == "txtCantidad2") { txtConcepto2.Focus(); }
                    else if (((TextBox)sender).Name == "txtCantidad3") { txtConcepto3.Focus(); }
                    else if (((TextBox)sender).Name == "txtCantidad4") { txtConcepto4.Focus(); }
                    else if (((TextBox)sender).Name == "txtCantidad5") { txtConcepto5.Focus(); }
                    else
                    {
                        e.Handled = true;
                        SendKeys.Send("{TAB}");
                    }
                    CalcularTotal();
                }

                if (((TextBox)sender).Name == "txtValor1" || ((TextBox)sender).Name == "txtValor2" || ((TextBox)sender).Name == "txtValor3" || ((TextBox)sender).Name == "txtValor4" || ((TextBox)sender).Name == "txtValor5" || ((TextBox)sender).Name == "txtEfectivo" || ((TextBox)sender).Name == "txtCuentaUno" || ((TextBox)sender).Name == "txtCuentaDos" || ((TextBox)sender).Name == "txtCuentaCuatro" || ((TextBox)sender).Name == "txtVisaCredito" || ((TextBox)sender).Name == "txtFalabellaDebito" || ((TextBox)sender).Name == "txtFalabellaCredito" || ((TextBox)sender).Name == "txtNequi" || ((TextBox)sender).Name == "txtDaviPlata" || ((TextBox)sender).Name == "txtCuentaTres" || ((TextBox)sender).Name == "txtCuentaCinco" || ((TextBox)sender).Name == "txtCodensaCredito" || ((TextBox)sender).Name == "txtBonosRegalo" || ((TextBox)sender).Name == "txtBonosSodexho" || ((TextBox)sender).Name == "txtBonosBigPass" || ((TextBox)sender).Name == "txtValorCheque")
                {
                    if (char.IsDigit(e.KeyChar)) { e.Handled = false; }
                    else if (char.IsControl(e.KeyChar)) { e.Handled = false; }
                    else if (char.IsSeparator(e.KeyChar)) { e.Handled = false; }
                    else if (e.KeyChar == ',' || e.KeyChar == '.') { e.Handled = false; }
                    else { e.Handled = true; }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void txtTodos_Validated(object sender, EventArgs e)
        {
            //si sucede el evento Validated del control sender
            //formatear automaticamente el texto del control sender como su puntos y comas en etc
            ((TextBox)sender).Text = ((TextBox)sender).Text.Replace('.', ',');
            try
            {
                if (((TextBox)sender).Text.Trim().Length > 0) { Convert.ToDecimal(((TextBox)sender).Text); }
                if (((TextBox)sender).Name == "txtCantidad1") { txtValor1.Text = decimal.Round(Convert.ToDecimal(txtCantidad1.Text) * Convert.ToDecimal(hidValor1.Text), 2).ToString(); }
                else if (((TextBox)sender).Name == "txtCantidad2") { txtValor2.Text = decimal.Round(Convert.ToDecimal(txtCantidad2.Text) * Convert.ToDecimal(hidValor2.Text), 2).ToString(); }
                else if (((TextBox)sender).Name == "txtCantidad3") { txtValor3.Text = decimal.Round(Convert.ToDecimal(txtCantidad3.Text) * Convert.ToDecimal(hidValor3.Text), 2).ToString(); }
                else if (((TextBox)sender).Name == "txtCantidad4") { txtValor4.Text = decimal.Round(Convert.ToDecimal(txtCantidad4.Text) * Convert.ToDecimal(hidValor4.Text), 2).ToString(); }
                else if (((TextBox)sender).Name == "txtCantidad5") { txtValor5.Text = decimal.Round(Convert.ToDecimal(txtCantidad5.Text) * Convert.ToDecimal(hidValor5.Text), 2).ToString(); }
                if (((TextBox)sender).Name == "txtCantidad1" || ((TextBox)sender).Name == "txtCantidad2" || ((TextBox)sender).Name == "txtCantidad3" || ((TextBox)sender).Name == "txtCantidad4" || ((TextBox)sender).Name == "txtCantidad5" || ((TextBox)sender).Name == "txtValor1" || ((TextBox)sender).Name == "txtValor2" || ((TextBox)sender).Name == "txtValor3" || ((TextBox)sender).Name == "txtValor4" || ((TextBox)sender).Name == "txtValor5")
                {
                    CalcularTotal();
                    btnGuardar.Focus();
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Las cantidades y valores deben ser numéricos positivos.");
                ((TextBox)sender).Text = "";
            }
        }

        private void txtTodos_Enter(object sender, EventArgs e)
        {
            try
            {

            }
            catch (Exception ex)
            {
                MessageBox.Show("Error:" + ex.Message);
            }
        }

        private void rpvUnDataSet_RenderingComplete(object sender, Microsoft.Reporting.WinForms.RenderingCompleteEventArgs e)
        {
            //abrir el cuadro de dialogo de impresion
            try
            {
                rpvUnDataSetFacturasVenta.PrintDialog();
                rpvUnDataSetFacturasVenta.LocalReport.ReportEmbeddedResource = "";
            }
            catch (Exception ex) { MessageBox.Show("Error:" + ex.Message); }
        }

        private void rpvDosDataSet_RenderingComplete(object sender, Microsoft.Reporting.WinForms.RenderingCompleteEventArgs e)
        {
            //abrir el cuadro de dialogo de impresion
            try
            {
                rpvDosDataSetFacturasVentaApartado.PrintDialog();
                rpvDosDataSetFacturasVentaApartado.LocalReport.ReportEmbeddedResource = "";
            }
            catch (Exception ex) { MessageBox.Show("Error:" + ex.Message); }
        }

        private void rpvNotasCredito_RenderingComplete(object sender, Microsoft.Reporting.WinForms.RenderingCompleteEventArgs e)
        {
            try
            {
                Utilidadess.AbrirCuadroImpresion(rpvNotasCredito);
            }
            catch (System.Exception ex)
            {
                LogBradavel.Escribir("ERROR", "IngresarNotasCredito.rpvNotasCredito_RenderingComplete: " + ex.ToString());
                FrmMensaje.Mostrar(this, MensajeConfig.Crear()
                    .ConTitulo("Error al imprimir la Nota Crédito")
                    .ConMensaje("No se pudo abrir el cuadro de impresión de la Nota Crédito.")
                    .ComoError()
                    .ConDetalleTecnico(ex.ToString())
                    .MostrandoDetalleTecnico());
            }
        }

        private void CalcularTotal()
        {
            decimal Total = 0;
            if (txtValor1.Text.Trim().Length > 0 && txtConcepto1.Text.Trim().Length > 0)
                Total += Convert.ToDecimal(txtValor1.Text);
            if (txtValor2.Text.Trim().Length > 0 && txtConcepto2.Text.Trim().Length > 0)
                Total += Convert.ToDecimal(txtValor2.Text);
            if (txtValor3.Text.Trim().Length > 0 && txtConcepto3.Text.Trim().Length > 0)
                Total += Convert.ToDecimal(txtValor3.Text);
            if (txtValor4.Text.Trim().Length > 0 && txtConcepto4.Text.Trim().Length > 0)
                Total += Convert.ToDecimal(txtValor4.Text);
            if (txtValor5.Text.Trim().Length > 0 && txtConcepto5.Text.Trim().Length > 0)
                Total += Convert.ToDecimal(txtValor5.Text);

            txtTotal.Text = Total.ToString();
            CalcularReembolsoPrevisto();
        }

        public void CargarComboFacturasVenta(int intValueMember = -1)
        {
            FacturasVenta obj = new FacturasVenta();
            obj.Id = intValueMember;
            obj.ConsultarFacturasVenta();
            if (intValueMember == -1)
            {
                DataRow drNuevaFila = obj.DT.NewRow();
                drNuevaFila[ddlFacturasVenta.ValueMember] = "-1"; drNuevaFila[ddlFacturasVenta.DisplayMember] = "NINGUNO"; obj.DT.Rows.InsertAt(drNuevaFila, 0);
            }

            ddlFacturasVenta.DataSource = obj.DT;

            // Refleja el abonado y el saldo de la factura seleccionada en el cuadro informativo.
            _estadoFactura = null;
            if (intValueMember != -1)
            {
                try
                {
                    _estadoFactura = new NotaCreditoService().ConsultarEstadoFacturaParaNotaCredito(intValueMember);
                }
                catch (System.Exception ex)
                {
                    LogBradavel.Escribir("ERROR", "IngresarNotasCredito.CargarComboFacturasVenta (factura " + intValueMember + "): " + ex.ToString());
                    FrmMensaje.Mostrar(this, MensajeConfig.Crear()
                        .ConTitulo("Datos de la factura")
                        .ConMensaje("No se pudieron consultar el abonado y el saldo de la factura seleccionada. Puede continuar; al guardar se verifican de nuevo contra la base de datos.")
                        .ComoAdvertencia()
                        .ConDetalleTecnico(ex.ToString())
                        .MostrandoDetalleTecnico());
                }
            }
            MostrarEstadoFactura();
        }

        public void CargarComboProductos1(int intValueMember = -1)
        {
            Logica.Productos obj = new Logica.Productos();
            obj.Id = intValueMember;
            obj.ConsultarProductos();
            if (intValueMember == -1)
            {
                DataRow drNuevaFila = obj.DT.NewRow();
                drNuevaFila[ddlProductos1.ValueMember] = "-1"; drNuevaFila[ddlProductos1.DisplayMember] = "NINGUNO"; obj.DT.Rows.InsertAt(drNuevaFila, 0);
            }

            ddlProductos1.DataSource = obj.DT;
        }

        public void CargarComboProductos2(int intValueMember = -1)
        {
            Logica.Productos obj = new Logica.Productos();
            obj.Id = intValueMember;
            obj.ConsultarProductos();
            if (intValueMember == -1)
            {
                DataRow drNuevaFila = obj.DT.NewRow();
                drNuevaFila[ddlProductos2.ValueMember] = "-1"; drNuevaFila[ddlProductos2.DisplayMember] = "NINGUNO"; obj.DT.Rows.InsertAt(drNuevaFila, 0);
            }

            ddlProductos2.DataSource = obj.DT;
        }

        public void CargarComboProductos3(int intValueMember = -1)
        {
            Logica.Productos obj = new Logica.Productos();
            obj.Id = intValueMember;
            obj.ConsultarProductos();
            if (intValueMember == -1)
            {
                DataRow drNuevaFila = obj.DT.NewRow();
                drNuevaFila[ddlProductos3.ValueMember] = "-1"; drNuevaFila[ddlProductos3.DisplayMember] = "NINGUNO"; obj.DT.Rows.InsertAt(drNuevaFila, 0);
            }

            ddlProductos3.DataSource = obj.DT;
        }

        public void CargarComboProductos4(int intValueMember = -1)
        {
            Logica.Productos obj = new Logica.Productos();
            obj.Id = intValueMember;
            obj.ConsultarProductos();
            if (intValueMember == -1)
            {
                DataRow drNuevaFila = obj.DT.NewRow();
                drNuevaFila[ddlProductos4.ValueMember] = "-1"; drNuevaFila[ddlProductos4.DisplayMember] = "NINGUNO"; obj.DT.Rows.InsertAt(drNuevaFila, 0);
            }

            ddlProductos4.DataSource = obj.DT;
        }

        public void CargarComboProductos5(int intValueMember = -1)
        {
            Logica.Productos obj = new Logica.Productos();
            obj.Id = intValueMember;
            obj.ConsultarProductos();
            if (intValueMember == -1)
            {
                DataRow drNuevaFila = obj.DT.NewRow();
                drNuevaFila[ddlProductos5.ValueMember] = "-1"; drNuevaFila[ddlProductos5.DisplayMember] = "NINGUNO"; obj.DT.Rows.InsertAt(drNuevaFila, 0);
            }

            ddlProductos5.DataSource = obj.DT;
        }

        public void CargarComboEmpleadosElaboro(int intValueMember = -1)
        {
            Empleados obj = new Empleados();
            if (intValueMember == -1)
            {
                obj.Id = VariablesGlobales.IdEmpleado;
            }
            else
            {
                obj.Id = intValueMember;
            }
            obj.ConsultarEmpleados();

            ddlEmpleadosElaboro.DataSource = obj.DT;
        }

        public void CargarComboEmpleadosReviso(int intValueMember = -1)
        {
            Empleados obj = new Empleados();
            obj.Id = intValueMember;
            obj.ConsultarEmpleados();
            if (intValueMember == -1)
            {
                DataRow drNuevaFila = obj.DT.NewRow();
                drNuevaFila[ddlEmpleadosReviso.ValueMember] = "-1"; drNuevaFila[ddlEmpleadosReviso.DisplayMember] = "NINGUNO"; obj.DT.Rows.InsertAt(drNuevaFila, 0);
            }

            ddlEmpleadosReviso.DataSource = obj.DT;
        }

        public void CargarComboEmpleadosAprobo(int intValueMember = -1)
        {
            Empleados obj = new Empleados();
            obj.Id = intValueMember;
            obj.ConsultarEmpleados();
            if (intValueMember == -1)
            {
                DataRow drNuevaFila = obj.DT.NewRow();
                drNuevaFila[ddlEmpleadosAprobo.ValueMember] = "-1"; drNuevaFila[ddlEmpleadosAprobo.DisplayMember] = "NINGUNO"; obj.DT.Rows.InsertAt(drNuevaFila, 0);
            }

            ddlEmpleadosAprobo.DataSource = obj.DT;
        }

        public void CargarComboEmpleadosContabilizo(int intValueMember = -1)
        {
            Empleados obj = new Empleados();
            obj.Id = intValueMember;
            obj.ConsultarEmpleados();
            if (intValueMember == -1)
            {
                DataRow drNuevaFila = obj.DT.NewRow();
                drNuevaFila[ddlEmpleadosContabilizo.ValueMember] = "-1"; drNuevaFila[ddlEmpleadosContabilizo.DisplayMember] = "NINGUNO"; obj.DT.Rows.InsertAt(drNuevaFila, 0);
            }

            ddlEmpleadosContabilizo.DataSource = obj.DT;
        }

        private void SendDrawerOpenCommand()
        {
            try
            {
                string openDrawerCommand = "";
                bool success = RawPrinterHelper.SendStringToPrinter("POS", openDrawerCommand);
                if (!success)
                {
                    MessageBox.Show("Error al enviar comando a la impresora.");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }
        #endregion

        public TextBox Concepto1 { get { return txtConcepto1; } set { txtConcepto1 = value; } }
        public TextBox Valor1 { get { return txtValor1; } set { txtValor1 = value; } }
        public TextBox Concepto2 { get { return txtConcepto2; } set { txtConcepto2 = value; } }
        public TextBox Concepto3 { get { return txtConcepto3; } set { txtConcepto3 = value; } }
        public TextBox Concepto4 { get { return txtConcepto4; } set { txtConcepto4 = value; } }
        public TextBox Concepto5 { get { return txtConcepto5; } set { txtConcepto5 = value; } }

        /// <summary>
        /// Limpiar los recursos que se estén utilizando.
        /// </summary>
        /// <param name="disposing">true si los recursos administrados se deben desechar; false en caso contrario.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
