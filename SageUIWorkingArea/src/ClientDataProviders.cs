/*
 * Enumerates the client data providers, each with a fixed numeric value.
 */
namespace Sage.UI.WorkingArea
{
    public enum ClientDataProviders
    { 
        SqlNativeClientProvider = 0,
        OdbcProvider = 1,
        OleDbProvider = 2
    }
}
