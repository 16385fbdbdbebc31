namespace FacturacionWindows.Models
{
    /// <summary>
    /// Lo que se concluyó de un CandidatoHueco después del barrido.
    /// </summary>
    public class ResultadoHueco
    {
        public DesenlaceHueco Desenlace { get; set; }
        public CandidatoHueco Candidato { get; set; }

        /// <summary>
        /// La última respuesta de la consulta de logs.
        /// </summary>
        public ResultadoLogs UltimaRespuesta { get; set; }
        public string Motivo { get; set; }

        public string DetalleRenglon { get; set; }

        public string DetalleTecnico { get; set; }

        /// <summary>
        /// A null Candidato gives an empty string instead of throwing.
        /// </summary>
        public string Documento { get { return Candidato == null ? "" : Candidato.Documento; } }
    }
}
