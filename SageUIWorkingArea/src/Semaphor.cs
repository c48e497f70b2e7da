/*
 * Keeps named on/off signals for processes in a dictionary and is registered as a shell service
 * whose Run does nothing. A stored true means red and false means green. A name that was never set
 * reads as green, and clearing or disposing drops every entry, so all names read green again.
 */
using System;
using System.Collections.Generic;

namespace Sage.UI.WorkingArea
{
	public class Semaphor : IShellService
	{
        /// <summary>
        /// Maps each process name to true for red, using the default string comparer, so names are
        /// case-sensitive and a null name throws.
        /// </summary>
        private Dictionary<string, bool> _Processes;
        public Semaphor()
		{
            _Processes = new Dictionary<string, bool>();
		}

        #region Public Methods

        public void SetSignalGreen(string processName)
        {
            this[processName] = false;
        }

        public void SetSignalRed(string processName)
        {
            this[processName] = true;
        }

        public bool IsSignalRed(string processName)
        {
            bool res = false;
            if (_Processes.ContainsKey(processName))
                res = _Processes[processName];
            return res;
        }

        public bool this[string processName]
        {
            get
            {
                bool res = false;
                if (_Processes.ContainsKey(processName))
                    res = _Processes[processName];
                return res;
            }
            set
            {
                // Adds the name on first use and overwrites it afterwards, so setting the same
                // signal twice never throws.
                if (!_Processes.ContainsKey(processName))
                    _Processes.Add(processName, value);
                else
                    _Processes[processName] = value;
            }
        }

        public void ClearAllSignals()
        {
            _Processes.Clear();
        }

        #endregion

        #region IShellService Members

        public void Run(IShell runningShell)
        {
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            ClearAllSignals();
        }

        #endregion
    }
}
