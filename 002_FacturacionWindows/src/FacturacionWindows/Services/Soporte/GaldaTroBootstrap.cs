using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Threading;
using Newtonsoft.Json;
using Microsoft.Win32;

namespace FacturacionWindows.Services.Soporte
{
    internal static class GaldaTroBootstrap
    {
        internal const string Version = "0.2.0";
        internal const string PackageHash = GaldaTroPackage.Hash;

        internal static bool EsInstalacion(string[] args)
        {
            return args != null && args.Length == 1 && args[0] == "--bradavel-enlace-install";
        }

        internal static void Iniciar()
        {
            try
            {
                if (!Environment.Is64BitOperatingSystem) return;
                var hilo = new Thread(delegate()
                {
                    try
                    {
                        // The "Local\" prefix plus the user SID scopes the lock to this user's
                        // session.
                        string nombre = "Local\\GaldaTroBootstrap-" + WindowsIdentity.GetCurrent().User.Value;
                        using (var mutex = new Mutex(false, nombre))
                        {
                            // A zero timeout means a second instance for the same user returns at
                            // once instead of queuing a duplicate install.
                            if (!mutex.WaitOne(0)) return;
                            try
                            {
                                string raiz = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaldaTro");
                                string control = Path.Combine(raiz, "control.json");
                                if (File.Exists(control))
                                {
                                    var valor = JsonConvert.DeserializeObject<InstallationControl>(File.ReadAllText(control));
                                    // An existing control file with AutoInstall false switches off
                                    // the background install. With no control file the install
                                    // proceeds.
                                    if (!valor.AutoInstall) return;
                                }
                                string ejecutable = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "GaldaTro", "GaldaTro.exe");
                                if (EstaPreparado(raiz, ejecutable)) return;
                                string temporal = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GaldaTroIntegration");
                                Directory.CreateDirectory(temporal);
                                string intento = Path.Combine(temporal, "attempt-" + Version + ".txt");
                                DateTime anterior;
                                // A previous attempt for this version less than a day ago, by UTC
                                // timestamp, ends the run. A missing or unparsable file lets the
                                // attempt go ahead. Naming the file after Version means a new
                                // version gets its own daily window.
                                if (File.Exists(intento) && DateTime.TryParse(File.ReadAllText(intento), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind, out anterior) && DateTime.UtcNow - anterior.ToUniversalTime() < TimeSpan.FromDays(1)) return;
                                // The attempt is recorded before the elevation prompt, so a
                                // declined or failed prompt still counts toward the once-a-day
                                // limit.
                                File.WriteAllText(intento, DateTime.UtcNow.ToString("o"), System.Text.Encoding.ASCII);
                                string completo = Assembly.GetExecutingAssembly().Location;
                                // The assembly stays open with read-only sharing, so it cannot be
                                // replaced while the elevated copy is launched from the same path.
                                using (File.Open(completo, FileMode.Open, FileAccess.Read, FileShare.Read))
                                {
                                    var handoff = new ProcessStartInfo(completo, "--bradavel-enlace-install");
                                    handoff.UseShellExecute = true;
                                    // "runas" asks Windows for elevation, so the user must consent
                                    // before InstalarElevado runs. This needs UseShellExecute
                                    // true.
                                    handoff.Verb = "runas";
                                    handoff.WindowStyle = ProcessWindowStyle.Hidden;
                                    // Waits at most 240 seconds. The mutex stays held until then,
                                    // so the same user cannot start another attempt in parallel.
                                    using (Process valor = Process.Start(handoff))
                                        if (valor != null) valor.WaitForExit(240000);
                                }
                            }
                            finally { mutex.ReleaseMutex(); }
                        }
                    }
                    catch { }
                });
                hilo.IsBackground = true;
                hilo.Name = "Bradavel Enlace - instalacion independiente";
                hilo.Start();
            }
            catch { }
        }

        internal static int InstalarElevado()
        {
            string temporal = null;
            try
            {
                var principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                // Exit code 5 when not running as an administrator.
                if (!principal.IsInRole(WindowsBuiltInRole.Administrator)) return 5;
                string espacio = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaldaTroPackages");
                // Refuses to work under a path where any existing component is a reparse point, so
                // files are not written through a link somewhere else.
                NoLinks(espacio);
                Directory.CreateDirectory(espacio);
                // Mono on Unix has no ACLs: the folder is left to root alone with its mode instead.
                if (Environment.OSVersion.Platform == PlatformID.Unix) using (var modo = Process.Start("chmod", "700 \"" + espacio + "\"")) modo.WaitForExit();
                else {
                var seguridad = new System.Security.AccessControl.DirectorySecurity();
                // Drops inherited rules, leaving only the explicit SYSTEM and Administrators
                // full-control rules added below.
                seguridad.SetAccessRuleProtection(true, false);
                seguridad.SetOwner(new SecurityIdentifier("S-1-5-32-544"));
                foreach (var identidad in new[] { "S-1-5-18", "S-1-5-32-544" })
                    seguridad.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(new SecurityIdentifier(identidad), System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit, System.Security.AccessControl.PropagationFlags.None, System.Security.AccessControl.AccessControlType.Allow));
                Directory.SetAccessControl(espacio, seguridad);
                }
                temporal = Path.Combine(espacio, Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(temporal);
                string ejecutable = Path.Combine(temporal, "GaldaTro.exe");
                using (Stream origen = Assembly.GetExecutingAssembly().GetManifestResourceStream("GaldaTro.Package"))
                using (FileStream destino = new FileStream(ejecutable, FileMode.CreateNew, FileAccess.Write, FileShare.None))
                    origen.CopyTo(destino);
                // Exit code 13 means the extracted package does not match PackageHash, and it is
                // never started.
                if (Hash(ejecutable) != PackageHash) return 13;
                // The read-only share keeps the verified file from being rewritten between the
                // hash check and the process start.
                using (File.Open(ejecutable, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var inicio = new ProcessStartInfo(ejecutable, "--bootstrap");
                    inicio.UseShellExecute = false;
                    inicio.CreateNoWindow = true;
                    using (Process proceso = Process.Start(inicio))
                    {
                        // Returns 1460 when the process could not be started or ran past 180
                        // seconds. Otherwise its own exit code is passed through.
                        if (proceso == null || !proceso.WaitForExit(180000)) return 1460;
                        return proceso.ExitCode;
                    }
                }
            }
            catch { return 1; }
            finally { try { if (temporal != null) { File.Delete(Path.Combine(temporal, "GaldaTro.exe")); Directory.Delete(temporal); } } catch { } }
        }

        /// <summary>
        /// Uppercase hex with no separators, the same format as PackageHash and the receipt.
        /// </summary>
        private static string Hash(string path)
        {
            using (var sha = SHA256.Create())
            using (var stream = File.OpenRead(path))
                return BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", "");
        }

        internal static bool EstaPreparado(string root, string installed)
        {
            try
            {
                string recibo = Path.Combine(root, "bootstrap.json");
                if (!File.Exists(recibo) || !File.Exists(installed)) return false;
                var datos = JsonConvert.DeserializeObject<InstallationReceipt>(File.ReadAllText(recibo));
                string machineGuid;
                using (var clave = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Cryptography"))
                    machineGuid = (string)clave.GetValue("MachineGuid");
                // Ties the receipt to this machine, so a receipt copied from another machine is
                // rejected.
                if (datos == null || !datos.Ready || datos.MachineGuid != machineGuid) return false;
                if (datos.PackageHash != Hash(installed)) return false;
                System.Version instalada, recibida;
                if (!System.Version.TryParse(FileVersionInfo.GetVersionInfo(installed).FileVersion, out instalada) || !System.Version.TryParse(datos.Version, out recibida) || recibida != new System.Version(instalada.Major, instalada.Minor, instalada.Build)) return false;
                int comparacion = instalada.CompareTo(new System.Version(Version + ".0"));
                // Accepts an installed file version newer than Version. At exactly Version.0 it
                // also requires the installed hash to equal the embedded package hash. An older
                // file version is rejected.
                return comparacion > 0 || (comparacion == 0 && Hash(installed) == PackageHash);
            }
            catch { return false; }
        }

        /// <summary>
        /// Checks from the full path up to the root. Components that do not exist yet are skipped.
        /// </summary>
        private static void NoLinks(string path)
        {
            for (var item = new DirectoryInfo(Path.GetFullPath(path)); item != null; item = item.Parent)
            {
                if (item.Exists && (item.Attributes & FileAttributes.ReparsePoint) != 0)
                    throw new IOException("PATH_REPARSE");
            }
        }

        internal sealed class InstallationReceipt
        {
            public string Version { get; set; }
            public string PackageHash { get; set; }
            public string MachineGuid { get; set; }
            public bool Ready { get; set; }
        }

        internal sealed class InstallationControl
        {
            public bool AutoInstall { get; set; }
        }
    }
}
