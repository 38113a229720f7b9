/*
 * Keeps the current Optane statistics entry from the system data store and passes it on to
 * listeners. Once the middleware is initialized, a threading timer asks the statistics collection
 * to refresh from its data provider, hourly by default or every five seconds when fast polling is
 * on. Each change of that collection is copied into OptaneStatistics, which raises
 * StatisticsChanged on every assignment. Status or disk changes from the Optane model are
 * forwarded as StatusChanged only for the Enabled and UserAction states.
 */
using System;
using System.Linq;
using System.Threading;
using StorageManager;
using StorageModel;
using OptaneUI.Optane.Models;
using Utils.EventArgs;
using Utils.Enums;
using Utils.Logging;
using StorageModel.Data;

namespace OptaneUI.Statistics.Models
{
    /// <summary>
    /// Provides Statistics logic, and interact with System Data Manager and with HW middleware layer
    /// </summary>
    public class OptaneStatisticsModel
    {
        /// <summary>
        /// Only takes effect once the timer exists; the IsPollingStatistics getter reports false
        /// while the timer is null.
        /// </summary>
        private bool _isFastPolling;
        private Timer _statisticsTimer;
        private readonly ISystemDataManager _systemDataManager;
        private readonly IOptaneModel _optaneModel;
        private readonly IMiddlewareManager _middlewareManager;
        private readonly TimeSpan _fastStatisticsPolling = TimeSpan.FromSeconds(5);
        private readonly TimeSpan _slowStatisticsPolling = TimeSpan.FromHours(1);
        private OptaneStatistics _optaneStatistics;
        
        /// <summary>
        /// The event is fired when Optane statistics data is changed
        /// </summary>
        public event EventHandler StatisticsChanged;
        public event EventHandler StatusChanged;
       

        public OptaneStatisticsModel(ISystemDataManager systemDataManager, IOptaneModel optaneModel, IMiddlewareManager middlewareManager)
        {
            _systemDataManager = systemDataManager;
            _optaneModel = optaneModel;
            _middlewareManager = middlewareManager;
            // The handler is subscribed before the flag is checked, so initialization is caught
            // whether it already happened or happens later.
            _middlewareManager.MiddlewareInitialized += MiddlewareManagerOnMiddlewareInitialized;
            if (_middlewareManager.IsMiddlewareInitialized)
            {
                MiddlewareManagerOnMiddlewareInitialized(this, EventArgs.Empty);
            }

            _systemDataManager.SystemData.OptaneStatistics.CollectionChanged += Statistics_CollectionChanged;
            _optaneModel.StatusChanged += OptaneModelStatusOrDisksChanged;
            _optaneModel.DisksChanged += OptaneModelStatusOrDisksChanged;
        }

        private void MiddlewareManagerOnMiddlewareInitialized(object sender, EventArgs eventArgs)
        {
            // The handler detaches itself so it runs once. The timer null check stops a second
            // timer if both the direct call and the event reach this point.
            _middlewareManager.MiddlewareInitialized -= MiddlewareManagerOnMiddlewareInitialized;
            if (_statisticsTimer != null) { return; }

            // The refresh is requested at once, and the timer's zero due time requests another
            // right away on a thread-pool thread.
            _systemDataManager.SystemData.OptaneStatistics.StorageDataProvider_DataChanged(null, EventArgs.Empty);
            _statisticsTimer = new Timer(state =>
            {
                // This runs on thread-pool threads, so the collection refresh and
                // Statistics_CollectionChanged can run off the thread that built this model.
                _systemDataManager.SystemData.OptaneStatistics.StorageDataProvider_DataChanged(null, EventArgs.Empty);
            }, null, TimeSpan.Zero, _slowStatisticsPolling);
            _isFastPolling = false;
        }

        /// <summary>
        /// The finalizer detaches from the Optane model and stops the timer. The middleware
        /// subscription and the statistics collection subscription are left as they are.
        /// </summary>
        ~OptaneStatisticsModel()
        {
            _optaneModel.StatusChanged -= OptaneModelStatusOrDisksChanged;
            _optaneModel.DisksChanged -= OptaneModelStatusOrDisksChanged;
            _statisticsTimer?.Dispose();
        }

        private void OptaneModelStatusOrDisksChanged(object sender, EventArgs e)
        {
            // StatusChanged is forwarded only for these two states. Other states, and disk changes
            // while in them, are not passed on.
            if (_optaneModel.Status == OptaneStatusEnum.UserAction || _optaneModel.Status == OptaneStatusEnum.Enabled)
            {
                StatusChanged?.Invoke(this, EventArgs.Empty);
            }
        }


        public bool IsPollingStatistics
        {
            get { return _statisticsTimer != null && _isFastPolling; }
            set
            {
                // Setting this before the middleware is initialized is ignored.
                if (_statisticsTimer == null) { return; }
                _isFastPolling = value;
                Log4NetMediator.Logger.InfoFormat("Changing statistics period polling to " + (value ? _fastStatisticsPolling.ToString("g") : _slowStatisticsPolling.ToString("g")));
                // A zero due time forces an immediate refresh and restarts the period. For
                // example, turning fast polling on refreshes now and then every 5 seconds.
                _statisticsTimer.Change(TimeSpan.Zero, value ? _fastStatisticsPolling : _slowStatisticsPolling);
            }
        }

        private void Statistics_CollectionChanged(object sender, EventArgs e)
        {
            // OptaneStatistics is cleared, and StatisticsChanged still fires, when Optane is not
            // Enabled or the collection is missing or empty.
            if (!IsOptaneEnabled || _systemDataManager?.SystemData?.OptaneStatistics == null || !_systemDataManager.SystemData.OptaneStatistics.Any())
            {
                OptaneStatistics = null;
                return;
            }
            // Only the first entry is used.
            var statistics = _systemDataManager.SystemData.OptaneStatistics.Items.FirstOrDefault();
            if (statistics != null)
            {
                Log4NetMediator.Logger.InfoFormat("New statistics came from Middleware:" + Environment.NewLine +
                                          string.Format("Last migration start time: {0:G}{1}", statistics.LastMigrationStart, Environment.NewLine) +
                                          string.Format("Last migration end time {0:G}{1}", statistics.LastMigrationEnd, Environment.NewLine) +
                                          string.Format("Next migration start time {0:G}{1}", statistics.MigrationStart, Environment.NewLine) +
                                          string.Format("Is migration in progress: {0}{1}", statistics.IsMigrationInProgress, Environment.NewLine) +
                                          string.Format("Hit rate: {0}{1}", statistics.HitRate, Environment.NewLine));
            }
            // This is assigned even when the first entry is null, so listeners then see null.
            OptaneStatistics = statistics;
        }

        public OptaneStatistics OptaneStatistics
        {
            get { return _optaneStatistics; }
            private set
            {
                _optaneStatistics = value;
                // Fires on every assignment, even when the value is unchanged.
                StatisticsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Provides Optane status
        /// </summary>
        public bool IsOptaneEnabled
        {
            get { return _optaneModel.Status == OptaneStatusEnum.Enabled; }
        }

        /// <summary>
        /// Whether the Statistics contain valid last migration data or next migration information
        /// </summary>
        public bool AreStatisticsValid
        {
            get
            { 
                // True only if an entry exists and it holds either valid last-migration data or a
                // valid next migration.
                return OptaneStatistics != null && 
                    (OptaneStatistics.IsLastMigrationValid || OptaneStatistics.IsNextMigrationValid);
            }
        }

        public Disk FastDisk
        {
            get { return _optaneModel.FastDisk; }
        }
    }
}
