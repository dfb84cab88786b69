/*
 * Builds version and product text from the identity of the executing assembly.
 */
using System;
using System.Text;
using System.Reflection;

public class QuadaDor
{
    /// <summary>
    /// The major, minor and suffix defaults stay as written, but the constructor always replaces
    /// _version.
    /// </summary>
    private string _version = "4.3.*";
    private string _versionMajor = "4";
    private string _versionMinor = "3";
    private string _versionSpecial = "";

    public QuadaDor()
	{
		string path = Assembly.GetExecutingAssembly().FullName;
        // An assembly full name has the form "Name, Version=a.b.c.d, Culture=...,
        // PublicKeyToken=...". Its second comma-separated part, with "Version=" and the spaces
        // removed, gives a.b.c.d.
        _version = path.Split(',')[1].Replace("Version=", string.Empty).Trim();
    }

    public string GetProductVersion()
    {
        return _version.Trim();
    }

    public string GetProductInformation()
    {
        StringBuilder s = new StringBuilder("QuadaDor");
        s.Append(" ");
        s.Append(this._version);
        // The bracketed part comes from the fixed major, minor and suffix fields, so it can differ
        // from the assembly version printed before it.
        s.Append(" (" + _versionMajor + "." + _versionMinor + this._versionSpecial + ")");
        s.Append(" RELEASE Build");
        s.Append(" - ");
        s.Append("Copyright (c) 2006-2010 by Sample Author (http://www.mobiletools.example) (mailto:info@mobiletools.example)");
        return s.ToString();
    }
}
