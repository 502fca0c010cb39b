/*
 * Fills the drawing's model space with attribute blocks and red text rows that describe the land
 * plot, removes them again, and refreshes municipality-dependent choice lists.
 * duomenysGeoMatininkui reads the shared state (duomenys, skaiciavimai, gretimybes, servitutai,
 * statiniai, m_ribosIsorinePolilinija, m_riba). It writes only through m_acCurDb and m_acTrans as
 * given, and neither starts nor commits a transaction. Every block and text is placed at a fixed
 * offset from one insertion point. The boundary-point table is written only when the numbered
 * boundary blocks found in model space match the boundary polyline vertices. Each pair of
 * atnaujink methods differs only in whether the municipality code is passed in or looked up from
 * duomenys.Savivaldybe.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using System.Windows;
using System.ComponentModel;
using Autodesk.AutoCAD.EditorInput;

namespace ZKada
{
    public partial class ZemesSklypoKadastroDuomenys : INotifyPropertyChanged
    {
        /// <summary>
        /// Isvalo sugeneruotus blokus ir tekstus GeoMatininkui
        /// </summary>
        public void duomenysGeoMatininkuiIsvalyti()
        {
            // The count comes back through the out parameter of GeoMatBlokuTekstuIsvalymas and is
            // shown to the user in an information box.
            Int32 irasuKiekis;
            GeoMatBlokuTekstuIsvalymas(out irasuKiekis);
            System.Windows.Forms.MessageBox.Show("Pašalintas blokų ir tekstų, kaip duomenų „GeoMatininkui“, kiekis: " + irasuKiekis.ToString() + " vnt.",
                "Pranešimas", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
        }


        /// <summary>
        /// Builds the whole data set in one pass. matomi decides whether the user picks the
        /// insertion point and whether every inserted block and text is visible. Any exception
        /// stops the remaining steps and is reported in a message box instead of propagating.
        /// Objects already added through m_acTrans stay in that transaction.
        /// </summary>
        public void duomenysGeoMatininkui(Boolean matomi)
        {
            try
            {
                // Layer for the coordinate texts only; every block is inserted with its own layer
                // argument "0".
                String sluoksnis = "0000";
                // Default origin for the whole layout. It is kept when matomi is false or when the
                // point prompt does not return OK, for example on Escape.
                Point3d iterpimoTaskas = sklypoCentras.ToPoint3d();

                if (matomi)
                {
                    // StartUserInteraction hides m_dialog for the pick and restores it when the
                    // using block ends, even if GetPoint throws.
                    using (m_acDocEd.StartUserInteraction(m_dialog))
                    {
                        PromptPointOptions geomatTipoInserto_PPO = new PromptPointOptions("\nRodyk duomenų „GeoMatininkui“ vietą: ");
                        // With AllowNone false, pressing Enter alone is not accepted as an answer.
                        geomatTipoInserto_PPO.AllowNone = false;
                        PromptPointResult PPResult = m_acDocEd.GetPoint(geomatTipoInserto_PPO);
                        if (PPResult.Status == PromptStatus.OK)
                            iterpimoTaskas = PPResult.Value;
                    }
                }


                // Street plus house number, or the house number alone. Without a house number the
                // street is ignored and adresas becomes false. That drops GATVE_NAMO_NR from the
                // block, and the same flag goes to GeoMatDuomPradNust.
                Boolean adresas = true;
                String gatveNamoNr = "";
                if (duomenys.Gatve.Length > 0 && duomenys.NamoNr.Length > 0)
                    gatveNamoNr = duomenys.Gatve + " " + duomenys.NamoNr;
                else if (duomenys.NamoNr.Length > 0)
                    gatveNamoNr = duomenys.NamoNr;
                else
                    adresas = false;

                // Called before any block is inserted, with the address flag computed above.
                GeoMatDuomPradNust(adresas);

                Dictionary<String, String> geomatInserto_atributes;
                if (!adresas)
                    geomatInserto_atributes = new Dictionary<String, String>()
                     {
                        { "SAVIVALDYBE", duomenys.Savivaldybe},
                        { "SENIUNIJA",   duomenys.Seniunija },
                        { "GYVENAMOJI_VIETOVE",  duomenys.Gyvenviete }
                     };
                else
                    geomatInserto_atributes = new Dictionary<String, String>()
                     {
                        { "SAVIVALDYBE", duomenys.Savivaldybe},
                        { "SENIUNIJA",   duomenys.Seniunija },
                        { "GYVENAMOJI_VIETOVE",  duomenys.Gyvenviete },
                        { "GATVE_NAMO_NR", gatveNamoNr }
                     };

                // First block sits at the insertion point itself. The next three step down 2, 4
                // and 8 units, and the list tables start to the right of it.
                Extensions.InsertBlockReferenceMspace(m_acCurDb, m_acTrans, "SKLYPO_ADRESAS", iterpimoTaskas, "0", geomatInserto_atributes, 1.0, matomi);

                String budas;
                
                // Gives "-" when the main use equals the purpose. Otherwise the main use is
                // written, with bracketed areas added only when a second or third use differs from
                // Paskirtis and has a positive area. Example with Budas A (area 1.2), Budas2 B
                // (0.5) and Budas3 C (0.3), all unlike Paskirtis: after B the text is
                // A[1.2];B[0.5]. Because it already contains "[", the C step adds only ;C[0.3].
                // With only C qualifying, the main area is added there instead: A[1.2];C[0.3].
                // With neither, the text is just A.
                if(duomenys.Budas == duomenys.Paskirtis)
                    budas = "-";
                else
                {
                    budas = duomenys.Budas.ToString();
                    if (duomenys.Budas2 != duomenys.Paskirtis && duomenys.Budas2Plotas > 0)
                        budas = budas + "[" + duomenys.BudasPlotas.ToString() + "];" + 
                            duomenys.Budas2.ToString() + "[" + duomenys.Budas2Plotas.ToString() + "]";

                    if(duomenys.Budas3 != duomenys.Paskirtis && duomenys.Budas3Plotas > 0)
                        budas = budas + (budas.Contains("[") ? "" : "[" + duomenys.BudasPlotas.ToString() + "]") + ";" + duomenys.Budas3.ToString() + "[" + duomenys.Budas3Plotas.ToString() + "]";

                }

                geomatInserto_atributes = new Dictionary<String, String>()
                     {
                        { "NAUD_PASKIRTIS",  duomenys.Paskirtis.ToString()},
                        { "NAUDOJIMO_BUDAS",  budas }
                    };

                Extensions.InsertBlockReferenceMspace(m_acCurDb, m_acTrans, "ZemesSklypoKadastroDuomenys41", iterpimoTaskas.Subtract(new Vector3d(0, 2, 0)), "0",
                    geomatInserto_atributes, 1.0, matomi);


                // Every tag starts as "-" so that empty inputs still print a dash; non-empty
                // strings are copied exactly as typed.
                geomatInserto_atributes = new Dictionary<String, String>()
                 {
                    { "VISO", "-" },
                    { "ARIAMA", "-" },
                    { "SODAI", "-" },
                    { "PIEVOS", "-" },
                    { "MISKAI", "-" },
                    { "KELIAI", "-" },
                    { "UZSTATYTA", "-" },
                    { "VANDENYS", "-" },
                    { "ZELDINIAI", "-" },
                    { "PELKES", "-" },
                    { "PAZEISTA", "-" },
                    { "NENAUDOJAMA", "-" },
                    { "NUSAUSINTA", "-" },
                };

                // VISO receives the sum of only AriamaHa, SodaiHa and PievosHa. For example, if
                // they parse to 1.5 and 0.25, VISO is 1.75 written with AsString(4). If the sum is
                // not positive, VISO stays "-". The conversion flag is not read, so the sum uses
                // whatever ToMyDouble returns.
                Double kitaNaudm = 0;
                if (duomenys.AriamaHa.Length > 0)
                {
                    Boolean konv_klaida;

                    // The raw string goes to the block; the parsed value only feeds the VISO sum.
                    geomatInserto_atributes["ARIAMA"] = duomenys.AriamaHa;
                    kitaNaudm = duomenys.AriamaHa.ToMyDouble(out konv_klaida);
                }

                if (duomenys.SodaiHa.Length > 0)
                {
                    Boolean konv_klaida;

                    geomatInserto_atributes["SODAI"] = duomenys.SodaiHa;
                    kitaNaudm += duomenys.SodaiHa.ToMyDouble(out konv_klaida);
                }

                if (duomenys.PievosHa.Length > 0)
                {
                    Boolean konv_klaida;

                    geomatInserto_atributes["PIEVOS"] = duomenys.PievosHa;
                    kitaNaudm += duomenys.PievosHa.ToMyDouble(out konv_klaida);
                }

                if (kitaNaudm > 0)
                    geomatInserto_atributes["VISO"] = kitaNaudm.AsString(4);

                if (duomenys.MiskasHa.Length > 0)
                    geomatInserto_atributes["MISKAI"] = duomenys.MiskasHa;

                if (duomenys.KeliaiHa.Length > 0)
                    geomatInserto_atributes["KELIAI"] = duomenys.KeliaiHa;

                if (duomenys.UzstatytaHa.Length > 0)
                    geomatInserto_atributes["UZSTATYTA"] = duomenys.UzstatytaHa;

                if (duomenys.VandenysHa.Length > 0)
                    geomatInserto_atributes["VANDENYS"] = duomenys.VandenysHa;

                if (duomenys.ZeldiniaiHa.Length > 0)
                    geomatInserto_atributes["ZELDINIAI"] = duomenys.ZeldiniaiHa;

                if (duomenys.PelkesHa.Length > 0)
                    geomatInserto_atributes["PELKES"] = duomenys.PelkesHa;

                if (duomenys.PazeistaHa.Length > 0)
                    geomatInserto_atributes["PAZEISTA"] = duomenys.PazeistaHa;

                if (duomenys.NenaudojamaHa.Length > 0)
                    geomatInserto_atributes["NENAUDOJAMA"] = duomenys.NenaudojamaHa;

                if (duomenys.NusausintaHa.Length > 0)
                    geomatInserto_atributes["NUSAUSINTA"] = duomenys.NusausintaHa;

                Extensions.InsertBlockReferenceMspace(m_acCurDb, m_acTrans, "Zemes_naudmenu_eksplikacija_pildymas", iterpimoTaskas.Subtract(new Vector3d(0, 4, 0)),
                                                "0", geomatInserto_atributes, 1.0, matomi);


                String unikalusNr;
                String kadUnikalusNr;
                // Both numbers come back through out parameters; unikalusNr also drives the file
                // name check at the end.
                duomenys.GetKadastroUnikalusNrGeoMat(out unikalusNr, out kadUnikalusNr);

                String MATAVIMUIMONES_KODAS;
                // The company code is used only when the activity details mark a company;
                // otherwise the attribute is written empty.
                if (MyCommands.MyActivityDetails.YraImone)
                    MATAVIMUIMONES_KODAS = MyCommands.MyActivityDetails.Kodas;
                else
                    MATAVIMUIMONES_KODAS = "";

                // Up to three values, with commas removed, joined by ";". Example: "12,3" and "45"
                // give "123;45". Each later part is appended with its separator whether or not the
                // earlier ones were set, so an empty first value with a set second yields a
                // leading ";".
                String LITPOS = "";
                if (skaiciavimai.DarboLaikas1.Length > 0)
                {
                    LITPOS = skaiciavimai.DarboLaikas1.Replace(",", "");
                }
                if (skaiciavimai.DarboLaikas2.Length > 0)
                {
                    LITPOS = LITPOS + ";" + skaiciavimai.DarboLaikas2.Replace(",", "");
                }
                if (skaiciavimai.DarboLaikas3.Length > 0)
                {
                    LITPOS = LITPOS + ";" + skaiciavimai.DarboLaikas3.Replace(",", "");
                }

                // NASUMO_BALAS is formatted with AsString(2); the other numeric values use plain
                // ToString.
                geomatInserto_atributes = new Dictionary<String, String>()
                {
                    { "KADASTRO_NR",  unikalusNr},
                    { "UNIKALUS_NR",  kadUnikalusNr},

                    { "SKLYPO_PLOTAS",  duomenys.Plotas.ToString()},
                    { "CENTRO_KOORD",  duomenys.CentroKoordinates},
                    { "MASTELIS",  duomenys.Mastelis.ToString()},
                    { "DUOMENU_NUST_DATA", duomenys.KadastroDuomenuLapoData},
                    { "PLANO_DATA",   duomenys.ZemesSklypoPlanoData},
                    { "NASUMO_BALAS",   duomenys.NasumoBalas.AsString(2)},  
                    { "IMONES_KODAS",  MATAVIMUIMONES_KODAS},
                    { "PAZYMEJIMO_NR",   MyCommands.MyActivityDetails.Get1SpecialistoKvalPazNr() },
                    { "LITPOS",  LITPOS },
                };

                Extensions.InsertBlockReferenceMspace(m_acCurDb, m_acTrans, "DUOMENYS", iterpimoTaskas.Subtract(new Vector3d(0, 8, 0)), "0",
                    geomatInserto_atributes, 1.0, matomi);


                // Subtracting (-45,-2) moves the column 45 right and 2 up. Each row first steps 2
                // down, so row 1 sits at insertion + (45, 0), row 2 at (45, -2), and so on.
                Point3d gretimybiuTaskas = iterpimoTaskas.Subtract(new Vector3d(-45, -2, 0));

                // With no neighbours, one GRETIMYBE_1 block without attribute values is still
                // inserted, so the table keeps one blank row.
                if (gretimybes.Count == 0)
                {
                    geomatInserto_atributes = new Dictionary<String, String>()
                    {
                    };
                    gretimybiuTaskas = gretimybiuTaskas.Add(new Vector3d(0, -2, 0));

                    Extensions.InsertBlockReferenceMspace(m_acCurDb, m_acTrans,
                        "GRETIMYBE_1", gretimybiuTaskas, "0", geomatInserto_atributes, 1.0, matomi);
                }
                else
                {
                    foreach (Gretimybe gret in gretimybes)
                    {
                        geomatInserto_atributes = new Dictionary<String, String>()
                        {
                            { "GRETIMYBE", gret.NuoIki },
                            { "KADASTRO_NR", gret.KadastroNr },
                            { "PASTABOS", gret.Pastaba },
                        };
                        gretimybiuTaskas = gretimybiuTaskas.Add(new Vector3d(0, -2, 0));

                        Extensions.InsertBlockReferenceMspace(m_acCurDb, m_acTrans,
                            "GRETIMYBE_1", gretimybiuTaskas, "0", geomatInserto_atributes, 1.0, matomi);
                    }
                }


                // Servitude rows use the same stepping, starting 60 units right. An empty list
                // again gives one blank SERVITUTAI_P1 row.
                Point3d servitutuTaskas = iterpimoTaskas.Subtract(new Vector3d(-60, -2, 0));

                if (servitutai.Count == 0)
                {
                    geomatInserto_atributes = new Dictionary<String, String>()
                    {
                    };
                    servitutuTaskas = servitutuTaskas.Add(new Vector3d(0, -2, 0));
                    Extensions.InsertBlockReferenceMspace(m_acCurDb, m_acTrans,
                        "SERVITUTAI_P1", servitutuTaskas, "0", geomatInserto_atributes, 1.0, matomi);
                }
                else
                    foreach (Servitutas serv in servitutai)
                    {
                        geomatInserto_atributes = new Dictionary<String, String>()
                        {
                            { "EIL_NR", serv.EilesNr.ToString()},
                            { "SERV_KODAS", serv.Kodas.ToString() },
                            { "PAVADINIMAS", serv.GetPavadinimasSuPastabom() },
                            { "PLOTAS", serv.Plotas },
                        };
                        servitutuTaskas = servitutuTaskas.Add(new Vector3d(0, -2, 0));
                        Extensions.InsertBlockReferenceMspace(m_acCurDb, m_acTrans,
                            "SERVITUTAI_P1", servitutuTaskas, "0", geomatInserto_atributes, 1.0, matomi);
                    }


                // Buildings are split into two tables by whether SavininkasKaiNepriklZeme is
                // empty. Empty ones start 15 units right and the others 30 units right, so each
                // building appears in exactly one table. An empty group still gets one blank row.
                Point3d statiniuTaskas = iterpimoTaskas.Subtract(new Vector3d(-15, -2, 0));

                List<Statinys> statiniaiSuteikti = statiniai.Where(dr => dr.SavininkasKaiNepriklZeme.Length == 0).ToList();
                if (statiniaiSuteikti.Count == 0)
                {
                    geomatInserto_atributes = new Dictionary<String, String>()
                    {
                    };
                    statiniuTaskas = statiniuTaskas.Add(new Vector3d(0, -2, 0));
                    Extensions.InsertBlockReferenceMspace(m_acCurDb, m_acTrans,
                        "ZemesSklypoKadastroDuomenys7_P1", statiniuTaskas, "0", geomatInserto_atributes, 1.0, matomi);
                }
                else
                    foreach (Statinys stat in statiniaiSuteikti)
                    {
                        String statPavadinimas = stat.Pavadinimas;
                        if (stat.PastabaPavadinime.Length > 0)
                            statPavadinimas = statPavadinimas + " (" + stat.PastabaPavadinime + ")";

                        // Missing unique and plan numbers print as "-" instead of blank.
                        String unikalusNRReiksme = stat.UnikalusNr;
                        if (unikalusNRReiksme.Length == 0)
                            unikalusNRReiksme = "-";

                        String NrPlaneReiksme = stat.PazymejimasPlane;
                        if (NrPlaneReiksme.Length == 0)
                            NrPlaneReiksme = "-";

                        geomatInserto_atributes = new Dictionary<String, String>()
                        {
                            { "EIL_NR", stat.EilesNr.ToString()},
                            { "PAVADINIMAS", statPavadinimas },
                            { "NR_UNIKALUS", unikalusNRReiksme},
                            { "NR_PLANE", NrPlaneReiksme },
                        };
                        statiniuTaskas = statiniuTaskas.Add(new Vector3d(0, -2, 0));
                        Extensions.InsertBlockReferenceMspace(m_acCurDb, m_acTrans,
                            "ZemesSklypoKadastroDuomenys7_P1", statiniuTaskas, "0", geomatInserto_atributes, 1.0, matomi);
                    }


                statiniuTaskas = iterpimoTaskas.Subtract(new Vector3d(-30, -2, 0));

                List<Statinys> statiniaiNeSuteikti = statiniai.Where(dr => dr.SavininkasKaiNepriklZeme.Length > 0).ToList();
                if (statiniaiNeSuteikti.Count == 0)
                {
                    geomatInserto_atributes = new Dictionary<String, String>()
                    {
                    };
                    statiniuTaskas = statiniuTaskas.Add(new Vector3d(0, -2, 0));
                    Extensions.InsertBlockReferenceMspace(m_acCurDb, m_acTrans,
                        "ZemesSklypoKadastroDuomenys8_P1", statiniuTaskas, "0", geomatInserto_atributes, 1.0, matomi);
                }
                else
                    foreach (Statinys stat in statiniaiNeSuteikti)
                    {
                        String statPavadinimas = stat.Pavadinimas;
                        if (stat.PastabaPavadinime.Length > 0)
                            statPavadinimas = statPavadinimas + " (" + stat.PastabaPavadinime + ")";
                        // In this table only, the owner text is appended to the name after a
                        // comma.
                        statPavadinimas = statPavadinimas + ", " + stat.SavininkasKaiNepriklZeme;


                        String unikalusNRReiksme = stat.UnikalusNr;
                        if (unikalusNRReiksme.Length == 0)
                            unikalusNRReiksme = "-";

                        String NrPlaneReiksme = stat.PazymejimasPlane;
                        if (NrPlaneReiksme.Length == 0)
                            NrPlaneReiksme = "-";

                        geomatInserto_atributes = new Dictionary<String, String>()
                        {
                            { "EIL_NR", stat.EilesNr.ToString()},
                            { "PAVADINIMAS", statPavadinimas },
                            { "NR_UNIKALUS", unikalusNRReiksme},
                            { "NR_PLANE", NrPlaneReiksme },
                        };
                        statiniuTaskas = statiniuTaskas.Add(new Vector3d(0, -2, 0));
                        Extensions.InsertBlockReferenceMspace(m_acCurDb, m_acTrans,
                            "ZemesSklypoKadastroDuomenys8_P1", statiniuTaskas, "0", geomatInserto_atributes, 1.0, matomi);
                    }


                // Duomenys apie posukio taskus
                List<RibozenklisPosukis> ribAndTAsk = new List<RibozenklisPosukis>();
                // Model space is opened for reading for the scan. It is upgraded to write later,
                // and only if the coordinate texts are written.
                var curBTR = m_acCurDb.GetModelSpace(m_acTrans, OpenMode.ForRead);
                Boolean taskuSuSubKlaida = false;
                // Collects every block reference named ZK3_Ribozenklis or ZK3_Posukis. The DXF
                // name check skips other entities without opening them.
                foreach (ObjectId acObjId in curBTR)
                {
                    if (acObjId.ObjectClass.DxfName == "INSERT")
                    {
                        BlockReference blkRef = (BlockReference)m_acTrans.GetObject(acObjId, OpenMode.ForRead);
                        if (blkRef.Name == "ZK3_Ribozenklis" || blkRef.Name == "ZK3_Posukis")
                        {
                            RibozenklisPosukis rp = new RibozenklisPosukis();
                            // Coordinates are stored swapped: X holds the drawing Y and Y holds
                            // the drawing X. Every comparison and printout below uses the same
                            // swap, so any change must be made to all of them together.
                            rp.X = blkRef.Position.Y;
                            rp.Y = blkRef.Position.X;

                            Dictionary<string, string> data = blkRef.GetAllAttribRefValues(m_acTrans);
                            // A missing or non-numeric NR, or a missing or empty KODAS, sets
                            // taskuSuSubKlaida, but the point is still added. A point without a
                            // valid NR keeps the nr that a new RibozenklisPosukis starts with.
                            if (data.ContainsKey("NR") && data["NR"].IsNumeric())
                            {
                                Boolean isConverted;
                                rp.nr = data["NR"].ToMyInteger(out isConverted);
                            }
                            else
                                taskuSuSubKlaida = true;

                            if (data.ContainsKey("KODAS") && data["KODAS"].Length > 0)
                                rp.kodas = data["KODAS"];
                            else
                            {
                                rp.kodas = "";
                                taskuSuSubKlaida = true;
                            }

                            ribAndTAsk.Add(rp);
                        }
                    }
                }

                // Only points numbered below 10000 enter the table and the outer boundary check;
                // the inner boundary check searches the unfiltered list. If no point qualifies,
                // the table and its messages are skipped without notice.
                List<RibozenklisPosukis> ribAndTAsk2 = ribAndTAsk.Where(dr => dr.nr < 10000).ToList();
                if (ribAndTAsk2.Count > 0)
                {
                    Boolean ribosTaskaiTokieKaiIrIsorinesRibosPolilinijosTaskai = true;
                    Boolean vidRiboTaskaiTokieKaiIrVidRibuTaskai = true;

                    // Sorting by number orders the table and puts equal numbers next to each other
                    // for the duplicate check in the writing loop.
                    ribAndTAsk2.Sort(delegate (RibozenklisPosukis p, RibozenklisPosukis q) {
                        return p.nr.CompareTo(q.nr);
                    });

                    // Vertex i of the outer polyline must equal the i-th point in ascending number
                    // order exactly, with no tolerance. Having fewer points than vertices fails;
                    // points past the last vertex are not checked. Example: vertices
                    // (100,200),(110,200) need the first point with X=200,Y=100 and the second
                    // with X=200,Y=110.
                    for (int i_bend = 0; i_bend < m_ribosIsorinePolilinija.NumberOfVertices; i_bend++)
                    {
                        Point2d pnt1 = m_ribosIsorinePolilinija.GetPoint2dAt(i_bend);
                        if (i_bend >= ribAndTAsk2.Count || ribAndTAsk2[i_bend].X != pnt1.Y || ribAndTAsk2[i_bend].Y != pnt1.X)
                        {
                            ribosTaskaiTokieKaiIrIsorinesRibosPolilinijosTaskai = false;
                            break;
                        }
                    }

                    // Each inner polyline vertex only needs some matching point anywhere in the
                    // unfiltered list, in any order. The break leaves only the current polyline's
                    // vertex loop. Later polylines are still opened, but the flag cannot return to
                    // true.
                    if (m_riba.InnerPolylines.Count > 0)
                    {
                        foreach (ObjectId irpId in m_riba.InnerPolylines)
                        {
                            Polyline irp = (Polyline)m_acTrans.GetObject(irpId, OpenMode.ForRead);

                            for (int i = 0; i < irp.NumberOfVertices; i++)
                            {
                                Point2d irp2d = irp.GetPoint2dAt(i);
                                // Uses the same exact, swapped comparison as the outer check. The
                                // list is built per vertex only to test whether any match exists.
                                List<RibozenklisPosukis> irpRibAndTAsk2 = ribAndTAsk.Where(dr => dr.X == irp2d.Y && dr.Y == irp2d.X).ToList();
                                if (irpRibAndTAsk2.Count == 0)
                                {
                                    vidRiboTaskaiTokieKaiIrVidRibuTaskai = false;
                                    break;
                                }
                            }

                        }
                    }


                    // Both checks must pass for the table to be written; otherwise only an error
                    // box is shown and no text is drawn.
                    if (ribosTaskaiTokieKaiIrIsorinesRibosPolilinijosTaskai && vidRiboTaskaiTokieKaiIrVidRibuTaskai)
                    {
                        // duplNRreiksmes collects the repeated numbers for the warning shown after
                        // the loop.
                        int kiek2 = ribAndTAsk2.Count; String duplNRreiksmes = "";
                        // Needed before AppendEntity, because model space was opened for read. The
                        // scan over it has already finished.
                        curBTR.UpgradeOpen();
                        Extensions.CreateTextStyle_TimesNewRoman(m_acCurDb, m_acTrans);

                        // Subtracting a negative x moves right. Row i sits 2*i below the insertion
                        // point, with the number at +75, the code at +78, X at +81 and Y at +90
                        // along the drawing X axis.
                        int x = -75;
                        for (int i_nr = 0; i_nr < kiek2; i_nr++)
                        {
                            DBText dbText = new DBText();
                            dbText.SetDatabaseDefaults();
                            dbText.TextString = ribAndTAsk2[i_nr].nr.ToString();
                            dbText.Height = 1.0;
                            dbText.Layer = sluoksnis;
                            dbText.ColorIndex = 1; //raudona
                            dbText.Position = iterpimoTaskas.Subtract(new Vector3d(x, i_nr * 2, 0));
                            dbText.Visible = matomi;

                            curBTR.AppendEntity(dbText);
                            m_acTrans.AddNewlyCreatedDBObject(dbText, true);

                            dbText = new DBText();
                            dbText.SetDatabaseDefaults();
                            dbText.TextString = ribAndTAsk2[i_nr].kodas;
                            dbText.Height = 1.0;
                            dbText.Layer = sluoksnis;
                            dbText.ColorIndex = 1;
                            dbText.Position = iterpimoTaskas.Subtract(new Vector3d(x - 3, i_nr * 2, 0));
                            dbText.Visible = matomi;

                            curBTR.AppendEntity(dbText);
                            m_acTrans.AddNewlyCreatedDBObject(dbText, true);

                            dbText = new DBText();
                            dbText.SetDatabaseDefaults();
                            dbText.TextString = ribAndTAsk2[i_nr].X.AsString(2);
                            dbText.Height = 1.0;
                            dbText.Layer = sluoksnis;
                            dbText.ColorIndex = 1;
                            dbText.Position = iterpimoTaskas.Subtract(new Vector3d(x - 6, i_nr * 2, 0));
                            dbText.Visible = matomi;

                            curBTR.AppendEntity(dbText);
                            m_acTrans.AddNewlyCreatedDBObject(dbText, true);

                            dbText = new DBText();
                            dbText.SetDatabaseDefaults();
                            dbText.TextString = ribAndTAsk2[i_nr].Y.AsString(2);
                            dbText.Height = 1.0;
                            dbText.Layer = sluoksnis;
                            dbText.ColorIndex = 1;
                            dbText.Position = iterpimoTaskas.Subtract(new Vector3d(x - 15, i_nr * 2, 0));
                            dbText.Visible = matomi;

                            curBTR.AppendEntity(dbText);
                            m_acTrans.AddNewlyCreatedDBObject(dbText, true);

                            // Each sorted entry is compared with the next one. For three entries
                            // numbered 7 the message lists "7, 7". Rows are still written for
                            // every duplicate.
                            if (i_nr < kiek2 - 1 && ribAndTAsk2[i_nr].nr == ribAndTAsk2[i_nr + 1].nr)
                                if (duplNRreiksmes.Length == 0)
                                    duplNRreiksmes = ribAndTAsk2[i_nr + 1].nr.ToString();
                                else
                                    duplNRreiksmes = duplNRreiksmes + ", " + ribAndTAsk2[i_nr + 1].nr.ToString();
                        }

                        if (duplNRreiksmes.Length > 0)
                            System.Windows.Forms.MessageBox.Show("Dėmesio! Koordinačių žiniaraštyje yra riboženklių arba ribos posūkio taškų su vienodais numeriais: " + duplNRreiksmes + "!", "Klaida",
                                System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);

                        // Attribute errors found during the scan are reported only here, so they
                        // surface only when the table was written.
                        if (taskuSuSubKlaida)
                            System.Windows.Forms.MessageBox.Show("Dėmesio! Brėžinyje yra riboženklių arba ribos posūkio taškų su atributų „NR“ arba „KODAS“ klaidomis", "Klaida",
                                System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }
                    else
                        System.Windows.Forms.MessageBox.Show("Koordinačių žiniaraštis neužpildytas, nes ribos linijos viršūnių koordinatės nesutampa su riboženklių arba ribos posūkio taškų koordinatėmis!", "Klaida",
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }


                // The expected name is unikalusNr without "/" and ":", then a dash, then the data
                // sheet date without "-". Example: "ab/cd:ef" with a date in YYYY-MM-DD form gives
                // "abcdef-YYYYMMDD". A mismatch only warns.
                String mustBeFileName = unikalusNr.Replace("/", "").Replace(":", "") + "-" + duomenys.KadastroDuomenuLapoData.Replace("-", "");
                // Only the base name of the drawing file is compared, without folder or extension.
                String fileName = System.IO.Path.GetFileNameWithoutExtension(m_acCurDb.Filename);
                if (mustBeFileName != fileName)
                    System.Windows.Forms.MessageBox.Show("Dėmesio, failo pavadinimas neatitinka „GeoMatininko“ reikalavimų!"
                        + "\nDabartinis failo pavadinimas - " + fileName + "\nPagal sklypo duomenis turėtų būti - " + mustBeFileName,
                        "Perspėjimas", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);

                // Shown whenever no exception occurred, even after the error boxes above or when
                // the table was skipped.
                System.Windows.Forms.MessageBox.Show("Duomenys „GeoMatininkui“ sėkmingai užpildyti",
                    "Pranešimas", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);

            }
            catch (System.Exception ex)
            {
                // Only ex.Message is shown. Blocks and texts after the failing step are not
                // created.
                System.Windows.Forms.MessageBox.Show("Užpildant duomenis „GeoMatininkui“ įvyko klaida:\n" + ex.Message, "Klaida",
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }


        /// <summary>
        /// Looks up the municipality code from duomenys.Savivaldybe. For a positive code it
        /// overwrites entry 1 of GalimiGretimybesPatiketiniai with that municipality's upper-cased
        /// name, its address and its code as text. A code that is not positive leaves the entry
        /// untouched.
        /// </summary>
        public void atnaujinkSavivaldybeGalimoseRPgretimybese()
        {
            int sav_kodas = MyCommands.DataSet.AdresaiLT.GetSavivaldybesKodas(duomenys.Savivaldybe);
            if (sav_kodas > 0)
            {
                MyCommands.DataSet.GalimiGretimybesPatiketiniai[1].Pavadinimas = MyCommands.DataSet.AdresaiLT.SavivaldybesKitaInfo[sav_kodas].IM_PAVADINIMAS.ToUpper();
                MyCommands.DataSet.GalimiGretimybesPatiketiniai[1].Adresas = MyCommands.DataSet.AdresaiLT.SavivaldybesKitaInfo[sav_kodas].IM_ADRESAS;
                MyCommands.DataSet.GalimiGretimybesPatiketiniai[1].KodasArbaGimimoData = MyCommands.DataSet.AdresaiLT.SavivaldybesKitaInfo[sav_kodas].IM_KODAS.ToString();
            }
        }

        /// <summary>
        /// Same update as the parameterless overload, for callers that already hold the code; zero
        /// or negative codes do nothing.
        /// </summary>
        public void atnaujinkSavivaldybeGalimoseRPgretimybese(int sav_kodas)
        {
            if (sav_kodas > 0)
            {
                MyCommands.DataSet.GalimiGretimybesPatiketiniai[1].Pavadinimas = MyCommands.DataSet.AdresaiLT.SavivaldybesKitaInfo[sav_kodas].IM_PAVADINIMAS.ToUpper();
                MyCommands.DataSet.GalimiGretimybesPatiketiniai[1].Adresas = MyCommands.DataSet.AdresaiLT.SavivaldybesKitaInfo[sav_kodas].IM_ADRESAS;
                MyCommands.DataSet.GalimiGretimybesPatiketiniai[1].KodasArbaGimimoData = MyCommands.DataSet.AdresaiLT.SavivaldybesKitaInfo[sav_kodas].IM_KODAS.ToString();
            }
        }

        /// <summary>
        /// For a positive code it stores the looked-up value in duomenys.SkyriusNZT, even when it
        /// comes back empty. Only a non-empty value leads to the composed text being added to
        /// galimiFormavimoDokumentoSubjektaiSprendimoTipai. The text is added only if that exact
        /// string is not already present, so repeated calls add no duplicates. Entries added
        /// earlier for other codes are never removed.
        /// </summary>
        public void atnaujinkFormavimoDokumetoGalimusSubjektusSprendimoTipus(int sav_kodas)
        {
            if (sav_kodas > 0)
            {
                duomenys.SkyriusNZT = MyCommands.DataSet.AdresaiLT.GetNZTskyrius(sav_kodas);
                if (duomenys.SkyriusNZT.Length > 0)
                {
                    String arSubjektas = "NŽT prie AM " + duomenys.SkyriusNZT + " apygardos žemės tvarkymo ir administravimo skyriaus vedėjo įsakymu";
                    if (!galimiFormavimoDokumentoSubjektaiSprendimoTipai.Contains(arSubjektas))
                        galimiFormavimoDokumentoSubjektaiSprendimoTipai.Add(arSubjektas);
                }
            }
        }

        /// <summary>
        /// Derives the code from duomenys.Savivaldybe first, then follows the same steps as the int
        /// overload.
        /// </summary>
        public void atnaujinkFormavimoDokumetoGalimusSubjektusSprendimoTipus()
        {
            int sav_kodas = MyCommands.DataSet.AdresaiLT.GetSavivaldybesKodas(duomenys.Savivaldybe);
            if (sav_kodas > 0)
            {
                duomenys.SkyriusNZT = MyCommands.DataSet.AdresaiLT.GetNZTskyrius(sav_kodas);
                if (duomenys.SkyriusNZT.Length > 0)
                {
                    String arSubjektas = "NŽT prie AM " + duomenys.SkyriusNZT + " apygardos žemės tvarkymo ir administravimo skyriaus vedėjo įsakymu";
                    if (!galimiFormavimoDokumentoSubjektaiSprendimoTipai.Contains(arSubjektas))
                        galimiFormavimoDokumentoSubjektaiSprendimoTipai.Add(arSubjektas);
                }
            }
        }

    }
}
