/*
 * Reads the rows used to print one sales invoice, choosing on each call between a SQL text stored
 * as an assembly resource and the dbo.ConsultarFacturasVentaReporte stored procedure.
 * LeerParaImpresion and FillParaPdf first ask sys.sql_modules for the procedure's definition,
 * subject to a set of conditions. EsProcedimientoEstandar hashes that definition, and the resource
 * query runs only when the hash equals the stored constant. Otherwise, or when the server raises
 * error 229 or 230, the procedure runs instead. Both methods open the shared connection only if it
 * was closed, close it only in that case, and swap the adapter's SelectCommand only for the
 * duration of the read. The remaining members build the adapter, the connection and the single
 * procedure command lazily on first access.
 */
namespace FacturacionWindows.DataSetFacturaVentaTableAdapters
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlClient;
#pragma warning disable 1591

    /// <summary>
    /// Component that exposes a lazily built adapter, connection and procedure command. One
    /// instance shares its SqlDataAdapter across every read, and each read reassigns
    /// Adapter.SelectCommand, so reads on the same instance must run one at a time.
    /// </summary>
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.ComponentModel.ToolboxItem(true)]
    [global::System.ComponentModel.DataObjectAttribute(true)]
    [global::System.ComponentModel.DesignerAttribute("Microsoft.VSDesigner.DataSource.Design.TableAdapterDesigner, Microsoft.VSDesigner" +
        ", Version=10.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [global::System.ComponentModel.Design.HelpKeywordAttribute("vs.data.TableAdapter")]
    public class ConsultarFacturasVentaReporteTableAdapter : global::System.ComponentModel.Component
    {
        // Huella SHA-256 de la definición normalizada del procedimiento estándar.
        private const string HuellaProcedimientoEstandar = "46A19363155BE110655D3A9E94024914AEDA0AC74F2157F41B32CE56B7AA07C3";

        // Devuelve la definición del procedimiento solo si cabe en 32768 bytes, no está cifrado,
        // no usa EXECUTE AS, se creó y se ejecuta con ANSI_NULLS y QUOTED_IDENTIFIER activos y
        // el usuario tiene los permisos que necesita la consulta embebida.
        private const string ConsultarDefinicion = @"
SELECT CASE WHEN DATALENGTH(m.definition) <= 32768 THEN m.definition END
FROM sys.sql_modules m
WHERE m.object_id = OBJECT_ID(N'dbo.ConsultarFacturasVentaReporte', N'P')
  AND m.uses_ansi_nulls = 1 AND m.uses_quoted_identifier = 1
  AND SESSIONPROPERTY('ANSI_NULLS') = 1 AND SESSIONPROPERTY('QUOTED_IDENTIFIER') = 1
  AND m.execute_as_principal_id IS NULL
  AND NOT EXISTS (SELECT 1 FROM sys.crypt_properties cp WHERE cp.class = 1 AND cp.major_id = m.object_id)
  AND HAS_PERMS_BY_NAME(N'dbo.ConsultarFacturasVentaReporte', 'OBJECT', 'EXECUTE') = 1
  AND HAS_PERMS_BY_NAME(N'dbo.fn_Enumeradores', 'OBJECT', 'EXECUTE') = 1
  AND NOT EXISTS (
      SELECT 1 FROM (VALUES (N'dbo.FacturasVenta'), (N'dbo.FacturasVentaDetalle'), (N'dbo.Clientes'),
          (N'dbo.Ciudades'), (N'dbo.Productos'), (N'dbo.Servicios'), (N'dbo.ValoresXTabla'),
          (N'dbo.Empresas'), (N'dbo.ResolucionesFacturaVenta'), (N'dbo.Empleados'),
          (N'dbo.ParametrosSistema')) AS t(nombre)
      WHERE ISNULL(HAS_PERMS_BY_NAME(t.nombre, 'OBJECT', 'SELECT'), 0) <> 1)";
        /// <summary>
        /// Created on first use of Adapter, with the column mapping from InitAdapter. Only its
        /// SelectCommand is ever assigned here. The reading methods swap it and then restore the
        /// previous command, except Fill and GetData, which leave the procedure command in place.
        /// </summary>
        private System.Data.SqlClient.SqlDataAdapter _adapter;

        /// <summary>
        /// Created on first use of Connection from the application settings. LeerParaImpresion and
        /// FillParaPdf read its State to decide whether they own the open and the close.
        /// </summary>
        private System.Data.SqlClient.SqlConnection _connection;

        /// <summary>
        /// Null unless set through Transaction. The commands built inside LeerParaImpresion and
        /// FillParaPdf read this field directly, so a transaction set here must belong to the
        /// connection in use when they run.
        /// </summary>
        private System.Data.SqlClient.SqlTransaction _transaction;

        private System.Data.SqlClient.SqlCommand[] _commandCollection;

        /// <summary>
        /// Set to true by the constructor. When it is true, FillParaPdf and Fill clear the caller's
        /// table first. GetData and LeerParaImpresion always start from a new table, so they are
        /// not affected by it.
        /// </summary>
        private bool _clearBeforeFill;

        /// <summary>
        /// Lee la factura que se va a imprimir. Si la definición del procedimiento coincide con
        /// la huella del estándar se ejecuta la consulta embebida; en cualquier otro caso, o si
        /// falta un permiso, se ejecuta una copia del comando del procedimiento almacenado.
        /// </summary>
        public System.Data.DataTable LeerParaImpresion(DataSetFacturaVenta.ConsultarFacturasVentaReporteDataTable esquema, System.Nullable<int> id, System.Nullable<bool> copia)
        {
            // Only the schema argument is checked. A null id or copia is sent to the database as
            // DBNull, so the database code decides what a missing value means.
            if ((esquema == null))
            {
                throw new global::System.ArgumentNullException("esquema");
            }
            // Reading Connection creates it on first use. cerrarConexion records whether this call
            // opened it, so a connection the caller already opened, for example for a transaction,
            // is left open on return.
            System.Data.SqlClient.SqlConnection connection = this.Connection;
            bool cerrarConexion = (connection.State == System.Data.ConnectionState.Closed);
            if (cerrarConexion)
            {
                connection.Open();
            }
            try
            {
                try
                {
                    // The definition lookup returns no row when any condition in
                    // ConsultarDefinicion fails, and a NULL value when the text exceeds 32768
                    // bytes (about 16384 UTF-16 characters). ExecuteScalar gives null for no row,
                    // and the as cast turns DBNull into null. Both cases therefore reach
                    // EsProcedimientoEstandar as null and fall back to the procedure.
                    using (System.Data.SqlClient.SqlCommand consultarDefinicion = new System.Data.SqlClient.SqlCommand(ConsultarDefinicion, connection, this.Transaction))
                    {
                        // Giving every command the procedure command's timeout keeps the check,
                        // the resource query and the fallback under one setting.
                        consultarDefinicion.CommandTimeout = this.CommandCollection[0].CommandTimeout;
                        string definicion = (consultarDefinicion.ExecuteScalar() as string);
                        if (EsProcedimientoEstandar(definicion))
                        {
                            // ConsultaImpresion.Value loads the resource on first use. If the
                            // resource is missing, this throws InvalidOperationException. That
                            // exception is not a SqlException, so it reaches the caller instead of
                            // triggering the fallback.
                            using (System.Data.SqlClient.SqlCommand consultaImpresion = new System.Data.SqlClient.SqlCommand(ConsultaImpresion.Value, connection, this.Transaction))
                            {
                                consultaImpresion.CommandTimeout = this.CommandCollection[0].CommandTimeout;
                                // The parameters are added by name, with the same SQL types as the
                                // procedure's parameters, so the resource text sees the values
                                // only under @Id and @CopiaFactura. A null argument becomes
                                // DBNull; the parameter is never omitted.
                                consultaImpresion.Parameters.Add("@Id", System.Data.SqlDbType.Int).Value = ((object)(id) ?? global::System.DBNull.Value);
                                consultaImpresion.Parameters.Add("@CopiaFactura", System.Data.SqlDbType.Bit).Value = ((object)(copia) ?? global::System.DBNull.Value);
                                // Returning from inside the using disposes the command. LeerDatos
                                // has already restored the adapter's previous SelectCommand by
                                // then.
                                return LeerDatos(consultaImpresion, esquema);
                            }
                        }
                    }
                }
                catch (System.Data.SqlClient.SqlException ex) when (ex.Number == 229 || ex.Number == 230)
                {
                    // Permiso denegado: se sigue con el procedimiento almacenado.
                }
                // Reached when the hash did not match, when the definition came back null, or when
                // error 229 or 230 was raised anywhere in the block above, including during the
                // resource query itself. Any other SqlException, such as a timeout, propagates
                // without a retry.
                using (System.Data.SqlClient.SqlCommand clon = ((System.Data.SqlClient.SqlCommand)(this.CommandCollection[0].Clone())))
                {
                    // The clone's parameters are set by name, so the values left on
                    // CommandCollection[0] by Fill and GetData stay unchanged. The clone keeps
                    // that command's connection, transaction and timeout.
                    clon.Parameters["@Id"].Value = ((object)(id) ?? global::System.DBNull.Value);
                    clon.Parameters["@CopiaFactura"].Value = ((object)(copia) ?? global::System.DBNull.Value);
                    // The procedure's result goes through the same LeerDatos step as the resource
                    // query, so both paths return a table with every schema column present.
                    return LeerDatos(clon, esquema);
                }
            }
            finally
            {
                // Closes only a connection this call opened. The finally also runs when either
                // query throws.
                if (cerrarConexion)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Rellena la tabla tipada con la consulta embebida cuando el procedimiento coincide con
        /// la huella del estándar; en cualquier otro caso usa el Fill generado.
        /// </summary>
        public int FillParaPdf(DataSetFacturaVenta.ConsultarFacturasVentaReporteDataTable tabla, System.Nullable<int> id, System.Nullable<bool> copia)
        {
            // Unlike LeerParaImpresion, this fills the caller's typed table in place and returns
            // the row count from DbDataAdapter.Fill instead of a new table.
            if ((tabla == null))
            {
                throw new global::System.ArgumentNullException("tabla");
            }
            System.Data.SqlClient.SqlConnection connection = this.Connection;
            // Same ownership rule as LeerParaImpresion: the connection is closed at the end only
            // if it was opened here.
            bool cerrarConexion = (connection.State == System.Data.ConnectionState.Closed);
            if (cerrarConexion)
            {
                connection.Open();
            }
            try
            {
                try
                {
                    using (System.Data.SqlClient.SqlCommand consultarDefinicion = new System.Data.SqlClient.SqlCommand(ConsultarDefinicion, connection, this.Transaction))
                    {
                        consultarDefinicion.CommandTimeout = this.CommandCollection[0].CommandTimeout;
                        // Same null outcomes as in LeerParaImpresion: no row, or a definition that
                        // is too long, gives null and sends the call to Fill.
                        string definicion = (consultarDefinicion.ExecuteScalar() as string);
                        if (EsProcedimientoEstandar(definicion))
                        {
                            using (System.Data.SqlClient.SqlCommand consultaImpresion = new System.Data.SqlClient.SqlCommand(ConsultaImpresion.Value, connection, this.Transaction))
                            {
                                consultaImpresion.CommandTimeout = this.CommandCollection[0].CommandTimeout;
                                consultaImpresion.Parameters.Add("@Id", System.Data.SqlDbType.Int).Value = ((object)(id) ?? global::System.DBNull.Value);
                                consultaImpresion.Parameters.Add("@CopiaFactura", System.Data.SqlDbType.Bit).Value = ((object)(copia) ?? global::System.DBNull.Value);
                                // The previous SelectCommand is kept so the finally can put it
                                // back before the using disposes consultaImpresion. Without the
                                // restore, the adapter would be left holding a disposed command.
                                System.Data.SqlClient.SqlCommand anterior = this.Adapter.SelectCommand;
                                try
                                {
                                    this.Adapter.SelectCommand = consultaImpresion;
                                    if (this.ClearBeforeFill)
                                    {
                                        // Clearing happens only once the resource query has been
                                        // chosen. On the fallback path, Fill applies the same
                                        // ClearBeforeFill rule itself.
                                        tabla.Clear();
                                    }
                                    // The typed table is filled directly, with no LeerDatos step.
                                    // Schema columns the resource query does not return are not
                                    // added, and NumeroDocumentoIdentidadCliente is not copied
                                    // into NumIdentidadCliente. Result columns the table lacks are
                                    // added under the adapter's default MissingSchemaAction.
                                    return this.Adapter.Fill(tabla);
                                }
                                finally
                                {
                                    this.Adapter.SelectCommand = anterior;
                                }
                            }
                        }
                    }
                }
                catch (System.Data.SqlClient.SqlException ex) when (ex.Number == 229 || ex.Number == 230)
                {
                    // Permiso denegado: se sigue con el procedimiento almacenado.
                }
                // Fill points Adapter.SelectCommand at the procedure command and leaves it there.
                // Because the connection is already open at this point, the adapter does not close
                // it, and the outer finally makes that decision.
                return this.Fill(tabla, id, copia);
            }
            finally
            {
                // Closes only a connection this call opened, on success and on failure alike.
                if (cerrarConexion)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Ejecuta la consulta en una tabla nueva con el nombre y la configuración regional del
        /// esquema, añade las columnas del esquema que falten y, si no llegó NumIdentidadCliente,
        /// la rellena con NumeroDocumentoIdentidadCliente.
        /// </summary>
        private System.Data.DataTable LeerDatos(System.Data.SqlClient.SqlCommand consulta, System.Data.DataTable esquema)
        {
            // The result is a plain DataTable, not the typed class. It takes only the schema's
            // name, Locale and CaseSensitive, and the typed table passed in is never filled or
            // changed.
            System.Data.DataTable resultado = new System.Data.DataTable(esquema.TableName)
            {
                Locale = esquema.Locale,
                CaseSensitive = esquema.CaseSensitive,
            };
            // The given command is installed only for this Fill. The previous SelectCommand is
            // restored even if Fill throws, so the adapter is left as it was.
            System.Data.SqlClient.SqlCommand anterior = this.Adapter.SelectCommand;
            try
            {
                this.Adapter.SelectCommand = consulta;
                // The table has no columns beforehand, so Fill builds them from the result set.
                // Column names and types therefore come from the query, not from the schema.
                this.Adapter.Fill(resultado);
            }
            finally
            {
                this.Adapter.SelectCommand = anterior;
            }
            // This is checked before the schema columns are merged in. The merge below would add
            // NumIdentidadCliente and hide whether the query returned it.
            bool faltaNumIdentidadCliente = !resultado.Columns.Contains("NumIdentidadCliente");
            // Each schema column the query did not return is appended with the schema's name and
            // type and stays DBNull in every row. Query columns that are absent from the schema
            // are kept, and the appended ones follow them.
            foreach (System.Data.DataColumn columna in esquema.Columns)
            {
                if (!resultado.Columns.Contains(columna.ColumnName))
                {
                    resultado.Columns.Add(columna.ColumnName, columna.DataType);
                }
            }
            // The name indexer returns null when the column does not exist, and the null test
            // below covers that case.
            System.Data.DataColumn numDocumentoColumna = resultado.Columns["NumeroDocumentoIdentidadCliente"];
            // The copy runs only when the query lacked NumIdentidadCliente and returned
            // NumeroDocumentoIdentidadCliente as a string. For example, a row with
            // NumeroDocumentoIdentidadCliente '123' ends with both columns holding '123'. A DBNull
            // value is copied as DBNull.
            if (faltaNumIdentidadCliente && (numDocumentoColumna != null) && (numDocumentoColumna.DataType == typeof(string)))
            {
                foreach (System.Data.DataRow fila in resultado.Rows)
                {
                    fila["NumIdentidadCliente"] = fila[numDocumentoColumna];
                }
            }
            // The caller gets an untyped table whose columns are the query's columns plus any
            // missing schema columns.
            return resultado;
        }

        /// <summary>
        /// Normaliza los saltos de línea, quita las líneas de comentario iniciales y compara la
        /// huella SHA-256 del resto con la del procedimiento estándar.
        /// </summary>
        private static bool EsProcedimientoEstandar(string definicion)
        {
            // Null, empty or blank text, which is what the caller receives when the lookup fails,
            // counts as non-standard.
            if (string.IsNullOrWhiteSpace(definicion))
            {
                return false;
            }
            // Line endings are unified first, so the same procedure saved with CRLF, LF or CR
            // endings gives the same hash. Trim removes leading and trailing whitespace, so
            // trailing blank lines make no difference.
            string normalizada = definicion.Replace("\r\n", "\n").Replace('\r', '\n').Trim();
            // Removes whole leading '--' comment lines one at a time. For example, '--
            // edited\nCREATE PROCEDURE ...' is hashed as 'CREATE PROCEDURE ...'. Block comments,
            // and comments after the first line of code, stay in and change the hash.
            while (normalizada.StartsWith("--", System.StringComparison.Ordinal))
            {
                int fin = normalizada.IndexOf('\n');
                // A definition that is a single comment line with no newline has no code after it,
                // so it is treated as non-standard.
                if (fin < 0)
                {
                    return false;
                }
                normalizada = normalizada.Substring(fin + 1).TrimStart();
            }
            using (System.Security.Cryptography.SHA256 sha = System.Security.Cryptography.SHA256.Create())
            {
                // The UTF-8 bytes of the normalized text are hashed. BitConverter.ToString writes
                // uppercase hex pairs joined by dashes, so removing the dashes leaves 64 uppercase
                // characters in the same form as the constant, which the ordinal comparison
                // requires. Any change of spacing, letter case or content inside the body gives a
                // different hash and therefore the fallback path.
                string huella = BitConverter.ToString(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(normalizada))).Replace("-", "");
                return string.Equals(huella, HuellaProcedimientoEstandar, System.StringComparison.Ordinal);
            }
        }

        /// <summary>
        /// Reads the resource SQL text as UTF-8. It runs through the Lazy field ConsultaImpresion,
        /// which caches a thrown exception, so a missing resource makes every later access fail in
        /// the same process.
        /// </summary>
        private static string LeerConsultaImpresion()
        {
            // The resource name is the root namespace plus the folder path, which is the form
            // embedded files receive. A different name or build action leaves the stream null.
            using (System.IO.Stream flujo = typeof(ConsultarFacturasVentaReporteTableAdapter).Assembly.GetManifestResourceStream("FacturacionWindows." + "SQL.ConsultarFacturasVentaReporteImpresion.sql"))
            {
                if ((flujo == null))
                {
                    throw new System.InvalidOperationException("Falta el recurso de consulta para imprimir la factura.");
                }
                // The reader detects a leading byte order mark and consumes it instead of
                // returning it as part of the text.
                using (System.IO.StreamReader lector = new System.IO.StreamReader(flujo, System.Text.Encoding.UTF8))
                {
                    return lector.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Only sets ClearBeforeFill. The adapter, connection and commands are created on first
        /// access to their properties.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
        public ConsultarFacturasVentaReporteTableAdapter()
        {
            this.ClearBeforeFill = true;
        }

        /// <summary>
        /// First access runs InitAdapter, which creates the adapter with its column mapping but no
        /// commands. SelectCommand is assigned later by each read.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
        protected internal System.Data.SqlClient.SqlDataAdapter Adapter
        {
            get
            {
                if ((this._adapter == null))
                {
                    this.InitAdapter();
                }
                return this._adapter;
            }
        }

        /// <summary>
        /// The getter creates the connection on first read. The commands built inside
        /// LeerParaImpresion and FillParaPdf take the connection at call time, so they also follow
        /// a value set here.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
        internal System.Data.SqlClient.SqlConnection Connection
        {
            get
            {
                if ((this._connection == null))
                {
                    this.InitConnection();
                }
                return this._connection;
            }
            set
            {
                // The field is stored before the loops below. If CommandCollection is built during
                // the loop, InitCommandCollection reads Connection and picks up this value.
                this._connection = value;
                // Reading Adapter here builds the adapter if it does not exist yet. InitAdapter
                // creates no insert, delete or update commands, so these checks usually find null.
                if ((this.Adapter.InsertCommand != null))
                {
                    this.Adapter.InsertCommand.Connection = value;
                }
                if ((this.Adapter.DeleteCommand != null))
                {
                    this.Adapter.DeleteCommand.Connection = value;
                }
                if ((this.Adapter.UpdateCommand != null))
                {
                    this.Adapter.UpdateCommand.Connection = value;
                }
                // Every procedure command is moved to the new connection, so later calls to Fill
                // and GetData use it.
                for (int i = 0; (i < this.CommandCollection.Length); i = (i + 1))
                {
                    if ((this.CommandCollection[i] != null))
                    {
                        this.CommandCollection[i].Connection = value;
                    }
                }
            }
        }

        /// <summary>
        /// Stores the transaction and assigns it to every procedure command, and to the adapter's
        /// delete, insert and update commands when present. The commands built per call read the
        /// field directly each time.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
        internal System.Data.SqlClient.SqlTransaction Transaction
        {
            get
            {
                return this._transaction;
            }
            set
            {
                this._transaction = value;
                // Reading CommandCollection builds the procedure command first if needed, so that
                // command also receives the transaction.
                for (int i = 0; (i < this.CommandCollection.Length); i = (i + 1))
                {
                    this.CommandCollection[i].Transaction = this._transaction;
                }
                if (((this.Adapter != null) 
                            && (this.Adapter.DeleteCommand != null)))
                {
                    this.Adapter.DeleteCommand.Transaction = this._transaction;
                }
                if (((this.Adapter != null) 
                            && (this.Adapter.InsertCommand != null)))
                {
                    this.Adapter.InsertCommand.Transaction = this._transaction;
                }
                if (((this.Adapter != null) 
                            && (this.Adapter.UpdateCommand != null)))
                {
                    this.Adapter.UpdateCommand.Transaction = this._transaction;
                }
            }
        }

        /// <summary>
        /// Built on first read by InitCommandCollection, which also reads Connection and may create
        /// it.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
        protected System.Data.SqlClient.SqlCommand[] CommandCollection
        {
            get
            {
                if ((this._commandCollection == null))
                {
                    this.InitCommandCollection();
                }
                return this._commandCollection;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
        public bool ClearBeforeFill
        {
            get
            {
                return this._clearBeforeFill;
            }
            set
            {
                this._clearBeforeFill = value;
            }
        }

        /// <summary>
        /// Maps the source table 'Table', the default name the adapter gives the first result set,
        /// to ConsultarFacturasVentaReporte, and maps each source column to a column of the same
        /// name. No insert, update or delete commands are created here.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
        private void InitAdapter()
        {
            this._adapter = new System.Data.SqlClient.SqlDataAdapter();
            System.Data.Common.DataTableMapping tableMapping = new System.Data.Common.DataTableMapping();
            tableMapping.SourceTable = "Table";
            tableMapping.DataSetTable = "ConsultarFacturasVentaReporte";
            tableMapping.ColumnMappings.Add("Id", "Id");
            tableMapping.ColumnMappings.Add("IdEmpresa", "IdEmpresa");
            tableMapping.ColumnMappings.Add("NombreComercialEmpresa", "NombreComercialEmpresa");
            tableMapping.ColumnMappings.Add("RazonSocialEmpresa", "RazonSocialEmpresa");
            tableMapping.ColumnMappings.Add("CiudadEmpresa", "CiudadEmpresa");
            tableMapping.ColumnMappings.Add("TipoIdentidadEmpresa", "TipoIdentidadEmpresa");
            tableMapping.ColumnMappings.Add("NumIdentidadEmpresa", "NumIdentidadEmpresa");
            tableMapping.ColumnMappings.Add("Telefono", "Telefono");
            tableMapping.ColumnMappings.Add("Direccion", "Direccion");
            tableMapping.ColumnMappings.Add("IdProyecto", "IdProyecto");
            tableMapping.ColumnMappings.Add("Numero", "Numero");
            tableMapping.ColumnMappings.Add("IdResolucion", "IdResolucion");
            tableMapping.ColumnMappings.Add("Resolucion", "Resolucion");
            tableMapping.ColumnMappings.Add("Fecha", "Fecha");
            tableMapping.ColumnMappings.Add("IdFormaPago", "IdFormaPago");
            tableMapping.ColumnMappings.Add("FormaPago", "FormaPago");
            tableMapping.ColumnMappings.Add("FechaVencimiento", "FechaVencimiento");
            tableMapping.ColumnMappings.Add("IdCliente", "IdCliente");
            tableMapping.ColumnMappings.Add("TipoIdentidadCliente", "TipoIdentidadCliente");
            tableMapping.ColumnMappings.Add("NumIdentidadCliente", "NumIdentidadCliente");
            tableMapping.ColumnMappings.Add("NombreComercialCliente", "NombreComercialCliente");
            tableMapping.ColumnMappings.Add("RazonSocialCliente", "RazonSocialCliente");
            tableMapping.ColumnMappings.Add("DireccionCliente", "DireccionCliente");
            tableMapping.ColumnMappings.Add("TelefonoCliente", "TelefonoCliente");
            tableMapping.ColumnMappings.Add("CiudadCliente", "CiudadCliente");
            tableMapping.ColumnMappings.Add("TotalBruto", "TotalBruto");
            tableMapping.ColumnMappings.Add("TotalDescuento", "TotalDescuento");
            tableMapping.ColumnMappings.Add("TotalIva", "TotalIva");
            tableMapping.ColumnMappings.Add("ReteIva", "ReteIva");
            tableMapping.ColumnMappings.Add("ReteIca", "ReteIca");
            tableMapping.ColumnMappings.Add("ReteRenta", "ReteRenta");
            tableMapping.ColumnMappings.Add("Ajuste", "Ajuste");
            tableMapping.ColumnMappings.Add("TotalNeto", "TotalNeto");
            tableMapping.ColumnMappings.Add("Observaciones", "Observaciones");
            tableMapping.ColumnMappings.Add("Anulado", "Anulado");
            tableMapping.ColumnMappings.Add("IdEmpleadoElaboro", "IdEmpleadoElaboro");
            tableMapping.ColumnMappings.Add("EmpleadoElaboro", "EmpleadoElaboro");
            tableMapping.ColumnMappings.Add("IdUsuarioInserto", "IdUsuarioInserto");
            tableMapping.ColumnMappings.Add("FechaInserto", "FechaInserto");
            tableMapping.ColumnMappings.Add("IdUsuarioModifico", "IdUsuarioModifico");
            tableMapping.ColumnMappings.Add("FechaModifico", "FechaModifico");
            tableMapping.ColumnMappings.Add("IdDetalleFacturaVenta", "IdDetalleFacturaVenta");
            tableMapping.ColumnMappings.Add("IdFacturaVenta", "IdFacturaVenta");
            tableMapping.ColumnMappings.Add("IdProducto", "IdProducto");
            tableMapping.ColumnMappings.Add("IdTipoItem", "IdTipoItem");
            tableMapping.ColumnMappings.Add("IdServicio", "IdServicio");
            tableMapping.ColumnMappings.Add("CodigoProducto", "CodigoProducto");
            tableMapping.ColumnMappings.Add("Producto", "Producto");
            tableMapping.ColumnMappings.Add("IvaProducto", "IvaProducto");
            tableMapping.ColumnMappings.Add("Cantidad", "Cantidad");
            tableMapping.ColumnMappings.Add("ValorUnitario", "ValorUnitario");
            tableMapping.ColumnMappings.Add("ValorBruto", "ValorBruto");
            tableMapping.ColumnMappings.Add("PorDescuento", "PorDescuento");
            tableMapping.ColumnMappings.Add("ValorDescuento", "ValorDescuento");
            tableMapping.ColumnMappings.Add("PorIva", "PorIva");
            tableMapping.ColumnMappings.Add("ValorIva", "ValorIva");
            tableMapping.ColumnMappings.Add("ValorNeto", "ValorNeto");
            tableMapping.ColumnMappings.Add("TotalExcento", "TotalExcento");
            tableMapping.ColumnMappings.Add("TotalGravado5", "TotalGravado5");
            tableMapping.ColumnMappings.Add("TotalGravado16", "TotalGravado16");
            tableMapping.ColumnMappings.Add("TotalIva5", "TotalIva5");
            tableMapping.ColumnMappings.Add("TotalIva16", "TotalIva16");
            tableMapping.ColumnMappings.Add("DineroRecibido", "DineroRecibido");
            tableMapping.ColumnMappings.Add("DineroDevuelto", "DineroDevuelto");
            tableMapping.ColumnMappings.Add("MensajeFacturaVenta", "MensajeFacturaVenta");
            tableMapping.ColumnMappings.Add("Talla", "Talla");
            tableMapping.ColumnMappings.Add("ReferenciaProducto", "ReferenciaProducto");
            tableMapping.ColumnMappings.Add("SerieNumero", "SerieNumero");
            tableMapping.ColumnMappings.Add("Som", "Som");
            tableMapping.ColumnMappings.Add("TotalAPagar", "TotalAPagar");
            tableMapping.ColumnMappings.Add("ComisionBase", "ComisionBase");
            tableMapping.ColumnMappings.Add("ComisionIva", "ComisionIva");
            tableMapping.ColumnMappings.Add("ValorUnitarioSinIva", "ValorUnitarioSinIva");
            tableMapping.ColumnMappings.Add("ValorBrutoSinIva", "ValorBrutoSinIva");
            tableMapping.ColumnMappings.Add("CopiaFactura", "CopiaFactura");
            tableMapping.ColumnMappings.Add("TotalGravado19", "TotalGravado19");
            tableMapping.ColumnMappings.Add("TotalIva19", "TotalIva19");
            tableMapping.ColumnMappings.Add("IvaGeneralUsado", "IvaGeneralUsado");
            tableMapping.ColumnMappings.Add("Od_Esf", "Od_Esf");
            tableMapping.ColumnMappings.Add("Od_Cil", "Od_Cil");
            tableMapping.ColumnMappings.Add("Od_Eje", "Od_Eje");
            tableMapping.ColumnMappings.Add("Od_Add", "Od_Add");
            tableMapping.ColumnMappings.Add("Od_Dp", "Od_Dp");
            tableMapping.ColumnMappings.Add("Od_Alt", "Od_Alt");
            tableMapping.ColumnMappings.Add("Oi_Esf", "Oi_Esf");
            tableMapping.ColumnMappings.Add("Oi_Cil", "Oi_Cil");
            tableMapping.ColumnMappings.Add("Oi_Eje", "Oi_Eje");
            tableMapping.ColumnMappings.Add("Oi_Add", "Oi_Add");
            tableMapping.ColumnMappings.Add("Oi_Dp", "Oi_Dp");
            tableMapping.ColumnMappings.Add("Oi_Alt", "Oi_Alt");
            tableMapping.ColumnMappings.Add("ImpuestoBolsa", "ImpuestoBolsa");
            tableMapping.ColumnMappings.Add("TelCelular1EmpleadoElaboro", "TelCelular1EmpleadoElaboro");
            tableMapping.ColumnMappings.Add("NombresApellidosNombreComercialRazonSocial", "NombresApellidosNombreComercialRazonSocial");
            tableMapping.ColumnMappings.Add("NumeroDocumentoIdentidadCompleto", "NumeroDocumentoIdentidadCompleto");
            tableMapping.ColumnMappings.Add("PaginaWebCliente", "PaginaWebCliente");
            tableMapping.ColumnMappings.Add("NumDocumentoRequerido", "NumDocumentoRequerido");
            tableMapping.ColumnMappings.Add("TotalGravadoImpuestoConsumo8", "TotalGravadoImpuestoConsumo8");
            tableMapping.ColumnMappings.Add("TotalImpuestoConsumo8", "TotalImpuestoConsumo8");
            tableMapping.ColumnMappings.Add("expedition_date", "expedition_date");
            tableMapping.ColumnMappings.Add("TipoResolucion", "TipoResolucion");
            tableMapping.ColumnMappings.Add("DeptoCliente", "DeptoCliente");
            tableMapping.ColumnMappings.Add("issue_date", "issue_date");
            tableMapping.ColumnMappings.Add("PorImpuestoConsumo", "PorImpuestoConsumo");
            tableMapping.ColumnMappings.Add("ValorImpuestoConsumo", "ValorImpuestoConsumo");
            tableMapping.ColumnMappings.Add("ValorBrutoSinDescuentoSinIvaSinConsumo", "ValorBrutoSinDescuentoSinIvaSinConsumo");
            tableMapping.ColumnMappings.Add("uuid", "uuid");
            tableMapping.ColumnMappings.Add("QRBase64", "QRBase64");
            tableMapping.ColumnMappings.Add("EmailCliente", "EmailCliente");
            tableMapping.ColumnMappings.Add("NumeroDocumentoIdentidadCliente", "NumeroDocumentoIdentidadCliente");
            tableMapping.ColumnMappings.Add("Marca", "Marca");
            tableMapping.ColumnMappings.Add("TotalIBUA", "TotalIBUA");
            tableMapping.ColumnMappings.Add("TotalICUI", "TotalICUI");
            tableMapping.ColumnMappings.Add("TipoImpuesto", "TipoImpuesto");
            this._adapter.TableMappings.Add(tableMapping);
        }

        /// <summary>
        /// Takes the connection string from the application settings. The connection starts closed
        /// and is opened by the reading methods or by the adapter's Fill.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
        private void InitConnection()
        {
            this._connection = new System.Data.SqlClient.SqlConnection();
            this._connection.ConnectionString = global::FacturacionWindows.Properties.Settings.Default.LormeRaConnectionString;
        }

        /// <summary>
        /// Builds the single stored-procedure command. The order of the parameters matters, because
        /// Fill and GetData set values by index 1 and 2, while LeerParaImpresion sets them by name
        /// on a clone.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
        private void InitCommandCollection()
        {
            this._commandCollection = new System.Data.SqlClient.SqlCommand[1];
            this._commandCollection[0] = new System.Data.SqlClient.SqlCommand();
            this._commandCollection[0].Connection = this.Connection;
            this._commandCollection[0].CommandText = "dbo.ConsultarFacturasVentaReporte";
            this._commandCollection[0].CommandType = System.Data.CommandType.StoredProcedure;
            // The return value parameter takes index 0, which places @Id at index 1 and
            // @CopiaFactura at index 2.
            this._commandCollection[0].Parameters.Add(new System.Data.SqlClient.SqlParameter("@RETURN_VALUE", System.Data.SqlDbType.Int, 4, System.Data.ParameterDirection.ReturnValue, 10, 0, null, System.Data.DataRowVersion.Current, false, null, "", "", ""));
            this._commandCollection[0].Parameters.Add(new System.Data.SqlClient.SqlParameter("@Id", System.Data.SqlDbType.Int, 4, System.Data.ParameterDirection.Input, 10, 0, null, System.Data.DataRowVersion.Current, false, null, "", "", ""));
            this._commandCollection[0].Parameters.Add(new System.Data.SqlClient.SqlParameter("@CopiaFactura", System.Data.SqlDbType.Bit, 1, System.Data.ParameterDirection.Input, 1, 0, null, System.Data.DataRowVersion.Current, false, null, "", "", ""));
        }

        /// <summary>
        /// Points the adapter at the shared procedure command and leaves it there. The arguments
        /// stay in that command's parameters until the next call. The return value is the row count
        /// from DbDataAdapter.Fill, and with a closed connection the adapter opens and closes it
        /// itself.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
        [global::System.ComponentModel.Design.HelpKeywordAttribute("vs.data.TableAdapter")]
        [global::System.ComponentModel.DataObjectMethodAttribute(global::System.ComponentModel.DataObjectMethodType.Fill, true)]
        public virtual int Fill(DataSetFacturaVenta.ConsultarFacturasVentaReporteDataTable dataTable, System.Nullable<int> Id, System.Nullable<bool> CopiaFactura)
        {
            this.Adapter.SelectCommand = this.CommandCollection[0];
            // A null Id or CopiaFactura is sent to the procedure as DBNull.
            if ((Id.HasValue == true))
            {
                this.Adapter.SelectCommand.Parameters[1].Value = ((int)(Id.Value));
            }
            else
            {
                this.Adapter.SelectCommand.Parameters[1].Value = global::System.DBNull.Value;
            }
            if ((CopiaFactura.HasValue == true))
            {
                this.Adapter.SelectCommand.Parameters[2].Value = ((bool)(CopiaFactura.Value));
            }
            else
            {
                this.Adapter.SelectCommand.Parameters[2].Value = global::System.DBNull.Value;
            }
            // With ClearBeforeFill false, new rows are added to the existing ones. Rows whose
            // primary key matches, when the table defines one, are refreshed instead of added.
            if ((this.ClearBeforeFill == true))
            {
                dataTable.Clear();
            }
            int returnValue = this.Adapter.Fill(dataTable);
            return returnValue;
        }

        /// <summary>
        /// Handles parameters the same way as Fill, but fills a new typed table. ClearBeforeFill
        /// has no effect here, and the method returns the table instead of a count.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
        [global::System.ComponentModel.Design.HelpKeywordAttribute("vs.data.TableAdapter")]
        [global::System.ComponentModel.DataObjectMethodAttribute(global::System.ComponentModel.DataObjectMethodType.Select, true)]
        public virtual DataSetFacturaVenta.ConsultarFacturasVentaReporteDataTable GetData(System.Nullable<int> Id, System.Nullable<bool> CopiaFactura)
        {
            this.Adapter.SelectCommand = this.CommandCollection[0];
            if ((Id.HasValue == true))
            {
                this.Adapter.SelectCommand.Parameters[1].Value = ((int)(Id.Value));
            }
            else
            {
                this.Adapter.SelectCommand.Parameters[1].Value = global::System.DBNull.Value;
            }
            if ((CopiaFactura.HasValue == true))
            {
                this.Adapter.SelectCommand.Parameters[2].Value = ((bool)(CopiaFactura.Value));
            }
            else
            {
                this.Adapter.SelectCommand.Parameters[2].Value = global::System.DBNull.Value;
            }
            DataSetFacturaVenta.ConsultarFacturasVentaReporteDataTable dataTable = new DataSetFacturaVenta.ConsultarFacturasVentaReporteDataTable();
            this.Adapter.Fill(dataTable);
            return dataTable;
        }

        // Consulta embebida que se ejecuta cuando el procedimiento coincide con el estándar.
        private static readonly System.Lazy<string> ConsultaImpresion =
            new System.Lazy<string>(LeerConsultaImpresion);
    }
#pragma warning restore 1591
}
