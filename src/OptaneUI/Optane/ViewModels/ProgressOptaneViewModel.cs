/*
 * Shows one step of a multi-step process by name, with a formatted step counter. When
 * reportProgress is true it follows the model's StatusChanged events and copies their Progress
 * value, and the Progress setter raises PropertyChanged; otherwise Progress is set to null.
 */
using Localization.Languages;
using OptaneUI.Optane.Models;
using Utils;
using Utils.Logging;
using Utils.Registries;

namespace OptaneUI.Optane.ViewModels
{
    public class ProgressOptaneViewModel : AbstractOptaneViewModel
    {
        private uint? _progress;
        private readonly uint _step;
        private readonly uint _maxSteps;

        public uint? Progress
        {
            get { return this._progress; }
            set
            {
                this._progress = value;
                OnPropertyChanged("Progress");
            }
        }

        /// <summary>
        /// Recomputed on each read from the localized format, with the step and the step count as
        /// its two arguments.
        /// </summary>
        public string StepsInfoText => string.Format(Resources.STEPS_INFO, _step, _maxSteps);

        public string ProcessName { get; }

        public ProgressOptaneViewModel(IOptaneModel model, string processName, bool reportProgress, uint step,
            uint maxSteps) : base(model)
        {
            this.ProcessName = processName;
            _step = step;
            _maxSteps = maxSteps;

            if (reportProgress)
            {
                Model.StatusChanged += Model_OptaneStatusChanged;
            }
            else
            {
                this.Progress = null;
            }
        }

        private void Model_OptaneStatusChanged(object sender, Utils.EventArgs.OptaneStatusChangedEventArgs e)
        {
            // Only a changed value is assigned, because the setter raises PropertyChanged on every
            // assignment, even an unchanged one.
            if (this.Progress != e.Progress)
            {
                this.Progress = e.Progress;
            }
        }
    }
}
