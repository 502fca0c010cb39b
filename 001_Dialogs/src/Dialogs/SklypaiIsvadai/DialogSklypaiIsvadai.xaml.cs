/*
 * Collects attribute values for two groups of polygon outlines, R and M, shows them in a bound
 * form, and saves them or exports them as a zipped shapefile. The constructor measures both
 * polygon lists through the caller's transaction and seeds a SklypaiIsvadaiData object with counts
 * and areas. It then overrides those fields with values saved earlier in the drawing's named
 * object dictionary under two keys. OK_Click writes the edited values back under the same keys,
 * and EDR_Click writes each usable polygon from both lists to one shapefile and packs it into a
 * zip beside the drawing. Every handler relies on the transaction given to the constructor still
 * being open.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using ArcShapeFile;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Documents.DocumentStructures;

namespace ZKada.Dialogs.SklypaiIsvadai
{
    public partial class DialogSklypaiIsvadai : Window
    {
        /// <summary>
        /// The caller's open transaction. Every GetObject call and every dictionary read or write
        /// in this dialog goes through it, so it must stay active until the dialog closes.
        /// </summary>
        Transaction m_acTrans;
        Database m_acCurDb;
        /// <summary>
        /// The polygon groups exactly as the caller passed them. Each item holds one outer polyline
        /// id and zero or more inner ids. The R list is exported with the R attribute set and the M
        /// list with the M set.
        /// </summary>
        List<PolylinesPolygon> m_sklypaiR;
        List<PolylinesPolygon> m_sklypaiM;

        /// <summary>
        /// The single binding source for the form. Both the dictionary save and the shapefile
        /// export read their values from it.
        /// </summary>
        SklypaiIsvadaiData m_data;

        public DialogSklypaiIsvadai(Database acCurDb, Transaction acTrans, List<PolylinesPolygon> sklypai_R, List<PolylinesPolygon> sklypai_M)
        {
            InitializeComponent();

            m_acCurDb = acCurDb;
            m_acTrans = acTrans;

            m_sklypaiR = sklypai_R;
            m_sklypaiM = sklypai_M;

            int plotas_R, isiterpusiu_R;
            // Each call returns two integers for one list: a total area and a count named
            // isiterpusiu. The R area appears in INFO_R and is also the default for PLOTAS_R.
            Extensions.GetPolylinesPolygonsInfo(m_sklypaiR, m_acTrans, out plotas_R, out isiterpusiu_R);
            int plotas_M, isiterpusiu_M;
            Extensions.GetPolylinesPolygonsInfo(m_sklypaiM, m_acTrans, out plotas_M, out isiterpusiu_M);

            m_data = new SklypaiIsvadaiData();

            // The drawing areas are the defaults. A stored numeric area read below replaces
            // PLOTAS_R, but PLOTAS_M is never replaced from storage.
            m_data.PLOTAS_M = plotas_M;
            m_data.PLOTAS_R = plotas_R; 
            // Only INFO_R includes the drawing area. For example, 3 R contours, 1 counted in
            // isiterpusiu_R and an area of 1250 put 3, 1 and 1250 into the text.
            m_data.INFO_R = "Rasta kontūrų - " + sklypai_R.Count.ToString() + " vnt." +
                                 ", iš jų įsiterpusių - " + isiterpusiu_R.ToString() + " vnt." +
                                 ", plotas brėžinyje - " + plotas_R.ToString() + " m²";
            m_data.INFO_M = "Rasta kontūrų - " + sklypai_M.Count.ToString() + " vnt." +
                                 ", iš jų įsiterpusių - " + isiterpusiu_M.ToString() + " vnt.";

            m_data.TIPAS_R = "R";
            m_data.TIPAS_M = "M";

            // Stored values are matched by position only: 0 UNI_NR, 1 KAD_NR, 2 area, 3 MAT_DATA,
            // 4 ADRESAS, 6 PASTABA. Position 5 and anything after 6 are ignored, and an empty list
            // keeps the defaults set above.
            List<string> values = Extensions.ReadDataFromNOD(m_acCurDb, m_acTrans, "DRAVIRIO_SKLYPAI_ISVADAI_R");
            if (values.Count > 0)
            {
                for (int i = 0; i < values.Count; i++)
                {
                    switch (i)
                    {
                        case 0:
                            m_data.UNI_NR_R = values[i];
                            break;
                        case 1:
                            m_data.KAD_NR_R = values[i];
                            break;
                        case 2:
                            // jeigu vertes numeric
                            if (Extensions.IsNumeric(values[i]) == true)
                            {
                                // This is reached only when IsNumeric accepts the text. Otherwise
                                // the drawing area set earlier stays in PLOTAS_R.
                                bool parsable;
                                m_data.PLOTAS_R = Extensions.ToMyInteger(values[i], out parsable);
                            }
                            break;
                        case 3:
                            m_data.MAT_DATA_R = values[i];
                            break;
                        case 4:
                            m_data.ADRESAS_R = values[i];
                            break;
                        case 6:
                            m_data.PASTABA_R = values[i];
                            break;
                        default:
                            break;
                    }
                }
            }

            // The M values are stored under the _F key, which is the same key OK_Click writes them
            // to. Position 2 has no case here, so a stored M area is read but never used.
            values = Extensions.ReadDataFromNOD(m_acCurDb, m_acTrans, "DRAVIRIO_SKLYPAI_ISVADAI_F");
            if (values.Count > 0)
            {
                for (int i = 0; i < values.Count; i++)
                {
                    switch (i)
                    {
                        case 0:
                            m_data.UNI_NR_M = values[i];
                            break;
                        case 1:
                            m_data.KAD_NR_M = values[i];
                            break;
                        case 3:
                            m_data.MAT_DATA_M = values[i];
                            break;
                        case 4:
                            m_data.ADRESAS_M = values[i];
                            break;
                        case 6:
                            m_data.PASTABA_M = values[i];
                            break;
                        default:
                            break;
                    }
                }
            }

            // Set last so the form binds to the fully seeded object.
            this.DataContext = m_data;
        }

        /// <summary>
        /// Setting Handled to true drops the typed text, so only input the pattern accepts reaches
        /// the text box.
        /// </summary>
        private void PreviewTextInputPositiveIntegerNumber(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            e.Handled = !MyConstants.inputPositiveIntegerNumber.IsMatch(e.Text);
        }

        private void uNR_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Copies the R number into the M box on every change, so M follows R. An edit made in
            // uNM afterwards holds until uNR changes again.
            uNM.Text = uNR.Text;
        }

        private void kNR_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Same mirroring for the second number: kNM follows each change in kNR.
            kNM.Text = kNR.Text;
        }

        private void kNR_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            e.Handled = !MyConstants.inputKadastroNr.IsMatch(e.Text);
        }

        private void uNR_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            e.Handled = !MyConstants.inputUnikalusNr.IsMatch(e.Text);
        }

        private void OK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Writes both groups back under the keys the constructor reads. Because the
            // constructor reads by position, the lists must keep UNI_NR, KAD_NR, area, MAT_DATA
            // and ADRESAS at positions 0 to 4 and PASTABA at position 6.
            Extensions.WriteDataToNOD(m_acCurDb, m_acTrans, "DRAVIRIO_SKLYPAI_ISVADAI_R", m_data.GetDataList_R());
            Extensions.WriteDataToNOD(m_acCurDb, m_acTrans, "DRAVIRIO_SKLYPAI_ISVADAI_F", m_data.GetDataList_M());
            Close();
        }

        private void EDR_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            //Issaugojam
            bool isError = false;

            // The output sits next to the drawing. For C:\work\plan.dwg the folder is
            // C:\work\EDR_SKLYPAI_ISVADAI-plan and the archive is
            // C:\work\EDR_SKLYPAI_ISVADAI-plan.zip.
            string dirName = System.IO.Path.GetDirectoryName(m_acCurDb.Filename) + "\\EDR_SKLYPAI_ISVADAI-" + System.IO.Path.GetFileNameWithoutExtension(m_acCurDb.Filename);
            string zipName = dirName + ".zip";

            // This runs outside the try, so a failure here surfaces without the error message box.
            if (!Directory.Exists(dirName))
            {
                Directory.CreateDirectory(dirName);
            }

            try
            {
                // ZipFile.CreateFromDirectory throws if the archive already exists, so an earlier
                // export is removed first.
                if (File.Exists(zipName))
                {
                    File.Delete(zipName);
                }

                string shpFileName = dirName + "\\SKLYPAI_ISVADAI.shp";

                using (ShapeFile shapefile = new ShapeFile())
                {
                    // Fields must be added and written with WriteFieldDefs before any shape is
                    // written. Every record then fills these seven fields.
                    shapefile.Open(shpFileName, eShapeType.Polygon);
                    shapefile.WriteCodePageFile();
                    shapefile.WriteProjection(eGeocentricDatums.Lithuania1994);

                    shapefile.Fields.Add("UNI_NR", eFieldType.Character, 14);
                    shapefile.Fields.Add("KAD_NR", eFieldType.Character, 14);
                    shapefile.Fields.Add("PLOTAS", eFieldType.Number, 19, 11);
                    shapefile.Fields.Add("MAT_DATA", eFieldType.Character, 10);
                    shapefile.Fields.Add("ADRESAS", eFieldType.Character, 50);
                    shapefile.Fields.Add("TIPAS", eFieldType.Character, 15);
                    shapefile.Fields.Add("PASTABA", eFieldType.Character, 254);
                    shapefile.WriteFieldDefs();

                    // A record is written only when the outer polyline id is valid and the
                    // polyline is closed. Otherwise the item is skipped without any message.
                    foreach (var item in m_sklypaiR)
                    {
                        bool isWritten = false;

                        ObjectId outerId = item.OuterPolyline;
                        if (outerId.IsValid)
                        {
                            Polyline outerPl = (Polyline)m_acTrans.GetObject(item.OuterPolyline, OpenMode.ForRead);
                            // Duplicate vertices are weeded before the closed check and before the
                            // points are taken.
                            Extensions.WeedDuplicateVertices(outerPl, m_acTrans);

                            if (outerPl.Closed)
                            {
                                List<Point2d> outerPoints = Extensions.ToPoint2dList(outerPl, 0.01, true);
                                foreach (var outerPoint in outerPoints)
                                {
                                    // The outer ring forms part 0 of the shape.
                                    shapefile.Vertices.Add(outerPoint.X, outerPoint.Y);
                                }

                                if (item.InnerPolylines.Count > 0)
                                {
                                    int innerCount = 0;
                                    foreach (ObjectId innerId in item.InnerPolylines)
                                    {
                                        if (innerId.IsValid)
                                        {
                                            Polyline innerPl = (Polyline)m_acTrans.GetObject(innerId, OpenMode.ForRead);
                                            Extensions.WeedDuplicateVertices(innerPl, m_acTrans);
                                            if (innerPl.Closed)
                                            {
                                                // Each closed inner polyline opens a new part.
                                                // innerCount is that part's index, 1 for the first
                                                // hole, since the outer ring is part 0. Invalid or
                                                // open inner ids are skipped and use no part index.
                                                shapefile.Vertices.NewPart();
                                                innerCount++;

                                                List<Point2d> innerPoints = Extensions.ToPoint2dList(innerPl, 0.01, true);
                                                foreach (var innerPoint in innerPoints)
                                                {
                                                    shapefile.Vertices.Add(innerPoint.X, innerPoint.Y);
                                                }

                                                // Each hole's direction is set to counter-clockwise
                                                // after its vertices have been added.
                                                shapefile.SetPartDirection(innerCount, eDirection.CounterClockwise);
                                            }
                                        }
                                    }
                                }
                                isWritten = true;
                            }
                        }
                        if (isWritten == true)
                        {
                            // Every R record gets the same attribute values from m_data, including
                            // one PLOTAS value shared by all R polygons.
                            shapefile.Fields["UNI_NR"].Value = m_data.UNI_NR_R;
                            shapefile.Fields["KAD_NR"].Value = m_data.KAD_NR_R;
                            shapefile.Fields["PLOTAS"].Value = m_data.PLOTAS_R;
                            shapefile.Fields["MAT_DATA"].Value = m_data.MAT_DATA_R;
                            shapefile.Fields["ADRESAS"].Value = m_data.ADRESAS_R;
                            shapefile.Fields["TIPAS"].Value = m_data.TIPAS_R;
                            shapefile.Fields["PASTABA"].Value = m_data.PASTABA_R;
                            shapefile.WriteShape();
                        }
                    }

                    // Same steps as the R loop, except that the records carry the M attribute set,
                    // including TIPAS_M.
                    foreach (var item in m_sklypaiM)
                    {
                        bool isWritten = false;

                        ObjectId outerId = item.OuterPolyline;
                        if (outerId.IsValid)
                        {
                            Polyline outerPl = (Polyline)m_acTrans.GetObject(item.OuterPolyline, OpenMode.ForRead);
                            Extensions.WeedDuplicateVertices(outerPl, m_acTrans);
                            if (outerPl.Closed)
                            {
                                List<Point2d> outerPoints = Extensions.ToPoint2dList(outerPl, 0.01, true);
                                foreach (var outerPoint in outerPoints)
                                {
                                    shapefile.Vertices.Add(outerPoint.X, outerPoint.Y);
                                }

                                if (item.InnerPolylines.Count > 0)
                                {
                                    int innerCount = 0;
                                    foreach (ObjectId innerId in item.InnerPolylines)
                                    {
                                        if (innerId.IsValid)
                                        {
                                            Polyline innerPl = (Polyline)m_acTrans.GetObject(innerId, OpenMode.ForRead);
                                            Extensions.WeedDuplicateVertices(innerPl, m_acTrans);
                                            if (innerPl.Closed)
                                            {
                                                shapefile.Vertices.NewPart();
                                                innerCount++;

                                                List<Point2d> innerPoints = Extensions.ToPoint2dList(innerPl, 0.01, true);
                                                foreach (var innerPoint in innerPoints)
                                                {
                                                    shapefile.Vertices.Add(innerPoint.X, innerPoint.Y);
                                                }

                                                shapefile.SetPartDirection(innerCount, eDirection.CounterClockwise);
                                            }
                                        }
                                    }
                                }
                                isWritten = true;
                            }
                        }
                        if (isWritten == true)
                        {
                            shapefile.Fields["UNI_NR"].Value = m_data.UNI_NR_M;
                            shapefile.Fields["KAD_NR"].Value = m_data.KAD_NR_M;
                            shapefile.Fields["PLOTAS"].Value = m_data.PLOTAS_M;
                            shapefile.Fields["MAT_DATA"].Value = m_data.MAT_DATA_M;
                            shapefile.Fields["ADRESAS"].Value = m_data.ADRESAS_M;
                            shapefile.Fields["TIPAS"].Value = m_data.TIPAS_M;
                            shapefile.Fields["PASTABA"].Value = m_data.PASTABA_M;
                            shapefile.WriteShape();
                        }
                    }
                }

                // Zips the folder contents and then removes the folder recursively. If an
                // exception occurs earlier, the folder is left on disk.
                ZipFile.CreateFromDirectory(dirName, zipName);
                Directory.Delete(dirName, true);
            }
            catch (System.Exception ex)
            {
                // The error is shown and then rethrown to the caller. As a result, the success
                // message below appears only when the whole export has finished.
                System.Windows.MessageBox.Show("Įvyko klaida: " + System.Environment.NewLine + ex.Message, "Klaida", MessageBoxButton.OK, MessageBoxImage.Error);
                isError = true;
                throw;
            }
            if (isError == false)
            {
                System.Windows.MessageBox.Show("EDR sėkmingai sugeneruotas!", "Pranešimas", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void MenuItem_AdresasM_Click(object sender, RoutedEventArgs e)
        {
            // Copies the R address into the M address.
            m_data.ADRESAS_M = m_data.ADRESAS_R;
        }

        private void MenuItem_PastabaR_Click(object sender, RoutedEventArgs e)
        {
            // Replaces PASTABA_R with a fixed remark text.
            m_data.PASTABA_R = "Teritorijų planavimo dokumente suprojektuotas ir įregistruotas sklypo plotas skiriasi nuo ploto, gauto žemėlapio matavimo priemonėmis";
        }
    }
}
