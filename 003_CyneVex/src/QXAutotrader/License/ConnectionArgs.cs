using System;

namespace CyneVex.License
{
	/// <summary>
	/// State of the licence connection after each check (LicenseManagerQX.UpdateConnectionStatus).
	/// </summary>
	public class ConnectionArgs : EventArgs
	{
		public string Name { get; set; }
		public string LicenseType { get; set; }
		public string ConnectionStatus { get; set; }
	}
}
