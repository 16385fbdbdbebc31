/*
 * Runs a database operation and repeats it when SQL Server reports deadlock 1205 anywhere in the
 * exception chain. After a failed attempt, DebeReintentar logs the outcome and sleeps a randomized
 * delay before the next try. After MAX_REINTENTOS retries, or on any other error, the exception is
 * rethrown.
 */
using System;
using System.Data.SqlClient;
using System.Threading;

namespace FacturacionWindows.Utilidades
{
    /// <summary>
    /// Ejecuta una operación de base de datos repitiéndola cuando falla por interbloqueo (error 1205).
    /// </summary>
    public static class ReintentoInterbloqueo
    {
        public const int NUMERO_ERROR_INTERBLOQUEO = 1205;
        public const int MAX_REINTENTOS = 3;
        private const int PAUSA_MINIMA_MS = 100;
        private const int PAUSA_MAXIMA_MS = 400;

        /// <summary>
        /// Each thread has its own Random, so no lock is needed. Pausa creates it lazily.
        /// </summary>
        [ThreadStatic]
        private static Random _azar;

        /// <summary>Indica si la excepción, o alguna de sus anteriores, es un interbloqueo de SQL Server.</summary>
        public static bool EsInterbloqueo(Exception ex)
        {
            // Follows InnerException, so a deadlock wrapped by other layers is still found. Both
            // the top-level number and every SqlError in the collection are checked.
            for (Exception actual = ex; actual != null; actual = actual.InnerException)
            {
                SqlException sql = actual as SqlException;
                if (sql == null) continue;
                if (sql.Number == NUMERO_ERROR_INTERBLOQUEO) return true;
                foreach (SqlError error in sql.Errors)
                    if (error.Number == NUMERO_ERROR_INTERBLOQUEO) return true;
            }
            return false;
        }

        /// <summary>
        /// Informa si el error es un interbloqueo que aún puede repetirse y registra el intento junto con el
        /// contexto de prioridad. Antes de devolver verdadero espera la pausa del reintento.
        /// </summary>
        public static bool DebeReintentar(Exception ex, int intento, string operacion)
        {
            if (!EsInterbloqueo(ex)) return false;
            // intento is the number of the attempt that just failed. Attempts 1 to 3 are retried
            // and the fourth failure is final, so the work runs at most four times.
            if (intento > MAX_REINTENTOS)
            {
                LogBradavel.Escribir("ERROR", "Interbloqueo (1205) en " + operacion + ": se agotaron los " + MAX_REINTENTOS +
                    " reintentos" + PrioridadInterbloqueo.DescribirContexto() + ".");
                return false;
            }
            // The pause grows with the attempt number: on attempt 2 it is between 200 and 800 ms.
            int pausa = Pausa(intento);
            LogBradavel.Escribir("WARN", "Interbloqueo (1205) en " + operacion + ": reintento " + intento + " de " +
                MAX_REINTENTOS + " en " + pausa + " ms" + PrioridadInterbloqueo.DescribirContexto() + ".");
            Thread.Sleep(pausa);
            return true;
        }

        public static T Ejecutar<T>(string operacion, Func<T> trabajo)
        {
            return Ejecutar(operacion, trabajo, null);
        }

        public static void Ejecutar(string operacion, Action trabajo)
        {
            Ejecutar(operacion, () => { trabajo(); return true; });
        }

        public static T Ejecutar<T>(string operacion, Func<T> trabajo, Action antesDeReintentar)
        {
            int intento = 1;
            while (true)
            {
                try
                {
                    return trabajo();
                }
                catch (Exception ex)
                {
                    if (!DebeReintentar(ex, intento, operacion))
                    {
                        // Logged when a retry ends in a different error, so the deadlock history
                        // is not lost. throw keeps the original stack trace.
                        if (intento > 1 && !EsInterbloqueo(ex))
                            LogBradavel.Escribir("ERROR", "Interbloqueo (1205) en " + operacion + ": el reintento " + (intento - 1) + " de " +
                                MAX_REINTENTOS + " falló con otro error" + PrioridadInterbloqueo.DescribirContexto() + ": " + DescribirError(ex));
                        throw;
                    }
                    // Runs after the pause and before the next attempt, for resetting state the
                    // failed attempt left behind.
                    if (antesDeReintentar != null) antesDeReintentar();
                    intento++;
                }
            }
        }

        private static string DescribirError(Exception ex)
        {
            for (Exception actual = ex; actual != null; actual = actual.InnerException)
            {
                SqlException sql = actual as SqlException;
                if (sql != null) return "SqlException " + sql.Number + ": " + sql.Message;
            }
            return ex.GetType().Name + ": " + ex.Message;
        }

        private static int Pausa(int intento)
        {
            // Seeding from a GUID hash keeps threads that start at the same moment from drawing
            // the same delays.
            if (_azar == null) _azar = new Random(Guid.NewGuid().GetHashCode());
            return intento * _azar.Next(PAUSA_MINIMA_MS, PAUSA_MAXIMA_MS + 1);
        }
    }
}
