/*
 * Shows a window bound directly to the given EnvironmentLayers object, which becomes its
 * DataContext.
 */
using Autodesk.AutoCAD.Runtime;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace ZKada.Dialogs.SluoksniaiOnOff
{
    public partial class DialogSluoksniaiOnOff : Window
    {
        public DialogSluoksniaiOnOff(ZKadaDataSet.EnvironmentLayers envLayers)
        {
            InitializeComponent();
            this.DataContext = envLayers;
        }
    }
}
