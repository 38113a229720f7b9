using log4net;
using log4net.Config;

namespace Utils.Logging
{
    /// <summary>
    /// The program's one logger, configured from the log4net section of the program's config file.
    /// </summary>
    public static class Log4NetMediator
    {
        static Log4NetMediator()
        {
            XmlConfigurator.Configure();
        }

        public static ILog Logger { get; } = LogManager.GetLogger("OptaneUI");
    }
}
