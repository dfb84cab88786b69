namespace Zentevo.Tools.PDA
{
	/// <summary>
	/// Keypad text entry modes; values are fixed explicitly, so reordering members does not change
	/// them.
	/// </summary>
	public enum InputMode
	{
		Spell		= 0x00,
		T9			= 0x01,
		Numeric		= 0x02,
		Text		= 0x03
	}

	/// <summary>
	/// How a form reacts when the on-screen keyboard opens: move it or change its height.
	/// </summary>
	public enum InputPanelAction
	{
		MoveY,
		AdjustHeight
	}

	/// <summary>
	/// File attribute bits beyond System.IO.FileAttributes' use: system, and encrypted by
	/// CCrryyppttoo.
	/// </summary>
	public enum FileAttributeEx
	{
		FileAttributeSystem = 0x4,
		FileAttributeEncrypted = 0x4000
	}

	/// <summary>
	/// Window long index of the window style.
	/// </summary>
	public enum WindowStyle
	{
		GWL_STYLE = -16
	}

	/// <summary>
	/// List view style bits: single selection (window style) and grid lines (extended style).
	/// </summary>
	public enum ExtendedListViewStyles
	{
		LVS_SINGLESEL = 0x0004,
		LVS_EX_GRIDLINES = 0x0001
	}

	/// <summary>
	/// Operating system names.
	/// </summary>
	public enum OperatingSystemName
	{
		/// <summary>
		/// Unknown
		/// </summary>
		Unknown,
		/// <summary>
		/// Microsoft Windows CE 1.0
		/// </summary>
		MicrosoftWindowsCE10,
		/// <summary>
		/// Microsoft Windows CE 2.0
		/// </summary>
		MicrosoftWindowsCE20,
		/// <summary>
		/// Microsoft Windows CE 2.1
		/// </summary>
		MicrosoftWindowsCE21,
		/// <summary>
		/// Microsoft Windows CE 2.11
		/// </summary>
		MicrosoftWindowsCE211,
		/// <summary>
		/// Microsoft Windows CE 2.12
		/// </summary>
		MicrosoftWindowsCE212,
		/// <summary>
		/// Microsoft Pocket PC (Windows CE 3.0)
		/// </summary>
		MicrosoftPocketPC,
		/// <summary>
		/// Windows CE 4.0 or Windows CE .NET
		/// </summary>
		WindowsCE40OrWindowsCEDotNet,
		/// <summary>
		/// Windows CE 4.1
		/// </summary>
		WindowsCE41,
		/// <summary>
		/// Windows Mobile 2003 or Windows CE 4.2
		/// </summary>
		WindowsMobile2003OrWindowsCE42,
		/// <summary>
		/// Windows Mobile 2003 SE
		/// </summary>
		WindowsMobile2003SE,
		/// <summary>
		/// Windows CE 5.0
		/// </summary>
		WindowsCE50,
		/// <summary>
		/// Microsoft Windows Mobile 5
		/// </summary>
		MicrosoftWindowsMobile5,
		/// <summary>
		/// Microsoft Windows Mobile 6
		/// </summary>
		MicrosoftWindowsMobile6,
		/// <summary>
		/// Microsoft Windows Phone ("Mango")
		/// </summary>
		WindowsMobile7,
	}
}
