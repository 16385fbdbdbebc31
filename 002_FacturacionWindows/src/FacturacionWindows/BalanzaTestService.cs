/*
 * Runs a timed scale test on a serial port for calibration screens. Every raw chunk is kept in a
 * buffer and raised through DatosRecibidos. Each chunk is also fed to the protocol parser, so
 * parsed weights and unit warnings surface through PesoParseado and ErrorOcurrido. A one-shot
 * timer ends the test after TimeoutSegundos and raises PruebaFinalizada. Unlike BalanzaService it
 * accepts DIAGNOSTICO; with that protocol the parser yields nothing and only raw data is reported.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Timers;

namespace FacturacionWindows
{
    public class BalanzaTestService : IDisposable
    {
        private SerialPort _serialPort;
        private System.Timers.Timer _timerTimeout;
        private StringBuilder _bufferRaw;
        private BalanzaProtocoloParser _parser;
        private bool _pruebaActiva;

        public bool PruebaEnCurso => _pruebaActiva;

        public event Action<string> DatosRecibidos;

        public event Action<decimal> PesoParseado;

        public event Action<string> ErrorOcurrido;

        public event Action PruebaFinalizada;

        /// <summary>
        /// Lists the port names the system reports. Any exception yields an empty array, so callers
        /// can bind the result without a check.
        /// </summary>
        public static string[] ObtenerPuertosDisponibles()
        {
            try
            {
                return SerialPort.GetPortNames();
            }
            catch
            {
                return new string[0];
            }
        }

        /// <summary>
        /// Read only when IniciarPrueba creates the timer, so changing it mid-test does not move
        /// the deadline. The default of 10 gives a 10000 ms interval.
        /// </summary>
        public int TimeoutSegundos { get; set; } = 10;

        public bool IniciarPrueba(string puerto, int baudRate, ProtocoloBalanza protocolo)
        {
            try
            {
                // Ends any test in progress first, so calling this twice opens one port, not two.
                DetenerPrueba();

                // Each test gets a new raw buffer and parser, so text from an earlier run neither
                // shows in ObtenerBufferCompleto nor completes a line here.
                _bufferRaw = new StringBuilder();
                _parser = new BalanzaProtocoloParser(protocolo);
                _pruebaActiva = true;

                _serialPort = new SerialPort
                {
                    PortName = puerto,
                    BaudRate = baudRate,
                    DataBits = 8,
                    Parity = Parity.None,
                    StopBits = StopBits.One,
                    Handshake = Handshake.None,
                    ReadTimeout = 2000,
                    WriteTimeout = 2000,
                    Encoding = System.Text.Encoding.ASCII
                };

                _serialPort.DataReceived += SerialPort_DataReceived;
                _serialPort.ErrorReceived += SerialPort_ErrorReceived;
                _serialPort.Open();

                _timerTimeout = new System.Timers.Timer(TimeoutSegundos * 1000);
                // AutoReset false makes the timer fire once, and its Elapsed handler runs on a
                // thread-pool thread.
                _timerTimeout.AutoReset = false;
                _timerTimeout.Elapsed += TimerTimeout_Elapsed;
                _timerTimeout.Start();

                return true;
            }
            catch (UnauthorizedAccessException)
            {
                ErrorOcurrido?.Invoke($"El puerto {puerto} está en uso por otra aplicación.");
                return false;
            }
            catch (System.IO.IOException)
            {
                ErrorOcurrido?.Invoke($"El puerto {puerto} no existe o no está disponible.");
                return false;
            }
            catch (Exception ex)
            {
                ErrorOcurrido?.Invoke($"Error al abrir {puerto}: {ex.Message}");
                return false;
            }
        }

        public void DetenerPrueba()
        {
            // Cleared first, so the data handler ignores chunks that arrive while the port is
            // closing.
            _pruebaActiva = false;

            if (_timerTimeout != null)
            {
                _timerTimeout.Stop();
                _timerTimeout.Dispose();
                _timerTimeout = null;
            }

            if (_serialPort == null) return;

            var puerto = _serialPort;
            _serialPort = null;

            try { puerto.DataReceived -= SerialPort_DataReceived; } catch (Exception) { }
            try { puerto.ErrorReceived -= SerialPort_ErrorReceived; } catch (Exception) { }

            var hiloCierre = new System.Threading.Thread(() =>
            {
                try { if (puerto.IsOpen) puerto.Close(); } catch (Exception) { }
                finally
                {
                    try { puerto.Dispose(); } catch (Exception) { }
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();
                }
            });
            hiloCierre.IsBackground = true;
            hiloCierre.Start();
            // Waits at most 2000 ms for the close; a hung close continues on the background
            // thread.
            hiloCierre.Join(2000);
        }

        public string ObtenerBufferCompleto()
        {
            // Returns an empty string before the first test. After a test ends, the text stays
            // available until the next IniciarPrueba replaces the buffer.
            return _bufferRaw?.ToString() ?? string.Empty;
        }

        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            if (!_pruebaActiva) return;

            try
            {
                string chunk = _serialPort.ReadExisting();
                if (string.IsNullOrEmpty(chunk)) return;

                // The raw text is stored and raised before parsing, so it reaches the UI even when
                // the line is incomplete or does not match.
                _bufferRaw.Append(chunk);
                DatosRecibidos?.Invoke(chunk);

                var resultado = _parser.AcumularYParsear(chunk);

                foreach (var peso in resultado.PesosEstables)
                    PesoParseado?.Invoke(peso);

                foreach (var advertencia in resultado.AdvertenciasUnidad)
                    ErrorOcurrido?.Invoke(advertencia);
            }
            catch (Exception ex)
            {
                ErrorOcurrido?.Invoke($"Error leyendo datos: {ex.Message}");
            }
        }

        private void SerialPort_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            ErrorOcurrido?.Invoke($"Error del puerto serial: {e.EventType.ToString()}");
        }

        private void TimerTimeout_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stops the test before raising PruebaFinalizada, so handlers see PruebaEnCurso as
            // false.
            DetenerPrueba();
            PruebaFinalizada?.Invoke();
        }

        public void Dispose()
        {
            DetenerPrueba();
        }
    }
}
