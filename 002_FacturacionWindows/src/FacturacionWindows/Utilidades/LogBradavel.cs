using System;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using Microsoft.Reporting.WinForms;
using FacturacionWindows.Config;
using FacturacionWindows.Forms;
using System.Data.SqlClient;
using Dapper;

namespace FacturacionWindows.Utilidades
{
    /// <summary>
    /// Bitácora técnica interna: los mensajes se escriben en un solo archivo dentro de la
    /// carpeta de AppData de la aplicación. Cualquier error de la bitácora se traga para no
    /// interrumpir la operación que la llama.
    /// </summary>
    public static class LogBradavel
    {
        /// <summary>
        /// The size is checked before appending, so the file can pass 1 MB by one line. The next
        /// write then replaces the whole file with only the new line.
        /// </summary>
        private const long TAMANO_MAXIMO_BYTES = 1048576L; // 1 MB

        public static void Escribir(string nivel, string mensaje)
        {
            try
            {
                string strArchivo = System.IO.Path.Combine(UpdateConfig.CarpetaBradavelAppData, "bradavel.log");
                // Local time without an offset, to the second.
                string strLinea = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " | " + nivel + " | " + mensaje + Environment.NewLine;
                // The lock is a static object, so it serializes writers only within this
                // AppDomain.
                lock (_candado)
                {
                    // Al pasar del tamaño máximo el archivo se reinicia con la línea nueva.
                    var objInfo = new System.IO.FileInfo(strArchivo);
                    if (objInfo.Exists && objInfo.Length > TAMANO_MAXIMO_BYTES)
                        System.IO.File.WriteAllText(strArchivo, strLinea);
                    else
                        System.IO.File.AppendAllText(strArchivo, strLinea);
                }
            }
            catch (Exception)
            {
                /* la bitácora nunca tumba la operación */
            }
        }

        private static readonly object _candado = new object();
    }
}
