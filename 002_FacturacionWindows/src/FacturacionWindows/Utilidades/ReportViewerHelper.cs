using System;
using System.Data;
using System.IO;
using Microsoft.Reporting.WinForms;

namespace FacturacionWindows.Utilidades
{
    /// <summary>
    /// Carga en el visor los formatos de impresión, que viajan dentro del ejecutable como
    /// recursos "FacturacionWindows.Reportes.&lt;Nombre&gt;.rdlc", y prepara sus datos.
    /// </summary>
    public static class ReportViewerHelper
    {
        private const string PREFIJO_RECURSO = "FacturacionWindows.Reportes.";
        private const string PARAMETRO_ENLACE_CLIENTE = "parEnlaceCliente";

        /// <summary>
        /// True si el visor de informes está disponible en este equipo.
        /// </summary>
        public static bool VerificarEInstalar()
        {
            try
            {
                using (new LocalReport()) { }
                return true;
            }
            catch (Exception ex)
            {
                LogBradavel.Escribir("ERROR", "ReportViewerHelper: el visor de informes no está disponible: " + ex.Message);
                return false;
            }
        }

        public static void CargarReporte(ReportViewer visor, string nombre)
        {
            CargarReporte(visor.LocalReport, nombre);
        }

        /// <summary>
        /// Carga el formato por su nombre (con o sin ".rdlc"). Falla si el ejecutable no lo trae.
        /// </summary>
        public static void CargarReporte(LocalReport informe, string nombre)
        {
            using (Stream definicion = AbrirRecurso(nombre))
            {
                if (definicion == null)
                    throw new FileNotFoundException("El formato de impresión '" + nombre + "' no está en esta versión de Bradavel.");
                informe.LoadReportDefinition(definicion);
            }
        }

        /// <summary>
        /// La copia local pendiente de envío usa el formato "&lt;Nombre&gt;CopiaPendiente" si existe; si
        /// no, el mismo formato con los datos de DatosCopiaPendiente.
        /// </summary>
        public static void CargarCopiaPendiente(ReportViewer visor, string nombre)
        {
            string propio = SinExtension(nombre) + "CopiaPendiente";
            using (Stream definicion = AbrirRecurso(propio))
            {
                if (definicion == null)
                {
                    CargarReporte(visor.LocalReport, nombre);
                    return;
                }
                visor.LocalReport.LoadReportDefinition(definicion);
            }
        }

        /// <summary>
        /// Los datos de la copia pendiente: sin CUFE ni QR, porque la DIAN aún no los ha dado.
        /// </summary>
        public static DataTable DatosCopiaPendiente(DataTable datos)
        {
            if (datos == null) return null;
            DataTable copia = datos.Copy();
            foreach (string columna in new[] { "uuid", "QRBase64", "qr_data", "PDFBase64FE" })
            {
                if (!copia.Columns.Contains(columna)) continue;
                copia.Columns[columna].ReadOnly = false;
                foreach (DataRow fila in copia.Rows)
                    fila[columna] = DBNull.Value;
            }
            return copia;
        }

        /// <summary>
        /// Pone el enlace del cliente en el parámetro del formato que lo declara; los formatos sin
        /// ese parámetro se dejan como están.
        /// </summary>
        public static void EstablecerEnlaceCliente(LocalReport informe, string enlace)
        {
            try
            {
                var parametro = new ReportParameter { Name = PARAMETRO_ENLACE_CLIENTE };
                parametro.Values.Add(enlace ?? "");
                informe.SetParameters(new[] { parametro });
            }
            catch (Exception ex)
            {
                LogBradavel.Escribir("INFO", "ReportViewerHelper: el formato no lleva enlace del cliente: " + ex.Message);
            }
        }

        private static Stream AbrirRecurso(string nombre)
        {
            return typeof(ReportViewerHelper).Assembly.GetManifestResourceStream(PREFIJO_RECURSO + SinExtension(nombre) + ".rdlc");
        }

        private static string SinExtension(string nombre)
        {
            string limpio = (nombre ?? "").Trim();
            return limpio.EndsWith(".rdlc", StringComparison.OrdinalIgnoreCase) ? limpio.Substring(0, limpio.Length - 5) : limpio;
        }
    }
}
