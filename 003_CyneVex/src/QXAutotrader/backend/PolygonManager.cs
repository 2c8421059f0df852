/*
 * Reads Polygon.io stock data for the opening-range logic. The REST reads build a URL from the
 * symbol, dates and API key, download it through the WebClient the caller passes in and
 * deserialize the JSON, returning null on an error instead of throwing. GetFirstBar turns
 * aggregate bars into one opening-range bar, either the first range completed in today's bars or
 * an average of past days' ranges, and relies on CollectBar to fold bars into a range. The
 * websocket side needs Start before SubscribeAggregatesPerMinuteStock and hands each message to
 * onWebsocketMessage subscribers. The API key is read at call time, so APIKey must be set before
 * any request or Start.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Windows.Forms;
using CyneVex.backend;
using CyneVex.Indicators;
using CyneVex.Models;

using NLog.LayoutRenderers.Wrappers;
using System.Drawing.Imaging;
using IBApi;
using System.Net.Http.Headers;
using NLog;

using System.Net.NetworkInformation;
using System.Security.Policy;

namespace QXAutotrader.backend
{
	internal class PolygonManager
	{
		private String apiKey = "";
		private static String polygonHolidayAPIURL = "https://api.polygon.io/v1/marketstatus/upcoming";
		private String polygonGetOptionsContract_Single_APIURL = "https://api.polygon.io/v3/reference/options/contracts/";
		private String polygonGetOptionsContracts_All_APIURL = "https://api.polygon.io/v3/reference/options/contracts?";
		private String polygonSnapshotAPIURL = "https://api.polygon.io/v3/snapshot/options/";
		private String polygonSnapshot_STOCK_APIURL = "https://api.polygon.io/v2/snapshot/";
		private String polygonSnapshot_STOCK_AGGR_APIURL = "https://api.polygon.io/v2/aggs/";

		private HttpClient webClient = new HttpClient();

		/// <summary>
		/// Carries the User-Agent header set in the constructor; the read methods take a WebClient
		/// argument, so callers can pass this one or their own.
		/// </summary>
		public WebClient WebClientwebClient { get; set; } = new WebClient();

		public String APIKey
		{
			get { return apiKey; }
			set { apiKey = value; }
		}
				
		public PolygonManager()
		{
			webClient.DefaultRequestHeaders.Add("User-Agent", "QXAutotrader");
			WebClientwebClient.Headers.Add("User-Agent", "QXAutotrader");
			
		}

		/// <summary>
		/// Reads the current snapshot of one ticker; a download or parse error is caught and null
		/// is returned, so callers must check for null.
		/// </summary>
		public SnapshotTicker ReadLastSnapshot(String symbol, WebClient webClient)
		{
			String tempFileUrl = this.polygonSnapshot_STOCK_APIURL;
			//https://api.polygon.io/v2/snapshot/locale/us/markets/stocks/tickers/UZLC

			String fullUrl = tempFileUrl + "locale/us/markets/stocks/tickers/" + symbol + "?&apiKey=" + this.apiKey;
			SnapshotTicker jsonResults = null;
			
			try
			{
				String fileData = webClient.DownloadString(fullUrl);
				jsonResults = JsonSerializer.Deserialize<SnapshotTicker>(fileData);								
			}
			catch (Exception e)
			{
				String message = e.Message;
			}

			return jsonResults;

		}

		/// <summary>
		/// Starts from the day before the given date and steps back one day at a time until the
		/// service returns at least one bar. actualTestDate reports the day used. A request that
		/// fails, such as with a bad key or no network, ends the search and null is returned.
		/// This request is unadjusted, unlike the current-date reads.
		/// </summary>
		public AggregateBarsCollection ReadClosePriceForPreviousDate(String symbol, DateTime date, BarType barType, int multiplier, WebClient webClient, out DateTime actualTestDate)
		{
			date = date.AddDays(-1);
			actualTestDate = date;
			var currentDate = date.ToString("yyyy-MM-dd");
			String type = "day";
			// Bar types not listed here keep the default of day; the same mapping appears in both
			// current-date reads.
			switch (barType)
			{
				case BarType.MINUTE: type = "minute"; break;
				case BarType.HOUR: type = "hour"; break;
				case BarType.DAY: type = "day"; break;
				case BarType.MONTH: type = "month"; break;
				case BarType.YEAR: type = "year"; break;
				case BarType.QUARTER: type = "quarter"; break;
			}
				

			AggregateBarsCollection jsonResults = null;

			bool found = false;
			do
			{
				// Start and end are the same date, so each request covers one calendar day.
				String fullUrl2 = polygonSnapshot_STOCK_AGGR_APIURL + "ticker/" + symbol + "/range/" + multiplier.ToString() + "/" + type + "/" + currentDate + "/" + currentDate + "?adjusted=false&sort=asc&apiKey=" + this.apiKey;
				
				try
				{
					String fileData = webClient.DownloadString(fullUrl2);
					jsonResults = JsonSerializer.Deserialize<AggregateBarsCollection>(fileData);
				}
				catch (Exception e)
				{
					var message = e.Message;
					return null;
				}

				// A null result or zero bars both move one day back. Example, if weekend days
				// return no bars: given a Monday, the Sunday and Saturday requests come back empty
				// and Friday's bars are returned after three requests, with actualTestDate on that
				// Friday.
				if (jsonResults != null && jsonResults.resultsCount > 0)
					found = true;
				else
				{
					//concider this as a NoExpiration day and look for the previous day
					date = date.AddDays(-1);
					currentDate = date.ToString("yyyy-MM-dd");
					actualTestDate = date;
				}

			} while (!found);
			
			return jsonResults;
		}
		
		/// <summary>
		/// Reads one calendar day of adjusted bars in ascending time order; an error is caught and
		/// null is returned.
		/// </summary>
		public AggregateBarsCollection ReadClosePriceForCurrentDate(String symbol, DateTime date, BarType barType, int multiplier, WebClient webClient)
		{
			var currentDate = date.ToString("yyyy-MM-dd");
			AggregateBarsCollection jsonResults = null;
			
			String type = "day";
			switch (barType)
			{
				case BarType.MINUTE: type = "minute"; break;
				case BarType.HOUR: type = "hour"; break;
				case BarType.DAY: type = "day"; break;
				case BarType.MONTH: type = "month"; break;
				case BarType.YEAR: type = "year"; break;
				case BarType.QUARTER: type = "quarter"; break;
			}
			

			String fullUrl2 = polygonSnapshot_STOCK_AGGR_APIURL + "ticker/" + symbol + "/range/" + multiplier.ToString() + "/" + type + "/" + currentDate + "/" + currentDate + "?adjusted=true&sort=asc&apiKey=" + this.apiKey;

			try
			{
				String fileData = webClient.DownloadString(fullUrl2);
				jsonResults = JsonSerializer.Deserialize<AggregateBarsCollection>(fileData);
			}
			catch (Exception e)
			{
				var message = e.Message;
			}

			return jsonResults;
		}

		/// <summary>
		/// Fixes the bar size at one unit and reads adjusted bars across the date range through the
		/// overload below.
		/// </summary>
		private AggregateBarsCollection GetAggregateBarsCollectionForRange(String symbol, DateTime startDate, DateTime endDate, BarType barType, ORBType orbType, WebClient webClient)
		{
			var multiplier = 1;

			AggregateBarsCollection aggregateBarsCollection = ReadClosePriceForCurrentDate(symbol, startDate, endDate, barType, multiplier, webClient);
			
			return aggregateBarsCollection;
		}

		/// <summary>
		/// Same as the next overload with adjusted prices.
		/// </summary>
		public AggregateBarsCollection ReadClosePriceForCurrentDate(String symbol, DateTime startDate, DateTime endDate, BarType barType, int multiplier, WebClient webClient)
		{
			return ReadClosePriceForCurrentDate(symbol, startDate, endDate, barType, multiplier, true, webClient);
		}

		/// <summary>
		/// Like the single-day read but with separate start and end dates and a choice of adjusted
		/// or unadjusted prices; an error leaves the result null.
		/// </summary>
		public AggregateBarsCollection ReadClosePriceForCurrentDate(String symbol, DateTime startDate, DateTime endDate, BarType barType, int multiplier, bool adjusted, WebClient webClient)
		{
			var currentStartDate = startDate.ToString("yyyy-MM-dd");
			var currentEndDate = endDate.ToString("yyyy-MM-dd");
			
			AggregateBarsCollection jsonResults = null;

			String type = "day";
			switch (barType)
			{
				case BarType.MINUTE: type = "minute"; break;
				case BarType.HOUR: type = "hour"; break;
				case BarType.DAY: type = "day"; break;
				case BarType.MONTH: type = "month"; break;
				case BarType.YEAR: type = "year"; break;
				case BarType.QUARTER: type = "quarter"; break;
			}
			

			String fullUrl2 = polygonSnapshot_STOCK_AGGR_APIURL + "ticker/" + symbol + "/range/" + multiplier.ToString() + "/" + type + "/" + currentStartDate + "/" + currentEndDate + "?adjusted=" + (adjusted ? "true" : "false") + "&sort=asc&apiKey=" + this.apiKey;

			try
			{
				String fileData = webClient.DownloadString(fullUrl2);
				jsonResults = JsonSerializer.Deserialize<AggregateBarsCollection>(fileData);				
			}
			catch (Exception e)
			{
				var message = e.Message;
			}

			return jsonResults;
		}


		/// <summary>
		/// startMinutes is the range start as minutes after midnight, e.g. 570 for 09:30, compared
		/// with each bar's converted time of day. aggregateBars is read only in the most-recent
		/// mode and aggregateBarsHistorical only in the average mode.
		/// </summary>
		public PolygonStockData GetFirstBar(int startMinutes, AggregateBarsCollection aggregateBars, AggregateBarsCollection aggregateBarsHistorical, ORBType orbType, ORBTypeProcessing orbTypeProcessing)
		{
			PolygonStockData result = null;

			TimeSpan openSessionTimeSpan = TimeSpan.FromMinutes(570);
			TimeSpan closeSessionTimeSpan = TimeSpan.FromMinutes(960);
			TimeSpan startTimeSpan = TimeSpan.FromMinutes(startMinutes);			

			double open = 0;
			double t = 0;

			bool foundResult = false;
			
			// A range end is the time of the last bar inside it, hence the minus one. Example with
			// minute bars: a 5-minute range from 570 (09:30) is complete on the bar stamped 574
			// (09:34).
			var _5MinTimeSpan = TimeSpan.FromMinutes(startMinutes + 4);
			var _10MinTimeSpan = TimeSpan.FromMinutes(startMinutes + 9);
			var _15MinTimeSpan = TimeSpan.FromMinutes(startMinutes + 14);
			var _20MinTimeSpan = TimeSpan.FromMinutes(startMinutes + 19);

			var _30MinTimeSpan = TimeSpan.FromMinutes(startMinutes + 29);
			var _45MinTimeSpan = TimeSpan.FromMinutes(startMinutes + 44);
			var _60MinTimeSpan = TimeSpan.FromMinutes(startMinutes + 59);
			var _90MinTimeSpan = TimeSpan.FromMinutes(startMinutes + 89);
			var _120MinTimeSpan = TimeSpan.FromMinutes(startMinutes + 119);
			var _240MinTimeSpan = TimeSpan.FromMinutes(startMinutes + 239);

			// psdi carries the range being built between CollectBar calls: the bar so far and
			// whether its first bar has been seen.
			PolygonStockDataInternal psdi = new PolygonStockDataInternal();
			switch (orbTypeProcessing)
			{
				// Walks today's bars in order and stops at the first range that completes; if none
				// does, the partly built range is returned, or null when no bar reached the start
				// time.
				case ORBTypeProcessing.ORBProcessing_MostRecentDataWins:
					{
						startTimeSpan = TimeSpan.FromMinutes(startMinutes);
						for (int i = 0; i < aggregateBars.resultsCount; i++)
						{
							var data = aggregateBars.results[i];
							var dtOffset = DateTimeOffset.FromUnixTimeMilliseconds((long)data.t);

							TimeSpan easternOffset = DateTime.Now - DateTime.UtcNow;
							TimeZoneInfo easternZone = TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");
							TimeZoneInfo localZone = TimeZoneInfo.Local;
							// Bar times are UTC milliseconds, shifted by -4 hours when the
							// machine's local zone is in daylight saving as of now and by -5
							// otherwise. Example: 14:30 UTC becomes 10:30 under a -4 shift.
							var diff = localZone.IsDaylightSavingTime(DateTime.Now) ? -4 : -5;

							DateTime realDT = dtOffset.DateTime.AddHours(diff);


							switch (orbType)
							{
								// The one-minute case skips CollectBar and takes the first bar at
								// or after the start as the whole range.
								case ORBType.ORB_1Min:
									{
										//return things that are arround the 1st minute
										if (realDT.TimeOfDay >= startTimeSpan)
										{
											psdi.res = data;
											foundResult = true;											
										}
									}
									break;
								case ORBType.ORB_5Min:
									{
										foundResult = CollectBar(data, realDT, startTimeSpan, _5MinTimeSpan, psdi);
									}
									break;
								case ORBType.ORB_10Min:
									{
										foundResult = CollectBar(data, realDT, startTimeSpan, _10MinTimeSpan, psdi);

									}
									break;
								case ORBType.ORB_15Min:
									{
										foundResult = CollectBar(data, realDT, startTimeSpan, _15MinTimeSpan, psdi);
									}
									break;
								case ORBType.ORB_20Min:
									{
										foundResult = CollectBar(data, realDT, startTimeSpan, _20MinTimeSpan, psdi);
									}
									break;
								case ORBType.ORB_30Min:
									{
										foundResult = CollectBar(data, realDT, startTimeSpan, _30MinTimeSpan, psdi);
									}
									break;
								case ORBType.ORB_45Min:
									{
										foundResult = CollectBar(data, realDT, startTimeSpan, _45MinTimeSpan, psdi);
									}
									break;
								case ORBType.ORB_60Min:
									{
										foundResult = CollectBar(data, realDT, startTimeSpan, _60MinTimeSpan, psdi);
									}
									break;
								case ORBType.ORB_90Min:
									{
										foundResult = CollectBar(data, realDT, startTimeSpan, _90MinTimeSpan, psdi);
									}
									break;
								case ORBType.ORB_120Min:
									{
										foundResult = CollectBar(data, realDT, startTimeSpan, _120MinTimeSpan, psdi);
									}
									break;
								case ORBType.ORB_240Min:
									{
										foundResult = CollectBar(data, realDT, startTimeSpan, _240MinTimeSpan, psdi);
									}
									break;

							}

							// result is copied after every bar so that an incomplete range is
							// still returned if the bars run out.
							result = psdi.res;
							if (foundResult == true)
							{
								break;
							}

						}
					}
					break;
				// Builds each past day's range with CollectBar, adds its high-low span and summed
				// volume to the totals, and returns one synthetic bar centred on the open of the
				// last day that completed a range.
				case ORBTypeProcessing.ORBProcessing_Average:
					{
						var cnt = 0;
						var tottalRange = 0.0;
						var totalVolume = 0.0;

						startTimeSpan = TimeSpan.FromMinutes(startMinutes);
						// After a day's range completes, lastDt moves to that day's last second,
						// so its later bars are skipped until the next day begins.
						var lastDt = DateTime.MinValue;
						var lastBarDay = DateTime.MinValue;
						TimeZoneInfo easternZone = TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");
						for (int i = 0; i < aggregateBarsHistorical.resultsCount; i++)
						{
							var data = aggregateBarsHistorical.results[i];
							// The historical bars are converted from UTC to exchange local time,
							// with daylight saving taken into account.
							var dtOffset = TimeZoneInfo.ConvertTimeFromUtc(DateTimeOffset.FromUnixTimeMilliseconds((long)data.t).UtcDateTime, easternZone);
							// Each day starts a new range, so a day without its range-end bar is
							// dropped instead of merging into the next day's range.
							if (dtOffset.Date != lastBarDay)
								psdi = new PolygonStockDataInternal();
							lastBarDay = dtOffset.Date;

							if (lastDt < dtOffset)
							{
								switch (orbType)
								{
									case ORBType.ORB_1Min:
										{
											//return things that are arround the 1st minute
											if (dtOffset.TimeOfDay >= startTimeSpan)
											{
												psdi.res = data;
												foundResult = true;
											}
										}
										break;
									case ORBType.ORB_5Min:
										{
											foundResult = CollectBar(data, dtOffset, startTimeSpan, _5MinTimeSpan, psdi);
										}
										break;
									case ORBType.ORB_10Min:
										{
											foundResult = CollectBar(data, dtOffset, startTimeSpan, _10MinTimeSpan, psdi);

										}
										break;
									case ORBType.ORB_15Min:
										{
											foundResult = CollectBar(data, dtOffset, startTimeSpan, _15MinTimeSpan, psdi);
										}
										break;
									case ORBType.ORB_20Min:
										{
											foundResult = CollectBar(data, dtOffset, startTimeSpan, _20MinTimeSpan, psdi);
										}
										break;
									case ORBType.ORB_30Min:
										{
											foundResult = CollectBar(data, dtOffset, startTimeSpan, _30MinTimeSpan, psdi);
										}
										break;
									case ORBType.ORB_45Min:
										{
											foundResult = CollectBar(data, dtOffset, startTimeSpan, _45MinTimeSpan, psdi);
										}
										break;
									case ORBType.ORB_60Min:
										{
											foundResult = CollectBar(data, dtOffset, startTimeSpan, _60MinTimeSpan, psdi);
										}
										break;
									case ORBType.ORB_90Min:
										{
											foundResult = CollectBar(data, dtOffset, startTimeSpan, _90MinTimeSpan, psdi);
										}
										break;
									case ORBType.ORB_120Min:
										{
											foundResult = CollectBar(data, dtOffset, startTimeSpan, _120MinTimeSpan, psdi);
										}
										break;
									case ORBType.ORB_240Min:
										{
											foundResult = CollectBar(data, dtOffset, startTimeSpan, _240MinTimeSpan, psdi);
										}
										break;

								}

								result = psdi.res;
								if (foundResult == true)
								{
									// The day's range is added to the totals, then foundResult and
									// psdi are reset so the next day starts a new range.
									cnt++;

									tottalRange += (result.h - result.l);
									totalVolume += result.v;
									open = result.o;
									t = result.t;

									foundResult = false;

									lastDt = dtOffset.Date + TimeSpan.FromHours(23) + TimeSpan.FromMinutes(59) + TimeSpan.FromSeconds(59);
									psdi = new PolygonStockDataInternal();
								}

							}
						}

						// Example: two days with spans 1.00 and 0.60 and a last open of 20 average
						// 0.80, giving high 20.40, low 19.60, and open and close 20; volume is the
						// mean of the per-day summed volumes and t is the last counted day's first
						// bar time.
						tottalRange = tottalRange / cnt;
						result = new PolygonStockData();
						
						result.t = t;
						result.o = open;
						result.c = open;
						result.h = (open + Math.Round(tottalRange / 2, 2));
						result.l = (open - Math.Round(tottalRange / 2, 2));
						result.v = Math.Round(totalVolume / cnt, 0);
						

					}
					break;
			}


			
			return result;
		}

		/// <summary>
		/// Folds a bar into the running high, low and volume once it is at or after the range
		/// start. The first such bar is copied into a new bar that is then extended, so the given
		/// bars are left unchanged and each volume is counted once. It returns true only
		/// on the bar whose time exactly equals the range end, so a missing end-minute bar means
		/// the range is never completed.
		/// </summary>
		private bool CollectBar(PolygonStockData data, DateTime dt, TimeSpan openSessionHour, TimeSpan endTimeBar, PolygonStockDataInternal res)
		{
			res.isCollected = false;
			if (dt.TimeOfDay >= openSessionHour)
			{
				if (res.isOpenFound == false)
				{
					//this should be counted only once
					res.res = new PolygonStockData { t = data.t, c = data.c, vw = data.vw };
					res.isOpenFound = true;
					res.res.o = data.o;
					res.res.h = data.h;
					res.res.l = data.l;
				}

				if (data.h > res.res.h)
					res.res.h = data.h;
				if (data.l < res.res.l)
					res.res.l = data.l;

				// The new bar's volume is not copied from data, so it starts from zero and grows
				// by each bar's volume, the first included.
				res.res.v += data.v;

				if (dt.TimeOfDay == endTimeBar)
				{
					// The end bar supplies the close; until it arrives, c keeps the first bar's
					// close.
					res.res.c = data.c;
					res.isCollected = true;
				}
			}

			return res.isCollected;
		}
	
		private static String polygonWebsocketURL = "wss://socket.polygon.io/stocks";
		private System.Net.WebSockets.ClientWebSocket socket;

		/// <summary>
		/// Raised for each message of the websocket: a WebSocketAggregate for each minute bar.
		/// </summary>
		public event EventHandler<object> onWebsocketMessage;

		/// <summary>
		/// Connects to Polygon.io's stocks websocket and authenticates with the API key; messages are
		/// read in the background until the socket closes.
		/// </summary>
		public void Start()
		{
			// Connecting and sending the auth message both block on Wait, so Start returns only
			// after both finish, and reading begins only after authentication has been sent.
			socket = new System.Net.WebSockets.ClientWebSocket();
			socket.ConnectAsync(new Uri(polygonWebsocketURL), System.Threading.CancellationToken.None).Wait();
			SendSocket("{\"action\":\"auth\",\"params\":\"" + apiKey + "\"}");
			System.Threading.Tasks.Task.Run(ReadSocket);
		}

		/// <summary>
		/// The AM. prefix asks for per-minute aggregates of the symbol; this writes to the socket
		/// Start creates, so Start must come first.
		/// </summary>
		public void SubscribeAggregatesPerMinuteStock(String symbol)
		{
			SendSocket("{\"action\":\"subscribe\",\"params\":\"AM." + symbol + "\"}");
		}

		private void SendSocket(String message)
		{
			var bytes = new ArraySegment<byte>(System.Text.Encoding.UTF8.GetBytes(message));
			socket.SendAsync(bytes, System.Net.WebSockets.WebSocketMessageType.Text, true, System.Threading.CancellationToken.None).Wait();
		}

		private async System.Threading.Tasks.Task ReadSocket()
		{
			// Chunks are appended until EndOfMessage, so a message larger than the 8192-byte
			// buffer is parsed whole.
			var buffer = new byte[8192];
			var message = new System.Text.StringBuilder();
			while (socket.State == System.Net.WebSockets.WebSocketState.Open)
			{
				var received = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), System.Threading.CancellationToken.None);
				message.Append(System.Text.Encoding.UTF8.GetString(buffer, 0, received.Count));
				if (!received.EndOfMessage)
					continue;

				// Each message is parsed as a JSON array; elements whose ev is AM are raised as
				// WebSocketAggregate objects, and all others as their raw JSON text.
				using (JsonDocument document = JsonDocument.Parse(message.ToString()))
				{
					foreach (JsonElement item in document.RootElement.EnumerateArray())
					{
						if (item.TryGetProperty("ev", out JsonElement ev) && ev.GetString() == "AM")
							onWebsocketMessage?.Invoke(this, JsonSerializer.Deserialize<WebSocketAggregate>(item.GetRawText()));
						else
							onWebsocketMessage?.Invoke(this, item.GetRawText());
					}
				}
				// Clearing after each parsed message keeps the next message from being appended to
				// this one.
				message.Clear();
			}
		}
	}
}
