using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MEEL.MathTree;
using MEEL.MathTree.MetaData;

namespace MEEL
{
    /// <summary>
    /// A formula editor: a palette of the functions of ContentMetadata above the formula.
    /// </summary>
    public class MathControl : Control
    {
        #region Variables

        private const int Gap = 4;
        private const string Hint = "Type a formula or pick a function";

        private static readonly StringFormat Format = CreateFormat();

        #endregion

        #region Constructor

        public MathControl()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        #endregion

        #region Properties

        public ContentMetadata ContentMetadata { get; } = new ContentMetadata();

        public ContentDrawOptions ContenttDrawOptions { get; } = new ContentDrawOptions();

        public LayoutOptions LayoutOptions { get; } = new LayoutOptions();

        public PaletteOptions Palette { get; } = new PaletteOptions();

        /// <summary>
        /// The formula; null when empty.
        /// </summary>
        public MathRow Expression { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Draws the formula alone on the background colour, in an image sized to it and its indents.
        /// </summary>
        public Image SaveToImage(Color background)
        {
            float width = 0;
            using (Bitmap probe = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(probe))
            {
                if (Expression != null)
                {
                    width = DrawRow(g, Expression, 0, 0, null);
                }
            }
            Bitmap image = new Bitmap((int)Math.Ceiling(width) + 2 * LayoutOptions.LeftIndent,
                ContenttDrawOptions.TextFont.Height + 2 * LayoutOptions.LineSpacing);
            using (Graphics g = Graphics.FromImage(image))
            {
                g.Clear(background);
                if (Expression != null)
                {
                    using (Brush brush = ContenttDrawOptions.FormulaBrush.Create(new Rectangle(Point.Empty, image.Size)))
                    {
                        DrawRow(g, Expression, LayoutOptions.LeftIndent, LayoutOptions.LineSpacing, brush);
                    }
                }
            }
            return image;
        }

        #endregion

        #region Privates

        private static StringFormat CreateFormat()
        {
            StringFormat format = new StringFormat(StringFormat.GenericTypographic);
            format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            return format;
        }

        /// <summary>
        /// The palette's entries, one for each function shown in it, laid out in lines across the control.
        /// </summary>
        internal List<KeyValuePair<MathFunction, Rectangle>> PaletteEntries(out int bottom)
        {
            List<KeyValuePair<MathFunction, Rectangle>> entries = new List<KeyValuePair<MathFunction, Rectangle>>();
            int x = Gap, y = Gap, height = Font.Height + 2 * Gap;
            foreach (IFunctionCollection collection in ContentMetadata.FunctionDictionary)
            {
                foreach (MathFunction function in collection.Functions)
                {
                    if (!function.ShowInPalette)
                    {
                        continue;
                    }
                    int width = TextRenderer.MeasureText(function.Name, Font).Width + 2 * Gap;
                    if (x > Gap && x + width > Width - Gap)
                    {
                        x = Gap;
                        y += height + Gap;
                    }
                    entries.Add(new KeyValuePair<MathFunction, Rectangle>(function, new Rectangle(x, y, width, height)));
                    x += width + Gap;
                }
            }
            bottom = entries.Count == 0 ? 0 : y + height + Gap;
            return entries;
        }

        /// <summary>
        /// Lays a row out from (x, y) and draws it when a brush is given; returns the x where the row ends.
        /// </summary>
        private float DrawRow(Graphics g, MathRow row, float x, float y, Brush brush)
        {
            foreach (MathNode node in row)
            {
                if (node.Function == null)
                {
                    x = DrawText(g, node.Symbol.ToString(), x, y, brush);
                    continue;
                }
                x = DrawText(g, node.Function.Parts[0], x, y, brush);
                for (int i = 0; i < node.Arguments.Length; i++)
                {
                    x = DrawRow(g, node.Arguments[i], x, y, brush);
                    x = DrawText(g, node.Function.Parts[i + 1], x, y, brush);
                }
            }
            if (row.Count == 0)
            {
                // An empty row is an empty box.
                float height = ContenttDrawOptions.TextFont.Height;
                if (brush != null)
                {
                    using (Pen pen = new Pen(brush))
                    {
                        g.DrawRectangle(pen, x + 1, y + height / 8, height / 2, height * 3 / 4);
                    }
                }
                x += height / 2 + 2;
            }
            return x;
        }

        private float DrawText(Graphics g, string text, float x, float y, Brush brush)
        {
            if (brush != null)
            {
                g.DrawString(text, ContenttDrawOptions.TextFont, brush, x, y, Format);
            }
            return x + g.MeasureString(text, ContenttDrawOptions.TextFont, PointF.Empty, Format).Width;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            int bottom;
            List<KeyValuePair<MathFunction, Rectangle>> entries = PaletteEntries(out bottom);
            if (bottom > 0)
            {
                Rectangle palette = new Rectangle(0, 0, Width - 1, bottom);
                using (Brush back = Palette.BackgaundBrush.Create(palette))
                using (Brush border = Palette.BorderBrush.Create(palette))
                using (Pen pen = new Pen(border))
                {
                    g.FillRectangle(back, palette);
                    g.DrawRectangle(pen, palette);
                    foreach (KeyValuePair<MathFunction, Rectangle> entry in entries)
                    {
                        g.DrawRectangle(pen, entry.Value);
                        TextRenderer.DrawText(g, entry.Key.Name, Font, entry.Value, ForeColor);
                    }
                }
            }
            float y = bottom + LayoutOptions.LineSpacing;
            if (Expression == null)
            {
                using (Brush brush = ContenttDrawOptions.NullTextBrush.Create(ClientRectangle))
                {
                    g.DrawString(Hint, ContenttDrawOptions.NullTextFont, brush, LayoutOptions.LeftIndent, y);
                }
                return;
            }
            using (Brush brush = ContenttDrawOptions.FormulaBrush.Create(ClientRectangle))
            {
                DrawRow(g, Expression, LayoutOptions.LeftIndent, y, brush);
            }
        }

        #endregion
    }
}
