/*
 * CPU requirement check that supplies the Cpu support flag to its SupportFlagCheckModel base,
 * along with a localized failure message and a suggestion containing the Optane memory page. The
 * public constructor passes the shared manager instances, while the internal one accepts others.
 */
using Localization.Languages;
using StorageManager;
using StorageModel;
using Utils.Enums;

namespace OptaneUI.Optane.Checker.Models
{
    public class CpuCheckModel : SupportFlagCheckModel
    {
        public override string FailedMessage => Resources.CPU_CHECK_FAILED_MESSAGE;
        public override string Suggestion => string.Format(Resources.CPU_CHECK_SUGGESTION, Resources.INTEL_OPTANE_MEMORY_PAGE);

        protected override OptaneSupportFlag CheckerOptaneSupportFlag => OptaneSupportFlag.Cpu;

        internal CpuCheckModel(IMiddlewareManager middlewareManager, ISystemDataManager systemDataManager)
            : base(middlewareManager, systemDataManager)
        {
        }

        public CpuCheckModel() : this(MiddlewareManager.Instance, SystemDataManager.Instance)
        {
        }
    }
}
