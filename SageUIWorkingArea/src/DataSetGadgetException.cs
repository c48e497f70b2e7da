/*
 * Defines the exception for gadget data errors, with an optional inner exception.
 */
namespace Sage.UI.WorkingArea
{
	using System;

	#region DataSetGadgetException
	class DataSetGadgetException : System.Exception
	{
		public DataSetGadgetException(string message) : base(message)
		{
		}
		public DataSetGadgetException(string message, System.Exception innerException) : base(message, innerException)
		{
		}
	}
	#endregion
}
