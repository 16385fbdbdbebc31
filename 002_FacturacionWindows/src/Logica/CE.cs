/*
 * Holds the fields of one CE record, plus search filters, as nullable properties and moves them to
 * and from SQL Server stored procedures through a private Datos.Conexion. Each public method
 * copies a chosen subset of the properties into SqlParameters on objConexion.ObjComando, sets
 * SpName, runs one Conexion execute method, and copies the outcome into DT, IdGenerado or
 * FilasAfectadas. Callers set the properties first, call one method, then read the matching result
 * property. ModificarCEFacturaCompraContado reads the stored record through a second CE instance
 * before writing, then updates the related CEDetalle row.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Windows;

namespace Logica
{
    /// <summary>
    /// Every property is a plain accessor over a backing field, with no validation. A property left
    /// null becomes a SqlParameter whose Value is null, not DBNull.Value. ADO.NET treats that as a
    /// parameter that was not supplied, so the procedure's own default for it decides, instead of
    /// an explicit SQL NULL being sent.
    /// </summary>
    public class CE
    {
        /// <summary>
        /// Nothing is set up here because the field initializers already give each instance its own
        /// Datos.Conexion and an empty DataTable.
        /// </summary>
        public CE()
        {
        }
        #region "Variables"
        /// <summary>
        /// Each CE instance owns this Conexion. Every method adds its parameters to this one
        /// ObjComando, and the execute call at the end of the method sends that parameter list
        /// together with the procedure named in SpName.
        /// </summary>
        Datos.Conexion objConexion = new Datos.Conexion();

        /// <summary>
        /// Starts as an empty table, so DT is not null before any query unless a caller assigns
        /// null. ConsultarCE and ConsultarCEGastosXConcepto replace it with objConexion.DT once
        /// their query returns.
        /// </summary>
        DataTable _dt = new DataTable();
        public DataTable DT
        {
            get { return _dt; }
            set { _dt = value; }
        }

        /// <summary>
        /// Stays -1 until IngresarCE copies objConexion.IdGenerado into it, so a fresh instance
        /// reads -1 before any insert.
        /// </summary>
        int _idGenerado = -1;
        public int IdGenerado
        {
            get { return _idGenerado; }
            set { _idGenerado = value; }
        }

        /// <summary>
        /// Stays -1 until ModificarCE, AnularCE or AnularCEXIdFactura copies
        /// objConexion.FilasAfectadas into it. ModificarCEFacturaCompraContado leaves it unchanged.
        /// </summary>
        int _filasAfectadas = -1;
        public int FilasAfectadas
        {
            get { return _filasAfectadas; }
            set { _filasAfectadas = value; }
        }

        /// <summary>
        /// Sent by ConsultarCE, IngresarCE, ModificarCE and AnularCE. AnularCE sends nothing else
        /// but the modifying user and date.
        /// </summary>
        int? _id = null;
        public int? Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Sent by ConsultarCE, IngresarCE, ModificarCE and ConsultarCEProximoNum.
        /// ConsultarCEProximoNum sends it alone and also hands it to ParametrosSistema for its
        /// fallback lookup.
        /// </summary>
        int? _idEmpresa = null;
        public int? IdEmpresa
        {
            get { return _idEmpresa; }
            set { _idEmpresa = value; }
        }

        /// <summary>
        /// IngresarCE and ModificarCE send it trimmed and upper-cased, so " ce-15 " goes out as
        /// "CE-15". ConsultarCE sends it exactly as set, so a padded or lower-case search value
        /// reaches the procedure as typed.
        /// </summary>
        string _numero = null;
        public string Numero
        {
            get { return _numero; }
            set { _numero = value; }
        }

        /// <summary>
        /// Sent by ConsultarCE, IngresarCE and ModificarCE. It is also the only date
        /// ModificarCEFacturaCompraContado sends for the record itself.
        /// </summary>
        DateTime? _fecha = null;
        public DateTime? Fecha
        {
            get { return _fecha; }
            set { _fecha = value; }
        }

        /// <summary>
        /// Normalized with Trim and ToUpper on insert and update, like Numero; ConsultarCE sends it
        /// raw.
        /// </summary>
        string _numCheque = null;
        public string NumCheque
        {
            get { return _numCheque; }
            set { _numCheque = value; }
        }

        /// <summary>
        /// In ModificarCEFacturaCompraContado this is replaced by Total when the stored record has
        /// a non-zero ValorCheque.
        /// </summary>
        decimal? _valorCheque = null;
        public decimal? ValorCheque
        {
            get { return _valorCheque; }
            set { _valorCheque = value; }
        }

        int? _idCuentaBancoCheque = null;
        public int? IdCuentaBancoCheque
        {
            get { return _idCuentaBancoCheque; }
            set { _idCuentaBancoCheque = value; }
        }

        /// <summary>
        /// Trimmed and upper-cased on insert and update only.
        /// </summary>
        string _sucursalCheque = null;
        public string SucursalCheque
        {
            get { return _sucursalCheque; }
            set { _sucursalCheque = value; }
        }

        /// <summary>
        /// Cash amount. Together with ValorCheque it is one of only two amounts, alongside Total,
        /// that ModificarCE sends.
        /// </summary>
        decimal? _efectivo = null;
        public decimal? Efectivo
        {
            get { return _efectivo; }
            set { _efectivo = value; }
        }

        /// <summary>
        /// TDebito through BonosRegalo are payment-method amounts. Among this class's methods, only
        /// IngresarCE and ModificarCEFacturaCompraContado send them, and the latter may overwrite
        /// them with Total before sending.
        /// </summary>
        decimal? _tDebito = null;
        public decimal? TDebito
        {
            get { return _tDebito; }
            set { _tDebito = value; }
        }

        decimal? _tCredito = null;
        public decimal? TCredito
        {
            get { return _tCredito; }
            set { _tCredito = value; }
        }

        decimal? _tBonos = null;
        public decimal? TBonos
        {
            get { return _tBonos; }
            set { _tBonos = value; }
        }

        decimal? _visaCredito = null;
        public decimal? VisaCredito
        {
            get { return _visaCredito; }
            set { _visaCredito = value; }
        }

        decimal? _CuentaCuatro = null;
        public decimal? CuentaCuatro
        {
            get { return _CuentaCuatro; }
            set { _CuentaCuatro = value; }
        }

        decimal? _CuentaDos = null;
        public decimal? CuentaDos
        {
            get { return _CuentaDos; }
            set { _CuentaDos = value; }
        }

        decimal? _CuentaUno = null;
        public decimal? CuentaUno
        {
            get { return _CuentaUno; }
            set { _CuentaUno = value; }
        }

        decimal? _falabellaCredito = null;
        public decimal? FalabellaCredito
        {
            get { return _falabellaCredito; }
            set { _falabellaCredito = value; }
        }

        decimal? _falabellaDebito = null;
        public decimal? FalabellaDebito
        {
            get { return _falabellaDebito; }
            set { _falabellaDebito = value; }
        }

        decimal? _Nequi = null;
        public decimal? Nequi
        {
            get { return _Nequi; }
            set { _Nequi = value; }
        }

        decimal? _CuentaTres = null;
        public decimal? CuentaTres
        {
            get { return _CuentaTres; }
            set { _CuentaTres = value; }
        }

        decimal? _DaviPlata = null;
        public decimal? DaviPlata
        {
            get { return _DaviPlata; }
            set { _DaviPlata = value; }
        }

        decimal? _codensaCredito = null;
        public decimal? CodensaCredito
        {
            get { return _codensaCredito; }
            set { _codensaCredito = value; }
        }

        decimal? _CuentaCinco = null;
        public decimal? CuentaCinco
        {
            get { return _CuentaCinco; }
            set { _CuentaCinco = value; }
        }

        decimal? _bonosSodexho = null;
        public decimal? BonosSodexho
        {
            get { return _bonosSodexho; }
            set { _bonosSodexho = value; }
        }

        decimal? _bonosBigPass = null;
        public decimal? BonosBigPass
        {
            get { return _bonosBigPass; }
            set { _bonosBigPass = value; }
        }

        decimal? _bonosRegalo = null;
        public decimal? BonosRegalo
        {
            get { return _bonosRegalo; }
            set { _bonosRegalo = value; }
        }

        /// <summary>
        /// The four employee ids are sent by ConsultarCE, IngresarCE and ModificarCE, and by no
        /// other method.
        /// </summary>
        int? _idEmpleadoElaboro = null;
        public int? IdEmpleadoElaboro
        {
            get { return _idEmpleadoElaboro; }
            set { _idEmpleadoElaboro = value; }
        }

        int? _idEmpleadoReviso = null;
        public int? IdEmpleadoReviso
        {
            get { return _idEmpleadoReviso; }
            set { _idEmpleadoReviso = value; }
        }

        int? _idEmpleadoAprobo = null;
        public int? IdEmpleadoAprobo
        {
            get { return _idEmpleadoAprobo; }
            set { _idEmpleadoAprobo = value; }
        }

        int? _idEmpleadoContabilizo = null;
        public int? IdEmpleadoContabilizo
        {
            get { return _idEmpleadoContabilizo; }
            set { _idEmpleadoContabilizo = value; }
        }

        /// <summary>
        /// ModificarCEFacturaCompraContado sends IdPagadoA but not IdTipoPagadoA. The other write
        /// methods send both.
        /// </summary>
        int? _idTipoPagadoA = null;
        public int? IdTipoPagadoA
        {
            get { return _idTipoPagadoA; }
            set { _idTipoPagadoA = value; }
        }

        int? _idPagadoA = null;
        public int? IdPagadoA
        {
            get { return _idPagadoA; }
            set { _idPagadoA = value; }
        }

        /// <summary>
        /// The two string fields in this payee-identity group, NunIdentidadOtro and OtroPagadoA,
        /// are trimmed and upper-cased on insert and update; ConsultarCE sends them unchanged.
        /// </summary>
        int? _idTipoIdentidadOtro = null;
        public int? IdTipoIdentidadOtro
        {
            get { return _idTipoIdentidadOtro; }
            set { _idTipoIdentidadOtro = value; }
        }

        string _nunIdentidadOtro = null;
        public string NunIdentidadOtro
        {
            get { return _nunIdentidadOtro; }
            set { _nunIdentidadOtro = value; }
        }

        string _otroPagadoA = null;
        public string OtroPagadoA
        {
            get { return _otroPagadoA; }
            set { _otroPagadoA = value; }
        }

        /// <summary>
        /// Upper-cased and trimmed for every CE write procedure. ModificarCEFacturaCompraContado
        /// passes it to CEDetalle.Concepto as set, without that normalization.
        /// </summary>
        string _observaciones = null;
        public string Observaciones
        {
            get { return _observaciones; }
            set { _observaciones = value; }
        }

        /// <summary>
        /// Sent by ConsultarCE, IngresarCE, ModificarCE and ModificarCEFacturaCompraContado.
        /// </summary>
        int? _idProyecto = null;
        public int? IdProyecto
        {
            get { return _idProyecto; }
            set { _idProyecto = value; }
        }

        /// <summary>
        /// In ModificarCEFacturaCompraContado this value is sent itself, copied into each payment
        /// property whose stored column is non-zero, and passed to CEDetalle as Valor.
        /// </summary>
        decimal? _total = null;
        public decimal? Total
        {
            get { return _total; }
            set { _total = value; }
        }

        /// <summary>
        /// Sent by ConsultarCE, IngresarCE and ModificarCE. AnularCE does not send it and does not
        /// change it on this instance.
        /// </summary>
        bool? _anulado = null;
        public bool? Anulado
        {
            get { return _anulado; }
            set { _anulado = value; }
        }

        int? _idCiudad = null;
        public int? IdCiudad
        {
            get { return _idCiudad; }
            set { _idCiudad = value; }
        }

        /// <summary>
        /// ModificarCEFacturaCompraContado uses it to find both the stored record and the detail
        /// row. AnularCEXIdFactura sends it under the parameter name IdFacturaCompra.
        /// </summary>
        int? _idFactura = null;
        public int? IdFactura
        {
            get { return _idFactura; }
            set { _idFactura = value; }
        }

        /// <summary>
        /// Only ConsultarCE sends this; no write method passes it.
        /// </summary>
        int? _idFacturaVenta = null;
        public int? IdFacturaVenta
        {
            get { return _idFacturaVenta; }
            set { _idFacturaVenta = value; }
        }

        /// <summary>
        /// Sent only by ConsultarCE and IngresarCE; ModificarCE cannot change it.
        /// </summary>
        bool? _inicialFactura = null;
        public bool? InicialFactura
        {
            get { return _inicialFactura; }
            set { _inicialFactura = value; }
        }

        /// <summary>
        /// Sent by IngresarCE and ModificarCE; ConsultarCE does not filter on it.
        /// </summary>
        DateTime? _fechaCheque = null;
        public DateTime? FechaCheque
        {
            get { return _fechaCheque; }
            set { _fechaCheque = value; }
        }

        /// <summary>
        /// None of the methods fill these audit values, so the caller must set the user ids and
        /// dates before a write. ModificarCEFacturaCompraContado and AnularCEXIdFactura send only
        /// IdUsuarioModifico from this group.
        /// </summary>
        int? _idUsuarioInserto = null;
        public int? IdUsuarioInserto
        {
            get { return _idUsuarioInserto; }
            set { _idUsuarioInserto = value; }
        }

        DateTime? _fechaInserto = null;
        public DateTime? FechaInserto
        {
            get { return _fechaInserto; }
            set { _fechaInserto = value; }
        }

        int? _idUsuarioModifico = null;
        public int? IdUsuarioModifico
        {
            get { return _idUsuarioModifico; }
            set { _idUsuarioModifico = value; }
        }

        DateTime? _fechaModifico = null;
        public DateTime? FechaModifico
        {
            get { return _fechaModifico; }
            set { _fechaModifico = value; }
        }

        /// <summary>
        /// FechaInicial through TotalFinal are range bounds sent only by ConsultarCE. The date pair
        /// is also sent by ConsultarCEGastosXConcepto, and no write method uses any of them.
        /// </summary>
        DateTime? _fechaInicial = null;
        public DateTime? FechaInicial
        {
            get { return _fechaInicial; }
            set { _fechaInicial = value; }
        }

        DateTime? _fechaFinal = null;
        public DateTime? FechaFinal
        {
            get { return _fechaFinal; }
            set { _fechaFinal = value; }
        }

        decimal? _totalInicial = null;
        public decimal? TotalInicial
        {
            get { return _totalInicial; }
            set { _totalInicial = value; }
        }

        decimal? _totalFinal = null;
        public decimal? TotalFinal
        {
            get { return _totalFinal; }
            set { _totalFinal = value; }
        }

        /// <summary>
        /// Sent by ConsultarCE, IngresarCE and ModificarCE.
        /// </summary>
        int? _idNc = null;
        public int? IdNc
        {
            get { return _idNc; }
            set { _idNc = value; }
        }

        /// <summary>
        /// Passed to ConsultarCE as a single string parameter, unchanged.
        /// </summary>
        string _idConceptosContables = null;
        public string IdConceptosContables
        {
            get { return _idConceptosContables; }
            set { _idConceptosContables = value; }
        }

        /// <summary>
        /// Sent only by ConsultarCE, unchanged, in the same call as Numero, so both filters reach
        /// the procedure together.
        /// </summary>
        string _numeroExacto = null;
        public string NumeroExacto
        {
            get { return _numeroExacto; }
            set { _numeroExacto = value; }
        }

        /// <summary>
        /// Sent only by ConsultarCEGastosXConcepto, as one unchanged string.
        /// </summary>
        string _idUsuarios = null;
        public string IdUsuarios
        {
            get { return _idUsuarios; }
            set { _idUsuarios = value; }
        }
        #endregion

        #region "Procedimientos Almacenados"
        /// <summary>
        /// Sends every filter property, null ones included, to the ConsultarCE procedure and
        /// replaces DT with the result. With nothing set, every parameter goes out as not supplied
        /// and the procedure defaults decide which rows return. The payment-method breakdown and
        /// FechaCheque are not sent as filters.
        /// </summary>
        public void ConsultarCE()
        {
            string pNomSp = "ConsultarCE";

            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Numero", Numero));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Fecha", Fecha));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("NumCheque", NumCheque));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorCheque", ValorCheque));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdCuentaBancoCheque", IdCuentaBancoCheque));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("SucursalCheque", SucursalCheque));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Efectivo", Efectivo));            
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdEmpleadoElaboro", IdEmpleadoElaboro));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdEmpleadoReviso", IdEmpleadoReviso));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdEmpleadoAprobo", IdEmpleadoAprobo));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdEmpleadoContabilizo", IdEmpleadoContabilizo));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdTipoPagadoA", IdTipoPagadoA));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdPagadoA", IdPagadoA));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdTipoIdentidadOtro", IdTipoIdentidadOtro));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("NunIdentidadOtro", NunIdentidadOtro));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("OtroPagadoA", OtroPagadoA));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Observaciones", Observaciones));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdProyecto", IdProyecto));            
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Total", Total));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Anulado", Anulado));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdCiudad", IdCiudad));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdFactura", IdFactura));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdFacturaVenta", IdFacturaVenta));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdNc", IdNc));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("InicialFactura", InicialFactura));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInicial", FechaInicial));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaFinal", FechaFinal));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("TotalInicial", TotalInicial));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("TotalFinal", TotalFinal));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdConceptosContables", IdConceptosContables));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("NumeroExacto", NumeroExacto));

            // The execute call below runs the procedure named here with the parameters added
            // above.
            objConexion.SpName = pNomSp;
            objConexion.ConsultarComandoSP();
            // This line only runs after ConsultarComandoSP returns, so if the query throws, DT
            // keeps its previous table.
            DT = objConexion.DT;
        }


        /// <summary>
        /// Sends the full record, including the payment-method breakdown, to IngresarCE. It
        /// normalizes the free-text fields with Trim and ToUpper, then copies
        /// objConexion.IdGenerado into IdGenerado.
        /// </summary>
        public void IngresarCE()
        {
            string pNomSp = "IngresarCE";

            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdEmpresa", IdEmpresa));
            // On the null branch, the (String) cast only gives both ternary branches the string
            // type, so null is still passed. On the other branch, "  ab12 " becomes "AB12".
            // ToUpper uses the current culture.
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Numero", (Numero == null ? (String)Numero : Numero.Trim().ToUpper())));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Fecha", Fecha));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("NumCheque", (NumCheque == null ? (String)NumCheque : NumCheque.Trim().ToUpper())));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorCheque", ValorCheque));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdCuentaBancoCheque", IdCuentaBancoCheque));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("SucursalCheque", (SucursalCheque == null ? (String)SucursalCheque : SucursalCheque.Trim().ToUpper())));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Efectivo", Efectivo));

            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdEmpleadoElaboro", IdEmpleadoElaboro));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdEmpleadoReviso", IdEmpleadoReviso));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdEmpleadoAprobo", IdEmpleadoAprobo));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdEmpleadoContabilizo", IdEmpleadoContabilizo));

            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdTipoPagadoA", IdTipoPagadoA));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdPagadoA", IdPagadoA));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdTipoIdentidadOtro", IdTipoIdentidadOtro));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("NunIdentidadOtro", (NunIdentidadOtro == null ? (String)NunIdentidadOtro : NunIdentidadOtro.Trim().ToUpper())));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("OtroPagadoA", (OtroPagadoA == null ? (String)OtroPagadoA : OtroPagadoA.Trim().ToUpper())));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Observaciones", (Observaciones == null ? (String)Observaciones : Observaciones.Trim().ToUpper())));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdProyecto", IdProyecto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdFactura", IdFactura));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdNc", IdNc));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("InicialFactura", InicialFactura));

            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Total", Total));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Anulado", Anulado));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdCiudad", IdCiudad));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaCheque", FechaCheque));
            
            // This is the only point where a new record's breakdown amounts are sent. ModificarCE
            // has no counterpart for them.
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("TDebito", TDebito));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("TCredito", TCredito));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("TBonos", TBonos));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("VisaCredito", VisaCredito));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("CuentaCuatro", CuentaCuatro));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("CuentaDos", CuentaDos));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("CuentaUno", CuentaUno));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FalabellaCredito", FalabellaCredito));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FalabellaDebito", FalabellaDebito));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Nequi", Nequi));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("CuentaTres", CuentaTres));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("DaviPlata", DaviPlata));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("CodensaCredito", CodensaCredito));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("CuentaCinco", CuentaCinco)); 
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("BonosSodexho", BonosSodexho));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("BonosBigpass", BonosBigPass));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("BonosRegalo", BonosRegalo));

            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = pNomSp;
            objConexion.InsertarComandoSP();
            // Read only after InsertarComandoSP returns; if the insert throws, IdGenerado keeps
            // its previous value, which is -1 on a fresh instance.
            IdGenerado = objConexion.IdGenerado;            
        }
            

        /// <summary>
        /// Sends the same identity, cheque, cash, payee, text and audit fields as IngresarCE, with
        /// the same Trim and ToUpper normalization. It sends no payment-method breakdown, no
        /// InicialFactura and no IdFacturaVenta, then stores the affected-row count.
        /// </summary>
        public void ModificarCE()
        {
            string pNomSp = "ModificarCE";

            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Numero", (Numero == null ? (String)Numero : Numero.Trim().ToUpper())));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Fecha", Fecha));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("NumCheque", (NumCheque == null ? (String)NumCheque : NumCheque.Trim().ToUpper())));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorCheque", ValorCheque));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdCuentaBancoCheque", IdCuentaBancoCheque));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("SucursalCheque", (SucursalCheque == null ? (String)SucursalCheque : SucursalCheque.Trim().ToUpper())));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Efectivo", Efectivo));

            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdEmpleadoElaboro", IdEmpleadoElaboro));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdEmpleadoReviso", IdEmpleadoReviso));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdEmpleadoAprobo", IdEmpleadoAprobo));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdEmpleadoContabilizo", IdEmpleadoContabilizo));

            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdTipoPagadoA", IdTipoPagadoA));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdPagadoA", IdPagadoA));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdTipoIdentidadOtro", IdTipoIdentidadOtro));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("NunIdentidadOtro", (NunIdentidadOtro == null ? (String)NunIdentidadOtro : NunIdentidadOtro.Trim().ToUpper())));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("OtroPagadoA", (OtroPagadoA == null ? (String)OtroPagadoA : OtroPagadoA.Trim().ToUpper())));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Observaciones", (Observaciones == null ? (String)Observaciones : Observaciones.Trim().ToUpper())));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdProyecto", IdProyecto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdFactura", IdFactura));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdNc", IdNc));

            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Total", Total));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Anulado", Anulado));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdCiudad", IdCiudad));

            // FechaCheque is sent here but not by ConsultarCE, so it can be written yet not used
            // as a filter.
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaCheque", FechaCheque));

            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = pNomSp;
            objConexion.ModificarComandoSP();
            // Copied only after ModificarComandoSP returns; if that call throws, FilasAfectadas
            // keeps its previous value.
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Returns the next number for IdEmpresa. It uses the ProximoNumero column of the first
        /// returned row, or, when the procedure returns no rows, the CeInicial value from
        /// ParametrosSistema for the same company. A row with ProximoNumero 42 yields 42; no row
        /// and CeInicial 1 yields 1. DT on this instance is not updated.
        /// </summary>
        public int ConsultarCEProximoNum()
        {
            string pNomSp = "ConsultarCEProximoNum";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdEmpresa", IdEmpresa));            
            objConexion.SpName = pNomSp;
            objConexion.ConsultarComandoSP();
            // Only an empty result triggers the fallback. A row whose ProximoNumero is NULL still
            // takes the first branch.
            if (objConexion.DT.Rows.Count > 0)
            {
                // The cell goes through ToString before Convert.ToInt32. A DBNull cell therefore
                // becomes an empty string, which Convert.ToInt32 rejects with a FormatException,
                // and "42" converts to 42.
                return Convert.ToInt32(objConexion.DT.Rows[0]["ProximoNumero"].ToString());
            }
            else 
            {
                // A separate ParametrosSistema object runs its own query for the same company.
                Logica.ParametrosSistema objParametrosSistema = new ParametrosSistema();
                objParametrosSistema.IdEmpresa = IdEmpresa;
                objParametrosSistema.ConsultarParametrosSistema();
                // Only the first row is read, so the parameters query must return at least one row
                // for IdEmpresa, or Rows[0] throws.
                return Convert.ToInt32(objParametrosSistema.DT.Rows[0]["CeInicial"].ToString());
            }
            

        }


        /// <summary>
        /// Sends only Id and the modifying user and date. Whatever cancelling changes is decided by
        /// the procedure, and Anulado on this instance is neither sent nor updated.
        /// </summary>
        public void AnularCE()
        {
            string pNomSp = "AnularCE";

            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));            
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));            
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = pNomSp;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }


        /// <summary>
        /// Targets records by invoice rather than by Id. No modification date is sent, only the
        /// user, and FilasAfectadas receives whatever count Conexion reports.
        /// </summary>
        public void AnularCEXIdFactura()
        {
            string pNomSp = "AnularCEXIdFactura";

            // The property IdFactura is sent under the parameter name IdFacturaCompra, which this
            // procedure expects.
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdFacturaCompra", IdFactura));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));

            objConexion.SpName = pNomSp;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        } 

        /// <summary>
        /// Updates the CE tied to IdFactura, then the matching CEDetalle row. Each payment column
        /// that is non-zero in the stored record carries the new Total. Before calling, set
        /// IdFactura, Fecha, Total, IdPagadoA, Observaciones, IdProyecto and IdUsuarioModifico. As
        /// a side effect, matching payment properties on this instance are overwritten with Total
        /// and stay that way after the call.
        /// </summary>
        public void ModificarCEFacturaCompraContado()
        {
            string pNomSp = "ModificarCEFacturaCompraContado";
            //Primero traigo los datos del ce y los agrego al ce
            Logica.CE objCE = new CE();
            // The lookup runs on a new CE with its own Conexion, so its query parameters never mix
            // with those added to this instance's command below. Only IdFactura is set, so every
            // other filter goes out as not supplied.
            objCE.IdFactura = this.IdFactura;
            // Every later Rows[0] access needs this lookup to return a row. If it returns none, an
            // IndexOutOfRangeException stops the method before either update runs.
            objCE.ConsultarCE();

            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Fecha", Fecha));
            // ToString of a DBNull cell is an empty string, so this test skips NULL columns before
            // Convert.ToDecimal, which would throw on DBNull.
            if (objCE.DT.Rows[0]["ValorCheque"].ToString() != "")
            {
                if (Convert.ToDecimal(objCE.DT.Rows[0]["ValorCheque"]) != 0)
                {
                    // With stored ValorCheque 200000 and new Total 250000, this sends 250000. With
                    // a stored 0 or NULL, ValorCheque stays as the caller set it, null by default,
                    // so it goes out as not supplied.
                    ValorCheque = Total;
                }
            }
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorCheque", ValorCheque));
            if (objCE.DT.Rows[0]["Efectivo"].ToString() != "")
            {
                if (Convert.ToDecimal(objCE.DT.Rows[0]["Efectivo"]) != 0)
                {
                    // Same rule for cash: stored Efectivo 120000 with Total 150000 sends 150000,
                    // while a stored 0 sends the caller's own Efectivo value.
                    Efectivo = Total;
                }
            }
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Efectivo", Efectivo));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdPagadoA", IdPagadoA));
            // The trimmed, upper-cased form goes only to this procedure; the CEDetalle update
            // below receives Observaciones untouched.
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Observaciones", (Observaciones == null ? (String)Observaciones : Observaciones.Trim().ToUpper())));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdProyecto", IdProyecto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Total", Total));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdFactura", IdFactura));
            // Every remaining payment column, from TDebito to BonosRegalo, repeats the same two
            // tests against the stored row before its parameter is added.
            if (objCE.DT.Rows[0]["TDebito"].ToString() != "")
            {
                if (Convert.ToDecimal(objCE.DT.Rows[0]["TDebito"]) != 0)
                {
                    TDebito = Total;
                }
            }
            // Each parameter is added after its property may have been replaced, so the value sent
            // is the post-test one.
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("TDebito",TDebito));
            if (objCE.DT.Rows[0]["TCredito"].ToString() != "")
            {
                if (Convert.ToDecimal(objCE.DT.Rows[0]["TCredito"]) != 0)
                {
                    TCredito = Total;
                }
            }
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("TCredito", TCredito));
            if (objCE.DT.Rows[0]["TBonos"].ToString() != "")
            {
                if (Convert.ToDecimal(objCE.DT.Rows[0]["TBonos"]) != 0)
                {
                    TBonos = Total;
                }
            }
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("TBonos", TBonos));
            if (objCE.DT.Rows[0]["VisaCredito"].ToString() != "")
            {
                if (Convert.ToDecimal(objCE.DT.Rows[0]["VisaCredito"]) != 0)
                {
                    VisaCredito = Total;
                }
            }
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("VisaCredito", VisaCredito));
            if (objCE.DT.Rows[0]["CuentaCuatro"].ToString() != "")
            {
                if (Convert.ToDecimal(objCE.DT.Rows[0]["CuentaCuatro"]) != 0)
                {
                    CuentaCuatro = Total;
                }
            }
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("CuentaCuatro", CuentaCuatro));
            if (objCE.DT.Rows[0]["CuentaDos"].ToString() != "")
            {
                if (Convert.ToDecimal(objCE.DT.Rows[0]["CuentaDos"]) != 0)
                {
                    CuentaDos = Total;
                }
            }
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("CuentaDos", CuentaDos));
            if (objCE.DT.Rows[0]["CuentaUno"].ToString() != "")
            {
                if (Convert.ToDecimal(objCE.DT.Rows[0]["CuentaUno"]) != 0)
                {
                    CuentaUno = Total;
                }
            }
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("CuentaUno", CuentaUno));
            if (objCE.DT.Rows[0]["FalabellaCredito"].ToString() != "")
            {
                if (Convert.ToDecimal(objCE.DT.Rows[0]["FalabellaCredito"]) != 0)
                {
                    FalabellaCredito = Total;
                }
            }
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FalabellaCredito", FalabellaCredito));
            if (objCE.DT.Rows[0]["FalabellaDebito"].ToString() != "")
            {
                if (Convert.ToDecimal(objCE.DT.Rows[0]["FalabellaDebito"]) != 0)
                {
                    FalabellaDebito = Total;
                }
            }
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FalabellaDebito", FalabellaDebito));
            if (objCE.DT.Rows[0]["Nequi"].ToString() != "")
            {
                if (Convert.ToDecimal(objCE.DT.Rows[0]["Nequi"]) != 0)
                {
                    Nequi = Total;
                }
            }
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Nequi", Nequi));
             if (objCE.DT.Rows[0]["CuentaTres"].ToString() != "")
            {
                if (Convert.ToDecimal(objCE.DT.Rows[0]["CuentaTres"]) != 0)
                {
                    CuentaTres = Total;
                }
            }
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("CuentaTres", CuentaTres));
            if (objCE.DT.Rows[0]["DaviPlata"].ToString() != "")
            {
                if (Convert.ToDecimal(objCE.DT.Rows[0]["DaviPlata"]) != 0)
                {
                    DaviPlata = Total;
                }
            }
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("DaviPlata", DaviPlata));
            if (objCE.DT.Rows[0]["CodensaCredito"].ToString() != "")
            {
                if (Convert.ToDecimal(objCE.DT.Rows[0]["CodensaCredito"]) != 0)
                {
                    CodensaCredito = Total;
                }
            }
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("CodensaCredito", CodensaCredito));
            if (objCE.DT.Rows[0]["CuentaCinco"].ToString() != "")
            {
                if (Convert.ToDecimal(objCE.DT.Rows[0]["CuentaCinco"]) != 0)
                {
                    CuentaCinco = Total;
                }
            }
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("CuentaCinco", CuentaCinco));
            if (objCE.DT.Rows[0]["BonosSodexho"].ToString() != "")
            {
                if (Convert.ToDecimal(objCE.DT.Rows[0]["BonosSodexho"]) != 0)
                {
                    BonosSodexho = Total;
                }
            }
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("BonosSodexho", BonosSodexho));            
             if (objCE.DT.Rows[0]["BonosBigPass"].ToString() != "")
            {
                if (Convert.ToDecimal(objCE.DT.Rows[0]["BonosBigPass"]) != 0)
                {
                    BonosBigPass = Total;
                }
            }
            // The stored row is read through the column name BonosBigPass, which the lookup's
            // result set must contain, as it must for every column tested above.
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("BonosBigPass", BonosBigPass));
            if (objCE.DT.Rows[0]["BonosRegalo"].ToString() != "")
            {
                if (Convert.ToDecimal(objCE.DT.Rows[0]["BonosRegalo"]) != 0)
                {
                    BonosRegalo = Total;
                }
            }
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("BonosRegalo", BonosRegalo));           
            // Only the modifying user is sent for auditing; no FechaModifico is passed here,
            // unlike ModificarCE.
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));

            objConexion.SpName = pNomSp;
            // The CE update runs first; if ModificarComandoSP throws, the detail update below
            // never runs. Its affected-row count is not copied into FilasAfectadas.
            objConexion.ModificarComandoSP();

            //Luego Se MODIFICA EL CEDETALLE
            Logica.CEDetalle objCEDetalle = new CEDetalle();
            // The detail row is located by the same IdFactura. Concepto takes Observaciones as the
            // caller set it, and Valor takes the new Total.
            objCEDetalle.IdFactura = this.IdFactura;
            objCEDetalle.Concepto = Observaciones;
            objCEDetalle.Valor = Total;
            objCEDetalle.IdUsuarioModifico = IdUsuarioModifico;
            // This runs on a separate CEDetalle object, so the detail update goes through that
            // object's own calls rather than this instance's command.
            objCEDetalle.ModificarCEDetalleFacturaCompraContado();
        }


        /// <summary>
        /// Sends only the date range and IdUsuarios, then replaces DT with the result. Every other
        /// filter property on this instance is ignored by this call.
        /// </summary>
        public void ConsultarCEGastosXConcepto()
        {
            string pNomSp = "ConsultarCEGastosXConcepto";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInicial", FechaInicial));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaFinal", FechaFinal));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarios", IdUsuarios));
            objConexion.SpName = pNomSp;
            objConexion.ConsultarComandoSP();
            // As in ConsultarCE, DT changes only if the query returns without throwing.
            DT = objConexion.DT;
        }
        #endregion
    }
}
