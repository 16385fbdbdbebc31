/*
 * Turns the outcome of checking a draft sale's reserved number with the DIAN into notices, and
 * decides what happens to a number after a failed send. InformarResultadoRevision sends each
 * outcome to a one-time log entry, a one-time dialog, or a dialog that is shown on every call for
 * recovered drafts, and it also fills the session pause and no-exit collections. The one-time
 * helpers share _avisosRevisionMostrados, keyed by kind, active connection string and row id, so a
 * notice repeats only if its key differs. ResolverNumeroTrasFallaDeEnvio classifies the failure
 * and records the attempt, then hands off to snapshot resolution, save-only handling, background
 * review, ArbitrarRegla90 or number confirmation.
 */
using System;
using System.Drawing.Printing;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using FacturacionWindows.Formularios;
using FacturacionWindows.Models;
using FacturacionWindows.Repositories;
using FacturacionWindows.Services;
using FacturacionWindows.Utilidades;
using Gma.QrCodeNet.Encoding;
using Gma.QrCodeNet.Encoding.Windows.Render;
using Logica;
using Microsoft.Reporting.WinForms;
using Newtonsoft.Json;
using ClosedXML;

namespace FacturacionWindows
{
	public partial class IngresarFacturasVenta : FormBase
	{
		/// <summary>
		/// Reports one revision result. Duplicate sales are handled first and return early, so the
		/// switch below never sees them. Apart from the pause bookkeeping, every branch either logs
		/// once through AnotarAvisoUnaVez, shows a dialog once through MostrarAvisoUnaVez, or, for
		/// Promovido, shows a dialog on each call.
		/// </summary>
		private void InformarResultadoRevision(CandidatoRevisionBorrador objCandidato, ResultadoConfirmacionNumero objResultado)
		{
			// A result counts as consulted only when the last response was readable. Both the
			// no-exit marker and the pause below depend on this, so unanswered or unreadable
			// queries change neither.
			var se_consulto = objResultado.Consultado && objResultado.UltimaRespuesta != null
				&& objResultado.UltimaRespuesta.HuboRespuestaLegible;
			// Pre-AM025 candidates that end EnDuda, Libre or EnProceso are remembered by session
			// key in _borradoresSinSalidaEnLaSesion. Other outcomes, and non-consulted results,
			// add nothing.
			if (objCandidato.EsAnteriorAM025 && se_consulto
				&& (objResultado.Desenlace == DesenlaceNumero.EnDuda || objResultado.Desenlace == DesenlaceNumero.Libre || objResultado.Desenlace == DesenlaceNumero.EnProceso))
				_borradoresSinSalidaEnLaSesion.Add(ClaveDeSesion(objCandidato.Id));
			// A COPIA_EN_VUELO promotion is excluded from the pause, so such a draft stays
			// eligible for the next pass.
			var es_copia_en_vuelo = objResultado.Promocion != null && objResultado.Promocion.Motivo == "COPIA_EN_VUELO";
			// Un borrador en duda no se vuelve a consultar hasta que pase la pausa.
			if (!objCandidato.EsAnteriorAM025 && se_consulto && !es_copia_en_vuelo
				&& objResultado.Desenlace == DesenlaceNumero.EnDuda && objResultado.SegundosParaReutilizar == 0)
			{
				// A pause is set only when the result carries no reuse wait of its own
				// (SegundosParaReutilizar == 0). With a pause of 15 minutes, a result at 10:00
				// stores 10:15, and the log shows "10:15". Re-pausing the same draft overwrites
				// the earlier time.
				var dtPausaHasta = DateTime.Now.AddMinutes(MINUTOS_PAUSA_EN_DUDA);
				_enDudaPausadosHasta[ClaveDeSesion(objCandidato.Id)] = dtPausaHasta;
				LogBradavel.Escribir("INFO", "Revisión de borradores: el borrador Id " + objCandidato.Id + " (" + objResultado.Documento + ") quedó en duda (" + DiagnosticoReserva.Sanear(objResultado.Motivo) + "); no se vuelve a consultar hasta las " + dtPausaHasta.ToString("HH:mm", CultureInfo.InvariantCulture));
			}
			// La referencia es el dueño si lo hay; si no, el propio borrador.
			string strNumero;
			int intIdReferencia;
			DateTime dtFechaReferencia;
			strNumero = objResultado.IdDueno != null ? objResultado.NumeroBorradorDueno : objResultado.NumeroBorrador;
			// The ?? picks the same source as the two conditionals around it, so number, id and
			// date always describe the same row.
			intIdReferencia = objResultado.IdDueno ?? objResultado.IdBorrador;
			dtFechaReferencia = objResultado.IdDueno != null ? objResultado.FechaDueno : objResultado.FechaBorrador;
			// A duplicate sale is always logged at ERROR and keyed by the reference id. The extra
			// notices use the draft's own id, so one duplicate can produce up to three log entries
			// plus a voucher notice.
			if (objResultado.VentaDuplicada)
			{
				AnotarAvisoUnaVez("duplicada", intIdReferencia, "Venta duplicada", TextosConfirmacionNumero.RevisionVentaDuplicada(strNumero, intIdReferencia, dtFechaReferencia, objResultado.Documento), objResultado.DetalleTecnico(), "ERROR");
				// The conflict notice is added only when the owner is a different row. An owner
				// equal to the draft itself adds nothing beyond the duplicate entry.
				if (objResultado.Desenlace == DesenlaceNumero.Ocupado && objResultado.IdDueno != null && objResultado.IdDueno.Value != objResultado.IdBorrador)
					AnotarAvisoUnaVez("ocupado", objResultado, "Número en conflicto", TextosConfirmacionNumero.RevisionOcupado(objResultado.NumeroBorrador, objResultado.IdBorrador, objResultado.FechaBorrador, objResultado.Documento));
				if (objResultado.Desenlace == DesenlaceNumero.CopiaDescartada)
				{
					AnotarAvisoUnaVez("copiadescartada", objResultado, "Venta ya facturada", TextosConfirmacionNumero.RevisionCopiaDescartada(objResultado.NumeroBorrador, objResultado.IdBorrador, objResultado.FechaBorrador, objResultado.NumeroFactura, objResultado.FilaEsRaiz));
					// AnotarAvisoPosterior does nothing when DeVales yields null, so vouchers are
					// only mentioned when there is an aviso to log.
					AnotarAvisoPosterior("vales", objResultado.IdBorrador, AvisoPosterior.DeVales(objResultado.ValesPorRestituir, objResultado.DetalleTecnico()));
				}
				return;
			}
			switch (objResultado.Desenlace)
			{
				// Promovido is the one outcome shown directly with FrmMensaje on every call,
				// without the one-time key.
				case DesenlaceNumero.Promovido:
					// estaba_descartada and the owner text only matter when another row owned the
					// number; otherwise the shorter RevisionPromovido text is used with the
					// draft's own id.
					var estaba_descartada = objResultado.Promocion != null && objResultado.Promocion.CopiasDescartadas.Contains(objResultado.IdBorrador);
					var hubo_dueno = objResultado.IdDueno != null && objResultado.IdDueno.Value != objResultado.IdBorrador;
					string strRevision = hubo_dueno
						? TextosConfirmacionNumero.RevisionDuenoPromovido(strNumero, intIdReferencia, dtFechaReferencia, objResultado.NumeroFactura, PromocionBorradorService.ResumenFactura(intIdReferencia, objResultado.NumeroFactura), objResultado.NumeroBorrador, objResultado.IdBorrador, objResultado.FechaBorrador, estaba_descartada, objResultado.FilaOcupada)
						: TextosConfirmacionNumero.RevisionPromovido(objResultado.NumeroBorrador, objResultado.IdBorrador, objResultado.FechaBorrador, objResultado.NumeroFactura, PromocionBorradorService.ResumenFactura(objResultado.IdBorrador, objResultado.NumeroFactura));
					// Any promotion warning turns the dialog into a warning and appends the
					// request to send a photo to support.
					var hubo_advertencias = objResultado.Promocion != null && objResultado.Promocion.Advertencias.Count > 0;
					if (hubo_advertencias)
						strRevision += "\n\nLa factura quedó registrada, pero no se pudo completar todo el proceso. Envíe una foto de este mensaje a soporte.";
					FrmMensaje.Mostrar(this, MensajeConfig.Crear()
						.ConTitulo("Borrador recuperado")
						.ConMensaje(strRevision)
						.ConTipo(hubo_advertencias ? TipoMensaje.Advertencia : TipoMensaje.Informacion)
						.ConDetalleTecnico(objResultado.DetalleTecnico())
						.MostrandoDetalleTecnico()
						.ConAnchoMaximo(700));
					// Voucher notices here come from the promotion itself, so a Promovido result
					// without Promocion logs none.
					if (objResultado.Promocion != null)
						AnotarAvisoPosterior("vales", objResultado.IdBorrador, AvisoPosterior.DeVales(objResultado.Promocion.ValesPorRestituir, objResultado.DetalleTecnico()));
					return;
				case DesenlaceNumero.CopiaDescartada:
					AnotarAvisoUnaVez("copiadescartada", objResultado, "Venta ya facturada", TextosConfirmacionNumero.RevisionCopiaDescartada(objResultado.NumeroBorrador, objResultado.IdBorrador, objResultado.FechaBorrador, objResultado.NumeroFactura, objResultado.FilaEsRaiz));
					AnotarAvisoPosterior("vales", objResultado.IdBorrador, AvisoPosterior.DeVales(objResultado.ValesPorRestituir, objResultado.DetalleTecnico()));
					return;
				case DesenlaceNumero.Libre:
					// Only the line under this if depends on it. The rejection check below runs
					// independently, so both notices can be logged for one result.
					if (objResultado.LibreRetiradoPorRechazos)
					AnotarAvisoUnaVez("rechazos", objResultado, "Número rechazado por la DIAN", TextosConfirmacionNumero.AvisoLibreRetiradoPorRechazos(objResultado.Documento));
					if (objResultado.Clase == ClaseFallaEnvio.EnProceso && objResultado.UltimaRespuesta != null && objResultado.UltimaRespuesta.Estado == EstadoLogs.RechazadoPropio)
					{
						var strRechazoEnValidacion = TextosConfirmacionNumero.RevisionRechazadoTrasValidacion(objResultado.NumeroBorrador, objResultado.IdBorrador, objResultado.FechaBorrador, objResultado.Documento);
						// An annulled draft gets no notice, but the WARN line is still written,
						// and its text records which case applied.
						var blVisible = !objCandidato.Anulado;
						if (blVisible) AnotarAvisoUnaVez("rechazadoenvalidacion", objResultado, "Documento rechazado por la DIAN", strRechazoEnValidacion, "ERROR");
						LogBradavel.Escribir("WARN", "Revisión de borradores: el borrador Id " + objCandidato.Id + " (" + objResultado.Documento + ") estaba en validación y la DIAN lo rechazó: el número quedó libre; " + (blVisible ? "aviso solo en bradavel.log (venta sin facturar)" : "sin aviso (borrador anulado)"));
					}
					return;
				case DesenlaceNumero.Ocupado:
					// A number accepted for an annulled draft is keyed by the reference id under
					// "anulado". The text depends on whether an owner row exists. Every other
					// Ocupado result is keyed by the draft id under "ocupado".
					if (objResultado.AceptadoDeBorradorAnulado)
					AnotarAvisoUnaVez("anulado", intIdReferencia, "Venta duplicada", objResultado.IdDueno != null ? TextosConfirmacionNumero.AceptadoDeBorradorAnulado(objResultado.Documento, strNumero, intIdReferencia, dtFechaReferencia) : TextosConfirmacionNumero.F12AceptadoDeBorradorAnulado(objResultado), objResultado.DetalleTecnico(), "ERROR");
					else AnotarAvisoUnaVez("ocupado", objResultado, "Número en conflicto", objResultado.OcupadoSinConcluir ? TextosConfirmacionNumero.RevisionOcupadoSinConcluir(objResultado.NumeroBorrador, objResultado.IdBorrador, objResultado.FechaBorrador, objResultado.Documento) : TextosConfirmacionNumero.RevisionOcupado(objResultado.NumeroBorrador, objResultado.IdBorrador, objResultado.FechaBorrador, objResultado.Documento));
					return;
				case DesenlaceNumero.EnDuda:
					// The chain is first-match: annulled with owner, then LIBRE_EN_USO,
					// COPIA_PENDIENTE, the three unregistered motives, and finally a plain pending
					// response with no promotion once MINUTOS_AVISO_CIERRE_F minutes have passed.
					// Any other EnDuda result is silent. The pending text receives
					// MinutosDesdeInserto divided by MINUTOS_PAUSA_EN_DUDA.
					if (objResultado.AceptadoDeBorradorAnulado && objResultado.IdDueno != null)
						AnotarAvisoUnaVez("anulado", intIdReferencia, "Venta duplicada", TextosConfirmacionNumero.AceptadoDeBorradorAnulado(objResultado.Documento, strNumero, intIdReferencia, dtFechaReferencia), objResultado.DetalleTecnico(), "ERROR");
					else if (objResultado.Promocion != null && objResultado.Promocion.Motivo == "LIBRE_EN_USO")
						AnotarAvisoUnaVez("enuso", intIdReferencia, "Número tomado por otra venta", TextosConfirmacionNumero.RevisionLibreEnUso(strNumero, intIdReferencia, dtFechaReferencia, objResultado.Documento), objResultado.DetalleTecnico());
					else if (objResultado.Promocion != null && objResultado.Promocion.Motivo == "COPIA_PENDIENTE")
						MostrarAvisoUnaVez("copiapendiente", intIdReferencia, "Venta duplicada", TextosConfirmacionNumero.RevisionCopiaPendiente(strNumero, intIdReferencia, dtFechaReferencia, objResultado.Documento), objResultado.DetalleTecnico());
					else if (objResultado.Promocion != null
						&& (objResultado.Promocion.Motivo == "NUMERO_CON_FILA" || objResultado.Promocion.Motivo == "CUFE_EN_OTRA_FILA" || objResultado.Promocion.Motivo == "SIN_NUMERACION"))
					{
						// NUMERO_CON_FILA gets the "taken by another sale" title;
						// CUFE_EN_OTRA_FILA and SIN_NUMERACION get the "accepted without
						// registering" title. A WARN line follows on each call, even when the
						// keyed entry was already logged.
						AnotarAvisoUnaVez("sinregistrar", intIdReferencia, objResultado.Promocion.Motivo == "NUMERO_CON_FILA" ? "Número tomado por otra venta" : "Documento aceptado sin registrar", TextosConfirmacionNumero.RevisionSinRegistrar(strNumero, intIdReferencia, dtFechaReferencia, objResultado.Documento, TextosConfirmacionNumero.MotivoPromocionEnPalabras(objResultado.Promocion.Motivo), objResultado.Promocion.Motivo), objResultado.DetalleTecnico());
						LogBradavel.Escribir("WARN", "Revisión de borradores: la DIAN tiene aceptado " + objResultado.Documento + " del borrador Id " + intIdReferencia + " y Bradavel no puede registrarlo por su cuenta (" + objResultado.Promocion.Motivo + "); aviso solo en bradavel.log");
					}
					else if (objResultado.Promocion == null && objResultado.UltimaRespuesta != null && objResultado.UltimaRespuesta.Estado == EstadoLogs.Pendiente
						&& objResultado.MinutosDesdeInserto >= MINUTOS_AVISO_CIERRE_F)
						AnotarAvisoUnaVez("pendiente", objResultado, "Envío pendiente en la DIAN", TextosConfirmacionNumero.RevisionPendiente(objResultado.NumeroBorrador, objResultado.IdBorrador, objResultado.FechaBorrador, objResultado.MinutosDesdeInserto / MINUTOS_PAUSA_EN_DUDA, objResultado.Documento));
					return;
				case DesenlaceNumero.EnProceso:
					// Documents still in validation are logged only after MINUTOS_AVISO_CIERRE_F
					// minutes since insertion. Earlier results return silently and can be logged
					// on a later pass.
					if (objResultado.MinutosDesdeInserto >= MINUTOS_AVISO_CIERRE_F)
						AnotarAvisoUnaVez("enproceso", objResultado, "Documento en validación en la DIAN", TextosConfirmacionNumero.RevisionEnProceso(objResultado.NumeroBorrador, objResultado.IdBorrador, objResultado.FechaBorrador, objResultado.MinutosDesdeInserto / MINUTOS_PAUSA_EN_DUDA, objResultado.Documento));
					return;
			}
		}

		/// <summary>
		/// Shorthand for a warning dialog with no width limit.
		/// </summary>
		private void MostrarAvisoUnaVez(string strTipo, int intIdClave, string strTitulo, string strMensaje, string strDetalleTecnico)
		{
			MostrarAvisoUnaVez(strTipo, intIdClave, strTitulo, strMensaje, strDetalleTecnico, TipoMensaje.Advertencia);
		}

		private void MostrarAvisoUnaVez(string strTipo, int intIdClave, string strTitulo, string strMensaje, string strDetalleTecnico, TipoMensaje enuTipo, int? intAnchoMaximo = null)
		{
			// La conexión va en la clave: los Ids de borrador se repiten entre bases.
			var strClave = strTipo + "|" + Datos.Conexion.ConnectionStringActivo + "|" + intIdClave.ToString(CultureInfo.InvariantCulture);
			// When Add returns false the key is already present, so the dialog is skipped. The key
			// stays in the set, so a dismissed notice is not shown again.
			if (!_avisosRevisionMostrados.Add(strClave)) return;
			MensajeConfig objMensaje = MensajeConfig.Crear()
				.ConTitulo(strTitulo)
				.ConMensaje(strMensaje)
				.ConTipo(enuTipo)
				.ConDetalleTecnico(strDetalleTecnico)
				.MostrandoDetalleTecnico();
			// Without a width, MensajeConfig keeps whatever width it already has.
			if (intAnchoMaximo != null) objMensaje = objMensaje.ConAnchoMaximo(intAnchoMaximo.Value);
			FrmMensaje.Mostrar(this, objMensaje);
		}

		/// <summary>
		/// Keys by the draft's own id (IdBorrador), never the owner's. Use the int overload when
		/// the notice must follow the reference row.
		/// </summary>
		private static void AnotarAvisoUnaVez(string strTipo, ResultadoConfirmacionNumero objResultado, string strTitulo, string strMensaje, string strNivel = "WARN")
		{
			AnotarAvisoUnaVez(strTipo, objResultado.IdBorrador, strTitulo, strMensaje, objResultado.DetalleTecnico(), strNivel);
		}

		private static void AnotarAvisoUnaVez(string strTipo, int intIdClave, string strTitulo, string strMensaje, string strDetalleTecnico, string strNivel = "WARN")
		{
			// The "log|" prefix keeps log keys apart from dialog keys in the shared set. Showing a
			// dialog therefore does not stop the same kind and id from being logged, and the
			// reverse holds too. Message and detail both pass through DiagnosticoReserva.Sanear
			// before writing.
			var strClave = "log|" + strTipo + "|" + Datos.Conexion.ConnectionStringActivo + "|" + intIdClave.ToString(CultureInfo.InvariantCulture);
			if (!_avisosRevisionMostrados.Add(strClave)) return;
			LogBradavel.Escribir(strNivel, "Revisión de borradores, aviso sin mostrar (" + strTitulo + "): " + DiagnosticoReserva.Sanear(strMensaje) + " | Detalle técnico: " + DiagnosticoReserva.Sanear(strDetalleTecnico));
		}

		/// <summary>
		/// A null aviso is ignored.
		/// </summary>
		private static void AnotarAvisoPosterior(string strTipo, int intIdClave, AvisoPosterior objAviso)
		{
			if (objAviso != null)
				AnotarAvisoUnaVez(strTipo, intIdClave, objAviso.Titulo, objAviso.Mensaje, objAviso.DetalleTecnico);
		}

		/// <summary>
		/// The whole title and message go into the kind, so different messages for the same
		/// candidate are each logged once. Only the "Venta duplicada" title is logged at ERROR.
		/// </summary>
		private void MostrarAvisoDelArbitroEnRevision(int intIdCandidato, AvisoPosterior objAviso)
		{
			if (objAviso == null) return;
			// Notices marked for revision are shown through MostrarAvisoPosterior, which does not
			// go through the one-time set used here.
			if (objAviso.SeMuestraEnRevision)
				MostrarAvisoPosterior(this, objAviso);
			else
				AnotarAvisoUnaVez("arbitro|" + objAviso.Titulo + "|" + objAviso.Mensaje, intIdCandidato, objAviso.Titulo, objAviso.Mensaje, objAviso.DetalleTecnico, objAviso.Titulo == "Venta duplicada" ? "ERROR" : "WARN");
		}

		/// <summary>
		/// For each draft the repository reports as closed as a different sale past
		/// MINUTOS_AVISO_CIERRE_F, logs one "cierreF" entry keyed by draft id, so repeated calls
		/// add nothing for drafts already logged.
		/// </summary>
		private void AvisarBorradoresCerradosPorOtraVenta(SqlServerFacturaVentaBorradorRepository objRepositorio, int intIdResolucionBorrador)
		{
			foreach (var objBorrador in objRepositorio.ObtenerBorradoresCerradosComoVentaDistinta(intIdResolucionBorrador, MINUTOS_AVISO_CIERRE_F))
			{
				// With Prefijo "FE" and NumeroReservado 120 the reference is "FE120". Without a
				// reserved number a fixed phrase is used.
				var strReferencia = objBorrador.NumeroReservado.HasValue
					? objBorrador.Prefijo + objBorrador.NumeroReservado.Value.ToString(CultureInfo.InvariantCulture)
					: "de su intento anterior";
				AnotarAvisoUnaVez("cierreF", objBorrador.Id, "Número tomado por otra venta", TextosConfirmacionNumero.RevisionNumeroDeOtraVenta(objBorrador.Numero, objBorrador.Id, objBorrador.FechaInserto, strReferencia), TextosConfirmacionNumero.LineaIdFila(objBorrador.Id) + Environment.NewLine + objBorrador.Diagnostico);
			}
		}

		/// <summary>
		/// Assumes objPromocion is not null. Its warnings, one per line, become the technical
		/// detail under the support request.
		/// </summary>
		private void MostrarAdvertenciasDePromocion(string strMensaje, ResultadoPromocionBorrador objPromocion)
		{
			FrmMensaje.Mostrar(this, MensajeConfig.Crear()
				.ConTitulo("Borrador recuperado")
				.ConMensaje(strMensaje + "\n\nLa factura quedó registrada, pero no se pudo completar todo el proceso. Envíe una foto de este mensaje a soporte.")
				.ComoAdvertencia()
				.ConDetalleTecnico(string.Join(Environment.NewLine, objPromocion.Advertencias))
				.MostrandoDetalleTecnico());
		}

		/// <summary>
		/// Returns true only when a resolution was read and it differs from Borrador. A missing
		/// row, a null resolution or any exception all give false.
		/// </summary>
		private bool FilaYaPromovidaPorOtraTerminal(int intIdFactura)
		{
			try
			{
				var repoVerificacion = new SqlServerFacturaVentaBorradorRepository(null, null, null, null);
				var intResolucion = repoVerificacion.ObtenerIdResolucionActual(intIdFactura);
				return intResolucion != null && intResolucion.Value != Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador);
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Defaults run the other way from FilaYaPromovidaPorOtraTerminal: a blank UUID or a failed
		/// lookup reports true, the same as finding another row.
		/// </summary>
		private bool CufeRegistradoEnOtraFila(string strUuid, int intIdFactura)
		{
			if (string.IsNullOrWhiteSpace(strUuid)) return true;
			try
			{
				var repoVerificacion = new SqlServerFacturaVentaBorradorRepository(null, null, null, null);
				return repoVerificacion.ExisteOtraFilaConUuid(strUuid, intIdFactura);
			}
			catch (Exception)
			{
				return true;
			}
		}

		/// <summary>
		/// Step order matters. The failure is classified and the attempt written before any
		/// decision. A changed row then wins over save-only mode, which wins over background
		/// review, ArbitrarRegla90 and confirmation.
		/// </summary>
		private ResultadoErrorSoenac ResolverNumeroTrasFallaDeEnvio(int intIdFactura, string strPrefijo, string strNumero, RespuestaSoenacModel objRespuesta, ResultadoErrorSoenac objErrorEnvio)
		{
			var strDocumentoBorrador = strPrefijo + strNumero;
			var enuFalla = ClaseFallaEnvio.Desconocida;
			try
			{
				// enuFalla is declared outside the try, so if a later step throws, the catch still
				// sees whatever class was assigned.
				enuFalla = ClasesFallaEnvio.ClasificarRespuesta(objRespuesta, strDocumentoBorrador);
				var intCodigoHttp = objRespuesta == null ? 0 : objRespuesta.CodigoHttp;

				// A null response is recorded as HTTP code 0 with an empty WebException state and
				// no body.
				var intIdIntento = EscribirFallaDeEnvio(intIdFactura, strDocumentoBorrador, enuFalla, intCodigoHttp, objRespuesta == null ? "" : objRespuesta.EstadoWebException, PrimerTextoDeError(objRespuesta, objErrorEnvio, enuFalla, intCodigoHttp), objRespuesta == null ? null : objRespuesta.CuerpoRespuesta);
				var strDiagnostico = DiagnosticoTipado(objRespuesta, enuFalla);

				// An attempt id of 0 routes to ResolverFilaQueYaCambio with the send detail and
				// diagnostic separated by a blank line. A null result falls through to the normal
				// path.
				if (intIdIntento == 0)
				{
					var objDesenlaceFoto = ResolverFilaQueYaCambio(intIdFactura, strDocumentoBorrador, (objErrorEnvio == null ? "" : objErrorEnvio.DetalleTecnico) + (string.IsNullOrEmpty(strDiagnostico) ? "" : Environment.NewLine + Environment.NewLine + strDiagnostico));
					if (objDesenlaceFoto != null) return objDesenlaceFoto;
				}

				// Save-only mode ends here for every remaining class. The CufeDuplicado flag is
				// passed on to the result.
				if (_soloGuardarSinEnviar) return ResultadoSoloGuardarSinPendiente(intIdFactura, strDocumentoBorrador, objErrorEnvio, strDiagnostico, null, enuFalla == ClaseFallaEnvio.CufeDuplicado);

				// Background review needs attempt id 1, an independent sale already sent, a class
				// needing background consultation, and no server rejection. Failing any of these
				// leads on to the checks below.
				if (intIdIntento == 1 && VentaIndependienteEnviada && RequiereConsultaEnSegundoPlano(enuFalla) && !ClasesFallaEnvio.EsRechazoDelServidor(enuFalla, intCodigoHttp))
				{
					// The provider is paused only for timeouts, origin 5xx, or an edge block with
					// no code or a code of 500 and above. An edge block with 403 that reaches this
					// branch goes to review without a pause.
					if (enuFalla == ClaseFallaEnvio.Timeout || enuFalla == ClaseFallaEnvio.TimeoutPasarela || enuFalla == ClaseFallaEnvio.Origen5xx
						|| (enuFalla == ClaseFallaEnvio.BloqueoBorde && (intCodigoHttp == 0 || intCodigoHttp >= 500)))
						_validacionNumeroActual.PausarProveedor();
					return DejarEnvioEnRevision(enuFalla, strDocumentoBorrador);
				}

				// NumeroYaProcesado is arbitrated separately; every other class is confirmed
				// against the number.
				if (enuFalla == ClaseFallaEnvio.NumeroYaProcesado)
					return ArbitrarRegla90(intIdFactura, strPrefijo, strNumero, objRespuesta, objErrorEnvio, strDiagnostico);
				return ConfirmarNumeroTrasFalla(intIdFactura, enuFalla, intCodigoHttp, objErrorEnvio, strDiagnostico, null, strDocumentoBorrador);
			}
			catch (Exception ex)
			{
				LogBradavel.Escribir("ERROR", "F12: no se pudo resolver el número de la factura Id " + intIdFactura
					+ " (" + strDocumentoBorrador + ") tras la falla del envío: " + ex);
				// In save-only mode the exception text takes the place of the diagnostic.
				if (_soloGuardarSinEnviar) return ResultadoSoloGuardarSinPendiente(intIdFactura, strDocumentoBorrador, objErrorEnvio, ex.ToString(), null, enuFalla == ClaseFallaEnvio.CufeDuplicado);
				// An EnProceso classification still yields the informative result, with the row
				// line, send detail and exception text as detail.
				if (enuFalla == ClaseFallaEnvio.EnProceso)
					return ResultadoInformativoEnProceso(intIdFactura, strDocumentoBorrador, TextosConfirmacionNumero.LineaIdFila(intIdFactura) + Environment.NewLine + (objErrorEnvio == null ? "" : objErrorEnvio.DetalleTecnico) + Environment.NewLine + Environment.NewLine + ex.ToString());
				// Any other class returns the original send error unchanged.
				return objErrorEnvio;
			}
		}

		/// <summary>
		/// Builds an informative EnProceso result instead of an error, for use after an exception
		/// during resolution.
		/// </summary>
		private ResultadoErrorSoenac ResultadoInformativoEnProceso(int intIdFactura, string strDocumento, string strDetalle)
		{
			var objOcupado = new ResultadoConfirmacionNumero { IdBorrador = intIdFactura, Documento = strDocumento, Clase = ClaseFallaEnvio.EnProceso, Desenlace = DesenlaceNumero.EnProceso };
			try
			{
				// Number and date are filled only when the reservation can be read. A failed read
				// is logged, and the message is built without them.
				var objReserva = new SqlServerFacturaVentaBorradorRepository(null, null, null, null).ObtenerEstadoReserva(intIdFactura);
				if (objReserva != null) { objOcupado.NumeroBorrador = objReserva.Numero; objOcupado.FechaBorrador = objReserva.FechaInserto; }
			}
			catch (Exception ex) { LogBradavel.Escribir("WARN", "F12: no se pudo leer el borrador Id " + intIdFactura + " para el mensaje del 98: " + ex.Message); }
			// The text is built from the partial result, so it has a number and date only when the
			// reservation read succeeded.
			var objRespuesta = ResultadoErrorSoenac.Error(TextosConfirmacionNumero.F12EnProceso(objOcupado), strDetalle, false);
			objRespuesta.Titulo = "Documento en validación en la DIAN";
			objRespuesta.EsInformativo = true;
			objRespuesta.Desenlace = DesenlaceNumero.EnProceso;
			return objRespuesta;
		}
	}
}
