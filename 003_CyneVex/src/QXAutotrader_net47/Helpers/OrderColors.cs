/*
 * Hex color strings, one for each order-matching state named by its constant.
 */
namespace QXAutotrader_net47.Helpers
{
    public static class OrderColors
    {
        public const string EqualQuantity = "#008000";          // Green
        public const string SelfClosing = "#90EE90";            // Light Green
        public const string NotEqual = "#FF0000";              // Red
        public const string OnlyCyneVex = "#FFA500";           // Orange
        public const string OnlyAutotrader = "#800080";         // Purple
        public const string OnlySecretar = "#000000";           // Black
        public const string WrongOrderType = "#0000FF";         // Blue
        public const string DoubledOrders = "#8B4513";         // Brown
        /// <summary>
        /// Unlike the others, Warning has eight hex digits, so it needs a parser that accepts a
        /// four-channel color.
        /// </summary>
        public const string Warning = "#40728bff";
    }
}
