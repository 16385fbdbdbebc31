using System.Windows.Forms;
using FacturacionWindows.Formularios;
using FacturacionWindows.Services;
namespace FacturacionWindows.Resources.Reportes
{
    public partial class OrganizadorReportes
    {
    }
}
