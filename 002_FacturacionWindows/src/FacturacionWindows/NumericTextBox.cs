using System;
using System.Windows.Forms;

namespace FacturacionWindows
{
    /// <summary>
    /// Caja de texto de un valor numérico: Value escribe el número en Text y lo lee de Text
    /// (vacío es 0).
    /// </summary>
    public class NumericTextBox : TextBox
    {
        public decimal Value
        {
            get { return string.IsNullOrWhiteSpace(Text) ? 0 : Convert.ToDecimal(Text); }
            set { Text = value.ToString(); }
        }
    }
}
