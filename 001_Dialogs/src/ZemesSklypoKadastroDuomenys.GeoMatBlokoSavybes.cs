/*
 * Sets fixed drawing properties on the attribute definitions, texts and lines that make up a block
 * definition. Each helper changes the entity passed to it in place and does not add it to any
 * database. All three put the entity on layer 0 with colour, linetype and lineweight set to
 * ByBlock, so each inserted block reference decides how they look. Attributes and texts also share
 * the same layout: bottom-left justification, height 1, no rotation, width factor 0.8 and
 * annotative scaling.
 */
using Autodesk.AutoCAD.BoundaryRepresentation;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Windows;
using ClipperLib;
using Newtonsoft.Json;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System;
using System.ComponentModel;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using JalveBex;
using Autodesk.AutoCAD.ApplicationServices;
using ArcShapeFile;
using System.Security.Policy;
using ApplicationException = System.ApplicationException;

namespace ZKada
{
    public partial class ZemesSklypoKadastroDuomenys : INotifyPropertyChanged
    {
		private void GeoMatBlokoAtributoSavybes(ref AttributeDefinition att, string value)
		{
			att.Layer = "0";
			att.ColorIndex = 0; // colorbyblock
			att.Linetype = "ByBlock";
			att.LinetypeScale = 1;
			att.LineWeight = LineWeight.ByBlock;
			// Annotative entities are scaled by the drawing's annotation scale, so the height of 1
			// set below is a paper height, not a model-space size.
			att.Annotative = AnnotativeStates.True;

			att.Justify = AttachmentPoint.BottomLeft;
			att.Height = 1;
			att.Rotation = 0;
			att.WidthFactor = 0.8;
			att.Oblique = 0;

			// Preset means the attribute takes the value argument as its default without prompting
			// when the block is inserted, and Invisible keeps it hidden in the drawing.
			att.Preset = true;
			att.Invisible = true;
			att.Constant = false;
			att.Verifiable = false;
			att.LockPositionInBlock = false;
			att.TextString = value;
		}

		private void GeoMatBlokoTekstoSavybes(ref DBText txt, ObjectId StyleTblId)
		{
			txt.Layer = "0";
			txt.ColorIndex = 0;
			txt.Linetype = "ByBlock";
			txt.LinetypeScale = 1.0;
			txt.LineWeight = LineWeight.ByBlock;
			txt.Annotative = AnnotativeStates.True;

			txt.Justify = AttachmentPoint.BottomLeft;
			txt.Height = 1;
			txt.Rotation = 0;
			txt.WidthFactor = 0.8;
			txt.Oblique = 0;
			// Unlike the attribute helper, the text helper takes its text style from the caller
			// and leaves the text string unset.
			txt.TextStyleId = StyleTblId;
		}

		private void GeoMatBlokoLinijosSavybes(ref Line lin)
		{
			lin.Layer = "0";
			lin.ColorIndex = 0;
			lin.Linetype = "ByBlock";
			lin.LinetypeScale = 1.0;
			lin.LineWeight = LineWeight.ByBlock;
		}
    }
}
