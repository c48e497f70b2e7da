/*
 * Keeps named shell workspaces in a dictionary, creates each one with its type's parameterless
 * constructor, and disposes all of them together.
 */
using System.Collections.Generic;

namespace Sage.UI.WorkingArea
{
  internal class Workspaces
  {
    public Workspaces()
    {
      workspaces = new Dictionary<string, IShellWorkspace>();
    }

    private Dictionary<string, IShellWorkspace> workspaces;

    public void Dispose()
    {
      // Every workspace is disposed before the map is cleared, so the collection is empty and can
      // be reused afterwards.
      foreach (IShellWorkspace exworkspace in workspaces.Values)
      {
        exworkspace.Dispose();
      }
      workspaces.Clear();
    }

    public int Count
    {
      get
      { 
        return workspaces.Count;
      }
    }

    public IShellWorkspace this[string workspaceName]
    {
      get
      {
        // Throws KeyNotFoundException for an unknown name; no lookup here returns null.
        return this.workspaces[workspaceName];
      }
    }

    public IEnumerator<IShellWorkspace> GetEnumerator()
    {
      return (IEnumerator<IShellWorkspace>)workspaces.Values.GetEnumerator();
    }

    public void AddNew<workspaceType>(string workspaceName) where workspaceType: IShellWorkspace, new() 
    {  
      workspaceType tmpWorkspace;
      if (typeof(workspaceType).IsValueType)
      {
        tmpWorkspace = new workspaceType();
      }
      else
      {
        tmpWorkspace = new workspaceType();
      }
      // Names must be unique: adding an existing name throws ArgumentException.
      this.workspaces.Add(workspaceName, (IShellWorkspace)tmpWorkspace);
    }
  }
}
