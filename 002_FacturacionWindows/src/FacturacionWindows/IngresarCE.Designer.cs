namespace FacturacionWindows
{
    partial class IngresarCE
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
            this.txtConcepto1 = new System.Windows.Forms.TextBox();
            this.btnBorrarFacturasCompra1 = new System.Windows.Forms.Button();
            this.btnBuscarFacturasCompra1 = new System.Windows.Forms.Button();
            this.ddlFacturasCompra1 = new System.Windows.Forms.ComboBox();
            this.txtObservaciones = new System.Windows.Forms.TextBox();
            this.txtTotal = new System.Windows.Forms.TextBox();
            this.txtConcepto5 = new System.Windows.Forms.TextBox();
            this.btnBorrarFacturasCompra5 = new System.Windows.Forms.Button();
            this.btnBuscarFacturasCompra5 = new System.Windows.Forms.Button();
            this.ddlFacturasCompra5 = new System.Windows.Forms.ComboBox();
            this.txtConcepto4 = new System.Windows.Forms.TextBox();
            this.btnBorrarFacturasCompra4 = new System.Windows.Forms.Button();
            this.btnBuscarFacturasCompra4 = new System.Windows.Forms.Button();
            this.ddlFacturasCompra4 = new System.Windows.Forms.ComboBox();
            this.txtConcepto3 = new System.Windows.Forms.TextBox();
            this.btnBorrarFacturasCompra3 = new System.Windows.Forms.Button();
            this.btnBuscarFacturasCompra3 = new System.Windows.Forms.Button();
            this.ddlFacturasCompra3 = new System.Windows.Forms.ComboBox();
            this.txtConcepto2 = new System.Windows.Forms.TextBox();
            this.btnBorrarFacturasCompra2 = new System.Windows.Forms.Button();
            this.btnBuscarFacturasCompra2 = new System.Windows.Forms.Button();
            this.ddlFacturasCompra2 = new System.Windows.Forms.ComboBox();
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
            this.txtPagadoAOtro = new System.Windows.Forms.TextBox();
            this.txtNumIdentidadOtro = new System.Windows.Forms.TextBox();
            this.ddlTiposIdentidadOtro = new System.Windows.Forms.ComboBox();
            this.ddlPagadoA = new System.Windows.Forms.ComboBox();
            this.btnBuscarPagadoA = new System.Windows.Forms.Button();
            this.ddlTipoPagadoA = new System.Windows.Forms.ComboBox();
            this.btnBuscarCiudad = new System.Windows.Forms.Button();
            this.btnBuscarCuentaBancoCheque = new System.Windows.Forms.Button();
            this.btnBuscarConceptosContables1 = new System.Windows.Forms.Button();
            this.ddlConceptosContables1 = new System.Windows.Forms.ComboBox();
            this.btnBuscarConceptosContables5 = new System.Windows.Forms.Button();
            this.ddlConceptosContables5 = new System.Windows.Forms.ComboBox();
            this.btnBuscarConceptosContables4 = new System.Windows.Forms.Button();
            this.ddlConceptosContables4 = new System.Windows.Forms.ComboBox();
            this.btnBuscarConceptosContables3 = new System.Windows.Forms.Button();
            this.ddlConceptosContables3 = new System.Windows.Forms.ComboBox();
            this.btnBuscarConceptosContables2 = new System.Windows.Forms.Button();
            this.ddlConceptosContables2 = new System.Windows.Forms.ComboBox();
            this.rpvCE = new Microsoft.Reporting.WinForms.ReportViewer();
            this.dataSetCE = new DataSetCE();
            this.consultarCEReporteTableAdapter = new DataSetCETableAdapters.ConsultarCEReporteTableAdapter();
            this.consultarReportesDatosBasicosTableAdapter = new DataSetCETableAdapters.ConsultarReportesDatosBasicosTableAdapter();
            this.chkItem5 = new System.Windows.Forms.CheckBox();
            this.chkItem4 = new System.Windows.Forms.CheckBox();
            this.chkItem3 = new System.Windows.Forms.CheckBox();
            this.chkItem2 = new System.Windows.Forms.CheckBox();
            this.chkItem1 = new System.Windows.Forms.CheckBox();
            this.txtValor1 = new System.Windows.Forms.TextBox();
            this.txtValor4 = new System.Windows.Forms.TextBox();
            this.txtValor3 = new System.Windows.Forms.TextBox();
            this.txtValor2 = new System.Windows.Forms.TextBox();
            this.txtValor5 = new System.Windows.Forms.TextBox();
            this.txtTotalSaldoFactura5 = new System.Windows.Forms.TextBox();
            this.txtTotalSaldoFactura4 = new System.Windows.Forms.TextBox();
            this.txtTotalSaldoFactura3 = new System.Windows.Forms.TextBox();
            this.txtTotalSaldoFactura2 = new System.Windows.Forms.TextBox();
            this.txtTotalSaldoFactura1 = new System.Windows.Forms.TextBox();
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
            ((System.ComponentModel.ISupportInitialize)(this.dataSetCE)).BeginInit();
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
            this.txtFecha.ValueChanged += new System.EventHandler(this.txtFecha_ValueChanged);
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
            // txtConcepto1
            // 
            this.txtConcepto1.Location = new System.Drawing.Point(850, 60);
            this.txtConcepto1.Size = new System.Drawing.Size(200, 23);
            this.txtConcepto1.Name = "txtConcepto1";
            this.txtConcepto1.TabIndex = 10;
            this.txtConcepto1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // btnBorrarFacturasCompra1
            // 
            this.btnBorrarFacturasCompra1.Location = new System.Drawing.Point(1060, 60);
            this.btnBorrarFacturasCompra1.Size = new System.Drawing.Size(200, 23);
            this.btnBorrarFacturasCompra1.Name = "btnBorrarFacturasCompra1";
            this.btnBorrarFacturasCompra1.TabIndex = 11;
            this.btnBorrarFacturasCompra1.Text = "Borrar Facturas Compra1";
            this.btnBorrarFacturasCompra1.UseVisualStyleBackColor = true;
            this.btnBorrarFacturasCompra1.Click += new System.EventHandler(this.btnBorrarFacturasCompra1_Click);
            // 
            // btnBuscarFacturasCompra1
            // 
            this.btnBuscarFacturasCompra1.Location = new System.Drawing.Point(10, 88);
            this.btnBuscarFacturasCompra1.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarFacturasCompra1.Name = "btnBuscarFacturasCompra1";
            this.btnBuscarFacturasCompra1.TabIndex = 12;
            this.btnBuscarFacturasCompra1.Text = "Buscar Facturas Compra1";
            this.btnBuscarFacturasCompra1.UseVisualStyleBackColor = true;
            this.btnBuscarFacturasCompra1.Click += new System.EventHandler(this.btnBuscarFacturasCompra1_Click);
            // 
            // ddlFacturasCompra1
            // 
            this.ddlFacturasCompra1.Location = new System.Drawing.Point(220, 88);
            this.ddlFacturasCompra1.Size = new System.Drawing.Size(200, 23);
            this.ddlFacturasCompra1.Name = "ddlFacturasCompra1";
            this.ddlFacturasCompra1.TabIndex = 13;
            this.ddlFacturasCompra1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlFacturasCompra1.FormattingEnabled = true;
            this.ddlFacturasCompra1.DisplayMember = "NumeroListado";
            this.ddlFacturasCompra1.ValueMember = "Id";
            // 
            // txtObservaciones
            // 
            this.txtObservaciones.Location = new System.Drawing.Point(430, 88);
            this.txtObservaciones.Size = new System.Drawing.Size(200, 23);
            this.txtObservaciones.Name = "txtObservaciones";
            this.txtObservaciones.TabIndex = 14;
            this.txtObservaciones.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // txtTotal
            // 
            this.txtTotal.Location = new System.Drawing.Point(640, 88);
            this.txtTotal.Size = new System.Drawing.Size(200, 23);
            this.txtTotal.Name = "txtTotal";
            this.txtTotal.TabIndex = 15;
            // 
            // txtConcepto5
            // 
            this.txtConcepto5.Location = new System.Drawing.Point(850, 88);
            this.txtConcepto5.Size = new System.Drawing.Size(200, 23);
            this.txtConcepto5.Name = "txtConcepto5";
            this.txtConcepto5.TabIndex = 16;
            this.txtConcepto5.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // btnBorrarFacturasCompra5
            // 
            this.btnBorrarFacturasCompra5.Location = new System.Drawing.Point(1060, 88);
            this.btnBorrarFacturasCompra5.Size = new System.Drawing.Size(200, 23);
            this.btnBorrarFacturasCompra5.Name = "btnBorrarFacturasCompra5";
            this.btnBorrarFacturasCompra5.TabIndex = 17;
            this.btnBorrarFacturasCompra5.Text = "Borrar Facturas Compra5";
            this.btnBorrarFacturasCompra5.UseVisualStyleBackColor = true;
            this.btnBorrarFacturasCompra5.Click += new System.EventHandler(this.btnBorrarFacturasCompra5_Click);
            // 
            // btnBuscarFacturasCompra5
            // 
            this.btnBuscarFacturasCompra5.Location = new System.Drawing.Point(10, 116);
            this.btnBuscarFacturasCompra5.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarFacturasCompra5.Name = "btnBuscarFacturasCompra5";
            this.btnBuscarFacturasCompra5.TabIndex = 18;
            this.btnBuscarFacturasCompra5.Text = "Buscar Facturas Compra5";
            this.btnBuscarFacturasCompra5.UseVisualStyleBackColor = true;
            this.btnBuscarFacturasCompra5.Click += new System.EventHandler(this.btnBuscarFacturasCompra5_Click);
            // 
            // ddlFacturasCompra5
            // 
            this.ddlFacturasCompra5.Location = new System.Drawing.Point(220, 116);
            this.ddlFacturasCompra5.Size = new System.Drawing.Size(200, 23);
            this.ddlFacturasCompra5.Name = "ddlFacturasCompra5";
            this.ddlFacturasCompra5.TabIndex = 19;
            this.ddlFacturasCompra5.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlFacturasCompra5.FormattingEnabled = true;
            this.ddlFacturasCompra5.DisplayMember = "NumeroListado";
            this.ddlFacturasCompra5.ValueMember = "Id";
            // 
            // txtConcepto4
            // 
            this.txtConcepto4.Location = new System.Drawing.Point(430, 116);
            this.txtConcepto4.Size = new System.Drawing.Size(200, 23);
            this.txtConcepto4.Name = "txtConcepto4";
            this.txtConcepto4.TabIndex = 20;
            this.txtConcepto4.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // btnBorrarFacturasCompra4
            // 
            this.btnBorrarFacturasCompra4.Location = new System.Drawing.Point(640, 116);
            this.btnBorrarFacturasCompra4.Size = new System.Drawing.Size(200, 23);
            this.btnBorrarFacturasCompra4.Name = "btnBorrarFacturasCompra4";
            this.btnBorrarFacturasCompra4.TabIndex = 21;
            this.btnBorrarFacturasCompra4.Text = "Borrar Facturas Compra4";
            this.btnBorrarFacturasCompra4.UseVisualStyleBackColor = true;
            this.btnBorrarFacturasCompra4.Click += new System.EventHandler(this.btnBorrarFacturasCompra4_Click);
            // 
            // btnBuscarFacturasCompra4
            // 
            this.btnBuscarFacturasCompra4.Location = new System.Drawing.Point(850, 116);
            this.btnBuscarFacturasCompra4.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarFacturasCompra4.Name = "btnBuscarFacturasCompra4";
            this.btnBuscarFacturasCompra4.TabIndex = 22;
            this.btnBuscarFacturasCompra4.Text = "Buscar Facturas Compra4";
            this.btnBuscarFacturasCompra4.UseVisualStyleBackColor = true;
            this.btnBuscarFacturasCompra4.Click += new System.EventHandler(this.btnBuscarFacturasCompra4_Click);
            // 
            // ddlFacturasCompra4
            // 
            this.ddlFacturasCompra4.Location = new System.Drawing.Point(1060, 116);
            this.ddlFacturasCompra4.Size = new System.Drawing.Size(200, 23);
            this.ddlFacturasCompra4.Name = "ddlFacturasCompra4";
            this.ddlFacturasCompra4.TabIndex = 23;
            this.ddlFacturasCompra4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlFacturasCompra4.FormattingEnabled = true;
            this.ddlFacturasCompra4.DisplayMember = "NumeroListado";
            this.ddlFacturasCompra4.ValueMember = "Id";
            // 
            // txtConcepto3
            // 
            this.txtConcepto3.Location = new System.Drawing.Point(10, 144);
            this.txtConcepto3.Size = new System.Drawing.Size(200, 23);
            this.txtConcepto3.Name = "txtConcepto3";
            this.txtConcepto3.TabIndex = 24;
            this.txtConcepto3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // btnBorrarFacturasCompra3
            // 
            this.btnBorrarFacturasCompra3.Location = new System.Drawing.Point(220, 144);
            this.btnBorrarFacturasCompra3.Size = new System.Drawing.Size(200, 23);
            this.btnBorrarFacturasCompra3.Name = "btnBorrarFacturasCompra3";
            this.btnBorrarFacturasCompra3.TabIndex = 25;
            this.btnBorrarFacturasCompra3.Text = "Borrar Facturas Compra3";
            this.btnBorrarFacturasCompra3.UseVisualStyleBackColor = true;
            this.btnBorrarFacturasCompra3.Click += new System.EventHandler(this.btnBorrarFacturasCompra3_Click);
            // 
            // btnBuscarFacturasCompra3
            // 
            this.btnBuscarFacturasCompra3.Location = new System.Drawing.Point(430, 144);
            this.btnBuscarFacturasCompra3.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarFacturasCompra3.Name = "btnBuscarFacturasCompra3";
            this.btnBuscarFacturasCompra3.TabIndex = 26;
            this.btnBuscarFacturasCompra3.Text = "Buscar Facturas Compra3";
            this.btnBuscarFacturasCompra3.UseVisualStyleBackColor = true;
            this.btnBuscarFacturasCompra3.Click += new System.EventHandler(this.btnBuscarFacturasCompra3_Click);
            // 
            // ddlFacturasCompra3
            // 
            this.ddlFacturasCompra3.Location = new System.Drawing.Point(640, 144);
            this.ddlFacturasCompra3.Size = new System.Drawing.Size(200, 23);
            this.ddlFacturasCompra3.Name = "ddlFacturasCompra3";
            this.ddlFacturasCompra3.TabIndex = 27;
            this.ddlFacturasCompra3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlFacturasCompra3.FormattingEnabled = true;
            this.ddlFacturasCompra3.DisplayMember = "NumeroListado";
            this.ddlFacturasCompra3.ValueMember = "Id";
            // 
            // txtConcepto2
            // 
            this.txtConcepto2.Location = new System.Drawing.Point(850, 144);
            this.txtConcepto2.Size = new System.Drawing.Size(200, 23);
            this.txtConcepto2.Name = "txtConcepto2";
            this.txtConcepto2.TabIndex = 28;
            this.txtConcepto2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // btnBorrarFacturasCompra2
            // 
            this.btnBorrarFacturasCompra2.Location = new System.Drawing.Point(1060, 144);
            this.btnBorrarFacturasCompra2.Size = new System.Drawing.Size(200, 23);
            this.btnBorrarFacturasCompra2.Name = "btnBorrarFacturasCompra2";
            this.btnBorrarFacturasCompra2.TabIndex = 29;
            this.btnBorrarFacturasCompra2.Text = "Borrar Facturas Compra2";
            this.btnBorrarFacturasCompra2.UseVisualStyleBackColor = true;
            this.btnBorrarFacturasCompra2.Click += new System.EventHandler(this.btnBorrarFacturasCompra2_Click);
            // 
            // btnBuscarFacturasCompra2
            // 
            this.btnBuscarFacturasCompra2.Location = new System.Drawing.Point(10, 172);
            this.btnBuscarFacturasCompra2.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarFacturasCompra2.Name = "btnBuscarFacturasCompra2";
            this.btnBuscarFacturasCompra2.TabIndex = 30;
            this.btnBuscarFacturasCompra2.Text = "Buscar Facturas Compra2";
            this.btnBuscarFacturasCompra2.UseVisualStyleBackColor = true;
            this.btnBuscarFacturasCompra2.Click += new System.EventHandler(this.btnBuscarFacturasCompra2_Click);
            // 
            // ddlFacturasCompra2
            // 
            this.ddlFacturasCompra2.Location = new System.Drawing.Point(220, 172);
            this.ddlFacturasCompra2.Size = new System.Drawing.Size(200, 23);
            this.ddlFacturasCompra2.Name = "ddlFacturasCompra2";
            this.ddlFacturasCompra2.TabIndex = 31;
            this.ddlFacturasCompra2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlFacturasCompra2.FormattingEnabled = true;
            this.ddlFacturasCompra2.DisplayMember = "NumeroListado";
            this.ddlFacturasCompra2.ValueMember = "Id";
            // 
            // ddlEmpleadosElaboro
            // 
            this.ddlEmpleadosElaboro.Location = new System.Drawing.Point(430, 172);
            this.ddlEmpleadosElaboro.Size = new System.Drawing.Size(200, 23);
            this.ddlEmpleadosElaboro.Name = "ddlEmpleadosElaboro";
            this.ddlEmpleadosElaboro.TabIndex = 32;
            this.ddlEmpleadosElaboro.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlEmpleadosElaboro.FormattingEnabled = true;
            this.ddlEmpleadosElaboro.DisplayMember = "NombreCompleto";
            this.ddlEmpleadosElaboro.ValueMember = "Id";
            // 
            // btnBorrarEmpleadosContabilizo
            // 
            this.btnBorrarEmpleadosContabilizo.Location = new System.Drawing.Point(640, 172);
            this.btnBorrarEmpleadosContabilizo.Size = new System.Drawing.Size(200, 23);
            this.btnBorrarEmpleadosContabilizo.Name = "btnBorrarEmpleadosContabilizo";
            this.btnBorrarEmpleadosContabilizo.TabIndex = 33;
            this.btnBorrarEmpleadosContabilizo.Text = "Borrar Empleados Contabilizo";
            this.btnBorrarEmpleadosContabilizo.UseVisualStyleBackColor = true;
            this.btnBorrarEmpleadosContabilizo.Click += new System.EventHandler(this.btnBorrarEmpleadosContabilizo_Click);
            // 
            // btnBuscarEmpleadosContabilizo
            // 
            this.btnBuscarEmpleadosContabilizo.Location = new System.Drawing.Point(850, 172);
            this.btnBuscarEmpleadosContabilizo.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarEmpleadosContabilizo.Name = "btnBuscarEmpleadosContabilizo";
            this.btnBuscarEmpleadosContabilizo.TabIndex = 34;
            this.btnBuscarEmpleadosContabilizo.Text = "Buscar Empleados Contabilizo";
            this.btnBuscarEmpleadosContabilizo.UseVisualStyleBackColor = true;
            this.btnBuscarEmpleadosContabilizo.Click += new System.EventHandler(this.btnBuscarEmpleadosContabilizo_Click);
            // 
            // ddlEmpleadosContabilizo
            // 
            this.ddlEmpleadosContabilizo.Location = new System.Drawing.Point(1060, 172);
            this.ddlEmpleadosContabilizo.Size = new System.Drawing.Size(200, 23);
            this.ddlEmpleadosContabilizo.Name = "ddlEmpleadosContabilizo";
            this.ddlEmpleadosContabilizo.TabIndex = 35;
            this.ddlEmpleadosContabilizo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlEmpleadosContabilizo.FormattingEnabled = true;
            this.ddlEmpleadosContabilizo.DisplayMember = "NombreCompleto";
            this.ddlEmpleadosContabilizo.ValueMember = "Id";
            // 
            // btnBorrarEmpleadosAprobo
            // 
            this.btnBorrarEmpleadosAprobo.Location = new System.Drawing.Point(10, 200);
            this.btnBorrarEmpleadosAprobo.Size = new System.Drawing.Size(200, 23);
            this.btnBorrarEmpleadosAprobo.Name = "btnBorrarEmpleadosAprobo";
            this.btnBorrarEmpleadosAprobo.TabIndex = 36;
            this.btnBorrarEmpleadosAprobo.Text = "Borrar Empleados Aprobo";
            this.btnBorrarEmpleadosAprobo.UseVisualStyleBackColor = true;
            this.btnBorrarEmpleadosAprobo.Click += new System.EventHandler(this.btnBorrarEmpleadosAprobo_Click);
            // 
            // btnBuscarEmpleadosAprobo
            // 
            this.btnBuscarEmpleadosAprobo.Location = new System.Drawing.Point(220, 200);
            this.btnBuscarEmpleadosAprobo.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarEmpleadosAprobo.Name = "btnBuscarEmpleadosAprobo";
            this.btnBuscarEmpleadosAprobo.TabIndex = 37;
            this.btnBuscarEmpleadosAprobo.Text = "Buscar Empleados Aprobo";
            this.btnBuscarEmpleadosAprobo.UseVisualStyleBackColor = true;
            this.btnBuscarEmpleadosAprobo.Click += new System.EventHandler(this.btnBuscarEmpleadosAprobo_Click);
            // 
            // ddlEmpleadosAprobo
            // 
            this.ddlEmpleadosAprobo.Location = new System.Drawing.Point(430, 200);
            this.ddlEmpleadosAprobo.Size = new System.Drawing.Size(200, 23);
            this.ddlEmpleadosAprobo.Name = "ddlEmpleadosAprobo";
            this.ddlEmpleadosAprobo.TabIndex = 38;
            this.ddlEmpleadosAprobo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlEmpleadosAprobo.FormattingEnabled = true;
            this.ddlEmpleadosAprobo.DisplayMember = "NombreCompleto";
            this.ddlEmpleadosAprobo.ValueMember = "Id";
            // 
            // btnBorrarEmpleadosReviso
            // 
            this.btnBorrarEmpleadosReviso.Location = new System.Drawing.Point(640, 200);
            this.btnBorrarEmpleadosReviso.Size = new System.Drawing.Size(200, 23);
            this.btnBorrarEmpleadosReviso.Name = "btnBorrarEmpleadosReviso";
            this.btnBorrarEmpleadosReviso.TabIndex = 39;
            this.btnBorrarEmpleadosReviso.Text = "Borrar Empleados Reviso";
            this.btnBorrarEmpleadosReviso.UseVisualStyleBackColor = true;
            this.btnBorrarEmpleadosReviso.Click += new System.EventHandler(this.btnBorrarEmpleadosReviso_Click);
            // 
            // btnBuscarEmpleadosReviso
            // 
            this.btnBuscarEmpleadosReviso.Location = new System.Drawing.Point(850, 200);
            this.btnBuscarEmpleadosReviso.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarEmpleadosReviso.Name = "btnBuscarEmpleadosReviso";
            this.btnBuscarEmpleadosReviso.TabIndex = 40;
            this.btnBuscarEmpleadosReviso.Text = "Buscar Empleados Reviso";
            this.btnBuscarEmpleadosReviso.UseVisualStyleBackColor = true;
            this.btnBuscarEmpleadosReviso.Click += new System.EventHandler(this.btnBuscarEmpleadosReviso_Click);
            // 
            // btnBuscarEmpleadosElaboro
            // 
            this.btnBuscarEmpleadosElaboro.Location = new System.Drawing.Point(1060, 200);
            this.btnBuscarEmpleadosElaboro.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarEmpleadosElaboro.Name = "btnBuscarEmpleadosElaboro";
            this.btnBuscarEmpleadosElaboro.TabIndex = 41;
            this.btnBuscarEmpleadosElaboro.Text = "Buscar Empleados Elaboro";
            this.btnBuscarEmpleadosElaboro.UseVisualStyleBackColor = true;
            this.btnBuscarEmpleadosElaboro.Click += new System.EventHandler(this.btnBuscarEmpleadosElaboro_Click);
            // 
            // ddlEmpleadosReviso
            // 
            this.ddlEmpleadosReviso.Location = new System.Drawing.Point(10, 228);
            this.ddlEmpleadosReviso.Size = new System.Drawing.Size(200, 23);
            this.ddlEmpleadosReviso.Name = "ddlEmpleadosReviso";
            this.ddlEmpleadosReviso.TabIndex = 42;
            this.ddlEmpleadosReviso.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlEmpleadosReviso.FormattingEnabled = true;
            this.ddlEmpleadosReviso.DisplayMember = "NombreCompleto";
            this.ddlEmpleadosReviso.ValueMember = "Id";
            // 
            // txtPagadoAOtro
            // 
            this.txtPagadoAOtro.Location = new System.Drawing.Point(220, 228);
            this.txtPagadoAOtro.Size = new System.Drawing.Size(200, 23);
            this.txtPagadoAOtro.Name = "txtPagadoAOtro";
            this.txtPagadoAOtro.TabIndex = 43;
            // 
            // txtNumIdentidadOtro
            // 
            this.txtNumIdentidadOtro.Location = new System.Drawing.Point(430, 228);
            this.txtNumIdentidadOtro.Size = new System.Drawing.Size(200, 23);
            this.txtNumIdentidadOtro.Name = "txtNumIdentidadOtro";
            this.txtNumIdentidadOtro.TabIndex = 44;
            // 
            // ddlTiposIdentidadOtro
            // 
            this.ddlTiposIdentidadOtro.Location = new System.Drawing.Point(640, 228);
            this.ddlTiposIdentidadOtro.Size = new System.Drawing.Size(200, 23);
            this.ddlTiposIdentidadOtro.Name = "ddlTiposIdentidadOtro";
            this.ddlTiposIdentidadOtro.TabIndex = 45;
            this.ddlTiposIdentidadOtro.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlTiposIdentidadOtro.FormattingEnabled = true;
            this.ddlTiposIdentidadOtro.DisplayMember = "Valor";
            this.ddlTiposIdentidadOtro.ValueMember = "Id";
            // 
            // ddlPagadoA
            // 
            this.ddlPagadoA.Location = new System.Drawing.Point(850, 228);
            this.ddlPagadoA.Size = new System.Drawing.Size(200, 23);
            this.ddlPagadoA.Name = "ddlPagadoA";
            this.ddlPagadoA.TabIndex = 46;
            this.ddlPagadoA.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlPagadoA.FormattingEnabled = true;
            this.ddlPagadoA.DisplayMember = "NombreCompleto";
            this.ddlPagadoA.ValueMember = "Id";
            // 
            // btnBuscarPagadoA
            // 
            this.btnBuscarPagadoA.Location = new System.Drawing.Point(1060, 228);
            this.btnBuscarPagadoA.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarPagadoA.Name = "btnBuscarPagadoA";
            this.btnBuscarPagadoA.TabIndex = 47;
            this.btnBuscarPagadoA.Text = "Buscar Pagado A";
            this.btnBuscarPagadoA.UseVisualStyleBackColor = true;
            this.btnBuscarPagadoA.Click += new System.EventHandler(this.btnBuscarPagadoA_Click);
            // 
            // ddlTipoPagadoA
            // 
            this.ddlTipoPagadoA.Location = new System.Drawing.Point(10, 256);
            this.ddlTipoPagadoA.Size = new System.Drawing.Size(200, 23);
            this.ddlTipoPagadoA.Name = "ddlTipoPagadoA";
            this.ddlTipoPagadoA.TabIndex = 48;
            this.ddlTipoPagadoA.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlTipoPagadoA.FormattingEnabled = true;
            this.ddlTipoPagadoA.Items.AddRange(new object[] {
            "-1. NINGUNO",
            "1. EMPLEADO",
            "2. OTRO",
            "3. PROVEEDOR",
            "4. CLIENTE"});
            this.ddlTipoPagadoA.SelectedIndexChanged += new System.EventHandler(this.ddlTipoPagadoA_SelectedIndexChanged);
            // 
            // btnBuscarCiudad
            // 
            this.btnBuscarCiudad.Location = new System.Drawing.Point(220, 256);
            this.btnBuscarCiudad.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarCiudad.Name = "btnBuscarCiudad";
            this.btnBuscarCiudad.TabIndex = 49;
            this.btnBuscarCiudad.Text = "Buscar Ciudad";
            this.btnBuscarCiudad.UseVisualStyleBackColor = true;
            this.btnBuscarCiudad.Click += new System.EventHandler(this.btnBuscarCiudad_Click);
            // 
            // btnBuscarCuentaBancoCheque
            // 
            this.btnBuscarCuentaBancoCheque.Location = new System.Drawing.Point(430, 256);
            this.btnBuscarCuentaBancoCheque.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarCuentaBancoCheque.Name = "btnBuscarCuentaBancoCheque";
            this.btnBuscarCuentaBancoCheque.TabIndex = 50;
            this.btnBuscarCuentaBancoCheque.Text = "Buscar Cuenta Banco Cheque";
            this.btnBuscarCuentaBancoCheque.UseVisualStyleBackColor = true;
            this.btnBuscarCuentaBancoCheque.Click += new System.EventHandler(this.btnBuscarCuentaBancoCheque_Click);
            // 
            // btnBuscarConceptosContables1
            // 
            this.btnBuscarConceptosContables1.Location = new System.Drawing.Point(640, 256);
            this.btnBuscarConceptosContables1.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarConceptosContables1.Name = "btnBuscarConceptosContables1";
            this.btnBuscarConceptosContables1.TabIndex = 51;
            this.btnBuscarConceptosContables1.Text = "Buscar Conceptos Contables1";
            this.btnBuscarConceptosContables1.UseVisualStyleBackColor = true;
            this.btnBuscarConceptosContables1.Click += new System.EventHandler(this.btnBuscarConceptosContables1_Click);
            // 
            // ddlConceptosContables1
            // 
            this.ddlConceptosContables1.Location = new System.Drawing.Point(850, 256);
            this.ddlConceptosContables1.Size = new System.Drawing.Size(200, 23);
            this.ddlConceptosContables1.Name = "ddlConceptosContables1";
            this.ddlConceptosContables1.TabIndex = 52;
            this.ddlConceptosContables1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlConceptosContables1.FormattingEnabled = true;
            this.ddlConceptosContables1.DisplayMember = "Nombre";
            this.ddlConceptosContables1.ValueMember = "Id";
            this.ddlConceptosContables1.SelectedIndexChanged += new System.EventHandler(this.ddlConceptosContables1_SelectedIndexChanged);
            // 
            // btnBuscarConceptosContables5
            // 
            this.btnBuscarConceptosContables5.Location = new System.Drawing.Point(1060, 256);
            this.btnBuscarConceptosContables5.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarConceptosContables5.Name = "btnBuscarConceptosContables5";
            this.btnBuscarConceptosContables5.TabIndex = 53;
            this.btnBuscarConceptosContables5.Text = "Buscar Conceptos Contables5";
            this.btnBuscarConceptosContables5.UseVisualStyleBackColor = true;
            this.btnBuscarConceptosContables5.Click += new System.EventHandler(this.btnBuscarConceptosContables5_Click);
            // 
            // ddlConceptosContables5
            // 
            this.ddlConceptosContables5.Location = new System.Drawing.Point(10, 284);
            this.ddlConceptosContables5.Size = new System.Drawing.Size(200, 23);
            this.ddlConceptosContables5.Name = "ddlConceptosContables5";
            this.ddlConceptosContables5.TabIndex = 54;
            this.ddlConceptosContables5.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlConceptosContables5.FormattingEnabled = true;
            this.ddlConceptosContables5.DisplayMember = "Nombre";
            this.ddlConceptosContables5.ValueMember = "Id";
            this.ddlConceptosContables5.SelectedIndexChanged += new System.EventHandler(this.ddlConceptosContables5_SelectedIndexChanged);
            // 
            // btnBuscarConceptosContables4
            // 
            this.btnBuscarConceptosContables4.Location = new System.Drawing.Point(220, 284);
            this.btnBuscarConceptosContables4.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarConceptosContables4.Name = "btnBuscarConceptosContables4";
            this.btnBuscarConceptosContables4.TabIndex = 55;
            this.btnBuscarConceptosContables4.Text = "Buscar Conceptos Contables4";
            this.btnBuscarConceptosContables4.UseVisualStyleBackColor = true;
            this.btnBuscarConceptosContables4.Click += new System.EventHandler(this.btnBuscarConceptosContables4_Click);
            // 
            // ddlConceptosContables4
            // 
            this.ddlConceptosContables4.Location = new System.Drawing.Point(430, 284);
            this.ddlConceptosContables4.Size = new System.Drawing.Size(200, 23);
            this.ddlConceptosContables4.Name = "ddlConceptosContables4";
            this.ddlConceptosContables4.TabIndex = 56;
            this.ddlConceptosContables4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlConceptosContables4.FormattingEnabled = true;
            this.ddlConceptosContables4.DisplayMember = "Nombre";
            this.ddlConceptosContables4.ValueMember = "Id";
            this.ddlConceptosContables4.SelectedIndexChanged += new System.EventHandler(this.ddlConceptosContables4_SelectedIndexChanged);
            // 
            // btnBuscarConceptosContables3
            // 
            this.btnBuscarConceptosContables3.Location = new System.Drawing.Point(640, 284);
            this.btnBuscarConceptosContables3.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarConceptosContables3.Name = "btnBuscarConceptosContables3";
            this.btnBuscarConceptosContables3.TabIndex = 57;
            this.btnBuscarConceptosContables3.Text = "Buscar Conceptos Contables3";
            this.btnBuscarConceptosContables3.UseVisualStyleBackColor = true;
            this.btnBuscarConceptosContables3.Click += new System.EventHandler(this.btnBuscarConceptosContables3_Click);
            // 
            // ddlConceptosContables3
            // 
            this.ddlConceptosContables3.Location = new System.Drawing.Point(850, 284);
            this.ddlConceptosContables3.Size = new System.Drawing.Size(200, 23);
            this.ddlConceptosContables3.Name = "ddlConceptosContables3";
            this.ddlConceptosContables3.TabIndex = 58;
            this.ddlConceptosContables3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlConceptosContables3.FormattingEnabled = true;
            this.ddlConceptosContables3.DisplayMember = "Nombre";
            this.ddlConceptosContables3.ValueMember = "Id";
            this.ddlConceptosContables3.SelectedIndexChanged += new System.EventHandler(this.ddlConceptosContables3_SelectedIndexChanged);
            // 
            // btnBuscarConceptosContables2
            // 
            this.btnBuscarConceptosContables2.Location = new System.Drawing.Point(1060, 284);
            this.btnBuscarConceptosContables2.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarConceptosContables2.Name = "btnBuscarConceptosContables2";
            this.btnBuscarConceptosContables2.TabIndex = 59;
            this.btnBuscarConceptosContables2.Text = "Buscar Conceptos Contables2";
            this.btnBuscarConceptosContables2.UseVisualStyleBackColor = true;
            this.btnBuscarConceptosContables2.Click += new System.EventHandler(this.btnBuscarConceptosContables2_Click);
            // 
            // ddlConceptosContables2
            // 
            this.ddlConceptosContables2.Location = new System.Drawing.Point(10, 312);
            this.ddlConceptosContables2.Size = new System.Drawing.Size(200, 23);
            this.ddlConceptosContables2.Name = "ddlConceptosContables2";
            this.ddlConceptosContables2.TabIndex = 60;
            this.ddlConceptosContables2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlConceptosContables2.FormattingEnabled = true;
            this.ddlConceptosContables2.DisplayMember = "Nombre";
            this.ddlConceptosContables2.ValueMember = "Id";
            this.ddlConceptosContables2.SelectedIndexChanged += new System.EventHandler(this.ddlConceptosContables2_SelectedIndexChanged);
            // 
            // rpvCE
            // 
            this.rpvCE.Location = new System.Drawing.Point(10, 340);
            this.rpvCE.Size = new System.Drawing.Size(1250, 200);
            this.rpvCE.Name = "rpvCE";
            this.rpvCE.TabIndex = 61;
            this.rpvCE.RenderingComplete += new Microsoft.Reporting.WinForms.RenderingCompleteEventHandler(this.rpvCE_RenderingComplete);
            // 
            // dataSetCE
            // 
            this.dataSetCE.DataSetName = "DataSetCE";
            // 
            // consultarCEReporteTableAdapter
            // 
            this.consultarCEReporteTableAdapter.ClearBeforeFill = true;
            // 
            // consultarReportesDatosBasicosTableAdapter
            // 
            this.consultarReportesDatosBasicosTableAdapter.ClearBeforeFill = true;
            // 
            // chkItem5
            // 
            this.chkItem5.Location = new System.Drawing.Point(10, 550);
            this.chkItem5.Size = new System.Drawing.Size(200, 23);
            this.chkItem5.Name = "chkItem5";
            this.chkItem5.TabIndex = 62;
            this.chkItem5.Text = "Item5";
            this.chkItem5.CheckedChanged += new System.EventHandler(this.chkItem5_CheckedChanged);
            // 
            // chkItem4
            // 
            this.chkItem4.Location = new System.Drawing.Point(220, 550);
            this.chkItem4.Size = new System.Drawing.Size(200, 23);
            this.chkItem4.Name = "chkItem4";
            this.chkItem4.TabIndex = 63;
            this.chkItem4.Text = "Item4";
            this.chkItem4.CheckedChanged += new System.EventHandler(this.chkItem4_CheckedChanged);
            // 
            // chkItem3
            // 
            this.chkItem3.Location = new System.Drawing.Point(430, 550);
            this.chkItem3.Size = new System.Drawing.Size(200, 23);
            this.chkItem3.Name = "chkItem3";
            this.chkItem3.TabIndex = 64;
            this.chkItem3.Text = "Item3";
            this.chkItem3.CheckedChanged += new System.EventHandler(this.chkItem3_CheckedChanged);
            // 
            // chkItem2
            // 
            this.chkItem2.Location = new System.Drawing.Point(640, 550);
            this.chkItem2.Size = new System.Drawing.Size(200, 23);
            this.chkItem2.Name = "chkItem2";
            this.chkItem2.TabIndex = 65;
            this.chkItem2.Text = "Item2";
            this.chkItem2.CheckedChanged += new System.EventHandler(this.chkItem2_CheckedChanged);
            // 
            // chkItem1
            // 
            this.chkItem1.Location = new System.Drawing.Point(850, 550);
            this.chkItem1.Size = new System.Drawing.Size(200, 23);
            this.chkItem1.Name = "chkItem1";
            this.chkItem1.TabIndex = 66;
            this.chkItem1.Text = "Item1";
            this.chkItem1.CheckedChanged += new System.EventHandler(this.chkItem1_CheckedChanged);
            // 
            // txtValor1
            // 
            this.txtValor1.Location = new System.Drawing.Point(1060, 550);
            this.txtValor1.Size = new System.Drawing.Size(200, 23);
            this.txtValor1.Name = "txtValor1";
            this.txtValor1.TabIndex = 67;
            this.txtValor1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtValor1.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // txtValor4
            // 
            this.txtValor4.Location = new System.Drawing.Point(10, 578);
            this.txtValor4.Size = new System.Drawing.Size(200, 23);
            this.txtValor4.Name = "txtValor4";
            this.txtValor4.TabIndex = 68;
            this.txtValor4.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtValor4.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // txtValor3
            // 
            this.txtValor3.Location = new System.Drawing.Point(220, 578);
            this.txtValor3.Size = new System.Drawing.Size(200, 23);
            this.txtValor3.Name = "txtValor3";
            this.txtValor3.TabIndex = 69;
            this.txtValor3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtValor3.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // txtValor2
            // 
            this.txtValor2.Location = new System.Drawing.Point(430, 578);
            this.txtValor2.Size = new System.Drawing.Size(200, 23);
            this.txtValor2.Name = "txtValor2";
            this.txtValor2.TabIndex = 70;
            this.txtValor2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtValor2.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // txtValor5
            // 
            this.txtValor5.Location = new System.Drawing.Point(640, 578);
            this.txtValor5.Size = new System.Drawing.Size(200, 23);
            this.txtValor5.Name = "txtValor5";
            this.txtValor5.TabIndex = 71;
            this.txtValor5.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtValor5.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // txtTotalSaldoFactura5
            // 
            this.txtTotalSaldoFactura5.Location = new System.Drawing.Point(850, 578);
            this.txtTotalSaldoFactura5.Size = new System.Drawing.Size(200, 23);
            this.txtTotalSaldoFactura5.Name = "txtTotalSaldoFactura5";
            this.txtTotalSaldoFactura5.TabIndex = 72;
            // 
            // txtTotalSaldoFactura4
            // 
            this.txtTotalSaldoFactura4.Location = new System.Drawing.Point(1060, 578);
            this.txtTotalSaldoFactura4.Size = new System.Drawing.Size(200, 23);
            this.txtTotalSaldoFactura4.Name = "txtTotalSaldoFactura4";
            this.txtTotalSaldoFactura4.TabIndex = 73;
            // 
            // txtTotalSaldoFactura3
            // 
            this.txtTotalSaldoFactura3.Location = new System.Drawing.Point(10, 606);
            this.txtTotalSaldoFactura3.Size = new System.Drawing.Size(200, 23);
            this.txtTotalSaldoFactura3.Name = "txtTotalSaldoFactura3";
            this.txtTotalSaldoFactura3.TabIndex = 74;
            // 
            // txtTotalSaldoFactura2
            // 
            this.txtTotalSaldoFactura2.Location = new System.Drawing.Point(220, 606);
            this.txtTotalSaldoFactura2.Size = new System.Drawing.Size(200, 23);
            this.txtTotalSaldoFactura2.Name = "txtTotalSaldoFactura2";
            this.txtTotalSaldoFactura2.TabIndex = 75;
            // 
            // txtTotalSaldoFactura1
            // 
            this.txtTotalSaldoFactura1.Location = new System.Drawing.Point(430, 606);
            this.txtTotalSaldoFactura1.Size = new System.Drawing.Size(200, 23);
            this.txtTotalSaldoFactura1.Name = "txtTotalSaldoFactura1";
            this.txtTotalSaldoFactura1.TabIndex = 76;
            // 
            // txtBonosBigPass
            // 
            this.txtBonosBigPass.Location = new System.Drawing.Point(640, 606);
            this.txtBonosBigPass.Size = new System.Drawing.Size(200, 23);
            this.txtBonosBigPass.Name = "txtBonosBigPass";
            this.txtBonosBigPass.TabIndex = 77;
            this.txtBonosBigPass.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtBonosBigPass.Validated += new System.EventHandler(this.txtTodos_Validated);
            this.txtBonosBigPass.Enter += new System.EventHandler(this.txtTodos_Enter);
            // 
            // txtBonosSodexho
            // 
            this.txtBonosSodexho.Location = new System.Drawing.Point(850, 606);
            this.txtBonosSodexho.Size = new System.Drawing.Size(200, 23);
            this.txtBonosSodexho.Name = "txtBonosSodexho";
            this.txtBonosSodexho.TabIndex = 78;
            this.txtBonosSodexho.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtBonosSodexho.Validated += new System.EventHandler(this.txtTodos_Validated);
            this.txtBonosSodexho.Enter += new System.EventHandler(this.txtTodos_Enter);
            // 
            // txtBonosRegalo
            // 
            this.txtBonosRegalo.Location = new System.Drawing.Point(1060, 606);
            this.txtBonosRegalo.Size = new System.Drawing.Size(200, 23);
            this.txtBonosRegalo.Name = "txtBonosRegalo";
            this.txtBonosRegalo.TabIndex = 79;
            this.txtBonosRegalo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtBonosRegalo.Validated += new System.EventHandler(this.txtTodos_Validated);
            this.txtBonosRegalo.Enter += new System.EventHandler(this.txtTodos_Enter);
            // 
            // txtCodensaCredito
            // 
            this.txtCodensaCredito.Location = new System.Drawing.Point(10, 634);
            this.txtCodensaCredito.Size = new System.Drawing.Size(200, 23);
            this.txtCodensaCredito.Name = "txtCodensaCredito";
            this.txtCodensaCredito.TabIndex = 80;
            this.txtCodensaCredito.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtCodensaCredito.Validated += new System.EventHandler(this.txtTodos_Validated);
            this.txtCodensaCredito.Enter += new System.EventHandler(this.txtTodos_Enter);
            // 
            // txtFalabellaCredito
            // 
            this.txtFalabellaCredito.Location = new System.Drawing.Point(220, 634);
            this.txtFalabellaCredito.Size = new System.Drawing.Size(200, 23);
            this.txtFalabellaCredito.Name = "txtFalabellaCredito";
            this.txtFalabellaCredito.TabIndex = 81;
            this.txtFalabellaCredito.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtFalabellaCredito.Validated += new System.EventHandler(this.txtTodos_Validated);
            this.txtFalabellaCredito.Enter += new System.EventHandler(this.txtTodos_Enter);
            // 
            // txtFalabellaDebito
            // 
            this.txtFalabellaDebito.Location = new System.Drawing.Point(430, 634);
            this.txtFalabellaDebito.Size = new System.Drawing.Size(200, 23);
            this.txtFalabellaDebito.Name = "txtFalabellaDebito";
            this.txtFalabellaDebito.TabIndex = 82;
            this.txtFalabellaDebito.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtFalabellaDebito.Validated += new System.EventHandler(this.txtTodos_Validated);
            this.txtFalabellaDebito.Enter += new System.EventHandler(this.txtTodos_Enter);
            // 
            // txtVisaCredito
            // 
            this.txtVisaCredito.Location = new System.Drawing.Point(640, 634);
            this.txtVisaCredito.Size = new System.Drawing.Size(200, 23);
            this.txtVisaCredito.Name = "txtVisaCredito";
            this.txtVisaCredito.TabIndex = 83;
            this.txtVisaCredito.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtVisaCredito.Validated += new System.EventHandler(this.txtTodos_Validated);
            this.txtVisaCredito.Enter += new System.EventHandler(this.txtTodos_Enter);
            // 
            // txtDaviPlata
            // 
            this.txtDaviPlata.Location = new System.Drawing.Point(850, 634);
            this.txtDaviPlata.Size = new System.Drawing.Size(200, 23);
            this.txtDaviPlata.Name = "txtDaviPlata";
            this.txtDaviPlata.TabIndex = 84;
            this.txtDaviPlata.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtDaviPlata.Validated += new System.EventHandler(this.txtTodos_Validated);
            this.txtDaviPlata.Enter += new System.EventHandler(this.txtTodos_Enter);
            // 
            // txtCuentaCinco
            // 
            this.txtCuentaCinco.Location = new System.Drawing.Point(1060, 634);
            this.txtCuentaCinco.Size = new System.Drawing.Size(200, 23);
            this.txtCuentaCinco.Name = "txtCuentaCinco";
            this.txtCuentaCinco.TabIndex = 85;
            this.txtCuentaCinco.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtCuentaCinco.Validated += new System.EventHandler(this.txtTodos_Validated);
            this.txtCuentaCinco.Enter += new System.EventHandler(this.txtTodos_Enter);
            // 
            // txtCuentaTres
            // 
            this.txtCuentaTres.Location = new System.Drawing.Point(10, 662);
            this.txtCuentaTres.Size = new System.Drawing.Size(200, 23);
            this.txtCuentaTres.Name = "txtCuentaTres";
            this.txtCuentaTres.TabIndex = 86;
            this.txtCuentaTres.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtCuentaTres.Validated += new System.EventHandler(this.txtTodos_Validated);
            this.txtCuentaTres.Enter += new System.EventHandler(this.txtTodos_Enter);
            // 
            // txtNequi
            // 
            this.txtNequi.Location = new System.Drawing.Point(220, 662);
            this.txtNequi.Size = new System.Drawing.Size(200, 23);
            this.txtNequi.Name = "txtNequi";
            this.txtNequi.TabIndex = 87;
            this.txtNequi.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtNequi.Validated += new System.EventHandler(this.txtTodos_Validated);
            this.txtNequi.Enter += new System.EventHandler(this.txtTodos_Enter);
            // 
            // txtCuentaUno
            // 
            this.txtCuentaUno.Location = new System.Drawing.Point(430, 662);
            this.txtCuentaUno.Size = new System.Drawing.Size(200, 23);
            this.txtCuentaUno.Name = "txtCuentaUno";
            this.txtCuentaUno.TabIndex = 88;
            this.txtCuentaUno.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtCuentaUno.Validated += new System.EventHandler(this.txtTodos_Validated);
            this.txtCuentaUno.Enter += new System.EventHandler(this.txtTodos_Enter);
            // 
            // txtCuentaCuatro
            // 
            this.txtCuentaCuatro.Location = new System.Drawing.Point(640, 662);
            this.txtCuentaCuatro.Size = new System.Drawing.Size(200, 23);
            this.txtCuentaCuatro.Name = "txtCuentaCuatro";
            this.txtCuentaCuatro.TabIndex = 89;
            this.txtCuentaCuatro.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtCuentaCuatro.Validated += new System.EventHandler(this.txtTodos_Validated);
            this.txtCuentaCuatro.Enter += new System.EventHandler(this.txtTodos_Enter);
            // 
            // txtCuentaDos
            // 
            this.txtCuentaDos.Location = new System.Drawing.Point(850, 662);
            this.txtCuentaDos.Size = new System.Drawing.Size(200, 23);
            this.txtCuentaDos.Name = "txtCuentaDos";
            this.txtCuentaDos.TabIndex = 90;
            this.txtCuentaDos.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtCuentaDos.Validated += new System.EventHandler(this.txtTodos_Validated);
            this.txtCuentaDos.Enter += new System.EventHandler(this.txtTodos_Enter);
            // 
            // txtEfectivo
            // 
            this.txtEfectivo.Location = new System.Drawing.Point(1060, 662);
            this.txtEfectivo.Size = new System.Drawing.Size(200, 23);
            this.txtEfectivo.Name = "txtEfectivo";
            this.txtEfectivo.TabIndex = 91;
            this.txtEfectivo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtEfectivo.Validated += new System.EventHandler(this.txtTodos_Validated);
            this.txtEfectivo.Enter += new System.EventHandler(this.txtTodos_Enter);
            // 
            // IngresarCE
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
            this.Controls.Add(this.txtConcepto1);
            this.Controls.Add(this.btnBorrarFacturasCompra1);
            this.Controls.Add(this.btnBuscarFacturasCompra1);
            this.Controls.Add(this.ddlFacturasCompra1);
            this.Controls.Add(this.txtObservaciones);
            this.Controls.Add(this.txtTotal);
            this.Controls.Add(this.txtConcepto5);
            this.Controls.Add(this.btnBorrarFacturasCompra5);
            this.Controls.Add(this.btnBuscarFacturasCompra5);
            this.Controls.Add(this.ddlFacturasCompra5);
            this.Controls.Add(this.txtConcepto4);
            this.Controls.Add(this.btnBorrarFacturasCompra4);
            this.Controls.Add(this.btnBuscarFacturasCompra4);
            this.Controls.Add(this.ddlFacturasCompra4);
            this.Controls.Add(this.txtConcepto3);
            this.Controls.Add(this.btnBorrarFacturasCompra3);
            this.Controls.Add(this.btnBuscarFacturasCompra3);
            this.Controls.Add(this.ddlFacturasCompra3);
            this.Controls.Add(this.txtConcepto2);
            this.Controls.Add(this.btnBorrarFacturasCompra2);
            this.Controls.Add(this.btnBuscarFacturasCompra2);
            this.Controls.Add(this.ddlFacturasCompra2);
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
            this.Controls.Add(this.txtPagadoAOtro);
            this.Controls.Add(this.txtNumIdentidadOtro);
            this.Controls.Add(this.ddlTiposIdentidadOtro);
            this.Controls.Add(this.ddlPagadoA);
            this.Controls.Add(this.btnBuscarPagadoA);
            this.Controls.Add(this.ddlTipoPagadoA);
            this.Controls.Add(this.btnBuscarCiudad);
            this.Controls.Add(this.btnBuscarCuentaBancoCheque);
            this.Controls.Add(this.btnBuscarConceptosContables1);
            this.Controls.Add(this.ddlConceptosContables1);
            this.Controls.Add(this.btnBuscarConceptosContables5);
            this.Controls.Add(this.ddlConceptosContables5);
            this.Controls.Add(this.btnBuscarConceptosContables4);
            this.Controls.Add(this.ddlConceptosContables4);
            this.Controls.Add(this.btnBuscarConceptosContables3);
            this.Controls.Add(this.ddlConceptosContables3);
            this.Controls.Add(this.btnBuscarConceptosContables2);
            this.Controls.Add(this.ddlConceptosContables2);
            this.Controls.Add(this.rpvCE);
            this.Controls.Add(this.chkItem5);
            this.Controls.Add(this.chkItem4);
            this.Controls.Add(this.chkItem3);
            this.Controls.Add(this.chkItem2);
            this.Controls.Add(this.chkItem1);
            this.Controls.Add(this.txtValor1);
            this.Controls.Add(this.txtValor4);
            this.Controls.Add(this.txtValor3);
            this.Controls.Add(this.txtValor2);
            this.Controls.Add(this.txtValor5);
            this.Controls.Add(this.txtTotalSaldoFactura5);
            this.Controls.Add(this.txtTotalSaldoFactura4);
            this.Controls.Add(this.txtTotalSaldoFactura3);
            this.Controls.Add(this.txtTotalSaldoFactura2);
            this.Controls.Add(this.txtTotalSaldoFactura1);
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
            this.Name = "IngresarCE";
            this.Text = "Ingresar Comprobante de Egreso";
            this.Load += new System.EventHandler(this.IngresarCE_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.IngresarCE_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.dataSetCE)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
