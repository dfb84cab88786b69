/*
 * Enumeration of device platform kinds, with Unknown as the default value.
 */
namespace Zentevo.Tools.PDA 
{
	public enum PlatformType
	{
		Unknown,
		WindowsCENet,
		PocketPC,
		SmartPhone
	}
}
