/*
 * Records, for one control, the height or top it should take with the soft input panel shown or
 * hidden, and sets that value on Apply.
 */
using System.Windows.Forms;
namespace Zentevo.Tools.PDA
{
  public class InputPanelInfo
  {
    Control _control;
    InputPanelAction _action;
    int _sipDisabledValue;
    int _sipEnabledValue;
    public InputPanelInfo(Control control, InputPanelAction action)
    {
      Microsoft.WindowsCE.Forms.InputPanel inputPanel = new Microsoft.WindowsCE.Forms.InputPanel();
      _control = control;
      _action = action;
      // Both values are fixed here from the control's current size and the panel height. For
      // example, Height 200 with an 80-pixel panel gives 120 when enabled. Other actions leave
      // both values at 0, and Apply then changes nothing.
      if (_action == InputPanelAction.AdjustHeight)
      {
        _sipDisabledValue = control.Height;
        _sipEnabledValue = control.Height - inputPanel.Bounds.Height;
      }
      else if (_action == InputPanelAction.MoveY)
      {
        _sipDisabledValue = control.Top;
        _sipEnabledValue = control.Top - inputPanel.Bounds.Height;
      }
    }
    public void Apply(bool sipEnabled)
    {
      int iVal = sipEnabled ? _sipEnabledValue : _sipDisabledValue;
      if (_action == InputPanelAction.AdjustHeight)
        _control.Height = iVal;
      else if (_action == InputPanelAction.MoveY)
        _control.Top = iVal;
    }
  }
}
