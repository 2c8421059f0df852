using System;
using System.Globalization;
using System.Linq;
using System.IO;
using Newtonsoft.Json;
using System.Text.RegularExpressions;
using CyneVex.Helpers;
using OxyPlot;

namespace QXAutotrader_net47.Models
{
    public class QXOrders
    {
        private static string OrdersPath = "\\Orders";
        public SuiteLiveOrdersList OrdersList { get; set; } = new SuiteLiveOrdersList();

        const string defaultSuiteFolderPath = @"SavedSuites\";

        public DateTime LastOrdersListDateTime {  get; set; } = DateTime.MinValue;
        /// <summary>
        /// When the data behind the loaded orders was last updated (Norgate), shown once the orders are sent.
        /// </summary>
        public DateTimeOffset LastSuccessfulTimestampNorgateUpdate { get; set; }
        public static string GetLatestOrderFileForDate(string qxpath, string suiteName, DateTime selectedDate, bool returnJson = true)
        {
            // An empty string is returned for every failure case, so callers test with
            // string.IsNullOrEmpty rather than for null.
            if (string.IsNullOrEmpty(qxpath) || string.IsNullOrEmpty(suiteName)) return string.Empty;
            string qxbasepath = Path.GetDirectoryName(qxpath);
            if (string.IsNullOrEmpty(qxbasepath)) return string.Empty;

            // Build full suite path: user may give full path or just a suite name
            string suitePath = "";
            // Any suite name with an extension is taken as a full path as given. A bare name maps
            // to <qx folder>\SavedSuites\<name>.config, so "Alpha" becomes
            // "...\SavedSuites\Alpha.config".
            if (Path.GetExtension(suiteName) != "")
                suitePath = suiteName;
            else
                suitePath = Path.Combine(qxbasepath, QXOrders.defaultSuiteFolderPath, suiteName + ".config");

            // This is plain concatenation because OrdersPath starts with a backslash. Path.Combine
            // would treat "\Orders" as rooted and drop the base folder.
            string ordersFolder = qxbasepath + QXOrders.OrdersPath;

            if (!Directory.Exists(ordersFolder)) return string.Empty;
            DateTime day = selectedDate.Date;

            string bestHtmlPath = string.Empty;
            DateTime bestHtmlWriteTime = DateTime.MinValue;

            // Pass 1: find latest HTML for that date whose SuitePath matches suitePath
            foreach (string htmlPath in Directory.EnumerateFiles(ordersFolder, "*.html"))
            {
                DateTime writeTime = File.GetLastWriteTime(htmlPath);
                // The day is matched on the file's local last-write time, not on its name. A
                // report rewritten after midnight moves to the next day.
                if (writeTime.Date != day)
                    continue;

                if (!HtmlHasSuitePath(htmlPath, suitePath))
                    continue;

                // Strict comparison means that on equal write times the first file enumerated is
                // kept.
                if (writeTime > bestHtmlWriteTime)
                {
                    bestHtmlWriteTime = writeTime;
                    bestHtmlPath = htmlPath;
                }
            }

            if (string.IsNullOrEmpty(bestHtmlPath))
                return string.Empty;

            // The HTML path is returned without checking that a paired JSON exists.
            if (!returnJson)
                return bestHtmlPath;

            // Pass 2: match paired JSON to the chosen HTML
            string baseName = Path.GetFileNameWithoutExtension(bestHtmlPath);
            var jsonPath = Path.Combine(ordersFolder, baseName + ".json");
            // The JSON must share the HTML's base name. If it is absent the result is empty even
            // though a matching HTML was found.
            if (File.Exists(jsonPath)) return jsonPath;
            return string.Empty;
        }

        /// <summary>
        /// Checks the first lines of the HTML for a "SuitePath: " entry matching the given suite path.
        /// </summary>
        private static bool HtmlHasSuitePath(string filePath, string suitePath)
        {
            // This is a case-insensitive substring test, so a line whose path merely starts with
            // suitePath also matches. For example, "...\Alpha.config" matches
            // "...\Alpha.config.old".
            string needle = "SuitePath: " + suitePath;
            int maxLinesToCheck = 40;

            // ReadLines is lazy, so only up to the first 40 lines are read from disk. A marker
            // placed below that is not seen.
            foreach (string line in File.ReadLines(filePath).Take(maxLinesToCheck))
            {
                if (line.IndexOf(needle, StringComparison.OrdinalIgnoreCase) >= 0)
                    return true;
            }

            return false;
        }

        private static bool HtmlHasAnySuitePath(string filePath)
        {

            int maxLinesToCheck = 40;
			
            foreach (string line in File.ReadLines(filePath).Take(maxLinesToCheck))
            {
                // Only the presence of the key counts here; the path value after it is ignored.
                if (line.IndexOf("SuitePath:", StringComparison.OrdinalIgnoreCase) >= 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Extracts the last bar timestamp from an order file by looking for the
        /// "Data has been updated through at least:" marker at the end of the HTML.
        /// Returns null if the file cannot be parsed.
        /// </summary>
        public static DateTime? GetLastBar(string orderFilePath)
        {
            if (string.IsNullOrEmpty(orderFilePath) || !File.Exists(orderFilePath)) return null;

            // The whole file is scanned. The first marker whose date parses is returned, and a
            // marker with an unparseable date is skipped rather than ending the search.
            foreach (string line in File.ReadLines(orderFilePath))
            {
                int idx = line.IndexOf("Data has been updated through at least:", StringComparison.OrdinalIgnoreCase);
                if (idx < 0) continue;

                string datePart = line.Substring(idx + "Data has been updated through at least:".Length).Trim();
                // Strip any trailing HTML tags
                int tagStart = datePart.IndexOf('<');
                // Only text before the first '<' is kept. "2025-09-25</p>" becomes "2025-09-25".
                if (tagStart >= 0) datePart = datePart.Substring(0, tagStart).Trim();

                // Format is yyyy-MM-dd  e.g. "2025-09-25"
                if (DateTime.TryParseExact(datePart, "yyyy-MM-dd",
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime lastBar))
                    return lastBar;
            }

            return null;
        }

        public static string GetFullEquity(string filePath)
        {
            string tempstor = "FullEquity: ";
            int maxLinesToCheck = 40;

            foreach (string line in File.ReadLines(filePath).Take(maxLinesToCheck))
            {
                if (line.IndexOf(tempstor, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // Remove all HTML tags
                    string htmlAsText = Regex.Replace(line, "<(.|\\n)*?>", string.Empty);

                    // Remove the prefix
                    return htmlAsText.Replace(tempstor, "");
                }
            }

            // An empty string means no equity line was found in the first 40 lines.
            return "";
        }

        public static bool OrdersFolderHasSuitePathMetadata(string qxpath, int daysBack = 10)
        {
            if (string.IsNullOrEmpty(qxpath)) return false;

            string qxbasepath = Path.GetDirectoryName(qxpath);
            if (string.IsNullOrEmpty(qxbasepath)) return false;

            string ordersFolder = qxbasepath + OrdersPath;
            if (!Directory.Exists(ordersFolder)) return false;


            // Only the five newest reports by write time are inspected. One with suite metadata
            // among them is enough to return true.
            var latestHtmlFiles = Directory
                .EnumerateFiles(ordersFolder, "*.html")
                .OrderByDescending(File.GetLastWriteTime)
                .Take(5); // Only check a few files

            bool found = latestHtmlFiles.Any(x => HtmlHasAnySuitePath(x));

            return found;
        }

        /// <summary>
        /// @deprecated 
        /// </summary>
        [System.Obsolete("Deprecated, please use GetLatestOrderFileForDate instead with returnJson = false.")]
        public static string GetLastHTMLOrderFile(string qxpath)
        {
            string lastfilepath = "";

            // Remove the file name from the path
            qxpath = Path.GetDirectoryName(qxpath);

            // Get all html files in the directory for qxpath
            string[] jsonFiles = Directory.GetFiles(qxpath + OrdersPath, "*.html");

            if (jsonFiles != null && jsonFiles.Count() > 0)
            {
                // Takes whatever Directory.GetFiles lists last, and returns an empty string when
                // the folder has no HTML files.
                lastfilepath = jsonFiles[jsonFiles.Count() - 1];
            }

            return lastfilepath;
        }
        /// <summary>
        /// @deprecated 
        /// </summary>
        [System.Obsolete("Deprecated, please use GetLatestOrderFileForDate instead with todays day date.")]
        public static string GetLastOrderFile(string qxpath)
        {
            string lastfilepath = "";
            if (string.IsNullOrEmpty(qxpath)) return lastfilepath;

            // Remove the file name from the path
            qxpath = Path.GetDirectoryName(qxpath);

            // Get all json files in the directory for qxpath
            string[] jsonFiles = Directory.GetFiles(qxpath + OrdersPath , "*.json");

            if (jsonFiles != null && jsonFiles.Count() > 0)
            {
                lastfilepath = jsonFiles[jsonFiles.Count() - 1];
            }

            return lastfilepath;
        }

        /// <summary>
        /// @deprecated 
        /// </summary>
        [System.Obsolete("Deprecated, please use GetLatestOrderFileForDate instead with previous day date.")]
        public static string GetPreviousDayOrderFile(string qxpath)
        {
            string lastfilepath = "";
            if (string.IsNullOrEmpty(qxpath)) return lastfilepath;

            // Remove the file name from the path
            qxpath = Path.GetDirectoryName(qxpath);

            // Get all json files in the directory for qxpath
            string[] jsonFiles = Directory.GetFiles(qxpath + OrdersPath , "*.json");

            // At least two JSON files are needed, because the second-to-last entry is taken as the
            // previous day's file.
            if (jsonFiles != null && jsonFiles.Length > 1)
            {
                var NextToLastfile = jsonFiles[jsonFiles.Length - 2];
                if (File.Exists(NextToLastfile))
                {
                    lastfilepath = NextToLastfile;
                }
            }

            return lastfilepath;
        }
    }
}
