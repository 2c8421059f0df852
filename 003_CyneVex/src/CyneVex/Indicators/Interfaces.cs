/*
 * Declares contracts for three kinds of indicator run against one stock's data in a
 * StockDataStruct. Plain indicators return a bool and write a value to actual. Stop indicators
 * also price stops, profit targets and trailing stops for a Position. Ranking indicators return
 * one score. All three take the struct by ref, so no copy is made and the callee can change the
 * caller's data.
 */
using System;
using System.Collections.Generic;
using CyneVex.Models;
namespace CyneVex.Indicators
{
    public interface IStopIndicator
    {
        IndicatorType Type             { get; }
        int LookBack                { get; set; }
        float TopPercent            { get; }
        float BottomPercent         { get; }
        int   TopCount              { get; }
        int   BottomCount           { get; }
        bool IsComplete             { get; }
        float CalculateStopPrice(ref StockDataStruct indicator, float price);
        float CalculateStopPriceForShares(ref StockDataStruct indicator, float price, bool generatedOrders);
        float CalculateProfitPrice(ref StockDataStruct indicator, float price);
        void ReCalculateTrailStopPrice(Position pos);
        InstrumentKey CorrelationSymbol { get; }
        bool Run(ref StockDataStruct indicator, out float actual);
        /// <summary>
        /// Unlike the overload above, this one reports only a bool and takes an open Position into
        /// account.
        /// </summary>
        bool Run (ref StockDataStruct indicator, Position position);
        string Signature            { get; }
        string IndicatorTypeName    { get; }
        List<Tuple<string, string>>  PropertiesList    { get; }
    }
    public interface IIndicator
    {
        IndicatorType Type          { get; }
        int LookBack                { get; set; }
        bool IsComplete             { get; }
        float TopPercent            { get; }
        float BottomPercent         { get; }
        int TopCount                { get; }
        int BottomCount             { get; }
        float ResultValue           { get;  }
        bool Run(ref StockDataStruct indicator, out float actual);
        string Signature            { get; }
        string IndicatorTypeName    { get; }
        List<Tuple<string, string>>  PropertiesList    { get; }
        bool IsTrendPullbackSignal { get;  }

    }
    public interface IRankingIndicator
    {
        IndicatorType Type          { get; }
        int LookBack                { get; set; }
        bool IsComplete             { get; }
        /// <summary>
        /// Returns the ranking score directly rather than a bool with an out value.
        /// </summary>
        float Run(ref StockDataStruct indicator);
        string Signature            { get; }
        string IndicatorTypeName    { get; }
        List<Tuple<string, string>>  PropertiesList    { get; }
    }
}
