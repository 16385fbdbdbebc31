/*
 * Passes an item id and a new order balance to four stored procedures through one Conexion owned
 * by the instance. Each method adds the same three parameters, Id, IdItem and SaldoNuevoPedido, to
 * that Conexion's command, names the procedure and runs the matching Conexion call. The query
 * replaces DT, the insert sets IdGenerado, and the update and delete set FilasAfectadas. Unset
 * nullable properties go in as null parameter values, which ADO.NET leaves unsent.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Datos;

namespace Logica
{
    public class ImprimirListados
    {
        #region Propiedades
        /// <summary>
        /// All four methods share this object, so every call on an instance adds its parameters to
        /// the same command.
        /// </summary>
        Conexion objConexion = new Conexion();

        /// <summary>
        /// Empty until ConsultarImprimirListados replaces it with Conexion's table.
        /// </summary>
        private DataTable _dt = new DataTable();
        public DataTable DT
        {
            get { return _dt; }
            set { _dt = value; }
        }

        /// <summary>
        /// Stays -1 until IngresarImprimirListados runs.
        /// </summary>
        private int _idGenerado = -1;
        public int IdGenerado
        {
            get { return _idGenerado; }
            set { _idGenerado = value; }
        }

        /// <summary>
        /// Stays -1 until the update or delete runs.
        /// </summary>
        private int _filasAfectadas = -1;
        public int FilasAfectadas
        {
            get { return _filasAfectadas; }
            set { _filasAfectadas = value; }
        }


        private Int32? _id = null;
        public Int32? Id
        {
            get { return _id; }
            set { _id = value; }
        }

        private Int32? _idItem = null;
        public Int32? IdItem
        {
            get { return _idItem; }
            set { _idItem = value; }
        }

        /// <summary>
        /// A nullable decimal, so an unset balance is sent as null rather than 0.
        /// </summary>
        private Decimal? _saldoNuevoPedido = null;
        public Decimal? SaldoNuevoPedido
        {
            get { return _saldoNuevoPedido; }
            set { _saldoNuevoPedido = value; }
        }
        #endregion

        #region Métodos
        public void ConsultarImprimirListados()
        {
            string strSpConsultarImprimirListados = "ConsultarImprimirListados";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdItem", IdItem));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("SaldoNuevoPedido", SaldoNuevoPedido));
            objConexion.SpName = strSpConsultarImprimirListados;
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }

        public void IngresarImprimirListados()
        {
            string strSpIngresarImprimirListados = "IngresarImprimirListados";


            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdItem", IdItem));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("SaldoNuevoPedido", SaldoNuevoPedido));
            objConexion.SpName = strSpIngresarImprimirListados;
            objConexion.InsertarComandoSP();
            // Writes the backing field directly, which has the same effect as the IdGenerado
            // setter.
            _idGenerado = objConexion.IdGenerado;
        }

        public void ModificarImprimirListados()
        {
            string strSpModificarImprimirListados = "ModificarImprimirListados";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdItem", IdItem));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("SaldoNuevoPedido", SaldoNuevoPedido));
            objConexion.SpName = strSpModificarImprimirListados;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Sends the same three parameters as every other method here, balance included, then keeps
        /// Conexion's affected-row count.
        /// </summary>
        public void EliminarImprimirListados()
        {
            string strSpEliminarImprimirListados = "EliminarImprimirListados";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdItem", IdItem));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("SaldoNuevoPedido", SaldoNuevoPedido));
            objConexion.SpName = strSpEliminarImprimirListados;
            objConexion.EliminarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }
        #endregion
    }
}
