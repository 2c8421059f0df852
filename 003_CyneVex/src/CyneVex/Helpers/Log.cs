using System;
using System.IO;
using System.Text.RegularExpressions;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace CyneVex.Helpers
{
    /// <summary>
    /// Application log of CyneVex and QXAutotrader, written with NLog from Trace up. Every message goes to
    /// the main file; a message that names a config as "__configName__" also goes to that config's file.
    /// Has its own NLog factory, so LogHelper's global configuration does not touch it.
    /// </summary>
    public class Log
    {
        private static readonly Lazy<Log> instance = new Lazy<Log>(() => new Log());
        public static Log Instance => instance.Value;

        private readonly LogFactory factory = new LogFactory();
        private readonly Logger logger;

        private Log()
        {
            var config = new LoggingConfiguration(factory);

            var logfile = new FileTarget("file");
            logfile.Layout = "${longdate}|${level:uppercase=true}|${message}";
            logfile.FileName = "${event-properties:item=logFile}";

            config.AddRule(LogLevel.Trace, LogLevel.Fatal, logfile, "*");
            factory.Configuration = config;

            logger = factory.GetLogger("CyneVex");
        }

        /// <summary>
        /// Writes the message at the given level (Info when none is given).
        /// </summary>
        public void AddToLog(string message, LogLevel level = null)
        {
            Write(GetLogFilePath(), message, level);

            Match configName = Regex.Match(message ?? "", "__(.+?)__");
            if (configName.Success)
                Write(GetLogFilePath(configName.Groups[1].Value), message, level);
        }

        /// <summary>
        /// The file of the named config, or the main file when no name is given.
        /// </summary>
        public string GetLogFilePath(string configName = null)
        {
            string fileName = string.IsNullOrEmpty(configName) ? "debug.log" : configName + ".log";
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs", fileName);
        }

        private void Write(string path, string message, LogLevel level)
        {
            var logEvent = LogEventInfo.Create(level ?? LogLevel.Info, logger.Name, message);
            logEvent.Properties["logFile"] = path;
            logger.Log(logEvent);
        }
    }
}
