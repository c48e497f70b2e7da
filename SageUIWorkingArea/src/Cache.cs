/*
 * Decides, for one panel, whether its data comes from a stored copy or from the source, without
 * storing anything itself. Storage is handled by LoadCachedData and SaveCachedData subscribers,
 * and fresh data by the RequestNewData subscriber. Clear only raises the _MustRefresh flag; the
 * next GetData sees it, fetches from the source, saves the result and resets the flag. DoRefresh
 * clears or keeps that flag and then raises Refresh so listeners reload. LastUpdate plus
 * UpdateFrequency give the schedule that RawNextUpdateIn reports and NextUpdateIn turns into
 * localized text.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Data;
using System.Threading;

namespace Sage.UI.WorkingArea
{
    public class Cache
    {
        // Private vars
        private string _Name;
        private DateTime _LastUpdate;
        private TimeSpan _UpdateFrequency;
        private Boolean _Encrypted;
        /// <summary>
        /// When true, the next GetData ignores the stored copy; GetData always resets it, so one
        /// Clear causes exactly one source reload.
        /// </summary>
        private Boolean _MustRefresh;
        private Boolean _WasRefreshedElsewhere;
        /// <summary>
        /// Guards DoRefresh against a second refresh starting while one is already running.
        /// </summary>
        private Boolean _Refreshing = false;
        /// <summary>
        /// Thread running the current refresh, kept so Dispose can abort it from another thread.
        /// </summary>
        private Thread _RefreshingThread = null;
        private IWorkingAreaPanel _Panel;

        // Request New Data
        public delegate void OnRequestNewData(Cache sender, out Stream newData);
        public event OnRequestNewData RequestNewData;

        // On Load Cached Data
        public delegate void OnLoadCachedData(Cache sender, out Stream cachedData);
        public event OnLoadCachedData LoadCachedData;

        // On Save Cached Data
        public delegate void OnSaveCachedData(Cache sender, Stream rawData);
        public event OnSaveCachedData SaveCachedData;

        // On Refresh
        public delegate void OnRefresh(Cache sender);
        public event OnRefresh Refresh;

        // Public Event Methods
        public Cache(IWorkingAreaPanel panel, string updateFrequency, Boolean encrypted)
        {
            // The cache name is based on the feed filter for news panels and on the dataset
            // command with its parameter values (which the command holds as markers) for dataset
            // panels, falling back to the panel name. Any error while reading these is ignored and
            // leaves panel.Name.
            String name = panel.Name;

            try
            {
                if (panel is NewsPanel)
                    name = ((NewsPanel)panel).FeedFilter;
                else if (panel is DataSetPanel)
                {
                    name = ((DataSetGadget)((DataSetPanel)panel).Gadget).DataSetCommand + string.Join("\n", ((DataSetPanel)panel).CommandValues);

                    if (name == "")
                        name = panel.Name;
                }
            }
            catch
            { }

            // Name, LastUpdate, UpdateFrequency & Encrypted
            _LastUpdate = DateTime.MinValue;
            _UpdateFrequency = new TimeSpan();
            _Encrypted = encrypted;

            // The return value is not used; only the out value matters, and it stays zero for a
            // null or unrecognised frequency, which turns off the update schedule.
            if (updateFrequency != null)
                TryParseUpdateFrequency(updateFrequency, out _UpdateFrequency);

            // Panel
            _Panel = panel;

            try
            {
                // Example: company code "C1" and a command hashed to H give the name "C1.H". If
                // hashing throws, the raw panel name is used instead of the hash.
                _Name = panel.Gadget.Shell.Context.CompanyInfo.Code + "." + CacheManager.GetMD5Hash(name);
            }
            catch (Exception)
            {
                _Name = panel.Gadget.Shell.Context.CompanyInfo.Code + "." + panel.Name;
            }

            // MustRefresh
            _MustRefresh = false;
            _WasRefreshedElsewhere = false;

            // Refreshing
            _Refreshing = false;
        }

        // Public Properties
        public String Name
        {
            get
            {
                return _Name;
            }
        }

        internal Boolean WasRefreshedElsewhere
        {
            get
            {
                return _WasRefreshedElsewhere;
            }
            set
            {
                _WasRefreshedElsewhere = value;
            }
        }

        public Boolean Encrypted
        {
            get
            {
                return _Encrypted;
            }
            set
            {
                _Encrypted = value;
            }
        }

        public DateTime LastUpdate
        {
            get
            {
                return _LastUpdate;
            }
            set
            {
                _LastUpdate = value;
            }
        }

        public TimeSpan RawNextUpdateIn
        {
            get
            {
                // Zero means "no schedule": either no frequency is set or nothing has been loaded
                // yet.
                if ((_UpdateFrequency == TimeSpan.Zero) || (_LastUpdate == DateTime.MinValue))
                    return TimeSpan.Zero;
                else
                {
                    DateTime nextUpdate = _LastUpdate.Add(_UpdateFrequency);
                    // Example: last update 09:00 with a 2-hour frequency, read at 10:15, gives +45
                    // minutes; read at 11:30 it gives -30 minutes, meaning overdue.
                    return nextUpdate - DateTime.Now;
                }
            }
        }

        public String NextUpdateIn
        {
            get
            {
                String result;
                TimeSpan nextUpdate = RawNextUpdateIn;

                // Zero gives the "not updated" text; otherwise the sign chooses "will be updated"
                // or "should have been updated", and the absolute time is rounded and shown in at
                // most two units.
                if (nextUpdate == TimeSpan.Zero)
                    result = WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.CacheNotUpdated);
                else
                {
                    if (nextUpdate.Ticks >= 0)
                        result = WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.CacheWillBeUpdated) + " ";
                    else
                    {
                        nextUpdate = -nextUpdate;
                        result = WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.CacheShouldHaveBeenUpdated) + " ";
                    }

                    int days = nextUpdate.Days;
                    int hours = nextUpdate.Hours;
                    int minutes = nextUpdate.Minutes;
                    int seconds = nextUpdate.Seconds;

                    // More than 30 seconds rounds up to the next minute, carrying into hours and
                    // days; 30 seconds or fewer are dropped. Example: 0 h 59 min 40 s becomes 1 h
                    // 0 min.
                    if (seconds > 30)
                    {
                        seconds = 0;
                        minutes++;

                        if (minutes >= 60)
                        {
                            hours++;
                            minutes -= 60;

                            if (hours >= 24)
                            {
                                days++;
                                hours -= 24;
                            }
                        }
                    }

                    // When days are shown, minutes are not, so more than 30 minutes rounds up to
                    // the next hour. Example: 1 day 23 h 45 min 40 s becomes 1 day 23 h 46 min,
                    // then 2 days 0 h, which displays as just "2 day" plus "s".
                    if (minutes > 30 && days > 0)
                    {
                        minutes = 0;
                        hours++;

                        if (hours >= 24)
                        {
                            days++;
                            hours -= 24;
                        }
                    }

                    if (days > 0)
                    {
                        result += days.ToString() + " " + WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.Day);

                        // The plural is made by appending "s" to the localized unit word.
                        if (days != 1)
                            result += "s";

                        if (hours > 0)
                        {
                            result += " " + WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.And) + " " + hours.ToString() + " " + WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.Hour);

                            if (hours != 1)
                                result += "s";
                        }
                    }
                    else
                    {
                        if (hours > 0)
                        {
                            result += hours.ToString() + " " + WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.Hour);

                            if (hours != 1)
                                result += "s";

                            if (minutes > 0)
                            {
                                result += " " + WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.And) + " " + minutes.ToString() + " " + WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.Minute);

                                if (minutes != 1)
                                    result += "s";
                            }
                        }
                        else
                        {
                            if (minutes > 0)
                            {
                                result += minutes.ToString() + " " + WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.Minute);

                                if (minutes != 1)
                                    result += "s";
                            }
                            else
                            {
                                // Reached when the rounded time has no days, hours or minutes,
                                // e.g. 20 seconds.
                                result += WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.LessThan1Minute);
                            }
                        }
                    }
                }

                return result + ".";
            }
        }

        public TimeSpan UpdateFrequency
        {
            get
            {
                return _UpdateFrequency;
            }
            set
            {
                _UpdateFrequency = value;
            }
        }

        // Public Methods
        public Boolean DoRefresh()
        {
            // The first overload refreshes only while the panel's client area is visible;
            // otherwise it returns false and does nothing beyond clearing _WasRefreshedElsewhere.
            Boolean result = false;

            if (_Panel.Frame.Client.Visible)
            {
                if (!_Refreshing)
                {
                    _Refreshing = true;
                    // Recorded so that Dispose can abort this refresh when called from another
                    // thread.
                    _RefreshingThread = Thread.CurrentThread;

                    Clear();

                    // A listener that throws still ends the refresh, so later ones run.
                    try
                    {
                        if (Refresh != null)
                            Refresh(this);
                    }
                    finally
                    {
                        _Refreshing = false;
                        _RefreshingThread = null;
                    }
                    result = true;
                }
            }

            _WasRefreshedElsewhere = false;
            return result;
        }

        /// <summary>
        /// Unlike the first overload, this one ignores visibility. With fromCacheOnly, a pending
        /// Clear is cancelled so listeners reload the stored copy; otherwise the cache is cleared
        /// so they reload from the source.
        /// </summary>
        public Boolean DoRefresh(Boolean fromCacheOnly)
        {
            Boolean result = false;

            if (!_Refreshing)
            {
                _Refreshing = true;
                _RefreshingThread = Thread.CurrentThread;

                if (fromCacheOnly)
                    _MustRefresh = false;
                else
                    Clear();

                try
                {
                    if (Refresh != null)
                        Refresh(this);
                }
                finally
                {
                    _Refreshing = false;
                    _RefreshingThread = null;
                }
                result = true;
            }

            _WasRefreshedElsewhere = false;
            return result;
        }

        #region Internal Methods
        /// <summary>
        /// The last character is the unit and the rest must parse as an int. Examples: "2h" gives 2
        /// hours, "7d" gives 7 days; "h", "3m" or "" leave the frequency at zero.
        /// </summary>
        private Boolean TryParseUpdateFrequency(String definition, out TimeSpan frequency)
        {
            Boolean result = false;
            frequency = TimeSpan.Zero;

            // Patterns: <number><type> (minimum 2 chars)
            // <number> - int
            // <type> - h = Hours
            //        - d = Days
            //
            // Examples: 2h, 1d, 7d

            definition = definition.Trim().ToLower();

            if (definition.Length > 0)
            {
                String type = definition.Substring(definition.Length - 1);
                int number;

                if (int.TryParse(definition.Substring(0, definition.Length - 1).Trim(), out number))
                {
                    switch (type)
                    {
                        case "h":
                            frequency = new TimeSpan(number, 0, 0);
                            result = true;
                            break;
                        case "d":
                            frequency = new TimeSpan(number, 0, 0, 0);
                            result = true;
                            break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Nothing is saved when the source returned no stream or nobody handles saving.
        /// </summary>
        private void SaveDataToCache(Stream content)
        {
            // Save data to cache file
            if (content != null)
                if (SaveCachedData != null)
                    SaveCachedData(this, content);
        }

        /// <summary>
        /// Returns null when no handler is attached or the handler finds nothing, which GetData
        /// treats as a miss.
        /// </summary>
        private Stream LoadDataFromCache()
        {
            Stream dataSet = null;

            // Get cached DataSet
            if (LoadCachedData != null)
                LoadCachedData(this, out dataSet);

            return dataSet;
        }

        private Stream LoadNewDataFromSource()
        {
            // Reload DataSet from DB
            Stream newData = null;

            if (RequestNewData != null)
                RequestNewData(this, out newData);

            return newData;
        }
        #endregion

        #region CacheManager interface
        /// <summary>
        /// The stored copy is used unless a Clear is pending; on a miss or after a Clear, new data
        /// comes from the source and is offered to the save handler before it is returned.
        /// </summary>
        public Stream GetData()
        {
            // Get DataSet from Cache
            Stream dataSet = null;

            if (!_MustRefresh)
                dataSet = LoadDataFromCache();

            // The flag is consumed here whether or not the stored copy was read, so a single Clear
            // affects only this call.
            _MustRefresh = false;

            // If failed to get the cached data, then load new data from source
            if (dataSet == null)
            {
                // Load data from source
                dataSet = LoadNewDataFromSource();

                // Save new data to cache
                SaveDataToCache(dataSet);

                // Return the load stream to the beginning
                if (dataSet != null)
                    dataSet.Seek(0, SeekOrigin.Begin);
            }

            _WasRefreshedElsewhere = false;

            return dataSet;
        }

        public void Clear()
        {
            // Only marks the stored copy as stale; nothing is deleted, and the next GetData goes
            // to the source.
            _MustRefresh = true;
        }

        public void Dispose()
        {
            // If the cache is being refreshed, abort that thread; the field is read once, as the
            // refresh may clear it meanwhile.
            Thread refreshingThread = _RefreshingThread;
            if (_Refreshing && refreshingThread != null && !refreshingThread.Equals(Thread.CurrentThread))
            {
                refreshingThread.Abort();
            }
        }
        #endregion
    }
}
