using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using Dapper;
using FacturacionWindows.Infrastructure.Configuration;
using FacturacionWindows.Utilidades;
using Newtonsoft.Json;
using PortalBradavel.Contratos;

namespace FacturacionWindows.PortalSync
{
    /// <summary>
    /// Agente de sincronización de productos y servicios con el Portal Bradavel. Un solo hilo de
    /// fondo por proceso: pide al portal la marca de agua, le manda por lotes lo modificado
    /// después de ella y repite cada cinco minutos. Sin URL o sin llave de ingesta (snk_) en
    /// ParametrosSistema (M024) no hace nada. Las fallas quedan en el log y nunca llegan a la
    /// pantalla.
    /// </summary>
    internal static class AgentePortalSync
    {
        private static readonly object sincronizar = new object();
        private static Thread hilo;
        private static readonly TimeSpan Intervalo = TimeSpan.FromMinutes(5);
        private const int TamanoLote = 200;

        internal static void Iniciar()
        {
            try
            {
                int? empresa = VariablesGlobales.IdEmpresaPerfil ?? VariablesGlobales.IdEmpresa;
                if (!empresa.HasValue) return;
                lock (sincronizar)
                {
                    // The form loads more than once per session; a running agent is kept.
                    if (hilo != null && hilo.IsAlive) return;
                    string cadena = AppConfig.GetConnectionString();
                    hilo = new Thread(() => Ciclo(cadena, empresa.Value)) { IsBackground = true, Name = "AgentePortalSync" };
                    hilo.Start();
                }
            }
            catch (Exception ex)
            {
                LogBradavel.Escribir("WARN", "Portal Bradavel: no se inició la sincronización de productos: " + ex.GetType().Name);
            }
        }

        private static void Ciclo(string cadena, int empresa)
        {
            while (true)
            {
                try { Sincronizar(cadena, empresa); }
                catch (Exception ex) { LogBradavel.Escribir("WARN", "Portal Bradavel: sincronización de productos: " + ex.GetType().Name + ": " + ex.Message); }
                Thread.Sleep(Intervalo);
            }
        }

        /// <summary>
        /// Una pasada: devuelve cuántos ítems mandó (0 cuando el portal no está configurado).
        /// </summary>
        internal static int Sincronizar(string cadena, int empresa)
        {
            string url, llave;
            using (var c = new SqlConnection(cadena))
            {
                c.Open();
                if (c.ExecuteScalar<int>("SELECT CASE WHEN COL_LENGTH('dbo.ParametrosSistema','PortalBradavelUrl') IS NULL THEN 0 ELSE 1 END") != 1) return 0;
                var p = c.QueryFirstOrDefault("SELECT PortalBradavelUrl, PortalBradavelLlave FROM dbo.ParametrosSistema WHERE IdEmpresa=@Empresa", new { Empresa = empresa });
                url = p == null ? null : (string)p.PortalBradavelUrl;
                llave = p == null ? null : (string)p.PortalBradavelLlave;
            }
            if (string.IsNullOrWhiteSpace(url) || string.IsNullOrWhiteSpace(llave) || !llave.Trim().StartsWith("snk_", StringComparison.Ordinal)) return 0;

            using (var http = new HttpClient { BaseAddress = new Uri(url.Trim().TrimEnd('/') + "/"), Timeout = TimeSpan.FromSeconds(30) })
            {
                http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", llave.Trim());
                HttpResponseMessage estado = http.GetAsync("api/sync/estado").GetAwaiter().GetResult();
                estado.EnsureSuccessStatusCode();
                DateTime? marca = JsonConvert.DeserializeObject<EstadoSyncRespuesta>(estado.Content.ReadAsStringAsync().GetAwaiter().GetResult())?.MarcaAgua;

                List<ItemSync> items = LeerItems(cadena, empresa, marca);
                for (int i = 0; i < items.Count; i += TamanoLote)
                {
                    var solicitud = new LoteItemsSolicitud { VersionAgente = VariablesGlobales.VersionFacturador, Items = items.Skip(i).Take(TamanoLote).ToList() };
                    HttpResponseMessage envio = http.PostAsync("api/sync/items",
                        new StringContent(JsonConvert.SerializeObject(solicitud), Encoding.UTF8, "application/json")).GetAwaiter().GetResult();
                    envio.EnsureSuccessStatusCode();
                    var respuesta = JsonConvert.DeserializeObject<LoteItemsRespuesta>(envio.Content.ReadAsStringAsync().GetAwaiter().GetResult());
                    if (respuesta != null && respuesta.Rechazados > 0)
                        LogBradavel.Escribir("WARN", "Portal Bradavel: " + respuesta.Rechazados + " de " + respuesta.Recibidos + " ítems rechazados: " + string.Join("; ", respuesta.Errores));
                }
                return items.Count;
            }
        }

        /// <summary>
        /// Productos (TipoItem 1) y servicios (TipoItem 2) de la empresa modificados después de
        /// la marca de agua; sin marca, todos. La fecha es la de modificación, o la de inserción
        /// si nunca se modificó.
        /// </summary>
        private static List<ItemSync> LeerItems(string cadena, int empresa, DateTime? marca)
        {
            using (var c = new SqlConnection(cadena))
            {
                return c.Query<ItemSync>(@"SELECT * FROM (
    SELECT CAST(1 AS tinyint) AS TipoItem, CAST(Id AS varchar(20)) AS ClaveOrigen, Codigo, Nombre, PrecioVenta,
           CAST(ISNULL(Activo,1) AS bit) AS Activo, ISNULL(ISNULL(FechaModifico,FechaInserto),'19000101') AS FechaModificacionOrigen
    FROM Productos WHERE IdEmpresa=@Empresa
    UNION ALL
    SELECT CAST(2 AS tinyint), CAST(Id AS varchar(20)), Codigo, Nombre, PrecioVenta,
           CAST(ISNULL(Activo,1) AS bit), ISNULL(ISNULL(FechaModifico,FechaInserto),'19000101')
    FROM Servicios WHERE IdEmpresa=@Empresa) I
WHERE @Marca IS NULL OR I.FechaModificacionOrigen > @Marca
ORDER BY I.FechaModificacionOrigen", new { Empresa = empresa, Marca = marca }).AsList();
            }
        }
    }
}
