/*
 * Keeps named gadgets in a dictionary and gives every added gadget the shell passed at
 * construction. Dispose disposes each gadget and then empties the collection.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Sage.UI.WorkingArea
{
	public class Gadgets
	{
		private Dictionary<string, IWorkingAreaGadget> _Gadgets;
		private IShell _Shell;

		internal Gadgets(IShell shell)
		{
			_Shell = shell;
			_Gadgets = new Dictionary<string, IWorkingAreaGadget>();
		}

		internal void Dispose()
		{
			foreach (IWorkingAreaGadget gadget in _Gadgets.Values)
				gadget.Dispose();
			_Gadgets.Clear();
		}

		public int Count
		{
			get
			{
				return _Gadgets.Count;
			}
		}

		internal IWorkingAreaGadget this[string gadgetName]
		{
			get
			{
				return _Gadgets[gadgetName];
			}
		}

		internal IEnumerator<IWorkingAreaGadget> GetEnumerator()
		{
			return _Gadgets.Values.GetEnumerator();
		}

		internal IEnumerator<KeyValuePair<string, IWorkingAreaGadget>> GetEnumeratorDictionary()
		{
			return _Gadgets.GetEnumerator();
		}

		/// <summary>
		/// Searches linearly by reference and returns the first matching name, or an empty string
		/// when the gadget is not in the collection.
		/// </summary>
		internal String GadgetId(IWorkingAreaGadget gadget)
		{
			IWorkingAreaGadget temp;
			string id = "";

			foreach(string key in _Gadgets.Keys)
			{
				if (_Gadgets.TryGetValue(key, out temp))
				{
					if (temp == gadget)
					{
						id = key;
						break;
					}
				}
			}

			return id;
		}

		/// <summary>
		/// The shell is assigned before the insert, so with a duplicate name the gadget's Shell is
		/// already changed when Dictionary.Add throws ArgumentException.
		/// </summary>
		internal void Add(IWorkingAreaGadget gadget, string gadgetName)
		{
			gadget.Shell = _Shell;
			_Gadgets.Add(gadgetName, gadget);
		}

		internal void AddNew<gadgetType>(string gadgetName) where gadgetType : IWorkingAreaGadget, new()
		{
			gadgetType newGadget = new gadgetType();
			Add(newGadget, gadgetName);
		}
	
	}
}
