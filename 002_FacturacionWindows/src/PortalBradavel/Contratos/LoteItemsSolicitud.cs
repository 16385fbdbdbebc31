using System.Collections.Generic;
namespace PortalBradavel.Contratos { public class LoteItemsSolicitud { public string VersionAgente { get; set; } public List<ItemSync> Items { get; set; } = new List<ItemSync>(); } }
