using FacturacionWindows.Models;
using System;
using System.Globalization;

namespace FacturacionWindows.Services
{
    /// <summary>
    /// Cálculo puro de una nota crédito manual: sin SQL, sin UI y sin tocar el objeto recibido. Parte del estado
    /// vigente de la factura.
    ///
    /// Prorrateo:
    ///   - Si la línea viene vinculada al detalle de la factura (Id + Cantidad): cada componente de impuesto =
    ///     componente del detalle × (cantidad de la línea ÷ cantidad facturada).
    ///   - Si la línea es por concepto: cada componente = componente de la factura × (valor de la línea ÷ total
    ///     neto de la factura).
    /// Las retenciones se prorratean sobre el IVA o el subtotal de la nota crédito, redondeadas a peso y topadas
    /// por el remanente de la factura. El excedente a devolver se limita a la plata que el cliente tiene recibida.
    /// </summary>
    internal static class CalculadoraNotaCreditoManual
    {
        /// <summary>
        /// The es-CO culture is fixed so the group and decimal separators do not depend on the
        /// workstation settings.
        /// </summary>
        private static readonly CultureInfo Cultura = CultureInfo.GetCultureInfo("es-CO");

        /// <summary>
        /// Always returns a result. A non-null MensajeBloqueo means the credit note is blocked, and
        /// the fields after the failing check keep their defaults. The checks run in order: invoice
        /// status, inconsistent aggregates, lines, totals, then the cap.
        /// </summary>
        internal static CalculoNotaCreditoManual Calcular(EstadoFacturaParaNotaCredito factura, NotaCreditoManualCommand nc)
        {
            var calculo = new CalculoNotaCreditoManual();
            if (factura == null)
            {
                calculo.MensajeBloqueo = "La factura de venta no existe o fue eliminada.";
                return calculo;
            }
            // The aggregates are copied before any status check, so a blocked result still shows
            // them. The one exception is a null invoice, which returns before this point.
            calculo.NetoVigente = factura.NetoVigente;
            calculo.SaldoPendiente = factura.SaldoPendiente;
            calculo.SumaAbonos = factura.SumaAbonos;
            calculo.SumaReembolsosPrevios = factura.SumaReembolsosPrevios;
            calculo.PlataRecibida = factura.PlataRecibida;

            // Vigencia de la factura.
            if (factura.Anulado)
            {
                calculo.MensajeBloqueo = "La factura de venta No. " + factura.Numero +
                                         " está anulada y no admite notas crédito.";
                return calculo;
            }
            if (factura.EsCotizacionOBorrador)
            {
                calculo.MensajeBloqueo = "El documento No. " + factura.Numero +
                                         " es una cotización o un borrador y no admite notas crédito.";
                return calculo;
            }

            // Un neto pendiente o una plata recibida negativos son datos inconsistentes: se bloquea antes de
            // calcular, con todos los agregados a la vista.
            if (factura.NetoPendiente < 0m || factura.PlataRecibida < 0m)
            {
                calculo.MensajeBloqueo = MensajeDatosInconsistentes(factura);
                calculo.DetalleTecnicoBloqueo = DetalleDatosInconsistentes(factura, null);
                return calculo;
            }

            if (nc == null || nc.Lineas == null || nc.Lineas.Count == 0)
            {
                calculo.MensajeBloqueo = "Al menos un ítem en el detalle es requerido.";
                return calculo;
            }
            decimal totalLineas = 0m;
            foreach (NotaCreditoManualLinea linea in nc.Lineas)
            {
                if (linea.Valor <= 0m)
                {
                    calculo.MensajeBloqueo = "El valor del ítem " + linea.Posicion + " debe ser mayor a cero.";
                    return calculo;
                }
                // A line without a detail Id is allowed and counts as a concept line. A line with
                // an Id must exist in Detalles, which is also what keeps the indexer further down
                // from throwing.
                if (linea.IdFacturasVentaDetalle.HasValue &&
                    !factura.Detalles.ContainsKey(linea.IdFacturasVentaDetalle.Value))
                {
                    calculo.MensajeBloqueo = "El ítem " + linea.Posicion + " no pertenece al detalle de la factura de venta No. " +
                                             factura.Numero + ".";
                    return calculo;
                }
                totalLineas += linea.Valor;
            }
            if (nc.Total <= 0m)
            {
                calculo.MensajeBloqueo = "El total de la nota crédito debe ser mayor a cero.";
                return calculo;
            }
            // Exact decimal equality with no tolerance: 100,000.00 against 99,999.99 items blocks
            // the note.
            if (totalLineas != nc.Total)
            {
                calculo.MensajeBloqueo = "El total de la nota crédito ($" + Pesos(nc.Total) +
                                         ") no coincide con la suma de sus ítems ($" + Pesos(totalLineas) + ").";
                return calculo;
            }
            // La nota crédito no puede superar el valor vigente de la factura.
            if (nc.Total > factura.NetoVigente)
            {
                calculo.MensajeBloqueo = "La nota crédito ($" + Pesos(nc.Total) + ") supera el valor vigente de la factura de venta No. " +
                                         factura.Numero + " ($" + Pesos(factura.NetoVigente) + "): total neto $" + Pesos(factura.TotalNeto) +
                                         " + notas débito $" + Pesos(factura.SumaNotasDebito) + " − notas crédito previas $" +
                                         Pesos(factura.SumaNotasCreditoBrutas) + ".";
                return calculo;
            }

            calculo.DetalleCalculo.Add("Factura " + factura.Numero + ": total neto $" + Cifra(factura.TotalNeto) +
                                       " | IVA $" + Cifra(factura.TotalIva) + " | impoconsumo $" + Cifra(factura.TotalImpuestoConsumo) +
                                       " | impuesto saludable $" + Cifra(factura.TotalImpuestoSaludable) +
                                       " | subtotal $" + Cifra(factura.SubtotalFactura));
            calculo.DetalleCalculo.Add("Notas débito $" + Cifra(factura.SumaNotasDebito) +
                                       " | notas crédito previas $" + Cifra(factura.SumaNotasCreditoBrutas) +
                                       " | valor vigente $" + Cifra(factura.NetoVigente));
            calculo.DetalleCalculo.Add("Retenciones de la factura: ReteIVA $" + Cifra(factura.ReteIva) + " | ReteICA $" +
                                       Cifra(factura.ReteIca) + " | ReteRenta $" + Cifra(factura.ReteRenta) +
                                       " (remanente tras NC previas: $" + Cifra(factura.RemanenteReteIva) + " | $" +
                                       Cifra(factura.RemanenteReteIca) + " | $" + Cifra(factura.RemanenteReteRenta) + ")");

            // Prorrateo del IVA y los impuestos por cada ítem: el componente del detalle × (cantidad del ítem ÷
            // cantidad facturada) para los ítems vinculados; el de la factura × (ítem ÷ total neto) para los que
            // son por concepto.
            decimal ivaNc = 0m, impoNc = 0m, saludNc = 0m;
            foreach (NotaCreditoManualLinea linea in nc.Lineas)
            {
                // A line with a detail Id but no Cantidad is prorated by value as a concept line.
                bool vinculado = linea.IdFacturasVentaDetalle.HasValue && linea.Cantidad.HasValue;
                if (vinculado)
                {
                    DetalleFacturaParaNotaCredito det = factura.Detalles[linea.IdFacturasVentaDetalle.Value];
                    // A billed quantity of zero gives zero taxes for the line. Example: a detail
                    // with quantity 4 and IVA 760, credited for 1, gives 760 × 0.25 = 190.
                    decimal porCantidad = det.Cantidad > 0m ? linea.Cantidad.Value / det.Cantidad : 0m;
                    decimal iva = det.ValorIva * porCantidad;
                    decimal impo = det.ValorImpuestoConsumo * porCantidad;
                    decimal salud = det.ValorImpuestoSaludable * porCantidad;
                    ivaNc += iva;
                    impoNc += impo;
                    saludNc += salud;
                    calculo.DetalleCalculo.Add("Ítem " + linea.Posicion + " (detalle " + det.Id + "): $" + Cifra(linea.Valor) +
                                               " | cantidad " + linea.Cantidad.Value.ToString("N3", Cultura) + " de " +
                                               det.Cantidad.ToString("N3", Cultura) + " | IVA $" + Cifra(iva) +
                                               " | impoconsumo $" + Cifra(impo) + " | saludable $" + Cifra(salud));
                }
                else
                {
                    calculo.HayLineasPorConcepto = true;
                    // Example: total net 1,190,000 with IVA 190,000, and a line of 119,000, gives
                    // a ratio of 0.1 and IVA 19,000. A total net of zero or less gives no taxes.
                    decimal porTotal = factura.TotalNeto > 0m ? linea.Valor / factura.TotalNeto : 0m;
                    decimal iva = factura.TotalIva * porTotal;
                    decimal impo = factura.TotalImpuestoConsumo * porTotal;
                    decimal salud = factura.TotalImpuestoSaludable * porTotal;
                    ivaNc += iva;
                    impoNc += impo;
                    saludNc += salud;
                    calculo.DetalleCalculo.Add("Ítem " + linea.Posicion + " por concepto: $" + Cifra(linea.Valor) +
                                               " | impuestos prorrateados por el total (" + Cifra(linea.Valor) + " / " +
                                               Cifra(factura.TotalNeto) + ") | IVA $" + Cifra(iva) + " | impoconsumo $" +
                                               Cifra(impo) + " | saludable $" + Cifra(salud));
                }
            }
            // The line shares are summed unrounded and rounded once to cents, so the rounding
            // error does not pile up per line.
            calculo.IvaNotaCredito = decimal.Round(ivaNc, 2, MidpointRounding.AwayFromZero);
            calculo.ImpoconsumoNotaCredito = decimal.Round(impoNc, 2, MidpointRounding.AwayFromZero);
            calculo.SaludableNotaCredito = decimal.Round(saludNc, 2, MidpointRounding.AwayFromZero);
            // Subtotal sin impuestos: el total menos el IVA y los impuestos de la nota crédito. Las retenciones
            // bajan el saldo a devolver, no el subtotal.
            calculo.SubtotalNotaCredito = nc.Total - calculo.IvaNotaCredito - calculo.ImpoconsumoNotaCredito - calculo.SaludableNotaCredito;
            calculo.DetalleCalculo.Add("Nota crédito: total $" + Cifra(nc.Total) + " | IVA $" + Cifra(calculo.IvaNotaCredito) +
                                       " | impoconsumo $" + Cifra(calculo.ImpoconsumoNotaCredito) + " | saludable $" +
                                       Cifra(calculo.SaludableNotaCredito) + " | subtotal $" + Cifra(calculo.SubtotalNotaCredito));

            // Retenciones: retención de la factura × (parte de la NC ÷ parte de la factura), redondeado a peso y
            // topado por el remanente. ReteIVA guarda la proporción del IVA de la NC contra el IVA de la factura;
            // ReteICA y ReteRenta, la del subtotal de la NC contra el subtotal de la factura.
            calculo.ReteIva = Prorratear(factura.ReteIva, calculo.IvaNotaCredito, factura.TotalIva, factura.RemanenteReteIva);
            calculo.ReteIca = Prorratear(factura.ReteIca, calculo.SubtotalNotaCredito, factura.SubtotalFactura, factura.RemanenteReteIca);
            calculo.ReteRenta = Prorratear(factura.ReteRenta, calculo.SubtotalNotaCredito, factura.SubtotalFactura, factura.RemanenteReteRenta);
            calculo.DetalleCalculo.Add("Retenciones prorrateadas de la nota crédito: ReteIVA $" + Cifra(calculo.ReteIva) +
                                       " (" + Cifra(factura.ReteIva) + " × " + Cifra(calculo.IvaNotaCredito) + " / " +
                                       Cifra(factura.TotalIva) + ") | ReteICA $" + Cifra(calculo.ReteIca) + " (" +
                                       Cifra(factura.ReteIca) + " × " + Cifra(calculo.SubtotalNotaCredito) + " / " +
                                       Cifra(factura.SubtotalFactura) + ") | ReteRenta $" + Cifra(calculo.ReteRenta) +
                                       " (" + Cifra(factura.ReteRenta) + " × " + Cifra(calculo.SubtotalNotaCredito) +
                                       " / " + Cifra(factura.SubtotalFactura) +
                                       ") | redondeadas a peso y topadas por el remanente");
            if (calculo.HayLineasPorConcepto)
            {
                calculo.DetalleCalculo.Add("Hay líneas por concepto: su retención se prorrateó por el total " +
                                           "(NC.Total / Factura.TotalNeto), no por el IVA del detalle.");
            }

            // El neto pendiente de la factura topa la nota crédito NETA (NC menos retenciones), no la bruta: si
            // la nota neta se pasa del neto pendiente, el exceso sube a las retenciones.
            calculo.DetalleCalculo.Add("Neto pendiente de la factura (total a pagar + notas débito − notas crédito netas previas) = $" +
                                       Cifra(factura.NetoPendiente) + ": tope de la nota crédito neta");
            // Exact equality. The remaining withholdings replace the prorated values outright,
            // whether they are larger or smaller.
            if (nc.Total == factura.NetoVigente)
            {
                // Si la nota crédito agota el valor vigente, lleva la retención remanente completa.
                calculo.ReteIva = factura.RemanenteReteIva;
                calculo.ReteIca = factura.RemanenteReteIca;
                calculo.ReteRenta = factura.RemanenteReteRenta;
                calculo.DetalleCalculo.Add("La nota crédito agota el valor vigente: lleva la retención remanente completa, ReteIVA $" +
                                           Cifra(calculo.ReteIva) + " | ReteICA $" + Cifra(calculo.ReteIca) + " | ReteRenta $" +
                                           Cifra(calculo.ReteRenta));
            }
            else
            {
                // Example: total 100,000, prorated withholdings 3,000 and NetoPendiente 95,000
                // leave a net of 97,000. The excess of 2,000 moves into the withholdings so the
                // net becomes 95,000.
                decimal exceso = nc.Total - calculo.TotalRetenciones - factura.NetoPendiente;
                if (exceso > 0m)
                {
                    decimal[] ajuste = RepartirExceso(exceso, new decimal[]
                    {
                        factura.RemanenteReteIva - calculo.ReteIva,
                        factura.RemanenteReteIca - calculo.ReteIca,
                        factura.RemanenteReteRenta - calculo.ReteRenta
                    });
                    if (ajuste == null)
                    {
                        // Si el exceso no cabe en la retención remanente, son datos inconsistentes.
                        calculo.MensajeBloqueo = MensajeDatosInconsistentes(factura);
                        calculo.DetalleTecnicoBloqueo = DetalleDatosInconsistentes(factura,
                            "La nota crédito neta prorrateada supera el neto pendiente en $" + Cifra(exceso) +
                            " y ese exceso no cabe en la retención remanente.");
                        return calculo;
                    }
                    calculo.ReteIva += ajuste[0];
                    calculo.ReteIca += ajuste[1];
                    calculo.ReteRenta += ajuste[2];
                    calculo.DetalleCalculo.Add("La nota crédito neta prorrateada supera el neto pendiente en $" + Cifra(exceso) +
                                               ": el exceso sube a las retenciones en proporción a lo que le queda a cada una" +
                                               " (ReteIVA +$" + Cifra(ajuste[0]) + " | ReteICA +$" + Cifra(ajuste[1]) +
                                               " | ReteRenta +$" + Cifra(ajuste[2]) + ") y quedan ReteIVA $" + Cifra(calculo.ReteIva) +
                                               " | ReteICA $" + Cifra(calculo.ReteIca) + " | ReteRenta $" + Cifra(calculo.ReteRenta));
                }
            }
            calculo.NotaCreditoNeta = nc.Total - calculo.TotalRetenciones;
            // Excedente = neta − saldo pendiente, acotado entre cero y la plata recibida.
            calculo.Excedente = Math.Max(0m, Math.Min(calculo.NotaCreditoNeta - factura.SaldoPendiente, factura.PlataRecibida));
            calculo.DetalleCalculo.Add("Nota crédito neta = " + Cifra(nc.Total) + " − " + Cifra(calculo.TotalRetenciones) +
                                       " = $" + Cifra(calculo.NotaCreditoNeta));
            calculo.DetalleCalculo.Add("Saldo de la factura $" + Cifra(factura.SaldoFactura) + " → saldo pendiente $" +
                                       Cifra(factura.SaldoPendiente) + " | abonado $" + Cifra(factura.SumaAbonos) +
                                       " − ya devuelto $" + Cifra(factura.SumaReembolsosPrevios) + " = en poder del cliente $" +
                                       Cifra(factura.PlataRecibida));
            calculo.DetalleCalculo.Add("Excedente = máx(0, mín(" + Cifra(calculo.NotaCreditoNeta) + " − " + Cifra(factura.SaldoPendiente) +
                                       ", " + Cifra(factura.PlataRecibida) + ")) = $" + Cifra(calculo.Excedente) +
                                       (calculo.Excedente > 0m ? " → se genera comprobante de egreso" : " → sin comprobante de egreso"));
            return calculo;
        }

        /// <summary>
        /// Retención de la nota crédito: la de la factura × (parte de la nota crédito ÷ parte de la factura),
        /// redondeada a peso y topada por el remanente. Cero si alguna de las cifras no es positiva.
        /// </summary>
        private static decimal Prorratear(decimal retencionFactura, decimal parteNc, decimal parteFactura, decimal remanente)
        {
            // Returning zero on any non-positive figure also avoids dividing by a zero invoice
            // part.
            if (retencionFactura <= 0m || parteFactura <= 0m || parteNc <= 0m) return 0m;
            // Rounded to whole pesos, with halves going away from zero, before the cap by the
            // remaining amount.
            decimal prorrateo = Math.Round(retencionFactura * parteNc / parteFactura, 0, MidpointRounding.AwayFromZero);
            return Math.Max(0m, Math.Min(prorrateo, remanente));
        }

        /// <summary>
        /// Reparte el exceso que deja la nota neta al pasarse del neto pendiente, proporcional a cuánto le queda a
        /// cada retención, sin pasar de ese espacio. Devuelve null si el exceso supera el espacio total.
        /// </summary>
        private static decimal[] RepartirExceso(decimal exceso, decimal[] espacio)
        {
            decimal espacioTotal = 0m;
            foreach (decimal e in espacio) espacioTotal += e;
            // Returns null when the space cannot hold the excess. With a positive excess this
            // check also means espacioTotal is positive before the division below.
            if (exceso > espacioTotal) return null;

            decimal[] ajuste = new decimal[espacio.Length];
            decimal repartido = 0m;
            for (int i = 0; i < espacio.Length; i++)
            {
                // Each share is rounded on its own, so the sum can miss the excess by a peso or
                // more. The loop below settles the difference.
                ajuste[i] = Math.Min(espacio[i], Math.Round(exceso * espacio[i] / espacioTotal, 0, MidpointRounding.AwayFromZero));
                repartido += ajuste[i];
            }
            decimal faltante = exceso - repartido;
            // Moves the remainder one retention at a time. Example: excess 1 with space [1,1,0]
            // first rounds to [1,1,0], which sums to 2. The strict comparison keeps the first of
            // equal candidates, so 1 is taken back from index 0, leaving [0,1,0].
            while (faltante != 0m)
            {
                int mejor = -1;
                for (int i = 0; i < espacio.Length; i++)
                {
                    // Si falta, lo toma el de mayor espacio libre; si sobra, lo devuelve el que más ajuste lleva.
                    decimal hueco = faltante > 0m ? espacio[i] - ajuste[i] : ajuste[i];
                    decimal mejorHueco = mejor < 0 ? 0m : (faltante > 0m ? espacio[mejor] - ajuste[mejor] : ajuste[mejor]);
                    if (hueco > mejorHueco) mejor = i;
                }
                // No retention can absorb or give back the remainder, so the split is abandoned as
                // if it did not fit.
                if (mejor < 0) return null;
                decimal paso = Math.Min(Math.Abs(faltante), faltante > 0m ? espacio[mejor] - ajuste[mejor] : ajuste[mejor]);
                if (faltante > 0m) { ajuste[mejor] += paso; faltante -= paso; }
                else { ajuste[mejor] -= paso; faltante += paso; }
            }
            return ajuste;
        }

        #region Utilidades

        private static string MensajeDatosInconsistentes(EstadoFacturaParaNotaCredito factura)
        {
            return "La factura de venta No. " + factura.Numero + " tiene datos inconsistentes: sus notas " +
                   "crédito, abonos o devoluciones no cuadran con el total de la factura, y por eso no se le " +
                   "puede registrar una nota crédito. Comuníquese con soporte para revisarla.";
        }

        /// <summary>
        /// Los agregados de la factura, para poder ver a simple vista de dónde sale el bloqueo.
        /// </summary>
        private static string DetalleDatosInconsistentes(EstadoFacturaParaNotaCredito factura, string adicional)
        {
            // The invoice withholdings are summed here so the total to pay can be shown as the
            // total net minus them.
            decimal retenciones = factura.ReteIva + factura.ReteIca + factura.ReteRenta;
            decimal retenciones2 = factura.ReteIvaNotasCreditoPrevias + factura.ReteIcaNotasCreditoPrevias +
                                   factura.ReteRentaNotasCreditoPrevias;
            string detalle = "Factura " + factura.Numero + " (Id " + factura.IdFactura + ")" + Environment.NewLine +
                "Total neto $" + Cifra(factura.TotalNeto) + " − retenciones $" + Cifra(retenciones) +
                " (ReteIVA $" + Cifra(factura.ReteIva) + " | ReteICA $" + Cifra(factura.ReteIca) +
                " | ReteRenta $" + Cifra(factura.ReteRenta) + ") = total a pagar $" +
                Cifra(factura.TotalNeto - retenciones) + Environment.NewLine +
                "Notas débito $" + Cifra(factura.SumaNotasDebito) + " | notas crédito previas: brutas $" +
                Cifra(factura.SumaNotasCreditoBrutas) + ", retenciones $" + Cifra(retenciones2) + ", netas $" +
                Cifra(factura.SumaNotasCreditoBrutas - retenciones2) + Environment.NewLine +
                "Neto pendiente = total a pagar + notas débito − notas crédito netas = $" +
                Cifra(factura.NetoPendiente) + (factura.NetoPendiente < 0m ? " (negativo)" : "") + Environment.NewLine +
                "Abonado $" + Cifra(factura.SumaAbonos) + " − ya devuelto $" + Cifra(factura.SumaReembolsosPrevios) +
                " = plata recibida $" + Cifra(factura.PlataRecibida) +
                (factura.PlataRecibida < 0m ? " (negativa)" : "") + Environment.NewLine +
                "Saldo de la factura por la fórmula única $" + Cifra(factura.SaldoFactura) + Environment.NewLine +
                "Regla: la nota crédito se bloquea si el neto pendiente o la plata recibida son negativos.";
            if (!String.IsNullOrEmpty(adicional)) detalle += Environment.NewLine + adicional;
            return detalle;
        }

        /// <summary>
        /// N0 in es-CO, without decimals, is used for user-facing messages. Cifra uses N2 for the
        /// calculation trace.
        /// </summary>
        internal static string Pesos(decimal valor)
        {
            return valor.ToString("N0", Cultura);
        }

        private static string Cifra(decimal valor)
        {
            return valor.ToString("N2", Cultura);
        }

        #endregion
    }
}
