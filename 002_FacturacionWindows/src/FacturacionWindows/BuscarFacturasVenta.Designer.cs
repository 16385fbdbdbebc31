namespace FacturacionWindows
{
    partial class BuscarFacturasVenta
    {
        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.grvFacturasVenta = new System.Windows.Forms.DataGridView();
            this.btnBuscarFacturasVenta = new System.Windows.Forms.Button();
            this.lblTotalFacturas = new System.Windows.Forms.Label();
            this.lblTotalAbonos = new System.Windows.Forms.Label();
            this.lblTotalSaldos = new System.Windows.Forms.Label();
            this.btnImprimirFactura = new System.Windows.Forms.Button();
            this.rpvFacturaVenta = new Microsoft.Reporting.WinForms.ReportViewer();
            this.rpvApartado = new Microsoft.Reporting.WinForms.ReportViewer();
            this.btnFacturarApartado = new System.Windows.Forms.Button();
            this.dataSetFacturaVenta = new FacturacionWindows.DataSetFacturaVenta();
            this.consultarFacturasVentaReporteTableAdapter = new DataSetFacturaVentaTableAdapters.ConsultarFacturasVentaReporteTableAdapter();
            this.consultarCIApartadosTableAdapter = new DataSetFacturaVentaTableAdapters.ConsultarCIApartadosTableAdapter();
            this.consultarReportesDatosBasicosTableAdapter = new DataSetFacturaVentaTableAdapters.ConsultarReportesDatosBasicosTableAdapter();
            this.ddlEmpleadoElaboro = new System.Windows.Forms.ComboBox();
            this.ddlFormaPago = new System.Windows.Forms.ComboBox();
            this.ddlEstadoDian = new System.Windows.Forms.ComboBox();
            this.chkVerCuentas = new System.Windows.Forms.CheckBox();
            this.txtFechaFinal = new System.Windows.Forms.DateTimePicker();
            this.txtFechaInicial = new System.Windows.Forms.DateTimePicker();
            this.txtNumero = new System.Windows.Forms.TextBox();
            this.ddlClientes = new System.Windows.Forms.ComboBox();
            this.btnBuscarCliente = new System.Windows.Forms.Button();
            this.lblTotalNotasDebito = new System.Windows.Forms.Label();
            this.lblTotalNotasCredito = new System.Windows.Forms.Label();
            this.lblTotalNeto = new System.Windows.Forms.Label();
            this.lblTotalReembolsos = new System.Windows.Forms.Label();
            this.txtTotalFinal = new System.Windows.Forms.TextBox();
            this.txtTotalInicial = new System.Windows.Forms.TextBox();
            this.btnBorrarCliente = new System.Windows.Forms.Button();
            this.btnModificarFactura = new System.Windows.Forms.Button();
            this.dataSetCotizacion = new FacturacionWindows.DataSetCotizacion();
            this.consultarFacturasVentaReporteCotizacionTableAdapter = new DataSetCotizacionTableAdapters.ConsultarFacturasVentaReporteTableAdapter();
            this.consultarReportesDatosBasicosCotizacionTableAdapter = new DataSetCotizacionTableAdapters.ConsultarReportesDatosBasicosTableAdapter();
            this.rpvCotizacion = new Microsoft.Reporting.WinForms.ReportViewer();
            this.btnLimpiarResoluciones = new System.Windows.Forms.Button();
            this.btnTodasResoluciones = new System.Windows.Forms.Button();
            this.lsbResoluciones = new System.Windows.Forms.ListBox();
            this.btnAnular = new System.Windows.Forms.Button();
            this.btnReutilizar = new System.Windows.Forms.Button();
            this.lblRegistros = new System.Windows.Forms.Label();
            this.btnEnviarADian = new System.Windows.Forms.Button();
            this.btnReenviarFE = new System.Windows.Forms.Button();
            this.avisoRevisionVenta = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dataSetFacturaVenta)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataSetCotizacion)).BeginInit();
            this.SuspendLayout();
            // 
            // grvFacturasVenta
            // 
            this.grvFacturasVenta.Location = new System.Drawing.Point(10, 198);
            this.grvFacturasVenta.Size = new System.Drawing.Size(1250, 150);
            this.grvFacturasVenta.Name = "grvFacturasVenta";
            this.grvFacturasVenta.TabIndex = 0;
            this.grvFacturasVenta.AllowUserToAddRows = false;
            this.grvFacturasVenta.CellDoubleClick += this.grvFacturasVenta_CellDoubleClick;
            this.grvFacturasVenta.KeyDown += this.grvFacturasVenta_KeyDown;
            this.grvFacturasVenta.Sorted += this.grvFacturasVenta_Sorted;
            this.grvFacturasVenta.CellFormatting += this.grvFacturasVenta_CellFormatting;
            this.grvFacturasVenta.CellContentClick += this.grvFacturasVenta_CellContentClick;
            // 
            // btnBuscarFacturasVenta
            // 
            this.btnBuscarFacturasVenta.Location = new System.Drawing.Point(10, 30);
            this.btnBuscarFacturasVenta.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarFacturasVenta.Name = "btnBuscarFacturasVenta";
            this.btnBuscarFacturasVenta.TabIndex = 1;
            this.btnBuscarFacturasVenta.Text = "Buscar Facturas Venta";
            this.btnBuscarFacturasVenta.Click += this.btnBuscar_Click;
            // 
            // lblTotalFacturas
            // 
            this.lblTotalFacturas.Location = new System.Drawing.Point(220, 30);
            this.lblTotalFacturas.Size = new System.Drawing.Size(200, 23);
            this.lblTotalFacturas.Name = "lblTotalFacturas";
            this.lblTotalFacturas.TabIndex = 2;
            // 
            // lblTotalAbonos
            // 
            this.lblTotalAbonos.Location = new System.Drawing.Point(430, 30);
            this.lblTotalAbonos.Size = new System.Drawing.Size(200, 23);
            this.lblTotalAbonos.Name = "lblTotalAbonos";
            this.lblTotalAbonos.TabIndex = 3;
            // 
            // lblTotalSaldos
            // 
            this.lblTotalSaldos.Location = new System.Drawing.Point(640, 30);
            this.lblTotalSaldos.Size = new System.Drawing.Size(200, 23);
            this.lblTotalSaldos.Name = "lblTotalSaldos";
            this.lblTotalSaldos.TabIndex = 4;
            // 
            // btnImprimirFactura
            // 
            this.btnImprimirFactura.Location = new System.Drawing.Point(850, 30);
            this.btnImprimirFactura.Size = new System.Drawing.Size(200, 23);
            this.btnImprimirFactura.Name = "btnImprimirFactura";
            this.btnImprimirFactura.TabIndex = 5;
            this.btnImprimirFactura.Text = "Imprimir Factura";
            this.btnImprimirFactura.Click += this.btnImprimirFactura_Click;
            // 
            // rpvFacturaVenta
            // 
            this.rpvFacturaVenta.Location = new System.Drawing.Point(10, 356);
            this.rpvFacturaVenta.Size = new System.Drawing.Size(400, 100);
            this.rpvFacturaVenta.Name = "rpvFacturaVenta";
            this.rpvFacturaVenta.TabIndex = 6;
            this.rpvFacturaVenta.RenderingComplete += this.rpvFacturaVenta_RenderingComplete;
            // 
            // rpvApartado
            // 
            this.rpvApartado.Location = new System.Drawing.Point(430, 356);
            this.rpvApartado.Size = new System.Drawing.Size(400, 100);
            this.rpvApartado.Name = "rpvApartado";
            this.rpvApartado.TabIndex = 7;
            this.rpvApartado.RenderingComplete += this.rpvApartado_RenderingComplete;
            // 
            // btnFacturarApartado
            // 
            this.btnFacturarApartado.Location = new System.Drawing.Point(1060, 30);
            this.btnFacturarApartado.Size = new System.Drawing.Size(200, 23);
            this.btnFacturarApartado.Name = "btnFacturarApartado";
            this.btnFacturarApartado.TabIndex = 8;
            this.btnFacturarApartado.Text = "Facturar Apartado";
            this.btnFacturarApartado.Click += this.btnFacturarApartado_Click;
            // 
            // dataSetFacturaVenta
            // 
            this.dataSetFacturaVenta.DataSetName = "DataSetFacturaVenta";
            // 
            // consultarFacturasVentaReporteTableAdapter
            // 
            this.consultarFacturasVentaReporteTableAdapter.ClearBeforeFill = true;
            // 
            // consultarCIApartadosTableAdapter
            // 
            this.consultarCIApartadosTableAdapter.ClearBeforeFill = true;
            // 
            // consultarReportesDatosBasicosTableAdapter
            // 
            this.consultarReportesDatosBasicosTableAdapter.ClearBeforeFill = true;
            // 
            // ddlEmpleadoElaboro
            // 
            this.ddlEmpleadoElaboro.Location = new System.Drawing.Point(10, 58);
            this.ddlEmpleadoElaboro.Size = new System.Drawing.Size(200, 23);
            this.ddlEmpleadoElaboro.Name = "ddlEmpleadoElaboro";
            this.ddlEmpleadoElaboro.TabIndex = 9;
            this.ddlEmpleadoElaboro.DisplayMember = "NombreCompleto";
            this.ddlEmpleadoElaboro.ValueMember = "Id";
            // 
            // ddlFormaPago
            // 
            this.ddlFormaPago.Location = new System.Drawing.Point(220, 58);
            this.ddlFormaPago.Size = new System.Drawing.Size(200, 23);
            this.ddlFormaPago.Name = "ddlFormaPago";
            this.ddlFormaPago.TabIndex = 10;
            this.ddlFormaPago.DisplayMember = "FormaPago";
            this.ddlFormaPago.ValueMember = "Id";
            // 
            // ddlEstadoDian
            // 
            this.ddlEstadoDian.Location = new System.Drawing.Point(430, 58);
            this.ddlEstadoDian.Size = new System.Drawing.Size(200, 23);
            this.ddlEstadoDian.Name = "ddlEstadoDian";
            this.ddlEstadoDian.TabIndex = 11;
            this.ddlEstadoDian.DisplayMember = "EstadoDian";
            this.ddlEstadoDian.ValueMember = "Id";
            // 
            // chkVerCuentas
            // 
            this.chkVerCuentas.Location = new System.Drawing.Point(640, 58);
            this.chkVerCuentas.Size = new System.Drawing.Size(200, 23);
            this.chkVerCuentas.Name = "chkVerCuentas";
            this.chkVerCuentas.TabIndex = 12;
            this.chkVerCuentas.Text = "Ver Cuentas";
            this.chkVerCuentas.CheckedChanged += this.chkVerCuentas_CheckedChanged;
            // 
            // txtFechaFinal
            // 
            this.txtFechaFinal.Location = new System.Drawing.Point(850, 58);
            this.txtFechaFinal.Size = new System.Drawing.Size(200, 23);
            this.txtFechaFinal.Name = "txtFechaFinal";
            this.txtFechaFinal.TabIndex = 13;
            this.txtFechaFinal.ShowCheckBox = true;
            this.txtFechaFinal.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            // 
            // txtFechaInicial
            // 
            this.txtFechaInicial.Location = new System.Drawing.Point(1060, 58);
            this.txtFechaInicial.Size = new System.Drawing.Size(200, 23);
            this.txtFechaInicial.Name = "txtFechaInicial";
            this.txtFechaInicial.TabIndex = 14;
            this.txtFechaInicial.ShowCheckBox = true;
            this.txtFechaInicial.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            // 
            // txtNumero
            // 
            this.txtNumero.Location = new System.Drawing.Point(10, 86);
            this.txtNumero.Size = new System.Drawing.Size(200, 23);
            this.txtNumero.Name = "txtNumero";
            this.txtNumero.TabIndex = 15;
            this.txtNumero.KeyPress += this.txt_KeyPress;
            this.txtNumero.Enter += this.txtTodos_Enter;
            // 
            // ddlClientes
            // 
            this.ddlClientes.Location = new System.Drawing.Point(220, 86);
            this.ddlClientes.Size = new System.Drawing.Size(200, 23);
            this.ddlClientes.Name = "ddlClientes";
            this.ddlClientes.TabIndex = 16;
            this.ddlClientes.DisplayMember = "NombresApellidosNombreComercialRazonSocial";
            this.ddlClientes.ValueMember = "Id";
            // 
            // btnBuscarCliente
            // 
            this.btnBuscarCliente.Location = new System.Drawing.Point(430, 86);
            this.btnBuscarCliente.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarCliente.Name = "btnBuscarCliente";
            this.btnBuscarCliente.TabIndex = 17;
            this.btnBuscarCliente.Text = "Buscar Cliente";
            this.btnBuscarCliente.Click += this.btnBuscarCliente_Click;
            // 
            // lblTotalNotasDebito
            // 
            this.lblTotalNotasDebito.Location = new System.Drawing.Point(640, 86);
            this.lblTotalNotasDebito.Size = new System.Drawing.Size(200, 23);
            this.lblTotalNotasDebito.Name = "lblTotalNotasDebito";
            this.lblTotalNotasDebito.TabIndex = 18;
            // 
            // lblTotalNotasCredito
            // 
            this.lblTotalNotasCredito.Location = new System.Drawing.Point(850, 86);
            this.lblTotalNotasCredito.Size = new System.Drawing.Size(200, 23);
            this.lblTotalNotasCredito.Name = "lblTotalNotasCredito";
            this.lblTotalNotasCredito.TabIndex = 19;
            // 
            // lblTotalNeto
            // 
            this.lblTotalNeto.Location = new System.Drawing.Point(1060, 86);
            this.lblTotalNeto.Size = new System.Drawing.Size(200, 23);
            this.lblTotalNeto.Name = "lblTotalNeto";
            this.lblTotalNeto.TabIndex = 20;
            // 
            // lblTotalReembolsos
            // 
            this.lblTotalReembolsos.Location = new System.Drawing.Point(10, 114);
            this.lblTotalReembolsos.Size = new System.Drawing.Size(200, 23);
            this.lblTotalReembolsos.Name = "lblTotalReembolsos";
            this.lblTotalReembolsos.TabIndex = 21;
            // 
            // txtTotalFinal
            // 
            this.txtTotalFinal.Location = new System.Drawing.Point(220, 114);
            this.txtTotalFinal.Size = new System.Drawing.Size(200, 23);
            this.txtTotalFinal.Name = "txtTotalFinal";
            this.txtTotalFinal.TabIndex = 22;
            this.txtTotalFinal.KeyPress += this.txt_KeyPress;
            this.txtTotalFinal.Enter += this.txtTodos_Enter;
            this.txtTotalFinal.Validated += this.txtTodos_Validated;
            // 
            // txtTotalInicial
            // 
            this.txtTotalInicial.Location = new System.Drawing.Point(430, 114);
            this.txtTotalInicial.Size = new System.Drawing.Size(200, 23);
            this.txtTotalInicial.Name = "txtTotalInicial";
            this.txtTotalInicial.TabIndex = 23;
            this.txtTotalInicial.KeyPress += this.txt_KeyPress;
            this.txtTotalInicial.Enter += this.txtTodos_Enter;
            this.txtTotalInicial.Validated += this.txtTodos_Validated;
            // 
            // btnBorrarCliente
            // 
            this.btnBorrarCliente.Location = new System.Drawing.Point(640, 114);
            this.btnBorrarCliente.Size = new System.Drawing.Size(200, 23);
            this.btnBorrarCliente.Name = "btnBorrarCliente";
            this.btnBorrarCliente.TabIndex = 24;
            this.btnBorrarCliente.Text = "Borrar Cliente";
            this.btnBorrarCliente.Click += this.btnBorrarCliente_Click;
            // 
            // btnModificarFactura
            // 
            this.btnModificarFactura.Location = new System.Drawing.Point(850, 114);
            this.btnModificarFactura.Size = new System.Drawing.Size(200, 23);
            this.btnModificarFactura.Name = "btnModificarFactura";
            this.btnModificarFactura.TabIndex = 25;
            this.btnModificarFactura.Text = "Modificar Factura";
            this.btnModificarFactura.Click += this.btnModificarFactura_Click;
            // 
            // dataSetCotizacion
            // 
            this.dataSetCotizacion.DataSetName = "DataSetCotizacion";
            // 
            // consultarFacturasVentaReporteCotizacionTableAdapter
            // 
            this.consultarFacturasVentaReporteCotizacionTableAdapter.ClearBeforeFill = true;
            // 
            // consultarReportesDatosBasicosCotizacionTableAdapter
            // 
            this.consultarReportesDatosBasicosCotizacionTableAdapter.ClearBeforeFill = true;
            // 
            // rpvCotizacion
            // 
            this.rpvCotizacion.Location = new System.Drawing.Point(850, 356);
            this.rpvCotizacion.Size = new System.Drawing.Size(400, 100);
            this.rpvCotizacion.Name = "rpvCotizacion";
            this.rpvCotizacion.TabIndex = 26;
            // 
            // btnLimpiarResoluciones
            // 
            this.btnLimpiarResoluciones.Location = new System.Drawing.Point(1060, 114);
            this.btnLimpiarResoluciones.Size = new System.Drawing.Size(200, 23);
            this.btnLimpiarResoluciones.Name = "btnLimpiarResoluciones";
            this.btnLimpiarResoluciones.TabIndex = 27;
            this.btnLimpiarResoluciones.Text = "Limpiar Resoluciones";
            this.btnLimpiarResoluciones.Click += this.btnLimpiarResoluciones_Click;
            // 
            // btnTodasResoluciones
            // 
            this.btnTodasResoluciones.Location = new System.Drawing.Point(10, 142);
            this.btnTodasResoluciones.Size = new System.Drawing.Size(200, 23);
            this.btnTodasResoluciones.Name = "btnTodasResoluciones";
            this.btnTodasResoluciones.TabIndex = 28;
            this.btnTodasResoluciones.Text = "Todas Resoluciones";
            this.btnTodasResoluciones.Click += this.btnTodasResoluciones_Click;
            // 
            // lsbResoluciones
            // 
            this.lsbResoluciones.Location = new System.Drawing.Point(10, 464);
            this.lsbResoluciones.Size = new System.Drawing.Size(200, 80);
            this.lsbResoluciones.Name = "lsbResoluciones";
            this.lsbResoluciones.TabIndex = 29;
            this.lsbResoluciones.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lsbResoluciones.DisplayMember = "Resolucion";
            this.lsbResoluciones.ValueMember = "Id";
            // 
            // btnAnular
            // 
            this.btnAnular.Location = new System.Drawing.Point(220, 142);
            this.btnAnular.Size = new System.Drawing.Size(200, 23);
            this.btnAnular.Name = "btnAnular";
            this.btnAnular.TabIndex = 30;
            this.btnAnular.Text = "Anular";
            this.btnAnular.Click += this.btnAnular_Click;
            // 
            // btnReutilizar
            // 
            this.btnReutilizar.Location = new System.Drawing.Point(430, 142);
            this.btnReutilizar.Size = new System.Drawing.Size(200, 23);
            this.btnReutilizar.Name = "btnReutilizar";
            this.btnReutilizar.TabIndex = 31;
            this.btnReutilizar.Text = "Reutilizar";
            this.btnReutilizar.Click += this.btnReutilizar_Click;
            // 
            // lblRegistros
            // 
            this.lblRegistros.Location = new System.Drawing.Point(640, 142);
            this.lblRegistros.Size = new System.Drawing.Size(200, 23);
            this.lblRegistros.Name = "lblRegistros";
            this.lblRegistros.TabIndex = 32;
            // 
            // btnEnviarADian
            // 
            this.btnEnviarADian.Location = new System.Drawing.Point(850, 142);
            this.btnEnviarADian.Size = new System.Drawing.Size(200, 23);
            this.btnEnviarADian.Name = "btnEnviarADian";
            this.btnEnviarADian.TabIndex = 33;
            this.btnEnviarADian.Text = "Enviar ADian";
            this.btnEnviarADian.Click += this.btnEnviarADian_Click;
            // 
            // btnReenviarFE
            // 
            this.btnReenviarFE.Location = new System.Drawing.Point(1060, 142);
            this.btnReenviarFE.Size = new System.Drawing.Size(200, 23);
            this.btnReenviarFE.Name = "btnReenviarFE";
            this.btnReenviarFE.TabIndex = 34;
            this.btnReenviarFE.Text = "Reenviar FE";
            this.btnReenviarFE.Click += this.btnReenviarFE_Click;
            // 
            // avisoRevisionVenta
            // 
            this.avisoRevisionVenta.Location = new System.Drawing.Point(10, 170);
            this.avisoRevisionVenta.Size = new System.Drawing.Size(200, 23);
            this.avisoRevisionVenta.Name = "avisoRevisionVenta";
            this.avisoRevisionVenta.TabIndex = 35;
            // 
            // BuscarFacturasVenta
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(1270, 700);
            this.Controls.Add(this.grvFacturasVenta);
            this.Controls.Add(this.btnBuscarFacturasVenta);
            this.Controls.Add(this.lblTotalFacturas);
            this.Controls.Add(this.lblTotalAbonos);
            this.Controls.Add(this.lblTotalSaldos);
            this.Controls.Add(this.btnImprimirFactura);
            this.Controls.Add(this.rpvFacturaVenta);
            this.Controls.Add(this.rpvApartado);
            this.Controls.Add(this.btnFacturarApartado);
            this.Controls.Add(this.ddlEmpleadoElaboro);
            this.Controls.Add(this.ddlFormaPago);
            this.Controls.Add(this.ddlEstadoDian);
            this.Controls.Add(this.chkVerCuentas);
            this.Controls.Add(this.txtFechaFinal);
            this.Controls.Add(this.txtFechaInicial);
            this.Controls.Add(this.txtNumero);
            this.Controls.Add(this.ddlClientes);
            this.Controls.Add(this.btnBuscarCliente);
            this.Controls.Add(this.lblTotalNotasDebito);
            this.Controls.Add(this.lblTotalNotasCredito);
            this.Controls.Add(this.lblTotalNeto);
            this.Controls.Add(this.lblTotalReembolsos);
            this.Controls.Add(this.txtTotalFinal);
            this.Controls.Add(this.txtTotalInicial);
            this.Controls.Add(this.btnBorrarCliente);
            this.Controls.Add(this.btnModificarFactura);
            this.Controls.Add(this.rpvCotizacion);
            this.Controls.Add(this.btnLimpiarResoluciones);
            this.Controls.Add(this.btnTodasResoluciones);
            this.Controls.Add(this.lsbResoluciones);
            this.Controls.Add(this.btnAnular);
            this.Controls.Add(this.btnReutilizar);
            this.Controls.Add(this.lblRegistros);
            this.Controls.Add(this.btnEnviarADian);
            this.Controls.Add(this.btnReenviarFE);
            this.Controls.Add(this.avisoRevisionVenta);
            this.KeyPreview = true;
            this.Name = "BuscarFacturasVenta";
            this.Text = "Buscar Facturas de Venta";
            this.Load += this.BuscarFacturasVenta_Load;
            this.KeyDown += this.BuscarFacturasVenta_KeyDown;
            this.FormClosed += this.BuscarFacturasVenta_FormClosed;
            ((System.ComponentModel.ISupportInitialize)(this.dataSetFacturaVenta)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataSetCotizacion)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
