/*
 * Hosts a data-set panel. It places a DataSetPanelContainer inside the panel frame, passes gauge
 * settings and sizing on to it, and forwards the container's loading-completed and execute
 * notifications to its own DataSetGadget. The frame's filter command opens a dialog built from the
 * parameter list. When the user confirms changed values, the parameters are substituted into the
 * stored base expression as markers of their values (CommandValues). The result is written into
 * the Expression attribute of the configuration's Command node, and then the gadget's cache is
 * refreshed. AdditionalConfiguration, Parameters and Expression must therefore be set before
 * filtering.
 */
using System;
using System.Web;
using System.Xml;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;

namespace Sage.UI.WorkingArea
{
    internal class DataSetPanel : GenericPanel
    {
        #region public

        /// <summary>
        /// Panel configuration XML; RefreshData finds the DataSet Command node in it and overwrites
        /// that node's Expression attribute.
        /// </summary>
        public System.Xml.XmlNode AdditionalConfiguration;

        /// <summary>
        /// The parameter values of the command, in the order of the markers {0}, {1}, ... that the
        /// substitution writes into its Expression; the adapter binds them as query parameters.
        /// </summary>
        internal List<string> CommandValues = new List<string>();

        #endregion

        #region internal

        /// <summary>
        /// Keeps a value in the list and returns the marker that stands for it in the command.
        /// </summary>
        internal static string CommandValue(List<string> values, string value)
        {
            values.Add(value);
            return "{" + (values.Count - 1) + "}";
        }

        #endregion

        #region private
        
        private DataSetGadget _Gadget;
        private DataSetPanelContainer _Container;
        private string _Expression;
        private List<DataSetParameter> _Parameters = new List<DataSetParameter>();

        #endregion

        #region constructors

        /// <summary>
        /// Initialize creates a fresh DataSetGadget, and this overload then copies the given
        /// gadget's Shell and Name into it instead of keeping the passed instance.
        /// </summary>
        public DataSetPanel(DataSetGadget gadget)
        {
            Initialize();
            _Gadget.Shell = gadget.Shell;
            _Gadget.Name = gadget.Name;
        }

        public DataSetPanel()
        {
            Initialize();
        }

        #endregion

        #region private methods

        private void Initialize()
        {
            _Name = "DataSetPanel";
            _PreferredHeight = _PreferredWidth = 2;
            _HeightCanGrow = _WidthCanGrow = false;
            Height = _PreferredHeight;
            Width = _PreferredWidth;
            
            _Gadget = new DataSetGadget();

            _Container = new DataSetPanelContainer();
            // The container fills the frame's client area, and the frame's maximize and filter
            // commands are routed to the handlers below.
            _PanelFrame.Client.Controls.Add(_Container);
            _Container.LoadingCompleted += new DataSetPanelContainer.OnLoadingCompleted(Container_LoadingCompleted);
            _Container.Execute += new DataSetPanelContainer.OnExecute(Container_Execute);
            _PanelFrame.MaximizePanel += new PanelFrame.OnMaximizePanel(PanelFrame_MaximizePanel);
            _PanelFrame.FilterPanel += new PanelFrame.OnFilter(PanelFrame_FilterPanel);
        }

        public void LoadDataSetDocument(string documentUri)
        {
            _Container.LoadDocument(documentUri);
        }

        private void PanelFrame_MaximizePanel()
        {
            this.MaximizePanel();
            // After maximizing, the gauge is resized only when the gadget reports a gauge.
            if (_Gadget.Gauge) {
                _Container.ResizeGauge();
            }
        }

        /// <summary>
        /// Builds the filter dialog at runtime: one label and one text box per parameter, in list
        /// order. Each text box is named after its parameter so the values can be matched back
        /// after OK.
        /// </summary>
        private void PanelFrame_FilterPanel()
        {
            DataSetFilter DsFilter = new DataSetFilter();
            Label newLabel;
            TextBox newTextBox;
            
            // Layout starts at a height of 98 and adds PreferredHeight+10 per parameter. Text
            // boxes start at LabelWidth, the widest measured label plus 15 on each side. For
            // example, a 70-pixel label gives LabelWidth 100 and a dialog 30+100+200 = 330 wide.
            int PanelFilterHeight = 98;
            int TextboxWidth = 200;
            int LabelWidth = 0;
            int LabelLeft = 15;
            int TextboxTop = 15;

            DsFilter.SuspendLayout();

            DsFilter.Text = "Filtrar " + _PanelFrame.Name;

            // Obtención máximo ancho labels
            foreach (DataSetParameter Parameter in _Parameters) {
                newLabel = new Label();
                newLabel.AutoSize = true;
                newLabel.Text = Parameter.Title;

                if (newLabel.PreferredWidth > LabelWidth)
                    LabelWidth = newLabel.PreferredWidth;
            }
            LabelWidth += LabelLeft * 2;

            // Creación de todos los labels y textboxes
            foreach (DataSetParameter Parameter in _Parameters) {
                newLabel = new Label();
                newLabel.AutoSize = true;
                newLabel.Text = Parameter.Title;
                newLabel.Left = LabelLeft;
                // Shifted 3 pixels down so the label text lines up with its text box.
                newLabel.Top = TextboxTop + 3;

                newTextBox = new TextBox();
                newTextBox.Name = Parameter.Name;
                newTextBox.Left = LabelWidth;
                newTextBox.Top = TextboxTop;
                newTextBox.Width = TextboxWidth;
                newTextBox.Text = Parameter.Value;
                newTextBox.Validating += new CancelEventHandler(textBox_Validating);

                // sólo lo aplicamos en parametros unicos
                if (Parameter.Multiplicity == DataSetParameter.ParameterMultiplicity.unique)
                {
                    newTextBox.MaxLength = Parameter.Size;
                    newTextBox.Tag = Parameter.Type;
                }

                TextboxTop += newTextBox.PreferredHeight + 10;

                PanelFilterHeight += newTextBox.PreferredHeight + 10;

                DsFilter.Controls.Add(newTextBox);
                DsFilter.Controls.Add(newLabel);
            }

            DsFilter.Size = new Size(LabelLeft * 2 + LabelWidth + TextboxWidth, PanelFilterHeight);
            DsFilter.ResumeLayout();

            // Values are read back only on OK; any other result discards the edits.
            if (DsFilter.ShowDialog() == DialogResult.OK)
            {
                bool bExecute = false;

                // Tomamos los valores de los textbox
                foreach (Control control in DsFilter.Controls) {
                    if (control is TextBox) {
                        foreach (DataSetParameter Parameter in _Parameters) {
                            if (Parameter.Name == control.Name)
                                if (Parameter.Value != control.Text) {
                                    Parameter.Value = control.Text;
                                    bExecute = true;
                                }
                        }
                    }
                }

                //Actualizamos los expresiones, si hay algún valor nuevo
                if (bExecute)
                    RefreshData();
            }
            DsFilter.Dispose();
        }

        /// <summary>
        /// The Tag holds the parameter type, compared case-insensitively; a null Tag becomes an
        /// empty string and skips every check. An empty integer field is set to "0" instead of
        /// rejected. Setting e.Cancel keeps focus in the field until the value parses.
        /// </summary>
        private void textBox_Validating(object sender, CancelEventArgs e)
        {
            string tipo = Convert.ToString(((TextBox)sender).Tag).ToLower();
            string valor = ((TextBox)sender).Text;
            if (tipo == "system.integer" || tipo == "integer") {
                if (valor.Length == 0)
                    ((TextBox)sender).Text = "0";
                else if (!isNumeric(valor)) {
                    string errorMessage = WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.NumericValueRequired);
                    string errorCaption = WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.Warning);
                    MessageBox.Show(errorMessage, errorCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    e.Cancel = true;
                }
            }
            if (tipo == "system.datetime" || tipo == "datetime") {
                if (!isDate(valor)) {
                    string errorMessage = WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.DateValueRequired);
                    string errorCaption = WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.Warning);
                    MessageBox.Show(errorMessage, errorCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// True only when int.Parse accepts the text, so decimals and values outside the Int32
        /// range are rejected.
        /// </summary>
        private bool isNumeric(string number)
        {
            bool isValid = false;
            try {
                int i = int.Parse(number);
                isValid = true;
            }
            catch { }
            return isValid;
        }

        /// <summary>
        /// DateTime.Parse uses the current culture, so the accepted date formats follow the
        /// machine's regional settings.
        /// </summary>
        private bool isDate(string date)
        {
            bool isValid = false;
            try {
                DateTime dt = DateTime.Parse(date);
                isValid = true;
            }
            catch { }
            return isValid;
        }

        private void RefreshData()
        {
            ReplaceParams();
            _Gadget.Cache.DoRefresh();
        }

        /// <summary>
        /// Writes the panel's current parameter values into the command of its configuration.
        /// </summary>
        internal void ReplaceParams()
        {
            // Prefers the DataSet whose Id matches the company's client data provider and
            // otherwise falls back to the first DataSet/Command, so one configuration can carry
            // provider-specific commands.
            System.Xml.XmlNode DataSetNode = AdditionalConfiguration.SelectSingleNode("DataSet[@Id='" + _Gadget.Shell.Context.CompanyInfo.ClientDataProvider + "']/Command");
            if (DataSetNode == null)
                DataSetNode = AdditionalConfiguration.SelectSingleNode("DataSet/Command");

            // The substituted expression replaces the attribute value in the configuration.
            DataSetNode.Attributes["Expression"].Value = ReplaceNewParams(DataSetNode.Attributes["Expression"].Value);
        }

        private string ReplaceNewParams(string Expression)
        {
            string toret = _Expression;
            List<string> values = new List<string>();

            foreach (DataSetParameter param in _Parameters) {
                string name = param.Name;
                string xpath = param.Expression;

                name = "@" + name;

                switch (param.Multiplicity) {
                    // Take the fragment "C = '@'[ or C = '@']" with the value "A,B". The prefix
                    // takes A and the bracketed part repeats for B, giving "C = '{0}' or C = '{1}'"
                    // with A and B as CommandValues 0 and 1. Without a [...] pair only the first
                    // value is used, through the prefix.
                    case DataSetParameter.ParameterMultiplicity.multiple:
                        string[] optionValues = param.Value.Split(',');

                        string repeatedXpath = "";    // se repetirá para cada valor del parámetro
                        string prefixXpath = xpath;   // lo pondrá al principio para que sea correcto
                        string postfixXpath = "";     // lo pondrá al final para que sea correcto

                        // procesamos el xpath del parámetro y lo dividimos en prefijo + repetido + postfijo
                        int open, close;
                        if ((open = xpath.IndexOf("[")) >= 0)
                            if ((close = xpath.IndexOf("]", open)) >= 0) {
                                // formato correcto
                                repeatedXpath = xpath.Substring(open + 1, close - open - 1);
                                prefixXpath = xpath.Substring(0, open);
                                postfixXpath = xpath.Substring(close + 1);
                            }

                        // sustituimos los valores en las partes correspondientes
                        xpath = "";
                        for (int i = 0; i < optionValues.Length; i++) {
                            string value = optionValues[i];

                            value = value.Replace("{", "");
                            value = value.Replace("}", "");

                            if (i == 0) 
                                xpath += prefixXpath.Replace("@", CommandValue(values, value));
                            else 
                                xpath += repeatedXpath.Replace("@", CommandValue(values, value));
                        }
                        xpath += postfixXpath;
                        break;

                    // Needs two @ marks: "X >= @ and X <= @" with "{10},{20}" gives "X >= {0} and
                    // X <= {1}" with 10 and 20 as CommandValues; a single value stands for both
                    // ends. With fewer than two @ marks the fragment becomes empty.
                    case DataSetParameter.ParameterMultiplicity.range:
                        string[] rangeValues = param.Value.Split(',');

                        string tmp = "";
                        if ((open = xpath.IndexOf("@")) >= 0)
                            if ((close = xpath.IndexOf("@", open + 1)) >= 0) {
                                string value = rangeValues[0];

                                value = value.Replace("{", "");
                                value = value.Replace("}", "");
                                
                                tmp = xpath.Substring(0,open) + CommandValue(values, value);
                                tmp += xpath.Substring(open + 1, close - open - 1);
                                value = rangeValues[rangeValues.Length - 1];
                                value = value.Replace("{", "");
                                value = value.Replace("}", "");
                                tmp = tmp + CommandValue(values, value) + xpath.Substring(close + 1);
                            }
                        xpath = tmp;
                        break;

                    // Unique parameters: every @ in the fragment gets the marker of the raw value,
                    // braces included.
                    default:
                        xpath = xpath.Replace("@", CommandValue(values, param.Value));
                        break;
                }

                toret = System.Text.RegularExpressions.Regex.Replace(toret, System.Text.RegularExpressions.Regex.Escape(name) + @"(?!\w)", match => xpath);
            }

            CommandValues = values;
            return toret;
        }

        /// <summary>
        /// Container notifications are forwarded to the gadget unchanged.
        /// </summary>
        private void Container_LoadingCompleted()
        {
            _Gadget.LoadingCompleted();
        }

        private void Container_Execute(string linkCaption, string commandData)
        {
            _Gadget.Execute(linkCaption, commandData);
        }

        #endregion

        /// <summary>
        /// Empty: enabling or disabling links has no effect on this panel.
        /// </summary>
        public void EnableLink(string commandId, bool enable)
        {
        }

        public void EnableAllLinks(bool enable)
        {
        }

        public long BrowserWidth() 
        { 
            return _Container.BrowserWidth(); 
        }

        public void InitializeGauge(string gType, string gStyle)
        {
            _Container.InitializeGauge(gType, gStyle);
        }

        public void Cache(Cache _Cache)
        {
            _Container.Cache = _Cache;
        }

        public float ValueGauge
        {
            get 
            {
                return _Container.ValueGauge; 
            }
            set
            {
                _Container.ValueGauge = value;
            }
        }

        public float MinValueGauge
        {
            get
            {
                return _Container.MinValueGauge;
            }
            set
            {
                _Container.MinValueGauge = value;
            }
        }

        public float MaxValueGauge
        {
            get
            {
                return _Container.MaxValueGauge;
            }
            set
            {
                _Container.MaxValueGauge = value;
            }
        }

        public bool ResizeGaugeStatus
        {
            set
            {
                _Container.ResizeGaugeStatus = value;
            }
        }

        public string LabelGauge
        {
            get
            {
                return _Container.LabelGauge;
            }
            set
            {
                _Container.LabelGauge = value;
            }
        }

        public void LoadGauge(string gfile)
        {
            _Container.LoadGauge(gfile);
        }

        public int ShapeTypeGauge
        {
            get
            {
                return _Container.ShapeTypeGauge;
            }
        }

        #region Properties  
        
        public override UserControl Container
        {
            get
            {
                return _Container;
            }
        }

        public override IWorkingAreaGadget Gadget
        {
            get
            {
                return _Gadget;
            }
        }

        public override void Run()
        {
            this.Gadget.Run(this);
        }

        #endregion

        /// <summary>
        /// The gadget and the container are disposed before the base panel.
        /// </summary>
        public override void Dispose() 
        { 
            _Gadget.Dispose();
            _Container.Dispose();

            base.Dispose();
        }

        /// <summary>
        /// After the base resize, the container is stretched to the frame's client size and the
        /// gauge is resized to match.
        /// </summary>
        public override void Resize(System.Drawing.Size gadgetSize)
        {
            base.Resize(gadgetSize);

            _Container.Width = _PanelFrame.Client.Size.Width;
            _Container.Height = _PanelFrame.Client.Size.Height;

            _Container.ResizeGauge();
        }

        public List<DataSetParameter> Parameters
        {
            get
            {
                return _Parameters;
            }
            set
            {
                _Parameters = value;
            }
        }
        
        public string Expression
        {
            get
            {
                return _Expression;
            }
            set
            {
                // A non-empty expression marks the gadget as filterable; an empty one leaves the
                // flag as it was.
                if (value.Length > 0) _Gadget.SupportsFilter = true;
                _Expression = value;
            }
        }
    }
}
