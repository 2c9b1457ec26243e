/*
 * Tests MathControl: Form1's palette contents, SaveToImage output judged by counting pixels that
 * differ from the background, and editing through Input. Input is a subclass that feeds mouse and
 * key events to the control's protected handlers. Text renders a tree as name(arg,arg) so that
 * edit results can be compared as strings.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MEEL.MathTree;
using MEEL.MathTree.MetaData;
using MEEL.MetaData;
using Sample1;
using Xunit;

namespace MEEL.Tests
{
    public class MathControlTests
    {
        [Fact]
        public void Form1OffersEveryFunctionItConfigures()
        {
            MathControl control = new Form1().Controls.OfType<MathControl>().Single();
            int bottom;
            // Expected order is collection order and then each Functions order, with every
            // function of the four collections shown.
            Assert.Equal(new[] { "summ", "diff", "mult", "div", "pow", "sqrt", "max", "min", "factorial", "mod",
                "sin", "cos", "tg", "ctg", "integral", "indefiniteIntegral", "exp", "ln", "log" },
                control.PaletteEntries(out bottom).Select(entry => entry.Key.Name));
        }

        private static int Ink(Image image, Color background)
        {
            Bitmap bitmap = (Bitmap)image;
            int count = 0;
            for (int x = 0; x < bitmap.Width; x++)
            {
                for (int y = 0; y < bitmap.Height; y++)
                {
                    // Compares ARGB values because Color equality also compares names, and pixels
                    // read back from the bitmap carry none.
                    count += bitmap.GetPixel(x, y).ToArgb() == background.ToArgb() ? 0 : 1;
                }
            }
            return count;
        }

        [Fact]
        public void SaveToImageDrawsTheFormulaAloneOnTheBackground()
        {
            MathControl control = new MathControl();
            // With no formula the image holds only background, two indents wide.
            Assert.Equal(0, Ink(control.SaveToImage(Color.Yellow), Color.Yellow));

            MathNode root = new MathNode(new BaseMathFunctions().Sqrt);
            root.Arguments[0].Add(new MathNode('2'));
            // The sqrt node's argument row holds '2', followed by '+' and '1' at the top level.
            control.Expression = new MathRow { root, new MathNode('+'), new MathNode('1') };
            Image image = control.SaveToImage(Color.Yellow);
            // The corner pixel lies in the indent, so it stays background.
            Assert.Equal(Color.Yellow.ToArgb(), ((Bitmap)image).GetPixel(0, 0).ToArgb());
            Assert.True(Ink(image, Color.Yellow) > 0);
            // The formula adds width beyond the two indents.
            Assert.True(image.Width > 2 * control.LayoutOptions.LeftIndent);
        }

        /// <summary>
        /// Hands a user's clicks and keys to the control's own input handling.
        /// </summary>
        private class Input : MathControl
        {
            public void ClickEntry(MathFunction function)
            {
                int bottom;
                Rectangle entry = PaletteEntries(out bottom).Single(e => e.Key == function).Value;
                // Clicks one pixel inside the button's top-left corner, using the layout
                // PaletteEntries computes at the current width.
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, entry.X + 1, entry.Y + 1, 0));
            }

            public void Press(params Keys[] keys)
            {
                foreach (Keys key in keys)
                {
                    OnKeyDown(new KeyEventArgs(key));
                }
            }

            public void Type(string text)
            {
                foreach (char c in text)
                {
                    OnKeyPress(new KeyPressEventArgs(c));
                }
            }
        }

        private static string Text(MathRow row)
        {
            // Characters render as themselves and functions as name(args): summ with arguments
            // "13" and an empty row gives "summ(13,)".
            return string.Concat(row.Select(n => n.Function == null ? n.Symbol.ToString()
                : n.Function.Name + "(" + string.Join(",", n.Arguments.Select(Text)) + ")"));
        }

        [Fact]
        public void PaletteClickAndTypingBuildTheFormula()
        {
            Trigonometry trigonometry = new Trigonometry();
            // Cos is also shown so the palette holds two buttons and ClickEntry must pick by
            // function.
            trigonometry.Sin.ShowInPalette = trigonometry.Cos.ShowInPalette = true;
            Input control = new Input();
            control.ContentMetadata.FunctionDictionary.Add(trigonometry);
            control.ClickEntry(trigonometry.Sin);
            control.Type("x");
            // After typing x the cursor is at (argument, 1); Right moves it to after sin in the
            // top row, where "+1" is added.
            control.Press(Keys.Right);
            control.Type("+1");
            Assert.Equal("sin(x)+1", Text(control.Expression));
        }

        [Fact]
        public void CursorCrossesArgumentEdgesAndBackspaceRemovesWhatStandsBefore()
        {
            BaseMathFunctions functions = new BaseMathFunctions();
            functions.Summ.ShowInPalette = true;
            Input control = new Input();
            control.ContentMetadata.FunctionDictionary.Add(functions);
            control.ClickEntry(functions.Summ);
            control.Type("1");
            control.Press(Keys.Right);
            control.Type("2");
            // Right goes from the end of the second argument to after summ; Left goes back into
            // it, Back removes '2', and Left moves to the end of the first argument, where '3'
            // follows '1'.
            control.Press(Keys.Right, Keys.Left, Keys.Back, Keys.Left);
            control.Type("3");
            Assert.Equal("summ(13,)", Text(control.Expression));
            // The third Right is already at the last position and is ignored; Back then removes
            // the whole summ node, leaving an empty row.
            control.Press(Keys.Right, Keys.Right, Keys.Right, Keys.Back);
            Assert.Empty(control.Expression);
        }
    }
}
