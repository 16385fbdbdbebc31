/*
 * Runs as a Windows service whose background thread, about every ten seconds, loads state, lets
 * enrollment and startup recovery act, and then configures the host by role once the GaldaTro
 * WireGuard tunnel service reports Running. A hub gets the forwarding filter ensured and verified,
 * its firewall rules, IPv4 forwarding on the GaldaTro adapter and a TCP echo listener on the
 * gateway address; other roles get only their firewall rules. The rules flag keeps the firewall
 * script from repeating after it succeeds. A failed pass turns hub forwarding off, writes an error
 * status instead of health, and the loop tries again on the next pass.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Threading;
using System.Runtime.InteropServices;
using System.Linq;
using System.Management;
using System.Web.Script.Serialization;
namespace GaldaTro {
    internal class GuardService : ServiceBase
    {
        /// <summary>
        /// Runs Loop; OnStop waits at most five seconds for it to finish.
        /// </summary>
        private Thread worker;
        private Thread echoWorker;
        /// <summary>
        /// Volatile so the Loop and echo threads see OnStop's write without locking; both loops and
        /// the sleep slicing test it.
        /// </summary>
        private volatile bool stop;
        private TcpListener listener;
        /// <summary>
        /// Set only after the firewall script returns without throwing and never cleared, so a
        /// failed script is retried next pass while a successful one runs once per process.
        /// </summary>
        private bool rules;
        public GuardService() {
            this.ServiceName = "GaldaTroGuard";
            CanStop = true;
            AutoLog = false;
        }
        protected override void OnStart(string[] args) {
            stop = false;
            worker = new Thread(Loop);
            worker.IsBackground = true;
            worker.Start();
        }
        protected override void OnStop() {
            stop = true;
            // Stopping the listener makes a blocked AcceptTcpClient throw, which lets the echo
            // thread leave its loop once stop is true.
            if (listener != null) listener.Stop();
            if (worker != null) worker.Join(5000);
        }
        private string AliasIndex() {
            // SingleOrDefault throws if two adapters share the name; no match gives null, which
            // Loop turns into ADAPTER_PENDING.
            var selected = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces().SingleOrDefault(x => x.Name == "GaldaTro");
            // The IPv4 interface index is returned as text because Loop splices it into a
            // PowerShell command.
            return selected == null ? null : selected.GetIPProperties().GetIPv4Properties().Index.ToString();
        }
        /// <summary>
        /// Rules are created only when missing by name, so re-running is idempotent; all belong to
        /// group GaldaTro so uninstall can delete them together.
        /// </summary>
        private void Firewall(bool hub) {
            string prelude = "$g='GaldaTro';$a='GaldaTro';";
            // The ICMPv4 rule admits the whole tunnel range on a hub but only the single support
            // address on other roles.
            string script = prelude + "if(-not(Get-NetFirewallRule -Name 'GaldaTro-Diag' -ErrorAction SilentlyContinue)){New-NetFirewallRule -Name 'GaldaTro-Diag' -DisplayName 'GaldaTro - Diagnostico' -Group $g -Direction Inbound -Action Allow -Protocol ICMPv4 -IcmpType 8 -InterfaceAlias $a -RemoteAddress '" + (hub ? "10.203.0.0/16" : "10.203.0.2") + "'|Out-Null};";
            if (hub) script += "if(-not(Get-NetFirewallRule -Name 'GaldaTro-UDP' -ErrorAction SilentlyContinue)){New-NetFirewallRule -Name 'GaldaTro-UDP' -DisplayName 'GaldaTro - Tunel' -Group $g -Direction Inbound -Action Allow -Protocol UDP -LocalPort 51828|Out-Null};if(-not(Get-NetFirewallRule -Name 'GaldaTro-Health' -ErrorAction SilentlyContinue)){New-NetFirewallRule -Name 'GaldaTro-Health' -DisplayName 'GaldaTro - Estado' -Group $g -Direction Inbound -Action Allow -Protocol TCP -LocalPort 51829 -LocalAddress 10.203.0.1 -InterfaceAlias $a -RemoteAddress 10.203.0.0/16|Out-Null};";
            else script += "if(-not(Get-NetFirewallRule -Name 'GaldaTro-Support' -ErrorAction SilentlyContinue)){New-NetFirewallRule -Name 'GaldaTro-Support' -DisplayName 'GaldaTro - Soporte desde Rolando' -Group $g -Direction Inbound -Action Allow -Protocol TCP -LocalPort 445,3389,5985,5986 -InterfaceAlias $a -RemoteAddress 10.203.0.2|Out-Null};";
            // Runs on every non-hub call, so an existing Support rule has its port list rewritten
            // to include 1433 even when it was created earlier with the shorter list.
            if (!hub) script += "Get-NetFirewallRule -Name 'GaldaTro-Support'|Get-NetFirewallPortFilter|Set-NetFirewallPortFilter -Protocol TCP -LocalPort 445,1433,3389,5985,5986|Out-Null;";
            Core.Ps(script);
            rules = true;
        }
        private void Echo()
        {
            // Called on every hub pass; while the echo thread is alive it returns at once, so the
            // port is bound only once.
            if (echoWorker != null && echoWorker.IsAlive) return;
            // Binds only the gateway address on 51829, the port the hub Health firewall rule
            // opens, with a backlog of 16.
            listener = new TcpListener(IPAddress.Parse(Core.Gateway), 51829);
            listener.Start(16);
            echoWorker = new Thread(delegate()
            {
                while (!stop)
                {
                    try
                    {
                        using (TcpClient client = listener.AcceptTcpClient())
                        {
                            client.ReceiveTimeout = 1000;
                            client.SendTimeout = 1000;
                            // Each connection must send exactly 24 bytes, which are written back;
                            // one-second timeouts keep a slow client from holding the single
                            // accept loop.
                            byte[] payload = new byte[24];
                            int offset = 0;
                            NetworkStream stream = client.GetStream();
                            // Loops because a stream read may return fewer bytes than asked; zero
                            // means the peer closed.
                            while (offset < payload.Length) { int count = stream.Read(payload, offset, payload.Length - offset); if (count <= 0) break; offset += count; }
                            // A short read gets no reply: a client that sends 10 bytes and closes
                            // leaves offset at 10, so nothing is written.
                            if (offset == payload.Length) stream.Write(payload, 0, offset);
                        }
                    }
                    catch (SocketException) { if (stop) break; }
                    catch (System.IO.IOException) { }
                    catch (ObjectDisposedException) { break; }
                }
            });
            // Background so this thread never keeps the process alive after the service stops.
            echoWorker.IsBackground = true;
            echoWorker.Start();
        }
        private void Loop() {
            while (!stop) {
                try {
                    State state = Core.Load();
                    Enrollment.Tick(state);
                    // Read again so StartupRecovery works from the file as it stands after Tick
                    // rather than from the copy passed to Tick.
                    state = Core.Load();
                    StartupRecovery.TryRecover(state);
                    string serviceStatus = Core.ServiceStatus("WireGuardTunnel$GaldaTro");
                    if (state.Role == "hub" && serviceStatus == "Running") {
                        ForwardPolicy.Ensure();
                        // The filter must verify before forwarding is touched; the thrown code
                        // ends up in the error status.json.
                        if (!ForwardPolicy.IsValid()) throw new InvalidOperationException("FORWARD_POLICY");
                        string index = AliasIndex();
                        if (index == null) throw new InvalidOperationException("ADAPTER_PENDING");
                        if (!rules) Firewall(true);
                        // Enables forwarding only when it is off, then reads it back and throws
                        // FORWARD_VERIFY if it still is not enabled.
                        Core.Ps("$i=Get-NetIPInterface -AddressFamily IPv4 -InterfaceIndex " + index + ";if($i.Forwarding -ne 'Enabled'){$i|Set-NetIPInterface -Forwarding Enabled};if((Get-NetIPInterface -AddressFamily IPv4 -InterfaceIndex " + index + ").Forwarding -ne 'Enabled'){throw 'FORWARD_VERIFY'}");
                        Echo();
                    } else if (state.Role != "hub" && serviceStatus == "Running" && !rules) {
                        Firewall(false);
                    }
                    // Written on every successful pass; the status window treats a file older than
                    // 30 seconds as not connected.
                    Core.WriteJson(Path.Combine(Core.Root, "status.json"), Core.Health());
                }
                catch (Exception e) {
                    try {
                        // On any failure a hub turns forwarding off, so traffic is not routed
                        // while setup is unverified; errors in this cleanup are swallowed.
                        if (File.Exists(Core.StatePath) && Core.Load().Role == "hub") Core.Ps("$i=Get-NetIPInterface -InterfaceAlias 'GaldaTro' -AddressFamily IPv4 -ErrorAction SilentlyContinue;if($i){$i|Set-NetIPInterface -Forwarding Disabled}");
                    }
                    catch { }
                    // SafeCode lets only code-like messages into the file; other exceptions appear
                    // by type name.
                    try { Core.WriteJson(Path.Combine(Core.Root, "status.json"), new { version = "0.2.0", serviceStatus = Core.ServiceStatus("WireGuardTunnel$GaldaTro"), forwarding = false, error = Program.SafeCode(e) }); }
                    catch { }
                }
                // Waits ten seconds in 100 ms slices so a stop request is noticed within about 100
                // ms.
                for (int i = 0; i < 100 && !stop; i++) Thread.Sleep(100);
            }
        }
    }
}
