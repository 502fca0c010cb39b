/*
 * Helpers that flatten AutoCAD geometry (polylines, mlines, hatch loops and arcs) into point lists
 * and ClipperLib integer paths, then use Clipper offsets and boolean operations for point-in-area
 * tests, hatch merging and hatch splitting. Arcs become chords through GetSamplePointsbyTolerance,
 * so every other flattening helper depends on its chord-height rule. Coordinates are multiplied by
 * a scale factor and stored as long integers, and the same factor must be used when paths are
 * turned back into hatch loops. Join and Split grow and shrink paths by the same small offset, so
 * nearly touching outlines merge and a cutting line leaves a real gap.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;
using System;
using ClipperLib;
using System.Linq;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace ZKada
{
    public static partial class Extensions
    {
        /// <summary>
        /// Removes the part of MainSegm that the projected extent of SubtractSegm covers and
        /// returns the pieces that remain (zero, one or two). The code uses 0 and 1 as the
        /// parameters of MainSegm's start and end points.
        /// </summary>
        public static List<LineSegment2d> GetSubtract(this LineSegment2d MainSegm, LineSegment2d SubtractSegm)
        {
            List<LineSegment2d> toReturn = new List<LineSegment2d>();
            // Both endpoints are mapped to MainSegm parameters and then swapped if needed, so the
            // subtracting segment's direction does not matter.
            double tS = MainSegm.GetParameterOf(SubtractSegm.StartPoint);
            double tE = MainSegm.GetParameterOf(SubtractSegm.EndPoint);
            if(tS > tE)
            {
                double tEmp = tS;
                tS = tE;
                tE = tEmp;
            }
            // Clamping keeps the removed range inside the main segment; a subtract segment that
            // covers the whole main segment ends with tS == 0 and tE == 1, matches no branch
            // below, and returns an empty list.
            if(tS < 0)
            {
                tS = 0; 
            }
            if(tE > 1)
            {
                tE = 1;
            }

            LineSegment2d l2d;
            // Example on a segment of length 10 with tS = 0.25 and tE = 0.6: the pieces are 0 to
            // 2.5 and 6 to 10. With tS = 0, only the tail 6 to 10 remains.
            if (tS > 0 && tE < 1)
            {
                l2d = new LineSegment2d(MainSegm.EvaluatePoint(0), MainSegm.EvaluatePoint(tS));
                // Pieces of 0.001 or shorter are dropped, so a removal that almost reaches an end
                // leaves no sliver.
                if(l2d.Length > 0.001)
                {
                    toReturn.Add(l2d);
                }
                l2d = new LineSegment2d(MainSegm.EvaluatePoint(tE), MainSegm.EvaluatePoint(1));
                if (l2d.Length > 0.001)
                {
                    toReturn.Add(l2d);
                }
            }
            else if(tS == 0 && tE < 1)
            {
                l2d = new LineSegment2d(MainSegm.EvaluatePoint(tE), MainSegm.EvaluatePoint(1));
                if (l2d.Length > 0.001)
                {
                    toReturn.Add(l2d);
                }
            }
            else if(tS > 0 && tE == 1)
            {
                l2d = new LineSegment2d(MainSegm.EvaluatePoint(0), MainSegm.EvaluatePoint(tS));
                if (l2d.Length > 0.001)
                {
                    toReturn.Add(l2d);
                }
            }
            return toReturn;
        }
        
        /// <summary>
        /// Flattens a hatch loop into a point list in which arcs are replaced by chord points
        /// within chordHeightTolerance. Bulged polyline loops and curve loops are handled
        /// separately, but each adds an arc's sample points without the last one, because that
        /// point is the next vertex or curve start.
        /// </summary>
        public static List<Point2d> ToPoints2d(this HatchLoop hloop, double chordHeightTolerance)
        {
            List<Point2d> toReturn = new List<Point2d>();
            List<Point2d> lp2d;
            int i = 0;
            if (hloop.IsPolyline)
            {
                BulgeVertexCollection bvc = hloop.Polyline;
                Point2d p0 = new Point2d();
                int l = bvc.Count;
                foreach (BulgeVertex bv in bvc)
                {
                    i++;
                    Point2d v = bv.Vertex;
                    double b = bv.Bulge;
                    if(i == 1)
                    {
                        p0 = v;
                    }
                    if (b != 0)
                    {
                        Point2d v2;
                        // The bulge on the last vertex describes the closing segment, so the arc
                        // then runs back to the first vertex p0.
                        if(i<l)
                        {
                            v2 = bvc[i].Vertex;
                        }
                        else
                        {
                            v2 = p0;
                        }
                        lp2d = new CircularArc2d(v, v2, b, false).GetSamplePointsbyTolerance(chordHeightTolerance);
                        // The last sample equals v2, which the next vertex adds itself. For the
                        // closing arc this means p0 is not repeated at the end.
                        for (int k = 0; k <= lp2d.Count - 2; k++)
                        {
                            toReturn.Add(lp2d[k]);
                        }
                    }
                    else
                    {
                        toReturn.Add(v);
                    }                       
                }
            }
            else
            {
                // In a curve loop, each line segment adds only its start point, and each arc adds
                // its samples without the end point. Curves of any other type add no points here,
                // except for the final end point when they are last.
                Curve2dCollection c2dc = hloop.Curves;
                i = 0;
                int l = c2dc.Count;
                foreach (Curve2d c2d in c2dc)
                {
                    i++;
                    if (c2d is CircularArc2d)
                    {
                        lp2d = ((CircularArc2d)c2d).GetSamplePointsbyTolerance(chordHeightTolerance);
                        for (int k = 0; k <= lp2d.Count - 2; k++)
                        {
                            toReturn.Add(lp2d[k]);
                        }
                        // A loop made of one arc (a full circle) has no following curve to supply
                        // the end point, so the final sample is kept here, and the check below
                        // skips the end point so it is not added twice.
                        if(l == 1)
                        {
                            toReturn.Add(lp2d[lp2d.Count - 1]);
                        }
                    }
                    if (c2d is LineSegment2d)
                    {
                        toReturn.Add(c2d.StartPoint);
                    }
                    // The last curve's end point closes the list. For a closed loop this usually
                    // repeats the first point.
                    if (i == l && !(l == 1 && c2d is CircularArc2d))
                    {
                        toReturn.Add(c2d.EndPoint);
                    }
                }
            }
            // For loops flagged NotClosed, the first point is appended unless the list already
            // ends on it, so the result always forms a closed ring.
            if (hloop.LoopType.HasFlag(HatchLoopTypes.NotClosed))
            {
                if (!toReturn[0].Equals(toReturn[toReturn.Count - 1]))
                {
                    toReturn.Add(toReturn[0]);
                }
            }
            return toReturn;
        }

        /// <summary>
        /// Returns the negation of IsExternal, so it is true only for an even loop type that has
        /// the Outermost flag set.
        /// </summary>
        public static bool IsOutermost(this HatchLoop hloop)
        {
            
            return ! IsExternal(hloop);
        }

        /// <summary>
        /// Reads the loop-type flags as an integer. An odd value means the lowest flag bit is set.
        /// </summary>
        public static bool IsExternal(this HatchLoop hloop)
        {                      
                int loopType = (int)hloop.LoopType;
                // True when the lowest bit is set, or when the Outermost bit is clear (the r == 0
                // test is redundant there). Example: a value with only the Outermost and Polyline
                // flags is even and has Outermost set, so the method returns false.
                int r = loopType % 2;
                if (r != 0 || 
                    ((loopType & (int)HatchLoopTypes.Outermost) == 0 && r == 0)                  
                    )
                {
                    return true;
                }
            return false;
        }

        /// <summary>
        /// Builds a new lightweight polyline through the mline's vertices, projected to XY with
        /// zero bulge and width. It copies the closed state, colour, lineweight, linetype scale and
        /// layer. The result is not added to any database.
        /// </summary>
        public static Polyline ToPolyline(this Mline mline)
        {
            Polyline toReturn = new Polyline();
            int l = mline.NumberOfVertices;

            for (int i = 0; i <= l - 1; i++)
            {
                Point3d v = mline.VertexAt(i);
                Point2d v2 = new Point2d(v.X, v.Y);
                toReturn.AddVertexAt(i, v2, 0, 0, 0);
            }
            toReturn.Closed = mline.IsClosed;
            toReturn.ColorIndex = mline.ColorIndex;
            toReturn.LineWeight = mline.LineWeight;
            toReturn.LinetypeScale = mline.LinetypeScale;
            toReturn.Layer = mline.Layer;
            return toReturn;
        }

        /// <summary>
        /// Same vertex copy, but only the linetype scale is carried over. The polyline is appended
        /// to CurSpace and registered with acTrans, so CurSpace must be open for write inside that
        /// transaction.
        /// </summary>
        public static Polyline ToPolyline(this Mline mline, Transaction acTrans, BlockTableRecord CurSpace)
        {
            Polyline toReturn = new Polyline();
            toReturn.LinetypeScale = mline.LinetypeScale;
            int l = mline.NumberOfVertices;

            for (int i = 0; i <= l - 1; i++)
            {
                Point3d v = mline.VertexAt(i);
                Point2d v2 = new Point2d(v.X, v.Y);
                toReturn.AddVertexAt(i, v2, 0, 0, 0);
            }
            toReturn.Closed = mline.IsClosed;
            CurSpace.AppendEntity(toReturn);
            acTrans.AddNewlyCreatedDBObject(toReturn, true);
            return toReturn;
        }

        /// <summary>
        /// Replaces pline with a curve-fitted copy. The lightweight polyline is converted to a
        /// Polyline2d because the CurveFit call used here is available on that type, and the fitted
        /// result is converted back into a new lightweight polyline.
        /// </summary>
        public static Polyline ToFitPolyline(this Polyline pline, Transaction acTrans, BlockTableRecord CurSpace)
        {
            Polyline toReturn = new Polyline();
            Polyline2d pline2d = pline.ConvertTo(false);
            pline2d.CurveFit();
            toReturn.ConvertFrom(pline2d, false);

            // The temporary Polyline2d was never added to the database, so it is disposed here.
            pline2d.Dispose();
            CurSpace.AppendEntity(toReturn);
            acTrans.AddNewlyCreatedDBObject(toReturn, true);
            // The new polyline is already appended and registered when the link value is copied
            // onto it. An empty link string means there is nothing to copy.
            string linkGuid = GetLinkGuid(pline, acTrans);
            if(linkGuid.Length > 0)
            {
                SaveLinkGuid(toReturn, acTrans, linkGuid);
            }
            // The source is erased, so pline must be writable in acTrans and must not be used by
            // the caller after this call.
            pline.Erase();
            return toReturn;
        }
        /// <summary>
        /// Removes consecutive duplicate vertices one at a time, restarting the scan after each
        /// removal because indices shift. If the last vertex equals the first, it is removed and
        /// the polyline is marked closed. Example: A,B,B,C,A becomes A,B,C,A and then A,B,C closed.
        /// </summary>
        public static void WeedDuplicateVertices(this Polyline pline, Transaction acTrans)
        {
            bool removed = true;
            while(removed)
            {
                removed = false;
                int l = pline.NumberOfVertices - 1;
                int k = 0;
                Point2d lv = pline.GetPoint2dAt(0);
                for (int i = 0; i <= l; i++)
                {
                    k++;
                    Point2d v = pline.GetPoint2dAt(i);
                    // Every vertex except the last is compared with its successor. The last vertex
                    // is compared with the first vertex, held in lv.
                    if (i < l)
                    {
                        if (pline.GetPoint2dAt(k).Equals(v))
                        {
                            pline.RemoveVertexAt(k);
                            removed = true;
                            break;
                        }
                    }
                    else
                    {
                        // Removing the closing duplicate does not set removed, so the loop stops
                        // after this pass.
                        if(v.Equals(lv))
                        {
                            pline.RemoveVertexAt(i);
                            pline.Closed = true;
                        }
                    }
                }
            }  
        }

        /// <summary>
        /// Flattens every arc segment in place. The bulge is set to zero, and the inner sample
        /// points are inserted after the arc's start vertex. Each vertex is visited, including the
        /// last, whose segment is the closing one on a closed polyline.
        /// </summary>
        public static void RemoveBulges(this Polyline pline, double chordHeightTolerance ) 
        {
            
            int i = -1;
            int l;
            do
            {
                i++;
                if (pline.GetSegmentType(i) == SegmentType.Arc)
                {
                    List<Point2d> pnList = pline.GetArcSegment2dAt(i).GetSamplePointsbyTolerance(chordHeightTolerance);
                    pline.SetBulgeAt(i, 0);
                    // The first and last samples are the existing segment endpoints, so only the
                    // inner points are inserted. i is advanced past each insertion so the new
                    // straight segments are not tested again.
                    for (int k = 1; k <= pnList.Count - 2; k++)
                    {
                        i = i + 1;
                        pline.AddVertexAt(i, pnList[k], 0, 0, 0);
                    }
                }
                // The vertex count is re-read on each pass because insertions lengthen the
                // polyline.
                l = pline.NumberOfVertices - 1;
            } while (i < l);
        }

        /// <summary>
        /// Returns the polyline's vertices with arcs expanded into chord points. When the polyline
        /// is closed and IfClosedStartEndPointsEquals is true, the start point is appended again so
        /// the first and last entries are equal.
        /// </summary>
        public static List<Point2d> ToPoint2dList(this Polyline pline, double chordHeightTolerance, bool IfClosedStartEndPointsEquals)
        {
            List<Point2d> toReturn = new List<Point2d>();
            Point2d p0 = Point2d.Origin;
            {
                int s = pline.NumberOfVertices;
                double b;
                for (int i = 0; i <= s - 1; i++)
                {
                    b = pline.GetBulgeAt(i);
                    Point2d v = pline.GetPoint2dAt(i);
                    if (i == 0)
                    {
                        p0 = v;
                    }

                    if (b != 0)
                    {
                        Point2d v2;
                        if (i < s - 1)
                        {
                            v2 = pline.GetPoint2dAt(i + 1);
                        }
                        else
                        {
                            // On an open polyline the last vertex's bulge describes no segment, so
                            // only the vertex is kept.
                            if (pline.Closed == false)
                            {
                                toReturn.Add(v);
                                continue;
                            }
                            else
                            {
                                v2 = p0;

                            }
                        }
                        CircularArc2d ca2d = new CircularArc2d(v, v2, b, false);
                        toReturn.AddRange(ca2d.GetSamplePointsbyTolerance(chordHeightTolerance));
                        toReturn.RemoveAt(toReturn.Count - 1); //paskutini taska reikia naikinti
                    }
                    else
                    {
                        toReturn.Add(v);
                    }

                    // This runs after the closing arc's points, so the repeated start point lands
                    // at the very end of the list.
                    if (i == s - 1 && pline.Closed && IfClosedStartEndPointsEquals)
                    {
                        toReturn.Add(p0);
                    }

                }
            }
            return toReturn;
        }

        /// <summary>
        /// Returns false and shows promt_jei_ne as an alert at the first vertex whose X or Y
        /// differs from its value rounded to two decimals. Example: X = 3.14159 differs from 3.14,
        /// so that vertex fails.
        /// </summary>
        public static bool yra_suapvalinta(this Polyline riba, string promt_jei_ne)
            
        {
            for (int i = 0; i <= riba.NumberOfVertices - 1; i++)
            {
                Point2d v = riba.GetPoint2dAt(i);
                if (v.X != Math.Round(v.X, 2) || v.Y != Math.Round(v.Y, 2))
                {
                    Application.ShowAlertDialog(promt_jei_ne);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Ar taškas yra uždaroje polilinijoje (ar ant jos ribos). Teigiama tolerancija ribą praplečia, neigiama – susiaurina.
        /// </summary>
        public static bool IsInClosedPolyline(this Point2d pt, Polyline OuterPolyline, double tolerance)
        {
            // Coordinates are scaled by 100000 into integers, and the polyline path uses only its
            // vertices, so bulged segments are treated as straight chords.
            const long m = 100000;
            List<List<IntPoint>> konturai = new List<List<IntPoint>> { OuterPolyline.ToClippPath(m) };
            // A miter offset of tolerance × m grows the outline (positive) or shrinks it
            // (negative). Example: a tolerance of 0.01 offsets by 1000 integer units. A shrink can
            // split the outline into several paths or remove it entirely.
            if (tolerance != 0)
            {
                ClipperOffset co = new ClipperOffset();
                co.AddPaths(konturai, JoinType.jtMiter, EndType.etClosedPolygon);
                co.Execute(ref konturai, tolerance * m);
            }
            // PointInPolygon returns 0 when the point is outside and a nonzero value when it is
            // inside or on the boundary, so points on the edge count as contained. If every path
            // vanished, the result is false.
            return konturai.Exists(k => Clipper.PointInPolygon(ToIntPoint(pt, m), k) != 0);
        }

        /// <summary>
        /// The point must lie within the outer polyline, grown by tolerance, and must not lie
        /// inside any inner polyline, shrunk by tolerance. This means points within tolerance of a
        /// hole's edge still count as on the polygon.
        /// </summary>
        public static bool IsOnPolylinesPolygon(this Point2d p, PolylinesPolygon pp, Transaction acTrans, double tolerance)
        {
            if (!p.IsInClosedPolyline((Polyline)acTrans.GetObject(pp.OuterPolyline, OpenMode.ForRead), tolerance)) return false;
            foreach (ObjectId id in pp.InnerPolylines)
            {
                // Each inner polyline is opened for read in acTrans, so acTrans must be active
                // when this runs.
                if (p.IsInClosedPolyline((Polyline)acTrans.GetObject(id, OpenMode.ForRead), -tolerance)) return false;
            }
            return true;
        }

        /// <summary>
        /// Scales and rounds to the nearest integer. Example: (1.234567, 2) with 100000 gives
        /// (123457, 200000).
        /// </summary>
        public static IntPoint ToIntPoint(Point2d p, long DoubleToLongMultiplier)
        {
            return new IntPoint((long)Math.Round(p.X * DoubleToLongMultiplier), (long)Math.Round(p.Y * DoubleToLongMultiplier));
        }

        /// <summary>
        /// The Z value is dropped here, and ToPoint3d below puts the point at Z = 0.
        /// </summary>
        public static Point2d ToPoint2d(this Point3d p) => new Point2d(p.X, p.Y);

        public static Point3d ToPoint3d(this Point2d p) => new Point3d(p.X, p.Y, 0);

        /// <summary>
        /// Lanko taškai nuo pradžios iki pabaigos, kad stygos aukštis neviršytų tolerancijos.
        /// </summary>
        public static List<Point2d> GetSamplePointsbyTolerance(this CircularArc2d arc, double chordHeightTolerance)
        {
            // Chord height (sagitta) for a sub-angle θ is r(1 − cos(θ/2)), so the largest θ
            // allowed by the tolerance is 2·acos(1 − h/r).
            double r = arc.Radius;
            double kampas = arc.IncludedAngle;
            int n = 1;
            if (chordHeightTolerance > 0 && chordHeightTolerance < r)
            {
                // Example: r = 10 and h = 0.01 give θ ≈ 0.0894, so a quarter arc (≈1.5708) needs
                // ceil(17.56) = 18 segments, which is 19 points. A tolerance that is zero or less,
                // or not below the radius, leaves n = 1, meaning only the start and end points.
                n = Math.Max(1, (int)Math.Ceiling(kampas / (2 * Math.Acos(1 - chordHeightTolerance / r))));
            }
            // Angles are measured from the start point, and the IsClockWise flag sets the sweep
            // direction.
            double a0 = Math.Atan2(arc.StartPoint.Y - arc.Center.Y, arc.StartPoint.X - arc.Center.X);
            double kryptis = arc.IsClockWise ? -1 : 1;
            List<Point2d> taskai = new List<Point2d> { arc.StartPoint };
            // Only the inner points are computed. The exact StartPoint and EndPoint are used at
            // the two ends, so neighbouring segments join without rounding drift.
            for (int k = 1; k < n; k++)
            {
                double a = a0 + kryptis * kampas * k / n;
                taskai.Add(new Point2d(arc.Center.X + r * Math.Cos(a), arc.Center.Y + r * Math.Sin(a)));
            }
            taskai.Add(arc.EndPoint);
            return taskai;
        }

        /// <summary>
        /// Centres the current view on the XY midpoint of ext and sets the view height and width to
        /// the extents' size.
        /// </summary>
        public static void Zoom(Autodesk.AutoCAD.EditorInput.Editor ed, Extents3d ext)
        {
            ViewTableRecord view = ed.GetCurrentView();
            view.CenterPoint = new Point2d((ext.MinPoint.X + ext.MaxPoint.X) / 2, (ext.MinPoint.Y + ext.MaxPoint.Y) / 2);
            view.Height = ext.MaxPoint.Y - ext.MinPoint.Y;
            view.Width = ext.MaxPoint.X - ext.MinPoint.X;
            ed.SetCurrentView(view);
        }

        /// <summary>
        /// True only when every vertex of InnerPolyline passes the point test against
        /// OuterPolyline. Edges and bulges between vertices are not tested.
        /// </summary>
        public static bool IsInClosedPolyline(this Polyline InnerPolyline, Polyline OuterPolyline, double tolerance)
        {
            bool toReturn = true;
            for (int i = 0; i <= InnerPolyline.NumberOfVertices - 1; i++)
            {
                if (!IsInClosedPolyline(InnerPolyline.GetPoint2dAt(i), OuterPolyline, tolerance))
                {
                    toReturn = false;
                    break;
                }
            }
            return toReturn;
        }

        /// <summary>
        /// Converts vertices only (bulges ignored) to rounded integer points. A closed polyline
        /// gets its first point appended unless the path already ends on it.
        /// </summary>
        public static List<IntPoint> ToClippPath(this Polyline pline, long DoubleToLongMultiplier = 100000)
        {
            List<IntPoint> ipList = new List<IntPoint>();
            for (int i = 0; i <= pline.NumberOfVertices - 1; i++)
            {
                ipList.Add(ToIntPoint(pline.GetPoint2dAt(i), DoubleToLongMultiplier));
            }
            if (pline.Closed && ipList[0] != ipList[ipList.Count - 1])
            {
                ipList.Add(ipList[0]);
            }
            return ipList;
        }

        /// <summary>
        /// Clipper.Orientation is true for a positive signed area, which is counterclockwise when Y
        /// points up.
        /// </summary>
        public static bool Orientation(this Polyline pol)
        {
            return Clipper.Orientation(pol.ToClippPath());
        }

        /// <summary>
        /// Converts each hatch loop to an integer path and orients it for non-zero filling: outer
        /// boundaries get positive orientation and holes get negative. A lone loop is always made
        /// positive.
        /// </summary>
        public static List<List<IntPoint>> ToClippPaths(this Hatch H, long DoubleToLongMultiplier = 100000)
        {
            List<List<IntPoint>> toReturn = new List<List<IntPoint>>();
            int l = H.NumberOfLoops;
            if (l == 1)
            {
                List<IntPoint> cPath = H.GetLoopAt(0).ToClippPath(DoubleToLongMultiplier);
                if (!Clipper.Orientation(cPath)) cPath.Reverse();
                toReturn.Add(cPath);
            }
            else
            {
                /// kai keli hatch apribojimai, tai jie gali buti ir vienas prie kito uzdeti      
                List<IntPoint> cPathOutterMost = new List<IntPoint>();
                // Outter1 means the next External loop starts a new outer boundary. Inner1
                // alternates the non-external, non-Outermost loops between positive and negative.
                bool Outter1 = true;
                bool Inner1 = true;
                for (int i = 0; i < l; i++)
                {
                    HatchLoop hl = H.GetLoopAt(i);
                    List<IntPoint> cPath = hl.ToClippPath(DoubleToLongMultiplier);
                    bool isPositiveOrientation = Clipper.Orientation(cPath);
                    bool f = hl.LoopType.HasFlag(HatchLoopTypes.External);
                    bool inn = hl.LoopType.HasFlag(HatchLoopTypes.Outermost);
                    bool notClosed = hl.LoopType.HasFlag(HatchLoopTypes.NotClosed);

                    // For External loops, the first of a run becomes the reference outer path. A
                    // later External loop becomes a hole (negative) when IsInClipperPolygon is
                    // true for it against the reference. Otherwise it becomes the new positive
                    // reference. Example: A, then B inside A, then C outside A gives A positive, B
                    // negative, C positive, and C becomes the reference.
                    if (f)
                    {
                        if (Outter1)
                        {
                            if (!isPositiveOrientation) cPath.Reverse();
                            cPathOutterMost = cPath;
                            Outter1 = false;
                        }
                        else
                        {
                            if (IsInClipperPolygon(cPath, cPathOutterMost))
                            {
                                if (isPositiveOrientation) cPath.Reverse();
                            }
                            else
                            {
                                if (!isPositiveOrientation) cPath.Reverse();
                                cPathOutterMost = cPath;
                            }
                        }
                    }
                    else
                    {
                        // A non-external Outermost loop resets Outter1, so the next External loop
                        // starts a fresh run.
                        if (inn)
                        {
                            Outter1 = true;
                            // Outermost loops are positive when flagged NotClosed and negative
                            // otherwise.
                            if (notClosed)
                            {
                                if (!isPositiveOrientation) cPath.Reverse();
                            }
                            else
                            {
                                if (isPositiveOrientation) cPath.Reverse();
                            }
                        }
                        else
                        {
                            // Example: three such loops in a row get positive, negative and
                            // positive orientation.
                            if (Inner1)
                            {
                                if (!isPositiveOrientation) cPath.Reverse();
                                Inner1 = false;
                            }
                            else
                            {
                                if (isPositiveOrientation) cPath.Reverse();
                                Inner1 = true;
                            }
                        }
                    }
                    toReturn.Add(cPath);
                }
            }
            return toReturn;
        }

        /// <summary>
        /// Flattens the loop with a fixed 0.001 chord tolerance. Clipper's IntPoint double
        /// constructor truncates toward zero instead of rounding as ToIntPoint does.
        /// </summary>
        public static List<IntPoint> ToClippPath(this HatchLoop hl, long DoubleToLongMultiplier = 100000)
        {
            List<IntPoint> toReturn = new List<IntPoint>();
            List<Point2d> pnts = hl.ToPoints2d(0.001);
            foreach (Point2d pn in pnts)
            {
                toReturn.Add(new IntPoint(pn.X * DoubleToLongMultiplier, pn.Y * DoubleToLongMultiplier));
            }
            return toReturn;
        }

        /// <summary>
        /// Merges H with the hatches in HatchIdColl and rewrites H's loops with the union. It
        /// returns true only when H was changed. The other hatches are only read. When the union
        /// has several separate polygons, H is changed only if EnableMultiPolygon is true.
        /// </summary>
        public static bool Join(this Hatch H, ObjectIdCollection HatchIdColl, Transaction acTrans,  bool EnableMultiPolygon)
        {
            bool toReturn = false;
            bool multiPoly = false;

            // A scale of 1e9 keeps sub-micro precision. Offsetting by 0.0005 drawing units (500000
            // integer units) lets outlines separated by gaps of about 0.001 merge. Clipper's
            // integer range limits coordinates to roughly 4.6e9 drawing units at this scale.
            long DoubleToLongMultiplier = 1000000000;
            double offset = DoubleToLongMultiplier * 0.0005;

            List<List<IntPoint>> pth = H.ToClippPaths(DoubleToLongMultiplier);
            // The constructor's miter limit of 2 is overridden to 50 so sharp corners stay mitered
            // instead of being squared off.
            ClipperOffset coff_Background = new ClipperOffset(2, 0.25);
            coff_Background.MiterLimit = 50;
            coff_Background.AddPaths(pth, JoinType.jtMiter, EndType.etClosedPolygon);
            List<List<IntPoint>> pt = new List<List<IntPoint>>();
            // Growing every input by the offset before the union, then shrinking the result by the
            // same offset, closes hairline gaps while keeping the outer size.
            coff_Background.Execute(ref pt, offset);

            Clipper cpr = new Clipper();
            cpr.AddPaths(pt, PolyType.ptSubject, true);

            List<List<IntPoint>> pth2;
            foreach (ObjectId hId in HatchIdColl)
            {
                pth2 = ((Hatch)acTrans.GetObject(hId, OpenMode.ForRead)).ToClippPaths(DoubleToLongMultiplier);

                // The offset object is reused, so Clear is needed before adding each hatch.
                // Without it, earlier paths would be offset again and added twice.
                coff_Background.Clear();
                coff_Background.AddPaths(pth2, JoinType.jtMiter, EndType.etClosedPolygon);
                List<List<IntPoint>> pt2 = new List<List<IntPoint>>();
                coff_Background.Execute(ref pt2, offset);
                cpr.AddPaths(pt2, PolyType.ptClip, true);
            }

            List<List<IntPoint>> pt3 = new List<List<IntPoint>>();
            // NonZero filling follows the orientation rules set in ToClippPaths.
            cpr.Execute(ClipType.ctUnion, pt3, PolyFillType.pftNonZero);

            if (pt3.Count > 0)
            {
                coff_Background.Clear();
                coff_Background.AddPaths(pt3, JoinType.jtMiter, EndType.etClosedPolygon);
                PolyTree prtr3 = new PolyTree();
                // The shrink writes into a PolyTree so ToHatchLoops can read the outer and hole
                // nesting and report through multiPoly whether there are several outer polygons.
                coff_Background.Execute(ref prtr3, -offset);
                HashSet<HatchLoop> hslg = prtr3.ToHatchLoops(out multiPoly, DoubleToLongMultiplier);
                if(hslg.Count > 0)
                {
                    // The condition reduces to: the result is one polygon, or multipolygons are
                    // allowed.
                    if (multiPoly == false || (multiPoly == true && EnableMultiPolygon == true))
                    {
                        if (!H.IsWriteEnabled)
                            H.UpgradeOpen();
                        int lp = H.NumberOfLoops;
                        H.Associative = false;
                        // Loop 0 is removed lp times because each removal shifts the remaining
                        // loops down. Association is turned off before the loops are replaced, and
                        // EvaluateHatch rebuilds the fill afterwards.
                        for (int i = 0; i < lp; i++)
                        {
                            H.RemoveLoopAt(0);
                        }

                        foreach (HatchLoop hlp in hslg)
                        {
                            H.AppendLoop(hlp);
                        }
                        H.EvaluateHatch(true);
                        toReturn = true;
                    }
                }
            }
            return toReturn;
        }

        /// <summary>
        /// Splits H's loops into groups keyed 0, 1, 2… in the order they are created. Each group
        /// starts with a loop rebuilt as External and holds the following loops rebuilt as
        /// Outermost. All loops are round-tripped through integer paths at a scale of 1e9 into
        /// polyline loops.
        /// </summary>
        public static Dictionary<int, HashSet<HatchLoop>> GetSingleHatchLoopGroups(this Hatch H)
        {
            Dictionary<int, HashSet<HatchLoop>> toReturn = new Dictionary<int, HashSet<HatchLoop>>();
            long DoubleToLongMultiplier = 1000000000;
            int l = H.NumberOfLoops;           
            
            /// kai keli hatch apribojimai, tai jie gali buti ir vienas prie kito uzdeti      
            List<IntPoint> cPathOutterMost = new List<IntPoint>();
            bool Outter1 = true;
            bool Inner1 = true;
            // The state logic matches ToClippPaths, but here the outcome is grouping instead of
            // orientation. An External loop inside the current reference joins the last group, and
            // one outside starts a new group.
            for (int i = 0; i < l; i++)
            {
                HatchLoop hl = H.GetLoopAt(i);
                List<IntPoint> cPath = hl.ToClippPath(DoubleToLongMultiplier);
                bool f = hl.LoopType.HasFlag(HatchLoopTypes.External);
                bool inn = hl.LoopType.HasFlag(HatchLoopTypes.Outermost);

                if (f)
                {
                    if (Outter1)
                    {
                        HashSet<HatchLoop> lastExternal = new HashSet<HatchLoop>();
                        HatchLoop hatchLoop = cPath.ToHatchLoop(HatchLoopTypes.External | HatchLoopTypes.Polyline, DoubleToLongMultiplier);
                        lastExternal.Add(hatchLoop);
                        // Keys.Count is the next free key, and Keys.Count − 1 is the most recent
                        // group.
                        toReturn.Add(toReturn.Keys.Count, lastExternal);
                        cPathOutterMost = cPath;
                        Outter1 = false;
                    }                       
                    else
                    {
                        if (IsInClipperPolygon(cPath, cPathOutterMost))
                        {                           
                            HatchLoop hatchLoop = cPath.ToHatchLoop(HatchLoopTypes.Outermost | HatchLoopTypes.Polyline, DoubleToLongMultiplier);
                            toReturn[toReturn.Keys.Count - 1].Add(hatchLoop);                              
                        }
                        else
                        {
                            HashSet<HatchLoop> lastExternal = new HashSet<HatchLoop>();
                            HatchLoop hatchLoop = cPath.ToHatchLoop(HatchLoopTypes.External | HatchLoopTypes.Polyline, DoubleToLongMultiplier);
                            lastExternal.Add(hatchLoop);
                            toReturn.Add(toReturn.Keys.Count, lastExternal);
                            cPathOutterMost = cPath;
                        }
                    }
                }
                else
                {
                    // An Outermost loop joins the most recent group only if a group exists.
                    // Otherwise it falls through to the alternating branch and can start a group.
                    if (inn && toReturn.Count > 0)
                    {
                        Outter1 = true;
                        HatchLoop hatchLoop = cPath.ToHatchLoop(HatchLoopTypes.Outermost | HatchLoopTypes.Polyline, DoubleToLongMultiplier);
                        toReturn[toReturn.Keys.Count - 1].Add(hatchLoop);
                    }
                    else
                    {
                        // Loops that are neither External nor grouped above alternate: the first
                        // starts a new group and the next joins it.
                        if (Inner1)
                        {
                            HashSet<HatchLoop> lastInner = new HashSet<HatchLoop>();
                            HatchLoop hatchLoop = cPath.ToHatchLoop(HatchLoopTypes.External | HatchLoopTypes.Polyline, DoubleToLongMultiplier);
                            lastInner.Add(hatchLoop);
                            toReturn.Add(toReturn.Count, lastInner);
                            Inner1 = false;
                        }                            
                        else
                        {
                            HatchLoop hatchLoop = cPath.ToHatchLoop(HatchLoopTypes.Outermost | HatchLoopTypes.Polyline, DoubleToLongMultiplier);
                            toReturn[toReturn.Keys.Count - 1].Add(hatchLoop);
                            Inner1 = true;
                        }                          
                    }
                }                               
            }           
            return toReturn;
        }
        /// <summary>
        /// Cuts H along poly and returns new Hatch objects, one per resulting piece. H is not
        /// modified. The new hatches hold only their loops with Associative set to false, and they
        /// are not added to any space here.
        /// </summary>
        public static List<Hatch> Split(this Hatch H, Polyline poly, Transaction acTrans)
        {
            List<Hatch> toReturn = new List<Hatch>();

            long DoubleToLongMultiplier =  1000000000;
            // The offset is 0.0005 drawing units at a scale of 1e9, as in Join.
            double offset = DoubleToLongMultiplier * 0.0005;

            List<List<IntPoint>> pth = H.ToClippPaths(DoubleToLongMultiplier);
            ClipperOffset coff_Background = new ClipperOffset(2, 0.25);
            coff_Background.MiterLimit = 50;
            coff_Background.AddPaths(pth, JoinType.jtMiter, EndType.etClosedPolygon);
           List<List<IntPoint>> pt = new List<List<IntPoint>>();
            // H is shrunk first so the pieces, grown back later by the same offset, return to
            // about the original outline.
            coff_Background.Execute(ref pt, - offset );
                       
            // The cutting polyline is copied because RemoveBulges changes its target, and poly
            // must stay intact.
            Polyline tpol = new Polyline();
            for (int i = 0; i < poly.NumberOfVertices; i++)
            {
                tpol.AddVertexAt(i, poly.GetPoint2dAt(i), poly.GetBulgeAt(i), 0, 0);
            }
            tpol.Closed = poly.Closed;
            tpol.RemoveBulges(0.001);

            coff_Background.Clear();
            List<IntPoint> polyPath = tpol.ToClippPath(DoubleToLongMultiplier);
            tpol.Dispose();
            // A path whose first and last points coincide is offset as a closed line, and
            // otherwise as an open line with square ends. Either way the result is a strip about
            // 0.001 wide around the cut.
            if(polyPath[0] == polyPath[polyPath.Count -1])
            {
                coff_Background.AddPath(polyPath, JoinType.jtMiter, EndType.etClosedLine);
            }
            else
            {
                coff_Background.AddPath(polyPath, JoinType.jtMiter, EndType.etOpenSquare);
            }
            
            List<List<IntPoint>> linePath = new List<List<IntPoint>>();
            coff_Background.Execute(ref linePath, offset);
            Clipper cpr = new Clipper();
            cpr.AddPaths(pt, PolyType.ptSubject, true);
            cpr.AddPaths(linePath, PolyType.ptClip, true);
            PolyTree prt = new PolyTree();
            // Subtracting the strip from the shrunk hatch separates the pieces. The result is a
            // PolyTree, so holes stay attached to their outer boundaries.
            cpr.Execute(ClipType.ctDifference, prt, PolyFillType.pftNonZero);

            // Total counts every node, holes included. A single piece without holes (a line that
            // misses the hatch) therefore gives an empty list.
            if (prt.Total > 1)
            {
                foreach (PolyNode pn in prt.Childs)
                {
                    List<List<List<IntPoint>>> plpl = pn.ToSingleClippPathsList();
                    foreach (List<List<IntPoint>> pt2 in plpl)
                    {
                        coff_Background.Clear();
                        coff_Background.AddPaths(pt2, JoinType.jtMiter, EndType.etClosedPolygon);

                        PolyTree prt3 = new PolyTree();
                        // Growing each piece by the offset moves its cut edge back to the cutting
                        // line and its outer edge back to about H's outline.
                        coff_Background.Execute(ref prt3, offset);
                        if (prt3.Total >=1)
                        {
                            foreach (PolyNode pn3 in prt3.Childs)
                            {
                                int lwe;
                                HashSet<HatchLoop> hls = pn3.ToHatchLoops(out lwe, DoubleToLongMultiplier);
                                // Each top-level node of the grown tree becomes one hatch built
                                // from the loops that ToHatchLoops returns.
                                Hatch h = new Hatch();
                                foreach (HatchLoop hlh in hls)
                                {
                                    h.AppendLoop(hlh);
                                }
                                h.Associative = false;
                                toReturn.Add(h);
                            }
                        }

                    }
                }
            }
            return toReturn;
        }     
    }
}
