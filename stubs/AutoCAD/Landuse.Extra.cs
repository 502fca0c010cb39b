// AutoCAD stand-in, not Autodesk's library: members ZK3_LAUZTE_KRASTINEMIS and ScreenCenterPointWCS call (issue 4).
using System;
using System.Globalization;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.Geometry
{
    public partial struct Matrix3d
    {
        /// <summary>Plane (DCS) to world: only the plan view (normal +Z) fits this scale+move matrix.</summary>
        public static Matrix3d PlaneToWorld(Vector3d normal)
        {
            if (normal.X == 0 && normal.Y == 0 && normal.Z > 0) return Identity;
            throw new NotSupportedException("stand-in: PlaneToWorld only for the plan view");
        }

        /// <summary>Rotation: only a zero angle fits this scale+move matrix.</summary>
        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            if (Math.Abs(Math.IEEERemainder(angle, 2 * Math.PI)) < 1e-12) return Identity;
            throw new NotSupportedException("stand-in: Rotation only by 0");
        }
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    public partial class PromptDistanceOptions : PromptOptions
    {
        public PromptDistanceOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
        public bool AllowNegative { get; set; }
        public bool AllowZero { get; set; } = true;
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
    }

    public partial class PromptAngleOptions : PromptOptions
    {
        public PromptAngleOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
    }

    public partial class PromptDoubleResult : PromptResult
    {
        internal PromptDoubleResult(PromptStatus s, double v) : base(s, null) { Value = v; }
        public double Value { get; }
    }

    public sealed partial class Editor
    {
        /// <summary>The UCS: typed points and angles are in it (a scale+move matrix here, so a moved UCS only).</summary>
        public Matrix3d CurrentUserCoordinateSystem { get; set; }

        /// <summary>A typed number, or a point (its distance from the base point).</summary>
        public PromptDoubleResult GetDistance(PromptDistanceOptions options)
        {
            while (true)
            {
                var s = Ask(options.Text());
                if (s == null) return new PromptDoubleResult(PromptStatus.Cancel, 0);
                if (s.Length == 0) { if (options.AllowNone) return new PromptDoubleResult(PromptStatus.None, 0); continue; }
                double d;
                if (!double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                {
                    if (!options.UseBasePoint || !TryPoint(s, out var p)) { WriteMessage("\nRequires numeric distance or two points."); continue; }
                    d = options.BasePoint.DistanceTo(p);
                }
                if (d < 0 && !options.AllowNegative) { WriteMessage("\nValue must be positive."); continue; }
                if (d == 0 && !options.AllowZero) { WriteMessage("\nValue must be nonzero."); continue; }
                return new PromptDoubleResult(PromptStatus.OK, d);
            }
        }

        /// <summary>A typed angle in degrees (counter-clockwise from +X), or a point (the direction from the base point); radians back.</summary>
        public PromptDoubleResult GetAngle(PromptAngleOptions options)
        {
            while (true)
            {
                var s = Ask(options.Text());
                if (s == null) return new PromptDoubleResult(PromptStatus.Cancel, 0);
                if (s.Length == 0) { if (options.AllowNone) return new PromptDoubleResult(PromptStatus.None, 0); continue; }
                if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var deg))
                    return new PromptDoubleResult(PromptStatus.OK, deg * Math.PI / 180);
                if (options.UseBasePoint && TryPoint(s, out var p))
                    return new PromptDoubleResult(PromptStatus.OK, new Vector2d(p.X - options.BasePoint.X, p.Y - options.BasePoint.Y).Angle);
                WriteMessage("\nRequires valid numeric angle or second point.");
            }
        }
    }
}
