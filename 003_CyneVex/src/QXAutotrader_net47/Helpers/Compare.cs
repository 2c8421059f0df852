/*
 * Compares an Autotrader order report with a CyneVex order report, both HTML, and builds a
 * colour-coded summary with one button per symbol. GenerateCompareReport reads both files and
 * passes each through its own Modify method, which stores fields taken from the cells of each
 * table row as a tilde-separated list in that row's class attribute. ReadDataFromAutotrader and
 * ReadDataFromCyneVex then split those class strings into one shared dictionary of OrdersData
 * keyed by symbol. CompareAQ sums and compares both sides, and GenerateButtonStyle turns the
 * chosen colours into a striped background. The field order each Modify method writes must match
 * the indices its Read method reads. GenerateCompareFile separately embeds both raw reports into a
 * resource template and saves it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;
using System.Net;
using System.Text;

using QXAutotrader_net47.Properties;

namespace QXAutotrader_net47.Helpers
{
    /// <summary>
    /// Holds no instance fields; the two public instance methods only call the static helpers and
    /// read the static output path.
    /// </summary>
    public class Compare
    {
        /// <summary>
        /// Application base directory; GenerateCompareReport writes its modified HTML copies here
        /// and deletes them once parsing is done.
        /// </summary>
        private static readonly string outputDirectory = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Tags every Autotrader table row with "index~price~oid~caption~status~side~comment" built
        /// from its cells, and moves each table caption into a div placed just before the table. In
        /// a table whose caption contains "positions", the index comes from cell 1 and the price
        /// from cell 5; in any other table they come from cells 2 and 10. The remaining fields
        /// always come from cells 7, 4, 8 and 12. A row with too few cells gets empty fields.
        /// ReadDataFromAutotrader depends on this exact field order.
        /// </summary>
        public static string ModifyAutotraderHTML(string htmlContent)
        {
            string modifiedHtml = htmlContent;

            // Step 1: Remove the style attributes from all tags
            string stylePattern = @"\sstyle\s*=\s*""[^""]*""";
            // Only double-quoted style values match this pattern, so single-quoted or unquoted
            // style attributes stay in place.
            modifiedHtml = Regex.Replace(modifiedHtml, stylePattern, "", RegexOptions.IgnoreCase);

            // Step 2: Process each <table> tag
            string tablePattern = @"<table\b[^>]*>(?<tableContent>.*?)<\/table>";

            // Singleline lets the dot cross line breaks, and the lazy group ends each match at the
            // first closing table tag after its opening tag.
            MatchCollection tableMatches = Regex.Matches(modifiedHtml, tablePattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            // The matches are taken before any table is edited. Each table is found again by its
            // text when it is replaced at the end of the loop, so earlier replacements do not
            // disturb later matches.
            var tableList = tableMatches.Cast<Match>().ToList();

            foreach (Match tableMatch in tableList)
            {
                string tableTag = tableMatch.Value;
                string tableContent = tableMatch.Groups["tableContent"].Value;

                // Extract the caption content
                string captionPattern = @"<caption\b[^>]*>(?<captionText>.*?)<\/caption>";
                Match captionMatch = Regex.Match(tableContent, captionPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                // A table without a caption is labelled "No Caption", which becomes "No_Caption"
                // in the row class fields.
                string captionText = captionMatch.Success
                    ? captionMatch.Groups["captionText"].Value.Trim()
                    : "No Caption";

                // Add "table-caption" class to the caption
                string captionDiv = $"<div class=\"table-caption\">{captionText}</div>";

                // Remove the caption tag from the table content
                string tableContentWithoutCaption = Regex.Replace(tableContent, captionPattern, "", RegexOptions.IgnoreCase | RegexOptions.Singleline);

                // Remove caption tag from the table and insert the caption div
                string modifiedTableTag = Regex.Replace(tableTag, @"<caption\b[^>]*>.*?<\/caption>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                // The caption div goes in front of the whole table tag, so in the output it sits
                // directly above the table instead of inside it.
                string tableWithCaption = captionDiv + modifiedTableTag;

                // Step 3: Process each <tr> tag in the table content
                string trPattern = @"<tr\b([^>]*)>(?<trContent>.*?)<\/tr>";

                // Group 1 holds the raw attributes of the row's start tag. It is used below to
                // decide whether a class attribute already exists.
                MatchCollection trMatches = Regex.Matches(tableWithCaption, trPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                var trList = trMatches.Cast<Match>().ToList();

                foreach (Match trMatch in trList)
                {
                    string trTag = trMatch.Value;
                    string trAttributes = trMatch.Groups[1].Value;
                    string trContent = trMatch.Groups["trContent"].Value;

                    // Extract td values from the tr tag
                    string tdPattern = @"<td\b[^>]*>(?<tdContent>.*?)<\/td>";
                    MatchCollection tdMatches = Regex.Matches(trContent, tdPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    // Each cell's inner tags are stripped and the text is trimmed. Header cells
                    // written as th are not matched, so a header row produces an empty list and
                    // all of its fields come out empty.
                    List<string> tdValues = tdMatches.Cast<Match>().Select(m => StripHtmlTags(m.Groups["tdContent"].Value.Trim())).ToList();

                    // Check if the caption contains the word "positions"
                    bool isPositionSection = captionText.IndexOf("positions", StringComparison.OrdinalIgnoreCase) >= 0;

                    // Worked example: a row in a "Positions" table whose cell 1 is "AAPL" and cell
                    // 5 is "150.75" gets index "AAPL" and price "150". The price is floored, not
                    // rounded, so "-2.5" becomes "-3". Parsing follows the current culture, and
                    // text that does not parse leaves the price empty.
                    string trIndex = isPositionSection && tdValues.Count > 1 ? tdValues[1] : (tdValues.Count > 2 ? tdValues[2] : "");
                    string trPrice = double.TryParse(isPositionSection && tdValues.Count > 5 ? tdValues[5] : tdValues.Count > 10 ? tdValues[10] : "", out double price) ? Math.Floor(price).ToString() : "";
                    // These four cells are read at the same positions whether or not the table is
                    // a positions section.
                    string trOid = tdValues.Count > 7 ? tdValues[7] : "";
                    string trStatus = tdValues.Count > 4 ? tdValues[4] : "";
                    string trSide = tdValues.Count > 8 ? tdValues[8] : "";
                    string trComment = tdValues.Count > 12 ? tdValues[12] : "";

                    // Prepare new class string
                    string modifiedCaptionText = Regex.Replace(captionText, @"\s+", "_");
                    // ReadDataFromAutotrader reads field 0 as the symbol and field 1 as the
                    // quantity. It joins fields 2 and 5 (cells 7 and 8) into the order key, reads
                    // field 3 as the order type, field 4 as the side and field 6 as the error
                    // text. Any tilde inside a cell value shifts every field after it.
                    string classString = $"{trIndex}~{trPrice}~{trOid}~{modifiedCaptionText}~{trStatus}~{trSide}~{trComment}";

                    // Modify the <tr> tag to include the new class
                    string newTrTag;
                    // When the row already has a class, the new string is put in front of it,
                    // joined by "~ ". The old class text then becomes extra trailing fields, which
                    // the reader does not use.
                    Match classMatch = Regex.Match(trAttributes, @"class\s*=\s*""([^""]*)""", RegexOptions.IgnoreCase);
                    if (classMatch.Success)
                    {
                        string existingClasses = classMatch.Groups[1].Value;
                        string newClassValue = $"{classString}~ {existingClasses}";
                        newTrTag = Regex.Replace(trTag, @"class\s*=\s*""([^""]*)""", $"class=\"{newClassValue}\"", RegexOptions.IgnoreCase);
                    }
                    else
                    {
                        // Without an existing class, the attribute is inserted straight after the
                        // "<tr" token.
                        newTrTag = Regex.Replace(trTag, @"<tr\b", $"<tr class=\"{classString}\"", RegexOptions.IgnoreCase);
                    }

                    // Replace the old <tr> tag in the table content with the new one
                    tableWithCaption = tableWithCaption.Replace(trTag, newTrTag);
                }

                // Update the modifiedHtml with the new table content
                modifiedHtml = modifiedHtml.Replace(tableTag, tableWithCaption);
            }

            return modifiedHtml;
        }

        // Helper function to strip HTML tags
        static string StripHtmlTags(string input)
        {
            return Regex.Replace(input, "<[^>]+>", "");
        }

        /// <summary>
        /// Tags every CyneVex table row with
        /// "cell3~floor(cell2)~cell1~system~caption~orderType~cell5". The system name is taken from
        /// headings above the table. The caption is moved out into a div placed before the table.
        /// Null, empty or whitespace-only input is returned unchanged.
        /// </summary>
        public static string ModifyCyneVexHTML(string htmlContent)
        {
            if (string.IsNullOrWhiteSpace(htmlContent))
                return htmlContent;

            // Step 1: Remove style tags from all tags in the whole HTML
            htmlContent = Regex.Replace(htmlContent, @"\s*style\s*=\s*(""[^""]*""|'[^']*'|[^\s>]+)", "", RegexOptions.IgnoreCase);

            // Step 2: Find all <table> tags and process them in reverse order
            Regex tableRegex = new Regex(@"<table.*?>.*?</table>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            MatchCollection tableMatches = tableRegex.Matches(htmlContent);

            // Tables are rewritten from last to first because each rewrite uses the table's stored
            // Index with Remove and Insert. Editing a later table first leaves the offsets of all
            // earlier tables valid.
            for (int i = tableMatches.Count - 1; i >= 0; i--)
            {
                Match tableMatch = tableMatches[i];
                string tableContent = tableMatch.Value;

                // Take the system name from the 2nd-to-last <h1> tag above the table
                string contentAboveTable = htmlContent.Substring(0, tableMatch.Index);
                Regex headingRegex = new Regex(@"<h1.*?>\s*(.*?)\s*</h1>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                MatchCollection headings = headingRegex.Matches(contentAboveTable);

                string systemValueHeading = "";

                // Fewer than two headings above the table leave the system name empty. Worked
                // example: headings "System: \"Alpha\"" and "Orders" give the second-to-last
                // heading, which yields "Alpha" once the prefix, spaces and quotes are trimmed.
                if (headings.Count >= 2)
                {
                    // Get the 2nd-to-last <h1> tag content
                    string lastHeadingContent = headings[headings.Count - 2].Groups[1].Value;
                    // Strip "System: " prefix if present
                    systemValueHeading = Regex.Replace(lastHeadingContent, @"^\s*System\s*:\s*", "", RegexOptions.IgnoreCase).Trim().Trim('"', '\'');
                }

                // Extract the caption content
                Regex captionRegex = new Regex(@"<caption.*?>\s*(.*?)\s*</caption>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                Match captionMatch = captionRegex.Match(tableContent);
                string captionText = "";
                if (captionMatch.Success)
                {
                    // Here a missing caption leaves the text empty, unlike the "No Caption"
                    // fallback in the Autotrader pass.
                    captionText = captionMatch.Groups[1].Value.Trim();
                }

                // Insert a div with class "table-caption" before the table
                string captionDiv = $"<div class=\"table-caption\">{captionText}</div>";

                // Step 3: Find all <tr> tags in the table and process them
                Regex trRegex = new Regex(@"<tr.*?>.*?</tr>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                // The rows are matched in the unmodified table text and are replaced into
                // tableContent by their text further down.
                MatchCollection trMatches = trRegex.Matches(tableContent);

                foreach (Match trMatch in trMatches)
                {
                    string trTag = trMatch.Value;

                    // Extract <td> contents
                    Regex tdRegex = new Regex(@"<td.*?>\s*(.*?)\s*</td>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    MatchCollection tdMatches = tdRegex.Matches(trTag);

                    // Extract values from <td> tags
                    string td1 = tdMatches.Count > 0 ? tdMatches[0].Groups[1].Value.Trim() : "";
                    // Cell 2 is the quantity: "100.9" becomes "100", and text that does not parse
                    // becomes empty.
                    string td2 = tdMatches.Count > 1 && double.TryParse(tdMatches[1].Groups[1].Value.Trim(), out double val2) ? Math.Floor(val2).ToString() : "";
                    string td3 = tdMatches.Count > 2 ? tdMatches[2].Groups[1].Value.Trim() : "";

                    // Process td5 conditionally
                    string td5 = "";
                    // Cell 5 (index 4) is kept only for tables whose caption contains "new" in any
                    // letter case. For all other tables the last field stays empty.
                    if (captionText.ToLower().Contains("new"))
                    {
                        td5 = tdMatches.Count > 4 ? tdMatches[4].Groups[1].Value.Trim() : "";
                    }

                    string td6 = tdMatches.Count > 5 ? tdMatches[5].Groups[1].Value.Trim() : "";

                    // Maps the order-type text in cell 6 (index 5) to a short code by an exact,
                    // case-insensitive match, so "On Stop" becomes "STP". Any other text, such as
                    // "stop", leaves the field empty.
                    var OrderTypeMapping = new Dictionary<string, string>
                {
                    {"limit", "LMT"},
                    {"on open", "MKT"},
                    {"on close", "MOC"},
                    {"on stop", "STP"}
                };

                    string normalizedInput = td6.ToLower();
                    if (OrderTypeMapping.ContainsKey(normalizedInput))
                    {
                        td6 = OrderTypeMapping[normalizedInput];
                    }
                    else
                    {
                        td6 = "";
                    }

                    // Replace spaces in captionText
                    string modifiedCaptionText = captionText.Replace(" ", "_");

                    // Construct new class string
                    string classString = td3 + "~" + td2 + "~" + td1 + "~" + systemValueHeading + "~" + modifiedCaptionText + "~" + td6 + "~" + td5;

                    // Add the new class to the <tr> tag
                    string modifiedTrTag = AddClassToTr(trTag, classString);

                    // Replace the <tr> tag within the table content
                    tableContent = tableContent.Replace(trTag, modifiedTrTag);
                }

                // Remove the <caption> element
                tableContent = captionRegex.Replace(tableContent, "");

                // Build the new content with the div and the modified table
                string newTableContent = captionDiv + tableContent;

                // Replace the table in the HTML content
                htmlContent = htmlContent.Remove(tableMatch.Index, tableMatch.Length);
                htmlContent = htmlContent.Insert(tableMatch.Index, newTableContent);
            }

            return htmlContent;
        }

        // Helper function to add or modify the class attribute in the <tr> tag
        static string AddClassToTr(string trHtml, string classString)
        {
            int trStartTagIndex = trHtml.IndexOf("<tr", StringComparison.OrdinalIgnoreCase);
            int trEndTagIndex = trHtml.IndexOf('>', trStartTagIndex);

            if (trStartTagIndex == -1 || trEndTagIndex == -1)
                return trHtml;

            string trStartTag = trHtml.Substring(trStartTagIndex, trEndTagIndex - trStartTagIndex + 1);

            // This check is case-sensitive and needs the exact text "class=". Other spellings go
            // to the insert branch.
            if (trStartTag.Contains("class="))
            {
                // Modify existing class attribute
                string modifiedTrStartTag = Regex.Replace(
                    trStartTag,
                    @"class\s*=\s*(\""|')([^\""']*)(\""|')",
                    m => $"class=\"{classString}~ {m.Groups[2].Value}\"",
                    RegexOptions.IgnoreCase
                );
                return trHtml.Replace(trStartTag, modifiedTrStartTag);
            }
            else
            {
                // Add a new class attribute
                string modifiedTrStartTag = trStartTag.Insert(trStartTag.Length - 1, $" class=\"{classString}\"");
                return trHtml.Replace(trStartTag, modifiedTrStartTag);
            }
        }

        /// <summary>
        /// Reads the class strings written by ModifyAutotraderHTML into per-symbol OrdersData. Open
        /// rows add to OpenA, new rows add signed quantities to OrderA under "oid/side" keys, and
        /// adjustment rows add to Adj. Error text sets Err or Warning. Several calls can fill the
        /// same dictionary because each symbol entry is created only when it is missing.
        /// </summary>
        private static void ReadDataFromAutotrader(string htmlContent, Dictionary<string, OrdersData> data)
        {
            // Only rows whose class value is in double quotes are read, and both Modify methods
            // always write double quotes.
            string trPattern = @"<tr[^>]*class=""([^""]*)""[^>]*>.*?<\/tr>";

            MatchCollection trMatches = Regex.Matches(htmlContent, trPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);

            foreach (Match trMatch in trMatches)
            {
                string[] classValues = trMatch.Groups[1].Value.Split('~');

                // Rows with fewer than seven fields are skipped, for example rows whose class was
                // not written by the Modify pass.
                if (classValues.Length < 7)
                {
                    continue;
                }

                // Parse values from the class attribute
                string sym = classValues[0];
                string qty = classValues[1];
                // The order key is "column7/column8" and is compared against the CyneVex system
                // key in CompareArrays.
                string optionalField = classValues[2] + "/" + classValues[5];
                // The order-type checks below are substring tests on the caption. A caption can
                // match more than one of them, and then the row is recorded in each matching
                // bucket.
                string orderType = classValues[3].Replace('_', ' ');
                string orderSide = classValues[4];
                string err = classValues[6];

                if (!data.ContainsKey(sym))
                {
                    data[sym] = new OrdersData();
                }
                OrdersData element = data[sym];

                // Decodes entities, trims, and removes non-breaking spaces so that a cell holding
                // only "&nbsp;" counts as empty.
                err = System.Net.WebUtility.HtmlDecode(err ?? "").Trim().Replace("\u00A0", string.Empty);


                // Text of one character is ignored. Text containing digits followed by "=>", such
                // as "12 => rejected", marks an error. Any other text, such as "info", marks a
                // warning.
                if (!string.IsNullOrEmpty(err) && err.Length>1)
                {
                    if (Regex.IsMatch(err, @"\d+\s*=>"))
                        element.Err = true;
                    else
                        element.Warning = true;
                    
                    
                }

                if (orderType.ToLower().Contains("open"))
                {
                    // Quantities are stored as text and parsed only when summed. Text that is not
                    // an integer counts as zero.
                    element.OpenA.Add(qty);
                }
                if (orderType.ToLower().Contains("new"))
                {
                    if (!string.IsNullOrEmpty(err) && err.ToLower().Contains("skipped adj. ["))
                    {
                        // Example: the error text "Skipped adj. [-25]" replaces the quantity with
                        // "25". The sign is then reapplied from the side below.
                        Match adjMatch = Regex.Match(err, @"\[([+-]?\d+)\]");
                        if (adjMatch.Success)
                        {
                            qty = adjMatch.Groups[1].Value.Replace("+", "").Replace("-", "");
                        }
                    }
                    if (!element.OrderA.ContainsKey(optionalField)) element.OrderA[optionalField] = new List<string>();
                    // SELL quantities are stored negative and all others positive. The list keeps
                    // row order, and CompareArrays compares lists by order as well as content.
                    if (orderSide.Equals("SELL", StringComparison.OrdinalIgnoreCase)) element.OrderA[optionalField].Add("-" + qty); else element.OrderA[optionalField].Add(qty);
                }
                if (orderType.ToLower().Contains("cancelled"))
                {
                    // Cancelled orders only create an empty key, which makes CompareArrays require
                    // a CyneVex entry under that key. Keys containing "broker" are left out.
                    if (!optionalField.ToLower().Contains("broker"))
                    {
                        if (!element.OrderA.ContainsKey(optionalField)) element.OrderA[optionalField] = new List<string>();
                    }
                }
                // Any adjustment row also gives the symbol the warning colour in CompareAQ. It
                // also makes CheckEmptyAutotrader false for that symbol.
                if (orderType.ToLower().Contains("adjustment"))
                {
                    if (orderSide.Equals("SELL", StringComparison.OrdinalIgnoreCase))
                        element.Adj.Add("-" + qty);
                    else
                        element.Adj.Add(qty);
                }
            }
        }

        /// <summary>
        /// Reads the class strings written by ModifyCyneVexHTML into the same per-symbol
        /// dictionary. Open rows add to OpenQ, new rows add to OrderQ under
        /// "system/orderType/cell5" keys, and every key is recorded once in Systems.
        /// </summary>
        private static void ReadDataFromCyneVex(string htmlContent, Dictionary<string, OrdersData> data)
        {
            string trPattern = @"<tr[^>]*class=""([^""]*)""[^>]*>.*?<\/tr>";

            MatchCollection trMatches = Regex.Matches(htmlContent, trPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);

            foreach (Match trMatch in trMatches)
            {
                string[] classValues = trMatch.Groups[1].Value.Split('~');

                if (classValues.Length < 7)
                {
                    continue;
                }

                // Parse values from the class attribute
                string sym = classValues[0];
                if (sym.Trim().Length<0)
                    return;
  
                string qty = classValues[1];
                string orderSide = classValues[2];
                string systemVal= classValues[3] + "/" + classValues[5] + "/" + classValues[6];
                string orderType = classValues[4].Replace('_', ' ');

                if (!data.ContainsKey(sym))
                {
                    data[sym] = new OrdersData();
                }
                OrdersData element = data[sym];

                // Modify QUANTITY based on the conditions
                if (orderSide.Equals("Short", StringComparison.OrdinalIgnoreCase) ||
                    orderSide.Equals("Short Entry", StringComparison.OrdinalIgnoreCase) || 
                    orderSide.Equals("Long Exit", StringComparison.OrdinalIgnoreCase)           
                    )
                {
                    qty = "-" + qty;
                }

                if (orderType.ToLower().Contains("open")) { element.OpenQ.Add(qty); }

                if (orderType.ToLower().Contains("new"))
                {
                    if (!element.OrderQ.ContainsKey(systemVal))
                    {
                        element.OrderQ[systemVal] = new List<string>();
                    }
                    element.OrderQ[systemVal].Add(qty);
                }

                // Update systems list
                if (!string.IsNullOrEmpty(systemVal) && !element.Systems.Contains(systemVal)) {
                    
                    element.Systems.Add(systemVal);
                }
            }
        }

        /// <summary>
        /// Builds the report document with one button per symbol, in sorted order. Each button can
        /// carry several colours: red for an error, slate for a warning or adjustment, and green or
        /// red for whether the net totals match. Brown marks any Autotrader key with more than one
        /// order, and blue marks a failed CompareArrays check. A symbol with data on only one side
        /// gets a single colour instead. totalCount goes up once for each button written.
        /// </summary>
        public static string CompareAQ(Dictionary<string, OrdersData> data,ref int totalCount)
        {
            StringBuilder htmlContent = new StringBuilder();

            // HTML head and other structure
            htmlContent.AppendLine("<html>");
            htmlContent.AppendLine("<head><style>");
            htmlContent.AppendLine(".item-button { margin: 5px; padding: 10px; border: 1px solid black; cursor: pointer; }");
            htmlContent.AppendLine(".table-caption { font-weight: bold; margin-top: 20px; margin-bottom: 10px; }");
            htmlContent.AppendLine("</style></head>");
            htmlContent.AppendLine("<body>");
            htmlContent.AppendLine("<h1>Order Comparison Report</h1>");
            htmlContent.AppendLine("<div id='itemList'>");

            // Sort and iterate over dictionary data
            data = data.OrderBy(kvp => kvp.Key).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            foreach (string symbol in data.Keys)
            {
                // Symbols holding any character other than word characters, dots or whitespace are
                // skipped. "BRK.B" is kept, while "BRK-B" or "a/b" are dropped.
                if (Regex.IsMatch(symbol, @"[^\w.\s]"))
                    continue;

                if (string.IsNullOrWhiteSpace(symbol))
                    continue;

                OrdersData itemData = data[symbol];
                if (itemData == null) continue;
                
                // Calculate conditions for styles
                bool flagOrderDoubledDouble = itemData.OrderA.Values.Any(orderList => orderList != null && orderList.Count > 1);


                int sumOpenA = FindSumQuantity(itemData.OpenA);
                int sumAdjustmentA = FindSumQuantity(itemData.Adj);
                int sumOpenQ = FindSumQuantity(itemData.OpenQ);
                int sumAutotraderOrder = FindSumQuantityOrders(itemData.OrderA);
                int sumCyneVexRecordsOrder = FindSumQuantityOrders(itemData.OrderQ);

                bool errColor = itemData.Err;
                bool warningColor = itemData.Warning;
                bool adjColor = itemData.Adj.Count>0;

                // Save colors in list
                List<string> styleColors = new List<string>();
                if (errColor) styleColors.Add("#FF0000");
                if (warningColor | adjColor) styleColors.Add("#40728bff");

                // Worked example: OpenA [100], Adj [-20] and OrderA [-30] give 50. OpenQ [50] with
                // no CyneVex orders also gives 50, so the symbol is green. Absolute values are
                // compared, so -50 against 50 is green as well.
                if (Math.Abs(sumOpenA + sumAdjustmentA + sumAutotraderOrder) == Math.Abs(sumOpenQ + sumCyneVexRecordsOrder))
                    styleColors.Add("#008000");
                else styleColors.Add("#FF0000");

                if (flagOrderDoubledDouble) styleColors.Add("#8B4513");

                if (!CompareArrays(itemData.OrderA, itemData.OrderQ, "AQ")) styleColors.Add("#0000FF");

                // A symbol with data on only one side loses all other colours. It is shown light
                // green when its net total is zero, and otherwise purple for Autotrader only or
                // orange for CyneVex only. The Autotrader-empty check runs last, so it decides
                // when both sides are empty.
                if (CheckEmptyCyneVex(itemData))
                {
                    int sumAQ = sumOpenA + sumAdjustmentA + sumAutotraderOrder;

                    styleColors.Clear();
                    styleColors.Add(sumAQ == 0 && sumAutotraderOrder == 0 ? "#90EE90" : "#800080");
                }

                if (CheckEmptyAutotrader(itemData))
                {
                    int sumAQ = sumOpenQ + sumCyneVexRecordsOrder;

                    styleColors.Clear();
                    styleColors.Add(sumAQ == 0 && sumCyneVexRecordsOrder == 0 ? "#90EE90" : "#FFA500");
                }

                // styleColors always holds at least one colour at this point, so
                // GenerateButtonStyle does not throw here.
                string style = GenerateButtonStyle(styleColors);

                // After the filter above, the symbol cannot contain quotes or angle brackets when
                // it is put into the title and the button text.
                htmlContent.AppendLine($"<button class='item-button'  style='{style}' title='Symbol: {symbol}'>{symbol} + [{data[symbol].Systems.Count}]</button>");

                totalCount++;  // Increment total count of processed items
            }

            htmlContent.AppendLine("</div>");
            htmlContent.AppendLine("</body>");
            htmlContent.AppendLine("</html>");


            string filePath = Path.Combine(outputDirectory, "compareAQ.html");

            return htmlContent.ToString();
        }


        /// <summary>
        /// Turns the colours into equal, hard-edged stripes. Two colours give step 50: "#FF0000 0%,
        /// #FF0000 50%, #008000 50%, #008000 100%". A null or empty list throws ArgumentException.
        /// </summary>
        public static string GenerateButtonStyle(List<string> colors)
        {
            // Check if colors is provided and is non-empty
            string gradient;
            if (colors != null && colors.Any())
            {
                double step = 100.0 / colors.Count;
                var gradientColors = colors.Select((color, index) => $"{color} {index * step}%, {color} {(index + 1) * step}%");
                gradient = $"linear-gradient(to right, {string.Join(", ", gradientColors)})";
            }
            else
            {
                throw new ArgumentException("Colors must be a non-empty list or a single color string.");
            }

            // Create the CSS style string
            StringBuilder style = new StringBuilder();
            style.Append($"background: {gradient}; ");
            style.Append("color: #fff; ");
            style.Append("font-weight: bold; ");
            style.Append("margin: 5px; ");
            style.Append("padding: 10px; ");
            style.Append("border: none; ");
            style.Append("border-radius: 5px; ");
            style.Append("cursor: pointer;");

            return style.ToString();
        }


        /// <summary>
        /// Entries that are not integers, such as "", "-" or "1.5", add zero. LINQ's integer Sum is
        /// checked, so a total out of int range throws OverflowException.
        /// </summary>
        private static int FindSumQuantity(List<string> quantities)
        {
            return quantities.Sum(q => int.TryParse(q, out int val) ? val : 0);
        }

        /// <summary>
        /// Adds up the quantities of all keys together, so the key structure plays no part in this
        /// total.
        /// </summary>
        private static int FindSumQuantityOrders(Dictionary<string, List<string>> orders)
        {
            int sum = 0;
            foreach (var kvp in orders)
            {
                sum += kvp.Value.Sum(o => int.TryParse(o, out int val) ? val : 0);
            }
            return sum;
        }

        /// <summary>
        /// A key created by a cancelled row has an empty list but still counts as Autotrader data,
        /// because only the number of keys is tested here.
        /// </summary>
        private static bool CheckEmptyAutotrader(OrdersData element)
        {
            return element.OrderA.Count == 0 && element.OpenA.Count == 0 && element.Adj.Count==0;
        }

        private static bool CheckEmptyCyneVex(OrdersData element)
        {
            return element.OrderQ.Count == 0 && element.OpenQ.Count == 0;
        }

        /// <summary>
        /// Keys of orderQ are merged by dropping their last '/' segment, so "S/LMT/x" and "S/LMT/y"
        /// pool into "S/LMT". Only keys present in orderA are checked. The lists must match in both
        /// order and content, and extra CyneVex keys are ignored.
        /// </summary>
        static bool CompareArrays(Dictionary<string, List<string>> orderA, Dictionary<string, List<string>> orderQ, string type)
        {
            var combinedOrderQ = new Dictionary<string, List<string>>();


            // Process orderQ by combining keys
            foreach (var key in orderQ.Keys)
            {
                string[] parts = key.Split('/');
                // A key without '/' is used whole. Keys built by ReadDataFromCyneVex always have
                // two slashes, so their last segment is always dropped.
                string baseSystem = parts.Length > 1 ? string.Join("/", parts.Take(parts.Length - 1)) : key;

                if (!combinedOrderQ.ContainsKey(baseSystem))
                    combinedOrderQ[baseSystem] = new List<string>();

                combinedOrderQ[baseSystem].AddRange(orderQ[key]);
            }

            // Compare combined arrays from orderA and combinedOrderQ
            foreach (string key in orderA.Keys)
            {
                // Example: OrderA {"Alpha/LMT": ["100"]} matches OrderQ {"Alpha/LMT/x": ["100"]}.
                // Adding "Alpha/LMT/y": ["50"] pools them to [100, 50], which no longer matches.
                // An empty OrderA always returns true.
                if (!combinedOrderQ.ContainsKey(key) || !orderA[key].SequenceEqual(combinedOrderQ[key]))
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Returns either the report HTML or a plain error message. Each failing step logs to the
        /// console and returns its message early, so callers tell the two apart only by the text.
        /// The modified copies are written to outputDirectory and then deleted. Parsing reads the
        /// in-memory strings, not those files. A failure to delete is only logged.
        /// </summary>
        public string GenerateCompareReport(string filePathAutotrader, string filePathCyneVex)
        {
            // Check if files exist
            if (!File.Exists(filePathAutotrader))
            {
                string errorMsg = $"Autotrader HTML file does not exist at path: {filePathAutotrader}";
                Console.WriteLine(errorMsg);
                return errorMsg;
            }

            if (!File.Exists(filePathCyneVex))
            {
                string errorMsg = $"CyneVex HTML file does not exist at path: {filePathCyneVex}";
                Console.WriteLine(errorMsg);
                return errorMsg;
            }

            // Read HTML files
            string originalAutotraderHtml;
            string originalCyneVexHtml;
            try
            {
                originalAutotraderHtml = File.ReadAllText(filePathAutotrader);
                originalCyneVexHtml = File.ReadAllText(filePathCyneVex);
            }
            catch (Exception ex)
            {
                string errorMsg = "Error reading HTML files: " + ex.Message;
                Console.WriteLine(errorMsg);
                return errorMsg;
            }

            // Modify Autotrader HTML and save it as the modified version
            string modifiedAutotraderHtml = ModifyAutotraderHTML(originalAutotraderHtml);
            string modifiedAutotraderFile = Path.Combine(outputDirectory, "modified-autotrader.html");
            try
            {
                File.WriteAllText(modifiedAutotraderFile, modifiedAutotraderHtml);
                Console.WriteLine($"Modified Autotrader HTML saved at: {modifiedAutotraderFile}");
            }
            catch (Exception ex)
            {
                string errorMsg = "Error writing modified Autotrader HTML file: " + ex.Message;
                Console.WriteLine(errorMsg);
                return errorMsg;
            }

            // Modify CyneVex HTML and save it as the modified version
            string modifiedCyneVexHtml = ModifyCyneVexHTML(originalCyneVexHtml);
            string modifiedCyneVexFile = Path.Combine(outputDirectory, "modified-cyneVex.html");
            try
            {
                File.WriteAllText(modifiedCyneVexFile, modifiedCyneVexHtml);
                Console.WriteLine($"Modified CyneVex HTML saved at: {modifiedCyneVexFile}");
            }
            catch (Exception ex)
            {
                string errorMsg = "Error writing modified CyneVex HTML file: " + ex.Message;
                Console.WriteLine(errorMsg);
                return errorMsg;
            }

            // Parse the modified HTML contents
            var dataDictionary = new Dictionary<string, OrdersData>();
            try
            {
                // Autotrader rows are read first and CyneVex rows second, both into the same
                // per-symbol dictionary, so each symbol holds both sides.
                ReadDataFromAutotrader(modifiedAutotraderHtml, dataDictionary);
                ReadDataFromCyneVex(modifiedCyneVexHtml, dataDictionary);
                Console.WriteLine("Data parsing completed successfully.");
            }
            catch (Exception ex)
            {
                string errorMsg = "Error parsing HTML content: " + ex.Message;
                Console.WriteLine(errorMsg);
                return errorMsg;
            }

            // Delete the modified HTML files after parsing
            try
            {
                File.Delete(modifiedAutotraderFile);
                File.Delete(modifiedCyneVexFile);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error deleting files {ex}");
            }

            // Passed by ref so that CompareAQ can report how many buttons it wrote.
            int totalCount = 0;
            // Generate comparison summary and HTML output
            string finalHtml = $@"<table role=""presentation"" cellpadding=""4"" cellspacing=""0"" border=""0"" style=""margin:8px 16px; border:1px solid #ddd; border-radius:6px;"">
                                  <tr>
                                    <td style=""white-space:nowrap; padding:4px 12px; font-size:12px; line-height:1.2; border-right:1px solid #eee;"">
                                      <span style=""display:inline-block;width:16px;height:16px;background:#008000;border-radius:3px;vertical-align:middle;margin-right:6px;""></span>
                                      Quantity is equal
                                    </td>
                                    <td style=""white-space:nowrap; padding:4px 12px; font-size:12px; line-height:1.2; border-right:1px solid #eee;"">
                                      <span style=""display:inline-block;width:16px;height:16px;background:#90EE90;border-radius:3px;vertical-align:middle;margin-right:6px;""></span>
                                      Self-closing order
                                    </td>
                                    <td style=""white-space:nowrap; padding:4px 12px; font-size:12px; line-height:1.2; border-right:1px solid #eee;"">
                                      <span style=""display:inline-block;width:16px;height:16px;background:#FF0000;border-radius:3px;vertical-align:middle;margin-right:6px;""></span>
                                      Quantity is not equal or has error message
                                    </td>
                                    <td style=""white-space:nowrap; padding:4px 12px; font-size:12px; line-height:1.2; border-right:1px solid #eee;"">
                                      <span style=""display:inline-block;width:16px;height:16px;background:#40728bff;border-radius:3px;vertical-align:middle;margin-right:6px;""></span>
                                      Warning or Info
                                    </td>
                                    <td style=""white-space:nowrap; padding:4px 12px; font-size:12px; line-height:1.2; border-right:1px solid #eee;"">
                                      <span style=""display:inline-block;width:16px;height:16px;background:#FFA500;border-radius:3px;vertical-align:middle;margin-right:6px;""></span>
                                      Only in CyneVex
                                    </td>
                                    <td style=""white-space:nowrap; padding:4px 12px; font-size:12px; line-height:1.2; border-right:1px solid #eee;"">
                                      <span style=""display:inline-block;width:16px;height:16px;background:#800080;border-radius:3px;vertical-align:middle;margin-right:6px;""></span>
                                      Only in Autotrader
                                    </td>
                                    <td style=""white-space:nowrap; padding:4px 12px; font-size:12px; line-height:1.2; border-right:1px solid #eee;"">
                                      <span style=""display:inline-block;width:16px;height:16px;background:#0000FF;border-radius:3px;vertical-align:middle;margin-right:6px;""></span>
                                      Wrong orderType
                                    </td>
                                    <td style=""white-space:nowrap; padding:4px 12px; font-size:12px; line-height:1.2;"">
                                      <span style=""display:inline-block;width:16px;height:16px;background:#8B4513;border-radius:3px;vertical-align:middle;margin-right:6px;""></span>
                                      Doubled orders
                                    </td>
                                  </tr>
                                </table>";
            try
            {
                // CompareAQ returns a complete html document, so the result puts the legend table
                // before its opening html tag and the total after its closing tag.
                finalHtml += CompareAQ(dataDictionary, ref totalCount);
            }
            catch (Exception ex)
            {
                string errorMsg = "Error during comparison and HTML generation: " + ex.Message;
                Console.WriteLine(errorMsg);
                return errorMsg;
            }

            finalHtml += $"<p>Total Count: {totalCount}</p>";


            return finalHtml;

        }
        /// <summary>
        /// Returns the path of the saved file, or an error message if either file cannot be read.
        /// There is no separate existence check: a missing file surfaces as a read error. The raw
        /// text of both reports replaces every "{{autotraderHtml}}" and "{{cyneVexHtml}}"
        /// placeholder in the resource template.
        /// </summary>
        public string GenerateCompareFile(string filePathAutotrader, string filePathCyneVex)
        {

           

            // Read HTML files
            string originalAutotraderHtml;
            string originalCyneVexHtml;
            try
            {
                originalAutotraderHtml = File.ReadAllText(filePathAutotrader);
                originalCyneVexHtml = File.ReadAllText(filePathCyneVex);
            }
            catch (Exception ex)
            {
                string errorMsg = "Error reading HTML files: " + ex.Message;
                Console.WriteLine(errorMsg);
                return errorMsg;
            }

            // Retrieve the template from resources
            var templateContent = Resources.CompareTemplate;

            // Replace placeholders in the template with the actual content
            var modifiedTemplate = templateContent
                .Replace("{{autotraderHtml}}", originalAutotraderHtml)
                .Replace("{{cyneVexHtml}}", originalCyneVexHtml);

            // Save the modified template
            string folderPath = "QXAutotrader Trading Summary";
            // This relative folder is resolved against the current working directory, not
            // outputDirectory. Creating it is outside any try block, so a failure here reaches the
            // caller as an exception.
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            // The timestamp goes down to the second, so two calls within the same second write to
            // the same path and the second overwrites the first.
            string filePath = Path.Combine(folderPath, $"Orders-Compare-{DateTime.Now:yyyy-MM-dd-HH-mm-ss}.html");
            try
            {
                File.WriteAllText(filePath, modifiedTemplate);
                
            }
            catch (Exception ex)
            {
                string errorMsg = "Error writing to file: " + ex.Message;
                Console.WriteLine(errorMsg);
                return errorMsg;
            }

            return filePath;
        }

    }
}
