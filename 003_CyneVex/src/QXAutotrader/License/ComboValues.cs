using CyneVex.Indicators;

namespace CyneVex.License
{
	/// <summary>
	/// An option of a combo box and the lowest licence level that offers it (LicenseManagerQX.AllowedOptions).
	/// </summary>
	public class ComboValues
	{
		public LicenseTypes LicenseType { get; set; }
		public string Value { get; set; }
	}
}
