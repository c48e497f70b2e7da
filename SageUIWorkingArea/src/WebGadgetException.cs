/*
 * Defines an exception for gadget errors that carries a message and, through the second
 * constructor, the exception that caused it.
 */
using System;
using System.Web;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace Sage.UI.WorkingArea
{
    internal class WebGadgetException : Exception
    {
        public WebGadgetException(string message)
            : base(message)
        {
        }
        public WebGadgetException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
