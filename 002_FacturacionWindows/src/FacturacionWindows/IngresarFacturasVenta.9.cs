using ClosedXML.Excel;
using Dapper;
using Gma.QrCodeNet.Encoding;
using Gma.QrCodeNet.Encoding.Windows.Render;
using Logica;
using Newtonsoft.Json;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using Datos;
using FacturacionWindows.Utilidades;
using static FacturacionWindows.Utilidades.RawPrinterHelper;
using FacturacionWindows.Services;
using FacturacionWindows.Formularios;

namespace FacturacionWindows
{
    public partial class IngresarFacturasVenta : FormBase
    {
        private string ValidacionesFE(string strPrefijo, string strNumeroActual, int intIdNumeracion, bool blnDocumentoNuevo)
        {
            string resultado = "";
            RespuestaSoenacModel rsmm = null;

            /*Se estaba guardando en el sistema un borrador del documento. Se actualizaba el estado con la respuesta
             * obtenida desde el WebService de Soenac. Sin embargo, se estaban presentando discrepancias. La DIAN
             * marcaba el documento como aceptado, pero no aparecia como tal en el sistema. Por esa razon, se realizara
             * la consulta al numero del documento antes de iniciar la transaccion*/
            try
            {
                if (!_soloGuardarSinEnviar)
                {
                    if (blnDocumentoNuevo)
                    {
                        AgentePendientesAutomaticos.SolicitarRevision();

                        // Antes de consumir un número de Soenac se agota la validación local de F12.
                        string contextoNumero = Infrastructure.Configuration.AppConfig.GetConnectionString();
                        int empresaNumero = VariablesGlobales.IdEmpresa.Value;
                        int usuarioNumero = VariablesGlobales.IdUsuario.Value;
                        _validacionNumeroActual = new ValidacionNumeroActualService(
                            contextoNumero,
                            empresaNumero,
                            usuarioNumero,
                            _idBorradorOrigen,
                            null,
                            () => Datos.Conexion.ConnectionStringActivo == contextoNumero &&
                                  VariablesGlobales.IdEmpresa == empresaNumero &&
                                  VariablesGlobales.IdUsuario == usuarioNumero);
                        var validacionNumero = Progreso.EsperaConProgreso.Ejecutar(
                            this,
                            "Verificando el número electrónico",
                            "Se comprueba el número disponible para esta venta.",
                            0,
                            reporter => _validacionNumeroActual.Validar(intIdNumeracion));
                        if (validacionNumero.PuedeDiferir)
                        {
                            ActivarContinuidadAntesDeEnviar();
                        }
                        else
                        {
                            if (!validacionNumero.PuedeContinuar)
                            {
                                FacturacionWindows.Formularios.FrmMensaje.Mostrar(this,
                                    FacturacionWindows.Formularios.MensajeConfig.Crear().ConTitulo("Validación del número").ConMensaje(validacionNumero.Mensaje + "\n\nLa venta todavía NO se guardó; " +
                                "sus datos permanecen en pantalla.").ComoError());
                                return "ValidacionNoPasada";
                            }

                            int numeroValidado = validacionNumero.Numero.Value;
                            strNumeroActual = numeroValidado.ToString(CultureInfo.InvariantCulture);
                        }
                    }
                    else
                    {
                        // Edición de un documento existente (no es comprobante de número nuevo): se mantiene la consulta previa.
                        string prefijoEditar = strPrefijo;
                        string numeroEditar = strNumeroActual;
                        rsmm = Progreso.EsperaConProgreso.Ejecutar(
                            this,
                            "Verificando el número electrónico",
                            TextosConfirmacionNumero.MensajeConsultaPrevia(prefijoEditar + numeroEditar),
                            0,
                            reporter => Utilidadess.ConsultarNumeroDTEEnSoenac(prefijoEditar, numeroEditar));
                    }
                }
            }
            catch (Exception ex) when (ex is System.Net.WebException || ex is IOException || ex is JsonException)
            {
                if (!_soloGuardarSinEnviar)
                {
                    // Las tres fallas (caída del servidor, respuesta nula, JSON incompleto) se traducen igual:
                    // el usuario no puede comprobar el número antes de entrar a la transacción.
                    int statusHttpPrevio;
                    CategoriaFallaServidor categoriaPrevia = ClasesFallaEnvio.CategoriaDeExcepcionDeRed(ex, out statusHttpPrevio);
                    System.Net.WebException webPrevio = ex as System.Net.WebException;
                    LogBradavel.Escribir("WARN", "F12: sin comunicación con el servidor de facturación antes de guardar (" + strPrefijo + strNumeroActual + ")"
                        + " | categoría=" + categoriaPrevia.ToString()
                        + " | http=" + statusHttpPrevio
                        + " | web=" + (webPrevio != null ? webPrevio.Status.ToString() : ex.GetType().Name)
                        + " | " + DiagnosticoReserva.Sanear(ex.Message));
                    // Sin respuesta del servidor se pausan las consultas de fondo: el usuario confía
                    // en este mensaje y cree que no se hará nada antes de reparar la conexión.
                    if ((categoriaPrevia == CategoriaFallaServidor.ServidorCaido || categoriaPrevia == CategoriaFallaServidor.Timeout) && statusHttpPrevio == 0)
                    {
                        PausarConsultasDeFondo("la consulta previa del F12 no tuvo respuesta (" + categoriaPrevia.ToString() + ")");
                    }
                    FacturacionWindows.Formularios.FrmMensaje.Mostrar(this,
                        FacturacionWindows.Formularios.MensajeConfig.Crear().ConTitulo(TextosConfirmacionNumero.TituloF12SinComunicacionAntesDeGuardar(categoriaPrevia)).ConMensaje(TextosConfirmacionNumero.F12SinComunicacionAntesDeGuardar(categoriaPrevia, statusHttpPrevio, btnSoloGuardar.Visible)).ComoError().ConDetalleTecnico(ex.Message).MostrandoDetalleTecnico().ConAnchoMaximo(600));
                    return "ValidacionNoPasada";
                }
            }

            if (rsmm?.is_valid == true)
            {
                AgentePendientesAutomaticos.SolicitarRevision();

                // No se escribe nada en la base: a esta altura el documento aún no se guardaba.
                string numeroAceptado = strPrefijo.Trim() + strNumeroActual;
                LogBradavel.Escribir("WARN", "F12: " + numeroAceptado + " ya figura aceptado; se conserva el número y se solicita revisión en segundo plano.");

                FacturacionWindows.Formularios.FrmMensaje.Mostrar(this,
                    FacturacionWindows.Formularios.MensajeConfig.Crear().ConTitulo("Validación del número").ConMensaje("El número " + numeroAceptado + " ya figura aceptado en la DIAN. Bradavel revisa en segundo plano si " +
                    "corresponde a un borrador pendiente.\n\nLa venta de esta pantalla todavía NO se guardó. Espere un momento y " +
                    "vuelva a pulsar Guardar; sus datos permanecen en pantalla.\n\nNo cambie el Próximo Número manualmente. Puede " +
                    "consultar el estado en Pendientes. Si el conflicto continúa, solicite su revisión.").ComoError());
                return "ValidacionNoPasada";
            }

            if (string.IsNullOrWhiteSpace(resultado) == true)
            {
                Logica.Clientes objCliente = new Logica.Clientes();
                objCliente.Id = Convert.ToInt32(ddlClientes.SelectedValue);
                objCliente.ConsultarClientes();

                try
                {
                    if (string.IsNullOrWhiteSpace(objCliente.DT.Rows[0]["Telefono"].ToString()) == false)
                        Convert.ToDecimal(objCliente.DT.Rows[0]["Telefono"]);
                }
                catch (Exception)
                {
                    resultado = "El Teléfono del Cliente solo puede estar formado por números.";
                }

                if (string.IsNullOrWhiteSpace(resultado) == true)
                {
                    if (string.IsNullOrWhiteSpace(objCliente.DT.Rows[0]["Email"].ToString()) == true)
                    {
                        resultado = "El Cliente no tiene 'Email'. Si la Factura de Venta es Electrónica el 'Email' del Cliente es obligatorio.";
                    }
                    else
                    {
                        if (Utilidadess.ValidacionEmail(objCliente.DT.Rows[0]["Email"].ToString()) == true)
                        {
                            if ((objCliente.DT.Rows[0]["IdTipoDocumentoIdentidad"].ToString() == Convert.ToInt32(Enumeradores.TiposDocumentoIdentidad.CC).ToString()) ||
                                    (objCliente.DT.Rows[0]["IdTipoDocumentoIdentidad"].ToString() == Convert.ToInt32(Enumeradores.TiposDocumentoIdentidad.CE).ToString()))
                            {
                                if (string.IsNullOrWhiteSpace(objCliente.DT.Rows[0]["Nombres"].ToString()) == true)
                                {
                                    resultado = "El Cliente no tiene 'Nombres'. Si la Factura de Venta es Electrónica los 'Nombres' del Cliente son obligatorios.";
                                }
                                else
                                {
                                    if (string.IsNullOrWhiteSpace(objCliente.DT.Rows[0]["Apellidos"].ToString()) == true)
                                    {
                                        resultado = "El Cliente no tiene 'Apellidos'. Si la Factura de Venta es Electrónica los 'Apellidos' del Cliente son obligatorios.";
                                    }
                                }
                            }
                            else
                            {
                                if (objCliente.DT.Rows[0]["IdTipoDocumentoIdentidad"].ToString() == Convert.ToInt32(Enumeradores.TiposDocumentoIdentidad.NIT).ToString())
                                {
                                    if (string.IsNullOrWhiteSpace(objCliente.DT.Rows[0]["RazonSocial"].ToString()) == true)
                                    {
                                        resultado = "El Cliente no tiene 'Razon Social'. Si la Factura de Venta es Electrónica la 'Razon Social' del Cliente es obligatoria.";
                                    }
                                    else
                                    {
                                        if (string.IsNullOrWhiteSpace(objCliente.DT.Rows[0]["NombreComercial"].ToString()) == true)
                                        {
                                            resultado = "El Cliente no tiene 'Nombre Comercial'. Si la Factura de Venta es Electrónica el 'Nombre Comercial' del Cliente es obligatorio.";
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            resultado = "El Email del Cliente no tiene el formato correcto.";
                        }
                    }
                }
            }

            return resultado;
        }

        private string GenerarQRBase64(string qr_data)
        {
            var qrEncoder = new QrEncoder(ErrorCorrectionLevel.H);
            var qrCode = new QrCode();
            qrEncoder.TryEncode(qr_data, out qrCode);

            var renderer = new GraphicsRenderer(new FixedCodeSize(500, QuietZoneModules.Zero), Brushes.Black, Brushes.White);

            MemoryStream ms = new MemoryStream();
            renderer.WriteToStream(qrCode.Matrix, ImageFormat.Png, ms);

            var imageTemp = new Bitmap(ms);

            string resultado = string.Empty;

            MemoryStream m = new MemoryStream();
            imageTemp.Save(m, System.Drawing.Imaging.ImageFormat.Png);
            m.Position = 0;
            byte[] imageBytes = m.ToArray();
            m.Close();
            resultado = Convert.ToBase64String(imageBytes);

            imageBytes = null;

            return resultado;
        }

        private static string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        private void SendDrawerOpenCommand()
        {
            try
            {
                // Comando ESC/POS para abrir el cajón desde Xprinter XP-VM800S en principio fallaba.
                // Se modificó el cajon para que se abriera con una llave normal, dejando el comando en blanco.
                string comandoCajon = "";

                bool resultado = RawPrinterHelper.SendStringToPrinter("POS", comandoCajon);

                if (!resultado)
                {
                    System.Windows.Forms.MessageBox.Show("Error al abrir el cajón monedero. " + "Debe haber una impresora llamada 'POS'.");
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error: " + ex.Message);
            }
        }

        public void CalcularValoresItem(string strControlDescuento = "")
        {
            if (string.IsNullOrWhiteSpace(txtCantidad.Text) == false && string.IsNullOrWhiteSpace(txtValUnitario.Text) == false)
            {
                decimal dcmCantidad = decimal.Round(decimal.Parse(txtCantidad.Text), 3);
                decimal dcmValUnitario = decimal.Round(decimal.Parse(txtValUnitario.Text), 2);
                decimal dcmPorcentajeIva = decimal.Parse(txtPorIva.Text);
                decimal dcmPorcentajeImpConsumo = decimal.Parse(txtPorImpuestoConsumo.Text);
                decimal dcmPorcentajeImpuestoSaludable = decimal.Parse(txtPorcentajeImpuestoSaludable.Text);
                decimal dcmPorcentajeDescuento = string.IsNullOrWhiteSpace(txtPorDescuento.Text) == true ? 0 : decimal.Parse(txtPorDescuento.Text);
                decimal dcmValorDescuento = string.IsNullOrWhiteSpace(txtValorDescuento.Text) == true ? 0 : decimal.Parse(txtValorDescuento.Text);
                decimal dcmBruto = default;

                dcmBruto = Utilidadess.CalcularValorBruto(dcmCantidad, dcmValUnitario, dcmPorcentajeIva, dcmPorcentajeImpConsumo, dcmPorcentajeImpuestoSaludable);

                if (strControlDescuento == "txtPorDescuento")
                {
                    txtValorDescuento.Text = decimal.Round(dcmBruto * (dcmPorcentajeDescuento / 100), 2).ToString();
                    if (decimal.Parse(txtValorDescuento.Text) == 0)
                    {
                        txtValorDescuento.Text = "";
                        txtPorDescuento.Text = "";
                    }
                }
                else if (strControlDescuento == "txtValorDescuento")
                {
                    txtPorDescuento.Text = decimal.Round((100 * dcmValorDescuento) / dcmBruto, 2).ToString();
                    if (decimal.Parse(txtPorDescuento.Text) == 0)
                    {
                        txtPorDescuento.Text = "";
                        txtValorDescuento.Text = "";
                    }
                }

                //Se inicializan las variables.
                decimal dcmValIva = decimal.Round(0, 2);
                decimal dcmValImpuestoConsumo = decimal.Round(0, 2);
                decimal dcmValImpuestoSaludable = decimal.Round(0, 2);
                decimal dcmNeto = decimal.Round(0, 2);

                decimal dcmBrutoFinal = Utilidadess.CalcularValorBruto(dcmCantidad, dcmValUnitario, dcmPorcentajeIva, dcmPorcentajeImpConsumo, dcmPorcentajeImpuestoSaludable);
                dcmBrutoFinal = decimal.Round(dcmBrutoFinal - dcmValorDescuento, 2);

                dcmValIva = decimal.Round(dcmBrutoFinal * (dcmPorcentajeIva / 100), 2);
                dcmValImpuestoConsumo = decimal.Round(dcmBrutoFinal * (dcmPorcentajeImpConsumo / 100), 2);
                dcmValImpuestoSaludable = decimal.Round(dcmBrutoFinal * (dcmPorcentajeImpuestoSaludable / 100), 2);
                dcmNeto = decimal.Round(dcmBrutoFinal + (dcmValIva + dcmValImpuestoConsumo + dcmValImpuestoSaludable), 0);

                txtValorIva.Text = decimal.Round(dcmValIva, 2).ToString();
                txtValorImpuestoConsumo.Text = decimal.Round(dcmValImpuestoConsumo, 2).ToString();
                txtValorImpuestoSaludable.Text = decimal.Round(dcmValImpuestoSaludable, 2).ToString();
                txtValorNeto.Text = decimal.Round(dcmNeto, 2).ToString();
            }
        }

        private void CalcularTotalNeto(string strMetodo = "")
        {
            if (grvItems.Rows.Count > 0)
            {
                decimal dcmTotalBruto = decimal.Round(0, 2);
                decimal dcmTotalDescuento = decimal.Round(0, 2);
                decimal dcmTotalIva = decimal.Round(0, 2);
                decimal dcmTotalImpuestoConsumo = decimal.Round(0, 2);
                decimal dcmTotalImpuestoSaludable = decimal.Round(0, 2);
                decimal dcmTotalNeto = decimal.Round(0, 2);
                decimal dcmTotalReteRenta = decimal.Round(0, 2);
                decimal dcmTotalReteIva = decimal.Round(0, 2);
                decimal dcmTotalReteIca = decimal.Round(0, 2);
                decimal dcmTotalPagar = decimal.Round(0, 2);
                decimal dcmTotalImpuestoBolsa = decimal.Round(0, 2);

                for (int i = 0; i < VariablesGlobales.FacturasVentaDetalle.Rows.Count; i++)
                {
                    //Se corrige el calculo para que los centavos se sumen correctamente.
                    //Lo anterior esta en VariablesGlobales.FacturasVentaDetalle el 'ValorBruto', 'ValorDescuento', 'ValorIva' e 'ImpuestoConsumo'
                    //Pese a estar en el set de cada propiedad si el valor, el resto de propiedades tenia valores con centavos. Presentaba problemas al guardar.
                    if (VariablesGlobales.FacturasVentaDetalle.Rows[i]["ValorBruto"].ToString().Trim().Length > 0)
                        dcmTotalBruto = decimal.Round(dcmTotalBruto + decimal.Round(Convert.ToDecimal(VariablesGlobales.FacturasVentaDetalle.Rows[i]["ValorBruto"].ToString().Replace("$", "")), 2), 2);

                    if (VariablesGlobales.FacturasVentaDetalle.Rows[i]["ValorDescuento"].ToString().Trim().Length > 0)
                        dcmTotalDescuento = decimal.Round(dcmTotalDescuento + decimal.Round(Convert.ToDecimal(VariablesGlobales.FacturasVentaDetalle.Rows[i]["ValorDescuento"].ToString().Replace("$", "")), 2), 2);

                    if (VariablesGlobales.FacturasVentaDetalle.Rows[i]["ValorIva"].ToString().Trim().Length > 0)
                        dcmTotalIva = decimal.Round(dcmTotalIva + decimal.Round(Convert.ToDecimal(VariablesGlobales.FacturasVentaDetalle.Rows[i]["ValorIva"].ToString().Replace("$", "")), 2), 2);

                    if (VariablesGlobales.FacturasVentaDetalle.Rows[i]["ValorImpuestoConsumo"].ToString().Trim().Length > 0)
                        dcmTotalImpuestoConsumo = decimal.Round(dcmTotalImpuestoConsumo + decimal.Round(Convert.ToDecimal(VariablesGlobales.FacturasVentaDetalle.Rows[i]["ValorImpuestoConsumo"].ToString().Replace("$", "")), 2), 2);

                    if (VariablesGlobales.FacturasVentaDetalle.Rows[i]["ValorImpuestoSaludable"].ToString().Trim().Length > 0)
                        dcmTotalImpuestoSaludable = decimal.Round(dcmTotalImpuestoSaludable + decimal.Round(Convert.ToDecimal(VariablesGlobales.FacturasVentaDetalle.Rows[i]["ValorImpuestoSaludable"].ToString().Replace("$", "")), 2), 2);

                    if (VariablesGlobales.FacturasVentaDetalle.Rows[i]["ValorNeto"].ToString().Trim().Length > 0)
                        dcmTotalNeto = decimal.Round(dcmTotalNeto + decimal.Round(Convert.ToDecimal(VariablesGlobales.FacturasVentaDetalle.Rows[i]["ValorNeto"].ToString().Replace("$", "")), 2), 2);
                }

                txtTotalBruto.Text = decimal.Round(dcmTotalBruto,2).ToString();
                txtTotalDescuento.Text = decimal.Round(dcmTotalDescuento,2).ToString();
                txtTotalIva.Text = decimal.Round(dcmTotalIva,2).ToString();
                txtTotalImpuestoConsumo.Text = decimal.Round(dcmTotalImpuestoConsumo,2).ToString();
                txtTotalImpuestoSaludable.Text = decimal.Round(dcmTotalImpuestoSaludable,2).ToString();

                CalcularRetenciones();

                dcmTotalImpuestoBolsa = decimal.Round(string.IsNullOrWhiteSpace(txtImpuestoBolsa.Text) ? 0 : Convert.ToDecimal(txtImpuestoBolsa.Text), 2);
                dcmTotalNeto = decimal.Round(dcmTotalNeto + dcmTotalImpuestoBolsa, 2);

                dcmTotalReteRenta = decimal.Round(string.IsNullOrWhiteSpace(txtReteRenta.Text) == true ? 0 : Convert.ToDecimal(txtReteRenta.Text), 2);
                dcmTotalReteIva = decimal.Round(string.IsNullOrWhiteSpace(txtReteIva.Text) == true ? 0 : Convert.ToDecimal(txtReteIva.Text), 2);
                dcmTotalReteIca = decimal.Round(string.IsNullOrWhiteSpace(txtReteIca.Text) == true ? 0 : Convert.ToDecimal(txtReteIca.Text), 2);

                dcmTotalPagar = decimal.Round(dcmTotalNeto - (dcmTotalReteRenta + dcmTotalReteIva + dcmTotalReteIca), 2);

                txtTotalNeto.Value = decimal.Round(dcmTotalNeto, 2);
                txtTotalAPagar.Text = decimal.Round(dcmTotalPagar, 2).ToString();

                if (ddlFormaPago.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.FormasPago.Contado).ToString()) //CONTADO
                {
                    if (VariablesGlobales.IdApa == null && VariablesGlobales.IdFacturasVentaModificar == null)
                    {
                        if (strMetodo != "txtTodos_Validated")
                            txtEfectivo.Text = txtTotalAPagar.Text;

                        txtDineroRecibido.Text = decimal.Round(SumarMediosPago(), 2).ToString();
                    }
                    else
                    {
                        if (VariablesGlobales.IdFacturasVentaModificar != null)
                        {
                            txtDineroRecibido.Text = txtTotalAPagar.Text;
                        }
                    }
                }
                else if (ddlFormaPago.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.FormasPago.Credito).ToString()) //CREDITO
                {
                    if (VariablesGlobales.IdFacturasVentaModificar == null)
                    {
                        txtDineroRecibido.Text = decimal.Round(SumarMediosPago(), 2).ToString();
                        txtDineroDevuelto.Text = "0";
                    }
                }
                CalcularDineroRecibidoDevuelto();
            }
            else
            {
                txtTotalBruto.Text = "";
                txtTotalDescuento.Text = "";
                txtReteIca.Text = "";
                txtReteIva.Text = "";
                txtReteRenta.Text = "";
                txtTotalIva.Text = "";
                txtTotalImpuestoConsumo.Text = "";
                txtTotalNeto.Value = 0;
                txtTotalAPagar.Text = "";
                txtEfectivo.Text = "";
                txtVisaCredito.Text = "";
                txtCuentaCuatro.Text = "";
                txtCuentaDos.Text = "";
                txtCuentaUno.Text = "";
                txtFalabellaCredito.Text = "";
                txtFalabellaDebito.Text = "";
                txtNequi.Text = "";
                txtCuentaTres.Text = "";
                txtDaviPlata.Text = "";
                txtCodensaCredito.Text = "";
                txtCuentaCinco.Text = "";
                txtBonosSodexho.Text = "";
                txtBonosBigPass.Text = "";
                txtBonosRegalo.Text = "";
                txtValorCheque.Text = "";
                txtDineroDevuelto.Text = "0";
                txtDineroRecibido.Text = "0";
            }
        }

        private decimal CalcularTotalAbonado()
        {
            decimal resultado;

            resultado = 0;

            for (int i = 0; i < grvCI.Rows.Count; i++)
            {
                if (grvCI.Rows[i].Cells["Valor"].Value.ToString().Trim().Length > 0 && grvCI.Rows[i].Cells["AnuladoSiNo"].Value.ToString() == "NO")
                    resultado = decimal.Round(resultado + Convert.ToDecimal(grvCI.Rows[i].Cells["Valor"].Value.ToString().Replace("$", "")), 2);
            }

            return resultado;
        }

        private void CalcularDineroRecibidoDevuelto()
        {
            decimal sumatoriaMediosPago;
            decimal totalAPagar;
            decimal totalAbonado;

            sumatoriaMediosPago = 0;
            totalAPagar = 0;
            totalAbonado = 0;


            if (txtTotalAPagar.Text.Trim().Length > 0)
                totalAPagar = decimal.Round(Convert.ToDecimal(txtTotalAPagar.Text), 2);

            if (VariablesGlobales.IdFacturasVentaModificar != null)
            {
                sumatoriaMediosPago = decimal.Round(Convert.ToDecimal(txtTotalAPagar.Text), 2);
            }
            else
            {
                sumatoriaMediosPago = decimal.Round(SumarMediosPago(), 2);
            }

            totalAbonado = decimal.Round(CalcularTotalAbonado(), 2);


            if (ddlFormaPago.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.FormasPago.Contado).ToString())
            {
                if (txtDineroRecibido.Text.Trim().Length > 0 && txtTotalAPagar.Text.Trim().Length > 0)
                {
                    txtDineroDevuelto.Text = decimal.Round(Convert.ToDecimal(txtDineroRecibido.Text) - Convert.ToDecimal(txtTotalAPagar.Text), 2).ToString();
                }
            }
            else
            {
                if (VariablesGlobales.IdFacturasVentaModificar == null)
                {
                    if (!string.IsNullOrWhiteSpace(txtDineroRecibido.Text))
                        txtDineroDevuelto.Text = decimal.Round(Convert.ToDecimal(txtDineroRecibido.Text) - sumatoriaMediosPago, 2).ToString();
                }
            }
        }

        private void CalcularRetenciones()
        {
            txtReteRenta.Text = "";
            txtReteIca.Text = "";
            txtReteIva.Text = "";

            if (txtTotalBruto.Text.Trim().Length > 0)
            {
                if (VariablesGlobales.BaseRetenciones != null &&
                    VariablesGlobales.PorcentajeReteRenta != null &&
                    VariablesGlobales.PorcentajeReteIva != null &&
                    VariablesGlobales.PorcentajeReteIca != null)
                {
                    if (ddlClientes.SelectedValue.ToString() != "-1")
                    {
                        Logica.Clientes modCliente = new Logica.Clientes();

                        modCliente.Id = Convert.ToInt32(ddlClientes.SelectedValue);

                        //Porcentaje base
                        //Se corrigio el calculo para que 'Round' con dos decimales aplique al Decimal resultado de la multiplicacion.
                        //Pese a estar en el set de cada propiedad si el valor, el resto de propiedades tenia valores con centavos. Presentaba problemas al guardar.
                        modCliente.ConsultarClientes();

                        decimal dcmBase = decimal.Round(Convert.ToDecimal(VariablesGlobales.BaseRetenciones), 2);
                        decimal dcmPorentajeReteRenta = Convert.ToDecimal(VariablesGlobales.PorcentajeReteRenta);
                        decimal dcmPorentajeReteIva = Convert.ToDecimal(VariablesGlobales.PorcentajeReteIva);
                        decimal dcmPorentajeReteIca = Convert.ToDecimal(VariablesGlobales.PorcentajeReteIca);
                        decimal dcmTotalBruto = decimal.Round(Convert.ToDecimal(txtTotalBruto.Text), 2);
                        decimal dcmTotalDescuento = decimal.Round(Convert.ToDecimal(txtTotalDescuento.Text), 2);
                        decimal dcmTotalIva = decimal.Round(Convert.ToDecimal(txtTotalIva.Text), 2);

                        if (decimal.Round(dcmTotalBruto - dcmTotalDescuento, 2) >= decimal.Round(dcmBase, 2))
                        {
                            //Se corrigio el calculo para que 'Round' con dos decimales aplique al Decimal resultado de la multiplicacion.
                            //Pese a estar en el set de cada propiedad si el valor, el resto de propiedades tenia valores con centavos. Presentaba problemas al guardar.
                            if (Convert.ToBoolean(modCliente.DT.Rows[0]["ReteRenta"]))
                            {
                                txtReteRenta.Text = (decimal.Round((dcmTotalBruto - dcmTotalDescuento) * dcmPorentajeReteRenta, 2)).ToString();
                            }

                            if (Convert.ToBoolean(modCliente.DT.Rows[0]["ReteIva"]))
                            {
                                txtReteIva.Text = decimal.Round(dcmTotalIva * dcmPorentajeReteIva, 2).ToString();
                            }

                            if (Convert.ToBoolean(modCliente.DT.Rows[0]["ReteIca"]))
                            {
                                txtReteIca.Text = decimal.Round((dcmTotalBruto - dcmTotalDescuento) * dcmPorentajeReteIca, 2).ToString();
                            }
                        }
                    }
                }
            }
        }

        private void CalcularTotalItemsUnidades()
        {
            decimal dcmTotalUnidades;

            dcmTotalUnidades = 0;

            for (int i = 0; i < grvItems.Rows.Count; i++)
            {
                dcmTotalUnidades = decimal.Round(dcmTotalUnidades + decimal.Round(Convert.ToDecimal(grvItems.Rows[i].Cells["Cantidad"].Value), 3), 3);
            }

            lblTotalItems.Text = grvItems.Rows.Count.ToString();
            lblTotalUnidades.Text = TextosConfirmacionNumero.Unidades(dcmTotalUnidades);
        }
    }
}
