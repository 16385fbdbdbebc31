namespace FacturacionWindows
{
    partial class BuscarDetalleFacturaVenta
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
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.lblTituloFormulario = new System.Windows.Forms.Label();
            this.grvItems = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.grvItems)).BeginInit();
            this.SuspendLayout();
            // 
            // lblTituloFormulario
            // 
            this.lblTituloFormulario.AutoSize = true;
            this.lblTituloFormulario.Font = new System.Drawing.Font("Microsoft Sans Serif", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTituloFormulario.ForeColor = System.Drawing.Color.Blue;
            this.lblTituloFormulario.Location = new System.Drawing.Point(17, 5);
            this.lblTituloFormulario.Name = "lblTituloFormulario";
            this.lblTituloFormulario.Size = new System.Drawing.Size(390, 25);
            this.lblTituloFormulario.TabIndex = 39;
            this.lblTituloFormulario.Text = "BUSCAR DETALLE FACTURA VENTA";
            // 
            // grvItems
            // 
            this.grvItems.AllowUserToAddRows = false;
            this.grvItems.AllowUserToDeleteRows = false;
            this.grvItems.AllowUserToResizeColumns = false;
            this.grvItems.AllowUserToResizeRows = false;
            this.grvItems.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F);
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.grvItems.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.grvItems.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F);
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.grvItems.DefaultCellStyle = dataGridViewCellStyle2;
            this.grvItems.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.grvItems.Location = new System.Drawing.Point(2, 50);
            this.grvItems.Name = "grvItems";
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.grvItems.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.grvItems.RowHeadersWidth = 25;
            this.grvItems.RowTemplate.ReadOnly = true;
            this.grvItems.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.grvItems.Size = new System.Drawing.Size(1180, 572);
            this.grvItems.TabIndex = 64;
            this.grvItems.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.grvItems_CellDoubleClick);
            this.grvItems.KeyDown += new System.Windows.Forms.KeyEventHandler(this.grvItems_KeyDown);
            // 
            // BuscarDetalleFacturaVenta
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(1185, 624);
            this.Controls.Add(this.grvItems);
            this.Controls.Add(this.lblTituloFormulario);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(1201, 662);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(1201, 662);
            this.Name = "BuscarDetalleFacturaVenta";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Buscar Detalle Factura Venta";
            this.Load += new System.EventHandler(this.BuscarDetalleFacturaVenta_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.BuscarDetalleFacturaVenta_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.grvItems)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblTituloFormulario;
        private System.Windows.Forms.DataGridView grvItems;
    }
}
