using System;

namespace FacturacionWindows.Models
{
    /// <summary>
    /// Result of looking up which row holds a draft's number.
    /// </summary>
    public class VentaDelBorrador
    {
        /// <summary>Cómo respondió la consulta que se le hizo por el número.</summary>
        public EstadoVentaDelBorrador Estado { get; set; }

        /// <summary>La fila que está en ese número.</summary>
        public int? IdFila { get; set; }
        public string NumeroFila { get; set; }

        /// <summary>La creación de la fila.</summary>
        public DateTime FechaFila { get; set; }

        /// <summary>Esa fila es la venta del borrador que se revisa.</summary>
        public bool FilaEsBorrador { get; set; }

        public string DescripcionFila { get; set; }
    }
}
