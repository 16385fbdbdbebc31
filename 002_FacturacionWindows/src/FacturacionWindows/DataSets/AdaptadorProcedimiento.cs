/*
 * Reusable pieces for report datasets and stored-procedure adapters. DataSetProcedimientos adds a
 * table under a given name the first time it is asked for, then returns that same table.
 * AdaptadorProcedimiento builds one stored-procedure command on first use: a return-value
 * parameter at index 0, followed by copies of the parameters passed to its constructor. Llenar
 * assigns values by position from index 1 and then fills the given table. Setting Connection or
 * Transaction builds the command if needed and applies the new value to it.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;

namespace FacturacionWindows
{
    /// <summary>
    /// Base de los DataSet tipados de reportes: cada tabla se crea la primera vez que se pide y
    /// toma sus columnas del procedimiento que la llena.
    /// </summary>
    [DesignerCategory("code")]
    public class DataSetProcedimientos : DataSet
    {
        public DataSetProcedimientos(string nombre)
        {
            this.DataSetName = nombre;
        }

        /// <summary>
        /// A first call to Tabla&lt;T&gt;("X") adds a new T named "X"; later calls return that same
        /// instance. If a table named "X" already exists but is not a T, the cast throws
        /// InvalidCastException.
        /// </summary>
        protected T Tabla<T>(string nombre) where T : DataTable, new()
        {
            if (!this.Tables.Contains(nombre))
            {
                T tabla = new T();
                tabla.TableName = nombre;
                this.Tables.Add(tabla);
            }
            return (T)this.Tables[nombre];
        }

        protected DataTable Tabla(string nombre)
        {
            return Tabla<DataTable>(nombre);
        }
    }

    /// <summary>
    /// Base de los TableAdapter: llena una tabla con un procedimiento almacenado de la base, con
    /// la conexión de la configuración mientras el llamador no la cambie.
    /// </summary>
    [DesignerCategory("code")]
    public class AdaptadorProcedimiento : Component
    {
        private readonly string _procedimiento;
        /// <summary>
        /// Templates only: CommandCollection adds clones to the command, because a SqlParameter can
        /// belong to only one parameter collection.
        /// </summary>
        private readonly SqlParameter[] _parametros;
        private SqlDataAdapter _adapter;
        private SqlConnection _connection;
        private SqlTransaction _transaction;
        private SqlCommand[] _commandCollection;

        protected AdaptadorProcedimiento(string procedimiento, params SqlParameter[] parametros)
        {
            _procedimiento = procedimiento;
            _parametros = parametros;
            // With the default true, Llenar empties the table before filling it; with false, the
            // new rows are added to the existing ones.
            this.ClearBeforeFill = true;
        }

        /// <summary>
        /// Shorthand that subclasses use to build the template parameters they pass to the
        /// constructor.
        /// </summary>
        protected static SqlParameter P(string nombre, SqlDbType tipo)
        {
            return new SqlParameter(nombre, tipo);
        }

        public bool ClearBeforeFill { get; set; }

        protected internal SqlDataAdapter Adapter
        {
            get
            {
                if (_adapter == null) _adapter = new SqlDataAdapter();
                return _adapter;
            }
        }

        public SqlConnection Connection
        {
            get
            {
                // Created on first read from the application's connection string setting, and not
                // opened here. Fill opens a closed connection and closes it again afterwards.
                if (_connection == null)
                    _connection = new SqlConnection(global::FacturacionWindows.Properties.Settings.Default.LormeRaConnectionString);
                return _connection;
            }
            set
            {
                _connection = value;
                // _connection is assigned before CommandCollection is read, so a command built
                // during this loop already uses the new connection.
                foreach (SqlCommand comando in this.CommandCollection) comando.Connection = value;
            }
        }

        internal SqlTransaction Transaction
        {
            get { return _transaction; }
            set
            {
                _transaction = value;
                // Reading CommandCollection builds the command if needed, so the transaction
                // applies to it even before the first fill.
                foreach (SqlCommand comando in this.CommandCollection) comando.Transaction = value;
            }
        }

        protected SqlCommand[] CommandCollection
        {
            get
            {
                if (_commandCollection == null)
                {
                    SqlCommand comando = new SqlCommand(_procedimiento, this.Connection);
                    comando.CommandType = CommandType.StoredProcedure;
                    // Sits at index 0, which is why Llenar writes its values starting at index 1.
                    comando.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue });
                    foreach (SqlParameter parametro in _parametros)
                        comando.Parameters.Add(((ICloneable)parametro).Clone());
                    _commandCollection = new SqlCommand[] { comando };
                }
                return _commandCollection;
            }
        }

        /// <summary>
        /// Pasa los valores en el orden de los parámetros (null va como NULL) y llena la tabla.
        /// </summary>
        protected int Llenar(DataTable tabla, params object[] valores)
        {
            this.Adapter.SelectCommand = this.CommandCollection[0];
            for (int i = 0; i < valores.Length; i++)
                this.Adapter.SelectCommand.Parameters[i + 1].Value = valores[i] ?? DBNull.Value;
            if (this.ClearBeforeFill) tabla.Clear();
            // Returns the row count that SqlDataAdapter.Fill reports for the rows it loaded into
            // the table.
            return this.Adapter.Fill(tabla);
        }
    }
}
