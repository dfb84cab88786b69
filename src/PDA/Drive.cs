/*
 * Reports capacity and usage for the device's memory areas and storage cards through native
 * Windows CE calls in coredll. Init snapshots global memory status and object store information
 * into static fields, then builds one Drive per chosen type and adds it to the collection. Each
 * constructor reads those snapshots or queries free space for a path, and sets size, used bytes,
 * percentage and availability once. The properties only return these stored values.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Zentevo.Tools.PDA
{
	/// <summary>
	/// A PDA Drive
	/// </summary>
	public class Drive : IDisposable
	{
		#region internal signatures
	
		/// <summary>
		/// Sequential layout keeps the fields in declared order so the native call can fill them as
		/// its memory status record; each value arrives as a 32-bit int.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		protected struct MEMORYSTATUS 
		{
			public int dwLength;
			public int dwMemoryLoad;
			public int dwTotalPhys;
			public int dwAvailPhys;
			public int dwTotalPageFile;
			public int dwAvailPageFile;
			public int dwTotalVirtual;
			public int dwAvailVirtual;
		}
	
		[StructLayout(LayoutKind.Sequential)]
		protected struct STORE_INFORMATION 
		{
			public int dwStoreSize;
			public int dwFreeSize;
		}
		
		[DllImport("coredll.dll")]
		private static extern void GlobalMemoryStatus(out MEMORYSTATUS memStatus);

		[DllImport("coredll.dll")]
    private static extern bool GetDiskFreeSpaceEx(
			string directoryName,
			out long freeBytesAvailableToCaller,
			out long totalNumberOfBytes, 
			out long totalNumberOfFreeBytes);

		[DllImport("coredll.dll")]
    private static extern bool GetStoreInformation(out STORE_INFORMATION storeInfo);

		#endregion

		#region Constructors & Destructors
	
		/// <summary>
		/// Creates a drive of the given type
		/// </summary>
		/// <param name="type"></param>
		protected Drive(Type type)
		{
			// Reset for now
			this._disposed = false;
			this._friendlyName = string.Empty;
			this._size = 0;
			this._used = 0;
			this._usedPercent = 0;
			this._available = true;
			this._inserted = true;

			this._type = type;

			if (this._type == Type.MemoryLoad) 
			{
				// Memory load
				this._friendlyName = "Memory utilization";
				// Only this branch sets a percentage without size or used bytes, taking the load
				// figure straight from the snapshot Init took.
				this._usedPercent = s_memoryStatus.dwMemoryLoad;
			}	
			else if (this._type == Type.ObjectStore) 
			{
				// ObjectStore
				this._friendlyName = "Object Store";
				this._size = s_storeInformation.dwStoreSize;
				this._used = s_storeInformation.dwStoreSize - s_storeInformation.dwFreeSize;
				// Multiplying before dividing keeps precision in long arithmetic before the cast:
				// a store of 1000 bytes with 250 free gives used 750 and 100*750/1000 = 75;
				// integer division truncates, so 333 used of 1000 yields 33.
				this._usedPercent = (int)((100 * this._used) / this._size);
			} 
			else if (this._type == Type.Virtual) 
			{
				// Virtual
				this._friendlyName = "Virtual";
				this._size = s_memoryStatus.dwTotalVirtual;
				this._used = s_memoryStatus.dwTotalVirtual - s_memoryStatus.dwAvailVirtual;
				this._usedPercent = (int)((100 * this._used) / this._size);
			} 
			else if (this._type == Type.ApplicationRAM) 
			{
				// Programs (RAM)
				this._friendlyName = "Programs (RAM)";
				this._size = s_memoryStatus.dwTotalPhys;
				this._used = s_memoryStatus.dwTotalPhys - s_memoryStatus.dwAvailPhys;
				this._usedPercent = (int)((100 * this._used) / this._size);
			} 
			else if (this._type == Type.DataRAM) 
			{
				// Data (RAM)
				this._friendlyName = "Data (RAM)";
				long freeBytesAvailable;
				long totalBytes;
				long totalFreeBytes;
				Drive.GetDiskFreeSpaceEx("", out freeBytesAvailable, out totalBytes, out totalFreeBytes);

				this._size = totalBytes;
				this._used = totalBytes - totalFreeBytes;
				this._usedPercent = (int)((100 * this._used) / this._size);
			} 
			else if (this._type == Type.FlashDrive) 
			{
				// Flash drive
				string folder = StorageFolder.FlashDriveFolder();
				// An empty folder from the lookup falls back to a generic label; otherwise the
				// folder path itself becomes the name, and StorageCard may append a status suffix
				// to either.
				this._friendlyName = folder==string.Empty ? "Flash drive" : folder;
				this.StorageCard(folder);
			} 
			else if (this._type == Type.CompactFlash) 
			{
				// Compact Flash
				this._friendlyName = "CF Card";
				this.StorageCard(StorageFolder.CompactFlashFolder());
			} 
			else if (this._type == Type.SecureDigital) 
			{
				// Secure Digital
				this._friendlyName = "SD Card";
				this.StorageCard(StorageFolder.SecureDigitalFolder());
			} 
			else 
			{
				// Reached only by a value outside the eight named members, such as an integer cast
				// to Type.
				throw new Exception(String.Format("Unknown drive type: {0}", this._type.ToString()));
			}
		}

		/// <summary>
		/// Sets availability and figures from a card folder: an empty folder string means no card
		/// slot is mapped, a missing directory means mapped but not inserted, and only an existing
		/// directory gets measured.
		/// </summary>
		private void StorageCard(string folder)
		{
			if (folder == string.Empty) 
			{
				// No Flash drive mapped to folder
				this._friendlyName += " (not available)";
				this._available = false;
				this._inserted = false;
			} 
			else if (!System.IO.Directory.Exists(folder)) 
			{
				// Windows CE 5.0 attempts to re-mount if the storage card has been physically removed.
				// An event notification (SD_DISK_ARRIVAL) is sent if the PCMCIA Flash Disk or CompactFlash Disk has been successfully re-mounted.
				this._friendlyName += " (not inserted)";
				// Available stays true here, so a mapped slot without a card reports Available
				// true, Inserted false and zero size.
				this._inserted = false;
			} 
			else 
			{
				long freeBytesAvailable;
				long totalBytes;
				long totalFreeBytes;
				Drive.GetDiskFreeSpaceEx(folder, out freeBytesAvailable, out totalBytes, out totalFreeBytes);

				this._size = totalBytes;
				this._used = totalBytes - totalFreeBytes;
				this._usedPercent = (int)((100 * this._used) / this._size);
			}
		}

		/// <summary>
		/// Destructor
		/// </summary>
		~Drive()
		{
			// Ensure that all unmanaged resources get destroyed
			this.Dispose(false);
		}
	
		#endregion

		#region IDisposable Members
	
		/// <summary>
		/// Dispose the object
		/// </summary>
		public void Dispose()
		{
			// Call the Virtual Dispose.
			this.Dispose(true);

			// Take object off the finalization queue.
			GC.SuppressFinalize(this);
		}

		private bool _disposed;
		protected virtual void Dispose(bool disposing)
		{
			if (!this._disposed)
			{ 
			}	
			// Note disposing has been done.
			this._disposed = true;			
		}
	
		#endregion

		#region Public properties

		private string _friendlyName;
		public string FriendlyName	{get{return this._friendlyName;}}
		
		/// <summary>
		/// Inside Drive this nested enum hides System.Type, so unqualified Type here means the
		/// drive category.
		/// </summary>
		public enum Type 
		{
			MemoryLoad = 0,
			ObjectStore = 1,
			Virtual = 2,
			ApplicationRAM = 3,
			DataRAM = 4,
			FlashDrive = 5,
			CompactFlash = 6,
			SecureDigital = 7
		}

		private Type _type;
		public Type DriveType	{get{return this._type;}}
		
		/// <summary>
		/// Shared by every Drive and written only by Init, so Init must run before any drive that
		/// reads memory or store figures is built.
		/// </summary>
		private static MEMORYSTATUS s_memoryStatus;
		private static STORE_INFORMATION s_storeInformation;

		private long _size;
		public long Size	{get{return this._size;}}
		
		private long _used;
		public long Used	{get{return this._used;}}
		
		/// <summary>
		/// Derived on each read rather than stored; for an unavailable or uninserted card both
		/// parts are zero, so Free is zero.
		/// </summary>
		public long Free	{get{return this._size - this._used;}}

		private int _usedPercent;
		public int UsedPercent	{get{return this._usedPercent;}}

		private bool _available;
		public bool Available	{get{return this._available;}}
		
		private bool _inserted;
		public bool Inserted	{get{return this._inserted;}}

		#endregion
		
		#region Public methods
	
		/// <summary>
		/// Initialises shared Memory instance and fills drives collection
		/// </summary>
		/// <returns></returns>
		public static void Init(DriveCollection driveCollection)
		{
			GlobalMemoryStatus(out Drive.s_memoryStatus);
			GetStoreInformation(out Drive.s_storeInformation);

			driveCollection.Add(new Drive(Drive.Type.ApplicationRAM));
			driveCollection.Add(new Drive(Drive.Type.DataRAM));
			driveCollection.Add(new Drive(Drive.Type.FlashDrive));
			driveCollection.Add(new Drive(Drive.Type.CompactFlash));
			driveCollection.Add(new Drive(Drive.Type.SecureDigital));
		}
	
		#endregion
	}
}
