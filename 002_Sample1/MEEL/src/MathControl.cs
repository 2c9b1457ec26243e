/*
 * Edits a formula held as a tree of rows and nodes, drawn on one line below a palette of function
 * buttons. PaletteEntries recomputes the button layout from the current width whenever it is
 * called; OnPaint and OnMouseDown both call it, so a click is tested against the same rectangles
 * that were painted. Typed characters and palette clicks go through Insert, which edits the row at
 * the cursor, and Left/Right step through the flat position list that AddPositions builds. DrawRow
 * both measures and draws, and while doing so records the caret's x and its row's bounds, which
 * OnPaint draws right after the DrawRow call. SaveToImage runs DrawRow twice: once with no brush
 * to get the width, then again to draw.
 */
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

        /// <summary>
        /// Pixel spacing around and between palette buttons, and the padding on each side of a
        /// button's text.
        /// </summary>
        private const int Gap = 4;
        /// <summary>
        /// Drawn in place of the formula while Expression is null.
        /// </summary>
        private const string Hint = "Type a formula or pick a function";

        /// <summary>
        /// Typographic format with trailing spaces measured, so every part is measured to its real
        /// width: a part such as ", " from "max(#, #)" keeps its space, and the next piece starts
        /// where the last one ends.
        /// </summary>
        private static readonly StringFormat Format = CreateFormat();

        /// <summary>
        /// Root row of the formula; null until a formula is set or the first input arrives.
        /// </summary>
        private MathRow expression;

        // The cursor stands in cursorRow before the node at cursorIndex; painting finds where it is drawn.
        private MathRow cursorRow;
        /// <summary>
        /// Ranges from 0 to cursorRow.Count; Count means after the last node of the row.
        /// </summary>
        private int cursorIndex;
        /// <summary>
        /// Caret x recorded by the most recent DrawRow pass that reached the cursor position.
        /// </summary>
        private float cursorX;
        /// <summary>
        /// Bounds of the whole row that holds the cursor, including its nested arguments, recorded
        /// by the most recent DrawRow.
        /// </summary>
        private RectangleF cursorBound;

        #endregion

        #region Constructor

        public MathControl()
        {
            DoubleBuffered = true;
            // Palette lines wrap at the control's width, so a resize must repaint everything, not
            // just the newly exposed strip.
            ResizeRedraw = true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Collections whose ShowInPalette functions become buttons, in list order.
        /// </summary>
        public ContentMetadata ContentMetadata { get; } = new ContentMetadata();

        public ContentDrawOptions ContentDrawOptions { get; } = new ContentDrawOptions();

        public LayoutOptions LayoutOptions { get; } = new LayoutOptions();

        public PaletteOptions Palette { get; } = new PaletteOptions();

        /// <summary>
        /// The formula; null when empty. Setting it puts the cursor at its end.
        /// </summary>
        public MathRow Expression
        {
            get { return expression; }
            set
            {
                // cursorRow becomes the same row object, so the cursor starts at the top level;
                // for null both are null and Insert later creates a row through this setter.
                expression = cursorRow = value;
                // For a row of three nodes the index is 3, which places the caret after the last
                // node.
                cursorIndex = value == null ? 0 : value.Count;
                Invalidate();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Draws the formula alone on the background colour, in an image sized to it and its indents.
        /// </summary>
        public Image SaveToImage(Color background)
        {
            // The probe graphics only measures, because DrawRow draws nothing when the brush is
            // null; with no formula the width stays 0.
            float width = 0;
            using (Bitmap probe = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(probe))
            {
                if (Expression != null)
                {
                    width = DrawRow(g, Expression, 0, 0, null);
                }
            }
            // With width 37.2 and the default indent of 10, the image is 38 + 20 = 58 pixels wide;
            // its height is one text line plus LineSpacing above and below.
            Bitmap image = new Bitmap((int)Math.Ceiling(width) + 2 * LayoutOptions.LeftIndent,
                ContentDrawOptions.TextFont.Height + 2 * LayoutOptions.LineSpacing);
            using (Graphics g = Graphics.FromImage(image))
            {
                g.Clear(background);
                if (Expression != null)
                {
                    // The gradient spans the whole image, so its colours run from top to bottom of
                    // the image.
                    using (Brush brush = ContentDrawOptions.FormulaBrush.Create(new Rectangle(Point.Empty, image.Size)))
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
            // Greedy line filling in collection order and then function order. The button height
            // comes from the control's Font, and each width is the measured name plus padding.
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
                    // An entry wraps when it would pass the right edge minus Gap, but never when
                    // it is first on its line. Example: with Width 100, x = 60 and width 50, 110 >
                    // 96 moves it to x = 4 on the next line. A button wider than the control still
                    // gets a line of its own.
                    if (x > Gap && x + width > Width - Gap)
                    {
                        x = Gap;
                        y += height + Gap;
                    }
                    entries.Add(new KeyValuePair<MathFunction, Rectangle>(function, new Rectangle(x, y, width, height)));
                    x += width + Gap;
                }
            }
            // A bottom of 0 tells OnPaint that there is no palette; otherwise it is the last
            // line's bottom plus Gap.
            bottom = entries.Count == 0 ? 0 : y + height + Gap;
            return entries;
        }

        /// <summary>
        /// Lays a row out from (x, y) and draws it when a brush is given; returns the x where the row ends.
        /// </summary>
        private float DrawRow(Graphics g, MathRow row, float x, float y, Brush brush)
        {
            // The whole formula shares one baseline y, and the line height is the text font's
            // height.
            float start = x, height = ContentDrawOptions.TextFont.Height;
            // Runs to Count inclusive so that a cursor at the end of the row still gets its x
            // recorded before the break.
            for (int i = 0; i <= row.Count; i++)
            {
                if (row == cursorRow && i == cursorIndex)
                {
                    cursorX = x;
                }
                if (i == row.Count)
                {
                    break;
                }
                MathNode node = row[i];
                if (node.Function == null)
                {
                    x = DrawText(g, node.Symbol.ToString(), x, y, brush);
                    continue;
                }
                // A function draws Parts[0], then each argument row followed by the next part;
                // "max(#, #)" gives "max(", arg 0, ", ", arg 1, ")".
                x = DrawText(g, node.Function.Parts[0], x, y, brush);
                for (int a = 0; a < node.Arguments.Length; a++)
                {
                    // Recursion with the same brush, so nested rows are measured and drawn in the
                    // same pass and may record the cursor.
                    x = DrawRow(g, node.Arguments[a], x, y, brush);
                    x = DrawText(g, node.Function.Parts[a + 1], x, y, brush);
                }
            }
            if (row.Count == 0)
            {
                // An empty row is an empty box.
                if (brush != null)
                {
                    using (Pen pen = new Pen(brush))
                    {
                        // The box is drawn only when painting, but the width is added in both
                        // passes so the measured and drawn widths agree.
                        g.DrawRectangle(pen, x + 1, y + height / 8, height / 2, height * 3 / 4);
                    }
                }
                // The empty row takes half a text height plus 2 pixels, so a caret placed inside
                // an empty argument is visible.
                x += height / 2 + 2;
            }
            if (row == cursorRow)
            {
                // Covers the row from its start to its end, so for the top row it frames the whole
                // formula.
                cursorBound = RectangleF.FromLTRB(start, y, x, y + height);
            }
            return x;
        }

        private float DrawText(Graphics g, string text, float x, float y, Brush brush)
        {
            if (brush != null)
            {
                g.DrawString(text, ContentDrawOptions.TextFont, brush, x, y, Format);
            }
            // Measured with the same font and format whether or not anything is drawn, so the
            // returned x matches where the next piece is drawn.
            return x + g.MeasureString(text, ContentDrawOptions.TextFont, PointF.Empty, Format).Width;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            int bottom;
            // Recomputed on every paint from the current Width.
            List<KeyValuePair<MathFunction, Rectangle>> entries = PaletteEntries(out bottom);
            if (bottom > 0)
            {
                // Width - 1 keeps the palette's right border inside the client area.
                Rectangle palette = new Rectangle(0, 0, Width - 1, bottom);
                using (Brush back = Palette.BackgroundBrush.Create(palette))
                using (Brush border = Palette.BorderBrush.Create(palette))
                using (Pen pen = new Pen(border))
                {
                    g.FillRectangle(back, palette);
                    g.DrawRectangle(pen, palette);
                    foreach (KeyValuePair<MathFunction, Rectangle> entry in entries)
                    {
                        g.DrawRectangle(pen, entry.Value);
                        // TextRenderer with the control's Font matches the MeasureText call that
                        // sized the buttons.
                        TextRenderer.DrawText(g, entry.Key.Name, Font, entry.Value, ForeColor);
                    }
                }
            }
            // The formula sits LineSpacing below the palette, or LineSpacing from the top when
            // there is no palette.
            float y = bottom + LayoutOptions.LineSpacing;
            if (Expression == null)
            {
                using (Brush brush = ContentDrawOptions.NullTextBrush.Create(ClientRectangle))
                {
                    g.DrawString(Hint, ContentDrawOptions.NullTextFont, brush, LayoutOptions.LeftIndent, y);
                }
                // No formula means no caret or row frame to draw.
                return;
            }
            using (Brush brush = ContentDrawOptions.FormulaBrush.Create(ClientRectangle))
            {
                DrawRow(g, Expression, LayoutOptions.LeftIndent, y, brush);
            }
            // cursorBound and cursorX come from the DrawRow call just above.
            g.DrawRectangle(ContentDrawOptions.BoundCursorPen, cursorBound.X, cursorBound.Y, cursorBound.Width, cursorBound.Height);
            g.DrawLine(ContentDrawOptions.CursorPen, cursorX, y, cursorX, y + ContentDrawOptions.TextFont.Height);
        }

        #endregion

        #region Input

        /// <summary>
        /// Inserts at the cursor; a function takes the cursor into its first argument.
        /// </summary>
        private void Insert(MathNode node)
        {
            if (Expression == null)
            {
                // The setter makes cursorRow this new row at index 0.
                Expression = new MathRow();
            }
            // Post-increment inserts at the cursor and leaves it after the new node.
            cursorRow.Insert(cursorIndex++, node);
            if (node.Arguments != null)
            {
                // For a function node the cursor moves to the start of its first argument row.
                cursorRow = node.Arguments[0];
                cursorIndex = 0;
            }
            Invalidate();
        }

        /// <summary>
        /// Every cursor position in the order Left and Right walk them: a function's arguments lie between
        /// the positions before and after it.
        /// </summary>
        private static void AddPositions(MathRow row, List<(MathRow, int)> positions)
        {
            // Example: for a top row holding summ(1, 2), the order is (top, 0), (arg 0, 0), (arg
            // 0, 1), (arg 1, 0), (arg 1, 1), (top, 1), so Right from before summ enters its first
            // argument.
            for (int i = 0; i <= row.Count; i++)
            {
                positions.Add((row, i));
                if (i < row.Count && row[i].Arguments != null)
                {
                    foreach (MathRow argument in row[i].Arguments)
                    {
                        AddPositions(argument, positions);
                    }
                }
            }
        }

        private void MoveCursor(int step)
        {
            List<(MathRow, int)> positions = new List<(MathRow, int)>();
            AddPositions(Expression, positions);
            // The tuple compares the row by reference, so the cursor's exact row object is found.
            int at = positions.IndexOf((cursorRow, cursorIndex)) + step;
            // At the first or last position the step falls outside the list and the cursor stays
            // put.
            if (at >= 0 && at < positions.Count)
            {
                (cursorRow, cursorIndex) = positions[at];
            }
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // Arrow keys would otherwise be taken for focus navigation; claiming them routes them
            // to OnKeyDown.
            return keyData == Keys.Left || keyData == Keys.Right || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (Expression == null)
            {
                // Without a formula there is nothing to move through or delete.
                return;
            }
            if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right)
            {
                MoveCursor(e.KeyCode == Keys.Left ? -1 : 1);
            }
            else if (e.KeyCode == Keys.Back && cursorIndex > 0)
            {
                // Removes the node just before the cursor in the same row, whether it is a
                // character or a whole function with its arguments. At index 0 nothing happens, so
                // Backspace never leaves an argument row.
                cursorRow.RemoveAt(--cursorIndex);
            }
            Invalidate();
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            // Control characters, such as the backspace character that also arrives here, are
            // skipped so they are not inserted as symbols.
            if (!char.IsControl(e.KeyChar))
            {
                Insert(new MathNode(e.KeyChar));
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Takes focus so that the keys that follow reach this control.
            Focus();
            int bottom;
            // Uses the same layout as painting, so the hit test matches the buttons on screen.
            foreach (KeyValuePair<MathFunction, Rectangle> entry in PaletteEntries(out bottom))
            {
                // Buttons do not overlap, so a click inserts at most one function; clicks
                // elsewhere change nothing.
                if (entry.Value.Contains(e.Location))
                {
                    Insert(new MathNode(entry.Key));
                }
            }
        }

        #endregion
    }
}
