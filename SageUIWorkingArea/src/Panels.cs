/*
 * An ordered list of panels that can dispose them all, drop them without disposing, or dispose and
 * remove the most recently added one.
 */
using System.Collections.Generic;

namespace Sage.UI.WorkingArea
{
    internal class Panels
    {
        private List<IWorkingAreaPanel> _Panels;
        
        public Panels()
        {
            _Panels = new List<IWorkingAreaPanel>();
        }

        public void Dispose()
        {
            foreach (IWorkingAreaPanel panel in _Panels)
                panel.Dispose();
            _Panels.Clear();
        }

        /// <summary>
        /// Unlike Dispose, Clear only forgets the panels without disposing them, so the caller
        /// still owns them.
        /// </summary>
        public void Clear()
        {
            _Panels.Clear();
        }

        public int Count
        {
            get
            {
                return _Panels.Count;
            }
        }

        public IEnumerator<IWorkingAreaPanel> GetEnumerator()
        {
            return _Panels.GetEnumerator();
        }

        public void Add(IWorkingAreaPanel panel)
        {
            _Panels.Add(panel);
        }

        /// <summary>
        /// Does nothing on an empty list; otherwise the last panel is disposed before it is
        /// removed.
        /// </summary>
        public void RemoveLast()
        {
            if (_Panels.Count > 0)
            {
                int lastGadget = _Panels.Count - 1;
                _Panels[lastGadget].Dispose();
                _Panels.RemoveAt(lastGadget);
            }
        }
    }
}
