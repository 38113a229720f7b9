using System.Collections.Generic;
using Localization.Languages;
using OptaneUI.BaseClasses;
using OptaneUI.About.Copyright;
using OptaneUI.About.Models;

namespace OptaneUI.About.ViewModels
{
    public class AboutViewModel : AbstractTabViewModel
    {
        private readonly AboutModel _model;

        public override string Title => Resources.ABOUT;

        public char IconText => (char)0xE902;

        public string FullName => _model.Name ?? "";

        public string Copyright => _model.Copyright;

        /// <summary>
        /// The warning text drives visibility: it is empty unless the model reports IsUnofficial,
        /// so the flag below follows the model's IsUnofficial.
        /// </summary>
        public string UnofficialBuildString => _model.IsUnofficial ? "Unofficial build: not for public release!" : string.Empty;
        public bool IsUnofficialBuildStringVisible => !string.IsNullOrEmpty(UnofficialBuildString);

        public List<CopyrightNotice> CopyrightNotices => _model.CopyrightNotices;

        public string HelpString => string.Format(Resources.ABOUT_TAB_HELP_STRING, Resources.INTEL_OPTANE_MEMORY_PAGE);


        public AboutViewModel() : this(new AboutModel())
        {
        }

        public AboutViewModel(AboutModel aboutModel)
        {
            _model = aboutModel;
        }
    }
}
