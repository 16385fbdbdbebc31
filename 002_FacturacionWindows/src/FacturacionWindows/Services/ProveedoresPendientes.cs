using System;
using System.Collections.Generic;
using System.Threading;
using FacturacionWindows.Models;

namespace FacturacionWindows.Services
{
    /// <summary>
    /// Consultas al proveedor fiscal de la revisión automática de pendientes (lo implementa
    /// RecuperacionPendientesAutomatica.ConsultaProveedor).
    /// </summary>
    public interface IConsultaPendientesAutomatica
    {
        void ValidarEmpresa(string nit, string token, CancellationToken ct);
        IList<Logica.RespuestaSoenacModel> Consultar(string documento, string token, CancellationToken ct);
    }

    /// <summary>
    /// Las consultas más el envío del documento de un pendiente con número libre (lo implementa
    /// PendienteNumeroLibreService.ProveedorActual).
    /// </summary>
    public interface IProveedorPendienteNumeroLibre : IConsultaPendientesAutomatica
    {
        Logica.RespuestaSoenacModel Enviar(string json, string token, CancellationToken ct);
    }

    /// <summary>
    /// El proveedor que usa la recuperación de un borrador (lo implementa
    /// RecuperacionBorradorService.ProveedorActual).
    /// </summary>
    public interface IProveedorRecuperacionBorrador
    {
        void ValidarEmpresa();
        ResultadoLogs Consultar(string prefijo, int numero, string json);
        string BuscarOtraVenta(string json, string documento, DateTime desde, DateTime hasta);
        Logica.RespuestaSoenacModel Enviar(string json, string prefijo, int numero, DateTime fecha);
    }
}
