/*
 * Determines whether the selected stock set has any symbol containing "@@", toggles the form's
 * wait cursor, and checks once for a newer program version. The update check reads the entry
 * assembly's file version and downloads an XML file over HTTPS, through a shared client, from the
 * host stored in settings. It then compares that file's /item/version value with the local
 * version. Only a strictly newer remote version changes the UI, and any failure along the way is
 * ignored and leaves the labels as they were.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Net.Http;
using CyneVex.Helpers;
using CyneVex.Managers;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.WindowsForms;
using Data = System.Collections.Generic.Dictionary<string, double[]>;
using LineSeries = OxyPlot.Series.LineSeries;
using CyneVex.Models;

namespace CyneVex
{
    public partial class Form1 : Form
    {
        public static Form1 form = null;
        private bool StockSetContainsAtAtSymbols()
        {
            var sda = new StockDataAccess();
            // The set file is looked up under the relative "Stock Sets" folder, using the name of
            // the set currently chosen in the global settings list.
            var path = Path.Combine("Stock Sets", screenManager.SystemGlobalSettings.SystemStockSetList.Text);
            var parts = sda.ReadRawSetSymbols(path);
            if (parts != null)
                return parts?.Any(s => s.Contains("@@")) ?? false;
            return false;
        }
        private void SetWaitCursor(bool wait)
        {
            this.Cursor = wait ? Cursors.WaitCursor : Cursors.Default;
        }
        async void CheckForProgramUpdate()
        {
            #region Auto Program Update Check

            try
            {
                var verInfo = Assembly.GetEntryAssembly()?.GetCustomAttribute<AssemblyFileVersionAttribute>();
                var verStr = verInfo?.Version ?? "0.0.0.0";
                var localVer = Version.Parse(verStr);

                var updatePath = settingsManager.CurrentSettings.GlobalSettings.UpgradeServerPath;
                if (string.IsNullOrWhiteSpace(updatePath))
                    updatePath = settingsManager.CurrentSettings.GlobalSettings.UpgradeServerPath = "203.0.113.10";
                var xmlUrl = "https://" + updatePath + "/CyneVexUpdater.xml";
                using (var response = await autoCheckHttpClient.GetAsync(xmlUrl))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        var xml = await response.Content.ReadAsStringAsync();
                        var xmlDoc = new System.Xml.XmlDocument();
                        xmlDoc.XmlResolver = null;
                        xmlDoc.LoadXml(xml);
                        var node = xmlDoc.SelectSingleNode("/item/version");
                        if (node != null)
                        {
                            var remoteVer = Version.Parse(node.InnerText.Trim());
                            if (remoteVer.CompareTo(localVer) > 0)
                            {
                                lbVersion.Left = 1191;
                                lbNewVersion.Visible = true;
                            }
                        }
                    }
                }
            }
            catch { }

            #endregion
        }
        private delegate void SetConnectionStatusTextCallback(string status, string name, string type);
        private static readonly HttpClient autoCheckHttpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
    }
}
