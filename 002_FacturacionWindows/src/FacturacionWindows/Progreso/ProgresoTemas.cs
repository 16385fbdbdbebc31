/*
 * Maps a TemaProgreso value to a ColoresTema, a plain holder of 15 Color properties covering
 * primary shades, backgrounds, text, border, bar and shadow. ObtenerColores builds a new instance
 * on every call, so a caller can change the returned colors without affecting later calls. It
 * reads only the theme, so the custom primary and secondary colors in ProgresoConfig are not
 * applied here. Five themes are light, with a white Fondo, the same two text greys and white text
 * over the primary color. Oscuro reverses this with dark backgrounds and light text.
 */
using System.Drawing;

namespace FacturacionWindows.Progreso
{
    /// <summary>
    /// Temas de colores para el diálogo de progreso
    /// </summary>
    public static class ProgresoTemas
    {
        /// <summary>
        /// Obtiene los colores de un tema predefinido
        /// </summary>
        public static ColoresTema ObtenerColores(TemaProgreso tema)
        {
            // Each case returns directly, so no break is needed. Any value without a case,
            // including an integer cast to the enum, reaches default.
            switch (tema)
            {
                // Here BarraProgreso repeats Secundario and BarraProgresoGradiente repeats Acento.
                // Info, Exito, Advertencia and Error use the same pairing, so editing one member
                // of a pair leaves the bar no longer matching that theme color.
                case TemaProgreso.Principal:
                    // Sombra uses the four-argument FromArgb, whose first value is alpha: 40 out
                    // of 255 gives black at about 16% opacity. Every three-argument call yields a
                    // fully opaque color.
                    return new ColoresTema
                    {
                        Primario = Color.FromArgb(18, 67, 25),
                        PrimarioClaro = Color.FromArgb(117, 175, 109),
                        PrimarioMuyClaro = Color.FromArgb(233, 245, 234),
                        Secundario = Color.FromArgb(46, 125, 50),
                        Acento = Color.FromArgb(76, 175, 80),
                        Fondo = Color.White,
                        FondoPanel = Color.FromArgb(250, 253, 250),
                        TextoPrimario = Color.FromArgb(33, 33, 33),
                        TextoSecundario = Color.FromArgb(117, 117, 117),
                        TextoSobrePrimario = Color.White,
                        Borde = Color.FromArgb(200, 230, 201),
                        BarraFondo = Color.FromArgb(232, 245, 233),
                        BarraProgreso = Color.FromArgb(46, 125, 50),
                        BarraProgresoGradiente = Color.FromArgb(76, 175, 80),
                        Sombra = Color.FromArgb(40, 0, 0, 0)
                    };
                    
                // In Info, Exito, Advertencia and Error, BarraFondo equals PrimarioMuyClaro. In
                // Principal the two differ by one unit in red and blue: (233,245,234) against
                // (232,245,233).
                case TemaProgreso.Info:
                    return new ColoresTema
                    {
                        Primario = Color.FromArgb(21, 101, 192),
                        PrimarioClaro = Color.FromArgb(100, 181, 246),
                        PrimarioMuyClaro = Color.FromArgb(227, 242, 253),
                        Secundario = Color.FromArgb(30, 136, 229),
                        Acento = Color.FromArgb(66, 165, 245),
                        Fondo = Color.White,
                        FondoPanel = Color.FromArgb(250, 252, 255),
                        TextoPrimario = Color.FromArgb(33, 33, 33),
                        TextoSecundario = Color.FromArgb(117, 117, 117),
                        TextoSobrePrimario = Color.White,
                        Borde = Color.FromArgb(187, 222, 251),
                        BarraFondo = Color.FromArgb(227, 242, 253),
                        BarraProgreso = Color.FromArgb(30, 136, 229),
                        BarraProgresoGradiente = Color.FromArgb(66, 165, 245),
                        Sombra = Color.FromArgb(40, 0, 0, 0)
                    };
                    
                // Exito reuses Principal's Borde (200,230,201) and BarraFondo (232,245,233). It
                // differs from Principal only in the primary, secondary and accent shades, the bar
                // colors and the panel background.
                case TemaProgreso.Exito:
                    return new ColoresTema
                    {
                        Primario = Color.FromArgb(27, 94, 32),
                        PrimarioClaro = Color.FromArgb(129, 199, 132),
                        PrimarioMuyClaro = Color.FromArgb(232, 245, 233),
                        Secundario = Color.FromArgb(56, 142, 60),
                        Acento = Color.FromArgb(102, 187, 106),
                        Fondo = Color.White,
                        FondoPanel = Color.FromArgb(250, 255, 250),
                        TextoPrimario = Color.FromArgb(33, 33, 33),
                        TextoSecundario = Color.FromArgb(117, 117, 117),
                        TextoSobrePrimario = Color.White,
                        Borde = Color.FromArgb(200, 230, 201),
                        BarraFondo = Color.FromArgb(232, 245, 233),
                        BarraProgreso = Color.FromArgb(56, 142, 60),
                        BarraProgresoGradiente = Color.FromArgb(102, 187, 106),
                        Sombra = Color.FromArgb(40, 0, 0, 0)
                    };
                    
                case TemaProgreso.Advertencia:
                    return new ColoresTema
                    {
                        Primario = Color.FromArgb(230, 81, 0),
                        PrimarioClaro = Color.FromArgb(255, 183, 77),
                        PrimarioMuyClaro = Color.FromArgb(255, 243, 224),
                        Secundario = Color.FromArgb(245, 124, 0),
                        Acento = Color.FromArgb(255, 167, 38),
                        Fondo = Color.White,
                        FondoPanel = Color.FromArgb(255, 253, 250),
                        TextoPrimario = Color.FromArgb(33, 33, 33),
                        TextoSecundario = Color.FromArgb(117, 117, 117),
                        TextoSobrePrimario = Color.White,
                        Borde = Color.FromArgb(255, 224, 178),
                        BarraFondo = Color.FromArgb(255, 243, 224),
                        BarraProgreso = Color.FromArgb(245, 124, 0),
                        BarraProgresoGradiente = Color.FromArgb(255, 167, 38),
                        Sombra = Color.FromArgb(40, 0, 0, 0)
                    };
                    
                // The text colors stay at (33,33,33) and (117,117,117) in every light theme, so
                // only the tinted fields change from one theme to another.
                case TemaProgreso.Error:
                    return new ColoresTema
                    {
                        Primario = Color.FromArgb(183, 28, 28),
                        PrimarioClaro = Color.FromArgb(229, 115, 115),
                        PrimarioMuyClaro = Color.FromArgb(255, 235, 238),
                        Secundario = Color.FromArgb(211, 47, 47),
                        Acento = Color.FromArgb(239, 83, 80),
                        Fondo = Color.White,
                        FondoPanel = Color.FromArgb(255, 250, 250),
                        TextoPrimario = Color.FromArgb(33, 33, 33),
                        TextoSecundario = Color.FromArgb(117, 117, 117),
                        TextoSobrePrimario = Color.White,
                        Borde = Color.FromArgb(255, 205, 210),
                        BarraFondo = Color.FromArgb(255, 235, 238),
                        BarraProgreso = Color.FromArgb(211, 47, 47),
                        BarraProgresoGradiente = Color.FromArgb(239, 83, 80),
                        Sombra = Color.FromArgb(40, 0, 0, 0)
                    };
                    
                // In Oscuro, Fondo equals Primario and FondoPanel equals PrimarioMuyClaro, and
                // Borde, BarraFondo and Secundario all share (69,90,100). BarraProgreso takes
                // Acento and the gradient gets its own brighter value, which breaks the
                // Secundario/Acento pairing of the light themes.
                case TemaProgreso.Oscuro:
                    // The shadow alpha is 60 here, about 24% opacity; this is the only theme that
                    // does not use 40.
                    return new ColoresTema
                    {
                        Primario = Color.FromArgb(38, 50, 56),
                        PrimarioClaro = Color.FromArgb(96, 125, 139),
                        PrimarioMuyClaro = Color.FromArgb(55, 71, 79),
                        Secundario = Color.FromArgb(69, 90, 100),
                        Acento = Color.FromArgb(0, 188, 212),
                        Fondo = Color.FromArgb(38, 50, 56),
                        FondoPanel = Color.FromArgb(55, 71, 79),
                        TextoPrimario = Color.FromArgb(236, 239, 241),
                        TextoSecundario = Color.FromArgb(176, 190, 197),
                        TextoSobrePrimario = Color.White,
                        Borde = Color.FromArgb(69, 90, 100),
                        BarraFondo = Color.FromArgb(69, 90, 100),
                        BarraProgreso = Color.FromArgb(0, 188, 212),
                        BarraProgresoGradiente = Color.FromArgb(0, 229, 255),
                        Sombra = Color.FromArgb(60, 0, 0, 0)
                    };
                    
                default:
                    // The fallback calls the method again with Principal. This ends only because
                    // Principal has its own case; removing that case would make it recurse until
                    // the stack overflows.
                    return ObtenerColores(TemaProgreso.Principal);
            }
        }
    }
    
    /// <summary>
    /// Define los colores de un tema de progreso
    /// </summary>
    public class ColoresTema
    {
        /// <summary>Color primario principal</summary>
        public Color Primario { get; set; }
        
        /// <summary>Color primario claro</summary>
        public Color PrimarioClaro { get; set; }
        
        /// <summary>Color primario muy claro (fondos)</summary>
        public Color PrimarioMuyClaro { get; set; }
        
        /// <summary>Color secundario</summary>
        public Color Secundario { get; set; }
        
        /// <summary>Color de acento/decoración</summary>
        public Color Acento { get; set; }
        
        /// <summary>Color de fondo principal</summary>
        public Color Fondo { get; set; }
        
        /// <summary>Color de fondo de paneles</summary>
        public Color FondoPanel { get; set; }
        
        /// <summary>Color de texto principal</summary>
        public Color TextoPrimario { get; set; }
        
        /// <summary>Color de texto secundario/secundario</summary>
        public Color TextoSecundario { get; set; }
        
        /// <summary>Color de texto sobre color primario</summary>
        public Color TextoSobrePrimario { get; set; }
        
        /// <summary>Color de bordes</summary>
        public Color Borde { get; set; }
        
        /// <summary>Color de fondo de barra</summary>
        public Color BarraFondo { get; set; }
        
        /// <summary>Color de la barra de progreso</summary>
        public Color BarraProgreso { get; set; }
        
        /// <summary>Color del gradiente de la barra</summary>
        public Color BarraProgresoGradiente { get; set; }
        
        /// <summary>Color de sombra</summary>
        public Color Sombra { get; set; }
    }
}
