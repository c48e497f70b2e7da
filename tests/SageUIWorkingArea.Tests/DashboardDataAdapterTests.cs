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
            return typeof(GetDataProvider).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new GetDataProvider(), args);
        }

        [Fact]
        public void QueryIsChosenByDataNameWithTheParametersPutIn()
        {
            string invoicing = (string)Call("GetConsulta", "ResumenFacturacion", "1#6#@#unique");
            string customers = (string)Call("GetConsulta", "FacturacionClientes", "1#6#@#unique");

            Assert.Contains("FROM", invoicing);
            Assert.Contains("DATEADD('m', -6, DATE())", invoicing);
            Assert.DoesNotContain("@1", invoicing);
            Assert.Contains("CLIENTE", customers);
            Assert.NotEqual(invoicing, customers);
            Assert.Contains("DATEADD('m', -@1", (string)Call("GetConsulta", "ResumenFacturacion", "1#seis#@#unique"));
        }

        [Fact]
        public void MonthlySummaryGetsARowForEveryMonthOfTheWindow()
        {
            DateTime today = DateTime.Today;
            DataSet data = new DataSet();
            DataTable table = data.Tables.Add();
            table.Columns.Add("AGNO", typeof(string));
            table.Columns.Add("MES", typeof(int));
            table.Columns.Add("MESLETRA", typeof(string));
            table.Columns.Add("TOTAL", typeof(double));
            table.Rows.Add(today.Year.ToString(), today.Month, "Actual", 100.0);
            object[] args = { data, "ResumenFacturacion", "1#3#@#unique" };

            Call("GetDataSetConsulta", args);

            DataTable filled = ((DataSet)args[0]).Tables[0];
            Assert.Equal(4, filled.Rows.Count);
            for (int back = 3; back >= 0; back--)
            {
                DateTime month = today.AddMonths(-back);
                DataRow row = filled.Rows[3 - back];
                Assert.Equal(month.Year.ToString(), row["AGNO"]);
                Assert.Equal(month.Month, row["MES"]);
                Assert.Equal(back == 0 ? 100.0 : 0.0, row["TOTAL"]);
            }
            Assert.Equal("Actual", filled.Rows[3]["MESLETRA"]);
        }
    }
}
