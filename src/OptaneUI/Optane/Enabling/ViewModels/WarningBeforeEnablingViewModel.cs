namespace OptaneUI.Optane.Enabling.ViewModels
{
  using System.Windows.Input;
  using OptaneUI.Optane.Models;
  using OptaneUI.Optane.ViewModels;
  using Utils.Enums;
  using WpfResources.Utils;

  /// <summary>
  ///   Warning before Enabling View Model.
  /// </summary>
  public class WarningBeforeEnablingViewModel : AbstractOptaneViewModel
  {
    #region constuctor(s)

    /// <summary>
    ///   Initializes a new instance of the <see cref="WarningBeforeEnablingViewModel"/> class.
    /// </summary>
    /// <param name="model"> Optane model. </param>
    public WarningBeforeEnablingViewModel(IOptaneModel model)
      : base(model)
    {
      this.CancelEnabling = new RelayCommand(this.CancelEnablingHandler);
      this.ProceedEnabling = new RelayCommand(this.ProceedEnablingHandler);
    }
    #endregion

    #region properties

    /// <summary>
    ///   Gets the cancel enabling command.
    /// </summary>
    public ICommand CancelEnabling { get; private set; }

    /// <summary>
    ///   Gets the do enabling command.
    /// </summary>
    public ICommand ProceedEnabling { get; private set; }

    #endregion

    /// <summary>
    ///   Cancels the enabling.
    /// </summary>
    private void CancelEnablingHandler()
    {
      // Cancelling sets the status back to Disabled; nothing is enabled.
      this.Model.Status = OptaneStatusEnum.Disabled;
    }

    /// <summary>
    ///   Method invoked when proceed button is confirmed.
    /// </summary>
    private void ProceedEnablingHandler()
    {
      // The pair must already have been chosen through PrepareEnabling on the selection screen
      // before this confirmation runs.
      this.Model.EnableOptane();
    }
  }
}
