/*
 * Sets up the invoice search grid: it hides internal and technical columns, adds a DIAN status
 * column once, and formats the payment-method columns. FormatearGrilla first records each payment
 * column's auto-size mode and switches auto-sizing off. It then calls the classification and
 * formatting steps and restores the saved modes in a finally block, so they come back even if
 * formatting throws. The "Ver cuentas" checkbox controls whether the five account-payment columns
 * are visible, and its state is also stored in VariablesGlobales.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

namespace FacturacionWindows
{
    public partial class BuscarFacturasVenta : FormBase
    {
        void FormatearGrilla()
        {
            // The string indexer returns null for a name the grid lacks, so every column from here
            // to ClasificarColumnaDian must exist in the bound data or setting Visible throws
            // NullReferenceException; only JsonSoenac and status_code are checked first.
            grvFacturasVenta.Columns["Id"].Visible = false;
            grvFacturasVenta.Columns["IdEmpresa"].Visible = false;
            grvFacturasVenta.Columns["IdProyecto"].Visible = false;
            grvFacturasVenta.Columns["Proyecto"].Visible = false;
            grvFacturasVenta.Columns["Numero"].Visible = false;
            grvFacturasVenta.Columns["NombreComercialCliente"].Visible = false;
            grvFacturasVenta.Columns["NumeroDocumentoIdentidadCliente"].Visible = false;
            grvFacturasVenta.Columns["IdResolucion"].Visible = false;
            grvFacturasVenta.Columns["IdFormaPago"].Visible = false;
            grvFacturasVenta.Columns["IdCliente"].Visible = false;
            grvFacturasVenta.Columns["ReteIva"].Visible = false;
            grvFacturasVenta.Columns["ReteIca"].Visible = false;
            grvFacturasVenta.Columns["ReteRenta"].Visible = false;
            grvFacturasVenta.Columns["Ajuste"].Visible = false;
            grvFacturasVenta.Columns["IdEmpleadoElaboro"].Visible = false;
            grvFacturasVenta.Columns["DineroRecibido"].Visible = false;
            grvFacturasVenta.Columns["DineroDevuelto"].Visible = false;
            grvFacturasVenta.Columns["TipoResolucion"].Visible = false;
            grvFacturasVenta.Columns["IdUsuarioInserto"].Visible = false;
            grvFacturasVenta.Columns["FechaInserto"].Visible = false;
            grvFacturasVenta.Columns["IdUsuarioModifico"].Visible = false;
            grvFacturasVenta.Columns["FechaModifico"].Visible = false;
            grvFacturasVenta.Columns["EmpleadoElaboro"].Visible = false;
            grvFacturasVenta.Columns["Anulado"].Visible = false;
            grvFacturasVenta.Columns["IdFacturaApartado"].Visible = false;
            grvFacturasVenta.Columns["NumeroFacturaApartado"].Visible = false;
            grvFacturasVenta.Columns["NumeroFacturaApartadoListado"].Visible = false;
            grvFacturasVenta.Columns["PorcentajeReteRenta"].Visible = false;
            grvFacturasVenta.Columns["PorcentajeReteIva"].Visible = false;
            grvFacturasVenta.Columns["PorcentajeReteIca"].Visible = false;
            grvFacturasVenta.Columns["BaseRetenciones"].Visible = false;
            grvFacturasVenta.Columns["SerieNumero"].Visible = false;
            grvFacturasVenta.Columns["Som"].Visible = false;
            grvFacturasVenta.Columns["TotalAPagar"].Visible = false;
            grvFacturasVenta.Columns["ComisionBase"].Visible = false;
            grvFacturasVenta.Columns["ComisionIva"].Visible = false;
            grvFacturasVenta.Columns["TotalBruto"].Visible = false;
            grvFacturasVenta.Columns["CorrelativoUnicoCarga"].Visible = false;
            grvFacturasVenta.Columns["uuid"].Visible = false;
            grvFacturasVenta.Columns["issue_date"].Visible = false;
            grvFacturasVenta.Columns["qr_link"].Visible = false;
            grvFacturasVenta.Columns["EstadoDianTexto"].Visible = false;
            grvFacturasVenta.Columns["ClaseSinConfirmar"].Visible = false;
            if (grvFacturasVenta.Columns.Contains("JsonSoenac")) grvFacturasVenta.Columns["JsonSoenac"].Visible = false;
            if (grvFacturasVenta.Columns.Contains("status_code")) grvFacturasVenta.Columns["status_code"].Visible = false;

            // The Contains guard keeps repeated calls from inserting a second column. The new
            // column shows the hidden EstadoDianTexto value under a short header and becomes the
            // first column at index 0.
            if (!grvFacturasVenta.Columns.Contains("EstadoDIAN"))
            {
                DataGridViewTextBoxColumn colDian = new DataGridViewTextBoxColumn();
                colDian.Name = "EstadoDIAN";
                colDian.HeaderText = "DIAN";
                colDian.Width = 25;
                colDian.ReadOnly = true;
                colDian.DataPropertyName = "EstadoDianTexto";
                colDian.SortMode = DataGridViewColumnSortMode.Automatic;
                colDian.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                grvFacturasVenta.Columns.Insert(0, colDian);
            }

            // The modes must be read before SuspenderAutoajusteMediosPago sets every payment
            // column to None; otherwise the restore step would only write None back.
            DataGridViewAutoSizeColumnMode[] arrModosAnteriores = LeerAutoajusteMediosPago();
            try
            {
                SuspenderAutoajusteMediosPago();
                ClasificarColumnaDian();
                FormatearColumnasMediosPago();
            }
            finally
            {
                // Inside finally, an exception thrown while restoring replaces any exception
                // raised in the try block.
                RestaurarAutoajusteMediosPago(arrModosAnteriores);
            }
        }

        /// <summary>
        /// Returns one mode per name in arrColumnasMediosPago, in the same order.
        /// RestaurarAutoajusteMediosPago depends on that order, because it pairs modes with columns
        /// by index.
        /// </summary>
        private DataGridViewAutoSizeColumnMode[] LeerAutoajusteMediosPago()
        {
            var arrModos = new DataGridViewAutoSizeColumnMode[arrColumnasMediosPago.Length];
            for (int i = 0; i < arrColumnasMediosPago.Length; i++)
            {
                arrModos[i] = grvFacturasVenta.Columns[arrColumnasMediosPago[i]].AutoSizeMode;
                // A column that was None is later restored as NotSet, so after formatting it
                // follows the grid's AutoSizeColumnsMode instead of keeping a fixed width.
                if (arrModos[i] == DataGridViewAutoSizeColumnMode.None) arrModos[i] = DataGridViewAutoSizeColumnMode.NotSet;
            }
            return arrModos;
        }

        private void SuspenderAutoajusteMediosPago()
        {
            for (int i = 0; i < arrColumnasMediosPago.Length; i++)
            {
                grvFacturasVenta.Columns[arrColumnasMediosPago[i]].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            }
        }

        /// <summary>
        /// Every column is restored even if an earlier one fails. Only the first failure is
        /// rethrown, and ExceptionDispatchInfo keeps its original stack trace; later failures are
        /// dropped.
        /// </summary>
        private void RestaurarAutoajusteMediosPago(DataGridViewAutoSizeColumnMode[] arrModosAnteriores)
        {
            ExceptionDispatchInfo primerError = null;
            for (int i = 0; i < arrColumnasMediosPago.Length; i++)
            {
                try
                {
                    grvFacturasVenta.Columns[arrColumnasMediosPago[i]].AutoSizeMode = arrModosAnteriores[i];
                }
                catch (Exception ex)
                {
                    if (primerError == null) primerError = ExceptionDispatchInfo.Capture(ex);
                }
            }
            if (primerError != null) primerError.Throw();
        }

        private void FormatearColumnasMediosPago()
        {
            // Headers are matched to arrColumnasMediosPago by position, so that array can hold at
            // most eight names or the lookup below goes out of range.
            var arrEncabezados = new[]{"EFECTIVO", "NEQUI", "DAVIPLATA", "CUENTA 1", "CUENTA 2", "CUENTA 3", "CUENTA 4", "CUENTA 5"};
            for (int i = 0; i < arrColumnasMediosPago.Length; i++)
            {
                DataGridViewColumn columnaMedioPago = grvFacturasVenta.Columns[arrColumnasMediosPago[i]];
                // The copy constructor keeps the column's existing style settings and changes only
                // the format and alignment. With format "n", a value of 1234.5 appears as 1,234.50
                // under an en-US culture.
                columnaMedioPago.DefaultCellStyle = new DataGridViewCellStyle(columnaMedioPago.DefaultCellStyle){Format = "n", Alignment = DataGridViewContentAlignment.MiddleRight};
                columnaMedioPago.HeaderText = arrEncabezados[i];
            }
            AplicarVisibilidadCuentas();
        }

        private void AplicarVisibilidadCuentas()
        {
            // Any of these names missing from the grid is skipped, so a data source with fewer
            // account columns does not fail.
            var arrColumnasCuentas = new[]{"PagoCuenta1", "PagoCuenta2", "PagoCuenta3", "PagoCuenta4", "PagoCuenta5"};
            foreach (var itemColCuenta in arrColumnasCuentas)
            {
                if (!grvFacturasVenta.Columns.Contains(itemColCuenta)) continue;
                grvFacturasVenta.Columns[itemColCuenta].Visible = chkVerCuentas.Checked;
            }
        }

        private void chkVerCuentas_CheckedChanged(object sender, EventArgs e)
        {
            // The checkbox state is saved globally before the visibility is applied.
            VariablesGlobales.BFVVerCuentas = chkVerCuentas.Checked;
            AplicarVisibilidadCuentas();
        }
    }
}
