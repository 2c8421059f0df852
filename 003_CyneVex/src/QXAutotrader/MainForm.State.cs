/*
 * Holds the main form's shared state: separate cancellation sources for three long-running jobs,
 * broker connection and licensing objects, order generators and managers, opening-range settings
 * with defaults, and flags for initialization and shutdown. Its one method turns a trading
 * scheduler's status into a label, writes it to that config's grid row, logs the change, and then
 * refreshes from the scheduler's config and persisted data.
 */
using IBApi;
using CyneVex.backend;
using CyneVex.Helpers;
using CyneVex.License;
using QXAutotrader.backend;
using QXAutotrader_net47.Helpers;
using QXAutotrader_net47.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Threading;
using System.Windows.Forms;

namespace QXAutotrader
{
	public partial class MainForm : Form
	{
		private bool isUpdatingDG = false;

		/// <summary>
		/// Each job has its own source, so cancelling the QX run leaves order loading and sending
		/// untouched, and the reverse.
		/// </summary>
		public CancellationTokenSource _cancellationTokenSourceRunQX = new CancellationTokenSource();

		public CancellationTokenSource _cancellationTokenSourceLoadOrders = new CancellationTokenSource();

		public CancellationTokenSource _cancellationTokenSourceSendOrders = new CancellationTokenSource();

		private PolygonManager PolygonManagerMain { get; set; } = new PolygonManager();

		private QXCommunicationParser CommunicationParser { get; set; } = null;

		public MainConfig mainConfig = null;

		public MainPersistedData mainPersistedDataConfig = null;

		/// <summary>
		/// The window bounds are kept as "HH:mm:ss" strings rather than parsed times.
		/// </summary>
		private string StartORBTime { get; set; } = "09:30:00";

		private string EndORBTime { get; set; } = "15:59:00";

		private ORBType ORBType { get; set; } = ORBType.OpeningRange15Minutes;

		private ORBPositionType ORBPositionType { get; set; } = ORBPositionType.FollowWickOppositeDirection;

		private ORBTypeProcessing ORBTypeProcessing { get; set; } = ORBTypeProcessing.ByArbitraryTime;

		private bool isFormClosed = false;

		private bool isRunAllTasksRunning { get; set; } = false;

		private bool isFinishedInitializing { get; set; } = false;

		private bool failedConnection = false;

		private IBClient ibClient = null;

		private EReaderMonitorSignal signal = new EReaderMonitorSignal();

		private LicenseManagerQX licenseManagerQX = LicenseManagerQX.Instance;

		private OrderGeneratorEOD OrderGeneratorEOD { get; set; } = null;

		private OrderGeneratorIB twsEOD { get; set; } = null;

		private OrderManagerClient OrderManager { get; set; } = null;

		private QXOrders qxOrders = null;

		private QXOrders qxIntrdayOrders = null;

		private string LastHTMLOrderFile { get; set; } = null;

		private ToolTipHelper ToolTipHelper { get; set; } = null;

		private Dictionary<string, TextBox> configTextBoxes = new Dictionary<string, TextBox>();

		public Action ReRunSchedulerExecuting = null;

		private string currentSoftwareVersion = "";

		public List<Control> controlsErrorValidation = new List<Control>();

		public WebClient webClient = new WebClient();

		private IContainer components = null;

		/// <summary>
		/// These counters are static, so every MainForm instance shares them.
		/// </summary>
		private static int taskCounter = 0;

		private static int taskCounterAll = 0;

		/// <summary>
		/// The retry counter starts at 1, not 0.
		/// </summary>
		private static int retrySchedulerRunCounter = 1;

		private void updateUIStatusBySchedulerConfigAndStatus(TradingScheduler scheduler, TradingScheduler.Status schedulerStatus)
		{
			// The grid row is found by the config's Id, not by the scheduler object.
			int index = MainConfig.GetConfigIndexById(scheduler.config.Id);
			string status = null;
			MainConfig config = scheduler.config;
			if (schedulerStatus == TradingScheduler.Status.Scheduled)
			{
				status = STATUS_SCHEDULED;
			}
			else if (schedulerStatus == TradingScheduler.Status.Running)
			{
				status = STATUS_RUNNING;
			}
			else if (schedulerStatus == TradingScheduler.Status.Failed)
			{
				status = STATUS_FAILED;
			}
			else if (schedulerStatus == TradingScheduler.Status.Waiting)
			{
				status = STATUS_WAITING;
			}
			// A status other than the four handled above leaves status null, so the grid and log
			// are skipped, but the refresh below still runs.
			if (status != null)
			{
				// The third argument is true only for the failed status, so just that row is
				// flagged as an error.
				setStatusDg(index, status, status == STATUS_FAILED);
				AddToLog("[" + config.Name + "] - changed status to '" + status + "'", null);
			}
			updateFromSchedulerStatus(scheduler.config, scheduler.persistedConfig);
		}
	}
}
