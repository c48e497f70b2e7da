/*
 * Stores panel templates under the name each has when added, hands them out by that name, and
 * disposes every one on Dispose.
 */
using System.Collections.Generic;
using System.Collections;


namespace Sage.UI.WorkingArea
{
	public class PanelTemplates
	{
		private Dictionary<string, IWorkingAreaPanelTemplate> _Templates;
        		
		public PanelTemplates()
		{			
			_Templates = new Dictionary<string,IWorkingAreaPanelTemplate>();
		}


		public void Dispose()
		{
			foreach (IWorkingAreaPanelTemplate panelTemplate in _Templates.Values)
				panelTemplate.Dispose();
			_Templates.Clear();
		}

		public int Count
		{
			get
			{
				return _Templates.Count;
			}
		}

		public IWorkingAreaPanelTemplate this[string templateName]
		{
			get
			{
				// A missing name throws KeyNotFoundException.
				return _Templates[templateName];
			}
		}

		public IEnumerator<IWorkingAreaPanelTemplate> GetEnumerator()
		{
			return (IEnumerator<IWorkingAreaPanelTemplate>)_Templates.Values.GetEnumerator();
		}

		internal IEnumerator<KeyValuePair<string, IWorkingAreaPanelTemplate>> GetEnumeratorDictionary()
		{
			return _Templates.GetEnumerator();
		}

		/// <summary>
		/// The key is fixed at Add, so renaming a template later does not re-key it. A duplicate
		/// name throws ArgumentException.
		/// </summary>
		public void Add(IWorkingAreaPanelTemplate panelTemplate)
		{
			_Templates.Add(panelTemplate.Name, panelTemplate);
		}
	
	}
}
