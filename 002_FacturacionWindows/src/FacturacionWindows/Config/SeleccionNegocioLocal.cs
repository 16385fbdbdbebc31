/*
 * Saves the server and database last chosen to a JSON file, UltimoNegocio.json, in a Bradavel
 * folder under the user's ApplicationData, and reads it back so the next start can open that
 * business directly. Guardar writes the file, Obtener loads it, and Coincide checks whether a
 * loaded entry matches a given NegocioConexion. Every failure is swallowed: reading returns null
 * and writing does nothing.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace FacturacionWindows.Config
{
    /// <summary>
    /// Último negocio elegido (carpeta %APPDATA%\Bradavel\) → se abre directo en el siguiente arranque.
    /// </summary>
    public class UltimoNegocioSeleccionado
    {
        public string Servidor { get; set; } = "";
        public string BaseDatos { get; set; } = "";
    }

    public static class SeleccionNegocioLocal
    {
        /// <summary>
        /// Set to empty strings when the folder path cannot be resolved; Obtener and Guardar both
        /// check for that and stop.
        /// </summary>
        private static readonly string _carpetaBradavel;
        private static readonly string _rutaArchivo;

        static SeleccionNegocioLocal()
        {
            try
            {
                var appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                _carpetaBradavel = Path.Combine(appData, "Bradavel");
                _rutaArchivo = Path.Combine(_carpetaBradavel, "UltimoNegocio.json");
            }
            catch
            {
                _carpetaBradavel = "";
                _rutaArchivo = "";
            }
        }

        public static UltimoNegocioSeleccionado Obtener()
        {
            try
            {
                // A missing file, blank content, JSON that fails to deserialize or an entry with
                // no Servidor all give null.
                if (string.IsNullOrEmpty(_rutaArchivo) || !File.Exists(_rutaArchivo)) return null;
                var json = File.ReadAllText(_rutaArchivo);
                if (string.IsNullOrWhiteSpace(json)) return null;
                var obj = JsonConvert.DeserializeObject<UltimoNegocioSeleccionado>(json);
                if (obj == null || string.IsNullOrWhiteSpace(obj.Servidor)) return null;
                return obj;
            }
            catch
            {
                return null;
            }
        }

        public static void Guardar(NegocioConexion negocio)
        {
            try
            {
                // Nothing is saved for a null business or a blank server, so a later Obtener never
                // sees an entry it would reject.
                if (negocio == null || string.IsNullOrWhiteSpace(negocio.Servidor)) return;
                if (string.IsNullOrEmpty(_rutaArchivo) || string.IsNullOrEmpty(_carpetaBradavel)) return;

                if (!Directory.Exists(_carpetaBradavel))
                    Directory.CreateDirectory(_carpetaBradavel);

                var dto = new UltimoNegocioSeleccionado
                {
                    Servidor = negocio.Servidor.Trim(),
                    BaseDatos = string.IsNullOrWhiteSpace(negocio.BaseDatos) ? "" : negocio.BaseDatos.Trim()
                };
                File.WriteAllText(_rutaArchivo, JsonConvert.SerializeObject(dto, Formatting.Indented));
            }
            catch
            {
                // best-effort
            }
        }

        /// <summary>
        /// Compares after trimming, ignoring case, so a saved "SRV01 " matches "srv01". A stored ""
        /// does not match a null BaseDatos, because only a null side stays null after the ?. trim.
        /// </summary>
        public static bool Coincide(UltimoNegocioSeleccionado guardado, NegocioConexion negocio)
        {
            if (guardado == null || negocio == null) return false;
            return string.Equals(guardado.Servidor?.Trim(), negocio.Servidor?.Trim(), StringComparison.OrdinalIgnoreCase)
                && string.Equals(guardado.BaseDatos?.Trim(), negocio.BaseDatos?.Trim(), StringComparison.OrdinalIgnoreCase);
        }
    }
}
