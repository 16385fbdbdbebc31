/*
 * Runs the enrollment tool as separate processes through machine.sh, where each machine name is
 * its own folder under a temporary root, and checks the JSON it prints. The fixture creates the
 * hub once per test class and keeps the path of the file holding its endpoint in ClaveHub, which
 * devices receive through --trust. The tests cover signed activation, rejection of altered or
 * untrusted profiles, live enrollment, package install and self-tests. Dispose kills each process
 * recorded in a "pid" file and deletes the root.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using FacturacionWindows.Services.Soporte;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FacturacionWindows.Tests
{
    // Un hub y sus equipos: cada nombre es un computador aparte (stubs/windows-host/machine.sh) bajo una carpeta temporal.
    public sealed class RedGaldaTro : IDisposable
    {
        /// <summary>
        /// Each fixture gets a new GUID-named root, so runs never share machine state.
        /// </summary>
        internal readonly string Maquinas = Path.Combine(Path.GetTempPath(), "galdatro-pruebas-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Climbs five folders up from the test assembly's location, taken from its CodeBase URI,
        /// to reach the root that holds stubs and build output.
        /// </summary>
        internal static readonly string Raiz = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(new Uri(typeof(RedGaldaTro).Assembly.CodeBase).LocalPath), "../../../../.."));
        internal readonly string ClaveHub;

        public RedGaldaTro()
        {
            // The "endpoint" from the last output line of --init-hub is written to hub.xml, and
            // that file's path is what devices are given to trust.
            ClaveHub = Archivo("hub.xml", (string)JObject.Parse(Exito("hub", "--init-hub"))["endpoint"]);
        }

        internal string Archivo(string nombre, string texto)
        {
            string ruta = Path.Combine(Maquinas, nombre);
            File.WriteAllText(ruta, texto);
            return ruta;
        }

        // Corre GaldaTro (o, tras "--", cualquier orden) en esa máquina: código de salida, salida y errores.
        internal Tuple<int, string, string> Correr(string maquina, params string[] argumentos)
        {
            // Each argument is wrapped in single quotes so that spaces survive bash's word
            // splitting.
            var inicio = new ProcessStartInfo("bash", string.Join(" ", new[] { Path.Combine(Raiz, "stubs/windows-host/machine.sh"), maquina }.Concat(argumentos).Select(a => "'" + a + "'")))
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            inicio.EnvironmentVariables["GALDATRO_MACHINES"] = Maquinas;
            using (Process proceso = Process.Start(inicio))
            {
                // Standard error is read asynchronously while standard output is read to the end,
                // so neither pipe can fill up and stall the child process.
                var errores = proceso.StandardError.ReadToEndAsync();
                string salida = proceso.StandardOutput.ReadToEnd();
                // Waits up to 180 seconds. A process still running after that fails the test.
                Assert.True(proceso.WaitForExit(180000));
                return Tuple.Create(proceso.ExitCode, salida.Trim(), errores.Result.Trim());
            }
        }

        internal string Exito(string maquina, params string[] argumentos)
        {
            var r = Correr(maquina, argumentos);
            Assert.True(r.Item1 == 0, maquina + " " + string.Join(" ", argumentos) + ": " + r.Item3);
            // Only the last output line is returned, because callers parse the final JSON line.
            return r.Item2.Split('\n').Last();
        }

        internal JObject EsperarEstado(string maquina, Func<JObject, bool> listo)
        {
            JObject estado = null;
            // Polls --status up to 40 times, sleeping one second after each poll. The last status
            // is returned even when not ready, so the caller's assertions report it.
            for (int i = 0; i < 40 && (estado == null || !listo(estado)); i++, Thread.Sleep(1000))
                estado = JObject.Parse(Exito(maquina, "--status"));
            return estado;
        }

        public void Dispose()
        {
            foreach (string pid in Directory.GetFiles(Maquinas, "pid", SearchOption.AllDirectories))
                try { Process.GetProcessById(int.Parse(File.ReadAllText(pid).Trim())).Kill(); } catch { }
            try { Directory.Delete(Maquinas, true); } catch { }
        }
    }

    // Inscripción de equipos en el hub por el propio código del servicio, cada equipo en su propia máquina.
    public class GaldaTroTests : IClassFixture<RedGaldaTro>
    {
        readonly RedGaldaTro red;

        public GaldaTroTests(RedGaldaTro red) { this.red = red; }

        [Fact]
        public void SolicitudAprobadaPorElHubActivaElEquipo()
        {
            red.Exito("caja1", "--trust", red.ClaveHub);
            red.Exito("caja1", "--request", "--out", Path.Combine(red.Maquinas, "caja1.request.json"));
            red.Exito("hub", "--approve", Path.Combine(red.Maquinas, "caja1.request.json"), "--name", "Caja 1", "--out", Path.Combine(red.Maquinas, "caja1.profile.json"));
            // Activation of the hub-signed profile must report the device role and a running
            // service, and the hub's list must show the same address.
            var activada = JObject.Parse(red.Exito("caja1", "--activate", Path.Combine(red.Maquinas, "caja1.profile.json")));
            Assert.Equal("device", (string)activada["role"]);
            Assert.Equal("Running", (string)activada["service"]);
            var par = JArray.Parse(red.Exito("hub", "--list")).Single(p => (string)p["Name"] == "Caja 1");
            Assert.Equal((string)activada["address"], (string)par["Address"]);
        }

        [Fact]
        public void ActivacionNoFirmadaPorElHubSeRechaza()
        {
            red.Exito("caja2", "--trust", red.ClaveHub);
            red.Exito("caja2", "--request", "--out", Path.Combine(red.Maquinas, "caja2.request.json"));
            var firmada = JObject.Parse(red.Exito("hub", "--approve", Path.Combine(red.Maquinas, "caja2.request.json"), "--name", "Caja 2"));
            // Otra dirección en la carga con la firma de la original.
            var carga = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String((string)firmada["Payload"])));
            // Only the payload changes, and the old signature stays. Activation must then exit
            // with code 1 and report PROFILE_SIGNATURE.
            carga["Address"] = "10.203.0.250";
            firmada["Payload"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(carga.ToString(Newtonsoft.Json.Formatting.None)));
            var alterada = red.Correr("caja2", "--activate", red.Archivo("caja2.alterada.json", firmada.ToString()));
            Assert.Equal(1, alterada.Item1);
            Assert.Contains("PROFILE_SIGNATURE", alterada.Item3);
            // Un equipo que no confía en este hub (el ancla de la compilación) rechaza también su activación genuina.
            red.Exito("caja3", "--request", "--out", Path.Combine(red.Maquinas, "caja3.request.json"));
            red.Exito("hub", "--approve", Path.Combine(red.Maquinas, "caja3.request.json"), "--name", "Caja 3", "--out", Path.Combine(red.Maquinas, "caja3.profile.json"));
            Assert.Contains("PROFILE_SIGNATURE", red.Correr("caja3", "--activate", Path.Combine(red.Maquinas, "caja3.profile.json")).Item3);
            // A rejected activation leaves caja3 pending.
            Assert.Equal("pending", (string)JObject.Parse(red.Exito("caja3", "--status"))["Role"]);
        }

        [Fact]
        public void InscripcionEnVivoLaAplicaElServicioGuardian()
        {
            red.Exito("hub", "--enrollment-install");
            red.Exito("caja4", "--trust", red.ClaveHub);
            string id = (string)JObject.Parse(red.Exito("caja4", "--live-request"))["id"];
            Assert.Contains(JArray.Parse(red.Exito("hub", "--pending-list")), p => (string)p["Id"] == id);
            red.Exito("hub", "--enrollment-approve", id);
            red.Exito("caja4", "--bootstrap");
            red.Exito("caja4", "--connect");
            // The tunnel service comes up some time after --connect, so the test polls until it
            // runs.
            var estado = red.EsperarEstado("caja4", e => (string)e["Role"] == "device" && (string)e["TunnelService"] == "Running");
            Assert.Equal("device", (string)estado["Role"]);
            Assert.Equal("Running", (string)estado["TunnelService"]);
            // Once approved, the request is no longer pending on the hub.
            Assert.Empty(JArray.Parse(red.Exito("hub", "--pending-list")));
        }

        [Fact]
        public void ElProgramaInstalaYArrancaElEnlace()
        {
            // After "--", the machine runs the release build under mono with the install switch.
            var instalacion = red.Correr("caja5", "--", "mono", Path.Combine(RedGaldaTro.Raiz, "002_FacturacionWindows/bin/Release/net48/FacturacionWindows.exe"), "--bradavel-enlace-install");
            Assert.True(instalacion.Item1 == 0, instalacion.Item3);
            var recibo = JObject.Parse(File.ReadAllText(Path.Combine(red.Maquinas, "caja5/ProgramData/bootstrap.json")));
            // The install receipt must carry the package hash compiled into GaldaTroBootstrap and
            // be marked Ready.
            Assert.Equal(GaldaTroBootstrap.PackageHash, (string)recibo["PackageHash"]);
            Assert.True((bool)recibo["Ready"]);
            Assert.Equal("Running", (string)JObject.Parse(red.Exito("caja5", "--status"))["GuardService"]);
        }

        [Fact]
        public void AutopruebasYPoliticaDeReenvioDelHub()
        {
            Assert.Contains("\"failed\":0", red.Exito("caja6", "--self-test"));
            JObject politica = null;
            // Polls the hub's policy for up to 30 seconds, until it reports valid.
            for (int i = 0; i < 30 && (politica == null || !(bool)politica["valid"]); i++, Thread.Sleep(1000))
                politica = JObject.Parse(red.Exito("hub", "--policy-status"));
            Assert.True((bool)politica["valid"] && (bool)politica["abi"]);
        }
    }
}
