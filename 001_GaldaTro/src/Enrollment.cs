using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace GaldaTro {
/// <summary>
/// A device's live enrolment request: sent to the hub's enrolment server at Core.Endpoint (TCP on
/// the tunnel's port) instead of handing over a request file.
/// </summary>
internal sealed class EnrollmentRequest {
  public string MachineGuid;
  public string Computer;
  public string PublicKey;
  public string[] Addresses;
}
/// <summary>
/// Live enrolment. The hub keeps each request under Private\enrollment\pending until an
/// administrator approves it; the signed profile is then kept under approved, and the device's
/// guard service collects it on its next Tick and activates itself.
/// </summary>
internal static class Enrollment {
  internal const string Service = "GaldaTroEnrollment";
  private static readonly string PendingFolder = Path.Combine(Core.Private, "enrollment", "pending");
  private static readonly string ApprovedFolder = Path.Combine(Core.Private, "enrollment", "approved");
  /// <summary>
  /// The enrolment server listens on TCP at the tunnel's own port of the hub's Endpoint.
  /// </summary>
  internal static int Port { get { return int.Parse(Core.Endpoint.Split(':')[1]); } }
  /// <summary>
  /// The GUID must be in lowercase canonical form, the key a valid WireGuard key, and the
  /// addresses distinct IPv4 addresses that are not loopback.
  /// </summary>
  internal static void Validate(EnrollmentRequest r) {
    Guid guid;
    if (r == null || !Guid.TryParse(r.MachineGuid ?? "", out guid) || guid.ToString() != r.MachineGuid) throw new InvalidOperationException("REQUEST_GUID");
    if (string.IsNullOrWhiteSpace(r.Computer) || r.Computer.Length > 100 || !Core.KeyValid(r.PublicKey)) throw new InvalidOperationException("REQUEST_INVALID");
    if (r.Addresses == null || r.Addresses.Length == 0 || r.Addresses.Length > 16 || r.Addresses.Distinct().Count() != r.Addresses.Length) throw new InvalidOperationException("REQUEST_ADDRESS");
    foreach (string address in r.Addresses) {
      IPAddress ip;
      if (!IPAddress.TryParse(address ?? "", out ip) || ip.AddressFamily != AddressFamily.InterNetwork || ip.ToString() != address || IPAddress.IsLoopback(ip)) throw new InvalidOperationException("REQUEST_ADDRESS");
    }
  }
  /// <summary>
  /// SHA-256 over every field, so no field can change while the id stays the same.
  /// </summary>
  internal static string Id(EnrollmentRequest r) {
    using (var sha = SHA256.Create())
      return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(Core.Serialize(new { r.MachineGuid, r.Computer, r.PublicKey, r.Addresses })))).Replace("-", "").ToLowerInvariant();
  }
  internal static EnrollmentRequest Request(State s) {
    var addresses = NetworkInterface.GetAllNetworkInterfaces().Where(x => x.OperationalStatus == OperationalStatus.Up)
      .SelectMany(x => x.GetIPProperties().UnicastAddresses).Select(x => x.Address)
      .Where(x => x.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(x)).Select(x => x.ToString()).Distinct().Take(16).ToArray();
    var r = new EnrollmentRequest { MachineGuid = s.MachineGuid, Computer = Environment.MachineName, PublicKey = s.PublicKey, Addresses = addresses };
    Validate(r);
    return r;
  }
  /// <summary>
  /// Prepares this device and sends its request to the hub; the answer holds the id the hub
  /// lists it under.
  /// </summary>
  internal static object LiveRequest() {
    var answer = Exchange(Request(Core.Prepare()));
    return new { id = answer["Id"], status = answer["Status"] };
  }
  private static Dictionary<string, object> Exchange(EnrollmentRequest r) {
    using (var client = new TcpClient()) {
      var connect = client.BeginConnect(Core.Endpoint.Split(':')[0], Port, null, null);
      if (!connect.AsyncWaitHandle.WaitOne(5000)) throw new System.TimeoutException();
      client.EndConnect(connect);
      client.ReceiveTimeout = 10000;
      client.SendTimeout = 10000;
      var stream = client.GetStream();
      var writer = new StreamWriter(stream, new UTF8Encoding(false));
      writer.Write(Core.Serialize(r) + "\n");
      writer.Flush();
      string line = new StreamReader(stream, Encoding.UTF8).ReadLine();
      if (line == null || line.Length > 16384) throw new InvalidOperationException("ENROLLMENT_ANSWER");
      var answer = Core.Json.Deserialize<Dictionary<string, object>>(line);
      if (answer.ContainsKey("error")) throw new InvalidOperationException((string)answer["error"]);
      return answer;
    }
  }
  /// <summary>
  /// Run by the guard on every pass: a pending device with auto-connect on asks the hub again and
  /// applies the profile once it has been approved.
  /// </summary>
  internal static void Tick(State state) {
    if (state.Role != "pending" || !state.AutoConnect) return;
    var answer = Exchange(Request(state));
    if (answer.ContainsKey("Activation") && answer["Activation"] != null)
      Core.ActivateAutomatically(Core.Json.ConvertToType<SignedActivation>(answer["Activation"]));
  }
  /// <summary>
  /// What the enrolment server answers to one request: the signed profile once approved,
  /// otherwise the request is kept as pending.
  /// </summary>
  internal static object Answer(EnrollmentRequest r) {
    Validate(r);
    if (Core.Load().Role != "hub") throw new InvalidOperationException("HUB_REQUIRED");
    string id = Id(r), approved = Path.Combine(ApprovedFolder, id + ".json");
    if (File.Exists(approved)) return new { Id = id, Status = "approved", Activation = Core.ReadJson<SignedActivation>(approved) };
    string pending = Path.Combine(PendingFolder, id + ".json");
    if (!File.Exists(pending)) { Core.PrivateDirectory(PendingFolder); Core.WriteJson(pending, new { Request = r, ReceivedUtc = DateTime.UtcNow.ToString("o") }); }
    return new { Id = id, Status = "pending" };
  }
  internal static object Pending() {
    Core.RequireAdmin();
    if (!Directory.Exists(PendingFolder)) return new object[0];
    return Directory.GetFiles(PendingFolder, "*.json").Select(path => {
      var item = Core.ReadJson<Dictionary<string, object>>(path);
      var r = Core.Json.ConvertToType<EnrollmentRequest>(item["Request"]);
      return new { Id = Id(r), r.MachineGuid, r.Computer, r.PublicKey, r.Addresses, ReceivedUtc = item["ReceivedUtc"] };
    }).ToArray();
  }
  /// <summary>
  /// Approves a pending request as a device named after its computer, through Core.Approve.
  /// </summary>
  internal static SignedActivation ApprovePending(string id) {
    Core.RequireAdmin();
    if (!Regex.IsMatch(id ?? "", "^[0-9a-f]{64}$")) throw new InvalidOperationException("REQUEST_ID");
    string pending = Path.Combine(PendingFolder, id + ".json");
    if (!File.Exists(pending)) throw new InvalidOperationException("REQUEST_NOT_FOUND");
    var r = Core.Json.ConvertToType<EnrollmentRequest>(Core.ReadJson<Dictionary<string, object>>(pending)["Request"]);
    Validate(r);
    if (Id(r) != id) throw new InvalidOperationException("REQUEST_ID");
    SignedActivation profile = Core.Approve(new DeviceRequest { MachineGuid = r.MachineGuid, Computer = r.Computer, PublicKey = r.PublicKey }, "device", r.Computer);
    Core.PrivateDirectory(ApprovedFolder);
    Core.WriteJson(Path.Combine(ApprovedFolder, id + ".json"), profile);
    File.Delete(pending);
    return profile;
  }
  /// <summary>
  /// Installs and starts the enrolment server on a hub, with its firewall rule in group GaldaTro.
  /// </summary>
  internal static void InstallServer() {
    Core.RequireAdmin();
    if (Core.Load().Role != "hub") throw new InvalidOperationException("HUB_REQUIRED");
    if (!Core.ServiceExists(Service)) Core.Run("sc.exe", "create " + Service + " binPath= \"\\\"" + Core.Installed + "\\\" --enrollment-service\" start= auto DisplayName= \"GaldaTro - Inscripcion\"", null, 10000);
    Core.Recovery(Service);
    Core.Ps("if(-not(Get-NetFirewallRule -Name 'GaldaTro-Enrollment' -ErrorAction SilentlyContinue)){New-NetFirewallRule -Name 'GaldaTro-Enrollment' -DisplayName 'GaldaTro - Inscripcion' -Group 'GaldaTro' -Direction Inbound -Action Allow -Protocol TCP -LocalPort " + Port + "|Out-Null}");
    Core.StartService(Service);
  }
  /// <summary>
  /// Stops and deletes the enrolment server and removes its firewall rule, so the port is closed
  /// again.
  /// </summary>
  internal static void UninstallServer() {
    Core.RequireAdmin();
    if (Core.ServiceExists(Service)) { Core.StopService(Service); Core.Run("sc.exe", "delete " + Service, null, 10000); }
    Core.Ps("Get-NetFirewallRule -Name 'GaldaTro-Enrollment' -ErrorAction SilentlyContinue|Remove-NetFirewallRule");
  }
}
/// <summary>
/// The hub's enrolment server: one JSON request per connection, one JSON answer line back.
/// </summary>
internal class EnrollmentService : ServiceBase {
  private TcpListener listener;
  private Thread worker;
  private volatile bool stop;
  public EnrollmentService() {
    ServiceName = Enrollment.Service;
    CanStop = true;
    AutoLog = false;
  }
  protected override void OnStart(string[] args) {
    stop = false;
    listener = new TcpListener(IPAddress.Any, Enrollment.Port);
    listener.Start(16);
    worker = new Thread(Loop);
    worker.IsBackground = true;
    worker.Start();
  }
  protected override void OnStop() {
    stop = true;
    listener.Stop();
    if (worker != null) worker.Join(5000);
  }
  private void Loop() {
    while (!stop) {
      try {
        using (TcpClient client = listener.AcceptTcpClient()) {
          client.ReceiveTimeout = 5000;
          client.SendTimeout = 5000;
          var stream = client.GetStream();
          object answer;
          try {
            var line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n') { if (line.Length >= 16384) throw new InvalidOperationException("REQUEST_SIZE"); line.Append((char)b); }
            answer = Enrollment.Answer(Core.Json.Deserialize<EnrollmentRequest>(line.ToString()));
          }
          catch (Exception e) { answer = new { error = Program.SafeCode(e) }; }
          byte[] bytes = Encoding.UTF8.GetBytes(Core.Serialize(answer) + "\n");
          stream.Write(bytes, 0, bytes.Length);
        }
      }
      catch (SocketException) { if (stop) break; }
      catch (IOException) { }
      catch (ObjectDisposedException) { break; }
    }
  }
}
}
