#region Namespace Directives

using System;
using System.IO;
using System.Collections.Generic;

using acApp = Autodesk.AutoCAD.ApplicationServices.Application;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.GraphicsInterface;

using Autodesk.AutoCAD.Windows;

#endregion


namespace ZKada
{
    public static partial class Extensions
    {
        /// <summary>
        /// Write einer einzelnen Zeile von Datenwerten an einem Objekt in die Xrecord-Datenbank. Löscht in der Xrecord-Datenbank die entsprechende Zeile wenn die übergebene Werte-Liste der Zeile leer ist.
        /// </summary>
        /// <param name="objectID">ObjectId des Objektes, an das gespeichert werden soll.</param>
        /// <param name="DataName">Name des Datensatzes.</param>
        /// <param name="rowIndex">Gewünschter Index der abzulegenden Datenzeile (0-basierend). Der volle Schlüssel ist DataName + rowIndex.</param>
        /// <param name="data">Liste von Datenwerten, welche in der Zeile abgelegt werden.</param>
        /// <param name="acTrans">Aktuelle Transaktion, in der geschrieben wird.</param>
        public static void WriteXrecordDataRow(this ObjectId objectID, string DataName, int rowIndex, List<string> data, Transaction acTrans)
        {

            // Opened for read, and upgraded only when an extension dictionary has to be created.
            Entity ent = (Entity)acTrans.GetObject(objectID, OpenMode.ForRead);
            // The key is DataName plus the decimal index. For example, "ROW" and 3 give "ROW3".
            string key = DataName + rowIndex.ToString();

            /// Datenliste hat mindestens einen Eintrag, somit Speicherung an Objekt.
            /// 
            if (data.Count > 0)
            {

                // Each value becomes one DxfCode.Text entry, in list order.
                var rb = new TypedValue[data.Count];
                int indx = -1;
                foreach (string item in data)
                {
                    indx++;
                    rb.SetValue(new TypedValue((int)DxfCode.Text, item),indx);
                };


                if (ent.ExtensionDictionary.IsNull is true)
                {
                    ent.UpgradeOpen();
                    ent.CreateExtensionDictionary();
                };

                // An existing Xrecord under the key has its whole Data replaced, not merged.
                DBDictionary dict = (DBDictionary)acTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForWrite,false);
                if (dict.Contains(key))
                {

                    ((Xrecord)acTrans.GetObject(dict.GetAt(key), OpenMode.ForWrite)).Data = new ResultBuffer(rb);

                }
                else
                {

                    Xrecord ZK3Recs = new Xrecord();
                    ZK3Recs.Data = new ResultBuffer(rb);
                    dict.SetAt(key, ZK3Recs);

                    acTrans.AddNewlyCreatedDBObject(ZK3Recs, true);

                };


            }
            else /// Datenliste ist leer, also soll die Datenzeile gelöscht werden.
            {

                // An empty list removes the row. With no extension dictionary there is nothing to
                // remove, and none is created.
                if (ent.ExtensionDictionary.IsNull is false)
                {
                    DBDictionary dict = (DBDictionary)acTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForRead, false);
                    if (dict.Contains(key))
                    {
                        dict.UpgradeOpen();
                        dict.Remove(key);
                    };
                };


            };


        }

        /// <summary>
        /// Löscht alle Datenzeilen an einem Objekt, die in ihrem Schlüssel mit dem übergebenen Datensatznamen beginnen.
        /// </summary>
        /// <param name="objectID">ObjectId des Objektes, an dem alle Datenzeilen zu löschen sind.</param>
        /// <param name="DataName">Name des Datensatzes, dessen Datenzeilen an dem Objekt gelöscht werden sollen.</param>
        /// <param name="acTrans">Aktuelle Transaktion, in der auf die Daten zugegriffen wird.</param>
        public static void DeleteAllXrecordDataRows(this ObjectId objectID, string DataName, Transaction acTrans)
        {


            // Keys are rebuilt from GetXrecordDataIndexes as DataName plus index, the same form
            // WriteXrecordDataRow uses.
            Entity ent = (Entity)acTrans.GetObject(objectID, OpenMode.ForRead);
            if (ent.ExtensionDictionary.IsNull is false)
            {

                DBDictionary dict = (DBDictionary)acTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForRead, false);
                var rowIndexes = GetXrecordDataIndexes(dict, DataName);
                if (rowIndexes.Count > 0)
                {

                    // Upgraded only when there is something to remove.
                    dict.UpgradeOpen();
                    foreach (int rowIndex in rowIndexes)
                    {
                        string key = DataName + rowIndex.ToString();
                        dict.Remove(key);
                    }

                }


            };


        }

        /// <summary>
        /// Write aller übergebenen Datenwerte mit ihren Zeilenindexen an einem Objekt in die Xrecord-Datenbank. Zuvor werden alle bestehenden Datenzeilen von diesem Datensatz am Objekt gelöscht.
        /// </summary>
        /// <param name="objectID">ObjectId des Objektes, an das gespeichert werden soll.</param>
        /// <param name="DataName">Name des Datensatzes.</param>
        /// <param name="dataRows">Werteliste aller Datenzeilen, die im Datensatz am Objekt gespeichert werden sollen.</param>
        /// <param name="acTrans">Aktuelle Transaktion, in der geschrieben wird.</param>
        public static void WriteXrecordDataRows(this ObjectId objectID, string DataName, Dictionary<int, List<string>> dataRows, Transaction acTrans)
        {

            // Deleting first makes the stored rows match dataRows exactly. Rows missing from
            // dataRows are gone, and an empty list for an index leaves that row absent.
            objectID.DeleteAllXrecordDataRows(DataName, acTrans);
            foreach (int indx in dataRows.Keys)
            {

                objectID.WriteXrecordDataRow(DataName, indx, dataRows[indx], acTrans);

            };


        }


        /// <summary>
        /// Lesen eindeutigen DRAVIRIO-ZK3 GUID (Global unique Identifier) aus Xrecord vom Objekt.
        /// </summary>
        /// <param name="ent">Objekt, an dem der GUID gelesen wird.</param>
        /// <param name="acTrans">Aktuelle Transaktion, in der auf das ZK3-Xrecord vom Objekt zugegriffen wird.</param>
        /// <returns>ZK3-GUID, wenn das Objekt verlinkt wurde. Sonst Leerstring.</returns>
        public static string GetLinkGuid(this Entity ent, Transaction acTrans)
        {
            // Returns an empty string when there is no extension dictionary, no ZK3_GUID entry or
            // no data. Only the first value of the Xrecord is read.
            string GUID = "";

            if (ent.ExtensionDictionary.IsNull is false)
            {
                DBDictionary dict = (DBDictionary)acTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForRead);
                if (dict.Contains("ZK3_GUID") is true)
                {
                    Xrecord ZK3Recs = (Xrecord)acTrans.GetObject(dict.GetAt("ZK3_GUID"), OpenMode.ForRead);
                    if (ZK3Recs.Data != null)
                    {
                        GUID = (string)ZK3Recs.Data.AsArray()[0].Value;
                    };
                };
            };

            return GUID;
        }


        /// <summary>
        /// Speichern eindeutigen DRAVIRIO-ZK3 GUID (Global unique Identifier) als Xrecord am Objekt.
        /// </summary>
        /// <param name="ent">Objekt, an dem der GUID gespeichert wird.</param>
        /// <param name="acTrans">Aktuelle Transaktion, in der auf das ZK3-Xrecord am Objekt zugegriffen wird.</param>
        /// <param name="UID">ZK3-GUID zu speichern; wenn Leerstring wird ein vorhandener ZK3-GUID gelöscht.</param>
        public static void SaveLinkGuid(this Entity ent, Transaction acTrans, string UID)
        {

            // A non-empty UID is written under ZK3_GUID, and an empty one removes that entry.
            if (UID.Length > 0)
            {
                // An entity that arrived write-enabled is downgraded for the dictionary work and
                // upgraded again at the end.
                bool IsWrite = ent.IsWriteEnabled;

                if (ent.ExtensionDictionary.IsNull is true)
                {

                    if (IsWrite is false)
                    {
                        ent.UpgradeOpen();
                    };
                    ent.CreateExtensionDictionary();

                };

                if (IsWrite is true)
                {
                    ent.DowngradeOpen();
                };

                DBDictionary dict = (DBDictionary)acTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForWrite, false);
                if (dict.Contains("ZK3_GUID"))
                {

                    var XREC = (Xrecord)acTrans.GetObject(dict.GetAt("ZK3_GUID"), OpenMode.ForWrite);
                    XREC.Data = new ResultBuffer(new TypedValue((int)DxfCode.Text, UID));

                }
                else
                {

                    Xrecord XREC = new Xrecord();
                    XREC.Data = new ResultBuffer(new TypedValue((int)DxfCode.Text, UID));


                    dict.SetAt("ZK3_GUID", XREC);
                    acTrans.AddNewlyCreatedDBObject(XREC, true);

                }

                if (IsWrite is true)
                {
                    ent.UpgradeOpen();
                };
            }
            else
            {

                if (ent.ExtensionDictionary.IsNull is false)
                {
                    DBDictionary dict = (DBDictionary)acTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForRead, false);
                    if (dict.Contains("ZK3_GUID"))
                    {
                        dict.UpgradeOpen();
                        dict.Remove("ZK3_GUID");
                    };
                };


            };




        }



        /// <summary>
        /// Übernehmen der entsprechenden Eigenschaften eines Objektes auf ein anderes Objekt
        /// Die Eigenschaften sind: Layer, Linetype, ByLayer-Color, ByLayer-LineWeight, ByLayer-Transparency.
        /// BlockReference: Butterflyfaktoren
        /// Kreuzschraffur: Winkel, Patternskalierung, Offset
        /// </summary>
        /// <param name="CopyEntity">Objekt, dessen Eigenschaften zu übernehmen sind.</param>
        /// <param name="PasteEntity">Eigenschaften werden auf dieses Objekt übernommen.</param>
        /// <param name="SetOrigin">Wenn true, wird der Ursprungspunkt vom Kopierobjekt übernommen.</param>
        public static void CopyProperties(this Entity CopyEntity, ref Entity PasteEntity, bool SetOrigin = false)
        {
            // PasteEntity is upgraded here, so the caller's transaction must allow writing it.
            if (PasteEntity.IsWriteEnabled is false)
            {
                PasteEntity.UpgradeOpen();
            };

            PasteEntity.Layer = CopyEntity.Layer;
            PasteEntity.Linetype = CopyEntity.Linetype;
            PasteEntity.Color = CopyEntity.Color;
            PasteEntity.LinetypeScale = CopyEntity.LinetypeScale;
            PasteEntity.LineWeight = CopyEntity.LineWeight;
            PasteEntity.Transparency = CopyEntity.Transparency;

            // DXF class names decide which extra properties apply. A pair of different types gets
            // only the common properties above.
            string copyDxfName = CopyEntity.ObjectId.ObjectClass.DxfName;
            string pasteDxfName = PasteEntity.ObjectId.ObjectClass.DxfName;

            if ((copyDxfName == "INSERT") && (pasteDxfName == "INSERT"))
            {

                BlockReference BlRef = (BlockReference)CopyEntity;
                ((BlockReference)PasteEntity).ScaleFactors = BlRef.ScaleFactors;


            }
            else if ((copyDxfName == "LWPOLYLINE") && (pasteDxfName == "LWPOLYLINE"))
            {

                Polyline OLPl = (Polyline)CopyEntity;
                Polyline NLPl = (Polyline)PasteEntity;

                NLPl.Elevation = OLPl.Elevation;
                NLPl.Thickness = OLPl.Thickness;
                NLPl.Plinegen = OLPl.Plinegen;
                NLPl.ConstantWidth = OLPl.ConstantWidth;


            }
            else if ((copyDxfName == "HATCH") && (pasteDxfName == "HATCH"))
            {

                Hatch OHt = (Hatch)CopyEntity;
                Hatch NHt = (Hatch)PasteEntity;

                // Pattern scale, spacing, doubling and angle are set before SetHatchPattern, which
                // builds the pattern from them. Solid fills skip them.
                if (OHt.IsSolidFill is false)
                {
                    NHt.PatternScale = OHt.PatternScale;
                    NHt.PatternSpace = OHt.PatternSpace;
                    NHt.PatternDouble = OHt.PatternDouble;
                    NHt.PatternAngle = OHt.PatternAngle;

                };

                NHt.SetHatchPattern(OHt.PatternType, OHt.PatternName);

                NHt.Elevation = OHt.Elevation;




            };



        }



        /// <summary>
        /// Setzt Standard-Werte des Objektes zurück.
        /// </summary>
        /// <param name="ent">Objekt, für das die Standardisierung durchzuführen ist.</param>
        public static void SetPropertiesToZero(this Entity ent)
        {
            if (ent.IsWriteEnabled == false)
            {
                ent.UpgradeOpen();
            };

            ent.Layer = "0";
            ent.LineWeight = LineWeight.ByLayer;
            ent.LinetypeScale = 1d;
            ent.Linetype = "ByLayer";
            // Color index 256 is ByLayer.
            ent.ColorIndex = 256;



        }


        /// <summary>
        /// Ermitteln der XData-Wertes des übergebene Feldnamens. 
        /// Der Feldname muss um das Präfix ergänzt werden. 
        /// Wenn am Objekt kein Wert gefunden wir, gibt die Funktion einen Leerstring zurück.
        /// </summary>
        /// <param name="ent"></param>
        /// <param name="FieldName"></param>
        /// <param name="FieldNamePrefix"></param>
        /// <returns></returns>
        public static string GetXDataValue(this Entity ent, string FieldName, string FieldNamePrefix)
        {

            string ret = "";

            // Each field is its own registered application, named prefix plus field name. The
            // first 1000-group string is returned.
            ResultBuffer XDta = ent.GetXDataForApplication(FieldNamePrefix + FieldName);

            if (XDta != null)
            {

                foreach (TypedValue val1 in XDta)
                {
                    if (val1.TypeCode == (int)DxfCode.ExtendedDataAsciiString)
                    {
                        ret = (string)val1.Value;
                        break;
                    };
                };

            };



            return ret;

        }

        /// <summary>
        /// XData-Werte der Liste an Feldnamen vom Objekt abfragen und als Ergebnis als Dictionary<string,string>
        /// Der Feldname muss um das Präfix ergänzt werden. 
        /// Wenn das Objekt einen Feldnamen nicht hat, ist der Feldname im Ergebnis nicht enthalten.
        /// </summary>
        /// <param name="ent"></param>
        /// <param name="FieldNames"></param>
        /// <param name="FieldNamePrefix"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetXDataValues(this Entity ent, List<string> FieldNames) => GetXDataValues(ent, FieldNames, "");

        public static Dictionary<string, string> GetXDataValues(this Entity ent, List<string> FieldNames, string FieldNamePrefix)
        {

            // FieldNames must not repeat a name, since Add throws on a duplicate key. Fields with
            // no string value are left out.
            Dictionary<string, string> ret = new Dictionary<string, string>();

            foreach (var item1 in FieldNames)
            {
                ResultBuffer XDta = ent.GetXDataForApplication(FieldNamePrefix + item1);

                if (XDta != null)
                {

                    foreach (TypedValue val1 in XDta)
                    {
                        if (val1.TypeCode == (int)DxfCode.ExtendedDataAsciiString)
                        {
                            ret.Add(item1, (string)val1.Value);
                            break;
                        };
                    };

                };
            };


            return ret;

        }

        /// <summary>
        /// Wert für Feldname am Objekt anfügen (hinzufügen oder überschreiben).
        /// </summary>
        /// <param name="ent">Objekt, an dem der Wert für den Feldname anzufügen ist.</param>
        /// <param name="acTrans">Aktuelle Transaktion, in der gearbeitet wird.</param>
        /// <param name="data">Dictionary mit Feldnamen mit dem Wert, der für diesen Feldnamen gespeichert werden soll.</param>
        /// <param name="ClearFromIncompatible">Wenn true, wird der 1071-Datenwert von den Xdaten gelöscht; ACAD-2010 kompatibles Verhalten.</param>
        public static void AttachXData(this Entity ent, Transaction acTrans, Dictionary<string, string> data, bool ClearFromIncompatible = false)
        {

            if (ent.IsWriteEnabled is false) ent.UpgradeOpen();

            // 1071 löschen (ACAD2010 kompatibel)
            if ((ClearFromIncompatible is true) && (ent.XData != null))
            {

                // Every application found in the current XData is written back with its name
                // alone, which drops its values.
                foreach (TypedValue tv in ent.XData)
                {
                    if (tv.TypeCode == (int)DxfCode.ExtendedDataRegAppName)
                    {
                        ent.XData = new ResultBuffer(tv);
                    };
                };

            };

            // Gibt es für die zukünftige Regapp bereits einen Eintrag?
            RegAppTable rat = (RegAppTable)acTrans.GetObject(ent.Database.RegAppTableId, OpenMode.ForRead);

            foreach (string FieldName in data.Keys)
            {
                string FieldData = data[FieldName];

                // The application name must be registered before XData can refer to it.
                if (rat.Has(FieldName) is false)
                {

                    // Eintrag in Register hinzufügen
                    RegAppTableRecord ratr = new RegAppTableRecord();
                    ratr.Name = FieldName;

                    rat.UpgradeOpen();
                    rat.Add(ratr);
                    acTrans.AddNewlyCreatedDBObject(ratr, true);

                };


                // Setting the name alone drops earlier values for this field. An empty FieldData
                // therefore leaves the field without a value.
                ent.XData = new ResultBuffer(new TypedValue(
                                          (int)DxfCode.ExtendedDataRegAppName, FieldName));

                ResultBuffer rb = new ResultBuffer();
                if (FieldData.Length > 0)
                {

                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, FieldName));
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, FieldData));

                    ent.XData = rb;

                };

            };

        }

        /// <summary>
        /// Tabellenzellwerte von bestimmten Zeilen aller Spalten löschen.
        /// </summary>
        /// <param name="tbl">Tabelle, an der die Zeilen zu löschen sind.</param>
        /// <param name="startRowIndex">Erste Zeile, ab der zu löschen ist.</param>
        /// <param name="endRowIndex">Letzte Zeile, bis zu der zu löschen ist.</param>
        /// <param name="startColumnIndex">Erste Spalte, ab der zu löschen ist.</param>
        /// <param name="endColumnIndex">Letzte Spalte, bis zu der zu löschen ist.</param>
        /// <param name="rowHeight">Zeilenhöhe für alle zu löschenden Zeilen.</param>
        public static void ClearData(this Table tbl, int startRowIndex, int endRowIndex, int startColumnIndex, int endColumnIndex, double rowHeight)
        {

            if (tbl.IsWriteEnabled is false)
            {
                tbl.UpgradeOpen();
            };


            int mxRowIndex = tbl.Rows.Count - 1;
            int mxColumnIndex = tbl.Columns.Count - 1;

            // End indices are clamped to the table, but start indices are not checked. A start
            // past the end skips the loop.
            if (endRowIndex > mxRowIndex)
            {
                endRowIndex = mxRowIndex;
            };
            if (endColumnIndex > mxColumnIndex)
            {
                endColumnIndex = mxColumnIndex;
            };


            for (int r = startRowIndex; r <= endRowIndex; r++)
            {
                for (int c = startColumnIndex; c <= endColumnIndex; c++)
                {
                    tbl.Cells[r, c].Value = "";

                }

                // Every cleared row gets the same height.
                tbl.Rows[r].Height = rowHeight;

            }



        }

        /// <summary>
        /// Tabellenzellwerte von bestimmten Zeilen aller Spalten löschen.
        /// </summary>
        /// <param name="tbl">Tabelle, an der die Zeilen zu löschen sind.</param>
        /// <param name="startRowIndex">Erste Zeile, ab der zu löschen ist.</param>
        /// <param name="endRowIndex">Letzte Zeile, bis zu der zu löschen ist.</param>
        /// <param name="rowHeight">Einheitliche Zeilenhöhe für alle Zeilen.</param>
        public static void ClearData(this Table tbl, int startRowIndex, int endRowIndex, double rowHeight)
        {

            if (tbl.IsWriteEnabled is false)
            {
                tbl.UpgradeOpen();
            };


            int mxRowIndex = tbl.Rows.Count - 1;
            int mxColumnIndex = tbl.Columns.Count - 1;

            if (endRowIndex > mxRowIndex)
            {
                endRowIndex = mxRowIndex;
            };


            for (int r = startRowIndex; r <= endRowIndex; r++)
            {
                // This overload clears every column.
                for (int c = 0; c <= mxColumnIndex; c++)
                {
                    tbl.Cells[r, c].Value = "";

                }

                tbl.Rows[r].Height = rowHeight;

            }



        }

        /// <summary>
        /// Tabellenzellwerte von bestimmten Zeilen aller Spalten löschen.
        /// </summary>
        /// <param name="tbl">Tabelle, an der die Zeilen zu löschen sind.</param>
        /// <param name="startRowIndex">Erste Zeile, ab der zu löschen ist.</param>
        /// <param name="rowHeight">Einheitliche Zeilenhöhe für alle Zeilen.</param>
        public static void ClearData(this Table tbl, int startRowIndex, double rowHeight)
        {

            if (tbl.IsWriteEnabled is false)
            {
                tbl.UpgradeOpen();
            };


            int mxRowIndex = tbl.Rows.Count - 1;
            int mxColumnIndex = tbl.Columns.Count - 1;


            // Clears from startRowIndex through the last row.
            for (int r = startRowIndex; r <= mxRowIndex; r++)
            {
                for (int c = 0; c <= mxColumnIndex; c++)
                {
                    tbl.Cells[r, c].Value = "";
                }
                tbl.Rows[r].Height = rowHeight;
            }



        }

        /// <summary>
        /// Erstellen einer Liste von geschlossenen Polylines: Die Außenkontur und die Innenkontur
        /// werden in jeweils einer PolylinesPolygon-Liste gespeichert.
        /// </summary>
        /// <param name="ClosedPolylines">Eine Liste von geschlossenen Polylines.</param>
        /// <param name="acTrans">Aktuelle Transaktion verarbeitet.</param>
        /// <returns>Liste der geschlossenen Polylines in der Struktur PolylinesPolygon.</returns>
        public static List<PolylinesPolygon> GetPolylinesPolygon(this ObjectIdCollection ClosedPolylines, Transaction acTrans)
        {
            var Ret = new List<PolylinesPolygon>();

            // An empty collection returns an empty list.
            if (ClosedPolylines.Count > 0)
            {
                /// Kennung, ob die Polyline in einer anderen geschlossenen Polyline liegt
                bool[] IsInnerPolyline = new bool[ClosedPolylines.Count];

                ObjectId[] ContainingPolyline = new ObjectId[ClosedPolylines.Count];

                /// Feststellung, ob die Geschlossene Polyline in einer anderen liegt.
                /// Wenn nicht, ist sie eine Außenkontur.
                for (int i = 0; i <= ClosedPolylines.Count - 1; i++)
                {
                    Polyline pl1 = (Polyline)acTrans.GetObject(ClosedPolylines[i], OpenMode.ForRead);
                    bool IsInSomeClosePolyline = false;
                    for (int j = 0; j <= ClosedPolylines.Count - 1; j++)
                    {
                        if (i != j)
                        {

                            Polyline pl2 = (Polyline)acTrans.GetObject(ClosedPolylines[j], OpenMode.ForRead);

                            // Every ordered pair is tested with tolerance 0, so cost grows with
                            // the square of the count.
                            IsInSomeClosePolyline = IsInClosedPolyline(pl1, pl2, 0d);

                            IsInnerPolyline[i] = IsInSomeClosePolyline;
                            ContainingPolyline[i] = default;
                            // IsInnerPolyline[i] is overwritten by each test. After the loop it is
                            // true only if a container was found and the loop broke there.
                            if (IsInSomeClosePolyline is true)
                            {
                                ContainingPolyline[i] = ClosedPolylines[j];
                                break;
                            };


                        };
                    };
                };



                /// Je Außenkontur werden alle Innenkonturen zusammengesucht; diese haben die Kennung true,
                /// zeigen auf die betroffene Außenkontur mit ContainingPolyline.
                for (int i = 0; i <= ClosedPolylines.Count - 1; i++)
                {
                    Polyline pl1 = (Polyline)acTrans.GetObject(ClosedPolylines[i], OpenMode.ForRead);

                    if (IsInnerPolyline[i] is false) /// Nur Außenkonturen berücksichtigen
                    {

                        PolylinesPolygon Ply = new PolylinesPolygon();
                        Ply.OuterPolyline = ClosedPolylines[i];

                        Ply.InnerPolylines = new ObjectIdCollection();
                        for (int j = 0; j <= ClosedPolylines.Count - 1; j++)
                        {
                            if (i != j)
                            {
                                // An inner polyline is listed only under the container recorded
                                // for it. If that container is itself inner, the polyline appears
                                // in no polygon.
                                if ((IsInnerPolyline[j] is true) && (ContainingPolyline[j] == ClosedPolylines[i]))
                                {
                                    Ply.InnerPolylines.Add(ClosedPolylines[j]);
                                };
                            };
                        };

                        Ret.Add(Ply);
                    };

                };
            };



            return Ret;
        }

        /// <summary>
        /// Eine Polyline oder Mline, die übergeben wird, klonen und als neue Polyline ausgeben.
        /// </summary>
        /// <param name="PlineOrMlineId">OjektId, der geklont werden soll.</param>
        /// <param name="acTrans">Aktuelle Transaktion, in der die Komponenten des übergebenen Objektes geöffnet werden sollen.</param>
        /// <returns></returns>
        public static Polyline GetAsNewPolyline(this ObjectId PlineOrMlineId, Transaction acTrans)
        {
            // The result is not in any database, so the caller must add or dispose it. For any
            // type other than LWPOLYLINE or MLINE it comes back with no vertices.
            Polyline pl = new Polyline();

            string objClassDxfName = PlineOrMlineId.ObjectClass.DxfName;

            if (objClassDxfName == "LWPOLYLINE")
            {

                Polyline opl = (Polyline)acTrans.GetObject(PlineOrMlineId, OpenMode.ForRead);

                for (int i = 0; i < opl.NumberOfVertices; i++)
                {
                    pl.AddVertexAt(i, opl.GetPoint2dAt(i), opl.GetBulgeAt(i), opl.GetStartWidthAt(i), opl.GetEndWidthAt(i));
                };

                pl.Closed = opl.Closed;

                // Only color index, lineweight, linetype scale and layer are copied; the linetype
                // itself is not.
                pl.ColorIndex = opl.ColorIndex;
                pl.LineWeight = opl.LineWeight;
                pl.LinetypeScale = opl.LinetypeScale;
                pl.Layer = opl.Layer;

            }
            else if (objClassDxfName == "MLINE")
            {

                pl = ((Mline)acTrans.GetObject(PlineOrMlineId, OpenMode.ForRead)).ToPolyline();


            };

            return pl;

        }

        /// <summary>
        /// Objekte von einem ObjectIdCollection zu einem anderen ObjectIdCollection hinzufügen.
        /// Objekte, die schon vorhanden sind, werden nicht hinzugefügt.
        /// </summary>
        /// <param name="ObjIdColl">Ziel-ObjectIdCollection.</param>
        /// <param name="ObjIdCollToAdd">Eine Liste von zu übernehmenden Objekten.</param>
        public static void AddObjectIdCollection(this ObjectIdCollection ObjIdColl, ObjectIdCollection ObjIdCollToAdd)
        {

            foreach (ObjectId ObjId in ObjIdCollToAdd)
            {
                // Contains is a linear scan, so merging large collections costs the product of
                // their sizes. The attribute editor relies on duplicates being skipped.
                if (ObjIdColl.Contains(ObjId) is false)
                {
                    ObjIdColl.Add(ObjId);
                };
            };

        }

        /// <summary>
        /// Attributreferenz einer Blockreferenz finden, indem der Attributreferenztag übergeben wird.
        /// </summary>
        /// <param name="BlockRef">Blockreferenz.</param>
        /// <param name="acTrans">Aktuelle Transaktion, in der die Attributreferenzen geöffnet werden sollen.</param>
        /// <param name="Tag">Tag der Attributreferenz.</param>
        /// <param name="mode">Öffnungsmodus.</param>
        /// <returns></returns>
        public static AttributeReference GetAttributeReference(this BlockReference BlockRef, Transaction acTrans, string Tag) => GetAttributeReference(BlockRef, acTrans, Tag, OpenMode.ForRead);

        public static AttributeReference GetAttributeReference(this BlockReference BlockRef, Transaction acTrans, string Tag, OpenMode mode)
        {

            foreach (ObjectId objId in BlockRef.AttributeCollection)
            {

                // Attributes are opened in the given mode until a match, so ForWrite opens every
                // scanned one for write. The tag comparison is case-sensitive, the first match
                // wins, and null means none matched.
                AttributeReference attRef = (AttributeReference)acTrans.GetObject(objId, mode);
                if (attRef.Tag == Tag)
                {

                    return attRef;

                };
            };

            return null;

        }

        /// <summary>
        /// Alle an der Blockreferenz vorhandenen Attributreferenz-Werte an dessen Tags ermitteln und in einem Directory abspeichern.
        /// </summary>
        /// <param name="BlockRef">Blockreferenz, an der alle Attributreferenzen im Directory abgespeichert werden sollen.</param>
        /// <param name="acTrans">Aktuelle Transaktion, in der die Attributreferenzen geöffnet werden sollen.</param>
        /// <returns>Directory mit Tag-Wert-Paaren aller Attributreferenzen.</returns>
        public static Dictionary<string, string> GetAllAttribRefValues(this BlockReference BlockRef, Transaction acTrans)
        {
            var attribRefDict = new Dictionary<string, string>();

            foreach (ObjectId objId in BlockRef.AttributeCollection)
            {

                AttributeReference attRef = (AttributeReference)acTrans.GetObject(objId, OpenMode.ForRead);
                // With duplicate tags, the first value is kept.
                if (attribRefDict.ContainsKey(attRef.Tag) is false)
                {
                    attribRefDict.Add(attRef.Tag, attRef.TextString);
                };

            }
            return attribRefDict;
        }


        /// <summary>
        /// Alle an einer Blockreferenz vorhandenen Attributreferenzen suchen und mit ihren Tags in einem Dictionary sammeln
        /// </summary>
        /// <param name="BlockRef">Blockreferenz, an der alle Attributreferenzen zu suchen und mit Tag im Dictionary zu sammeln sind.</param>
        /// <param name="acTrans">Aktuelle Transaktion, in der die Attributreferenzen geöffnet werden sollen.</param>
        /// <returns>Dictionary mit Tag-Wert-Paaren aller Attributreferenzen.</returns>
        public static Dictionary<string, ObjectIdCollection> GetAllAttribRefs(this BlockReference BlockRef, Transaction acTrans)
        {
            var attribRefDict = new Dictionary<string, ObjectIdCollection>();

            foreach (ObjectId objId in BlockRef.AttributeCollection)
            {

                AttributeReference attRef = (AttributeReference)acTrans.GetObject(objId, OpenMode.ForRead);

                string Tag = attRef.Tag;
                if (attribRefDict.ContainsKey(Tag) is false)
                {
                    attribRefDict.Add(attRef.Tag, new ObjectIdCollection());
                };

                // Attributes with the same tag all collect under one key.
                attribRefDict[Tag].Add(objId);

            }
            return attribRefDict;
        }



        /// <summary>
        /// Alle Dynamischen Block-Attributzeferenz-Werte an dem übergebenen Blockobjekt setzen.
        /// </summary>
        /// <param name="BlockRef">Blockreferenzobjekt, an dem die Attributreferenz-Werte zu setzen sind.</param>
        /// <param name="acTrans">Aktuelle Transaktion, in der gearbeitet wird.</param>
        /// <param name="BlockRefParam">Klasse, in der die zu setzenden Attributwerte gespeichert sind.</param>
        /// <param name="changeAttribVisibility">Wenn true, dann wird der Sichtbarkeitszustand der Attributreferenz auf den aus der Klasse gesetzt. Sonst wird er nicht geändert.</param>
        public static void SetByParameters(this BlockReference BlockRef, Transaction acTrans, BlockRefParameters BlockRefParam, bool changeAttribVisibility = true)
        {


            // Upgraded unconditionally, so the block must be open in this transaction.
            BlockRef.UpgradeOpen();

            if ((BlockRef.IsDynamicBlock is true) && (BlockRefParam.IsDynamicBlock is true))
            {
                foreach (DynamicBlockReferenceProperty dynProp in BlockRef.DynamicBlockReferencePropertyCollection)
                {
                    foreach (var item1 in BlockRefParam.BlockRefDynPropColl)
                    {
                        // The Origin property is never assigned, even if it is listed.
                        if ((dynProp.PropertyName != "Origin") && (dynProp.PropertyName == item1.PropertyName))
                        {
                            dynProp.Value = item1.Value;
                            break;
                        };
                    };
                };
            };


            foreach (ObjectId objId in BlockRef.AttributeCollection)
            {

                // Only attributes whose tag is in AttribRefParams are upgraded for write.
                AttributeReference attRef = (AttributeReference)acTrans.GetObject(objId, OpenMode.ForRead);

                string Tag = attRef.Tag;
                if (BlockRefParam.AttribRefParams.ContainsKey(Tag) is true)
                {
                    var attRefParams = BlockRefParam.AttribRefParams[Tag];
                    attRef.UpgradeOpen();

                    // Locked attributes keep their geometry but still get visibility and text.
                    if (attRef.LockPositionInBlock is false)
                    {
                        attRef.Rotation = attRefParams.Rotation;
                        attRef.Height = attRefParams.Height;

                        attRef.Position = attRefParams.Position;

                        attRef.Justify = attRefParams.Justify;
                        // Justify is set first. AlignmentPoint is assigned only for justifications
                        // other than BaseLeft.
                        if (attRef.Justify != AttachmentPoint.BaseLeft)
                        {
                            attRef.AlignmentPoint = attRefParams.AlignmentPoint;
                        };

                    };

                    if (changeAttribVisibility is true)
                    {
                        if (attRef.Invisible != attRefParams.Invisible)
                        {
                            attRef.Invisible = attRefParams.Invisible;
                        };
                    };
                    if (attRef.TextString != attRefParams.TextString)
                    {
                        attRef.TextString = attRefParams.TextString;
                    };



                };

            }

        }
    }
}
