/*
 * Runs SQL Server stored procedures and ad hoc SQL for the billing application over one lazily
 * created SqlConnection per instance, using a connection string that is shared process-wide and
 * set once through InicializarConexion. Callers set SpName, add parameters through ObjComando, and
 * then call an Insertar, Modificar, Eliminar or Consultar method. Results come back through
 * IdGenerado, FilasAfectadas, DT or a returned DataSet. Sale-related writes first lock and check
 * their parent invoice rows, SPs accepted by PersistenciaFiscal take a separate diagnosed path,
 * and listed writes can go through the retry helper. A transaction opened with iniciarTransaccion
 * stays on the instance until confirmarTransaccion or deshacerTransaccion ends it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using FacturacionWindows.Config;
using FacturacionWindows.Utilidades;

namespace Datos
{
    /// <summary>
    /// Gestor centralizado de conexión a la base de datos.
    ///
    /// - La cadena de conexión activa se fija con InicializarConexion(), normalmente al
    ///   terminar el login, a partir del servidor y la base de datos confirmados por el usuario.
    /// - Si no se ha inicializado, cualquier operación falla explícitamente en EstablecerConexion().
    /// - ServidorActivo / BaseDatosActiva exponen los valores de la sesión actual.
    /// </summary>
    public sealed class Conexion
    {
        /// <summary>
        /// Created on the first EstablecerConexion call and then reused.
        /// InsertarComandoSPEnTransaccion replaces it for one call only. confirmarTransaccion and
        /// deshacerTransaccion set it to null, so the next call builds a new one.
        /// </summary>
        private SqlConnection miConexion;
        /// <summary>
        /// A non-null value means SQL runs inside a transaction. When consularConTransaccion is
        /// true, the transaction is treated as borrowed: the write methods neither roll it back nor
        /// close its connection.
        /// </summary>
        private SqlTransaction miTransaccion;
        /// <summary>
        /// Callers fill parameters on this command through ObjComando. Every execute method except
        /// InsertarComando and ConsultarComando replaces it with a new, empty SqlCommand in its
        /// finally block, so parameters must be added again before each call.
        /// </summary>
        private SqlCommand miComando = new SqlCommand();
        private string _spName;
        /// <summary>
        /// The connection string as it was built at login, kept so EstablecerConexion can switch
        /// back from the low-priority variant.
        /// </summary>
        private string _cadenaBase;
        /// <summary>
        /// True while miConexion.ConnectionString holds the PrioridadInterbloqueo variant rather
        /// than _cadenaBase. AplicarPrioridadAlAbrir reads it on every open.
        /// </summary>
        private bool _conexionDeFondo;
        /// <summary>
        /// Starts true and is set to true again by iniciarTransaccion. When it is false, each write
        /// method opens its own Snapshot transaction and commits it. When it is true with no
        /// transaction open, writes run with no transaction at all.
        /// </summary>
        private bool consularConTransaccion = true;
        /// <summary>
        /// Replaced only when ConsultarComandoSP returns at least one table, so an SP with no
        /// result set leaves the previous table in place.
        /// </summary>
        private DataTable _dt = new DataTable();
        /// <summary>
        /// -1 means the last insert returned null or DBNull instead of an id.
        /// </summary>
        private int _idGenerado = -1;
        private int _filasAfectadas = -1;

        // Cadena de conexión activa (ADO.NET). La fija InicializarConexion().
        private static string _connectionStringActivo;
        // Servidor activo, expuesto para textos informativos en pantallas/respaldos.
        private static string _servidorActivo;
        // Base de datos activa. El cliente puede seleccionar otra en el login.
        private static string _baseDatosActiva;

        /// <summary>
        /// Together with the three static strings above, this is shared by every instance in the
        /// process. All reads and writes go through _lock so a reader never sees a half-updated
        /// session.
        /// </summary>
        private static bool _inicializado = false;
        private static readonly object _lock = new object();

        /// <summary>
        /// Inicializa la conexión con un servidor y base de datos explícitos: el valor que el usuario
        /// confirmó en el login. Si ya está inicializada y no se fuerza, no hace nada.
        /// </summary>
        /// <param name="servidor">Nombre o instancia del servidor SQL (ej. localhost\SQLEXPRESS). Obligatorio.</param>
        /// <param name="forzar">Si es true, reconstruye la cadena aunque ya exista una activa.</param>
        public static void InicializarConexion(string servidor, bool forzar = false, string baseDatos = null)
        {
            // Validation happens before taking the lock, so a blank server throws without touching
            // any existing session values.
            if (string.IsNullOrWhiteSpace(servidor))
                throw new ArgumentException("El servidor no puede estar vacío.", nameof(servidor));

            lock (_lock)
            {
                // Repeated calls after the first do nothing unless forzar is true. This lets
                // several screens call it without rebuilding the string.
                if (_inicializado && !forzar) return;

                // An empty or whitespace database name falls back to the fixed default name. Any
                // other value is trimmed, so "  Ventas " becomes "Ventas".
                string bd = string.IsNullOrWhiteSpace(baseDatos) ? "LormeRa" : baseDatos.Trim();
                string cadena = FacturacionWindows.Config.ConfiguracionConexion.ConstruirConnectionString(servidor, null, bd);
                if (string.IsNullOrEmpty(cadena))
                    throw new InvalidOperationException("No se pudo generar la cadena de conexión para el servidor: " + servidor);

                // The statics are assigned only after the string has been built and checked. A
                // failed call therefore leaves the previous session, if any, fully intact.
                _connectionStringActivo = cadena;
                _servidorActivo = servidor;
                _baseDatosActiva = bd;
                _inicializado = true;
            }
        }

        /// <summary>
        /// Indica si ya se inicializó de forma explícita (desde el login) en esta sesión de ejecución.
        /// </summary>
        public static bool EstaInicializada
        {
            // Both the flag and a non-empty string are required, so a session whose flag is set
            // but whose string is empty does not count as ready.
            get { lock (_lock) { return _inicializado && !string.IsNullOrEmpty(_connectionStringActivo); } }
        }

        /// <summary>
        /// Cadena de conexión activa para esta sesión (ADO.NET). Puede ser null si no se
        /// ha inicializado aún.
        /// </summary>
        public static string ConnectionStringActivo
        {
            get { lock (_lock) { return _connectionStringActivo; } }
        }

        /// <summary>
        /// Servidor activo de la sesión actual, o null si aún no se ha establecido.
        /// Usado para textos informativos (por ejemplo en Backup y en pantallas de mantenimiento).
        /// </summary>
        public static string ServidorActivo
        {
            get { lock (_lock) { return _servidorActivo; } }
        }

        public static string BaseDatosActiva
        {
            get { lock (_lock) { return _baseDatosActiva; } }
        }

        /// <summary>
        /// Replaced after each execute call, so a reference taken before a call is not the command
        /// used by the next one.
        /// </summary>
        public SqlCommand ObjComando
        {
            get { return miComando; }
            set { miComando = value; }
        }

        /// <summary>
        /// Becomes the CommandText. It is also the key for the retry set, for the parent-row
        /// mapping in EjecutarEscrituraDeVenta, and for the PersistenciaFiscal routing in
        /// ModificarComandoSP.
        /// </summary>
        public string SpName
        {
            get { return _spName; }
            set { _spName = value; }
        }

        public DataTable DT
        {
            get { return _dt; }
            set { _dt = value; }
        }

        public int IdGenerado
        {
            get { return _idGenerado; }
            set { _idGenerado = value; }
        }

        public int FilasAfectadas
        {
            get { return _filasAfectadas; }
            set { _filasAfectadas = value; }
        }

        /// <summary>
        /// A CommandTimeout of 0 means ADO.NET imposes no time limit. The execute methods reset it
        /// on each call.
        /// </summary>
        public Conexion()
        {
            miComando.CommandTimeout = 0;
        }

        /// <summary>
        /// Non-retryable work runs exactly once on the connection as it is. Retryable work is
        /// passed to ReintentoInterbloqueo.Ejecutar together with a delegate that closes
        /// miConexion, and the body reopens the connection whenever it is not open. This path needs
        /// miConexion to have been created.
        /// </summary>
        private T EjecutarConReintento<T>(string operacion, Func<T> ejecutar, bool blnReintentable)
        {
            if (!blnReintentable) return ejecutar();
            return ReintentoInterbloqueo.Ejecutar(operacion, delegate
            {
                // Tras un interbloqueo se cierra la conexión; cada intento la vuelve a abrir.
                if (miConexion.State != ConnectionState.Open) miConexion.Open();
                return ejecutar();
            }, delegate { miConexion.Close(); });
        }

        /// <summary>
        /// Subscribed to StateChange, so every transition to Open, including reopens between
        /// retries, applies low priority to that physical connection, but only while the
        /// low-priority string is in use.
        /// </summary>
        private void AplicarPrioridadAlAbrir(object sender,
            StateChangeEventArgs e)
        {
            if (_conexionDeFondo && e.CurrentState == ConnectionState.Open)
                PrioridadInterbloqueo.AplicarPrioridadBaja((SqlConnection)sender);
        }

        /// <summary>
        /// A write is retried only outside any transaction and only for an SP in the set below.
        /// Inside a transaction, a retry would repeat work whose earlier statements are already
        /// part of that transaction.
        /// </summary>
        private bool EsEscrituraReintentable()
        {
            return miTransaccion == null && _spName != null && SpEscrituraReintentable.Contains(_spName);
        }

        /// <summary>
        /// The comparer is ordinal and ignores case, so "ingresarvales" matches "IngresarVales".
        /// SPs not listed here always run once.
        /// </summary>
        private static readonly HashSet<string> SpEscrituraReintentable =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "IngresarFacturasVenta", "IngresarFacturasVentaDetalle",
            "IngresarCI", "IngresarCIDetalle", "IngresarVales", "IngresarKardex",
            "IngresarNotasCredito", "IngresarNotasCreditoDetalle",
            "ModificarFacturasVentaJsonSoenac", "ModificarFacturasVentaRespuestaSoenac",
            "ModificarFacturasVentaQRBase64", "ModificarFacturasVentaFacturaFEOK",
            "ModificarFacturasVentaPDFBase64FE", "ModificarFacturasVentaFacturaApartado",
            "ModificarFacturasVentaWindows", "ModificarNotasCreditoRespuestaSoenac",
            "ModificarProductoSaldoActual", "ModificarResolucionesFacturaVentaNumeroActual",
            "ModificarValesFacturaValorUsado", "ModificarCIFacturaApartado",
            "ModificarCIFacturaVentaContado", "ModificarCIDetalleFacturaVentaContado",
            "AnularVales", "AnularCIXIdVale", "EliminarFacturasVentaDetalle"
        };

        private void EstablecerConexion()
        {
            try
            {
                // The connection object is built only once per instance, so the StateChange
                // handler is subscribed only once.
                if (miConexion == null)
                {
                    miComando.CommandTimeout = 0;
                    miConexion = new SqlConnection();

                    // Si el login no dejó lista la conexión, falla explícitamente.
                    string cadena;
                    // The shared string is copied under the lock, so a concurrent
                    // InicializarConexion cannot change it between the check and the assignment.
                    lock (_lock) { cadena = _connectionStringActivo; }
                    if (string.IsNullOrEmpty(cadena))
                    {
                        throw new Exception("No se ha inicializado la conexión a la base de datos. Por favor reinicie la aplicación.");
                    }
                    miConexion.ConnectionString = cadena;
                    _cadenaBase = cadena;

                    miConexion.StateChange += AplicarPrioridadAlAbrir;
                }
                // Aplica la baja AUN SI la conexión ya existía.
                bool deFondo = PrioridadInterbloqueo.EsBaja;
                // A ConnectionString can be changed only while the connection is closed. If
                // PrioridadInterbloqueo.EsBaja changes while the connection is open, the switch
                // waits for a later call that finds it closed. For example, when EsBaja turns true
                // on a closed connection, the string becomes Cadena(_cadenaBase) and the flag
                // becomes true, and the next Open applies low priority.
                if (miConexion.State == ConnectionState.Closed && deFondo != _conexionDeFondo)
                {
                    miConexion.ConnectionString = deFondo
                        ? PrioridadInterbloqueo.Cadena(_cadenaBase) : _cadenaBase;
                    _conexionDeFondo = deFondo;
                }
            }
            catch (Exception ex)
            {
                // Every failure here, including the not-initialized case, reaches the caller as a
                // plain Exception that carries only the original message text.
                throw new Exception("Error en la conexión a la base de datos: " + ex.Message);
            }
        }

        /// <summary>
        /// Decides from SpName which parameters name a parent sale (venta) and a layaway sale
        /// (apartado). When neither is positive, the write simply runs through
        /// EjecutarConReintento. Otherwise each parent row is locked and checked inside a
        /// transaction before the write runs, so the parent cannot disappear between the check and
        /// the write.
        /// </summary>
        private T EjecutarEscrituraDeVenta<T>(Func<T> escribir)
        {
            int venta = 0;
            int apartado = 0;
            bool detalle = false;
            // Any SP name not listed leaves both ids at 0 and takes the plain path.
            switch (_spName)
            {
                case "IngresarCI":
                case "ModificarCI":
                case "ModificarCIFacturaApartado":
                    venta = IdPositivo("IdFactura");
                    apartado = IdPositivo("IdFacturaApartado");
                    break;
                case "IngresarCIDetalle":
                case "ModificarCIDetalle":
                case "IngresarNotasCredito":
                case "ModificarNotasCredito":
                case "IngresarNotasDebito":
                case "ModificarNotasDebito":
                    venta = IdPositivo("IdFactura");
                    break;
                case "IngresarNotasCreditoDetalle":
                case "ModificarNotasCreditoDetalle":
                    // Here the parameter holds a sale detail id, not a header id, so the check
                    // joins the detail row to its header.
                    venta = IdPositivo("IdFacturasVentaDetalle");
                    detalle = true;
                    break;
                case "IngresarVales":
                case "ModificarVales":
                case "ModificarValesFacturaValorUsado":
                    venta = IdPositivo("IdFacturaVentaGenerado");
                    apartado = IdPositivo("IdFacturaVentaUsado");
                    break;
                case "IngresarFacturasVentaDetalle":
                    venta = IdPositivo("IdFacturaVenta");
                    break;
                case "ModificarFacturasVentaFacturaApartado":
                    apartado = IdPositivo("IdFacturaApartado");
                    break;
                case "IngresarFacturasVenta":
                    apartado = IdPositivo("IdFacturaApartado");
                    break;
            }
            string op = "SP " + _spName;
            bool reintentable = EsEscrituraReintentable();
            // The check is skipped when parameters are missing, null or not positive. For example,
            // IngresarFacturasVenta with IdFacturaApartado = 0 runs without any parent lock.
            if (venta <= 0 && apartado <= 0)
                return EjecutarConReintento(op, escribir, reintentable);

            SqlTransaction propia = null;
            try
            {
                T resultado = EjecutarConReintento(op, delegate
                {
                    // The transaction begins inside the retried delegate, so each attempt gets a
                    // new transaction on the reopened connection. A caller's transaction is reused
                    // and never committed here.
                    if (miTransaccion == null) propia = miConexion.BeginTransaction(IsolationLevel.ReadCommitted);
                    miComando.Transaction = propia ?? miTransaccion;
                    try
                    {
                        if (venta > 0) ExigirPadreVenta(venta, detalle);
                        // When both ids are equal, the row is checked only once. For example,
                        // venta = 15 and apartado = 15 gives a single check.
                        if (apartado > 0 && apartado != venta) ExigirPadreVenta(apartado, false);
                        return escribir();
                    }
                    catch
                    {
                        miComando.Transaction = miTransaccion;
                        if (propia != null) { propia.Dispose(); propia = null; }
                        throw;
                    }
                }, reintentable);
                // The commit runs only after the whole retried block has returned, so the parent
                // checks and the write are committed together.
                if (propia != null) propia.Commit();
                return resultado;
            }
            finally
            {
                // Runs on both success and failure, so the shared command never keeps pointing at
                // the disposed local transaction.
                miComando.Transaction = miTransaccion;
                if (propia != null) propia.Dispose();
            }
        }

        /// <summary>
        /// Looks up the bare name first and then the name with an "@" prefix. A missing parameter,
        /// null or DBNull gives 0. Other values go through Convert.ToInt32, which throws on
        /// non-numeric text. Negative values are returned as they are, and callers treat anything
        /// not greater than 0 as absent.
        /// </summary>
        private int IdPositivo(string nombre)
        {
            SqlParameterCollection parametros = miComando.Parameters;
            if (!parametros.Contains(nombre)) nombre = "@" + nombre;
            if (!parametros.Contains(nombre)) return 0;
            object valor = parametros[nombre].Value;
            return valor == null || valor == DBNull.Value ? 0 : Convert.ToInt32(valor);
        }

        private void ExigirPadreVenta(int id, bool detalle)
        {
            // HOLDLOCK gives serializable locking, so the shared row locks are held until the
            // current transaction ends. This keeps the parent row from being deleted before the
            // dependent write commits.
            string sql = detalle
                ? @"SELECT TOP(1) 1 FROM dbo.FacturasVentaDetalle D WITH(HOLDLOCK,ROWLOCK)
                    JOIN dbo.FacturasVenta F WITH(HOLDLOCK,ROWLOCK) ON F.Id=D.IdFacturaVenta WHERE D.Id=@Id"
                : "SELECT TOP(1) 1 FROM dbo.FacturasVenta WITH(HOLDLOCK,ROWLOCK) WHERE Id=@Id";
            // The check runs on the same connection and transaction as the pending write, so its
            // locks belong to that transaction.
            using (SqlCommand comando = new SqlCommand(sql, miConexion, miComando.Transaction))
            {
                comando.CommandTimeout = 5;
                comando.Parameters.Add("@Id", SqlDbType.Int).Value = id;
                // ExecuteScalar returns null when no row matches, which means the parent (or, for
                // a detail, the detail or its header) no longer exists.
                if (comando.ExecuteScalar() == null)
                    throw new InvalidOperationException("La factura de venta o su detalle ya no existe. Actualice la selección antes de guardar.");
            }
        }

        /// <summary>
        /// Runs one of three payment SPs on a caller's open connection and transaction instead of
        /// the instance's own. It throws before doing anything if the connection is not open, if
        /// the transaction belongs to another connection, or if the SP is not one of those three.
        /// </summary>
        public void InsertarComandoSPEnTransaccion(SqlConnection conexion, SqlTransaction transaccion)
        {
            if (conexion == null || conexion.State != ConnectionState.Open
                || transaccion == null || !ReferenceEquals(transaccion.Connection, conexion)
                || (_spName != "IngresarCI" && _spName != "IngresarCIDetalle"
                    && _spName != "IngresarFacturasVentaDetalle"))
                throw new InvalidOperationException("El cobro requiere una transacción comercial válida.");
            // The instance's own connection and transaction are saved and restored in the finally
            // block, so this borrowed pair never stays on the instance.
            SqlConnection conexionPrevia = miConexion;
            SqlTransaction transaccionPrevia = miTransaccion;
            try
            {
                miConexion = conexion;
                miTransaccion = transaccion;
                miComando.Connection = conexion;
                miComando.Transaction = transaccion;
                miComando.CommandType = CommandType.StoredProcedure;
                miComando.CommandText = _spName;
                // Unlike the other methods, this one has a 12-second limit and no retry, because a
                // retry would have to abort the caller's transaction.
                miComando.CommandTimeout = 12;
                // The sale id comes from IdFacturaVenta for the detail SP and from IdFactura for
                // the other two. A missing or non-positive id stops the call before anything is
                // written.
                int venta = IdPositivo(_spName == "IngresarFacturasVentaDetalle"
                    ? "IdFacturaVenta" : "IdFactura");
                int apartado = IdPositivo("IdFacturaApartado");
                if (venta <= 0) throw new InvalidOperationException("El cobro no identifica la venta guardada.");
                ExigirPadreVenta(venta, false);
                if (apartado > 0 && apartado != venta) ExigirPadreVenta(apartado, false);
                object resultado = miComando.ExecuteScalar();
                // A null or DBNull scalar leaves IdGenerado at -1.
                _idGenerado = resultado == null || resultado == DBNull.Value
                    ? -1 : Convert.ToInt32(resultado);
            }
            finally
            {
                // The command, together with its parameters, is dropped. The caller's connection
                // and transaction stay open and belong to the caller.
                miComando = new SqlCommand();
                miConexion = conexionPrevia;
                miTransaccion = transaccionPrevia;
            }
        }

        public void InsertarComandoSP()
        {
            // The transaction counts as borrowed only when it came from iniciarTransaccion (the
            // flag is true and a transaction exists). A borrowed transaction is neither rolled
            // back nor has its connection closed here.
            bool transaccionPrestada = consularConTransaccion && miTransaccion != null;
            try
            {
                EstablecerConexion();
                if (miConexion.State != ConnectionState.Open) miConexion.Open();

                // With the flag false, each call wraps its write in its own Snapshot transaction.
                // This requires snapshot isolation to be allowed on the database.
                if (!consularConTransaccion) miTransaccion = miConexion.BeginTransaction(IsolationLevel.Snapshot);

                miComando.CommandTimeout = 0;
                miComando.Transaction = miTransaccion;
                miComando.Connection = miConexion;
                miComando.CommandType = CommandType.StoredProcedure;
                miComando.CommandText = _spName;

                // The insert SP returns the new id as a scalar. EjecutarEscrituraDeVenta adds the
                // parent checks and the retry around it.
                object resultadoEscalar = EjecutarEscrituraDeVenta(() => miComando.ExecuteScalar());
                _idGenerado = resultadoEscalar == null || resultadoEscalar == DBNull.Value
                    ? -1
                    : Convert.ToInt32(resultadoEscalar);

                if (!consularConTransaccion) miTransaccion.Commit();
            }
            catch (Exception ex)
            {
                // The Connection check skips a transaction that has already been committed or
                // rolled back, because SqlTransaction.Connection is null at that point.
                if (!transaccionPrestada && miTransaccion != null && miTransaccion.Connection != null) miTransaccion.Rollback();
                throw new Exception("No se pudo ejecutar el comando: " + ex.Message);
            }
            finally
            {
                miComando = new SqlCommand();
                // A borrowed connection stays open for the remaining steps of the caller's
                // transaction.
                if (!transaccionPrestada && miConexion.State == ConnectionState.Open) miConexion.Close();
            }
        }

        public void ModificarComandoSP()
        {
            // SPs accepted by PersistenciaFiscal skip the generic path and go through
            // ModificarFiscalSeguro, which requires exactly one confirmed row.
            if (PersistenciaFiscal.Admite(_spName))
            {
                ModificarFiscalSeguro();
                return;
            }
            bool transaccionPrestada = consularConTransaccion && miTransaccion != null;
            try
            {
                EstablecerConexion();
                if (miConexion.State != ConnectionState.Open) miConexion.Open();

                if (!consularConTransaccion) miTransaccion = miConexion.BeginTransaction(IsolationLevel.Snapshot);

                miComando.Transaction = miTransaccion;
                miComando.CommandTimeout = 0;
                miComando.Connection = miConexion;
                miComando.CommandType = CommandType.StoredProcedure;
                miComando.CommandText = _spName;

                // FilasAfectadas gets the row count from ExecuteNonQuery, with the same parent
                // checks and retry rules as inserts.
                _filasAfectadas = EjecutarEscrituraDeVenta(() => miComando.ExecuteNonQuery());

                if (!consularConTransaccion) miTransaccion.Commit();
            }
            catch (Exception ex)
            {
                if (!transaccionPrestada && miTransaccion != null && miTransaccion.Connection != null) miTransaccion.Rollback();
                throw new Exception("No se pudo ejecutar el comando: " + ex.Message);
            }
            finally
            {
                miComando = new SqlCommand();
                if (!transaccionPrestada && miConexion.State == ConnectionState.Open) miConexion.Close();
            }
        }

        private void ModificarFiscalSeguro()
        {
            // Everything below runs inside one Diagnostico scope. The variable evento records the
            // last phase reached, so that Diagnostico.Error reports where a failure happened.
            using (var diagnostico = Diagnostico.Iniciar(Seccion.PersistirFiscal))
            {
            Diagnostico.IdentificarConexion(_cadenaBase);
            EventoFiscal evento = EventoFiscal.ConexionAbierta;
            bool transaccionPrestada = consularConTransaccion && miTransaccion != null;
            SqlTransaction transaccion = null;
            DiagnosticoPersistenciaFiscal diagnosticoFiscal = null;
            var cronometro = System.Diagnostics.Stopwatch.StartNew();
            // faseError and conexionError are used only in the log line written for the listed
            // SqlException numbers.
            string faseError = "conexion";
            System.Guid conexionError = System.Guid.Empty;
            bool rollbackConfirmado = false;
            try
            {
                EstablecerConexion();
                if (miConexion.State != ConnectionState.Open) miConexion.Open();
                // A transaction left on the instance that is not borrowed stops the save before
                // any preparation, so a fiscal write never joins a transaction of unknown origin.
                if (!transaccionPrestada && miTransaccion != null)
                    throw new InvalidOperationException("La transacción anterior requiere revisión.");

                // The company id comes from the profile company first, then from the session
                // company, and falls back to 0 when both are null.
                int idEmpresa = FacturacionWindows.VariablesGlobales.IdEmpresaPerfil
                    ?? FacturacionWindows.VariablesGlobales.IdEmpresa ?? 0;
                // El GUID identifica la conexión en el diagnóstico.
                Diagnostico.Registrar(EventoFiscal.IntentoGuardarNotaCredito, null, null, null, null, miConexion.ClientConnectionId);
                evento = EventoFiscal.PreparacionSql;
                faseError = "preparacion";
                PersistenciaFiscal.Preparar(miComando, _spName, idEmpresa);
                Diagnostico.PreparacionSql(miComando, idEmpresa);
                // The default BeginTransaction uses ReadCommitted. A borrowed transaction is used
                // as it is and left for its owner to commit.
                if (!transaccionPrestada) transaccion = miConexion.BeginTransaction();
                Diagnostico.Registrar(transaccionPrestada
                    ? EventoFiscal.TransaccionPrestada : EventoFiscal.TransaccionPropia);
                miComando.Connection = miConexion;
                miComando.Transaction = transaccionPrestada ? miTransaccion : transaccion;
                conexionError = miConexion.ClientConnectionId;
                // Requires an "@Id" parameter on the prepared command. If it is absent, the
                // indexer throws, and the call ends in the catch block below.
                diagnosticoFiscal = DiagnosticoPersistenciaFiscal.Iniciar(
                    _cadenaBase,
                    Convert.ToInt32(miComando.Parameters["@Id"].Value),
                    idEmpresa,
                    _spName);
                evento = EventoFiscal.EjecucionSql;
                Diagnostico.Registrar(EventoFiscal.LlamadaSpNcGuardarNotaCredito);
                faseError = "ejecucion_y_relectura";
                // The SP's scalar is read as a confirmation count. A value of 0 or 2 throws and
                // triggers the rollback, and DBNull makes Convert.ToInt32 throw.
                _filasAfectadas = Convert.ToInt32(miComando.ExecuteScalar());
                if (_filasAfectadas != 1)
                    throw new InvalidOperationException("No se confirmó el guardado del documento fiscal.");
                Diagnostico.Registrar(EventoFiscal.RespuestaSpConFilasAfectadas, null, _filasAfectadas);
                evento = EventoFiscal.CommitIniciado;
                faseError = "commit";
                // Only a transaction opened by this method is committed here.
                if (transaccion != null)
                {
                    Diagnostico.Registrar(EventoFiscal.CommitIniciado);
                    transaccion.Commit();
                    Diagnostico.Registrar(EventoFiscal.CommitExitoso, null, null, null, true);
                }
            }
            catch (Exception ex)
            {
                if (transaccion != null)
                {
                    // Any error raised by Rollback itself is swallowed, so rollbackConfirmado is
                    // true only when Rollback actually returned.
                    try { transaccion.Rollback(); rollbackConfirmado = true; } catch { }
                }
                Diagnostico.Error(ex, evento);
                if (transaccion != null) Diagnostico.Registrar(rollbackConfirmado
                    ? EventoFiscal.CommitFallidoRollbackConfirmado : EventoFiscal.CommitFallidoRollbackDesconocido,
                    null, null, null, rollbackConfirmado);
                var errorSql = ex as System.Data.SqlClient.SqlException;
                // The detailed log line, with phase, elapsed time, client connection id and
                // transaction kind, is written only for these three SqlException numbers.
                if (errorSql != null && (errorSql.Number == -2 || errorSql.Number == 1205 || errorSql.Number == 1222))
                    LogBradavel.Escribir("ERROR", "Persistencia fiscal interrumpida: operacion=" + _spName
                        + "; fase=" + faseError + "; duracion_ms=" + cronometro.ElapsedMilliseconds
                        + "; sql=" + errorSql.Number + "; conexion_cliente=" + conexionError
                        + "; transaccion=" + (transaccionPrestada ? "prestada" : "propia")
                        + "; rollback_confirmado=" + rollbackConfirmado);
                // Every failure, including a failed commit, reaches the caller as this same
                // InvalidOperationException, with the original exception as InnerException.
                throw new InvalidOperationException(
                    "No se confirmó el guardado del documento fiscal. Se conserva la misma venta; revise su estado antes de continuar.", ex);
            }
            finally
            {
                // Cleanup runs whether or not the save succeeded. The command is disposed and
                // replaced, and only a connection not tied to a borrowed transaction is closed.
                if (diagnosticoFiscal != null) diagnosticoFiscal.Dispose();
                if (transaccion != null) transaccion.Dispose();
                miComando.Dispose();
                miComando = new SqlCommand();
                if (!transaccionPrestada && miConexion != null && miConexion.State == ConnectionState.Open)
                    miConexion.Close();
            }
            }
        }

        /*----------------------------------------------------------
        EliminarComandoSP
        ----------------------------------------------------------*/
        public void EliminarComandoSP()
        {
            try
            {
                EstablecerConexion();
                if (miConexion.State != ConnectionState.Open) miConexion.Open();

                if (!consularConTransaccion) miTransaccion = miConexion.BeginTransaction(IsolationLevel.Snapshot);

                miComando.Transaction = miTransaccion;
                miComando.CommandTimeout = 0;
                miComando.Connection = miConexion;
                miComando.CommandType = CommandType.StoredProcedure;
                miComando.CommandText = _spName;

                // Deletes get no parent checks. They are retried only when listed in
                // SpEscrituraReintentable and no transaction is active.
                _filasAfectadas = EjecutarConReintento("SP " + _spName,
                    () => miComando.ExecuteNonQuery(), EsEscrituraReintentable());

                if (!consularConTransaccion) miTransaccion.Commit();
            }
            catch (Exception ex)
            {
                if (miTransaccion != null) miTransaccion.Rollback();
                throw new Exception("No se pudo ejecutar el comando: " + ex.Message);
            }
            finally
            {
                miComando = new SqlCommand();
                if (miConexion.State == ConnectionState.Open) miConexion.Close();
            }
        }

        /*----------------------------------------------------------
        ConsultarComandoSP
        ----------------------------------------------------------*/
        public void ConsultarComandoSP()
        {
            try
            {
                EstablecerConexion();
                if (miConexion.State != ConnectionState.Open) miConexion.Open();

                miComando.Connection = miConexion;
                miComando.CommandType = CommandType.StoredProcedure;
                miComando.CommandText = _spName;
                miComando.CommandTimeout = 0;
                // The read is retried only outside a transaction. The table name "Temporal" is
                // only a label, and the code reads Tables[0].
                DataSet objDataSet = EjecutarConReintento("SP " + _spName, () =>
                {
                    SqlDataAdapter da = new SqlDataAdapter(miComando);
                    DataSet ds = new DataSet();
                    da.Fill(ds, "Temporal");
                    return ds;
                }, miTransaccion == null);

                // When the SP returns no result set, DT keeps its previous contents.
                if (objDataSet.Tables.Count > 0) _dt = objDataSet.Tables[0];
            }
            catch (Exception ex)
            {
                throw new Exception("No se pudo ejecutar el comando: " + ex.Message);
            }
            finally
            {
                miComando = new SqlCommand();
                if (miConexion.State == ConnectionState.Open) miConexion.Close();
            }
        }

        /*----------------------------------------------------------
            InsertarComando - Retorna nada, Requiere un parámetro
            SQL tipo cadena
        ----------------------------------------------------------*/
        public void InsertarComando(string sql)
        {
            try
            {
                EstablecerConexion();
                if (miConexion.State != ConnectionState.Open) miConexion.Open();

                // A new command is created here, so any parameters added through ObjComando are
                // discarded and the SQL text must be complete.
                miComando = new SqlCommand();
                if (!consularConTransaccion) miTransaccion = miConexion.BeginTransaction(IsolationLevel.Snapshot);
                miComando.Transaction = miTransaccion;
                miComando.Connection = miConexion;
                miComando.CommandType = CommandType.Text;
                miComando.CommandText = sql;
                miComando.CommandTimeout = 0;
                miComando.ExecuteNonQuery();
                if (!consularConTransaccion) miTransaccion.Commit();
            }
            catch (Exception ex)
            {
                throw new Exception("No se pudo ejecutar el comando: " + ex.Message);
            }
            finally
            {
                if (miConexion.State == ConnectionState.Open) miConexion.Close();
            }
        }

        /*----------------------------------------------------------
        ConsultarComandoSQL - Se apoya en el formato de comandos SQL
        ----------------------------------------------------------*/
        public DataSet ConsultarComando(string sql)
        {
            try
            {
                EstablecerConexion();
                // A local command is used, so miComando and its parameters stay untouched for a
                // later SP call. SqlDataAdapter.Fill opens a closed connection on its own and
                // closes it afterwards.
                SqlCommand comando = new SqlCommand();
                comando.Connection = miConexion;
                comando.CommandType = CommandType.Text;
                comando.CommandText = sql;
                comando.CommandTimeout = 0;
                // The instance's transaction is attached only when the flag is true.
                if (consularConTransaccion) comando.Transaction = miTransaccion;

                // Solo se reintenta una consulta SELECT simple fuera de transacción:
                // dentro de una transacción, abortarla dejaría escrituras a medio confirmar.
                bool reintentable = miTransaccion == null && sql != null
                    && sql.IndexOf(';') < 0
                    && sql.TrimStart().StartsWith("SELECT", StringComparison.OrdinalIgnoreCase);
                // Retries follow the rule in the comment above. "  select * from X" qualifies,
                // while "SELECT 1; DELETE X" does not, because it contains ';'.
                return EjecutarConReintento("consulta en línea", () =>
                {
                    SqlDataAdapter da = new SqlDataAdapter(comando);
                    DataSet ds = new DataSet();
                    da.Fill(ds, "Temporal");
                    return ds;
                }, reintentable);
            }
            catch (Exception ex)
            {
                throw new Exception("No se pudo realizar la consulta: " + ex.Message);
            }
            finally
            {
                if (miConexion.State == ConnectionState.Open) miConexion.Close();
            }
        }

        /*----------------------------------------------------------
        Transacciones
        ----------------------------------------------------------*/
        public void iniciarTransaccion()
        {
            // Opens the connection and a Snapshot transaction that the write methods then treat as
            // borrowed until confirmarTransaccion or deshacerTransaccion. Open is called without
            // checking the state, and SqlConnection.Open throws if the connection is already open.
            try
            {
                EstablecerConexion();
                miConexion.Open();
                miTransaccion = miConexion.BeginTransaction(IsolationLevel.Snapshot);
                miComando = new SqlCommand();
                miComando.Connection = miConexion;
                miComando.Transaction = miTransaccion;
                miComando.CommandTimeout = 0;
                // Setting the flag to true marks the new transaction as borrowed for the write
                // methods.
                consularConTransaccion = true;
            }
            catch (Exception ex)
            {
                // On failure the instance is left with no transaction and a null command, and the
                // connection is closed in the finally block below.
                miTransaccion = null;
                miComando = null;
                throw new Exception("No se pudo iniciar la transacción: " + ex.Message);
            }
            finally
            {
                if (miTransaccion == null && miConexion != null && miConexion.State == ConnectionState.Open) miConexion.Close();
            }
        }

        public void deshacerTransaccion()
        {
            try
            {
                // Rolls back, closes the connection and drops the connection, transaction and
                // command, so the next call builds a new connection. ObjComando returns null until
                // a command is assigned.
                if (miTransaccion != null) miTransaccion.Rollback();
                if (miConexion != null) miConexion.Close();
                miConexion = null;
                miTransaccion = null;
                miComando = null;
                // With the flag false, later writes go back to opening their own Snapshot
                // transaction per call.
                consularConTransaccion = false;
            }
            catch (Exception ex)
            {
                throw new Exception("No se pudo terminar la transacción: " + ex.Message);
            }
            finally
            {
                if (miConexion != null && miConexion.State == ConnectionState.Open) miConexion.Close();
            }
        }

        public void confirmarTransaccion()
        {
            try
            {
                // Commits and then releases the same state as deshacerTransaccion. If Commit
                // throws, nothing is set to null, and the caller gets an Exception carrying the
                // message.
                if (miTransaccion != null) miTransaccion.Commit();
                if (miConexion != null) miConexion.Close();
                miConexion = null;
                miTransaccion = null;
                miComando = null;
                consularConTransaccion = false;
            }
            catch (Exception ex)
            {
                throw new Exception("No se pudo confirmar la transacción: " + ex.Message);
            }
            finally
            {
                if (miConexion != null && miConexion.State == ConnectionState.Open) miConexion.Close();
            }
        }
    }
}
