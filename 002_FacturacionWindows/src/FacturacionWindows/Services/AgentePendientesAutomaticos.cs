/*
 * Keeps at most one RecuperacionPendientesAutomatica running for a given connection string, user
 * and operating company, all taken from AppConfig and VariablesGlobales. Iniciar keeps the running
 * process if it is active and matches those values; otherwise it disposes it and starts a new one.
 * Both SolicitarRevision overloads call Iniciar first and then pass a request to the current
 * process, logging any exception instead of throwing it. All shared fields are read and written
 * under one lock. Detener clears them and disposes the process, and it is also hooked to
 * application exit.
 */
using System;
using System.Windows.Forms;
using FacturacionWindows;
using FacturacionWindows.Infrastructure.Configuration;

namespace FacturacionWindows.Services
{
    /// <summary>
    /// Activa un único proceso de recuperación de pendientes durante todo el ciclo de sesión.
    /// </summary>
    internal static class AgentePendientesAutomaticos
    {
        private static readonly object sincronizar = new object();
        private static RecuperacionPendientesAutomatica actual;
        private static string cadena;
        private static int usuario;
        private static int empresa;
        private static bool salidaRegistrada;

        internal static void Iniciar()
        {
            // The profile company takes precedence over the base company; with no user or no
            // company of either kind, nothing is started or replaced.
            int? empresaOperacion = VariablesGlobales.IdEmpresaPerfil ?? VariablesGlobales.IdEmpresa;
            if (!VariablesGlobales.IdUsuario.HasValue || !empresaOperacion.HasValue)
            {
                return;
            }

            string nuevaCadena = AppConfig.GetConnectionString();
            int nuevoUsuario = VariablesGlobales.IdUsuario.Value;
            int nuevaEmpresa = empresaOperacion.Value;

            lock (sincronizar)
            {
                // A process is reused only while it reports Activa and all three values match, so
                // switching connection, user or company replaces it.
                if (actual != null && actual.Activa && cadena == nuevaCadena &&
                    usuario == nuevoUsuario && empresa == nuevaEmpresa)
                {
                    return;
                }

                if (actual != null)
                {
                    actual.Dispose();
                }

                cadena = nuevaCadena;
                usuario = nuevoUsuario;
                empresa = nuevaEmpresa;
                var proceso = new RecuperacionPendientesAutomatica(
                    nuevaCadena, nuevoUsuario, nuevaEmpresa,
                    null, () =>
                    {
                        // The predicate compares the live session values with the ones captured
                        // when this process was created, each time it is evaluated.
                        return Datos.Conexion.ConnectionStringActivo == nuevaCadena &&
                            VariablesGlobales.IdUsuario == nuevoUsuario &&
                            (VariablesGlobales.IdEmpresaPerfil ?? VariablesGlobales.IdEmpresa) == nuevaEmpresa;
                    }, null, null, null);
                actual = proceso;
                // The flag subscribes the exit handler once per run, so repeated Iniciar calls
                // don't add more handlers.
                if (!salidaRegistrada)
                {
                    Application.ApplicationExit += (s, e) => Detener();
                    salidaRegistrada = true;
                }

                proceso.Iniciar();
            }
        }

        internal static void SolicitarRevision()
        {
            try
            {
                Iniciar();
                lock (sincronizar)
                {
                    if (actual != null)
                    {
                        actual.SolicitarRevision();
                    }
                }
            }
            catch (Exception ex)
            {
                Utilidades.LogBradavel.Escribir("WARN",
                    "No se inició la revisión automática: " + ex.GetType().Name);
            }
        }

        internal static void SolicitarRevision(int factura)
        {
            try
            {
                Iniciar();
                lock (sincronizar)
                {
                    if (actual != null)
                    {
                        actual.SolicitarVentaActual(factura);
                    }
                }
            }
            catch (Exception ex)
            {
                Utilidades.LogBradavel.Escribir("WARN",
                    "No se inició la revisión de la venta actual: " + ex.GetType().Name);
            }
        }

        internal static void Detener()
        {
            RecuperacionPendientesAutomatica detener;
            lock (sincronizar)
            {
                // The reference is taken and cleared under the lock and disposed after it, so
                // Dispose runs outside the lock; the next Iniciar then always builds a new
                // process.
                detener = actual;
                actual = null;
                cadena = null;
            }

            if (detener != null)
            {
                detener.Dispose();
            }
        }
    }
}
