using System;
using System.Collections.Generic;
using MEEL.MathTree.MetaData;

namespace MEEL.MathTree
{
    /// <summary>
    /// A sequence of nodes: the formula's line, or one argument of a function.
    /// </summary>
    public class MathRow : List<MathNode>
    {
    }

    /// <summary>
    /// One element of a row: a typed character, or a function with a row for each of its arguments.
    /// </summary>
    public class MathNode
    {
        public MathNode(char symbol)
        {
            Symbol = symbol;
        }

        public MathNode(MathFunction function)
        {
            Function = function;
            Arguments = new MathRow[function.Parts.Length - 1];
            for (int i = 0; i < Arguments.Length; i++)
            {
                Arguments[i] = new MathRow();
            }
        }

        public char Symbol { get; }

        public MathFunction Function { get; }

        /// <summary>
        /// Null for a character.
        /// </summary>
        public MathRow[] Arguments { get; }
    }

    /// <summary>
    /// A type of value that formulas work with; the designer keeps it as a serialized resource.
    /// </summary>
    [Serializable]
    public class MathType
    {
    }
}

namespace MEEL.MathTree.MetaData
{
    public interface IFunctionCollection
    {
        int ImageIndex { get; set; }

        MathFunction[] Functions { get; }
    }

    public class TypeCollection : List<MathType>
    {
    }

    public class MathFunction
    {
        /// <summary>
        /// The notation writes each argument as '#', e.g. "max(#, #)".
        /// </summary>
        public MathFunction(string name, string notation)
        {
            Name = name;
            Parts = notation.Split('#');
        }

        public string Name { get; set; }

        public int ImageIndex { get; set; }

        public bool ShowInPalette { get; set; }

        /// <summary>
        /// The texts written before, between and after the arguments: one more than there are arguments.
        /// </summary>
        public string[] Parts { get; }
    }
}
