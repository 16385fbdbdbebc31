/*
 * Maps a payment-receipt record to stored procedures. Each instance holds every column as a
 * nullable property. Each method copies the properties it needs into SqlParameters on the
 * instance's own Conexion command, sets a procedure name, runs it, and copies the outcome back: a
 * DataTable into DT, a new key into IdGenerado, or a row count into FilasAfectadas. Callers set
 * properties first, call one method, then read the result property. Two methods run ConsultarCI on
 * a second instance to read the invoice's initial row, then either count its nonzero payment
 * columns or move the new total onto those same columns before updating the row and its CIDetalle
 * rows.
 */
using System;
using Datos;
using System.Data.SqlClient;
using System.Data;

namespace Logica
{
    /// <summary>
    /// Holds one record's column values plus the result of the last operation. The helper lookups
    /// below build a new CI instead of reusing this one. Their parameters therefore go onto a
    /// separate Conexion command, not onto the one the calling method is filling.
    /// </summary>
    public class CI
    {
        #region "Atributos"

            /// <summary>
            /// Created with the instance and shared by every method. Each method adds parameters to
            /// ObjComando, sets SpName, then calls one execute method. No method here removes
            /// parameters from ObjComando before adding its own.
            /// </summary>
            private Conexion objConexion = new Conexion();
            /// <summary>
            /// Starts as an empty table, so DT has zero rows rather than null until ConsultarCI or
            /// ConsultarCITotalesMediosPago replaces it with objConexion.DT.
            /// </summary>
            private DataTable _dt = new DataTable();
            /// <summary>
            /// Stays -1 until IngresarCI or IngresarCIConTransaccion copies objConexion.IdGenerado
            /// here, so -1 shows that no insert has run on this instance.
            /// </summary>
            private int _idGenerado = -1;
            /// <summary>
            /// Stays -1 until ModificarCI, ModificarCIFacturaApartado,
            /// ModificarCIDesdeModificarVales or one of the Anular methods copies
            /// objConexion.FilasAfectadas here. ModificarCIFacturaVentaContado never sets it.
            /// </summary>
            private int _filasAfectadas = -1;
            /// <summary>
            /// Every column value starts null. A value left null is passed to SqlParameter as a
            /// null Value, which ADO.NET treats as an omitted argument, so the procedure's default
            /// for that parameter applies.
            /// </summary>
            private int? _id = null;
            private int? _idEmpresa = null;
            /// <summary>
            /// Text columns such as this one are trimmed and upper-cased before insert and update.
            /// ConsultarCI sends them unchanged, so a value used there keeps its case and spaces.
            /// </summary>
            private string _numero = null;
            private DateTime? _fecha = null;
            private string _numCheque = null;
            /// <summary>
            /// Payment amounts start here with the cheque and cash values. Both invoice helpers
            /// read these same names back as DataTable columns, so each property name must match a
            /// column in ConsultarCI's result.
            /// </summary>
            private decimal? _valorCheque = null;
            private int? _idCuentaBancoCheque = null;
            private string _sucursalCheque = null;
            private decimal? _efectivo = null;
            private int? _idEmpleadoElaboro = null;
            private int? _idEmpleadoReviso = null;
            private int? _idEmpleadoAprobo = null;
            private int? _idEmpleadoContabilizo = null;
            private int? _idTipoRecibidoDe = null;
            private int? _idRecibidoDe = null;
            private string _direccionOtro = null;
            private int? _idCiudadDireccionOtro = null;
            private int? _idTipoIdentidadOtro = null;
            private string _nunIdentidadOtro = null;
            private string _recibidoDeOtro = null;
            private string _observaciones = null;
            private int? _idProyecto = null;
            private decimal? _total = null;
            private bool? _anulado = null;
            private int? _idCiudad = null;
            private int? _idFactura = null;
            /// <summary>
            /// Sent by ConsultarCI and IngresarCIConTransaccion but not by ModificarCI. The two
            /// invoice helpers set it to true on a lookup instance, together with IdFactura, before
            /// calling ConsultarCI.
            /// </summary>
            private bool? _inicialFactura = null;
            private DateTime? _fechaCheque = null;
            /// <summary>
            /// One amount per payment medium, named after the DataTable columns of the same names.
            /// ModificarCIFacturaVentaContado re-totals the media from TDebito down. The counting
            /// method checks a subset that leaves out TDebito, TCredito and TBonos.
            /// </summary>
            private decimal? _tDebito = null;
            private decimal? _tCredito = null;
            private decimal? _tBonos = null;
            private decimal? _visaCredito = null;
            private decimal? _CuentaCuatro = null;
            private decimal? _CuentaDos = null;
            private decimal? _CuentaUno = null;
            private decimal? _falabellaCredito = null;
            private decimal? _falabellaDebito = null;
            private decimal? _Nequi = null;
            private decimal? _CuentaTres = null;
            private decimal? _DaviPlata = null;
            private decimal? _codensaCredito = null;
            private decimal? _CuentaCinco = null;
            private decimal? _bonosSodexho = null;
            private decimal? _bonosBigPass = null;
            private decimal? _bonosRegalo = null;
            /// <summary>
            /// IdFacturaApartado and IdVale are among the few parameters that
            /// ModificarCIFacturaApartado, ModificarCIDesdeModificarVales and AnularCIXIdVale send.
            /// Those methods use these fields, not Id, to pick the rows they touch.
            /// </summary>
            private int? _idFacturaApartado = null;
            private int? _idVale = null;
            /// <summary>
            /// Sent as the caller set them. No method here derives TotalBase or TotalIva from
            /// Total.
            /// </summary>
            private decimal? _totalBase = null;
            private decimal? _totalIva = null;
            /// <summary>
            /// Audit columns. Insert and ModificarCI send all four. The narrower methods send only
            /// IdUsuarioModifico, plus FechaModifico in ModificarCIFacturaVentaContado and
            /// ModificarCIDesdeModificarVales. The dates come from the caller, never from the
            /// clock.
            /// </summary>
            private int? _idUsuarioInserto = null;
            private DateTime? _fechaInserto = null;
            private int? _idUsuarioModifico = null;
            private DateTime? _fechaModifico = null;
            /// <summary>
            /// Query-only range filters. ConsultarCI sends the five fields from here through
            /// _idResolucionPropietario. ConsultarCITotalesMediosPago sends FechaInicial,
            /// FechaFinal and IdResolucionPropietario. No insert or update sends any of them.
            /// </summary>
            private DateTime? _fechaInicial = null;
            private DateTime? _fechaFinal = null;
            private decimal? _totalInicial = null;
            private decimal? _totalFinal = null;
            private int? _idResolucionPropietario = null;
            private int? _idResolucion = null;
            /// <summary>
            /// Sent only by ConsultarCI, right after Numero, so a query can carry both a Numero and
            /// a NumeroExacto value at once.
            /// </summary>
            private string _numeroExacto = null;

            /// <summary>
            /// The public setter lets a caller replace the table. The invoice helpers read Rows[0]
            /// of a lookup instance's DT right after its ConsultarCI call.
            /// </summary>
            public DataTable DT
            {
                get { return _dt; }
                set { _dt = value; }
            }
            /// <summary>
            /// Written only by the insert path. Read it after IngresarCI or
            /// IngresarCIConTransaccion returns.
            /// </summary>
            public int IdGenerado
            {
                get { return _idGenerado; }
                set { _idGenerado = value; }
            }
            /// <summary>
            /// Written by the update and annul methods from objConexion.FilasAfectadas. It keeps
            /// its earlier value after a query or insert.
            /// </summary>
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
            public int? IdEmpresa
            {
                get { return _idEmpresa; }
                set { _idEmpresa = value; }
            }
            public string Numero
            {
                get { return _numero; }
                set { _numero = value; }
            }
            public DateTime? Fecha
            {
                get { return _fecha; }
                set { _fecha = value; }
            }
            public string NumCheque
            {
                get { return _numCheque; }
                set { _numCheque = value; }
            }
            public decimal? ValorCheque
            {
                get { return _valorCheque; }
                set { _valorCheque = value; }
            }
            public int? IdCuentaBancoCheque
            {
                get { return _idCuentaBancoCheque; }
                set { _idCuentaBancoCheque = value; }
            }
            public string SucursalCheque
            {
                get { return _sucursalCheque; }
                set { _sucursalCheque = value; }
            }
            public decimal? Efectivo
            {
                get { return _efectivo; }
                set { _efectivo = value; }
            }
            public int? IdEmpleadoElaboro
            {
                get { return _idEmpleadoElaboro; }
                set { _idEmpleadoElaboro = value; }
            }
            public int? IdEmpleadoReviso
            {
                get { return _idEmpleadoReviso; }
                set { _idEmpleadoReviso = value; }
            }
            public int? IdEmpleadoAprobo
            {
                get { return _idEmpleadoAprobo; }
                set { _idEmpleadoAprobo = value; }
            }
            public int? IdEmpleadoContabilizo
            {
                get { return _idEmpleadoContabilizo; }
                set { _idEmpleadoContabilizo = value; }
            }
            public int? IdTipoRecibidoDe
            {
                get { return _idTipoRecibidoDe; }
                set { _idTipoRecibidoDe = value; }
            }
            public int? IdRecibidoDe
            {
                get { return _idRecibidoDe; }
                set { _idRecibidoDe = value; }
            }
            public string DireccionOtro
            {
                get { return _direccionOtro; }
                set { _direccionOtro = value; }
            }
            public int? IdCiudadDireccionOtro
            {
                get { return _idCiudadDireccionOtro; }
                set { _idCiudadDireccionOtro = value; }
            }
            public int? IdTipoIdentidadOtro
            {
                get { return _idTipoIdentidadOtro; }
                set { _idTipoIdentidadOtro = value; }
            }
            public string NunIdentidadOtro
            {
                get { return _nunIdentidadOtro; }
                set { _nunIdentidadOtro = value; }
            }
            public string RecibidoDeOtro
            {
                get { return _recibidoDeOtro; }
                set { _recibidoDeOtro = value; }
            }
            public string Observaciones
            {
                get { return _observaciones; }
                set { _observaciones = value; }
            }
            public int? IdProyecto
            {
                get { return _idProyecto; }
                set { _idProyecto = value; }
            }
            public decimal? Total
            {
                get { return _total; }
                set { _total = value; }
            }
            public bool? Anulado
            {
                get { return _anulado; }
                set { _anulado = value; }
            }
            public int? IdCiudad
            {
                get { return _idCiudad; }
                set { _idCiudad = value; }
            }
            public int? IdFactura
            {
                get { return _idFactura; }
                set { _idFactura = value; }
            }
            public bool? InicialFactura
            {
                get { return _inicialFactura; }
                set { _inicialFactura = value; }
            }
            public DateTime? FechaCheque
            {
                get { return _fechaCheque; }
                set { _fechaCheque = value; }
            }
            public decimal? TDebito
            {
                get { return _tDebito; }
                set { _tDebito = value; }
            }
            public decimal? TCredito
            {
                get { return _tCredito; }
                set { _tCredito = value; }
            }
            public decimal? TBonos
            {
                get { return _tBonos; }
                set { _tBonos = value; }
            }
            public decimal? VisaCredito
            {
                get { return _visaCredito; }
                set { _visaCredito = value; }
            }
            public decimal? CuentaCuatro
            {
                get { return _CuentaCuatro; }
                set { _CuentaCuatro = value; }
            }
            public decimal? CuentaDos
            {
                get { return _CuentaDos; }
                set { _CuentaDos = value; }
            }
            public decimal? CuentaUno
            {
                get { return _CuentaUno; }
                set { _CuentaUno = value; }
            }
            public decimal? FalabellaCredito
            {
                get { return _falabellaCredito; }
                set { _falabellaCredito = value; }
            }
            public decimal? FalabellaDebito
            {
                get { return _falabellaDebito; }
                set { _falabellaDebito = value; }
            }
            public decimal? Nequi
            {
                get { return _Nequi; }
                set { _Nequi = value; }
            }
            public decimal? CuentaTres
            {
                get { return _CuentaTres; }
                set { _CuentaTres = value; }
            }
            public decimal? DaviPlata
            {
                get { return _DaviPlata; }
                set { _DaviPlata = value; }
            }
            public decimal? CodensaCredito
            {
                get { return _codensaCredito; }
                set { _codensaCredito = value; }
            }
            public decimal? CuentaCinco
            {
                get { return _CuentaCinco; }
                set { _CuentaCinco = value; }
            }
            public decimal? BonosSodexho
            {
                get { return _bonosSodexho; }
                set { _bonosSodexho = value; }
            }
            public decimal? BonosBigPass
            {
                get { return _bonosBigPass; }
                set { _bonosBigPass = value; }
            }
            public decimal? BonosRegalo
            {
                get { return _bonosRegalo; }
                set { _bonosRegalo = value; }
            }
            public int? IdFacturaApartado
            {
                get { return _idFacturaApartado; }
                set { _idFacturaApartado = value; }
            }
            public int? IdVale
            {
                get { return _idVale; }
                set { _idVale = value; }
            }
            public decimal? TotalBase
            {
                get { return _totalBase; }
                set { _totalBase = value; }
            }
            public decimal? TotalIva
            {
                get { return _totalIva; }
                set { _totalIva = value; }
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
            public DateTime? FechaInicial
            {
                get { return _fechaInicial; }
                set { _fechaInicial = value; }
            }
            public DateTime? FechaFinal
            {
                get { return _fechaFinal; }
                set { _fechaFinal = value; }
            }
            public decimal? TotalInicial
            {
                get { return _totalInicial; }
                set { _totalInicial = value; }
            }
            public decimal? TotalFinal
            {
                get { return _totalFinal; }
                set { _totalFinal = value; }
            }
            public int? IdResolucionPropietario
            {
                get { return _idResolucionPropietario; }
                set { _idResolucionPropietario = value; }
            }
            public int? IdResolucion
            {
                get { return _idResolucion; }
                set { _idResolucion = value; }
            }
            public string NumeroExacto
            {
                get { return _numeroExacto; }
                set { _numeroExacto = value; }
            }
        #endregion

            #region "Métodos - Procedimientos Almacenados"

            /// <summary>
            /// Sends every column property, plus the query-only filters, to the ConsultarCI
            /// procedure and exposes the result as DT. Unset properties go as omitted arguments, so
            /// a caller passes only the fields it sets, as the invoice helpers do with IdFactura
            /// and InicialFactura.
            /// </summary>
            public void ConsultarCI()
            {
                string procedimiento = "ConsultarCI";

                // Values go in as they are, with no trimming or upper-casing. For example, a
                // Numero of " ab1" is sent with its leading space and lower case, unlike in
                // IngresarCIConTransaccion and ModificarCI.
                objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("Numero", Numero));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("NumeroExacto", NumeroExacto));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("Fecha", Fecha));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("NumCheque", NumCheque));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("ValorCheque", ValorCheque));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCuentaBancoCheque", IdCuentaBancoCheque));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("SucursalCheque", SucursalCheque));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("Efectivo", Efectivo));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoElaboro", IdEmpleadoElaboro));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoReviso", IdEmpleadoReviso));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoAprobo", IdEmpleadoAprobo));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoContabilizo", IdEmpleadoContabilizo));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoRecibidoDe", IdTipoRecibidoDe));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdRecibidoDe", IdRecibidoDe));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("DireccionOtro", DireccionOtro));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCiudadDireccionOtro", IdCiudadDireccionOtro));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoIdentidadOtro", IdTipoIdentidadOtro));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("NunIdentidadOtro", NunIdentidadOtro));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("RecibidoDeOtro", RecibidoDeOtro));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", Observaciones));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProyecto", IdProyecto));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("Total", Total));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("Anulado", Anulado));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCiudad", IdCiudad));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFactura", IdFactura));
                // InicialFactura is passed here so a lookup can send true together with IdFactura,
                // as both invoice helpers do.
                objConexion.ObjComando.Parameters.Add(new SqlParameter("InicialFactura", InicialFactura));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaCheque", FechaCheque));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("TDebito", TDebito));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("TCredito", TCredito));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("TBonos", TBonos));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("VisaCredito", VisaCredito));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("CuentaCuatro", CuentaCuatro));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("CuentaDos", CuentaDos));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("CuentaUno", CuentaUno));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("FalabellaCredito", FalabellaCredito));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("FalabellaDebito", FalabellaDebito));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("Nequi", Nequi));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("CuentaTres", CuentaTres));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("DaviPlata", DaviPlata));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("CodensaCredito", CodensaCredito));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("CuentaCinco", CuentaCinco));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("BonosSodexho", BonosSodexho));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("BonosBigPass", BonosBigPass));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("BonosRegalo", BonosRegalo));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFacturaApartado", IdFacturaApartado));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdVale", IdVale));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalBase", TotalBase));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalIva", TotalIva));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
                // Filter parameters that no write method sends. They follow the column list and
                // end the parameter set.
                objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInicial", FechaInicial));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaFinal", FechaFinal));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalInicial", TotalInicial));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalFinal", TotalFinal));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdResolucionPropietario", IdResolucionPropietario));

                // The parameters already sit on ObjComando. Setting SpName names the procedure
                // that ConsultarComandoSP runs with them.
                objConexion.SpName = procedimiento;
                objConexion.ConsultarComandoSP();
                // DT takes whatever objConexion.DT returns, replacing the empty table set when the
                // instance was built.
                DT = objConexion.DT;
            }

            /// <summary>
            /// Insert outside any transaction. Passing two nulls steers IngresarCIConTransaccion to
            /// InsertarComandoSP; IdGenerado is filled the same way as on the transactional path.
            /// </summary>
            public void IngresarCI()
            {
                IngresarCIConTransaccion(null, null);
            }

            /// <summary>
            /// Inserts a row through the IngresarCI procedure, either alone or inside the caller's
            /// open connection and transaction, and leaves the new key in IdGenerado. The
            /// standalone path runs only when both arguments are null. If either is non-null, both
            /// go to InsertarComandoSPEnTransaccion as given, so a transactional caller must pass
            /// the pair it opened.
            /// </summary>
            public void IngresarCIConTransaccion(SqlConnection conexion, SqlTransaction transaccion)
            {
                string procedimiento = "IngresarCI";

                // Id is sent on insert too; it is null unless the caller set it.
                objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
                // Text is trimmed, then upper-cased with the current culture. For example, "
                // rc-015 " becomes "RC-015". A null string is passed through as null, because Trim
                // is called only on a non-null value.
                objConexion.ObjComando.Parameters.Add(new SqlParameter("Numero", (Numero != null) ? Numero.Trim().ToUpper() : Numero));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("Fecha", Fecha));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("NumCheque", (NumCheque != null) ? NumCheque.Trim().ToUpper() : NumCheque));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("ValorCheque", ValorCheque));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCuentaBancoCheque", IdCuentaBancoCheque));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("SucursalCheque", (SucursalCheque != null) ? SucursalCheque.Trim().ToUpper() : SucursalCheque));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("Efectivo", Efectivo));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoElaboro", IdEmpleadoElaboro));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoReviso", IdEmpleadoReviso));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoAprobo", IdEmpleadoAprobo));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoContabilizo", IdEmpleadoContabilizo));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoRecibidoDe", IdTipoRecibidoDe));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdRecibidoDe", IdRecibidoDe));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("DireccionOtro", (DireccionOtro != null) ? DireccionOtro.Trim().ToUpper() : DireccionOtro));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCiudadDireccionOtro", IdCiudadDireccionOtro));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoIdentidadOtro", IdTipoIdentidadOtro));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("NunIdentidadOtro", (NunIdentidadOtro != null) ? NunIdentidadOtro.Trim().ToUpper() : NunIdentidadOtro));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("RecibidoDeOtro", (RecibidoDeOtro != null) ? RecibidoDeOtro.Trim().ToUpper() : RecibidoDeOtro));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", (Observaciones != null) ? Observaciones.Trim().ToUpper() : Observaciones));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProyecto", IdProyecto));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("Total", Total));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("Anulado", Anulado));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCiudad", IdCiudad));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFactura", IdFactura));
                // InicialFactura is sent only by this write method; ModificarCI leaves it out of
                // its parameter list.
                objConexion.ObjComando.Parameters.Add(new SqlParameter("InicialFactura", InicialFactura));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaCheque", FechaCheque));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("TDebito", TDebito));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("TCredito", TCredito));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("TBonos", TBonos));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("VisaCredito", VisaCredito));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("CuentaCuatro", CuentaCuatro));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("CuentaDos", CuentaDos));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("CuentaUno", CuentaUno));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("FalabellaCredito", FalabellaCredito));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("FalabellaDebito", FalabellaDebito));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("Nequi", Nequi));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("CuentaTres", CuentaTres));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("DaviPlata", DaviPlata));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("CodensaCredito", CodensaCredito));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("CuentaCinco", CuentaCinco));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("BonosSodexho", BonosSodexho));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("BonosBigPass", BonosBigPass));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("BonosRegalo", BonosRegalo));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFacturaApartado", IdFacturaApartado));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdVale", IdVale));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalBase", TotalBase));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalIva", TotalIva));
                // Both the insert and modify audit pairs are sent on insert, with whatever values
                // the caller set.
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

                objConexion.SpName = procedimiento;

                // Only the both-null case, which IngresarCI produces, runs outside a transaction.
                // One null with one non-null argument still takes the transactional branch.
                if (conexion == null && transaccion == null)
                    objConexion.InsertarComandoSP();
                else
                    objConexion.InsertarComandoSPEnTransaccion(conexion, transaccion);

                // Read after either branch, so IdGenerado holds the key reported for this insert
                // whichever path ran.
                IdGenerado = objConexion.IdGenerado;
            }

            /// <summary>
            /// Full update through the ModificarCI procedure. It sends the same columns as the
            /// insert, with the same trim and upper-case rule for text, except InicialFactura. It
            /// stores the reported row count in FilasAfectadas.
            /// </summary>
            public void ModificarCI()
            {
                string procedimiento = "ModificarCI";

                // Every column property is sent. A caller changing one field should load the
                // others into this instance first, because any property left null goes as an
                // omitted argument.
                objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
                // Same normalisation as the insert. For example, " abc " is sent as "ABC", and
                // null stays null.
                objConexion.ObjComando.Parameters.Add(new SqlParameter("Numero", (Numero != null) ? Numero.Trim().ToUpper() : Numero));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("Fecha", Fecha));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("NumCheque", (NumCheque != null) ? NumCheque.Trim().ToUpper() : NumCheque));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("ValorCheque", ValorCheque));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCuentaBancoCheque", IdCuentaBancoCheque));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("SucursalCheque", (SucursalCheque != null) ? SucursalCheque.Trim().ToUpper() : SucursalCheque));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("Efectivo", Efectivo));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoElaboro", IdEmpleadoElaboro));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoReviso", IdEmpleadoReviso));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoAprobo", IdEmpleadoAprobo));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoContabilizo", IdEmpleadoContabilizo));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoRecibidoDe", IdTipoRecibidoDe));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdRecibidoDe", IdRecibidoDe));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("DireccionOtro", (DireccionOtro != null) ? DireccionOtro.Trim().ToUpper() : DireccionOtro));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCiudadDireccionOtro", IdCiudadDireccionOtro));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoIdentidadOtro", IdTipoIdentidadOtro));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("NunIdentidadOtro", (NunIdentidadOtro != null) ? NunIdentidadOtro.Trim().ToUpper() : NunIdentidadOtro));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("RecibidoDeOtro", (RecibidoDeOtro != null) ? RecibidoDeOtro.Trim().ToUpper() : RecibidoDeOtro));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", (Observaciones != null) ? Observaciones.Trim().ToUpper() : Observaciones));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProyecto", IdProyecto));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("Total", Total));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("Anulado", Anulado));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCiudad", IdCiudad));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFactura", IdFactura));
                // InicialFactura is skipped between IdFactura and FechaCheque; otherwise the list
                // matches IngresarCIConTransaccion.
                objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaCheque", FechaCheque));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("TDebito", TDebito));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("TCredito", TCredito));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("TBonos", TBonos));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("VisaCredito", VisaCredito));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("CuentaCuatro", CuentaCuatro));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("CuentaDos", CuentaDos));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("CuentaUno", CuentaUno));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("FalabellaCredito", FalabellaCredito));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("FalabellaDebito", FalabellaDebito));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("Nequi", Nequi));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("CuentaTres", CuentaTres));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("DaviPlata", DaviPlata));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("CodensaCredito", CodensaCredito));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("CuentaCinco", CuentaCinco));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("BonosSodexho", BonosSodexho));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("BonosBigPass", BonosBigPass));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("BonosRegalo", BonosRegalo));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFacturaApartado", IdFacturaApartado));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdVale", IdVale));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalBase", TotalBase));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalIva", TotalIva));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

                objConexion.SpName = procedimiento;
                objConexion.ModificarComandoSP();
                // Copied from Conexion after ModificarComandoSP. It tells the caller how many rows
                // the procedure reported as changed.
                FilasAfectadas = objConexion.FilasAfectadas;

            }

            /// <summary>
            /// Narrow update that sends only IdFactura, IdFacturaApartado and IdUsuarioModifico to
            /// ModificarCIFacturaApartado. No FechaModifico is passed, and the reported row count
            /// goes to FilasAfectadas.
            /// </summary>
            public void ModificarCIFacturaApartado()
            {
                string procedimiento = "ModificarCIFacturaApartado";

                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFactura", IdFactura));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFacturaApartado", IdFacturaApartado));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));

                objConexion.SpName = procedimiento;
                objConexion.ModificarComandoSP();
                FilasAfectadas = objConexion.FilasAfectadas;
            }

            /// <summary>
            /// Re-totals the record tied to an invoice. It first reads the row returned for this
            /// IdFactura with InicialFactura true. For each payment medium that row holds as a
            /// nonzero amount, it overwrites this instance's property with Total, so the new total
            /// is sent on the media already in use. Media that were null or zero keep whatever the
            /// caller set. It then runs ModificarCIFacturaVentaContado and updates the CIDetalle
            /// rows with the same total, base and tax.
            /// </summary>
            public void ModificarCIFacturaVentaContado()
            {
                string procedimiento = "ModificarCIFacturaVentaContado";

                // A separate CI runs the lookup, so its parameters go onto its own command rather
                // than the one this method fills below.
                CI objCI = new CI();
                objCI.IdFactura = IdFactura;
                // Only IdFactura and InicialFactura are set on the lookup. Every other ConsultarCI
                // parameter goes as an omitted argument.
                objCI.InicialFactura = true;
                objCI.ConsultarCI();

                // Precondition: the lookup must return at least one row, because Rows[0] is read
                // here with no count check. A database NULL becomes an empty string through
                // ToString, so the first test skips it before Convert.ToDecimal runs. Example: a
                // stored ValorCheque of 0 leaves the caller's ValorCheque; a stored 40000 with
                // Total 65000 sends 65000.
                if (objCI.DT.Rows[0]["ValorCheque"].ToString() != "")
                    if (Convert.ToDecimal(objCI.DT.Rows[0]["ValorCheque"]) != 0)
                        ValorCheque = Total;
                // Added after the decision, so the parameter carries either the caller's value or
                // Total, never the stored amount itself.
                objConexion.ObjComando.Parameters.Add(new SqlParameter("ValorCheque", ValorCheque));

                // Same rule for cash. Example: stored Efectivo 50000 with Total 80000 sends
                // Efectivo as 80000.
                if (objCI.DT.Rows[0]["Efectivo"].ToString() != "")
                    if (Convert.ToDecimal(objCI.DT.Rows[0]["Efectivo"]) != 0)
                        Efectivo = Total;
                objConexion.ObjComando.Parameters.Add(new SqlParameter("Efectivo", Efectivo));

                // Total and IdFactura are sent unchanged. Total is also the value copied into each
                // medium that was in use on the initial row.
                objConexion.ObjComando.Parameters.Add(new SqlParameter("Total", Total));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFactura", IdFactura));

                // Same check for TDebito, reading the stored amount from the lookup row rather
                // than from this instance.
                if (objCI.DT.Rows[0]["TDebito"].ToString() != "")
                    if (Convert.ToDecimal(objCI.DT.Rows[0]["TDebito"]) != 0)
                        TDebito = Total;
                objConexion.ObjComando.Parameters.Add(new SqlParameter("TDebito", TDebito));

                if (objCI.DT.Rows[0]["TCredito"].ToString() != "")
                    if (Convert.ToDecimal(objCI.DT.Rows[0]["TCredito"]) != 0)
                        TCredito = Total;
                objConexion.ObjComando.Parameters.Add(new SqlParameter("TCredito", TCredito));

                if (objCI.DT.Rows[0]["TBonos"].ToString() != "")
                    if (Convert.ToDecimal(objCI.DT.Rows[0]["TBonos"]) != 0)
                        TBonos = Total;
                objConexion.ObjComando.Parameters.Add(new SqlParameter("TBonos", TBonos));

                // Each block reads the lookup row by column name. If the procedure's result lacks
                // that name, the DataRow indexer throws ArgumentException at this point.
                if (objCI.DT.Rows[0]["VisaCredito"].ToString() != "")
                    if (Convert.ToDecimal(objCI.DT.Rows[0]["VisaCredito"]) != 0)
                        VisaCredito = Total;
                objConexion.ObjComando.Parameters.Add(new SqlParameter("VisaCredito", VisaCredito));

                if (objCI.DT.Rows[0]["CuentaCuatro"].ToString() != "")
                    if (Convert.ToDecimal(objCI.DT.Rows[0]["CuentaCuatro"]) != 0)
                        CuentaCuatro = Total;
                objConexion.ObjComando.Parameters.Add(new SqlParameter("CuentaCuatro", CuentaCuatro));

                if (objCI.DT.Rows[0]["CuentaDos"].ToString() != "")
                    if (Convert.ToDecimal(objCI.DT.Rows[0]["CuentaDos"]) != 0)
                        CuentaDos = Total;
                objConexion.ObjComando.Parameters.Add(new SqlParameter("CuentaDos", CuentaDos));

                if (objCI.DT.Rows[0]["CuentaUno"].ToString() != "")
                    if (Convert.ToDecimal(objCI.DT.Rows[0]["CuentaUno"]) != 0)
                        CuentaUno = Total;
                objConexion.ObjComando.Parameters.Add(new SqlParameter("CuentaUno", CuentaUno));

                if (objCI.DT.Rows[0]["FalabellaCredito"].ToString() != "")
                    if (Convert.ToDecimal(objCI.DT.Rows[0]["FalabellaCredito"]) != 0)
                        FalabellaCredito = Total;
                objConexion.ObjComando.Parameters.Add(new SqlParameter("FalabellaCredito", FalabellaCredito));

                if (objCI.DT.Rows[0]["FalabellaDebito"].ToString() != "")
                    if (Convert.ToDecimal(objCI.DT.Rows[0]["FalabellaDebito"]) != 0)
                        FalabellaDebito = Total;
                objConexion.ObjComando.Parameters.Add(new SqlParameter("FalabellaDebito", FalabellaDebito));

                // Same pattern for Nequi. A stored 0 counts as unused, exactly like NULL, so the
                // caller's Nequi value is what gets sent.
                if (objCI.DT.Rows[0]["Nequi"].ToString() != "")
                    if (Convert.ToDecimal(objCI.DT.Rows[0]["Nequi"]) != 0)
                        Nequi = Total;
                objConexion.ObjComando.Parameters.Add(new SqlParameter("Nequi", Nequi));

                if (objCI.DT.Rows[0]["CuentaTres"].ToString() != "")
                    if (Convert.ToDecimal(objCI.DT.Rows[0]["CuentaTres"]) != 0)
                        CuentaTres = Total;
                objConexion.ObjComando.Parameters.Add(new SqlParameter("CuentaTres", CuentaTres));

                if (objCI.DT.Rows[0]["DaviPlata"].ToString() != "")
                    if (Convert.ToDecimal(objCI.DT.Rows[0]["DaviPlata"]) != 0)
                        DaviPlata = Total;
                objConexion.ObjComando.Parameters.Add(new SqlParameter("DaviPlata", DaviPlata));

                if (objCI.DT.Rows[0]["CodensaCredito"].ToString() != "")
                    if (Convert.ToDecimal(objCI.DT.Rows[0]["CodensaCredito"]) != 0)
                        CodensaCredito = Total;
                objConexion.ObjComando.Parameters.Add(new SqlParameter("CodensaCredito", CodensaCredito));

                // Same pattern for CuentaCinco: only the lookup row's value decides whether Total
                // replaces the caller's amount.
                if (objCI.DT.Rows[0]["CuentaCinco"].ToString() != "")
                    if (Convert.ToDecimal(objCI.DT.Rows[0]["CuentaCinco"]) != 0)
                        CuentaCinco = Total;
                objConexion.ObjComando.Parameters.Add(new SqlParameter("CuentaCinco", CuentaCinco));

                if (objCI.DT.Rows[0]["BonosSodexho"].ToString() != "")
                    if (Convert.ToDecimal(objCI.DT.Rows[0]["BonosSodexho"]) != 0)
                        BonosSodexho = Total;
                objConexion.ObjComando.Parameters.Add(new SqlParameter("BonosSodexho", BonosSodexho));

                if (objCI.DT.Rows[0]["BonosBigPass"].ToString() != "")
                    if (Convert.ToDecimal(objCI.DT.Rows[0]["BonosBigPass"]) != 0)
                        BonosBigPass = Total;
                objConexion.ObjComando.Parameters.Add(new SqlParameter("BonosBigPass", BonosBigPass));

                // Last medium re-totaled. A new payment property needs its own block here, and in
                // the counting method, to be re-totaled and counted.
                if (objCI.DT.Rows[0]["BonosRegalo"].ToString() != "")
                    if (Convert.ToDecimal(objCI.DT.Rows[0]["BonosRegalo"]) != 0)
                        BonosRegalo = Total;
                objConexion.ObjComando.Parameters.Add(new SqlParameter("BonosRegalo", BonosRegalo));

                // TotalBase and TotalIva pass through as the caller set them; neither is
                // recomputed from the new Total.
                objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalBase", TotalBase));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalIva", TotalIva));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

                // FilasAfectadas is not copied after this call, so this instance's FilasAfectadas
                // keeps its earlier value.
                objConexion.SpName = procedimiento;
                objConexion.ModificarComandoSP();

                // Runs only after the header update returns. A new CIDetalle is keyed by the same
                // IdFactura, with Valor, Base and Iva taken from Total, TotalBase and TotalIva.
                CIDetalle objCIDetalle = new CIDetalle();
                objCIDetalle.IdFactura = IdFactura;
                objCIDetalle.Valor = Total;
                objCIDetalle.Base = TotalBase;
                objCIDetalle.Iva = TotalIva;
                objCIDetalle.IdUsuarioModifico = IdUsuarioModifico;
                // If the header update above throws, this call is never reached.
                objCIDetalle.ModificarCIDetalleFacturaVentaContado();
            }

            /// <summary>
            /// Update driven by IdVale. It sends date, cash, payer, observations, total and the
            /// modify audit pair to ModificarCIDesdeModificarVales and keeps the reported row
            /// count. Efectivo is the only payment medium it passes.
            /// </summary>
            public void ModificarCIDesdeModificarVales()
            {
                string procedimiento = "ModificarCIDesdeModificarVales";

                objConexion.ObjComando.Parameters.Add(new SqlParameter("Fecha", Fecha));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("Efectivo", Efectivo));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdRecibidoDe", IdRecibidoDe));
                // Observations get the same trim and upper-case rule as in the full update; null
                // stays null.
                objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", (Observaciones != null) ? Observaciones.Trim().ToUpper() : Observaciones));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("Total", Total));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdVale", IdVale));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

                objConexion.SpName = procedimiento;
                objConexion.ModificarComandoSP();
                FilasAfectadas = objConexion.FilasAfectadas;
            }

            /// <summary>
            /// Returns the next number to use for the company in IdEmpresa. When
            /// ConsultarCIProximoNum returns a row, its ProximoNumero wins. When it returns none,
            /// the company's CiInicial from ParametrosSistema is used instead.
            /// </summary>
            public int ConsultarCIProximoNum()
            {
                string procedimiento = "ConsultarCIProximoNum";
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
                objConexion.SpName = procedimiento;
                // The result lands in objConexion.DT and is read from there; this instance's DT is
                // left as it was.
                objConexion.ConsultarComandoSP();

                // This branch needs only a row, not a value. A row whose ProximoNumero is null
                // yields an empty string, which Convert.ToInt32 rejects with a FormatException.
                if (objConexion.DT.Rows.Count > 0)
                {
                    // Returned as is. Example: ProximoNumero 1250 gives 1250, with no increment
                    // added here.
                    return Convert.ToInt32(objConexion.DT.Rows[0]["ProximoNumero"].ToString());
                }

                // Fallback through a fresh ParametrosSistema for the same IdEmpresa. Its Rows[0]
                // is read without a count check, so the company must have a parameters row.
                ParametrosSistema objParametroSistema = new ParametrosSistema();
                objParametroSistema.IdEmpresa = IdEmpresa;
                objParametroSistema.ConsultarParametrosSistema();
                return Convert.ToInt32(objParametroSistema.DT.Rows[0]["CiInicial"].ToString());
            }

            /// <summary>
            /// Sends only FechaInicial, FechaFinal and IdResolucionPropietario to
            /// ConsultarCITotalesMediosPago and exposes the result as DT. Other properties are not
            /// passed, even if set.
            /// </summary>
            public void ConsultarCITotalesMediosPago()
            {
                string procedimiento = "ConsultarCITotalesMediosPago";
                objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInicial", FechaInicial));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaFinal", FechaFinal));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdResolucionPropietario", IdResolucionPropietario));

                objConexion.SpName = procedimiento;
                objConexion.ConsultarComandoSP();
                DT = objConexion.DT;
            }

            /// <summary>
            /// Counts how many payment media carry a nonzero amount on the row returned for this
            /// IdFactura with InicialFactura true. It returns 0 when the lookup finds no row.
            /// </summary>
            public int ConsultarCINumMediosPagoFacturaVentaContadoXIdFactura()
            {
                // Incremented once per medium, so the result ranges from 0 to 16, the number of
                // columns checked below.
                int totFormasMedioPago = 0;

                // Separate lookup instance, as in ModificarCIFacturaVentaContado, so this
                // instance's own command gets no parameters.
                CI objCI = new CI();
                objCI.IdFactura = IdFactura;
                objCI.InicialFactura = true;
                objCI.ConsultarCI();

                if (objCI.DT.Rows.Count > 0)
                {
                    // A column counts only when it is non-null and not zero, so a negative amount
                    // counts too. Example: Efectivo 30000 and Nequi 20000, with all else null or
                    // 0, returns 2.
                    if (objCI.DT.Rows[0]["ValorCheque"].ToString() != "")
                        if (Convert.ToDecimal(objCI.DT.Rows[0]["ValorCheque"]) != 0)
                            totFormasMedioPago++;

                    if (objCI.DT.Rows[0]["Efectivo"].ToString() != "")
                        if (Convert.ToDecimal(objCI.DT.Rows[0]["Efectivo"]) != 0)
                            totFormasMedioPago++;

                    // TDebito, TCredito and TBonos are not among the columns checked here, even
                    // though ModificarCIFacturaVentaContado re-totals them.
                    if (objCI.DT.Rows[0]["VisaCredito"].ToString() != "")
                        if (Convert.ToDecimal(objCI.DT.Rows[0]["VisaCredito"]) != 0)
                            totFormasMedioPago++;

                    if (objCI.DT.Rows[0]["CuentaCuatro"].ToString() != "")
                        if (Convert.ToDecimal(objCI.DT.Rows[0]["CuentaCuatro"]) != 0)
                            totFormasMedioPago++;

                    if (objCI.DT.Rows[0]["CuentaDos"].ToString() != "")
                        if (Convert.ToDecimal(objCI.DT.Rows[0]["CuentaDos"]) != 0)
                            totFormasMedioPago++;

                    if (objCI.DT.Rows[0]["CuentaUno"].ToString() != "")
                        if (Convert.ToDecimal(objCI.DT.Rows[0]["CuentaUno"]) != 0)
                            totFormasMedioPago++;

                    if (objCI.DT.Rows[0]["FalabellaCredito"].ToString() != "")
                        if (Convert.ToDecimal(objCI.DT.Rows[0]["FalabellaCredito"]) != 0)
                            totFormasMedioPago++;

                    if (objCI.DT.Rows[0]["FalabellaDebito"].ToString() != "")
                        if (Convert.ToDecimal(objCI.DT.Rows[0]["FalabellaDebito"]) != 0)
                            totFormasMedioPago++;

                    if (objCI.DT.Rows[0]["Nequi"].ToString() != "")
                        if (Convert.ToDecimal(objCI.DT.Rows[0]["Nequi"]) != 0)
                            totFormasMedioPago++;

                    if (objCI.DT.Rows[0]["CuentaTres"].ToString() != "")
                        if (Convert.ToDecimal(objCI.DT.Rows[0]["CuentaTres"]) != 0)
                            totFormasMedioPago++;

                    if (objCI.DT.Rows[0]["DaviPlata"].ToString() != "")
                        if (Convert.ToDecimal(objCI.DT.Rows[0]["DaviPlata"]) != 0)
                            totFormasMedioPago++;
                            
                    // The blocks are independent, so their order has no effect on the count.
                    if (objCI.DT.Rows[0]["CodensaCredito"].ToString() != "")
                        if (Convert.ToDecimal(objCI.DT.Rows[0]["CodensaCredito"]) != 0)
                            totFormasMedioPago++;
                            
                    if (objCI.DT.Rows[0]["CuentaCinco"].ToString() != "")
                        if (Convert.ToDecimal(objCI.DT.Rows[0]["CuentaCinco"]) != 0)
                            totFormasMedioPago++;
                            
                    if (objCI.DT.Rows[0]["BonosSodexho"].ToString() != "")
                        if (Convert.ToDecimal(objCI.DT.Rows[0]["BonosSodexho"]) != 0)
                            totFormasMedioPago++;
                            
                    if (objCI.DT.Rows[0]["BonosBigPass"].ToString() != "")
                        if (Convert.ToDecimal(objCI.DT.Rows[0]["BonosBigPass"]) != 0)
                            totFormasMedioPago++;
                            
                    if (objCI.DT.Rows[0]["BonosRegalo"].ToString() != "")
                        if (Convert.ToDecimal(objCI.DT.Rows[0]["BonosRegalo"]) != 0)
                            totFormasMedioPago++;                           
                }

                // 0 comes back both when no row was found and when every checked medium was null
                // or zero; the value alone does not tell these apart.
                return totFormasMedioPago;
            }

            /// <summary>
            /// Calls AnularCI with only Id and IdUsuarioModifico and keeps the reported row count.
            /// Every other property is ignored.
            /// </summary>
            public void AnularCI()
            {
                string procedimiento = "AnularCI";

                objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));

                objConexion.SpName = procedimiento;
                objConexion.ModificarComandoSP();
                FilasAfectadas = objConexion.FilasAfectadas;
            }

            /// <summary>
            /// Keyed by invoice. IdFactura goes out under the parameter name IdFacturaVenta, so the
            /// string here, not the property name, must match what the procedure expects.
            /// </summary>
            public void AnularCIXIdFactura()
            {
                string procedimiento = "AnularCIXIdFactura";

                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFacturaVenta", IdFactura));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));

                objConexion.SpName = procedimiento;
                objConexion.ModificarComandoSP();
                FilasAfectadas = objConexion.FilasAfectadas;
            }

            /// <summary>
            /// Keyed by IdVale with IdUsuarioModifico. FilasAfectadas then holds the row count that
            /// Conexion reports for the call.
            /// </summary>
            public void AnularCIXIdVale()
            {
                string procedimiento = "AnularCIXIdVale";

                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdVale", IdVale));
                objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));

                objConexion.SpName = procedimiento;
                objConexion.ModificarComandoSP();
                FilasAfectadas = objConexion.FilasAfectadas;
            }
        #endregion
        }
    }
