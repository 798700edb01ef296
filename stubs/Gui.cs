/*
 * Stands in for the NinjaTrader 7 host: the chart's control, plots and lines, and the attributes and
 * converters of the settings grid, with just the members that the indicators in src/ call.
 */
namespace NinjaTrader.Gui.Chart
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The chart's Windows Forms control; it can take focus only while the chart's tab is shown.
    /// </summary>
    public class ChartControl : Control
    {
    }

    public class Plot
    {
        public Plot(Color color, string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class Line
    {
        public Line(Color color, double value, string name)
        {
            Value = value;
            Name = name;
        }

        public double Value { get; private set; }
        public string Name { get; private set; }
    }
}

namespace NinjaTrader.Gui.Design
{
    using System.Drawing;

    public class DisplayNameAttribute : System.ComponentModel.DisplayNameAttribute
    {
        public DisplayNameAttribute(string displayName)
            : base(displayName)
        {
        }
    }

    /// <summary>
    /// Turns a colour into the text that the settings file keeps, and back.
    /// </summary>
    public static class SerializableColor
    {
        public static string ToString(Color color)
        {
            return new ColorConverter().ConvertToInvariantString(color);
        }

        public static Color FromString(string value)
        {
            return (Color)new ColorConverter().ConvertFromInvariantString(value);
        }
    }

    /// <summary>
    /// Turns a font into the text that the settings file keeps, and back; null stays null.
    /// </summary>
    public static class SerializableFont
    {
        public static string ToString(Font font)
        {
            return font == null ? null : new FontConverter().ConvertToInvariantString(font);
        }

        public static Font FromString(string value)
        {
            return value == null ? null : (Font)new FontConverter().ConvertFromInvariantString(value);
        }
    }
}
