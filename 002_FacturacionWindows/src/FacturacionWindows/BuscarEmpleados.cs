/*
 * Looks up employees by full name and identity number through Logica.Employees and returns the
 * chosen id to the form that VariablesGlobales.Ori names. It supplies the query and delivery steps
 * of BuscarPorDosFiltros.
 */
using System.Data;

namespace FacturacionWindows
{
    /// <summary>
    /// Búsqueda de empleados; la fila elegida se entrega a la pantalla que indica VariablesGlobales.Ori.
    /// </summary>
    public class BuscarEmpleados : BuscarPorDosFiltros
    {
        public BuscarEmpleados() : base("BuscarEmpleados", "Buscar Empleados", "txtNombreCompleto", "txtNumIdentidad", "grvEmpleados")
        {
        }

        protected override DataTable Consultar(string nombreCompleto, string numIdentidad)
        {
            Logica.Empleados datos = new Logica.Empleados();
            // Empty filters leave their properties unset rather than set to empty strings.
            if (nombreCompleto.Length > 0)
                datos.NombreCompleto = nombreCompleto;
            if (numIdentidad.Length > 0)
                datos.NumIdentidad = numIdentidad;
            datos.ConsultarEmpleados();
            return datos.DT;
        }

        protected override void Entregar(int id)
        {
            // "ice-pagadoa" and "bce" fill the paid-to combo of IngresarCE or BuscarCE. "inomina"
            // and "bnomina" fill the employee combo of the payroll screens, and "bnc" the
            // prepared-by combo of BuscarNotasCredito. Each cast expects the stored form to have
            // that type, and any other Ori does nothing.
            if (VariablesGlobales.Ori == "ice-pagadoa")
                ((IngresarCE)VariablesGlobales.FormIngresarCE).CargarComboPagadoA(id);
            else if (VariablesGlobales.Ori == "bce")
                ((BuscarCE)VariablesGlobales.FormBuscarCE).CargarComboPagadoA(id);
            else if (VariablesGlobales.Ori == "inomina")
                ((IngresarNomina)VariablesGlobales.FormIngresarNomina).CargarComboEmpleados(id);
            else if (VariablesGlobales.Ori == "bnomina")
                ((BuscarNominasElectronicas)VariablesGlobales.FormBuscarNominasElectronicas).CargarComboEmpleados(id);
            else if (VariablesGlobales.Ori == "bnc")
                ((BuscarNotasCredito)VariablesGlobales.FormBuscarNotasCredito).CargarComboEmpleadoElaboro(id);
        }
    }
}
