using System;
using System.Drawing;
using System.Windows.Forms;

namespace LEDClockCtrl
{
    /// <summary>
    /// Shows minutes and seconds, MM:SS, as four DigitalDisplay digits and a colon, and counts
    /// them down in real time.
    /// </summary>
    public class LEDClockControl : Control
    {
        private DigitalDisplay[] _digits = new DigitalDisplay[4];
        private DigitalDisplay _colon;
        private DigitalDisplay.ColonType _colonShape;
        private Timer _timer = new Timer();
        private int _msRemaining;
        private int _tickEnd;

        public event EventHandler CountdownCompleted;

        public LEDClockControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
                ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            for (int i = 0; i < _digits.Length; i++)
                _digits[i] = new DigitalDisplay(Rectangle.Empty, ForeColor);
            _colon = new DigitalDisplay(Rectangle.Empty, ForeColor);
            _timer.Interval = 100;
            _timer.Tick += new EventHandler(timer_Tick);
        }

        public DigitalDisplay.ColonType ColonShape
        {
            get { return _colonShape; }
            set { _colonShape = value; Invalidate(); }
        }

        /// <summary>
        /// Shows the time without counting.
        /// </summary>
        public void SetCountdown(int milliseconds)
        {
            _timer.Stop();
            _msRemaining = milliseconds;
            Invalidate();
        }

        /// <summary>
        /// Shows the time and counts it down; CountdownCompleted is raised once on reaching zero.
        /// </summary>
        public void Start(int milliseconds)
        {
            SetCountdown(milliseconds);
            _tickEnd = Environment.TickCount + milliseconds;
            _timer.Start();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            _msRemaining = Math.Max(0, _tickEnd - Environment.TickCount);
            Invalidate();
            if (_msRemaining == 0)
            {
                _timer.Stop();
                if (CountdownCompleted != null)
                    CountdownCompleted(this, EventArgs.Empty);
            }
        }

        protected override void OnForeColorChanged(EventArgs e)
        {
            foreach (DigitalDisplay d in _digits)
                d.SetPenColor(ForeColor);
            _colon.SetPenColor(ForeColor);
            base.OnForeColorChanged(e);
        }

        /// <summary>
        /// The width is split into nine units: two for each digit and one for the colon, which
        /// gets a digit-sized area centred on its unit so that its dots share the digits' line
        /// width.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            int unit = Width / 9;
            int pad = Math.Max(1, Height / 10);
            Size sizeDigit = new Size(2 * unit - 2 * pad, Height - 2 * pad);
            int[] xDigits = { 0, 2 * unit, 5 * unit, 7 * unit };
            for (int i = 0; i < _digits.Length; i++)
                _digits[i].Resize(new Rectangle(new Point(xDigits[i] + pad, pad), sizeDigit));
            _colon.Resize(new Rectangle(new Point(4 * unit + unit / 2 - sizeDigit.Width / 2, pad), sizeDigit));
            base.OnResize(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Whole seconds, rounded up: 2.1 s left shows 00:03.
            int seconds = (_msRemaining + 999) / 1000;
            int[] values = { seconds / 600 % 10, seconds / 60 % 10, seconds % 60 / 10, seconds % 10 };
            for (int i = 0; i < _digits.Length; i++)
                _digits[i].SetDisplay(values[i], e.Graphics);
            _colon.DrawColon(e.Graphics, _colonShape, false);
            base.OnPaint(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
