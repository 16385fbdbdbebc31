namespace FacturacionWindows
{
    partial class BuscarClientes
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.DataGridView grvClientes;
        private System.Windows.Forms.Button btnBuscar;
        private System.Windows.Forms.TextBox txtNombresApellidosNombreComercialRazonSocial;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.ComboBox ddlActivo;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtNumeroDocumentoIdentidadCompleto;
        private System.Windows.Forms.GroupBox groupBox1;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.label1 = new System.Windows.Forms.Label();
            this.grvClientes = new System.Windows.Forms.DataGridView();
            this.btnBuscar = new System.Windows.Forms.Button();
            this.txtNombresApellidosNombreComercialRazonSocial = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.ddlActivo = new System.Windows.Forms.ComboBox();
            this.label12 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.txtNumeroDocumentoIdentidadCompleto = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.grvClientes)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.Blue;
            this.label1.Location = new System.Drawing.Point(17, 5);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(213, 25);
            this.label1.TabIndex = 39;
            this.label1.Text = "BUSCAR CLIENTES";
            // 
            // grvClientes
            // 
            this.grvClientes.AllowUserToAddRows = false;
            this.grvClientes.AllowUserToDeleteRows = false;
            this.grvClientes.AllowUserToResizeColumns = false;
            this.grvClientes.AllowUserToResizeRows = false;
            this.grvClientes.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F);
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.grvClientes.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.grvClientes.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F);
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.grvClientes.DefaultCellStyle = dataGridViewCellStyle2;
            this.grvClientes.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.grvClientes.Location = new System.Drawing.Point(2, 122);
            this.grvClientes.MultiSelect = false;
            this.grvClientes.Name = "grvClientes";
            this.grvClientes.RowHeadersWidth = 25;
            this.grvClientes.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.grvClientes.Size = new System.Drawing.Size(1180, 500);
            this.grvClientes.TabIndex = 3;
            this.grvClientes.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.grvClientes_CellDoubleClick);
            this.grvClientes.KeyDown += new System.Windows.Forms.KeyEventHandler(this.grvClientes_KeyDown);
            // 
            // btnBuscar
            // 
            this.btnBuscar.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBuscar.Location = new System.Drawing.Point(1010, 5);
            this.btnBuscar.Name = "btnBuscar";
            this.btnBuscar.Size = new System.Drawing.Size(162, 34);
            this.btnBuscar.TabIndex = 4;
            this.btnBuscar.Text = "&BUSCAR CLIENTES (F12)";
            this.btnBuscar.UseVisualStyleBackColor = true;
            this.btnBuscar.Click += new System.EventHandler(this.btnBuscar_Click);
            // 
            // txtNombresApellidosNombreComercialRazonSocial
            // 
            this.txtNombresApellidosNombreComercialRazonSocial.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtNombresApellidosNombreComercialRazonSocial.Location = new System.Drawing.Point(262, 32);
            this.txtNombresApellidosNombreComercialRazonSocial.Name = "txtNombresApellidosNombreComercialRazonSocial";
            this.txtNombresApellidosNombreComercialRazonSocial.Size = new System.Drawing.Size(719, 29);
            this.txtNombresApellidosNombreComercialRazonSocial.TabIndex = 1;
            this.txtNombresApellidosNombreComercialRazonSocial.Click += new System.EventHandler(this.txtTodos_Enter);
            this.txtNombresApellidosNombreComercialRazonSocial.Enter += new System.EventHandler(this.txtTodos_Enter);
            this.txtNombresApellidosNombreComercialRazonSocial.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label13.Location = new System.Drawing.Point(560, 16);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(77, 12);
            this.label13.TabIndex = 19;
            this.label13.Text = "NOMBRE (F2)";
            // 
            // ddlActivo
            // 
            this.ddlActivo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlActivo.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ddlActivo.FormattingEnabled = true;
            this.ddlActivo.Items.AddRange(new object[] {
            "TODOS",
            "ACTIVO",
            "INACTIVO "});
            this.ddlActivo.Location = new System.Drawing.Point(993, 32);
            this.ddlActivo.Name = "ddlActivo";
            this.ddlActivo.Size = new System.Drawing.Size(142, 28);
            this.ddlActivo.TabIndex = 6;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label12.Location = new System.Drawing.Point(44, 16);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(170, 12);
            this.label12.TabIndex = 18;
            this.label12.Text = "NÚMERO DE DOCUMENTO (F1)";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(1025, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(73, 12);
            this.label2.TabIndex = 51;
            this.label2.Text = "ESTADO (F3)";
            // 
            // txtNumeroDocumentoIdentidadCompleto
            // 
            this.txtNumeroDocumentoIdentidadCompleto.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtNumeroDocumentoIdentidadCompleto.Location = new System.Drawing.Point(8, 32);
            this.txtNumeroDocumentoIdentidadCompleto.Name = "txtNumeroDocumentoIdentidadCompleto";
            this.txtNumeroDocumentoIdentidadCompleto.Size = new System.Drawing.Size(241, 29);
            this.txtNumeroDocumentoIdentidadCompleto.TabIndex = 0;
            this.txtNumeroDocumentoIdentidadCompleto.Click += new System.EventHandler(this.txtTodos_Enter);
            this.txtNumeroDocumentoIdentidadCompleto.Enter += new System.EventHandler(this.txtTodos_Enter);
            this.txtNumeroDocumentoIdentidadCompleto.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.txtNombresApellidosNombreComercialRazonSocial);
            this.groupBox1.Controls.Add(this.txtNumeroDocumentoIdentidadCompleto);
            this.groupBox1.Controls.Add(this.label13);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.ddlActivo);
            this.groupBox1.Controls.Add(this.label12);
            this.groupBox1.Location = new System.Drawing.Point(22, 38);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(1150, 69);
            this.groupBox1.TabIndex = 40;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Filtros";
            // 
            // BuscarClientes
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(1185, 623);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnBuscar);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.grvClientes);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(1201, 662);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(1201, 662);
            this.Name = "BuscarClientes";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Buscar Clientes";
            this.Load += new System.EventHandler(this.BuscarClientes_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.BuscarClientes_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.grvClientes)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
