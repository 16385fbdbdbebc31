using System;
using System.Data.SqlClient;
using System.IO;
using Newtonsoft.Json;

namespace FacturacionWindows.Config
{
    /// <summary>
    /// Clase para almacenar los datos de conexión (solo la IP del servidor)
    /// </summary>
    public class DatosConexion
    {
        public string Servidor { get; set; } = "";
    }

    /// <summary>
    /// Clase estática para leer y verificar la configuración del archivo Conexion.json
    /// </summary>
    public static class ConfiguracionConexion
    {
        public const string BASE_DATOS = "LormeRa";
        public const string USUARIO_BD = "sa";
        public const string PASSWORD_BD = "CHANGE_ME";
        public const int TIMEOUT_CONEXION = 10;
        public const int TIMEOUT_VERIFICACION = 5;
        
        // Ruta de la carpeta y archivo Conexion.json
        private static readonly string _carpetaBradavel;
        private static readonly string _rutaArchivo;

        static ConfiguracionConexion()
        {
            // Obtener la carpeta Documentos del usuario
            try
            {
                string rutaDocumentos = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                _carpetaBradavel = Path.Combine(rutaDocumentos, "Bradavel");
                _rutaArchivo = Path.Combine(_carpetaBradavel, "Conexion.json");
            }
            catch
            {
                _carpetaBradavel = "";
                _rutaArchivo = "";
            }
        }

        /// <summary>
        /// Construye la cadena de conexión con el servidor dado, timeout opcional e Initial Catalog opcional.
        /// Si timeoutOverride es null, usa el timeout por defecto (<see cref="TIMEOUT_CONEXION"/>).
        /// Si baseDatos es null o vacío, se usa <see cref="BASE_DATOS"/>.
        /// </summary>
        public static string ConstruirConnectionString(string servidor, int? timeoutOverride = null, string baseDatos = null)
        {
            // Returns an empty string for a blank server, so callers must check for it before
            // opening a connection.
            if (string.IsNullOrWhiteSpace(servidor)) return "";
            int timeout = timeoutOverride ?? TIMEOUT_CONEXION;
            string catalog = string.IsNullOrWhiteSpace(baseDatos) ? BASE_DATOS : baseDatos.Trim();
            return $"Data Source={servidor};Initial Catalog={catalog};User ID={USUARIO_BD};Password={PASSWORD_BD};Connect Timeout={timeout};";
        }

        /// <summary>
        /// Obtiene la IP/servidor del primer negocio (compatibilidad formato antiguo).
        /// </summary>
        public static string ObtenerServidor()
        {
            var negocios = ObtenerNegocios();
            // With several profiles only the first one in file order is returned, as required for
            // the old single-server format.
            return negocios.Count > 0 ? negocios[0].Servidor : "";
        }

        /// <summary>
        /// Obtiene la lista de negocios (perfiles) del Conexion.json.
        /// Formato multi: { "Negocios": [ { "Nombre":"", "Servidor":"ip" } ] }
        /// Formato antiguo: { "Servidor": "ip" } -> se devuelve un solo negocio con Nombre vacío.
        /// </summary>
        public static System.Collections.Generic.List<NegocioConexion> ObtenerNegocios()
        {
            try
            {
                if (string.IsNullOrEmpty(_rutaArchivo) || !File.Exists(_rutaArchivo))
                    return new System.Collections.Generic.List<NegocioConexion>();

                string jsonString = File.ReadAllText(_rutaArchivo);
                if (string.IsNullOrWhiteSpace(jsonString))
                    return new System.Collections.Generic.List<NegocioConexion>();

                var datos = JsonConvert.DeserializeObject<ArchivoConexion>(jsonString);
                var lista = new System.Collections.Generic.List<NegocioConexion>();

                if (datos == null)
                    return lista;

                // When Negocios is present, even as an empty array, the top-level Servidor is
                // ignored. The old format is used only when Negocios is absent or null.
                if (datos.Negocios != null)
                {
                    foreach (var n in datos.Negocios)
                    {
                        // Entries without a Servidor are dropped, so the returned count can be
                        // lower than the array length in the file.
                        if (n == null || string.IsNullOrWhiteSpace(n.Servidor)) continue;
                        lista.Add(new NegocioConexion
                        {
                            Nombre = n.Nombre?.Trim() ?? "",
                            Servidor = n.Servidor.Trim(),
                            BaseDatos = string.IsNullOrWhiteSpace(n.BaseDatos) ? BASE_DATOS : n.BaseDatos.Trim()
                        });
                    }
                }
                else if (!string.IsNullOrWhiteSpace(datos.Servidor))
                {
                    lista.Add(new NegocioConexion { Nombre = "", Servidor = datos.Servidor.Trim(), BaseDatos = BASE_DATOS });
                }

                return lista;
            }
            catch
            {
                return new System.Collections.Generic.List<NegocioConexion>();
            }
        }

        /// <summary>
        /// Indica si el archivo existe y tiene formato multi (Negocios[]).
        /// </summary>
        public static bool EsFormatoMultiPerfil()
        {
            try
            {
                if (string.IsNullOrEmpty(_rutaArchivo) || !File.Exists(_rutaArchivo))
                    return false;
                string jsonString = File.ReadAllText(_rutaArchivo);
                if (string.IsNullOrWhiteSpace(jsonString))
                    return false;
                var datos = JsonConvert.DeserializeObject<ArchivoConexion>(jsonString);
                // An empty "Negocios": [] still counts as multi format here, whereas
                // ExisteListaMultiPerfilProtegida also needs at least one usable profile.
                return datos != null && datos.Negocios != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// True si el archivo es multi-perfil y hay al menos un negocio. El instalador no debe sobrescribir.
        /// </summary>
        public static bool ExisteListaMultiPerfilProtegida()
        {
            return EsFormatoMultiPerfil() && ObtenerNegocios().Count > 0;
        }

        /// <summary>
        /// Guarda el servidor en formato antiguo { "Servidor": "ip" }.
        /// No sobrescribe si el archivo ya es formato multi-perfil con al menos un negocio.
        /// </summary>
        public static bool GuardarServidor(string servidor)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(servidor))
                    return false;

                // Returns false when the static constructor could not resolve Documents and left
                // both paths empty, so nothing is written to a path relative to the working
                // directory.
                if (string.IsNullOrEmpty(_rutaArchivo) || string.IsNullOrEmpty(_carpetaBradavel))
                    return false;

                // A multi-profile file with at least one usable profile is never replaced by the
                // old single-server format. A multi file whose entries all lack Servidor is not
                // protected and gets overwritten.
                if (ExisteListaMultiPerfilProtegida())
                    return false;

                // Crear carpeta Bradavel en Documentos si no existe
                if (!Directory.Exists(_carpetaBradavel))
                {
                    Directory.CreateDirectory(_carpetaBradavel);
                }

                var datos = new DatosConexion { Servidor = servidor.Trim() };
                string jsonString = JsonConvert.SerializeObject(datos, Formatting.Indented);
                File.WriteAllText(_rutaArchivo, jsonString);

                // Verificar que se guardó
                string guardado = ObtenerServidor();
                return guardado == servidor.Trim();
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Verifica si existe la configuración
        /// </summary>
        public static bool ExisteConfiguracion()
        {
            return ObtenerNegocios().Count > 0;
        }

        /// <summary>
        /// Elimina la configuración (si se permite sobrescribir con el instalador).
        /// No elimina si es formato multi-perfil con negocios (lista protegida).
        /// </summary>
        public static void EliminarConfiguracion()
        {
            try
            {
                // The protected-list rule that GuardarServidor applies also blocks deletion.
                if (ExisteListaMultiPerfilProtegida())
                    return;
                if (!string.IsNullOrEmpty(_rutaArchivo) && File.Exists(_rutaArchivo))
                {
                    File.Delete(_rutaArchivo);
                }
            }
            catch
            {
                // Ignorar errores al eliminar
            }
        }

        /// <summary>
        /// Obtiene la ruta del archivo de configuración para mostrar al usuario
        /// </summary>
        public static string ObtenerRutaArchivo()
        {
            // This returns an empty string rather than the fallback text when the constructor
            // failed, because the fields are set to "" and never to null.
            return _rutaArchivo ?? "(no disponible)";
        }

        /// <summary>
        /// Estructura del archivo Conexion.json.
        /// Multi: { "Negocios": [ { "Nombre": "", "Servidor": "ip" } ] }
        /// Antiguo: { "Servidor": "ip" }
        /// </summary>
        private class ArchivoConexion
        {
            public string Servidor { get; set; }
            public System.Collections.Generic.List<NegocioConexion> Negocios { get; set; }
        }
    }
}
