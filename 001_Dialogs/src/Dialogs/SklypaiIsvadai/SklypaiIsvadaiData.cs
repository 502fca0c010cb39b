/*
 * Holds two parallel sets of plot fields, one with the suffix R and one with the suffix M, for
 * data binding. Each setter stores its value and raises PropertyChanged with the property's own
 * name, so bound controls refresh only that field. GetDataList_R and GetDataList_M flatten one set
 * into seven strings in the fixed order named in the summary; the INFO fields are not included.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace ZKada.Dialogs.SklypaiIsvadai
{
    /// <summary>
    /// Sklypų išvadai duomenys: R – žemės sklypo riba, M – projektinė žemės sklypo riba.
    /// Sąrašų tvarka (NOD ir EDR laukai): UNI_NR, KAD_NR, PLOTAS, MAT_DATA, ADRESAS, TIPAS, PASTABA.
    /// </summary>
    public class SklypaiIsvadaiData : INotifyPropertyChanged
    {
        /// <summary>
        /// String fields start as "", so the lists contain no nulls unless a caller assigns null.
        /// </summary>
        string uniNrR = "", kadNrR = "", matDataR = "", adresasR = "", tipasR = "", pastabaR = "", infoR = "";
        string uniNrM = "", kadNrM = "", matDataM = "", adresasM = "", tipasM = "", pastabaM = "", infoM = "";
        /// <summary>
        /// Areas are doubles and are turned into text only by the list methods.
        /// </summary>
        double plotasR, plotasM;

        public string UNI_NR_R { get => uniNrR; set { uniNrR = value; NotifyPropertyChanged("UNI_NR_R"); } }
        public string KAD_NR_R { get => kadNrR; set { kadNrR = value; NotifyPropertyChanged("KAD_NR_R"); } }
        public double PLOTAS_R { get => plotasR; set { plotasR = value; NotifyPropertyChanged("PLOTAS_R"); } }
        public string MAT_DATA_R { get => matDataR; set { matDataR = value; NotifyPropertyChanged("MAT_DATA_R"); } }
        public string ADRESAS_R { get => adresasR; set { adresasR = value; NotifyPropertyChanged("ADRESAS_R"); } }
        public string TIPAS_R { get => tipasR; set { tipasR = value; NotifyPropertyChanged("TIPAS_R"); } }
        public string PASTABA_R { get => pastabaR; set { pastabaR = value; NotifyPropertyChanged("PASTABA_R"); } }
        public string INFO_R { get => infoR; set { infoR = value; NotifyPropertyChanged("INFO_R"); } }

        public string UNI_NR_M { get => uniNrM; set { uniNrM = value; NotifyPropertyChanged("UNI_NR_M"); } }
        public string KAD_NR_M { get => kadNrM; set { kadNrM = value; NotifyPropertyChanged("KAD_NR_M"); } }
        public double PLOTAS_M { get => plotasM; set { plotasM = value; NotifyPropertyChanged("PLOTAS_M"); } }
        public string MAT_DATA_M { get => matDataM; set { matDataM = value; NotifyPropertyChanged("MAT_DATA_M"); } }
        public string ADRESAS_M { get => adresasM; set { adresasM = value; NotifyPropertyChanged("ADRESAS_M"); } }
        public string TIPAS_M { get => tipasM; set { tipasM = value; NotifyPropertyChanged("TIPAS_M"); } }
        public string PASTABA_M { get => pastabaM; set { pastabaM = value; NotifyPropertyChanged("PASTABA_M"); } }
        public string INFO_M { get => infoM; set { infoM = value; NotifyPropertyChanged("INFO_M"); } }

        public List<string> GetDataList_R()
        {
            // The invariant culture always writes a dot as the decimal separator whatever the
            // system locale, so an area of 12.5 becomes "12.5". The positions must match the order
            // given in the summary.
            return new List<string> { UNI_NR_R, KAD_NR_R, PLOTAS_R.ToString(CultureInfo.InvariantCulture), MAT_DATA_R, ADRESAS_R, TIPAS_R, PASTABA_R };
        }

        public List<string> GetDataList_M()
        {
            return new List<string> { UNI_NR_M, KAD_NR_M, PLOTAS_M.ToString(CultureInfo.InvariantCulture), MAT_DATA_M, ADRESAS_M, TIPAS_M, PASTABA_M };
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The name passed must match the property name exactly, or bound controls will not see the
        /// change.
        /// </summary>
        public void NotifyPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
    }
}
