/*
 * A search dialog for accounting concepts. A name typed in the box is run as a query, three fixed
 * concept Ids are removed from the result, and the rest are shown in a grid. Enter or a
 * double-click sends the chosen Id back to the IngresarCE form and closes the dialog. State
 * carries over between openings through VariablesGlobales: BCCNombre holds the last search text,
 * and BusquedaConceptosContables, once set, makes Load rerun the search. The grid must be bound
 * before FormatearGrillaGrilla runs, because that method finds columns by their DataTable names.
 */
#region

using System;
using System.ComponentModel;
using System.Windows.Forms;
using FacturacionWindows.Services.Uso;

#endregion

namespace FacturacionWindows
{
    public class BuscarConceptosContables : FormBase
    {
        private Panel panel4;
        private Label label13;
        private TextBox txtNombre;
        private Label label1;
        private DataGridView grvConceptosContables;
        private Button btnBuscar;
        private IContainer components = null;

        public BuscarConceptosContables()
        {
            InitializeComponent();
            MostrarMenu = false;
            MostrarBotonCerrar = true;
        }

        private void BuscarConceptosContables_Load(object sender, EventArgs e)
        {
            try
            {
                Text = Utilidadess.AgregaVersionTextoBarraTitulo(Text);

                // Restores the text that btnBuscar_Click saved, so reopening the dialog shows the
                // previous query.
                if (VariablesGlobales.BCCNombre != null)
                {
                    txtNombre.Text = VariablesGlobales.BCCNombre;
                }

                // After any earlier search (the flag is set in btnBuscar_Click), the search reruns
                // as soon as the form loads, with a placeholder sender.
                if (VariablesGlobales.BusquedaConceptosContables) btnBuscar_Click(new object(), new EventArgs());
                ActiveControl = txtNombre;
            }
            catch (Exception ex)
            {
                MessageBox.Show(@"Error: " + ex.Message);
            }
        }

        private void BuscarConceptosContables_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // This works from any control because InitializeComponent sets KeyPreview to true.
                if (e.KeyCode == Keys.Escape) Utilidadess.CerrarFormulario(this);
            }
            catch (Exception ex)
            {
                MessageBox.Show(@"Error: " + ex.Message);
            }
        }

        private void btnBuscar_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, nameof(btnBuscar)))
            {
                try
                {
                    // The untrimmed text is saved at the next store, but the query itself uses the
                    // trimmed text.
                    VariablesGlobales.BCCNombre = null;
                    Logica.ConceptosContables elem = new Logica.ConceptosContables {Nombre = txtNombre.Text.Trim()};

                    elem.Activo = true;

                    VariablesGlobales.BCCNombre = txtNombre.Text;
                    elem.ConsultarConceptosContables();

                    // Each time a row is removed, i becomes -1 and the loop's increment brings it
                    // back to 0, so the scan restarts after every removal and no row is skipped
                    // when rows shift. For Ids [5, A, B, 7], where A and B are excluded: A goes,
                    // the scan restarts, B goes, and [5, 7] remains.
                    for (int i = 0; i < elem.DT.Rows.Count; i++)
                    {
                        // Ids are compared as strings against each enum member's integer value.
                        if (elem.DT.Rows[i]["Id"].ToString() == Convert.ToInt32(Enumeradores.ConceptosContables.DevolucionesNotasCredito).ToString() ||
                            elem.DT.Rows[i]["Id"].ToString() == Convert.ToInt32(Enumeradores.ConceptosContables.ValoresAnterioresClasificacionCE).ToString()
                            || elem.DT.Rows[i]["Id"].ToString() == Convert.ToInt32(Enumeradores.ConceptosContables.PagoAProveedores).ToString()
                           )
                        {
                            elem.DT.Rows.RemoveAt(i);
                            i = -1;
                        }
                    }

                    // Binding happens after the removals, so the excluded rows never appear in the
                    // grid.
                    grvConceptosContables.DataSource = elem.DT;
                    VariablesGlobales.BusquedaConceptosContables = true;

                    // This needs the columns generated by the binding above. If a named column is
                    // missing, the lookup returns null, the access throws, and the catch shows the
                    // message.
                    FormatearGrillaGrilla();
                    grvConceptosContables.Focus();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(@"Error: " + ex.Message);
                }
            }
        }

        private void txt_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                // Character 13 is the carriage return produced by Enter.
                if (e.KeyChar == Convert.ToChar(13))
                {
                    if (((TextBox) sender).Name == @"txtNombre")
                    {
                        // With an empty box no search runs, but focus still moves to the grid.
                        if (txtNombre.Text.Trim().Length > 0)
                        {
                            btnBuscar_Click(new object(), new EventArgs());
                        }

                        grvConceptosContables.Focus();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(@"Error: " + ex.Message);
            }
        }

        private void txtTodos_Enter(object sender, EventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show(@"Error:" + ex.Message);
            }
        }

        private void grvConceptosContables_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // A header double-click gives RowIndex -1, so the row lookup in SeleccionarFila
                // throws and this catch reports it.
                SeleccionarFila(e.RowIndex);
            }
            catch (Exception ex)
            {
                MessageBox.Show(@"Error: " + ex.Message);
            }
        }

        private void grvConceptosContables_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Enter)
                {
                    if (grvConceptosContables.Rows.Count > 0)
                    {
                        // Suppressing the key keeps the grid from moving to the next row first, so
                        // the row sent back is the one that was current.
                        e.SuppressKeyPress = true;
                        SeleccionarFila(((DataGridView) sender).CurrentRow.Index);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(@"Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Ori picks which of the five concept slots on IngresarCE gets the row's Id, then focuses
        /// the matching value box. For example, "ice-3" loads slot 3 and focuses txtValor3. If no
        /// value matches, nothing is passed back.
        /// </summary>
        private void SeleccionarFila(int intIndex)
        {
            if (VariablesGlobales.Ori == "ice-1")
            {
                ((IngresarCE) VariablesGlobales.FormIngresarCE).CargarComboConceptosContables1(Convert.ToInt32(grvConceptosContables.Rows[intIndex].Cells["Id"].Value));
                ((IngresarCE) VariablesGlobales.FormIngresarCE).txtValor1.Focus();
            }
            else if (VariablesGlobales.Ori == "ice-2")
            {
                ((IngresarCE) VariablesGlobales.FormIngresarCE).CargarComboConceptosContables2(Convert.ToInt32(grvConceptosContables.Rows[intIndex].Cells["Id"].Value));
                ((IngresarCE) VariablesGlobales.FormIngresarCE).txtValor2.Focus();
            }
            else if (VariablesGlobales.Ori == "ice-3")
            {
                ((IngresarCE) VariablesGlobales.FormIngresarCE).CargarComboConceptosContables3(Convert.ToInt32(grvConceptosContables.Rows[intIndex].Cells["Id"].Value));
                ((IngresarCE) VariablesGlobales.FormIngresarCE).txtValor3.Focus();
            }
            else if (VariablesGlobales.Ori == "ice-4")
            {
                ((IngresarCE) VariablesGlobales.FormIngresarCE).CargarComboConceptosContables4(Convert.ToInt32(grvConceptosContables.Rows[intIndex].Cells["Id"].Value));
                ((IngresarCE) VariablesGlobales.FormIngresarCE).txtValor4.Focus();
            }
            else if (VariablesGlobales.Ori == "ice-5")
            {
                ((IngresarCE) VariablesGlobales.FormIngresarCE).CargarComboConceptosContables5(Convert.ToInt32(grvConceptosContables.Rows[intIndex].Cells["Id"].Value));
                ((IngresarCE) VariablesGlobales.FormIngresarCE).txtValor5.Focus();
            }

            // The dialog closes whether or not a slot was filled.
            Utilidadess.CerrarFormulario(this);
        }

        private void FormatearGrillaGrilla()
        {
            // Hides the key, account, active and audit columns; the names must match the DataTable
            // columns.
            grvConceptosContables.Columns["Id"].Visible = false;
            grvConceptosContables.Columns["IdCuenta"].Visible = false;
            grvConceptosContables.Columns["Activo"].Visible = false;
            grvConceptosContables.Columns["IdUsuarioInserto"].Visible = false;
            grvConceptosContables.Columns["FechaInserto"].Visible = false;
            grvConceptosContables.Columns["IdUsuarioModifico"].Visible = false;
            grvConceptosContables.Columns["FechaModifico"].Visible = false;

            // Labels the visible columns in upper case to match the rest of the form.
            grvConceptosContables.Columns["Nombre"].HeaderText = @"NOMBRE";
            grvConceptosContables.Columns["Codigo"].HeaderText = @"CODIGO";
            grvConceptosContables.Columns["CuentaPuc"].HeaderText = @"CUENTA";
            grvConceptosContables.Columns["ActivoSiNo"].HeaderText = @"ACTIVO";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The grid is read-only to the user (EditProgrammatically) and selects one full row at a
        /// time. Equal minimum and maximum sizes fix the window size.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel4 = new System.Windows.Forms.Panel();
            this.label13 = new System.Windows.Forms.Label();
            this.txtNombre = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.grvConceptosContables = new System.Windows.Forms.DataGridView();
            this.btnBuscar = new System.Windows.Forms.Button();
            this.panel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grvConceptosContables)).BeginInit();
            this.SuspendLayout();
            // 
            // panel4
            // 
            this.panel4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel4.Controls.Add(this.label13);
            this.panel4.Controls.Add(this.txtNombre);
            this.panel4.Location = new System.Drawing.Point(4, 43);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(896, 63);
            this.panel4.TabIndex = 38;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label13.Location = new System.Drawing.Point(400, 6);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(58, 13);
            this.label13.TabIndex = 19;
            this.label13.Text = "NOMBRE";
            // 
            // txtNombre
            // 
            this.txtNombre.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtNombre.Location = new System.Drawing.Point(3, 22);
            this.txtNombre.Name = "txtNombre";
            this.txtNombre.Size = new System.Drawing.Size(888, 29);
            this.txtNombre.TabIndex = 1;
            this.txtNombre.Click += new System.EventHandler(this.txtTodos_Enter);
            this.txtNombre.Enter += new System.EventHandler(this.txtTodos_Enter);
            this.txtNombre.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.Blue;
            this.label1.Location = new System.Drawing.Point(-2, 5);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(383, 25);
            this.label1.TabIndex = 39;
            this.label1.Text = "BUSCAR CONCEPTOS CONTABLES";
            // 
            // grvConceptosContables
            // 
            this.grvConceptosContables.AllowUserToAddRows = false;
            this.grvConceptosContables.AllowUserToDeleteRows = false;
            this.grvConceptosContables.AllowUserToResizeColumns = false;
            this.grvConceptosContables.AllowUserToResizeRows = false;
            this.grvConceptosContables.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.grvConceptosContables.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grvConceptosContables.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.grvConceptosContables.Location = new System.Drawing.Point(4, 112);
            this.grvConceptosContables.MultiSelect = false;
            this.grvConceptosContables.Name = "grvConceptosContables";
            this.grvConceptosContables.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.grvConceptosContables.Size = new System.Drawing.Size(896, 350);
            this.grvConceptosContables.TabIndex = 40;
            this.grvConceptosContables.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.grvConceptosContables_CellDoubleClick);
            this.grvConceptosContables.KeyDown += new System.Windows.Forms.KeyEventHandler(this.grvConceptosContables_KeyDown);
            // 
            // btnBuscar
            // 
            this.btnBuscar.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBuscar.Location = new System.Drawing.Point(695, 5);
            this.btnBuscar.Name = "btnBuscar";
            this.btnBuscar.Size = new System.Drawing.Size(205, 34);
            this.btnBuscar.TabIndex = 41;
            this.btnBuscar.Text = "&BUSCAR CONCEPTOS CONTABLES";
            this.btnBuscar.UseVisualStyleBackColor = true;
            this.btnBuscar.Click += new System.EventHandler(this.btnBuscar_Click);
            // 
            // BuscarConceptosContables
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(903, 466);
            this.Controls.Add(this.btnBuscar);
            this.Controls.Add(this.panel4);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.grvConceptosContables);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(919, 504);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(919, 504);
            this.Name = "BuscarConceptosContables";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Buscar Conceptos Contables";
            this.Load += new System.EventHandler(this.BuscarConceptosContables_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.BuscarConceptosContables_KeyDown);
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grvConceptosContables)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
