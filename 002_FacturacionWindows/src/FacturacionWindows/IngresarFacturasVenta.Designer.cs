namespace FacturacionWindows
{
    partial class IngresarFacturasVenta
    {
        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._nuevaVentaTrasCoincidencia = new System.Windows.Forms.ToolStripButton();
            this._estadoCoincidencia = new System.Windows.Forms.ToolStripLabel();
            this._retomarEntrada = new System.Windows.Forms.ToolStripButton();
            this.txtTotalBruto = new System.Windows.Forms.TextBox();
            this.txtTotalAPagar = new System.Windows.Forms.TextBox();
            this.txtTotalIva = new System.Windows.Forms.TextBox();
            this.txtVisaCredito = new System.Windows.Forms.TextBox();
            this.txtCuentaUno = new System.Windows.Forms.TextBox();
            this.txtIdProductoServicio = new System.Windows.Forms.TextBox();
            this.btnGuardar = new System.Windows.Forms.Button();
            this.btnSoloGuardar = new System.Windows.Forms.Button();
            this.txtCuentaCuatro = new System.Windows.Forms.TextBox();
            this.txtCuentaDos = new System.Windows.Forms.TextBox();
            this.txtEfectivo = new System.Windows.Forms.TextBox();
            this.ddlClientes = new System.Windows.Forms.ComboBox();
            this.txtFechaVencimiento = new System.Windows.Forms.DateTimePicker();
            this.ddlFormaPago = new System.Windows.Forms.ComboBox();
            this.txtFecha = new System.Windows.Forms.DateTimePicker();
            this.txtNumero = new System.Windows.Forms.TextBox();
            this.btnBuscarCliente = new System.Windows.Forms.Button();
            this.btnIngresarCliente = new System.Windows.Forms.Button();
            this.txtObservaciones = new System.Windows.Forms.TextBox();
            this.txtFalabellaDebito = new System.Windows.Forms.TextBox();
            this.txtFalabellaCredito = new System.Windows.Forms.TextBox();
            this.txtBonosSodexho = new System.Windows.Forms.TextBox();
            this.txtBonosRegalo = new System.Windows.Forms.TextBox();
            this.txtCodensaCredito = new System.Windows.Forms.TextBox();
            this.txtDaviPlata = new System.Windows.Forms.TextBox();
            this.txtCuentaCinco = new System.Windows.Forms.TextBox();
            this.txtCuentaTres = new System.Windows.Forms.TextBox();
            this.txtNequi = new System.Windows.Forms.TextBox();
            this.txtBonosBigPass = new System.Windows.Forms.TextBox();
            this.txtDineroDevuelto = new System.Windows.Forms.TextBox();
            this.txtDineroRecibido = new System.Windows.Forms.TextBox();
            this.txtNumeroDocumentoIdentidad = new System.Windows.Forms.TextBox();
            this.tabsFacturas = new System.Windows.Forms.TabControl();
            this.tabItems = new System.Windows.Forms.TabPage();
            this.tabCi = new System.Windows.Forms.TabPage();
            this.grvCI = new System.Windows.Forms.DataGridView();
            this.lblSaldo = new System.Windows.Forms.Label();
            this.lblTotalCI = new System.Windows.Forms.Label();
            this.lblTotalPagar = new System.Windows.Forms.Label();
            this.txtFechaCheque = new System.Windows.Forms.DateTimePicker();
            this.txtSucursalCheque = new System.Windows.Forms.TextBox();
            this.txtNumCheque = new System.Windows.Forms.TextBox();
            this.txtValorCheque = new System.Windows.Forms.TextBox();
            this.ddlCuentaBancoCheque = new System.Windows.Forms.ComboBox();
            this.grvItems = new System.Windows.Forms.DataGridView();
            this.tabVales = new System.Windows.Forms.TabPage();
            this.grvVales = new System.Windows.Forms.DataGridView();
            this.txtValorUsadoVale = new System.Windows.Forms.TextBox();
            this.txtFechaVale = new System.Windows.Forms.TextBox();
            this.txtNumeroVale = new System.Windows.Forms.TextBox();
            this.txtFechaVencimientoVale = new System.Windows.Forms.TextBox();
            this.txtValorVale = new System.Windows.Forms.TextBox();
            this.btnGuardarValorUsado = new System.Windows.Forms.Button();
            this.txtIndexVale = new System.Windows.Forms.TextBox();
            this.btnCancelarGuardarValorUsado = new System.Windows.Forms.Button();
            this.chkUsarCheque = new System.Windows.Forms.CheckBox();
            this.rpvApartados = new Microsoft.Reporting.WinForms.ReportViewer();
            this.rpvFacturasVenta = new Microsoft.Reporting.WinForms.ReportViewer();
            this.dataSetFacturaVenta = new FacturacionWindows.DataSetFacturaVenta();
            this.consultarCIApartadosTableAdapter = new FacturacionWindows.DataSetFacturaVentaTableAdapters.ConsultarCIApartadosTableAdapter();
            this.consultarFacturasVentaReporteTableAdapter = new FacturacionWindows.DataSetFacturaVentaTableAdapters.ConsultarFacturasVentaReporteTableAdapter();
            this.consultarReportesDatosBasicosTableAdapter = new FacturacionWindows.DataSetFacturaVentaTableAdapters.ConsultarReportesDatosBasicosTableAdapter();
            this.txtReteIva = new System.Windows.Forms.TextBox();
            this.txtReteIca = new System.Windows.Forms.TextBox();
            this.txtReteRenta = new System.Windows.Forms.TextBox();
            this.txtTotalDescuento = new System.Windows.Forms.TextBox();
            this.IdQuavovel_Motos = new System.Windows.Forms.TextBox();
            this.hidIdContactoCliente = new System.Windows.Forms.TextBox();
            this.txtContactosClienteSeleccionado = new System.Windows.Forms.TextBox();
            this.txtMotoSeleccionado = new System.Windows.Forms.TextBox();
            this.btnEliminarItem = new System.Windows.Forms.Button();
            this.btnAgregarItem = new System.Windows.Forms.Button();
            this.btnBuscarProductoServicio = new System.Windows.Forms.Button();
            this.btnBuscarListasPrecios = new System.Windows.Forms.Button();
            this.txtProductoServicio = new System.Windows.Forms.TextBox();
            this.txtCodigoProductoServicio = new System.Windows.Forms.TextBox();
            this.txtPorDescuento = new System.Windows.Forms.TextBox();
            this.txtValorNeto = new System.Windows.Forms.TextBox();
            this.txtValorIva = new System.Windows.Forms.TextBox();
            this.txtValorDescuento = new System.Windows.Forms.TextBox();
            this.txtValorImpuestoConsumo = new System.Windows.Forms.TextBox();
            this.txtPorImpuestoConsumo = new System.Windows.Forms.TextBox();
            this.txtCantidad = new System.Windows.Forms.TextBox();
            this.txtNumDocumentoRequerido = new System.Windows.Forms.TextBox();
            this.txtValUnitario = new System.Windows.Forms.TextBox();
            this.txtTotalImpuestoConsumo = new System.Windows.Forms.TextBox();
            this.txtReferencia = new System.Windows.Forms.TextBox();
            this.ddlTipoItem = new System.Windows.Forms.ComboBox();
            this.txtBlnCargandoFacturaVenta = new System.Windows.Forms.TextBox();
            this.lblTotalItems = new System.Windows.Forms.Label();
            this.lblTotalUnidades = new System.Windows.Forms.Label();
            this.btnHistorialFacturasVentaDetalle = new System.Windows.Forms.Button();
            this.txtImpuestoBolsa = new System.Windows.Forms.TextBox();
            this.txtDiasVencimientoCliente = new System.Windows.Forms.TextBox();
            this.ddlResolucion = new System.Windows.Forms.ComboBox();
            this.ddlEmpleadoElaboro = new System.Windows.Forms.ComboBox();
            this.txtIndiceItemMod = new System.Windows.Forms.TextBox();
            this.txtAnulado = new System.Windows.Forms.TextBox();
            this.hidIdListasPreciosCliente = new System.Windows.Forms.TextBox();
            this.txtPorIva = new System.Windows.Forms.TextBox();
            this.btnModificarItem = new System.Windows.Forms.Button();
            this.txtValorImpuestoSaludable = new System.Windows.Forms.TextBox();
            this.txtPorcentajeImpuestoSaludable = new System.Windows.Forms.TextBox();
            this.ddlIdTipoImpuestoSaludable = new System.Windows.Forms.ComboBox();
            this.txtTotalImpuestoSaludable = new System.Windows.Forms.TextBox();
            this.txtFechaProductoServicio = new System.Windows.Forms.DateTimePicker();
            this.btnCambiarConsumo = new System.Windows.Forms.Button();
            this.txtTotalNeto = new FacturacionWindows.NumericTextBox();
            this.btnBalanza = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataSetFacturaVenta)).BeginInit();
            this.SuspendLayout();
            // 
            // _nuevaVentaTrasCoincidencia
            // 
            // 
            // _estadoCoincidencia
            // 
            // 
            // _retomarEntrada
            // 
            // 
            // txtTotalBruto
            // 
            this.txtTotalBruto.Location = new System.Drawing.Point(10, 30);
            this.txtTotalBruto.Size = new System.Drawing.Size(200, 23);
            this.txtTotalBruto.Name = "txtTotalBruto";
            this.txtTotalBruto.TabIndex = 0;
            // 
            // txtTotalAPagar
            // 
            this.txtTotalAPagar.Location = new System.Drawing.Point(220, 30);
            this.txtTotalAPagar.Size = new System.Drawing.Size(200, 23);
            this.txtTotalAPagar.Name = "txtTotalAPagar";
            this.txtTotalAPagar.TabIndex = 1;
            // 
            // txtTotalIva
            // 
            this.txtTotalIva.Location = new System.Drawing.Point(430, 30);
            this.txtTotalIva.Size = new System.Drawing.Size(200, 23);
            this.txtTotalIva.Name = "txtTotalIva";
            this.txtTotalIva.TabIndex = 2;
            // 
            // txtVisaCredito
            // 
            this.txtVisaCredito.Location = new System.Drawing.Point(640, 30);
            this.txtVisaCredito.Size = new System.Drawing.Size(200, 23);
            this.txtVisaCredito.Name = "txtVisaCredito";
            this.txtVisaCredito.TabIndex = 3;
            this.txtVisaCredito.KeyPress += this.txt_KeyPress;
            this.txtVisaCredito.Validated += this.txtTodos_Validated;
            // 
            // txtCuentaUno
            // 
            this.txtCuentaUno.Location = new System.Drawing.Point(850, 30);
            this.txtCuentaUno.Size = new System.Drawing.Size(200, 23);
            this.txtCuentaUno.Name = "txtCuentaUno";
            this.txtCuentaUno.TabIndex = 4;
            this.txtCuentaUno.KeyPress += this.txt_KeyPress;
            this.txtCuentaUno.Validated += this.txtTodos_Validated;
            // 
            // txtIdProductoServicio
            // 
            this.txtIdProductoServicio.Location = new System.Drawing.Point(1060, 30);
            this.txtIdProductoServicio.Size = new System.Drawing.Size(200, 23);
            this.txtIdProductoServicio.Name = "txtIdProductoServicio";
            this.txtIdProductoServicio.TabIndex = 5;
            // 
            // btnGuardar
            // 
            this.btnGuardar.Location = new System.Drawing.Point(10, 58);
            this.btnGuardar.Size = new System.Drawing.Size(200, 23);
            this.btnGuardar.Name = "btnGuardar";
            this.btnGuardar.TabIndex = 6;
            this.btnGuardar.Text = "Guardar";
            this.btnGuardar.Click += this.btnGuardar_Click;
            this.btnGuardar.Click += this.btnGuardar_Click;
            // 
            // btnSoloGuardar
            // 
            this.btnSoloGuardar.Location = new System.Drawing.Point(220, 58);
            this.btnSoloGuardar.Size = new System.Drawing.Size(200, 23);
            this.btnSoloGuardar.Name = "btnSoloGuardar";
            this.btnSoloGuardar.TabIndex = 7;
            this.btnSoloGuardar.Text = "Solo Guardar";
            this.btnSoloGuardar.Click += this.btnSoloGuardar_Click;
            // 
            // txtCuentaCuatro
            // 
            this.txtCuentaCuatro.Location = new System.Drawing.Point(430, 58);
            this.txtCuentaCuatro.Size = new System.Drawing.Size(200, 23);
            this.txtCuentaCuatro.Name = "txtCuentaCuatro";
            this.txtCuentaCuatro.TabIndex = 8;
            this.txtCuentaCuatro.KeyPress += this.txt_KeyPress;
            this.txtCuentaCuatro.Validated += this.txtTodos_Validated;
            // 
            // txtCuentaDos
            // 
            this.txtCuentaDos.Location = new System.Drawing.Point(640, 58);
            this.txtCuentaDos.Size = new System.Drawing.Size(200, 23);
            this.txtCuentaDos.Name = "txtCuentaDos";
            this.txtCuentaDos.TabIndex = 9;
            this.txtCuentaDos.KeyPress += this.txt_KeyPress;
            this.txtCuentaDos.Validated += this.txtTodos_Validated;
            // 
            // txtEfectivo
            // 
            this.txtEfectivo.Location = new System.Drawing.Point(850, 58);
            this.txtEfectivo.Size = new System.Drawing.Size(200, 23);
            this.txtEfectivo.Name = "txtEfectivo";
            this.txtEfectivo.TabIndex = 10;
            this.txtEfectivo.KeyPress += this.txt_KeyPress;
            this.txtEfectivo.Validated += this.txtTodos_Validated;
            // 
            // ddlClientes
            // 
            this.ddlClientes.Location = new System.Drawing.Point(1060, 58);
            this.ddlClientes.Size = new System.Drawing.Size(200, 23);
            this.ddlClientes.Name = "ddlClientes";
            this.ddlClientes.TabIndex = 11;
            this.ddlClientes.DisplayMember = "NombresApellidosNombreComercialRazonSocial";
            this.ddlClientes.ValueMember = "Id";
            // 
            // txtFechaVencimiento
            // 
            this.txtFechaVencimiento.Location = new System.Drawing.Point(10, 86);
            this.txtFechaVencimiento.Size = new System.Drawing.Size(200, 23);
            this.txtFechaVencimiento.Name = "txtFechaVencimiento";
            this.txtFechaVencimiento.TabIndex = 12;
            this.txtFechaVencimiento.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            // 
            // ddlFormaPago
            // 
            this.ddlFormaPago.Location = new System.Drawing.Point(220, 86);
            this.ddlFormaPago.Size = new System.Drawing.Size(200, 23);
            this.ddlFormaPago.Name = "ddlFormaPago";
            this.ddlFormaPago.TabIndex = 13;
            this.ddlFormaPago.Items.AddRange(new object[] {"1.  CONTADO", "2.  CRÉDITO"});
            this.ddlFormaPago.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlFormaPago.SelectedIndexChanged += this.ddlFormaPago_SelectedIndexChanged;
            // 
            // txtFecha
            // 
            this.txtFecha.Location = new System.Drawing.Point(430, 86);
            this.txtFecha.Size = new System.Drawing.Size(200, 23);
            this.txtFecha.Name = "txtFecha";
            this.txtFecha.TabIndex = 14;
            this.txtFecha.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            // 
            // txtNumero
            // 
            this.txtNumero.Location = new System.Drawing.Point(640, 86);
            this.txtNumero.Size = new System.Drawing.Size(200, 23);
            this.txtNumero.Name = "txtNumero";
            this.txtNumero.TabIndex = 15;
            this.txtNumero.KeyPress += this.txt_KeyPress;
            // 
            // btnBuscarCliente
            // 
            this.btnBuscarCliente.Location = new System.Drawing.Point(850, 86);
            this.btnBuscarCliente.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarCliente.Name = "btnBuscarCliente";
            this.btnBuscarCliente.TabIndex = 16;
            this.btnBuscarCliente.Text = "Buscar Cliente";
            this.btnBuscarCliente.Click += this.btnBuscarCliente_Click;
            // 
            // btnIngresarCliente
            // 
            this.btnIngresarCliente.Location = new System.Drawing.Point(1060, 86);
            this.btnIngresarCliente.Size = new System.Drawing.Size(200, 23);
            this.btnIngresarCliente.Name = "btnIngresarCliente";
            this.btnIngresarCliente.TabIndex = 17;
            this.btnIngresarCliente.Text = "Ingresar Cliente";
            this.btnIngresarCliente.Click += this.btnIngresarCliente_Click;
            // 
            // txtObservaciones
            // 
            this.txtObservaciones.Location = new System.Drawing.Point(10, 114);
            this.txtObservaciones.Size = new System.Drawing.Size(200, 23);
            this.txtObservaciones.Name = "txtObservaciones";
            this.txtObservaciones.TabIndex = 18;
            // 
            // txtFalabellaDebito
            // 
            this.txtFalabellaDebito.Location = new System.Drawing.Point(220, 114);
            this.txtFalabellaDebito.Size = new System.Drawing.Size(200, 23);
            this.txtFalabellaDebito.Name = "txtFalabellaDebito";
            this.txtFalabellaDebito.TabIndex = 19;
            this.txtFalabellaDebito.KeyPress += this.txt_KeyPress;
            this.txtFalabellaDebito.Validated += this.txtTodos_Validated;
            // 
            // txtFalabellaCredito
            // 
            this.txtFalabellaCredito.Location = new System.Drawing.Point(430, 114);
            this.txtFalabellaCredito.Size = new System.Drawing.Size(200, 23);
            this.txtFalabellaCredito.Name = "txtFalabellaCredito";
            this.txtFalabellaCredito.TabIndex = 20;
            this.txtFalabellaCredito.KeyPress += this.txt_KeyPress;
            this.txtFalabellaCredito.Validated += this.txtTodos_Validated;
            // 
            // txtBonosSodexho
            // 
            this.txtBonosSodexho.Location = new System.Drawing.Point(640, 114);
            this.txtBonosSodexho.Size = new System.Drawing.Size(200, 23);
            this.txtBonosSodexho.Name = "txtBonosSodexho";
            this.txtBonosSodexho.TabIndex = 21;
            this.txtBonosSodexho.KeyPress += this.txt_KeyPress;
            this.txtBonosSodexho.Validated += this.txtTodos_Validated;
            // 
            // txtBonosRegalo
            // 
            this.txtBonosRegalo.Location = new System.Drawing.Point(850, 114);
            this.txtBonosRegalo.Size = new System.Drawing.Size(200, 23);
            this.txtBonosRegalo.Name = "txtBonosRegalo";
            this.txtBonosRegalo.TabIndex = 22;
            this.txtBonosRegalo.KeyPress += this.txt_KeyPress;
            this.txtBonosRegalo.Validated += this.txtTodos_Validated;
            // 
            // txtCodensaCredito
            // 
            this.txtCodensaCredito.Location = new System.Drawing.Point(1060, 114);
            this.txtCodensaCredito.Size = new System.Drawing.Size(200, 23);
            this.txtCodensaCredito.Name = "txtCodensaCredito";
            this.txtCodensaCredito.TabIndex = 23;
            this.txtCodensaCredito.KeyPress += this.txt_KeyPress;
            this.txtCodensaCredito.Validated += this.txtTodos_Validated;
            // 
            // txtDaviPlata
            // 
            this.txtDaviPlata.Location = new System.Drawing.Point(10, 142);
            this.txtDaviPlata.Size = new System.Drawing.Size(200, 23);
            this.txtDaviPlata.Name = "txtDaviPlata";
            this.txtDaviPlata.TabIndex = 24;
            this.txtDaviPlata.KeyPress += this.txt_KeyPress;
            this.txtDaviPlata.Validated += this.txtTodos_Validated;
            // 
            // txtCuentaCinco
            // 
            this.txtCuentaCinco.Location = new System.Drawing.Point(220, 142);
            this.txtCuentaCinco.Size = new System.Drawing.Size(200, 23);
            this.txtCuentaCinco.Name = "txtCuentaCinco";
            this.txtCuentaCinco.TabIndex = 25;
            this.txtCuentaCinco.KeyPress += this.txt_KeyPress;
            this.txtCuentaCinco.Validated += this.txtTodos_Validated;
            // 
            // txtCuentaTres
            // 
            this.txtCuentaTres.Location = new System.Drawing.Point(430, 142);
            this.txtCuentaTres.Size = new System.Drawing.Size(200, 23);
            this.txtCuentaTres.Name = "txtCuentaTres";
            this.txtCuentaTres.TabIndex = 26;
            this.txtCuentaTres.KeyPress += this.txt_KeyPress;
            this.txtCuentaTres.Validated += this.txtTodos_Validated;
            // 
            // txtNequi
            // 
            this.txtNequi.Location = new System.Drawing.Point(640, 142);
            this.txtNequi.Size = new System.Drawing.Size(200, 23);
            this.txtNequi.Name = "txtNequi";
            this.txtNequi.TabIndex = 27;
            this.txtNequi.KeyPress += this.txt_KeyPress;
            this.txtNequi.Validated += this.txtTodos_Validated;
            // 
            // txtBonosBigPass
            // 
            this.txtBonosBigPass.Location = new System.Drawing.Point(850, 142);
            this.txtBonosBigPass.Size = new System.Drawing.Size(200, 23);
            this.txtBonosBigPass.Name = "txtBonosBigPass";
            this.txtBonosBigPass.TabIndex = 28;
            this.txtBonosBigPass.KeyPress += this.txt_KeyPress;
            this.txtBonosBigPass.Validated += this.txtTodos_Validated;
            // 
            // txtDineroDevuelto
            // 
            this.txtDineroDevuelto.Location = new System.Drawing.Point(1060, 142);
            this.txtDineroDevuelto.Size = new System.Drawing.Size(200, 23);
            this.txtDineroDevuelto.Name = "txtDineroDevuelto";
            this.txtDineroDevuelto.TabIndex = 29;
            // 
            // txtDineroRecibido
            // 
            this.txtDineroRecibido.Location = new System.Drawing.Point(10, 170);
            this.txtDineroRecibido.Size = new System.Drawing.Size(200, 23);
            this.txtDineroRecibido.Name = "txtDineroRecibido";
            this.txtDineroRecibido.TabIndex = 30;
            this.txtDineroRecibido.KeyPress += this.txt_KeyPress;
            this.txtDineroRecibido.Validated += this.txtTodos_Validated;
            // 
            // txtNumeroDocumentoIdentidad
            // 
            this.txtNumeroDocumentoIdentidad.Location = new System.Drawing.Point(220, 170);
            this.txtNumeroDocumentoIdentidad.Size = new System.Drawing.Size(200, 23);
            this.txtNumeroDocumentoIdentidad.Name = "txtNumeroDocumentoIdentidad";
            this.txtNumeroDocumentoIdentidad.TabIndex = 31;
            this.txtNumeroDocumentoIdentidad.Validated += this.txtNumeroDocumentoIdentidad_Validated;
            // 
            // tabsFacturas
            // 
            this.tabsFacturas.Location = new System.Drawing.Point(10, 478);
            this.tabsFacturas.Size = new System.Drawing.Size(1250, 150);
            this.tabsFacturas.Name = "tabsFacturas";
            this.tabsFacturas.TabIndex = 32;
            this.tabsFacturas.Controls.Add(this.tabItems);
            this.tabsFacturas.Controls.Add(this.tabCi);
            this.tabsFacturas.Controls.Add(this.tabVales);
            // 
            // tabItems
            // 
            this.tabItems.Name = "tabItems";
            this.tabItems.Text = "Items";
            // 
            // tabCi
            // 
            this.tabCi.Name = "tabCi";
            this.tabCi.Text = "Ci";
            // 
            // grvCI
            // 
            this.grvCI.Location = new System.Drawing.Point(10, 636);
            this.grvCI.Size = new System.Drawing.Size(1250, 150);
            this.grvCI.Name = "grvCI";
            this.grvCI.TabIndex = 33;
            this.grvCI.AllowUserToAddRows = false;
            // 
            // lblSaldo
            // 
            this.lblSaldo.Location = new System.Drawing.Point(430, 170);
            this.lblSaldo.Size = new System.Drawing.Size(200, 23);
            this.lblSaldo.Name = "lblSaldo";
            this.lblSaldo.TabIndex = 34;
            // 
            // lblTotalCI
            // 
            this.lblTotalCI.Location = new System.Drawing.Point(640, 170);
            this.lblTotalCI.Size = new System.Drawing.Size(200, 23);
            this.lblTotalCI.Name = "lblTotalCI";
            this.lblTotalCI.TabIndex = 35;
            // 
            // lblTotalPagar
            // 
            this.lblTotalPagar.Location = new System.Drawing.Point(850, 170);
            this.lblTotalPagar.Size = new System.Drawing.Size(200, 23);
            this.lblTotalPagar.Name = "lblTotalPagar";
            this.lblTotalPagar.TabIndex = 36;
            // 
            // txtFechaCheque
            // 
            this.txtFechaCheque.Location = new System.Drawing.Point(1060, 170);
            this.txtFechaCheque.Size = new System.Drawing.Size(200, 23);
            this.txtFechaCheque.Name = "txtFechaCheque";
            this.txtFechaCheque.TabIndex = 37;
            this.txtFechaCheque.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            // 
            // txtSucursalCheque
            // 
            this.txtSucursalCheque.Location = new System.Drawing.Point(10, 198);
            this.txtSucursalCheque.Size = new System.Drawing.Size(200, 23);
            this.txtSucursalCheque.Name = "txtSucursalCheque";
            this.txtSucursalCheque.TabIndex = 38;
            this.txtSucursalCheque.KeyPress += this.txt_KeyPress;
            // 
            // txtNumCheque
            // 
            this.txtNumCheque.Location = new System.Drawing.Point(220, 198);
            this.txtNumCheque.Size = new System.Drawing.Size(200, 23);
            this.txtNumCheque.Name = "txtNumCheque";
            this.txtNumCheque.TabIndex = 39;
            // 
            // txtValorCheque
            // 
            this.txtValorCheque.Location = new System.Drawing.Point(430, 198);
            this.txtValorCheque.Size = new System.Drawing.Size(200, 23);
            this.txtValorCheque.Name = "txtValorCheque";
            this.txtValorCheque.TabIndex = 40;
            this.txtValorCheque.Enter += this.txtTodos_Enter;
            this.txtValorCheque.KeyPress += this.txt_KeyPress;
            this.txtValorCheque.Validated += this.txtTodos_Validated;
            // 
            // ddlCuentaBancoCheque
            // 
            this.ddlCuentaBancoCheque.Location = new System.Drawing.Point(640, 198);
            this.ddlCuentaBancoCheque.Size = new System.Drawing.Size(200, 23);
            this.ddlCuentaBancoCheque.Name = "ddlCuentaBancoCheque";
            this.ddlCuentaBancoCheque.TabIndex = 41;
            this.ddlCuentaBancoCheque.DisplayMember = "NombreCuenta";
            this.ddlCuentaBancoCheque.ValueMember = "Id";
            // 
            // grvItems
            // 
            this.grvItems.Location = new System.Drawing.Point(10, 794);
            this.grvItems.Size = new System.Drawing.Size(1250, 150);
            this.grvItems.Name = "grvItems";
            this.grvItems.TabIndex = 42;
            this.grvItems.AllowUserToAddRows = false;
            this.grvItems.CellDoubleClick += this.grvItems_CellDoubleClick;
            // 
            // tabVales
            // 
            this.tabVales.Name = "tabVales";
            this.tabVales.Text = "Vales";
            // 
            // grvVales
            // 
            this.grvVales.Location = new System.Drawing.Point(10, 952);
            this.grvVales.Size = new System.Drawing.Size(1250, 150);
            this.grvVales.Name = "grvVales";
            this.grvVales.TabIndex = 43;
            this.grvVales.AllowUserToAddRows = false;
            this.grvVales.CellDoubleClick += this.grvVales_CellDoubleClick;
            // 
            // txtValorUsadoVale
            // 
            this.txtValorUsadoVale.Location = new System.Drawing.Point(850, 198);
            this.txtValorUsadoVale.Size = new System.Drawing.Size(200, 23);
            this.txtValorUsadoVale.Name = "txtValorUsadoVale";
            this.txtValorUsadoVale.TabIndex = 44;
            this.txtValorUsadoVale.KeyPress += this.txt_KeyPress;
            // 
            // txtFechaVale
            // 
            this.txtFechaVale.Location = new System.Drawing.Point(1060, 198);
            this.txtFechaVale.Size = new System.Drawing.Size(200, 23);
            this.txtFechaVale.Name = "txtFechaVale";
            this.txtFechaVale.TabIndex = 45;
            // 
            // txtNumeroVale
            // 
            this.txtNumeroVale.Location = new System.Drawing.Point(10, 226);
            this.txtNumeroVale.Size = new System.Drawing.Size(200, 23);
            this.txtNumeroVale.Name = "txtNumeroVale";
            this.txtNumeroVale.TabIndex = 46;
            // 
            // txtFechaVencimientoVale
            // 
            this.txtFechaVencimientoVale.Location = new System.Drawing.Point(220, 226);
            this.txtFechaVencimientoVale.Size = new System.Drawing.Size(200, 23);
            this.txtFechaVencimientoVale.Name = "txtFechaVencimientoVale";
            this.txtFechaVencimientoVale.TabIndex = 47;
            // 
            // txtValorVale
            // 
            this.txtValorVale.Location = new System.Drawing.Point(430, 226);
            this.txtValorVale.Size = new System.Drawing.Size(200, 23);
            this.txtValorVale.Name = "txtValorVale";
            this.txtValorVale.TabIndex = 48;
            // 
            // btnGuardarValorUsado
            // 
            this.btnGuardarValorUsado.Location = new System.Drawing.Point(640, 226);
            this.btnGuardarValorUsado.Size = new System.Drawing.Size(200, 23);
            this.btnGuardarValorUsado.Name = "btnGuardarValorUsado";
            this.btnGuardarValorUsado.TabIndex = 49;
            this.btnGuardarValorUsado.Text = "Guardar Valor Usado";
            this.btnGuardarValorUsado.Click += this.btnGuardarValorUsado_Click;
            // 
            // txtIndexVale
            // 
            this.txtIndexVale.Location = new System.Drawing.Point(850, 226);
            this.txtIndexVale.Size = new System.Drawing.Size(200, 23);
            this.txtIndexVale.Name = "txtIndexVale";
            this.txtIndexVale.TabIndex = 50;
            // 
            // btnCancelarGuardarValorUsado
            // 
            this.btnCancelarGuardarValorUsado.Location = new System.Drawing.Point(1060, 226);
            this.btnCancelarGuardarValorUsado.Size = new System.Drawing.Size(200, 23);
            this.btnCancelarGuardarValorUsado.Name = "btnCancelarGuardarValorUsado";
            this.btnCancelarGuardarValorUsado.TabIndex = 51;
            this.btnCancelarGuardarValorUsado.Text = "Cancelar Guardar Valor Usado";
            this.btnCancelarGuardarValorUsado.Click += this.btnCancelarGuardarValorUsado_Click;
            // 
            // chkUsarCheque
            // 
            this.chkUsarCheque.Location = new System.Drawing.Point(10, 254);
            this.chkUsarCheque.Size = new System.Drawing.Size(200, 23);
            this.chkUsarCheque.Name = "chkUsarCheque";
            this.chkUsarCheque.TabIndex = 52;
            this.chkUsarCheque.Text = "Usar Cheque";
            this.chkUsarCheque.CheckedChanged += this.chkUsarCheque_CheckedChanged;
            // 
            // rpvApartados
            // 
            this.rpvApartados.Location = new System.Drawing.Point(10, 1110);
            this.rpvApartados.Size = new System.Drawing.Size(400, 100);
            this.rpvApartados.Name = "rpvApartados";
            this.rpvApartados.TabIndex = 53;
            this.rpvApartados.RenderingComplete += this.rpvApartado_RenderingComplete;
            // 
            // rpvFacturasVenta
            // 
            this.rpvFacturasVenta.Location = new System.Drawing.Point(430, 1110);
            this.rpvFacturasVenta.Size = new System.Drawing.Size(400, 100);
            this.rpvFacturasVenta.Name = "rpvFacturasVenta";
            this.rpvFacturasVenta.TabIndex = 54;
            this.rpvFacturasVenta.RenderingComplete += this.rpvFacturaVenta_RenderingComplete;
            // 
            // dataSetFacturaVenta
            // 
            this.dataSetFacturaVenta.DataSetName = "DataSetFacturaVenta";
            // 
            // consultarCIApartadosTableAdapter
            // 
            this.consultarCIApartadosTableAdapter.ClearBeforeFill = true;
            // 
            // consultarFacturasVentaReporteTableAdapter
            // 
            this.consultarFacturasVentaReporteTableAdapter.ClearBeforeFill = true;
            // 
            // consultarReportesDatosBasicosTableAdapter
            // 
            this.consultarReportesDatosBasicosTableAdapter.ClearBeforeFill = true;
            // 
            // txtReteIva
            // 
            this.txtReteIva.Location = new System.Drawing.Point(220, 254);
            this.txtReteIva.Size = new System.Drawing.Size(200, 23);
            this.txtReteIva.Name = "txtReteIva";
            this.txtReteIva.TabIndex = 55;
            this.txtReteIva.KeyPress += this.txt_KeyPress;
            this.txtReteIva.Validated += this.txtTodos_Validated;
            // 
            // txtReteIca
            // 
            this.txtReteIca.Location = new System.Drawing.Point(430, 254);
            this.txtReteIca.Size = new System.Drawing.Size(200, 23);
            this.txtReteIca.Name = "txtReteIca";
            this.txtReteIca.TabIndex = 56;
            this.txtReteIca.KeyPress += this.txt_KeyPress;
            this.txtReteIca.Validated += this.txtTodos_Validated;
            // 
            // txtReteRenta
            // 
            this.txtReteRenta.Location = new System.Drawing.Point(640, 254);
            this.txtReteRenta.Size = new System.Drawing.Size(200, 23);
            this.txtReteRenta.Name = "txtReteRenta";
            this.txtReteRenta.TabIndex = 57;
            this.txtReteRenta.KeyPress += this.txt_KeyPress;
            this.txtReteRenta.Validated += this.txtTodos_Validated;
            // 
            // txtTotalDescuento
            // 
            this.txtTotalDescuento.Location = new System.Drawing.Point(850, 254);
            this.txtTotalDescuento.Size = new System.Drawing.Size(200, 23);
            this.txtTotalDescuento.Name = "txtTotalDescuento";
            this.txtTotalDescuento.TabIndex = 58;
            // 
            // IdQuavovel_Motos
            // 
            this.IdQuavovel_Motos.Location = new System.Drawing.Point(1060, 254);
            this.IdQuavovel_Motos.Size = new System.Drawing.Size(200, 23);
            this.IdQuavovel_Motos.Name = "IdQuavovel_Motos";
            this.IdQuavovel_Motos.TabIndex = 59;
            // 
            // hidIdContactoCliente
            // 
            this.hidIdContactoCliente.Location = new System.Drawing.Point(10, 282);
            this.hidIdContactoCliente.Size = new System.Drawing.Size(200, 23);
            this.hidIdContactoCliente.Name = "hidIdContactoCliente";
            this.hidIdContactoCliente.TabIndex = 60;
            // 
            // txtContactosClienteSeleccionado
            // 
            this.txtContactosClienteSeleccionado.Location = new System.Drawing.Point(220, 282);
            this.txtContactosClienteSeleccionado.Size = new System.Drawing.Size(200, 23);
            this.txtContactosClienteSeleccionado.Name = "txtContactosClienteSeleccionado";
            this.txtContactosClienteSeleccionado.TabIndex = 61;
            // 
            // txtMotoSeleccionado
            // 
            this.txtMotoSeleccionado.Location = new System.Drawing.Point(430, 282);
            this.txtMotoSeleccionado.Size = new System.Drawing.Size(200, 23);
            this.txtMotoSeleccionado.Name = "txtMotoSeleccionado";
            this.txtMotoSeleccionado.TabIndex = 62;
            // 
            // btnEliminarItem
            // 
            this.btnEliminarItem.Location = new System.Drawing.Point(640, 282);
            this.btnEliminarItem.Size = new System.Drawing.Size(200, 23);
            this.btnEliminarItem.Name = "btnEliminarItem";
            this.btnEliminarItem.TabIndex = 63;
            this.btnEliminarItem.Text = "Eliminar Item";
            this.btnEliminarItem.Click += this.btnEliminarItem_Click;
            // 
            // btnAgregarItem
            // 
            this.btnAgregarItem.Location = new System.Drawing.Point(850, 282);
            this.btnAgregarItem.Size = new System.Drawing.Size(200, 23);
            this.btnAgregarItem.Name = "btnAgregarItem";
            this.btnAgregarItem.TabIndex = 64;
            this.btnAgregarItem.Text = "Agregar Item";
            this.btnAgregarItem.Click += this.btnAgregarItem_Click;
            // 
            // btnBuscarProductoServicio
            // 
            this.btnBuscarProductoServicio.Location = new System.Drawing.Point(1060, 282);
            this.btnBuscarProductoServicio.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarProductoServicio.Name = "btnBuscarProductoServicio";
            this.btnBuscarProductoServicio.TabIndex = 65;
            this.btnBuscarProductoServicio.Text = "Buscar Producto Servicio";
            this.btnBuscarProductoServicio.Click += this.btnBuscarProductoServicio_Click;
            // 
            // btnBuscarListasPrecios
            // 
            this.btnBuscarListasPrecios.Location = new System.Drawing.Point(10, 310);
            this.btnBuscarListasPrecios.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarListasPrecios.Name = "btnBuscarListasPrecios";
            this.btnBuscarListasPrecios.TabIndex = 66;
            this.btnBuscarListasPrecios.Text = "Buscar Listas Precios";
            this.btnBuscarListasPrecios.Click += this.btnBuscarListasPrecios_Click;
            // 
            // txtProductoServicio
            // 
            this.txtProductoServicio.Location = new System.Drawing.Point(220, 310);
            this.txtProductoServicio.Size = new System.Drawing.Size(200, 23);
            this.txtProductoServicio.Name = "txtProductoServicio";
            this.txtProductoServicio.TabIndex = 67;
            // 
            // txtCodigoProductoServicio
            // 
            this.txtCodigoProductoServicio.Location = new System.Drawing.Point(430, 310);
            this.txtCodigoProductoServicio.Size = new System.Drawing.Size(200, 23);
            this.txtCodigoProductoServicio.Name = "txtCodigoProductoServicio";
            this.txtCodigoProductoServicio.TabIndex = 68;
            this.txtCodigoProductoServicio.Validated += this.txtCodigoProductoServicio_Validated;
            this.txtCodigoProductoServicio.KeyPress += this.txt_KeyPress;
            // 
            // txtPorDescuento
            // 
            this.txtPorDescuento.Location = new System.Drawing.Point(640, 310);
            this.txtPorDescuento.Size = new System.Drawing.Size(200, 23);
            this.txtPorDescuento.Name = "txtPorDescuento";
            this.txtPorDescuento.TabIndex = 69;
            this.txtPorDescuento.KeyPress += this.txt_KeyPress;
            this.txtPorDescuento.Validated += this.txtTodos_Validated;
            // 
            // txtValorNeto
            // 
            this.txtValorNeto.Location = new System.Drawing.Point(850, 310);
            this.txtValorNeto.Size = new System.Drawing.Size(200, 23);
            this.txtValorNeto.Name = "txtValorNeto";
            this.txtValorNeto.TabIndex = 70;
            // 
            // txtValorIva
            // 
            this.txtValorIva.Location = new System.Drawing.Point(1060, 310);
            this.txtValorIva.Size = new System.Drawing.Size(200, 23);
            this.txtValorIva.Name = "txtValorIva";
            this.txtValorIva.TabIndex = 71;
            // 
            // txtValorDescuento
            // 
            this.txtValorDescuento.Location = new System.Drawing.Point(10, 338);
            this.txtValorDescuento.Size = new System.Drawing.Size(200, 23);
            this.txtValorDescuento.Name = "txtValorDescuento";
            this.txtValorDescuento.TabIndex = 72;
            this.txtValorDescuento.KeyPress += this.txt_KeyPress;
            this.txtValorDescuento.Validated += this.txtTodos_Validated;
            // 
            // txtValorImpuestoConsumo
            // 
            this.txtValorImpuestoConsumo.Location = new System.Drawing.Point(220, 338);
            this.txtValorImpuestoConsumo.Size = new System.Drawing.Size(200, 23);
            this.txtValorImpuestoConsumo.Name = "txtValorImpuestoConsumo";
            this.txtValorImpuestoConsumo.TabIndex = 73;
            // 
            // txtPorImpuestoConsumo
            // 
            this.txtPorImpuestoConsumo.Location = new System.Drawing.Point(430, 338);
            this.txtPorImpuestoConsumo.Size = new System.Drawing.Size(200, 23);
            this.txtPorImpuestoConsumo.Name = "txtPorImpuestoConsumo";
            this.txtPorImpuestoConsumo.TabIndex = 74;
            // 
            // txtCantidad
            // 
            this.txtCantidad.Location = new System.Drawing.Point(640, 338);
            this.txtCantidad.Size = new System.Drawing.Size(200, 23);
            this.txtCantidad.Name = "txtCantidad";
            this.txtCantidad.TabIndex = 75;
            this.txtCantidad.KeyPress += this.txt_KeyPress;
            this.txtCantidad.Validated += this.txtTodos_Validated;
            // 
            // txtNumDocumentoRequerido
            // 
            this.txtNumDocumentoRequerido.Location = new System.Drawing.Point(850, 338);
            this.txtNumDocumentoRequerido.Size = new System.Drawing.Size(200, 23);
            this.txtNumDocumentoRequerido.Name = "txtNumDocumentoRequerido";
            this.txtNumDocumentoRequerido.TabIndex = 76;
            this.txtNumDocumentoRequerido.KeyPress += this.txt_KeyPress;
            // 
            // txtValUnitario
            // 
            this.txtValUnitario.Location = new System.Drawing.Point(1060, 338);
            this.txtValUnitario.Size = new System.Drawing.Size(200, 23);
            this.txtValUnitario.Name = "txtValUnitario";
            this.txtValUnitario.TabIndex = 77;
            this.txtValUnitario.KeyPress += this.txt_KeyPress;
            this.txtValUnitario.Validated += this.txtTodos_Validated;
            // 
            // txtTotalImpuestoConsumo
            // 
            this.txtTotalImpuestoConsumo.Location = new System.Drawing.Point(10, 366);
            this.txtTotalImpuestoConsumo.Size = new System.Drawing.Size(200, 23);
            this.txtTotalImpuestoConsumo.Name = "txtTotalImpuestoConsumo";
            this.txtTotalImpuestoConsumo.TabIndex = 78;
            // 
            // txtReferencia
            // 
            this.txtReferencia.Location = new System.Drawing.Point(220, 366);
            this.txtReferencia.Size = new System.Drawing.Size(200, 23);
            this.txtReferencia.Name = "txtReferencia";
            this.txtReferencia.TabIndex = 79;
            // 
            // ddlTipoItem
            // 
            this.ddlTipoItem.Location = new System.Drawing.Point(430, 366);
            this.ddlTipoItem.Size = new System.Drawing.Size(200, 23);
            this.ddlTipoItem.Name = "ddlTipoItem";
            this.ddlTipoItem.TabIndex = 80;
            this.ddlTipoItem.Items.AddRange(new object[] {"1.  PRODUCTO", "2.  SERVICIO"});
            this.ddlTipoItem.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlTipoItem.SelectedIndexChanged += this.ddlTipoItem_SelectedIndexChanged;
            // 
            // txtBlnCargandoFacturaVenta
            // 
            this.txtBlnCargandoFacturaVenta.Location = new System.Drawing.Point(640, 366);
            this.txtBlnCargandoFacturaVenta.Size = new System.Drawing.Size(200, 23);
            this.txtBlnCargandoFacturaVenta.Name = "txtBlnCargandoFacturaVenta";
            this.txtBlnCargandoFacturaVenta.TabIndex = 81;
            // 
            // lblTotalItems
            // 
            this.lblTotalItems.Location = new System.Drawing.Point(850, 366);
            this.lblTotalItems.Size = new System.Drawing.Size(200, 23);
            this.lblTotalItems.Name = "lblTotalItems";
            this.lblTotalItems.TabIndex = 82;
            // 
            // lblTotalUnidades
            // 
            this.lblTotalUnidades.Location = new System.Drawing.Point(1060, 366);
            this.lblTotalUnidades.Size = new System.Drawing.Size(200, 23);
            this.lblTotalUnidades.Name = "lblTotalUnidades";
            this.lblTotalUnidades.TabIndex = 83;
            // 
            // btnHistorialFacturasVentaDetalle
            // 
            this.btnHistorialFacturasVentaDetalle.Location = new System.Drawing.Point(10, 394);
            this.btnHistorialFacturasVentaDetalle.Size = new System.Drawing.Size(200, 23);
            this.btnHistorialFacturasVentaDetalle.Name = "btnHistorialFacturasVentaDetalle";
            this.btnHistorialFacturasVentaDetalle.TabIndex = 84;
            this.btnHistorialFacturasVentaDetalle.Text = "Historial Facturas Venta Detalle";
            this.btnHistorialFacturasVentaDetalle.Click += this.btnHistorialFacturasVentaDetalle_Click;
            // 
            // txtImpuestoBolsa
            // 
            this.txtImpuestoBolsa.Location = new System.Drawing.Point(220, 394);
            this.txtImpuestoBolsa.Size = new System.Drawing.Size(200, 23);
            this.txtImpuestoBolsa.Name = "txtImpuestoBolsa";
            this.txtImpuestoBolsa.TabIndex = 85;
            this.txtImpuestoBolsa.KeyPress += this.txt_KeyPress;
            this.txtImpuestoBolsa.Validated += this.txtTodos_Validated;
            // 
            // txtDiasVencimientoCliente
            // 
            this.txtDiasVencimientoCliente.Location = new System.Drawing.Point(430, 394);
            this.txtDiasVencimientoCliente.Size = new System.Drawing.Size(200, 23);
            this.txtDiasVencimientoCliente.Name = "txtDiasVencimientoCliente";
            this.txtDiasVencimientoCliente.TabIndex = 86;
            // 
            // ddlResolucion
            // 
            this.ddlResolucion.Location = new System.Drawing.Point(640, 394);
            this.ddlResolucion.Size = new System.Drawing.Size(200, 23);
            this.ddlResolucion.Name = "ddlResolucion";
            this.ddlResolucion.TabIndex = 87;
            this.ddlResolucion.DisplayMember = "Resolucion";
            this.ddlResolucion.ValueMember = "Id";
            this.ddlResolucion.SelectionChangeCommitted += this.ddlResolucion_SelectionChangeCommitted;
            // 
            // ddlEmpleadoElaboro
            // 
            this.ddlEmpleadoElaboro.Location = new System.Drawing.Point(850, 394);
            this.ddlEmpleadoElaboro.Size = new System.Drawing.Size(200, 23);
            this.ddlEmpleadoElaboro.Name = "ddlEmpleadoElaboro";
            this.ddlEmpleadoElaboro.TabIndex = 88;
            this.ddlEmpleadoElaboro.DisplayMember = "NombreCompleto";
            this.ddlEmpleadoElaboro.ValueMember = "Id";
            this.ddlEmpleadoElaboro.SelectionChangeCommitted += this.ddlEmpleadoElaboro_SelectionChangeCommitted;
            // 
            // txtIndiceItemMod
            // 
            this.txtIndiceItemMod.Location = new System.Drawing.Point(1060, 394);
            this.txtIndiceItemMod.Size = new System.Drawing.Size(200, 23);
            this.txtIndiceItemMod.Name = "txtIndiceItemMod";
            this.txtIndiceItemMod.TabIndex = 89;
            // 
            // txtAnulado
            // 
            this.txtAnulado.Location = new System.Drawing.Point(10, 422);
            this.txtAnulado.Size = new System.Drawing.Size(200, 23);
            this.txtAnulado.Name = "txtAnulado";
            this.txtAnulado.TabIndex = 90;
            // 
            // hidIdListasPreciosCliente
            // 
            this.hidIdListasPreciosCliente.Location = new System.Drawing.Point(220, 422);
            this.hidIdListasPreciosCliente.Size = new System.Drawing.Size(200, 23);
            this.hidIdListasPreciosCliente.Name = "hidIdListasPreciosCliente";
            this.hidIdListasPreciosCliente.TabIndex = 91;
            // 
            // txtPorIva
            // 
            this.txtPorIva.Location = new System.Drawing.Point(430, 422);
            this.txtPorIva.Size = new System.Drawing.Size(200, 23);
            this.txtPorIva.Name = "txtPorIva";
            this.txtPorIva.TabIndex = 92;
            this.txtPorIva.KeyPress += this.txt_KeyPress;
            this.txtPorIva.Validated += this.txtTodos_Validated;
            // 
            // btnModificarItem
            // 
            this.btnModificarItem.Location = new System.Drawing.Point(640, 422);
            this.btnModificarItem.Size = new System.Drawing.Size(200, 23);
            this.btnModificarItem.Name = "btnModificarItem";
            this.btnModificarItem.TabIndex = 93;
            this.btnModificarItem.Text = "Modificar Item";
            this.btnModificarItem.Click += this.btnModificarItem_Click;
            // 
            // txtValorImpuestoSaludable
            // 
            this.txtValorImpuestoSaludable.Location = new System.Drawing.Point(850, 422);
            this.txtValorImpuestoSaludable.Size = new System.Drawing.Size(200, 23);
            this.txtValorImpuestoSaludable.Name = "txtValorImpuestoSaludable";
            this.txtValorImpuestoSaludable.TabIndex = 94;
            // 
            // txtPorcentajeImpuestoSaludable
            // 
            this.txtPorcentajeImpuestoSaludable.Location = new System.Drawing.Point(1060, 422);
            this.txtPorcentajeImpuestoSaludable.Size = new System.Drawing.Size(200, 23);
            this.txtPorcentajeImpuestoSaludable.Name = "txtPorcentajeImpuestoSaludable";
            this.txtPorcentajeImpuestoSaludable.TabIndex = 95;
            // 
            // ddlIdTipoImpuestoSaludable
            // 
            this.ddlIdTipoImpuestoSaludable.Location = new System.Drawing.Point(10, 450);
            this.ddlIdTipoImpuestoSaludable.Size = new System.Drawing.Size(200, 23);
            this.ddlIdTipoImpuestoSaludable.Name = "ddlIdTipoImpuestoSaludable";
            this.ddlIdTipoImpuestoSaludable.TabIndex = 96;
            this.ddlIdTipoImpuestoSaludable.DisplayMember = "Valor";
            this.ddlIdTipoImpuestoSaludable.ValueMember = "Id";
            // 
            // txtTotalImpuestoSaludable
            // 
            this.txtTotalImpuestoSaludable.Location = new System.Drawing.Point(220, 450);
            this.txtTotalImpuestoSaludable.Size = new System.Drawing.Size(200, 23);
            this.txtTotalImpuestoSaludable.Name = "txtTotalImpuestoSaludable";
            this.txtTotalImpuestoSaludable.TabIndex = 97;
            // 
            // txtFechaProductoServicio
            // 
            this.txtFechaProductoServicio.Location = new System.Drawing.Point(430, 450);
            this.txtFechaProductoServicio.Size = new System.Drawing.Size(200, 23);
            this.txtFechaProductoServicio.Name = "txtFechaProductoServicio";
            this.txtFechaProductoServicio.TabIndex = 98;
            this.txtFechaProductoServicio.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            // 
            // btnCambiarConsumo
            // 
            this.btnCambiarConsumo.Location = new System.Drawing.Point(640, 450);
            this.btnCambiarConsumo.Size = new System.Drawing.Size(200, 23);
            this.btnCambiarConsumo.Name = "btnCambiarConsumo";
            this.btnCambiarConsumo.TabIndex = 99;
            this.btnCambiarConsumo.Text = "Cambiar Consumo";
            this.btnCambiarConsumo.Click += this.btnCambiarConsumo_Click;
            // 
            // txtTotalNeto
            // 
            this.txtTotalNeto.Location = new System.Drawing.Point(850, 450);
            this.txtTotalNeto.Size = new System.Drawing.Size(200, 23);
            this.txtTotalNeto.Name = "txtTotalNeto";
            this.txtTotalNeto.TabIndex = 100;
            // 
            // btnBalanza
            // 
            this.btnBalanza.Location = new System.Drawing.Point(1060, 450);
            this.btnBalanza.Size = new System.Drawing.Size(200, 23);
            this.btnBalanza.Name = "btnBalanza";
            this.btnBalanza.TabIndex = 101;
            this.btnBalanza.Text = "Balanza";
            this.btnBalanza.Click += this.btnBalanza_Click;
            // 
            // IngresarFacturasVenta
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(1270, 700);
            this.Controls.Add(this.txtTotalBruto);
            this.Controls.Add(this.txtTotalAPagar);
            this.Controls.Add(this.txtTotalIva);
            this.Controls.Add(this.txtVisaCredito);
            this.Controls.Add(this.txtCuentaUno);
            this.Controls.Add(this.txtIdProductoServicio);
            this.Controls.Add(this.btnGuardar);
            this.Controls.Add(this.btnSoloGuardar);
            this.Controls.Add(this.txtCuentaCuatro);
            this.Controls.Add(this.txtCuentaDos);
            this.Controls.Add(this.txtEfectivo);
            this.Controls.Add(this.ddlClientes);
            this.Controls.Add(this.txtFechaVencimiento);
            this.Controls.Add(this.ddlFormaPago);
            this.Controls.Add(this.txtFecha);
            this.Controls.Add(this.txtNumero);
            this.Controls.Add(this.btnBuscarCliente);
            this.Controls.Add(this.btnIngresarCliente);
            this.Controls.Add(this.txtObservaciones);
            this.Controls.Add(this.txtFalabellaDebito);
            this.Controls.Add(this.txtFalabellaCredito);
            this.Controls.Add(this.txtBonosSodexho);
            this.Controls.Add(this.txtBonosRegalo);
            this.Controls.Add(this.txtCodensaCredito);
            this.Controls.Add(this.txtDaviPlata);
            this.Controls.Add(this.txtCuentaCinco);
            this.Controls.Add(this.txtCuentaTres);
            this.Controls.Add(this.txtNequi);
            this.Controls.Add(this.txtBonosBigPass);
            this.Controls.Add(this.txtDineroDevuelto);
            this.Controls.Add(this.txtDineroRecibido);
            this.Controls.Add(this.txtNumeroDocumentoIdentidad);
            this.Controls.Add(this.tabsFacturas);
            this.Controls.Add(this.grvCI);
            this.Controls.Add(this.lblSaldo);
            this.Controls.Add(this.lblTotalCI);
            this.Controls.Add(this.lblTotalPagar);
            this.Controls.Add(this.txtFechaCheque);
            this.Controls.Add(this.txtSucursalCheque);
            this.Controls.Add(this.txtNumCheque);
            this.Controls.Add(this.txtValorCheque);
            this.Controls.Add(this.ddlCuentaBancoCheque);
            this.Controls.Add(this.grvItems);
            this.Controls.Add(this.grvVales);
            this.Controls.Add(this.txtValorUsadoVale);
            this.Controls.Add(this.txtFechaVale);
            this.Controls.Add(this.txtNumeroVale);
            this.Controls.Add(this.txtFechaVencimientoVale);
            this.Controls.Add(this.txtValorVale);
            this.Controls.Add(this.btnGuardarValorUsado);
            this.Controls.Add(this.txtIndexVale);
            this.Controls.Add(this.btnCancelarGuardarValorUsado);
            this.Controls.Add(this.chkUsarCheque);
            this.Controls.Add(this.rpvApartados);
            this.Controls.Add(this.rpvFacturasVenta);
            this.Controls.Add(this.txtReteIva);
            this.Controls.Add(this.txtReteIca);
            this.Controls.Add(this.txtReteRenta);
            this.Controls.Add(this.txtTotalDescuento);
            this.Controls.Add(this.IdQuavovel_Motos);
            this.Controls.Add(this.hidIdContactoCliente);
            this.Controls.Add(this.txtContactosClienteSeleccionado);
            this.Controls.Add(this.txtMotoSeleccionado);
            this.Controls.Add(this.btnEliminarItem);
            this.Controls.Add(this.btnAgregarItem);
            this.Controls.Add(this.btnBuscarProductoServicio);
            this.Controls.Add(this.btnBuscarListasPrecios);
            this.Controls.Add(this.txtProductoServicio);
            this.Controls.Add(this.txtCodigoProductoServicio);
            this.Controls.Add(this.txtPorDescuento);
            this.Controls.Add(this.txtValorNeto);
            this.Controls.Add(this.txtValorIva);
            this.Controls.Add(this.txtValorDescuento);
            this.Controls.Add(this.txtValorImpuestoConsumo);
            this.Controls.Add(this.txtPorImpuestoConsumo);
            this.Controls.Add(this.txtCantidad);
            this.Controls.Add(this.txtNumDocumentoRequerido);
            this.Controls.Add(this.txtValUnitario);
            this.Controls.Add(this.txtTotalImpuestoConsumo);
            this.Controls.Add(this.txtReferencia);
            this.Controls.Add(this.ddlTipoItem);
            this.Controls.Add(this.txtBlnCargandoFacturaVenta);
            this.Controls.Add(this.lblTotalItems);
            this.Controls.Add(this.lblTotalUnidades);
            this.Controls.Add(this.btnHistorialFacturasVentaDetalle);
            this.Controls.Add(this.txtImpuestoBolsa);
            this.Controls.Add(this.txtDiasVencimientoCliente);
            this.Controls.Add(this.ddlResolucion);
            this.Controls.Add(this.ddlEmpleadoElaboro);
            this.Controls.Add(this.txtIndiceItemMod);
            this.Controls.Add(this.txtAnulado);
            this.Controls.Add(this.hidIdListasPreciosCliente);
            this.Controls.Add(this.txtPorIva);
            this.Controls.Add(this.btnModificarItem);
            this.Controls.Add(this.txtValorImpuestoSaludable);
            this.Controls.Add(this.txtPorcentajeImpuestoSaludable);
            this.Controls.Add(this.ddlIdTipoImpuestoSaludable);
            this.Controls.Add(this.txtTotalImpuestoSaludable);
            this.Controls.Add(this.txtFechaProductoServicio);
            this.Controls.Add(this.btnCambiarConsumo);
            this.Controls.Add(this.txtTotalNeto);
            this.Controls.Add(this.btnBalanza);
            this.KeyPreview = true;
            this.Name = "IngresarFacturasVenta";
            this.Text = "Ingresar Facturas de Venta";
            this.KeyDown += this.IngresarFacturasVenta_KeyDown;
            this.FormClosing += this.IngresarFacturasVenta_FormClosing;
            this.Load += this.IngresarFacturaVenta_Load;
            ((System.ComponentModel.ISupportInitialize)(this.dataSetFacturaVenta)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
