using FacturacionWindows.Utilidades;
using Logica;
using System;
using System.Data;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace FacturacionWindows
{
    public partial class IngresarCI : FormBase
    {
        #region Metodos
        public void CargarComboCiudadesOtro(int intValueMember = -1)
        {
            Ciudades Obj = new Ciudades();
            Obj.Id = intValueMember;

            Obj.ConsultarCiudades();
            if (intValueMember == -1)
            {
                DataRow dr = Obj.DT.NewRow();
                dr[ddlCiudadesOtro.ValueMember] = "-1";
                dr[ddlCiudadesOtro.DisplayMember] = "NINGUNA";
                Obj.DT.Rows.InsertAt(dr, 0);
            }

            ddlCiudadesOtro.DataSource = Obj.DT;
        }

        public void CargarComboRecibidoDe(int intValueMember = -1)
        {
            Clientes Obj = new Clientes();
            Obj.Id = intValueMember;

            Obj.ConsultarClientes();
            if (intValueMember == -1)
            {
                DataRow dr = Obj.DT.NewRow();
                dr[ddlRecibidoDe.ValueMember] = "-1";
                dr[ddlRecibidoDe.DisplayMember] = "NINGUNA";
                Obj.DT.Rows.InsertAt(dr, 0);
            }

            ddlRecibidoDe.DataSource = Obj.DT;
        }
        #endregion
        private void ConfigurarRecibidoDeClienteSolo()
        {
            try
            {
                
            }
            catch (Exception)
            {
            }
        }
        private void ConfigurarItemsVieneFactura()
        {
           
        }
        private void SendDrawerOpenCommand()
        {
            try
            {
                string DrawerOpenCommand ="";

                bool success = RawPrinterHelper.SendStringToPrinter("POS", DrawerOpenCommand);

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
        #region Propiedades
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


        public TextBox Valor1
        {
            get { return txtValor1; }
            set { txtValor1 = value; }
        }
        public TextBox Valor2
        {
            get { return txtValor2; }
            set { txtValor2 = value; }
        }
        public TextBox Valor3
        {
            get { return txtValor3; }
            set { txtValor3 = value; }
        }
        public TextBox Valor4
        {
            get { return txtValor4; }
            set { txtValor4 = value; }
        }
        public TextBox Valor5
        {
            get { return txtValor5; }
            set { txtValor5 = value; }
        }

        public ComboBox TipoRecibidoDe
        {
            get { return ddlTipoRecibidoDe; }
            set { ddlTipoRecibidoDe = value; }
        }
        public TextBox Resolucion
        {
            get { return txtResolucion; }
            set { txtResolucion = value; }
        }
        #endregion
        #region
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }

}
