/*
 * Data-adapter contracts of the data-set panels. A plug-in assembly implements IDataAdapter and
 * returns the DataSet named by DataName; a COM data server of the host implements ICOMDataAdapter
 * and returns the DataSet as its XML. Info is the company's connection string and Params the
 * panel's parameters.
 */
using System.Data;
using System.Runtime.InteropServices;

namespace Sage.UI.WorkingArea.IDataAdapter
{
    public interface IDataAdapter
    {
        DataSet GetData(string DataName, string Info, string Params);
    }
}

namespace Sage.UI.WorkingArea.ICOMDataAdapter
{
    [ComVisible(true)]
    public interface ICOMDataAdapter
    {
        string GetData(string DataName, string Info, string Params);
    }
}
