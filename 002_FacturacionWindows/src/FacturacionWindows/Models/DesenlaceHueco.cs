namespace FacturacionWindows.Models
{
    /// <summary>
    /// Lo que concluyó el barrido de huecos para un candidato.
    /// </summary>
    public enum DesenlaceHueco
    {
        NoAplica,
        SinCandidato,
        SinRevisar,
        YaEvaluado,
        Libre,
        Ocupado,
        Inhabilitado,
        InhabilitadoPorAntiguedad,
        InhabilitadoPorCambioDeAnio,
        SaltadoPorCambioDeAnio,
        SinRespuesta,
        SinConcluir,
        Error
    }
}
