/*
 * Shows a modal, custom-drawn message box. The fluent MensajeConfig collects the text, message
 * type, button set and layout options, and FrmMensaje turns them into a colored header, a content
 * area and a right-aligned button row. The constructor steps must run in order: the effective
 * width comes first because the controls size themselves from it, and the collapsed and expanded
 * heights are then measured from the created labels. A button click maps its position (1 to 3)
 * through the chosen button set to a ResultadoMensaje and a matching DialogResult before closing.
 * The static helpers build a config and go through Mostrar, which opens the dialog on the owner's
 * screen and returns the result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FacturacionWindows.Formularios
{
    public class MensajeConfig
    {
        /// <summary>
        /// Window caption text. ConTitulo falls back to this same default when given null, so the
        /// caption is never null.
        /// </summary>
        internal string Titulo { get; private set; } = "Bradavel";
        /// <summary>
        /// Mensaje, Detalle and DetalleTecnico are never null because every setter turns null into
        /// empty. An empty Detalle or DetalleTecnico means the matching control is not created at
        /// all.
        /// </summary>
        internal string Mensaje { get; private set; } = "";
        internal string Detalle { get; private set; } = "";
        internal string DetalleTecnico { get; private set; } = "";
        internal TipoMensaje Tipo { get; private set; } = TipoMensaje.Informacion;
        internal BotonesMensaje Botones { get; private set; } = BotonesMensaje.OK;
        /// <summary>
        /// 1-based position of the highlighted button, which also becomes AcceptButton and takes
        /// focus when the form is shown. ConBotonPorDefecto keeps it within 1..3.
        /// </summary>
        internal int BotonPorDefecto { get; private set; } = 1;
        /// <summary>
        /// Base form width in pixels. When AnchoAjustadoAlDetalle widens the form for long
        /// technical lines, this value acts as the lower bound.
        /// </summary>
        internal int AnchoMaximo { get; private set; } = 500;
        internal bool MostrarDetalleExpandido { get; private set; } = false;
        internal bool MensajeDestacado { get; private set; } = false;
        internal bool AnchoAjustadoAlDetalle { get; private set; } = false;
        /// <summary>
        /// When set, the title-bar close button is disabled, user-initiated closing is cancelled
        /// until a button sets a result, and no CancelButton is assigned.
        /// </summary>
        internal bool ExigeRespuesta { get; private set; } = false;
        /// <summary>
        /// Null or empty means the header shows only the type prefix, such as "Error".
        /// </summary>
        internal string TituloEncabezado { get; private set; } = null;

        /// <summary>
        /// Private, so instances only come from Crear and are always built through the chaining
        /// setters.
        /// </summary>
        private MensajeConfig() { }

        public static MensajeConfig Crear() => new MensajeConfig();

        /// <summary>
        /// Each setter changes this instance and returns it so calls can be chained. Later calls
        /// overwrite earlier ones.
        /// </summary>
        public MensajeConfig ConTitulo(string titulo)
        {
            Titulo = titulo ?? "Bradavel";
            return this;
        }

        public MensajeConfig ConTituloEncabezado(string tituloEncabezado)
        {
            TituloEncabezado = tituloEncabezado;
            return this;
        }

        public MensajeConfig ConMensaje(string mensaje)
        {
            Mensaje = mensaje ?? "";
            return this;
        }

        public MensajeConfig ConDetalle(string detalle)
        {
            Detalle = detalle ?? "";
            return this;
        }

        public MensajeConfig ConDetalleTecnico(string detalleTecnico)
        {
            DetalleTecnico = detalleTecnico ?? "";
            return this;
        }

        public MensajeConfig ConTipo(TipoMensaje tipo)
        {
            Tipo = tipo;
            return this;
        }

        public MensajeConfig ConBotones(BotonesMensaje botones)
        {
            Botones = botones;
            return this;
        }

        public MensajeConfig ConBotonPorDefecto(int boton)
        {
            // Clamped to 1..3, for example 0 becomes 1 and 5 becomes 3.
            BotonPorDefecto = Math.Max(1, Math.Min(3, boton));
            return this;
        }

        public MensajeConfig ConAnchoMaximo(int ancho)
        {
            // Clamped to 350..800, for example 200 becomes 350 and 1000 becomes 800.
            AnchoMaximo = Math.Max(350, Math.Min(800, ancho));
            return this;
        }

        /// <summary>
        /// Only takes effect when DetalleTecnico is non-empty, since the technical-detail box is
        /// created only then.
        /// </summary>
        public MensajeConfig MostrandoDetalleTecnico()
        {
            MostrarDetalleExpandido = true;
            return this;
        }

        public MensajeConfig ConMensajeDestacado()
        {
            MensajeDestacado = true;
            return this;
        }

        public MensajeConfig ConAnchoAjustadoAlDetalle()
        {
            AnchoAjustadoAlDetalle = true;
            return this;
        }

        public MensajeConfig ExigiendoRespuesta()
        {
            ExigeRespuesta = true;
            return this;
        }

        public MensajeConfig ComoInformacion()
        {
            Tipo = TipoMensaje.Informacion;
            return this;
        }

        public MensajeConfig ComoExito()
        {
            Tipo = TipoMensaje.Exito;
            return this;
        }

        public MensajeConfig ComoAdvertencia()
        {
            Tipo = TipoMensaje.Advertencia;
            return this;
        }

        public MensajeConfig ComoError()
        {
            Tipo = TipoMensaje.Error;
            return this;
        }

        /// <summary>
        /// Also switches the buttons to SiNo. A ConBotones call placed after this one replaces that
        /// set, and one placed before it is overwritten.
        /// </summary>
        public MensajeConfig ComoPregunta()
        {
            Tipo = TipoMensaje.Pregunta;
            Botones = BotonesMensaje.SiNo;
            return this;
        }
    }

    public class FrmMensaje : Form
    {
        /// <summary>
        /// Shared palette and font family, internal so other forms in the assembly can match this
        /// dialog's look.
        /// </summary>
        internal static readonly Color ColorEncabezadoPregunta = Color.FromArgb(21, 101, 192);
        internal static readonly Color ColorEncabezadoPreguntaHover = Color.FromArgb(25, 118, 210);
        internal static readonly Color ColorLineaInferiorEncabezado = Color.FromArgb(30, 0, 0, 0);
        internal static readonly Color ColorTextoCuerpo = Color.FromArgb(50, 50, 50);
        internal static readonly Color ColorFondoPanelBotones = Color.FromArgb(248, 248, 248);
        internal static readonly Color ColorLineaPanelBotones = Color.FromArgb(220, 220, 220);
        internal static readonly Color ColorTextoBotonSecundario = Color.FromArgb(60, 60, 60);
        internal static readonly Color ColorBordeBotonSecundario = Color.FromArgb(200, 200, 200);
        internal static readonly Color ColorHoverBotonSecundario = Color.FromArgb(245, 245, 245);

        internal const string FamiliaTipografia = "Segoe UI";

        private readonly MensajeConfig _config;
        /// <summary>
        /// Fixed at construction; the title, message labels, detail box and button positions are
        /// all derived from it.
        /// </summary>
        private readonly int _anchoEfectivo;
        /// <summary>
        /// Collapsed and expanded form heights, computed once in ConfigurarFormulario and swapped
        /// by the detail toggle.
        /// </summary>
        private int _alturaOriginal;
        private int _alturaConDetalle;
        private Panel pnlEncabezado;
        private Label lblIcono;
        private Label lblTitulo;
        private Panel pnlContenido;
        private Label lblMensaje;
        private Label lblDetalle;
        private LinkLabel lnkVerDetalle;
        private TextBox txtDetalleTecnico;
        private Panel pnlBotones;
        private Button btn1;
        private Button btn2;
        private Button btn3;
        /// <summary>
        /// Win32 window-class style that disables the Close button in the title bar and the Close
        /// item on the system menu.
        /// </summary>
        private const int CS_NOCLOSE = 0x200;

        /// <summary>
        /// Stays Ninguno until a button is clicked, so closing through the title bar leaves it at
        /// Ninguno.
        /// </summary>
        private ResultadoMensaje _resultado = ResultadoMensaje.Ninguno;
        private bool _detalleExpandido = false;

    /// <summary>
    /// A null config falls back to all defaults. The width must be known before the controls are
    /// created, and ConfigurarFormulario needs the created labels to measure heights.
    /// </summary>
    public FrmMensaje(MensajeConfig config, Screen pantallaDestino = null)
        {
            _config = config ?? MensajeConfig.Crear();
            _anchoEfectivo = CalcularAnchoEfectivo(pantallaDestino);
            InicializarComponentes();
            ConfigurarFormulario();
        }

        public ResultadoMensaje Resultado => _resultado;

        /// <summary>
        /// Read by WinForms when the window handle is created, so ExigeRespuesta must already be
        /// set on the config when the form is constructed.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                if (_config != null && _config.ExigeRespuesta)
                    cp.ClassStyle |= CS_NOCLOSE;
                return cp;
            }
        }

        /// <summary>
        /// Widens the form so the longest technical-detail line fits without wrapping. Lines are
        /// measured in the same Consolas 9 font the detail box uses. Example: a longest line of 700
        /// px with a 17 px scroll bar gives 700+17+10+60 = 787. On a 1366 px working area the cap
        /// is 1306, so the result is max(500, 787) = 787. A 300 px line gives 387 and falls back to
        /// 500.
        /// </summary>
        private int CalcularAnchoEfectivo(Screen pantallaDestino)
        {
            // Without the option or without technical text, the configured width is used
            // unchanged.
            if (!_config.AnchoAjustadoAlDetalle || string.IsNullOrEmpty(_config.DetalleTecnico))
                return _config.AnchoMaximo;

            int anchoMaxLinea = 0;
            using (Font fuenteDetalle = new Font("Consolas", 9F))
            {
                string[] lineas = _config.DetalleTecnico.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
                foreach (string linea in lineas)
                {
                    int anchoLinea = TextRenderer.MeasureText(linea, fuenteDetalle).Width;
                    if (anchoLinea > anchoMaxLinea) anchoMaxLinea = anchoLinea;
                }
            }

            // The 60 matches the side margins, since the content controls are _anchoEfectivo - 60
            // wide. The scroll-bar width and the 10 leave room for the box's vertical bar and
            // border.
            int anchoDeseado = anchoMaxLinea + SystemInformation.VerticalScrollBarWidth + 10 + 60;
            // Without a target screen the primary screen caps the width. If the screen cap is
            // below AnchoMaximo, AnchoMaximo still wins in the final Math.Max.
            Screen pantalla = pantallaDestino ?? Screen.PrimaryScreen;
            int anchoMaximoPantalla = pantalla.WorkingArea.Width - 60;

            return Math.Max(_config.AnchoMaximo, Math.Min(anchoDeseado, anchoMaximoPantalla));
        }

        /// <summary>
        /// Layout is suspended while controls are built and resumed without an immediate pass. DPI
        /// scaling from a 96 DPI base means all pixel numbers here are design values at 100% scale.
        /// </summary>
        private void InicializarComponentes()
        {
            this.SuspendLayout();

            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            KeyPreview = true;
            BackColor = Color.White;
            Font = new Font(FamiliaTipografia, 10F, FontStyle.Regular);

            CrearControles();

            ResumeLayout(false);
        }

        /// <summary>
        /// Builds the header, content and button panels. Each content control is placed by absolute
        /// Location below the previous one's Bottom.
        /// </summary>
        private void CrearControles()
        {
            pnlEncabezado = new Panel
            {
                Dock = DockStyle.Top,
                Height = 60,
                BackColor = ObtenerColorEncabezado()
            };
            pnlEncabezado.Paint += PnlEncabezado_Paint;

            lblIcono = new Label
            {
                AutoSize = false,
                Size = new Size(50, 50),
                Location = new Point(15, 5),
                Font = new Font(FamiliaTipografia, 28F, FontStyle.Regular),
                ForeColor = Color.White,
                Text = ObtenerIcono(),
                TextAlign = ContentAlignment.MiddleCenter
            };
            pnlEncabezado.Controls.Add(lblIcono);

            lblTitulo = new Label
            {
                AutoSize = false,
                Location = new Point(70, 5),
                Size = new Size(_anchoEfectivo - 100, 50),
                Font = new Font(FamiliaTipografia, 14F, FontStyle.Bold),
                ForeColor = Color.White,
                Text = ObtenerTituloEncabezado(),
                TextAlign = ContentAlignment.MiddleLeft
            };
            pnlEncabezado.Controls.Add(lblTitulo);

            pnlContenido = new Panel
            {
                Dock = DockStyle.Fill,
                Padding = new Padding(25, 20, 25, 10),
                BackColor = Color.White
            };

            // A MaximumSize height of 0 together with AutoSize lets the label wrap at the width
            // limit and grow downward as needed.
            lblMensaje = new Label
            {
                AutoSize = true,
                MaximumSize = new Size(_anchoEfectivo - 60, 0),
                Font = new Font(FamiliaTipografia, 11F, _config.MensajeDestacado ? FontStyle.Bold : FontStyle.Regular),
                ForeColor = _config.MensajeDestacado ? Color.DarkRed : ColorTextoCuerpo,
                Text = _config.Mensaje,
                Location = new Point(25, 20)
            };
            pnlContenido.Controls.Add(lblMensaje);

            if (!string.IsNullOrEmpty(_config.Detalle))
            {
                lblDetalle = new Label
                {
                    AutoSize = true,
                    MaximumSize = new Size(_anchoEfectivo - 60, 0),
                    Font = new Font(FamiliaTipografia, 9.5F, FontStyle.Regular),
                    ForeColor = Color.FromArgb(100, 100, 100),
                    Text = _config.Detalle,
                    Location = new Point(25, lblMensaje.Bottom + 15)
                };
                pnlContenido.Controls.Add(lblDetalle);
            }

            if (!string.IsNullOrEmpty(_config.DetalleTecnico))
            {
                // Placed 15 px below the detail label when one exists, otherwise below the
                // message.
                int yDetalle = (lblDetalle?.Bottom ?? lblMensaje.Bottom) + 15;

                lnkVerDetalle = new LinkLabel
                {
                    AutoSize = true,
                    Font = new Font(FamiliaTipografia, 9F, FontStyle.Regular),
                    Text = "▶ Ver detalle técnico",
                    Location = new Point(25, yDetalle),
                    LinkColor = ObtenerColorEncabezado(),
                    ActiveLinkColor = ObtenerColorEncabezado()
                };
                // Click toggles the box's visibility and resizes the form through
                // LnkVerDetalle_Click.
                lnkVerDetalle.Click += LnkVerDetalle_Click;
                pnlContenido.Controls.Add(lnkVerDetalle);

                // The 800 px height is only an upper bound; ConfigurarFormulario shrinks it to the
                // space left under the form height cap.
                txtDetalleTecnico = new TextBox
                {
                    Multiline = true,
                    ReadOnly = true,
                    ScrollBars = ScrollBars.Vertical,
                    Font = new Font("Consolas", 9F, FontStyle.Regular),
                    BackColor = Color.FromArgb(245, 245, 245),
                    ForeColor = Color.FromArgb(80, 80, 80),
                    Text = _config.DetalleTecnico,
                    Location = new Point(25, lnkVerDetalle.Bottom + 8),
                    Size = new Size(_anchoEfectivo - 60, 800),
                    Visible = _config.MostrarDetalleExpandido,
                    BorderStyle = BorderStyle.FixedSingle
                };
                pnlContenido.Controls.Add(txtDetalleTecnico);

                // Keeps the toggle flag and link text consistent with the box being initially
                // visible.
                if (_config.MostrarDetalleExpandido)
                {
                    _detalleExpandido = true;
                    lnkVerDetalle.Text = "▼ Ocultar detalle técnico";
                }
            }

            pnlBotones = new Panel
            {
                Dock = DockStyle.Bottom,
                Height = 60,
                BackColor = ColorFondoPanelBotones,
                Padding = new Padding(15, 10, 15, 10)
            };
            pnlBotones.Paint += PnlBotones_Paint;

            // Buttons must exist before ConfigurarFormulario assigns AcceptButton, CancelButton
            // and focus.
            CrearBotones();

            // Fill is added before Top and Bottom so that, with WinForms docking later-added
            // controls first, the header and button panels claim their edges and the content panel
            // fills the rest.
            Controls.Add(pnlContenido);
            Controls.Add(pnlEncabezado);
            Controls.Add(pnlBotones);
        }

        /// <summary>
        /// All three buttons are always created so the click handlers and the AcceptButton and
        /// focus switches can refer to any of them. Each case labels the buttons it uses and hides
        /// the rest.
        /// </summary>
        private void CrearBotones()
        {
            var size = new Size(110, 38);
            var font = new Font(FamiliaTipografia, 10F, FontStyle.Regular);

            btn1 = CrearBoton("", size, font);
            btn2 = CrearBoton("", size, font);
            btn3 = CrearBoton("", size, font);

            // Each handler passes its fixed position, which ObtenerResultado translates according
            // to the button set.
            btn1.Click += (s, e) => CerrarConResultado(1);
            btn2.Click += (s, e) => CerrarConResultado(2);
            btn3.Click += (s, e) => CerrarConResultado(3);

            switch (_config.Botones)
            {
                case BotonesMensaje.OK:
                    ConfigurarBoton(btn1, "Aceptar", _config.BotonPorDefecto == 1);
                    btn2.Visible = false;
                    btn3.Visible = false;
                    break;
                case BotonesMensaje.OKCancelar:
                    ConfigurarBoton(btn1, "Aceptar", _config.BotonPorDefecto == 1);
                    ConfigurarBoton(btn2, "Cancelar", _config.BotonPorDefecto == 2);
                    btn3.Visible = false;
                    break;
                case BotonesMensaje.SiNo:
                    // With ExigeRespuesta the ampersands give Alt+S and Alt+N access keys, since
                    // Esc has no CancelButton to trigger.
                    ConfigurarBoton(btn1, _config.ExigeRespuesta ? "&Sí" : "Sí", _config.BotonPorDefecto == 1);
                    ConfigurarBoton(btn2, _config.ExigeRespuesta ? "&No" : "No", _config.BotonPorDefecto == 2);
                    btn3.Visible = false;
                    break;
                case BotonesMensaje.SiNoCancelar:
                    ConfigurarBoton(btn1, "Sí", _config.BotonPorDefecto == 1);
                    ConfigurarBoton(btn2, "No", _config.BotonPorDefecto == 2);
                    ConfigurarBoton(btn3, "Cancelar", _config.BotonPorDefecto == 3);
                    break;
                case BotonesMensaje.ReintentarCancelar:
                    ConfigurarBoton(btn1, "Reintentar", _config.BotonPorDefecto == 1);
                    ConfigurarBoton(btn2, "Cancelar", _config.BotonPorDefecto == 2);
                    btn3.Visible = false;
                    break;
                case BotonesMensaje.AbortarReintentarIgnorar:
                    ConfigurarBoton(btn1, "Abortar", _config.BotonPorDefecto == 1);
                    ConfigurarBoton(btn2, "Reintentar", _config.BotonPorDefecto == 2);
                    ConfigurarBoton(btn3, "Ignorar", _config.BotonPorDefecto == 3);
                    break;
            }

            // Lays out visible buttons right to left with 10 px gaps. Example at width 500 with
            // three buttons: btn3 at x=365, btn2 at 245, btn1 at 125. btn1 is always placed
            // because every case shows it.
            int xPos = _anchoEfectivo - 25;
            if (btn3.Visible) { xPos -= btn3.Width; btn3.Location = new Point(xPos, 11); xPos -= 10; }
            if (btn2.Visible) { xPos -= btn2.Width; btn2.Location = new Point(xPos, 11); xPos -= 10; }
            xPos -= btn1.Width;
            btn1.Location = new Point(xPos, 11);

            pnlBotones.Controls.Add(btn1);
            pnlBotones.Controls.Add(btn2);
            pnlBotones.Controls.Add(btn3);
        }

        /// <summary>
        /// Starts each button with the secondary look; ConfigurarBoton then sets the final colors.
        /// </summary>
        private Button CrearBoton(string texto, Size size, Font font)
        {
            return new Button
            {
                Text = texto,
                Size = size,
                Font = font,
                FlatStyle = FlatStyle.Flat,
                Cursor = Cursors.Hand,
                BackColor = Color.White,
                ForeColor = ColorTextoBotonSecundario
            };
        }

        /// <summary>
        /// The primary button takes the type's header color and a borderless hover shade. The
        /// others get a white face with a gray border, which keeps the default-button highlight in
        /// sync with the message type.
        /// </summary>
        private void ConfigurarBoton(Button btn, string texto, bool esPrincipal)
        {
            btn.Text = texto;
            btn.Visible = true;

            if (esPrincipal)
            {
                btn.BackColor = ObtenerColorEncabezado();
                btn.ForeColor = Color.White;
                btn.FlatAppearance.BorderSize = 0;
                btn.FlatAppearance.MouseOverBackColor = ObtenerColorHover();
            }
            else
            {
                btn.BackColor = Color.White;
                btn.ForeColor = ColorTextoBotonSecundario;
                btn.FlatAppearance.BorderColor = ColorBordeBotonSecundario;
                btn.FlatAppearance.BorderSize = 1;
                btn.FlatAppearance.MouseOverBackColor = ColorHoverBotonSecundario;
            }
        }

        /// <summary>
        /// Computes heights from the measured label sizes. Example: a 40 px message with no details
        /// gives a content height of 25+40+25 = 90, so the collapsed height is 60+90+60+10 = 220.
        /// Adding a 20 px link gives 125 and 255. Then 705-255-10 = 440 px is available, the box
        /// becomes min(440, 800) = 440, and the expanded height is 60+125+10+440+10+60+10 = 715.
        /// </summary>
        private void ConfigurarFormulario()
        {
            Text = _config.Titulo;

            int alturaContenido = 25;
            alturaContenido += lblMensaje.Height;
            if (lblDetalle != null) alturaContenido += 15 + lblDetalle.Height;
            if (lnkVerDetalle != null) alturaContenido += 15 + lnkVerDetalle.Height;
            alturaContenido += 25;

            int alturaEncabezado = 60;
            int alturaBotones = 60;

            _alturaOriginal = alturaEncabezado + alturaContenido + alturaBotones + 10;

            int alturaMaxima = 705;
            int espacioDisponible = alturaMaxima - _alturaOriginal - 10;

            if (txtDetalleTecnico != null && espacioDisponible > 0)
            {
                int alturaDetalle = Math.Min(espacioDisponible, txtDetalleTecnico.Height);
                // Raises the box to at least 150 px even when less space is left.
                alturaDetalle = Math.Max(150, alturaDetalle);
                txtDetalleTecnico.Height = alturaDetalle;
                _alturaConDetalle = alturaEncabezado + alturaContenido + 10 + alturaDetalle + 10 + alturaBotones + 10;
            }
            else
            {
                // Without a detail box, or with no space left, expanding keeps the collapsed
                // height.
                _alturaConDetalle = _alturaOriginal;
            }

            Width = _anchoEfectivo;
            Height = _config.MostrarDetalleExpandido ? _alturaConDetalle : _alturaOriginal;

            // Enter activates the default button.
            switch (_config.BotonPorDefecto)
            {
                case 1: AcceptButton = btn1; break;
                case 2: AcceptButton = btn2; break;
                case 3: AcceptButton = btn3; break;
            }

            // In this mode FormClosing blocks user closes until a result exists, and no
            // CancelButton is set, so Esc does not answer.
            if (_config.ExigeRespuesta)
            {
                FormClosing += FrmMensaje_FormClosing;
            }
            else
            {
                // Esc triggers Aceptar for OK and button 2 otherwise, which is No for SiNo and
                // SiNoCancelar, Cancelar for OKCancelar and ReintentarCancelar, and Reintentar for
                // AbortarReintentarIgnorar.
                switch (_config.Botones)
                {
                    case BotonesMensaje.OK:
                        CancelButton = btn1;
                        break;
                    default:
                        CancelButton = btn2;
                        break;
                }
            }

            // Focus is set on Shown because controls cannot take focus before the form is visible.
            Shown += (s, ev) =>
            {
                switch (_config.BotonPorDefecto)
                {
                    case 1: btn1.Focus(); break;
                    case 2: btn2.Focus(); break;
                    case 3: btn3.Focus(); break;
                }
            };
        }

        /// <summary>
        /// Draws a one-pixel translucent line along the header's bottom edge as a separator.
        /// </summary>
        private void PnlEncabezado_Paint(object sender, PaintEventArgs e)
        {
            using (Pen pen = new Pen(ColorLineaInferiorEncabezado, 1))
            {
                e.Graphics.DrawLine(pen, 0, pnlEncabezado.Height - 1, pnlEncabezado.Width, pnlEncabezado.Height - 1);
            }
        }

        /// <summary>
        /// Draws a light line along the top edge of the button panel.
        /// </summary>
        private void PnlBotones_Paint(object sender, PaintEventArgs e)
        {
            using (Pen pen = new Pen(ColorLineaPanelBotones, 1))
            {
                e.Graphics.DrawLine(pen, 0, 0, pnlBotones.Width, 0);
            }
        }

        /// <summary>
        /// Flips the flag and swaps the box's visibility, the link arrow and the form height
        /// between the two precomputed values.
        /// </summary>
        private void LnkVerDetalle_Click(object sender, EventArgs e)
        {
            _detalleExpandido = !_detalleExpandido;
            txtDetalleTecnico.Visible = _detalleExpandido;
            lnkVerDetalle.Text = _detalleExpandido ? "▼ Ocultar detalle técnico" : "▶ Ver detalle técnico";
            Height = _detalleExpandido ? _alturaConDetalle : _alturaOriginal;
        }

        /// <summary>
        /// Cancels only closes the user starts, such as the title-bar button or Alt+F4, while no
        /// button has set a result. Button clicks set _resultado before calling Close, so they
        /// pass.
        /// </summary>
        private void FrmMensaje_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing && _resultado == ResultadoMensaje.Ninguno)
                e.Cancel = true;
        }

        /// <summary>
        /// The result must be set before Close so FrmMensaje_FormClosing lets the form close.
        /// DialogResult is set for callers that read ShowDialog's return value.
        /// </summary>
        private void CerrarConResultado(int boton)
        {
            _resultado = ObtenerResultado(boton);
            DialogResult = ConvertirADialogResult(_resultado);
            Close();
        }

        /// <summary>
        /// Translates a button position into the meaning it has for the current set. For example,
        /// with AbortarReintentarIgnorar position 3 gives Ignorar. With OK any position gives OK.
        /// </summary>
        private ResultadoMensaje ObtenerResultado(int boton)
        {
            switch (_config.Botones)
            {
                case BotonesMensaje.OK:
                    return ResultadoMensaje.OK;
                case BotonesMensaje.OKCancelar:
                    return boton == 1 ? ResultadoMensaje.OK : ResultadoMensaje.Cancelar;
                case BotonesMensaje.SiNo:
                    return boton == 1 ? ResultadoMensaje.Si : ResultadoMensaje.No;
                case BotonesMensaje.SiNoCancelar:
                    return boton == 1 ? ResultadoMensaje.Si :
                           boton == 2 ? ResultadoMensaje.No : ResultadoMensaje.Cancelar;
                case BotonesMensaje.ReintentarCancelar:
                    return boton == 1 ? ResultadoMensaje.Reintentar : ResultadoMensaje.Cancelar;
                case BotonesMensaje.AbortarReintentarIgnorar:
                    return boton == 1 ? ResultadoMensaje.Abortar :
                           boton == 2 ? ResultadoMensaje.Reintentar : ResultadoMensaje.Ignorar;
                default:
                    return ResultadoMensaje.Ninguno;
            }
        }

        /// <summary>
        /// Maps each result to the standard DialogResult; Ninguno becomes None.
        /// </summary>
        private DialogResult ConvertirADialogResult(ResultadoMensaje resultado)
        {
            switch (resultado)
            {
                case ResultadoMensaje.OK: return DialogResult.OK;
                case ResultadoMensaje.Cancelar: return DialogResult.Cancel;
                case ResultadoMensaje.Si: return DialogResult.Yes;
                case ResultadoMensaje.No: return DialogResult.No;
                case ResultadoMensaje.Reintentar: return DialogResult.Retry;
                case ResultadoMensaje.Abortar: return DialogResult.Abort;
                case ResultadoMensaje.Ignorar: return DialogResult.Ignore;
                default: return DialogResult.None;
            }
        }

        /// <summary>
        /// Header color per type. The default branch covers Informacion and is also used for
        /// primary buttons and the detail link.
        /// </summary>
        private Color ObtenerColorEncabezado()
        {
            switch (_config.Tipo)
            {
                case TipoMensaje.Exito: return Color.FromArgb(46, 125, 50);
                case TipoMensaje.Advertencia: return Color.FromArgb(237, 108, 2);
                case TipoMensaje.Error: return Color.FromArgb(198, 40, 40);
                case TipoMensaje.Pregunta: return ColorEncabezadoPregunta;
                default: return Color.FromArgb(27, 94, 32);
            }
        }

        /// <summary>
        /// Hover shade for the primary button, following the same type cases as the header color.
        /// </summary>
        private Color ObtenerColorHover()
        {
            switch (_config.Tipo)
            {
                case TipoMensaje.Exito: return Color.FromArgb(56, 142, 60);
                case TipoMensaje.Advertencia: return Color.FromArgb(245, 124, 0);
                case TipoMensaje.Error: return Color.FromArgb(211, 47, 47);
                case TipoMensaje.Pregunta: return ColorEncabezadoPreguntaHover;
                default: return Color.FromArgb(46, 125, 50);
            }
        }

        /// <summary>
        /// Icon glyph drawn as text in the header's large label.
        /// </summary>
        private string ObtenerIcono()
        {
            switch (_config.Tipo)
            {
                case TipoMensaje.Exito: return "✓";
                case TipoMensaje.Advertencia: return "⚠";
                case TipoMensaje.Error: return "✕";
                case TipoMensaje.Pregunta: return "?";
                default: return "ℹ";
            }
        }

        /// <summary>
        /// For example, type Error with TituloEncabezado "Guardado" gives "Error: Guardado".
        /// Without a header title the result is just "Error".
        /// </summary>
        private string ObtenerTituloEncabezado()
        {
            string prefijo = ObtenerPrefijoTipo();
            if (!string.IsNullOrEmpty(_config.TituloEncabezado))
            {
                return prefijo + ": " + _config.TituloEncabezado;
            }
            return prefijo;
        }

        private string ObtenerPrefijoTipo()
        {
            switch (_config.Tipo)
            {
                case TipoMensaje.Exito: return "Éxito";
                case TipoMensaje.Advertencia: return "Advertencia";
                case TipoMensaje.Error: return "Error";
                case TipoMensaje.Pregunta: return "Confirmar";
                default: return "Información";
            }
        }

        /// <summary>
        /// Uses the owner's screen to cap the width. An owner that is not a Control falls back to
        /// the primary screen, and a null owner centers the dialog on screen instead of on a
        /// parent. Resultado is read before disposal and is Ninguno when the dialog was closed from
        /// the title bar.
        /// </summary>
        public static ResultadoMensaje Mostrar(IWin32Window owner, MensajeConfig config)
        {
            Control ownerControl = owner as Control;
            Screen pantallaOwner = ownerControl != null ? Screen.FromControl(ownerControl) : null;
            using (FrmMensaje frm = new FrmMensaje(config, pantallaOwner))
            {
                if (owner == null)
                {
                    frm.StartPosition = FormStartPosition.CenterScreen;
                }
                frm.ShowDialog(owner);
                return frm.Resultado;
            }
        }

        /// <summary>
        /// Each helper chains a preset config with the OK button and caption default, then shows it
        /// through Mostrar.
        /// </summary>
        public static ResultadoMensaje Informacion(
            IWin32Window owner,
            string mensaje,
            string titulo = "Información - Bradavel")
        {
            var config = MensajeConfig.Crear()
                .ConTitulo(titulo)
                .ConMensaje(mensaje)
                .ComoInformacion()
                .ConBotones(BotonesMensaje.OK);
            return Mostrar(owner, config);
        }

        public static ResultadoMensaje Exito(
            IWin32Window owner,
            string mensaje,
            string titulo = "Éxito - Bradavel")
        {
            var config = MensajeConfig.Crear()
                .ConTitulo(titulo)
                .ConMensaje(mensaje)
                .ComoExito()
                .ConBotones(BotonesMensaje.OK);
            return Mostrar(owner, config);
        }

        public static ResultadoMensaje Advertencia(
            IWin32Window owner,
            string mensaje,
            string titulo = "Advertencia - Bradavel")
        {
            var config = MensajeConfig.Crear()
                .ConTitulo(titulo)
                .ConMensaje(mensaje)
                .ComoAdvertencia()
                .ConBotones(BotonesMensaje.OK);
            return Mostrar(owner, config);
        }

        public static ResultadoMensaje Error(
            IWin32Window owner,
            string mensaje,
            string detalleTecnico = null,
            string titulo = "Error - Bradavel")
        {
            var config = MensajeConfig.Crear()
                .ConTitulo(titulo)
                .ConMensaje(mensaje)
                .ComoError()
                .ConBotones(BotonesMensaje.OK);

            // Technical detail is added only when given, so the link and box appear only for
            // non-empty text.
            if (!string.IsNullOrEmpty(detalleTecnico))
                config.ConDetalleTecnico(detalleTecnico);

            return Mostrar(owner, config);
        }

        /// <summary>
        /// Yes/No question; the return value is Si or No, or Ninguno if the window was closed
        /// without answering.
        /// </summary>
        public static ResultadoMensaje Pregunta(
            IWin32Window owner,
            string mensaje,
            string titulo = "Confirmar - Bradavel")
        {
            var config = MensajeConfig.Crear()
                .ConTitulo(titulo)
                .ConMensaje(mensaje)
                .ComoPregunta()
                .ConBotones(BotonesMensaje.SiNo);
            return Mostrar(owner, config);
        }

        /// <summary>
        /// Adds Cancelar as a third button. Esc presses No, since CancelButton is button 2.
        /// </summary>
        public static ResultadoMensaje PreguntaConCancelar(
            IWin32Window owner,
            string mensaje,
            string titulo = "Confirmar - Bradavel")
        {
            var config = MensajeConfig.Crear()
                .ConTitulo(titulo)
                .ConMensaje(mensaje)
                .ComoPregunta()
                .ConBotones(BotonesMensaje.SiNoCancelar);
            return Mostrar(owner, config);
        }

        /// <summary>
        /// Uses the information look with Aceptar and Cancelar, so Esc returns Cancelar.
        /// </summary>
        public static ResultadoMensaje Confirmar(
            IWin32Window owner,
            string mensaje,
            string titulo = "Confirmar - Bradavel")
        {
            var config = MensajeConfig.Crear()
                .ConTitulo(titulo)
                .ConMensaje(mensaje)
                .ComoInformacion()
                .ConBotones(BotonesMensaje.OKCancelar);
            return Mostrar(owner, config);
        }
    }
}
