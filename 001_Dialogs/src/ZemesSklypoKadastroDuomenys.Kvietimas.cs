/*
 * Holds one invitation record for binding to a WPF view. Each string or flag property raises
 * PropertyChanged only when its value really changes. An instance is built in one of three ways:
 * empty or from a list of strings, both through the shared KvietimasPropertiesMapping, or directly
 * from a Kviestinis person. ToDataList turns it back into a list through that same mapping. Every
 * constructor also supplies the lists used to pick times and dates.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using FileHelpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO.Compression;
using System.Security.Policy;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using static ZKada.MyCommands;

namespace ZKada
{
    public partial class ZemesSklypoKadastroDuomenys : INotifyPropertyChanged
    {

        public partial class Kvietimas : INotifyPropertyChanged
        {
            /// <summary>
            /// Each setter compares before assigning, so setting the same value again raises no
            /// event and causes no refresh. The name string passed must match the property name, or
            /// bindings will not update.
            /// </summary>
            public string KviestinisAsmuo                       // Kviečiamojo asmens vardas, pavardė (ar juridinio asmens pavadinimas).
            { get => kviestinisAsmuo; set { if (kviestinisAsmuo != value) { kviestinisAsmuo = value; NotifyPropertyChanged("KviestinisAsmuo"); } } }
            public string KodasArbaGimimoData                   // Kviečimo asmens kodas arba gimimo data.
            { get => kodasArbaGimimoData; set { if (kodasArbaGimimoData != value) { kodasArbaGimimoData = value; NotifyPropertyChanged("KodasArbaGimimoData"); } } }
            public string KviestinioAdresas                     // Kviečiamojo asmens adresas.
            { get => kviestinioAdresas; set { if (kviestinioAdresas != value) { kviestinioAdresas = value; NotifyPropertyChanged("KviestinioAdresas"); } } }
            public string TekstasKvieciameJus                   // Teksto ištrauka "apie Jus" pagal konkretaus asmens kviestinio blokus (ribos ar iškelti kaip sklypo namas/kt. statinys) ir kt.
            { get => tekstasKvieciameJus; set { if (tekstasKvieciameJus != value) { tekstasKvieciameJus = value; NotifyPropertyChanged("TekstasKvieciameJus"); } } }
            public string SklypuNrRibuAkte                      // Teksto ištrauka, jei asmuo - sklypo savininkas.
            { get => sklypuNrRibuAkte; set { if (sklypuNrRibuAkte != value) { sklypuNrRibuAkte = value; NotifyPropertyChanged("SklypuNrRibuAkte"); } } }                                                         
            public string ZenklinimoData                        // Nurodoma data, kada rengiamas tikslinimas ir kvietimas pasirašyti sutikimo.
            { get => zenklinimoData; set { if (zenklinimoData != value) { zenklinimoData = value; NotifyPropertyChanged("ZenklinimoData"); } } }
            public string ZenklinimoLaikas                      // Nurodomas laikas, nuo kada pradedamas tikslinimas ir pagal šį kvietimą pasirašomas sutikimas.
            { get => zenklinimoLaikas; set { if (zenklinimoLaikas != value) { zenklinimoLaikas = value; NotifyPropertyChanged("ZenklinimoLaikas"); } } }
            public string KvietimoData                          // Nurodoma Kvietimo parengimo data.
            { get => kvietimoData; set { if (kvietimoData != value) { kvietimoData = value; NotifyPropertyChanged("KvietimoData"); } } }
            public string FragmentoData                         // Nurodoma data, iki kada kartu su sutikimu pateikiamas žemės sklypo fragmento brėžinys.
            { get => fragmentoData; set { if (fragmentoData != value) { fragmentoData = value; NotifyPropertyChanged("FragmentoData"); } } }
            public bool Nepasirase { get => nepasirase; set { if (nepasirase != value) { nepasirase = value; NotifyPropertyChanged("Nepasirase"); } } }

            /// <summary>
            /// Assigned by reference from MyCommands.DataSet, so all invitations share one list
            /// object, and a change to it is seen by every one of them.
            /// </summary>
            public List<string> GalimiZenklinimoLaikai { get; }
            /// <summary>
            /// Each instance builds two choices: an empty string and the current date in yyyy-MM-dd
            /// form. The date is taken at construction, so it does not advance for long-lived
            /// instances.
            /// </summary>
            public List<string> GalimosDatos { get; }
            /// <summary>
            /// Set only by the constructor that takes a Kviestinis. Instances built empty or from a
            /// list leave it null.
            /// </summary>
            public ObjectIdCollection RbzPosIdColl { get; }

            public Kvietimas()
            {
                // Which members get values, and what those values are, is decided by the mapping
                // rather than here. The two lists are set afterwards.
                this.InitializePublicPropreties(MyCommands.DataSet.KvietimasPropertiesMapping);
                GalimiZenklinimoLaikai = MyCommands.DataSet.GalimiZenklinimoLaikai;
                GalimosDatos = new List<string> { "", DateTime.Today.ToString("yyyy-MM-dd") };
            }

            public Kvietimas(List<string> duomenys)
            {
                // The same mapping drives ToDataList, so the order of duomenys has to follow that
                // mapping.
                this.FillPublicPropreties(MyCommands.DataSet.KvietimasPropertiesMapping, duomenys);
                GalimiZenklinimoLaikai = MyCommands.DataSet.GalimiZenklinimoLaikai;
                GalimosDatos = new List<string> { "", DateTime.Today.ToString("yyyy-MM-dd") };
            }
            public Kvietimas(Kviestiniai.Kviestinis kvAsmuo)
            {
                // Backing fields are written directly, so no PropertyChanged is raised while the
                // object is built. The start time defaults to 9:00, the invitation date to today,
                // and the marking and fragment dates to empty strings.
                eilesNr = 0;
                igalintas = true;
                siunciamaEPastu = false;
                kviestinisAsmuo = kvAsmuo.Pavadinimas;
                kodasArbaGimimoData = kvAsmuo.KodasArbaGimimoData;
                kviestinioAdresas = kvAsmuo.Adresas;
                // Both passages are produced by the Kviestinis methods at this moment, so later
                // changes to the person do not show here.
                tekstasKvieciameJus = kvAsmuo.GetKvieciameJus();
                sklypuNrRibuAkte = kvAsmuo.GetSklypuNrRibuAkte();
                zenklinimoData = "";
                zenklinimoLaikas = "9:00";
                kvietimoData = DateTime.Today.ToString("yyyy-MM-dd");
                fragmentoData = "";
                GalimiZenklinimoLaikai = MyCommands.DataSet.GalimiZenklinimoLaikai;
                GalimosDatos = new List<string> { "", DateTime.Today.ToString("yyyy-MM-dd") };
                // ObjectIdCollection is a reference type, so this shares the person's collection
                // object rather than holding a copy.
                RbzPosIdColl = kvAsmuo.RibPosIdColl;
            }

            

            /// <summary>
            /// Returns the property values in mapping order, which is the form the list constructor
            /// reads.
            /// </summary>
            public List<string> ToDataList()
            {
                return this.GetPublicPropertiesValuesList(MyCommands.DataSet.KvietimasPropertiesMapping);
            }

            #region NotifyPropertyChanged
            public event PropertyChangedEventHandler PropertyChanged;
            public void NotifyPropertyChanged(string propName)

            {
                // The event field is null when there are no subscribers, and this check prevents a
                // NullReferenceException when no view is bound.
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propName));

            }

            #endregion

        }

    }

}
