using FacturacionWindows.Infrastructure.Configuration;
using FacturacionWindows.Models;
using FacturacionWindows.Repositories;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.AccessControl;
using System.Security.Principal;
using FacturacionWindows.Utilidades;

namespace FacturacionWindows.Services
{
    public class BackupService
    {
        private readonly IDatabaseRepository _repository;
        private const string NOMBRE_CARPETA_BACKUPS = "Copias de Seguridad Bradavel";

        // Carpeta de la app dentro del perfil local del usuario (partición C).
        private const string NOMBRE_CARPETA_APP = "Bradavel";

        // Archivo fijo (se SOBREESCRIBE en cada actualización) con la copia de seguridad de la
        // base de datos hecha justo antes de actualizar el sistema. Al elegir la carpeta en uso
        // se borran las copias con este nombre que queden en otras particiones.
        public const string NOMBRE_BACKUP_PREACTUALIZACION = "PRE_ACTUALIZACION.bak";

        // Estado de la copia previa a la actualización; se crea la primera vez que se pide.
        private BackupPreActualizacion _preActualizacion;

        public BackupService()
        {
            // Repositorio por defecto (SQL Server).
            _repository = new SqlServerDatabaseRepository();
        }

        public BackupService(IDatabaseRepository repository)
        {
            _repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        /// <summary>
        /// Crea una copia de seguridad de la base de datos en la carpeta indicada (o en la
        /// carpeta de backups del servidor si <paramref name="backupFolderPath"/> viene vacío).
        /// Todo el SQL vive en el repositorio. Devuelve un resultado; no lanza.
        /// </summary>
        public BackupResult CreateBackup(string backupFolderPath = null, string customFileName = null)
        {
            try
            {
                // The connection check comes first so that a server that cannot be reached returns
                // a clear message instead of a backup exception.
                if (!_repository.TestConnection())
                {
                    return BackupResult.CreateFailure(
                        "No se pudo conectar a la base de datos. Verifique que SQL Server esté ejecutándose y las credenciales sean correctas.");
                }

                string directorioDestino = backupFolderPath;
                if (string.IsNullOrEmpty(directorioDestino))
                {
                    // Carpeta por defecto = la que informa el repositorio.
                    directorioDestino = _repository.GetServerBackupPath();
                }
                // The check is repeated because GetServerBackupPath itself can return an empty
                // value.
                if (string.IsNullOrEmpty(directorioDestino))
                {
                    return BackupResult.CreateFailure("No se pudo determinar la carpeta de backups del servidor SQL.");
                }

                // Only a null name falls back to the generated one; an empty customFileName
                // becomes ".bak".
                string fileName = customFileName ?? AppConfig.GenerateBackupFileName();
                // For example, "copia" becomes "copia.bak", while "COPIA.BAK" is left unchanged.
                if (!fileName.EndsWith(".bak", StringComparison.OrdinalIgnoreCase))
                {
                    fileName += ".bak";
                }
                string rutaArchivoDestino = Path.Combine(directorioDestino, fileName);

                BackupResult result = _repository.CreateBackup(rutaArchivoDestino);
                return result;
            }
            catch (Exception ex)
            {
                return BackupResult.CreateFailure($"Error en el servicio de backup: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Obtiene la carpeta por defecto donde se guardarán los backups.
        /// </summary>
        public string GetDefaultBackupPath()
        {
            try
            {
                string rutaRepo = _repository.GetServerBackupPath();
                if (!string.IsNullOrEmpty(rutaRepo))
                {
                    return rutaRepo;
                }
            }
            catch
            {
                // Si falla el repositorio, continuamos con la ruta de la configuración.
            }

            return AppConfig.GetDefaultBackupPath();
        }

        /// <summary>
        /// Comprueba que el SQL Server al que apunta la conexión actual está en ESTE MISMO EQUIPO,
        /// por su nombre o por una dirección IP propia de alguna interfaz de red.
        /// </summary>
        public static bool EsSqlServerLocal()
        {
            try
            {
                string dataSource = new SqlConnectionStringBuilder(AppConfig.GetConnectionString()).DataSource;
                string host = dataSource.Trim();
                // "tcp:SERVER,1433" / "SERVER\INSTANCIA" / "SERVER,1433" -> nos quedamos con el equipo.
                if (host.StartsWith("tcp:", StringComparison.OrdinalIgnoreCase)) host = host.Substring(4);
                host = host.Split('\\')[0].Split(',')[0].Trim().Trim('[', ']');

                // Nombres que SIEMPRE significan este equipo.
                if (host == "." || host.Equals("localhost", StringComparison.OrdinalIgnoreCase) ||
                    host.Equals("(local)", StringComparison.OrdinalIgnoreCase) ||
                    host.Equals("(localdb)", StringComparison.OrdinalIgnoreCase) ||
                    host.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                    return true;

                // A host name other than this machine's name is never resolved through DNS, so an
                // alias for this machine counts as remote.
                if (!IPAddress.TryParse(host, out IPAddress destino)) return false;   // nombre no reconocido -> no asumimos local
                if (IPAddress.IsLoopback(destino)) return true;

                // The address must belong to a network interface of this machine, so an IP of a
                // different machine on the same network is not treated as local.
                return NetworkInterface.GetAllNetworkInterfaces()
                    .SelectMany(i => i.GetIPProperties().UnicastAddresses)
                    .Any(a => a.Address.Equals(destino));
            }
            catch { return false; }
        }

        /// <summary>
        /// Crea la copia de seguridad previa a la actualización. La carpeta destino se crea
        /// (con permiso para la cuenta del servicio SQL) sólo si aún no existe.
        /// </summary>
        public BackupResult CrearBackupPreActualizacion(Action<string> progreso = null)
        {
            // The instance is created once and reused, so errors noted through
            // AnotarErrorDePreparacion reach the same object that Crear uses.
            if (_preActualizacion == null)
            {
                _preActualizacion = new BackupPreActualizacion(
                    _repository,
                    ResolverUbicacionServidor,
                    EnumerarDestinosBackup,
                    carpeta =>
                    {
                        if (!Directory.Exists(carpeta))
                        {
                            Directory.CreateDirectory(carpeta);
                            // Permissions are set only when the folder is created in this call; an
                            // existing folder keeps whatever ACL it already has.
                            OtorgarPermisosCarpetaBackup(carpeta, true);
                        }
                    },
                    mensaje => LogBradavel.Escribir("WARN", "Copia previa a la actualización: " + mensaje));
            }
            return _preActualizacion.Crear(progreso);
        }

        private UbicacionIntento ResolverUbicacionServidor()
        {
            string nombreEquipo = null;
            bool grave = false;
            var datosServidor = _repository as IDatosServidorBackup;
            if (datosServidor != null)
            {
                try
                {
                    nombreEquipo = datosServidor.ObtenerNombreEquipoServidor();
                }
                catch (Exception ex)
                {
                    // The failure is logged and decided through ReglasCopiaPrevia.EsGrave; the
                    // name then falls back to the connection text.
                    grave = ReglasCopiaPrevia.EsGrave(ex);
                    LogBradavel.Escribir("WARN", "Copia previa a la actualización: el servidor no informó su nombre de equipo; se decide por el texto de la conexión: " + ex.Message);
                }
            }
            // A blank name is handled like a missing one, so both EsLocal and Servidor take the
            // fallback path.
            nombreEquipo = string.IsNullOrWhiteSpace(nombreEquipo) ? null : nombreEquipo.Trim();

            return new UbicacionIntento
            {
                EnEsteEquipo = SeleccionDestinoBackup.EsLocal(nombreEquipo, Environment.MachineName, EsSqlServerLocal),
                Servidor = nombreEquipo ?? ServidorDeLaConexion(),
                Grave = grave
            };
        }

        private static string ServidorDeLaConexion()
        {
            try
            {
                return new SqlConnectionStringBuilder(AppConfig.GetConnectionString()).DataSource;
            }
            catch
            {
                return "servidor de la base de datos";
            }
        }

        // Destinos posibles para la copia: discos fijos y extraíbles listos. Los discos USB
        // (detectados por WMI) y las unidades extraíbles se marcan como externos; en FAT32 el
        // archivo no puede pasar de 4 GB.
        private static IEnumerable<DestinoBackup> EnumerarDestinosBackup()
        {
            var unidadesUsb = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                using (var buscador = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive WHERE InterfaceType = 'USB'"))
                using (ManagementObjectCollection discos = buscador.Get())
                {
                    foreach (ManagementObject disco in discos)
                    {
                        using (disco)
                        using (ManagementObjectCollection particiones = disco.GetRelated("Win32_DiskPartition"))
                        {
                            foreach (ManagementObject particion in particiones)
                            {
                                using (particion)
                                using (ManagementObjectCollection unidadesLogicas = particion.GetRelated("Win32_LogicalDisk"))
                                {
                                    foreach (ManagementObject unidadLogica in unidadesLogicas)
                                    {
                                        using (unidadLogica)
                                        {
                                            // Logical disks are kept with a trailing backslash,
                                            // such as "E:\", so they compare equal to
                                            // DriveInfo.Name.
                                            unidadesUsb.Add(Convert.ToString(unidadLogica["DeviceID"]) + "\\");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Sin WMI no se distinguen los discos USB; se sigue con el tipo de unidad.
            }

            var destinos = new List<DestinoBackup>();
            foreach (DriveInfo unidad in DriveInfo.GetDrives())
            {
                try
                {
                    // Drives that are not ready, along with network, optical and RAM drives, are
                    // skipped. IsReady is read first because the other properties throw on a drive
                    // that is not ready.
                    if (!unidad.IsReady || (unidad.DriveType != DriveType.Fixed && unidad.DriveType != DriveType.Removable))
                    {
                        continue;
                    }
                    destinos.Add(new DestinoBackup
                    {
                        Carpeta = ObtenerCarpetaBackupParaParticion(unidad),
                        Libres = unidad.AvailableFreeSpace,
                        Externo = unidad.DriveType == DriveType.Removable || unidadesUsb.Contains(unidad.Name),
                        MaximoArchivo = unidad.DriveFormat.Equals("FAT32", StringComparison.OrdinalIgnoreCase) ? 4294967295L : long.MaxValue
                    });
                }
                catch (Exception)
                {
                    // Unidad que no responde: se omite.
                }
            }
            return destinos;
        }

        // Encuentra el disco fijo con mayor espacio efectivo para la copia previa y devuelve su
        // DriveInfo, o null si no se pudo determinar.
        public static DriveInfo ObtenerParticionConMasEspacio()
        {
            try
            {
                // Only fixed drives are considered here, unlike EnumerarDestinosBackup, which also
                // includes removable drives.
                return DriveInfo.GetDrives()
                    .Where(d => d.IsReady && d.DriveType == DriveType.Fixed)
                    .OrderByDescending(d => EspacioEfectivoParaBackup(d))
                    .FirstOrDefault();
            }
            catch
            {
                return null;
            }
        }

        // Espacio libre donde quedaría la copia, sumando el de la copia previa existente
        // (que se sobreescribe).
        private static long EspacioEfectivoParaBackup(DriveInfo particion)
        {
            try
            {
                string carpeta = ObtenerCarpetaBackupParaParticion(particion);
                // The free space is measured on the drive that actually holds the folder, which
                // for C comes from LocalApplicationData and may be on another drive.
                var unidadReal = new DriveInfo(Path.GetPathRoot(carpeta));
                long libres = unidadReal.AvailableFreeSpace;
                string copiaExistente = Path.Combine(carpeta, NOMBRE_BACKUP_PREACTUALIZACION);
                if (File.Exists(copiaExistente))
                {
                    // The existing copy will be overwritten, so its size counts as free. For
                    // example, 10 GB free plus a 3 GB old copy gives 13 GB.
                    libres += new FileInfo(copiaExistente).Length;
                }
                return libres;
            }
            catch
            {
                try
                {
                    return particion.AvailableFreeSpace;
                }
                catch
                {
                    // A drive that cannot be read scores 0 so that it sorts last instead of
                    // stopping the ordering.
                    return 0L;
                }
            }
        }

        // En la partición C la carpeta va dentro de los datos locales del usuario;
        // en las demás, en la raíz de la partición.
        private static string ObtenerCarpetaBackupParaParticion(DriveInfo particion)
        {
            // Only a drive letter starting with C gets the folder inside the profile.
            bool esParticionC = particion.Name.StartsWith("C", StringComparison.OrdinalIgnoreCase);
            if (esParticionC)
            {
                string datosLocales = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                if (!string.IsNullOrWhiteSpace(datosLocales))
                {
                    return Path.Combine(datosLocales, NOMBRE_CARPETA_APP, NOMBRE_CARPETA_BACKUPS);
                }
            }
            return Path.Combine(particion.Name, NOMBRE_CARPETA_BACKUPS);
        }

        /// <summary>
        /// Carpeta para los backups: la del servidor si SQL Server no está en este equipo; si no,
        /// la de la partición con más espacio (creada con permisos si falta), limpiando las copias
        /// previas que queden en otras particiones.
        /// </summary>
        public string ObtenerRutaBackupInteligente()
        {
            try
            {
                // For a remote server the path must be meaningful to that server, so local drives
                // are not used.
                if (!EsSqlServerLocal())
                {
                    return _repository.GetServerBackupPath();
                }

                DriveInfo particion = ObtenerParticionConMasEspacio();
                if (particion == null)
                {
                    return GetDefaultBackupPath();
                }

                string carpeta = ObtenerCarpetaBackupParaParticion(particion);
                if (!Directory.Exists(carpeta))
                {
                    Directory.CreateDirectory(carpeta);
                    OtorgarPermisosCarpetaBackup(carpeta, false);
                }
                // The cleanup runs only after the chosen folder exists, so only one pre-update
                // copy is left on the machine.
                LimpiarBackupsViejosDeOtrasParticiones(carpeta);
                return carpeta;
            }
            catch (Exception)
            {
                return GetDefaultBackupPath();
            }
        }

        private static void LimpiarBackupsViejosDeOtrasParticiones(string rutaCarpetaElegida)
        {
            try
            {
                foreach (DriveInfo unidad in DriveInfo.GetDrives())
                {
                    try
                    {
                        if (!unidad.IsReady || unidad.DriveType != DriveType.Fixed)
                        {
                            continue;
                        }
                        string carpeta = ObtenerCarpetaBackupParaParticion(unidad);
                        // The comparison is on text and ignores case. Two different strings
                        // pointing to the same folder would not be treated as equal.
                        if (string.Equals(carpeta, rutaCarpetaElegida, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        string copiaVieja = Path.Combine(carpeta, NOMBRE_BACKUP_PREACTUALIZACION);
                        if (File.Exists(copiaVieja))
                        {
                            File.Delete(copiaVieja);
                        }
                    }
                    catch (Exception)
                    {
                        // Una unidad que falla no impide limpiar las demás.
                    }
                }
                LimpiarBackupLegadoDelEscritorio(rutaCarpetaElegida);
            }
            catch (Exception)
            {
                // La limpieza es opcional.
            }
        }

        // Borra la copia previa que quedara en la carpeta del escritorio, y la carpeta si queda vacía.
        private static void LimpiarBackupLegadoDelEscritorio(string rutaCarpetaElegida)
        {
            try
            {
                string escritorio = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                if (string.IsNullOrWhiteSpace(escritorio))
                {
                    return;
                }
                string carpetaLegada = Path.Combine(escritorio, NOMBRE_CARPETA_BACKUPS);
                // If the Desktop folder is the chosen one, its copy must be kept.
                if (string.Equals(carpetaLegada, rutaCarpetaElegida, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
                string copiaLegada = Path.Combine(carpetaLegada, NOMBRE_BACKUP_PREACTUALIZACION);
                if (File.Exists(copiaLegada))
                {
                    File.Delete(copiaLegada);
                }
                // The Desktop folder is removed only when it is empty, so other files the user
                // placed there are kept.
                if (Directory.Exists(carpetaLegada) && !Directory.EnumerateFileSystemEntries(carpetaLegada).Any())
                {
                    Directory.Delete(carpetaLegada);
                }
            }
            catch (Exception)
            {
                // La limpieza es opcional.
            }
        }

        // Da permiso de modificación sobre la carpeta a la cuenta del servicio SQL; si no se
        // puede (y no se pidió sólo esa cuenta), a los usuarios autenticados.
        private void OtorgarPermisosCarpetaBackup(string rutaCarpeta, bool soloCuentaServicio = false)
        {
            try
            {
                var directorio = new DirectoryInfo(rutaCarpeta);
                string cuentaServicio = null;
                try
                {
                    // In service-only mode the account is read through ILecturasCopiaPrevia if the
                    // repository provides it, so a failure can be recorded in the pre-update
                    // state.
                    ILecturasCopiaPrevia lecturas = soloCuentaServicio ? _repository as ILecturasCopiaPrevia : null;
                    cuentaServicio = lecturas != null ? lecturas.LeerCuentaServicioSql() : _repository.ObtenerCuentaServicioSql();
                }
                catch (Exception ex)
                {
                    if (soloCuentaServicio && _preActualizacion != null) _preActualizacion.AnotarErrorDePreparacion(ex);
                }

                IdentityReference identidad = ResolverIdentidadServicio(cuentaServicio, out bool yaTieneAccesoTotal);
                // LocalSystem already has full access, so adding a rule would change nothing.
                if (yaTieneAccesoTotal)
                {
                    return;
                }

                if (identidad != null)
                {
                    try
                    {
                        AgregarPermisoModify(directorio, identidad);
                        return;
                    }
                    catch (Exception)
                    {
                        // Se intenta con los usuarios autenticados.
                    }
                }

                // In service-only mode, access is never widened to all authenticated users.
                if (soloCuentaServicio) return;

                try
                {
                    var usuariosAutenticados = new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null);
                    AgregarPermisoModify(directorio, usuariosAutenticados);
                }
                catch (Exception)
                {
                    // Sin permiso adicional.
                }
            }
            catch (Exception)
            {
                // Sin permiso adicional.
            }
        }

        private IdentityReference ResolverIdentidadServicio(string cuentaServicio, out bool yaTieneAccesoTotal)
        {
            yaTieneAccesoTotal = false;
            if (string.IsNullOrWhiteSpace(cuentaServicio))
            {
                return null;
            }

            string cuenta = cuentaServicio.Trim();
            string cuentaMayusculas = cuenta.ToUpperInvariant();

            // Account names are compared in upper case with the invariant culture, so
            // "LocalSystem" and "localsystem" give the same result.
            if (cuentaMayusculas == "LOCALSYSTEM" || cuentaMayusculas == "SYSTEM" || cuentaMayusculas == "NT AUTHORITY\\SYSTEM")
            {
                yaTieneAccesoTotal = true;
                return null;
            }
            if (cuentaMayusculas == "NT AUTHORITY\\NETWORK SERVICE" || cuentaMayusculas == "NT AUTHORITY\\NETWORKSERVICE" ||
                cuentaMayusculas == "NETWORK SERVICE" || cuentaMayusculas == "NETWORKSERVICE")
            {
                return new SecurityIdentifier(WellKnownSidType.NetworkServiceSid, null);
            }
            if (cuentaMayusculas == "NT AUTHORITY\\LOCAL SERVICE" || cuentaMayusculas == "NT AUTHORITY\\LOCALSERVICE" ||
                cuentaMayusculas == "LOCAL SERVICE" || cuentaMayusculas == "LOCALSERVICE")
            {
                return new SecurityIdentifier(WellKnownSidType.LocalServiceSid, null);
            }
            // Any other account is passed as an NTAccount without being translated; an unknown
            // name makes the rule fail, and then the fallback to authenticated users applies.
            return new NTAccount(cuenta);
        }

        private void AgregarPermisoModify(DirectoryInfo directorio, IdentityReference identidad)
        {
            DirectorySecurity seguridad = directorio.GetAccessControl();
            // Inheritance to subfolders and files lets the SQL service write the .bak file created
            // inside the folder.
            seguridad.AddAccessRule(new FileSystemAccessRule(
                identidad,
                FileSystemRights.Modify,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None,
                AccessControlType.Allow));
            directorio.SetAccessControl(seguridad);
        }

        public bool TestDatabaseConnection()
        {
            try
            {
                return _repository.TestConnection();
            }
            catch
            {
                return false;
            }
        }

        public string GetDatabaseInfo()
        {
            try
            {
                string nombreBase = AppConfig.GetDatabaseName();
                double tamanoMB = _repository.GetDatabaseSizeMB();
                // The size is read before the connection test, so a size failure lands in the
                // catch instead of reporting "not connected".
                bool conectado = _repository.TestConnection();

                if (!conectado)
                {
                    return "Base de datos: " + nombreBase + "\nEstado: ❌ No conectado";
                }
                if (tamanoMB > 0d)
                {
                    return string.Format("Base de datos: {0}\nEstado: ✓ Conectado\nTamaño: {1:F2} MB", nombreBase, tamanoMB);
                }
                return "Base de datos: " + nombreBase + "\nEstado: ✓ Conectado\nTamaño: No disponible";
            }
            catch (Exception ex)
            {
                return "Error al obtener información: " + ex.Message;
            }
        }
    }

    internal sealed class DestinoBackup
    {
        internal string Carpeta;
        internal long Libres;
        internal bool Externo;
        internal long MaximoArchivo = long.MaxValue;
    }
}
