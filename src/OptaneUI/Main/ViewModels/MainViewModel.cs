/*
 * Creates one view model per tab and one for the taskbar progress when the window's view model is
 * built. Get-only properties keep those instances for the window's life, so bindings always reach
 * the same objects.
 */
using OptaneUI.About.ViewModels;
using OptaneUI.Optane.ViewModels;
using OptaneUI.Pinning.ViewModels;
using OptaneUI.Statistics.ViewModels;
using Utils;

namespace OptaneUI.Main.ViewModels
{
    /// <summary>
    /// The main window: its tabs and its taskbar progress.
    /// </summary>
    public class MainViewModel
    {
        /// <summary>
        /// Null when the entry assembly has no product attribute.
        /// </summary>
        public string Title => AssemblyHelper.Instance.AssemblyProduct;

        public MainOptaneViewModel OptaneVm { get; } = new MainOptaneViewModel();

        public OptaneStatisticsViewModel StatisticsVm { get; } = new OptaneStatisticsViewModel();

        public OptanePinningFileViewModel PinningFileVm { get; } = new OptanePinningFileViewModel();

        public OptanePinningAppViewModel PinningAppVm { get; } = new OptanePinningAppViewModel();

        public AboutViewModel AboutVm { get; } = new AboutViewModel();

        public TaskbarItemInfoViewModel TaskbarItemInfoVm { get; } = new TaskbarItemInfoViewModel();
    }
}
