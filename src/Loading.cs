/*
 * Draws a spinner: a WinForms timer advances step and repaints, and OnPaint fades each spoke by
 * how many ticks ago it led. The timer ticks on the UI thread, so step needs no locking. The
 * radii, width and colour are read on every paint, so a change shows at the next tick.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WelneRix
{
    /// <summary>
    /// A spinner: SpokesMember spokes between the two radii, the brightest one moving on by one
    /// every Speed milliseconds while it runs.
    /// </summary>
    public class Loading : Control
    {
        private readonly Timer timer = new Timer();
        private int step;

        public int InnerCircleRadius { get; set; }
        public int OutnerCircleRadius { get; set; }
        public int LineWidth { get; set; }
        public int SpokesMember { get; set; }
        public Color ThemeColor { get; set; }

        public int Speed
        {
            get { return timer.Interval; }
            // Timer.Interval throws below 1, so zero or negative speeds are raised to 1 ms.
            set { timer.Interval = Math.Max(1, value); }
        }

        public Loading()
        {
            InnerCircleRadius = 8;
            OutnerCircleRadius = 15;
            LineWidth = 3;
            SpokesMember = 12;
            ThemeColor = Color.WhiteSmoke;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
            timer.Tick += (sender, e) =>
            {
                // Math.Max keeps the modulus away from zero; with 12 spokes step runs 0 to 11 and
                // wraps.
                step = (step + 1) % Math.Max(1, SpokesMember);
                Invalidate();
            };
        }

        public void Start()
        {
            timer.Start();
        }

        public void Stop()
        {
            timer.Stop();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (SpokesMember <= 0)
            {
                return;
            }
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            PointF center = new PointF(Width / 2f, Height / 2f);
            for (int i = 0; i < SpokesMember; i++)
            {
                double angle = 2 * Math.PI * i / SpokesMember;
                // Adding SpokesMember keeps age non-negative: with step 2, spoke 5 of 12 gives (2
                // - 5 + 12) % 12 = 9.
                int age = (step - i + SpokesMember) % SpokesMember;
                // The leading spoke is opaque; with 12 spokes an age of 9 gives 255 - 1800 / 12 =
                // 105.
                int alpha = 255 - age * 200 / SpokesMember;
                using (Pen pen = new Pen(Color.FromArgb(alpha, ThemeColor), LineWidth))
                {
                    pen.StartCap = LineCap.Round;
                    pen.EndCap = LineCap.Round;
                    e.Graphics.DrawLine(pen,
                        center.X + (float)(InnerCircleRadius * Math.Cos(angle)), center.Y + (float)(InnerCircleRadius * Math.Sin(angle)),
                        center.X + (float)(OutnerCircleRadius * Math.Cos(angle)), center.Y + (float)(OutnerCircleRadius * Math.Sin(angle)));
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                timer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
