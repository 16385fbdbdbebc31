namespace FacturacionWindows
{
    partial class FormBase
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.mnuGeneral = new System.Windows.Forms.MenuStrip();
            this.facturacionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ingresarFacturasDeVentaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ingresarComprobanteDeIngresoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ingresarComprobantesDeEgresoAbonosAComprasToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ingresarNotasCreditoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ingresarNominaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ingresarDocumentoSoporteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.buscarFacturasDeVentaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.buscarComprobantesDeEgresoAbonosAComprasToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.buscarNotasCreditoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.buscarNominasElectronicasToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.buscarDocumentosSoporteElectronicosToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reportesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ventasReporteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cajaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reportarTotalesVentasToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.configuracionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.FrmBuscarNumeracionesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.FrmDispositivosFacturacionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copiaDeSeguridadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.FrmParametrosSistemaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.abrirCajonToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ayudaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.acercaDeBradavelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cerrarSesionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.salirToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.volverToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuGeneral.SuspendLayout();
            this.SuspendLayout();
            // 
            // mnuGeneral
            // 
            this.mnuGeneral.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.mnuGeneral.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.facturacionToolStripMenuItem,
            this.reportesToolStripMenuItem,
            this.configuracionToolStripMenuItem,
            this.abrirCajonToolStripMenuItem,
            this.ayudaToolStripMenuItem,
            this.acercaDeBradavelToolStripMenuItem,
            this.cerrarSesionToolStripMenuItem,
            this.salirToolStripMenuItem,
            this.volverToolStripMenuItem});
            this.mnuGeneral.Location = new System.Drawing.Point(0, 0);
            this.mnuGeneral.Name = "mnuGeneral";
            this.mnuGeneral.Size = new System.Drawing.Size(551, 24);
            this.mnuGeneral.TabIndex = 80;
            this.mnuGeneral.Text = "menuStrip1";
            // 
            // facturacionToolStripMenuItem
            // 
            this.facturacionToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ingresarFacturasDeVentaToolStripMenuItem,
            this.ingresarComprobanteDeIngresoToolStripMenuItem,
            this.ingresarComprobantesDeEgresoAbonosAComprasToolStripMenuItem,
            this.ingresarNotasCreditoToolStripMenuItem,
            this.ingresarNominaToolStripMenuItem,
            this.ingresarDocumentoSoporteToolStripMenuItem,
            this.toolStripSeparator1,
            this.buscarFacturasDeVentaToolStripMenuItem,
            this.buscarComprobantesDeEgresoAbonosAComprasToolStripMenuItem,
            this.buscarNotasCreditoToolStripMenuItem,
            this.buscarNominasElectronicasToolStripMenuItem,
            this.buscarDocumentosSoporteElectronicosToolStripMenuItem});
            this.facturacionToolStripMenuItem.Name = "facturacionToolStripMenuItem";
            this.facturacionToolStripMenuItem.Size = new System.Drawing.Size(67, 20);
            this.facturacionToolStripMenuItem.Text = "&Acciones";
            // 
            // ingresarFacturasDeVentaToolStripMenuItem
            // 
            this.ingresarFacturasDeVentaToolStripMenuItem.Name = "ingresarFacturasDeVentaToolStripMenuItem";
            this.ingresarFacturasDeVentaToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F)));
            this.ingresarFacturasDeVentaToolStripMenuItem.Size = new System.Drawing.Size(373, 22);
            this.ingresarFacturasDeVentaToolStripMenuItem.Text = "Ingresar &Factura de Venta/Cotización";
            this.ingresarFacturasDeVentaToolStripMenuItem.Click += new System.EventHandler(this.ingresarFacturasDeVentaToolStripMenuItem_Click);
            // 
            // ingresarComprobanteDeIngresoToolStripMenuItem
            // 
            this.ingresarComprobanteDeIngresoToolStripMenuItem.Name = "ingresarComprobanteDeIngresoToolStripMenuItem";
            this.ingresarComprobanteDeIngresoToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.I)));
            this.ingresarComprobanteDeIngresoToolStripMenuItem.Size = new System.Drawing.Size(373, 22);
            this.ingresarComprobanteDeIngresoToolStripMenuItem.Text = "Ingresar Abono a Venta/&Ingreso";
            this.ingresarComprobanteDeIngresoToolStripMenuItem.Click += new System.EventHandler(this.ingresarComprobanteDeIngresoToolStripMenuItem_Click);
            // 
            // ingresarComprobantesDeEgresoAbonosAComprasToolStripMenuItem
            // 
            this.ingresarComprobantesDeEgresoAbonosAComprasToolStripMenuItem.Name = "ingresarComprobantesDeEgresoAbonosAComprasToolStripMenuItem";
            this.ingresarComprobantesDeEgresoAbonosAComprasToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.E)));
            this.ingresarComprobantesDeEgresoAbonosAComprasToolStripMenuItem.Size = new System.Drawing.Size(373, 22);
            this.ingresarComprobantesDeEgresoAbonosAComprasToolStripMenuItem.Text = "Ingresar Abono a Compra/Gasto/&Egreso";
            this.ingresarComprobantesDeEgresoAbonosAComprasToolStripMenuItem.Click += new System.EventHandler(this.ingresarComprobantesDeEgresoAbonosAComprasToolStripMenuItem_Click);
            // 
            // ingresarNotasCreditoToolStripMenuItem
            // 
            this.ingresarNotasCreditoToolStripMenuItem.Name = "ingresarNotasCreditoToolStripMenuItem";
            this.ingresarNotasCreditoToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.D)));
            this.ingresarNotasCreditoToolStripMenuItem.Size = new System.Drawing.Size(373, 22);
            this.ingresarNotasCreditoToolStripMenuItem.Text = "Ingresar &Devolución/NotaCrédito";
            this.ingresarNotasCreditoToolStripMenuItem.Click += new System.EventHandler(this.ingresarNotasCreditoToolStripMenuItem_Click);
            // 
            // ingresarNominaToolStripMenuItem
            // 
            this.ingresarNominaToolStripMenuItem.Name = "ingresarNominaToolStripMenuItem";
            this.ingresarNominaToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N)));
            this.ingresarNominaToolStripMenuItem.Size = new System.Drawing.Size(373, 22);
            this.ingresarNominaToolStripMenuItem.Text = "Transmitir Nómi&na Electrónica";
            this.ingresarNominaToolStripMenuItem.Click += new System.EventHandler(this.ingresarNominaToolStripMenuItem_Click);
            // 
            // ingresarDocumentoSoporteToolStripMenuItem
            // 
            this.ingresarDocumentoSoporteToolStripMenuItem.Name = "ingresarDocumentoSoporteToolStripMenuItem";
            this.ingresarDocumentoSoporteToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P)));
            this.ingresarDocumentoSoporteToolStripMenuItem.Size = new System.Drawing.Size(373, 22);
            this.ingresarDocumentoSoporteToolStripMenuItem.Text = "Transmitir Documento So&porte Electrónico";
            this.ingresarDocumentoSoporteToolStripMenuItem.Click += new System.EventHandler(this.ingresarDocumentoSoporteToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(370, 6);
            // 
            // buscarFacturasDeVentaToolStripMenuItem
            // 
            this.buscarFacturasDeVentaToolStripMenuItem.Name = "buscarFacturasDeVentaToolStripMenuItem";
            this.buscarFacturasDeVentaToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.B)));
            this.buscarFacturasDeVentaToolStripMenuItem.Size = new System.Drawing.Size(373, 22);
            this.buscarFacturasDeVentaToolStripMenuItem.Text = "&Buscar Facturas de Venta/Cotizaciones";
            this.buscarFacturasDeVentaToolStripMenuItem.Click += new System.EventHandler(this.buscarFacturasDeVentaToolStripMenuItem_Click);
            // 
            // buscarComprobantesDeEgresoAbonosAComprasToolStripMenuItem
            // 
            this.buscarComprobantesDeEgresoAbonosAComprasToolStripMenuItem.Name = "buscarComprobantesDeEgresoAbonosAComprasToolStripMenuItem";
            this.buscarComprobantesDeEgresoAbonosAComprasToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.G)));
            this.buscarComprobantesDeEgresoAbonosAComprasToolStripMenuItem.Size = new System.Drawing.Size(373, 22);
            this.buscarComprobantesDeEgresoAbonosAComprasToolStripMenuItem.Text = "Buscar Abono a Compra/&Gasto/Egreso";
            this.buscarComprobantesDeEgresoAbonosAComprasToolStripMenuItem.Click += new System.EventHandler(this.buscarComprobantesDeEgresoAbonosAComprasToolStripMenuItem_Click);
            // 
            // buscarNotasCreditoToolStripMenuItem
            // 
            this.buscarNotasCreditoToolStripMenuItem.Name = "buscarNotasCreditoToolStripMenuItem";
            this.buscarNotasCreditoToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
            this.buscarNotasCreditoToolStripMenuItem.Size = new System.Drawing.Size(373, 22);
            this.buscarNotasCreditoToolStripMenuItem.Text = "Busc&ar Anulaciones/Devoluciones/Notas Credito";
            this.buscarNotasCreditoToolStripMenuItem.Click += new System.EventHandler(this.buscarNotasCreditoToolStripMenuItem_Click);
            // 
            // buscarNominasElectronicasToolStripMenuItem
            // 
            this.buscarNominasElectronicasToolStripMenuItem.Name = "buscarNominasElectronicasToolStripMenuItem";
            this.buscarNominasElectronicasToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.M)));
            this.buscarNominasElectronicasToolStripMenuItem.Size = new System.Drawing.Size(373, 22);
            this.buscarNominasElectronicasToolStripMenuItem.Text = "Buscar Nó&minas Electrónicas";
            this.buscarNominasElectronicasToolStripMenuItem.Click += new System.EventHandler(this.buscarNominasElectronicasToolStripMenuItem_Click);
            // 
            // buscarDocumentosSoporteElectronicosToolStripMenuItem
            // 
            this.buscarDocumentosSoporteElectronicosToolStripMenuItem.Name = "buscarDocumentosSoporteElectronicosToolStripMenuItem";
            this.buscarDocumentosSoporteElectronicosToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
            this.buscarDocumentosSoporteElectronicosToolStripMenuItem.Size = new System.Drawing.Size(373, 22);
            this.buscarDocumentosSoporteElectronicosToolStripMenuItem.Text = "Buscar D&ocumentos Soporte Electrónicos";
            this.buscarDocumentosSoporteElectronicosToolStripMenuItem.Click += new System.EventHandler(this.buscarDocumentosSoporteElectronicosToolStripMenuItem_Click);
            // 
            // reportesToolStripMenuItem
            // 
            this.reportesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ventasReporteToolStripMenuItem,
            this.cajaToolStripMenuItem,
            this.reportarTotalesVentasToolStripMenuItem});
            this.reportesToolStripMenuItem.Name = "reportesToolStripMenuItem";
            this.reportesToolStripMenuItem.Size = new System.Drawing.Size(65, 20);
            this.reportesToolStripMenuItem.Text = "&Reportes";
            // 
            // ventasReporteToolStripMenuItem
            // 
            this.ventasReporteToolStripMenuItem.Name = "ventasReporteToolStripMenuItem";
            this.ventasReporteToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.R)));
            this.ventasReporteToolStripMenuItem.Size = new System.Drawing.Size(255, 22);
            this.ventasReporteToolStripMenuItem.Text = "&Ventas";
            this.ventasReporteToolStripMenuItem.Click += new System.EventHandler(this.ventasReporteToolStripMenuItem_Click);
            // 
            // cajaToolStripMenuItem
            // 
            this.cajaToolStripMenuItem.Name = "cajaToolStripMenuItem";
            this.cajaToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.J)));
            this.cajaToolStripMenuItem.Size = new System.Drawing.Size(255, 22);
            this.cajaToolStripMenuItem.Text = "Reportar Ca&ja";
            this.cajaToolStripMenuItem.Click += new System.EventHandler(this.cajaToolStripMenuItem_Click);
            // 
            // reportarTotalesVentasToolStripMenuItem
            // 
            this.reportarTotalesVentasToolStripMenuItem.Name = "reportarTotalesVentasToolStripMenuItem";
            this.reportarTotalesVentasToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.T)));
            this.reportarTotalesVentasToolStripMenuItem.Size = new System.Drawing.Size(255, 22);
            this.reportarTotalesVentasToolStripMenuItem.Text = "Reportar Facturas de Ven&ta";
            this.reportarTotalesVentasToolStripMenuItem.Click += new System.EventHandler(this.reportarTotalesVentasToolStripMenuItem_Click);
            // 
            // configuracionToolStripMenuItem
            // 
            this.configuracionToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.FrmBuscarNumeracionesToolStripMenuItem,
            this.FrmDispositivosFacturacionToolStripMenuItem,
            this.copiaDeSeguridadToolStripMenuItem,
            this.FrmParametrosSistemaToolStripMenuItem});
            this.configuracionToolStripMenuItem.Name = "configuracionToolStripMenuItem";
            this.configuracionToolStripMenuItem.Size = new System.Drawing.Size(95, 20);
            this.configuracionToolStripMenuItem.Text = "C&onfiguración";
            // 
            // FrmBuscarNumeracionesToolStripMenuItem
            // 
            this.FrmBuscarNumeracionesToolStripMenuItem.Name = "FrmBuscarNumeracionesToolStripMenuItem";
            this.FrmBuscarNumeracionesToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.U)));
            this.FrmBuscarNumeracionesToolStripMenuItem.Size = new System.Drawing.Size(252, 22);
            this.FrmBuscarNumeracionesToolStripMenuItem.Text = "Gestión de N&umeraciones";
            this.FrmBuscarNumeracionesToolStripMenuItem.Click += new System.EventHandler(this.FrmBuscarNumeracionesToolStripMenuItemToolStripMenuItem_Click);
            // 
            // FrmDispositivosFacturacionToolStripMenuItem
            // 
            this.FrmDispositivosFacturacionToolStripMenuItem.Name = "FrmDispositivosFacturacionToolStripMenuItem";
            this.FrmDispositivosFacturacionToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.H)));
            this.FrmDispositivosFacturacionToolStripMenuItem.Size = new System.Drawing.Size(252, 22);
            this.FrmDispositivosFacturacionToolStripMenuItem.Text = "Gestión de &Dispositivos";
            this.FrmDispositivosFacturacionToolStripMenuItem.Click += new System.EventHandler(this.FrmDispositivosFacturacionToolStripMenuItem_Click);
            // 
            // copiaDeSeguridadToolStripMenuItem
            // 
            this.copiaDeSeguridadToolStripMenuItem.Name = "copiaDeSeguridadToolStripMenuItem";
            this.copiaDeSeguridadToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.K)));
            this.copiaDeSeguridadToolStripMenuItem.Size = new System.Drawing.Size(122, 20);
            this.copiaDeSeguridadToolStripMenuItem.Text = "Copia de Se&guridad";
            this.copiaDeSeguridadToolStripMenuItem.Click += new System.EventHandler(this.copiaDeSeguridadToolStripMenuItem_Click);
            // 
            // FrmParametrosSistemaToolStripMenuItem
            // 
            this.FrmParametrosSistemaToolStripMenuItem.Name = "FrmParametrosSistemaToolStripMenuItem";
            this.FrmParametrosSistemaToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Y)));
            this.FrmParametrosSistemaToolStripMenuItem.Size = new System.Drawing.Size(252, 22);
            this.FrmParametrosSistemaToolStripMenuItem.Text = "&Parámetros del Sistema";
            this.FrmParametrosSistemaToolStripMenuItem.Click += new System.EventHandler(this.FrmParametrosSistemaToolStripMenuItem_Click);
            // 
            // abrirCajonToolStripMenuItem
            // 
            this.abrirCajonToolStripMenuItem.Name = "abrirCajonToolStripMenuItem";
            this.abrirCajonToolStripMenuItem.Size = new System.Drawing.Size(104, 20);
            this.abrirCajonToolStripMenuItem.Text = "A&brir Cajon(Esc)";
            this.abrirCajonToolStripMenuItem.Click += new System.EventHandler(this.abrirCajonToolStripMenuItem_Click);
            // 
            // ayudaToolStripMenuItem
            // 
            this.ayudaToolStripMenuItem.Name = "ayudaToolStripMenuItem";
            this.ayudaToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F1)));
            this.ayudaToolStripMenuItem.Size = new System.Drawing.Size(53, 20);
            this.ayudaToolStripMenuItem.Text = "Aprende Bradavel (Ctrl+F1)";
            this.ayudaToolStripMenuItem.Click += new System.EventHandler(this.ayudaToolStripMenuItem_Click);
            // 
            // acercaDeBradavelToolStripMenuItem
            // 
            this.acercaDeBradavelToolStripMenuItem.Name = "acercaDeBradavelToolStripMenuItem";
            this.acercaDeBradavelToolStripMenuItem.Size = new System.Drawing.Size(222, 22);
            this.acercaDeBradavelToolStripMenuItem.Text = "&Acerca de Bradavel";
            this.acercaDeBradavelToolStripMenuItem.Click += new System.EventHandler(this.acercaDeBradavelToolStripMenuItem_Click);
            // 
            // cerrarSesionToolStripMenuItem
            // 
            this.cerrarSesionToolStripMenuItem.Name = "cerrarSesionToolStripMenuItem";
            this.cerrarSesionToolStripMenuItem.Size = new System.Drawing.Size(88, 20);
            this.cerrarSesionToolStripMenuItem.Text = "&Ce&rrar Sesion";
            this.cerrarSesionToolStripMenuItem.Click += new System.EventHandler(this.cerrarSesionToolStripMenuItem_Click);
            // 
            // salirToolStripMenuItem
            // 
            this.salirToolStripMenuItem.Name = "salirToolStripMenuItem";
            this.salirToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Q)));
            this.salirToolStripMenuItem.Size = new System.Drawing.Size(41, 20);
            this.salirToolStripMenuItem.Text = "&Salir";
            this.salirToolStripMenuItem.Click += new System.EventHandler(this.salirToolStripMenuItem_Click);
            // 
            // volverToolStripMenuItem
            // 
            this.volverToolStripMenuItem.Name = "volverToolStripMenuItem";
            this.volverToolStripMenuItem.Size = new System.Drawing.Size(51, 20);
            this.volverToolStripMenuItem.Text = "&Volver";
            this.volverToolStripMenuItem.Visible = false;
            this.volverToolStripMenuItem.Click += new System.EventHandler(this.volverToolStripMenuItem_Click);
            // 
            // FormBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(551, 142);
            this.Controls.Add(this.mnuGeneral);
            this.MainMenuStrip = this.mnuGeneral;
            this.Name = "FormBase";
            this.Text = "FormBase";
            this.mnuGeneral.ResumeLayout(false);
            this.mnuGeneral.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        protected System.Windows.Forms.MenuStrip mnuGeneral;
        private System.Windows.Forms.ToolStripMenuItem facturacionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ingresarFacturasDeVentaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ingresarComprobanteDeIngresoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ingresarComprobantesDeEgresoAbonosAComprasToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ingresarNotasCreditoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ingresarNominaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ingresarDocumentoSoporteToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem buscarFacturasDeVentaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem buscarComprobantesDeEgresoAbonosAComprasToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem buscarNotasCreditoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem buscarNominasElectronicasToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem buscarDocumentosSoporteElectronicosToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reportesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ventasReporteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cajaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reportarTotalesVentasToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem configuracionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem FrmBuscarNumeracionesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem FrmDispositivosFacturacionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copiaDeSeguridadToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem FrmParametrosSistemaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem abrirCajonToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ayudaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem acercaDeBradavelToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cerrarSesionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem salirToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem volverToolStripMenuItem;
    }
}
