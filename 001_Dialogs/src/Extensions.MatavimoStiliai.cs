using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace ZKada
{
    public static partial class Extensions
    {
        /// <summary>
        /// Sukuria (arba atnaujina) matmenų stilius ZK3_Riba, ZK3_Matmuo ir ZK3_ServitutasNaudojimas:
        /// kraštinių ilgiai užrašomi lygiagrečiai kraštinei, metrais su 2 ženklais po kablelio.
        /// </summary>
        public static void ZKada_SetMatavimoStiliai(this Database db, Transaction tr)
        {
            ObjectId tekstoStilius = db.CreateTextStyle_TimesNewRoman(tr);
            // This value becomes Dimscale, which multiplies every size below. For example, Ltscale
            // 0.5 and gsLTS 1 give 0.5, so Dimtxt 2.0 draws as 1.0 unit.
            double mastelis = db.Ltscale * MyCommands.gsLTS;

            // ribos ir servituto/naudojimo kraštinių ilgiai - tik tekstas virš (po) kraštinės, be matmens ir iškeliamųjų linijų
            SetMatavimoStilius(db, tr, "ZK3_Riba", tekstoStilius, mastelis, 1, false);
            SetMatavimoStilius(db, tr, "ZK3_ServitutasNaudojimas", tekstoStilius, mastelis, 4, false);
            // matmuo - su matmens ir iškeliamosiomis linijomis bei rodyklėmis galuose
            SetMatavimoStilius(db, tr, "ZK3_Matmuo", tekstoStilius, mastelis, 1, true);
        }

        /// <summary>
        /// An existing style is overwritten in place, so every call reapplies all values below. A
        /// table style, by contrast, is only set when it is first created.
        /// </summary>
        private static void SetMatavimoStilius(Database db, Transaction tr, string pavadinimas, ObjectId tekstoStilius, double mastelis, int tekstoVieta, bool suLinijomis)
        {
            DimStyleTable dst = (DimStyleTable)tr.GetObject(db.DimStyleTableId, OpenMode.ForRead);
            DimStyleTableRecord dstr;
            if (dst.Has(pavadinimas))
            {
                dstr = (DimStyleTableRecord)tr.GetObject(dst[pavadinimas], OpenMode.ForWrite);
            }
            else
            {
                dstr = new DimStyleTableRecord();
                dstr.Name = pavadinimas;
                // The table is upgraded only when a record must be added, and stays open for write
                // afterwards.
                dst.UpgradeOpen();
                dst.Add(dstr);
                tr.AddNewlyCreatedDBObject(dstr, true);
            }

            dstr.Dimtxsty = tekstoStilius;
            dstr.Dimscale = mastelis;
            dstr.Dimtxt = 2.0;
            dstr.Dimgap = 0.5;
            dstr.Dimdec = 2;
            dstr.Dimtad = tekstoVieta;   // 1 - virš, 4 - po matmens linija
            dstr.Dimtih = false;         // tekstas lygiagretus kraštinei
            dstr.Dimtoh = false;
            // Colour index 256 means ByLayer.
            dstr.Dimclrd = Color.FromColorIndex(ColorMethod.ByLayer, 256);
            dstr.Dimclre = Color.FromColorIndex(ColorMethod.ByLayer, 256);
            dstr.Dimclrt = Color.FromColorIndex(ColorMethod.ByLayer, 256);
            // With suLinijomis false, both dimension lines and both extension lines are
            // suppressed. Dimasz is then 0, so only the text remains.
            dstr.Dimsd1 = !suLinijomis;
            dstr.Dimsd2 = !suLinijomis;
            dstr.Dimse1 = !suLinijomis;
            dstr.Dimse2 = !suLinijomis;
            dstr.Dimasz = suLinijomis ? 1.0 : 0;
            dstr.Dimexe = 1.0;
            dstr.Dimexo = 0.5;
        }

        /// <summary>
        /// Ekrano (vaizdo) centro taškas pasaulinėje koordinačių sistemoje (WCS).
        /// </summary>
        public static Point3d ScreenCenterPointWCS(ViewTableRecord view)
        {
            // vaizdo centras duotas DCS: DCS -> WCS
            Matrix3d dcs2wcs = Matrix3d.Rotation(-view.ViewTwist, view.ViewDirection, view.Target)
                * Matrix3d.Displacement(view.Target - Point3d.Origin)
                * Matrix3d.PlaneToWorld(view.ViewDirection);
            // CenterPoint is 2D in DCS, so Z is 0 and the point lies on the view plane. The matrix
            // first maps that plane to world, then shifts it to Target, then undoes the twist
            // about the view direction.
            return new Point3d(view.CenterPoint.X, view.CenterPoint.Y, 0d).TransformBy(dcs2wcs);
        }
    }
}
