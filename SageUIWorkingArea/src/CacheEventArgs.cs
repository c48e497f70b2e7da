/*
 * An EventArgs subclass with one private string field and an empty constructor.
 */
using System;

namespace Sage.UI.WorkingArea
{
    class CacheEventArgs : EventArgs
    {
       
        private String CachedData;


        public CacheEventArgs() {
             
        }
        
    }
}
