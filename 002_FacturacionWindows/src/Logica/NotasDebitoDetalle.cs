/*
 * Holds one detail row of a debit note (Concepto, Valor, MovProductos, product and kardex links,
 * audit users and dates) and moves it to and from the database through four stored procedures. The
 * caller first assigns the public properties and then calls one operation. Each operation adds the
 * properties as SqlParameters on the command of the instance's Datos.Conexion, sets the procedure
 * name and runs the matching Conexion method. It then copies the result back into DT, IdGenerado
 * or FilasAfectadas. All state lives in the instance, so an operation sends whatever values the
 * caller last assigned.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Logica
{
    public class NotasDebitoDetalle
    {
        // ****************************************
        // Variables privadas para el control de los datos
        // ****************************************
        #region Variables Privadas
        Datos.Conexion objConexion = new Datos.Conexion();

        /// <summary>
        /// Holds the last result set from ConsultarNotasDebitoDetalle. It starts as an empty table,
        /// so reading DT before any query gives zero rows instead of null.
        /// </summary>
        DataTable _dt = new DataTable();
        /// <summary>
        /// Stays -1 until IngresarNotasDebitoDetalle copies the key reported by the connection, so
        /// -1 means no insert result has been read on this instance.
        /// </summary>
        int _idGenerado = -1;
        /// <summary>
        /// Stays -1 until ModificarNotasDebitoDetalle or EliminarNotasDebitoDetalle stores the
        /// affected-row count from the connection.
        /// </summary>
        int _filasAfectadas = -1;
        /// <summary>
        /// The nullable fields start as null, so every field the caller leaves unset reaches its
        /// SqlParameter as null.
        /// </summary>
        int? _id = null;
        int? _idKardex = null;
        int? _idNotaDebito = null;
        string _concepto = null;
        decimal? _valor = null;
        bool? _movProductos = null;
        int? _idProducto = null;
        int? _idUsuarioInserto = null;
        DateTime? _fechaInserto = null;
        int? _idUsuarioModifico = null;
        DateTime? _fechaModifico = null;

        #endregion

        // ****************************************
        // Getters y Setters públicos para el control de los datos
        // ****************************************
        #region Getters y Setters

        public DataTable DT { get => _dt; set => _dt = value; }
        public int IdGenerado { get => _idGenerado; set => _idGenerado = value; }
        public int FilasAfectadas { get => _filasAfectadas; set => _filasAfectadas = value; }
        public int? Id { get => _id; set => _id = value; }
        public int? IdKardex { get => _idKardex; set => _idKardex = value; }
        public int? IdNotaDebito { get => _idNotaDebito; set => _idNotaDebito = value; }
        public string Concepto { get => _concepto; set => _concepto = value; }
        public decimal? Valor { get => _valor; set => _valor = value; }
        public bool? MovProductos { get => _movProductos; set => _movProductos = value; }
        public int? IdProducto { get => _idProducto; set => _idProducto = value; }
        public int? IdUsuarioInserto { get => _idUsuarioInserto; set => _idUsuarioInserto = value; }
        public DateTime? FechaInserto { get => _fechaInserto; set => _fechaInserto = value; }
        public int? IdUsuarioModifico { get => _idUsuarioModifico; set => _idUsuarioModifico = value; }
        public DateTime? FechaModifico { get => _fechaModifico; set => _fechaModifico = value; }

        #endregion

        // ****************************************
        // Operaciones de acceso a los datos públicos para el control
        // ****************************************
        #region Operaciones

        public void ConsultarNotasDebitoDetalle()
        {
            // The procedure name is given to the connection only after all parameters are in
            // place. The query then leaves its rows in objConexion.DT.
            string spName = "ConsultarNotasDebitoDetalle";

            // Every field is sent, including the audit ones. Here Concepto is passed exactly as
            // assigned, without the trimming and upper-casing used on insert and update.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdNotaDebito", IdNotaDebito));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Concepto", Concepto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Valor", Valor));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("MovProductos", MovProductos));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProducto", IdProducto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdKardex", IdKardex));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = spName;
            objConexion.ConsultarComandoSP();

            // The table is taken only after ConsultarComandoSP has run. Until then DT keeps its
            // earlier value.
            DT = objConexion.DT;
        }

        public void IngresarNotasDebitoDetalle()
        {
            string spName = "IngresarNotasDebitoDetalle";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdNotaDebito", IdNotaDebito));
            // Concepto is normalised before it is sent. Null, empty or whitespace-only text
            // becomes null, and any other text is trimmed and upper-cased, e.g. "  ajuste precio "
            // is sent as "AJUSTE PRECIO".
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Concepto", Concepto != null && Concepto.Trim() != "" ? Concepto.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Valor", Valor));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("MovProductos", MovProductos));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProducto", IdProducto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdKardex", IdKardex));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = spName;
            objConexion.InsertarComandoSP();

            // Writes the backing field, so IdGenerado returns the value InsertarComandoSP left in
            // objConexion.IdGenerado.
            _idGenerado = objConexion.IdGenerado;

        }

        public void ModificarNotasDebitoDetalle()
        {
            string spName = "ModificarNotasDebitoDetalle";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdNotaDebito", IdNotaDebito));
            // Uses the same rule as the insert, so both write paths send Concepto in the same
            // form.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Concepto", Concepto != null && Concepto.Trim() != "" ? Concepto.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Valor", Valor));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("MovProductos", MovProductos));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProducto", IdProducto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdKardex", IdKardex));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = spName;
            objConexion.ModificarComandoSP();

            // FilasAfectadas reflects only the latest modify or delete on this instance, because
            // both operations overwrite it.
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        public void EliminarNotasDebitoDetalle()
        {
            string spName = "EliminarNotasDebitoDetalle";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdNotaDebito", IdNotaDebito));
            // Sends Concepto raw, as the query does, and every other field as assigned. Which of
            // these values select the row to delete is decided by the stored procedure, not here.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Concepto", Concepto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Valor", Valor));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("MovProductos", MovProductos));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProducto", IdProducto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdKardex", IdKardex));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = spName;
            objConexion.EliminarComandoSP();

            // The count is copied after EliminarComandoSP returns and replaces any value from an
            // earlier modify.
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        #endregion

    }
}
