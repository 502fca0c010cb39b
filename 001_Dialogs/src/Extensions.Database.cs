/*
 * Static extension methods for the AutoCAD database that work inside a caller's open transaction
 * and never commit or start one themselves. Block helpers insert a block reference into model
 * space, copy the definition's attribute definitions onto it as attribute references, and then
 * fill their text by tag. Other helpers read tag sets and visibility maps from definitions or
 * references, and store or read string lists as Xrecords in the named objects dictionary. The rest
 * ensure that layers, linetypes, a text style and a table style exist, set drawing variables, and
 * resolve model or current space. SetEnvironment chains several of these in a fixed order to
 * prepare drawing defaults from one settings row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using static ZKada.ZKadaDataSet;
using Autodesk.AutoCAD.EditorInput;

namespace ZKada
{
    public static partial class Extensions
    {
        /// <summary>
        /// Walks every entity in the block definition and, for each one whose DXF class is ATTDEF,
        /// creates a matching attribute reference on the given block reference. Every call appends
        /// a fresh set, so calling it twice on the same reference leaves duplicate attributes. The
        /// reference should already be in the database and the transaction, as
        /// InsertBlockReferenceMspace does before calling it.
        /// </summary>
        public static void NewBlockRefAppendAttribFromBlockDef(this BlockReference NewBlockRef, Transaction acTrans, BlockTableRecord BlockDef)
        {
            foreach (ObjectId Id in BlockDef)
            {
                // Filtering on the ObjectId's DXF class name avoids opening entities that are not
                // attribute definitions.
                if (Id.ObjectClass.DxfName == "ATTDEF")
                {
                    AttributeDefinition def = (AttributeDefinition)acTrans.GetObject(Id, OpenMode.ForRead);
                    AttributeReference attribute = new AttributeReference();

                    // Passing the reference's BlockTransform places the attribute at the
                    // insertion's position, scale and rotation instead of at the definition's
                    // origin.
                    attribute.SetAttributeFromBlock(def, NewBlockRef.BlockTransform);

                    NewBlockRef.AttributeCollection.AppendAttribute(attribute);
                    // The new attribute is registered with the transaction so it is committed or
                    // discarded together with the block reference.
                    acTrans.AddNewlyCreatedDBObject(attribute, true);
                }
            } //next Attribute

        }// NewBlockRefAppendAttribFromBlockDef End

        /// <summary>
        /// Collects the tags of all attribute definitions in a block definition. A HashSet keeps
        /// one entry per tag, so two definitions both tagged "NR" give a single "NR".
        /// </summary>
        public static HashSet<string> GetAttributeTags(this BlockTableRecord BlockDef, Transaction acTrans)
        {
            HashSet<string> tags = new HashSet<string>();

            foreach (ObjectId Id in BlockDef)
            {
                if (Id.ObjectClass.DxfName == "ATTDEF")
                {
                    AttributeDefinition def = (AttributeDefinition)acTrans.GetObject(Id, OpenMode.ForRead);
                    tags.Add(def.Tag);
                }
            } //next Attribute

            return tags;

        }


        /// <summary>
        /// Maps each attribute definition tag to true when it is visible, which is the inverse of
        /// the Invisible flag.
        /// </summary>
        public static Dictionary<string, bool> GetBlockAttribDefsVisibility(this BlockTableRecord BlockDef, Transaction acTrans)
        {
            Dictionary<string, bool> tags = new Dictionary<string, bool>();

            foreach (ObjectId Id in BlockDef)
            {
                if (Id.ObjectClass.DxfName == "ATTDEF")
                {
                    AttributeDefinition def = (AttributeDefinition)acTrans.GetObject(Id, OpenMode.ForRead);
                    string tag = def.Tag;
                    // When a tag appears twice, the first definition met wins and later ones are
                    // ignored, so Add never throws on a duplicate key.
                    if (!tags.ContainsKey(tag))
                    {
                        tags.Add(def.Tag, !def.Invisible);
                    }
                }
            } //next Attribute

            return tags;

        }

        /// <summary>
        /// Does the same as GetBlockAttribDefsVisibility for the attribute references already
        /// attached to an inserted block, so the current state of a reference can be compared with
        /// its definition. The first reference wins when a tag repeats.
        /// </summary>
        public static Dictionary<string, bool> GetBlockRefAttribRefsVisibility(this BlockReference BlockRef, Transaction acTrans)
        {
            Dictionary<string, bool> tags = new Dictionary<string, bool>();

            foreach (ObjectId Id in BlockRef.AttributeCollection)
            {
                AttributeReference ar = (AttributeReference)acTrans.GetObject(Id, OpenMode.ForRead);
                string tag = ar.Tag;
                if (!tags.ContainsKey(tag))
                {
                    tags.Add(ar.Tag, !ar.Invisible);
                }
            }

            return tags;
        }


        /// <summary>
        /// Visada pareis sito originalas nelieciant kazkokia mados (Dynamic i.e.) 
        /// </summary>
        public static string OriginName(this BlockReference BlockRef)
        {
            // A plain block reference carries its definition's name directly.
            if (!BlockRef.IsDynamicBlock)
                return BlockRef.Name;

            // A dynamic block reference may point to an anonymous block record, so the name comes
            // from DynamicBlockTableRecord, the definition it was created from.
            return ((BlockTableRecord)BlockRef.DynamicBlockTableRecord.GetObject(OpenMode.ForRead)).Name;
        }

        /// <summary>
        /// Randa objekto altitudes reiksme 
        /// jei nesuveda atributu Altitude arba neiskaito jos reiksmes gaudosi bloko Z reiksme
        /// </summary>

        public static double GetZ(this BlockReference BlockRef, Transaction acTrans)
        {
            // Starts from the insertion point's Z, which is returned when the block has no
            // Altitude attribute or its text does not parse.
            double Z = BlockRef.Position.Z;

            var atref = BlockRef.GetAttributeReference(acTrans, "Altitude", OpenMode.ForRead);

            if (atref != null)
            {
                // ToMyDouble reports through MyGoodDouble whether the text parsed. Only a
                // successful parse overrides Z, so an attribute with the text "12.5" gives 12.5,
                // while empty or non-numeric text keeps Position.Z.
                double alt = ToMyDouble(atref.TextString, out bool MyGoodDouble);
                if (MyGoodDouble)
                {
                    Z = alt;
                }
            }

            return Z;
        }

        /// <summary>
        /// Uzpildo bloko atributus pagal "Key" - kaip nurodyta blokų manifest.json  Tag
        /// 
        /// <paramref name="data"/>. Key gali buti ne visi blokų manifest.json išvardinti Tag
        /// </summary>

        public static void FillAttribRefValues(this BlockReference BlockRef, Transaction acTrans, Dictionary<string, string> data, Dictionary<string, bool> Visibility = null)
        {
            // Each attribute is first opened for read and upgraded only when something differs, so
            // unchanged attributes are never opened for write.
            foreach (ObjectId Id in BlockRef.AttributeCollection)
            {
                AttributeReference ar = (AttributeReference)acTrans.GetObject(Id, OpenMode.ForRead);
                string tag = ar.Tag;
                // Tags missing from data are left untouched. Keys in data that match no attribute
                // are ignored.
                if (data.ContainsKey(tag))
                {
                    bool RefDataNeedUpdate = ar.TextString != data[tag];
                    // Visibility holds true for visible, while Invisible is the opposite, so equal
                    // values mean a mismatch. For example, Visibility "NR" = true with Invisible =
                    // true means the attribute is hidden but should be shown, so an update is
                    // needed.
                    bool VisibilityNeedUpdate = Visibility != null && ar.Invisible == Visibility[tag];

                    if (RefDataNeedUpdate || VisibilityNeedUpdate)
                    {
                        ar.UpgradeOpen();
                        if (RefDataNeedUpdate)
                        {
                            ar.TextString = data[tag];
                        }
                        if (VisibilityNeedUpdate)
                        {
                            // Stores the inverse of the desired visibility back into Invisible.
                            ar.Invisible = !Visibility[tag];
                        }
                    }
                }
            } //next Attribute
        } //FillAttribRefValues End

        /// <summary>
        /// Gives an attribute definition a fixed property set: layer 0 and ByBlock color, linetype
        /// and lineweight so it takes on the inserting reference's properties, plus annotative
        /// scaling, base-left justification and 0.8 width.
        /// </summary>
        public static void SetProperties_SklypDuomTask(this AttributeDefinition attDef, bool matomas = true, double aukstis = 1.0)
        {
            attDef.Layer = "0";
            attDef.ColorIndex = 0;
            attDef.Linetype = "ByBlock";
            attDef.LinetypeScale = 1.0;
            attDef.LineWeight = LineWeight.ByBlock;
            attDef.Annotative = AnnotativeStates.True;

            attDef.Justify = AttachmentPoint.BaseLeft;
            // aukstis is the text height, which defaults to 1.0, and matomas false makes the
            // attribute invisible.
            attDef.Height = aukstis;
            attDef.Rotation = 0;
            attDef.WidthFactor = 0.8;
            attDef.Oblique = 0;

            // Preset attributes take their default value on insertion without prompting, and
            // LockPositionInBlock stops them from being moved apart from the block.
            attDef.Preset = true;
            attDef.Invisible = !matomas;
            attDef.Constant = false;
            attDef.Verifiable = false;
            attDef.LockPositionInBlock = true;

        } //attDef_SetProperties_SklypDuomTask End



        /// <summary>
        /// Insert block reference to Modelspace
        /// </summary>

        public static void InsertBlockReferenceMspace(this Database acCurDb, Transaction acTrans, string blockName, Point3d position, string layer, Dictionary<string, string> attribData, double scale, bool visible)
        {
            // If the block name is not defined in the block table, the method returns without
            // inserting anything or reporting it.
            BlockTable acBlkTbl = (BlockTable)acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead);

            if (acBlkTbl.Has(blockName))
            {
                // Open the Block table record Model space for write
                BlockTableRecord acBlkTblRec = acCurDb.GetModelSpace(acTrans, OpenMode.ForWrite);

                ObjectId blockRefId = acBlkTbl[blockName];

                // The definition is opened so its attribute definitions can be copied onto the new
                // reference.
                BlockTableRecord acBlkBlockDef = (BlockTableRecord)acTrans.GetObject(blockRefId, OpenMode.ForRead);

                // Create an reference to the blockDef
                BlockReference brObj = new BlockReference(position, blockRefId);
                brObj.ScaleFactors = new Scale3d(scale);
                // Database defaults are applied before the explicit layer, color, linetype,
                // transparency and lineweight, so the ByLayer values below override them. Scale
                // factors are not among the defaults.
                brObj.SetDatabaseDefaults(); // Set the block reference to have default properties

                brObj.Layer = layer;

                brObj.Linetype = "ByLayer";
                brObj.ColorIndex = 256; // 0-ByBlock, 256-ByLayer 
                brObj.Transparency = new Transparency(TransparencyMethod.ByLayer);
                brObj.LineWeight = LineWeight.ByLayer;

                brObj.Visible = visible;

                // The reference is appended to model space and registered with the transaction
                // before any attributes are added, because attribute references can only be
                // attached to a reference that is already in the database.
                acBlkTblRec.AppendEntity(brObj);

                acTrans.AddNewlyCreatedDBObject(brObj, true);

                // look into the BlockDef and get the attribute definitions 
                brObj.NewBlockRefAppendAttribFromBlockDef(acTrans, acBlkBlockDef);

                // Called without a visibility map, so only attribute text is set and each
                // attribute keeps the visibility copied from its definition.
                brObj.FillAttribRefValues(acTrans, attribData);

            }

        }// InsertBlockReferenceMspace End


        /// <summary>
        ///  Rašo duomenis i NOD
        /// <param name="data">Duomenų raktai privalo buti  unikalus!</param>
        /// </summary>
        public static void WriteDataToNOD(this Database db, Transaction acTrans, string dicName, List<string> data)
        {

            // Xrecord data is stored under dicName directly in the named objects dictionary, which
            // is opened for write because an entry may be added.
            DBDictionary nod = (DBDictionary)acTrans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite, false);

            Xrecord existingData;

            // Each string becomes one DxfCode.Text value in list order, so ["a", "b"] is stored as
            // two text entries and ReadDataFromNOD returns ["a", "b"].
            TypedValue[] typedValues = new TypedValue[data.Count];

            int i = -1;

            foreach (string str in data)
            {
                i++;
                typedValues.SetValue(new TypedValue((int)DxfCode.Text, str), i);
            }

            // An existing entry has its whole ResultBuffer replaced rather than merged, so values
            // from an earlier longer list do not remain.
            if (nod.Contains(dicName))
            {
                existingData = (Xrecord)acTrans.GetObject(nod.GetAt(dicName), OpenMode.ForWrite, false);
                existingData.Data = new ResultBuffer(typedValues);
            }
            else
            {
                existingData = new Xrecord();
                existingData.Data = new ResultBuffer(typedValues);
                // A new Xrecord must be added to the dictionary and then to the transaction so it
                // is saved with the drawing.
                nod.SetAt(dicName, existingData);
                acTrans.AddNewlyCreatedDBObject(existingData, true);
            }
        }

        /// <summary>
        /// Returns the values stored by WriteDataToNOD in their stored order, converted with
        /// ToString. If the key is absent or the Xrecord holds no data, the result is an empty list
        /// rather than null.
        /// </summary>
        public static List<string> ReadDataFromNOD(this Database db, Transaction acTrans, string dicName)
        {

            List<string> data = new List<string>();

            DBDictionary nod = (DBDictionary)acTrans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite, false);

            if (nod.Contains(dicName))
            {
                Xrecord existingData = (Xrecord)acTrans.GetObject(nod.GetAt(dicName), OpenMode.ForRead, false);
                if (existingData.Data != null)
                {
                    foreach (var entry in existingData.Data.AsArray())
                    {
                        data.Add(entry.Value.ToString());
                    }
                }
            }

            return data;
        }



        /// <summary>
        /// Sets snap through application system variables, not through the Database instance. The
        /// db argument only provides the extension call syntax.
        /// </summary>
        public static void SetSnap(this Database db, double Spacing, bool On)
        {
            int SnapMode = 0; if (On) SnapMode = 1;

            // The snap base is fixed at the origin and the X and Y spacing are set equal. SNAPSTYL
            // 0 selects standard rectangular snap and SNAPTYPE 0 selects grid snap.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("SNAPBASE", new Point2d(0, 0));
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("SNAPMODE", SnapMode);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("SNAPSTYL", 0);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("SNAPTYPE", 0);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("SNAPUNIT", new Point2d(Spacing, Spacing));

        }

        /// <summary>
        /// Ensures that a text style named "Times New Roman" exists, makes it the drawing's current
        /// text style, and returns its id whether it was just created or already existed.
        /// </summary>
        public static ObjectId CreateTextStyle_TimesNewRoman(this Database acCurDb, Transaction acTrans)
        {
            // create standard text style if it doesn't exist allready

            TextStyleTable styleTable = (TextStyleTable)acTrans.GetObject(acCurDb.TextStyleTableId, OpenMode.ForRead);
            ObjectId returnId;
            if (!styleTable.Has("Times New Roman"))
            {

                TextStyleTableRecord styleTableRecord = new TextStyleTableRecord();
                styleTableRecord.Name = "Times New Roman";
                // A TextSize of 0 leaves the height variable, so the height is chosen per text
                // object. XScale 0.8 narrows the glyphs.
                styleTableRecord.TextSize = 0;
                styleTableRecord.XScale = 0.8;

                // The font file is taken from the system Fonts folder and assigned only if it
                // exists. Otherwise the new style keeps its default font file.
                string myFont = Environment.GetFolderPath(Environment.SpecialFolder.Fonts) + @"\times.ttf";
                if (System.IO.File.Exists(myFont))
                {
                    styleTableRecord.FileName = myFont;
                }

                styleTable.UpgradeOpen(); // we are changing table values lets upgrade it to write
                styleTable.Add(styleTableRecord);
                acTrans.AddNewlyCreatedDBObject(styleTableRecord, true);
            }

            // The id is looked up by name after the optional creation, so both paths end at the
            // same record.
            returnId = styleTable["Times New Roman"];
            acCurDb.Textstyle = returnId;

            return returnId;
        }

        /// <summary>
        /// Tikrina ar egzistuoja ir apsibrėžia lentelės stilių, kuris bus naudojamas atspausdinant lentelės informaciją į
        /// ataskaita.pdf, kasdieninį Planą arba kada kitą dokumentą
        /// 
        /// manau čia geriausia laikoma ita lentele
        /// https://www.theswamp.org/index.php?topic=22111.0
        /// </summary>
        /// <param name="db"></param>
        /// <param name="acTrans"></param>
        /// <returns></returns>
        public static ObjectId ITO_SetTableStyle(this Database db, Transaction acTrans)
        {
            // Returns the id of the "ITO_ataskaita" table style, creating it when it is missing.
            // An existing style is returned as it is and not updated to the values below.
            ObjectId ID = ObjectId.Null;
            DBDictionary tableStyles = (DBDictionary)acTrans.GetObject(db.TableStyleDictionaryId, OpenMode.ForWrite);

            string styleName = "ITO_ataskaita";
            double TextSize = 2.0;
            double Margin = 0.6;//paraku cia nuo teksto iki rėmelio atstumas

            // This also makes Times New Roman the current text style as a side effect, whether or
            // not the table style is created.
            ObjectId TextStyleId = db.CreateTextStyle_TimesNewRoman(acTrans);

            if (!tableStyles.Contains(styleName))
            {
                TableStyle tableStyle = new TableStyle();
                // The data, header and title rows receive identical settings: margins of 0.6 on
                // all four sides, string data, middle-center alignment, the Times New Roman style
                // and a text height of 2.0. A change to one row type usually needs the same change
                // to the other two.
                tableStyle.SetMargin(CellMargins.Bottom, Margin, "_DATA");
                tableStyle.SetMargin(CellMargins.Left, Margin, "_DATA");
                tableStyle.SetMargin(CellMargins.Right, Margin, "_DATA");
                tableStyle.SetMargin(CellMargins.Top, Margin, "_DATA");
                tableStyle.SetDataType(DataType.String, UnitType.Distance, RowType.DataRow);
                tableStyle.SetAlignment(CellAlignment.MiddleCenter, (int)RowType.DataRow);
                tableStyle.SetTextStyle(TextStyleId, (int)RowType.DataRow);
                tableStyle.SetTextHeight(TextSize, (int)RowType.DataRow);

                tableStyle.SetMargin(CellMargins.Bottom, Margin, "_HEADER");
                tableStyle.SetMargin(CellMargins.Left, Margin, "_HEADER");
                tableStyle.SetMargin(CellMargins.Right, Margin, "_HEADER");
                tableStyle.SetMargin(CellMargins.Top, Margin, "_HEADER");
                tableStyle.SetDataType(DataType.String, UnitType.Distance, RowType.HeaderRow);
                tableStyle.SetAlignment(CellAlignment.MiddleCenter, (int)RowType.HeaderRow);
                tableStyle.SetTextStyle(TextStyleId, (int)RowType.HeaderRow);
                tableStyle.SetTextHeight(TextSize, (int)RowType.HeaderRow);

                tableStyle.SetMargin(CellMargins.Bottom, Margin, "_TITLE");
                tableStyle.SetMargin(CellMargins.Left, Margin, "_TITLE");
                tableStyle.SetMargin(CellMargins.Right, Margin, "_TITLE");
                tableStyle.SetMargin(CellMargins.Top, Margin, "_TITLE");
                tableStyle.SetDataType(DataType.String, UnitType.Distance, RowType.TitleRow);
                tableStyle.SetAlignment(CellAlignment.MiddleCenter, (int)RowType.TitleRow);
                tableStyle.SetTextStyle(TextStyleId, (int)RowType.TitleRow);
                tableStyle.SetTextHeight(TextSize, (int)RowType.TitleRow);

                // SetAt returns the new object's id, and the style is then registered with the
                // transaction so it is committed.
                ID = tableStyles.SetAt(styleName, tableStyle);
                acTrans.AddNewlyCreatedDBObject(tableStyle, true);
            }
            else
            {
                ID = tableStyles.GetAt(styleName);
            }

            tableStyles.Dispose();

            return ID;
        }

        /// <summary>
        /// Istrina nebenaudojamus sluoksnius 
        /// </summary>

        public static void PurgeUnUsedLayers(this Database db, Transaction acTrans)
        {
            // Clayer is moved to layer 0 first, because the current layer cannot be purged or
            // erased.
            LayerTable lt = (LayerTable)acTrans.GetObject(db.LayerTableId, OpenMode.ForWrite);
            db.Clayer = lt["0"];
            // Every layer id is collected and Purge then removes from the collection any layer
            // still referenced. Only the remaining ids are erased.
            ObjectIdCollection Ids = new ObjectIdCollection();
            foreach (ObjectId Id in lt)
            {
                Ids.Add(Id);
            }

            db.Purge(Ids);

            foreach (ObjectId Id in Ids)
            {
                DBObject lte = acTrans.GetObject(Id, OpenMode.ForWrite);
                lte.Erase();
            }
        }


        /// <summary>
        /// Takes the LineWeight enum, casts it to int and forwards to the overload below, so both
        /// behave the same.
        /// </summary>
        public static void SetLayer(this Database db, Transaction acTrans, string Name, short ColorIndex, string Linetype, LineWeight LineWeight, string Description, bool SetCurrent, bool IsPlottable = true, bool ChangePropsOnExisting = false)
            => SetLayer(db, acTrans, Name, ColorIndex, Linetype, (int)LineWeight, Description, SetCurrent, IsPlottable, ChangePropsOnExisting);

        /// <summary>
        /// Ensures that a layer named Name exists and optionally makes it current. An existing
        /// layer keeps its properties unless ChangePropsOnExisting is true.
        /// </summary>
        public static void SetLayer(this Database db, Transaction acTrans, string Name, short ColorIndex, string Linetype, int LineWeight, string Description, bool SetCurrent, bool IsPlottable = true, bool ChangePropsOnExisting = false)
        {
            LayerTable layerTable = (LayerTable)acTrans.GetObject(db.LayerTableId, OpenMode.ForRead);

            LinetypeTable ltt = (LinetypeTable)acTrans.GetObject(db.LinetypeTableId, OpenMode.ForRead);

            LayerTableRecord layerTableRecord = null;

            if (layerTable.Has(Name))
            {
                layerTableRecord = (LayerTableRecord)acTrans.GetObject(layerTable[Name], OpenMode.ForRead);

                if (ChangePropsOnExisting)
                {
                    layerTableRecord.UpgradeOpen();
                    layerTableRecord.Description = Description;
                    layerTableRecord.Color = Color.FromColorIndex(ColorMethod.ByAci, ColorIndex);
                    layerTableRecord.LineWeight = (Autodesk.AutoCAD.DatabaseServices.LineWeight)LineWeight;
                    layerTableRecord.IsPlottable = IsPlottable;
                    try
                    {
                        // A linetype missing from the table is loaded from zkada.lin. If loading
                        // or lookup throws, the exception is swallowed and the layer keeps its
                        // previous linetype, or the default linetype for a new layer.
                        if (!ltt.Has(Linetype))
                        {
                            db.LoadLineTypeFile(Linetype, "zkada.lin");
                        }
                        layerTableRecord.LinetypeObjectId = ltt[Linetype];
                    }
                    catch { } // fallback - šitoj linii liks senesnė setosna

                }
            }
            else
            {
                // For a new layer, color, lineweight, name, plot flag and linetype are set before
                // the record is added to the table.
                layerTableRecord = new LayerTableRecord();
                layerTableRecord.Color = Color.FromColorIndex(ColorMethod.ByAci, ColorIndex);
                layerTableRecord.LineWeight = (Autodesk.AutoCAD.DatabaseServices.LineWeight)LineWeight;
                layerTableRecord.Name = Name;
                layerTableRecord.IsPlottable = IsPlottable;
                try
                {
                    if (!ltt.Has(Linetype))
                    {
                        db.LoadLineTypeFile(Linetype, "zkada.lin");
                    }
                    layerTableRecord.LinetypeObjectId = ltt[Linetype];
                }
                catch { } // fallback - šitoj linii liks senesnė setosna

                // The layer table was opened for read, so it is upgraded here only when a record
                // is really being added.
                layerTable.UpgradeOpen();// we are adding layer need opened for write
                layerTable.Add(layerTableRecord);
                acTrans.AddNewlyCreatedDBObject(layerTableRecord, true);

                // Description is assigned only after the record has been added to the layer table
                // and the transaction, so it is set on a database-resident record, just as in the
                // existing-layer path.
                layerTableRecord.Description = Description;
            }

            if (SetCurrent)
            {
                //set it to current
                db.Clayer = layerTableRecord.ObjectId;
            }
        }
        /// <summary>
        /// Loads the linetype from zkada3.lin when it is missing and, if SetCurrent is true, makes
        /// it the current entity linetype. Any failure is swallowed, so the previous current
        /// linetype stays in place.
        /// </summary>
        public static void SetLinetype(this Database db, Transaction acTrans, string Linetype, bool SetCurrent)
        {

            LinetypeTable linetypeTable = (LinetypeTable)acTrans.GetObject(db.LinetypeTableId, OpenMode.ForRead);

            try
            {
                if (!linetypeTable.Has(Linetype))
                {
                    db.LoadLineTypeFile(Linetype, "zkada3.lin");
                }

                if (SetCurrent)
                {
                    db.Celtype = linetypeTable[Linetype];
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Prepares drawing defaults from one settings row in a fixed order: snap is turned off,
        /// the text style is ensured and made current, the row's layer is created and made current,
        /// and then the current entity color, linetype, linetype scale, lineweight and transparency
        /// are set.
        /// </summary>
        static public void SetEnvironment(this Database db, Transaction acTrans, ZKadaDataSet.EnvironmentSettings_Row ESrow)
        {
            db.SetSnap(1d, false);
            db.CreateTextStyle_TimesNewRoman(acTrans);

            db.SetLayer(acTrans, ESrow.Layer, ESrow.LayerColor, ESrow.LayerLineType, ESrow.LayerLineweight, "", true);

            db.Cecolor = Color.FromColorIndex(ColorMethod.ByAci, ESrow.EntityColor); // ByBlock, ByLayer ar pagal spalvų indeksą
            db.SetLinetype(acTrans, ESrow.EntityLineType, true);
            // The row's linetype scale is multiplied by MyCommands.gsLTS, so a row value of 1
            // gives an entity scale equal to gsLTS.
            db.Celtscale = ESrow.EntityLineTypeScale * MyCommands.gsLTS;
            db.Celweight = (LineWeight)ESrow.EntityLineweight;
            db.Cetransparency = ESrow.EntityTransparency;
            // Thickness, polyline width and elevation are reset to zero so new objects are flat,
            // zero-width and at Z 0.
            db.Thickness = 0d;
            db.Plinewid = 0d;
            db.Elevation = 0d;


            // Hatch defaults are set only for hatch rows: a solid pattern at angle 0, associative,
            // one hatch per boundary, and a scale of the drawing's Ltscale times gsLTS.
            if (ESrow.IsHatch)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("HPNAME", "SOLID");
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("HPANG", 0);
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("HPASSOC", 1);

                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("HPSCALE", db.Ltscale * MyCommands.gsLTS);
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("HPSEPARATE", 1);
                // Setting "." makes hatch transparency follow the current setting, as HPCOLOR does
                // below.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("HPTRANSPARENCY", ".");

                string check = (string)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("ACADVER");

                // HPCOLOR is skipped when ACADVER reports either of these two specific version
                // strings, and is set for every other value.
                if (check != "20.1 BricsCAD" && check != "21.0 BricsCAD")
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("HPCOLOR", ".");
                }

            }
        }

        /// <summary>
        /// Returns the current space block record, except on a layout whose active viewport is a
        /// model-space viewport rather than the paper-space viewport itself. In that case model
        /// space is returned, opened for write regardless of mode.
        /// </summary>
        public static BlockTableRecord GetCurrentSpace(this Database db, Transaction acTrans, OpenMode mode)
        {
            BlockTable acBlkTbl = (BlockTable)acTrans.GetObject(db.BlockTableId, OpenMode.ForRead); //selects current table
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            BlockTableRecord recordToWrite = (BlockTableRecord)acTrans.GetObject(db.CurrentSpaceId, mode);

            // TileMode false means a layout tab is active. When the editor's current viewport
            // differs from the paper-space viewport, the user is working inside a floating
            // viewport, so new entities belong in model space.
            if (!db.TileMode && db.PaperSpaceVportId != ObjectId.Null && ed.CurrentViewportObjectId != db.PaperSpaceVportId)
            {
                recordToWrite = (BlockTableRecord)acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
            }

            return recordToWrite;
        }

        /// <summary>
        /// Opens model space for read. Use the overload with a mode when adding entities.
        /// </summary>
        public static BlockTableRecord GetModelSpace(this Database db, Transaction acTrans) => GetModelSpace(db, acTrans, OpenMode.ForRead);

        public static BlockTableRecord GetModelSpace(this Database db, Transaction acTrans, OpenMode mode)
        {
            BlockTable acBlkTbl = (BlockTable)acTrans.GetObject(db.BlockTableId, OpenMode.ForRead); //selects current table

            return (BlockTableRecord)acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], mode);
        }

    }
}
