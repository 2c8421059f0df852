/*
 * Three menu handlers build files from the market-data symbol lists on a background task:
 * per-symbol index membership files, index stock sets, and "full" US and Canadian stock sets. Each
 * handler returns at once unless _ellaRelAPIavailable is set. Otherwise it sets
 * isSerializeRunning, disables the run and cancel buttons, and gathers its inputs on the UI
 * thread. It then starts a Task that runs Parallel.ForEach over the symbols, with progress updates
 * serialized by a lock and marshalled through InvokeControl, and per-symbol exceptions gathered in
 * a ConcurrentBag for the final message. After writing its output, the task re-enables the run
 * button and clears isSerializeRunning; ObserveStockSetTaskFailure receives each started task.
 */
using Newtonsoft.Json;
using NLog;
using NLog.Targets;
using EllaRel.DataAccess;
using CyneVex.backend;
using CyneVex.Indicators;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Forms;
using static CyneVex.backend.GlobalUtilities;
using static CyneVex.backend.NorgateManager;
using GlobalUtilities = CyneVex.backend.GlobalUtilities;
using NDU = EllaRel.DataAccess;

namespace CyneVex
{
    public partial class Form1 : Form
    {
        private void generateIndexConstituentsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // With the API unavailable, nothing is disabled or flagged, so the menu item simply
            // does nothing.
            if (!_ellaRelAPIavailable) return;

            isSerializeRunning = true;

            EnableRunButton(false);
            EnableCancelButton(false);

            // The asset type list is fetched once here and the same instance is handed to every
            // per-symbol call made from the parallel loop.
            var assetType = Api.GetAssetTypeList();

            // Provide list of symbols
            var listOfSymbols = AllNonFuturesSymbols.ToDictionary(x => x.Key, x => x.Value);

            // DateTime.MinValue asks for the whole available history, and EndDate is fixed at the
            // moment of the click, not when each symbol is processed.
            DateTime StartDate = DateTime.MinValue;
            DateTime EndDate = DateTime.Now;

            string directory = GlobalUtilities.getCurrentPath("\\index membership\\");

            // Load timing
            DateTime dt1 = DateTime.Now;

            // This lock object is created outside the task but captured by it, so every parallel
            // iteration of this run shares the one lock.
            object objectToLock = new object();

            // The task is created unstarted and is started below, after the closure has captured
            // all the locals prepared above.
            Task loadTask = new Task(() =>
            {
                int counter = 0;
                ConcurrentBag<string> failedSymbols = new ConcurrentBag<string>();

                Parallel.ForEach(listOfSymbols.Keys, (key) =>
                {
                    // Only the counter and progress updates sit inside the lock, so each iteration
                    // gets a distinct counter value while the per-symbol work below runs
                    // concurrently. The order of the progress numbers follows lock acquisition,
                    // not dictionary order.
                    lock (objectToLock)
                    {
                        // Progress counts the current item as done. With 250 symbols the first
                        // entry gives (int)(100*1/250) = 0, the 125th gives 50 and the last gives
                        // 100, so the bar never exceeds its 0–100 range.
                        int percent = (int)(100f * (counter + 1) / listOfSymbols.Keys.Count);
                        string showMessage = (counter + 1).ToString() + " of " + listOfSymbols.Keys.Count.ToString() + " symbols processed...";
                        MethodInvoker miMessage = delegate
                        {
                            progressLabel.Text = showMessage;
                        };

                        MethodInvoker miPercent = delegate
                        {
                            progressFileLoad.Value = percent;
                        };

                        InvokeControl(progressLabel, miMessage);
                        InvokeControl(progressFileLoad, miPercent);
                        counter++;
                    }

                    string symbol = listOfSymbols[key];

                    // This lookup runs outside the try below, so an exception here is not recorded
                    // in failedSymbols; Parallel.ForEach raises it when the loop ends and the rest
                    // of the task body is skipped.
                    AssetInfoEx aie = NorgateManager.GetAssetInfoEx(symbol);

                    try
                    {
                        // An exception for one symbol leaves it without files and lists it as
                        // failed in the final message, and the loop carries on with the rest.
                        NorgateManager.GenerateICFiles(symbol, aie, assetType, StartDate, EndDate, directory);
                    }
                    catch (Exception)
                    { failedSymbols.Add(symbol); }
                });

                // The count reported is every symbol in the snapshot, failed ones included;
                // FailedSymbolsText supplies the failure part of the text.
                string showMessage1 = "Finished processing Index Constituents: " + listOfSymbols.Keys.Count.ToString() + " symbols processed" + FailedSymbolsText(failedSymbols);
                MethodInvoker miMessage1 = delegate
                {
                    progressLabel.Text = showMessage1;
                };

                InvokeControl(progressLabel, miMessage1);

                // The "hh\:mm\:ss\.ff" TimeSpan format shows only the hours component, so a run of
                // 1 h 2 min 3.456 s reads "01:02:03.45" and whole days would not appear.
                ShowElapstedTime("Stock load time for Index Constituents: " + (DateTime.Now - dt1).ToString("hh\\:mm\\:ss\\.ff") +
                    ", total records: symbols=" + listOfSymbols.Keys.Count.ToString());

                // These last steps run only when the body reaches its end; an exception escaping
                // the loop leaves the buttons and isSerializeRunning as they were, and the faulted
                // task goes to ObserveStockSetTaskFailure.
                EnableRunButton(true);
                EnableCancelButton(false);

                isSerializeRunning = false;
            });

            loadTask.Start();
            ObserveStockSetTaskFailure(loadTask);
        }

        private void generateIndexStockSetsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!_ellaRelAPIavailable) return;

            isSerializeRunning = true;

            EnableRunButton(false);
            EnableCancelButton(false);

            // Get don't process symbol list
            List<string> dontProcessSymbolsList = GetDontProcessSymbol();

            // All parallel iterations add into this one concurrent collection, which is written
            // out once after the loop finishes.
            var indexStockSets = GetConcurrentDictionaryIndexStocks();

            var assetType = Api.GetAssetTypeList();

            // Provide list of symbols
            var listOfSymbols = AllNonFuturesSymbols;

            DateTime StartDate = DateTime.MinValue;
            DateTime EndDate = DateTime.Now;

            string directory = GlobalUtilities.getCurrentPath("\\Stock Sets\\");

            // Load timing
            DateTime dt1 = DateTime.Now;

            Task loadTask = new Task(() =>
            {
                int counter = 0;
                ConcurrentBag<string> failedSymbols = new ConcurrentBag<string>();

                // Here the lock object is created inside the task, one per run, and serves the
                // same purpose as in the handler above.
                object objectToLock = new object();

                Parallel.ForEach(listOfSymbols.Keys, (key) =>
                {
                    lock (objectToLock)
                    {
                        int percent = (int)(100f * (counter + 1) / listOfSymbols.Keys.Count);
                        string showMessage = (counter + 1).ToString() + " of " + listOfSymbols.Keys.Count.ToString() + " symbols processed...";
                        MethodInvoker miMessage = delegate
                        {
                            progressLabel.Text = showMessage;
                        };

                        MethodInvoker miPercent = delegate
                        {
                            progressFileLoad.Value = percent;
                        };

                        InvokeControl(progressLabel, miMessage);
                        InvokeControl(progressFileLoad, miPercent);
                        counter++;
                    }

                    string symbol = listOfSymbols[key];

                    AssetInfoEx aie = NorgateManager.GetAssetInfoEx(symbol);

                    // Symbols on the don't-process list are skipped silently: they still advance
                    // the progress counter and the final total but are never added to
                    // failedSymbols.
                    if (!dontProcessSymbolsList.Contains(symbol))
                        try
                        {
                            NorgateManager.AddToIndexStockSet(symbol, aie, assetType, StartDate, EndDate, indexStockSets, true);
                        }
                        catch (Exception)
                        { failedSymbols.Add(symbol); }
                });

                // Writing happens only after Parallel.ForEach returns, so the files reflect every
                // symbol that completed AddToIndexStockSet.
                WriteIndexStockSets(indexStockSets, directory);

                string showMessage1 = "Finished processing Index Constituents: " + listOfSymbols.Keys.Count.ToString() + " symbols processed" + FailedSymbolsText(failedSymbols);
                MethodInvoker miMessage1 = delegate
                {
                    progressLabel.Text = showMessage1;
                };

                InvokeControl(progressLabel, miMessage1);

                ShowElapstedTime("Stock load time for Index Constituents: " + (DateTime.Now - dt1).ToString("hh\\:mm\\:ss\\.ff") +
                    ", total records: symbols=" + listOfSymbols.Keys.Count.ToString());

                EnableRunButton(true);
                EnableCancelButton(false);

                isSerializeRunning = false;
            });

            loadTask.Start();
            ObserveStockSetTaskFailure(loadTask);
        }

        private void generateFullStockSetsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!_ellaRelAPIavailable) return;

            isSerializeRunning = true;

            EnableRunButton(false);
            EnableCancelButton(false);

            // Get don't process symbol list
            List<string> dontProcessSymbolsList = GetDontProcessSymbol();

            // US markets
            var indexStockSets1950 = new List<string>();
            // The nine US lists vary along two axes: one of three start dates, and one of three
            // flag combinations that match the three file-name suffixes written at the end.
            var indexStockSets1993 = new List<string>();
            var indexStockSets2007 = new List<string>();

            var indexStockSets1950_NO_HC = new List<string>();
            var indexStockSets1993_NO_HC = new List<string>();
            var indexStockSets2007_NO_HC = new List<string>();

            var indexStockSets1950_NO_HC_Energy_Mining = new List<string>();
            var indexStockSets1993_NO_HC_Energy_Mining = new List<string>();
            var indexStockSets2007_NO_HC_Energy_Mining = new List<string>();

            // CA markets
            var indexStockSets1993_CA = new List<string>();
            // The Canadian lists have only two start dates each; no Canadian set uses the earliest
            // start date.
            var indexStockSets2007_CA = new List<string>();

            var indexStockSets1993_NO_HC_CA = new List<string>();
            var indexStockSets2007_NO_HC_CA = new List<string>();

            var indexStockSets1993_NO_HC_Energy_Mining_CA = new List<string>();
            var indexStockSets2007_NO_HC_Energy_Mining_CA = new List<string>();

            var assetType = Api.GetAssetTypeList();

            // Holds one CSV row per asset type for the asset types file written before the task
            // starts.
            List<string> assetTypes = new List<string>();

            // Provide list of symbols
            var listOfSymbols = AllNonFuturesSymbols.ToDictionary(x => x.Key, x => x.Value);
            var listOfSymbols_CA = AllNonFuturesSymbols_CA.ToDictionary(x => x.Key, x => x.Value);

            // The three start dates pair with the set lists by name, and each is passed unchanged
            // to every AddToStockSet call for that set.
            DateTime StartDate1950 = DateTime.Parse("1949-12-30");
            DateTime StartDate1993 = DateTime.Parse("1992-12-31");
            DateTime StartDate2007 = DateTime.Parse("2006-12-29");
            DateTime EndDate = DateTime.Now;

            string directory = GlobalUtilities.getCurrentPath("\\Stock Sets\\");

            // save Asset Types in file
            foreach (AssetType at in assetType)
            {
                // Only Name is wrapped in quotes, so a comma inside it stays in one field: Id 7,
                // Group G and Name "A, B" give the row 7,G,"A, B".
                string assetTypeString = at.Id.ToString() + "," + at.Group + ",\"" + at.Name + "\"";
                assetTypes.Add(assetTypeString);
            }

            // This file and the master symbol save below are written synchronously on the UI
            // thread, with the given header row, before any background work begins.
            NorgateManager.WriteStockSet(assetTypes, directory + "NDU_Asset_Types.csv", "ID,Group,Name");

            // Load timing
            DateTime dt1 = DateTime.Now;

            SaveMasterAllSymbols(directory);

            Task loadTask = new Task(() =>
            {
                int counter = 0;
                ConcurrentBag<string> failedSymbols = new ConcurrentBag<string>();
                object objectToLock = new object();

                // US markets
                string showMessage = "Loading symbols for processing...";
                MethodInvoker miMessage = delegate
                {
                    progressLabel.Text = showMessage;
                };

                InvokeControl(progressLabel, miMessage);

                // RESET Complete list of symbols from the Norgate API
                NorgateManager.LoadAllUSEquities();
                NorgateManager.LoadAllCAEquities();
                NorgateManager.LoadAllAUEquities();

                // Reassigning the captured locals means the loops and the final totals below all
                // use the freshly loaded lists, not the snapshots taken before the task started.
                listOfSymbols = NorgateManager.AllNonFutures_US.ToDictionary(x => x.Key, x => x.Value);
                listOfSymbols_CA = NorgateManager.AllNonFutures_CA.ToDictionary(x => x.Key, x => x.Value);

                Parallel.ForEach(listOfSymbols.Keys, (key) =>
                {
                    lock (objectToLock)
                    {
                        int percent = (int)(100f * (counter + 1) / listOfSymbols.Keys.Count);
                        showMessage = (counter + 1).ToString() + " of " + listOfSymbols.Keys.Count.ToString() + " symbols processed...";
                        miMessage = delegate
                        {
                            progressLabel.Text = showMessage;
                        };

                        MethodInvoker miPercent = delegate
                        {
                            progressFileLoad.Value = percent;
                        };

                        InvokeControl(progressLabel, miMessage);
                        InvokeControl(progressFileLoad, miPercent);

                        counter++;
                    }

                    string symbol = listOfSymbols[key];

                    AssetInfoEx aie = NorgateManager.GetAssetInfoEx(symbol);

                    // Each accepted symbol goes through nine AddToStockSet calls in sequence. The
                    // three flags are all false for the plain sets, only the first is true for the
                    // NO_HC sets, and all three are true for the NO_HC_Energy_Mining sets; the
                    // last argument is 1000 for the earliest start date and 100000 for the other
                    // two.
                    if (!dontProcessSymbolsList.Contains(symbol))
                        try
                        {
                            // If any of the nine calls throws, the remaining calls for that symbol
                            // are skipped and the symbol is recorded once as failed, so it may
                            // already be in some sets but not others.
                            NorgateManager.AddToStockSet(symbol, aie, assetType, StartDate1950, EndDate,
                                indexStockSets1950,
                                false, false, false, null, 1000);

                            NorgateManager.AddToStockSet(symbol, aie, assetType, StartDate1993, EndDate,
                                indexStockSets1993,
                                false, false, false, null, 100000);

                            NorgateManager.AddToStockSet(symbol, aie, assetType, StartDate2007, EndDate,
                                indexStockSets2007,
                                false, false, false, null, 100000);

                            NorgateManager.AddToStockSet(symbol, aie, assetType, StartDate1950, EndDate,
                                indexStockSets1950_NO_HC,
                                true, false, false, null, 1000);

                            NorgateManager.AddToStockSet(symbol, aie, assetType, StartDate1993, EndDate,
                                indexStockSets1993_NO_HC,
                                true, false, false, null, 100000);

                            NorgateManager.AddToStockSet(symbol, aie, assetType, StartDate2007, EndDate,
                                indexStockSets2007_NO_HC,
                                true, false, false, null, 100000);

                            NorgateManager.AddToStockSet(symbol, aie, assetType, StartDate1950, EndDate,
                                indexStockSets1950_NO_HC_Energy_Mining,
                                true, true, true, null, 1000);

                            NorgateManager.AddToStockSet(symbol, aie, assetType, StartDate1993, EndDate,
                                indexStockSets1993_NO_HC_Energy_Mining,
                                true, true, true, null, 100000);

                            NorgateManager.AddToStockSet(symbol, aie, assetType, StartDate2007, EndDate,
                                indexStockSets2007_NO_HC_Energy_Mining,
                                true, true, true, null, 100000);
                        }
                        catch (Exception)
                        { failedSymbols.Add(symbol); }
                });

                // The counter restarts so the Canadian progress runs from 1 of N again. The same
                // lock and failure bag carry over, so the final message lists failures from both
                // markets.
                counter = 0;

                // CA markets
                if (listOfSymbols_CA.Keys.Count > 0)
                {
                    Parallel.ForEach(listOfSymbols_CA.Keys, (key) =>
                    {
                        lock (objectToLock)
                        {
                            int percent = (int)(100f * (counter + 1) / listOfSymbols_CA.Keys.Count);
                            showMessage = (counter + 1).ToString() + " of " + listOfSymbols_CA.Keys.Count.ToString() + " symbols processed...";
                            miMessage = delegate
                            {
                                progressLabel.Text = showMessage;
                            };

                            MethodInvoker miPercent = delegate
                            {
                                progressFileLoad.Value = percent;
                            };

                            InvokeControl(progressLabel, miMessage);
                            InvokeControl(progressFileLoad, miPercent);

                            counter++;
                        }

                        string symbol = listOfSymbols_CA[key];

                        AssetInfoEx aie = NorgateManager.GetAssetInfoEx(symbol);

                        // The Canadian loop applies the same don't-process filter and the same
                        // flag pattern as the US loop, over six sets instead of nine.
                        if (!dontProcessSymbolsList.Contains(symbol))
                            try
                            {
                                NorgateManager.AddToStockSet(symbol, aie, assetType, StartDate1993, EndDate,
                                    indexStockSets1993_CA,
                                    false, false, false, null, 100000);

                                NorgateManager.AddToStockSet(symbol, aie, assetType, StartDate2007, EndDate,
                                    indexStockSets2007_CA,
                                    false, false, false, null, 100000);

                                NorgateManager.AddToStockSet(symbol, aie, assetType, StartDate1993, EndDate,
                                    indexStockSets1993_NO_HC_CA,
                                    true, false, false, null, 100000);

                                NorgateManager.AddToStockSet(symbol, aie, assetType, StartDate2007, EndDate,
                                    indexStockSets2007_NO_HC_CA,
                                    true, false, false, null, 100000);

                                NorgateManager.AddToStockSet(symbol, aie, assetType, StartDate1993, EndDate,
                                    indexStockSets1993_NO_HC_Energy_Mining_CA,
                                    true, true, true, null, 100000);

                                NorgateManager.AddToStockSet(symbol, aie, assetType, StartDate2007, EndDate,
                                    indexStockSets2007_NO_HC_Energy_Mining_CA,
                                    true, true, true, null, 100000);
                            }
                            catch (Exception)
                            { failedSymbols.Add(symbol); }
                    });
                }

                // US markets
                NorgateManager.WriteStockSet(indexStockSets1950, directory + "All US stocks 1950.set");
                NorgateManager.WriteStockSet(indexStockSets1993, directory + "All US stocks 1993.set");
                NorgateManager.WriteStockSet(indexStockSets2007, directory + "All US stocks 2007.set");

                NorgateManager.WriteStockSet(indexStockSets1950_NO_HC, directory + "All US stocks 1950_NO_BIO.set");
                NorgateManager.WriteStockSet(indexStockSets1993_NO_HC, directory + "All US stocks 1993_NO_BIO.set");
                NorgateManager.WriteStockSet(indexStockSets2007_NO_HC, directory + "All US stocks 2007_NO_BIO.set");

                NorgateManager.WriteStockSet(indexStockSets1950_NO_HC_Energy_Mining, directory + "All US stocks 1950_NO_BIO_Energy_Materials.set");
                NorgateManager.WriteStockSet(indexStockSets1993_NO_HC_Energy_Mining, directory + "All US stocks 1993_NO_BIO_Energy_Materials.set");
                NorgateManager.WriteStockSet(indexStockSets2007_NO_HC_Energy_Mining, directory + "All US stocks 2007_NO_BIO_Energy_Materials.set");

                // CA markets
                if (listOfSymbols_CA.Keys.Count > 0)
                {
                    NorgateManager.WriteStockSet(indexStockSets1993_CA, directory + "All CA stocks 1993.set");
                    NorgateManager.WriteStockSet(indexStockSets2007_CA, directory + "All CA stocks 2007.set");
                    NorgateManager.WriteStockSet(indexStockSets1993_NO_HC_CA, directory + "All CA stocks 1993_NO_BIO.set");
                    NorgateManager.WriteStockSet(indexStockSets2007_NO_HC_CA, directory + "All CA stocks 2007_NO_BIO.set");
                    NorgateManager.WriteStockSet(indexStockSets1993_NO_HC_Energy_Mining_CA, directory + "All CA stocks 1993_NO_BIO_Energy_Materials.set");
                    NorgateManager.WriteStockSet(indexStockSets2007_NO_HC_Energy_Mining_CA, directory + "All CA stocks 2007_NO_BIO_Energy_Materials.set");
                }

                // The reported total adds the reloaded US and Canadian counts, including skipped
                // and failed symbols.
                string showMessage1 = "Finished full stock sets: " +
                    (listOfSymbols.Keys.Count + listOfSymbols_CA.Keys.Count).ToString() + " symbols processed" + FailedSymbolsText(failedSymbols);
                MethodInvoker miMessage1 = delegate
                {
                    progressLabel.Text = showMessage1;
                };

                InvokeControl(progressLabel, miMessage1);

                // This uses the same elapsed-time format as the other handlers, measured from dt1.
                // That timing starts before SaveMasterAllSymbols, so it also covers that
                // synchronous save.
                ShowElapstedTime("Stock load time for Full Stock Sets: " + (DateTime.Now - dt1).ToString("hh\\:mm\\:ss\\.ff") +
                    ", total records: symbols=" + (listOfSymbols.Keys.Count + listOfSymbols_CA.Keys.Count).ToString());

                EnableRunButton(true);
                EnableCancelButton(false);

                isSerializeRunning = false;
            });

            loadTask.Start();
            ObserveStockSetTaskFailure(loadTask);
        }

    }
}
