/*
 * Holds a set of InputPanelInfo objects and hands one SIP-enabled value to each one's Apply, in
 * array order.
 */
using Microsoft.WindowsCE.Forms;
using Zentevo.Tools;

namespace Zentevo.Tools.PDA
{
/// <summary>
/// Allows simple usage of SIP Preferences.
/// </summary>
	public class InputPanelTool
	{
		private InputPanelInfo[] _inputPanelInfo;

		public InputPanelTool(InputPanelInfo[] inputPanelInfo)
		{
			_inputPanelInfo = inputPanelInfo;
		}

		public void Apply(bool sipEnabled)
		{
			foreach (InputPanelInfo inputPanelInfo in _inputPanelInfo)
			{
				inputPanelInfo.Apply(sipEnabled);
			}
		}
	}
}
