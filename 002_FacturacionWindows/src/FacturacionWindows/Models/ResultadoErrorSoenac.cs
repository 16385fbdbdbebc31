using System;
using System.Collections.Generic;
using System.Text;
using FacturacionWindows.Utilidades;

namespace FacturacionWindows.Models
{
    /// <summary>
    /// Un resultado informativo que el presentador muestra <b>después</b> del
    /// resultado principal de la operación. Lleva lo que no es ni el éxito
    /// ni el error —vales sin copiar, correo no enviado— para no mezclarlo con la falla.
    /// </summary>
    public class AvisoPosterior
    {
        public string Titulo { get; set; }
        public string Mensaje { get; set; }
        public bool EsAdvertencia { get; set; }
        public string DetalleTecnico { get; set; }
        public bool SeMuestraEnRevision { get; set; }

        /// <summary>Ancho máximo de la ventana del aviso.</summary>
        public int AnchoMaximo { get; set; } = 600;

        /// <summary>
        /// Aviso por los vales de la fila descartada que no se copiaron al comprobante.
        /// <paramref name="detalleTecnico"/> se añade después de las líneas de los vales
        /// en el detalle técnico.
        /// </summary>
        public static AvisoPosterior DeVales(IList<ValeDeFactura> vales, string detalleTecnico)
        {
            // Null or empty input gives null instead of an empty notice, so callers must check for
            // null before adding it to the list.
            if (vales == null || vales.Count == 0) return null;
            var sb = new StringBuilder();
            foreach (var v in vales)
                sb.AppendLine("Vale No. " + (v.Numero ?? "").Trim() + " · " + TextosConfirmacionNumero.LineaIdFila("del vale", v.Id) + " · " + TextosConfirmacionNumero.LineaIdFila("de la copia", v.IdFactura));
            return new AvisoPosterior
            {
                Titulo = "Vales de la copia descartada",
                Mensaje = TextosConfirmacionNumero.AdvertenciaValesDeCopia(vales),
                EsAdvertencia = true,
                DetalleTecnico = string.IsNullOrEmpty(detalleTecnico) ? sb.ToString().TrimEnd() : sb.ToString() + Environment.NewLine + detalleTecnico
            };
        }

        /// <summary>
        /// Aviso por el correo al cliente que no se envió. Null si se envió, se omitió
        /// o no hay resultado del correo.
        /// </summary>
        public static AvisoPosterior DeCorreoNoEnviado(string documento, string borradorRecuperado, int? idFila, ResultadoCorreoCliente correo, bool enBuscarFacturas)
        {
            // A skipped e-mail counts like a sent one: neither makes a notice, so only a real
            // failure reaches the user.
            if (correo == null || correo.Enviado || correo.Omitido) return null;

            string det = "Documento: " + documento
                + (idFila.HasValue ? " | " + TextosConfirmacionNumero.LineaIdFila(idFila.Value) : "")
                + Environment.NewLine
                + "Correo del cliente: " + correo.Email + Environment.NewLine
                + "Causa: " + correo.Categoria + (correo.CodigoHttp > 0 ? " · HTTP " + correo.CodigoHttp.ToString(System.Globalization.CultureInfo.InvariantCulture) : "") + " · " + correo.Milisegundos.ToString(System.Globalization.CultureInfo.InvariantCulture) + " ms"
                + (string.IsNullOrEmpty(correo.DetalleTecnico) ? "" : Environment.NewLine + correo.DetalleTecnico);

            return new AvisoPosterior
            {
                Titulo = "Correo al cliente no enviado",
                Mensaje = TextosConfirmacionNumero.CorreoNoEnviado(
                    documento,
                    borradorRecuperado,
                    correo.Categoria,
                    correo.CodigoHttp,
                    correo.Email,
                    enBuscarFacturas),
                EsAdvertencia = true,
                DetalleTecnico = det
            };
        }
    }

    /// <summary>
    /// El resultado del envío del correo al cliente.
    /// </summary>
    public class ResultadoCorreoCliente
    {
        public bool Enviado { get; set; }
        public bool Omitido { get; set; }
        public CategoriaFallaServidor Categoria { get; set; }
        public int CodigoHttp { get; set; }
        public string Email { get; set; }
        public long Milisegundos { get; set; }
        public string DetalleTecnico { get; set; }
    }

    // MODELOS PARA RESULTADOS DE OPERACIONES
    public class ResultadoErrorSoenac
    {
        /// <summary>Ancho máximo de la ventana del resultado.</summary>
        public int AnchoMaximo { get; set; } = 600;

        /// <summary>
        /// Los avisos posteriores del resultado: el presentador los muestra después
        /// del resultado principal.
        /// </summary>
        public List<AvisoPosterior> AvisosPosteriores { get; } = new List<AvisoPosterior>();
        public bool Exitoso { get; set; }
        public string MensajeUsuario { get; set; }
        public string DetalleTecnico { get; set; }
        public bool RequiereSoporte { get; set; }

        /// <summary>
        /// Se recomienda imprimir el comprobante tras este resultado. False cuando no se emitió
        /// nada que imprimir.
        /// </summary>
        public bool RecomendarImprimir { get; set; } = true;

        /// <summary>
        /// Desenlace del número, cuando el camino lo conoce.
        /// </summary>
        public DesenlaceNumero Desenlace { get; set; }

        /// <summary>Null = el título por defecto de la ventana.</summary>
        public string Titulo { get; set; }

        /// <summary>El resultado es informativo; lo consume el color del banner del presentador.</summary>
        public bool EsInformativo
        {
            get;
            set;
        }

        public bool EsAdvertencia { get; set; }

        /// <summary>
        /// La frase de éxito que el presentador prefiere a la de la ventana. Null = la de la ventana.
        /// </summary>
        public string FraseExito { get; set; }

        /// <summary>
        /// El aviso posterior que el comprobante recién emitido arrastra.
        /// </summary>
        public string AdvertenciaPosterior { get; set; }

        /// <summary>
        /// El correo al cliente no se envió. Lo enciende
        /// <see cref="ResultadoErrorSoenac.AceptadaConCorreo"/>.
        /// </summary>
        public bool CorreoNoEnviado { get; set; }

        /// <summary>
        /// El correo al cliente se envió. Lo enciende
        /// <see cref="ResultadoErrorSoenac.AceptadaConCorreo"/> a partir del resultado del envío.
        /// </summary>
        public bool CorreoEnviado { get; set; } = false;

        /// <summary>
        /// El resultado exitoso de un comprobante recién emitido, con el estado del
        /// correo: arrastra el aviso posterior cuando no se entregó al cliente.
        /// </summary>
        internal static ResultadoErrorSoenac AceptadaConCorreo(ResultadoCorreoCliente correo, string documento, int idFactura)
        {
            // The result is always successful: a failed e-mail does not make issuing fail, it only
            // adds a later notice.
            var resultado = Ok();
            // CorreoEnviado copies the send result, while CorreoNoEnviado is set only when a
            // notice was built, so a skipped e-mail leaves both false.
            resultado.CorreoEnviado = correo.Enviado;
            // The recovered draft is null and enBuscarFacturas is false here because this path is
            // a freshly issued invoice, not a recovery.
            var aviso = AvisoPosterior.DeCorreoNoEnviado(documento, null, idFactura, correo, false);
            if (aviso != null)
            {
                resultado.CorreoNoEnviado = true;
                resultado.AvisosPosteriores.Add(aviso);
            }
            return resultado;
        }

        public static ResultadoErrorSoenac Ok()
        {
            return new ResultadoErrorSoenac { Exitoso = true };
        }

        /// <summary>
        /// requiereSoporte defaults to true, so any error made without that argument asks for
        /// support.
        /// </summary>
        public static ResultadoErrorSoenac Error(string mensajeUsuario, string detalleTecnico, bool requiereSoporte = true, bool recomendarImprimir = true)
        {
            return new ResultadoErrorSoenac
            {
                Exitoso = false,
                MensajeUsuario = mensajeUsuario,
                DetalleTecnico = detalleTecnico,
                RequiereSoporte = requiereSoporte,
                RecomendarImprimir = recomendarImprimir
            };
        }
    }
}
