/*
 * Carries a DataSet, an Exception, a target IWorkingAreaPanel and a refresh flag as public fields,
 * all set to null or false by the constructor.
 */
using System;
using System.Data;

namespace Sage.UI.WorkingArea
{
    class DataSetDataArgs : EventArgs
    {
        
        public DataSet DataSet;     
        public Exception DataException;
        public IWorkingAreaPanel RecipientPanel;
        public bool RefreshingContent;
        
        public DataSetDataArgs()
        {
            DataException = null;
            DataSet = null;
            RecipientPanel = null;
            RefreshingContent = false;
        }

    }
}
