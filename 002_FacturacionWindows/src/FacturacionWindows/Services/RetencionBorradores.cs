/*
 * Runs a background loop that sweeps one company's drafts in pages, saving each to a file through
 * ArchivoBorradores before deleting it from SQL Server. A per-day cursor in a local file lets a
 * day's sweep resume where it stopped. Iniciar cancels any earlier loop, and each Ejecutar run
 * returns the next wait: 15 seconds while pages are full, until one minute past midnight server
 * time once the day is done, 2 minutes if another session holds the company's app lock. Each draft
 * passes through three transactions: capture, save, and a verified delete committed while the
 * saved file is held open. RestaurarComoAdministrador checks the user's profiles before calling
 * ArchivoBorradores.Restaurar.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Dapper;
using FacturacionWindows.Utilidades;

namespace FacturacionWindows.Services
{
    /// <summary>
    /// Archiva borradores uno por uno y conserva bloqueado el archivo
    /// hasta confirmar la eliminación de SQL.
    /// </summary>
    internal static class RetencionBorradores
    {
        private const int TamanoPagina = 25;
        private static readonly object sesion = new object();
        /// <summary>
        /// Token source of the current loop. Iniciar and Detener cancel it, and the loop disposes
        /// it when it ends.
        /// </summary>
        private static CancellationTokenSource actual;
        private static bool salidaRegistrada;

        internal static void Iniciar(string cadena, int empresa, int usuario)
        {
            lock (sesion)
            {
                if (actual != null) actual.Cancel();
                var fuente = new CancellationTokenSource();
                actual = fuente;
                if (!salidaRegistrada)
                {
                    Application.ApplicationExit += (s, e) => Detener();
                    salidaRegistrada = true;
                }
                Task.Run(async () =>
                {
                    try
                    {
                        var espera = TimeSpan.FromSeconds(45);
                        while (true)
                        {
                            // The first pass waits 45 seconds; after that, each Ejecutar result or
                            // error sets the next wait.
                            await Task.Delay(espera, fuente.Token).ConfigureAwait(false);
                            try
                            {
                                espera = Ejecutar(cadena, empresa, usuario, fuente.Token);
                            }
                            catch (OperationCanceledException)
                            {
                                // Cancellation raised inside Ejecutar ends the loop; cancellation
                                // during Task.Delay reaches the outer catch instead.
                                break;
                            }
                            catch (Exception ex)
                            {
                                LogBradavel.Escribir("WARN", "Limpieza de borradores aplazada: " + ex.GetType().Name);
                                // Any other failure, such as a lost connection, is logged and
                                // retried after 10 minutes.
                                espera = TimeSpan.FromMinutes(10);
                            }
                        }
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    finally
                    {
                        lock (sesion)
                        {
                            // The field is cleared only if it still holds this source, so an old
                            // loop that finishes late doesn't clear the source of a newer one.
                            if (actual == fuente) actual = null;
                            fuente.Dispose();
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Only cancels; the running loop disposes its own source in its finally block.
        /// </summary>
        internal static void Detener()
        {
            lock (sesion)
            {
                if (actual != null) actual.Cancel();
                actual = null;
            }
        }

        private sealed class Contexto
        {
            public string Servidor { get; set; }
            public string Base { get; set; }
            public string Nit { get; set; }
            public DateTime Ahora { get; set; }
        }

        /// <summary>
        /// Returns server name, database, company NIT and server time, but only when the user is
        /// active and is either an employee of that company or the super administrator. A missing
        /// row, server name or NIT throws, which stops the run.
        /// </summary>
        private static Contexto Identificar(SqlConnection c, SqlTransaction tx, int empresa, int usuario)
        {
            var datos = c.QuerySingleOrDefault<Contexto>(
                @"SELECT CONVERT(nvarchar(128),SERVERPROPERTY('ServerName')) Servidor,
                DB_NAME() Base, E.NumIdentidad Nit, GETDATE() Ahora FROM Empresas E
                WHERE E.Id=@empresa AND EXISTS (SELECT 1 FROM Usuarios U LEFT JOIN Empleados EM ON EM.Id=U.IdEmpleado
                    WHERE U.Id=@usuario AND U.Activo=1 AND (EM.IdEmpresa=E.Id OR U.Id=@administrador))",
                new
                {
                    empresa,
                    usuario,
                    administrador = Convert.ToInt32(Enumeradores.Usuarios.SUPERADMINISTRADOR)
                },
                tx,
                commandTimeout: 4);
            if (datos == null || string.IsNullOrWhiteSpace(datos.Servidor) || string.IsNullOrWhiteSpace(datos.Nit))
                throw new InvalidOperationException("La sesión no identifica la empresa.");
            return datos;
        }

        internal static void RestaurarComoAdministrador(string cadena, int empresa, int usuario, string ruta)
        {
            using (var c = new SqlConnection(cadena))
            {
                c.Open();
                Identificar(c, null, empresa, usuario);
                // Counts the user's links to the profiles passed as admin or super that belong to
                // this company or to no company. The super user passes through the last condition.
                var administrador = c.ExecuteScalar<int>(
                    @"SELECT COUNT(*) FROM dbo.PerfilesXUsuario PU
                    JOIN dbo.Perfiles P ON P.Id=PU.IdPerfil WHERE PU.IdUsuario=@usuario
                    AND P.Id IN (@admin,@super) AND (P.IdEmpresa=@empresa OR P.IdEmpresa IS NULL OR PU.IdUsuario=@superUsuario)",
                    new { usuario, empresa, admin = 2, super = 1, superUsuario = 1 },
                    commandTimeout: 4);
                if (administrador == 0) throw new InvalidOperationException("Se requiere un administrador de esta empresa.");
            }
            ArchivoBorradores.Restaurar(cadena, empresa, ruta);
        }

        private static string RutaAgenda(Contexto datos, int empresa)
        {
            // The agenda file name is the SHA-256 hex of server, database, company id and NIT.
            // Each distinct database and company therefore keeps its own cursor file.
            string huella = string.Join("\n", new[] { datos.Servidor, datos.Base, empresa.ToString(CultureInfo.InvariantCulture), datos.Nit });
            using (var sha = SHA256.Create())
            {
                string nombre = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(huella))).Replace("-", "");
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "Bradavel", "RetencionBorradores", "Agenda", nombre + ".txt");
            }
        }

        /// <summary>
        /// Returns the stored cursor only when the file holds exactly "day|number" for today and
        /// the number is at least -1. Reading "D|312" on day D gives 312. A missing file, another
        /// day or "D|-5" gives 0, so each new day starts over.
        /// </summary>
        private static int LeerCursor(string ruta, string dia)
        {
            if (!File.Exists(ruta)) return 0;
            var partes = File.ReadAllText(ruta).Split('|');
            int cursor;
            return partes.Length == 2 && partes[0] == dia &&
                int.TryParse(partes[1], NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out cursor) && cursor >= -1
                ? cursor
                : 0;
        }

        private static void GuardarCursor(string ruta, string dia, int cursor)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ruta));
            // Writing to a temporary file and then replacing or moving it means the agenda file is
            // never left half written.
            string temporal = ruta + ".tmp";
            File.WriteAllText(temporal, dia + "|" + cursor.ToString(CultureInfo.InvariantCulture));
            if (File.Exists(ruta)) File.Replace(temporal, ruta, null);
            else File.Move(temporal, ruta);
        }

        internal static TimeSpan Ejecutar(string cadena, int empresa, int usuario, CancellationToken token, Action<string, string> fase = null)
        {
            token.ThrowIfCancellationRequested();
            // With pooling off, closing the connection ends the session, which releases the
            // session-owned app lock taken below.
            var builder = new SqlConnectionStringBuilder(cadena) { Pooling = false, ConnectTimeout = 5, ApplicationName = "Bradavel retencion borradores" };
            using (var c = new SqlConnection(builder.ConnectionString))
            {
                c.Open();
                // Low deadlock priority and a 750 ms lock timeout make the sweep give way to
                // regular work. XACT_ABORT rolls back the whole transaction on a runtime error.
                c.Execute("SET DEADLOCK_PRIORITY LOW; SET LOCK_TIMEOUT 750; SET XACT_ABORT ON;");
                var datos = Identificar(c, null, empresa, usuario);
                string dia = datos.Ahora.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
                string ruta = RutaAgenda(datos, empresa);
                // Example: a server time of 23:30 gives 31 minutes, waking at 00:01 the next day.
                TimeSpan esperaDia = datos.Ahora.Date.AddDays(1).AddMinutes(1) - datos.Ahora;
                // The cheap check before locking skips a finished day. The cursor is read again
                // after the lock because another holder may have moved it meanwhile.
                if (LeerCursor(ruta, dia) == -1) return esperaDia;
                // A zero timeout makes sp_getapplock return a negative code at once when another
                // session holds the company's sweep lock. The lock is then retried in 2 minutes.
                int permiso = c.ExecuteScalar<int>(
                    @"DECLARE @r int; EXEC @r=sp_getapplock @Resource=@recurso,
                    @LockMode='Exclusive',@LockOwner='Session',@LockTimeout=0; SELECT @r;",
                    new { recurso = "BradavelRetencionBarrido_" + empresa.ToString(CultureInfo.InvariantCulture) },
                    commandTimeout: 3);
                if (permiso < 0) return TimeSpan.FromMinutes(2);
                int cursor = LeerCursor(ruta, dia);
                if (cursor == -1) return esperaDia;
                if (fase != null) fase("agenda", ruta);
                var ids = RetencionBorradoresSql.Candidatos(c, null, empresa, cursor, TamanoPagina);
                foreach (int id in ids)
                {
                    token.ThrowIfCancellationRequested();
                    // Only these four exception types leave the draft in place and continue.
                    // Others, including cancellation, end the run and reach the loop's handlers.
                    try { Archivar(c, datos, empresa, usuario, id, token, fase); }
                    catch (Exception ex) when (ex is InvalidOperationException || ex is CryptographicException ||
                        ex is FileNotFoundException || ex is InvalidDataException)
                    {
                        LogBradavel.Escribir("WARN", "Borrador " + id.ToString(CultureInfo.InvariantCulture) + " conservado para revisión: " + ex.GetType().Name);
                    }
                    // The cursor is saved after every id, even a failed one, so a stopped run
                    // resumes from the last id handled.
                    GuardarCursor(ruta, dia, id);
                }
                // A short page means the day's candidates are exhausted, so -1 marks the day done.
                // Example: 25 ids means another page in 15 seconds; 7 ids marks the day done and
                // waits for the next day.
                if (ids.Count < TamanoPagina)
                {
                    GuardarCursor(ruta, dia, -1);
                    return esperaDia;
                }
                return TimeSpan.FromSeconds(15);
            }
        }

        private static void Archivar(SqlConnection c, Contexto datos, int empresa, int usuario, int id, CancellationToken token, Action<string, string> fase)
        {
            DataSet captura;
            using (var tx = c.BeginTransaction(IsolationLevel.Serializable))
            {
                captura = RetencionBorradoresSql.Capturar(c, tx, empresa, id);
                tx.Commit();
            }
            // A null capture means there is nothing to archive for this id.
            if (captura == null) return;
            using (captura)
            {
                string ruta;
                using (var tx = c.BeginTransaction(IsolationLevel.ReadCommitted))
                {
                    ruta = ArchivoBorradores.Guardar(c, tx, empresa, captura);
                    tx.Commit();
                }
                if (fase != null) fase("respaldado", ruta);
                token.ThrowIfCancellationRequested();
                // Holding the saved file open with read-only sharing stops other handles from
                // writing or deleting it until the SQL delete commits.
                using (new FileStream(ruta, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    using (var tx = c.BeginTransaction(IsolationLevel.Serializable))
                    {
                        var actual = Identificar(c, tx, empresa, usuario);
                        // Identity is checked again inside the delete transaction; a changed NIT
                        // aborts before any row is removed.
                        if (actual.Nit != datos.Nit) throw new InvalidOperationException("Cambió la identidad de la empresa.");
                        using (var rescatada = ArchivoBorradores.VerificarParaEliminar(c, tx, empresa, ruta, captura))
                        {
                            RetencionBorradoresSql.Eliminar(c, tx, empresa, rescatada);
                        }
                        if (fase != null) fase("eliminado", ruta);
                        // Cancelling here disposes the transaction uncommitted, so the draft stays
                        // in SQL while its file remains on disk.
                        token.ThrowIfCancellationRequested();
                        tx.Commit(); // El último commit confirma la eliminación SQL.
                    }
                }
                if (fase != null) fase("confirmado", ruta);
                LogBradavel.Escribir("INFO", "Borrador " + id.ToString(CultureInfo.InvariantCulture) + " archivado. Respaldo: " + ruta);
            }
        }
    }
}
