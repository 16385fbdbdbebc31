/*
 * Looks up municipalities by two optional text filters, municipality and department, through
 * Logica.Ciudades, and hands the chosen id back to an entry screen. The two overrides plug into
 * BuscarPorDosFiltros, which is given the names of the two text boxes and the result grid.
 */
using System.Data;

namespace FacturacionWindows
{
    /// <summary>
    /// Búsqueda de ciudades; la fila elegida se entrega a la pantalla que indica VariablesGlobales.Ori.
    /// </summary>
    public class BuscarCiudades : BuscarPorDosFiltros
    {
        public BuscarCiudades() : base("BuscarCiudades", "Buscar Ciudades", "txtMpio", "txtDepto", "grvCiudades")
        {
        }

        protected override DataTable Consultar(string mpio, string depto)
        {
            Logica.Ciudades datos = new Logica.Ciudades();
            // An empty filter leaves that property at its default instead of setting it to an
            // empty string.
            if (mpio.Length > 0)
                datos.Mpio = mpio;
            if (depto.Length > 0)
                datos.Depto = depto;
            datos.ConsultarCiudades();
            return datos.DT;
        }

        protected override void Entregar(int id)
        {
            // Ori picks the receiver: "ice" fills IngresarCE's city combo, "ici" IngresarCI's, and
            // "ici-otro" IngresarCI's second city combo. Any other value delivers nothing.
            if (VariablesGlobales.Ori == "ice")
                ((IngresarCE)VariablesGlobales.FormIngresarCE).CargarComboCiudades(id);
            else if (VariablesGlobales.Ori == "ici")
                ((IngresarCI)VariablesGlobales.FormIngresarCI).CargarComboCiudades(id);
            else if (VariablesGlobales.Ori == "ici-otro")
                ((IngresarCI)VariablesGlobales.FormIngresarCI).CargarComboCiudadesOtro(id);
        }
    }
}
