/*
 * A WPF dialog that calculates the allowed area tolerance for a land plot. The user types an area
 * or picks a closed polyline in the drawing, and chooses a cartographic material from a list. Any
 * change to either input recomputes the tolerance through DataSet.KartografineMedziaga and shows
 * it with the resulting maximum and minimum area. The caller's AutoCAD transaction is kept and
 * used to read the picked polyline, so it must stay open while the dialog is in use.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static ZKada.MyCommands;

namespace ZKada.Dialogs.PlotoPaklaida
{
    public partial class DialogPlotoPaklaida : Window
    {

        /// <summary>
        /// This is the caller's open transaction. Picked polylines are opened through it for
        /// reading.
        /// </summary>
        Transaction m_acTrans;

        public DialogPlotoPaklaida(Transaction acTrans)
        {
            InitializeComponent();
            cbKartografineMedziaga.ItemsSource = DataSet.KartografineMedziaga.Pavadinimai;
            m_acTrans = acTrans;
        }

        private void PreviewTextInputPositiveIntegerNumber(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled rejects the typed characters, so only text matching the
            // positive-integer pattern reaches the box.
            e.Handled = !MyConstants.inputPositiveIntegerNumber.IsMatch(e.Text);
        }

        private void btnIsBrezinio_Click(object sender, RoutedEventArgs e)
        {
            Editor acDocEd = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // The dialog is hidden while the user picks in the drawing, and it returns when the
            // using block ends.
            using (acDocEd.StartUserInteraction(this))
            {
                Polyline acPline;

                // The filter keeps only lightweight polylines whose group 70 flags are 1 or 129.
                // Both of these values have the closed bit set.
                TypedValue[] acTypValAr = new TypedValue[] {
                    new Autodesk.AutoCAD.DatabaseServices.TypedValue(
                        (int)DxfCode.Start, "LWPOLYLINE"),
                    new Autodesk.AutoCAD.DatabaseServices.TypedValue(
                        (int)DxfCode.Operator, "<OR"),
                        new Autodesk.AutoCAD.DatabaseServices.TypedValue(
                            (int)DxfCode.Int16, 1),
                        new Autodesk.AutoCAD.DatabaseServices.TypedValue(
                            (int)DxfCode.Int16, 129),
                    new Autodesk.AutoCAD.DatabaseServices.TypedValue(
                        (int)DxfCode.Operator, "OR>")
                };
                Autodesk.AutoCAD.EditorInput.SelectionFilter acSelFtr = new Autodesk.AutoCAD.EditorInput.SelectionFilter(acTypValAr);
                PromptSelectionOptions acSelPrOpts = new PromptSelectionOptions();
                acSelPrOpts.MessageForAdding = "\nParink poliliniją: ";
                acSelPrOpts.SingleOnly = true;
                PromptSelectionResult acSSPrompt = acDocEd.GetSelection(acSelPrOpts, acSelFtr);
                if (acSSPrompt.Status == PromptStatus.OK)
                {
                    acPline = (Polyline)m_acTrans.GetObject(acSSPrompt.Value[0].ObjectId, OpenMode.ForRead);
                    // Setting the text fires TextChanged, so the tolerance is recomputed from the
                    // picked area.
                    tbPlotas.Text = acPline.Area.AsString(0);
                }

            }
        }

        private void tbPlotas_TextChanged(object sender, TextChangedEventArgs e)
        {
            apskaiciuokUzpildykPaklaida();
        }


        private void cbKartografineMedziaga_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            apskaiciuokUzpildykPaklaida();
        }

        private void apskaiciuokUzpildykPaklaida()
        {
            // WPF can raise change events while InitializeComponent is still running, before the
            // other text boxes exist. This check skips those early calls.
            if (this.IsInitialized)
            {
                string plotasStr = tbPlotas.Text;
                int kartografinesMedziagosIndeksas = cbKartografineMedziaga.SelectedIndex;
                if (plotasStr.IsNumeric() && kartografinesMedziagosIndeksas >= 0)
                {
                    var plotas = plotasStr.ToMyInteger(out _);
                    var paklaida = DataSet.KartografineMedziaga.PlotoPaklaidaKvm(plotas, kartografinesMedziagosIndeksas);
                    // A negative tolerance counts as no result, and the fields are cleared. For
                    // example, an area of 1000 with a tolerance of 12 shows a maximum of 1012 and
                    // a minimum of 988.
                    if (paklaida >= 0)
                    {
                        var max = plotas + paklaida;
                        var min = plotas - paklaida;
                        tbPlotasPaklaida.Text = paklaida.ToString();
                        tbPlotasMax.Text = max.ToString();
                        tbPlotasMin.Text = min.ToString();
                    }
                    else
                    {
                        tbPlotasMax.Text = "";
                        tbPlotasMin.Text = "";
                        tbPlotasPaklaida.Text = "";
                    }
                }
                else
                {
                    // The fields are also cleared when the area is not numeric or no material is
                    // selected.
                    tbPlotasMax.Text = "";
                    tbPlotasMin.Text = "";
                    tbPlotasPaklaida.Text = "";
                }
            }
        }

    }

}
