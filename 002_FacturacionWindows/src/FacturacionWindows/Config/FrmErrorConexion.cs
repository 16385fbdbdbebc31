/*
 * Shows a modal connection-error dialog and reports the user's choice through Resultado once it
 * closes. The choices are retry now, wait and retry, reconfigure or pick another company, or exit.
 * Load reads ServidorConfigurado, ModoMultiNegocio and NombreEmpresa, so the caller must set them
 * before showing the form. Load also creates both timers. In wait mode, tmrContador counts down
 * once per second. When it reaches zero it hands off to tmrReintento, which closes the dialog as
 * Reintentar one tick later. Every exit path calls DetenerEspera first, so neither timer can fire
 * after the choice is made.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FacturacionWindows.Config
{
    public class FrmErrorConexion : Form
    {
        /// <summary>
        /// With both timers at 1000 ms, pressing Esperar leads to an automatic close about 16
        /// seconds later: 15 countdown ticks take the value from 15 to 0, then one more tick passes
        /// on tmrReintento.
        /// </summary>
        private const int INTERVALO_REINTENTO_SEGUNDOS = 15;
        private System.Windows.Forms.Timer tmrReintento;
        private System.Windows.Forms.Timer tmrContador;
        /// <summary>
        /// Decides whether btnEsperar starts the countdown or cancels it.
        /// </summary>
        private bool _esperando = false;
        private int _segundosRestantes = 0;
        private TableLayoutPanel layoutRoot;
        private Label lblTitulo;
        private Panel pnlContenido;
        private Label lblMensaje;
        private Label lblServidor;
        private Label lblCausas;
        private Label lblEstadoEspera;
        private TableLayoutPanel panelBotones;
        private Button btnReintentar;
        private Button btnEsperar;
        private Button btnConfigurar;
        private Button btnSalir;

        /// <summary>
        /// Only the button handlers and the automatic retry change this value, so closing from the
        /// title bar leaves it as Salir.
        /// </summary>
        public ResultadoAccion Resultado { get; private set; } = ResultadoAccion.Salir;
        public string ServidorConfigurado { get; set; } = "";

        /// <summary>
        /// Cuando es false (default) el error es "No se pudo conectar con el servidor"
        /// y la acción es reconfigurar conexión. Cuando es true el error es "No se pudo
        /// conectar con esa empresa" y la acción es elegir otro negocio.
        /// </summary>
        public bool ModoMultiNegocio { get; set; } = false;

        /// <summary>
        /// Nombre de la empresa actual (para mostrar en el mensaje de error en modo multi-negocio)
        /// </summary>
        public string NombreEmpresa { get; set; } = "";

        public FrmErrorConexion()
        {
            InitializeComponent();
            AplicarEstilosBradavel();
        }

        private void AplicarEstilosBradavel()
        {
            BradavelTheme.StylePrimaryLegal(btnReintentar);
            BradavelTheme.StyleSecondaryLegal(btnEsperar);
            BradavelTheme.StyleSecondaryLegal(btnConfigurar);
            BradavelTheme.StyleSecondaryLegal(btnSalir);
        }

        /// <summary>
        /// Because the timers are created here rather than in the constructor, IniciarEspera and
        /// DetenerEspera need Load to have run first.
        /// </summary>
        private void FrmErrorConexion_Load(object sender, EventArgs e)
        {
            lblServidor.Text = $"Servidor: {ServidorConfigurado}";

            // En modo multi-negocio cambiar textos a "elegir empresa"
            if (ModoMultiNegocio)
            {
                btnConfigurar.Text = "Elegir otra empresa";
                // A blank company name keeps the "Servidor:" text set above.
                if (!string.IsNullOrWhiteSpace(NombreEmpresa))
                    lblServidor.Text = $"Empresa: {NombreEmpresa}";
            }

            tmrReintento = new System.Windows.Forms.Timer();
            tmrReintento.Interval = 1000;
            tmrReintento.Tick += TimerReintento_Tick;

            tmrContador = new System.Windows.Forms.Timer();
            tmrContador.Interval = 1000;
            tmrContador.Tick += TimerContador_Tick;
        }

        private void btnReintentar_Click(object sender, EventArgs e)
        {
            DetenerEspera();
            Resultado = ResultadoAccion.Reintentar;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnEsperar_Click(object sender, EventArgs e)
        {
            if (_esperando)
            {
                DetenerEspera();
            }
            else
            {
                IniciarEspera();
            }
        }

        private void btnConfigurar_Click(object sender, EventArgs e)
        {
            DetenerEspera();
            // The same button leads to a different outcome depending on the mode, and its caption
            // was switched in Load to match.
            Resultado = ModoMultiNegocio
                ? ResultadoAccion.ElegirOtroNegocio
                : ResultadoAccion.ConfigurarOtro;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnSalir_Click(object sender, EventArgs e)
        {
            DetenerEspera();
            Resultado = ResultadoAccion.Salir;
            // Exit is the only path that closes with Cancel; every other choice closes with OK.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Reintentar and Configurar are disabled while the countdown runs; Salir stays enabled,
        /// and btnEsperar becomes the cancel button.
        /// </summary>
        private void IniciarEspera()
        {
            _esperando = true;
            _segundosRestantes = INTERVALO_REINTENTO_SEGUNDOS;
            btnEsperar.Text = $"⏹ Cancelar ({_segundosRestantes}s)";
            btnReintentar.Enabled = false;
            btnConfigurar.Enabled = false;
            lblEstadoEspera.Text = $"Reintentando automáticamente en {_segundosRestantes} segundos...";
            lblEstadoEspera.Visible = true;

            tmrContador.Start();
        }

        private void DetenerEspera()
        {
            _esperando = false;
            tmrContador.Stop();
            tmrReintento.Stop();
            btnEsperar.Text = "⏳ Esperar y reintentar";
            btnReintentar.Enabled = true;
            btnConfigurar.Enabled = true;
            lblEstadoEspera.Visible = false;
        }

        private void TimerContador_Tick(object sender, EventArgs e)
        {
            // Each tick takes one second off the counter. When it drops to 0 the countdown stops
            // and tmrReintento takes over, so the label shows "Reintentando conexión..." for one
            // tick before the dialog closes.
            _segundosRestantes--;

            if (_segundosRestantes <= 0)
            {
                tmrContador.Stop();
                lblEstadoEspera.Text = "Reintentando conexión...";
                btnEsperar.Text = "⏳ Reintentando...";
                tmrReintento.Start();
            }
            else
            {
                btnEsperar.Text = $"⏹ Cancelar ({_segundosRestantes}s)";
                lblEstadoEspera.Text = $"Reintentando automáticamente en {_segundosRestantes} segundos...";
            }
        }

        private void TimerReintento_Tick(object sender, EventArgs e)
        {
            // Stopped first, so it cannot tick again while the dialog is closing.
            tmrReintento.Stop();

            // Reintentar automáticamente
            DetenerEspera();
            Resultado = ResultadoAccion.Reintentar;
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// KeyPreview is true, so the form receives these keys before the focused control. Setting
        /// Handled keeps the control from also acting on them.
        /// </summary>
        private void FrmErrorConexion_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                btnSalir_Click(sender, e);
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Enter)
            {
                btnReintentar_Click(sender, e);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Neither timer is added to components, so they are stopped and disposed here. The null
        /// checks cover a form that closes before Load created them.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            tmrContador?.Stop();
            tmrReintento?.Stop();
            tmrContador?.Dispose();
            tmrReintento?.Dispose();
            base.OnFormClosing(e);
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            layoutRoot = new TableLayoutPanel();
            lblTitulo = new Label();
            pnlContenido = new Panel();
            lblEstadoEspera = new Label();
            lblServidor = new Label();
            lblMensaje = new Label();
            lblCausas = new Label();
            panelBotones = new TableLayoutPanel();
            btnReintentar = new Button();
            btnEsperar = new Button();
            btnConfigurar = new Button();
            btnSalir = new Button();
            layoutRoot.SuspendLayout();
            pnlContenido.SuspendLayout();
            panelBotones.SuspendLayout();
            SuspendLayout();
            // 
            // layoutRoot
            // 
            layoutRoot.BackColor = Color.White;
            layoutRoot.ColumnCount = 1;
            layoutRoot.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            layoutRoot.Controls.Add(lblTitulo, 0, 0);
            layoutRoot.Controls.Add(pnlContenido, 0, 1);
            layoutRoot.Controls.Add(panelBotones, 0, 2);
            layoutRoot.Dock = DockStyle.Fill;
            layoutRoot.Location = new Point(0, 0);
            layoutRoot.Name = "layoutRoot";
            layoutRoot.Padding = new Padding(16, 12, 16, 12);
            layoutRoot.RowCount = 3;
            layoutRoot.RowStyles.Add(new RowStyle(SizeType.Absolute, 50F));
            layoutRoot.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            layoutRoot.RowStyles.Add(new RowStyle(SizeType.Absolute, 60F));
            layoutRoot.Size = new Size(500, 340);
            layoutRoot.TabIndex = 0;
            // 
            // lblTitulo
            // 
            lblTitulo.AutoSize = true;
            lblTitulo.Dock = DockStyle.Fill;
            lblTitulo.Font = new Font("Segoe UI", 14F, FontStyle.Bold);
            lblTitulo.ForeColor = Color.FromArgb(198, 40, 40);
            lblTitulo.Location = new Point(16, 12);
            lblTitulo.Margin = new Padding(0);
            lblTitulo.Name = "lblTitulo";
            lblTitulo.Size = new Size(468, 50);
            lblTitulo.TabIndex = 100;
            lblTitulo.Text = "❌ No se pudo conectar";
            lblTitulo.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // pnlContenido
            // 
            pnlContenido.Controls.Add(lblEstadoEspera);
            pnlContenido.Controls.Add(lblServidor);
            pnlContenido.Controls.Add(lblMensaje);
            pnlContenido.Controls.Add(lblCausas);
            pnlContenido.Dock = DockStyle.Fill;
            pnlContenido.Location = new Point(19, 65);
            pnlContenido.Name = "pnlContenido";
            pnlContenido.Size = new Size(462, 200);
            pnlContenido.TabIndex = 0;
            // 
            // lblMensaje
            // 
            lblMensaje.AutoSize = true;
            lblMensaje.Font = new Font("Segoe UI", 10F);
            lblMensaje.ForeColor = Color.FromArgb(64, 64, 64);
            lblMensaje.Location = new Point(0, 0);
            lblMensaje.Name = "lblMensaje";
            lblMensaje.Size = new Size(400, 23);
            lblMensaje.TabIndex = 0;
            lblMensaje.Text = "No se pudo conectar con el computador donde están los datos.";
            // 
            // lblServidor
            // 
            lblServidor.AutoSize = true;
            lblServidor.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            lblServidor.ForeColor = Color.FromArgb(18, 67, 25);
            lblServidor.Location = new Point(0, 30);
            lblServidor.Name = "lblServidor";
            lblServidor.Size = new Size(200, 23);
            lblServidor.TabIndex = 1;
            lblServidor.Text = "Servidor: (nombre)";
            // 
            // lblCausas
            // 
            lblCausas.Font = new Font("Segoe UI", 9.5F);
            lblCausas.ForeColor = Color.FromArgb(100, 100, 100);
            lblCausas.Location = new Point(0, 65);
            lblCausas.Name = "lblCausas";
            lblCausas.Size = new Size(450, 100);
            lblCausas.TabIndex = 2;
            lblCausas.Text = "Posibles causas:\r\n• El computador servidor está apagado\r\n• Hay un problema de red\r\n• El servidor cambió de nombre\r\n\r\nPuede esperar a que enciendan el servidor o configurar otro.";
            // 
            // lblEstadoEspera
            // 
            lblEstadoEspera.AutoSize = true;
            lblEstadoEspera.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            lblEstadoEspera.ForeColor = Color.FromArgb(21, 101, 192);
            lblEstadoEspera.Location = new Point(0, 175);
            lblEstadoEspera.Name = "lblEstadoEspera";
            lblEstadoEspera.Size = new Size(300, 23);
            lblEstadoEspera.TabIndex = 3;
            lblEstadoEspera.Text = "Reintentando automáticamente en 15 segundos...";
            lblEstadoEspera.Visible = false;
            // 
            // panelBotones
            // 
            panelBotones.ColumnCount = 4;
            panelBotones.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            panelBotones.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            panelBotones.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            panelBotones.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            panelBotones.Controls.Add(btnReintentar, 0, 0);
            panelBotones.Controls.Add(btnEsperar, 1, 0);
            panelBotones.Controls.Add(btnConfigurar, 2, 0);
            panelBotones.Controls.Add(btnSalir, 3, 0);
            panelBotones.Dock = DockStyle.Fill;
            panelBotones.Location = new Point(19, 271);
            panelBotones.Name = "panelBotones";
            panelBotones.RowCount = 1;
            panelBotones.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            panelBotones.Size = new Size(462, 54);
            panelBotones.TabIndex = 1;
            // 
            // btnReintentar
            // 
            btnReintentar.Dock = DockStyle.Fill;
            btnReintentar.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            btnReintentar.Location = new Point(3, 6);
            btnReintentar.Margin = new Padding(3, 6, 3, 6);
            btnReintentar.Name = "btnReintentar";
            btnReintentar.Size = new Size(109, 42);
            btnReintentar.TabIndex = 0;
            btnReintentar.Text = "🔄 Reintentar";
            btnReintentar.UseVisualStyleBackColor = true;
            btnReintentar.Click += btnReintentar_Click;
            // 
            // btnEsperar
            // 
            btnEsperar.Dock = DockStyle.Fill;
            btnEsperar.Font = new Font("Segoe UI", 9F);
            btnEsperar.Location = new Point(118, 6);
            btnEsperar.Margin = new Padding(3, 6, 3, 6);
            btnEsperar.Name = "btnEsperar";
            btnEsperar.Size = new Size(109, 42);
            btnEsperar.TabIndex = 1;
            btnEsperar.Text = "⏳ Esperar";
            btnEsperar.UseVisualStyleBackColor = true;
            btnEsperar.Click += btnEsperar_Click;
            // 
            // btnConfigurar
            // 
            btnConfigurar.Dock = DockStyle.Fill;
            btnConfigurar.Font = new Font("Segoe UI", 9F);
            btnConfigurar.Location = new Point(233, 6);
            btnConfigurar.Margin = new Padding(3, 6, 3, 6);
            btnConfigurar.Name = "btnConfigurar";
            btnConfigurar.Size = new Size(109, 42);
            btnConfigurar.TabIndex = 2;
            btnConfigurar.Text = "⚙\uFE0F Configurar";
            btnConfigurar.UseVisualStyleBackColor = true;
            btnConfigurar.Click += btnConfigurar_Click;
            // 
            // btnSalir
            // 
            btnSalir.Dock = DockStyle.Fill;
            btnSalir.Font = new Font("Segoe UI", 9F);
            btnSalir.Location = new Point(348, 6);
            btnSalir.Margin = new Padding(3, 6, 3, 6);
            btnSalir.Name = "btnSalir";
            btnSalir.Size = new Size(111, 42);
            btnSalir.TabIndex = 3;
            btnSalir.Text = "❌ Salir";
            btnSalir.UseVisualStyleBackColor = true;
            btnSalir.Click += btnSalir_Click;
            // 
            // FrmErrorConexion
            // 
            AcceptButton = btnReintentar;
            AutoScaleDimensions = new SizeF(8F, 20F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            CancelButton = btnSalir;
            ClientSize = new Size(500, 340);
            Controls.Add(layoutRoot);
            Font = new Font("Segoe UI", 9F);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            KeyPreview = true;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FrmErrorConexion";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Bradavel - Error de Conexión";
            Load += FrmErrorConexion_Load;
            KeyDown += FrmErrorConexion_KeyDown;
            layoutRoot.ResumeLayout(false);
            layoutRoot.PerformLayout();
            pnlContenido.ResumeLayout(false);
            pnlContenido.PerformLayout();
            panelBotones.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// Tells the caller what to do next; ElegirOtroNegocio is returned only when
        /// ModoMultiNegocio is true.
        /// </summary>
        public enum ResultadoAccion
        {
            Reintentar,
            ConfigurarOtro,
            Salir,
            /// <summary>
            /// El usuario prefiere elegir otro negocio. Solo aparece en modo multi-negocio.
            /// </summary>
            ElegirOtroNegocio
        }
    }
}
