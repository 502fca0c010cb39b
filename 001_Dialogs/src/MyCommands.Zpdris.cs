/*
 * Adds AutoCAD commands that store a project type in the drawing, build the layers and
 * feature-class dictionaries for that type, check and edit one picked object's attribute data,
 * toggle layers, and import shapefiles from a Zip archive. The type is saved as one Int32 Xrecord
 * in the named-objects dictionary and read back through GetZpdrisProjektoTipas. The data and
 * import commands refuse to work until that value is positive. DataSet.ZPDRIS_Struktura supplies
 * the layer rows for a type and the attribute rows for a layer, and every command uses them. Apart
 * from the layer dialog, each command checks the license first and does its drawing work in a
 * single transaction that is committed at the end.
 */
namespace ZKada
{
	public partial class MyCommands : Autodesk.AutoCAD.Runtime.IExtensionApplication
	{
		[Autodesk.AutoCAD.Runtime.CommandMethod("ZKADA", "ZK3_ZPDRIS_PROJEKTAS", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
		public void ZK3_ZPDRIS_PROJEKTAS()
		{
			// Returns silently when the license is inactive, so nothing is prompted or written.
			if (!AppLicense.IsActive) return;
			Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			Autodesk.AutoCAD.EditorInput.Editor ed = doc.Editor;
			Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
			using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
			{
				// A positive value means the type has already been stored; zero or less sends the
				// command to the keyword prompt instead.
				int Ztipas = db.GetZpdrisProjektoTipas(tr);
				// When the type is already set, the stored type is not changed and the
				// dictionaries are not rebuilt; only the layers for that type are applied again.
				if (Ztipas > 0)
				{
					// Looks up the stored type ID in the classifier rows to get the display text
					// shown in the message.
					ZKadaDataSet.ZpdrisKlasifikatoriai_Row ZPProj = DataSet.ZPDRIS_Struktura.FindKlasifikatoriaiByID(Ztipas);
					System.Windows.Forms.MessageBox.Show("Brėžinys jau yra nustatytas kaip " + ZPProj.Reiksme.ToLower(), "Pranešimas", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
					System.Collections.Generic.HashSet<ZKadaDataSet.ZpdrisSluoksniai_Row> SluoksRow = DataSet.ZPDRIS_Struktura.GetZpdrisSluoksniaiRows(Ztipas);
					foreach (ZKadaDataSet.ZpdrisSluoksniai_Row item in SluoksRow)
					{
						// Uses the same layer settings as a first-time setup (colour 7,
						// continuous, default lineweight, row description), so layers that were
						// deleted or changed are brought back.
						db.SetLayer(tr, item.Pavadinimas, 7, "continuous", Autodesk.AutoCAD.DatabaseServices.LineWeight.ByLineWeightDefault, item.Aprasymas, true, true, false);
					}
				}
				else
				{
					// Kintamųjų deklaravimas
					Autodesk.AutoCAD.DatabaseServices.DBDictionary nod = tr.GetObject(db.NamedObjectsDictionaryId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.DBDictionary;
					Autodesk.AutoCAD.DatabaseServices.Xrecord xr = new Autodesk.AutoCAD.DatabaseServices.Xrecord();

					// Projekto tipo pasirinkimas
					Autodesk.AutoCAD.EditorInput.PromptKeywordOptions keyOpts = new Autodesk.AutoCAD.EditorInput.PromptKeywordOptions("");
					// The five keywords match, in order, type IDs 1 to 5 in the switch below and
					// the reverse switch in ZK3_ZPDRIS_DUOMENYS; keep all three in step.
					keyOpts.Message = "\nParink projekto tipą: ";
					keyOpts.Keywords.Add("ZK");
					keyOpts.Keywords.Add("ZSF");
					keyOpts.Keywords.Add("KP");
					keyOpts.Keywords.Add("ZPVP");
					keyOpts.Keywords.Add("ZS");
					// With AllowNone false, pressing Enter does not count as an answer; the user
					// has to choose a keyword or cancel.
					keyOpts.AllowNone = false;

					// gauname projekto tipą
					Autodesk.AutoCAD.EditorInput.PromptResult res = ed.GetKeywords(keyOpts);

					// On cancel nothing is written, and the commit below ends the transaction with
					// no changes.
					if (res.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
					{
						switch (res.StringResult)
						{
							// For example, choosing ZSF stores 2. The prompt only accepts these
							// five keywords, so one of the cases always matches.
							case "ZK": Ztipas = 1; break;
							case "ZSF": Ztipas = 2; break;
							case "KP": Ztipas = 3; break;
							case "ZPVP": Ztipas = 4; break;
							case "ZS": Ztipas = 5; break;
						}

						// Sukuriamas custom dictionary projekto tipo išsaugojimui
						xr.Data = new Autodesk.AutoCAD.DatabaseServices.ResultBuffer(new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Int32, Ztipas));
						// SetAt stores the Xrecord under this key, and GetZpdrisProjektoTipas
						// later reads it back. AddNewlyCreatedDBObject must follow so the
						// transaction takes ownership of the new object.
						nod.SetAt("dravirio_zpdrisprojtipas", xr);
						tr.AddNewlyCreatedDBObject(xr, true);

						// Nustatoma koordinačių sistema
						Autodesk.AutoCAD.ApplicationServices.DocumentLock docLock = doc.LockDocument();
						db.SetCoordinateSystemLKS94(tr);

						// Sukuriami sluoksniai ir FC XRecord'ai su savybe FeatureType
						System.Collections.Generic.HashSet<ZKadaDataSet.ZpdrisSluoksniai_Row> SluoksRow = DataSet.ZPDRIS_Struktura.GetZpdrisSluoksniaiRows(Ztipas);
						foreach (ZKadaDataSet.ZpdrisSluoksniai_Row item in SluoksRow)
						{
							// Each layer of the chosen type gets its own feature-class dictionary,
							// named after the layer.
							Autodesk.AutoCAD.DatabaseServices.DBDictionary FeatClass = db.OpenFeatureClassDictionary(item.Pavadinimas, tr, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
							Autodesk.AutoCAD.DatabaseServices.Xrecord xrec = new Autodesk.AutoCAD.DatabaseServices.Xrecord();
							// FeatureType stores the layer row's Tipas text. ZK3_ZPDRIS_DUOMENYS
							// expects the values Point, Polyline or Polygon for its geometry
							// check.
							xrec.Data = new Autodesk.AutoCAD.DatabaseServices.ResultBuffer(new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Text, item.Tipas));
							FeatClass.SetAt("FeatureType", xrec);
							tr.AddNewlyCreatedDBObject(xrec, true);

							Autodesk.AutoCAD.DatabaseServices.Xrecord xrec1 = new Autodesk.AutoCAD.DatabaseServices.Xrecord();
							// FeatureQuery stores the layer name under the LayerName DXF code,
							// which ties the feature class to the layer of the same name.
							xrec1.Data = new Autodesk.AutoCAD.DatabaseServices.ResultBuffer(new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayerName, item.Pavadinimas));
							FeatClass.SetAt("FeatureQuery", xrec1);
							tr.AddNewlyCreatedDBObject(xrec1, true);

							Autodesk.AutoCAD.DatabaseServices.DBDictionary AttrFeatClass = db.OpenFeatureClassAttributeDictionary(item.Pavadinimas, tr, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
							// Sukuriami sluoksnio atributiniai laukai
							System.Collections.Generic.HashSet<ZKadaDataSet.ZpdrisAtributiniaiLaukai_Row> AttrRow = DataSet.ZPDRIS_Struktura.GetZpdrisAtributiniaiLaukaiRows(item.ID);
							foreach (ZKadaDataSet.ZpdrisAtributiniaiLaukai_Row item1 in AttrRow)
							{
								Autodesk.AutoCAD.DatabaseServices.Xrecord xrec2 = new Autodesk.AutoCAD.DatabaseServices.Xrecord();
								// Tipo_ID is used directly as the DXF type code of the stored
								// value. Text fields (code 1) also get a length: Ilgis 50 gives
								// the pair (1, "") and (90, 50).
								if (item1.Tipo_ID == (int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Text)
								{ // Tai text field su ilgiu
									xrec2.Data = new Autodesk.AutoCAD.DatabaseServices.ResultBuffer(new Autodesk.AutoCAD.DatabaseServices.TypedValue(item1.Tipo_ID, ""), new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Int32, item1.Ilgis));
								}
								else
								{
									// Any other type stores just its type code with a zero
									// placeholder value.
									xrec2.Data = new Autodesk.AutoCAD.DatabaseServices.ResultBuffer(new Autodesk.AutoCAD.DatabaseServices.TypedValue(item1.Tipo_ID, 0));
								}
								AttrFeatClass.SetAt(item1.Pavadinimas, xrec2);
								tr.AddNewlyCreatedDBObject(xrec2, true);
							}
							// Sukuriami sluoksnio pasirinktys
							db.SetLayer(tr, item.Pavadinimas, 7, "continuous", Autodesk.AutoCAD.DatabaseServices.LineWeight.ByLineWeightDefault, item.Aprasymas, true, true, false);
						}
						// Releases the document lock taken before the coordinate system was set.
						docLock.Dispose();
					}
				}
				// Commits the type Xrecord, the coordinate system, the dictionaries and the layers
				// together.
				tr.Commit();
			}
		}
		/// <summary>
		/// UsePickSet lets an object that is already selected when the command starts be used as
		/// the selection.
		/// </summary>
		[Autodesk.AutoCAD.Runtime.CommandMethod("ZKADA", "ZK3_ZPDRIS_DUOMENYS", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
		public void ZK3_ZPDRIS_DUOMENYS()
		{
			if (!AppLicense.IsActive) return;
			Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			Autodesk.AutoCAD.EditorInput.Editor ed = doc.Editor;
			Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
			//Patikrina ar tipas nustatytas
			int Ztipas = 0;
			using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
			{
				// Without a stored type, the command only shows the message at the end of this
				// method.
				Ztipas = db.GetZpdrisProjektoTipas(tr);
				if (Ztipas > 0)
				{
					// gaunamas projekto tipo pavadinimas
					string projTipas = "";
					// Turns the stored ID back into its keyword for the prompt and messages. An ID
					// outside 1 to 5 leaves an empty name.
					switch (Ztipas)
					{
						case 1: projTipas = "ZK"; break;
						case 2: projTipas = "ZSF"; break;
						case 3: projTipas = "KP"; break;
						case 4: projTipas = "ZPVP"; break;
						case 5: projTipas = "ZS"; break;
						default: break;
					}
					// Switches to model space so that the selection below is made there.
					Autodesk.AutoCAD.DatabaseServices.LayoutManager.Current.CurrentLayout = "Model";
					// Sudedami į selection filtrą ZPDRIS EO tipai
					Autodesk.AutoCAD.DatabaseServices.TypedValue[] tvs = new Autodesk.AutoCAD.DatabaseServices.TypedValue[]
					{
						new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator, "<OR"),
						new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "Hatch"),
						new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "LWPolyline"),
						new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "Point"),
						new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator, "<AND"),
						new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "Text"),
						new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.TextStyleName, "ZPDRIS_NR"),
						new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator, "AND>"),
						new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator, "OR>")
					};
					Autodesk.AutoCAD.EditorInput.SelectionFilter filter = new Autodesk.AutoCAD.EditorInput.SelectionFilter(tvs);
					// Parenkamas objektas
					Autodesk.AutoCAD.EditorInput.PromptSelectionOptions pso = new Autodesk.AutoCAD.EditorInput.PromptSelectionOptions();
					pso.MessageForAdding = "\nParink " + projTipas + " projekto erdvinį objektą: ";
					// SingleOnly ends the prompt after one pick, and only the first selected
					// object is used below.
					pso.SingleOnly = true;
					Autodesk.AutoCAD.EditorInput.PromptSelectionResult psr = ed.GetSelection(pso, filter);
					// Jei objektas tinkamas, tai parodom dialogą
					if (psr.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
					{
						Autodesk.AutoCAD.DatabaseServices.ObjectId acObjId = psr.Value[0].ObjectId;
						// Kintamieji kviečiant dialogą parametrams
						bool SluoksRadom = false;
						bool TinkamaJust = false;
						string SluoksPav = "";
						string JustPran = "";
						string SluoksAprasymas = "";
						System.Collections.Generic.HashSet<ZKadaDataSet.ZpdrisAtributiniaiLaukai_Row> SluoksAtrLaukai = null;
						string AnotacijosField = "";


						Autodesk.AutoCAD.DatabaseServices.Entity acEnt = tr.GetObject(acObjId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;
						// ObjectClass.Name gives the runtime class name, such as AcDbPolyline or
						// AcDbText, which the checks below compare against.
						string objType = acObjId.ObjectClass.Name;
						SluoksPav = acEnt.Layer;
						// Scans the layer rows of the current type for the one whose name matches
						// the picked object's layer; without a match, SluoksRadom stays false.
						System.Collections.Generic.HashSet<ZKadaDataSet.ZpdrisSluoksniai_Row> SluoksRows = DataSet.ZPDRIS_Struktura.GetZpdrisSluoksniaiRows(Ztipas);
						foreach (ZKadaDataSet.ZpdrisSluoksniai_Row item in SluoksRows)
						{
							// Jei sluoksnis atitinka, tai nustatome sluoksnio parametrus
							if (item.Pavadinimas == SluoksPav)
							{
								// Jei mėginamas parinkti erdvinis objektas iš sluoksnio turinčio anotaciją, tai ją turi pakeisti parinktas erdvinis objektas
								SluoksRadom = true;
								SluoksAprasymas = item.Aprasymas;
								// A picked label is replaced by the object that Gaut_ZEO returns
								// for it, if there is one. SluoksPav still holds the label's
								// layer, so the match was made on that layer while the geometry
								// check below uses the replacement.
								if (objType == "AcDbText")
								{
									Autodesk.AutoCAD.DatabaseServices.Entity acEntNew = (acEnt as Autodesk.AutoCAD.DatabaseServices.DBText).Gaut_ZEO(tr, ed);
									if (acEntNew != null)
									{
										acEnt = acEntNew;
										acObjId = acEntNew.ObjectId;
										objType = acObjId.ObjectClass.Name;
									}
								}
								// Tikrina ar objekto tipas atitinka sluoksnio tipą
								switch (item.Tipas)
								{
									// Point layers accept only AcDbPoint. A failed check leaves
									// TinkamaJust false and sets JustPran, which is the error text
									// shown below.
									case "Point":
										if (objType == "AcDbPoint")
										{
											TinkamaJust = true;
										}
										else
										{
											JustPran = "Parodytas objektas „" + objType + "“ negali būti taškiniame sluoksnyje „" + SluoksPav + "“";
										}
										break;
									// Line layers accept both lightweight polylines and AcDbLine.
									case "Polyline":
										if (objType == "AcDbPolyline" || objType == "AcDbLine")
										{
											TinkamaJust = true;
										}
										else
										{
											JustPran = "Parodytas objektas „" + objType + "“ negali būti linijiniame sluoksnyje „" + SluoksPav + "“";
										}
										break;
									// Area layers accept any hatch, but a polyline only when it is
									// closed. An open polyline gets its own message about not
									// being closed.
									case "Polygon":
										if (objType == "AcDbPolyline" || objType == "AcDbHatch")
										{
											if (objType == "AcDbHatch")
											{
												TinkamaJust = true;
											}
											if (objType == "AcDbPolyline")
											{
												if ((acEnt as Autodesk.AutoCAD.DatabaseServices.Polyline).Closed)
												{
													TinkamaJust = true;
												}
												else
												{
													JustPran = "Parodyta laužtė nėra uždaroji ir negali būti plotiniame sluoksnyje „" + SluoksPav + "“";
												}
											}
										}
										else
										{
											JustPran = "Parodytas objektas „" + objType + "“ negali būti plotiniame sluoksnyje „" + SluoksPav + "“";
										}
										break;
									// A Tipas other than these three leaves TinkamaJust false and
									// JustPran empty, so the error box below opens with no text.
									default:
										break;
								}
								// Reikalingi datasetai
								SluoksAtrLaukai = DataSet.ZPDRIS_Struktura.GetZpdrisAtributiniaiLaukaiRows(item.ID);
								AnotacijosField = item.Anotacijos_laukas;
								break;
							}
						}
						if (SluoksRadom)
						{
							if (TinkamaJust)
							{
								// The dialog gets the same database and open transaction, so any
								// work it does in tr is kept by the commit at the end of this
								// command.
								ZKada.Dialogs.ZpdrisEoDuomenys.ZPDRIS_duomenys zpd = new ZKada.Dialogs.ZpdrisEoDuomenys.ZPDRIS_duomenys(db, tr);
								zpd.Text = "Sluoksnyje „" + SluoksPav + "“ esančio erdvinio objekto duomenys";
								zpd.SA.Text = SluoksAprasymas;
								// These static fields are set just before the modal dialog opens,
								// so they hold this selection's attribute rows, object ID and
								// annotation field for as long as the dialog runs.
								ZKada.Dialogs.ZpdrisEoDuomenys.ZPDRIS_duomenys.ZPDRIS_EO_AtributiniaiLaukai = SluoksAtrLaukai;
								ZKada.Dialogs.ZpdrisEoDuomenys.ZPDRIS_duomenys.ZPDRIS_EO_ObjectID = acObjId;
								ZKada.Dialogs.ZpdrisEoDuomenys.ZPDRIS_duomenys.ZPDRIS_EO_AnotacijosLaukas = AnotacijosField;
								Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(zpd);
							}
							else
							{
								// Shows the reason set in the type switch when the layer matched
								// but the geometry did not.
								System.Windows.Forms.MessageBox.Show(JustPran, "Klaida", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
							}
						}
						else
						{
							// The picked object's layer is not one of the layers defined for the
							// current project type.
							System.Windows.Forms.MessageBox.Show("Parodyto objekto sluoksnis „" + SluoksPav + "“ neatitinka " + projTipas + " projektą.", "Klaida", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
						}
					}
				}
				else
				{
					System.Windows.Forms.MessageBox.Show("Brėžinyje nenustatytas ŽPDRIS projekto tipas. Naudok komandą „ZK3_ZPDRIS_PROJEKTAS“", "Pranešimas", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
				}
				// Commits after the dialog has closed, and also after the message-only branches,
				// where nothing was changed.
				tr.Commit();
			}
		}
		[Autodesk.AutoCAD.Runtime.CommandMethod("ZKADA", "ZK3_ZPDRIS_SLUOKSNIAI", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
		public void ZK3_ZPDRIS_SLUOKSNIAI()
		{
			// Parodomas sluoksnių įjungimo/išjungimo langas
			ZKada.Dialogs.SluoksniaiOnOff.DialogSluoksniaiOnOff dl = new Dialogs.SluoksniaiOnOff.DialogSluoksniaiOnOff(new ZKadaDataSet.EnvironmentLayers());
			// Shows the layer on/off window as modal, owned by the AutoCAD main window, with a new
			// EnvironmentLayers instance. This command has no license check.
			Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, dl, true);
		}
		[Autodesk.AutoCAD.Runtime.CommandMethod("ZKADA", "ZK3_ZPDRIS_SHP_IMPORTAS", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
		public void ZK3_ZPDRIS_SHP_IMPORTAS()
		{
			if (!AppLicense.IsActive) return;
			Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			Autodesk.AutoCAD.EditorInput.Editor ed = doc.Editor;
			Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
			int Ztipas = 0;
			// Progress "bar"
			Autodesk.AutoCAD.Runtime.ProgressMeter ProgBar = new Autodesk.AutoCAD.Runtime.ProgressMeter();
			using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
			{
				Ztipas = db.GetZpdrisProjektoTipas(tr);
				if (Ztipas > 0)
				{
					System.Windows.Forms.OpenFileDialog opf = new System.Windows.Forms.OpenFileDialog();
					opf.CheckFileExists = true;
					opf.Filter = "Zip archyvas (*.zip)|*.zip";
					opf.Title = "Nurodyk ŽPDRIS projekto SHP formato rinkmenų Zip archyvą (importas gali užtrukti keletą minučių)";
					opf.Multiselect = false;
					// Cancelling the file dialog skips the import. The transaction is still
					// committed, with no changes.
					if (opf.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					{
						// Gaunamas šape rinkmenų aplankas
						string filePath = opf.FileName;
						System.Collections.Generic.List<string> ShpFiles = new System.Collections.Generic.List<string>();
						System.Collections.Generic.List<string> AllFiles = new System.Collections.Generic.List<string>();
						string TmpDir = "";

						// Imama lentelės eilutė, kurios struktūra atitiktų shp rinkmeną
						System.Collections.Generic.HashSet<ZKadaDataSet.ZpdrisSluoksniai_Row> SluoksRows = DataSet.ZPDRIS_Struktura.GetZpdrisSluoksniaiRows(Ztipas);

						// The finally block removes the extracted folder whether the import
						// succeeds, finds no matching files, or throws.
						try
						{
							// Ištraukiamos visos rinkmenos
							using (System.IO.Compression.ZipArchive archive = System.IO.Compression.ZipFile.OpenRead(filePath))
							{
								// The archive is extracted only when it contains at least one .shp
								// entry. Otherwise TmpDir stays empty and AllFiles stays empty,
								// which leads to the "no matching file" message.
								foreach (System.IO.Compression.ZipArchiveEntry item in archive.Entries)
								{
									if (item.Name.EndsWith(".shp", System.StringComparison.OrdinalIgnoreCase))
									{
										// Sukuriamas aplankas
										TmpDir = System.IO.Path.GetDirectoryName(filePath) + @"\" + System.IO.Path.GetFileNameWithoutExtension(filePath);
										while (System.IO.Directory.Exists(TmpDir)) TmpDir += "_"; // naudotojo aplankas tokiu pat vardu neliečiamas
										System.IO.Directory.CreateDirectory(TmpDir);
										// The whole archive is extracted once, and the break stops
										// the entry scan.
										System.IO.Compression.ZipFile.ExtractToDirectory(filePath, TmpDir);
										AllFiles = System.Linq.Enumerable.ToList(System.IO.Directory.GetFiles(TmpDir, "*", System.IO.SearchOption.AllDirectories)); // ir archyvo poaplankiuose
										break;
									}
								}
							}
							// Sukuriam shp rinkmenų sąrašą, atitinkantį projekto tipą
							foreach (ZKadaDataSet.ZpdrisSluoksniai_Row item in SluoksRows)
							{
								foreach (string item1 in AllFiles)
								{
									if (item1.EndsWith(".shp", System.StringComparison.OrdinalIgnoreCase) && (item.Pavadinimas == System.IO.Path.GetFileNameWithoutExtension(item1)))
									{
										ShpFiles.Add(item1); break;
									}
								}
							}
							if (ShpFiles.Count == 0)
							{
								System.Windows.Forms.MessageBox.Show("Nurodytame Zip archyve nerasta nei viena rinkmena atitinkanti nustatytą ŽPDRIS projekto tipą.",
									"Klaida", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
							}
							else
							{
								// The block table only needs read access; model space is opened
								// for write because every imported entity is appended to it.
								Autodesk.AutoCAD.DatabaseServices.BlockTable BlkTab = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(db.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
								Autodesk.AutoCAD.DatabaseServices.BlockTableRecord BlkTabRec = tr.GetObject(BlkTab[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;
								foreach (string item in ShpFiles)
								{
									string ShapefileName = System.IO.Path.GetFileNameWithoutExtension(item);
									string SluoksApra = "";
									int SluoksId = 0;
									string FcAnotacijos = "";
									// Nustatoma kas bus importuojamų sluoksnių savybės
									foreach (ZKadaDataSet.ZpdrisSluoksniai_Row item1 in SluoksRows)
									{
										if (item1.Pavadinimas == ShapefileName)
										{
											SluoksApra = item1.Aprasymas;
											SluoksId = item1.ID;
											FcAnotacijos = item1.Anotacijos_laukas;
											break;
										}
									}
									// Sukuriams sluoksnis ir jo default savybės
									db.SetLayer(tr, ShapefileName, 7, "continuous", Autodesk.AutoCAD.DatabaseServices.LineWeight.ByLineWeightDefault, SluoksApra, true, true, false);
									// Colour index 256 means ByLayer. These current-entity
									// settings are reset because SetDatabaseDefaults on the new
									// entities below takes its values from them, not from the
									// user's earlier settings.
									db.Cecolor = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, 256);
									db.SetLinetype(tr, "ByLayer", true);
									db.Celtscale = 1;
									db.Celweight = Autodesk.AutoCAD.DatabaseServices.LineWeight.ByLayer;
									db.Cetransparency = new Autodesk.AutoCAD.Colors.Transparency(Autodesk.AutoCAD.Colors.TransparencyMethod.ByLayer);
									db.Thickness = 0;
									db.Plinewid = 0;
									db.Elevation = 0;
									// Gets the attribute rows of this layer, which
									// WriteZpdrisEntityData uses with each record's field values.
									System.Collections.Generic.HashSet<ZKadaDataSet.ZpdrisAtributiniaiLaukai_Row> SluoksAtrLaukai = DataSet.ZPDRIS_Struktura.GetZpdrisAtributiniaiLaukaiRows(SluoksId);
									// Skaitomos importuojamos shape rinkmenos
									using (ArcShapeFile.ShapeFile EO = new ArcShapeFile.ShapeFile())
									{
										EO.Open(item, true);
										// An empty shapefile is skipped without starting the
										// progress meter.
										if (EO.RecordCount > 0)
										{
											ProgBar.SetLimit(EO.RecordCount);
											ProgBar.Start("Importuojama iš " + System.IO.Path.GetFileName(item) + ":");
											// EO is a record cursor. Fields, ShapeType, Parts and
											// Vertices describe the current record until MoveNext
											// at the end of this loop moves to the next one.
											for (int i = 0; i < EO.RecordCount; i++)
											{
												ProgBar.MeterProgress();
												// Sukuriamas EO atributų sąrašas
												System.Collections.Generic.Dictionary<string, string> SFS = new System.Collections.Generic.Dictionary<string, string>();
												for (int j = 0; j < EO.Fields.Count; j++)
												{
													var o = EO.Fields[j].Value;
													// Null field values are left out, so SFS can have
													// fewer keys than the shapefile has fields.
													// Dictionary.Add throws if a field name appears
													// twice.
													if (o != null)
													{
														string sFieldName = EO.Fields[j].Name;
														string sFieldValue = o.ToString();
														SFS.Add(sFieldName, sFieldValue);
													}
												}
												System.Collections.Generic.List<Autodesk.AutoCAD.DatabaseServices.Entity> eoDalys = new System.Collections.Generic.List<Autodesk.AutoCAD.DatabaseServices.Entity>(); // visos EO dalys (polilinija gali turėti kelias)
												// Shape types other than these three create nothing,
												// so eoDalys stays empty and only the cursor moves
												// on.
												switch (EO.ShapeType)
												{
													case ArcShapeFile.eShapeType.PolyGon:
													case ArcShapeFile.eShapeType.PolyGonZ:
														Autodesk.AutoCAD.DatabaseServices.Hatch acHatch = new Autodesk.AutoCAD.DatabaseServices.Hatch();
														acHatch.SetDatabaseDefaults();
														acHatch.SetHatchPattern(Autodesk.AutoCAD.DatabaseServices.HatchPatternType.PreDefined, "SOLID");
														// 0.3 × 255 = 76.5, and Convert.ToByte rounds this
														// to the even value 76. That alpha leaves new
														// hatches mostly see-through, unless a style row
														// changes it below.
														acHatch.Transparency = new Autodesk.AutoCAD.Colors.Transparency(System.Convert.ToByte(0.3 * 255));
														acHatch.Associative = false;
														BlkTabRec.AppendEntity(acHatch);
														tr.AddNewlyCreatedDBObject(acHatch, true);
														// Paimamos visos EO dalys
														foreach (ArcShapeFile.Part EOpart in EO.Parts)
														{
															Autodesk.AutoCAD.DatabaseServices.HatchLoop newLoop;
															// Parts marked as holes get an Outermost loop, and
															// the others get an External loop. All loops are
															// polyline loops.
															if (EOpart.IsHole)
															{
																newLoop = new Autodesk.AutoCAD.DatabaseServices.HatchLoop(Autodesk.AutoCAD.DatabaseServices.HatchLoopTypes.Polyline | Autodesk.AutoCAD.DatabaseServices.HatchLoopTypes.Outermost);
															}
															else
															{
																newLoop = new Autodesk.AutoCAD.DatabaseServices.HatchLoop(Autodesk.AutoCAD.DatabaseServices.HatchLoopTypes.Polyline | Autodesk.AutoCAD.DatabaseServices.HatchLoopTypes.External);
															}
															// Begins and Ends are inclusive indexes into the
															// record's vertex list. Z values of Z-type shapes
															// are dropped, and a bulge of 0 gives straight
															// edges.
															for (int j = EOpart.Begins; j <= EOpart.Ends; j++)
															{
																Autodesk.AutoCAD.DatabaseServices.BulgeVertex bulgeVertex = new Autodesk.AutoCAD.DatabaseServices.BulgeVertex(new Autodesk.AutoCAD.Geometry.Point2d(EO.Vertices[j].X_Cord, EO.Vertices[j].Y_Cord), 0);
																newLoop.Polyline.Add(bulgeVertex);
															}
															acHatch.AppendLoop(newLoop);
														}
														db.WriteZpdrisEntityData(acHatch, tr, ed, SFS, SluoksAtrLaukai, FcAnotacijos);
														eoDalys.Add(acHatch);
														break;
													case ArcShapeFile.eShapeType.Point:
													case ArcShapeFile.eShapeType.PointZ:
														Autodesk.AutoCAD.DatabaseServices.DBPoint acPoi = new Autodesk.AutoCAD.DatabaseServices.DBPoint();
														acPoi.SetDatabaseDefaults();
														// A point record uses only its first vertex, placed
														// at Z = 0.
														acPoi.Position = new Autodesk.AutoCAD.Geometry.Point3d(EO.Vertices[0].X_Cord, EO.Vertices[0].Y_Cord, 0);
														BlkTabRec.AppendEntity(acPoi);
														tr.AddNewlyCreatedDBObject(acPoi, true);
														db.WriteZpdrisEntityData(acPoi, tr, ed, SFS, SluoksAtrLaukai, FcAnotacijos);
														eoDalys.Add(acPoi);
														break;
													case ArcShapeFile.eShapeType.PolyLine:
													case ArcShapeFile.eShapeType.PolyLineZ:
														// SHP polilinija neša informaciją ir apie tame pačiame šape esančias kitas polilinijas, todėl jas reikia atskirti taip, kaip nurodyta žemiau 
														foreach (ArcShapeFile.Part EOpart in EO.Parts)
														{
															Autodesk.AutoCAD.DatabaseServices.Polyline acPoly = new Autodesk.AutoCAD.DatabaseServices.Polyline();
															acPoly.SetDatabaseDefaults();
															Autodesk.AutoCAD.Geometry.Point2d vertex;
															// Starts at -1 so that the first vertex goes in at
															// index 0 and later vertices are appended in order.
															int index = -1;
															for (int j = EOpart.Begins; j <= EOpart.Ends; j++)
															{
																vertex = new Autodesk.AutoCAD.Geometry.Point2d(EO.Vertices[j].X_Cord, EO.Vertices[j].Y_Cord);
																index++;
																acPoly.AddVertexAt(index, vertex, 0, 0, 0);
															}
															BlkTabRec.AppendEntity(acPoly);
															tr.AddNewlyCreatedDBObject(acPoly, true);
															db.WriteZpdrisEntityData(acPoly, tr, ed, SFS, SluoksAtrLaukai, FcAnotacijos);
															eoDalys.Add(acPoly);
														}
														break;
												}
												// Gauname sąsajų duomenis iš dataseto
												ZKadaDataSet.ZpdrisEOsavybes_Row savyb = DataSet.ZPDRIS_Struktura.GetEOsavybesRow(SluoksId, SFS);
												foreach (Autodesk.AutoCAD.DatabaseServices.Entity ent in eoDalys)
												{
													if (savyb != null)
													{
														ent.ColorIndex = savyb.Spalva;
														// The linetype is handled by SetLinetype before it
														// is assigned, because AutoCAD rejects a linetype
														// name that the drawing's linetype table does not
														// contain.
														db.SetLinetype(tr, savyb.Linijos_tipas, false);
														ent.Linetype = savyb.Linijos_tipas;
														ent.LineWeight = (Autodesk.AutoCAD.DatabaseServices.LineWeight)savyb.Storis;
														// Permatomumas is a percentage: 30 gives 255 × 70 /
														// 100 = 178.5, which rounds to alpha 178. A value
														// outside 0–100 makes Convert.ToByte throw.
														ent.Transparency = new Autodesk.AutoCAD.Colors.Transparency(System.Convert.ToByte(255 * (100 - savyb.Permatomumas) / 100d));
														if (EO.ShapeType == ArcShapeFile.eShapeType.PolyGon || EO.ShapeType == ArcShapeFile.eShapeType.PolyGonZ)
														{
															Autodesk.AutoCAD.DatabaseServices.Hatch acHatch = (Autodesk.AutoCAD.DatabaseServices.Hatch)ent; // Kadangi ShapeType yra Hatch, tai žemiau esančios funkcijos gali naudoti būtent šią klasę
															// An empty pattern name keeps the SOLID fill created
															// above. SOLID is set again as a predefined pattern,
															// and any other name is set as a custom pattern with
															// its angle, scale and background colour.
															if (savyb.Strichas.Length > 0)
															{
																if (savyb.Strichas != "SOLID")
																{
																	acHatch.SetHatchPattern(Autodesk.AutoCAD.DatabaseServices.HatchPatternType.CustomDefined, savyb.Strichas);
																	// Converts degrees to radians: 45 gives π/4, about
																	// 0.785.
																	acHatch.PatternAngle = (System.Math.PI / 180) * savyb.Stricho_kampas;
																	acHatch.PatternScale = savyb.Stricho_mastelis;
																	acHatch.BackgroundColor = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, (short)savyb.Stricho_uzpildo_spalva);
																}
																else
																{
																	acHatch.SetHatchPattern(Autodesk.AutoCAD.DatabaseServices.HatchPatternType.PreDefined, savyb.Strichas);
																}
															}
														}
													}
												}
												// Advances to the next record. Without it, every
												// pass of the loop would read the first record
												// again.
												EO.MoveNext();
											}
											ProgBar.Stop();
										}
									}
								}
							}
						}
						finally
						{
							// Išskleistas aplankas pašalinamas ir tada, kai tinkamų rinkmenų nėra ar importas nutrūksta
							if (System.IO.Directory.Exists(TmpDir)) System.IO.Directory.Delete(TmpDir, true);
						}
					}
				}
				else
				{
					System.Windows.Forms.MessageBox.Show("Brėžinyje nenustatytas ŽPDRIS projekto tipas. Naudok komandą „ZK3_ZPDRIS_PROJEKTAS“", "Pranešimas", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
				}
				// All imported entities are committed together. If the import throws, the
				// transaction is disposed without a commit and nothing is kept.
				tr.Commit();
			}
			// Disposed after the transaction, because the meter was used for every file inside it.
			ProgBar.Dispose();
		}
	}
}
