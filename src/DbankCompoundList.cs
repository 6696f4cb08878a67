using System;
using System.Collections;

using Ironring.Management.MMC;

using BelneLia.APED.Controls;

namespace BelneLia.APED.ApedDataManager
{
	///<summary>
	///Definition of IEnumerabe for holding a list of IDbankCompounds
	///used to supply compounds for databank property view objects.
	///This class is used by GlobalDataNode as the master list of available
	///compounds for a given databank.
	///<note type = "note">
	///<p>
	///<see cref = "DbankCompoundList" /> is an adapter between IDatabankCompound
	///and CompoundObject/IDatabase.
	///</p>
	///</note>
	///</summary>
	///

	internal class DbankCompoundList : System.Collections.IEnumerable
	{
		///<summary>
		///Defines an event and event routine signature for responding to
		///the addition of a compound to the list.
		///</summary>
		///<param name = "sender">
		///The DbankCompoundList object sending the event.
		///</param>
		///<param name = "dbankCompound">
		///The IDbankCompound object added to the list.
		///</param>
		public event DbankCompoundListEventHandler CompoundAdded;

		///<summary>
		///Defines an event and event routine signature for responding to
		///the removal of a compound from the list.
		///</summary>
		///<param name = "sender">
		///The DbankCompoundList object sending the event.
		///</param>
		///<param name = "dbankCompound">
		///The IDbankCompound object removed from the list.
		///</param>
		public event DbankCompoundListEventHandler CompoundRemoved;

		///<summary>
		///Defines an event and event routine signature for responding to
		///the addition of a set of compounds to the list.
		///</summary>
		///<param name = "sender">
		///The DbankCompoundList object sending the event.
		///</param>
		///<param name = "dbankCompoundSet">
		///The set of IDbankCompound objects added to the list.
		///</param>
		///<param name = "nodeType">
		///The ApedNodeType associated with the event.
		///</param>
		///<param name = "nodeName">
		///The name of the ApedNodeType associated with the event.
		///</param>
		public event DbankCompoundsEventHandler CompoundsAdded;

		///<summary>
		///Defines an event and event routine signature for responding to
		///the removal of a set of compounds removed from the list.
		///</summary>
		///<param name = "sender">
		///The DbankCompoundList object sending the event.
		///</param>
		///<param name = "dbankCompoundSet">
		///The set of IDbankCompound objects removed from the list.
		///</param>
		///<param name = "nodeType">
		///The ApedNodeType associated with the event.
		///</param>
		///<param name = "nodeName">
		///The name of the ApedNodeType associated with the event.
		///</param>
		public event DbankCompoundsEventHandler CompoundsRemoved;

		///<summary>
		///Defines an event and event routine signature for responding to the update
		///of a database.
		///</summary>
		///<param name = "sender">
		///The DbankCompoundList object sending the event.
		///</param>
		///<param name = "databaseName">
		///The name of the database that has been updated.
		///</param>
		public event DatabaseUpdatedEventHandler DatabaseUpdated;

		/// <summary>
		/// Holds IDbankCompound references. Insertion order is kept, and the add paths reject
		/// duplicates by id or by name.
		/// </summary>
		private ArrayList myListImpl;

		///<summary>
		///Instantiates an empty list of IDbankCompounds.
		///</summary>
		public DbankCompoundList()
		{
			myListImpl = new ArrayList();
		}

		#region IEnumerable Members

		///<summary>
		///Satisfy requirements for IEnumerable, returning an instance of IEnumerator.
		///</summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return myListImpl.GetEnumerator();
		}

		#endregion

		///<summary>
		///Add an interface reference to an IDbankCompound object to the CompoundList
		///object. If a corresponding compound is already in the list, don't add it.
		///</summary>
		///<param name = "dbankCompound">
		///An interface reference to an IDbankCompound object.
		///</param>
		///<seealso cref = "Remove" />
		///<exception cref = "ArgumentException">
		///Raised if a null object is passed.</exception>
		public void Add(BelneLia.APED.Controls.IDbankCompound dbankCompound)
		{
			// Null is rejected with ArgumentException, not ArgumentNullException, so callers
			// catching the latter will not see it.
			if(null == dbankCompound)
				throw new ArgumentException("dbankCompound");

			// Duplicates are detected by compound id, not by reference, so a second IDbankCompound
			// wrapping the same compound is ignored and CompoundAdded is not raised for it.
			if(ContainsCorresponding(dbankCompound.CompoundObjectOfId))
			   return;

			myListImpl.Add(dbankCompound);

			OnCompoundAdded(dbankCompound);
		}

		///<summary>
		///Remove an interface reference to an IDbankCompound object from the CompoundList
		///object.
		///</summary>
		///<param name = "dbankCompound">
		///An interface reference to an IDbankCompound object.
		///</param>
		///<seealso cref = "Add" />
		///<exception cref = "ArgumentException">
		///Raised if a null object is passed.</exception>
		public void Remove(BelneLia.APED.Controls.IDbankCompound dbankCompound)
		{
			if(null == dbankCompound)
				throw new ArgumentException("dbankCompound");

			int index = myListImpl.IndexOf(dbankCompound);

			if(index >= 0)
			{
				myListImpl.RemoveAt(index);

				OnCompoundRemoved(dbankCompound);
			}
		}

		///<summary>
		///Add a set of IDbankCompounds to the CompoundList object.
		///</summary>
		///<param name = "dbankCompounds">
		///A set of IDbankCompound objects.
		///</param>
		///<param name = "nodeType">
		///The ApedNodeType associated with the event.
		///</param>
		///<param name = "nodeName">
		///The name of the ApedNodeType associated with the event.
		///</param>
		///<seealso cref = "Removes" />
		///<exception cref = "ArgumentException">
		///Raised if a null object is passed.</exception>
		public void Adds(ArrayList dbankCompounds,ApedNodeType nodeType,string nodeName)
		{
			if(null == dbankCompounds)
				throw new ArgumentException("dbankCompounds");

			bool listUpdated = false;
			ArrayList addedCompounds = new ArrayList();
			
			// Each element is cast to IDbankCompound during the foreach, so a list holding any
			// other type throws InvalidCastException after earlier items may already have been
			// added.
			foreach (IDbankCompound dbComp in dbankCompounds)
			{
				// The batch add detects duplicates by AspenName, unlike Add which compares
				// compound ids, so two compounds sharing a name keep only the first, and an item
				// whose name is already present is skipped.
				if (ContainsThisName(dbComp.AspenName) == false)
				{
					this.myListImpl.Add(dbComp);
					addedCompounds.Add(dbComp);
					if(!listUpdated)		
						listUpdated = true;
				}
			}

			// Subscribers receive only the items actually added, and the event fires only when at
			// least one was. For example, adding [A, B] when A is present stores and reports [B].
			if(listUpdated == true)
				OnCompoundsAdded(addedCompounds,nodeType,nodeName);		
		}

		///<summary>
		///Remove a set of IDbankCompounds from the CompoundList object.
		///</summary>
		///<param name = "dbankCompounds">
		///A set of IDbankCompound objects.
		///</param>
		///<param name = "nodeType">
		///The ApedNodeType associated with the event.
		///</param>
		///<param name = "nodeName">
		///The name of the ApedNodeType associated with the event.
		///</param>
		///<seealso cref = "Adds" />
		///<exception cref = "ArgumentException">
		///Raised if a null object is passed.</exception>
		public void Removes(ArrayList dbankCompounds,ApedNodeType nodeType,string nodeName)
		{
			if(null == dbankCompounds)
				throw new ArgumentException("dbankCompounds");

			bool listUpdated = false;
			ArrayList removedCompounds = new ArrayList();

			foreach (IDbankCompound dbComp in dbankCompounds)
			{
				// Removal matches by reference equality through ArrayList.IndexOf, so an
				// equivalent but different wrapper object is not removed.
				int index = myListImpl.IndexOf(dbComp);

				if(index >= 0)
				{
					myListImpl.RemoveAt(index);
					removedCompounds.Add(dbComp);
					if(!listUpdated)		
						listUpdated = true;
				}
			}

			// As with Adds, the event carries only the items that were found and removed.
			if(listUpdated == true)
				OnCompoundsRemoved(removedCompounds,nodeType,nodeName);	

		}

		///<summary>
		///Returns number of compounds in the DbankCompoundList.
		///</summary>
		///<value>
		///Read only.
		///</value>
		public int Count
		{
			
			get	
			{
				return myListImpl.Count;
			}
			 	
		}

		///<summary>
		///Remove compound from list that corresponds to compoundObject.
		///</summary>
		///<param name = "compoundObject">
		///A reference to a CompoundObject instance.
		///</param>
		///<seealso cref = "Add" />
		///<exception cref = "ArgumentException">
		///Raised if a null object is passed.</exception>
		public void RemoveCorresponding(ICompoundObject compoundObject)
		{
			// A null argument throws through IndexOfCorresponding. The item is read before
			// RemoveAt so that the removed compound can still be passed to the event.
			int index = IndexOfCorresponding(compoundObject);
			if(index >= 0)
			{
				BelneLia.APED.Controls.IDbankCompound dbankCompound = myListImpl[index] as BelneLia.APED.Controls.IDbankCompound;
				myListImpl.RemoveAt(index);
				OnCompoundRemoved(dbankCompound);
			}
		}

		///<summary>
		///Find IDbankCompound in list that corresponds to compoundObject.
		///</summary>
		///<param name = "compoundObject">
		///A reference to a CompoundObject instance.
		///</param>
		///<returns>
		///-1 if not found, otherwise the index in the list.
		///</returns>
		///<seealso cref = "ContainsCorresponding" />
		///<exception cref = "ArgumentException">
		///Raised if a null object is passed.</exception>
		public int IndexOfCorresponding(ICompoundObject compoundObject)
		{
			if(null == compoundObject)
				throw new ArgumentException("compoundObject");

			// Returns -1 when the list is empty or no compound id matches. Only the first match is
			// returned.
			int index = -1;

			for(int i = 0; i < myListImpl.Count; i++)
			{
				// The list element is cast with 'as', so a non-IDbankCompound entry would cause a
				// NullReferenceException here. The argument must be a concrete CompoundObject
				// whose Id converts to an int, or the cast or conversion throws.
				if((myListImpl[i] as BelneLia.APED.Controls.IDbankCompound).Compound.Id == Convert.ToInt32(((CompoundObject)compoundObject).Id))
				{
					index = i;
					break;
				}
			}

			return index;
		}

		///<summary>
		///Determine if list contains IDbankCompound that corresponds to compoundObject.
		///</summary>
		///<param name = "compoundObject">
		///A reference to a CompoundObject instance.
		///</param>
		///<returns>
		///True if corresponding object is found, otherwise False.
		///</returns>
		///<seealso cref = "IndexOfCorresponding" />
		///<exception cref = "ArgumentException">
		///Raised if a null object is passed.</exception>
		public bool ContainsCorresponding(ICompoundObject compoundObject)
		{
			if(IndexOfCorresponding(compoundObject) >= 0)
				return true;
			else
				return false;
		}

		///<summary>
		///Determine if list contains compound of the input name.
		///</summary>
		///<param name = "compoundName">
		///The AspenName of the Compound.
		///</param>
		///<returns>
		///True if a compound with that name is found, otherwise False.
		///</returns>

		public bool ContainsThisName(string compoundName)
		{
			if( myListImpl.Count > 0)
			{
				foreach (IDbankCompound comp in myListImpl)
				{
					// The comparison is ordinal and case-sensitive. A null name matches only an
					// entry whose AspenName is also null.
					if(compoundName == comp.AspenName)
						return true;
				}
			}
			return false;
		}

		///<summary>
		///Obtain the compound, if any, with the given name.
		///</summary>
		///<param name = "compoundName">
		///The AspenName of the Compound.
		///</param>
		///<param name = "dbCompound">
		///The compound with the requested name.
		///</param>

		public void GetCompound(string compoundName, out IDbankCompound dbCompound)
		{
			// The out value stays null when no compound has this name. If several share the name,
			// the first one is returned.
			dbCompound = null;

			if( myListImpl.Count > 0)
			{
				foreach (IDbankCompound comp in myListImpl)
				{
					if(compoundName == comp.AspenName)
					{
						dbCompound = comp;
						break;
					}
				}
			}
		}

		///<summary>
		///Clear the list of IDbankCompounds.
		///</summary>
		public void Clear()
		{
			// Clear raises no removal events, so listeners are not told that the compounds have
			// gone.
			if(myListImpl.Count > 0)
				myListImpl.Clear();
		}
		#region event firing members

		///<summary>
		///Raises the CompoundAdded event.
		///</summary>
		///<note type = "note">
		///This is a virtual method, derived classes may overide this method
		///to perform alternate processing.
		///</note>
		///<seealso cref = "CompoundAdded" />
		///<param name = "compound">
		///The IDbankCompound object added to the list.
		///</param>
		protected virtual void OnCompoundAdded(BelneLia.APED.Controls.IDbankCompound compound)
		{
			
			// Handlers run synchronously on the caller's thread, after the list has already been
			// changed.
			if (null != CompoundAdded)
				CompoundAdded(this, compound);
		}

		///<summary>
		///Raises the CompoundRemoved event.
		///</summary>
		///<note type = "note">
		///This is a virtual method, derived classes may overide this method
		///to perform alternate processing.
		///</note>
		///<seealso cref = "CompoundRemoved" />
		///<param name = "compound">
		///The IDbankCompound object removed from the list.
		///</param>
		protected virtual void OnCompoundRemoved(BelneLia.APED.Controls.IDbankCompound compound)
		{
			if (null != CompoundRemoved)
				CompoundRemoved(this, compound);
		}

		///<summary>
		///Raises the CompoundsAdded event.
		///</summary>
		///<note type = "note">
		///This is a virtual method, derived classes may overide this method
		///to perform alternate processing.
		///</note>
		///<seealso cref = "CompoundsAdded" />
		///<param name = "compounds">
		///The IDbankCompounds added to the list.
		///</param>
		///<param name = "nodeType">
		///The ApedNodeType associated with the event.
		///</param>
		///<param name = "nodeName">
		///The name of the ApedNodeType associated with the event.
		///</param>
		protected virtual void OnCompoundsAdded(ArrayList compounds, ApedNodeType nodeType,string nodeName)
		{
			if (null != CompoundsAdded)
				CompoundsAdded(this, compounds, nodeType, nodeName);
		}

		///<summary>
		///Raises the CompoundsRemoved event.
		///</summary>
		///<note type = "note">
		///This is a virtual method, derived classes may overide this method
		///to perform alternate processing.
		///</note>
		///<seealso cref = "CompoundsRemoved" />
		///<param name = "compounds">
		///The IDbankCompounds removed from the list.
		///</param>
		///<param name = "nodeType">
		///The ApedNodeType associated with the event.
		///</param>
		///<param name = "nodeName">
		///The name of the ApedNodeType associated with the event.
		///</param>
		protected virtual void OnCompoundsRemoved(ArrayList compounds, ApedNodeType nodeType, string nodeName)
		{
			if (null != CompoundsRemoved)
				CompoundsRemoved(this, compounds, nodeType, nodeName);
		}

		#endregion


	    ///<summary>
		///Fire DatabaseUpdated event.
		///</summary> 
		///<param name = "databaseName">
		///The name of the database that has been successfully updated. 
		///</param>
		public void DatabaseChanged(
			string databaseName)
		{
			// Null and empty names are dropped silently, and no DatabaseUpdated event is raised
			// for them.
			if (databaseName != null && databaseName != "")
				OnDatabaseUpdated(databaseName);
		}

		///<summary>
		///Raises the DatabaseUpdated event.
		///</summary>
		///<note type = "note">
		///This is a virtual method, derived classes may overide this method
		///to perform alternate processing.
		///</note>
		///<seealso cref = "DatabaseUpdated" />
		///<param name = "databaseName">
		///The name of the database that has been successfully updated
		///</param>
		protected virtual void OnDatabaseUpdated(
			string databaseName)
		{
			if (null != DatabaseUpdated)
				DatabaseUpdated(this, databaseName);
		}

	}
}
