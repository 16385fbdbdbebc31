namespace FacturacionWindows
{
    partial class ReportarCaja
    {
        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.grvAbonosApartados = new System.Windows.Forms.DataGridView();
            this.grvFacturasVentaCredito = new System.Windows.Forms.DataGridView();
            this.grvFacturasVentaContado = new System.Windows.Forms.DataGridView();
            this.btnReportarCaja = new System.Windows.Forms.Button();
            this.lblTotalFacturasVentaContado = new System.Windows.Forms.Label();
            this.lblTotalAbonosFacturasVentaCredito = new System.Windows.Forms.Label();
            this.lblTotalVales = new System.Windows.Forms.Label();
            this.lblTotalAbonosApartados = new System.Windows.Forms.Label();
            this.lsbResolucionesFacturasVenta = new System.Windows.Forms.ListBox();
            this.grvVales = new System.Windows.Forms.DataGridView();
            this.grvOtrosIngresos = new System.Windows.Forms.DataGridView();
            this.lblTotalNotasCreditoDevoluciones = new System.Windows.Forms.Label();
            this.lblTotalAbonosFacturasCompraCredito = new System.Windows.Forms.Label();
            this.lblTotalFacturasCompraContado = new System.Windows.Forms.Label();
            this.grvNotasCreditoDevoluciones = new System.Windows.Forms.DataGridView();
            this.grvFacturasCompraCredito = new System.Windows.Forms.DataGridView();
            this.grvFacturasCompraContado = new System.Windows.Forms.DataGridView();
            this.gbResolucionesFacturasCompra = new System.Windows.Forms.GroupBox();
            this.lsbResolucionesFacturasCompra = new System.Windows.Forms.ListBox();
            this.lblTotalFacturasVentaContado2 = new System.Windows.Forms.Label();
            this.lblTotalOtrosIngresos2 = new System.Windows.Forms.Label();
            this.lblTotalVales2 = new System.Windows.Forms.Label();
            this.lblTotalAbonosApartados2 = new System.Windows.Forms.Label();
            this.lblTotalAbonosFacturasVentaCredito2 = new System.Windows.Forms.Label();
            this.lblTotalOtrosIngresos = new System.Windows.Forms.Label();
            this.lblTotalGastosXConcepto = new System.Windows.Forms.Label();
            this.grvGastosXConcepto = new System.Windows.Forms.DataGridView();
            this.lblTotalFacturasCompraContado2 = new System.Windows.Forms.Label();
            this.lblTotalGastosXConcepto2 = new System.Windows.Forms.Label();
            this.lblTotalNotasCreditoDevoluciones2 = new System.Windows.Forms.Label();
            this.lblTotalAbonosFacturasCompraCredito2 = new System.Windows.Forms.Label();
            this.lblTotalIngresos = new System.Windows.Forms.Label();
            this.lblTotalEnCaja = new System.Windows.Forms.Label();
            this.lblTotalEgresos = new System.Windows.Forms.Label();
            this.lblTotalSaldoInicial = new System.Windows.Forms.Label();
            this.btnImprimirCaja = new System.Windows.Forms.Button();
            this.rpvCaja = new Microsoft.Reporting.WinForms.ReportViewer();
            this.consultarReportesDatosBasicosTableAdapter = new FacturacionWindows.DataSetCajaTableAdapters.ConsultarReportesDatosBasicosTableAdapter();
            this.dataSetCaja = new FacturacionWindows.DataSetCaja();
            this.chkFacturasVentaContado = new System.Windows.Forms.CheckBox();
            this.chkAbonosFacturasVentaCredito = new System.Windows.Forms.CheckBox();
            this.chkAbonosApartados = new System.Windows.Forms.CheckBox();
            this.chkVales = new System.Windows.Forms.CheckBox();
            this.chkOtrosIngresos = new System.Windows.Forms.CheckBox();
            this.chkFacturasCompraContado = new System.Windows.Forms.CheckBox();
            this.chkGastosXConcepto = new System.Windows.Forms.CheckBox();
            this.chkNotasCreditoDevoluciones = new System.Windows.Forms.CheckBox();
            this.chkAbonosFacturasCompraCredito = new System.Windows.Forms.CheckBox();
            this.consultarFacturasVentaXFormaPagoExtractoContadoTableAdapter = new FacturacionWindows.DataSetCajaTableAdapters.ConsultarFacturasVentaXFormaPagoExtractoContadoTableAdapter();
            this.consultarFacturasVentaXFormaPagoExtractoCreditoTableAdapter = new FacturacionWindows.DataSetCajaTableAdapters.ConsultarFacturasVentaXFormaPagoExtractoCreditoTableAdapter();
            this.consultarApartadosExtractoTableAdapter = new FacturacionWindows.DataSetCajaTableAdapters.ConsultarApartadosExtractoTableAdapter();
            this.consultarValesExtractoTableAdapter = new FacturacionWindows.DataSetCajaTableAdapters.ConsultarValesExtractoTableAdapter();
            this.consultarCIOtrosIngresosXConceptoExtractoTableAdapter = new FacturacionWindows.DataSetCajaTableAdapters.ConsultarCIOtrosIngresosXConceptoExtractoTableAdapter();
            this.consultarFacturasCompraXFormaPagoExtractoContadoTableAdapter = new FacturacionWindows.DataSetCajaTableAdapters.ConsultarFacturasCompraXFormaPagoExtractoContadoTableAdapter();
            this.consultarFacturasCompraXFormaPagoExtractoCreditoTableAdapter = new FacturacionWindows.DataSetCajaTableAdapters.ConsultarFacturasCompraXFormaPagoExtractoCreditoTableAdapter();
            this.consultarCEDevolucionesExtractoTableAdapter = new FacturacionWindows.DataSetCajaTableAdapters.ConsultarCEDevolucionesExtractoTableAdapter();
            this.consultarCEGastosXConceptoExtractoTableAdapter = new FacturacionWindows.DataSetCajaTableAdapters.ConsultarCEGastosXConceptoExtractoTableAdapter();
            this.btnLimpiarResoluciones = new System.Windows.Forms.Button();
            this.btnTodasResoluciones = new System.Windows.Forms.Button();
            this.lblTotalIngresosMenosEgresos = new System.Windows.Forms.Label();
            this.txtFechaFinal = new System.Windows.Forms.DateTimePicker();
            this.txtFechaInicial = new System.Windows.Forms.DateTimePicker();
            this.consultarCIXMedioPagoTableAdapter = new FacturacionWindows.DataSetCajaTableAdapters.ConsultarCIXMedioPagoTableAdapter();
            this.consultarFacturasVentaDetalleDescuentosTableAdapter = new FacturacionWindows.DataSetCajaTableAdapters.ConsultarFacturasVentaDetalleDescuentosTableAdapter();
            this.chkDescuentosVentas = new System.Windows.Forms.CheckBox();
            this.chkMedioPagoVentas = new System.Windows.Forms.CheckBox();
            this.btnDesCheckearTodosExtractos = new System.Windows.Forms.Button();
            this.btnCheckearTodosExtractos = new System.Windows.Forms.Button();
            this.btnDesCheckearTodosUsuarios = new System.Windows.Forms.Button();
            this.lsbUsuarios = new System.Windows.Forms.ListBox();
            this.btnCheckearTodosUsuarios = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataSetCaja)).BeginInit();
            this.SuspendLayout();
            // 
            // grvAbonosApartados
            // 
            this.grvAbonosApartados.Location = new System.Drawing.Point(10, 254);
            this.grvAbonosApartados.Size = new System.Drawing.Size(1250, 150);
            this.grvAbonosApartados.Name = "grvAbonosApartados";
            this.grvAbonosApartados.TabIndex = 0;
            this.grvAbonosApartados.AllowUserToAddRows = false;
            // 
            // grvFacturasVentaCredito
            // 
            this.grvFacturasVentaCredito.Location = new System.Drawing.Point(10, 412);
            this.grvFacturasVentaCredito.Size = new System.Drawing.Size(1250, 150);
            this.grvFacturasVentaCredito.Name = "grvFacturasVentaCredito";
            this.grvFacturasVentaCredito.TabIndex = 1;
            this.grvFacturasVentaCredito.AllowUserToAddRows = false;
            // 
            // grvFacturasVentaContado
            // 
            this.grvFacturasVentaContado.Location = new System.Drawing.Point(10, 570);
            this.grvFacturasVentaContado.Size = new System.Drawing.Size(1250, 150);
            this.grvFacturasVentaContado.Name = "grvFacturasVentaContado";
            this.grvFacturasVentaContado.TabIndex = 2;
            this.grvFacturasVentaContado.AllowUserToAddRows = false;
            // 
            // btnReportarCaja
            // 
            this.btnReportarCaja.Location = new System.Drawing.Point(10, 30);
            this.btnReportarCaja.Size = new System.Drawing.Size(200, 23);
            this.btnReportarCaja.Name = "btnReportarCaja";
            this.btnReportarCaja.TabIndex = 3;
            this.btnReportarCaja.Text = "Reportar Caja";
            this.btnReportarCaja.Click += this.btnReportarCaja_Click;
            // 
            // lblTotalFacturasVentaContado
            // 
            this.lblTotalFacturasVentaContado.Location = new System.Drawing.Point(220, 30);
            this.lblTotalFacturasVentaContado.Size = new System.Drawing.Size(200, 23);
            this.lblTotalFacturasVentaContado.Name = "lblTotalFacturasVentaContado";
            this.lblTotalFacturasVentaContado.TabIndex = 4;
            // 
            // lblTotalAbonosFacturasVentaCredito
            // 
            this.lblTotalAbonosFacturasVentaCredito.Location = new System.Drawing.Point(430, 30);
            this.lblTotalAbonosFacturasVentaCredito.Size = new System.Drawing.Size(200, 23);
            this.lblTotalAbonosFacturasVentaCredito.Name = "lblTotalAbonosFacturasVentaCredito";
            this.lblTotalAbonosFacturasVentaCredito.TabIndex = 5;
            // 
            // lblTotalVales
            // 
            this.lblTotalVales.Location = new System.Drawing.Point(640, 30);
            this.lblTotalVales.Size = new System.Drawing.Size(200, 23);
            this.lblTotalVales.Name = "lblTotalVales";
            this.lblTotalVales.TabIndex = 6;
            // 
            // lblTotalAbonosApartados
            // 
            this.lblTotalAbonosApartados.Location = new System.Drawing.Point(850, 30);
            this.lblTotalAbonosApartados.Size = new System.Drawing.Size(200, 23);
            this.lblTotalAbonosApartados.Name = "lblTotalAbonosApartados";
            this.lblTotalAbonosApartados.TabIndex = 7;
            // 
            // lsbResolucionesFacturasVenta
            // 
            this.lsbResolucionesFacturasVenta.Location = new System.Drawing.Point(10, 728);
            this.lsbResolucionesFacturasVenta.Size = new System.Drawing.Size(200, 80);
            this.lsbResolucionesFacturasVenta.Name = "lsbResolucionesFacturasVenta";
            this.lsbResolucionesFacturasVenta.TabIndex = 8;
            this.lsbResolucionesFacturasVenta.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lsbResolucionesFacturasVenta.DisplayMember = "Resolucion";
            this.lsbResolucionesFacturasVenta.ValueMember = "Id";
            // 
            // grvVales
            // 
            this.grvVales.Location = new System.Drawing.Point(10, 816);
            this.grvVales.Size = new System.Drawing.Size(1250, 150);
            this.grvVales.Name = "grvVales";
            this.grvVales.TabIndex = 9;
            this.grvVales.AllowUserToAddRows = false;
            // 
            // grvOtrosIngresos
            // 
            this.grvOtrosIngresos.Location = new System.Drawing.Point(10, 974);
            this.grvOtrosIngresos.Size = new System.Drawing.Size(1250, 150);
            this.grvOtrosIngresos.Name = "grvOtrosIngresos";
            this.grvOtrosIngresos.TabIndex = 10;
            this.grvOtrosIngresos.AllowUserToAddRows = false;
            // 
            // lblTotalNotasCreditoDevoluciones
            // 
            this.lblTotalNotasCreditoDevoluciones.Location = new System.Drawing.Point(1060, 30);
            this.lblTotalNotasCreditoDevoluciones.Size = new System.Drawing.Size(200, 23);
            this.lblTotalNotasCreditoDevoluciones.Name = "lblTotalNotasCreditoDevoluciones";
            this.lblTotalNotasCreditoDevoluciones.TabIndex = 11;
            // 
            // lblTotalAbonosFacturasCompraCredito
            // 
            this.lblTotalAbonosFacturasCompraCredito.Location = new System.Drawing.Point(10, 58);
            this.lblTotalAbonosFacturasCompraCredito.Size = new System.Drawing.Size(200, 23);
            this.lblTotalAbonosFacturasCompraCredito.Name = "lblTotalAbonosFacturasCompraCredito";
            this.lblTotalAbonosFacturasCompraCredito.TabIndex = 12;
            // 
            // lblTotalFacturasCompraContado
            // 
            this.lblTotalFacturasCompraContado.Location = new System.Drawing.Point(220, 58);
            this.lblTotalFacturasCompraContado.Size = new System.Drawing.Size(200, 23);
            this.lblTotalFacturasCompraContado.Name = "lblTotalFacturasCompraContado";
            this.lblTotalFacturasCompraContado.TabIndex = 13;
            // 
            // grvNotasCreditoDevoluciones
            // 
            this.grvNotasCreditoDevoluciones.Location = new System.Drawing.Point(10, 1132);
            this.grvNotasCreditoDevoluciones.Size = new System.Drawing.Size(1250, 150);
            this.grvNotasCreditoDevoluciones.Name = "grvNotasCreditoDevoluciones";
            this.grvNotasCreditoDevoluciones.TabIndex = 14;
            this.grvNotasCreditoDevoluciones.AllowUserToAddRows = false;
            // 
            // grvFacturasCompraCredito
            // 
            this.grvFacturasCompraCredito.Location = new System.Drawing.Point(10, 1290);
            this.grvFacturasCompraCredito.Size = new System.Drawing.Size(1250, 150);
            this.grvFacturasCompraCredito.Name = "grvFacturasCompraCredito";
            this.grvFacturasCompraCredito.TabIndex = 15;
            this.grvFacturasCompraCredito.AllowUserToAddRows = false;
            // 
            // grvFacturasCompraContado
            // 
            this.grvFacturasCompraContado.Location = new System.Drawing.Point(10, 1448);
            this.grvFacturasCompraContado.Size = new System.Drawing.Size(1250, 150);
            this.grvFacturasCompraContado.Name = "grvFacturasCompraContado";
            this.grvFacturasCompraContado.TabIndex = 16;
            this.grvFacturasCompraContado.AllowUserToAddRows = false;
            // 
            // gbResolucionesFacturasCompra
            // 
            this.gbResolucionesFacturasCompra.Location = new System.Drawing.Point(10, 1606);
            this.gbResolucionesFacturasCompra.Size = new System.Drawing.Size(200, 80);
            this.gbResolucionesFacturasCompra.Name = "gbResolucionesFacturasCompra";
            this.gbResolucionesFacturasCompra.TabIndex = 17;
            this.gbResolucionesFacturasCompra.Text = "gb Resoluciones Facturas Compra";
            // 
            // lsbResolucionesFacturasCompra
            // 
            this.lsbResolucionesFacturasCompra.Location = new System.Drawing.Point(220, 1606);
            this.lsbResolucionesFacturasCompra.Size = new System.Drawing.Size(200, 80);
            this.lsbResolucionesFacturasCompra.Name = "lsbResolucionesFacturasCompra";
            this.lsbResolucionesFacturasCompra.TabIndex = 18;
            this.lsbResolucionesFacturasCompra.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lsbResolucionesFacturasCompra.DisplayMember = "Resolucion";
            this.lsbResolucionesFacturasCompra.ValueMember = "Id";
            // 
            // lblTotalFacturasVentaContado2
            // 
            this.lblTotalFacturasVentaContado2.Location = new System.Drawing.Point(430, 58);
            this.lblTotalFacturasVentaContado2.Size = new System.Drawing.Size(200, 23);
            this.lblTotalFacturasVentaContado2.Name = "lblTotalFacturasVentaContado2";
            this.lblTotalFacturasVentaContado2.TabIndex = 19;
            // 
            // lblTotalOtrosIngresos2
            // 
            this.lblTotalOtrosIngresos2.Location = new System.Drawing.Point(640, 58);
            this.lblTotalOtrosIngresos2.Size = new System.Drawing.Size(200, 23);
            this.lblTotalOtrosIngresos2.Name = "lblTotalOtrosIngresos2";
            this.lblTotalOtrosIngresos2.TabIndex = 20;
            // 
            // lblTotalVales2
            // 
            this.lblTotalVales2.Location = new System.Drawing.Point(850, 58);
            this.lblTotalVales2.Size = new System.Drawing.Size(200, 23);
            this.lblTotalVales2.Name = "lblTotalVales2";
            this.lblTotalVales2.TabIndex = 21;
            // 
            // lblTotalAbonosApartados2
            // 
            this.lblTotalAbonosApartados2.Location = new System.Drawing.Point(1060, 58);
            this.lblTotalAbonosApartados2.Size = new System.Drawing.Size(200, 23);
            this.lblTotalAbonosApartados2.Name = "lblTotalAbonosApartados2";
            this.lblTotalAbonosApartados2.TabIndex = 22;
            // 
            // lblTotalAbonosFacturasVentaCredito2
            // 
            this.lblTotalAbonosFacturasVentaCredito2.Location = new System.Drawing.Point(10, 86);
            this.lblTotalAbonosFacturasVentaCredito2.Size = new System.Drawing.Size(200, 23);
            this.lblTotalAbonosFacturasVentaCredito2.Name = "lblTotalAbonosFacturasVentaCredito2";
            this.lblTotalAbonosFacturasVentaCredito2.TabIndex = 23;
            // 
            // lblTotalOtrosIngresos
            // 
            this.lblTotalOtrosIngresos.Location = new System.Drawing.Point(220, 86);
            this.lblTotalOtrosIngresos.Size = new System.Drawing.Size(200, 23);
            this.lblTotalOtrosIngresos.Name = "lblTotalOtrosIngresos";
            this.lblTotalOtrosIngresos.TabIndex = 24;
            // 
            // lblTotalGastosXConcepto
            // 
            this.lblTotalGastosXConcepto.Location = new System.Drawing.Point(430, 86);
            this.lblTotalGastosXConcepto.Size = new System.Drawing.Size(200, 23);
            this.lblTotalGastosXConcepto.Name = "lblTotalGastosXConcepto";
            this.lblTotalGastosXConcepto.TabIndex = 25;
            // 
            // grvGastosXConcepto
            // 
            this.grvGastosXConcepto.Location = new System.Drawing.Point(10, 1694);
            this.grvGastosXConcepto.Size = new System.Drawing.Size(1250, 150);
            this.grvGastosXConcepto.Name = "grvGastosXConcepto";
            this.grvGastosXConcepto.TabIndex = 26;
            this.grvGastosXConcepto.AllowUserToAddRows = false;
            // 
            // lblTotalFacturasCompraContado2
            // 
            this.lblTotalFacturasCompraContado2.Location = new System.Drawing.Point(640, 86);
            this.lblTotalFacturasCompraContado2.Size = new System.Drawing.Size(200, 23);
            this.lblTotalFacturasCompraContado2.Name = "lblTotalFacturasCompraContado2";
            this.lblTotalFacturasCompraContado2.TabIndex = 27;
            // 
            // lblTotalGastosXConcepto2
            // 
            this.lblTotalGastosXConcepto2.Location = new System.Drawing.Point(850, 86);
            this.lblTotalGastosXConcepto2.Size = new System.Drawing.Size(200, 23);
            this.lblTotalGastosXConcepto2.Name = "lblTotalGastosXConcepto2";
            this.lblTotalGastosXConcepto2.TabIndex = 28;
            // 
            // lblTotalNotasCreditoDevoluciones2
            // 
            this.lblTotalNotasCreditoDevoluciones2.Location = new System.Drawing.Point(1060, 86);
            this.lblTotalNotasCreditoDevoluciones2.Size = new System.Drawing.Size(200, 23);
            this.lblTotalNotasCreditoDevoluciones2.Name = "lblTotalNotasCreditoDevoluciones2";
            this.lblTotalNotasCreditoDevoluciones2.TabIndex = 29;
            // 
            // lblTotalAbonosFacturasCompraCredito2
            // 
            this.lblTotalAbonosFacturasCompraCredito2.Location = new System.Drawing.Point(10, 114);
            this.lblTotalAbonosFacturasCompraCredito2.Size = new System.Drawing.Size(200, 23);
            this.lblTotalAbonosFacturasCompraCredito2.Name = "lblTotalAbonosFacturasCompraCredito2";
            this.lblTotalAbonosFacturasCompraCredito2.TabIndex = 30;
            // 
            // lblTotalIngresos
            // 
            this.lblTotalIngresos.Location = new System.Drawing.Point(220, 114);
            this.lblTotalIngresos.Size = new System.Drawing.Size(200, 23);
            this.lblTotalIngresos.Name = "lblTotalIngresos";
            this.lblTotalIngresos.TabIndex = 31;
            // 
            // lblTotalEnCaja
            // 
            this.lblTotalEnCaja.Location = new System.Drawing.Point(430, 114);
            this.lblTotalEnCaja.Size = new System.Drawing.Size(200, 23);
            this.lblTotalEnCaja.Name = "lblTotalEnCaja";
            this.lblTotalEnCaja.TabIndex = 32;
            // 
            // lblTotalEgresos
            // 
            this.lblTotalEgresos.Location = new System.Drawing.Point(640, 114);
            this.lblTotalEgresos.Size = new System.Drawing.Size(200, 23);
            this.lblTotalEgresos.Name = "lblTotalEgresos";
            this.lblTotalEgresos.TabIndex = 33;
            // 
            // lblTotalSaldoInicial
            // 
            this.lblTotalSaldoInicial.Location = new System.Drawing.Point(850, 114);
            this.lblTotalSaldoInicial.Size = new System.Drawing.Size(200, 23);
            this.lblTotalSaldoInicial.Name = "lblTotalSaldoInicial";
            this.lblTotalSaldoInicial.TabIndex = 34;
            // 
            // btnImprimirCaja
            // 
            this.btnImprimirCaja.Location = new System.Drawing.Point(1060, 114);
            this.btnImprimirCaja.Size = new System.Drawing.Size(200, 23);
            this.btnImprimirCaja.Name = "btnImprimirCaja";
            this.btnImprimirCaja.TabIndex = 35;
            this.btnImprimirCaja.Text = "Imprimir Caja";
            this.btnImprimirCaja.Click += this.btnImprimirCaja_Click;
            // 
            // rpvCaja
            // 
            this.rpvCaja.Location = new System.Drawing.Point(10, 1852);
            this.rpvCaja.Size = new System.Drawing.Size(400, 100);
            this.rpvCaja.Name = "rpvCaja";
            this.rpvCaja.TabIndex = 36;
            this.rpvCaja.RenderingComplete += this.rpvCaja_RenderingComplete;
            // 
            // consultarReportesDatosBasicosTableAdapter
            // 
            this.consultarReportesDatosBasicosTableAdapter.ClearBeforeFill = true;
            // 
            // dataSetCaja
            // 
            this.dataSetCaja.DataSetName = "DataSetCaja";
            // 
            // chkFacturasVentaContado
            // 
            this.chkFacturasVentaContado.Location = new System.Drawing.Point(10, 142);
            this.chkFacturasVentaContado.Size = new System.Drawing.Size(200, 23);
            this.chkFacturasVentaContado.Name = "chkFacturasVentaContado";
            this.chkFacturasVentaContado.TabIndex = 37;
            this.chkFacturasVentaContado.Text = "Facturas Venta Contado";
            // 
            // chkAbonosFacturasVentaCredito
            // 
            this.chkAbonosFacturasVentaCredito.Location = new System.Drawing.Point(220, 142);
            this.chkAbonosFacturasVentaCredito.Size = new System.Drawing.Size(200, 23);
            this.chkAbonosFacturasVentaCredito.Name = "chkAbonosFacturasVentaCredito";
            this.chkAbonosFacturasVentaCredito.TabIndex = 38;
            this.chkAbonosFacturasVentaCredito.Text = "Abonos Facturas Venta Credito";
            // 
            // chkAbonosApartados
            // 
            this.chkAbonosApartados.Location = new System.Drawing.Point(430, 142);
            this.chkAbonosApartados.Size = new System.Drawing.Size(200, 23);
            this.chkAbonosApartados.Name = "chkAbonosApartados";
            this.chkAbonosApartados.TabIndex = 39;
            this.chkAbonosApartados.Text = "Abonos Apartados";
            // 
            // chkVales
            // 
            this.chkVales.Location = new System.Drawing.Point(640, 142);
            this.chkVales.Size = new System.Drawing.Size(200, 23);
            this.chkVales.Name = "chkVales";
            this.chkVales.TabIndex = 40;
            this.chkVales.Text = "Vales";
            // 
            // chkOtrosIngresos
            // 
            this.chkOtrosIngresos.Location = new System.Drawing.Point(850, 142);
            this.chkOtrosIngresos.Size = new System.Drawing.Size(200, 23);
            this.chkOtrosIngresos.Name = "chkOtrosIngresos";
            this.chkOtrosIngresos.TabIndex = 41;
            this.chkOtrosIngresos.Text = "Otros Ingresos";
            // 
            // chkFacturasCompraContado
            // 
            this.chkFacturasCompraContado.Location = new System.Drawing.Point(1060, 142);
            this.chkFacturasCompraContado.Size = new System.Drawing.Size(200, 23);
            this.chkFacturasCompraContado.Name = "chkFacturasCompraContado";
            this.chkFacturasCompraContado.TabIndex = 42;
            this.chkFacturasCompraContado.Text = "Facturas Compra Contado";
            // 
            // chkGastosXConcepto
            // 
            this.chkGastosXConcepto.Location = new System.Drawing.Point(10, 170);
            this.chkGastosXConcepto.Size = new System.Drawing.Size(200, 23);
            this.chkGastosXConcepto.Name = "chkGastosXConcepto";
            this.chkGastosXConcepto.TabIndex = 43;
            this.chkGastosXConcepto.Text = "Gastos XConcepto";
            // 
            // chkNotasCreditoDevoluciones
            // 
            this.chkNotasCreditoDevoluciones.Location = new System.Drawing.Point(220, 170);
            this.chkNotasCreditoDevoluciones.Size = new System.Drawing.Size(200, 23);
            this.chkNotasCreditoDevoluciones.Name = "chkNotasCreditoDevoluciones";
            this.chkNotasCreditoDevoluciones.TabIndex = 44;
            this.chkNotasCreditoDevoluciones.Text = "Notas Credito Devoluciones";
            // 
            // chkAbonosFacturasCompraCredito
            // 
            this.chkAbonosFacturasCompraCredito.Location = new System.Drawing.Point(430, 170);
            this.chkAbonosFacturasCompraCredito.Size = new System.Drawing.Size(200, 23);
            this.chkAbonosFacturasCompraCredito.Name = "chkAbonosFacturasCompraCredito";
            this.chkAbonosFacturasCompraCredito.TabIndex = 45;
            this.chkAbonosFacturasCompraCredito.Text = "Abonos Facturas Compra Credito";
            // 
            // consultarFacturasVentaXFormaPagoExtractoContadoTableAdapter
            // 
            this.consultarFacturasVentaXFormaPagoExtractoContadoTableAdapter.ClearBeforeFill = true;
            // 
            // consultarFacturasVentaXFormaPagoExtractoCreditoTableAdapter
            // 
            this.consultarFacturasVentaXFormaPagoExtractoCreditoTableAdapter.ClearBeforeFill = true;
            // 
            // consultarApartadosExtractoTableAdapter
            // 
            this.consultarApartadosExtractoTableAdapter.ClearBeforeFill = true;
            // 
            // consultarValesExtractoTableAdapter
            // 
            this.consultarValesExtractoTableAdapter.ClearBeforeFill = true;
            // 
            // consultarCIOtrosIngresosXConceptoExtractoTableAdapter
            // 
            this.consultarCIOtrosIngresosXConceptoExtractoTableAdapter.ClearBeforeFill = true;
            // 
            // consultarFacturasCompraXFormaPagoExtractoContadoTableAdapter
            // 
            this.consultarFacturasCompraXFormaPagoExtractoContadoTableAdapter.ClearBeforeFill = true;
            // 
            // consultarFacturasCompraXFormaPagoExtractoCreditoTableAdapter
            // 
            this.consultarFacturasCompraXFormaPagoExtractoCreditoTableAdapter.ClearBeforeFill = true;
            // 
            // consultarCEDevolucionesExtractoTableAdapter
            // 
            this.consultarCEDevolucionesExtractoTableAdapter.ClearBeforeFill = true;
            // 
            // consultarCEGastosXConceptoExtractoTableAdapter
            // 
            this.consultarCEGastosXConceptoExtractoTableAdapter.ClearBeforeFill = true;
            // 
            // btnLimpiarResoluciones
            // 
            this.btnLimpiarResoluciones.Location = new System.Drawing.Point(640, 170);
            this.btnLimpiarResoluciones.Size = new System.Drawing.Size(200, 23);
            this.btnLimpiarResoluciones.Name = "btnLimpiarResoluciones";
            this.btnLimpiarResoluciones.TabIndex = 46;
            this.btnLimpiarResoluciones.Text = "Limpiar Resoluciones";
            this.btnLimpiarResoluciones.Click += this.btnLimpiarResoluciones_Click;
            // 
            // btnTodasResoluciones
            // 
            this.btnTodasResoluciones.Location = new System.Drawing.Point(850, 170);
            this.btnTodasResoluciones.Size = new System.Drawing.Size(200, 23);
            this.btnTodasResoluciones.Name = "btnTodasResoluciones";
            this.btnTodasResoluciones.TabIndex = 47;
            this.btnTodasResoluciones.Text = "Todas Resoluciones";
            this.btnTodasResoluciones.Click += this.btnTodasResoluciones_Click;
            // 
            // lblTotalIngresosMenosEgresos
            // 
            this.lblTotalIngresosMenosEgresos.Location = new System.Drawing.Point(1060, 170);
            this.lblTotalIngresosMenosEgresos.Size = new System.Drawing.Size(200, 23);
            this.lblTotalIngresosMenosEgresos.Name = "lblTotalIngresosMenosEgresos";
            this.lblTotalIngresosMenosEgresos.TabIndex = 48;
            // 
            // txtFechaFinal
            // 
            this.txtFechaFinal.Location = new System.Drawing.Point(10, 198);
            this.txtFechaFinal.Size = new System.Drawing.Size(200, 23);
            this.txtFechaFinal.Name = "txtFechaFinal";
            this.txtFechaFinal.TabIndex = 49;
            this.txtFechaFinal.ShowCheckBox = true;
            this.txtFechaFinal.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            // 
            // txtFechaInicial
            // 
            this.txtFechaInicial.Location = new System.Drawing.Point(220, 198);
            this.txtFechaInicial.Size = new System.Drawing.Size(200, 23);
            this.txtFechaInicial.Name = "txtFechaInicial";
            this.txtFechaInicial.TabIndex = 50;
            this.txtFechaInicial.ShowCheckBox = true;
            this.txtFechaInicial.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            // 
            // consultarCIXMedioPagoTableAdapter
            // 
            this.consultarCIXMedioPagoTableAdapter.ClearBeforeFill = true;
            // 
            // consultarFacturasVentaDetalleDescuentosTableAdapter
            // 
            this.consultarFacturasVentaDetalleDescuentosTableAdapter.ClearBeforeFill = true;
            // 
            // chkDescuentosVentas
            // 
            this.chkDescuentosVentas.Location = new System.Drawing.Point(430, 198);
            this.chkDescuentosVentas.Size = new System.Drawing.Size(200, 23);
            this.chkDescuentosVentas.Name = "chkDescuentosVentas";
            this.chkDescuentosVentas.TabIndex = 51;
            this.chkDescuentosVentas.Text = "Descuentos Ventas";
            // 
            // chkMedioPagoVentas
            // 
            this.chkMedioPagoVentas.Location = new System.Drawing.Point(640, 198);
            this.chkMedioPagoVentas.Size = new System.Drawing.Size(200, 23);
            this.chkMedioPagoVentas.Name = "chkMedioPagoVentas";
            this.chkMedioPagoVentas.TabIndex = 52;
            this.chkMedioPagoVentas.Text = "Medio Pago Ventas";
            // 
            // btnDesCheckearTodosExtractos
            // 
            this.btnDesCheckearTodosExtractos.Location = new System.Drawing.Point(850, 198);
            this.btnDesCheckearTodosExtractos.Size = new System.Drawing.Size(200, 23);
            this.btnDesCheckearTodosExtractos.Name = "btnDesCheckearTodosExtractos";
            this.btnDesCheckearTodosExtractos.TabIndex = 53;
            this.btnDesCheckearTodosExtractos.Text = "Des Checkear Todos Extractos";
            this.btnDesCheckearTodosExtractos.Click += this.btnDesCheckearTodosExtractos_Click;
            // 
            // btnCheckearTodosExtractos
            // 
            this.btnCheckearTodosExtractos.Location = new System.Drawing.Point(1060, 198);
            this.btnCheckearTodosExtractos.Size = new System.Drawing.Size(200, 23);
            this.btnCheckearTodosExtractos.Name = "btnCheckearTodosExtractos";
            this.btnCheckearTodosExtractos.TabIndex = 54;
            this.btnCheckearTodosExtractos.Text = "Checkear Todos Extractos";
            this.btnCheckearTodosExtractos.Click += this.btnCheckearTodosExtractos_Click;
            // 
            // btnDesCheckearTodosUsuarios
            // 
            this.btnDesCheckearTodosUsuarios.Location = new System.Drawing.Point(10, 226);
            this.btnDesCheckearTodosUsuarios.Size = new System.Drawing.Size(200, 23);
            this.btnDesCheckearTodosUsuarios.Name = "btnDesCheckearTodosUsuarios";
            this.btnDesCheckearTodosUsuarios.TabIndex = 55;
            this.btnDesCheckearTodosUsuarios.Text = "Des Checkear Todos Usuarios";
            this.btnDesCheckearTodosUsuarios.Click += this.btnDesCheckearTodosUsuarios_Click;
            // 
            // lsbUsuarios
            // 
            this.lsbUsuarios.Location = new System.Drawing.Point(430, 1852);
            this.lsbUsuarios.Size = new System.Drawing.Size(200, 80);
            this.lsbUsuarios.Name = "lsbUsuarios";
            this.lsbUsuarios.TabIndex = 56;
            this.lsbUsuarios.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lsbUsuarios.DisplayMember = "NombreCompleto";
            this.lsbUsuarios.ValueMember = "Id";
            // 
            // btnCheckearTodosUsuarios
            // 
            this.btnCheckearTodosUsuarios.Location = new System.Drawing.Point(220, 226);
            this.btnCheckearTodosUsuarios.Size = new System.Drawing.Size(200, 23);
            this.btnCheckearTodosUsuarios.Name = "btnCheckearTodosUsuarios";
            this.btnCheckearTodosUsuarios.TabIndex = 57;
            this.btnCheckearTodosUsuarios.Text = "Checkear Todos Usuarios";
            this.btnCheckearTodosUsuarios.Click += this.btnCheckearTodosUsuarios_Click;
            // 
            // ReportarCaja
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(1270, 700);
            this.Controls.Add(this.grvAbonosApartados);
            this.Controls.Add(this.grvFacturasVentaCredito);
            this.Controls.Add(this.grvFacturasVentaContado);
            this.Controls.Add(this.btnReportarCaja);
            this.Controls.Add(this.lblTotalFacturasVentaContado);
            this.Controls.Add(this.lblTotalAbonosFacturasVentaCredito);
            this.Controls.Add(this.lblTotalVales);
            this.Controls.Add(this.lblTotalAbonosApartados);
            this.Controls.Add(this.lsbResolucionesFacturasVenta);
            this.Controls.Add(this.grvVales);
            this.Controls.Add(this.grvOtrosIngresos);
            this.Controls.Add(this.lblTotalNotasCreditoDevoluciones);
            this.Controls.Add(this.lblTotalAbonosFacturasCompraCredito);
            this.Controls.Add(this.lblTotalFacturasCompraContado);
            this.Controls.Add(this.grvNotasCreditoDevoluciones);
            this.Controls.Add(this.grvFacturasCompraCredito);
            this.Controls.Add(this.grvFacturasCompraContado);
            this.Controls.Add(this.gbResolucionesFacturasCompra);
            this.Controls.Add(this.lsbResolucionesFacturasCompra);
            this.Controls.Add(this.lblTotalFacturasVentaContado2);
            this.Controls.Add(this.lblTotalOtrosIngresos2);
            this.Controls.Add(this.lblTotalVales2);
            this.Controls.Add(this.lblTotalAbonosApartados2);
            this.Controls.Add(this.lblTotalAbonosFacturasVentaCredito2);
            this.Controls.Add(this.lblTotalOtrosIngresos);
            this.Controls.Add(this.lblTotalGastosXConcepto);
            this.Controls.Add(this.grvGastosXConcepto);
            this.Controls.Add(this.lblTotalFacturasCompraContado2);
            this.Controls.Add(this.lblTotalGastosXConcepto2);
            this.Controls.Add(this.lblTotalNotasCreditoDevoluciones2);
            this.Controls.Add(this.lblTotalAbonosFacturasCompraCredito2);
            this.Controls.Add(this.lblTotalIngresos);
            this.Controls.Add(this.lblTotalEnCaja);
            this.Controls.Add(this.lblTotalEgresos);
            this.Controls.Add(this.lblTotalSaldoInicial);
            this.Controls.Add(this.btnImprimirCaja);
            this.Controls.Add(this.rpvCaja);
            this.Controls.Add(this.chkFacturasVentaContado);
            this.Controls.Add(this.chkAbonosFacturasVentaCredito);
            this.Controls.Add(this.chkAbonosApartados);
            this.Controls.Add(this.chkVales);
            this.Controls.Add(this.chkOtrosIngresos);
            this.Controls.Add(this.chkFacturasCompraContado);
            this.Controls.Add(this.chkGastosXConcepto);
            this.Controls.Add(this.chkNotasCreditoDevoluciones);
            this.Controls.Add(this.chkAbonosFacturasCompraCredito);
            this.Controls.Add(this.btnLimpiarResoluciones);
            this.Controls.Add(this.btnTodasResoluciones);
            this.Controls.Add(this.lblTotalIngresosMenosEgresos);
            this.Controls.Add(this.txtFechaFinal);
            this.Controls.Add(this.txtFechaInicial);
            this.Controls.Add(this.chkDescuentosVentas);
            this.Controls.Add(this.chkMedioPagoVentas);
            this.Controls.Add(this.btnDesCheckearTodosExtractos);
            this.Controls.Add(this.btnCheckearTodosExtractos);
            this.Controls.Add(this.btnDesCheckearTodosUsuarios);
            this.Controls.Add(this.lsbUsuarios);
            this.Controls.Add(this.btnCheckearTodosUsuarios);
            this.KeyPreview = true;
            this.Name = "ReportarCaja";
            this.Text = "Reportar Caja";
            this.Load += this.ReportarCaja_Load;
            this.KeyDown += this.ReportarCaja_KeyDown;
            ((System.ComponentModel.ISupportInitialize)(this.dataSetCaja)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
