/*
 * An exception type that adds no members: its three constructors pass the message and inner
 * exception unchanged to Exception, so only the type sets it apart.
 */
namespace Sage.UI.WorkingArea
{
    using System;

    internal class ConfigurationException : Exception
    {
        public ConfigurationException() : base()
        {
        }

        public ConfigurationException(string message) : base(message)
        {
        }

        public ConfigurationException(string message, Exception innerException) 
            : base(message, innerException)
        {
        }
    }
}
