/*
 * Shows error text in a window with copy and close buttons. Escape also closes it, because the
 * designer sets KeyPreview and the form sees keys before the text box. Each action catches its own
 * exceptions and reports them in a message box.
 */
using System;
using System.Windows.Forms;

namespace FacturacionWindows
{
    public partial class VerError : FormBase
    {
        public VerError()
        {
            InitializeComponent();

            // The form shows no menu but does show its close button.
            MostrarMenu = false;
            MostrarBotonCerrar = true;
            ItemMenuActivo = MenuItemActivo.Ninguno;
        }

        private void CopiarError_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Escape) Utilidadess.CerrarFormulario(this);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void btnCopiar_Click(object sender, EventArgs e)
        {
            // The using block disposes the usage scope when the handler ends, including after an
            // exception is caught.
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, nameof(btnCopiar)))
            {
                try
                {
                    // If the error text is empty, SetText throws. The catch below then reports
                    // that exception instead of confirming the copy.
                    Clipboard.SetText(txtError.Text);
                    MessageBox.Show("Error Copiado al Portapapeles.");
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void btnCerrar_Click(object sender, EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, nameof(btnCerrar)))
            {
                try
                {
                    Utilidadess.CerrarFormulario(this);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void VerError_Load(object sender, EventArgs e)
        {

        }
    }
}
