// Stand-in for Microsoft.Reporting.WinForms (not served, a renderer): LocalReport and the types it
// takes. It loads the .rdlc definition (embedded resource or stream), takes the data sources and
// parameters, checks them against the definition and renders them plainly: a PDF that lists the
// parameters and, for each data set, its rows field by field.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Microsoft.Reporting.WinForms
{
    /// <summary>
    /// Definicion loads the report's XML the first time it is needed and keeps it, SetParameters
    /// stores values only for names the definition declares, and Lineas reads the definition, the
    /// parameters and the data sources together. Lineas therefore fails until a definition and a
    /// source for every DataSet have been supplied. Unlike Microsoft's LocalReport, none of the
    /// .rdlc layout, expressions, grouping or formatting is evaluated: only parameter values and
    /// row fields are listed.
    /// </summary>
    public sealed class Warning
    {
        public string Message { get; internal set; }
    }

    public sealed class ReportDataSource
    {
        public ReportDataSource() { }

        public ReportDataSource(string name, object dataSourceValue)
        {
            Name = name;
            Value = dataSourceValue;
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }

    public sealed class ReportDataSourceCollection : Collection<ReportDataSource> { }

    public sealed class ReportParameter
    {
        private readonly StringCollection valores = new StringCollection();

        public string Name { get; set; }

        public StringCollection Values { get { return valores; } }

        public bool Visible { get; set; } = true;
    }

    public abstract class Report
    {
        public abstract byte[] Render(string reportType, string deviceInfo, out string mimeType, out string encoding,
            out string fileNameExtension, out string[] streams, out Warning[] warnings);
    }

    public sealed class LocalReport : Report, IDisposable
    {
        private readonly ReportDataSourceCollection fuentes = new ReportDataSourceCollection();
        private readonly Dictionary<string, string[]> parametros = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
        private string recursoIncrustado;
        private XDocument definicion;

        public ReportDataSourceCollection DataSources { get { return fuentes; } }

        public string ReportEmbeddedResource
        {
            get { return recursoIncrustado; }
            set { recursoIncrustado = value; definicion = null; }
        }

        public void LoadReportDefinition(Stream report)
        {
            definicion = XDocument.Load(report);
            recursoIncrustado = null;
        }

        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            XDocument doc = Definicion();
            HashSet<string> declarados = new HashSet<string>(Elementos(doc.Root, "ReportParameters", "ReportParameter")
                .Select(p => (string)p.Attribute("Name")), StringComparer.OrdinalIgnoreCase);
            foreach (ReportParameter parametro in parameters)
            {
                if (parametro == null || !declarados.Contains(parametro.Name ?? ""))
                    throw new InvalidOperationException("An attempt was made to set a report parameter '" +
                        (parametro == null ? "" : parametro.Name) + "' that is not defined in this report.");
                parametros[parametro.Name] = parametro.Values.Cast<string>().ToArray();
            }
        }

        /// <summary>
        /// Only "PDF" is accepted and deviceInfo is ignored, whereas Microsoft's LocalReport also
        /// renders Excel, Word and image output and reads the settings passed in deviceInfo.
        /// </summary>
        public override byte[] Render(string reportType, string deviceInfo, out string mimeType, out string encoding,
            out string fileNameExtension, out string[] streams, out Warning[] warnings)
        {
            if (!string.Equals(reportType, "PDF", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("Specified argument was out of the range of valid values: reportType '" + reportType + "'.");
            byte[] pdf = PdfPlano.Crear(Lineas());
            mimeType = "application/pdf";
            encoding = null;
            fileNameExtension = "pdf";
            streams = new string[0];
            warnings = new Warning[0];
            return pdf;
        }

        /// <summary>
        /// Dispose does nothing here, unlike Microsoft's LocalReport, which releases its processing
        /// resources.
        /// </summary>
        public void Dispose() { }

        internal void Limpiar()
        {
            fuentes.Clear();
            parametros.Clear();
            definicion = null;
            recursoIncrustado = null;
        }

        /// <summary>El informe en líneas de texto: título, parámetros y, por cada conjunto de datos, sus filas.</summary>
        internal List<string> Lineas()
        {
            XDocument doc = Definicion();
            List<string> lineas = new List<string>();
            string titulo = recursoIncrustado ?? (string)doc.Root.Attribute("Name") ?? "Report";
            lineas.Add(titulo);
            lineas.Add(new string('=', Math.Min(titulo.Length, 100)));
            foreach (XElement p in Elementos(doc.Root, "ReportParameters", "ReportParameter"))
            {
                string nombre = (string)p.Attribute("Name");
                string[] valores;
                if (!parametros.TryGetValue(nombre, out valores))
                    valores = Elementos(p, "DefaultValue", "Values", "Value").Select(v => v.Value).ToArray();
                lineas.Add(nombre + ": " + string.Join(", ", valores));
            }
            foreach (XElement conjunto in Elementos(doc.Root, "DataSets", "DataSet"))
            {
                string nombre = (string)conjunto.Attribute("Name");
                ReportDataSource fuente = fuentes.LastOrDefault(f => string.Equals(f.Name, nombre, StringComparison.OrdinalIgnoreCase));
                if (fuente == null)
                    throw new InvalidOperationException("A data source instance has not been supplied for the data source '" + nombre + "'.");
                // Campo del informe -> columna de la fuente.
                List<KeyValuePair<string, string>> campos = Elementos(conjunto, "Fields", "Field")
                    .Select(c => new KeyValuePair<string, string>((string)c.Attribute("Name"),
                        Hijos(c, "DataField").Select(d => d.Value).FirstOrDefault() ?? (string)c.Attribute("Name")))
                    .ToList();
                lineas.Add("");
                lineas.Add("[" + nombre + "]");
                int fila = 0;
                foreach (object item in Filas(fuente.Value))
                {
                    PropertyDescriptorCollection propiedades = TypeDescriptor.GetProperties(item);
                    IEnumerable<KeyValuePair<string, string>> usar = campos.Count > 0 ? campos
                        : propiedades.Cast<PropertyDescriptor>().Select(d => new KeyValuePair<string, string>(d.Name, d.Name));
                    List<string> partes = new List<string>();
                    foreach (KeyValuePair<string, string> campo in usar)
                    {
                        PropertyDescriptor d = propiedades.Find(campo.Value, true);
                        if (d != null) partes.Add(campo.Key + "=" + Texto(d.GetValue(item)));
                    }
                    lineas.Add((++fila).ToString(CultureInfo.InvariantCulture) + ". " + string.Join(" | ", partes));
                }
                if (fila == 0) lineas.Add("(sin filas)");
            }
            return lineas;
        }

        private XDocument Definicion()
        {
            if (definicion != null) return definicion;
            if (!string.IsNullOrEmpty(recursoIncrustado))
            {
                foreach (Assembly ensamblado in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (ensamblado.IsDynamic) continue;
                    using (Stream flujo = ensamblado.GetManifestResourceStream(recursoIncrustado))
                        if (flujo != null) return definicion = XDocument.Load(flujo);
                }
            }
            throw new InvalidOperationException("The report definition for report '" + (recursoIncrustado ?? "") + "' has not been specified.");
        }

        private static IEnumerable<object> Filas(object valor)
        {
            if (valor == null) return new object[0];
            DataTable tabla = valor as DataTable;
            if (tabla != null) return tabla.DefaultView.Cast<object>();
            IListSource fuente = valor as IListSource;
            if (fuente != null) return fuente.GetList().Cast<object>();
            IEnumerable lista = valor as IEnumerable;
            if (lista != null) return lista.Cast<object>();
            return new[] { valor };
        }

        private static string Texto(object valor)
        {
            if (valor == null || valor is DBNull) return "";
            byte[] bytes = valor as byte[];
            if (bytes != null) return "(" + bytes.Length + " bytes)";
            return Convert.ToString(valor, CultureInfo.CurrentCulture);
        }

        private static IEnumerable<XElement> Hijos(XElement padre, string nombre)
        {
            return padre.Elements().Where(e => e.Name.LocalName == nombre);
        }

        private static IEnumerable<XElement> Elementos(XElement padre, params string[] ruta)
        {
            IEnumerable<XElement> actuales = new[] { padre };
            foreach (string nombre in ruta) actuales = actuales.SelectMany(e => Hijos(e, nombre));
            return actuales;
        }
    }
}
