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
		Move,
		AdjustHeight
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
