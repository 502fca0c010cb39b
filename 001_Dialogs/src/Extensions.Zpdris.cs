/*
 * Stores and reads data in an AutoCAD drawing through dictionaries and Xrecords opened in the
 * caller's Transaction. Drawing-wide data hangs off the named objects dictionary: a projection
 * record, and a chain of dataset, feature class and attribute dictionaries, each level created on
 * ForWrite and returned as null otherwise. Per-entity data lives in extension dictionaries, where
 * a ZANR_UID text links an entity to its label, and WriteZpdrisEntityData writes attributes and
 * then finds or creates that label. Reflection helpers move values between string lists and
 * properties through an index-to-name map, and row readers load Xrecords keyed by a name plus a
 * numeric suffix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Reflection;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace ZKada
{
    public static partial class Extensions
    {
        /// <summary>
        /// Gets or creates the Xrecord named by PRJ_RecordName in the named objects dictionary and
        /// replaces its data with one text value holding a WKT projected coordinate system string.
        /// Any earlier content is overwritten, and the change lasts only if the caller's
        /// transaction is committed.
        /// </summary>
        public static void SetCoordinateSystemLKS94(this Database db, Transaction t)
        {
            // Opened ForWrite because a missing record has to be added to it.
            DBDictionary nod = (DBDictionary)t.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite);
            Xrecord xrec;
            try
            {
                // GetAt throws when the key is absent, so the catch block is the create path.
                xrec = (Xrecord)t.GetObject(nod.GetAt(PRJ_RecordName), OpenMode.ForWrite);
            }
            catch
            {
                xrec = new Xrecord();
                nod.SetAt(PRJ_RecordName, xrec);
                t.AddNewlyCreatedDBObject(xrec, true);
                xrec = (Xrecord)t.GetObject(nod.GetAt(PRJ_RecordName), OpenMode.ForWrite);
            }
            xrec.Data = new ResultBuffer(new TypedValue[] { new TypedValue(((int)DxfCode.Text), "PROJCS[\"LKS_1994_Lithuania_TM\",GEOGCS[\"GCS_LKS_1994\",DATUM[\"D_Lithuania_1994\",SPHEROID[\"GRS_1980\",6378137.0,298.257222101]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]],PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"False_Easting\",500000.0],PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\",24.0],PARAMETER[\"Scale_Factor\",0.9998],PARAMETER[\"Latitude_Of_Origin\",0.0],UNIT[\"Meter\",1.0]]") });
        }

        /// <summary>
        /// Returns the dictionary stored under FC_DictName in the named objects dictionary, opened
        /// in the given mode. With ForWrite a missing entry is created and registered with the
        /// transaction; with any other mode a missing entry yields null. The named objects
        /// dictionary is opened in the same mode, which is what lets SetAt succeed on the create
        /// path.
        /// </summary>
        public static DBDictionary OpenFeatureDatasetDictionary(this Database db, Transaction t, OpenMode mode)
        {
            DBDictionary nod = (DBDictionary)t.GetObject(db.NamedObjectsDictionaryId, mode);
            DBDictionary fcDic;
            try
            {
                fcDic = (DBDictionary)t.GetObject(nod.GetAt(FC_DictName), mode);
                return fcDic;
            }
            catch
            {
                if (mode != OpenMode.ForWrite)
                {
                    return null;
                }
                else
                {
                    fcDic = new DBDictionary();
                    nod.SetAt(FC_DictName, fcDic);
                    t.AddNewlyCreatedDBObject(fcDic, true);
                    fcDic = (DBDictionary)t.GetObject(nod.GetAt(FC_DictName), mode);
                    return fcDic;
                }
            }
        }

        /// <summary>
        /// Second level: one dictionary per feature class name inside the dataset dictionary. In a
        /// read mode a missing dataset leaves datasetDic null, GetAt then throws inside the try and
        /// the catch returns null, so a gap at either level reads as null. In ForWrite both levels
        /// are created as needed.
        /// </summary>
        public static DBDictionary OpenFeatureClassDictionary(this Database db, string name, Transaction t, OpenMode mode)
        {
            DBDictionary datasetDic = OpenFeatureDatasetDictionary(db, t, mode);

            try
            {
                return (DBDictionary)t.GetObject(datasetDic.GetAt(name), mode);
            }
            catch
            {
                if (mode == OpenMode.ForWrite)
                {
                    DBDictionary dic = new DBDictionary();
                    datasetDic.SetAt(name, dic);
                    t.AddNewlyCreatedDBObject(dic, true);
                    dic = (DBDictionary)t.GetObject(datasetDic.GetAt(name), mode);
                    return dic;
                }
                return null;
            }
        }

        /// <summary>
        /// Third level: the FC_Attr dictionary inside a feature class dictionary, under the same
        /// create-or-null rule. Example: ForRead on a drawing that has the dataset and a class
        /// "Roads" but no FC_Attr entry returns null, while ForWrite adds the entry and returns it.
        /// </summary>
        public static DBDictionary OpenFeatureClassAttributeDictionary(this Database db, string name, Transaction t, OpenMode mode)
        {
            DBDictionary classDic = OpenFeatureClassDictionary(db, name, t, mode);

            try
            {
                return (DBDictionary)t.GetObject(classDic.GetAt(FC_Attr), mode);
            }
            catch
            {
                if (mode == OpenMode.ForWrite)
                {
                    DBDictionary dic = new DBDictionary();
                    classDic.SetAt(FC_Attr, dic);
                    t.AddNewlyCreatedDBObject(dic, true);
                    dic = (DBDictionary)t.GetObject(classDic.GetAt(FC_Attr), mode);
                    return dic;
                }
                return null;
            }
        }

        /// <summary>
        /// Entity-level counterpart that holds attribute Xrecords under FC_Attr in the entity's
        /// extension dictionary. The extension dictionary is created whenever it is missing, even
        /// for ForRead, so the entity is upgraded to write and the drawing changes. Only the inner
        /// FC_Attr dictionary follows the create-or-null rule.
        /// </summary>
        public static DBDictionary OpenEntityAttributeDictionary(this Entity ent, Transaction t, OpenMode mode)
        {
            if (ent.ExtensionDictionary.IsNull)
            {
                ent.UpgradeOpen();
                ent.CreateExtensionDictionary();
            }
            // Opened ForWrite whatever the mode, so a missing FC_Attr entry can be added to it.
            DBDictionary extDic = (DBDictionary)t.GetObject(ent.ExtensionDictionary, OpenMode.ForWrite);
            try
            {
                return (DBDictionary)t.GetObject(extDic.GetAt(FC_Attr), mode);
            }
            catch
            {
                if (mode == OpenMode.ForWrite)
                {
                    DBDictionary dic = new DBDictionary();
                    extDic.SetAt(FC_Attr, dic);
                    t.AddNewlyCreatedDBObject(dic, true);
                    dic = (DBDictionary)t.GetObject(extDic.GetAt(FC_Attr), mode);
                    return dic;
                }
                return null;
            }
        }

        /// <summary>
        /// Takes the value list stored under "dravirio_zpdrisprojtipas" through ReadDataFromNOD and
        /// returns its first item as an integer. An empty list or a non-numeric first item gives 0.
        /// </summary>
        public static int GetZpdrisProjektoTipas(this Database db, Transaction t)
        {
            int projektoTipas = 0;
            List<string> tipas = ReadDataFromNOD(db, t, "dravirio_zpdrisprojtipas");
            if (tipas.Count > 0 && IsNumeric(tipas[0]))
            {
                bool arOk;
                projektoTipas = ToMyInteger(tipas[0], out arOk);
            }
            return projektoTipas;
        }

        /// <summary>
        /// Reads the UID from the ZANR_UID Xrecord placed directly in the extension dictionary, not
        /// in the FC_Attr subdictionary. Returns an empty string when there is no extension
        /// dictionary, no such entry or no data. The first value is cast to string, so the record
        /// must hold text first.
        /// </summary>
        public static string Read_ZANR_UID(this Entity ent, Transaction acTrans)
        {
            string uid = "";
            if (!ent.ExtensionDictionary.IsNull)
            {
                DBDictionary attData = (DBDictionary)acTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForRead);
                if (attData.Contains("ZANR_UID"))
                {
                    Xrecord uidRec = (Xrecord)acTrans.GetObject(attData.GetAt("ZANR_UID"), OpenMode.ForRead);
                    if(uidRec.Data != null)
                    {
                        uid = (string)uidRec.Data.AsArray()[0].Value;
                    }
                }
            }
            return uid;
        }

        /// <summary>
        /// An empty UID removes an existing ZANR_UID entry instead of writing one; a non-empty UID
        /// overwrites the existing record or adds a new one. The entity must already be in a
        /// database, since only a database-resident object can get an extension dictionary.
        /// </summary>
        public static void Save_ZANR_UID(this Entity ent, Transaction acTrans, string UID)
        {
            if(UID.Length > 0)
            {
                // The write state on entry decides the downgrade before the dictionary edits and
                // the upgrade after them.
                bool wasWriteEnabled = ent.IsWriteEnabled;

                if (ent.ExtensionDictionary.IsNull)
                {
                    ent.UpgradeOpen();
                    ent.CreateExtensionDictionary();
                }

                if (wasWriteEnabled)
                {
                    ent.DowngradeOpen();
                }

                // The extension dictionary is a separate object, so it is opened ForWrite through
                // the transaction whatever the entity's own open mode.
                DBDictionary attData = (DBDictionary)acTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForWrite);
                if (attData.Contains("ZANR_UID"))
                {
                    Xrecord uidRec = (Xrecord)acTrans.GetObject(attData.GetAt("ZANR_UID"), OpenMode.ForWrite);
                    uidRec.Data = new ResultBuffer(new TypedValue[] { new TypedValue(((int)DxfCode.Text), UID) });
                }
                else
                {
                    Xrecord uidRec = new Xrecord();
                    uidRec.Data = new ResultBuffer(new TypedValue[] { new TypedValue(((int)DxfCode.Text), UID) });
                    attData.SetAt("ZANR_UID", uidRec);
                    acTrans.AddNewlyCreatedDBObject(uidRec, true);
                }

                if (wasWriteEnabled)
                {
                    ent.UpgradeOpen();
                }
            }
            else if (!ent.ExtensionDictionary.IsNull)
            {
                // Clearing path: the dictionary is opened for read and upgraded only when there is
                // an entry to remove, so an entity without a UID is left unchanged.
                DBDictionary attData = (DBDictionary)acTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForRead);
                if (attData.Contains("ZANR_UID"))
                {
                    attData.UpgradeOpen();
                    attData.Remove("ZANR_UID");
                }
            }
        }

        /// <summary>
        /// Finds the entity a label text belongs to: it selects every non-Text entity on the text's
        /// layer and returns the first whose ZANR_UID equals the text's UID. Returns null when the
        /// text has no UID, the selection fails or nothing matches. The nested AND/NOT operators
        /// exclude only the DXF type "Text", so MText and other types on the layer are still
        /// scanned.
        /// </summary>
        public static Entity Gaut_ZEO(this DBText txt, Transaction t, Editor ed)
        {
            Entity ent = null;
            string uid = Read_ZANR_UID(txt, t);
            if(uid.Length > 0)
            {
                TypedValue[] filList = new TypedValue[6];
                filList.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                filList.SetValue(new TypedValue((int)DxfCode.LayerName, txt.Layer), 1);
                filList.SetValue(new TypedValue((int)DxfCode.Operator, "<NOT"), 2);
                filList.SetValue(new TypedValue((int)DxfCode.Start, "Text"), 3);
                filList.SetValue(new TypedValue((int)DxfCode.Operator, "NOT>"), 4);
                filList.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 5);
                SelectionFilter filter = new SelectionFilter(filList);
                PromptSelectionResult pr = ed.SelectAll(filter);
                if (pr.Status == PromptStatus.OK)
                {
                    foreach (SelectedObject so in pr.Value)
                    {
                        Entity curEnt = (Entity)t.GetObject(so.ObjectId, OpenMode.ForRead, false);
                        // The first match wins; if several entities share the UID, only one is
                        // returned.
                        if(Read_ZANR_UID(curEnt, t) == uid)
                        {
                            ent = curEnt;
                            break;
                        }
                    }
                }
            }
            return ent;
        }

        /// <summary>
        /// Argument-order overload for calling on a Database; it forwards unchanged to the Entity
        /// version.
        /// </summary>
        public static void WriteZpdrisEntityData(this Database db, Entity ent, Transaction t, Editor ed, Dictionary<string, string> data, HashSet<ZKadaDataSet.ZpdrisAtributiniaiLaukai_Row> ZPDRIS_EO_AtributiniaiLaukai, string ZPDRIS_EO_AnotacijosLaukas)
            => ent.WriteZpdrisEntityData(db, t, ed, data, ZPDRIS_EO_AtributiniaiLaukai, ZPDRIS_EO_AnotacijosLaukas);

        /// <summary>
        /// Writes attribute values for one entity and keeps its label text in step. For each
        /// attribute row, a key present in data is written as an Xrecord whose single value uses
        /// the row's Tipo_ID as its DXF type code. A key missing from data is deleted, and keys not
        /// in the row set are left alone. A non-empty annotation value gives the entity a UID and
        /// relabels or creates the matching ZPDRIS_NR text.
        /// </summary>
        public static void WriteZpdrisEntityData(this Entity ent, Database db, Transaction t, Editor ed, Dictionary<string, string> data, HashSet<ZKadaDataSet.ZpdrisAtributiniaiLaukai_Row> ZPDRIS_EO_AtributiniaiLaukai, string ZPDRIS_EO_AnotacijosLaukas)
        {
            DBDictionary attData = ent.OpenEntityAttributeDictionary(t, OpenMode.ForWrite);

            string anotacija = "";
            foreach (ZKadaDataSet.ZpdrisAtributiniaiLaukai_Row r in ZPDRIS_EO_AtributiniaiLaukai)
            {
                string key = r.Pavadinimas;
                if (data.ContainsKey(key))
                {
                    string value = data[key];
                    // Only a non-empty value sets anotacija, so an empty annotation skips the
                    // label step below while still being stored as an attribute.
                    if(key == ZPDRIS_EO_AnotacijosLaukas && value.Length > 0)
                    {
                        anotacija = value;
                    }
                    Xrecord val;
                    try
                    {
                        // GetAt throws for a missing key and sends control to the create path in
                        // the catch.
                        val = (Xrecord)t.GetObject(attData.GetAt(key), OpenMode.ForWrite);
                        val.Data = new ResultBuffer(new TypedValue[] { new TypedValue(r.Tipo_ID, value) });
                    }
                    catch
                    {
                        val = new Xrecord();
                        val.Data = new ResultBuffer(new TypedValue[] { new TypedValue(r.Tipo_ID, value) });
                        attData.SetAt(key, val);
                        t.AddNewlyCreatedDBObject(val, true);
                    }
                }
                else if (attData.Contains(key))
                {
                    // Deleting keys absent from data keeps the stored attributes in line with the
                    // given set rather than leaving old values behind.
                    attData.Remove(key);
                }
            }

            if(anotacija.Length > 0)
            {
                // Reuses the entity's UID when it has one, so existing labels stay linked;
                // otherwise a GUID in "N" format (32 hex digits, no hyphens) is created and saved.
                string uid = Read_ZANR_UID(ent, t);
                if(uid.Length == 0)
                {
                    uid = Guid.NewGuid().ToString("N");
                    ent.Save_ZANR_UID(t, uid);
                }

                bool arRastas = false;
                string txtLayer = ent.Layer;

                // Filter: entities on the entity's layer, of DXF type Text, with text style
                // ZPDRIS_NR.
                TypedValue[] filList = new TypedValue[5];
                filList.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                filList.SetValue(new TypedValue((int)DxfCode.LayerName, txtLayer), 1);
                filList.SetValue(new TypedValue((int)DxfCode.Start, "Text"), 2);
                filList.SetValue(new TypedValue((int)DxfCode.TextStyleName, "ZPDRIS_NR"), 3);
                filList.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 4);
                SelectionFilter filter = new SelectionFilter(filList);
                PromptSelectionResult pr = ed.SelectAll(filter);
                if (pr.Status == PromptStatus.OK)
                {
                    // There is no break, so every matching text gets the new string, duplicate
                    // labels sharing the UID included.
                    foreach (SelectedObject so in pr.Value)
                    {
                        DBText curTxt = (DBText)t.GetObject(so.ObjectId, OpenMode.ForRead);
                        string curUID = Read_ZANR_UID(curTxt, t);
                        if(curUID.Length > 0 && curUID == uid)
                        {
                            curTxt.UpgradeOpen();
                            curTxt.TextString = anotacija;
                            arRastas = true;
                        }
                    }
                }

                if (!arRastas)
                {
                    // The new label goes into the space returned by GetCurrentSpace, opened for
                    // write.
                    BlockTableRecord modelSpace = db.GetCurrentSpace(t, OpenMode.ForWrite);
                    TextStyleTable tst = (TextStyleTable)t.GetObject(db.TextStyleTableId, OpenMode.ForRead);
                    // The ZPDRIS_NR style is created once per drawing. A text size of 0 leaves the
                    // height to each text, and times.ttf from the Windows fonts folder is set only
                    // if that file exists.
                    if (!tst.Has("ZPDRIS_NR"))
                    {
                        TextStyleTableRecord newtsr = new TextStyleTableRecord();
                        newtsr.Name = "ZPDRIS_NR";
                        newtsr.TextSize = 0.0;
                        string times_path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Fonts) + "\\times.ttf";
                        if (File.Exists(times_path))
                        {
                            newtsr.FileName = times_path;
                        }
                        tst.UpgradeOpen();
                        tst.Add(newtsr);
                        t.AddNewlyCreatedDBObject(newtsr, true);
                    }

                    DBText txt = new DBText();
                    txt.SetDatabaseDefaults();
                    // Example: extents from (0,0,0) to (10,4,0) give vec (-10,-4,0)/2 = (-5,-2,0),
                    // so the label's insertion point is (5,2,0), the center of the entity's
                    // bounding box.
                    Extents3d ext = ent.GeometricExtents;
                    Vector3d vec = ext.MaxPoint.GetVectorTo(ext.MinPoint);
                    vec = vec.DivideBy(2);
                    Point3d p1 = ext.MaxPoint.Add(vec);
                    txt.Position = p1;
                    txt.TextString = anotacija;
                    modelSpace.AppendEntity(txt);

                    // Height scales with the drawing's LTSCALE and MyCommands.gsLTS; for example,
                    // Ltscale 1 and gsLTS 0.5 give 1 × 0.5 × 4 = 2 drawing units.
                    txt.Height = (db.Ltscale * MyCommands.gsLTS) * 4;
                    txt.Layer = txtLayer;
                    txt.Linetype = "ByLayer";
                    txt.ColorIndex = ent.ColorIndex;
                    txt.LineWeight = LineWeight.ByLayer;
                    txt.Rotation = 0.0;
                    // BaseLeft justification anchors the text at Position, so the center point set
                    // above stays the insertion point.
                    txt.Justify = AttachmentPoint.BaseLeft;
                    txt.TextStyleId = tst["ZPDRIS_NR"];
                    t.AddNewlyCreatedDBObject(txt, true);

                    // Saved after AddNewlyCreatedDBObject, because the text must be in the
                    // database before it can get an extension dictionary. This shared UID is what
                    // Gaut_ZEO and the search above match on.
                    txt.Save_ZANR_UID(t, uid);
                }
            }
        }

        /// <summary>
        /// One overload ignores self and fills myObject by myType; the other fills self by its own
        /// runtime type.
        /// </summary>
        public static void FillPublicPropreties(this object self, Type myType, object myObject, Dictionary<int, string> dataMapping, List<string> dataList) => myType.FillPublicPropreties(myObject, dataMapping, dataList);

        public static void FillPublicPropreties(this object self, Dictionary<int, string> dataMapping, List<string> dataList) => self.GetType().FillPublicPropreties(self, dataMapping, dataList);

        /// <summary>
        /// Copies strings from dataList into properties of myObject: index i goes to the public
        /// property named dataMapping[i]. Unmapped indexes and names with no property are skipped.
        /// int and double targets are converted with ToMyInteger or ToMyDouble, and bool with
        /// bool.TryParse, falling back to 0 or false on failure; other properties receive the raw
        /// string. Example: mapping {0:"Name",2:"Active"} with ["A","x","True"] sets Name to "A"
        /// and Active to true, and ignores "x".
        /// </summary>
        public static void FillPublicPropreties(this Type myType, object myObject, Dictionary<int, string> dataMapping, List<string> dataList)
        {
            for (int i = 0; i < dataList.Count; i++)
            {
                if (dataMapping.ContainsKey(i))
                {
                    PropertyInfo prop = myType.GetProperty(dataMapping[i]);
                    if (prop != null)
                    {
                        if (prop.PropertyType == typeof(int))
                        {
                            bool arOk;
                            int value = ToMyInteger(dataList[i], out arOk);
                            if (arOk)
                            {
                                prop.SetValue(myObject, value, null);
                            }
                            else
                            {
                                prop.SetValue(myObject, 0, null);
                            }
                        }
                        else if (prop.PropertyType == typeof(double))
                        {
                            bool arOk;
                            double value = ToMyDouble(dataList[i], out arOk);
                            if (arOk)
                            {
                                prop.SetValue(myObject, value, null);
                            }
                            else
                            {
                                prop.SetValue(myObject, 0, null);
                            }
                        }
                        else if (prop.PropertyType == typeof(bool))
                        {
                            bool value;
                            if (bool.TryParse(dataList[i], out value))
                            {
                                prop.SetValue(myObject, value, null);
                            }
                            else
                            {
                                prop.SetValue(myObject, false, null);
                            }
                        }
                        else
                        {
                            prop.SetValue(myObject, dataList[i], null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same pair of forwarding overloads as for FillPublicPropreties.
        /// </summary>
        public static void InitializePublicPropreties(this object self, Type myType, object myObject, Dictionary<int, string> dataMapping) => myType.InitializePublicPropreties(myObject, dataMapping);

        public static void InitializePublicPropreties(this object self, Dictionary<int, string> dataMapping) => self.GetType().InitializePublicPropreties(self, dataMapping);

        /// <summary>
        /// Resets every mapped property: int and double properties are passed 0, bool ones false,
        /// and the rest an empty string. Names with no matching public property are skipped.
        /// </summary>
        public static void InitializePublicPropreties(this Type myType, object myObject, Dictionary<int, string> dataMapping)
        {
            foreach (string key in dataMapping.Values)
            {
                PropertyInfo prop = myType.GetProperty(key);
                if (prop != null)
                {
                    if (prop.PropertyType == typeof(int) || prop.PropertyType == typeof(double))
                    {
                        prop.SetValue(myObject, 0, null);
                    }
                    else if (prop.PropertyType == typeof(bool))
                    {
                        prop.SetValue(myObject, false, null);
                    }
                    else
                    {
                        prop.SetValue(myObject, "", null);
                    }
                }
            }
        }

        /// <summary>
        /// Forwarding overloads, matching those of the two methods above.
        /// </summary>
        public static List<string> GetPublicPropertiesValuesList(this object self, Type myType, object myObject, Dictionary<int, string> dataMapping) => myType.GetPublicPropertiesValuesList(myObject, dataMapping);

        public static List<string> GetPublicPropertiesValuesList(this object self, Dictionary<int, string> dataMapping) => self.GetType().GetPublicPropertiesValuesList(self, dataMapping);

        /// <summary>
        /// Reverse of FillPublicPropreties: returns one string per index from 0 up to the largest
        /// mapped index, holding each mapped property's ToString() value, with "" for unmapped
        /// indexes, missing properties and null values. Example: mapping {0:"Name",2:"Active"}
        /// gives three items such as ["A","","True"]. dataMapping needs at least one key, since Max
        /// on an empty sequence throws.
        /// </summary>
        public static List<string> GetPublicPropertiesValuesList(this Type myType, object myObject, Dictionary<int, string> dataMapping)
        {
            List<string> list = new List<string>();
            int maxIndex = dataMapping.Keys.Max();
            for (int i = 0; i <= maxIndex; i++)
            {
                if (dataMapping.ContainsKey(i))
                {
                    PropertyInfo prop = myType.GetProperty(dataMapping[i]);
                    if (prop != null)
                    {
                        if (prop.GetValue(myObject, null) != null)
                        {
                            list.Add(prop.GetValue(myObject, null).ToString());
                        }
                        else
                        {
                            list.Add("");
                        }
                    }
                    else
                    {
                        list.Add("");
                    }
                }
                else
                {
                    list.Add("");
                }
            }
            return list;
        }

        /// <summary>
        /// Splits a key into a trailing number and the text before it, growing the suffix one
        /// character at a time while IsNumeric accepts it. Example: for "Row12", "2" and "12" are
        /// accepted and "w12" is rejected, giving (12, "Row"). A key with no numeric suffix returns
        /// (-1, whole key), an all-digit key such as "12" returns (12, ""), and an empty string
        /// returns (-1, "").
        /// </summary>
        public static KeyValuePair<int, string> SplitToKeyValuePair(this string txt)
        {
            int n = 0;
            int len = txt.Length - 1;
            int ind = -1;
            while (n <= len && IsNumeric(txt.Substring(len - n)))
            {
                bool arOk;
                ind = ToMyInteger(txt.Substring(len - n), out arOk);
                n++;
            }
            return new KeyValuePair<int, string>(ind, txt.Substring(0, len - n + 1));
        }

        /// <summary>
        /// Returns each value of the Xrecord's data as a string, in stored order, whatever its type
        /// code.
        /// </summary>
        public static List<string> ReadXrecordDataValues(this Xrecord Xrec)
        {
            List<string> values = new List<string>();
            ResultBufferEnumerator rbe = Xrec.Data.GetEnumerator();
            while (rbe.MoveNext())
            {
                TypedValue tv = rbe.Current;
                values.Add(tv.Value.ToString());
            }
            return values;
        }

        /// <summary>
        /// Collects the numeric suffixes of the extension dictionary keys whose text part equals
        /// DataName; for example, keys "Row1", "Row3" and "Other2" with DataName "Row" give {1,3}.
        /// </summary>
        public static HashSet<int> GetXrecordDataIndexes(this DBDictionary extDic, string DataName)
        {
            HashSet<int> indexes = new HashSet<int>();
            foreach (DBDictionaryEntry entry in extDic)
            {
                KeyValuePair<int, string> kvp = entry.Key.SplitToKeyValuePair();
                if (kvp.Key != -1 && kvp.Value == DataName)
                {
                    indexes.Add(kvp.Key);
                }
            }
            return indexes;
        }

        /// <summary>
        /// Reads indexed rows that an entity keeps in its extension dictionary as Xrecords named
        /// DataName plus an index, and returns a map from index to the list of value strings. An
        /// entity with no extension dictionary or no such keys gives an empty dictionary. Rows are
        /// added in HashSet order, so callers should look rows up by index rather than rely on
        /// order.
        /// </summary>
        public static Dictionary<int, List<string>> ReadXrecordDataRows(this ObjectId objectID, string DataName, Transaction acTrans)
        {
            Dictionary<int, List<string>> list = new Dictionary<int, List<string>>();
            Entity ent = (Entity)acTrans.GetObject(objectID, OpenMode.ForRead);
            if (ent != null)
            {
                if (!ent.ExtensionDictionary.IsNull)
                {
                    DBDictionary extDic = (DBDictionary)acTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForRead);
                    HashSet<int> indexes = extDic.GetXrecordDataIndexes(DataName);
                    if (indexes.Count > 0)
                    {
                        foreach (int i in indexes)
                        {
                            Xrecord Xrec = (Xrecord)acTrans.GetObject(extDic.GetAt(DataName + i.ToString()), OpenMode.ForRead);
                            list.Add(i, Xrec.ReadXrecordDataValues());
                        }
                    }
                }
            }
            return list;
        }
    }
}
