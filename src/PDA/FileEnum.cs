/*
 * Enumerations naming file list sort orders and special folders, each folder carrying a fixed
 * numeric code.
 */
namespace Zentevo.Tools.PDA
{
	public enum SortModeEnum
	{
		NotSorted,
		BySize,
		ByName,
		ByLastChange,
		ByAttributes
	}

	public enum SpecialFolderType
	{
		Desktop				= 0x0000, 
		ProgramsMenu		= 0x0002, 
		Personal			= 0x0005, 
		Favorites			= 0x0006, 
		Startup				= 0x0007, 
		StartMenu			= 0x000B,
		Fonts				= 0x0014, 
		Windows				= 0x0024,
		ProgramFiles		= 0x0026
	}
}
