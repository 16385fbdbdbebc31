using System;
using System.Runtime.InteropServices;
using System.Text;

namespace FacturacionWindows.Utilidades
{
    /// <summary>
    /// Envía bytes sin procesar (comandos ESC/POS, como la apertura del cajón) a una impresora de
    /// Windows por su nombre, a través del administrador de impresión (winspool).
    /// </summary>
    public static class RawPrinterHelper
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class DOCINFO
        {
            public string pDocName;
            public string pOutputFile;
            public string pDataType;
        }

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool OpenPrinter(string pPrinterName, out IntPtr phPrinter, IntPtr pDefault);
        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool ClosePrinter(IntPtr hPrinter);
        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool StartDocPrinter(IntPtr hPrinter, int level, [In] DOCINFO pDocInfo);
        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool EndDocPrinter(IntPtr hPrinter);
        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool StartPagePrinter(IntPtr hPrinter);
        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool EndPagePrinter(IntPtr hPrinter);
        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool WritePrinter(IntPtr hPrinter, byte[] pBytes, int dwCount, out int dwWritten);

        /// <summary>
        /// Cada carácter del texto va como un byte (Latin-1), tal cual. False si la impresora no
        /// existe o no aceptó todos los bytes.
        /// </summary>
        public static bool SendStringToPrinter(string nombreImpresora, string texto)
        {
            byte[] bytes = Encoding.GetEncoding(28591).GetBytes(texto ?? "");
            IntPtr impresora;
            try
            {
                if (!OpenPrinter(nombreImpresora, out impresora, IntPtr.Zero)) return false;
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                // Sin administrador de impresión de Windows no hay a dónde enviar.
                return false;
            }
            try
            {
                if (!StartDocPrinter(impresora, 1, new DOCINFO { pDocName = "Bradavel", pDataType = "RAW" })) return false;
                try
                {
                    if (!StartPagePrinter(impresora)) return false;
                    int escritos;
                    bool ok = WritePrinter(impresora, bytes, bytes.Length, out escritos);
                    EndPagePrinter(impresora);
                    return ok && escritos == bytes.Length;
                }
                finally { EndDocPrinter(impresora); }
            }
            finally { ClosePrinter(impresora); }
        }
    }
}
