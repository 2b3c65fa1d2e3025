using System.Collections.Generic;
using System.Drawing;

namespace Common
{
    /// <summary>
    /// The border style of a row or column edge. 0 draws no border.
    /// </summary>
    public enum LineStye
    {
        None = 0,
        Solid,
        Dot,
        Bold
    }

    public enum TextAlignment
    {
        Left,
        Center,
        Right
    }

    /// <summary>
    /// One line of the printed table: its height, its row borders (drawn from the left to the
    /// right margin, in Brush) and its columns, left to right. A body row may have no columns.
    /// </summary>
    public class PrintRow
    {
        public List<PrintColumn> Columns { get; set; }
        public int Height { get; set; }
        public Brush Brush { get; set; }
        public LineStye TopLine { get; set; }
        public LineStye BottomLine { get; set; }
        public LineStye LeftLine { get; set; }
        public LineStye RightLine { get; set; }
    }

    /// <summary>
    /// One cell of a row: its text, font, brush (text and borders), width and borders.
    /// </summary>
    public class PrintColumn
    {
        public string Value { get; set; }
        public Font Font { get; set; }
        public Brush Brush { get; set; }
        public int Width { get; set; }
        public LineStye TopLine { get; set; }
        public LineStye BottomLine { get; set; }
        public LineStye LeftLine { get; set; }
        public LineStye RightLine { get; set; }
        public TextAlignment TextAlignment { get; set; }
    }
}
