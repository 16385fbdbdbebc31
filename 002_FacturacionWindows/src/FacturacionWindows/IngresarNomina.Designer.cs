namespace FacturacionWindows
{
    partial class IngresarNomina
    {
        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.ddlEmpleados = new System.Windows.Forms.ComboBox();
            this.btnBuscarEmpleado = new System.Windows.Forms.Button();
            this.txtNumero = new System.Windows.Forms.TextBox();
            this.txtSalarioBasico = new System.Windows.Forms.TextBox();
            this.ddlTiposContrato = new System.Windows.Forms.ComboBox();
            this.ddlMediosPago = new System.Windows.Forms.ComboBox();
            this.btnGuardar = new System.Windows.Forms.Button();
            this.txtPagoPension = new System.Windows.Forms.TextBox();
            this.txtPagoSalud = new System.Windows.Forms.TextBox();
            this.txtTotalDocumento = new System.Windows.Forms.TextBox();
            this.txtTotalDeducido = new System.Windows.Forms.TextBox();
            this.txtTotalDevengado = new System.Windows.Forms.TextBox();
            this.txtDiasTrabajados = new System.Windows.Forms.TextBox();
            this.ddlMeses = new System.Windows.Forms.ComboBox();
            this.ddlAnhos = new System.Windows.Forms.ComboBox();
            this.lblReqNumeroCuentaBanco = new System.Windows.Forms.Label();
            this.txtNumeroCuentaBanco = new System.Windows.Forms.TextBox();
            this.lblReqBanco = new System.Windows.Forms.Label();
            this.txtBanco = new System.Windows.Forms.TextBox();
            this.lblReqTiposCuentaBanco = new System.Windows.Forms.Label();
            this.ddlTiposCuentaBanco = new System.Windows.Forms.ComboBox();
            this.lblReqDiasCalculoPrima = new System.Windows.Forms.Label();
            this.lblReqAuxilioTransporte = new System.Windows.Forms.Label();
            this.txtDiasCalculoPrima = new System.Windows.Forms.TextBox();
            this.txtSalarioPeriodo = new System.Windows.Forms.TextBox();
            this.txtAuxilioTransporte = new System.Windows.Forms.TextBox();
            this.lblReqPagoPrima = new System.Windows.Forms.Label();
            this.txtPagoPrima = new System.Windows.Forms.TextBox();
            this.chkPrima = new System.Windows.Forms.CheckBox();
            this.txtPorcentajePension = new System.Windows.Forms.TextBox();
            this.txtPorcentajeSalud = new System.Windows.Forms.TextBox();
            this.chkAuxilioTransporte = new System.Windows.Forms.CheckBox();
            this.btnHistorialNominasElectronicas = new System.Windows.Forms.Button();
            this.lblReqPagoVacacionesValorPagado = new System.Windows.Forms.Label();
            this.txtVacacionesCompensadasPago = new System.Windows.Forms.TextBox();
            this.chkVacacionesCompensadas = new System.Windows.Forms.CheckBox();
            this.lblReqVacacionesDiasPagados = new System.Windows.Forms.Label();
            this.txtVacacionesCompensadasCantidadDias = new System.Windows.Forms.TextBox();
            this.lblReqPagoVacacionesValorTomado = new System.Windows.Forms.Label();
            this.txtVacacionesComunesPago = new System.Windows.Forms.TextBox();
            this.chkVacacionesComunes = new System.Windows.Forms.CheckBox();
            this.lblReqVacacionesDiasTomados = new System.Windows.Forms.Label();
            this.txtVacacionesComunesCantidadDias = new System.Windows.Forms.TextBox();
            this.lblReqPagoInteresCesantias = new System.Windows.Forms.Label();
            this.txtPagoInteresCesantias = new System.Windows.Forms.TextBox();
            this.lblReqPorcentajeInteresCesantias = new System.Windows.Forms.Label();
            this.txtPorcentajeInteresCesantias = new System.Windows.Forms.TextBox();
            this.chkCesantias = new System.Windows.Forms.CheckBox();
            this.lblReqPagoCesantias = new System.Windows.Forms.Label();
            this.txtPagoCesantias = new System.Windows.Forms.TextBox();
            this.chkBonificacionNoSalarial = new System.Windows.Forms.CheckBox();
            this.lblReqBonificacionNoSalarial = new System.Windows.Forms.Label();
            this.txtBonificacionPagoNoSalarial = new System.Windows.Forms.TextBox();
            this.chkAuxilioAlimentacion = new System.Windows.Forms.CheckBox();
            this.lblReqAuxilioAlimentacion = new System.Windows.Forms.Label();
            this.txtAuxilioAlimentacionPago = new System.Windows.Forms.TextBox();
            this.chkAuxilioHospedaje = new System.Windows.Forms.CheckBox();
            this.lblReqAuxilioHospedaje = new System.Windows.Forms.Label();
            this.txtAuxilioHospedajePago = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // ddlEmpleados
            // 
            this.ddlEmpleados.Location = new System.Drawing.Point(10, 32);
            this.ddlEmpleados.Size = new System.Drawing.Size(200, 23);
            this.ddlEmpleados.Name = "ddlEmpleados";
            this.ddlEmpleados.TabIndex = 0;
            this.ddlEmpleados.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlEmpleados.FormattingEnabled = true;
            this.ddlEmpleados.DisplayMember = "NombreCompleto";
            this.ddlEmpleados.ValueMember = "Id";
            // 
            // btnBuscarEmpleado
            // 
            this.btnBuscarEmpleado.Location = new System.Drawing.Point(220, 32);
            this.btnBuscarEmpleado.Size = new System.Drawing.Size(200, 23);
            this.btnBuscarEmpleado.Name = "btnBuscarEmpleado";
            this.btnBuscarEmpleado.TabIndex = 1;
            this.btnBuscarEmpleado.Text = "Buscar Empleado";
            this.btnBuscarEmpleado.UseVisualStyleBackColor = true;
            this.btnBuscarEmpleado.Click += new System.EventHandler(this.btnBuscarEmpleado_Click);
            // 
            // txtNumero
            // 
            this.txtNumero.Location = new System.Drawing.Point(430, 32);
            this.txtNumero.Size = new System.Drawing.Size(200, 23);
            this.txtNumero.Name = "txtNumero";
            this.txtNumero.TabIndex = 2;
            // 
            // txtSalarioBasico
            // 
            this.txtSalarioBasico.Location = new System.Drawing.Point(640, 32);
            this.txtSalarioBasico.Size = new System.Drawing.Size(200, 23);
            this.txtSalarioBasico.Name = "txtSalarioBasico";
            this.txtSalarioBasico.TabIndex = 3;
            this.txtSalarioBasico.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtSalarioBasico.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // ddlTiposContrato
            // 
            this.ddlTiposContrato.Location = new System.Drawing.Point(850, 32);
            this.ddlTiposContrato.Size = new System.Drawing.Size(200, 23);
            this.ddlTiposContrato.Name = "ddlTiposContrato";
            this.ddlTiposContrato.TabIndex = 4;
            this.ddlTiposContrato.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlTiposContrato.FormattingEnabled = true;
            this.ddlTiposContrato.DisplayMember = "Valor";
            this.ddlTiposContrato.ValueMember = "Id";
            this.ddlTiposContrato.SelectionChangeCommitted += new System.EventHandler(this.ddlTiposContrato_SelectionChangeCommitted);
            // 
            // ddlMediosPago
            // 
            this.ddlMediosPago.Location = new System.Drawing.Point(10, 60);
            this.ddlMediosPago.Size = new System.Drawing.Size(200, 23);
            this.ddlMediosPago.Name = "ddlMediosPago";
            this.ddlMediosPago.TabIndex = 5;
            this.ddlMediosPago.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlMediosPago.FormattingEnabled = true;
            this.ddlMediosPago.DisplayMember = "Valor";
            this.ddlMediosPago.ValueMember = "Id";
            this.ddlMediosPago.SelectionChangeCommitted += new System.EventHandler(this.ddlMediosPago_SelectionChangeCommitted);
            // 
            // btnGuardar
            // 
            this.btnGuardar.Location = new System.Drawing.Point(220, 60);
            this.btnGuardar.Size = new System.Drawing.Size(200, 23);
            this.btnGuardar.Name = "btnGuardar";
            this.btnGuardar.TabIndex = 6;
            this.btnGuardar.Text = "Guardar";
            this.btnGuardar.UseVisualStyleBackColor = true;
            this.btnGuardar.Click += new System.EventHandler(this.btnGuardar_Click);
            // 
            // txtPagoPension
            // 
            this.txtPagoPension.Location = new System.Drawing.Point(430, 60);
            this.txtPagoPension.Size = new System.Drawing.Size(200, 23);
            this.txtPagoPension.Name = "txtPagoPension";
            this.txtPagoPension.TabIndex = 7;
            this.txtPagoPension.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtPagoPension.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // txtPagoSalud
            // 
            this.txtPagoSalud.Location = new System.Drawing.Point(640, 60);
            this.txtPagoSalud.Size = new System.Drawing.Size(200, 23);
            this.txtPagoSalud.Name = "txtPagoSalud";
            this.txtPagoSalud.TabIndex = 8;
            this.txtPagoSalud.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtPagoSalud.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // txtTotalDocumento
            // 
            this.txtTotalDocumento.Location = new System.Drawing.Point(850, 60);
            this.txtTotalDocumento.Size = new System.Drawing.Size(200, 23);
            this.txtTotalDocumento.Name = "txtTotalDocumento";
            this.txtTotalDocumento.TabIndex = 9;
            // 
            // txtTotalDeducido
            // 
            this.txtTotalDeducido.Location = new System.Drawing.Point(10, 88);
            this.txtTotalDeducido.Size = new System.Drawing.Size(200, 23);
            this.txtTotalDeducido.Name = "txtTotalDeducido";
            this.txtTotalDeducido.TabIndex = 10;
            // 
            // txtTotalDevengado
            // 
            this.txtTotalDevengado.Location = new System.Drawing.Point(220, 88);
            this.txtTotalDevengado.Size = new System.Drawing.Size(200, 23);
            this.txtTotalDevengado.Name = "txtTotalDevengado";
            this.txtTotalDevengado.TabIndex = 11;
            // 
            // txtDiasTrabajados
            // 
            this.txtDiasTrabajados.Location = new System.Drawing.Point(430, 88);
            this.txtDiasTrabajados.Size = new System.Drawing.Size(200, 23);
            this.txtDiasTrabajados.Name = "txtDiasTrabajados";
            this.txtDiasTrabajados.TabIndex = 12;
            this.txtDiasTrabajados.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtDiasTrabajados.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // ddlMeses
            // 
            this.ddlMeses.Location = new System.Drawing.Point(640, 88);
            this.ddlMeses.Size = new System.Drawing.Size(200, 23);
            this.ddlMeses.Name = "ddlMeses";
            this.ddlMeses.TabIndex = 13;
            this.ddlMeses.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlMeses.FormattingEnabled = true;
            this.ddlMeses.DisplayMember = "Mes";
            this.ddlMeses.ValueMember = "Id";
            this.ddlMeses.SelectionChangeCommitted += new System.EventHandler(this.ddlMeses_SelectionChangeCommitted);
            // 
            // ddlAnhos
            // 
            this.ddlAnhos.Location = new System.Drawing.Point(850, 88);
            this.ddlAnhos.Size = new System.Drawing.Size(200, 23);
            this.ddlAnhos.Name = "ddlAnhos";
            this.ddlAnhos.TabIndex = 14;
            this.ddlAnhos.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlAnhos.FormattingEnabled = true;
            this.ddlAnhos.DisplayMember = "Anho";
            this.ddlAnhos.ValueMember = "Id";
            this.ddlAnhos.SelectionChangeCommitted += new System.EventHandler(this.ddlAnhos_SelectionChangeCommitted);
            // 
            // lblReqNumeroCuentaBanco
            // 
            this.lblReqNumeroCuentaBanco.Location = new System.Drawing.Point(10, 116);
            this.lblReqNumeroCuentaBanco.Size = new System.Drawing.Size(200, 23);
            this.lblReqNumeroCuentaBanco.Name = "lblReqNumeroCuentaBanco";
            this.lblReqNumeroCuentaBanco.TabIndex = 15;
            this.lblReqNumeroCuentaBanco.Text = "Req Numero Cuenta Banco";
            // 
            // txtNumeroCuentaBanco
            // 
            this.txtNumeroCuentaBanco.Location = new System.Drawing.Point(220, 116);
            this.txtNumeroCuentaBanco.Size = new System.Drawing.Size(200, 23);
            this.txtNumeroCuentaBanco.Name = "txtNumeroCuentaBanco";
            this.txtNumeroCuentaBanco.TabIndex = 16;
            this.txtNumeroCuentaBanco.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // lblReqBanco
            // 
            this.lblReqBanco.Location = new System.Drawing.Point(430, 116);
            this.lblReqBanco.Size = new System.Drawing.Size(200, 23);
            this.lblReqBanco.Name = "lblReqBanco";
            this.lblReqBanco.TabIndex = 17;
            this.lblReqBanco.Text = "Req Banco";
            // 
            // txtBanco
            // 
            this.txtBanco.Location = new System.Drawing.Point(640, 116);
            this.txtBanco.Size = new System.Drawing.Size(200, 23);
            this.txtBanco.Name = "txtBanco";
            this.txtBanco.TabIndex = 18;
            this.txtBanco.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // lblReqTiposCuentaBanco
            // 
            this.lblReqTiposCuentaBanco.Location = new System.Drawing.Point(850, 116);
            this.lblReqTiposCuentaBanco.Size = new System.Drawing.Size(200, 23);
            this.lblReqTiposCuentaBanco.Name = "lblReqTiposCuentaBanco";
            this.lblReqTiposCuentaBanco.TabIndex = 19;
            this.lblReqTiposCuentaBanco.Text = "Req Tipos Cuenta Banco";
            // 
            // ddlTiposCuentaBanco
            // 
            this.ddlTiposCuentaBanco.Location = new System.Drawing.Point(10, 144);
            this.ddlTiposCuentaBanco.Size = new System.Drawing.Size(200, 23);
            this.ddlTiposCuentaBanco.Name = "ddlTiposCuentaBanco";
            this.ddlTiposCuentaBanco.TabIndex = 20;
            this.ddlTiposCuentaBanco.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlTiposCuentaBanco.FormattingEnabled = true;
            this.ddlTiposCuentaBanco.DisplayMember = "Valor";
            this.ddlTiposCuentaBanco.ValueMember = "Id";
            this.ddlTiposCuentaBanco.SelectionChangeCommitted += new System.EventHandler(this.ddlTiposCuentaBanco_SelectionChangeCommitted);
            // 
            // lblReqDiasCalculoPrima
            // 
            this.lblReqDiasCalculoPrima.Location = new System.Drawing.Point(220, 144);
            this.lblReqDiasCalculoPrima.Size = new System.Drawing.Size(200, 23);
            this.lblReqDiasCalculoPrima.Name = "lblReqDiasCalculoPrima";
            this.lblReqDiasCalculoPrima.TabIndex = 21;
            this.lblReqDiasCalculoPrima.Text = "Req Dias Calculo Prima";
            // 
            // lblReqAuxilioTransporte
            // 
            this.lblReqAuxilioTransporte.Location = new System.Drawing.Point(430, 144);
            this.lblReqAuxilioTransporte.Size = new System.Drawing.Size(200, 23);
            this.lblReqAuxilioTransporte.Name = "lblReqAuxilioTransporte";
            this.lblReqAuxilioTransporte.TabIndex = 22;
            this.lblReqAuxilioTransporte.Text = "Req Auxilio Transporte";
            // 
            // txtDiasCalculoPrima
            // 
            this.txtDiasCalculoPrima.Location = new System.Drawing.Point(640, 144);
            this.txtDiasCalculoPrima.Size = new System.Drawing.Size(200, 23);
            this.txtDiasCalculoPrima.Name = "txtDiasCalculoPrima";
            this.txtDiasCalculoPrima.TabIndex = 23;
            this.txtDiasCalculoPrima.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtDiasCalculoPrima.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // txtSalarioPeriodo
            // 
            this.txtSalarioPeriodo.Location = new System.Drawing.Point(850, 144);
            this.txtSalarioPeriodo.Size = new System.Drawing.Size(200, 23);
            this.txtSalarioPeriodo.Name = "txtSalarioPeriodo";
            this.txtSalarioPeriodo.TabIndex = 24;
            this.txtSalarioPeriodo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtSalarioPeriodo.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // txtAuxilioTransporte
            // 
            this.txtAuxilioTransporte.Location = new System.Drawing.Point(10, 172);
            this.txtAuxilioTransporte.Size = new System.Drawing.Size(200, 23);
            this.txtAuxilioTransporte.Name = "txtAuxilioTransporte";
            this.txtAuxilioTransporte.TabIndex = 25;
            this.txtAuxilioTransporte.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtAuxilioTransporte.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // lblReqPagoPrima
            // 
            this.lblReqPagoPrima.Location = new System.Drawing.Point(220, 172);
            this.lblReqPagoPrima.Size = new System.Drawing.Size(200, 23);
            this.lblReqPagoPrima.Name = "lblReqPagoPrima";
            this.lblReqPagoPrima.TabIndex = 26;
            this.lblReqPagoPrima.Text = "Req Pago Prima";
            // 
            // txtPagoPrima
            // 
            this.txtPagoPrima.Location = new System.Drawing.Point(430, 172);
            this.txtPagoPrima.Size = new System.Drawing.Size(200, 23);
            this.txtPagoPrima.Name = "txtPagoPrima";
            this.txtPagoPrima.TabIndex = 27;
            this.txtPagoPrima.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtPagoPrima.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // chkPrima
            // 
            this.chkPrima.Location = new System.Drawing.Point(640, 172);
            this.chkPrima.Size = new System.Drawing.Size(200, 23);
            this.chkPrima.Name = "chkPrima";
            this.chkPrima.TabIndex = 28;
            this.chkPrima.Text = "Prima";
            this.chkPrima.CheckedChanged += new System.EventHandler(this.chkPrima_CheckedChanged);
            this.chkPrima.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // txtPorcentajePension
            // 
            this.txtPorcentajePension.Location = new System.Drawing.Point(850, 172);
            this.txtPorcentajePension.Size = new System.Drawing.Size(200, 23);
            this.txtPorcentajePension.Name = "txtPorcentajePension";
            this.txtPorcentajePension.TabIndex = 29;
            this.txtPorcentajePension.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtPorcentajePension.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // txtPorcentajeSalud
            // 
            this.txtPorcentajeSalud.Location = new System.Drawing.Point(10, 200);
            this.txtPorcentajeSalud.Size = new System.Drawing.Size(200, 23);
            this.txtPorcentajeSalud.Name = "txtPorcentajeSalud";
            this.txtPorcentajeSalud.TabIndex = 30;
            this.txtPorcentajeSalud.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtPorcentajeSalud.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // chkAuxilioTransporte
            // 
            this.chkAuxilioTransporte.Location = new System.Drawing.Point(220, 200);
            this.chkAuxilioTransporte.Size = new System.Drawing.Size(200, 23);
            this.chkAuxilioTransporte.Name = "chkAuxilioTransporte";
            this.chkAuxilioTransporte.TabIndex = 31;
            this.chkAuxilioTransporte.Text = "Auxilio Transporte";
            this.chkAuxilioTransporte.CheckedChanged += new System.EventHandler(this.chkAuxilioTransporte_CheckedChanged);
            this.chkAuxilioTransporte.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // btnHistorialNominasElectronicas
            // 
            this.btnHistorialNominasElectronicas.Location = new System.Drawing.Point(430, 200);
            this.btnHistorialNominasElectronicas.Size = new System.Drawing.Size(200, 23);
            this.btnHistorialNominasElectronicas.Name = "btnHistorialNominasElectronicas";
            this.btnHistorialNominasElectronicas.TabIndex = 32;
            this.btnHistorialNominasElectronicas.Text = "Historial Nominas Electronicas";
            this.btnHistorialNominasElectronicas.UseVisualStyleBackColor = true;
            this.btnHistorialNominasElectronicas.Click += new System.EventHandler(this.btnHistorialNominasElectronicas_Click);
            // 
            // lblReqPagoVacacionesValorPagado
            // 
            this.lblReqPagoVacacionesValorPagado.Location = new System.Drawing.Point(640, 200);
            this.lblReqPagoVacacionesValorPagado.Size = new System.Drawing.Size(200, 23);
            this.lblReqPagoVacacionesValorPagado.Name = "lblReqPagoVacacionesValorPagado";
            this.lblReqPagoVacacionesValorPagado.TabIndex = 33;
            this.lblReqPagoVacacionesValorPagado.Text = "Req Pago Vacaciones Valor Pagado";
            // 
            // txtVacacionesCompensadasPago
            // 
            this.txtVacacionesCompensadasPago.Location = new System.Drawing.Point(850, 200);
            this.txtVacacionesCompensadasPago.Size = new System.Drawing.Size(200, 23);
            this.txtVacacionesCompensadasPago.Name = "txtVacacionesCompensadasPago";
            this.txtVacacionesCompensadasPago.TabIndex = 34;
            this.txtVacacionesCompensadasPago.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtVacacionesCompensadasPago.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // chkVacacionesCompensadas
            // 
            this.chkVacacionesCompensadas.Location = new System.Drawing.Point(10, 228);
            this.chkVacacionesCompensadas.Size = new System.Drawing.Size(200, 23);
            this.chkVacacionesCompensadas.Name = "chkVacacionesCompensadas";
            this.chkVacacionesCompensadas.TabIndex = 35;
            this.chkVacacionesCompensadas.Text = "Vacaciones Compensadas";
            this.chkVacacionesCompensadas.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.chkVacacionesCompensadas.CheckedChanged += new System.EventHandler(this.chkVacacionesPagadas_CheckedChanged);
            // 
            // lblReqVacacionesDiasPagados
            // 
            this.lblReqVacacionesDiasPagados.Location = new System.Drawing.Point(220, 228);
            this.lblReqVacacionesDiasPagados.Size = new System.Drawing.Size(200, 23);
            this.lblReqVacacionesDiasPagados.Name = "lblReqVacacionesDiasPagados";
            this.lblReqVacacionesDiasPagados.TabIndex = 36;
            this.lblReqVacacionesDiasPagados.Text = "Req Vacaciones Dias Pagados";
            // 
            // txtVacacionesCompensadasCantidadDias
            // 
            this.txtVacacionesCompensadasCantidadDias.Location = new System.Drawing.Point(430, 228);
            this.txtVacacionesCompensadasCantidadDias.Size = new System.Drawing.Size(200, 23);
            this.txtVacacionesCompensadasCantidadDias.Name = "txtVacacionesCompensadasCantidadDias";
            this.txtVacacionesCompensadasCantidadDias.TabIndex = 37;
            this.txtVacacionesCompensadasCantidadDias.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtVacacionesCompensadasCantidadDias.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // lblReqPagoVacacionesValorTomado
            // 
            this.lblReqPagoVacacionesValorTomado.Location = new System.Drawing.Point(640, 228);
            this.lblReqPagoVacacionesValorTomado.Size = new System.Drawing.Size(200, 23);
            this.lblReqPagoVacacionesValorTomado.Name = "lblReqPagoVacacionesValorTomado";
            this.lblReqPagoVacacionesValorTomado.TabIndex = 38;
            this.lblReqPagoVacacionesValorTomado.Text = "Req Pago Vacaciones Valor Tomado";
            // 
            // txtVacacionesComunesPago
            // 
            this.txtVacacionesComunesPago.Location = new System.Drawing.Point(850, 228);
            this.txtVacacionesComunesPago.Size = new System.Drawing.Size(200, 23);
            this.txtVacacionesComunesPago.Name = "txtVacacionesComunesPago";
            this.txtVacacionesComunesPago.TabIndex = 39;
            this.txtVacacionesComunesPago.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtVacacionesComunesPago.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // chkVacacionesComunes
            // 
            this.chkVacacionesComunes.Location = new System.Drawing.Point(10, 256);
            this.chkVacacionesComunes.Size = new System.Drawing.Size(200, 23);
            this.chkVacacionesComunes.Name = "chkVacacionesComunes";
            this.chkVacacionesComunes.TabIndex = 40;
            this.chkVacacionesComunes.Text = "Vacaciones Comunes";
            this.chkVacacionesComunes.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.chkVacacionesComunes.CheckedChanged += new System.EventHandler(this.chkVacacionesTomadas_CheckedChanged);
            // 
            // lblReqVacacionesDiasTomados
            // 
            this.lblReqVacacionesDiasTomados.Location = new System.Drawing.Point(220, 256);
            this.lblReqVacacionesDiasTomados.Size = new System.Drawing.Size(200, 23);
            this.lblReqVacacionesDiasTomados.Name = "lblReqVacacionesDiasTomados";
            this.lblReqVacacionesDiasTomados.TabIndex = 41;
            this.lblReqVacacionesDiasTomados.Text = "Req Vacaciones Dias Tomados";
            // 
            // txtVacacionesComunesCantidadDias
            // 
            this.txtVacacionesComunesCantidadDias.Location = new System.Drawing.Point(430, 256);
            this.txtVacacionesComunesCantidadDias.Size = new System.Drawing.Size(200, 23);
            this.txtVacacionesComunesCantidadDias.Name = "txtVacacionesComunesCantidadDias";
            this.txtVacacionesComunesCantidadDias.TabIndex = 42;
            this.txtVacacionesComunesCantidadDias.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtVacacionesComunesCantidadDias.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // lblReqPagoInteresCesantias
            // 
            this.lblReqPagoInteresCesantias.Location = new System.Drawing.Point(640, 256);
            this.lblReqPagoInteresCesantias.Size = new System.Drawing.Size(200, 23);
            this.lblReqPagoInteresCesantias.Name = "lblReqPagoInteresCesantias";
            this.lblReqPagoInteresCesantias.TabIndex = 43;
            this.lblReqPagoInteresCesantias.Text = "Req Pago Interes Cesantias";
            // 
            // txtPagoInteresCesantias
            // 
            this.txtPagoInteresCesantias.Location = new System.Drawing.Point(850, 256);
            this.txtPagoInteresCesantias.Size = new System.Drawing.Size(200, 23);
            this.txtPagoInteresCesantias.Name = "txtPagoInteresCesantias";
            this.txtPagoInteresCesantias.TabIndex = 44;
            this.txtPagoInteresCesantias.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtPagoInteresCesantias.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // lblReqPorcentajeInteresCesantias
            // 
            this.lblReqPorcentajeInteresCesantias.Location = new System.Drawing.Point(10, 284);
            this.lblReqPorcentajeInteresCesantias.Size = new System.Drawing.Size(200, 23);
            this.lblReqPorcentajeInteresCesantias.Name = "lblReqPorcentajeInteresCesantias";
            this.lblReqPorcentajeInteresCesantias.TabIndex = 45;
            this.lblReqPorcentajeInteresCesantias.Text = "Req Porcentaje Interes Cesantias";
            // 
            // txtPorcentajeInteresCesantias
            // 
            this.txtPorcentajeInteresCesantias.Location = new System.Drawing.Point(220, 284);
            this.txtPorcentajeInteresCesantias.Size = new System.Drawing.Size(200, 23);
            this.txtPorcentajeInteresCesantias.Name = "txtPorcentajeInteresCesantias";
            this.txtPorcentajeInteresCesantias.TabIndex = 46;
            this.txtPorcentajeInteresCesantias.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtPorcentajeInteresCesantias.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // chkCesantias
            // 
            this.chkCesantias.Location = new System.Drawing.Point(430, 284);
            this.chkCesantias.Size = new System.Drawing.Size(200, 23);
            this.chkCesantias.Name = "chkCesantias";
            this.chkCesantias.TabIndex = 47;
            this.chkCesantias.Text = "Cesantias";
            this.chkCesantias.CheckedChanged += new System.EventHandler(this.chkCesantias_CheckedChanged);
            this.chkCesantias.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // lblReqPagoCesantias
            // 
            this.lblReqPagoCesantias.Location = new System.Drawing.Point(640, 284);
            this.lblReqPagoCesantias.Size = new System.Drawing.Size(200, 23);
            this.lblReqPagoCesantias.Name = "lblReqPagoCesantias";
            this.lblReqPagoCesantias.TabIndex = 48;
            this.lblReqPagoCesantias.Text = "Req Pago Cesantias";
            // 
            // txtPagoCesantias
            // 
            this.txtPagoCesantias.Location = new System.Drawing.Point(850, 284);
            this.txtPagoCesantias.Size = new System.Drawing.Size(200, 23);
            this.txtPagoCesantias.Name = "txtPagoCesantias";
            this.txtPagoCesantias.TabIndex = 49;
            this.txtPagoCesantias.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtPagoCesantias.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // chkBonificacionNoSalarial
            // 
            this.chkBonificacionNoSalarial.Location = new System.Drawing.Point(10, 312);
            this.chkBonificacionNoSalarial.Size = new System.Drawing.Size(200, 23);
            this.chkBonificacionNoSalarial.Name = "chkBonificacionNoSalarial";
            this.chkBonificacionNoSalarial.TabIndex = 50;
            this.chkBonificacionNoSalarial.Text = "Bonificacion No Salarial";
            this.chkBonificacionNoSalarial.CheckedChanged += new System.EventHandler(this.chkBonificacionNoSalarial_CheckedChanged);
            this.chkBonificacionNoSalarial.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // lblReqBonificacionNoSalarial
            // 
            this.lblReqBonificacionNoSalarial.Location = new System.Drawing.Point(220, 312);
            this.lblReqBonificacionNoSalarial.Size = new System.Drawing.Size(200, 23);
            this.lblReqBonificacionNoSalarial.Name = "lblReqBonificacionNoSalarial";
            this.lblReqBonificacionNoSalarial.TabIndex = 51;
            this.lblReqBonificacionNoSalarial.Text = "Req Bonificacion No Salarial";
            // 
            // txtBonificacionPagoNoSalarial
            // 
            this.txtBonificacionPagoNoSalarial.Location = new System.Drawing.Point(430, 312);
            this.txtBonificacionPagoNoSalarial.Size = new System.Drawing.Size(200, 23);
            this.txtBonificacionPagoNoSalarial.Name = "txtBonificacionPagoNoSalarial";
            this.txtBonificacionPagoNoSalarial.TabIndex = 52;
            this.txtBonificacionPagoNoSalarial.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtBonificacionPagoNoSalarial.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // chkAuxilioAlimentacion
            // 
            this.chkAuxilioAlimentacion.Location = new System.Drawing.Point(640, 312);
            this.chkAuxilioAlimentacion.Size = new System.Drawing.Size(200, 23);
            this.chkAuxilioAlimentacion.Name = "chkAuxilioAlimentacion";
            this.chkAuxilioAlimentacion.TabIndex = 53;
            this.chkAuxilioAlimentacion.Text = "Auxilio Alimentacion";
            this.chkAuxilioAlimentacion.CheckedChanged += new System.EventHandler(this.chkAuxilioAlimentacion_CheckedChanged);
            this.chkAuxilioAlimentacion.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // lblReqAuxilioAlimentacion
            // 
            this.lblReqAuxilioAlimentacion.Location = new System.Drawing.Point(850, 312);
            this.lblReqAuxilioAlimentacion.Size = new System.Drawing.Size(200, 23);
            this.lblReqAuxilioAlimentacion.Name = "lblReqAuxilioAlimentacion";
            this.lblReqAuxilioAlimentacion.TabIndex = 54;
            this.lblReqAuxilioAlimentacion.Text = "Req Auxilio Alimentacion";
            // 
            // txtAuxilioAlimentacionPago
            // 
            this.txtAuxilioAlimentacionPago.Location = new System.Drawing.Point(10, 340);
            this.txtAuxilioAlimentacionPago.Size = new System.Drawing.Size(200, 23);
            this.txtAuxilioAlimentacionPago.Name = "txtAuxilioAlimentacionPago";
            this.txtAuxilioAlimentacionPago.TabIndex = 55;
            this.txtAuxilioAlimentacionPago.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtAuxilioAlimentacionPago.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // chkAuxilioHospedaje
            // 
            this.chkAuxilioHospedaje.Location = new System.Drawing.Point(220, 340);
            this.chkAuxilioHospedaje.Size = new System.Drawing.Size(200, 23);
            this.chkAuxilioHospedaje.Name = "chkAuxilioHospedaje";
            this.chkAuxilioHospedaje.TabIndex = 56;
            this.chkAuxilioHospedaje.Text = "Auxilio Hospedaje";
            this.chkAuxilioHospedaje.CheckedChanged += new System.EventHandler(this.chkAuxilioHospedaje_CheckedChanged);
            this.chkAuxilioHospedaje.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // lblReqAuxilioHospedaje
            // 
            this.lblReqAuxilioHospedaje.Location = new System.Drawing.Point(430, 340);
            this.lblReqAuxilioHospedaje.Size = new System.Drawing.Size(200, 23);
            this.lblReqAuxilioHospedaje.Name = "lblReqAuxilioHospedaje";
            this.lblReqAuxilioHospedaje.TabIndex = 57;
            this.lblReqAuxilioHospedaje.Text = "Req Auxilio Hospedaje";
            // 
            // txtAuxilioHospedajePago
            // 
            this.txtAuxilioHospedajePago.Location = new System.Drawing.Point(640, 340);
            this.txtAuxilioHospedajePago.Size = new System.Drawing.Size(200, 23);
            this.txtAuxilioHospedajePago.Name = "txtAuxilioHospedajePago";
            this.txtAuxilioHospedajePago.TabIndex = 58;
            this.txtAuxilioHospedajePago.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtAuxilioHospedajePago.Validated += new System.EventHandler(this.txtTodos_Validated);
            // 
            // IngresarNomina
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(1060, 378);
            this.Controls.Add(this.ddlEmpleados);
            this.Controls.Add(this.btnBuscarEmpleado);
            this.Controls.Add(this.txtNumero);
            this.Controls.Add(this.txtSalarioBasico);
            this.Controls.Add(this.ddlTiposContrato);
            this.Controls.Add(this.ddlMediosPago);
            this.Controls.Add(this.btnGuardar);
            this.Controls.Add(this.txtPagoPension);
            this.Controls.Add(this.txtPagoSalud);
            this.Controls.Add(this.txtTotalDocumento);
            this.Controls.Add(this.txtTotalDeducido);
            this.Controls.Add(this.txtTotalDevengado);
            this.Controls.Add(this.txtDiasTrabajados);
            this.Controls.Add(this.ddlMeses);
            this.Controls.Add(this.ddlAnhos);
            this.Controls.Add(this.lblReqNumeroCuentaBanco);
            this.Controls.Add(this.txtNumeroCuentaBanco);
            this.Controls.Add(this.lblReqBanco);
            this.Controls.Add(this.txtBanco);
            this.Controls.Add(this.lblReqTiposCuentaBanco);
            this.Controls.Add(this.ddlTiposCuentaBanco);
            this.Controls.Add(this.lblReqDiasCalculoPrima);
            this.Controls.Add(this.lblReqAuxilioTransporte);
            this.Controls.Add(this.txtDiasCalculoPrima);
            this.Controls.Add(this.txtSalarioPeriodo);
            this.Controls.Add(this.txtAuxilioTransporte);
            this.Controls.Add(this.lblReqPagoPrima);
            this.Controls.Add(this.txtPagoPrima);
            this.Controls.Add(this.chkPrima);
            this.Controls.Add(this.txtPorcentajePension);
            this.Controls.Add(this.txtPorcentajeSalud);
            this.Controls.Add(this.chkAuxilioTransporte);
            this.Controls.Add(this.btnHistorialNominasElectronicas);
            this.Controls.Add(this.lblReqPagoVacacionesValorPagado);
            this.Controls.Add(this.txtVacacionesCompensadasPago);
            this.Controls.Add(this.chkVacacionesCompensadas);
            this.Controls.Add(this.lblReqVacacionesDiasPagados);
            this.Controls.Add(this.txtVacacionesCompensadasCantidadDias);
            this.Controls.Add(this.lblReqPagoVacacionesValorTomado);
            this.Controls.Add(this.txtVacacionesComunesPago);
            this.Controls.Add(this.chkVacacionesComunes);
            this.Controls.Add(this.lblReqVacacionesDiasTomados);
            this.Controls.Add(this.txtVacacionesComunesCantidadDias);
            this.Controls.Add(this.lblReqPagoInteresCesantias);
            this.Controls.Add(this.txtPagoInteresCesantias);
            this.Controls.Add(this.lblReqPorcentajeInteresCesantias);
            this.Controls.Add(this.txtPorcentajeInteresCesantias);
            this.Controls.Add(this.chkCesantias);
            this.Controls.Add(this.lblReqPagoCesantias);
            this.Controls.Add(this.txtPagoCesantias);
            this.Controls.Add(this.chkBonificacionNoSalarial);
            this.Controls.Add(this.lblReqBonificacionNoSalarial);
            this.Controls.Add(this.txtBonificacionPagoNoSalarial);
            this.Controls.Add(this.chkAuxilioAlimentacion);
            this.Controls.Add(this.lblReqAuxilioAlimentacion);
            this.Controls.Add(this.txtAuxilioAlimentacionPago);
            this.Controls.Add(this.chkAuxilioHospedaje);
            this.Controls.Add(this.lblReqAuxilioHospedaje);
            this.Controls.Add(this.txtAuxilioHospedajePago);
            this.KeyPreview = true;
            this.Name = "IngresarNomina";
            this.Text = "Ingresar Nómina";
            this.Load += new System.EventHandler(this.IngresarNomina_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.IngresarNomina_KeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
