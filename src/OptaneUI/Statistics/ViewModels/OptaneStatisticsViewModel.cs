/*
 * Exposes the statistics model's values as display strings and ties polling to tab selection:
 * selecting the tab turns polling on, and leaving it turns polling off. Each StatisticsChanged
 * notifies with an empty property name, which WPF treats as every property having changed.
 */
using Localization.Languages;
using OptaneUI.BaseClasses;
using OptaneUI.Optane.Models;
using OptaneUI.Statistics.Models;
using StorageManager;
using StorageModel;

namespace OptaneUI.Statistics.ViewModels
{
    /// <summary>
    /// The statistics tab: polls often while it is selected.
    /// </summary>
    public class OptaneStatisticsViewModel : AbstractTabViewModel
    {
        private readonly OptaneStatisticsModel _model;

        public OptaneStatisticsViewModel()
            : this(new OptaneStatisticsModel(SystemDataManager.Instance, OptaneModel.Instance, MiddlewareManager.Instance))
        {
        }

        public OptaneStatisticsViewModel(OptaneStatisticsModel model)
        {
            _model = model;
            _model.StatisticsChanged += (sender, e) => OnPropertyChanged(string.Empty);
        }

        public override string Title => Resources.STATISTICS_TAB_TITLE;

        public override bool IsSelected
        {
            get => base.IsSelected;
            set
            {
                base.IsSelected = value;
                _model.IsPollingStatistics = value;
            }
        }

        public bool AreStatisticsValid => _model.AreStatisticsValid;

        public bool AreStatisticsMissing => !AreStatisticsValid;

        /// <summary>
        /// With no statistics the value part is empty, leaving just the label and %. Example: 12.34
        /// shows as 12.3 and 50 as 50.
        /// </summary>
        public string HitRate => $"{Resources.STATISTICS_HIT_RATE}: {_model.OptaneStatistics?.HitRate:0.#} %";

        // A migration that the statistics mark not valid has no date to show.
        public string LastMigration => _model.OptaneStatistics?.IsLastMigrationValid == true
            ? $"{Resources.STATISTICS_LAST_MIGRATION}: {_model.OptaneStatistics.LastMigrationStart:G} - {_model.OptaneStatistics.LastMigrationEnd:G}"
            : string.Empty;

        /// <summary>
        /// Shows only the start of the next migration, in the general date and time format. Invalid
        /// or missing statistics give an empty string.
        /// </summary>
        public string NextMigration => _model.OptaneStatistics?.IsNextMigrationValid == true
            ? $"{Resources.STATISTICS_NEXT_MIGRATION}: {_model.OptaneStatistics.MigrationStart:G}"
            : string.Empty;
    }
}
