using System;
namespace PortalBradavel.Contratos { public class ItemSync { public byte TipoItem { get; set; } public string ClaveOrigen { get; set; } public string Codigo { get; set; } public string Nombre { get; set; } public decimal? PrecioVenta { get; set; } public bool Activo { get; set; } public System.DateTime FechaModificacionOrigen { get; set; } } }
