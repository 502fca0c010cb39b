/*
 * Works on one land plot's cadastral data inside AutoCAD. It lets the user pick the plot centre,
 * builds the list of possible customers from the owners, checks NTR registry owners, servitudes
 * and buildings against the lists already held, and composes document numbers. It also fills the
 * land-use explication and the productivity score by clipping model-space hatches against the plot
 * boundary with Clipper. The methods share the partial class's state: the boundary `m_riba`, the
 * open transaction `m_acTrans`, the database and editor, the `duomenys` record and the
 * `savininkai`, `servitutai` and `statiniai` lists. Anything that reads geometry needs `m_acTrans`
 * to be open while it runs.
 */
using System;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using ClipperLib;
using ZKada;
using Window = System.Windows.Window;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Colors;
using System.Collections.Generic;
using static ZKada.ZKadaDataSet;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace ZKada
{
    public partial class ZemesSklypoKadastroDuomenys : INotifyPropertyChanged
    {
        /// <summary>
        /// Zooms to the extents of the outer boundary polyline, then hands input from the dialog to
        /// the editor for as long as the using block lasts. It asks for a point again and again
        /// until the user either picks one that lies on the `m_riba` polygon or cancels. While it
        /// waits, a green highlighted circle of radius 1 marks the current `sklypoCentras`. If the
        /// pick is accepted, `CentroKoordinates` is written as Y then X, e.g. Y=6100456, X=500123
        /// gives "6100456/500123".
        /// </summary>
        public void Set_SklypoCentras()
        {
            Extensions.Zoom(m_acDocEd, m_ribosIsorinePolilinija.GeometricExtents);

            using (var ss = m_acDocEd.StartUserInteraction(m_dialog))
            {
                PromptPointOptions ppo = new PromptPointOptions("\nApskaičiuotas sklypo centras nepatenka į sklypą, rodyk sklypo centrą: ");
                do
                {
                    // The same empty collection is passed to both AddTransient and EraseTransient,
                    // so each marker is removed with the arguments it was added with.
                    IntegerCollection intCol = new IntegerCollection();
                    // Erases and disposes the marker from the previous pass before a new one is
                    // drawn, so only one marker is visible at a time.
                    if (m_sklypoCentroMarkeris != null)
                    {
                        m_tm.EraseTransient(m_sklypoCentroMarkeris, intCol);
                        m_sklypoCentroMarkeris.Dispose();
                    }

                    m_sklypoCentroMarkeris = new Circle(sklypoCentras.ToPoint3d(), Vector3d.ZAxis, 1);
                    m_sklypoCentroMarkeris.Color = Color.FromRgb(0, 255, 0);
                    m_tm.AddTransient(m_sklypoCentroMarkeris, TransientDrawingMode.Highlight, 128, intCol);

                    PromptPointResult ppr = m_acDocEd.GetPoint(ppo);
                    if (ppr.Status == PromptStatus.OK)
                    {
                        // Stored before the inside test, so a point that is rejected still
                        // replaces the old centre and is shown by the next marker.
                        sklypoCentras = ppr.Value.ToPoint2d();
                        if (sklypoCentras.IsOnPolylinesPolygon(m_riba, m_acTrans, -0.5))
                        {
                            duomenys.CentroKoordinates = sklypoCentras.Y.AsString(0) + "/" + sklypoCentras.X.AsString(0);
                            // Clearing the field ends the loop, and it also leaves the field false
                            // for any caller that reads it afterwards.
                            reikAtnaujintiSklypoCentra = false;
                            m_tm.EraseTransient(m_sklypoCentroMarkeris, intCol);
                            m_sklypoCentroMarkeris.Dispose();
                        }
                        else
                        {
                            // Keeps the loop running; the marker is not erased here because the
                            // next pass replaces it.
                            reikAtnaujintiSklypoCentra = true;
                        }
                    }
                    else
                    {
                        // atšaukus centras neatnaujinamas ir nebeklausiama
                        reikAtnaujintiSklypoCentra = false;
                        // Cancelling, or any other non-OK status, keeps the last stored
                        // `sklypoCentras` but does not write `CentroKoordinates`.
                        m_tm.EraseTransient(m_sklypoCentroMarkeris, intCol);
                        m_sklypoCentroMarkeris.Dispose();
                    }
                    if (reikAtnaujintiSklypoCentra)
                    {
                        // From the second prompt onwards the message changes from "computed centre
                        // is outside" to "shown centre is outside".
                        ppo.Message = "\nParodytas sklypo centras nepatenka į sklypą, rodyk pakartotinai: ";
                    }
                    else
                    {
                        break;
                    }
                } while (true);
            }
        }
        /// <summary>
        /// Does a linear search with exact string equality, so a difference in case or whitespace
        /// counts as no match. An empty `GalimosSeniunijos` returns false.
        /// </summary>
        public bool GalimosSeniunijosTuriSeniunija()
        {
            bool resultBool = false;
            foreach (Seniunijos_Row gs in GalimosSeniunijos)
            {
                if (gs.PAVADINIMAS == duomenys.Seniunija)
                {
                    resultBool = true;
                    break;
                }
            }
            return resultBool;
        }
        /// <summary>
        /// Rebuilds `galimiUzsakovai` in place instead of assigning a new collection, so anything
        /// already bound to the same instance sees the change through ObservableCollection's change
        /// events.
        /// </summary>
        public void SetGalimiUzsakovai()
        {
            if (galimiUzsakovai == null)
            {
                galimiUzsakovai = new ObservableCollection<ZemesSklypoKadastroDuomenys.SavininkasRekvizitai>();
            }
            else
            {
                galimiUzsakovai.Clear();
            }
            // An empty `savininkai` leaves the collection empty.
            if (savininkai.Count > 0)
            {
                foreach (ZemesSklypoKadastroDuomenys.Savininkas savin in savininkai)
                {
                    // Skips any owner whose name or contacts are empty, even if spouse entries
                    // would have their own contacts.
                    if (savin.Pavadinimas.Length > 0 && savin.Kontaktai.Length > 0)
                    {
                        // Called before `Sutuoktiniai` is read so that the spouse list is filled
                        // for this owner.
                        savin.FillSutuoktiniai();
                        if (savin.Sutuoktiniai.Count > 0)
                        {
                            // When spouses exist, each spouse becomes a customer and the owner's
                            // own name and contacts are not added.
                            foreach (ZemesSklypoKadastroDuomenys.Savininkas.Sutuoktinis sutuoktinis in savin.Sutuoktiniai)
                            {
                                string pavadinimasArbaVardasPavarde = sutuoktinis.VardasPavarde;
                                string pastaba = sutuoktinis.Pastaba;
                                string kontaktai = sutuoktinis.Kontaktai;
                                if (!string.IsNullOrEmpty(pastaba))
                                {
                                    // The note is appended with no separator, e.g. "Vardas
                                    // Pavardė" and " (pastaba)" give "Vardas Pavardė (pastaba)".
                                    pavadinimasArbaVardasPavarde += pastaba;
                                }
                                if (string.IsNullOrEmpty(kontaktai))
                                {
                                    // A spouse without contacts is still listed, with the
                                    // placeholder text as the contact.
                                    kontaktai = "nėra kontaktų";
                                }

                                galimiUzsakovai.Add(new ZemesSklypoKadastroDuomenys.SavininkasRekvizitai(pavadinimasArbaVardasPavarde, kontaktai));
                            }
                        }
                        else
                        {
                            string pavadinimasArbaVardasPavarde = savin.Pavadinimas;
                            if (savin.PastabaPavadinime.Length > 0)
                            {
                                pavadinimasArbaVardasPavarde += savin.PastabaPavadinime;
                            }
                            galimiUzsakovai.Add(new ZemesSklypoKadastroDuomenys.SavininkasRekvizitai(pavadinimasArbaVardasPavarde, savin.Kontaktai));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An NTR owner counts as present only if both the name and the code-or-birth-date returned
        /// by `GetPavadinimasKodasGimimoData` match one entry exactly. The values are fetched again
        /// on each iteration, and an empty list returns false.
        /// </summary>
        private bool YraSavininkuSarase(NTRDBisrasas.Savininkas savNTR)
        {
            bool resultBool = false;
            foreach (ZemesSklypoKadastroDuomenys.Savininkas sav in savininkai)
            {
                string kodasArGimimoData;
                string pavadinimas;
                savNTR.GetPavadinimasKodasGimimoData(out pavadinimas, out kodasArGimimoData);
                if (sav.Pavadinimas == pavadinimas && sav.KodasArbaGimimoData == kodasArGimimoData)
                {
                    resultBool = true;
                    break;
                }
            }
            return resultBool;
        }

        /// <summary>
        /// A servitude is treated as the same one only when both the registration basis and the
        /// code match; either field on its own is not enough.
        /// </summary>
        private bool YraServitutuSarase(NTRDBisrasas.Servitutas servNTR)
        {
            foreach (ZemesSklypoKadastroDuomenys.Servitutas serv in servitutai)
            {
                if (serv.IregistravimoPagrindas == servNTR.IregistravimoPagrindas && serv.Kodas == servNTR.Kodas)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Matches on the unique number alone, so a building already listed under any owner counts
        /// as present.
        /// </summary>
        private bool YraStatiniuSarase(string unikalusNr)
        {
            bool resultBool = false;
            foreach (ZemesSklypoKadastroDuomenys.Statinys stat in statiniai)
            {
                if (stat.UnikalusNr == unikalusNr)
                {
                    resultBool = true;
                    break;
                }
            }
            return resultBool;
        }
        /// <summary>
        /// Also requires the owner-when-land-not-owned value to match, so one unique number may be
        /// listed once for each such owner.
        /// </summary>
        private bool YraStatiniuSarase(string unikalusNr, string savininkasKaiNepriklausoZeme)
        {
            bool resultBool = false;
            foreach (ZemesSklypoKadastroDuomenys.Statinys stat in statiniai)
            {
                if (stat.UnikalusNr == unikalusNr && stat.SavininkasKaiNepriklZeme == savininkasKaiNepriklausoZeme)
                {
                    resultBool = true;
                    break;
                }
            }
            return resultBool;
        }
        /// <summary>
        /// Owners with spouses are compared through their spouses' name and birth date rather than
        /// through their own fields. Owners without spouses are compared by name and
        /// code-or-birth-date. Spouse lists are filled along the way, and an empty list returns
        /// false.
        /// </summary>
        private bool YraZemesSavininkas(string pavadinimasArbaVardaspavarde, string kodasArbaGimimoData)
        {
            bool resultBool = false;
            foreach (ZemesSklypoKadastroDuomenys.Savininkas sav in savininkai)
            {
                sav.FillSutuoktiniai();
                if (sav.Sutuoktiniai.Count == 0)
                {
                    if (sav.Pavadinimas == pavadinimasArbaVardaspavarde && sav.KodasArbaGimimoData == kodasArbaGimimoData)
                        return true;
                }
                else
                {
                    foreach(ZemesSklypoKadastroDuomenys.Savininkas.Sutuoktinis sut in sav.Sutuoktiniai)
                    {
                        if (sut.VardasPavarde== pavadinimasArbaVardaspavarde && sut.GimimoData == kodasArbaGimimoData)
                            return true;
                    }
                }
            }
            return resultBool;
        }

        public void SetKadastroLapoNr()
        {
            // E.g. contract "12", order number 3 and part 1 give "12(3.1)k".
            Duomenys.KadastroDuomenuLapoNr = Duomenys.SutartiesNr + "(" + Duomenys.SklypoEilesNrSutartyje.ToString() + "." + Duomenys.JeiSkiriaObjektaiZemesSklypoDaliesNr.ToString() + ")k";
        }
        public void SetRibuAktoNr()
        {
            // Uses the same prefix as the data sheet number and differs only in the trailing "a",
            // e.g. "12(3.1)a".
            Duomenys.RibuPazenklinimoAktoNr = Duomenys.SutartiesNr + "(" + Duomenys.SklypoEilesNrSutartyje.ToString() + "." + Duomenys.JeiSkiriaObjektaiZemesSklypoDaliesNr.ToString() + ")a";

        }

        /// <summary>
        /// Converts each hectare field to whole square metres with HaToKvm and subtracts them all
        /// from `Plotas`. The result is 0 when the land uses add up to the plot area and negative
        /// when they exceed it. For example, `Plotas` 10000 with converted amounts 6000 and 3500
        /// and the rest zero gives "500".
        /// </summary>
        public string GetSklypoEksplikacijosPlotuSkirtumas()
        {

            int ariama = duomenys.AriamaHa.HaToKvm();
            int sodai = duomenys.SodaiHa.HaToKvm();
            int pievos = duomenys.PievosHa.HaToKvm();
            int miskas = duomenys.MiskasHa.HaToKvm();
            int keliai = duomenys.KeliaiHa.HaToKvm();
            int uzstatyta = duomenys.UzstatytaHa.HaToKvm();
            int vandenys = duomenys.VandenysHa.HaToKvm();
            int zeldiniai = duomenys.ZeldiniaiHa.HaToKvm();
            int pelkes = duomenys.PelkesHa.HaToKvm();
            int pazeista = duomenys.PazeistaHa.HaToKvm();
            int nenaudojama = duomenys.NenaudojamaHa.HaToKvm();

            return (duomenys.Plotas - ariama - sodai - pievos - miskas - keliai - uzstatyta - vandenys - zeldiniai - pelkes - pazeista - nenaudojama).ToString();
        }
        /// <summary>
        /// Converts the boundary to Clipper paths once. It then intersects each model-space hatch
        /// that `YraNaudmenuPlotas` classifies with the boundary on its own, and adds the
        /// intersected area to that land-use type's total. The totals are written to the
        /// square-metre fields of `duomenys`.
        /// </summary>
        public void SetEksplikacija()
        {
            List<List<IntPoint>> ribuSkeletas = m_riba.ToClippPaths(m_acTrans);
            Clipper clp = new Clipper();
            double ariama = 0;
            double pievos = 0;
            double sodai = 0;
            double uzstatyta = 0;
            double keliai = 0;
            double miskas = 0;
            double vandenys = 0;
            double zeldiniai = 0;
            double pelkes = 0;
            double pazeista = 0;
            double nenaudojama = 0;
            
            // Counts classified hatches even when they lie outside the boundary, so it decides
            // only whether the drawing has any land-use hatches at all.
            int likesPlotu = 0;

            BlockTableRecord curSpace = m_acCurDb.GetModelSpace(m_acTrans);
            foreach (ObjectId objId in curSpace)
            {
                // The DXF name is checked first, so only hatches are opened from the transaction.
                if (objId.ObjectClass.DxfName == "HATCH")
                {
                    var hatch = (Hatch)m_acTrans.GetObject(objId, OpenMode.ForRead);
                    if (MyCommands.DataSet.EnvironmentSettings.YraNaudmenuPlotas(hatch, out ZKadaDataSet.EnvironmentName naudmuPlotoTipas))
                    {
                        likesPlotu++;
                        // The hatch paths and the Area call use the same scale, so the area comes
                        // back in drawing square units.
                        List<List<IntPoint>> ribuHatch = hatch.ToClippPaths(100000L);
                        // Cleared for each hatch so that every intersection involves only the
                        // boundary and that one hatch.
                        clp.Clear();
                        clp.AddPaths(ribuSkeletas, PolyType.ptSubject, true);
                        clp.AddPaths(ribuHatch, PolyType.ptClip, true);
                        PolyTree soln = new PolyTree();
                        clp.Execute(ClipType.ctIntersection, soln, PolyFillType.pftNonZero);
                        switch (naudmuPlotoTipas)
                        {
                            case EnvironmentName.Naudmenys_ariama:
                                ariama = ariama + soln.Area(100000L);
                                break;
                            case EnvironmentName.Naudmenys_pievos:
                                pievos = pievos + soln.Area(100000L);
                                break;
                            case EnvironmentName.Naudmenys_sodai:
                                sodai = sodai + soln.Area(100000L);
                                break;
                            case EnvironmentName.Naudmenys_uzstatyta:
                                uzstatyta = uzstatyta + soln.Area(100000L);
                                break;
                            case EnvironmentName.Naudmenys_keliai:
                                keliai = keliai + soln.Area(100000L);
                                break;
                            case EnvironmentName.Naudmenys_miskas:
                                miskas = miskas + soln.Area(100000L);
                                break;
                            case EnvironmentName.Naudmenys_vandenys:
                                vandenys = vandenys + soln.Area(100000L);
                                break;
                            case EnvironmentName.Naudmenys_zeldiniai:
                                zeldiniai = zeldiniai + soln.Area(100000L);
                                break;
                            case EnvironmentName.Naudmenys_pelkes:
                                pelkes = pelkes + soln.Area(100000L);
                                break;
                            case EnvironmentName.Naudmenys_pazeista:
                                pazeista = pazeista + soln.Area(100000L);
                                break;
                            case EnvironmentName.Naudmenys_nenaudojama:
                                nenaudojama = nenaudojama + soln.Area(100000L);
                                break;
                            // A type that is not listed still counts towards `likesPlotu` but adds
                            // no area.
                            default:
                                break;
                        }
                    }
                }
            }
            // When any hatch was found, every field is overwritten, and a type with zero area is
            // set to empty. Old values for land uses no longer drawn are therefore cleared. When
            // none were found, the fields keep their old values and only the error box is shown.
            if (likesPlotu > 0)
            {
                if (ariama > 0)
                {
                    duomenys.AriamaM = ariama.AsString(0);
                }
                else
                {
                    duomenys.AriamaM = "";
                }
                if (pievos > 0)
                {
                    duomenys.PievosM = pievos.AsString(0);
                }
                else
                {
                    duomenys.PievosM = "";
                }
                if (sodai > 0)
                {
                    duomenys.SodaiM = sodai.AsString(0);
                }
                else
                {
                    duomenys.SodaiM = "";
                }
                if (uzstatyta > 0)
                {
                    duomenys.UzstatytaM = uzstatyta.AsString(0);
                }
                else
                {
                    duomenys.UzstatytaM = "";
                }
                if (keliai > 0)
                {
                    duomenys.KeliaiM = keliai.AsString(0);
                }
                else
                {
                    duomenys.KeliaiM = "";
                }
                if (miskas > 0)
                {
                    duomenys.MiskasM = miskas.AsString(0);
                }
                else
                {
                    duomenys.MiskasM = "";
                }
                if (vandenys > 0)
                {
                    duomenys.VandenysM = vandenys.AsString(0);
                }
                else
                {
                    duomenys.VandenysM = "";
                }
                if (zeldiniai > 0)
                {
                    duomenys.ZeldiniaiM = zeldiniai.AsString(0);
                }
                else
                {
                    duomenys.ZeldiniaiM = "";
                }
                if (pelkes > 0)
                {
                    duomenys.PelkesM = pelkes.AsString(0);
                }
                else
                {
                    duomenys.PelkesM = "";
                }
                if (pazeista > 0)
                {
                    duomenys.PazeistaM = pazeista.AsString(0);
                }
                else
                {
                    duomenys.PazeistaM = "";
                }
                if (nenaudojama > 0)
                {
                    duomenys.NenaudojamaM = nenaudojama.AsString(0);
                }
                else
                {
                    duomenys.NenaudojamaM = "";
                }
            }
            else
            {
                MessageBox.Show("Brėžinyje nėra naudmenų plotų!\nŽemės naudmenų eksplikacija neužpildyta!", "Klaida", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            
        }
        /// <summary>
        /// Works in two phases. First, all agricultural hatches go into one Clipper run against the
        /// boundary, so with non-zero filling, overlapping hatches are merged rather than counted
        /// twice. Then each hatch on the soil-evaluation layer that carries a numeric "BALAS" xdata
        /// value is intersected with that agricultural area. The score is the area-weighted mean:
        /// 300 m² at 40 plus 100 m² at 20 gives (12000+2000)/400 = 35.0.
        /// </summary>
        public void SetNasumoBalas()
        {
            List<List<IntPoint>> ribuSkeletas = m_riba.ToClippPaths(m_acTrans);
            BlockTableRecord curSpace = m_acCurDb.GetModelSpace(m_acTrans);
            Clipper clp = new Clipper();
            int likesPlotu = 0;
            int likesPlotu2 = 0;
            string balas = "BALAS";
            HashSet<VertinimoKonturas> vertKont = new HashSet<VertinimoKonturas>();
            // The boundary is added as subject once, before the loop, so every agricultural hatch
            // accumulates as a clip path in the same run.
            clp.AddPaths(ribuSkeletas, PolyType.ptSubject, true);
            foreach (ObjectId objId in curSpace)
            {
                if (objId.ObjectClass.DxfName == "HATCH")
                {
                    var hatch = (Hatch)m_acTrans.GetObject(objId, OpenMode.ForRead);
                    if (MyCommands.DataSet.EnvironmentSettings.YraZemesUkioNaudmenuPlotas(hatch))
                    {
                        List<List<IntPoint>> ribuHatch = hatch.ToClippPaths(100000L);
                        clp.AddPaths(ribuHatch, PolyType.ptClip, true);
                        likesPlotu2++;
                    }
                }
            }
            if (likesPlotu2 > 0)
            {
                PolyTree soln = new PolyTree();
                clp.Execute(ClipType.ctIntersection, soln, PolyFillType.pftNonZero);
                // Flattens the result tree into plain closed paths so that it can be reused as the
                // subject for each evaluation contour.
                List<List<IntPoint>> solnClosed = Clipper.ClosedPathsFromPolyTree(soln);
                foreach (ObjectId objId in curSpace)
                {
                    if (objId.ObjectClass.DxfName == "HATCH")
                    {
                        var hatch = (Hatch)m_acTrans.GetObject(objId, OpenMode.ForRead);
                        if (hatch.Layer == MyConstants.DirvozemioVertinimoSluoksnis)
                        {
                            Dictionary<string, string> xdatas = hatch.GetXDataValues(new List<string> { balas });
                            if (xdatas.ContainsKey(balas) && xdatas[balas].IsNumeric())
                            {
                                // Clear also drops the subject, which is why the agricultural area
                                // is added back on every pass.
                                clp.Clear();
                                List<List<IntPoint>> ribuHatch = hatch.ToClippPaths(100000L);
                                
                                clp.AddPaths(solnClosed, PolyType.ptSubject, true);
                                clp.AddPaths(ribuHatch, PolyType.ptClip, true);
                                PolyTree soln2 = new PolyTree();
                                clp.Execute(ClipType.ctIntersection, soln2, PolyFillType.pftNonZero);
                                double plotas = soln2.Area(100000L);
                                // Contours that do not overlap agricultural land are skipped, so
                                // the score is weighted only by area inside both the boundary and
                                // the agricultural land.
                                if (plotas > 0)
                                {
                                    likesPlotu++;
                                    VertinimoKonturas vk = new VertinimoKonturas();
                                    vk.Balas = xdatas[balas].ToMyDouble(out bool ok);
                                    vk.PlotasKvM = plotas;
                                    vertKont.Add(vk);
                                }
                            }
                        }
                    }
                }

                if (likesPlotu > 0)
                {
                    double plotas = 0;
                    double svertTimesPlotas = 0;
                    foreach (VertinimoKonturas vk in vertKont)
                    {
                        plotas += vk.PlotasKvM;
                        svertTimesPlotas += vk.PlotasKvM * vk.Balas;
                    }
                    // The divisor is positive here, because only contours with positive area were
                    // added and at least one was. The result is rounded to one decimal place.
                    duomenys.NasumoBalas = Math.Round(svertTimesPlotas / plotas, 1);
                    MessageBox.Show("Vidutinis našumo balas sėkmingai apskaičiuotas.\nPanaudoti vertinimo kontūrai: " + likesPlotu + " vnt.\nVertinimo kontūrų plotas: " + plotas.AsString(0) + " m²", "Pranešimas", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show("Vidutinis našumo balas neapskaičiuotas, nes nerastas nei vienas vertinimo kontūras." + likesPlotu + " vnt.", "Pranešimas", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            else
            {
                MessageBox.Show("Vidutinis našumo balas neapskaičiuotas, nes nerastas nei vienas žemės ūkio naudmenų plotas.", "Pranešimas", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        public void SetGalimiBudai(int pask_kodas)
        {
            if (pask_kodas > 0)
            {
                // Runs only for a positive purpose code; zero or a negative code leaves
                // `GalimiBudai` and the `duomenys` fields unchanged.
                GalimiBudai = MyCommands.DataSet.PaskirtysBudai.GetBudai(pask_kodas);

                // All three way fields are set to the first available way. If the lookup returns
                // null or an empty list, `GalimiBudai` is still replaced, but the previous way
                // values stay as they were.
                if (GalimiBudai != null && GalimiBudai.Count > 0)
                {
                    duomenys.Budas = GalimiBudai[0].BUD_KODAS;
                    duomenys.Budas2 = duomenys.Budas;
                    duomenys.Budas3 = duomenys.Budas;
                }
            }
        }
    }

}
