/*
 * Wraps stored procedures for debit note headers: callers fill the nullable properties, then call
 * a method that copies them into SQL parameters on a Conexion command, names the procedure and
 * runs it. The query copies its table into DT, the insert copies the new key into IdGenerado, and
 * the update, delete and annul copy the row count into FilasAfectadas. Numero and Observaciones
 * are trimmed and uppercased only on insert and update. A separate method works out the next note
 * number, falling back to a starting value from ParametrosSistema when the procedure returns no
 * row.
 */
using System;
using System.Data.SqlClient;

namespace Logica
{
	public class NotasDebito
	{
		#region DECLARACION OBJETOS & VARIABLES

		/// <summary>
		/// One Conexion per instance; every method appends its parameters to this object's command
		/// and reads the outcome back from it.
		/// </summary>
		private Datos.Conexion objConexion = new Datos.Conexion();
		private System.Data.DataTable _dt = new System.Data.DataTable();
		/// <summary>
		/// Stays -1 until IngresarNotasDebito copies the key reported by Conexion.
		/// </summary>
		private int _idGenerado = -1;
		/// <summary>
		/// Stays -1 until the update, delete or annul method copies the row count reported by
		/// Conexion.
		/// </summary>
		private int _filasAfectadas = -1;
		private int? _id = null;
		/// <summary>
		/// No procedure call in this class sends IdEmpresa. It is only used to look up
		/// ParametrosSistema in the next-number fallback.
		/// </summary>
		private int? _idEmpresa = null;
		private string _numero = null;
		private DateTime? _fecha = null;
		private int? _idEmpleadoElaboro = null;
		private int? _idEmpleadoReviso = null;
		private int? _idEmpleadoAprobo = null;
		private int? _idEmpleadoContabilizo = null;
		private string _observaciones = null;
		private bool? _anulado = null;
		private decimal? _total = null;
		private int? _idUsuarioInserto = null;
		private DateTime? _fechaInserto = null;
		private int? _idUsuarioModifico = null;
		private DateTime? _fechaModifico = null;
        /// <summary>
        /// FechaInicial, FechaFinal, TotalInicial and TotalFinal are sent only by
        /// ConsultarNotasDebito, never by the write methods.
        /// </summary>
        private DateTime? _fechaInicial = null;
        private DateTime? _fechaFinal = null;
        private decimal? _totalInicial = null;
        private decimal? _totalFinal = null;
        private int? _idFactura = null;

        #endregion
        #region PROPIEDADES
        public System.Data.DataTable DT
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

            public int? IdFactura
            {
              get { return _idFactura; }
              set { _idFactura = value; }
            }

            public DateTime? Fecha
            {
              get { return _fecha; }
              set { _fecha = value; }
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

            public string Observaciones
            {
              get { return _observaciones; }
              set { _observaciones = value; }
            }

            public bool? Anulado
            {
              get { return _anulado; }
              set { _anulado = value; }
            }

            public decimal? Total
            {
              get { return _total; }
              set { _total = value; }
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

            #endregion

        #region METODOS
        /// <summary>
        /// Sends nineteen parameters: the fifteen column properties plus the four that only the
        /// query uses. Numero and Observaciones go out as the caller set them, so matching depends
        /// on the caller's casing and spacing.
        /// </summary>
        public void ConsultarNotasDebito()
		{
			string spName = "ConsultarNotasDebito";
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Numero", Numero));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFactura", IdFactura));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Fecha", Fecha));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoElaboro", IdEmpleadoElaboro));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoReviso", IdEmpleadoReviso));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoAprobo", IdEmpleadoAprobo));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoContabilizo", IdEmpleadoContabilizo));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", Observaciones));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Anulado", Anulado));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Total", Total));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInicial", FechaInicial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaFinal", FechaFinal));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalInicial", TotalInicial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalFinal", TotalFinal));
            objConexion.SpName = spName;
			objConexion.ConsultarComandoSP();
			// DT is replaced by the table Conexion filled; before any query it is the empty table
			// created with the instance.
			DT = objConexion.DT; 
		}

		/// <summary>
		/// Sends the fifteen column properties. The four query-only properties and IdEmpresa are
		/// not included.
		/// </summary>
		public void IngresarNotasDebito()
		{
			string spName = "IngresarNotasDebito";
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
			// Empty or whitespace-only text becomes null; anything else is trimmed and uppercased,
			// so " nd-12 " is sent as "ND-12".
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Numero", Numero != null && Numero.Trim() != "" ? Numero.Trim().ToUpper() : (string)null));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFactura", IdFactura));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Fecha", Fecha));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoElaboro", IdEmpleadoElaboro));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoReviso", IdEmpleadoReviso));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoAprobo", IdEmpleadoAprobo));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoContabilizo", IdEmpleadoContabilizo));
			// Observaciones uses the same rule as Numero: blank becomes null, other text is
			// trimmed and uppercased.
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", Observaciones != null && Observaciones.Trim() != "" ? Observaciones.Trim().ToUpper() : (string)null));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Anulado", Anulado));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Total", Total));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
			objConexion.SpName = spName;
			objConexion.InsertarComandoSP();
			// Read only after InsertarComandoSP, so it reflects this insert.
			IdGenerado = objConexion.IdGenerado;
		}

		/// <summary>
		/// Sends the same fifteen parameters as the insert, normalizing Numero and Observaciones
		/// the same way, with Id identifying the row to change.
		/// </summary>
		public void ModificarNotasDebito()
		{
			string spName = "ModificarNotasDebito";
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Numero", Numero != null && Numero.Trim() != "" ? Numero.Trim().ToUpper() : (string)null));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFactura", IdFactura));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Fecha", Fecha));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoElaboro", IdEmpleadoElaboro));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoReviso", IdEmpleadoReviso));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoAprobo", IdEmpleadoAprobo));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoContabilizo", IdEmpleadoContabilizo));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", Observaciones != null && Observaciones.Trim() != "" ? Observaciones.Trim().ToUpper() : (string)null));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Anulado", Anulado));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Total", Total));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
			objConexion.SpName = spName;
			objConexion.ModificarComandoSP();
			FilasAfectadas = objConexion.FilasAfectadas;
		}

		/// <summary>
		/// Sends the same fifteen parameters as the insert, but Numero and Observaciones are not
		/// trimmed or uppercased here.
		/// </summary>
		public void EliminarNotasDebito()
		{
			string spName = "EliminarNotasDebito";
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Numero", Numero));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFactura", IdFactura));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Fecha", Fecha));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoElaboro", IdEmpleadoElaboro));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoReviso", IdEmpleadoReviso));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoAprobo", IdEmpleadoAprobo));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoContabilizo", IdEmpleadoContabilizo));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", Observaciones));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Anulado", Anulado));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Total", Total));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
			objConexion.SpName = spName;
			objConexion.EliminarComandoSP();
			FilasAfectadas = objConexion.FilasAfectadas;
		}
		#region GENERADOS
		/// <summary>
		/// Returns an int instead of filling DT. This method adds no parameters itself; it only
		/// sets the procedure name and runs the query.
		/// </summary>
		public int ConsultarNotaDebitoProximoNum()
		{
			string spName = "ConsultarNotasDebitoProximoNum";
            objConexion.SpName = spName;
			objConexion.ConsultarComandoSP();
            // A row means the procedure produced a next number. No rows means the first number
            // must come from the system parameters.
            if (objConexion.DT.Rows.Count > 0)
            {
                // The value is turned into a string and then parsed, so "15" yields 15. A null
                // column gives "" and Convert.ToInt32 throws FormatException.
                return Convert.ToInt32(objConexion.DT.Rows[0]["ProximoNumero"].ToString());
            }
            else
            {
                // A fresh ParametrosSistema is created and queried for this instance's IdEmpresa.
                // Its first row must exist, or Rows[0] throws IndexOutOfRangeException.
                ParametrosSistema objParamConfig = new ParametrosSistema();
                objParamConfig.IdEmpresa = IdEmpresa;
                objParamConfig.ConsultarParametrosSistema();
                // This gives the configured starting number, parsed through a string the same way
                // as ProximoNumero.
                return Convert.ToInt32(objParamConfig.DT.Rows[0]["NotasDebitoInicial"].ToString());
            }
        }

        /// <summary>
        /// Sends only four parameters, so the other properties do not matter for this call. It runs
        /// through ModificarComandoSP, so FilasAfectadas gets the count Conexion reports.
        /// </summary>
        public void AnularNotaDebito()
        {
            string spName = "AnularNotaDebito";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            // The IdFactura property goes out under the parameter name IdFacturaVenta, unlike the
            // other methods, which send it as IdFactura.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFacturaVenta", IdFactura));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Anulado", Anulado));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.SpName = spName;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }
        #endregion
        #endregion
    }
}
