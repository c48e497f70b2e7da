/*
 * Holds the root folders the shell reads files from, and derives each root's working-area
 * subfolder by appending a fixed relative segment. Setters turn relative input into absolute paths
 * against the process's current directory. The base and custom roots start at that directory. The
 * common and image roots start empty and fall back to computed values until they are assigned,
 * with the common fallback taken from WorkingAreaShell.
 */
using System.IO;

namespace Sage.UI.WorkingArea
{
  public class PathInfo
  {
    private string _CommonFilesPath;
    private string _BaseFilesPath;
    private string _CustomFilesPath;
    private string _ImageFilesPath;
    /// <summary>
    /// Relative segment appended to each root: a base root of C:\App gives a base working-area path
    /// of C:\App\UI\WorkingArea.
    /// </summary>
    internal static readonly string WorkingAreaFilesPath = Path.Combine("UI", "WorkingArea");

    internal PathInfo()
    {
      this._CommonFilesPath = "";
      this._BaseFilesPath = this._CustomFilesPath = System.Environment.CurrentDirectory;
      this._ImageFilesPath = "";
    }

    /// <summary>
    /// Common folder path from local Working Area Files Path.
    /// (%WORKINGAREA%)
    /// </summary>
    public string CommonFilesPath
    {
      get
      {
        // An empty field means no common root was assigned, so the shell-wide value is used.
        // CommonWorkingAreaFilesPath returns that same value in this case, without appending the
        // subfolder.
        if (_CommonFilesPath == "")
          return WorkingAreaShell.CommonWorkingAreaFilesPath;
        else
          return _CommonFilesPath;
      }
      set
      {
        // Relative input is resolved once, at assignment, against the current directory; a later
        // change of directory does not move it.
        if (!Path.IsPathRooted(value))
        {
          value = Path.GetFullPath(value);
        }
        _CommonFilesPath = value;
      }
    }

    /// <summary>
    /// Common path from local Working Area Files Path.
    /// (%LOCAL_WORKINGAREA%)
    /// </summary>
    public string CommonWorkingAreaFilesPath
    {
      get
      {
        // Calculate path...
        if (_CommonFilesPath == "")
          return WorkingAreaShell.CommonWorkingAreaFilesPath;
        else
          return Path.Combine(_CommonFilesPath, WorkingAreaFilesPath);
      }
    }

    /// <summary>
    /// Base Files.
    /// (%BASE%).
    /// </summary>
    public string BaseFilesPath
    {
      get
      {
        return _BaseFilesPath;
      }
      set
      {
        if (!Path.IsPathRooted(value))
        {
          value = Path.GetFullPath(value);
        }
        _BaseFilesPath = value;
      }
    }

    /// <summary>
    /// Base Files.
    /// (%WORKINGAREA%).
    /// </summary>
    public string BaseWorkingAreaFilesPath
    {
      get
      {
        //...calculate path 
        return Path.Combine(_BaseFilesPath, WorkingAreaFilesPath);
      }
    }

    /// <summary>
    /// Global customization local path.
    /// (%LOCAL%).
    /// </summary>
    public string CustomFilesPath
    {
      get
      {
        return _CustomFilesPath;
      }
      set
      {
        if (!Path.IsPathRooted(value))
        {
          value = Path.GetFullPath(value);
        }
        _CustomFilesPath = value;
      }
    }

    /// <summary>
    /// Global customization local path.
    /// (%DBLOCAL_WORKINGAREA%).
    /// </summary>
    public string CustomWorkingAreaFilesPath
    {
      get
      {
        // Calculate path...
        return Path.Combine(_CustomFilesPath, WorkingAreaFilesPath);
      }
    }

    /// <summary>
    /// Images path.
    /// (%IMAGES%).
    /// </summary>
    public string ImageFilesPath
    {
      get
      {
        //Result...
        string result = _ImageFilesPath;

        //If empty...
        if (result == "")
          //...calculate path 
          result = Path.Combine(_BaseFilesPath, "Icones");

        //Return...
        return result;
      }
      set
      {
        // An empty string throws from GetFullPath, so the computed fallback lasts only until a
        // path is first assigned.
        if (!Path.IsPathRooted(value))
        {
          value = Path.GetFullPath(value);
        }
        _ImageFilesPath = value;
      }
    }
  }
}
