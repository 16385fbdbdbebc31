using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using FacturacionWindows.Services;

namespace FacturacionWindows.Utilidades
{
    /// <summary>
    /// POST del correo de un documento a /mail/send de SOENAC. Respeta la espera que el proveedor
    /// pidió (429) para la misma base y empresa, y con reintento repite una vez las fallas sin
    /// respuesta o 5xx.
    /// </summary>
    public static class TransporteCorreoSoenac
    {
        private const string CLAVE_INTENTOS = "BradavelIntentosCorreo";

        /// <summary>
        /// Envía <paramref name="datos"/> (JSON) y devuelve el cuerpo de la respuesta. Las fallas
        /// HTTP y de red salen como WebException con los intentos anotados; una espera vigente
        /// sale como <see cref="CorreoSoenacEnEsperaException"/> sin tocar la red.
        /// </summary>
        public static string Enviar(string url, string token, byte[] datos, int timeoutMilisegundos, bool reintentar,
            CancellationToken ct, string conexion, int? empresa, Func<string, WebRequest> fabrica, Action<string> avance)
        {
            string contexto = string.IsNullOrEmpty(conexion) ? null : PausaSolicitudesProveedor.Contexto(conexion, empresa ?? 0);
            int? restante = contexto == null ? null : PausaSolicitudesProveedor.Restante(contexto, DateTime.Now);
            if (restante.HasValue) throw new CorreoSoenacEnEsperaException(restante.Value);

            int maximo = reintentar ? 2 : 1;
            for (int intento = 1; ; intento++)
            {
                ct.ThrowIfCancellationRequested();
                avance?.Invoke(intento == 1 ? "Enviando el correo." : "Reintentando el envío del correo.");
                WebRequest request = fabrica != null ? fabrica(url) : WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "application/json";
                request.Headers[HttpRequestHeader.Authorization] = "Bearer " + token;
                request.Timeout = timeoutMilisegundos;
                HttpWebRequest http = request as HttpWebRequest;
                if (http != null) { http.Accept = "application/json"; http.ReadWriteTimeout = timeoutMilisegundos; http.AllowAutoRedirect = false; }
                request.ContentLength = datos.Length;
                using (ct.Register(() => { try { request.Abort(); } catch { } }))
                {
                    try
                    {
                        using (Stream cuerpo = request.GetRequestStream()) cuerpo.Write(datos, 0, datos.Length);
                        using (WebResponse respuesta = request.GetResponse())
                        using (StreamReader lector = new StreamReader(respuesta.GetResponseStream(), Encoding.UTF8))
                            return lector.ReadToEnd();
                    }
                    catch (WebException ex)
                    {
                        // A send stopped by the token leaves as a cancellation, not as a mail failure.
                        ct.ThrowIfCancellationRequested();
                        ex.Data[CLAVE_INTENTOS] = intento;
                        HttpWebResponse respuesta = ex.Response as HttpWebResponse;
                        int codigo = respuesta == null ? 0 : (int)respuesta.StatusCode;
                        if (codigo == 429)
                        {
                            PausaSolicitudesProveedor.Capturar(ex);
                            if (contexto != null) PausaSolicitudesProveedor.Posponer(contexto, PausaSolicitudesProveedor.Leer(ex) ?? 60, DateTime.Now);
                        }
                        // Sólo se repite lo que no trajo respuesta o trajo un 5xx; un 4xx no cambia
                        // al repetirlo.
                        bool repetible = codigo == 0 || codigo >= 500;
                        if (!repetible || intento >= maximo) throw;
                        if (respuesta != null) respuesta.Close();
                    }
                }
                ct.WaitHandle.WaitOne(2000);
            }
        }

        /// <summary>
        /// Texto de los intentos hechos y de la espera pedida, para añadir al mensaje de la falla.
        /// Vacío si la excepción no pasó por <see cref="Enviar"/>.
        /// </summary>
        public static string DetalleReintentos(WebException error)
        {
            if (error == null || !error.Data.Contains(CLAVE_INTENTOS)) return "";
            string texto = " (intentos: " + error.Data[CLAVE_INTENTOS] + ")";
            int? espera = PausaSolicitudesProveedor.Leer(error);
            return espera.HasValue ? texto + " Intente de nuevo en " + espera.Value + " segundos." : texto;
        }
    }
}
