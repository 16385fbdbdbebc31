using Logica;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Windows.Forms;

namespace FacturacionWindows
{
    public partial class IngresarCE : FormBase
    {
        public void CargarComboPagadoA(int intValueMember = -1)
        {
            if (ddlTipoPagadoA.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.TiposPagadoA.Ninguno).ToString() || ddlTipoPagadoA.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.TiposPagadoA.Otro).ToString())
            {
                Logica.Empleados O = new Logica.Empleados();
                O.Id = -1;
                O.ConsultarEmpleados();

                DataRow fila = O.DT.NewRow();
                fila[ddlPagadoA.ValueMember] = "-1";
                fila[ddlPagadoA.DisplayMember] = "NINGUNO";
                O.DT.Rows.InsertAt(fila, 0);

                ddlPagadoA.DataSource = O.DT;
            }
            else if (ddlTipoPagadoA.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.TiposPagadoA.Empleado).ToString())
            {
                Logica.Empleados O = new Logica.Empleados();
                O.Id = intValueMember;
                O.ConsultarEmpleados();
                if (intValueMember == -1)
                {
                    DataRow fila = O.DT.NewRow();
                    fila[ddlPagadoA.ValueMember] = "-1";
                    fila[ddlPagadoA.DisplayMember] = "NINGUNO";
                    O.DT.Rows.InsertAt(fila, 0);
                }
                ddlPagadoA.DataSource = O.DT;
            }
            else if (ddlTipoPagadoA.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.TiposPagadoA.Proveedor).ToString())
            {
                Logica.Proveedores O = new Logica.Proveedores();
                O.Id = intValueMember;
                O.ConsultarProveedores();
                if (intValueMember == -1)
                {
                    DataRow fila = O.DT.NewRow();
                    fila[ddlPagadoA.ValueMember] = "-1";
                    fila[ddlPagadoA.DisplayMember] = "NINGUNO";
                    O.DT.Rows.InsertAt(fila, 0);
                }
                ddlPagadoA.DataSource = O.DT;
            }
            else if (ddlTipoPagadoA.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.TiposPagadoA.Cliente).ToString())
            {
                Logica.Clientes O = new Logica.Clientes();
                O.Id = intValueMember;
                O.ConsultarClientes();
                if (intValueMember == -1)
                {
                    DataRow fila = O.DT.NewRow();
                    fila[ddlPagadoA.ValueMember] = "-1";
                    fila[ddlPagadoA.DisplayMember] = "NINGUNA";
                    O.DT.Rows.InsertAt(fila, 0);
                }
                ddlPagadoA.DataSource = O.DT;
            }
        }
        private void ConfigurarRecibidoDeClienteSolo()
        {
            try
            {
            }
            catch (Exception) { }
        }

        private void ConfigurarItemsVieneFactura()
        {
        }
        private void SendDrawerOpenCommand()
        {
            try
            {
                string comando = "";

                bool ok = FacturacionWindows.Utilidades.RawPrinterHelper.SendStringToPrinter("POS", comando);

                if (!ok)
                {
                    MessageBox.Show("Error al enviar comando a la impresora.");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        public TextBox Concepto1
        {
            get { return txtConcepto1; }
            set { txtConcepto1 = value; }
        }
        public TextBox Concepto2
        {
            get { return txtConcepto2; }
            set { txtConcepto2 = value; }
        }
        public TextBox Concepto3
        {
            get { return txtConcepto3; }
            set { txtConcepto3 = value; }
        }
        public TextBox Concepto4
        {
            get { return txtConcepto4; }
            set { txtConcepto4 = value; }
        }
        public TextBox Concepto5
        {
            get { return txtConcepto5; }
            set { txtConcepto5 = value; }
        }
        public ComboBox TipoPagadoA
        {
            get { return ddlTipoPagadoA; }
            set { ddlTipoPagadoA = value; }
        }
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
