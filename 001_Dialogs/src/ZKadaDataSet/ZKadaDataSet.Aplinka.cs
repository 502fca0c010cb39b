/*
 * Reads display settings from a JSON file and keys them by an enumerated purpose, giving each
 * purpose its layer, colour, linetype, lineweight and transparency. The table is filled once, from
 * the field initializer. Each row goes into a dictionary by its Name, so a Name repeated in the
 * file throws and the data set cannot be built. Rows whose Name begins with "Naudmenys_" also
 * classify hatches by their layer. The layer list for an on/off dialog is read from the active
 * drawing, and each item writes its on/off change straight back to that drawing's layer table.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Newtonsoft.Json;

namespace ZKada
{
    public partial class ZKadaDataSet
    {
        /// <summary>Aplinkos (sluoksnio ir objekto savybių) nustatymai, duomenys: AplinkosNustatymai.json.</summary>
        public EnvironmentSettingsTable EnvironmentSettings = new EnvironmentSettingsTable(Skaityk<List<EnvironmentSettings_Row>>("AplinkosNustatymai.json"));

        /// <summary>
        /// Members 14 to 24 are the land-use kinds that YraNaudmenuPlotas finds by their
        /// "Naudmenys_" name prefix, so renaming one away from that prefix drops it from the
        /// land-use checks.
        /// </summary>
        public enum EnvironmentName : short
        {
            Ribos_linija = 1,
            Servituto_linija = 2,
            Naudojimo_linija = 3,
            Projektine_riba = 4,
            Ribozenkliai_posukiai = 5,
            Ribozenkliu_posukiu_lentele = 6,
            Ribos_atstumai = 7,
            matmuo = 8,
            Naudojimo_servituto_atstumai = 9,
            Naudojimo_identifikatorius = 10,
            Servituto_identifikatorius = 11,
            Sklypu_duomenu_taskai = 12,
            /// <summary>
            /// Its prefix is "Naudmenu_", not "Naudmenys_", so this row never counts as a land-use
            /// area.
            /// </summary>
            Naudmenu_linijos = 13,
            Naudmenys_ariama = 14,
            Naudmenys_sodai = 15,
            Naudmenys_pievos = 16,
            Naudmenys_miskas = 17,
            Naudmenys_keliai = 18,
            Naudmenys_uzstatyta = 19,
            Naudmenys_vandenys = 20,
            Naudmenys_zeldiniai = 21,
            Naudmenys_pelkes = 22,
            Naudmenys_pazeista = 23,
            Naudmenys_nenaudojama = 24
        }

        public partial class EnvironmentSettings_Row
        {
            public EnvironmentName Name;
            public string Layer;
            public string LayerDescription;
            public short LayerColor;
            public string LayerLineType;
            public int LayerLineweight;             // 1/100 mm; -1 ByLayer, -2 ByBlock, -3 Default
            public short EntityColor;               // 256 ByLayer, 0 ByBlock
            public string EntityLineType;
            /// <summary>
            /// A row that omits this value in the JSON keeps the default 1, because Newtonsoft.Json
            /// leaves an initialized field alone when its property is absent.
            /// </summary>
            public double EntityLineTypeScale = 1d;
            public int EntityLineweight;
            public int EntityTransparencyPercent = -1; // -1 ByLayer, kitaip 0..90 %
            public bool IsHatch;

            [JsonIgnore]
            public Transparency EntityTransparency
            {
                get
                {
                    // The percentage becomes an alpha in which 255 is opaque. With integer
                    // division, 30 % gives 255 * 70 / 100 = 17850 / 100 = 178, 0 % gives 255 and
                    // 90 % gives 25. Multiplying before dividing matters: dividing 70 by 100 first
                    // would give 0.
                    return EntityTransparencyPercent < 0 ? new Transparency(TransparencyMethod.ByLayer)
                        : new Transparency((byte)(255 * (100 - EntityTransparencyPercent) / 100));
                }
            }
        }

        public partial class EnvironmentSettingsTable
        {
            public Dictionary<EnvironmentName, EnvironmentSettings_Row> EnvironmentSettings_Rows = new Dictionary<EnvironmentName, EnvironmentSettings_Row>();

            public EnvironmentSettingsTable(IEnumerable<EnvironmentSettings_Row> eilutes)
            {
                foreach (EnvironmentSettings_Row eilute in eilutes) EnvironmentSettings_Rows.Add(eilute.Name, eilute);
            }

            /// <summary>Ar užtušavimas yra naudmenų plotas (jo sluoksnis - vienos iš Naudmenys_* eilučių sluoksnis).</summary>
            public bool YraNaudmenuPlotas(Hatch h, out EnvironmentName naudmenuPlotoTipas)
            {
                // Every row is scanned because only the layer is known here, not the key. If two
                // land-use rows name the same layer, the first one the dictionary enumerates
                // decides the result.
                foreach (EnvironmentSettings_Row eilute in EnvironmentSettings_Rows.Values)
                {
                    // Layer names are compared case-insensitively, as AutoCAD treats them, so a
                    // hatch on a layer that differs only in letter case still matches.
                    if (eilute.Name.ToString().StartsWith("Naudmenys_") && string.Equals(eilute.Layer, h.Layer, StringComparison.OrdinalIgnoreCase))
                    {
                        naudmenuPlotoTipas = eilute.Name;
                        return true;
                    }
                }
                // 0 matches no member, since they start at 1, so the out value means nothing when
                // the method returns false.
                naudmenuPlotoTipas = 0;
                return false;
            }

            /// <summary>Žemės ūkio naudmenys: ariama žemė, sodai, pievos ir ganyklos.</summary>
            public bool YraZemesUkioNaudmenuPlotas(Hatch h)
            {
                // For example, a hatch on the Naudmenys_sodai row's layer gives true, while one on
                // the Naudmenys_miskas layer, or on no land-use layer at all, gives false.
                return YraNaudmenuPlotas(h, out EnvironmentName tipas)
                    && (tipas == EnvironmentName.Naudmenys_ariama || tipas == EnvironmentName.Naudmenys_sodai || tipas == EnvironmentName.Naudmenys_pievos);
            }
        }

        /// <summary>Sluoksnių įjungimo/išjungimo lango (DialogSluoksniaiOnOff) sąrašas: Layer, Description, IsOn.</summary>
        public class EnvironmentLayers : ObservableCollection<EnvironmentLayer>
        {
            /// <summary>Visi aktyvaus brėžinio sluoksniai.</summary>
            public EnvironmentLayers() : this(null) { }

            /// <summary>Lentelės sluoksniai, esantys aktyviame brėžinyje (be lentelės - visi brėžinio sluoksniai).</summary>
            public EnvironmentLayers(EnvironmentSettingsTable lentele)
            {
                Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    LayerTable lt = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                    if (lentele == null)
                    {
                        foreach (ObjectId id in lt)
                        {
                            LayerTableRecord ltr = (LayerTableRecord)tr.GetObject(id, OpenMode.ForRead);
                            Add(new EnvironmentLayer(ltr.Name, ltr.Description, !ltr.IsOff));
                        }
                    }
                    else
                    {
                        foreach (EnvironmentSettings_Row eilute in lentele.EnvironmentSettings_Rows.Values)
                        {
                            // Rows whose layer is missing from the drawing are skipped, so lt[...]
                            // below cannot fail. A layer named by several rows is listed once,
                            // with the first such row's description.
                            if (!lt.Has(eilute.Layer) || this.Any(l => l.Layer == eilute.Layer)) continue;
                            LayerTableRecord ltr = (LayerTableRecord)tr.GetObject(lt[eilute.Layer], OpenMode.ForRead);
                            Add(new EnvironmentLayer(eilute.Layer, eilute.LayerDescription, !ltr.IsOff));
                        }
                    }
                    tr.Commit();
                }
            }
        }

        public class EnvironmentLayer
        {
            public string Layer { get; private set; }
            public string Description { get; private set; }
            /// <summary>
            /// This value is cached at construction and changed only by the setter, so a layer
            /// switched on or off elsewhere is not reflected here.
            /// </summary>
            private bool isOn;

            public EnvironmentLayer(string layer, string description, bool on)
            {
                Layer = layer;
                Description = description;
                isOn = on;
            }

            /// <summary>Įjungia/išjungia sluoksnį aktyviame brėžinyje.</summary>
            public bool IsOn
            {
                get { return isOn; }
                set
                {
                    Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        LayerTable lt = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                        // A layer deleted since the list was built is skipped without error, but
                        // the cached state below still changes.
                        if (lt.Has(Layer))
                        {
                            LayerTableRecord ltr = (LayerTableRecord)tr.GetObject(lt[Layer], OpenMode.ForWrite);
                            ltr.IsOff = !value;
                        }
                        tr.Commit();
                    }
                    // The cached state is set only after the commit, so if opening or writing the
                    // layer throws, it keeps its old value.
                    isOn = value;
                }
            }
        }
    }
}
