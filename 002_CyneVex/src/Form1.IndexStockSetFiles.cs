/*
 * Writes one stock-set file per index membership list into a directory and returns a fixed list of
 * ticker symbols. WriteIndexStockSets takes a dictionary keyed by IndexOnlyEnum, whose values are
 * lists of symbols. It hands each list to NorgateManager.WriteStockSet together with a file name
 * hard-coded for that key. The writes run one after another in source order, and nothing is shared
 * between them except the directory prefix. GetDontProcessSymbol holds no state and builds its
 * list anew on each call.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows.Forms;
using CyneVex;
using CyneVex.backend;
using NLog;//LogManager
using CyneVex.Indicators;

namespace CyneVex
{
    public partial class Form1 : Form
    {
        private const int COLLAPSED_SETTINGS_PANEL_HEIGHT = 100;
        /// <summary>
        /// Reads each listed key with the dictionary indexer rather than TryGetValue, so the caller
        /// must fill in every key named below before calling. A missing key throws
        /// KeyNotFoundException at that line. Files written by earlier lines stay on disk and later
        /// ones are not written, so a partial set of files can remain. The method does nothing to
        /// the lists itself, and it does not catch errors from WriteStockSet.
        /// </summary>
        private void WriteIndexStockSets(ConcurrentDictionary<IndexOnlyEnum, List<string>> indexStockSets, string directory)
        {
            // Each path is built by plain string concatenation, so the directory must already end
            // with a separator. For example, "out/" gives "out/SP500.set", but "out" gives
            // "outSP500.set" in the parent folder. The file name strings are the only link between
            // a key and its file and do not follow the enum names (GSPC becomes "SP500.set", NDX
            // becomes "NASDAQ100.set"). Anything that later opens these files depends on the exact
            // spelling written here, so change a name only together with every place that reads
            // it.
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.GSPC], directory + "SP500.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SP100], directory + "SP100.set");

            // These keys are written in no particular grouping. Moving a line changes only which
            // files exist when an earlier line throws.
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.BIOTECH], directory + "BIOTECH.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.DIJA], directory + "DIJA.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.NDX], directory + "NASDAQ100.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.NASDAQ_COMPOSITE], directory + "NASDAQComposite.set");
            // This name and its _NO_HC twin use the spelling "NYSEComposit", which must match
            // wherever these files are read back.
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.NYSE_COMPOSITE], directory + "NYSEComposit.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.NASDAQ_COMPOSITE_NO_HC], directory + "NASDAQComposite_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.NYSE_COMPOSITE_NO_HC], directory + "NYSEComposit_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.NQX], directory + "NASDAQ50.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.NGX], directory + "NGX100.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.RUSSELL1000], directory + "Russell1000.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.RUSSELL2000], directory + "Russell2000.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.RUSSELL3000], directory + "Russell3000.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.RUSSELLMC], directory + "RusselMC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.RUSSELLMICRO], directory + "RussellMicro.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SP500DA], directory + "SP500DA.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPMC400], directory + "SPMC400.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPSC600], directory + "SPSC600.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPC1500], directory + "SPC1500.set");




            // Each key from the first block has a _NO_HC counterpart here. Its file name is the
            // base name with "_NO_HC" inserted before ".set", so "SP500.set" pairs with
            // "SP500_NO_HC.set". A key added to the first block needs a matching line here if the
            // paired file is expected.
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.GSPC_NO_HC], directory + "SP500_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SP100_NO_HC], directory + "SP100_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.DIJA_NO_HC], directory + "DIJA_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.NDX_NO_HC], directory + "NASDAQ100_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.NQX_NO_HC], directory + "NASDAQ50_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.NGX_NO_HC], directory + "NGX100_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.RUSSELL1000_NO_HC], directory + "Russell1000_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.RUSSELL2000_NO_HC], directory + "Russell2000_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.RUSSELL3000_NO_HC], directory + "Russell3000_NO_HC.set");
            // "RusselMC" is spelled with one "l" in both this name and its base file name, so the
            // pair stays consistent.
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.RUSSELLMC_NO_HC], directory + "RusselMC_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.RUSSELLMICRO_NO_HC], directory + "RussellMicro_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SP500DA_NO_HC], directory + "SP500DA_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPMC400_NO_HC], directory + "SPMC400_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPSC600_NO_HC], directory + "SPSC600_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPC1500_NO_HC], directory + "SPC1500_NO_HC.set");

            // These keys are combinations or slices of other indexes, as their enum names show.
            // The dictionary must carry a list for each of them even if the list is empty. Only an
            // absent key, not an empty list, makes the indexer throw.
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.NDXPLUSNGX100], directory + "NASDAQ100PLUSNGX100.set");
            // The file name shortens NDXPLUSNQX50 to "NASDAQ100PLUSQ50", so the name cannot be
            // derived mechanically from the enum member.
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.NDXPLUSNQX50], directory + "NASDAQ100PLUSQ50.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.NASDAQ100TECHNOLOGY], directory + "NASDAQ100TECHNOLOGY.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.RUSSELL2000PLUSMICROCAP], directory + "Russell2000PLUSMicroCap.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.RUSSELL2000BOTTOM1000], directory + "Russell2000Bottom1000.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.RUSSELL3000PLUSMICROCAP], directory + "Russell3000PLUSMicroCap.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.RUSSELL_MICROCAP_EXCLUDING_2000], directory + "RussellMicroCapExcluding2000.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.RUSSELLSMALLCAPCOMPLETENESS], directory + "RussellSmallCapCompleteness.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.RUSSELLTOP200], directory + "RussellTop200.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SP1000], directory + "SP1000.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SP500_ESG], directory + "SP500ESG.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SP500_EXCLUDE_100], directory + "SP500Exclude100.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SP900], directory + "SP900.set");

            // These are the _NO_HC counterparts of the combined sets above, named by the same
            // "_NO_HC" insertion rule.
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.NDXPLUSNGX100_NO_HC], directory + "NASDAQ100PLUSNGX100_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.NDXPLUSNQX50_NO_HC], directory + "NASDAQ100PLUSQ50_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.NASDAQ100TECHNOLOGY_NO_HC], directory + "NASDAQ100TECHNOLOGY_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.RUSSELL2000PLUSMICROCAP_NO_HC], directory + "Russell2000PLUSMicroCap_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.RUSSELL2000BOTTOM1000_NO_HC], directory + "Russell2000Bottom1000_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.RUSSELL3000PLUSMICROCAP_NO_HC], directory + "Russell3000PLUSMicroCap_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.RUSSELL_MICROCAP_EXCLUDING_2000_NO_HC], directory + "RussellMicroCapExcluding2000_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.RUSSELLSMALLCAPCOMPLETENESS_NO_HC], directory + "RussellSmallCapCompleteness_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.RUSSELLTOP200_NO_HC], directory + "RussellTop200_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SP1000_NO_HC], directory + "SP1000_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SP500_ESG_NO_HC], directory + "SP500ESG_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SP500_EXCLUDE_100_NO_HC], directory + "SP500Exclude100_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SP900_NO_HC], directory + "SP900_NO_HC.set");

            // This block holds the SPASX numbered-size keys. Each file name drops the underscore
            // from the enum name, so SPASX_20 becomes "SPASX20.set".
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPASX_20], directory + "SPASX20.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPASX_50], directory + "SPASX50.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPASX_100], directory + "SPASX100.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPASX_200], directory + "SPASX200.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPASX_300], directory + "SPASX300.set");

            // In the rest of this block the file names differ from the enum names. For example,
            // SPASX_ALLORDINARIES is written as "AUAllOrdinaries.set", and the keys ending in
            // EXCLUDE are written with "excl" in the file name.
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPASX_ALLORDINARIES], directory + "AUAllOrdinaries.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPASXTECHNOLOGY], directory + "SPASXAllTechnology.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPASXMIDCAP50], directory + "SPASXMidCap50.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPASXSMALLORDINARIES], directory + "SPASXSmallOrdinaries.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPASX300EXCLUDE50], directory + "SPASX300exclSPASX50.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPASX300EXCLUDE200], directory + "SPASX300exclSPASX200.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPASXALLORDINARIEXCLUDE100], directory + "AUAllOrdinariesexclSPASX100.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPASXALLORDINARIEXCLUDE200], directory + "AUAllOrdinariesexclSPASX200.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPASXALLORDINARIEXCLUDE300], directory + "AUAllOrdinariesexclSPASX300.set");

            // These are the _NO_HC counterparts of both SPASX blocks above, listed in the same
            // order as the base keys.
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPASX_20_NO_HC], directory + "SPASX20_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPASX_50_NO_HC], directory + "SPASX50_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPASX_100_NO_HC], directory + "SPASX100_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPASX_200_NO_HC], directory + "SPASX200_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPASX_300_NO_HC], directory + "SPASX300_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPASX_ALLORDINARIES_NO_HC], directory + "AUAllOrdinaries_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPASXTECHNOLOGY_NO_HC], directory + "SPASXAllTechnology_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPASXMIDCAP50_NO_HC], directory + "SPASXMidCap50_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPASXSMALLORDINARIES_NO_HC], directory + "SPASXSmallOrdinaries_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPASX300EXCLUDE50_NO_HC], directory + "SPASX300exclSPASX50_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPASX300EXCLUDE200_NO_HC], directory + "SPASX300exclSPASX200_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPASXALLORDINARIEXCLUDE100_NO_HC], directory + "AUAllOrdinariesexclSPASX100_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPASXALLORDINARIEXCLUDE200_NO_HC], directory + "AUAllOrdinariesexclSPASX200_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPASXALLORDINARIEXCLUDE300_NO_HC], directory + "AUAllOrdinariesexclSPASX300_NO_HC.set");

            // This block holds the SPTSX keys. SPTSX is written as "SPTSXComposite.set", and
            // SPTSXCOMP is written as "SPTSXCompletion.set". Treat these two as different files
            // even though the enum names look alike.
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPTSX], directory + "SPTSXComposite.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPTSX60], directory + "SPTSX60.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPTSXCOMP], directory + "SPTSXCompletion.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPTSXSMALLCAP], directory + "SPTSXSmallCap.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPTSXCANADIANDIVIDENDARISTOCRATS], directory + "SPTSXCanadianDividendAristocrats.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPTSXMIDCAP], directory + "SPTSXMidCap.set");

            // These are the _NO_HC counterparts of the SPTSX block, named by the same insertion
            // rule. This is the last write, so it runs only if every key above was present and no
            // earlier write threw.
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPTSX_NO_HC], directory + "SPTSXComposite_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPTSX60_NO_HC], directory + "SPTSX60_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPTSXCOMP_NO_HC], directory + "SPTSXCompletion_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPTSXSMALLCAP_NO_HC], directory + "SPTSXSmallCap_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPTSXCANADIANDIVIDENDARISTOCRATS_NO_HC], directory + "SPTSXCanadianDividendAristocrats_NO_HC.set");
            NorgateManager.WriteStockSet(indexStockSets[IndexOnlyEnum.SPTSXMIDCAP_NO_HC], directory + "SPTSXMidCap_NO_HC.set");

        }

        /// <summary>
        /// Returns a new List&lt;string&gt; on every call, so a caller may add to or remove from
        /// the result without affecting later calls. Nothing here decides how the list is matched.
        /// Any comparison is done by the caller, and with the default string comparison a symbol
        /// matches only if its case and punctuation are exactly the same.
        /// </summary>
        private List<string> GetDontProcessSymbol()
        {
            // Holds 46 upper-case entries with no duplicates, in no strict alphabetical order.
            // Some entries carry a dot and a letter ("BKR.A", "MKC.V") and others run together
            // ("DGICB", "GOOG"). An exact-match lookup therefore finds "BKR.A" but not "BKRA". A
            // new entry must use the same spelling and punctuation as the symbols it is compared
            // against.
            return new List<string> {"BATRA", "BELFA", "BKR.A", "BH.A", "BIO.B", "BF.A", "CWEN.A", "CRD.B", "DGICB", "AKO.A", "FATBB",
"AGM.A", "FCNCB", "GOOG", "FOX", "GLIBA", "GTN.A", "GEF.B", "HVT.A", "HEI.A", "WLYB", "KELYB", "LEN.B", "LBRDA", "LBTYB", "LBTYK",
"LILA", "FWONA", "LLYVA", "MKC.V", "MCRAB", "TAP.A", "MOG.B", "MOGU", "NWS", "PBR.A", "PDNLA", "METCB", "RDIB", "RUSHB", "SENEB",
"UHAL", "UA", "UONEK", "WSO.B", "ZG"};
        }
    }
}
