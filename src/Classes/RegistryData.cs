namespace ActiveReports_Designer.Classes
{
	/// <summary>
	/// Registry data.
	/// </summary>
	public class RegistryData
	{
		/// <summary>
		/// Gets or sets the recovery data.
		/// </summary>
		/// <value>
		/// The recovery data.
		/// </value>
		public RecoveryData Rd { get; set; } = new RecoveryData();

		/// <summary>
		/// Gets or sets the recent files.
		/// </summary>
		/// <value>
		/// The recent files.
		/// </value>
		public string[] Rf { get; set; } = new string[6];
	}
}
