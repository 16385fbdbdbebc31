using System;

namespace FacturacionWindows.Progreso
{
    /// <summary>
    /// Argumentos para eventos de progreso
    /// </summary>
    public class ProgresoEventArgs : EventArgs
    {
        /// <summary>Porcentaje de progreso (0-100)</summary>
        public int Porcentaje { get; set; }
        
        /// <summary>Mensaje de estado actual</summary>
        public string Mensaje { get; set; }
        
        /// <summary>Detalle adicional</summary>
        public string Detalle { get; set; }
        
        /// <summary>Paso actual (para procesos multi-paso)</summary>
        public int PasoActual { get; set; }
        
        /// <summary>Total de pasos</summary>
        public int TotalPasos { get; set; }
        
        /// <summary>Bytes descargados</summary>
        public long BytesDescargados { get; set; }
        
        /// <summary>Bytes totales</summary>
        public long BytesTotales { get; set; }
        
        /// <summary>Velocidad en bytes por segundo</summary>
        public double VelocidadBps { get; set; }
        
        /// <summary>Tiempo transcurrido</summary>
        public TimeSpan TiempoTranscurrido { get; set; }
        
        /// <summary>Tiempo estimado restante</summary>
        public TimeSpan? TiempoEstimadoRestante { get; set; }
        
        /// <summary>
        /// Leaves Porcentaje at 0, texts null and TiempoEstimadoRestante null, which formats as
        /// "Calculando...".
        /// </summary>
        public ProgresoEventArgs() { }
        
        public ProgresoEventArgs(int porcentaje, string mensaje, string detalle = null)
        {
            Porcentaje = porcentaje;
            Mensaje = mensaje;
            Detalle = detalle;
        }
        
        public ProgresoEventArgs(int porcentaje, long bytesDescargados, long bytesTotales, double velocidadBps)
        {
            Porcentaje = porcentaje;
            BytesDescargados = bytesDescargados;
            BytesTotales = bytesTotales;
            VelocidadBps = velocidadBps;
        }
        
        /// <summary>
        /// A porcentajePaso of -1 is the default when no per-step percentage is given, so readers
        /// of Porcentaje must expect -1 here.
        /// </summary>
        public ProgresoEventArgs(int pasoActual, int totalPasos, string mensaje, int porcentajePaso = -1)
        {
            PasoActual = pasoActual;
            TotalPasos = totalPasos;
            Mensaje = mensaje;
            Porcentaje = porcentajePaso;
        }
        
        /// <summary>Formatea bytes a unidad legible (KB, MB, GB)</summary>
        public string BytesDescargadosFormateado => FormatearBytes(BytesDescargados);
        
        /// <summary>Formatea bytes totales a unidad legible</summary>
        public string BytesTotalesFormateado => FormatearBytes(BytesTotales);
        
        /// <summary>Formatea velocidad a unidad legible</summary>
        public string VelocidadFormateada => FormatearBytes((long)VelocidadBps) + "/s";
        
        /// <summary>Formatea tiempo restante de forma legible</summary>
        public string TiempoRestanteFormateado
        {
            get
            {
                // Null means no estimate yet; that is shown instead of a zero time.
                if (!TiempoEstimadoRestante.HasValue) return "Calculando...";
                
                var tiempo = TiempoEstimadoRestante.Value;
                // Hours use TotalHours so days are folded in: 26 h 5 min shows as "26h 5m
                // restante".
                if (tiempo.TotalHours >= 1)
                    return $"{(int)tiempo.TotalHours}h {tiempo.Minutes}m restante";
                // Below one hour the fractional part is dropped, e.g. 90.7 s shows as "1m 30s
                // restante".
                if (tiempo.TotalMinutes >= 1)
                    return $"{tiempo.Minutes}m {tiempo.Seconds}s restante";
                return $"{tiempo.Seconds}s restante";
            }
        }
        
        /// <summary>Texto completo de progreso de descarga</summary>
        public string ProgresoDescargaFormateado =>
            $"{BytesDescargadosFormateado} de {BytesTotalesFormateado} ({Porcentaje}%) - {VelocidadFormateada}";
        
        /// <summary>Paso actual formateado</summary>
        public string PasoFormateado => $"Paso {PasoActual} de {TotalPasos}";
        
        /// <summary>
        /// Divides by 1024 per unit and stops at TB, so larger values stay in TB. Example:
        /// 1,572,864 bytes gives 1.5 and prints "1.5 MB".
        /// </summary>
        private static string FormatearBytes(long bytes)
        {
            string[] unidades = { "B", "KB", "MB", "GB", "TB" };
            int unidadIndex = 0;
            double size = bytes;
            
            // The loop guard keeps the index inside the array; negative byte counts never divide
            // and print as plain B.
            while (size >= 1024 && unidadIndex < unidades.Length - 1)
            {
                size /= 1024;
                unidadIndex++;
            }
            
            // "0.##" keeps at most two decimals and drops trailing zeros, so 1024 prints "1 KB".
            // The decimal separator follows the current culture.
            return $"{size:0.##} {unidades[unidadIndex]}";
        }
    }
    
    /// <summary>
    /// Argumentos para evento de cancelación
    /// </summary>
    public class ProgresoCancelEventArgs : EventArgs
    {
        /// <summary>Si debe cancelar la operación</summary>
        public bool Cancelar { get; set; } = false;
        
        /// <summary>Razón de cancelación</summary>
        public string Razon { get; set; }
        
        public ProgresoCancelEventArgs() { }
    }
    
    /// <summary>
    /// Argumentos para evento de completado
    /// </summary>
    public class ProgresoCompletadoEventArgs : EventArgs
    {
        /// <summary>Si fue exitoso</summary>
        public bool Exitoso { get; set; }
        
        /// <summary>Si fue cancelado</summary>
        public bool Cancelado { get; set; }
        
        /// <summary>Error si hubo alguno</summary>
        public Exception Error { get; set; }
        
        /// <summary>Mensaje de resultado</summary>
        public string Mensaje { get; set; }
        
        /// <summary>Tiempo total de la operación</summary>
        public TimeSpan TiempoTotal { get; set; }
        
        /// <summary>Objeto devuelto por la operación (si aplica)</summary>
        public object DatosAdicionales { get; set; }
        
        public ProgresoCompletadoEventArgs() { }
    }
}
