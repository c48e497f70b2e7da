/*
 * Keeps pages in a dictionary keyed by page name and owns them: Remove and Dispose dispose every
 * page they drop.
 */
namespace Sage.UI.WorkingArea
{
    using System.Collections.Generic;

    internal class Pages
    {
        #region "Fields"
        Dictionary<string, Page> _Pages = null;
        #endregion

        #region "Constructor"
        public Pages()
        {
            _Pages = new Dictionary<string, Page>();
        }
        #endregion

        public void Dispose()
        {
            foreach (Page page in _Pages.Values)
                page.Dispose();

            _Pages.Clear();
        }

        #region "Properties"
        public int Count
        {
            get
            {
                return _Pages.Count;
            }
        }

        /// <summary>
        /// Returns whichever page the dictionary enumerates first, which need not be the first one
        /// added.
        /// </summary>
        public Page First
        {
            get
            {
                IEnumerator<Page> enumerator = GetEnumerator();
                enumerator.Reset();
                enumerator.MoveNext();

                return enumerator.Current;
            }
        }

        /// <summary>
        /// An unknown name returns null rather than throwing.
        /// </summary>
        public Page this[string pageName]
        {
            get
            {
                if (_Pages.ContainsKey(pageName))
                    return _Pages[pageName];
                else
                    return null;
            }
        }
        #endregion

        #region "Methods"

        public IEnumerator<Page> GetEnumerator()
        {
            return _Pages.Values.GetEnumerator();
        }

        public void AddNew(string pageName)
        {
            Add(new Page(pageName));
        }
        /// <summary>
        /// Dictionary.Add throws ArgumentException when a page with the same name is already
        /// present.
        /// </summary>
        public void Add(Page page)
        {
            _Pages.Add(page.Name, page);
        }
        /// <summary>
        /// The page is disposed before it leaves the dictionary.
        /// </summary>
        public void Remove(Page page)
        {
            page.Dispose();

            _Pages.Remove(page.Name);
        }

        #endregion
    }
}
