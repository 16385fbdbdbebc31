/*
 * Wraps stored procedures for one credit note detail line: callers set the nullable properties,
 * then call one method that copies them into SQL parameters on a Conexion command, names the
 * procedure and runs it. Results come back through Conexion and are copied into DT for the query,
 * IdGenerado for the insert, or FilasAfectadas for the update and delete. Insert and update trim
 * and uppercase Concepto before sending it. The query and delete send it unchanged.
 */
using System;
using System.Data.SqlClient;

namespace Logica
{
	public class NotasCreditoDetalle
	{
		#region DECLARACION OBJETOS & VARIABLES

		/// <summary>
		/// One Conexion per instance; each method appends its parameters to this object's command
		/// and reads the result back from the same object.
		/// </summary>
		private Datos.Conexion objConexion = new Datos.Conexion();
		private System.Data.DataTable _dt = new System.Data.DataTable();
		/// <summary>
		/// Stays -1 until IngresarNotasCreditoDetalle copies the value Conexion reports after the
		/// insert.
		/// </summary>
		private int _idGenerado = -1;
		/// <summary>
		/// Stays -1 until ModificarNotasCreditoDetalle or EliminarNotasCreditoDetalle copies the
		/// row count Conexion reports.
		/// </summary>
		private int _filasAfectadas = -1;
		/// <summary>
		/// The column fields start as null and are passed to the procedures as they are, so any the
		/// caller never sets go out as null parameter values.
		/// </summary>
		private int? _id = null;
		private int? _idKardex = null;
		private int? _idNotaCredito = null;
		private string _concepto = null;
		private decimal? _valor = null;
		private bool? _movProductos = null;
		private int? _idFacturasVentaDetalle = null;
		private int? _idUsuarioInserto = null;
		private DateTime? _fechaInserto = null;
		private int? _idUsuarioModifico = null;
		private DateTime? _fechaModifico = null;
		private bool? _anulado = null;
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

            public int? IdKardex
            {
              get { return _idKardex; }
              set { _idKardex = value; }
            }

            public int? IdNotaCredito
            {
              get { return _idNotaCredito; }
              set { _idNotaCredito = value; }
            }

            public string Concepto
            {
              get { return _concepto; }
              set { _concepto = value; }
            }

            public decimal? Valor
            {
              get { return _valor; }
              set { _valor = value; }
            }

            public bool? MovProductos
            {
              get { return _movProductos; }
              set { _movProductos = value; }
            }

            public int? IdFacturasVentaDetalle
            {
              get { return _idFacturasVentaDetalle; }
              set { _idFacturasVentaDetalle = value; }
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

            public bool? Anulado
            {
              get { return _anulado; }
              set { _anulado = value; }
            }

            public int? IdFactura
            {
              get { return _idFactura; }
              set { _idFactura = value; }
            }

            #endregion

        #region METODOS
		/// <summary>
		/// Sends all thirteen column properties, including Anulado and IdFactura, which the insert,
		/// update and delete never send. The table Conexion builds then replaces DT.
		/// </summary>
		public void ConsultarNotasCreditoDetalle()
		{
			string spName = "ConsultarNotasCreditoDetalle";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdNotaCredito", IdNotaCredito));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Concepto", Concepto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Valor", Valor));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("MovProductos", MovProductos));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFacturasVentaDetalle", IdFacturasVentaDetalle));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdKardex", IdKardex));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Anulado", Anulado));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFactura", IdFactura));
            objConexion.SpName = spName;
            objConexion.ConsultarComandoSP();
			// DT now refers to the table held by Conexion; until this runs it is the empty table
			// created with the instance.
			DT = objConexion.DT; 
		}

		/// <summary>
		/// Sends eleven parameters; Anulado and IdFactura are left out, so this procedure receives
		/// no value for them from this class.
		/// </summary>
		public void IngresarNotasCreditoDetalle()
		{
			string spName = "IngresarNotasCreditoDetalle";
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdNotaCredito", IdNotaCredito));
			// Blank text becomes null and other text is trimmed and uppercased. For example, "
			// abono parcial " is sent as "ABONO PARCIAL", and "   " is sent as null.
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Concepto", Concepto != null && Concepto.Trim() != "" ? Concepto.Trim().ToUpper() : (string)null));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Valor", Valor));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("MovProductos", MovProductos));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFacturasVentaDetalle", IdFacturasVentaDetalle));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdKardex", IdKardex));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
			objConexion.SpName = spName;
			objConexion.InsertarComandoSP();
			// The new key is read from Conexion only after InsertarComandoSP has run.
			IdGenerado = objConexion.IdGenerado;
		}

		/// <summary>
		/// Sends the same eleven parameters as the insert, with Id identifying the row, and records
		/// the affected row count.
		/// </summary>
		public void ModificarNotasCreditoDetalle()
		{
			string spName = "ModificarNotasCreditoDetalle";
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdNotaCredito", IdNotaCredito));
            // Same normalization as the insert, so updated text is stored in the same uppercase,
            // trimmed form.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Concepto", Concepto != null && Concepto.Trim() != "" ? Concepto.Trim().ToUpper() : (string)null));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Valor", Valor));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("MovProductos", MovProductos));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFacturasVentaDetalle", IdFacturasVentaDetalle));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdKardex", IdKardex));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
			objConexion.SpName = spName;
			objConexion.ModificarComandoSP();
			FilasAfectadas = objConexion.FilasAfectadas;
		}

		/// <summary>
		/// Sends the same eleven parameters as the insert, but Concepto goes out raw, without
		/// trimming or uppercasing.
		/// </summary>
		public void EliminarNotasCreditoDetalle()
		{
			string spName = "EliminarNotasCreditoDetalle";
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdNotaCredito", IdNotaCredito));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Concepto", Concepto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Valor", Valor));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("MovProductos", MovProductos));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFacturasVentaDetalle", IdFacturasVentaDetalle));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdKardex", IdKardex));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
			objConexion.SpName = spName;
			objConexion.EliminarComandoSP();
			// Copied after EliminarComandoSP, so it holds the count reported for this delete.
			FilasAfectadas = objConexion.FilasAfectadas;
		}
		#endregion
	}
}
