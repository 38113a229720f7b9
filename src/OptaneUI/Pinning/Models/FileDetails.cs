using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Media;
using Utils.Enums;
using Utils.Logging;

namespace OptaneUI.Pinning.Models
{
    /// <summary>
    /// This is a wrapper class around System.Drawing.Icon that is based on a code example: 
    /// http://stackoverflow.com/questions/6441740/how-to-programmatically-get-the-windows7-style-folder-icon-image-from-the-shell/6442385#6442385
    /// The icons that are retrieved are of generic types of all files and folders that cannot be specifically associated to a specific executable.
    /// </summary>
    public class FileDetails
    {
        // Stuff needed for c# access to API
        [StructLayout(LayoutKind.Sequential)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;

            /// <summary>
            /// Fixed sizes match the native struct so Marshal.SizeOf gives the byte count the shell
            /// API expects.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [DllImport("shell32.dll")]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi,
                                                   uint cbSizeFileInfo, ShGetFileInfoFlags uFlags);

        // This Lazy field is used to postpone icon load - it will be loaded only when needed (binded to UI and rendered)
        private readonly Lazy<ImageSource> _imageSrc;
        private          System.Drawing.Icon _windowsIcon;

        // Since loading folder icon takes a while and we do have just one global folder icon we load it once
        // for all instances of this class.
        private static System.Drawing.Icon _folderIcon = null;
        private readonly string _filePath;

        public bool IsDirectory { get; }
        public bool Exists      { get; }

        public ImageSource ImageSrc => _imageSrc.Value;

        public FileDetails(string filePath)
        {
            _filePath = filePath;
            // Existence is checked once at construction; later changes on disk are not reflected
            // in these flags.
            IsDirectory = Directory.Exists(_filePath);
            Exists = IsDirectory || File.Exists(_filePath);

            _imageSrc = new Lazy<ImageSource>(LoadIcon);
        }

        // NOTE: There is an implicit operator that casts this back to the imageSource
        public static implicit operator ImageSource(FileDetails fileDetails)
        {
            return fileDetails.ImageSrc;
        }

        private ImageSource LoadIcon()
        {
            try
            {
                if (IsDirectory)
                {
                    // The cached folder icon is taken from the path of the first folder loaded, so
                    // every folder shows that icon.
                    if (_folderIcon == null)
                    {
                        _folderIcon = ExtractFromPath(_filePath);
                    }
                    _windowsIcon = _folderIcon;
                }
                else
                {
                    _windowsIcon = System.Drawing.Icon.ExtractAssociatedIcon(_filePath);
                }
            }
            catch (Exception e)
            {
                Log4NetMediator.Logger.Warn("Cant get icon for an app at path: " + _filePath, e);
            }

            // If extraction threw or returned nothing, null is returned and the UI shows no image.
            if (_windowsIcon == null)
            {
                return null;
            }

            var imageSource = IconHandleToImageSource(_windowsIcon.Handle);
            // The image holds its own copy, so a file's icon is released here; the shared folder
            // icon is kept.
            if (_windowsIcon != _folderIcon)
            {
                _windowsIcon.Dispose();
            }
            return imageSource;
        }

        // Method that convert a system ICon handle to new WPF imageSource
        private ImageSource IconHandleToImageSource(IntPtr hIcon)
        {
            if (hIcon == IntPtr.Zero)
            {
                return null;
            }

            // An empty rectangle converts the whole icon at its own size.
            return Imaging.CreateBitmapSourceFromHIcon(
                                                       hIcon,
                                                       System.Windows.Int32Rect.Empty,
                                                       System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
        }

        private static System.Drawing.Icon ExtractFromPath(string path)
        {
            var shInfo = new SHFILEINFO();

            // Asks the shell for the large icon handle of the path.
            var flags = ShGetFileInfoFlags.ShgfiIcon              |
                        ShGetFileInfoFlags.ShgfiLargeicon;

            IntPtr result = SHGetFileInfo(
                                             path,
                                             0,
                                             ref shInfo,
                                             (uint)Marshal.SizeOf(shInfo),
                                             flags);

            // Check result
            if (result == IntPtr.Zero)
            {
                Log4NetMediator.Logger.Warn($"Cant get icon for file: {path}. SHGetFileInfo returned 0.");
                return null;
            }

            // Finally, convert the handle to System Drawing image in order to get icon from it
            return System.Drawing.Icon.FromHandle(shInfo.hIcon);
        }
    }
}
