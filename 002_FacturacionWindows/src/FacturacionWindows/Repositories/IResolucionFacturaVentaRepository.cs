/*
 * Declares the data-access contract for invoice numberings: listing and searching them by type,
 * setting their order and current number, reserving and releasing numbers, taking draft numbers,
 * tracking free numbers and gaps with their states, schema and connection checks, inserting
 * numberings, managing ignored resolutions, and prefix, resolution and range overlap checks.
 */
using System;
using System.Collections.Generic;
using FacturacionWindows.Models;

namespace FacturacionWindows.Repositories
{
    /// <summary>
    /// Acceso a las numeraciones y sus números libres (lo implementa SqlServerResolucionFacturaVentaRepository).
    /// </summary>
    public interface IResolucionFacturaVentaRepository
    {
        List<ResolucionFacturaVenta> ObtenerTodas();
        /// <summary>
        /// soloVigentes defaults to false, so unless it is passed the list is not limited to
        /// in-force numberings.
        /// </summary>
        List<ResolucionFacturaVenta> ObtenerPorTipos(List<int> tipos, bool soloVigentes = false);
        List<ResolucionFacturaVenta> Buscar(string textoBusqueda, List<int> tipos, bool soloVigentes = false);
        ResolucionFacturaVenta ObtenerPorId(int id);
        ResolucionFacturaVenta ObtenerPorIdParaConfirmar(int id);
        bool ActualizarOrden(int id, int nuevoOrden, int idUsuario);
        ResultadoActualizarNumeroActual ActualizarNumeroActual( int id, int numeroActual, int idUsuario, string prefijo, bool vigente, IList<int> confirmados);
        /// <summary>
        /// There are two ReservarNumero overloads: this one takes only the numbering and invoice
        /// ids and returns an int, while the other also takes prefix, origin invoice, user and
        /// soloContador and returns a ResultadoReservaNumero.
        /// </summary>
        int ReservarNumero(int idResolucion, int idFacturaVenta);
        bool LiberarNumero(int idResolucion, int idFacturaVenta, int numero);
        ResultadoReservaNumero ReservarNumero(int idResolucion, string prefijo, int idFacturaVenta, int? idFacturaVentaOrigen, int? idUsuario, bool soloContador);
        ResultadoReservaNumero ReservarNumeroSoloGuardarLibres(int resolucion, string prefijo, int factura, int? origen, int? usuario);
        ResultadoReservaNumero ObtenerProximoNumero(int idResolucion, string prefijo);
        /// <summary>
        /// The draft number comes back as a string, and pisoCaja is nullable, so a call may pass no
        /// floor.
        /// </summary>
        string TomarNumeroBorrador(int idResolucionBorrador, int? pisoCaja);
        int? ObtenerMayorBorradorEnCajaDelUltimoMes(int idResolucionBorrador, string cadenaConexion);
        /// <summary>
        /// rechazoConfirmadoEnLogs and esRechazoDeLaDian are optional and false unless passed.
        /// </summary>
        ResultadoMarcarLibre MarcarNumeroLibre(int idBorrador, int idResolucion, string prefijo, int numero, string origen, int? idUsuario, string detalle, int segundosTrasPost, int minutosEnVuelo, bool vigente, bool desdeJson, bool rechazoConfirmadoEnLogs = false, bool esRechazoDeLaDian = false);
        bool MarcarNumeroOcupado( int idBorrador, int idResolucion, int numero, string origen, string detalle, bool desdeJson);
        /// <summary>
        /// fechaInferior and fechaSuperior are nullable, so either bound may be passed as null.
        /// </summary>
        ResultadoInsertarLibreHistorico InsertarLibreHistorico(int idResolucion, string prefijo, int numero, string estado, int? idUsuario, string detalle, int idFacturaLeidaHasta, DateTime? fechaInferior, DateTime? fechaSuperior);
        List<TramoSinFila> ObtenerTramosSinFila(string prefijo, int desde, int hasta);
        List<ExclusionHueco> ObtenerExclusionesDelBarrido(string prefijo);
        ReverificacionHueco ReverificarHueco(int idResolucion, int numero);
        int IncrementarIntentosRepesca(int idResolucion, int numero);
        NumeroLibre ObtenerNumeroLibre(int idResolucion, int numero);
        List<NumeroLibre> ObtenerLibresDeLaNumeracion(int idResolucion, string estado, int? desdeNumero);
        ResultadoCambioEstadoLibre CambiarEstadoLibre(int idResolucion, int numero, string estadoNuevo, string detalle);
        List<string> ObjetosFaltantesDeLaReserva();
        string LeerVersionDeEsquema();
        bool ProbarConexion();
        List<int> ObtenerResolutionIdsExistentes();
        int Insertar(ResolucionFacturaVenta resolucion);
        List<ResolucionIgnorada> ObtenerResolucionesIgnoradas();
        bool InsertarResolucionIgnorada(ResolucionIgnorada ignorada);
        bool EliminarResolucionIgnorada(ResolucionIgnorada ignorada);
        bool ExistePrefijoPOSActivo(string prefijo);
        bool ExisteNumeroResolucion(string numeroResolucion);
        /// <summary>
        /// ExisteSolapamientoRango returns only yes or no, while ObtenerNumeracionesSolapadas lists
        /// the overlapping numberings for the same prefix, range and type; idExcluir defaults to 0
        /// in both.
        /// </summary>
        bool ExisteSolapamientoRango(string prefijo, int desde, int hasta, int tipo, int idExcluir = 0);
        List<ResolucionFacturaVenta> ObtenerNumeracionesSolapadas(string prefijo, int desde, int hasta, int tipo, int idExcluir = 0);
    }
}
