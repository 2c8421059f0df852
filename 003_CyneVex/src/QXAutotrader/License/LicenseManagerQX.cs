/*
 * Keeps the program's licence state: it logs the user in against a configured list of licence
 * servers, stores the granted level, feature flags and expiration date, and uses them to decide
 * which tabs, panels and options appear. The first use of Instance loads the newest saved login
 * from the current user's registry, or from an older file. It then loops through a login dialog
 * and server checks until a server accepts the login or a recent offline grace applies. After a
 * successful login a background thread arms a two-second one-shot timer whose handler checks the
 * licence again; each such check arms the next timer and raises UpdateConnectionStatus, so polling
 * repeats for the life of the process. All licence data lives in static fields shared by these
 * paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Threading;
using System.Windows.Forms;
using System.Text.Json.Serialization;
using Timer = System.Timers.Timer;
using System.IO;
using System.Security.Cryptography;
using Microsoft.Win32;
using CyneVex.Helpers;
using CyneVex.Indicators;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Globalization;
using System.Text;
using System.Configuration;
using System.Drawing;

namespace CyneVex.License
{
	public class LicenseManagerQX
	{
		/// <summary>
		/// Raised after each timer-driven check with a null sender, carrying the email, the level
		/// name and a status of "disconnected", "Logged in" or "connected"; "Logged in" means the
		/// server said ok but the level was not updated.
		/// </summary>
		public event EventHandler<ConnectionArgs> UpdateConnectionStatus;

		/// <summary>
		/// Raw body of the last License/Check reply, including a plain "error" body; the expiry
		/// message shows it indented.
		/// </summary>
		public static string jsonResponse;

		private static LicenseTypes currentLicenseLevel = LicenseTypes.NA;
		/// <summary>
		/// Created once per process and sent with every login and check so the server can count
		/// running instances.
		/// </summary>
		private static Guid instanseId = Guid.NewGuid();


		/// <summary>
		/// Its MD5 hash is the Triple DES key for every stored registry record, so changing it
		/// makes existing records undecodable.
		/// </summary>
		private static string encryptionKey { get; set; } = "ENCRYPTION_KEY_PLACEHOLDER";

		private static string license = string.Empty;
		private static string email = string.Empty;
		private static string password = string.Empty;
		private static bool signOutState = false;
		/// <summary>
		/// Start of the current offline period; MinValue means the last login reached a server.
		/// </summary>
		private static DateTime offlineDate = DateTime.MinValue;
		/// <summary>
		/// Replaced by the server's OfflineTime and saved with each record; falls back to 2880 when
		/// the server value can't be parsed.
		/// </summary>
		private static int offlineTime = 2880;

		// ✅ NEW LICENSE FIELDS
		private static bool allowAutotrader = false;
		private static bool allowIntraday = false;
		private static bool allowEOD = false;
		private static DateTime expirationDate = DateTime.MinValue;  // Default to min value

		// ✅ LICENSE EXPIRATION HANDLING
		private static int beforeExpirationDateMonthsWarning = 2;
		private static int afterExpirationDateDaysShutDown = 10;

		private static bool allowRetrieveAccountInfo = false;
		private static bool allowRetrievePositionsInfo = false;

		private static LicenseManagerQX instance;

		/// <summary>
		/// The one licence manager of the program; the first use logs in.
		/// </summary>
		public static LicenseManagerQX Instance => instance ??= new LicenseManagerQX();

		/// <summary>
		/// These read the static fields as last set by the server reply or the saved record, with
		/// no further check.
		/// </summary>
		public bool IsAllowAutotrader => allowAutotrader;
		public bool IsAllowRetrieveAccountInfo => allowRetrieveAccountInfo;
		public bool IsAllowRetrievePositionsInfo => allowRetrievePositionsInfo;
		public bool IsAllowIntraday => allowIntraday;
		public bool IsAllowEOD => allowEOD;
		public DateTime ExpirationDate => expirationDate;

        public string GetEmail() { return email; }

		public string GetLicense() { return license; }

		private static List<string> _availableServers = new();

		/// <summary>
		/// Construction runs the whole login flow, which can show modal dialogs, block on network
		/// calls or end the process; each new object repeats it and starts its own polling thread.
		/// </summary>
		public LicenseManagerQX()
		{
			Initialize();
		}

		/// <summary>
		/// Check if the license date will expire in the upcoming months
		/// </summary>
		/// <param name="toolStripStatusLabel"></param>
		public bool UpdateLicenseExpirationDate(ToolStripStatusLabel toolStripStatusLabel)
		{
			bool result = true;
			toolStripStatusLabel.Text = "License Expiration Date: " + ExpirationDate.ToLongDateString();
			toolStripStatusLabel.ForeColor = Color.Black;
			toolStripStatusLabel.BackColor = Color.Transparent;
			// Example: an expiration of 1 June fails from 11 June onward; an unset MinValue or the
			// 1971 fallback fails at once, which also keeps AddMonths below from going out of
			// range.
			if (expirationDate.AddDays(afterExpirationDateDaysShutDown) < DateTime.Now)
			{
                toolStripStatusLabel.BackColor = Color.Red;
                toolStripStatusLabel.ForeColor = Color.White;

                // The last server reply is appended so the user can pass it on; an empty reply
                // adds nothing.
                var formattedJson = string.IsNullOrWhiteSpace(jsonResponse)
                    ? string.Empty
                    : Newtonsoft.Json.Linq.JToken.Parse(jsonResponse).ToString(Newtonsoft.Json.Formatting.Indented);

                MessageBox.Show("Your current QXAutotrader license has expired. Please renew at your earliest convinience to continue. "
								+ "\r\nProgram will shut down. Please contact your developer to renew your license."
                                + "\n" + formattedJson,

                    "License Expired at " + expirationDate.ToString("D"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);

				// The method itself doesn't stop the program; callers act on the false result.
				result = false;
			}
			else if (expirationDate.AddMonths(-beforeExpirationDateMonthsWarning) < DateTime.Now)
			{
				// Example: an expiry on 1 June opens the window on 1 April; on 11 April dif.Days
				// is 10, the days elapsed since the window opened.
				var dif = DateTime.Now - expirationDate.AddMonths(-beforeExpirationDateMonthsWarning);
				toolStripStatusLabel.BackColor = Color.Orange;
				toolStripStatusLabel.Text += " Your license is about to expire in " + dif.Days + ". Please renew at your earliest convinience.";
			}
			return result;
		}

		public void SignOut()
		{
			// Saves the current credentials with the sign-out flag set, which makes CheckLogin
			// show the dialog even though the credentials are filled; an existing offline start is
			// kept, otherwise now is used.
			SetData(license, email, password, currentLicenseLevel.ToString(),
						offlineDate == DateTime.MinValue ? DateTime.Now : offlineDate,
						offlineTime,
						true,
						allowAutotrader, expirationDate,
						allowIntraday,
						allowEOD);

			// Returns only after the user signs in again; cancelling the dialog ends the process.
			CheckLogin();
		}

		/// <summary>
		/// Decrypts the encryption
		/// </summary>
		/// <param name="cipher"></param>
		/// <returns></returns>
		private static string Decrypt(string cipher)
		{
			// Must match Encrypt exactly: the key is the 16-byte MD5 of encryptionKey, with ECB
			// mode, PKCS7 padding and Base64 text, or stored records stop decoding.
			using (MD5CryptoServiceProvider md5 = new())
			{
				using (TripleDESCryptoServiceProvider tDESalg = new())
				{
					tDESalg.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(encryptionKey));
					tDESalg.Mode = CipherMode.ECB;
					tDESalg.Padding = PaddingMode.PKCS7;

					using (ICryptoTransform cTransform = tDESalg.CreateDecryptor())
					{
						byte[] cipherBytes = Convert.FromBase64String(cipher);
						byte[] bytes = cTransform.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);

						return Encoding.UTF8.GetString(bytes);
					}
				}
			}
		}

		/// <summary>
		/// Encrypts some text
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		private static string Encrypt(string text)
		{
			// ECB with a fixed key gives the same output for the same text, so encrypting an email
			// always yields the same value name and a new save overwrites that account's record.
			using (MD5CryptoServiceProvider md5 = new())
			{
				using (TripleDESCryptoServiceProvider tDESalg = new())
				{
					tDESalg.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(encryptionKey));
					tDESalg.Mode = CipherMode.ECB;
					tDESalg.Padding = PaddingMode.PKCS7;
					
					using (ICryptoTransform cTransform = tDESalg.CreateEncryptor())
					{
						byte[] toEncryptArray = Encoding.UTF8.GetBytes(text);
						byte[] bytes = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
						return Convert.ToBase64String(bytes, 0, bytes.Length);
					}
				}
			}
		}

		/// <summary>
		/// Read data from storage (registry)
		/// </summary>
		private string[] ReadData()
		{
			// Initialize sees these four empty strings when nothing is stored, so it ends with
			// blank credentials and level NA, which forces the dialog.
			string[] data = { "", "", "", "" };

			List<string> rKeyValues = new List<string>();
			// CreateSubKey opens the key or creates it, so a first run gets an empty key to read.
			RegistryKey rKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\CyneVex");
			string[] rValueNames = rKey.GetValueNames();

			// Add all LICENSE-* keys to a list to find the one for this account
			foreach (string rValueName in rValueNames)
			{
				// Value names are "License-" followed by the encrypted email, one per account
				// saved on this machine.
				if (rValueName.StartsWith("License"))
				{
					object rValue = rKey.GetValue(rValueName);

					if (rValue != null)
					{
						rKeyValues.Add(rValue.ToString());
					}
				}
			}

			rKey.Close();

			DateTime newestLoginDataEntry = DateTime.MinValue;

			// Get the newest entry of all the accounts
			if (rKeyValues.Count > 0)
			{
				foreach (string currKeyValue in rKeyValues)
				{
					// Fields are newline-separated in the order SetData writes them; index 7 is
					// the save time.
					string[] loginData = Decrypt(currKeyValue).Split('\n');

					if (loginData.Length >= 8)
					{
						DateTime loginDataDateTime;
						// A save time that doesn't parse stays MinValue and never beats an earlier
						// choice.
						DateTime.TryParse(loginData[7], out loginDataDateTime);

						// Example: records saved at 09:00 and 10:00 yield the 10:00 one, the
						// account that signed in last.
						if (newestLoginDataEntry < loginDataDateTime)
						{
							newestLoginDataEntry = loginDataDateTime;

							data = loginData;
						}
					}
					else
					{
						// Records with fewer than eight fields have no save time, so each one read
						// replaces the current choice outright.
						data = loginData;
					}
				}
			}
			else
			{
				// An older store: a file next to the executable with one field per line; it is
				// read once and deleted, and the next SetData moves the data into the registry.
				string oldFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "licence.data");

				if (File.Exists(oldFilePath))
				{
					data = File.ReadAllLines(oldFilePath);
					File.Delete(oldFilePath);
				}
			}

			return data;
		}

		/// <summary>
		/// Store data to storage (registry)
		/// </summary>
		/// <param name="license"></param>
		/// <param name="email"></param>
		/// <param name="password"></param>
		/// <param name="licenseType"></param>
		private void SetData(string license, string email, string password, string licenseType, DateTime date,
								int offlineTime,
								bool signOut = false, bool allowAutotrader = false, 
								DateTime? expirationDate = null, bool allowIntranet = false, bool allowEOD = false)
		{
			// The parameters shadow the static fields of the same names, so the values written are
			// the ones passed, not the current fields.
			RegistryKey rKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\CyneVex");

			// Only the sign-out flag is copied to static state here; the other values go to the
			// registry only.
			signOutState = signOut;

			// Twelve fields: license, email, password, level name, offline start, offlineTime,
			// sign-out flag, save time, then the autotrader, expiration, intraday and EOD flags;
			// Initialize reads them back by position. Dates use the current culture both ways, and
			// a null expirationDate writes an empty field.
			rKey.SetValue(string.Format("License-{0}", Encrypt(email)), Encrypt(string.Format("{0}\n{1}\n{2}\n{3}\n{4}\n{5}\n{6}\n{7}" 
																											+ "\n{8}\n{9}\n{10}\n{11}",
			license, email, password, licenseType, date, offlineTime, signOut, DateTime.Now,
			allowAutotrader, expirationDate, allowIntranet, allowEOD)));
			rKey.Close();
		}

		/// <summary>
		/// Check if login data exists, otherwise show the login dialog
		/// </summary>
		private string CheckLogin()
		{
			LicenseForm licenseForm = new LicenseForm();
			string lgData = "";
			// Repeats until the server accepts the login and a licence level is known; the only
			// other way out is cancelling the dialog, which ends the process.
			do
			{
				// The dialog appears when a credential is missing or after SignOut; a failed pass
				// clears the credentials, which brings it back.
				if (string.IsNullOrWhiteSpace(license)
					|| string.IsNullOrWhiteSpace(email)
					|| string.IsNullOrWhiteSpace(password) || signOutState)
				{
					DialogResult dialogResult = licenseForm.ShowDialog();

					if (dialogResult == DialogResult.OK)
					{
						license = licenseForm.License;
						email = licenseForm.Email;
						password = licenseForm.Password;
					}
					else if (dialogResult == DialogResult.Cancel)
					{
						Environment.Exit(0);
					}
				}

				// Blocks the calling thread until the request has been tried across the configured
				// servers.
				var lgRes = TaskManager.Run(() => SendData(new Dictionary<string, string>()
				{
					{ "Licence", license },
					{ "Email", email },
					{ "Password", password },
					{ "InstanseId", instanseId.ToString() }
				}, "Account/LoginExternal"));

				lgRes.Wait();

				// A null result means no response arrived at all.
				if (lgRes.Result != null)
				{
					Task<string> tskData = TaskManager.Run(() => lgRes.Result.Content.ReadAsStringAsync());

					tskData.Wait();

					lgData = tskData.Result;
				}

				// The login endpoint answers with the plain text "ok"; the level and flags come
				// from the separate License/Check call.
				if (lgData == "ok")
				{
					CheckLicenseType(email, password, license, startThread: false);

					// Saving with an offline start of MinValue ends any offline period.
					SetData(license, email, password, currentLicenseLevel.ToString(), 
							DateTime.MinValue, offlineTime, signOut: false,
							allowAutotrader, expirationDate, allowIntraday, allowEOD);
				}
				else if (string.IsNullOrWhiteSpace(lgData) && currentLicenseLevel != LicenseTypes.NA
						&& (offlineDate == DateTime.MinValue || offlineDate > DateTime.Now.AddMonths(-1)))
				{
					CheckLicenseType(email, password, license, startThread: false);

					// The first offline pass records now as the offline start and later passes
					// keep it, so the month counts from the first failed contact.
					SetData(license, email, password, currentLicenseLevel.ToString(), 
							offlineDate == DateTime.MinValue ? DateTime.Now : offlineDate, offlineTime, signOut: false, 
							allowAutotrader, expirationDate, allowIntraday, allowEOD);

					lgData = "ok";
				}

				// A level of NA here means the server rejected the licence or sent no known level.
				if (lgData != "ok" || currentLicenseLevel == LicenseTypes.NA)
				{
					if (currentLicenseLevel == LicenseTypes.NA)
					{
						MessageBox.Show("Please check your credential as they don't match to what was registered for this user: " + email);
					}

					license = "";
					email = "";
					password = "";
				}

			} while (lgData != "ok" || currentLicenseLevel == LicenseTypes.NA);

			return lgData;
		}

		/// <summary>
		/// Initialize License Check
		/// </summary>
		private void Initialize()
		{
			LicenseForm licenseForm = new LicenseForm();
			string lgData = "";

            // The server list must be loaded before CheckLogin sends anything.
            ReadLicenceServerURLs();


            string[] data = ReadData();

			// Fields past the fourth are optional so shorter records still load; a missing field
			// keeps its current value, while an unparsable one is reset by TryParse to MinValue, 0
			// or false.
			if (data.Count() >= 4)
			{
				license = data[0];
				email = data[1];
				password = data[2];

				if (data.Length >= 5) DateTime.TryParse(data[4], out offlineDate);
				if (data.Length >= 6) Int32.TryParse(data[5], out offlineTime);
				if (data.Length >= 7) bool.TryParse(data[6], out signOutState);
				if (data.Length >= 9) bool.TryParse(data[8], out allowAutotrader);
				if (data.Length >= 10) DateTime.TryParse(data[9], out expirationDate);
				if (data.Length >= 11) bool.TryParse(data[10], out allowIntraday);
				if (data.Length >= 12) bool.TryParse(data[11], out allowEOD);

                // Any name not listed gives NA, which rules out offline grace in CheckLogin.
                switch (data[3])
				{
					case "Student":
						currentLicenseLevel = LicenseTypes.Student;
						break;
					case "SuperQuantum":
						currentLicenseLevel = LicenseTypes.SuperQuantum;
						break;
					case "TMSElite":
						currentLicenseLevel = LicenseTypes.TMSElite;
						break;
					case "CyneVexX":
						currentLicenseLevel = LicenseTypes.CyneVex;
						break;
					case "Quantum":
						currentLicenseLevel = LicenseTypes.Quantum;
						break;
					default:
						currentLicenseLevel = LicenseTypes.NA;
						break;
				}
			}

			lgData = CheckLogin();

			// Polling starts only here; after that each timer-driven check arms the next timer
			// itself.
			if (lgData == "ok" && currentLicenseLevel != LicenseTypes.NA)
			{
				Thread thread = new Thread(ProcessCheckLicence);
				thread.Start();
			}
		}

		/// <summary>
		/// The object used to start the Elapsed events
		/// </summary>
		private static Timer checkTimer;

        /// <summary>
        /// Check the licence
        /// </summary>
        private void CheckLicenseType(string email, string password, string license, bool startThread = false)
		{
			// Reported when nothing better is learned, including when no server answers or an
			// exception occurs.
			string startThreadMsg = "disconnected";

            try
			{
				// Unlike the login request, this one sends no password.
				var lgRes = TaskManager.Run(() => SendData(new Dictionary<string, string>()
				{
					{ "License", license },
					{ "Email", email },
					{ "InstanceId", instanseId.ToString() }
				}, "License/Check"));

				lgRes.Wait();

				if (lgRes.Result != null)
				{
					Task<string> tskData = TaskManager.Run(() => lgRes.Result.Content.ReadAsStringAsync());

					tskData.Wait();
					string res = tskData.Result;

					jsonResponse = res;

					// A plain "error" body returns before parsing; the finally block still runs,
					// so polling continues.
					if (res == "error") return;

					// Each property is read only when present, so an absent property leaves its
					// field unchanged.
					dynamic jsonLg = JsonConvert.DeserializeObject<dynamic>(res);

					if (jsonLg != null && jsonLg.result != null)
					{
						var result = jsonLg.result;

						if (result.ToString() == "ok")
						{
							startThreadMsg = "Logged in";

							// The level and every flag below are read only when both counts are
							// present and parse as integers.
							if (jsonLg.Instances != null && jsonLg.RunningInstances != null)
							{
								int instances = 0;
								int runningInstances = 0;

								if (int.TryParse(jsonLg.Instances.ToString(), out instances)
									&& int.TryParse(jsonLg.RunningInstances.ToString(), out runningInstances))
								{
									// Example: Instances 2 with RunningInstances 3 shows the
									// warning on every poll, and the process exits only when the
									// server marks this instance IsLast. The return skips all
									// updates below, but the finally block still arms the next
									// timer.
									if (instances < runningInstances)
									{
										MessageBox.Show("Number of running instances exceeded");

										if (jsonLg.IsLast != null)
										{
											bool isLast = false;

											bool.TryParse(jsonLg.IsLast.ToString(), out isLast);

											if (isLast)
											{
												Environment.Exit(0);
											}
										}

										return;
									}

									if (jsonLg.LicenseType != null)
									{
										switch (jsonLg.LicenseType.ToString())
										{
											case "Student":
												currentLicenseLevel = LicenseTypes.Student;
												break;
											case "SuperQuantum":
												currentLicenseLevel = LicenseTypes.SuperQuantum;
												break;
											case "TMSElite":
												currentLicenseLevel = LicenseTypes.TMSElite;
												break;
											case "CyneVexX":
												currentLicenseLevel = LicenseTypes.CyneVex;
												break;
											case "Quantum":
												currentLicenseLevel = LicenseTypes.Quantum;
												break;
											default:
												currentLicenseLevel = LicenseTypes.NA;
												break;
										}

										startThreadMsg = "connected";
									}
									
									if (jsonLg.OfflineTime != null)
									{
										// A failed TryParse leaves 0, so the default of 2880 is
										// restored.
										if (!int.TryParse(jsonLg.OfflineTime.ToString(), out offlineTime))
										{
											offlineTime = 2880;
										}
									}

									if (jsonLg.AllowAutotrader != null)
									{
										if (!bool.TryParse(jsonLg.AllowAutotrader.ToString(), out allowAutotrader))
										{
											allowAutotrader = false;
										}
									}

									if (jsonLg.AllowEOD != null)
									{
										if (!bool.TryParse(jsonLg.AllowEOD.ToString(), out allowEOD))
										{
											allowEOD = false;
										}
									}

									if (jsonLg.ExpirationDate != null)
									{
										// Parsed again with an en-US culture so the date is read
										// with that culture's formats; this local shadows the
										// static jsonResponse.
										JObject jsonResponse = JsonConvert.DeserializeObject<JObject>(res, new JsonSerializerSettings 
										{
											Culture = CultureInfo.GetCultureInfo("en-US")
										});

										try
										{
											// A missing ExpirationDate becomes 1 January 1971,
											// which UpdateLicenseExpirationDate treats as expired.
											expirationDate = jsonResponse.Value<DateTime?>("ExpirationDate") ?? new DateTime(1971,1,1); 
										} catch (FormatException ex)
										{
											var formattedJson = Newtonsoft.Json.Linq.JToken.Parse(res).ToString(Newtonsoft.Json.Formatting.Indented);
											MessageBox.Show("There was an error reading ExpirationDate.\n\nFull JSON received:\n"
												+ formattedJson, "Expiration Date Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
											expirationDate = new DateTime(1971, 1, 1);
										}
									}

									if (jsonLg.AllowRetrieveAccountInfo != null)
									{
										if (!bool.TryParse(jsonLg.AllowRetrieveAccountInfo.ToString(), out allowRetrieveAccountInfo))
										{
											allowRetrieveAccountInfo = false;
										}
									}

									if (jsonLg.AllowRetrievePositionsInfo != null)
									{
										if (!bool.TryParse(jsonLg.AllowRetrievePositionsInfo.ToString(), out allowRetrievePositionsInfo))
										{
											allowRetrievePositionsInfo = false;
										}
									}

									if (jsonLg.AllowIntraday != null)
									{
										if (!bool.TryParse(jsonLg.AllowIntraday.ToString(), out allowIntraday))
										{
											allowIntraday = false;
										}
									}
								}
							}
						}
						else if (result.ToString() == "error")
						{
							// Clearing the level makes CheckLogin treat the login as failed.
							currentLicenseLevel = LicenseTypes.NA;

							if (jsonLg.Message != null)
							{
								MessageBox.Show(jsonLg.Message.ToString());
							}
						}
					}
				}
				else
				{
					//No response, ignore also because server might be offline
				}


			}
			catch (Exception e)
			{
				// Any exception, including a reply body that isn't JSON, clears the level.
				currentLicenseLevel = LicenseTypes.NA;
			}
			finally
			{
				// Only timer-driven checks pass true, so each poll schedules the next; the checks
				// run from CheckLogin don't.
				if (startThread)
				{
					Thread thread = new Thread(ProcessCheckLicence);
					thread.Start();

					UpdateConnectionStatus?.Invoke(null, new ConnectionArgs{ Name = email, LicenseType=currentLicenseLevel.ToString(), ConnectionStatus = startThreadMsg});
				}
			}
		}

        private void ReadLicenceServerURLs()
        {
			// A comma-separated list tried in order; entries aren't trimmed, so spaces become part
			// of the address.
			string? serverConfig = ConfigurationManager.AppSettings["licenseServer"];
			if (serverConfig != null)
			{
                // A missing setting leaves the current list unchanged.
                _availableServers = serverConfig.Split(',').ToList();
			}
        }

        /// <summary>
        /// Helper to send data to the API, first choosing the first available server
        /// </summary>
        private static async Task<HttpResponseMessage> SendData(Dictionary<string, string> keys, string url)
		{
			try
            {
                HttpResponseMessage response = null;
                
				// Starts with the server that last answered successfully, since failed ones are
				// rotated to the end and the list is shared by all calls.
				string apiUrl = _availableServers.FirstOrDefault();
				// Each server gets one attempt per call.
				int counter = _availableServers.Count;

				do 
				{
				    using (var client = new HttpClient())
				    {
						try
						{
							// The request path is resolved against BaseAddress by standard Uri
							// rules, so a base path without a trailing slash loses its last
							// segment.
							client.BaseAddress = new Uri(apiUrl);

							client.DefaultRequestHeaders.Accept.Clear();
							client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded"));

							FormUrlEncodedContent content = new FormUrlEncodedContent(keys);

							response = await client.PostAsync(url, content);

							// Example: with [A, B, C], A answering 500 rotates the list to [B, C,
							// A]; if B succeeds, B's response is returned and B stays first for
							// the next call.
							if (!response.IsSuccessStatusCode)
							{
								_availableServers.RemoveAt(0);
								_availableServers.Add(apiUrl);
	                            apiUrl = _availableServers.FirstOrDefault();
							}
						}
						catch (Exception ex)
						{
							_availableServers.RemoveAt(0);
							_availableServers.Add(apiUrl);
							apiUrl = _availableServers.FirstOrDefault();
						}

						counter--;
                    }
                } while (counter > 0 && (response == null || !response.IsSuccessStatusCode));
				
                // Either a success, the last failed response received, or null when every attempt
                // threw.
                return response;
			}
			catch (Exception ex)
			{
				// With an empty server list, the inner handler's RemoveAt throws and lands here,
				// so callers get null.
				return null;
			}
		}

		/// <summary>
		/// Starts the timer that will raise the event after 2 seconds
		/// </summary>
		private void ProcessCheckLicence()
		{
			int interval = 2 * 1000;	//2 seconds
			
			// Runs on its own short-lived thread that ends after arming the timer; Elapsed then
			// runs on a thread-pool thread.
			checkTimer = new Timer();
			// Hook up the Elapsed event for the timer. 
			checkTimer.Interval = interval;
			// One-shot: the next timer comes from the check this one triggers.
			checkTimer.AutoReset = false;

			if (interval > 0)
				checkTimer.Enabled = true;

			checkTimer.Elapsed += checkTimerHandler;
		}

		private async void checkTimerHandler(Object? sender, EventArgs e)
		{
			// Passing true makes this check arm the next timer and report the status.
			CheckLicenseType(email, password, license, startThread: true);
		}

		/// <summary>
		/// Reading while the level is NA reruns Initialize, with its registry read, login loop and
		/// a new polling thread; the Enable methods read the field directly and skip this.
		/// </summary>
		public LicenseTypes CurrentLincenseLevel
		{
			get {
				if(currentLicenseLevel == LicenseTypes.NA)
				{
					Initialize();
				}
				return currentLicenseLevel; 
			}
			set { currentLicenseLevel = value; }
		}

		/// <summary>
		/// Levels are cumulative in the order Student, TMSElite, Quantum, the next enum level, then
		/// SuperQuantum; each level allows items tagged with itself or a lower level. Example: for
		/// Quantum, items tagged Student, TMSElite or Quantum pass and the rest are dropped. NA
		/// allows nothing, items tagged NA never pass, and values keep the input order.
		/// </summary>
		public static string[] AllowedOptions(List<ComboValues> comboValues, LicenseTypes currentLicenseLevel)
		{
			List<string> allowedOptions = comboValues.Where(x =>
														{
															bool allowed = false;

															switch (currentLicenseLevel)
															{
																case LicenseTypes.Student:
																	if (x.LicenseType == currentLicenseLevel)
																		allowed = true;
																	break;
																case LicenseTypes.TMSElite:
																	if (x.LicenseType == LicenseTypes.TMSElite
																		|| x.LicenseType == LicenseTypes.Student)
																		allowed = true;
																	break;
																case LicenseTypes.Quantum:
																	// The negated test reads as: the item is TMSElite or
																	// Student, or it is Quantum.
																	if (!(x.LicenseType != LicenseTypes.TMSElite
																		&& x.LicenseType != LicenseTypes.Student)
																		|| x.LicenseType == LicenseTypes.Quantum)
																		allowed = true;
																	break;
																case LicenseTypes.CyneVex:
																	if (!(x.LicenseType != LicenseTypes.TMSElite
																		&& x.LicenseType != LicenseTypes.Student
																		&& x.LicenseType != LicenseTypes.Quantum)
																		|| x.LicenseType == LicenseTypes.CyneVex)
																		allowed = true;
																	break;
																case LicenseTypes.SuperQuantum:
																	if (!(x.LicenseType != LicenseTypes.TMSElite
																		&& x.LicenseType != LicenseTypes.Student
																		&& x.LicenseType != LicenseTypes.Quantum
																		&& x.LicenseType != LicenseTypes.CyneVex)
																		|| x.LicenseType == LicenseTypes.SuperQuantum)
																		allowed = true;
																	break;
																default:
																	break;
															}

															return allowed;

														}).Select(x => x.Value).ToList();

			return allowedOptions.ToArray();
		}

		/// <summary>
		/// The tab appears only for SuperQuantum with the combo box set to "Yes"; the panel appears
		/// for the two highest levels with "Yes". The comparison is exact and case-sensitive, and a
		/// null combo box counts as not "Yes".
		/// </summary>
		public void EnableLiveTradingTab(TabControl mainTabControl, TabPage liveTradingTab = null, ComboBox enableLiveTrading = null,
						Panel liveTradingPanel = null)
		{
			bool tabPage = false;
			bool switchPanel = false;

			switch (currentLicenseLevel)
			{
				case LicenseTypes.Student:
					tabPage = false;
					break;
				case LicenseTypes.TMSElite:
					tabPage = false;
					break;
				case LicenseTypes.Quantum:
					tabPage = false;
					break;
				case LicenseTypes.CyneVex:
					switchPanel = enableLiveTrading?.Text == "Yes" ? true : false;
					
					tabPage = false;
					break;
				case LicenseTypes.SuperQuantum:
					switchPanel = enableLiveTrading?.Text == "Yes" ? true : false;

					tabPage = enableLiveTrading?.Text == "Yes" ? true : false;
					break;
				default:
					break;
			}

			if (!tabPage)
			{
				// Checking membership first keeps repeated calls from adding the tab twice.
				if (mainTabControl.TabPages.IndexOf(liveTradingTab) != -1)
					mainTabControl.TabPages.Remove(liveTradingTab);
			}
			else
			{
				if (mainTabControl.TabPages.IndexOf(liveTradingTab) == -1)
					mainTabControl.TabPages.Add(liveTradingTab);
			}

			// CyneVex's Form1 has no live trading panel to switch.
			if (liveTradingPanel == null)
				return;

			// Height changes with visibility, so the panel shows at 90 pixels and collapses to 0.
			if (switchPanel)
			{
				liveTradingPanel.Visible = true;
				liveTradingPanel.Height = 90;
			}
			else
			{
				liveTradingPanel.Visible = false;
				liveTradingPanel.Height = 0;
			}
		}

		/// <summary>
		/// Every level leaves tabVisible false, so the tab is always removed, and it is never added
		/// back here.
		/// </summary>
		public void EnableHomeTab(TabControl mainTabControl, TabPage tabPage)
		{
			bool tabVisible = false;
			switch (currentLicenseLevel)
			{
				case LicenseTypes.Student:
					tabVisible = false;
					break;
				case LicenseTypes.TMSElite:
					tabVisible = false;
					break;
				case LicenseTypes.Quantum:
					tabVisible = false;
					break;
				case LicenseTypes.CyneVex:
					tabVisible = false;
					break;
				case LicenseTypes.SuperQuantum:
					tabVisible = false;
					break;
				default:
					break;
			}
			if (!tabVisible)
				mainTabControl.TabPages.Remove(tabPage);
		}

		/// <summary>
		/// Only Student and unlisted levels such as NA remove the tab; the method never adds it
		/// back.
		/// </summary>
		public void EnableOrdersTab(TabControl mainTabControl, TabPage tabPage)
		{
			bool tabVisible = false;
			switch (currentLicenseLevel)
			{
				case LicenseTypes.Student:
					tabVisible = false;
					break;
				case LicenseTypes.TMSElite:
					tabVisible = true;
					break;
				case LicenseTypes.Quantum:
					tabVisible = true;
					break;
				case LicenseTypes.CyneVex:
					tabVisible = true;
					break;
				case LicenseTypes.SuperQuantum:
					tabVisible = true;
					break;
				default:
					break;
			}
			if (!tabVisible)
				mainTabControl.TabPages.Remove(tabPage);
		}

		/// <summary>
		/// Every level leaves tabVisible false, so the tab is always removed.
		/// </summary>
		public void EnableMonitoringTab(TabControl mainTabControl, TabPage tabPage)
		{
			bool tabVisible = false;
			switch (currentLicenseLevel)
			{
				case LicenseTypes.Student:
					tabVisible = false;
					break;
				case LicenseTypes.TMSElite:
					tabVisible = false;
					break;
				case LicenseTypes.Quantum:
					tabVisible = false;
					break;
				case LicenseTypes.CyneVex:
					tabVisible = false;
					break;
				case LicenseTypes.SuperQuantum:
					tabVisible = false;
					break;
				default:
					break;
			}
			if (!tabVisible)
				mainTabControl.TabPages.Remove(tabPage);
		}

		private class LicenseServerRecord
		{
			public string URL { get; set; }
			public int Order { get; set; }
		}
	}

}
