/*
 * Makes the backup that must exist before an update, and reports one of three outcomes: created
 * and verified, failed with nothing left half-done, or uncertain. Crear resolves where the attempt
 * runs. CrearSegunUbicacion reads the database identity, settles any attempt left from an earlier
 * call and checks server backup activity. When the attempt runs on this machine it tries its disks
 * first, and otherwise, or when those disks fail, it uses the server's backup folder with its two
 * fixed slot files. Each attempt goes through Ejecutar, Conciliar and ComprobarYResolver, which
 * read the file header back and verify the set before any file is accepted, renamed or deleted.
 * Fields kept between calls let a retry resume the unsettled attempt instead of starting a second
 * backup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using FacturacionWindows.Models;
using FacturacionWindows.Repositories;

namespace FacturacionWindows.Services
{
    /// <summary>
    /// Crea la copia de seguridad que la actualización exige antes de aplicar cambios.
    ///
    /// En la carpeta de copias del servidor se usan solo dos archivos por base de datos,
    /// PRE_ACTUALIZACION_&lt;nombre&gt;_A.bak y PRE_ACTUALIZACION_&lt;nombre&gt;_B.bak.
    /// </summary>
    internal sealed class BackupPreActualizacion
    {
        /// <summary>
        /// Used whole as an uncertain result when another backup is running on the server, and
        /// appended by DescribirPendiente when activity reads EnCurso.
        /// </summary>
        internal const string MENSAJE_ESPERA =
            "El servidor está haciendo o comprobando otra copia de seguridad en este momento; puede ser de otra base o una tarea " +
            "programada. Espere a que termine y elija Volver a comprobar.";

        /// <summary>
        /// Probed by type test for IInspectorBackup, IDatosServidorBackup and ILecturasCopiaPrevia;
        /// without IInspectorBackup every call ends in a failure before touching any file.
        /// </summary>
        private readonly IDatabaseRepository repository;
        /// <summary>
        /// Called once at the start of each Crear; a null return is replaced by a default
        /// UbicacionIntento, and an exception becomes a failure result.
        /// </summary>
        private readonly Func<UbicacionIntento> ubicar;
        /// <summary>
        /// Re-enumerated on every attempt on this machine, so disks added between calls are seen.
        /// </summary>
        private readonly Func<IEnumerable<DestinoBackup>> destinos;
        /// <summary>
        /// Invoked with each disk folder before it is probed; an exception from it is caught per
        /// disk and only skips that disk.
        /// </summary>
        private readonly Action<string> preparar;
        /// <summary>
        /// Optional log sink; Registrar tolerates null, so logging is simply dropped.
        /// </summary>
        private readonly Action<string> registrar;

        /// <summary>
        /// The fixed flag is wrapped in a lambda that builds a fresh UbicacionIntento on every
        /// call, with only EnEsteEquipo set, so Servidor stays null and Grave false.
        /// </summary>
        internal BackupPreActualizacion(
            IDatabaseRepository repository,
            bool local,
            Func<IEnumerable<DestinoBackup>> destinos,
            Action<string> preparar,
            Action<string> registrar = null)
            : this(repository, () => new UbicacionIntento {EnEsteEquipo = local}, destinos, preparar, registrar)
        {
        }

        internal BackupPreActualizacion(
            IDatabaseRepository repository,
            Func<UbicacionIntento> ubicar,
            Func<IEnumerable<DestinoBackup>> destinos,
            Action<string> preparar,
            Action<string> registrar = null)
        {
            // Arguments are stored as given, without null checks; a null ubicar throws inside
            // Crear's try and turns into a failure result.
            this.repository = repository;
            this.ubicar = ubicar;
            this.destinos = destinos;
            this.preparar = preparar;
            this.registrar = registrar;
        }

        /// <summary>
        /// Attempt whose outcome was not settled; it survives between Crear calls so the next call
        /// reconciles it first and does not start another backup over it.
        /// </summary>
        private IntentoPendiente pendiente;
        /// <summary>
        /// Verification of an older slot that got no answer; while it is set, new work waits until
        /// activity reads SinActividad.
        /// </summary>
        private ComprobacionPendiente comprobacionPendiente;
        /// <summary>
        /// Set during a call by any grave exception, response or activity read; Crear reseeds it at
        /// the start from the Grave flags of the pending records.
        /// </summary>
        private bool graveDelIntento;
        /// <summary>
        /// inspector, identidad and marca are reassigned by CrearSegunUbicacion on every call; the
        /// other methods read them and must only run after that.
        /// </summary>
        private IInspectorBackup inspector;
        private IdentidadBase identidad;
        private string marca;
        /// <summary>
        /// True while the current attempt runs in a folder on this machine; cleared on switching to
        /// the server folder or when an accepted copy is not visible here.
        /// </summary>
        private bool modoDelIntento;
        /// <summary>
        /// Set by Aceptar when a verified local copy is not visible here; it makes
        /// CrearSegunUbicacion skip the local disks and go straight to the server folder.
        /// </summary>
        private bool seguirComoCaja;
        /// <summary>
        /// Paths this instance has written to, compared case-insensitively. An incomplete file may
        /// be overwritten or deleted only if its path is here. The set is never cleared.
        /// </summary>
        private readonly HashSet<string> acreditados = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Ensures the unknown-activity warning is logged only once per instance.
        /// </summary>
        private bool avisoActividad;

        /// <summary>
        /// Earlier naming with eight digits, six digits and 32 hex characters but no marca; such
        /// files count as previous copies that may be cleaned up.
        /// </summary>
        private static readonly Regex PatronExclusivoAnterior =
            new Regex(@"\APRE_ACTUALIZACION_\d{8}_\d{6}_[0-9a-f]{32}\.bak\z",
                RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        /// <summary>
        /// Matches what follows "PRE_ACTUALIZACION_&lt;marca&gt;_" in the names IntentarLocal
        /// builds: the yyyyMMdd_HHmmss stamp and a GUID in "N" format, which is 32 hex characters.
        /// </summary>
        private static readonly Regex PatronSufijoIntento =
            new Regex(@"\A\d{8}_\d{6}_[0-9a-f]{32}\.bak\z",
                RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        /// <summary>
        /// Entry point. It never throws: every outcome, exceptions included, comes back as a
        /// BackupResult with Servidor and EnEsteEquipo filled in.
        /// </summary>
        internal BackupResult Crear(Action<string> progreso)
        {
            UbicacionIntento ubicacion = null;
            // Per-call flags are reset, but gravity carries over from any attempt or verification
            // still pending from earlier calls.
            modoDelIntento = false;
            seguirComoCaja = false;
            graveDelIntento = (pendiente != null && pendiente.Grave) ||
                (comprobacionPendiente != null && comprobacionPendiente.Grave);

            BackupResult resultado;
            try
            {
                ubicacion = ubicar() ?? new UbicacionIntento();
                if (ubicacion.Grave)
                    graveDelIntento = true;
                modoDelIntento = ubicacion.EnEsteEquipo;
                resultado = CrearSegunUbicacion(ubicacion, progreso);
            }
            catch (Exception ex)
            {
                // Catches everything, including exceptions from ubicar and exceptions rethrown by
                // CrearEnEsteEquipo while an attempt is pending.
                AnotarGravedad(ex);
                resultado = BackupResult.CreateFailure(ex.Message, ex);
            }

            if (!resultado.Success)
            {
                // If an earlier attempt or verification is still open, a failure cannot be final,
                // because that work may still be running on the server.
                if (pendiente != null || comprobacionPendiente != null)
                    resultado.ResultadoIncierto = true;
                if (resultado.ErrorGrave)
                    graveDelIntento = true;
                // Gravity is also written back into the pending records, so later calls keep
                // reporting it until those records are settled.
                if (graveDelIntento)
                {
                    resultado.ErrorGrave = true;
                    if (pendiente != null)
                        pendiente.Grave = true;
                    if (comprobacionPendiente != null)
                        comprobacionPendiente.Grave = true;
                }
            }

            // ubicacion is null only when ubicar threw.
            resultado.Servidor = ubicacion != null ? ubicacion.Servidor : null;
            resultado.EnEsteEquipo = modoDelIntento;
            return resultado;
        }

        private BackupResult CrearSegunUbicacion(UbicacionIntento ubicacion, Action<string> progreso)
        {
            // Header reads, verification, activity reads and the backup itself all go through this
            // interface.
            inspector = repository as IInspectorBackup;
            if (inspector == null)
                return BackupResult.CreateFailure("No está disponible la inspección de las copias del servidor.", null);

            try
            {
                identidad = inspector.ObtenerIdentidad();
            }
            catch (Exception ex)
            {
                AnotarGravedad(ex);
                return BackupResult.CreateFailure("No se pudo leer la identidad de la base de datos: " + ex.Message, ex);
            }

            if (identidad == null || string.IsNullOrWhiteSpace(identidad.Base))
                return BackupResult.CreateFailure("El servidor no informó la identidad de la base de datos.", null);
            // marca goes into every file name built or searched for below, so all files of one
            // database share it.
            marca = ReglasCopiaPrevia.Marca(identidad);
            // With no family, PuedeDestruir is always false, so no file is deleted or replaced
            // during this call.
            if (!identidad.Familia.HasValue)
                Registrar("El servidor no informó la familia de la base: no se retirará ni se reemplazará ninguna copia " +
                    "anterior. Desde otro computador solo se puede copiar mientras falte alguno de los dos archivos de " +
                    "esta base en el servidor.");

            // A non-null result with seguir false ends the call. With seguir true the earlier
            // attempt is known to have failed and was cleared, so a new one may start. A null
            // result, an accepted copy not visible here, also falls through.
            if (pendiente != null)
            {
                bool seguir;
                BackupResult decidido = Conciliar(pendiente, ubicacion.EnEsteEquipo, out seguir);
                if (decidido != null && !seguir)
                    return decidido;
            }

            // Checked before any new verification or backup, so the call never adds load while the
            // server is already copying.
            EstadoActividadBackup enCurso = Actividad();
            if (enCurso == EstadoActividadBackup.EnCurso)
                return SinConfirmar(MENSAJE_ESPERA, false);

            if (comprobacionPendiente != null)
            {
                // The old verification is forgotten only when activity is positively idle; an
                // unknown state keeps blocking, because that verification may still be running.
                if (enCurso != EstadoActividadBackup.SinActividad)
                    return SinConfirmar("No se pudo confirmar si terminó la comprobación de la copia anterior " +
                        comprobacionPendiente.Ruta + ". Bradavel no pudo comprobar la actividad de copias del servidor, " +
                        "así que no envía otra comprobación ni otra copia. " + "Espere y elija Volver a comprobar. Si no " +
                        "cambia, llame a soporte.", false);
                comprobacionPendiente = null;
            }

            // When the local path returns null, no local disk was usable, and execution falls
            // through to the server folder.
            if (ubicacion.EnEsteEquipo && !seguirComoCaja)
            {
                BackupResult local = CrearEnEsteEquipo(progreso);
                if (local != null)
                    return local;
            }

            modoDelIntento = false;
            return IntentarRemoto(progreso);
        }

        /// <summary>
        /// Returns null to tell the caller to use the server folder, for example when three disks
        /// exist but SQL Server sees none of them. With an empty ordered list it returns a failure
        /// from DescribirFalta.
        /// </summary>
        private BackupResult CrearEnEsteEquipo(Action<string> progreso)
        {
            long necesario = SeleccionDestinoBackup.EspacioNecesario(TamanoParaEstimar());
            List<DestinoBackup> todos = destinos().ToList();
            List<DestinoBackup> ordenados = SeleccionDestinoBackup.Ordenar(todos, necesario);

            // Looks at every disk, not only the ordered ones, so a file in use anywhere blocks the
            // attempt.
            string archivoEnUso = ArchivoEnUso(todos);
            if (archivoEnUso != null)
                return SinConfirmar("Hay un archivo de copia de esta base en uso: " + archivoEnUso +
                    ". Espere a que termine y elija Volver a comprobar.", false);

            string ultimoError = null;
            bool alguno = false;
            foreach (DestinoBackup disco in ordenados)
            {
                BackupResult resultado;
                try
                {
                    preparar(disco.Carpeta);
                    // A disk SQL Server cannot see is skipped and remembered only as the last
                    // error.
                    if (!CarpetaVistaPorSql(disco.Carpeta))
                    {
                        ultimoError = "SQL Server no ve la carpeta " + disco.Carpeta + " de este computador.";
                        continue;
                    }
                    alguno = true;
                    resultado = IntentarLocal(disco.Carpeta, progreso);
                }
                catch (Exception ex)
                {
                    // Once an attempt has been registered in pendiente, the exception is rethrown
                    // so Crear reports it as uncertain; before that the next disk is tried.
                    AnotarGravedad(ex);
                    if (pendiente != null)
                        throw;
                    ultimoError = ex.Message;
                    continue;
                }

                // Null from IntentarLocal means the verified copy is not visible here; clearing
                // alguno makes the code below hand over to the server folder.
                if (resultado == null)
                {
                    alguno = false;
                    break;
                }
                // An uncertain result also stops the loop, since writing to another disk could run
                // two backups at once.
                if (resultado.Success || resultado.ResultadoIncierto)
                    return resultado;
                ultimoError = resultado.Message;
                // The next disk is tried only when activity reads SinActividad; EnCurso or an
                // unknown state stops the loop with a failure that keeps ErrorGrave.
                if (Actividad() != EstadoActividadBackup.SinActividad)
                {
                    BackupResult detenido = BackupResult.CreateFailure(
                        resultado.Message + Environment.NewLine + Environment.NewLine +
                        "Bradavel no intentó en otro disco porque no pudo comprobar que el servidor no esté haciendo otra copia.",
                        resultado.Exception);
                    detenido.ErrorGrave = resultado.ErrorGrave;
                    return detenido;
                }
            }

            // Disks were listed but none was accepted, so the server folder is the only remaining
            // place.
            if (ordenados.Count > 0 && !alguno)
            {
                // Ningún disco de este computador sirvió: la copia se hace en la carpeta de copias del servidor.
                Registrar("SQL Server no ve los discos de este computador: la copia se hace en la carpeta de copias del servidor.");
                return null;
            }
            return BackupResult.CreateFailure(
                SeleccionDestinoBackup.DescribirFalta(todos, necesario, ultimoError), null);
        }

        /// <summary>
        /// Prefers the used data space when it is finite and positive. Otherwise it uses the
        /// allocated size from ILecturasCopiaPrevia, or GetDatabaseSizeMB when that interface is
        /// absent. A failure reading the allocated size throws, which ends the call through Crear's
        /// catch.
        /// </summary>
        private double TamanoParaEstimar()
        {
            if (repository is IDatosServidorBackup datos)
            {
                try
                {
                    double usado = datos.ObtenerEspacioUsadoDatosMB();
                    if (!double.IsNaN(usado) && !double.IsInfinity(usado) && usado > 0)
                        return usado;
                    Registrar("El servidor no informó el espacio usado de la base; la copia se estima con el tamaño asignado.");
                }
                catch (Exception ex)
                {
                    AnotarGravedad(ex);
                    Registrar("No se pudo leer el espacio usado de la base; la copia se estima con el tamaño asignado: " + ex.Message);
                }
            }
            if (!(repository is ILecturasCopiaPrevia lecturas))
                return repository.GetDatabaseSizeMB();
            try
            {
                return lecturas.LeerTamanoAsignadoMB();
            }
            catch (Exception ex)
            {
                AnotarGravedad(ex);
                throw new InvalidOperationException(
                    "No se pudo leer el tamaño de la base de datos: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Skips null, unrooted and missing folders, and folders that cannot be listed. It returns
        /// the first file matching the database's name pattern whose header reads as in use, or
        /// null.
        /// </summary>
        private string ArchivoEnUso(IEnumerable<DestinoBackup> revisados)
        {
            foreach (DestinoBackup disco in revisados)
            {
                if (disco == null || !Path.IsPathRooted(disco.Carpeta) || !Directory.Exists(disco.Carpeta))
                    continue;
                string[] archivos;
                try
                {
                    archivos = Directory.GetFiles(disco.Carpeta, "PRE_ACTUALIZACION_" + marca + "*.bak");
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    Registrar("No se pudo revisar " + disco.Carpeta + ": " + ex.Message);
                    continue;
                }
                foreach (string ruta in archivos)
                    if (ReglasCopiaPrevia.EnUso(LeerEncabezado(ruta)))
                        return ruta;
            }
            return null;
        }

        /// <summary>
        /// Escribe un archivo de prueba en la carpeta y comprueba, leyendo su encabezado desde el
        /// servidor, que SQL Server lo ve sin tomarlo por una copia. Después retira la prueba.
        /// </summary>
        private bool CarpetaVistaPorSql(string carpeta)
        {
            // The .tmp extension keeps the probe out of every *.bak search in this class.
            string prueba = Path.Combine(carpeta,
                "PRE_ACTUALIZACION_sonda_" + Guid.NewGuid().ToString("N") + ".tmp");
            List<byte> contenido = new List<byte>();
            // Four GUIDs give 64 random bytes, content that cannot be a valid backup header.
            for (int i = 0; i < 4; i++)
                contenido.AddRange(Guid.NewGuid().ToByteArray());
            // A write error here propagates to the caller's per-disk catch. The finally below
            // always tries to delete the probe and only logs when it cannot.
            File.WriteAllBytes(prueba, contenido.ToArray());
            try
            {
                return ReglasCopiaPrevia.ArchivoVistoSinSerCopia(LeerEncabezado(prueba));
            }
            finally
            {
                try { File.Delete(prueba); }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                { Registrar("No se pudo retirar la sonda " + prueba + ": " + ex.Message); }
            }
        }

        /// <summary>
        /// Builds a name of the form
        /// PRE_ACTUALIZACION_&lt;marca&gt;_&lt;yyyyMMdd&gt;_&lt;HHmmss&gt;_&lt;32 hex&gt;.bak,
        /// which fits PatronSufijoIntento so RetirarAnteriores can clean it up later.
        /// </summary>
        private BackupResult IntentarLocal(string carpeta, Action<string> progreso)
        {
            // Nunca se escribe sobre PRE_ACTUALIZACION_<marca>.bak: cada intento usa un nombre nuevo
            // y la última copia comprobada se conserva hasta que la nueva quede comprobada.
            string ruta = Path.Combine(carpeta,
                "PRE_ACTUALIZACION_" + marca + "_" +
                DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + Guid.NewGuid().ToString("N") + ".bak");
            // Both the file system and the server header must show no file there; anything other
            // than NoExiste refuses the attempt.
            if (File.Exists(ruta) ||
                ReglasCopiaPrevia.EstadoDe(LeerEncabezado(ruta), identidad) != EstadoArchivoBackup.NoExiste)
                return BackupResult.CreateFailure(
                    "No se pudo confirmar que el destino de la copia es un archivo nuevo: " + ruta, null);
            progreso?.Invoke(carpeta);
            // Identificador is handed to the backup and later compared by ContenidoDe with the set
            // name in the header, to tell this attempt's set from any other.
            return Ejecutar(new IntentoPendiente
            {
                Ruta = ruta,
                Carpeta = carpeta,
                Local = true,
                Identificador = ReglasCopiaPrevia.NuevoIdentificador()
            });
        }

        /// <summary>
        /// La copia se hace en la carpeta de copias que informa el servidor, en uno de los dos
        /// archivos fijos de esta base.
        /// </summary>
        private BackupResult IntentarRemoto(Action<string> progreso)
        {
            // Prefers ILecturasCopiaPrevia, whose read failure becomes a failure result, and
            // otherwise asks the repository for the server backup path.
            string carpeta;
            if (repository is ILecturasCopiaPrevia lecturasRuta)
            {
                try
                {
                    carpeta = lecturasRuta.LeerCarpetaDeCopias();
                }
                catch (Exception ex)
                {
                    AnotarGravedad(ex);
                    return BackupResult.CreateFailure(
                        "No se pudo leer la carpeta de copias del servidor: " + ex.Message, ex);
                }
            }
            else
                carpeta = repository.GetServerBackupPath();
            if (string.IsNullOrWhiteSpace(carpeta))
                return BackupResult.CreateFailure(
                    "No se encontró una carpeta de respaldo en el servidor. Para detectar una USB, " +
                    "conecte la memoria y abra Bradavel en el servidor.", null);

            string primero = Path.Combine(carpeta, "PRE_ACTUALIZACION_" + marca + "_A.bak");
            string segundo = Path.Combine(carpeta, "PRE_ACTUALIZACION_" + marca + "_B.bak");
            // Both slots are read before any decision, so one in use or unreadable is taken into
            // account before the other is chosen.
            Hueco[] huecos = { LeerHueco(primero), LeerHueco(segundo) };

            foreach (Hueco hueco in huecos)
                if (ReglasCopiaPrevia.EnUso(hueco.Lectura))
                    return SinConfirmar(
                        "Hay un archivo de copia de esta base en uso en el servidor: " + hueco.Ruta +
                        ". Espere a que termine y elija Volver a comprobar.", false);

            // A slot that does not exist is always taken first, and then none of the checks below
            // apply, including the family requirement.
            Hueco libre = huecos.FirstOrDefault(h => h.Estado == EstadoArchivoBackup.NoExiste);
            if (libre == null)
            {
                Hueco protegido = null;
                // Own complete slots are verified newest first, by Terminado. The first valid one
                // becomes protegido and the loop stops, so the other keeps Comprobacion null.
                foreach (Hueco hueco in huecos.Where(h => h.Estado == EstadoArchivoBackup.PropioCompleto)
                                              .OrderByDescending(h => h.Conjunto.Terminado ?? DateTime.MinValue))
                {
                    hueco.Comprobacion = Comprobar(hueco.Ruta, hueco.Conjunto, out RespuestaSqlBackup respuestaHueco);
                    if (hueco.Comprobacion == EstadoComprobacionBackup.Valida)
                    {
                        protegido = hueco;
                        break;
                    }
                    // When a verification gets no answer it may still be running, so it is
                    // recorded as comprobacionPendiente and the call stops without writing.
                    if (ReglasCopiaPrevia.SinRespuesta(respuestaHueco))
                    {
                        comprobacionPendiente = new ComprobacionPendiente
                        {
                            Ruta = hueco.Ruta,
                            Grave = ReglasCopiaPrevia.EsGrave(respuestaHueco)
                        };
                        return SinConfirmar("No se pudo confirmar la comprobación de la copia anterior " +
                            hueco.Ruta + "; puede seguir en curso en el servidor. Espere y elija Volver a comprobar." +
                            (string.IsNullOrWhiteSpace(respuestaHueco.Mensaje)
                                ? "" : Environment.NewLine + "Detalle: " + respuestaHueco.Mensaje), comprobacionPendiente.Grave);
                    }
                }

                // Picks the lowest non-negative rank, and the older Terminado on a tie. For
                // example, with A valid and protected and B own complete but unverified, B gets
                // rank 3 and is overwritten while A is kept.
                libre = huecos.Where(h => RangoParaEscribir(h, protegido) >= 0)
                              .OrderBy(h => RangoParaEscribir(h, protegido))
                              .ThenBy(h => h.Conjunto != null ? h.Conjunto.Terminado ?? DateTime.MinValue : DateTime.MinValue)
                              .FirstOrDefault();

                if (libre == null)
                    return BackupResult.CreateFailure(DescribirHuecos(huecos, protegido), null);
                // Replacing an existing slot needs the family, and activity that reads
                // SinActividad, checked in that order.
                if (!identidad.Familia.HasValue)
                    return BackupResult.CreateFailure(
                        "Desde este computador no se puede reemplazar un archivo del servidor, porque el servidor no " +
                        "informó la familia de la base de datos. Los dos archivos de copia de esta base se conservan: " +
                        huecos[0].Ruta + " y " + huecos[1].Ruta + ". Llame a soporte.", null);

                EstadoActividadBackup actividadHueco = Actividad();
                if (actividadHueco == EstadoActividadBackup.EnCurso)
                    return SinConfirmar(MENSAJE_ESPERA, false);
                if (actividadHueco != EstadoActividadBackup.SinActividad)
                    return BackupResult.CreateFailure(
                        "Desde este computador no se puede reemplazar una copia anterior del servidor, porque no se pudo " +
                        "comprobar que el servidor no esté haciendo otra copia. Los dos archivos de copia de esta base se " +
                        "conservan: " + huecos[0].Ruta + " y " + huecos[1].Ruta + ". Llame a soporte.", null);
            }

            progreso?.Invoke(carpeta);
            // ConjuntoPrevio is the GUID of the set being overwritten, so ContenidoDe can see when
            // the old set is still there and the backup did not write.
            IntentoPendiente intento = new IntentoPendiente
            {
                Ruta = libre.Ruta,
                Carpeta = carpeta,
                Local = false,
                Identificador = ReglasCopiaPrevia.NuevoIdentificador(),
                ConjuntoPrevio = libre.Conjunto?.Conjunto
            };
            return Ejecutar(intento);
        }

        /// <summary>
        /// Conjunto is filled only for PropioCompleto, taken as the first set of the header.
        /// </summary>
        private Hueco LeerHueco(string ruta)
        {
            LecturaEncabezado lectura = LeerEncabezado(ruta);
            EstadoArchivoBackup estado = ReglasCopiaPrevia.EstadoDe(lectura, identidad);
            return new Hueco
            {
                Ruta = ruta,
                Lectura = lectura,
                Estado = estado,
                Conjunto = estado == EstadoArchivoBackup.PropioCompleto ? lectura.Conjuntos[0] : null
            };
        }

        /// <summary>
        /// A lower non-negative rank means a better slot, and -1 excludes it. A credited incomplete
        /// file ranks 1. A verified-invalid copy ranks 2. An unverified copy ranks 3, and only when
        /// another slot is protected. The protected slot, foreign, unreadable and uncredited
        /// incomplete files are excluded.
        /// </summary>
        private int RangoParaEscribir(Hueco hueco, Hueco protegido)
        {
            if (ReferenceEquals(hueco, protegido))
                return -1;
            if (hueco.Estado == EstadoArchivoBackup.Incompleto)
                return acreditados.Contains(hueco.Ruta) ? 1 : -1;
            if (hueco.Estado != EstadoArchivoBackup.PropioCompleto)
                return -1;
            if (hueco.Comprobacion == EstadoComprobacionBackup.InvalidaComprobada)
                return 2;
            return protegido != null && hueco.Comprobacion == null ? 3 : -1;
        }

        /// <summary>
        /// One line per slot, with the reason it was not written. In a slot marked AjenoOMixto, a
        /// missing family explains why the copy could not be identified as this database's.
        /// </summary>
        private string DescribirHuecos(IEnumerable<Hueco> huecos, Hueco protegido)
        {
            StringBuilder detalles = new StringBuilder(
                "Desde este computador no se pudo crear la copia: en la carpeta de copias del servidor " +
                "no hay un archivo donde escribir sin riesgo.");
            foreach (Hueco hueco in huecos)
            {
                string quee;
                if (ReferenceEquals(hueco, protegido))
                    quee = "es la última copia comprobada de esta base y se conserva";
                else if (hueco.Estado == EstadoArchivoBackup.PropioCompleto)
                    quee = "no se pudo comprobar si esta copia es válida";
                else if (hueco.Estado == EstadoArchivoBackup.AjenoOMixto)
                    quee = identidad == null || identidad.Familia.HasValue
                        ? "contiene copias que no son solo de esta base"
                        : "el servidor no informó la familia de la base de datos, y sin ella Bradavel no puede comprobar " +
                          "que esta copia sea de esta base";
                else if (hueco.Estado == EstadoArchivoBackup.Incompleto)
                    quee = "es una copia incompleta que Bradavel no puede identificar como suya";
                else
                    quee = "no se pudo leer" +
                        (hueco.Lectura != null && hueco.Lectura.Respuesta != null && !string.IsNullOrWhiteSpace(hueco.Lectura.Respuesta.Mensaje)
                            ? " (" + hueco.Lectura.Respuesta.Mensaje + ")" : "");
                detalles.Append(Environment.NewLine).Append("- ").Append(hueco.Ruta).Append(": ").Append(quee).Append('.');
            }
            detalles.Append(Environment.NewLine).Append("Ningún archivo se modificó. Llame a soporte.");
            return detalles.ToString();
        }

        /// <summary>
        /// pendiente and the credited path are set before the backup call, so an exception thrown
        /// by it leaves the attempt open for the next call.
        /// </summary>
        private BackupResult Ejecutar(IntentoPendiente intento)
        {
            pendiente = intento;
            acreditados.Add(intento.Ruta);
            BackupResult ejecucion = inspector.CrearBackupDeIntento(intento.Ruta, intento.Identificador);
            if (ejecucion.ErrorGrave)
            {
                intento.Grave = true;
                graveDelIntento = true;
            }
            // A clean failure clears the attempt and removes any partial file it can. Success or
            // uncertainty goes on to reconcile, with the server message passed only when
            // uncertain.
            if (!ejecucion.Success && !ejecucion.ResultadoIncierto)
            {
                pendiente = null;
                RetirarResiduo(intento, modoDelIntento, false);
                return ejecucion;
            }

            intento.BackupConfirmado = ejecucion.Success;
            bool seguir;
            return Conciliar(intento, modoDelIntento, out seguir, ejecucion.Success ? null : ejecucion.Message);
        }

        /// <summary>
        /// Activity is read before the header. The header's content decides the case: this
        /// attempt's set is verified, unless the server is still copying.
        /// </summary>
        private BackupResult Conciliar(IntentoPendiente intento, bool enEsteEquipo, out bool seguir, string detalle = null)
        {
            seguir = false;
            EstadoActividadBackup estado = Actividad();
            LecturaEncabezado lectura = LeerEncabezado(intento.Ruta);
            ConjuntoBackup conjunto;
            ContenidoIntento contenido = ContenidoDe(intento, lectura, out conjunto);

            if (contenido == ContenidoIntento.DeEsteIntento)
            {
                intento.BackupConfirmado = true;
                if (estado == EstadoActividadBackup.EnCurso)
                    return SinConfirmar(MENSAJE_ESPERA, intento.Grave);
                return ComprobarYResolver(intento, conjunto, enEsteEquipo, out seguir);
            }

            // Unknown content, a backup the server already confirmed, or activity that is not idle
            // keeps the attempt open and reports it as uncertain.
            if (contenido == ContenidoIntento.Desconocido || intento.BackupConfirmado ||
                estado != EstadoActividadBackup.SinActividad)
                return SinConfirmar(DescribirPendiente(intento, contenido, estado, detalle), intento.Grave);

            // The failure is now known: the attempt is closed, an incomplete file is removed, and
            // seguir lets the caller start fresh. For example, a slot still holding ConjuntoPrevio
            // with idle activity ends here.
            pendiente = null;
            if (contenido == ContenidoIntento.Incompleto)
                RetirarResiduo(intento, enEsteEquipo, false);
            seguir = true;
            BackupResult fallo = BackupResult.CreateFailure(DescribirFallo(intento, contenido, detalle), null);
            fallo.ErrorGrave = intento.Grave;
            return fallo;
        }

        /// <summary>
        /// Valid closes the attempt and accepts it. An unknown result keeps it open. Invalid closes
        /// it and tries to delete the file; seguir is true only when removal was allowed, and
        /// otherwise the message says the file is kept.
        /// </summary>
        private BackupResult ComprobarYResolver(IntentoPendiente intento, ConjuntoBackup conjunto, bool enEsteEquipo, out bool seguir)
        {
            seguir = false;
            EstadoComprobacionBackup comprobacion = Comprobar(intento.Ruta, conjunto, out RespuestaSqlBackup comprobado);
            if (ReglasCopiaPrevia.EsGrave(comprobado))
                intento.Grave = true;
            string detalle = comprobado != null && !string.IsNullOrWhiteSpace(comprobado.Mensaje)
                ? comprobado.Mensaje : "sin detalle del servidor";

            if (comprobacion == EstadoComprobacionBackup.Valida)
            {
                pendiente = null;
                return Aceptar(intento, enEsteEquipo);
            }

            if (comprobacion == EstadoComprobacionBackup.Desconocida)
                return SinConfirmar("La copia se creó, pero no se pudo comprobar: " + detalle, intento.Grave);

            pendiente = null;
            seguir = RetirarResiduo(intento, enEsteEquipo, true);
            BackupResult invalida = BackupResult.CreateFailure(
                "La copia se creó pero no pasó la comprobación: " + detalle +
                    (seguir ? "" : Environment.NewLine + "El archivo se conserva: " + intento.Ruta),
                null);
            invalida.ErrorGrave = intento.Grave;
            return invalida;
        }

        /// <summary>
        /// The order of the tests matters. A missing or incomplete file is reported first. A header
        /// that is unknown, or does not hold exactly one complete set, is Desconocido. The previous
        /// set's GUID is checked before the name, so an overwritten slot that still holds the old
        /// set is never taken for this attempt.
        /// </summary>
        private ContenidoIntento ContenidoDe(IntentoPendiente intento, LecturaEncabezado lectura, out ConjuntoBackup conjunto)
        {
            conjunto = null;
            EstadoArchivoBackup estado = ReglasCopiaPrevia.EstadoDe(lectura, identidad);
            if (estado == EstadoArchivoBackup.NoExiste)
                return ContenidoIntento.NoExiste;
            if (estado == EstadoArchivoBackup.Incompleto)
                return ContenidoIntento.Incompleto;
            if (estado == EstadoArchivoBackup.Desconocido || lectura.Conjuntos.Count != 1)
                return ContenidoIntento.Desconocido;

            ConjuntoBackup propio = lectura.Conjuntos[0];
            if (!ReglasCopiaPrevia.EsCopiaCompleta(propio))
                return ContenidoIntento.Desconocido;
            if (intento.ConjuntoPrevio.HasValue && propio.Conjunto == intento.ConjuntoPrevio)
                return ContenidoIntento.ConjuntoAnterior;
            if (string.Equals(propio.Nombre, intento.Identificador, StringComparison.Ordinal) &&
                ReglasCopiaPrevia.MismaBase(propio, identidad))
            {
                conjunto = propio;
                return ContenidoIntento.DeEsteIntento;
            }
            // A set that is neither this attempt's nor the previous one counts as another
            // attempt's only when the file is own-complete; foreign or mixed files stay unknown.
            return estado == EstadoArchivoBackup.PropioCompleto
                ? ContenidoIntento.DeOtroIntento : ContenidoIntento.Desconocido;
        }

        /// <summary>
        /// A successful verification is trusted only if re-reading the header shows the same single
        /// set GUID. A failed re-read, a changed file or a set without GUID yields Desconocida with
        /// a replacement message.
        /// </summary>
        private EstadoComprobacionBackup Comprobar(string ruta, ConjuntoBackup conjunto, out RespuestaSqlBackup respuesta)
        {
            respuesta = inspector.ComprobarConjunto(ruta, conjunto.Posicion);
            AnotarGravedad(respuesta);
            EstadoComprobacionBackup estado = ReglasCopiaPrevia.ComprobacionDe(respuesta);
            if (estado != EstadoComprobacionBackup.Valida)
                return estado;

            LecturaEncabezado fin = LeerEncabezado(ruta);
            if (fin == null || fin.Respuesta == null || !fin.Respuesta.Exito)
            {
                respuesta = fin == null || fin.Respuesta == null
                    ? new RespuestaSqlBackup { Exito = false, Numeros = new int[0], Mensaje = "No se pudo volver a leer el encabezado después de comprobar." }
                    : fin.Respuesta;
                return EstadoComprobacionBackup.Desconocida;
            }

            bool mismo = fin.Conjuntos != null && fin.Conjuntos.Count == 1 &&
                conjunto.Conjunto.HasValue && fin.Conjuntos[0].Conjunto == conjunto.Conjunto;
            if (mismo)
                return EstadoComprobacionBackup.Valida;
            respuesta = new RespuestaSqlBackup { Exito = false, Numeros = new int[0], Mensaje = "El archivo cambió mientras se comprobaba." };
            return EstadoComprobacionBackup.Desconocida;
        }

        /// <summary>
        /// A copy in the server folder is done here. A local copy is renamed and old copies are
        /// cleaned only while PuedeDestruir holds, and it is checked again before cleanup because
        /// activity may start in between.
        /// </summary>
        private BackupResult Aceptar(IntentoPendiente intento, bool enEsteEquipo)
        {
            if (!intento.Local)
                return Creada(intento.Ruta);
            // If the file is not visible from this machine, nothing is renamed. When the attempt
            // runs here, null sends the caller on to the server folder.
            if (!enEsteEquipo || !File.Exists(intento.Ruta))
            {
                Registrar("La copia " + intento.Ruta + " quedó creada y comprobada en el servidor, pero no está en " +
                    "este computador: aquí no se retira ni se renombra nada.");
                modoDelIntento = false;
                if (!enEsteEquipo)
                    return Creada(intento.Ruta);
                seguirComoCaja = true;
                return null;
            }

            string definitivo = intento.Ruta;
            // Each PuedeDestruir call queries activity anew, so the second check can catch a
            // backup that started during Promover.
            if (PuedeDestruir())
            {
                definitivo = Promover(intento);
                if (PuedeDestruir())
                    RetirarAnteriores(intento.Carpeta, definitivo);
            }
            else
            {
                Registrar("La copia nueva queda en " + intento.Ruta + ". No se retiró ni se reemplazó ninguna " +
                    "copia anterior porque no se pudo comprobar que el servidor no esté haciendo otra copia.");
            }
            return Creada(definitivo);
        }

        private static BackupResult Creada(string ruta)
        {
            return BackupResult.CreateSuccess("Copia de seguridad creada y comprobada.", ruta);
        }

        /// <summary>
        /// Deja la copia a nombre del BAK de la base. El archivo anterior solo se reemplaza si se
        /// identifica como copia completa de esta base; si no se puede, la copia queda a nombre del
        /// intento.
        /// </summary>
        private string Promover(IntentoPendiente intento)
        {
            // Target is PRE_ACTUALIZACION_<marca>.bak. An existing target is deleted only if it
            // reads as this database's complete copy and activity is still idle; otherwise the
            // copy keeps the attempt's name.
            string definitivo = Path.Combine(intento.Carpeta, "PRE_ACTUALIZACION_" + marca + ".bak");
            try
            {
                if (File.Exists(definitivo))
                {
                    if (ReglasCopiaPrevia.EstadoDe(LeerEncabezado(definitivo), identidad) != EstadoArchivoBackup.PropioCompleto)
                    {
                        Registrar("La copia comprobada queda en " + intento.Ruta + " porque " + definitivo +
                            " no se pudo identificar como copia de esta base y se conserva.");
                        return intento.Ruta;
                    }
                    if (!PuedeDestruir())
                    {
                        Registrar("La copia comprobada queda en " + intento.Ruta + " porque la actividad del servidor " +
                            "cambió antes de reemplazar " + definitivo + ", que se conserva.");
                        return intento.Ruta;
                    }
                    File.Delete(definitivo);
                }
                File.Move(intento.Ruta, definitivo);
                return definitivo;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                Registrar("La copia comprobada queda en " + intento.Ruta + " porque no se pudo dejar como " +
                    definitivo + ": " + ex.Message);
                // After an IO error the path that still exists is returned: the attempt's name if
                // the move did not happen, otherwise the target.
                return File.Exists(intento.Ruta) ? intento.Ruta : definitivo;
            }
        }

        /// <summary>
        /// Solo se retira un archivo con nombre de copia previa que SQL Server vuelve a leer como copia
        /// completa de esta base, o un intento incompleto de esta sesión.
        /// </summary>
        private void RetirarAnteriores(string carpeta, string conservar)
        {
            try
            {
                // The search pattern is wider than the name filter below. The slot files ending in
                // _A or _B do not fit PatronSufijoIntento, and the promoted name is skipped as
                // conservar.
                foreach (string ruta in Directory.GetFiles(carpeta, "PRE_ACTUALIZACION*.bak"))
                {
                    if (string.Equals(ruta, conservar, StringComparison.OrdinalIgnoreCase))
                        continue;
                    if (!EsNombreDeCopiaPrevia(Path.GetFileName(ruta)))
                        continue;
                    EstadoArchivoBackup estado = ReglasCopiaPrevia.EstadoDe(LeerEncabezado(ruta), identidad);
                    bool retira = estado == EstadoArchivoBackup.PropioCompleto ||
                        (estado == EstadoArchivoBackup.Incompleto && acreditados.Contains(ruta));
                    if (!retira)
                        continue;
                    // Activity is checked before each deletion, and the first non-idle reading
                    // stops the whole cleanup, leaving the remaining files unexamined.
                    if (!PuedeDestruir())
                    {
                        Registrar("Se detuvo el retiro de copias anteriores de " + carpeta +
                            " porque la actividad del servidor cambió. Se conserva " + ruta + " y las que faltaban por revisar.");
                        return;
                    }
                    try { File.Delete(ruta); }
                    catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                    { Registrar("No se pudo retirar la copia anterior " + ruta + ": " + ex.Message); }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                Registrar("No se pudieron revisar las copias anteriores de " + carpeta + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Accepts three forms: the bare PRE_ACTUALIZACION.bak, the earlier stamp-and-GUID form
        /// without marca, and this database's attempt names.
        /// </summary>
        private bool EsNombreDeCopiaPrevia(string nombre)
        {
            if (string.Equals(nombre, "PRE_ACTUALIZACION.bak", StringComparison.OrdinalIgnoreCase))
                return true;
            if (PatronExclusivoAnterior.IsMatch(nombre))
                return true;
            string prefijo = "PRE_ACTUALIZACION_" + marca;
            return nombre.StartsWith(prefijo + "_", StringComparison.OrdinalIgnoreCase) &&
                PatronSufijoIntento.IsMatch(nombre.Substring(prefijo.Length + 1));
        }

        /// <summary>
        /// Un intento fallido solo se retira cuando el servidor no está haciendo otra copia. Si el
        /// servidor está ocupado o su estado no se pudo ver, el archivo se conserva sin tocarlo y sin
        /// inspeccionarlo.
        /// </summary>
        private bool RetirarResiduo(IntentoPendiente intento, bool enEsteEquipo, bool copiaInvalida)
        {
            // Returns whether the caller may go on. It returns false when activity is not idle. It
            // returns true when the file is gone, absent, or not this machine's to touch, and also
            // when deletion failed with an IO error that was logged.
            if (!PuedeDestruir())
                return false;
            // Attempts in the server folder, or outside this machine's mode, are never deleted
            // from here, even when their copy was invalid.
            if (!intento.Local || !enEsteEquipo)
                return true;
            try
            {
                if (!File.Exists(intento.Ruta))
                    return true;
                // Deletes only a partial file, or this attempt's own set when it failed
                // verification; anything else is logged and kept.
                ContenidoIntento contenido = ContenidoDe(intento, LeerEncabezado(intento.Ruta), out _);
                if (contenido == ContenidoIntento.Incompleto ||
                    (copiaInvalida && contenido == ContenidoIntento.DeEsteIntento))
                {
                    if (!PuedeDestruir())
                    {
                        Registrar("El intento fallido " + intento.Ruta + " se conserva porque la actividad del servidor cambió antes de retirarlo.");
                        return false;
                    }
                    File.Delete(intento.Ruta);
                }
                else
                    Registrar("El intento fallido " + intento.Ruta +
                        " se conserva porque no se pudo identificar como el parcial de este intento.");
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                Registrar("No se pudo retirar el intento fallido " + intento.Ruta + ": " + ex.Message);
            }
            return true;
        }

        /// <summary>
        /// An exception or an unreadable reply gives Desconocida, and every caller treats that as
        /// "do not destroy, do not switch disk".
        /// </summary>
        private EstadoActividadBackup Actividad()
        {
            LecturaActividad lectura;
            try
            {
                lectura = inspector.LeerActividad();
            }
            catch (Exception ex)
            {
                AnotarGravedad(ex);
                Registrar("No se pudo consultar la actividad del servidor: " + ex.Message);
                return EstadoActividadBackup.Desconocida;
            }
            if (lectura != null && lectura.Grave)
                graveDelIntento = true;
            EstadoActividadBackup actividad = ReglasCopiaPrevia.ActividadDe(lectura);
            if (actividad == EstadoActividadBackup.Desconocida && !avisoActividad)
            {
                avisoActividad = true;
                Registrar("No se pudo comprobar la actividad de copias del servidor " +
                    "(falta el permiso para ver las otras sesiones, o la consulta falló): Bradavel no retira ni reemplaza " +
                    "copias anteriores, y no cambia de disco por su cuenta.");
            }
            return actividad;
        }

        /// <summary>
        /// Needs a known family and a fresh activity reading of SinActividad; it is the single gate
        /// for every deletion and replacement.
        /// </summary>
        private bool PuedeDestruir()
        {
            return identidad != null && identidad.Familia.HasValue && Actividad() == EstadoActividadBackup.SinActividad;
        }

        /// <summary>
        /// A null reading is passed through unchanged; only a reply carrying a grave error raises
        /// graveDelIntento.
        /// </summary>
        private LecturaEncabezado LeerEncabezado(string ruta)
        {
            LecturaEncabezado lectura = inspector.LeerEncabezado(ruta);
            if (lectura != null)
            {
                AnotarGravedad(lectura.Respuesta);
            }
            return lectura;
        }

        /// <summary>
        /// Anota en el log, como advertencia, un error al preparar la carpeta de la copia; no es la
        /// causa del fallo y no impide intentarla.
        /// </summary>
        internal void AnotarErrorDePreparacion(Exception ex)
        {
            // Null is ignored; a grave exception still marks the attempt grave, even though the
            // error does not stop it.
            if (ex == null)
                return;
            AnotarGravedad(ex);
            Registrar("Al preparar la carpeta de la copia hubo un error que no impide intentarla: " + ex.Message);
        }

        private void AnotarGravedad(RespuestaSqlBackup respuesta)
        {
            if (ReglasCopiaPrevia.EsGrave(respuesta))
                graveDelIntento = true;
        }

        private void AnotarGravedad(Exception ex)
        {
            if (ReglasCopiaPrevia.EsGrave(ex))
                graveDelIntento = true;
        }

        /// <summary>
        /// Failure with ResultadoIncierto set and no exception attached, used wherever work may
        /// still be running on the server.
        /// </summary>
        private static BackupResult SinConfirmar(string mensaje, bool grave)
        {
            BackupResult resultado = BackupResult.CreateFailure(mensaje, null);
            resultado.ResultadoIncierto = true;
            resultado.ErrorGrave = grave;
            return resultado;
        }

        private static string DescribirPendiente(IntentoPendiente intento, ContenidoIntento contenido,
            EstadoActividadBackup actividad, string detalle)
        {
            // Sentences are added for each known fact: server confirmation with no set in the
            // file, an unreadable file, and activity in progress or unknown. The path always comes
            // last, then the detail if any.
            StringBuilder sb = new StringBuilder("No se pudo confirmar si la copia terminó.");
            if (intento.BackupConfirmado && contenido != ContenidoIntento.DeEsteIntento)
                sb.Append(" El servidor informó que la copia terminó, pero el archivo no la muestra.");
            if (contenido == ContenidoIntento.Desconocido)
                sb.Append(" El archivo no se pudo leer o no se pudo identificar.");
            if (actividad == EstadoActividadBackup.EnCurso)
                sb.Append(' ').Append(MENSAJE_ESPERA);
            else if (actividad == EstadoActividadBackup.Desconocida)
                sb.Append(" Bradavel no pudo comprobar si el servidor sigue haciendo la copia, así que no retira el archivo " +
                    "ni intenta en otro disco.");
            sb.Append(Environment.NewLine).Append("Archivo: ").Append(intento.Ruta);
            if (!string.IsNullOrWhiteSpace(detalle))
                sb.Append(Environment.NewLine).Append("Detalle: ").Append(detalle);
            return sb.ToString();
        }

        /// <summary>
        /// The sentence is chosen by content: previous set kept, another attempt's set kept,
        /// incomplete file, or a plain "not created".
        /// </summary>
        private static string DescribirFallo(IntentoPendiente intento, ContenidoIntento contenido, string detalle)
        {
            string que = contenido == ContenidoIntento.ConjuntoAnterior
                ? "La copia no se creó: el archivo " + intento.Ruta + " conserva la copia anterior, que no se modificó."
                : contenido == ContenidoIntento.DeOtroIntento
                    ? "La copia no se creó: el archivo " + intento.Ruta + " contiene una copia de otro intento, que se conserva."
                    : contenido == ContenidoIntento.Incompleto
                        ? "La copia no terminó: quedó incompleta en " + intento.Ruta + "."
                        : "La copia no se creó.";
            return string.IsNullOrWhiteSpace(detalle) ? que : que + Environment.NewLine + "Detalle: " + detalle;
        }

        private void Registrar(string mensaje)
        {
            registrar?.Invoke(mensaje);
        }

        /// <summary>
        /// Kept in pendiente between calls; Local marks attempts in a folder on this machine, the
        /// only ones renamed or deleted from here.
        /// </summary>
        private sealed class IntentoPendiente
        {
            internal string Ruta;
            internal string Carpeta;
            internal string Identificador;
            internal bool Local;
            internal Guid? ConjuntoPrevio;
            /// <summary>
            /// Once the server reports success, an absent or unreadable file makes the outcome
            /// uncertain instead of a failure.
            /// </summary>
            internal bool BackupConfirmado;
            internal bool Grave;
        }

        private sealed class ComprobacionPendiente
        {
            internal string Ruta;
            internal bool Grave;
        }

        /// <summary>
        /// One of the two fixed server slots as read during this call.
        /// </summary>
        private sealed class Hueco
        {
            internal string Ruta;
            internal LecturaEncabezado Lectura;
            internal EstadoArchivoBackup Estado;
            internal ConjuntoBackup Conjunto;
            /// <summary>
            /// Null means the slot was not verified during this call; RangoParaEscribir relies on
            /// that distinction.
            /// </summary>
            internal EstadoComprobacionBackup? Comprobacion;
        }

        /// <summary>
        /// What ContenidoDe found in the attempt's file, compared with the attempt's identifier,
        /// its previous set and the database identity.
        /// </summary>
        private enum ContenidoIntento
        {
            DeEsteIntento,
            ConjuntoAnterior,
            DeOtroIntento,
            Incompleto,
            NoExiste,
            Desconocido
        }
    }
}
