namespace FacturacionWindows
{
    partial class Login
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Button btnSalir;
        private System.Windows.Forms.Button btnEntrar;
        private System.Windows.Forms.TextBox txtUsuario;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtContrasena;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label lblNegocio;
        private System.Windows.Forms.ComboBox cboNegocio;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Panel pnlActualizacion;
        private System.Windows.Forms.Label lblMensajeActualizacion;
        private System.Windows.Forms.PictureBox pictureBoxLoading;
        private System.Windows.Forms.ProgressBar progressBarActualizacion;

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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Login));
            this.btnSalir = new System.Windows.Forms.Button();
            this.btnEntrar = new System.Windows.Forms.Button();
            this.txtUsuario = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtContrasena = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.lblNegocio = new System.Windows.Forms.Label();
            this.cboNegocio = new System.Windows.Forms.ComboBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.pnlActualizacion = new System.Windows.Forms.Panel();
            this.progressBarActualizacion = new System.Windows.Forms.ProgressBar();
            this.lblMensajeActualizacion = new System.Windows.Forms.Label();
            this.pictureBoxLoading = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.pnlActualizacion.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLoading)).BeginInit();
            this.SuspendLayout();
            // btnSalir
            this.btnSalir.Location = new System.Drawing.Point(297, 179);
            this.btnSalir.Name = "btnSalir";
            this.btnSalir.Size = new System.Drawing.Size(88, 28);
            this.btnSalir.TabIndex = 16;
            this.btnSalir.Text = "SALIR";
            this.btnSalir.UseVisualStyleBackColor = true;
            this.btnSalir.Click += new System.EventHandler(this.btnSalir_Click);
            this.btnSalir.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // btnEntrar
            this.btnEntrar.Location = new System.Drawing.Point(191, 179);
            this.btnEntrar.Name = "btnEntrar";
            this.btnEntrar.Size = new System.Drawing.Size(88, 28);
            this.btnEntrar.TabIndex = 13;
            this.btnEntrar.Text = "ENTRAR";
            this.btnEntrar.UseVisualStyleBackColor = true;
            this.btnEntrar.Click += new System.EventHandler(this.btnEntrar_Click);
            this.btnEntrar.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // txtUsuario
            this.txtUsuario.Location = new System.Drawing.Point(233, 111);
            this.txtUsuario.Name = "txtUsuario";
            this.txtUsuario.Size = new System.Drawing.Size(133, 20);
            this.txtUsuario.TabIndex = 10;
            this.txtUsuario.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // label2
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(178, 115);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 13);
            this.label2.TabIndex = 15;
            this.label2.Text = "USUARIO";
            // txtContrasena
            this.txtContrasena.Location = new System.Drawing.Point(233, 137);
            this.txtContrasena.Name = "txtContrasena";
            this.txtContrasena.Size = new System.Drawing.Size(133, 20);
            this.txtContrasena.TabIndex = 12;
            this.txtContrasena.PasswordChar = '*';
            this.txtContrasena.UseSystemPasswordChar = true;
            this.txtContrasena.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtContrasena.Validated += new System.EventHandler(this.btnEntrar_Click);
            // label4
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(155, 141);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(76, 13);
            this.label4.TabIndex = 14;
            this.label4.Text = "CONTRASEÑA";
            // lblNegocio — selector de empresa.
            // Oculto por defecto; Login.ConfigurarModoMultiNegocio() lo muestra y
            // reacomoda el formulario para tener dos filas sin superponer controles.
            this.lblNegocio.AutoSize = true;
            this.lblNegocio.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNegocio.Location = new System.Drawing.Point(178, 89);
            this.lblNegocio.Name = "lblNegocio";
            this.lblNegocio.Size = new System.Drawing.Size(53, 13);
            this.lblNegocio.TabIndex = 19;
            this.lblNegocio.Text = "EMPRESA";
            this.lblNegocio.Visible = false;
            // cboNegocio
            this.cboNegocio.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboNegocio.FormattingEnabled = true;
            this.cboNegocio.Location = new System.Drawing.Point(233, 85);
            this.cboNegocio.Name = "cboNegocio";
            this.cboNegocio.Size = new System.Drawing.Size(133, 21);
            this.cboNegocio.TabIndex = 9;
            this.cboNegocio.Visible = false;
            // pictureBox1
            this.pictureBox1.ErrorImage = new System.Drawing.Bitmap(1, 1); // sin Login.resx: marcador en blanco
            this.pictureBox1.Image = FacturacionWindows.Properties.Resources.Logo;
            this.pictureBox1.Location = new System.Drawing.Point(232, 11);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(133, 115);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 17;
            this.pictureBox1.TabStop = false;
            // pnlActualizacion
            this.pnlActualizacion.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(45)))), ((int)(((byte)(45)))), ((int)(((byte)(48)))));
            this.pnlActualizacion.Controls.Add(this.progressBarActualizacion);
            this.pnlActualizacion.Controls.Add(this.lblMensajeActualizacion);
            this.pnlActualizacion.Controls.Add(this.pictureBoxLoading);
            this.pnlActualizacion.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlActualizacion.Location = new System.Drawing.Point(0, 0);
            this.pnlActualizacion.Name = "pnlActualizacion";
            this.pnlActualizacion.Size = new System.Drawing.Size(560, 249);
            this.pnlActualizacion.TabIndex = 18;
            this.pnlActualizacion.Visible = false;
            // progressBarActualizacion
            this.progressBarActualizacion.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.progressBarActualizacion.Location = new System.Drawing.Point(130, 215);
            this.progressBarActualizacion.MarqueeAnimationSpeed = 30;
            this.progressBarActualizacion.Name = "progressBarActualizacion";
            this.progressBarActualizacion.Size = new System.Drawing.Size(300, 20);
            this.progressBarActualizacion.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBarActualizacion.TabIndex = 2;
            // lblMensajeActualizacion
            this.lblMensajeActualizacion.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.lblMensajeActualizacion.Font = new System.Drawing.Font("Segoe UI", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMensajeActualizacion.ForeColor = System.Drawing.Color.White;
            this.lblMensajeActualizacion.Location = new System.Drawing.Point(30, 80);
            this.lblMensajeActualizacion.Name = "lblMensajeActualizacion";
            this.lblMensajeActualizacion.Size = new System.Drawing.Size(500, 130);
            this.lblMensajeActualizacion.TabIndex = 1;
            this.lblMensajeActualizacion.Text = "Buscando actualizaciones...";
            this.lblMensajeActualizacion.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // pictureBoxLoading
            this.pictureBoxLoading.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.pictureBoxLoading.Image = FacturacionWindows.Properties.Resources.Logo;
            this.pictureBoxLoading.Location = new System.Drawing.Point(240, 10);
            this.pictureBoxLoading.Name = "pictureBoxLoading";
            this.pictureBoxLoading.Size = new System.Drawing.Size(80, 60);
            this.pictureBoxLoading.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxLoading.TabIndex = 0;
            this.pictureBoxLoading.TabStop = false;
            // Login
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(560, 249);
            this.Controls.Add(this.pnlActualizacion);
            this.Controls.Add(this.btnSalir);
            this.Controls.Add(this.btnEntrar);
            this.Controls.Add(this.txtUsuario);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtContrasena);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.lblNegocio);
            this.Controls.Add(this.cboNegocio);
            this.Controls.Add(this.pictureBox1);
            this.KeyPreview = true;
            this.MaximumSize = new System.Drawing.Size(576, 288);
            this.MinimumSize = new System.Drawing.Size(576, 288);
            this.Name = "Login";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Entrar a Bradavel";
            this.Load += new System.EventHandler(this.Login_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Login_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.pnlActualizacion.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLoading)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
