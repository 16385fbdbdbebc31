/*
 * Installs and removes a remote-connection setup, and restarts a tunnel service that failed to
 * start at boot. Remoting reads embedded scripts and passes them to Core.Ps, then registers a
 * guard service and writes state files. StartupRecovery takes the loaded State and reads the
 * System event log and a per-boot budget file to decide whether to start the stopped tunnel
 * service again. A budget file, a boot marker file and three static fields carry state between
 * calls, and writes happen under Core.MutationLock.
 */
using System;
using Microsoft.Win32;
using System.ServiceProcess;
using System.Diagnostics.Eventing.Reader;
using System.Globalization;
using System.IO;
using System.Management;
using System.Reflection;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace GaldaTro {
internal static class Remoting {
  /// <summary>
  /// Reads the embedded uninstall script as UTF-8 and passes its text to Core.Ps, without the admin
  /// check or lock that Bootstrap takes.
  /// </summary>
  internal static void Uninstall() {
    string script;
    using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("RemotingUninstall.ps1"))
    using (var reader = new StreamReader(stream, Encoding.UTF8)) script = reader.ReadToEnd();
    Core.Ps(script);
  }
  /// <summary>
  /// Everything runs under the mutation lock. The two JSON files are written last, so they appear
  /// only after the earlier steps have returned without throwing.
  /// </summary>
  internal static void Bootstrap() {
    Core.RequireAdmin();
    using (new Core.MutationLock()) {
      Core.Prepare();
      string script;
      using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Remoting.ps1"))
      using (var reader = new StreamReader(stream, Encoding.UTF8)) script = reader.ReadToEnd();
      Core.Ps(script);
      // The service is created only when it is absent, so running bootstrap again keeps the
      // existing registration; start= auto starts it with the system.
      if (!Core.ServiceExists("GaldaTroGuard")) Core.Run("sc.exe", "create GaldaTroGuard binPath= \"\\\"" + Core.Installed + "\\\" --service\" start= auto DisplayName= \"GaldaTro - Conexion automatica\"", null, 10000);
      // Applied on every run: the guard is restarted after 5, 15 and then 30 seconds on successive
      // failures, and the failure count resets after 86400 seconds.
      Core.Run("sc.exe", "failure GaldaTroGuard reset= 86400 actions= restart/5000/restart/15000/restart/30000", null, 10000);
      Core.StartService("GaldaTroGuard");
      // This AutoConnect value is what later allows StartupRecovery.TryRecover to act.
      Core.WriteJson(Path.Combine(Core.Root, "control.json"), new { AutoConnect = true, State = "ExplicitInstall", ChangedUtc = DateTime.UtcNow.ToString("o") });
      Core.WriteJson(Path.Combine(Core.Root, "bootstrap.json"), new { Version = VersionInfo.Number, PackageHash = Core.Hash(Core.Installed), Computer = Environment.MachineName, MachineGuid = Core.MachineGuid(), Ready = true, InstalledUtc = DateTime.UtcNow.ToString("o") });
    }
  }
}
internal sealed class StartupEvent {
  internal int Id;
  internal long Record;
  internal DateTime Utc;
  internal bool Timeout1053;
}
/// <summary>
/// Retry state saved for each boot. BootId is the boot time in "o" format, Attempts runs from 0 to
/// 3, and times are stored as "o" strings.
/// </summary>
internal sealed class RecoveryBudget {
  public string BootId;
  public long SeedRecord;
  public long LastRecord;
  public int Attempts;
  public string NextDueUtc;
  public string LastResult;
  public string AttemptUtc;
}
internal static class StartupRecovery {
  private static readonly string RecoveryPath = System.IO.Path.Combine(Core.Private, "startup-recovery.json");
  private static readonly string CompletedPath = System.IO.Path.Combine(Core.Private, "tunnel-running-boot.txt");
  private static DateTime? bootUtc;
  /// <summary>
  /// observedRunning latches once the tunnel is seen running and then blocks all recovery;
  /// successPersisted stops the boot marker from being rewritten on every call.
  /// </summary>
  private static bool observedRunning, successPersisted;
  private static string ServiceName { get { return "WireGuardTunnel$GaldaTro"; } }
  /// <summary>
  /// Takes LastBootUpTime from the first WMI instance, converts it to UTC and caches it. It throws
  /// when there is no instance.
  /// </summary>
  private static DateTime BootUtc() {
    if (bootUtc.HasValue) return bootUtc.Value;
    using (var searcher = new ManagementObjectSearcher("SELECT LastBootUpTime FROM Win32_OperatingSystem"))
    using (var instances = searcher.Get())
    foreach (ManagementObject instance in instances) using (instance) {
      bootUtc = ManagementDateTimeConverter.ToDateTime((string)instance["LastBootUpTime"]).ToUniversalTime();
      return bootUtc.Value;
    }
    throw new InvalidOperationException("BOOT_ID_UNAVAILABLE");
  }
  /// <summary>
  /// Returns true only when the service key exists and Start is 2, the automatic start type; a
  /// missing value reads as -1.
  /// </summary>
  private static bool Automatic() {
    using (var key = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\" + ServiceName))
      return key != null && Convert.ToInt32(key.GetValue("Start", -1)) == 2;
  }
  /// <summary>
  /// Quotes a value for XPath: Svc becomes 'Svc', a value containing an apostrophe gets double
  /// quotes, and a value containing both quote kinds is refused.
  /// </summary>
  private static string XPathLiteral(string value) {
    if (value.IndexOf('\'') < 0) return "'" + value + "'";
    if (value.IndexOf('"') < 0) return "\"" + value + "\"";
    throw new InvalidOperationException("SERVICE_NAME_AMBIGUOUS");
  }
  /// <summary>
  /// Reading in reverse makes ReadEvent return the newest matching service-manager event that names
  /// the service by its key or display name.
  /// </summary>
  private static StartupEvent Latest() {
    string displayName;
    using (var controller = new ServiceController(ServiceName)) displayName = controller.DisplayName;
    var scm = "Provider[@Name='Service Control Manager']";
    var accepted = "EventID=7000 or EventID=7009 or EventID=7035 or EventID=7036 or EventID=7031 or EventID=7034";
    var query = "*[System[" + scm + " and (" + accepted + ")]] and *[EventData[Data=" + XPathLiteral(ServiceName) + " or Data=" + XPathLiteral(displayName) + "]]";
    using (var reader = new EventLogReader(new EventLogQuery("System", PathType.LogName, query) { ReverseDirection = true }))
    using (var record = reader.ReadEvent()) {
      if (record == null || record.RecordId == null || record.TimeCreated == null) return null;
      var document = new XmlDocument();
      // With a null resolver, LoadXml does not fetch external entities.
      document.XmlResolver = null;
      document.LoadXml(record.ToXml());
      var data = document.SelectNodes("//*[local-name()='EventData']/*[local-name()='Data']");
      var named = false;
      var timeout = false;
      // The name check is repeated on the parsed data, and %%1053 in any Data node marks the event
      // as a start timeout.
      foreach (XmlNode node in data) {
        if (node.InnerText == ServiceName || node.InnerText == displayName) named = true;
        if (node.InnerText == "%%1053") timeout = true;
      }
      if (!named) return null;
      return new StartupEvent { Id = record.Id, Record = record.RecordId.Value, Utc = record.TimeCreated.Value.ToUniversalTime(), Timeout1053 = timeout };
    }
  }
  /// <summary>
  /// All conditions must hold. The event must fall between boot and now, and fewer than 3 attempts
  /// may have been made. Only a 7009, or a 7000 with the timeout insert, qualifies, so a later
  /// 7035, 7036, 7031 or 7034 blocks recovery.
  /// </summary>
  internal static bool Eligible(bool autoConnect, bool automatic, string status, StartupEvent ev, DateTime boot, DateTime now, int attempts, DateTime nextDue) {
    return autoConnect && automatic && status == "Stopped" && ev != null && ev.Record > 0 && ev.Utc >= boot && ev.Utc <= now &&
      attempts >= 0 && attempts < 3 && nextDue <= now && (ev.Id == 7009 || (ev.Id == 7000 && ev.Timeout1053));
  }
  /// <summary>
  /// A missing budget, or one from another boot, is replaced by a fresh one with zero attempts and
  /// DateTime.MinValue as its due time. A same-boot budget with Attempts outside 0 to 3 throws.
  /// </summary>
  internal static RecoveryBudget BudgetForBoot(RecoveryBudget previous, string id) {
    if (previous == null || previous.BootId != id)
      return new RecoveryBudget { BootId = id, NextDueUtc = DateTime.MinValue.ToString("o"), LastResult = "NotAttempted" };
    if (previous.Attempts < 0 || previous.Attempts > 3) throw new InvalidOperationException("RECOVERY_BUDGET_INVALID");
    return previous;
  }
  internal static bool CompletedBudget(RecoveryBudget budget) { return budget != null && budget.LastResult == "Running"; }
  /// <summary>
  /// Returns true when this process saw the service running, or when the marker file holds exactly
  /// this boot id. A marker over 512 bytes, or one that is not a round-trip date, throws.
  /// </summary>
  private static bool CompletedBoot(string id) {
    if (observedRunning) return true;
    if (!File.Exists(CompletedPath)) return false;
    if (new FileInfo(CompletedPath).Length > 512) throw new InvalidOperationException("BOOT_MARKER_INVALID");
    var marker = File.ReadAllText(CompletedPath, Encoding.UTF8);
    DateTime parsed;
    if (!DateTime.TryParse(marker, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out parsed))
      throw new InvalidOperationException("BOOT_MARKER_INVALID");
    return marker == id;
  }
  /// <summary>
  /// Cheap checks run first without the lock. Only a qualifying timeout event leads to taking the
  /// lock, reloading state and the event, and checking again with Eligible.
  /// </summary>
  internal static void TryRecover(State state) {
    var status = Core.ServiceStatus(ServiceName);
    if (status == "Running") {
      observedRunning = true;
      if (!successPersisted) {
        // The marker lets a later process in the same boot skip recovery. A failed write is
        // ignored and tried again next call, because successPersisted stays false.
        try { Core.Atomic(CompletedPath, Encoding.UTF8.GetBytes(BootUtc().ToString("o"))); successPersisted = true; }
        catch {}
      }
      return;
    }
    if (observedRunning || !state.AutoConnect || status != "Stopped" || !Automatic() || Core.ServiceStatus("GaldaTroGuard") != "Running") return;
    var boot = BootUtc();
    var now = DateTime.UtcNow;
    var ev = Latest();
    if (CompletedBoot(boot.ToString("o"))) return;
    if (ev == null || (ev.Id != 7009 && (ev.Id != 7000 || !ev.Timeout1053))) return;
    using (new Core.MutationLock()) {
      state = Core.Load();
      ev = Latest();
      now = DateTime.UtcNow;
      var previous = File.Exists(RecoveryPath) ? Core.ReadJson<RecoveryBudget>(RecoveryPath) : null;
      var budget = BudgetForBoot(previous, boot.ToString("o"));
      // A start that succeeded ends recovery for this boot, even while the newest event is still
      // the old timeout.
      if (CompletedBudget(budget)) return;
      var due = DateTime.Parse(budget.NextDueUtc, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
      var schedulerDue = due.ToUniversalTime();
      if (!Eligible(state.AutoConnect, Automatic(), Core.ServiceStatus(ServiceName), ev, boot, now, budget.Attempts, schedulerDue)) return;
      if (budget.Attempts == 0) budget.SeedRecord = ev.Record;
      budget.Attempts++;
      budget.LastRecord = ev.Record;
      budget.AttemptUtc = now.ToString("o");
      budget.LastResult = "Attempting";
      // The wait after attempt 1 is 15 seconds, after attempt 2 it is 30, and after attempt 3 it
      // is 60. Eligible keeps Attempts below 3 before the increment, so the index stays within 0
      // to 2.
      var delays = new[] { 15, 30, 60 }[budget.Attempts - 1];
      budget.NextDueUtc = now.AddSeconds(delays).ToString("o");
      // The attempt is saved before the start, so a crash or hang during the start still uses up
      // budget.
      Core.WriteJson(RecoveryPath, budget);
      try { Core.StartService(ServiceName); budget.LastResult = "Running"; }
      catch (Exception ex) { budget.LastResult = Program.SafeCode(ex); }
      // The due time is recounted from the end of the start call.
      budget.NextDueUtc = DateTime.UtcNow.AddSeconds(delays).ToString("o");
      Core.WriteJson(RecoveryPath, budget);
    }
  }
}
internal static class BuildIdentity {
  internal const string PublicKey = "<RSAKeyValue><Modulus>xI/us7plV0h4kVQ9phyQE+M7ue8Eukr1kTkEXxupE3uYUfVp1LyAu97xYRMhS1mxMpjh/JxMfBL7dNsdFt90aS0KmN3vFFhpfmHn+2pK2xwLP9IkyrnbUe4UB7xW1szZSTvC5P+YgU24ELhUNm7WQhTHWu73KvdkFnODzi7v5zGL6vrcnfBsT34++cBRjjXPWfDb1THpE05oM0z75zOYaqT5poChioG3+VvFl0FDvy576G0KqCWVKplz1xg92psJq2bhwa1DaByTD6wQwsW/vIJvEzbMv5tSVaaQfCWDZlr6+30gFzHX5CH0ViS58n3X7nGwYJhOK4PeQTG+sTZTacOKODdwAJ/RsWZFdQWoh5go7maUGo6Zb1cM4x0OMRf3R7D3OBJjV+D7+4i/EKYhcUEanREFGOuIMGiruwG2Qv1DItRBCpsCilYyuoyL2ioX2fs/PtesK9HAOpKKbQAV5k4WaVydmCSKQw6pl2SwN7bf6FUktlnO4jEnQtz9LMw9</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
}
internal static class VersionInfo {
  internal const string Number = "0.2.0", AssemblyNumber = "0.2.0.0";
}
}
