/*
 * Four IComparer implementations order FileInfo and DirectoryInfo objects by size, name, last
 * write time or attributes, for sorts that take an IComparer. Each first tries both arguments as
 * FileInfo. When neither is a file, both are treated as DirectoryInfo and compared with each
 * other. When only one is a file, the other gets a floor value, so directories sort ahead of files
 * in ascending order.
 */
using System;
using System.IO;
using System.Collections;

namespace Zentevo.Tools.PDA
{
  class SizeComparer : IComparer
  {
    #region IComparer Members

    public int Compare(object info1, object info2)
    {
      FileInfo fi1 = info1 as FileInfo;
      FileInfo fi2 = info2 as FileInfo;
      // A non-file takes -1, below any real length; a 0-byte file against a directory gives 0 >
      // -1, so Compare returns 1 and the directory comes first.
      long l1 = fi1 == null ? -1 : fi1.Length;
      long l2 = fi2 == null ? -1 : fi2.Length;
      if (fi1 == null && fi2 == null)
      {
        DirectoryInfo di1 = info1 as DirectoryInfo;
        DirectoryInfo di2 = info2 as DirectoryInfo;
        // Directories have no length here, so two of them are ordered by name instead.
        return String.Compare(di1.Name, di2.Name);
      }
      else if (l1 > l2) return 1;
      else if (l1 < l2) return -1;
      return 0;

    }

    #endregion

  }
  class NameComparer : IComparer
  {
    #region IComparer Members

    public int Compare(object info1, object info2)
    {
      FileInfo fi1 = info1 as FileInfo;
      FileInfo fi2 = info2 as FileInfo;
      if (fi1 == null && fi2 == null)
      {
        DirectoryInfo di1 = info1 as DirectoryInfo;
        DirectoryInfo di2 = info2 as DirectoryInfo;
        return String.Compare(di1.Name, di2.Name);
      }
      // A directory compared with a file gets the empty string, so it sorts before any file name.
      string s1 = fi1 == null ? String.Empty : fi1.Name;
      string s2 = fi2 == null ? String.Empty : fi2.Name;
      return String.Compare(s1, s2);
    }

    #endregion

  }
  class LastChangeComparer : IComparer
  {
    #region IComparer Members

    public int Compare(object info1, object info2)
    {
      FileInfo fi1 = info1 as FileInfo;
      FileInfo fi2 = info2 as FileInfo;
      if (fi1 == null && fi2 == null)
      {
        DirectoryInfo di1 = info1 as DirectoryInfo;
        DirectoryInfo di2 = info2 as DirectoryInfo;
        if (di1.LastWriteTime > di2.LastWriteTime) return 1;
        if (di1.LastWriteTime < di2.LastWriteTime) return -1;
      }
      else
      {
        // DateTime(1, 1, 1) is the earliest DateTime, so a directory sorts before every file.
        DateTime d1 = fi1 == null ? new DateTime(1, 1, 1) : fi1.LastWriteTime;
        DateTime d2 = fi2 == null ? new DateTime(1, 1, 1) : fi2.LastWriteTime;
        if (d1 > d2) return 1;
        if (d1 < d2) return -1;
      }
      return 0;
    }

    #endregion

  }

  class AttributeComparer : IComparer
  {
    #region IComparer Members

    public int Compare(object info1, object info2)
    {
      FileInfo fi1 = info1 as FileInfo;
      FileInfo fi2 = info2 as FileInfo;
      if (fi1 == null && fi2 == null)
      {
        DirectoryInfo di1 = info1 as DirectoryInfo;
        DirectoryInfo di2 = info2 as DirectoryInfo;
        if ((int)di1.Attributes > (int)di2.Attributes) return 1;
        if ((int)di1.Attributes < (int)di2.Attributes) return -1;
      }
      else
      {
        // A directory paired with a file counts as 0, lower than any file with attribute bits set.
        long l1 = fi1 == null ? 0 : this.Attributes(fi1);
        long l2 = fi2 == null ? 0 : this.Attributes(fi2);
        if (l1 > l2) return 1;
        if (l1 < l2) return -1;
      } 
      return 0;

    }

    /// <summary>
    /// Returns the file's attribute bits widened to long, plus
    /// FileAttributeEx.FileAttributeEncrypted when the file is over 80 bytes, lacks the system flag
    /// and Zentevo.Tools.CCrryyppttoo.CCrryyppttoo.IsEncrypted returns true for its full path.
    /// </summary>
    private long Attributes(FileInfo fi)
    {
      long attributes = (int)fi.Attributes;
      if (fi.Length > 80 && (attributes & (int)FileAttributeEx.FileAttributeSystem) == 0)
      {
          if (Zentevo.Tools.CCrryyppttoo.CCrryyppttoo.IsEncrypted(fi.FullName))
              attributes |= (long)FileAttributeEx.FileAttributeEncrypted;
      }
      return attributes;
    }
    #endregion

  }
}
