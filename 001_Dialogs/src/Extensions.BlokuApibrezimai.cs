/*
 * Makes sure the drawing database holds four named block definitions, each built from a circle, an
 * optional closed triangle and attribute definitions, and adds a block only when the block table
 * has no entry with that name. All work happens inside the transaction the caller passes in:
 * nothing is committed or disposed here, so the caller must commit for the new definitions to
 * last. A text style id from CreateTextStyle_TimesNewRoman is fetched first and shared by every
 * attribute definition. Each block follows the same order: add the record to the table and the
 * transaction, append and style its entities, then register those entities with the transaction at
 * the end of its branch.
 */
using acad = Autodesk.AutoCAD.ApplicationServices.Application;
using acDbEntity = Autodesk.AutoCAD.DatabaseServices.Entity;
using AcGeo = Autodesk.AutoCAD.Geometry;
using AcComEdt = Autodesk.AutoCAD.EditorInput;
using AcDb = Autodesk.AutoCAD.DatabaseServices;

namespace ZKada
{
    public static partial class Extensions
    {
        /// <summary>
        /// Extension method on Database that builds the missing block definitions in the given
        /// transaction. Running it again is harmless: names already present are skipped, so
        /// existing definitions are never rebuilt or updated.
        /// </summary>
        public static void ZKada_CreateBlockDefs(this AcDb.Database db, AcDb.Transaction acTrans)
        {
            // Runs on every call, even when all four blocks already exist, because the id is
            // needed before any branch decides whether to build.
            AcDb.ObjectId textStyleId_TimesNewRoman = CreateTextStyle_TimesNewRoman(db, acTrans);
            const string blockName_Ribozenklis = "ZK3_Ribozenklis";
            const string blockName_Posukis = "ZK3_Posukis";
            const string blockName_Id = "ZK3_Identifikatorius";
            const string blockName_SklypoDuomenys = "ZK3_SklypoDuomenys";
            // Opened for read only, so a drawing that already has all four blocks is never opened
            // for write.
            AcDb.BlockTable acBlkTbl = acTrans.GetObject(db.BlockTableId, AcDb.OpenMode.ForRead) as AcDb.BlockTable;
            // The check is by name alone. A block that already has this name keeps its own
            // contents, even if they differ from what would be built here.
            if (!acBlkTbl.Has(blockName_Ribozenklis))
            {
                AcDb.BlockTableRecord acBlkTblRec = new AcDb.BlockTableRecord();
                acBlkTblRec.Name = blockName_Ribozenklis;
                // Add needs write access to the table. Each branch upgrades the table just before
                // adding its own record.
                acBlkTbl.UpgradeOpen();
                acBlkTbl.Add(acBlkTblRec);
                // The record is registered with the transaction as soon as it joins the table, so
                // it is committed or rolled back together with the caller's other changes.
                acTrans.AddNewlyCreatedDBObject(acBlkTblRec, true);
                // Declared as the base Entity type, so each circle property below is set through
                // an as-cast. The casts cannot yield null, because the variable has just been
                // given a Circle.
                AcDb.Entity acEnt = null;
                // Create circle
                acEnt = new AcDb.Circle();
                (acEnt as AcDb.Circle).Center = new AcGeo.Point3d(0, 0, 0);
                (acEnt as AcDb.Circle).Radius = 0.075;
                (acEnt as AcDb.Circle).Normal = new AcGeo.Vector3d(0, 0, 1);
                // added the circle to the block definition
                acBlkTblRec.AppendEntity(acEnt);
                // Styled after AppendEntity, as with every entity here. Layer "0", colour index 0
                // (ByBlock), ByBlock linetype and ByBlock lineweight make each insertion take its
                // colour, linetype and weight from the block reference.
                acEnt.Layer = "0";
                acEnt.ColorIndex = 0;
                acEnt.Linetype = "ByBlock";
                acEnt.LinetypeScale = 1;
                acEnt.LineWeight = AcDb.LineWeight.ByBlock;
                // Create triangle
                AcDb.Polyline pl = new AcDb.Polyline();
                // The points form an equilateral triangle centred on the origin that points
                // downward. Each vertex lies about 0.866 from the origin, for example sqrt(0.75² +
                // 0.433²) ≈ 0.866, so each side is 1.5 long.
                pl.AddVertexAt(0, new AcGeo.Point2d(0.0, -0.866), 0, 0, 0);
                pl.AddVertexAt(1, new AcGeo.Point2d(-0.75, 0.433), 0, 0, 0);
                // Inserting at index 1 again pushes (-0.75, 0.433) to index 2. The final order is
                // (0,-0.866), (0.75,0.433), (-0.75,0.433), which Closed then joins back to the
                // first point.
                pl.AddVertexAt(1, new AcGeo.Point2d(0.75, 0.433), 0, 0, 0);
                pl.Closed = true;
                // added the triangle to the block definition
                acBlkTblRec.AppendEntity(pl);
                pl.Layer = "0";
                pl.ColorIndex = 0;
                pl.Linetype = "ByBlock";
                pl.LinetypeScale = 1;
                pl.LineWeight = AcDb.LineWeight.ByBlock;
                // Create attribute for block
                AcDb.AttributeDefinition acAttDef_NR = new AcDb.AttributeDefinition(new AcGeo.Point3d(0, 0, 0), "", "NR", "", textStyleId_TimesNewRoman);
                acBlkTblRec.AppendEntity(acAttDef_NR);
                acAttDef_NR.Layer = "0";
                acAttDef_NR.ColorIndex = 0;
                acAttDef_NR.Linetype = "ByBlock";
                acAttDef_NR.LinetypeScale = 1;
                acAttDef_NR.LineWeight = AcDb.LineWeight.ByBlock;
                // Annotative text scales with the annotation scale of the view, so the 2.5 height
                // is a paper height, not a model-space size.
                acAttDef_NR.Annotative = AcDb.AnnotativeStates.True;
                // With the bottom-left corner at the origin, NR sits above and to the right of the
                // block's base point.
                acAttDef_NR.Justify = AcDb.AttachmentPoint.BottomLeft;
                acAttDef_NR.Height = 2.5;
                acAttDef_NR.Rotation = 0;
                acAttDef_NR.WidthFactor = 0.8;
                acAttDef_NR.Oblique = 0;
                // Preset means no prompt appears on insertion. Because Constant is false, each
                // reference can still hold its own value.
                acAttDef_NR.Preset = true;
                acAttDef_NR.Invisible = false;
                acAttDef_NR.Constant = false;
                acAttDef_NR.Verifiable = false;
                acAttDef_NR.LockPositionInBlock = false;
                // Create attribute for block
                AcDb.AttributeDefinition acAttDef_KODAS = new AcDb.AttributeDefinition(new AcGeo.Point3d(0, 0, 0), "", "KODAS", "", textStyleId_TimesNewRoman);
                acBlkTblRec.AppendEntity(acAttDef_KODAS);
                acAttDef_KODAS.Layer = "0";
                acAttDef_KODAS.ColorIndex = 0;
                acAttDef_KODAS.Linetype = "ByBlock";
                acAttDef_KODAS.LinetypeScale = 1;
                acAttDef_KODAS.LineWeight = AcDb.LineWeight.ByBlock;
                acAttDef_KODAS.Annotative = AcDb.AnnotativeStates.True;
                // KODAS shares the origin with NR but hangs below it from its top-left corner, so
                // the two texts do not overlap.
                acAttDef_KODAS.Justify = AcDb.AttachmentPoint.TopLeft;
                acAttDef_KODAS.Height = 2.0;
                acAttDef_KODAS.Rotation = 0;
                acAttDef_KODAS.WidthFactor = 0.8;
                acAttDef_KODAS.Oblique = 0;
                acAttDef_KODAS.Preset = true;
                // KODAS is stored on each reference but not drawn.
                acAttDef_KODAS.Invisible = true;
                acAttDef_KODAS.Constant = false;
                acAttDef_KODAS.Verifiable = false;
                acAttDef_KODAS.LockPositionInBlock = false;
                // Add block objects
                acTrans.AddNewlyCreatedDBObject(acEnt, true);
                acTrans.AddNewlyCreatedDBObject(pl, true);
                acTrans.AddNewlyCreatedDBObject(acAttDef_NR, true);
                acTrans.AddNewlyCreatedDBObject(acAttDef_KODAS, true);
            }
            // Built like the block above but without the triangle, and with a larger circle of
            // radius 0.6. It has the same NR and KODAS attributes, with identical settings.
            if (!acBlkTbl.Has(blockName_Posukis))
            {
                AcDb.BlockTableRecord acBlkTblRec = new AcDb.BlockTableRecord();
                acBlkTblRec.Name = blockName_Posukis;
                acBlkTbl.UpgradeOpen();
                acBlkTbl.Add(acBlkTblRec);
                acTrans.AddNewlyCreatedDBObject(acBlkTblRec, true);
                AcDb.Entity acEnt = null;
                // Create circle
                acEnt = new AcDb.Circle();
                (acEnt as AcDb.Circle).Center = new AcGeo.Point3d(0, 0, 0);
                (acEnt as AcDb.Circle).Radius = 0.6;
                (acEnt as AcDb.Circle).Normal = new AcGeo.Vector3d(0, 0, 1);
                // added the circle to the block definition
                acBlkTblRec.AppendEntity(acEnt);
                acEnt.Layer = "0";
                acEnt.ColorIndex = 0;
                acEnt.Linetype = "ByBlock";
                acEnt.LinetypeScale = 1;
                acEnt.LineWeight = AcDb.LineWeight.ByBlock;
                // Create attribute for block
                AcDb.AttributeDefinition acAttDef_NR = new AcDb.AttributeDefinition(new AcGeo.Point3d(0, 0, 0), "", "NR", "", textStyleId_TimesNewRoman);
                acBlkTblRec.AppendEntity(acAttDef_NR);
                acAttDef_NR.Layer = "0";
                acAttDef_NR.ColorIndex = 0;
                acAttDef_NR.Linetype = "ByBlock";
                acAttDef_NR.LinetypeScale = 1;
                acAttDef_NR.LineWeight = AcDb.LineWeight.ByBlock;
                acAttDef_NR.Annotative = AcDb.AnnotativeStates.True;
                acAttDef_NR.Justify = AcDb.AttachmentPoint.BottomLeft;
                acAttDef_NR.Height = 2.5;
                acAttDef_NR.Rotation = 0;
                acAttDef_NR.WidthFactor = 0.8;
                acAttDef_NR.Oblique = 0;
                acAttDef_NR.Preset = true;
                acAttDef_NR.Invisible = false;
                acAttDef_NR.Constant = false;
                acAttDef_NR.Verifiable = false;
                acAttDef_NR.LockPositionInBlock = false;
                // Create attribute for block
                AcDb.AttributeDefinition acAttDef_KODAS = new AcDb.AttributeDefinition(new AcGeo.Point3d(0, 0, 0), "", "KODAS", "", textStyleId_TimesNewRoman);
                acBlkTblRec.AppendEntity(acAttDef_KODAS);
                acAttDef_KODAS.Layer = "0";
                acAttDef_KODAS.ColorIndex = 0;
                acAttDef_KODAS.Linetype = "ByBlock";
                acAttDef_KODAS.LinetypeScale = 1;
                acAttDef_KODAS.LineWeight = AcDb.LineWeight.ByBlock;
                acAttDef_KODAS.Annotative = AcDb.AnnotativeStates.True;
                acAttDef_KODAS.Justify = AcDb.AttachmentPoint.TopLeft;
                acAttDef_KODAS.Height = 2.0;
                acAttDef_KODAS.Rotation = 0;
                acAttDef_KODAS.WidthFactor = 0.8;
                acAttDef_KODAS.Oblique = 0;
                acAttDef_KODAS.Preset = true;
                acAttDef_KODAS.Invisible = true;
                acAttDef_KODAS.Constant = false;
                acAttDef_KODAS.Verifiable = false;
                acAttDef_KODAS.LockPositionInBlock = false;
                // Add block objects
                acTrans.AddNewlyCreatedDBObject(acEnt, true);
                acTrans.AddNewlyCreatedDBObject(acAttDef_NR, true);
                acTrans.AddNewlyCreatedDBObject(acAttDef_KODAS, true);
            }
            // One circle and a single attribute tagged IND. Unlike the other blocks, this one has
            // no KODAS attribute.
            if (!acBlkTbl.Has(blockName_Id))
            {
                AcDb.BlockTableRecord acBlkTblRec = new AcDb.BlockTableRecord();
                acBlkTblRec.Name = blockName_Id;
                acBlkTbl.UpgradeOpen();
                acBlkTbl.Add(acBlkTblRec);
                acTrans.AddNewlyCreatedDBObject(acBlkTblRec, true);
                AcDb.Entity acEnt = null;
                // Create circle
                acEnt = new AcDb.Circle();
                (acEnt as AcDb.Circle).Center = new AcGeo.Point3d(0, 0, 0);
                (acEnt as AcDb.Circle).Radius = 2.5;
                (acEnt as AcDb.Circle).Normal = new AcGeo.Vector3d(0, 0, 1);
                // added the circle to the block definition
                acBlkTblRec.AppendEntity(acEnt);
                acEnt.Layer = "0";
                acEnt.ColorIndex = 0;
                acEnt.Linetype = "ByBlock";
                acEnt.LinetypeScale = 1;
                acEnt.LineWeight = AcDb.LineWeight.ByBlock;
                // Create attribute for block
                AcDb.AttributeDefinition acAttDef = new AcDb.AttributeDefinition(new AcGeo.Point3d(0, 0, 0), "", "IND", "", textStyleId_TimesNewRoman);
                acBlkTblRec.AppendEntity(acAttDef);
                acAttDef.Layer = "0";
                acAttDef.ColorIndex = 0;
                acAttDef.Linetype = "ByBlock";
                acAttDef.LinetypeScale = 1;
                acAttDef.LineWeight = AcDb.LineWeight.ByBlock;
                acAttDef.Annotative = AcDb.AnnotativeStates.True;
                // Middle-centre justification at the origin places the IND text in the middle of
                // the circle.
                acAttDef.Justify = AcDb.AttachmentPoint.MiddleCenter;
                acAttDef.Height = 2;
                acAttDef.Rotation = 0;
                acAttDef.WidthFactor = 0.8;
                acAttDef.Oblique = 0;
                acAttDef.Preset = true;
                acAttDef.Invisible = false;
                acAttDef.Constant = false;
                acAttDef.Verifiable = false;
                acAttDef.LockPositionInBlock = false;
                // Add block objects
                acTrans.AddNewlyCreatedDBObject(acEnt, true);
                acTrans.AddNewlyCreatedDBObject(acAttDef, true);
            }
            // A small marker circle with eleven attributes stacked below one another. This branch
            // passes their styling to SetProperties_SklypDuomTask instead of setting each property
            // inline.
            if (!acBlkTbl.Has(blockName_SklypoDuomenys))
            {
                AcDb.BlockTableRecord acBlkTblRec = new AcDb.BlockTableRecord();
                acBlkTblRec.Name = blockName_SklypoDuomenys;
                acBlkTbl.UpgradeOpen();
                acBlkTbl.Add(acBlkTblRec);
                acTrans.AddNewlyCreatedDBObject(acBlkTblRec, true);
                AcDb.Entity acEnt = null;
                // Create circle
                acEnt = new AcDb.Circle();
                (acEnt as AcDb.Circle).Center = new AcGeo.Point3d(0, 0, 0);
                (acEnt as AcDb.Circle).Radius = 0.2;
                // added the circle to the block definition
                acBlkTblRec.AppendEntity(acEnt);
                acEnt.Layer = "0";
                acEnt.ColorIndex = 0;
                acEnt.Linetype = "ByBlock";
                acEnt.LinetypeScale = 1;
                acEnt.LineWeight = AcDb.LineWeight.ByBlock;
                // Anonative text attribute definitions start
                // Kadastro numeris
                AcDb.AttributeDefinition acAttDef_KADASTRO_NR = new AcDb.AttributeDefinition(new AcGeo.Point3d(0.3, 0, 0), "", "KADASTRO_NR", "", textStyleId_TimesNewRoman);
                acBlkTblRec.AppendEntity(acAttDef_KADASTRO_NR);
                // Called after AppendEntity, the same order used in the other branches. The second
                // and third arguments vary per attribute as listed.
                SetProperties_SklypDuomTask(acAttDef_KADASTRO_NR, true, 1);
                // Unikalus numeris
                AcDb.AttributeDefinition acAttDef_UNIKALUS_NR = new AcDb.AttributeDefinition(new AcGeo.Point3d(0.3, -0.8, 0), "", "UNIKALUS_NR", "", textStyleId_TimesNewRoman);
                acBlkTblRec.AppendEntity(acAttDef_UNIKALUS_NR);
                SetProperties_SklypDuomTask(acAttDef_UNIKALUS_NR, true, 0.5);
                // Adresas
                AcDb.AttributeDefinition acAttDef_ADRESAS = new AcDb.AttributeDefinition(new AcGeo.Point3d(0.3, -1.6, 0), "", "ADRESAS", "", textStyleId_TimesNewRoman);
                acBlkTblRec.AppendEntity(acAttDef_ADRESAS);
                SetProperties_SklypDuomTask(acAttDef_ADRESAS, true, 0.5);
                // Savininkai
                AcDb.AttributeDefinition acAttDef_SAVININKAI_ADRESAI = new AcDb.AttributeDefinition(new AcGeo.Point3d(0.3, -2.3, 0), "", "SAVININKAI_ADRESAI", "", textStyleId_TimesNewRoman);
                acBlkTblRec.AppendEntity(acAttDef_SAVININKAI_ADRESAI);
                SetProperties_SklypDuomTask(acAttDef_SAVININKAI_ADRESAI, true, 0.4);
                // Gretimybiu patikslinimo data
                AcDb.AttributeDefinition acAttDef_GRETIMYBIU_PAZYMOS_DATA = new AcDb.AttributeDefinition(new AcGeo.Point3d(0.3, -3, 0), "", "GRETIMYBIU_PAZYMOS_DATA", "", textStyleId_TimesNewRoman);
                acBlkTblRec.AppendEntity(acAttDef_GRETIMYBIU_PAZYMOS_DATA);
                SetProperties_SklypDuomTask(acAttDef_GRETIMYBIU_PAZYMOS_DATA, true, 0.4);
                // Registro numeris
                AcDb.AttributeDefinition acAttDef_REG_NR = new AcDb.AttributeDefinition(new AcGeo.Point3d(0.3, -3.6, 0), "", "REG_NR", "", textStyleId_TimesNewRoman);
                acBlkTblRec.AppendEntity(acAttDef_REG_NR);
                SetProperties_SklypDuomTask(acAttDef_REG_NR, true, 0.3);
                // Plotas
                AcDb.AttributeDefinition acAttDef_PLOTAS = new AcDb.AttributeDefinition(new AcGeo.Point3d(0.3, -4.2, 0), "", "PLOTAS", "", textStyleId_TimesNewRoman);
                acBlkTblRec.AppendEntity(acAttDef_PLOTAS);
                SetProperties_SklypDuomTask(acAttDef_PLOTAS, true, 0.3);
                // Koordinacijos sistema
                AcDb.AttributeDefinition acAttDef_KOORD_SIST = new AcDb.AttributeDefinition(new AcGeo.Point3d(0.3, -4.8, 0), "", "KOORD_SIST", "", textStyleId_TimesNewRoman);
                acBlkTblRec.AppendEntity(acAttDef_KOORD_SIST);
                SetProperties_SklypDuomTask(acAttDef_KOORD_SIST, true, 0.3);
                // Mato tipas
                AcDb.AttributeDefinition acAttDef_MATA_TIP = new AcDb.AttributeDefinition(new AcGeo.Point3d(0.3, -5.4, 0), "", "MATA_TIP", "", textStyleId_TimesNewRoman);
                acBlkTblRec.AppendEntity(acAttDef_MATA_TIP);
                SetProperties_SklypDuomTask(acAttDef_MATA_TIP, true, 0.3);
                // Apgrozimu registro numeris
                AcDb.AttributeDefinition acAttDef_AGR_NR = new AcDb.AttributeDefinition(new AcGeo.Point3d(0.3, -6, 0), "", "AGR_NR", "", textStyleId_TimesNewRoman);
                acBlkTblRec.AppendEntity(acAttDef_AGR_NR);
                SetProperties_SklypDuomTask(acAttDef_AGR_NR, true, 0.3);
                // Registravimo data
                AcDb.AttributeDefinition acAttDef_RKOR_DATA = new AcDb.AttributeDefinition(new AcGeo.Point3d(0.3, -6.6, 0), "", "RKOR_DATA", "", textStyleId_TimesNewRoman);
                acBlkTblRec.AppendEntity(acAttDef_RKOR_DATA);
                SetProperties_SklypDuomTask(acAttDef_RKOR_DATA, true, 0.3);
                // Add block objects
                acTrans.AddNewlyCreatedDBObject(acEnt, true);
                acTrans.AddNewlyCreatedDBObject(acAttDef_KADASTRO_NR, true);
                acTrans.AddNewlyCreatedDBObject(acAttDef_UNIKALUS_NR, true);
                acTrans.AddNewlyCreatedDBObject(acAttDef_ADRESAS, true);
                acTrans.AddNewlyCreatedDBObject(acAttDef_SAVININKAI_ADRESAI, true);
                acTrans.AddNewlyCreatedDBObject(acAttDef_GRETIMYBIU_PAZYMOS_DATA, true);
                acTrans.AddNewlyCreatedDBObject(acAttDef_REG_NR, true);
                acTrans.AddNewlyCreatedDBObject(acAttDef_PLOTAS, true);
                acTrans.AddNewlyCreatedDBObject(acAttDef_KOORD_SIST, true);
                acTrans.AddNewlyCreatedDBObject(acAttDef_MATA_TIP, true);
                acTrans.AddNewlyCreatedDBObject(acAttDef_AGR_NR, true);
                acTrans.AddNewlyCreatedDBObject(acAttDef_RKOR_DATA, true);
            }
        }
    }
}
