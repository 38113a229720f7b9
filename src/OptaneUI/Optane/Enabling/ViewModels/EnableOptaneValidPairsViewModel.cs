namespace OptaneUI.Optane.Enabling.ViewModels
{
  using System;
  using System.Collections.ObjectModel;
  using System.Linq;
  using System.Windows;
  using System.Windows.Data;
  using OptaneUI.Optane.Models;
  using OptaneUI.Optane.ViewModels;
  using StorageModel.Data;
  using WpfResources.Utils;

  /// <summary>
  ///   Enable Optane - Pair of Disks Selection View Model.
  /// </summary>
  public class EnableOptaneValidPairsViewModel : EnableOptanePairBaseViewModel
  {
    /// <summary>
    ///   The Optane model.
    /// </summary>
    private IOptaneModel Model { get; }

    /// <summary>
    ///   Collection of Disk Pairs.
    /// </summary>
    private ObservableCollection<DiskPair> DiskPairsCollection = new ObservableCollection<DiskPair>();

    #region constructor(s)

    /// <summary>
    ///   Initializes a new instance of the <see cref="EnableOptaneValidPairsViewModel"/> class.
    /// </summary>
    /// <param name="diskPairCollection"> The container's disk pairs. </param>
    /// <param name="model"> The model. </param>
    public EnableOptaneValidPairsViewModel(ObservableCollection<DiskPair> diskPairCollection, IOptaneModel model)
      : base(diskPairCollection)
    {
      this.Model = model;

      // The first fill runs before DisksChanged is attached, so the lists are filled even if the
      // disk set never changes.
      this.RefreshData(this, EventArgs.Empty);

      // DisksChanged may be raised off the UI thread, and RefreshData marshals each refresh back
      // to it through the dispatcher.
      this.Model.DisksChanged += this.RefreshData;

      this.EnableOptaneCommand = new RelayCommand(this.EnableOptane);
    }

    #endregion

    #region properties

    /// <summary>
    ///   Gets the command executed when it will be needed to enable Optane.
    /// </summary>
    public RelayCommand EnableOptaneCommand
    {
      get;
    }

    /// <summary>
    ///   Gets list of valid Optane drives.
    /// </summary>
    public CollectionViewSource ValidOptaneDrives { get; } = new CollectionViewSource();

    /// <summary>
    ///   Gets List of Valid Data Drives.
    /// </summary>
    public CollectionViewSource ValidDataDrives { get; } = new CollectionViewSource();

    #endregion

    #region helpers

    /// <summary>
    ///   Refreshes the data.
    /// </summary>
    /// <param name="sender"> The sender. </param>
    /// <param name="e"> The <see cref="EventArgs"/> instance containing the event data. </param>
    private void RefreshData(object sender, EventArgs e)
    {
      // Invoke is synchronous, so the caller waits until the collection and both views are rebuilt
      // on the UI thread.
      Application.Current.Dispatcher.Invoke(this.RefreshDiskPairCollection);
    }

    /// <summary>
    ///   Method executed when command to enable Optane is properly confirmed.
    /// </summary>
    private void EnableOptane()
    {
      // With no valid pair, or no selection in either list, there is nothing to enable.
      var optaneDriveId = (this.ValidOptaneDrives?.View?.CurrentItem as Disk)?.Id;
      var dataDriveId = (this.ValidDataDrives?.View?.CurrentItem as Disk)?.Id;
      if (optaneDriveId == null || dataDriveId == null)
      {
        return;
      }
      this.Model.PrepareEnabling(optaneDriveId, dataDriveId);
    }

    /// <summary>
    ///   Refreshes the disk pair collection.
    /// </summary>
    private void RefreshDiskPairCollection()
    {
      this.DiskPairsCollection.Clear();

      // Only pairs whose fast disk is a cache module and whose slow disk is not are kept, so
      // neither role can be filled by a data drive module.
      var validDiskPairs = this.Model.DiskPairs.Where(dp => dp.IsValid);
      foreach (var diskPair in validDiskPairs)
      {
        if (diskPair.FastDisk.IsOptaneMemoryDisk && !diskPair.SlowDisk.IsOptaneMemoryDisk)
        {
          this.DiskPairsCollection.Add(diskPair);
        }
      }

      // The cache module list must be rebuilt first, since the data drive list is filtered by the
      // module it selects.
      this.UpdatedOptaneDrivesViewSource();
      this.UpdatedDataDrivesViewSource(this, EventArgs.Empty);
    }

    /// <summary>
    ///   Updates the optane drives view source.
    /// </summary>
    private void UpdatedOptaneDrivesViewSource()
    {
      // Distinct removes a module that appears in several pairs, listing it once.
      this.ValidOptaneDrives.Source = this.DiskPairsCollection?.Where(dp => dp.IsValid)
                                             .Select(dp => dp.FastDisk)
                                             .Distinct();
      this.ValidOptaneDrives.View.MoveCurrentToFirst();
      // Each new source brings a new view. Changing the selected cache module re-filters the data
      // drive list, so the second list only ever offers partners of the current first choice.
      this.ValidOptaneDrives.View.CurrentChanged += this.UpdatedDataDrivesViewSource;
    }

    /// <summary>
    ///   Updates the data drives view source.
    /// </summary>
    /// <param name="sender"> The sender. </param>
    /// <param name="args"> The <see cref="EventArgs"/> instance containing the event data. </param>
    private void UpdatedDataDrivesViewSource(object sender, EventArgs args)
    {
      // When no valid pair exists this is null, and the data drive list is emptied.
      Disk optaneSelected = this.ValidOptaneDrives.View.CurrentItem as Disk;

      if (optaneSelected != null)
      {
        this.ValidDataDrives.Source = this.DiskPairsCollection.Where(dp => dp.IsValid && dp.FastDisk.Id == optaneSelected.Id)
                                          .Select(dp => dp.SlowDisk);
        this.ValidDataDrives.View.MoveCurrentToFirst();
      }
      else
      {
        this.ValidDataDrives.Source = Enumerable.Empty<Disk>();
      }
    }
    #endregion
  }
}
