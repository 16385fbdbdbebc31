namespace FacturacionWindows.Models
{
    /// <summary>
    /// El resultado de reservar un número, que no siempre entrega uno.
    /// </summary>
    public class ResultadoReservaNumero
    {
        public const string FuenteLibre = "L";
        public const string FuenteContador = "C";
        public const string FuenteCopiaSinNumero = "P";
        public const string FuenteFamiliaSinResolver = "S";

        /// <summary>El número entregado, o null si no se entregó ninguno.</summary>
        public int? Numero { get; set; }

        /// <summary>L = libre, C = contador, P = copia pendiente (sin número), S = familia sin resolver.</summary>
        public string Fuente { get; set; }

        public bool CambioNumeroValidado { get; set; }
        public int? NumeroDetectado { get; set; }

        public int? IdFilaFamilia { get; set; }

        public int? ContadorLeido { get; set; }
        public int? ContadorTrasSaltos { get; set; }

        public int? SoloGuardarTrasSaltos { get; set; }

        public int? NumeroFinal { get; set; }
        /// <summary>
        /// Only true when both values are present and differ; if either is null the counter is
        /// treated as not jumping.
        /// </summary>
        public bool ContadorSalta { get { return ContadorLeido.HasValue && ContadorTrasSaltos.HasValue && ContadorLeido.Value != ContadorTrasSaltos.Value; } }
        /// <summary>
        /// True when the counter after skips goes past NumeroFinal, for example 101 against a final
        /// number of 100, so the range has no numbers left.
        /// </summary>
        public bool ContadorSinNumerosEnRango { get { return ContadorTrasSaltos.HasValue && NumeroFinal.HasValue && ContadorTrasSaltos.Value > NumeroFinal.Value; } }

        /// <summary>
        /// P and S sources can come with a null Numero, so check this before reading the number.
        /// </summary>
        public bool EntregoNumero { get { return Numero.HasValue; } }
        public bool VieneDeLibre { get { return Fuente == FuenteLibre; } }
    }
}
