/*
 * Cancels the sales invoice selected in the search grid, then records a credit note, stock
 * re-entries and a customer refund for it, and sends the credit note electronically when the
 * invoice status allows. The handler first reloads the selected row from the database and runs a
 * series of checks; any failed check shows a message and returns without writing anything. Once
 * the user confirms, the repository call marks the invoice as cancelled. Only after that succeeds
 * are the credit note, its details, the kardex entries and the refund written. The grid's current
 * selection and the values in VariablesGlobales are read at several points along the way, and most
 * exit paths call btnBuscar_Click to refresh the list.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Drawing.Imaging;
using FacturacionWindows.Utilidades;
using FacturacionWindows.Services;
using Newtonsoft.Json.Linq;
using System.Net.Http;


namespace FacturacionWindows
{
    public partial class BuscarFacturasVenta : FormBase
    {
        /// <summary>
        /// Every check runs before the repository call at 123, and every write comes after it. An
        /// exception after that call leaves the invoice cancelled but can leave some later records
        /// unwritten, which is why the outer catch tells the user to look at the list before
        /// retrying.
        /// </summary>
        private void btnAnular_Click(object sender, EventArgs e)
        {
            // The usage monitor scope wraps the whole handler, including the early returns, and is
            // disposed when the handler exits.
            using (Services.Uso.UsageMonitor.Enter(this, sender, "btnAnular"))
            {
                try
                {
                    // Only the first selected row is used, even when the grid allows several rows
                    // to be selected.
                    if (grvFacturasVenta.SelectedRows.Count > 0)
                    {
                        // A non-numeric or null Id cell makes Convert.ToInt32 throw, and the outer
                        // catch handles that exception.
                        int id = Convert.ToInt32(grvFacturasVenta.SelectedRows[0].Cells["Id"].Value);
                        Logica.FacturasVenta lFactura = new Logica.FacturasVenta();
                        lFactura.Id = id;
                        // The invoice is reloaded from the database because the grid values date
                        // from the last search. The checks below rely on this fresh row, not on
                        // the grid cells.
                        lFactura.ConsultarFacturasVenta();

                        // The row was deleted after the search was run, so there is nothing to
                        // cancel.
                        if (lFactura.DT.Rows.Count == 0)
                        {
                            Formularios.FrmMensaje.Error(this, "El documento seleccionado ya no existe. Actualice la búsqueda.", null, "Anular Documento");
                            return;
                        }

                        // TipoResolucion decides which business rules apply further down, while
                        // IdResolucion is compared with the grid value to detect that the document
                        // changed.
                        int resolucionActual = Convert.ToInt32(lFactura.DT.Rows[0]["TipoResolucion"]);
                        int idResolucionActual = Convert.ToInt32(lFactura.DT.Rows[0]["IdResolucion"]);
                        // This is the resolution id the grid showed when the search ran, which may
                        // differ from the stored value read just above.
                        int idResolucionFila = Convert.ToInt32(grvFacturasVenta.SelectedRows[0].Cells["IdResolucion"].Value);

                        // Check Concurrency Control: Verify that the document resolution hasn't changed
                        if (idResolucionFila != idResolucionActual)
                        {
                            // Both numbers are shown to the user so the user can see how the
                            // document was renumbered.
                            string numeroFila = Convert.ToString(grvFacturasVenta.SelectedRows[0].Cells["Numero"].Value);
                            string numeroActual = Convert.ToString(lFactura.DT.Rows[0]["Numero"]);
                            string mensaje;
                            string detalleTecnico;
                            // The grid still showed the row under the draft resolution, but it now
                            // has another one, so the draft was registered in the meantime. A null
                            // FechaInserto is passed on as DateTime.MinValue.
                            if (idResolucionFila == IdResolucionBorradorF6)
                            {
                                DateTime fechaInsertoActual = lFactura.DT.Rows[0]["FechaInserto"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(lFactura.DT.Rows[0]["FechaInserto"]);
                                mensaje = TextosConfirmacionNumero.F9BorradorYaRegistrado(numeroFila, fechaInsertoActual, numeroActual);
                                detalleTecnico = TextosConfirmacionNumero.DetalleF9BorradorYaRegistrado(id, numeroActual, Convert.ToString(lFactura.DT.Rows[0]["status_code"]));
                            }
                            else
                            {
                                mensaje = TextosConfirmacionNumero.F9DocumentoCambio(numeroFila);
                                detalleTecnico = TextosConfirmacionNumero.DetalleF9DocumentoCambio(id, idResolucionFila, idResolucionActual);
                            }
                            Formularios.FrmMensaje.Mostrar(this, Formularios.MensajeConfig.Crear()
                                .ConTitulo("Anular Documento")
                                .ConMensaje(mensaje)
                                .ComoError()
                                .ConDetalleTecnico(detalleTecnico)
                                .MostrandoDetalleTecnico());
                            // The list is refreshed so the user sees the current resolution and
                            // number, and nothing is cancelled.
                            btnBuscar_Click(new object(), new EventArgs());
                            return;
                        }

                        // Un borrador F6 no anulado se resuelve por su propio camino
                        if (idResolucionActual == IdResolucionBorradorF6 && !Convert.ToBoolean(lFactura.DT.Rows[0]["Anulado"]))
                        {
                            AnularBorradorF9(id, Convert.ToString(grvFacturasVenta.SelectedRows[0].Cells["Numero"].Value));
                            return;
                        }

                        // A null IdEmpleado becomes 0 through GetValueOrDefault and is rejected.
                        // The employee is later written as IdEmpleadoElaboro on both the credit
                        // note and the refund command.
                        if (idResolucionFila != IdResolucionBorradorF6 && VariablesGlobales.IdEmpleado.GetValueOrDefault() <= 0)
                        {
                            Formularios.FrmMensaje.Error(this, "El usuario actual no tiene un empleado asociado. Asocie un empleado a este usuario en Seguridad antes de anular.", null, "Error - Bradavel");
                            return;
                        }

                        // The company city is required because the refund command built after the
                        // credit note takes IdCiudad from it. As with the employee, null or
                        // non-positive values are rejected.
                        if (idResolucionFila != IdResolucionBorradorF6 && VariablesGlobales.IdCiudadEmpresa.GetValueOrDefault() <= 0)
                        {
                            Formularios.FrmMensaje.Error(this, "La empresa no tiene ciudad configurada: no se puede generar el comprobante de egreso del reembolso. Configure la ciudad de la empresa antes de anular.", null, "Error - Bradavel");
                            return;
                        }

                        // Validar que no sea una cotización
                        if (resolucionActual == Convert.ToInt32(Enumeradores.TiposResolucion.Cotizacion))
                        {
                            // Quotes stop here whatever their Anulado flag is.
                            Formularios.FrmMensaje.Error(this, "Una cotización no se puede anular.", null, "Anular Documento");
                        }
                        else
                        {
                            // Validar que no esté anulada
                            if (!Convert.ToBoolean(lFactura.DT.Rows[0]["Anulado"]))
                            {
                                // Only electronic or POS invoices whose trimmed status_code is
                                // PENDIENTE go through RevisarPendienteSinConcluir. Bloqueado ends
                                // the handler. AceptadaRegistrada reloads the row, because its
                                // status may have changed to "00", which the POS check below
                                // depends on. Any other outcome continues with the row already
                                // loaded.
                                if ((resolucionActual == Convert.ToInt32(Enumeradores.TiposResolucion.Electronica) || resolucionActual == Convert.ToInt32(Enumeradores.TiposResolucion.POS))
                                    && (lFactura.DT.Rows[0]["status_code"]?.ToString() ?? "").Trim() == "PENDIENTE")
                                {
                                    switch (RevisarPendienteSinConcluir(id, AccionSobrePendiente.Anular))
                                    {
                                        case DesenlacePendienteSinConcluir.Bloqueado: return;
                                        case DesenlacePendienteSinConcluir.AceptadaRegistrada: lFactura.ConsultarFacturasVenta(); break;
                                    }
                                }

                                // This check compares status_code exactly, without trimming. A POS
                                // invoice already accepted with "00" requires the software PIN
                                // lookup to succeed. On a null result, pos holds the text shown to
                                // the user.
                                if (resolucionActual == Convert.ToInt32(Enumeradores.TiposResolucion.POS) && (lFactura.DT.Rows[0]["status_code"]?.ToString() ?? "") == "00")
                                {
                                    string pos;
                                    if (Utilidadess.ConsultarPinSoftwarePOSE(out pos) == null)
                                    {
                                        Formularios.FrmMensaje.Error(this, pos + "\n\nEl documento no se anuló y no se creó la nota crédito.", null, "Anular Documento");
                                        return;
                                    }
                                }

                                // Mostrar mensaje de confirmación
                                if (MessageBox.Show("Esta seguro que desea Anular este Documento?", "Anular Documento", MessageBoxButtons.YesNo) == DialogResult.Yes)
                                {
                                    // The number comes from the fresh row and is used in every
                                    // message and log line on the failure paths below.
                                    string numero = lFactura.DT.Rows[0]["Numero"].ToString();

                                    FacturacionWindows.Repositories.SqlServerFacturaVentaBorradorRepository borradorRepo = new FacturacionWindows.Repositories.SqlServerFacturaVentaBorradorRepository();

                                    // A false result means the repository did not cancel the
                                    // invoice and nothing was written. The block below reloads the
                                    // row to work out why and reports exactly one reason.
                                    if (!borradorRepo.AnularFacturaSiNoEstaAnulada(id, Convert.ToInt32(VariablesGlobales.IdUsuario)))
                                    {
                                        // La venta quedó como estaba: se clasifica el motivo para informarlo al usuario.
                                        bool filaConsultada = false, leidoAnulado = false;
                                        FacturacionWindows.Services.CandadoRecuperacionVenta.DocumentoMarcado marcaDeOtroDoc = null;
                                        try
                                        {
                                            Logica.FacturasVenta consulta = new Logica.FacturasVenta();
                                            consulta.Id = id;
                                            consulta.ConsultarFacturasVenta();
                                            filaConsultada = consulta.DT != null && consulta.DT.Rows.Count > 0;
                                            if (filaConsultada)
                                            {
                                                leidoAnulado = Convert.ToBoolean(consulta.DT.Rows[0]["Anulado"]);
                                                // The family recovery mark is looked up only when
                                                // the row is still not cancelled. A row that is
                                                // already cancelled goes straight to the final
                                                // branch.
                                                if (!leidoAnulado)
                                                    marcaDeOtroDoc = FacturacionWindows.Services.CandadoRecuperacionVenta.DocumentoFamiliaPendiente(id);
                                            }
                                        }
                                        catch (Exception exLectura)
                                        {
                                            // If the reload fails, the reason cannot be known. The
                                            // exception is logged and shown as technical detail,
                                            // and the list is refreshed.
                                            LogBradavel.Escribir("WARN", "F9: la factura Id " + id + " (" + numero + ") no se anuló y no se pudo comprobar el motivo: " + exLectura.GetType().Name + ": " + exLectura.Message);
                                            Formularios.FrmMensaje.Mostrar(this, Formularios.MensajeConfig.Crear()
                                                .ConTitulo("Anular Documento")
                                                .ConMensaje("Esta caja no anuló la factura " + numero + " y no generó una nota crédito ni un egreso. No se pudo comprobar el motivo.\n\nActualice la lista y vuelva a intentarlo. Si el error se repite, envíe una foto de este mensaje a soporte.")
                                                .ComoError()
                                                .ConDetalleTecnico(TextosConfirmacionNumero.LineaIdFila(id) + "\n" + exLectura.ToString())
                                                .MostrandoDetalleTecnico());
                                            btnBuscar_Click(this, EventArgs.Empty);
                                            return;
                                        }
                                        if (!filaConsultada)
                                        {
                                            Formularios.FrmMensaje.Error(this, "El documento seleccionado ya no existe. Actualice la búsqueda.", null, "Anular Documento");
                                            btnBuscar_Click(this, EventArgs.Empty);
                                            return;
                                        }
                                        if (marcaDeOtroDoc != null)
                                        {
                                            // An empty Numero on the marked document falls back to
                                            // its Id. For example, Numero "" and Id 57 produce "Id
                                            // 57".
                                            string numeroMarca = string.IsNullOrEmpty(marcaDeOtroDoc.Numero) ? "Id " + marcaDeOtroDoc.Id : marcaDeOtroDoc.Numero;
                                            LogBradavel.Escribir("WARN", "F9: la factura Id " + id + " (" + numero + ") no se anuló: el documento Id " + marcaDeOtroDoc.Id + " (" + marcaDeOtroDoc.Numero + ") de su familia tiene una recuperación pendiente");
                                            Formularios.FrmMensaje.Mostrar(this, Formularios.MensajeConfig.Crear()
                                                .ConTitulo("Anular Documento")
                                                .ConMensaje("No se anuló la factura " + numero + ": la venta tiene una recuperación pendiente en el documento " + numeroMarca + ".\n\nConsulte ese documento con F6 antes de anularla. Si la recuperación no termina, comuníquese con soporte.\n\nNo se generó una nota crédito ni un egreso.")
                                                .ComoError()
                                                .ConDetalleTecnico(TextosConfirmacionNumero.LineaIdFila(id) + "\nDocumento de la familia con la marca de recuperación: Id " + marcaDeOtroDoc.Id + " (" + marcaDeOtroDoc.Numero + ")")
                                                .MostrandoDetalleTecnico());
                                            btnBuscar_Click(this, EventArgs.Empty);
                                            return;
                                        }
                                        // The row is still not cancelled and no recovery mark was
                                        // found, so the family was busy or changed during the
                                        // wait. The message asks the user to retry.
                                        if (!leidoAnulado)
                                        {
                                            LogBradavel.Escribir("WARN", "F9: la factura Id " + id + " (" + numero + ") no se anuló: su familia estaba ocupada por otra operación, la fila cambió de familia o una recuperación terminó mientras esperaba; no se escribió nada");
                                            Formularios.FrmMensaje.Mostrar(this, Formularios.MensajeConfig.Crear()
                                                .ConTitulo("Anular Documento")
                                                .ConMensaje("La venta " + numero + " está ocupada por otra operación (otra caja o una recuperación en curso). No se anuló nada.\n\nIntente de nuevo en unos segundos. Si el error se repite, envíe una foto de este mensaje a soporte.\n\nNo se generó una nota crédito ni un egreso.")
                                                .ComoError()
                                                .ConDetalleTecnico(TextosConfirmacionNumero.LineaIdFila(id) + "\nLa anulación no obtuvo en 2 s la familia de la venta (BradavelAnulacionFamilia_ o BradavelRecuperacionFamilia_), la fila cambió de familia mientras esperaba, o una marca de recuperación se cerró entre la anulación y esta lectura.")
                                                .MostrandoDetalleTecnico());
                                            btnBuscar_Click(this, EventArgs.Empty);
                                            return;
                                        }
                                        // The row is already cancelled, so another station
                                        // cancelled it between the check at 94 and the
                                        // confirmation. No second credit note is created.
                                        LogBradavel.Escribir("WARN", "F9: la factura Id " + id + " (" + numero + ") ya estaba anulada al confirmar; no se crea otra nota crédito");
                                        Formularios.FrmMensaje.Mostrar(this, Formularios.MensajeConfig.Crear()
                                            .ConTitulo("Anular Documento")
                                            .ConMensaje(TextosConfirmacionNumero.F9YaAnuladaEnOtroEquipo(numero))
                                            .ComoError()
                                            .ConDetalleTecnico(TextosConfirmacionNumero.LineaIdFila(id))
                                            .MostrandoDetalleTecnico());
                                        btnBuscar_Click(new object(), new EventArgs());
                                        return;
                                    }

                                    // The invoice is loaded once more after the cancellation, so
                                    // the status_code and totals used below reflect the stored
                                    // row. The Id is read again from the grid's selected row.
                                    var lFacturaV = new Logica.FacturasVenta();
                                    lFacturaV.Id = Convert.ToInt32(grvFacturasVenta.SelectedRows[0].Cells["Id"].Value);
                                    lFacturaV.ConsultarFacturasVenta();

                                    var lNotaCredito = new Logica.NotasCredito();
                                    // The next credit-note number is requested before the note is
                                    // inserted, and the note is saved under that number.
                                    string numeroNota = lNotaCredito.ConsultarNotaCreditoProximoNum().ToString();

                                    lNotaCredito.Numero = numeroNota;
                                    lNotaCredito.IdFactura = Convert.ToInt32(lFacturaV.DT.Rows[0]["Id"]);
                                    lNotaCredito.Fecha = DateTime.Now;
                                    lNotaCredito.IdEmpleadoElaboro = Convert.ToInt32(VariablesGlobales.IdEmpleado);
                                    lNotaCredito.Observaciones = "ANULACIÓN FACTURA DE VENTA NO. " + lFacturaV.DT.Rows[0]["Numero"].ToString();
                                    lNotaCredito.Anulado = false;

                                    // Notas crédito previas de la factura: su valor se descuenta del total de la nueva nota
                                    Logica.NotasCreditoDetalle lNotasCreditoPrevias = new Logica.NotasCreditoDetalle();
                                    // This loads the detail rows of every earlier credit note on
                                    // this invoice. They are used both for the overall total and
                                    // for each line.
                                    lNotasCreditoPrevias.IdFactura = Convert.ToInt32(lFacturaV.DT.Rows[0]["Id"]);
                                    lNotasCreditoPrevias.ConsultarNotasCreditoDetalle();

                                    // Every earlier note row counts toward this sum, including
                                    // rows that are not tied to a specific invoice line.
                                    decimal valorNotasPrevias = 0;
                                    for (int k = 0; k < lNotasCreditoPrevias.DT.Rows.Count; k++)
                                    {
                                        valorNotasPrevias += Convert.ToDecimal(lNotasCreditoPrevias.DT.Rows[k]["Valor"]);
                                    }

                                    // For example, a TotalNeto of 100,000 with earlier notes worth
                                    // 30,000 gives a new note total of 70,000.
                                    decimal totalNotaCredito = Convert.ToDecimal(lFacturaV.DT.Rows[0]["TotalNeto"]) - valorNotasPrevias;
                                    lNotaCredito.Total = totalNotaCredito;

                                    var svcNotaCreditoRetenciones = new FacturacionWindows.Services.NotaCreditoService();
                                    // The withholdings still left on the invoice are copied onto
                                    // the note, and their total is later subtracted from the
                                    // refund amount.
                                    var retRemanentesLegacy = svcNotaCreditoRetenciones.ConsultarRetencionesRemanentesFactura(Convert.ToInt32(lFacturaV.DT.Rows[0]["Id"]));

                                    lNotaCredito.ReteIva = retRemanentesLegacy.ReteIva;
                                    lNotaCredito.ReteIca = retRemanentesLegacy.ReteIca;
                                    lNotaCredito.ReteRenta = retRemanentesLegacy.ReteRenta;
                                    lNotaCredito.IdUsuarioInserto = Convert.ToInt32(VariablesGlobales.IdUsuario);
                                    lNotaCredito.IdUsuarioModifico = Convert.ToInt32(VariablesGlobales.IdUsuario);

                                    // Inserting the note fills IdGenerado. The detail rows, the
                                    // kardex IdNc, the refund and the electronic send all use that
                                    // value, so this insert has to come first.
                                    lNotaCredito.IngresarNotasCredito();

                                    // A single detail object is reused for every invoice line.
                                    // Each iteration resets IdKardex and MovProductos so that a
                                    // service line does not inherit the previous product line's
                                    // kardex id.
                                    Logica.NotasCreditoDetalle lNotaCreditoDetalle = new Logica.NotasCreditoDetalle();
                                    lNotaCreditoDetalle.IdNotaCredito = lNotaCredito.IdGenerado;
                                    lNotaCreditoDetalle.IdUsuarioInserto = Convert.ToInt32(VariablesGlobales.IdUsuario);
                                    lNotaCreditoDetalle.IdUsuarioModifico = Convert.ToInt32(VariablesGlobales.IdUsuario);

                                    // A single kardex object is reused as well. Only Cantidad and
                                    // IdProducto change per product line, and every cost and
                                    // balance field stays at zero.
                                    Logica.Kardex lKardex = new Logica.Kardex();
                                    lKardex.Tipo = "ENTRADA"; // Colocar SALIDA Ó ENTRADA
                                    lKardex.Fecha = DateTime.Now;
                                    lKardex.FechaInserto = DateTime.Now;
                                    lKardex.Factura = lFacturaV.DT.Rows[0]["Numero"].ToString();
                                    lKardex.Descripcion = "NOTA CRÉDITO NÚMERO " + lNotaCredito.Numero + " POR ANULACIÓN FACTURA DE VENTA NO. " + lFacturaV.DT.Rows[0]["Numero"].ToString();
                                    lKardex.ValUniBruto = 0;
                                    lKardex.CostoBruto = 0;
                                    lKardex.ValUniDes = 0;
                                    lKardex.ValDes = 0;
                                    lKardex.ValUniCDes = 0;
                                    lKardex.CostoCDes = 0;
                                    lKardex.ValUniIva = 0;
                                    lKardex.ValIva = 0;
                                    lKardex.ValUniCIva = 0;
                                    lKardex.CostoCIva = 0;
                                    lKardex.CantidadSaldo = 0;
                                    lKardex.CostoSaldo = 0;
                                    lKardex.CostoUnitario = 0;
                                    lKardex.IdNc = lNotaCredito.IdGenerado;  // Para poder anular la NC poteriormente

                                    Logica.FacturasVentaDetalle lFacturasVentaDetalle = new Logica.FacturasVentaDetalle();
                                    lFacturasVentaDetalle.IdFacturaVenta = Convert.ToInt32(lFacturaV.DT.Rows[0]["Id"]);
                                    lFacturasVentaDetalle.ConsultarFacturasVentaDetalle();

                                    // For each invoice line, the quantities and values of earlier
                                    // notes linked to that line are subtracted. Earlier note rows
                                    // with a null IdFacturasVentaDetalle are skipped here and only
                                    // reduce the overall total.
                                    for (int i = 0; i < lFacturasVentaDetalle.DT.Rows.Count; i++)
                                    {
                                        decimal cantidadNotasCredito = 0;
                                        decimal valorNotasCredito = 0;

                                        for (int j = 0; j < lNotasCreditoPrevias.DT.Rows.Count; j++)
                                        {
                                            if (lNotasCreditoPrevias.DT.Rows[j]["IdFacturasVentaDetalle"] == DBNull.Value)
                                            {
                                                continue;
                                            }

                                            if (Convert.ToInt32(lNotasCreditoPrevias.DT.Rows[j]["IdFacturasVentaDetalle"]) == Convert.ToInt32(lFacturasVentaDetalle.DT.Rows[i]["Id"]))
                                            {
                                                // A linked earlier note with a null Cantidad still
                                                // reduces the line's value but not its quantity.
                                                if (lNotasCreditoPrevias.DT.Rows[j]["Cantidad"] != DBNull.Value)
                                                {
                                                    cantidadNotasCredito += Convert.ToDecimal(lNotasCreditoPrevias.DT.Rows[j]["Cantidad"]);
                                                }
                                                valorNotasCredito += Convert.ToDecimal(lNotasCreditoPrevias.DT.Rows[j]["Valor"]);
                                            }
                                        }

                                        // For example, a line with Cantidad 5 and ValorNeto
                                        // 50,000, plus an earlier note on it of Cantidad 2 and
                                        // Valor 20,000, leaves 3 units worth 30,000.
                                        decimal cantidad = Convert.ToDecimal(lFacturasVentaDetalle.DT.Rows[i]["Cantidad"]) - cantidadNotasCredito;
                                        decimal valorNeto = Convert.ToDecimal(lFacturasVentaDetalle.DT.Rows[i]["ValorNeto"]) - valorNotasCredito;

                                        // Lines whose remaining quantity is zero or negative are
                                        // skipped entirely: they get no detail row and no kardex
                                        // entry, even if some value remains on them.
                                        if (cantidad > 0)
                                        {
                                            lNotaCreditoDetalle.IdKardex = null;
                                            lNotaCreditoDetalle.MovProductos = false;
                                            lNotaCreditoDetalle.Concepto = "ANULACIÓN FACTURA DE VENTA NO. " + lFacturaV.DT.Rows[0]["Numero"].ToString();
                                            lNotaCreditoDetalle.Valor = valorNeto;
                                            lNotaCreditoDetalle.IdFacturasVentaDetalle = Convert.ToInt32(lFacturasVentaDetalle.DT.Rows[i]["Id"]); // Colocar el Id del detalle de la factura a la que se le esta haciendo la nota cedito (Esto para poder anular dicha Nota Credito)

                                            // IdTipoItem is compared as text with the enum's
                                            // integer written as a string.
                                            if (lFacturasVentaDetalle.DT.Rows[i]["IdTipoItem"].ToString() == Convert.ToInt32(Enumeradores.TiposItemFacturaVenta.Producto).ToString())
                                            {
                                                lKardex.Cantidad = cantidad;
                                                lKardex.IdProducto = Convert.ToInt32(lFacturasVentaDetalle.DT.Rows[i]["IdProducto"]);
                                                // Each product line gets its own ENTRADA kardex row,
                                                // and the generated kardex id is linked on the
                                                // detail so the note can later be traced to the
                                                // stock movement.
                                                lKardex.IngresarKardex();

                                                lNotaCreditoDetalle.IdKardex = lKardex.IdGenerado;
                                                lNotaCreditoDetalle.MovProductos = true;
                                            }

                                            // Service lines, and any other item type, keep
                                            // MovProductos false from the reset at 292.
                                            if (lFacturasVentaDetalle.DT.Rows[i]["IdTipoItem"].ToString() == Convert.ToInt32(Enumeradores.TiposItemFacturaVenta.Servicio).ToString())
                                            {
                                                lNotaCreditoDetalle.MovProductos = false;
                                            }

                                            // The detail row is inserted after the kardex row so
                                            // that it carries the IdKardex just generated.
                                            lNotaCreditoDetalle.IngresarNotasCreditoDetalle();

                                            if (lFacturasVentaDetalle.DT.Rows[i]["IdTipoItem"].ToString() == Convert.ToInt32(Enumeradores.TiposItemFacturaVenta.Producto).ToString())
                                            {
                                                Logica.Productos lProductos = new Logica.Productos();
                                                lProductos.Id = Convert.ToInt32(lFacturasVentaDetalle.DT.Rows[i]["IdProducto"]);
                                                lProductos.IdUsuarioModifico = Convert.ToInt32(VariablesGlobales.IdUsuario);
                                                // After the detail and kardex rows exist, the
                                                // product's current stock balance is updated.
                                                lProductos.ModificarProductoSaldoActual();
                                            }
                                        }
                                    }

                                    // The employee and city used here were checked as positive
                                    // before the confirmation.
                                    var reembolsoCommand = new FacturacionWindows.Models.ReembolsoNotaCreditoCommand
                                    {
                                        IdEmpresa = Convert.ToInt32(VariablesGlobales.IdEmpresaPerfil),
                                        Fecha = DateTime.Now,
                                        IdEmpleadoElaboro = Convert.ToInt32(VariablesGlobales.IdEmpleado),
                                        IdCliente = Convert.ToInt32(lFacturaV.DT.Rows[0]["IdCliente"]),
                                        IdCiudad = Convert.ToInt32(VariablesGlobales.IdCiudadEmpresa),
                                        IdUsuarioInserto = Convert.ToInt32(VariablesGlobales.IdUsuario),
                                        IdUsuarioModifico = Convert.ToInt32(VariablesGlobales.IdUsuario),
                                        NumeroFactura = lFacturaV.DT.Rows[0]["Numero"].ToString(),
                                        NombreCliente = lFacturaV.DT.Rows[0]["NombresApellidosNombreComercialRazonSocial"].ToString(),
                                        NumeroNotaCredito = lNotaCredito.Numero
                                    };
                                    // Monto del reembolso = total de la nota crédito menos las retenciones remanentes.
                                    decimal montoReembolsoCalculado = Convert.ToDecimal(lNotaCredito.Total) - retRemanentesLegacy.Total;
                                    var reembolsoResult = svcNotaCreditoRetenciones.CrearReembolsoParaNotaCredito(
                                        lNotaCredito.IdGenerado,
                                        Convert.ToInt32(lFacturaV.DT.Rows[0]["Id"]),
                                        montoReembolsoCalculado,
                                        reembolsoCommand);

                                    string mensajeExito = "Nota Crédito No. " + lNotaCredito.Numero + " ingresada correctamente.";
                                    if (reembolsoResult.CeCreado)
                                    {
                                        // The amount is formatted with es-CO grouping, so 65000 is
                                        // shown as 65.000.
                                        mensajeExito += $"\n\nSe generó el Comprobante de Egreso No. {reembolsoResult.Numero} por ${reembolsoResult.Monto.ToString("N0", System.Globalization.CultureInfo.GetCultureInfo("es-CO"))} como reembolso al cliente.";
                                    }

                                    // The success message is shown before the electronic send
                                    // below, so it does not reflect the outcome of that send.
                                    Formularios.FrmMensaje.Exito(this, mensajeExito, "Éxito - Bradavel");

                                    // A status_code of "00" on the reloaded invoice leads to an
                                    // electronic credit-note send, with a cancellation concept
                                    // that depends on the resolution type. Other resolution types
                                    // send nothing.
                                    string statusCodeActual = lFacturaV.DT.Rows[0]["status_code"]?.ToString() ?? "";
                                    bool statusCodeEs00 = (statusCodeActual == "00");

                                    if (statusCodeEs00)
                                    {
                                        if (resolucionActual == Convert.ToInt32(Enumeradores.TiposResolucion.Electronica))
                                        {
                                            Utilidadess.EnviarNotaCreditoElectronicaSoenac(
                                                Convert.ToInt32(grvFacturasVenta.SelectedRows[0].Cells["Id"].Value),
                                                lNotaCredito.IdGenerado,
                                                Convert.ToInt32(Enumeradores.Correction_Concepts_NotasCredito.Anulacion),
                                                true);
                                        }
                                        else if (resolucionActual == Convert.ToInt32(Enumeradores.TiposResolucion.POS))
                                        {
                                            Utilidadess.EnviarNotaCreditoPOSElectronicoSoenac(
                                                Convert.ToInt32(grvFacturasVenta.SelectedRows[0].Cells["Id"].Value),
                                                lNotaCredito.IdGenerado,
                                                Convert.ToInt32(Enumeradores.Correction_Concepts_NotasCredito.AnulacionPOSE),
                                                true);
                                        }
                                    }
                                    else
                                    {
                                        // An electronic or POS invoice without "00" gets an
                                        // informational message that the credit note exists only
                                        // locally.
                                        if (resolucionActual == Convert.ToInt32(Enumeradores.TiposResolucion.Electronica) || resolucionActual == Convert.ToInt32(Enumeradores.TiposResolucion.POS))
                                        {
                                            string msg = TextosConfirmacionNumero.F9NotaCreditoSoloEnBradavel(lFacturaV.DT.Rows[0]["Numero"].ToString(), lNotaCredito.Numero);

                                            Formularios.FrmMensaje.Informacion(this, msg, "Anular Documento");
                                        }
                                    }

                                    // The list is refreshed so the row now appears as cancelled.
                                    btnBuscar_Click(new object(), new EventArgs());
                                }
                            }
                            else
                            {
                                // The stored row was already cancelled when it was reloaded at 27.
                                Formularios.FrmMensaje.Error(this, "La factura seleccionada ya está anulada.", null, "Anular Documento");
                            }
                        }
                    }
                    else
                    {
                        // Nothing is selected in the grid.
                        Formularios.FrmMensaje.Error(this, "Seleccione en la lista la factura que desea anular.", null, "Anular Documento");
                    }
                }
                catch (Exception ex)
                {
                    // The full exception is logged. Because the cancellation may already have been
                    // saved, the message tells the user to check the list before retrying.
                    LogBradavel.Escribir("ERROR", "BuscarFacturasVenta.btnAnular_Click: " + ex.ToString());
                    Formularios.FrmMensaje.Mostrar(this, Formularios.MensajeConfig.Crear()
                        .ConTitulo("Error al anular la Factura de Venta")
                        .ConMensaje("No se pudo completar la anulación de la factura de venta.\n\nRevise en la lista si la factura quedó anulada. Si no quedó anulada, puede intentarlo de nuevo. Si quedó anulada, no la vuelva a intentar y comuníquese con soporte: pueden faltar la nota crédito, el comprobante de egreso del reembolso o el envío a la DIAN.\n\nSi esta anulación tiene reembolso y todavía no lo ha entregado, no lo entregue hasta que soporte lo confirme.\n\nEnvíe una foto de este mensaje a soporte.")
                        .ComoError()
                        .ConDetalleTecnico(ex.ToString())
                        .MostrandoDetalleTecnico());
                }
            }
        }
    }
}
