using System.Drawing;
using System.Windows.Forms;
using System;

namespace FacturacionWindows
{
    partial class ListasPreciosXProducto
    {
        /// <summary>
        ///  Variable del diseñador requerida.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Limpiar los recursos que se estén utilizando.
        /// </summary>
        /// <param name="disposing">
        ///  true si los recursos administrados se deben desechar; de lo contrario, false.
        /// </param>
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
        ///  Método necesario para admitir el Diseñador. No se puede modificar
        ///  el contenido de este método con el editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            label1 = new Label();
            grvListasPreciosXProductos = new DataGridView();
            ((System.ComponentModel.ISupportInitialize)grvListasPreciosXProductos).BeginInit();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new Font("Microsoft Sans Serif", 15F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            label1.ForeColor = Color.Blue;
            label1.Location = new Point(17, 5);
            label1.Name = "label1";
            label1.Size = new Size(226, 25);
            label1.TabIndex = 40;
            label1.Text = "LISTAS DE PRECIOS";
            // 
            // grvListasPreciosXProductos
            // 
            grvListasPreciosXProductos.AllowUserToAddRows = false;
            grvListasPreciosXProductos.AllowUserToDeleteRows = false;
            grvListasPreciosXProductos.AllowUserToResizeColumns = false;
            grvListasPreciosXProductos.AllowUserToResizeRows = false;
            grvListasPreciosXProductos.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            grvListasPreciosXProductos.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            grvListasPreciosXProductos.EditMode = DataGridViewEditMode.EditProgrammatically;
            grvListasPreciosXProductos.Location = new Point(17, 58);
            grvListasPreciosXProductos.MultiSelect = false;
            grvListasPreciosXProductos.Name = "grvListasPreciosXProductos";
            grvListasPreciosXProductos.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grvListasPreciosXProductos.Size = new Size(1150, 350);
            grvListasPreciosXProductos.TabIndex = 41;
            grvListasPreciosXProductos.CellDoubleClick += new DataGridViewCellEventHandler(grvListasPreciosXProductos_CellDoubleClick);
            // 
            // ListasPreciosXProducto
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            ClientSize = new Size(1184, 418);
            Controls.Add(grvListasPreciosXProductos);
            Controls.Add(label1);
            KeyPreview = true;
            MaximumSize = new Size(1200, 456);
            MinimumSize = new Size(1200, 456);
            Name = "ListasPreciosXProducto";
            Text = "ListasPreciosXProducto";
            Load += new EventHandler(ListasPreciosXProducto_Load);
            KeyDown += new KeyEventHandler(ListasPreciosXProducto_KeyDown);
            ((System.ComponentModel.ISupportInitialize)grvListasPreciosXProductos).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private Label label1;
        private DataGridView grvListasPreciosXProductos;
    }
}
