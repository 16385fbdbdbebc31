/*
 * Opens a serial port for a scale and feeds every received chunk to a protocol parser. It raises
 * PesoEstable for each stable weight and ErrorOcurrido for unit warnings and for port or read
 * failures. Iniciar replaces any earlier port and parser, while Detener and Dispose mark the
 * service inactive and release the port through LimpiarRecursos. Events come from the port's data
 * and error callbacks, which SerialPort runs on a secondary thread, so subscribers that touch UI
 * must marshal the call themselves.
 */
using System;
using System.IO.Ports;
using System.Text;

namespace FacturacionWindows
{
    public class BalanzaService : IDisposable
    {
        private SerialPort _serialPort;
        private BalanzaProtocoloParser _parser;
        /// <summary>
        /// Set only after Open succeeds and cleared by Detener. The data handler checks it, so data
        /// arriving after a stop is ignored.
        /// </summary>
        private bool _activo;

        public bool EstaActivo => _activo;

        public event Action<decimal> PesoEstable;

        public event Action<string> ErrorOcurrido;

        public bool Iniciar(string puerto, int baudRate, ProtocoloBalanza protocolo)
        {
            // DIAGNOSTICO is refused here because the parser ignores it, so no weight would ever
            // arrive.
            if (protocolo == ProtocoloBalanza.DIAGNOSTICO)
            {
                ErrorOcurrido?.Invoke("BalanzaService no admite el protocolo DIAGNOSTICO. Use BalanzaTestService para pruebas de diagnóstico.");
                return false;
            }

            if (string.IsNullOrWhiteSpace(puerto))
            {
                ErrorOcurrido?.Invoke("No se especificó un puerto COM para la balanza.");
                return false;
            }

            try
            {
                // Cerrar la instancia anterior si existía
                Detener();

                // A fresh parser drops any partial line left from the previous port.
                _parser = new BalanzaProtocoloParser(protocolo);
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

                // If Open throws, _activo remains false from Detener, and the catch blocks below
                // report the cause and release the half-built port.
                _serialPort.Open();
                _activo = true;
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                ErrorOcurrido?.Invoke($"El puerto {puerto} está en uso por otra aplicación.");
                LimpiarRecursos();
                return false;
            }
            catch (System.IO.IOException)
            {
                ErrorOcurrido?.Invoke($"El puerto {puerto} no existe o no está disponible.");
                LimpiarRecursos();
                return false;
            }
            catch (Exception ex)
            {
                ErrorOcurrido?.Invoke($"Error al abrir {puerto}: {ex.Message}");
                LimpiarRecursos();
                return false;
            }
        }

        public void Detener()
        {
            _activo = false;
            LimpiarRecursos();
        }

        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            if (!_activo) return;

            try
            {
                string chunk = _serialPort.ReadExisting();
                if (string.IsNullOrEmpty(chunk)) return;

                // A chunk can yield several weights or none. A partial line is held by the parser
                // until its CRLF arrives.
                var resultado = _parser.AcumularYParsear(chunk);

                foreach (var peso in resultado.PesosEstables)
                    PesoEstable?.Invoke(peso);

                foreach (var advertencia in resultado.AdvertenciasUnidad)
                    ErrorOcurrido?.Invoke(advertencia);
            }
            catch (Exception ex)
            {
                ErrorOcurrido?.Invoke($"Error leyendo datos de la balanza: {ex.Message}");
            }
        }

        private void SerialPort_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            ErrorOcurrido?.Invoke($"Error del puerto serial: {e.EventType.ToString()}");
        }

        /// <summary>
        /// Cierre de recursos en un hilo aparte, esperando como máximo 2 segundos.
        /// </summary>
        private void LimpiarRecursos()
        {
            if (_serialPort == null) return;

            // The field is cleared before closing, so a second call finds null and returns at
            // once.
            var puerto = _serialPort;
            _serialPort = null;

            // Desuscribir antes de cerrar para evitar que llegue un evento mientras cerramos
            try { puerto.DataReceived -= SerialPort_DataReceived; } catch (Exception) { }
            try { puerto.ErrorReceived -= SerialPort_ErrorReceived; } catch (Exception) { }

            // Cierre en thread separado para no quedar colgado si el puerto no responde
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
            // Waits at most 2000 ms. If Close hangs, the background thread keeps running on its
            // own and does not keep the process alive.
            hiloCierre.Join(2000);
        }

        public void Dispose()
        {
            // Only stops the port; subscribers to PesoEstable and ErrorOcurrido stay attached.
            Detener();
        }
    }
}
