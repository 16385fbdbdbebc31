/*
 * Runs a fixed-size search window for purchase invoices, filtering by number, invoice date range,
 * due date range, payment form and supplier, with a summed-totals grid of the matches. Each filter
 * applies only while its checkbox is ticked; the checkbox handlers enable the matching input, and
 * the payment-form handler also gates the due-date filters. A search saves its active criteria in
 * the BFC fields of VariablesGlobales and Load reads them back, so reopening restores the last
 * search. When VariablesGlobales.Ori is set the window acts as a picker: double-click or Enter on
 * a row runs SeleccionarFila, which writes into the form named by Ori and closes this one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace FacturacionWindows
{
    /// <summary>
    /// Search form built on FormBase; every event handler wraps its body in try/catch and reports
    /// failures in a message box instead of letting them escape.
    /// </summary>
    public class BuscarFacturasCompra : FormBase
    {
        /// <summary>
        /// Designer container; it stays null unless components needing disposal are added, which is
        /// why Dispose checks it first.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Disposes the designer container only on an explicit dispose, then lets the base form
        /// release the controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel4 = new System.Windows.Forms.Panel();
            this.txtReferenciaProducto = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.txtCodigoProducto = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.chkFormaPago = new System.Windows.Forms.CheckBox();
            this.chkFechaFinalVencimiento = new System.Windows.Forms.CheckBox();
            this.chkFechaInicialVencimiento = new System.Windows.Forms.CheckBox();
            this.chkFechaFinal = new System.Windows.Forms.CheckBox();
            this.chkFechaInicial = new System.Windows.Forms.CheckBox();
            this.txtFechaFinalVencimiento = new System.Windows.Forms.DateTimePicker();
            this.label5 = new System.Windows.Forms.Label();
            this.txtFechaInicialVencimiento = new System.Windows.Forms.DateTimePicker();
            this.label4 = new System.Windows.Forms.Label();
            this.ddlFormaPago = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.txtFechaFinal = new System.Windows.Forms.DateTimePicker();
            this.label3 = new System.Windows.Forms.Label();
            this.txtFechaInicial = new System.Windows.Forms.DateTimePicker();
            this.label2 = new System.Windows.Forms.Label();
            this.txtNumero = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.ddlProveedores = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.grvFacturasCompra = new System.Windows.Forms.DataGridView();
            this.btnBuscarFacturasCompra = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.lblTotalFacturas = new System.Windows.Forms.Label();
            this.lblTotalAbonos = new System.Windows.Forms.Label();
            this.lblTotalSaldos = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.chkProveedores = new System.Windows.Forms.CheckBox();
            this.btnBuscarProveedores = new System.Windows.Forms.Button();
            this.panel9 = new System.Windows.Forms.Panel();
            this.label14 = new System.Windows.Forms.Label();
            this.panel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grvFacturasCompra)).BeginInit();
            this.panel1.SuspendLayout();
            this.panel9.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel4
            // 
            this.panel4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel4.Controls.Add(this.txtReferenciaProducto);
            this.panel4.Controls.Add(this.label13);
            this.panel4.Controls.Add(this.txtCodigoProducto);
            this.panel4.Controls.Add(this.label10);
            this.panel4.Controls.Add(this.chkFormaPago);
            this.panel4.Controls.Add(this.chkFechaFinalVencimiento);
            this.panel4.Controls.Add(this.chkFechaInicialVencimiento);
            this.panel4.Controls.Add(this.chkFechaFinal);
            this.panel4.Controls.Add(this.chkFechaInicial);
            this.panel4.Controls.Add(this.txtFechaFinalVencimiento);
            this.panel4.Controls.Add(this.label5);
            this.panel4.Controls.Add(this.txtFechaInicialVencimiento);
            this.panel4.Controls.Add(this.label4);
            this.panel4.Controls.Add(this.ddlFormaPago);
            this.panel4.Controls.Add(this.label6);
            this.panel4.Controls.Add(this.txtFechaFinal);
            this.panel4.Controls.Add(this.label3);
            this.panel4.Controls.Add(this.txtFechaInicial);
            this.panel4.Controls.Add(this.label2);
            this.panel4.Controls.Add(this.txtNumero);
            this.panel4.Controls.Add(this.label12);
            this.panel4.Location = new System.Drawing.Point(22, 89);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(1150, 66);
            this.panel4.TabIndex = 38;
            // 
            // txtReferenciaProducto
            // 
            this.txtReferenciaProducto.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtReferenciaProducto.Location = new System.Drawing.Point(753, 33);
            this.txtReferenciaProducto.Name = "txtReferenciaProducto";
            this.txtReferenciaProducto.Size = new System.Drawing.Size(122, 23);
            this.txtReferenciaProducto.TabIndex = 55;
            this.txtReferenciaProducto.Click += new System.EventHandler(this.txtTodos_Enter);
            this.txtReferenciaProducto.Enter += new System.EventHandler(this.txtTodos_Enter);
            this.txtReferenciaProducto.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label13.Location = new System.Drawing.Point(629, 39);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(95, 12);
            this.label13.TabIndex = 56;
            this.label13.Text = "REF. PRODUCTO";
            // 
            // txtCodigoProducto
            // 
            this.txtCodigoProducto.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtCodigoProducto.Location = new System.Drawing.Point(493, 32);
            this.txtCodigoProducto.Name = "txtCodigoProducto";
            this.txtCodigoProducto.Size = new System.Drawing.Size(121, 23);
            this.txtCodigoProducto.TabIndex = 53;
            this.txtCodigoProducto.Click += new System.EventHandler(this.txtTodos_Enter);
            this.txtCodigoProducto.Enter += new System.EventHandler(this.txtTodos_Enter);
            this.txtCodigoProducto.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label10.Location = new System.Drawing.Point(399, 39);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(94, 12);
            this.label10.TabIndex = 54;
            this.label10.Text = "COD.PRODUCTO";
            // 
            // chkFormaPago
            // 
            this.chkFormaPago.AutoSize = true;
            this.chkFormaPago.Location = new System.Drawing.Point(82, 38);
            this.chkFormaPago.Name = "chkFormaPago";
            this.chkFormaPago.Size = new System.Drawing.Size(15, 14);
            this.chkFormaPago.TabIndex = 52;
            this.chkFormaPago.UseVisualStyleBackColor = true;
            this.chkFormaPago.CheckedChanged += new System.EventHandler(this.chkFormaPago_CheckedChanged);
            // 
            // chkFechaFinalVencimiento
            // 
            this.chkFechaFinalVencimiento.AutoSize = true;
            this.chkFechaFinalVencimiento.Location = new System.Drawing.Point(1014, 9);
            this.chkFechaFinalVencimiento.Name = "chkFechaFinalVencimiento";
            this.chkFechaFinalVencimiento.Size = new System.Drawing.Size(15, 14);
            this.chkFechaFinalVencimiento.TabIndex = 50;
            this.chkFechaFinalVencimiento.UseVisualStyleBackColor = true;
            this.chkFechaFinalVencimiento.CheckedChanged += new System.EventHandler(this.chkFechaFinalVencimiento_CheckedChanged);
            // 
            // chkFechaInicialVencimiento
            // 
            this.chkFechaInicialVencimiento.AutoSize = true;
            this.chkFechaInicialVencimiento.Location = new System.Drawing.Point(755, 9);
            this.chkFechaInicialVencimiento.Name = "chkFechaInicialVencimiento";
            this.chkFechaInicialVencimiento.Size = new System.Drawing.Size(15, 14);
            this.chkFechaInicialVencimiento.TabIndex = 49;
            this.chkFechaInicialVencimiento.UseVisualStyleBackColor = true;
            this.chkFechaInicialVencimiento.CheckedChanged += new System.EventHandler(this.chkFechaInicialVencimiento_CheckedChanged);
            // 
            // chkFechaFinal
            // 
            this.chkFechaFinal.AutoSize = true;
            this.chkFechaFinal.Location = new System.Drawing.Point(495, 9);
            this.chkFechaFinal.Name = "chkFechaFinal";
            this.chkFechaFinal.Size = new System.Drawing.Size(15, 14);
            this.chkFechaFinal.TabIndex = 48;
            this.chkFechaFinal.UseVisualStyleBackColor = true;
            this.chkFechaFinal.CheckedChanged += new System.EventHandler(this.chkFechaFinal_CheckedChanged);
            // 
            // chkFechaInicial
            // 
            this.chkFechaInicial.AutoSize = true;
            this.chkFechaInicial.Location = new System.Drawing.Point(266, 9);
            this.chkFechaInicial.Name = "chkFechaInicial";
            this.chkFechaInicial.Size = new System.Drawing.Size(15, 14);
            this.chkFechaInicial.TabIndex = 47;
            this.chkFechaInicial.UseVisualStyleBackColor = true;
            this.chkFechaInicial.CheckedChanged += new System.EventHandler(this.chkFechaInicial_CheckedChanged);
            // 
            // txtFechaFinalVencimiento
            // 
            this.txtFechaFinalVencimiento.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.txtFechaFinalVencimiento.Location = new System.Drawing.Point(1029, 6);
            this.txtFechaFinalVencimiento.Name = "txtFechaFinalVencimiento";
            this.txtFechaFinalVencimiento.Size = new System.Drawing.Size(105, 20);
            this.txtFechaFinalVencimiento.TabIndex = 46;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(896, 10);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(99, 12);
            this.label5.TabIndex = 45;
            this.label5.Text = "FECHA FIN PAGO";
            // 
            // txtFechaInicialVencimiento
            // 
            this.txtFechaInicialVencimiento.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.txtFechaInicialVencimiento.Location = new System.Drawing.Point(770, 6);
            this.txtFechaInicialVencimiento.Name = "txtFechaInicialVencimiento";
            this.txtFechaInicialVencimiento.Size = new System.Drawing.Size(105, 20);
            this.txtFechaInicialVencimiento.TabIndex = 44;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(629, 10);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(96, 12);
            this.label4.TabIndex = 43;
            this.label4.Text = "FECHA INI PAGO";
            // 
            // ddlFormaPago
            // 
            this.ddlFormaPago.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlFormaPago.FormattingEnabled = true;
            this.ddlFormaPago.Items.AddRange(new object[] {
            "1.  CONTADO",
            "2.  CRÉDITO"});
            this.ddlFormaPago.Location = new System.Drawing.Point(97, 35);
            this.ddlFormaPago.Name = "ddlFormaPago";
            this.ddlFormaPago.Size = new System.Drawing.Size(289, 21);
            this.ddlFormaPago.TabIndex = 41;
            this.ddlFormaPago.SelectedIndexChanged += new System.EventHandler(this.ddlFormaPago_SelectedIndexChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(4, 39);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(68, 12);
            this.label6.TabIndex = 42;
            this.label6.Text = "F. DE PAGO";
            // 
            // txtFechaFinal
            // 
            this.txtFechaFinal.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.txtFechaFinal.Location = new System.Drawing.Point(510, 6);
            this.txtFechaFinal.Name = "txtFechaFinal";
            this.txtFechaFinal.Size = new System.Drawing.Size(105, 20);
            this.txtFechaFinal.TabIndex = 23;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(399, 10);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(65, 12);
            this.label3.TabIndex = 22;
            this.label3.Text = "FECHA FIN";
            // 
            // txtFechaInicial
            // 
            this.txtFechaInicial.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.txtFechaInicial.Location = new System.Drawing.Point(281, 6);
            this.txtFechaInicial.Name = "txtFechaInicial";
            this.txtFechaInicial.Size = new System.Drawing.Size(105, 20);
            this.txtFechaInicial.TabIndex = 21;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(178, 10);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(62, 12);
            this.label2.TabIndex = 20;
            this.label2.Text = "FECHA INI";
            // 
            // txtNumero
            // 
            this.txtNumero.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtNumero.Location = new System.Drawing.Point(67, 6);
            this.txtNumero.Name = "txtNumero";
            this.txtNumero.Size = new System.Drawing.Size(96, 23);
            this.txtNumero.TabIndex = 1;
            this.txtNumero.Click += new System.EventHandler(this.txtTodos_Enter);
            this.txtNumero.Enter += new System.EventHandler(this.txtTodos_Enter);
            this.txtNumero.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label12.Location = new System.Drawing.Point(3, 10);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(54, 12);
            this.label12.TabIndex = 18;
            this.label12.Text = "NÚMERO";
            // 
            // ddlProveedores
            // 
            this.ddlProveedores.DisplayMember = "NombreComercial";
            this.ddlProveedores.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlProveedores.FormattingEnabled = true;
            this.ddlProveedores.Location = new System.Drawing.Point(100, 5);
            this.ddlProveedores.Name = "ddlProveedores";
            this.ddlProveedores.Size = new System.Drawing.Size(579, 21);
            this.ddlProveedores.TabIndex = 41;
            this.ddlProveedores.ValueMember = "Id";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label8.Location = new System.Drawing.Point(3, 8);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(74, 12);
            this.label8.TabIndex = 42;
            this.label8.Text = "PROVEEDOR";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.Blue;
            this.label1.Location = new System.Drawing.Point(17, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(359, 25);
            this.label1.TabIndex = 39;
            this.label1.Text = "BUSCAR FACTURAS DE COMPRA";
            // 
            // grvFacturasCompra
            // 
            this.grvFacturasCompra.AllowUserToAddRows = false;
            this.grvFacturasCompra.AllowUserToDeleteRows = false;
            this.grvFacturasCompra.AllowUserToResizeColumns = false;
            this.grvFacturasCompra.AllowUserToResizeRows = false;
            this.grvFacturasCompra.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.grvFacturasCompra.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grvFacturasCompra.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.grvFacturasCompra.Location = new System.Drawing.Point(22, 180);
            this.grvFacturasCompra.MultiSelect = false;
            this.grvFacturasCompra.Name = "grvFacturasCompra";
            this.grvFacturasCompra.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.grvFacturasCompra.Size = new System.Drawing.Size(1150, 400);
            this.grvFacturasCompra.TabIndex = 3;
            this.grvFacturasCompra.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.grvFacturasCompra_CellDoubleClick);
            this.grvFacturasCompra.KeyDown += new System.Windows.Forms.KeyEventHandler(this.grvFacturasCompra_KeyDown);
            // 
            // btnBuscarFacturasCompra
            // 
            this.btnBuscarFacturasCompra.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBuscarFacturasCompra.Location = new System.Drawing.Point(968, 11);
            this.btnBuscarFacturasCompra.Name = "btnBuscarFacturasCompra";
            this.btnBuscarFacturasCompra.Size = new System.Drawing.Size(205, 34);
            this.btnBuscarFacturasCompra.TabIndex = 2;
            this.btnBuscarFacturasCompra.Text = "BUSCAR FACTURAS DE COMPRA";
            this.btnBuscarFacturasCompra.UseVisualStyleBackColor = true;
            this.btnBuscarFacturasCompra.Click += new System.EventHandler(this.btnBuscar_Click);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label7.Location = new System.Drawing.Point(22, 165);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(116, 13);
            this.label7.TabIndex = 47;
            this.label7.Text = "TOTAL FACTURAS: ";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label9.Location = new System.Drawing.Point(301, 165);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(105, 13);
            this.label9.TabIndex = 57;
            this.label9.Text = "TOTAL ABONOS: ";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label11.Location = new System.Drawing.Point(559, 165);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(104, 13);
            this.label11.TabIndex = 58;
            this.label11.Text = "TOTAL SALDOS: ";
            // 
            // lblTotalFacturas
            // 
            this.lblTotalFacturas.AutoSize = true;
            this.lblTotalFacturas.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTotalFacturas.Location = new System.Drawing.Point(132, 165);
            this.lblTotalFacturas.Name = "lblTotalFacturas";
            this.lblTotalFacturas.Size = new System.Drawing.Size(32, 13);
            this.lblTotalFacturas.TabIndex = 59;
            this.lblTotalFacturas.Text = "0,00";
            // 
            // lblTotalAbonos
            // 
            this.lblTotalAbonos.AutoSize = true;
            this.lblTotalAbonos.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTotalAbonos.Location = new System.Drawing.Point(402, 165);
            this.lblTotalAbonos.Name = "lblTotalAbonos";
            this.lblTotalAbonos.Size = new System.Drawing.Size(32, 13);
            this.lblTotalAbonos.TabIndex = 60;
            this.lblTotalAbonos.Text = "0,00";
            // 
            // lblTotalSaldos
            // 
            this.lblTotalSaldos.AutoSize = true;
            this.lblTotalSaldos.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTotalSaldos.Location = new System.Drawing.Point(658, 165);
            this.lblTotalSaldos.Name = "lblTotalSaldos";
            this.lblTotalSaldos.Size = new System.Drawing.Size(32, 13);
            this.lblTotalSaldos.TabIndex = 61;
            this.lblTotalSaldos.Text = "0,00";
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.chkProveedores);
            this.panel1.Controls.Add(this.ddlProveedores);
            this.panel1.Controls.Add(this.label8);
            this.panel1.Controls.Add(this.btnBuscarProveedores);
            this.panel1.Location = new System.Drawing.Point(22, 58);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1150, 32);
            this.panel1.TabIndex = 56;
            // 
            // chkProveedores
            // 
            this.chkProveedores.AutoSize = true;
            this.chkProveedores.Location = new System.Drawing.Point(85, 7);
            this.chkProveedores.Name = "chkProveedores";
            this.chkProveedores.Size = new System.Drawing.Size(15, 14);
            this.chkProveedores.TabIndex = 57;
            this.chkProveedores.UseVisualStyleBackColor = true;
            this.chkProveedores.CheckedChanged += new System.EventHandler(this.chkProveedores_CheckedChanged);
            // 
            // btnBuscarProveedores
            // 
            this.btnBuscarProveedores.Enabled = false;
            this.btnBuscarProveedores.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBuscarProveedores.Image = global::FacturacionWindows.Properties.Resources.icoBuscar16x16;
            this.btnBuscarProveedores.Location = new System.Drawing.Point(679, 4);
            this.btnBuscarProveedores.Name = "btnBuscarProveedores";
            this.btnBuscarProveedores.Size = new System.Drawing.Size(30, 22);
            this.btnBuscarProveedores.TabIndex = 71;
            this.btnBuscarProveedores.UseVisualStyleBackColor = true;
            this.btnBuscarProveedores.Click += new System.EventHandler(this.btnBuscarProveedor_Click);
            // 
            // panel9
            // 
            this.panel9.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel9.Controls.Add(this.label14);
            this.panel9.Location = new System.Drawing.Point(22, 46);
            this.panel9.Name = "panel9";
            this.panel9.Size = new System.Drawing.Size(1150, 13);
            this.panel9.TabIndex = 74;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label14.Location = new System.Drawing.Point(2, -1);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(133, 12);
            this.label14.TabIndex = 72;
            this.label14.Text = "BUSCAR X PROVEEDOR";
            // 
            // BuscarFacturasCompra
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(1185, 584);
            this.ControlBox = true;
            this.Controls.Add(this.panel9);
            this.Controls.Add(this.btnBuscarFacturasCompra);
            this.Controls.Add(this.lblTotalSaldos);
            this.Controls.Add(this.lblTotalAbonos);
            this.Controls.Add(this.lblTotalFacturas);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel4);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.grvFacturasCompra);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(1201, 622);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(1201, 622);
            this.Name = "BuscarFacturasCompra";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Buscar Facturas de Compra";
            this.Load += new System.EventHandler(this.BuscarFacturasCompra_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.BuscarFacturasCompra_KeyDown);
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grvFacturasCompra)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel9.ResumeLayout(false);
            this.panel9.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Control fields created and wired in InitializeComponent; handlers below read their state
        /// directly, so renaming one means updating the designer code too.
        /// </summary>
        private Panel panel4;
        private TextBox txtNumero;
        private Label label12;
        private Label label1;
        private DataGridView grvFacturasCompra;
        private Label label2;
        private DateTimePicker txtFechaFinal;
        private Label label3;
        private DateTimePicker txtFechaInicial;
        private ComboBox ddlProveedores;
        private Label label8;
        private ComboBox ddlFormaPago;
        private Label label6;
        private DateTimePicker txtFechaFinalVencimiento;
        private Label label5;
        private DateTimePicker txtFechaInicialVencimiento;
        private Label label4;
        private Button btnBuscarFacturasCompra;
        private Button btnBuscarProveedores;
        private Label label7;
        private Label label9;
        private Label label11;
        private Label lblTotalFacturas;
        private Label lblTotalAbonos;
        private Label lblTotalSaldos;
        private CheckBox chkFechaFinalVencimiento;
        private CheckBox chkFechaInicialVencimiento;
        private CheckBox chkFechaFinal;
        private CheckBox chkFechaInicial;
        private CheckBox chkFormaPago;
        private Panel panel1;
        private Panel panel9;
        private Label label14;
        private CheckBox chkProveedores;
        private TextBox txtReferenciaProducto;
        private Label label13;
        private TextBox txtCodigoProducto;
        private Label label10;

        /// <summary>
        /// InitializeComponent must run first because it creates every control and wires the
        /// handlers that Load and the search rely on.
        /// </summary>
        public BuscarFacturasCompra()
        {
            InitializeComponent();
            MostrarMenu = false;
            MostrarBotonCerrar = true;
        }

        /// <summary>
        /// Builds the supplier list, applies default and saved filters, optionally re-runs the last
        /// search, then syncs control enabling. Setting Checked or SelectedIndex here fires the
        /// handlers wired in InitializeComponent, so each assignment can change other controls as
        /// it goes.
        /// </summary>
        public void BuscarFacturasCompra_Load(object sender, EventArgs e)
        {
            try
            {
                Text = Utilidadess.AgregaVersionTextoBarraTitulo(Text);
                // Loads every supplier plus the "BUSQUE UN PROVEEDOR" placeholder at index 0; a
                // saved supplier later replaces this list.
                CargarComboProveedores();
                // The combo index is the payment-form value minus one, so a value of 1 selects
                // index 0, the "1.  CONTADO" item; this also fires
                // ddlFormaPago_SelectedIndexChanged, which clears and disables the due-date boxes
                // for cash.
                ddlFormaPago.SelectedIndex = Convert.ToInt32(Enumeradores.FormasPago.Contado) - 1;
                if (VariablesGlobales.BFCNumero != null)
                {
                    txtNumero.Text = VariablesGlobales.BFCNumero;
                }
                // Each saved date is set on the picker before its box is ticked, so the box's
                // handler enables a picker that already shows the restored date.
                if (VariablesGlobales.BFCFechaInicial != null)
                {
                    txtFechaInicial.Value = Convert.ToDateTime(VariablesGlobales.BFCFechaInicial);
                    chkFechaInicial.Enabled = true;
                    chkFechaInicial.Checked = true;
                }
                if (VariablesGlobales.BFCFechaFinal != null)
                {
                    txtFechaFinal.Value = Convert.ToDateTime(VariablesGlobales.BFCFechaFinal);
                    chkFechaFinal.Enabled = true;
                    chkFechaFinal.Checked = true;
                }
                // Restoring the payment form first lets its SelectedIndexChanged enable the
                // due-date boxes when the saved value is credit, before the saved due dates are
                // ticked below.
                if (VariablesGlobales.BFCIdFormaPago != null)
                {
                    ddlFormaPago.SelectedIndex = Convert.ToInt32(VariablesGlobales.BFCIdFormaPago) - 1;
                    chkFormaPago.Enabled = true;
                    chkFormaPago.Checked = true;
                }
                if (VariablesGlobales.BFCFechaInicialVencimiento != null)
                {
                    txtFechaInicialVencimiento.Value = Convert.ToDateTime(VariablesGlobales.BFCFechaInicialVencimiento);
                    chkFechaInicialVencimiento.Enabled = true;
                    chkFechaInicialVencimiento.Checked = true;
                }
                if (VariablesGlobales.BFCFechaFinalVencimiento != null)
                {
                    txtFechaFinalVencimiento.Value = Convert.ToDateTime(VariablesGlobales.BFCFechaFinalVencimiento);
                    chkFechaFinalVencimiento.Enabled = true;
                    chkFechaFinalVencimiento.Checked = true;
                }
                // Ticking the box fires chkProveedores_CheckedChanged, which enables the combo and
                // button; the reload then passes the saved id to the supplier query and drops the
                // placeholder row.
                if (VariablesGlobales.BFCIdProveedor != null)
                {
                    chkProveedores.Enabled = true;
                    chkProveedores.Checked = true;
                    CargarComboProveedores(Convert.ToInt32(VariablesGlobales.BFCIdProveedor));
                }
                if (VariablesGlobales.BFCCodigoProducto != null)
                {
                    txtCodigoProducto.Text = VariablesGlobales.BFCCodigoProducto;
                }

                if (VariablesGlobales.BFCReferenciaProducto != null)
                {
                    txtReferenciaProducto.Text = VariablesGlobales.BFCReferenciaProducto;
                }
                // FormBuscarFacturasCompra is set once the supplier picker has been opened from
                // this form, so later loads repeat the search with the restored criteria.
                if (VariablesGlobales.FormBuscarFacturasCompra != null) btnBuscar_Click(new object(), new EventArgs());
                // These direct calls bring every input's Enabled state in line with its checkbox,
                // covering boxes whose Checked value never changed and so raised no event. The
                // payment-form call unticks both due-date boxes when payment form is not ticked,
                // even if their dates were restored above.
                chkProveedores_CheckedChanged(new object(), new EventArgs());
                chkFechaInicial_CheckedChanged(new object(), new EventArgs());
                chkFechaFinal_CheckedChanged(new object(), new EventArgs());
                chkFormaPago_CheckedChanged(new object(), new EventArgs());
                chkFechaInicialVencimiento_CheckedChanged(new object(), new EventArgs());
                chkFechaFinalVencimiento_CheckedChanged(new object(), new EventArgs());
                if (VariablesGlobales.Ori != null)
                {
                    // Picker mode for one of the five IngresarCE slots: the payment-form filter is
                    // locked to credit so only credit invoices can be chosen.
                    if ((VariablesGlobales.Ori == "ice-1") || (VariablesGlobales.Ori == "ice-2") || (VariablesGlobales.Ori == "ice-3") || (VariablesGlobales.Ori == "ice-4") || VariablesGlobales.Ori == "ice-5")
                    {
                        // Checked is set before disabling the combo because its handler sets
                        // ddlFormaPago.Enabled from the box and would otherwise enable it again.
                        chkFormaPago.Checked = true;
                        chkFormaPago.Enabled = false;
                        ddlFormaPago.Enabled = false;
                        // Choosing credit fires SelectedIndexChanged, which leaves both due-date
                        // boxes enabled so the user can still narrow by due date.
                        ddlFormaPago.SelectedIndex = Convert.ToInt32(Enumeradores.FormasPago.Credito) - 1;
                    }
                }
                // Set last so focus lands on the number box, overriding the focus moves made by
                // chkProveedores_CheckedChanged above.
                ActiveControl = txtNumero;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// KeyPreview is on, so Escape reaches this handler from any focused control and closes the
        /// form through Utilidadess.CerrarFormulario.
        /// </summary>
        private void BuscarFacturasCompra_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Escape) Utilidadess.CerrarFormulario(this);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Runs the query from the ticked filters, binds the result, sums the totals of non-voided
        /// rows and formats the grid. The UsageMonitor scope encloses the whole handler, including
        /// the try/catch.
        /// </summary>
        private void btnBuscar_Click(object sender, System.EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnBuscarFacturasCompra"))
            {
                try
                {
                    // Totals are reset first so a failed query leaves zeros rather than figures
                    // from the previous search.
                    lblTotalFacturas.Text = "0";
                    lblTotalAbonos.Text = "0";
                    lblTotalSaldos.Text = "0";
                    // All saved criteria are cleared before being refilled below, so only the
                    // filters active in this search are restored the next time the form loads.
                    VariablesGlobales.BFCNumero = null;
                    VariablesGlobales.BFCFechaInicial = null;
                    VariablesGlobales.BFCFechaFinal = null;
                    VariablesGlobales.BFCFechaInicialVencimiento = null;
                    VariablesGlobales.BFCFechaFinalVencimiento = null;
                    VariablesGlobales.BFCIdProveedor = null;
                    VariablesGlobales.BFCIdFormaPago = null;
                    VariablesGlobales.BFCCodigoProducto = null;
                    VariablesGlobales.BFCReferenciaProducto = null;
                    Logica.FacturasCompra objetoFacturasCompra = new Logica.FacturasCompra();
                    // A number consisting only of spaces is treated as empty; otherwise the
                    // untrimmed text goes to NumeroExacto.
                    if (txtNumero.Text.Trim().Length > 0)
                    {
                        objetoFacturasCompra.NumeroExacto = txtNumero.Text;
                        VariablesGlobales.BFCNumero = txtNumero.Text;
                    }
                    if (chkFechaInicial.Checked)
                    {
                        // Only the date part is passed, so a picker time of day does not narrow
                        // the range.
                        objetoFacturasCompra.FechaInicial = txtFechaInicial.Value.Date;
                        VariablesGlobales.BFCFechaInicial = txtFechaInicial.Value.Date;
                    }
                    if (chkFechaFinal.Checked)
                    {
                        objetoFacturasCompra.FechaFinal = txtFechaFinal.Value.Date;
                        VariablesGlobales.BFCFechaFinal = txtFechaFinal.Value.Date;
                    }
                    if (chkFechaInicialVencimiento.Checked)
                    {
                        objetoFacturasCompra.FechaInicialVencimiento = txtFechaInicialVencimiento.Value.Date;
                        VariablesGlobales.BFCFechaInicialVencimiento = txtFechaInicialVencimiento.Value.Date;
                    }
                    if (chkFechaFinalVencimiento.Checked)
                    {
                        objetoFacturasCompra.FechaFinalVencimiento = txtFechaFinalVencimiento.Value.Date;
                        VariablesGlobales.BFCFechaFinalVencimiento = txtFechaFinalVencimiento.Value.Date;
                    }
                    if (chkProveedores.Checked)
                    {
                        // SelectedValue is the supplier Id; if the placeholder is still selected
                        // this passes -1.
                        objetoFacturasCompra.IdProveedor = Convert.ToInt32(ddlProveedores.SelectedValue);
                        VariablesGlobales.BFCIdProveedor = Convert.ToInt32(ddlProveedores.SelectedValue);
                    }

                    if (chkFormaPago.Checked)
                    {
                        // The id comes from the text before the first dot: "2.  CRÉDITO" splits
                        // into "2" and "  CRÉDITO", giving 2.
                        objetoFacturasCompra.IdFormaPago = Convert.ToInt32(ddlFormaPago.Text.Split('.')[0]);
                        VariablesGlobales.BFCIdFormaPago = Convert.ToInt32(ddlFormaPago.Text.Split('.')[0]);
                    }
                    // ConsultarFacturasCompra fills the object's DT, which every step below reads.
                    objetoFacturasCompra.ConsultarFacturasCompra();

                    // In IngresarCE picker mode, fully paid invoices are removed. After each
                    // removal the index is set to -1 so the loop starts over from row 0. Example
                    // with balances [0, 5, 0]: row 0 is removed giving [5, 0]; the rescan keeps 5
                    // and removes the 0, giving [5]; the last pass removes nothing.
                    if ((VariablesGlobales.Ori == "ice-1") || (VariablesGlobales.Ori == "ice-2") || (VariablesGlobales.Ori == "ice-3") || (VariablesGlobales.Ori == "ice-4") || VariablesGlobales.Ori == "ice-5")
                    {
                        for (int i = 0; i < objetoFacturasCompra.DT.Rows.Count; i++)
                        {
                            if (Convert.ToDecimal(objetoFacturasCompra.DT.Rows[i]["SaldoFactura"]) == 0)
                            {
                                objetoFacturasCompra.DT.Rows.RemoveAt(i);
                                i = -1;
                            }
                        }
                    }
                    // The grid binds to the DataTable's default view, so the removals above are
                    // reflected and the grid columns are named after DT columns.
                    grvFacturasCompra.DataSource = objetoFacturasCompra.DT.DefaultView;
                    VariablesGlobales.BusquedaFacturasCompra = true;

                    decimal vTotalFact = 0;
                    decimal vTotalAbo = 0;
                    decimal vTotalSaldo = 0;

                    // Voided rows stay visible in the grid but are left out of the totals.
                    // Example: TotalNeto 100 active and 50 voided gives a total of 100.
                    for (int i = 0; i < objetoFacturasCompra.DT.Rows.Count; i++)
                    {
                        if (!Convert.ToBoolean(objetoFacturasCompra.DT.Rows[i]["Anulado"]))
                        {
                            vTotalFact = vTotalFact + Convert.ToDecimal(objetoFacturasCompra.DT.Rows[i]["TotalNeto"]);
                            vTotalAbo = vTotalAbo + Convert.ToDecimal(objetoFacturasCompra.DT.Rows[i]["AbonadoFactura"]);
                            vTotalSaldo = vTotalSaldo + Convert.ToDecimal(objetoFacturasCompra.DT.Rows[i]["SaldoFactura"]);
                        }
                    }
                    // "C" formats with the current culture's currency symbol and decimals.
                    lblTotalFacturas.Text = vTotalFact.ToString("C");
                    lblTotalAbonos.Text = vTotalAbo.ToString("C");
                    lblTotalSaldos.Text = vTotalSaldo.ToString("C");

                    if (objetoFacturasCompra.DT.Rows.Count > 0)
                        txtNumero.Focus();
                    else
                        btnBuscarProveedores.Focus();
                    // FormatearGrilla runs after binding because it looks up the columns the
                    // binding generated; the grid then takes focus last.
                    FormatearGrilla();
                    grvFacturasCompra.Focus();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Registers this form and the "fcompra" origin in VariablesGlobales before opening the
        /// supplier search modally, so that dialog can reach this form while it is open.
        /// </summary>
        private void btnBuscarProveedor_Click(object sender, EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnBuscarProveedores"))
            {
                try
                {
                    VariablesGlobales.FormBuscarFacturasCompra = this;
                    VariablesGlobales.Ori2 = "fcompra";
                    BuscarProveedores b = new BuscarProveedores();
                    b.ShowDialog();
                    // If Ori2 is still "fcompra" once the dialog closes, focus moves to the search
                    // button and the marker is cleared so it does not affect a later use of the
                    // supplier dialog.
                    if (VariablesGlobales.Ori2 == "fcompra")
                    {
                        btnBuscarFacturasCompra.Focus();
                        VariablesGlobales.Ori2 = null;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }


        /// <summary>
        /// Each date checkbox handler only mirrors Checked into its picker's Enabled; whether a
        /// date is used is decided by the checkbox in btnBuscar_Click.
        /// </summary>
        private void chkFechaInicial_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                txtFechaInicial.Enabled = chkFechaInicial.Checked;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void chkFechaFinal_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                txtFechaFinal.Enabled = chkFechaFinal.Checked;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void chkFechaInicialVencimiento_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                txtFechaInicialVencimiento.Enabled = chkFechaInicialVencimiento.Checked;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void chkFechaFinalVencimiento_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                txtFechaFinalVencimiento.Enabled = chkFechaFinalVencimiento.Checked;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Moving focus to the supplier search button when ticked lets the user open the supplier
        /// picker at once; unticking returns focus to the number box.
        /// </summary>
        private void chkProveedores_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                ddlProveedores.Enabled = chkProveedores.Checked;
                btnBuscarProveedores.Enabled = chkProveedores.Checked;
                if (chkProveedores.Checked)
                    ActiveControl = btnBuscarProveedores;
                else
                    txtNumero.Focus();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Re-runs the payment-form rules each time the box changes. Unticking the filter also
        /// unticks and disables both due-date boxes, because due dates are offered only together
        /// with a payment form.
        /// </summary>
        private void chkFormaPago_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                ddlFormaPago.Enabled = chkFormaPago.Checked;
                // Called directly because enabling the combo does not raise SelectedIndexChanged,
                // yet the due-date rules depend on the current selection.
                ddlFormaPago_SelectedIndexChanged(new object(), new EventArgs());
                if (!chkFormaPago.Checked)
                {
                    chkFechaInicialVencimiento.Enabled = false;
                    chkFechaInicialVencimiento.Checked = false;
                    chkFechaFinalVencimiento.Enabled = false;
                    chkFechaFinalVencimiento.Checked = false;
                }
                else
                {
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Parses the numeric prefix of the selected item and sets the due-date boxes: cash clears
        /// and disables them, credit enables them without ticking them.
        /// </summary>
        private void ddlFormaPago_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // With "1.  CONTADO" selected the prefix is 1; both boxes are unticked before
                // being disabled so no hidden due-date filter stays active.
                if (Convert.ToInt32(ddlFormaPago.Text.Split('.')[0]) == Convert.ToInt32(Enumeradores.FormasPago.Contado))
                {
                    chkFechaInicialVencimiento.Checked = false;
                    chkFechaInicialVencimiento.Enabled = false;
                    chkFechaFinalVencimiento.Checked = false;
                    chkFechaFinalVencimiento.Enabled = false;
                }
                else
                {
                    if (Convert.ToInt32(ddlFormaPago.Text.Split('.')[0]) == Convert.ToInt32(Enumeradores.FormasPago.Credito))
                    {
                        chkFechaInicialVencimiento.Enabled = true;
                        chkFechaFinalVencimiento.Enabled = true;
                    }
                    else
                    {
                        // Any other prefix is compared with the Todas value; the combo's items
                        // contain only the cash and credit prefixes.
                        if (Convert.ToInt32(ddlFormaPago.Text.Split('.')[0]) == Convert.ToInt32(Enumeradores.FormasPago.Todas))
                        {
                            chkFechaInicialVencimiento.Enabled = true;
                            chkFechaInicialVencimiento.Checked = true;
                            chkFechaFinalVencimiento.Enabled = true;
                            chkFechaInicialVencimiento.Checked = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Wired to the Click and Enter events of the number, product code and product reference
        /// boxes; its try block is empty.
        /// </summary>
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

        /// <summary>
        /// Character 13 is Enter. In the three wired boxes, Enter searches only if at least one of
        /// them contains non-blank text, then moves focus to the grid. A TextBox with any other
        /// name gets a Tab instead, and the key is marked handled.
        /// </summary>
        private void txt_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                if (e.KeyChar == Convert.ToChar(13))
                {
                    if (((TextBox)sender).Name == "txtNumero" || ((TextBox)sender).Name == "txtCodigoProducto" || ((TextBox)sender).Name == "txtReferenciaProducto")
                    {
                        if (txtNumero.Text.Trim().Length > 0 || txtCodigoProducto.Text.Trim().Length > 0 || txtReferenciaProducto.Text.Trim().Length > 0 ) btnBuscar_Click(new object(), new EventArgs());
                        grvFacturasCompra.Focus();
                    }
                    else
                    {

                        e.Handled = true;
                        SendKeys.Send("{TAB}");
                    }
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show("Error:" + ex.Message);
            }
        }

        /// <summary>
        /// RowIndex is -1 for the header row, so header double-clicks are ignored; selection
        /// happens only in picker mode, when Ori is set.
        /// </summary>
        private void grvFacturasCompra_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (VariablesGlobales.Ori != null && e.RowIndex >= 0)
                {
                    SeleccionarFila(e.RowIndex);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// SuppressKeyPress stops the grid from handling Enter itself, so the current row is still
        /// the one the user chose when it is read.
        /// </summary>
        private void grvFacturasCompra_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Enter && VariablesGlobales.Ori != null)
                {
                    if (grvFacturasCompra.Rows.Count > 0)
                    {
                        e.SuppressKeyPress = true;
                        SeleccionarFila(((DataGridView)sender).CurrentRow.Index);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Copies the chosen row into the form identified by VariablesGlobales.Ori and then closes
        /// this form; an unrecognised Ori only closes it. The grid must have Id, Numero,
        /// NombreComercialProveedor, SaldoFactura and IdProveedor columns, and Id and IdProveedor
        /// are unboxed directly as int.
        /// </summary>
        private void SeleccionarFila(int intIndex)
        {
            // Each "ice-N" branch fills slot N of the IngresarCE form with the same steps: select
            // the invoice, set the concept text from the invoice number and supplier, put the
            // outstanding balance into the value and balance boxes, set the payee type to
            // supplier, and load the payee list for this supplier.
            if (VariablesGlobales.Ori == "ice-1")
            {
                ((IngresarCE)VariablesGlobales.FormIngresarCE).CargarComboFacturasCompra1((int)grvFacturasCompra.Rows[intIndex].Cells["Id"].Value);
                ((IngresarCE)VariablesGlobales.FormIngresarCE).CargarComboConceptosContables1(3);
                ((IngresarCE)VariablesGlobales.FormIngresarCE).Concepto1.Text = "CANCELACIÓN DE FACTURA No. " + grvFacturasCompra.Rows[intIndex].Cells["Numero"].Value.ToString() + " DEL PROVEEDOR " + grvFacturasCompra.Rows[intIndex].Cells["NombreComercialProveedor"].Value.ToString();
                ((IngresarCE)VariablesGlobales.FormIngresarCE).txtValor1.Text = grvFacturasCompra.Rows[intIndex].Cells["SaldoFactura"].Value.ToString();
                ((IngresarCE)VariablesGlobales.FormIngresarCE).TipoPagadoA.SelectedIndex = Convert.ToInt32(Enumeradores.TiposPagadoA.Proveedor);
                ((IngresarCE)VariablesGlobales.FormIngresarCE).CargarComboPagadoA((int)grvFacturasCompra.Rows[intIndex].Cells["IdProveedor"].Value);
                ((IngresarCE)VariablesGlobales.FormIngresarCE).txtTotalSaldoFactura1.Text = grvFacturasCompra.Rows[intIndex].Cells["SaldoFactura"].Value.ToString();
                ((IngresarCE)VariablesGlobales.FormIngresarCE).HabilitaObjetosCuandoFacturaCompra(1, false);
            }
            else
            {
                // Same steps as slot 1, targeting the slot-2 members of IngresarCE.
                if (VariablesGlobales.Ori == "ice-2")
                {
                    ((IngresarCE)VariablesGlobales.FormIngresarCE).CargarComboFacturasCompra2((int)grvFacturasCompra.Rows[intIndex].Cells["Id"].Value);
                    ((IngresarCE)VariablesGlobales.FormIngresarCE).CargarComboConceptosContables2(3);
                    ((IngresarCE)VariablesGlobales.FormIngresarCE).Concepto2.Text = "CANCELACIÓN DE FACTURA No. " + grvFacturasCompra.Rows[intIndex].Cells["Numero"].Value.ToString() + " DEL PROVEEDOR " + grvFacturasCompra.Rows[intIndex].Cells["NombreComercialProveedor"].Value.ToString();
                    ((IngresarCE)VariablesGlobales.FormIngresarCE).txtValor2.Text = grvFacturasCompra.Rows[intIndex].Cells["SaldoFactura"].Value.ToString();
                    ((IngresarCE)VariablesGlobales.FormIngresarCE).TipoPagadoA.SelectedIndex = Convert.ToInt32(Enumeradores.TiposPagadoA.Proveedor);
                    ((IngresarCE)VariablesGlobales.FormIngresarCE).CargarComboPagadoA((int)grvFacturasCompra.Rows[intIndex].Cells["IdProveedor"].Value);
                    ((IngresarCE)VariablesGlobales.FormIngresarCE).txtTotalSaldoFactura2.Text = grvFacturasCompra.Rows[intIndex].Cells["SaldoFactura"].Value.ToString();
                    ((IngresarCE)VariablesGlobales.FormIngresarCE).HabilitaObjetosCuandoFacturaCompra(2, false);
                }
                else
                {
                    // Same steps as slot 1, targeting the slot-3 members of IngresarCE.
                    if (VariablesGlobales.Ori == "ice-3")
                    {
                        ((IngresarCE)VariablesGlobales.FormIngresarCE).CargarComboFacturasCompra3((int)grvFacturasCompra.Rows[intIndex].Cells["Id"].Value);
                        ((IngresarCE)VariablesGlobales.FormIngresarCE).CargarComboConceptosContables3(3);
                        ((IngresarCE)VariablesGlobales.FormIngresarCE).Concepto3.Text = "CANCELACIÓN DE FACTURA No. " + grvFacturasCompra.Rows[intIndex].Cells["Numero"].Value.ToString() + " DEL PROVEEDOR " + grvFacturasCompra.Rows[intIndex].Cells["NombreComercialProveedor"].Value.ToString();
                        ((IngresarCE)VariablesGlobales.FormIngresarCE).txtValor3.Text = grvFacturasCompra.Rows[intIndex].Cells["SaldoFactura"].Value.ToString();
                        ((IngresarCE)VariablesGlobales.FormIngresarCE).TipoPagadoA.SelectedIndex = Convert.ToInt32(Enumeradores.TiposPagadoA.Proveedor);
                        ((IngresarCE)VariablesGlobales.FormIngresarCE).CargarComboPagadoA((int)grvFacturasCompra.Rows[intIndex].Cells["IdProveedor"].Value);
                        ((IngresarCE)VariablesGlobales.FormIngresarCE).txtTotalSaldoFactura3.Text = grvFacturasCompra.Rows[intIndex].Cells["SaldoFactura"].Value.ToString();
                        ((IngresarCE)VariablesGlobales.FormIngresarCE).HabilitaObjetosCuandoFacturaCompra(3, false);
                    }
                    else
                    {
                        // Same steps as slot 1, targeting the slot-4 members of IngresarCE.
                        if (VariablesGlobales.Ori == "ice-4")
                        {
                            ((IngresarCE)VariablesGlobales.FormIngresarCE).CargarComboFacturasCompra4((int)grvFacturasCompra.Rows[intIndex].Cells["Id"].Value);
                            ((IngresarCE)VariablesGlobales.FormIngresarCE).CargarComboConceptosContables4(3);
                            ((IngresarCE)VariablesGlobales.FormIngresarCE).Concepto4.Text = "CANCELACIÓN DE FACTURA No. " + grvFacturasCompra.Rows[intIndex].Cells["Numero"].Value.ToString() + " DEL PROVEEDOR " + grvFacturasCompra.Rows[intIndex].Cells["NombreComercialProveedor"].Value.ToString();
                            ((IngresarCE)VariablesGlobales.FormIngresarCE).txtValor4.Text = grvFacturasCompra.Rows[intIndex].Cells["SaldoFactura"].Value.ToString();
                            ((IngresarCE)VariablesGlobales.FormIngresarCE).TipoPagadoA.SelectedIndex = Convert.ToInt32(Enumeradores.TiposPagadoA.Proveedor);
                            ((IngresarCE)VariablesGlobales.FormIngresarCE).CargarComboPagadoA((int)grvFacturasCompra.Rows[intIndex].Cells["IdProveedor"].Value);
                            ((IngresarCE)VariablesGlobales.FormIngresarCE).txtTotalSaldoFactura4.Text = grvFacturasCompra.Rows[intIndex].Cells["SaldoFactura"].Value.ToString();
                            ((IngresarCE)VariablesGlobales.FormIngresarCE).HabilitaObjetosCuandoFacturaCompra(4, false);
                        }
                        else
                        {
                            // Same steps as slot 1, targeting the slot-5 members of IngresarCE.
                            if (VariablesGlobales.Ori == "ice-5")
                            {
                                ((IngresarCE)VariablesGlobales.FormIngresarCE).CargarComboFacturasCompra5((int)grvFacturasCompra.Rows[intIndex].Cells["Id"].Value);
                                ((IngresarCE)VariablesGlobales.FormIngresarCE).CargarComboConceptosContables5(3);
                                ((IngresarCE)VariablesGlobales.FormIngresarCE).Concepto5.Text = "CANCELACIÓN DE FACTURA No. " + grvFacturasCompra.Rows[intIndex].Cells["Numero"].Value.ToString() + " DEL PROVEEDOR " + grvFacturasCompra.Rows[intIndex].Cells["NombreComercialProveedor"].Value.ToString();
                                ((IngresarCE)VariablesGlobales.FormIngresarCE).txtValor5.Text = grvFacturasCompra.Rows[intIndex].Cells["SaldoFactura"].Value.ToString();
                                ((IngresarCE)VariablesGlobales.FormIngresarCE).TipoPagadoA.SelectedIndex = Convert.ToInt32(Enumeradores.TiposPagadoA.Proveedor);
                                ((IngresarCE)VariablesGlobales.FormIngresarCE).CargarComboPagadoA((int)grvFacturasCompra.Rows[intIndex].Cells["IdProveedor"].Value);
                                ((IngresarCE)VariablesGlobales.FormIngresarCE).txtTotalSaldoFactura5.Text = grvFacturasCompra.Rows[intIndex].Cells["SaldoFactura"].Value.ToString();
                                ((IngresarCE)VariablesGlobales.FormIngresarCE).HabilitaObjetosCuandoFacturaCompra(5, false);
                            }
                            else
                            {
                                // For the support-document form, a one-row table with Id and
                                // BasadoEn columns becomes the data source of its ddlBasadoEn
                                // combo, so that combo shows only the chosen invoice.
                                if (VariablesGlobales.Ori == "idsoporte")
                                {
                                    DataTable dtBasadoEn = new DataTable("BasadoEn");
                                    dtBasadoEn.Columns.Add(new DataColumn("Id", Type.GetType("System.Int32")));
                                    dtBasadoEn.Columns.Add(new DataColumn("BasadoEn", Type.GetType("System.String")));
                                    DataRow row = dtBasadoEn.NewRow();
                                    row["Id"] = Convert.ToInt32(grvFacturasCompra.Rows[intIndex].Cells["Id"].Value);
                                    // Decimal.Round with no mode rounds half to even, so a
                                    // TotalNeto of 1234.56 shows as 1235 and 1234.5 shows as 1234;
                                    // the date uses the culture's short date format.
                                    row["BasadoEn"] = grvFacturasCompra.Rows[intIndex].Cells["NumeroListado"].Value.ToString() + ", FECHA: " + Convert.ToDateTime(grvFacturasCompra.Rows[intIndex].Cells["Fecha"].Value).ToShortDateString() + ", TOTAL: " + Decimal.Round(Convert.ToDecimal(grvFacturasCompra.Rows[intIndex].Cells["TotalNeto"].Value), 0).ToString() + ", PROVEEDOR: " + grvFacturasCompra.Rows[intIndex].Cells["NombreComercialProveedor"].Value.ToString() + ", FORMA DE PAGO: " + grvFacturasCompra.Rows[intIndex].Cells["FormaPago"].Value.ToString();
                                    dtBasadoEn.Rows.Add(row);
                                    ((IngresarDocumentoSoporte)VariablesGlobales.FormIngresarDocumentoSoporte).ddlBasadoEn.DataSource = dtBasadoEn;
                                }
                                else
                                {
                                    // For the BuscarCE form only the invoice Id is passed on; Id
                                    // is converted rather than cast here.
                                    if (VariablesGlobales.Ori == "bce")
                                    {
                                        ((BuscarCE)VariablesGlobales.FormBuscarCE).CargarComboFacturasCompra(Convert.ToInt32(grvFacturasCompra.Rows[intIndex].Cells["Id"].Value));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Runs after every branch, so a selection always closes the picker, even when Ori
            // matches no branch.
            Utilidadess.CerrarFormulario(this);
        }

        /// <summary>
        /// Passes intValueMember to the supplier query as Id. With the default -1, a placeholder
        /// row with Id "-1" and the text "BUSQUE UN PROVEEDOR" is inserted at index 0 so the combo
        /// opens on a prompt; with a real id no placeholder is added.
        /// </summary>
        public void CargarComboProveedores(int intValueMember = -1)
        {
            Logica.Proveedores objetoProveedores = new Logica.Proveedores();
            objetoProveedores.Id = intValueMember;
            objetoProveedores.ConsultarProveedores();
            if (intValueMember == -1)
            {
                DataRow row = objetoProveedores.DT.NewRow();
                // The placeholder uses the combo's ValueMember and DisplayMember names (Id and
                // NombreComercial), so the query table must contain both columns.
                row[ddlProveedores.ValueMember] = "-1";
                row[ddlProveedores.DisplayMember] = "BUSQUE UN PROVEEDOR";
                objetoProveedores.DT.Rows.InsertAt(row, 0);
            }
            // Setting DataSource replaces the list each time, so the second call in Load fully
            // replaces the first list.
            this.ddlProveedores.DataSource = objetoProveedores.DT;
        }

        /// <summary>
        /// Hides internal columns, applies currency format with right alignment to the amount
        /// columns, centres the dates and sets the Spanish headers. Each name must exist in the
        /// bound table; a missing one makes the lookup return null and throw, which btnBuscar_Click
        /// reports in its message box.
        /// </summary>
        private void FormatearGrilla()
        {
            grvFacturasCompra.Columns["Id"].Visible = false;
            grvFacturasCompra.Columns["IdEmpresa"].Visible = false;
            grvFacturasCompra.Columns["IdProyecto"].Visible = false;
            grvFacturasCompra.Columns["Proyecto"].Visible = false;
            grvFacturasCompra.Columns["Numero"].Visible = false;
            grvFacturasCompra.Columns["IdFormaPago"].Visible = false;
            grvFacturasCompra.Columns["IdProveedor"].Visible = false;
            grvFacturasCompra.Columns["Vendedor"].Visible = false;
            grvFacturasCompra.Columns["IdOrdenCompra"].Visible = false;
            grvFacturasCompra.Columns["TotalBruto"].Visible = false;
            grvFacturasCompra.Columns["TotalDescuento"].Visible = false;
            grvFacturasCompra.Columns["TotalIva"].Visible = false;
            grvFacturasCompra.Columns["ReteIva"].Visible = false;
            grvFacturasCompra.Columns["ReteIca"].Visible = false;
            grvFacturasCompra.Columns["ReteRenta"].Visible = false;
            grvFacturasCompra.Columns["Ajuste"].Visible = false;
            grvFacturasCompra.Columns["Entrego"].Visible = false;
            grvFacturasCompra.Columns["IdEmpleadoRecibio"].Visible = false;
            grvFacturasCompra.Columns["IdUsuarioInserto"].Visible = false;
            grvFacturasCompra.Columns["FechaInserto"].Visible = false;
            grvFacturasCompra.Columns["IdUsuarioModifico"].Visible = false;
            grvFacturasCompra.Columns["FechaModifico"].Visible = false;
            grvFacturasCompra.Columns["Observaciones"].Visible = false;
            grvFacturasCompra.Columns["Anulado"].Visible = false;
            grvFacturasCompra.Columns["IdResolucion"].Visible = false;
            grvFacturasCompra.Columns["Resolucion"].Visible = false;
            grvFacturasCompra.Columns["Flete"].Visible = false;
            // The "c" format shows amounts in the current culture's currency, matching the totals
            // labels.
            grvFacturasCompra.Columns["TotalNeto"].DefaultCellStyle.Format = "c";
            grvFacturasCompra.Columns["AbonadoFactura"].DefaultCellStyle.Format = "c";
            grvFacturasCompra.Columns["SaldoFactura"].DefaultCellStyle.Format = "c";
            grvFacturasCompra.Columns["TotalNeto"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvFacturasCompra.Columns["AbonadoFactura"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvFacturasCompra.Columns["SaldoFactura"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvFacturasCompra.Columns["Fecha"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvFacturasCompra.Columns["FechaVencimiento"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvFacturasCompra.Columns["NumeroListado"].HeaderText = "NUMERO";
            grvFacturasCompra.Columns["Fecha"].HeaderText = "FECHA";
            grvFacturasCompra.Columns["NombreComercialProveedor"].HeaderText = "PROVEEDOR";
            grvFacturasCompra.Columns["FormaPago"].HeaderText = "FORMA DE PAGO";
            grvFacturasCompra.Columns["FechaVencimiento"].HeaderText = "VENCIMIENTO";
            grvFacturasCompra.Columns["TotalNeto"].HeaderText = "TOTAL";
            grvFacturasCompra.Columns["AbonadoFactura"].HeaderText = "ABONADO";
            grvFacturasCompra.Columns["SaldoFactura"].HeaderText = "SALDO";
        }

    }
}
