/*
 * Holds five public static values shared by all code in the process. ReiniciarAdicionalesLanmeLor
 * sets every one of them back to null, which is also their starting value.
 */
namespace FacturacionWindows
{
    class AdicionalesLanmeLorUtil
    {
        public static string SerieNumero = null;
        public static string Som = null;
        public static decimal? TotalAPagar = null;
        public static decimal? ComisionBase = null;
        public static decimal? ComisionIva = null;
        public static void ReiniciarAdicionalesLanmeLor()
        {
            SerieNumero = null;
            Som = null;
            TotalAPagar = null;
            ComisionBase = null;
            ComisionIva = null;
        }


    }
}
