namespace OptaneUI.Optane.Enabling.Views
{
  using System.Windows.Controls;
  using OptaneUI.BaseClasses;

  /// <summary>
  ///   Enable Optane - Pair of Disks Selection view - interaction logic.
  /// </summary>
  public partial class EnableOptaneValidPairsView : AbstractView
  {
    #region constructor(s)

    /// <summary>
    ///   Initializes a new instance of the <see cref="EnableOptaneValidPairsView"/> class.
    /// </summary>
    public EnableOptaneValidPairsView()
    {
      // Loads the markup for the pair selection screen; its logic lives in the view model.
      this.InitializeComponent();
    }

    #endregion
  }
}
