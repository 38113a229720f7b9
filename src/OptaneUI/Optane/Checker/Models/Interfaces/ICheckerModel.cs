using System;
using System.Collections.Generic;
using OptaneUI.Optane.Checker.Enums;
 
namespace OptaneUI.Optane.Checker.Models.Interfaces
{
    /// <summary>
    /// Provide overall checks status
    /// </summary>
    public interface ICheckerModel
    {
        /// <summary>
        /// List of checks
        /// </summary>
        IEnumerable<ICheckModel> CheckModels { get; }
        
        /// <summary>
        /// Overall checks status
        /// </summary>
        CheckStatus Status { get; }

        /// <summary>
        /// Emits when checks status changed
        /// </summary>
        event EventHandler StatusChanged;
    }
}
