using System;
using System.Collections;

namespace Zentevo.Tools.PDA
{
	/// <summary>
	/// A collection of PDA drives
	/// </summary>
	public class DriveCollection : CollectionBase, IDisposable
	{
		/// <summary>
		/// Add a Drive object
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public int Add(object item)
		{	
			// Items are stored as plain objects; Dispose later casts each to Drive, so adding
			// anything else makes Dispose throw.
			return base.List.Add(item);
		}

		/// <summary>
		/// Destructor
		/// </summary>
		~DriveCollection()
		{
			// Ensure that all unmanaged resources get destroyed
			Dispose(false);
		}

		/// <summary>
		/// Dispose the object
		/// </summary>
		public void Dispose()
		{
			// Call the Virtual Dispose.
			Dispose(true);
			// Take object off the finalization queue.
			GC.SuppressFinalize(this);
		}

		private bool _disposed = false;
		protected virtual void Dispose(bool disposing)
		{
			// Drives are disposed only on an explicit Dispose call, never from the finalizer, and
			// only the first time.
			if (!this._disposed)
			{
				// If disposing equals true, dispose all managed
				// and unmanaged resources.
				if (disposing)
				{
					// Dispose managed resources
					foreach(Drive aDrive in this.List)
					{
						aDrive.Dispose();
					}
				}
			}
			_disposed = true;			
		}
	}
}
