namespace FacturacionWindows
{
    partial class BuscarProductos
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
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.label1 = new System.Windows.Forms.Label();
            this.grvProductos = new System.Windows.Forms.DataGridView();
            this.btnBuscar = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.ddlFamilias = new System.Windows.Forms.ComboBox();
            this.label12 = new System.Windows.Forms.Label();
            this.ddlMarcas = new System.Windows.Forms.ComboBox();
            this.label13 = new System.Windows.Forms.Label();
            this.txtCodigoProductoHerramienta = new System.Windows.Forms.TextBox();
            this.txtProductoHerramienta = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtReferencia = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.grvProductos)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.Blue;
            this.label1.Location = new System.Drawing.Point(4, 5);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(244, 25);
            this.label1.TabIndex = 39;
            this.label1.Text = "BUSCAR PRODUCTOS";
            // 
            // grvProductos
            // 
            this.grvProductos.AllowUserToAddRows = false;
            this.grvProductos.AllowUserToDeleteRows = false;
            this.grvProductos.AllowUserToResizeColumns = false;
            this.grvProductos.AllowUserToResizeRows = false;
            this.grvProductos.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F);
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.grvProductos.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.grvProductos.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F);
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.grvProductos.DefaultCellStyle = dataGridViewCellStyle2;
            this.grvProductos.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.grvProductos.Location = new System.Drawing.Point(2, 122);
            this.grvProductos.MultiSelect = false;
            this.grvProductos.Name = "grvProductos";
            this.grvProductos.RowHeadersWidth = 25;
            this.grvProductos.RowTemplate.ReadOnly = true;
            this.grvProductos.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.grvProductos.Size = new System.Drawing.Size(1180, 500);
            this.grvProductos.TabIndex = 40;
            this.grvProductos.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.grvProductos_CellDoubleClick);
            this.grvProductos.Sorted += new System.EventHandler(this.grvProductos_Sorted);
            this.grvProductos.KeyDown += new System.Windows.Forms.KeyEventHandler(this.grvProductos_KeyDown);
            // 
            // btnBuscar
            // 
            this.btnBuscar.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBuscar.Location = new System.Drawing.Point(993, 5);
            this.btnBuscar.Name = "btnBuscar";
            this.btnBuscar.Size = new System.Drawing.Size(179, 34);
            this.btnBuscar.TabIndex = 41;
            this.btnBuscar.Text = "&BUSCAR PRODUCTOS (F12)";
            this.btnBuscar.UseVisualStyleBackColor = true;
            this.btnBuscar.Click += new System.EventHandler(this.btnBuscar_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.BackColor = System.Drawing.Color.Pink;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.1F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(412, 110);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(351, 12);
            this.label4.TabIndex = 52;
            this.label4.Text = "SALDO EN INVENTARIO POR DEBAJO DE LA CANTIDAD MÍNIMA \t";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(705, 16);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(76, 12);
            this.label5.TabIndex = 116;
            this.label5.Text = "FAMILIA (F3)";
            // 
            // ddlFamilias
            // 
            this.ddlFamilias.DisplayMember = "Valor";
            this.ddlFamilias.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlFamilias.DropDownWidth = 495;
            this.ddlFamilias.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ddlFamilias.FormattingEnabled = true;
            this.ddlFamilias.Location = new System.Drawing.Point(666, 32);
            this.ddlFamilias.Name = "ddlFamilias";
            this.ddlFamilias.Size = new System.Drawing.Size(159, 28);
            this.ddlFamilias.TabIndex = 114;
            this.ddlFamilias.ValueMember = "Id";
            this.ddlFamilias.SelectionChangeCommitted += new System.EventHandler(this.ddlFamilias_SelectionChangeCommitted);
            this.ddlFamilias.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label12.Location = new System.Drawing.Point(51, 16);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(73, 12);
            this.label12.TabIndex = 109;
            this.label12.Text = "CÓDIGO (F1)";
            // 
            // ddlMarcas
            // 
            this.ddlMarcas.DisplayMember = "Valor";
            this.ddlMarcas.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlMarcas.DropDownWidth = 330;
            this.ddlMarcas.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ddlMarcas.FormattingEnabled = true;
            this.ddlMarcas.Location = new System.Drawing.Point(829, 32);
            this.ddlMarcas.Name = "ddlMarcas";
            this.ddlMarcas.Size = new System.Drawing.Size(159, 28);
            this.ddlMarcas.TabIndex = 115;
            this.ddlMarcas.ValueMember = "Id";
            this.ddlMarcas.SelectionChangeCommitted += new System.EventHandler(this.ddlMarcas_SelectionChangeCommitted);
            this.ddlMarcas.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label13.Location = new System.Drawing.Point(371, 16);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(90, 12);
            this.label13.TabIndex = 110;
            this.label13.Text = "PRODUCTO (F2)";
            // 
            // txtCodigoProductoHerramienta
            // 
            this.txtCodigoProductoHerramienta.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtCodigoProductoHerramienta.Location = new System.Drawing.Point(10, 32);
            this.txtCodigoProductoHerramienta.Name = "txtCodigoProductoHerramienta";
            this.txtCodigoProductoHerramienta.Size = new System.Drawing.Size(159, 29);
            this.txtCodigoProductoHerramienta.TabIndex = 107;
            this.txtCodigoProductoHerramienta.Click += new System.EventHandler(this.txtTodos_Enter);
            this.txtCodigoProductoHerramienta.Enter += new System.EventHandler(this.txtTodos_Enter);
            this.txtCodigoProductoHerramienta.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // txtProductoHerramienta
            // 
            this.txtProductoHerramienta.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtProductoHerramienta.Location = new System.Drawing.Point(173, 32);
            this.txtProductoHerramienta.Name = "txtProductoHerramienta";
            this.txtProductoHerramienta.Size = new System.Drawing.Size(489, 29);
            this.txtProductoHerramienta.TabIndex = 108;
            this.txtProductoHerramienta.Click += new System.EventHandler(this.txtTodos_Enter);
            this.txtProductoHerramienta.Enter += new System.EventHandler(this.txtTodos_Enter);
            this.txtProductoHerramienta.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(870, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(71, 12);
            this.label2.TabIndex = 111;
            this.label2.Text = "MARCA (F4)";
            // 
            // txtReferencia
            // 
            this.txtReferencia.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtReferencia.Location = new System.Drawing.Point(993, 32);
            this.txtReferencia.Name = "txtReferencia";
            this.txtReferencia.Size = new System.Drawing.Size(147, 29);
            this.txtReferencia.TabIndex = 113;
            this.txtReferencia.Click += new System.EventHandler(this.txtTodos_Enter);
            this.txtReferencia.Enter += new System.EventHandler(this.txtTodos_Enter);
            this.txtReferencia.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(1013, 16);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(101, 12);
            this.label3.TabIndex = 112;
            this.label3.Text = "REFERENCIA (F5)";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.txtProductoHerramienta);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.ddlFamilias);
            this.groupBox1.Controls.Add(this.txtReferencia);
            this.groupBox1.Controls.Add(this.label12);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.ddlMarcas);
            this.groupBox1.Controls.Add(this.txtCodigoProductoHerramienta);
            this.groupBox1.Controls.Add(this.label13);
            this.groupBox1.Location = new System.Drawing.Point(22, 39);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(1150, 69);
            this.groupBox1.TabIndex = 117;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Filtros de Busqueda";
            // 
            // BuscarProductos
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(1185, 623);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.btnBuscar);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.grvProductos);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(1201, 662);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(1201, 662);
            this.Name = "BuscarProductos";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Buscar Productos";
            this.Load += new System.EventHandler(this.BuscarProductos_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.BuscarProductos_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.grvProductos)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.DataGridView grvProductos;
        private System.Windows.Forms.Button btnBuscar;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox ddlFamilias;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.ComboBox ddlMarcas;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.TextBox txtCodigoProductoHerramienta;
        private System.Windows.Forms.TextBox txtProductoHerramienta;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtReferencia;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.GroupBox groupBox1;
    }
}
