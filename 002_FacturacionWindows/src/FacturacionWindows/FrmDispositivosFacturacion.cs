/*
 * Shows the billing devices in a read-only grid and manages them through FrmEditarDispositivo and
 * the device service. Adding passes id 0 to the editor, and editing passes the id of the current
 * row. The grid is reloaded from the service after the editor closes with OK or after any delete
 * attempt.
 */
using FacturacionWindows.Formularios;
using FacturacionWindows.Services;
using System;
using System.Windows.Forms;

namespace FacturacionWindows
{
    /// <summary>
    /// Lista los dispositivos de facturación y abre FrmEditarDispositivo para agregar o modificar.
    /// </summary>
    public class FrmDispositivosFacturacion : FormBase
    {
        private readonly DispositivoFacturacionService _service;

        private DataGridView grvDispositivos;
        private Button btnNuevo;
        private Button btnEditar;
        private Button btnEliminar;

        public FrmDispositivosFacturacion()
        {
            InitializeComponent();
            _service = new DispositivoFacturacionService();
            MostrarMenu = true;
            MostrarBotonCerrar = false;
            ItemMenuActivo = MenuItemActivo.GestionDispositivos;
        }

        private void FrmDispositivosFacturacion_Load(object sender, EventArgs e)
        {
            try
            {
                // A failure here, whether in the title or the first load, is shown with its
                // technical detail instead of escaping the Load event.
                Text = Utilidadess.AgregaVersionTextoBarraTitulo(Text);
                CargarDispositivos();
            }
            catch (Exception ex)
            {
                FrmMensaje.Mostrar(this, MensajeConfig.Crear()
                    .ConTitulo("Error al cargar")
                    .ConMensaje("No se pudieron cargar los dispositivos.")
                    .ConDetalle(ex.ToString())
                    .ComoError().MostrandoDetalleTecnico());
            }
        }

        private void CargarDispositivos()
        {
            grvDispositivos.DataSource = _service.ObtenerTodos();
        }

        private int IdSeleccionado()
        {
            // Returns 0 when there is no current row. Callers treat any id of 0 or less as nothing
            // selected.
            if (grvDispositivos.CurrentRow == null) return 0;
            return Convert.ToInt32(grvDispositivos.CurrentRow.Cells["Id"].Value);
        }

        private void btnNuevo_Click(object sender, EventArgs e)
        {
            AbrirEditor(0);
        }

        private void btnEditar_Click(object sender, EventArgs e)
        {
            int id = IdSeleccionado();
            // Ignored when nothing is selected, so an empty grid never opens the editor with id 0,
            // which is the value Nuevo uses.
            if (id > 0) AbrirEditor(id);
        }

        private void grvDispositivos_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Uses the current row rather than e.RowIndex, so whichever row is current gets
            // edited.
            btnEditar_Click(sender, e);
        }

        private void AbrirEditor(int id)
        {
            using (FrmEditarDispositivo formulario = new FrmEditarDispositivo())
            {
                formulario.CargarDispositivo(id);
                // Reloads only when the editor ends with OK, so a cancel leaves the grid as it
                // was.
                if (formulario.ShowDialog(this) == DialogResult.OK)
                    CargarDispositivos();
            }
        }

        private void btnEliminar_Click(object sender, EventArgs e)
        {
            int id = IdSeleccionado();
            if (id <= 0) return;
            if (MessageBox.Show("¿Eliminar el dispositivo seleccionado?", "Dispositivos de facturación", MessageBoxButtons.YesNo) != DialogResult.Yes)
                return;
            OperacionResultado resultado = _service.Eliminar(id);
            // The service's message is shown whether or not the deletion succeeded, and the grid
            // is reloaded either way.
            MessageBox.Show(resultado.Mensaje);
            CargarDispositivos();
        }

        private void InitializeComponent()
        {
            this.grvDispositivos = new System.Windows.Forms.DataGridView();
            this.btnNuevo = new System.Windows.Forms.Button();
            this.btnEditar = new System.Windows.Forms.Button();
            this.btnEliminar = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.grvDispositivos)).BeginInit();
            this.SuspendLayout();
            // 
            // grvDispositivos
            // 
            this.grvDispositivos.AllowUserToAddRows = false;
            this.grvDispositivos.AllowUserToDeleteRows = false;
            this.grvDispositivos.ReadOnly = true;
            this.grvDispositivos.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.grvDispositivos.MultiSelect = false;
            this.grvDispositivos.Location = new System.Drawing.Point(12, 36);
            this.grvDispositivos.Name = "grvDispositivos";
            this.grvDispositivos.Size = new System.Drawing.Size(760, 340);
            this.grvDispositivos.TabIndex = 0;
            this.grvDispositivos.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.grvDispositivos_CellDoubleClick);
            // 
            // btnNuevo
            // 
            this.btnNuevo.Location = new System.Drawing.Point(12, 386);
            this.btnNuevo.Name = "btnNuevo";
            this.btnNuevo.Size = new System.Drawing.Size(120, 28);
            this.btnNuevo.TabIndex = 1;
            this.btnNuevo.Text = "&Nuevo";
            this.btnNuevo.Click += new System.EventHandler(this.btnNuevo_Click);
            // 
            // btnEditar
            // 
            this.btnEditar.Location = new System.Drawing.Point(140, 386);
            this.btnEditar.Name = "btnEditar";
            this.btnEditar.Size = new System.Drawing.Size(120, 28);
            this.btnEditar.TabIndex = 2;
            this.btnEditar.Text = "&Modificar";
            this.btnEditar.Click += new System.EventHandler(this.btnEditar_Click);
            // 
            // btnEliminar
            // 
            this.btnEliminar.Location = new System.Drawing.Point(268, 386);
            this.btnEliminar.Name = "btnEliminar";
            this.btnEliminar.Size = new System.Drawing.Size(120, 28);
            this.btnEliminar.TabIndex = 3;
            this.btnEliminar.Text = "&Eliminar";
            this.btnEliminar.Click += new System.EventHandler(this.btnEliminar_Click);
            // 
            // FrmDispositivosFacturacion
            // 
            this.ClientSize = new System.Drawing.Size(784, 426);
            this.Controls.Add(this.grvDispositivos);
            this.Controls.Add(this.btnNuevo);
            this.Controls.Add(this.btnEditar);
            this.Controls.Add(this.btnEliminar);
            this.Name = "FrmDispositivosFacturacion";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Dispositivos de Facturación";
            this.Load += new System.EventHandler(this.FrmDispositivosFacturacion_Load);
            ((System.ComponentModel.ISupportInitialize)(this.grvDispositivos)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
