// AutoCAD stand-in, not Autodesk's library: Autodesk.AutoCAD.Colors (ACI / RGB colours, transparency) as plain data.
namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod { ByLayer = 192, ByBlock = 193, ByColor = 194, ByAci = 195, None = 200 }

    public sealed partial class Color
    {
        public ColorMethod ColorMethod { get; private set; }
        public short ColorIndex { get; private set; }
        public byte Red { get; private set; }
        public byte Green { get; private set; }
        public byte Blue { get; private set; }

        /// <summary>ACI 0 = ByBlock, 256 = ByLayer, as AutoCAD maps them.</summary>
        public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex)
        {
            var m = colorMethod;
            if (m == ColorMethod.ByAci && colorIndex == 256) m = ColorMethod.ByLayer;
            else if (m == ColorMethod.ByAci && colorIndex == 0) m = ColorMethod.ByBlock;
            if (m == ColorMethod.ByLayer) colorIndex = 256; else if (m == ColorMethod.ByBlock) colorIndex = 0;
            return new Color { ColorMethod = m, ColorIndex = colorIndex };
        }
        public static Color FromRgb(byte red, byte green, byte blue)
            => new Color { ColorMethod = ColorMethod.ByColor, ColorIndex = 256, Red = red, Green = green, Blue = blue };

        public override bool Equals(object o) => o is Color c && c.ColorMethod == ColorMethod && c.ColorIndex == ColorIndex && c.Red == Red && c.Green == Green && c.Blue == Blue;
        public override int GetHashCode() => (int)ColorMethod ^ ColorIndex << 8 ^ Red << 16 ^ Green << 4 ^ Blue;
        public override string ToString()
            => ColorMethod == ColorMethod.ByLayer ? "BYLAYER" : ColorMethod == ColorMethod.ByBlock ? "BYBLOCK"
             : ColorMethod == ColorMethod.ByColor ? Red + "," + Green + "," + Blue : ColorIndex.ToString();
    }

    public enum TransparencyMethod { ByLayer = 0, ByBlock = 1, ByAlpha = 2, ErrorValue = 8 }

    public partial struct Transparency
    {
        readonly byte alpha; readonly TransparencyMethod method;
        public Transparency(TransparencyMethod transparencyMethod) { method = transparencyMethod; alpha = 255; }
        public Transparency(byte alpha) { method = TransparencyMethod.ByAlpha; this.alpha = alpha; }
        public byte Alpha => alpha;
        public static bool operator ==(Transparency a, Transparency b) => a.method == b.method && (a.method != TransparencyMethod.ByAlpha || a.alpha == b.alpha);
        public static bool operator !=(Transparency a, Transparency b) => !(a == b);
        public override bool Equals(object o) => o is Transparency t && t == this;
        public override int GetHashCode() => (int)method * 256 + alpha;
        public override string ToString() => method == TransparencyMethod.ByAlpha ? "alpha " + alpha : method.ToString().ToUpperInvariant();
    }
}
