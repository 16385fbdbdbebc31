/*
 * Keeps twelve public static strings as shared state: six with the Od_ prefix and six with Oi_,
 * paired by suffix. ReiniciarAdicionalesNorsaRo returns all twelve to null, the same value they
 * hold before anything assigns them.
 */
namespace FacturacionWindows
{
    class AdicionalesNorsaRoUtil
    {
        public static string Od_Esf = null;
        public static string Od_Cil = null;
        public static string Od_Eje = null;
        public static string Od_Add = null;
        public static string Od_Dp = null;
        public static string Od_Alt = null;
        public static string Oi_Esf = null;
        public static string Oi_Cil = null;
        public static string Oi_Eje = null;
        public static string Oi_Add = null;
        public static string Oi_Dp = null;
        public static string Oi_Alt = null;
        /// <summary>
        /// Clears both prefixed sets in one call, so afterwards every reader sees null and must
        /// treat it as no value.
        /// </summary>
        public static void ReiniciarAdicionalesNorsaRo()
        {
            Od_Esf = null;
            Od_Cil = null;
            Od_Eje = null;
            Od_Add = null;
            Od_Dp = null;
            Od_Alt = null;
            Oi_Esf = null;
            Oi_Cil = null;
            Oi_Eje = null;
            Oi_Add = null;
            Oi_Dp = null;
            Oi_Alt = null;
        }


    }
}
