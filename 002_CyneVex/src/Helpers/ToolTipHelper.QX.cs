/*
 * Adds the autotrader's panel help texts to the partial ToolTipHelper class, so they sit beside
 * the strategy texts and reach the same shared tooltip through AssignTooltip. All four are plain
 * static strings with no placeholders, set when the type is initialised and shown exactly as
 * written.
 */
namespace CyneVex.Helpers
{
    /// <summary>
    /// Help texts of QXAutotrader's settings and task panels (MainForm.SetToolTips).
    /// </summary>
    public partial class ToolTipHelper
    {
        public static string QXATGlobalsSettingsTooltip =
            "Global settings of the selected profile: its name, the CyneVex program and the suite it runs, " +
            "the TWS and Norgate programs, the primary exchange folder and how often unsent e-mails are retried.";

        public static string QXATOrderManagementTooltip =
            "How the loaded CyneVex orders are sent to TWS: which instruments are submitted, whether orders are " +
            "transmitted, existing orders cancelled and open orders adjusted (threshold in percent), emulated " +
            "market-on-close and cancelling day-trade limit orders before the close.";

        public static string QXATLiveTradingSettingsTooltip =
            "Connection to Interactive Brokers TWS: host, port, client id and account, the TWS login used to " +
            "restart it, and how many connection retries restart TWS or QXAutotrader.";

        /// <summary>
        /// Like the other three, this field is not readonly. Reassigning it changes only tips
        /// assigned afterwards, because AssignTooltip receives the string itself and not the field.
        /// </summary>
        public static string QXATEODTasksTooltip =
            "End-of-day tasks of the selected profile: Task 1 starts CyneVex to generate the orders, Task 2 loads " +
            "the last orders and sends them to TWS. Select the tasks and press Run, or let the scheduler run them.";
    }
}
