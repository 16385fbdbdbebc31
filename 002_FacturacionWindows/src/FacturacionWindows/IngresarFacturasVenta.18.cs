/*
 * Holds session-wide static collections, event handlers and CapturaCaja for the sales invoice
 * form. The handlers send every detail grid and control change into one CambioEnDetalle call.
 * CapturaCaja.Tomar copies the detail DataTable and walks the control tree. For each supported
 * input it stores a comparer and a restorer closure. Later, Coincide checks whether the same
 * container, table and control values are still in place, and RestaurarControles writes back only
 * the fields that changed. Enums for the scale button, the scale reading mode and exits without a
 * ready document close the file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using FacturacionWindows.Models;
using Microsoft.Reporting.WinForms;
using Dapper;
using FacturacionWindows.Services;

namespace FacturacionWindows
{
    public partial class IngresarFacturasVenta : FormBase
    {
        #region Campos Privados

        /// <summary>
        /// Tope del valor en pesos de un ítem.
        /// </summary>
        private static readonly decimal TopeValorEnPesosItem = 1000000000m;
        
        /// <summary>
        /// Static, so this set and the dictionaries below are shared by every instance of the form
        /// for as long as the process runs.
        /// </summary>
        private static readonly HashSet<string> _avisosRevisionMostrados = new HashSet<string>();
        
        private static readonly HashSet<string> _borradoresSinSalidaEnLaSesion = new HashSet<string>();
        
        private static readonly Dictionary<string, DateTime> _enDudaPausadosHasta = new Dictionary<string, DateTime>();
        
        private static readonly Dictionary<string, DateTime> _consultasDeFondoPausadasHasta = new Dictionary<string, DateTime>();
        
        private static readonly Dictionary<string, int?> _pisosPorPrefijo = new Dictionary<string, int?>();
        
        #endregion
        #region Handlers de eventos
        /// <summary>
        /// All four handlers ignore their arguments and funnel into the same CambioEnDetalle call,
        /// whether a cell changed, rows were added or removed, or a control changed.
        /// </summary>
        private void DetalleCeldaCambio(object s, DataGridViewCellEventArgs e) => CambioEnDetalle();
        private void DetalleFilasAgregadas(object s, DataGridViewRowsAddedEventArgs e) => CambioEnDetalle();
        private void DetalleFilasQuitadas(object s, DataGridViewRowsRemovedEventArgs e) => CambioEnDetalle();
        private void ControlCambio(object s, EventArgs e) => CambioEnDetalle();
        private void LiberarAceptadaEnPantalla(object s, EventArgs e)
        {
            _idAceptadaEnPantalla = null; _contencionCanasta = null;
        }
        #endregion
        #region Captura de caja
        /// <summary>
        /// Copia del detalle y del estado de los controles de entrada de un contenedor, para
        /// comprobar después si siguen igual y, si no, restaurarlos.
        /// </summary>
        internal sealed class CapturaCaja
        {
            private readonly Control raiz;
            private readonly DataTable detalle;
            private readonly List<Campo> campos = new List<Campo>();

            private CapturaCaja(Control raiz, DataTable tabla)
            {
                this.raiz = raiz;
                bool noRepresentable;
                // A table that is null, has more than 250 rows or contains a deleted row is
                // rejected outright. Otherwise only columns of primitive, string, decimal,
                // DateTime or Guid type pass. For example, 10 rows of int and string columns are
                // accepted, but a byte[] column throws.
                if (tabla != null && tabla.Rows.Count <= 250 && !tabla.Rows.Cast<DataRow>().Any(f => f.RowState == DataRowState.Deleted))
                    noRepresentable = tabla.Columns.Cast<DataColumn>().Any(c => !c.DataType.IsPrimitive && c.DataType != typeof(string) && c.DataType != typeof(decimal) && c.DataType != typeof(DateTime) && c.DataType != typeof(Guid));
                else
                    noRepresentable = true;
                if (noRepresentable) throw new InvalidOperationException("Detalle no representable.");
                // Because a null table throws above, Copy always has a table here. The copy is
                // independent, so later edits to the live table do not alter the snapshot.
                detalle = tabla.Copy();
                RegistrarControles(raiz);
            }

            internal static CapturaCaja Tomar(Control raiz, DataTable detalle)
            {
                return new CapturaCaja(raiz, detalle);
            }

            internal DataTable CopiarDetalle()
            {
                return detalle.Copy();
            }

            internal void RestaurarControles()
            {
                // Combos (order 0) go first, then dates, checks and radios (1), then numeric boxes
                // and text boxes (2). OrderBy is stable, so fields with the same order keep the
                // order they had in the control tree.
                foreach (Campo campo in campos.OrderBy(c => c.Orden))
                {
                    // Fields that still match are left untouched, and only the ones that differ
                    // are written back.
                    if (!campo.Igual()) campo.Restaurar();
                }
            }

            internal bool Coincide(Control contenedor, DataTable tabla)
            {
                // The container is compared by reference. The cheap size checks and the control
                // closures run before the cell-by-cell comparison.
                if (contenedor != raiz || tabla == null || tabla.Rows.Count != detalle.Rows.Count || tabla.Columns.Count != detalle.Columns.Count || campos.Any(c => !c.Igual()))
                    return false;
                for (int i = 0; i < tabla.Columns.Count; i++)
                {
                    if (tabla.Columns[i].ColumnName != detalle.Columns[i].ColumnName || tabla.Columns[i].DataType != detalle.Columns[i].DataType) return false;
                }
                for (int i = 0; i < tabla.Rows.Count; i++)
                {
                    // The deleted-row test comes first so ItemArray is never read from a deleted
                    // row, which would throw. Rows are compared by position, so reordered rows
                    // fail the check. SequenceEqual compares boxed values with Equals, so equal
                    // numbers and DBNull values match.
                    if (tabla.Rows[i].RowState == DataRowState.Deleted || !tabla.Rows[i].ItemArray.SequenceEqual(detalle.Rows[i].ItemArray)) return false;
                }
                return true;
            }

            private void CampoDe(int orden, Func<bool> igual, Action restaurar)
            {
                campos.Add(new Campo { Orden = orden, Igual = igual, Restaurar = restaurar });
            }

            private void RegistrarControles(Control contenedor)
            {
                foreach (Control control in contenedor.Controls)
                {
                    // Menus, report viewers and grids are skipped together with their children,
                    // because continue comes before the recursion. The grid's data is captured
                    // through the DataTable instead.
                    if (control is MenuStrip || control is ReportViewer || control is DataGridView) continue;

                    ComboBox combo = control as ComboBox;
                    if (combo != null)
                    {
                        // Values are copied into locals so the closures compare against the state
                        // at capture time, not the live control.
                        int indice = combo.SelectedIndex;
                        object valor = combo.SelectedValue;
                        string texto = combo.Text;
                        CampoDe(0,
                            () => (valor == null ? combo.SelectedIndex == indice : Equals(valor, combo.SelectedValue)) && combo.Text == texto,
                            () =>
                            {
                                if (valor != null) combo.SelectedValue = valor;
                                else combo.SelectedIndex = indice;
                                // Text is only rewritten for editable combos, because a
                                // DropDownList's text follows its selection.
                                if (combo.DropDownStyle != ComboBoxStyle.DropDownList && combo.Text != texto) combo.Text = texto;
                            });
                        continue;
                    }

                    DateTimePicker fecha = control as DateTimePicker;
                    if (fecha != null)
                    {
                        DateTime valor = fecha.Value;
                        bool marcada = fecha.Checked;
                        CampoDe(1,
                            () => fecha.Value == valor && fecha.Checked == marcada,
                            () =>
                            {
                                fecha.Value = valor;
                                fecha.Checked = marcada;
                            });
                        continue;
                    }

                    NumericUpDown cantidad = control as NumericUpDown;
                    if (cantidad != null)
                    {
                        decimal valor = cantidad.Value;
                        CampoDe(2, () => cantidad.Value == valor, () => cantidad.Value = valor);
                        continue;
                    }

                    CheckBox check = control as CheckBox;
                    if (check != null)
                    {
                        CheckState valor = check.CheckState;
                        CampoDe(1, () => check.CheckState == valor, () => check.CheckState = valor);
                        continue;
                    }

                    RadioButton radio = control as RadioButton;
                    if (radio != null)
                    {
                        bool valor = radio.Checked;
                        CampoDe(1, () => radio.Checked == valor, () => radio.Checked = valor);
                        continue;
                    }

                    // TextBoxBase covers every text-box control derived from it. It is checked
                    // last among the leaf types.
                    TextBoxBase caja = control as TextBoxBase;
                    if (caja != null)
                    {
                        string texto = caja.Text;
                        CampoDe(2, () => caja.Text == texto, () => caja.Text = texto);
                        continue;
                    }

                    // Only controls that matched no handled type are descended into, such as
                    // panels or group boxes. Children of a handled control are not visited.
                    if (control.HasChildren) RegistrarControles(control);
                }
            }

            private sealed class Campo
            {
                internal int Orden;
                internal Func<bool> Igual;
                internal Action Restaurar;
            }
        }
        #endregion
        #region Balanza

        private enum EstadoBotonBalanza
        {
            /// <summary>
            /// Explicit zero makes NoDisponible the default value of an unassigned field of this
            /// type. The same holds for Inactivo and LecturaDeCorte below.
            /// </summary>
            NoDisponible = 0,
            Inactiva,
            Activa,
        }
        private enum ModoLecturaBalanza
        {
            Inactivo = 0, Leyendo, LeyendoManual,
        }
        #endregion

        private enum SalidaSinDocumentoListo
        {
            LecturaDeCorte = 0,
            EsperaCerrada,
            SinRelectura,
            RelecturaIncompleta,
        }
    }
}
