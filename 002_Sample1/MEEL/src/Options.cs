/*
 * Option holders for MathControl: which function collections feed the palette, the pens, brushes
 * and fonts for the formula, caret and hint, the formula's indent and spacing, and the palette
 * colours. GradientBrush stores two colours and creates a new LinearGradientBrush for the bounds
 * it is given, and the caller owns and disposes that brush. Pens and fonts are created once per
 * options object and held for its lifetime.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using MEEL.MathTree.MetaData;

namespace MEEL
{
    public class ContentMetadata
    {
        /// <summary>
        /// List order is palette order: collections first, then each collection's Functions order.
        /// </summary>
        public List<IFunctionCollection> FunctionDictionary { get; } = new List<IFunctionCollection>();
    }

    public class ContentDrawOptions
    {
        /// <summary>
        /// Frames the row that holds the cursor, while CursorPen draws the caret line.
        /// </summary>
        public Pen BoundCursorPen { get; } = new Pen(Color.Salmon);
        public Pen CursorPen { get; } = new Pen(Color.Blue);
        public Pen CursorPen2 { get; } = new Pen(Color.Green);
        public Pen DragCursorBound { get; } = new Pen(Color.LightGray);
        public Pen DragCursorPen { get; } = new Pen(Color.Gray);
        public GradientBrush FormulaBrush { get; } = new GradientBrush(Color.Black);
        public GradientBrush FormulaBrushSelected { get; } = new GradientBrush(Color.White);
        public GradientBrush NullTextBrush { get; } = new GradientBrush(Color.Gray);
        public GradientBrush SelectedBrush { get; } = new GradientBrush(Color.LightBlue);
        public Font NullTextFont { get; set; } = new Font(FontFamily.GenericSansSerif, 12f, FontStyle.Italic);
        /// <summary>
        /// The formula is measured and drawn with this font; its Height sets the line height, the
        /// caret length and the saved image's height.
        /// </summary>
        public Font TextFont { get; set; } = new Font(FontFamily.GenericSerif, 12f, FontStyle.Italic);
    }

    public class LayoutOptions
    {
        public enum VerticalLayout
        {
            /// <summary>
            /// The formula on one line, each function in its linear notation.
            /// </summary>
            Classic,
        }

        public VerticalLayout Layout { get; set; }
        /// <summary>
        /// Left margin of the formula on screen, and the margin on both sides of a saved image.
        /// </summary>
        public int LeftIndent { get; set; } = 10;
        /// <summary>
        /// Gap between the palette and the formula, and the margin above and below in a saved
        /// image.
        /// </summary>
        public int LineSpacing { get; set; } = 10;
    }

    public class PaletteOptions
    {
        public GradientBrush BackgroundBrush { get; } = new GradientBrush(Color.WhiteSmoke);
        public GradientBrush BorderBrush { get; } = new GradientBrush(Color.WhiteSmoke);
    }

    /// <summary>
    /// A vertical gradient from Color1 to Color2.
    /// </summary>
    public class GradientBrush
    {
        public GradientBrush(Color color)
        {
            // Both colours start equal, so the gradient is a solid colour until one of them is
            // changed.
            Color1 = Color2 = color;
        }

        public Color Color1 { get; set; }
        public Color Color2 { get; set; }

        /// <summary>
        /// Returns a new brush on each call; MathControl wraps each one in using.
        /// </summary>
        public Brush Create(RectangleF bounds)
        {
            return new LinearGradientBrush(bounds, Color1, Color2, LinearGradientMode.Vertical);
        }
    }
}
