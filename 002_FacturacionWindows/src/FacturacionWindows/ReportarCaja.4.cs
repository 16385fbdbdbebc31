using FacturacionWindows.Utilidades;

using Microsoft.Reporting.WinForms;

using System;
using System.Data;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace FacturacionWindows
{
    public partial class ReportarCaja : FormBase
    {
		private void btnTodasResoluciones_Click(object sender, EventArgs e)
		{
			using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnTodasResoluciones"))
			{
				try
				{
					for (int i = 0; i < lsbResolucionesFacturasVenta.Items.Count; i++)
						lsbResolucionesFacturasVenta.SelectedItems.Add(lsbResolucionesFacturasVenta.Items[i]);
				}
				catch (Exception ex)
				{
					MessageBox.Show("Error: " + ex.Message);
				}
			}
		}

		private void btnLimpiarResoluciones_Click(object sender, EventArgs e)
		{
			using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnLimpiarResoluciones"))
			{
				try
				{
					lsbResolucionesFacturasVenta.ClearSelected();
				}
				catch (Exception ex)
				{
					MessageBox.Show("Error: " + ex.Message);
				}
			}
		}

		private void btnCheckearTodosUsuarios_Click(object sender, EventArgs e)
		{
			using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnCheckearTodosUsuarios"))
			{
				try
				{
					for (int i = 0; i < lsbUsuarios.Items.Count; i++)
						lsbUsuarios.SelectedItems.Add(lsbUsuarios.Items[i]);
				}
				catch (Exception ex)
				{
					MessageBox.Show("Error: " + ex.Message);
				}
			}
		}

		private void btnDesCheckearTodosUsuarios_Click(object sender, EventArgs e)
		{
			using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnDesCheckearTodosUsuarios"))
			{
				try
				{
					lsbUsuarios.ClearSelected();
				}
				catch (Exception ex)
				{
					MessageBox.Show("Error: " + ex.Message);
				}
			}
		}

		private void btnDesCheckearTodosExtractos_Click(object sender, EventArgs e)
		{
			using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnDesCheckearTodosExtractos"))
			{
				try
				{
					CheckearDesCheckearExtractos(false);
				}
				catch (Exception ex)
				{
					MessageBox.Show("Error: " + ex.Message);
				}
			}
		}

		private void btnCheckearTodosExtractos_Click(object sender, EventArgs e)
		{
			using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnCheckearTodosExtractos"))
			{
				try
				{
					CheckearDesCheckearExtractos(true);
				}
				catch (Exception ex)
				{
					MessageBox.Show("Error: " + ex.Message);
				}
			}
		}

		private void rpvCaja_RenderingComplete(object sender, RenderingCompleteEventArgs e)
		{
			try
			{
				Utilidadess.AbrirCuadroImpresion(rpvCaja);
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error:" + ex.Message);
			}
		}

		private void ingresarFacturasDeVentaToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				IngresarFacturasVenta objIngresarFacturasVenta = new IngresarFacturasVenta();
				objIngresarFacturasVenta.Show();
				this.Dispose();
				this.Close();
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error: " + ex.Message);
			}
		}

		private void ingresarComprobanteDeIngresoToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				IngresarCI objIngresarCI = new IngresarCI();
				objIngresarCI.Show();
				this.Dispose();
				this.Close();
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error: " + ex.Message);
			}
		}

		private void ingresarComprobantesDeEgresoAbonosAComprasToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				IngresarCE objIngresarCE = new IngresarCE();
				objIngresarCE.Show();
				this.Dispose();
				this.Close();
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error: " + ex.Message);
			}
		}

		private void ingresarNotasCreditoToolStripMenuItem_Click(object sender, EventArgs e)
		{			
			try
			{
				IngresarNotasCredito objIngresarNotasCredito = new IngresarNotasCredito();
				objIngresarNotasCredito.Show();
				this.Dispose();
				this.Close();
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error: " + ex.Message);
			}
		}

		private void ingresarValesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{

			}
			catch (Exception ex)
			{
				MessageBox.Show("Error: " + ex.Message);
			}
		}

		private void ingresarNominaToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				if (!string.IsNullOrWhiteSpace(VariablesGlobales.TokenSoenac))
				{
					IngresarNomina objIngresarNomina = new IngresarNomina();
					objIngresarNomina.Show();
					this.Dispose();
					this.Close();
				}
				else
				{
					MessageBox.Show("La Empresa no tiene configurada la Transmisión de Nómina Electrónica");
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error: " + ex.Message);
			}
		}

		private void ingresarDocumentoSoporteToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				if (!string.IsNullOrWhiteSpace(VariablesGlobales.TokenSoenac))
				{
					IngresarDocumentoSoporte ingresarDocumentoSoporte = new IngresarDocumentoSoporte();
					ingresarDocumentoSoporte.Show();
					this.Dispose();
					this.Close();
				}
				else
				{
					MessageBox.Show("La Empresa no tiene configurada la Transmisión de Documento Soporte Electrónico.");
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error: " + ex.Message);
			}
		}

		private void buscarFacturasDeVentaToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				BuscarFacturasVenta objBuscarFacturasVenta = new BuscarFacturasVenta();
				objBuscarFacturasVenta.Show();
				this.Dispose();
				this.Close();
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error: " + ex.Message);
			}
		}

		private void buscarComprobantesDeEgresoAbonosAComprasToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				BuscarCE objBuscarCE = new BuscarCE();
				objBuscarCE.Show();
				this.Dispose();
				this.Close();
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error: " + ex.Message);
			}
		}

		private void cerrarSesionToolStripMenuItem_Click(object sender, EventArgs e)
		{
			
			try
			{
				VariablesGlobales.ReiniciarVariables();
				Login objLogin = new Login();
				objLogin.Show();
				this.Dispose();
				this.Close();
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error: " + ex.Message);
			}
		}

		private void salirToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				Application.Exit();
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error: " + ex.Message);
			}
		}

		private void volverToolStripMenuItem_Click(object sender, EventArgs e)
		{
			//Se limpian variables de contexto antes de retornar al grid
			try
			{
				VariablesGlobales.Ori = null;
				VariablesGlobales.IdApa = null;
				VariablesGlobales.NumApa = null;
				BuscarFacturasVenta objBuscarFacturasVenta = new BuscarFacturasVenta();
				objBuscarFacturasVenta.Show();
				this.Dispose();
				this.Close();
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error: " + ex.Message);
			}
		}

		private void buscarValesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error: " + ex.Message);
			}
		}

		private void buscarNotasCreditoToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				BuscarNotasCredito objBuscarNotasCredito = new BuscarNotasCredito();
				objBuscarNotasCredito.Show();
				this.Dispose();
				this.Close();
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error: " + ex.Message);
			}
		}

		private void buscarNominasElectronicasToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				if (!string.IsNullOrWhiteSpace(VariablesGlobales.TokenSoenac))
				{
					BuscarNominasElectronicas objBuscarNomina = new BuscarNominasElectronicas();
					objBuscarNomina.Show();
					this.Dispose();
					this.Close();
				}
				else
				{
					MessageBox.Show("La Empresa no tiene configurada la Transmisión de Nómina Electrónica");
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error: " + ex.Message);
			}
		}

		private void buscarDocumentosSoporteElectronicosToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				if (!string.IsNullOrWhiteSpace(VariablesGlobales.TokenSoenac))
				{
					BuscarDocumentosSoporteElectronicos objBuscarCarta = new BuscarDocumentosSoporteElectronicos();
					objBuscarCarta.Show();
					this.Dispose();
					this.Close();
				}
				else
				{
					MessageBox.Show("La Empresa no tiene configurada la Transmisión de Documento Soporte.");
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error: " + ex.Message);
			}
		}

		private void cajaToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				ReportarCaja objReportarCaja = new ReportarCaja();
				objReportarCaja.Show();
				this.Dispose();
				this.Close();
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error: " + ex.Message);
			}
		}

		private void reportarBalanceToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error: " + ex.Message);
			}
		}

		private void reportarTotalesVentasToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				ReportarFacturasVenta objReportarFacturasVenta = new ReportarFacturasVenta();
				objReportarFacturasVenta.Show();
				this.Dispose();
				this.Close();
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error: " + ex.Message);
			}
		}

		private async void abrirCajonToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				await Task.Run(() => SendDrawerOpenCommand());
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error: " + ex.Message);
			}
		}

		private string ObtenerIdsResolucionesFacturasVenta()
		{
			string s = "";
			ListBox.SelectedObjectCollection items = lsbResolucionesFacturasVenta.SelectedItems;
			if (items.Count > 0)
			{
				for (int i = 0; i < items.Count; i++)
				{
					if (i != (lsbResolucionesFacturasVenta.SelectedItems.Count - 1))
						s = s + ((DataRowView)items[i]).Row.ItemArray[0].ToString() + ",";
					else
						s = s + ((DataRowView)items[i]).Row.ItemArray[0].ToString();
				}
			}
			else
			{
				for (int i = 0; i < lsbResolucionesFacturasVenta.Items.Count; i++)
				{
					if (i != (lsbResolucionesFacturasVenta.Items.Count - 1))
						s = s + ((DataRowView)lsbResolucionesFacturasVenta.Items[i]).Row.ItemArray[0].ToString() + ",";
					else
						s = s + ((DataRowView)lsbResolucionesFacturasVenta.Items[i]).Row.ItemArray[0].ToString();
				}
			}
			return s;
		}

		private string ObtenerIdsResolucionesFacturasCompra()
		{
			string s = "";
			ListBox.SelectedObjectCollection items = lsbResolucionesFacturasCompra.SelectedItems;
			if (items.Count > 0)
			{
				for (int i = 0; i < items.Count; i++)
				{
					if (i != (lsbResolucionesFacturasCompra.SelectedItems.Count - 1))
						s = s + ((DataRowView)items[i]).Row.ItemArray[0].ToString() + ",";
					else
						s = s + ((DataRowView)items[i]).Row.ItemArray[0].ToString();
				}
			}
			else
			{
				for (int i = 0; i < lsbResolucionesFacturasCompra.Items.Count; i++)
				{
					if (i != (lsbResolucionesFacturasCompra.Items.Count - 1))
						s = s + ((DataRowView)lsbResolucionesFacturasCompra.Items[i]).Row.ItemArray[0].ToString() + ",";
					else
						s = s + ((DataRowView)lsbResolucionesFacturasCompra.Items[i]).Row.ItemArray[0].ToString();
				}
			}
			return s;
		}

		private string ObtenerIdsUsuarios()
		{
			string s = "";
			ListBox.SelectedObjectCollection items = lsbUsuarios.SelectedItems;
			if (items.Count > 0)
			{
				for (int i = 0; i < items.Count; i++)
				{
					if (i != (lsbUsuarios.SelectedItems.Count - 1))
						s = s + ((DataRowView)items[i]).Row.ItemArray[0].ToString() + ",";
					else
						s = s + ((DataRowView)items[i]).Row.ItemArray[0].ToString();
				}
			}
			else
			{
				for (int i = 0; i < lsbUsuarios.Items.Count; i++)
				{
					if (i != (lsbUsuarios.Items.Count - 1))
						s = s + ((DataRowView)lsbUsuarios.Items[i]).Row.ItemArray[0].ToString() + ",";
					else
						s = s + ((DataRowView)lsbUsuarios.Items[i]).Row.ItemArray[0].ToString();
				}
			}
			return s;
		}

        private void LlenarIngresosPorMedioPago(string strConnectionString, DateTime? FechaInicial, DateTime? FechaFinal)
        {
            // Limpia la tabla para evitar datos duplicados
            dataSetCaja.ConsultarCIXMedioPago.Clear();

            using (System.Data.SqlClient.SqlConnection cnn = new System.Data.SqlClient.SqlConnection(strConnectionString))
            {
                // Consulta de ingresos de contado agrupados por medio de pago
                string query = @"
SELECT M.MedioPago, M.Valor
FROM (
    SELECT SUM(CI.Efectivo) AS Efectivo, SUM(CI.ValorCheque) AS ValorCheque, SUM(CI.CuentaCuatro) AS CuentaCuatro,
           SUM(CI.CuentaDos) AS CuentaDos, SUM(CI.CuentaUno) AS CuentaUno, SUM(CI.Nequi) AS Nequi,
           SUM(CI.CuentaTres) AS CuentaTres, SUM(CI.DaviPlata) AS DaviPlata, SUM(CI.CuentaCinco) AS CuentaCinco
    FROM CI
    INNER JOIN FacturasVenta FV ON FV.Id = CI.IdFactura
    WHERE FV.IdFormaPago = 1
      AND FV.IdResolucion <> @IdResolucionBorrador
      AND (@FechaInicial IS NULL OR CI.Fecha >= @FechaInicial)
      AND (@FechaFinal IS NULL OR CI.Fecha < DATEADD(DAY, 1, @FechaFinal))
) S
CROSS APPLY (VALUES (1, 'EFECTIVO', S.Efectivo), (2, 'CUENTA CUATRO', S.CuentaCuatro), (3, 'CUENTA DOS', S.CuentaDos),
                    (4, 'CUENTA UNO', S.CuentaUno), (5, 'NEQUI', S.Nequi), (6, 'CUENTA TRES', S.CuentaTres),
                    (7, 'DAVIPLATA', S.DaviPlata), (8, 'CUENTA CINCO', S.CuentaCinco), (9, 'VALOR CHEQUE', S.ValorCheque)) M(Orden, MedioPago, Valor)
WHERE M.Valor IS NOT NULL AND M.Valor <> 0
ORDER BY M.Valor DESC, M.Orden;";

                using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(query, cnn))
                {
                    cmd.Parameters.Add("@IdResolucionBorrador", SqlDbType.Int).Value = Convert.ToInt32(FacturacionWindows.Enumeradores.ResolucionesFacturasVenta.Borrador);
                    cmd.Parameters.Add("@FechaInicial", SqlDbType.DateTime).Value = FechaInicial.HasValue ? (object)FechaInicial.Value : DBNull.Value;
                    cmd.Parameters.Add("@FechaFinal", SqlDbType.DateTime).Value = FechaFinal.HasValue ? (object)FechaFinal.Value : DBNull.Value;

                    using (System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter(cmd))
                    {
                        // Llena la tabla del DataSet con los resultados de la consulta
                        da.Fill(dataSetCaja.ConsultarCIXMedioPago);
                    }
                }
            }
        }


        private void CargarListBoxResolucionesFacturasVenta()
		{
			Logica.ResolucionesFacturasVenta objResolucionesFacturasVenta = new Logica.ResolucionesFacturasVenta();
			objResolucionesFacturasVenta.ConsultarResolucionesFacturasVentaActivas(VariablesGlobales.Propietario);
			//Esto debido a que La resolucion Nomina no se puede recaudar
			for (int i = 0; i < objResolucionesFacturasVenta.DT.Rows.Count; i++)
			{
				if (objResolucionesFacturasVenta.DT.Rows[i]["Id"].ToString() == (Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Nomina)).ToString())
				{
					objResolucionesFacturasVenta.DT.Rows.RemoveAt(i);
					break;	
				}
			}
			if (objResolucionesFacturasVenta.DT.Rows.Count > 0)
			{
				for (int i = 0; i < objResolucionesFacturasVenta.DT.Rows.Count; i++)
				{
					if (objResolucionesFacturasVenta.DT.Rows[i]["Id"].ToString() == (Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Apartados)).ToString() ||
								   objResolucionesFacturasVenta.DT.Rows[i]["Id"].ToString() == (Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Cotizaciones)).ToString() ||
								   objResolucionesFacturasVenta.DT.Rows[i]["Id"].ToString() == (Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Otros)).ToString() ||
								   objResolucionesFacturasVenta.DT.Rows[i]["Id"].ToString() == (Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador)).ToString())
					{
						objResolucionesFacturasVenta.DT.Rows.RemoveAt(i);
						i = -1;
					}
				}
				lsbResolucionesFacturasVenta.DataSource = objResolucionesFacturasVenta.DT;
				lsbResolucionesFacturasVenta.ClearSelected();
			}
			else
			{
				lsbResolucionesFacturasVenta.Items.Add("-1.NO HAY RESOLUCIONES");
			}
		}

		private void CargarListBoxResolucionesFacturasCompra()
		{
			DataTable dt = new DataTable();
			dt.Columns.Add("Id");
			dt.Columns.Add("Resolucion");
			DataRow row = dt.NewRow();
			row["Id"] = "1";
			row["Resolucion"] = "COMPRAS";
			dt.Rows.Add(row);
			if (VariablesGlobales.Propietario == false)
			{
				row = dt.NewRow();
				row["Id"] = "2";
				row["Resolucion"] = "COMPRAS 2";
				dt.Rows.Add(row);
			}
			lsbResolucionesFacturasCompra.DataSource = dt;
		}

		private void CargarListBoxUsuarios()
		{
			Logica.Usuarios objUsuarios = new Logica.Usuarios();
			objUsuarios.Activo = true;
			objUsuarios.IdUsuariosNoMostrar = Convert.ToInt32(Enumeradores.Usuarios.SUPERADMINISTRADOR).ToString();
			objUsuarios.ConsultarUsuarios();
			if (objUsuarios.DT.Rows.Count > 0)
			{
				lsbUsuarios.DataSource = objUsuarios.DT;
				lsbUsuarios.ClearSelected();
			}
			else
			{
				lsbUsuarios.Items.Add("-1.NO HAY USUARIOS");
			}
		}

		private void CheckearDesCheckearExtractos(bool blnValor)
		{
            chkMedioPagoVentas.Checked = blnValor;
            chkDescuentosVentas.Checked = blnValor;
            chkFacturasVentaContado.Checked = blnValor;
			chkAbonosFacturasVentaCredito.Checked = blnValor;
			chkAbonosApartados.Checked = blnValor;
			chkVales.Checked = blnValor;
			chkOtrosIngresos.Checked = blnValor;
			chkFacturasCompraContado.Checked = blnValor;
			chkAbonosFacturasCompraCredito.Checked = blnValor;
			chkNotasCreditoDevoluciones.Checked = blnValor;
			chkGastosXConcepto.Checked = blnValor;
		}

		private void FormatearGrillaFacturasVentaContado()
		{
			grvFacturasVentaContado.Columns["Valor"].DefaultCellStyle.Format = "c";
			grvFacturasVentaContado.Columns["Valor"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvFacturasVentaContado.Columns["MedioPago"].HeaderText = "MEDIO DE PAGO";
            grvFacturasVentaContado.Columns["Valor"].HeaderText = "VALOR";
		}

		private void FormatearGrillaFacturasVentaCredito()
		{
			grvFacturasVentaCredito.Columns["Valor"].DefaultCellStyle.Format = "c";
			grvFacturasVentaCredito.Columns["Valor"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvFacturasVentaCredito.Columns["MedioPago"].HeaderText = "MEDIO DE PAGO";
            grvFacturasVentaCredito.Columns["Valor"].HeaderText = "VALOR";
		}

		void FormatearGrillaFacturasVentaRecaudo()
		{

		}

		private void FormatearGrillaVales()
		{
			grvVales.Columns["Valor"].DefaultCellStyle.Format = "c";
			grvVales.Columns["Valor"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvVales.Columns["MedioPago"].HeaderText = "MEDIO DE PAGO";
            grvVales.Columns["Valor"].HeaderText = "VALOR";
		}

		private void FormatearGrillaAbonosApartados()
		{
			grvAbonosApartados.Columns["Valor"].DefaultCellStyle.Format = "c";
			grvAbonosApartados.Columns["Valor"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvAbonosApartados.Columns["MedioPago"].HeaderText = "MEDIO DE PAGO";
            grvAbonosApartados.Columns["Valor"].HeaderText = "VALOR";
		}

		private void FormatearGrillaRecaudoApartados()
		{
			grvOtrosIngresos.Columns["Valor"].DefaultCellStyle.Format = "c";
			grvOtrosIngresos.Columns["Valor"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvOtrosIngresos.Columns["MedioPago"].HeaderText = "MEDIO DE PAGO";
            grvOtrosIngresos.Columns["Valor"].HeaderText = "VALOR";
		}

		private void FormatearGrillaOtrosIngresos()
		{
			grvOtrosIngresos.Columns["Valor"].DefaultCellStyle.Format = "c";
			grvOtrosIngresos.Columns["Valor"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
			grvOtrosIngresos.Columns["Concepto"].HeaderText = "CONCEPTO";
			grvOtrosIngresos.Columns["Valor"].HeaderText = "VALOR";
		}

		private void FormatearGrillaFacturasCompraContado()
		{
			grvFacturasCompraContado.Columns["Valor"].DefaultCellStyle.Format = "c";
			grvFacturasCompraContado.Columns["Valor"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvFacturasCompraContado.Columns["MedioPago"].HeaderText = "MEDIO DE PAGO";
            grvFacturasCompraContado.Columns["Valor"].HeaderText = "VALOR";
		}

		private void FormatearGrillaFacturasCompraCredito()
		{
			grvFacturasCompraCredito.Columns["Valor"].DefaultCellStyle.Format = "c";
			grvFacturasCompraCredito.Columns["Valor"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvFacturasCompraCredito.Columns["MedioPago"].HeaderText = "MEDIO DE PAGO";
            grvFacturasCompraCredito.Columns["Valor"].HeaderText = "VALOR";
		}

		private void FormatearGrillaFacturasCompraRecaudo()
		{
			grvNotasCreditoDevoluciones.Columns["Valor"].DefaultCellStyle.Format = "c";
			grvNotasCreditoDevoluciones.Columns["Valor"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvNotasCreditoDevoluciones.Columns["MedioPago"].HeaderText = "MEDIO DE PAGO";
            grvNotasCreditoDevoluciones.Columns["Valor"].HeaderText = "VALOR";
		}

		private void FormatearGrillaNotasCreditoDevoluciones()
		{
			grvNotasCreditoDevoluciones.Columns["Valor"].DefaultCellStyle.Format = "c";
			grvNotasCreditoDevoluciones.Columns["Valor"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
			grvNotasCreditoDevoluciones.Columns["Numero"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;			
			grvNotasCreditoDevoluciones.Columns["NumeroFacturaVenta"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
			grvNotasCreditoDevoluciones.Columns["Concepto"].Visible = false;
			grvNotasCreditoDevoluciones.Columns["Numero"].HeaderText = "NUMERO";
			grvNotasCreditoDevoluciones.Columns["Valor"].HeaderText = "VALOR";
			grvNotasCreditoDevoluciones.Columns["Concepto"].HeaderText = "CONCEPTO";
			grvNotasCreditoDevoluciones.Columns["NumeroFacturaVenta"].HeaderText = "FACTURA";
			grvNotasCreditoDevoluciones.Columns["NombreComercialCliente"].HeaderText = "CLIENTE";
		}

		private void FormatearGrillaGastosXConcepto()
		{
			grvGastosXConcepto.Columns["Id"].Visible = false;
			grvGastosXConcepto.Columns["Valor"].DefaultCellStyle.Format = "c";
			grvGastosXConcepto.Columns["Valor"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
			grvGastosXConcepto.Columns["NombreConceptoContable"].HeaderText = "CONCEPTO";
			grvGastosXConcepto.Columns["Valor"].HeaderText = "VALOR";
		}

		private void SendDrawerOpenCommand()
		{
			try
			{
				// Crear una cadena para contener la secuencia de control de la Impresora termica
				string strApertura = "";
				bool b = RawPrinterHelper.SendStringToPrinter("POS", strApertura);
				if (!b)
				{
					MessageBox.Show("Error al enviar comando a la impresora.");
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error: " + ex.Message);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
