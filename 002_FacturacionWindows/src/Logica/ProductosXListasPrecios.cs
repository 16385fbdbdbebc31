/*
 * Holds the values of one price-list item (list, item type, product or service, price, audit users
 * and dates, plus lookup text and grouping fields) and passes them as named parameters to stored
 * procedures through a Conexion object, to query, insert, update and delete. Callers set the
 * properties first, then call one of the four data methods, then read DT, IdGenerado or
 * FilasAfectadas, which each method copies from the connection after the procedure runs.
 * CalcularPreciosLista and ModificarPrecioListaXProductoServicio derive a list price from a sale
 * price, a VAT percentage and an automatic percentage. ModificarPrecioListaXProductoServicio
 * queries the lists for one product or service and rewrites the price of each list flagged as
 * automatic.
 */
using System;
using Datos;
using System.Data.SqlClient;
using System.Data;

using FacturacionWindows;

namespace Logica
{
    /// <summary>
    /// Each instance creates its own Conexion, and all four data methods add their parameters to
    /// that connection's ObjComando before naming and running the procedure.
    /// </summary>
    public class ProductosXListasPrecios
    {
        //Variable para conectarse a la BD
        Conexion objConexion = new Conexion();

        #region Propiedades Privadas

        /// <summary>
        /// Starts as an empty table, so reading DT before any query gives zero rows rather than
        /// null; ConsultarProductosXListasPrecios replaces it with the connection's result.
        /// </summary>
        private DataTable _dt = new DataTable();
        /// <summary>
        /// Stays -1 until IngresarProductosXListasPrecios copies the connection's IdGenerado here.
        /// </summary>
        private int _idGenerado = -1;
        /// <summary>
        /// Stays -1 until ModificarProductosXListasPrecios or EliminarProductosXListasPrecios
        /// copies the connection's row count; whichever of them runs last sets the value.
        /// </summary>
        private int _filasAfectadas = -1;
        /// <summary>
        /// Nullable fields start as null, so any id, price or date a caller leaves unset is still
        /// passed to the procedure, with a null value.
        /// </summary>
        private int? _id = null;
        private int? _idListasPrecios = null;
        /// <summary>
        /// ModificarPrecioListaXProductoServicio compares the item type with
        /// Enumeradores.TiposItemFacturaVenta to decide whether _idProducto or _idServicio holds
        /// the item's id.
        /// </summary>
        private int? _idTipoItem = null;
        private int? _idProducto = null;
        private int? _idServicio = null;
        /// <summary>
        /// ModificarPrecioListaXProductoServicio fills this with a value rounded to two decimals
        /// before the update call.
        /// </summary>
        private decimal? _precioLista = null;
        private int? _idUsuarioInserto = null;
        private DateTime? _fechaInserto = null;
        private int? _idUsuarioModifico = null;
        private DateTime? _fechaModifico = null;
        /// <summary>
        /// The text and grouping fields from here down are sent only by
        /// ConsultarProductosXListasPrecios; the insert, update and delete methods do not pass
        /// them.
        /// </summary>
        private string _codigoProducto = null;
        private string _nombreProducto = null;
        private string _codigoServicio = null;
        private string _nombreServicio = null;
        private string _codigoProductoServicio = null;
        private string _nombreProductoServicio = null;
        private string _referenciaProducto = null;
        private int? _idFamiliaProducto = null;
        private int? _idMarcaProducto = null;

        #endregion

        #region Propiedades Publicas

        /// <summary>
        /// A caller can replace the table through this setter, but each
        /// ConsultarProductosXListasPrecios run overwrites it with the connection's table.
        /// </summary>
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

        public int? Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public int? IdListasPrecios
        {
            get { return _idListasPrecios; }
            set { _idListasPrecios = value; }
        }

        public int? IdTipoItem
        {
            get { return _idTipoItem; }
            set { _idTipoItem = value; }
        }

        public int? IdProducto
        {
            get { return _idProducto; }
            set { _idProducto = value; }
        }

        public int? IdServicio
        {
            get { return _idServicio; }
            set { _idServicio = value; }
        }

        public decimal? PrecioLista
        {
            get { return _precioLista; }
            set { _precioLista = value; }
        }

        public int? IdUsuarioInserto
        {
            get { return _idUsuarioInserto; }
            set { _idUsuarioInserto = value; }
        }

        public DateTime? FechaInserto
        {
            get { return _fechaInserto; }
            set { _fechaInserto = value; }
        }

        public int? IdUsuarioModifico
        {
            get { return _idUsuarioModifico; }
            set { _idUsuarioModifico = value; }
        }

        public DateTime? FechaModifico
        {
            get { return _fechaModifico; }
            set { _fechaModifico = value; }
        }

        public string CodigoProducto
        {
            get { return _codigoProducto; }
            set { _codigoProducto = value; }
        }

        public string NombreProducto
        {
            get { return _nombreProducto; }
            set { _nombreProducto = value; }
        }

        public string CodigoServicio
        {
            get { return _codigoServicio; }
            set { _codigoServicio = value; }
        }

        public string NombreServicio
        {
            get { return _nombreServicio; }
            set { _nombreServicio = value; }
        }

        public string CodigoProductoServicio
        {
            get { return _codigoProductoServicio; }
            set { _codigoProductoServicio = value; }
        }

        public string NombreProductoServicio
        {
            get { return _nombreProductoServicio; }
            set { _nombreProductoServicio = value; }
        }

        public string ReferenciaProducto
        {
            get { return _referenciaProducto; }
            set { _referenciaProducto = value; }
        }

        public int? IdFamiliaProducto
        {
            get { return _idFamiliaProducto; }
            set { _idFamiliaProducto = value; }
        }

        public int? IdMarcaProducto
        {
            get { return _idMarcaProducto; }
            set { _idMarcaProducto = value; }
        }

        #endregion

        #region Funciones Publicas

        /// <summary>
        /// Funcion publica que se encarga de realizar la consulta para obtener los productos por listas de precios que se encuentran en la base de datos.
        /// </summary>
        public void ConsultarProductosXListasPrecios()
        {
            // Sends every property as a parameter, including the text and grouping fields, and
            // then runs the query procedure through ConsultarComandoSP.
            string nombreSP = "ConsultarProductosXListasPrecios";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdListasPrecios", IdListasPrecios));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoItem", IdTipoItem));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProducto", IdProducto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdServicio", IdServicio));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PrecioLista", PrecioLista));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CodigoProducto", CodigoProducto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NombreProducto", NombreProducto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CodigoServicio", CodigoServicio));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NombreServicio", NombreServicio));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CodigoProductoServicio", CodigoProductoServicio));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NombreProductoServicio", NombreProductoServicio));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReferenciaProducto", ReferenciaProducto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFamiliaProducto", IdFamiliaProducto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdMarcaProducto", IdMarcaProducto));
            objConexion.SpName = nombreSP;
            objConexion.ConsultarComandoSP();

            // ModificarPrecioListaXProductoServicio reads the Automatica, PorAutomatica,
            // IdListasPrecios, IdTipoItem, IdProducto and IdServicio columns from the table copied
            // here.
            DT = objConexion.DT;
        }

        /// <summary>
        /// Funcion publica que se encarga de realizar el ingreso de productos por listas de precios.
        /// </summary>
        public void IngresarProductosXListasPrecios()
        {
            // Passes the row's ten own columns (ids, price and audit fields) to the insert
            // procedure, but not the descriptive fields.
            string nombreSP = "IngresarProductosXListasPrecios";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdListasPrecios", IdListasPrecios));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoItem", IdTipoItem));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProducto", IdProducto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdServicio", IdServicio));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PrecioLista", PrecioLista));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = nombreSP;
            objConexion.InsertarComandoSP();

            // Read IdGenerado only after this call; before it, the property holds -1 or the id
            // from an earlier insert on this instance.
            IdGenerado = objConexion.IdGenerado;
        }

        /// <summary>
        /// Funcion publica que se encarga de realizar la modificacion de productos por listas de precios.
        /// </summary>
        public void ModificarProductosXListasPrecios()
        {
            // Sends the same ten parameters as the insert, this time to the update procedure.
            string nombreSP = "ModificarProductosXListasPrecios";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdListasPrecios", IdListasPrecios));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoItem", IdTipoItem));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProducto", IdProducto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdServicio", IdServicio));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PrecioLista", PrecioLista));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = nombreSP;
            objConexion.ModificarComandoSP();

            // The value copied here is the count the connection reports for this update.
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Funcion publica que se encarga de realizar el eliminacion de productos por listas de precios.
        /// </summary>
        public void EliminarProductosXListasPrecios()
        {
            // Sends the same ten parameters as the update, so properties the caller left null are
            // still passed.
            string nombreSP = "EliminarProductosXListasPrecios";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdListasPrecios", IdListasPrecios));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoItem", IdTipoItem));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProducto", IdProducto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdServicio", IdServicio));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PrecioLista", PrecioLista));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = nombreSP;
            objConexion.EliminarComandoSP();

            FilasAfectadas = objConexion.FilasAfectadas;
        }

        //31-05-2024 Funcion para calcular el precio de lista con la ganancia automatica
        public decimal CalcularPreciosLista(decimal decPorAutomatica, decimal decPorIva, decimal decPrecioVenta)
        {
            // Percentages arrive as whole numbers and become fractions: with decPorAutomatica 10,
            // decPorIva 19 and decPrecioVenta 119, the fractions are 0.10 and 0.19, the net price
            // is 119 / 1.19 = 100, the deduction is 100 * 0.10 = 10, and the result is (100 - 10)
            // * 1.19 = 107.10.
            decimal decPorAutomaticaCalculado = decPorAutomatica / 100;
            decimal decPorIvaCalculado = decPorIva / 100;
            // Removes VAT from the sale price so the automatic percentage is taken off the net
            // amount; a decPorIva of -100 makes the divisor zero, and decimal division then throws
            // DivideByZeroException.
            decimal decPrecioNeto = decPrecioVenta / (1 + decPorIvaCalculado);
            decimal decPrecioCalculado = decPrecioNeto * decPorAutomaticaCalculado;

            // Adds VAT back and rounds to two decimals using decimal.Round's default banker's
            // rounding, so a midpoint such as 1.005 becomes 1.00. Up to decimal precision, the
            // value before rounding equals decPrecioVenta * (1 - decPorAutomatica / 100).
            return decimal.Round((decPrecioNeto - decPrecioCalculado) * (1 + decPorIvaCalculado),2);
            
        }

        //31-05-2024 Funcion para cambiar el precio de las listas que tienen el modif automatico en si
        public void ModificarPrecioListaXProductoServicio(decimal decPorIva, decimal decPrecioVenta, int intIdProductoServicio, int intIdTipoItem)
        {

            // Works on a new instance, so the caller's own properties and DT are left untouched;
            // the query and every update below run through this second object's connection.
            ProductosXListasPrecios objProXLis = new ProductosXListasPrecios();

            decimal decPorAuto;
            decimal decPorIVA;
            decimal decPrecio;
            decimal decCalculo;

            // The only filters set are the item type and either the product id or the service id;
            // if intIdTipoItem matches neither enum value, neither id is set and the query is
            // filtered by type alone.
            objProXLis.IdTipoItem = intIdTipoItem;
            if (intIdTipoItem == Convert.ToInt32(Enumeradores.TiposItemFacturaVenta.Producto)) 
                objProXLis.IdProducto = intIdProductoServicio;
            else if(intIdTipoItem == Convert.ToInt32(Enumeradores.TiposItemFacturaVenta.Servicio)) 
                objProXLis.IdServicio = intIdProductoServicio;

            objProXLis.ConsultarProductosXListasPrecios();

            // Walks the rows returned by the query; when there are no rows, no update is made.
            for (int i = 0; i < objProXLis.DT.Rows.Count; i++)
            {
                // Only lists flagged Automatica get a new price; Convert.ToBoolean cannot convert
                // a DBNull value, so every returned row needs a value in that column.
                if (System.Convert.ToBoolean(objProXLis.DT.Rows[i]["Automatica"]))
                {
                    // Copies the list and item keys from the current row into objProXLis, which
                    // still holds the values from the previous row; the update then sends these
                    // together with the recomputed price.
                    objProXLis.IdListasPrecios = Convert.ToInt32(objProXLis.DT.Rows[i]["IdListasPrecios"]);
                    objProXLis.IdTipoItem= Convert.ToInt32(objProXLis.DT.Rows[i]["IdTipoItem"]);
                    if (intIdTipoItem == Convert.ToInt32(Enumeradores.TiposItemFacturaVenta.Producto)) 
                        objProXLis.IdProducto = Convert.ToInt32(objProXLis.DT.Rows[i]["IdProducto"]);
                    else if (intIdTipoItem == Convert.ToInt32(Enumeradores.TiposItemFacturaVenta.Producto)) 
                        objProXLis.IdServicio = Convert.ToInt32(objProXLis.DT.Rows[i]["IdServicio"]);

                    // Applies the same formula as CalcularPreciosLista, but takes the automatic
                    // percentage from each row's PorAutomatica column: with a sale price of 119
                    // and 19% VAT, a list at 10 gets 107.10 and a list at 0 gets 119.00.
                    decPorAuto = Convert.ToDecimal(objProXLis.DT.Rows[i]["PorAutomatica"]) / 100;
                    decPorIVA = decPorIva / 100;
                    decPrecio = decPrecioVenta / (1 + decPorIVA);
                    decCalculo = decPrecio * decPorAuto;

                    objProXLis.PrecioLista = decimal.Round((decPrecio - decCalculo) * (1 + decPorIVA),2);
                    // Each flagged row makes its own update call, so FilasAfectadas on objProXLis
                    // reflects only the last one.
                    objProXLis.ModificarProductosXListasPrecios();

                }
            }
        }
        #endregion
    }
}
