/*
 * Rebuilds a fixed set of block definitions in the current drawing through the transaction
 * m_acTrans held by ZemesSklypoKadastroDuomenys. The single method first calls
 * GeoMatBlokuTekstuIsvalymas, opens the block table and gets one text style id. It then works
 * through the block names in turn. For each name it erases any existing definition and adds a new
 * one holding a label text, a 10-unit line and a list of attribute definitions, all anchored at
 * the origin. Some older names are only erased and not recreated. Nothing is committed here, so
 * the whole rebuild depends on the caller's transaction.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System.Windows;
using System.ComponentModel;

namespace ZKada
{
    public partial class ZemesSklypoKadastroDuomenys : INotifyPropertyChanged
    {


        /// <summary>
        /// YraGatveNamoNr only decides whether the address block gets a fourth attribute,
        /// GATVE_NAMO_NR. Every GetObject, Add and AddNewlyCreatedDBObject goes through m_acTrans,
        /// so that field must hold an active transaction on m_acCurDb before the call. The locals
        /// acBlkTblRec, acDBText, acDBLine and acAtDef are reused from block to block, and each is
        /// given a new object before it is used again. After a successful run the drawing holds
        /// eight freshly built definitions: SKLYPO_ADRESAS, ZemesSklypoKadastroDuomenys41,
        /// Zemes_naudmenu_eksplikacija_pildymas, ZemesSklypoKadastroDuomenys7_P1,
        /// ZemesSklypoKadastroDuomenys8_P1, SERVITUTAI_P1, GRETIMYBE_1 and DUOMENYS.
        /// </summary>
        private void GeoMatDuomPradNust(bool YraGatveNamoNr)
        {
            #region "Nustatomi bloko atributai"
            // Runs first, before any definition is erased or rebuilt, and its out value is thrown
            // away through the discard.
            GeoMatBlokuTekstuIsvalymas(out _);
            // The table is opened read-only here. UpgradeOpen is called before each Add below
            // because adding a record needs write access.
            Autodesk.AutoCAD.DatabaseServices.BlockTable acBlkTbl = (Autodesk.AutoCAD.DatabaseServices.BlockTable)m_acTrans.GetObject(m_acCurDb.BlockTableId, OpenMode.ForRead);

            // The returned style id is passed to every DBText and AttributeDefinition built below,
            // so all of them share one text style.
            ObjectId acTxt_TimesNewRoman = m_acCurDb.CreateTextStyle_TimesNewRoman(m_acTrans);

            // ***************************** GM_Sklypo adresas *********************************
            BlockTableRecord acBlkTblRec;
            // Erase-then-recreate: an existing definition with this name is erased and a new empty
            // record with the same name is added. The block therefore ends up holding only the
            // entities appended below, not a mix of old and new ones.
            if (acBlkTbl.Has("SKLYPO_ADRESAS"))
            {
                // Erase needs the record open for write, which is why ForWrite is used here while
                // the table itself stays read-only until UpgradeOpen.
                acBlkTblRec = (BlockTableRecord)m_acTrans.GetObject(acBlkTbl["SKLYPO_ADRESAS"], OpenMode.ForWrite);
                // When no definition of this name exists, the erase is skipped and control goes
                // straight to creation, so a first run and a repeat run reach the same set of
                // entities.
                acBlkTblRec.Erase();
            }
            acBlkTblRec = new BlockTableRecord();
            // The name is set before Add because the block table indexes records by name, and the
            // Has checks in a later run find the block through it.
            acBlkTblRec.Name = "SKLYPO_ADRESAS";
            // Add the new block to the block table
            acBlkTbl.UpgradeOpen();
            // Add places the record in the database. AddNewlyCreatedDBObject then registers it
            // with m_acTrans, so it is kept on commit and dropped on abort. Every new object in
            // this method is followed by this registration.
            acBlkTbl.Add(acBlkTblRec);
            m_acTrans.AddNewlyCreatedDBObject(acBlkTblRec, true);

            // nurodomas pirmasis teksto aprašymas
            DBText acDBText = new DBText();
            // The label text sits at the origin, like every entity in these definitions.
            acDBText.Position = new Point3d(0, 0, 0);
            acDBText.TextString = "GM_Sklypo adresas";
            acBlkTblRec.AppendEntity(acDBText);
            // The style helper runs after AppendEntity, so the text already has an owner in the
            // database when it is styled, and it runs before the text is registered with the
            // transaction.
            GeoMatBlokoTekstoSavybes(ref acDBText, acTxt_TimesNewRoman);
            // AppendEntity must come before this call, because the transaction only registers
            // objects that already belong to the database.
            m_acTrans.AddNewlyCreatedDBObject(acDBText, true);

            // nurodomi pirminiai duomenys šablonų lentelėje
            Line acDBLine = new Line();
            // The line runs horizontally from (0,0,0) to (10,0,0). It is the only geometry in the
            // block besides the text and attributes, and every block here gets the same one.
            acDBLine.StartPoint = new Point3d(0, 0, 0);
            acDBLine.EndPoint = new Point3d(10, 0, 0);
            acBlkTblRec.AppendEntity(acDBLine);
            // The line goes through the same append, style and register sequence as the text,
            // using the line helper instead.
            GeoMatBlokoLinijosSavybes(ref acDBLine);
            m_acTrans.AddNewlyCreatedDBObject(acDBLine, true);

            // This variable is declared once and reassigned for each attribute. Every assignment
            // creates a new AttributeDefinition, so the ones already appended stay in the block
            // unchanged.
            AttributeDefinition acAtDef;

            // The arguments are position, default text, tag, prompt and style id. Here the tag is
            // SAVIVALDYBE, the default text and prompt are empty, and the position is the origin,
            // which all attributes in this method share.
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "SAVIVALDYBE", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            // The address attributes pass an empty string as the helper's second argument. The
            // blocks from ZemesSklypoKadastroDuomenys41 through SERVITUTAI_P1 pass "-", and
            // GRETIMYBE_1 and DUOMENYS return to an empty string.
            GeoMatBlokoAtributoSavybes(ref acAtDef, "");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);

            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "SENIUNIJA", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);

            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "GYVENAMOJI_VIETOVE", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);

            // Example: with YraGatveNamoNr false, SKLYPO_ADRESAS gets three attributes
            // (SAVIVALDYBE, SENIUNIJA, GYVENAMOJI_VIETOVE). With true it gets a fourth,
            // GATVE_NAMO_NR, appended last.
            if (YraGatveNamoNr)
            {
                acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "GATVE_NAMO_NR", "", acTxt_TimesNewRoman);
                acBlkTblRec.AppendEntity(acAtDef);
                GeoMatBlokoAtributoSavybes(ref acAtDef, "");
                m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);
            }

            // ZemesSklypoKadastroDuomenys4 is only erased. No definition of that name is created
            // in this method.
            if (acBlkTbl.Has("ZemesSklypoKadastroDuomenys4"))
            {
                acBlkTblRec = (BlockTableRecord)m_acTrans.GetObject(acBlkTbl["ZemesSklypoKadastroDuomenys4"], OpenMode.ForWrite);
                acBlkTblRec.Erase();
            }

            // Nustatomas ZemesSklypoKadastroDuomenys Naudojimo Eksplikacija
            if (acBlkTbl.Has("ZemesSklypoKadastroDuomenys41"))
            {
                acBlkTblRec = (BlockTableRecord)m_acTrans.GetObject(acBlkTbl["ZemesSklypoKadastroDuomenys41"], OpenMode.ForWrite);
                acBlkTblRec.Erase();
            }
            // This uses the same erase-then-recreate sequence as SKLYPO_ADRESAS: a label text, the
            // 10-unit line, then the two attributes NAUD_PASKIRTIS and NAUDOJIMO_BUDAS.
            acBlkTblRec = new BlockTableRecord();
            acBlkTblRec.Name = "ZemesSklypoKadastroDuomenys41";
            // Add the new block to the block table
            acBlkTbl.UpgradeOpen();
            // The table was opened read-only at the start, so the UpgradeOpen just above is
            // repeated before every Add in the method.
            acBlkTbl.Add(acBlkTblRec);
            m_acTrans.AddNewlyCreatedDBObject(acBlkTblRec, true);
            // nurodomas pirmasis teksto aprašymas
            acDBText = new DBText();
            acDBText.Position = new Point3d(0, 0, 0);
            acDBText.TextString = "GM_Paskirtis ir būdas";
            acBlkTblRec.AppendEntity(acDBText);
            GeoMatBlokoTekstoSavybes(ref acDBText, acTxt_TimesNewRoman);
            m_acTrans.AddNewlyCreatedDBObject(acDBText, true);
            // nurodomi pirminiai duomenys šablonų lentelėje
            acDBLine = new Line();
            acDBLine.StartPoint = new Point3d(0, 0, 0);
            acDBLine.EndPoint = new Point3d(10, 0, 0);
            acBlkTblRec.AppendEntity(acDBLine);
            GeoMatBlokoLinijosSavybes(ref acDBLine);
            m_acTrans.AddNewlyCreatedDBObject(acDBLine, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "NAUD_PASKIRTIS", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            // Both attributes of this block pass "-" as the helper's second argument.
            GeoMatBlokoAtributoSavybes(ref acAtDef, "-");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);

            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "NAUDOJIMO_BUDAS", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "-");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);

            // Nustatomas ZemesSklypoKadastroDuomenys Naudmenu_Eksplikacija
            if (acBlkTbl.Has("Zemes_naudmenu_eksplikacija_pildymas"))
            {
                acBlkTblRec = (BlockTableRecord)m_acTrans.GetObject(acBlkTbl["Zemes_naudmenu_eksplikacija_pildymas"], OpenMode.ForWrite);
                acBlkTblRec.Erase();
            }
            // This definition gets thirteen attributes, VISO through NUSAUSINTA, then
            // SKLYPO_PLOTAS, fourteen in all. Each one passes "-" as the helper's second argument.
            acBlkTblRec = new BlockTableRecord();
            acBlkTblRec.Name = "Zemes_naudmenu_eksplikacija_pildymas";
            // Add the new block to the block table
            acBlkTbl.UpgradeOpen();
            acBlkTbl.Add(acBlkTblRec);
            m_acTrans.AddNewlyCreatedDBObject(acBlkTblRec, true);
            // nurodomas pirmasis teksto aprašymas
            acDBText = new DBText();
            acDBText.Position = new Point3d(0, 0, 0);
            acDBText.TextString = "GM_Eksplikacija";
            acBlkTblRec.AppendEntity(acDBText);
            GeoMatBlokoTekstoSavybes(ref acDBText, acTxt_TimesNewRoman);
            m_acTrans.AddNewlyCreatedDBObject(acDBText, true);
            // nurodomi pirminiai duomenys šablonų lentelėje
            acDBLine = new Line();
            acDBLine.StartPoint = new Point3d(0, 0, 0);
            acDBLine.EndPoint = new Point3d(10, 0, 0);
            acBlkTblRec.AppendEntity(acDBLine);
            GeoMatBlokoLinijosSavybes(ref acDBLine);
            m_acTrans.AddNewlyCreatedDBObject(acDBLine, true);
            // Each attribute follows the same four steps: construct it with its tag, AppendEntity,
            // style it through GeoMatBlokoAtributoSavybes, and register it with the transaction.
            // Skipping the append or the registration would leave the object outside the database
            // or outside the transaction.
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "VISO", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "-");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "ARIAMA", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "-");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "SODAI", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "-");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "PIEVOS", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "-");
            // The order of AppendEntity calls fixes the order of the attribute definitions inside
            // the block record.
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "MISKAI", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "-");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "KELIAI", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "-");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "UZSTATYTA", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "-");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "VANDENYS", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "-");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "ZELDINIAI", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "-");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "PELKES", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "-");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "PAZEISTA", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "-");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "NENAUDOJAMA", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "-");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "NUSAUSINTA", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "-");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);

            // nurodomas nauja parametras - sklypo plotas
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "SKLYPO_PLOTAS", "", acTxt_TimesNewRoman);
            // SKLYPO_PLOTAS is appended after the other thirteen. The same tag appears again in
            // DUOMENYS, and each block definition keeps its own separate attribute definitions.
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "-");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);

            // The names ending in 5, 6_P and 6_P1 are only erased. Nothing with those names is
            // rebuilt here.
            if (acBlkTbl.Has("ZemesSklypoKadastroDuomenys5"))
            {
                acBlkTblRec = (BlockTableRecord)m_acTrans.GetObject(acBlkTbl["ZemesSklypoKadastroDuomenys5"], OpenMode.ForWrite);
                acBlkTblRec.Erase();
            }
            if (acBlkTbl.Has("ZemesSklypoKadastroDuomenys6_P"))
            {
                acBlkTblRec = (BlockTableRecord)m_acTrans.GetObject(acBlkTbl["ZemesSklypoKadastroDuomenys6_P"], OpenMode.ForWrite);
                acBlkTblRec.Erase();
            }
            if (acBlkTbl.Has("ZemesSklypoKadastroDuomenys6_P1"))
            {
                acBlkTblRec = (BlockTableRecord)m_acTrans.GetObject(acBlkTbl["ZemesSklypoKadastroDuomenys6_P1"], OpenMode.ForWrite);
                acBlkTblRec.Erase();
            }

            // Both 7_P and 7_P1 are erased, but only 7_P1 is recreated below, so an old 7_P
            // definition is removed from the drawing.
            if (acBlkTbl.Has("ZemesSklypoKadastroDuomenys7_P"))
            {
                acBlkTblRec = (BlockTableRecord)m_acTrans.GetObject(acBlkTbl["ZemesSklypoKadastroDuomenys7_P"], OpenMode.ForWrite);
                acBlkTblRec.Erase();
            }
            if (acBlkTbl.Has("ZemesSklypoKadastroDuomenys7_P1"))
            {
                acBlkTblRec = (BlockTableRecord)m_acTrans.GetObject(acBlkTbl["ZemesSklypoKadastroDuomenys7_P1"], OpenMode.ForWrite);
                acBlkTblRec.Erase();
            }

            // 7_P1 gets the label "GM_Statinys savininko" and the attributes EIL_NR, PAVADINIMAS,
            // NR_PLANE and NR_UNIKALUS, in that order.
            acBlkTblRec = new BlockTableRecord();
            acBlkTblRec.Name = "ZemesSklypoKadastroDuomenys7_P1";
            // Add the new block to the block table
            acBlkTbl.UpgradeOpen();
            acBlkTbl.Add(acBlkTblRec);
            m_acTrans.AddNewlyCreatedDBObject(acBlkTblRec, true);
            // nurodomas pirmasis teksto aprašymas
            acDBText = new DBText();
            acDBText.Position = new Point3d(0, 0, 0);
            acDBText.TextString = "GM_Statinys savininko";
            acBlkTblRec.AppendEntity(acDBText);
            GeoMatBlokoTekstoSavybes(ref acDBText, acTxt_TimesNewRoman);
            m_acTrans.AddNewlyCreatedDBObject(acDBText, true);
            // nurodomi pirminiai duomenys šablonų lentelėje
            acDBLine = new Line();
            acDBLine.StartPoint = new Point3d(0, 0, 0);
            acDBLine.EndPoint = new Point3d(10, 0, 0);
            acBlkTblRec.AppendEntity(acDBLine);
            GeoMatBlokoLinijosSavybes(ref acDBLine);
            m_acTrans.AddNewlyCreatedDBObject(acDBLine, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "EIL_NR", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "-");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "PAVADINIMAS", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "-");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "NR_PLANE", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "-");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "NR_UNIKALUS", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "-");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);

            // ZemesSklypoKadastroDuomenys8_P ATITINKA  ZemesSklypoKadastroDuomenys6 KITI STATINIAI
            if (acBlkTbl.Has("ZemesSklypoKadastroDuomenys8_P"))
            {
                // As with the 7 pair, the _P name is erased and only the _P1 name is rebuilt.
                acBlkTblRec = (BlockTableRecord)m_acTrans.GetObject(acBlkTbl["ZemesSklypoKadastroDuomenys8_P"], OpenMode.ForWrite);
                acBlkTblRec.Erase();
            }
            if (acBlkTbl.Has("ZemesSklypoKadastroDuomenys8_P1"))
            {
                acBlkTblRec = (BlockTableRecord)m_acTrans.GetObject(acBlkTbl["ZemesSklypoKadastroDuomenys8_P1"], OpenMode.ForWrite);
                acBlkTblRec.Erase();
            }

            // 8_P1 carries the same four tags as 7_P1, in the same order, under a different label
            // text.
            acBlkTblRec = new BlockTableRecord();
            acBlkTblRec.Name = "ZemesSklypoKadastroDuomenys8_P1";
            // Add the new block to the block table
            acBlkTbl.UpgradeOpen();
            acBlkTbl.Add(acBlkTblRec);
            m_acTrans.AddNewlyCreatedDBObject(acBlkTblRec, true);
            // nurodomas pirmasis teksto aprašymas
            acDBText = new DBText();
            acDBText.Position = new Point3d(0, 0, 0);
            acDBText.TextString = "GM_Statinys kito savininko";
            acBlkTblRec.AppendEntity(acDBText);
            GeoMatBlokoTekstoSavybes(ref acDBText, acTxt_TimesNewRoman);
            m_acTrans.AddNewlyCreatedDBObject(acDBText, true);
            // nurodomi pirminiai duomenys šablonų lentelėje
            acDBLine = new Line();
            acDBLine.StartPoint = new Point3d(0, 0, 0);
            acDBLine.EndPoint = new Point3d(10, 0, 0);
            acBlkTblRec.AppendEntity(acDBLine);
            GeoMatBlokoLinijosSavybes(ref acDBLine);
            m_acTrans.AddNewlyCreatedDBObject(acDBLine, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "EIL_NR", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "-");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "PAVADINIMAS", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "-");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);
            // In this constructor call the fourth argument, the prompt, is "-".
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "NR_PLANE", "-", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "-");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "NR_UNIKALUS", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "-");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);

            // Nustatomas SERVITUTAI_P
            if (acBlkTbl.Has("SERVITUTAI_P"))
            {
                acBlkTblRec = (BlockTableRecord)m_acTrans.GetObject(acBlkTbl["SERVITUTAI_P"], OpenMode.ForWrite);
                acBlkTblRec.Erase();
            }
            if (acBlkTbl.Has("SERVITUTAI_P1"))
            {
                acBlkTblRec = (BlockTableRecord)m_acTrans.GetObject(acBlkTbl["SERVITUTAI_P1"], OpenMode.ForWrite);
                acBlkTblRec.Erase();
            }
            // SERVITUTAI_P is erased without replacement. SERVITUTAI_P1 is rebuilt with EIL_NR,
            // SERV_KODAS, PAVADINIMAS and PLOTAS.
            acBlkTblRec = new BlockTableRecord();
            acBlkTblRec.Name = "SERVITUTAI_P1";
            // Add the new block to the block table
            acBlkTbl.UpgradeOpen();
            acBlkTbl.Add(acBlkTblRec);
            m_acTrans.AddNewlyCreatedDBObject(acBlkTblRec, true);
            // nurodomas pirmasis teksto aprašymas
            acDBText = new DBText();
            acDBText.Position = new Point3d(0, 0, 0);
            acDBText.TextString = "GM_Servitutas";
            acBlkTblRec.AppendEntity(acDBText);
            GeoMatBlokoTekstoSavybes(ref acDBText, acTxt_TimesNewRoman);
            m_acTrans.AddNewlyCreatedDBObject(acDBText, true);
            // nurodomi pirminiai duomenys šablonų lentelėje
            acDBLine = new Line(); acDBLine.StartPoint = new Point3d(0, 0, 0); acDBLine.EndPoint = new Point3d(10, 0, 0);
            // The line built on the combined statement above has the same 10-unit extent as in the
            // other blocks.
            acBlkTblRec.AppendEntity(acDBLine);
            GeoMatBlokoLinijosSavybes(ref acDBLine);
            m_acTrans.AddNewlyCreatedDBObject(acDBLine, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "EIL_NR", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "-");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "SERV_KODAS", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "-");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "PAVADINIMAS", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "-");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "PLOTAS", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "-");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);

            // Nustatomas GRETIMYBE_1
            if (acBlkTbl.Has("GRETIMYBE_1"))
            {
                acBlkTblRec = (BlockTableRecord)m_acTrans.GetObject(acBlkTbl["GRETIMYBE_1"], OpenMode.ForWrite);
                acBlkTblRec.Erase();
            }
            // GRETIMYBE_1 has three attributes, GRETIMYBE, KADASTRO_NR and PASTABOS, and goes back
            // to an empty string as the helper's second argument.
            acBlkTblRec = new BlockTableRecord();
            acBlkTblRec.Name = "GRETIMYBE_1";
            // Add the new block to the block table
            acBlkTbl.UpgradeOpen();
            acBlkTbl.Add(acBlkTblRec);
            m_acTrans.AddNewlyCreatedDBObject(acBlkTblRec, true);
            // nurodomas pirmasis teksto aprašymas
            acDBText = new DBText();
            acDBText.Position = new Point3d(0, 0, 0);
            acDBText.TextString = "GM_Gretimybė";
            acBlkTblRec.AppendEntity(acDBText);
            GeoMatBlokoTekstoSavybes(ref acDBText, acTxt_TimesNewRoman);
            m_acTrans.AddNewlyCreatedDBObject(acDBText, true);
            // nurodomi pirminiai duomenys šablonų lentelėje
            acDBLine = new Line(); acDBLine.StartPoint = new Point3d(0, 0, 0); acDBLine.EndPoint = new Point3d(10, 0, 0);
            acBlkTblRec.AppendEntity(acDBLine);
            GeoMatBlokoLinijosSavybes(ref acDBLine);
            m_acTrans.AddNewlyCreatedDBObject(acDBLine, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "GRETIMYBE", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "KADASTRO_NR", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "PASTABOS", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);

            // nustatomas DUOMENYS
            if (acBlkTbl.Has("DUOMENYS"))
            {
                acBlkTblRec = (BlockTableRecord)m_acTrans.GetObject(acBlkTbl["DUOMENYS"], OpenMode.ForWrite);
                acBlkTblRec.Erase();
            }
            // DUOMENYS gets thirteen attributes, KADASTRO_NR through PASTABOS, each with an empty
            // string as the helper's second argument.
            acBlkTblRec = new BlockTableRecord();
            acBlkTblRec.Name = "DUOMENYS";
            // Add the new block to the block table
            acBlkTbl.UpgradeOpen();
            acBlkTbl.Add(acBlkTblRec);
            m_acTrans.AddNewlyCreatedDBObject(acBlkTblRec, true);
            // nurodomas pirmasis teksto aprašymas
            acDBText = new DBText();
            acDBText.Position = new Point3d(0, 0, 0);
            acDBText.TextString = "GM_Duomenys";
            acBlkTblRec.AppendEntity(acDBText);
            GeoMatBlokoTekstoSavybes(ref acDBText, acTxt_TimesNewRoman);
            m_acTrans.AddNewlyCreatedDBObject(acDBText, true);
            // nurodomi pirminiai duomenys šablonų lentelėje
            acDBLine = new Line(); acDBLine.StartPoint = new Point3d(0, 0, 0); acDBLine.EndPoint = new Point3d(10, 0, 0);
            acBlkTblRec.AppendEntity(acDBLine);
            GeoMatBlokoLinijosSavybes(ref acDBLine);
            m_acTrans.AddNewlyCreatedDBObject(acDBLine, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "KADASTRO_NR", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "UNIKALUS_NR", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "SKLYPO_PLOTAS", "", acTxt_TimesNewRoman);
            // This SKLYPO_PLOTAS is separate from the attribute of the same tag in
            // Zemes_naudmenu_eksplikacija_pildymas, since each definition owns its attributes.
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "CENTRO_KOORD", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);

            // MASTELIS and the attributes after it continue the same append order, so their
            // position inside DUOMENYS follows the order written here.
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "MASTELIS", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "ADRESO_KODAS", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "DUOMENU_NUST_DATA", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "PLANO_DATA", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "NASUMO_BALAS", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "IMONES_KODAS", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "PAZYMEJIMO_NR", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "LITPOS", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);
            // PASTABOS is the last attribute appended to DUOMENYS, and the same tag also closes
            // GRETIMYBE_1.
            acAtDef = new AttributeDefinition(new Point3d(0, 0, 0), "", "PASTABOS", "", acTxt_TimesNewRoman);
            acBlkTblRec.AppendEntity(acAtDef);
            GeoMatBlokoAtributoSavybes(ref acAtDef, "");
            m_acTrans.AddNewlyCreatedDBObject(acAtDef, true);

            #endregion
        }
    }
}
