using System;
using System.Globalization;
using FacturacionWindows.Models;

namespace FacturacionWindows.Utilidades
{
    /// <summary>Textos de los mensajes de la revisión y de la confirmación del número de factura
    /// (F12/F6). Solo arma texto a partir de los datos ya consultados; no toma decisiones fiscales.</summary>
    public static partial class TextosConfirmacionNumero
    {
        /// <summary>«Id de la fila &lt;deQueFila&gt;: &lt;id&gt;», con el número en formato invariable.</summary>
        public static string LineaIdFila(string deQueFila, int id) =>
            "Id de la fila " + (deQueFila ?? "").Trim() + ": " + id.ToString(CultureInfo.InvariantCulture);

        /// <summary>Referencia técnica de un borrador: número, fecha de guardado y Id de la fila (y,
        /// si es copia de una anterior, el Id de la fila del intento anterior). La fecha siempre en
        /// ISO, no en la cultura del usuario.</summary>
        public static string DescribirBorradorTecnico(string numeroBorrador, int id, DateTime fechaInserto, int? idOrigen = null)
            => "Borrador " + (string.IsNullOrWhiteSpace(numeroBorrador) ? "(sin número)" : numeroBorrador.Trim()) +
               " · " + (fechaInserto == DateTime.MinValue ? "fecha no leída"
                        : "guardado " + fechaInserto.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)) +
               " · " + LineaIdFila(id) +
               (idOrigen.HasValue ? " · " + LineaIdFila("del intento anterior", idOrigen.Value) : "");

        /// <summary>Nombre corto de un borrador dentro de un mensaje.</summary>
        public static string DescribirBorrador(string numeroBorrador, int idBorrador, DateTime fechaBorrador)
            => NombrarBorrador(numeroBorrador, fechaBorrador);

        /// <summary>«… El pago se registrará en caja cuando «comoSeFactura». …». Compartido por
        /// los avisos de que una venta quedó guardada como borrador.</summary>
        private static string TextoPagoBorrador(string comoSeFactura)
            => "El pago se registrará en caja cuando " + comoSeFactura +
               ". Si ya recibió el dinero, no lo cobre de nuevo.";

        /// <summary>Frase de que el comprobante impreso usa el número del borrador y no es un
        /// documento electrónico. Cadena vacía si no hay número de borrador.</summary>
        private static string FraseComprobanteImpreso(string numeroBorrador)
            => string.IsNullOrWhiteSpace(numeroBorrador)
                ? ""
                : " El comprobante impreso lleva el número " + numeroBorrador.Trim() +
                  " y NO es un documento electrónico.";

        /// <summary>Línea final sobre en qué fecha quedó la venta cuando es distinta de hoy
        /// («Esta venta es del 13/08 …»), o vacía si es de hoy.</summary>
        public static string LineaCajaDeOtroDia(DateTime? fechaCaja, DateTime fechaFactura, DateTime hoy)
        {
            // A null day means the sale is from today, so nothing is appended. A non-null day adds
            // a paragraph that starts with two newlines.
            string dia = DiaDeOtraFecha(fechaCaja, fechaFactura, hoy);
            return dia == null ? "" : "\n\nEsta venta es del " + dia +
                (fechaCaja.HasValue ? " y quedó en la caja de ese día." : " y quedó registrada con esa fecha.");
        }

        /// <summary>Igual que LineaCajaDeOtroDia, nombrando el documento de la venta.</summary>
        public static string LineaCajaDeOtroDiaDelDocumento(string documento, DateTime? fechaCaja, DateTime fechaFactura, DateTime hoy)
        {
            // Same rule as LineaCajaDeOtroDia. The ending wording depends on whether a register
            // date existed, not on which date was chosen.
            string dia = DiaDeOtraFecha(fechaCaja, fechaFactura, hoy);
            return dia == null ? "" : "\n\nLa venta del documento " + documento + " es del " + dia +
                (fechaCaja.HasValue ? " y quedó en la caja de ese día." : " y quedó registrada con esa fecha.");
        }

        private static string DiaDeOtraFecha(DateTime? fechaCaja, DateTime fechaFactura, DateTime hoy)
        {
            // The cash-register date wins over the invoice date whenever it is present, so a sale
            // billed today but recorded in yesterday's register is reported as yesterday's.
            DateTime f = fechaCaja ?? fechaFactura;
            // Only the calendar day is compared, so different times on the same day count as today
            // and the caller gets null, meaning "no extra line".
            if (f.Date == hoy.Date) return null;
            // The short day format is used within the current year, and a format that includes the
            // year otherwise. A sale from last December, shown in January, takes the second
            // format.
            return f.ToString(f.Year == hoy.Year ? FORMATO_DIA_BORRADOR : FORMATO_DIA_BORRADOR_OTRO_ANIO, CulturaCO);
        }

        /// <summary>La DIAN ya tiene el documento (estado 'En proceso'): no reenviar; Bradavel lo
        /// confirma en los próximos envíos.</summary>
        public static string F12EnProceso(ResultadoConfirmacionNumero confirmacion)
        {
            // DescribirBorrador names the draft only by its number and save date; the Id passed
            // here does not appear in the text.
            string borrador = DescribirBorrador(confirmacion.NumeroBorrador, confirmacion.IdBorrador, confirmacion.FechaBorrador);
            return
                "La DIAN recibió el documento " + confirmacion.Documento + " y todavía lo está validando " +
                "(estado 'En proceso'). No lo vuelva a enviar ni reutilice el borrador: Bradavel lo " +
                "confirmará automáticamente en los próximos envíos. Puede seguir facturando.\n\n" +
                "La venta quedó guardada como el borrador " + borrador + " en validación. " +
                TextoPagoBorrador("Bradavel confirme la venta con la DIAN") +
                " El comprobante impreso lleva el número " + (confirmacion.NumeroBorrador ?? "").Trim() +
                " y NO es un documento electrónico.\n\n" +
                "Si pasa de 48 horas sin cambiar, contacte a soporte.";
        }

        /// <summary>El número quedó libre (o anulado, o retirado) tras la revisión; si la DIAN lo
        /// rechazó, se agrega su regla textual. <paramref name="soporteDelCatalogo"/> va en OR con
        /// la clase del envío. <paramref name="ofrecerSoloGuardar"/>: cuando no hubo comunicación
        /// con el servidor y no se pide foto a soporte, recuerda que mientras tanto puede guardar
        /// con Solo Guardar (Ctrl+F12).</summary>
        public static string F12Libre(string mensajeUsuario, ResultadoConfirmacionNumero confirmacion,
            bool soporteDelCatalogo, ClaseFallaEnvio claseEnvio = ClaseFallaEnvio.Desconocida,
            int codigoHttpEnvio = 0, bool ofrecerSoloGuardar = false)
        {
            string borrador = DescribirBorrador(confirmacion.NumeroBorrador, confirmacion.IdBorrador, confirmacion.FechaBorrador);
            // Only an own rejection (RechazadoPropio) in the last response lets the DIAN's rule
            // text be quoted further down.
            bool propio = confirmacion.UltimaRespuesta != null &&
                confirmacion.UltimaRespuesta.Estado == EstadoLogs.RechazadoPropio;
            // A definitive rejection comes either from the confirmation class or from an own
            // rejection in the last response. Either one changes the first sentence and the
            // next-step advice.
            bool rechazoDefinitivo = confirmacion.Clase == ClaseFallaEnvio.RechazoDefinitivo || propio;
            // For a definitive rejection, the support decision is made on RechazoDefinitivo rather
            // than on the send's class. This keeps a transient send class from hiding the need for
            // support.
            bool soporte = ClasesFallaEnvio.PideSoporte(
                rechazoDefinitivo ? ClaseFallaEnvio.RechazoDefinitivo : claseEnvio, codigoHttpEnvio, soporteDelCatalogo);
            // The rule stays empty unless the rejection is the sale's own, so "(regla)" is added
            // only when there is text to quote.
            string regla = propio ? TextoReglaDelRechazo(confirmacion.UltimaRespuesta) : "";

            // Neither branch ends in punctuation. estadoNumero always supplies the ending, either
            // ": …" or ". …".
            string primera = rechazoDefinitivo
                ? "La DIAN rechazó este documento" + (regla.Length > 0 ? " (" + regla + ")" : "") +
                  ", así que el número " + confirmacion.Documento + " no se consumió"
                : "Bradavel terminó de revisar el número " + confirmacion.Documento;
            // Precedence: withdrawn after repeated rejections, then born cancelled, then inactive
            // numbering, then plain free. Only the first flag that is true is reported.
            string estadoNumero = confirmacion.LibreRetiradoPorRechazos
                ? ": como la DIAN lo rechazó en " + Entero(3) +
                  " ventas distintas, Bradavel dejó de usarlo."
                : confirmacion.LibreNacioAnulado
                    ? ": quedó anulado porque esa numeración ya no está vigente (vencida o agotada)."
                    : confirmacion.NumeracionInactiva
                        ? ": quedó libre en su numeración, que está inactiva; solo se usará si esa " +
                          "numeración se vuelve a activar."
                        : ": quedó libre y se usará en una venta posterior.";
            // A number held back by the accountant replaces any earlier state text. It starts with
            // ". " because it closes the first sentence instead of extending it after a colon.
            if (confirmacion.NumeroRetenidoPorElContador)
                estadoNumero = ". Ese número todavía no se puede volver a usar: el próximo número de " +
                    "esa numeración se cambió a uno menor en Gestión de Numeraciones.";

            // Siguiente paso: reutilizar el borrador con F8.
            string siguiente;
            // When the number is held back, every branch tells the cashier to wait until the
            // numbering passes this number before using F8.
            if (confirmacion.NumeroRetenidoPorElContador)
            {
                string cuando = "cuando las ventas de esa numeración pasen el número " + confirmacion.Documento +
                    ", en Buscar Facturas seleccione ese borrador y use F8 Reutilizar. No la registre " +
                    "otra vez desde cero.";
                // With support, "Cuando …" starts a new sentence in capitals. The other two
                // branches reuse the lowercase "cuando" clause after a comma.
                siguiente = rechazoDefinitivo && soporte
                    ? "Para facturarla hay que corregir primero lo que rechazó la DIAN: contacte " +
                      "a soporte. Cuando las ventas de esa numeración pasen el número " + confirmacion.Documento +
                      ", en Buscar Facturas seleccione ese borrador y use F8 Reutilizar. No la registre " +
                      "otra vez desde cero."
                    : rechazoDefinitivo ? "Para facturarla, corrija primero lo que rechazó la DIAN; después, " + cuando
                                        : "Para facturarla, " + cuando;
            }
            else
                siguiente = rechazoDefinitivo && soporte
                    ? "Para facturarla hay que corregir primero lo que rechazó la DIAN: contacte a " +
                      "soporte antes de reutilizarla con F8 Reutilizar. No la registre otra vez desde cero."
                    : rechazoDefinitivo
                        ? "Para facturarla, corrija primero lo que rechazó la DIAN; después, en Buscar " +
                          "Facturas seleccione ese borrador y use F8 Reutilizar. No la registre otra vez " +
                          "desde cero."
                        : ClasesFallaEnvio.EsRechazoDelServidor(claseEnvio, codigoHttpEnvio)
                            ? "Cuando soporte lo resuelva, en Buscar Facturas seleccione ese borrador y " +
                              "use F8 Reutilizar para facturarla. No la registre otra vez desde cero."
                            : "Para facturarla, en Buscar Facturas seleccione ese borrador y use F8 " +
                              "Reutilizar. No la registre otra vez desde cero.";

            // A photo to support is asked for at once when support is needed or the number was
            // withdrawn. The Solo Guardar hint is offered only when the caller allows it and there
            // was no communication with the server.
            return PrimerParrafo(mensajeUsuario) + primera + estadoNumero +
                "\n\nLa venta quedó guardada como el borrador " + borrador +
                ". El pago se registrará en caja cuando la venta quede facturada con F8 Reutilizar. Si " +
                "ya recibió el dinero, no lo cobre de nuevo. El comprobante impreso lleva el número " +
                (confirmacion.NumeroBorrador ?? "").Trim() + " y NO es un documento electrónico." +
                "\n\n" + siguiente + FinalSoporteF12(
                    soporte || confirmacion.LibreRetiradoPorRechazos,
                    ClasesFallaEnvio.PideSoporteSiSeRepite(claseEnvio, codigoHttpEnvio),
                    false, ofrecerSoloGuardar && ClasesFallaEnvio.SinComunicacionConElServidor(claseEnvio, codigoHttpEnvio));
        }

        /// <summary>Regla textual del rechazo de la DIAN tal como llegó (el primer mensaje de
        /// error), recortada a 120 caracteres.</summary>
        private static string TextoReglaDelRechazo(ResultadoLogs respuesta)
        {
            // cuerpo is dynamic, so errors_messages, Count and the indexer are resolved at run
            // time against whatever Entrada holds. A null response yields a null body and an empty
            // rule.
            dynamic cuerpo = respuesta?.Entrada;
            if (cuerpo == null || cuerpo.errors_messages == null ||
                cuerpo.errors_messages.Count == 0 || cuerpo.errors_messages[0] == null)
                return "";
            string texto = (Convert.ToString(cuerpo.errors_messages[0], CultureInfo.InvariantCulture) ?? "").Trim();
            // The text is cut at 120 characters and trailing spaces are trimmed, so a
            // 150-character message comes back with at most 120.
            if (texto.Length > 120) texto = texto.Substring(0, 120).TrimEnd();
            return texto;
        }

        /// <summary>Cierre de los mensajes de F12 (y F6) sobre la foto a soporte.
        /// <paramref name="foto"/> la pide desde el primer mensaje; si no,
        /// <paramref name="fotoSiSeRepiteConEstaVenta"/> la pide cuando el error se repita con esta
        /// misma venta; si no, <paramref name="fotoSiSeRepite"/> la pide cuando el error se repita.
        /// <paramref name="soloGuardar"/> antepone la pista de Solo Guardar (Ctrl+F12).</summary>
        private static string FinalSoporteF12(bool foto, bool fotoSiSeRepiteConEstaVenta, bool fotoSiSeRepite, bool soloGuardar)
        {
            // Asking for the photo right away ends the closing, and the Solo Guardar hint is
            // dropped in that case.
            if (foto) return "\n\nEnvíe una foto de este mensaje a soporte.";
            string pista = soloGuardar
                ? " Mientras no haya comunicación con el servidor de facturación, puede guardar las " +
                  "próximas ventas con Solo Guardar (Ctrl+F12) y enviarlas después a la DIAN con F6."
                : "";
            // Every piece begins with a space because the result is appended straight after a
            // sentence. When nothing applies the result is an empty string.
            return pista + (fotoSiSeRepiteConEstaVenta
                ? " Si el error se repite con esta misma venta, envíe una foto de este mensaje a soporte."
                : fotoSiSeRepite ? " Si el error se repite, envíe una foto de este mensaje a soporte." : "");
        }

        public static string F12EnDuda(string mensajeUsuario, ResultadoConfirmacionNumero confirmacion,
            bool soporteDelCatalogo = true, ClaseFallaEnvio claseEnvio = ClaseFallaEnvio.Desconocida,
            int codigoHttpEnvio = 0, bool ofrecerSoloGuardar = false)
        {
            string borrador = DescribirBorrador(confirmacion.NumeroBorrador, confirmacion.IdBorrador, confirmacion.FechaBorrador);
            // This paragraph is shared by the duplicate-number, clarified and generic branches
            // below. The COPIA_EN_VUELO branch builds its own version.
            string quedoEnBorrador = "\n\nLa venta quedó guardada como el borrador " + borrador + " EN DUDA. " +
                TextoPagoBorrador("la venta quede registrada como factura") + " El comprobante impreso NO es un documento electrónico.";
            // La DIAN tiene el documento y es esta venta, pero todavía no se pudo registrar.
            if (confirmacion.Promocion != null && !confirmacion.Promocion.Promovido)
            {
                // Una copia de esta venta sigue en vuelo: se explica cómo se resuelve.
                if (confirmacion.Promocion.Motivo == "COPIA_EN_VUELO")
                    return PrimerParrafo(mensajeUsuario) +
                        "La DIAN sí tiene el documento " + confirmacion.Documento + " y es esta venta, pero " +
                        MotivoPromocionEnPalabras(confirmacion.Promocion.Motivo, confirmacion.Promocion.IdCopiaEnVuelo) +
                        ". " + ComoSeResuelveCopiaEnVuelo(confirmacion.Promocion.IdCopiaEnVuelo, false) +
                        "\n\nLa venta quedó guardada como el borrador " + borrador + " EN DUDA. " +
                        TextoPagoBorrador("Bradavel registre la venta") +
                        " El comprobante impreso NO es un documento electrónico.\n\n" +
                        "NO registre esta venta otra vez desde cero ni la reutilice.";
                // A promotion that failed for any reason other than a copy in flight always asks
                // for support and a photo.
                return PrimerParrafo(mensajeUsuario) +
                    "La DIAN sí tiene el documento " + confirmacion.Documento + " y es esta venta, pero " +
                    "Bradavel no pudo registrarla ahora.\n\n" +
                    "La venta quedó guardada como el borrador " + borrador + " EN DUDA. " +
                    TextoPagoBorrador("la venta quede registrada como factura") +
                    " El comprobante impreso NO es un documento electrónico.\n\n" +
                    "NO registre esta venta otra vez desde cero ni la reutilice: " +
                    ComoSeRegistraLaVentaAceptada(confirmacion.Promocion.Motivo) +
                    " Contacte a soporte.\n\n" +
                    "Envíe una foto de este mensaje a soporte.";
            }
            // La DIAN respondió que el número ya fue procesado y no se sabe a qué venta pertenece.
            if (confirmacion.Clase == ClaseFallaEnvio.NumeroYaProcesado || confirmacion.DeLaRegla90 ||
                EstadoDeLaUltimaConsulta(confirmacion) == EstadoLogs.NumeroYaProcesado)
                return PrimerParrafo(mensajeUsuario) +
                    "La DIAN respondió que el número " + confirmacion.Documento + " ya fue procesado " +
                    "antes, y no se pudo establecer a qué venta pertenece." + quedoEnBorrador +
                    "\n\nNO registre esta venta otra vez desde cero ni la reutilice todavía: contacte a soporte.\n\n" +
                    "Envíe una foto de este mensaje a soporte.";
            // Un 'En proceso' aclarado: el texto lo arma AceptadoMientrasEnValidacion. Si la
            // validación es AceptadoNoComparable, se sigue por la rama de soporte de más abajo.
            if (confirmacion.EnProcesoAclaradoEnDuda &&
                ClasificarSinConfirmar(confirmacion) != CausaEnDuda.AceptadoNoComparable)
            {
                // A null result means no clarified text could be built. The method then falls
                // through to the generic cause-based message.
                string aclarado = AceptadoMientrasEnValidacion(confirmacion);
                if (aclarado != null)
                    return aclarado + quedoEnBorrador +
                        "\n\nNO registre esta venta otra vez desde cero ni la reutilice todavía: contacte a soporte." +
                        "\n\nEnvíe una foto de este mensaje a soporte.";
            }
            // When there is a user message, it goes on its own line directly above the cause, not
            // as a separate paragraph as PrimerParrafo does.
            bool hayMensaje = !string.IsNullOrWhiteSpace(mensajeUsuario);
            // Causa por la que no se pudo confirmar y hora desde la que se puede reutilizar.
            string decia = CausaSinConfirmar(confirmacion, "el documento " + confirmacion.Documento, hayMensaje,
                ClasesFallaEnvio.CategoriaDeFallaEnvio(claseEnvio, codigoHttpEnvio));
            string espera = "";
            // The reuse time is taken from the local clock when the message is built. With 90
            // seconds left at 10:00:00, the message shows 10:01:30.
            if (confirmacion.SegundosParaReutilizar > 0)
                espera = " Podrá reutilizarlo con F8 a partir de las " +
                    DateTime.Now.AddSeconds(confirmacion.SegundosParaReutilizar).ToString("HH:mm:ss", CulturaCO) + ".";

            // A rejection seen in the last query requires support even when the send's own class
            // would not.
            bool rechazoSiren = CategoriaDeLaCausa(confirmacion) == CategoriaFallaServidor.Rechazo;
            // An acceptance that cannot be tied to this sale must be reconciled before any reuse,
            // so it also forces support.
            bool conciliarAntesDeReutilizar = ClasificarSinConfirmar(confirmacion) == CausaEnDuda.AceptadoNoComparable;
            bool soporte = ClasesFallaEnvio.PideSoporte(claseEnvio, codigoHttpEnvio, soporteDelCatalogo) ||
                rechazoSiren || conciliarAntesDeReutilizar;
            // The Solo Guardar hint applies only if the caller allows it and the send had no
            // communication with the server.
            bool soloGuardar = ofrecerSoloGuardar && ClasesFallaEnvio.SinComunicacionConElServidor(claseEnvio, codigoHttpEnvio);
            string texto;
            // Branch order matters. Reconciliation comes first, then the cases kept for automatic
            // review, then the generic retry-with-F8 advice.
            if (conciliarAntesDeReutilizar)
            {
                string fin = FinalSoporteF12(soporte, ClasesFallaEnvio.PideSoporteSiSeRepite(claseEnvio, codigoHttpEnvio),
                    CategoriaDeLaCausa(confirmacion) == CategoriaFallaServidor.FallaLocal, soloGuardar);
                texto = (hayMensaje ? mensajeUsuario.Trim() + "\n" : "") + decia + quedoEnBorrador +
                    "\n\nNO registre esta venta otra vez desde cero ni la reutilice todavía: contacte a soporte." + fin;
            }
            else if (!confirmacion.ErrorAlConfirmar &&
                confirmacion.UltimaRespuesta != null &&
                (confirmacion.UltimaRespuesta.Estado == EstadoLogs.SinRegistro ||
                    (confirmacion.UltimaRespuesta.Estado == EstadoLogs.RespuestaIlegible &&
                     confirmacion.UltimaRespuesta.CodigoHttp == 429)))
            {
                // Sin registro todavía, o el servidor pidió esperar (HTTP 429): la revisión
                // automática conserva la venta y su número.
                texto = (hayMensaje ? mensajeUsuario.Trim() + "\n" : "") + decia + quedoEnBorrador +
                    "\n\nBradavel conserva la venta y su número para la revisión automática. Puede " +
                    "continuar con la siguiente venta.";
            }
            else
            {
                // Un rechazo del servidor no se soluciona reintentando en un rato: lo resuelve soporte.
                bool revisar = rechazoSiren || ClasesFallaEnvio.EsRechazoDelServidor(claseEnvio, codigoHttpEnvio);
                // revisar chooses between waiting for support and retrying in a few minutes. It
                // also suppresses the line about automatic review, since a server rejection is not
                // fixed by retrying.
                texto = (hayMensaje ? mensajeUsuario.Trim() + "\n" : "") + decia + quedoEnBorrador +
                    "\n\nNO registre esta venta otra vez desde cero. " +
                    (revisar ? "Cuando soporte lo resuelva" : "En unos minutos") +
                    ", en Buscar Facturas seleccione ese borrador y use F8 Reutilizar: Bradavel volverá a " +
                    "preguntar a la DIAN y solo si el documento no llegó lo facturará." +
                    (revisar ? ""
                        : soloGuardar && !soporte ? " Bradavel también lo revisará solo cuando vuelva a facturar con F12 con conexión."
                                                  : " Bradavel también lo revisará solo en los próximos envíos.") +
                    espera +
                    FinalSoporteF12(soporte, ClasesFallaEnvio.PideSoporteSiSeRepite(claseEnvio, codigoHttpEnvio),
                        CategoriaDeLaCausa(confirmacion) == CategoriaFallaServidor.FallaLocal, soloGuardar);
            }
            return texto;
        }

        /// <summary>Causa por la que no se pudo confirmar con la DIAN. Un error al confirmar cede
        /// ante un rechazo ya conocido; después van el sin registro y la espera para reutilizar,
        /// antes del estado de la última consulta.</summary>
        private static CausaEnDuda ClasificarSinConfirmar(ResultadoConfirmacionNumero confirmacion)
        {
            ResultadoLogs ultima = confirmacion.UltimaRespuesta;
            bool rechazo = ultima != null &&
                (ultima.Estado == EstadoLogs.AceptadoAjeno && ultima.AceptadoNoComparable ||
                    ClasesFallaEnvio.CategoriaDeLogs(ultima) == CategoriaFallaServidor.Rechazo);
            // A local error while confirming yields to a rejection that is already known, so the
            // rejection is what gets reported.
            if (confirmacion.ErrorAlConfirmar && !rechazo) return CausaEnDuda.ErrorAlConfirmar;
            // SinRegistro is checked before the reuse wait, so a missing record wins even when a
            // wait is still running.
            if (ultima != null && ultima.Estado == EstadoLogs.SinRegistro) return CausaEnDuda.SinRegistro;
            // A pending wait before reuse outranks the state of the last query.
            if (confirmacion.SegundosParaReutilizar > 0) return CausaEnDuda.EdadMinima;
            // Fila sin intentos (nunca se consultó: debería ser 'Pendiente' o 'En proceso')
            // no puede caer en la rama cuyo mensaje dice que la ÚLTIMA consulta respondió.
            if (confirmacion.UltimaRespuesta == null) return CausaEnDuda.Otra;
            switch (confirmacion.UltimaRespuesta.Estado)
            {
                case EstadoLogs.SinConexion: return CausaEnDuda.SinConexion;
                case EstadoLogs.Timeout: return CausaEnDuda.Timeout;
                case EstadoLogs.RespuestaIlegible: return CausaEnDuda.RespuestaIlegible;
                case EstadoLogs.Pendiente: return CausaEnDuda.Pendiente;
                case EstadoLogs.AceptadoAjeno:
                    // Un aceptado que no se puede atar a esta venta se dice como tal.
                    return confirmacion.UltimaRespuesta.AceptadoNoComparable
                        ? CausaEnDuda.AceptadoNoComparable : CausaEnDuda.Otra;
                // En proceso has no cause of its own and falls to Otra.
                case EstadoLogs.EnProceso: break;
            }
            return CausaEnDuda.Otra;
        }

        /// <summary>Categoría de lo que dejó sin confirmar la ÚLTIMA consulta (null = no se
        /// estableció).</summary>
        private static CategoriaFallaServidor? CategoriaDeLaCausa(ResultadoConfirmacionNumero confirmacion)
        {
            // Only connectivity causes take the category of the last log. A local error always
            // counts as FallaLocal, and every other cause has no category.
            switch (ClasificarSinConfirmar(confirmacion))
            {
                case CausaEnDuda.SinConexion:
                case CausaEnDuda.Timeout:
                case CausaEnDuda.RespuestaIlegible:
                    return ClasesFallaEnvio.CategoriaDeLogs(confirmacion.UltimaRespuesta);
                case CausaEnDuda.ErrorAlConfirmar:
                    return CategoriaFallaServidor.FallaLocal;
                default:
                    return null;
            }
        }

        /// <summary>«No se pudo confirmar si &lt;queSeConsulta&gt; llegó»: la frase de la causa
        /// según la última consulta. Una excepción al confirmar se dice como la falla local que es.
        /// <paramref name="trasElEnvio"/> antepone un «Después, » a las causas para el mensaje
        /// posterior al envío. <paramref name="categoriaDelEnvio"/> es la categoría con la que cerró
        /// el envío: si la consulta da esa misma, no se repite la causa.</summary>
        private static string CausaSinConfirmar(ResultadoConfirmacionNumero confirmacion, string queSeConsulta,
            bool trasElEnvio = false, CategoriaFallaServidor? categoriaDelEnvio = null)
        {
            string consultas = ConsultasEnSegundos(confirmacion.Intentos, confirmacion.SegundosConsultando);
            string siLlego = " si " + queSeConsulta + " llegó.";
            // Cola de la oración: «, así que no se pudo confirmar … si … llegó.»
            string darCausa = (trasElEnvio ? ", así que no se pudo confirmar" : ", así que no se pudo confirmar con la DIAN") +
                siLlego;
            string continuacion = trasElEnvio ? "Después, al consultar a la DIAN, " : "";
            CausaEnDuda causa = ClasificarSinConfirmar(confirmacion);
            CategoriaFallaServidor? categoria = CategoriaDeLaCausa(confirmacion);
            // The repeat is skipped only when both categories exist and match. A null query
            // category never matches.
            if (trasElEnvio && categoriaDelEnvio != null && categoria == categoriaDelEnvio)
            {
                // El envío ya dejó dicha esa causa: la consulta posterior no sumó nada nuevo,
                // así que no se repite.
                return confirmacion.AlgunaConsultaRespondio
                    ? continuacion + "volvió a pasar lo mismo (" + consultas + "), así que no se pudo confirmar" + siLlego
                    : "Tampoco se pudo consultar a la DIAN (" + consultas + "), así que no se pudo confirmar" + siLlego;
            }
            // SinRegistro and EdadMinima ignore trasElEnvio and always read as sentences of their
            // own.
            switch (causa)
            {
                case CausaEnDuda.ErrorAlConfirmar:
                    return (trasElEnvio ? "Después, Bradavel" : "Bradavel") + " no pudo terminar de confirmar si " +
                        queSeConsulta + " llegó a la DIAN" + (confirmacion.Intentos > 0 ? " (" + consultas + ")" : "") + ".";
                case CausaEnDuda.SinConexion:
                    return (trasElEnvio ? continuacion + "no hubo conexión" : "No hay conexión") +
                        " con el servidor de facturación electrónica (" + consultas +
                        (confirmacion.AlgunaConsultaRespondio ? "" : ", sin respuesta") + ")" + darCausa;
                case CausaEnDuda.Timeout:
                    return (trasElEnvio ? continuacion + "el" : "El") +
                        " servidor de facturación electrónica no respondió a tiempo (" + consultas + ")" + darCausa;
                case CausaEnDuda.RespuestaIlegible:
                    if (categoria == CategoriaFallaServidor.FallaLocal)
                        return (trasElEnvio ? "Después, Bradavel" : "Bradavel") +
                            " no pudo completar la consulta a la DIAN (" + consultas + "), así que no se pudo confirmar" + siLlego;
                    // The phrase is expected to be non-empty, because its first character is
                    // capitalized when it opens the message.
                    string frase = FraseRespuestaIlegible(confirmacion.UltimaRespuesta.CodigoHttp);
                    // After a send the phrase continues "Después, …" in lowercase. Standing alone,
                    // only its first letter is raised, using Colombian culture.
                    return (trasElEnvio ? continuacion + frase : char.ToUpper(frase[0], CulturaCO) + frase.Substring(1)) +
                        " (HTTP " + confirmacion.UltimaRespuesta.CodigoHttp.ToString(CultureInfo.InvariantCulture) + ", " + consultas + ")" + darCausa +
                        (categoria == CategoriaFallaServidor.NoDisponible ? " No es un problema de su internet." : "");
                case CausaEnDuda.Pendiente:
                    return (trasElEnvio ? "Después, el servidor" : "El servidor") +
                        " devolvió un registro sin estado fiscal concluyente (" + consultas + "), así que no se pudo confirmar" + siLlego;
                case CausaEnDuda.SinRegistro:
                    return "El servidor de facturación electrónica no muestra un registro " +
                        ConDe(queSeConsulta) + ". Aún se desconoce si lo recibió la DIAN.";
                case CausaEnDuda.EdadMinima:
                    return "Bradavel volverá a revisar el número. Todavía no se ha confirmado si la DIAN " +
                        "recibió el documento.";
                case CausaEnDuda.AceptadoNoComparable:
                    return (trasElEnvio
                            ? "Después, el número " + confirmacion.Documento + " apareció aceptado"
                            : "El número " + confirmacion.Documento + " aparece aceptado") +
                        " en la DIAN, pero la información recibida no permite comprobar si ese " +
                        "documento es esta venta.";
                default:
                    return (trasElEnvio ? "Después, no se pudo" : "No se pudo") +
                        " confirmar con la DIAN" + siLlego;
            }
        }

        /// <summary>Cierre del mensaje cuando no se pudo confirmar: qué hacer después con la
        /// tecla <paramref name="tecla"/> según la causa.</summary>
        private static string CierreSinConfirmar(ResultadoConfirmacionNumero confirmacion, string tecla)
        {
            // Rejections and local failures are handled after the switch, through the category.
            // Cases that break out of the switch end up there as well.
            switch (ClasificarSinConfirmar(confirmacion))
            {
                case CausaEnDuda.SinRegistro:
                    return " Bradavel conserva la venta y su número para la revisión automática. Puede " +
                        "continuar con la siguiente venta.";
                case CausaEnDuda.RespuestaIlegible:
                    // UltimaRespuesta is non-null here, because RespuestaIlegible only comes from
                    // its state. HTTP 429 is handled like SinRegistro: the server asked to wait,
                    // and the automatic review will retry.
                    if (confirmacion.UltimaRespuesta.CodigoHttp == 429)
                        return " Bradavel conserva la venta y su número para la revisión automática. Puede " +
                            "continuar con la siguiente venta.";
                    break;
                case CausaEnDuda.SinConexion:
                    return " Cuando vuelva la conexión, use " + tecla + " de nuevo sobre este borrador.";
                case CausaEnDuda.EdadMinima:
                    return " Podrá intentarlo de nuevo a partir de las " +
                        DateTime.Now.AddSeconds(confirmacion.SegundosParaReutilizar).ToString("HH:mm:ss", CulturaCO) + ".";
                case CausaEnDuda.AceptadoNoComparable:
                    return " Contacte a soporte.\n\nEnvíe una foto de este mensaje a soporte.";
                case CausaEnDuda.Pendiente:
                    // A pending result from this same send will not change on retry, so support is
                    // asked for instead.
                    if (confirmacion.UltimaRespuesta != null && confirmacion.UltimaRespuesta.EsDeEsteEnvio)
                        return " Esa respuesta no cambia aunque vuelva a usar " + tecla + ": contacte a soporte." +
                            "\n\nEnvíe una foto de este mensaje a soporte.";
                    break;
            }
            // The generic retry advice is the fallback when no category applies.
            CategoriaFallaServidor? categoria = CategoriaDeLaCausa(confirmacion);
            if (categoria == CategoriaFallaServidor.Rechazo)
                return " Cuando soporte lo resuelva, use " + tecla + " de nuevo sobre este borrador." +
                    "\n\nEnvíe una foto de este mensaje a soporte.";
            if (categoria == CategoriaFallaServidor.FallaLocal)
                return " Intente de nuevo en unos minutos con " + tecla +
                    ". Si el error se repite, envíe una foto de este mensaje a soporte.";
            return " Intente de nuevo en unos minutos con " + tecla + ".";
        }

        /// <summary>«2 consultas en 5 segundos», o «… en menos de 1 segundo».</summary>
        private static string ConsultasEnSegundos(int consultas, int segundos)
            => Entero(consultas) + (consultas == 1 ? " consulta" : " consultas") + " en " +
               (segundos < 1 ? "menos de 1 segundo" : Entero(segundos) + (segundos == 1 ? " segundo" : " segundos"));

        /// <summary>Antepone «de» a lo consultado, contraído en «del» si empieza por «el ».</summary>
        private static string ConDe(string queSeConsulta)
            => queSeConsulta.StartsWith("el ", StringComparison.Ordinal)
                ? "del " + queSeConsulta.Substring(3)
                : "de " + queSeConsulta;

        /// <summary>La DIAN aceptó el número y esa misma venta ya está facturada con otro: hay dos
        /// documentos aceptados por una venta. El número no se vuelve a usar.</summary>
        public static string F12VentaDuplicada(ResultadoConfirmacionNumero confirmacion)
            => "La DIAN aceptó " + confirmacion.Documento + " (borrador " +
               DescribirBorrador(confirmacion.NumeroBorrador, confirmacion.IdBorrador, confirmacion.FechaBorrador) +
               ") y esa misma venta ya está facturada con otro número. Hay dos documentos aceptados por " +
               "una venta: anule uno con nota crédito.\n\n" +
               "NO facture esta venta otra vez (ni desde cero ni con F8 Reutilizar). El número " +
               confirmacion.Documento + " no se volverá a usar. Contacte a soporte.\n\n" +
               "Envíe una foto de este mensaje a soporte.";

        /// <summary>La DIAN aceptó el número y corresponde a un borrador ANULADO en Bradavel: no se
        /// reutiliza ni se factura de nuevo.</summary>
        public static string F12AceptadoDeBorradorAnulado(ResultadoConfirmacionNumero confirmacion)
            => "La DIAN tiene aceptado " + confirmacion.Documento + ", que corresponde a un borrador " +
               "ANULADO en Bradavel (" + DescribirBorrador(confirmacion.NumeroBorrador, confirmacion.IdBorrador,
               confirmacion.FechaBorrador) + "). El número no se volverá a usar. No facture esta venta de " +
               "nuevo: contacte a soporte.\n\n" +
               "Envíe una foto de este mensaje a soporte.";

        /// <summary>El número de esta venta ya lo tiene otro documento en la DIAN: el número no se
        /// vuelve a usar y la venta se factura de nuevo con F8 Reutilizar.</summary>
        public static string F12Ocupado(ResultadoConfirmacionNumero confirmacion)
        {
            string borrador = DescribirBorrador(confirmacion.NumeroBorrador, confirmacion.IdBorrador, confirmacion.FechaBorrador);
            return
                "El número " + confirmacion.Documento + " ya lo tiene otro documento en la DIAN, " +
                "distinto de esta venta. El número no se volverá a usar.\n\n" +
                "La venta quedó guardada como el borrador " + borrador +
                " y puede facturarse de nuevo con F8 Reutilizar (saldrá con otro número). El pago se " +
                "registrará en caja cuando la venta quede facturada con F8 Reutilizar. Si ya recibió el " +
                "dinero, no lo cobre de nuevo." + FraseComprobanteImpreso(confirmacion.NumeroBorrador) +
                " Contacte a soporte.\n\n" +
                "Envíe una foto de este mensaje a soporte.";
        }

        /// <summary>
        /// When a user message is given, it becomes its own paragraph. A blank or null message adds
        /// nothing.
        /// </summary>
        private static string PrimerParrafo(string mensajeUsuario)
            => string.IsNullOrWhiteSpace(mensajeUsuario) ? "" : mensajeUsuario.Trim() + "\n\n";

        /// <summary>Mensaje que aparece en la pantalla mientras se consulta a la DIAN por un
        /// envío sin confirmar («Revisando envíos anteriores sin confirmar (2 de 3)…»).</summary>
        public static string MensajeRevision(string documento, string numeroBorrador, int idBorrador,
            DateTime fechaBorrador, int indice, int total)
            => "Revisando envíos anteriores sin confirmar (" + Entero(indice) + " de " + Entero(total) +
               "): consultando a la DIAN si el documento " + documento + " del borrador " +
               DescribirBorrador(numeroBorrador, idBorrador, fechaBorrador) + " llegó...";

        /// <summary>La DIAN sí tenía el documento del borrador aunque no se recibió su respuesta:
        /// quedó registrado como la factura <paramref name="numeroFactura"/>.
        /// <paramref name="resumen"/> se agrega al final.</summary>
        public static string RevisionPromovido(string numeroBorrador, int idBorrador, DateTime fechaBorrador,
            string numeroFactura, string resumen)
            => "El borrador " + DescribirBorrador(numeroBorrador, idBorrador, fechaBorrador) + " había " +
               "quedado sin respuesta de la DIAN, pero la DIAN sí lo aceptó: quedó registrado como la " +
               "factura " + numeroFactura + ".\n\n" +
               "Si esta venta se volvió a facturar con otro número, anule una de las dos con nota crédito." + resumen;

        /// <summary>RevisionPromovido más lo que pasó con la copia: descartada si era de la misma
        /// venta, o aviso de número ocupado si era de otra venta.</summary>
        public static string RevisionDuenoPromovido(string numeroBorradorDueno, int idDueno, DateTime fechaDueno,
            string numeroFactura, string resumen, string numeroBorradorCopia, int idCopia, DateTime fechaCopia,
            bool copiaDescartada, bool filaOcupada)
        {
            // The copy's name is built once and used only in the branch that applies.
            string nombreCopia = DescribirBorrador(numeroBorradorCopia, idCopia, fechaCopia);
            // Being discarded takes precedence over being occupied. When neither applies, nothing
            // is added to RevisionPromovido.
            return RevisionPromovido(numeroBorradorDueno, idDueno, fechaDueno, numeroFactura, resumen) +
                (copiaDescartada
                    ? "\n\nEl borrador " + nombreCopia + " era una copia de esa misma venta y quedó " +
                      "descartado: no lo facture."
                    : filaOcupada
                        ? "\n\nEl borrador " + nombreCopia + " es de OTRA venta y tenía ese mismo número: " +
                          "el número quedó ocupado. Si esa venta no quedó facturada, factúrela con F8 Reutilizar."
                        : "");
        }

        /// <summary>Borrador descartado porque su venta ya quedó facturada: como raíz (por una copia
        /// posterior) o como copia (por su intento anterior).</summary>
        public static string RevisionCopiaDescartada(string numeroBorrador, int idBorrador, DateTime fechaBorrador,
            string numeroFactura, bool esRaiz = false)
        {
            // A blank invoice number is shown as "(sin número)" so the sentence still reads
            // correctly.
            string factura = string.IsNullOrWhiteSpace(numeroFactura) ? "(sin número)" : numeroFactura.Trim();
            if (esRaiz)
                return "La venta del borrador " + DescribirBorrador(numeroBorrador, idBorrador, fechaBorrador) +
                    " ya quedó facturada como " + factura + " por una copia posterior de la misma venta " +
                    "(F8 Reutilizar): el borrador quedó cerrado y no se facturará. No lo reutilice.";
            return "El borrador " + DescribirBorrador(numeroBorrador, idBorrador, fechaBorrador) +
                " era una copia de una venta que ya quedó facturada como " + factura + " (su intento anterior): " +
                "quedó descartado y no se facturará. No lo reutilice.";
        }

        /// <summary>La DIAN ya tiene el número del intento anterior de la venta pero no se pudo
        /// confirmar: la copia queda en espera y no se envía.</summary>
        public static string RevisionCopiaPendienteRegla90(string documento, int idRaiz,
            string numeroBorradorCopia, int idCopia, DateTime fechaCopia, string motivo)
            => "La DIAN ya tiene el número " + documento + ", que era del intento anterior de esta misma " +
               "venta, pero no se pudo confirmar" +
               (string.IsNullOrWhiteSpace(motivo) ? "." : ": " + motivo.Trim().TrimEnd('.') + ".") + "\n\n" +
               "La copia " + DescribirBorrador(numeroBorradorCopia, idCopia, fechaCopia) + " queda en espera " +
               "y NO se envía; Bradavel seguirá intentando registrar la venta original en los próximos envíos. " +
               "No facture esa venta de nuevo ni reutilice la copia.\n\n" +
               "Envíe una foto de este mensaje a soporte.";
    }
}
