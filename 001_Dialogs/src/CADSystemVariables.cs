/*
 * Holds snapshots of drawing data for the commands: current-entity and hatch settings, attribute
 * and block reference values that can be reapplied to another block reference, an outer polyline
 * with its inner polylines for net area, and a per-point record. AttribRefParameters and
 * BlockRefParameters read through a caller's Transaction and write back the same way. The objects
 * passed to them must be open in a live transaction.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using System.Windows.Forms;
using static ZKada.MyCommands;

namespace ZKada
{
    /// <summary>
    /// A property bag only: nothing here reads or writes the system variables, so callers fill it
    /// and restore from it themselves.
    /// </summary>
    public struct CADSystemVariables
    {
        public ObjectId CLayer { get; set; }
        public ObjectId Celtype { get; set; }
        public double Celtscale { get; set; }
        public LineWeight Celweight { get; set; }
        public Autodesk.AutoCAD.Colors.Color Cecolor { get; set; }
        public Autodesk.AutoCAD.Colors.Transparency Cetransparency { get; set; }
        public double Thickness { get; set; }
        public string Hpname { get; set; }
        public double Hpang { get; set; }
        public short Hpassoc { get; set; }
        public double Hpscale { get; set; }
        public short Hpseparate { get; set; }
        public string Hptransparency { get; set; }
        public string Hplayer { get; set; }              // layer0 reiksme *Standartinis "0"
        public string Hpcolor { get; set; }
        public string Hpbackgroundcolor { get; set; }
    }

    /// <summary>
    /// Parametrai, saugantys tik tas Atributo nuorodos reikšmes, kurias būtina nukopijuoti perkeliant bloką į kitą brėžinį Ctrl+Shift+C.
    /// </summary>
    public struct AttribRefParameters
    {
        /// <summary>
        /// Copies the eight values once at construction. The getter-only properties keep the
        /// snapshot fixed, so it can still be applied after the source attribute is closed.
        /// </summary>
        public AttribRefParameters(AttributeReference AttribRef)
        {
            this.Position = AttribRef.Position;
            this.AlignmentPoint = AttribRef.AlignmentPoint;
            this.Rotation = AttribRef.Rotation;
            this.Height = AttribRef.Height;
            this.Justify = AttribRef.Justify;
            this.Invisible = AttribRef.Invisible;
            this.TextString = AttribRef.TextString;
            this.WidthFactor = AttribRef.WidthFactor;
        }

        public Point3d Position { get; }
        public Point3d AlignmentPoint { get; }
        public double Rotation { get; }
        public double Height { get; }
        public AttachmentPoint Justify { get; }
        public bool Invisible { get; }
        public string TextString { get; }
        public double WidthFactor { get; }

        /// <summary>
        /// The target attribute must be open for write. When it is locked in its block, its width,
        /// height, rotation, position and justification are kept, and only visibility and text are
        /// copied.
        /// </summary>
        public void SetAttributeReferenceParameters(AttributeReference ar)
        {

            if (!ar.LockPositionInBlock)
            {
                ar.WidthFactor = WidthFactor;
                ar.Height = Height;
                ar.Rotation = Rotation;
                ar.Position = Position;
                ar.Justify = Justify;
                // Justify is assigned first so this test sees the new justification. A base-left
                // attribute is placed by Position alone, so the alignment point is written only
                // for other justifications.
                if (ar.Justify != AttachmentPoint.BaseLeft)
                    ar.AlignmentPoint = AlignmentPoint;
            }
            ar.Invisible = Invisible;

            ar.TextString = TextString;
        }

        /// <summary>
        /// Builds a free-standing DBText from the captured values. It is not added to any database,
        /// so the caller must append it to a block table record and to the transaction.
        /// </summary>
        public DBText NewDBText()
        {
            DBText textObject = new DBText();
            textObject.Justify = Justify;

            // Follows the same rule as above: base-left text is anchored by Position, and any
            // other justification by AlignmentPoint. The other point is not set.
            if (textObject.Justify == AttachmentPoint.BaseLeft)
                textObject.Position = Position;
            else
                textObject.AlignmentPoint = AlignmentPoint;

            textObject.TextString = this.TextString;
            textObject.Height = Height;
            textObject.WidthFactor = WidthFactor;
            textObject.Rotation = Rotation;

            return textObject;
        }
    }

    public struct BlockRefParameters
    {

        /// <summary>
        /// Every attribute of BlockRef is opened for read through acTrans, so the transaction must
        /// still be active.
        /// </summary>
        public BlockRefParameters(BlockReference BlockRef, Transaction acTrans)
        {
            this.BlockTransform = BlockRef.BlockTransform;

            this.AttribRefParams = new Dictionary<string, AttribRefParameters>();

            foreach (ObjectId id in BlockRef.AttributeCollection)
            {
                var AttribRef = (AttributeReference)acTrans.GetObject(id, OpenMode.ForRead);
                var ARParams = new AttribRefParameters(AttribRef);

                string Tag = AttribRef.Tag;

                // Tags can repeat within one reference, and a later attribute replaces the earlier
                // one. For tags A, B, A the dictionary holds two entries, and A carries the values
                // of the last attribute.
                if (!this.AttribRefParams.ContainsKey(Tag))
                {
                    this.AttribRefParams.Add(Tag, ARParams);
                }
                else
                {
                    this.AttribRefParams[Tag] = ARParams;
                }
            }

            this.BlockRefDynPropColl = BlockRef.DynamicBlockReferencePropertyCollection;
            this.IsDynamicBlock = BlockRef.IsDynamicBlock;
        }

        public Matrix3d BlockTransform { get; }

        public Dictionary<string, AttribRefParameters> AttribRefParams { get; }

        public bool IsDynamicBlock { get; }

        public DynamicBlockReferencePropertyCollection BlockRefDynPropColl { get; }

        /// <summary>
        /// Perkelia aktyvaus sutnyje Atribute reikšmes, aukščius, ir matomumus. 
        /// </summary>
        /// <param name="PasteBlkRef"></param>
        public void CopyAttribRefsValueHeightVisibility(BlockReference PasteBlkRef, Transaction acTrans)
        {
            //Jei Možaikinio nuorodoje yra keletas ta paties pavadinimo atributų, nupijuojamos visu jų reikšmės.
            var atributes = PasteBlkRef.GetAllAttribRefs(acTrans);
            // Only tags found in both the captured block and the pasted one are touched. Every
            // attribute under a shared tag gets the same text, height and visibility, while
            // position, rotation and width stay as placed.
            foreach (string Tag in atributes.Keys)
            {
                if (AttribRefParams.ContainsKey(Tag))
                {
                    var attRefParams = AttribRefParams[Tag];
                    foreach (ObjectId id in atributes[Tag])
                    {
                        AttributeReference newAttRef = (AttributeReference)acTrans.GetObject(id, OpenMode.ForWrite);
                        newAttRef.TextString = attRefParams.TextString;
                        newAttRef.Height = attRefParams.Height;
                        newAttRef.Invisible = attRefParams.Invisible;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Išorinis polilinijų kontūras ir jo vidiniai kontūrai.
    /// </summary>
    public struct PolylinesPolygon
    {
        /// <summary>
        /// Both ids must refer to Polyline objects, or the casts in Area fail. InnerPolylines must
        /// be set, even if empty.
        /// </summary>
        public ObjectId OuterPolyline;
        public ObjectIdCollection InnerPolylines;
        /// <summary>
        /// Apskaičiuoja kontūro (OuterPolyline) plotą atėmus vidinių kontūrų (InnerPolylines) plotą.
        /// </summary>
        /// <param name="acTrans"></param>
        /// <param name="Precision">Apkvalinimo tikslumas. Gali būtai toks pats, kaip Area sisteminis kintamasis.</param>
        /// <returns></returns>
        public double Area(Transaction acTrans, int Precision = 0)
        {
            double OuterArea = 0; double InnerArea = 0;
            Polyline polyline = (Polyline)acTrans.GetObject(this.OuterPolyline, OpenMode.ForRead);
            // Each area is rounded before subtracting, rather than the net result. With Precision
            // 0, an outer area of 100.6 and two inner areas of 10.4 give 101 − 10 − 10 = 81, while
            // unrounded the net would be 79.8.
            OuterArea = Math.Round(polyline.Area, Precision);

            foreach (ObjectId id in this.InnerPolylines)
            {
                polyline = (Polyline)acTrans.GetObject(id, OpenMode.ForRead);
                InnerArea += Math.Round(polyline.Area, Precision);
            }

            // With no inner polylines the result is just the rounded outer area.
            return OuterArea - InnerArea;
        }
    }

    public class RibozenklisPosukis
    {
        public ObjectId ObjectId { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public int kriterijus { get; set; }
        public bool patikrintas { get; set; }
        public bool istrintas { get; set; }
        public string kodas { get; set; }
        public int nr { get; set; }

        /// <summary>
        /// A new instance starts with both flags false and nr at 10000. X, Y, kodas and kriterijus
        /// keep their default values until assigned.
        /// </summary>
        public RibozenklisPosukis()
        {
            patikrintas = false;
            istrintas = false;
            nr = 10000;
        }
    }

}
