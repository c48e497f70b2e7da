/*
 * DataSetParameter is a plain holder for one data-set parameter: name, title, value, expression,
 * type, size and how many values it takes. No checks tie these fields together.
 */
using System;

namespace Sage.UI.WorkingArea
{
    internal class DataSetParameter
    {
        private string _Name;
        private string _Title;
        private string _Value;
        private string _Expression;
        /// <summary>
        /// Multiplicity starts as unique, the strings start as null and Size starts at 0.
        /// </summary>
        private ParameterMultiplicity _Multiplicity = ParameterMultiplicity.unique;
        private string _Type;
        private int _Size;
        #region Constructors
        public DataSetParameter()
        {
        }
        #endregion

        #region Properties
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }

        public string Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        /// <summary>
        /// The expression is only stored as text; nothing here evaluates it.
        /// </summary>
        public string Expression
        {
            get { return _Expression; }
            set { _Expression = value; }
        }

        public ParameterMultiplicity Multiplicity
        {
            get { return _Multiplicity; }
            set { _Multiplicity = value; }
        }

        public string Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        public int Size
        {
            get { return _Size; }
            set { _Size = value; }
        }
        #endregion

        #region Inner classes and datatypes
        /// <summary>
        /// These three members are the only choices, and new parameters take unique.
        /// </summary>
        public enum ParameterMultiplicity
        {
            unique,
            multiple,
            range
        }
        #endregion
    }
}
