/*
 * Confirmation window that reports its outcome in Result as a Windows Forms DialogResult: Cancel
 * from construction, and OK only when the OK button closes it.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZKada.Dialogs.DokumentuSarasasPasirinkti
{
    public partial class DokumentuSarasasPasirinkti : Window
    {
        public System.Windows.Forms.DialogResult Result { get; set; }

        public DokumentuSarasasPasirinkti()
        {
            InitializeComponent();
            this.Result = System.Windows.Forms.DialogResult.Cancel;
        }

        // Issaugam ir iseinam is dialogo lango
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.Result = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }
    }
}
