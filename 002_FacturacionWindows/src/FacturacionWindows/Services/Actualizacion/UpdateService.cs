using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using FacturacionWindows.Config;
using FacturacionWindows.Models.Actualizacion;
using Newtonsoft.Json;

namespace FacturacionWindows.Services.Actualizacion
{
    /// <summary>
    /// Implementación del servicio de actualizaciones remotas
    /// </summary>
    public class UpdateService : IUpdateService, IDisposable
    {
        #region Campos privados

        private readonly HttpClient _httpClient;
        private CancellationTokenSource _cancellationTokenSource;
        private bool _disposed;
        private readonly Func<string> _obtenerNit;
        private readonly Func<string> _obtenerNombreEstablecimiento;
        private readonly Func<string> _obtenerVersion;

        // Mutex para evitar actualizaciones simultaneas entre instancias
        private static Mutex _updateMutex;

        // Espacio minimo requerido para descarga (1 GB)
        private const long ESPACIO_MINIMO_BYTES = 1048576000L;

        private static readonly string MUTEX_NAME = "Global\\BradavelUpdateMutex";

        #endregion

        #region Eventos

        /// <summary>
        /// Se dispara cuando se encuentra una actualización disponible
        /// </summary>
        public event EventHandler<UpdateInfo> ActualizacionDisponible;

        /// <summary>
        /// Se dispara durante el progreso de descarga
        /// </summary>
        public event EventHandler<ProgressEventArgs> ProgresoDescarga;

        /// <summary>
        /// Se dispara cuando ocurre un error
        /// </summary>
        public event EventHandler<UpdateErrorEventArgs> Error;

        /// <summary>
        /// Se dispara cuando la descarga se completa exitosamente
        /// </summary>
        public event EventHandler<string> DescargaCompletada;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor con funciones para obtener datos
        /// </summary>
        public UpdateService(
            Func<string> obtenerNit,
            Func<string> obtenerNombreEstablecimiento,
            Func<string> obtenerVersion)
        {
            _obtenerNit = obtenerNit ?? throw new ArgumentNullException(nameof(obtenerNit));
            _obtenerNombreEstablecimiento = obtenerNombreEstablecimiento ?? (() => "");
            _obtenerVersion = obtenerVersion ?? throw new ArgumentNullException(nameof(obtenerVersion));

            _httpClient = new HttpClient
            {
                Timeout = TimeSpan.FromSeconds(UpdateConfig.TimeoutSegundos)
            };
            _httpClient.DefaultRequestHeaders.Add("User-Agent", "Bradavel/" + _obtenerVersion());
            _httpClient.DefaultRequestHeaders.Add("Accept", "application/json");
        }

        /// <summary>
        /// Constructor por defecto que usa las variables globales
        /// </summary>
        public UpdateService()
            : this(
                () => ObtenerNitDesdeVariablesGlobales(),
                () => ObtenerNombreDesdeVariablesGlobales(),
                () => ObtenerVersionDesdeVariablesGlobales())
        {
        }

        #endregion

        #region Métodos de verificación

        /// <summary>
        /// Verifica si hay actualizaciones disponibles (con excepciones)
        /// </summary>
        public async Task<UpdateInfo> VerificarActualizacionAsync()
        {
            var resultado = await VerificarActualizacionSeguroAsync();
            if (!resultado.Exitoso)
            {
                throw new UpdateException(resultado.MensajeError, resultado.Codigo);
            }
            return resultado.UpdateInfo;
        }

        /// <summary>
        /// Verifica si hay actualizaciones disponibles (sin excepciones, retorna resultado)
        /// </summary>
        public async Task<UpdateCheckResult> VerificarActualizacionSeguroAsync()
        {
            try
            {
                // Validar configuración
                if (!UpdateConfig.EsConfiguracionValida(out string errorConfig))
                {
                    return UpdateCheckResult.Fallo(errorConfig, UpdateResponseCode.ErrorDesconocido);
                }

                // Preparar request
                var request = new UpdateCheckRequest(_obtenerNit(), _obtenerVersion())
                {
                    NombreEstablecimiento = _obtenerNombreEstablecimiento(),
                    UltimaVerificacion = ObtenerFechaUltimaVerificacion()
                };

                if (!request.EsValido(out string errorRequest))
                {
                    return UpdateCheckResult.Fallo(errorRequest, UpdateResponseCode.VersionInvalida);
                }

                // Enviar request con reintentos
                UpdateCheckResponse response = null;
                Exception ultimaExcepcion = null;

                for (int intento = 1; intento <= UpdateConfig.NumeroReintentos; intento++)
                {
                    try
                    {
                        response = await EnviarPeticionVerificacionAsync(request);
                        break;
                    }
                    catch (Exception ex)
                    {
                        ultimaExcepcion = ex;

                        if (intento < UpdateConfig.NumeroReintentos)
                        {
                            await Task.Delay(UpdateConfig.EsperaEntreReintentosMs);
                        }
                    }
                }

                // Si no hubo respuesta después de reintentos
                if (response == null)
                {
                    var mensajeError = ultimaExcepcion is HttpRequestException
                        ? "No se pudo conectar al servidor de actualizaciones. Verifique su conexión a internet."
                        : $"Error al verificar actualizaciones: {ultimaExcepcion?.Message}";

                    OnError(new UpdateErrorEventArgs(mensajeError, ultimaExcepcion, true));
                    return UpdateCheckResult.Fallo(mensajeError, UpdateResponseCode.ErrorConexion);
                }

                // Verificar si hubo error en la respuesta
                if (!response.Exitoso)
                {
                    return UpdateCheckResult.Fallo(response.ObtenerMensajeUsuario(), response.Codigo);
                }

                // Convertir a UpdateInfo
                var updateInfo = response.ToUpdateInfo(_obtenerVersion());

                // Guardar fecha de última verificación exitosa
                GuardarFechaUltimaVerificacion();

                // Notificar si hay actualización disponible
                if (updateInfo.HayActualizacion)
                {
                    OnActualizacionDisponible(updateInfo);
                }

                return UpdateCheckResult.Exito(updateInfo);
            }
            catch (Exception ex)
            {
                var errorArgs = new UpdateErrorEventArgs("Error inesperado al verificar actualizaciones", ex, true);
                OnError(errorArgs);
                return UpdateCheckResult.Fallo(errorArgs.Mensaje, UpdateResponseCode.ErrorDesconocido);
            }
        }

        /// <summary>
        /// Envía la petición HTTP al servidor
        /// </summary>
        private async Task<UpdateCheckResponse> EnviarPeticionVerificacionAsync(UpdateCheckRequest request)
        {
            var json = JsonConvert.SerializeObject(request);
            var content = new StringContent(json, Encoding.UTF8, "application/json");

            var response = await _httpClient.PostAsync(UpdateConfig.UrlVerificarActualizacion, content);
            response.EnsureSuccessStatusCode();

            var responseJson = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<UpdateCheckResponse>(responseJson);
        }

        /// <summary>
        /// Verifica si hay que chequear actualizaciones según el tiempo transcurrido
        /// </summary>
        public bool DebeVerificarActualizacion()
        {
            if (!UpdateConfig.VerificarAlIniciar)
                return false;

            var ultimaVerificacion = ObtenerFechaUltimaVerificacion();
            if (ultimaVerificacion == null)
                return true;

            var horasDesdeUltimaVerificacion = (DateTime.Now - ultimaVerificacion.Value).TotalHours;
            return horasDesdeUltimaVerificacion >= UpdateConfig.IntervaloMinimoVerificacionHoras;
        }

        #endregion

        #region Métodos de descarga

        /// <summary>
        /// Registra que se está descargando una actualización (para telemetría)
        /// </summary>
        public async Task<bool> RegistrarDescargaAsync(UpdateInfo updateInfo)
        {
            try
            {
                var request = new
                {
                    nit = _obtenerNit(),
                    nombreEquipo = Environment.MachineName,
                    versionDescargada = updateInfo.Version,
                    versionAnterior = _obtenerVersion(),
                    fechaDescarga = DateTime.Now
                };

                var json = JsonConvert.SerializeObject(request);
                var content = new StringContent(json, Encoding.UTF8, "application/json");

                var response = await _httpClient.PostAsync(
                    $"{UpdateConfig.UrlServidorBase}/api/descargas/registrar",
                    content);

                return response.IsSuccessStatusCode;
            }
            catch (Exception)
            {
                // Si falla el registro, no es crítico - la actualización continúa
                return false;
            }
        }

        /// <summary>
        /// Guarda información de actualización pendiente para registrar en el próximo inicio.
        /// Este método se llama ANTES de descargar, porque después de la descarga puede que
        /// el proceso se termine y no alcancemos a ejecutar código posterior.
        /// </summary>
        public void GuardarActualizacionPendiente(UpdateInfo updateInfo)
        {
            try
            {
                var pendiente = new PendingUpdateInfo
                {
                    Nit = _obtenerNit(),
                    NombreEquipo = Environment.MachineName,
                    VersionDescargada = updateInfo.Version,
                    VersionAnterior = _obtenerVersion(),
                    FechaDescarga = DateTime.Now,
                    Intentos = 0
                };

                var json = JsonConvert.SerializeObject(pendiente, Formatting.Indented);
                System.IO.File.WriteAllText(UpdateConfig.ArchivoActualizacionPendiente, json);
            }
            catch (Exception)
            {
                // Si falla guardar, no es crítico - la actualización continúa
            }
        }

        /// <summary>
        /// Verifica si hay una actualización pendiente de registrar y la registra.
        /// Se debe llamar al inicio de la aplicación después de actualizar.
        /// </summary>
        public static async Task VerificarYRegistrarActualizacionPendienteAsync(string versionActual)
        {
            var archivoPath = UpdateConfig.ArchivoActualizacionPendiente;

            try
            {
                if (!System.IO.File.Exists(archivoPath))
                    return;

                var json = System.IO.File.ReadAllText(archivoPath);
                var pendiente = JsonConvert.DeserializeObject<PendingUpdateInfo>(json);

                if (pendiente == null || string.IsNullOrEmpty(pendiente.VersionDescargada))
                {
                    System.IO.File.Delete(archivoPath);
                    return;
                }

                // Verificar que la versión actual coincida con la versión descargada
                // (indica que la actualización fue exitosa)
                if (versionActual != pendiente.VersionDescargada)
                {
                    // La actualización no fue exitosa o el usuario canceló
                    // No registramos y eliminamos el archivo
                    System.IO.File.Delete(archivoPath);
                    return;
                }

                // Intentar registrar en el servidor
                bool registrado = false;
                try
                {
                    using (var httpClient = new HttpClient())
                    {
                        httpClient.Timeout = TimeSpan.FromSeconds(UpdateConfig.TimeoutSegundos);

                        var request = new
                        {
                            nit = pendiente.Nit,
                            nombreEquipo = pendiente.NombreEquipo,
                            versionDescargada = pendiente.VersionDescargada,
                            versionAnterior = pendiente.VersionAnterior,
                            fechaDescarga = pendiente.FechaDescarga
                        };

                        var contenido = new StringContent(
                            JsonConvert.SerializeObject(request),
                            Encoding.UTF8,
                            "application/json");

                        var response = await httpClient.PostAsync(
                            $"{UpdateConfig.UrlServidorBase}/api/descargas/registrar",
                            contenido);

                        registrado = response.IsSuccessStatusCode;
                    }
                }
                catch (Exception)
                {
                    // Si falla el registro, mantener el archivo para intentar de nuevo
                }

                if (registrado)
                {
                    // Registro exitoso, eliminar archivo temporal
                    System.IO.File.Delete(archivoPath);
                }
                else
                {
                    // Incrementar intentos
                    pendiente.Intentos++;

                    // Después de 3 intentos, desistir y eliminar
                    if (pendiente.Intentos >= 3)
                    {
                        System.IO.File.Delete(archivoPath);
                    }
                    else
                    {
                        var jsonActualizado = JsonConvert.SerializeObject(pendiente, Formatting.Indented);
                        System.IO.File.WriteAllText(archivoPath, jsonActualizado);
                    }
                }
            }
            catch (Exception)
            {
                // En caso de error, eliminar el archivo para no reintentar indefinidamente
                try { if (System.IO.File.Exists(archivoPath)) System.IO.File.Delete(archivoPath); } catch { }
            }
        }

        /// <summary>
        /// Descarga la actualización desde la URL especificada (descarga ZIP y extrae)
        /// </summary>
        public async Task<string> DescargarActualizacionAsync(UpdateInfo updateInfo)
        {
            if (updateInfo == null)
                throw new ArgumentNullException(nameof(updateInfo));

            if (string.IsNullOrEmpty(updateInfo.UrlDescarga))
                throw new ArgumentException("La URL de descarga no es válida", nameof(updateInfo));

            // Verificar que no haya otra actualización en progreso
            bool mutexAdquirido = false;
            try
            {
                _updateMutex = new Mutex(false, MUTEX_NAME, out bool createdNew);
                mutexAdquirido = _updateMutex.WaitOne(TimeSpan.FromSeconds(1), false);
                if (!mutexAdquirido)
                {
                    throw new UpdateException("Ya hay una actualización en progreso en otra instancia de Bradavel.", UpdateResponseCode.ErrorDesconocido);
                }
            }
            catch (AbandonedMutexException)
            {
                // El mutex fue abandonado por otro proceso, lo adquirimos exitosamente
                mutexAdquirido = true;
            }

            // Verificar espacio en disco
            var carpetaTemporal = UpdateConfig.CarpetaTemporal;
            var espacioRequerido = Math.Max(updateInfo.TamanoArchivo * 2, ESPACIO_MINIMO_BYTES); // ZIP + EXE
            if (!VerificarEspacioEnDisco(carpetaTemporal, espacioRequerido))
            {
                var espacioMB = espacioRequerido / (1024 * 1024);
                throw new UpdateException(
                    $"No hay suficiente espacio en disco. Se requieren al menos {espacioMB} MB libres.",
                    UpdateResponseCode.ErrorDesconocido);
            }

            _cancellationTokenSource = new CancellationTokenSource();
            var token = _cancellationTokenSource.Token;

            try
            {
                // Nombre del archivo ZIP
                var nombreArchivoZip = $"FacturadorBradavel_{updateInfo.Version}.zip";
                var rutaArchivoZip = Path.Combine(UpdateConfig.CarpetaTemporal, nombreArchivoZip);

                // Eliminar archivos existentes
                if (File.Exists(rutaArchivoZip)) File.Delete(rutaArchivoZip);

                // Descargar archivo ZIP con progreso
                using (var response = await _httpClient.GetAsync(updateInfo.UrlDescarga, HttpCompletionOption.ResponseHeadersRead, token))
                {
                    response.EnsureSuccessStatusCode();

                    var totalBytes = response.Content.Headers.ContentLength ?? updateInfo.TamanoArchivo;

                    using (var streamResponse = await response.Content.ReadAsStreamAsync())
                    using (var fileStream = new FileStream(rutaArchivoZip, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true))
                    {
                        var buffer = new byte[8192];
                        long totalDescargado = 0;
                        long bytesDesdeUltimoCalculo = 0;
                        var ultimoCalculo = DateTime.Now;
                        int bytesLeidos;

                        while ((bytesLeidos = await streamResponse.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                        {
                            await fileStream.WriteAsync(buffer, 0, bytesLeidos, token);
                            totalDescargado += bytesLeidos;
                            bytesDesdeUltimoCalculo += bytesLeidos;

                            // Calcular progreso cada 500ms
                            var ahora = DateTime.Now;
                            if ((ahora - ultimoCalculo).TotalMilliseconds >= 500)
                            {
                                var velocidad = (long)(bytesDesdeUltimoCalculo / (ahora - ultimoCalculo).TotalSeconds);
                                var porcentaje = totalBytes > 0
                                    ? (int)((totalDescargado * 100) / totalBytes)
                                    : 0;

                                TimeSpan? tiempoRestante = null;
                                if (velocidad > 0 && totalBytes > 0)
                                {
                                    var bytesRestantes = totalBytes - totalDescargado;
                                    tiempoRestante = TimeSpan.FromSeconds(bytesRestantes / velocidad);
                                }

                                OnProgresoDescarga(new ProgressEventArgs
                                {
                                    Porcentaje = porcentaje,
                                    BytesDescargados = totalDescargado,
                                    TotalBytes = totalBytes,
                                    VelocidadBps = velocidad,
                                    TiempoRestante = tiempoRestante,
                                    Mensaje = $"Descargando... {porcentaje}%"
                                });

                                bytesDesdeUltimoCalculo = 0;
                                ultimoCalculo = ahora;
                            }
                        }
                    }
                }

                // Verificar integridad del ZIP si se proporciono hash
                if (!string.IsNullOrEmpty(updateInfo.HashSHA256))
                {
                    OnProgresoDescarga(new ProgressEventArgs
                    {
                        Porcentaje = 100,
                        Mensaje = "Verificando integridad..."
                    });

                    var integridadOk = await VerificarIntegridadAsync(rutaArchivoZip, updateInfo.HashSHA256);
                    if (!integridadOk)
                    {
                        File.Delete(rutaArchivoZip);
                        throw new UpdateException(
                            "El archivo descargado está corrupto. Por favor intente de nuevo.",
                            UpdateResponseCode.ErrorDesconocido);
                    }
                }

                // Extraer el ejecutable del ZIP
                OnProgresoDescarga(new ProgressEventArgs
                {
                    Porcentaje = 100,
                    Mensaje = "Extrayendo actualización..."
                });

                var rutaArchivoExe = ExtraerEjecutableDeZip(rutaArchivoZip);

                if (string.IsNullOrEmpty(rutaArchivoExe) || !File.Exists(rutaArchivoExe))
                {
                    throw new UpdateException(
                        "No se pudo extraer el ejecutable del archivo descargado.",
                        UpdateResponseCode.ErrorDesconocido);
                }

                // Eliminar el ZIP después de extraer (ahorra espacio y evita confusión)
                try
                {
                    File.Delete(rutaArchivoZip);
                }
                catch
                {
                    // No crítico si no se puede eliminar
                }

                OnDescargaCompletada(rutaArchivoExe);
                return rutaArchivoExe;
            }
            catch (OperationCanceledException)
            {
                OnError(new UpdateErrorEventArgs("La descarga fue cancelada", null, true));
                throw;
            }
            catch (Exception ex)
            {
                OnError(new UpdateErrorEventArgs($"Error al descargar: {ex.Message}", ex, true));
                throw;
            }
            finally
            {
                _cancellationTokenSource?.Dispose();
                _cancellationTokenSource = null;

                // Liberar el mutex
                if (mutexAdquirido && _updateMutex != null)
                {
                    try { _updateMutex.ReleaseMutex(); } catch { }
                }
            }
        }

        /// <summary>
        /// Verifica si hay suficiente espacio en disco
        /// </summary>
        private bool VerificarEspacioEnDisco(string ruta, long bytesRequeridos)
        {
            try
            {
                var rutaRaiz = Path.GetPathRoot(ruta);
                if (string.IsNullOrEmpty(rutaRaiz))
                    rutaRaiz = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));

                var driveInfo = new DriveInfo(rutaRaiz);
                return driveInfo.AvailableFreeSpace >= bytesRequeridos;
            }
            catch
            {
                // Si no se puede verificar, asumir que hay espacio
                return true;
            }
        }

        /// <summary>
        /// Extrae el ejecutable del archivo ZIP
        /// Busca FacturadorBradavel.exe primero, luego cualquier .exe
        /// </summary>
        private string ExtraerEjecutableDeZip(string rutaArchivoZip)
        {
            var carpetaDestino = UpdateConfig.CarpetaTemporal;

            // Eliminar ejecutable existente si existe
            var rutaEjecutableEsperado = Path.Combine(carpetaDestino, "FacturadorBradavel.exe");
            if (File.Exists(rutaEjecutableEsperado))
            {
                File.Delete(rutaEjecutableEsperado);
            }

            // Primero buscar el nombre esperado
            using (var archive = ZipFile.OpenRead(rutaArchivoZip))
            {
                foreach (var entry in archive.Entries)
                {
                    if (entry.Name.Equals("FacturadorBradavel.exe", StringComparison.OrdinalIgnoreCase))
                    {
                        entry.ExtractToFile(rutaEjecutableEsperado, true);
                        return rutaEjecutableEsperado;
                    }
                }
            }

            // Si no se encuentra con el nombre esperado, buscar cualquier .exe
            using (var archive = ZipFile.OpenRead(rutaArchivoZip))
            {
                foreach (var entry in archive.Entries)
                {
                    if (entry.Name.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
                    {
                        var rutaDestino = Path.Combine(carpetaDestino, entry.Name);
                        entry.ExtractToFile(rutaDestino, true);
                        // Retornamos el primer ejecutable encontrado
                        return rutaDestino;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Cancela la descarga en progreso
        /// </summary>
        public void CancelarDescarga()
        {
            _cancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// Valida la integridad del archivo descargado (hash SHA256)
        /// </summary>
        public async Task<bool> VerificarIntegridadAsync(string rutaArchivo, string hashEsperado)
        {
            if (string.IsNullOrEmpty(hashEsperado))
                return true; // Si no hay hash, no validar

            try
            {
                using (var sha256 = System.Security.Cryptography.SHA256.Create())
                using (var stream = File.OpenRead(rutaArchivo))
                {
                    var hashBytes = await Task.Run(() => sha256.ComputeHash(stream));
                    var hashCalculado = BitConverter.ToString(hashBytes).Replace("-", "").ToLowerInvariant();

                    return hashCalculado.Equals(hashEsperado.ToLowerInvariant());
                }
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region Métodos de instalación

        /// <summary>
        /// Inicia el proceso de actualización usando el actualizador externo
        /// Actualiza el actualizador primero si hay una versión más nueva disponible
        /// </summary>
        public bool IniciarActualizacion(string rutaInstalador, UpdateInfo updateInfo = null)
        {
            try
            {
                if (!File.Exists(rutaInstalador))
                {
                    OnError(new UpdateErrorEventArgs("No se encontró el archivo de actualización", null, false));
                    return false;
                }

                // Actualizar el BradavelUpdater si es necesario
                if (updateInfo != null)
                {
                    var actualizarUpdaterTask = Task.Run(async () =>
                        await ActualizarUpdaterSiNecesarioAsync(updateInfo));

                    // Esperar sincrónicamente
                    var resultado = actualizarUpdaterTask.Result;

                    if (!resultado)
                    {
                        return false;
                    }
                }

                var rutaActualizador = UpdateConfig.RutaActualizador;

                if (!File.Exists(rutaActualizador))
                {
                    OnError(new UpdateErrorEventArgs(
                        $"No se encontró el actualizador.\n\n" +
                        $"Archivo esperado: {UpdateConfig.NombreActualizador}\n" +
                        $"Ubicación buscada: {rutaActualizador}\n\n" +
                        $"Por favor contacte a soporte técnico.",
                        null, false));
                    return false;
                }

                // Obtener el PID actual
                var pid = Process.GetCurrentProcess().Id;

                // Obtener ruta del escritorio
                var desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

                // Construir argumentos
                var argumentos = $"--installer \"{rutaInstalador}\" --pid {pid} --desktop \"{desktopPath}\"";

                var startInfo = new ProcessStartInfo
                {
                    FileName = rutaActualizador,
                    Arguments = argumentos,
                    UseShellExecute = true,
                    WorkingDirectory = Path.GetDirectoryName(rutaActualizador)
                };

                Process.Start(startInfo);
                return true;
            }
            catch (Exception ex)
            {
                OnError(new UpdateErrorEventArgs($"Error al iniciar la actualización: {ex.Message}", ex, false));
                return false;
            }
        }

        /// <summary>
        /// Actualiza el BradavelUpdater si hay una versión más nueva disponible
        /// </summary>
        private async Task<bool> ActualizarUpdaterSiNecesarioAsync(UpdateInfo updateInfo)
        {
            try
            {
                // Verificar si hay actualización del updater
                if (string.IsNullOrEmpty(updateInfo.UpdaterVersion) || string.IsNullOrEmpty(updateInfo.UpdaterUrl))
                {
                    // El servidor no envió info del updater, usar el existente
                    return true;
                }

                // Obtener versión actual del updater
                var versionLocal = ObtenerVersionUpdaterLocal();
                var versionServidor = updateInfo.UpdaterVersion;

                // Comparar versiones
                var comparacion = CompararVersiones(versionLocal, versionServidor);

                if (comparacion >= 0)
                {
                    // Ya tenemos la última versión del updater
                    return true;
                }

                // Hay una versión más nueva del updater, descargarla
                var descargaExitosa = await DescargarUpdaterAsync(updateInfo.UpdaterUrl);

                if (!descargaExitosa)
                {
                    // Si falla la descarga, verificar si existe el updater actual
                    if (File.Exists(UpdateConfig.RutaActualizador))
                    {
                        // Usar el updater actual aunque sea versión anterior
                        return true;
                    }

                    OnError(new UpdateErrorEventArgs(
                        "No se pudo descargar el actualizador y no existe una versión local.",
                        null, false));
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // Si hay error, verificar si existe el updater local
                if (File.Exists(UpdateConfig.RutaActualizador))
                {
                    return true;
                }

                OnError(new UpdateErrorEventArgs(
                    $"Error al preparar el actualizador: {ex.Message}",
                    ex, false));
                return false;
            }
        }

        /// <summary>
        /// Obtiene la versión local del BradavelUpdater
        /// </summary>
        private string ObtenerVersionUpdaterLocal()
        {
            try
            {
                var rutaUpdater = UpdateConfig.RutaActualizador;

                if (!File.Exists(rutaUpdater))
                {
                    return "0.0.0.0";
                }

                var versionInfo = FileVersionInfo.GetVersionInfo(rutaUpdater);
                return versionInfo.FileVersion ?? "0.0.0.0";
            }
            catch
            {
                return "0.0.0.0";
            }
        }

        /// <summary>
        /// Descarga el BradavelUpdater desde la URL especificada
        /// Reemplaza el actualizador existente
        /// </summary>
        private async Task<bool> DescargarUpdaterAsync(string url)
        {
            try
            {
                var rutaDestino = UpdateConfig.RutaActualizador;

                // Descargar a temp primero
                var rutaTemporal = Path.Combine(Path.GetTempPath(), $"BradavelUpdater_nuevo.exe");

                var carpeta = Path.GetDirectoryName(rutaDestino);
                if (!Directory.Exists(carpeta))
                {
                    Directory.CreateDirectory(carpeta);
                }

                // Descargar el nuevo BradavelUpdater
                using (var response = await _httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
                {
                    response.EnsureSuccessStatusCode();

                    using (var streamResponse = await response.Content.ReadAsStreamAsync())
                    using (var fileStream = new FileStream(rutaTemporal, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        await streamResponse.CopyToAsync(fileStream);
                    }
                }

                // Verificar que el archivo se descargó correctamente
                var fileInfo = new FileInfo(rutaTemporal);
                if (fileInfo.Length < 1024) // Menos de 1KB no es válido
                {
                    File.Delete(rutaTemporal);
                    return false;
                }

                // Liberar el destino si ya existe
                if (File.Exists(rutaDestino))
                {
                    try
                    {
                        // Intentar eliminar el archivo existente
                        File.SetAttributes(rutaDestino, FileAttributes.Normal);
                        File.Delete(rutaDestino);
                    }
                    catch
                    {
                        // Si no se puede eliminar, renombrar el existente
                        try
                        {
                            var rutaBackup = rutaDestino + ".old";
                            if (File.Exists(rutaBackup))
                            {
                                File.SetAttributes(rutaBackup, FileAttributes.Normal);
                                File.Delete(rutaBackup);
                            }
                            File.Move(rutaDestino, rutaBackup);
                        }
                        catch
                        {
                            File.Delete(rutaTemporal);
                            return false;
                        }
                    }
                }

                // Mover el archivo temporal al destino
                File.Move(rutaTemporal, rutaDestino);

                return true;
            }
            catch (Exception)
            {
                // Si hay error, intentar limpiar
                var rutaTemporal = Path.Combine(Path.GetTempPath(), $"BradavelUpdater_nuevo.exe");
                if (File.Exists(rutaTemporal))
                {
                    try { File.Delete(rutaTemporal); } catch { }
                }

                return false;
            }
        }

        /// <summary>
        /// Obtiene la versión actual de la aplicación
        /// </summary>
        public string ObtenerVersionActual()
        {
            return _obtenerVersion();
        }

        /// <summary>
        /// Compara dos versiones y retorna -1, 0 o 1
        /// Soporta formatos: "2026.2048.40" o "2026.2048.40.0"
        /// </summary>
        public int CompararVersiones(string version1, string version2)
        {
            var v1 = ParsearVersion(version1);
            var v2 = ParsearVersion(version2);

            for (int i = 0; i < Math.Max(v1.Length, v2.Length); i++)
            {
                var num1 = i < v1.Length ? v1[i] : 0;
                var num2 = i < v2.Length ? v2[i] : 0;

                if (num1 < num2) return -1;
                if (num1 > num2) return 1;
            }

            return 0;
        }

        /// <summary>
        /// Parsea una versión string a array de enteros
        /// </summary>
        private int[] ParsearVersion(string version)
        {
            if (string.IsNullOrEmpty(version))
                return new[] { 0, 0, 0 };

            var partes = version.Split('.');
            var numeros = new int[partes.Length];

            for (int i = 0; i < partes.Length; i++)
            {
                int.TryParse(partes[i], out numeros[i]);
            }

            return numeros;
        }

        #endregion

        #region Limpieza

        /// <summary>
        /// Limpia los archivos temporales de actualizaciones anteriores
        /// </summary>
        public void LimpiarArchivosTemporal()
        {
            try
            {
                var carpetaTemporal = UpdateConfig.CarpetaTemporal;

                if (Directory.Exists(carpetaTemporal))
                {
                    // Eliminar ejecutables viejos
                    foreach (var archivo in Directory.GetFiles(carpetaTemporal, "*.exe"))
                    {
                        try
                        {
                            File.Delete(archivo);
                        }
                        catch
                        {
                            // No crítico si no se puede eliminar
                        }
                    }

                    // Eliminar ZIPs antiguos que pudieron quedarse
                    foreach (var archivo in Directory.GetFiles(carpetaTemporal, "*.zip"))
                    {
                        try
                        {
                            File.Delete(archivo);
                        }
                        catch
                        {
                            // No crítico si no se puede eliminar
                        }
                    }
                }
            }
            catch
            {
                // No crítico si falla la limpieza
            }
        }

        /// <summary>
        /// Guarda la fecha de la última verificación exitosa
        /// Preserva otros valores de configuración que puedan existir (ej: TieneActualizaciones2026)
        /// </summary>
        public void GuardarFechaUltimaVerificacion()
        {
            try
            {
                var config = new LocalUpdateConfig
                {
                    UltimaVerificacion = DateTime.Now
                };

                // Si el archivo existe, preservar otros campos
                if (File.Exists(UpdateConfig.ArchivoConfigLocal))
                {
                    try
                    {
                        var jsonExistente = File.ReadAllText(UpdateConfig.ArchivoConfigLocal);
                        var configExistente = JsonConvert.DeserializeObject<LocalUpdateConfig>(jsonExistente);
                        if (configExistente != null)
                        {
                            // Preservar TieneActualizaciones2026 si existe
                            config.TieneActualizaciones2026 = configExistente.TieneActualizaciones2026;
                            config.UltimaVersionVerificada = configExistente.UltimaVersionVerificada;
                            config.ActualizacionPospuesta = configExistente.ActualizacionPospuesta;
                            config.FechaPosposicion = configExistente.FechaPosposicion;
                        }
                    }
                    catch
                    {
                        // Si no se puede leer, continuar con la nueva config
                    }
                }

                var json = JsonConvert.SerializeObject(config);
                File.WriteAllText(UpdateConfig.ArchivoConfigLocal, json);
            }
            catch
            {
                // No crítico
            }
        }

        /// <summary>
        /// Obtiene la fecha de la última verificación exitosa
        /// </summary>
        public DateTime? ObtenerFechaUltimaVerificacion()
        {
            try
            {
                if (!File.Exists(UpdateConfig.ArchivoConfigLocal))
                    return null;

                var json = File.ReadAllText(UpdateConfig.ArchivoConfigLocal);
                var config = JsonConvert.DeserializeObject<LocalUpdateConfig>(json);

                return config?.UltimaVerificacion;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Guarda la indicación de si el cliente tiene actualizaciones 2026 disponibles
        /// Preserva los otros valores de configuración que ya existan
        /// </summary>
        public void GuardarTieneActualizaciones2026Local(bool tiene2026)
        {
            try
            {
                // Leer config existente para preservar otros valores
                LocalUpdateConfig config;

                if (File.Exists(UpdateConfig.ArchivoConfigLocal))
                {
                    var jsonExistente = File.ReadAllText(UpdateConfig.ArchivoConfigLocal);
                    config = JsonConvert.DeserializeObject<LocalUpdateConfig>(jsonExistente) ?? new LocalUpdateConfig();
                }
                else
                {
                    config = new LocalUpdateConfig();
                }

                // Actualizar el valor
                config.TieneActualizaciones2026 = tiene2026;

                // Guardar
                var json = JsonConvert.SerializeObject(config);
                File.WriteAllText(UpdateConfig.ArchivoConfigLocal, json);
            }
            catch
            {
                // No crítico
            }
        }

        /// <summary>
        /// Obtiene si el archivo local indica que tiene actualizaciones 2026.
        /// </summary>
        public bool ObtenerTieneActualizaciones2026Local()
        {
            try
            {
                if (!File.Exists(UpdateConfig.ArchivoConfigLocal))
                    return false;

                var json = File.ReadAllText(UpdateConfig.ArchivoConfigLocal);
                var config = JsonConvert.DeserializeObject<LocalUpdateConfig>(json);

                return config?.TieneActualizaciones2026 ?? false;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region Métodos auxiliares

        /// <summary>
        /// Obtiene el NIT desde las variables globales de la aplicación
        /// </summary>
        private static string ObtenerNitDesdeVariablesGlobales()
        {
            return VariablesGlobales.NitEmpresa ?? VariablesGlobales.IdentificadorEmpresa;
        }

        /// <summary>
        /// Obtiene el nombre del establecimiento desde las variables globales
        /// </summary>
        private static string ObtenerNombreDesdeVariablesGlobales()
        {
            return VariablesGlobales.NombreComercialEmpresa ?? VariablesGlobales.NomComerEmisor ?? "";
        }

        /// <summary>
        /// Obtiene la versión desde las variables globales
        /// </summary>
        private static string ObtenerVersionDesdeVariablesGlobales()
        {
            return VariablesGlobales.VersionFacturador;
        }

        #endregion

        #region Métodos de disparo de eventos

        protected virtual void OnActualizacionDisponible(UpdateInfo info)
        {
            ActualizacionDisponible?.Invoke(this, info);
        }

        protected virtual void OnProgresoDescarga(ProgressEventArgs args)
        {
            ProgresoDescarga?.Invoke(this, args);
        }

        protected virtual void OnError(UpdateErrorEventArgs args)
        {
            Error?.Invoke(this, args);
        }

        protected virtual void OnDescargaCompletada(string ruta)
        {
            DescargaCompletada?.Invoke(this, ruta);
        }

        #endregion

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    _cancellationTokenSource?.Cancel();
                    _cancellationTokenSource?.Dispose();
                    _httpClient?.Dispose();
                    _updateMutex?.Dispose();
                }
                _disposed = true;
            }
        }

        #endregion
    }
}
