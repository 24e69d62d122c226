// Stands in for WPF's System.Windows.Media.Color and Colors: only the members JalriTro.Plugins and JalriTro.Plugins.FunctionBlocks call.
namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromRgb(byte r, byte g, byte b) => new Color { A = 255, R = r, G = g, B = b };

        public static bool operator ==(Color x, Color y) => x.A == y.A && x.R == y.R && x.G == y.G && x.B == y.B;
        public static bool operator !=(Color x, Color y) => !(x == y);
        public override bool Equals(object o) => o is Color c && this == c;
        public override int GetHashCode() => (A << 24) | (R << 16) | (G << 8) | B;
    }

    public static class Colors
    {
        public static Color LightGray => Color.FromRgb(211, 211, 211);
    }
}
