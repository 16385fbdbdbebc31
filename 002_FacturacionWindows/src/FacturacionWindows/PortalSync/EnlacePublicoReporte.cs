/*
 * Reads the public link settings (URL, title and message) from the invoice report definition
 * flagged for email, after confirming the company identifier matches. It then turns them into a
 * DocumentoEnlaceCorreo_Model. CargarParaCorreo verifies the identifier in ParametrosSistema,
 * streams the bytes of the single flagged FacturasVenta report, and passes them to
 * LeerConfiguracion. LeerConfiguracion parses the report XML and requires the three named String
 * parameters, each with one literal default, before validating the values. Problems are written to
 * Trace and yield null, which callers treat as "no link".
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Xml;
using Logica;

#pragma warning disable 1591
namespace FacturacionWindows.PortalSync
{
    /// <summary>
    /// Configuración del enlace público tomada exclusivamente del reporte de facturas marcado
    /// para correo (dbo.Reportes.FePorCorreo = 1): sus tres parámetros textuales, cada uno con
    /// un valor literal validado; no se admiten expresiones.
    /// </summary>
    internal sealed class ConfiguracionEnlacePublicoReporte
    {
        internal string Url { get; private set; }
        internal string Titulo { get; private set; }
        internal string Mensaje { get; private set; }

        internal ConfiguracionEnlacePublicoReporte(string url, string titulo, string mensaje)
        {
            Url = url;
            Titulo = titulo;
            Mensaje = mensaje;
        }

        internal DocumentoEnlaceCorreo_Model CrearEnlaceCorreo()
        {
            return new DocumentoEnlaceCorreo_Model
            {
                url = Url + "?origen=correo",
                label = Titulo + " " + Url,
                notes = Mensaje
            };
        }
    }

    internal static class EnlacePublicoReporte
    {
        /// <summary>
        /// The order is significant. LeerConfiguracion reads index 0 as URL, 1 as title and 2 as
        /// message, and compares the array length to check completeness.
        /// </summary>
        private static readonly string[] Nombres =
        {
            "PortalPublicoUrl", "PortalPublicoTitulo", "PortalPublicoMensaje"
        };
        /// <summary>
        /// 16,777,216 bytes. This caps both the stored column length and the XML characters parsed.
        /// </summary>
        private const int MaximoBytesReporte = 16 * 1024 * 1024;

        /// <summary>Devuelve la configuración del reporte de correo solamente si el valor
        /// almacenado en ParametrosSistema para la empresa es idéntico al identificador
        /// recibido. Una empresa sin identificador devuelve null antes de consultar la base;
        /// una diferencia devuelve null y registra un diagnóstico. Los errores de lectura se
        /// registran y devuelven null.</summary>
        internal static ConfiguracionEnlacePublicoReporte CargarParaCorreo(
            string conexion, int? idEmpresa, string identificadorEmpresa)
        {
            // Missing input returns null without touching the database and without a diagnostic.
            if (string.IsNullOrWhiteSpace(conexion) || !idEmpresa.HasValue ||
                idEmpresa.Value <= 0 || string.IsNullOrWhiteSpace(identificadorEmpresa))
                return null;
            try
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(conexion)
                    { ConnectTimeout = 2 };
                using (SqlConnection cn = new SqlConnection(builder.ConnectionString))
                {
                    cn.Open();
                    using (SqlCommand comando = new SqlCommand(
                        @"SELECT TOP(2) IdentificadorEmpresa " +
                        @"FROM dbo.ParametrosSistema WHERE IdEmpresa=@Empresa", cn))
                    {
                        comando.CommandTimeout = 2;
                        comando.Parameters.Add("@Empresa", SqlDbType.Int).Value = idEmpresa.Value;
                        using (SqlDataReader registros = comando.ExecuteReader())
                        {
                            if (!registros.Read()) return null;
                            // A NULL identifier converts to an empty string and therefore never
                            // matches the non-blank identifier received.
                            string idEmpresaSql = Convert.ToString(registros[0]).Trim();
                            // The comparison is ordinal after trimming both sides, so a difference
                            // only in letter case is a mismatch. The second Read runs only when
                            // the values match, and it detects a duplicate company row.
                            if (!string.Equals(idEmpresaSql, identificadorEmpresa.Trim(),
                                StringComparison.Ordinal) || registros.Read())
                            {
                                Diagnostico("identidad_ambigua_o_distinta");
                                return null;
                            }
                        }
                    }
                    using (SqlCommand comando = new SqlCommand(
                        @"SELECT TOP(2) ReporteBase64 FROM dbo.Reportes " +
                        @"WHERE FePorCorreo=1 AND Tipo=N'FacturasVenta'", cn))
                    {
                        comando.CommandTimeout = 2;
                        // SequentialAccess streams the column instead of loading the whole row, so
                        // the length can be checked before allocating.
                        using (SqlDataReader registros = comando.ExecuteReader(
                            CommandBehavior.SequentialAccess))
                        {
                            if (!registros.Read()) return null;
                            byte[] definicion = null;
                            if (!registros.IsDBNull(0))
                            {
                                // Passing a null buffer makes GetBytes return the total length of
                                // the field.
                                long longitud = registros.GetBytes(0, 0, null, 0, 0);
                                if (longitud > MaximoBytesReporte)
                                {
                                    Diagnostico("reporte_demasiado_grande");
                                    return null;
                                }
                                // The cast cannot overflow because the length is already known to
                                // be at most 16,777,216.
                                definicion = new byte[(int)longitud];
                                long total = 0;
                                // Reads continue in chunks until the buffer is full. A read of
                                // zero before that means the data ended early.
                                while (total < longitud)
                                {
                                    long leido = registros.GetBytes(0, total, definicion,
                                        (int)total, (int)(longitud - total));
                                    if (leido <= 0)
                                    {
                                        Diagnostico("reporte_incompleto");
                                        return null;
                                    }
                                    total += leido;
                                }
                            }
                            // A second report flagged for email makes the template ambiguous, so
                            // neither report is used.
                            if (registros.Read())
                            {
                                Diagnostico("plantilla_correo_ambigua");
                                return null;
                            }
                            // A NULL column leaves definicion null, and LeerConfiguracion returns
                            // null for it without a diagnostic.
                            return LeerConfiguracion(definicion);
                        }
                    }
                }
            }
            catch (Exception error)
            {
                Diagnostico("lectura_omitida_" + error.GetType().Name);
                return null;
            }
        }

        /// <summary>
        /// This method can also be called directly with bytes, so it repeats the size check.
        /// </summary>
        internal static ConfiguracionEnlacePublicoReporte LeerConfiguracion(byte[] definicion)
        {
            if (definicion == null || definicion.Length == 0) return null;
            if (definicion.Length > MaximoBytesReporte)
            { Diagnostico("reporte_demasiado_grande"); return null; }
            try
            {
                // DTD processing is prohibited and no resolver is set. A document with a DOCTYPE
                // makes Load throw, and it ends as definicion_omitida_XmlException.
                XmlReaderSettings settings = new XmlReaderSettings
                {
                    DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null,
                    MaxCharactersInDocument = MaximoBytesReporte
                };
                XmlDocument documento = new XmlDocument { XmlResolver = null };
                using (MemoryStream stream = new MemoryStream(definicion, false))
                using (XmlReader lector = XmlReader.Create(stream, settings))
                    documento.Load(lector);
                XmlElement raiz = documento.DocumentElement;
                // The root must be a namespaced Report element. Whatever namespace it uses is
                // bound to the prefix r, so the XPath queries below match it.
                if (raiz == null || raiz.LocalName != "Report" || string.IsNullOrEmpty(raiz.NamespaceURI))
                    return null;
                XmlNamespaceManager manager = new XmlNamespaceManager(documento.NameTable);
                manager.AddNamespace("r", raiz.NamespaceURI);
                Dictionary<string, string> valores = new Dictionary<string, string>(StringComparer.Ordinal);
                foreach (XmlElement parametro in raiz.SelectNodes(
                    "r:ReportParameters/r:ReportParameter", manager))
                {
                    string nombre = parametro.GetAttribute("Name");
                    // Parameters outside the three known names are ignored.
                    if (Array.IndexOf(Nombres, nombre) < 0) continue;
                    if (valores.ContainsKey(nombre)) { Diagnostico("parametro_duplicado"); return null; }
                    XmlNode tipo = parametro.SelectSingleNode("r:DataType", manager);
                    XmlNodeList defaults = parametro.SelectNodes(
                        "r:DefaultValue/r:Values/r:Value", manager);
                    // Each parameter needs DataType String and exactly one default Value with no
                    // child elements, so only a plain text value passes.
                    if (tipo == null || tipo.InnerText != "String" || defaults.Count != 1 ||
                        defaults[0].SelectNodes("*").Count != 0)
                    { Diagnostico("parametro_no_literal"); return null; }
                    string valor = defaults[0].InnerText.Trim();
                    // A leading '=' marks an expression, and it is rejected after trimming.
                    if (valor.StartsWith("=", StringComparison.Ordinal))
                    { Diagnostico("expresion_no_admitida"); return null; }
                    valores.Add(nombre, valor);
                }
                // A report with none of the three parameters returns null silently. A report with
                // only some of them is logged as incomplete.
                if (valores.Count == 0) return null;
                if (valores.Count != Nombres.Length)
                { Diagnostico("parametros_incompletos"); return null; }
                string url = valores[Nombres[0]];
                string titulo = valores[Nombres[1]];
                string mensaje = valores[Nombres[2]];
                Uri enlace;
                // The URL is also checked as raw text for '?', '#' and '\\', since Uri parsing can
                // normalize a backslash to '/'. The title plus a space plus the URL must fit in
                // 100 characters; for example, a 10-character title with a 90-character URL gives
                // 101 and is rejected.
                bool seguro = Uri.TryCreate(url, UriKind.Absolute, out enlace) &&
                    enlace.Scheme == Uri.UriSchemeHttps && !enlace.IsLoopback &&
                    !string.IsNullOrEmpty(enlace.Host) && string.IsNullOrEmpty(enlace.UserInfo) &&
                    string.IsNullOrEmpty(enlace.Query) && string.IsNullOrEmpty(enlace.Fragment) &&
                    url.IndexOf('?') < 0 && url.IndexOf('#') < 0 && url.IndexOf('\\') < 0 &&
                    !ContieneControl(url) && !ContieneControl(titulo) && !ContieneControl(mensaje) &&
                    !string.IsNullOrWhiteSpace(titulo) && !string.IsNullOrWhiteSpace(mensaje) &&
                    (titulo + " " + url).Length <= 100 && mensaje.Length <= 5000;
                if (!seguro) { Diagnostico("valores_invalidos"); return null; }
                return new ConfiguracionEnlacePublicoReporte(url, titulo, mensaje);
            }
            catch (Exception error)
            {
                Diagnostico("definicion_omitida_" + error.GetType().Name);
                return null;
            }
        }

        /// <summary>
        /// char.IsControl matches CR, LF and tab, so multi-line titles or URLs are rejected.
        /// </summary>
        private static bool ContieneControl(string value)
        {
            foreach (char c in value) if (char.IsControl(c)) return true;
            return false;
        }

        /// <summary>
        /// Output appears only where Trace listeners are configured.
        /// </summary>
        private static void Diagnostico(string code)
        {
            System.Diagnostics.Trace.WriteLine("Enlace publico del reporte: " + code);
        }
    }
}
#pragma warning restore 1591
