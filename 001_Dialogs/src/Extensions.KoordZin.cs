/*
 * Returns the id of the table style ZK3_KoordinaciuZiniarastis, creating it in the drawing's table
 * style dictionary if it does not exist. An existing style is returned as it is, so the margin,
 * alignment and text settings apply only when the style is first created. The Times New Roman text
 * style is requested on every call, even when the table style already exists.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace ZKada
{
    public static partial class Extensions
    {
        /// <summary>
        /// Riboženklių ir posūkių koordinačių žiniaraščio lentelės stilius (sukuria, jei nėra).
        /// </summary>
        public static ObjectId ZKada_SetAtstKoordZinTableStyle(this Database db, Transaction acTrans)
        {
            ObjectId ID = ObjectId.Null;
            // The dictionary is opened for write because SetAt may add the new style.
            DBDictionary tableStyles = (DBDictionary)acTrans.GetObject(db.TableStyleDictionaryId, OpenMode.ForWrite);

            string styleName = "ZK3_KoordinaciuZiniarastis";
            double TextSize = 2.0;
            double Margin = 0.6;

            ObjectId TextStyleId = db.CreateTextStyle_TimesNewRoman(acTrans);

            if (!tableStyles.Contains(styleName))
            {
                TableStyle tableStyle = new TableStyle();
                // Sets the same 0.6 margin on all four sides of the data, header and title cell
                // styles.
                foreach (string cellStyle in new[] { "_DATA", "_HEADER", "_TITLE" })
                {
                    tableStyle.SetMargin(CellMargins.Bottom, Margin, cellStyle);
                    tableStyle.SetMargin(CellMargins.Left, Margin, cellStyle);
                    tableStyle.SetMargin(CellMargins.Right, Margin, cellStyle);
                    tableStyle.SetMargin(CellMargins.Top, Margin, cellStyle);
                }
                // Each row type gets string data, centred text, the Times New Roman text style and
                // a text height of 2.0.
                foreach (RowType rowType in new[] { RowType.DataRow, RowType.HeaderRow, RowType.TitleRow })
                {
                    tableStyle.SetDataType(DataType.String, UnitType.Distance, rowType);
                    tableStyle.SetAlignment(CellAlignment.MiddleCenter, (int)rowType);
                    tableStyle.SetTextStyle(TextStyleId, (int)rowType);
                    tableStyle.SetTextHeight(TextSize, (int)rowType);
                }

                // SetAt stores the style under its name and returns its id; the style is then
                // registered with the transaction.
                ID = tableStyles.SetAt(styleName, tableStyle);
                acTrans.AddNewlyCreatedDBObject(tableStyle, true);
            }
            else
            {
                ID = tableStyles.GetAt(styleName);
            }

            return ID;
        }
    }
}
