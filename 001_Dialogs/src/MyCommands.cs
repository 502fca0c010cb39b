/*
 * Holds the plug-in's shared static state and its simpler commands. When AutoCAD loads the
 * extension, Initialize sets the assembly path and name, the global scale multiplier, the
 * environment dataset, the activity details and the license object. The drawing commands check
 * AppLicense.IsActive, apply an environment row from DataSet, and then work in the active
 * document. InsertMyBlocksJig lets the user drag copies of a named block into place repeatedly
 * until they cancel.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;




namespace ZKada
{
    public partial class MyCommands : IExtensionApplication
    {
        /// <summary>
        /// Shared by every part of the partial class. The commands read their layer and environment
        /// rows from it, so Initialize must have run first.
        /// </summary>
        public static ZKadaDataSet DataSet;

        public static string MyAssemblyPath;
        public static string MyAssemblyName;

        public static JalveBex.Dravirio_License AppLicense;
        public static ActivityDetails MyActivityDetails;

        /// <summary>
        /// Multiplier applied to the drawing's LTSCALE when blocks are scaled. Initialize sets it
        /// to 1.0.
        /// </summary>
        public static double gsLTS;

        /// <summary>
        /// AutoCAD calls this when the extension loads, before any command in the class can run.
        /// </summary>
        public void Initialize()
        {
            var asm = System.Reflection.Assembly.GetExecutingAssembly();
            MyAssemblyPath = System.IO.Path.GetDirectoryName(asm.Location);
            MyAssemblyName = asm.GetName().Name;
            gsLTS = 1.0;
            DataSet = new ZKadaDataSet();
            MyActivityDetails = new ActivityDetails();

            var buyer = new JalveBex.BuyerData();
            MyActivityDetails.SetBuyerData(ref buyer);
            // Licencijos serverio adresas – šios mašinos nustatymas
            var licData = new JalveBex.LicenseData("Dravirio", "ZKada", "ZKada – AutoCAD papildinys žemės sklypų kadastrinių matavimų bylų rengimui",
                "ZKada-Dravirio-M", "ZKada-Dravirio-U", "ZK3_PRENUMERATA", "ZK3_VEIKLOS_DUOMENYS",
                "http://localhost/", "zkada/licencija.php", "zkada:zkada", true);
            // The license is created from the buyer and product data and initialised here. The
            // commands check its IsActive flag before doing any work.
            AppLicense = new JalveBex.Dravirio_License(licData, buyer);
            AppLicense.InitializeLicense();
        }

        public void Terminate()
        {
        }

        [CommandMethod("ZKADA3", "ZK3_PRENUMERATA", CommandFlags.Modal)]
        public void ZK3_PRENUMERATA()
        {
            AppLicense.ShowSubscriptionDialog();
        }

        [CommandMethod("ZKADA3", "ZK3_VEIKLOS_DUOMENYS", CommandFlags.Modal)]
        public void ZK3_VEIKLOS_DUOMENYS()
        {
            // The activity-details dialog is shown modally, owned by the AutoCAD main window.
            var dlg = new ZKada.Dialogs.VeiklosDuomenys.Dlg_ActivityDetails();
            Application.ShowModalWindow(Application.MainWindow.Handle, dlg, true);
        }

        #region MyCommands

        /// <summary>
        /// Each placement runs in its own transaction, so every accepted block is committed at
        /// once. The loop ends when the user cancels the jig or the block is not defined in the
        /// drawing.
        /// </summary>
        private void InsertMyBlocksJig(string BlockName, string message)
        {
            Database database = Application.DocumentManager.MdiActiveDocument.Database;
            bool baigti = false;
            do
            {
                using (Transaction trans = database.TransactionManager.StartTransaction())
                {
                    BlockTable bt = (BlockTable)trans.GetObject(database.BlockTableId, OpenMode.ForRead);
                    if (bt.Has(BlockName))
                    {
                        ObjectId blockId = bt[BlockName];
                        BlockTableRecord block = (BlockTableRecord)trans.GetObject(blockId, OpenMode.ForRead);
                        // The reference starts at the origin and stays outside the database while
                        // the jig moves it.
                        BlockReference blockRef = new BlockReference(new Point3d(0, 0, 0), blockId);
                        blockRef.ScaleFactors = new Scale3d(database.Ltscale * gsLTS);
                        blockRef.SetDatabaseDefaults();

                        bool padetas = BlockMovingJig.Jig(blockRef, message);

                        if (padetas)
                        {
                            BlockTableRecord btr = Extensions.GetCurrentSpace(database, trans, OpenMode.ForWrite);
                            btr.AppendEntity(blockRef);

                            trans.AddNewlyCreatedDBObject(blockRef, true);

                            // Attributes are added once the reference is in the current space and
                            // registered with the transaction.
                            blockRef.NewBlockRefAppendAttribFromBlockDef(trans, block);

                            trans.Commit();
                        }
                        else
                        {
                            // A cancelled reference was never added to the database, so it is
                            // disposed here and the transaction is aborted.
                            blockRef.Dispose();
                            baigti = true;
                            trans.Abort();
                        }
                    }
                    else
                    {
                        // If the block name is missing from the block table, the loop ends without
                        // prompting.
                        baigti = true;
                    }
                }
            } while (baigti == false);
        }
        #endregion MyCommands

        #region AutoCAD

        [CommandMethod("ZKADA33", "ZK3_ZEMES_SKLYPO_RIBOS_LAUZTE", CommandFlags.Modal)]
        public void ZK3_ZEMES_SKLYPO_RIBOS_LAUZTE()
        {
            if(AppLicense.IsActive == false) { return; }
            var doc = Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            var ed = doc.Editor;

            // The environment row for the boundary line is committed before PLINE is queued.
            // SendStringToExecute runs the string only after this command returns, so PLINE starts
            // with these settings already in place.
            using (var tr = db.TransactionManager.StartTransaction())
            {
                db.SetEnvironment(tr, DataSet.EnvironmentSettings.EnvironmentSettings_Rows[ZKadaDataSet.EnvironmentName.Ribos_linija]);

                tr.Commit();
            }
            

            // The queued PLINE is echoed on the command line, and the document is not activated.
            doc.SendStringToExecute("_.pline" + "\n", false, false, true);
        }

        [CommandMethod("ZKADA3", "ZK3_SERVITUTO_LAUZTE", CommandFlags.Modal)]
        public void ZK3_SERVITUTO_LAUZTE()
        {
            if (AppLicense.IsActive == false) { return; }
            var doc = Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            var ed = doc.Editor;

            using (var tr = db.TransactionManager.StartTransaction())
            {
                // Same pattern as the boundary command, using the servitude-line environment row.
                db.SetEnvironment(tr, DataSet.EnvironmentSettings.EnvironmentSettings_Rows[ZKadaDataSet.EnvironmentName.Servituto_linija]);
                
                tr.Commit();
            }
            
            doc.SendStringToExecute("_.pline" + "\n", false, false, true);
        }


        [CommandMethod("ZKADA3", "ZK3_NAUDOJIMO_LAUZTE", CommandFlags.Modal)]
        public void ZK3_NAUDOJIMO_LAUZTE()
        {
            if (AppLicense.IsActive == false) { return; }
            var doc = Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            var ed = doc.Editor;

            using (var tr = db.TransactionManager.StartTransaction())
            {
                // Same pattern, using the usage-line environment row.
                db.SetEnvironment(tr, DataSet.EnvironmentSettings.EnvironmentSettings_Rows[ZKadaDataSet.EnvironmentName.Naudojimo_linija]);
                
                tr.Commit();
            }
            
            doc.SendStringToExecute("_.pline" + "\n", false, false, true);
        }

        [CommandMethod("ZKADA3", "ZK3_PROJEKTINES_ZEMES_SKLYPO_RIBOS_LAUZTE", CommandFlags.Modal)]
        public void ZK3_PROJEKTINES_ZEMES_SKLYPO_RIBOS_LAUZTE()
        {
            if (AppLicense.IsActive == false) { return; }
            var doc = Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            var ed = doc.Editor;

            using (var tr = db.TransactionManager.StartTransaction())
            {
                // Same pattern, using the projected-boundary environment row.
                db.SetEnvironment(tr, DataSet.EnvironmentSettings.EnvironmentSettings_Rows[ZKadaDataSet.EnvironmentName.Projektine_riba]);
                
                tr.Commit();
            }
            
            doc.SendStringToExecute("_.pline" + "\n", false, false, true);
        }

        #endregion AutoCAD
    }
}
