using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FacturacionWindows.Utilidades;
using Gma.QrCodeNet.Encoding;
using Gma.QrCodeNet.Encoding.Windows.Render;
using Microsoft.Reporting.WinForms;
using ReportParameter = Microsoft.Reporting.WinForms.ReportParameter;

namespace FacturacionWindows
{
    public partial class BuscarFacturasVenta : FormBase
    {
        private void ClasificarColumnaDian()
        {
            if (!grvFacturasVenta.Columns.Contains("EstadoDIAN") || grvFacturasVenta.DataSource == null)
                return;
            foreach (DataGridViewRow _Fila in grvFacturasVenta.Rows)
            {
                if (_Fila.IsNewRow)
                    continue;
                DataRowView _DrvFilaDian = _Fila.DataBoundItem as DataRowView;
                if (_DrvFilaDian == null)
                    continue;
                string _CodigoDian = Convert.ToString(_DrvFilaDian["qr_link"]).Trim();
                string _CodigoEstado = Convert.ToString(_DrvFilaDian["status_code"]).Trim();
                if (_CodigoEstado == "00" && !string.IsNullOrWhiteSpace(_CodigoDian))
                {
                    DataGridViewLinkCell _NuevaCelda = new DataGridViewLinkCell();
                    _NuevaCelda.TrackVisitedState = false;
                    _NuevaCelda.LinkBehavior = LinkBehavior.SystemDefault;
                    _Fila.Cells["EstadoDIAN"] = _NuevaCelda;
                    _NuevaCelda.ToolTipText = "Abrir en el portal de la DIAN";
                }
                else if (_CodigoEstado == "00")
                {
                    _Fila.Cells["EstadoDIAN"].Style.ForeColor = Color.Gray;
                    _Fila.Cells["EstadoDIAN"].ToolTipText = "Aprobada por la DIAN, pero no se guardó el enlace de consulta";
                }
                else if (Convert.ToString(_DrvFilaDian["EstadoDianTexto"]).Trim() == "EN VALIDACIÓN DIAN")
                {
                    _Fila.Cells["EstadoDIAN"].Style.ForeColor = Color.DarkOrange;
                    if (_CodigoEstado == "PENDIENTE")
                        _Fila.Cells["EstadoDIAN"].ToolTipText = "En el último envío la DIAN estaba validando el documento. Use F6 de nuevo en unos minutos para consultar su estado: si ya lo aceptó con este mismo documento, Bradavel lo registrará sin reenviarlo; si el F6 muestra otro resultado, siga ese mensaje";
                    else if (Convert.ToString(_DrvFilaDian["ClaseSinConfirmar"]).Trim() == "V90")
                        _Fila.Cells["EstadoDIAN"].ToolTipText = "La DIAN está validando un documento con este número, pero todavía no se sabe si es el de esta venta o el de otra. No reutilice esta venta ni la reenvíe: Bradavel lo vuelve a revisar en los próximos envíos a la DIAN. Para saber su estado ahora, use F6 sobre esta fila y siga lo que indique ese mensaje.";
                    else
                        _Fila.Cells["EstadoDIAN"].ToolTipText = "La DIAN recibió el documento y lo estaba validando. No lo reutilice ni lo reenvíe: Bradavel lo vuelve a consultar en los próximos envíos a la DIAN. Para saber su estado ahora, use F6 sobre él y siga lo que indique ese mensaje.";
                }
                else if (Convert.ToString(_DrvFilaDian["EstadoDianTexto"]).Trim() == "SIN CONFIRMAR")
                {
                    string _ClaseSinConfirmar = Convert.ToString(_DrvFilaDian["ClaseSinConfirmar"]).Trim();
                    _Fila.Cells["EstadoDIAN"].Style.ForeColor = Color.Firebrick;
                    if (_ClaseSinConfirmar == "PEA")
                        _Fila.Cells["EstadoDIAN"].ToolTipText = "Esta factura está anulada en Bradavel, pero en su último envío la DIAN la estaba validando y no se sabe si la aceptó. Si la aceptó, quedó vigente en la DIAN y hay que hacerle nota crédito. No la facture de nuevo. Use F6 sobre esta fila para consultar a la DIAN y siga lo que indique ese mensaje; si le pide contactar a soporte, envíele una foto de ese mensaje.";
                    else if (_ClaseSinConfirmar == "CFA")
                        _Fila.Cells["EstadoDIAN"].ToolTipText = "La DIAN aceptó este documento y esta misma venta ya quedó registrada con la factura de su intento original: hay dos documentos aceptados por una venta. No la facture de nuevo ni la reutilice; hay que anular uno con nota crédito. Contacte a soporte.";
                    else if (_ClaseSinConfirmar == "PR")
                        _Fila.Cells["EstadoDIAN"].ToolTipText = "La DIAN ya aceptó este documento, pero Bradavel todavía no lo ha registrado como factura. No registre la venta otra vez ni la reutilice: Bradavel lo registrará en los próximos envíos a la DIAN. Si pasa de 24 horas sin registrarse, contacte a soporte.";
                    else if (_ClaseSinConfirmar == "PRA")
                        _Fila.Cells["EstadoDIAN"].ToolTipText = "La DIAN ya aceptó este documento, pero esta venta está anulada en Bradavel: la DIAN tiene vigente un documento de una venta anulada, y Bradavel no lo revisará por su cuenta. No registre la venta otra vez. Contacte a soporte.";
                    else if (_ClaseSinConfirmar == "PC")
                        _Fila.Cells["EstadoDIAN"].ToolTipText = "Este documento está pendiente de confirmar con la DIAN. No facture esta venta de nuevo ni la reutilice: podría quedar facturada dos veces. Contacte a soporte.";
                    else if (_ClaseSinConfirmar == "CF")
                        _Fila.Cells["EstadoDIAN"].ToolTipText = "Esta venta ya quedó registrada con la factura de su intento original. No la facture de nuevo ni la reutilice. Si la DIAN también acepta este documento, habrá dos documentos por la misma venta y habrá que anular uno con nota crédito.";
                    else if (_ClaseSinConfirmar == "OF")
                        _Fila.Cells["EstadoDIAN"].ToolTipText = "Esta venta ya quedó facturada con otro documento. No se pudo confirmar si la DIAN también tiene este intento, así que podría estar facturada dos veces. No la facture otra vez; si soporte no lo ha revisado, use F6 sobre esta fila y envíele una foto de ese mensaje.";
                    else if (_ClaseSinConfirmar == "O")
                        _Fila.Cells["EstadoDIAN"].ToolTipText = "No se pudo confirmar si la DIAN ya tiene facturada esta venta, y Bradavel no lo volverá a revisar por su cuenta. No la registre otra vez desde cero. Antes de facturarla con F8 Reutilizar, comuníquese con soporte: el F8 le mostrará un mensaje para enviar en foto.";
                    else if (_ClaseSinConfirmar == "VD")
                        _Fila.Cells["EstadoDIAN"].ToolTipText = "La DIAN tenía este documento en validación, pero después respondió que ese número ya está aceptado o procesado, y no se pudo comprobar que sea el de esta venta. No se sabe si esta venta quedó facturada: no la registre otra vez ni la reutilice. Contacte a soporte: use F6 sobre esta fila y envíele una foto de ese mensaje.";
                    else if (_ClaseSinConfirmar == "RA")
                        _Fila.Cells["EstadoDIAN"].ToolTipText = "La DIAN ya aceptó este documento, pero Bradavel todavía no lo ha registrado como factura. No registre la venta otra vez ni la reutilice. Bradavel lo vuelve a revisar en los próximos envíos a la DIAN, pero no antes de unos " + ReglasConfirmacionNumero.MinutosEnVueloVigente.ToString("N0", CultureInfo.GetCultureInfo("es-CO")) + " minutos desde que se guardó esta venta; pasado ese tiempo también puede consultarlo con F6. Si después de eso sigue sin registrarse, comuníquese con soporte.";
                    else if (_ClaseSinConfirmar == "R")
                        _Fila.Cells["EstadoDIAN"].ToolTipText = "Este documento se está enviando a la DIAN. No registre la venta otra vez. Espere unos minutos y use F6 para consultar su estado.";
                    else if (_ClaseSinConfirmar == "RV")
                        _Fila.Cells["EstadoDIAN"].ToolTipText = "No se ha podido confirmar si este documento llegó a la DIAN: su envío no terminó de registrarse. No registre la venta otra vez; revíselo con F6. Si esta venta ya la registró otra vez con otro número, no la facture de nuevo.";
                    else if (_ClaseSinConfirmar == "D90")
                        _Fila.Cells["EstadoDIAN"].ToolTipText = "La DIAN respondió que el número ya fue procesado y todavía no se sabe a qué venta pertenece. No la registre otra vez: Bradavel lo vuelve a revisar en los próximos envíos a la DIAN. Use F6 para consultarlo; el F8 no creará la copia mientras no se resuelva.";
                    else
                        _Fila.Cells["EstadoDIAN"].ToolTipText = "No se ha podido confirmar si este documento llegó a la DIAN. No registre la venta otra vez. Use F6 para consultarlo ahora, o F8 Reutilizar: Bradavel confirmará primero con la DIAN y solo si no llegó la facturará. Bradavel también lo revisa en los próximos envíos a la DIAN.";
                }
            }

            if (VariablesGlobales.TipoNegocio != Convert.ToInt32(Enumeradores.TipoNegocio.Opticas))
            {
                grvFacturasVenta.Columns["Od_Esf"].Visible = false;
                grvFacturasVenta.Columns["Od_Cil"].Visible = false;
                grvFacturasVenta.Columns["Od_Eje"].Visible = false;
                grvFacturasVenta.Columns["Od_Add"].Visible = false;
                grvFacturasVenta.Columns["Od_Dp"].Visible = false;
                grvFacturasVenta.Columns["Od_Alt"].Visible = false;
                grvFacturasVenta.Columns["Oi_Esf"].Visible = false;
                grvFacturasVenta.Columns["Oi_Cil"].Visible = false;
                grvFacturasVenta.Columns["Oi_Eje"].Visible = false;
                grvFacturasVenta.Columns["Oi_Add"].Visible = false;
                grvFacturasVenta.Columns["Oi_Dp"].Visible = false;
                grvFacturasVenta.Columns["Oi_Alt"].Visible = false;
            }

            grvFacturasVenta.Columns["ImpuestoBolsa"].DefaultCellStyle.Format = "n";
            grvFacturasVenta.Columns["TotalNeto"].DefaultCellStyle.Format = "n";
            grvFacturasVenta.Columns["TotalBruto"].DefaultCellStyle.Format = "n";
            grvFacturasVenta.Columns["TotalDescuento"].DefaultCellStyle.Format = "n";
            grvFacturasVenta.Columns["TotalIva"].DefaultCellStyle.Format = "n";
            grvFacturasVenta.Columns["TotalND"].DefaultCellStyle.Format = "n";
            grvFacturasVenta.Columns["TotalNC"].DefaultCellStyle.Format = "n";
            grvFacturasVenta.Columns["TotalFinal"].DefaultCellStyle.Format = "n";
            grvFacturasVenta.Columns["AbonadoFactura"].DefaultCellStyle.Format = "n";
            grvFacturasVenta.Columns["ReembolsoFactura"].DefaultCellStyle.Format = "n";
            grvFacturasVenta.Columns["SaldoFactura"].DefaultCellStyle.Format = "n";
            grvFacturasVenta.Columns["Fecha"].DefaultCellStyle.Format = "dd/MM/yyyy hh:mm tt";
            grvFacturasVenta.Columns["Fecha"].DefaultCellStyle.FormatProvider = CultureInfo.GetCultureInfo("es-CO");
            grvFacturasVenta.Columns["FechaVencimiento"].DefaultCellStyle.Format = "dd/MM/yyyy";
            grvFacturasVenta.Columns["FechaVencimiento"].DefaultCellStyle.FormatProvider = CultureInfo.GetCultureInfo("es-CO");

            grvFacturasVenta.Columns["Od_Esf"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvFacturasVenta.Columns["Od_Cil"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvFacturasVenta.Columns["Od_Eje"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvFacturasVenta.Columns["Od_Add"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvFacturasVenta.Columns["Od_Dp"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvFacturasVenta.Columns["Od_Alt"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvFacturasVenta.Columns["Oi_Esf"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvFacturasVenta.Columns["Oi_Cil"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvFacturasVenta.Columns["Oi_Eje"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvFacturasVenta.Columns["Oi_Add"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvFacturasVenta.Columns["Oi_Dp"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvFacturasVenta.Columns["Oi_Alt"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvFacturasVenta.Columns["ImpuestoBolsa"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvFacturasVenta.Columns["TotalNeto"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvFacturasVenta.Columns["TotalBruto"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvFacturasVenta.Columns["TotalDescuento"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvFacturasVenta.Columns["TotalIva"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvFacturasVenta.Columns["TotalND"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvFacturasVenta.Columns["TotalNC"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvFacturasVenta.Columns["TotalFinal"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvFacturasVenta.Columns["AbonadoFactura"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvFacturasVenta.Columns["ReembolsoFactura"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvFacturasVenta.Columns["SaldoFactura"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvFacturasVenta.Columns["Fecha"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvFacturasVenta.Columns["FechaVencimiento"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

            grvFacturasVenta.Columns["Fecha"].DefaultCellStyle.Font = new Font(grvFacturasVenta.Font, FontStyle.Bold);
            grvFacturasVenta.Columns["NombresApellidosNombreComercialRazonSocial"].DefaultCellStyle.Font = new Font(grvFacturasVenta.Font, FontStyle.Bold);
            grvFacturasVenta.Columns["NumeroListado"].DefaultCellStyle.Font = new Font(grvFacturasVenta.Font, FontStyle.Bold);
            grvFacturasVenta.Columns["FormaPago"].DefaultCellStyle.Font = new Font(grvFacturasVenta.Font, FontStyle.Bold);
            grvFacturasVenta.Columns["TotalNeto"].DefaultCellStyle.Font = new Font(grvFacturasVenta.Font, FontStyle.Bold);
            grvFacturasVenta.Columns["TotalFinal"].DefaultCellStyle.Font = new Font(grvFacturasVenta.Font, FontStyle.Bold);
            grvFacturasVenta.Columns["AbonadoFactura"].DefaultCellStyle.Font = new Font(grvFacturasVenta.Font, FontStyle.Bold);
            grvFacturasVenta.Columns["SaldoFactura"].DefaultCellStyle.Font = new Font(grvFacturasVenta.Font, FontStyle.Bold);

            grvFacturasVenta.Columns["NumeroListado"].HeaderText = "TIPO:NUMERO";
            grvFacturasVenta.Columns["Fecha"].HeaderText = "FECHA";
            grvFacturasVenta.Columns["NombresApellidosNombreComercialRazonSocial"].HeaderText = "CLIENTE";
            grvFacturasVenta.Columns["NumeroDocumentoIdentidadCompleto"].HeaderText = "NÚMERO DOCUMENTO";
            grvFacturasVenta.Columns["FormaPago"].HeaderText = "F.PAGO";
            grvFacturasVenta.Columns["FechaVencimiento"].HeaderText = "VENCIMIENTO";
            grvFacturasVenta.Columns["TotalBruto"].HeaderText = "BRUTO";
            grvFacturasVenta.Columns["TotalDescuento"].HeaderText = "DESC.";
            grvFacturasVenta.Columns["TotalIva"].HeaderText = "IVA";
            grvFacturasVenta.Columns["ImpuestoBolsa"].HeaderText = "BOLSA";
            grvFacturasVenta.Columns["TotalNeto"].HeaderText = "NETO";
            grvFacturasVenta.Columns["TotalND"].HeaderText = "NDEB.";
            grvFacturasVenta.Columns["TotalNC"].HeaderText = "NCRED.";
            grvFacturasVenta.Columns["TotalFinal"].HeaderText = "FINAL";
            grvFacturasVenta.Columns["AbonadoFactura"].HeaderText = "ABONADO";
            grvFacturasVenta.Columns["ReembolsoFactura"].HeaderText = "REEMB.";
            grvFacturasVenta.Columns["SaldoFactura"].HeaderText = "SALDO";
            grvFacturasVenta.Columns["AnuladoSiNo"].HeaderText = "ANUL-FACT";
            grvFacturasVenta.Columns["NumeroFacturaApartadoListado"].HeaderText = "FV-APA";
            grvFacturasVenta.Columns["Observaciones"].HeaderText = "OBSERVACIONES";
            grvFacturasVenta.Columns["Od_Esf"].HeaderText = "OD_ESF";
            grvFacturasVenta.Columns["Od_Cil"].HeaderText = "OD_CIL";
            grvFacturasVenta.Columns["Od_Eje"].HeaderText = "OD_EJE";
            grvFacturasVenta.Columns["Od_Add"].HeaderText = "OD_ADD";
            grvFacturasVenta.Columns["Od_Dp"].HeaderText = "OD_DP";
            grvFacturasVenta.Columns["Od_Alt"].HeaderText = "OD_ALT";
            grvFacturasVenta.Columns["Oi_Esf"].HeaderText = "OI_ESF";
            grvFacturasVenta.Columns["Oi_Cil"].HeaderText = "OI_CIL";
            grvFacturasVenta.Columns["Oi_Eje"].HeaderText = "OI_EJE";
            grvFacturasVenta.Columns["Oi_Add"].HeaderText = "OI_ADD";
            grvFacturasVenta.Columns["Oi_Dp"].HeaderText = "OI_DP";
            grvFacturasVenta.Columns["Oi_Alt"].HeaderText = "OI_ALT";
        }

        private void SendDrawerOpenCommand()
        {
            try
            {
                string drawerCommand = "";
                bool success = RawPrinterHelper.SendStringToPrinter("POS", drawerCommand);
                if (!success)
                {
                    MessageBox.Show("Error al enviar comando a la impresora.");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        // Lee el valor de una fila por NOMBRE de columna: primero del registro enlazado y, si no está, de la
        // celda de la grilla con ese nombre.
        private static string GetStr(DataGridViewRow row, params string[] names)
        {
            DataRowView drv = row.DataBoundItem as DataRowView;
            foreach (string n in names)
            {
                try
                {
                    if (drv != null && drv.DataView.Table.Columns.Contains(n))
                    {
                        object v = drv[n];
                        if (v != null && v != DBNull.Value && !string.IsNullOrWhiteSpace(Convert.ToString(v))) return Convert.ToString(v);
                    }
                    if (row.DataGridView.Columns.Contains(n))
                    {
                        object v = row.Cells[n].Value;
                        if (v != null && v != DBNull.Value && !string.IsNullOrWhiteSpace(Convert.ToString(v))) return Convert.ToString(v);
                    }
                }
                catch (Exception ex)
                {
                    LogBradavel.Escribir("WARN", "BuscarFacturasVenta.GetStr: no se pudo leer la columna '" + n + "': " + ex.Message);
                }
            }
            return string.Empty;
        }
        private static DateTime GetDate(DataGridViewRow row, params string[] names)
        {
            foreach (string n in names) { DateTime v; if (DateTime.TryParse(GetStr(row, n), out v)) return v; }
            return default(DateTime);
        }
        private static decimal GetDec(DataGridViewRow row, params string[] names)
        {
            foreach (string n in names) { decimal v; if (decimal.TryParse(GetStr(row, n), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentCulture, out v)) return v; }
            return 0;
        }
        private static int GetInt(DataGridViewRow row, params string[] names)
        {
            foreach (string n in names) { int v; if (int.TryParse(GetStr(row, n), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentCulture, out v)) return v; }
            return 0;
        }

        private string GenerarQRBase64(string qr_data)
        {
            string _Convertido = string.Empty;
            QrEncoder encoder = new QrEncoder(ErrorCorrectionLevel.H);
            QrCode qrCode = new QrCode();
            encoder.TryEncode(qr_data, out qrCode);
            GraphicsRenderer renderer = new GraphicsRenderer(
                new FixedCodeSize(500, QuietZoneModules.Zero),
                Brushes.Black, Brushes.White);
            MemoryStream ms = new MemoryStream();
            renderer.WriteToStream(qrCode.Matrix, ImageFormat.Png, ms);
            Bitmap imagemQr = new Bitmap(ms);

            using (MemoryStream swDMBMap = new MemoryStream())
            {
                imagemQr.Save(swDMBMap, ImageFormat.Png);
                swDMBMap.Position = 0;
                byte[] imageBytes = swDMBMap.ToArray();
                swDMBMap.Close();
                _Convertido = Convert.ToBase64String(imageBytes);
                imageBytes = null;
            }

            return _Convertido;
        }

        // Actualiza la fecha de la factura (Id del encabezado) y deja constancia de quién la modificó.
        private void ActualizarFechaFactura(int idFactura, DateTime nuevaFecha)
        {
            try
            {
                using (SqlConnection _SqlConection = new SqlConnection(VariablesGlobales.ConnectionStringWindows))
                {
                    _SqlConection.Open();
                    string query = @"UPDATE FacturasVenta SET Fecha = @Fecha, IdUsuarioModifico = @IdUsuarioModifico, FechaModifico = GETDATE() WHERE Id = @Id";
                    using (SqlCommand cmd = new SqlCommand(query, _SqlConection))
                    {
                        cmd.Parameters.AddWithValue("@Id", idFactura);
                        cmd.Parameters.AddWithValue("@Fecha", nuevaFecha);
                        cmd.Parameters.AddWithValue("@IdUsuarioModifico", VariablesGlobales.IdUsuario);
                        ReintentoInterbloqueo.Ejecutar("BuscarFacturasVenta.ActualizarFechaFactura", () => cmd.ExecuteNonQuery());
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
