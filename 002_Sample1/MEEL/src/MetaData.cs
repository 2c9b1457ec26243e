/*
 * Four function collections for the palette, each exposing its functions as properties and,
 * through Functions, in a fixed order that becomes the button order. Each notation marks an
 * argument slot with '#', so the count of '#' is the number of argument rows a node gets: "#+#"
 * gives two, "sin #" gives one. Functions builds a new array on each call, but from the same
 * property instances, so a flag set on a property such as Sin shows through Functions.
 * ShowInPalette is not set here, so a function appears in the palette only after a caller sets it.
 */
using MEEL.MathTree.MetaData;

namespace MEEL.MetaData
{
    public class BaseMathFunctions : IFunctionCollection
    {
        public int ImageIndex { get; set; }

        /// <summary>
        /// Parts here are "", "+" and "": the empty texts before the first argument and after the
        /// last draw nothing.
        /// </summary>
        public MathFunction Summ { get; } = new MathFunction("summ", "#+#");
        public MathFunction Diff { get; } = new MathFunction("diff", "#\u2212#");
        public MathFunction Mult { get; } = new MathFunction("mult", "#\u00b7#");
        public MathFunction Div { get; } = new MathFunction("div", "#/#");
        public MathFunction Pow { get; } = new MathFunction("pow", "#^#");
        public MathFunction Sqrt { get; } = new MathFunction("sqrt", "\u221a#");
        /// <summary>
        /// Parts are "max(", ", " and ")", with the argument rows drawn between them.
        /// </summary>
        public MathFunction Max { get; } = new MathFunction("max", "max(#, #)");
        public MathFunction Min { get; } = new MathFunction("min", "min(#, #)");
        public MathFunction Fact { get; } = new MathFunction("factorial", "#!");
        public MathFunction Mod { get; } = new MathFunction("mod", "# mod #");

        /// <summary>
        /// This order decides the order of this collection's buttons in the palette.
        /// </summary>
        public MathFunction[] Functions => new[] { Summ, Diff, Mult, Div, Pow, Sqrt, Max, Min, Fact, Mod };
    }

    public class Trigonometry : IFunctionCollection
    {
        public int ImageIndex { get; set; }

        public MathFunction Sin { get; } = new MathFunction("sin", "sin #");
        public MathFunction Cos { get; } = new MathFunction("cos", "cos #");
        public MathFunction Tg { get; } = new MathFunction("tg", "tg #");
        public MathFunction Ctg { get; } = new MathFunction("ctg", "ctg #");

        public MathFunction[] Functions => new[] { Sin, Cos, Tg, Ctg };
    }

    public class Integrals : IFunctionCollection
    {
        public int ImageIndex { get; set; }

        /// <summary>
        /// The definite integral: lower bound, upper bound, integrand, variable.
        /// </summary>
        public MathFunction Integral { get; } = new MathFunction("integral", "\u222b[#, #] # d#");
        /// <summary>
        /// Two '#' give two argument rows: the integrand and then the variable.
        /// </summary>
        public MathFunction IndefiniteIntegral { get; } = new MathFunction("indefiniteIntegral", "\u222b # d#");

        public MathFunction[] Functions => new[] { Integral, IndefiniteIntegral };
    }

    public class Exponential : IFunctionCollection
    {
        public int ImageIndex { get; set; }

        public MathFunction Exp { get; } = new MathFunction("exp", "e^#");
        public MathFunction Ln { get; } = new MathFunction("ln", "ln #");
        public MathFunction Log { get; } = new MathFunction("log", "log #");

        public MathFunction[] Functions => new[] { Exp, Ln, Log };
    }
}
