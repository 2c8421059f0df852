/*
 * Holds the record types, typed lists and index files for a block-based store of per-asset price,
 * dilution and ICH records, plus a static lookup from index names and tickers to integer ids. Each
 * ListBlockIndex maps block numbers to an asset and a date range, and is saved to or loaded from a
 * file of fixed-size marshaled RecBlockIndex records. ListAssetIndex writes one file holding a
 * header record per asset, followed by that asset's own block index entries. The
 * Get*BloxList4Writing methods add new block numbers for an asset when its record count no longer
 * fits in its current blocks. Lookups in ListAssetIndex use binary search, so the list must be
 * sorted first; Save does this before it writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace EllaRel.DataAccess
{
     public partial class DBBase
    {
        /// <summary>
        /// Keys are matched case-insensitively, and many aliases share one value. Because the
        /// initializer calls Add, adding a key that equals an existing one under OrdinalIgnoreCase
        /// throws while the type is being initialized, so every use of DBBase would fail. Check new
        /// aliases against the existing keys.
        /// </summary>
        private static Dictionary<string, int> HICDict = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase) { 
             {"$SPX",392}       
            ,{"$SPXEW",392}
            ,{"$SPXEWTR",392}
            ,{"$SPXTR",392}
            ,{"S&P 500",392}
            ,{"S&P 500 Composite",392}
            ,{"$SPTSXESG",2715909}
            ,{"$SPTSXESGTR",2715909}
            ,{"S&P/TSX Composite ESG",2715909}
            ,{"$SPESG",2719277}
            ,{"$SPESGTR",2719277}
            ,{"$SPXESG",2719277}
            ,{"$SPXESGTR",2719277}
            ,{"S&P 500 ESG",2719277}
            ,{"$IXBT",322}
            ,{"$IXBTTR",322}
            ,{"$NBI",322}
            ,{"$NBITR",322}
            ,{"Nasdaq Biotechnology",322}
            ,{"Nasdaq Biotech",322}
            ,{"$NBIJR",2682658}
            ,{"$NBIJRTR",2682658}
            ,{"Nasdaq Junior Biotechnology",2682658}
            ,{"Nasdaq Junior Biotech",2682658}
            ,{"$NDX",320}
            ,{"$NDXTR",320}
            ,{"$NDXE",320}
            ,{"$NDXETR",320}
            ,{"$NETR",320}
            ,{"Nasdaq-100",320}
            ,{"Nasdaq 100",320}
            ,{"$QNET",458540}
            ,{"$QNETTR",458540}
            ,{"Nasdaq Internet",458540}
            ,{"$NDXT",219256}
            ,{"$NDXTTR",219256}
            ,{"$NTTR",219256}
            ,{"Nasdaq-100 Technology Sector",219256}
            ,{"Nasdaq-100 Technology",219256}
            ,{"Nasdaq 100 Technology Sector",219256}
            ,{"Nasdaq 100 Technology",219256}
            ,{"$N1-200",2976144}
            ,{"$N200",2976144}
            ,{"$N200TR",2976144}
            ,{"Nasdaq-200",2976144}
            ,{"Nasdaq-100 + Next Generation 100 Superset",2976144}
            ,{"Nasdaq 100 + Next Generation 100 Superset",2976144}
            ,{"$N1-150",2989397}
            ,{"$N150",2989397}
            ,{"$N150TR",2989397}
            ,{"Nasdaq-150",2989397}
            ,{"Nasdaq 150 (Inferred)",2989397}
            ,{"Nasdaq-100 + Q-50 Superset",2989397}
            ,{"Nasdaq 100 + Q-50 Superset",2989397}
            ,{"$NGX",2723192}
            ,{"$NGXTR",2723192}
            ,{"$NGXE",2723192}
            ,{"$NGXETR",2723192}
            ,{"Nasdaq Next Generation 100",2723192}
            ,{"$NXTQ",876489}
            ,{"$NXTQTR",876489}
            ,{"$NXTQE",876489}
            ,{"$NXTQETR",876489}
            ,{"Nasdaq Q-50",876489}
            ,{"Nasdaq Q 50",876489}
            ,{"Nasdaq Q50",876489}
            ,{"$DJI",286}
            ,{"$DJIEW",286}
            ,{"$DJIEWTR",286}
            ,{"$DJITR",286}
            ,{"$DJIT",286}
            ,{"DJI",286}
            ,{"DJIA",286}
            ,{"Dow Jones Industrial Average",286}
            ,{"$DJT",290}
            ,{"$DJTTR",290}
            ,{"DJT",290}
            ,{"DJTA",290}
            ,{"Dow Jones Transportation Average",290}
            ,{"$DJU",292}
            ,{"$DJUTR",292}
            ,{"DJU",292}
            ,{"DJUA",292}
            ,{"Dow Jones Utility Average",292}
            ,{"$DJC",279}
            ,{"$DJCTR",279}
            ,{"DJC",279}
            ,{"DJCA",279}
            ,{"Dow Jones Composite Average",279}
            ,{"$RUA",363}
            ,{"$RUATR",363}
            ,{"Russell 3000",363}
            ,{"$RUT",360}
            ,{"$RUTTR",360}
            ,{"Russell 2000",360}
            ,{"$RUI",357}
            ,{"$RUITR",357}
            ,{"Russell 1000",357}
            ,{"MajorExchange",32}
            ,{"$RMC",306}
            ,{"$RMCTR",306}
            ,{"Russell Mid Cap",306}
            ,{"$RUMIC",399792}
            ,{"$RUMICTR",399792}
            ,{"Russell Micro Cap",399792}
            ,{"$RSCC",884089}
            ,{"$RSCCTR",884089}
            ,{"Russell Small Cap Completeness",884089}
            ,{"Russell 3000E",2976143}
            ,{"Russell 3000E (Inferred)",2976143}   
            ,{"$R3000E",2976143}    
            ,{"Russell 1000 + 2000 + Micro Cap Superset",2976143}   
            ,{"Russell 3000 + Micro Cap Superset",2976143}
            ,{"$R1-4000",2976143}
            ,{"Russell 2000 + Micro Cap Superset",3088727}
            ,{"$R1001-4000",3088727} 
            ,{"Russell Top 200",607996}
            ,{"$RT200",607996}
            ,{"$RT200TR",607996}
            ,{"$RULTRAMC",2976145}
            ,{"Russell Ultra Micro Cap",2976145}
            ,{"Russell Ultra Micro Cap (Inferred)",2976145}
            ,{"Russell Micro Cap excl Russell 2000",2976145} 
            ,{"$R3001-4000",2976145}
            ,{"$R3001 4000",2976145}
            ,{"$RUT.btm.1000",2976142}
            ,{"Russell 2000 bottom 1000",2976142} 
            ,{"$R2001-3000",2976142}
            ,{"S&P 900",625}
            ,{"$SP900",625}
            ,{"$SP900TR",625}
            ,{"S&P 1000",2185090}
            ,{"$SP1000",2185090}
            ,{"$SP1000TR",2185090}
            ,{"$MID",631}
            ,{"$MIDEWI",631}
            ,{"$MIDTR",631}
            ,{"S&P Mid Cap 400",631}
            ,{"S&P 400 Mid Cap",631}
            ,{"S&P 400",631}
            ,{"$SML",633}
            ,{"$SMLEWI",633}
            ,{"$SMLTR",633}
            ,{"S&P Small Cap 600",633}
            ,{"S&P 600 Small Cap",633}
            ,{"S&P 600",633}
            ,{"$SP1500",202563}
            ,{"$SP1500TR",202563}
            ,{"S&P Composite 1500",202563}
            ,{"S&P Super Composite",202563}
            ,{"S&P Super Composite 1500",202563}
            ,{"S&P 1500",202563}
            ,{"$SP101-500",2976141}
            ,{"$SP101 500",2976141}
            ,{"$SPX.ex.OEX",2976141}
            ,{"S&P 500 excl S&P 100",2976141}
            ,{"$OEX",388}
            ,{"$OEXEW",388}
            ,{"$OEXEWTR",388}
            ,{"$OEXTR",388}
            ,{"S&P 100",388}
            ,{"$SPDAUDP",749800}
            ,{"$SPDAUDT",749800}
            ,{"$SPDAUDTR",749800}
            ,{"S&P 500 Dividend Aristocrats",749800}
            ,{"$XAO",14681}
            ,{"$XAOA",14681}
            ,{"$XAO.au",14681}
            ,{"$XAOA.au",14681}
            ,{"All Ordinaries",14681}
            ,{"S&P/ASX All Ordinaries",14681}
            ,{"ASX All Ordinaries",14681}
            ,{"$XJO",14702}
            ,{"$XJOA",14702}
            ,{"$XJO.au",14702}
            ,{"$XJOA.au",14702}
            ,{"S&P/ASX 200",14702}
            ,{"$XKO",14706}
            ,{"$XKOA",14706}
            ,{"$XKO.au",14706}
            ,{"$XKOA.au",14706}
            ,{"S&P/ASX 300",14706}
            ,{"$XTO",14725}
            ,{"$XTOA",14725}
            ,{"$XTO.au",14725}
            ,{"$XTOA.au",14725}
            ,{"S&P/ASX 100",14725}
            ,{"$XFL",14695}
            ,{"$XFLA",14695}
            ,{"$XFL.au",14695}
            ,{"$XFLA.au",14695}
            ,{"S&P/ASX 50",14695}
            ,{"$XTL",14724}
            ,{"$XTLA",14724}
            ,{"$XTL.au",14724}
            ,{"$XTLA.au",14724}
            ,{"S&P/ASX 20",14724}
            ,{"$XTX",2630114}
            ,{"$XTXA",2630114}
            ,{"$XTX.au",2630114}
            ,{"$XTXA.au",2630114}
            ,{"S&P/ASX All Technology",2630114}
            ,{"$XDI",516438}
            ,{"$XDIA",516438}
            ,{"$XDI.au",516438}
            ,{"$XDIA.au",516438}
            ,{"S&P/ASX Dividend Opportunities",516438}
            ,{"$XMD",14709}
            ,{"$XMDA",14709}
            ,{"$XMD.au",14709}
            ,{"$XMDA.au",14709}
            ,{"S&P/ASX Mid Cap 50",14709}
            ,{"S&P/ASX 300 excl S&P/ASX 50",2976146}
            ,{"$XKO.ex.XFL.au",2976146}
            ,{"$XKO.ex.XFL",2976146}
            ,{"$SPASX51-300.au",2976146}
            ,{"$SPASX51-300",2976146}
            ,{"S&P/ASX 300 excl S&P/ASX 200",2976147}
            ,{"$XKO.ex.XJO.au",2976147}
            ,{"XKO.ex.XJO",2976147}
            ,{"$SPASX201-300.au",2976147}
            ,{"$SPASX201-300",2976147}
            ,{"All Ordinaries excl S&P/ASX 100",2989233}
            ,{"$XAO.ex.XTO.au",2989233}
            ,{"$XAO.ex.XTO",2989233}
            ,{"$SPASX101-500.au",2989233}
            ,{"$SPASX101-500",2989233}
            ,{"All Ordinaries excl S&P/ASX 200",2989232}
            ,{"$XAO.ex.XJO.au",2989232}
            ,{"$XAO.ex.XJO",2989232}
            ,{"$SPASX201-500.au",2989232}
            ,{"$SPASX201-500",2989232}
            ,{"All Ordinaries excl S&P/ASX 300",2989231}
            ,{"$XAO.ex.XKO.au",2989231}
            ,{"$XAO.ex.XKO",2989231}
            ,{"$SPASX301-500.au",2989231}
            ,{"$SPASX301-500",2989231}
            ,{"S&P/ASX Small Ordinaries",14720}
            ,{"$XSO.au",14720}
            ,{"$XSO",14720}
            ,{"$SPTSX",540631}
            ,{"$SPTSXTR",540631}
            ,{"$SPTSX.ca",540631}
            ,{"$SPTSXTR.ca",540631}                                     
            ,{"S&P/TSX Composite",540631}
            ,{"$SPTSX60",406973}
            ,{"$SPTSX60TR",406973}
            ,{"$SPTSX60.ca",406973}
            ,{"$SPTSX60TR.ca",406973}
            ,{"$SPTSX60EW.ca",406973}
            ,{"$SPTSX60EWTR.ca",406973}
            ,{"S&P/TSX 60",406973}
            ,{"$SPTSXSC",872772}
            ,{"$SPTSXSCTR",872772}
            ,{"$SPTSXSC.ca",872772}
            ,{"$SPTSXSCTR.ca",872772}
            ,{"S&P/TSX Small Cap",872772}
            ,{"$SPTSXDATR.ca",877458}
            ,{"$SPTSXDATR",877458}
            ,{"$SPTSXDA",877458}
            ,{"$SPTSXDA.ca",877458}
            ,{"S&P/TSX Canada Dividend Aristocrats",877458}
            ,{"S&P/TSX Canadian Dividend Aristocrats",877458}
            ,{"S&P/TSX Dividend Aristocrats",877458}
            ,{"$SPTSXC.ca",872771}
            ,{"$SPTSXCTR.ca",872771}
            ,{"$SPTSXC",872771}
            ,{"$SPTSXCTR",872771}
            ,{"S&P/TSX Completion",872771}
            ,{"S&P/TSX Mid Cap (Inferred)",2976148}
            ,{"S&P/TSX Mid Cap",2976148}
            ,{"$SPTSXMC.ca",2976148}
            ,{"$SPTSXMCTR.ca",2976148}            
            ,{"SPAC",3387617}
            ,{"BlankCheckCompany",3387617}
        };   

        /// <summary>
        /// Holds the price records of one asset. Lookups are linear scans, and the list is not kept
        /// in date order by itself.
        /// </summary>
        internal class ListPrice : List<RecPrice>
        {

            public int AssetId;

            /// <summary>
            /// A capacity of zero or less keeps the default capacity, so callers can pass 0 when
            /// the record count is not known.
            /// </summary>
            public ListPrice(int assetId, int capacity)
            {
                AssetId = assetId;
                if (capacity > 0)
                    Capacity = capacity;
            }

            public RecPrice GetRec(CobraDateTimeRecordstatus jd)
            {
                // Find returns the first match, or default(RecPrice) when no record has this Jd.
                // That default is a zeroed struct, not null, so a miss cannot be detected by a
                // null check.
                return this.Find(r => r.Jd.Equals(jd));  
            }

            public void AddRec(RecPrice rec)
            {
                // Remove uses value equality on the struct, so it drops only an entry identical to
                // rec before appending it. A record with the same Jd but different values is kept,
                // so both end up in the list.
                this.Remove(rec);
                this.Add(rec);
            }

            /// <summary>
            /// Call this after AddRec, because AddRec always appends at the end and leaves the list
            /// unsorted.
            /// </summary>
            public void SortOnDate()
            {
                Sort((r1, r2) => r1.Jd.CompareTo(r2.Jd));
            }           
        }

        /// <summary>
        /// The dilution counterpart of ListPrice. Lookups and sorting are keyed on Exdate instead
        /// of Jd.
        /// </summary>
        internal class ListDilution : List<RecDilution>
        {

            public int AssetId;

            public ListDilution(int assetId, int capacity)
            {
                AssetId = assetId;
                if (capacity > 0)
                    Capacity = capacity;
            }

            public RecDilution GetRec(CobraDateTimeRecordstatus jd)
            {
                // The comparison is made with Equals against the Exdate of each record. Find
                // returns the first match, or the type's default when there is none.
                return this.Find(r => r.Exdate.Equals(jd));
            }

            public void AddRec(RecDilution rec)
            {
                // Remove drops the first element equal to rec under the default equality of
                // RecDilution, then appends rec. Order is restored only by SortOnDate.
                this.Remove(rec);
                this.Add(rec);
            }

            public void SortOnDate()
            {
                Sort((r1, r2) => r1.Exdate.CompareTo(r2.Exdate));
            }
        }

        /// <summary>
        /// The ICH counterpart of ListPrice. Its records are identified by IchId rather than by a
        /// date.
        /// </summary>
        internal class ListICH : List<RecICH>
        {

            public int AssetId;

            public ListICH(int assetId, int capacity)
            {
                AssetId = assetId;
                if (capacity > 0)
                    Capacity = capacity;
            }

            public RecICH GetRec(int ichid)
            {
                // Linear search for the first record with this IchId. It returns the type's
                // default when there is no match.
                return this.Find(r => r.IchId.Equals(ichid)); 
            }

            public void AddRec(RecICH rec)
            {
                // Remove drops the first element equal to rec under the default equality of
                // RecICH, then appends rec, so the list must be sorted again afterwards.
                this.Remove(rec);
                this.Add(rec);
            }

            public void SortOnDate()
            {
                // Despite the name, this orders the records by IchId in ascending order, not by
                // any date field.
                Sort((r1, r2) => r1.IchId.CompareTo(r2.IchId));
            }
        }


        // records

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        internal class RecAssetIndex
        {
            public int AssetId; 
            public int RexNoPadding;
            public DateTime LastUpdated;
            public DateTime LastUpdatedHistoryOrDilution;
            public int RexNoVol;
            public int RexPopulated;           
            /// <summary>
            /// Every asset record starts with an empty price block list. ListAssetIndex.Load fills
            /// it from the block entries stored after the asset's header fields.
            /// </summary>
            public ListBlockIndex Blox = new ListBlockIndex(DbNameList.Price);

            public RecAssetIndex()
            {
            }
            public RecAssetIndex(int aid)
            {
                AssetId = aid;
            }
        }


        /// <summary>
        /// The per-asset header for dilution data. Its block list is created for the dilutions
        /// database, so saving it writes the .dilutions block index file.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        internal class RecDilutionIndex
        {
            public int assetId;
            public int DilutionsPopulated;
            public ListBlockIndex Blox = new ListBlockIndex(DbNameList.Dilutions);

            public RecDilutionIndex()
            {
            }
            public RecDilutionIndex(int aid)
            {
                assetId = aid;
            }

        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        internal class RecICHIndex
        {
            public int assetId;            
            public int IchPopulated;
            /// <summary>
            /// The block list is created for the ICH database, so it uses the .ich file extension.
            /// </summary>
            public ListBlockIndex Blox = new ListBlockIndex(DbNameList.ICH);

            public RecICHIndex()
            {
            }
            public RecICHIndex(int aid)
            {
                assetId = aid;
            }

        }              


        /// <summary>
        /// A plain serializable ICH record with no defaults. The two date fields keep their type's
        /// default until they are set.
        /// </summary>
        [Serializable]
        internal class RecICHEx
        {
            public int IchId;
            public int IndexassetId;
            public int AssetId;
            public CobraDateTimeRecordstatus StartDate;
            public CobraDateTimeRecordstatus EndDate;
            public int RecordStatus;

            public RecICHEx()
            {
            }
        }



        /// <summary>
        /// Every field starts from a defined default: ids -1, ExDate at DateTime.MinValue, both
        /// factors 1.0, distributions 0.0, empty reasons and the Original record status.
        /// </summary>
        [Serializable]
        internal class RecDilutionEx
        {
            public int DilId = -1;
            public int AssetId = -1;
            public DateTime ExDate = DateTime.MinValue;
            public int DilType = (int)Enums.DilutionType.CumulativeDividend;
            public double DilFact = 1.0;
            public double SpecialDistribution = 0.0;
            public double TotalDistribution = 0.0;    
            public double TrDilFact = 1.0;            
            public string Reason = "";
            public string TrReason = "";
            public int Recordstatus = (int)Enums.Recordstatus.Original;

            public RecDilutionEx()
            {
            }

        }

        /// <summary>
        /// Uses an explicit byte layout, so the marshaled size and field positions stay fixed no
        /// matter how the fields are ordered. The layout ends at byte 36.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Ansi, Pack = 1)]
        internal struct RecPrice
        {
            [FieldOffset(0)]
            public CobraDateTimeRecordstatus Jd;
            /// <summary>
            /// Offset 8 assumes Jd fills bytes 0 to 7. If the size of that type changes, every
            /// offset below it must move as well.
            /// </summary>
            [FieldOffset(8)]
            public float Op;
            [FieldOffset(12)]
            public float Hi;
            [FieldOffset(16)]
            public float Lo;
            [FieldOffset(20)]
            public float Cl;
            [FieldOffset(24)]
            public float Vo;
            [FieldOffset(28)]
            public float A1;
            [FieldOffset(32)]
            public float A2;

            /// <summary>
            /// Copies every field of cloneRec into this struct. Since RecPrice is a value type,
            /// calling this on a copy, such as an element read from a List, changes only that copy.
            /// </summary>
            public void Clone(RecPrice cloneRec)
            {
                Jd = cloneRec.Jd;
                Op = cloneRec.Op;
                Hi = cloneRec.Hi;
                Lo = cloneRec.Lo;
                Cl = cloneRec.Cl;
                Vo = cloneRec.Vo;
                A1 = cloneRec.A1;
                A2 = cloneRec.A2;
            }
        }

        /// <summary>
        /// Marshaled byte for byte into the .bloxindex.cobra files and into the asset index file.
        /// Adding, removing or reordering fields changes Marshal.SizeOf and makes existing files
        /// unreadable by Load.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        internal class RecBlockIndex
        {
            public int BlockNr;
            public int assetId;
            public CobraDateTimeRecordstatus Fjd;          
            public CobraDateTimeRecordstatus Ljd;       
            public int RecCount;
            /// <summary>
            /// Stored as a double rather than a DateTime, so the marshaled layout has no DateTime
            /// field.
            /// </summary>
            public double LastUpdated;           
            public int reserved1;

            public RecBlockIndex()
            {
            }
            /// <summary>
            /// Fjd, Ljd and RecCount keep their defaults. BloxSubList accepts an Ljd whose raw
            /// value is 0, so a freshly created block still matches its asset.
            /// </summary>
            public RecBlockIndex(int blockNr, int assetIdToSet)
            {
                BlockNr = blockNr;
                assetId = assetIdToSet;
            }
        }



        /// <summary>
        /// The on-disk file name is the base path plus a suffix chosen by the database kind, with
        /// an optional journal name appended when saving.
        /// </summary>
        internal class ListBlockIndex : List<RecBlockIndex>
        {

            string fileextension = ".bloxindex.cobra";

            /// <summary>
            /// Passed on to the lists created by BloxSubList, so sub-lists keep the same database
            /// kind and file extension.
            /// </summary>
            DbNameList bloxdbname = DbNameList.Price;

            public delegate void ProgressIncrementedEventHandler();
            /// <summary>
            /// Raised once per record written by Save, so subscribers can count progress against
            /// Count.
            /// </summary>
            public event ProgressIncrementedEventHandler ProgressIncremented;

            /// <summary>
            /// Any dbname other than Dilutions or ICH falls back to Price. For example, Dilutions
            /// gives the suffix ".dilutions.bloxindex.cobra".
            /// </summary>
            public ListBlockIndex(DbNameList dbname)
            {
                if (dbname == DbNameList.Dilutions)
                {
                    bloxdbname = DbNameList.Dilutions;
                    fileextension = ".dilutions" + fileextension;
                }
                else if (dbname == DbNameList.ICH)
                {
                    bloxdbname = DbNameList.ICH;
                    fileextension = ".ich" + fileextension;
                }
                else
                {
                    bloxdbname = DbNameList.Price;
                    fileextension = ".price" + fileextension;
                }
            }

            /// <summary>
            /// Opens the file before clearing the list. A missing file therefore throws and leaves
            /// the current entries untouched.
            /// </summary>
            public void Load(string path)
            {
               path = path + fileextension;

               using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
               {
                    Clear();

                    // The record count is the file length divided by the marshaled record size, so
                    // any trailing bytes shorter than one record are ignored. The cast to int
                    // limits files to about 2 GB.
                    int flen = (int)new FileInfo(path).Length;
                    int structSize = Marshal.SizeOf(typeof(RecBlockIndex));
                    int recCount = flen / structSize;

                    Byte[] buffer = new byte[structSize];
                    // The buffer is pinned once and reused for every record. Each record is read
                    // into it and then copied out by PtrToStructure into a new RecBlockIndex
                    // instance.
                    GCHandle pinnedPacket = GCHandle.Alloc(buffer, GCHandleType.Pinned);

                    for (int i = 0; i < recCount; i++)
                    {
                         RecBlockIndex rec = new RecBlockIndex();

                         fs.Read(buffer, 0, structSize);
                         Marshal.PtrToStructure(pinnedPacket.AddrOfPinnedObject(), rec);

                         Add(rec);
                    }

                    pinnedPacket.Free();
               }
            }

            /// <summary>
            /// Saves with an empty journal name, which writes the main file.
            /// </summary>
            public void Save(string path)
            {
                this.Save(path, "");
            }

            public void Save(string path, string journalName)
            {
                // A non-empty journalName gives a separate file next to the main one, for example
                // base + ".price.bloxindex.cobra" + journalName.
                path = path + fileextension + journalName;

                    // FileMode.Create truncates any existing file. WriteThrough asks the OS to
                    // write to the device rather than keep the data in its cache.
                    using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None, 65535, FileOptions.WriteThrough))
                    {
                         int structSize = Marshal.SizeOf(typeof(RecBlockIndex));
                         Byte[] buffer = new byte[structSize];
                         GCHandle pinnedPacket = GCHandle.Alloc(buffer, GCHandleType.Pinned);

                         try
                         {
                         foreach (RecBlockIndex br in this)
                         {
                              // Marshals the record into the pinned buffer and writes exactly
                              // structSize bytes, which is the same size Load divides by.
                              Marshal.StructureToPtr(br, pinnedPacket.AddrOfPinnedObject(), true);
                              fs.Write(buffer, 0, structSize);

                              if (ProgressIncremented != null) ProgressIncremented();
                         }

                         fs.Flush();
                         }
                         finally
                         {
                              // Frees the pinned buffer in finally, so a failed write does not
                              // leave the buffer pinned.
                              pinnedPacket.Free();
                         }
                    }
            }

            public void SortOnBlockIndex()
            {
                this.Sort((r1, r2) => r1.BlockNr.CompareTo(r2.BlockNr));
            }

            /// <summary>
            /// Orders blocks by their first date, which makes the last entry of a sub-list the
            /// latest one for GetLjd.
            /// </summary>
            public void SortOnFjd()
            {
                this.Sort((r1, r2) => r1.Fjd.CompareTo(r2.Fjd));
            }

            public ListBlockIndex BloxSubList(int assetId)
            {
                // Uses the widest possible date range, so every block assigned to assetId is
                // returned, in list order.
                return this.BloxSubList(assetId, new CobraDateTimeRecordstatus(0UL), new CobraDateTimeRecordstatus(ulong.MaxValue));
            }

            public ListBlockIndex BloxSubList(int assetId, CobraDateTimeRecordstatus fjd, CobraDateTimeRecordstatus ljd)
            {
                // A block is kept if it belongs to assetId and its date range overlaps the range
                // fjd to ljd. An Ljd with raw value 0 counts as open-ended. For example, with fjd
                // 100 and ljd 200, a block spanning 150 to 250 is kept, and one spanning 50 to 90
                // is dropped.
                List<RecBlockIndex> list4Id = this.FindAll(r => r.assetId.Equals(assetId) && r.Fjd < ljd && (r.Ljd > fjd || r.Ljd.raw == 0));
                // The sub-list holds the same RecBlockIndex objects as this list, so changing an
                // element through it changes this list too.
                ListBlockIndex sl = new ListBlockIndex(this.bloxdbname);

                foreach (RecBlockIndex rbi in list4Id)
                    sl.Add(rbi);

                return sl;
            }

            /// <summary>
            /// Returns the blocks assetId should use to write rexNeeded dilution records. When the
            /// current blocks are too few, they are detached from the asset and a fresh, contiguous
            /// run of new block numbers is appended.
            /// </summary>
            public ListBlockIndex GetDilutionsBloxList4Writing(int assetId, int rexNeeded, Globs globs)
            {
                ListBlockIndex blox = BloxSubList(assetId);
                // For example, with rexNeeded 250 and 100 records per block, Math.Ceiling(2.5)
                // gives 3. With rexNeeded 0 this gives 0, so no blocks are added.
                int bloxNeeded = (int)Math.Ceiling(rexNeeded * 1.0 / globs.DilutionRexPerBlock);

                if (bloxNeeded > blox.Count)
                {
                    // Setting assetId to 0 removes these blocks from later BloxSubList results for
                    // this asset. They stay in the list under asset 0.
                    foreach (RecBlockIndex bx in blox)
                        bx.assetId = 0;

                    // New block numbers start at Count, which matches the next free number only
                    // while the existing block numbers run from 0 to Count-1. With Count 10 and 3
                    // blocks needed, blocks 10, 11 and 12 are added.
                    int blockNrStart = Count;
                    int blockNrMax = blockNrStart + bloxNeeded;

                    // handle new blocks
                    for (int blockNr = blockNrStart; blockNr < blockNrMax; blockNr++)
                    {
                        RecBlockIndex rbi = new RecBlockIndex(blockNr, assetId);
                        Add(rbi);
                    }
                }

                // Queries the list again so the result contains only the newly added blocks when
                // growth happened, or the unchanged existing blocks otherwise.
                return BloxSubList(assetId);
            }

            /// <summary>
            /// Works like GetDilutionsBloxList4Writing, but divides by globs.ICHRexPerBlock to get
            /// the number of blocks needed.
            /// </summary>
            public ListBlockIndex GetICHBloxList4Writing(int assetId, int rexNeeded, Globs globs)
            {
                ListBlockIndex blox = BloxSubList(assetId);
                int bloxNeeded = (int)Math.Ceiling(rexNeeded * 1.0 / globs.ICHRexPerBlock);

                if (bloxNeeded > blox.Count)
                {
                    foreach (RecBlockIndex bx in blox)
                        bx.assetId = 0;

                    int blockNrStart = Count;
                    int blockNrMax = blockNrStart + bloxNeeded;

                    // handle new blocks
                    for (int blockNr = blockNrStart; blockNr < blockNrMax; blockNr++)
                    {
                        RecBlockIndex rbi = new RecBlockIndex(blockNr, assetId);
                        Add(rbi);
                    }
                }
                
                return BloxSubList(assetId);
            }

            /// <summary>
            /// Works like GetDilutionsBloxList4Writing, but divides by globs.PriceRexPerBlock to
            /// get the number of blocks needed.
            /// </summary>
            public ListBlockIndex GetPriceBloxList4Writing(int assetId, int rexNeeded, Globs globs)
            {
                ListBlockIndex blox = BloxSubList(assetId);
                int bloxNeeded = (int)Math.Ceiling(rexNeeded * 1.0 / globs.PriceRexPerBlock);

                if (bloxNeeded > blox.Count)
                {
                    foreach (RecBlockIndex bx in blox)
                        bx.assetId = 0;

                    int blockNrStart = Count;
                    int blockNrMax = blockNrStart + bloxNeeded;

                    // handle new blocks
                    for (int blockNr = blockNrStart; blockNr < blockNrMax; blockNr++)
                    {
                        RecBlockIndex rbi = new RecBlockIndex(blockNr, assetId);
                        Add(rbi);
                    }
                }                
                return BloxSubList(assetId);
            }

            /// <summary>
            /// Returns the Ljd of whichever block comes last in the list's current order. Sort with
            /// SortOnFjd first if the latest block is wanted.
            /// </summary>
            public CobraDateTimeRecordstatus GetLjd(int assetId)
            {
                ListBlockIndex blox = BloxSubList(assetId, new CobraDateTimeRecordstatus(0UL), new CobraDateTimeRecordstatus(ulong.MaxValue));
                // If assetId has no blocks, Count is 0 and the index -1 throws
                // ArgumentOutOfRangeException.
                return blox[blox.Count - 1].Ljd;
            }

            /// <summary>
            /// Block numbers are returned in list order and are not sorted.
            /// </summary>
            public List<int> getBlockNrs(int assetId)
            {
                ListBlockIndex blox = BloxSubList(assetId);
                List<int> blockNrs = new List<int>();

                foreach (RecBlockIndex bx in blox)
                    blockNrs.Add(bx.BlockNr);

                return blockNrs;
            }
        }

        internal partial class ListAssetIndex : List<RecAssetIndex>
        {
            /// <summary>
            /// Raised once per asset record written by Save, before that asset's block entries are
            /// written.
            /// </summary>
            internal event ProgressIncrementedEventHandler ProgressIncremented;

            /// <summary>
            /// The comparer used by every binary search in this list. Results are correct only
            /// while the list is sorted in the order this comparer expects.
            /// </summary>
            AssetComparer ac = new AssetComparer();
            /// <summary>
            /// The asset index always uses the price file name, with no variant for dilutions or
            /// ICH.
            /// </summary>
            string fileextension = ".price.index.cobra";

            /// <summary>
            /// Returns the index of the match. If there is none, it returns the bitwise complement
            /// of the insertion point, which is a negative number, as List.BinarySearch does.
            /// </summary>
            public int FindAssetIndex(RecAssetIndex findRec)
            {
                return BinarySearch(findRec, ac);
            }

            /// <summary>
            /// Returns null when there is no match, instead of a negative index.
            /// </summary>
            public RecAssetIndex FindAssetObject(RecAssetIndex findRec)
            {
                int matchIndex = BinarySearch(findRec, ac);
                if (matchIndex < 0) return null;
                return this[matchIndex];
            }

            public void SortOnassetId()
            {
                this.Sort((r1, r2) => r1.AssetId.CompareTo(r2.AssetId));
            }

            /// <summary>
            /// The file layout is an Int32 record count, then for each asset: AssetId,
            /// RexNoPadding, two Int64 DateTime.ToBinary values, RexNoVol, RexPopulated, an Int32
            /// block count and that many marshaled RecBlockIndex records. Save writes the same
            /// order, so the two methods must change together.
            /// </summary>
            public void Load(string path)
            {
                    path = path + fileextension;
                    using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                    using (BinaryReader br = new BinaryReader(fs))
                    {
                        int structSize = Marshal.SizeOf(typeof(RecBlockIndex));
                        int allrecs = br.ReadInt32();

                        byte[] buffer = new byte[structSize];
                        GCHandle pinnedPacket;

                        // The list is cleared only after the file opened successfully. A missing
                        // file throws first and leaves the current entries in place.
                        Clear();

                        for (int i = 0; i < allrecs; i++)
                        {
                            RecAssetIndex rec = new RecAssetIndex();

                            rec.AssetId = br.ReadInt32();
                            rec.RexNoPadding = br.ReadInt32();

                            long ticks = br.ReadInt64();

                            // The mask removes the two Kind bits that DateTime.ToBinary keeps in
                            // the top of the value, so only the tick count is checked against
                            // MaxValue. Negative values, which have bit 63 set, and out-of-range
                            // tick counts both fall back to the current UTC time.
                            if (ticks < DateTime.MinValue.Ticks || (ticks & 0x3FFFFFFFFFFFFFFF) > DateTime.MaxValue.Ticks)
                            {
                                rec.LastUpdated = DateTime.UtcNow;
                            }
                            else
                            {
                                try
                                {
                                    // FromBinary can still throw on values that pass the range
                                    // check. The catch below replaces such a value with UtcNow
                                    // instead of failing the whole load.
                                    rec.LastUpdated = DateTime.FromBinary(ticks);
                                }
                                catch
                                {  
                                    rec.LastUpdated = DateTime.UtcNow;
                                }
                            }

                            // The second timestamp is checked and repaired with the same rules as
                            // LastUpdated.
                            ticks = br.ReadInt64();

                            if (ticks < DateTime.MinValue.Ticks || (ticks & 0x3FFFFFFFFFFFFFFF) > DateTime.MaxValue.Ticks)
                            {
                                rec.LastUpdatedHistoryOrDilution = DateTime.UtcNow;
                            }
                            else
                            {
                                try
                                {
                                    rec.LastUpdatedHistoryOrDilution = DateTime.FromBinary(ticks);
                                }
                                catch
                                {
                                    rec.LastUpdatedHistoryOrDilution = DateTime.UtcNow;
                                }
                            }


                            rec.RexNoVol = br.ReadInt32();
                            rec.RexPopulated = br.ReadInt32();

                            // get block indexes
                            int bx4asset = br.ReadInt32();

                            // Each block entry is exactly structSize bytes. ReadBytes returns a
                            // new array, which is pinned only for the PtrToStructure call and
                            // freed straight away.
                            for (int j = 0; j < bx4asset; j++)
                            {
                                RecBlockIndex bi = new RecBlockIndex();

                                pinnedPacket = GCHandle.Alloc(br.ReadBytes(structSize), GCHandleType.Pinned);
                                Marshal.PtrToStructure(pinnedPacket.AddrOfPinnedObject(), bi);

                                pinnedPacket.Free();

                                rec.Blox.Add(bi);
                            }

                            this.Add(rec);
                        }
                    }
            }

            public void Save(string path)
            {
                Save(path, "");
            }

            /// <summary>
            /// Sorts the list in place before writing, so the in-memory order changes too. A file
            /// loaded later comes back in sorted order, ready for binary search.
            /// </summary>
            public void Save(string path, string journalName)
            {

                this.SortOnassetId();  // sorting necessary for later binarysearch

                int structSize = Marshal.SizeOf(typeof(RecBlockIndex));
                Byte[] buffer = new byte[structSize];
                GCHandle pinnedPacket = GCHandle.Alloc(buffer, GCHandleType.Pinned);

                // With a non-empty journalName, the data is written to a separate file next to the
                // main index file rather than over it.
                path = path + fileextension + journalName;

                try
                {
                // FileMode.Create truncates any existing file. WriteThrough asks the OS to write
                // to the device rather than keep the data in its cache.
                using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None, 65535, FileOptions.WriteThrough))
                using (BinaryWriter bw = new BinaryWriter(fs))
                {
                        // The leading record count lets Load know how many asset records to read.
                        bw.Write(this.Count);
                        foreach (RecAssetIndex rec in this)
                        {
                            bw.Write(rec.AssetId);
                            bw.Write(rec.RexNoPadding);

                            // ToBinary keeps the DateTime Kind in the stored value, so FromBinary
                            // in Load can restore it.
                            bw.Write(rec.LastUpdated.ToBinary());

                            bw.Write(rec.LastUpdatedHistoryOrDilution.ToBinary());

                            bw.Write(rec.RexNoVol);
                            bw.Write(rec.RexPopulated);

                            // The block count is written before the blocks, so Load knows how many
                            // fixed-size block records belong to this asset.
                            bw.Write(rec.Blox.Count);

                            if (ProgressIncremented != null) ProgressIncremented();

                            // save block indexes for this entry
                            foreach (RecBlockIndex bi in rec.Blox)
                            {

                                // Reuses the one pinned buffer for every block entry. The buffer
                                // is freed in finally even if a write throws.
                                Marshal.StructureToPtr(bi, pinnedPacket.AddrOfPinnedObject(), true);

                                bw.Write(buffer);
                            }
                        }

                    bw.Flush();
                    fs.Flush();
                }
                }
                finally
                {
                    pinnedPacket.Free();
                }
            }


            /// <summary>
            /// Returns -1 when the asset is not in the index. Otherwise it returns the asset's
            /// RexPopulated count, which can itself be 0.
            /// </summary>
            public int TotalRex(int assetId)
            {
                int totalRex = -1;
                RecAssetIndex rec = this.GetAidRec(assetId);
                if (rec != null) totalRex = rec.RexPopulated;

                return totalRex;
            }

            /// <summary>
            /// Builds a probe record that has only AssetId set and binary-searches for it with ac.
            /// It returns null when there is no match, so the list must already be sorted.
            /// </summary>
            public RecAssetIndex GetAidRec(int assetId)
            {
                var fakeEntry = new RecAssetIndex(assetId);
                int index = this.BinarySearch(fakeEntry, ac);

                RecAssetIndex possibleMatch = null;

                // BinarySearch returns a negative value when there is no match. The upper-bound
                // check is an extra guard, and possibleMatch stays null in both cases.
                if (index >= 0 && index < Count)
                    possibleMatch = this[index];

                return possibleMatch;
            }            
        }
    }
}
