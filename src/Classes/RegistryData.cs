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
		public RecoveryData RecoveryData { get; set; } = new RecoveryData();

		/// <summary>
		/// Gets or sets the recent files.
		/// </summary>
		/// <value>
		/// The recent files.
		/// </value>
		public string[] RecentFiles { get; set; } = new string[6];
	}
}
