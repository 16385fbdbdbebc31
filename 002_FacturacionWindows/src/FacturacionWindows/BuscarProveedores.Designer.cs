namespace FacturacionWindows
{
    partial class BuscarProveedores
    {
        /// <summary>
        /// Variable del diseñador necesaria.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Limpiar los recursos que se estén usando.
        /// </summary>
        /// <param name="disposing">true si los recursos administrados se deben desechar; false en caso contrario.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Código generado por el Diseñador de Windows Forms

        /// <summary>
        /// Método necesario para admitir el Diseñador. No se puede modificar
        /// el contenido de este método con el editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel4 = new System.Windows.Forms.Panel();
            this.txtNumIdentidad = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.txtNombreComercial = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.grvProveedores = new System.Windows.Forms.DataGridView();
            this.btnBuscar = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.ddlActivo = new System.Windows.Forms.ComboBox();
            this.panel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grvProveedores)).BeginInit();
            this.SuspendLayout();
            // 
            // panel4
            // 
            this.panel4.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel4.Controls.Add(this.label2);
            this.panel4.Controls.Add(this.ddlActivo);
            this.panel4.Controls.Add(this.txtNumIdentidad);
            this.panel4.Controls.Add(this.label12);
            this.panel4.Controls.Add(this.label13);
            this.panel4.Controls.Add(this.txtNombreComercial);
            this.panel4.Location = new System.Drawing.Point(22, 43);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(1042, 63);
            this.panel4.TabIndex = 38;
            // 
            // txtNumIdentidad
            // 
            this.txtNumIdentidad.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F);
            this.txtNumIdentidad.Location = new System.Drawing.Point(9, 22);
            this.txtNumIdentidad.Name = "txtNumIdentidad";
            this.txtNumIdentidad.Size = new System.Drawing.Size(241, 29);
            this.txtNumIdentidad.TabIndex = 0;
            this.txtNumIdentidad.Click += new System.EventHandler(this.txtTodos_Enter);
            this.txtNumIdentidad.Enter += new System.EventHandler(this.txtTodos_Enter);
            this.txtNumIdentidad.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold);
            this.label12.Location = new System.Drawing.Point(61, 6);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(136, 13);
            this.label12.TabIndex = 18;
            this.label12.Text = "NUM. IDENTIFICACIÓN";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold);
            this.label13.Location = new System.Drawing.Point(503, 6);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(132, 13);
            this.label13.TabIndex = 19;
            this.label13.Text = "NOMBRE COMERCIAL";
            // 
            // txtNombreComercial
            // 
            this.txtNombreComercial.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F);
            this.txtNombreComercial.Location = new System.Drawing.Point(256, 22);
            this.txtNombreComercial.Name = "txtNombreComercial";
            this.txtNombreComercial.Size = new System.Drawing.Size(627, 29);
            this.txtNombreComercial.TabIndex = 1;
            this.txtNombreComercial.Click += new System.EventHandler(this.txtTodos_Enter);
            this.txtNombreComercial.Enter += new System.EventHandler(this.txtTodos_Enter);
            this.txtNombreComercial.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 15F, System.Drawing.FontStyle.Bold);
            this.label1.ForeColor = System.Drawing.Color.Blue;
            this.label1.Location = new System.Drawing.Point(17, 5);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(270, 25);
            this.label1.TabIndex = 39;
            this.label1.Text = "BUSCAR PROVEEDORES";
            // 
            // grvProveedores
            // 
            this.grvProveedores.AllowUserToAddRows = false;
            this.grvProveedores.AllowUserToDeleteRows = false;
            this.grvProveedores.AllowUserToResizeColumns = false;
            this.grvProveedores.AllowUserToResizeRows = false;
            this.grvProveedores.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.grvProveedores.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grvProveedores.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.grvProveedores.Location = new System.Drawing.Point(22, 112);
            this.grvProveedores.MultiSelect = false;
            this.grvProveedores.Name = "grvProveedores";
            this.grvProveedores.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.grvProveedores.Size = new System.Drawing.Size(1042, 350);
            this.grvProveedores.TabIndex = 3;
            this.grvProveedores.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.grvProveedores_CellDoubleClick);
            this.grvProveedores.KeyDown += new System.Windows.Forms.KeyEventHandler(this.grvProveedores_KeyDown);
            // 
            // btnBuscar
            // 
            this.btnBuscar.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.btnBuscar.Location = new System.Drawing.Point(859, 5);
            this.btnBuscar.Name = "btnBuscar";
            this.btnBuscar.Size = new System.Drawing.Size(205, 34);
            this.btnBuscar.TabIndex = 4;
            this.btnBuscar.Text = "&BUSCAR PROVEEDORES (F12)";
            this.btnBuscar.UseVisualStyleBackColor = true;
            this.btnBuscar.Click += new System.EventHandler(this.btnBuscar_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold);
            this.label2.Location = new System.Drawing.Point(922, 6);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(73, 12);
            this.label2.TabIndex = 53;
            this.label2.Text = "ESTADO (F3)";
            // 
            // ddlActivo
            // 
            this.ddlActivo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlActivo.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.ddlActivo.FormattingEnabled = true;
            this.ddlActivo.Items.AddRange(new object[] {
            "TODOS",
            "ACTIVO",
            "INACTIVO "});
            this.ddlActivo.Location = new System.Drawing.Point(889, 22);
            this.ddlActivo.Name = "ddlActivo";
            this.ddlActivo.Size = new System.Drawing.Size(142, 28);
            this.ddlActivo.TabIndex = 52;
            // 
            // BuscarProveedores
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(1084, 465);
            this.Controls.Add(this.btnBuscar);
            this.Controls.Add(this.panel4);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.grvProveedores);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(1100, 504);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(1100, 504);
            this.Name = "BuscarProveedores";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Buscar Proveedores";
            this.Load += new System.EventHandler(this.BuscarProveedores_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.BuscarProveedores_KeyDown);
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grvProveedores)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.TextBox txtNumIdentidad;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.TextBox txtNombreComercial;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.DataGridView grvProveedores;
        private System.Windows.Forms.Button btnBuscar;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox ddlActivo;
    }
}
