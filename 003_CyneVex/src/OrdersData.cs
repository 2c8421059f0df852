/*
 * Groups string lists and string-keyed dictionaries of string lists, plus error and warning flags,
 * in one plain container.
 */
using System.Collections.Generic;

public class OrdersData
{
    public List<string> OpenA { get; set; }
    public Dictionary<string, List<string>> OrderA { get; set; }
    public List<string> Adj { get; set; }
    public bool Err { get; set; }
    public bool Warning { get; set; }
    public List<string> OpenQ { get; set; }
    public Dictionary<string, List<string>> OrderQ { get; set; }
    public List<string> OpenS { get; set; }
    public Dictionary<string, List<string>> OrderS { get; set; }
    public List<string> AdjS { get; set; }
    public List<string> Systems { get; set; }
    /// <summary>
    /// Every collection starts empty and both flags start false. A new instance holds no null
    /// collections, though the public setters can still replace any of them.
    /// </summary>
    public OrdersData()
    {
        OpenA = new List<string>();
        OrderA = new Dictionary<string, List<string>>();
        Adj = new List<string>();
        Err = false;
        Warning = false;
        OpenQ = new List<string>();
        OrderQ = new Dictionary<string, List<string>>();
        OpenS = new List<string>();
        OrderS = new Dictionary<string, List<string>>();
        AdjS = new List<string>();
        Systems = new List<string>();
    }
}
