namespace FacturacionWindows
{
    partial class FrmReenviarFE_Email
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel layoutRoot;
        private System.Windows.Forms.Label lblTitulo;
        private System.Windows.Forms.GroupBox grpFactura;
        private System.Windows.Forms.TableLayoutPanel tblFactura;
        private System.Windows.Forms.Label lblFactura;
        private System.Windows.Forms.TextBox txtFactura;
        private System.Windows.Forms.Label lblTipoDocumento;
        private System.Windows.Forms.TextBox txtTipoDocumento;
        private System.Windows.Forms.Label lblCliente;
        private System.Windows.Forms.TextBox txtCliente;
        private System.Windows.Forms.Label lblNit;
        private System.Windows.Forms.TextBox txtNit;
        private System.Windows.Forms.Label lblFecha;
        private System.Windows.Forms.TextBox txtFecha;
        private System.Windows.Forms.Label lblTotal;
        private System.Windows.Forms.TextBox txtTotal;
        private System.Windows.Forms.GroupBox grpDest;
        private System.Windows.Forms.TableLayoutPanel tblDest;
        private System.Windows.Forms.Label lblEmail;
        private System.Windows.Forms.TextBox txtEmail;
        private System.Windows.Forms.Button btnAgregar;
        private System.Windows.Forms.Label lblNavegar;
        private System.Windows.Forms.ListBox lstCorreosElectronicos;
        private System.Windows.Forms.TableLayoutPanel panelDestButtons;
        private System.Windows.Forms.Button btnQuitar;
        private System.Windows.Forms.Button btnLimpiar;
        private System.Windows.Forms.TableLayoutPanel panelBottom;
        private System.Windows.Forms.Button btnEnviar;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.layoutRoot = new System.Windows.Forms.TableLayoutPanel();
            this.lblTitulo = new System.Windows.Forms.Label();
            this.grpFactura = new System.Windows.Forms.GroupBox();
            this.tblFactura = new System.Windows.Forms.TableLayoutPanel();
            this.lblFactura = new System.Windows.Forms.Label();
            this.txtFactura = new System.Windows.Forms.TextBox();
            this.lblTipoDocumento = new System.Windows.Forms.Label();
            this.txtTipoDocumento = new System.Windows.Forms.TextBox();
            this.lblCliente = new System.Windows.Forms.Label();
            this.txtCliente = new System.Windows.Forms.TextBox();
            this.lblNit = new System.Windows.Forms.Label();
            this.txtNit = new System.Windows.Forms.TextBox();
            this.lblFecha = new System.Windows.Forms.Label();
            this.txtFecha = new System.Windows.Forms.TextBox();
            this.lblTotal = new System.Windows.Forms.Label();
            this.txtTotal = new System.Windows.Forms.TextBox();
            this.grpDest = new System.Windows.Forms.GroupBox();
            this.tblDest = new System.Windows.Forms.TableLayoutPanel();
            this.lblEmail = new System.Windows.Forms.Label();
            this.txtEmail = new System.Windows.Forms.TextBox();
            this.btnAgregar = new System.Windows.Forms.Button();
            this.lblNavegar = new System.Windows.Forms.Label();
            this.lstCorreosElectronicos = new System.Windows.Forms.ListBox();
            this.panelDestButtons = new System.Windows.Forms.TableLayoutPanel();
            this.btnQuitar = new System.Windows.Forms.Button();
            this.btnLimpiar = new System.Windows.Forms.Button();
            this.panelBottom = new System.Windows.Forms.TableLayoutPanel();
            this.btnEnviar = new System.Windows.Forms.Button();
            this.layoutRoot.SuspendLayout();
            this.grpFactura.SuspendLayout();
            this.tblFactura.SuspendLayout();
            this.grpDest.SuspendLayout();
            this.tblDest.SuspendLayout();
            this.panelDestButtons.SuspendLayout();
            this.panelBottom.SuspendLayout();
            this.SuspendLayout();

            // 
            // layoutRoot
            // 
            this.layoutRoot.BackColor = System.Drawing.Color.White;
            this.layoutRoot.ColumnCount = 2;
            this.layoutRoot.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 55F));
            this.layoutRoot.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 45F));
            this.layoutRoot.Controls.Add(this.lblTitulo, 0, 0);
            this.layoutRoot.Controls.Add(this.grpFactura, 0, 1);
            this.layoutRoot.Controls.Add(this.grpDest, 1, 1);
            this.layoutRoot.Controls.Add(this.panelBottom, 0, 2);
            this.layoutRoot.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutRoot.Location = new System.Drawing.Point(0, 0);
            this.layoutRoot.Name = "layoutRoot";
            this.layoutRoot.Padding = new System.Windows.Forms.Padding(12, 8, 12, 6);
            this.layoutRoot.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 48F));
            this.layoutRoot.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.layoutRoot.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 63F));
            this.layoutRoot.RowCount = 3;
            this.layoutRoot.Size = new System.Drawing.Size(918, 542);
            this.layoutRoot.TabIndex = 0;

            // 
            // lblTitulo
            // 
            this.lblTitulo.AutoSize = true;
            this.layoutRoot.SetColumnSpan(this.lblTitulo, 2);
            this.lblTitulo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTitulo.Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Bold);
            this.lblTitulo.ForeColor = System.Drawing.Color.FromArgb(18, 67, 25);
            this.lblTitulo.Location = new System.Drawing.Point(12, 8);
            this.lblTitulo.Margin = new System.Windows.Forms.Padding(0);
            this.lblTitulo.Name = "lblTitulo";
            this.lblTitulo.Size = new System.Drawing.Size(894, 48);
            this.lblTitulo.TabIndex = 100;
            this.lblTitulo.Text = "REENVIAR CORREO DE FACTURA ELECTRÓNICA / DE-POS ELECTRÓNICO";
            this.lblTitulo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            // 
            // grpFactura
            // 
            this.grpFactura.Controls.Add(this.tblFactura);
            this.grpFactura.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpFactura.Location = new System.Drawing.Point(15, 59);
            this.grpFactura.Name = "grpFactura";
            this.grpFactura.Padding = new System.Windows.Forms.Padding(12);
            this.grpFactura.Size = new System.Drawing.Size(485, 411);
            this.grpFactura.TabIndex = 0;
            this.grpFactura.TabStop = false;
            this.grpFactura.Text = "Datos de la Factura Electrónica / DE-POS Electrónico";

            // 
            // tblFactura
            // 
            this.tblFactura.ColumnCount = 2;
            this.tblFactura.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 136F));
            this.tblFactura.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tblFactura.Controls.Add(this.lblFactura, 0, 0);
            this.tblFactura.Controls.Add(this.txtFactura, 1, 0);
            this.tblFactura.Controls.Add(this.lblTipoDocumento, 0, 1);
            this.tblFactura.Controls.Add(this.txtTipoDocumento, 1, 1);
            this.tblFactura.Controls.Add(this.lblCliente, 0, 2);
            this.tblFactura.Controls.Add(this.txtCliente, 1, 2);
            this.tblFactura.Controls.Add(this.lblNit, 0, 3);
            this.tblFactura.Controls.Add(this.txtNit, 1, 3);
            this.tblFactura.Controls.Add(this.lblFecha, 0, 4);
            this.tblFactura.Controls.Add(this.txtFecha, 1, 4);
            this.tblFactura.Controls.Add(this.lblTotal, 0, 5);
            this.tblFactura.Controls.Add(this.txtTotal, 1, 5);
            this.tblFactura.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tblFactura.Location = new System.Drawing.Point(12, 32);
            this.tblFactura.Name = "tblFactura";
            this.tblFactura.RowCount = 7;
            this.tblFactura.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tblFactura.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tblFactura.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tblFactura.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tblFactura.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tblFactura.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tblFactura.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 8F));
            this.tblFactura.Size = new System.Drawing.Size(461, 367);
            this.tblFactura.TabIndex = 0;

            int rowLblMargin = 2;
            int rowTxtMargin = 10;

            // Fila 0: Número
            this.lblFactura.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.lblFactura.AutoSize = true;
            this.lblFactura.Font = new System.Drawing.Font("Segoe UI", 13.5F, System.Drawing.FontStyle.Bold);
            this.lblFactura.Location = new System.Drawing.Point(25, 6);
            this.lblFactura.Margin = new System.Windows.Forms.Padding(3, 6, 3, rowLblMargin);
            this.lblFactura.Name = "lblFactura";
            this.lblFactura.Size = new System.Drawing.Size(108, 31);
            this.lblFactura.TabIndex = 0;
            this.lblFactura.Text = "Número:";
            this.lblFactura.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

            this.txtFactura.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtFactura.Font = new System.Drawing.Font("Segoe UI", 13.5F, System.Drawing.FontStyle.Bold);
            this.txtFactura.Location = new System.Drawing.Point(136, 2);
            this.txtFactura.Margin = new System.Windows.Forms.Padding(0, 2, 0, rowTxtMargin);
            this.txtFactura.MinimumSize = new System.Drawing.Size(4, 34);
            this.txtFactura.Name = "txtFactura";
            this.txtFactura.ReadOnly = true;
            this.txtFactura.Size = new System.Drawing.Size(325, 37);
            this.txtFactura.TabIndex = 1;
            this.txtFactura.TabStop = false;

            // Fila 1: Tipo Documento
            this.lblTipoDocumento.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.lblTipoDocumento.AutoSize = true;
            this.lblTipoDocumento.Font = new System.Drawing.Font("Segoe UI", 11F, System.Drawing.FontStyle.Bold);
            this.lblTipoDocumento.Location = new System.Drawing.Point(11, 55);
            this.lblTipoDocumento.Margin = new System.Windows.Forms.Padding(3, 6, 3, rowLblMargin);
            this.lblTipoDocumento.Name = "lblTipoDocumento";
            this.lblTipoDocumento.Size = new System.Drawing.Size(122, 50);
            this.lblTipoDocumento.TabIndex = 2;
            this.lblTipoDocumento.Text = "Tipo Documento:";
            this.lblTipoDocumento.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

            this.txtTipoDocumento.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtTipoDocumento.Font = new System.Drawing.Font("Segoe UI", 11.5F);
            this.txtTipoDocumento.Location = new System.Drawing.Point(136, 51);
            this.txtTipoDocumento.Margin = new System.Windows.Forms.Padding(0, 2, 0, rowTxtMargin);
            this.txtTipoDocumento.MinimumSize = new System.Drawing.Size(4, 28);
            this.txtTipoDocumento.Name = "txtTipoDocumento";
            this.txtTipoDocumento.ReadOnly = true;
            this.txtTipoDocumento.Size = new System.Drawing.Size(325, 33);
            this.txtTipoDocumento.TabIndex = 3;
            this.txtTipoDocumento.TabStop = false;

            // Fila 2: Cliente
            this.lblCliente.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.lblCliente.AutoSize = true;
            this.lblCliente.Font = new System.Drawing.Font("Segoe UI", 11F, System.Drawing.FontStyle.Bold);
            this.lblCliente.Location = new System.Drawing.Point(55, 113);
            this.lblCliente.Margin = new System.Windows.Forms.Padding(3, 6, 3, rowLblMargin);
            this.lblCliente.Name = "lblCliente";
            this.lblCliente.Size = new System.Drawing.Size(78, 25);
            this.lblCliente.TabIndex = 4;
            this.lblCliente.Text = "Cliente:";
            this.lblCliente.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

            this.txtCliente.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtCliente.Font = new System.Drawing.Font("Segoe UI", 11.5F);
            this.txtCliente.Location = new System.Drawing.Point(136, 109);
            this.txtCliente.Margin = new System.Windows.Forms.Padding(0, 2, 0, rowTxtMargin);
            this.txtCliente.MinimumSize = new System.Drawing.Size(4, 34);
            this.txtCliente.Multiline = true;
            this.txtCliente.Name = "txtCliente";
            this.txtCliente.ReadOnly = true;
            this.txtCliente.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtCliente.Size = new System.Drawing.Size(325, 114);
            this.txtCliente.TabIndex = 5;
            this.txtCliente.TabStop = false;

            // Fila 3: NIT
            this.lblNit.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.lblNit.AutoSize = true;
            this.lblNit.Font = new System.Drawing.Font("Segoe UI", 11F, System.Drawing.FontStyle.Bold);
            this.lblNit.Location = new System.Drawing.Point(55, 233);
            this.lblNit.Margin = new System.Windows.Forms.Padding(3, 0, 3, rowLblMargin);
            this.lblNit.Name = "lblNit";
            this.lblNit.Size = new System.Drawing.Size(78, 50);
            this.lblNit.TabIndex = 6;
            this.lblNit.Text = "NIT del Cliente:";
            this.lblNit.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

            this.txtNit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtNit.Font = new System.Drawing.Font("Segoe UI", 11.5F);
            this.txtNit.Location = new System.Drawing.Point(136, 233);
            this.txtNit.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.txtNit.MinimumSize = new System.Drawing.Size(4, 26);
            this.txtNit.Name = "txtNit";
            this.txtNit.ReadOnly = true;
            this.txtNit.Size = new System.Drawing.Size(325, 33);
            this.txtNit.TabIndex = 7;
            this.txtNit.TabStop = false;

            // Fila 4: Fecha
            this.lblFecha.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.lblFecha.AutoSize = true;
            this.lblFecha.Font = new System.Drawing.Font("Segoe UI", 11F, System.Drawing.FontStyle.Bold);
            this.lblFecha.Location = new System.Drawing.Point(66, 285);
            this.lblFecha.Margin = new System.Windows.Forms.Padding(3, 0, 3, rowLblMargin);
            this.lblFecha.Name = "lblFecha";
            this.lblFecha.Size = new System.Drawing.Size(67, 25);
            this.lblFecha.TabIndex = 8;
            this.lblFecha.Text = "Fecha:";
            this.lblFecha.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

            this.txtFecha.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtFecha.Font = new System.Drawing.Font("Segoe UI", 11.5F);
            this.txtFecha.Location = new System.Drawing.Point(136, 285);
            this.txtFecha.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.txtFecha.MinimumSize = new System.Drawing.Size(4, 26);
            this.txtFecha.Name = "txtFecha";
            this.txtFecha.ReadOnly = true;
            this.txtFecha.Size = new System.Drawing.Size(325, 33);
            this.txtFecha.TabIndex = 9;
            this.txtFecha.TabStop = false;

            // Fila 5: Total
            this.lblTotal.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.lblTotal.AutoSize = true;
            this.lblTotal.Font = new System.Drawing.Font("Segoe UI", 11F, System.Drawing.FontStyle.Bold);
            this.lblTotal.Location = new System.Drawing.Point(73, 326);
            this.lblTotal.Margin = new System.Windows.Forms.Padding(3, 0, 3, 2);
            this.lblTotal.Name = "lblTotal";
            this.lblTotal.Size = new System.Drawing.Size(60, 25);
            this.lblTotal.TabIndex = 10;
            this.lblTotal.Text = "Total:";
            this.lblTotal.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

            this.txtTotal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtTotal.Font = new System.Drawing.Font("Segoe UI", 11.5F);
            this.txtTotal.Location = new System.Drawing.Point(136, 326);
            this.txtTotal.Margin = new System.Windows.Forms.Padding(0);
            this.txtTotal.MinimumSize = new System.Drawing.Size(4, 26);
            this.txtTotal.Name = "txtTotal";
            this.txtTotal.ReadOnly = true;
            this.txtTotal.Size = new System.Drawing.Size(325, 33);
            this.txtTotal.TabIndex = 11;
            this.txtTotal.TabStop = false;

            // 
            // grpDest
            // 
            this.grpDest.Controls.Add(this.tblDest);
            this.grpDest.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpDest.Location = new System.Drawing.Point(506, 59);
            this.grpDest.Name = "grpDest";
            this.grpDest.Padding = new System.Windows.Forms.Padding(12);
            this.grpDest.Size = new System.Drawing.Size(397, 411);
            this.grpDest.TabIndex = 1;
            this.grpDest.TabStop = false;
            this.grpDest.Text = "Correos electrónicos";

            // 
            // tblDest
            // 
            this.tblDest.ColumnCount = 2;
            this.tblDest.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tblDest.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tblDest.Controls.Add(this.lblEmail, 0, 0);
            this.tblDest.Controls.Add(this.txtEmail, 1, 0);
            this.tblDest.Controls.Add(this.btnAgregar, 0, 1);
            this.tblDest.Controls.Add(this.lblNavegar, 0, 2);
            this.tblDest.Controls.Add(this.lstCorreosElectronicos, 0, 3);
            this.tblDest.Controls.Add(this.panelDestButtons, 0, 5);
            this.tblDest.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tblDest.Location = new System.Drawing.Point(12, 32);
            this.tblDest.Name = "tblDest";
            this.tblDest.RowCount = 6;
            this.tblDest.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tblDest.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tblDest.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tblDest.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tblDest.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 6F));
            this.tblDest.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tblDest.Size = new System.Drawing.Size(373, 367);
            this.tblDest.TabIndex = 0;

            const int destRowSpacing = 6;

            // Fila 0: Correo(F1)
            this.lblEmail.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblEmail.AutoSize = true;
            this.lblEmail.Font = new System.Drawing.Font("Segoe UI", 11F, System.Drawing.FontStyle.Bold);
            this.lblEmail.Location = new System.Drawing.Point(3, 7);
            this.lblEmail.Margin = new System.Windows.Forms.Padding(3, 6, 3, 2);
            this.lblEmail.Name = "lblEmail";
            this.lblEmail.Size = new System.Drawing.Size(114, 25);
            this.lblEmail.TabIndex = 0;
            this.lblEmail.Text = "Correo(F1):";
            this.lblEmail.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.txtEmail.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtEmail.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.txtEmail.Location = new System.Drawing.Point(123, 3);
            this.txtEmail.Name = "txtEmail";
            this.txtEmail.Size = new System.Drawing.Size(247, 30);
            this.txtEmail.TabIndex = 1;
            this.txtEmail.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtEmail_KeyPress);

            // Fila 1: Agregar(F2)
            this.tblDest.SetColumnSpan(this.btnAgregar, 2);
            this.btnAgregar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnAgregar.Font = new System.Drawing.Font("Segoe UI", 11F, System.Drawing.FontStyle.Bold);
            this.btnAgregar.Location = new System.Drawing.Point(3, 39);
            this.btnAgregar.Margin = new System.Windows.Forms.Padding(3, 3, 3, destRowSpacing);
            this.btnAgregar.MinimumSize = new System.Drawing.Size(0, 34);
            this.btnAgregar.Name = "btnAgregar";
            this.btnAgregar.Size = new System.Drawing.Size(367, 34);
            this.btnAgregar.TabIndex = 2;
            this.btnAgregar.Text = "Agregar(F2)";
            this.btnAgregar.UseVisualStyleBackColor = true;
            this.btnAgregar.Click += new System.EventHandler(this.btnAgregar_Click);

            // Fila 2: Navegar
            this.lblNavegar.AutoSize = true;
            this.tblDest.SetColumnSpan(this.lblNavegar, 2);
            this.lblNavegar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblNavegar.Font = new System.Drawing.Font("Segoe UI", 8.5F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic);
            this.lblNavegar.ForeColor = System.Drawing.Color.Black;
            this.lblNavegar.Location = new System.Drawing.Point(3, 79);
            this.lblNavegar.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.lblNavegar.Name = "lblNavegar";
            this.lblNavegar.Size = new System.Drawing.Size(367, 20);
            this.lblNavegar.TabIndex = 3;
            this.lblNavegar.Text = "Presione (F3) para navegar en la lista";
            this.lblNavegar.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            // Fila 3: Lista
            this.tblDest.SetColumnSpan(this.lstCorreosElectronicos, 2);
            this.lstCorreosElectronicos.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstCorreosElectronicos.Font = new System.Drawing.Font("Segoe UI", 11F);
            this.lstCorreosElectronicos.IntegralHeight = false;
            this.lstCorreosElectronicos.ItemHeight = 25;
            this.lstCorreosElectronicos.Location = new System.Drawing.Point(3, 105);
            this.lstCorreosElectronicos.Name = "lstCorreosElectronicos";
            this.lstCorreosElectronicos.Size = new System.Drawing.Size(367, 213);
            this.lstCorreosElectronicos.TabIndex = 4;

            // Fila 5: Quitar(F4) / Limpiar(F5)
            this.panelDestButtons.ColumnCount = 2;
            this.tblDest.SetColumnSpan(this.panelDestButtons, 2);
            this.panelDestButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.panelDestButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.panelDestButtons.Controls.Add(this.btnQuitar, 0, 0);
            this.panelDestButtons.Controls.Add(this.btnLimpiar, 1, 0);
            this.panelDestButtons.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelDestButtons.Location = new System.Drawing.Point(0, 327);
            this.panelDestButtons.Margin = new System.Windows.Forms.Padding(0);
            this.panelDestButtons.Name = "panelDestButtons";
            this.panelDestButtons.RowCount = 1;
            this.panelDestButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.panelDestButtons.Size = new System.Drawing.Size(373, 40);
            this.panelDestButtons.TabIndex = 5;

            this.btnQuitar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnQuitar.Font = new System.Drawing.Font("Segoe UI", 9.5F, System.Drawing.FontStyle.Bold);
            this.btnQuitar.Location = new System.Drawing.Point(3, 3);
            this.btnQuitar.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
            this.btnQuitar.Name = "btnQuitar";
            this.btnQuitar.Size = new System.Drawing.Size(177, 34);
            this.btnQuitar.TabIndex = 0;
            this.btnQuitar.Text = "Quitar seleccionado(F4)";
            this.btnQuitar.UseVisualStyleBackColor = true;
            this.btnQuitar.Click += new System.EventHandler(this.btnQuitar_Click);

            this.btnLimpiar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnLimpiar.Font = new System.Drawing.Font("Segoe UI", 9.5F, System.Drawing.FontStyle.Bold);
            this.btnLimpiar.Location = new System.Drawing.Point(192, 3);
            this.btnLimpiar.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            this.btnLimpiar.Name = "btnLimpiar";
            this.btnLimpiar.Size = new System.Drawing.Size(178, 34);
            this.btnLimpiar.TabIndex = 1;
            this.btnLimpiar.Text = "Limpiar lista(F5)";
            this.btnLimpiar.UseVisualStyleBackColor = true;
            this.btnLimpiar.Click += new System.EventHandler(this.btnLimpiar_Click);

            // 
            // panelBottom
            // 
            this.panelBottom.ColumnCount = 1;
            this.layoutRoot.SetColumnSpan(this.panelBottom, 2);
            this.panelBottom.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.panelBottom.Controls.Add(this.btnEnviar, 0, 0);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelBottom.Location = new System.Drawing.Point(15, 476);
            this.panelBottom.MinimumSize = new System.Drawing.Size(0, 54);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.RowCount = 1;
            this.panelBottom.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.panelBottom.Size = new System.Drawing.Size(888, 57);
            this.panelBottom.TabIndex = 2;

            this.btnEnviar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnEnviar.Font = new System.Drawing.Font("Segoe UI", 13.5F, System.Drawing.FontStyle.Bold);
            this.btnEnviar.Location = new System.Drawing.Point(3, 3);
            this.btnEnviar.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
            this.btnEnviar.MinimumSize = new System.Drawing.Size(0, 45);
            this.btnEnviar.Name = "btnEnviar";
            this.btnEnviar.Size = new System.Drawing.Size(882, 53);
            this.btnEnviar.TabIndex = 5;
            this.btnEnviar.Text = "Enviar Correo Electrónico(F12)";
            this.btnEnviar.UseVisualStyleBackColor = true;
            this.btnEnviar.Click += new System.EventHandler(this.btnEnviar_Click);

            // 
            // FrmReenviarFE_Email
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(918, 542);
            this.Controls.Add(this.layoutRoot);
            this.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.KeyPreview = true;
            this.Name = "FrmReenviarFE_Email";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Bradavel - Reenviar Correo de Factura Electrónica / DE-POS Electrónico";
            this.Load += new System.EventHandler(this.FrmReenviarFE_Email_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmReenviarFE_Email_KeyDown);
            this.layoutRoot.ResumeLayout(false);
            this.layoutRoot.PerformLayout();
            this.grpFactura.ResumeLayout(false);
            this.tblFactura.ResumeLayout(false);
            this.tblFactura.PerformLayout();
            this.grpDest.ResumeLayout(false);
            this.tblDest.ResumeLayout(false);
            this.tblDest.PerformLayout();
            this.panelDestButtons.ResumeLayout(false);
            this.panelBottom.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
