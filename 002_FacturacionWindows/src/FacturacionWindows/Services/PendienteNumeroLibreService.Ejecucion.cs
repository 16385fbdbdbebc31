/*
 * Finishes one pending sale that holds a reserved number. Ejecutar rereads the row, checks that it
 * still matches what the caller read, and asks the provider about the number before deciding
 * anything. An acceptance goes to Completar, a definitive rejection of a sent document goes to
 * GuardarRechazo, and only when neither applies does Enviar post the document. The mark in
 * RespuestaSoenac is a JSON object whose "fase", counters and history record progress. The UPDATEs
 * shown here match the exact previous mark, so a row another process changed is left alone and the
 * user is told to query again.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Net;
using System.Threading;
using Dapper;
using FacturacionWindows.Utilidades;
using Logica;
using Newtonsoft.Json.Linq;

namespace FacturacionWindows.Services
{
    // Terminación de un pendiente: consulta, registro de la aceptación, rechazo confirmado o envío.
    public sealed partial class PendienteNumeroLibreService
    {
        /// <summary>
        /// Termina el pendiente que el llamador leyó (mismo documento y misma marca). Primero
        /// pregunta a la DIAN por el número: una aceptación de este documento se registra, un
        /// rechazo definitivo de un envío hecho queda para corrección, y solo si la DIAN no tiene
        /// nada se envía: la primera vez, tras un envío que no salió, o al reabrirse pasado el plazo.
        /// </summary>
        public ResultadoPendienteNumeroLibre Ejecutar(int id, string json, string evidencia, CancellationToken ct)
        {
            // The result is created outside the try so the provider-pause catch can fill in this
            // same object and return it.
            var resultado = new ResultadoPendienteNumeroLibre();
            try
            {
                using (SqlConnection c = new SqlConnection(cadena))
                {
                    c.Open();
                    Fila f = Leer(c, id);
                    // Both JSON and evidence must equal what the caller read; any change since the
                    // user selected the sale stops here, before any provider call.
                    if (f == null || f.Json != json || f.Evidencia != evidencia)
                        throw new InvalidOperationException("La factura ya no es el pendiente seleccionado.");
                    Validar(f);
                    Configuracion cfg = Configurar(c);
                    // The session is checked after configuration is read but before the first
                    // provider call, so an expired session never queries or sends.
                    if (!sesionVigente()) throw new InvalidOperationException("La sesión ya no está activa.");
                    JObject marca = RecuperacionBorradorService.LeerEvidencia(f.Evidencia);
                    // A mark already in phase "correccion" only shows the stored rejection: no
                    // query, no send.
                    if ((string)marca["fase"] == "correccion") { MostrarRechazo(f, marca, resultado); return resultado; }

                    string prefijo = (f.Prefijo ?? "").Trim();
                    int numero = f.NumeroReservado.Value;
                    proveedor.ValidarEmpresa(cfg.Nit, cfg.Token, ct);
                    // The queried document is prefix plus number in invariant culture; for
                    // example, prefix "FE" and number 120 give "FE120".
                    IList<RespuestaSoenacModel> entradas = proveedor.Consultar(prefijo + numero.ToString(CultureInfo.InvariantCulture), cfg.Token, ct);
                    bool libre;
                    // AceptacionUnica also sets libre. AceptadaPeseARegla90 is tried only when the
                    // first returns null, and Completar receives whichever acceptance came back.
                    RespuestaSoenacModel aceptada = AceptacionUnica(entradas, f.Json, f.Evidencia, prefijo, numero, out libre)
                        ?? AceptadaPeseARegla90(entradas, f.Json, f.Evidencia, prefijo, numero);
                    if (aceptada != null) return Completar(c, f, aceptada, cfg, resultado, ct);

                    // From here on sinEnvio, libre and the number of entries choose between saving
                    // a rejection, stopping at the retry limit, waiting, or sending.
                    bool sinEnvio = EsRevisionLocalSinEnvio(f.Evidencia);
                    // Solo rechazos definitivos de un envío ya hecho: el número sigue con la venta y
                    // soporte corrige los datos.
                    if (!sinEnvio && libre && entradas.Count > 0)
                    {
                        // A false return from GuardarRechazo means the row no longer matched, so
                        // only the stale-row message is given.
                        if (GuardarRechazo(c, f, cfg, marca, entradas, ct)) MostrarRechazo(f, marca, resultado);
                        else resultado.Mensaje = f.Numero + ": la factura cambió mientras se revisaba. Consúltela de nuevo; no registre otra venta.";
                        return resultado;
                    }
                    // Un envío que no salió se repite enseguida, hasta MaximoReintentosNoSalio.
                    if (sinEnvio && ReaperturasHechas(marca, true) >= MaximoReintentosNoSalio)
                    {
                        // Once reintentos_no_salio reaches the limit, no further automatic send is
                        // attempted and the sale is flagged for correction.
                        resultado.RequiereCorreccion = true;
                        resultado.Mensaje = f.Numero + " · Venta " + f.Id + ": el envío no logró salir tras " + MaximoReintentosNoSalio +
                            " intentos. Solicite a soporte revisarla con este Id. No registre otra venta.";
                        return resultado;
                    }
                    DateTime? reenvioDesde = null;
                    // Reopening needs a document that was already sent, a free number and
                    // PuedeReabrirse; that call may also give reenvioDesde, the earliest resend
                    // time.
                    bool reabre = !sinEnvio && libre && PuedeReabrirse(c, f.Id, marca, f.Json, out reenvioDesde);
                    // When control passes this test, libre is true and either sinEnvio or reabre
                    // holds, so Enviar is reached only in those two cases.
                    if (!libre || (!sinEnvio && !reabre))
                    {
                        // The resend time is shown in local time as HH:mm, and only when
                        // PuedeReabrirse provided one.
                        resultado.Mensaje = f.Numero + " sigue pendiente de confirmación de la DIAN" + (reenvioDesde.HasValue
                            ? "; si no aparece, podrá reenviarse desde las " + reenvioDesde.Value.ToLocalTime().ToString("HH:mm", CultureInfo.InvariantCulture)
                            : "") + ". No registre otra venta.";
                        return resultado;
                    }
                    return Enviar(c, f, cfg, marca, reabre, resultado, ct);
                }
            }
            catch (Exception ex) when (PausaSolicitudesProveedor.Leer(ex).HasValue)
            {
                // Only exceptions that carry a provider pause are caught here; all others
                // propagate to the caller.
                resultado.LimiteProveedorSegundos = PausaSolicitudesProveedor.Leer(ex);
                resultado.Mensaje = "El proveedor pidió esperar antes de nuevas consultas; la factura sigue pendiente.";
                return resultado;
            }
        }

        private ResultadoPendienteNumeroLibre Enviar(SqlConnection c, Fila f, Configuracion cfg, JObject marca, bool reabre,
            ResultadoPendienteNumeroLibre resultado, CancellationToken ct)
        {
            // Enviar stamps the current time into the JSON, stores the new mark, and only then
            // calls the provider.
            string prefijo = (f.Prefijo ?? "").Trim();
            int numero = f.NumeroReservado.Value;
            DateTime ahora = reloj();
            ValidarVigencia(f, ahora);
            string jsonEnvio = ReglasRecuperacionBorrador.ConNumeroYFecha(f.Json, prefijo, numero, ahora);
            RecuperacionBorradorService.ValidarVentaGuardada(c, f.Id, jsonEnvio, null);

            // The working copy is cloned from marca, and the no-send path below rebuilds from
            // marca as well, so a failed reopen does not keep its reopen counter or history.
            JObject nueva = (JObject)marca.DeepClone();
            if (reabre)
            {
                // La reapertura cuenta en el contador y en el historial, y el documento anterior
                // queda entre los enviados.
                AgregarAlHistorial(nueva, RespuestaRecibidaSinAnotar.MotivoSinRespuesta, "reaperturas", ReaperturasHechas(marca, false) + 1);
                // On a reopen, the previous json_enviado is appended to json_enviados; after two
                // reopens the list holds the first two documents sent.
                JArray enviados = nueva["json_enviados"] as JArray ?? new JArray();
                if (marca["json_enviado"] is JObject anterior) enviados.Add(anterior.DeepClone());
                nueva["json_enviados"] = enviados;
            }
            nueva["fase"] = "envio";
            nueva["json_enviado"] = ReglasRecuperacionBorrador.LeerEstricto(jsonEnvio);
            nueva["fecha_envio"] = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
            // The mark is stored before the send, so any document that reaches the provider
            // already has its phase "envio" and JSON saved on the row.
            string evidenciaEnvio = Empacar(nueva);
            // La marca del envío se escribe antes de enviar y solo sobre la fila leída.
            if (!CambiarMarca(c, f, evidenciaEnvio))
            {
                resultado.Mensaje = f.Numero + ": la factura cambió antes del envío. Consúltela de nuevo; no registre otra venta.";
                return resultado;
            }
            // A cancellation here leaves the row in phase "envio" without a send having been made.
            ct.ThrowIfCancellationRequested();

            RespuestaSoenacModel respuesta;
            try
            {
                respuesta = proveedor.Enviar(jsonEnvio, cfg.Token, ct);
            }
            catch (Exception ex) when (CuerpoNoSalio(ex))
            {
                // Nada llegó al proveedor: la marca vuelve a revisión, con el intento contado.
                JObject noSalio = (JObject)marca.DeepClone();
                // The retry counter is derived from marca plus one, and Ejecutar compares it with
                // MaximoReintentosNoSalio.
                AgregarAlHistorial(noSalio, "no_salio", "reintentos_no_salio", ReaperturasHechas(marca, true) + 1);
                noSalio["fase"] = "revision";
                noSalio["json_enviado"] = null;
                noSalio.Remove("fecha_envio");
                // The row is reread because its mark is now evidenciaEnvio; if the row changed
                // meanwhile, CambiarMarca writes nothing and its result is ignored.
                CambiarMarca(c, Leer(c, f.Id), Empacar(noSalio));
                resultado.Mensaje = f.Numero + ": el envío no alcanzó a salir; se intentará de nuevo.";
                return resultado;
            }
            catch (WebException ex) when (ex.Data.Contains("BradavelHttpStatus"))
            {
                // El proveedor respondió con error: la causa queda visible y no se reenvía sola.
                int codigo = (int)ex.Data["BradavelHttpStatus"];
                // The binary collation makes the match exact, and the DATALENGTH check stops SQL's
                // equality from ignoring trailing spaces. Only the description changes; the mark
                // stays in phase "envio".
                c.Execute(@"UPDATE FacturasVenta SET status_description=@D
                    WHERE Id=@Id AND IdEmpresa=@E AND status_code='PENDIENTE' AND Anulado=0
                    AND RespuestaSoenac COLLATE Latin1_General_BIN2=@M COLLATE Latin1_General_BIN2
                    AND DATALENGTH(RespuestaSoenac)=DATALENGTH(@M)",
                    new { D = "HTTP " + codigo.ToString(CultureInfo.InvariantCulture) + ": envío no confirmado", Id = f.Id, E = empresa, M = evidenciaEnvio }, commandTimeout: 5);
                // The provider answered, so the send counts as made even though it was not
                // confirmed.
                resultado.EnvioRealizado = true;
                resultado.LimiteProveedorSegundos = PausaSolicitudesProveedor.Leer(ex);
                resultado.Mensaje = f.Numero + ": el proveedor respondió HTTP " + codigo.ToString(CultureInfo.InvariantCulture) + ". La factura sigue pendiente; no registre otra venta.";
                return resultado;
            }
            resultado.EnvioRealizado = true;
            // Acceptance needs is_valid and a match from JsonAceptado, and Completar gets the row
            // reread after the mark change.
            if (respuesta != null && respuesta.is_valid == true
                && RecuperacionBorradorService.JsonAceptado(respuesta, jsonEnvio, evidenciaEnvio, prefijo, numero) != null)
                return Completar(c, Leer(c, f.Id), respuesta, cfg, resultado, ct);
            // A response without acceptance is kept on the row; a null response only produces the
            // message.
            if (respuesta != null) ConservarRespuestaRecibida(c, f.Id, evidenciaEnvio, respuesta, "envío sin aceptación");
            resultado.Mensaje = f.Numero + " se envió y la DIAN no la aceptó todavía. Bradavel la seguirá consultando; no registre otra venta.";
            return resultado;
        }

        // Cambia la marca solo si la fila sigue siendo la pendiente leída.
        private bool CambiarMarca(SqlConnection c, Fila f, string marcaNueva)
        {
            // The update succeeds only when exactly one row still has the read mark, pending
            // status, reserved state 'A' and is not voided; a null row returns false without
            // running the query.
            return f != null && c.Execute(@"UPDATE FacturasVenta SET RespuestaSoenac=@Nueva,FechaModifico=GETDATE(),IdUsuarioModifico=@Actor
                WHERE Id=@Id AND IdEmpresa=@E AND status_code='PENDIENTE' AND EstadoNumeroReservado='A' AND Anulado=0
                AND RespuestaSoenac COLLATE Latin1_General_BIN2=@Marca COLLATE Latin1_General_BIN2
                AND DATALENGTH(RespuestaSoenac)=DATALENGTH(@Marca)",
                new { Nueva = marcaNueva, Actor = usuario, Id = f.Id, E = empresa, Marca = f.Evidencia }, commandTimeout: 5) == 1;
        }

        /// <summary>
        /// The counter is set to the total the caller computed, not incremented, and every call
        /// adds one dated UTC entry to reaperturas_historial.
        /// </summary>
        private static void AgregarAlHistorial(JObject marca, string motivo, string contador, int total)
        {
            JArray historial = marca["reaperturas_historial"] as JArray ?? new JArray();
            historial.Add(new JObject { ["motivo"] = motivo, ["fecha"] = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture) });
            marca["reaperturas_historial"] = historial;
            marca[contador] = total;
        }
    }
}
