/*
 * Lays out the credit-note form: five product rows, invoice totals, employee pickers and hidden
 * report viewers.
 */
using Microsoft.Reporting.WinForms;
using Newtonsoft.Json;
using System;
using System.Data;
using Dapper;
using System.Windows.Forms;
using System.Net.Mail;

namespace FacturacionWindows
{
    public partial class IngresarNotasCredito : FormBase
    {
        /// <summary>
        /// Row 1's checkbox is locked on, while rows 2-5 start with search, delete and value boxes
        /// disabled.
        /// </summary>
        private void InitializeComponent()
        {
            Microsoft.Reporting.WinForms.ReportDataSource reportDataSource1 = new Microsoft.Reporting.WinForms.ReportDataSource();
            Microsoft.Reporting.WinForms.ReportDataSource reportDataSource2 = new Microsoft.Reporting.WinForms.ReportDataSource();
            Microsoft.Reporting.WinForms.ReportDataSource reportDataSource3 = new Microsoft.Reporting.WinForms.ReportDataSource();
            Microsoft.Reporting.WinForms.ReportDataSource reportDataSource4 = new Microsoft.Reporting.WinForms.ReportDataSource();
            panel5 = new System.Windows.Forms.Panel();
            label20 = new System.Windows.Forms.Label();
            panel4 = new System.Windows.Forms.Panel();
            txtCantidad5 = new System.Windows.Forms.TextBox();
            label41 = new System.Windows.Forms.Label();
            txtCantidad4 = new System.Windows.Forms.TextBox();
            label22 = new System.Windows.Forms.Label();
            txtCantidad3 = new System.Windows.Forms.TextBox();
            label40 = new System.Windows.Forms.Label();
            txtCantidad2 = new System.Windows.Forms.TextBox();
            label21 = new System.Windows.Forms.Label();
            txtCantidad1 = new System.Windows.Forms.TextBox();
            label9 = new System.Windows.Forms.Label();
            chkMovProductos5 = new System.Windows.Forms.CheckBox();
            chkMovProductos4 = new System.Windows.Forms.CheckBox();
            chkMovProductos3 = new System.Windows.Forms.CheckBox();
            chkMovProductos2 = new System.Windows.Forms.CheckBox();
            btnBorrarProducto1 = new System.Windows.Forms.Button();
            chkMovProductos1 = new System.Windows.Forms.CheckBox();
            txtObservaciones = new System.Windows.Forms.TextBox();
            label53 = new System.Windows.Forms.Label();
            txtTotal = new System.Windows.Forms.TextBox();
            label51 = new System.Windows.Forms.Label();
            lblRetencionesFactura = new System.Windows.Forms.Label();
            txtRetencionesFactura = new System.Windows.Forms.TextBox();
            lblReembolsoPrevisto = new System.Windows.Forms.Label();
            txtReembolsoPrevisto = new System.Windows.Forms.TextBox();
            txtValor5 = new System.Windows.Forms.TextBox();
            label42 = new System.Windows.Forms.Label();
            txtConcepto5 = new System.Windows.Forms.TextBox();
            label46 = new System.Windows.Forms.Label();
            btnBorrarProducto5 = new System.Windows.Forms.Button();
            btnBuscarProducto5 = new System.Windows.Forms.Button();
            ddlProductos5 = new System.Windows.Forms.ComboBox();
            label47 = new System.Windows.Forms.Label();
            label48 = new System.Windows.Forms.Label();
            txtValor4 = new System.Windows.Forms.TextBox();
            label17 = new System.Windows.Forms.Label();
            txtConcepto4 = new System.Windows.Forms.TextBox();
            label18 = new System.Windows.Forms.Label();
            btnBorrarProducto4 = new System.Windows.Forms.Button();
            btnBuscarProducto4 = new System.Windows.Forms.Button();
            ddlProductos4 = new System.Windows.Forms.ComboBox();
            label19 = new System.Windows.Forms.Label();
            label29 = new System.Windows.Forms.Label();
            txtValor3 = new System.Windows.Forms.TextBox();
            label13 = new System.Windows.Forms.Label();
            txtConcepto3 = new System.Windows.Forms.TextBox();
            label14 = new System.Windows.Forms.Label();
            btnBorrarProducto3 = new System.Windows.Forms.Button();
            btnBuscarProducto3 = new System.Windows.Forms.Button();
            ddlProductos3 = new System.Windows.Forms.ComboBox();
            label15 = new System.Windows.Forms.Label();
            label16 = new System.Windows.Forms.Label();
            txtValor2 = new System.Windows.Forms.TextBox();
            label6 = new System.Windows.Forms.Label();
            txtConcepto2 = new System.Windows.Forms.TextBox();
            label7 = new System.Windows.Forms.Label();
            btnBorrarProducto2 = new System.Windows.Forms.Button();
            btnBuscarProducto2 = new System.Windows.Forms.Button();
            ddlProductos2 = new System.Windows.Forms.ComboBox();
            label10 = new System.Windows.Forms.Label();
            label12 = new System.Windows.Forms.Label();
            txtValor1 = new System.Windows.Forms.TextBox();
            label5 = new System.Windows.Forms.Label();
            txtConcepto1 = new System.Windows.Forms.TextBox();
            label4 = new System.Windows.Forms.Label();
            btnBuscarProducto1 = new System.Windows.Forms.Button();
            ddlProductos1 = new System.Windows.Forms.ComboBox();
            label3 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            hidIdFacturasVentaDetalle1 = new System.Windows.Forms.TextBox();
            btnGuardar = new System.Windows.Forms.Button();
            rpvUnDataSetFacturasVenta = new Microsoft.Reporting.WinForms.ReportViewer();
            panel3 = new System.Windows.Forms.Panel();
            label11 = new System.Windows.Forms.Label();
            pnlDatosCliente = new System.Windows.Forms.Panel();
            lblAbonadoFactura = new System.Windows.Forms.Label();
            txtAbonadoFactura = new System.Windows.Forms.TextBox();
            lblDevueltoFactura = new System.Windows.Forms.Label();
            txtDevueltoFactura = new System.Windows.Forms.TextBox();
            lblSaldoPendienteFactura = new System.Windows.Forms.Label();
            txtSaldoPendienteFactura = new System.Windows.Forms.TextBox();
            btnBuscarFacturasVenta = new System.Windows.Forms.Button();
            ddlFacturasVenta = new System.Windows.Forms.ComboBox();
            txtFecha = new System.Windows.Forms.DateTimePicker();
            label45 = new System.Windows.Forms.Label();
            label43 = new System.Windows.Forms.Label();
            txtNumero = new System.Windows.Forms.TextBox();
            label44 = new System.Windows.Forms.Label();
            btnBorrarFacturasVenta = new System.Windows.Forms.Button();
            rpvDosDataSetFacturasVentaApartado = new Microsoft.Reporting.WinForms.ReportViewer();
            label1 = new System.Windows.Forms.Label();
            panel9 = new System.Windows.Forms.Panel();
            label8 = new System.Windows.Forms.Label();
            ddlEmpleadosElaboro = new System.Windows.Forms.ComboBox();
            label56 = new System.Windows.Forms.Label();
            panel1 = new System.Windows.Forms.Panel();
            btnBorrarEmpleadosContabilizo = new System.Windows.Forms.Button();
            btnBuscarEmpleadosContabilizo = new System.Windows.Forms.Button();
            ddlEmpleadosContabilizo = new System.Windows.Forms.ComboBox();
            label59 = new System.Windows.Forms.Label();
            btnBorrarEmpleadosAprobo = new System.Windows.Forms.Button();
            btnBuscarEmpleadosAprobo = new System.Windows.Forms.Button();
            ddlEmpleadosAprobo = new System.Windows.Forms.ComboBox();
            label58 = new System.Windows.Forms.Label();
            btnBorrarEmpleadosReviso = new System.Windows.Forms.Button();
            btnBuscarEmpleadosReviso = new System.Windows.Forms.Button();
            btnBuscarEmpleadosElaboro = new System.Windows.Forms.Button();
            ddlEmpleadosReviso = new System.Windows.Forms.ComboBox();
            label57 = new System.Windows.Forms.Label();
            hidIdFacturasVentaDetalle2 = new System.Windows.Forms.TextBox();
            hidIdFacturasVentaDetalle3 = new System.Windows.Forms.TextBox();
            hidIdFacturasVentaDetalle4 = new System.Windows.Forms.TextBox();
            hidIdFacturasVentaDetalle5 = new System.Windows.Forms.TextBox();
            hidCantidad5 = new System.Windows.Forms.TextBox();
            hidCantidad4 = new System.Windows.Forms.TextBox();
            hidCantidad3 = new System.Windows.Forms.TextBox();
            hidCantidad2 = new System.Windows.Forms.TextBox();
            hidCantidad1 = new System.Windows.Forms.TextBox();
            hidValor5 = new System.Windows.Forms.TextBox();
            hidValor4 = new System.Windows.Forms.TextBox();
            hidValor3 = new System.Windows.Forms.TextBox();
            hidValor2 = new System.Windows.Forms.TextBox();
            hidValor1 = new System.Windows.Forms.TextBox();
            hidTotalFinal = new System.Windows.Forms.TextBox();
            hidIdFormaPago = new System.Windows.Forms.TextBox();
            rpvNotasCredito = new Microsoft.Reporting.WinForms.ReportViewer();
            dataSetNotasCredito = new DataSetNotasCredito();
            consultarNotaCreditoReporteTableAdapter = new DataSetNotasCreditoTableAdapters.ConsultarNotaCreditoReporteTableAdapter();
            consultarReportesDatosBasicosNotasCreditoTableAdapter = new DataSetNotasCreditoTableAdapters.ConsultarReportesDatosBasicosTableAdapter();
            panel5.SuspendLayout();
            panel4.SuspendLayout();
            panel3.SuspendLayout();
            pnlDatosCliente.SuspendLayout();
            panel9.SuspendLayout();
            panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(dataSetNotasCredito)).BeginInit();
            SuspendLayout();
            // 
            // panel5
            // 
            panel5.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            panel5.Controls.Add(label20);
            panel5.Location = new System.Drawing.Point(17, 260);
            panel5.Name = "panel5";
            panel5.Size = new System.Drawing.Size(1150, 13);
            panel5.TabIndex = 58;
            // 
            // label20
            // 
            label20.AutoSize = true;
            label20.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            label20.Location = new System.Drawing.Point(3, -1);
            label20.Name = "label20";
            label20.Size = new System.Drawing.Size(94, 12);
            label20.TabIndex = 1;
            label20.Text = "INVOLUCRADOS";
            // 
            // panel4
            // 
            panel4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            panel4.Controls.Add(txtCantidad5);
            panel4.Controls.Add(label41);
            panel4.Controls.Add(txtCantidad4);
            panel4.Controls.Add(label22);
            panel4.Controls.Add(txtCantidad3);
            panel4.Controls.Add(label40);
            panel4.Controls.Add(txtCantidad2);
            panel4.Controls.Add(label21);
            panel4.Controls.Add(txtCantidad1);
            panel4.Controls.Add(label9);
            panel4.Controls.Add(chkMovProductos5);
            panel4.Controls.Add(chkMovProductos4);
            panel4.Controls.Add(chkMovProductos3);
            panel4.Controls.Add(chkMovProductos2);
            panel4.Controls.Add(btnBorrarProducto1);
            panel4.Controls.Add(chkMovProductos1);
            panel4.Controls.Add(txtObservaciones);
            panel4.Controls.Add(label53);
            panel4.Controls.Add(txtTotal);
            panel4.Controls.Add(label51);
            panel4.Controls.Add(lblRetencionesFactura);
            panel4.Controls.Add(txtRetencionesFactura);
            panel4.Controls.Add(lblReembolsoPrevisto);
            panel4.Controls.Add(txtReembolsoPrevisto);
            panel4.Controls.Add(txtValor5);
            panel4.Controls.Add(label42);
            panel4.Controls.Add(txtConcepto5);
            panel4.Controls.Add(label46);
            panel4.Controls.Add(btnBorrarProducto5);
            panel4.Controls.Add(btnBuscarProducto5);
            panel4.Controls.Add(ddlProductos5);
            panel4.Controls.Add(label47);
            panel4.Controls.Add(label48);
            panel4.Controls.Add(txtValor4);
            panel4.Controls.Add(label17);
            panel4.Controls.Add(txtConcepto4);
            panel4.Controls.Add(label18);
            panel4.Controls.Add(btnBorrarProducto4);
            panel4.Controls.Add(btnBuscarProducto4);
            panel4.Controls.Add(ddlProductos4);
            panel4.Controls.Add(label19);
            panel4.Controls.Add(label29);
            panel4.Controls.Add(txtValor3);
            panel4.Controls.Add(label13);
            panel4.Controls.Add(txtConcepto3);
            panel4.Controls.Add(label14);
            panel4.Controls.Add(btnBorrarProducto3);
            panel4.Controls.Add(btnBuscarProducto3);
            panel4.Controls.Add(ddlProductos3);
            panel4.Controls.Add(label15);
            panel4.Controls.Add(label16);
            panel4.Controls.Add(txtValor2);
            panel4.Controls.Add(label6);
            panel4.Controls.Add(txtConcepto2);
            panel4.Controls.Add(label7);
            panel4.Controls.Add(btnBorrarProducto2);
            panel4.Controls.Add(btnBuscarProducto2);
            panel4.Controls.Add(ddlProductos2);
            panel4.Controls.Add(label10);
            panel4.Controls.Add(label12);
            panel4.Controls.Add(txtValor1);
            panel4.Controls.Add(label5);
            panel4.Controls.Add(txtConcepto1);
            panel4.Controls.Add(label4);
            panel4.Controls.Add(btnBuscarProducto1);
            panel4.Controls.Add(ddlProductos1);
            panel4.Controls.Add(label3);
            panel4.Controls.Add(label2);
            panel4.Location = new System.Drawing.Point(17, 106);
            panel4.Name = "panel4";
            panel4.Size = new System.Drawing.Size(1150, 155);
            panel4.TabIndex = 64;
            // 
            // txtCantidad5
            // 
            txtCantidad5.Location = new System.Drawing.Point(493, 108);
            txtCantidad5.Name = "txtCantidad5";
            txtCantidad5.Size = new System.Drawing.Size(59, 20);
            txtCantidad5.TabIndex = 10078;
            txtCantidad5.Click += new System.EventHandler(this.txtTodos_Enter);
            txtCantidad5.Enter += new System.EventHandler(this.txtTodos_Enter);
            txtCantidad5.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            txtCantidad5.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // label41
            // 
            label41.AutoSize = true;
            label41.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label41.Location = new System.Drawing.Point(436, 111);
            label41.Name = "label41";
            label41.Size = new System.Drawing.Size(55, 12);
            label41.TabIndex = 10079;
            label41.Text = "CANTIDAD";
            // 
            // txtCantidad4
            // 
            txtCantidad4.Location = new System.Drawing.Point(493, 82);
            txtCantidad4.Name = "txtCantidad4";
            txtCantidad4.Size = new System.Drawing.Size(59, 20);
            txtCantidad4.TabIndex = 10076;
            txtCantidad4.Click += new System.EventHandler(this.txtTodos_Enter);
            txtCantidad4.Enter += new System.EventHandler(this.txtTodos_Enter);
            txtCantidad4.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            txtCantidad4.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // label22
            // 
            label22.AutoSize = true;
            label22.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label22.Location = new System.Drawing.Point(436, 86);
            label22.Name = "label22";
            label22.Size = new System.Drawing.Size(55, 12);
            label22.TabIndex = 10077;
            label22.Text = "CANTIDAD";
            // 
            // txtCantidad3
            // 
            txtCantidad3.Location = new System.Drawing.Point(493, 56);
            txtCantidad3.Name = "txtCantidad3";
            txtCantidad3.Size = new System.Drawing.Size(59, 20);
            txtCantidad3.TabIndex = 10074;
            txtCantidad3.Click += new System.EventHandler(this.txtTodos_Enter);
            txtCantidad3.Enter += new System.EventHandler(this.txtTodos_Enter);
            txtCantidad3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            txtCantidad3.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // label40
            // 
            label40.AutoSize = true;
            label40.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label40.Location = new System.Drawing.Point(436, 60);
            label40.Name = "label40";
            label40.Size = new System.Drawing.Size(55, 12);
            label40.TabIndex = 10075;
            label40.Text = "CANTIDAD";
            // 
            // txtCantidad2
            // 
            txtCantidad2.Location = new System.Drawing.Point(493, 30);
            txtCantidad2.Name = "txtCantidad2";
            txtCantidad2.Size = new System.Drawing.Size(59, 20);
            txtCantidad2.TabIndex = 10072;
            txtCantidad2.Click += new System.EventHandler(this.txtTodos_Enter);
            txtCantidad2.Enter += new System.EventHandler(this.txtTodos_Enter);
            txtCantidad2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            txtCantidad2.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // label21
            // 
            label21.AutoSize = true;
            label21.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label21.Location = new System.Drawing.Point(436, 34);
            label21.Name = "label21";
            label21.Size = new System.Drawing.Size(55, 12);
            label21.TabIndex = 10073;
            label21.Text = "CANTIDAD";
            // 
            // txtCantidad1
            // 
            txtCantidad1.Location = new System.Drawing.Point(493, 4);
            txtCantidad1.Name = "txtCantidad1";
            txtCantidad1.Size = new System.Drawing.Size(59, 20);
            txtCantidad1.TabIndex = 10070;
            txtCantidad1.Click += new System.EventHandler(this.txtTodos_Enter);
            txtCantidad1.Enter += new System.EventHandler(this.txtTodos_Enter);
            txtCantidad1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            txtCantidad1.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // label9
            // 
            label9.AutoSize = true;
            label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label9.Location = new System.Drawing.Point(436, 8);
            label9.Name = "label9";
            label9.Size = new System.Drawing.Size(55, 12);
            label9.TabIndex = 10071;
            label9.Text = "CANTIDAD";
            // 
            // chkMovProductos5
            // 
            chkMovProductos5.AutoSize = true;
            chkMovProductos5.Location = new System.Drawing.Point(104, 110);
            chkMovProductos5.Name = "chkMovProductos5";
            chkMovProductos5.Size = new System.Drawing.Size(15, 14);
            chkMovProductos5.TabIndex = 10069;
            chkMovProductos5.UseVisualStyleBackColor = true;
            chkMovProductos5.CheckedChanged += new System.EventHandler(this.chkMovProductos5_CheckedChanged);
            // 
            // chkMovProductos4
            // 
            chkMovProductos4.AutoSize = true;
            chkMovProductos4.Location = new System.Drawing.Point(104, 85);
            chkMovProductos4.Name = "chkMovProductos4";
            chkMovProductos4.Size = new System.Drawing.Size(15, 14);
            chkMovProductos4.TabIndex = 10068;
            chkMovProductos4.UseVisualStyleBackColor = true;
            chkMovProductos4.CheckedChanged += new System.EventHandler(this.chkMovProductos4_CheckedChanged);
            // 
            // chkMovProductos3
            // 
            chkMovProductos3.AutoSize = true;
            chkMovProductos3.Location = new System.Drawing.Point(104, 60);
            chkMovProductos3.Name = "chkMovProductos3";
            chkMovProductos3.Size = new System.Drawing.Size(15, 14);
            chkMovProductos3.TabIndex = 10067;
            chkMovProductos3.UseVisualStyleBackColor = true;
            chkMovProductos3.CheckedChanged += new System.EventHandler(this.chkMovProductos3_CheckedChanged);
            // 
            // chkMovProductos2
            // 
            chkMovProductos2.AutoSize = true;
            chkMovProductos2.Location = new System.Drawing.Point(104, 34);
            chkMovProductos2.Name = "chkMovProductos2";
            chkMovProductos2.Size = new System.Drawing.Size(15, 14);
            chkMovProductos2.TabIndex = 10066;
            chkMovProductos2.UseVisualStyleBackColor = true;
            chkMovProductos2.CheckedChanged += new System.EventHandler(this.chkMovProductos2_CheckedChanged);
            // 
            // btnBorrarProducto1
            // 
            btnBorrarProducto1.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            btnBorrarProducto1.Image = Properties.Resources.icoDelete16X16;
            btnBorrarProducto1.Location = new System.Drawing.Point(401, 3);
            btnBorrarProducto1.Name = "btnBorrarProducto1";
            btnBorrarProducto1.Size = new System.Drawing.Size(30, 22);
            btnBorrarProducto1.TabIndex = 10065;
            btnBorrarProducto1.UseVisualStyleBackColor = true;
            btnBorrarProducto1.Click += new System.EventHandler(this.btnBorrarProducto1_Click);
            // 
            // chkMovProductos1
            // 
            chkMovProductos1.AutoSize = true;
            chkMovProductos1.Checked = true;
            chkMovProductos1.CheckState = System.Windows.Forms.CheckState.Checked;
            chkMovProductos1.Enabled = false;
            chkMovProductos1.Location = new System.Drawing.Point(104, 7);
            chkMovProductos1.Name = "chkMovProductos1";
            chkMovProductos1.Size = new System.Drawing.Size(15, 14);
            chkMovProductos1.TabIndex = 78;
            chkMovProductos1.UseVisualStyleBackColor = true;
            chkMovProductos1.CheckedChanged += new System.EventHandler(this.chkMovProductos1_CheckedChanged);
            // 
            // txtObservaciones
            // 
            txtObservaciones.Location = new System.Drawing.Point(94, 131);
            txtObservaciones.Name = "txtObservaciones";
            txtObservaciones.Size = new System.Drawing.Size(430, 20);
            txtObservaciones.TabIndex = 10062;
            txtObservaciones.Click += new System.EventHandler(this.txtTodos_Enter);
            txtObservaciones.Enter += new System.EventHandler(this.txtTodos_Enter);
            txtObservaciones.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // label53
            // 
            label53.AutoSize = true;
            label53.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label53.Location = new System.Drawing.Point(1, 134);
            label53.Name = "label53";
            label53.Size = new System.Drawing.Size(87, 12);
            label53.TabIndex = 10063;
            label53.Text = "OBSERVACIONES";
            // 
            // txtTotal
            // 
            txtTotal.Enabled = false;
            txtTotal.Location = new System.Drawing.Point(1013, 131);
            txtTotal.Name = "txtTotal";
            txtTotal.Size = new System.Drawing.Size(128, 20);
            txtTotal.TabIndex = 10060;
            txtTotal.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            txtTotal.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            txtTotal.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // label51
            // 
            label51.AutoSize = true;
            label51.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label51.Location = new System.Drawing.Point(972, 134);
            label51.Name = "label51";
            label51.Size = new System.Drawing.Size(34, 12);
            label51.TabIndex = 10061;
            label51.Text = "TOTAL";
            // 
            // lblRetencionesFactura
            // 
            lblRetencionesFactura.AutoSize = true;
            lblRetencionesFactura.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblRetencionesFactura.Location = new System.Drawing.Point(532, 134);
            lblRetencionesFactura.Name = "lblRetencionesFactura";
            lblRetencionesFactura.Size = new System.Drawing.Size(68, 12);
            lblRetencionesFactura.TabIndex = 10074;
            lblRetencionesFactura.Text = "RETENCIONES";
            // 
            // txtRetencionesFactura
            // 
            txtRetencionesFactura.Enabled = false;
            txtRetencionesFactura.Location = new System.Drawing.Point(602, 131);
            txtRetencionesFactura.Name = "txtRetencionesFactura";
            txtRetencionesFactura.Size = new System.Drawing.Size(95, 20);
            txtRetencionesFactura.TabIndex = 10075;
            txtRetencionesFactura.TabStop = false;
            txtRetencionesFactura.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lblReembolsoPrevisto
            // 
            lblReembolsoPrevisto.AutoSize = true;
            lblReembolsoPrevisto.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblReembolsoPrevisto.Location = new System.Drawing.Point(705, 134);
            lblReembolsoPrevisto.Name = "lblReembolsoPrevisto";
            lblReembolsoPrevisto.Size = new System.Drawing.Size(105, 12);
            lblReembolsoPrevisto.TabIndex = 10076;
            lblReembolsoPrevisto.Text = "REEMBOLSO PREVISTO";
            // 
            // txtReembolsoPrevisto
            // 
            txtReembolsoPrevisto.Enabled = false;
            txtReembolsoPrevisto.Location = new System.Drawing.Point(815, 131);
            txtReembolsoPrevisto.Name = "txtReembolsoPrevisto";
            txtReembolsoPrevisto.Size = new System.Drawing.Size(128, 20);
            txtReembolsoPrevisto.TabIndex = 10077;
            txtReembolsoPrevisto.TabStop = false;
            txtReembolsoPrevisto.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtValor5
            // 
            txtValor5.Enabled = false;
            txtValor5.Location = new System.Drawing.Point(1049, 106);
            txtValor5.Name = "txtValor5";
            txtValor5.Size = new System.Drawing.Size(92, 20);
            txtValor5.TabIndex = 10058;
            txtValor5.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            txtValor5.Click += new System.EventHandler(this.txtTodos_Enter);
            txtValor5.Enter += new System.EventHandler(this.txtTodos_Enter);
            txtValor5.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            txtValor5.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // label42
            // 
            label42.AutoSize = true;
            label42.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label42.Location = new System.Drawing.Point(1009, 109);
            label42.Name = "label42";
            label42.Size = new System.Drawing.Size(38, 12);
            label42.TabIndex = 10059;
            label42.Text = "VALOR";
            // 
            // txtConcepto5
            // 
            txtConcepto5.Location = new System.Drawing.Point(619, 106);
            txtConcepto5.Name = "txtConcepto5";
            txtConcepto5.Size = new System.Drawing.Size(384, 20);
            txtConcepto5.TabIndex = 10049;
            txtConcepto5.Click += new System.EventHandler(this.txtTodos_Enter);
            txtConcepto5.Enter += new System.EventHandler(this.txtTodos_Enter);
            txtConcepto5.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // label46
            // 
            label46.AutoSize = true;
            label46.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label46.Location = new System.Drawing.Point(560, 109);
            label46.Name = "label46";
            label46.Size = new System.Drawing.Size(57, 12);
            label46.TabIndex = 10051;
            label46.Text = "CONCEPTO";
            // 
            // btnBorrarProducto5
            // 
            btnBorrarProducto5.Enabled = false;
            btnBorrarProducto5.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            btnBorrarProducto5.Image = Properties.Resources.icoDelete16X16;
            btnBorrarProducto5.Location = new System.Drawing.Point(399, 105);
            btnBorrarProducto5.Name = "btnBorrarProducto5";
            btnBorrarProducto5.Size = new System.Drawing.Size(30, 22);
            btnBorrarProducto5.TabIndex = 10057;
            btnBorrarProducto5.UseVisualStyleBackColor = true;
            btnBorrarProducto5.Click += new System.EventHandler(this.btnBorrarProducto5_Click);
            // 
            // btnBuscarProducto5
            // 
            btnBuscarProducto5.Enabled = false;
            btnBuscarProducto5.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            btnBuscarProducto5.Image = Properties.Resources.icoBuscar16x16;
            btnBuscarProducto5.Location = new System.Drawing.Point(370, 105);
            btnBuscarProducto5.Name = "btnBuscarProducto5";
            btnBuscarProducto5.Size = new System.Drawing.Size(30, 22);
            btnBuscarProducto5.TabIndex = 10054;
            btnBuscarProducto5.UseVisualStyleBackColor = true;
            btnBuscarProducto5.Click += new System.EventHandler(this.btnBuscarProducto5_Click);
            // 
            // ddlProductos5
            // 
            ddlProductos5.DisplayMember = "Nombre";
            ddlProductos5.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            ddlProductos5.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ddlProductos5.FormattingEnabled = true;
            ddlProductos5.Location = new System.Drawing.Point(195, 106);
            ddlProductos5.Name = "ddlProductos5";
            ddlProductos5.Size = new System.Drawing.Size(174, 20);
            ddlProductos5.TabIndex = 10055;
            ddlProductos5.ValueMember = "Id";
            // 
            // label47
            // 
            label47.AutoSize = true;
            label47.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label47.Location = new System.Drawing.Point(133, 110);
            label47.Name = "label47";
            label47.Size = new System.Drawing.Size(58, 12);
            label47.TabIndex = 10056;
            label47.Text = "PRODUCTO";
            // 
            // label48
            // 
            label48.AutoSize = true;
            label48.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label48.Location = new System.Drawing.Point(1, 110);
            label48.Name = "label48";
            label48.Size = new System.Drawing.Size(102, 12);
            label48.TabIndex = 10052;
            label48.Text = "5. MOD. INVENTARIO";
            // 
            // txtValor4
            // 
            txtValor4.Enabled = false;
            txtValor4.Location = new System.Drawing.Point(1049, 81);
            txtValor4.Name = "txtValor4";
            txtValor4.Size = new System.Drawing.Size(92, 20);
            txtValor4.TabIndex = 10046;
            txtValor4.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            txtValor4.Click += new System.EventHandler(this.txtTodos_Enter);
            txtValor4.Enter += new System.EventHandler(this.txtTodos_Enter);
            txtValor4.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            txtValor4.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // label17
            // 
            label17.AutoSize = true;
            label17.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label17.Location = new System.Drawing.Point(1009, 84);
            label17.Name = "label17";
            label17.Size = new System.Drawing.Size(38, 12);
            label17.TabIndex = 10047;
            label17.Text = "VALOR";
            // 
            // txtConcepto4
            // 
            txtConcepto4.Location = new System.Drawing.Point(619, 81);
            txtConcepto4.Name = "txtConcepto4";
            txtConcepto4.Size = new System.Drawing.Size(384, 20);
            txtConcepto4.TabIndex = 10037;
            txtConcepto4.Click += new System.EventHandler(this.txtTodos_Enter);
            txtConcepto4.Enter += new System.EventHandler(this.txtTodos_Enter);
            txtConcepto4.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // label18
            // 
            label18.AutoSize = true;
            label18.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label18.Location = new System.Drawing.Point(560, 84);
            label18.Name = "label18";
            label18.Size = new System.Drawing.Size(57, 12);
            label18.TabIndex = 10039;
            label18.Text = "CONCEPTO";
            // 
            // btnBorrarProducto4
            // 
            btnBorrarProducto4.Enabled = false;
            btnBorrarProducto4.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            btnBorrarProducto4.Image = Properties.Resources.icoDelete16X16;
            btnBorrarProducto4.Location = new System.Drawing.Point(399, 80);
            btnBorrarProducto4.Name = "btnBorrarProducto4";
            btnBorrarProducto4.Size = new System.Drawing.Size(30, 22);
            btnBorrarProducto4.TabIndex = 10045;
            btnBorrarProducto4.UseVisualStyleBackColor = true;
            btnBorrarProducto4.Click += new System.EventHandler(this.btnBorrarProducto4_Click);
            // 
            // btnBuscarProducto4
            // 
            btnBuscarProducto4.Enabled = false;
            btnBuscarProducto4.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            btnBuscarProducto4.Image = Properties.Resources.icoBuscar16x16;
            btnBuscarProducto4.Location = new System.Drawing.Point(370, 80);
            btnBuscarProducto4.Name = "btnBuscarProducto4";
            btnBuscarProducto4.Size = new System.Drawing.Size(30, 22);
            btnBuscarProducto4.TabIndex = 10042;
            btnBuscarProducto4.UseVisualStyleBackColor = true;
            btnBuscarProducto4.Click += new System.EventHandler(this.btnBuscarProducto4_Click);
            // 
            // ddlProductos4
            // 
            ddlProductos4.DisplayMember = "Nombre";
            ddlProductos4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            ddlProductos4.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ddlProductos4.FormattingEnabled = true;
            ddlProductos4.Location = new System.Drawing.Point(195, 81);
            ddlProductos4.Name = "ddlProductos4";
            ddlProductos4.Size = new System.Drawing.Size(174, 20);
            ddlProductos4.TabIndex = 10043;
            ddlProductos4.ValueMember = "Id";
            // 
            // label19
            // 
            label19.AutoSize = true;
            label19.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label19.Location = new System.Drawing.Point(133, 85);
            label19.Name = "label19";
            label19.Size = new System.Drawing.Size(58, 12);
            label19.TabIndex = 10044;
            label19.Text = "PRODUCTO";
            // 
            // label29
            // 
            label29.AutoSize = true;
            label29.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label29.Location = new System.Drawing.Point(1, 85);
            label29.Name = "label29";
            label29.Size = new System.Drawing.Size(102, 12);
            label29.TabIndex = 10040;
            label29.Text = "4. MOD. INVENTARIO";
            // 
            // txtValor3
            // 
            txtValor3.Enabled = false;
            txtValor3.Location = new System.Drawing.Point(1049, 55);
            txtValor3.Name = "txtValor3";
            txtValor3.Size = new System.Drawing.Size(92, 20);
            txtValor3.TabIndex = 10034;
            txtValor3.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            txtValor3.Click += new System.EventHandler(this.txtTodos_Enter);
            txtValor3.Enter += new System.EventHandler(this.txtTodos_Enter);
            txtValor3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            txtValor3.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // label13
            // 
            label13.AutoSize = true;
            label13.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label13.Location = new System.Drawing.Point(1009, 58);
            label13.Name = "label13";
            label13.Size = new System.Drawing.Size(38, 12);
            label13.TabIndex = 10035;
            label13.Text = "VALOR";
            // 
            // txtConcepto3
            // 
            txtConcepto3.Location = new System.Drawing.Point(619, 55);
            txtConcepto3.Name = "txtConcepto3";
            txtConcepto3.Size = new System.Drawing.Size(384, 20);
            txtConcepto3.TabIndex = 10025;
            txtConcepto3.Click += new System.EventHandler(this.txtTodos_Enter);
            txtConcepto3.Enter += new System.EventHandler(this.txtTodos_Enter);
            txtConcepto3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // label14
            // 
            label14.AutoSize = true;
            label14.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label14.Location = new System.Drawing.Point(560, 58);
            label14.Name = "label14";
            label14.Size = new System.Drawing.Size(57, 12);
            label14.TabIndex = 10027;
            label14.Text = "CONCEPTO";
            // 
            // btnBorrarProducto3
            // 
            btnBorrarProducto3.Enabled = false;
            btnBorrarProducto3.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            btnBorrarProducto3.Image = Properties.Resources.icoDelete16X16;
            btnBorrarProducto3.Location = new System.Drawing.Point(399, 54);
            btnBorrarProducto3.Name = "btnBorrarProducto3";
            btnBorrarProducto3.Size = new System.Drawing.Size(30, 22);
            btnBorrarProducto3.TabIndex = 10033;
            btnBorrarProducto3.UseVisualStyleBackColor = true;
            btnBorrarProducto3.Click += new System.EventHandler(this.btnBorrarProducto3_Click);
            // 
            // btnBuscarProducto3
            // 
            btnBuscarProducto3.Enabled = false;
            btnBuscarProducto3.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            btnBuscarProducto3.Image = Properties.Resources.icoBuscar16x16;
            btnBuscarProducto3.Location = new System.Drawing.Point(370, 54);
            btnBuscarProducto3.Name = "btnBuscarProducto3";
            btnBuscarProducto3.Size = new System.Drawing.Size(30, 22);
            btnBuscarProducto3.TabIndex = 10030;
            btnBuscarProducto3.UseVisualStyleBackColor = true;
            btnBuscarProducto3.Click += new System.EventHandler(this.btnBuscarProducto3_Click);
            // 
            // ddlProductos3
            // 
            ddlProductos3.DisplayMember = "Nombre";
            ddlProductos3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            ddlProductos3.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ddlProductos3.FormattingEnabled = true;
            ddlProductos3.Location = new System.Drawing.Point(195, 55);
            ddlProductos3.Name = "ddlProductos3";
            ddlProductos3.Size = new System.Drawing.Size(174, 20);
            ddlProductos3.TabIndex = 10031;
            ddlProductos3.ValueMember = "Id";
            // 
            // label15
            // 
            label15.AutoSize = true;
            label15.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label15.Location = new System.Drawing.Point(133, 59);
            label15.Name = "label15";
            label15.Size = new System.Drawing.Size(58, 12);
            label15.TabIndex = 10032;
            label15.Text = "PRODUCTO";
            // 
            // label16
            // 
            label16.AutoSize = true;
            label16.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label16.Location = new System.Drawing.Point(1, 59);
            label16.Name = "label16";
            label16.Size = new System.Drawing.Size(102, 12);
            label16.TabIndex = 10028;
            label16.Text = "3. MOD. INVENTARIO";
            // 
            // txtValor2
            // 
            txtValor2.Enabled = false;
            txtValor2.Location = new System.Drawing.Point(1049, 29);
            txtValor2.Name = "txtValor2";
            txtValor2.Size = new System.Drawing.Size(92, 20);
            txtValor2.TabIndex = 10022;
            txtValor2.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            txtValor2.Click += new System.EventHandler(this.txtTodos_Enter);
            txtValor2.Enter += new System.EventHandler(this.txtTodos_Enter);
            txtValor2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            txtValor2.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label6.Location = new System.Drawing.Point(1009, 32);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(38, 12);
            label6.TabIndex = 10023;
            label6.Text = "VALOR";
            // 
            // txtConcepto2
            // 
            txtConcepto2.Location = new System.Drawing.Point(619, 29);
            txtConcepto2.Name = "txtConcepto2";
            txtConcepto2.Size = new System.Drawing.Size(384, 20);
            txtConcepto2.TabIndex = 10013;
            txtConcepto2.Click += new System.EventHandler(this.txtTodos_Enter);
            txtConcepto2.Enter += new System.EventHandler(this.txtTodos_Enter);
            txtConcepto2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label7.Location = new System.Drawing.Point(560, 32);
            label7.Name = "label7";
            label7.Size = new System.Drawing.Size(57, 12);
            label7.TabIndex = 10015;
            label7.Text = "CONCEPTO";
            // 
            // btnBorrarProducto2
            // 
            btnBorrarProducto2.Enabled = false;
            btnBorrarProducto2.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            btnBorrarProducto2.Image = Properties.Resources.icoDelete16X16;
            btnBorrarProducto2.Location = new System.Drawing.Point(399, 28);
            btnBorrarProducto2.Name = "btnBorrarProducto2";
            btnBorrarProducto2.Size = new System.Drawing.Size(30, 22);
            btnBorrarProducto2.TabIndex = 10021;
            btnBorrarProducto2.UseVisualStyleBackColor = true;
            btnBorrarProducto2.Click += new System.EventHandler(this.btnBorrarProducto2_Click);
            // 
            // btnBuscarProducto2
            // 
            btnBuscarProducto2.Enabled = false;
            btnBuscarProducto2.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            btnBuscarProducto2.Image = Properties.Resources.icoBuscar16x16;
            btnBuscarProducto2.Location = new System.Drawing.Point(370, 28);
            btnBuscarProducto2.Name = "btnBuscarProducto2";
            btnBuscarProducto2.Size = new System.Drawing.Size(30, 22);
            btnBuscarProducto2.TabIndex = 10018;
            btnBuscarProducto2.UseVisualStyleBackColor = true;
            btnBuscarProducto2.Click += new System.EventHandler(this.btnBuscarProducto2_Click);
            // 
            // ddlProductos2
            // 
            ddlProductos2.DisplayMember = "Nombre";
            ddlProductos2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            ddlProductos2.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ddlProductos2.FormattingEnabled = true;
            ddlProductos2.Location = new System.Drawing.Point(195, 29);
            ddlProductos2.Name = "ddlProductos2";
            ddlProductos2.Size = new System.Drawing.Size(174, 20);
            ddlProductos2.TabIndex = 10019;
            ddlProductos2.ValueMember = "Id";
            // 
            // label10
            // 
            label10.AutoSize = true;
            label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label10.Location = new System.Drawing.Point(133, 33);
            label10.Name = "label10";
            label10.Size = new System.Drawing.Size(58, 12);
            label10.TabIndex = 10020;
            label10.Text = "PRODUCTO";
            // 
            // label12
            // 
            label12.AutoSize = true;
            label12.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label12.Location = new System.Drawing.Point(1, 33);
            label12.Name = "label12";
            label12.Size = new System.Drawing.Size(102, 12);
            label12.TabIndex = 10016;
            label12.Text = "2. MOD. INVENTARIO";
            // 
            // txtValor1
            // 
            txtValor1.Location = new System.Drawing.Point(1049, 3);
            txtValor1.Name = "txtValor1";
            txtValor1.Size = new System.Drawing.Size(92, 20);
            txtValor1.TabIndex = 10010;
            txtValor1.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            txtValor1.Click += new System.EventHandler(this.txtTodos_Enter);
            txtValor1.Enter += new System.EventHandler(this.txtTodos_Enter);
            txtValor1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            txtValor1.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label5.Location = new System.Drawing.Point(1009, 6);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(38, 12);
            label5.TabIndex = 10011;
            label5.Text = "VALOR";
            // 
            // txtConcepto1
            // 
            txtConcepto1.Location = new System.Drawing.Point(619, 3);
            txtConcepto1.Name = "txtConcepto1";
            txtConcepto1.Size = new System.Drawing.Size(384, 20);
            txtConcepto1.TabIndex = 10003;
            txtConcepto1.Click += new System.EventHandler(this.txtTodos_Enter);
            txtConcepto1.Enter += new System.EventHandler(this.txtTodos_Enter);
            txtConcepto1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label4.Location = new System.Drawing.Point(560, 6);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(57, 12);
            label4.TabIndex = 10004;
            label4.Text = "CONCEPTO";
            // 
            // btnBuscarProducto1
            // 
            btnBuscarProducto1.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            btnBuscarProducto1.Image = Properties.Resources.icoBuscar16x16;
            btnBuscarProducto1.Location = new System.Drawing.Point(370, 2);
            btnBuscarProducto1.Name = "btnBuscarProducto1";
            btnBuscarProducto1.Size = new System.Drawing.Size(30, 22);
            btnBuscarProducto1.TabIndex = 10006;
            btnBuscarProducto1.UseVisualStyleBackColor = true;
            btnBuscarProducto1.Click += new System.EventHandler(this.btnBuscarProducto1_Click);
            // 
            // ddlProductos1
            // 
            ddlProductos1.DisplayMember = "Nombre";
            ddlProductos1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            ddlProductos1.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ddlProductos1.FormattingEnabled = true;
            ddlProductos1.Location = new System.Drawing.Point(195, 3);
            ddlProductos1.Name = "ddlProductos1";
            ddlProductos1.Size = new System.Drawing.Size(174, 20);
            ddlProductos1.TabIndex = 10007;
            ddlProductos1.ValueMember = "Id";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label3.Location = new System.Drawing.Point(133, 7);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(58, 12);
            label3.TabIndex = 10008;
            label3.Text = "PRODUCTO";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label2.Location = new System.Drawing.Point(1, 7);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(102, 12);
            label2.TabIndex = 10004;
            label2.Text = "1. MOD. INVENTARIO";
            // 
            // hidIdFacturasVentaDetalle1
            // 
            hidIdFacturasVentaDetalle1.Enabled = false;
            hidIdFacturasVentaDetalle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            hidIdFacturasVentaDetalle1.Location = new System.Drawing.Point(1, 27);
            hidIdFacturasVentaDetalle1.Name = "hidIdFacturasVentaDetalle1";
            hidIdFacturasVentaDetalle1.Size = new System.Drawing.Size(10, 29);
            hidIdFacturasVentaDetalle1.TabIndex = 62;
            hidIdFacturasVentaDetalle1.Visible = false;
            // 
            // btnGuardar
            // 
            btnGuardar.Location = new System.Drawing.Point(499, 302);
            btnGuardar.Name = "btnGuardar";
            btnGuardar.Size = new System.Drawing.Size(187, 29);
            btnGuardar.TabIndex = 61;
            btnGuardar.Text = "&GUARDAR E IMPRIMIR";
            btnGuardar.UseVisualStyleBackColor = true;
            btnGuardar.Click += new System.EventHandler(this.btnGuardar_Click);
            btnGuardar.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // rpvUnDataSetFacturasVenta
            // 
            rpvUnDataSetFacturasVenta.DocumentMapWidth = 8;
            rpvUnDataSetFacturasVenta.Enabled = false;
            reportDataSource1.Name = "DataSet1";
            reportDataSource1.Value = null;
            rpvUnDataSetFacturasVenta.LocalReport.DataSources.Add(reportDataSource1);
            rpvUnDataSetFacturasVenta.LocalReport.ReportEmbeddedResource = "FacturacionWindows.Reportes.FacturaVentaGalraLio.rdlc";
            rpvUnDataSetFacturasVenta.Location = new System.Drawing.Point(543, 24);
            rpvUnDataSetFacturasVenta.Name = "rpvUnDataSetFacturasVenta";
            rpvUnDataSetFacturasVenta.Size = new System.Drawing.Size(14, 27);
            rpvUnDataSetFacturasVenta.TabIndex = 70;
            rpvUnDataSetFacturasVenta.Visible = false;
            rpvUnDataSetFacturasVenta.RenderingComplete += new Microsoft.Reporting.WinForms.RenderingCompleteEventHandler(this.rpvUnDataSet_RenderingComplete);
            // 
            // panel3
            // 
            panel3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            panel3.Controls.Add(label11);
            panel3.Location = new System.Drawing.Point(17, 94);
            panel3.Name = "panel3";
            panel3.Size = new System.Drawing.Size(1150, 13);
            panel3.TabIndex = 57;
            // 
            // label11
            // 
            label11.AutoSize = true;
            label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            label11.Location = new System.Drawing.Point(3, -1);
            label11.Name = "label11";
            label11.Size = new System.Drawing.Size(53, 12);
            label11.TabIndex = 1;
            label11.Text = "DETALLE";
            // 
            // pnlDatosCliente
            // 
            pnlDatosCliente.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pnlDatosCliente.Controls.Add(lblAbonadoFactura);
            pnlDatosCliente.Controls.Add(txtAbonadoFactura);
            pnlDatosCliente.Controls.Add(lblDevueltoFactura);
            pnlDatosCliente.Controls.Add(txtDevueltoFactura);
            pnlDatosCliente.Controls.Add(lblSaldoPendienteFactura);
            pnlDatosCliente.Controls.Add(txtSaldoPendienteFactura);
            pnlDatosCliente.Controls.Add(btnBuscarFacturasVenta);
            pnlDatosCliente.Controls.Add(ddlFacturasVenta);
            pnlDatosCliente.Controls.Add(txtFecha);
            pnlDatosCliente.Controls.Add(label45);
            pnlDatosCliente.Controls.Add(label43);
            pnlDatosCliente.Controls.Add(txtNumero);
            pnlDatosCliente.Controls.Add(label44);
            pnlDatosCliente.Controls.Add(btnBorrarFacturasVenta);
            pnlDatosCliente.Location = new System.Drawing.Point(17, 66);
            pnlDatosCliente.Name = "pnlDatosCliente";
            pnlDatosCliente.Size = new System.Drawing.Size(1150, 29);
            pnlDatosCliente.TabIndex = 73;
            // 
            // lblAbonadoFactura
            // 
            lblAbonadoFactura.AutoSize = true;
            lblAbonadoFactura.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblAbonadoFactura.Location = new System.Drawing.Point(552, 6);
            lblAbonadoFactura.Name = "lblAbonadoFactura";
            lblAbonadoFactura.Size = new System.Drawing.Size(50, 12);
            lblAbonadoFactura.TabIndex = 10070;
            lblAbonadoFactura.Text = "ABONADO";
            // 
            // txtAbonadoFactura
            // 
            txtAbonadoFactura.Enabled = false;
            txtAbonadoFactura.Location = new System.Drawing.Point(599, 3);
            txtAbonadoFactura.Name = "txtAbonadoFactura";
            txtAbonadoFactura.Size = new System.Drawing.Size(95, 20);
            txtAbonadoFactura.TabIndex = 10071;
            txtAbonadoFactura.TabStop = false;
            txtAbonadoFactura.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lblDevueltoFactura
            // 
            lblDevueltoFactura.AutoSize = true;
            lblDevueltoFactura.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblDevueltoFactura.Location = new System.Drawing.Point(702, 6);
            lblDevueltoFactura.Name = "lblDevueltoFactura";
            lblDevueltoFactura.Size = new System.Drawing.Size(50, 12);
            lblDevueltoFactura.TabIndex = 10078;
            lblDevueltoFactura.Text = "DEVUELTO";
            // 
            // txtDevueltoFactura
            // 
            txtDevueltoFactura.Enabled = false;
            txtDevueltoFactura.Location = new System.Drawing.Point(755, 3);
            txtDevueltoFactura.Name = "txtDevueltoFactura";
            txtDevueltoFactura.Size = new System.Drawing.Size(95, 20);
            txtDevueltoFactura.TabIndex = 10079;
            txtDevueltoFactura.TabStop = false;
            txtDevueltoFactura.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lblSaldoPendienteFactura
            // 
            lblSaldoPendienteFactura.AutoSize = true;
            lblSaldoPendienteFactura.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblSaldoPendienteFactura.Location = new System.Drawing.Point(858, 6);
            lblSaldoPendienteFactura.Name = "lblSaldoPendienteFactura";
            lblSaldoPendienteFactura.Size = new System.Drawing.Size(88, 12);
            lblSaldoPendienteFactura.TabIndex = 10072;
            lblSaldoPendienteFactura.Text = "SALDO PENDIENTE";
            // 
            // txtSaldoPendienteFactura
            // 
            txtSaldoPendienteFactura.Enabled = false;
            txtSaldoPendienteFactura.Location = new System.Drawing.Point(952, 3);
            txtSaldoPendienteFactura.Name = "txtSaldoPendienteFactura";
            txtSaldoPendienteFactura.Size = new System.Drawing.Size(95, 20);
            txtSaldoPendienteFactura.TabIndex = 10073;
            txtSaldoPendienteFactura.TabStop = false;
            txtSaldoPendienteFactura.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // btnBuscarFacturasVenta
            // 
            btnBuscarFacturasVenta.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            btnBuscarFacturasVenta.Image = Properties.Resources.icoBuscar16x16;
            btnBuscarFacturasVenta.Location = new System.Drawing.Point(481, 2);
            btnBuscarFacturasVenta.Name = "btnBuscarFacturasVenta";
            btnBuscarFacturasVenta.Size = new System.Drawing.Size(30, 22);
            btnBuscarFacturasVenta.TabIndex = 10064;
            btnBuscarFacturasVenta.UseVisualStyleBackColor = true;
            btnBuscarFacturasVenta.Click += new System.EventHandler(this.btnBuscarFacturasVenta_Click);
            // 
            // ddlFacturasVenta
            // 
            ddlFacturasVenta.DisplayMember = "NumeroListado";
            ddlFacturasVenta.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            ddlFacturasVenta.Enabled = false;
            ddlFacturasVenta.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ddlFacturasVenta.FormattingEnabled = true;
            ddlFacturasVenta.Location = new System.Drawing.Point(351, 3);
            ddlFacturasVenta.Name = "ddlFacturasVenta";
            ddlFacturasVenta.Size = new System.Drawing.Size(128, 20);
            ddlFacturasVenta.TabIndex = 10002;
            ddlFacturasVenta.ValueMember = "Id";
            // 
            // txtFecha
            // 
            txtFecha.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            txtFecha.Location = new System.Drawing.Point(182, 3);
            txtFecha.Name = "txtFecha";
            txtFecha.Size = new System.Drawing.Size(100, 20);
            txtFecha.TabIndex = 20;
            // 
            // label45
            // 
            label45.AutoSize = true;
            label45.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label45.Location = new System.Drawing.Point(302, 6);
            label45.Name = "label45";
            label45.Size = new System.Drawing.Size(48, 12);
            label45.TabIndex = 10001;
            label45.Text = "F. VENTA";
            // 
            // label43
            // 
            label43.AutoSize = true;
            label43.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label43.Location = new System.Drawing.Point(142, 6);
            label43.Name = "label43";
            label43.Size = new System.Drawing.Size(38, 12);
            label43.TabIndex = 22;
            label43.Text = "FECHA";
            // 
            // txtNumero
            // 
            txtNumero.Enabled = false;
            txtNumero.Location = new System.Drawing.Point(51, 3);
            txtNumero.Name = "txtNumero";
            txtNumero.Size = new System.Drawing.Size(78, 20);
            txtNumero.TabIndex = 19;
            // 
            // label44
            // 
            label44.AutoSize = true;
            label44.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label44.Location = new System.Drawing.Point(1, 6);
            label44.Name = "label44";
            label44.Size = new System.Drawing.Size(48, 12);
            label44.TabIndex = 21;
            label44.Text = "NÚMERO";
            // 
            // btnBorrarFacturasVenta
            // 
            btnBorrarFacturasVenta.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            btnBorrarFacturasVenta.Image = Properties.Resources.icoDelete16X16;
            btnBorrarFacturasVenta.Location = new System.Drawing.Point(510, 2);
            btnBorrarFacturasVenta.Name = "btnBorrarFacturasVenta";
            btnBorrarFacturasVenta.Size = new System.Drawing.Size(30, 22);
            btnBorrarFacturasVenta.TabIndex = 10009;
            btnBorrarFacturasVenta.UseVisualStyleBackColor = true;
            btnBorrarFacturasVenta.Click += new System.EventHandler(this.btnBorrarFacturasVenta_Click);
            // 
            // rpvDosDataSetFacturasVentaApartado
            // 
            rpvDosDataSetFacturasVentaApartado.DocumentMapWidth = 8;
            rpvDosDataSetFacturasVentaApartado.Enabled = false;
            reportDataSource2.Name = "DataSet1";
            reportDataSource2.Value = null;
            reportDataSource3.Name = "DataSet2";
            reportDataSource3.Value = null;
            rpvDosDataSetFacturasVentaApartado.LocalReport.DataSources.Add(reportDataSource2);
            rpvDosDataSetFacturasVentaApartado.LocalReport.DataSources.Add(reportDataSource3);
            rpvDosDataSetFacturasVentaApartado.LocalReport.ReportEmbeddedResource = "FacturacionWindows.Reportes.ApartadoGalraLio.rdlc";
            rpvDosDataSetFacturasVentaApartado.Location = new System.Drawing.Point(563, 24);
            rpvDosDataSetFacturasVentaApartado.Name = "rpvDosDataSetFacturasVentaApartado";
            rpvDosDataSetFacturasVentaApartado.Size = new System.Drawing.Size(13, 27);
            rpvDosDataSetFacturasVentaApartado.TabIndex = 74;
            rpvDosDataSetFacturasVentaApartado.Visible = false;
            rpvDosDataSetFacturasVentaApartado.RenderingComplete += new Microsoft.Reporting.WinForms.RenderingCompleteEventHandler(this.rpvDosDataSet_RenderingComplete);
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            label1.ForeColor = System.Drawing.Color.Blue;
            label1.Location = new System.Drawing.Point(12, 27);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(332, 25);
            label1.TabIndex = 79;
            label1.Text = "Ingresar &Devolucion/Nota Crédito";
            // 
            // panel9
            // 
            panel9.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            panel9.Controls.Add(label8);
            panel9.Location = new System.Drawing.Point(17, 54);
            panel9.Name = "panel9";
            panel9.Size = new System.Drawing.Size(1150, 13);
            panel9.TabIndex = 56;
            // 
            // label8
            // 
            label8.AutoSize = true;
            label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            label8.Location = new System.Drawing.Point(2, -1);
            label8.Name = "label8";
            label8.Size = new System.Drawing.Size(170, 12);
            label8.TabIndex = 1;
            label8.Text = "NOTA CRÉDITO / DEVOLUCIÓN";
            // 
            // ddlEmpleadosElaboro
            // 
            ddlEmpleadosElaboro.DisplayMember = "NombreCompleto";
            ddlEmpleadosElaboro.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            ddlEmpleadosElaboro.Enabled = false;
            ddlEmpleadosElaboro.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ddlEmpleadosElaboro.FormattingEnabled = true;
            ddlEmpleadosElaboro.Location = new System.Drawing.Point(67, 3);
            ddlEmpleadosElaboro.Name = "ddlEmpleadosElaboro";
            ddlEmpleadosElaboro.Size = new System.Drawing.Size(155, 20);
            ddlEmpleadosElaboro.TabIndex = 80;
            ddlEmpleadosElaboro.ValueMember = "Id";
            // 
            // label56
            // 
            label56.AutoSize = true;
            label56.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label56.Location = new System.Drawing.Point(1, 7);
            label56.Name = "label56";
            label56.Size = new System.Drawing.Size(64, 12);
            label56.TabIndex = 79;
            label56.Text = "ELABORADO";
            // 
            // panel1
            // 
            panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            panel1.Controls.Add(btnBorrarEmpleadosContabilizo);
            panel1.Controls.Add(btnBuscarEmpleadosContabilizo);
            panel1.Controls.Add(ddlEmpleadosContabilizo);
            panel1.Controls.Add(label59);
            panel1.Controls.Add(btnBorrarEmpleadosAprobo);
            panel1.Controls.Add(btnBuscarEmpleadosAprobo);
            panel1.Controls.Add(ddlEmpleadosAprobo);
            panel1.Controls.Add(label58);
            panel1.Controls.Add(btnBorrarEmpleadosReviso);
            panel1.Controls.Add(ddlEmpleadosElaboro);
            panel1.Controls.Add(btnBuscarEmpleadosReviso);
            panel1.Controls.Add(btnBuscarEmpleadosElaboro);
            panel1.Controls.Add(ddlEmpleadosReviso);
            panel1.Controls.Add(label57);
            panel1.Controls.Add(label56);
            panel1.Location = new System.Drawing.Point(17, 272);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(1150, 29);
            panel1.TabIndex = 59;
            // 
            // btnBorrarEmpleadosContabilizo
            // 
            btnBorrarEmpleadosContabilizo.Enabled = false;
            btnBorrarEmpleadosContabilizo.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            btnBorrarEmpleadosContabilizo.Image = Properties.Resources.icoDelete16X16;
            btnBorrarEmpleadosContabilizo.Location = new System.Drawing.Point(1115, 2);
            btnBorrarEmpleadosContabilizo.Name = "btnBorrarEmpleadosContabilizo";
            btnBorrarEmpleadosContabilizo.Size = new System.Drawing.Size(30, 22);
            btnBorrarEmpleadosContabilizo.TabIndex = 10075;
            btnBorrarEmpleadosContabilizo.UseVisualStyleBackColor = true;
            btnBorrarEmpleadosContabilizo.Click += new System.EventHandler(this.btnBorrarEmpleadosContabilizo_Click);
            // 
            // btnBuscarEmpleadosContabilizo
            // 
            btnBuscarEmpleadosContabilizo.Enabled = false;
            btnBuscarEmpleadosContabilizo.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            btnBuscarEmpleadosContabilizo.Image = Properties.Resources.icoBuscar16x16;
            btnBuscarEmpleadosContabilizo.Location = new System.Drawing.Point(1086, 2);
            btnBuscarEmpleadosContabilizo.Name = "btnBuscarEmpleadosContabilizo";
            btnBuscarEmpleadosContabilizo.Size = new System.Drawing.Size(30, 22);
            btnBuscarEmpleadosContabilizo.TabIndex = 10072;
            btnBuscarEmpleadosContabilizo.UseVisualStyleBackColor = true;
            btnBuscarEmpleadosContabilizo.Click += new System.EventHandler(this.btnBuscarEmpleadosContabilizo_Click);
            // 
            // ddlEmpleadosContabilizo
            // 
            ddlEmpleadosContabilizo.DisplayMember = "NombreCompleto";
            ddlEmpleadosContabilizo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            ddlEmpleadosContabilizo.Enabled = false;
            ddlEmpleadosContabilizo.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ddlEmpleadosContabilizo.FormattingEnabled = true;
            ddlEmpleadosContabilizo.Location = new System.Drawing.Point(931, 3);
            ddlEmpleadosContabilizo.Name = "ddlEmpleadosContabilizo";
            ddlEmpleadosContabilizo.Size = new System.Drawing.Size(155, 20);
            ddlEmpleadosContabilizo.TabIndex = 10073;
            ddlEmpleadosContabilizo.ValueMember = "Id";
            // 
            // label59
            // 
            label59.AutoSize = true;
            label59.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label59.Location = new System.Drawing.Point(848, 7);
            label59.Name = "label59";
            label59.Size = new System.Drawing.Size(82, 12);
            label59.TabIndex = 10074;
            label59.Text = "CONTABILIZADO";
            // 
            // btnBorrarEmpleadosAprobo
            // 
            btnBorrarEmpleadosAprobo.Enabled = false;
            btnBorrarEmpleadosAprobo.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            btnBorrarEmpleadosAprobo.Image = Properties.Resources.icoDelete16X16;
            btnBorrarEmpleadosAprobo.Location = new System.Drawing.Point(803, 2);
            btnBorrarEmpleadosAprobo.Name = "btnBorrarEmpleadosAprobo";
            btnBorrarEmpleadosAprobo.Size = new System.Drawing.Size(30, 22);
            btnBorrarEmpleadosAprobo.TabIndex = 10071;
            btnBorrarEmpleadosAprobo.UseVisualStyleBackColor = true;
            btnBorrarEmpleadosAprobo.Click += new System.EventHandler(this.btnBorrarEmpleadosAprobo_Click);
            // 
            // btnBuscarEmpleadosAprobo
            // 
            btnBuscarEmpleadosAprobo.Enabled = false;
            btnBuscarEmpleadosAprobo.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            btnBuscarEmpleadosAprobo.Image = Properties.Resources.icoBuscar16x16;
            btnBuscarEmpleadosAprobo.Location = new System.Drawing.Point(774, 2);
            btnBuscarEmpleadosAprobo.Name = "btnBuscarEmpleadosAprobo";
            btnBuscarEmpleadosAprobo.Size = new System.Drawing.Size(30, 22);
            btnBuscarEmpleadosAprobo.TabIndex = 10068;
            btnBuscarEmpleadosAprobo.UseVisualStyleBackColor = true;
            btnBuscarEmpleadosAprobo.Click += new System.EventHandler(this.btnBuscarEmpleadosAprobo_Click);
            // 
            // ddlEmpleadosAprobo
            // 
            ddlEmpleadosAprobo.DisplayMember = "NombreCompleto";
            ddlEmpleadosAprobo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            ddlEmpleadosAprobo.Enabled = false;
            ddlEmpleadosAprobo.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ddlEmpleadosAprobo.FormattingEnabled = true;
            ddlEmpleadosAprobo.Location = new System.Drawing.Point(619, 3);
            ddlEmpleadosAprobo.Name = "ddlEmpleadosAprobo";
            ddlEmpleadosAprobo.Size = new System.Drawing.Size(155, 20);
            ddlEmpleadosAprobo.TabIndex = 10069;
            ddlEmpleadosAprobo.ValueMember = "Id";
            // 
            // label58
            // 
            label58.AutoSize = true;
            label58.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label58.Location = new System.Drawing.Point(558, 7);
            label58.Name = "label58";
            label58.Size = new System.Drawing.Size(59, 12);
            label58.TabIndex = 10070;
            label58.Text = "APROBADO";
            // 
            // btnBorrarEmpleadosReviso
            // 
            btnBorrarEmpleadosReviso.Enabled = false;
            btnBorrarEmpleadosReviso.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            btnBorrarEmpleadosReviso.Image = Properties.Resources.icoDelete16X16;
            btnBorrarEmpleadosReviso.Location = new System.Drawing.Point(508, 2);
            btnBorrarEmpleadosReviso.Name = "btnBorrarEmpleadosReviso";
            btnBorrarEmpleadosReviso.Size = new System.Drawing.Size(31, 22);
            btnBorrarEmpleadosReviso.TabIndex = 10067;
            btnBorrarEmpleadosReviso.UseVisualStyleBackColor = true;
            btnBorrarEmpleadosReviso.Click += new System.EventHandler(this.btnBorrarEmpleadosReviso_Click);
            // 
            // btnBuscarEmpleadosReviso
            // 
            btnBuscarEmpleadosReviso.Enabled = false;
            btnBuscarEmpleadosReviso.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            btnBuscarEmpleadosReviso.Image = Properties.Resources.icoBuscar16x16;
            btnBuscarEmpleadosReviso.Location = new System.Drawing.Point(478, 2);
            btnBuscarEmpleadosReviso.Name = "btnBuscarEmpleadosReviso";
            btnBuscarEmpleadosReviso.Size = new System.Drawing.Size(31, 22);
            btnBuscarEmpleadosReviso.TabIndex = 10064;
            btnBuscarEmpleadosReviso.UseVisualStyleBackColor = true;
            btnBuscarEmpleadosReviso.Click += new System.EventHandler(this.btnBuscarEmpleadosReviso_Click);
            // 
            // btnBuscarEmpleadosElaboro
            // 
            btnBuscarEmpleadosElaboro.Enabled = false;
            btnBuscarEmpleadosElaboro.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            btnBuscarEmpleadosElaboro.Image = Properties.Resources.icoBuscar16x16;
            btnBuscarEmpleadosElaboro.Location = new System.Drawing.Point(222, 2);
            btnBuscarEmpleadosElaboro.Name = "btnBuscarEmpleadosElaboro";
            btnBuscarEmpleadosElaboro.Size = new System.Drawing.Size(30, 22);
            btnBuscarEmpleadosElaboro.TabIndex = 10064;
            btnBuscarEmpleadosElaboro.UseVisualStyleBackColor = true;
            btnBuscarEmpleadosElaboro.Click += new System.EventHandler(this.btnBuscarEmpleadosElaboro_Click);
            // 
            // ddlEmpleadosReviso
            // 
            ddlEmpleadosReviso.DisplayMember = "NombreCompleto";
            ddlEmpleadosReviso.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            ddlEmpleadosReviso.Enabled = false;
            ddlEmpleadosReviso.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ddlEmpleadosReviso.FormattingEnabled = true;
            ddlEmpleadosReviso.Location = new System.Drawing.Point(323, 3);
            ddlEmpleadosReviso.Name = "ddlEmpleadosReviso";
            ddlEmpleadosReviso.Size = new System.Drawing.Size(155, 20);
            ddlEmpleadosReviso.TabIndex = 10065;
            ddlEmpleadosReviso.ValueMember = "Id";
            // 
            // label57
            // 
            label57.AutoSize = true;
            label57.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label57.Location = new System.Drawing.Point(267, 7);
            label57.Name = "label57";
            label57.Size = new System.Drawing.Size(55, 12);
            label57.TabIndex = 10066;
            label57.Text = "REVISADO";
            // 
            // hidIdFacturasVentaDetalle2
            // 
            hidIdFacturasVentaDetalle2.Enabled = false;
            hidIdFacturasVentaDetalle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            hidIdFacturasVentaDetalle2.Location = new System.Drawing.Point(0, 54);
            hidIdFacturasVentaDetalle2.Name = "hidIdFacturasVentaDetalle2";
            hidIdFacturasVentaDetalle2.Size = new System.Drawing.Size(10, 29);
            hidIdFacturasVentaDetalle2.TabIndex = 80;
            hidIdFacturasVentaDetalle2.Visible = false;
            // 
            // hidIdFacturasVentaDetalle3
            // 
            hidIdFacturasVentaDetalle3.Enabled = false;
            hidIdFacturasVentaDetalle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            hidIdFacturasVentaDetalle3.Location = new System.Drawing.Point(2, 82);
            hidIdFacturasVentaDetalle3.Name = "hidIdFacturasVentaDetalle3";
            hidIdFacturasVentaDetalle3.Size = new System.Drawing.Size(10, 29);
            hidIdFacturasVentaDetalle3.TabIndex = 81;
            hidIdFacturasVentaDetalle3.Visible = false;
            // 
            // hidIdFacturasVentaDetalle4
            // 
            hidIdFacturasVentaDetalle4.Enabled = false;
            hidIdFacturasVentaDetalle4.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            hidIdFacturasVentaDetalle4.Location = new System.Drawing.Point(0, 117);
            hidIdFacturasVentaDetalle4.Name = "hidIdFacturasVentaDetalle4";
            hidIdFacturasVentaDetalle4.Size = new System.Drawing.Size(10, 29);
            hidIdFacturasVentaDetalle4.TabIndex = 82;
            hidIdFacturasVentaDetalle4.Visible = false;
            // 
            // hidIdFacturasVentaDetalle5
            // 
            hidIdFacturasVentaDetalle5.Enabled = false;
            hidIdFacturasVentaDetalle5.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            hidIdFacturasVentaDetalle5.Location = new System.Drawing.Point(0, 148);
            hidIdFacturasVentaDetalle5.Name = "hidIdFacturasVentaDetalle5";
            hidIdFacturasVentaDetalle5.Size = new System.Drawing.Size(10, 29);
            hidIdFacturasVentaDetalle5.TabIndex = 83;
            hidIdFacturasVentaDetalle5.Visible = false;
            // 
            // hidCantidad5
            // 
            hidCantidad5.Enabled = false;
            hidCantidad5.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            hidCantidad5.Location = new System.Drawing.Point(-1, 308);
            hidCantidad5.Name = "hidCantidad5";
            hidCantidad5.Size = new System.Drawing.Size(10, 29);
            hidCantidad5.TabIndex = 88;
            hidCantidad5.Visible = false;
            // 
            // hidCantidad4
            // 
            hidCantidad4.Enabled = false;
            hidCantidad4.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            hidCantidad4.Location = new System.Drawing.Point(-1, 277);
            hidCantidad4.Name = "hidCantidad4";
            hidCantidad4.Size = new System.Drawing.Size(10, 29);
            hidCantidad4.TabIndex = 87;
            hidCantidad4.Visible = false;
            // 
            // hidCantidad3
            // 
            hidCantidad3.Enabled = false;
            hidCantidad3.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            hidCantidad3.Location = new System.Drawing.Point(1, 242);
            hidCantidad3.Name = "hidCantidad3";
            hidCantidad3.Size = new System.Drawing.Size(10, 29);
            hidCantidad3.TabIndex = 86;
            hidCantidad3.Visible = false;
            // 
            // hidCantidad2
            // 
            hidCantidad2.Enabled = false;
            hidCantidad2.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            hidCantidad2.Location = new System.Drawing.Point(-1, 214);
            hidCantidad2.Name = "hidCantidad2";
            hidCantidad2.Size = new System.Drawing.Size(10, 29);
            hidCantidad2.TabIndex = 85;
            hidCantidad2.Visible = false;
            // 
            // hidCantidad1
            // 
            hidCantidad1.Enabled = false;
            hidCantidad1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            hidCantidad1.Location = new System.Drawing.Point(0, 187);
            hidCantidad1.Name = "hidCantidad1";
            hidCantidad1.Size = new System.Drawing.Size(10, 29);
            hidCantidad1.TabIndex = 84;
            hidCantidad1.Visible = false;
            // 
            // hidValor5
            // 
            hidValor5.Enabled = false;
            hidValor5.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            hidValor5.Location = new System.Drawing.Point(646, 23);
            hidValor5.Name = "hidValor5";
            hidValor5.Size = new System.Drawing.Size(10, 29);
            hidValor5.TabIndex = 93;
            hidValor5.Visible = false;
            // 
            // hidValor4
            // 
            hidValor4.Enabled = false;
            hidValor4.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            hidValor4.Location = new System.Drawing.Point(630, 23);
            hidValor4.Name = "hidValor4";
            hidValor4.Size = new System.Drawing.Size(10, 29);
            hidValor4.TabIndex = 92;
            hidValor4.Visible = false;
            // 
            // hidValor3
            // 
            hidValor3.Enabled = false;
            hidValor3.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            hidValor3.Location = new System.Drawing.Point(614, 23);
            hidValor3.Name = "hidValor3";
            hidValor3.Size = new System.Drawing.Size(10, 29);
            hidValor3.TabIndex = 91;
            hidValor3.Visible = false;
            // 
            // hidValor2
            // 
            hidValor2.Enabled = false;
            hidValor2.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            hidValor2.Location = new System.Drawing.Point(598, 23);
            hidValor2.Name = "hidValor2";
            hidValor2.Size = new System.Drawing.Size(10, 29);
            hidValor2.TabIndex = 90;
            hidValor2.Visible = false;
            // 
            // hidValor1
            // 
            hidValor1.Enabled = false;
            hidValor1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            hidValor1.Location = new System.Drawing.Point(582, 23);
            hidValor1.Name = "hidValor1";
            hidValor1.Size = new System.Drawing.Size(10, 29);
            hidValor1.TabIndex = 89;
            hidValor1.Visible = false;
            // 
            // hidTotalFinal
            // 
            hidTotalFinal.Enabled = false;
            hidTotalFinal.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            hidTotalFinal.Location = new System.Drawing.Point(676, 23);
            hidTotalFinal.Name = "hidTotalFinal";
            hidTotalFinal.Size = new System.Drawing.Size(10, 29);
            hidTotalFinal.TabIndex = 95;
            hidTotalFinal.Visible = false;
            // 
            // hidIdFormaPago
            // 
            hidIdFormaPago.Enabled = false;
            hidIdFormaPago.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            hidIdFormaPago.Location = new System.Drawing.Point(660, 23);
            hidIdFormaPago.Name = "hidIdFormaPago";
            hidIdFormaPago.Size = new System.Drawing.Size(10, 29);
            hidIdFormaPago.TabIndex = 94;
            hidIdFormaPago.Visible = false;
            // 
            // rpvNotasCredito
            // 
            rpvNotasCredito.DocumentMapWidth = 8;
            rpvNotasCredito.Enabled = false;
            reportDataSource4.Name = "DataSet1";
            reportDataSource4.Value = null;
            rpvNotasCredito.LocalReport.DataSources.Add(reportDataSource4);
            rpvNotasCredito.LocalReport.ReportEmbeddedResource = "FacturacionWindows.Reportes.FacturaVentaGalraLio.rdlc";
            rpvNotasCredito.Location = new System.Drawing.Point(526, 23);
            rpvNotasCredito.Name = "rpvNotasCredito";
            rpvNotasCredito.Size = new System.Drawing.Size(14, 27);
            rpvNotasCredito.TabIndex = 98;
            rpvNotasCredito.Visible = false;
            rpvNotasCredito.RenderingComplete += new Microsoft.Reporting.WinForms.RenderingCompleteEventHandler(this.rpvNotasCredito_RenderingComplete);
            // 
            // dataSetNotasCredito
            // 
            dataSetNotasCredito.DataSetName = "DataSetNotasCredito";
            dataSetNotasCredito.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            // 
            // consultarNotaCreditoReporteTableAdapter
            // 
            consultarNotaCreditoReporteTableAdapter.ClearBeforeFill = true;
            // 
            // consultarReportesDatosBasicosNotasCreditoTableAdapter
            // 
            consultarReportesDatosBasicosNotasCreditoTableAdapter.ClearBeforeFill = true;
            // 
            // IngresarNotasCredito
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            AutoScroll = true;
            BackColor = System.Drawing.Color.White;
            ClientSize = new System.Drawing.Size(1188, 333);
            ControlBox = true;
            Controls.Add(rpvNotasCredito);
            Controls.Add(hidTotalFinal);
            Controls.Add(hidIdFormaPago);
            Controls.Add(hidValor5);
            Controls.Add(hidValor4);
            Controls.Add(hidValor3);
            Controls.Add(hidValor2);
            Controls.Add(hidValor1);
            Controls.Add(hidCantidad5);
            Controls.Add(hidCantidad4);
            Controls.Add(hidCantidad3);
            Controls.Add(hidCantidad2);
            Controls.Add(hidCantidad1);
            Controls.Add(hidIdFacturasVentaDetalle5);
            Controls.Add(hidIdFacturasVentaDetalle4);
            Controls.Add(hidIdFacturasVentaDetalle3);
            Controls.Add(hidIdFacturasVentaDetalle2);
            Controls.Add(panel1);
            Controls.Add(panel9);
            Controls.Add(label1);
            Controls.Add(rpvDosDataSetFacturasVentaApartado);
            Controls.Add(pnlDatosCliente);
            Controls.Add(rpvUnDataSetFacturasVenta);
            Controls.Add(panel5);
            Controls.Add(panel4);
            Controls.Add(hidIdFacturasVentaDetalle1);
            Controls.Add(btnGuardar);
            Controls.Add(panel3);
            MaximumSize = new System.Drawing.Size(1204, 372);
            MinimumSize = new System.Drawing.Size(1204, 372);
            Name = "IngresarNotasCredito";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Ingresar Devolución/Nota Crédito";
            Load += new System.EventHandler(this.IngresarNotasCredito_Load);
            Controls.SetChildIndex(panel3, 0);
            Controls.SetChildIndex(btnGuardar, 0);
            Controls.SetChildIndex(hidIdFacturasVentaDetalle1, 0);
            Controls.SetChildIndex(panel4, 0);
            Controls.SetChildIndex(panel5, 0);
            Controls.SetChildIndex(rpvUnDataSetFacturasVenta, 0);
            Controls.SetChildIndex(pnlDatosCliente, 0);
            Controls.SetChildIndex(rpvDosDataSetFacturasVentaApartado, 0);
            Controls.SetChildIndex(label1, 0);
            Controls.SetChildIndex(panel9, 0);
            Controls.SetChildIndex(panel1, 0);
            Controls.SetChildIndex(hidIdFacturasVentaDetalle2, 0);
            Controls.SetChildIndex(hidIdFacturasVentaDetalle3, 0);
            Controls.SetChildIndex(hidIdFacturasVentaDetalle4, 0);
            Controls.SetChildIndex(hidIdFacturasVentaDetalle5, 0);
            Controls.SetChildIndex(hidCantidad1, 0);
            Controls.SetChildIndex(hidCantidad2, 0);
            Controls.SetChildIndex(hidCantidad3, 0);
            Controls.SetChildIndex(hidCantidad4, 0);
            Controls.SetChildIndex(hidCantidad5, 0);
            Controls.SetChildIndex(hidValor1, 0);
            Controls.SetChildIndex(hidValor2, 0);
            Controls.SetChildIndex(hidValor3, 0);
            Controls.SetChildIndex(hidValor4, 0);
            Controls.SetChildIndex(hidValor5, 0);
            Controls.SetChildIndex(hidIdFormaPago, 0);
            Controls.SetChildIndex(hidTotalFinal, 0);
            Controls.SetChildIndex(rpvNotasCredito, 0);
            panel5.ResumeLayout(false);
            panel5.PerformLayout();
            panel4.ResumeLayout(false);
            panel4.PerformLayout();
            panel3.ResumeLayout(false);
            panel3.PerformLayout();
            pnlDatosCliente.ResumeLayout(false);
            pnlDatosCliente.PerformLayout();
            panel9.ResumeLayout(false);
            panel9.PerformLayout();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(dataSetNotasCredito)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
