/*
 * Carries a link's caption, command identifier and command data to the handlers of an execute
 * event.
 */
using System;

namespace Sage.UI.WorkingArea
{
  //
  // Execute Event definition
  //
  public class ExecuteEventArgs: EventArgs
  {
    public string LinkCaption;
    public string CommandData;
    public string CommandId;

    public ExecuteEventArgs()
    {
    }
  }
}
