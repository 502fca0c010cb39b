/*
 * Builds a dialog for editing the attribute fields of one drawing entity. Before the dialog is
 * shown, the caller sets the static fields: the entity id, the set of field rows and the name of
 * the annotation field. The constructor receives the database and an open transaction, which must
 * stay open while the dialog is shown, because OnLoad reads the entity through it and OK writes
 * through it. OnLoad adds one label and text box per field, filled from the entity's attribute
 * dictionary. OK passes the non-empty texts to WriteZpdrisEntityData together with the field rows
 * and the annotation field name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;

namespace ZKada.Dialogs.ZpdrisEoDuomenys
{
    /// <summary>ŽPDRIS erdvinio objekto atributinių laukų langas (ZK3_ZPDRIS_DUOMENYS).</summary>
    public class ZPDRIS_duomenys : Form
    {
        /// <summary>
        /// These static fields are shared by every instance and must be set before the form loads,
        /// because OnLoad reads them.
        /// </summary>
        public static HashSet<ZKadaDataSet.ZpdrisAtributiniaiLaukai_Row> ZPDRIS_EO_AtributiniaiLaukai;
        public static ObjectId ZPDRIS_EO_ObjectID;
        public static string ZPDRIS_EO_AnotacijosLaukas;

        /// <summary>Sluoksnio aprašymas.</summary>
        public Label SA = new Label { AutoSize = true, Font = new System.Drawing.Font(Control.DefaultFont, System.Drawing.FontStyle.Bold) };

        private readonly Database db;
        private readonly Transaction tr;
        private readonly TableLayoutPanel laukai = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Padding = new Padding(8) };
        /// <summary>
        /// Maps each field name to its text box. Add throws if two rows share the same Pavadinimas.
        /// </summary>
        private readonly Dictionary<string, TextBox> reiksmes = new Dictionary<string, TextBox>();

        public ZPDRIS_duomenys(Database db, Transaction tr)
        {
            this.db = db;
            this.tr = tr;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(laukai);
        }

        // Laukai su objekto reikšmėmis (atributų žodynas, kaip jį rašo WriteZpdrisEntityData)
        protected override void OnLoad(EventArgs e)
        {
            Entity ent = (Entity)tr.GetObject(ZPDRIS_EO_ObjectID, OpenMode.ForRead);
            // An entity without an extension dictionary gives a null attData, so every text box
            // starts empty.
            DBDictionary attData = ent.ExtensionDictionary.IsNull ? null : ent.OpenEntityAttributeDictionary(tr, OpenMode.ForRead);
            laukai.Controls.Add(SA);
            laukai.SetColumnSpan(SA, 2);
            foreach (ZKadaDataSet.ZpdrisAtributiniaiLaukai_Row r in ZPDRIS_EO_AtributiniaiLaukai)
            {
                string value = "";
                if (attData != null && attData.Contains(r.Pavadinimas))
                {
                    Xrecord val = (Xrecord)tr.GetObject(attData.GetAt(r.Pavadinimas), OpenMode.ForRead);
                    // Only the first typed value of the Xrecord is shown.
                    if (val.Data != null) value = val.Data.AsArray()[0].Value.ToString();
                }
                TextBox tb = new TextBox { Name = r.Pavadinimas, Text = value, Width = 260 };
                // A length limit is set only on text-type fields with a positive Ilgis; other
                // fields have no limit.
                if (r.Tipo_ID == (int)DxfCode.Text && r.Ilgis > 0) tb.MaxLength = r.Ilgis;
                // The field named by ZPDRIS_EO_AnotacijosLaukas is marked in its label.
                laukai.Controls.Add(new Label { Text = r.Pavadinimas + (r.Pavadinimas == ZPDRIS_EO_AnotacijosLaukas ? " (anotacija)" : ""), AutoSize = true, Anchor = AnchorStyles.Left });
                laukai.Controls.Add(tb);
                reiksmes.Add(r.Pavadinimas, tb);
            }
            // Because the buttons have a DialogResult, the form closes after Ok_Click has run.
            Button ok = new Button { Text = "Gerai", DialogResult = DialogResult.OK };
            Button atsaukti = new Button { Text = "Atšaukti", DialogResult = DialogResult.Cancel };
            ok.Click += Ok_Click;
            FlowLayoutPanel mygtukai = new FlowLayoutPanel { AutoSize = true, Anchor = AnchorStyles.Right };
            mygtukai.Controls.Add(ok);
            mygtukai.Controls.Add(atsaukti);
            laukai.Controls.Add(mygtukai);
            laukai.SetColumnSpan(mygtukai, 2);
            AcceptButton = ok;
            CancelButton = atsaukti;
            // base.OnLoad is called after the layout is built, so handlers of the Load event see
            // every control.
            base.OnLoad(e);
        }

        // Netuščios reikšmės įrašomos, tuščių laukų įrašai pašalinami; anotacija atnaujinama
        private void Ok_Click(object sender, EventArgs e)
        {
            Dictionary<string, string> data = reiksmes.Where(r => r.Value.Text.Length > 0).ToDictionary(r => r.Key, r => r.Value.Text);
            // The entity is opened for write in the caller's transaction; committing is left to
            // the caller.
            Entity ent = (Entity)tr.GetObject(ZPDRIS_EO_ObjectID, OpenMode.ForWrite);
            ent.WriteZpdrisEntityData(db, tr, Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor,
                data, ZPDRIS_EO_AtributiniaiLaukai, ZPDRIS_EO_AnotacijosLaukas);
        }
    }
}
