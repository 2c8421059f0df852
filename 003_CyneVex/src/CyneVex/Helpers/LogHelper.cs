/*
 * Lazily builds one NLog logger on first read and caches it. The logger writes Info through Fatal
 * messages from every logger name to a daily file in the application's logs folder.
 */
using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;

namespace CyneVex.Helpers
{
    public class LogHelper
    {
        private static Logger _logger;
        public static Logger logger
        {
            get
            {
                if (_logger == null)
                {
                    var config = new LoggingConfiguration();

                    var logfile = new FileTarget();
                    logfile.Name = "console";
                    logfile.Layout = "${longdate}|${level:uppercase=true}|${logger}|${message}";
                    logfile.FileName = @"${basedir}/logs/${shortdate}.log";

                    config.AddRule(LogLevel.Info, LogLevel.Fatal, logfile, "*");
                    // Assigning LogManager.Configuration replaces any NLog configuration already
                    // set for the whole process.
                    LogManager.Configuration = config;

                    _logger = LogManager.GetCurrentClassLogger();
                }
                return _logger;
            }
        }
    }
}
