/*
 * Keeps named shell services in a dictionary, creates each one with its type's parameterless
 * constructor, and disposes all of them together.
 */
using System.Collections.Generic;

namespace Sage.UI.WorkingArea
{
  public class Services
  {
    private Dictionary<string, IShellService> services;

    public Services()
    {
      services = new Dictionary<string, IShellService>();
    }

    public void Dispose()
    {
      foreach (IShellService exservice in services.Values)
      {
        exservice.Dispose();
      }
      services.Clear();
    }

    public bool Exists(string serviceName)
    {
      return services.ContainsKey(serviceName);
    }

    public IShellService this[string serviceName]
    {
      get
      {
        return this.services[serviceName];
      }
    }

    public void AddNew<serviceType>(string serviceName) where serviceType : IShellService, new()
    {
      this.services.Add(serviceName, new serviceType());
    }
  }
}
