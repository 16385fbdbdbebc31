using System;
using FacturacionWindows.Models;

namespace FacturacionWindows.Utilidades
{
    /// <summary>
    /// Mensajes que explican, en lenguaje de usuario, los estados de confirmación del
    /// número de un envío frente a la DIAN y las decisiones de reutilizar/duplicar.
    /// Objetivo: que un usuario de caja nunca quede con un "No sé, pregunte a soporte"
    /// cuando hay algo accionable, y que entienda el por qué de cada cosa.
    /// </summary>
    public static partial class TextosConfirmacionNumero
    {
        /// <summary>La DIAN aceptó el documento de una venta que ya estaba facturada: quedan dos
        /// documentos aceptados por una sola venta y la venta se guardó como borrador.</summary>
        public static string F12VentaNuevaDuplicada(string documento, string numeroFacturaReal,
                                                    string numeroBorrador, int idBorrador,
                                                    DateTime fechaBorrador)
        {
            // A blank invoice number leaves out only the "como X" clause. Otherwise the value is
            // trimmed before it is inserted.
            return "La DIAN aceptó el documento " + documento + " de esta venta, pero esta misma venta ya estaba facturada" +
                   (string.IsNullOrWhiteSpace(numeroFacturaReal) ? "" : " como " + numeroFacturaReal.Trim()) + ": hay dos documentos aceptados por una sola venta." +
                   "\n\nEl número " + documento + " quedó ocupado y la venta quedó guardada como el borrador " +
                   DescribirBorrador(numeroBorrador, idBorrador, fechaBorrador) + ". " +
                   "NO facture esta venta de nuevo: anule uno de los dos documentos con nota crédito. Contacte a soporte." +
                   "\n\nEnvíe una foto de este mensaje a soporte.";
        }

        /// <summary>Mientras se enviaba el documento, su número quedó registrado en otra factura con el
        /// mismo cliente y total; esta venta se cerró como borrador sin facturarse.</summary>
        public static string F12CerradaPorOtraFilaMismaVenta(string documento, string numeroFactura,
                                                             string nombreBorrador, string numeroBorrador)
        {
            // Without a draft name, the generic word "borrador" is shown and the printed-receipt
            // sentence is skipped, since there is nothing to name on the receipt.
            bool tieneBorrador = !string.IsNullOrWhiteSpace(nombreBorrador);
            return "Mientras se enviaba este documento, el número " + documento + " quedó registrado en " +
                   (string.IsNullOrWhiteSpace(numeroFactura) ? "otra factura" : "la factura " + numeroFactura.Trim()) +
                   ", que tiene el mismo cliente y total que esta venta; esta venta se cerró como " +
                   (tieneBorrador ? nombreBorrador.Trim() : "borrador") + " (no se facturó)." +
                   (tieneBorrador ? FraseComprobanteImpreso(numeroBorrador) : "") + " Si ya recibió el dinero, no lo cobre de nuevo." +
                   "\n\nRevise en Buscar Facturas si es la misma venta; si no lo es, factúrela con F8 Reutilizar." +
                   "\n\nEnvíe una foto de este mensaje a soporte.";
        }

        // -------- Revisión automática de borradores -----------------------------------

        public static string RevisionOcupado(string numeroBorrador, int idBorrador, DateTime fechaBorrador,
                                             string documento)
        {
            string borrador = DescribirBorrador(numeroBorrador, idBorrador, fechaBorrador);
            return "El borrador " + borrador + " tenía el número " + documento +
                   ", pero en la DIAN ese número lo tiene otro documento. El número no se volverá a usar." +
                   "\n\nRevise si esa venta quedó facturada con otro número; si no, factúrela con F8 Reutilizar.";
        }

        /// <summary>El número que usó el borrador está ocupado por un documento en la DIAN y no se pudo
        /// confirmar si ese documento es el de esa venta. También le recuerda a la caja que no
        /// re-digite la venta desde cero.</summary>
        public static string RevisionOcupadoSinConcluir(string numeroBorrador, int idBorrador,
                                                        DateTime fechaBorrador, string documento)
        {
            return "El borrador " + DescribirBorrador(numeroBorrador, idBorrador, fechaBorrador) +
                   " tenía el número " + documento + ". La DIAN tiene un documento con ese número y " +
                   "no se pudo confirmar si es el de esa venta; el número no se volverá a usar." +
                   "\n\nNo se sabe si esa venta ya quedó facturada: no la registre otra vez desde cero, " +
                   "y antes de facturarla con F8 Reutilizar envíe una foto de este mensaje a soporte.";
        }

        /// <summary>La DIAN tiene el documento del borrador, pero el número ya lo tomó otra venta;
        /// se resolverá cuando esa venta reciba respuesta.</summary>
        public static string RevisionLibreEnUso(string numeroBorrador, int idBorrador, DateTime fechaBorrador,
                                                string documento)
        {
            string borrador = DescribirBorrador(numeroBorrador, idBorrador, fechaBorrador);
            return "La DIAN sí tiene " + documento + " (borrador " + borrador + "), pero ese número " +
                   "ya lo tomó otra venta; Bradavel lo resolverá cuando esa venta reciba respuesta. No " +
                   "facture de nuevo la venta de ese borrador.";
        }

        /// <summary>Se retiró un número después de que la DIAN lo rechazara en varias ventas distintas;
        /// las próximas ventas salen con otros números.</summary>
        public static string AvisoLibreRetiradoPorRechazos(string documento)
        {
            // The count is the literal 3 formatted through Entero. It is not taken from any
            // parameter, so the text does not follow a changed retirement threshold.
            return "La DIAN rechazó el número " + documento + " en " + Entero(3) + " ventas distintas, así que Bradavel dejó de usarlo y las próximas ventas saldrán con otros números." +
                   "\n\nEnvíe una foto de este mensaje a soporte.";
        }

        public static string RevisionRechazadoTrasValidacion(string numeroBorrador, int idBorrador,
                                                             DateTime fechaBorrador, string documento)
        {
            string borrador = DescribirBorrador(numeroBorrador, idBorrador, fechaBorrador);
            return "La DIAN terminó de validar el documento " + documento + " del borrador " + borrador +
                   " y lo rechazó: la venta de ese borrador NO quedó facturada y el número " + documento +
                   " no se consumió." +
                   "\n\nPara facturarla, corrija lo que rechazó la DIAN (el motivo está en el detalle técnico de este mensaje) y en Buscar Facturas use F8 Reutilizar sobre ese borrador. El pago se registrará en caja cuando la venta quede facturada con F8 Reutilizar. Si ya recibió el dinero, no lo cobre de nuevo.";
        }

        /// <summary>La DIAN aceptó el documento del borrador, pero su venta ya quedó facturada con otro
        /// número. Hay dos documentos aceptados por una sola venta: acción administrativa; NO
        /// facturar. No hay que reenviar nada, por eso no se ofrece F8 Reutilizar.</summary>
        public static string RevisionVentaDuplicada(string numeroBorrador, int idBorrador,
                                                    DateTime fechaBorrador, string documento)
        {
            string borrador = DescribirBorrador(numeroBorrador, idBorrador, fechaBorrador);
            return "La DIAN aceptó " + documento + " (borrador " + borrador + ") y esa misma venta " +
                   "ya está facturada con otro número. Hay dos documentos aceptados por una venta: " +
                   "anule uno con nota crédito. NO facture esta venta otra vez. Contacte a soporte." +
                   "\n\nEnvíe una foto de este mensaje a soporte.";
        }

        /// <summary>El número del borrador hoy pertenece a otra venta; si la venta del borrador no quedó
        /// facturada, se ofrece F8 Reutilizar.</summary>
        public static string RevisionNumeroDeOtraVenta(string numeroBorrador, int idBorrador,
                                                       DateTime fechaBorrador, string documento)
        {
            string borrador = DescribirBorrador(numeroBorrador, idBorrador, fechaBorrador);
            return "El borrador " + borrador + " tenía el número " + documento + ", que hoy es de OTRA venta. Si la venta del borrador no quedó facturada, use F8 Reutilizar.";
        }

        /// <summary>La DIAN aceptó el documento de la venta y existe una copia de esa misma venta
        /// guardada como PENDIENTE de envío. Esa copia no debe enviarse: nunca se envía un
        /// consecutivo que la DIAN ya aceptó.</summary>
        public static string RevisionCopiaPendiente(string numeroBorrador, int idBorrador,
                                                    DateTime fechaBorrador, string documento)
        {
            string borrador = DescribirBorrador(numeroBorrador, idBorrador, fechaBorrador);
            return "La DIAN aceptó " + documento + " (borrador " + borrador + "), pero esa " +
                   "misma venta tiene una copia guardada como PENDIENTE de envío. Esa copia NO " +
                   "debe enviarse a la DIAN: contacte a soporte para retirarla. Bradavel registrará " +
                   "la venta original cuando la copia quede anulada." +
                   "\n\nEnvíe una foto de este mensaje a soporte.";
        }

        public static string RevisionPendiente(string numeroBorrador, int idBorrador, DateTime fechaBorrador,
                                               int horas, string documento)
        {
            // From 48 hours on, the text stops promising further automatic queries. The threshold
            // is inclusive, so exactly 48 hours already counts as past the period.
            bool pasadoElPlazo = horas >= 48;
            return "El borrador " + DescribirBorrador(numeroBorrador, idBorrador, fechaBorrador) +
                   " lleva " + Entero(horas) + " horas pendiente de respuesta de la DIAN con el número " + documento +
                   (pasadoElPlazo ? ". " : "; Bradavel seguirá consultándolo en los próximos envíos. ") +
                   CierreSoporteEnValidacion(horas, horasYaDichas: true);
        }

        /// <summary>El número del borrador quedó en la DIAN con estado "En proceso": la validación
        /// sigue en curso y el número no se puede reutilizar ni reenviar.</summary>
        public static string RevisionEnProceso(string numeroBorrador, int idBorrador, DateTime fechaBorrador,
                                               int horas, string documento)
        {
            // Same inclusive 48-hour cutoff as RevisionPendiente. Before it, the message adds that
            // the program keeps querying, and the closing text is chosen by
            // CierreSoporteEnValidacion from the same hour count.
            bool pasadoElPlazo = horas >= 48;
            return "El borrador " + DescribirBorrador(numeroBorrador, idBorrador, fechaBorrador) +
                   " lleva " + Entero(horas) + " horas en validación en la DIAN con el número " + documento +
                   " (estado 'En proceso')" + (pasadoElPlazo ? "" : "; Bradavel seguirá consultándolo en los próximos envíos") +
                   ". No lo reutilice ni lo reenvíe. " + CierreSoporteEnValidacion(horas, horasYaDichas: true);
        }

        // -------- Confirmación y borrado de la nota crédito de una anulación (F9) ------------

        /// <summary>Aviso para una anulación F9 cuya Nota Crédito quedó en validación en la DIAN
        /// (estado "En proceso"). Registrar otra crearía una segunda nota. Si además llevaba
        /// reembolso, avisa de no entregarlo a la espera de soporte.</summary>
        public static string NotaCreditoEnProceso(string numeroNotaCredito, bool? conReembolso)
        {
            string aviso = "";
            // A nullable bool with three cases. true means there was a refund, so it is withheld
            // outright. null means it is unknown whether there was a refund, so the advice is
            // conditional. false adds no refund line.
            if (conReembolso == true)
                aviso = "\n\nNo entregue el reembolso al cliente hasta que soporte lo confirme.";
            else if (conReembolso == null)
                aviso = "\n\nSi esta anulación tiene reembolso al cliente y todavía no lo ha entregado, no lo entregue hasta que soporte lo confirme.";
            // A null number is turned into an empty string before Trim, so a missing number prints
            // as an empty "No. " and does not throw.
            return "La DIAN recibió la Nota Crédito No. " + (numeroNotaCredito ?? "").Trim() +
                   " y todavía la está validando (estado 'En proceso')." +
                   "\n\nLa nota quedó guardada en Bradavel: NO registre otra nota crédito por esta operación. Contacte a soporte para que confirme con la DIAN cómo quedó." +
                   aviso +
                   "\n\nEnvíe una foto de este mensaje a soporte.";
        }

        /// <summary>Título del aviso de nota crédito eliminada, según la causa. Único para no
        /// repetirlo en los varios diálogos del trámite: cambiarlo aquí lo cambian a la vez todos.</summary>
        public static string TituloNotaCreditoEliminada(CausaBorradoNotaCredito causa)
        {
            // NoLlego and ServidorNoDisponible share the "not sent" title. Any other value,
            // including causes added later, falls to the "unconfirmed" title, which is the
            // cautious reading.
            switch (causa)
            {
                case CausaBorradoNotaCredito.Rechazo: return TITULO_NC_RECHAZADA;
                case CausaBorradoNotaCredito.NoLlego:
                case CausaBorradoNotaCredito.ServidorNoDisponible: return TITULO_NC_NO_ENVIADA;
                default: return TITULO_NC_SIN_CONFIRMAR;
            }
        }

        /// <summary>Detalle del caso ambiguo: distingue si la DIAN respondió que el número ya fue
        /// procesado o si simplemente no confirmó la nota.</summary>
        public static string CausaNotaCreditoSinConfirmar(string numeroNotaCredito, bool numeroYaProcesado)
        {
            return numeroYaProcesado
                ? "La DIAN respondió que el número " + (numeroNotaCredito ?? "").Trim() + " ya fue procesado."
                : "La DIAN no confirmó si aceptó la nota.";
        }

        /// <summary>Aviso de que se borró la nota crédito porque no se confirmó en la DIAN (rechazada,
        /// no enviada o sin confirmar). Deja claro que la Factura vuelve a estar activa y qué revisar
        /// antes de registrarla otra vez.</summary>
        public static string NotaCreditoEliminada(CausaBorradoNotaCredito causa, string numeroNotaCredito,
                                                  string causaTexto, int cantidadComprobantesEgreso,
                                                  bool anulacionF9, bool sinConexion,
                                                  bool conFoto)
        {
            string num = (numeroNotaCredito ?? "").Trim();
            string causaLimpia = (causaTexto ?? "").Trim();
            // Zero or a negative count means no refund. The "don't hand it over again" line is
            // only added for an F9 annulment that had at least one outgoing voucher.
            bool hayReembolso = cantidadComprobantesEgreso > 0;
            string reembolso = anulacionF9 && hayReembolso
                ? "\n\nSi ya entregó el reembolso al cliente, no lo entregue otra vez cuando repita la anulación."
                : "";
            string foto = conFoto ? "\n\nEnvíe una foto de este mensaje a soporte." : "";

            switch (causa)
            {
                case CausaBorradoNotaCredito.Rechazo:
                    return "La DIAN rechazó la Nota Crédito No. " + num + "." +
                           "\n\nSe eliminó automáticamente de Bradavel y la Factura vuelve a estar ACTIVA.\n\n" + causaLimpia +
                           reembolso + foto;
                case CausaBorradoNotaCredito.NoLlego:
                    return "La Nota Crédito No. " + num + " no se pudo enviar a la DIAN.\n\n" + causaLimpia +
                           "\n\nSe eliminó automáticamente de Bradavel y la Factura vuelve a estar ACTIVA." +
                           (sinConexion ? " Intente de nuevo cuando vuelva la conexión." : "") + reembolso + foto;
                // This case leaves out the photo request even when conFoto is true. A server
                // outage is resolved by retrying in a few minutes.
                case CausaBorradoNotaCredito.ServidorNoDisponible:
                    return "La Nota Crédito No. " + num + " no se pudo enviar a la DIAN.\n\n" + causaLimpia +
                           "\n\nSe eliminó automáticamente de Bradavel y la Factura vuelve a estar ACTIVA. Intente de nuevo en unos minutos." + reembolso;
                // The unconfirmed case always asks for a photo, whatever conFoto says. It always
                // tells the user not to register the note again, because the tax authority may
                // still hold it even though the note was removed locally.
                default:
                    // With a refund, an F9 annulment gets conditional wording ("if you haven't
                    // handed it over yet"). Other annulments are told outright not to hand it
                    // over.
                    string cierre = hayReembolso
                        ? (anulacionF9
                            ? "\n\nSi todavía no ha entregado el reembolso al cliente, no lo entregue hasta que soporte confirme cómo quedó."
                            : "\n\nNo entregue el reembolso al cliente hasta que soporte confirme cómo quedó.")
                        : "";
                    return "No se pudo confirmar si la DIAN recibió la Nota Crédito No. " + num + ".\n\n" +
                           causaLimpia +
                           "\n\nLa nota se eliminó de Bradavel y la Factura vuelve a estar ACTIVA, pero es posible que la DIAN sí la tenga: NO la registre de nuevo hasta que soporte confirme cómo quedó." +
                           cierre + "\n\nEnvíe una foto de este mensaje a soporte.";
            }
        }

        /// <summary>Causa en lenguaje de caja para un documento soporte que no quedó registrado porque
        /// la respuesta del envío no corresponde al documento enviado.</summary>
        public static string DocumentoSoporteSinConfirmar(string documento)
        {
            return "No se pudo confirmar si la DIAN recibió el documento soporte " + (documento ?? "").Trim() +
                   ": la respuesta del envío no corresponde al documento enviado." +
                   "\n\nEl documento soporte no quedó registrado en Bradavel, pero es posible que la DIAN sí lo tenga: NO lo registre de nuevo hasta que soporte confirme cómo quedó.";
        }

        /// <summary>Pregunta de reintento tras un envío que no alcanzó a la DIAN. Si el paquete ni
        /// siquiera salió, la comunicación con el servidor de facturación falló; si salió, se habla de
        /// no poder confirmar que la DIAN recibió el documento con su número.</summary>
        public static string PreguntaReintentoTrasFalla(ClaseFallaEnvio clase, int codigoHttp, string documento,
                                                        bool envioSalio)
        {
            // When the package never left, there is no document to ask about, so neither the
            // failure class nor the number is used. The text only points to connectivity.
            if (!envioSalio)
                return "No se pudo comunicar con el servidor de facturación electrónica. " +
                       "Verifique su conexión a internet.\n\n" +
                       "Oprima Sí para intentar de nuevo la consulta a la DIAN, o No para dejar de intentar.";

            string info = DescribirFalla(clase, codigoHttp);
            // If DescribirFalla returns null or empty text, a generic sentence is used instead, so
            // the message never starts with "No se sabe..." without a cause.
            if (string.IsNullOrEmpty(info)) info = "El servidor de facturación electrónica no confirmó el envío.";
            return info + " No se sabe si la DIAN recibió el documento " + (documento ?? "").Trim() +
                   ".\n\nOprima Sí para consultar de nuevo a la DIAN, o No para dejar de consultar.";
        }

        /// <summary>Pregunta de reintento cuando la DIAN no confirmó el número dentro del tiempo de
        /// espera (timeout): el intento no quedó resuelto y la consulta puede repetirse.</summary>
        public static string PreguntaReintentoDianLenta(string documento)
        {
            return "La DIAN está presentando lentitud o está fuera de servicio y no confirmó si recibió el documento " +
                   (documento ?? "").Trim() + ".\n\nOprima Sí para consultar de nuevo a la DIAN, o No para dejar de consultar.";
        }

        /// <summary>Encabezado de la decisión de F8 ante el intento anterior: previo, en curso y sin
        /// efecto si se continúa. Sin él, el usuario lee "la DIAN respondió X" sin saber que esa
        /// respuesta es de un intento que no terminó.</summary>
        public static string MensajeConsultaF8(string documento, string numeroBorrador, DateTime fechaBorrador)
        {
            return "Antes de continuar: consultando si el intento anterior (" + documento + ", borrador " +
                   NombrarBorrador(numeroBorrador, fechaBorrador) + ") llegó a la DIAN...";
        }

        /// <summary>El intento anterior ya quedó aceptado y registrado como factura.
        /// No hay reutilización posible: solo informarlo.</summary>
        public static string F8YaFacturada(string numeroFactura, string resumen)
        {
            return "El intento anterior de esta venta sí llegó a la DIAN: quedó registrada como " +
                   "la factura " + numeroFactura + ". No hay nada que reutilizar." + resumen;
        }

        /// <summary>El borrador no quedó aceptado y su número está en duda. Se explica qué se sabe del
        /// número y por qué no se crea la copia todavía.</summary>
        public static string F8EnDuda(ResultadoConfirmacionNumero confirmacion)
        {

            // The order of the branches matters. A number held back from the counter is checked
            // first, so even a NumeroYaProcesado class or a rule-90 flag is reported as "not
            // reusable yet". An unpromoted promotion comes before the "already processed" and
            // in-validation cases, because it carries the real fact that the tax authority holds
            // this sale's document.
            if (confirmacion.NumeroRetenidoPorElContador)
            {
                // El número no se cede al contador: o la DIAN lo rechazó (no se consumió) o la venta
                // quedó en validación; en uno y otro caso todavía no se puede volver a usar.
                bool eraRechazo = confirmacion.Clase == ClaseFallaEnvio.RechazoDefinitivo ||
                                  EstadoDeLaUltimaConsulta(confirmacion) == EstadoLogs.RechazadoPropio;
                string motivo = eraRechazo
                    ? "La DIAN rechazó el intento anterior de esta venta (" + confirmacion.Documento +
                      "), así que el número no se consumió, pero todavía no se puede volver a usar: el próximo número de esa numeración se cambió a uno menor en Gestión de Numeraciones."
                    : (confirmacion.BorradorFueraDeLaVentanaDeLogs
                        ? QuePasoBorradorFueraDeLaVentanaDeLogs(confirmacion.Documento) + ". El número todavía no se puede volver a usar: el próximo número de esa numeración se cambió a uno menor en Gestión de Numeraciones."
                        : "Bradavel conserva el número " + confirmacion.Documento + ", que todavía no se puede volver a usar: el próximo número de esa numeración se cambió a uno menor en Gestión de Numeraciones.");
                return motivo + "\n\nNo se crea la copia todavía. Cuando las ventas de esa numeración pasen el número " +
                       confirmacion.Documento + ", use F8 de nuevo sobre este borrador" +
                       (eraRechazo ? ", después de corregir lo que rechazó la DIAN" : "") + ".";
            }
            else if (confirmacion.Promocion != null && !confirmacion.Promocion.Promovido)
            {
                // La DIAN sí tiene el documento de esta misma venta, pero no se pudo registrar como
                // factura: se informa con ese dato real y no se crea la copia.
                if (confirmacion.Promocion.Motivo == "COPIA_EN_VUELO")
                {
                    string nombrado = NombrarBorradorSiSeLeyo(confirmacion.NumeroBorrador, confirmacion.FechaBorrador);
                    return "La DIAN sí tiene el documento " + confirmacion.Documento +
                           " del intento anterior de esta venta" +
                           (nombrado == null ? "" : " (el borrador " + nombrado + ")") +
                           ", y " + MotivoPromocionEnPalabras(confirmacion.Promocion.Motivo,
                                                              confirmacion.Promocion.IdCopiaEnVuelo) +
                           CierreCopiaEnVueloQueBloquea(confirmacion.Promocion.IdCopiaEnVuelo, "F8") +
                           (confirmacion.Promocion.IdCopiaEnVuelo.HasValue
                               ? "\n\nNo se crea la copia: esta venta ya está en la DIAN. No la facture de nuevo."
                               : " Antes de copiar, Bradavel vuelve a consultar la DIAN." +
                                 "\n\nNo se crea la copia: esta venta ya está en la DIAN. NO registre esta venta otra vez desde cero.");
                }
                return "La DIAN sí tiene el documento " + confirmacion.Documento +
                       " del intento anterior de esta venta (el borrador " +
                       NombrarBorrador(confirmacion.NumeroBorrador, confirmacion.FechaBorrador) +
                       "), pero Bradavel no pudo registrarlo ahora como factura." +
                       "\n\nNo se crea la copia: esta venta ya está en la DIAN. No la facture de nuevo; " +
                       ComoSeRegistraLaVentaAceptada(confirmacion.Promocion.Motivo) + " Contacte a soporte." +
                       "\n\nEnvíe una foto de este mensaje a soporte.";
            }
            else if (confirmacion.Clase == ClaseFallaEnvio.NumeroYaProcesado
                     || confirmacion.DeLaRegla90
                     || EstadoDeLaUltimaConsulta(confirmacion) == EstadoLogs.NumeroYaProcesado)
            {
                if (UsaTextoRegla90EnValidacion(confirmacion))
                    return F8Regla90EnValidacion(confirmacion);
                return "La DIAN respondió que el número " + confirmacion.Documento + " del intento anterior (el borrador " +
                       NombrarBorrador(confirmacion.NumeroBorrador, confirmacion.FechaBorrador) +
                       ") ya fue procesado, y todavía no se pudo establecer a qué venta pertenece." +
                       "\n\nNo se crea la copia, para no facturar la misma venta dos veces. Contacte a soporte." +
                       "\n\nEnvíe una foto de este mensaje a soporte.";
            }
            else if (confirmacion.Clase == ClaseFallaEnvio.EnProceso
                     && AceptadoMientrasEnValidacion(confirmacion) != null)
            {
                // Comparación cruzada: el documento está en validación, pero la consulta mostró el
                // número ya aceptado; ese dato se le lleva al usuario.
                return AceptadoMientrasEnValidacion(confirmacion) + "\n\nNo se crea la copia, para no facturar la misma venta dos veces." +
                       " Contacte a soporte.\n\nEnvíe una foto de este mensaje a soporte.";
            }
            else if (confirmacion.Clase == ClaseFallaEnvio.EnProceso)
            {
                // Integer division truncates: 2,879 minutes gives 47 hours, which is still within
                // the 48-hour period. The 48-hour cutoff only takes effect from 2,880 minutes on.
                int horas = confirmacion.MinutosDesdeInserto / 60;
                return "La DIAN informó que este documento (" + confirmacion.Documento + ", del borrador " +
                       NombrarBorrador(confirmacion.NumeroBorrador, confirmacion.FechaBorrador) +
                       ") está en validación y todavía no aparece aceptado ni rechazado." +
                       "\n\nNo se crea la copia" +
                       (horas >= 48 ? ". " : "; Bradavel lo confirmará solo en los próximos envíos. ") +
                       CierreSoporteEnValidacion(horas, horasYaDichas: false);
            }
            else
            {
                // Resto de los casos (mala comunicación, error técnico, timeout): explica la causa con
                // lenguaje de caja y describe cuál intento previo está en duda.
                string nombrado = NombrarBorradorSiSeLeyo(confirmacion.NumeroBorrador, confirmacion.FechaBorrador);
                bool hayDocumento = !string.IsNullOrEmpty(confirmacion.Documento);
                // Only the parts that exist are included. With a read draft and a document the
                // text is "(DOC, del borrador X)". With a draft but no document it is "(el
                // borrador X)". With no draft it is "(DOC)" or nothing at all.
                string ultimoIntento = "el intento anterior de esta venta" +
                                       (nombrado == null
                                           ? (hayDocumento ? " (" + confirmacion.Documento + ")" : "")
                                           : " (" + (hayDocumento ? confirmacion.Documento + ", del borrador " : "el borrador ") + nombrado + ")");
                return CausaSinConfirmar(confirmacion, ultimoIntento)
                       + "\n\nNo se crea la copia, para no facturar la misma venta dos veces." + CierreSinConfirmar(confirmacion, "F8");
            }
        }

        private static EstadoLogs? EstadoDeLaUltimaConsulta(ResultadoConfirmacionNumero confirmacion)
        {
            // A missing last reply reads as a null state. Comparisons against specific EstadoLogs
            // values are then false, which UsaTextoRegla90EnValidacion treats as "no definitive
            // reading".
            return confirmacion.UltimaRespuesta != null ? (EstadoLogs?)confirmacion.UltimaRespuesta.Estado : null;
        }

        /// <summary>Construye la frase de la comparación cruzada validación/aceptación, cuando la hay.</summary>
        private static string AceptadoMientrasEnValidacion(ResultadoConfirmacionNumero confirmacion)
        {
            var estado = EstadoDeLaUltimaConsulta(confirmacion);
            // Only a foreign acceptance produces the cross-check sentence. A NumeroYaProcesado
            // reading returns null even when EnProcesoAclaradoEnDuda is set, so that case is left
            // to the "already processed" branch of F8EnDuda.
            if (estado == EstadoLogs.AceptadoAjeno)
            {
                string nombrado2 = NombrarBorradorSiSeLeyo(
                    confirmacion.NumeroBorrador, confirmacion.FechaBorrador);
                string basex = "La DIAN tenía el documento " + confirmacion.Documento +
                    (nombrado2 == null ? "" : " (del borrador " + nombrado2 + ")") +
                    " en validación y ahora ese número aparece aceptado";
                // AceptadoNoComparable separates "cannot tell whether it is this document" from
                // "it is another document". Only the second one asserts that the number belongs to
                // someone else.
                return confirmacion.UltimaRespuesta.AceptadoNoComparable
                    ? basex + ", pero la información recibida no permite comprobar si es este mismo documento."
                    : basex + " con otro documento.";
            }
            if (estado == EstadoLogs.NumeroYaProcesado)
                return null;
            // Una consulta anterior encontró el número aceptado o procesado y la de ahora no lo aclaró.
            if (confirmacion.EnProcesoAclaradoEnDuda)
                return "La DIAN tenía en validación el documento " + confirmacion.Documento +
                    " del borrador " + NombrarBorrador(confirmacion.NumeroBorrador, confirmacion.FechaBorrador) +
                    ", y una consulta anterior encontró ese número ya aceptado o procesado, sin poder comprobar que sea el de esta venta." +
                    " La consulta de ahora no lo aclaró.";
            return null;
        }

        /// <summary>Texto de F8 cuando el documento del intento anterior sigue en validación en la
        /// DIAN; distingue el borrador anulado, la regla de los 90 días y la consulta caída.</summary>
        public static string F8EnProceso(ResultadoConfirmacionNumero c, bool borradorAnulado = false)
        {
            // An annulled draft is checked first, because an annulled draft is not reviewed again
            // on its own. That is why it gets the F6 advice instead of the rule-90 or
            // in-validation texts.
            if (borradorAnulado)
                return EnProcesoDeAnulado(c, "No se crea la copia, para no facturar la misma venta dos veces.",
                                          " Use F6 sobre este borrador más tarde para ver en qué quedó.", "F8");

            if (c.EnValidacionTrasRegla90) return F8Regla90EnValidacion(c);

            // Si la consulta en curso se cayó, se explica eso en vez del texto genérico.
            if (ClasesFallaEnvio.CategoriaDeLogs(c.UltimaRespuesta) != null)
                return EnProcesoConConsultaCaida(c,
                    "No se crea la copia, para no facturar la misma venta dos veces.",
                    "F8");

            int horas = c.MinutosDesdeInserto / 60;
            return "La DIAN todavía está validando este documento (" + c.Documento + "); no se puede reutilizar hasta que termine." +
                   (horas >= 48 ? "" : " Bradavel lo confirmará en los próximos envíos.") +
                   "\n\nNo se crea la copia, para no facturar la misma venta dos veces. " +
                   CierreSoporteEnValidacion(horas, horasYaDichas: false);
        }

        /// <summary>Texto de F8 cuando el número quedó acotado por la regla de los 90 días y sigue en
        /// validación en la DIAN: no se puede reutilizar ni copiar.</summary>
        private static string F8Regla90EnValidacion(ResultadoConfirmacionNumero c)
        {
            return HechoRegla90EnValidacion(c) +
                   "\n\nNo se crea la copia, para no facturar la misma venta dos veces. " +
                   "No la vuelva a enviar: Bradavel la revisará en los próximos envíos." +
                   ColaRegla90EnValidacion(c, "F8");
        }

        /// <summary>El hecho de la regla de los 90 días con el documento en validación, por separado
        /// para reutilizarlo con la misma forma.</summary>
        private static string HechoRegla90EnValidacion(ResultadoConfirmacionNumero c)
        {
            string borrador = "el borrador " + NombrarBorrador(c.NumeroBorrador, c.FechaBorrador);
            // Si la consulta que dijo "en proceso" es de este mismo envío, el documento en validación
            // es el de esta venta.
            if (c.UltimaRespuesta != null && EstadoDeLaUltimaConsulta(c) == EstadoLogs.EnProceso
                    && c.UltimaRespuesta.EsDeEsteEnvio)
                return "La DIAN respondió que el número " + c.Documento + " ya fue procesado: es el " +
                       "documento de esta misma venta (" + borrador + "), que la DIAN recibió y todavía está validando.";
            var claseCola = ClasesFallaEnvio.CategoriaDeLogs(c.UltimaRespuesta);
            return "La DIAN respondió que el número " + c.Documento + " ya fue procesado y tiene en validación " +
                   "un documento con ese número (estado 'En proceso'); todavía no se sabe si es el de esta " +
                   "venta (" + borrador + ")." +
                   (claseCola != null
                        ? " Ahora no se pudo consultar si ya terminó: " + CausaDeLaConsultaFallida(c.UltimaRespuesta) + "." +
                          (claseCola == CategoriaFallaServidor.NoDisponible ? " No es un problema de su internet." : "")
                        : "");
        }

        /// <summary>Qué hacer con un caso limitado por la regla de los 90 días: si la consulta fue
        /// rechazada, esperar a soporte y repetir la tecla; si no, el cierre de validación.</summary>
        private static string ColaRegla90EnValidacion(ResultadoConfirmacionNumero c, string tecla)
        {
            // When the query itself was rejected, validation will not resolve it unaided, so the
            // user waits for support and presses the key again. In that case the usual hours-based
            // closing is not used.
            if (ClasesFallaEnvio.CategoriaDeLogs(c.UltimaRespuesta) == CategoriaFallaServidor.Rechazo)
                return " Cuando soporte lo resuelva, use " + tecla + " de nuevo sobre este borrador." +
                       "\n\nEnvíe una foto de este mensaje a soporte.";
            return "\n\n" + CierreSoporteEnValidacion(c.MinutosDesdeInserto / 60, horasYaDichas: false);
        }

        /// <summary>Usa el texto de la regla de los 90 días solo cuando la última consulta no trae una
        /// lectura definitiva (sin consulta, en proceso, sin conexión, timeout, ilegible, sin registro,
        /// solo rechazados o pendiente).</summary>
        private static bool UsaTextoRegla90EnValidacion(ResultadoConfirmacionNumero c)
        {
            if (!c.EnValidacionTrasRegla90)
                return false;
            var estado = EstadoDeLaUltimaConsulta(c);
            // The parentheses close before Pendiente, but since every term is joined by ||, the
            // result is the same: true for a null state or any of the eight listed states. Any
            // other state, such as an accepted or rejected reading, lets F8EnDuda fall through to
            // the generic "already processed" text.
            return (estado == null
                || estado == EstadoLogs.EnProceso
                || estado == EstadoLogs.SinConexion
                || estado == EstadoLogs.Timeout
                || estado == EstadoLogs.RespuestaIlegible
                || estado == EstadoLogs.SinRegistro
                || estado == EstadoLogs.SoloRechazados)
                || estado == EstadoLogs.Pendiente;
        }

        /// <summary>El borrador ya se reutilizó y la copia sigue sin resolverse con la DIAN: crear otra
        /// copia con F8 duplicaría la venta; hay que confirmar primero la copia existente.</summary>
        public static string F8CopiaSinResolver(int idBorrador, CopiaDeBorrador copia)
        {
            string nombrado = "el borrador " + NombrarBorrador(copia.Numero, copia.FechaInserto);
            string msg = "Este borrador ya se reutilizó como " + nombrado;
            string estado = FacturacionWindows.Models.EstadoReservaFactura.Normalizar(copia.EstadoNumeroReservado);
            int horas = copia.MinutosDesdeInserto / 60;
            bool pasadoElPlazo = false;
            // The send counts as still validating if either the diagnostic class is EnProceso or
            // the copy's status code is "98". Only this branch sets pasadoElPlazo, so the photo
            // request at the end and the shortened annulled-copy line apply only here.
            if (DiagnosticoReserva.LeerClase(copia.Diagnostico) == ClaseFallaEnvio.EnProceso
                    || (copia.StatusCode ?? "").Trim() == "98")
            {
                pasadoElPlazo = horas >= 48;
                msg += ", y la DIAN todavía está validando ese envío. No cree otra copia" +
                       (pasadoElPlazo ? ". " + FraseSoportePasadoElPlazo(horas, 48, horasYaDichas: false)
                                       : ": Bradavel lo confirmará automáticamente en los próximos envíos. " +
                                         CierreSoporteEnValidacion(horas, horasYaDichas: false));
            }
            else if (estado == "R")
                msg += ", y ese envío todavía está en curso (o no terminó de registrarse). No cree otra copia: " +
                       "espere unos minutos y use F8 sobre " + nombrado + " para que Bradavel lo confirme con la DIAN.";
            else
                msg += ", y ese intento quedó " + FacturacionWindows.Models.EstadoReservaFactura.Describir(estado) +
                       ". No cree otra copia desde aquí: use F8 sobre " + nombrado +
                       " para que Bradavel lo confirme primero con la DIAN.";
            // An annulled copy still blocks a new copy, because its number is unresolved. The
            // "will confirm it" promise is kept only while the 48-hour period has not passed.
            if (copia.Anulado)
                msg += "\n\nEsa copia está anulada, pero su número sigue sin resolverse" +
                       (pasadoElPlazo ? "." : "; Bradavel lo confirmará en los próximos envíos.");
            if (pasadoElPlazo)
                msg += "\n\nEnvíe una foto de este mensaje a soporte.";
            return msg;
        }

        /// <summary>El número del intento anterior ya lo tiene otro documento en la DIAN: no se vuelve
        /// a usar y la venta se abre como factura nueva con otro número.</summary>
        public static string F8NumeroOcupado(string documento)
        {
            return "El número " + documento + " del intento anterior ya lo tiene otro documento " +
                   "en la DIAN; ese número no se volverá a usar. La venta se abrirá como factura " +
                   "nueva con otro número.";
        }

        /// <summary>F8 no pudo confirmar si el documento del intento anterior es de esta venta. La
        /// pregunta le recuerda que puede terminar con la venta facturada dos veces.</summary>
        public static string F8OcupadoSinConcluir(string documento, string borradorNombrado)
        {
            return "La DIAN tiene un documento con el número " + documento + " del intento anterior de esta venta " +
                   "(borrador " + borradorNombrado + ") y no se pudo confirmar si es esta misma venta: " +
                   "puede que la DIAN ya la tenga facturada." +
                   "\n\nSi continúa, la venta se abrirá para facturarla con un número nuevo y podría " +
                   "quedar facturada dos veces. Envíe una foto de este mensaje a soporte antes de " +
                   "continuar.\n\n¿Está SEGURO de facturarla con un número nuevo?";
        }

        /// <summary>El número del intento anterior quedó en un envío que la DIAN no terminó de validar
        /// y soporte lo cerró: no se vuelve a usar.</summary>
        public static string F8NumeroCerradoTrasEnProceso(string documento)
        {
            return "El número " + documento + " quedó asignado a un envío que la DIAN no terminó de " +
                   "validar y soporte lo cerró; ese número no se volverá a usar. La venta se abrirá " +
                   "como factura nueva con otro número.";
        }

        /// <summary>El borrador ya se reutilizó antes: se pide confirmar antes de crear otra factura
        /// con los mismos datos.</summary>
        public static string F8YaReutilizado(int idBorrador, DateTime fechaCopia, string numeroCopia, int idCopia)
        {
            // The date is formatted with CulturaCO and a fixed pattern, so the text does not
            // depend on the machine's regional settings. For example, 2:05 pm shows as "HH:mm"
            // 14:05.
            string cuando = fechaCopia.ToString("dd/MM/yyyy HH:mm", CulturaCO);
            return "Este borrador ya fue reutilizado el " + cuando + " como el documento " + numeroCopia + "." +
                   "\n\n¿Está SEGURO de crear OTRA factura con los mismos datos?";
        }

        /// <summary>Redacción para el resumen de facturas del mismo borrador, cuando otro intento de la
        /// misma venta hecho con F8 Reutilizar quedó registrado como factura.</summary>
        public static string DescribirHermanaFacturada(string numeroFactura, int idFactura, DateTime fechaIntento)
        {
            return "otro intento de esta misma venta, hecho con F8 Reutilizar el " +
                   fechaIntento.ToString("dd/MM/yyyy HH:mm", CulturaCO) + ", quedó registrado como la factura " +
                   (string.IsNullOrWhiteSpace(numeroFactura) ? "(sin número)" : numeroFactura.Trim()) + ".";
        }

        /// <summary>Añadido autocontenido para el bloqueo de F8 por número compartido: indica qué
        /// factura tiene el número del borrador y si corresponde a esta misma venta (mismo cliente y
        /// total), a otra venta distinta o no se pudo comparar. El resumen común ya fue impreso aparte.</summary>
        public static string DescribirFacturaConElNumero(string numeroFactura, int idFactura, bool? mismaVenta)
        {
            // mismaVenta is a nullable bool. null means the comparison could not be made, so no
            // same-sale or different-sale clause is added at all.
            string conNumero = string.IsNullOrWhiteSpace(numeroFactura)
                ? "otra factura"
                : "la factura " + numeroFactura.Trim();
            string venta = mismaVenta == true
                ? " y es esta misma venta (mismo cliente y total)"
                : (mismaVenta == false ? " y es una venta distinta (otro cliente o total)" : "");
            return "el número de su intento anterior ya está en " + conNumero + venta + ".";
        }

        public static string F8VentaYaFacturada(string descripcion)
        {
            return "Esta venta ya está facturada: " + descripcion + "\n\n¿Está SEGURO de crear OTRA factura con los mismos datos?";
        }

        public static string F8CopiaPendiente(string borradorNombrado, int? idOrigen)
        {
            // A non-null idOrigen marks this draft as a copy of an earlier attempt. It then cannot
            // be reused while that origin attempt is unresolved, and the text names the origin as
            // the blocker.
            if (idOrigen != null)
                return "Esta copia (borrador " + borradorNombrado + ") está pendiente de confirmar con la DIAN y no se puede reutilizar mientras el intento anterior de esta venta siga sin resolverse: " +
                       "facturarla de nuevo podría duplicar la venta. Contacte a soporte." +
                       "\n\nEnvíe una foto de este mensaje a soporte.";
            return "Este borrador (" + borradorNombrado + ") está pendiente de confirmar con la DIAN y no se puede reutilizar: facturarlo de nuevo " +
                   "podría duplicar la venta. Contacte a soporte." +
                   "\n\nEnvíe una foto de este mensaje a soporte.";
        }

        /// <summary>La DIAN ya aceptó el documento de esta venta, pero todavía no quedó registrado como
        /// factura: no se reutiliza ni se factura de nuevo.</summary>
        public static string F8PendienteDeRegistrar(string numeroBorrador, DateTime fechaBorrador, int horas)
        {
            // The threshold here is PRESUPUESTO_RANGOS_RESUMEN_F7, not the literal 48 the
            // validation messages use, so this cutoff moves with that constant. At or above it the
            // "will register it in the next submissions" promise is dropped and
            // CierreSoporteRepesca decides how support is brought in.
            bool pasadoElPlazo = horas >= PRESUPUESTO_RANGOS_RESUMEN_F7;
            return "La DIAN ya tiene aceptado el documento de esta venta (el borrador " +
                   NombrarBorrador(numeroBorrador, fechaBorrador) +
                   "), pero Bradavel todavía no lo registró como factura. No la reutilice ni la facture de nuevo" +
                   (pasadoElPlazo ? ". " : ": Bradavel la registrará en los próximos envíos. ") +
                   CierreSoporteRepesca(horas);
        }

        /// <summary>La DIAN ya aceptó el documento de esta venta, pero el borrador está anulado y por
        /// eso no se registra solo: se remite a soporte.</summary>
        public static string F8PendienteDeRegistrarAnulado(string numeroBorrador, DateTime fechaBorrador)
        {
            return "La DIAN ya tiene aceptado el documento de esta venta (el borrador " +
                   NombrarBorrador(numeroBorrador, fechaBorrador) +
                   ", ANULADO en Bradavel). Como este borrador está anulado, Bradavel no lo registra por su cuenta." +
                   "\n\nNo se crea la copia, para no facturar la misma venta dos veces. No la facture de " +
                   "nuevo: contacte a soporte." +
                   "\n\nEnvíe una foto de este mensaje a soporte.";
        }

        /// <summary>La DIAN tiene un documento con el número del intento anterior que puede ser el de
        /// esta misma venta; mientras se revisa, no se crea la copia ni se reutiliza.</summary>
        public static string F8LibreEnRepesca(string documento, string numeroBorrador, DateTime fechaBorrador, int horas)
        {
            // Same cutoff as F8PendienteDeRegistrar, PRESUPUESTO_RANGOS_RESUMEN_F7. Past it, both
            // the automatic-review promise and the "meanwhile" wording are removed, so the message
            // no longer implies that waiting will resolve it.
            bool pasadoElPlazo = horas >= PRESUPUESTO_RANGOS_RESUMEN_F7;
            return "La DIAN tiene un documento con el número " + documento + " del intento anterior de esta venta (el borrador " +
                   NombrarBorrador(numeroBorrador, fechaBorrador) + ") y puede ser el de esta misma venta" +
                   (pasadoElPlazo ? "." : ": Bradavel lo está revisando en los próximos envíos.") +
                   "\n\nNo se crea la copia, para no facturar la misma venta dos veces. No la facture de nuevo ni use F8 Reutilizar" +
                   (pasadoElPlazo ? ". " : " mientras tanto. ") +
                   CierreSoporteRepesca(horas);
        }

        /// <summary>Igual que el caso anterior, pero con el borrador anulado: no se vuelve a revisar
        /// por sí solo y se remite a soporte.</summary>
        public static string F8LibreOcupadoDeAnulado(string documento, string borradorNombrado)
        {
            return "La DIAN tiene un documento con el número " + documento + " del intento anterior de esta venta " +
                   "(borrador " + borradorNombrado + ", ANULADO en Bradavel) y puede ser el de esta misma venta. " +
                   "Como este borrador está anulado, Bradavel no lo vuelve a revisar por su cuenta." +
                   "\n\nNo se crea la copia, para no facturar la misma venta dos veces. No la facture de " +
                   "nuevo: contacte a soporte." +
                   "\n\nEnvíe una foto de este mensaje a soporte.";
        }
    }
}
