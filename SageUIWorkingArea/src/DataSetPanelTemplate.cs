/*
 * Builds DataSet panels from XML configuration. CreatePanel copies the template's size settings
 * onto a new DataSetPanel and clones the configuration. It then picks the DataSet command matching
 * the company's client data provider, or the first one, and rewrites its Expression by replacing
 * each @Name placeholder with text built from the caller's parameter XML. Each parameter is also
 * recorded on the panel as a DataSetParameter. ReloadPanel hands an existing panel a fresh clone
 * and calls the panel's ReplaceParams when it holds parameters. AdditionalConfiguration must be
 * set before either call, since both clone it.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.Data;


namespace Sage.UI.WorkingArea
{
    class DataSetPanelTemplate : IWorkingAreaPanelTemplate
    {
        /// <summary>
        /// The template's master configuration; CreatePanel and ReloadPanel only read and clone it,
        /// and the clone is what each panel receives.
        /// </summary>
        private XmlNode _AdditionalConfiguration;

        private String _Name;
        private int _PreferredHeight;
        private int _PreferredWidth;
        private bool _HeightCanGrow;
        private bool _WidthCanGrow;
                

        public DataSetPanelTemplate()
        {
            Initialize();
        }
        /// <summary>
        /// Defaults are a 2 by 2 preferred size that cannot grow. The name becomes each panel's Id
        /// and, with "Panel" appended, its default name (DataSetPanelTemplatePanel).
        /// </summary>
        private void Initialize()
        {
            _Name = "DataSetPanelTemplate";
            _PreferredHeight = _PreferredWidth = 2;
            _HeightCanGrow = _WidthCanGrow = false;
        }

        #region IWorkingAreaPanelTemplate Members

        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }

        public int PreferredHeight
        {
            get
            {
                return _PreferredHeight;
            }
            set
            {
                _PreferredHeight = value;
            }
        }

        public int PreferredWidth
        {
            get
            {
                return _PreferredWidth;
            }
            set
            {
                _PreferredWidth = value;
            }
        }

        public bool HeightCanGrow
        {
            get
            {
                return _HeightCanGrow;
            }
            set
            {
                _HeightCanGrow = value;
            }
        }

        public bool WidthCanGrow
        {
            get
            {
                return _WidthCanGrow;
            }
            set
            {
                _WidthCanGrow = value;
            }
        }

        public XmlNode AdditionalConfiguration
        {
            get
            {
                return _AdditionalConfiguration;
            }
            set
            {
                _AdditionalConfiguration = value;
            }
        }        

        public IWorkingAreaPanel CreatePanel(IWorkingAreaGadget gadget, string parameters)
        {
            return CreatePanel(gadget, _Name + "Panel", parameters);                     
        }

        /// <summary>
        /// The gadget must be a DataSetGadget, because it is cast. An empty parameters string
        /// leaves paramXML null, so no placeholder is substituted and the command's Expression
        /// reaches the clone unchanged.
        /// </summary>
        public IWorkingAreaPanel CreatePanel(IWorkingAreaGadget gadget, string name, string parameters)
        {
            IWorkingAreaPanel panel = new DataSetPanel((DataSetGadget)gadget);
            panel.Name = name;
            panel.Id = _Name;
            panel.PreferredHeight = _PreferredHeight;
            panel.PreferredWidth = _PreferredWidth;
            panel.HeightCanGrow = _HeightCanGrow;
            panel.WidthCanGrow = _WidthCanGrow;
            
            XmlDocument paramXML = null;
            if (parameters != "")
            {
                paramXML = new XmlDocument();
                paramXML.LoadXml(parameters);
            }

            // General is dropped only from the panel's copy, and the clone is expected to have a
            // General child to remove.
            XmlNode finalConfiguration = AdditionalConfiguration.Clone();
            finalConfiguration.RemoveChild(finalConfiguration.SelectSingleNode("General"));

            // The DataSet whose Id equals the client data provider's text is preferred, with the
            // first DataSet's Command as fallback. The same lookup runs on the clone, which
            // receives the result, and on the original, which supplies the unmodified Expression.
            XmlNode finalConfigurationCmd = finalConfiguration.SelectSingleNode("DataSet[@Id='" + gadget.Shell.Context.CompanyInfo.ClientDataProvider.ToString() + "']/Command");
            if (finalConfigurationCmd == null)
                finalConfigurationCmd = finalConfiguration.SelectSingleNode("DataSet/Command");   
            XmlNode additionalConfigurationCmd = AdditionalConfiguration.SelectSingleNode("DataSet[@Id='" + gadget.Shell.Context.CompanyInfo.ClientDataProvider.ToString() + "']/Command");
            if (additionalConfigurationCmd == null)
                additionalConfigurationCmd = AdditionalConfiguration.SelectSingleNode("DataSet/Command");   
            // Expr starts as the raw template and gathers one substitution per parameter, in list
            // order.
            String Expr = additionalConfigurationCmd.Attributes["Expression"].Value;

            XmlNodeList parameterList;
            int lastOfs, firstOfs;
            String[] values;
            String paramVal;
            String paramNameOld, paramMask, paramMask2;
            XmlNode node;
            String paramMask1, paramM3, paramM4;
            int i;
            String pvl;
            System.Collections.Generic.List<string> commandValues = ((DataSetPanel)panel).CommandValues;

            // Substitution needs both a Parameters list in the command and caller parameters. The
            // panel's Expression gets the raw template only on this path.
            if ( (( additionalConfigurationCmd.SelectSingleNode("Parameters")) != null) && (paramXML != null) )
            {
                ((DataSetPanel)panel).Expression = Expr;
                parameterList = additionalConfigurationCmd.SelectNodes("Parameters/Parameter");
                DataSetParameter param;
                foreach (XmlNode paramNode in parameterList)
                {
                    paramNameOld = paramNode.Attributes["Name"].Value;
                    paramVal = "";
                    // Caller values are matched by Name anywhere in the parameter XML, and the
                    // first match wins. A parameter the caller did not send gets an empty value.
                    node = paramXML.SelectSingleNode("//Parameter[@Name='" + paramNameOld + "']");
                    if (node != null)
                        paramVal = node.Attributes["Value"].Value;
                    paramMask = paramNode.Attributes["Expression"].Value;
                    paramMask2 = paramMask;

                    param = new DataSetParameter();
                    param.Name = paramNameOld;
                    param.Value = paramVal;
                    param.Expression = paramMask;
                    // Name, Expression, Size, Title and ValueType attributes must be present, and
                    // Size must parse as an integer or int.Parse throws.
                    param.Size = int.Parse(paramNode.Attributes["Size"].Value.ToString());
                    param.Title = paramNode.Attributes["Title"].Value;
                    param.Type = paramNode.Attributes["ValueType"].Value;

                    // The placeholder searched for is the name with @ in front, so Year becomes
                    // @Year. An optional parameter (Required="false" in any case) with no value is
                    // replaced by an empty string, which removes its whole clause from the
                    // expression.
                    paramNameOld = "@" + paramNameOld;
                    //parametro nao obrigatorio
                    if ((paramNode.Attributes["Required"] != null) && (paramNode.Attributes["Required"].Value.ToLower() == "false") && (paramVal == "") )
                        paramMask2 = "";
                    else
                    {
                        // ValueMultiplicity is compared lowercased and must be present. Any value
                        // other than multiple or range is treated as a single value.
                        switch (paramNode.Attributes["ValueMultiplicity"].Value.ToLower())
                        {
                            //parametro multivalor
                            case "multiple":
                                param.Multiplicity = DataSetParameter.ParameterMultiplicity.multiple;
                                // Example: mask "F = @[ OR F = @]" with value "{a},{b}" gives
                                // prefix "F = @", repeat " OR F = @" and an empty suffix, so the
                                // result is "F = A OR F = B", where A and B are what CommandValue
                                // returns for a and b. Without a [...] pair the repeat is empty
                                // and only the first value appears.
                                values = paramVal.Split(new char[] { ',' });
                                paramM3 = "";
                                paramM4 = paramMask;
                                paramMask1 = "";                                
                                // The repeat part lies between the first "[" and the first "]"
                                // after it.
                                if ((lastOfs = paramMask.IndexOf("[")) >= 0)
                                    if ((firstOfs = paramMask.IndexOf("]", lastOfs)) >= 0)
                                    {
                                        paramM3 = paramMask.Substring(lastOfs + 1, firstOfs - lastOfs - 1);
                                        paramM4 = paramMask.Substring(0, lastOfs);
                                        paramMask1 = paramMask.Substring(firstOfs + 1);
                                    }
                                paramMask2 = "";
                                for (i = 0; i < values.Length; i++)
                                {
                                    pvl = values[i];
                                    // Braces around each value are removed before the value is
                                    // passed to CommandValue.
                                    pvl = pvl.Replace("{", "");
                                    pvl = pvl.Replace("}", "");
                                    if (i == 0)
                                        paramMask2 += paramM4.Replace("@", DataSetPanel.CommandValue(commandValues, pvl));
                                    else
                                        paramMask2 += paramM3.Replace("@", DataSetPanel.CommandValue(commandValues, pvl));
                                }
                                paramMask2 += paramMask1;
                                break;
                            // parametro range
                            case "range":
                                param.Multiplicity = DataSetParameter.ParameterMultiplicity.range;
                                // Only the first and last comma-separated values are used, and
                                // they fill the first and second @ in the mask. Mask "D BETWEEN @
                                // AND @" with "{1},{5},{9}" uses 1 and 9, and a single value fills
                                // both. A mask with fewer than two @ yields an empty replacement.
                                values = paramVal.Split(new char[] { ',' });
                                paramM3 = "";
                                if ((lastOfs = paramMask.IndexOf("@")) >= 0)
                                    if ((firstOfs = paramMask.IndexOf("@", lastOfs + 1)) >= 0)
                                    {
                                        pvl = values[0];
                                        pvl = pvl.Replace("{", "");
                                        pvl = pvl.Replace("}", "");
                                        paramM3 = paramMask.Substring(0, lastOfs) + DataSetPanel.CommandValue(commandValues, pvl);
                                        paramM3 += paramMask.Substring(lastOfs + 1, firstOfs - lastOfs - 1);
                                        pvl = values[values.Length - 1];
                                        pvl = pvl.Replace("{", "");
                                        pvl = pvl.Replace("}", "");
                                        paramM3 += DataSetPanel.CommandValue(commandValues, pvl) + paramMask.Substring(firstOfs + 1);
                                    }
                                paramMask2 = paramM3;
                                break;
                            // parametro individual
                            default:
                                param.Multiplicity = DataSetParameter.ParameterMultiplicity.unique;
                                // Every @ in the mask gets the whole value, with its braces kept.
                                paramMask2 = paramMask2.Replace("@", DataSetPanel.CommandValue(commandValues, paramVal));
                                break;
                        }
                    }
                    ((DataSetPanel)panel).Parameters.Add(param);                    
                    // (?!\w) stops @Id from matching inside @IdType. The lambda inserts paramMask2
                    // literally, so a $ in it is not read as a substitution pattern.
                    Expr = System.Text.RegularExpressions.Regex.Replace(Expr, System.Text.RegularExpressions.Regex.Escape(paramNameOld) + @"(?!\w)", match => paramMask2);
                }
            }                   
            finalConfigurationCmd.Attributes["Expression"].Value = Expr;                        
            ((DataSetPanel)panel).AdditionalConfiguration = finalConfiguration;
                                
            return panel;
        }

        /// <summary>
        /// The panel must be a DataSetPanel. It gets a fresh deep clone with General kept and
        /// Expression as written in the template, and ReplaceParams runs only when the panel holds
        /// at least one parameter.
        /// </summary>
        public void ReloadPanel(IWorkingAreaPanel panel)
        {
            DataSetPanel dataSetPanel = (DataSetPanel)panel;

            XmlNode finalConfiguration = AdditionalConfiguration.Clone();
            dataSetPanel.AdditionalConfiguration = finalConfiguration;

            dataSetPanel.AdditionalConfiguration = finalConfiguration;
            if (dataSetPanel.Parameters.Count > 0)
                dataSetPanel.ReplaceParams();
        }

        #endregion

        public void Dispose()
        {            
        }
    }
}
