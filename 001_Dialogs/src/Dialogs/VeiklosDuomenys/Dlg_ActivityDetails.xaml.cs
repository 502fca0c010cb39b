/*
 * Edits the shared MyCommands.MyActivityDetails object through a bound form, and opens, saves or
 * saves-as its file. The constructor loads a logo into the window resources, binds the form and
 * puts the current file name into the title; Open and SaveAs refresh that title. OK and SaveAs
 * first push each listed control's value into the object through UpdateSource. OK then saves,
 * fills a new BuyerData from the object and assigns it to MyCommands.AppLicense.Buyer. Cancel only
 * closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using JalveBex;

namespace ZKada.Dialogs.VeiklosDuomenys
{
    public partial class Dlg_ActivityDetails : Window
    {
        public Dlg_ActivityDetails()
        {
            InitializeComponent();

            // ikeliam ikona i xaml galutiniam windowsui
            BitmapImage logo = new BitmapImage();
            logo.BeginInit();
            // A pack URI into this assembly's Resources/logo.ico, with the assembly named by
            // MyCommands.MyAssemblyName. Storing the image under the Logo key lets XAML resource
            // lookups find it.
            logo.UriSource = new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/logo.ico");
            logo.EndInit();
            this.Resources["Logo"] = logo;

            //Binding
            this.DataContext = MyCommands.MyActivityDetails;

            this.Title = "Veiklos duomenys (" + MyCommands.MyActivityDetails.GetFileName() + ")";
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {

            this.Close();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            UpdateSource();
            // Save runs after UpdateSource, so the file receives the values shown on screen.
            MyCommands.MyActivityDetails.Save();

            // SetBuyerData fills the new BuyerData through ref after the save, and the result is
            // handed to the license object.
            BuyerData buyer = new BuyerData();
            MyCommands.MyActivityDetails.SetBuyerData(ref buyer);
            MyCommands.AppLicense.Buyer = buyer;
            this.Close();

        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            // Only the title is refreshed here after Open; no UpdateSource runs first.
            MyCommands.MyActivityDetails.Open();
            this.Title = "Veiklos duomenys (" + MyCommands.MyActivityDetails.GetFileName() + ")";
        }

        private void SaveAs_Click(object sender, RoutedEventArgs e)
        {
            UpdateSource();
            MyCommands.MyActivityDetails.SaveAs();
            this.Title = "Veiklos duomenys (" + MyCommands.MyActivityDetails.GetFileName() + ")";
        }

        private void CbVadovoPareigos_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With no selection, or a selection that is not a string, this gives null and leaves
            // the text box unchanged. A null lookup result also leaves it unchanged.
            string selectedPareigos = (sender as ComboBox).SelectedItem as string;
            if (selectedPareigos != null)
            {
                string naudininkas = MyCommands.MyActivityDetails.GetVadovoPareigosNaudininkas(selectedPareigos);
                if (naudininkas != null)
                {
                    // The value is set on the text box, so it reaches MyActivityDetails only
                    // through that box's binding.
                    tbVadovoPareigosNaudininkas.Text = naudininkas;
                }
            }
        }

        private void UpdateSource()
        {
            // Each listed control must have a binding on the named property. Otherwise
            // GetBindingExpression returns null and the call throws NullReferenceException.
            tbPavadinimas.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            tbPavadinimasKilmininkas.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            cbVadovoPareigos.GetBindingExpression(ComboBox.TextProperty).UpdateSource();
            tbVadovoPareigosNaudininkas.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            tbVadovoVardasPavarde.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            tbVadovoVardasPavardeNaudininkas.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            tbKodas.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            tbAdresas.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            tbElPastas.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            tbTelefonas.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            tbBankoSaskaita.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            tbSudarymoVieta.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            chbYraImone.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateSource();
            dgSpecialistai.GetBindingExpression(DataGrid.ItemsSourceProperty).UpdateSource();
            tbGeodeziniaiInstrumentai.GetBindingExpression(TextBox.TextProperty).UpdateSource();
        }
    }
}
