namespace FacturacionWindows
{
    partial class IngresarCI
    {
        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.btnGuardar = new System.Windows.Forms.Button();
            this.txtFechaCheque = new System.Windows.Forms.DateTimePicker();
            this.txtSucursalCheque = new System.Windows.Forms.TextBox();
            this.txtNumCheque = new System.Windows.Forms.TextBox();
            this.txtValorCheque = new System.Windows.Forms.TextBox();
            this.ddlCuentaBancoCheque = new System.Windows.Forms.ComboBox();
            this.chkUsarCheque = new System.Windows.Forms.CheckBox();
            this.txtFecha = new System.Windows.Forms.DateTimePicker();
            this.txtNumero = new System.Windows.Forms.TextBox();
            this.ddlCiudades = new System.Windows.Forms.ComboBox();
            this.txtValor1 = new System.Windows.Forms.TextBox();
            this.txtConcepto1 = new System.Windows.Forms.TextBox();
            this.btnBorrarFacturasVenta1 = new System.Windows.Forms.Button();
            this.btnBuscarFacturasVenta1 = new System.Windows.Forms.Button();
            this.ddlFacturasVenta1 = new System.Windows.Forms.ComboBox();
            this.txtObservaciones = new System.Windows.Forms.TextBox();
            this.txtTotal = new System.Windows.Forms.TextBox();
            this.txtValor5 = new System.Windows.Forms.TextBox();
            this.txtConcepto5 = new System.Windows.Forms.TextBox();
            this.btnBorrarFacturasVenta5 = new System.Windows.Forms.Button();
            this.btnBuscarFacturasVenta5 = new System.Windows.Forms.Button();
            this.ddlFacturasVenta5 = new System.Windows.Forms.ComboBox();
            this.txtValor4 = new System.Windows.Forms.TextBox();
            this.txtConcepto4 = new System.Windows.Forms.TextBox();
            this.btnBorrarFacturasVenta4 = new System.Windows.Forms.Button();
            this.btnBuscarFacturasVenta4 = new System.Windows.Forms.Button();
            this.ddlFacturasVenta4 = new System.Windows.Forms.ComboBox();
            this.txtValor3 = new System.Windows.Forms.TextBox();
            this.txtConcepto3 = new System.Windows.Forms.TextBox();
            this.btnBorrarFacturasVenta3 = new System.Windows.Forms.Button();
            this.btnBuscarFacturasVenta3 = new System.Windows.Forms.Button();
            this.ddlFacturasVenta3 = new System.Windows.Forms.ComboBox();
            this.txtValor2 = new System.Windows.Forms.TextBox();
            this.txtConcepto2 = new System.Windows.Forms.TextBox();
            this.btnBorrarFacturasVenta2 = new System.Windows.Forms.Button();
            this.btnBuscarFacturasVenta2 = new System.Windows.Forms.Button();
            this.ddlFacturasVenta2 = new System.Windows.Forms.ComboBox();
            this.ddlEmpleadosElaboro = new System.Windows.Forms.ComboBox();
            this.btnBorrarEmpleadosContabilizo = new System.Windows.Forms.Button();
            this.btnBuscarEmpleadosContabilizo = new System.Windows.Forms.Button();
            this.ddlEmpleadosContabilizo = new System.Windows.Forms.ComboBox();
            this.btnBorrarEmpleadosAprobo = new System.Windows.Forms.Button();
            this.btnBuscarEmpleadosAprobo = new System.Windows.Forms.Button();
            this.ddlEmpleadosAprobo = new System.Windows.Forms.ComboBox();
            this.btnBorrarEmpleadosReviso = new System.Windows.Forms.Button();
            this.btnBuscarEmpleadosReviso = new System.Windows.Forms.Button();
            this.btnBuscarEmpleadosElaboro = new System.Windows.Forms.Button();
            this.ddlEmpleadosReviso = new System.Windows.Forms.ComboBox();
            this.txtDireccionOtro = new System.Windows.Forms.TextBox();
            this.txtRecibidoDeOtro = new System.Windows.Forms.TextBox();
            this.txtNumIdentidadOtro = new System.Windows.Forms.TextBox();
            this.ddlTiposIdentidadOtro = new System.Windows.Forms.ComboBox();
            this.ddlRecibidoDe = new System.Windows.Forms.ComboBox();
            this.btnBuscarRecibidoDe = new System.Windows.Forms.Button();
            this.ddlTipoRecibidoDe = new System.Windows.Forms.ComboBox();
            this.btnBuscarCiudad = new System.Windows.Forms.Button();
            this.btnBuscarCuentaBancoCheque = new System.Windows.Forms.Button();
            this.btnBuscarCiudadesOtro = new System.Windows.Forms.Button();
            this.ddlCiudadesOtro = new System.Windows.Forms.ComboBox();
            this.rpvFacturaVenta = new Microsoft.Reporting.WinForms.ReportViewer();
            this.rpvApartado = new Microsoft.Reporting.WinForms.ReportViewer();
            this.txtResolucion = new System.Windows.Forms.TextBox();
            this.rpvCI = new Microsoft.Reporting.WinForms.ReportViewer();
            this.dataSetCI = new DataSetCI();
            this.consultarReportesDatosBasicosCITableAdapter = new FacturacionWindows.DataSetCITableAdapters.ConsultarReportesDatosBasicosTableAdapter();
            this.consultarCIReporteTableAdapter = new FacturacionWindows.DataSetCITableAdapters.ConsultarCIReporteTableAdapter();
            this.chkItem5 = new System.Windows.Forms.CheckBox();
            this.chkItem4 = new System.Windows.Forms.CheckBox();
            this.chkItem3 = new System.Windows.Forms.CheckBox();
            this.chkItem2 = new System.Windows.Forms.CheckBox();
            this.chkItem1 = new System.Windows.Forms.CheckBox();
            this.txtIva5 = new System.Windows.Forms.TextBox();
            this.txtBase5 = new System.Windows.Forms.TextBox();
            this.txtIva4 = new System.Windows.Forms.TextBox();
            this.txtBase4 = new System.Windows.Forms.TextBox();
            this.txtIva3 = new System.Windows.Forms.TextBox();
            this.txtBase3 = new System.Windows.Forms.TextBox();
            this.txtIva2 = new System.Windows.Forms.TextBox();
            this.txtBase2 = new System.Windows.Forms.TextBox();
            this.txtIva1 = new System.Windows.Forms.TextBox();
            this.txtBase1 = new System.Windows.Forms.TextBox();
            this.txtTotalIva = new System.Windows.Forms.TextBox();
            this.txtTotalBase = new System.Windows.Forms.TextBox();
            this.txtTotalNetoFactura1 = new System.Windows.Forms.TextBox();
            this.txtTotalIvaFactura1 = new System.Windows.Forms.TextBox();
            this.txtTotalIvaFactura2 = new System.Windows.Forms.TextBox();
            this.txtTotalNetoFactura2 = new System.Windows.Forms.TextBox();
            this.txtTotalIvaFactura4 = new System.Windows.Forms.TextBox();
            this.txtTotalNetoFactura4 = new System.Windows.Forms.TextBox();
            this.txtTotalIvaFactura3 = new System.Windows.Forms.TextBox();
            this.txtTotalNetoFactura3 = new System.Windows.Forms.TextBox();
            this.txtTotalIvaFactura5 = new System.Windows.Forms.TextBox();
            this.txtTotalNetoFactura5 = new System.Windows.Forms.TextBox();
            this.txtTotalSaldoFactura5 = new System.Windows.Forms.TextBox();
            this.txtTotalSaldoFactura4 = new System.Windows.Forms.TextBox();
            this.txtTotalSaldoFactura3 = new System.Windows.Forms.TextBox();
            this.txtTotalSaldoFactura2 = new System.Windows.Forms.TextBox();
            this.txtTotalSaldoFactura1 = new System.Windows.Forms.TextBox();
            this.btnBuscarCliente = new System.Windows.Forms.Button();
            this.ddlClientes = new System.Windows.Forms.ComboBox();
            this.chkCIAutomaticos = new System.Windows.Forms.CheckBox();
            this.lblReqCliente = new System.Windows.Forms.Label();
            this.txtBonosBigPass = new System.Windows.Forms.TextBox();
            this.txtBonosSodexho = new System.Windows.Forms.TextBox();
            this.txtBonosRegalo = new System.Windows.Forms.TextBox();
            this.txtCodensaCredito = new System.Windows.Forms.TextBox();
            this.txtFalabellaCredito = new System.Windows.Forms.TextBox();
            this.txtFalabellaDebito = new System.Windows.Forms.TextBox();
            this.txtVisaCredito = new System.Windows.Forms.TextBox();
            this.txtDaviPlata = new System.Windows.Forms.TextBox();
            this.txtCuentaCinco = new System.Windows.Forms.TextBox();
            this.txtCuentaTres = new System.Windows.Forms.TextBox();
            this.txtNequi = new System.Windows.Forms.TextBox();
            this.txtCuentaUno = new System.Windows.Forms.TextBox();
            this.txtCuentaCuatro = new System.Windows.Forms.TextBox();
            this.txtCuentaDos = new System.Windows.Forms.TextBox();
            this.txtEfectivo = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.dataSetCI)).BeginInit();
            this.SuspendLayout();
            // 
            // btnGuardar
            // 
            this.btnGuardar.Location = new System.Drawing.Point(10, 32);
            this.btnGuardar.Size = new System.Drawing.Size(200, 23);
            this.btnGuardar.Name = "btnGuardar";
            this.btnGuardar.TabIndex = 0;
            this.btnGuardar.Text = "Guardar";
            this.btnGuardar.UseVisualStyleBackColor = true;
            this.btnGuardar.Click += new System.EventHandler(this.btnGuardar_Click);
            // 
            // txtFechaCheque
            // 
            this.txtFechaCheque.Location = new System.Drawing.Point(220, 32);
            this.txtFechaCheque.Size = new System.Drawing.Size(200, 23);
            this.txtFechaCheque.Name = "txtFechaCheque";
            this.txtFechaCheque.TabIndex = 1;
            this.txtFechaCheque.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            // 
            // txtSucursalCheque
            // 
            this.txtSucursalCheque.Location = new System.Drawing.Point(430, 32);
            this.txtSucursalCheque.Size = new System.Drawing.Size(200, 23);
            this.txtSucursalCheque.Name = "txtSucursalCheque";
            this.txtSucursalCheque.TabIndex = 2;
            // 
            // txtNumCheque
            // 
            this.txtNumCheque.Location = new System.Drawing.Point(640, 32);
            this.txtNumCheque.Size = new System.Drawing.Size(200, 23);
            this.txtNumCheque.Name = "txtNumCheque";
            this.txtNumCheque.TabIndex = 3;
            // 
            // txtValorCheque
            // 
            this.txtValorCheque.Location = new System.Drawing.Point(850, 32);
            this.txtValorCheque.Size = new System.Drawing.Size(200, 23);
            this.txtValorCheque.Name = "txtValorCheque";
            this.txtValorCheque.TabIndex = 4;
            this.txtValorCheque.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtValorCheque.Validated += new System.EventHandler(this.txtTodos_Validated);
            this.txtValorCheque.Enter += new System.EventHandler(this.txtTodos_Enter);
            // 
            // ddlCuentaBancoCheque
            // 
            this.ddlCuentaBancoCheque.Location = new System.Drawing.Point(1060, 32);
            this.ddlCuentaBancoCheque.Size = new System.Drawing.Size(200, 23);
            this.ddlCuentaBancoCheque.Name = "ddlCuentaBancoCheque";
            this.ddlCuentaBancoCheque.TabIndex = 5;
            this.ddlCuentaBancoCheque.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlCuentaBancoCheque.FormattingEnabled = true;
            this.ddlCuentaBancoCheque.DisplayMember = "NombreCuenta";
            this.ddlCuentaBancoCheque.ValueMember = "Id";
            // 
            // chkUsarCheque
            // 
            this.chkUsarCheque.Location = new System.Drawing.Point(10, 60);
            this.chkUsarCheque.Size = new System.Drawing.Size(200, 23);
            this.chkUsarCheque.Name = "chkUsarCheque";
            this.chkUsarCheque.TabIndex = 6;
            this.chkUsarCheque.Text = "Usar Cheque";
            this.chkUsarCheque.CheckedChanged += new System.EventHandler(this.chkUsarCheque_CheckedChanged);
            // 
            // txtFecha
            // 
            this.txtFecha.Location = new System.Drawing.Point(220, 60);
            this.txtFecha.Size = new System.Drawing.Size(200, 23);
            this.txtFecha.Name = "txtFecha";
            this.txtFecha.TabIndex = 7;
            this.txtFecha.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            // 
            // txtNumero
            // 
            this.txtNumero.Location = new System.Drawing.Point(430, 60);
            this.txtNumero.Size = new System.Drawing.Size(200, 23);
            this.txtNumero.Name = "txtNumero";
            this.txtNumero.TabIndex = 8;
            // 
            // ddlCiudades
            // 
            this.ddlCiudades.Location = new System.Drawing.Point(640, 60);
            this.ddlCiudades.Size = new System.Drawing.Size(200, 23);
            this.ddlCiudades.Name = "ddlCiudades";
            this.ddlCiudades.TabIndex = 9;
            this.ddlCiudades.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlCiudades.FormattingEnabled = true;
            this.ddlCiudades.DisplayMember = "Ciudad";
            this.ddlCiudades.ValueMember = "Id";
            // 
            // txtValor1
            // 
            this.txtValor1.Location = new System.Drawing.Point(850, 60);
            this.txtValor1.Size = new System.Drawing.Size(200, 23);
            this.txtValor1.Name = "txtValor1";
            this.txtValor1.TabIndex = 10;
            this.txtValor1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtValor1.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // txtConcepto1
            // 
            this.txtConcepto1.Location = new System.Drawing.Point(1060, 60);
            this.txtConcepto1.Size = new System.Drawing.Size(200, 23);
            this.txtConcepto1.Name = "txtConcepto1";
            this.txtConcepto1.TabIndex = 11;
            this.txtConcepto1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // btnBorrarFacturasVenta1
            // 
            this.btnBorrarFacturasVenta1.Location = new System.Drawing.Point(10, 88);
            this.btnBorrarFacturasVenta1.Size = new System.Drawing.Size(200, 23);
            this.btnBorrarFacturasVenta1.Name = "btnBorrarFacturasVenta1";
            this.btnBorrarFacturasVenta1.TabIndex = 12;
            this.btnBorrarFacturasVenta1.Text = "Borrar Facturas Venta1";
            this.btnBorrarFacturasVenta1.UseVisualStyleBackColor = true;
            this.btnBorrarFacturasVenta1.Click += new System.EventHandler(this.btnBorrarFacturasVenta1_Click);
            // 
            // btnBuscarFacturasVenta1
            // 
            this.btnBuscarFacturasVenta1.Location = new System.Drawing.Point(220, 88);
            this.btnBuscarFacturasVenta1.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarFacturasVenta1.Name = "btnBuscarFacturasVenta1";
            this.btnBuscarFacturasVenta1.TabIndex = 13;
            this.btnBuscarFacturasVenta1.Text = "Buscar Facturas Venta1";
            this.btnBuscarFacturasVenta1.UseVisualStyleBackColor = true;
            this.btnBuscarFacturasVenta1.Click += new System.EventHandler(this.btnBuscarFacturasVenta1_Click);
            // 
            // ddlFacturasVenta1
            // 
            this.ddlFacturasVenta1.Location = new System.Drawing.Point(430, 88);
            this.ddlFacturasVenta1.Size = new System.Drawing.Size(200, 23);
            this.ddlFacturasVenta1.Name = "ddlFacturasVenta1";
            this.ddlFacturasVenta1.TabIndex = 14;
            this.ddlFacturasVenta1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlFacturasVenta1.FormattingEnabled = true;
            this.ddlFacturasVenta1.DisplayMember = "NumeroListado";
            this.ddlFacturasVenta1.ValueMember = "Id";
            // 
            // txtObservaciones
            // 
            this.txtObservaciones.Location = new System.Drawing.Point(640, 88);
            this.txtObservaciones.Size = new System.Drawing.Size(200, 23);
            this.txtObservaciones.Name = "txtObservaciones";
            this.txtObservaciones.TabIndex = 15;
            this.txtObservaciones.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // txtTotal
            // 
            this.txtTotal.Location = new System.Drawing.Point(850, 88);
            this.txtTotal.Size = new System.Drawing.Size(200, 23);
            this.txtTotal.Name = "txtTotal";
            this.txtTotal.TabIndex = 16;
            // 
            // txtValor5
            // 
            this.txtValor5.Location = new System.Drawing.Point(1060, 88);
            this.txtValor5.Size = new System.Drawing.Size(200, 23);
            this.txtValor5.Name = "txtValor5";
            this.txtValor5.TabIndex = 17;
            this.txtValor5.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtValor5.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // txtConcepto5
            // 
            this.txtConcepto5.Location = new System.Drawing.Point(10, 116);
            this.txtConcepto5.Size = new System.Drawing.Size(200, 23);
            this.txtConcepto5.Name = "txtConcepto5";
            this.txtConcepto5.TabIndex = 18;
            this.txtConcepto5.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // btnBorrarFacturasVenta5
            // 
            this.btnBorrarFacturasVenta5.Location = new System.Drawing.Point(220, 116);
            this.btnBorrarFacturasVenta5.Size = new System.Drawing.Size(200, 23);
            this.btnBorrarFacturasVenta5.Name = "btnBorrarFacturasVenta5";
            this.btnBorrarFacturasVenta5.TabIndex = 19;
            this.btnBorrarFacturasVenta5.Text = "Borrar Facturas Venta5";
            this.btnBorrarFacturasVenta5.UseVisualStyleBackColor = true;
            this.btnBorrarFacturasVenta5.Click += new System.EventHandler(this.btnBorrarFacturasVenta5_Click);
            // 
            // btnBuscarFacturasVenta5
            // 
            this.btnBuscarFacturasVenta5.Location = new System.Drawing.Point(430, 116);
            this.btnBuscarFacturasVenta5.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarFacturasVenta5.Name = "btnBuscarFacturasVenta5";
            this.btnBuscarFacturasVenta5.TabIndex = 20;
            this.btnBuscarFacturasVenta5.Text = "Buscar Facturas Venta5";
            this.btnBuscarFacturasVenta5.UseVisualStyleBackColor = true;
            this.btnBuscarFacturasVenta5.Click += new System.EventHandler(this.btnBuscarFacturasVenta5_Click);
            // 
            // ddlFacturasVenta5
            // 
            this.ddlFacturasVenta5.Location = new System.Drawing.Point(640, 116);
            this.ddlFacturasVenta5.Size = new System.Drawing.Size(200, 23);
            this.ddlFacturasVenta5.Name = "ddlFacturasVenta5";
            this.ddlFacturasVenta5.TabIndex = 21;
            this.ddlFacturasVenta5.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlFacturasVenta5.FormattingEnabled = true;
            this.ddlFacturasVenta5.DisplayMember = "NumeroListado";
            this.ddlFacturasVenta5.ValueMember = "Id";
            // 
            // txtValor4
            // 
            this.txtValor4.Location = new System.Drawing.Point(850, 116);
            this.txtValor4.Size = new System.Drawing.Size(200, 23);
            this.txtValor4.Name = "txtValor4";
            this.txtValor4.TabIndex = 22;
            this.txtValor4.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtValor4.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // txtConcepto4
            // 
            this.txtConcepto4.Location = new System.Drawing.Point(1060, 116);
            this.txtConcepto4.Size = new System.Drawing.Size(200, 23);
            this.txtConcepto4.Name = "txtConcepto4";
            this.txtConcepto4.TabIndex = 23;
            this.txtConcepto4.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // btnBorrarFacturasVenta4
            // 
            this.btnBorrarFacturasVenta4.Location = new System.Drawing.Point(10, 144);
            this.btnBorrarFacturasVenta4.Size = new System.Drawing.Size(200, 23);
            this.btnBorrarFacturasVenta4.Name = "btnBorrarFacturasVenta4";
            this.btnBorrarFacturasVenta4.TabIndex = 24;
            this.btnBorrarFacturasVenta4.Text = "Borrar Facturas Venta4";
            this.btnBorrarFacturasVenta4.UseVisualStyleBackColor = true;
            this.btnBorrarFacturasVenta4.Click += new System.EventHandler(this.btnBorrarFacturasVenta4_Click);
            // 
            // btnBuscarFacturasVenta4
            // 
            this.btnBuscarFacturasVenta4.Location = new System.Drawing.Point(220, 144);
            this.btnBuscarFacturasVenta4.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarFacturasVenta4.Name = "btnBuscarFacturasVenta4";
            this.btnBuscarFacturasVenta4.TabIndex = 25;
            this.btnBuscarFacturasVenta4.Text = "Buscar Facturas Venta4";
            this.btnBuscarFacturasVenta4.UseVisualStyleBackColor = true;
            this.btnBuscarFacturasVenta4.Click += new System.EventHandler(this.btnBuscarFacturasVenta4_Click);
            // 
            // ddlFacturasVenta4
            // 
            this.ddlFacturasVenta4.Location = new System.Drawing.Point(430, 144);
            this.ddlFacturasVenta4.Size = new System.Drawing.Size(200, 23);
            this.ddlFacturasVenta4.Name = "ddlFacturasVenta4";
            this.ddlFacturasVenta4.TabIndex = 26;
            this.ddlFacturasVenta4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlFacturasVenta4.FormattingEnabled = true;
            this.ddlFacturasVenta4.DisplayMember = "NumeroListado";
            this.ddlFacturasVenta4.ValueMember = "Id";
            // 
            // txtValor3
            // 
            this.txtValor3.Location = new System.Drawing.Point(640, 144);
            this.txtValor3.Size = new System.Drawing.Size(200, 23);
            this.txtValor3.Name = "txtValor3";
            this.txtValor3.TabIndex = 27;
            this.txtValor3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtValor3.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // txtConcepto3
            // 
            this.txtConcepto3.Location = new System.Drawing.Point(850, 144);
            this.txtConcepto3.Size = new System.Drawing.Size(200, 23);
            this.txtConcepto3.Name = "txtConcepto3";
            this.txtConcepto3.TabIndex = 28;
            this.txtConcepto3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // btnBorrarFacturasVenta3
            // 
            this.btnBorrarFacturasVenta3.Location = new System.Drawing.Point(1060, 144);
            this.btnBorrarFacturasVenta3.Size = new System.Drawing.Size(200, 23);
            this.btnBorrarFacturasVenta3.Name = "btnBorrarFacturasVenta3";
            this.btnBorrarFacturasVenta3.TabIndex = 29;
            this.btnBorrarFacturasVenta3.Text = "Borrar Facturas Venta3";
            this.btnBorrarFacturasVenta3.UseVisualStyleBackColor = true;
            this.btnBorrarFacturasVenta3.Click += new System.EventHandler(this.btnBorrarFacturasVenta3_Click);
            // 
            // btnBuscarFacturasVenta3
            // 
            this.btnBuscarFacturasVenta3.Location = new System.Drawing.Point(10, 172);
            this.btnBuscarFacturasVenta3.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarFacturasVenta3.Name = "btnBuscarFacturasVenta3";
            this.btnBuscarFacturasVenta3.TabIndex = 30;
            this.btnBuscarFacturasVenta3.Text = "Buscar Facturas Venta3";
            this.btnBuscarFacturasVenta3.UseVisualStyleBackColor = true;
            this.btnBuscarFacturasVenta3.Click += new System.EventHandler(this.btnBuscarFacturasVenta3_Click);
            // 
            // ddlFacturasVenta3
            // 
            this.ddlFacturasVenta3.Location = new System.Drawing.Point(220, 172);
            this.ddlFacturasVenta3.Size = new System.Drawing.Size(200, 23);
            this.ddlFacturasVenta3.Name = "ddlFacturasVenta3";
            this.ddlFacturasVenta3.TabIndex = 31;
            this.ddlFacturasVenta3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlFacturasVenta3.FormattingEnabled = true;
            this.ddlFacturasVenta3.DisplayMember = "NumeroListado";
            this.ddlFacturasVenta3.ValueMember = "Id";
            // 
            // txtValor2
            // 
            this.txtValor2.Location = new System.Drawing.Point(430, 172);
            this.txtValor2.Size = new System.Drawing.Size(200, 23);
            this.txtValor2.Name = "txtValor2";
            this.txtValor2.TabIndex = 32;
            this.txtValor2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtValor2.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // txtConcepto2
            // 
            this.txtConcepto2.Location = new System.Drawing.Point(640, 172);
            this.txtConcepto2.Size = new System.Drawing.Size(200, 23);
            this.txtConcepto2.Name = "txtConcepto2";
            this.txtConcepto2.TabIndex = 33;
            this.txtConcepto2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // btnBorrarFacturasVenta2
            // 
            this.btnBorrarFacturasVenta2.Location = new System.Drawing.Point(850, 172);
            this.btnBorrarFacturasVenta2.Size = new System.Drawing.Size(200, 23);
            this.btnBorrarFacturasVenta2.Name = "btnBorrarFacturasVenta2";
            this.btnBorrarFacturasVenta2.TabIndex = 34;
            this.btnBorrarFacturasVenta2.Text = "Borrar Facturas Venta2";
            this.btnBorrarFacturasVenta2.UseVisualStyleBackColor = true;
            this.btnBorrarFacturasVenta2.Click += new System.EventHandler(this.btnBorrarFacturasVenta2_Click);
            // 
            // btnBuscarFacturasVenta2
            // 
            this.btnBuscarFacturasVenta2.Location = new System.Drawing.Point(1060, 172);
            this.btnBuscarFacturasVenta2.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarFacturasVenta2.Name = "btnBuscarFacturasVenta2";
            this.btnBuscarFacturasVenta2.TabIndex = 35;
            this.btnBuscarFacturasVenta2.Text = "Buscar Facturas Venta2";
            this.btnBuscarFacturasVenta2.UseVisualStyleBackColor = true;
            this.btnBuscarFacturasVenta2.Click += new System.EventHandler(this.btnBuscarFacturasVenta2_Click);
            // 
            // ddlFacturasVenta2
            // 
            this.ddlFacturasVenta2.Location = new System.Drawing.Point(10, 200);
            this.ddlFacturasVenta2.Size = new System.Drawing.Size(200, 23);
            this.ddlFacturasVenta2.Name = "ddlFacturasVenta2";
            this.ddlFacturasVenta2.TabIndex = 36;
            this.ddlFacturasVenta2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlFacturasVenta2.FormattingEnabled = true;
            this.ddlFacturasVenta2.DisplayMember = "NumeroListado";
            this.ddlFacturasVenta2.ValueMember = "Id";
            // 
            // ddlEmpleadosElaboro
            // 
            this.ddlEmpleadosElaboro.Location = new System.Drawing.Point(220, 200);
            this.ddlEmpleadosElaboro.Size = new System.Drawing.Size(200, 23);
            this.ddlEmpleadosElaboro.Name = "ddlEmpleadosElaboro";
            this.ddlEmpleadosElaboro.TabIndex = 37;
            this.ddlEmpleadosElaboro.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlEmpleadosElaboro.FormattingEnabled = true;
            this.ddlEmpleadosElaboro.DisplayMember = "NombreCompleto";
            this.ddlEmpleadosElaboro.ValueMember = "Id";
            // 
            // btnBorrarEmpleadosContabilizo
            // 
            this.btnBorrarEmpleadosContabilizo.Location = new System.Drawing.Point(430, 200);
            this.btnBorrarEmpleadosContabilizo.Size = new System.Drawing.Size(200, 23);
            this.btnBorrarEmpleadosContabilizo.Name = "btnBorrarEmpleadosContabilizo";
            this.btnBorrarEmpleadosContabilizo.TabIndex = 38;
            this.btnBorrarEmpleadosContabilizo.Text = "Borrar Empleados Contabilizo";
            this.btnBorrarEmpleadosContabilizo.UseVisualStyleBackColor = true;
            this.btnBorrarEmpleadosContabilizo.Click += new System.EventHandler(this.btnBorrarEmpleadosContabilizo_Click);
            // 
            // btnBuscarEmpleadosContabilizo
            // 
            this.btnBuscarEmpleadosContabilizo.Location = new System.Drawing.Point(640, 200);
            this.btnBuscarEmpleadosContabilizo.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarEmpleadosContabilizo.Name = "btnBuscarEmpleadosContabilizo";
            this.btnBuscarEmpleadosContabilizo.TabIndex = 39;
            this.btnBuscarEmpleadosContabilizo.Text = "Buscar Empleados Contabilizo";
            this.btnBuscarEmpleadosContabilizo.UseVisualStyleBackColor = true;
            this.btnBuscarEmpleadosContabilizo.Click += new System.EventHandler(this.btnBuscarEmpleadosContabilizo_Click);
            // 
            // ddlEmpleadosContabilizo
            // 
            this.ddlEmpleadosContabilizo.Location = new System.Drawing.Point(850, 200);
            this.ddlEmpleadosContabilizo.Size = new System.Drawing.Size(200, 23);
            this.ddlEmpleadosContabilizo.Name = "ddlEmpleadosContabilizo";
            this.ddlEmpleadosContabilizo.TabIndex = 40;
            this.ddlEmpleadosContabilizo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlEmpleadosContabilizo.FormattingEnabled = true;
            this.ddlEmpleadosContabilizo.DisplayMember = "NombreCompleto";
            this.ddlEmpleadosContabilizo.ValueMember = "Id";
            // 
            // btnBorrarEmpleadosAprobo
            // 
            this.btnBorrarEmpleadosAprobo.Location = new System.Drawing.Point(1060, 200);
            this.btnBorrarEmpleadosAprobo.Size = new System.Drawing.Size(200, 23);
            this.btnBorrarEmpleadosAprobo.Name = "btnBorrarEmpleadosAprobo";
            this.btnBorrarEmpleadosAprobo.TabIndex = 41;
            this.btnBorrarEmpleadosAprobo.Text = "Borrar Empleados Aprobo";
            this.btnBorrarEmpleadosAprobo.UseVisualStyleBackColor = true;
            this.btnBorrarEmpleadosAprobo.Click += new System.EventHandler(this.btnBorrarEmpleadosAprobo_Click);
            // 
            // btnBuscarEmpleadosAprobo
            // 
            this.btnBuscarEmpleadosAprobo.Location = new System.Drawing.Point(10, 228);
            this.btnBuscarEmpleadosAprobo.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarEmpleadosAprobo.Name = "btnBuscarEmpleadosAprobo";
            this.btnBuscarEmpleadosAprobo.TabIndex = 42;
            this.btnBuscarEmpleadosAprobo.Text = "Buscar Empleados Aprobo";
            this.btnBuscarEmpleadosAprobo.UseVisualStyleBackColor = true;
            this.btnBuscarEmpleadosAprobo.Click += new System.EventHandler(this.btnBuscarEmpleadosAprobo_Click);
            // 
            // ddlEmpleadosAprobo
            // 
            this.ddlEmpleadosAprobo.Location = new System.Drawing.Point(220, 228);
            this.ddlEmpleadosAprobo.Size = new System.Drawing.Size(200, 23);
            this.ddlEmpleadosAprobo.Name = "ddlEmpleadosAprobo";
            this.ddlEmpleadosAprobo.TabIndex = 43;
            this.ddlEmpleadosAprobo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlEmpleadosAprobo.FormattingEnabled = true;
            this.ddlEmpleadosAprobo.DisplayMember = "NombreCompleto";
            this.ddlEmpleadosAprobo.ValueMember = "Id";
            // 
            // btnBorrarEmpleadosReviso
            // 
            this.btnBorrarEmpleadosReviso.Location = new System.Drawing.Point(430, 228);
            this.btnBorrarEmpleadosReviso.Size = new System.Drawing.Size(200, 23);
            this.btnBorrarEmpleadosReviso.Name = "btnBorrarEmpleadosReviso";
            this.btnBorrarEmpleadosReviso.TabIndex = 44;
            this.btnBorrarEmpleadosReviso.Text = "Borrar Empleados Reviso";
            this.btnBorrarEmpleadosReviso.UseVisualStyleBackColor = true;
            this.btnBorrarEmpleadosReviso.Click += new System.EventHandler(this.btnBorrarEmpleadosReviso_Click);
            // 
            // btnBuscarEmpleadosReviso
            // 
            this.btnBuscarEmpleadosReviso.Location = new System.Drawing.Point(640, 228);
            this.btnBuscarEmpleadosReviso.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarEmpleadosReviso.Name = "btnBuscarEmpleadosReviso";
            this.btnBuscarEmpleadosReviso.TabIndex = 45;
            this.btnBuscarEmpleadosReviso.Text = "Buscar Empleados Reviso";
            this.btnBuscarEmpleadosReviso.UseVisualStyleBackColor = true;
            this.btnBuscarEmpleadosReviso.Click += new System.EventHandler(this.btnBuscarEmpleadosReviso_Click);
            // 
            // btnBuscarEmpleadosElaboro
            // 
            this.btnBuscarEmpleadosElaboro.Location = new System.Drawing.Point(850, 228);
            this.btnBuscarEmpleadosElaboro.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarEmpleadosElaboro.Name = "btnBuscarEmpleadosElaboro";
            this.btnBuscarEmpleadosElaboro.TabIndex = 46;
            this.btnBuscarEmpleadosElaboro.Text = "Buscar Empleados Elaboro";
            this.btnBuscarEmpleadosElaboro.UseVisualStyleBackColor = true;
            this.btnBuscarEmpleadosElaboro.Click += new System.EventHandler(this.btnBuscarEmpleadosElaboro_Click);
            // 
            // ddlEmpleadosReviso
            // 
            this.ddlEmpleadosReviso.Location = new System.Drawing.Point(1060, 228);
            this.ddlEmpleadosReviso.Size = new System.Drawing.Size(200, 23);
            this.ddlEmpleadosReviso.Name = "ddlEmpleadosReviso";
            this.ddlEmpleadosReviso.TabIndex = 47;
            this.ddlEmpleadosReviso.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlEmpleadosReviso.FormattingEnabled = true;
            this.ddlEmpleadosReviso.DisplayMember = "NombreCompleto";
            this.ddlEmpleadosReviso.ValueMember = "Id";
            // 
            // txtDireccionOtro
            // 
            this.txtDireccionOtro.Location = new System.Drawing.Point(10, 256);
            this.txtDireccionOtro.Size = new System.Drawing.Size(200, 23);
            this.txtDireccionOtro.Name = "txtDireccionOtro";
            this.txtDireccionOtro.TabIndex = 48;
            // 
            // txtRecibidoDeOtro
            // 
            this.txtRecibidoDeOtro.Location = new System.Drawing.Point(220, 256);
            this.txtRecibidoDeOtro.Size = new System.Drawing.Size(200, 23);
            this.txtRecibidoDeOtro.Name = "txtRecibidoDeOtro";
            this.txtRecibidoDeOtro.TabIndex = 49;
            // 
            // txtNumIdentidadOtro
            // 
            this.txtNumIdentidadOtro.Location = new System.Drawing.Point(430, 256);
            this.txtNumIdentidadOtro.Size = new System.Drawing.Size(200, 23);
            this.txtNumIdentidadOtro.Name = "txtNumIdentidadOtro";
            this.txtNumIdentidadOtro.TabIndex = 50;
            // 
            // ddlTiposIdentidadOtro
            // 
            this.ddlTiposIdentidadOtro.Location = new System.Drawing.Point(640, 256);
            this.ddlTiposIdentidadOtro.Size = new System.Drawing.Size(200, 23);
            this.ddlTiposIdentidadOtro.Name = "ddlTiposIdentidadOtro";
            this.ddlTiposIdentidadOtro.TabIndex = 51;
            this.ddlTiposIdentidadOtro.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlTiposIdentidadOtro.FormattingEnabled = true;
            this.ddlTiposIdentidadOtro.DisplayMember = "Valor";
            this.ddlTiposIdentidadOtro.ValueMember = "Id";
            // 
            // ddlRecibidoDe
            // 
            this.ddlRecibidoDe.Location = new System.Drawing.Point(850, 256);
            this.ddlRecibidoDe.Size = new System.Drawing.Size(200, 23);
            this.ddlRecibidoDe.Name = "ddlRecibidoDe";
            this.ddlRecibidoDe.TabIndex = 52;
            this.ddlRecibidoDe.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlRecibidoDe.FormattingEnabled = true;
            this.ddlRecibidoDe.DisplayMember = "NombreComercial";
            this.ddlRecibidoDe.ValueMember = "Id";
            // 
            // btnBuscarRecibidoDe
            // 
            this.btnBuscarRecibidoDe.Location = new System.Drawing.Point(1060, 256);
            this.btnBuscarRecibidoDe.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarRecibidoDe.Name = "btnBuscarRecibidoDe";
            this.btnBuscarRecibidoDe.TabIndex = 53;
            this.btnBuscarRecibidoDe.Text = "Buscar Recibido De";
            this.btnBuscarRecibidoDe.UseVisualStyleBackColor = true;
            this.btnBuscarRecibidoDe.Click += new System.EventHandler(this.btnBuscarRecibidoDe_Click);
            // 
            // ddlTipoRecibidoDe
            // 
            this.ddlTipoRecibidoDe.Location = new System.Drawing.Point(10, 284);
            this.ddlTipoRecibidoDe.Size = new System.Drawing.Size(200, 23);
            this.ddlTipoRecibidoDe.Name = "ddlTipoRecibidoDe";
            this.ddlTipoRecibidoDe.TabIndex = 54;
            this.ddlTipoRecibidoDe.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlTipoRecibidoDe.FormattingEnabled = true;
            this.ddlTipoRecibidoDe.Items.AddRange(new object[] {
            "-1. NINGUNO",
            "1. CLIENTE",
            "2. OTRO"});
            this.ddlTipoRecibidoDe.SelectedIndexChanged += new System.EventHandler(this.ddlTipoRecibidoDe_SelectedIndexChanged);
            // 
            // btnBuscarCiudad
            // 
            this.btnBuscarCiudad.Location = new System.Drawing.Point(220, 284);
            this.btnBuscarCiudad.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarCiudad.Name = "btnBuscarCiudad";
            this.btnBuscarCiudad.TabIndex = 55;
            this.btnBuscarCiudad.Text = "Buscar Ciudad";
            this.btnBuscarCiudad.UseVisualStyleBackColor = true;
            this.btnBuscarCiudad.Click += new System.EventHandler(this.btnBuscarCiudad_Click);
            // 
            // btnBuscarCuentaBancoCheque
            // 
            this.btnBuscarCuentaBancoCheque.Location = new System.Drawing.Point(430, 284);
            this.btnBuscarCuentaBancoCheque.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarCuentaBancoCheque.Name = "btnBuscarCuentaBancoCheque";
            this.btnBuscarCuentaBancoCheque.TabIndex = 56;
            this.btnBuscarCuentaBancoCheque.Text = "Buscar Cuenta Banco Cheque";
            this.btnBuscarCuentaBancoCheque.UseVisualStyleBackColor = true;
            this.btnBuscarCuentaBancoCheque.Click += new System.EventHandler(this.btnBuscarCuentaBancoCheque_Click);
            // 
            // btnBuscarCiudadesOtro
            // 
            this.btnBuscarCiudadesOtro.Location = new System.Drawing.Point(640, 284);
            this.btnBuscarCiudadesOtro.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarCiudadesOtro.Name = "btnBuscarCiudadesOtro";
            this.btnBuscarCiudadesOtro.TabIndex = 57;
            this.btnBuscarCiudadesOtro.Text = "Buscar Ciudades Otro";
            this.btnBuscarCiudadesOtro.UseVisualStyleBackColor = true;
            this.btnBuscarCiudadesOtro.Click += new System.EventHandler(this.btnBuscarCiudadesOtro_Click);
            // 
            // ddlCiudadesOtro
            // 
            this.ddlCiudadesOtro.Location = new System.Drawing.Point(850, 284);
            this.ddlCiudadesOtro.Size = new System.Drawing.Size(200, 23);
            this.ddlCiudadesOtro.Name = "ddlCiudadesOtro";
            this.ddlCiudadesOtro.TabIndex = 58;
            this.ddlCiudadesOtro.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlCiudadesOtro.FormattingEnabled = true;
            this.ddlCiudadesOtro.DisplayMember = "Ciudad";
            this.ddlCiudadesOtro.ValueMember = "Id";
            // 
            // rpvFacturaVenta
            // 
            this.rpvFacturaVenta.Location = new System.Drawing.Point(10, 312);
            this.rpvFacturaVenta.Size = new System.Drawing.Size(1250, 200);
            this.rpvFacturaVenta.Name = "rpvFacturaVenta";
            this.rpvFacturaVenta.TabIndex = 59;
            this.rpvFacturaVenta.RenderingComplete += new Microsoft.Reporting.WinForms.RenderingCompleteEventHandler(this.rpvFacturaVenta_RenderingComplete);
            // 
            // rpvApartado
            // 
            this.rpvApartado.Location = new System.Drawing.Point(10, 522);
            this.rpvApartado.Size = new System.Drawing.Size(1250, 200);
            this.rpvApartado.Name = "rpvApartado";
            this.rpvApartado.TabIndex = 60;
            this.rpvApartado.RenderingComplete += new Microsoft.Reporting.WinForms.RenderingCompleteEventHandler(this.rpvApartado_RenderingComplete);
            // 
            // txtResolucion
            // 
            this.txtResolucion.Location = new System.Drawing.Point(10, 732);
            this.txtResolucion.Size = new System.Drawing.Size(200, 23);
            this.txtResolucion.Name = "txtResolucion";
            this.txtResolucion.TabIndex = 61;
            // 
            // rpvCI
            // 
            this.rpvCI.Location = new System.Drawing.Point(10, 760);
            this.rpvCI.Size = new System.Drawing.Size(1250, 200);
            this.rpvCI.Name = "rpvCI";
            this.rpvCI.TabIndex = 62;
            this.rpvCI.RenderingComplete += new Microsoft.Reporting.WinForms.RenderingCompleteEventHandler(this.rpvCI_RenderingComplete);
            // 
            // dataSetCI
            // 
            this.dataSetCI.DataSetName = "DataSetCI";
            // 
            // consultarReportesDatosBasicosCITableAdapter
            // 
            this.consultarReportesDatosBasicosCITableAdapter.ClearBeforeFill = true;
            // 
            // consultarCIReporteTableAdapter
            // 
            this.consultarCIReporteTableAdapter.ClearBeforeFill = true;
            // 
            // chkItem5
            // 
            this.chkItem5.Location = new System.Drawing.Point(10, 970);
            this.chkItem5.Size = new System.Drawing.Size(200, 23);
            this.chkItem5.Name = "chkItem5";
            this.chkItem5.TabIndex = 63;
            this.chkItem5.Text = "Item5";
            this.chkItem5.CheckedChanged += new System.EventHandler(this.chkItem5_CheckedChanged);
            // 
            // chkItem4
            // 
            this.chkItem4.Location = new System.Drawing.Point(220, 970);
            this.chkItem4.Size = new System.Drawing.Size(200, 23);
            this.chkItem4.Name = "chkItem4";
            this.chkItem4.TabIndex = 64;
            this.chkItem4.Text = "Item4";
            this.chkItem4.CheckedChanged += new System.EventHandler(this.chkItem4_CheckedChanged);
            // 
            // chkItem3
            // 
            this.chkItem3.Location = new System.Drawing.Point(430, 970);
            this.chkItem3.Size = new System.Drawing.Size(200, 23);
            this.chkItem3.Name = "chkItem3";
            this.chkItem3.TabIndex = 65;
            this.chkItem3.Text = "Item3";
            this.chkItem3.CheckedChanged += new System.EventHandler(this.chkItem3_CheckedChanged);
            // 
            // chkItem2
            // 
            this.chkItem2.Location = new System.Drawing.Point(640, 970);
            this.chkItem2.Size = new System.Drawing.Size(200, 23);
            this.chkItem2.Name = "chkItem2";
            this.chkItem2.TabIndex = 66;
            this.chkItem2.Text = "Item2";
            this.chkItem2.CheckedChanged += new System.EventHandler(this.chkItem2_CheckedChanged);
            // 
            // chkItem1
            // 
            this.chkItem1.Location = new System.Drawing.Point(850, 970);
            this.chkItem1.Size = new System.Drawing.Size(200, 23);
            this.chkItem1.Name = "chkItem1";
            this.chkItem1.TabIndex = 67;
            this.chkItem1.Text = "Item1";
            this.chkItem1.CheckedChanged += new System.EventHandler(this.chkItem1_CheckedChanged);
            // 
            // txtIva5
            // 
            this.txtIva5.Location = new System.Drawing.Point(1060, 970);
            this.txtIva5.Size = new System.Drawing.Size(200, 23);
            this.txtIva5.Name = "txtIva5";
            this.txtIva5.TabIndex = 68;
            // 
            // txtBase5
            // 
            this.txtBase5.Location = new System.Drawing.Point(10, 998);
            this.txtBase5.Size = new System.Drawing.Size(200, 23);
            this.txtBase5.Name = "txtBase5";
            this.txtBase5.TabIndex = 69;
            // 
            // txtIva4
            // 
            this.txtIva4.Location = new System.Drawing.Point(220, 998);
            this.txtIva4.Size = new System.Drawing.Size(200, 23);
            this.txtIva4.Name = "txtIva4";
            this.txtIva4.TabIndex = 70;
            // 
            // txtBase4
            // 
            this.txtBase4.Location = new System.Drawing.Point(430, 998);
            this.txtBase4.Size = new System.Drawing.Size(200, 23);
            this.txtBase4.Name = "txtBase4";
            this.txtBase4.TabIndex = 71;
            // 
            // txtIva3
            // 
            this.txtIva3.Location = new System.Drawing.Point(640, 998);
            this.txtIva3.Size = new System.Drawing.Size(200, 23);
            this.txtIva3.Name = "txtIva3";
            this.txtIva3.TabIndex = 72;
            // 
            // txtBase3
            // 
            this.txtBase3.Location = new System.Drawing.Point(850, 998);
            this.txtBase3.Size = new System.Drawing.Size(200, 23);
            this.txtBase3.Name = "txtBase3";
            this.txtBase3.TabIndex = 73;
            // 
            // txtIva2
            // 
            this.txtIva2.Location = new System.Drawing.Point(1060, 998);
            this.txtIva2.Size = new System.Drawing.Size(200, 23);
            this.txtIva2.Name = "txtIva2";
            this.txtIva2.TabIndex = 74;
            // 
            // txtBase2
            // 
            this.txtBase2.Location = new System.Drawing.Point(10, 1026);
            this.txtBase2.Size = new System.Drawing.Size(200, 23);
            this.txtBase2.Name = "txtBase2";
            this.txtBase2.TabIndex = 75;
            // 
            // txtIva1
            // 
            this.txtIva1.Location = new System.Drawing.Point(220, 1026);
            this.txtIva1.Size = new System.Drawing.Size(200, 23);
            this.txtIva1.Name = "txtIva1";
            this.txtIva1.TabIndex = 76;
            // 
            // txtBase1
            // 
            this.txtBase1.Location = new System.Drawing.Point(430, 1026);
            this.txtBase1.Size = new System.Drawing.Size(200, 23);
            this.txtBase1.Name = "txtBase1";
            this.txtBase1.TabIndex = 77;
            // 
            // txtTotalIva
            // 
            this.txtTotalIva.Location = new System.Drawing.Point(640, 1026);
            this.txtTotalIva.Size = new System.Drawing.Size(200, 23);
            this.txtTotalIva.Name = "txtTotalIva";
            this.txtTotalIva.TabIndex = 78;
            // 
            // txtTotalBase
            // 
            this.txtTotalBase.Location = new System.Drawing.Point(850, 1026);
            this.txtTotalBase.Size = new System.Drawing.Size(200, 23);
            this.txtTotalBase.Name = "txtTotalBase";
            this.txtTotalBase.TabIndex = 79;
            // 
            // txtTotalNetoFactura1
            // 
            this.txtTotalNetoFactura1.Location = new System.Drawing.Point(1060, 1026);
            this.txtTotalNetoFactura1.Size = new System.Drawing.Size(200, 23);
            this.txtTotalNetoFactura1.Name = "txtTotalNetoFactura1";
            this.txtTotalNetoFactura1.TabIndex = 80;
            // 
            // txtTotalIvaFactura1
            // 
            this.txtTotalIvaFactura1.Location = new System.Drawing.Point(10, 1054);
            this.txtTotalIvaFactura1.Size = new System.Drawing.Size(200, 23);
            this.txtTotalIvaFactura1.Name = "txtTotalIvaFactura1";
            this.txtTotalIvaFactura1.TabIndex = 81;
            // 
            // txtTotalIvaFactura2
            // 
            this.txtTotalIvaFactura2.Location = new System.Drawing.Point(220, 1054);
            this.txtTotalIvaFactura2.Size = new System.Drawing.Size(200, 23);
            this.txtTotalIvaFactura2.Name = "txtTotalIvaFactura2";
            this.txtTotalIvaFactura2.TabIndex = 82;
            // 
            // txtTotalNetoFactura2
            // 
            this.txtTotalNetoFactura2.Location = new System.Drawing.Point(430, 1054);
            this.txtTotalNetoFactura2.Size = new System.Drawing.Size(200, 23);
            this.txtTotalNetoFactura2.Name = "txtTotalNetoFactura2";
            this.txtTotalNetoFactura2.TabIndex = 83;
            // 
            // txtTotalIvaFactura4
            // 
            this.txtTotalIvaFactura4.Location = new System.Drawing.Point(640, 1054);
            this.txtTotalIvaFactura4.Size = new System.Drawing.Size(200, 23);
            this.txtTotalIvaFactura4.Name = "txtTotalIvaFactura4";
            this.txtTotalIvaFactura4.TabIndex = 84;
            // 
            // txtTotalNetoFactura4
            // 
            this.txtTotalNetoFactura4.Location = new System.Drawing.Point(850, 1054);
            this.txtTotalNetoFactura4.Size = new System.Drawing.Size(200, 23);
            this.txtTotalNetoFactura4.Name = "txtTotalNetoFactura4";
            this.txtTotalNetoFactura4.TabIndex = 85;
            // 
            // txtTotalIvaFactura3
            // 
            this.txtTotalIvaFactura3.Location = new System.Drawing.Point(1060, 1054);
            this.txtTotalIvaFactura3.Size = new System.Drawing.Size(200, 23);
            this.txtTotalIvaFactura3.Name = "txtTotalIvaFactura3";
            this.txtTotalIvaFactura3.TabIndex = 86;
            // 
            // txtTotalNetoFactura3
            // 
            this.txtTotalNetoFactura3.Location = new System.Drawing.Point(10, 1082);
            this.txtTotalNetoFactura3.Size = new System.Drawing.Size(200, 23);
            this.txtTotalNetoFactura3.Name = "txtTotalNetoFactura3";
            this.txtTotalNetoFactura3.TabIndex = 87;
            // 
            // txtTotalIvaFactura5
            // 
            this.txtTotalIvaFactura5.Location = new System.Drawing.Point(220, 1082);
            this.txtTotalIvaFactura5.Size = new System.Drawing.Size(200, 23);
            this.txtTotalIvaFactura5.Name = "txtTotalIvaFactura5";
            this.txtTotalIvaFactura5.TabIndex = 88;
            // 
            // txtTotalNetoFactura5
            // 
            this.txtTotalNetoFactura5.Location = new System.Drawing.Point(430, 1082);
            this.txtTotalNetoFactura5.Size = new System.Drawing.Size(200, 23);
            this.txtTotalNetoFactura5.Name = "txtTotalNetoFactura5";
            this.txtTotalNetoFactura5.TabIndex = 89;
            // 
            // txtTotalSaldoFactura5
            // 
            this.txtTotalSaldoFactura5.Location = new System.Drawing.Point(640, 1082);
            this.txtTotalSaldoFactura5.Size = new System.Drawing.Size(200, 23);
            this.txtTotalSaldoFactura5.Name = "txtTotalSaldoFactura5";
            this.txtTotalSaldoFactura5.TabIndex = 90;
            // 
            // txtTotalSaldoFactura4
            // 
            this.txtTotalSaldoFactura4.Location = new System.Drawing.Point(850, 1082);
            this.txtTotalSaldoFactura4.Size = new System.Drawing.Size(200, 23);
            this.txtTotalSaldoFactura4.Name = "txtTotalSaldoFactura4";
            this.txtTotalSaldoFactura4.TabIndex = 91;
            // 
            // txtTotalSaldoFactura3
            // 
            this.txtTotalSaldoFactura3.Location = new System.Drawing.Point(1060, 1082);
            this.txtTotalSaldoFactura3.Size = new System.Drawing.Size(200, 23);
            this.txtTotalSaldoFactura3.Name = "txtTotalSaldoFactura3";
            this.txtTotalSaldoFactura3.TabIndex = 92;
            // 
            // txtTotalSaldoFactura2
            // 
            this.txtTotalSaldoFactura2.Location = new System.Drawing.Point(10, 1110);
            this.txtTotalSaldoFactura2.Size = new System.Drawing.Size(200, 23);
            this.txtTotalSaldoFactura2.Name = "txtTotalSaldoFactura2";
            this.txtTotalSaldoFactura2.TabIndex = 93;
            // 
            // txtTotalSaldoFactura1
            // 
            this.txtTotalSaldoFactura1.Location = new System.Drawing.Point(220, 1110);
            this.txtTotalSaldoFactura1.Size = new System.Drawing.Size(200, 23);
            this.txtTotalSaldoFactura1.Name = "txtTotalSaldoFactura1";
            this.txtTotalSaldoFactura1.TabIndex = 94;
            // 
            // btnBuscarCliente
            // 
            this.btnBuscarCliente.Location = new System.Drawing.Point(430, 1110);
            this.btnBuscarCliente.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarCliente.Name = "btnBuscarCliente";
            this.btnBuscarCliente.TabIndex = 95;
            this.btnBuscarCliente.Text = "Buscar Cliente";
            this.btnBuscarCliente.UseVisualStyleBackColor = true;
            this.btnBuscarCliente.Click += new System.EventHandler(this.btnBuscarCliente_Click);
            // 
            // ddlClientes
            // 
            this.ddlClientes.Location = new System.Drawing.Point(640, 1110);
            this.ddlClientes.Size = new System.Drawing.Size(200, 23);
            this.ddlClientes.Name = "ddlClientes";
            this.ddlClientes.TabIndex = 96;
            this.ddlClientes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlClientes.FormattingEnabled = true;
            this.ddlClientes.DisplayMember = "NombreComercial";
            this.ddlClientes.ValueMember = "Id";
            // 
            // chkCIAutomaticos
            // 
            this.chkCIAutomaticos.Location = new System.Drawing.Point(850, 1110);
            this.chkCIAutomaticos.Size = new System.Drawing.Size(200, 23);
            this.chkCIAutomaticos.Name = "chkCIAutomaticos";
            this.chkCIAutomaticos.TabIndex = 97;
            this.chkCIAutomaticos.Text = "CIAutomaticos";
            this.chkCIAutomaticos.CheckedChanged += new System.EventHandler(this.chkCIAutomaticos_CheckedChanged);
            // 
            // lblReqCliente
            // 
            this.lblReqCliente.Location = new System.Drawing.Point(1060, 1110);
            this.lblReqCliente.Size = new System.Drawing.Size(200, 23);
            this.lblReqCliente.Name = "lblReqCliente";
            this.lblReqCliente.TabIndex = 98;
            this.lblReqCliente.Text = "Req Cliente";
            // 
            // txtBonosBigPass
            // 
            this.txtBonosBigPass.Location = new System.Drawing.Point(10, 1138);
            this.txtBonosBigPass.Size = new System.Drawing.Size(200, 23);
            this.txtBonosBigPass.Name = "txtBonosBigPass";
            this.txtBonosBigPass.TabIndex = 99;
            this.txtBonosBigPass.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtBonosBigPass.Validated += new System.EventHandler(this.txtTodos_Validated);
            this.txtBonosBigPass.Enter += new System.EventHandler(this.txtTodos_Enter);
            // 
            // txtBonosSodexho
            // 
            this.txtBonosSodexho.Location = new System.Drawing.Point(220, 1138);
            this.txtBonosSodexho.Size = new System.Drawing.Size(200, 23);
            this.txtBonosSodexho.Name = "txtBonosSodexho";
            this.txtBonosSodexho.TabIndex = 100;
            this.txtBonosSodexho.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtBonosSodexho.Validated += new System.EventHandler(this.txtTodos_Validated);
            this.txtBonosSodexho.Enter += new System.EventHandler(this.txtTodos_Enter);
            // 
            // txtBonosRegalo
            // 
            this.txtBonosRegalo.Location = new System.Drawing.Point(430, 1138);
            this.txtBonosRegalo.Size = new System.Drawing.Size(200, 23);
            this.txtBonosRegalo.Name = "txtBonosRegalo";
            this.txtBonosRegalo.TabIndex = 101;
            this.txtBonosRegalo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtBonosRegalo.Validated += new System.EventHandler(this.txtTodos_Validated);
            this.txtBonosRegalo.Enter += new System.EventHandler(this.txtTodos_Enter);
            // 
            // txtCodensaCredito
            // 
            this.txtCodensaCredito.Location = new System.Drawing.Point(640, 1138);
            this.txtCodensaCredito.Size = new System.Drawing.Size(200, 23);
            this.txtCodensaCredito.Name = "txtCodensaCredito";
            this.txtCodensaCredito.TabIndex = 102;
            this.txtCodensaCredito.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtCodensaCredito.Validated += new System.EventHandler(this.txtTodos_Validated);
            this.txtCodensaCredito.Enter += new System.EventHandler(this.txtTodos_Enter);
            // 
            // txtFalabellaCredito
            // 
            this.txtFalabellaCredito.Location = new System.Drawing.Point(850, 1138);
            this.txtFalabellaCredito.Size = new System.Drawing.Size(200, 23);
            this.txtFalabellaCredito.Name = "txtFalabellaCredito";
            this.txtFalabellaCredito.TabIndex = 103;
            this.txtFalabellaCredito.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtFalabellaCredito.Validated += new System.EventHandler(this.txtTodos_Validated);
            this.txtFalabellaCredito.Enter += new System.EventHandler(this.txtTodos_Enter);
            // 
            // txtFalabellaDebito
            // 
            this.txtFalabellaDebito.Location = new System.Drawing.Point(1060, 1138);
            this.txtFalabellaDebito.Size = new System.Drawing.Size(200, 23);
            this.txtFalabellaDebito.Name = "txtFalabellaDebito";
            this.txtFalabellaDebito.TabIndex = 104;
            this.txtFalabellaDebito.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtFalabellaDebito.Validated += new System.EventHandler(this.txtTodos_Validated);
            this.txtFalabellaDebito.Enter += new System.EventHandler(this.txtTodos_Enter);
            // 
            // txtVisaCredito
            // 
            this.txtVisaCredito.Location = new System.Drawing.Point(10, 1166);
            this.txtVisaCredito.Size = new System.Drawing.Size(200, 23);
            this.txtVisaCredito.Name = "txtVisaCredito";
            this.txtVisaCredito.TabIndex = 105;
            this.txtVisaCredito.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtVisaCredito.Validated += new System.EventHandler(this.txtTodos_Validated);
            this.txtVisaCredito.Enter += new System.EventHandler(this.txtTodos_Enter);
            // 
            // txtDaviPlata
            // 
            this.txtDaviPlata.Location = new System.Drawing.Point(220, 1166);
            this.txtDaviPlata.Size = new System.Drawing.Size(200, 23);
            this.txtDaviPlata.Name = "txtDaviPlata";
            this.txtDaviPlata.TabIndex = 106;
            this.txtDaviPlata.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtDaviPlata.Validated += new System.EventHandler(this.txtTodos_Validated);
            this.txtDaviPlata.Enter += new System.EventHandler(this.txtTodos_Enter);
            // 
            // txtCuentaCinco
            // 
            this.txtCuentaCinco.Location = new System.Drawing.Point(430, 1166);
            this.txtCuentaCinco.Size = new System.Drawing.Size(200, 23);
            this.txtCuentaCinco.Name = "txtCuentaCinco";
            this.txtCuentaCinco.TabIndex = 107;
            this.txtCuentaCinco.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtCuentaCinco.Validated += new System.EventHandler(this.txtTodos_Validated);
            this.txtCuentaCinco.Enter += new System.EventHandler(this.txtTodos_Enter);
            // 
            // txtCuentaTres
            // 
            this.txtCuentaTres.Location = new System.Drawing.Point(640, 1166);
            this.txtCuentaTres.Size = new System.Drawing.Size(200, 23);
            this.txtCuentaTres.Name = "txtCuentaTres";
            this.txtCuentaTres.TabIndex = 108;
            this.txtCuentaTres.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtCuentaTres.Validated += new System.EventHandler(this.txtTodos_Validated);
            this.txtCuentaTres.Enter += new System.EventHandler(this.txtTodos_Enter);
            // 
            // txtNequi
            // 
            this.txtNequi.Location = new System.Drawing.Point(850, 1166);
            this.txtNequi.Size = new System.Drawing.Size(200, 23);
            this.txtNequi.Name = "txtNequi";
            this.txtNequi.TabIndex = 109;
            this.txtNequi.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtNequi.Validated += new System.EventHandler(this.txtTodos_Validated);
            this.txtNequi.Enter += new System.EventHandler(this.txtTodos_Enter);
            // 
            // txtCuentaUno
            // 
            this.txtCuentaUno.Location = new System.Drawing.Point(1060, 1166);
            this.txtCuentaUno.Size = new System.Drawing.Size(200, 23);
            this.txtCuentaUno.Name = "txtCuentaUno";
            this.txtCuentaUno.TabIndex = 110;
            this.txtCuentaUno.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtCuentaUno.Validated += new System.EventHandler(this.txtTodos_Validated);
            this.txtCuentaUno.Enter += new System.EventHandler(this.txtTodos_Enter);
            // 
            // txtCuentaCuatro
            // 
            this.txtCuentaCuatro.Location = new System.Drawing.Point(10, 1194);
            this.txtCuentaCuatro.Size = new System.Drawing.Size(200, 23);
            this.txtCuentaCuatro.Name = "txtCuentaCuatro";
            this.txtCuentaCuatro.TabIndex = 111;
            this.txtCuentaCuatro.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtCuentaCuatro.Validated += new System.EventHandler(this.txtTodos_Validated);
            this.txtCuentaCuatro.Enter += new System.EventHandler(this.txtTodos_Enter);
            // 
            // txtCuentaDos
            // 
            this.txtCuentaDos.Location = new System.Drawing.Point(220, 1194);
            this.txtCuentaDos.Size = new System.Drawing.Size(200, 23);
            this.txtCuentaDos.Name = "txtCuentaDos";
            this.txtCuentaDos.TabIndex = 112;
            this.txtCuentaDos.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtCuentaDos.Validated += new System.EventHandler(this.txtTodos_Validated);
            this.txtCuentaDos.Enter += new System.EventHandler(this.txtTodos_Enter);
            // 
            // txtEfectivo
            // 
            this.txtEfectivo.Location = new System.Drawing.Point(430, 1194);
            this.txtEfectivo.Size = new System.Drawing.Size(200, 23);
            this.txtEfectivo.Name = "txtEfectivo";
            this.txtEfectivo.TabIndex = 113;
            this.txtEfectivo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtEfectivo.Validated += new System.EventHandler(this.txtTodos_Validated);
            this.txtEfectivo.Enter += new System.EventHandler(this.txtTodos_Enter);
            // 
            // IngresarCI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(1270, 700);
            this.Controls.Add(this.btnGuardar);
            this.Controls.Add(this.txtFechaCheque);
            this.Controls.Add(this.txtSucursalCheque);
            this.Controls.Add(this.txtNumCheque);
            this.Controls.Add(this.txtValorCheque);
            this.Controls.Add(this.ddlCuentaBancoCheque);
            this.Controls.Add(this.chkUsarCheque);
            this.Controls.Add(this.txtFecha);
            this.Controls.Add(this.txtNumero);
            this.Controls.Add(this.ddlCiudades);
            this.Controls.Add(this.txtValor1);
            this.Controls.Add(this.txtConcepto1);
            this.Controls.Add(this.btnBorrarFacturasVenta1);
            this.Controls.Add(this.btnBuscarFacturasVenta1);
            this.Controls.Add(this.ddlFacturasVenta1);
            this.Controls.Add(this.txtObservaciones);
            this.Controls.Add(this.txtTotal);
            this.Controls.Add(this.txtValor5);
            this.Controls.Add(this.txtConcepto5);
            this.Controls.Add(this.btnBorrarFacturasVenta5);
            this.Controls.Add(this.btnBuscarFacturasVenta5);
            this.Controls.Add(this.ddlFacturasVenta5);
            this.Controls.Add(this.txtValor4);
            this.Controls.Add(this.txtConcepto4);
            this.Controls.Add(this.btnBorrarFacturasVenta4);
            this.Controls.Add(this.btnBuscarFacturasVenta4);
            this.Controls.Add(this.ddlFacturasVenta4);
            this.Controls.Add(this.txtValor3);
            this.Controls.Add(this.txtConcepto3);
            this.Controls.Add(this.btnBorrarFacturasVenta3);
            this.Controls.Add(this.btnBuscarFacturasVenta3);
            this.Controls.Add(this.ddlFacturasVenta3);
            this.Controls.Add(this.txtValor2);
            this.Controls.Add(this.txtConcepto2);
            this.Controls.Add(this.btnBorrarFacturasVenta2);
            this.Controls.Add(this.btnBuscarFacturasVenta2);
            this.Controls.Add(this.ddlFacturasVenta2);
            this.Controls.Add(this.ddlEmpleadosElaboro);
            this.Controls.Add(this.btnBorrarEmpleadosContabilizo);
            this.Controls.Add(this.btnBuscarEmpleadosContabilizo);
            this.Controls.Add(this.ddlEmpleadosContabilizo);
            this.Controls.Add(this.btnBorrarEmpleadosAprobo);
            this.Controls.Add(this.btnBuscarEmpleadosAprobo);
            this.Controls.Add(this.ddlEmpleadosAprobo);
            this.Controls.Add(this.btnBorrarEmpleadosReviso);
            this.Controls.Add(this.btnBuscarEmpleadosReviso);
            this.Controls.Add(this.btnBuscarEmpleadosElaboro);
            this.Controls.Add(this.ddlEmpleadosReviso);
            this.Controls.Add(this.txtDireccionOtro);
            this.Controls.Add(this.txtRecibidoDeOtro);
            this.Controls.Add(this.txtNumIdentidadOtro);
            this.Controls.Add(this.ddlTiposIdentidadOtro);
            this.Controls.Add(this.ddlRecibidoDe);
            this.Controls.Add(this.btnBuscarRecibidoDe);
            this.Controls.Add(this.ddlTipoRecibidoDe);
            this.Controls.Add(this.btnBuscarCiudad);
            this.Controls.Add(this.btnBuscarCuentaBancoCheque);
            this.Controls.Add(this.btnBuscarCiudadesOtro);
            this.Controls.Add(this.ddlCiudadesOtro);
            this.Controls.Add(this.rpvFacturaVenta);
            this.Controls.Add(this.rpvApartado);
            this.Controls.Add(this.txtResolucion);
            this.Controls.Add(this.rpvCI);
            this.Controls.Add(this.chkItem5);
            this.Controls.Add(this.chkItem4);
            this.Controls.Add(this.chkItem3);
            this.Controls.Add(this.chkItem2);
            this.Controls.Add(this.chkItem1);
            this.Controls.Add(this.txtIva5);
            this.Controls.Add(this.txtBase5);
            this.Controls.Add(this.txtIva4);
            this.Controls.Add(this.txtBase4);
            this.Controls.Add(this.txtIva3);
            this.Controls.Add(this.txtBase3);
            this.Controls.Add(this.txtIva2);
            this.Controls.Add(this.txtBase2);
            this.Controls.Add(this.txtIva1);
            this.Controls.Add(this.txtBase1);
            this.Controls.Add(this.txtTotalIva);
            this.Controls.Add(this.txtTotalBase);
            this.Controls.Add(this.txtTotalNetoFactura1);
            this.Controls.Add(this.txtTotalIvaFactura1);
            this.Controls.Add(this.txtTotalIvaFactura2);
            this.Controls.Add(this.txtTotalNetoFactura2);
            this.Controls.Add(this.txtTotalIvaFactura4);
            this.Controls.Add(this.txtTotalNetoFactura4);
            this.Controls.Add(this.txtTotalIvaFactura3);
            this.Controls.Add(this.txtTotalNetoFactura3);
            this.Controls.Add(this.txtTotalIvaFactura5);
            this.Controls.Add(this.txtTotalNetoFactura5);
            this.Controls.Add(this.txtTotalSaldoFactura5);
            this.Controls.Add(this.txtTotalSaldoFactura4);
            this.Controls.Add(this.txtTotalSaldoFactura3);
            this.Controls.Add(this.txtTotalSaldoFactura2);
            this.Controls.Add(this.txtTotalSaldoFactura1);
            this.Controls.Add(this.btnBuscarCliente);
            this.Controls.Add(this.ddlClientes);
            this.Controls.Add(this.chkCIAutomaticos);
            this.Controls.Add(this.lblReqCliente);
            this.Controls.Add(this.txtBonosBigPass);
            this.Controls.Add(this.txtBonosSodexho);
            this.Controls.Add(this.txtBonosRegalo);
            this.Controls.Add(this.txtCodensaCredito);
            this.Controls.Add(this.txtFalabellaCredito);
            this.Controls.Add(this.txtFalabellaDebito);
            this.Controls.Add(this.txtVisaCredito);
            this.Controls.Add(this.txtDaviPlata);
            this.Controls.Add(this.txtCuentaCinco);
            this.Controls.Add(this.txtCuentaTres);
            this.Controls.Add(this.txtNequi);
            this.Controls.Add(this.txtCuentaUno);
            this.Controls.Add(this.txtCuentaCuatro);
            this.Controls.Add(this.txtCuentaDos);
            this.Controls.Add(this.txtEfectivo);
            this.KeyPreview = true;
            this.Name = "IngresarCI";
            this.Text = "Ingresar Comprobante de Ingreso";
            this.Load += new System.EventHandler(this.IngresarCI_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.IngresarCI_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.dataSetCI)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
