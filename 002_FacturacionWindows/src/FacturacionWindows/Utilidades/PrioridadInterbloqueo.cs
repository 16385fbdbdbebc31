using System;
using System.Data.SqlClient;
using System.Threading;

namespace FacturacionWindows.Utilidades
{
    /// <summary>
    /// Prioridad baja de interbloqueo (DEADLOCK_PRIORITY) para el trabajo de FONDO de la app.
    ///
    /// Cuando dos transacciones chocan por un lock de SQL Server, el motor elige una VÍCTIMA.
    /// Pedir LOW a la operación de fondo hace que pierda ella y no el trabajo del usuario.
    ///   - Marca de fondo (Baja(...)): todo lo que corra dentro del using es trabajo de fondo.
    ///   - Conexiones nuevas (Nueva): dentro de la marca, cadena con ApplicationName =
    ///     "Bradavel (fondo)" (Cadena) y SET DEADLOCK_PRIORITY LOW cada vez que se abren.
    ///   - Conexiones ya abiertas: AplicarPrioridadBaja envía el SET explícito.
    /// </summary>
    public static class PrioridadInterbloqueo
    {
        /// <summary>ApplicationName de las conexiones del trabajo de fondo; permite
        /// identificarlas.</summary>
        public const string NOMBRE_APLICACION_FONDO = "Bradavel (fondo)";

        /// <summary>En un interbloqueo pierde esta operación.</summary>
        private const string SQL_PRIORIDAD_BAJA = "SET DEADLOCK_PRIORITY LOW;";

        /// <summary>
        /// Nombre del trabajo de FONDO actual en este contexto, o null si no estamos en
        /// trabajo de fondo. AsyncLocal fluye por el await, así una conexión abierta
        /// por dentro de un trabajo de fondo también se baja.
        /// </summary>
        private static readonly AsyncLocal<string> _trabajoDeFondo = new AsyncLocal<string>();

        /// <summary>
        /// Declara que todo lo que se ejecute dentro del using pertenece al trabajo de fondo
        /// indicado: las conexiones que se creen adentro con Nueva se bajan solas.
        /// Se restaura al salir.
        /// </summary>
        public static IDisposable Baja(string trabajo)
        {
            // Saves the mark already in force so that nested scopes restore the outer job name
            // when they close, instead of clearing it.
            string anterior = _trabajoDeFondo.Value;
            // A blank or null name still has to count as background work, because EsBaja only
            // checks for null; the generic label keeps the scope marked.
            _trabajoDeFondo.Value = string.IsNullOrWhiteSpace(trabajo) ? "trabajo de fondo" : trabajo;
            return new Restaurador(anterior);
        }

        /// <summary>True si estamos dentro de una operación de fondo (su marca fluye activa).</summary>
        public static bool EsBaja { get { return _trabajoDeFondo.Value != null; } }

        /// <summary>
        /// Texto corto para anotar en el diagnóstico quién perdió por interbloqueo.
        /// Vacío si el trabajo no era de fondo.
        /// </summary>
        public static string DescribirContexto()
        {
            string trabajo = _trabajoDeFondo.Value;
            return trabajo == null ? string.Empty : " (prioridad baja: " + trabajo + ")";
        }

        /// <summary>
        /// Misma cadena identificada con ApplicationName = "Bradavel (fondo)". Cadena vacía o
        /// nula se devuelve sin cambios.
        /// </summary>
        public static string Cadena(string cadenaBase)
        {
            // SqlConnectionStringBuilder would turn null into an empty string, so null and empty
            // values are returned as they are, with no ApplicationName added.
            if (string.IsNullOrEmpty(cadenaBase)) return cadenaBase;
            var b = new SqlConnectionStringBuilder(cadenaBase);
            b.ApplicationName = NOMBRE_APLICACION_FONDO;
            return b.ConnectionString;
        }

        /// <summary>Aplica la prioridad baja a la conexión abierta.</summary>
        public static void AplicarPrioridadBaja(SqlConnection conexion)
        {
            using (var comando = new SqlCommand(SQL_PRIORIDAD_BAJA, conexion))
            {
                comando.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Conexión para la operación actual: fuera del trabajo de fondo, una conexión normal;
        /// dentro, identificada y con la prioridad baja aplicada cada vez que se abre.
        /// </summary>
        public static SqlConnection Nueva(string cadenaBase)
        {
            // Solo trabajo de fondo identificada; en cualquier otra operación, una
            // conexión nueva y normal (sin la marca).
            if (!EsBaja) return new SqlConnection(cadenaBase);

            // The ApplicationName is changed before the connection exists, so pooled background
            // connections stay in their own pool and never mix with the user's pool.
            var conexion = new SqlConnection(Cadena(cadenaBase));
            // The handler runs on every transition to Open, including each reopen of the same
            // object, so the SET is sent again after each close and open.
            conexion.StateChange += AplicarAlAbrir;
            return conexion;
        }

        private static void AplicarAlAbrir(object sender, System.Data.StateChangeEventArgs e)
        {
            // Only the Open state matters; the Closed and Connecting transitions also raise
            // StateChange and must not send a command.
            if (e.CurrentState == System.Data.ConnectionState.Open)
                AplicarPrioridadBaja((SqlConnection)sender);
        }

        /// <summary>Restaura la marca de fondo anterior al salir del using (también al
        /// anidarse). Solo actúa la primera vez.</summary>
        private sealed class Restaurador : IDisposable
        {
            private readonly string _strAnterior;
            private bool _blnCerrado;

            public Restaurador(string strAnterior) { _strAnterior = strAnterior; }

            public void Dispose()
            {
                // A double Dispose must not restore the mark a second time, because by then an
                // outer scope could have changed it and would be overwritten.
                if (_blnCerrado) return;
                _blnCerrado = true;
                // The value is written back in the context that disposes the scope; AsyncLocal
                // changes made inside an awaited method do not flow back to its caller.
                _trabajoDeFondo.Value = _strAnterior;
            }
        }
    }
}
