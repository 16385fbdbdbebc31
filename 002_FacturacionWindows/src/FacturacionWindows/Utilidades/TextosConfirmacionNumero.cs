/*
 * Builds the Spanish titles and messages that the electronic invoicing screens show while a
 * document number is checked with the DIAN, resent, emailed to the customer, recovered from a
 * draft or reviewed for numbering gaps. Constants hold fixed titles and sentence pieces. Some
 * pieces start with a blank line so they can be appended as a new paragraph, and others are
 * lowercase fragments that finish a sentence the caller begins. The methods take a failure
 * category, a send-failure class or a log state, often with an HTTP code, and use a switch to pick
 * a cause sentence. They then join that cause with a recovery instruction and, where needed, a
 * request to send support a photo. Shared helpers keep the HTTP suffix and the server-unavailable
 * wording the same across messages, and draft names are built from a number and a timestamp
 * formatted for es-CO.
 */
using System;
using System.Globalization;
using FacturacionWindows.Models;

namespace FacturacionWindows.Utilidades
{
    /// <summary>
    /// Textos centralizados de los avisos y diálogos del flujo de confirmación de numeración.
    /// Redacción para lector no técnico: sin nombres internos ni jerga técnica.
    /// </summary>
    public static partial class TextosConfirmacionNumero
    {
        public const string TITULO = "Revisando el estado del documento";
        public const string TITULO_CONSULTA_PREVIA = "Verificando el número electrónico";
        public const string TITULO_CORREO_CLIENTE = "Enviando correo al cliente";
        public const string TITULO_CORREO_NO_ENVIADO = "Correo al cliente no enviado";
        public const string TITULO_DOCUMENTO_ACEPTADO_CON_NOVEDADES = "Documento aceptado con novedades";
        public const string TITULO_F12_LIBRE = "Revisión del número electrónico";
        public const string TITULO_F12_EN_DUDA = "Envío sin confirmar";
        public const string TITULO_F12_OCUPADO = "Número en conflicto en la DIAN";
        public const string TITULO_F12_VENTA_YA_FACTURADA = "Venta ya facturada";
        public const string TITULO_F12_VENTA_YA_GUARDADA = "Venta ya guardada";
        public const string TITULO_F12_VENTA_DUPLICADA = "Venta duplicada";
        public const string TITULO_F12_VENTA_EN_OTRA_CAJA = "Venta en registro en otra caja";
        public const string TITULO_F12_SOLO_GUARDAR_SIN_PENDIENTE = "Documento no quedó pendiente de envío";
        public const string TITULO_F12_NUMERACION_AGOTADA = "Numeración agotada";
        public const string TITULO_F12_NUMERACION_SIN_CONFIGURAR = "Numeración sin configurar";
        public const string TITULO_EN_PROCESO = "Documento en validación en la DIAN";
        /// <summary>
        /// The 48 hours written here match the limit that CierreSoporteEnValidacion passes to
        /// CierreSoportePorPlazo, so changing one without the other makes the two messages
        /// disagree.
        /// </summary>
        public const string FRASE_SOPORTE_EN_PROCESO =
            "Si pasa de 48 horas sin cambiar, contacte a soporte.";

        /// <summary>
        /// Starts with a blank line so it is appended to an existing message as its own paragraph.
        /// COLA_NO_GUARDADA is built the same way.
        /// </summary>
        public const string FRASE_F12_PROMOVIDO =
            "\n\nLa DIAN sí había recibido el documento aunque la respuesta del envío se perdió.";

        /// <summary>
        /// This text and the other FRASE_LIBRE_ texts start in lowercase with a verb: they finish a
        /// sentence whose subject, the freed number, is written by the caller.
        /// FraseLibreNumeracionNoVigente builds the same kind of fragment for an exhausted or
        /// expired numbering.
        /// </summary>
        public const string FRASE_LIBRE_VENTA_POSTERIOR =
            "quedó libre y se usará en una venta posterior";

        public const string FRASE_LIBRE_NUMERACION_INACTIVA =
            "quedó libre en su numeración, que está inactiva; solo se usará si esa numeración se vuelve a activar";

        private const string FRASE_NUMERO_RETENIDO_POR_EL_CONTADOR =
            "todavía no se puede volver a usar: el próximo número de esa numeración se cambió a uno menor en Gestión de Numeraciones";

        public const string FRASE_LIBRE_NUMERACION_NO_EXISTE =
            "quedó libre en una numeración que ya no existe en Bradavel; ninguna venta lo usará";

        public const string FRASE_LIBRE_SOBRE_EL_CONTADOR =
            "quedó libre y lo usará una venta cuando el contador de su numeración llegue a ese número";

        /// <summary>
        /// Has no final period because each caller appends an optional HTTP suffix and then its own
        /// punctuation. For example, with HTTP 503 the result is "...en este momento (HTTP 503). No
        /// es un problema de su internet."
        /// </summary>
        private const string FRASE_SERVIDOR_NO_DISPONIBLE =
            "El servidor de facturación electrónica no está disponible en este momento";

        /// <summary>
        /// Gives the shortcuts for saving without sending (Ctrl+F12) and for sending later (F6), so
        /// the cashier can keep selling while the server cannot be reached.
        /// </summary>
        public const string FRASE_SOLO_GUARDAR_PROXIMAS_VENTAS =
            "Mientras no haya comunicación con el servidor de facturación, " +
            "puede guardar las próximas ventas con Solo Guardar (Ctrl+F12) y enviarlas después a la DIAN con F6.";

        /// <summary>
        /// Appended last by F12SinComunicacionAntesDeGuardar on its generic and no-connection
        /// paths, telling the user the invoice is still on screen and no number was consumed. The
        /// Rechazo path writes the same sentence inside its own closing, followed by the support
        /// request.
        /// </summary>
        public const string COLA_NO_GUARDADA =
            "\n\nLa factura no se guardó y no se consumió numeración: sigue en pantalla.";

        public const string TITULO_REVISION = "Revisando envíos anteriores";
        public const string TITULO_BORRADOR_RECUPERADO = "Borrador recuperado";
        public const int ANCHO_BORRADOR_RECUPERADO = 700;
        public const string TITULO_NUMERO_EN_CONFLICTO = "Número en conflicto";
        public const string TITULO_NUMERO_DE_OTRA_VENTA = "Número tomado por otra venta";
        public const string TITULO_ACEPTADO_SIN_REGISTRAR = "Documento aceptado sin registrar";
        public const string TITULO_VENTA_DUPLICADA = "Venta duplicada";
        public const string TITULO_ENVIO_PENDIENTE = "Envío pendiente en la DIAN";
        public const string TITULO_LIBRE_RETIRADO = "Número rechazado por la DIAN";
        public const string TITULO_RECHAZADO_EN_VALIDACION = "Documento rechazado por la DIAN";
        public const string TITULO_NC_RECHAZADA = "Nota Crédito Rechazada por la DIAN";
        public const string TITULO_NC_NO_ENVIADA = "Nota Crédito no enviada a la DIAN";
        public const string TITULO_NC_SIN_CONFIRMAR = "Nota Crédito sin confirmar en la DIAN";
        public const string TITULO_DS_SIN_CONFIRMAR = "Documento Soporte sin confirmar en la DIAN";
        public const string TITULO_REINTENTO_SIN_RESPUESTA = "Sin respuesta del servidor";
        public const string TITULO_REINTENTO_SIN_CONEXION = "Sin conexión con el servidor";
        public const string TITULO_REINTENTO_DIAN_LENTA = "La DIAN no confirmó";
        public const string TITULO_F8 = "Reutilizar";

        /// <summary>
        /// Used by CorreoNoEnviado when the server answers 401 or 403. Other messages spell out the
        /// same sentence inline.
        /// </summary>
        internal const string FRASE_FOTO_A_SOPORTE = "Envíe una foto de este mensaje a soporte.";

        public const string F8FamiliaSinRevisar =
            "No se pudo revisar si otro intento de esta misma venta ya está en la DIAN, " +
            "así que no se abrió la copia. Intente de nuevo; si el error se repite, envíe una foto de este mensaje a soporte.";

        public const string F8DocumentoCambio =
            "El documento cambió mientras se revisaba, así que no se abrió la copia. Actualice la búsqueda e intente de nuevo.";

        public const string TITULO_F12_VENTA_PENDIENTE = "Venta pendiente de confirmar";

        public const string TITULO_VALES_COPIA = "Vales de la copia descartada";

        public const string TITULO_REENVIO_DIAN = "Enviando a la DIAN";

        public const string DETALLE_REENVIO_DIAN = "Esperando la respuesta de la DIAN (puede tardar unos minutos; no cierre Bradavel)";

        private const string TEXTO_SALIDA_NUMERACION_AGOTADA =
            "\n\nPara facturarla, en Buscar Facturas seleccione ese borrador, use F8 Reutilizar y elija otra numeración vigente antes de guardar. No la registre otra vez desde cero. Si no hay otra numeración vigente, un administrador debe registrar en Bradavel la nueva resolución de la DIAN.";

        public const string TITULO_F12_SIN_CONCLUIR = "Número sin confirmar en la DIAN";
        public const string TITULO_F9 = "Anular Documento";
        public const string F9DocumentoYaNoExiste = "El documento seleccionado ya no existe. Actualice la búsqueda.";

        public const string F9_DINERO_REVISAR =
            "El documento del intento anterior de esta venta quedó registrado en otra factura y hay " +
            "que revisar si es esta misma venta. No le devuelva dinero al cliente sin revisarlo " +
            "antes: seleccione el borrador y oprima F6 para ver el detalle.";

        public const string F9_DINERO_NO_FACTURADA =
            "Si el cliente pagó esta venta y no la va a facturar, devuélvale el dinero: " +
            "ese pago no quedó registrado en la caja.";

        private const string FRASE_F6_ANULADA_PODRIA_ESTAR_VIGENTE =
            "Aunque está anulada en Bradavel, la DIAN podría tenerla vigente.";

        public const string TITULO_F6 = "Enviar a DIAN";

        /// <summary>
        /// The three FRASE_F6_PENDIENTE_REINTENTAR texts differ only in when to press F6 again:
        /// when the connection returns, in a few minutes, or once support resolves the problem.
        /// </summary>
        public const string FRASE_F6_PENDIENTE_REINTENTAR =
            "La factura permanece PENDIENTE; cuando vuelva la conexión use F6 de nuevo: Bradavel " +
            "consultará primero si el documento ya quedó aceptado.";

        public const string FRASE_F6_PENDIENTE_REINTENTAR_SERVIDOR =
            "La factura permanece PENDIENTE; en unos minutos use F6 de nuevo: Bradavel " +
            "consultará primero si el documento ya quedó aceptado.";

        public const string FRASE_F6_PENDIENTE_REINTENTAR_SOPORTE =
            "La factura permanece PENDIENTE; cuando soporte lo resuelva, use F6 de nuevo: Bradavel " +
            "consultará primero si el documento ya quedó aceptado.";

        public const string FRASE_SOPORTE_SI_SE_REPITE_CON_ESTA_VENTA =
            "Si el error se repite con esta misma venta, envíe una foto de este mensaje a soporte.";

        public const string MensajeFaltaIdSoftwarePOSE =
            "Falta configurar el ID del software de documento equivalente POS en Parámetros del Sistema.\n\n" +
            "Un administrador debe registrarlo allí (Ctrl+Y) antes de enviar documentos POS electrónicos a la DIAN.";

        public const string F6BorradorAnuladoSinNumero =
            "Este borrador está anulado y no tiene un número electrónico por confirmar. No hay nada que enviar.";

        private const string FRASE_ANULADO_NO_SE_REGISTRA_AUNQUE_LO_ACEPTE =
            "Como el borrador está anulado, Bradavel no lo registrará como factura aunque la DIAN lo acepte.";

        public const string F6ErrorAlRevisarBorrador =
            "No se pudo terminar la revisión del borrador. No se envió nada a la DIAN. Actualice la búsqueda para ver su estado e intente de nuevo; si el error se repite, envíe una foto de este mensaje a soporte.";

        public const string TITULO_REVISION_HUECOS = "Revisando huecos de numeración";
        public const string TITULO_HUECO_NUMERACION = "Hueco de numeración";
        public const string TITULO_F7 = "Revisar huecos de numeración";
        public const string TITULO_F7_ANULAR_LIBRES = "Anular números libres";
        public const string TITULO_RESUMEN_F7 = "Revisión de huecos de numeración";
        public const string TITULO_REVISION_LIBRES = "Revisando números libres";
        public const string TITULO_RESUMEN_LIBRES = "Revisión de números libres";

        public const string F7SinSeleccion = "Seleccione primero una numeración en la lista.";
        public const string F7NumeracionNoDisponible =
            "La numeración seleccionada ya no está activa. Actualice la búsqueda e intente de nuevo.";
        public const string TITULO_F2 = "Modificar próximo número";
        public const string F2Cancelado =
            "Se canceló la consulta a la DIAN: el próximo número no se cambió y no se anuló ningún número.";
        public const string F2Falla =
            "Una falla inesperada detuvo el cambio del próximo número: no se cambió y no se anuló ningún número. Vuelva a intentarlo.";
        public const string F2NoConfirmadosRechazados =
            "El próximo número no se cambió y no se anuló ningún número.";

        public const string F2LibresCambiaron =
            "Mientras se revisaba, cambiaron los números libres de esta numeración: el próximo número no se cambió y no se anuló ningún número. Vuelva a intentarlo.";

        private const int PRESUPUESTO_RANGOS_PREGUNTA_F7 = 11;
        private const int PRESUPUESTO_RANGOS_PREGUNTA_LIBRES_F7 = 30;
        private const int PRESUPUESTO_RANGOS_RESUMEN_F7 = 24;
        private const int PRESUPUESTO_RANGOS_RESUMEN_LIBRES_F7 = 8;
        private const int MAXIMO_LINEAS_LIBRES_EN_DIAN = 2;
        private const int MAXIMO_LINEAS_LIBRES_EN_DIAN_CON_MAS_LISTAS = 1;
        private const int PESO_MAXIMO_CUERPO_F2_CON_LIBRE = 5;

        /// <summary>
        /// Used only to format a draft's date and time in NombrarBorrador and DiaDelBorrador. HTTP
        /// codes elsewhere are written with the invariant culture, so they do not depend on the
        /// machine's regional settings.
        /// </summary>
        private static readonly CultureInfo CulturaCO = new CultureInfo("es-CO");

        public static string MensajeConsulta(string documento)
        {
            // The document number is inserted as given, without trimming or a null check.
            return "Buscando el documento " + documento + " en los registros de facturación...";
        }

        public static string MensajeConsultaPrevia(string documento)
        {
            return "Revisando el número " + documento + " antes de guardar la venta...";
        }

        /// <summary>
        /// With a blank or null draft number this returns the short form. Otherwise the draft
        /// number is trimmed and named as the source of the recovered document.
        /// </summary>
        public static string MensajeCorreoCliente(string documento, string borrador = null)
        {
            if (string.IsNullOrWhiteSpace(borrador))
                return "Enviando el documento " + documento + " al correo del cliente...";

            return "Enviando al correo del cliente el documento " + documento +
                ", recuperado del borrador " + borrador.Trim() + "...";
        }

        public static string PdfNoGeneradoDeRecuperada(string documento, string borrador)
        {
            // A null draft number becomes an empty string before trimming, so the sentence still
            // builds, just with nothing after "borrador". The text stresses that the sale is
            // already invoiced so the cashier does not register it again.
            return "El documento " + documento + ", recuperado del borrador " + (borrador ?? "").Trim() +
                ", quedó aceptado por la DIAN, pero no se pudo generar su PDF. La venta está facturada: no la registre de nuevo. Si el error se repite, envíe una foto de este mensaje a soporte.";
        }

        public static string CorreoNoEnviado(string documento, string borrador,
            CategoriaFallaServidor categoria, int codigoHttp, string email, bool enBuscarFacturas)
        {
            string encabezado = string.IsNullOrWhiteSpace(borrador)
                ? "El documento " + documento + " quedó aceptado por la DIAN y la venta está facturada, pero no se pudo enviar por correo al cliente."
                : "El documento " + documento + ", recuperado del borrador " + borrador.Trim() +
                  ", quedó aceptado por la DIAN y la venta está facturada, pero no se pudo enviar por correo al cliente.";

            // The suffix is added only for positive codes, so 0 means the code is unknown and
            // nothing about HTTP is written.
            string http = codigoHttp > 0
                ? " (HTTP " + codigoHttp.ToString(CultureInfo.InvariantCulture) + ")"
                : "";
            string causa;
            // Starts empty so the final join can tell whether any action paragraph must be added.
            string accion = "";
            switch (categoria)
            {
                case CategoriaFallaServidor.SinConexion:
                    causa = "No hubo conexión con el servidor de facturación electrónica.";
                    break;
                case CategoriaFallaServidor.Timeout:
                    // A Timeout that carries an HTTP code means the server did answer, only too
                    // late, so the wording changes from "did not respond" to "took too long".
                    causa = codigoHttp > 0
                        ? "El servidor de facturación electrónica tardó demasiado en responder" + http + "."
                        : "El servidor de facturación electrónica no respondió a tiempo.";
                    break;
                case CategoriaFallaServidor.NoDisponible:
                    causa = FRASE_SERVIDOR_NO_DISPONIBLE + http + ". No es un problema de su internet.";
                    break;
                case CategoriaFallaServidor.Rechazo:
                    // 401 and 403 point at the company's access rather than at the address, so the
                    // email address is not mentioned and support is asked for directly.
                    if (codigoHttp == 401 || codigoHttp == 403)
                    {
                        causa = "El servidor de facturación electrónica rechazó el envío de esta empresa" + http + ".";
                        accion = TextosConfirmacionNumero.FRASE_FOTO_A_SOPORTE;
                    }
                    else
                    {
                        // For any other rejection the customer's address is shown trimmed so the
                        // cashier can check it. A null address prints as empty parentheses.
                        causa = "El servidor de facturación electrónica no aceptó el correo" + http +
                            ". Revise que el correo del cliente (" + (email ?? "").Trim() + ") esté bien escrito.";
                        accion = "Si el correo está bien escrito, envíe una foto de este mensaje a soporte.";
                    }
                    break;
                case CategoriaFallaServidor.Ilegible:
                    causa = "El servidor de facturación electrónica respondió algo que no se pudo leer" + http + ".";
                    break;
                // Any category not listed above, for example FallaLocal, is described as a failure
                // on this computer and not on the server.
                default:
                    causa = "No se pudo preparar el correo por un error en este equipo.";
                    accion = "Si el error se repite, envíe una foto de este mensaje a soporte.";
                    break;
            }

            // The F7 hint names the Buscar Facturas screen only when the user is not already on
            // it. When enBuscarFacturas is true, the sentence just ends after "F7".
            string recuperacion = "No registre la venta de nuevo: entréguele al cliente la factura " +
                "impresa o reenvíesela más tarde con F7" + (enBuscarFacturas ? "." : " en Buscar Facturas.");
            // The action paragraph is appended only when a branch set one. Timeout, SinConexion,
            // NoDisponible and Ilegible leave it empty.
            return encabezado + "\n\n" + causa + "\n\n" + recuperacion + (accion.Length == 0 ? "" : "\n\n" + accion);
        }

        public static string MensajeConsultaEnProceso(string documento)
        {
            return "La DIAN recibió el documento " + documento + " y lo está validando. Consultando si ya terminó...";
        }

        public static string MensajeConsultaEnProcesoTrasRegla90(string documento)
        {
            // Says "un documento con el número" instead of "el documento": the document under
            // validation may not be this sale's.
            return "La DIAN está validando un documento con el número " + documento + ". Consultando si ya terminó...";
        }

        public static string MensajeEsperaEdadMinima(string documento, int segundosQueFaltan)
        {
            // The wait in seconds is written through Entero, so the number's format follows that
            // helper.
            return "El servidor de facturación electrónica aún no muestra el documento " + documento +
                ". Bradavel volverá a consultar en " + Entero(segundosQueFaltan) + " s.";
        }

        /// <summary>
        /// Returns "Intento " followed by Entero(intento). When a last response is given, this
        /// method appends " · Última respuesta: " and the wording from
        /// DescribirRespuestaEnPalabras, which carries no HTTP code or entry count. For example,
        /// attempt 2 with an EnProceso response for FE-10 ends with "la DIAN recibió FE-10 y
        /// todavía lo está validando (estado 'En proceso')".
        /// </summary>
        public static string DetalleIntento(int intento, ResultadoLogs ultimaRespuesta = null)
        {
            string linea = "Intento " + Entero(intento);
            if (ultimaRespuesta != null)
                linea += " · Última respuesta: " + DescribirRespuestaEnPalabras(ultimaRespuesta);
            return linea;
        }

        /// <summary>
        /// Plain-language version of DescribirRespuesta for progress lines. It leaves out the HTTP
        /// code and entry count, and for SinRegistro it names the electronic invoicing server
        /// instead of writing only "sin registro".
        /// </summary>
        private static string DescribirRespuestaEnPalabras(ResultadoLogs respuesta)
        {
            if (respuesta == null)
                return "sin respuesta";

            switch (respuesta.Estado)
            {
                case EstadoLogs.AceptadoPropio:
                    return "la DIAN sí tiene aceptado " + respuesta.Documento + " y es esta venta";
                case EstadoLogs.AceptadoAjeno:
                    return "la DIAN tiene aceptado " + respuesta.Documento + ", pero es otro documento";
                case EstadoLogs.RechazadoPropio:
                    return "la DIAN rechazó este envío de " + respuesta.Documento;
                case EstadoLogs.SoloRechazados:
                    return "los registros consultados no muestran una aceptación de " + respuesta.Documento;
                case EstadoLogs.NumeroYaProcesado:
                    return "la DIAN dice que " + respuesta.Documento + " ya fue procesado antes";
                case EstadoLogs.EnProceso:
                    return "la DIAN recibió " + respuesta.Documento + " y todavía lo está validando (estado 'En proceso')";
                case EstadoLogs.SinRegistro:
                    return "el servidor de facturación electrónica no muestra un registro de " + respuesta.Documento;
                case EstadoLogs.Pendiente:
                    return "el registro de " + respuesta.Documento + " no indica si fue aceptado o rechazado";
                case EstadoLogs.SinConexion:
                    return "sin conexión con el servidor de facturación electrónica";
                case EstadoLogs.Timeout:
                    return "el servidor de facturación electrónica no respondió a tiempo";
                // Log states not listed above fall here. The phrase comes from the HTTP code's
                // category, and the code itself is appended only when it is positive.
                default:
                    return FraseRespuestaIlegible(respuesta.CodigoHttp) + (respuesta.CodigoHttp > 0
                        ? " (HTTP " + respuesta.CodigoHttp.ToString(CultureInfo.InvariantCulture) + ")"
                        : "");
            }
        }

        /// <summary>
        /// Detailed description of a log response. Every state with a document adds the suffix from
        /// detalle, which always holds the HTTP code, even 0, and the entry count with singular or
        /// plural. For example, AceptadoAjeno for FE-9 with HTTP 200 and one entry ends in ", pero
        /// es otro documento (HTTP 200, " followed by Entero(1) and " entrada)".
        /// </summary>
        public static string DescribirRespuesta(ResultadoLogs respuesta)
        {
            if (respuesta == null)
                return "sin respuesta";

            // Built before the switch because nine of the states use it. SinConexion, Timeout and
            // the default branch ignore it and show the web state or an optional HTTP code
            // instead.
            string detalle = " (HTTP " + respuesta.CodigoHttp.ToString(CultureInfo.InvariantCulture) + ", " +
                Entero(respuesta.CantidadEntradas) + (respuesta.CantidadEntradas == 1 ? " entrada" : " entradas") + ")";

            switch (respuesta.Estado)
            {
                case EstadoLogs.AceptadoPropio:
                    return "la DIAN sí tiene aceptado " + respuesta.Documento + " y es esta venta" + detalle;
                case EstadoLogs.AceptadoAjeno:
                    return "la DIAN tiene aceptado " + respuesta.Documento + ", pero es otro documento" + detalle;
                case EstadoLogs.RechazadoPropio:
                    return "la DIAN rechazó este envío de " + respuesta.Documento + detalle;
                case EstadoLogs.SoloRechazados:
                    return "los registros consultados no muestran una aceptación de " + respuesta.Documento + detalle;
                case EstadoLogs.NumeroYaProcesado:
                    return "la DIAN dice que " + respuesta.Documento + " ya fue procesado antes" + detalle;
                case EstadoLogs.EnProceso:
                    return "la DIAN recibió " + respuesta.Documento + " y todavía lo está validando (estado 'En proceso')" + detalle;
                case EstadoLogs.SinRegistro:
                    return "sin registro de " + respuesta.Documento + detalle;
                case EstadoLogs.Pendiente:
                    return "el registro de " + respuesta.Documento + " no indica si fue aceptado o rechazado" + detalle;
                case EstadoLogs.SinConexion:
                    // EstadoWeb is put inside the parentheses as it is, while the Timeout branch
                    // below adds the parentheses only when EstadoWeb is not empty.
                    return "sin conexión con el servidor de facturación electrónica (" + respuesta.EstadoWeb + ")";
                case EstadoLogs.Timeout:
                    return "el servidor de facturación electrónica no respondió a tiempo" +
                        (string.IsNullOrEmpty(respuesta.EstadoWeb) ? "" : " (" + respuesta.EstadoWeb + ")");
                default:
                    return FraseRespuestaIlegible(respuesta.CodigoHttp) + (respuesta.CodigoHttp > 0
                        ? " (HTTP " + respuesta.CodigoHttp.ToString(CultureInfo.InvariantCulture) + ")"
                        : "");
            }
        }

        // La respuesta existe pero no se pudo leer: el HTTP dice quién falló.
        private static string FraseRespuestaIlegible(int codigoHttp)
        {
            switch (ClasesFallaEnvio.CategoriaDeHttp(codigoHttp))
            {
                case CategoriaFallaServidor.Timeout:
                    return "el servidor de facturación electrónica tardó demasiado en responder";
                case CategoriaFallaServidor.NoDisponible:
                    return "el servidor de facturación electrónica no está disponible";
                case CategoriaFallaServidor.Rechazo:
                    return "el servidor de facturación electrónica rechazó la consulta de esta empresa";
                case CategoriaFallaServidor.FallaLocal:
                    return "Bradavel no pudo completar la consulta a la DIAN";
                default:
                    return "el servidor de facturación electrónica respondió algo que no se pudo leer";
            }
        }

        /// <summary>
        /// Explains why a log query failed. A null response is treated as HTTP 0, so no code suffix
        /// is added, and the null is still passed to ClasesFallaEnvio.CategoriaDeLogs. Only
        /// no-connection and timeout have their own wording; every other category falls back to the
        /// HTTP-based phrase.
        /// </summary>
        private static string CausaDeLaConsultaFallida(ResultadoLogs respuesta)
        {
            int http = respuesta == null ? 0 : respuesta.CodigoHttp;
            string causaHttp = http > 0 ? " (HTTP " + http.ToString(CultureInfo.InvariantCulture) + ")" : "";
            switch (ClasesFallaEnvio.CategoriaDeLogs(respuesta))
            {
                case CategoriaFallaServidor.SinConexion:
                    return "no hay conexión con el servidor de facturación electrónica";
                case CategoriaFallaServidor.Timeout:
                    return "el servidor de facturación electrónica no respondió a tiempo" + causaHttp;
                default:
                    return FraseRespuestaIlegible(http) + causaHttp;
            }
        }

        /// <summary>
        /// Chooses between a warning and a request to contact support. Below the limit it says when
        /// to call support. At or above the limit it says the limit has passed and asks for a
        /// photo. For example, 50 hours against a limit of 48, with horasYaDichas false, gives "Ya
        /// lleva 50 horas sin cambiar: contacte a soporte." and then the photo paragraph.
        /// </summary>
        public static string CierreSoportePorPlazo(int horas, int plazoHoras, bool horasYaDichas)
        {
            // Strict comparison: when horas equals plazoHoras, the time counts as already passed.
            if (horas < plazoHoras)
                return "Si pasa de " + Entero(plazoHoras) + " horas sin cambiar, contacte a soporte.";

            return FraseSoportePasadoElPlazo(horas, plazoHoras, horasYaDichas) +
                "\n\nEnvíe una foto de este mensaje a soporte.";
        }

        public static string CierreSoporteEnValidacion(int horas, bool horasYaDichas = false)
        {
            // The limit of 48 hours is written here as a literal and must match
            // FRASE_SOPORTE_EN_PROCESO.
            return CierreSoportePorPlazo(horas, 48, horasYaDichas);
        }

        public static string CierreSoporteRepesca(int horas)
        {
            // The value of PRESUPUESTO_RANGOS_RESUMEN_F7 is passed as the hour limit, so 24 hours
            // gives the phrase about the time already passed. The hours are always treated as not
            // yet written in the message.
            return CierreSoportePorPlazo(horas, PRESUPUESTO_RANGOS_RESUMEN_F7, false);
        }

        private static string FraseSoportePasadoElPlazo(int horas, int plazoHoras, bool horasYaDichas)
        {
            // When the message already states the elapsed hours, this phrase repeats only the
            // limit, so the same number does not appear twice.
            return horasYaDichas
                ? "Ya pasó el plazo de " + Entero(plazoHoras) + " horas: contacte a soporte."
                : "Ya lleva " + Entero(horas) + " horas sin cambiar: contacte a soporte.";
        }

        public static string FraseLibreNumeracionNoVigente(bool agotada)
        {
            // Any value other than true is worded as "vencida".
            return "quedó libre, pero su numeración está " + (agotada ? "agotada" : "vencida") +
                " y ninguna venta lo usará";
        }

        /// <summary>
        /// Builds the status line shown before querying the logs after a failed send. A prefix
        /// chosen by the failure class is followed by the MensajeConsulta text. Classes where the
        /// outcome is unknown (lost response, timeouts, slow DIAN, exception, unknown) share the
        /// "response was lost" wording, and any class not listed says the send ended with an error.
        /// </summary>
        public static string MensajeConsultaTrasFalla(ClaseFallaEnvio clase, string documento)
        {
            string estado;
            switch (clase)
            {
                case ClaseFallaEnvio.NoEnviado:
                    estado = "El envío no alcanzó a salir.";
                    break;
                case ClaseFallaEnvio.NumeroYaProcesado:
                    estado = "La DIAN dice que el número " + documento + " ya fue procesado.";
                    break;
                case ClaseFallaEnvio.EnProceso:
                    // Returns without the MensajeConsulta suffix, because the in-process text
                    // already says a query is being made.
                    return MensajeConsultaEnProceso(documento); // el texto que ya existe antes de consultar
                case ClaseFallaEnvio.Desconocida:
                case ClaseFallaEnvio.TimeoutPasarela:
                case ClaseFallaEnvio.Timeout:
                case ClaseFallaEnvio.DianLenta:
                case ClaseFallaEnvio.Excepcion:
                    estado = "La respuesta del envío se perdió.";
                    break;
                default:
                    estado = "El envío terminó con error.";
                    break;
            }
            return estado + " " + MensajeConsulta(documento);
        }

        /// <summary>
        /// Describes the cause of a failed send for the classes listed here. Any other class
        /// returns an empty string, so callers must be ready for an empty description.
        /// </summary>
        public static string DescribirFalla(ClaseFallaEnvio clase, int codigoHttp)
        {
            string http = codigoHttp > 0 ? " (HTTP " + codigoHttp.ToString(CultureInfo.InvariantCulture) + ")" : "";
            switch (clase)
            {
                case ClaseFallaEnvio.Timeout:
                    return "El servidor de facturación electrónica no respondió a tiempo.";
                case ClaseFallaEnvio.TimeoutPasarela:
                    return "El servidor de facturación electrónica tardó demasiado en responder" + http + ".";
                // BloqueoBorde is worded by HTTP code: no code means a local connection problem,
                // 403 means the company was refused, and any other code means the server is
                // unavailable and the user's internet is not at fault.
                case ClaseFallaEnvio.BloqueoBorde:
                    if (codigoHttp <= 0)
                        return "No se pudo comunicar con el servidor de facturación electrónica. Verifique su conexión a internet.";
                    if (codigoHttp == 403)
                        return "El servidor de facturación electrónica rechazó el envío de esta empresa" + http + ".";
                    return FRASE_SERVIDOR_NO_DISPONIBLE + http + ". No es un problema de su internet.";
                // Only 500 is described as an internal error while processing this document. Every
                // other code in this class gets the unavailable-server wording.
                case ClaseFallaEnvio.Origen5xx:
                    if (codigoHttp == 500) return "El servidor de facturación electrónica respondió con un error interno al procesar este documento" + http + ".";
                    return FRASE_SERVIDOR_NO_DISPONIBLE + http + ". No es un problema de su internet.";
                case ClaseFallaEnvio.RespuestaIlegible:
                    return "El servidor de facturación electrónica respondió algo que no se pudo leer" + http + ".";
                case ClaseFallaEnvio.Desfase:
                    return "La respuesta del envío no corresponde al documento enviado.";
                case ClaseFallaEnvio.DianLenta:
                    return "La DIAN está presentando lentitud o está fuera de servicio y no confirmó si recibió el documento.";
                case ClaseFallaEnvio.Excepcion:
                    return "Ocurrió un error durante el envío del documento.";
                case ClaseFallaEnvio.EnProceso:
                    return "La DIAN recibió el documento y todavía lo está validando (estado 'En proceso').";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Picks the dialog title for a failure before saving. SinConexion and any category not
        /// listed fall to the default "Sin conexión" title, which matches the generic branch of
        /// F12SinComunicacionAntesDeGuardar.
        /// </summary>
        public static string TituloF12SinComunicacionAntesDeGuardar(CategoriaFallaServidor categoria)
        {
            switch (categoria)
            {
                case CategoriaFallaServidor.Timeout:
                    return "El servidor de facturación no respondió";
                case CategoriaFallaServidor.NoDisponible:
                    return "Servidor de facturación no disponible";
                case CategoriaFallaServidor.Ilegible:
                    return "Respuesta no válida del servidor de facturación";
                case CategoriaFallaServidor.Rechazo:
                    return "El servidor de facturación rechazó la consulta";
                default:
                    return "Sin conexión con el servidor de facturación";
            }
        }

        /// <summary>
        /// Body text for the dialog shown when the number could not be checked before saving. Each
        /// branch ends by saying nothing was saved and no number was consumed. When
        /// ofrecerSoloGuardar is true, Ctrl+F12 is offered, and the wording of when to send changes
        /// per category. For example, NoDisponible with 503 and no Solo Guardar offer gives the
        /// unavailable sentence with "(HTTP 503)", then " Intente de nuevo en unos minutos." and
        /// then COLA_NO_GUARDADA.
        /// </summary>
        public static string F12SinComunicacionAntesDeGuardar(CategoriaFallaServidor categoria, int codigoHttp, bool ofrecerSoloGuardar)
        {
            string http = codigoHttp > 0 ? " (HTTP " + codigoHttp.ToString(CultureInfo.InvariantCulture) + ")" : "";
            // These two values are read only in the Rechazo branch, which closes with a request
            // for support instead of advice to retry.
            string accion = ofrecerSoloGuardar
                ? "\n\nPuede usar la opción Solo Guardar (Ctrl+F12) para guardar la factura ahora y transmitirla a la DIAN cuando soporte lo resuelva."
                : "";
            string cierre = "\n\nLa factura no se guardó y no se consumió numeración: sigue en pantalla.\n\nEnvíe una foto de este mensaje a soporte.";

            string diferente;
            switch (categoria)
            {
                case CategoriaFallaServidor.Timeout:
                    diferente = codigoHttp > 0
                        ? "El servidor de facturación electrónica tardó demasiado en responder" + http + "."
                        : "El servidor de facturación electrónica no respondió a tiempo. Puede ser lentitud de su internet o del servidor.";
                    break;
                case CategoriaFallaServidor.NoDisponible:
                    diferente = FRASE_SERVIDOR_NO_DISPONIBLE + http + ". No es un problema de su internet.";
                    break;
                case CategoriaFallaServidor.Ilegible:
                    diferente = "El servidor de facturación electrónica respondió algo que no se pudo leer" + http + ".";
                    break;
                // A rejection comes from configuration, so this path returns early with its own
                // closing, which adds the photo request.
                case CategoriaFallaServidor.Rechazo:
                    return "El servidor de facturación electrónica rechazó la consulta de esta empresa" + http +
                        ". No es un problema de su internet: hay que revisar la configuración de facturación electrónica." +
                        accion + cierre;
                // SinConexion and any category not listed return here, asking the user to check
                // the internet connection. Timeout, NoDisponible and Ilegible fall through to the
                // shared ending below.
                default:
                    return "No fue posible comunicarse con el servidor de facturación electrónica. Verifique su conexión a internet" +
                        (ofrecerSoloGuardar
                            ? ".\n\nPuede usar la opción Solo Guardar (Ctrl+F12) para guardar la factura ahora y transmitirla a la DIAN cuando tenga conexión."
                            : " e intente de nuevo.") +
                        COLA_NO_GUARDADA;
            }

            // The three categories that break out of the switch share this ending: Solo Guardar if
            // offered, otherwise a retry in a few minutes, then the no-save paragraph.
            return diferente +
                (ofrecerSoloGuardar
                    ? "\n\nPuede usar la opción Solo Guardar (Ctrl+F12) para guardar la factura ahora y transmitirla a la DIAN más tarde."
                    : " Intente de nuevo en unos minutos.") +
                COLA_NO_GUARDADA;
        }

        /// <summary>
        /// Builds the message for a sync or query that got no usable answer. Unlike
        /// F12SinComunicacionAntesDeGuardar, it says nothing about saving and names SinConexion in
        /// its own case.
        /// </summary>
        public static string SincronizacionSinRespuesta(CategoriaFallaServidor categoria, int codigoHttp)
        {
            string http = codigoHttp > 0 ? " (HTTP " + codigoHttp.ToString(CultureInfo.InvariantCulture) + ")" : "";
            switch (categoria)
            {
                case CategoriaFallaServidor.SinConexion:
                    return "No fue posible comunicarse con el servidor de facturación electrónica. Verifique su conexión a internet e intente de nuevo.";
                case CategoriaFallaServidor.Timeout:
                    return (codigoHttp > 0
                        ? "El servidor de facturación electrónica tardó demasiado en responder" + http + "."
                        : "El servidor de facturación electrónica no respondió a tiempo. Puede ser lentitud de su internet o del servidor.") +
                        " Intente de nuevo en unos minutos.";
                case CategoriaFallaServidor.NoDisponible:
                    return FRASE_SERVIDOR_NO_DISPONIBLE + http + ". No es un problema de su internet. Intente de nuevo en unos minutos.";
                case CategoriaFallaServidor.Ilegible:
                    return "El servidor de facturación electrónica respondió algo que no se pudo leer" + http +
                        ". Intente de nuevo en unos minutos.";
                case CategoriaFallaServidor.Rechazo:
                    return "El servidor de facturación electrónica rechazó la consulta de esta empresa" + http +
                        ". No es un problema de su internet: hay que revisar la configuración de facturación electrónica.\n\n" +
                        "Envíe una foto de este mensaje a soporte.";
                // The default covers FallaLocal and unknown categories, which are described as
                // Bradavel failing rather than the server.
                default:
                    return "Bradavel no pudo completar la consulta a la DIAN. Intente de nuevo en unos minutos. Si el error se repite, envíe una foto de este mensaje a soporte.";
            }
        }

        public static string DescribirNoEnviado(string motivo)
        {
            // A blank reason falls back to a generic sentence. Otherwise the reason is trimmed and
            // all trailing periods are removed, so the result ends with exactly one period. For
            // example, "Falta el certificado.." becomes "El documento no llegó a salir del
            // computador: Falta el certificado."
            string linea = string.IsNullOrWhiteSpace(motivo) ? "Bradavel no pudo terminar de preparar el envío" : motivo.Trim().TrimEnd('.');
            return "El documento no llegó a salir del computador: " + linea + ".";
        }

        /// <summary>
        /// Nombra un borrador por su número y su fecha y hora; si falta alguno, usa solo el que tenga.
        /// </summary>
        public static string NombrarBorrador(string numeroBorrador, DateTime fechaInserto)
        {
            // DateTime.MinValue stands for an unknown date, so a draft with neither a readable
            // number nor a date gets TEXTO_BORRADOR_SIN_DATOS. For example, " 123 " created on 5
            // March of the current year at 14:07 gives "123 del 05/03 a las 14:07".
            string numero = string.IsNullOrWhiteSpace(numeroBorrador) ? "" : numeroBorrador.Trim();
            string cuando = "";
            // Time uses the 24-hour HH:mm format, so 2:07 PM is written 14:07.
            if (fechaInserto != DateTime.MinValue)
                cuando = "del " + DiaDelBorrador(fechaInserto) + " a las " + fechaInserto.ToString(FORMATO_HORA_BORRADOR, CulturaCO);

            if (numero.Length == 0)
                return cuando.Length == 0 ? TEXTO_BORRADOR_SIN_DATOS : cuando;
            return cuando.Length == 0 ? numero : numero + " " + cuando;
        }

        // El año solo se nombra cuando no es el actual.
        private static string DiaDelBorrador(DateTime fecha)
        {
            // The year comparison uses the local clock, so a draft from 31 December shows its year
            // as soon as the computer's date reaches the next year.
            return fecha.ToString(
                fecha.Year == DateTime.Now.Year ? FORMATO_DIA_BORRADOR : FORMATO_DIA_BORRADOR_OTRO_ANIO,
                CulturaCO);
        }

        private const string FORMATO_DIA_BORRADOR = "dd/MM";
        private const string FORMATO_DIA_BORRADOR_OTRO_ANIO = "dd/MM/yyyy";
        private const string FORMATO_HORA_BORRADOR = "HH:mm";

        private const string TEXTO_BORRADOR_SIN_DATOS = "(no se pudo leer su número)";

        private const string TEXTO_PAGO_BORRADOR =
            "El pago se registrará en caja cuando la venta quede facturada con F8 Reutilizar. Si ya recibió el dinero, no lo cobre de nuevo.";

        private const string GUIA_VENTA_EN_DUDA =
            "Bradavel conserva la venta y su número para la revisión automática. Puede continuar con la siguiente venta.";

        /// <summary>
        /// Returns null instead of the placeholder text when neither the number nor the date was
        /// read, so a caller can leave the draft name out entirely.
        /// </summary>
        private static string NombrarBorradorSiSeLeyo(string numeroBorrador, DateTime fechaInserto)
        {
            if (string.IsNullOrWhiteSpace(numeroBorrador) && fechaInserto == DateTime.MinValue)
                return null;

            return NombrarBorrador(numeroBorrador, fechaInserto);
        }

        public static string LineaIdFila(int id)
        {
            // Uses the invariant culture so the id is written without regional formatting.
            return "Id de la fila: " + id.ToString(CultureInfo.InvariantCulture);
        }
    }
}
