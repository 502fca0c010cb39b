/*
 * Code-behind for a WPF window that edits a land parcel's cadastral data for one boundary polygon
 * inside an open AutoCAD transaction. The constructor builds a single ZemesSklypoKadastroDuomenys
 * model from the polygon, transaction and database and makes it the DataContext, so the XAML
 * bindings read and write that model directly. Most handlers are thin: they read a selection or
 * text, look up address data in the shared MyCommands.DataSet, and call one model method. The
 * row-editing handlers for owners, structures, servitudes and invitations assume each row's
 * EilesNr is its 1-based position in its collection. OK calls Save on the model before closing,
 * while Cancel only closes.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.IO.Compression;

namespace ZKada.Dialogs.KadastroDuomenys
{
    /// <summary>
    /// Interaction logic for DialogKadastroDuomenys.xaml
    /// </summary>
    public partial class DialogKadastroDuomenys : Window
    {
        /// <summary>
        /// The one model behind the whole window; every handler reads or changes its state, and it
        /// is also the binding source.
        /// </summary>
        ZemesSklypoKadastroDuomenys m_zskd;
        Transaction m_acTrans;
        PolylinesPolygon m_riba;
        /// <summary>
        /// Path of the drawing open when the window was created, used only to suggest a folder and
        /// base name for the CSV save dialogs.
        /// </summary>
        string curDrawingFileName;
        /// <summary>
        /// Read through the shared dataset on every access rather than cached, so handlers always
        /// see the dataset MyCommands currently holds.
        /// </summary>
        ZKadaDataSet.AdresaiLTData AdresaiLT { get { return MyCommands.DataSet.AdresaiLT; } } // adresų sąrašai

        public DialogKadastroDuomenys(PolylinesPolygon riba, Transaction acTrans, Database acCurDb)
        {
            // InitializeComponent must run first, because the named controls used below are
            // created by it.
            InitializeComponent();

            m_riba = riba;
            m_acTrans = acTrans;
            // The model gets a reference to this window as well as the drawing objects, and the
            // same transaction is also kept in m_acTrans.
            m_zskd = new ZemesSklypoKadastroDuomenys(acTrans, riba, this, acCurDb);
            // After this, bindings in the XAML resolve against m_zskd, so later changes to its
            // properties show up in the controls.
            this.DataContext = m_zskd;
            // Preselects the sixth entry of the marking-time list; its displayed text is what
            // invitations receive as ZenklinimoLaikas until the user picks another.
            cbGalimiKvietimuZenklinimoLaikai.SelectedIndex = 5;
            cbSavivaldybe.ItemsSource = AdresaiLT.Savivaldybes;
            cbPaskirtis.ItemsSource = MyCommands.DataSet.PaskirtysBudai.Paskirtys;
            // Filename is copied once here, so renaming or saving the drawing elsewhere later does
            // not change the CSV dialog defaults.
            curDrawingFileName = acCurDb.Filename;
        }
        #region -------------- EVENT HANDLERS --------------

        /// <summary>
        /// Runs on every activation, including the first show and each time focus comes back to the
        /// window, so the model is refreshed after work done outside it.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            // The parcel centre is recomputed only when the model has flagged it as stale,
            // avoiding repeated work on each activation.
            if (m_zskd.reikAtnaujintiSklypoCentra)
            {
                m_zskd.Set_SklypoCentras();
            }
            // The area difference text is rebuilt here as well as after each explication edit, so
            // it stays current after the model changes elsewhere.
            tbPlotuSkirtumas.Text = m_zskd.GetSklypoEksplikacijosPlotuSkirtumas();

            // po pirmo gretimybės naujo regnumerio gavimo reikia pataisyti situacijos sprendimo pavyzdiną
            m_zskd.atnaujinkSavivaldybeGalimoseRPgretimybese();
            // po pirmos vietovės pavadinimo gavimo reikia pataisyti situacijos sprendimo pavyzdiną
            // ir atnaujinti particluliarius situacijos sprendimo tipus
            m_zskd.atnaujinkFormavimoDokumetoGalimusSubjektusSprendimoTipus();
        }

        /// <summary>
        /// Cascades a municipality choice into county, elderships, settlements and the NZT
        /// department, then narrows or clears the dependent fields.
        /// </summary>
        private void cbSavivaldybe_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedValue is null when the selection is cleared, and nothing is changed then.
            if (cbSavivaldybe.SelectedValue != null)
            {
                // The cast assumes the combo's SelectedValue is an int municipality code; any
                // other type throws InvalidCastException.
                int savKodas = (int)cbSavivaldybe.SelectedValue;
                m_zskd.Duomenys.Apskritis = AdresaiLT.GetApskritis(savKodas);
                m_zskd.GalimosSeniunijos = AdresaiLT.GetSeniunijos(savKodas);
                m_zskd.GalimosGyvenvietes = AdresaiLT.GetGyvenvietes(savKodas);

                // These overloads take the new code directly, whereas Window_Activated calls the
                // overloads without a code.
                m_zskd.atnaujinkSavivaldybeGalimoseRPgretimybese(savKodas);
                m_zskd.atnaujinkFormavimoDokumetoGalimusSubjektusSprendimoTipus(savKodas);
                // jeigu nėra seniunijų parenkame savivaldybę
                if (m_zskd.GalimosSeniunijos.Count == 0)
                {
                    m_zskd.Duomenys.Seniunija = "";
                }
                else if (m_zskd.GalimosSeniunijos.Count == 1)
                {
                    m_zskd.Duomenys.Seniunija = m_zskd.GalimosSeniunijos[0].PAVADINIMAS;
                }
                else if ((!m_zskd.GalimosSeniunijosTuriSeniunija()))
                {
                    m_zskd.Duomenys.Seniunija = "";
                }

                    // gyvenviete automatiškai parenkama tik tuo atveju, kai, jos yra tik viena
                    if (m_zskd.GalimosGyvenvietes.Count == 1)
                    {
                        m_zskd.Duomenys.Gyvenviete = m_zskd.GalimosGyvenvietes[0].PAVADINIMAS;
                    }
                m_zskd.Duomenys.SkyriusNZT = AdresaiLT.GetNZTskyrius(savKodas);
            }
        }

        /// <summary>
        /// A settlement choice overrides the eldership with the one that settlement belongs to and
        /// reloads the street list.
        /// </summary>
        private void cbGyvenviete_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbGyvenviete.SelectedValue != null)
            {
                int gyvenvietesKodas = (int)cbGyvenviete.SelectedValue;
                // This replaces whatever cbSavivaldybe_SelectionChanged chose for Seniunija.
                m_zskd.Duomenys.Seniunija = AdresaiLT.GetSeniunija(gyvenvietesKodas);
                // atnaujiname galimas gatves
                m_zskd.GalimosGatves = AdresaiLT.GetGatves(gyvenvietesKodas);
                // jei gyvenvietėje yra viena gatvė - tai ir parenkam automatiškai,
                if (m_zskd.GalimosGatves.Count == 0)
                {
                    m_zskd.Duomenys.Gatve = "";
                    return;
                }
                if (m_zskd.GalimosGatves.Count == 1)
                {
                    m_zskd.Duomenys.Gatve = m_zskd.GalimosGatves[0].PAVADINIMAS;
                }
            }
        }

        /// <summary>
        /// The customer list is rebuilt each time the drop-down opens, so it reflects the model's
        /// data at that moment rather than at window creation.
        /// </summary>
        private void cbUzsakovas_DropDownOpened(object sender, EventArgs e)
        {
            m_zskd.SetGalimiUzsakovai();
        }

        private void cbUzsakovas_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbUzsakovas.SelectedValue != null)
            {
                // The selected value is stored as its string form in UzsakovoRekvizitai.
                m_zskd.Duomenys.UzsakovoRekvizitai = cbUzsakovas.SelectedValue.ToString();
            }
        }

        private void tbKadastroNr_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Looked up on every keystroke, so the place name follows partial numbers as they are
            // typed.
            m_zskd.Duomenys.KadastroVietovesPavadinimas = AdresaiLT.GetKadastroVietovesPavadinimas(tbKadastroNr.Text);
        }

        /// <summary>
        /// Shared text handler; any change recomputes both the cadastral sheet number and the
        /// boundary act number.
        /// </summary>
        private void SutartiesNumeriai_TextChanged(object sender, TextChangedEventArgs e)
        {
            m_zskd.SetKadastroLapoNr();
            m_zskd.SetRibuAktoNr();
        }

        private void cbPaskirtis_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // nustatomi galimi būdai
            if (cbPaskirtis.SelectedValue != null)
            {
                // Same int-cast assumption as the municipality combo; the possible uses are then
                // reloaded for this purpose code.
                int kodas = (int)cbPaskirtis.SelectedValue;
                m_zskd.SetGalimiBudai(kodas);
            }
        }
        #endregion

        #region ZEMES SKLYPO EKSPLIKACIJA
        /// <summary>
        /// Derives the remaining area as Plotas minus Budas2Plotas minus Budas3Plotas, read from
        /// Duomenys rather than from the text boxes, so it uses whatever the bindings have already
        /// written there. Example: 1.50 - 0.30 - 0.20 gives 1.00.
        /// </summary>
        private void Budas2_3_TextChanged(object sender, TextChangedEventArgs e)
        {
            m_zskd.Duomenys.BudasPlotas = m_zskd.Duomenys.Plotas - m_zskd.Duomenys.Budas2Plotas - m_zskd.Duomenys.Budas3Plotas;
        }

        private void btnImportZemesDuomenys_Click(object sender, RoutedEventArgs e)
        {
            // The six flags choose which sections ImportDuomenysPDF fills; this button sets only
            // the second and third, while the full import below sets all six.
            m_zskd.ImportDuomenysPDF(false, true, true, false, false, false);
        }

        private void btnIkeltEklspik_Click(object sender, RoutedEventArgs e)
        {
            m_zskd.SetEksplikacija();
        }

        /// <summary>
        /// Each explication text box follows this pattern: its text goes through KvmToHA into the
        /// matching ...Ha field, then the area difference text is recomputed so it tracks every
        /// keystroke.
        /// </summary>
        private void tbAriamaM_TextChanged(object sender, TextChangedEventArgs e)
        {
            m_zskd.Duomenys.AriamaHa = tbAriamaM.Text.KvmToHA();
            tbPlotuSkirtumas.Text = m_zskd.GetSklypoEksplikacijosPlotuSkirtumas();
        }

        /// <summary>
        /// Same conversion and refresh as tbAriamaM_TextChanged, for SodaiHa.
        /// </summary>
        private void tbSodaiM_TextChanged(object sender, TextChangedEventArgs e)
        {
            m_zskd.Duomenys.SodaiHa = tbSodaiM.Text.KvmToHA();
            tbPlotuSkirtumas.Text = m_zskd.GetSklypoEksplikacijosPlotuSkirtumas();
        }

        /// <summary>
        /// Same conversion and refresh, for PievosHa.
        /// </summary>
        private void tbPievosM_TextChanged(object sender, TextChangedEventArgs e)
        {
            m_zskd.Duomenys.PievosHa = tbPievosM.Text.KvmToHA();
            tbPlotuSkirtumas.Text = m_zskd.GetSklypoEksplikacijosPlotuSkirtumas();
        }

        /// <summary>
        /// Same conversion and refresh, for MiskasHa.
        /// </summary>
        private void tbMiskasM_TextChanged(object sender, TextChangedEventArgs e)
        {
            m_zskd.Duomenys.MiskasHa = tbMiskasM.Text.KvmToHA();
            tbPlotuSkirtumas.Text = m_zskd.GetSklypoEksplikacijosPlotuSkirtumas();
        }

        /// <summary>
        /// Same conversion and refresh, for KeliaiHa.
        /// </summary>
        private void tbKeliaiM_TextChanged(object sender, TextChangedEventArgs e)
        {
            m_zskd.Duomenys.KeliaiHa = tbKeliaiM.Text.KvmToHA();
            tbPlotuSkirtumas.Text = m_zskd.GetSklypoEksplikacijosPlotuSkirtumas();
        }

        /// <summary>
        /// Same conversion and refresh, for UzstatytaHa.
        /// </summary>
        private void tbUzstatytaM_TextChanged(object sender, TextChangedEventArgs e)
        {
            m_zskd.Duomenys.UzstatytaHa = tbUzstatytaM.Text.KvmToHA();
            tbPlotuSkirtumas.Text = m_zskd.GetSklypoEksplikacijosPlotuSkirtumas();
        }

        /// <summary>
        /// Same conversion and refresh, for VandenysHa.
        /// </summary>
        private void tbVandenysM_TextChanged(object sender, TextChangedEventArgs e)
        {
            m_zskd.Duomenys.VandenysHa = tbVandenysM.Text.KvmToHA();
            tbPlotuSkirtumas.Text = m_zskd.GetSklypoEksplikacijosPlotuSkirtumas();
        }

        /// <summary>
        /// Same conversion and refresh, for ZeldiniaiHa.
        /// </summary>
        private void tbZeldiniaiM_TextChanged(object sender, TextChangedEventArgs e)
        {
            m_zskd.Duomenys.ZeldiniaiHa = tbZeldiniaiM.Text.KvmToHA();
            tbPlotuSkirtumas.Text = m_zskd.GetSklypoEksplikacijosPlotuSkirtumas();
        }

        /// <summary>
        /// Same conversion and refresh, for PelkesHa.
        /// </summary>
        private void tbPelkesM_TextChanged(object sender, TextChangedEventArgs e)
        {
            m_zskd.Duomenys.PelkesHa = tbPelkesM.Text.KvmToHA();
            tbPlotuSkirtumas.Text = m_zskd.GetSklypoEksplikacijosPlotuSkirtumas();
        }

        /// <summary>
        /// Same conversion and refresh, for PazeistaHa.
        /// </summary>
        private void tbPazeistaM_TextChanged(object sender, TextChangedEventArgs e)
        {
            m_zskd.Duomenys.PazeistaHa = tbPazeistaM.Text.KvmToHA();
            tbPlotuSkirtumas.Text = m_zskd.GetSklypoEksplikacijosPlotuSkirtumas();
        }

        /// <summary>
        /// Same conversion and refresh, for NenaudojamaHa.
        /// </summary>
        private void tbNenaudojamaM_TextChanged(object sender, TextChangedEventArgs e)
        {
            m_zskd.Duomenys.NenaudojamaHa = tbNenaudojamaM.Text.KvmToHA();
            tbPlotuSkirtumas.Text = m_zskd.GetSklypoEksplikacijosPlotuSkirtumas();
        }

        /// <summary>
        /// Same conversion and refresh, for NusausintaHa.
        /// </summary>
        private void tbNusuasintaM_TextChanged(object sender, TextChangedEventArgs e)
        {
            m_zskd.Duomenys.NusausintaHa = tbNusuasintaM.Text.KvmToHA();
            tbPlotuSkirtumas.Text = m_zskd.GetSklypoEksplikacijosPlotuSkirtumas();
        }
        #endregion

        #region -------- CONTROL BUTTON EVENTS --------
        /// <summary>
        /// Closes without calling Save, so the model's Save logic does not run for this session.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Save runs before Close so the model's data is written while the window and its state
            // still exist.
            m_zskd.Save();
            this.Close();
        }
        private void btnImportDuomenysPDF_Click(object sender, RoutedEventArgs e)
        {
            m_zskd.ImportDuomenysPDF(true, true, true, true, true, true);
        }
        #endregion

        #region -------- SAVININKAI IR VALDYTOJAI EVENTS --------

        private void AddSavininkas(object sender, RoutedEventArgs e)
        {
            // New owners are appended at the end of the collection.
            m_zskd.Savininkai.Add(new ZemesSklypoKadastroDuomenys.Savininkas());
        }
        private void AddSavininkasAuksciau(object sender, RoutedEventArgs e)
        {
            object selected = dgSavininkai.SelectedItem;
            if (selected != null)
            {
                // EilesNr is 1-based, so EilesNr - 1 is the selected row's index, and inserting
                // there puts the new row before it. Example: selected EilesNr 3 gives index 2, and
                // the selected owner becomes the fourth row.
                int index = ((ZemesSklypoKadastroDuomenys.Savininkas)selected).EilesNr - 1;
                m_zskd.Savininkai.Insert(index, new ZemesSklypoKadastroDuomenys.Savininkas());
            }
        }
        private void AddSavininkasZemiau(object sender, RoutedEventArgs e)
        {
            object selected = dgSavininkai.SelectedItem;
            if (selected != null)
            {
                // Using EilesNr itself as the index inserts just after the selected row; for the
                // last row it equals Count, which appends.
                int index = ((ZemesSklypoKadastroDuomenys.Savininkas)selected).EilesNr;
                m_zskd.Savininkai.Insert(index, new ZemesSklypoKadastroDuomenys.Savininkas());
            }
        }
        private void MoveSavininkasAuksciau(object sender, RoutedEventArgs e)
        {
            object selected = dgSavininkai.SelectedItem;
            if (selected != null)
            {
                int index = ((ZemesSklypoKadastroDuomenys.Savininkas)selected).EilesNr - 1;
                // The first row (index 0) cannot move up, so the guard skips it.
                if (index > 0)
                {
                    m_zskd.Savininkai.Move(index, index - 1);
                }
            }
        }
        private void MoveSavininkasZemiau(object sender, RoutedEventArgs e)
        {
            object selected = dgSavininkai.SelectedItem;
            if (selected != null)
            {
                int index = ((ZemesSklypoKadastroDuomenys.Savininkas)selected).EilesNr - 1;
                // The last row (index Count - 1) cannot move down.
                if (index < m_zskd.Savininkai.Count - 1)
                {
                    m_zskd.Savininkai.Move(index, index + 1);
                }
            }
        }
        private void RemoveSavininkai(object sender, RoutedEventArgs e)
        {
            var selected = dgSavininkai.SelectedItems;
            if (selected != null)
            {
                // Walks the selection from the end so the items not yet visited keep their indexes
                // while the selection shrinks as rows are removed.
                for (int i = selected.Count - 1; i >= 0; i--)
                {
                    var row = (ZemesSklypoKadastroDuomenys.Savininkas)selected[i];
                    m_zskd.Savininkai.Remove(row);
                }
            }
        }
        private void ImportSavininkai(object sender, RoutedEventArgs e)
        {
            // Imports only the section chosen by the first flag, the one the owners tab uses.
            m_zskd.ImportDuomenysPDF(true, false, false, false, false, false);
        }
        #endregion
        #region -------- STATINIAI EVENTS --------

        /// <summary>
        /// Structures use the same add, insert, move and remove rules as owners, based on the
        /// 1-based EilesNr.
        /// </summary>
        private void AddStatinys(object sender, RoutedEventArgs e)
        {
            m_zskd.Statiniai.Add(new ZemesSklypoKadastroDuomenys.Statinys());
        }
        private void AddStatinysAuksciau(object sender, RoutedEventArgs e)
        {
            object selected = dgStatiniai.SelectedItem;
            if (selected != null)
            {
                int index = ((ZemesSklypoKadastroDuomenys.Statinys)selected).EilesNr - 1;
                m_zskd.Statiniai.Insert(index, new ZemesSklypoKadastroDuomenys.Statinys());
            }
        }
        private void AddStatinysZemiau(object sender, RoutedEventArgs e)
        {
            object selected = dgStatiniai.SelectedItem;
            if (selected != null)
            {
                int index = ((ZemesSklypoKadastroDuomenys.Statinys)selected).EilesNr;
                m_zskd.Statiniai.Insert(index, new ZemesSklypoKadastroDuomenys.Statinys());
            }
        }
        private void MoveStatinysAuksciau(object sender, RoutedEventArgs e)
        {
            object selected = dgStatiniai.SelectedItem;
            if (selected != null)
            {
                int index = ((ZemesSklypoKadastroDuomenys.Statinys)selected).EilesNr - 1;
                if (index > 0)
                {
                    m_zskd.Statiniai.Move(index, index - 1);
                }
            }
        }
        private void MoveStatinysZemiau(object sender, RoutedEventArgs e)
        {
            object selected = dgStatiniai.SelectedItem;
            if (selected != null)
            {
                int index = ((ZemesSklypoKadastroDuomenys.Statinys)selected).EilesNr - 1;
                if (index < m_zskd.Statiniai.Count - 1)
                {
                    m_zskd.Statiniai.Move(index, index + 1);
                }
            }
        }
        private void RemoveStatiniai(object sender, RoutedEventArgs e)
        {
            var selected = dgStatiniai.SelectedItems;
            if (selected != null)
            {
                for (int i = selected.Count - 1; i >= 0; i--)
                {
                    var row = (ZemesSklypoKadastroDuomenys.Statinys)selected[i];
                    m_zskd.Statiniai.Remove(row);
                }
            }
        }
        private void ImportStatiniai(object sender, RoutedEventArgs e)
        {
            // Imports only the section chosen by the fourth flag.
            m_zskd.ImportDuomenysPDF(false, false, false, true, false, false);
        }
        #endregion
        #region -------- SERVITUTAI EVENTS --------

        /// <summary>
        /// Servitudes follow the same EilesNr-based row rules as owners and structures.
        /// </summary>
        private void AddServitutas(object sender, RoutedEventArgs e)
        {
            m_zskd.Servitutai.Add(new ZemesSklypoKadastroDuomenys.Servitutas());
        }
        private void AddServitutasAuksciau(object sender, RoutedEventArgs e)
        {
            object selected = dgServitutai.SelectedItem;
            if (selected != null)
            {
                int index = ((ZemesSklypoKadastroDuomenys.Servitutas)selected).EilesNr - 1;
                m_zskd.Servitutai.Insert(index, new ZemesSklypoKadastroDuomenys.Servitutas());
            }
        }
        private void AddServitutasZemiau(object sender, RoutedEventArgs e)
        {
            object selected = dgServitutai.SelectedItem;
            if (selected != null)
            {
                int index = ((ZemesSklypoKadastroDuomenys.Servitutas)selected).EilesNr;
                m_zskd.Servitutai.Insert(index, new ZemesSklypoKadastroDuomenys.Servitutas());
            }
        }
        private void MoveServitutasAuksciau(object sender, RoutedEventArgs e)
        {
            object selected = dgServitutai.SelectedItem;
            if (selected != null)
            {
                int index = ((ZemesSklypoKadastroDuomenys.Servitutas)selected).EilesNr - 1;
                if (index > 0)
                {
                    m_zskd.Servitutai.Move(index, index - 1);
                }
            }
        }
        private void MoveServitutasZemiau(object sender, RoutedEventArgs e)
        {
            object selected = dgServitutai.SelectedItem;
            if (selected != null)
            {
                int index = ((ZemesSklypoKadastroDuomenys.Servitutas)selected).EilesNr - 1;
                if (index < m_zskd.Servitutai.Count - 1)
                {
                    m_zskd.Servitutai.Move(index, index + 1);
                }
            }
        }
        private void RemoveServitutai(object sender, RoutedEventArgs e)
        {
            var selected = dgServitutai.SelectedItems;
            if (selected != null)
            {
                for (int i = selected.Count - 1; i >= 0; i--)
                {
                    var row = (ZemesSklypoKadastroDuomenys.Servitutas)selected[i];
                    m_zskd.Servitutai.Remove(row);
                }
            }
        }
        private void ImportServitutai(object sender, RoutedEventArgs e)
        {
            // Imports only the section chosen by the fifth flag.
            m_zskd.ImportDuomenysPDF(false, false, false, false, true, false);
        }
        private void GetServitutoPlanoDuomenys(object sender, RoutedEventArgs e)
        {
            object selected = dgServitutai.SelectedItem;
            if (selected != null)
            {
                // The model receives the zero-based index of the selected servitude row, converted
                // from its 1-based EilesNr.
                int index = ((ZemesSklypoKadastroDuomenys.Servitutas)selected).EilesNr - 1;
                m_zskd.PickServitutoPlotasIdentifikatorius(index);
            }
        }
        #endregion
        #region -------- GRETIMYBĖS EVENTS --------
        private void SkaiciavimaiKartografineMedziaga_Changed(object sender, SelectionChangedEventArgs e)
        {
            // The calculation is redone both when the cartographic material selection changes and
            // when the other-parts area text changes, so either edit updates the result.
            m_zskd.SetSkaiciavimai();
        }

        private void SkaiciavimaiKituDaliuPlotas_TextChanged(object sender, TextChangedEventArgs e)
        {
            m_zskd.SetSkaiciavimai();
        }

        private void GretimybeNaujaRedaguoti_Click(object sender, RoutedEventArgs e)
        {
            m_zskd.PickGretimybe();
        }
        #endregion 

        #region -------- KVIETIMAI EVENTS --------
        /// <summary>
        /// Enables the add buttons from the available-invitation selection: nothing selected
        /// disables all three, index 0 enables only plain Add, and any other index enables all
        /// three.
        /// </summary>
        private void cbGalimiKvietimai_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int selectedIndex = cbGalimiKvietimai.SelectedIndex;
            if (selectedIndex == -1)
            {
                btnAddKvietimas.IsEnabled = false;
                btnAddKvietimasAuksciau.IsEnabled = false;
                btnAddKvietimasZemiau.IsEnabled = false;
                return;
            }
            if (selectedIndex == 0)
            {
                btnAddKvietimas.IsEnabled = true;
                // Index 0 is treated as the add-everything entry, which only AddKvietimas handles,
                // so the insert-above and insert-below buttons are kept disabled for it.
                btnAddKvietimasAuksciau.IsEnabled = false;
                btnAddKvietimasZemiau.IsEnabled = false;
                return;
            }
            btnAddKvietimas.IsEnabled = true;
            btnAddKvietimasAuksciau.IsEnabled = true;
            btnAddKvietimasZemiau.IsEnabled = true;
        }

        private void AddKvietimas(object sender, RoutedEventArgs e)
        {
            object selected = cbGalimiKvietimai.SelectedItem;
            if (selected != null)
            {
                var zskdKvietimas = (ZemesSklypoKadastroDuomenys.Kvietimas)selected;
                // An entry whose KviestinisAsmuo starts with "--" means add every available
                // invitation. The loop starts at 1, so it skips the entry at index 0 and assumes
                // that is where the marker sits.
                if (zskdKvietimas.KviestinisAsmuo.StartsWith("--"))
                {
                    
                    for (int i = 1; i < m_zskd.GalimiKvietimai.Count; i++)
                    {
                        var galimasKvietimas = m_zskd.GalimiKvietimai[i];
                        // Each added invitation is stamped with the boundary marking act date and
                        // the marking time text currently shown in the time combo.
                        galimasKvietimas.ZenklinimoData = m_zskd.Duomenys.RibuPazenklinimoAktoData;
                        galimasKvietimas.ZenklinimoLaikas = cbGalimiKvietimuZenklinimoLaikai.Text;
                        m_zskd.Kvietimai.Add(galimasKvietimas);
                        m_zskd.SetRbzPosIgalintasToFalse(galimasKvietimas);
                    }
                    // The whole available list, marker included, is emptied after the bulk add.
                    // Example: [--, A, B] leaves Kvietimai with A and B added and the list empty.
                    m_zskd.GalimiKvietimai.Clear();
                    return;
                }
                zskdKvietimas.ZenklinimoData = m_zskd.Duomenys.RibuPazenklinimoAktoData;
                zskdKvietimas.ZenklinimoLaikas = cbGalimiKvietimuZenklinimoLaikai.Text;
                m_zskd.Kvietimai.Add(zskdKvietimas);
                m_zskd.SetRbzPosIgalintasToFalse(zskdKvietimas);
                // RemoveAt comes last because it changes the combo's selection, and SelectedIndex
                // is still the added entry's index only before the removal.
                m_zskd.GalimiKvietimai.RemoveAt(cbGalimiKvietimai.SelectedIndex);
            }
        }
        private void AddKvietimasAuksciau(object sender, RoutedEventArgs e)
        {
            object selected = dgKvietimai.SelectedItem;
            if (selected != null)
            {
                // Needs two selections: the grid row sets the position (EilesNr - 1, before it),
                // and the combo supplies the invitation. If either is missing, nothing happens.
                int index = ((ZemesSklypoKadastroDuomenys.Kvietimas)selected).EilesNr - 1;
                object selectedKvietimas = cbGalimiKvietimai.SelectedItem;
                if (selectedKvietimas != null)
                {
                    var zskdKvietimas = (ZemesSklypoKadastroDuomenys.Kvietimas)selectedKvietimas;
                    zskdKvietimas.ZenklinimoData = m_zskd.Duomenys.RibuPazenklinimoAktoData;
                    zskdKvietimas.ZenklinimoLaikas = cbGalimiKvietimuZenklinimoLaikai.Text;
                    m_zskd.Kvietimai.Insert(index, zskdKvietimas);
                    m_zskd.SetRbzPosIgalintasToFalse(zskdKvietimas);
                    // The selection-changed handler keeps this button disabled for index 0, so the
                    // add-everything entry is not inserted here.
                    m_zskd.GalimiKvietimai.RemoveAt(cbGalimiKvietimai.SelectedIndex);
                }
            }
        }
        private void AddKvietimasZemiau(object sender, RoutedEventArgs e)
        {
            object selected = dgKvietimai.SelectedItem;
            if (selected != null)
            {
                // Same as AddKvietimasAuksciau, but EilesNr itself is used as the index, so the
                // invitation goes just after the selected row.
                int index = ((ZemesSklypoKadastroDuomenys.Kvietimas)selected).EilesNr;
                object selectedKvietimas = cbGalimiKvietimai.SelectedItem;
                if (selectedKvietimas != null)
                {
                    var zskdKvietimas = (ZemesSklypoKadastroDuomenys.Kvietimas)selectedKvietimas;
                    zskdKvietimas.ZenklinimoData = m_zskd.Duomenys.RibuPazenklinimoAktoData;
                    zskdKvietimas.ZenklinimoLaikas = cbGalimiKvietimuZenklinimoLaikai.Text;
                    m_zskd.Kvietimai.Insert(index, zskdKvietimas);
                    m_zskd.SetRbzPosIgalintasToFalse(zskdKvietimas);
                    m_zskd.GalimiKvietimai.RemoveAt(cbGalimiKvietimai.SelectedIndex);
                }
            }
        }
        private void MoveKvietimasAuksciau(object sender, RoutedEventArgs e)
        {
            object selected = dgKvietimai.SelectedItem;
            if (selected != null)
            {
                int index = ((ZemesSklypoKadastroDuomenys.Kvietimas)selected).EilesNr - 1;
                // Same move guards as the other grids: the first row cannot move up and the last
                // row cannot move down.
                if (index > 0)
                {
                    m_zskd.Kvietimai.Move(index, index - 1);
                }
            }
        }

        private void MoveKvietimasZemiau(object sender, RoutedEventArgs e)
        {
            object selected = dgKvietimai.SelectedItem;
            if (selected != null)
            {
                int index = ((ZemesSklypoKadastroDuomenys.Kvietimas)selected).EilesNr - 1;
                if (index < m_zskd.Kvietimai.Count - 1)
                {
                    m_zskd.Kvietimai.Move(index, index + 1);
                }
            }
        }
        private void RemoveKvietimas(object sender, RoutedEventArgs e)
        {
            var selected = dgKvietimai.SelectedItems;
            if (selected != null)
            {
                // Removed invitations are not put back into GalimiKvietimai; they only leave
                // Kvietimai.
                for (int i = selected.Count - 1; i >= 0; i--)
                {
                    var row = (ZemesSklypoKadastroDuomenys.Kvietimas)selected[i];
                    m_zskd.Kvietimai.Remove(row);
                }
            }
        }

        private void GenerateSiuntuCSV_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog saveFileDialog;
            // The WinForms dialog is disposed by the using block after the file is written or the
            // dialog is cancelled.
            using (saveFileDialog = new System.Windows.Forms.SaveFileDialog())
            {
                saveFileDialog.Filter = "Lietuvos pašto savitarnos siuntų duomenys|*.csv";
                saveFileDialog.Title = "Generuoti Lietuvos pašto savitarnos siuntų duomenis";
                saveFileDialog.InitialDirectory = Path.GetDirectoryName(curDrawingFileName);
                // The suggested name is the drawing's base name plus a suffix. Example: plan.dwg
                // suggests plan_LP_SIUNTOS with the .csv filter.
                saveFileDialog.FileName = Path.GetFileNameWithoutExtension(curDrawingFileName) + "_LP_SIUNTOS";
                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The content is built only after the user confirms, then written with
                    // Encoding.UTF8, which puts a byte order mark before the text and replaces any
                    // existing file of that name.
                    string content = m_zskd.GetSiuntuDuomenys();
                    File.WriteAllText(saveFileDialog.FileName, content, System.Text.Encoding.UTF8);
                }
            }
        }
        /// <summary>
        /// Same save flow as GenerateSiuntuCSV_Click, but writes the address book content with its
        /// own suffix.
        /// </summary>
        private void GenerateAdresuCSV_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog saveFileDialog;
            using (saveFileDialog = new System.Windows.Forms.SaveFileDialog())
            {
                saveFileDialog.Filter = "Lietuvos pašto savitarnos adresų knugos duomenys|*.csv";
                saveFileDialog.Title = "Generuoti Lietuvos pašto savitarnos adresų knygos duomenis";
                saveFileDialog.InitialDirectory = Path.GetDirectoryName(curDrawingFileName);
                saveFileDialog.FileName = Path.GetFileNameWithoutExtension(curDrawingFileName) + "_LP_ADRESU_KNYGA";
                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string content = m_zskd.GetAdresuKnygosDuomenys();
                    File.WriteAllText(saveFileDialog.FileName, content, System.Text.Encoding.UTF8);
                }
            }
        }

        /// <summary>
        /// Each Pildyk button hands one document-filling task to the model with no arguments, so
        /// everything it needs comes from the model's current state.
        /// </summary>
        private void pMatininkoRastai_Click(object sender, RoutedEventArgs e)
        {
            m_zskd.PildykMatininkoRastus();
        }

        private void pSavininkoRastai_Click(object sender, RoutedEventArgs e)
        {
            m_zskd.PildykSavininkoRastus();
        }

        private void pKV_Click(object sender, RoutedEventArgs e)
        {
            m_zskd.PildykKvietimus();
        }

        private void pFR_Click(object sender, RoutedEventArgs e)
        {
            m_zskd.PildykFragmentus();
        }

        private void pRA_Click(object sender, RoutedEventArgs e)
        {
            m_zskd.PildykRibuAkta();
        }

        private void pZSPKZ_Click(object sender, RoutedEventArgs e)
        {
            m_zskd.PildykPlanaKoordZin();
        }
        #endregion

        /// <summary>
        /// The three GM buttons clear the data prepared for GeoMatininkas or produce it with matomi
        /// set to true or false.
        /// </summary>
        private void GM_Isvalyti_Click(object sender, RoutedEventArgs e)
        {
            m_zskd.duomenysGeoMatininkuiIsvalyti();
        }

        private void GM_Matomi_Click(object sender, RoutedEventArgs e)
        {
            m_zskd.duomenysGeoMatininkui(matomi: true);
        }

        private void GM_Nematomi_Click(object sender, RoutedEventArgs e)
        {
            m_zskd.duomenysGeoMatininkui(matomi: false);
        }

        /// <summary>
        /// Delegates the calculation and storage of the productivity score to the model; the window
        /// itself reads nothing for it.
        /// </summary>
        private void SetNasumoBalas_Click(object sender, RoutedEventArgs e)
        {
            m_zskd.SetNasumoBalas();
        }
    }
}
