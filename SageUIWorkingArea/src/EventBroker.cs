/*
 * Routes named events to subscribers: each name maps to a list of handlers, and firing calls them
 * in subscription order. Subscribing publishes the name on demand, so publishing first is
 * optional.
 */
using System;
using System.Collections.Generic;

namespace Sage.UI.WorkingArea
{									
  public class EventBroker : IShellService
  {
    private Dictionary<string, List<EventHandler>> _PublishedEvents;

    public EventBroker()
    {
      this._PublishedEvents = new Dictionary<string, List<EventHandler>>();
    }

    public void ClearAllEvents()
    {
      foreach (List<EventHandler> eventHandlers in 
        this._PublishedEvents.Values)
        eventHandlers.Clear();

      this._PublishedEvents.Clear();
    }

    public void PublishEvent(string eventName)
    {
      if (!_PublishedEvents.ContainsKey(eventName))
        _PublishedEvents.Add(eventName, new List<EventHandler>());
    }

    public void SubscribeEvent(string eventName, EventHandler eventHandler)
    {
      if (!_PublishedEvents.ContainsKey(eventName))
        PublishEvent(eventName);
      // Handlers are not de-duplicated, so a handler subscribed twice runs twice on each fire.
      _PublishedEvents[eventName].Add(eventHandler);
    }

    public void FireEvent(string eventName, Object eventSender,
                                             EventArgs eventArguments)
    {
      // Firing a name that has no subscribers, or was never published, does nothing.
      if(_PublishedEvents.ContainsKey(eventName))
      { 
        foreach (EventHandler eventHandler in _PublishedEvents[eventName])
          eventHandler(eventSender, eventArguments);
      }
    }

    #region IShellService Members

    public void Run(IShell runningShell)
    {
    }

    #endregion

    #region IDisposable Members

    public void Dispose()
    {
      // Disposal drops every name and handler, so events fired afterwards reach nobody until
      // something subscribes again.
      ClearAllEvents();
    }

    #endregion
  }
}
