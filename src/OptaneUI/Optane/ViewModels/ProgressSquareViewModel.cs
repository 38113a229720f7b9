/*
 * Event arguments for one grid square: its position, row and column, its animation timing, and the
 * progress fraction reached when it was raised.
 */
using System;

namespace OptaneUI.Optane.ViewModels
{
    public class ProgressSquareViewModel: EventArgs
    {
        public double Percentile { get; set; }

        public double Top { get; set; }
        public double Left { get; set; }

        public TimeSpan AnimationDelay { get; set; }
        public TimeSpan DrawingSpeed { get; set; }

        public int Row { get; set; }
        public int Column { get; set; }
    }
}
