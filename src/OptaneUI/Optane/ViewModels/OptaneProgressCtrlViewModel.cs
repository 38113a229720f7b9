/*
 * Drives a grid-of-squares progress animation. The constructor sizes a grid to fit Width and
 * Height, and StartProgress walks it column by column, raising ProgressChanged with one
 * ProgressSquareViewModel per square and pausing between squares. The pause comes from
 * ProgressRate, a fraction of the whole per second, spread over the squares still to draw.
 * UpdateProgress takes real progress values, measures the observed rate and recomputes
 * ProgressRate so the remaining squares end when the work is expected to. FinishProgress reports
 * completion and then waits for the drawing loop to end.
 */
using log4net;
using Utils.Logging;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace OptaneUI.Optane.ViewModels
{
    public class OptaneProgressCtrlViewModel
    {
        public delegate void ProgressChangedEventHandler(Object sender, EventArgs args);
        public event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Multiplier on the drawing time that gives the upper bound of each square's random
        /// animation delay.
        /// </summary>
        const double SQUARE_DISPERSION_RATE = 1.5;
        const double MAX_PROGRESS = 1.0;        
        const double ONE_PERCENT = 0.01;

        /// <summary>
        /// Squares already raised; CalculateDelays spreads the remaining progress over
        /// TotalNumOfSquares minus this count.
        /// </summary>
        private int _numOfSquaresDrawnSoFar;
        private int _maxAnimDelay;

        private TimeSpan _squarePause;

        private DateTime _progressStartTime;

        private double _squareTop;
        private double _squareLeft;

        private TimeSpan _squareAnimationDelay;

        private TimeSpan _squareDrawingSpeed;

        public int NumOfIndicativeColumns { get; set; }
        public int NumOfRows { get; set; }

        public double Height { get; set; }
        public double Width { get; set; }


        public double CurrentProgress { get; private set; }

        double? _prevUpdateValue;
        DateTime _prevUpdateTime;
        public bool IsInProgress { get; private set; }

        public double ProgressRate { get; private set; }

        public double MinSquareSize { get; private set; } = 0.1;
        public double MaxSquareSize { get; }

        public void SetProgressRate(double newRate)
        {
            ProgressRate = newRate;
            CalculateDelays();
        }

        public double SquarePadding { get; } = 2;

        public int NumOfColumns { get;  }
        public int TotalNumOfSquares { get; }

        public int CurrentSquareRow { get; private set; }
        public int CurrentSquareColumn { get; private set; }

        private readonly int _minAnimDelay = 10;

        public OptaneProgressCtrlViewModel(
            double width,
            double height,
            int numOfRows,
            int numOfIndicativeColumns = 4,
            double progressRate = ONE_PERCENT)
        {
            if ((width <= 0) || (height <= 0) || (numOfRows <= 0) || (numOfIndicativeColumns <= 0) || (progressRate <= 0))
            {
                throw new Exception("Input parameter cannot be less or equal 0");
            }

            Width = width;
            Height = height;
            NumOfRows = numOfRows;
            NumOfIndicativeColumns = numOfIndicativeColumns;

            ProgressRate = progressRate;

            _squareTop = SquarePadding;
            _squareLeft = SquarePadding;

            // Example: Height 50, 4 rows and padding 2 give (50 - 2*5) / 4 = 10, so with Width 130
            // the grid has (int)(130 / 12) = 10 columns and 40 squares.
            MaxSquareSize = (Height -(SquarePadding * (NumOfRows + 1)) )/ NumOfRows;                       
            NumOfColumns = (int)(Width / (MaxSquareSize + SquarePadding));
            TotalNumOfSquares = NumOfColumns * NumOfRows;

            CalculateDelays();
        }

        private void CalculateDelays()
        {
            try
            {
                var restProgress = MAX_PROGRESS - CurrentProgress;
                // Example: at progress 0 with rate 0.01 and 40 squares, 1 / 0.01 / 40 = 2.5 s
                // between squares, so the whole bar takes 100 s.
                var squarePauseSec = restProgress / ProgressRate / (TotalNumOfSquares - _numOfSquaresDrawnSoFar);

                _squarePause = TimeSpan.FromSeconds(squarePauseSec);

                // Example: rate 0.01 with 10 columns and 4 indicative columns gives 0.01 / 0.01 /
                // 2.5 * 100 = 40 s; the line below keeps it at 0.01 s or more.
                var onePercentTimeSec = ONE_PERCENT / ProgressRate / ((double)NumOfColumns / NumOfIndicativeColumns) * 100;
                _squareDrawingSpeed = TimeSpan.FromSeconds(Math.Max(onePercentTimeSec, ONE_PERCENT));
                // Upper bound in milliseconds for the random per-square delay: 1.5 times the
                // drawing time but at least 10 ms, so 40 s gives 60000.
                _maxAnimDelay = Math.Max(_minAnimDelay, (int)(_squareDrawingSpeed.TotalMilliseconds * SQUARE_DISPERSION_RATE));
            }
            catch (Exception ex)
            {
                Log4NetMediator.Logger.Error("Exception at progress bar: CalclateDelays", ex);
                throw;
            }
        }

        public async Task StartProgress(CancellationToken cancellationToken)
        {
            Log4NetMediator.Logger.Info($"Time: {DateTime.Now:hh.mm.ss.ffffff} Start progress: Current progresss {CurrentProgress:p}, rate {ProgressRate} , delay {_squarePause.TotalSeconds} in sec");

            // Measures time spent outside the delay, including ProgressChanged handlers, so it can
            // be subtracted from the pause and keep squares about _squarePause apart.
            var stopatch = new Stopwatch();
            stopatch.Start();
            var rnd = new Random();

            try
            {
                // Step between neighbouring squares' top-left corners: one square plus one
                // padding.
                var workingArea = MaxSquareSize + SquarePadding;
               
                // The first UpdateProgress call measures its rate from this moment.
                _progressStartTime = DateTime.Now;
                IsInProgress = true;
                
                for (int column = 0; column < NumOfColumns; column++)
                {                                                                
                    for (int row = 0; row < NumOfRows; row++)
                    {
                        _squareAnimationDelay = TimeSpan.FromMilliseconds(rnd.Next(_minAnimDelay, _maxAnimDelay));

                        // A cancel seen here only ends the current column's row loop; later
                        // columns break at their first row, so no more squares are raised. A
                        // cancel during Task.Delay instead throws, and the catch logs and
                        // rethrows.
                        if (cancellationToken.IsCancellationRequested)
                        {
                            Log4NetMediator.Logger.Info("Progress Cancellation Requested");
                            IsInProgress = false;
                            break;
                        }

                        // Counted before RefreshProgress, so the first square reports 1 /
                        // TotalNumOfSquares and the last reports exactly 1.
                        _numOfSquaresDrawnSoFar++;
                        RefreshProgress();
                        CurrentSquareRow = row;
                        CurrentSquareColumn = column;
                        // Handlers run synchronously inside this call; their time is counted by
                        // the stopwatch and shortens the pause.
                        ProgressChanged?.Invoke(this, GetNextSquare());
                        _squareTop += workingArea;

                        stopatch.Stop();
                        var timeElapsed = Math.Round(stopatch.Elapsed.TotalMilliseconds);
                        // Example: a 2500 ms pause with 300 ms already spent since the last
                        // restart waits 2200 ms; if more than the pause has passed, there is no
                        // wait.
                        var delay = Math.Round(_squarePause.TotalMilliseconds) - timeElapsed;
                        stopatch.Reset();

                        if (delay > 0)
                        {
                            // _squarePause is read again for every square, so a rate changed by
                            // UpdateProgress takes effect at the next square.
                            await Task.Delay(TimeSpan.FromMilliseconds(delay), cancellationToken);
                        }

                        stopatch.Start();
                    }

                    // After each column the next one starts again at the top, one step to the
                    // right.
                    _squareTop = SquarePadding;
                    _squareLeft += workingArea;
                }                               
            }
            catch (Exception ex)
            {
                Log4NetMediator.Logger.Error("Exception at progress bar", ex);
                throw;
            }
            finally
            {
                // Runs on normal end, cancel or error, so FinishProgress's polling of IsInProgress
                // always sees the loop stop.
                stopatch.Reset();
                IsInProgress = false;
                Log4NetMediator.Logger.Info($"Time: {DateTime.Now:hh.mm.ss.ffffff} End progress: Current progresss {CurrentProgress:p}, rate {ProgressRate} , delay {_squarePause.TotalSeconds} in sec");
            }
        }


        private void RefreshProgress()
        {
            // Progress is the fraction of squares drawn; e.g. 15 of 60 gives 0.25, and the last
            // square gives exactly 1.
            CurrentProgress = (double)_numOfSquaresDrawnSoFar / TotalNumOfSquares;
        }

        public void UpdateProgress(double newProgressValue)
        {
            // A zero or negative report is ignored: it neither sets the baseline nor changes the
            // rate.
            if (newProgressValue <= 0)
                return;


            var newTime = DateTime.UtcNow;
            double actualProgressRate;

            if (_prevUpdateValue == null)
            {
                _prevUpdateValue = newProgressValue;
                _prevUpdateTime = newTime;
                var timeElapsedsinceStart = DateTime.UtcNow - _progressStartTime.ToUniversalTime();

                // Example: a first report of 0.2 ten seconds after StartProgress began gives 0.02
                // per second.
                actualProgressRate = newProgressValue / timeElapsedsinceStart.TotalSeconds;

                Log4NetMediator.Logger.Info($"Time: {newTime:hh.mm.ss.ffffff} First Update progress: Current progresss {CurrentProgress:p}, new progress {newProgressValue:p} , delay {_squarePause.TotalSeconds} in sec");
            }
            // Completion is always taken, however close the last report was, so the bar speeds up.
            else if (Math.Abs(newProgressValue - _prevUpdateValue.Value) > ONE_PERCENT
                     || (newProgressValue >= MAX_PROGRESS && _prevUpdateValue.Value < MAX_PROGRESS))
            {
                // Later reports are measured against the last accepted one, which then becomes the
                // new baseline; e.g. 0.2 to 0.3 over 5 s gives 0.02 per second, while 0.205 after
                // 0.2 is skipped because it differs by less than 0.01.
                var timeElapsedSinceLastUpdate = DateTime.UtcNow - _prevUpdateTime;
                actualProgressRate = (newProgressValue - _prevUpdateValue.Value) / timeElapsedSinceLastUpdate.TotalSeconds;

                _prevUpdateValue = newProgressValue;
                _prevUpdateTime = newTime;
            }
            else
            {
                Log4NetMediator.Logger.Info($"Time: progress difference too small new proress {newProgressValue} prev progress {_prevUpdateValue.Value}");
                return;
            }


            // What remains is the bar's own drawn fraction, not the reported value.
            var restProgress = MAX_PROGRESS - CurrentProgress;
            var processRateBefore = ProgressRate;

            if (restProgress > 0)
            {
                // Example: 0.3 reported at 0.02 per second leaves 0.7 / 0.02 = 35 s; if the bar
                // shows 0.5, the new rate is 0.5 / 35, about 0.0143, so the bar ends with the
                // work. On a completion report the seconds to finish are 0, the rate becomes
                // positive infinity, and CalculateDelays gives a zero pause with the 0.01 s
                // drawing minimum, so the remaining squares are raised back to back.
                ProgressRate = restProgress / GetSecondsToFinish(actualProgressRate, newProgressValue);

                CalculateDelays();
            }

            Log4NetMediator.Logger.Info($"Time: {newTime:hh.mm.ss.ffffff} Update progress: Current progresss {CurrentProgress:p}, rate before update {processRateBefore} new progress {newProgressValue:p}  new rate {ProgressRate} actuall rate {actualProgressRate}, delay {_squarePause.TotalSeconds} in sec");
        }

        private double GetSecondsToFinish(double progressRate, double progressValue)
        {
            var restProgress = MAX_PROGRESS - progressValue;
            // Remaining real work divided by the measured rate.
            return restProgress / progressRate;
        }

        private ProgressSquareViewModel GetNextSquare()
        {
            // A new object for each square, holding the position, timing and progress in effect
            // when it was raised.
            return new ProgressSquareViewModel
            {
                AnimationDelay = _squareAnimationDelay,
                DrawingSpeed = _squareDrawingSpeed,
                Left = _squareLeft,
                Top = _squareTop,
                Percentile = CurrentProgress,
                Row = CurrentSquareRow,
                Column = CurrentSquareColumn
            };
        }

        public async Task FinishProgress()
        {
            Log4NetMediator.Logger.Warn($"Finish progress Entered ");
            
            // A completion report speeds the bar through its remaining squares; the loop below
            // then polls every 500 ms until StartProgress has finished, and returns at once if no
            // drawing is running.
            UpdateProgress(MAX_PROGRESS);

            while (IsInProgress)
            {
                await Task.Delay(500);
                Log4NetMediator.Logger.Info($"Time: {DateTime.Now:hh.mm.ss.ffffff} Finish progress: Current progresss {CurrentProgress:p},   rate {ProgressRate}, delay {_squarePause.TotalSeconds} in sec");
            }
        }
    }
}
