using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace GaldaTro {
/// <summary>
/// This machine's identity and role, kept in Private\state.json. A hub also keeps every peer it
/// approved.
/// </summary>
internal sealed class State {
  public int Version = 1;
  public string MachineGuid;
  public string PublicKey;
  public string Role;
  public string Address;
  public string HubKey;
  public bool AutoConnect;
  public List<Peer> Peers = new List<Peer>();
}
internal sealed class Peer {
  public string MachineGuid;
  public string Computer;
  public string PublicKey;
  public string Address;
  public string Role;
  public string Name;
  public bool Revoked;
}
/// <summary>
/// What a device hands to the hub to be approved (the --request file).
/// </summary>
internal sealed class DeviceRequest {
  public int Version = 1;
  public string MachineGuid;
  public string Computer;
  public string PublicKey;
}
/// <summary>
/// The profile the hub issues to one device; it travels only inside a SignedActivation.
/// </summary>
internal sealed class Activation {
  public int Version = 1;
  public string MachineGuid;
  public string PublicKey;
  public string Role;
  public string Address;
  public string HubKey;
  public string Name;
  public string Endpoint;
}
/// <summary>
/// Payload is the Base64 of the serialized Activation and Signature its RSA SHA-256 signature.
/// </summary>
internal sealed class SignedActivation {
  public string Payload;
  public string Signature;
}
/// <summary>
/// DPAPI with machine scope; the name is the entropy, so data protected under one name does not
/// unprotect under another.
/// </summary>
internal static class MachineProtection {
  internal static byte[] Protect(byte[] data, string name) {
    return ProtectedData.Protect(data, Encoding.UTF8.GetBytes(name), DataProtectionScope.LocalMachine);
  }
  internal static byte[] Unprotect(byte[] data, string name) {
    return ProtectedData.Unprotect(data, Encoding.UTF8.GetBytes(name), DataProtectionScope.LocalMachine);
  }
}
}
