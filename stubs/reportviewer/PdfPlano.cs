// Stand-in for the report viewer's PDF rendering: writes the report's text lines as a plain PDF
// (Courier, A4, as many pages as the lines need).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Microsoft.Reporting.WinForms
{
    /// <summary>
    /// Wraps each line at 120 characters, indents the continuation by two spaces and puts 80 lines
    /// on each A4 page. Characters above 255 become '?', so the output is plain text in Courier,
    /// with none of the report's layout.
    /// </summary>
    internal static class PdfPlano
    {
        private const int Ancho = 120, LineasPagina = 80;

        internal static byte[] Crear(IEnumerable<string> texto)
        {
            List<string> lineas = new List<string>();
            foreach (string bloque in texto)
            foreach (string linea in (bloque ?? "").Split('\n'))
            {
                string resto = linea;
                do { lineas.Add(resto.Length > Ancho ? resto.Substring(0, Ancho) : resto); resto = resto.Length > Ancho ? "  " + resto.Substring(Ancho) : ""; }
                while (resto.Length > 0);
            }
            List<string> paginas = new List<string>();
            for (int i = 0; i == 0 || i < lineas.Count; i += LineasPagina)
            {
                StringBuilder contenido = new StringBuilder("BT /F1 7 Tf 9 TL 36 806 Td\n");
                for (int j = i; j < lineas.Count && j < i + LineasPagina; j++)
                    contenido.Append('(').Append(Escapar(lineas[j])).Append(") Tj T*\n");
                paginas.Add(contenido.Append("ET").ToString());
            }
            // Objetos: 1 catálogo, 2 páginas, 3 fuente, luego página y contenido por cada hoja.
            List<string> objetos = new List<string>();
            StringBuilder hijos = new StringBuilder();
            for (int p = 0; p < paginas.Count; p++) hijos.Append(4 + 2 * p).Append(" 0 R ");
            objetos.Add("<< /Type /Catalog /Pages 2 0 R >>");
            objetos.Add("<< /Type /Pages /Kids [" + hijos + "] /Count " + paginas.Count + " >>");
            objetos.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Courier /Encoding /WinAnsiEncoding >>");
            for (int p = 0; p < paginas.Count; p++)
            {
                objetos.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (5 + 2 * p) + " 0 R >>");
                objetos.Add("<< /Length " + Latin1(paginas[p]).Length + " >>\nstream\n" + paginas[p] + "\nendstream");
            }
            MemoryStream salida = new MemoryStream();
            List<long> posiciones = new List<long>();
            Escribir(salida, "%PDF-1.4\n");
            for (int o = 0; o < objetos.Count; o++)
            {
                posiciones.Add(salida.Position);
                Escribir(salida, (o + 1) + " 0 obj\n" + objetos[o] + "\nendobj\n");
            }
            long xref = salida.Position;
            StringBuilder tabla = new StringBuilder("xref\n0 " + (objetos.Count + 1) + "\n0000000000 65535 f \n");
            foreach (long posicion in posiciones) tabla.Append(posicion.ToString("D10", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
            tabla.Append("trailer\n<< /Size " + (objetos.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            Escribir(salida, tabla.ToString());
            return salida.ToArray();
        }

        private static string Escapar(string linea)
        {
            return linea.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)").Replace("\r", " ").Replace("\t", " ");
        }

        private static byte[] Latin1(string texto)
        {
            byte[] bytes = new byte[texto.Length];
            for (int i = 0; i < texto.Length; i++) bytes[i] = texto[i] < 256 ? (byte)texto[i] : (byte)'?';
            return bytes;
        }

        private static void Escribir(Stream salida, string texto)
        {
            byte[] bytes = Latin1(texto);
            salida.Write(bytes, 0, bytes.Length);
        }
    }
}
