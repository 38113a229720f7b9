// Stand-in for the tray icon library's names, handing on to H.NotifyIcon.Wpf: see README.md, Stand-ins.
namespace Hardcodet.Wpf.TaskbarNotification
{
    /// <summary>
    /// A tray icon that shows in the tray as soon as it is made, also when it is a resource. Each icon
    /// has its own Id, so that a balloon's icon neither replaces nor removes the program's.
    /// </summary>
    public class TaskbarIcon : H.NotifyIcon.TaskbarIcon
    {
        public TaskbarIcon()
        {
            Id = System.Guid.NewGuid();
            ForceCreate(false);
        }
    }
}
