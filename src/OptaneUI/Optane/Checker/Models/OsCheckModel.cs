/*
 * Operating system requirement check that gives its SupportFlagCheckModel base the Os support
 * flag, plus localized failure text and a suggestion that embeds the Optane memory page. The
 * parameterless constructor uses the shared manager instances.
 */
using Localization.Languages;
using StorageManager;
using StorageModel;
using Utils.Enums;

namespace OptaneUI.Optane.Checker.Models
{
    public class OsCheckModel : SupportFlagCheckModel
    {
        public override string FailedMessage => Resources.OS_CHECK_FAILED_MESSAGE;
        public override string Suggestion => string.Format(Resources.OS_CHECK_SUGGESTION, Resources.INTEL_OPTANE_MEMORY_PAGE);

        protected override OptaneSupportFlag CheckerOptaneSupportFlag => OptaneSupportFlag.Os;

        internal OsCheckModel(IMiddlewareManager middlewareManager, ISystemDataManager systemDataManager)
            : base(middlewareManager, systemDataManager)
        {
        }

        public OsCheckModel() : this(MiddlewareManager.Instance, SystemDataManager.Instance)
        {
        }
    }
}
