/*
 * Builds stock-set files from the loaded equity master data, and handles a group of result-view,
 * settings and list-cleanup events on the main form. The two generator handlers share one flow. On
 * the UI thread they set the running flag, disable the run and cancel buttons and write the
 * asset-type CSV. A background task then reloads the US, CA and AU master data, walks the US
 * symbols and then the CA symbols in parallel, adds each symbol to four lists per market, writes
 * those lists to .set files and restores the buttons. ObserveStockSetTaskFailure restores the same
 * state when a task throws, and the result handlers read the Suite held in the Tag of the first
 * selected result before asking its UI helper to redraw.
 */
using AutoUpdaterDotNET;
using EllaRel.DataAccess;
using OxyPlot.Series;
using CyneVex.backend;
using CyneVex.Helpers;
using CyneVex.Managers;
using CyneVex.util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Windows.Forms;
using static System.Decimal;
using static Suite;
using Task = System.Threading.Tasks.Task;


namespace CyneVex
{
    public partial class Form1 : Form
    {       
        /// <summary>
        /// Generates the IPO stock sets. When the API flag is false it returns at once, with no
        /// message and the buttons untouched. Everything before the task runs on the UI thread. The
        /// per-symbol work and the file writes run on a thread-pool task, and every label or
        /// progress change made from there goes through InvokeControl.
        /// </summary>
        private void generateIPOStockSetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!_ellaRelAPIavailable)
            {
                return;
            }

            // Set before the task starts and cleared at the end of the task, or by the
            // continuation that runs if the task throws.
            isSerializeRunning = true;
            // Cancel stays disabled for the whole run and is set disabled again at its end, while
            // Run is turned back on at the end of the task or by the failure continuation.
            EnableRunButton(false);
            EnableCancelButton(false);

            // Read once here and only read by the parallel iterations. A symbol in this list is
            // still counted in the progress and in the final total, but it is added to no set.
            List<string> dontProcessSymbolsList = GetDontProcessSymbol();

            // There are four lists per market: two start dates, each with and without the final
            // true argument. They are filled from inside Parallel.ForEach and written to files
            // only after both loops have returned.
            List<string> indexStockSets1993 = new List<string>();
            List<string> indexStockSets2007 = new List<string>();
            List<string> indexStockSets1993_NO_HC = new List<string>();
            List<string> indexStockSets2007_NO_HC = new List<string>();

            List<string> indexStockSets1993_CA = new List<string>();
            List<string> indexStockSets2007_CA = new List<string>();
            List<string> indexStockSets1993_NO_HC_CA = new List<string>();
            List<string> indexStockSets2007_NO_HC_CA = new List<string>();

            // Fetched once on the UI thread. The same list is written to the CSV below and passed
            // to every AddToIPOStockSet call.
            List<AssetType> assetType = Api.GetAssetTypeList();
            List<string> assetTypeList = new List<string>();
            // ToDictionary copies the current key-symbol pairs. The task replaces both copies
            // after reloading master data, so the loops walk the freshly loaded symbols.
            Dictionary<int, string> listOfSymbols = AllNonFuturesSymbols.ToDictionary(x => x.Key, x => x.Value);
            Dictionary<int, string> listOfSymbols_CA = AllNonFuturesSymbols_CA.ToDictionary(x => x.Key, x => x.Value);

            // The end date is taken once, when the menu item is clicked, so every symbol in one
            // run is checked against the same end.
            DateTime StartDate1993 = DateTime.Parse("1992-12-31");
            DateTime StartDate2007 = DateTime.Parse("2006-12-29");
            DateTime EndDate = DateTime.Now;

            // File names are appended to this by plain concatenation, so the value must end with a
            // separator for the files to land inside the folder.
            string directory = getCurrentPath(@"\Stock Sets\");

            foreach (AssetType at in assetType)
            {
                // Only the name is quoted. For example, Id 5, Group Equity and Name Common Stock
                // give the row 5,Equity,"Common Stock".
                String row = at.Id.ToString() + "," + at.Group + ",\"" + at.Name + "\"";

                assetTypeList.Add(row);
            }

            //Write Asset Types List
            NorgateManager.WriteStockSet(assetTypeList, directory + "NDU_Asset_Types.csv", "ID,Group,Name");


            // The start time is taken before the task, so the elapsed figure reported at the end
            // includes the master-data reload.
            DateTime dtStart = DateTime.Now;
            // The task is created unstarted, so it can be started and then handed to
            // ObserveStockSetTaskFailure.
            Task task = new Task(() =>
            {
                // counter is only read and changed under objectToLock. Failures go into a
                // ConcurrentBag because several iterations can add to it at once.
                int counter = 0;
                object objectToLock = new object();
                ConcurrentBag<string> failedSymbols = new ConcurrentBag<string>();

                string message = "Loading symbols for processing...";
                MethodInvoker methodInvoker = new MethodInvoker(() =>
                {
                    progressLabel.Text = message;
                });
                InvokeControl(progressLabel, methodInvoker);

                //load masterdata
                NorgateManager.LoadAllUSEquities();
                // The US and CA collections read just below depend on these loads having finished
                // first.
                NorgateManager.LoadAllCAEquities();
                NorgateManager.LoadAllAUEquities();

                //update listofSymbols with latest master symbols
                listOfSymbols = NorgateManager.AllNonFutures_US.ToDictionary(x => x.Key, x => x.Value);
                listOfSymbols_CA = NorgateManager.AllNonFutures_CA.ToDictionary(x => x.Key, x => x.Value);

                // The iteration order across threads is not fixed, so the order of entries in the
                // lists can differ from run to run.
                Parallel.ForEach(listOfSymbols.Keys, (key) =>
                {
                    string symbol;
                    AssetInfoEx assetInfo;

                    lock (objectToLock)
                    {
                        // The percentage is computed from the count before the increment. With 400
                        // symbols, the first iteration gives (int)(100 * 1 / 400) = 0 and the last
                        // gives (int)(100 * 400 / 400) = 100.
                        int percentDone = (int)((100.0F * (counter + 1)) / listOfSymbols.Keys.Count);

                        // message is the variable captured by the invoker. It is assigned here and
                        // read when the invoker runs on the UI thread.
                        message = $"{(counter + 1)} of {listOfSymbols.Keys.Count} symbols processed...";
                        MethodInvoker methodInvoker0 = new MethodInvoker(() =>
                        {
                            progressLabel.Text = message;
                        });

                        MethodInvoker methodInvoker1 = new MethodInvoker(() =>
                        {
                            progressFileLoad.Value = percentDone;
                        });

                        InvokeControl(progressLabel, methodInvoker0);
                        InvokeControl(progressFileLoad, methodInvoker1);

                        // The increment comes after the progress is posted, so the label moves
                        // from 1 of N up to N of N.
                        counter++;
                    }

                    symbol = listOfSymbols[key];
                    // The lookup runs before the don't-process check, and its result is reused by
                    // all four set calls.
                    assetInfo = NorgateManager.GetAssetInfoEx(symbol);

                    if (!dontProcessSymbolsList.Contains(symbol))
                    {
                        try
                        {
                            // The four calls share one AssetInfoEx lookup, and the final true
                            // argument selects the NO_HC variant. If any call throws, the calls
                            // after it are skipped and the symbol is left out of those remaining
                            // sets and listed as failed in the final message.
                            NorgateManager.AddToIPOStockSet(symbol, assetInfo, assetType, StartDate1993, EndDate, indexStockSets1993);
                            NorgateManager.AddToIPOStockSet(symbol, assetInfo, assetType, StartDate2007, EndDate, indexStockSets2007);
                            NorgateManager.AddToIPOStockSet(symbol, assetInfo, assetType, StartDate1993, EndDate, indexStockSets1993_NO_HC, true);
                            NorgateManager.AddToIPOStockSet(symbol, assetInfo, assetType, StartDate2007, EndDate, indexStockSets2007_NO_HC, true);
                        }
                        catch (Exception)
                        {
                            failedSymbols.Add(symbol);
                        }

                    }

                });

                //process CA symbols
                if (listOfSymbols_CA.Keys.Count > 0)
                {
                    // The counter is reset so the CA pass reports its own 1 of N count. The US
                    // pass has finished by now, because Parallel.ForEach returns only after every
                    // iteration ends.
                    counter = 0;
                    Parallel.ForEach(listOfSymbols_CA.Keys, (key) =>
                    {
                        string symbol;
                        AssetInfoEx assetInfo;

                        lock (objectToLock)
                        {
                            int percentDone = (int)((100.0F * (counter + 1)) / listOfSymbols_CA.Keys.Count);

                            message = $"{(counter + 1)} of {listOfSymbols_CA.Keys.Count} symbols processed...";
                            MethodInvoker methodInvoker0 = new MethodInvoker(() =>
                            {
                                progressLabel.Text = message;
                            });

                            MethodInvoker methodInvoker1 = new MethodInvoker(() =>
                            {
                                progressFileLoad.Value = percentDone;
                            });

                            InvokeControl(progressLabel, methodInvoker0);
                            InvokeControl(progressFileLoad, methodInvoker1);

                            counter++;
                        }

                        symbol = listOfSymbols_CA[key];
                        assetInfo = NorgateManager.GetAssetInfoEx(symbol);

                        if (!dontProcessSymbolsList.Contains(symbol))
                        {
                            try
                            {
                                // These are the same four date and flag combinations as the US
                                // block, written into the _CA lists.
                                NorgateManager.AddToIPOStockSet(symbol, assetInfo, assetType, StartDate1993, EndDate, indexStockSets1993_CA);
                                NorgateManager.AddToIPOStockSet(symbol, assetInfo, assetType, StartDate2007, EndDate, indexStockSets2007_CA);
                                NorgateManager.AddToIPOStockSet(symbol, assetInfo, assetType, StartDate1993, EndDate, indexStockSets1993_NO_HC_CA, true);
                                NorgateManager.AddToIPOStockSet(symbol, assetInfo, assetType, StartDate2007, EndDate, indexStockSets2007_NO_HC_CA, true);
                            }
                            catch (Exception)
                            {
                                failedSymbols.Add(symbol);
                            }

                        }

                    });
                }


                //write stock sets      
                NorgateManager.WriteStockSet(indexStockSets1993, directory + "All US IPO stocks 1993_NEW.set");
                NorgateManager.WriteStockSet(indexStockSets2007, directory + "All US IPO stocks 2007_NEW.set");
                NorgateManager.WriteStockSet(indexStockSets1993_NO_HC, directory + "All US IPO stocks 1993_NO_HC_NEW.set");
                NorgateManager.WriteStockSet(indexStockSets2007_NO_HC, directory + "All US IPO stocks 2007_NO_HC_NEW.set");

                // With no CA symbols, no CA files are written, so any CA set files already in the
                // folder stay as they were.
                if (listOfSymbols_CA.Keys.Count > 0)
                {
                    NorgateManager.WriteStockSet(indexStockSets1993_CA, directory + "All CA IPO stocks 1993_NEW.set");
                    NorgateManager.WriteStockSet(indexStockSets2007_CA, directory + "All CA IPO stocks 2007_NEW.set");
                    NorgateManager.WriteStockSet(indexStockSets1993_NO_HC_CA, directory + "All CA IPO stocks 1993_NO_HC_NEW.set");
                    NorgateManager.WriteStockSet(indexStockSets2007_NO_HC_CA, directory + "All CA IPO stocks 2007_NO_HC_NEW.set");
                }


                // The total counts every key in both dictionaries, including skipped and failed
                // symbols. With 5000 US keys, 800 CA keys and no failures, this reads 5800 symbols
                // processed.
                string messageTemp = "Finished full stock sets: " + (listOfSymbols.Keys.Count + listOfSymbols_CA.Keys.Count).ToString() + " symbols processed" + FailedSymbolsText(failedSymbols);

                MethodInvoker methodInvokerDone = new MethodInvoker(() =>
                {
                    progressLabel.Text = messageTemp;
                });

                InvokeControl(progressLabel, methodInvokerDone);

                // The format gives hours, minutes, seconds and hundredths. For example, 1 h 2 min
                // 3.456 s shows as 01:02:03.45.
                ShowElapstedTime("Stock load time for IPO Stock generation: " + (DateTime.Now - dtStart).ToString(@"hh\:mm\:ss\.ff") + ", total records: symbols=" + (listOfSymbols.Keys.Count + listOfSymbols_CA.Keys.Count).ToString());

                // This is the normal-end cleanup. When the task throws instead of reaching here,
                // ObserveStockSetTaskFailure does the same reset, without recording a last-run
                // time.
                EnableRunButton(true);
                EnableCancelButton(false);
                isSerializeRunning = false;
                RecordLastTimeRunStockGeneration();


            });
            task.Start();
            // The continuation is attached after Start. A continuation added to a task that has
            // already faulted still runs.
            ObserveStockSetTaskFailure(task);

        }

        /// <summary>
        /// Generates the low-dollar stock sets through the same flow as the IPO handler.
        /// AddToPennyStockSet decides membership, and Penny appears in the file names. The same
        /// fixed start dates, end date, folder and asset-type CSV are used.
        /// </summary>
        private void generateLowDollarValueStockSetToolStripMenuItem_Click(object sender, EventArgs e)
        {

            if (!_ellaRelAPIavailable)
            {
                return;
            }

            // The running flag is cleared at the end of the task or by the failure continuation
            // attached after Start.
            isSerializeRunning = true;
            EnableRunButton(false);
            EnableCancelButton(false);

            List<string> dontProcessSymbolsList = GetDontProcessSymbol();

            List<string> indexStockSets1993 = new List<string>();
            List<string> indexStockSets2007 = new List<string>();
            List<string> indexStockSets1993_NO_HC = new List<string>();
            List<string> indexStockSets2007_NO_HC = new List<string>();

            List<string> indexStockSets1993_CA = new List<string>();
            List<string> indexStockSets2007_CA = new List<string>();
            List<string> indexStockSets1993_NO_HC_CA = new List<string>();
            List<string> indexStockSets2007_NO_HC_CA = new List<string>();

            List<AssetType> assetType = Api.GetAssetTypeList();
            List<string> assetTypeList = new List<string>();
            Dictionary<int, string> listOfSymbols = AllNonFuturesSymbols.ToDictionary(x => x.Key, x => x.Value);
            Dictionary<int, string> listOfSymbols_CA = AllNonFuturesSymbols_CA.ToDictionary(x => x.Key, x => x.Value);

            DateTime StartDate1993 = DateTime.Parse("1992-12-31");
            DateTime StartDate2007 = DateTime.Parse("2006-12-29");
            DateTime EndDate = DateTime.Now;

            string directory = getCurrentPath(@"\Stock Sets\");

            foreach (AssetType at in assetType)
            {
                String row = at.Id.ToString() + "," + at.Group + ",\"" + at.Name + "\"";

                assetTypeList.Add(row);
            }

            //Write Asset Types List
            NorgateManager.WriteStockSet(assetTypeList, directory + "NDU_Asset_Types.csv", "ID,Group,Name");


            DateTime dtStart = DateTime.Now;

            // The task is created unstarted, so it is started and given its failure continuation
            // at the end of the handler.
            Task task = new Task(() =>
            {

                //load masterdata
                string message = "Loading symbols for processing...";
                MethodInvoker methodInvoker = new MethodInvoker(() =>
                {
                    progressLabel.Text = message;
                });
                InvokeControl(progressLabel, methodInvoker);

                // The US and CA collections read just below depend on these loads having finished
                // first.
                NorgateManager.LoadAllUSEquities();
                NorgateManager.LoadAllCAEquities();
                NorgateManager.LoadAllAUEquities();

                //update listofSymbols with latest master symbols
                listOfSymbols = NorgateManager.AllNonFutures_US.ToDictionary(x => x.Key, x => x.Value);
                listOfSymbols_CA = NorgateManager.AllNonFutures_CA.ToDictionary(x => x.Key, x => x.Value);


                // Here counter, the lock object and the failure bag are created after the
                // master-data reload. They are still shared by the US and CA passes.
                int counter = 0;
                object objectToLock = new object();
                ConcurrentBag<string> failedSymbols = new ConcurrentBag<string>();

                Parallel.ForEach(listOfSymbols.Keys, (key) =>
                {
                    string symbol;
                    AssetInfoEx assetInfo;

                    lock (objectToLock)
                    {
                        // With 250 symbols, iteration 125 shows (int)(100 * 125 / 250) = 50.
                        int percentDone = (int)((100.0F * (counter + 1)) / listOfSymbols.Keys.Count);

                        message = $"{(counter + 1)} of {listOfSymbols.Keys.Count} symbols processed...";
                        MethodInvoker methodInvoker0 = new MethodInvoker(() =>
                        {
                            progressLabel.Text = message;
                        });

                        MethodInvoker methodInvoker1 = new MethodInvoker(() =>
                        {
                            progressFileLoad.Value = percentDone;
                        });

                        InvokeControl(progressLabel, methodInvoker0);
                        InvokeControl(progressFileLoad, methodInvoker1);

                        counter++;
                    }

                    symbol = listOfSymbols[key];
                    // The lookup runs before the don't-process check, and its result is shared by
                    // the four penny-set calls.
                    assetInfo = NorgateManager.GetAssetInfoEx(symbol);

                    if (!dontProcessSymbolsList.Contains(symbol))
                    {
                        try
                        {
                            // The two start dates are each paired with and without the final true
                            // argument. If one call throws, the later calls are skipped and the
                            // symbol is recorded as failed.
                            NorgateManager.AddToPennyStockSet(symbol, assetInfo, assetType, StartDate1993, EndDate, indexStockSets1993);
                            NorgateManager.AddToPennyStockSet(symbol, assetInfo, assetType, StartDate2007, EndDate, indexStockSets2007);
                            NorgateManager.AddToPennyStockSet(symbol, assetInfo, assetType, StartDate1993, EndDate, indexStockSets1993_NO_HC, true);
                            NorgateManager.AddToPennyStockSet(symbol, assetInfo, assetType, StartDate2007, EndDate, indexStockSets2007_NO_HC, true);
                        }
                        catch (Exception)
                        {
                            failedSymbols.Add(symbol);
                        }

                    }

                });

                //process CA symbols
                if (listOfSymbols_CA.Keys.Count > 0)
                {
                    // The counter is reset so the CA pass counts from 1 again. Parallel.ForEach
                    // has already returned, so no US iteration is still changing it.
                    counter = 0;
                    Parallel.ForEach(listOfSymbols_CA.Keys, (key) =>
                    {
                        string symbol;
                        AssetInfoEx assetInfo;

                        lock (objectToLock)
                        {
                            int percentDone = (int)((100.0F * (counter + 1)) / listOfSymbols_CA.Keys.Count);

                            message = $"{(counter + 1)} of {listOfSymbols_CA.Keys.Count} symbols processed...";
                            MethodInvoker methodInvoker0 = new MethodInvoker(() =>
                            {
                                progressLabel.Text = message;
                            });

                            MethodInvoker methodInvoker1 = new MethodInvoker(() =>
                            {
                                progressFileLoad.Value = percentDone;
                            });

                            InvokeControl(progressLabel, methodInvoker0);
                            InvokeControl(progressFileLoad, methodInvoker1);

                            counter++;
                        }

                        symbol = listOfSymbols_CA[key];
                        assetInfo = NorgateManager.GetAssetInfoEx(symbol);

                        if (!dontProcessSymbolsList.Contains(symbol))
                        {
                            try
                            {
                                // CA penny sets. A failure leaves the symbol out of the remaining
                                // sets and lists it as failed in the final message.
                                NorgateManager.AddToPennyStockSet(symbol, assetInfo, assetType, StartDate1993, EndDate, indexStockSets1993_CA);
                                NorgateManager.AddToPennyStockSet(symbol, assetInfo, assetType, StartDate2007, EndDate, indexStockSets2007_CA);
                                NorgateManager.AddToPennyStockSet(symbol, assetInfo, assetType, StartDate1993, EndDate, indexStockSets1993_NO_HC_CA, true);
                                NorgateManager.AddToPennyStockSet(symbol, assetInfo, assetType, StartDate2007, EndDate, indexStockSets2007_NO_HC_CA, true);
                            }
                            catch (Exception)
                            {
                                failedSymbols.Add(symbol);
                            }

                        }

                    });
                }

                //write stock sets      
                NorgateManager.WriteStockSet(indexStockSets1993, directory + "All US Penny stocks 1993_NEW.set");
                NorgateManager.WriteStockSet(indexStockSets2007, directory + "All US Penny stocks 2007_NEW.set");
                NorgateManager.WriteStockSet(indexStockSets1993_NO_HC, directory + "All US Penny stocks 1993_NO_HC_NEW.set");
                NorgateManager.WriteStockSet(indexStockSets2007_NO_HC, directory + "All US Penny stocks 2007_NO_HC_NEW.set");

                // No CA files are written when the CA dictionary is empty.
                if (listOfSymbols_CA.Keys.Count > 0)
                {
                    NorgateManager.WriteStockSet(indexStockSets1993_CA, directory + "All CA Penny stocks 1993_NEW.set");
                    NorgateManager.WriteStockSet(indexStockSets2007_CA, directory + "All CA Penny stocks 2007_NEW.set");
                    NorgateManager.WriteStockSet(indexStockSets1993_NO_HC_CA, directory + "All CA Penny stocks 1993_NO_HC_NEW.set");
                    NorgateManager.WriteStockSet(indexStockSets2007_NO_HC_CA, directory + "All CA Penny stocks 2007_NO_HC_NEW.set");
                }

                // The total counts every key in both markets, including those in the don't-process
                // list and those that failed.
                string messageTemp = "Finished full stock sets: " + (listOfSymbols.Keys.Count + listOfSymbols_CA.Keys.Count).ToString() + " symbols processed" + FailedSymbolsText(failedSymbols);

                MethodInvoker methodInvokerDone = new MethodInvoker(() =>
                {
                    progressLabel.Text = messageTemp;
                });

                InvokeControl(progressLabel, methodInvokerDone);

                ShowElapstedTime("Stock load time for Penny Stock generation: " + (DateTime.Now - dtStart).ToString(@"hh\:mm\:ss\.ff") +
                            ", total records: symbols=" + (listOfSymbols.Keys.Count + listOfSymbols_CA.Keys.Count).ToString());

                // This is the normal-end cleanup. The failure continuation does the same reset if
                // the task throws first.
                EnableRunButton(true);
                EnableCancelButton(false);

                isSerializeRunning = false;
                RecordLastTimeRunStockGeneration();


            });
            task.Start();
            // The continuation runs only if the task faults. It shows the error and frees the
            // buttons and the flag.
            ObserveStockSetTaskFailure(task);

        }


        /// <summary>
        /// Writes NorgateManager.AllSymbols as indented JSON to masterAssetIDs.all, joined by plain
        /// concatenation onto directory, which therefore must end with a separator.
        /// </summary>
        private void SaveMasterAllSymbols(string directory)
        {
            var options = new JsonSerializerOptions { WriteIndented = true };
            // Serialization sits outside the try, so an exception while building the JSON reaches
            // the caller. Only a failure while writing the file is turned into a message box.
            string serializedJsonAssetIDs = JsonSerializer.Serialize(NorgateManager.AllSymbols, options);

            try
            {
                // Write the entire string to a file in a single operation
                File.WriteAllText(directory + @"masterAssetIDs.all", serializedJsonAssetIDs);
            }
            catch (Exception)
            {
                // The error is reported to the user and not rethrown, so the caller carries on as
                // if the save had happened.
                CenteredMessageBox.Show(this, "Error saving master assets file. Please check that you have permission to the following folder to save a file: " + directory, "Error saving file", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }            

        }




        private void comLiveOrdersMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The license manager gets the tab control, the live-trading tab and this combo, and
            // it decides whether the tab is enabled.
            screenManager.LicenseManagerQX.EnableLiveTradingTab(tabMainTabControl, tabLiveTrading, comLiveOrdersMode);
        }

        private void comShowBenchmark_SelectedIndexChanged(object sender, EventArgs e)
        {

            // Nothing happens when no result is selected.
            if (listAllResults.SelectedItems.Count > 0)
            {
                // The Tag of a result item must hold a Suite; the direct cast throws otherwise.
                // Storing it in the suite field makes it the form's current suite.
                Suite suite = (Suite)listAllResults.SelectedItems[0].Tag;
                this.suite = suite;
                suite.UIHelperInstance.RenderResults(isUpdateResults: true, isUpdateRouteResults: true, isUpdateComplete: false, isUIHelperInitialLoad: false);
            }
        }

        private void saveCurrentResultsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (listAllResults.SelectedItems.Count > 0)
            {
                Suite suite = (Suite)listAllResults.SelectedItems[0].Tag;
                this.suite = suite;
                // The folder comes back from the UI helper and is only shown to the user.
                string directory = suite.UIHelperInstance.SaveCurrentResults();
                CenteredMessageBox.Show(this, "Current results were saved in the folder: " + directory, "Information", MessageBoxButtons.OK, MessageBoxIcon.None);
            }
            else
            {
                // With no selected result, the user is asked to run a backtest, even if results
                // exist but none is selected.
                CenteredMessageBox.Show(this, "Please run a backtest to save results.", "Information", MessageBoxButtons.OK, MessageBoxIcon.None);
            }

        }

        private void btnRunMonteCarloSimulation_Click(object sender, EventArgs e)
        {
            if (listAllResults.SelectedItems.Count > 0)
            {
                Suite suite = (Suite)listAllResults.SelectedItems[0].Tag;
                this.suite = suite;
                // The flag is set before the call, so it is already true when RenderResults runs.
                suite.UIHelperInstance.ResultsMonteCarloModel.RunSimulationClicked = true;
                suite.UIHelperInstance.RenderResults(isUpdateResults: true, isUpdateRouteResults: true, isUpdateComplete: false, isUIHelperInitialLoad: false);
            }

        }

        private void comShowAllOrSomeExposures_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listAllResults.SelectedItems.Count > 0)
            {
                Suite suite = (Suite)listAllResults.SelectedItems[0].Tag;
                this.suite = suite;
                // This calls the exposure redraw alone with isRedrawChart false, not the full
                // RenderResults.
                suite.UIHelperInstance.RenderExposureCharts(isRedrawChart: false);
            }
        }

        private void comShowAllOrSomeDailyPositions_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listAllResults.SelectedItems.Count > 0)
            {
                Suite suite = (Suite)listAllResults.SelectedItems[0].Tag;
                this.suite = suite;
                // This calls the daily-positions redraw alone with isRedrawChart false.
                suite.UIHelperInstance.RenderDailyPositions(isRedrawChart: false);
            }
        }

        private void emailConfigurationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            EmailConfiguration emailConfiguration = new EmailConfiguration();
            // ShowDialog blocks until the dialog closes, so DialogResult is final when it is read
            // below.
            emailConfiguration.ShowDialog(this);
            // A cancelled dialog, or one that returns null settings, leaves the earlier
            // sendEmailsSettings in place.
            if (emailConfiguration.DialogResult == DialogResult.OK && emailConfiguration.SendEmailsSettings != null)
            {
                sendEmailsSettings = emailConfiguration.SendEmailsSettings;
            }
        }

        private void btnRunRubustnessIV_Click(object sender, EventArgs e)
        {
            // Without loaded settings, the handler stops with a message before touching the
            // systems list.
            if (settingsManager.CurrentSettings == null)
            {
                CenteredMessageBox.Show(this, "Please load a suite first before adding a system.", "Error", MessageBoxButtons.OK, MessageBoxIcon.None);
                return;
            }
            else
            {
                // The suite settings are read from the UI before the systems check, so they are
                // refreshed even when the handler returns below.
                settingsManager.UIHelperClass.ReadSuiteSettings(settingsManager.CurrentSettings);
            }

            // The handler returns silently when there are no systems or none is selected.
            if (lvSystems.Items.Count == 0 || lvSystems.SelectedItems.Count == 0)
            {
                return;
            }


            // The text must equal Yes exactly, including case, for the settings to be saved to the
            // current suite path.
            if (comAutosaveConfig.Text == "Yes")
            {
                settingsManager.SaveSettings(this.currentSuitePath, settingsManager.CurrentSettings);
            }

            // The selected result is redrawn last, after any autosave.
            if (listAllResults.SelectedItems.Count > 0)
            {
                Suite suite = (Suite)listAllResults.SelectedItems[0].Tag;
                this.suite = suite;
                suite.UIHelperInstance.RenderResults(isUpdateResults: true, isUpdateRouteResults: true, isUpdateComplete: false, isUIHelperInitialLoad: false);
            }

        }

        /// <summary>
        /// Works on checked items, not selected ones. It detaches their suites from the results
        /// list, drops cached stock data no remaining suite uses, then rebuilds the ListView.
        /// </summary>
        private void btnClearSelectedResults_Click(object sender, EventArgs e)
        {
            var list = this.listAllResults;
            // Nothing is released or rebuilt when no item is checked.
            if (list.CheckedItems.Count == 0) return;

            // Release anything tied to these suites and remove them from viewResultsList first.
            if (viewResultsList != null && viewResultsList.Count > 0)
            {
                // Tags are read with as, so items without a Suite tag are skipped. The HashSet
                // makes each Suite unique and speeds up the removal test below.
                var toDrop = new HashSet<Suite>(
                    list.CheckedItems.Cast<ListViewItem>()
                        .Select(i => i.Tag as Suite)
                        .Where(s => s != null)
                );

                if (toDrop.Count > 0)
                {
                    // Each suite's UI helper is cleared before the suite is removed from
                    // viewResultsList.
                    foreach (var s in toDrop)
                        s.ClearUIHelper();

                    viewResultsList.RemoveAll(s => toDrop.Contains(s));
                }
            }


            // The cache is left alone when viewResultsList is null. A non-null but empty list
            // leaves no signatures, so every entry is removed.
            if (StockDataCacheDictionary != null && StockDataCacheDictionary.Count > 0 && viewResultsList != null)
            {

                // These are the signatures still in use. For example, remaining suites using {A}
                // with cache keys {A, B} remove only B.
                var active = new HashSet<string>(viewResultsList.Select(x => x.CacheSignatureForStockData));

                // ToList copies the keys before removal starts, so the dictionary is not changed
                // while its key collection is being enumerated.
                foreach (var k in StockDataCacheDictionary.Keys.Where(k => !active.Contains(k)).ToList())
                {
                    StockDataCacheDictionary.Remove(k);
                }

            }

            // Make the removal cheap and remember checkbox state
            bool hadCheckBoxes = list.CheckBoxes;
            // BeginUpdate suspends repainting until EndUpdate in the finally block, which runs
            // even if the rebuild throws.
            list.BeginUpdate();
            try
            {
                if (list.VirtualMode)
                {
                    // Just shrink virtual list; ListView will re-query what it needs
                    list.VirtualListSize = (viewResultsList?.Count ?? 0);
                }
                else
                {
                    // Fast non-event bulk remove: collect survivors, disable boxes, rebuild items

                    // Take unchecked items' subitems (clones carry full content)
                    var survivors = list.Items.Cast<ListViewItem>()
                                               .Where(it => !it.Checked)
                                               .Select(it => (ListViewItem)it.Clone())
                                               .ToArray();
                    // Checkboxes are turned off before the rebuild and set back to their earlier
                    // state afterwards.
                    list.CheckBoxes = false;
                    
                    list.Items.Clear();
                    // AddRange is skipped when every item was checked, which leaves the list
                    // empty.
                    if (survivors.Length > 0)
                        list.Items.AddRange(survivors); // single native insert

                    // Restore checkboxes if they were enabled
                    list.CheckBoxes = hadCheckBoxes;

                    
                    
                }
                

                // Clear selection/focus
                list.SelectedIndices.Clear();
                // After this, SelectedItems is empty, so the result handlers in this class do
                // nothing until a result is selected again.
                list.FocusedItem = null;
            }
            finally
            {
                list.EndUpdate();
                // Refresh forces a repaint once updates resume.
                list.Refresh();
            }
        }

        /// <summary>
        /// If a stock-set task throws, its failure is shown and the run buttons and the running
        /// flag are freed, as the end of the task would have done.
        /// </summary>
        private void ObserveStockSetTaskFailure(Task task)
        {
            task.ContinueWith(t =>
            {
                // GetBaseException unwraps the AggregateException to its innermost exception, so
                // the label shows that exception's message instead of the wrapper's text.
                string errorMessage = "Stock set generation failed: " + t.Exception.GetBaseException().Message;
                InvokeControl(progressLabel, new MethodInvoker(() => { progressLabel.Text = errorMessage; }));
                EnableRunButton(true);
                EnableCancelButton(false);
                // Unlike the normal end of the task, no last-run time is recorded here.
                isSerializeRunning = false;
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// The symbols that failed, for the end of a stock-set message; empty when none failed.
        /// </summary>
        private static string FailedSymbolsText(ConcurrentBag<string> failedSymbols)
        {
            // ConcurrentBag gives no fixed order, so the names may appear in any order. For
            // example, failures AAA and BBB add ", failed: AAA, BBB" or ", failed: BBB, AAA".
            return failedSymbols.IsEmpty ? "" : ", failed: " + string.Join(", ", failedSymbols);
        }
    }
}
