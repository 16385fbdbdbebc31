/*
 * Records a resolution to ignore, identified by its number, prefix and document type, with its
 * numbering range and who created the record and when.
 */
using System;

namespace FacturacionWindows.Models
{
    public class ResolucionIgnorada
    {
        public int Id { get; set; }
        public string NumeroResolucion { get; set; }
        public string Prefijo { get; set; }
        public int TipoDocumento { get; set; }
        public int RangoDesde { get; set; }
        public int RangoHasta { get; set; }
        public int IdUsuarioCreo { get; set; }
        public DateTime FechaCreo { get; set; }
    }
}
