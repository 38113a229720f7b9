/*
 * Checks the square-grid progress control. The tests cover how its arguments size the grid, the
 * order and position in which squares are raised through ProgressChanged, finishing, cancelling
 * and sizes that leave no grid. StartProgress runs until every square is raised or the token is
 * cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OptaneUI.Optane.ViewModels;
using System.Threading.Tasks;
using Xunit;

namespace OptaneUI.Tests
{
    public class ProgressTests
    {
        [Fact]
        public async Task SquaresFillTheGridColumnByColumn()
        {
            // These arguments give 8 columns by 4 rows, so 32 squares of at most size 10.
            var progress = new OptaneProgressCtrlViewModel(100, 50, 4, 4, 1000);
            var squares = new List<ProgressSquareViewModel>();
            progress.ProgressChanged += (sender, e) => squares.Add((ProgressSquareViewModel)e);

            await progress.StartProgress(CancellationToken.None);

            Assert.Equal(10, progress.MaxSquareSize);
            Assert.Equal(8, progress.NumOfColumns);
            Assert.Equal(32, squares.Count);
            // Rows run from 0 to 3 down one column before the next column starts.
            Assert.Equal(new[] { 0, 1, 2, 3, 0 }, squares.Take(5).Select(square => square.Row));
            // The fourth square is at the bottom of column one (left 2, top 38), and the fifth
            // starts column two at the top (left 14, top 2). Both rows and columns step by 12: 2 +
            // 3 × 12 = 38 and 2 + 12 = 14.
            Assert.Equal(new[] { 2.0, 14.0 }, squares.Skip(3).Take(2).Select(square => square.Left));
            Assert.Equal(new[] { 38.0, 2.0 }, squares.Skip(3).Take(2).Select(square => square.Top));
            Assert.Equal(1.0, squares.Last().Percentile);
            Assert.False(progress.IsInProgress);
        }

        [Fact]
        public async Task FinishingAfterTheLastSquareOfAGridThatDoesNotDivideOneEvenly()
        {
            var progress = new OptaneProgressCtrlViewModel(84, 86, 7, 4, 1000);
            await progress.StartProgress(CancellationToken.None);

            // One divided by 49 is not exact, yet after FinishProgress CurrentProgress must be
            // exactly 1.0.
            Assert.Equal(49, progress.TotalNumOfSquares);
            await progress.FinishProgress();
            Assert.Equal(1.0, progress.CurrentProgress);
        }

        [Fact]
        public async Task CancellingStopsTheSquares()
        {
            var progress = new OptaneProgressCtrlViewModel(100, 50, 4, 4, 1000);
            var cancellation = new CancellationTokenSource();
            var count = 0;
            progress.ProgressChanged += (sender, e) =>
            {
                // Cancels as the fifth square is raised.
                if (++count == 5)
                {
                    cancellation.Cancel();
                }
            };

            await progress.StartProgress(cancellation.Token);

            Assert.Equal(5, count);
            // Progress stops at 5 of the 32 squares, compared to six decimal places.
            Assert.Equal(5.0 / 32, progress.CurrentProgress, 6);
        }

        [Fact]
        public void SizesThatLeaveNoGridAreRefused()
        {
            // A zero height, or a zero last argument, throws exactly Exception, since
            // Assert.Throws does not accept derived types.
            Assert.Throws<Exception>(() => new OptaneProgressCtrlViewModel(100, 0, 4));
            Assert.Throws<Exception>(() => new OptaneProgressCtrlViewModel(100, 50, 4, 4, 0));
        }
    }
}
