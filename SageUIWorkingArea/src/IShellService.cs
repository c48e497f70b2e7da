/*
 * Service contract: started with the running shell, then disposed.
 */
namespace Sage.UI.WorkingArea
{
    public interface IShellService
    {
        void Run(IShell runningShell);
        void Dispose();
    }
}
