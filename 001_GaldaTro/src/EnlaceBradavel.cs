/*
 * Entry point that branches on the first argument: no argument or --gui opens the status window,
 * --service and --enrollment-service host services, --self-test returns its own exit code, and the
 * remaining commands build an object printed as JSON to stdout with exit code 0. A thrown
 * exception prints an error object carrying its SafeCode to stderr and exits 1. Uninstall turns
 * auto-connect off and removes both services, the hub filter, the grouped firewall rules and the
 * remoting setup. StatusWindow polls status.json every two seconds and starts elevated copies of
 * the executable for request and activation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;
using System.Management;
using System.Xml.Linq;
using System.Globalization;
using System.Web.Script.Serialization;

namespace GaldaTro
{
    internal static class Program
    {
        /// <summary>
        /// Keeps a message of 3 to 81 characters made of uppercase letters, digits and underscores
        /// that starts with a letter, so FORWARD_VERIFY passes; a null message or an ordinary
        /// sentence falls back to the exception type name.
        /// </summary>
        internal static string SafeCode(Exception e)
        {
            string code = e.Message;
            return Regex.IsMatch(code ?? "", @"^[A-Z][A-Z0-9_]{2,80}$") ? code : e.GetType().Name;
        }

        /// <summary>
        /// Returns the word after the first occurrence of key, or the fallback when the key is
        /// absent or last: for --approve r.json --role, key --role sits at index 2 and nothing
        /// follows, so the fallback is used.
        /// </summary>
        private static string Option(string[] a, string key, string fallback)
        {
            int i = Array.IndexOf(a, key);
            return i >= 0 && i + 1 < a.Length ? a[i + 1] : fallback;
        }

        /// <summary>
        /// STAThread is needed for the Windows Forms window, its file dialog and the clipboard.
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {
            try
            {
                // The GUI branch returns 0 only after the window is closed.
                if (args.Length == 0 || args[0] == "--gui") { Application.EnableVisualStyles(); Application.SetCompatibleTextRenderingDefault(false); Application.Run(new StatusWindow()); return 0; }
                if (args[0] == "--service") { ServiceBase.Run(new GuardService()); return 0; }
                if (args[0] == "--enrollment-service") { ServiceBase.Run(new EnrollmentService()); return 0; }
                // The self-test exit code is returned as is, bypassing JSON output.
                if (args[0] == "--self-test") return SelfTests.Run();
                object result;
                switch (args[0])
                {
                    case "--bootstrap":
                        Remoting.Bootstrap();
                        result = new { ok = true, version = "0.2.0" };
                        break;
                    case "--live-request":
                        result = Enrollment.LiveRequest();
                        break;
                    case "--enrollment-install":
                        Enrollment.InstallServer();
                        result = new { ok = true };
                        break;
                    case "--enrollment-uninstall":
                        Enrollment.UninstallServer();
                        result = new { ok = true, localDenied = true };
                        break;
                    case "--pending-list":
                        result = Enrollment.Pending();
                        break;
                    case "--enrollment-approve":
                        // Needs exactly the command and one request id.
                        if (args.Length != 2) throw new InvalidOperationException("REQUEST_ID");
                        result = Enrollment.ApprovePending(args[1]);
                        break;
                    case "--install":
                    case "--request":
                        result = Core.Request();
                        // --out is optional; the request is printed to stdout in either case.
                        string outPath = Option(args, "--out", null);
                        if (outPath != null) Core.WriteJson(outPath, result);
                        break;
                    case "--init-hub":
                        result = new { endpoint = Core.InitHub(), request = Core.Request() };
                        break;
                    case "--approve":
                        if (args.Length < 2) throw new InvalidOperationException("REQUEST_PATH");
                        // args[1] is the request file path; the role defaults to device and the
                        // name may be null.
                        result = Core.Approve(Core.ReadJson<DeviceRequest>(args[1]), Option(args, "--role", "device"), Option(args, "--name", null));
                        string profilePath = Option(args, "--out", null);
                        if (profilePath != null) Core.WriteJson(profilePath, result);
                        break;
                    case "--activate":
                        if (args.Length != 2) throw new InvalidOperationException("PROFILE_PATH");
                        State accepted = Core.Activate(Core.ReadJson<SignedActivation>(args[1]));
                        result = new { applied = true, address = accepted.Address, role = accepted.Role, service = Core.ServiceStatus("WireGuardTunnel$GaldaTro") };
                        break;
                    case "--status":
                        result = Core.Health();
                        break;
                    case "--list":
                        // Needs administrator rights and a hub state; the hub's peers become the
                        // printed result.
                        Core.RequireAdmin();
                        State hub = Core.Load();
                        if (hub.Role != "hub") throw new InvalidOperationException("HUB_REQUIRED");
                        result = hub.Peers;
                        break;
                    case "--revoke":
                        if (args.Length != 2) throw new InvalidOperationException("ADDRESS_REQUIRED");
                        Core.Revoke(args[1]);
                        result = new { revoked = args[1] };
                        break;
                    case "--connect":
                        Core.SetAutoConnect(true);
                        result = Core.Health();
                        break;
                    case "--disconnect":
                        Core.SetAutoConnect(false);
                        result = new { autoConnect = false };
                        break;
                    case "--policy-status":
                        Core.RequireAdmin();
                        result = new { valid = ForwardPolicy.IsValid(), abi = ForwardPolicy.AbiValid() };
                        break;
                    case "--uninstall":
                        Uninstall();
                        result = new { removed = true, signingKeyRetained = true, keyMaterialRemoved = true };
                        break;
                    default:
                        // Unknown commands print the product name and a command list and still
                        // exit 0.
                        result = new { product = "GaldaTro", version = "0.2.0", commands = new[] { "--request --out equipo.bradavel-request.json", "--activate equipo.bradavel-profile.json", "--status", "--connect", "--disconnect", "--uninstall" } };
                        break;
                }
                Console.WriteLine(Core.Serialize(result));
                return 0;
            }
            catch (Exception e)
            {
                // Exit code 1 plus a code on stderr is how callers, including elevated runs, learn
                // of a failure.
                Console.Error.WriteLine(Core.Serialize(new { error = SafeCode(e) }));
                return 1;
            }
        }

        private static void Uninstall()
        {
            Core.RequireAdmin();
            State state = Core.Load();
            // Auto-connect is saved off before anything is removed, and control.json records the
            // reason with an ISO 8601 UTC timestamp.
            state.AutoConnect = false;
            Core.Save(state);
            Core.WriteJson(Path.Combine(Core.Root, "control.json"), new { autoConnect = false, reason = "ExplicitUninstall", changedUtc = DateTime.UtcNow.ToString("o") });
            if (Core.ServiceExists("GaldaTroGuard"))
            {
                // The guard service is stopped before sc.exe deletes it, with ten seconds allowed
                // for the delete.
                Core.StopService("GaldaTroGuard");
                Core.Run("sc.exe", "delete GaldaTroGuard", null, 10000);
            }
            // The tunnel service is removed through WireGuard with a 30-second limit.
            if (Core.ServiceExists("WireGuardTunnel$GaldaTro")) Core.Run(Core.WireGuard, "/uninstalltunnelservice GaldaTro", null, 30000);
            // Uses the role loaded at the start; only the hub path in the guard service creates
            // the filter.
            if (state.Role == "hub") ForwardPolicy.Remove();
            // Runs for every role, since the guard service creates rules in this group on hubs and
            // devices alike.
            Core.Ps("Get-NetFirewallRule -Group 'GaldaTro' -ErrorAction SilentlyContinue|Remove-NetFirewallRule");
            Remoting.Uninstall();
        }
    }

    /// <summary>
    /// Fixed-size window that shows connection state read from status.json and hands privileged
    /// work to an elevated copy of this program.
    /// </summary>
    internal class StatusWindow : Form
    {
        private Label title = new Label();
        private Label status = new Label();
        private Label detail = new Label();
        /// <summary>
        /// A Windows Forms timer raises Tick on the UI thread, so RefreshStatus can set labels
        /// directly.
        /// </summary>
        private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();

        public StatusWindow()
        {
            Text = "GaldaTro";
            ClientSize = new Size(500, 280);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = Color.FromArgb(247, 249, 251);
            Font = new Font("Segoe UI", 10f);
            title.Text = "GaldaTro";
            title.Font = new Font("Segoe UI", 22f, FontStyle.Bold);
            title.SetBounds(28, 23, 440, 45);
            status.Font = new Font("Segoe UI", 13f, FontStyle.Bold);
            status.SetBounds(30, 82, 440, 30);
            detail.SetBounds(30, 120, 440, 70);
            Button prepare = new Button { Text = "Preparar equipo", Bounds = new Rectangle(30, 215, 145, 34) };
            // The request file is written to the desktop as <machine>.bradavel-request.json
            // through an elevated copy of this executable.
            prepare.Click += delegate { Elevated("--request --out \"" + Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), Environment.MachineName + ".bradavel-request.json") + "\""); };
            Button activate = new Button { Text = "Activar conexion", Bounds = new Rectangle(190, 215, 145, 34) };
            activate.Click += delegate
            {
                // The chosen file path is passed quoted to an elevated --activate run.
                using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Activacion Bradavel|*.json" })
                    if (dialog.ShowDialog() == DialogResult.OK) Elevated("--activate \"" + dialog.FileName + "\"");
            };
            Button copy = new Button { Text = "Copiar IP", Bounds = new Rectangle(350, 215, 115, 34) };
            copy.Click += delegate
            {
                try
                {
                    // Copies the Address from status.json; a missing file or value leaves the
                    // clipboard untouched and raises no error.
                    var health = Core.ReadJson<Dictionary<string, object>>(Path.Combine(Core.Root, "status.json"));
                    if (health.ContainsKey("Address") && health["Address"] != null) Clipboard.SetText(health["Address"].ToString());
                }
                catch { }
            };
            Controls.AddRange(new Control[] { title, status, detail, prepare, activate, copy });
            timer.Interval = 2000;
            timer.Tick += delegate { RefreshStatus(); };
            timer.Start();
            RefreshStatus();
        }

        private void Elevated(string args)
        {
            try
            {
                // The runas verb needs UseShellExecute; the elevated process's output is not read,
                // so results show up only through later status refreshes.
                Process.Start(new ProcessStartInfo(Assembly.GetExecutingAssembly().Location, args) { UseShellExecute = true, Verb = "runas", WindowStyle = ProcessWindowStyle.Hidden });
            }
            catch
            {
                // Any launch failure, including a declined elevation prompt, shows the same
                // administrator message.
                MessageBox.Show("La preparacion necesita permisos de administrador.", "GaldaTro");
            }
        }

        private void RefreshStatus()
        {
            try
            {
                var health = Core.ReadJson<Dictionary<string, object>>(Path.Combine(Core.Root, "status.json"));
                // A missing or unparsable ObservedUtc throws and lands in the catch, which shows
                // the not-activated text.
                DateTime observed = DateTime.Parse((string)health["ObservedUtc"], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind).ToUniversalTime();
                double age = (DateTime.UtcNow - observed).TotalSeconds;
                // Connected requires the flag set, a status less than 30 seconds old and not in
                // the future, and both services Running: a file written 45 seconds ago shows
                // Esperando conexion even with Connected true.
                bool ok = health.ContainsKey("Connected") && Convert.ToBoolean(health["Connected"]) && age >= 0 && age < 30 && Core.ServiceStatus("WireGuardTunnel$GaldaTro") == "Running" && Core.ServiceStatus("GaldaTroGuard") == "Running";
                status.Text = ok ? "Conectado" : "Esperando conexion";
                status.ForeColor = ok ? Color.FromArgb(20, 120, 75) : Color.FromArgb(150, 100, 20);
                // Shows pendiente when status.json has no Address.
                detail.Text = "Equipo: " + Environment.MachineName + "\nIP privada: " + (health.ContainsKey("Address") ? health["Address"] : "pendiente") + "\nLa conexion funciona aunque cierres esta ventana.";
            }
            catch
            {
                // Any read or parse failure, including no status.json yet, is treated as a device
                // that has not been activated.
                status.Text = "Equipo sin activar";
                status.ForeColor = Color.FromArgb(80, 90, 110);
                detail.Text = "Prepara el equipo y entrega la solicitud a soporte Bradavel.\nLa activacion se realiza una sola vez.";
            }
        }
    }
}
