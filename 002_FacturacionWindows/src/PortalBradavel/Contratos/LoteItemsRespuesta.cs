using System;
using System.Collections.Generic;
namespace PortalBradavel.Contratos { public class LoteItemsRespuesta { public int Recibidos { get; set; } public int Aceptados { get; set; } public int Rechazados { get; set; } public List<string> Errores { get; set; } = new List<string>(); public DateTime? MarcaAgua { get; set; } } }
