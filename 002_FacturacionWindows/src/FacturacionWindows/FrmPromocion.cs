/*
 * Turns MessageBox-style arguments into a MensajeConfig, shows it with FrmMensaje.Mostrar and maps
 * the ResultadoMensaje back to a DialogResult.
 */
using FacturacionWindows.Formularios;
using System.Windows.Forms;

namespace FacturacionWindows
{
    /// <summary>
    /// Aviso con título destacado (banner) sobre FrmMensaje; devuelve el botón elegido como DialogResult.
    /// </summary>
    public static class FrmPromocion
    {
        public static DialogResult MostrarConBanner(IWin32Window owner, string mensaje, string titulo, string tituloBanner,
            MessageBoxButtons botones, MessageBoxIcon icono, int ancho)
        {
            // Only YesNo keeps two buttons; every other MessageBoxButtons value, such as OKCancel
            // or YesNoCancel, falls back to a single OK button.
            MensajeConfig config = MensajeConfig.Crear()
                .ConTitulo(titulo)
                .ConTituloEncabezado(tituloBanner)
                .ConMensaje(mensaje)
                .ConBotones(botones == MessageBoxButtons.YesNo ? BotonesMensaje.SiNo : BotonesMensaje.OK)
                .ConAnchoMaximo(ancho);
            // Only Warning picks the warning style; Error, Question, None and the rest all show as
            // information.
            config = icono == MessageBoxIcon.Warning ? config.ComoAdvertencia() : config.ComoInformacion();
            switch (FrmMensaje.Mostrar(owner, config))
            {
                case ResultadoMensaje.Si: return DialogResult.Yes;
                case ResultadoMensaje.No: return DialogResult.No;
                case ResultadoMensaje.OK: return DialogResult.OK;
                // Any other ResultadoMensaje value returns DialogResult.None.
                default: return DialogResult.None;
            }
        }
    }
}
