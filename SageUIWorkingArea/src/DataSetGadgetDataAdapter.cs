/*
 * Loads the data for one DataSetPanel on a worker thread and hands it to the panel through the
 * event broker's "SendDataSetData" event. A "RequestDataSetData" event for this panel starts
 * LoadDataInBackground, which asks the shared Cache for an XML stream; when the cache has no
 * usable copy it calls back into Cache_RequestNewData, which picks a COM component, a plug-in
 * assembly or a direct SQL Server, ODBC or OLE DB query. Every source yields a DataSet serialized
 * as XML with its schema. A failed load is retried once with a forced reload, and all reloads are
 * serialized by locking the shell's shared "Semaphor" service object.
 */
using System;
using System.Xml;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Reflection;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Threading;
using Sage.UI.WorkingArea.IDataAdapter;
using Sage.UI.WorkingArea.ICOMDataAdapter;

namespace Sage.UI.WorkingArea
{
    internal class DataSetGadgetDataAdapter
    {
        // Private Vars
        private IShell _Shell;
        private DataSetPanel _Panel;
        private EventBroker _Events;
        private Cache _Cache;
        /// <summary>
        /// Error passed along with the data; it is set by a first failed attempt so that a
        /// successful retry still delivers it as a warning.
        /// </summary>
        private DataSetGadgetException _DataException;
        /// <summary>
        /// The single worker thread for this adapter; a new request or Dispose aborts it before
        /// anything else happens.
        /// </summary>
        private Thread _RequestDataThread = null;
        /// <summary>
        /// True when the current load is a refresh: taken from the request arguments, or set by
        /// TryLoadData when the cached copy is overdue.
        /// </summary>
        private bool _RefreshingContents = false;
        /// <summary>
        /// Set by Dispose so that a load already failing does not start its retry.
        /// </summary>
        private bool _Disposing = false;

        /// <summary>
        /// The shell must provide an "Events" service, and the panel's gadget must be a
        /// DataSetGadget whose Cache this adapter feeds through the RequestNewData callback.
        /// </summary>
        public DataSetGadgetDataAdapter(IShell shell, DataSetPanel panel)
        {
            _Shell = shell;
            _Panel = panel;
            _Events = (EventBroker)_Shell.Services["Events"];
            _Cache = ((DataSetGadget)panel.Gadget).Cache;
            _Cache.RequestNewData += new Cache.OnRequestNewData(Cache_RequestNewData);

            // The adapter publishes the event it fires and then subscribes to requests, so any
            // later "RequestDataSetData" fired on the broker can reach RequestDataSetDataHandler.
            _Events.PublishEvent("SendDataSetData");
            _Events.SubscribeEvent("RequestDataSetData", new EventHandler(RequestDataSetDataHandler));
        }

        /// <summary>
        /// Called by the cache, on the worker thread, whenever GetData needs data from the source.
        /// A "COMProxy" DataSet entry in the panel configuration takes priority, then an "Assembly"
        /// entry; with neither, the provider-specific query in ReloadData is used.
        /// </summary>
        private void Cache_RequestNewData(Cache sender, out Stream newData)
        {
            XmlNode dataSetProxyInfo = _Panel.AdditionalConfiguration.SelectSingleNode("DataSet[@Id='COMProxy']/Command");

            if (dataSetProxyInfo == null)
            {
                dataSetProxyInfo = _Panel.AdditionalConfiguration.SelectSingleNode("DataSet[@Id='Assembly']/Command");

                if (dataSetProxyInfo == null)
                    newData = ReloadDataFromTheSource();
                else
                    newData = ReloadDataFromAssembly();
            }
            else
                newData = ReloadDataFromCOMProxy();
        }

        /// <summary>
        /// Worker-thread entry point; every outcome ends in at most one "SendDataSetData" event,
        /// carrying either a DataSet or a null DataSet with an error.
        /// </summary>
        private void LoadDataInBackground()
        {
            // Cleared first so that a load that succeeds at once sends no error left over from an
            // earlier run.
            _DataException = null;

            try
            {
                TryLoadData();
            }
            catch (ThreadAbortException)
            {
                // A newer request or Dispose aborted this load: no error and no retry.
            }
            catch (Exception ex)
            {
                // Exception was generated on TryLoadData, recheck with a new data request (in case of out of date cached data)
                if (_RefreshingContents)
                    _DataException = new DataSetGadgetException(WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.ErrorRefreshingDataSet), ex);
                else
                    _DataException = new DataSetGadgetException(WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.ErrorLoadingCachedDataSet), ex);

                // Marks this error as one the retry below may still recover from; if the retry
                // succeeds, TryLoadData passes it to the panel alongside the data.
                _DataException.Data.Add("TemporaryException", true);

                if (!_Disposing)
                {
                    try
                    {
                        // A failure while reading cached data clears the cache, so the retry's
                        // GetData skips the stored copy and goes to the source. During a refresh
                        // the retry runs without clearing again.
                        if (!_RefreshingContents)
                        {
                            _Cache.Clear();
                        }

                        TryLoadData();
                    }
                    catch (Exception ex2)
                    {
                        // Second failure: the retry's message wraps the first exception, so the
                        // panel sees both causes.
                        _DataException = new DataSetGadgetException(WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.ErrorLoadingDataSet), new Exception(ex2.Message, _DataException));

                        // A null DataSet with an error tells the panel that loading failed
                        // completely.
                        DataSetDataArgs args = new DataSetDataArgs();
                        args.DataSet = null;
                        args.RecipientPanel = _Panel;
                        args.DataException = _DataException;

                        _Events.FireEvent("SendDataSetData", this, args);
                    }
                }
            }
        }

        /// <summary>
        /// Gets a stream from the cache, parses it into a DataSet and fires "SendDataSetData". Any
        /// failure closes the stream and rethrows, so LoadDataInBackground decides whether to
        /// retry.
        /// </summary>
        private void TryLoadData()
        {
            Stream dataSet = null;

            try
            {
                // Try to get the data from the cache
                dataSet = _Cache.GetData();

                // A negative RawNextUpdateIn means the scheduled update is overdue. Example: last
                // update 10:00 with a 1-hour frequency, read at 11:30, gives -30 minutes, so the
                // cache is cleared and read again from the source. A zero value (no schedule, or
                // never updated) never forces a reload.
                if (dataSet != null && !_RefreshingContents && _Cache.RawNextUpdateIn.Ticks < 0)
                {
                    // Setting the flag before the second read also makes any failure from here on
                    // count as a refresh failure in LoadDataInBackground.
                    _RefreshingContents = true;
                    _Cache.Clear();
                    dataSet = _Cache.GetData();
                }

                DataSet set = new DataSet();
                set.ReadXml(dataSet);

                DataSetDataArgs args = new DataSetDataArgs();
                args.DataSet = set;
                args.RecipientPanel = _Panel;
                // Normally null, or the temporary error from a failed first attempt when this call
                // is the retry.
                args.DataException = _DataException;

                _Events.FireEvent("SendDataSetData", this, args);
            }
            catch (Exception)
            {
                // Closes the stream on failure, which is only possible once GetData has returned
                // one.
                if (dataSet != null)
                    dataSet.Close();

                throw;
            }
        }

        /// <summary>
        /// Serializes a freshly queried DataSet into the stream form the cache stores and returns.
        /// </summary>
        private Stream ReloadDataFromTheSource()
        {
            DataSet dataSet = ReloadData();

            Stream dataSetStream = new MemoryStream();
            // WriteSchema keeps column types and table structure, so ReadXml in TryLoadData
            // rebuilds the same DataSet from the cached copy.
            dataSet.WriteXml(dataSetStream, XmlWriteMode.WriteSchema);
            // Rewound so that whoever reads next starts at the first byte.
            dataSetStream.Seek(0, SeekOrigin.Begin);

            return dataSetStream;
        }

        private Stream ReloadDataFromAssembly()
        {
            // The lock serializes this reload with the COM and direct-query reloads of every
            // adapter that shares the same Semaphor object.
            Semaphor semaphor = (Semaphor)_Shell.Services["Semaphor"];

            lock (semaphor)
            {
                Stream dataSetStream = null;
                XmlNode dataSetProxyInfo = _Panel.AdditionalConfiguration.SelectSingleNode("DataSet[@Id='Assembly']/Command");
                String expression = dataSetProxyInfo.Attributes["Expression"].Value;

                // Create the event arguments
                DataSetDataArgs args = new DataSetDataArgs();

                try
                {
                    // Separate the COM Object name and method
                    char[] charArray = new char[1] { '\\' };
                    // The expression needs at least four backslash-separated parts. Example:
                    // "Lib\Ns\Adapter\Cmd" loads ".\Lib.dll" relative to the current directory,
                    // creates type "Ns.Adapter" and runs command "Cmd". Fewer parts throw an index
                    // error, which the catch below wraps.
                    String[] data = expression.Split(charArray);

                    // Create assembly and object instance
                    String dll = Path.Combine(".", data[0] + ".dll");
                    String module = data[1] + "." + data[2];
                    String command = data[3];
                    Assembly asm = Assembly.LoadFrom(dll);
                    // The type must have a parameterless constructor and implement IDataAdapter;
                    // otherwise the failure surfaces as the proxy error below.
                    Sage.UI.WorkingArea.IDataAdapter.IDataAdapter dataAdapter = (Sage.UI.WorkingArea.IDataAdapter.IDataAdapter)Activator.CreateInstance(asm.GetType(module));

                    // Get the dataSet
                    DataSet dataSet = dataAdapter.GetData(command, _Shell.Context.CompanyInfo.ConnectionString, GetParameters());

                    // Create the stream
                    dataSetStream = new MemoryStream();
                    dataSet.WriteXml(dataSetStream, XmlWriteMode.WriteSchema);
                    dataSetStream.Seek(0, SeekOrigin.Begin);
                }
                catch (Exception ex)
                {
                    // Every failure here, whether a missing file, a bad type or an error from the
                    // plug-in's GetData, reaches the caller as one localized proxy error with the
                    // original as inner exception.
                    throw new DataSetGadgetException(WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.ErrorLoadingProxyDataSet), ex);
                }

                return dataSetStream;
            }
        }

        /// <summary>
        /// Flattens the panel parameters into one string for assembly and COM sources: each one is
        /// Name#Value#Expression#Multiplicity, and they are joined with "|". Example: parameters
        /// A=1 and B=2 give "A#1#x#1|B#2#y#2" for those expressions and multiplicities; no
        /// parameters give an empty string.
        /// </summary>
        private String GetParameters()
        {
            String parameters = "";

            foreach (DataSetParameter parameter in _Panel.Parameters)
            {
                if (parameters.Length > 0)
                    parameters += "|";

                parameters += parameter.Name + "#" + parameter.Value + "#" + parameter.Expression + "#" + parameter.Multiplicity;
            }

            return parameters;
        }

        private Stream ReloadDataFromCOMProxy()
        {
            Semaphor semaphor = (Semaphor)_Shell.Services["Semaphor"];

            lock (semaphor)
            {
                Stream dataSetStream = null;
                XmlNode dataSetProxyInfo = _Panel.AdditionalConfiguration.SelectSingleNode("DataSet[@Id='COMProxy']/Command");
                String expression = dataSetProxyInfo.Attributes["Expression"].Value;

                // Create the event arguments
                DataSetDataArgs args = new DataSetDataArgs();

                try
                {
                    // Separate the COM Object name and method
                    char[] charArray = new char[1] { '\\' };
                    // The expression needs at least three parts. Example: "Prog\Class\Cmd" creates
                    // the COM object with ProgID "Prog.Class" and runs command "Cmd".
                    String[] data = expression.Split(charArray);
                    String progID = data[0] + "." + data[1];
                    String command = data[2];

                    // Create COM Object instance
                    Object Proxy = Activator.CreateInstance(Type.GetTypeFromProgID(progID));

                    // Get the XML
                    String dataSet = ((Sage.UI.WorkingArea.ICOMDataAdapter.ICOMDataAdapter)Proxy).GetData(command, _Shell.Context.CompanyInfo.ConnectionString, GetParameters());

                    // Create the stream
                    dataSetStream = new MemoryStream();
                    StreamWriter writer = new StreamWriter(dataSetStream);
                    writer.Write(dataSet);
                    // The writer is flushed but not closed, because closing it would also close
                    // the memory stream being returned.
                    writer.Flush();
                    dataSetStream.Seek(0, SeekOrigin.Begin);
                }
                catch (Exception ex)
                {
                    throw new DataSetGadgetException(WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.ErrorLoadingProxyDataSet), ex);
                }

                return dataSetStream;
            }
        }

        /// <summary>
        /// Runs the configured query with the company's connection string and returns the filled
        /// DataSet. Provider errors are collected while the query runs and thrown after the switch,
        /// still inside the lock.
        /// </summary>
        private DataSet ReloadData()
        {
            Semaphor semaphor = (Semaphor)_Shell.Services["Semaphor"];

            lock (semaphor)
            {
                String command;
                XmlNode dataSetInfo;
                System.Collections.Generic.List<string> values;

                try
                {
                    // A DataSet entry whose Id names the current provider wins; otherwise the
                    // first DataSet/Command in the configuration is used.
                    dataSetInfo = _Panel.AdditionalConfiguration.SelectSingleNode("DataSet[@Id='" + _Shell.Context.CompanyInfo.ClientDataProvider + "']/Command");

                    if (dataSetInfo == null)
                        dataSetInfo = _Panel.AdditionalConfiguration.SelectSingleNode("DataSet/Command");

                    // A missing Command node or Expression attribute throws here and is reported
                    // as a template syntax error together with the whole configuration XML.
                    command = dataSetInfo.Attributes["Expression"].Value;

                    // Update current year form repository (just for backwards compatibility)
                    command = command.Replace("@Year", _Shell.Context.CompanyInfo.CurrentYear.ToString());

                    // Each marker of a parameter value, with the quotes around it, becomes a query
                    // parameter: "@p0", "@p1", ... for SQL Server, "?" in order for ODBC and OLE DB.
                    values = new System.Collections.Generic.List<string>();
                    command = System.Text.RegularExpressions.Regex.Replace(command, @"'\{(\d+)\}'|\{(\d+)\}", marker =>
                    {
                        values.Add(_Panel.CommandValues[int.Parse(marker.Groups[1].Value + marker.Groups[2].Value)]);
                        return _Shell.Context.CompanyInfo.ClientDataProvider == ClientDataProviders.SqlNativeClientProvider ? "@p" + (values.Count - 1) : "?";
                    });
                }
                catch (Exception ex)
                {
                    DataSetGadgetException e = new DataSetGadgetException(WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.ErrorDataSetTemplateSyntax) + " " + _Panel.AdditionalConfiguration.OuterXml, ex);
                    throw e;
                }

                DataSet dataSet = null;
                DataSetDataArgs args = new DataSetDataArgs();

                switch (_Shell.Context.CompanyInfo.ClientDataProvider)
                {
                    case ClientDataProviders.SqlNativeClientProvider:
                        try
                        {
                            SqlConnection SQLconnection = new SqlConnection(_Shell.Context.CompanyInfo.ConnectionString);
                            SqlDataAdapter SQLdataAdapter = new SqlDataAdapter(command, SQLconnection);
                            AddValues(SQLdataAdapter.SelectCommand, values);
                            dataSet = new DataSet();
                            // Fill opens and closes the connection itself, so no explicit Open is
                            // needed for SQL Server or OLE DB.
                            SQLdataAdapter.Fill(dataSet);
                            SQLdataAdapter.Dispose();
                            SQLconnection.Close();
                        }
                        catch (SqlException dde)
                        {
                            // Provider errors append the query text to the message, which helps
                            // locate the failing command.
                            String s = dde.Message + " (" + command + ")";
                            args.DataException = new DataSetGadgetException(s);
                        }
                        catch (Exception ex)
                        {
                            args.DataException = ex;
                        }
                        break;
                    case ClientDataProviders.OdbcProvider:
                        try
                        {
                            OdbcConnection Odbcconnection = new OdbcConnection(_Shell.Context.CompanyInfo.ConnectionString);
                            Odbcconnection.Open();
                            dataSet = new DataSet();
                            OdbcCommand OdbcCommand = new OdbcCommand(command, Odbcconnection);
                            AddValues(OdbcCommand, values);
                            OdbcDataReader OdbcReader = OdbcCommand.ExecuteReader();

                            // The reader's rows are copied by hand into one DataTable whose
                            // columns come from the schema table. Only the first result set is
                            // read, and a query with no rows adds no table at all, leaving an
                            // empty DataSet.
                            if (OdbcReader.HasRows)
                            {
                                // create datatable with schema of odbcreader
                                DataTable tableSchema = OdbcReader.GetSchemaTable();
                                DataTable dataTable = new DataTable();

                                // add columns
                                if (tableSchema != null)
                                {
                                    // create columns
                                    foreach (DataRow dataRow in tableSchema.Rows)
                                    {
                                        // get column name
                                        String columnName = Convert.ToString(dataRow["ColumnName"]);
                                        // create data colum
                                        DataColumn column = new DataColumn(columnName, (Type)dataRow["DataType"]);
                                        // is unique colum
                                        column.Unique = (bool)dataRow["IsUnique"];
                                        // allow null
                                        column.AllowDBNull = (bool)dataRow["AllowDBNull"];
                                        // auto increment colum
                                        column.AutoIncrement = (bool)dataRow["IsAutoIncrement"];
                                        // add column into this datatable
                                        dataTable.Columns.Add(column);
                                    }
                                }

                                // while odbcReader
                                while (OdbcReader.Read())
                                {
                                    // create new datarow
                                    DataRow dataRow = dataTable.NewRow();

                                    // set data into this row with mapping on index
                                    for (int colIndex = 0; colIndex < dataTable.Columns.Count; colIndex++)
                                    {
                                        // Values are mapped by position, relying on the schema
                                        // rows following the reader's column order.
                                        dataRow[colIndex] = OdbcReader.GetValue(colIndex);
                                    }

                                    // add row into the datatable
                                    dataTable.Rows.Add(dataRow);
                                }

                                // put this table into this dataset
                                dataSet.Tables.Add(dataTable);
                            }

                            OdbcReader.Close();
                            Odbcconnection.Close();
                        }
                        catch (OdbcException dde)
                        {
                            String s = dde.Message + " (" + command + ")";
                            args.DataException = new DataSetGadgetException(s);
                        }
                        catch (Exception ex)
                        {
                            args.DataException = ex;
                        }
                        break;
                    case ClientDataProviders.OleDbProvider:
                        try
                        {
                            OleDbConnection ODBCconnection = new OleDbConnection(_Shell.Context.CompanyInfo.ConnectionString);
                            OleDbDataAdapter ODBCdataAdapter = new OleDbDataAdapter(command, ODBCconnection);
                            AddValues(ODBCdataAdapter.SelectCommand, values);
                            dataSet = new DataSet();
                            ODBCdataAdapter.Fill(dataSet);
                            ODBCdataAdapter.Dispose();
                            ODBCconnection.Close();
                        }
                        catch (OleDbException dde)
                        {
                            String s = dde.Message + " (" + command + ")";
                            args.DataException = new DataSetGadgetException(s);
                        }
                        catch (Exception ex)
                        {
                            args.DataException = ex;
                        }
                        break;
                          }

                if (args.DataException != null)
                    throw args.DataException;

                return dataSet;
            }
        }

        /// <summary>
        /// Binds the parameter values in the order of their placeholders.
        /// </summary>
        private static void AddValues(System.Data.Common.DbCommand command, System.Collections.Generic.List<string> values)
        {
            for (int i = 0; i < values.Count; i++)
            {
                System.Data.Common.DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = "@p" + i;
                parameter.Value = values[i];
                command.Parameters.Add(parameter);
            }
        }

        /// <summary>
        /// Reacts only to requests whose sender is this adapter's panel; the sender must be a
        /// DataSetPanel or the cast throws.
        /// </summary>
        private void RequestDataSetDataHandler(object sender, EventArgs eventArguments)
        {
            DataSetPanel panel = (DataSetPanel)sender;

            if (panel.Equals(_Panel))
            {
                // Aborting the previous worker first keeps at most one load running per adapter.
                if (_RequestDataThread != null)
                    _RequestDataThread.Abort();

                // Without arguments the previous refresh flag is kept.
                if (eventArguments != null)
                    _RefreshingContents = ((DataSetDataArgs)eventArguments).RefreshingContent;

                // A new request cancels an earlier Dispose mark, so a failing load will retry
                // again.
                _Disposing = false;
                _RequestDataThread = new Thread(new ThreadStart(LoadDataInBackground));
                _RequestDataThread.Start();
            }
        }

        /// <summary>
        /// Stops any running load; setting _Disposing first stops a load that is already failing
        /// from starting its retry.
        /// </summary>
        public void Dispose()
        {
            _Disposing = true;

            if (_RequestDataThread != null)
                _RequestDataThread.Abort();
        }
    }
}
