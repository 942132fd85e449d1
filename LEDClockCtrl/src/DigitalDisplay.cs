/*
 * Draws one seven-segment digit cell with GDI+ lines, plus an optional two-dot colon. The
 * constructor and Resize work out a stroke width, seven segment endpoint pairs and two colon
 * squares from a bounding rectangle. SetDisplay stores which pattern to show and calls Draw, which
 * strokes each segment with either a bright pen or a quarter-intensity pen. Resize must run again
 * whenever the rectangle changes, because Draw and DrawColon only read the stored geometry.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using FenbeNor;

namespace LEDClockCtrl
{
    public class DigitalDisplay
    {
        /// <summary>
        /// Selects whether DrawColon outlines its two dots as ellipses or as squares.
        /// </summary>
        public enum ColonType
        {
            Circular,
            Rectangular,
        }

        private Pen penBright;
        private Pen penDim;

        /// <summary>
        /// Bit i of an entry selects segment i of _segments: a set bit draws that segment with
        /// penBright and a clear bit with penDim. Entries 10 and 11 are reached only through the
        /// char overload of SetDisplay.
        /// </summary>
        private static int[] displayNum = new int[] {
            // 7 bit representation of digit: 1 = color, 0 = dimmed.
            0x3F,                   // 0
            0x0C,                   // 1
            0x76,                   // 2
            0x5E,                   // 3
            0x4D,                   // 4
            0x5B,                   // 5
            0x7B,                   // 6
            0x0E,                   // 7
            0x7F,                   // 8
            0x5F,                   // 9
            0x6F,                   // A
            0x67,                   // P
        };
        /// <summary>
        /// Index into displayNum, or -1 to draw every segment dim.
        /// </summary>
        private int _ixCharacter = -1;
        private float _widthLine = 20;
        /// <summary>
        /// Endpoint pairs in the order laid out by CalculateLineEnds: 0 upper left, 1 top, 2 upper
        /// right, 3 lower right, 4 bottom, 5 lower left, 6 middle.
        /// </summary>
        private MyPair<Point, Point>[] _segments = new MyPair<Point, Point>[7];
        private Rectangle colonRect1;
        private Rectangle colonRect2;

        internal DigitalDisplay(Rectangle rect, Color clr)
        {
            penBright = new Pen(clr);
            penBright.StartCap = System.Drawing.Drawing2D.LineCap.Triangle;
            penBright.EndCap = System.Drawing.Drawing2D.LineCap.Triangle;

            // Cloned so that the dim pen shares the triangle caps; Resize then sets its width and
            // colour.
            penDim = (Pen)penBright.Clone();

            for (int i = 0; i < _segments.Length; i++)
                _segments[i] = new MyPair<Point, Point>();
            
            Resize(rect);
        }

        /// <summary>
        /// The stroke width is a fifth of the rectangle width, using integer division, clamped to
        /// 1..20. A 100-wide cell gives 20 and a 40-wide cell gives 8. Every other piece of
        /// geometry is derived from this width.
        /// </summary>
        internal void Resize(Rectangle rect)
        {
            // Make a line width.
            _widthLine = Math.Max(1, Math.Min(20, rect.Width / 5));
            penBright.Width = _widthLine;
            penDim.Width = _widthLine;

            setDimPen();

            CalculateLineEnds(rect);
            CalculateColonRectangles(rect);
        }

        private void setDimPen(){
            // FromArgb with three values gives an opaque colour at a quarter of each channel, so
            // (200,100,40) becomes (50,25,10); penBright's alpha is not carried over.
            penDim.Color = Color.FromArgb(penBright.Color.R / 4, penBright.Color.G / 4, penBright.Color.B / 4);
        }
        internal void SetPenColor(Color c)
        {
            penBright.Color = c;
            setDimPen();
        }

        private void CalculateLineEnds(Rectangle rect)
        {
            // The right column is inset by one stroke width so the line stays inside the cell. For
            // a 100x200 cell at the origin with width 20, the columns are x=0 and x=80 and the
            // rows are y=0, y=90 and y=180.
            _segments[0].First.X = _segments[0].Second.X = _segments[1].First.X = _segments[4].Second.X = _segments[5].First.X =
                _segments[5].Second.X = _segments[6].First.X = rect.Left;
            _segments[1].Second.X = _segments[2].First.X = _segments[2].Second.X = _segments[3].First.X = _segments[3].Second.X =
                _segments[4].First.X = _segments[6].Second.X = rect.Left + rect.Width - (int)_widthLine;
            _segments[0].Second.Y = _segments[1].First.Y = _segments[1].Second.Y = _segments[2].First.Y = rect.Top;
            _segments[0].First.Y = _segments[2].Second.Y = _segments[3].First.Y = _segments[5].Second.Y = _segments[6].First.Y =
                _segments[6].Second.Y = rect.Top + (int)((rect.Height - _widthLine) / 2);
            _segments[3].Second.Y = _segments[4].First.Y = _segments[4].Second.Y = _segments[5].First.Y = rect.Top + rect.Height - (int)_widthLine;

            // Separate the lines a little bit.
            SeparateLines();
        }

        private void SeparateLines()
        {
            Point temp;
            // The swap makes First the top or left end, since segments 0, 4 and 5 are laid out
            // reversed. The shortening below then moves both ends inward by (int)(width/1.6),
            // which is 12 for width 20, so that neighbouring segments leave a gap instead of
            // overlapping.
            foreach (MyPair<Point, Point> p in _segments)
            {
                // Flip them around if they're inivalid.
                if ((p.First.X > p.Second.X) || (p.First.Y > p.Second.Y))
                {
                    temp = p.First;
                    p.First = p.Second;
                    p.Second = temp;
                }

                // Shorten horizontal lines equal on both ends.
                if (p.First.Y == p.Second.Y)
                {
                    p.First.X += (int)(_widthLine / 1.6);
                    p.Second.X -= (int)(_widthLine / 1.6);
                }
                // Shorten vertical lines equal on both ends.
                if (p.First.X == p.Second.X)
                {
                    p.First.Y += (int)(_widthLine / 1.6);
                    p.Second.Y -= (int)(_widthLine / 1.6);
                }

            }

        }

        private void CalculateColonRectangles(Rectangle rect)
        {
            colonRect1 = colonRect2 = rect;
            // Both squares are centred horizontally and sized to the stroke, with their tops at
            // one-third and two-thirds of the cell height.
            colonRect2.X = colonRect1.X = rect.X + (int)((rect.Width - _widthLine) / 2);
            colonRect1.Y = rect.Y + rect.Height / 3;
            colonRect2.Y = rect.Y + rect.Height * 2 / 3;
            colonRect1.Height = colonRect1.Width = colonRect2.Height = colonRect2.Width = (int)_widthLine;

        }


        internal void SetDisplay(Graphics g)                     // Dim the entire display.
        {
            _ixCharacter = -1;
            Draw(g);
        }

        internal void SetDisplay(int nValue, Graphics g)
        {
            // nValue indexes displayNum when drawing, so it must be -1 or 0 through 11.
            _ixCharacter = nValue;
            Draw(g);
        }

        internal void SetDisplay(char c, Graphics g)
        {
            switch (Char.ToUpper(c))
            { 
                case ('A'):
                    _ixCharacter = 10;
                    break;
                case ('P'):
                    _ixCharacter = 11;
                    break;
                default:
                    _ixCharacter = -1;                      // Dim the entire display.
                    // Debug.Assert only fires in debug builds; in other builds an unknown
                    // character simply dims the digit.
                    System.Diagnostics.Debug.Assert(false,"Character must be 'A' or 'P'.");
                    break;
            }
            Draw(g);
        }

        internal void Draw(Graphics g)
        {
            Pen pen;

            // Draw the individual members of the array.
            if (_ixCharacter == -1)
            {
                for (int i = 0; i < _segments.Length; i++)
                    g.DrawLine(penDim, _segments[i].First, _segments[i].Second);
                return;
            }
            // Each segment i is bright when bit i of the pattern is set, so a pattern of 0x03
            // would light only segments 0 and 1.
            for (int i = 0; i < _segments.Length; i++)
            {
                pen = (_ixCharacter == -1) ? penDim :
                    ((displayNum[_ixCharacter] & (1 << i)) == 0) ?
                        penDim :
                        penBright;
                g.DrawLine(pen, _segments[i].First, _segments[i].Second);
            }
        }

        internal void DrawColon(Graphics g, ColonType type, bool bDim)
        {
            // Only outlines are drawn, at the stroke width, in the squares computed at the last
            // Resize. A ColonType outside the two cases draws nothing.
            Pen pen = (bDim) ? penDim : penBright;
            switch (type)
            {
                case (ColonType.Circular):
                    g.DrawEllipse(pen, colonRect1);
                    g.DrawEllipse(pen, colonRect2);
                    break;
                case (ColonType.Rectangular):
                    g.DrawRectangle(pen, colonRect1);
                    g.DrawRectangle(pen, colonRect2);
                    break;
            }
        }

    }
}
