/*
 * Defines the names the fiscal log uses: events, the scope types opened by Diagnostico.Iniciar,
 * the HTTP operation and stage of each provider call, and the interface that receives finished log
 * lines. Because events are written by their name, renaming a member of EventoFiscal changes the
 * text in the log, while reordering members leaves it unchanged. In the two internal HTTP enums,
 * Otra is the first member and therefore value 0, which is the default for any field of those
 * types that is never set. Implementations of ISalidaLogFiscal receive lines one at a time through
 * Escribir, and Vaciar pushes what they hold to the output.
 */
using System;

namespace FacturacionWindows.Utilidades
{
    /// <summary>
    /// Que ocurrio en la bitacora fiscal; se escribe por su nombre.
    /// </summary>
    public enum EventoFiscal
    {
        AceptacionVerificada,
        CabeceraRecibida,
        CandidatosEncontrados,
        CodigoQRGenerado,
        CommitExitoso,
        CommitFallidoRollbackConfirmado,
        CommitFallidoRollbackDesconocido,
        CommitIniciado,
        ConexionAbierta,
        ConsultaIniciada,
        CuadroImpresionCerrado,
        CuerpoAbierto,
        CuerpoLeido,
        CuerpoTerminado,
        DatosGuardados,
        DianCufe,
        DianQr,
        EjecucionSql,
        Error,
        EsperaValidacionPendiente,
        EtapaHttp,
        ExcepcionNoControlada,
        FalloHttp,
        FinAmbito,
        GenerarCodigoQR,
        GenerarPdfFactura,
        HttpIniciado,
        ImpresionPendiente,
        ImpresionSolicitada,
        Inicio,
        IntentoGuardarNotaCredito,
        LlamadaSpNcGuardarNotaCredito,
        MuestreoSql,
        PdfFacturaGenerado,
        PdfGenerado,
        PdfIniciado,
        PdfOmitido,
        PdfRenderFin,
        PdfRenderInicio,
        PerdidasDiagnostico,
        PersistenciaIniciada,
        PreparacionSql,
        QrGenerado,
        QrSolicitado,
        ReglasCargadas,
        RespuestaInterpretada,
        RespuestaLeida,
        RespuestaRecibida,
        RespuestaSpConFilasAfectadas,
        SesionIniciada,
        SesionTerminada,
        SolicitudPreparada,
        TareaNoObservada,
        TransaccionPrestada,
        TransaccionPropia,
        ValidacionAceptada
    }

    /// <summary>
    /// Tipo de ambito que abre Diagnostico.Iniciar.
    /// </summary>
    public enum Seccion
    {
        ConsultaProveedor,
        Correo,
        EnvioDian,
        EnvioFisco,
        ImprimirDocumento,
        PersistirFiscal,
        RecuperarDocumento,
        RevisarPendientes,
        VentasPOS
    }

    /// <summary>
    /// Otra, value 0, covers calls that match none of the named operations.
    /// </summary>
    internal enum OperacionHttpFiscal
    {
        Otra,
        EnviarDocumento,
        ConsultarDocumento,
        ConsultarLog,
        ValidarEmpresa
    }

    /// <summary>
    /// Otra, value 0, is the stage when none of the named stages was set.
    /// </summary>
    internal enum EtapaHttpFiscal
    {
        Otra,
        Preparacion,
        Prechequeo,
        AbrirCuerpo,
        EscribirCuerpo,
        EsperarRespuesta,
        LeerRespuesta,
        InterpretarRespuesta
    }

    /// <summary>
    /// Destino de las lineas de la bitacora; Vaciar las lleva al medio.
    /// </summary>
    internal interface ISalidaLogFiscal : IDisposable
    {
        void Escribir(string linea);
        void Vaciar();
    }
}
