/*
 * Exercises the dashboard data provider's non-public query builder and DataSet filler through
 * reflection, without opening any database connection. Call builds a fresh GetDataProvider for
 * every invocation, so no state carries from one call to the next. The first test checks that
 * GetConsulta picks its SQL text by data name and substitutes the numeric field of the
 * '#'-separated parameter string. The theory hands GetDataSetConsulta a one-row DataSet and checks
 * that it comes back with one row per month of the window.
 */
using System;
using System.Data;
using System.Reflection;
using DashboardDataAdapter;
using Xunit;

namespace SageUIWorkingArea.Tests
{
    /// <summary>
    /// The plug-in's own logic, reached through reflection: its queries are Access SQL over OLE DB,
    /// which can't run here, so no connection is opened.
    /// </summary>
    public class DashboardDataAdapterTests
    {
        private static object Call(string method, params object[] args)
        {
            // Only non-public instance methods are found. For an unknown name GetMethod returns
            // null, so a misspelt method fails with a NullReferenceException rather than an
            // assertion. An exception thrown inside the method arrives wrapped in a
            // TargetInvocationException.
            return typeof(GetDataProvider).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new GetDataProvider(), args);
        }

        [Fact]
        public void QueryIsChosenByDataNameWithTheParametersPutIn()
        {
            // The second '#' field, 6, is what replaces the @1 placeholder, as the DATEADD
            // assertion below shows.
            string invoicing = (string)Call("GetConsulta", "ResumenFacturacion", "1#6#@#unique");
            string customers = (string)Call("GetConsulta", "FacturacionClientes", "1#6#@#unique");

            Assert.Contains("FROM", invoicing);
            Assert.Contains("DATEADD('m', -6, DATE())", invoicing);
            Assert.DoesNotContain("@1", invoicing);
            Assert.Contains("CLIENTE", customers);
            Assert.NotEqual(invoicing, customers);
            // A non-numeric second field ('seis') is not substituted, so the raw @1 placeholder
            // stays in the text.
            Assert.Contains("DATEADD('m', -@1", (string)Call("GetConsulta", "ResumenFacturacion", "1#seis#@#unique"));
            string suppliers = (string)Call("GetConsulta", "UltimosProveedoresComprados", "1#6#@#unique");
            // Cuts the supplier query at the CSERIE = 'R' condition so the ^-anchored regex checks
            // what directly follows it. If that text is absent, IndexOf gives -1 and Substring
            // throws, failing the test.
            string rectified = suppliers.Substring(suppliers.IndexOf("FACPROT.CSERIE = 'R' AND"));
            Assert.Matches(@"^FACPROT.CSERIE = 'R' AND\s+LEFT\(.*?, 8 \)\s+NOT IN \(", rectified);
            // Checks the sign expression for series 'C' rows with a positive net total.
            Assert.Contains("IIF(FACPROT.CSERIE = 'C' AND FACPROT.NTOTNETOD > 0, -1, 1 )", (string)Call("GetConsulta", "ResumenComprasAlmacen", "1#6#@#unique"));
        }

        /// <summary>
        /// Three months back, and 23, which reach two calendar years back in every month but
        /// December.
        /// </summary>
        [Theory]
        [InlineData(3)]
        [InlineData(23)]
        public void MonthlySummaryGetsARowForEveryMonthOfTheWindow(int months)
        {
            // Read once, so every expected month below is derived from the same date.
            DateTime today = DateTime.Today;
            DataSet data = new DataSet();
            DataTable table = data.Tables.Add();
            table.Columns.Add("AGNO", typeof(string));
            table.Columns.Add("MES", typeof(int));
            table.Columns.Add("MESLETRA", typeof(string));
            table.Columns.Add("TOTAL", typeof(double));
            // The only input row is the current month with total 100. Every earlier month of the
            // window has to be added with total 0.
            table.Rows.Add(today.Year.ToString(), today.Month, "Actual", 100.0);
            // Invoke copies ref and out results back into this array, which is why the DataSet is
            // read from args[0] after the call rather than from data.
            object[] args = { data, "ResumenFacturacion", "1#" + months + "#@#unique" };

            Call("GetDataSetConsulta", args);

            DataTable filled = ((DataSet)args[0]).Tables[0];
            // N months back plus the current month gives N+1 rows. For 3 that is today-3, today-2,
            // today-1 and today, so 4 rows.
            Assert.Equal(months + 1, filled.Rows.Count);
            for (int back = months; back >= 0; back--)
            {
                DateTime month = today.AddMonths(-back);
                // Rows are expected oldest first: back = months maps to index 0, and back = 0 (the
                // current month) maps to the last index.
                DataRow row = filled.Rows[months - back];
                Assert.Equal(month.Year.ToString(), row["AGNO"]);
                Assert.Equal(month.Month, row["MES"]);
                Assert.Equal(back == 0 ? 100.0 : 0.0, row["TOTAL"]);
            }
            // The last row still carries the input row's MESLETRA text.
            Assert.Equal("Actual", filled.Rows[months]["MESLETRA"]);
        }
    }
}
