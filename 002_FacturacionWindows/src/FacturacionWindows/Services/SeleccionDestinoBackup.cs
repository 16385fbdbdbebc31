/*
 * Pure helpers for sizing a backup and choosing where to write it. EspacioNecesario turns the
 * estimated megabytes into a required byte count. Ordenar filters and ranks the candidate
 * destinations against that figure, and EsLocal decides whether the SQL Server host is this
 * machine. When no destination worked, DescribirFalta builds the user message from the same byte
 * figure, using Tamano for readable sizes. Nothing here touches disk or database; callers pass in
 * DestinoBackup data they have already gathered.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace FacturacionWindows.Services
{
    // Reglas puras para decidir dónde cabe la copia: son aritmética y criterio.
    internal static class SeleccionDestinoBackup
    {
        internal static long EspacioNecesario(double megabytes)
        {
            // NaN, infinity, zero and negative estimates are rejected before any arithmetic, so a
            // bad size estimate never yields a tiny requirement.
            if (double.IsNaN(megabytes) || double.IsInfinity(megabytes) || megabytes <= 0)
                throw new InvalidOperationException("No se pudo calcular el espacio necesario para la copia.");

            // 20% de margen más 64 MB fijos.
            long conMargen = checked((long)Math.Ceiling(megabytes * 1024 * 1024 * 1.2) + (64L << 20));
            return conMargen;
        }

        // Candidatos ordenados: primero discos internos, luego más espacio libre.
        internal static List<DestinoBackup> Ordenar(IEnumerable<DestinoBackup> destinos, long necesarios)
        {
            // Drops nulls, relative folders, and disks whose free space or maximum file size is
            // below the need; false sorts before true, so non-external disks come first, with ties
            // broken by most free space.
            return destinos
                .Where(d => d != null && Path.IsPathRooted(d.Carpeta) && d.Libres >= necesarios && d.MaximoArchivo >= necesarios)
                .OrderBy(d => d.Externo)
                .ThenByDescending(d => d.Libres)
                .ToList();
        }

        // Local si el servidor de SQL Server es este equipo; si ese dato no se conoce,
        // decide la regla por conexión.
        internal static bool EsLocal(string equipoServidor, string equipoPropio, Func<bool> reglaPorConexion)
        {
            // Only the server name is trimmed; the delegate runs only when that name is blank.
            if (!string.IsNullOrWhiteSpace(equipoServidor))
                return equipoServidor.Trim().Equals(equipoPropio, StringComparison.OrdinalIgnoreCase);

            return reglaPorConexion();
        }

        internal static string DescribirFalta(IEnumerable<DestinoBackup> destinos, long necesarios, string ultimoError)
        {
            string nl = Environment.NewLine;
            string texto = Tamano(necesarios, true);
            StringBuilder mensaje = new StringBuilder();
            mensaje.Append("La copia necesita unos ").Append(texto)
                   .Append(" libres y no se pudo guardar en ningún disco de este computador.");

            // Same filter as Ordenar without the size checks, so disks that are too small still
            // get listed with their reason.
            var revisados = destinos.Where(d => d != null && Path.IsPathRooted(d.Carpeta)).ToList();
            if (revisados.Count > 0)
            {
                mensaje.Append(nl).Append(nl).Append("Discos revisados:");
                foreach (var d in revisados)
                {
                    mensaje.Append(nl).Append("- ").Append(Path.GetPathRoot(d.Carpeta));
                    if (d.Externo) mensaje.Append(" (USB o disco externo)");
                    mensaje.Append(": ").Append(Tamano(d.Libres, false)).Append(" libres");
                    // Free space is checked first, then the file-size limit; a disk passing both
                    // was a candidate whose write failed.
                    if (d.Libres < necesarios)
                        mensaje.Append(", no alcanza.");
                    else if (d.MaximoArchivo < necesarios)
                        mensaje.Append(", pero está en FAT32 (archivos de hasta 4 GB).");
                    else
                        mensaje.Append(", se intentó y falló.");
                }
            }

            mensaje.Append(nl).Append(nl).Append("Conecte una USB o un disco externo con al menos ")
                   .Append(texto).Append(" libres");
            // Above uint.MaxValue bytes the file exceeds the FAT32 per-file limit.
            if (necesarios > uint.MaxValue) mensaje.Append(", en formato exFAT o NTFS");
            mensaje.Append(", y elija Volver a comprobar.");
            if (!string.IsNullOrWhiteSpace(ultimoError))
                mensaje.Append(nl).Append(nl).Append("Detalle del último intento: ").Append(ultimoError);

            return mensaje.ToString();
        }

        private static string Tamano(long bytes, bool haciaArriba)
        {
            // Fijo, no cultura del equipo.
            var cultura = CultureInfo.GetCultureInfo("es-CO");
            // Required sizes round up and free sizes round down, so neither is overstated in the
            // user's favour: 1,325,400,064 bytes is 1.234 GB, so 1.3 up and 1.2 down.
            double gb = bytes / (1024.0 * 1024 * 1024);
            if (gb >= 1)
                return ((haciaArriba ? Math.Ceiling(gb * 10) : Math.Floor(gb * 10)) / 10).ToString("N1", cultura) + " GB";
            double mb = bytes / (1024.0 * 1024);
            return (haciaArriba ? Math.Ceiling(mb) : Math.Floor(mb)).ToString("N0", cultura) + " MB";
        }
    }
}
