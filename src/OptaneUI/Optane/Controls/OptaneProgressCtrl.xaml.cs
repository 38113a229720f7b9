/*
 * Draws a progress animation as a grid of white squares on a canvas, driven by a view model that
 * raises ProgressChanged for one square at a time. Each square becomes a rectangle that grows from
 * the minimum to the maximum square size after its own delay. Its storyboard and animations are
 * kept in a column-by-row array so later calls can replay them quickly. Start sets the rate from
 * the size of the fast disk being enabled and starts the view model. UpdateProgress and
 * FinishProgress then hurry the columns that lag behind, and CancelProgress stops further squares.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

using OptaneUI.Optane.Models;
using OptaneUI.Optane.ViewModels;
using Utils.Logging;
using WpfResources.Utils;

namespace OptaneUI.Optane.Controls
{
    /// <summary>
    /// Interaction logic for OptaneProgressCtrl.xaml
    /// </summary>
    public partial class OptaneProgressCtrl : UserControl
    {
        /// <summary>
        /// Reads from the view model, so it has a value only after init has run during
        /// OnInitialized.
        /// </summary>
        public double ProgressSoFar { get { return _viewModel.CurrentProgress; } }
        public int NumOfIndicativeColumns { get; set; } = 6;
        public int NumOfRows { get; set; } = 4;

        /// <summary>
        /// Chosen in GetProgressRate: 0.05 for a fast disk of 16 GiB or less, and 0.01 for a larger
        /// disk or when the size cannot be read.
        /// </summary>
        readonly double _smallOptaneDiskProgressRate = .05;
        readonly double _largeOptaneDiskProgressRate = .01;
        readonly SolidColorBrush _progressSquareColor = new SolidColorBrush(Colors.White);
        /// <summary>
        /// Relative origin at the centre, so each square scales outward from its middle instead of
        /// its top-left corner.
        /// </summary>
        readonly Point _squareTransformOrgin = new Point(.5, .5);

        OptaneProgressCtrlViewModel _viewModel;
        CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        TimeSpan _finishAnimationDuration = TimeSpan.FromMilliseconds(2000);
        /// <summary>
        /// Indexed [column, row]; a slot stays null until the view model reports that square.
        /// </summary>
        SquareAnimationContainer[,] _storyboardSqaresDrawed;
        /// <summary>
        /// First column not yet hurried by FinishOffAnimations, so each column is sped up at most
        /// once.
        /// </summary>
        int _lastCompletedColumn;

        private class SquareAnimationContainer
        {
            public ProgressSquareViewModel SquareViewModel { get; set; }
            public Rectangle Rectangle { get; set; }
            public DoubleAnimation XAnimation { get; set; }
            public DoubleAnimation YAnimation { get; set; }
            public Storyboard Storyboard { get; set; }

        }

        #region Init
        protected override void OnInitialized(EventArgs e)
        {
            InitializeComponent();

            // Not awaited, but init contains no await, so it runs to completion before
            // base.OnInitialized.
            init();

            base.OnInitialized(e);
        }

        private async Task init()
        {
            this.RegisterName("_progressSquareColor", _progressSquareColor);
            // The grid is laid out from Width and Height as they are at initialization; changing
            // the size later does not rebuild it.
            _viewModel = new OptaneProgressCtrlViewModel(Width, Height, NumOfRows, NumOfIndicativeColumns, .01);
            _viewModel.ProgressChanged += OnProgressChanged;

            // Sized from the view model's computed column count, not from NumOfIndicativeColumns.
            _storyboardSqaresDrawed = new SquareAnimationContainer[_viewModel.NumOfColumns, _viewModel.NumOfRows];
        }
        #endregion Init

        #region Public Methods

        /// <summary>
        /// Start progress bar.
        /// </summary>
        public async Task Start()
        {
            // Sets the rate from the fast disk's size first, then starts the view model with the
            // control's single cancellation token.
            _viewModel.SetProgressRate(GetProgressRate());
            _viewModel.StartProgress(_cancellationTokenSource.Token);
        }

        public void OnProgressChanged(object sender, EventArgs e)
        {
            // The square to draw travels as the event arguments object itself.
            var squareViewModel = e as ProgressSquareViewModel;

            AddSquare(squareViewModel);
        }

        public void CancelProgress()
        {
            // Unsubscribing before cancelling stops any square reported afterwards from being
            // drawn.
            _viewModel.ProgressChanged -= OnProgressChanged;
            _cancellationTokenSource.Cancel();
            Log4NetMediator.Logger.Info("Cancelled token for progress controll");
        }

        public void UpdateProgress(double newProgress)
        {
            _viewModel.UpdateProgress(newProgress);
            FinishOffAnimations();
        }

        private void FinishOffAnimations()
        {
            var columnsAhead = 3;

            // At progress exactly 1, every column is finished. Otherwise the bound trails the
            // current column by NumOfIndicativeColumns plus 3. For example, with current column 20
            // and 6 indicative columns the bound is 11, so columns from _lastCompletedColumn up to
            // 10 are hurried.
            var finishAnimationsToColumn = (_viewModel.CurrentProgress == 1) ?
                _viewModel.NumOfColumns :
                _viewModel.CurrentSquareColumn - _viewModel.NumOfIndicativeColumns - columnsAhead;

            Log4NetMediator.Logger.Info($"Closing all animations from {_lastCompletedColumn} to column  {finishAnimationsToColumn}");

            // A bound of zero or less, early in the progress, leaves every square animating at its
            // normal pace.
            if (finishAnimationsToColumn > 0)
            {
                for (var column = _lastCompletedColumn; column < finishAnimationsToColumn; column++)
                {
                    for (var row = 0; row < _viewModel.NumOfRows; row++)
                    {
                        // Each restart runs on the UI thread, since the storyboards and rectangles
                        // belong to it.
                        this.Dispatcher.Invoke(() =>
                        {
                            var container = _storyboardSqaresDrawed[column, row];
                            // Clears the per-square delay and sets both growth animations to the
                            // fixed two seconds before beginning the storyboard again.
                            container.Storyboard.BeginTime = TimeSpan.Zero;
                            container.XAnimation.Duration = _finishAnimationDuration;
                            container.YAnimation.Duration = _finishAnimationDuration;
                            container.Storyboard.Begin(this, true);
                        });
                    }
                }

                _lastCompletedColumn = finishAnimationsToColumn;
            }
        }

        private void AddSquare(ProgressSquareViewModel squareViewModel)
        {
            Rectangle rectangle = new Rectangle();

            // The name combines the hash codes of Top and Left. RegisterName throws if another
            // square already registered the same name.
            rectangle.Name = $"ProgressSquare_{squareViewModel.Top.GetHashCode()}_{squareViewModel.Left.GetHashCode()}";
            RegisterName(rectangle.Name, rectangle);

            rectangle.Width = _viewModel.MinSquareSize;
            rectangle.Height = _viewModel.MinSquareSize;
            rectangle.Opacity = 0.4;
            rectangle.RenderTransformOrigin = _squareTransformOrgin;

            ScaleTransform scaleTransform = new ScaleTransform(1, 1);
            rectangle.RenderTransform = scaleTransform;
            rectangle.Fill = _progressSquareColor;

            // Scale factor that takes a square from MinSquareSize to MaxSquareSize; for example,
            // sizes 4 and 12 give 3.
            DoubleAnimation scaleXAnimation = new DoubleAnimation()
            {
                To = _viewModel.MaxSquareSize / _viewModel.MinSquareSize,
                Duration = squareViewModel.DrawingSpeed,
            };

            Storyboard.SetTarget(scaleXAnimation, rectangle);
            Storyboard.SetTargetProperty(scaleXAnimation, new PropertyPath("RenderTransform.ScaleX"));

            DoubleAnimation scaleYAnimation = new DoubleAnimation()
            {
                To = _viewModel.MaxSquareSize  / _viewModel.MinSquareSize,
                Duration = squareViewModel.DrawingSpeed,
            };

            Storyboard.SetTarget(scaleYAnimation, rectangle);
            Storyboard.SetTargetProperty(scaleYAnimation, new PropertyPath("RenderTransform.ScaleY"));

            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(scaleYAnimation);
            storyboard.Children.Add(scaleXAnimation);
            // Staggers the squares: each one waits its own AnimationDelay before growing.
            storyboard.BeginTime = squareViewModel.AnimationDelay;

            // Begun on Loaded, once the rectangle is in the visual tree. Passing true makes the
            // storyboard controllable so FinishOffAnimations can begin it again.
            rectangle.Loaded += ((sender, args) =>
            {
                storyboard.Begin(this, true);
            });

            ProgressCanvas.Children.Add(rectangle);

            var container = new SquareAnimationContainer()
            {
                Rectangle = rectangle,
                SquareViewModel = squareViewModel,
                Storyboard = storyboard,
                XAnimation = scaleXAnimation,
                YAnimation = scaleYAnimation
            };

            Canvas.SetTop(rectangle, squareViewModel.Top);
            Canvas.SetLeft(rectangle, squareViewModel.Left);

            // Recorded so FinishOffAnimations can find it; a square reported again at the same
            // cell replaces the earlier entry.
            _storyboardSqaresDrawed[squareViewModel.Column, squareViewModel.Row] = container;
        }

        /// <summary>
        /// Finish of progress, with finish animation.
        /// </summary>
        public async Task FinishProgress()
        {
            // Waits for the view model to finish, then hurries whatever columns still lag; at
            // progress 1 this covers all columns.
            await _viewModel.FinishProgress();
            FinishOffAnimations();
        }

        /// <summary>
        /// Gets the progress speed.
        /// </summary>
        /// <returns></returns>
        public double GetProgressRate()
        {
            try
            {
                // A disk over 16 GiB selects the large-disk rate; for example, a 32 GiB module
                // gives 32 and the 0.01 rate.
                var totalGB = OptaneModel.Instance.GetFastDiskBeingEnabled().TotalSizeInBytes / (1024 * 1024 * 1024);

                Log4NetMediator.Logger.Info($"Calculated GB on fast :{totalGB}");

                return totalGB > 16 ? _largeOptaneDiskProgressRate : _smallOptaneDiskProgressRate;
            }
            catch (Exception ex)
            {
                // Any failure falls back to the large-disk rate.
                Log4NetMediator.Logger.Error("Error in GetProgressRate", ex);
                return _largeOptaneDiskProgressRate;
            }
        }

        #endregion Public Methods
    }
}
