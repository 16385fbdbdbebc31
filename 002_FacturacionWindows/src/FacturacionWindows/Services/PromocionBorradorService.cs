/*
 * Promotes a draft sales invoice that the DIAN has already accepted to its definitive number, then
 * runs the follow-up steps: saving the response, the diagnostic, discarding sibling copies, the
 * QR, the PDF, the inventory and the client email. Promover checks the acceptance and reads the
 * reservation row. For a recovery it first builds a transactional repository, then runs the
 * conditional row update (the CAS). Each later step goes through EjecutarPaso, so a failure
 * becomes a warning instead of stopping the rest. The static _diferidasAbiertas box is the shared
 * state: while AbrirDiferimiento has one open, Promover queues the PDF and the email as
 * PromocionPendiente entries instead of doing them, and CompletarPromocionesDiferidas finishes
 * them later. The intended order is to open the box, promote, optionally call
 * MarcarDiferidasDeLaRevision, complete the queue and then call CerrarDiferimiento with the same
 * box.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Dapper;
using Gma.QrCodeNet.Encoding.Windows.Render;
using Logica;
using Microsoft.Reporting.WinForms;
using FacturacionWindows.Formularios;
using FacturacionWindows.Infrastructure.Configuration;
using FacturacionWindows.Models;
using FacturacionWindows.Repositories;
using FacturacionWindows.Utilidades;

namespace FacturacionWindows.Services;

/// <summary>
/// Each instance owns only its repository; the deferral box is static, so every instance in the
/// process sees the same open box.
/// </summary>
public class PromocionBorradorService
{
    /// <summary>
    /// The box open right now, or null. Promover reads it once, after the row update, to decide
    /// whether the PDF and email are done at once or queued.
    /// </summary>
    private static PromocionesDiferidas _diferidasAbiertas;
    /// <summary>
    /// Used for the uuid check, the reservation read, the CAS, the diagnostic mark, the copy
    /// discard and the voucher read. In a recovery only the CAS runs through a derived repository
    /// instead.
    /// </summary>
    private readonly IFacturaVentaBorradorRepository _repositorio;

    /// <summary>
    /// Colombian Spanish culture, used only by ResumenFactura to format the date, item counts and
    /// money amounts.
    /// </summary>
    static readonly CultureInfo CulturaCO = CultureInfo.GetCultureInfo("es-CO");

    /// <summary>
    /// Identifier of the draft resolution. It is passed to the CAS, to the diagnostic mark and to
    /// the copy discard, so that they all act on the same draft series.
    /// </summary>
    private static int IdResolucionBorrador =>
        Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador);

    /// <summary>
    /// The default repository is the SQL Server one, which is also the only type the recovery path
    /// accepts.
    /// </summary>
    public PromocionBorradorService()
    {
        _repositorio = new SqlServerFacturaVentaBorradorRepository();
    }

    /// <summary>
    /// With any other repository type, a promotion that carries recovery evidence throws and ends
    /// in the catch of Promover.
    /// </summary>
    public PromocionBorradorService(IFacturaVentaBorradorRepository repositorio)
    {
        _repositorio = repositorio;
    }

    /// <summary>Abre la caja de una revisión de borradores: las promociones siguientes encolan su PDF y su correo aquí.</summary>
    public static PromocionesDiferidas AbrirDiferimiento()
    {
        // Replaces any box already open without completing it. Entries queued in the old box stay
        // only in the object its caller holds.
        _diferidasAbiertas = new PromocionesDiferidas();
        return _diferidasAbiertas;
    }

    internal static void CerrarDiferimiento(PromocionesDiferidas diferidas)
    {
        // Clears the field only when the given box is still the open one, so closing a stale box
        // after a newer AbrirDiferimiento leaves the newer box in place.
        if (ReferenceEquals(_diferidasAbiertas, diferidas)) _diferidasAbiertas = null;
    }

    /// <summary>
    /// Lo encolado en la caja abierta viene de una revisión de borrador: sus avisos salen al
    /// registro interno y no a un mensaje en la pantalla del operador.
    /// </summary>
    internal static void MarcarDiferidasDeLaRevision()
    {
        // Reads the field once and does nothing when no box is open. Only entries queued so far
        // are marked; promotions queued after this call keep DeLaRevision false.
        var diferidas = _diferidasAbiertas;
        if (diferidas?.Pendientes == null) return;
        foreach (PromocionPendiente pendiente in diferidas.Pendientes)
            pendiente.DeLaRevision = true;
    }

    /// <summary>
    /// Promoción atómica del borrador (si el borrador se tocó entre la lectura y el clic no se promueve),
    /// respuesta guardada, QR, PDF y descarte de las copias de la misma venta.
    /// </summary>
    /// <param name="prefijo">Prefijo de numeración.</param>
    /// <param name="despuesDelRegistro">Llamada tan pronto el CAS cerró la fila.</param>
    public ResultadoPromocionBorrador Promover(
        int idFactura, RespuestaSoenacModel respuesta, int idResolucion,
        string prefijo, int numero, string jsonSoenac, bool esFallaPropia,
        bool incrementarNumeracion, Action despuesDelRegistro = null,
        bool completarAceptada = false)
    {
        // The definitive number is the prefix followed by the invariant-culture digits: prefix
        // "FE" and number 1234 give "FE1234", and a null prefix gives "1234". This string is later
        // compared with the stored Numero.
        string strNumeroDefinitivo = (prefijo ?? "") + numero.ToString(CultureInfo.InvariantCulture);
        // The result starts not promoted and with an empty PDF. Each later step fills it in or
        // adds a warning.
        var objResultado = new ResultadoPromocionBorrador
        {
            IdFactura = idFactura,
            NumeroDefinitivo = strNumeroDefinitivo,
            PdfBase64 = ""
        };
        // These locals are captured from the reservation row before the CAS, so the follow-up
        // steps still have them after the row changes. Without a row, the family root stays
        // idFactura and the insert date stays DateTime.MinValue.
        var strHistorialDiagnostico = "";
        string evidenciaRecuperacion = null;
        int? idCliente = null;
        int intRaiz = idFactura;
        string numeroBorradorOrigen = null;
        var fechaInsertoBorradorOrigen = DateTime.MinValue;

        try
        {
            // Only a response with is_valid exactly true goes on. A null or rejected response
            // returns ERROR before any database access.
            if (respuesta == null || respuesta.is_valid != true)
            {
                objResultado.Motivo = "ERROR";
                objResultado.Detalle = "Promover se llamó sin un documento aceptado.";
                return objResultado;
            }

            // A blank uuid, or one already stored on a different row, stops the promotion before
            // anything is written.
            if (string.IsNullOrWhiteSpace(respuesta.uuid) ||
                _repositorio.ExisteOtraFilaConUuid(respuesta.uuid, idFactura))
            {
                objResultado.Motivo = "CUFE_EN_OTRA_FILA";
                objResultado.Detalle = "El CUFE " + (respuesta.uuid ?? "(vacío)") +
                    " ya está registrado en otra factura o llegó vacío.";
                LogBradavel.Escribir("WARN", "PromocionBorrador: Id " + idFactura + " NO se promueve a " +
                    strNumeroDefinitivo + ": " + objResultado.Detalle);
                return objResultado;
            }

            // From the reservation row this keeps the diagnostic history, the recovery evidence
            // (only when TieneEvidencia accepts it), the client, and the root of the copy family,
            // which is IdFacturaVentaOrigen or the row itself.
            var estadoReserva = _repositorio.ObtenerEstadoReserva(idFactura);
            if (estadoReserva != null)
            {
                strHistorialDiagnostico = DiagnosticoReserva.SoloDiagnostico(estadoReserva.RespuestaSoenac);
                if (RecuperacionBorradorService.TieneEvidencia(estadoReserva.RespuestaSoenac))
                    evidenciaRecuperacion = estadoReserva.RespuestaSoenac;
                idCliente = estadoReserva.IdCliente;
                intRaiz = estadoReserva.IdFacturaVentaOrigen ?? idFactura;
                numeroBorradorOrigen = estadoReserva.Numero;
                fechaInsertoBorradorOrigen = estadoReserva.FechaInserto;
            }
            // By default the CAS runs through the instance repository; the recovery branch below
            // swaps in one bound to the exact accepted JSON.
            var repositorioPromocion = _repositorio;
            if (evidenciaRecuperacion != null)
            {
                // JsonAceptado must rebuild the exact document the recovery sent. A null result
                // throws, the catch below rereads the row, and the promotion fails unless the row
                // already shows this number.
                string jsonExacto = RecuperacionBorradorService.JsonAceptado(
                    respuesta, jsonSoenac, evidenciaRecuperacion,
                    prefijo ?? "", numero);
                if (jsonExacto == null)
                    throw new InvalidOperationException("La aceptación no corresponde al documento completo de la recuperación.");
                // This connection exists only to validate the stored sale and read its dates. It
                // is disposed before the CAS runs.
                using (var cn = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
                {
                    cn.Open();
                    RecuperacionBorradorService.ValidarVentaGuardada(cn, idFactura, jsonExacto, null);
                    // The pattern match both checks the repository type and gives the concrete
                    // instance that offers ParaRecuperacion.
                    if (!(_repositorio is SqlServerFacturaVentaBorradorRepository exacto))
                        throw new InvalidOperationException("La recuperación requiere su repositorio transaccional.");
                    var jsonFuente = ReglasRecuperacionBorrador.LeerEstricto(jsonExacto);
                    // El CAS exige la fecha/hora del JSON guardado.
                    var fechaFactura = DateTime.ParseExact(
                        (string)jsonFuente["date"] + " " + (string)jsonFuente["time"],
                        "yyyy-MM-dd HH:mm:ss",
                        CultureInfo.InvariantCulture);
                    // For reconstructed evidence, the Fecha stored on the row replaces the date
                    // taken from the JSON.
                    if (ReconstruccionJsonVenta.EsReconstruida(evidenciaRecuperacion))
                        fechaFactura = ((IDbConnection)cn).ExecuteScalar<DateTime>(
                            "SELECT Fecha FROM FacturasVenta WHERE Id=@Id", new { Id = idFactura });
                    // The row's due date is kept unless both the row has one and the JSON yields a
                    // cash due date; only then does the JSON value replace it.
                    var vencimientoCheck = ((IDbConnection)cn).ExecuteScalar<DateTime?>(
                        "SELECT FechaVencimiento FROM FacturasVenta WHERE Id=@Id", new { Id = idFactura });
                    if (vencimientoCheck.HasValue && RecuperacionBorradorService.VencimientoContado(jsonFuente) != null)
                        vencimientoCheck = RecuperacionBorradorService.VencimientoContado(jsonFuente);
                    // The CAS will check the exact JSON and these dates, and jsonSoenac is
                    // overwritten so GuardarRespuestaRecuperacion stores that same JSON.
                    repositorioPromocion = exacto.ParaRecuperacion(
                        jsonExacto, fechaFactura, vencimientoCheck);
                    jsonSoenac = jsonExacto;
                }
            }

            // With completarAceptada, a recovery whose row already shows this resolution, number,
            // uuid and status "00" is treated as one promoted row without running the CAS. Every
            // other case runs PromoverFilaSiSigueBorrador.
            var objCas = completarAceptada && evidenciaRecuperacion != null &&
                estadoReserva != null && estadoReserva.IdResolucion == idResolucion &&
                estadoReserva.Numero == strNumeroDefinitivo && estadoReserva.Uuid == respuesta.uuid &&
                estadoReserva.StatusCode == "00"
                    ? new ResultadoPromocionFila { Filas = 1, Motivo = "OK" }
                    : repositorioPromocion.PromoverFilaSiSigueBorrador(
                    idFactura, idResolucion, prefijo ?? "", numero, esFallaPropia,
                    incrementarNumeracion, respuesta.uuid,
                    respuesta.status_code, respuesta.number, respuesta.issue_date,
                    VariablesGlobales.IdUsuario, ReglasConfirmacionNumero.MinutosEnVueloVigente,
                    IdResolucionBorrador);
            // Motivo and the copy and lock details are copied even when the CAS fails, so the
            // caller and DescribirCopiaEnVuelo can explain why.
            objResultado.Motivo = objCas.Motivo;
            objResultado.IdCopiaEnVuelo = objCas.IdCopiaEnVuelo;
            objResultado.CodigoCandado = objCas.CodigoCandado;
            // Any row count other than one means not promoted. The method returns before
            // despuesDelRegistro and before any follow-up step.
            if (objCas.Filas != 1)
            {
                objResultado.Detalle = "El borrador Id " + idFactura + " no se promovió a " +
                    strNumeroDefinitivo + ": " + objCas.Motivo + DescribirCopiaEnVuelo(objCas) + ".";
                LogBradavel.Escribir("WARN", "PromocionBorrador: " + objResultado.Detalle);
                return objResultado;
            }
            objResultado.Promovido = true;
        }
        catch (Exception ex)
        {
            // Se relee la fila: si quedó promovida se registra la advertencia y los pasos posteriores se completan.
            LogBradavel.Escribir("ERROR", "PromocionBorrador: error al promover Id " + idFactura + " a " +
                strNumeroDefinitivo + ": " + ex);
            // When the reread does not confirm the promotion, the failure is returned with the
            // full exception text, stack trace included, in Detalle.
            if (!FilaQuedoPromovida(idFactura, idResolucion, strNumeroDefinitivo, respuesta))
            {
                objResultado.Motivo = "ERROR";
                objResultado.Detalle = ex.ToString();
                return objResultado;
            }
            // The row did end up with this number and uuid, so the result is OK with a warning and
            // the follow-up steps still run, including the email.
            objResultado.Promovido = true;
            objResultado.Motivo = "OK";
            objResultado.Advertencias.Add("La promoción lanzó un error pero la fila quedó registrada como " +
                strNumeroDefinitivo + ": " + ex.Message);
            LogBradavel.Escribir("WARN", "PromocionBorrador: el CAS de Id " + idFactura +
                " lanzó pero la fila quedó promovida a " + strNumeroDefinitivo +
                "; se completan los pasos posteriores, también el correo (puede llegarle dos veces al" +
                " cliente si la otra caja también lo manda)");
        }

        // El número quedó registrado antes de cualquier paso de red.
        despuesDelRegistro?.Invoke();
        // Only the first twelve characters of the uuid go to the log.
        LogBradavel.Escribir("INFO", "PromocionBorrador: Id " + idFactura + " promovido a " + strNumeroDefinitivo +
            " (cufe " + PrimerosCaracteres(respuesta.uuid, 12) + "...)");

        // Each flag becomes true only when its step finished without throwing. The PDF needs both
        // flags, because without them it would lack the CUFE and the QR.
        var blnRespuestaGuardada = false;
        var blnQrGuardado = false;

        // A normal promotion saves the response through FacturasVenta. A recovery uses a
        // conditional update that also rewrites its evidence, and throws if the row no longer
        // matches.
        EjecutarPaso(objResultado, "guardar la respuesta de la DIAN", () =>
        {
            if (evidenciaRecuperacion == null)
                GuardarRespuesta(idFactura, respuesta, jsonSoenac);
            else
                GuardarRespuestaRecuperacion(idFactura, respuesta, jsonSoenac, evidenciaRecuperacion);
            blnRespuestaGuardada = true;
        });

        EjecutarPaso(objResultado, "escribir el diagnóstico", () =>
        {
            // The diagnostic uses local time, and the earlier history is appended only when the
            // response was saved.
            var strDiagnosticoResumido = "A: promovido a " + strNumeroDefinitivo + " " +
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) +
                " (la DIAN lo tenía aceptado)";

            if (blnRespuestaGuardada && !string.IsNullOrWhiteSpace(strHistorialDiagnostico))
                strDiagnosticoResumido = strDiagnosticoResumido + " | " + strHistorialDiagnostico;

            // Only a normal promotion marks the reservation state "A". It passes an empty raw
            // response when the response was saved and null when it was not. A recovery keeps its
            // evidence in RespuestaSoenac instead.
            if (evidenciaRecuperacion == null)
                _repositorio.MarcarEstadoReserva(idFactura, "A", strDiagnosticoResumido,
                    IdResolucionBorrador,
                    respuestaCruda: blnRespuestaGuardada ? "" : null);
        });

        EjecutarPaso(objResultado, "descartar las copias de la venta", () =>
        {
            // The repository returns the ids of other rows of the same family, rooted at intRaiz,
            // that it discarded in favour of this row; they are appended to the result and logged.
            objResultado.CopiasDescartadas.AddRange(_repositorio.DescartarCopiasDelOrigen(
                IdResolucionBorrador, intRaiz, idFactura, strNumeroDefinitivo));
            if (objResultado.CopiasDescartadas.Count > 0)
                LogBradavel.Escribir("WARN", "PromocionBorrador: Id " + idFactura + " (" + strNumeroDefinitivo +
                    ") descartó " + objResultado.CopiasDescartadas.Count + " copia(s) de la misma venta (Id " +
                    string.Join(", ", objResultado.CopiasDescartadas.ConvertAll(c => c.ToString(CultureInfo.InvariantCulture)).ToArray()) + ")");
        });

        // Vouchers are read only when copies were discarded. Each one is tagged with the copy it
        // came from, and they are only collected and logged for manual restitution, not restored
        // here.
        if (objResultado.CopiasDescartadas.Count > 0)
        {
            EjecutarPaso(objResultado, "leer los vales de las copias descartadas", () =>
            {
                foreach (var idCopiaDescartada in objResultado.CopiasDescartadas)
                {
                    foreach (var vale in _repositorio.ObtenerValesDeLaFactura(idCopiaDescartada))
                    {
                        vale.IdFactura = idCopiaDescartada;
                        objResultado.ValesPorRestituir.Add(vale);
                    }
                }
                if (objResultado.ValesPorRestituir.Count > 0)
                    LogBradavel.Escribir("WARN", "PromocionBorrador: Id " + idFactura + " (" + strNumeroDefinitivo +
                        "): las copias descartadas dejan " + objResultado.ValesPorRestituir.Count +
                        " vale(s) por restituir a mano");
            });
        }

        EjecutarPaso(objResultado, "generar el código QR", () =>
        {
            // A recovery must bring QR data. A normal promotion with blank qr_data still counts as
            // saved, because GuardarQr stores an empty string.
            if (evidenciaRecuperacion != null && string.IsNullOrWhiteSpace(respuesta.qr_data))
                throw new InvalidOperationException("La aceptación no trae datos del código QR; queda pendiente su finalización.");
            GuardarQr(idFactura, respuesta.qr_data);
            blnQrGuardado = true;
        });
        // The box is read once here, and the same snapshot decides both the link and the deferral.
        // The portal link is prepared now only when nothing is deferred, since
        // CompletarPromocionDiferida prepares its own.
        var diferidas = _diferidasAbiertas;
        var enlacePortalPreparado = diferidas == null
            ? PrepararEnlaceParaPdf(idCliente, respuesta.uuid)
            : string.Empty;

        // In deferred mode the PDF is not rendered here; the GenerarPdf flag of the queued entry
        // carries the same condition forward.
        if (blnRespuestaGuardada && blnQrGuardado)
        {
            if (diferidas == null)
                EjecutarPaso(objResultado, "generar el PDF de la factura", () =>
                {
                    objResultado.PdfBase64 = RenderizarPdf(idFactura, enlacePortalPreparado);

                    var objFacturasVenta = new FacturasVenta();
                    objFacturasVenta.Id = idFactura;
                    objFacturasVenta.PDFBase64FE = objResultado.PdfBase64;
                    objFacturasVenta.ModificarFacturasVentaPDFBase64FE();
                });
        }
        else
        {
            // This warning also keeps a recovery open, since closing it needs zero warnings.
            objResultado.Advertencias.Add("No se generó el PDF de la factura porque no se pudo guardar " +
                "la respuesta de la DIAN o el código QR (saldría sin CUFE ni QR).");
            LogBradavel.Escribir("WARN", "PromocionBorrador: Id " + idFactura + " (" + strNumeroDefinitivo +
                ") sin PDF: faltó la respuesta de la DIAN o el QR");
        }

        // Este termina siempre, con PDF o sin él.
        EjecutarPaso(objResultado, "recalcular el inventario", () => RecalcularSaldoProductosFactura(idFactura));

        if (diferidas != null)
        {
            // The entry holds everything the later completion needs, without this instance.
            // EnviarCorreo is true for any client; consumer final is filtered out when the entry
            // is completed.
            diferidas.Pendientes.Add(new PromocionPendiente
            {
                IdFactura = idFactura,
                NumeroDefinitivo = strNumeroDefinitivo,
                NumeroBorrador = numeroBorradorOrigen,
                FechaInserto = fechaInsertoBorradorOrigen,
                IdCliente = idCliente,
                Uuid = respuesta.uuid,
                GenerarPdf = blnRespuestaGuardada && blnQrGuardado,
                EnviarCorreo = idCliente.HasValue
            });
            // Tells the caller that the PDF and the email are still pending in the box.
            objResultado.PdfYCorreoDiferidos = true;
            LogBradavel.Escribir("INFO", "PromocionBorrador: Id " + idFactura + " (" + strNumeroDefinitivo +
                ") PDF y correo quedan para después del guardado en curso");
        }
        else if (idCliente.HasValue && !completarAceptada)
        {
            // completarAceptada skips the email here. EnviarCorreo returns null for consumer
            // final, which counts as not sent, and only a real failure that was not skipped is
            // kept in CorreoNoEnviado.
            var resultadoCorreo = EnviarCorreo(null, null, idFactura, strNumeroDefinitivo, idCliente.Value, respuesta.uuid, objResultado.PdfBase64, enlacePortalPreparado);
            objResultado.CorreoEnviado = resultadoCorreo?.Enviado == true;
            if (resultadoCorreo != null && !resultadoCorreo.Enviado && !resultadoCorreo.Omitido)
                objResultado.CorreoNoEnviado = resultadoCorreo;
        }

        // A recovery is closed here only when nothing was deferred, no step left a warning, and a
        // PDF exists. CerrarRecuperacion's own update also requires the QR data, the QR image and
        // the PDF on the row.
        if (evidenciaRecuperacion != null && diferidas == null && objResultado.Advertencias.Count == 0 &&
            blnRespuestaGuardada && blnQrGuardado && !string.IsNullOrEmpty(objResultado.PdfBase64))
        {
            EjecutarPaso(objResultado, "cerrar la recuperación", () =>
                CerrarRecuperacion(idFactura, respuesta.uuid));
        }


        return objResultado;
    }

    /// <summary>
    /// Completa, una a una, el PDF y el correo de las promociones que recolectó la caja.
    /// </summary>
    public static void CompletarPromocionesDiferidas(Form owner, PromocionesDiferidas diferidas)
    {
        // A null box does nothing. The pending list is not emptied, so completing the same box
        // twice repeats the PDF and the email.
        if (diferidas == null) return;
        // Iterating over a copy keeps changes to the list during completion from breaking the
        // loop.
        foreach (var objPendiente in diferidas.Pendientes.ToArray())
        {
            try
            {
                // Only revision entries run inside the low-priority scope; for the others the
                // using statement gets null and has nothing to dispose.
                var prioridadBaja = objPendiente.DeLaRevision ? PrioridadInterbloqueo.Baja("PDF y correo de la revisión de borradores") : null;
                using (prioridadBaja)
                    CompletarPromocionDiferida(owner, objPendiente);
            }
            catch (Exception ex)
            {
                // Un fallo no debe cortar los que siguen en la caja.
                LogBradavel.Escribir("WARN", "PromocionBorrador: Id " + objPendiente.IdFactura + " (" +
                    objPendiente.NumeroDefinitivo + ") no se pudo completar el PDF y el correo diferidos: " + ex);
            }
        }
    }

    /// <summary>
    /// Renderiza y guarda el PDF de una promoción diferida, cierra su recuperación y envía el correo al cliente.
    /// </summary>
    private static void CompletarPromocionDiferida(Form owner, PromocionPendiente objPendiente)
    {
        var strNumeroDefinitivo = objPendiente.NumeroDefinitivo;
        // The draft's display name, built from its number and insert date, is used in every
        // message about this entry.
        var strDocumento = TextosConfirmacionNumero.NombrarBorrador(
            objPendiente.NumeroBorrador,
            objPendiente.FechaInserto);
        var strPdfBase64 = "";

        // The portal link is prepared only when an email is planned; otherwise an empty client
        // gives an empty link.
        var enlacePortalPreparado = PrepararEnlaceParaPdf(
            objPendiente.EnviarCorreo ? objPendiente.IdCliente : null, objPendiente.Uuid);

        if (objPendiente.GenerarPdf)
        {
            try
            {
                // The PDF is rendered and stored on the row. On failure strPdfBase64 goes back to
                // empty, so the recovery stays open and the email goes out without an attachment.
                strPdfBase64 = RenderizarPdf(objPendiente.IdFactura, enlacePortalPreparado);
                var objFacturasVenta = new FacturasVenta();
                objFacturasVenta.Id = objPendiente.IdFactura;
                objFacturasVenta.PDFBase64FE = strPdfBase64;
                objFacturasVenta.ModificarFacturasVentaPDFBase64FE();
                LogBradavel.Escribir("INFO", "PromocionBorrador: Id " + objPendiente.IdFactura + " (" +
                    strNumeroDefinitivo + ") PDF generado después del guardado en curso");
            }
            catch (Exception ex)
            {
                strPdfBase64 = "";
                LogBradavel.Escribir("WARN", "PromocionBorrador: Id " + objPendiente.IdFactura + " (" +
                    strNumeroDefinitivo + ") no se pudo generar el PDF diferido: " + ex);
                // Revision entries write the warning to the log; the rest show a dialog to the
                // owner form that includes the exception in its technical detail.
                if (objPendiente.DeLaRevision)
                    AnotarAvisoDeLaRevision(
                        "Documento aceptado con novedades",
                        TextosConfirmacionNumero.PdfNoGeneradoDeRecuperada(strNumeroDefinitivo, strDocumento),
                        "Documento: " + strNumeroDefinitivo + " | " +
                            TextosConfirmacionNumero.LineaIdFila(objPendiente.IdFactura));
                else
                    FrmMensaje.Mostrar(owner, MensajeConfig.Crear()
                        .ConTitulo("Documento aceptado con novedades")
                        .ConMensaje(TextosConfirmacionNumero.PdfNoGeneradoDeRecuperada(strNumeroDefinitivo, strDocumento))
                        .ComoAdvertencia()
                        .ConDetalleTecnico("Documento: " + strNumeroDefinitivo + " | " +
                            TextosConfirmacionNumero.LineaIdFila(objPendiente.IdFactura) + Environment.NewLine + ex)
                        .MostrandoDetalleTecnico());
            }
        }

        if (!string.IsNullOrEmpty(strPdfBase64))
        {
            // A new SQL Server repository rereads the row, and the recovery is closed only when it
            // still carries evidence. An exception here reaches the per-entry catch in the caller,
            // so the email for that entry is skipped.
            var estadoPromovido = new SqlServerFacturaVentaBorradorRepository()
                .ObtenerEstadoReserva(objPendiente.IdFactura);
            if (estadoPromovido != null && RecuperacionBorradorService.TieneEvidencia(estadoPromovido.RespuestaSoenac))
                CerrarRecuperacion(objPendiente.IdFactura, objPendiente.Uuid);
        }

        // Consumidor final no recibe correo.
        if (!objPendiente.EnviarCorreo || objPendiente.IdCliente == null ||
            objPendiente.IdCliente == Convert.ToInt32(Enumeradores.Clientes.ConsumidorFinal))
            return;

        // This email carries a progress message, unlike the immediate send in Promover, which
        // passes none.
        var resultadoCorreo = EnviarCorreo(owner,
            TextosConfirmacionNumero.MensajeCorreoCliente(strNumeroDefinitivo, strDocumento),
            objPendiente.IdFactura, strNumeroDefinitivo,
            objPendiente.IdCliente.Value, objPendiente.Uuid, strPdfBase64, enlacePortalPreparado);
        // The notice may be null. Revision entries log it only when one exists; the others hand it
        // to IngresarFacturasVenta for display.
        var aviso = AvisoPosterior.DeCorreoNoEnviado(strNumeroDefinitivo, strDocumento, objPendiente.IdFactura,
            resultadoCorreo, enBuscarFacturas: false);
        if (objPendiente.DeLaRevision)
        {
            if (aviso != null)
                AnotarAvisoDeLaRevision(aviso.Titulo, aviso.Mensaje, aviso.DetalleTecnico);
        }
        else
            IngresarFacturasVenta.MostrarAvisoPosterior(owner, aviso);
    }

    /// <summary>
    /// Deja en el registro interno el aviso de una promoción de la revisión, que no se muestra en pantalla.
    /// </summary>
    private static void AnotarAvisoDeLaRevision(string strTitulo, string strMensaje, string strDetalleTecnico)
    {
        // Title, message and detail go to the log, with message and detail passed through
        // DiagnosticoReserva.Sanear first.
        LogBradavel.Escribir("WARN", "Revisión de borradores, aviso sin mostrar (" + strTitulo + "): " +
            DiagnosticoReserva.Sanear(strMensaje) + " | Detalle técnico: " +
            DiagnosticoReserva.Sanear(strDetalleTecnico));
    }

    /// <summary>
    /// Adds a suffix only for COPIA_EN_VUELO. A copy id takes precedence, then a negative lock
    /// code, else the family-root message; for example, IdCopiaEnVuelo 57 gives " (copia Id 57 con
    /// número en envío)".
    /// </summary>
    private static string DescribirCopiaEnVuelo(ResultadoPromocionFila objCas)
    {
        if (objCas.Motivo != "COPIA_EN_VUELO") return "";
        if (objCas.IdCopiaEnVuelo != null)
            return " (copia Id " + objCas.IdCopiaEnVuelo.Value.ToString(CultureInfo.InvariantCulture) + " con número en envío)";
        if (objCas.CodigoCandado != null && objCas.CodigoCandado.Value < 0)
            return " (candado de la familia no disponible, código " +
                objCas.CodigoCandado.Value.ToString(CultureInfo.InvariantCulture) + ")";
        return " (la raíz de la familia cambió al tomar el candado)";
    }

    /// <summary>
    /// Builds the multi-line summary text of a sale. A missing row or any exception gives an empty
    /// string, and the exception is logged.
    /// </summary>
    public static string ResumenFactura(int idFactura, string numeroDefinitivo)
    {
        try
        {
            var r = new SqlServerFacturaVentaBorradorRepository().ObtenerResumenFactura(idFactura);
            if (r == null) return "";

            string strFormaPago = "";
            // Payment form 1 shows as cash and 2 as credit; any other value is printed as its
            // number, and null leaves the field empty.
            if (r.IdFormaPago == 1) strFormaPago = "CONTADO";
            else if (r.IdFormaPago == 2) strFormaPago = "CRÉDITO";
            else if (r.IdFormaPago != null) strFormaPago = r.IdFormaPago.Value.ToString(CultureInfo.InvariantCulture);

            // When there is no line about the cash register of another day, two line breaks open
            // the text; otherwise one follows that line.
            var lineaCaja = TextosConfirmacionNumero.LineaCajaDeOtroDia(r.FechaCaja, r.Fecha, DateTime.Today);

            // A blank stored number falls back to the definitive number. Totals are rounded to two
            // decimals and then printed with N0, so no cents appear.
            return lineaCaja +
                (lineaCaja.Length == 0 ? "\n\n" : "\n") +
                "Número: " + (string.IsNullOrWhiteSpace(r.Numero) ? numeroDefinitivo : r.Numero) +
                "\nCliente: " + r.Cliente +
                "\nFecha: " + r.Fecha.ToString("d", CulturaCO) +
                "\nForma de Pago: " + strFormaPago +
                "\nHecho por: " + r.HechoPor +
                "\n\nItems: " + r.Items.ToString("N0", CulturaCO) + " | Unidades: " + TextosConfirmacionNumero.Unidades(r.Unidades) +
                "\nTotal Neto: $" + decimal.Round(r.TotalNeto, 2).ToString("N0", CulturaCO) +
                "\nTotal a Pagar: $" + decimal.Round(r.TotalAPagar, 2).ToString("N0", CulturaCO);
        }
        catch (Exception ex)
        {
            LogBradavel.Escribir("WARN", "PromocionBorrador.ResumenFactura: Id " + idFactura + ": " + ex.Message);
            return "";
        }
    }

    /// <summary>
    /// Uses the same summary read as ResumenFactura, only for the other-day cash register line of
    /// the given document; a missing row or a failure returns an empty string.
    /// </summary>
    public static string LineaCajaDeOtroDia(int idFactura, string documento)
    {
        try
        {
            var r = new SqlServerFacturaVentaBorradorRepository().ObtenerResumenFactura(idFactura);
            if (r == null) return "";
            return TextosConfirmacionNumero.LineaCajaDeOtroDiaDelDocumento(
                documento, r.FechaCaja, r.Fecha, DateTime.Today);
        }
        catch (Exception ex)
        {
            LogBradavel.Escribir("WARN", "PromocionBorrador.LineaCajaDeOtroDia: Id " + idFactura + ": " + ex.Message);
            return "";
        }
    }

#region promover helpers

    /// <summary>
    /// Relectura de cierre tras una falla del CAS para distinguir un error posterior de uno previo a la escritura.
    /// </summary>
    private bool FilaQuedoPromovida(int idFactura, int idResolucion, string strNumeroDefinitivo,
        RespuestaSoenacModel respuesta)
    {
        try
        {
            // Counts as promoted only when the row has the same resolution, state "A" after
            // normalization, and the same number and uuid compared trimmed and case-insensitively;
            // for example, a stored " fe1234 " matches "FE1234".
            var estado = _repositorio.ObtenerEstadoReserva(idFactura);
            return estado != null && respuesta != null &&
                estado.IdResolucion == idResolucion &&
                string.Equals((estado.Numero ?? "").Trim(), strNumeroDefinitivo, StringComparison.OrdinalIgnoreCase) &&
                EstadoReservaFactura.Normalizar(estado.EstadoNumeroReservado) == "A" &&
                !string.IsNullOrWhiteSpace(respuesta.uuid) &&
                string.Equals((estado.Uuid ?? "").Trim(), respuesta.uuid.Trim(), StringComparison.OrdinalIgnoreCase);
        }
        catch (Exception ex)
        {
            LogBradavel.Escribir("ERROR", "PromocionBorrador: no se pudo releer Id " + idFactura +
                " tras el error del CAS: " + ex.Message);
            // A failed reread counts as not promoted, so Promover reports ERROR.
            return false;
        }
    }

    /// <summary>Un paso de la promoción no debe dejar sin el resto de pasos a una factura ya registrada en la DIAN.</summary>
    private static void EjecutarPaso(ResultadoPromocionBorrador resultado, string descripcion, Action paso)
    {
        try
        {
            // The warning keeps only the exception message, while the log keeps the full
            // exception; the step's partial effects stay as they are.
            paso();
        }
        catch (Exception ex)
        {
            resultado.Advertencias.Add("No se pudo " + descripcion + ": " + ex.Message);
            LogBradavel.Escribir("ERROR", "PromocionBorrador: Id " + resultado.IdFactura + " (" +
                resultado.NumeroDefinitivo + ") no se pudo " + descripcion + ": " + ex);
        }
    }

    private static void GuardarRespuestaRecuperacion(int id, RespuestaSoenacModel respuesta,
        string json, string guardada)
    {
        // The evidence is read back from the stored RespuestaSoenac text, and without it nothing
        // is written.
        var evidencia = RecuperacionBorradorService.LeerEvidencia(guardada);
        if (evidencia == null)
            throw new InvalidOperationException("Falta la evidencia de recuperación.");
        evidencia["fase"] = "finalizacion";
        evidencia["uuid_aceptado"] = respuesta.uuid;
        evidencia["respuesta"] = Newtonsoft.Json.Linq.JToken.FromObject(respuesta);
        // The stored text is a fixed header, the response marker, and the updated evidence as
        // compact JSON.
        string diagnostico = "RECUPERACION_MISMO_NUMERO\n<<RESPUESTA>>\n" +
            evidencia.ToString(Newtonsoft.Json.Formatting.None);
        // Each name is used both as a SQL column and as a public property of RespuestaSoenacModel
        // read by reflection, so both must exist with exactly this spelling.
        string[] columnas =
        {
            "is_valid", "is_restored", "algorithm", "class", "number", "uuid",
            "issue_date", "expedition_date", "zip_key", "status_code",
            "status_description", "status_message", "mail_sending_message",
            "xml_name", "zip_name", "signature", "qr_code", "qr_data", "qr_link",
            "pdf_download_link", "xml_base64_bytes",
            "application_response_base64_bytes", "attached_document_base64_bytes",
            "pdf_base64_bytes", "zip_base64_bytes", "type_environment_id"
        };
        var parametros = new DynamicParameters();
        parametros.Add("Id", id);
        parametros.Add("Json", json);
        parametros.Add("Evidencia", diagnostico);
        parametros.Add("UuidAceptado", respuesta.uuid);
        parametros.Add("Usuario", VariablesGlobales.IdUsuario);
        foreach (string columna in columnas)
            parametros.Add(columna, typeof(RespuestaSoenacModel).GetProperty(columna).GetValue(respuesta, null));
        // Only the first three error messages are stored; missing ones become null and any further
        // ones are dropped.
        for (int i = 0; i < 3; i++)
            parametros.Add("errors_messages_" + (i + 1),
                respuesta.errors_messages != null && respuesta.errors_messages.Count > i
                    ? Convert.ToString(respuesta.errors_messages[i], CultureInfo.InvariantCulture)
                    : null);
        // The update applies only while the row still has this id and accepted uuid, state "A",
        // status "00" and the recovery lock mark.
        string sql = "UPDATE FacturasVenta SET " +
            string.Join(",", Array.ConvertAll(columnas, c => "[" + c + "]=@" + c)) +
            ",errors_messages_1=@errors_messages_1,errors_messages_2=@errors_messages_2," +
            "errors_messages_3=@errors_messages_3,JsonSoenac=@Json,RespuestaSoenac=@Evidencia," +
            "FechaModifico=GETDATE(),IdUsuarioModifico=@Usuario " +
            "WHERE Id=@Id AND uuid=@UuidAceptado AND EstadoNumeroReservado='A' AND status_code='00' AND " +
            CandadoRecuperacionVenta.SqlMarca(null);
        using (var cn = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
        {
            // Anything other than one updated row throws, which EjecutarPaso turns into a warning
            // and leaves the response flag false.
            int filas = ((IDbConnection)cn).Execute(sql, parametros, commandTimeout: 12);
            if (filas != 1)
                throw new InvalidOperationException("La aceptación cambió antes de guardar su respuesta.");
        }
    }

    private static void CerrarRecuperacion(int id, string uuid)
    {
        using (var cn = PrioridadInterbloqueo.Nueva(AppConfig.GetConnectionString()))
        {
            // The evidence is read by id and uuid, and a null or unreadable value stops the close
            // before any write.
            string guardada = ((IDbConnection)cn).ExecuteScalar<string>(
                "SELECT RespuestaSoenac FROM FacturasVenta WHERE Id=@Id AND uuid=@Uuid",
                new { Id = id, Uuid = uuid });
            var evidencia = RecuperacionBorradorService.LeerEvidencia(guardada);
            if (evidencia == null)
                throw new InvalidOperationException("La evidencia de finalización cambió.");
            // The recovery marker is removed and the completed flag and phase are set, so this row
            // no longer reads as a pending recovery.
            evidencia.Remove("bradavel_recuperacion");
            evidencia["bradavel_recuperacion_completada"] = 1;
            evidencia["fase"] = "completa";
            string final = "A: recuperación completada\n<<RESPUESTA>>\n" +
                evidencia.ToString(Newtonsoft.Json.Formatting.None);
            // The update succeeds only when RespuestaSoenac still equals the text just read and
            // the row has QR data, a QR image and a PDF. Otherwise it throws.
            int filas = ((IDbConnection)cn).Execute(
                @"UPDATE FacturasVenta SET RespuestaSoenac=@Final WHERE Id=@Id AND uuid=@Uuid
                    AND status_code='00' AND EstadoNumeroReservado='A' AND RespuestaSoenac=@Anterior
                    AND ISNULL(qr_data,'')<>'' AND ISNULL(QRBase64,'')<>'' AND ISNULL(PDFBase64FE,'')<>''",
                new { Id = id, Uuid = uuid, Final = final, Anterior = guardada }, commandTimeout: 12);
            if (filas != 1)
                throw new InvalidOperationException("La recuperación cambió al cerrar su registro.");
        }
    }

    private static void GuardarRespuesta(int idFactura, RespuestaSoenacModel objRespuestaSoenacModel, string strJsonSoenac)
    {
        var objFacturasVenta = new FacturasVenta();
        objFacturasVenta.JsonSoenac = strJsonSoenac;
        // Unlike the recovery path, the normal save empties RespuestaSoenac.
        objFacturasVenta.RespuestaSoenac = "";
        objFacturasVenta.Id = idFactura;

        objFacturasVenta.is_valid = objRespuestaSoenacModel.is_valid;
        objFacturasVenta.is_restored = objRespuestaSoenacModel.is_restored;
        objFacturasVenta.algorithm = objRespuestaSoenacModel.algorithm;
        objFacturasVenta.@class = objRespuestaSoenacModel.@class;
        objFacturasVenta.number = objRespuestaSoenacModel.number;
        objFacturasVenta.uuid = objRespuestaSoenacModel.uuid;
        objFacturasVenta.issue_date = objRespuestaSoenacModel.issue_date;
        objFacturasVenta.expedition_date = objRespuestaSoenacModel.expedition_date;
        objFacturasVenta.zip_key = objRespuestaSoenacModel.zip_key;
        objFacturasVenta.status_code = objRespuestaSoenacModel.status_code;
        objFacturasVenta.status_description = objRespuestaSoenacModel.status_description;
        objFacturasVenta.status_message = objRespuestaSoenacModel.status_message;
        objFacturasVenta.mail_sending_message = objRespuestaSoenacModel.mail_sending_message;
        objFacturasVenta.xml_name = objRespuestaSoenacModel.xml_name;
        objFacturasVenta.zip_name = objRespuestaSoenacModel.zip_name;
        objFacturasVenta.signature = objRespuestaSoenacModel.signature;
        objFacturasVenta.qr_code = objRespuestaSoenacModel.qr_code;
        objFacturasVenta.qr_data = objRespuestaSoenacModel.qr_data;
        objFacturasVenta.qr_link = objRespuestaSoenacModel.qr_link;
        objFacturasVenta.pdf_download_link = objRespuestaSoenacModel.pdf_download_link;
        objFacturasVenta.xml_base64_bytes = objRespuestaSoenacModel.xml_base64_bytes;
        objFacturasVenta.application_response_base64_bytes = objRespuestaSoenacModel.application_response_base64_bytes;
        objFacturasVenta.attached_document_base64_bytes = objRespuestaSoenacModel.attached_document_base64_bytes;
        objFacturasVenta.pdf_base64_bytes = objRespuestaSoenacModel.pdf_base64_bytes;
        objFacturasVenta.zip_base64_bytes = objRespuestaSoenacModel.zip_base64_bytes;
        objFacturasVenta.type_environment_id = objRespuestaSoenacModel.type_environment_id;
        // Only counts from one to three are copied, and any other count leaves the three error
        // fields unset.
        if (objRespuestaSoenacModel.errors_messages != null)
        {
            if (objRespuestaSoenacModel.errors_messages.Count == 1)
            {
                objFacturasVenta.errors_messages_1 = objRespuestaSoenacModel.errors_messages[0].ToString();
            }
            if (objRespuestaSoenacModel.errors_messages.Count == 2)
            {
                objFacturasVenta.errors_messages_1 = objRespuestaSoenacModel.errors_messages[0].ToString();
                objFacturasVenta.errors_messages_2 = objRespuestaSoenacModel.errors_messages[1].ToString();
            }
            if (objRespuestaSoenacModel.errors_messages.Count == 3)
            {
                objFacturasVenta.errors_messages_1 = objRespuestaSoenacModel.errors_messages[0].ToString();
                objFacturasVenta.errors_messages_2 = objRespuestaSoenacModel.errors_messages[1].ToString();
                objFacturasVenta.errors_messages_3 = objRespuestaSoenacModel.errors_messages[2].ToString();
            }
        }

        objFacturasVenta.IdUsuarioModifico = VariablesGlobales.IdUsuario;
        objFacturasVenta.ModificarFacturasVentaRespuestaSoenac();
    }

    private static void GuardarQr(int idFactura, string strQrData)
    {
        var objFacturasVenta = new FacturasVenta();
        objFacturasVenta.Id = idFactura;
        // Blank QR data stores an empty image instead of encoding.
        objFacturasVenta.QRBase64 = string.IsNullOrWhiteSpace(strQrData) ? "" : GenerarQRBase64(strQrData);
        objFacturasVenta.ModificarFacturasVentaQRBase64();
    }

    internal static string GenerarQRBase64(string qr_data)
    {
        // Encodes at correction level H into a fixed 500-pixel image with no quiet zone. The PNG
        // is reloaded as a Bitmap and saved again as PNG before its bytes become base64.
        var objQrEncoder = new Gma.QrCodeNet.Encoding.QrEncoder(Gma.QrCodeNet.Encoding.ErrorCorrectionLevel.H);
        var objQrCode = new Gma.QrCodeNet.Encoding.QrCode();
        objQrEncoder.TryEncode(qr_data, out objQrCode);
        var objRenderer = new GraphicsRenderer(new FixedCodeSize(500, Gma.QrCodeNet.Encoding.Windows.Render.QuietZoneModules.Zero), Brushes.Black, Brushes.White);
        using (var objMemoryStream = new MemoryStream())
        {
            objRenderer.WriteToStream(objQrCode.Matrix, System.Drawing.Imaging.ImageFormat.Png, objMemoryStream);
            using (var objBitMap = new Bitmap(objMemoryStream))
            {
                using (var objMemoryStream2 = new MemoryStream())
                {
                    objBitMap.Save(objMemoryStream2, System.Drawing.Imaging.ImageFormat.Png);
                    return Convert.ToBase64String(objMemoryStream2.ToArray());
                }
            }
        }
    }

    /// <summary>
    /// Prepara el enlace del portal del cliente que lleva el PDF; vacío para consumidor final o si falla.
    /// </summary>
    private static string PrepararEnlaceParaPdf(int? idCliente, string uuid)
    {
        // No client or consumer final gives an empty link. Any exception while reading the client
        // or preparing the link also gives an empty one, so the PDF and the email go on without
        // it.
        if (!idCliente.HasValue || idCliente.Value == Convert.ToInt32(Enumeradores.Clientes.ConsumidorFinal))
            return string.Empty;
        try
        {
            var objClientes = new Clientes();
            objClientes.Id = idCliente.Value;
            objClientes.ConsultarClientes();
            return FacturacionWindows.PortalSync.EnlaceClienteCorreoPortal
                .PrepararParaPdfYCorreo(uuid, objClientes.DT, true);
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    private static string RenderizarPdf(int idFactura, string enlacePortalPreparado)
    {
        // The report layout comes from the first row that Reportes returns with FePorCorreo set;
        // no rows makes the indexer throw.
        var objReportes = new Reportes();
        objReportes.FePorCorreo = true;
        objReportes.ConsultarReportes();

        Warning[] warnings;
        string[] streamids;
        string mimeType, encoding, extension;
        string base64;

        using (var objLocalReport = new LocalReport())
        using (var objDatos = new DataSetFacturaVenta())
        using (var objAdaptadorDatosBasicos = new FacturacionWindows.DataSetFacturaVentaTableAdapters.ConsultarReportesDatosBasicosTableAdapter())
        using (var objAdaptadorFactura = new FacturacionWindows.DataSetFacturaVentaTableAdapters.ConsultarFacturasVentaReporteTableAdapter())
        using (var objAdaptadorApartados = new FacturacionWindows.DataSetFacturaVentaTableAdapters.ConsultarCIApartadosTableAdapter())
        {
            // Turning constraints off lets the fills load rows without the dataset rejecting them
            // on constraint checks.
            objDatos.EnforceConstraints = false;

            Utilidades.ReportViewerHelper.CargarReporte(objLocalReport, objReportes.DT.Rows[0]["Nombre"].ToString());

            // All three adapters use the global Windows connection string instead of their
            // designer setting.
            objAdaptadorDatosBasicos.Connection.ConnectionString = (string)VariablesGlobales.ConnectionStringWindows;
            objAdaptadorFactura.Connection.ConnectionString = (string)VariablesGlobales.ConnectionStringWindows;
            objAdaptadorApartados.Connection.ConnectionString = (string)VariablesGlobales.ConnectionStringWindows;

            // Each fill goes through LlenarConReintento, and each data source name must match the
            // one the report layout expects.
            LlenarConReintento(() => objAdaptadorDatosBasicos.Fill(objDatos.ConsultarReportesDatosBasicos, VariablesGlobales.IdUsuario));
            objLocalReport.DataSources.Add(new ReportDataSource("dataSetConsultarReportesDatosBasicos", (System.Data.DataTable)objDatos.ConsultarReportesDatosBasicos));

            LlenarConReintento(() => objAdaptadorFactura.Fill(objDatos.ConsultarFacturasVentaReporte,
                idFactura, false));
            objLocalReport.DataSources.Add(new ReportDataSource("dataSetConsultarFacturasVentaReporte", (System.Data.DataTable)objDatos.ConsultarFacturasVentaReporte));
            LlenarConReintento(() => objAdaptadorApartados.Fill(objDatos.ConsultarCIApartados,
                idFactura));
            objLocalReport.DataSources.Add(new ReportDataSource("dataSetConsultarCIApartados", (System.Data.DataTable)objDatos.ConsultarCIApartados));

            Utilidades.ReportViewerHelper.EstablecerEnlaceCliente(objLocalReport, enlacePortalPreparado);

            // The report is rendered to PDF bytes, and the render warnings and stream ids are
            // ignored.
            byte[] renderedBytes = objLocalReport.Render("PDF", null, out mimeType, out encoding,
                out extension, out streamids, out warnings);
            base64 = Convert.ToBase64String(renderedBytes);
        }

        return base64;
    }

    private static void LlenarConReintento(Action llenar)
    {
        try
        {
            // The first attempt runs directly. Any exception is logged and the same action is
            // handed to ReintentoInterbloqueo, whose failure reaches the caller.
            llenar();
        }
        catch (Exception ex)
        {
            LogBradavel.Escribir("WARN",
                "PromocionBorrador: primer intento de lectura para el PDF falló, se reintenta: " + ex.Message);
            ReintentoInterbloqueo.Ejecutar("PromocionBorrador: lectura para el PDF", llenar);
        }
    }

    private static void RecalcularSaldoProductosFactura(int intIdFactura)
    {
        // Reads the invoice lines and recalculates the current balance of each line's product;
        // other item types are skipped.
        var objFacturasVentaDetalle = new FacturasVentaDetalle();
        objFacturasVentaDetalle.IdFacturaVenta = intIdFactura;
        objFacturasVentaDetalle.ConsultarFacturasVentaDetalle();

        var objProductos = new Productos();
        for (int i = 0; i < objFacturasVentaDetalle.DT.Rows.Count; i++)
        {
            // The type is compared as text with the integer value of the Producto item type.
            if (objFacturasVentaDetalle.DT.Rows[i]["IdTipoItem"].ToString() ==
                Convert.ToInt32(Enumeradores.TiposItemFacturaVenta.Producto).ToString())
            {
                // One Productos object is reused and only its Id changes, so a product on two
                // lines is recalculated twice.
                objProductos.Id = Convert.ToInt32(objFacturasVentaDetalle.DT.Rows[i]["IdProducto"]);
                objProductos.IdUsuarioModifico = VariablesGlobales.IdUsuario;
                objProductos.ModificarProductoSaldoActual();
            }
        }
    }

    private static FacturacionWindows.Models.ResultadoCorreoCliente EnviarCorreo(
        Form owner,
        string strMensajeProgreso,
        int intIdFactura,
        string strDocumento,
        int intIdCliente,
        string strUuid,
        string strPdfBase64,
        string enlacePortalPreparado)
    {
        // Consumer final returns null, meaning no email was attempted; callers treat that as
        // neither sent nor failed.
        if (intIdCliente == System.Convert.ToInt32(Enumeradores.Clientes.ConsumidorFinal))
            return null;

        try
        {
            var objClientes = new Clientes();
            objClientes.Id = intIdCliente;
            objClientes.ConsultarClientes();

            var objParametrosSistema = new ParametrosSistema();
            objParametrosSistema.ConsultarParametrosSistema();

            // The address comes from the first client row and the token from the first system
            // parameter row.
            return Utilidadess.EnviarCorreoFacturaAlCliente(
                owner,
                strMensajeProgreso, objClientes.DT.Rows[0]["Email"].ToString(), strUuid,
                strPdfBase64, objParametrosSistema.DT.Rows[0]["TokenSoenac"].ToString(), 30, true, strDocumento, enlacePortalPreparado);
        }
        catch (Exception ex)
        {
            LogBradavel.Escribir("WARN", "PromocionBorrador: Id " + intIdFactura + " (" + strDocumento +
                ") no se pudo preparar el correo al cliente: " + ex);
            // A local failure becomes a result with an empty address and the FallaLocal category,
            // with the exception type and message plus any inner cause, so callers report it as
            // not sent.
            return new FacturacionWindows.Models.ResultadoCorreoCliente
            {
                Email = "",
                Categoria = FacturacionWindows.Utilidades.CategoriaFallaServidor.FallaLocal,
                DetalleTecnico = "Excepción: " + ex.GetType().Name + ": " + ex.Message +
                    (ex.InnerException != null
                        ? Environment.NewLine + "Causa interna: " + ex.InnerException.GetType().Name + ": " +
                          ex.InnerException.Message
                        : "")
            };
        }
    }

    private static string PrimerosCaracteres(string texto, int largo)
    {
        // A null or empty text gives an empty string; a text no longer than the limit is returned
        // whole, otherwise its first characters.
        if (string.IsNullOrEmpty(texto)) return "";
        return texto.Length <= largo ? texto : texto.Substring(0, largo);
    }

#endregion
}
