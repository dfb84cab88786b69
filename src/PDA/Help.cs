/*
 * Opens topics of a help file that is given by name and resolved in the Windows special folder.
 */
using System.Diagnostics;
using System.IO;
using Microsoft.WindowsCE.Forms;

namespace Zentevo.Tools.PDA
{
  public class Help
  {
    private string _helpFile;
  
    public string HelpFileName
    {
      get { return _helpFile; }
    }

    public string FullQualifiedHelpFileName
    {
      get 
      {
        return Path.Combine(SpecialFolder.GetPath(SpecialFolderType.Windows), _helpFile);  
      }
    }

    public Help(string helpFile)
    {
      _helpFile = helpFile;
    }
    public void Open()
    {
      OpenTopic("Main_Contents");
    }
    public void OpenTopic(string topic)
    {
      string param = _helpFile + "#" + topic;
      if (Core.Platform != PlatformType.SmartPhone)
      {
        int nHr = Zentevo4CF.OpenApplication("PegHelp.exe", param);
        if (nHr == 0 || nHr == -1) Process.Create("PegHelp.exe", param);
      }
      else
      {
        string cmd = "file://" + Path.Combine(SpecialFolder.GetPath(SpecialFolderType.Windows), param);
        Process.Create("iexplore.exe", cmd);
      }
    }
  }

}
