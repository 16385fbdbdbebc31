/*
 * Finds sales invoice drafts of one company that are more than a month old, and copies each into a
 * DataSet before it may be deleted. Candidatos pages through candidate ids. Capturar takes a
 * per-company application lock inside a Serializable transaction and re-checks the draft under
 * UPDLOCK. It then copies the header and its lines, and rejects the draft if it has fiscal sending
 * data or any row refers to it. Eliminar later takes an exclusive lock on the invoice's family
 * resource, captures the draft again, and deletes it only if it still equals the earlier copy.
 * EmpresaParaCI and ProtegerFacturasCI let another flow hold shared locks on that same family
 * resource, which makes Eliminar fail while those locks are held.
 */
namespace FacturacionWindows.Services
{
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Dapper;

internal static class RetencionBorradoresSql
{
    /// <summary>
    /// MaxLineas caps the detail rows per draft and is checked in both Capturar and Eliminar.
    /// MaxBytes caps the summed data length of one draft per table (4 * 1024 * 1024 = 4,194,304
    /// bytes). Segundos is the timeout in seconds for every command here and the connect timeout in
    /// ProtegerFacturasCI.
    /// </summary>
    private const int MaxLineas = 512, MaxBytes = 4 * 1024 * 1024, Segundos = 5;
    /// <summary>
    /// These names are used both in SQL text and as the DataTable names inside the captured
    /// DataSet, so Eliminar and SinReferencias look tables up by them.
    /// </summary>
    private const string Cabecera = "FacturasVenta", Detalles = "FacturasVentaDetalle";
    /// <summary>
    /// SinEnvio requires each of these header columns to be null or an empty string. Any other
    /// value, including a non-string one, makes the draft ineligible.
    /// </summary>
    private static readonly string[] CamposFiscales = new[] { "Json", "JsonSoenac", "is_valid", "is_restored",
        "algorithm", "class", "number", "uuid", "issue_date", "expedition_date", "zip_key", "status_code",
        "status_description", "status_message", "mail_sending_message", "xml_name", "zip_name", "signature",
        "qr_code", "qr_data", "qr_link", "pdf_download_link", "xml_base64_bytes",
        "application_response_base64_bytes", "attached_document_base64_bytes", "pdf_base64_bytes", "zip_base64_bytes",
        "type_environment_id", "errors_messages_1", "errors_messages_2", "errors_messages_3", "QRBase64",
        "PDFBase64FE" };
    /// <summary>
    /// Must match the whole RespuestaSoenac text. Group 1 is the owning invoice Id and group 3 the
    /// origin Id, each 1 to 10 digits with no leading zero. Group 2 is the document number between
    /// parentheses. \z rejects a trailing line break. Ten digits can exceed int, and SinEnvio's
    /// TryParse then rejects the text.
    /// </summary>
    private static readonly Regex CierreCopia = new Regex("^" + Regex.Escape("F: copia descartada") +
        ": venta ya facturada por Id ([1-9][0-9]{0,9}) \\(([^()|\\r\\n]+)\\); origen Id ([1-9][0-9]{0,9})\\z",
        RegexOptions.CultureInvariant);

    private const string Antiguo = @"F.IdEmpresa=@Empresa AND F.IdResolucion=@Borrador
            AND EXISTS(SELECT 1 FROM dbo.ResolucionesFacturaVenta R WHERE R.Id=F.IdResolucion
                AND R.IdEmpresa=F.IdEmpresa AND R.Tipo=@Tipo AND R.Prefijo='BORR')
            AND F.Numero LIKE 'BORR[0-9]%' AND SUBSTRING(F.Numero,5,50) NOT LIKE '%[^0-9]%'
            AND F.Fecha<DATEADD(month,-1,GETDATE()) AND F.FechaInserto<DATEADD(month,-1,GETDATE())
            AND (F.FechaModifico IS NULL OR F.FechaModifico<DATEADD(month,-1,GETDATE()))
            AND F.NumeroReservado IS NULL AND ISNULL(F.EstadoNumeroReservado,'') IN('','F')
            AND F.IdFacturaVentaOrigen IS NULL AND F.IdFacturaApartado IS NULL
            AND ISNULL(F.DineroRecibido,0)=0 AND ISNULL(F.DineroDevuelto,0)=0";
    /// <summary>
    /// Builds the Dapper parameter object shared by both filters. Borrador and Tipo are the fixed
    /// values compared with IdResolucion and R.Tipo. Capturar passes only empresa and id, so
    /// Despues and Limite keep their defaults there.
    /// </summary>
    private static object Parametros(int empresa, int id = 0, int despues = 0, int limite = 1)
    { return new { Empresa = empresa, Id = id, Despues = despues, Limite = limite,
        Borrador = 10104, Tipo = 8 }; }

    /// <summary>
    /// Keyset paging: returns at most limite ids greater than despues, in ascending order, so the
    /// caller passes the last id returned to get the next page. Example: despues 0 and limite 100
    /// return ids up to some X; the next call uses despues X.
    /// </summary>
    internal static List<int> Candidatos(SqlConnection c, SqlTransaction tx, int empresa, int despues, int limite)
    {
        if (empresa <= 0 || despues < 0 || limite < 1 || limite > 256) throw new ArgumentOutOfRangeException();
        // Without a transaction, READPAST skips rows locked by others, so a draft being edited is
        // simply left out of this page. Inside a transaction the read waits for locks, up to the
        // timeout. READCOMMITTEDLOCK forces locking reads even under row versioning.
        string pista = tx == null ? "WITH(READPAST,READCOMMITTEDLOCK)" : "WITH(READCOMMITTEDLOCK)";
        // A draft qualifies only when all of the following hold. Its BORR-prefixed resolution
        // belongs to the same company. Its number is BORR followed only by digits. Every date is
        // older than one month. It has no reserved number and its reserve state is empty or 'F'.
        // No origin or layaway invoice is linked. No money was received or returned. Capturar
        // repeats this exact filter, so both copies must change together.
        return c.Query<int>("SELECT TOP(@Limite) F.Id FROM dbo.FacturasVenta F " + pista + @" WHERE F.Id>@Despues AND F.IdEmpresa=@Empresa AND F.IdResolucion=@Borrador
            AND EXISTS(SELECT 1 FROM dbo.ResolucionesFacturaVenta R WHERE R.Id=F.IdResolucion
                AND R.IdEmpresa=F.IdEmpresa AND R.Tipo=@Tipo AND R.Prefijo='BORR')
            AND F.Numero LIKE 'BORR[0-9]%' AND SUBSTRING(F.Numero,5,50) NOT LIKE '%[^0-9]%'
            AND F.Fecha<DATEADD(month,-1,GETDATE()) AND F.FechaInserto<DATEADD(month,-1,GETDATE())
            AND (F.FechaModifico IS NULL OR F.FechaModifico<DATEADD(month,-1,GETDATE()))
            AND F.NumeroReservado IS NULL AND ISNULL(F.EstadoNumeroReservado,'') IN('','F')
            AND F.IdFacturaVentaOrigen IS NULL AND F.IdFacturaApartado IS NULL
            AND ISNULL(F.DineroRecibido,0)=0 AND ISNULL(F.DineroDevuelto,0)=0 ORDER BY F.Id",
            Parametros(empresa, 0, despues, limite), tx, commandTimeout: Segundos).ToList(); }

    /// <summary>
    /// Requires a Serializable transaction on this same connection. Takes a transaction-owned
    /// exclusive application lock per company with zero wait, so a second transaction gets false at
    /// once instead of blocking. sp_getapplock returns a value of 0 or more when granted, and the
    /// lock lasts until commit or rollback.
    /// </summary>
    internal static bool TomarCandado(SqlConnection c, SqlTransaction tx, int empresa)
    {
        if (empresa <= 0 || tx == null || tx.Connection != c || tx.IsolationLevel != IsolationLevel.Serializable)
            throw new InvalidOperationException("Se requiere una transacción serializable de la empresa.");
        return c.ExecuteScalar<int>(@"DECLARE @r int; EXEC @r=sp_getapplock @Resource=@Recurso,
                @LockMode='Exclusive', @LockOwner='Transaction', @LockTimeout=0; SELECT @r",
                new { Recurso = "BradavelRetencionBorradores_" + empresa.ToString(CultureInfo.InvariantCulture) }, tx, Segundos) >= 0;
    }

    /// <summary>
    /// A positive session value wins, then a positive profile value; a null value compares false
    /// and falls through. Only usuario 1 reaches the database, and an inactive user yields no row,
    /// hence null. With no ids, the result is the sole company if exactly one exists. Otherwise
    /// every distinct id must be found and all must share one company. Example: {5, 5, 9, -1} gives
    /// Cantidad 2.
    /// </summary>
    internal static int? EmpresaParaCI(string cadena, int? sesion, int? perfil, int? usuario, IEnumerable<int> facturas)
    {
        if (sesion > 0) return sesion;
        if (perfil > 0) return perfil;
        if (usuario != 1) return null;
        int[] ids = facturas.Where(id => id > 0).Distinct().ToArray();
        using (var c = new SqlConnection(cadena))
        {
            c.Open();
            return c.ExecuteScalar<int?>(@"IF EXISTS(SELECT 1 FROM dbo.Usuarios WHERE Id=@Usuario AND Activo=1)
                    BEGIN
                        IF @Cantidad=0 SELECT CASE WHEN COUNT(*)=1 THEN MIN(Id) END FROM dbo.Empresas;
                        ELSE SELECT CASE WHEN COUNT(*)=@Cantidad AND MIN(F.IdEmpresa)=MAX(F.IdEmpresa) THEN MIN(F.IdEmpresa) END
                            FROM dbo.FacturasVenta F JOIN dbo.Empresas E ON E.Id=F.IdEmpresa WHERE F.Id IN @Ids;
                    END", new { Usuario = usuario, Cantidad = ids.Length, Ids = ids }, commandTimeout: Segundos);
        }
    }

    /// <summary>
    /// Returns an open connection that holds session-owned shared locks on each invoice's family
    /// resource, or null when there are no positive ids. The caller must keep it for the whole
    /// operation and dispose it to release the locks. Pooling is off so that disposing really ends
    /// the session. Ids are locked in ascending order, and each lock waits up to 1500 ms.
    /// </summary>
    internal static IDisposable ProtegerFacturasCI(string cadena, int empresa, IEnumerable<int> facturas)
    {
        int[] ids = facturas.Where(id => id > 0).Distinct().OrderBy(id => id).ToArray();
        if (ids.Length == 0) return null;
        if (empresa <= 0 || ids.Length > 5) throw new InvalidOperationException("No se identificaron las facturas del comprobante.");
        var conexion = new SqlConnection(new SqlConnectionStringBuilder(cadena) { Pooling = false, ConnectTimeout = Segundos }.ConnectionString);
        try
        {
            conexion.Open();
            foreach (int id in ids)
            {
                int r = conexion.ExecuteScalar<int>(@"DECLARE @r int; EXEC @r=sp_getapplock @Resource=@Recurso,
                        @LockMode='Shared',@LockOwner='Session',@LockTimeout=1500;
                        SELECT CASE WHEN @r>=0 AND EXISTS(SELECT 1 FROM dbo.FacturasVenta WHERE Id=@Id AND IdEmpresa=@Empresa)
                            THEN 1 ELSE 0 END", new { Id = id, Empresa = empresa, Recurso = Familia(id) }, commandTimeout: Segundos);
                // Also fails when the invoice no longer exists or belongs to another company. The
                // catch disposes the connection, which drops any locks already taken.
                if (r != 1) throw new InvalidOperationException("Una factura del comprobante cambió o está en revisión. Actualice la selección.");
            }
            return conexion;
        }
        catch { conexion.Dispose(); throw; }
    }

    /// <summary>
    /// ProtegerFacturasCI takes this resource in shared mode and Eliminar in exclusive mode with
    /// zero wait, so the two exclude each other per invoice id.
    /// </summary>
    private static string Familia(int id)
    { return "BradavelRecuperacionFamilia_" + id.ToString(CultureInfo.InvariantCulture); }

    /// <summary>
    /// True only when no enabled INSERT or DELETE trigger exists on either table. The VIEW
    /// DEFINITION check is needed because catalog views show only metadata the caller may see;
    /// without the permission the answer is false.
    /// </summary>
    private static bool SinTriggers(SqlConnection c, SqlTransaction tx)
    {
        return c.ExecuteScalar<int>(@"SELECT CASE WHEN HAS_PERMS_BY_NAME(DB_NAME(),'DATABASE','VIEW DEFINITION')=1
                AND NOT EXISTS (SELECT 1 FROM sys.triggers T JOIN sys.trigger_events E ON E.object_id=T.object_id
                    WHERE T.parent_id IN (OBJECT_ID('dbo.FacturasVenta'),OBJECT_ID('dbo.FacturasVentaDetalle'))
                        AND T.is_disabled=0 AND E.type_desc IN ('INSERT','DELETE')) THEN 1 ELSE 0 END",
                null, tx, commandTimeout: Segundos) == 1;
    }

    /// <summary>
    /// Brackets a name and doubles any closing bracket, so a]b becomes [a]]b].
    /// </summary>
    private static string Identificador(string nombre) { return "[" + nombre.Replace("]", "]]") + "]"; }

    /// <summary>
    /// Reads the column list at run time, so new columns are counted too. It sums DATALENGTH over
    /// every column of every row whose clave equals id, with nulls counting 0. An unknown table has
    /// no columns and returns false.
    /// </summary>
    private static bool CabeEnRespaldo(SqlConnection c, SqlTransaction tx, string tabla, string clave, int id)
    {
        List<string> columnas = c.Query<string>(@"SELECT name FROM sys.columns WHERE object_id=OBJECT_ID(@Tabla) ORDER BY column_id",
            new { Tabla = "dbo." + tabla }, tx, commandTimeout: Segundos).ToList();
        if (columnas.Count == 0) return false;
        string bytes = string.Join("+", columnas.Select(n => "ISNULL(CONVERT(bigint,DATALENGTH(" + Identificador(n) + ")),0)"));
        return c.ExecuteScalar<long>("SELECT ISNULL(SUM(" + bytes + "),0) FROM dbo." + tabla + " WHERE " + clave + "=@Id",
            new { Id = id }, tx, commandTimeout: Segundos) <= MaxBytes;
    }

    /// <summary>
    /// The rows stay update-locked until the transaction ends. AddWithKey loads the primary key so
    /// that Igual can use Rows.Find. Anything other than a single Id key throws.
    /// </summary>
    private static void CapturarTabla(SqlConnection c, SqlTransaction tx, DataSet lote, string tabla, string clave, int id)
    {
        using (var cmd = new SqlCommand("SELECT * FROM dbo." + tabla + " WITH(UPDLOCK) WHERE " + clave + "=@Id ORDER BY Id", c, tx))
        using (var ad = new SqlDataAdapter(cmd))
        {
            cmd.CommandTimeout = Segundos;
            cmd.Parameters.Add("@Id", SqlDbType.Int).Value = id;
            ad.MissingSchemaAction = MissingSchemaAction.AddWithKey;
            ad.Fill(lote, tabla);
            DataTable dt = lote.Tables[tabla];
            if (dt.PrimaryKey.Length != 1 || dt.PrimaryKey[0].ColumnName != "Id")
                throw new InvalidOperationException("No se pudo verificar la clave primaria del archivo de borradores.");
        }
    }

    /// <summary>
    /// A null RespuestaSoenac or EstadoNumeroReservado becomes "" through Convert.ToString. An
    /// empty state requires an empty response. An 'F' state requires a response that matches
    /// CierreCopia and names an owner other than this draft. The database must then confirm that
    /// owner's company, number, validity and root. Any other state returns false.
    /// </summary>
    private static bool SinEnvio(SqlConnection c, SqlTransaction tx, DataRow fila)
    {
        // Fails on a non-null value that is not a string, or on a non-empty string; only null or
        // "" passes.
        foreach (string n in CamposFiscales) if (!fila.IsNull(n) && !(fila[n] is string) || fila.IsNull(n) == false && fila[n] is string && ((string)fila[n]).Length != 0) return false;
        string r = Convert.ToString(fila["RespuestaSoenac"]);
        string estado = Convert.ToString(fila["EstadoNumeroReservado"]).Trim();
        if (estado.Length == 0) return r.Length == 0;
        if (estado != "F") return false;
        var cierre = CierreCopia.Match(r);
        int dueno, origen;
        // Example: "F: copia descartada: venta ya facturada por Id 120 (FE45); origen Id 98" gives
        // dueno 120, document FE45 and origen 98. It is rejected when this draft's own Id is 120.
        if (!cierre.Success || !int.TryParse(cierre.Groups[1].Value, out dueno) || !int.TryParse(cierre.Groups[3].Value, out origen)
            || dueno == (int)fila["Id"]) return false;
        // Sólo confirma la misma causa de la reserva abandonada: una venta válida de entrada,
        // igual empresa y raíz.
        return c.ExecuteScalar<int>(@"SELECT COUNT(*) FROM dbo.FacturasVenta V JOIN dbo.ResolucionesFacturaVenta R ON R.Id=V.IdResolucion
                WHERE V.Id=@Dueno AND V.IdEmpresa=@Empresa AND R.IdEmpresa=@Empresa AND R.Tipo IN (4,7)
                    AND V.Numero=@Documento AND V.Anulado=0 AND V.is_valid=1 AND V.status_code='00'
                    AND LEN(V.uuid)>0 AND ISNULL(V.IdFacturaVentaOrigen,V.Id)=@Raiz",
                new { Dueno = dueno, Empresa = (int)fila["IdEmpresa"], Documento = cierre.Groups[2].Value, Raiz = origen }, tx,
                commandTimeout: Segundos) == 1;
    }

    /// <summary>
    /// Takes the company lock again inside the same transaction and checks for triggers. It then
    /// tests a fixed list of tables that refer to the header, its lines or its number. Finally it
    /// tests every foreign key that points at either table. It returns false at the first reference
    /// found.
    /// </summary>
    internal static bool SinReferencias(SqlConnection c, SqlTransaction tx, DataSet lote)
    {
        DataRow r = lote.Tables[Cabecera].Rows[0];
        int empresa = (int)r["IdEmpresa"];
        if (!TomarCandado(c, tx, empresa) || !SinTriggers(c, tx)) return false;
        int id = (int)r["Id"];
        // Dapper expands IN @Lineas into one parameter per id. An empty array matches no rows.
        int[] lineas = lote.Tables[Detalles].Rows.Cast<DataRow>().Select(x => (int)x["Id"]).ToArray();
        var p = new { Id = id, Numero = (string)r["Numero"], Lineas = lineas };
        int directo = c.ExecuteScalar<int>(@"SELECT CASE WHEN
                EXISTS(SELECT 1 FROM dbo.CI WHERE IdFactura=@Id OR IdFacturaApartado=@Id)
                OR EXISTS(SELECT 1 FROM dbo.CIDetalle WHERE IdFactura=@Id)
                OR EXISTS(SELECT 1 FROM dbo.NotasCredito WHERE IdFactura=@Id)
                OR EXISTS(SELECT 1 FROM dbo.NotasCreditoDetalle WHERE IdFacturasVentaDetalle IN @Lineas)
                OR EXISTS(SELECT 1 FROM dbo.NotasDebito WHERE IdFactura=@Id)
                OR EXISTS(SELECT 1 FROM dbo.Vales WHERE IdFacturaVentaUsado=@Id OR IdFacturaVentaGenerado=@Id)
                OR EXISTS(SELECT 1 FROM dbo.FacturasVenta WHERE IdFacturaApartado=@Id OR IdFacturaVentaOrigen=@Id)
                OR EXISTS(SELECT 1 FROM dbo.__BradavelNumerosLibres WHERE IdFacturaVentaUso=@Id OR IdFacturaVentaOrigen=@Id OR IdRaizUltimoRechazo=@Id)
                OR EXISTS(SELECT 1 FROM dbo.Kardex WHERE Factura=@Numero)
                THEN 1 ELSE 0 END", p, tx, commandTimeout: Segundos);
        if (directo != 0) return false;
        IEnumerable<Referencia> referencias = c.Query<Referencia>(@"SELECT S.name Esquema,T.name Tabla,C.name Columna,R.name Destino,K.name Clave
                FROM sys.foreign_key_columns FK JOIN sys.tables T ON T.object_id=FK.parent_object_id
                JOIN sys.schemas S ON S.schema_id=T.schema_id JOIN sys.columns C ON C.object_id=T.object_id AND C.column_id=FK.parent_column_id
                JOIN sys.tables R ON R.object_id=FK.referenced_object_id
                JOIN sys.columns K ON K.object_id=R.object_id AND K.column_id=FK.referenced_column_id
                WHERE R.object_id IN (OBJECT_ID('dbo.FacturasVenta'),OBJECT_ID('dbo.FacturasVentaDetalle'))", null, tx,
                commandTimeout: Segundos);
        // A foreign key to any column other than Id returns false, because it can't be tested with
        // these parameters. The lines-to-header key is skipped, since those lines are deleted with
        // the header. Header references compare with @Id and line references with @Lineas.
        foreach (Referencia x in referencias)
        {
            if (x.Clave != "Id") return false;
            if (x.Esquema == "dbo" && x.Tabla == Detalles && x.Columna == "IdFacturaVenta" && x.Destino == Cabecera) continue;
            string sql = "SELECT CASE WHEN EXISTS(SELECT 1 FROM " + Identificador(x.Esquema) + "." + Identificador(x.Tabla) +
                " WHERE " + Identificador(x.Columna) + (x.Destino == Cabecera ? "=@Id" : " IN @Lineas") + ") THEN 1 ELSE 0 END";
            if (c.ExecuteScalar<int>(sql, p, tx, Segundos) != 0) return false;
        }
        return true;
    }

    /// <summary>
    /// Returns null rather than throwing when the draft isn't eligible. Checks run from the
    /// cheapest to the costliest. The fiscal check runs on the header before the lines are read.
    /// </summary>
    internal static DataSet Capturar(SqlConnection c, SqlTransaction tx, int empresa, int id)
    {
        if (id <= 0 || !TomarCandado(c, tx, empresa)) return null;
        int actual = c.ExecuteScalar<int>(@"SELECT COUNT(*) FROM dbo.FacturasVenta F WITH(UPDLOCK) WHERE F.Id=@Id AND F.IdEmpresa=@Empresa AND F.IdResolucion=@Borrador
            AND EXISTS(SELECT 1 FROM dbo.ResolucionesFacturaVenta R WHERE R.Id=F.IdResolucion
                AND R.IdEmpresa=F.IdEmpresa AND R.Tipo=@Tipo AND R.Prefijo='BORR')
            AND F.Numero LIKE 'BORR[0-9]%' AND SUBSTRING(F.Numero,5,50) NOT LIKE '%[^0-9]%'
            AND F.Fecha<DATEADD(month,-1,GETDATE()) AND F.FechaInserto<DATEADD(month,-1,GETDATE())
            AND (F.FechaModifico IS NULL OR F.FechaModifico<DATEADD(month,-1,GETDATE()))
            AND F.NumeroReservado IS NULL AND ISNULL(F.EstadoNumeroReservado,'') IN('','F')
            AND F.IdFacturaVentaOrigen IS NULL AND F.IdFacturaApartado IS NULL
            AND ISNULL(F.DineroRecibido,0)=0 AND ISNULL(F.DineroDevuelto,0)=0",
            Parametros(empresa, id), tx, commandTimeout: Segundos);
        if (actual != 1) return null;
        // Returns 1 only with at most MaxLineas lines, none with a null FechaInserto and none
        // inserted, modified or dated within the last month. A null FechaModifico or
        // FechaProductoServicio doesn't count. Example: three lines, one modified ten days ago,
        // give 0 and null.
        int lineas = c.ExecuteScalar<int>(@"SELECT CASE WHEN COUNT_BIG(*)<=@Max AND COUNT_BIG(CASE WHEN
                FechaInserto IS NULL OR FechaInserto>=DATEADD(month,-1,GETDATE()) OR FechaModifico>=DATEADD(month,-1,GETDATE())
                OR FechaProductoServicio>=DATEADD(month,-1,GETDATE()) THEN 1 END)=0 THEN 1 ELSE 0 END
                FROM dbo.FacturasVentaDetalle WITH(UPDLOCK) WHERE IdFacturaVenta=@Id", new { Max = MaxLineas, Id = id }, tx, Segundos);
        if (lineas != 1 || !CabeEnRespaldo(c, tx, Cabecera, "Id", id) || !CabeEnRespaldo(c, tx, Detalles, "IdFacturaVenta", id)) return null;
        // An invariant locale and case-sensitive comparison keep the copy's behaviour independent
        // of the machine's culture.
        var lote = new DataSet("Borrador") { Locale = CultureInfo.InvariantCulture, CaseSensitive = true };
        CapturarTabla(c, tx, lote, Cabecera, "Id", id);
        if (!SinEnvio(c, tx, lote.Tables[Cabecera].Rows[0])) return null;
        CapturarTabla(c, tx, lote, Detalles, "IdFacturaVenta", id);
        return SinReferencias(c, tx, lote) ? lote : null;
    }

    /// <summary>
    /// Requires matching column count, names, types and ordinals, the same row count, and for each
    /// copied row a current row with the same Id and equal values. StructuralEqualityComparer
    /// compares the value arrays element by element, so byte arrays are compared by content.
    /// </summary>
    private static bool Igual(DataTable copia, DataTable actual)
    {
        if (copia == null || copia.Columns.Count != actual.Columns.Count || copia.Rows.Count != actual.Rows.Count) return false;
        foreach (DataColumn col in actual.Columns)
        {
            DataColumn s = copia.Columns[col.ColumnName];
            if (s == null || s.DataType != col.DataType || s.Ordinal != col.Ordinal) return false;
        }
        foreach (DataRow r in copia.Rows)
        {
            DataRow a = actual.Rows.Find(r["Id"]);
            if (a == null || !StructuralComparisons.StructuralEqualityComparer.Equals(r.ItemArray, a.ItemArray)) return false;
        }
        return true;
    }

    /// <summary>
    /// Expects a copy made earlier by Capturar. Every failure throws, so the caller can roll back.
    /// The family lock fails at once while ProtegerFacturasCI holds it. Capturar is run again under
    /// the company lock, and the draft is deleted only if the current rows still equal the copy.
    /// </summary>
    internal static void Eliminar(SqlConnection c, SqlTransaction tx, int empresa, DataSet lote)
    {
        if (lote == null || lote.Tables.Count != 2 || lote.Tables[Cabecera] == null || lote.Tables[Cabecera].Rows.Count != 1 ||
            lote.Tables[Detalles] == null || lote.Tables[Detalles].Rows.Count > MaxLineas)
            throw new InvalidOperationException("El respaldo no contiene un solo borrador comprobable.");
        DataRow cabecera = lote.Tables[Cabecera].Rows[0];
        int id = (int)cabecera["Id"];
        if (c.ExecuteScalar<int>(@"DECLARE @r int; EXEC @r=sp_getapplock @Resource=@Recurso,
                @LockMode='Exclusive',@LockOwner='Transaction',@LockTimeout=0; SELECT @r",
                new { Recurso = Familia(id) }, tx, Segundos) < 0)
            throw new InvalidOperationException("Otra caja está trabajando con este borrador.");
        DataSet actual = Capturar(c, tx, empresa, id);
        // Also rejects a copy that belongs to a company other than the one requested.
        if (actual == null || (int)cabecera["IdEmpresa"] != empresa ||
            !Igual(lote.Tables[Cabecera], actual.Tables[Cabecera]) ||
            !Igual(lote.Tables[Detalles], actual.Tables[Detalles]))
            throw new InvalidOperationException("El borrador o sus relaciones cambiaron desde la copia.");
        // Lines are deleted before the header because they refer to it through IdFacturaVenta.
        // Each deletion's row count must match the copy exactly.
        int[] lineas = lote.Tables[Detalles].Rows.Cast<DataRow>().Select(x => (int)x["Id"]).ToArray();
        var p = new { Id = id, Lineas = lineas, Empresa = empresa, Borrador = 10104 };
        int borradosLineas = c.ExecuteScalar<int>(@"DELETE dbo.FacturasVentaDetalle WHERE IdFacturaVenta=@Id AND Id IN @Lineas;
                SELECT @@ROWCOUNT;", p, tx, commandTimeout: Segundos);
        if (borradosLineas != lineas.Length) throw new InvalidOperationException("La cantidad retirada difiere del respaldo.");
        int borradosCabecera = c.ExecuteScalar<int>(@"DELETE dbo.FacturasVenta WHERE Id=@Id AND IdEmpresa=@Empresa AND IdResolucion=@Borrador;
                SELECT @@ROWCOUNT;", p, tx, commandTimeout: Segundos);
        if (borradosCabecera != 1) throw new InvalidOperationException("La cantidad retirada difiere del respaldo.");
    }

    /// <summary>
    /// One foreign key column: the referencing schema, table and column, plus the referenced table
    /// and column.
    /// </summary>
    private sealed class Referencia { public string Esquema { get; set; } public string Tabla { get; set; } public string Columna { get; set; } public string Destino { get; set; } public string Clave { get; set; } }
}
}
