/*
 * Runs the ConsultarCierreCaja stored procedure. The caller sets a date range, an optional Anulado
 * flag and IdResolucionPropietario, calls ConsultarCierreCaja, and reads the rows from DT.
 * IdGenerado and FilasAfectadas are never assigned here and stay -1.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using Datos;

namespace Logica
{
	public class Caja
	{
		Conexion objConexion = new Conexion();

		#region Propiedades de Retorno
		private DataTable _dt = new DataTable();
		public DataTable DT
		{
			get { return _dt; }
			set { _dt = value; }
		}

		private int _idGenerado = -1;
		public int IdGenerado
		{
			get { return _idGenerado; }
			set { _idGenerado = value; }
		}

		private int _filasAfectadas = -1;
		public int FilasAfectadas
		{
			get { return _filasAfectadas; }
			set { _filasAfectadas = value; }
		}
		#endregion

		#region Propiedades
		/// <summary>
		/// Both ends of the range start as null; an unset end reaches the procedure as a parameter
		/// with a null Value.
		/// </summary>
		private DateTime? _fechaInicial = null;
		public DateTime? FechaInicial
		{
			get { return _fechaInicial; }
			set { _fechaInicial = value; }
		}

		private DateTime? _fechaFinal = null;
		public DateTime? FechaFinal
		{
			get { return _fechaFinal; }
			set { _fechaFinal = value; }
		}

		/// <summary>
		/// Three states: null leaves the parameter Value null, while true or false is passed as
		/// given.
		/// </summary>
		private bool? _anulado = null;
		public bool? Anulado
		{
			get { return _anulado; }
			set { _anulado = value; }
		}

		private int? _idResolucionPropietario = null;
		public int? IdResolucionPropietario
		{
			get { return _idResolucionPropietario; }
			set { _idResolucionPropietario = value; }
		}

		#endregion

		#region Métodos
        public void ConsultarCierreCaja()
		{
            string SPName = "ConsultarCierreCaja";
            
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInicial", FechaInicial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaFinal", FechaFinal));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Anulado", Anulado));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdResolucionPropietario", IdResolucionPropietario));
            
			objConexion.SpName = SPName;
			objConexion.ConsultarComandoSP();

			// Only the query result is copied back; DT stays an empty table if the call throws.
			DT = objConexion.DT;
		}
		#endregion

	}
}
