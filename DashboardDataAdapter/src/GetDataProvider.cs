/*
 * Turns a named data request into a DataSet. It picks one of many fixed SQL texts written with
 * Access functions such as IIF, SWITCH and CSTR, and fills one table from an OLE DB source. For
 * three month-by-month summaries it then reshapes that table into an unbroken run of months.
 * GetData is the entry point: it calls GetConsulta for the SQL, and GetConsulta uses ReplaceParam
 * and GetListaParametros to put integer values from the Params string into the @1 and @2
 * placeholders. After the Fill, GetDataSetConsulta rewrites the first table in place for the
 * monthly cases, with ObtenerMes labelling the months it adds. Exceptions other than a thread
 * abort are shown in a message box and not rethrown.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;

namespace DashboardDataAdapter
{
    using Sage.UI.WorkingArea.IDataAdapter;

    /// <summary>
    /// Holds no fields, so each call to GetData builds its own connection, command, adapter and
    /// DataSet, and nothing carries over from one call to the next.
    /// </summary>
    public class GetDataProvider : IDataAdapter
    {
        /// <summary>
        /// Uses Info as the OLE DB connection string, runs the SQL chosen by DataName, and fills
        /// one new table that becomes Tables[0] of the returned DataSet. Params is passed unchanged
        /// to two places: GetConsulta, which takes placeholder values from it, and
        /// GetDataSetConsulta, which reads the month count from it. The SQL text is built before
        /// the connection is created, so for an unknown DataName GetConsulta's message appears
        /// before any connection is attempted.
        /// </summary>
        public DataSet GetData(string DataName, string Info, string Params)
        {            
            // cnx starts as null so the catch and finally blocks can tell whether a connection
            // object was ever created before the failure.
            System.Data.OleDb.OleDbConnection cnx = null;
            // rstData is created before the try so every path that returns has a DataSet; it has
            // no table until the step just before Fill adds one.
            System.Data.DataSet rstData = new System.Data.DataSet();
            DataTable DTable = null;
            string consulta = string.Empty;
           
            try            
            {
                
                // For an unknown DataName, GetConsulta shows its own message box and returns an
                // empty string, and this method carries on with that empty command text.
                consulta = GetConsulta(DataName, Params);

                // If the connection string is malformed or the source cannot be reached, the
                // exception goes to the general catch below, and rstData is returned with no
                // tables.
                cnx = new System.Data.OleDb.OleDbConnection(Info);
                cnx.Open();

                System.Data.OleDb.OleDbCommand oleDbCommand1 = new System.Data.OleDb.OleDbCommand(consulta);
                oleDbCommand1.Connection = cnx;
                // The adapter runs its SELECT on the connection opened here; Fill leaves an
                // already open connection open, so closing it is the job of the finally block.
                System.Data.OleDb.OleDbDataAdapter oleDbDataAdapter1 = new System.Data.OleDb.OleDbDataAdapter(oleDbCommand1);

                // The table is added to rstData before Fill so that GetDataSetConsulta reaches it
                // as ds.Tables[0]. Fill creates the columns from the result set, so their
                // positions follow the SELECT list; for the monthly queries these are AGNO, MES,
                // MESLETRA and TOTAL.
                DTable = new DataTable();
                rstData.Tables.Add(DTable);
                oleDbDataAdapter1.Fill(DTable);

                // Only the three monthly summary names change anything here; for every other
                // DataName the filled table is returned as Fill left it. The DataSet is passed by
                // ref but is edited in place, never replaced.
                this.GetDataSetConsulta(ref rstData, DataName, Params);                
            }
            catch (System.Threading.ThreadAbortException)
            {
                // A thread abort during the query closes the connection here and returns rstData
                // as it stands, which already holds the table if the abort came after that table
                // was added.
                if (cnx != null)
                    cnx.Close();
                return rstData;//Devuelve un dataset vacio
            }
            catch (Exception e)
            {
                // Covers a bad connection string, SQL the provider rejects, a duplicate key in
                // Params and a Params string with no '#' in a monthly case. Execution then falls
                // through the finally block to the return below, so the caller gets a DataSet
                // holding whatever had been built.
                MessageBox.Show(e.Message, DataName); // The message and the title
            }
            finally
            {
                // Runs on every exit from the try, so the connection is closed whether or not Fill
                // succeeded; the null check covers failures that happen before the connection
                // object exists.
                if (cnx != null)
                    cnx.Close();
            }
            // On success this holds the filled table, reshaped for the monthly names; after a
            // caught error it holds whatever had been added before the failure.
            return rstData;
        }


        private string GetConsulta(string DataName, string Params)
        {
            // Exactly one case assigns consulta; the default case returns before consulta is used.
            string consulta = "";
            
            // Most cases share three patterns. The first condition of the DIVISAS join is ANDed
            // with FALSE and never matches, so every row joins the DIVISAS rows whose CCODDIV is
            // 'EUR', and CINT of that row's nDecRes sets the ROUND digits. Amounts are mostly
            // multiplied by NVALEURO before rounding. Where two sources are stacked with UNION
            // ALL, an outer GROUP BY on the label or month sums them, so a key found in both
            // sources comes out as one row. ALBCLIT and ALBPROT rows count only while LFACTURADO
            // is False.
            switch (DataName)
            {
                // Totals per year and month of FACCLIT plus ALBCLIT amounts. Each source row is
                // rounded on its own, with no inner grouping, and the outer query sums them per
                // AGNO and MES. AGNO comes from CSTR, so it is text such as '2024', and ORDER BY
                // AGNO sorts years as strings; for four-digit years that matches numeric order.
                // GetData then hands this result to GetDataSetConsulta, which fills in the missing
                // months.
                case "ResumenFacturacion":
                    // FACCLIT rows are matched to FACREC through a key: CSERIE followed by NNUMFAC
                    // right-aligned in 9 characters, cut to 10. Series 'A' with number 123 gives
                    // 'A', six spaces, '123'. FACREC.CABONO finds the FACREC row, and FRECAB,
                    // which is FACCLIT again, is found from FACREC.CFACREC. A series 'C' row is
                    // dropped only when such a FRECAB exists with LGETLINREC False; with no FACREC
                    // match FRECAB is null and the row stays. Each FACREC row matching one key
                    // repeats that FACCLIT row in the sum.
                    consulta = "SELECT AGNO, " +
                               "       MES, " +
                               "       MAX(MESLETRA) AS MESLETRA, " +
                               "       SUM( TOTAL ) AS TOTAL " +
                               "FROM " +
                               "(" +
                               "	SELECT CSTR( YEAR( FACCLIT.DFECFAC ) ) AS AGNO, " +
                               "		   MONTH( FACCLIT.DFECFAC  ) AS MES, " +
                               "		   SWITCH( MONTH(FACCLIT.DFECFAC) = 1, 'Ene', MONTH(FACCLIT.DFECFAC) = 2, 'Feb', " +
                               "					MONTH(FACCLIT.DFECFAC) =  3, 'Mar', MONTH(FACCLIT.DFECFAC) =  4, 'Abr', " +
                               "					MONTH(FACCLIT.DFECFAC) = 5, 'May', MONTH(FACCLIT.DFECFAC) = 6, 'Jun', " +
                               "					MONTH(FACCLIT.DFECFAC) = 7, 'Jul', MONTH(FACCLIT.DFECFAC) = 8, 'Ago', " +
                               "					MONTH(FACCLIT.DFECFAC) =  9, 'Sep', MONTH(FACCLIT.DFECFAC) = 10, 'Oct', MONTH(FACCLIT.DFECFAC) = 11," +
                               "                    'Nov', MONTH(FACCLIT.DFECFAC) =  12, 'Dic'" +
                               "          ) + RIGHT( CSTR( YEAR( FACCLIT.DFECFAC ) ), 2 ) AS MESLETRA, " +
                               "		   ROUND( IIF(FACCLIT.CSERIE = 'C', -1, 1 ) * FACCLIT.NTOTNETOD * FACCLIT.NVALEURO, CINT( DIVISAS.nDecRes) ) AS TOTAL " +
                               "	FROM " +
                               "	(" +
                               "		(" +
                               "			(" +
                               "				FACCLIT " +
                               "				LEFT JOIN DIVISAS " +
                               "          		ON (DIVISAS.CCODDIV = FACCLIT.CCODCLI AND FALSE ) OR DIVISAS.CCODDIV = 'EUR' " +
                               "			) " +
                               "            LEFT JOIN FACREC " +
                               "           	ON FACREC.CABONO    = LEFT( FACCLIT.CSERIE + SPACE( 9 - LEN( CSTR( FACCLIT.NNUMFAC ) ) ) +  CSTR( FACCLIT.NNUMFAC ), 10 ) " +
                               "		) " +
                               "        LEFT JOIN FACCLIT AS FRECAB " +
                               "			ON LEFT( FRECAB.CSERIE + SPACE( 9 - LEN( CSTR( FRECAB.NNUMFAC ) ) ) + CSTR( FRECAB.NNUMFAC ), 10 ) = FACREC.CFACREC " +
                               "	)" +
                               "	WHERE FACCLIT.DFECFAC >= CDATE( DATEADD('m', -@1, DATE()) ) " +
                               "      AND NOT ( FACCLIT.CSERIE = 'C' AND not FRECAB.LGETLINREC is null AND FRECAB.LGETLINREC = FALSE ) " +
                               " " +
                               " " +
                               "	UNION ALL " +
                               " " +
                               "	SELECT CSTR( YEAR( ALBCLIT.DFECALB ) ) AS AGNO, " +
                               "		   MONTH( ALBCLIT.DFECALB  ) AS MES, " +
                               "		   SWITCH( MONTH(ALBCLIT.DFECALB) = 1, 'Ene', MONTH(ALBCLIT.DFECALB) = 2, 'Feb', " +
                               "					MONTH(ALBCLIT.DFECALB) =  3, 'Mar', MONTH(ALBCLIT.DFECALB) =  4, 'Abr', " +
                               "					MONTH(ALBCLIT.DFECALB) = 5, 'May', MONTH(ALBCLIT.DFECALB) = 6, 'Jun', " +
                               "					MONTH(ALBCLIT.DFECALB) = 7, 'Jul', MONTH(ALBCLIT.DFECALB) = 8, 'Ago', " +
                               "					MONTH(ALBCLIT.DFECALB) =  9, 'Sep', MONTH(ALBCLIT.DFECALB) = 10, 'Oct', MONTH(ALBCLIT.DFECALB) = 11," +
                               "                    'Nov', MONTH(ALBCLIT.DFECALB) =  12, 'Dic'" +
                               "          ) + RIGHT( CSTR( YEAR( ALBCLIT.DFECALB ) ), 2 ) AS MESLETRA, " +
                               "			ROUND( ALBCLIT.NTOTNETO * ALBCLIT.NVALEURO, CINT( DIVISAS.nDecRes)) AS TOTAL " +
                               "	FROM " +
                               "	( " +
                               "		ALBCLIT " +
                               "		LEFT JOIN DIVISAS ON (DIVISAS.CCODDIV = ALBCLIT.CCODCLI AND FALSE ) OR DIVISAS.CCODDIV = 'EUR' " +
                               "	) " +
                               "	WHERE ALBCLIT.LFACTURADO = FALSE AND ALBCLIT.DFECALB >= CDATE( DATEADD('m', -@1, DATE())) " +
                               ") " +
                               "GROUP BY AGNO,MES " +
                               "ORDER BY AGNO,MES";
                    break;
                // Per-customer totals over the same FACCLIT and ALBCLIT rows, with two amounts.
                // TOTALN is taken from NTOTNETO or NTOTNETOD, and TOTAL from NTOTFAC or NTOTFACD;
                // both are negated for series 'C' on the FACCLIT side. Each inner part groups by
                // CLIENTES.CCODCLI. Rows whose CCODCLI has no CLIENTES match, or whose code is
                // blank, fall into one group labelled 'Clientes de contado'; other rows read as
                // the code, a space and the name.
                case "FacturacionClientes":
                    // MAX wraps CNOMCLI and nDecRes because these columns are not in the inner
                    // GROUP BY. ROUND is applied to each inner sum and not to the outer SUM, so
                    // the final figure is the sum of two parts that were already rounded
                    // separately. In Access SQL, + with a Null operand yields Null, which is why
                    // the name is wrapped in IIF(... IS NULL, '', ...) before it is joined to the
                    // code.
                    consulta = "SELECT CLIENTE, " +
                               "       SUM( TOTALN )AS TOTALN, " +
                               "       SUM( TOTAL ) AS TOTAL " +
                               "FROM " +
                               "(" +
                               " SELECT " +
                               "	IIF( LTRIM( CLIENTES.CCODCLI ) = '' OR CLIENTES.CCODCLI IS NULL , 'Clientes de contado', CLIENTES.CCODCLI + ' ' + " +
                               "	IIF( MAX( CLIENTES.CNOMCLI ) IS NULL, '', MAX( CLIENTES.CNOMCLI ) ) ) AS CLIENTE, " +
                               "	ROUND( SUM( ALBCLIT.NTOTNETO * ALBCLIT.NVALEURO ), CINT( MAX(DIVISAS.nDecRes) ) ) AS TOTALN, " +
                               "	ROUND( SUM( ALBCLIT.NTOTFAC * ALBCLIT.NVALEURO ), CINT( MAX(DIVISAS.nDecRes) ) ) AS TOTAL " +
                               " FROM " +
                               " ( " +
                               "	(ALBCLIT " +
                               "	 LEFT JOIN DIVISAS ON (DIVISAS.CCODDIV = ALBCLIT.CCODCLI AND FALSE ) OR DIVISAS.CCODDIV = 'EUR' " +
                               "	) " +
                               "	 LEFT JOIN CLIENTES ON ALBCLIT.CCODCLI = CLIENTES.CCODCLI " +
                               " ) " +
                               " WHERE ALBCLIT.LFACTURADO = FALSE AND ALBCLIT.DFECALB >= CDATE( DATEADD('m', -@1, DATE()) ) " +
                               " GROUP BY CLIENTES.CCODCLI " +
                               " " +
                               " UNION ALL " +
                               " " +
                               " SELECT " +
                               "	IIF( LTRIM( CLIENTES.CCODCLI ) = '' OR CLIENTES.CCODCLI IS NULL , 'Clientes de contado', CLIENTES.CCODCLI + ' ' + " +
                               "	IIF( MAX( CLIENTES.CNOMCLI ) IS NULL, '', MAX( CLIENTES.CNOMCLI ) ) ) AS CLIENTE, " +
                               "	ROUND( SUM( IIF(FACCLIT.CSERIE = 'C', -1, 1 ) * FACCLIT.NTOTNETOD * FACCLIT.NVALEURO ), CINT( MAX(DIVISAS.nDecRes) ) ) AS TOTALN, " +
                               "	ROUND( SUM( IIF(FACCLIT.CSERIE = 'C', -1, 1 ) * FACCLIT.NTOTFACD * FACCLIT.NVALEURO ), CINT( MAX(DIVISAS.nDecRes) ) ) AS TOTAL " +
                               " FROM " +
                               " ( " +
                               " ( " +
                               " ( " +
                               "	(FACCLIT " +
                               "	 LEFT JOIN DIVISAS ON (DIVISAS.CCODDIV = FACCLIT.CCODCLI AND FALSE ) OR DIVISAS.CCODDIV = 'EUR' " +
                               "	) " +
                               "	 LEFT JOIN CLIENTES ON FACCLIT.CCODCLI = CLIENTES.CCODCLI " +
                               " ) " +
                               "  LEFT JOIN FACREC " +
                               " ON FACREC.CABONO    = LEFT( FACCLIT.CSERIE + SPACE( 9 - LEN( CSTR( FACCLIT.NNUMFAC ) ) ) + CSTR( FACCLIT.NNUMFAC ), 10 ) " +
                               " ) " +
                               " LEFT JOIN FACCLIT AS FRECAB " +
                               "	ON LEFT( FRECAB.CSERIE + SPACE( 9 - LEN( CSTR( FRECAB.NNUMFAC ) ) ) + CSTR( FRECAB.NNUMFAC ), 10 ) = FACREC.CFACREC " +
                               " ) " +
                               " WHERE FACCLIT.DFECFAC >= CDATE( DATEADD('m', -@1, DATE()) ) " +
                               "       AND NOT ( FACCLIT.CSERIE = 'C' AND not FRECAB.LGETLINREC is null AND FRECAB.LGETLINREC = FALSE ) " +
                               " GROUP BY CLIENTES.CCODCLI " +
                               " " +
                               ") " +
                               " GROUP BY CLIENTE " +
                               " ORDER BY CLIENTE";
                    break;
                // Supplier-side monthly totals from ALBPROT, using NTOTALB, and FACPROT, using
                // NTOTNETOD. The columns are the same as in ResumenFacturacion (AGNO, MES,
                // MESLETRA, TOTAL) so that GetDataSetConsulta can reshape the result. Unlike the
                // customer query, each inner part already groups by year and month and rounds its
                // own sum, and FACPROT amounts keep their stored sign.
                case "ResumenCompras":
                    // MESLETRA maps the month number through SWITCH to a three-letter label and
                    // appends the last two characters of the year text. A date in March 2024 gives
                    // 'Mar' plus '24', that is 'Mar24', the same form ObtenerMes plus Substring(2,
                    // 2) builds in C#, so the two must stay in step. Supplier keys have 8
                    // characters: CSERIE, then NNUMFAC right-aligned in 7, so 'A' with 123 gives
                    // 'A', four spaces, '123'. A FACPROT row is dropped when its NTOTNETOD is
                    // negative and FACRECP links it to a FRECAB row with LGETLINREC False.
                    consulta = "SELECT AGNO, " +
                               "       MES, " +
                               "	   MAX( MESLETRA ) AS MESLETRA, " +
                               "	   SUM( TOTAL ) AS TOTAL " +
                               " FROM " +
                               " ( " +
                               "	SELECT CSTR( YEAR( ALBPROT.DFECALB ) ) AS AGNO, " +
                               "		   MONTH( ALBPROT.DFECALB  ) AS MES, " +
                               "		   SWITCH( MONTH(ALBPROT.DFECALB) = 1, 'Ene', MONTH(ALBPROT.DFECALB) = 2, 'Feb', " +
                               "					MONTH(ALBPROT.DFECALB) =  3, 'Mar', MONTH(ALBPROT.DFECALB) =  4, 'Abr', " +
                               "					MONTH(ALBPROT.DFECALB) = 5, 'May', MONTH(ALBPROT.DFECALB) = 6, 'Jun', " +
                               "					MONTH(ALBPROT.DFECALB) = 7, 'Jul', MONTH(ALBPROT.DFECALB) = 8, 'Ago', " +
                               "					MONTH(ALBPROT.DFECALB) =  9, 'Sep', MONTH(ALBPROT.DFECALB) = 10, 'Oct', MONTH(ALBPROT.DFECALB) = 11," +
                               "                    'Nov', MONTH(ALBPROT.DFECALB) =  12, 'Dic'" +
                               "          ) + RIGHT( CSTR( YEAR( ALBPROT.DFECALB ) ), 2 ) AS MESLETRA, " +
                               "		   ROUND( SUM( ALBPROT.NTOTALB * ALBPROT.NVALEURO ), CINT( MAX(DIVISAS.nDecRes)) ) AS TOTAL " +
                               " " +
                               "	FROM " +
                               "	( " +
                               "		ALBPROT" +
                               "		LEFT JOIN DIVISAS ON (DIVISAS.CCODDIV = ALBPROT.CCODPRO AND FALSE ) OR DIVISAS.CCODDIV = 'EUR' " +
                               "	) " +
                               "	WHERE ALBPROT.LFACTURADO = FALSE AND ALBPROT.DFECALB >= CDATE( DATEADD('m', -@1, DATE()) ) " +
                               "	GROUP BY YEAR( ALBPROT.DFECALB ), MONTH(ALBPROT.DFECALB) " +
                               " " +
                               "	UNION ALL " +
                               " " +
                               "	SELECT CSTR( YEAR( FACPROT.DFECFAC ) ) AS AGNO, " +
                               "		   MONTH( FACPROT.DFECFAC  ) AS MES, " +
                               "		   SWITCH( MONTH(FACPROT.DFECFAC) = 1, 'Ene', MONTH(FACPROT.DFECFAC) = 2, 'Feb', " +
                               "					MONTH(FACPROT.DFECFAC) =  3, 'Mar', MONTH(FACPROT.DFECFAC) =  4, 'Abr', " +
                               "					MONTH(FACPROT.DFECFAC) = 5, 'May', MONTH(FACPROT.DFECFAC) = 6, 'Jun', " +
                               "					MONTH(FACPROT.DFECFAC) = 7, 'Jul', MONTH(FACPROT.DFECFAC) = 8, 'Ago', " +
                               "					MONTH(FACPROT.DFECFAC) =  9, 'Sep', MONTH(FACPROT.DFECFAC) = 10, 'Oct', MONTH(FACPROT.DFECFAC) = 11," +
                               "                    'Nov', MONTH(FACPROT.DFECFAC) =  12, 'Dic'" +
                               "          ) + RIGHT( CSTR( YEAR( FACPROT.DFECFAC ) ), 2 ) AS MESLETRA, " +
                               "		   ROUND( SUM( FACPROT.NTOTNETOD * FACPROT.NVALEURO ), CINT( MAX(DIVISAS.nDecRes) ) ) AS TOTAL " +
                               "	FROM " +
                               "	( " +
                               "	( " +
                               "	( " +
                               "		FACPROT " +
                               "		LEFT JOIN DIVISAS ON (DIVISAS.CCODDIV = FACPROT.CCODPRO AND FALSE ) OR DIVISAS.CCODDIV = 'EUR' " +
                               "	) " +
                               "	LEFT JOIN FACRECP " +
                               "    ON FACRECP.CABONO    = LEFT( FACPROT.CSERIE + SPACE( 7 - LEN( CSTR( FACPROT.NNUMFAC ) ) ) +  CSTR( FACPROT.NNUMFAC ), 8 ) " +
                               "	) " +
                               "    LEFT JOIN FACPROT AS FRECAB " +
                               "		ON LEFT( FRECAB.CSERIE + SPACE( 7 - LEN( CSTR( FRECAB.NNUMFAC ) ) ) + CSTR( FRECAB.NNUMFAC ), 8 ) = FACRECP.CFACREC " +
                               "	) " +
                               "	WHERE FACPROT.DFECFAC >= CDATE( DATEADD('m', -@1, DATE()) ) " +
                               "      AND NOT ( FACPROT.NTOTNETOD < 0 AND not FRECAB.LGETLINREC is null AND FRECAB.LGETLINREC = FALSE ) " +
                               "	GROUP BY YEAR( FACPROT.DFECFAC ), MONTH(FACPROT.DFECFAC) " +
                               " ) " +
                               " GROUP BY AGNO, MES " +
                               " ORDER BY AGNO, MES ";
                    break;
                // Per-supplier totals from ALBPROT and FACPROT. Each part groups by the document's
                // own CCODPRO rather than by PROVEEDO, so a supplier code missing from PROVEEDO
                // still forms its own group, labelled with the code, a space and an empty name.
                // FACPROT amounts are not sign-adjusted, and the same FACRECP exclusion as in
                // ResumenCompras applies.
                case "ComprasProveedores":
                    consulta = "SELECT PROVEEDOR, " +
                               "	   SUM( TOTAL ) AS TOTAL " +
                               "FROM " +
                               "( " +
                               " SELECT " +
                               "	ALBPROT.CCODPRO + ' ' + IIF( MAX( PROVEEDO.CNOMPRO ) IS NULL, '', MAX( PROVEEDO.CNOMPRO ) ) AS PROVEEDOR, " +
                               "	ROUND( SUM( ALBPROT.NTOTALB * ALBPROT.NVALEURO ), CINT( MAX(DIVISAS.nDecRes) ) ) AS TOTAL " +
                               " FROM " +
                               " ( " +
                               "	(ALBPROT " +
                               "	 LEFT JOIN DIVISAS ON (DIVISAS.CCODDIV = ALBPROT.CCODPRO AND FALSE ) OR DIVISAS.CCODDIV = 'EUR' " +
                               "	) " +
                               "	 LEFT JOIN PROVEEDO ON ALBPROT.CCODPRO = PROVEEDO.CCODPRO " +
                               " ) " +
                               " WHERE ALBPROT.LFACTURADO = FALSE AND ALBPROT.DFECALB >= CDATE( DATEADD('m', -@1, DATE()) ) " +
                               "  GROUP BY ALBPROT.CCODPRO " +
                               " UNION ALL " +
                               " SELECT " +
                               "	FACPROT.CCODPRO + ' ' + IIF( MAX( PROVEEDO.CNOMPRO ) IS NULL, '', MAX( PROVEEDO.CNOMPRO ) ) AS PROVEEDOR, " +
                               "	ROUND( SUM( FACPROT.NTOTNETOD * FACPROT.NVALEURO ), CINT( MAX(DIVISAS.nDecRes) ) ) AS TOTAL " +
                               " FROM " +
                               " ( " +
                               " ( " +
                               "     ( " +
                               " 	    (FACPROT " +
                               " 	     LEFT JOIN DIVISAS ON (DIVISAS.CCODDIV = FACPROT.CCODPRO AND FALSE ) OR DIVISAS.CCODDIV = 'EUR' " +
                               " 	    ) " +
                               " 	     LEFT JOIN PROVEEDO ON FACPROT.CCODPRO = PROVEEDO.CCODPRO " +
                               "     ) " +
                               "     LEFT JOIN FACRECP " +
                               "    ON FACRECP.CABONO    = LEFT(  FACPROT.CSERIE + SPACE( 7 - LEN( CSTR( FACPROT.NNUMFAC ) ) ) +  CSTR( FACPROT.NNUMFAC ), 8 ) " +
                               " ) " +
                               " LEFT JOIN FACPROT AS FRECAB " +
                               "	ON LEFT( FRECAB.CSERIE + SPACE( 7 - LEN( CSTR( FRECAB.NNUMFAC ) ) ) + CSTR( FRECAB.NNUMFAC ), 8 ) = FACRECP.CFACREC " +
                               " ) " +
                               " WHERE FACPROT.DFECFAC >= CDATE( DATEADD('m', -@1, DATE()) ) " +
                               "       AND NOT ( FACPROT.NTOTNETOD < 0 AND not FRECAB.LGETLINREC is null AND FRECAB.LGETLINREC = FALSE ) " +
                               " GROUP BY FACPROT.CCODPRO " +
                               ") " +
                               "GROUP BY PROVEEDOR " +
                               " ORDER BY PROVEEDOR";
                    
                    break;
                // Customer totals per province. The inner queries keep one row per document with
                // its amount and NDECRES; each part then applies ROUND(SUM(TOTAL), MAX(NDECRES))
                // per province, and the outer query adds the ALBCLIT and FACCLIT parts. The
                // province comes from CLIENTES.CCODPROV joined to PROVINC, and 'Vacía' is used
                // when that code is blank or null.
                case "ResumenFacturacionProvincias":
                    // For FACCLIT rows with a blank or null CCODCLI, the province is read instead
                    // from FACCLID, joined on CSERIE and NNUMFAC, and from PROVINCONTADO, a second
                    // alias of PROVINC. Each FACCLID row matching a document repeats that
                    // document's amount in the sum. ALBCLIT rows have no such fallback and always
                    // go through CLIENTES. The amount columns differ by source: NTOTNETO for
                    // ALBCLIT, signed NTOTNETOD for FACCLIT.
                    consulta = "SELECT " +
                               "	PROVINCIA, " +
                               "    SUM( TOTAL ) AS TOTAL " +
                               " FROM " +
                               " ( " +
                               "	SELECT " +
                               "		PROVINCIA, " +
                               "		ROUND( SUM( TOTAL ), MAX( NDECRES ) ) AS TOTAL " +
                               "	FROM " +
                               "	(" +
                               "	SELECT ALBCLIT.NNUMALB, " +
                               "		   IIF( RTRIM( CLIENTES.CCODPROV ) = '' OR CLIENTES.CCODPROV IS NULL, 'Vacía', CLIENTES.CCODPROV + ' ' + " +
                               "				IIF( PROVINC.CNOMPROV IS NULL, '', PROVINC.CNOMPROV )" +
                               "			  ) AS PROVINCIA, " +
                               "		   CINT( DIVISAS.nDecRes ) AS NDECRES, " +
                               "		   ALBCLIT.NTOTNETO * ALBCLIT.NVALEURO AS TOTAL" +
                               "	FROM " +
                               "	( " +
                               "	( " +
                               "		( " +
                               "			ALBCLIT" +
                               "			LEFT JOIN DIVISAS ON (DIVISAS.CCODDIV = ALBCLIT.CCODCLI AND FALSE ) OR DIVISAS.CCODDIV = 'EUR' " +
                               " 		)" +
                               " 		LEFT JOIN CLIENTES ON ALBCLIT.CCODCLI = CLIENTES.CCODCLI " +
                               "		 )" +
                               " 		LEFT JOIN PROVINC ON CLIENTES.CCODPROV = PROVINC.CCODPROV " +
                               "                      ) " +
                               "	WHERE ALBCLIT.LFACTURADO = FALSE AND ALBCLIT.DFECALB >= CDATE( DATEADD('m', -@1, DATE()) ) " +
                               ") " +
                               "GROUP BY PROVINCIA " +
                               " " +
                               " UNION ALL " +
                               "	SELECT " +
                               "		PROVINCIA, " +
                               "		ROUND( SUM( TOTAL ), MAX( NDECRES ) ) AS TOTAL " +
                               "	FROM " +
                               "	(" +
                               "	SELECT FACCLIT.NNUMFAC, " +
                               "		   IIF( RTRIM(  FACCLIT.CCODCLI  ) = '' OR FACCLIT.CCODCLI IS NULL, " +
                               "                     IIF( RTRIM( FACCLID.CCODPROV ) = '' OR FACCLID.CCODPROV IS NULL, " +
                               "                    'Vacía',  FACCLID.CCODPROV + ' ' + IIF( PROVINCONTADO.CNOMPROV IS NULL, '', PROVINCONTADO.CNOMPROV ) ), " +
                               "                    IIF( RTRIM( CLIENTES.CCODPROV ) = '' OR CLIENTES.CCODPROV IS NULL, 'Vacía', CLIENTES.CCODPROV + ' ' + " +
                               "				IIF( PROVINC.CNOMPROV IS NULL, '', PROVINC.CNOMPROV )" +
                               "			  ) ) AS PROVINCIA, CINT( DIVISAS.nDecRes ) AS NDECRES, " +
                               "			IIF(FACCLIT.CSERIE = 'C', -1, 1 ) * FACCLIT.NTOTNETOD * FACCLIT.NVALEURO AS TOTAL" +
                               "	FROM " +
                               "	( " +
                               "	( " +
                               "	( " +
                               "	( " +
                               "	( " +
                               "		( " +
                               "			( " +
                               "				FACCLIT" +
                               "				LEFT JOIN DIVISAS ON (DIVISAS.CCODDIV = FACCLIT.CCODCLI AND FALSE ) OR DIVISAS.CCODDIV = 'EUR' " +
                               " 			)" +
                               " 				LEFT JOIN CLIENTES ON FACCLIT.CCODCLI = CLIENTES.CCODCLI " +
                               "		 )" +
                               " 		LEFT JOIN PROVINC ON CLIENTES.CCODPROV = PROVINC.CCODPROV " +
                               "                      ) " +
                               "	    LEFT JOIN FACCLID ON FACCLID.CSERIE = FACCLIT.CSERIE AND FACCLID.NNUMFAC = FACCLIT.NNUMFAC " +
                               "              )" +
                               "        LEFT JOIN PROVINC PROVINCONTADO ON  FACCLID.CCODPROV = PROVINCONTADO.CCODPROV " +
                               "    )" +
                               " LEFT JOIN FACREC " +
                               "    ON FACREC.CABONO    = LEFT( FACCLIT.CSERIE + SPACE( 9 - LEN( CSTR( FACCLIT.NNUMFAC ) ) ) +  CSTR( FACCLIT.NNUMFAC ), 10 ) " +
                               " ) " +
                               " LEFT JOIN FACCLIT AS FRECAB " +
                               "	ON LEFT( FRECAB.CSERIE + SPACE( 9 - LEN( CSTR( FRECAB.NNUMFAC ) ) ) + CSTR( FRECAB.NNUMFAC ), 10 ) = FACREC.CFACREC " +
                               " ) " +
                               "	WHERE FACCLIT.DFECFAC >= CDATE( DATEADD('m', -@1, DATE()) ) " +
                               "     AND NOT ( FACCLIT.CSERIE = 'C' AND not FRECAB.LGETLINREC is null AND FRECAB.LGETLINREC = FALSE ) " +
                               ") " +
                               "GROUP BY PROVINCIA " +
                               ") " +
                               "GROUP BY PROVINCIA " +
                               "ORDER BY PROVINCIA";
                    break;
                // Supplier totals per province for ALBPROT and FACPROT, through PROVEEDO.CCODPROV
                // and PROVINC. Only a null PROVEEDO.CCODPROV gives 'Vacía'; unlike the customer
                // version, a blank code is not caught and becomes a label of its own. Each part
                // groups by PROVEEDO.CCODPROV, so documents whose supplier is missing from
                // PROVEEDO join the 'Vacía' group.
                case "ResumenComprasProvincias":
                    // Access requires multiple joins to be grouped with parentheses: each pair of
                    // brackets closes one LEFT JOIN before the next one starts. Adding a join
                    // therefore also means adding one more opening bracket at the start of the
                    // FROM list.
                    consulta = "SELECT PROVINCIA AS PROVINCIA, " +
                               "	   SUM( TOTAL ) AS TOTAL " +
                               "FROM " +
                               "( " +
                               " SELECT " +
                               "	IIF(  PROVEEDO.CCODPROV IS NULL, 'Vacía', PROVEEDO.CCODPROV + ' ' + IIF( MAX( PROVINC.CNOMPROV ) IS NULL, '', MAX( PROVINC.CNOMPROV ) ) ) AS PROVINCIA, " +
                               "	ROUND( SUM( ALBPROT.NTOTALB * ALBPROT.NVALEURO ), CINT( MAX(DIVISAS.nDecRes) ) ) AS TOTAL " +
                               " FROM " +
                               " ( " +
                               "   ( " +
                               "   ( " +
                               "	ALBPROT " +
                               "	 LEFT JOIN DIVISAS ON (DIVISAS.CCODDIV = ALBPROT.CCODPRO AND FALSE ) OR DIVISAS.CCODDIV = 'EUR' " +
                               "	) " +
                               "	 LEFT JOIN PROVEEDO ON ALBPROT.CCODPRO = PROVEEDO.CCODPRO " +
                               " ) " +
                               " LEFT JOIN PROVINC ON PROVEEDO.CCODPROV = PROVINC.CCODPROV " +
                               " )" +
                               " WHERE ALBPROT.LFACTURADO = FALSE AND ALBPROT.DFECALB >= CDATE( DATEADD('m', -@1, DATE()) ) " +
                               "  GROUP BY PROVEEDO.CCODPROV " +
                               " UNION ALL " +
                               " SELECT " +
                               "	IIF(  PROVEEDO.CCODPROV IS NULL, 'Vacía', PROVEEDO.CCODPROV + ' ' + IIF( MAX( PROVINC.CNOMPROV ) IS NULL, '', MAX( PROVINC.CNOMPROV ) ) ) AS PROVINCIA, " +
                               "	ROUND( SUM( FACPROT.NTOTNETOD * FACPROT.NVALEURO ), CINT( MAX(DIVISAS.nDecRes) ) ) AS TOTAL " +
                               " FROM " +
                               " ( " +
                               " ( " +
                               " ( " +
                               "     ( " +
                               "         ( " +
                               " 	        FACPROT " +
                               " 	         LEFT JOIN DIVISAS ON (DIVISAS.CCODDIV = FACPROT.CCODPRO AND FALSE ) OR DIVISAS.CCODDIV = 'EUR' " +
                               " 	    ) " +
                               " 	     LEFT JOIN PROVEEDO ON FACPROT.CCODPRO = PROVEEDO.CCODPRO " +
                               "     ) " +
                               "     LEFT JOIN PROVINC ON PROVEEDO.CCODPROV = PROVINC.CCODPROV " +
                               "   )" +
                               "    LEFT JOIN FACRECP " +
                               "    ON FACRECP.CABONO    = LEFT( FACPROT.CSERIE + SPACE( 7 - LEN( CSTR( FACPROT.NNUMFAC ) ) ) +  CSTR( FACPROT.NNUMFAC ), 8 ) " +
                               " ) " +
                               " LEFT JOIN FACPROT AS FRECAB " +
                               "	ON LEFT( FRECAB.CSERIE + SPACE( 7 - LEN( CSTR( FRECAB.NNUMFAC ) ) ) + CSTR( FRECAB.NNUMFAC ), 8 ) = FACRECP.CFACREC " +
                               " ) " +
                               " WHERE FACPROT.DFECFAC >= CDATE( DATEADD('m', -@1, DATE()) ) " +
                               "       AND NOT ( FACPROT.NTOTNETOD < 0 AND not FRECAB.LGETLINREC is null AND FRECAB.LGETLINREC = FALSE ) " +
                               " GROUP BY PROVEEDO.CCODPROV " +
                               ") " +
                               "GROUP BY PROVINCIA " +
                               " ORDER BY PROVINCIA";
                    break;
                // Customer totals per customer group. When CLIENTES.CCODGRUP is not blank, the
                // label is that code and its GRUPCLI description. Otherwise it is
                // MAX(CLAVES.CGRPCONT) plus the description found through GRUPCLICLAVES, a second
                // alias of GRUPCLI; that label is Null when no CLAVES row joins. ALBCLIT
                // contributes NTOTALB and FACCLIT contributes signed NTOTNETOD.
                case "ResumenVentasGrupoClientes":
                    // The first condition of the CLAVES join is ANDed with FALSE, so every CLAVES
                    // row whose CTITLIS differs from the literal 'QWERTYU' joins every document.
                    // The totals hold one copy of each amount only while exactly one such CLAVES
                    // row exists; each extra row adds the amount again. Grouping is by
                    // CLIENTES.CCODGRUP, so all documents without a group form one group,
                    // including those with no CLIENTES match.
                    consulta = "SELECT GRUPO AS GRUPO, " +
                               "	   SUM( TOTAL ) AS TOTAL " +
                               "FROM " +
                               "( " +
                               "SELECT " +
                               "	IIF( RTRIM( CLIENTES.CCODGRUP ) = '' OR CLIENTES.CCODGRUP IS NULL, " +
                               "	MAX(CLAVES.CGRPCONT) + ' ' + IIF( MAX( GRUPCLICLAVES.CDESCRIP ) IS NULL, '', MAX( GRUPCLICLAVES.CDESCRIP ) )," +
                               "	CLIENTES.CCODGRUP + ' '  + IIF( MAX( GRUPCLI.CDESCRIP ) IS NULL, '', MAX( GRUPCLI.CDESCRIP ) ) ) AS GRUPO, " +
                               "	ROUND( SUM( ALBCLIT.NTOTALB * ALBCLIT.NVALEURO ), CINT( MAX(DIVISAS.nDecRes) ) ) AS TOTAL " +
                               "FROM " +
                               "( " +
                               "(" +
                               "(" +
                               "(" +
                               "(" +
                               "	ALBCLIT" +
                               "	LEFT JOIN DIVISAS ON (DIVISAS.CCODDIV = ALBCLIT.CCODCLI AND FALSE ) OR DIVISAS.CCODDIV = 'EUR' " +
                               "" +
                               ") " +
                               "LEFT JOIN CLIENTES " +
                               "ON ALBCLIT.CCODCLI = CLIENTES.CCODCLI " +
                               " " +
                               ") " +
                               "LEFT JOIN GRUPCLI " +
                               "ON CLIENTES.CCODGRUP = GRUPCLI.CCODIGO " +
                               " " +
                               ") " +
                               "LEFT JOIN CLAVES " +
                               "ON (CLAVES.CTITLIS = ALBCLIT.CCODCLI AND FALSE ) OR CLAVES.CTITLIS <> 'QWERTYU' " +
                               " " +
                               ") " +
                               "LEFT JOIN GRUPCLI GRUPCLICLAVES " +
                               "ON CLAVES.CGRPCONT = GRUPCLICLAVES.CCODIGO " +
                               ") " +
                               "WHERE ALBCLIT.LFACTURADO = FALSE AND ALBCLIT.DFECALB >= CDATE( DATEADD('m', -@1, DATE()) ) " +
                               "GROUP BY CLIENTES.CCODGRUP " +
                               " " +
                               "UNION ALL " +
                               " " +
                               "SELECT " +
                               "	IIF( RTRIM( CLIENTES.CCODGRUP ) = '' OR CLIENTES.CCODGRUP IS NULL, " +
                               "	MAX(CLAVES.CGRPCONT) + ' ' + IIF( MAX( GRUPCLICLAVES.CDESCRIP ) IS NULL, '', MAX( GRUPCLICLAVES.CDESCRIP ) )," +
                               "	CLIENTES.CCODGRUP + ' '  + IIF( MAX( GRUPCLI.CDESCRIP ) IS NULL, '', MAX( GRUPCLI.CDESCRIP ) ) ) AS GRUPO, " +
                               "	ROUND( SUM( IIF(FACCLIT.CSERIE = 'C', -1, 1 ) * FACCLIT.NTOTNETOD * FACCLIT.NVALEURO ), CINT( MAX(DIVISAS.nDecRes) ) ) AS TOTAL " +
                               "FROM " +
                               "( " +
                               "( " +
                               "(" +
                               "(" +
                               "(" +
                               "(" +
                               "(" +
                               "FACCLIT" +
                               "	LEFT JOIN DIVISAS ON (DIVISAS.CCODDIV = FACCLIT.CCODCLI AND FALSE ) OR DIVISAS.CCODDIV = 'EUR' " +
                               "" +
                               ") " +
                               "LEFT JOIN CLIENTES " +
                               "ON FACCLIT.CCODCLI = CLIENTES.CCODCLI " +
                               " " +
                               "            )" +
                               "LEFT JOIN GRUPCLI " +
                               "ON CLIENTES.CCODGRUP = GRUPCLI.CCODIGO " +
                               " " +
                               "\t     " +
                               " ) " +
                               "LEFT JOIN CLAVES " +
                               "ON (CLAVES.CTITLIS = FACCLIT.CCODCLI AND FALSE ) OR CLAVES.CTITLIS <> 'QWERTYU' " +
                               " " +
                               ") " +
                               "LEFT JOIN GRUPCLI GRUPCLICLAVES " +
                               "ON CLAVES.CGRPCONT = GRUPCLICLAVES.CCODIGO " +
                               ") " +
                               " LEFT JOIN FACREC " +
                               " ON FACREC.CABONO    = LEFT( FACCLIT.CSERIE + SPACE( 9 - LEN( CSTR( FACCLIT.NNUMFAC ) ) ) + CSTR( FACCLIT.NNUMFAC ), 10 ) " +
                               "      )" +
                               " LEFT JOIN FACCLIT AS FRECAB " +
                               "ON LEFT( FRECAB.CSERIE + SPACE( 9 - LEN( CSTR( FRECAB.NNUMFAC ) ) ) + CSTR( FRECAB.NNUMFAC ), 10 ) = FACREC.CFACREC " +
                               ") " +
                               "WHERE FACCLIT.DFECFAC >= CDATE( DATEADD('m', -@1, DATE()) )" +
                               "     AND NOT ( FACCLIT.CSERIE = 'C' AND not FRECAB.LGETLINREC is null AND FRECAB.LGETLINREC = FALSE ) " +
                               "GROUP BY CLIENTES.CCODGRUP" +
                               ") " +
                               "GROUP BY GRUPO" +
                               " ORDER BY GRUPO";
                    break;
                // Customer totals per zone, found through CLIENTES, PROVINC and ZONAS. As in the
                // province query, the inner rows are per document, are rounded per zone within
                // each source, and are then summed across sources. ALBCLIT rows with a blank or
                // null CCODCLI go to 'Vacía'. FACCLIT rows with a blank or null CCODCLI take their
                // zone from FACCLID through the aliases PROVINCONTADO and ZONASCONTADO.
                case "ResumenVentasZonas":
                    // 'Vacía' is also used when the zone lookup finds no ZONAS row. ALBCLIT
                    // contributes NTOTALB here, whereas the province query uses NTOTNETO, so the
                    // two summaries are not built from the same ALBCLIT column.
                    consulta = "SELECT " +
                               "    ZONA, " +
                               "    SUM( TOTAL ) AS TOTAL " +
                               "    " +
                               " FROM" +
                               " (" +
                               "" +
                               "	SELECT" +
                               "		ZONA," +
                               "		ROUND( SUM( TOTAL ), MAX( NDECRES ) ) AS TOTAL " +
                               "	FROM" +
                               "	(SELECT" +
                               " " +
                               "		 IIF( RTRIM( ALBCLIT.CCODCLI ) = '' OR ALBCLIT.CCODCLI IS NULL, 'Vacía', IIF( ZONAS.CCODZONA IS NULL, 'Vacía', ZONAS.CCODZONA + ' ' + IIF( ZONAS.CNOMZONA IS NULL, '', ZONAS.CNOMZONA ) ) ) AS ZONA," +
                               "		 CINT( DIVISAS.nDecRes ) AS NDECRES, " +
                               "		 ALBCLIT.NTOTALB * ALBCLIT.NVALEURO  AS TOTAL" +
                               "	FROM" +
                               "	(" +
                               "	(" +
                               "	(" +
                               "	(" +
                               "	ALBCLIT" +
                               "	LEFT JOIN DIVISAS ON (DIVISAS.CCODDIV = ALBCLIT.CCODCLI AND FALSE ) OR DIVISAS.CCODDIV = 'EUR' " +
                               "	) " +
                               "	LEFT JOIN CLIENTES ON ALBCLIT.CCODCLI = CLIENTES.CCODCLI " +
                               "	)" +
                               "	LEFT JOIN PROVINC ON CLIENTES.CCODPROV = PROVINC.CCODPROV " +
                               "	)" +
                               "	LEFT JOIN ZONAS ON PROVINC.CCODZONA = ZONAS.CCODZONA " +
                               "	)" +
                               " " +
                               "	             WHERE ALBCLIT.LFACTURADO = FALSE AND ALBCLIT.DFECALB >= CDATE( DATEADD('m', -@1, DATE()) )" +
                               "	) " +
                               "	 GROUP BY ZONA" +
                               " " +
                               "	 UNION ALL" +
                               " " +
                               "	 SELECT" +
                               "		ZONA," +
                               "		ROUND( SUM( TOTAL ), MAX( NDECRES ) ) AS TOTAL " +
                               "	FROM" +
                               "	(SELECT" +
                               "		" +
                               "		 IIF( RTRIM( FACCLIT.CCODCLI ) = '' OR FACCLIT.CCODCLI IS NULL, IIF( ZONASCONTADO.CCODZONA IS NULL, 'Vacía', ZONASCONTADO.CCODZONA + ' ' + IIF( ZONASCONTADO.CNOMZONA IS NULL, '', ZONASCONTADO.CNOMZONA )), IIF( ZONAS.CCODZONA IS NULL, 'Vacía', ZONAS.CCODZONA + ' ' + IIF( ZONAS.CNOMZONA IS NULL, '', ZONAS.CNOMZONA ) ) ) AS ZONA," +
                               "		 CINT( DIVISAS.nDecRes ) AS NDECRES, " +
                               "		 IIF(FACCLIT.CSERIE = 'C', -1, 1 ) * FACCLIT.NTOTNETOD * FACCLIT.NVALEURO  AS TOTAL" +
                               "	FROM" +
                               "	(" +
                               "	(" +
                               "	(" +
                               "	(" +
                               "	(" +
                               "	(" +
                               "	(" +
                               "	(" +
                               "	(" +
                               "	FACCLIT" +
                               "	LEFT JOIN DIVISAS ON (DIVISAS.CCODDIV = FACCLIT.CCODCLI AND FALSE ) OR DIVISAS.CCODDIV = 'EUR' " +
                               "	) " +
                               "	LEFT JOIN CLIENTES ON FACCLIT.CCODCLI = CLIENTES.CCODCLI " +
                               "	)" +
                               "	LEFT JOIN PROVINC ON CLIENTES.CCODPROV = PROVINC.CCODPROV " +
                               "	)" +
                               "	LEFT JOIN ZONAS ON PROVINC.CCODZONA = ZONAS.CCODZONA " +
                               "	)" +
                               "	LEFT JOIN FACCLID ON FACCLID.CSERIE = FACCLIT.CSERIE AND FACCLID.NNUMFAC = FACCLIT.NNUMFAC " +
                               "	)" +
                               "	LEFT JOIN PROVINC PROVINCONTADO ON FACCLID.CCODPROV = PROVINCONTADO.CCODPROV " +
                               "	)" +
                               "	LEFT JOIN ZONAS ZONASCONTADO ON PROVINCONTADO.CCODZONA = ZONASCONTADO.CCODZONA" +
                               "	)" +
                               " " +
                               " LEFT JOIN FACREC" +
                               "    ON FACREC.CABONO    = LEFT( FACCLIT.CSERIE + SPACE( 9 - LEN( CSTR( FACCLIT.NNUMFAC ) ) ) +  CSTR( FACCLIT.NNUMFAC ), 10 ) " +
                               " )" +
                               " LEFT JOIN FACCLIT AS FRECAB" +
                               "	ON LEFT( FRECAB.CSERIE + SPACE( 9 - LEN( CSTR( FRECAB.NNUMFAC ) ) ) + CSTR( FRECAB.NNUMFAC ), 10 ) = FACREC.CFACREC " +
                               " )" +
                               "	WHERE FACCLIT.DFECFAC >= CDATE( DATEADD('m', -@1, DATE()) )" +
                               "      AND NOT ( FACCLIT.CSERIE = 'C' AND not FRECAB.LGETLINREC is null AND FRECAB.LGETLINREC = FALSE ) " +
                               ")" +
                               "	 GROUP BY ZONA" +
                               "" +
                               ")" +
                               " GROUP BY ZONA" +
                               "" +
                               "" +
                               " ORDER BY ZONA";
                    break;
                // Customer totals per agent, through AGENTES joined on the document's CCODAGE. The
                // label is the code, CNBRAGE and CAPEAGE separated by spaces, or 'Vacío' when the
                // code is blank or null.
                case "ResumenVentasAgente":
                    // Grouping is by AGENTES.CCODAGE, so documents whose CCODAGE has no AGENTES
                    // row all fall into the null group and come out as 'Vacío'. ALBCLIT
                    // contributes NTOTALB and FACCLIT contributes signed NTOTNETOD, with the usual
                    // FACREC exclusion for series 'C'.
                    consulta = "SELECT AGENTE AS AGENTE, " +
                               "	   SUM( TOTAL ) AS TOTAL " +
                               "FROM " +
                               "( " +
                               " SELECT " +
                               "	IIF( AGENTES.CCODAGE = '' OR AGENTES.CCODAGE IS NULL, 'Vacío', AGENTES.CCODAGE + ' ' + " +
                               "		IIF( MAX( AGENTES.CNBRAGE ) IS NULL, '', MAX( AGENTES.CNBRAGE ) ) + ' ' +  " +
                               "		IIF( MAX( AGENTES.CAPEAGE ) IS NULL, '', MAX( AGENTES.CAPEAGE ) )" +
                               "        ) AS AGENTE, " +
                               "	ROUND( SUM( ALBCLIT.NTOTALB * ALBCLIT.NVALEURO ), CINT( MAX(DIVISAS.nDecRes)) ) AS TOTAL " +
                               " FROM " +
                               " ( " +
                               "( ALBCLIT" +
                               " LEFT JOIN DIVISAS ON (DIVISAS.CCODDIV = ALBCLIT.CCODCLI AND FALSE ) OR DIVISAS.CCODDIV = 'EUR' " +
                               ")" +
                               " " +
                               "  LEFT JOIN AGENTES ON ALBCLIT.CCODAGE = AGENTES.CCODAGE " +
                               "  )" +
                               " WHERE ALBCLIT.LFACTURADO = FALSE AND ALBCLIT.DFECALB >= CDATE( DATEADD('m', -@1, DATE()) )" +
                               "" +
                               " GROUP BY AGENTES.CCODAGE" +
                               " " +
                               "" +
                               " UNION ALL" +
                               " " +
                               "" +
                               " SELECT " +
                               "	IIF( AGENTES.CCODAGE = '' OR AGENTES.CCODAGE IS NULL, 'Vacío', AGENTES.CCODAGE + ' ' + " +
                               "		IIF( MAX( AGENTES.CNBRAGE ) IS NULL, '', MAX( AGENTES.CNBRAGE ) ) + ' ' +  " +
                               "		IIF( MAX( AGENTES.CAPEAGE ) IS NULL, '', MAX( AGENTES.CAPEAGE ) )" +
                               "        ) AS AGENTE, " +
                               "	ROUND( SUM( IIF(FACCLIT.CSERIE = 'C', -1, 1 ) * FACCLIT.NTOTNETOD * FACCLIT.NVALEURO ), CINT( MAX(DIVISAS.nDecRes)) ) AS TOTAL " +
                               " FROM " +
                               " ( " +
                               "( " +
                               "( " +
                               "(FACCLIT" +
                               " LEFT JOIN DIVISAS ON (DIVISAS.CCODDIV = FACCLIT.CCODCLI AND FALSE ) OR DIVISAS.CCODDIV = 'EUR' " +
                               ")" +
                               " " +
                               "  LEFT JOIN AGENTES ON FACCLIT.CCODAGE = AGENTES.CCODAGE " +
                               "  )" +
                               "  LEFT JOIN FACREC " +
                               "  ON FACREC.CABONO    = LEFT( FACCLIT.CSERIE + SPACE( 9 - LEN( CSTR( FACCLIT.NNUMFAC ) ) ) +  CSTR( FACCLIT.NNUMFAC ), 10 ) " +
                               " ) " +
                               "LEFT JOIN FACCLIT AS FRECAB " +
                               "	ON LEFT( FRECAB.CSERIE + SPACE( 9 - LEN( CSTR( FRECAB.NNUMFAC ) ) ) + CSTR( FRECAB.NNUMFAC ), 10 ) = FACREC.CFACREC " +
                               ") " +
                               "WHERE FACCLIT.DFECFAC >= CDATE( DATEADD('m', -@1, DATE()) ) " +
                               "      AND NOT ( FACCLIT.CSERIE = 'C' AND not FRECAB.LGETLINREC is null AND FRECAB.LGETLINREC = FALSE ) " +
                               " GROUP BY AGENTES.CCODAGE" +
                               ") " +
                               "GROUP BY AGENTE" +
                               " ORDER BY AGENTE";
                    break;
                // Goes one step past the agent summary: AGENTES.CCODDEP leads to DEPART, and rows
                // are grouped by DEPART.CCODDEP and labelled with the code and CDESDEP, or
                // 'Vacío'. Documents whose agent has no department, or that have no AGENTES row at
                // all, land in that one group.
                case "ResumenVentasDepartamento":
                    consulta = "SELECT DEPARTAMENTO AS DEPARTAMENTO, " +
                               "	   SUM( TOTAL ) AS TOTAL " +
                               "FROM " +
                               "( " +
                               " SELECT " +
                               "	IIF( DEPART.CCODDEP = '' OR DEPART.CCODDEP IS NULL, 'Vacío', DEPART.CCODDEP + ' ' +  IIF( MAX( DEPART.CDESDEP ) IS NULL, '', MAX( DEPART.CDESDEP ) ) ) AS DEPARTAMENTO, " +
                               "	ROUND( SUM( ALBCLIT.NTOTALB * ALBCLIT.NVALEURO ), CINT( MAX(DIVISAS.nDecRes) ) ) AS TOTAL " +
                               " FROM " +
                               " ( " +
                               "(" +
                               "( " +
                               "ALBCLIT " +
                               "LEFT JOIN DIVISAS ON (DIVISAS.CCODDIV = ALBCLIT.CCODCLI AND FALSE ) OR DIVISAS.CCODDIV = 'EUR' " +
                               ") " +
                               "LEFT JOIN AGENTES ON ALBCLIT.CCODAGE = AGENTES.CCODAGE " +
                               ") " +
                               "LEFT JOIN DEPART ON AGENTES.CCODDEP = DEPART.CCODDEP" +
                               " )" +
                               " WHERE ALBCLIT.LFACTURADO = FALSE AND ALBCLIT.DFECALB >= CDATE( DATEADD('m', -@1, DATE()) )" +
                               " GROUP BY DEPART.CCODDEP" +
                               " " +
                               " UNION ALL" +
                               " " +
                               " SELECT " +
                               "	IIF( DEPART.CCODDEP = '' OR DEPART.CCODDEP IS NULL, 'Vacío', DEPART.CCODDEP + ' ' +  IIF( MAX( DEPART.CDESDEP ) IS NULL, '', MAX( DEPART.CDESDEP ) ) ) AS DEPARTAMENTO, " +
                               "	ROUND( SUM( IIF(FACCLIT.CSERIE = 'C', -1, 1 ) * FACCLIT.NTOTNETOD * FACCLIT.NVALEURO ), CINT( MAX(DIVISAS.nDecRes) ) ) AS TOTAL " +
                               " FROM " +
                               " ( " +
                               "(" +
                               "(" +
                               "(" +
                               "(" +
                               "FACCLIT " +
                               "LEFT JOIN DIVISAS ON (DIVISAS.CCODDIV = FACCLIT.CCODCLI AND FALSE ) OR DIVISAS.CCODDIV = 'EUR' " +
                               ") " +
                               "LEFT JOIN AGENTES ON FACCLIT.CCODAGE = AGENTES.CCODAGE " +
                               ") " +
                               "LEFT JOIN DEPART ON AGENTES.CCODDEP = DEPART.CCODDEP " +
                               ")" +
                               "LEFT JOIN FACREC " +
                               " ON FACREC.CABONO    = LEFT( FACCLIT.CSERIE + SPACE( 9 - LEN( CSTR( FACCLIT.NNUMFAC ) ) ) +  CSTR( FACCLIT.NNUMFAC ), 10 ) " +
                               ") " +
                               " LEFT JOIN FACCLIT AS FRECAB " +
                               "	ON LEFT( FRECAB.CSERIE + SPACE( 9 - LEN( CSTR( FRECAB.NNUMFAC ) ) ) + CSTR( FRECAB.NNUMFAC ), 10 ) = FACREC.CFACREC " +
                               ") " +
                               " 	WHERE FACCLIT.DFECFAC >= CDATE( DATEADD('m', -@1, DATE()) ) " +
                               "      AND NOT ( FACCLIT.CSERIE = 'C' AND not FRECAB.LGETLINREC is null AND FRECAB.LGETLINREC = FALSE ) " +
                               " GROUP BY DEPART.CCODDEP" +
                               ") " +
                               "GROUP BY DEPARTAMENTO" +
                               " ORDER BY DEPARTAMENTO";
                    break;
                // Customer totals per CCODALM taken from the document itself rather than from
                // ALMACEN, so a code absent from ALMACEN still keeps its own group, labelled with
                // the code, a space and an empty name. A blank or null code gives 'Vacío'. The
                // amounts are NTOTALB and signed NTOTNETOD, as in the agent summary.
                case "ResumenVentasAlmacen":
                    consulta = "SELECT ALMACEN AS ALMACEN, " +
                               "	   SUM( TOTAL ) AS TOTAL " +
                               "FROM " +
                               "( " +
                               " SELECT " +
                               "	IIF( ALBCLIT.CCODALM = '' OR ALBCLIT.CCODALM IS NULL, 'Vacío', ALBCLIT.CCODALM + ' ' + IIF( MAX( ALMACEN.CNOMBRE ) IS NULL, '', MAX( ALMACEN.CNOMBRE ) ) ) AS ALMACEN, " +
                               "	ROUND( SUM( ALBCLIT.NTOTALB * ALBCLIT.NVALEURO ), CINT( MAX(DIVISAS.nDecRes) ) ) AS TOTAL " +
                               " FROM " +
                               " ( " +
                               "(" +
                               "ALBCLIT" +
                               " LEFT JOIN DIVISAS ON (DIVISAS.CCODDIV = ALBCLIT.CCODCLI AND FALSE ) OR DIVISAS.CCODDIV = 'EUR' " +
                               ") " +
                               " LEFT JOIN ALMACEN ON ALMACEN.CCODALM = ALBCLIT.CCODALM " +
                               " ) " +
                               " WHERE ALBCLIT.LFACTURADO = FALSE AND ALBCLIT.DFECALB >= CDATE( DATEADD('m', -@1, DATE()) )" +
                               " GROUP BY ALBCLIT.CCODALM" +
                               " " +
                               " UNION ALL" +
                               " " +
                               " SELECT " +
                               "	IIF( FACCLIT.CCODALM = '' OR FACCLIT.CCODALM IS NULL, 'Vacío', FACCLIT.CCODALM + ' ' + IIF( MAX( ALMACEN.CNOMBRE ) IS NULL, '', MAX( ALMACEN.CNOMBRE ) ) ) AS ALMACEN, " +
                               "	ROUND( SUM( IIF(FACCLIT.CSERIE = 'C', -1, 1 ) * FACCLIT.NTOTNETOD * FACCLIT.NVALEURO ), CINT( MAX(DIVISAS.nDecRes) ) ) AS TOTAL " +
                               " FROM " +
                               " ( " +
                               "(" +
                               "(" +
                               "(" +
                               "FACCLIT " +
                               "LEFT JOIN DIVISAS ON (DIVISAS.CCODDIV = FACCLIT.CCODCLI AND FALSE ) OR DIVISAS.CCODDIV = 'EUR' " +
                               ") " +
                               " LEFT JOIN ALMACEN ON ALMACEN.CCODALM = FACCLIT.CCODALM" +
                               ")" +
                               "LEFT JOIN FACREC " +
                               " ON FACREC.CABONO    = LEFT( FACCLIT.CSERIE + SPACE( 9 - LEN( CSTR( FACCLIT.NNUMFAC ) ) ) +  CSTR( FACCLIT.NNUMFAC ), 10 ) " +
                               ") " +
                               " LEFT JOIN FACCLIT AS FRECAB " +
                               "	ON LEFT( FRECAB.CSERIE + SPACE( 9 - LEN( CSTR( FRECAB.NNUMFAC ) ) ) + CSTR( FRECAB.NNUMFAC ), 10 ) = FACREC.CFACREC " +
                               ") " +
                               "WHERE FACCLIT.DFECFAC >= CDATE( DATEADD('m', -@1, DATE()) )" +
                               "      AND NOT ( FACCLIT.CSERIE = 'C' AND not FRECAB.LGETLINREC is null AND FRECAB.LGETLINREC = FALSE ) " +
                               "GROUP BY FACCLIT.CCODALM" +
                               " )" +
                               " GROUP BY ALMACEN" +
                               " ORDER BY ALMACEN";
                    break;
                // Purchases per warehouse. Series 'C' invoices stored with a positive amount are
                // negated here; stored negative, they keep their sign as in the other supplier
                // queries.
                case "ResumenComprasAlmacen":
                    // ALBPROT amounts use NTOTALB unchanged. On the FACPROT side, both the sign
                    // factor and the FACRECP exclusion read NTOTNETOD. A series 'C' row with
                    // NTOTNETOD 50 counts as -50. A series 'C' row with -50 stays at -50, unless
                    // FACRECP links it to a FRECAB row with LGETLINREC False, in which case it is
                    // dropped.
                    consulta = "SELECT ALMACEN AS ALMACEN, " +
                               "	   SUM( TOTAL ) AS TOTAL " +
                               "FROM " +
                               "( " +
                               " SELECT " +
                               "	IIF( ALBPROT.CCODALM = '' OR ALBPROT.CCODALM IS NULL, 'Vacío', ALBPROT.CCODALM + ' ' + IIF( MAX( ALMACEN.CNOMBRE ) IS NULL, '', MAX( ALMACEN.CNOMBRE ) ) ) AS ALMACEN, " +
                               "	ROUND( SUM( ALBPROT.NTOTALB * ALBPROT.NVALEURO ), CINT( MAX(DIVISAS.nDecRes)) ) AS TOTAL " +
                               " FROM " +
                               " ( " +
                               "(" +
                               "ALBPROT  " +
                               " LEFT JOIN DIVISAS ON (DIVISAS.CCODDIV = ALBPROT.CCODPRO AND FALSE ) OR DIVISAS.CCODDIV = 'EUR' " +
                               ") " +
                               " LEFT JOIN ALMACEN ON ALBPROT.CCODALM = ALMACEN.CCODALM" +
                               " )" +
                               " WHERE ALBPROT.LFACTURADO = FALSE AND ALBPROT.DFECALB >= CDATE( DATEADD('m', -@1, DATE()) )" +
                               " GROUP BY ALBPROT.CCODALM" +
                               " " +
                               " UNION ALL" +
                               " " +
                               " SELECT " +
                               "	IIF( FACPROT.CCODALM = '' OR FACPROT.CCODALM IS NULL, 'Vacío', FACPROT.CCODALM + ' ' + IIF( MAX( ALMACEN.CNOMBRE ) IS NULL, '', MAX( ALMACEN.CNOMBRE ) ) ) AS ALMACEN, " +
                               "	ROUND( SUM( IIF(FACPROT.CSERIE = 'C' AND FACPROT.NTOTNETOD > 0, -1, 1 ) * FACPROT.NTOTNETOD * FACPROT.NVALEURO ), CINT( MAX(DIVISAS.nDecRes)) ) AS TOTAL " +
                               "  FROM " +
                               "  ( " +
                               "( " +
                               "(" +
                               "(" +
                               "FACPROT " +
                               "LEFT JOIN DIVISAS ON (DIVISAS.CCODDIV = FACPROT.CCODPRO AND FALSE ) OR DIVISAS.CCODDIV = 'EUR' " +
                               ") " +
                               "LEFT JOIN ALMACEN ON FACPROT.CCODALM = ALMACEN.CCODALM" +
                               ") " +
                               "LEFT JOIN FACRECP " +
                               "    ON FACRECP.CABONO    = LEFT(  FACPROT.CSERIE + SPACE( 7 - LEN( CSTR( FACPROT.NNUMFAC ) ) ) +  CSTR( FACPROT.NNUMFAC ), 8 ) " +
                               ") " +
                               "LEFT JOIN FACPROT AS FRECAB " +
                               "	ON LEFT( FRECAB.CSERIE + SPACE( 7 - LEN( CSTR( FRECAB.NNUMFAC ) ) ) + CSTR( FRECAB.NNUMFAC ), 8 ) = FACRECP.CFACREC " +
                               ") " +
                               "WHERE FACPROT.DFECFAC >= CDATE( DATEADD('m', -@1, DATE()) )" +
                               "      AND NOT ( FACPROT.NTOTNETOD < 0 AND not FRECAB.LGETLINREC is null AND FRECAB.LGETLINREC = FALSE ) " +
                               "GROUP BY FACPROT.CCODALM" +
                               " )" +
                               " GROUP BY ALMACEN ORDER BY ALMACEN";
                    break;
                // Units per article reference from FACCLIL lines whose FACCLIT header falls in the
                // date window, with the ARTICULO description. STOCK is the total of STOCKS.NSTOCK
                // for the same CREF, from a correlated subquery. Units are negated for series 'C'.
                // Lines are skipped when CREF is blank or any of LCONTROL, LCONTROL2 and LCONTROLR
                // is True. The test on FACCLIT.DFECFAC also drops lines with no header, because a
                // null date fails the comparison.
                case "UltimosArticulosVendidos":
                    // Because AND binds tighter than OR, the bracketed series test reads as three
                    // alternatives. Series A or B pass if their key is not a FACRECD.CFACORIGEN
                    // for a FACRECD row pointing at a FACCLIT with LGETLINREC True. Series C must
                    // meet that same test and also not be a FACREC.CABONO pointing at such a
                    // FACCLIT. Series R must meet the FACRECD test. Lines of any other series
                    // never pass. Inside the subqueries, FACCLIT names the subquery's own table,
                    // not the outer one.
                    consulta = "SELECT " +
                               "	FACCLIL.CREF AS REFERENCIA, " +
                               "	MAX(ARTICULO.CDETALLE) AS DESCRIPCION, " +
                               "	( " +
                               " SELECT SUM( STOCKS.NSTOCK ) FROM STOCKS WHERE STOCKS.CREF = FACCLIL.CREF GROUP BY STOCKS.CREF " +
                               "	) AS STOCK, " +
                               "	SUM(IIF(FACCLIL.CSERIE = 'C', -1, 1 ) * FACCLIL.NCANENT) AS UNIDADES " +
                               "FROM " +
                               "( " +
                               "	( " +
                               "		FACCLIL " +
                               "		LEFT JOIN FACCLIT ON FACCLIL.CSERIE = FACCLIT.CSERIE AND FACCLIL.NNUMFAC = FACCLIT.NNUMFAC " +
                               "	) " +
                               "LEFT JOIN ARTICULO ON FACCLIL.CREF = ARTICULO.CREF " +
                               ") " +
                               "WHERE RTRIM( FACCLIL.CREF ) <> '' AND FACCLIL.LCONTROL = FALSE AND FACCLIL.LCONTROL2 = FALSE AND FACCLIL.LCONTROLR = FALSE AND " +
                               "      FACCLIT.DFECFAC >= CDATE( DATEADD('m', -@1, DATE()) ) AND" +
                               "    ( ( FACCLIT.CSERIE = 'A'OR FACCLIT.CSERIE = 'B' ) AND" +
                               "      LEFT( FACCLIT.CSERIE + SPACE( 9 - LEN( CSTR( FACCLIT.NNUMFAC ) ) ) + CSTR( FACCLIT.NNUMFAC ), 10 )" +
                               "          NOT IN ( SELECT FACRECD.CFACORIGEN FROM FACRECD LEFT JOIN FACCLIT ON FACRECD.CFACREC = LEFT( FACCLIT.CSERIE + SPACE( 9 - LEN( CSTR( FACCLIT.NNUMFAC ) ) ) + CSTR( FACCLIT.NNUMFAC ), 10 ) WHERE FACCLIT.LGETLINREC = TRUE ) OR" +
                               "      FACCLIT.CSERIE = 'C' AND" +
                               "      LEFT( FACCLIT.CSERIE + SPACE( 9 - LEN( CSTR( FACCLIT.NNUMFAC ) ) ) + CSTR( FACCLIT.NNUMFAC ), 10 )" +
                               "          NOT IN ( SELECT FACRECD.CFACORIGEN FROM FACRECD LEFT JOIN FACCLIT ON FACRECD.CFACREC = LEFT( FACCLIT.CSERIE + SPACE( 9 - LEN( CSTR( FACCLIT.NNUMFAC ) ) ) + CSTR( FACCLIT.NNUMFAC ), 10 ) WHERE FACCLIT.LGETLINREC = TRUE ) AND" +
                               "      LEFT( FACCLIT.CSERIE + SPACE( 9 - LEN( CSTR( FACCLIT.NNUMFAC ) ) ) + CSTR( FACCLIT.NNUMFAC ), 10 )" +
                               "          NOT IN ( SELECT FACREC.CABONO FROM FACREC LEFT JOIN FACCLIT ON FACREC.CFACREC = LEFT( FACCLIT.CSERIE + SPACE( 9 - LEN( CSTR( FACCLIT.NNUMFAC ) ) ) + CSTR( FACCLIT.NNUMFAC ), 10 ) WHERE FACCLIT.LGETLINREC = TRUE ) OR" +
                               "      FACCLIT.CSERIE = 'R' AND" +
                               "      LEFT( FACCLIT.CSERIE + SPACE( 9 - LEN( CSTR( FACCLIT.NNUMFAC ) ) ) + CSTR( FACCLIT.NNUMFAC ), 10 )" +
                               "          NOT IN ( SELECT FACRECD.CFACORIGEN FROM FACRECD LEFT JOIN FACCLIT ON FACRECD.CFACREC = LEFT( FACCLIT.CSERIE + SPACE( 9 - LEN( CSTR( FACCLIT.NNUMFAC ) ) ) + CSTR( FACCLIT.NNUMFAC ), 10 ) WHERE FACCLIT.LGETLINREC = TRUE ) )" +
                               "GROUP BY FACCLIL.CREF" +
                               " ORDER BY FACCLIL.CREF ";
                    break;
                // Units per reference from FACPROL lines with their FACPROT header, built like the
                // sales version but with 8-character keys and no sign change. Only series A, B and
                // R pass, and each needs its key to be absent both from FACRECDP.CFACORIGEN and
                // from FACRECP.CABONO for rows whose linked FACPROT has LGETLINREC True. Series
                // 'C' lines are never counted here.
                case "UltimosArticulosComprados":
                    // STOCK is the same correlated sum as in the sales query; it comes out null
                    // for a reference that has no STOCKS row, because the grouped subquery then
                    // returns no row.
                    consulta = "SELECT " +
                               "	FACPROL.CREF AS REFERENCIA, " +
                               "	MAX(ARTICULO.CDETALLE) AS DESCRIPCION, " +
                               "	( " +
                               " SELECT SUM( STOCKS.NSTOCK ) FROM STOCKS WHERE STOCKS.CREF = FACPROL.CREF GROUP BY STOCKS.CREF " +
                               "	) AS STOCK, " +
                               "	SUM(FACPROL.NCANENT) AS UNIDADES " +
                               "FROM " +
                               "( " +
                               "	( " +
                               "		FACPROL " +
                               "		LEFT JOIN FACPROT ON FACPROL.CSERIE = FACPROT.CSERIE AND FACPROL.NNUMFAC = FACPROT.NNUMFAC " +
                               "	) " +
                               "LEFT JOIN ARTICULO ON FACPROL.CREF = ARTICULO.CREF " +
                               ") " +
                               "WHERE RTRIM( FACPROL.CREF ) <> '' AND FACPROL.LCONTROL = FALSE AND FACPROL.LCONTROL2 = FALSE AND FACPROL.LCONTROLR = FALSE AND " +
                               "      FACPROT.DFECFAC >= CDATE( DATEADD('m', -@1, DATE()) ) AND " +
                               "    ( ( FACPROT.CSERIE = 'A'OR FACPROT.CSERIE = 'B' ) AND" +
                               "      LEFT( FACPROT.CSERIE + SPACE( 7 - LEN( CSTR( FACPROT.NNUMFAC ) ) ) + CSTR( FACPROT.NNUMFAC ), 8 ) " +
                               "           NOT IN ( SELECT FACRECDP.CFACORIGEN FROM FACRECDP LEFT JOIN FACPROT ON FACRECDP.CFACREC = LEFT( FACPROT.CSERIE + SPACE( 7 - LEN( CSTR( FACPROT.NNUMFAC ) ) ) + CSTR( FACPROT.NNUMFAC ), 8 ) WHERE FACPROT.LGETLINREC = TRUE ) " +
                               "   AND " +
                               "      LEFT( FACPROT.CSERIE + SPACE( 7 - LEN( CSTR( FACPROT.NNUMFAC ) ) ) + CSTR( FACPROT.NNUMFAC ), 8 ) " +
                               "          NOT IN ( SELECT FACRECP.CABONO FROM FACRECP LEFT JOIN FACPROT ON FACRECP.CFACREC = LEFT( FACPROT.CSERIE + SPACE( 7 - LEN( CSTR( FACPROT.NNUMFAC ) ) ) + CSTR( FACPROT.NNUMFAC ), 8 ) WHERE FACPROT.LGETLINREC = TRUE )" +
                               "     OR  " +
                               "      FACPROT.CSERIE = 'R' AND" +
                               "      LEFT( FACPROT.CSERIE + SPACE( 7 - LEN( CSTR( FACPROT.NNUMFAC ) ) ) + CSTR( FACPROT.NNUMFAC ), 8 ) " +
                               "           NOT IN ( SELECT FACRECDP.CFACORIGEN FROM FACRECDP LEFT JOIN FACPROT ON FACRECDP.CFACREC = LEFT( FACPROT.CSERIE + SPACE( 7 - LEN( CSTR( FACPROT.NNUMFAC ) ) ) + CSTR( FACPROT.NNUMFAC ), 8 ) WHERE FACPROT.LGETLINREC = TRUE ) " +
                               "   AND " +
                               "      LEFT( FACPROT.CSERIE + SPACE( 7 - LEN( CSTR( FACPROT.NNUMFAC ) ) ) + CSTR( FACPROT.NNUMFAC ), 8 ) " +
                               "          NOT IN ( SELECT FACRECP.CABONO FROM FACRECP LEFT JOIN FACPROT ON FACRECP.CFACREC = LEFT( FACPROT.CSERIE + SPACE( 7 - LEN( CSTR( FACPROT.NNUMFAC ) ) ) + CSTR( FACPROT.NNUMFAC ), 8 ) WHERE FACPROT.LGETLINREC = TRUE ) " +
                               "  )" +
                               "GROUP BY FACPROL.CREF" +
                               " ORDER BY FACPROL.CREF";
                    break;
                // Per-supplier totals built like ComprasProveedores, with an extra series test on
                // FACPROT. Reading AND before OR, a FACPROT row passes in any of three cases. Its
                // series is A or B. Or its key is not a FACRECP.CABONO whose CFACREC points at a
                // FACPROT, aliased FPT, with LGETLINREC False. Or it is series R and its key is
                // not a FACRECDP.CFACORIGEN linked to a FACPROT with LGETLINREC True.
                case "UltimosProveedoresComprados":
                    // Here ALBPROT is joined to PROVEEDO before DIVISAS, the reverse of
                    // ComprasProveedores. Both joins are LEFT JOINs that keep every ALBPROT row,
                    // so the order does not change which rows come out.
                    consulta = "SELECT PROVEEDOR AS PROVEEDOR, " +
                               "	   SUM( TOTAL ) AS TOTAL " +
                               "FROM " +
                               "( " +
                               " SELECT " +
                               "	ALBPROT.CCODPRO + ' ' + IIF( MAX( PROVEEDO.CNOMPRO ) IS NULL, '', MAX( PROVEEDO.CNOMPRO ) ) AS PROVEEDOR, " +
                               "	ROUND( SUM( ALBPROT.NTOTALB * ALBPROT.NVALEURO ), CINT( MAX(DIVISAS.nDecRes)) ) AS TOTAL " +
                               " FROM " +
                               " ( " +
                               "(" +
                               "ALBPROT " +
                               " LEFT JOIN PROVEEDO ON ALBPROT.CCODPRO = PROVEEDO.CCODPRO " +
                               " " +
                               ") " +
                               "LEFT JOIN DIVISAS ON (DIVISAS.CCODDIV = ALBPROT.CCODPRO AND FALSE ) OR DIVISAS.CCODDIV = 'EUR' " +
                               ") " +
                               "WHERE ALBPROT.LFACTURADO = FALSE AND ALBPROT.DFECALB >= CDATE( DATEADD('m', -@1, DATE()) ) " +
                               " GROUP BY ALBPROT.CCODPRO " +
                               " " +
                               "UNION ALL " +
                               " " +
                               "SELECT " +
                               "	FACPROT.CCODPRO + ' ' + IIF( MAX( PROVEEDO.CNOMPRO ) IS NULL, '', MAX( PROVEEDO.CNOMPRO ) ) AS PROVEEDOR, " +
                               "	ROUND( SUM( FACPROT.NTOTNETOD * FACPROT.NVALEURO ), CINT( MAX(DIVISAS.nDecRes)) ) AS TOTAL " +
                               " FROM " +
                               " ( " +
                               " ( " +
                               " (" +
                               "(FACPROT " +
                               " LEFT JOIN PROVEEDO ON FACPROT.CCODPRO = PROVEEDO.CCODPRO " +
                               ") " +
                               "LEFT JOIN DIVISAS ON (DIVISAS.CCODDIV = FACPROT.CCODPRO AND FALSE ) OR DIVISAS.CCODDIV = 'EUR' " +
                               ") " +
                               "LEFT JOIN FACRECP " +
                               "	ON FACRECP.CABONO    = LEFT( FACPROT.CSERIE + SPACE( 7 - LEN( CSTR( FACPROT.NNUMFAC ) ) ) + CSTR( FACPROT.NNUMFAC ), 8 ) " +
                               ") " +
                               "LEFT JOIN FACPROT AS FRECAB " +
                               "	ON LEFT( FRECAB.CSERIE + SPACE( 7 - LEN( CSTR( FRECAB.NNUMFAC ) ) ) + CSTR( FRECAB.NNUMFAC ), 8 ) = FACRECP.CFACREC " +
                               ") " +
                               "WHERE FACPROT.DFECFAC >= CDATE( DATEADD('m', -@1, DATE()) ) AND " +
                               "       NOT ( FACPROT.NTOTNETOD < 0 AND not FRECAB.LGETLINREC is null AND FRECAB.LGETLINREC = FALSE ) AND " +
                               "      ( ( ( FACPROT.CSERIE = 'A'OR FACPROT.CSERIE = 'B' ) OR " +
                               "             LEFT( FACPROT.CSERIE + SPACE( 7 - LEN( CSTR( FACPROT.NNUMFAC ) ) ) + CSTR( FACPROT.NNUMFAC ), 8 ) " +
                               "            NOT IN ( SELECT FACRECP.CABONO FROM ( " +
                               "               ( FACRECP LEFT JOIN FACPROT ON FACRECP.CABONO  = LEFT( FACPROT.CSERIE + SPACE( 7 - LEN( CSTR( FACPROT.NNUMFAC ) ) ) + CSTR( FACPROT.NNUMFAC ), 8 ) ) " +
                               "                          LEFT JOIN FACPROT AS FPT ON FACRECP.CFACREC = LEFT( FPT.CSERIE + SPACE( 7 - LEN( CSTR( FPT.NNUMFAC ) ) ) + CSTR( FPT.NNUMFAC ), 8 ) ) " +
                               "                        WHERE FPT.LGETLINREC = FALSE ) " +
                               "             OR " +
                               "             FACPROT.CSERIE = 'R' AND " +
                               "             LEFT( FACPROT.CSERIE + SPACE( 7 - LEN( CSTR( FACPROT.NNUMFAC ) ) ) + CSTR( FACPROT.NNUMFAC ), 8 ) " +
                               "                 NOT IN ( SELECT FACRECDP.CFACORIGEN FROM FACRECDP LEFT JOIN FACPROT ON FACRECDP.CFACREC = LEFT( FACPROT.CSERIE + SPACE( 7 - LEN( CSTR( FACPROT.NNUMFAC ) ) ) + CSTR( FACPROT.NNUMFAC ), 8 ) WHERE FACPROT.LGETLINREC = TRUE ) " +
                               "         ) " +
                               "      )" +
                               " GROUP BY FACPROT.CCODPRO" +
                               ") " +
                               " GROUP BY PROVEEDOR" +
                               " ORDER BY PROVEEDOR";
                    break;
                // Per-customer totals using NTOTFAC on both sides, signed for series 'C' on the
                // FACCLIT side, with the same 'Clientes de contado' label as FacturacionClientes.
                // The FACCLIT part applies both the FACREC exclusion for series 'C' and the series
                // test of UltimosArticulosVendidos, so only series A, B, C and R can contribute.
                case "UltimosClientesFacturados":
                    // The output column is named CLIENTES, the same as the joined table; the outer
                    // GROUP BY CLIENTES and ORDER BY CLIENTES refer to that column of the derived
                    // table, not to the table.
                    consulta = "SELECT CLIENTES AS CLIENTES, " +
                               "	   SUM( TOTAL ) AS TOTAL " +
                               "FROM " +
                               "( " +
                               " SELECT " +
                               "	IIF( LTRIM( CLIENTES.CCODCLI ) = '' OR CLIENTES.CCODCLI IS NULL , 'Clientes de contado', CLIENTES.CCODCLI + ' ' + " +
                               "	IIF( MAX( CLIENTES.CNOMCLI ) IS NULL, '', MAX( CLIENTES.CNOMCLI ) ) ) AS CLIENTES, " +
                               "	ROUND( SUM( ALBCLIT.NTOTFAC * ALBCLIT.NVALEURO ), CINT( MAX(DIVISAS.nDecRes)) ) AS TOTAL " +
                               " FROM " +
                               " ( " +
                               " (" +
                               " ALBCLIT " +
                               " LEFT JOIN CLIENTES ON ALBCLIT.CCODCLI = CLIENTES.CCODCLI " +
                               ") " +
                               "LEFT JOIN DIVISAS ON (DIVISAS.CCODDIV = ALBCLIT.CCODCLI AND FALSE ) OR DIVISAS.CCODDIV = 'EUR' " +
                               ") " +
                               "WHERE  ALBCLIT.LFACTURADO = FALSE AND ALBCLIT.DFECALB >= CDATE( DATEADD('m', -@1, DATE()) )" +
                               "  GROUP BY CLIENTES.CCODCLI" +
                               " " +
                               " UNION ALL" +
                               " " +
                               " SELECT " +
                               "	IIF( LTRIM( CLIENTES.CCODCLI ) = '' OR CLIENTES.CCODCLI IS NULL , 'Clientes de contado', CLIENTES.CCODCLI + ' ' + " +
                               "	IIF( MAX( CLIENTES.CNOMCLI ) IS NULL, '', MAX( CLIENTES.CNOMCLI ) ) ) AS CLIENTES, " +
                               "	ROUND( SUM( IIF(FACCLIT.CSERIE = 'C', -1, 1 ) * FACCLIT.NTOTFAC * FACCLIT.NVALEURO ), CINT( MAX(DIVISAS.nDecRes)) ) AS TOTAL " +
                               " FROM " +
                               " ( " +
                               "(" +
                               "(" +
                               "(" +
                               "FACCLIT " +
                               " LEFT JOIN CLIENTES ON FACCLIT.CCODCLI = CLIENTES.CCODCLI " +
                               ") " +
                               "LEFT JOIN DIVISAS ON (DIVISAS.CCODDIV = FACCLIT.CCODCLI AND FALSE ) OR DIVISAS.CCODDIV = 'EUR' " +
                               ") " +
                               " LEFT JOIN FACREC " +
                               "    ON FACREC.CABONO    = LEFT( FACCLIT.CSERIE + SPACE( 9 - LEN( CSTR( FACCLIT.NNUMFAC ) ) ) +  CSTR( FACCLIT.NNUMFAC ), 10 ) " +
                               ") " +
                               "LEFT JOIN FACCLIT AS FRECAB " +
                               "	ON LEFT( FRECAB.CSERIE + SPACE( 9 - LEN( CSTR( FRECAB.NNUMFAC ) ) ) + CSTR( FRECAB.NNUMFAC ), 10 ) = FACREC.CFACREC  " +
                               ") " +
                               "WHERE FACCLIT.DFECFAC >= CDATE( DATEADD('m', -@1, DATE()) ) AND " +
                               "      NOT ( FACCLIT.CSERIE = 'C' AND not FRECAB.LGETLINREC is null AND FRECAB.LGETLINREC = FALSE ) AND " +
                               "      ( " +
                               "        ( ( FACCLIT.CSERIE = 'A' OR FACCLIT.CSERIE = 'B' ) AND " +
                               "           LEFT( FACCLIT.CSERIE + SPACE( 9 - LEN( CSTR( FACCLIT.NNUMFAC ) ) ) + CSTR( FACCLIT.NNUMFAC ), 10 ) " +
                               "               NOT IN ( SELECT FACRECD.CFACORIGEN FROM FACRECD LEFT JOIN FACCLIT ON FACRECD.CFACREC = LEFT( FACCLIT.CSERIE + SPACE( 9 - LEN( CSTR( FACCLIT.NNUMFAC ) ) ) + CSTR( FACCLIT.NNUMFAC ), 10 ) WHERE FACCLIT.LGETLINREC = TRUE ) OR" +
                               "           FACCLIT.CSERIE = 'C' AND" +
                               "           LEFT( FACCLIT.CSERIE + SPACE( 9 - LEN( CSTR( FACCLIT.NNUMFAC ) ) ) + CSTR( FACCLIT.NNUMFAC ), 10 ) " +
                               "               NOT IN ( SELECT FACRECD.CFACORIGEN FROM FACRECD LEFT JOIN FACCLIT ON FACRECD.CFACREC = LEFT( FACCLIT.CSERIE + SPACE( 9 - LEN( CSTR( FACCLIT.NNUMFAC ) ) ) + CSTR( FACCLIT.NNUMFAC ), 10 ) WHERE FACCLIT.LGETLINREC = TRUE ) AND" +
                               "          LEFT( FACCLIT.CSERIE + SPACE( 9 - LEN( CSTR( FACCLIT.NNUMFAC ) ) ) + CSTR( FACCLIT.NNUMFAC ), 10 ) " +
                               "               NOT IN ( SELECT FACREC.CABONO FROM FACREC LEFT JOIN FACCLIT ON FACREC.CFACREC = LEFT( FACCLIT.CSERIE + SPACE( 9 - LEN( CSTR( FACCLIT.NNUMFAC ) ) ) + CSTR( FACCLIT.NNUMFAC ), 10 ) WHERE FACCLIT.LGETLINREC = TRUE ) OR " +
                               "           FACCLIT.CSERIE = 'R' AND " +
                               "           LEFT( FACCLIT.CSERIE + SPACE( 9 - LEN( CSTR( FACCLIT.NNUMFAC ) ) ) + CSTR( FACCLIT.NNUMFAC ), 10 ) " +
                               "               NOT IN ( SELECT FACRECD.CFACORIGEN FROM FACRECD LEFT JOIN FACCLIT ON FACRECD.CFACREC = LEFT( FACCLIT.CSERIE + SPACE( 9 - LEN( CSTR( FACCLIT.NNUMFAC ) ) ) + CSTR( FACCLIT.NNUMFAC ), 10 ) WHERE FACCLIT.LGETLINREC = TRUE )" +
                               "         )" +
                               "      )" +
                               " GROUP BY CLIENTES.CCODCLI" +
                               ") " +
                               " GROUP BY CLIENTES" +
                               " ORDER BY CLIENTES ";
                    break;
                // Lists PEDPROT rows one by one, without grouping, whose CESTADO is a single
                // space, 'r' or 'P' and whose DFECPED is in the window. ESTADO reads 'Parcialmente
                // Recibido' for 'r' and 'Pendiente' for the rest, through the TRUE branch of
                // SWITCH. Each TOTAL is rounded per row, and PROVEEDOR is Null when the supplier
                // code has no PROVEEDO row.
                case "PedidosProveedoresPendientes":
                    consulta = "SELECT " +
                               " PEDPROT.DFECPED AS FECHA, " +
                               " PEDPROT.NNUMPED AS DOCUMENTO, " +
                               " SWITCH( PEDPROT.CESTADO = 'r', 'Parcialmente Recibido', TRUE, 'Pendiente' ) " +
                               " AS ESTADO, " +
                               " PROVEEDO.CCODPRO + ' ' + IIF( PROVEEDO.CNOMPRO IS NULL, '', PROVEEDO.CNOMPRO ) AS PROVEEDOR, " +
                               "ROUND( PEDPROT.NTOTPED * PEDPROT.NVALEURO, CINT( DIVISAS.nDecRes) ) AS TOTAL " +
                               " FROM " +
                               " ( " +
                               "( PEDPROT " +
                               " LEFT JOIN PROVEEDO ON PEDPROT.CCODPRO = PROVEEDO.CCODPRO" +
                               ") " +
                               "LEFT JOIN DIVISAS ON (DIVISAS.CCODDIV = PEDPROT.CCODPRO AND FALSE ) OR DIVISAS.CCODDIV = 'EUR' " +
                               ") " +
                               "WHERE ( PEDPROT.CESTADO = ' ' OR PEDPROT.CESTADO = 'r' OR PEDPROT.CESTADO = 'P' ) AND PEDPROT.DFECPED >= CDATE( DATEADD('m', -@1, DATE()) )" +
                               "ORDER BY PEDPROT.NNUMPED";
                    break;
                // The customer counterpart over PEDCLIT uses the same states, with 's' in place of
                // 'r', labelled 'Parcialmente Servido'. CLIENTE is built from CLIENTES.CCODCLI, so
                // it is Null when the order's code has no CLIENTES row.
                case "PedidosClientesPendientes":
                    consulta = "SELECT " +
                               " PEDCLIT.DFECPED AS FECHA, " +
                               " PEDCLIT.NNUMPED AS DOCUMENTO, " +
                               " SWITCH( PEDCLIT.CESTADO = 's', 'Parcialmente Servido', TRUE, 'Pendiente' ) " +
                               " AS ESTADO, " +
                               " CLIENTES.CCODCLI + ' ' + IIF( CLIENTES.CNOMCLI IS NULL, '', CLIENTES.CNOMCLI ) AS CLIENTE, " +
                               "ROUND( PEDCLIT.NTOTPED * PEDCLIT.NVALEURO, CINT( DIVISAS.nDecRes) ) AS TOTAL " +
                               " FROM " +
                               " ( " +
                               "( PEDCLIT " +
                               " LEFT JOIN CLIENTES ON PEDCLIT.CCODCLI = CLIENTES.CCODCLI" +
                               ") " +
                               "LEFT JOIN DIVISAS ON (DIVISAS.CCODDIV = PEDCLIT.CCODCLI AND FALSE ) OR DIVISAS.CCODDIV = 'EUR' " +
                               ") " +
                               "WHERE ( PEDCLIT.CESTADO = ' ' OR PEDCLIT.CESTADO = 's' OR PEDCLIT.CESTADO = 'P' ) AND PEDCLIT.DFECPED >= CDATE( DATEADD('m', -@1, DATE()) )" +
                               "ORDER BY PEDCLIT.NNUMPED";
                    break;
                // One row per ALBPROT with LFACTURADO False in the window. DOCUMENTO is the
                // 8-character key of CSERIE and NNUMALB right-aligned in 7; series 'A' with 45
                // gives 'A', five spaces, '45'. Rows are ordered by NNUMALB only, so equal numbers
                // from different series sit next to each other in no set order.
                case "AlbaranesProveedoresPendientes":
                    consulta = "SELECT " +
                               " ALBPROT.DFECALB AS FECHA, " +
                               " LEFT( ALBPROT.CSERIE + SPACE( 7 - LEN( CSTR( ALBPROT.NNUMALB ) ) ) + CSTR( ALBPROT.NNUMALB ), 8 ) AS DOCUMENTO , " +
                               " PROVEEDO.CCODPRO + ' ' + IIF( PROVEEDO.CNOMPRO IS NULL, '', PROVEEDO.CNOMPRO ) AS PROVEEDOR, " +
                               "ROUND( ALBPROT.NTOTALB * ALBPROT.NVALEURO, CINT( DIVISAS.nDecRes) ) AS TOTAL " +
                               " FROM " +
                               " ( " +
                               "( ALBPROT " +
                               " LEFT JOIN PROVEEDO ON ALBPROT.CCODPRO = PROVEEDO.CCODPRO " +
                               ") " +
                               "LEFT JOIN DIVISAS ON (DIVISAS.CCODDIV = ALBPROT.CCODPRO AND FALSE ) OR DIVISAS.CCODDIV = 'EUR' " +
                               ") " +
                               "WHERE ALBPROT.LFACTURADO = FALSE AND ALBPROT.DFECALB >= CDATE( DATEADD('m', -@1, DATE()) ) " +
                               "ORDER BY ALBPROT.NNUMALB ";
                    break;
                // The same list for ALBCLIT. Its DOCUMENTO also pads to 7 and cuts to 8
                // characters, not the 10-character form the FACCLIT queries use, so this key does
                // not line up with those keys.
                case "AlbaranesClientesPendientes":
                    consulta = "SELECT " +
                               " ALBCLIT.DFECALB AS FECHA, " +
                               " LEFT( ALBCLIT.CSERIE + SPACE( 7 - LEN( CSTR( ALBCLIT.NNUMALB ) ) ) + CSTR( ALBCLIT.NNUMALB ), 8 ) AS DOCUMENTO, " +
                               " CLIENTES.CCODCLI + ' ' + IIF( CLIENTES.CNOMCLI IS NULL, '', CLIENTES.CNOMCLI ) AS CLIENTES, " +
                               "ROUND( ALBCLIT.NTOTALB * ALBCLIT.NVALEURO, CINT( DIVISAS.nDecRes) ) AS TOTAL " +
                               " FROM " +
                               " ( " +
                               "( ALBCLIT " +
                               " LEFT JOIN CLIENTES ON ALBCLIT.CCODCLI = CLIENTES.CCODCLI " +
                               ") " +
                               "LEFT JOIN DIVISAS ON (DIVISAS.CCODDIV = ALBCLIT.CCODCLI AND FALSE ) OR DIVISAS.CCODDIV = 'EUR' ) " +
                               "WHERE ALBCLIT.LFACTURADO = FALSE AND ALBCLIT.DFECALB >= CDATE( DATEADD('m', -@1, DATE()) ) " +
                               "" +
                               "ORDER BY ALBCLIT.NNUMALB ";
                    break;
                // Lists RECIBOS rows with NESTADO other than 2, a blank or null CMATRIZ, and a
                // DFECVCTO between @2 months back and @1 months ahead. With @2 = 1, @1 = 3 and
                // today 10 May, that is 10 April to 10 August inclusive. CESTADO labels NESTADO 1
                // to 3 and gives '' for any other value, and CLIENTE falls back to 'Clientes de
                // contado' for a blank or null code.
                case "PrevisionCobros":
                    // NUMDOCUMENTO joins the 10-character key, a hyphen and CCONTADOR, cut to 13
                    // characters: series 'A', number 123 and CCONTADOR '01' give 'A', six spaces,
                    // '123-01'. The key tested against AGRUPAR.CMATRIZ is built the same way but
                    // with '' in place of the hyphen, giving 'A', six spaces, '12301'. When that
                    // key is listed in AGRUPAR, NIMPAGR is shown instead of NIMPORTE.
                    consulta = "SELECT " +
                               "	SWITCH( RECIBOS.NESTADO = 1, 'EMITIDO' , RECIBOS.NESTADO = 2, 'COBRADO' , RECIBOS.NESTADO = 3, 'DEVUELTO', TRUE, '' )  AS CESTADO, " +
                               "	LEFT( RECIBOS.CSERIE + SPACE( 9 - LEN( CSTR( RECIBOS.NNUMFAC ) ) ) + CSTR( RECIBOS.NNUMFAC ) + '-' + RECIBOS.CCONTADOR, 13 )  " +
                               "       AS NUMDOCUMENTO, " +
                               "	RECIBOS.DFECEXPED, " +
                               "	RECIBOS.DFECVCTO, " +
                               "	IIF( LTRIM( CLIENTES.CCODCLI ) = '' OR CLIENTES.CCODCLI IS NULL , 'Clientes de contado', CLIENTES.CCODCLI + ' ' + " +
                               "		IIF( CLIENTES.CNOMCLI IS NULL, '', CLIENTES.CNOMCLI ) ) AS CLIENTE, " +
                               "	IIF ( LEFT( RECIBOS.CSERIE + SPACE( 9 - LEN( CSTR( RECIBOS.NNUMFAC ) ) ) + CSTR( RECIBOS.NNUMFAC ) + '' + RECIBOS.CCONTADOR, 13 ) " +
                               "			IN ( SELECT AGRUPAR.CMATRIZ FROM AGRUPAR ), RECIBOS.NIMPAGR, RECIBOS.NIMPORTE ) AS NIMPORTE " +
                               " FROM " +
                               "RECIBOS " +
                               "LEFT JOIN CLIENTES ON RECIBOS.CCODCLI = CLIENTES.CCODCLI " +
                               " WHERE RECIBOS.NESTADO <> 2 AND ( RTRIM( RECIBOS.CMATRIZ ) = '' OR RTRIM( RECIBOS.CMATRIZ ) IS NULL )  AND " +
                               "       RECIBOS.DFECVCTO >= CDATE( DATEADD('m', -@2, DATE()) ) AND RECIBOS.DFECVCTO <= CDATE( DATEADD('m', @1, DATE()) ) " +
                               "	ORDER BY RECIBOS.DFECVCTO";
                    break;
                // The supplier counterpart over RECIBOSP and AGRUPARP uses the 7-wide padding and
                // an 11-character cut, and labels NESTADO 2 as 'PAGADO'. The PROVEEDO column is
                // built from RECIBOSP.CCODPRO, so a code missing from the PROVEEDO table still
                // shows, followed by a space and an empty name.
                case "PrevisionPagos":
                    consulta = "SELECT " +
                               "SWITCH( RECIBOSP.NESTADO = 1, 'EMITIDO' , RECIBOSP.NESTADO = 2, 'PAGADO' , " +
                               "        RECIBOSP.NESTADO = 3, 'DEVUELTO', TRUE, '' )  AS CESTADO, " +
                               "        LEFT( RECIBOSP.CSERIE + SPACE( 7 - LEN( CSTR( RECIBOSP.NNUMFAC ) ) ) + CSTR( RECIBOSP.NNUMFAC ) + '-' " +
                               "                + RECIBOSP.CCONTADOR, 11 )  AS NUMDOCUMENTO, " +
                               "        RECIBOSP.DFECEXPED, " +
                               "         RECIBOSP.DFECVCTO, " +
                               "         RECIBOSP.CCODPRO + ' ' + " +
                               "         IIF( PROVEEDO.CNOMPRO IS NULL, '',  PROVEEDO.CNOMPRO ) AS PROVEEDO, " +
                               "IIF ( LEFT( RECIBOSP.CSERIE + SPACE( 7 - LEN( CSTR( RECIBOSP.NNUMFAC ) ) ) + CSTR( RECIBOSP.NNUMFAC ) + '' " +
                               "      + RECIBOSP.CCONTADOR, 11 ) " +
                               "        IN ( SELECT AGRUPARP.CMATRIZ FROM AGRUPARP ), RECIBOSP.NIMPAGR, RECIBOSP.NIMPORTE ) AS NIMPORTE " +
                               "FROM " +
                               " RECIBOSP " +
                               "    LEFT JOIN PROVEEDO ON RECIBOSP.CCODPRO = PROVEEDO.CCODPRO " +
                               " WHERE RECIBOSP.NESTADO <> 2 AND ( RTRIM( RECIBOSP.CMATRIZ ) = ''  OR RTRIM( RECIBOSP.CMATRIZ ) IS NULL )  AND " +
                               "      RECIBOSP.DFECVCTO >= CDATE( DATEADD('m', -@2, DATE()) ) AND " +
                               "      RECIBOSP.DFECVCTO <= CDATE( DATEADD('m', @1, DATE()) )  " +
                               "  " +
                               "ORDER BY DFECVCTO ";
                    break;
                // Lists every PAGDEV row dated in the window, oldest first. NUMRECIBO has the
                // 13-character form used in PrevisionCobros, and CD labels NPAGDEV 1 and 2.
                // NIMPORTE is shown as stored, with no NVALEURO factor or rounding.
                case "CobrosDevoluciones":
                    consulta = "SELECT " +
                               "LEFT( PAGDEV.CSERIE + SPACE( 9 - LEN( CSTR( PAGDEV.NNUMFAC ) ) ) + CSTR( PAGDEV.NNUMFAC ) + '-' + PAGDEV.CCONTADOR, 13 ) " +
                               "AS NUMRECIBO, " +
                               "SWITCH( PAGDEV.NPAGDEV = 1, 'COBRO' , PAGDEV.NPAGDEV = 2, 'DEVOLUCION' , TRUE, '' )  AS CD, " +
                               "PAGDEV.DFECHA, " +
                               "IIF( LTRIM( CLIENTES.CCODCLI ) = '' OR CLIENTES.CCODCLI IS NULL , 'Clientes de contado', CLIENTES.CCODCLI + ' ' + " +
                               "IIF( CLIENTES.CNOMCLI IS NULL, '', CLIENTES.CNOMCLI ) ) AS CLIENTE, " +
                               "PAGDEV.NIMPORTE " +
                               "FROM " +
                               "( " +
                               "PAGDEV " +
                               "LEFT JOIN CLIENTES ON PAGDEV.CCODCLI = CLIENTES.CCODCLI " +
                               ") " +
                               " WHERE " +
                               "  PAGDEV.DFECHA >= CDATE( DATEADD('m', -@1, DATE()) ) " +
                               " ORDER BY PAGDEV.DFECHA";
                    break;
                // The supplier version over PAGDEVP, with the 11-character NUMRECIBO of
                // PrevisionPagos and 'PAGO' for NPAGDEV 1; the amount again comes straight from
                // the row.
                case "PagosDevoluciones":
                    consulta = "SELECT " +
                               "LEFT( PAGDEVP.CSERIE + SPACE( 7 - LEN( CSTR( PAGDEVP.NNUMFAC ) ) ) + CSTR( PAGDEVP.NNUMFAC ) + '-' + PAGDEVP.CCONTADOR, 11 ) " +
                               "AS NUMRECIBO, " +
                               "SWITCH( PAGDEVP.NPAGDEV = 1, 'PAGO' , PAGDEVP.NPAGDEV = 2, 'DEVOLUCION' , TRUE, '' )  AS PD, " +
                               "PAGDEVP.DFECHA, " +
                               " PAGDEVP.CCODPRO + ' ' + " +
                              "IIF( PROVEEDO.CNOMPRO IS NULL, '',  PROVEEDO.CNOMPRO ) AS PROVEEDO, " +
                               "PAGDEVP.NIMPORTE " +
                               "FROM " +
                               "( " +
                               "PAGDEVP " +
                               " LEFT JOIN PROVEEDO ON PAGDEVP.CCODPRO = PROVEEDO.CCODPRO )" +
                               " WHERE " +
                               "  PAGDEVP.DFECHA >= CDATE( DATEADD('m', -@1, DATE()) ) " +
                               " ORDER BY PAGDEVP.DFECHA";
                    break;
                // Sums NCANTIDAD per CABPROD.CREF for rows with LCERRADA True and a DFECCIERRE in
                // the window. MAX(ARTICULO.CDETALLE) supplies the single description, which is
                // null when the reference is not in ARTICULO.
                case "UltimosArticulosFabricados":
                    consulta = "SELECT " +
                               "  CABPROD.CREF AS REFERENCIA, " +
                               "  MAX( ARTICULO.CDETALLE ) AS DESCRIPCION, " +
                               "  SUM( CABPROD.NCANTIDAD ) AS CANTIDAD " +
                               "FROM " +
                               "( " +
                               "CABPROD " +
                               "LEFT JOIN ARTICULO ON CABPROD.CREF = ARTICULO.CREF " +
                               ") " +
                               "WHERE CABPROD.LCERRADA = TRUE AND CABPROD.DFECCIERRE >= CDATE( DATEADD('m', -@1, DATE()) ) " +
                               "GROUP BY CABPROD.CREF " +
                               "ORDER BY CABPROD.CREF";
                    break;
                // Sums LINPROD.NMATPRIMA per CREFPRIMA for lines whose CABPROD, matched on
                // NNUMORDEN, has a DFECORDEN in the window. Lines with no CABPROD drop out because
                // their null date fails the test. This is the only case with no ORDER BY, so the
                // row order is left to the engine.
                case "UltimosComponentesConsumidos":
                    consulta = "SELECT " +
                               "    LINPROD.CREFPRIMA AS REFERENCIA, " +
                               "    MAX(ARTICULO.CDETALLE) AS DESCRIPCION, " +
                               "    SUM( LINPROD.NMATPRIMA ) AS UNIDADES " +
                               "    " +
                               "FROM " +
                               "( " +
                               "    ( " +
                               "      LINPROD " +
                               "      LEFT JOIN CABPROD ON CABPROD.NNUMORDEN = LINPROD.NNUMORDEN " +
                               "	) " +
                               "	LEFT JOIN ARTICULO ON ARTICULO.CREF = LINPROD.CREFPRIMA " +
                               "	) " +
                               "WHERE CABPROD.DFECORDEN >= CDATE( DATEADD('m', -@1, DATE()) ) " +
                               "GROUP BY LINPROD.CREFPRIMA ";
                    break;
                // Hours per employee from OBRAL lines, each with its OBRAT header (matched on
                // NNUMPARTE) and OPERACI row (matched on CCODOPE). A line's minutes come from
                // DATEDIFF('n') between CHORAINI and CHORAFIN, both placed on a fixed base date.
                // They are summed into one of three columns by OPERACI.NCLAVE 1, 2 or 3, then
                // divided by 60 and rounded to 2 places; for example, 90 and 45 minutes of NCLAVE
                // 1 give 2.25. Lines with any other NCLAVE, or with no OPERACI row, add to no
                // column.
                case "PartesPersonalPorTrabajador":
                    // A null start or end time is read as '00:00'. When CHORAINI is greater than
                    // CHORAFIN, the end time is placed on the later base date '02-01-1900', so a
                    // span such as '22:00' to '06:00' is counted forward past the change of day
                    // rather than coming out negative. TOTALHORAS repeats the three expressions
                    // and adds their rounded values. OPERARIO is MAX of the name within each
                    // OBRAT.CCODEMP group.
                    consulta = "SELECT " +
                               "	MAX(PERSONAL.CNBREMP) AS OPERARIO, " +
                               "	ROUND( CDBL( SUM( IIF( OPERACI.NCLAVE = 1, DATEDIFF( 'n'," +
                               "		CDATE (IIF( OBRAL.CHORAINI IS NULL, '01-01-1900 ' + '00:00','01-01-1900 ' + OBRAL.CHORAINI)), " +
                               "		CDATE(IIF( OBRAL.CHORAFIN IS NULL, '01-01-1900 ' + '00:00',IIF( OBRAL.CHORAINI > OBRAL.CHORAFIN, " +
                               "				'02-01-1900 ','01-01-1900 ' ) + OBRAL.CHORAFIN)) ), 0 ) ) ) /60, 2 ) AS HORASPRODUCTIVAS, " +
                               "	ROUND( CDBL( SUM( IIF( OPERACI.NCLAVE = 2, DATEDIFF( 'n',"+
                               "		CDATE (IIF( OBRAL.CHORAINI IS NULL, '01-01-1900 ' + '00:00','01-01-1900 ' + OBRAL.CHORAINI)), " +
                               "		CDATE(IIF( OBRAL.CHORAFIN IS NULL, '01-01-1900 ' + '00:00',IIF(OBRAL.CHORAINI > OBRAL.CHORAFIN,  " +
                               "				'02-01-1900 ','01-01-1900 ' ) + OBRAL.CHORAFIN)) ), 0 ) ) ) /60, 2 ) AS HORASIMPRODUCTIVAS, " +
                               "ROUND( CDBL( SUM( IIF( OPERACI.NCLAVE = 3, DATEDIFF( 'n',"+
                               "		CDATE (IIF( OBRAL.CHORAINI IS NULL, '01-01-1900 ' + '00:00','01-01-1900 ' + OBRAL.CHORAINI)), "+
                               "		CDATE(IIF( OBRAL.CHORAFIN IS NULL, '01-01-1900 ' + '00:00',IIF( OBRAL.CHORAINI > OBRAL.CHORAFIN," +
                               "				'02-01-1900 ','01-01-1900 ' ) + OBRAL.CHORAFIN)) ), 0 ) ) ) /60, 2 ) AS HORASEXTRUCTURAL, " +
                               "	ROUND( CDBL( SUM( IIF( OPERACI.NCLAVE = 1, DATEDIFF( 'n', " +
                               "	CDATE (IIF( OBRAL.CHORAINI IS NULL, '01-01-1900 ' + '00:00','01-01-1900 ' + OBRAL.CHORAINI)), " +
                               "	CDATE(IIF( OBRAL.CHORAFIN IS NULL, '01-01-1900 ' + '00:00',IIF( OBRAL.CHORAINI > OBRAL.CHORAFIN, " +
                               "	'02-01-1900 ','01-01-1900 ' ) + OBRAL.CHORAFIN)) ), 0 ) ) ) /60, 2 ) + " +
                               "	ROUND( CDBL( SUM( IIF( OPERACI.NCLAVE = 2, DATEDIFF( 'n', " +
                               "	CDATE (IIF( OBRAL.CHORAINI IS NULL, '01-01-1900 ' + '00:00','01-01-1900 ' + OBRAL.CHORAINI)), " +
                               "	CDATE(IIF( OBRAL.CHORAFIN IS NULL, '01-01-1900 ' + '00:00',IIF( OBRAL.CHORAINI > OBRAL.CHORAFIN, " +
                               "	'02-01-1900 ','01-01-1900 ' ) + OBRAL.CHORAFIN)) ), 0 ) ) ) /60, 2 ) + " +
                               "	ROUND( CDBL( SUM( IIF( OPERACI.NCLAVE = 3, DATEDIFF( 'n', " +
                               "	CDATE (IIF( OBRAL.CHORAINI IS NULL, '01-01-1900 ' + '00:00','01-01-1900 ' + OBRAL.CHORAINI)), " +
                               "	CDATE(IIF( OBRAL.CHORAFIN IS NULL, '01-01-1900 ' + '00:00',IIF( OBRAL.CHORAINI > OBRAL.CHORAFIN, " +
                               "	'02-01-1900 ','01-01-1900 ' ) + OBRAL.CHORAFIN)) ), 0 ) ) ) /60, 2 ) AS TOTALHORAS " +
                               "FROM " +
                               "( " +
                               "	( " +
                               "		( " +
                               "			OBRAL " +
                               "			LEFT JOIN OBRAT ON OBRAL.NNUMPARTE = OBRAT.NNUMPARTE " +
                               "		) " +
                               "		LEFT JOIN PERSONAL ON OBRAT.CCODEMP = PERSONAL.CCODEMP " +
                               "	) " +
                               "	LEFT JOIN OPERACI ON OBRAL.CCODOPE = OPERACI.CCODOPE " +
                               ") " +
                               "WHERE OBRAT.DFECHA >= CDATE( DATEADD('m', -@1, DATE()) ) " +
                               "GROUP BY OBRAT.CCODEMP " +
                               "ORDER BY OBRAT.CCODEMP ";
                    break;
                // The same hour columns, grouped by the employee's SECCION.CCODSEC through
                // PERSONAL.CCODSEC. Employees with no section, and lines whose OBRAT has no
                // PERSONAL row, are summed into one group with a null code and description.
                case "PartesPersonalPorSeccion":
                    consulta = "SELECT " +
                               "	SECCION.CCODSEC AS CODIGOSECCION, " +
                               "	MAX(SECCION.CDESSEC) AS DESCRIPCION, " +
                               "	ROUND( CDBL( SUM( IIF( OPERACI.NCLAVE = 1, DATEDIFF( 'n',"+
                               "		CDATE (IIF( OBRAL.CHORAINI IS NULL, '01-01-1900 ' + '00:00','01-01-1900 ' + OBRAL.CHORAINI)), " +
                               "		CDATE(IIF( OBRAL.CHORAFIN IS NULL, '01-01-1900 ' + '00:00',IIF( OBRAL.CHORAINI > OBRAL.CHORAFIN, " +
                               "				'02-01-1900 ','01-01-1900 ' ) + OBRAL.CHORAFIN)) ), 0 ) ) ) /60, 2 ) AS HORASPRODUCTIVAS, " +
                               "	ROUND( CDBL( SUM( IIF( OPERACI.NCLAVE = 2, DATEDIFF( 'n'," +
                               "		CDATE (IIF( OBRAL.CHORAINI IS NULL, '01-01-1900 ' + '00:00','01-01-1900 ' + OBRAL.CHORAINI)), " +
                               "		CDATE(IIF( OBRAL.CHORAFIN IS NULL, '01-01-1900 ' + '00:00',IIF(OBRAL.CHORAINI > OBRAL.CHORAFIN, " +
                               "				'02-01-1900 ','01-01-1900 ' ) + OBRAL.CHORAFIN)) ), 0 ) ) ) /60, 2 ) AS HORASIMPRODUCTIVAS, " +
                               "ROUND( CDBL( SUM( IIF( OPERACI.NCLAVE = 3, DATEDIFF( 'n'," +
                               "		CDATE (IIF( OBRAL.CHORAINI IS NULL, '01-01-1900 ' + '00:00','01-01-1900 ' + OBRAL.CHORAINI)), " +
                               "		CDATE(IIF( OBRAL.CHORAFIN IS NULL, '01-01-1900 ' + '00:00',IIF( OBRAL.CHORAINI > OBRAL.CHORAFIN," +
                               "				'02-01-1900 ','01-01-1900 ' ) + OBRAL.CHORAFIN)) ), 0 ) ) ) /60, 2 ) AS HORASEXTRUCTURAL, " +
                               "	ROUND( CDBL( SUM( IIF( OPERACI.NCLAVE = 1, DATEDIFF( 'n', " +
                               "	CDATE (IIF( OBRAL.CHORAINI IS NULL, '01-01-1900 ' + '00:00','01-01-1900 ' + OBRAL.CHORAINI)), " +
                               "	CDATE(IIF( OBRAL.CHORAFIN IS NULL, '01-01-1900 ' + '00:00',IIF( OBRAL.CHORAINI > OBRAL.CHORAFIN, " +
                               "	'02-01-1900 ','01-01-1900 ' ) + OBRAL.CHORAFIN)) ), 0 ) ) ) /60, 2 ) + " +
                               "	ROUND( CDBL( SUM( IIF( OPERACI.NCLAVE = 2, DATEDIFF( 'n', " +
                               "	CDATE (IIF( OBRAL.CHORAINI IS NULL, '01-01-1900 ' + '00:00','01-01-1900 ' + OBRAL.CHORAINI)), " +
                               "	CDATE(IIF( OBRAL.CHORAFIN IS NULL, '01-01-1900 ' + '00:00',IIF( OBRAL.CHORAINI > OBRAL.CHORAFIN, " +
                               "	'02-01-1900 ','01-01-1900 ' ) + OBRAL.CHORAFIN)) ), 0 ) ) ) /60, 2 ) + " +
                               "	ROUND( CDBL( SUM( IIF( OPERACI.NCLAVE = 3, DATEDIFF( 'n', " +
                               "	CDATE (IIF( OBRAL.CHORAINI IS NULL, '01-01-1900 ' + '00:00','01-01-1900 ' + OBRAL.CHORAINI)), " +
                               "	CDATE(IIF( OBRAL.CHORAFIN IS NULL, '01-01-1900 ' + '00:00',IIF( OBRAL.CHORAINI > OBRAL.CHORAFIN, " +
                               "	'02-01-1900 ','01-01-1900 ' ) + OBRAL.CHORAFIN)) ), 0 ) ) ) /60, 2 ) AS TOTALHORAS " +
                               "FROM " +
                               "( " +
                               "	( " +
                               "		( " +
                               "		( " +
                               "			OBRAL " +
                               "			LEFT JOIN OBRAT ON OBRAL.NNUMPARTE = OBRAT.NNUMPARTE " +
                               "		) " +
                               "		LEFT JOIN PERSONAL ON OBRAT.CCODEMP = PERSONAL.CCODEMP " +
                               "		) " +
                               "		LEFT JOIN OPERACI ON OBRAL.CCODOPE = OPERACI.CCODOPE " +
                               "	) " +
                               "	LEFT JOIN SECCION ON PERSONAL.CCODSEC = SECCION.CCODSEC " +
                               ") " +
                               "WHERE OBRAT.DFECHA >= CDATE( DATEADD('m', -@1, DATE()) ) " +
                               "GROUP BY SECCION.CCODSEC " +
                               "ORDER BY SECCION.CCODSEC ";
                    break;
                // Units per reference from HTICKETL lines with their HTICKETT header, joined on
                // CSERIE and NNUMTICKET. STOCK is computed as in the invoice version, and units
                // keep their sign. The test ARTICULO.LANTICIPO <> TRUE also removes lines whose
                // CREF has no ARTICULO row, because their null flag fails the comparison.
                case "UltimosArticulosVendidosTickets":
                    consulta = "SELECT " +
                               "	HTICKETL.CREF AS REFERENCIA, " +
                                "	MAX(ARTICULO.CDETALLE) AS DESCRIPCION, " +
                               "	( " +
                               " SELECT SUM( STOCKS.NSTOCK ) FROM STOCKS WHERE STOCKS.CREF = HTICKETL.CREF GROUP BY STOCKS.CREF " +
                               "	) AS STOCK, " +
                               "	SUM(HTICKETL.NCANT) AS UNIDADES " +
                               "FROM " +
                               "( " +
                               "	( " +
                               "		HTICKETL " +
                               "		LEFT JOIN HTICKETT ON HTICKETL.CSERIE = HTICKETT.CSERIE AND HTICKETL.NNUMTICKET = HTICKETT.NNUMTICKET " +
                               "	) " +
                               "LEFT JOIN ARTICULO ON HTICKETL.CREF = ARTICULO.CREF " +
                               ") " +
                               "WHERE RTRIM( HTICKETL.CREF ) <> '' AND " +
                               "      ARTICULO.LANTICIPO <> TRUE AND " +
                               "      HTICKETT.DFECHA >= CDATE( DATEADD('m', -@1, DATE()) ) " +
                               "GROUP BY HTICKETL.CREF" +
                               " ORDER BY HTICKETL.CREF";
                    break;
                // Monthly HTICKETT totals with the AGNO, MES, MESLETRA, TOTAL layout, so
                // GetDataSetConsulta can fill the gaps. NTOTNETO is summed without an NVALEURO
                // factor, and grouping is directly by YEAR and MONTH of DFECHA, with no UNION.
                case "ResumenFacturacionTickets":
                    consulta = "SELECT CSTR( YEAR( HTICKETT.DFECHA ) ) AS AGNO, " +
                               "	   MONTH( HTICKETT.DFECHA ) AS MES, " +
                               "	   SWITCH( MONTH(HTICKETT.DFECHA) = 1, 'Ene', MONTH(HTICKETT.DFECHA) = 2, 'Feb', " +
                               "					MONTH(HTICKETT.DFECHA) =  3, 'Mar', MONTH(HTICKETT.DFECHA) =  4, 'Abr', " +
                               "					MONTH(HTICKETT.DFECHA) = 5, 'May', MONTH(HTICKETT.DFECHA) = 6, 'Jun', " +
                               "					MONTH(HTICKETT.DFECHA) = 7, 'Jul', MONTH(HTICKETT.DFECHA) = 8, 'Ago', " +
                               "					MONTH(HTICKETT.DFECHA) =  9, 'Sep', MONTH(HTICKETT.DFECHA) = 10, 'Oct', MONTH(HTICKETT.DFECHA) = 11," +
                               "                    'Nov', MONTH(HTICKETT.DFECHA) =  12, 'Dic'" +
                               "          ) + RIGHT( CSTR( YEAR( HTICKETT.DFECHA ) ), 2 ) AS MESLETRA, " +
                               "	   ROUND( SUM(HTICKETT.NTOTNETO), CINT( MAX(DIVISAS.nDecRes)) ) AS TOTAL " +
                               "FROM( HTICKETT " +
                               "	  LEFT JOIN DIVISAS ON (DIVISAS.CCODDIV = HTICKETT.CCODDIV AND FALSE ) OR DIVISAS.CCODDIV = 'EUR' ) " +
                               "WHERE HTICKETT.DFECHA >= CDATE( DATEADD('m', -@1, DATE()) ) " +
                               "GROUP BY YEAR( HTICKETT.DFECHA ), MONTH(HTICKETT.DFECHA) " +
                               "ORDER BY CSTR( YEAR( HTICKETT.DFECHA )), MONTH( HTICKETT.DFECHA )" ;
                    break;
                // Ticket totals per agent, joining AGENTES on HTICKETT.CCODEMP and labelled as in
                // ResumenVentasAgente; tickets with no matching agent form one 'Vacío' group.
                case "ResumenVentasAgenteTickets":
                    consulta = "SELECT " +
                               "IIF( AGENTES.CCODAGE = '' OR AGENTES.CCODAGE IS NULL, 'Vacío', AGENTES.CCODAGE + ' ' + " +
                               "	IIF( MAX( AGENTES.CNBRAGE ) IS NULL, '', MAX( AGENTES.CNBRAGE ) ) + ' ' +  IIF( MAX( AGENTES.CAPEAGE ) IS NULL, '', MAX( AGENTES.CAPEAGE ) )" +
                               "        ) AS AGENTE, " +
                               "       ROUND( SUM( HTICKETT.NTOTNETO ), CINT( MAX(DIVISAS.nDecRes)) ) AS TOTAL" +
                               " FROM " +
                               " ( " +
                               "( " +
                               "HTICKETT " +
                               "LEFT JOIN DIVISAS ON (DIVISAS.CCODDIV = HTICKETT.CCODDIV AND FALSE ) OR DIVISAS.CCODDIV = 'EUR' " +
                               ") " +
                               "LEFT JOIN AGENTES ON HTICKETT.CCODEMP = AGENTES.CCODAGE " +
                               ") " +
                               "WHERE HTICKETT.DFECHA >= CDATE( DATEADD('m', -@1, DATE()) ) " +
                               "GROUP BY AGENTES.CCODAGE" +
                               " ORDER BY AGENTES.CCODAGE";
                    break;
                default:
                    // Shows the unknown name and returns an empty string without calling
                    // ReplaceParam; GetData then carries on and runs its command with that empty
                    // text.
                    MessageBox.Show("Consulta no encontrada: " + DataName);
                    return "";
            }

            // Replaces each placeholder key from Params with its integer value throughout the
            // text. A key present in Params but absent from the SQL changes nothing, and a
            // placeholder with no matching key stays as written.
            consulta = this.ReplaceParam(consulta, Params);

            return consulta;
        }

        /// <summary>
        /// For ResumenCompras, ResumenFacturacion and ResumenFacturacionTickets, rebuilds
        /// ds.Tables[0] as an unbroken, ascending run of months. A backward part runs from
        /// MESES_ATRAS months back up to the current month, and a forward part from the next month
        /// up to the last month the query returned. Months with no data get TOTAL 0 and a label
        /// from ObtenerMes. Rows are read and written by positions 0 to 3, so the SELECT must keep
        /// AGNO, MES, MESLETRA, TOTAL in that order. Other names leave ds untouched.
        /// </summary>
        private void GetDataSetConsulta(ref DataSet ds, string DataName, string Params)
        {
            switch (DataName)
            {
                case "ResumenCompras":
                case "ResumenFacturacion":
                case "ResumenFacturacionTickets":
                    // rstData collects the backward months, newest first. Its typed columns
                    // convert the string values assigned to them further down.
                    DataSet rstData = new System.Data.DataSet();
                    DataTable DTable = new DataTable();
                    // Positions 0 to 3 mirror the AGNO, MES, MESLETRA and TOTAL of the query
                    // result, and every copy below goes by position, not by name.
                    DTable.Columns.Add("AGNO", typeof(System.Int16));
                    DTable.Columns.Add("MES", typeof(System.Int16));
                    DTable.Columns.Add("MESLETRA", typeof(System.String));
                    DTable.Columns.Add("TOTAL", typeof(System.Double));

                    rstData.Tables.Add(DTable);

                    // rstData2 collects the forward months, oldest first, from the month after
                    // today to the end of the last value's year; the final copy step trims it.
                    DataSet rstData2 = new System.Data.DataSet();
                    DataTable DTable2 = new DataTable();
                    DTable2.Columns.Add("AGNO", typeof(System.Int16));
                    DTable2.Columns.Add("MES", typeof(System.Int16));
                    DTable2.Columns.Add("MESLETRA", typeof(System.String));
                    DTable2.Columns.Add("TOTAL", typeof(System.Double));

                    rstData2.Tables.Add(DTable2);

                    // ENCONTRADO marks a hit in the current month's search; both search loops test
                    // it in their loop condition and stop at the first match.
                    bool ENCONTRADO=false;
                    // MESES_ATRAS is the second '#'-separated field of the whole Params string,
                    // which is the value of the first '|' item. For '1#6#@|2#3#@' the split gives
                    // '1', '6', '@|2', '3', '@', so 6 is used. A Params with no '#' makes
                    // PARAMS[1] throw before anything has changed, and GetData's catch then
                    // returns the table as Fill left it.
                    string[] PARAMS= Params.Split('#');

                    int MESES_ATRAS = Convert.ToInt16(PARAMS[1]);
                    // ANOS_ATRAS is the number of whole years in MESES_ATRAS, so 14 gives 1; it is
                    // recomputed before the backward loop uses it.
                    int ANOS_ATRAS = MESES_ATRAS / 12;

                    // Max_row is taken while the queried rows are still present; the clear comes
                    // only after both searches are done.
                    int Max_row = ds.Tables[0].Rows.Count;

                    // The matched row's fields are held as strings between the search and the
                    // write, then converted back by the typed columns they are assigned to.
                    string AGNO = "", MES = "", TOTAL = "", MESLETRA = "";
                    // NUM_MES and ANNO start at today's month and year from the local clock of
                    // this process.
                    int NUM_MES = System.DateTime.Today.Month;
                    int ANNO = System.DateTime.Today.Year;
                    int MesUltimoValor, AgnoUltimoValor;

                    // The last row of the ordered query result gives the last month with data.
                    // With zero or one row, the current month is used instead, and the forward
                    // part then adds nothing: every forward row of the current year has a month
                    // above the current one and is filtered out.
                    if (ds.Tables[0].Rows.Count > 1)
                    {
                        // Column 1 is MES and column 0 is AGNO; Convert.ToInt16 accepts the year
                        // text produced by CSTR.
                        MesUltimoValor = Convert.ToInt16(ds.Tables[0].Rows[ds.Tables[0].Rows.Count - 1][1]);
                        AgnoUltimoValor = Convert.ToInt16(ds.Tables[0].Rows[ds.Tables[0].Rows.Count - 1][0]);
                    }
                    else
                    {
                        MesUltimoValor = NUM_MES;
                        AgnoUltimoValor = ANNO;
                    }
                        

                   // The forward walk starts at next month because the backward part already
                   // covers the current month.
                   NUM_MES++;
                    //Mientras el valor del año sea menor o igual al año del último valor
                    while (ANNO <= AgnoUltimoValor)
                    {
                        //Busca si el mes y el año tiene algun valor
                        for (int indice_str = 0; indice_str < Max_row && (ENCONTRADO == false); indice_str++)
                        {
                            // Both sides are compared as strings, so the query's AGNO text '2024'
                            // matches ANNO.ToString(). MES is compared the same way, which means
                            // it must come back as a plain number without leading zeros.
                            if ((NUM_MES.ToString() == ds.Tables[0].Rows[indice_str][1].ToString()) && (ANNO.ToString() == ds.Tables[0].Rows[indice_str][0].ToString()))
                            {
                                ENCONTRADO = true;
                                AGNO = ds.Tables[0].Rows[indice_str][0].ToString();
                                MES = ds.Tables[0].Rows[indice_str][1].ToString();
                                MESLETRA = ds.Tables[0].Rows[indice_str][2].ToString();
                                TOTAL = ds.Tables[0].Rows[indice_str][3].ToString();
                            }
                        }

                        DataRow dRow;
                        // The row comes from rstData2's table so it has that table's typed
                        // columns.
                        dRow = rstData2.Tables[0].NewRow();

                        //Si el mes y el año es nulo pone el mes y el año , y total a 0
                        if (ENCONTRADO == false)
                        {
                            dRow.BeginEdit();
                            dRow[0] = ANNO.ToString();
                            dRow[1] = NUM_MES.ToString();
                            // A month with no data gets a label built like the SQL's MESLETRA;
                            // month 4 of 2025 gives 'Abr' plus '25', that is 'Abr25'.
                            dRow[2] = ObtenerMes(NUM_MES) + ANNO.ToString().Substring(2, 2);
                            dRow[3] = 0;
                            dRow.EndEdit();

                        }
                        else //Si el mes y el año no es nulo pone el mes, año y total
                        {
                            dRow.BeginEdit();
                            dRow[0] = AGNO;
                            dRow[1] = MES;
                            dRow[2] = MESLETRA;
                            dRow[3] = TOTAL;
                            dRow.EndEdit();
                        }

                        // Each row is added and accepted at once, so it is left Unchanged;
                        // BeginInit and EndInit wrap the single Add.
                        dRow.Table.BeginInit();
                        rstData2.Tables[0].Rows.Add(dRow);
                        rstData2.Tables[0].EndInit();
                        rstData2.Tables[0].AcceptChanges();

                        // Advance one month, wrapping 12 back to 1 of the next year. The outer
                        // while ends once ANNO passes AgnoUltimoValor, so when the walk runs at
                        // all it goes through December of that year, and the copy step trims the
                        // tail.
                        NUM_MES++;
                        if (NUM_MES > 12)
                        {
                            NUM_MES = 1;
                            ANNO++;
                        }
                        // Reset because the search loop's condition reads it; if it stayed true,
                        // the search for the next month would be skipped and that month would be
                        // treated as found.
                        ENCONTRADO = false;
                    }


                    // The forward walk moved NUM_MES and ANNO, so both restart from today's month
                    // and year; MESES_ATRAS and ANOS_ATRAS are read again from the same Params
                    // field.
                    NUM_MES = System.DateTime.Today.Month;
                    ANNO = System.DateTime.Today.Year;
                    MESES_ATRAS = Convert.ToInt16(PARAMS[1]);
                    ANOS_ATRAS = MESES_ATRAS / 12;
                    Max_row = ds.Tables[0].Rows.Count;
                    // The first year visited starts at the current month; each earlier year starts
                    // at 12.
                    bool PRIMER_ANO = true;

                    //Recorremos los años necesarios
                    if (MESES_ATRAS % 12 >= NUM_MES)
                        ANOS_ATRAS++;

                    // When the months left over after the whole years reach into an earlier calendar
                    // year, ANOS_ATRAS is raised by one so the outer loop visits that year. For
                    // example, in month 2 with 3 months back, it visits months 2 and 1 of this year,
                    // then 12 and 11 of the year before; with 14 months back it visits the two years
                    // before. In month 11 with 3 months back it stays in one year, giving
                    // months 11, 10, 9 and 8.
                    while (ANOS_ATRAS >= 0)
                    {
                        //Dependiendo del año empezar por 12 o por el actual
                        if (PRIMER_ANO == false)
                            NUM_MES = 12;
                        else
                            NUM_MES = System.DateTime.Today.Month;

                        //Recorre los meses necesarios
                        while (NUM_MES > 0 && MESES_ATRAS >= 0)
                        {
                            //Busca si el mes y el año tiene algun valor
                            for (int indice_str = Max_row; indice_str > 0 && (ENCONTRADO == false); indice_str--)
                            {

                                // The search runs from the last row back to the first. Each year
                                // and month appears at most once in the grouped result, so the
                                // direction only affects how soon the match is found.
                                if ((NUM_MES.ToString() == ds.Tables[0].Rows[indice_str - 1][1].ToString()) && ANNO.ToString() == ds.Tables[0].Rows[indice_str - 1][0].ToString())
                                {
                                    ENCONTRADO = true;
                                    AGNO = ds.Tables[0].Rows[indice_str - 1][0].ToString();
                                    MES = ds.Tables[0].Rows[indice_str - 1][1].ToString();
                                    MESLETRA = ds.Tables[0].Rows[indice_str - 1][2].ToString();
                                    TOTAL = ds.Tables[0].Rows[indice_str - 1][3].ToString();
                                }
                            }

                            //Si el mes y el año es nulo pone el mes y el año , y total a 0
                            if (ENCONTRADO == false)
                            {
                                // A month with no data gets TOTAL 0 and a label from ObtenerMes,
                                // so the result has no holes between the first and last month.
                                DataRow dRow;
                                dRow = rstData.Tables[0].NewRow();

                                dRow.BeginEdit();
                                dRow[0] = ANNO.ToString();
                                dRow[1] = NUM_MES.ToString();
                                dRow[2] = ObtenerMes(NUM_MES) + ANNO.ToString().Substring(2, 2);
                                dRow[3] = 0;
                                dRow.EndEdit();

                                dRow.Table.BeginInit();
                                rstData.Tables[0].Rows.Add(dRow);
                                rstData.Tables[0].EndInit();
                                rstData.Tables[0].AcceptChanges();
                            }
                            else //Si el mes y el año no es nulo pone el mes, año y total 
                            {                                
                                // A found month is copied just as the query returned it, including
                                // its MESLETRA.
                                DataRow dRow;

                                dRow = rstData.Tables[0].NewRow();

                                dRow.BeginEdit();
                                dRow[0] = AGNO;
                                dRow[1] = MES;
                                dRow[2] = MESLETRA;
                                dRow[3] = TOTAL;
                                dRow.EndEdit();

                                dRow.Table.BeginInit();
                                rstData.Tables[0].Rows.Add(dRow);
                                rstData.Tables[0].EndInit();
                                rstData.Tables[0].AcceptChanges();
                            }

                            // Each emitted month takes one from MESES_ATRAS. The inner loop stops
                            // at January or when MESES_ATRAS drops below zero, so MESES_ATRAS + 1
                            // months are produced in total; a value of 3 gives 4 rows.
                            NUM_MES--;
                            ENCONTRADO = false;
                            MESES_ATRAS--;
                        }
                        // Moving back one year; the passes after the first start at December.
                        PRIMER_ANO = false;
                        ANNO--;
                        ANOS_ATRAS--;
                    }

                    // Clear removes the queried rows but keeps the table and its columns, so the
                    // rows written below go into the same table GetData returns. All data still
                    // needed was already copied into rstData and rstData2.
                    ds.Clear();

                    //Pasamos el primer recordset al que vamos a devolver en orden inverso
                    
                    for (int indice = rstData.Tables[0].Rows.Count - 1; indice >= 0; indice--)
                    {
                        // rstData was filled newest first, so walking it from the end writes the
                        // backward months oldest first, ending with the current month.
                        DataRow dRow;
                        dRow = ds.Tables[0].NewRow();

                        dRow.BeginEdit();
                        dRow[0] = rstData.Tables[0].Rows[indice][0];
                        dRow[1] = rstData.Tables[0].Rows[indice][1];
                        dRow[2] = rstData.Tables[0].Rows[indice][2];
                        dRow[3] = rstData.Tables[0].Rows[indice][3];
                        dRow.EndEdit();

                        dRow.Table.BeginInit();
                        ds.Tables[0].Rows.Add(dRow);
                        ds.Tables[0].EndInit();
                        ds.Tables[0].AcceptChanges();

                    }


                   
                    //Pasamos el segundo recordset al que vamos a devolver hasta llegar al último valor
                    for (int indice = 0;  indice <= rstData2.Tables[0].Rows.Count - 1; indice++)
                    {
                        // A forward row is kept if it falls in a year before the last value's
                        // year, or in that year at a month no later than the last value's month.
                        // Example: today in month 10 of 2024 and a last row for month 2 of 2025
                        // give forward rows for months 11 and 12 of 2024 and months 1 and 2 of
                        // 2025; months 3 to 12 of 2025 are dropped.
                        if ((Convert.ToInt16(rstData2.Tables[0].Rows[indice][0]) != AgnoUltimoValor) || (Convert.ToInt16(rstData2.Tables[0].Rows[indice][1]) <= MesUltimoValor))
                        {
                            DataRow dRow;
                            dRow = ds.Tables[0].NewRow();

                            dRow.BeginEdit();
                            dRow[0] = rstData2.Tables[0].Rows[indice][0];
                            dRow[1] = rstData2.Tables[0].Rows[indice][1];
                            dRow[2] = rstData2.Tables[0].Rows[indice][2];
                            dRow[3] = rstData2.Tables[0].Rows[indice][3];
                            dRow.EndEdit();

                            dRow.Table.BeginInit();
                            ds.Tables[0].Rows.Add(dRow);
                            ds.Tables[0].EndInit();
                            ds.Tables[0].AcceptChanges();
                        }
                    }
     
                    break;
            }
        }
        private Hashtable GetListaParametros(string Params)
        {
            string[] Lista = Params.Split('|');
            Hashtable listadoParams = new Hashtable();
            string[] paramaux;

            foreach (string l in Lista)
            {
                paramaux = l.Split('#');
                if (paramaux.Length>1)
                    listadoParams.Add(paramaux[2] + paramaux[0], paramaux[1]);
            }

            return listadoParams;
        }

        private string ReplaceParam(string comandText, string Params)
        {
            System.Collections.IDictionaryEnumerator myEnumerator;
            Hashtable listadoParams = GetListaParametros(Params);

            myEnumerator = listadoParams.GetEnumerator();
            while (myEnumerator.MoveNext())
            {
                int valor;
                if (int.TryParse(myEnumerator.Value.ToString(), out valor))
                    comandText = comandText.Replace(myEnumerator.Key.ToString(), valor.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }

            return comandText;
        }

        /// <summary>
        /// Returns the three-letter label for a month number from 1 to 12, the same labels the SQL
        /// SWITCH produces, so rows added for gap months read like rows from the query. Any other
        /// number gives an empty string.
        /// </summary>
        private string ObtenerMes(int mes)
        {
            string strMes;

            switch (mes)
            {
                case 1:
                    strMes = "Ene";
                    break;
                case 2:
                    strMes = "Feb";
                    break;
                case 3:
                    strMes = "Mar";
                    break;
                case 4:
                    strMes = "Abr";
                    break;
                case 5:
                    strMes = "May";
                    break;
                case 6:
                    strMes = "Jun";
                    break;
                case 7:
                    strMes = "Jul";
                    break;
                case 8:
                    strMes = "Ago";
                    break;
                case 9:
                    strMes = "Sep";
                    break;
                case 10:
                    strMes = "Oct";
                    break;
                case 11:
                    strMes = "Nov";
                    break;
                case 12:
                    strMes = "Dic";
                    break;
                default:
                    strMes = "";
                    break;
            }

            return strMes;
        }
    }
}
