/*
 * ReglasConfirmacionNumeroTests checks, without a database, the rules used to confirm a reserved
 * document number. It covers failure-class codes, minimum ages, rejection codes, pending-send
 * detection, the decision from a logs result, support texts, the fiscal log file and reading the
 * number from sent JSON. ServiciosBaseDatosTests runs the full migration once, through a static
 * Lazy shared by its two tests. It then checks that nothing is pending and that software
 * identifiers round-trip through ParametrosSistemaService.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using FacturacionWindows.Migrations;
using FacturacionWindows.Models;
using FacturacionWindows.Services;
using FacturacionWindows.Utilidades;
using Xunit;

namespace FacturacionWindows.Tests
{
    // Reglas de confirmación del número reservado (sin base de datos).
    public class ReglasConfirmacionNumeroTests
    {
        [Fact]
        public void ClasesDeFallaIdaYVueltaPorSuCodigo()
        {
            // Each class must survive ACodigo and then DesdeCodigo even with the code in lower
            // case, so DesdeCodigo must accept lower-case codes.
            foreach (ClaseFallaEnvio clase in Enum.GetValues(typeof(ClaseFallaEnvio)))
                Assert.Equal(clase, ClasesFallaEnvio.DesdeCodigo(ClasesFallaEnvio.ACodigo(clase).ToLowerInvariant()));
            Assert.Equal(ClaseFallaEnvio.BloqueoBorde, ClasesFallaEnvio.ClasificarHttp(429));
            Assert.Equal(ClaseFallaEnvio.TimeoutPasarela, ClasesFallaEnvio.ClasificarHttp(504));
            Assert.Equal(ClaseFallaEnvio.ValidacionSoenac, ClasesFallaEnvio.ClasificarHttp(422));
            Assert.Equal(ClaseFallaEnvio.Origen5xx, ClasesFallaEnvio.ClasificarHttp(500));
        }

        [Fact]
        public void EdadMinimaSegunLaClase()
        {
            Assert.Equal(0, ReglasConfirmacionNumero.EdadMinimaSegundos(ClaseFallaEnvio.NoEnviado));
            Assert.Equal(30, ReglasConfirmacionNumero.EdadMinimaSegundos(ClaseFallaEnvio.ValidacionSoenac));
            Assert.Equal(180, ReglasConfirmacionNumero.EdadMinimaSegundos(ClaseFallaEnvio.Timeout));
            Assert.Equal(180, ReglasConfirmacionNumero.EdadMinimaSegundos(ClaseFallaEnvio.Desconocida));
        }

        [Fact]
        public void SoloLasReglasDelNumeroConRechazoCuentan()
        {
            // Only rules followed by "Rechazo" count. The lower-case fad05b repeats FAD05b, and
            // the result keeps the first spelling once. FAJ44 is a notification and is left out,
            // so the expected result is just "FAD05b".
            string texto = "Regla: FAD05b, Rechazo: número fuera de rango; regla: fad05b, Rechazo: repetido; Regla: FAJ44, Notificación: x";
            Assert.Equal(new[] { "FAD05b" }, ReglasConfirmacionNumero.CodigosDeRechazo(texto).ToArray());
            Assert.True(ReglasConfirmacionNumero.EsRechazoDelNumero(texto));
            Assert.False(ReglasConfirmacionNumero.EsRechazoDelNumero("Regla: FAD05b, Notificación: aviso"));
        }

        // El rango Timeout..NumeroYaProcesado del enum decide qué envío "A" quedó sin concluir.
        [Fact]
        public void EnvioSinConcluirSegunLaClaseDeLaEntrada()
        {
            // Each case composes an "A" entry for one failure class and asks whether it is a
            // pending send that never concluded.
            Func<ClaseFallaEnvio, bool> sinConcluir = clase => DiagnosticoReserva.EsEnvioDePendienteSinConcluir(
                DiagnosticoReserva.Componer("A", clase, 0, "", new DateTime(2026, 1, 2, 3, 4, 5), "envio"));
            Assert.True(sinConcluir(ClaseFallaEnvio.Timeout));
            Assert.True(sinConcluir(ClaseFallaEnvio.EnProceso));
            Assert.True(sinConcluir(ClaseFallaEnvio.NumeroYaProcesado));
            Assert.True(sinConcluir(ClaseFallaEnvio.Desconocida));
            Assert.False(sinConcluir(ClaseFallaEnvio.RechazoDefinitivo));
            Assert.False(sinConcluir(ClaseFallaEnvio.ValidacionSoenac));
        }

        [Fact]
        public void DecisionSegunLaRespuestaDeLogs()
        {
            var sinRegistro = new ResultadoLogs { Estado = EstadoLogs.SinRegistro, Motivo = "sin registro" };
            // Envío cortado por tiempo hace 100 s: faltan 80 s para la edad mínima de 180 s y caben en el plazo.
            var espera = InterpretacionLogs.Decidir(sinRegistro, "D", ClaseFallaEnvio.Timeout, 100, 60, 120, 0);
            Assert.Equal(AccionConfirmacion.EsperarEdadMinima, espera.Accion);
            Assert.Equal(80, espera.SegundosDeEspera);
            // At 200 s the 180 s minimum age has passed, so with no record in the logs the number
            // is freed.
            Assert.Equal(AccionConfirmacion.MarcarLibre,
                InterpretacionLogs.Decidir(sinRegistro, "D", ClaseFallaEnvio.Timeout, 200, 60, 30, 0).Accion);
            // En Proceso nunca se libera por tiempo.
            Assert.Equal(AccionConfirmacion.DejarEnDuda,
                InterpretacionLogs.Decidir(sinRegistro, "D", ClaseFallaEnvio.EnProceso, 9999, 60, 30, 0).Accion);
            var ajeno = new ResultadoLogs { Estado = EstadoLogs.AceptadoAjeno, Motivo = "otro documento" };
            // A record accepted for another document marks the number as taken.
            Assert.Equal(AccionConfirmacion.MarcarOcupado,
                InterpretacionLogs.Decidir(ajeno, "D", ClaseFallaEnvio.Timeout, 200, 60, 30, 0).Accion);
            // The same state, but with HTTP 429 set, leaves the number in doubt instead of marking
            // it taken.
            Assert.Equal(AccionConfirmacion.DejarEnDuda,
                InterpretacionLogs.Decidir(new ResultadoLogs { Estado = EstadoLogs.AceptadoAjeno, CodigoHttp = 429 }, "D", ClaseFallaEnvio.Timeout, 200, 60, 30, 0).Accion);
        }

        // Pasado el plazo de 48 h, el cierre no repite las horas que el texto ya dijo.
        [Fact]
        public void CierreDeSoporteNoRepiteLasHoras()
        {
            string texto = TextosConfirmacionNumero.RevisionPendiente("B-7", 7, new DateTime(2026, 1, 2), 50, "FE100");
            Assert.Contains("lleva 50 horas", texto);
            Assert.Contains("Ya pasó el plazo de 48 horas", texto);
            Assert.DoesNotContain("Ya lleva 50 horas", texto);
        }

        // La bitácora fiscal llega a su archivo sin que nadie la cierre.
        [Fact]
        public void BitacoraFiscalEscribeElEvento()
        {
            // A random code lets the test find its own event among earlier entries in the same
            // files.
            int codigo = new Random().Next(100000, 999999);
            Diagnostico.Registrar(EventoFiscal.ReglasCargadas, codigo: codigo);
            string carpeta = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Bradavel", "Diagnostico");
            bool escrito = false;
            // Polls for up to 100 × 100 ms, about ten seconds, because the event is written
            // without the test closing anything.
            for (int i = 0; i < 100 && !escrito; i++)
            {
                System.Threading.Thread.Sleep(100);
                escrito = System.IO.Directory.Exists(carpeta) && System.IO.Directory.GetFiles(carpeta, "*.jsonl").Any(f =>
                {
                    // FileShare.ReadWrite lets the file be read while the logger may still hold it
                    // open for writing.
                    using (var lector = new System.IO.StreamReader(new System.IO.FileStream(f, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite)))
                        return lector.ReadToEnd().Contains("\"codigo\":" + codigo);
                });
            }
            Assert.True(escrito);
        }

        [Fact]
        public void NumeroDelJsonEnviado()
        {
            int numero;
            // A number written as a JSON string is accepted. An object or a zero is rejected.
            Assert.True(ConfirmacionNumeroService.LeerNumeroDelJson("{\"number\": \"1534\", \"prefix\": \"FE\"}", out numero));
            Assert.Equal(1534, numero);
            Assert.False(ConfirmacionNumeroService.LeerNumeroDelJson("{\"number\": {\"x\": 1}}", out numero));
            Assert.False(ConfirmacionNumeroService.LeerNumeroDelJson("{\"number\": 0}", out numero));
        }
    }

    // Migraciones y repositorios contra la base de datos (FACT_TEST_CONN, o 127.0.0.1 por omisión). El servidor de
    // pruebas no hace BACKUP: la copia previa falla y se continúa como cuando el usuario lo confirma.
    public class ServiciosBaseDatosTests
    {
        /// <summary>
        /// The static Lazy runs the migration once for both tests, and later tests reuse its cached
        /// summary.
        /// </summary>
        private static readonly Lazy<MigrationSummary> migracion = new Lazy<MigrationSummary>(() =>
        {
            var cadena = new SqlConnectionStringBuilder(Environment.GetEnvironmentVariable("FACT_TEST_CONN")
                ?? Config.ConfiguracionConexion.ConstruirConnectionString("127.0.0.1"));
            Datos.Conexion.InicializarConexion(cadena.DataSource, true, cadena.InitialCatalog);
            // The first delegate reports that the prior backup failed, and the error callback
            // returning true lets the process continue.
            return DatabaseMigrator.EjecutarProcesoCompleto(() => (false, null, "la prueba sigue sin copia previa"),
                null, null, error => true);
        });

        [Fact]
        public void LasMigracionesQuedanEjecutadas()
        {
            MigrationSummary resultado = migracion.Value;
            // On failure the message lists each failed migration's name and error.
            Assert.True(resultado.ExitoGeneral, resultado.Mensaje + string.Concat(resultado.Resultados.Where(r => !r.Exito).Select(r => " | " + r.Nombre + ": " + r.Error?.Message)));
            Assert.False(DatabaseMigrator.HayMigracionesPendientes());
            Assert.All(DatabaseMigrator.ObtenerEstado(), m => Assert.True(m.Ejecutada, m.Nombre));
        }

        [Fact]
        public void ParametrosSistemaSeGuardanYSeLeen()
        {
            // Asserting the shared migration first reports a failed migration here, not as a later
            // data error.
            Assert.True(migracion.Value.ExitoGeneral, migracion.Value.Mensaje);
            var servicio = new ParametrosSistemaService();
            // A fresh GUID makes the read-back value differ from any earlier run, so it can only
            // pass if this save took effect.
            string id = Guid.NewGuid().ToString();
            var guardado = servicio.GuardarIdentificadoresSoftware(new IdentificadoresSoftware
                { IdSoftwareFE = id, PinSoftwareFE = "12345", IdSoftwarePOSE = "pos-" + id, PinSoftwarePOSE = "54321" });
            Assert.True(guardado.Exito, guardado.Mensaje);
            var leido = servicio.ConsultarIdentificadoresSoftware();
            Assert.Equal(id, leido.IdSoftwareFE);
            Assert.Equal("54321", leido.PinSoftwarePOSE);
        }
    }
}
