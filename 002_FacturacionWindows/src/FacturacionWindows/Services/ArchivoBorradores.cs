/*
 * Archives batches of draft sales invoices (rows of FacturasVenta with their FacturasVentaDetalle
 * lines) as encrypted files on the local machine, and later reads, checks and restores them.
 * Guardar confirms the caller's rows still match the database and serializes the re-read rows to
 * XML. It puts an inner SHA-256 and a fingerprint of the schema and referenced master rows in
 * front of the XML, then encrypts with DPAPI under a key bound to server, database, company and
 * schema. It writes the file through a temporary file and reads it back to verify it. Leer,
 * VerificarParaEliminar and Restaurar all open files through LeerLote, which checks path, outer
 * hash, inner hash, content and file name. Restaurar reinserts only the missing invoices, keeping
 * their original Id values, and records a restore time for each one in a companion encrypted file,
 * so a later restore of the same file still passes the comparison.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Xml;

namespace FacturacionWindows.Services
{
    /// <summary>
    /// Decrypted payload layout: bytes 0–31 hold SHA-256 over bytes 32 onward; bytes 32–95 hold a
    /// 64-character hex fingerprint of schema plus master rows; the serialized XML starts at byte
    /// 96. On disk, that payload is DPAPI-protected and preceded by the 32-byte SHA-256 of the
    /// protected blob.
    /// </summary>
    internal static class ArchivoBorradores
    {
        /// <summary>
        /// 64 MiB (67,108,864 bytes), the upper limit for serialized batches, plaintext before
        /// encryption, and the XML characters accepted on read.
        /// </summary>
        private const int MaxBytes = 64 * 1024 * 1024;
        /// <summary>
        /// Prefix of every DPAPI entropy key, so files from this format cannot be opened with a key
        /// built for another purpose.
        /// </summary>
        private const string Formato = "Bradavel.Borradores.1";
        /// <summary>
        /// Order matters: index 0 is always the header table and index 1 the detail table
        /// throughout the class.
        /// </summary>
        private static readonly string[] Tablas = { "FacturasVenta", "FacturasVentaDetalle" };
        /// <summary>
        /// No byte-order mark, and decoding throws on invalid bytes instead of silently
        /// substituting characters.
        /// </summary>
        private static readonly Encoding Utf8 = new UTF8Encoding(false, true);

        /// <summary>
        /// Per-user local application data folder; every context subfolder and archive file lives
        /// below it.
        /// </summary>
        internal static string DirectorioBase
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(
                    Environment.SpecialFolder.LocalApplicationData), "Bradavel", "RespaldoBorradores");
            }
        }

        /// <summary>
        /// Every validation failure in this class surfaces as InvalidOperationException carrying
        /// the Spanish message.
        /// </summary>
        private static void Exigir(bool ok, string motivo)
        {
            if (!ok) throw new InvalidOperationException(motivo);
        }

        private static byte[] Hash(byte[] bytes)
        {
            using (var sha = SHA256.Create()) return sha.ComputeHash(bytes);
        }

        /// <summary>
        /// Returns 64 uppercase hex characters, e.g. a 32-byte hash becomes "A1B2…" with the dashes
        /// from BitConverter removed.
        /// </summary>
        private static string Huella(string valor)
        {
            return BitConverter.ToString(Hash(Utf8.GetBytes(valor))).Replace("-", "");
        }

        // La protección y la identidad de la ruta se ligan a este contexto.
        private static string Contexto(SqlConnection c, SqlTransaction tx, int empresa)
        {
            // QuerySingle throws unless exactly one row comes back, so a missing company Id fails
            // here before any check below.
            dynamic id = c.QuerySingle<dynamic>(
                @"SELECT CONVERT(nvarchar(128),SERVERPROPERTY('MachineName')) Maquina,
                ISNULL(CONVERT(nvarchar(128),SERVERPROPERTY('InstanceName')),'') Instancia,DB_NAME() Nombre,
                CONVERT(varchar(36),D.database_guid) Identificador,E.NumIdentidad Nit
                FROM sys.database_recovery_status D CROSS JOIN dbo.Empresas E WHERE D.database_id=DB_ID() AND E.Id=@empresa",
                new { empresa }, tx, 5);
            // Index 4 is the caller's company Id; index 1 may legitimately be empty for a default
            // instance, so it is not checked below.
            string[] valores = {
                (string)id.Maquina, (string)id.Instancia, (string)id.Nombre,
                (string)id.Identificador, empresa.ToString(CultureInfo.InvariantCulture), (string)id.Nit
            };
            Exigir(empresa > 0 && !string.IsNullOrWhiteSpace(valores[0]) &&
                !string.IsNullOrWhiteSpace(valores[2]) && !string.IsNullOrWhiteSpace(valores[3]) &&
                !string.IsNullOrWhiteSpace(valores[5]),
                "No se pudo verificar el servidor, la base y la empresa del respaldo.");
            // Each value is length-prefixed so boundaries cannot shift: ("ab","c") gives "2:ab1:c"
            // while ("a","bc") gives "1:a2:bc", producing different hashes.
            return Huella(string.Concat(valores.Select(
                x => x.Length.ToString(CultureInfo.InvariantCulture) + ":" + x)));
        }

        /// <summary>
        /// Fingerprints the column metadata of both tables, so any change in columns, types, sizes,
        /// nullability or collation changes the DPAPI key and makes older archives unreadable.
        /// </summary>
        private static string Esquema(SqlConnection c, SqlTransaction tx)
        {
            var filas = c.Query(
                @"SELECT OBJECT_NAME(C.object_id) Tabla,C.name Nombre,C.column_id Ord,
                SCHEMA_NAME(T.schema_id) Esquema,T.name Tipo,C.max_length Longitud,C.precision Precision,C.scale Escala,
                C.is_nullable Nulo,C.is_identity Identidad,C.is_computed Calculado,
                ISNULL(COLUMNPROPERTY(C.object_id,C.name,'GeneratedAlwaysType'),0) Generado,ISNULL(C.collation_name,'') Cotejo
                FROM sys.columns C JOIN sys.types T ON T.user_type_id=C.user_type_id
                WHERE C.object_id IN (OBJECT_ID('dbo.FacturasVenta','U'),OBJECT_ID('dbo.FacturasVentaDetalle','U'))
                ORDER BY OBJECT_NAME(C.object_id),C.column_id", transaction: tx, commandTimeout: 5).ToList();
            var b = new StringBuilder();
            foreach (var tabla in Tablas)
            {
                var columnas = filas.Where(x => (string)x.Tabla == tabla).ToArray();
                // Each table must have exactly one identity column, and it must be an int named
                // Id, because rows are matched and reinserted by that Id.
                Exigir(columnas.Length > 0 && columnas.Count(x => (bool)x.Identidad) == 1 &&
                    columnas.Any(x => (bool)x.Identidad && (string)x.Nombre == "Id" && (string)x.Tipo == "int"),
                    "Las identidades de las tablas no son las esperadas.");
                foreach (var col in columnas)
                {
                    // Computed, generated-always and timestamp columns are refused because their
                    // values cannot be written back verbatim by a bulk copy.
                    Exigir((bool)col.Calculado == false && (int)col.Generado == 0 &&
                        (string)col.Tipo != "timestamp",
                        "El lote tiene columnas que no se pueden restaurar de forma exacta.");
                    // All metadata values of a row are appended in query column order, each
                    // length-prefixed as in Contexto.
                    foreach (var v in ((IDictionary<string, object>)col).Values)
                    {
                        string t = Convert.ToString(v, CultureInfo.InvariantCulture);
                        b.Append(t.Length.ToString(CultureInfo.InvariantCulture)).Append(':').Append(t);
                    }
                }
            }
            return Huella(b.ToString());
        }

        /// <summary>
        /// Walks from the full path up to the root and throws if any existing level is a reparse
        /// point (symbolic link or junction); levels that do not exist yet are skipped.
        /// </summary>
        private static void SinEnlaces(string ruta)
        {
            var dir = new DirectoryInfo(Path.GetFullPath(ruta));
            while (dir != null)
            {
                if (dir.Exists && (dir.Attributes & FileAttributes.ReparsePoint) != 0)
                    throw new IOException("La ruta del respaldo contiene un enlace.");
                dir = dir.Parent;
            }
        }

        /// <summary>
        /// Folder name is the first 32 hex characters of the context fingerprint, so each server,
        /// database and company combination gets its own folder.
        /// </summary>
        private static string CrearCarpeta(string contexto)
        {
            string dir = Path.Combine(DirectorioBase, contexto.Substring(0, 32));
            // Checked before any creation, so no folder is created beneath a linked ancestor.
            SinEnlaces(dir);
            Directory.CreateDirectory(DirectorioBase);
            var usuario = WindowsIdentity.GetCurrent().User;
            var acceso = new DirectorySecurity();
            // Turns off inherited permissions and discards the inherited entries, leaving only the
            // three rules added below.
            acceso.SetAccessRuleProtection(true, false);
            foreach (var sid in new[] { usuario, new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null),
                new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null) })
                acceso.AddAccessRule(new FileSystemAccessRule(sid, FileSystemRights.FullControl,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None, AccessControlType.Allow));
            // The ACL passed here only applies when the folder is new; SetAccessControl on the
            // next line also imposes it on a folder that already existed.
            Directory.CreateDirectory(dir, acceso);
            Directory.SetAccessControl(dir, acceso);
            return dir;
        }

        private static void ValidarRuta(string ruta, string contexto)
        {
            // Besides the folder-name checks, the extension must be .solapbak.
            var info = new FileInfo(Path.GetFullPath(ruta));
            // The file must sit directly in Bradavel\RespaldoBorradores\<context folder>, so a
            // file from another server, database or company is rejected before it is decrypted.
            Exigir(info.Exists && info.Extension.Equals(".solapbak", StringComparison.OrdinalIgnoreCase) &&
                info.Directory.Name == contexto.Substring(0, 32) &&
                info.Directory.Parent.Name == "RespaldoBorradores" &&
                info.Directory.Parent.Parent.Name == "Bradavel",
                "El archivo no corresponde al destino seleccionado.");
            // Rejects links in the containing folders and then in the file itself.
            SinEnlaces(info.DirectoryName);
            Exigir((info.Attributes & FileAttributes.ReparsePoint) == 0,
                "El archivo de respaldo es un enlace.");
        }

        /// <summary>
        /// Writes a 32-byte SHA-256 of the protected blob followed by the blob, into a temporary
        /// file in the same folder that is then moved or swapped into place.
        /// </summary>
        private static void EscribirProtegido(string ruta, byte[] datos, string clave, bool remplazar)
        {
            Exigir(datos.Length <= MaxBytes, "El lote supera el límite del respaldo.");
            // LocalMachine scope with the given key as entropy: reading requires this machine and
            // the exact same key string.
            byte[] protegido = ProtectedData.Protect(datos, Utf8.GetBytes(clave), DataProtectionScope.LocalMachine);
            string temporal = Path.Combine(Path.GetDirectoryName(ruta), Guid.NewGuid().ToString("N") + ".tmp");
            try
            {
                // CreateNew fails instead of overwriting if the random name already exists;
                // WriteThrough and Flush(true) push the bytes to disk before the rename.
                using (var salida = new FileStream(temporal, FileMode.CreateNew, FileAccess.Write,
                    FileShare.None, 8192, FileOptions.WriteThrough))
                {
                    byte[] huella = Hash(protegido);
                    salida.Write(huella, 0, huella.Length);
                    salida.Write(protegido, 0, protegido.Length);
                    salida.Flush(true);
                }
                // File.Move throws IOException when the destination already exists, which Guardar
                // relies on when it loses a race; Replace is used only for files that may be
                // overwritten.
                if (remplazar && File.Exists(ruta)) File.Replace(temporal, ruta, null);
                else File.Move(temporal, ruta);
            }
            finally { if (File.Exists(temporal)) File.Delete(temporal); }
        }

        /// <summary>
        /// Verifies the outer hash before calling Unprotect, so a truncated or altered file is
        /// rejected without attempting decryption.
        /// </summary>
        private static byte[] AbrirProtegido(string ruta, string clave)
        {
            var info = new FileInfo(ruta);
            // Allows 64 KiB beyond MaxBytes for the DPAPI overhead, and more than 32 bytes so
            // there is at least one byte after the outer hash.
            Exigir(info.Exists && info.Length > 32 && info.Length <= MaxBytes + 65536 &&
                (info.Attributes & FileAttributes.ReparsePoint) == 0,
                "No se puede leer el respaldo de forma segura.");
            using (var entrada = new FileStream(ruta, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (var lector = new BinaryReader(entrada))
            {
                // Sizes are checked again on the opened stream, since the file may have changed
                // after the FileInfo check.
                Exigir(entrada.Length > 32 && entrada.Length <= MaxBytes + 65536,
                    "El tamaño del archivo no se puede verificar.");
                byte[] expected = lector.ReadBytes(32);
                byte[] protegido = lector.ReadBytes(checked((int)entrada.Length - 32));
                Exigir(expected.SequenceEqual(Hash(protegido)), "La huella del respaldo no coincide.");
                return ProtectedData.Unprotect(protegido, Utf8.GetBytes(clave), DataProtectionScope.LocalMachine);
            }
        }

        /// <summary>
        /// Reads whole rows of one table whose filtro column is in ids, ordered by Id, with Id as
        /// primary key; with no ids the condition becomes 1=0, giving an empty table that still
        /// carries the typed columns.
        /// </summary>
        private static DataTable Consultar(SqlConnection c, SqlTransaction tx,
            string tabla, string filtro, int[] ids)
        {
            var t = new DataTable(tabla) { Locale = CultureInfo.InvariantCulture };
            using (var cmd = c.CreateCommand())
            {
                cmd.Transaction = tx; cmd.CommandTimeout = 8;
                // One int parameter per id, named @i0, @i1, …; only the parameter names are
                // concatenated into the SQL.
                string parametros = string.Join(",", ids.Select((id, i) =>
                {
                    string n = "@i" + i.ToString(CultureInfo.InvariantCulture);
                    cmd.Parameters.Add(n, SqlDbType.Int).Value = id;
                    return n;
                }));
                // The table name and filter column come from Tablas and fixed strings in
                // ConsultarLote, not from caller input.
                cmd.CommandText = "SELECT * FROM dbo.[" + tabla + "] WHERE " +
                    (ids.Length == 0 ? "1=0" : filtro + " IN (" + parametros + ")") + " ORDER BY Id";
                using (var r = cmd.ExecuteReader()) t.Load(r);
            }
            t.PrimaryKey = new[] { t.Columns["Id"] };
            return t;
        }

        private static DataSet Conjunto(DataTable facturas, DataTable detalles)
        {
            // No relations are defined and constraints are off, so detail rows are not tied to
            // headers inside the DataSet; ValidarLote checks that instead.
            var ds = new DataSet("Borradores") { Locale = CultureInfo.InvariantCulture, EnforceConstraints = false };
            ds.Tables.Add(facturas);
            ds.Tables.Add(detalles);
            return ds;
        }

        private static int[] Ids(DataTable t)
        {
            // Ids in ascending order, e.g. rows 12, 5, 9 give [5, 9, 12].
            return t.Rows.Cast<DataRow>().Select(r => (int)r["Id"]).OrderBy(n => n).ToArray();
        }

        private static DataSet ConsultarLote(SqlConnection c, SqlTransaction tx, int[] ids)
        {
            // Headers are selected by their own Id, details by the header Id they point to, using
            // the same id list.
            var cab = Consultar(c, tx, Tablas[0], "Id", ids);
            var det = Consultar(c, tx, Tablas[1], "IdFacturaVenta", ids);
            return Conjunto(cab, det);
        }

        /// <summary>
        /// Batch rules: 1 to 1000 headers with positive, distinct Ids, all of this company and all
        /// with IdResolucion 10104; every detail Id distinct and positive and pointing to a header
        /// in the batch. A DBNull in any of these columns makes the int cast throw.
        /// </summary>
        private static void ValidarLote(DataSet ds, int empresa)
        {
            Exigir(ds != null && ds.Tables.Count == 2 && Tablas.All(t => ds.Tables.Contains(t)),
                "Faltan tablas en el respaldo.");
            var ids = Ids(ds.Tables[Tablas[0]]);
            var unicos = new HashSet<int>(ids);
            Exigir(ids.Length > 0 && ids.Length <= 1000 && ids.All(x => x > 0) && unicos.Count == ids.Length &&
                ds.Tables[Tablas[0]].Rows.Cast<DataRow>().All(r => (int)r["IdEmpresa"] == empresa &&
                (int)r["IdResolucion"] == 10104),
                "El lote no contiene únicamente borradores de la empresa.");
            var det = ds.Tables[Tablas[1]].Rows.Cast<DataRow>().ToList();
            Exigir(det.Select(r => (int)r["Id"]).Distinct().Count() == det.Count &&
                det.All(r => (int)r["Id"] > 0 && unicos.Contains((int)r["IdFacturaVenta"])),
                "Detalle ajeno o repetido en el lote.");
        }

        /// <summary>
        /// Byte arrays are compared by content because object.Equals compares array references;
        /// DBNull.Value equals DBNull.Value.
        /// </summary>
        private static bool ValorIgual(object a, object b)
        {
            var x = a as byte[]; var y = b as byte[];
            return x != null && y != null ? x.SequenceEqual(y) : object.Equals(a, b);
        }

        /// <summary>
        /// Requires identical column names and types in the same order, the same row count, and
        /// equal values for each Id; a differing value passes only in FechaModifico when marcas
        /// holds that Id and the read value equals the recorded time.
        /// </summary>
        private static void Comparar(DataTable esperado, DataTable leido,
            Dictionary<int, DateTime> marcas = null)
        {
            Exigir(esperado.Columns.Count == leido.Columns.Count &&
                esperado.Columns.Cast<DataColumn>().All(col =>
                    leido.Columns[col.Ordinal].ColumnName == col.ColumnName &&
                    leido.Columns[col.Ordinal].DataType == col.DataType),
                "Cambió el esquema de las filas archivadas.");
            Exigir(esperado.Rows.Count == leido.Rows.Count, "El número de filas del lote cambió.");
            // ToDictionary throws on a duplicate Id in the read rows.
            var index = leido.Rows.Cast<DataRow>().ToDictionary(r => (int)r["Id"]);
            foreach (DataRow fila in esperado.Rows)
            {
                DataRow v; int id = (int)fila["Id"];
                Exigir(index.TryGetValue(id, out v), "Falta una fila archivada.");
                foreach (DataColumn col in esperado.Columns)
                {
                    if (ValorIgual(fila[col], v[col.ColumnName])) continue;
                    DateTime marca;
                    // Example: invoice 57 was restored at 10:00, so marcas[57] is 10:00; the
                    // archive holds its old FechaModifico while the database shows 10:00, and the
                    // row is accepted.
                    Exigir(marcas != null && col.ColumnName == "FechaModifico" &&
                        marcas.TryGetValue(id, out marca) && ValorIgual(marca, v[col.ColumnName]),
                        "El contenido de una fila cambió. No se sobrescribió.");
                }
            }
        }

        /// <summary>
        /// Writes data only (IgnoreSchema); LeerLote reads it back into the typed empty tables from
        /// ConsultarLote.
        /// </summary>
        private static byte[] Serializar(DataSet lote)
        {
            using (var m = new MemoryStream())
            {
                // Entitized newlines keep carriage returns in text values intact across the round
                // trip; CloseOutput false keeps the MemoryStream usable after the writer is
                // disposed and flushed.
                using (var w = XmlWriter.Create(m, new XmlWriterSettings
                {
                    Encoding = Utf8, CheckCharacters = true, NewLineHandling = NewLineHandling.Entitize,
                    CloseOutput = false
                })) lote.WriteXml(w, XmlWriteMode.IgnoreSchema);
                Exigir(m.Length <= MaxBytes, "El lote supera el límite del respaldo.");
                return m.ToArray();
            }
        }

        /// <summary>
        /// Computes the same folder path CrearCarpeta uses, without creating or checking it.
        /// </summary>
        internal static string DirectorioDeEmpresa(string cadena, int empresa)
        {
            using (var c = new SqlConnection(cadena))
            {
                c.Open();
                return Path.Combine(DirectorioBase, Contexto(c, null, empresa).Substring(0, 32));
            }
        }

        /// <summary>
        /// Example: a single header numbered "BORR123" with Id 57 gives "BORR123-Id57-&lt;32
        /// hex&gt;.solapbak"; with several headers or a non-matching number the prefix is "BORR"
        /// and the lowest Id is used. The hex part is the first 16 bytes of the inner hash.
        /// </summary>
        private static string NombreArchivo(DataSet lote, byte[] huella)
        {
            var cab = lote.Tables[Tablas[0]];
            var fila = cab.Rows.Cast<DataRow>().OrderBy(x => (int)x["Id"]).First();
            string numero = (string)fila["Numero"];
            bool prefijo = cab.Rows.Count == 1 && numero != null && numero.Length > 4 &&
                numero.Length <= 24 && numero.StartsWith("BORR", StringComparison.Ordinal) &&
                numero.Substring(4).All(ch => ch >= '0' && ch <= '9');
            return (prefijo ? numero : "BORR") + "-Id" + ((int)fila["Id"]).ToString(CultureInfo.InvariantCulture) +
                "-" + BitConverter.ToString(huella, 0, 16).Replace("-", "") + ".solapbak";
        }

        /// <summary>
        /// Bracket-quotes a SQL identifier, doubling any closing bracket inside it.
        /// </summary>
        private static string Identificador(string nombre)
        {
            return "[" + nombre.Replace("]", "]]") + "]";
        }

        // Huella de los registros relacionados por clave foránea y de sus datos de
        // identidad usados en la factura.
        private static string HuellaPadres(
            SqlConnection c, SqlTransaction tx, DataSet lote)
        {
            // Expected foreign-key targets; an existing key pointing elsewhere stops archiving,
            // and keys not listed are added from the catalog query.
            var relaciones = new Dictionary<string, string>(StringComparer.Ordinal)
            {
                { "FacturasVenta.IdEmpresa", "dbo.Empresas" },
                { "FacturasVenta.IdCliente", "dbo.Clientes" },
                { "FacturasVenta.IdResolucion", "dbo.ResolucionesFacturaVenta" },
                { "FacturasVenta.IdEmpleadoElaboro", "dbo.Empleados" },
                { "FacturasVenta.IdProyecto", "dbo.Proyectos" },
                { "FacturasVenta.IdDispositivoFacturacion", "dbo.DispositivosFacturacion" },
                { "FacturasVentaDetalle.IdProducto", "dbo.Productos" },
                { "FacturasVentaDetalle.IdServicio", "dbo.Servicios" },
                { "FacturasVentaDetalle.IdQuavovel_Motos", "dbo.Quavovel_Motos" },
                { "FacturasVentaDetalle.IdContactosCliente", "dbo.ContactosCliente" }
            };
            foreach (var tabla in Tablas)
                foreach (var columna in new[] { "IdUsuarioInserto", "IdUsuarioModifico" })
                    relaciones[tabla + "." + columna] = "dbo.Usuarios";

            var blancos = c.Query(
                @"SELECT OBJECT_NAME(F.parent_object_id) Tabla,C.name Columna,S.name Esquema,T.name Padre,P.name Clave
                FROM sys.foreign_key_columns F JOIN sys.columns C ON C.object_id=F.parent_object_id AND C.column_id=F.parent_column_id
                JOIN sys.tables T ON T.object_id=F.referenced_object_id JOIN sys.schemas S ON S.schema_id=T.schema_id
                JOIN sys.columns P ON P.object_id=T.object_id AND P.column_id=F.referenced_column_id
                WHERE F.parent_object_id IN(OBJECT_ID('dbo.FacturasVenta'),OBJECT_ID('dbo.FacturasVentaDetalle'))",
                transaction: tx, commandTimeout: 5);
            foreach (dynamic b in blancos)
            {
                // The detail-to-header key is internal to the batch and is not fingerprinted.
                if ((string)b.Tabla == "FacturasVentaDetalle" && (string)b.Columna == "IdFacturaVenta" &&
                    (string)b.Padre == "FacturasVenta") continue;
                // Every other key must reference the Id column of a dbo table, which is what the
                // per-table queries below assume.
                Exigir((string)b.Esquema == "dbo" && (string)b.Clave == "Id" && !((string)b.Padre).Contains("."),
                    "Existe una referencia de maestros que requiere revisión antes de archivar.");
                string relacion = (string)b.Tabla + "." + (string)b.Columna;
                string padre = "dbo." + (string)b.Padre;
                string registrado;
                Exigir(!relaciones.TryGetValue(relacion, out registrado) || registrado == padre,
                    "Cambió una relación de maestros.");
                relaciones[relacion] = padre;
            }

            var documento = new StringBuilder();
            // Groups columns by parent table in ordinal order so the document is built in a stable
            // order for the same data.
            foreach (var grupo in relaciones.GroupBy(x => x.Value).OrderBy(x => x.Key, StringComparer.Ordinal))
            {
                var ids = new HashSet<int>();
                foreach (var col in grupo)
                {
                    string[] p = col.Key.Split('.');
                    var t = lote.Tables[p[0]];
                    // A mapped column that the batch tables do not have is skipped; NULL foreign
                    // keys add nothing.
                    if (!t.Columns.Contains(p[1])) continue;
                    foreach (DataRow fila in t.Rows) if (!fila.IsNull(p[1]))
                        ids.Add(Convert.ToInt32(fila[p[1]], CultureInfo.InvariantCulture));
                }
                if (ids.Count == 0) continue;
                var columnas = c.Query<string>(
                    @"SELECT name FROM sys.columns WHERE object_id=OBJECT_ID(@obj,'U') AND name IN
                    ('Id','IdEmpresa','FechaInserto','NumIdentidad','NumeroDocumentoIdentidad','Codigo','Resolucion','Prefijo','FechaExpedicion',
                     'IdEmpleado','IdCliente','Placa','Identificador','Nombre','RazonSocial') ORDER BY column_id",
                    new { obj = grupo.Key }, tx, commandTimeout: 5).ToList();
                // Only columns from the fixed list that the parent actually has are selected, and
                // at least one besides Id is required.
                Exigir(columnas.Contains("Id") && columnas.Count > 1,
                    "No se puede comprobar la identidad de un registro relacionado.");
                // When a stable identifying column exists, names are dropped so that renaming a
                // client or company does not invalidate the archive.
                if (columnas.Any(x => x == "FechaInserto" || x == "NumIdentidad" ||
                        x == "Codigo" || x == "NumeroDocumentoIdentidad"))
                    columnas.RemoveAll(x => x == "Nombre" || x == "RazonSocial");
                int[] ordenados = ids.OrderBy(n => n).ToArray();
                string tabla = "dbo." + Identificador(grupo.Key.Substring(4));
                // Works in chunks of 500 ids; Dapper expands IN @ids into one parameter per
                // element.
                for (int i = 0; i < ordenados.Length; i += 500)
                {
                    int[] lote500 = ordenados.Skip(i).Take(500).ToArray();
                    // Every referenced row must still exist: the count of matching Ids must equal
                    // the chunk size.
                    Exigir(c.ExecuteScalar<int>("SELECT COUNT(*) FROM " + tabla + " WHERE Id IN @ids",
                        new { ids = lote500 }, tx, 5) == lote500.Length,
                        "Falta un registro relacionado con el borrador.");
                    // The chosen columns of the chunk are rendered as XML RAW with binary values
                    // in base64, and only the hash of that text is appended.
                    string actual = c.ExecuteScalar<string>(
                        "SELECT CONVERT(nvarchar(max),(SELECT " + string.Join(",", columnas.Select(Identificador)) +
                        " FROM " + tabla + " WHERE Id IN @ids ORDER BY Id FOR XML RAW('p'),BINARY BASE64,TYPE))",
                        new { ids = lote500 }, tx, 5);
                    documento.Append(grupo.Key).Append(':').Append(Huella(actual));
                }
            }
            return Huella(documento.ToString());
        }

        /// <summary>
        /// Checks run in order: path, decryption with the context and schema key, inner hash, XML
        /// content, batch rules, file name, and optionally the master-row fingerprint.
        /// </summary>
        private static DataSet LeerLote(SqlConnection c, SqlTransaction tx, int empresa,
            string ruta, string contexto, string esquema, bool comprobarPadres = false)
        {
            ValidarRuta(ruta, contexto);
            // A schema or context change produces a different key, so Unprotect fails for archives
            // written before that change.
            byte[] bytes = AbrirProtegido(ruta, Formato + contexto + esquema);
            try
            {
                // More than 96 bytes guarantees the two hash areas plus at least one byte of XML.
                Exigir(bytes.Length > 96, "El respaldo no tiene el contenido esperado.");
                byte[] interna;
                using (var sha = SHA256.Create())
                    interna = sha.ComputeHash(bytes, 32, bytes.Length - 32);
                Exigir(bytes.Take(32).SequenceEqual(interna), "La huella interna del lote no coincide.");

                // An empty typed DataSet built from the live tables receives the XML, so column
                // types come from the current database.
                var lote = ConsultarLote(c, tx, new int[0]);
                // DTDs prohibited, no external resolution, and character count capped at MaxBytes.
                using (var memoria = new MemoryStream(bytes, 96, bytes.Length - 96, false))
                using (var lector = XmlReader.Create(memoria, new XmlReaderSettings
                {
                    DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null,
                    MaxCharactersInDocument = MaxBytes
                })) lote.ReadXml(lector, XmlReadMode.IgnoreSchema);
                ValidarLote(lote, empresa);
                // A renamed file, or one whose number or lowest Id does not match its content, is
                // rejected.
                Exigir(Path.GetFileName(ruta).Equals(NombreArchivo(lote, interna),
                    StringComparison.OrdinalIgnoreCase), "El número o la identidad del archivo no corresponden a su contenido.");
                // Recomputes the schema and master-row fingerprint and compares it with bytes
                // 32–95, detecting master rows that were changed, deleted or reused.
                if (comprobarPadres)
                    Exigir(Utf8.GetString(bytes, 32, 64) == Huella(esquema + HuellaPadres(c, tx, lote)),
                        "Cambió o se reutilizó un registro relacionado con el borrador. No se restauró el lote.");
                return lote;
            }
            finally { Array.Clear(bytes, 0, bytes.Length); }
        }

        /// <summary>
        /// The transaction must belong to this connection and be Serializable or ReadCommitted, so
        /// the rows compared and serialized are read under it.
        /// </summary>
        internal static string Guardar(SqlConnection c, SqlTransaction tx, int empresa, DataSet lote)
        {
            Exigir(tx != null && tx.Connection == c && (tx.IsolationLevel == IsolationLevel.Serializable ||
                tx.IsolationLevel == IsolationLevel.ReadCommitted),
                "No se pudo identificar la transacción del respaldo.");
            ValidarLote(lote, empresa);
            string contexto = Contexto(c, tx, empresa);
            string esquema = Esquema(c, tx);
            // The file is built from these freshly read rows, and only after checking they equal
            // the caller's batch.
            var leido = ConsultarLote(c, tx, Ids(lote.Tables[Tablas[0]]));
            foreach (var tabla in Tablas) Comparar(lote.Tables[tabla], leido.Tables[tabla]);
            byte[] serial = Serializar(leido);
            var bytes = new byte[checked(96 + serial.Length)];
            // Fills bytes 32–95 with the 64-character fingerprint; the inner hash over bytes 32
            // onward is then written into bytes 0–31.
            Utf8.GetBytes(Huella(esquema + HuellaPadres(c, tx, leido))).CopyTo(bytes, 32);
            Buffer.BlockCopy(serial, 0, bytes, 96, serial.Length);
            Array.Clear(serial, 0, serial.Length);
            using (var sha = SHA256.Create()) Buffer.BlockCopy(sha.ComputeHash(bytes, 32, bytes.Length - 32),
                0, bytes, 0, 32);
            string dir = CrearCarpeta(contexto);
            // The name includes the inner hash, so identical content maps to the same path and an
            // existing file is reused instead of rewritten.
            string ruta = Path.Combine(dir, NombreArchivo(leido, bytes.Take(32).ToArray()));
            try
            {
                if (!File.Exists(ruta)) try
                    {
                        EscribirProtegido(ruta, bytes, Formato + contexto + esquema, false);
                    }
                    catch (IOException) when (File.Exists(ruta))
                    {
                        // Otro proceso pudo crear la misma copia justo antes.
                    }
            }
            finally { Array.Clear(bytes, 0, bytes.Length); }
            // The master fingerprint is skipped here because it was computed moments ago within
            // the same transaction.
            var verificado = LeerLote(c, tx, empresa, ruta, contexto, esquema, false);
            foreach (var tabla in Tablas) Comparar(leido.Tables[tabla], verificado.Tables[tabla]);
            return ruta;
        }

        /// <summary>
        /// Opens its own connection without a transaction and does not check master rows.
        /// </summary>
        internal static DataSet Leer(string cadena, int empresa, string ruta)
        {
            using (var c = new SqlConnection(cadena))
            {
                c.Open();
                return LeerLote(c, null, empresa, ruta, Contexto(c, null, empresa), Esquema(c, null));
            }
        }

        /// <summary>
        /// Requires a Serializable transaction, then checks master rows and that the archive still
        /// holds exactly the caller's rows before they are removed.
        /// </summary>
        internal static DataSet VerificarParaEliminar(SqlConnection c, SqlTransaction tx,
            int empresa, string ruta, DataSet previo)
        {
            Exigir(tx != null && tx.Connection == c && tx.IsolationLevel == IsolationLevel.Serializable,
                "La verificación final requiere la transacción del retiro.");
            ValidarLote(previo, empresa);
            var actual = LeerLote(c, tx, empresa, ruta,
                Contexto(c, tx, empresa), Esquema(c, tx), true);
            foreach (var tabla in Tablas) Comparar(previo.Tables[tabla], actual.Tables[tabla]);
            return actual;
        }

        /// <summary>
        /// Marks file layout: an int32 count n, then n pairs of int32 Id and int64 ticks, 4 + 12n
        /// bytes in total; for example n = 2 gives 28 bytes. A missing file means no marks.
        /// </summary>
        private static Dictionary<int, DateTime> LeerMarcas(string ruta, string clave)
        {
            var marcas = new Dictionary<int, DateTime>();
            if (!File.Exists(ruta)) return marcas;
            using (var m = new MemoryStream(AbrirProtegido(ruta, clave), false))
            using (var r = new BinaryReader(m))
            {
                int n = r.ReadInt32();
                Exigir(n >= 0 && n <= 1000 && m.Length == 4 + 12L * n, "La constancia de restauración cambió.");
                // Dictionary.Add throws on a repeated Id, rejecting such a file.
                for (int i = 0; i < n; i++) marcas.Add(r.ReadInt32(), new DateTime(r.ReadInt64()));
            }
            return marcas;
        }

        /// <summary>
        /// Writes ids in ascending order, allows replacing the previous file, then reads it back
        /// and requires the same entries.
        /// </summary>
        private static void GuardarMarcas(string ruta, string clave, Dictionary<int, DateTime> marcas)
        {
            using (var m = new MemoryStream())
            {
                using (var w = new BinaryWriter(m, Utf8, true))
                {
                    w.Write(marcas.Count);
                    foreach (var p in marcas.OrderBy(x => x.Key))
                    {
                        w.Write(p.Key); w.Write(p.Value.Ticks);
                    }
                    w.Flush();
                    EscribirProtegido(ruta, m.ToArray(), clave, true);
                }
            }
            var verificado = LeerMarcas(ruta, clave);
            Exigir(marcas.Count == verificado.Count &&
                marcas.All(p => verificado[p.Key] == p.Value),
                "No se verificó la constancia de restauración.");
        }

        /// <summary>
        /// Clone copies the column schema, including the primary key, and ImportRow copies the row
        /// values, so the original table is left unchanged.
        /// </summary>
        private static DataTable Filtrar(DataTable origen, Func<DataRow, bool> incluir)
        {
            var t = origen.Clone();
            foreach (DataRow fila in origen.Rows) if (incluir(fila)) t.ImportRow(fila);
            return t;
        }

        private static void Insertar(SqlConnection c, SqlTransaction tx,
            DataTable tabla, HashSet<int> faltan, DateTime hora)
        {
            // The table name decides whether rows are selected by their own Id or by
            // IdFacturaVenta.
            bool cabecera = tabla.TableName == Tablas[0];
            var sub = Filtrar(tabla, r => faltan.Contains((int)r[cabecera ? "Id" : "IdFacturaVenta"]));
            if (sub.Rows.Count == 0) return;
            // Headers get the restore time in FechaModifico, which Comparar later accepts through
            // the marks.
            if (cabecera) foreach (DataRow r in sub.Rows) r["FechaModifico"] = hora;
            // KeepIdentity inserts the original Id values, KeepNulls stores NULLs rather than
            // column defaults, and CheckConstraints enforces check and foreign-key constraints.
            using (var bulk = new SqlBulkCopy(c, SqlBulkCopyOptions.CheckConstraints |
                SqlBulkCopyOptions.KeepIdentity | SqlBulkCopyOptions.KeepNulls, tx))
            {
                bulk.DestinationTableName = "dbo.[" + tabla.TableName + "]";
                bulk.BulkCopyTimeout = 12;
                foreach (DataColumn col in sub.Columns)
                    bulk.ColumnMappings.Add(col.ColumnName, col.ColumnName);
                bulk.WriteToServer(sub);
            }
        }

        internal static void Restaurar(string cadena, int empresa, string ruta)
        {
            using (var c = new SqlConnection(cadena))
            {
                c.Open();
                // A one-second lock wait, rollback of the whole transaction on any error, and low
                // deadlock priority for this session.
                c.Execute("SET LOCK_TIMEOUT 1000; SET XACT_ABORT ON; SET DEADLOCK_PRIORITY LOW;");
                using (var tx = c.BeginTransaction(IsolationLevel.Serializable))
                {
                    // Restoring proceeds only if the lock call returns true within this
                    // transaction.
                    Exigir(RetencionBorradoresSql.TomarCandado(c, tx, empresa),
                        "Otra caja está revisando borradores de esta empresa.");
                    string contexto = Contexto(c, tx, empresa);
                    string esquema = Esquema(c, tx);
                    var lote = LeerLote(c, tx, empresa, ruta, contexto, esquema, true);
                    var cab = lote.Tables[Tablas[0]]; var det = lote.Tables[Tablas[1]];
                    int[] ids = Ids(cab);
                    var leido = ConsultarLote(c, tx, ids);
                    // presentes are invoices still in the database; faltan are those in the
                    // archive that must be reinserted.
                    var presentes = new HashSet<int>(Ids(leido.Tables[0]));
                    var faltan = new HashSet<int>(ids.Where(id => !presentes.Contains(id)));
                    // The marks key is derived from the SHA-256 of the exact archive bytes, tying
                    // the marks file to this archive.
                    byte[] contenido = File.ReadAllBytes(ruta);
                    string claveVerificacion;
                    using (var sha = SHA256.Create())
                        claveVerificacion = Formato + ".restauracion." + contexto +
                            BitConverter.ToString(sha.ComputeHash(contenido));
                    string rutaVerificacion = ruta + ".restauracion";
                    var marcas = LeerMarcas(rutaVerificacion, claveVerificacion);
                    // Rows already present must match the archive, except FechaModifico times
                    // recorded by an earlier restore, so restoring the same file again passes.
                    Comparar(Filtrar(cab, r => presentes.Contains((int)r["Id"])), leido.Tables[0], marcas);
                    Comparar(Filtrar(det, r => presentes.Contains((int)r["IdFacturaVenta"])), leido.Tables[1]);
                    foreach (DataRow f in cab.Rows)
                    {
                        int id = (int)f["Id"];
                        var arbol = Conjunto(Filtrar(cab, r => (int)r["Id"] == id), Filtrar(det, r => (int)r["IdFacturaVenta"] == id));
                        // Each invoice tree is checked on its own and must get true from
                        // SinReferencias; any invoice, present or missing, can stop the whole
                        // restore.
                        Exigir(RetencionBorradoresSql.SinReferencias(c, tx, arbol),
                            "Se encontró una referencia comercial o fiscal. No se restauró el lote.");
                        // No other invoice of the company may hold this draft number.
                        Exigir(c.ExecuteScalar<int>("SELECT COUNT(*) FROM dbo.FacturasVenta WHERE IdEmpresa=@Empresa" +
                            " AND Numero=@Numero AND Id<>@Id", new { Empresa = empresa,
                            Numero = (string)f["Numero"], Id = (int)f["Id"] }, tx, 5) == 0,
                            "Otra operación ocupa el número del borrador.");
                    }
                    // Detail Ids of missing invoices must be free, checked in chunks of 500,
                    // because KeepIdentity reuses them.
                    var num = det.Rows.Cast<DataRow>().Where(r => faltan.Contains((int)r["IdFacturaVenta"]))
                        .Select(r => (int)r["Id"]).ToArray();
                    for (int n = 0; n < num.Length; n += 500) Exigir(c.ExecuteScalar<int>(
                        "SELECT COUNT(*) FROM dbo.FacturasVentaDetalle WHERE Id IN @ids", new { ids = num.Skip(n).Take(500).ToArray() }, tx, 5) == 0,
                        "Un detalle del respaldo ya pertenece a otra operación.");
                    if (faltan.Count > 0)
                    {
                        // Uses the server clock so the marks and FechaModifico hold the same
                        // value.
                        DateTime hora = c.ExecuteScalar<DateTime>("SELECT GETDATE()", transaction: tx);
                        foreach (int id in faltan) marcas[id] = hora;
                        // Marks are saved before inserting, so a committed restore always has its
                        // marks on disk; if the transaction rolls back, those ids remain missing
                        // and receive a new mark next time.
                        GuardarMarcas(rutaVerificacion, claveVerificacion, marcas);
                        Insertar(c, tx, cab, faltan, hora);
                        Insertar(c, tx, det, faltan, hora);
                        // Rereads the whole batch and requires every inserted header to carry the
                        // restore time before committing; with nothing missing, the transaction
                        // commits without changes.
                        var actual = ConsultarLote(c, tx, ids);
                        Comparar(cab, actual.Tables[0], marcas);
                        Comparar(det, actual.Tables[1]);
                        Exigir(actual.Tables[0].Rows.Cast<DataRow>().Where(r => faltan.Contains((int)r["Id"]))
                            .All(r => (DateTime)r["FechaModifico"] == hora), "No se verificó la actividad de restauración.");
                    }
                    tx.Commit();
                }
            }
        }
    }
}
