/*
 * Maps voucher records to stored procedures the same way Usuarios does: callers set the public
 * properties, call one method, then read DT, IdGenerado, FilasAfectadas or a return value. Each
 * method adds its own subset of the properties as named parameters to the command of the
 * instance's single Conexion. It then names the procedure and runs it through the Conexion method
 * for queries, inserts or updates. The general query also sends paired lower and upper bounds for
 * dates, due dates and amounts. Each update path sends only the columns its operation touches.
 */
using System;
using Datos;
using System.Data.SqlClient;

namespace Logica {
    public class Vales {

        #region Variables Privadas

        /// <summary>
        /// Shared by every method on this instance. Each method that takes parameters adds them to
        /// this one object's command.
        /// </summary>
        private readonly Conexion objConexion = new Conexion();
        /// <summary>
        /// Starts as an empty table, so DT gives zero rows, not null, before any query copies its
        /// result.
        /// </summary>
        private System.Data.DataTable _dt = new System.Data.DataTable();
        /// <summary>
        /// Stays -1 until IngresarVales copies the key that Conexion reports.
        /// </summary>
        private int _idGenerado = -1;
        /// <summary>
        /// Stays -1 until ModificarVales, ModificarValesFacturaValorUsado or AnularVales copies the
        /// count from Conexion.
        /// </summary>
        private int _filasAfectadas = -1;
        /// <summary>
        /// A null in any nullable field becomes a parameter with a null Value, which SqlClient
        /// leaves out, so the procedure default applies.
        /// </summary>
        private int? _id = null;
        private string _numero = null;
        private int? _idCliente = null;
        private DateTime? _fecha = null;
        private DateTime? _fechaVencimiento = null;
        private decimal? _valor = null;
        /// <summary>
        /// Sent by ConsultarVales and IngresarVales. AnularVales does not read it.
        /// </summary>
        private bool? _anulado = null;
        private int? _idUsuarioInserto = null;
        private DateTime? _fechaInserto = null;
        private int? _idUsuarioModifico = null;
        private DateTime? _fechaModifico = null;
        /// <summary>
        /// FechaInicial, FechaFinal, the two Vencimiento bounds, and ValorInicial and ValorFinal
        /// below are range bounds. ConsultarVales sends all six, ConsultarValesXMedioPago sends
        /// FechaInicial and FechaFinal, and no insert or update sends any of them.
        /// </summary>
        private DateTime? _fechaInicial = null;
        private DateTime? _fechaFinal = null;
        private DateTime? _fechaInicialVencimiento = null;
        private DateTime? _fechaFinalVencimiento = null;
        /// <summary>
        /// Set together with ValorUsado. They are sent by ConsultarVales, IngresarVales and
        /// ModificarValesFacturaValorUsado, and ModificarVales leaves them out.
        /// </summary>
        private int? _idFacturaVentaUsado = null;
        private decimal? _valorUsado = null;
        private int? _idFacturaVentaGenerado = null;
        private int? _idNc = null;
        private decimal? _valorInicial = null;
        private decimal? _valorFinal = null;
        /// <summary>
        /// Held as text, not as a number, and sent unchanged only by ConsultarValesXMedioPago.
        /// </summary>
        private string _idUsuarios = null;
        #endregion

        #region Variables Publicas

        /// <summary>
        /// Assigned from the Conexion's table by ConsultarVales, ConsultarValesCantidadValor and
        /// ConsultarValesXMedioPago, but not by ConsultarValesProximoNum.
        /// </summary>
        public System.Data.DataTable DT {
            get { return _dt; }
            set { _dt = value; }
        }
        public int IdGenerado {
            get { return _idGenerado; }
            set { _idGenerado = value; }
        }
        public int FilasAfectadas {
            get { return _filasAfectadas; }
            set { _filasAfectadas = value; }
        }
        public int? Id {
            get { return _id; }
            set { _id = value; }
        }
        public string Numero {
            get { return _numero; }
            set { _numero = value; }
        }
        public int? IdCliente {
            get { return _idCliente; }
            set { _idCliente = value; }
        }
        public DateTime? Fecha {
            get { return _fecha; }
            set { _fecha = value; }
        }
        public DateTime? FechaVencimiento {
            get { return _fechaVencimiento; }
            set { _fechaVencimiento = value; }
        }
        public decimal? Valor {
            get { return _valor; }
            set { _valor = value; }
        }
        public bool? Anulado {
            get { return _anulado; }
            set { _anulado = value; }
        }
        public int? IdUsuarioInserto {
            get { return _idUsuarioInserto; }
            set { _idUsuarioInserto = value; }
        }
        public DateTime? FechaInserto {
            get { return _fechaInserto; }
            set { _fechaInserto = value; }
        }
        public int? IdUsuarioModifico {
            get { return _idUsuarioModifico; }
            set { _idUsuarioModifico = value; }
        }
        public DateTime? FechaModifico {
            get { return _fechaModifico; }
            set { _fechaModifico = value; }
        }
        public DateTime? FechaInicial {
            get { return _fechaInicial; }
            set { _fechaInicial = value; }
        }
        public DateTime? FechaFinal {
            get { return _fechaFinal; }
            set { _fechaFinal = value; }
        }
        public DateTime? FechaInicialVencimiento {
            get { return _fechaInicialVencimiento; }
            set { _fechaInicialVencimiento = value; }
        }
        public DateTime? FechaFinalVencimiento {
            get { return _fechaFinalVencimiento; }
            set { _fechaFinalVencimiento = value; }
        }
        public int? IdFacturaVentaUsado {
            get { return _idFacturaVentaUsado; }
            set { _idFacturaVentaUsado = value; }
        }
        public decimal? ValorUsado {
            get { return _valorUsado; }
            set { _valorUsado = value; }
        }
        public int? IdFacturaVentaGenerado {
            get { return _idFacturaVentaGenerado; }
            set { _idFacturaVentaGenerado = value; }
        }
        public int? IdNc {
            get { return _idNc; }
            set { _idNc = value; }
        }
        public decimal? ValorInicial {
            get { return _valorInicial; }
            set { _valorInicial = value; }
        }
        public decimal? ValorFinal {
            get { return _valorFinal; }
            set { _valorFinal = value; }
        }
        public string IdUsuarios {
            get { return _idUsuarios; }
            set { _idUsuarios = value; }
        }

        #endregion

        #region Consultas

        /// <summary>
        /// Sends fifteen voucher fields plus the six range bounds, all without trimming or case
        /// change. Numero is therefore passed exactly as typed here ("v-12"), while IngresarVales
        /// sends it uppercased ("V-12"). Values left null are not sent, so the procedure defaults
        /// decide how unset filters behave.
        /// </summary>
        public void ConsultarVales() {
            string spName = ("ConsultarVales");
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", this.Id));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Numero", this.Numero));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdCliente", this.IdCliente));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Fecha", this.Fecha));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaVencimiento", this.FechaVencimiento));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Valor", this.Valor));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Anulado", this.Anulado));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdFacturaVentaUsado", this.IdFacturaVentaUsado));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorUsado", this.ValorUsado));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdFacturaVentaGenerado", this.IdFacturaVentaGenerado));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdNc", this.IdNc));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", this.FechaInserto));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", this.FechaModifico));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInicial", this.FechaInicial));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaFinal", this.FechaFinal));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInicialVencimiento", this.FechaInicialVencimiento));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaFinalVencimiento", this.FechaFinalVencimiento));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorInicial", this.ValorInicial));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorFinal", this.ValorFinal));
            this.objConexion.SpName = spName;
            this.objConexion.ConsultarComandoSP();
            // Copied only after ConsultarComandoSP returns. If that call throws, DT keeps its
            // previous table.
            this.DT = this.objConexion.DT;
        }
        #endregion

        #region Inserciones

        /// <summary>
        /// Sends the same fifteen fields as the query, with the range bounds excluded, then copies
        /// the key that Conexion reports into IdGenerado.
        /// </summary>
        public void IngresarVales() {
            string spName = ("IngresarVales");
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", this.Id));
            // Null and all-blank input both become null, so a Numero of only spaces is not sent at
            // all. Otherwise the value is trimmed and uppercased, so " v-12 " becomes "V-12". No
            // cast is needed here because the other branch is already a string.
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Numero", this.Numero != null && this.Numero.Trim() != "" ? this.Numero.Trim().ToUpper() : null));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdCliente", this.IdCliente));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Fecha", this.Fecha));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaVencimiento", this.FechaVencimiento));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Valor", this.Valor));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Anulado", this.Anulado));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdFacturaVentaUsado", this.IdFacturaVentaUsado));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdFacturaVentaGenerado", this.IdFacturaVentaGenerado));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdNc", this.IdNc));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorUsado", this.ValorUsado));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", this.FechaInserto));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", this.FechaModifico));
            this.objConexion.SpName = spName;
            this.objConexion.InsertarComandoSP();
            // Skipped if InsertarComandoSP throws, leaving IdGenerado at its earlier value, which
            // is -1 on a fresh instance.
            this.IdGenerado = this.objConexion.IdGenerado;
        }
        #endregion

        #region Modificaciones

        /// <summary>
        /// Sends only Id, IdCliente, Fecha, FechaVencimiento, Valor and the two modifier fields.
        /// Numero, Anulado and the usage fields are not sent by this method. Usage goes through
        /// ModificarValesFacturaValorUsado and cancellation through AnularVales.
        /// </summary>
        public void ModificarVales() {

            string spName = "";

            spName = ("ModificarVales");
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", this.Id));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdCliente", this.IdCliente));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Fecha", this.Fecha));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaVencimiento", this.FechaVencimiento));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Valor", this.Valor));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", this.FechaModifico));
            this.objConexion.SpName = spName;
            this.objConexion.ModificarComandoSP();
            // Reports the count from Conexion. If ModificarComandoSP throws, the earlier value
            // stays.
            this.FilasAfectadas = this.objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Sends only Id, IdFacturaVentaUsado, ValorUsado and IdUsuarioModifico. Unlike
        /// ModificarVales, it sends no FechaModifico, so the procedure default applies to that
        /// value. The result is read through FilasAfectadas.
        /// </summary>
        public void ModificarValesFacturaValorUsado() {
            string spName = "";
            
            spName = ("ModificarValesFacturaValorUsado");
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", this.Id));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdFacturaVentaUsado", this.IdFacturaVentaUsado));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorUsado", this.ValorUsado));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            this.objConexion.SpName = spName;
            this.objConexion.ModificarComandoSP();
            this.FilasAfectadas = this.objConexion.FilasAfectadas;
        }
        #endregion

        #region Otros
        /// <summary>
        /// Adds no parameters and returns the first row's ProximoNumero as an int, or 1 when the
        /// query returns no rows. The rows are read straight from Conexion and are not copied into
        /// DT, so DT keeps whatever an earlier query left there.
        /// </summary>
        public int ConsultarValesProximoNum() {
            string spName = ("ConsultarValesProximoNum");
            this.objConexion.SpName = spName;
            this.objConexion.ConsultarComandoSP();
            if (this.objConexion.DT.Rows.Count > 0) {
                // The value goes through ToString before Convert.ToInt32, so its text form must
                // parse as an integer: a column value of 57 becomes "57" and then 57. Any row
                // after the first is ignored.
                return Convert.ToInt32(this.objConexion.DT.Rows[0]["ProximoNumero"].ToString());
            } else {
                // An empty result yields 1 as the next number.
                return 1;
            }
        }

        /// <summary>
        /// Sends only IdCliente and leaves the returned rows in DT. The columns and totals come
        /// from the procedure.
        /// </summary>
        public void ConsultarValesCantidadValor() {
            string spName = ("ConsultarValesCantidadValor");
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdCliente", this.IdCliente));
            this.objConexion.SpName = spName;
            this.objConexion.ConsultarComandoSP();
            this.DT = this.objConexion.DT;
        }

        /// <summary>
        /// Sends the FechaInicial–FechaFinal bounds and the IdUsuarios text. A bound left null is
        /// not sent, so the procedure default applies in its place.
        /// </summary>
        public void ConsultarValesXMedioPago() {
            string spName = ("ConsultarValesXMedioPago");
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInicial", this.FechaInicial));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaFinal", this.FechaFinal));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarios", this.IdUsuarios));
            this.objConexion.SpName = spName;
            this.objConexion.ConsultarComandoSP();
            this.DT = this.objConexion.DT;
        }

        /// <summary>
        /// Sends only Id and IdUsuarioModifico and runs through ModificarComandoSP, so the result
        /// arrives in FilasAfectadas like any other update. The Anulado property is not read here.
        /// </summary>
        public void AnularVales() {
            string spName = "";

            spName = ("AnularVales");
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", this.Id));
            this.objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            this.objConexion.SpName = spName;
            this.objConexion.ModificarComandoSP();
            // Skipped if ModificarComandoSP throws, leaving FilasAfectadas at its earlier value,
            // which is -1 on a fresh instance.
            this.FilasAfectadas = this.objConexion.FilasAfectadas;
        }
        #endregion
    }
}
