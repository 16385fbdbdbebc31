using System.Windows.Forms;
using FacturacionWindows.Formularios;
using FacturacionWindows.Helpers;
using FacturacionWindows.Services;
using FacturacionWindows.Services.Interfaces;
using FacturacionWindows.Services.Implementations;
using FacturacionWindows.Services.DIAN;
using FacturacionWindows.Licensing;
namespace FacturacionWindows.Resources.Reportes
{
    public partial class OrganizadorReportes
    {
    }
}
