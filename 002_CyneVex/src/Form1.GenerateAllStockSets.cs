/*
 * Builds stock-set files and IC files for US, Canadian and Australian equities and US ETFs and
 * ETNs, all from one menu command. The click handler first fills fixed maps of sector keys and
 * output file names and creates empty symbol lists. It then writes the asset-type CSV and the
 * master symbol list on the UI thread, and starts a background task. That task loads the regional
 * symbol collections and runs one Parallel.ForEach per region, adding each symbol to lists guarded
 * by per-list locks. Only after all three loops have returned does it write each list to its .set
 * file, restore the buttons and clear isSerializeRunning.
 */
using CyneVex.backend;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using EllaRel.DataAccess;
using CyneVex.Indicators;
using Newtonsoft.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using NLog;
using static CyneVex.backend.NorgateManager;
using System.Xml.Linq;

namespace CyneVex
{
    public partial class Form1 : Form
    {

        /// <summary>
        /// Everything before t1.Start runs on the UI thread and blocks the form until it returns,
        /// including the sector-map setup, the asset-type CSV and SaveMasterAllSymbols. Everything
        /// inside the task lambda runs on a pool thread. The lists and dictionaries declared here
        /// are captured by that lambda and also serve as lock objects, so they must keep the same
        /// instances for the whole run.
        /// </summary>
        private void generateAllStockSetsAndICFilesToolStripMenuItem_Click(object sender, EventArgs e)
        {

            // Returning here happens before isSerializeRunning is set and before any button
            // changes, so a click while the API is unavailable leaves the form as it was and
            // writes nothing.
            if (!_ellaRelAPIavailable)
            {
                // Norgate (database service) is not running  
                return;
            }

            // Set on the UI thread before any work starts. The task body clears it only on its own
            // closing lines, after the last set file has been written, so it stays true across the
            // synchronous setup and every parallel pass.
            isSerializeRunning = true;

            // Run stays disabled for the whole job; the task body re-enables it only after every
            // file has been written.
            EnableRunButton(false);
            // Cancel is disabled as well. Nothing in the task body checks for cancellation, so
            // once a run starts it goes to the end or stops on an uncaught exception.
            EnableCancelButton(false);

            // Symbols in this list still get IC files generated, because that call comes before
            // any check against the list. Every classification block tests the list first, so
            // these symbols never enter an index, stock, penny, sector or IPO list. They are also
            // removed from the three ETF/ETN lists before those are written. Each check is
            // List.Contains, a linear scan, repeated up to four times per symbol.
            List<string> dontProcessSymbolsList = GetDontProcessSymbol();

            // Each regional map is keyed by a sector code string, and its value list collects the
            // symbols that pass both the stock-set test and the sector test for that key. Every
            // key is added here, before the task starts. The parallel loops only read these
            // dictionaries and lock the value lists, so adding a key during a loop would be an
            // unsynchronized write to a shared Dictionary.
            var mainGICSSectorsDictionary = new Dictionary<string, List<string>>();
            var mainGICSSectorsDictionaryCA = new Dictionary<string, List<string>>();
            var mainGICSSectorsDictionaryAU = new Dictionary<string, List<string>>();

            // These file-name maps must hold the same keys as the sector maps. The write phase
            // iterates a file-name map's keys and indexes the sector map with each one, so a key
            // present only here would throw KeyNotFoundException at write time. A key present only
            // in a sector map would have its list filled but never written.
            var mainGICSFileNamesDisctionaryUS = new Dictionary<string, string>();
            var mainGICSFileNamesDisctionaryCA = new Dictionary<string, string>();
            var mainGICSFileNamesDisctionaryAU = new Dictionary<string, string>();

            // MainSectors
            mainGICSSectorsDictionary.Add("10", new List<string>()); // Energy
            // Each code is registered once in each region's map with the same key. Dictionary.Add
            // throws ArgumentException on a repeated key, so a code may appear only once per map
            // or the handler stops before the task is created.
            mainGICSSectorsDictionaryCA.Add("10", new List<string>()); // Energy
            mainGICSSectorsDictionaryAU.Add("10", new List<string>()); // Energy

            // The region code inside the name keeps the three regions' files apart in one folder.
            // The year in the name is only text; the start date these sector lists are tested
            // against is StartDate1993, set further down.
            mainGICSFileNamesDisctionaryUS.Add("10", "All US Energy 1993.set"); // Energy
            mainGICSFileNamesDisctionaryCA.Add("10", "All CA Energy 1993.set"); // Energy
            mainGICSFileNamesDisctionaryAU.Add("10", "All AU Energy 1993.set"); // Energy

            // Each block follows the same shape: one empty list per region keyed by the code, then
            // one file name per region under the same key. Only the region prefix in the file name
            // differs.
            mainGICSSectorsDictionary.Add("15", new List<string>()); // Materials
            mainGICSSectorsDictionaryCA.Add("15", new List<string>()); // Materials
            mainGICSSectorsDictionaryAU.Add("15", new List<string>()); // Materials

            mainGICSFileNamesDisctionaryUS.Add("15", "All US Materials 1993.set"); // Materials
            mainGICSFileNamesDisctionaryCA.Add("15", "All CA Materials 1993.set"); // Materials
            mainGICSFileNamesDisctionaryAU.Add("15", "All AU Materials 1993.set"); // Materials

            mainGICSSectorsDictionary.Add("20", new List<string>()); // Industrials
            mainGICSSectorsDictionaryCA.Add("20", new List<string>()); // Industrials
            mainGICSSectorsDictionaryAU.Add("20", new List<string>()); // Industrials

            mainGICSFileNamesDisctionaryUS.Add("20", "All US Industrials 1993.set"); // Industrials
            mainGICSFileNamesDisctionaryCA.Add("20", "All CA Industrials 1993.set"); // Industrials
            mainGICSFileNamesDisctionaryAU.Add("20", "All AU Industrials 1993.set"); // Industrials

            mainGICSSectorsDictionary.Add("25", new List<string>()); // Consumer Discretionary
            mainGICSSectorsDictionaryCA.Add("25", new List<string>()); // Consumer Discretionary
            mainGICSSectorsDictionaryAU.Add("25", new List<string>()); // Consumer Discretionary

            mainGICSFileNamesDisctionaryUS.Add("25", "All US Consumer Discretionary 1993.set"); // Consumer Discretionary
            mainGICSFileNamesDisctionaryCA.Add("25", "All CA Consumer Discretionary 1993.set"); // Consumer Discretionary
            mainGICSFileNamesDisctionaryAU.Add("25", "All AU Consumer Discretionary 1993.set"); // Consumer Discretionary

            mainGICSSectorsDictionary.Add("30", new List<string>()); // Consumer Staples
            mainGICSSectorsDictionaryCA.Add("30", new List<string>()); // Consumer Staples
            mainGICSSectorsDictionaryAU.Add("30", new List<string>()); // Consumer Staples

            mainGICSFileNamesDisctionaryUS.Add("30", "All US Consumer Staples 1993.set"); // Consumer Staples
            mainGICSFileNamesDisctionaryCA.Add("30", "All CA Consumer Staples 1993.set"); // Consumer Staples
            mainGICSFileNamesDisctionaryAU.Add("30", "All AU Consumer Staples 1993.set"); // Consumer Staples

            mainGICSSectorsDictionary.Add("35", new List<string>());  // Health Care
            mainGICSSectorsDictionaryCA.Add("35", new List<string>());  // Health Care
            mainGICSSectorsDictionaryAU.Add("35", new List<string>());  // Health Care

            mainGICSFileNamesDisctionaryUS.Add("35", "All US Health Care 1993.set");  // Health Care
            mainGICSFileNamesDisctionaryCA.Add("35", "All CA Health Care 1993.set");  // Health Care
            mainGICSFileNamesDisctionaryAU.Add("35", "All AU Health Care 1993.set");  // Health Care

            mainGICSSectorsDictionary.Add("40", new List<string>());  // Financials
            mainGICSSectorsDictionaryCA.Add("40", new List<string>());  // Financials
            mainGICSSectorsDictionaryAU.Add("40", new List<string>());  // Financials

            mainGICSFileNamesDisctionaryUS.Add("40", "All US Financials 1993.set"); // Financials
            mainGICSFileNamesDisctionaryCA.Add("40", "All CA Financials 1993.set"); // Financials
            mainGICSFileNamesDisctionaryAU.Add("40", "All AU Financials 1993.set"); // Financials

            mainGICSSectorsDictionary.Add("45", new List<string>());  // Information Technology
            mainGICSSectorsDictionaryCA.Add("45", new List<string>());  // Information Technology
            mainGICSSectorsDictionaryAU.Add("45", new List<string>());  // Information Technology

            mainGICSFileNamesDisctionaryUS.Add("45", "All US Information Technology 1993.set"); // Information Technology",
            mainGICSFileNamesDisctionaryCA.Add("45", "All CA Information Technology 1993.set"); // Information Technology",
            mainGICSFileNamesDisctionaryAU.Add("45", "All AU Information Technology 1993.set"); // Information Technology",

            mainGICSSectorsDictionary.Add("50", new List<string>());  // Communication Services
            mainGICSSectorsDictionaryCA.Add("50", new List<string>());  // Communication Services
            mainGICSSectorsDictionaryAU.Add("50", new List<string>());  // Communication Services

            mainGICSFileNamesDisctionaryUS.Add("50", "All US Communication Services 1993.set");  // Communication Services
            mainGICSFileNamesDisctionaryCA.Add("50", "All CA Communication Services 1993.set");  // Communication Services
            mainGICSFileNamesDisctionaryAU.Add("50", "All AU Communication Services 1993.set");  // Communication Services

            mainGICSSectorsDictionary.Add("55", new List<string>());  // Utilities
            mainGICSSectorsDictionaryCA.Add("55", new List<string>());  // Utilities
            mainGICSSectorsDictionaryAU.Add("55", new List<string>());  // Utilities

            mainGICSFileNamesDisctionaryUS.Add("55", "All US Utilities 1993.set");  // Utilities
            mainGICSFileNamesDisctionaryCA.Add("55", "All CA Utilities 1993.set");  // Utilities
            mainGICSFileNamesDisctionaryAU.Add("55", "All AU Utilities 1993.set");  // Utilities

            mainGICSSectorsDictionary.Add("60", new List<string>());  // Real Estate
            mainGICSSectorsDictionaryCA.Add("60", new List<string>());  // Real Estate
            mainGICSSectorsDictionaryAU.Add("60", new List<string>());  // Real Estate

            mainGICSFileNamesDisctionaryUS.Add("60", "All US Real Estate 1993.set");  // Real Estate
            mainGICSFileNamesDisctionaryCA.Add("60", "All CA Real Estate 1993.set");  // Real Estate
            mainGICSFileNamesDisctionaryAU.Add("60", "All AU Real Estate 1993.set");  // Real Estate


            // SubSectors
            mainGICSSectorsDictionary.Add("4530", new List<string>());  // Semiconductors_SubIT","45302010"?,"Information Technology"?
            // Keys of different lengths share one map: two-digit main sectors, four- and six-digit
            // groups and, further down, eight-digit codes. The loops ask IsAllowedStockBySector
            // about each key separately. A symbol may therefore match a short key and a longer one
            // and go into both lists.
            mainGICSSectorsDictionaryCA.Add("4530", new List<string>());  // Semiconductors_SubIT","45302010"?,"Information Technology"?
            mainGICSSectorsDictionaryAU.Add("4530", new List<string>());  // Semiconductors_SubIT","45302010"?,"Information Technology"?

            mainGICSFileNamesDisctionaryUS.Add("4530", "All US Semiconductors_SubIT 1993.set");  // Semiconductors_SubIT","45302010"?,"Information Technology"?
            mainGICSFileNamesDisctionaryCA.Add("4530", "All CA Semiconductors_SubIT 1993.set");  // Semiconductors_SubIT","45302010"?,"Information Technology"?
            mainGICSFileNamesDisctionaryAU.Add("4530", "All AU Semiconductors_SubIT 1993.set");  // Semiconductors_SubIT","45302010"?,"Information Technology"?

            mainGICSSectorsDictionary.Add("451030", new List<string>());  // Software_SubIT","45103020","Information Technology"
            // Adding a group here needs matching entries in all six maps (three sector maps and
            // three file-name maps), or the write loops for that region break or skip it as
            // described above.
            mainGICSSectorsDictionaryCA.Add("451030", new List<string>());  // Software_SubIT","45103020","Information Technology"
            mainGICSSectorsDictionaryAU.Add("451030", new List<string>());  // Software_SubIT","45103020","Information Technology"

            mainGICSFileNamesDisctionaryUS.Add("451030", "All US Software_SubIT 1993.set");  // Software_SubIT","45103020","Information Technology"
            mainGICSFileNamesDisctionaryCA.Add("451030", "All CA Software_SubIT 1993.set");  // Software_SubIT","45103020","Information Technology"
            mainGICSFileNamesDisctionaryAU.Add("451030", "All AU Software_SubIT 1993.set");  // Software_SubIT","45103020","Information Technology"

            mainGICSSectorsDictionary.Add("201010", new List<string>());  // Aerospace_Defense_SubIndustrials","20101010","Industrials"
            mainGICSSectorsDictionaryCA.Add("201010", new List<string>());  // Aerospace_Defense_SubIndustrials","20101010","Industrials"
            mainGICSSectorsDictionaryAU.Add("201010", new List<string>());  // Aerospace_Defense_SubIndustrials","20101010","Industrials"

            mainGICSFileNamesDisctionaryUS.Add("201010", "All US Aerospace_Defense_SubIndustrials 1993.set");  // Aerospace_Defense_SubIndustrials","20101010","Industrials"
            mainGICSFileNamesDisctionaryCA.Add("201010", "All CA Aerospace_Defense_SubIndustrials 1993.set");  // Aerospace_Defense_SubIndustrials","20101010","Industrials"
            mainGICSFileNamesDisctionaryAU.Add("201010", "All AU Aerospace_Defense_SubIndustrials 1993.set");  // Aerospace_Defense_SubIndustrials","20101010","Industrials"

            mainGICSSectorsDictionary.Add("203030", new List<string>());  // MarineTransport_SubIndustrials","20303010","Industrials"
            mainGICSSectorsDictionaryCA.Add("203030", new List<string>());  // MarineTransport_SubIndustrials","20303010","Industrials"
            mainGICSSectorsDictionaryAU.Add("203030", new List<string>());  // MarineTransport_SubIndustrials","20303010","Industrials"

            mainGICSFileNamesDisctionaryUS.Add("203030", "All US MarineTransport_SubIndustrials 1993.set");  // MarineTransport_SubIndustrials","20303010","Industrials"
            mainGICSFileNamesDisctionaryCA.Add("203030", "All CA MarineTransport_SubIndustrials 1993.set");  // MarineTransport_SubIndustrials","20303010","Industrials"
            mainGICSFileNamesDisctionaryAU.Add("203030", "All AU MarineTransport_SubIndustrials 1993.set");  // MarineTransport_SubIndustrials","20303010","Industrials"

            mainGICSSectorsDictionary.Add("253010", new List<string>());  // HotelsAndLeisure_SubConsumerDiscretionary","25301010","Consumer Discretionary"
            mainGICSSectorsDictionaryCA.Add("253010", new List<string>());  // HotelsAndLeisure_SubConsumerDiscretionary","25301010","Consumer Discretionary"
            mainGICSSectorsDictionaryAU.Add("253010", new List<string>());  // HotelsAndLeisure_SubConsumerDiscretionary","25301010","Consumer Discretionary"

            mainGICSFileNamesDisctionaryUS.Add("253010", "All US HotelsAndLeisure_SubConsumerDiscretionary 1993.set");  // HotelsAndLeisure_SubConsumerDiscretionary","25301010","Consumer Discretionary"
            mainGICSFileNamesDisctionaryCA.Add("253010", "All CA HotelsAndLeisure_SubConsumerDiscretionary 1993.set");  // HotelsAndLeisure_SubConsumerDiscretionary","25301010","Consumer Discretionary"
            mainGICSFileNamesDisctionaryAU.Add("253010", "All AU HotelsAndLeisure_SubConsumerDiscretionary 1993.set");  // HotelsAndLeisure_SubConsumerDiscretionary","25301010","Consumer Discretionary"

            mainGICSSectorsDictionary.Add("151040", new List<string>());  // Metals_SubMaterials","15104040
            mainGICSSectorsDictionaryCA.Add("151040", new List<string>());  // Metals_SubMaterials","15104040
            mainGICSSectorsDictionaryAU.Add("151040", new List<string>());  // Metals_SubMaterials","15104040

            mainGICSFileNamesDisctionaryUS.Add("151040", "All US Metals_SubMaterials 1993.set");  // Metals_SubMaterials","15104040
            mainGICSFileNamesDisctionaryCA.Add("151040", "All CA Metals_SubMaterials 1993.set");  // Metals_SubMaterials","15104040
            mainGICSFileNamesDisctionaryAU.Add("151040", "All AU Metals_SubMaterials 1993.set");  // Metals_SubMaterials","15104040

            mainGICSSectorsDictionary.Add("352010", new List<string>());  // Biotech_SubHealthcare","35201010"
            mainGICSSectorsDictionaryCA.Add("352010", new List<string>());  // Biotech_SubHealthcare","35201010"
            mainGICSSectorsDictionaryAU.Add("352010", new List<string>());  // Biotech_SubHealthcare","35201010"

            mainGICSFileNamesDisctionaryUS.Add("352010", "All US Biotech_SubHealthcare 1993.set");  // Biotech_SubHealthcare","35201010"
            mainGICSFileNamesDisctionaryCA.Add("352010", "All CA Biotech_SubHealthcare 1993.set");  // Biotech_SubHealthcare","35201010"
            mainGICSFileNamesDisctionaryAU.Add("352010", "All AU Biotech_SubHealthcare 1993.set");  // Biotech_SubHealthcare","35201010"

            mainGICSSectorsDictionary.Add("352020", new List<string>());  // Pharmaceuticals_SubHealthcare","35202010"
            mainGICSSectorsDictionaryCA.Add("352020", new List<string>());  // Pharmaceuticals_SubHealthcare","35202010"
            mainGICSSectorsDictionaryAU.Add("352020", new List<string>());  // Pharmaceuticals_SubHealthcare","35202010"

            mainGICSFileNamesDisctionaryUS.Add("352020", "All US Pharmaceuticals_SubHealthcare 1993.set");  // Pharmaceuticals_SubHealthcare","35202010"
            mainGICSFileNamesDisctionaryCA.Add("352020", "All CA Pharmaceuticals_SubHealthcare 1993.set");  // Pharmaceuticals_SubHealthcare","35202010"
            mainGICSFileNamesDisctionaryAU.Add("352020", "All AU Pharmaceuticals_SubHealthcare 1993.set");  // Pharmaceuticals_SubHealthcare","35202010"

            mainGICSSectorsDictionary.Add("352030", new List<string>());  // LifeScienceToolsAndServices_SubHealthcare","35203010"
            mainGICSSectorsDictionaryCA.Add("352030", new List<string>());  // LifeScienceToolsAndServices_SubHealthcare","35203010"
            mainGICSSectorsDictionaryAU.Add("352030", new List<string>());  // LifeScienceToolsAndServices_SubHealthcare","35203010"

            mainGICSFileNamesDisctionaryUS.Add("352030", "All US LifeScienceToolsAndServices_SubHealthcare 1993.set");  // LifeScienceToolsAndServices_SubHealthcare","35203010"
            mainGICSFileNamesDisctionaryCA.Add("352030", "All CA LifeScienceToolsAndServices_SubHealthcare 1993.set");  // LifeScienceToolsAndServices_SubHealthcare","35203010"
            mainGICSFileNamesDisctionaryAU.Add("352030", "All AU LifeScienceToolsAndServices_SubHealthcare 1993.set");  // LifeScienceToolsAndServices_SubHealthcare","35203010"

            mainGICSSectorsDictionary.Add("40201050", new List<string>());  // MortgateFinanced_SubFinance","40201050"
            mainGICSSectorsDictionaryCA.Add("40201050", new List<string>());  // MortgateFinanced_SubFinance","40201050"
            mainGICSSectorsDictionaryAU.Add("40201050", new List<string>());  // MortgateFinanced_SubFinance","40201050"

            mainGICSFileNamesDisctionaryUS.Add("40201050", "All US MortgateFinanced_SubFinance 1993.set");  // MortgateFinanced_SubFinance","40201050"
            mainGICSFileNamesDisctionaryCA.Add("40201050", "All CA MortgageFinanced_SubFinance 1993.set");  // MortgateFinanced_SubFinance","40201050"
            mainGICSFileNamesDisctionaryAU.Add("40201050", "All AU MortgageFinanced_SubFinance 1993.set");  // MortgateFinanced_SubFinance","40201050"

            mainGICSSectorsDictionary.Add("40204010", new List<string>());  // MortgateReits_SubFinance","40204010"
            mainGICSSectorsDictionaryCA.Add("40204010", new List<string>());  // MortgateReits_SubFinance","40204010"
            mainGICSSectorsDictionaryAU.Add("40204010", new List<string>());  // MortgateReits_SubFinance","40204010"

            mainGICSFileNamesDisctionaryUS.Add("40204010", "All US MortgateReits_SubFinance 1993.set");  // MortgateReits_SubFinance","40204010"
            mainGICSFileNamesDisctionaryCA.Add("40204010", "All CA MortgageReits_SubFinance 1993.set");  // MortgateReits_SubFinance","40204010"
            mainGICSFileNamesDisctionaryAU.Add("40204010", "All AU MortgageReits_SubFinance 1993.set");  // MortgateReits_SubFinance","40204010"

            mainGICSSectorsDictionary.Add("4520", new List<string>());  // TechHardwareAndEquipment_SubIT","45201020"
            mainGICSSectorsDictionaryCA.Add("4520", new List<string>());  // TechHardwareAndEquipment_SubIT","45201020"
            mainGICSSectorsDictionaryAU.Add("4520", new List<string>());  // TechHardwareAndEquipment_SubIT","45201020"

            mainGICSFileNamesDisctionaryUS.Add("4520", "All US TechHardwareAndEquipment_SubIT 1993.set");  // TechHardwareAndEquipment_SubIT","45201020"
            mainGICSFileNamesDisctionaryCA.Add("4520", "All CA TechHardwareAndEquipment_SubIT 1993.set");  // TechHardwareAndEquipment_SubIT","45201020"
            mainGICSFileNamesDisctionaryAU.Add("4520", "All AU TechHardwareAndEquipment_SubIT 1993.set");  // TechHardwareAndEquipment_SubIT","45201020"

            // Industries
            mainGICSSectorsDictionary.Add("45301010", new List<string>());  // SemiMaterialsAndEquipment_SubIT","45301010"
            // Eight-digit keys get no special handling. They add one more list per region and one
            // more output file, and they are tested in the same key loop as every other code.
            mainGICSSectorsDictionaryCA.Add("45301010", new List<string>());  // SemiMaterialsAndEquipment_SubIT","45301010"
            mainGICSSectorsDictionaryAU.Add("45301010", new List<string>());  // SemiMaterialsAndEquipment_SubIT","45301010"

            mainGICSFileNamesDisctionaryUS.Add("45301010", "All US SemiMaterialsAndEquipment_SubIT 1993.set");  // SemiMaterialsAndEquipment_SubIT","45301010"
            mainGICSFileNamesDisctionaryCA.Add("45301010", "All CA SemiMaterialsAndEquipment_SubIT 1993.set");  // SemiMaterialsAndEquipment_SubIT","45301010"
            mainGICSFileNamesDisctionaryAU.Add("45301010", "All AU SemiMaterialsAndEquipment_SubIT 1993.set");  // SemiMaterialsAndEquipment_SubIT","45301010"

            mainGICSSectorsDictionary.Add("45301020", new List<string>());  // Semiconductors_SubIT","45301020"
            mainGICSSectorsDictionaryCA.Add("45301020", new List<string>());  // Semiconductors_SubIT","45301020"
            mainGICSSectorsDictionaryAU.Add("45301020", new List<string>());  // Semiconductors_SubIT","45301020"

            mainGICSFileNamesDisctionaryUS.Add("45301020", "All US Semiconductors_SubIT 1993.set");  // Semiconductors_SubIT","45301020"
            mainGICSFileNamesDisctionaryCA.Add("45301020", "All CA Semiconductors_SubIT 1993.set");  // Semiconductors_SubIT","45301020"
            mainGICSFileNamesDisctionaryAU.Add("45301020", "All AU Semiconductors_SubIT 1993.set");  // Semiconductors_SubIT","45301020"

            // Four-digit keys sit beside the two-digit ones in the same map; nothing orders or
            // nests them, so each is simply one more test per symbol.
            mainGICSSectorsDictionary.Add("5010", new List<string>());  // Telecom_SubCommunication Services","50101010"
            mainGICSSectorsDictionaryCA.Add("5010", new List<string>());  // Telecom_SubCommunication Services","50101010"
            mainGICSSectorsDictionaryAU.Add("5010", new List<string>());  // Telecom_SubCommunication Services","50101010"

            mainGICSFileNamesDisctionaryUS.Add("5010", "All US Telecom_SubCommunication Services 1993.set");  // Telecom_SubCommunication Services","50101010"
            mainGICSFileNamesDisctionaryCA.Add("5010", "All CA Telecom_SubCommunication Services 1993.set");  // Telecom_SubCommunication Services","50101010"
            mainGICSFileNamesDisctionaryAU.Add("5010", "All AU Telecom_SubCommunication Services 1993.set");  // Telecom_SubCommunication Services","50101010"

            mainGICSSectorsDictionary.Add("5020", new List<string>());  // Media_SubCommunication Services","50201010"
            mainGICSSectorsDictionaryCA.Add("5020", new List<string>());  // Media_SubCommunication Services","50201010"
            mainGICSSectorsDictionaryAU.Add("5020", new List<string>());  // Media_SubCommunication Services","50201010"

            mainGICSFileNamesDisctionaryUS.Add("5020", "All US Media_SubCommunication Services 1993.set");  // Media_SubCommunication Services","50201010"
            mainGICSFileNamesDisctionaryCA.Add("5020", "All CA Media_SubCommunication Services 1993.set");  // Media_SubCommunication Services","50201010"
            mainGICSFileNamesDisctionaryAU.Add("5020", "All AU Media_SubCommunication Services 1993.set");  // Media_SubCommunication Services","50201010"


            // Rows for the asset-type CSV. It is filled once from assetType on the UI thread and
            // written before the task starts.
            List<string> assetListToWriteMasterList = new List<string>();

            // Shared by all three regional passes through AddToIndexStockSet and written once by
            // WriteIndexStockSets after the last pass, so the index sets end up combining US, CA
            // and AU symbols. No lock is taken around it in this method.
            var indexStockSets = GetConcurrentDictionaryIndexStocks();

            // US lists form a grid: three start years, each with all, NO_HC and
            // NO_HC_Energy_Mining variants. Each is a plain List<string> filled from parallel
            // iterations, which is why every Add below is wrapped in a lock on that same list
            // instance.
            var indexStockSets1950 = new List<string>();
            var indexStockSets1993 = new List<string>();
            var indexStockSets2007 = new List<string>();

            var indexStockSets1950_NO_HC = new List<string>();
            var indexStockSets1993_NO_HC = new List<string>();
            var indexStockSets2007_NO_HC = new List<string>();

            var indexStockSets1950_NO_HC_Energy_Mining = new List<string>();
            var indexStockSets1993_NO_HC_Energy_Mining = new List<string>();
            var indexStockSets2007_NO_HC_Energy_Mining = new List<string>();

            // IPO lists are filled through AllowToAddToIPOStockSet and come only in the all and
            // NO_HC variants; there is no Energy/Mining IPO list.
            var indexStockSets1950_IPO = new List<string>();
            var indexStockSets1993_IPO = new List<string>();
            var indexStockSets2007_IPO = new List<string>();

            var indexStockSets1950_NO_HC_IPO = new List<string>();
            var indexStockSets1993_NO_HC_IPO = new List<string>();
            var indexStockSets2007_NO_HC_IPO = new List<string>();

            // Penny lists are filled and written only when the license level is none of Free,
            // Beginner or Pro. At those three levels they stay empty and no penny file is written.
            var indexPennyStockSets1950 = new List<string>();
            var indexPennyStockSets1993 = new List<string>();
            var indexPennyStockSets2007 = new List<string>();

            var indexPennyStockSets1950_NO_HC = new List<string>();
            var indexPennyStockSets1993_NO_HC = new List<string>();
            var indexPennyStockSets2007_NO_HC = new List<string>();

            // CA and AU lists have no 1950 variants, because their passes test only the 1993 and
            // 2007 start dates.
            var indexStockSets1993_CA = new List<string>();
            var indexStockSets2007_CA = new List<string>();

            var indexStockSets1993_NO_HC_CA = new List<string>();
            var indexStockSets2007_NO_HC_CA = new List<string>();

            var indexStockSets1993_NO_HC_Energy_Mining_CA = new List<string>();
            var indexStockSets2007_NO_HC_Energy_Mining_CA = new List<string>();

            var indexStockSets1993_IPO_CA = new List<string>();
            var indexStockSets2007_IPO_CA = new List<string>();

            var indexStockSets1993_NO_HC_IPO_CA = new List<string>();
            var indexStockSets2007_NO_HC_IPO_CA = new List<string>();

            var indexPennyStockSets1993_CA = new List<string>();
            var indexPennyStockSets2007_CA = new List<string>();

            var indexPennyStockSets1993_NO_HC_CA = new List<string>();
            var indexPennyStockSets2007_NO_HC_CA = new List<string>();

            var indexStockSets1993_AU = new List<string>();
            var indexStockSets2007_AU = new List<string>();

            var indexStockSets1993_NO_HC_AU = new List<string>();
            var indexStockSets2007_NO_HC_AU = new List<string>();

            var indexStockSets1993_NO_HC_Energy_Mining_AU = new List<string>();
            var indexStockSets2007_NO_HC_Energy_Mining_AU = new List<string>();

            var indexStockSets1993_IPO_AU = new List<string>();
            var indexStockSets2007_IPO_AU = new List<string>();

            var indexStockSets1993_NO_HC_IPO_AU = new List<string>();
            var indexStockSets2007_NO_HC_IPO_AU = new List<string>();

            var indexPennyStockSets1993_AU = new List<string>();
            var indexPennyStockSets2007_AU = new List<string>();

            var indexPennyStockSets1993_NO_HC_AU = new List<string>();
            var indexPennyStockSets2007_NO_HC_AU = new List<string>();

            // Fetched synchronously before the task. The same list is passed to every
            // NorgateManager test below and also produces the asset-type CSV rows.
            List<AssetType> assetType = EllaRel.DataAccess.Api.GetAssetTypeList();

            var listOfSymbols = new Dictionary<int, string>(AllNonFuturesSymbols.ToDictionary(x => x.Key, x => x.Value));
            var listOfSymbols_CA = new Dictionary<int, string>(AllNonFuturesSymbols_CA.ToDictionary(x => x.Key, x => x.Value)); ;
            var listOfSymbols_AU = new Dictionary<int, string>(AllNonFuturesSymbols_AU.ToDictionary(x => x.Key, x => x.Value)); ;

            // These stay null until the task builds them after LoadAllWatchList returns. Nothing
            // reads them before that point.
            Dictionary<int, string> listOfSymbols_US_All_ETFs_ETNs = null;
            Dictionary<int, string> listOfSymbols_US_All_ETFs = null;
            Dictionary<int, string> listOfSymbols_US_All_ETNs = null;

            // DateTime.MinValue, the earliest value the type can hold, is the start passed to
            // GenerateICFiles and AddToIndexStockSet, so those two calls get no later lower bound.
            var StartDate = DateTime.MinValue;
            // The three dated starts are parsed from fixed literals and match the year in each
            // output file name. Every later test pairs one of them with the shared EndDate.
            var StartDate1950 = DateTime.Parse("1949-12-30");
            var StartDate1993 = DateTime.Parse("1992-12-31");
            var StartDate2007 = DateTime.Parse("2006-12-29");

            // Captured once, before the task, so every symbol in every region is tested against
            // the same end time however long the run takes.
            DateTime EndDate = DateTime.Now;

            // Both paths have file names appended later by plain string concatenation, so the
            // folder names passed here include their own trailing backslash.
            var directoryIndexMembership = getCurrentPath("\\index membership\\");
            var directory = getCurrentPath("\\Stock Sets\\");

            //
            // Asset types
            //
            foreach (var asset in assetType)
            {
                // One CSV row per asset type: Id and Group as they are, and Name inside double
                // quotes so a comma in a name stays in one field. For example, Id 3, Group Equity
                // and Name Common Stock give 3,Equity,"Common Stock".
                var record = asset.Id.ToString() + "," + asset.Group + ",\"" + asset.Name + "\"";
                assetListToWriteMasterList.Add(record);
            }

            // Written on the UI thread before the task starts. The third argument lists the same
            // three columns each row holds.
            NorgateManager.WriteStockSet(assetListToWriteMasterList, directory + "NDU_Asset_Types.csv", "ID,Group,Name");

            // Start of the elapsed-time measurement. Because SaveMasterAllSymbols runs
            // synchronously right after this, the reported time includes it as well as the whole
            // task.
            DateTime dt1 = DateTime.Now;

            // Runs on the UI thread and blocks the form until it returns, before any background
            // work begins.
            SaveMasterAllSymbols(directory);

            // The whole load, classify and write sequence runs on a pool thread so the form stays
            // responsive, and controls are touched only through InvokeControl. Buttons are
            // re-enabled and the running flag cleared at the end of this body, or by the
            // continuation that runs if the task throws.
            var t1 = new Task(() =>
            {
                // Counts processed symbols for the progress display. It is reset to 0 before each
                // regional pass, because the percentage divides by that region's count only.
                var counter = 0;
                // Guards counter, showMessage and miMessage, which every parallel iteration
                // updates. The symbol lists use their own locks, so progress reporting and list
                // updates do not wait on each other.
                var objectToLock = new object();

                // The MethodInvoker closures read showMessage when they run on the UI thread, not
                // when they are created, because a C# lambda captures the variable itself rather
                // than its current value.
                var showMessage = "Loading symbols for processing...";
                var miMessage = new MethodInvoker(() => { progressLabel.Text = showMessage; });

                InvokeControl(progressLabel, miMessage);

                // Order matters: the dictionary copies below read NorgateManager.AllNonFutures_US,
                // _CA, _AU, AllETFs_US and AllETNs_US only after these five calls return.
                NorgateManager.LoadAllUSEquities();
                NorgateManager.LoadAllCAEquities();
                NorgateManager.LoadAllAUEquities();

                NorgateManager.LoadAllWatchList(NorgateManager.AllETFs_US, "USA_ETFs_List");
                NorgateManager.LoadAllWatchList(NorgateManager.AllETNs_US, "USA_ETNs_List");

                // Each region gets a new Dictionary built from a ToDictionary copy, so the
                // parallel passes enumerate collections that no other code holds. ToDictionary
                // throws if its source yields a repeated key.
                listOfSymbols = new Dictionary<int, string>(NorgateManager.AllNonFutures_US.ToDictionary(x => x.Key, x => x.Value));
                listOfSymbols_CA = new Dictionary<int, string>(NorgateManager.AllNonFutures_CA.ToDictionary(x => x.Key, x => x.Value));
                listOfSymbols_AU = new Dictionary<int, string>(NorgateManager.AllNonFutures_AU.ToDictionary(x => x.Key, x => x.Value));

                // The combined map starts as a copy of the ETFs, and the loop below adds the ETNs
                // to it. The ETF-only map is a second, separate copy of the same source, so adding
                // ETNs to the combined map leaves it unchanged.
                listOfSymbols_US_All_ETFs_ETNs = new Dictionary<int, string>(NorgateManager.AllETFs_US.ToDictionary(x => x.Key, x => x.Value));
                listOfSymbols_US_All_ETFs = new Dictionary<int, string>(NorgateManager.AllETFs_US.ToDictionary(x => x.Key, x => x.Value));

                foreach (var item in NorgateManager.AllETNs_US)
                {
                    // Dictionary.Add throws ArgumentException if an ETN key equals an ETF key.
                    // Nothing here catches it, so such a collision would fault the task before any
                    // symbol is processed.
                    listOfSymbols_US_All_ETFs_ETNs.Add(item.Key, item.Value);
                }

                // ETN-only copy. It feeds only the ETN set file.
                listOfSymbols_US_All_ETNs = new Dictionary<int, string>(NorgateManager.AllETNs_US.ToDictionary(x => x.Key, x => x.Value));

                // Reset before the US pass, matching the reset before each later pass.
                counter = 0;

                // US pass. Parallel.ForEach returns only after every iteration has finished, which
                // lets the write phase read the lists without locks. Each iteration reports
                // progress, generates IC files, then tests the symbol for the index, stock, penny,
                // sector and IPO lists.
                Parallel.ForEach(listOfSymbols.Keys, key =>
                {
                    // Progress is updated inside the shared lock so that reads and increments of
                    // counter do not race. The displayed numbers follow the order in which
                    // iterations enter the lock, not the order of the keys.
                    lock (objectToLock)
                    {
                        // Percentage done for this region, computed from counter+1 before the
                        // increment. With 2000 symbols, the first iteration to enter gives
                        // 100*1/2000 = 0.05, which the cast truncates to 0; the 1000th gives 50
                        // and the last gives 100.
                        var percent = (int)((100.0f * (counter + 1)) / listOfSymbols.Keys.Count);

                        // Uses the same counter+1 value as the percentage, so the label reads 1 of
                        // N for the first iteration to enter and N of N for the last.
                        showMessage = "Step 1 (All US equities) of 3: " + (counter + 1) + " of " + listOfSymbols.Keys.Count + " symbols processed...";

                        miMessage = new MethodInvoker(() => { progressLabel.Text = showMessage; });
                        // percent is a local declared inside this block, so each op closure keeps
                        // its own value, unlike showMessage, which all closures share.
                        var op = new MethodInvoker(() => { progressFileLoad.Value = percent; });

                        // Both UI updates are issued while objectToLock is held, so other
                        // iterations wait at the lock until these calls return.
                        InvokeControl(progressLabel, miMessage);
                        InvokeControl(progressFileLoad, op);

                        // Incremented last, so the next iteration to enter computes its message
                        // and percentage from the new value.
                        counter += 1;
                    }

                    // Keys come from the same dictionary being indexed, so the lookup finds every
                    // key it is given.
                    var symbol = listOfSymbols[key];
                    // Called outside any try. An exception here is not caught in this iteration,
                    // so Parallel.ForEach would collect it into an AggregateException and the task
                    // would fault.
                    var assetInfoEx = NorgateManager.GetAssetInfoEx(symbol);

                    try
                    {
                        // Runs for every symbol, including those on the do-not-process list, with
                        // the MinValue start date. Any exception is caught and discarded, so a
                        // failure only skips this symbol's IC files and the iteration goes on to
                        // classification.
                        NorgateManager.GenerateICFiles(symbol, assetInfoEx, assetType, StartDate, EndDate, directoryIndexMembership);
                    }
                    catch (Exception e1)
                    {
                    }


                    // Generate All from Index Stocksets
                    if (!dontProcessSymbolsList.Contains(symbol))
                    {
                        try
                        {
                            // Adds the symbol to the shared index collection over the full date
                            // range, passing true as the last argument. An exception is discarded
                            // here, so the stock and IPO tests below still run for this symbol.
                            NorgateManager.AddToIndexStockSet(symbol, assetInfoEx, assetType, StartDate, EndDate, indexStockSets, true);
                        }
                        catch (Exception e2)
                        {
                        }
                    }


                    // The stock, penny and sector tests share one try. The first exception skips
                    // every remaining test in this block for this symbol, while lists it has
                    // already joined keep it.
                    if (!dontProcessSymbolsList.Contains(symbol))
                    {
                        #region create 1993 1950 2007 Stock and Penny Sets

                        try
                        {
                            // 1950 set: AllowToAddToStockSet gets 1000 as its last argument here,
                            // while the 1993 and 2007 tests pass 100000. Once it passes, three
                            // separate sector tests decide which variant lists get the symbol, and
                            // a symbol can land in all three.
                            if (NorgateManager.AllowToAddToStockSet(symbol, assetInfoEx, assetType, StartDate1950, EndDate, 1000))
                            {
                                if (NorgateManager.IsAllowedStockBySector(assetInfoEx))
                                {
                                    // Locking on the list itself gives each list its own lock, so
                                    // iterations adding to different lists never block each other.
                                    // This works only because none of these list instances is
                                    // replaced during the run.
                                    lock (indexStockSets1950)
                                    {
                                        indexStockSets1950.Add(symbol);
                                    }
                                }

                                if (NorgateManager.IsAllowedStockBySector(assetInfoEx, true, false))
                                {
                                    lock (indexStockSets1950_NO_HC)
                                    {
                                        indexStockSets1950_NO_HC.Add(symbol);
                                    }
                                }

                                // The three-true call picks the NO_HC_Energy_Mining lists. Each
                                // flag combination is a separate call, so IsAllowedStockBySector
                                // runs up to three times per start date for one symbol.
                                if (NorgateManager.IsAllowedStockBySector(assetInfoEx, true, true, true))
                                {
                                    lock (indexStockSets1950_NO_HC_Energy_Mining)
                                    {
                                        indexStockSets1950_NO_HC_Energy_Mining.Add(symbol);
                                    }
                                }
                            }

                            // 1993 set: the same pattern with StartDate1993 and 100000. The
                            // start-date tests are independent, not nested, so a symbol that
                            // passed for 1950 is still tested again for 1993 and 2007.
                            if (NorgateManager.AllowToAddToStockSet(symbol, assetInfoEx, assetType, StartDate1993, EndDate, 100000))
                            {
                                if (NorgateManager.IsAllowedStockBySector(assetInfoEx))
                                {
                                    lock (indexStockSets1993)
                                    {
                                        indexStockSets1993.Add(symbol);
                                    }
                                }

                                // Passing true alone selects the NO_HC variant; the sector map
                                // tests further down pass false for the first three flags instead.
                                if (NorgateManager.IsAllowedStockBySector(assetInfoEx, true))
                                {
                                    lock (indexStockSets1993_NO_HC)
                                    {
                                        indexStockSets1993_NO_HC.Add(symbol);
                                    }
                                }

                                if (NorgateManager.IsAllowedStockBySector(assetInfoEx, true, true, true))
                                {
                                    lock (indexStockSets1993_NO_HC_Energy_Mining)
                                    {
                                        indexStockSets1993_NO_HC_Energy_Mining.Add(symbol);
                                    }
                                }
                            }

                            // 2007 set: the same three variants tested against StartDate2007.
                            if (NorgateManager.AllowToAddToStockSet(symbol, assetInfoEx, assetType, StartDate2007, EndDate, 100000))
                            {
                                if (NorgateManager.IsAllowedStockBySector(assetInfoEx))
                                {
                                    lock (indexStockSets2007)
                                    {
                                        indexStockSets2007.Add(symbol);
                                    }
                                }

                                if (NorgateManager.IsAllowedStockBySector(assetInfoEx, true))
                                {
                                    lock (indexStockSets2007_NO_HC)
                                    {
                                        indexStockSets2007_NO_HC.Add(symbol);
                                    }
                                }

                                if (NorgateManager.IsAllowedStockBySector(assetInfoEx, true, true, true))
                                {
                                    lock (indexStockSets2007_NO_HC_Energy_Mining)
                                    {
                                        indexStockSets2007_NO_HC_Energy_Mining.Add(symbol);
                                    }
                                }
                            }

                            // Check for Free or Beginner or pro license only
                            if (screenManager.LicenseManagerQX.CurrentLincenseLevel != LicenseTypes.Free && screenManager.LicenseManagerQX.CurrentLincenseLevel != LicenseTypes.Beginner && screenManager.LicenseManagerQX.CurrentLincenseLevel != LicenseTypes.Pro)
                            {
                                // Penny tests use AllowToAddToPennyStockSet with no numeric
                                // argument and keep only the all and NO_HC variants. The license
                                // level is read again for each symbol rather than once per run.
                                if (NorgateManager.AllowToAddToPennyStockSet(symbol, assetInfoEx, assetType, StartDate1950, EndDate))
                                {
                                    if (NorgateManager.IsAllowedStockBySector(assetInfoEx))
                                    {
                                        lock (indexPennyStockSets1950)
                                        {
                                            indexPennyStockSets1950.Add(symbol);
                                        }
                                    }

                                    if (NorgateManager.IsAllowedStockBySector(assetInfoEx, true))
                                    {
                                        lock (indexPennyStockSets1950_NO_HC)
                                        {
                                            indexPennyStockSets1950_NO_HC.Add(symbol);
                                        }
                                    }
                                }

                                // The 1993 penny test repeats the 1950 one with StartDate1993,
                                // again independently of the earlier result.
                                if (NorgateManager.AllowToAddToPennyStockSet(symbol, assetInfoEx, assetType, StartDate1993, EndDate))
                                {
                                    if (NorgateManager.IsAllowedStockBySector(assetInfoEx))
                                    {
                                        lock (indexPennyStockSets1993)
                                        {
                                            indexPennyStockSets1993.Add(symbol);
                                        }
                                    }

                                    if (NorgateManager.IsAllowedStockBySector(assetInfoEx, true))
                                    {
                                        lock (indexPennyStockSets1993_NO_HC)
                                        {
                                            indexPennyStockSets1993_NO_HC.Add(symbol);
                                        }
                                    }
                                }

                                // The 2007 penny test is the last dated penny check; the three
                                // penny start dates each fill their own pair of lists.
                                if (NorgateManager.AllowToAddToPennyStockSet(symbol, assetInfoEx, assetType, StartDate2007, EndDate))
                                {
                                    if (NorgateManager.IsAllowedStockBySector(assetInfoEx))
                                    {
                                        lock (indexPennyStockSets2007)
                                        {
                                            indexPennyStockSets2007.Add(symbol);
                                        }
                                    }

                                    if (NorgateManager.IsAllowedStockBySector(assetInfoEx, true))
                                    {
                                        lock (indexPennyStockSets2007_NO_HC)
                                        {
                                            indexPennyStockSets2007_NO_HC.Add(symbol);
                                        }
                                    }
                                }
                            }


                            // US sector lists: the stock-set test runs once per symbol with
                            // StartDate1993 and 1000, then every sector key is tested on its own.
                            // Each key whose test passes gets the symbol, so one symbol may go
                            // into a main-sector list and a narrower group list at once.
                            if (NorgateManager.AllowToAddToStockSet(symbol, assetInfoEx, assetType, StartDate1993, EndDate, 1000))
                            {
                                // The sector dictionary is only read during the passes, which
                                // Dictionary supports from several threads at once; only its value
                                // lists change, each under its own lock.
                                foreach (var sectorKey in mainGICSSectorsDictionary.Keys)
                                {
                                    if (NorgateManager.IsAllowedStockBySector(assetInfoEx, false, false, false, sectorKey))
                                    {
                                        // Indexing the dictionary again here returns the same list
                                        // instance as the Add below, so the lock and the Add refer
                                        // to one object.
                                        lock (mainGICSSectorsDictionary[sectorKey])
                                        {
                                            mainGICSSectorsDictionary[sectorKey].Add(symbol);
                                        }
                                    }
                                }
                            }

                        }
                        catch (Exception e3)
                        {
                        }
                        #endregion create 1993 1950 2007 Stock and Penny Sets
                    }

                    // Generate US Stocks and Penny Stocks Sets

                    if (!dontProcessSymbolsList.Contains(symbol))
                    {
                        #region add to IPO 1950 1993 2007 Stock and Penny Sets
                        // The IPO tests have their own try, so an exception in the stock and
                        // sector block above does not stop IPO classification for this symbol.
                        try
                        {
                            // 1950 IPO
                            if (NorgateManager.AllowToAddToIPOStockSet(symbol, assetInfoEx, assetType, StartDate1950, EndDate))
                            {
                                // Each IPO start date keeps only the all and NO_HC variants,
                                // tested with the same sector calls as the stock sets.
                                if (NorgateManager.IsAllowedStockBySector(assetInfoEx))
                                {
                                    lock (indexStockSets1950_IPO)
                                    {
                                        indexStockSets1950_IPO.Add(symbol);
                                    }
                                }

                                if (NorgateManager.IsAllowedStockBySector(assetInfoEx, true))
                                {
                                    lock (indexStockSets1950_NO_HC_IPO)
                                    {
                                        indexStockSets1950_NO_HC_IPO.Add(symbol);
                                    }
                                }
                            }

                            // 1993 IPO
                            if (NorgateManager.AllowToAddToIPOStockSet(symbol, assetInfoEx, assetType, StartDate1993, EndDate))
                            {
                                // 1993 IPO test, independent of the 1950 result.
                                if (NorgateManager.IsAllowedStockBySector(assetInfoEx))
                                {
                                    lock (indexStockSets1993_IPO)
                                    {
                                        indexStockSets1993_IPO.Add(symbol);
                                    }
                                }

                                if (NorgateManager.IsAllowedStockBySector(assetInfoEx, true))
                                {
                                    lock (indexStockSets1993_NO_HC_IPO)
                                    {
                                        indexStockSets1993_NO_HC_IPO.Add(symbol);
                                    }
                                }
                            }

                            // 2007 IPO
                            if (NorgateManager.AllowToAddToIPOStockSet(symbol, assetInfoEx, assetType, StartDate2007, EndDate))
                            {
                                // 2007 IPO test, the last test of the US pass for this symbol.
                                if (NorgateManager.IsAllowedStockBySector(assetInfoEx))
                                {
                                    lock (indexStockSets2007_IPO)
                                    {
                                        indexStockSets2007_IPO.Add(symbol);
                                    }
                                }

                                if (NorgateManager.IsAllowedStockBySector(assetInfoEx, true))
                                {
                                    lock (indexStockSets2007_NO_HC_IPO)
                                    {
                                        indexStockSets2007_NO_HC_IPO.Add(symbol);
                                    }
                                }
                            }
                        }
                        catch (Exception e4)
                        {
                        }
                        #endregion add to IPO 1950 1993 2007 Stock and Penny Sets
                    }
                });

                // Reset so the CA progress starts again at 1 of N.
                counter = 0;

                // An empty CA map skips the whole pass, including its progress updates. The
                // matching count checks in the write phase then skip every CA file.
                if (listOfSymbols_CA.Count > 0)
                {
                    // CA pass: the same structure as the US pass, sharing the index collection,
                    // objectToLock and counter, but with only the 1993 and 2007 start dates and
                    // separate CA lists.
                    Parallel.ForEach(listOfSymbols_CA.Keys, key =>
                    {
                        lock (objectToLock)
                        {
                            // The divisor is the CA count, so the bar runs from 0 back up to 100
                            // for this region.
                            var percent = (int)((100.0f * (counter + 1)) / listOfSymbols_CA.Keys.Count);

                            showMessage = "Step 2 (All CA equities) of 3: " + (counter + 1) + " of " + listOfSymbols_CA.Keys.Count + " symbols processed...";

                            miMessage = new MethodInvoker(() => { progressLabel.Text = showMessage; });
                            var op = new MethodInvoker(() => { progressFileLoad.Value = percent; });

                            InvokeControl(progressLabel, miMessage);
                            InvokeControl(progressFileLoad, op);

                            counter += 1;
                        }

                        var symbol = listOfSymbols_CA[key];
                        // Like the US pass, this lookup sits outside any try, so an exception here
                        // faults the task.
                        var assetInfoEx = NorgateManager.GetAssetInfoEx(symbol);

                        try
                        {
                            // CA IC files go to the same index-membership folder as the US ones,
                            // with the same MinValue start.
                            NorgateManager.GenerateICFiles(symbol, assetInfoEx, assetType, StartDate, EndDate, directoryIndexMembership);
                        }
                        catch (Exception e1)
                        {
                        }


                        // Generate All from Index Stocksets
                        if (!dontProcessSymbolsList.Contains(symbol))
                        {
                            try
                            {
                                // The same shared index collection as in the US pass, so CA
                                // symbols join the same index sets.
                                NorgateManager.AddToIndexStockSet(symbol, assetInfoEx, assetType, StartDate, EndDate, indexStockSets, true);
                            }
                            catch (Exception e2)
                            {
                            }
                        }


                        if (!dontProcessSymbolsList.Contains(symbol))
                        {
                            #region create 1993 1950 2007 Stock and Penny Sets

                            try
                            {
                                // CA stock sets use 100000 for both start dates; there is no 1950
                                // CA set.
                                if (NorgateManager.AllowToAddToStockSet(symbol, assetInfoEx, assetType, StartDate1993, EndDate, 100000))
                                {
                                    if (NorgateManager.IsAllowedStockBySector(assetInfoEx))
                                    {
                                        lock (indexStockSets1993_CA)
                                        {
                                            indexStockSets1993_CA.Add(symbol);
                                        }
                                    }

                                    if (NorgateManager.IsAllowedStockBySector(assetInfoEx, true))
                                    {
                                        lock (indexStockSets1993_NO_HC_CA)
                                        {
                                            indexStockSets1993_NO_HC_CA.Add(symbol);
                                        }
                                    }

                                    // Same three-flag call as in the US pass, filling the CA
                                    // NO_HC_Energy_Mining lists.
                                    if (NorgateManager.IsAllowedStockBySector(assetInfoEx, true, true, true))
                                    {
                                        lock (indexStockSets1993_NO_HC_Energy_Mining_CA)
                                        {
                                            indexStockSets1993_NO_HC_Energy_Mining_CA.Add(symbol);
                                        }
                                    }
                                }

                                if (NorgateManager.AllowToAddToStockSet(symbol, assetInfoEx, assetType, StartDate2007, EndDate, 100000))
                                {
                                    if (NorgateManager.IsAllowedStockBySector(assetInfoEx))
                                    {
                                        lock (indexStockSets2007_CA)
                                        {
                                            indexStockSets2007_CA.Add(symbol);
                                        }
                                    }

                                    if (NorgateManager.IsAllowedStockBySector(assetInfoEx, true))
                                    {
                                        lock (indexStockSets2007_NO_HC_CA)
                                        {
                                            indexStockSets2007_NO_HC_CA.Add(symbol);
                                        }
                                    }

                                    if (NorgateManager.IsAllowedStockBySector(assetInfoEx, true, true, true))
                                    {
                                        lock (indexStockSets2007_NO_HC_Energy_Mining_CA)
                                        {
                                            indexStockSets2007_NO_HC_Energy_Mining_CA.Add(symbol);
                                        }
                                    }
                                }

                                // Check for Free or Beginner or pro license only
                                if (screenManager.LicenseManagerQX.CurrentLincenseLevel != LicenseTypes.Free && screenManager.LicenseManagerQX.CurrentLincenseLevel != LicenseTypes.Beginner && screenManager.LicenseManagerQX.CurrentLincenseLevel != LicenseTypes.Pro)
                                {

                                    // CA penny tests sit behind the same license test as the US
                                    // ones and cover only the 1993 and 2007 start dates.
                                    if (NorgateManager.AllowToAddToPennyStockSet(symbol, assetInfoEx, assetType, StartDate1993, EndDate))
                                    {
                                        if (NorgateManager.IsAllowedStockBySector(assetInfoEx))
                                        {
                                            lock (indexPennyStockSets1993_CA)
                                            {
                                                indexPennyStockSets1993_CA.Add(symbol);
                                            }
                                        }

                                        if (NorgateManager.IsAllowedStockBySector(assetInfoEx, true))
                                        {
                                            lock (indexPennyStockSets1993_NO_HC_CA)
                                            {
                                                indexPennyStockSets1993_NO_HC_CA.Add(symbol);
                                            }
                                        }
                                    }

                                    if (NorgateManager.AllowToAddToPennyStockSet(symbol, assetInfoEx, assetType, StartDate2007, EndDate))
                                    {
                                        if (NorgateManager.IsAllowedStockBySector(assetInfoEx))
                                        {
                                            lock (indexPennyStockSets2007_CA)
                                            {
                                                indexPennyStockSets2007_CA.Add(symbol);
                                            }
                                        }

                                        if (NorgateManager.IsAllowedStockBySector(assetInfoEx, true))
                                        {
                                            lock (indexPennyStockSets2007_NO_HC_CA)
                                            {
                                                indexPennyStockSets2007_NO_HC_CA.Add(symbol);
                                            }
                                        }
                                    }
                                }


                                // Unlike the US pass, the stock-set test runs inside the key loop,
                                // with 100000 rather than 1000, so it is evaluated once per sector
                                // key. The && short-circuits, so the sector test runs only when
                                // that test passes.
                                foreach (var sectorKey in mainGICSSectorsDictionaryCA.Keys)
                                {
                                    if (NorgateManager.AllowToAddToStockSet(symbol, assetInfoEx, assetType, StartDate1993, EndDate, 100000) && NorgateManager.IsAllowedStockBySector(assetInfoEx, false, false, false, sectorKey))
                                    {
                                        lock (mainGICSSectorsDictionaryCA[sectorKey])
                                        {
                                            mainGICSSectorsDictionaryCA[sectorKey].Add(symbol);
                                        }
                                    }
                                }

                            }
                            catch (Exception e3)
                            {
                            }
                            #endregion create 1993 1950 2007 Stock and Penny Sets
                        }

                        if (!dontProcessSymbolsList.Contains(symbol))
                        {
                            #region add to IPO 1950 1993 2007 Stock and Penny Sets
                            // A separate try, as in the US pass. Only the 1993 and 2007 IPO lists
                            // exist for CA.
                            try
                            {
                                // 1993 IPO
                                if (NorgateManager.AllowToAddToIPOStockSet(symbol, assetInfoEx, assetType, StartDate1993, EndDate))
                                {
                                    if (NorgateManager.IsAllowedStockBySector(assetInfoEx))
                                    {
                                        lock (indexStockSets1993_IPO_CA)
                                        {
                                            indexStockSets1993_IPO_CA.Add(symbol);
                                        }
                                    }

                                    if (NorgateManager.IsAllowedStockBySector(assetInfoEx, true))
                                    {
                                        lock (indexStockSets1993_NO_HC_IPO_CA)
                                        {
                                            indexStockSets1993_NO_HC_IPO_CA.Add(symbol);
                                        }
                                    }
                                }

                                // 2007 IPO
                                if (NorgateManager.AllowToAddToIPOStockSet(symbol, assetInfoEx, assetType, StartDate2007, EndDate))
                                {
                                    if (NorgateManager.IsAllowedStockBySector(assetInfoEx))
                                    {
                                        lock (indexStockSets2007_IPO_CA)
                                        {
                                            indexStockSets2007_IPO_CA.Add(symbol);
                                        }
                                    }

                                    if (NorgateManager.IsAllowedStockBySector(assetInfoEx, true))
                                    {
                                        lock (indexStockSets2007_NO_HC_IPO_CA)
                                        {
                                            indexStockSets2007_NO_HC_IPO_CA.Add(symbol);
                                        }
                                    }
                                }
                            }
                            catch (Exception e4)
                            {
                            }
                            #endregion add to IPO 1950 1993 2007 Stock and Penny Sets
                        }
                    });
                }

                // Reset so the AU progress starts again at 1 of N.
                counter = 0;

                if (listOfSymbols_AU.Count > 0)
                {
                    // AU pass: the same structure as the CA pass, writing to the AU lists and the
                    // AU sector map and sharing the index collection, the lock and the counter.
                    Parallel.ForEach(listOfSymbols_AU.Keys, key =>
                    {
                        lock (objectToLock)
                        {
                            var percent = (int)((100.0f * (counter + 1)) / listOfSymbols_AU.Keys.Count);

                            showMessage = "Step 3 (All AU equities) of 3: " + (counter + 1) + " of " + listOfSymbols_AU.Keys.Count + " symbols processed...";

                            miMessage = new MethodInvoker(() => { progressLabel.Text = showMessage; });
                            var op = new MethodInvoker(() => { progressFileLoad.Value = percent; });

                            InvokeControl(progressLabel, miMessage);
                            InvokeControl(progressFileLoad, op);

                            counter += 1;
                        }

                        var symbol = listOfSymbols_AU[key];
                        var assetInfoEx = NorgateManager.GetAssetInfoEx(symbol);

                        try
                        {
                            // AU IC files use the same folder and start date as the other two
                            // regions.
                            NorgateManager.GenerateICFiles(symbol, assetInfoEx, assetType, StartDate, EndDate, directoryIndexMembership);
                        }
                        catch (Exception e1)
                        {
                        }


                        // Generate All from Index Stocksets
                        if (!dontProcessSymbolsList.Contains(symbol))
                        {
                            try
                            {
                                // AU symbols join the same shared index collection, which is
                                // written only after this pass ends.
                                NorgateManager.AddToIndexStockSet(symbol, assetInfoEx, assetType, StartDate, EndDate, indexStockSets, true);
                            }
                            catch (Exception e2)
                            {
                            }
                        }


                        if (!dontProcessSymbolsList.Contains(symbol))
                        {
                            #region create 1993 1950 2007 Stock and Penny Sets

                            try
                            {
                                // AU stock sets use 100000 for both start dates, as CA does.
                                if (NorgateManager.AllowToAddToStockSet(symbol, assetInfoEx, assetType, StartDate1993, EndDate, 100000))
                                {
                                    if (NorgateManager.IsAllowedStockBySector(assetInfoEx))
                                    {
                                        lock (indexStockSets1993_AU)
                                        {
                                            indexStockSets1993_AU.Add(symbol);
                                        }
                                    }

                                    if (NorgateManager.IsAllowedStockBySector(assetInfoEx, true))
                                    {
                                        lock (indexStockSets1993_NO_HC_AU)
                                        {
                                            indexStockSets1993_NO_HC_AU.Add(symbol);
                                        }
                                    }

                                    if (NorgateManager.IsAllowedStockBySector(assetInfoEx, true, true, true))
                                    {
                                        lock (indexStockSets1993_NO_HC_Energy_Mining_AU)
                                        {
                                            indexStockSets1993_NO_HC_Energy_Mining_AU.Add(symbol);
                                        }
                                    }
                                }

                                if (NorgateManager.AllowToAddToStockSet(symbol, assetInfoEx, assetType, StartDate2007, EndDate, 100000))
                                {
                                    if (NorgateManager.IsAllowedStockBySector(assetInfoEx))
                                    {
                                        lock (indexStockSets2007_AU)
                                        {
                                            indexStockSets2007_AU.Add(symbol);
                                        }
                                    }

                                    if (NorgateManager.IsAllowedStockBySector(assetInfoEx, true))
                                    {
                                        lock (indexStockSets2007_NO_HC_AU)
                                        {
                                            indexStockSets2007_NO_HC_AU.Add(symbol);
                                        }
                                    }

                                    if (NorgateManager.IsAllowedStockBySector(assetInfoEx, true, true, true))
                                    {
                                        lock (indexStockSets2007_NO_HC_Energy_Mining_AU)
                                        {
                                            indexStockSets2007_NO_HC_Energy_Mining_AU.Add(symbol);
                                        }
                                    }
                                }

                                // Check for Free or Beginner or pro license only
                                if (screenManager.LicenseManagerQX.CurrentLincenseLevel != LicenseTypes.Free && screenManager.LicenseManagerQX.CurrentLincenseLevel != LicenseTypes.Beginner && screenManager.LicenseManagerQX.CurrentLincenseLevel != LicenseTypes.Pro)
                                {

                                    // AU penny lists are filled under the same license test as the
                                    // other regions.
                                    if (NorgateManager.AllowToAddToPennyStockSet(symbol, assetInfoEx, assetType, StartDate1993, EndDate))
                                    {
                                        if (NorgateManager.IsAllowedStockBySector(assetInfoEx))
                                        {
                                            lock (indexPennyStockSets1993_AU)
                                            {
                                                indexPennyStockSets1993_AU.Add(symbol);
                                            }
                                        }

                                        if (NorgateManager.IsAllowedStockBySector(assetInfoEx, true))
                                        {
                                            lock (indexPennyStockSets1993_NO_HC_AU)
                                            {
                                                indexPennyStockSets1993_NO_HC_AU.Add(symbol);
                                            }
                                        }
                                    }

                                    if (NorgateManager.AllowToAddToPennyStockSet(symbol, assetInfoEx, assetType, StartDate2007, EndDate))
                                    {
                                        if (NorgateManager.IsAllowedStockBySector(assetInfoEx))
                                        {
                                            lock (indexPennyStockSets2007_AU)
                                            {
                                                indexPennyStockSets2007_AU.Add(symbol);
                                            }
                                        }

                                        if (NorgateManager.IsAllowedStockBySector(assetInfoEx, true))
                                        {
                                            lock (indexPennyStockSets2007_NO_HC_AU)
                                            {
                                                indexPennyStockSets2007_NO_HC_AU.Add(symbol);
                                            }
                                        }
                                    }
                                }


                                // As in the CA pass, the stock-set test is repeated for each
                                // sector key before the sector test.
                                foreach (var sectorKey in mainGICSSectorsDictionaryAU.Keys)
                                {
                                    if (NorgateManager.AllowToAddToStockSet(symbol, assetInfoEx, assetType, StartDate1993, EndDate, 100000) && NorgateManager.IsAllowedStockBySector(assetInfoEx, false, false, false, sectorKey))
                                    {
                                        lock (mainGICSSectorsDictionaryAU[sectorKey])
                                        {
                                            mainGICSSectorsDictionaryAU[sectorKey].Add(symbol);
                                        }
                                    }
                                }

                            }
                            catch (Exception e3)
                            {
                            }
                            #endregion create 1993 1950 2007 Stock and Penny Sets
                        }

                        if (!dontProcessSymbolsList.Contains(symbol))
                        {
                            #region add to IPO 1950 1993 2007 Stock and Penny Sets
                            // A separate try for the AU IPO tests, covering only 1993 and 2007.
                            try
                            {
                                // 1993 IPO
                                if (NorgateManager.AllowToAddToIPOStockSet(symbol, assetInfoEx, assetType, StartDate1993, EndDate))
                                {
                                    if (NorgateManager.IsAllowedStockBySector(assetInfoEx))
                                    {
                                        lock (indexStockSets1993_IPO_AU)
                                        {
                                            indexStockSets1993_IPO_AU.Add(symbol);
                                        }
                                    }

                                    if (NorgateManager.IsAllowedStockBySector(assetInfoEx, true))
                                    {
                                        lock (indexStockSets1993_NO_HC_IPO_AU)
                                        {
                                            indexStockSets1993_NO_HC_IPO_AU.Add(symbol);
                                        }
                                    }
                                }

                                // 2007 IPO
                                if (NorgateManager.AllowToAddToIPOStockSet(symbol, assetInfoEx, assetType, StartDate2007, EndDate))
                                {
                                    if (NorgateManager.IsAllowedStockBySector(assetInfoEx))
                                    {
                                        lock (indexStockSets2007_IPO_AU)
                                        {
                                            indexStockSets2007_IPO_AU.Add(symbol);
                                        }
                                    }

                                    if (NorgateManager.IsAllowedStockBySector(assetInfoEx, true))
                                    {
                                        lock (indexStockSets2007_NO_HC_IPO_AU)
                                        {
                                            indexStockSets2007_NO_HC_IPO_AU.Add(symbol);
                                        }
                                    }
                                }
                            }
                            catch (Exception e4)
                            {
                            }
                            #endregion add to IPO 1950 1993 2007 Stock and Penny Sets
                        }



                    });
                }


                // Index Sets
                //
                WriteIndexStockSets(indexStockSets, directory);

                // ETFs sets

                var usETFs_ETNsList = listOfSymbols_US_All_ETFs.Values.ToList();

                // Runs after all three parallel passes have returned, so no thread still adds to
                // any list. The list above comes from ToList, so removing from it leaves the ETF
                // map unchanged. List.Remove drops the first matching entry and ignores absent
                // symbols, so the do-not-process list may name symbols from any region.
                foreach (var s in dontProcessSymbolsList)
                {
                    usETFs_ETNsList.Remove(s);
                }

                // Written from the ETF-only map after the removals.
                NorgateManager.WriteStockSet(usETFs_ETNsList, directory + "All US ETFs 1993.set");

                // ETN-only list, filtered the same way before writing.
                var usETNsList = listOfSymbols_US_All_ETNs.Values.ToList();

                foreach (var s in dontProcessSymbolsList)
                {
                    usETNsList.Remove(s);
                }

                NorgateManager.WriteStockSet(usETNsList, directory + "All US ETNs 1993.set");


                // Built from the combined map, so it holds ETFs and ETNs together and is filtered
                // the same way as the other two.
                var usETFs_ETNsList1 = listOfSymbols_US_All_ETFs_ETNs.Values.ToList();

                foreach (var s in dontProcessSymbolsList)
                {
                    usETFs_ETNsList1.Remove(s);
                }

                NorgateManager.WriteStockSet(usETFs_ETNsList1, directory + "All US ETFs_and_ETNs 1993.set");

                // Write US equities sets
                //
                NorgateManager.WriteStockSet(indexStockSets1950, directory + "All US stocks 1950.set");
                // US stock sets are written with no count check, so WriteStockSet is called for
                // each of these even when a list is empty.
                NorgateManager.WriteStockSet(indexStockSets1993, directory + "All US stocks 1993.set");
                NorgateManager.WriteStockSet(indexStockSets2007, directory + "All US stocks 2007.set");

                NorgateManager.WriteStockSet(indexStockSets1950_NO_HC, directory + "All US stocks 1950_NO_BIO.set");
                NorgateManager.WriteStockSet(indexStockSets1993_NO_HC, directory + "All US stocks 1993_NO_BIO.set");
                NorgateManager.WriteStockSet(indexStockSets2007_NO_HC, directory + "All US stocks 2007_NO_BIO.set");

                NorgateManager.WriteStockSet(indexStockSets1950_NO_HC_Energy_Mining, directory + "All US stocks 1950_NO_BIO_Energy_Materials.set");
                NorgateManager.WriteStockSet(indexStockSets1993_NO_HC_Energy_Mining, directory + "All US stocks 1993_NO_BIO_Energy_Materials.set");
                NorgateManager.WriteStockSet(indexStockSets2007_NO_HC_Energy_Mining, directory + "All US stocks 2007_NO_BIO_Energy_Materials.set");

                // Every US sector key gets a WriteStockSet call, including keys whose list stayed
                // empty.
                foreach (var item in mainGICSFileNamesDisctionaryUS.Keys)
                {
                    NorgateManager.WriteStockSet(mainGICSSectorsDictionary[item], directory + mainGICSFileNamesDisctionaryUS[item]);
                }

                // Uses the same count test as the CA pass, so a run with no CA symbols makes no CA
                // writes.
                if (listOfSymbols_CA.Keys.Count > 0)
                {
                    NorgateManager.WriteStockSet(indexStockSets1993_CA, directory + "All CA stocks 1993.set");
                    NorgateManager.WriteStockSet(indexStockSets2007_CA, directory + "All CA stocks 2007.set");

                    NorgateManager.WriteStockSet(indexStockSets1993_NO_HC_CA, directory + "All CA stocks 1993_NO_BIO.set");
                    NorgateManager.WriteStockSet(indexStockSets2007_NO_HC_CA, directory + "All CA stocks 2007_NO_BIO.set");

                    NorgateManager.WriteStockSet(indexStockSets1993_NO_HC_Energy_Mining_CA, directory + "All CA stocks 1993_NO_BIO_Energy_Materials.set");
                    NorgateManager.WriteStockSet(indexStockSets2007_NO_HC_Energy_Mining_CA, directory + "All CA stocks 2007_NO_BIO_Energy_Materials.set");

                    foreach (var item in mainGICSFileNamesDisctionaryCA.Keys)
                    {
                        NorgateManager.WriteStockSet(mainGICSSectorsDictionaryCA[item], directory + mainGICSFileNamesDisctionaryCA[item]);
                    }
                }

                // Uses the same count test as the AU pass.
                if (listOfSymbols_AU.Keys.Count > 0)
                {
                    NorgateManager.WriteStockSet(indexStockSets1993_AU, directory + "All AU stocks 1993.set");
                    NorgateManager.WriteStockSet(indexStockSets2007_AU, directory + "All AU stocks 2007.set");

                    NorgateManager.WriteStockSet(indexStockSets1993_NO_HC_AU, directory + "All AU stocks 1993_NO_BIO.set");
                    NorgateManager.WriteStockSet(indexStockSets2007_NO_HC_AU, directory + "All AU stocks 2007_NO_BIO.set");

                    NorgateManager.WriteStockSet(indexStockSets1993_NO_HC_Energy_Mining_AU, directory + "All AU stocks 1993_NO_BIO_Energy_Materials.set");
                    NorgateManager.WriteStockSet(indexStockSets2007_NO_HC_Energy_Mining_AU, directory + "All AU stocks 2007_NO_BIO_Energy_Materials.set");

                    foreach (var item in mainGICSFileNamesDisctionaryAU.Keys)
                    {
                        NorgateManager.WriteStockSet(mainGICSSectorsDictionaryAU[item], directory + mainGICSFileNamesDisctionaryAU[item]);
                    }
                }

                // Write US Penny equities sets
                //
                // Check for Free or Beginner or pro license only
                if (screenManager.LicenseManagerQX.CurrentLincenseLevel != LicenseTypes.Free && screenManager.LicenseManagerQX.CurrentLincenseLevel != LicenseTypes.Beginner && screenManager.LicenseManagerQX.CurrentLincenseLevel != LicenseTypes.Pro)
                {
                    // Same license test as during classification. At Free, Beginner or Pro levels
                    // these lists stay empty and none of these penny files is written.
                    NorgateManager.WriteStockSet(indexPennyStockSets1950, directory + "All US Penny stocks 1950_NEW.set");
                    NorgateManager.WriteStockSet(indexPennyStockSets1993, directory + "All US Penny stocks 1993_NEW.set");
                    NorgateManager.WriteStockSet(indexPennyStockSets2007, directory + "All US Penny stocks 2007_NEW.set");

                    NorgateManager.WriteStockSet(indexPennyStockSets1950_NO_HC, directory + "All US Penny stocks 1950_NO_HC_NEW.set");
                    NorgateManager.WriteStockSet(indexPennyStockSets1993_NO_HC, directory + "All US Penny stocks 1993_NO_HC_NEW.set");
                    NorgateManager.WriteStockSet(indexPennyStockSets2007_NO_HC, directory + "All US Penny stocks 2007_NO_HC_NEW.set");

                    // Regional penny files also require that region to have had symbols in this
                    // run.
                    if (listOfSymbols_CA.Keys.Count > 0)
                    {
                        NorgateManager.WriteStockSet(indexPennyStockSets1993_CA, directory + "All CA Penny stocks 1993_NEW.set");
                        NorgateManager.WriteStockSet(indexPennyStockSets2007_CA, directory + "All CA Penny stocks 2007_NEW.set");

                        NorgateManager.WriteStockSet(indexPennyStockSets1993_NO_HC_CA, directory + "All CA Penny stocks 1993_NO_HC_NEW.set");
                        NorgateManager.WriteStockSet(indexPennyStockSets2007_NO_HC_CA, directory + "All CA Penny stocks 2007_NO_HC_NEW.set");
                    }

                    if (listOfSymbols_AU.Keys.Count > 0)
                    {
                        NorgateManager.WriteStockSet(indexPennyStockSets1993_AU, directory + "All AU Penny stocks 1993_NEW.set");
                        NorgateManager.WriteStockSet(indexPennyStockSets2007_AU, directory + "All AU Penny stocks 2007_NEW.set");

                        NorgateManager.WriteStockSet(indexPennyStockSets1993_NO_HC_AU, directory + "All AU Penny stocks 1993_NO_HC_NEW.set");
                        NorgateManager.WriteStockSet(indexPennyStockSets2007_NO_HC_AU, directory + "All AU Penny stocks 2007_NO_HC_NEW.set");
                    }
                }

                // Write US IPO equities sets
                //
                NorgateManager.WriteStockSet(indexStockSets1950_IPO, directory + "All US IPO stocks 1950_NEW.set");
                // IPO sets are written at every license level, unlike the penny sets.
                NorgateManager.WriteStockSet(indexStockSets1993_IPO, directory + "All US IPO stocks 1993_NEW.set");
                NorgateManager.WriteStockSet(indexStockSets2007_IPO, directory + "All US IPO stocks 2007_NEW.set");

                NorgateManager.WriteStockSet(indexStockSets1950_NO_HC_IPO, directory + "All US IPO stocks 1950_NO_HC_NEW.set");
                NorgateManager.WriteStockSet(indexStockSets1993_NO_HC_IPO, directory + "All US IPO stocks 1993_NO_HC_NEW.set");
                NorgateManager.WriteStockSet(indexStockSets2007_NO_HC_IPO, directory + "All US IPO stocks 2007_NO_HC_NEW.set");

                // CA IPO files follow the same count guard as the other CA files.
                if (listOfSymbols_CA.Keys.Count > 0)
                {
                    NorgateManager.WriteStockSet(indexStockSets1993_IPO_CA, directory + "All CA IPO stocks 1993_NEW.set");
                    NorgateManager.WriteStockSet(indexStockSets2007_IPO_CA, directory + "All CA IPO stocks 2007_NEW.set");

                    NorgateManager.WriteStockSet(indexStockSets1993_NO_HC_IPO_CA, directory + "All CA IPO stocks 1993_NO_HC_NEW.set");
                    NorgateManager.WriteStockSet(indexStockSets2007_NO_HC_IPO_CA, directory + "All CA IPO stocks 2007_NO_HC_NEW.set");
                }

                // AU IPO files follow the same count guard as the other AU files.
                if (listOfSymbols_AU.Keys.Count > 0)
                {
                    NorgateManager.WriteStockSet(indexStockSets1993_IPO_AU, directory + "All AU IPO stocks 1993_NEW.set");
                    NorgateManager.WriteStockSet(indexStockSets2007_IPO_AU, directory + "All AU IPO stocks 2007_NEW.set");

                    NorgateManager.WriteStockSet(indexStockSets1993_NO_HC_IPO_AU, directory + "All AU IPO stocks 1993_NO_HC_NEW.set");
                    NorgateManager.WriteStockSet(indexStockSets2007_NO_HC_IPO_AU, directory + "All AU IPO stocks 2007_NO_HC_NEW.set");
                }

                showMessage = "Finished processing All Tasks for stock generation: " + (listOfSymbols.Keys.Count + listOfSymbols_CA.Keys.Count) + " symbols processed";
                // The final label update goes through InvokeControl, like the progress updates
                // from the passes.
                var miMessage1 = new MethodInvoker(() => { progressLabel.Text = showMessage; });
                InvokeControl(progressLabel, miMessage1);

                // The elapsed span is formatted as hh:mm:ss.ff. For example, 1 h 2 min 3.456 s
                // gives 01:02:03.45. hh is the hours component only, so a run of one day or longer
                // drops the days from the text.
                ShowElapstedTime("Stock load time for All Tasks: " + (DateTime.Now - dt1).ToString(@"hh\:mm\:ss\.ff") + ", total records: symbols=" + (listOfSymbols.Keys.Count + listOfSymbols_CA.Keys.Count));

                // The buttons are restored only here, at the end of a task body that did not
                // throw.
                EnableRunButton(true);
                EnableCancelButton(false);

                // Cleared after every file has been written and before the run time is recorded.
                isSerializeRunning = false;
                // Reached only when every step above finished without an uncaught exception, so a
                // faulted run records no completion time.
                RecordLastTimeRunStockGeneration();
            });

            // Start returns at once and the click handler ends while the task runs.
            t1.Start();
            ObserveStockSetTaskFailure(t1);

        }
    }
}
