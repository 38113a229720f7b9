namespace OptaneUI.Optane.Enabling.Views
{
  using OptaneUI.BaseClasses;

  /// <summary>
  ///   Warning before Enabling View - interaction logic.
  /// </summary>
  public partial class WarningBeforeEnablingView : AbstractView
  {
    #region constructor(s)

    /// <summary>
    ///   Initializes a new instance of the <see cref="WarningBeforeEnablingView"/> class.
    /// </summary>
    public WarningBeforeEnablingView()
    {
      // Loads the markup for the confirmation shown before enabling.
      this.InitializeComponent();
    }

    #endregion
  }
}
