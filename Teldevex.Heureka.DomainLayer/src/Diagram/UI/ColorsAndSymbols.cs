using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using ZedGraph;

namespace Teldevex.Heureka.DomainLayer.Diagram.UI
{

    /// <summary>
    /// Wrapper class for a colors and symbols used in diagrams.
    /// </summary>
    /// <remarks>
    /// The purpose of this class is to enable one common way of treating colors and symbols.
    /// </remarks>
    public class ColorsAndSymbols : ICloneable
    {
        #region Public properties

        /// <summary>
        /// Gets/sets color to be used for diagram curve.
        /// </summary>
        public Color Color { get; set; }

        /// <summary>
        /// Gets/sets symbol type to be used for diagram curve.
        /// </summary>
        public SymbolType SymbolType { get; set; }

        /// <summary>
        /// Gets/sets line style used for diagram curve.
        /// </summary>
        public DashStyle LineStyle { get; set; }

        /// <summary>
        /// Gets/sets flag to fill symbol or not.
        /// </summary>
        public bool FillSymbol { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for ColorsAndSymbols class.
        /// </summary>
        /// <param name="color">Color for diagram curve.</param>
        /// <param name="symbol">Symbol for diagram curve.</param>
        /// <param name="fill">Flag if symbol is to be filled or not.</param>
        /// <param name="lineStyle">The line style used for drawing the diagram curve.</param>
        public ColorsAndSymbols(Color color, SymbolType symbol, bool fill, DashStyle lineStyle)
        {
            Color = color;
            SymbolType = symbol;
            FillSymbol = fill;
            LineStyle = lineStyle;
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Setup available colors and symbols.
        /// </summary>
        /// <returns>List of available colors and symbols.</returns>
        public static List<ColorsAndSymbols> SetupColorsAndSymbols()
        {
            Color[] col =
            {
                     Color.DodgerBlue, Color.Red, Color.Orange, Color.Blue, Color.MediumSeaGreen,
                     Color.Yellow, Color.Firebrick, Color.YellowGreen, Color.Purple, Color.Green,
                     Color.LightBlue,Color.LightGoldenrodYellow,Color.Azure,Color.Coral,Color.DarkBlue,
                     Color.DarkSeaGreen, Color.LightSalmon, Color.GreenYellow,Color.Orchid,Color.RosyBrown,
                     Color.Sienna, Color.SpringGreen
                 };
            SymbolType[] symbols =
            {SymbolType.Diamond, SymbolType.Circle, SymbolType.Triangle, SymbolType.TriangleDown, SymbolType.Square};

            List<ColorsAndSymbols> result = new List<ColorsAndSymbols>();
            bool fill;
            DashStyle lineStyle;
            // Colours repeat once per pass, so entries 0 to 21 use each colour once before any
            // colour appears again.
            for (int tryCounter = 0; tryCounter < symbols.Length; tryCounter++)
            {
                for (int i = 0; i < col.Length; i++)
                {
                    // The symbol index moves by one on each pass, so every colour gets a different
                    // symbol in each of the five passes. With 22 colours the list holds 110
                    // entries; for example, colour 3 in pass 2 gets symbol index 0, the diamond.
                    int idx = (i + tryCounter) % symbols.Length;
                    // Even symbol indexes give filled symbols and solid lines, and odd ones give
                    // hollow symbols and dashed lines, so fill and line style always vary
                    // together.
                    fill = (idx % 2) == 0;
                    lineStyle = ((idx % 2) == 0 ? DashStyle.Solid : DashStyle.Dash);
                    result.Add(new ColorsAndSymbols(col[i], symbols[idx], fill, lineStyle));
                }
            }
                return result;
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Type safe clone method.
        /// </summary>
        /// <returns>Clone.</returns>
        public ColorsAndSymbols Clone()
        {
            // A memberwise copy is enough because the class holds only value types and enums.
            return (ColorsAndSymbols)MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
        #endregion
    }
}
