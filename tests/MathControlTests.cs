using System.Drawing;
using System.Linq;
using MEEL.MathTree;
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
                    count += bitmap.GetPixel(x, y).ToArgb() == background.ToArgb() ? 0 : 1;
                }
            }
            return count;
        }

        [Fact]
        public void SaveToImageDrawsTheFormulaAloneOnTheBackground()
        {
            MathControl control = new MathControl();
            Assert.Equal(0, Ink(control.SaveToImage(Color.Yellow), Color.Yellow));

            MathNode root = new MathNode(new BaseMathFunctions().Sqrt);
            root.Arguments[0].Add(new MathNode('2'));
            control.Expression = new MathRow { root, new MathNode('+'), new MathNode('1') };
            Image image = control.SaveToImage(Color.Yellow);
            Assert.Equal(Color.Yellow.ToArgb(), ((Bitmap)image).GetPixel(0, 0).ToArgb());
            Assert.True(Ink(image, Color.Yellow) > 0);
            Assert.True(image.Width > 2 * control.LayoutOptions.LeftIndent);
        }
    }
}
