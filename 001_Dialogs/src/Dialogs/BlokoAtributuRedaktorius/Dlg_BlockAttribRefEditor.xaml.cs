/*
 * Window that shows and edits the attributes shared by a selection of block references, with one
 * grid row per tag. The constructor keeps only the tags found on every selected block and collects
 * each tag's attribute references across all the blocks. It then folds their texts and visibility
 * into one row value, using the *Skiriasi* marker for differing text and null for mixed
 * visibility. Rows live in m_data, which is bound to the grid. The OK handler writes the edited
 * rows back through the transaction given to the constructor, which must stay open while the
 * window is used; the window never commits it.
 */
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Autodesk.AutoCAD.ApplicationServices;
using System.Collections.ObjectModel;

namespace ZKada.Dialogs.BlokoAtributuRedaktorius
{
    public partial class Dlg_BlockAttribRefEditor : Window
    {
        /// <summary>
        /// Grid rows, one per common tag; filled once in the constructor and read back by the OK
        /// handler.
        /// </summary>
        private ObservableCollection<BlockAttribRefDataRowViewModel> m_data;

        /// <summary>
        /// Caller's transaction, used for every read and write; the window opens objects in it but
        /// neither commits nor disposes it.
        /// </summary>
        private Transaction m_acTrans = null;

        /// <summary>
        /// Marker shown where the selected objects disagree; on OK a row still holding exactly this
        /// text leaves each attribute's own text unchanged.
        /// </summary>
        private readonly string m_DifferentValueString = "*Skiriasi*";

        public Dlg_BlockAttribRefEditor(SelectionSet BlockRefs, Transaction acTrans)
        {
            InitializeComponent();

            Quantity.Text = BlockRefs.Count.ToString();
            m_data = new ObservableCollection<BlockAttribRefDataRowViewModel>();

            m_acTrans = acTrans;

            //Idwsim, kad surasto pirma atributa ir bus pagal juos tvarkiusi
            Dictionary<string, ObjectIdCollection> firstRefs = new Dictionary<string, ObjectIdCollection>();
            string blockName = "";
            int nBlockRef = 0;
            bool differBlockName = false;
            foreach (SelectedObject item in BlockRefs)
            {
                nBlockRef += 1;
                var _br = m_acTrans.GetObject(item.ObjectId, OpenMode.ForRead) as BlockReference;
                // The first block seeds the tag map and the name that later blocks are compared
                // against.
                if (nBlockRef == 1)
                {
                    firstRefs = _br.GetAllAttribRefs(m_acTrans);
                    blockName = _br.OriginName();
                }
                else
                {
                    var bn = _br.OriginName();
                    // Once a differing name is seen the marker stays, so later comparisons are
                    // skipped.
                    if (!differBlockName && (blockName != bn))
                    {
                        blockName = m_DifferentValueString;
                        differBlockName = true;
                    }
                    
                    // Narrows firstRefs to the tags this block also has, and appends this block's
                    // attribute ids to each surviving tag. Removing inside foreach would break the
                    // enumeration, so the loop stops after one removal and restarts; ids added
                    // again on the restarted pass are skipped as duplicates by
                    // AddObjectIdCollection. Example: a first block with tags X and Y, and this
                    // block with only X, leaves X holding ids from both blocks and drops Y.
                    if (firstRefs.Count > 0)
                    {
                        var refs = _br.GetAllAttribRefs(m_acTrans);
                        bool removed;
                        do
                        {
                            removed = false;
                            foreach (var tag in firstRefs.Keys)
                            {
                                if (refs.ContainsKey(tag))
                                    firstRefs[tag].AddObjectIdCollection(refs[tag]);
                                else
                                {
                                    firstRefs.Remove(tag);
                                    removed = true;
                                    break;
                                }
                            }
                        } while (removed);
                    }

                    // With no common tags left and the names already differing, no later block can
                    // change the result, so the scan stops early.
                    if ((firstRefs.Count == 0) & differBlockName)
                        break;

                }
            }

            // Istraukiam atributus
            foreach (var fRef in firstRefs.Keys)
            {
                var row = new BlockAttribRefDataRowViewModel();
                row.AttribRefsIds = firstRefs[fRef];
                row.Tag = fRef;
                var strValue = "";
                // Ends as true when all references of the tag are visible, false when all are
                // invisible, and null when they mix.
                bool? anyVisible = null;
                // nBlockRef is reused here to count the attribute references of the current tag.
                nBlockRef = 0;
                
                bool differValue = false; // Reiksme skiriasi
                bool differVisibility = false; // Matomumas skiriasi
                foreach (ObjectId attrRefId in firstRefs[fRef])
                {
                    nBlockRef += 1;
                    var ar = (AttributeReference)m_acTrans.GetObject(attrRefId, OpenMode.ForRead);
                    if (nBlockRef == 1)
                    {
                        strValue = ar.TextString;
                        anyVisible = !ar.Invisible;
                    }
                    else
                    {
                        var tsValue = ar.TextString;
                        var anyV = !ar.Invisible;
                        // Example: texts A, A, B give the marker at the third reference, while A,
                        // A, A keep A.
                        if (!differValue && (strValue != tsValue))
                        {
                            strValue = m_DifferentValueString;
                            differValue = true;
                        }
                        if (!differVisibility)
                        {
                            if (anyVisible != anyV)
                            {
                                anyVisible = null;
                                differVisibility = true;
                            }
                        }
                    }
                    // Both results are settled once they differ, so the remaining references need
                    // not be read.
                    if (differValue && differVisibility)
                        break;
                }
                row.Visible = anyVisible;
                row.Value = strValue;
                m_data.Add(row);
            }

            dataGrid.DataContext = m_data;

            this.BlockName.Text = blockName;
        }

        /// <summary>
        /// Grid row. Tag, Value and Visible raise PropertyChanged only when the new value differs
        /// from the stored one. AttribRefsIds holds every attribute reference the row edits and
        /// raises no notification.
        /// </summary>
        public class BlockAttribRefDataRowViewModel : INotifyPropertyChanged
        {
            public ObjectIdCollection AttribRefsIds { get; set; }

            private string tag;
            private string value;
            private bool? visible;

            public string Tag
            {
                get { return tag; }
                set
                {
                    if (tag != value)
                    {
                        tag = value;
                        NotifyPropertyChanged("Tag");
                    }
                }
            }
            
            public string Value
            {
                get { return value; }
                set
                {
                    if (this.value != value)
                    {
                        this.value = value;
                        NotifyPropertyChanged("Value");
                    }
                }
            }

            public bool? Visible
            {
                get { return visible; }
                set
                {
                    if (visible != value)
                    {
                        visible = value;
                        NotifyPropertyChanged("Visible");
                    }
                }
            }

            #region INotifyPropertyChanged Members

            public event PropertyChangedEventHandler PropertyChanged;

            public void NotifyPropertyChanged(String propName)
            {
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
            #endregion
        }


        /// <summary>
        /// Writes each row to all of its attribute references. Objects are opened for read and
        /// upgraded only when a change is needed, so unchanged attributes are not modified. A Value
        /// equal to the marker leaves the text as it is, and a null Visible leaves each reference's
        /// visibility as it is.
        /// </summary>
        private void BtnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in m_data)
            {
                foreach (ObjectId attrRefId in item.AttribRefsIds)
                {
                    var ar = (AttributeReference)m_acTrans.GetObject(attrRefId, OpenMode.ForRead);
                    if (item.Value != m_DifferentValueString)
                    {
                        if (ar.TextString != item.Value)
                        {
                            ar.UpgradeOpen();
                            ar.TextString = item.Value;
                        }
                    }

                    var fv = item.Visible;
                    if (fv != null)
                    {
                        if ((bool)fv)
                        {
                            if (ar.Invisible)
                            {
                                // The text step above may already have upgraded this object, so
                                // the check avoids upgrading it a second time.
                                if (!ar.IsWriteEnabled)
                                    ar.UpgradeOpen();
                                ar.Invisible = false;
                            }
                        }
                        else
                        {
                            if (!ar.Invisible)
                            {
                                if (!ar.IsWriteEnabled)
                                    ar.UpgradeOpen();
                                ar.Invisible = true;
                            }
                        }
                    }
                } // Per tos pacios eilutes visus atributus
            } //Per visas eilutes uzpildytais

            // Closes without committing; the edits stay in the caller's transaction.
            this.Close();
        }

        private void Window_Activated(object sender, EventArgs e)
        {
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
        }
    }
}
