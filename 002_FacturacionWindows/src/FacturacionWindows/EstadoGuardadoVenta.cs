using System;

namespace FacturacionWindows
{
    /// <summary>
    /// Estado de guardado de una venta, desde que se inicia el intento hasta que queda confirmada.
    /// </summary>
    internal sealed class EstadoGuardadoVenta
    {
        private bool enCurso;
        internal bool PersistenciaIniciada { get; private set; }
        internal int? IdPersistido { get; private set; }
        /// <summary>
        /// Stays true after TerminarIntento. Only PreparadaSiguienteVenta clears it, so Iniciar
        /// refuses until then.
        /// </summary>
        internal bool Bloqueado { get { return PersistenciaIniciada || IdConfirmado.HasValue; } }
        internal int? IdConfirmado { get; private set; }
        internal string NumeroConfirmado { get; private set; }
        /// <summary>
        /// Returns false instead of throwing when an attempt is running or the state is blocked.
        /// </summary>
        internal bool Iniciar()
        {
            if (enCurso || this.Bloqueado) return false;
            enCurso = true;
            return true;
        }
        internal void IniciarPersistencia()
        {
            // Can be called only once per sale, because a second call finds Bloqueado already
            // true.
            if (!enCurso || this.Bloqueado) throw new InvalidOperationException("Este intento ya comenzó a registrar la venta.");
            this.PersistenciaIniciada = true;
        }
        internal void RegistrarPersistencia(int id)
        {
            if (!enCurso || !PersistenciaIniciada || IdPersistido.HasValue || id <= 0) throw new InvalidOperationException("No se pudo identificar el registro de esta venta.");
            IdPersistido = id;
        }
        /// <summary>
        /// Confirming without a persisted id is allowed. If an id was persisted, the confirmed id
        /// must be the same one. The number is not checked and may be null.
        /// </summary>
        internal void Confirmar(int id, string numero)
        { if (!enCurso || IdConfirmado.HasValue || id <= 0 || (IdPersistido.HasValue && IdPersistido.Value != id)) throw new InvalidOperationException("No se pudo identificar el documento terminado."); IdConfirmado = id; NumeroConfirmado = numero; }
        /// <summary>
        /// Imprime la venta ya confirmada y, si falla, vuelve a intentarlo mientras se lo pidan.
        /// </summary>
        internal void Imprimir(Action<int> imprimir, Func<Exception, bool> solicitarReintento)
        {
            // Throws InvalidOperationException if the sale has not been confirmed.
            int id = IdConfirmado.Value;
            // The loop ends only on success or when the callback declines a retry. Exceptions
            // thrown by the callback itself propagate.
            for (;;)
            {
                try { imprimir(id); return; }
                catch (Exception ex) { if (!solicitarReintento(ex)) return; }
            }
        }
        /// <summary>
        /// Vuelve al estado inicial para la siguiente venta. Si una venta anterior dejó un intento sin
        /// confirmar, no se continúa.
        /// </summary>
        internal void PreparadaSiguienteVenta()
        {
            // Runs before anything is cleared, so a persisted but unconfirmed sale is never wiped.
            // enCurso is left as it is.
            ComprobarSiguienteVenta();
            IdConfirmado = null;
            NumeroConfirmado = null;
            IdPersistido = null;
            PersistenciaIniciada = false;
        }
        internal void ComprobarSiguienteVenta()
        {
            if (PersistenciaIniciada && !IdConfirmado.HasValue) throw new InvalidOperationException("La venta anterior requiere revisión. Su entrada sigue conservada.");
        }
        internal void TerminarIntento() { enCurso = false; }
    }
}
