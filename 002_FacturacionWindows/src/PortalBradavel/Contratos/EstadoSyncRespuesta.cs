using System;
namespace PortalBradavel.Contratos { public class EstadoSyncRespuesta { public DateTime? MarcaAgua { get; set; } public string VersionContratoServidor { get; set; } } }
