namespace FacturacionWindows
{
    partial class ReportarFacturasVenta
    {
        /// <summary>
        /// Variable del diseñador requerida.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Limpiar los recursos que se estén usando.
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

        #region Código generado por el Diseñador de Windows Forms

        /// <summary>
        /// Método necesario para admitir el Diseñador. No se puede modificar
        /// el contenido de este método con el editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            Microsoft.Reporting.WinForms.ReportDataSource reportDataSource1 = new Microsoft.Reporting.WinForms.ReportDataSource();
            this.label1 = new System.Windows.Forms.Label();
            this.gbOtrosFiltros = new System.Windows.Forms.GroupBox();
            this.datFechaFinal = new System.Windows.Forms.DateTimePicker();
            this.datFechaInicial = new System.Windows.Forms.DateTimePicker();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.btnReportarTotalesVentas = new System.Windows.Forms.Button();
            this.rpvTotalesVentas = new Microsoft.Reporting.WinForms.ReportViewer();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.btnLimpiarResoluciones = new System.Windows.Forms.Button();
            this.btnTodasResoluciones = new System.Windows.Forms.Button();
            this.lsbResolucionesFacturasVenta = new System.Windows.Forms.ListBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnBorrarCliente = new System.Windows.Forms.Button();
            this.ddlClientes = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.btnBuscarCliente = new System.Windows.Forms.Button();
            this.dataSetFacturasVentas = new FacturacionWindows.DataSetFacturasVentas();
            this.consultarReportesDatosBasicosTableAdapter1 = new FacturacionWindows.DataSetFacturasVentasTableAdapters.ConsultarReportesDatosBasicosTableAdapter();
            this.consultarFacturasVentaReporteVentasTableAdapter = new FacturacionWindows.DataSetFacturasVentasTableAdapters.ConsultarFacturasVentaReporteVentasTableAdapter();
            this.lblReporteAImprimir = new System.Windows.Forms.Label();
            this.ddlFormaPago = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.dataSetTotalesVentas = new FacturacionWindows.DataSetTotalesVentas();
            this.consultarReportesDatosBasicosTableAdapter = new FacturacionWindows.DataSetTotalesVentasTableAdapters.ConsultarReportesDatosBasicosTableAdapter();
            this.consultarFacturasVentaReporteVentasCantFacturasTableAdapter = new FacturacionWindows.DataSetTotalesVentasTableAdapters.ConsultarFacturasVentaReporteVentasCantFacturasTableAdapter();
            this.consultarFacturasVentaDispositivosTableAdapter = new FacturacionWindows.DataSetTotalesVentasTableAdapters.ConsultarFacturasVentaDispositivosTableAdapter();
            this.consultarFacturasVentaReporteVentasTotalesTableAdapter = new FacturacionWindows.DataSetTotalesVentasTableAdapters.ConsultarFacturasVentaReporteVentasTableAdapter();
            this.consultarCIXMedioPagoComprobanteInformeDiarioTableAdapter = new FacturacionWindows.DataSetTotalesVentasTableAdapters.ConsultarCIXMedioPagoComprobanteInformeDiarioTableAdapter();
            this.consultarNotasCreditoReporteVentasTableAdapter = new FacturacionWindows.DataSetTotalesVentasTableAdapters.ConsultarNotasCreditoReporteVentasTableAdapter();
            this.gbOtrosFiltros.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSetFacturasVentas)).BeginInit();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSetTotalesVentas)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.Blue;
            this.label1.Location = new System.Drawing.Point(17, 30);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(277, 25);
            this.label1.TabIndex = 39;
            this.label1.Text = "Reportar Facturas de Ven&ta";
            // 
            // gbOtrosFiltros
            // 
            this.gbOtrosFiltros.Controls.Add(this.datFechaFinal);
            this.gbOtrosFiltros.Controls.Add(this.datFechaInicial);
            this.gbOtrosFiltros.Controls.Add(this.label3);
            this.gbOtrosFiltros.Controls.Add(this.label2);
            this.gbOtrosFiltros.Location = new System.Drawing.Point(17, 153);
            this.gbOtrosFiltros.Name = "gbOtrosFiltros";
            this.gbOtrosFiltros.Size = new System.Drawing.Size(211, 116);
            this.gbOtrosFiltros.TabIndex = 134;
            this.gbOtrosFiltros.TabStop = false;
            this.gbOtrosFiltros.Text = "Fechas";
            // 
            // datFechaFinal
            // 
            this.datFechaFinal.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.datFechaFinal.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.datFechaFinal.Location = new System.Drawing.Point(76, 67);
            this.datFechaFinal.Name = "datFechaFinal";
            this.datFechaFinal.ShowCheckBox = true;
            this.datFechaFinal.Size = new System.Drawing.Size(118, 20);
            this.datFechaFinal.TabIndex = 116;
            // 
            // datFechaInicial
            // 
            this.datFechaInicial.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.datFechaInicial.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.datFechaInicial.Location = new System.Drawing.Point(76, 36);
            this.datFechaInicial.Name = "datFechaInicial";
            this.datFechaInicial.ShowCheckBox = true;
            this.datFechaInicial.Size = new System.Drawing.Size(118, 20);
            this.datFechaInicial.TabIndex = 115;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(7, 71);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(65, 12);
            this.label3.TabIndex = 114;
            this.label3.Text = "FECHA FIN";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(10, 40);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(62, 12);
            this.label2.TabIndex = 112;
            this.label2.Text = "FECHA INI";
            // 
            // btnReportarTotalesVentas
            // 
            this.btnReportarTotalesVentas.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnReportarTotalesVentas.Location = new System.Drawing.Point(713, 60);
            this.btnReportarTotalesVentas.Name = "btnReportarTotalesVentas";
            this.btnReportarTotalesVentas.Size = new System.Drawing.Size(113, 34);
            this.btnReportarTotalesVentas.TabIndex = 136;
            this.btnReportarTotalesVentas.Text = "TOTALES (F12)";
            this.btnReportarTotalesVentas.UseVisualStyleBackColor = true;
            this.btnReportarTotalesVentas.Click += new System.EventHandler(this.btnReportarTotalesVentas_Click);
            // 
            // rpvTotalesVentas
            // 
            this.rpvTotalesVentas.DocumentMapWidth = 10;
            reportDataSource1.Name = "DataSet1";
            reportDataSource1.Value = null;
            this.rpvTotalesVentas.LocalReport.DataSources.Add(reportDataSource1);
            this.rpvTotalesVentas.LocalReport.ReportEmbeddedResource = "FacturacionWindows.Reportes.NotasCreditoTirilla.rdlc";
            this.rpvTotalesVentas.Location = new System.Drawing.Point(713, 31);
            this.rpvTotalesVentas.Name = "rpvTotalesVentas";
            this.rpvTotalesVentas.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.rpvTotalesVentas.ShowBackButton = false;
            this.rpvTotalesVentas.ShowContextMenu = false;
            this.rpvTotalesVentas.ShowCredentialPrompts = false;
            this.rpvTotalesVentas.ShowDocumentMapButton = false;
            this.rpvTotalesVentas.ShowFindControls = false;
            this.rpvTotalesVentas.ShowPageNavigationControls = false;
            this.rpvTotalesVentas.ShowParameterPrompts = false;
            this.rpvTotalesVentas.ShowProgress = false;
            this.rpvTotalesVentas.ShowPromptAreaButton = false;
            this.rpvTotalesVentas.ShowRefreshButton = false;
            this.rpvTotalesVentas.ShowStopButton = false;
            this.rpvTotalesVentas.ShowZoomControl = false;
            this.rpvTotalesVentas.Size = new System.Drawing.Size(113, 24);
            this.rpvTotalesVentas.TabIndex = 137;
            this.rpvTotalesVentas.RenderingComplete += new Microsoft.Reporting.WinForms.RenderingCompleteEventHandler(this.rpvTotalesVentas_RenderingComplete);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.btnLimpiarResoluciones);
            this.groupBox2.Controls.Add(this.btnTodasResoluciones);
            this.groupBox2.Controls.Add(this.lsbResolucionesFacturasVenta);
            this.groupBox2.Location = new System.Drawing.Point(234, 153);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(585, 116);
            this.groupBox2.TabIndex = 138;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Resoluciones";
            // 
            // btnLimpiarResoluciones
            // 
            this.btnLimpiarResoluciones.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnLimpiarResoluciones.Location = new System.Drawing.Point(455, 9);
            this.btnLimpiarResoluciones.Name = "btnLimpiarResoluciones";
            this.btnLimpiarResoluciones.Size = new System.Drawing.Size(121, 18);
            this.btnLimpiarResoluciones.TabIndex = 126;
            this.btnLimpiarResoluciones.Text = "LIMPIAR TODO";
            this.btnLimpiarResoluciones.UseVisualStyleBackColor = true;
            this.btnLimpiarResoluciones.Click += new System.EventHandler(this.btnLimpiarResoluciones_Click);
            // 
            // btnTodasResoluciones
            // 
            this.btnTodasResoluciones.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnTodasResoluciones.Location = new System.Drawing.Point(335, 9);
            this.btnTodasResoluciones.Name = "btnTodasResoluciones";
            this.btnTodasResoluciones.Size = new System.Drawing.Size(121, 18);
            this.btnTodasResoluciones.TabIndex = 125;
            this.btnTodasResoluciones.Text = "SELECCIONAR TODO";
            this.btnTodasResoluciones.UseVisualStyleBackColor = true;
            this.btnTodasResoluciones.Click += new System.EventHandler(this.btnTodasResoluciones_Click);
            // 
            // lsbResolucionesFacturasVenta
            // 
            this.lsbResolucionesFacturasVenta.DisplayMember = "Resolucion";
            this.lsbResolucionesFacturasVenta.FormattingEnabled = true;
            this.lsbResolucionesFacturasVenta.HorizontalScrollbar = true;
            this.lsbResolucionesFacturasVenta.Location = new System.Drawing.Point(6, 27);
            this.lsbResolucionesFacturasVenta.Name = "lsbResolucionesFacturasVenta";
            this.lsbResolucionesFacturasVenta.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
            this.lsbResolucionesFacturasVenta.Size = new System.Drawing.Size(569, 82);
            this.lsbResolucionesFacturasVenta.Sorted = true;
            this.lsbResolucionesFacturasVenta.TabIndex = 94;
            this.lsbResolucionesFacturasVenta.ValueMember = "Id";
            this.lsbResolucionesFacturasVenta.SelectedIndexChanged += new System.EventHandler(this.lsbResolucionesFacturasVenta_SelectedIndexChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnBorrarCliente);
            this.groupBox1.Controls.Add(this.ddlClientes);
            this.groupBox1.Controls.Add(this.label8);
            this.groupBox1.Controls.Add(this.btnBuscarCliente);
            this.groupBox1.Location = new System.Drawing.Point(17, 106);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(573, 44);
            this.groupBox1.TabIndex = 139;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Cliente";
            // 
            // btnBorrarCliente
            // 
            this.btnBorrarCliente.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBorrarCliente.Image = global::FacturacionWindows.Properties.Resources.icoDelete16X16;
            this.btnBorrarCliente.Location = new System.Drawing.Point(538, 15);
            this.btnBorrarCliente.Name = "btnBorrarCliente";
            this.btnBorrarCliente.Size = new System.Drawing.Size(30, 22);
            this.btnBorrarCliente.TabIndex = 142;
            this.btnBorrarCliente.UseVisualStyleBackColor = true;
            this.btnBorrarCliente.Click += new System.EventHandler(this.btnBorrarCliente_Click);
            // 
            // ddlClientes
            // 
            this.ddlClientes.DisplayMember = "NombreComercial";
            this.ddlClientes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlClientes.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F);
            this.ddlClientes.FormattingEnabled = true;
            this.ddlClientes.Location = new System.Drawing.Point(74, 16);
            this.ddlClientes.Name = "ddlClientes";
            this.ddlClientes.Size = new System.Drawing.Size(435, 20);
            this.ddlClientes.TabIndex = 72;
            this.ddlClientes.ValueMember = "Id";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label8.Location = new System.Drawing.Point(9, 19);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(51, 12);
            this.label8.TabIndex = 73;
            this.label8.Text = "CLIENTE";
            // 
            // btnBuscarCliente
            // 
            this.btnBuscarCliente.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBuscarCliente.Image = global::FacturacionWindows.Properties.Resources.icoBuscar16x16;
            this.btnBuscarCliente.Location = new System.Drawing.Point(509, 15);
            this.btnBuscarCliente.Name = "btnBuscarCliente";
            this.btnBuscarCliente.Size = new System.Drawing.Size(30, 22);
            this.btnBuscarCliente.TabIndex = 75;
            this.btnBuscarCliente.UseVisualStyleBackColor = true;
            this.btnBuscarCliente.Click += new System.EventHandler(this.btnBuscarCliente_Click);
            // 
            // dataSetFacturasVentas
            // 
            this.dataSetFacturasVentas.DataSetName = "DataSetFacturasVentas";
            this.dataSetFacturasVentas.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            // 
            // consultarReportesDatosBasicosTableAdapter1
            // 
            this.consultarReportesDatosBasicosTableAdapter1.ClearBeforeFill = true;
            // 
            // consultarFacturasVentaReporteVentasTableAdapter
            // 
            this.consultarFacturasVentaReporteVentasTableAdapter.ClearBeforeFill = true;
            // 
            // lblReporteAImprimir
            // 
            this.lblReporteAImprimir.AutoSize = true;
            this.lblReporteAImprimir.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblReporteAImprimir.Location = new System.Drawing.Point(19, 60);
            this.lblReporteAImprimir.Name = "lblReporteAImprimir";
            this.lblReporteAImprimir.Size = new System.Drawing.Size(120, 13);
            this.lblReporteAImprimir.TabIndex = 118;
            this.lblReporteAImprimir.Text = "ÚLTIMO: NINGUNO";
            this.lblReporteAImprimir.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // ddlFormaPago
            // 
            this.ddlFormaPago.DisplayMember = "FormaPago";
            this.ddlFormaPago.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlFormaPago.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ddlFormaPago.FormattingEnabled = true;
            this.ddlFormaPago.Location = new System.Drawing.Point(95, 16);
            this.ddlFormaPago.Name = "ddlFormaPago";
            this.ddlFormaPago.Size = new System.Drawing.Size(118, 20);
            this.ddlFormaPago.TabIndex = 142;
            this.ddlFormaPago.ValueMember = "Id";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(6, 19);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(80, 12);
            this.label6.TabIndex = 143;
            this.label6.Text = "FORMA PAGO";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.ddlFormaPago);
            this.groupBox3.Controls.Add(this.label6);
            this.groupBox3.Location = new System.Drawing.Point(596, 106);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(223, 44);
            this.groupBox3.TabIndex = 144;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Forma de Pago(Facturas)";
            // 
            // dataSetTotalesVentas
            // 
            this.dataSetTotalesVentas.DataSetName = "DataSetTotalesVentas";
            this.dataSetTotalesVentas.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            // 
            // consultarReportesDatosBasicosTableAdapter
            // 
            this.consultarReportesDatosBasicosTableAdapter.ClearBeforeFill = true;
            // 
            // consultarFacturasVentaReporteVentasCantFacturasTableAdapter
            // 
            this.consultarFacturasVentaReporteVentasCantFacturasTableAdapter.ClearBeforeFill = true;
            // 
            // consultarFacturasVentaDispositivosTableAdapter
            // 
            this.consultarFacturasVentaDispositivosTableAdapter.ClearBeforeFill = true;
            // 
            // consultarFacturasVentaReporteVentasTotalesTableAdapter
            // 
            this.consultarFacturasVentaReporteVentasTotalesTableAdapter.ClearBeforeFill = true;
            // 
            // consultarCIXMedioPagoComprobanteInformeDiarioTableAdapter
            // 
            this.consultarCIXMedioPagoComprobanteInformeDiarioTableAdapter.ClearBeforeFill = true;
            // 
            // consultarNotasCreditoReporteVentasTableAdapter
            // 
            this.consultarNotasCreditoReporteVentasTableAdapter.ClearBeforeFill = true;
            // 
            // ReportarFacturasVenta
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(844, 273);
            this.ControlBox = true;
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.lblReporteAImprimir);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.rpvTotalesVentas);
            this.Controls.Add(this.btnReportarTotalesVentas);
            this.Controls.Add(this.gbOtrosFiltros);
            this.Controls.Add(this.label1);
            this.KeyPreview = true;
            this.MaximumSize = new System.Drawing.Size(860, 312);
            this.MinimumSize = new System.Drawing.Size(860, 312);
            this.Name = "ReportarFacturasVenta";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Reportar Facturas de Venta";
            this.Load += new System.EventHandler(this.ReportarTotalesVentas_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ReportarTotalesVentas_KeyDown);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.gbOtrosFiltros, 0);
            this.Controls.SetChildIndex(this.btnReportarTotalesVentas, 0);
            this.Controls.SetChildIndex(this.rpvTotalesVentas, 0);
            this.Controls.SetChildIndex(this.groupBox2, 0);
            this.Controls.SetChildIndex(this.groupBox1, 0);
            this.Controls.SetChildIndex(this.lblReporteAImprimir, 0);
            this.Controls.SetChildIndex(this.groupBox3, 0);
            this.gbOtrosFiltros.ResumeLayout(false);
            this.gbOtrosFiltros.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSetFacturasVentas)).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSetTotalesVentas)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox gbOtrosFiltros;
        private System.Windows.Forms.Button btnReportarTotalesVentas;
        private Microsoft.Reporting.WinForms.ReportViewer rpvTotalesVentas;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.ListBox lsbResolucionesFacturasVenta;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox ddlClientes;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Button btnBuscarCliente;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private DataSetTotalesVentas dataSetTotalesVentas;
        private DataSetTotalesVentasTableAdapters.ConsultarReportesDatosBasicosTableAdapter consultarReportesDatosBasicosTableAdapter;
        private DataSetTotalesVentasTableAdapters.ConsultarFacturasVentaReporteVentasContadoTableAdapter consultarFacturasVentaReporteVentasContadoTableAdapter;
        private DataSetTotalesVentasTableAdapters.ConsultarFacturasVentaReporteVentasCreditoTableAdapter consultarFacturasVentaReporteVentasCreditoTableAdapter;
        private DataSetTotalesVentasTableAdapters.ConsultarFacturasVentaReporteVentasCantFacturasTableAdapter consultarFacturasVentaReporteVentasCantFacturasTableAdapter;
        private DataSetFacturasVentas dataSetFacturasVentas;
        private DataSetFacturasVentasTableAdapters.ConsultarReportesDatosBasicosTableAdapter consultarReportesDatosBasicosTableAdapter1;
        private DataSetFacturasVentasTableAdapters.ConsultarFacturasVentaReporteVentasTableAdapter consultarFacturasVentaReporteVentasTableAdapter;
        private System.Windows.Forms.Label lblReporteAImprimir;
        private System.Windows.Forms.Button btnBorrarCliente;
        private System.Windows.Forms.Button btnLimpiarResoluciones;
        private System.Windows.Forms.Button btnTodasResoluciones;
        private System.Windows.Forms.ComboBox ddlFormaPago;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.DateTimePicker datFechaFinal;
        private System.Windows.Forms.DateTimePicker datFechaInicial;
        private DataSetTotalesVentasTableAdapters.ConsultarFacturasVentaDispositivosTableAdapter consultarFacturasVentaDispositivosTableAdapter;
        private DataSetTotalesVentasTableAdapters.ConsultarFacturasVentaReporteVentasTableAdapter consultarFacturasVentaReporteVentasTotalesTableAdapter;
        private DataSetTotalesVentasTableAdapters.ConsultarCIXMedioPagoComprobanteInformeDiarioTableAdapter consultarCIXMedioPagoComprobanteInformeDiarioTableAdapter;
        private DataSetTotalesVentasTableAdapters.ConsultarNotasCreditoReporteVentasTableAdapter consultarNotasCreditoReporteVentasTableAdapter;
    }
}
