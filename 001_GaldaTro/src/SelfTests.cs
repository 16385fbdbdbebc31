/*
 * Runs in-process checks on synthetic data. Assert throws TEST_ plus the check name on the first
 * failure and otherwise counts a pass. The checks cover MachineProtection round trips, key and
 * enrollment validation, JSON escaping, the StartupRecovery decision and budget rules, and
 * Core.Verify of signed profiles against a temporary RSA key installed as Core.TrustAnchor. A run
 * that completes prints the pass count as JSON and returns 0.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace GaldaTro {
internal static class SelfTests {
  private static int count;
  /// <summary>
  /// The first false value stops the run, so the summary line is reached only when every check
  /// passed.
  /// </summary>
  private static void Assert(bool value, string name) {
    if (!value) throw new InvalidOperationException("TEST_" + name);
    count++;
  }
  internal static int Run() {
    Assert(ForwardPolicy.AbiValid(), "WFP_ABI");
    // Protected output must differ from the plaintext, unprotect back under the same name, and
    // fail under a different name.
    var secret = Encoding.UTF8.GetBytes("synthetic fixture; not a device credential");
    var encrypted = MachineProtection.Protect(secret, "GaldaTroFixture");
    Assert(!encrypted.SequenceEqual(secret), "DPAPI_ENCRYPT");
    Assert(MachineProtection.Unprotect(encrypted, "GaldaTroFixture").SequenceEqual(secret), "DPAPI_ROUNDTRIP");
    var wrongName = false;
    try { MachineProtection.Unprotect(encrypted, "DifferentName"); } catch { wrongName = true; }
    Assert(wrongName, "DPAPI_NAME");
    // Thirty-two zero bytes in base64 must be accepted as a key. The string "invalid", and the
    // same key with a trailing newline further down, must be rejected.
    Assert(Core.KeyValid(Convert.ToBase64String(new byte[32])), "KEY_VALID");
    Assert(!Core.KeyValid("invalid"), "KEY_INVALID");
    // Enrollment.Id must yield 64 characters and change when Computer or Addresses changes. Each
    // field is restored before the next variation.
    var request = new EnrollmentRequest { MachineGuid = Guid.NewGuid().ToString(), Computer = "SYNTHETIC", PublicKey = Convert.ToBase64String(new byte[32]), Addresses = new[] { "26.1.2.3" } };
    Enrollment.Validate(request);
    var id = Enrollment.Id(request);
    Assert(id.Length == 64, "ENROLLMENT_ID");
    request.Computer = "OTHER";
    Assert(Enrollment.Id(request) != id, "REQUEST_NAME_POISONING_ISOLATED");
    request.Computer = "SYNTHETIC";
    request.Addresses = new[] { "26.1.2.4" };
    Assert(Enrollment.Id(request) != id, "REQUEST_ADDRESS_POISONING_ISOLATED");
    // Validate must throw for a loopback address, a non-GUID machine id, an uppercase-hex GUID and
    // a repeated address. Each case restores the other fields first, so only one input is wrong at
    // a time.
    request.Addresses = new[] { "127.0.0.1" };
    var invalid = false;
    try { Enrollment.Validate(request); } catch { invalid = true; }
    Assert(invalid, "ENROLLMENT_ADDRESS_REJECT");
    request.Addresses = new[] { "26.1.2.3" };
    request.MachineGuid = "invalid";
    invalid = false;
    try { Enrollment.Validate(request); } catch { invalid = true; }
    Assert(invalid, "ENROLLMENT_GUID_REJECT");
    request.MachineGuid = "AAAAAAAA-1111-1111-1111-111111111111";
    invalid = false;
    try { Enrollment.Validate(request); } catch { invalid = true; }
    Assert(invalid, "ENROLLMENT_NONCANONICAL_GUID_REJECT");
    request.MachineGuid = Guid.NewGuid().ToString();
    request.Addresses = new[] { "26.1.2.3", "26.1.2.3" };
    invalid = false;
    try { Enrollment.Validate(request); } catch { invalid = true; }
    Assert(invalid, "ENROLLMENT_DUPLICATE_ADDRESS_REJECT");
    Assert(!Core.KeyValid(Convert.ToBase64String(new byte[32]) + "\n"), "ENROLLMENT_KEY_WHITESPACE_REJECT");
    // Every serialized character must be below 128, so the accented letters and Ñ have to come out
    // escaped.
    Assert(Core.Serialize(new { Value = "Conexión Ñ" }).All(c => c < 128), "JSON_ASCII");
    // Baseline: now is ten minutes after boot, and a 7000 timeout event occurs two minutes after
    // boot. Each following call changes one input from this eligible baseline.
    var bootUtc = new System.DateTime(2026, 11, 3, 18, 0, 0, System.DateTimeKind.Utc);
    var now = bootUtc.AddMinutes(10);
    var timeout = new StartupEvent { Id = 7000, Record = 100, Utc = bootUtc.AddMinutes(2), Timeout1053 = true };
    Assert(StartupRecovery.Eligible(true, true, "Stopped", timeout, bootUtc, now, 0, bootUtc), "BOOT_TIMEOUT_ALLOWED");
    Assert(!StartupRecovery.Eligible(false, true, "Stopped", timeout, bootUtc, now, 0, bootUtc), "EXPLICIT_DISCONNECT");
    Assert(!StartupRecovery.Eligible(true, false, "Stopped", timeout, bootUtc, now, 0, bootUtc), "MANUAL_STARTUP_MODE");
    Assert(!StartupRecovery.Eligible(true, true, "Running", timeout, bootUtc, now, 0, bootUtc), "RUNNING_NO_RESTART");
    Assert(!StartupRecovery.Eligible(true, true, "Stopped", timeout, bootUtc, now, 3, bootUtc), "RETRY_LIMIT");
    // A due time 20 seconds past now blocks recovery. Passing now as the boot time puts the event
    // before boot, which also blocks it.
    Assert(!StartupRecovery.Eligible(true, true, "Stopped", timeout, bootUtc, now, 0, now.AddSeconds(20)), "RETRY_BACKOFF");
    Assert(!StartupRecovery.Eligible(true, true, "Stopped", timeout, now, now, 0, bootUtc), "OLD_BOOT_IGNORED");
    timeout.Timeout1053 = false;
    Assert(!StartupRecovery.Eligible(true, true, "Stopped", timeout, bootUtc, now, 0, bootUtc), "NON_TIMEOUT_IGNORED");
    // A 7009 event qualifies even with Timeout1053 false, while none of the four later service
    // events ever does.
    timeout.Id = 7009;
    Assert(StartupRecovery.Eligible(true, true, "Stopped", timeout, bootUtc, now, 0, bootUtc), "SCM7009_ALLOWED");
    foreach (var later in new[] { 7035, 7036, 7031, 7034 }) {
      timeout.Id = later;
      Assert(!StartupRecovery.Eligible(true, true, "Stopped", timeout, bootUtc, now, 0, bootUtc), "LATER_SCM_INHIBITS");
    }
    // A budget with three attempts survives a JSON round trip. It is kept for the same boot id,
    // replaced with zero attempts for the next day's id, and counts as complete only when
    // LastResult is "Running".
    var recovery = new RecoveryBudget { BootId = bootUtc.ToString("o"), Attempts = 3, SeedRecord = 100, LastRecord = 102, NextDueUtc = now.ToString("o"), LastResult = "TimeoutException" };
    var reloaded = Core.Json.Deserialize<RecoveryBudget>(Core.Serialize(recovery));
    Assert(StartupRecovery.BudgetForBoot(reloaded, bootUtc.ToString("o")).Attempts == 3, "PERSISTENT_RETRY_BUDGET");
    Assert(StartupRecovery.BudgetForBoot(reloaded, bootUtc.AddDays(1).ToString("o")).Attempts == 0, "NEW_BOOT_BUDGET");
    Assert(!StartupRecovery.CompletedBudget(reloaded), "FAILED_BOOT_CAN_RETRY");
    reloaded.LastResult = "Running";
    Assert(StartupRecovery.CompletedBudget(reloaded), "SUCCESS_INHIBITS_OLD_TIMEOUT");
    var device = new DeviceRequest { MachineGuid = Guid.NewGuid().ToString(), PublicKey = Convert.ToBase64String(new byte[32]) };
    // A temporary 2048-bit key, not kept in the key store, replaces Core.TrustAnchor during these
    // checks and is restored in finally.
    using (var hub = new RSACryptoServiceProvider(2048)) {
      hub.PersistKeyInCsp = false;
      var oldAnchor = Core.TrustAnchor;
      Core.TrustAnchor = hub.ToXmlString(false);
      try {
        var profile = new Activation { MachineGuid = device.MachineGuid, PublicKey = device.PublicKey, Role = "device", Address = "10.203.0.3", HubKey = device.PublicKey, Endpoint = Core.Endpoint, Name = "Conexión Ñ" };
        var bytes = Encoding.UTF8.GetBytes(Core.Serialize(profile));
        // The UTF-8 JSON bytes are signed with SHA-256. Verify must return the same Address and
        // keep the Unicode name.
        var signed = new SignedActivation { Payload = Convert.ToBase64String(bytes), Signature = Convert.ToBase64String(hub.SignData(bytes, CryptoConfig.MapNameToOID("SHA256"))) };
        Assert(Core.Verify(signed, device).Address == profile.Address, "PROFILE_VALID");
        Assert(Core.Verify(signed, device).Name == profile.Name, "PROFILE_UNICODE");
        // A request from another machine GUID must be rejected. So must an admin payload swapped
        // in under the old signature.
        var wrongMachine = new DeviceRequest { MachineGuid = Guid.NewGuid().ToString(), PublicKey = device.PublicKey };
        var machineRejected = false;
        try { Core.Verify(signed, wrongMachine); } catch { machineRejected = true; }
        Assert(machineRejected, "PROFILE_MACHINE");
        signed.Payload = Convert.ToBase64String(Encoding.UTF8.GetBytes(Core.Serialize(new Activation { MachineGuid = device.MachineGuid, PublicKey = device.PublicKey, Role = "admin", Address = "10.203.0.2", HubKey = device.PublicKey, Endpoint = Core.Endpoint })));
        var tampered = false;
        try { Core.Verify(signed, device); } catch { tampered = true; }
        Assert(tampered, "PROFILE_TAMPER");
        // Each address is signed afresh, so these cases test that a correctly signed profile is
        // still rejected because of its address.
        foreach (var outOfDomain in new[] { "10.203.0.2", "10.204.0.3", "0.0.0.0", "10.203.255.255" }) {
          profile.Address = outOfDomain;
          bytes = Encoding.UTF8.GetBytes(Core.Serialize(profile));
          signed.Payload = Convert.ToBase64String(bytes);
          signed.Signature = Convert.ToBase64String(hub.SignData(bytes, CryptoConfig.MapNameToOID("SHA256")));
          var rejected = false;
          try { Core.Verify(signed, device); } catch { rejected = true; }
          Assert(rejected, "PROFILE_RANGE");
        }
      } finally { Core.TrustAnchor = oldAnchor; }
    }
    Console.WriteLine(Core.Serialize(new { passed = count, failed = 0, detail = "synthetic; no network or installation" }));
    return 0;
  }
}
}
