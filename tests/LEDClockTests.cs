/*
 * Checks the seven-segment DigitalDisplay by drawing into a bitmap and reading one pixel at the
 * centre of each segment, and checks the LEDClockControl countdown by pumping messages on a shown
 * form. Draw reports the segments as a string of 1 (lit), 0 (dim) and ? (neither), in the order
 * UL, T, UR, LR, B, LL, M.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LEDClockCtrl;
using Xunit;

public class LEDClockTests
{
    /// <summary>
    /// Dim is the lit colour at a quarter of its strength: 255 / 4 gives 63. Likewise (0, 200, 40)
    /// dims to (0, 50, 10).
    /// </summary>
    static readonly Color Lit = Color.Red, Dim = Color.FromArgb(63, 0, 0);

    // Centres of the segments UL, T, UR, LR, B, LL, M of a display drawn in (10, 10, 50, 100).
    static readonly Point[] Segments = {
        new Point(10, 32), new Point(30, 10), new Point(50, 32), new Point(50, 77),
        new Point(30, 100), new Point(10, 77), new Point(30, 55) };

    static string Draw(DigitalDisplay display, Action<Graphics> set, Color lit, Color dim)
    {
        using (var bmp = new Bitmap(70, 120))
        {
            using (var g = Graphics.FromImage(bmp))
                set(g);
            string shown = "";
            foreach (Point p in Segments)
            {
                int argb = bmp.GetPixel(p.X, p.Y).ToArgb();
                // A pixel of neither colour reads "?", so a segment drawn wrongly fails clearly
                // instead of counting as dim.
                shown += argb == lit.ToArgb() ? "1" : argb == dim.ToArgb() ? "0" : "?";
            }
            return shown;
        }
    }

    [Fact]
    public void Digits_and_A_P_light_their_segments()
    {
        var display = new DigitalDisplay(new Rectangle(10, 10, 50, 100), Lit);
        // For example, 1 is "0011000": only UR and LR are lit.
        string[] digits = { "1111110", "0011000", "0110111", "0111101", "1011001",
                            "1101101", "1101111", "0111000", "1111111", "1111101" };
        for (int n = 0; n < 10; n++)
            Assert.Equal(digits[n], Draw(display, g => display.SetDisplay(n, g), Lit, Dim));
        Assert.Equal("1111011", Draw(display, g => display.SetDisplay('a', g), Lit, Dim));
        Assert.Equal("1110011", Draw(display, g => display.SetDisplay('P', g), Lit, Dim));
        Assert.Equal("0000000", Draw(display, g => display.SetDisplay(g), Lit, Dim));
    }

    [Fact]
    public void SetPenColor_changes_lit_and_dim_segments()
    {
        var display = new DigitalDisplay(new Rectangle(10, 10, 50, 100), Lit);
        display.SetPenColor(Color.FromArgb(0, 200, 40));
        Assert.Equal("0011000", Draw(display, g => display.SetDisplay(1, g), Color.FromArgb(0, 200, 40), Color.FromArgb(0, 50, 10)));
    }

    [Fact]
    public void Countdown_completes_once_and_shows_zero()
    {
        using (var form = new Form())
        {
            // As CamManager's designer part sets it up.
            var clock = new LEDClockControl { BackColor = Color.Black, ForeColor = Color.Red,
                ColonShape = DigitalDisplay.ColonType.Circular, Size = new Size(79, 28) };
            form.Controls.Add(clock);
            form.Show();
            int completed = 0;
            clock.CountdownCompleted += (s, e) => completed++;
            clock.Start(1500);
            Ui.PumpUntil(() => completed > 0, 5000);
            // Pumps 400 ms more so that a second CountdownCompleted would be counted.
            Ui.PumpUntil(() => false, 400);
            Assert.Equal(1, completed);

            using (var bmp = new Bitmap(79, 28))
            {
                clock.DrawToBitmap(bmp, new Rectangle(0, 0, 79, 28));
                // Each digit is 0: top segment lit, middle segment dim.
                foreach (int x in new[] { 8, 24, 48, 64 })
                {
                    // In the 28-pixel-high control, row 2 falls on each digit's top segment and
                    // row 13 on its middle segment.
                    Assert.Equal(Lit.ToArgb(), bmp.GetPixel(x, 2).ToArgb());
                    Assert.Equal(Dim.ToArgb(), bmp.GetPixel(x, 13).ToArgb());
                }
            }
        }
    }
}
