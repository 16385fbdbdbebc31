// Stand-in for the Windows host that Core reaches in-process (service control manager, file ACLs), used only when
// GaldaTro runs on a Unix host under Mono, whose ServiceController and ACL classes are not implemented there.
// Services go through the sc.exe stand-in of this folder; private folders and files get owner-only Unix modes.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace GaldaTro {
internal static class WindowsHost {
  [DllImport("libc", SetLastError = true)] private static extern int chmod(string path, uint mode);
  internal static void Restrict(string path, uint mode) {
    if (chmod(path, mode) != 0) throw new InvalidOperationException("CHMOD_" + Marshal.GetLastWin32Error());
  }
  /// <summary>
  /// The names ServiceController gives: Running, Stopped, or NotInstalled when sc.exe does not know it.
  /// </summary>
  internal static string ServiceStatus(string name) {
    try { return Core.Run("sc.exe", "query \"" + name + "\"", null, 10000).Contains("RUNNING") ? "Running" : "Stopped"; }
    catch { return "NotInstalled"; }
  }
  internal static void Control(string name, string command, string wanted) {
    if (ServiceStatus(name) != wanted) Core.Run("sc.exe", command + " \"" + name + "\"", null, 30000);
    for (int i = 0; i < 250 && ServiceStatus(name) != wanted; i++) Thread.Sleep(100);
    if (ServiceStatus(name) != wanted) throw new InvalidOperationException("SERVICE_TIMEOUT");
  }
}
}
