using System.IO;
using System.Collections;

namespace Zentevo.Tools.PDA
{
	/// <summary>
	/// Represents all special CF/SD/SM/USB folders on a pda.
	/// </summary>
	public class StorageFolder
	{
		/// <summary>
		/// Attributes that mark a root directory as a mounted storage card.
		/// </summary>
		private const FileAttributes attrStorageCard =
					FileAttributes.Directory |
					FileAttributes.Temporary;

		/// <summary>
		/// Gets the name of the folder whereon the compact flash device is mounted.
		/// </summary>
		/// <returns>The CF folder name</returns>
		public static string CompactFlashFolder()
		{
			// Returns an empty string when the registry value is absent, since that is the default
			// passed to Transfer.
			string result = string.Empty;
			QRegistry reg = new QRegistry();
			reg.Mode = QRegistry.QMode.Read;
			reg.Location = QRegistry.QLocation.HKLMRoot;
			reg.Section = @"Drivers\PCMCIA\ATADisk";
			reg.Transfer("Folder", ref result, string.Empty);
			return result;
		}

		/// <summary>
		/// Gets the name of the folder whereon the secure digital device is mounted.
		/// </summary>
		/// <returns>The SD folder name</returns>
		public static string SecureDigitalFolder()
		{
			string result = string.Empty;
			QRegistry reg = new QRegistry();
			reg.Mode = QRegistry.QMode.Read;
			reg.Location = QRegistry.QLocation.HKLMRoot;
			reg.Section = @"Drivers\SDMMC";
			reg.Transfer("Folder", ref result, string.Empty);
			return result;
		}

		/// <summary>
		/// Gets the name of the folder whereon the flash drive is mounted.
		/// </summary>
		/// <returns>The flash drive folder name</returns>
		public static string FlashDriveFolder()
		{
			// Name of the device's built-in persistent file store.
			return File.GetDeviceSpecificFileStoreName();
		}

		/// <summary>
		/// Gets a list of all storage cards available.
		/// This means every directory in the root directory with the overloaded file attribute set.
		/// </summary>
		/// <returns>A list of all folders.</returns>
		public static string[] GetStorageCardNames()
		{
			ArrayList alResult = new ArrayList();
			DirectoryInfo dir = new DirectoryInfo(@"\");
			foreach (DirectoryInfo subDirs in dir.GetDirectories())
			{
				// All of Directory and Temporary must be set; extra attributes do not exclude a
				// folder.
				if ((subDirs.Attributes & attrStorageCard) == attrStorageCard)
				{
					alResult.Add(subDirs.Name);
				}
			}

			// Returns an empty array when no root folder matches.
			return (string[])alResult.ToArray(typeof(string));
		}
	}
}
