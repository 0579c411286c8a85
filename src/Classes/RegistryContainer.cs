namespace ActiveReports_Designer.Classes
{
	using ActiveReports_Common;
	using Microsoft.Win32;
	using System;

	/// <summary>
	/// Registry container.
	/// </summary>
	public class RegistryContainer
	{
		// Registry key names.
		private const string RegistryRecentFile1 = "RECENTFILE-1";
		private const string RegistryRecentFile2 = "RECENTFILE-2";
		private const string RegistryRecentFile3 = "RECENTFILE-3";
		private const string RegistryRecentFile4 = "RECENTFILE-4";
		private const string RegistryRecentFile5 = "RECENTFILE-5";
		private const string RegistryRecoveryStatus = "RECOVERY-STATUS";
		private const string RegistryRecoveryRpx = "RECOVERY-RPX";
		private const string RegistryRecoveryTmp = "RECOVERY-TMP";

		// Registry utilities instance.
		private readonly RegistryUtilities registryUtilities;

		/// <summary>
		/// Initializes a new instance of the <see cref="RegistryContainer"/> class.
		/// </summary>
		/// <param name="registryUtilities">An instance of <see cref="RegistryUtilities"/>.</param>
		/// <param name="registryData">An instance of <see cref="RegistryData"/>.</param>
		public RegistryContainer(RegistryUtilities registryUtilities, RegistryData registryData)
		{
			this.registryUtilities = registryUtilities;
			this.RegistryData = registryData;
		}

		/// <summary>
		/// Gets or sets the registry data.
		/// </summary>
		/// <value>
		/// The registry data.
		/// </value>
		public RegistryData RegistryData { get; set; }

		/// <summary>
		/// Reads the registry data.
		/// </summary>
		public void ReadData()
		{
			// Defaults must be set before reading so that any key missing from the registry still
			// leaves a usable value.
			this.InitData();

			// Each stored value replaces its default only when the check for that key passes;
			// otherwise the default set by InitData stays.
			if (RegistryUtilities.ValidateRunDialogRegistry(RegistryRecoveryStatus))
			{
				this.RegistryData.RecoveryData.Status = GetRegI(RegistryRecoveryStatus);
			}

			if (RegistryUtilities.ValidateRunDialogRegistry(RegistryRecoveryRpx))
			{
				this.RegistryData.RecoveryData.RpxName = GetRegS(RegistryRecoveryRpx);
			}

			if (RegistryUtilities.ValidateRunDialogRegistry(RegistryRecoveryTmp))
			{
				this.RegistryData.RecoveryData.TmpName = GetRegS(RegistryRecoveryTmp);
			}

			if (RegistryUtilities.ValidateRunDialogRegistry(RegistryRecentFile1))
			{
				// Recent files use indices 1 to 5 of a six-slot array; index 0 is never read from
				// or written to the registry.
				this.RegistryData.RecentFiles[1] = GetRegS(RegistryRecentFile1);
			}

			if (RegistryUtilities.ValidateRunDialogRegistry(RegistryRecentFile2))
			{
				this.RegistryData.RecentFiles[2] = GetRegS(RegistryRecentFile2);
			}

			if (RegistryUtilities.ValidateRunDialogRegistry(RegistryRecentFile3))
			{
				this.RegistryData.RecentFiles[3] = GetRegS(RegistryRecentFile3);
			}

			if (RegistryUtilities.ValidateRunDialogRegistry(RegistryRecentFile4))
			{
				this.RegistryData.RecentFiles[4] = GetRegS(RegistryRecentFile4);
			}

			if (RegistryUtilities.ValidateRunDialogRegistry(RegistryRecentFile5))
			{
				this.RegistryData.RecentFiles[5] = GetRegS(RegistryRecentFile5);
			}
		}

		/// <summary>
		/// Writes the registry data.
		/// </summary>
		public void WriteData()
		{
			// Every value is written on each call; the bool results of the setters are discarded,
			// so a failed write goes unreported.
			SetRegI(RegistryRecoveryStatus, this.RegistryData.RecoveryData.Status);
			SetRegS(RegistryRecoveryRpx, this.RegistryData.RecoveryData.RpxName);
			SetRegS(RegistryRecoveryTmp, this.RegistryData.RecoveryData.TmpName);
			SetRegS(RegistryRecentFile1, this.RegistryData.RecentFiles[1]);
			SetRegS(RegistryRecentFile2, this.RegistryData.RecentFiles[2]);
			SetRegS(RegistryRecentFile3, this.RegistryData.RecentFiles[3]);
			SetRegS(RegistryRecentFile4, this.RegistryData.RecentFiles[4]);
			SetRegS(RegistryRecentFile5, this.RegistryData.RecentFiles[5]);
		}

		/// <summary>
		/// Gets the registry integer value.
		/// </summary>
		/// <param name="name">The registry value name.</param>
		/// <returns>Returns the registry integer value.</returns>
		private static int GetRegI(string name)
		{
			// CreateSubKey opens the key or creates it, so even a read can create the key under
			// the current user.
			RegistryKey objRegistryKey = Registry.CurrentUser.CreateSubKey(DorririaFolders.DorririaReportRegistryKey);
			string stored = null;

			try
			{
				// A missing value gives null, which falls through to the -1 result.
				stored = objRegistryKey.GetValue(name, null)?.ToString();
			}
			catch (Exception)
			{
				// Ignore
			}
			finally
			{
				objRegistryKey?.Close();
			}

			if (stored != null)
			{
				// int.Parse sits outside the try, so a stored value that is not a whole number
				// throws to the caller instead of falling back to -1.
				int value = int.Parse(stored);
				// Negative stored values come back as -1.
				if (value >= 0)
				{
					return value;
				}
			}

			return -1;
		}

		/// <summary>
		/// Gets the registry string value.
		/// </summary>
		/// <param name="name">The registry value name.</param>
		/// <returns>Returns the registry string value.</returns>
		private static string GetRegS(string name)
		{
			RegistryKey objRegistryKey = Registry.CurrentUser.CreateSubKey(DorririaFolders.DorririaReportRegistryKey);
			try
			{
				// A missing value or a swallowed exception both give null, and ReadData then
				// stores that null over the default.
				return objRegistryKey.GetValue(name, null)?.ToString();
			}
			catch (Exception)
			{
				// Ignore
			}
			finally
			{
				objRegistryKey?.Close();
			}

			return null;
		}

		/// <summary>
		/// Sets the registry integer value.
		/// </summary>
		/// <param name="name">The registry value name.</param>
		/// <param name="value">The value.</param>
		/// <returns>Returns true if registry set correctly, otherwise false.</returns>
		private static bool SetRegI(string name, int value)
		{
			RegistryKey objRegistryKey = Registry.CurrentUser.CreateSubKey(DorririaFolders.DorririaReportRegistryKey);
			bool functionReturnValue = true;

			try
			{
				// The integer is stored as a string, which is why GetRegI parses the text form
				// rather than casting.
				objRegistryKey.SetValue(name, value.ToString());
			}
			catch (Exception)
			{
				functionReturnValue = false;
			}
			finally
			{
				objRegistryKey?.Close();
			}

			return functionReturnValue;
		}

		/// <summary>
		/// Sets the registry string value.
		/// </summary>
		/// <param name="name">The registry value name.</param>
		/// <param name="value">The value.</param>
		/// <returns>Returns true if registry set correctly, otherwise false.</returns>
		private static bool SetRegS(string name, string value)
		{
			RegistryKey objRegistryKey = Registry.CurrentUser.CreateSubKey(DorririaFolders.DorririaReportRegistryKey);
			bool functionReturnValue = true;

			try
			{
				// A null value makes SetValue throw, which is caught here and reported as false.
				objRegistryKey.SetValue(name, value);
			}
			catch (Exception)
			{
				functionReturnValue = false;
			}
			finally
			{
				objRegistryKey?.Close();
			}

			return functionReturnValue;
		}

		/// <summary>
		/// Initializes the registry data.
		/// </summary>
		private void InitData()
		{
			// Every slot, including the unused index 0, gets a placeholder of its own index, so
			// slots 2 to 5 read "2" to "5" until the registry supplies a value.
			for (int i = 0; i < 6; i++)
			{
				this.RegistryData.RecentFiles[i] = i.ToString();
			}

			this.RegistryData.RecentFiles[1] = this.registryUtilities.GetReportsDirectory() + "\\T.RPX";
			// The temporary file name is made on every read, even when the registry later supplies
			// a stored one.
			string tempFile = this.registryUtilities.TempName("ActiveReports_Designer_Temp", ".RPX");
			this.RegistryData.RecoveryData.RpxName = StringConstants.TdotRpx;
			this.RegistryData.RecoveryData.TmpName = tempFile;
			this.RegistryData.RecoveryData.Status = 0;
		}
	}
}
