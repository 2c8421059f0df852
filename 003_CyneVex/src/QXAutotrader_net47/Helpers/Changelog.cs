/*
 * Fetches the changelog feed from the update server and turns the inner XML of the first changelog
 * element into plain display text. A lazily created singleton gives callers one shared instance,
 * and the server address is a static property shared by all of them.
 */
using AutoUpdaterDotNET.Helpers;
using Newtonsoft.Json;
using NLog;
using CyneVex.Helpers;
using QXAutotrader;
using CyneVex.Models;
using System;
using System.Linq;
using System.Net.Http;
using System.Security.Policy;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using System.Xml;

namespace QXAutotrader_net47.Helpers
{
    public sealed class Changelog
    {
        private static readonly object _singleToneLock = new object();

        /// <summary>
        /// Singleton pattern implementation.
        /// </summary>
        private Changelog()
        {
        }

        private static Changelog _instance;
        public static string updateServerPath { get; set; } = "https://updates.example/";
        public static Changelog Instance
        {
            get
            {
                // The outer null check skips the lock once the instance exists; the inner one
                // stops two threads that both saw null from each creating an instance.
                if (_instance == null)
                {
                    lock (_singleToneLock)
                    {
                        if (_instance == null)
                            _instance = new Changelog();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Connects to the update server, retrieves changelog data, formats it, and returns it as a string.
        /// </summary>
        /// <returns>The formatted changelog data or an empty string if no data is available.</returns>
        public async Task<string> GetChangeLogData()
        {
            // Retrieve the changelog data from the server
            var ChangeLogData = "";
            if (updateServerPath == null)
                updateServerPath = "http://203.0.113.10";

            var url = updateServerPath + "/AutotraderChangelog.xml";
            try
            {
                using (var client = new HttpClient())
                {
                    using (var response = await client.GetAsync(url))
                    {
                        // Any failure, such as an unreachable server, a body that is not XML or no
                        // versions/version/changelog node, throws inside the try and makes the
                        // method return an empty string.
                        var data = response.Content.ReadAsStringAsync();
                        if (data != null)
                        {
                            var doc = new XmlDocument();
                            doc.LoadXml(data.Result);
                            var node = doc.SelectNodes("versions/version/changelog");
                            // Only the first changelog node in document order is used.
                            ChangeLogData = node[0].InnerXml;
                            ChangeLogData = Regex.Replace(ChangeLogData, "\t", string.Empty);
                            // Example: "<head>v2</head>\n\tFixed A\n" becomes
                            // "<head>v2</head>;\r\n- Fixed A;\r\n- " after these two steps; the
                            // head steps then give "v2\r\n- Fixed A;\r\n- ", and the trims leave
                            // "v2\r\n- Fixed A;".
                            ChangeLogData = Regex.Replace(ChangeLogData, "\n", ";\r\n- ");
                            // Must run after the newline step and before the head tags are
                            // stripped: a heading that follows other lines loses its bullet prefix
                            // and gets a blank line above it instead.
                            ChangeLogData = Regex.Replace(ChangeLogData, "\r\n- <head>", "\r\n\r\n");
                            ChangeLogData = Regex.Replace(ChangeLogData, "</head>;", string.Empty);
                            ChangeLogData = Regex.Replace(ChangeLogData, "<head>", string.Empty);
                            ChangeLogData = Regex.Replace(ChangeLogData, "</head>", string.Empty);

                            ChangeLogData = ChangeLogData.TrimStart(';', '\r', '\n');
                            ChangeLogData = ChangeLogData.TrimEnd('\r', '\n', '-', ' ');
                        }
                    }
                }
            }
            catch (Exception error)
            {
            }

            return ChangeLogData;
        }
    }
}
