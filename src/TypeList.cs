using System.Collections.Generic;
using UnityEngine;

namespace Planetbase
{
	/// <summary>
	/// Abstract base class for TypeList needed by the TypeListManager.
	/// </summary>
	public abstract class TypeListBase
	{
		public abstract void initStrings();
	}

	/// <summary>
	/// A type list holds instances of pre-defined types to simplify
	/// adding reference data, like buildings or characters.
	/// </summary>
	/// <typeparam name="T">Base type for the list entries.</typeparam>
	/// <typeparam name="LT">Type of the list class using this base, i.e. CRTP pattern.</typeparam>
	public abstract class TypeList<T, LT> : TypeListBase where LT : TypeList<T, LT>, new()
	{
		/// <summary>
		/// List instance for this specific list of types.
		/// </summary>
		private static LT mInstance;

		/// <summary>
		/// List of all type entries.
		/// </summary>
		protected List<T> mTypeList;

		/// <summary>
		/// Dictionary for retrieving type entries more quickly by name.
		/// </summary>
		protected Dictionary<string, T> mTypeDictionary;

		/// <summary>
		/// Initializes the type list. Populating with type instances is done by derived classes.
		/// </summary>
		public TypeList()
		{
			mTypeList = new List<T>();
			mTypeDictionary = new Dictionary<string, T>();

			// Each list registers itself as it is built, so TypeListManager.initStrings reaches
			// every list that was created.
			TypeListManager.getInstance().addList(this);
		}

		/// <summary>
		/// Adds type instances to the list.
		/// </summary>
		protected void add(T t)
		{
			// The key is the runtime class name, so each concrete class can appear only once per
			// list.
			string name = t.GetType().Name;
			if ( mTypeDictionary.ContainsKey(name) )
			{
				Debug.LogWarning("Type list already contains entry: " + name);
			}

			// Hold onto single instance for each type and allow access by type as key.
			mTypeList.Add(t);
			// Dictionary.Add throws on a duplicate key, so a duplicate logs a warning and then
			// throws, after the entry has already been added to mTypeList.
			mTypeDictionary.Add(name, t);
		}

		/// <summary>
		/// Initializes strings for all list instances for localized types.
		/// </summary>
		public override void initStrings()
		{
			int size = mTypeList.Count;
			for ( int i = 0; i < size; ++i )
			{
				// Entries that are not Localizable are skipped.
				Localizable localizable = mTypeList[i] as Localizable;
				if ( localizable != null )
				{
					localizable.initStrings();
				}
			}
		}

		/// <summary>
		/// Returns the type value associated with the generic type parameter.
		/// </summary>
		/// <typeparam name="S">Type to retrieve.</typeparam>
		/// <returns>Type instance, if found, null otherwise.</returns>
		public static T find<S>()
		{
			TypeList<T, LT> full = getInstance();
			string typeName = typeof(S).Name;
			// Lookup is by the simple class name, so classes with the same name in different
			// namespaces collide.
			if ( full.mTypeDictionary.ContainsKey(typeName) )
			{
				return TypeList<T, LT>.getInstance().mTypeDictionary[typeName];
			}

			return default(T);
		}


		/// <summary>
		/// Returns the type value associated with the type value.
		/// </summary>
		/// <param name="typeName">Exact, but case-insensitive, name of type to find.</param>
		/// <returns>Type instance, if found, null otherwise.</returns>
		public static T findCaseInsensitive(string typeName)
		{
			TypeList<T, LT> full = getInstance();
			// ToLower uses the current culture; the entry names are lowered the same way, so both
			// sides compare alike.
			typeName = typeName.ToLower();
			int size = full.mTypeList.Count;
			for ( int i = 0; i < size; ++i )
			{
				// This is a linear scan returning the first match in insertion order.
				if ( full.mTypeList[i].GetType().Name.ToLower() == typeName )
				{
					return full.mTypeList[i];
				}
			}

			return default(T);
		}

		/// <summary>
		/// Returns the type value associated with the type value.
		/// </summary>
		/// <param name="typeName">Exact name of type to find.</param>
		/// <returns>Type instance, if found, null otherwise.</returns>
		public static T find(string typeName)
		{
			TypeList<T, LT> full = getInstance();
			if ( full.mTypeDictionary.ContainsKey(typeName) )
			{
				return full.mTypeDictionary[typeName];
			}

			return default(T);
		}

		/// <summary>
		/// Finds a type by partial name.
		/// </summary>
		/// <param name="typeName">Partial name of type to find, case-insensitive.</param>
		/// <returns>Type instance, if found, null otherwise.</returns>
		public static T findPartial(string typeName)
		{
			TypeList<T, LT> full = getInstance();
			int size = full.mTypeList.Count;
			for ( int i = 0; i < size; ++i )
			{
				// The first entry in insertion order whose name contains the text wins; an empty
				// string matches the first entry, or null when the list is empty.
				if ( full.mTypeList[i].GetType().Name.ToLower().Contains(typeName.ToLower()) )
				{
					return full.mTypeList[i];
				}
			}

			return default(T);
		}

		/// <summary>
		/// Returns all contained list entries for the given type.
		/// </summary>
		/// <returns>The list.</returns>
		public static List<T> get()
		{
			// This returns the live list itself, so changes made by callers affect every lookup.
			return getInstance().mTypeList;
		}

		/// <summary>
		/// Returns the number of entries for the given type.
		/// </summary>
		/// <returns>Number of entries.</returns>
		public static int getCount()
		{
			return getInstance().mTypeList.Count;
		}

		/// <summary>
		/// Returns the list instance, creating it if needed.
		/// </summary>
		public static LT getInstance()
		{
			if ( mInstance == null )
			{
				// Construction calls the TypeList constructor, which registers the list with
				// TypeListManager, so each list is registered on first use.
				mInstance = new LT();
			}

			return mInstance;
		}

		/// <summary>
		/// Returns a comma-separated list of the allowed type names for friendly error reporting.
		/// </summary>
		public static string getAllowedValuesString()
		{
			List<T> typeList = getInstance().mTypeList;
			string allowedValues = string.Empty;
			// Every name except the last gets a trailing separator; an empty list gives an empty
			// string.
			for ( int i = 0; i < typeList.Count - 1; ++i )
			{
				allowedValues += typeList[i].GetType().Name + ", ";
			}

			if ( typeList.Count > 0 )
			{
				allowedValues += typeList[typeList.Count - 1].GetType().Name;
			}

			return allowedValues;
		}
	}

	/// <summary>
	/// Singleton class for managing type lists.
	/// </summary>
	public class TypeListManager : Singleton<TypeListManager>
	{
		/// <summary>
		/// Lists are kept in registration order and are never removed.
		/// </summary>
		private List<TypeListBase> mTypeLists = new List<TypeListBase>();

		/// <summary>
		/// Adds a type list to be managed.
		/// </summary>
		/// <param name="typeList">Typelist to add.</param>
		public void addList(TypeListBase typeList)
		{
			mTypeLists.Add(typeList);
		}

		/// <summary>
		/// Initializes strings for all type lists being managed.
		/// </summary>
		public void initStrings()
		{
			foreach ( TypeListBase list in mTypeLists )
			{
				list.initStrings();
			}
		}
	}
}
