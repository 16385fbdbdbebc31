/*
 * Plain property holders for the results of SQL Server backup work: the sets found in a backup,
 * the outcome of a backup statement, a header read that pairs that outcome with its sets, and a
 * read of activity from other sessions. They carry no logic, so every value is filled in and read
 * by other code.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FacturacionWindows.Repositories
{
    /// <summary>
    /// Representa un "conjunto" de respaldo en el backupset de SQL Server.
    /// </summary>
    public sealed class ConjuntoBackup
    {
        public int Posicion { get; set; }
        public int Tipo { get; set; }
        public string Nombre { get; set; }
        public string Instancia { get; set; }
        public string Base { get; set; }
        /// <summary>
        /// Nullable so a set can be recorded even when no family identifier comes back for it.
        /// </summary>
        public Guid? Familia { get; set; }
        public Guid? Conjunto { get; set; }
        public bool Incompleto { get; set; }
        public bool Danado { get; set; }
        public DateTime? Terminado { get; set; }
    }

    public sealed class RespuestaSqlBackup
    {
        public bool Exito { get; set; }
        /// <summary>
        /// Holds several numbers from one response, so a single outcome can report more than one of
        /// them.
        /// </summary>
        public int[] Numeros { get; set; }
        public byte ClaseMaxima { get; set; }
        public int? ErrorSistema { get; set; }
        public bool TiempoAgotado { get; set; }
        public bool ConexionPerdida { get; set; }
        public string Mensaje { get; set; }
    }

    public sealed class LecturaEncabezado
    {
        /// <summary>
        /// Outcome of the statement that produced the list below, so callers can check it before
        /// trusting the sets.
        /// </summary>
        public RespuestaSqlBackup Respuesta { get; set; }
        public List<ConjuntoBackup> Conjuntos { get; set; }
    }

    public sealed class LecturaActividad
    {
        public bool Leida { get; set; }
        public int VersionMayor { get; set; }
        /// <summary>
        /// Nullable, unlike VersionMayor, so a reading can lack this value and still be kept.
        /// </summary>
        public int? VerEstado { get; set; }
        public int? VerRendimiento { get; set; }
        public int SolicitudesDeOtrasSesiones { get; set; }
        public int CopiasDeOtrasSesiones { get; set; }
        public string Detalle { get; set; }
        public bool Grave { get; set; }
    }
}
