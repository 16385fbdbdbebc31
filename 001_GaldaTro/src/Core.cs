/*
 * Enrolls Windows machines into a WireGuard network run by one hub machine. Install copies the
 * executable into Program Files, locks down a data folder under ProgramData and installs the
 * bundled WireGuard package if it is absent; Prepare then creates the device key and a pending
 * state.json. On the hub, Approve turns a device's request into an activation signed with the
 * hub's RSA key, and on the device, Activate checks that signature against TrustAnchor before it
 * writes the tunnel config and installs the services. Most state-changing calls hold one global
 * named mutex, and Health reports service, handshake and gateway-echo status.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using System.Web.Script.Serialization;
namespace GaldaTro{
static class Core{
/// <summary>
/// Selects the WindowsHost calls in place of the Windows ACL and ServiceController calls throughout
/// the class.
/// </summary>
internal static readonly bool Unix=Environment.OSVersion.Platform==PlatformID.Unix;
// Gateway and Endpoint can be pointed elsewhere in the exe.config appSettings; the defaults are the network's own.
internal static readonly string Gateway=Setting("Gateway","10.203.0.1"),Endpoint=Setting("Endpoint","203.0.113.10:51828");
/// <summary>
/// A key missing from appSettings yields the fallback, but a key present with an empty value is
/// returned as that empty string.
/// </summary>
static string Setting(string key,string fallback){return System.Configuration.ConfigurationManager.AppSettings[key]??fallback;}
/// <summary>
/// PackageHash must equal Hash of the bundled MSI, and Hash also yields uppercase hex with no
/// dashes, so the comparison is plain string equality. Network is the whole range routed to an
/// admin peer.
/// </summary>
internal const string Tunnel="GaldaTro",Guard="GaldaTroGuard",AdminAddress="10.203.0.2",Network="10.203.0.0/16",PackageHash="7BFED60AD61B785C914B38B61555A975488E1D3EC472DBFB2FCDF498FCA75242";
/// <summary>
/// Root is made readable by the Users group in Install, while Private below it keeps a protected
/// ACL that does not inherit that grant.
/// </summary>
internal static readonly string Root=Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),"GaldaTro");
internal static readonly string Private=Path.Combine(Root,"Private");
internal static readonly string Installed=Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),"GaldaTro","GaldaTro.exe");
internal static readonly string Wg=Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),"WireGuard","wg.exe");
internal static readonly string WireGuard=Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),"WireGuard","wireguard.exe");
/// <summary>
/// Holds the tunnel config only after MachineProtection.Protect, and this same path is what
/// wireguard.exe is given when the tunnel service is installed.
/// </summary>
internal static readonly string Config=Path.Combine(Private,"GaldaTro.conf.dpapi");
internal static readonly string StatePath=Path.Combine(Private,"state.json");
/// <summary>
/// The 1 MiB limit matches the file-size cap that ReadJson checks before it parses.
/// </summary>
internal static readonly JavaScriptSerializer Json=new JavaScriptSerializer{MaxJsonLength=1048576};
internal static string Serialize(object o){string raw=Json.Serialize(o); StringBuilder sb=new StringBuilder(raw.Length); foreach(char ch in raw){if(ch>127)sb.Append("\\u"+((int)ch).ToString("x4"));else sb.Append(ch);} return sb.ToString();}
internal static bool IsAdmin(){return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);}
internal static void RequireAdmin(){if(!IsAdmin())throw new InvalidOperationException("ADMIN_REQUIRED");}
/// <summary>
/// Lowercased so that Load can compare it exactly with the value stored in state.json, which ties
/// the state to this machine.
/// </summary>
internal static string MachineGuid(){using(var k=Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))return ((string)k.GetValue("MachineGuid")).ToLowerInvariant();}
/// <summary>
/// Walks from the full path up to the drive root and throws if any existing folder on the way is a
/// reparse point such as a junction or symlink. Folders that do not exist yet are skipped.
/// </summary>
internal static void NoLinks(string path){var dir=new DirectoryInfo(Path.GetFullPath(path));while(dir!=null){if(dir.Exists&&(dir.Attributes&FileAttributes.ReparsePoint)!=0)throw new InvalidOperationException("PATH_REPARSE");dir=dir.Parent;}}
/// <summary>
/// Builds a protected ACL, so no inherited rules are kept: LocalSystem (S-1-5-18) and
/// Administrators (S-1-5-32-544) get full control passed down to children, and Administrators
/// become the owner.
/// </summary>
internal static void PrivateDirectory(string path){NoLinks(path);Directory.CreateDirectory(path);if(Unix){WindowsHost.Restrict(path,Convert.ToUInt32("700",8));return;}var sec=new DirectorySecurity();sec.SetAccessRuleProtection(true,false);foreach(string s in new[]{"S-1-5-18","S-1-5-32-544"})sec.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(s),FileSystemRights.FullControl,InheritanceFlags.ContainerInherit|InheritanceFlags.ObjectInherit,PropagationFlags.None,AccessControlType.Allow));sec.SetOwner(new SecurityIdentifier("S-1-5-32-544"));Directory.SetAccessControl(path,sec);}
/// <summary>
/// A missing file is a no-op. An existing file must not be a reparse point and must be owned by
/// LocalSystem, Administrators or the current user; its ACL is then replaced with System and
/// Administrators full control only.
/// </summary>
static void SecurePrivateFile(string path){if(!File.Exists(path))return;if((File.GetAttributes(path)&FileAttributes.ReparsePoint)!=0)throw new InvalidOperationException("FILE_REPARSE");if(Unix){WindowsHost.Restrict(path,Convert.ToUInt32("600",8));return;}var cur=File.GetAccessControl(path);var owner=cur.GetOwner(typeof(SecurityIdentifier)).Value;if(owner!="S-1-5-18"&&owner!="S-1-5-32-544"&&owner!=WindowsIdentity.GetCurrent().User.Value)throw new InvalidOperationException("PRIVATE_OWNER");var sec=new FileSecurity();sec.SetAccessRuleProtection(true,false);sec.SetOwner(new SecurityIdentifier("S-1-5-32-544"));foreach(string s in new[]{"S-1-5-18","S-1-5-32-544"})sec.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(s),FileSystemRights.FullControl,AccessControlType.Allow));File.SetAccessControl(path,sec);}
/// <summary>
/// Writes to a uniquely named temp file with CreateNew, then swaps it in with File.Replace or
/// File.Move, so readers see either the old or the new content. Targets inside Private are secured
/// before the write, on the temp file and after the swap. The finally block removes any temp file
/// left behind by a failure.
/// </summary>
internal static void Atomic(string path,byte[] bytes){NoLinks(Path.GetDirectoryName(path));if(File.Exists(path)&&(File.GetAttributes(path)&FileAttributes.ReparsePoint)!=0)throw new InvalidOperationException("FILE_REPARSE");string tmp=path+"."+Guid.NewGuid().ToString("N")+".tmp";bool privateTarget=false;try{privateTarget=Path.GetFullPath(path).StartsWith(Path.GetFullPath(Private)+Path.DirectorySeparatorChar,StringComparison.OrdinalIgnoreCase);if(privateTarget)SecurePrivateFile(path);using(var fs=new FileStream(tmp,FileMode.CreateNew,FileAccess.Write,FileShare.None))fs.Write(bytes,0,bytes.Length);if(privateTarget)SecurePrivateFile(tmp);if(File.Exists(path))File.Replace(tmp,path,null);else File.Move(tmp,path);if(privateTarget)SecurePrivateFile(path);}finally{if(File.Exists(tmp))File.Delete(tmp);}}
internal static void WriteJson(string path,object data){Atomic(path,Encoding.UTF8.GetBytes(Serialize(data)));}
/// <summary>
/// FileInfo.Length throws when the file is missing, so an absent path fails before any read.
/// </summary>
internal static T ReadJson<T>(string path){if(new FileInfo(path).Length>1048576)throw new InvalidOperationException("FILE_SIZE");return Json.Deserialize<T>(File.ReadAllText(path,Encoding.UTF8));}
/// <summary>
/// Rejects a state file from another machine or with a malformed public key, so a copied state.json
/// cannot be loaded.
/// </summary>
internal static State Load(){var s=ReadJson<State>(StatePath);if(s.Version!=1||s.MachineGuid!=MachineGuid()||!KeyValid(s.PublicKey))throw new InvalidOperationException("STATE_IDENTITY");return s;}
internal static void Save(State s){WriteJson(StatePath,s);}
/// <summary>
/// Requires exactly 32 decoded bytes and a canonical round trip. A 44-character Base64 key passes,
/// while whitespace, other padding or a 31-byte key fails.
/// </summary>
internal static bool KeyValid(string key){try{var b=Convert.FromBase64String(key);return b.Length==32&&Convert.ToBase64String(b)==key;}catch{return false;}}
internal static string Hash(string path){using(var sha=SHA256.Create())using(var fs=File.OpenRead(path))return BitConverter.ToString(sha.ComputeHash(fs)).Replace("-","");}
/// <summary>
/// Both output streams are read asynchronously before waiting, so a child that fills a pipe cannot
/// block. On timeout the process is killed and PROCESS_TIMEOUT is thrown. A nonzero exit throws,
/// except msiexec's 3010 (restart required). Returns trimmed stdout.
/// </summary>
internal static string Run(string file,string args,string input,int timeout){var psi=new ProcessStartInfo(file,args){UseShellExecute=false,CreateNoWindow=true,RedirectStandardOutput=true,RedirectStandardError=true,RedirectStandardInput=input!=null};using(var p=Process.Start(psi)){var outTask=p.StandardOutput.ReadToEndAsync();var errTask=p.StandardError.ReadToEndAsync();if(input!=null){p.StandardInput.Write(input);p.StandardInput.Close();}if(!p.WaitForExit(timeout)){try{p.Kill();}catch{}throw new InvalidOperationException("PROCESS_TIMEOUT");}Task.WaitAll(outTask,errTask);if(p.ExitCode!=0&&!(Path.GetFileName(file).Equals("msiexec.exe",StringComparison.OrdinalIgnoreCase)&&p.ExitCode==3010))throw new InvalidOperationException("PROCESS_EXIT_"+p.ExitCode);return outTask.Result.Trim();}}
/// <summary>
/// Prefixes the script so any error stops it, and passes it as Base64 of UTF-16LE, the encoding
/// -EncodedCommand expects. A failure then surfaces as a nonzero exit from Run.
/// </summary>
internal static string Ps(string script){return Run(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System),@"WindowsPowerShell\v1.0\powershell.exe"),"-NoProfile -NonInteractive -EncodedCommand "+Convert.ToBase64String(Encoding.Unicode.GetBytes("$ErrorActionPreference='Stop';"+script)),null,30000);}
/// <summary>
/// Restarts after 5s, 15s and 60s, and resets the failure count after 86400 seconds. failureflag 1
/// also applies these actions when the service stops with an error, not only when it crashes.
/// </summary>
internal static void Recovery(string service){Run("sc.exe","failure \""+service+"\" reset= 86400 actions= restart/5000/restart/15000/restart/60000",null,10000);Run("sc.exe","failureflag \""+service+"\" 1",null,10000);}
internal static bool ServiceExists(string name){if(Unix)return WindowsHost.ServiceStatus(name)!="NotInstalled";return ServiceController.GetServices().Any(x=>x.ServiceName==name);}
internal static string ServiceStatus(string name){if(Unix)return WindowsHost.ServiceStatus(name);try{using(var sc=new ServiceController(name))return sc.Status.ToString();}catch{return "NotInstalled";}}
/// <summary>
/// A service that is not Stopped, for example StartPending, is only waited on. The wait throws if
/// Running is not reached within 25 seconds.
/// </summary>
internal static void StartService(string name){if(Unix){WindowsHost.Control(name,"start","Running");return;}using(var sc=new ServiceController(name)){if(sc.Status==ServiceControllerStatus.Stopped)sc.Start();sc.WaitForStatus(ServiceControllerStatus.Running,TimeSpan.FromSeconds(25));}}
internal static void StopService(string name){if(Unix){WindowsHost.Control(name,"stop","Stopped");return;}using(var sc=new ServiceController(name)){if(sc.Status!=ServiceControllerStatus.Stopped){sc.Stop();sc.WaitForStatus(ServiceControllerStatus.Stopped,TimeSpan.FromSeconds(25));}}}
/// <summary>
/// Order matters: the folders and secrets are secured before the executable is copied, and
/// WireGuard must be present before installation.json is written and the tunnel startup is
/// reapplied.
/// </summary>
internal static void Install(){
RequireAdmin();
if(!Environment.Is64BitOperatingSystem)throw new InvalidOperationException("WINDOWS_X64_REQUIRED");
// The Users read/execute rule is added after PrivateDirectory so that non-admins can read files in
// Root; Private's protected ACL blocks inheritance of it.
NoLinks(Root);PrivateDirectory(Root);if(Unix)WindowsHost.Restrict(Root,Convert.ToUInt32("755",8));else{var ac=Directory.GetAccessControl(Root);ac.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier("S-1-5-32-545"),FileSystemRights.ReadAndExecute,InheritanceFlags.ContainerInherit|InheritanceFlags.ObjectInherit,PropagationFlags.None,AccessControlType.Allow));Directory.SetAccessControl(Root,ac);}
PrivateDirectory(Private);
// Secret files that do not exist yet are skipped by SecurePrivateFile; ones that do exist get
// their ownership checked and their ACL reset.
foreach(var secret in new[]{"state.json","device-key.dpapi","signing-key.dpapi","GaldaTro.conf.dpapi"})SecurePrivateFile(Path.Combine(Private,secret));
string destDir=Path.GetDirectoryName(Installed);PrivateDirectory(destDir);if(Unix)WindowsHost.Restrict(destDir,Convert.ToUInt32("755",8));else{var da=Directory.GetAccessControl(destDir);da.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier("S-1-5-32-545"),FileSystemRights.ReadAndExecute,InheritanceFlags.ContainerInherit|InheritanceFlags.ObjectInherit,PropagationFlags.None,AccessControlType.Allow));Directory.SetAccessControl(destDir,da);}
string self=Assembly.GetExecutingAssembly().Location;
if(!string.Equals(self,Installed,StringComparison.OrdinalIgnoreCase)){
if(File.Exists(Installed)&&new Version(FileVersionInfo.GetVersionInfo(Installed).FileVersion)>new Version("0.2.0.0"))throw new InvalidOperationException("NEWER_VERSION_INSTALLED");
bool replace=!File.Exists(Installed)||Hash(self)!=Hash(Installed);
// The guard service runs the installed executable (see InstallServices), so it is stopped during
// replacement and restarted in the finally block even if the copy fails.
bool restartGuard=replace&&ServiceStatus("GaldaTroGuard")=="Running";
if(restartGuard)StopService("GaldaTroGuard");
try{
if(replace){
string tmp=Path.Combine(destDir,Guid.NewGuid().ToString("N")+".tmp");
// The copy goes to a temp file in the same folder and is hash-checked before it replaces the
// installed file.
try{File.Copy(self,tmp,false);if(Hash(self)!=Hash(tmp))throw new InvalidOperationException("INSTALL_HASH");
// The previous executable is kept in Private under a UTC timestamp with milliseconds, so repeated
// installs do not collide.
if(File.Exists(Installed)){string backup=Path.Combine(Private,"previous-"+DateTime.UtcNow.ToString("yyyyMMddHHmmssfff")+".exe");File.Replace(tmp,Installed,backup);}else File.Move(tmp,Installed);}finally{if(File.Exists(tmp))File.Delete(tmp);}
}
}finally{if(restartGuard)StartService("GaldaTroGuard");}
}
if(!File.Exists(WireGuard)||!File.Exists(Wg)){
string msi=Path.Combine(Private,"wireguard-1.1.1.msi");
// The embedded MSI is extracted into Private and installed only if its SHA-256 matches
// PackageHash.
using(var src=Assembly.GetExecutingAssembly().GetManifestResourceStream("WireGuard.msi"))using(var dst=File.Create(msi))src.CopyTo(dst);
if(Hash(msi)!=PackageHash)throw new InvalidOperationException("PACKAGE_HASH");
Run("msiexec.exe","/i \""+msi+"\" /qn DO_NOT_LAUNCH=1 /norestart",null,120000);File.Delete(msi);
}
if(!File.Exists(WireGuard)||!File.Exists(Wg))throw new InvalidOperationException("WIREGUARD_INSTALL");
WriteJson(Path.Combine(Root,"installation.json"),new{Version="0.2.0",Computer=Environment.MachineName,Application=Installed});
// An existing tunnel service gets its startup type set again from the saved AutoConnect flag.
if(File.Exists(StatePath)&&ServiceExists("WireGuardTunnel$GaldaTro"))ConfigureTunnelStartup(Load().AutoConnect);
}
internal static State Prepare(){using(new MutationLock())return PrepareLocked();}
/// <summary>
/// Runs Install first, then returns the existing state if there is one. Otherwise wg genkey makes a
/// private key and wg pubkey derives the public key from it via stdin. Only the protected private
/// key is written to disk; the plaintext buffer is cleared. The new state starts with the pending
/// role.
/// </summary>
static State PrepareLocked(){Install();if(File.Exists(StatePath))return Load();string priv=Run(Wg,"genkey",null,10000);if(!KeyValid(priv))throw new InvalidOperationException("KEYGEN");string pub=Run(Wg,"pubkey",priv+"\n",10000);if(!KeyValid(pub))throw new InvalidOperationException("PUBKEY");var material=Encoding.ASCII.GetBytes(priv);try{Atomic(Path.Combine(Private,"device-key.dpapi"),MachineProtection.Protect(material,"GaldaTroDeviceKey"));}finally{Array.Clear(material,0,material.Length);priv=null;}var s=new State{MachineGuid=MachineGuid(),PublicKey=pub,Role="pending"};Save(s);return s;}
internal static DeviceRequest Request(){var s=Prepare();return new DeviceRequest{MachineGuid=s.MachineGuid,Computer=Environment.MachineName,PublicKey=s.PublicKey};}
/// <summary>
/// The decrypted bytes are cleared after conversion; only the returned string keeps the key.
/// </summary>
static string PrivateKey(){byte[] bytes=MachineProtection.Unprotect(File.ReadAllBytes(Path.Combine(Private,"device-key.dpapi")),"GaldaTroDeviceKey");try{return Encoding.ASCII.GetString(bytes);}finally{Array.Clear(bytes,0,bytes.Length);}}
/// <summary>
/// A hub takes /16, listens on 51828 and lists each non-revoked peer as a /32. Any other role has a
/// single hub peer reached at Endpoint: an admin routes the whole Network, and a device routes only
/// the gateway and admin addresses.
/// </summary>
internal static string BuildConfig(State s){var sb=new StringBuilder("[Interface]\nPrivateKey = "+PrivateKey()+"\nAddress = "+s.Address+(s.Role=="hub"?"/16":"/32")+"\nMTU = 1380\n");if(s.Role=="hub"){sb.Append("ListenPort = 51828\n");foreach(var p in s.Peers.Where(x=>!x.Revoked))sb.Append("\n[Peer]\nPublicKey = "+p.PublicKey+"\nAllowedIPs = "+p.Address+"/32\n");}else sb.Append("\n[Peer]\nPublicKey = "+s.HubKey+"\nEndpoint = "+Endpoint+"\nAllowedIPs = "+(s.Role=="admin"?Network:Gateway+"/32, "+AdminAddress+"/32")+"\nPersistentKeepalive = 25\n");return sb.ToString();}
internal static void SaveConfig(State s){byte[] b=Encoding.UTF8.GetBytes(BuildConfig(s));try{Atomic(Config,MachineProtection.Protect(b,Tunnel));}finally{Array.Clear(b,0,b.Length);}}
/// <summary>
/// Creates the guard service (auto start, runs Installed with --service) and the tunnel service
/// only if they are missing. The tunnel is started before the guard.
/// </summary>
internal static void InstallServices(State s){if(!ServiceExists(Guard))Run("sc.exe","create GaldaTroGuard binPath= \"\\\""+Installed+"\\\" --service\" start= auto DisplayName= \"GaldaTro - Conexion automatica\"",null,10000);Recovery(Guard);if(!ServiceExists("WireGuardTunnel$GaldaTro"))Run(WireGuard,"/installtunnelservice "+"\""+Config+"\"",null,30000);ConfigureTunnelStartup(s.AutoConnect);Recovery("WireGuardTunnel$GaldaTro");StartService("WireGuardTunnel$GaldaTro");StartService(Guard);}
/// <summary>
/// AutoConnect on means delayed automatic start; off means manual start only.
/// </summary>
internal static void ConfigureTunnelStartup(bool enabled){Run("sc.exe","config \"WireGuardTunnel$GaldaTro\" start= "+(enabled?"delayed-auto":"demand"),null,10000);}
internal static string InitHub(){using(new MutationLock())return InitHubLocked();}
/// <summary>
/// Allowed only from pending or hub, so repeated calls are harmless. The 3072-bit RSA signing key
/// is created once and kept. The hub uses its own WireGuard key as HubKey and Gateway as its
/// address, and the returned public XML is what devices need as TrustAnchor.
/// </summary>
static string InitHubLocked(){State s=Prepare();if(s.Role!="pending"&&s.Role!="hub")throw new InvalidOperationException("HUB_ROLE_CONFLICT");string keyPath=Path.Combine(Private,"signing-key.dpapi");if(!File.Exists(keyPath)){using(var rsa=new RSACryptoServiceProvider(3072)){rsa.PersistKeyInCsp=false;byte[] material=Encoding.UTF8.GetBytes(rsa.ToXmlString(true));try{Atomic(keyPath,MachineProtection.Protect(material,"GaldaTroSigning"));}finally{Array.Clear(material,0,material.Length);}}}s.Role="hub";s.Address=Gateway;s.HubKey=s.PublicKey;Save(s);SaveConfig(s);InstallServices(s);return SigningPublicKey();}
static RSACryptoServiceProvider SigningKey(){byte[] b=MachineProtection.Unprotect(File.ReadAllBytes(Path.Combine(Private,"signing-key.dpapi")),"GaldaTroSigning");try{var rsa=new RSACryptoServiceProvider();rsa.PersistKeyInCsp=false;rsa.FromXmlString(Encoding.UTF8.GetString(b));return rsa;}finally{Array.Clear(b,0,b.Length);}}
internal static string SigningPublicKey(){using(var rsa=SigningKey())return rsa.ToXmlString(false);}
internal static SignedActivation Approve(DeviceRequest r,string role,string name){
RequireAdmin();
// Validates the request shape: a 36-character hex-and-dash GUID, a valid key, a known role and a
// name of 1 to 100 characters.
if(r.Version!=1||!Regex.IsMatch(r.MachineGuid??"","^[a-fA-F0-9-]{36}$")||!KeyValid(r.PublicKey)||(role!="admin"&&role!="device")||string.IsNullOrWhiteSpace(name)||name.Length>100)throw new InvalidOperationException("REQUEST_INVALID");
// Uses the same mutex name as MutationLock, so approvals and other changes on the hub never
// overlap.
using(var enrollmentLock=new Mutex(false,"Global\\GaldaTroEnrollment")){if(!enrollmentLock.WaitOne(TimeSpan.FromSeconds(15)))throw new InvalidOperationException("ENROLLMENT_BUSY");try{
State s=Load();if(s.Role!="hub")throw new InvalidOperationException("HUB_REQUIRED");
// SingleOrDefault throws if two peers match. An exact match with the same role that is not revoked
// is approved again without changing the state, which yields a freshly signed activation.
Peer peer=s.Peers.SingleOrDefault(x=>x.MachineGuid==r.MachineGuid||x.PublicKey==r.PublicKey);
if(peer!=null&&(peer.MachineGuid!=r.MachineGuid||peer.PublicKey!=r.PublicKey||peer.Role!=role||peer.Revoked))throw new InvalidOperationException("ENROLLMENT_CONFLICT");
if(peer==null){
if(role=="admin"&&s.Peers.Any(x=>x.Role=="admin"&&!x.Revoked))throw new InvalidOperationException("ADMIN_ALREADY_ASSIGNED");
string address=AdminAddress;if(role=="device"){int n=3;while(n<65535&&s.Peers.Any(x=>x.Address=="10.203."+(n/256)+"."+(n%256)))n++;if(n>=65535)throw new InvalidOperationException("NETWORK_FULL");address="10.203."+(n/256)+"."+(n%256);}
peer=new Peer{MachineGuid=r.MachineGuid,Computer=r.Computer,PublicKey=r.PublicKey,Address=address,Role=role,Name=name};s.Peers.Add(peer);Save(s);
}
// Updates both the stored config and the running interface, so the peer works without restarting
// the tunnel.
SaveConfig(s);Run(Wg,"set GaldaTro peer "+peer.PublicKey+" allowed-ips "+peer.Address+"/32",null,10000);
var a=new Activation{MachineGuid=peer.MachineGuid,PublicKey=peer.PublicKey,Role=peer.Role,Address=peer.Address,HubKey=s.PublicKey,Name=peer.Name,Endpoint=Endpoint};byte[] bytes=Encoding.UTF8.GetBytes(Serialize(a));
// The payload is Base64 of the exact signed bytes, which Verify decodes and checks before parsing
// any JSON.
using(var rsa=SigningKey())return new SignedActivation{Payload=Convert.ToBase64String(bytes),Signature=Convert.ToBase64String(rsa.SignData(bytes,CryptoConfig.MapNameToOID("SHA256")))};
}finally{enrollmentLock.ReleaseMutex();}}}
internal static Activation Verify(SignedActivation profile,DeviceRequest r){
// The size cap is applied to the decoded payload before the signature is verified or anything is
// parsed.
byte[] bytes=Convert.FromBase64String(profile.Payload);if(bytes.Length>16384)throw new InvalidOperationException("PROFILE_SIZE");
using(var rsa=new RSACryptoServiceProvider()){rsa.PersistKeyInCsp=false;rsa.FromXmlString(TrustAnchor);if(!rsa.VerifyData(bytes,CryptoConfig.MapNameToOID("SHA256"),Convert.FromBase64String(profile.Signature)))throw new InvalidOperationException("PROFILE_SIGNATURE");}
var a=Json.Deserialize<Activation>(Encoding.UTF8.GetString(bytes));IPAddress ip;
// The activation must name this machine's GUID and public key, and carry the same Endpoint this
// build is configured with.
if(a.Version!=1||a.MachineGuid!=r.MachineGuid||a.PublicKey!=r.PublicKey||!KeyValid(a.HubKey)||a.Endpoint!=Endpoint||!IPAddress.TryParse(a.Address,out ip)||ip.AddressFamily!=System.Net.Sockets.AddressFamily.InterNetwork)throw new InvalidOperationException("PROFILE_IDENTITY");
// Packs the IPv4 address big-endian: a.b.c.d becomes a<<24 | b<<16 | c<<8 | d, so the role check
// below is a numeric range test.
var b=ip.GetAddressBytes();uint v=((uint)b[0]<<24)|((uint)b[1]<<16)|((uint)b[2]<<8)|b[3];
if((a.Role=="admin"&&a.Address!=AdminAddress)||(a.Role=="device"&&(v<181075971||v>181141502))||(a.Role!="admin"&&a.Role!="device"))throw new InvalidOperationException("PROFILE_ADDRESS");
return a;
}
internal static State Activate(SignedActivation profile){using(new MutationLock())return ActivateLocked(profile);}
/// <summary>
/// Acts only while the state is pending with AutoConnect set; otherwise the loaded state is
/// returned unchanged. Load throws if there is no state yet.
/// </summary>
internal static State ActivateAutomatically(SignedActivation profile){using(new MutationLock()){State current=Load();if(current.Role!="pending"||!current.AutoConnect)return current;return ActivateLocked(profile);}}
static State ActivateLocked(SignedActivation profile){
RequireAdmin();State s=Prepare();Activation a=Verify(profile,new DeviceRequest{MachineGuid=s.MachineGuid,PublicKey=s.PublicKey});
// Activating again with the same role, address and hub key is allowed and rewrites the config; any
// difference throws. AutoConnect is switched on by every activation.
if(s.Role!="pending"&&(s.Role!=a.Role||s.Address!=a.Address||s.HubKey!=a.HubKey))throw new InvalidOperationException("ACTIVATION_CONFLICT");s.Role=a.Role;s.Address=a.Address;s.HubKey=a.HubKey;s.AutoConnect=true;Save(s);SaveConfig(s);InstallServices(s);return s;
}
/// <summary>
/// Prefers the active peer at the address; otherwise it takes the last matching entry. BuildConfig
/// drops revoked peers, and the live interface removes the peer immediately.
/// </summary>
internal static void Revoke(string address){RequireAdmin();using(new MutationLock()){State s=Load();if(s.Role!="hub")throw new InvalidOperationException("HUB_REQUIRED");Peer p=s.Peers.SingleOrDefault(x=>x.Address==address&&!x.Revoked)??s.Peers.LastOrDefault(x=>x.Address==address);if(p==null)throw new InvalidOperationException("PEER_NOT_FOUND");p.Revoked=true;Save(s);SaveConfig(s);Run(Wg,"set GaldaTro peer "+p.PublicKey+" remove",null,10000);}}
/// <summary>
/// Enabling starts the tunnel and the guard; disabling stops only the tunnel, and the guard service
/// is left as it is.
/// </summary>
internal static void SetAutoConnect(bool enabled){RequireAdmin();using(new MutationLock()){State s=Load();s.AutoConnect=enabled;Save(s);if(ServiceExists("WireGuardTunnel$GaldaTro")){ConfigureTunnelStartup(enabled);if(enabled)StartService("WireGuardTunnel$GaldaTro");else StopService("WireGuardTunnel$GaldaTro");}if(enabled&&ServiceExists("GaldaTroGuard"))StartService("GaldaTroGuard");}}
internal static object Health(){
// The state file is read only when running as admin, so non-admin callers get a null address and
// role.
string st=ServiceStatus("WireGuardTunnel$GaldaTro");string addr=null,role=null;if(File.Exists(StatePath)&&IsAdmin()){var s=Load();addr=s.Address;role=s.Role;}long age=0;bool tunnel=false;
string source="live-wireguard";
if(st=="Running"&&IsAdmin()){
// Each output line is a public key and a Unix epoch (0 if there has never been a handshake), and
// the newest one is kept. If the admin wg call fails, the fallback below is tried.
try{string output=Run(Wg,"show GaldaTro latest-handshakes",null,5000);foreach(string line in output.Split('\n')){var x=line.Split(new[]{'\t',' '},StringSplitOptions.RemoveEmptyEntries);long epoch;if(x.Length==2&&long.TryParse(x[1],out epoch))age=Math.Max(age,epoch);}}
catch{
try{
var s=ReadJson<Dictionary<string,object>>(Path.Combine(Root,"status.json"));
var observed=DateTime.Parse((string)s["ObservedUtc"],null,System.Globalization.DateTimeStyles.RoundtripKind).ToUniversalTime();
double independentAge=(DateTime.UtcNow-observed).TotalSeconds;
long statusAge=Convert.ToInt64(s["HandshakeAgeSeconds"]);
// The status file is used only if it was written under 30 seconds ago by this computer for the
// same address while the guard is running.
if(independentAge>=0&&independentAge<30&&statusAge>=0&&(string)s["Computer"]==Environment.MachineName&&(string)s["Address"]==addr&&ServiceStatus("GaldaTroGuard")=="Running"){
 // Rebuilds the handshake epoch. For example, a file written 10s ago reporting 40s gives an epoch
 // 50s in the past, so handshakeAge comes out as 50.
 age=(long)(DateTime.UtcNow-new DateTime(1970,1,1)).TotalSeconds-statusAge-(long)independentAge;source="system-service";
}
}catch{}
}
// Connects to the gateway on port 51829, sends 24 random bytes and counts the gateway as reachable
// only if the same 24 bytes come back within the 3-second timeouts.
if(role!="hub"){try{using(var probe=new TcpClient()){var connect=probe.BeginConnect(Gateway,51829,null,null);if(!connect.AsyncWaitHandle.WaitOne(3000))throw new System.TimeoutException();probe.EndConnect(connect);probe.ReceiveTimeout=3000;probe.SendTimeout=3000;var nonce=new byte[24];using(var rng=System.Security.Cryptography.RandomNumberGenerator.Create())rng.GetBytes(nonce);var stream=probe.GetStream();stream.Write(nonce,0,nonce.Length);var returned=new byte[24];int offset=0;while(offset<24){int n=stream.Read(returned,offset,24-offset);if(n<=0)break;offset+=n;}tunnel=offset==24&&nonce.SequenceEqual(returned);}}catch{}}
}
// An age of 0 means no handshake was found and is reported as -1.
long handshakeAge=age==0?-1:(long)(DateTime.UtcNow-new DateTime(1970,1,1)).TotalSeconds-age;
// A handshake counts as current under 180 seconds, and only while the tunnel service is Running.
bool handshakeCurrent=st=="Running"&&handshakeAge>=0&&handshakeAge<180;
return new{Version="0.2.0",ObservedUtc=DateTime.UtcNow.ToString("o"),Source=source,Computer=Environment.MachineName,Address=addr,Role=role,TunnelService=st,GuardService=ServiceStatus("GaldaTroGuard"),HandshakeAgeSeconds=handshakeAge,GatewayReachable=tunnel,Healthy=st=="Running"&&handshakeCurrent&&tunnel};
}
/// <summary>
/// Repeated acquisition on one thread works because a Windows mutex is recursively owned. InitHub
/// and Activate call Prepare inside their own lock, which relies on this.
/// </summary>
internal sealed class MutationLock:IDisposable{Mutex mutex;internal MutationLock(){mutex=new Mutex(false,"Global\\GaldaTroEnrollment");if(!mutex.WaitOne(TimeSpan.FromSeconds(15))){mutex.Dispose();throw new InvalidOperationException("ENROLLMENT_BUSY");}}public void Dispose(){mutex.ReleaseMutex();mutex.Dispose();}}
// The hub whose signatures devices accept; a separate hub is named by the TrustAnchor appSetting.
internal static string TrustAnchor=Setting("TrustAnchor","<RSAKeyValue><Modulus>xI/us7plV0h4kVQ9phyQE+M7ue8Eukr1kTkEXxupE3uYUfVp1LyAu97xYRMhS1mxMpjh/JxMfBL7dNsdFt90aS0KmN3vFFhpfmHn+2pK2xwLP9IkyrnbUe4UB7xW1szZSTvC5P+YgU24ELhUNm7WQhTHWu73KvdkFnODzi7v5zGL6vrcnfBsT34++cBRjjXPWfDb1THpE05oM0z75zOYaqT5poChioG3+VvFl0FDvy576G0KqCWVKplz1xg92psJq2bhwa1DaByTD6wQwsW/vIJvEzbMv5tSVaaQfCWDZlr6+30gFzHX5CH0ViS58n3X7nGwYJhOK4PeQTG+sTZTacOKODdwAJ/RsWZFdQWoh5go7maUGo6Zb1cM4x0OMRf3R7D3OBJjV+D7+4i/EKYhcUEanREFGOuIMGiruwG2Qv1DItRBCpsCilYyuoyL2ioX2fs/PtesK9HAOpKKbQAV5k4WaVydmCSKQw6pl2SwN7bf6FUktlnO4jEnQtz9LMw9</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>");
}}
