// Plain stand-in of System.Windows.Media: colours, brushes and image sources, kept as values only.
using System.Reflection;

namespace System.Windows.Media
{
    public enum Stretch { None, Fill, Uniform, UniformToFill }

    public struct Color : IEquatable<Color>
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }

        public bool Equals(Color other)
        {
            return A == other.A && R == other.R && G == other.G && B == other.B;
        }

        public override bool Equals(object obj)
        {
            return obj is Color && Equals((Color)obj);
        }

        public override int GetHashCode()
        {
            return (A << 24) | (R << 16) | (G << 8) | B;
        }

        public static bool operator ==(Color a, Color b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Color a, Color b)
        {
            return !a.Equals(b);
        }

        public override string ToString()
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
        }
    }

    /// <summary>
    /// Only three of the phone's named colours are defined here, and Parse, which the phone's
    /// Colors lacks, finds names among just these three; a six-digit hex form gets an alpha of FF.
    /// </summary>
    public static class Colors
    {
        public static Color Black { get { return Color.FromArgb(0xFF, 0, 0, 0); } }
        public static Color Magenta { get { return Color.FromArgb(0xFF, 0xFF, 0, 0xFF); } }
        public static Color Transparent { get { return Color.FromArgb(0, 0xFF, 0xFF, 0xFF); } }

        internal static Color Parse(string text)
        {
            if (text.StartsWith("#"))
            {
                string hex = text.Substring(1);
                if (hex.Length == 6)
                {
                    hex = "FF" + hex;
                }
                uint v = Convert.ToUInt32(hex, 16);
                return Color.FromArgb((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            }
            PropertyInfo named = typeof(Colors).GetProperty(text, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (named == null)
            {
                throw new FormatException("unknown colour " + text);
            }
            return (Color)named.GetValue(null);
        }
    }

    public class Brush : DependencyObject
    {
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush()
        {
        }

        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }

    public class ImageSource : DependencyObject
    {
    }

    public class ImageBrush : Brush
    {
        public ImageSource ImageSource { get; set; }
        public Stretch Stretch { get; set; }
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapSource : ImageSource
    {
    }

    // Keeps its address only; nothing is decoded or drawn.
    public class BitmapImage : BitmapSource
    {
        public BitmapImage()
        {
        }

        public BitmapImage(Uri uriSource)
        {
            UriSource = uriSource;
        }

        public Uri UriSource { get; set; }

        public override string ToString()
        {
            return UriSource == null ? "" : UriSource.OriginalString;
        }
    }
}
