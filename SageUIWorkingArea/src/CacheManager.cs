/*
 * Keeps the registered caches and moves their data to and from storage held by the handlers of
 * RequestCachedData and PersistCachedData, keyed by cache name. Saved text gets a timestamp and a
 * "<Data>" marker in front; loading strips them off and restores the cache's LastUpdate. Run
 * starts a thread-pool wait whose event this class never signals, so it times out every 600000 ms
 * (ten minutes). Each timeout refreshes caches whose RawNextUpdateIn is negative. Dispose pauses
 * this wait before disposing the caches.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace Sage.UI.WorkingArea
{
    public class CacheManager: IShellService
    {
        private List<Cache>                     _Caches;
        private WaitHandle                      _CheckCacheHandle;
        private RegisteredWaitHandle            _CheckCacheRegisteredWaitHandle = null;
        public delegate void OnRequestCachedData(string panelId, out string cachedData);
        public delegate void OnPersistCachedData(string panelId, string cachedData);
        public event        OnRequestCachedData                                 RequestCachedData;
        public event        OnPersistCachedData                                 PersistCachedData;
        private static      MD5                                                 _MD5Digester = MD5.Create();

        /// <summary>
        /// Returns 32 uppercase hex digits. Characters outside ASCII are encoded as '?' before
        /// hashing, so strings that differ only in those characters give the same hash.
        /// </summary>
        public static string GetMD5Hash(string inputString)
        {
            Byte[] _Buffer = new Byte[inputString.Length];
            Byte[] _HashedBuffer;
            
            _Buffer = Encoding.ASCII.GetBytes(inputString.ToCharArray());            
            _HashedBuffer = _MD5Digester.ComputeHash(_Buffer);
            StringBuilder sBuilder = new StringBuilder();
            for (int i = 0; i < _HashedBuffer.Length; i++)
            {
                sBuilder.Append(_HashedBuffer[i].ToString("X2"));
            }
            return (sBuilder.ToString());
            
        }

        public CacheManager()
        {
            _Caches                 = new List<Cache>();
            _CheckCacheHandle       = new AutoResetEvent(false);
        }

        /// <summary>
        /// A cache registered twice is listed twice, and each of its saves or loads reaches this
        /// manager twice.
        /// </summary>
        public void RegisterCache(Cache cache)
        {
            cache.LoadCachedData += new Cache.OnLoadCachedData(Cache_LoadCachedData);
            cache.SaveCachedData += new Cache.OnSaveCachedData(Cache_SaveCachedData);
            lock (_Caches)
                _Caches.Add(cache);
        }

        /// <summary>
        /// This only removes the cache from the refresh and dispose list; the handlers added by
        /// RegisterCache stay attached.
        /// </summary>
        public void UnregisterCache(Cache cache)
        {
            lock (_Caches)
                _Caches.Remove(cache);
        }

        public void RefreshContents()
        {
            foreach (Cache i in _Caches)
                i.DoRefresh();
        }

        private void Cache_SaveCachedData(Cache sender, Stream rawData)
        {
            rawData.Seek(0, SeekOrigin.Begin);

            if (PersistCachedData != null)
            {
                // The reader is not disposed, because disposing a StreamReader closes the stream
                // under it, and rawData is rewound for further use.
                StreamReader s = new StreamReader(rawData, Encoding.UTF8);
                string cachedData = s.ReadToEnd();
                cachedData = PushTimeStampInformation(sender, cachedData);
                PersistCachedData(sender.Name, cachedData);
                rawData.Seek(0, SeekOrigin.Begin);
            }
        }

        private void Cache_LoadCachedData(Cache sender, out Stream cachedData)
        {
            cachedData      = null;

            if (RequestCachedData != null)
            {
                string data     = null;
                RequestCachedData(sender.Name, out data);
                // Null or empty text leaves cachedData null, so the cache gets no stream.
                if ((data != null) && (data != ""))
                {
                    data            = PopTimeStampInformation(sender, data);

                    cachedData      = new MemoryStream();
                    StreamWriter w  = new StreamWriter(cachedData, Encoding.UTF8);
                    w.Write(data);
                    w.Flush();
                    cachedData.Seek(0, SeekOrigin.Begin);
                }
            }
        }

        private string PushTimeStampInformation(Cache sender, string cachedData)
        {
            sender.LastUpdate = DateTime.Now;
            return sender.LastUpdate.ToString() + "<Data>" + cachedData;
        }

        /// <summary>
        /// For "T&lt;Data&gt;abc", the text before the first marker is parsed as the time and "abc"
        /// is returned; 6 is the marker's length. A stamp that does not parse, for instance one
        /// written under another culture, gives DateTime.MinValue. Text without the marker is
        /// returned whole and LastUpdate is kept.
        /// </summary>
        private string PopTimeStampInformation(Cache sender, string cachedData)
        {
            int pos = cachedData.IndexOf("<Data>");
            if (pos >= 0)
            {
                string i = cachedData.Substring(0, pos);
                cachedData = cachedData.Substring(pos + 6);

                DateTime d = DateTime.MinValue;
                DateTime.TryParse(i, out d);
                sender.LastUpdate = d;
            }
            return cachedData;
        }

        /// <summary>
        /// This runs on a thread-pool thread, not on the UI thread, so it walks a copy of the list
        /// that caches registered meanwhile don't change.
        /// </summary>
        private void CheckCacheRequirements(object state, bool timedOut)
        {
            Cache[] caches;
            lock (_Caches)
                caches = _Caches.ToArray();
            foreach (Cache i in caches)
            {
                if (i.RawNextUpdateIn.Ticks < 0)
                    i.DoRefresh();  // refresh the content in the cache
            }
        }

        public void Pause()
        {
            if (_CheckCacheRegisteredWaitHandle != null)
            {
                _CheckCacheRegisteredWaitHandle.Unregister(null);
                _CheckCacheRegisteredWaitHandle = null;
            }
        }

        public void Run(IShell runningShell)
        {
            // The wait is registered only once, and the final false keeps it repeating after each
            // timeout.
            if (_CheckCacheRegisteredWaitHandle == null)
                _CheckCacheRegisteredWaitHandle = ThreadPool.RegisterWaitForSingleObject(_CheckCacheHandle, new WaitOrTimerCallback(CheckCacheRequirements), null, 600000, false); 
        }

        public void Dispose()
        {
            Pause();
            foreach (Cache i in _Caches)
                i.Dispose();
        
            _Caches.Clear();
            _CheckCacheHandle.Close();
        }
    }
}
