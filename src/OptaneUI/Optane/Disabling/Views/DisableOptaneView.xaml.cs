namespace OptaneUI.Optane.Disabling.Views
{
  using OptaneUI.BaseClasses;

  /// <summary>
  ///   Interaction logic for Disable Optane View.
  /// </summary>
  public partial class DisableOptaneView : AbstractView
  {
    #region constructor(s)

    /// <summary>
    ///   Initializes a new instance of the <see cref="DisableOptaneView" /> class.
    /// </summary>
    public DisableOptaneView()
    {
      // Loads the markup for the screen that turns acceleration off.
      this.InitializeComponent();
    }

    #endregion
  }
}
