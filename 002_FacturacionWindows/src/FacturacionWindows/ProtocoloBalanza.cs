using System.ComponentModel;

namespace FacturacionWindows
{
    /// <summary>
    /// Protocolo con el que se leen las tramas de la balanza; se guarda por nombre en
    /// DispositivosFacturacion.TipoLecturaBalanza.
    /// </summary>
    public enum ProtocoloBalanza
    {
        [Description("Estándar ST/US,GS/NT")]
        ESTANDAR_ST_GS,
        [Description("Diagnóstico (solo muestra las tramas)")]
        DIAGNOSTICO
    }
}
