using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using FacturacionWindows.Models;
using FacturacionWindows.Repositories;
using Newtonsoft.Json;

namespace FacturacionWindows.Services
{
    /// <summary>
    /// Servicio para gestionar las resoluciones de factura de venta.
    /// </summary>
    public class ResolucionFacturaVentaService
    {
        private readonly IResolucionFacturaVentaRepository _repository;

        public ResolucionFacturaVentaService()
        {
            _repository = new SqlServerResolucionFacturaVentaRepository();
        }

        public ResolucionFacturaVentaService(IResolucionFacturaVentaRepository repository)
        {
            _repository = repository;
        }

        /// <summary>Obtiene todas las resoluciones.</summary>
        public List<ResolucionFacturaVenta> ObtenerTodas()
        {
            return _repository.ObtenerTodas();
        }

        /// <summary>Obtiene resoluciones filtradas por tipos de documento.</summary>
        public List<ResolucionFacturaVenta> ObtenerPorTipos(List<int> tipos, bool soloVigentes = false)
        {
            return _repository.ObtenerPorTipos(tipos, soloVigentes);
        }

        /// <summary>Busca resoluciones por texto, tipos y estado.</summary>
        public List<ResolucionFacturaVenta> Buscar(string textoBusqueda, List<int> tipos, bool soloVigentes = false)
        {
            return _repository.Buscar(textoBusqueda, tipos, soloVigentes);
        }

        /// <summary>Obtiene una resolución por ID (datos completos).</summary>
        public ResolucionFacturaVenta ObtenerPorId(int id)
        {
            return _repository.ObtenerPorId(id);
        }

        /// <summary>Obtiene una resolución por ID (datos para confirmar/modificar).</summary>
        public ResolucionFacturaVenta ObtenerPorIdParaConfirmar(int id)
        {
            return _repository.ObtenerPorIdParaConfirmar(id);
        }

        /// <summary>Actualiza el campo Orden de una resolución.</summary>
        public OperacionResultado ActualizarOrden(int id, int nuevoOrden, int idUsuario)
        {
            try
            {
                // Zero is allowed even though the message says positive; only negative values are
                // rejected.
                if (nuevoOrden < 0)
                {
                    return new OperacionResultado
                    {
                        Exito = false,
                        Mensaje = "El orden debe ser un número positivo."
                    };
                }

                // The lookup only confirms that the row exists, so a missing id gets a clear
                // message instead of a zero-row update.
                var resolucion = _repository.ObtenerPorId(id);
                if (resolucion == null)
                {
                    return new OperacionResultado
                    {
                        Exito = false,
                        Mensaje = "No se encontró la resolución especificada."
                    };
                }

                // The existence check and the update are separate calls, so a row deleted between
                // them shows up as result false.
                bool result = _repository.ActualizarOrden(id, nuevoOrden, idUsuario);

                return new OperacionResultado
                {
                    Exito = result,
                    Mensaje = result ? $"Orden actualizado correctamente a {nuevoOrden}." : "No se pudo actualizar el orden."
                };
            }
            catch (Exception ex)
            {
                return new OperacionResultado
                {
                    Exito = false,
                    Mensaje = $"Error al actualizar orden: {ex.Message}"
                };
            }
        }

        /// <summary>Actualiza el próximo número disponible y el prefijo.</summary>
        public ResultadoActualizarNumeroActual ActualizarNumeroActual(int id, int numeroActual, int idUsuario, string prefijo, bool vigente, IList<int> confirmados)
        {
            try
            {
                var resolucion = _repository.ObtenerPorId(id);
                if (resolucion == null)
                {
                    return new ResultadoActualizarNumeroActual
                    {
                        Exito = false,
                        Mensaje = "No se encontró la resolución especificada."
                    };
                }

                // Both bounds are inclusive: with range 1-5000, 1 and 5000 are accepted and 0 or
                // 5001 are rejected before the repository is called.
                if (numeroActual < resolucion.NumeroInicial || numeroActual > resolucion.NumeroFinal)
                {
                    var culturaCol = CultureInfo.GetCultureInfo("es-CO");
                    return new ResultadoActualizarNumeroActual
                    {
                        Exito = false,
                        Mensaje = $"El número debe estar entre {resolucion.NumeroInicial.ToString("N0", culturaCol)} y {resolucion.NumeroFinal.ToString("N0", culturaCol)}."
                    };
                }

                var resultado = _repository.ActualizarNumeroActual(id, numeroActual, idUsuario, prefijo, vigente, confirmados);
                // Success is decided here from the affected row count; any Exito or Mensaje the
                // repository set is overwritten.
                resultado.Exito = resultado.Filas > 0;
                resultado.Mensaje = resultado.Exito 
                    ? $"Próximo número actualizado correctamente a {numeroActual.ToString(CultureInfo.InvariantCulture)}." 
                    : "No se pudo actualizar el próximo número.";
                return resultado;
            }
            catch (Exception ex)
            {
                // DetalleTecnico holds the full exception with stack trace, while Mensaje carries
                // only ex.Message for display.
                return new ResultadoActualizarNumeroActual
                {
                    Exito = false,
                    Mensaje = $"Error al actualizar próximo número: {ex.Message}",
                    DetalleTecnico = ex.ToString()
                };
            }
        }

        /// <summary>
        /// Toma el próximo número de una resolución para una factura.
        /// </summary>
        /// <param name="idResolucion">ID de la resolución.</param>
        /// <param name="idFacturaVenta">ID de la factura que usará este número.</param>
        /// <returns>El número entregado.</returns>
        [Obsolete("Numeración sin huecos: un número electrónico ya no vuelve al contador y esta reserva solo toma el contador (no entrega los números libres ni salta los que ya tienen factura o están en vuelo); la reserva es ReservarNumero(idResolucion, prefijo, ...) con números libres. Sin llamadores; se conserva solo como referencia de lo que siguen haciendo los exes 3.58.50-53.")]
        public int ReservarNumero(int idResolucion, int idFacturaVenta)
        {
            return _repository.ReservarNumero(idResolucion, idFacturaVenta);
        }
        
        /// <summary>
        /// Libera un número entregado a una factura.
        /// </summary>
        /// <param name="idResolucion">ID de la resolución.</param>
        /// <param name="idFacturaVenta">ID de la factura que liberó.</param>
        /// <param name="numero">Número a liberar.</param>
        /// <returns>True si el número se liberó exitosamente.</returns>
        [Obsolete("Numeración sin huecos: un número electrónico ya no vuelve al contador (el que se suelta queda como libre en __BradavelNumerosLibres y lo entrega ReservarNumero con números libres). Sin llamadores; se conserva solo como referencia de lo que siguen haciendo los exes 3.58.50-53.")]
        public bool LiberarNumero(int idResolucion, int idFacturaVenta, int numero)
        {
            return _repository.LiberarNumero(idResolucion, idFacturaVenta, numero);
        }

        public ResultadoReservaNumero ReservarNumero(int idResolucion, string prefijo, int idFacturaVenta,
            int? idFacturaVentaOrigen, int? idUsuario, bool soloContador)
        {
            return _repository.ReservarNumero(idResolucion, prefijo, idFacturaVenta,
                idFacturaVentaOrigen, idUsuario, soloContador);
        }

        public ResultadoReservaNumero ReservarNumeroSoloGuardarLibres(int resolucion, string prefijo, int factura, int? origen, int? usuario)
        {
            return _repository.ReservarNumeroSoloGuardarLibres(resolucion, prefijo, factura, origen, usuario);
        }

        public ResultadoReservaNumero ObtenerProximoNumero(int idResolucion, string prefijo)
        {
            return _repository.ObtenerProximoNumero(idResolucion, prefijo);
        }

        public string TomarNumeroBorrador(int idResolucionBorrador, int? pisoCaja)
        {
            return _repository.TomarNumeroBorrador(idResolucionBorrador, pisoCaja);
        }

        public int? ObtenerMayorBorradorEnCajaDelUltimoMes(int idResolucionBorrador, string cadenaConexion)
        {
            return _repository.ObtenerMayorBorradorEnCajaDelUltimoMes(idResolucionBorrador, cadenaConexion);
        }

        /// <summary>
        /// Cachea el cálculo del piso de borradores desde caja, uno por base de datos.
        /// </summary>
        private static readonly object _candadoPisoCaja = new object();
        private static readonly Dictionary<string, System.Threading.Tasks.Task<int?>> _pisosCajaPorBase
            = new Dictionary<string, System.Threading.Tasks.Task<int?>>(StringComparer.Ordinal);

        /// <summary>Bases en las que ya se confirmó que el esquema de la reserva está completo.</summary>
        private static readonly object _candadoEsquemaReserva = new object();
        private static readonly HashSet<string> _basesConEsquemaDeReservaCompleto
            = new HashSet<string>(StringComparer.Ordinal);

        /// <summary>
        /// Arranca en segundo plano el cálculo del piso de borradores desde caja para la base actual,
        /// si aún no se había iniciado.
        /// </summary>
        public static void IniciarPisoBorradorDeCaja()
        {
            try
            {
                var cadenaConexion = FacturacionWindows.Infrastructure.Configuration.AppConfig.GetConnectionString();
                lock (_candadoPisoCaja)
                {
                    // The check and the Task.Run share one lock, so at most one calculation starts
                    // per connection string even when several threads call at once. The entry
                    // stays cached for the process lifetime, including when the task returned
                    // null, so a failed calculation is never retried.
                    if (_pisosCajaPorBase.ContainsKey(cadenaConexion)) return;
                    _pisosCajaPorBase[cadenaConexion] = System.Threading.Tasks.Task.Run(() => CalcularPisoBorradorDeCaja(cadenaConexion));
                }
            }
            catch (Exception ex)
            {
                FacturacionWindows.Utilidades.LogBradavel.Escribir("ERROR", "Piso de borradores desde caja: no se pudo iniciar el cálculo; se sigue sin él: " + ex);
            }
        }

        /// <summary>
        /// Devuelve el piso de borradores solo si el cálculo ya terminó; nunca lo espera.
        /// </summary>
        public static int? ObtenerPisoBorradorDeCajaSiEstaListo()
        {
            try
            {
                var cadenaConexion = FacturacionWindows.Infrastructure.Configuration.AppConfig.GetConnectionString();
                System.Threading.Tasks.Task<int?> calculo;
                lock (_candadoPisoCaja)
                {
                    // Returns null when IniciarPisoBorradorDeCaja was never called for this
                    // connection string; this method never starts the calculation itself.
                    if (!_pisosCajaPorBase.TryGetValue(cadenaConexion, out calculo)) return null;
                }
                // Only RanToCompletion is read, so .Result never blocks here; a calculation still
                // running, faulted or canceled gives null and the sale goes on without a floor.
                return calculo.Status == System.Threading.Tasks.TaskStatus.RanToCompletion ? calculo.Result : (int?)null;
            }
            catch (Exception ex)
            {
                FacturacionWindows.Utilidades.LogBradavel.Escribir("WARN", "Piso de borradores desde caja: no se pudo leer; esta venta sigue sin él: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Runs on a pool thread and swallows every error into a log line, so the cached task
        /// always ends RanToCompletion, with null meaning no floor.
        /// </summary>
        private static int? CalcularPisoBorradorDeCaja(string cadenaConexion)
        {
            try
            {
                var inicio = System.Diagnostics.Stopwatch.StartNew();
                int? piso;
                // The query runs inside PrioridadInterbloqueo.Baja, and the floor is only an
                // optional extra, so this background read is the one to lose if it deadlocks with
                // sales work.
                using (FacturacionWindows.Utilidades.PrioridadInterbloqueo.Baja("piso de caja"))
                {
                    // A fresh service with the default SQL Server repository is used because this
                    // static method has no instance; the connection string is passed explicitly so
                    // the result belongs to the database the task was keyed by.
                    piso = new ResolucionFacturaVentaService().ObtenerMayorBorradorEnCajaDelUltimoMes(
                        Convert.ToInt32(FacturacionWindows.Enumeradores.ResolucionesFacturasVenta.Borrador), cadenaConexion);
                }
                inicio.Stop();
                FacturacionWindows.Utilidades.LogBradavel.Escribir("INFO", "Piso de borradores desde caja: mayor BORR citado en los CI del último mes = "
                    + (piso.HasValue ? piso.Value.ToString(CultureInfo.InvariantCulture) : "ninguno")
                    + " (" + inicio.ElapsedMilliseconds.ToString(CultureInfo.InvariantCulture) + " ms)");
                return piso;
            }
            catch (Exception ex)
            {
                FacturacionWindows.Utilidades.LogBradavel.Escribir("WARN", "Piso de borradores desde caja: no se pudo calcular; se sigue sin él: " + ex);
                return null;
            }
        }

        /// <summary>
        /// Guarda de esquema de la reserva: indica si en la base actual faltan objetos que la reserva necesita.
        /// Una base con el esquema completo se recuerda y no se vuelve a consultar.
        /// </summary>
        public static bool EsquemaDeReservaIncompleto(string momento, out string detalleTecnico)
        {
            detalleTecnico = null;
            FacturacionWindows.Repositories.IResolucionFacturaVentaRepository repositorio = new FacturacionWindows.Repositories.SqlServerResolucionFacturaVentaRepository();
            string cadenaConexion;
            List<string> faltantes;
            try
            {
                cadenaConexion = FacturacionWindows.Infrastructure.Configuration.AppConfig.GetConnectionString();
                // Only complete schemas are cached. An incomplete base is queried again on every
                // call, so once the migrations are applied the guard clears without a restart.
                lock (_candadoEsquemaReserva) { if (_basesConEsquemaDeReservaCompleto.Contains(cadenaConexion)) return false; }
                faltantes = repositorio.ObjetosFaltantesDeLaReserva();
            }
            catch (Exception ex)
            {
                // A failure to read the schema answers "not incomplete", so a read error never
                // blocks the caller; it is only logged.
                FacturacionWindows.Utilidades.LogBradavel.Escribir("WARN", "Guarda de esquema: no se pudo leer (" + momento + "); se sigue sin ella: " + ex.Message);
                return false;
            }
            // Reached only after the try succeeded, so faltantes and cadenaConexion are assigned
            // here.
            if (faltantes.Count == 0)
            {
                lock (_candadoEsquemaReserva) { _basesConEsquemaDeReservaCompleto.Add(cadenaConexion); }
                return false;
            }
            string nombres = string.Join(", ", faltantes);
            string database = new System.Data.SqlClient.SqlConnectionStringBuilder(cadenaConexion).InitialCatalog;
            // These diagnostic reads are outside the try, so an exception here goes to the caller
            // instead of being turned into false.
            string version = repositorio.LeerVersionDeEsquema();
            string exe = Convert.ToString(typeof(ResolucionFacturaVentaService).Assembly.GetName().Version, CultureInfo.InvariantCulture);
            detalleTecnico = "Esquema de la reserva incompleto (lo crean las migraciones 25, 30 y 32). Faltan: "
                + nombres + ". Base: " + database + ". __BradavelSchemaVersion: " + version
                + ". Exe: " + exe + ", última migración del exe: " + 34.ToString(CultureInfo.InvariantCulture) + ".";
            FacturacionWindows.Utilidades.LogBradavel.Escribir("ERROR", "Guarda de esquema (" + momento + "): faltan " + nombres + " en la base " + database + " | " + version);
            return true;
        }

        /// <summary>Marca un número de una resolución como libre.</summary>
        public ResultadoMarcarLibre MarcarNumeroLibre(int idBorrador,
        int idResolucion,
        string prefijo,
        int numero,
        string origen, int? idUsuario, string detalle, int segundosTrasPost, int minutosEnVuelo,
        bool vigente, bool desdeJson, bool rechazoConfirmadoEnLogs = false,
        bool esRechazoDeLaDian = false)
        {
            return _repository.MarcarNumeroLibre(idBorrador, idResolucion, prefijo, numero, origen, idUsuario, detalle, segundosTrasPost, minutosEnVuelo,
                vigente, desdeJson, rechazoConfirmadoEnLogs, esRechazoDeLaDian);
        }

        /// <summary>Marca un número de una resolución como ocupado.</summary>
        public bool MarcarNumeroOcupado(int idBorrador, int idResolucion, int numero, string origen, string detalle,
            bool desdeJson = false)
        {
            return _repository.MarcarNumeroOcupado(idBorrador, idResolucion, numero, origen, detalle, desdeJson);
        }

        /// <summary>Registra un número libre histórico.</summary>
        public ResultadoInsertarLibreHistorico InsertarLibreHistorico(int idResolucion, string prefijo, int numero,
        string estado, int? idUsuario, string detalle, int idFacturaLeidaHasta,
        DateTime? fechaInferior, DateTime? fechaSuperior)
        {
            return _repository.InsertarLibreHistorico(idResolucion, prefijo, numero, estado, idUsuario, detalle, idFacturaLeidaHasta,
                fechaInferior, fechaSuperior);
        }

        /// <summary>Posibles huecos históricos: tramos sin fila dentro del rango de la numeración.</summary>
        public List<TramoSinFila> ObtenerTramosSinFila(string prefijo, int desde, int hasta)
        {
            return _repository.ObtenerTramosSinFila(prefijo, desde, hasta);
        }

        /// <summary>Exclusiones registradas del barrido histórico.</summary>
        public List<ExclusionHueco> ObtenerExclusionesDelBarrido(string prefijo)
        {
            return _repository.ObtenerExclusionesDelBarrido(prefijo);
        }

        public ReverificacionHueco ReverificarHueco(int idResolucion, int numero)
        {
            return _repository.ReverificarHueco(idResolucion, numero);
        }

        /// <summary>Incrementa los intentos de repesca de un número.</summary>
        public int IncrementarIntentosRepesca(int idResolucion, int numero)
        {
            return _repository.IncrementarIntentosRepesca(idResolucion, numero);
        }

        /// <summary>Obtiene un número libre de una resolución.</summary>
        public NumeroLibre ObtenerNumeroLibre(int idResolucion, int numero)
        {
            return _repository.ObtenerNumeroLibre(idResolucion, numero);
        }

        public List<NumeroLibre> ObtenerLibresDeLaNumeracion(int idResolucion, string estado, int? desdeNumero)
        {
            return _repository.ObtenerLibresDeLaNumeracion(idResolucion, estado, desdeNumero);
        }

        public ResultadoCambioEstadoLibre CambiarEstadoLibre(int idResolucion, int numero, string estadoNuevo, string detalle)
        {
            return _repository.CambiarEstadoLibre(idResolucion, numero, estadoNuevo, detalle);
        }


        /// <summary>Prueba la conexión con SQL Server.</summary>
        public bool ProbarConexion()
        {
            return _repository.ProbarConexion();
        }

        /// <summary>Lista los IDs de Soenac ya insertados en SQL Server para evitar duplicados.</summary>
        public List<int> ObtenerResolutionIdsExistentes()
        {
            return _repository.ObtenerResolutionIdsExistentes();
        }

        /// <summary>Inserta una resolución en SQL Server. Retorna el ID del nuevo registro.</summary>
        public int Insertar(ResolucionFacturaVenta resolucion)
        {
            return _repository.Insertar(resolucion);
        }

        public List<ResolucionIgnorada> ObtenerResolucionesIgnoradas()
        {
            return _repository.ObtenerResolucionesIgnoradas();
        }

        public bool IgnorarResolucion(SoenacResolution resolucion, int idUsuario)
        {
            // The same normalization is used for ignoring and un-ignoring, so the trimmed,
            // upper-cased prefix and trimmed number must match for the delete to find the row.
            var ignorada = CrearIgnoradaDesdeSoenac(resolucion, idUsuario);
            return _repository.InsertarResolucionIgnorada(ignorada);
        }

        public bool DesIgnorarResolucion(SoenacResolution resolucion)
        {
            // User 0 is passed because the user id is not needed to identify the row to delete.
            var ignorada = CrearIgnoradaDesdeSoenac(resolucion, 0);
            return _repository.EliminarResolucionIgnorada(ignorada);
        }

        private static ResolucionIgnorada CrearIgnoradaDesdeSoenac(SoenacResolution resolucion, int idUsuario)
        {
            return new ResolucionIgnorada
            {
                NumeroResolucion = (resolucion.Resolution ?? "").Trim(),
                Prefijo = (resolucion.Prefix ?? "").Trim().ToUpperInvariant(),
                TipoDocumento = resolucion.TipoBradavel,
                RangoDesde = (int)resolucion.From,
                RangoHasta = (int)resolucion.To,
                IdUsuarioCreo = idUsuario
            };
        }

        /// <summary>
        /// Obtiene el orden más relevante en uso para un tipo de resolución específico.
        /// 
        /// FLUJO DE NEGOCIO:
        /// Cuando se crea una nueva resolución, se necesita mostrar un número de orden sugerido.
        /// Este número se determina buscando la resolución ACTIVA (no vencida, no agotada) del mismo tipo
        /// y retornando su campo Orden.
        /// 
        /// - Si existe una resolución activa, retorna su Orden
        /// - Si no existe ninguna activa, retorna el Orden de la primera resolución del tipo
        /// - Si no hay resoluciones del tipo o el Orden no está definido, retorna 1
        /// </summary>
        /// <param name="tipo">Tipo de documento (valor de Enumeradores.ResolucionesFacturasVenta.Codigo como int)</param>
        /// <returns>El orden sugerido para el tipo, o 1 por defecto</returns>
        public int ObtenerOrdenEnUsoPorTipo(int tipo)
        {
            // 1. Obtener todas las resoluciones del tipo especificado
            var tiposFiltro = new List<int> { tipo };
            var resoluciones = _repository.ObtenerPorTipos(tiposFiltro, soloVigentes: false);
            
            if (resoluciones.Count == 0)
            {
                // No hay resoluciones de este tipo, retornar 1 como valor por defecto
                return 1;
            }
            
            // 2. Buscar la primera resolución ACTIVA (no vencida, no agotada); si no hay, tomar la primera
            var resolucionActiva = resoluciones.FirstOrDefault(r => !r.EstaVencida && !r.EstaAgotada) ?? resoluciones[0];
            
            // A null Orden falls back to 1, the same default as when the type has no resolutions.
            return resolucionActiva.Orden ?? 1;
        }

        /// <summary>
        /// Valida si ya existe un prefijo POS exacto registrado en la base de datos y que esté activo.
        /// </summary>
        /// <param name="prefijo">Prefijo a validar.</param>
        /// <returns>True si existe un prefijo igual registrado y activo.</returns>
        public bool ExistePrefijoPOSActivo(string prefijo)
        {
            return _repository.ExistePrefijoPOSActivo(prefijo);
        }

        /// <summary>
        /// Valida que el número de resolución no esté ya registrado (coincidencia exacta). Si ya existe, no se puede confirmar la resolución.
        /// </summary>
        /// <param name="numeroResolucion">Número de resolución a validar.</param>
        /// <returns>True si el número ya está registrado.</returns>
        public bool ExisteNumeroResolucion(string numeroResolucion)
        {
            return _repository.ExisteNumeroResolucion(numeroResolucion);
        }

        /// <summary>
        /// Valida si un rango se solapa con resoluciones existentes del mismo prefijo.
        /// Rangos solapados representan un error de configuración en resoluciones de facturación.
        /// </summary>
        /// <param name="prefijo">Prefijo de la nueva resolución</param>
        /// <param name="desde">Número inicial del nuevo rango</param>
        /// <param name="hasta">Número final del nuevo rango</param>
        /// <param name="tipo">Tipo de resolución</param>
        /// <param name="idExcluir">ID a excluir (0 para no excluir nada, útil al editar)</param>
        /// <returns>True si existe solapamiento de rangos</returns>
        public bool ExisteSolapamientoRango(string prefijo, int desde, int hasta, int tipo, int idExcluir = 0)
        {
            return _repository.ExisteSolapamientoRango(prefijo, desde, hasta, tipo, idExcluir);
        }

        /// <summary>
        /// Obtiene las numeraciones que se solapan con el rango especificado.
        /// Útil para mostrar advertencias detalladas con información de las numeraciones conflictivas.
        /// </summary>
        /// <param name="prefijo">Prefijo de la nueva resolución</param>
        /// <param name="desde">Número inicial del nuevo rango</param>
        /// <param name="hasta">Número final del nuevo rango</param>
        /// <param name="tipo">Tipo de resolución</param>
        /// <param name="idExcluir">ID a excluir (0 para no excluir nada)</param>
        /// <returns>Lista de numeraciones solapadas</returns>
        public List<ResolucionFacturaVenta> ObtenerNumeracionesSolapadas(string prefijo, int desde, int hasta, int tipo, int idExcluir = 0)
        {
            return _repository.ObtenerNumeracionesSolapadas(prefijo, desde, hasta, tipo, idExcluir);
        }

        /// <summary>
        /// Valida si un rango se solapa con resoluciones existentes y retorna mensaje de advertencia detallado.
        /// </summary>
        /// <param name="prefijo">Prefijo de la nueva resolución</param>
        /// <param name="desde">Número inicial del nuevo rango</param>
        /// <param name="hasta">Número final del nuevo rango</param>
        /// <param name="tipo">Tipo de resolución</param>
        /// <param name="idExcluir">ID a excluir (0 para no excluir nada, útil al editar)</param>
        /// <returns>Mensaje de advertencia si hay solapamiento, null si no hay conflicto</returns>
        public string ValidarSolapamientoRango(string prefijo, int desde, int hasta, int tipo, int idExcluir = 0)
        {
            var numeracionesSolapadas = _repository.ObtenerNumeracionesSolapadas(prefijo, desde, hasta, tipo, idExcluir);
            // Overlaps with expired or exhausted numberings are ignored, so this can return null
            // even when ExisteSolapamientoRango reports an overlap.
            var noVencidas = numeracionesSolapadas.Where(r => !r.EstaVencida && !r.EstaAgotada).ToList();
            if (noVencidas.Count == 0) return null;

            // Only the first active conflict is described, even when several overlap.
            var conflicto = noVencidas.First();
            var prefijoTexto = string.IsNullOrEmpty(prefijo) ? "(sin prefijo)" : prefijo;
            var cultura = CultureInfo.GetCultureInfo("es-CO");

            // Extraer solo el número de resolución del texto completo
            string numeroResolucionExtraido = ExtraerNumeroResolucion(conflicto.Resolucion);

            // Formatear fecha si está disponible
            string fechaFormateada = conflicto.FechaExpedicion?.ToString("yyyy-MM-dd") ?? "No registrada";

            return $"Ya existe una numeración con prefijo '{prefijoTexto}' que se solapa con el rango " +
                   $"{desde.ToString("N0", cultura)}-{hasta.ToString("N0", cultura)}.\n\n" +
                   $"Numeración existente:\n" +
                   $"• Tipo: {conflicto.TipoDescripcion}\n" +
                   $"• N° Resolución: {numeroResolucionExtraido}\n" +
                   $"• Rango: {conflicto.NumeroInicial.ToString("N0", cultura)} - {conflicto.NumeroFinal.ToString("N0", cultura)}\n" +
                   $"• Fecha Expedición: {fechaFormateada}\n\n" +
                   $"No se permiten rangos solapados para evitar duplicar números de factura.";
        }

        /// <summary>
        /// Extrae el número de resolución del texto completo del campo Resolucion.
        /// Busca patrones como "No.", "N°", seguido de números.
        /// </summary>
        private string ExtraerNumeroResolucion(string textoResolucion)
        {
            // Patterns are tried from most to least specific; all require 10 to 20 digits, so
            // shorter resolution numbers give "No disponible".
            if (string.IsNullOrEmpty(textoResolucion))
                return "No disponible";

            // Buscar patrón "No." o "No" seguido de espacios y números
            var match = System.Text.RegularExpressions.Regex.Match(
                textoResolucion, 
                @"(?:No\.?|N°|Número)\s*(\d{10,20})", 
                System.Text.RegularExpressions.RegexOptions.IgnoreCase
            );

            if (match.Success)
                return match.Groups[1].Value;

            // Si no encuentra con "No.", buscar después de "Resolución" directamente
            match = System.Text.RegularExpressions.Regex.Match(
                textoResolucion,
                @"Resoluci[oó]n\s+(\d{10,20})",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase
            );

            if (match.Success)
                return match.Groups[1].Value;

            // Si no encuentra con los patrones anteriores, buscar cualquier número de 10-20 dígitos
            match = System.Text.RegularExpressions.Regex.Match(
                textoResolucion,
                @"(\d{10,20})"
            );

            return match.Success ? match.Groups[1].Value : "No disponible";
        }
    }
}
