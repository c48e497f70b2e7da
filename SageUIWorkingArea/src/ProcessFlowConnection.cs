/*
 * Holds one drawn line, from StartingItem's right connector to EndingItem's left connector.
 */
namespace Sage.UI.WorkingArea
{
    internal class ProcessFlowConnection
    {
        public ProcessFlowItemDefinition StartingItem;
        public ProcessFlowItemDefinition EndingItem;

        public ProcessFlowConnection()
        {}

        public ProcessFlowConnection(ProcessFlowItemDefinition start, ProcessFlowItemDefinition end)
        {
            StartingItem = start;
            EndingItem = end;
        }
    }
}
