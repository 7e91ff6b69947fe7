using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows.Forms;
using System.Xml.Serialization;
using CALSARIX.Draw.Undo;
using CALSARIX.Draw.Utils;


namespace CALSARIX.Draw.Nodes {
	/// <summary>
	/// The top level class for the derived heirarchical network class structure.  Essentially an 
	/// extremely flexible variable-class container.  May contain any number of children 
	/// objects and property attributes.  Additionally, may have multiple parents.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class Node : ICloneable
	{
		public static NodeProperty OTYPE = NodeProperty.Create("default");
		public static NodeProperty ISIS_OBJTYPE = NodeProperty.Create("isis obj type", 1);
		public static NodeProperty PROP_OBJECTTYPE = NodeProperty.Create("mtobject type");
		public static NodeProperty PROP_PROPERTIES_CHANGED = NodeProperty.Create("props Changed");
		public static NodeProperty PROP_VALUE_ANY = NodeProperty.Create("wildcard value prop");
		public static NodeProperty XML_CHILD_ORDER = NodeProperty.Create("xml object order");
		private static int GlobalUniqueId;
		public static bool UNDOABLE = true;
		private int refId;

		public const int AGESLOT_OTHER = 0;
		public const int AGESLOT_POSITION = 1;
		public const int AGESLOT_MAX = 2;

		#region Age stuff

		private static NodeComparer _nodeComparer = new NodeComparer();

		/// <summary>
		/// Orders nodes by hash code so SortedChildren can be binary-searched.
		/// </summary>
		public class NodeComparer : IComparer
		{
			public int Compare(object x, object y) {
				return x.GetHashCode().CompareTo(y.GetHashCode());
			}
		}

		public class Ages
		{
			private readonly int[] ages;

			public Ages() {
				ages = new int[AGESLOT_MAX];
			}

			/// <summary>
			/// Compares a cached snapshot against the node's current ages. Calling GetAge here also
			/// marks the node as read, so a later change bumps the age past this snapshot.
			/// </summary>
			public bool equalTo(Node node) {
				for (var i = 0; i < AGESLOT_MAX; i++) {
					if (ages[i] != node.GetAge(i)) {
						return false;
					}
				}
				return true;
			}

			public void copyFrom(Node node) {
				for (var i = 0; i < AGESLOT_MAX; i++) {
					ages[i] = node.GetAge(i);
				}
			}
		}

		#endregion

		#region Child Iteration

		/// <summary>
		/// Walks a Children dictionary whose values are either a single Node or an ArrayList of
		/// Nodes. Keys with null values are skipped.
		/// </summary>
		public abstract class ChildIterator : IEnumerator
		{
			protected IDictionary _target;
			protected IDictionaryEnumerator _keys;
			protected IEnumerator _enum;
			protected NodeProperty[] _types;

			internal ChildIterator(IDictionary trgt) {
				_target = trgt;
				Reset();
			}

			public abstract Boolean MoveNext();

			public void Reset() {
				_keys = _target.GetEnumerator();
				_enum = null;
			}

			public Object Current {
				get {
					if (_enum != null) {
						return _enum.Current;
					}

					return null;
				}
			}

			/// <summary>
			/// A single non-list value is wrapped in one reused list. Only one such wrapper is live
			/// per iterator, so its enumerator becomes invalid once the next key is visited.
			/// </summary>
			private readonly ArrayList _tmpArrayList = new ArrayList();

			protected IEnumerator getIEnumeratorFromKeyValue(Object keyValue) {
				if (keyValue is ArrayList) {
					return (keyValue as ArrayList).GetEnumerator();
				}

				_tmpArrayList.Clear();
				_tmpArrayList.Add(keyValue);

				return _tmpArrayList.GetEnumerator();
			}
		}

		private class ChildIteratorAll : ChildIterator
		{
			internal ChildIteratorAll(IDictionary trgt)
				: base(trgt) {
			}

			public override Boolean MoveNext() {
				while (_enum == null || !_enum.MoveNext()) {
					if (!_keys.MoveNext()) {
						return false;
					}
					if (_keys.Value == null) {
						continue;
					}
					_enum = getIEnumeratorFromKeyValue(_keys.Value);
				}
				return true;
			}
		}

		/// <summary>
		/// Yields only children stored under a key that appears in _types. Membership is tested
		/// with Array.IndexOf, so it relies on Equals of the key.
		/// </summary>
		private class ChildIteratorTypesInclude : ChildIterator
		{
			internal ChildIteratorTypesInclude(IDictionary trgt, NodeProperty[] types)
				: base(trgt) {
				_types = types;
			}

			public override Boolean MoveNext() {
				while (_enum == null || !_enum.MoveNext()) {
					if (!_keys.MoveNext()) {
						return false;
					}
					if (_keys.Value == null) {
						continue;
					}
					var keyArray = _types;
					if (Array.IndexOf(keyArray, _keys.Key) < 0) {
						continue;
					}

					_enum = getIEnumeratorFromKeyValue(_keys.Value);
				}
				return true;
			}
		}

		/// <summary>
		/// Yields every child except those stored under a key listed in _types.
		/// </summary>
		private class ChildIteratorTypesExclude : ChildIterator
		{
			internal ChildIteratorTypesExclude(IDictionary trgt, NodeProperty[] types)
				: base(trgt) {
				_types = types;
			}

			public override Boolean MoveNext() {
				while (_enum == null || !_enum.MoveNext()) {
					if (!_keys.MoveNext()) {
						return false;
					}
					if (_keys.Value == null) {
						continue;
					}
					var keyArray = _types;
					if (Array.IndexOf(keyArray, _keys.Key) > -1) {
						continue;
					}
					_enum = getIEnumeratorFromKeyValue(_keys.Value);
				}
				return true;
			}
		}

		#endregion


		#region static num generator

		public const int NUMBER_DEFAULT_PARENT_TYPES = 5;
		public const int NUMBER_DEFAULT_CHILDREN_TYPES = 5;
		public const int NUMBER_DEFAULT_PROPERTIES = 5;

		public const int NO_ID = -1;

		/// <summary>
		/// Ids start at 1 and increase for each node created. The lock on the type object
		/// serialises increments across threads.
		/// </summary>
		private static int NextId { // If object has no id, then ask for one here
			get {
				lock (typeof(Node)) {
					return GlobalUniqueId = GlobalUniqueId + 1;
				}
			}
		}

		#endregion

		#region - constructor -

		public Node()
			: this(OTYPE) {
		}

		public Node(NodeProperty type) {
			TypeName = type;
			Id = NextId;
		}

		#endregion



		public IEnumerator GetEnumerator() {
			return (IEnumerator) getChildIterator() ?? new ArrayList().GetEnumerator();
		}


		/// <summary>
		/// Clone does a deepcopy of the object and its descendants
		/// but does NOT copy ancestors. 
		/// </summary>
		/// <returns></returns>
		public virtual object Clone() {
			return null;
		}


		internal void ResetParents() {
			Parents = null;
		}


		internal void ResetChildren() {
			Children = null;
		}


		protected virtual NodeProperty[] NativeProperties {
			get {
				return null;
			}
		}


		public int RefId {
			get {
				return refId;
			}
			set {
				refId = value;
			}
		}


		/// <summary>
		/// The first assignment sets both id and refId. Because id starts at -1, later assignments
		/// change only refId, so Id stays fixed after construction.
		/// </summary>
		public int Id {
			get {
				return id;
			}
			set {
				if (id < 0) {
					id = value;
					refId = value;
				} else {
					refId = value;
				}
			}
		}


		[XmlIgnore]
		public virtual string PropertyName {
			get {
				return TypeName.PropertyName;
			}
		}


		/// <summary>
		/// Returns null, not an empty list, when the node has no parents. With only a single
		/// parent, the result is that parent's type.
		/// </summary>
		[XmlIgnore]
		public virtual ArrayList ParentsTypes {
			get {
				ArrayList results = null;

				if (Parents != null) {
					var enumerator = Parents.GetEnumerator();
					while (enumerator.MoveNext()) {
						if (results == null) {
							results = new ArrayList(); // ??? too expensive using ArrayList.Add for first few items
						}

						results.Add(enumerator.Key);
					}
				} else {
					if (SingleParent != null) {
						results = new ArrayList(1) {SingleParent.TypeName};
					}
				}

				return results;
			}
		}


		/// <summary>
		/// Null when Children was never created. It can be empty but non-null after all keys have
		/// been removed.
		/// </summary>
		[XmlIgnore]
		public virtual ArrayList ChildrenTypes {
			get {
				ArrayList results = null;

				if (Children != null) {
					var enumerator = Children.GetEnumerator();
					while (enumerator.MoveNext()) {
						if (results == null) {
							results = new ArrayList(); // ??? too expensive using ArrayList.Add for first few items
						}

						results.Add(enumerator.Key);
					}
				}

				return results;
			}
		}


		/// <summary>
		/// Returns null for a node without children, so callers must check before enumerating.
		/// GetEnumerator returns an empty enumerator in that case.
		/// </summary>
		public ChildIterator getChildIterator() {
			if (Children != null) {
				return new ChildIteratorAll(Children);
			}

			return null;
		}


		/// <summary>
		/// Unlike the parameterless overload, this one does not check Children for null. On a
		/// childless node, the iterator's constructor dereferences null.
		/// </summary>
		public ChildIterator getChildIterator(NodeProperty[] types, bool incl) {
			if (incl) {
				return new ChildIteratorTypesInclude(Children, types);
			}

			return new ChildIteratorTypesExclude(Children, types);
		}


		#region - properties -


		[XmlIgnore]
		public virtual ArrayList Properties {
			get {
				var results = new ArrayList();

				if (PropertiesHashtable != null) {
					var enumerator = PropertiesHashtable.GetEnumerator();
					while (enumerator.MoveNext()) {
						results.Add(enumerator.Key);
					}
				}

				return results;
			}
		}

		[XmlIgnore]
		public virtual int PropertiesCount {
			get {
				if (PropertiesHashtable != null) {
					return PropertiesHashtable.Count;
				}

				return 0;
			}
		}

		[XmlIgnore]
		public virtual bool MaintainXMLChildOrderFlag {
			get {
				return maintainXMLChildOrder;
			}
			set {
				maintainXMLChildOrder = value;
			}
		}

		#endregion


		#region - UndoManager stuff -


		[XmlIgnore]
		public bool IsUndoable {
			get {
				return isUndoable;
			}
		}


		[XmlIgnore]
		public virtual IUndoableEditListener UndoableEditListener {
			get {
				return undoManager;
			}
			// Setting a listener switches undo on. Setting null leaves isUndoable as it was, so
			// Undoable must be cleared separately.
			set {
				undoManager = value;
				if (undoManager != null) {
					isUndoable = true;
				}
			}
		}


		[XmlIgnore, DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool Undoable {
			get {
				return isUndoable;
			}
			set {
				// Undo can only be on while a listener exists, so code checking isUndoable may
				// call undoManager without a null test.
				isUndoable = (value && (undoManager != null));
			}
		}

		#endregion



		#region - age - stuff

		/// <summary>
		/// Marks slot `which` as read on this node and every descendant, so the next AgeUp on any
		/// of them bumps the counter again. It returns early when nothing changed since the last
		/// read, which keeps repeated reads cheap.
		/// </summary>
		private void AgeRead(Int32 which) {
			if (ages[which] == ages_last_read[which]) {
				return;
			}
			ages_last_read[which] = ages[which];

			if (Children == null) {
				return;
			}
			var enumerator = Children.GetEnumerator();
			while (enumerator.MoveNext()) {
				var child = enumerator.Value;
				if (child == null) {
					continue;
				}
				if (child is Node) {
					(child as Node).AgeRead(which);
				} else {
					var childVect = child as ArrayList;
					foreach (Node child_ in childVect) {
						child_.AgeRead(which);
					}
				}
			}
		}


		public void AgeUp() {
			AgeUp(AGESLOT_OTHER);
		}

		/// <summary>
		/// True while an AgeUp has not yet been read. A second AgeUp before the next GetAge does
		/// nothing, so ages count read-separated changes, not individual edits.
		/// </summary>
		protected bool CanSkipAgeUp(Int32 which) {
			return (ages[which] != ages_last_read[which]);
		}

		//
		// This means that something below this object changed. The idea here
		// is to remove the necessity for caching intermediate objects within
		// a mol object. Each time something changes all the way down in the
		// object heirarchy, the ages of the objects above the changed object
		// are all incremented. Classes that care about their age can use this
		// to determine when they are no longer valid. For example mol objects
		// use their age to cache smiles, coordinates, and notifies that rely
		// on intermediate objects' ages.
		//
		public virtual void AgeUp(Int32 which) {
			// Skipping here also stops the walk up to parents. This is sound because an unread
			// node's ancestors were bumped by the same earlier AgeUp and have not been read since.
			if (CanSkipAgeUp(which)) {
				return;
			}


			// Bump this node first, then walk up. The parent graph may contain diamonds; a shared
			// ancestor is bumped only once because its second AgeUp sees an unread age and
			// returns.
			ages[which]++;
			if (singleParent != null) {
				singleParent.AgeUp(which);
			}

			if (Parents == null) {
				return;
			}
			//
			// Need to make a copy of the parent hash table because
			// the parent's ages hash may get changed as we're traversing
			// the hash table. AgeUp will always be called from:
			//
			// obj.Children().add(newChild);
			// newChild.Parents().add(obj);
			//
			// in which case we've got imbedded loops.
			//
			var tmpVect = new ArrayList();

			var enumerator = Parents.GetEnumerator();
			while (enumerator.MoveNext()) {
				tmpVect.Add(enumerator.Value);
			}

			foreach (var parent in tmpVect) {
				if (parent == null) {
					continue;
				}
				if (parent is Node) {
					(parent as Node).AgeUp(which);
				} else {
					var parentVect = parent as ArrayList;
					foreach (Node parent_ in parentVect) {
						parent_.AgeUp(which);
					}
				}
			}
		}


		/// <summary>
		/// Reading an age clears the pending state for this node and its subtree. Two calls with no
		/// change in between return the same value.
		/// </summary>
		public int GetAge(Int32 which) {
			AgeRead(which);
			return (ages[which]);
		}


		/// <summary>
		/// The test is IsAssignableFrom on `type`, so it is true when a parent is of `type` or of a
		/// subclass of it.
		/// </summary>
		public bool HaveParentsOfType(Type type) {
			if (singleParent != null && type.IsAssignableFrom(singleParent.GetType())) {
				return true;
			}

			if (Parents == null) {
				return false;
			}
			var enumerator = Parents.GetEnumerator();
			while (enumerator.MoveNext()) {
				var child = enumerator.Value;

				if (child == null) {
					continue;
				}
				if (child is Node) {
					if (type.IsAssignableFrom(child.GetType())) {
						return true;
					}
				} else {
					var childVect = child as ArrayList;
					foreach (Node child_ in childVect) {
						if (type.IsAssignableFrom(child_.GetType())) {
							return true;
						}
					}
				}
			}

			return false;
		}


		#endregion

		/****************************************************************************
		 *       SORTED CHILDREN
		 ****************************************************************************/
		protected Hashtable SortedChildren = new Hashtable();

		/// <summary>
		/// Lists shorter than this are never sorted, and lookups on them use a linear Contains.
		/// </summary>
		protected const int SORT_CHILDREN_THRESHOLD = 10;

		/// <summary>
		/// Values are stored as a bare object for the first item and promoted to an ArrayList on
		/// the second. For example, adding A and then B under one key gives A, then [A, B].
		/// Duplicate items are ignored.
		/// </summary>
		public void AddItemToHashtableVector(IDictionary hash, NodeProperty key, Object object_renamed) {
			if (hash == Children && SortedChildren.ContainsKey(key)) {
				SortedChildren[key] = null;
			}

			var entry = hash[key];
			if (entry == null) {
				hash[key] = object_renamed; // First entry of this type.
			} else {
				ArrayList types;
				if (entry is ArrayList) {
					types = (ArrayList) entry;

					if (!types.Contains(object_renamed)) {
						// ??? A bit expensive but don't want duplicates.
						types.Add(object_renamed);
					}
				} else {
					if (entry != object_renamed) {
						// Prevent duplicates.
						// Have to create new Vector.
						types = new ArrayList(NUMBER_DEFAULT_CHILDREN_TYPES);
						types.Add(entry);
						types.Add(object_renamed);
						hash[key] = types;
					}
				}
			}
		}

		/// <summary>
		/// Appends without a duplicate check and without clearing SortedChildren, unlike
		/// AddItemToHashtableVector. Capacity is grown once before the loop.
		/// </summary>
		private void AddArrayOfItemsToHashtableVector(IDictionary hash, NodeProperty key, Int32 iNumObjs,
			Object[] objectArray) {
			var entry = hash[key];
			ArrayList types = null;

			if (entry != null && !(entry is ArrayList)) {
				types = new ArrayList(iNumObjs + 1);
				types.Add(entry);
				hash[key] = types;
			} else {
				types = (ArrayList) entry;
			}

			if (types == null) {
				types = new ArrayList(iNumObjs);
				hash[key] = types;
			} else {
				if (types.Capacity < (types.Count + iNumObjs)) {
					types.Capacity = types.Count + iNumObjs;
				}
			}
			for (
				var j = 0;
				j < iNumObjs;
				j++
			) {
				types.Add(objectArray[j]);
			}
		}

		/// <summary>
		/// When the last item is removed from a list, the empty ArrayList stays in the hash. Only a
		/// bare single value removes the key.
		/// </summary>
		public bool RemoveItemFromHashtableVector(IDictionary hash, NodeProperty key, Object value_renamed) {
			var entry = hash[key];
			if (hash == Children && SortedChildren.ContainsKey(key)) {
				SortedChildren[key] = null;
			}

			if ((entry != null) && !(entry is ArrayList)) {
				if (entry == value_renamed) {
					hash.Remove(key);
					return true;
				}

				return false;
			}

			var types = (ArrayList) entry;

			if (types != null) {
				var loc = types.IndexOf(value_renamed);
				if (loc != -1) {
					types.RemoveAt(loc);
					return true;
				}

				return false;
			}

			return false;
		}

		/// <summary>
		/// Uses the sorted copy only when it is current. Otherwise it falls back to a linear
		/// Contains, which uses Equals.
		/// </summary>
		private bool ContainsItemInHashtableVector(IDictionary hash, NodeProperty key, Object value_renamed) {
			var entry = hash[key];

			if ((entry != null) && !(entry is ArrayList)) {
				if (entry.Equals(value_renamed)) {
					return true;
				}

				return false;
			}

			var types = (ArrayList) entry;

			if (types != null) {
				if (hash == Children && SortedChildren.ContainsKey(key) && SortedChildren[key] != null) {
					return (((ArrayList) SortedChildren[key]).BinarySearch(value_renamed, _nodeComparer) >= 0);
				} 
					return (types.Contains(value_renamed));
				
			}

			return false;
		}

		private bool ReplaceItemInHashtableVector(IDictionary hash, NodeProperty key, Object value_renamed,
			Object newvalue) {
			var entry = hash[key];

			if (hash == Children && SortedChildren.ContainsKey(key)) {
				SortedChildren[key] = null;
			}

			if ((entry != null) && !(entry is ArrayList)) {
				if (entry == value_renamed) {
					hash[key] = newvalue;
					return true;
				}

				return false;
			}

			var types = (ArrayList) entry;

			if (types != null) {
				var loc = types.IndexOf(value_renamed, 0);
				if (loc >= 0) {
					types[loc] = newvalue;
					return true;
				}

				return false;
			}

			return false;
		}


		/// <summary>
		/// The first parent is kept in SingleParent with no dictionary. The second parent moves
		/// both into Parents, and from then on SingleParent stays null.
		/// </summary>
		public virtual void AddParent(Node newParent) {
			if (LockParentsAndChildren) {
				return;
			}

			if (Parents == null && SingleParent == null) {
				SingleParent = newParent;
				return;
			}

			// The lock stops the nested AddItemToHashtableVector path from re-entering parent or
			// child linking on this node.
			LockParentsAndChildren = true;

			if (Parents == null) {
				Parents = new HybridDictionary(NUMBER_DEFAULT_PARENT_TYPES);
				if (SingleParent != null) {
					AddItemToHashtableVector(Parents, SingleParent.TypeName, SingleParent);
					SingleParent = null;
				}
			}

			AddItemToHashtableVector(Parents, newParent.TypeName, newParent);

			LockParentsAndChildren = false;
		}


		/// <summary>
		/// Unlinks this node only from its own side. The parent's Children entry is the caller's
		/// job.
		/// </summary>
		public virtual void RemoveParent(Node estrangedParent) {
			if (!LockParentsAndChildren) {
				LockParentsAndChildren = true;
				if (Parents != null) {
					RemoveItemFromHashtableVector(Parents, estrangedParent.TypeName, estrangedParent);
				} else if (SingleParent != null && estrangedParent == SingleParent) {
					SingleParent = null;
				}

				// Nodes never given a listener skip the event. The Undoable=false wrapping around
				// callers in RemoveChild suppresses it there too.
				if (UNDOABLE && isUndoable) {
					undoManager.FireRemoveParentEvent(this, estrangedParent);
				}
				LockParentsAndChildren = false;
			}
		}


		/// <summary>
		/// A pseudo type stores the child under a key different from its own TypeName. If the key
		/// equals TypeName, the call returns without doing anything; use AddChild(Node) instead.
		/// </summary>
		public virtual void AddChild(NodeProperty pseudoTypeName, Node newChild) // for pseudo types
		{
			if (LockParentsAndChildren) {
				return;
			}

			if (pseudoTypeName == newChild.TypeName) {
				return;
			}

			AgeUp();
			LockParentsAndChildren = true;

			if (Children == null) {
				Children = new HybridDictionary(NUMBER_DEFAULT_CHILDREN_TYPES);
			}

			AddItemToHashtableVector(Children, pseudoTypeName, newChild);

			if (UNDOABLE && isUndoable && undoManager.Running) {
				newChild.UndoableEditListener = undoManager;
				undoManager.FireAddChildOfTypeEvent(this, newChild, pseudoTypeName);
			}

			newChild.AddParent(this);
			LockParentsAndChildren = false;
		}


		/// <summary>
		/// Ignores null children and children already present. Children are stored under their own
		/// TypeName and, when XML order is kept, also under XML_CHILD_ORDER.
		/// </summary>
		public virtual void AddChild(Node newChild) {
			if (newChild == null || HasChild(newChild)) {
				return;
			}

			if (LockParentsAndChildren) {
				return;
			}

			AgeUp();
			LockParentsAndChildren = true;

			if (Children == null) {
				Children = new HybridDictionary(NUMBER_DEFAULT_CHILDREN_TYPES);
			}

			AddItemToHashtableVector(Children, newChild.TypeName, newChild);
			if (maintainXMLChildOrder && !ContainsItemInHashtableVector(Children, XML_CHILD_ORDER, newChild)) {
				AddItemToHashtableVector(Children, XML_CHILD_ORDER, newChild);
			}

			// The back-link is added before the undo event here. In the pseudo-type overload it
			// comes after the event, so listeners see different link states.
			newChild.AddParent(this);

			if (UNDOABLE && isUndoable && undoManager.Running) {
				newChild.UndoableEditListener = undoManager;
				undoManager.FireAddChildEvent(this, newChild);
			}
			LockParentsAndChildren = false;
		}


		/// <summary>
		/// All items are filed under the TypeName of the first element and counted by iNumChildren.
		/// The array must hold at least iNumChildren nodes. Items are not checked for duplicates.
		/// </summary>
		public virtual void AddArrayOfChildren(Int32 iNumChildren, Node[] newChildrenArray) {
			if (LockParentsAndChildren || (iNumChildren <= 0) || newChildrenArray.Length == 0) {
				return;
			}
			AgeUp();

			LockParentsAndChildren = true;
			if (Children == null) {
				Children = new HybridDictionary(NUMBER_DEFAULT_CHILDREN_TYPES);
			}

			AddArrayOfItemsToHashtableVector(Children, newChildrenArray[0].TypeName, iNumChildren, newChildrenArray);

			for (var i = 0; i < iNumChildren; i++) {
				newChildrenArray[i].AddParent(this);

				if (UNDOABLE && isUndoable && undoManager.Running) {
					newChildrenArray[i].UndoableEditListener = undoManager;
					undoManager.FireAddChildEvent(this, newChildrenArray[i]);
				}
			}
			LockParentsAndChildren = false;
		}


		/// <summary>
		/// When no list exists for the type, the caller's list is stored directly unless
		/// alwaysCopyVector is set. In that case, later outside changes to the list change this
		/// node's children.
		/// </summary>
		public virtual void AddArrayListOfChildren(NodeProperty childrenType, ArrayList childrenVector,
			bool alwaysCopyVector) {
			var addingToOldVectorFlag = false;
			ArrayList existingChildrenVector = null;

			if (LockParentsAndChildren) {
				return;
			}

			if (childrenVector == null) {
				return;
			}

			AgeUp();
			LockParentsAndChildren = true;

			if (Children == null) {
				Children = new HybridDictionary(NUMBER_DEFAULT_CHILDREN_TYPES);
			} else {
				if (Children[childrenType] != null) {
					if (Children[childrenType] is ArrayList) {
						existingChildrenVector = (ArrayList) Children[childrenType];
					} else {
						existingChildrenVector = new ArrayList(1 + childrenVector.Count);
						existingChildrenVector.Add(Children[childrenType]);
						Children[childrenType] = existingChildrenVector;
					}
				}
			}

			if (existingChildrenVector == null) {
				if (alwaysCopyVector) {
					childrenVector = (ArrayList)childrenVector.Clone();
				}

				Children[childrenType] = childrenVector;
			} else {
				var numChildren = childrenVector.Count;

				if (existingChildrenVector.Capacity < (existingChildrenVector.Count + numChildren)) {
					existingChildrenVector.Capacity = existingChildrenVector.Count + numChildren;
				}

				addingToOldVectorFlag = true;
			}

			Node theChild;
			for (var i = 0; i < childrenVector.Count; i++) {
				theChild = (Node) childrenVector[i];

				if (addingToOldVectorFlag) {
					existingChildrenVector.Add(theChild);
				}

				theChild.AddParent(this);

				if (UNDOABLE && isUndoable && undoManager.Running) {
					theChild.UndoableEditListener = undoManager;
					undoManager.FireAddChildEvent(this, theChild);
				}
			}
			LockParentsAndChildren = false;
		}


		private void ReplaceArrayListOfChildren(NodeProperty childrenType, ArrayList childrenVector) {
			if (LockParentsAndChildren) {
				return;
			}

			AgeUp();
			LockParentsAndChildren = true;

			if (Children == null) {
				Children = new HybridDictionary(NUMBER_DEFAULT_CHILDREN_TYPES);
			}

			Children[childrenType] = childrenVector;

			LockParentsAndChildren = false;
		}


		/// <summary>
		/// Moves every child to newParent, keeping pseudo-type keys, then removes each child here.
		/// Children locked at the moment are left in place.
		/// </summary>
		public virtual bool ReParentChildrenOfObject(Node newParent) {
			var sourceObjectType = TypeName;
			var destObjectType = newParent.TypeName;

			AgeUp();

			if (Children == null) {
				return false;
			}

			// This is a snapshot of the keys, because RemoveChild below can modify Children while
			// the loop runs.
			var childrenTypes = ChildrenTypes;

			for (var i = 0; i < childrenTypes.Count; i++) {
				var childType = (NodeProperty) childrenTypes[i];
				var children = GetChildrenOfType(childType);

				if (children != null) {
					for (var j = 0; j < children.Count; j++) {
						var child = (Node) children[j];

						if (!child.LockParentsAndChildren) {
							if (child.TypeName == childType) {
								// For pseudo objects, with the class type being distinct from the
								// child / parent for a node like atom groups where
								// (class atomgroup name fred isa aminoacid) where aminoacid is
								// the child's type, but atomgroup is the property type.
								newParent.AddChild(child);
							} else {
								newParent.AddChild(childType, child);
							}
						}
					}


					// Removes from the end because RemoveChild shrinks the same list being
					// indexed.
					for (var j = children.Count - 1; j >= 0; j--) {
						var child = (Node) children[j];

						if (!child.LockParentsAndChildren) {
							RemoveChild(child);
						}
					}
				}
			}

			return true;
		}


		public virtual void RemoveChild(Node estrangedChild) {
			if (estrangedChild != null) {
				RemoveChild(estrangedChild.TypeName, estrangedChild);
			}
		}


		/// <summary>
		/// A subclass returning true from LostWillToLiveAfterLosingChild causes this node to
		/// Destroy itself once the child is removed. That branch applies only to real-type
		/// removals.
		/// </summary>
		public virtual void RemoveChild(NodeProperty estrangedType, Node estrangedChild) {
			if (LockParentsAndChildren) {
				return;
			}

			AgeUp();
			LockParentsAndChildren = true;

			if (Children != null) {
				// Make sure the estrangedchild is actually a child of this node.

				if (RemoveItemFromHashtableVector(Children, estrangedType, estrangedChild)) {
					if (estrangedType == estrangedChild.TypeName) //! For pseudo...
					{
						if (estrangedType != XML_CHILD_ORDER) {
							if (maintainXMLChildOrder) {
								RemoveItemFromHashtableVector(Children, XML_CHILD_ORDER, estrangedChild);
							}
						}

						if (LostWillToLiveAfterLosingChild(estrangedChild)) {
							// Release the lock here in case someone using this node as part of the Fire event
							// will need to use the object in some way.
							LockParentsAndChildren = false;
							estrangedChild.Undoable = false;
							estrangedChild.RemoveParent(this);
							estrangedChild.Undoable = true;
							if (UNDOABLE && isUndoable) {
								undoManager.FireRemoveChildOfTypeEvent(this, estrangedChild, estrangedType);
							}

							Destroy();

							return;
						}
					}

					// The "losingChild" should check the object to determine that
					// its still a field. For example, molecule may not want to go
					// away when all of its coordinate insets are removed. Mol uses
					// ages for this. Also, the ring object class has this business.

					estrangedChild.Undoable = false;
					estrangedChild.RemoveParent(this);
					estrangedChild.Undoable = true;
					if (UNDOABLE && isUndoable) {
						undoManager.FireRemoveChildOfTypeEvent(this, estrangedChild, estrangedType);
					}
				}
			}
			LockParentsAndChildren = false;
		}


		public virtual void ReplaceChild(Node estrangedChild, Node newChild) {
			ReplaceChild(estrangedChild.TypeName, estrangedChild, newChild);
		}


		/// <summary>
		/// Swaps the child in place so its position in the list is kept. Parent links and undo
		/// events are updated only when the key is the child's real type.
		/// </summary>
		public virtual void ReplaceChild(NodeProperty estrangedType, Node estrangedChild, Node newChild) {
			if (LockParentsAndChildren) {
				return;
			}

			AgeUp();
			LockParentsAndChildren = true;

			if ((Children != null)
				&& ReplaceItemInHashtableVector(Children, estrangedType, estrangedChild, newChild)) {
				if (estrangedType == estrangedChild.TypeName) {
					if (estrangedType != XML_CHILD_ORDER) {
						if (maintainXMLChildOrder) {
							ReplaceItemInHashtableVector(Children, XML_CHILD_ORDER, estrangedChild, newChild);
						}
					}

					estrangedChild.Undoable = false;
					estrangedChild.RemoveParent(this);
					estrangedChild.Undoable = true;
					newChild.AddParent(this);

					if (UNDOABLE && isUndoable) {
						undoManager.FireReplaceChildEvent(this, estrangedChild, newChild);
					}
				}
			}

			LockParentsAndChildren = false;
			ResetCache();
		}


		public virtual bool LostWillToLiveAfterLosingChild(Node lostChild) {
			return false;
		}


		/// <summary>
		/// Detaches this node from all children and parents without recursing into children. The
		/// lock blocks re-entry from the RemoveChild calls made on parents.
		/// </summary>
		public virtual void Destroy() {
			if (LockParentsAndChildren) {
				return;
			}

				// NEED to be very careful here. Destroy is official
			// on the non-undoable list. We don't want anything that
			// Destroy does to spit an event, because it can crash UR.
			//
			// Note2: We aren't using ages for this, because ages uses
			//        a lot of time that we can't afford here. We use
			//        the lock variable, and the isundoable state.
			//


			LockParentsAndChildren = true;
			if (Children != null) {
				// The keys are copied first because entries are removed from Children while
				// looping.
				var tmpPropObjKeysInt = Children.Keys;
				object value_renamed;
				var tmpChildrenInt = new object[tmpPropObjKeysInt.Count];
				tmpPropObjKeysInt.CopyTo(tmpChildrenInt, 0);
				for (var i = 0; i < tmpChildrenInt.Length; i++) {
					var key = tmpChildrenInt[i];
					value_renamed = Children[key];

					if ((value_renamed != null) && !(value_renamed is ArrayList)) {
						var child = (Node) value_renamed;

						if (UNDOABLE && (!isUndoable)) {
							child.Undoable = false;
						}

						child.RemoveParent(this);

						if (UNDOABLE && (!isUndoable)) {
							child.Undoable = true;
						}

						// If the parent is coming in to be removed, make sure
						// we release everything to keep memory down.
						// We don't want undo events here.
						if (RemoveItemFromHashtableVector(Children, child.TypeName, child)) {
							if (UNDOABLE && isUndoable) {
								undoManager.FireRemoveFromHashEvent(this, Children, child);
							}
						}
					} else {
						var childVect = (ArrayList) value_renamed;
						Node child;
						// Iterates backwards because RemoveItemFromHashtableVector removes from
						// childVect itself.
						for (var j = childVect.Count - 1; j >= 0; j--) {
							child = (Node) childVect[j];
							child.RemoveParent(this);

							// Same comment applies as to above.
							if (RemoveItemFromHashtableVector(Children, child.TypeName, child)) {
								if (UNDOABLE && isUndoable) {
									undoManager.FireRemoveFromHashEvent(this, Children, child);
								}
							}
						}
					}
				}
			}

			if (Parents != null) {
				Object value_renamed;
				var tmpPropObjKeysInt = Parents.Keys;
				var tmpParentsInt = new object[tmpPropObjKeysInt.Count];
				tmpPropObjKeysInt.CopyTo(tmpParentsInt, 0);
				for (var i = 0; i < tmpPropObjKeysInt.Count; i++) {
					var key = tmpParentsInt[i];
					value_renamed = Parents[key];

					if ((value_renamed != null) && !(value_renamed is ArrayList)) {
						((Node)value_renamed).RemoveChild(this);
					} else {
						var lostParentsVect = (ArrayList) value_renamed;
						for (int j = lostParentsVect.Count, k = 0; k < j; k++) {
							((Node)lostParentsVect[k]).RemoveChild(this);
						}
						lostParentsVect.Clear();
					}
				}

				Parents = null;
			} else {
				if (SingleParent != null) {
					SingleParent.RemoveChild(this);
					SingleParent = null;
				}
			}
			LockParentsAndChildren = false;
		}


		/// <summary>
		/// A single stored child is converted into a one-item list and written back. Callers then
		/// receive the live list, and changes they make affect the node.
		/// </summary>
		public virtual ArrayList GetChildrenOfType(NodeProperty TypeName) // for PSEUDO TYPES
		{
			ArrayList results = null;

			if (Children != null) {
				var attempt = Children[TypeName];
				if (attempt != null) {
					results = attempt as ArrayList;
					if (results == null) {
						results = PlaceObjectInVectorAndPlaceInHashtable(attempt, Children, TypeName);
					}
				}
			}

			return results;
		}


		/// <summary>
		/// The SingleParent case returns a new list, so changes made to it do not reach the node,
		/// unlike the dictionary case.
		/// </summary>
		public virtual ArrayList GetParentsOfType(NodeProperty TypeName) {
			if (Parents != null) {
				var attempt = Parents[TypeName];
				if (attempt != null && !(attempt is ArrayList)) {
					attempt = PlaceObjectInVectorAndPlaceInHashtable(attempt, Parents, TypeName);
				}
				return (ArrayList)attempt;
			} else {
				if (SingleParent != null && SingleParent.TypeName == TypeName) {
					return new ArrayList(1) {SingleParent};
				}
			}

			return null;
		}

		//
		// Determine if an object matches all of the attributes of this object. The object
		// is allowed to have additional attributes. For example, we might use this to
		// locate an arrow-bondstereo whose style is UP and whose whose a molecule parent.
		// this would return true for bondstereo objects of style UP, but who are also
		// alkane or chirality chemical objects.
		//
		public virtual bool Matches(Node matchObject) {
			return Matches(matchObject, false);
		}


		/**
		 * Match native properties from the class
		 * @param matchObject compare against this
		 * @param matchParentAndChildren flag to indicate to compare the parents and children too
		 */
		public virtual bool Matches(Node matchObject, bool matchParentAndChildren) {
			// we want a darn native property
			var _matchesProperty = false;

			// A node typed PROP_VALUE_ANY matches any type. A property value of PROP_VALUE_ANY
			// only requires that the property exists.
			if (TypeName != PROP_VALUE_ANY) {
				if (!TypeName.Equals(matchObject.TypeName)) {
					return false;
				}
			}

			// natives are those properties that are mapped to member vars in a subclass
			var natives = NativeProperties;
			NodeProperty nat = null;
			Object val = null;

			if (natives != null) {
				for (var i = 0; i < natives.Length; i++) {
					nat = natives[i];
					val = GetProperty(nat);

					if (val != PROP_VALUE_ANY) {
						_matchesProperty = matchObject.HasProperty(nat, val);
					} else {
						_matchesProperty = matchObject.HasProperty(nat);
					}

					if (!_matchesProperty) {
						return false;
					}
				}
			}

			if (PropertiesHashtable == null) {
				return true;
			}
			var e = PropertiesHashtable.GetEnumerator();
			while (e.MoveNext()) {
				var key = e.Key;

				// propertyName may be an int, _if_ we are reading an old file
				if (key is int) {
					nat = NodeProperty.GetProperty((Int32)key);
				} else if (key is NodeProperty) {
					nat = (NodeProperty) key;
				} else {
					nat = null;
				}

				// Properties stored with a null value are ignored when matching.
				val = val = PropertiesHashtable[key];

				if (val == null) {
					continue;
				}
				if (val != PROP_VALUE_ANY) {
					_matchesProperty = matchObject.HasProperty(nat, val);
				} else {
					_matchesProperty = matchObject.HasProperty(nat);
				}

				if (!_matchesProperty) {
					return false;
				}
			}

			if (matchParentAndChildren) {
				if (Parents == null && SingleParent != null) {
					if (!matchObject.HasParent(SingleParent)) {
						return false;
					}
				} else if (Parents != null) {
					var f = Parents.GetEnumerator();
					while (f.MoveNext()) {
						var val_ = f.Value;

						if (val_ == null) {
							continue;
						}
						ArrayList vect;
						if (!(val_ is ArrayList)) {
							// added to save memory, at the price of CPU, 3 Sep 99
							var parent = (Node) val_;

							if (!matchObject.HasParent(parent)) {
								return false;
							}
						} else {
							vect = (ArrayList) val_;

							foreach (Node parent in vect) {
								if (!matchObject.HasParent(parent)) {
									return false;
								}
							}
						}
					}
				}

				// Check children in a similar manner to the above (including pseudo types)
				//
				if (Children == null) {
					return true;
				}

				var enumerator = Children.GetEnumerator();
				while (enumerator.MoveNext()) {
					var c = enumerator.Value;

					if (c == null) {
						continue;
					}
					ArrayList vect;
					if (!(c is ArrayList)) {
						// added to save memory, at the price of CPU, 3 Sep 99
						var child = (Node) c;

						if (!matchObject.HasChild(child)) {
							return false;
						}
					} else {
						vect = (ArrayList) c;
						foreach (Node child in vect) {
							if (!matchObject.HasChild(child)) {
								return false;
							}
						}
					}
				}
			}

			return true;
		}

		//
		// Return true if this node is exactly the same as another node. No extra attributes
		// are permitted.
		//
		public virtual bool equals(Node matchObject) {
			// Each node's properties must be contained in the other's, so there is no
			// extra-attribute tolerance. Parents and children are not compared.
			return Matches(matchObject) && matchObject.Matches(this);
		}


		/// <summary>
		/// Return an object of a given type parented by this object, else return null if none found.
		/// </summary>
		/// <param name="TypeName"></param>
		/// <returns></returns>
		public virtual Node GetParent(NodeProperty TypeName) // for PSEUDO TYPES
		{
			Node results = null;

			if (Parents != null) {
				var attempt = Parents[TypeName];
				if (attempt != null) {
					if (attempt is ArrayList) {
						if ((attempt as ArrayList).Count > 0) {
							results = (Node) (attempt as ArrayList)[0]; // return first
						}
					} else {
						results = (Node) attempt;
					}
				}
			} else {
				if (SingleParent != null) {
					if (TypeName == SingleParent.TypeName) {
						results = SingleParent;
					}
				}
			}
			return results;
		}


		/// <summary>
		/// Return an object of a given type 'owned' by this object, else return null if none found.
		/// </summary>
		/// <param name="TypeName"></param>
		/// <returns></returns>
		public virtual Node GetChild(NodeProperty TypeName) {
			Node results = null;

			if (Children != null) {
				var attempt = Children[TypeName];
				if (attempt != null) {
					if (attempt is ArrayList) {
						if ((attempt as ArrayList).Count > 0) {
							results = (Node) (attempt as ArrayList)[0]; // return first
						}
					} else {
						results = (Node) attempt;
					}
				}
			}
			return results;
		}


		/// <summary>
		/// Get any child, used when you just need to find some object in the tree,
		/// but it does not matter which one it is, for example when the tree is 
		/// all declared by Molecule.
		/// </summary>
		/// <returns></returns>
		public Node GetAnyChild() {
			if (Children == null) {
				return null; // no children
			}
			var enumerator = Children.GetEnumerator();

			while (enumerator.MoveNext()) {
				var obj = enumerator.Value;

				if (obj != null) {
					if (obj is Node) {
						return (Node) obj;
					}
					var children = (ArrayList) obj;
					if (children.Count > 0) {
						return (Node) children[0];
					}
				}
			}

			return null;
		}


		/// <summary>
		/// CHECKS FOR ALL DESCENDANTS OF A PARTICULAR TYPE
		/// RETURN ONLY THE FIRST ONE VALID OF THE GIVEN TYPE
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		public bool HasDescendant(Node obj, NodeProperty type) {
			if (HasChild(obj)) {
				return true;
			}
			var children = GetChildrenOfType(type);

			if (children != null) {
				foreach (Node child in children) {
					// Recursion follows only children of `type`. Children of other types are
					// checked one level deep through HasChild.
					if (child == obj || child.HasChild(obj) || child.HasDescendant(obj, type)) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns a vector of all the descendants of a given type and including all children of type childType
		/// </summary>
		/// <param name="type"></param>
		/// <param name="childType"></param>
		/// <returns></returns>
		public ArrayList GetDescendants(NodeProperty type, NodeProperty childType) {
			var ret = new ArrayList();

			var children = GetChildrenOfType(type);
			if (children != null) {
				ret.AddRange(children);
			}

			children = GetChildrenOfType(childType);
			if (children != null) {
				foreach (Node child in children) {
					ret.AddRange(child.GetDescendants(type, childType));
				}
			}

			return ret;
		}


		/// <summary>
		/// CHECKS FOR ALL FIRST PARENTS OF A PARTICULAR TYPE
		/// COMPILES ALL THE PARENTS TOGETHER (this is for all descendants)
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public ArrayList GetAncestors(NodeProperty type) {
			var ret = new ArrayList();

			var parents = GetParentsOfType(type);

			if (parents != null) {
				ret.AddRange(parents);

				foreach (Node parent in parents) {
					// Recurses only when the parent has a parent of the same type, so a mixed-type
					// chain stops the climb.
					if (parent.GetParent(type) != null) {
						ret.AddRange(parent.GetAncestors(type));
					}
				}
			}

			return ret;
		}


		/// <summary>
		/// CHECK FOR A GIVEN OBJECT IN THE STRUCTURE SO WE KNOW IF WE ARE LOOKING
		/// IN THE PROPER STRUCTURE - MOLECULE VS CALCULATION VS REACTION
		/// </summary>
		/// <param name="type"></param>
		/// <param name="parentObj"></param>
		/// <returns></returns>
		public Node GetParentInGivenParent(NodeProperty type, Node parentObj) {
			var parents = GetParentsOfType(type);

			if (parents != null) {
				foreach (Node parent in parents) {
					// A null parentObj accepts any parent, so the first parent of `type` is
					// returned.
					if (parentObj == null || parentObj.HasChild(parent)) {
						return parent;
					}
				}
			}

			return null;
		}

		public ArrayList GetParentsInGivenParent(NodeProperty type, Node parentObj) {
			var parents = GetParentsOfType(type);

			if (parents != null) {
				var retVect = new ArrayList();

				foreach (Node parent in parents) {
					if (parentObj == null || parentObj.HasChild(parent)) {
						retVect.Add(parent);
					}
				}

				return retVect;
			}

			return null;
		}

		#region - property getters -

		/// <summary>
		/// get an ArrayList property
		/// this should follow the same API as getProperty but returns an ArrayList
		/// </summary>
		/// <param name="propertyName"></param>
		/// <returns></returns>
		public virtual ArrayList GetArrayListProperty(NodeProperty propertyName) {
			var idVal = GetProperty(propertyName);

			// is it already an ArrayList?
			if (idVal != null) {
				if (idVal is ArrayList) {
					return (ArrayList) idVal;
				}
				// not! let's make it
				var tmp = new ArrayList(1);
				tmp.Add(idVal);
				// put it into the hash
				PropertiesHashtable[propertyName] = tmp;
				return tmp;
			}

			return null;
		}


		#region - basic property getters / setters -

		public virtual Object GetProperty(NodeProperty propertyName) {
			return (propertyName == PROP_OBJECTTYPE) ? TypeName :
				(PropertiesHashtable == null) ? null : PropertiesHashtable[propertyName];
		}

		public virtual Int32 GetIntegerProperty(NodeProperty propertyName) {
			var idVal = GetProperty(propertyName);

			if (idVal != null) {
				if (idVal is Int32) {
					return ((Int32) idVal);
				}

				if (idVal is Double) {
					// The conversion truncates toward zero, so 2.9 gives 2 and -2.9 gives -2.
					return (((Int32) ((Double) idVal)));
				}

				// The parsed value replaces the string in the hash, so later reads skip parsing. A
				// non-numeric string throws FormatException from Int32.Parse.
				if (idVal is String) {
					var res = Int32.Parse((String) idVal);
					PropertiesHashtable[propertyName] = res; // cache it
					return res;
				}
				return 0;
			}

			// A missing property reads as 0, so IncrementIntegerProperty on an absent key stores
			// 1.
			return 0; // why not initially set it to 0 if not there? later when / if we want to increment it...
		}

		public virtual void SetIntegerProperty(NodeProperty propertyName, Int32 propertyVal) {
			SetProperty(propertyName, propertyVal);
		}


		public virtual Int32 IncrementIntegerProperty(NodeProperty propertyName) {
			return IncrementIntegerProperty(propertyName, 1);
		}


		public virtual Int32 DecrementIntegerProperty(NodeProperty propertyName) {
			return IncrementIntegerProperty(propertyName, -1);
		}


		public virtual Int32 IncrementIntegerProperty(NodeProperty propertyName, Int32 incrementValue) {
			var propertyValue = GetIntegerProperty(propertyName);

			propertyValue += incrementValue;

			SetIntegerProperty(propertyName, propertyValue);

			return propertyValue;
		}


		public virtual double GetDoubleProperty(NodeProperty propertyName) {
			var idVal = GetProperty(propertyName);

			if (idVal != null) {
				if (idVal is double) {
					return ((double) idVal);
				}

				if (idVal is Int32) {
					return (((Int32) idVal));
				}

				if (idVal is String) {
					var res = 0.0;

					// First try the invariant culture:
					// it's not a bad idea to try invariant first, since that is what we normally write to MDF
					// if current culture has a , (like in French), you get a false positive hit when Double looks in
					// the , position and finds nothing.
				
					var invariantConversion = false;
					try {
						// The invariant culture is tried first because a comma-decimal current
						// culture could misread dotted text. The current culture is used only
						// after a FormatException.
						res = Double.Parse((String) idVal, CultureInfo.InvariantCulture);
					} catch (FormatException) {
						invariantConversion = true;
					} catch (OverflowException) {
						res = Double.NaN;
					}

					if (invariantConversion) {
						// __Try the current culture as a backup
						try {
							res = Double.Parse((String) idVal, CultureInfo.CurrentCulture);
						} catch (FormatException) {
							// __Don't set result for a format exception, just use it
						} catch (OverflowException) {
							res = Double.NaN;
						}
					}

					// The parsed value is written back even when both parses failed. In that case
					// it stays 0.0, or NaN after an overflow.
					PropertiesHashtable[propertyName] = res;
					return res;
				}
				return (0.0);
			}
			return (0.0);
		}

		public virtual void SetDoubleProperty(NodeProperty propertyName, double propertyVal) {
			SetProperty(propertyName, propertyVal);
		}

		public virtual bool GetBooleanProperty(NodeProperty propertyName) {
			var idVal = GetProperty(propertyName);

			if (idVal != null) {
				if (idVal is Boolean) {
					return ((Boolean) idVal);
				}

				if (idVal is String) {
					var res = Boolean.Parse((String) idVal);
					PropertiesHashtable[propertyName] = res;
					return res;
				}
				return false;
			}
			return false;
		}


		public virtual void SetBooleanProperty(NodeProperty propertyName, bool propertyVal) {
			if (propertyVal) {
				SetProperty(propertyName, true);
			} else {
				SetProperty(propertyName, false);
			}
		}


		public virtual String GetStringProperty(NodeProperty propertyName) {
			// A property holding a non-string value throws InvalidCastException here.
			var idVal = (String) GetProperty(propertyName);

			if (idVal != null) {
				return idVal;
			}

			return string.Empty;
		}

		#endregion

		public virtual void AddItemToVectorProperty(NodeProperty propertyName, object newItem) {
			AgeUp();

			if (PropertiesHashtable == null) {
				PropertiesHashtable = new HybridDictionary(NUMBER_DEFAULT_PROPERTIES);
			}

			AddItemToHashtableVector(PropertiesHashtable, propertyName, newItem);
		}


		public virtual bool RemoveItemFromVectorProperty(NodeProperty propertyName, Object removeItem) {
			AgeUp();

			if (PropertiesHashtable != null) {
				return RemoveItemFromHashtableVector(PropertiesHashtable, propertyName, removeItem);
			}

			return false;
		}


		public virtual bool VectorPropertyContainsItem(NodeProperty propertyName, Object checkForItem) {
			if (PropertiesHashtable != null) {
				return ContainsItemInHashtableVector(PropertiesHashtable, propertyName, checkForItem);
			}

			return false;
		}


		public virtual bool VectorPropertyContainsItemLike(NodeProperty propertyName, Object checkForItem) {
			if (PropertiesHashtable != null) {
				// nonunique string so get this sucka interned
				var checkFor = string.Intern(checkForItem.ToString());

				var value_ = PropertiesHashtable[propertyName];
				if ((value_ != null) && !(value_ is ArrayList)) {
					if (value_.ToString().IndexOf(checkFor) > -1) {
						return true;
					}
				} else {
					var entry = (ArrayList) value_;

					if (entry != null) {
						for (var i = 0; i < entry.Count; i++) {
							if ((entry[i].ToString().IndexOf(checkFor)) > -1) {
								return true;
							}
						}
					}
				}
			}
			return false;
		}


		public virtual void SetProperty(NodeProperty propertyName, object newPropertyValue) {
			// Coordinate changes bump only the position age slot, so caches keyed on AGESLOT_OTHER
			// stay valid after a move.
			if (propertyName == ChemGraphicsObject.OBJ_COORDS) {
				AgeUp(AGESLOT_POSITION);
			} else {
				AgeUp();
			}

			if (propertyName == PROP_OBJECTTYPE) {
				var oldTypeName = TypeName;
				TypeName = (NodeProperty) newPropertyValue;

				if (UNDOABLE && isUndoable) {
					undoManager.FireSetPropertyEvent(this, propertyName, oldTypeName, newPropertyValue);
				}
			} else {
				if (PropertiesHashtable == null) {
					PropertiesHashtable = new Hashtable(NUMBER_DEFAULT_PROPERTIES);
				}

				var oldPropertyValue = (null as object);

				// The old value is captured only while the manager is running. Otherwise the event
				// is still fired, with a null old value.
				if (UNDOABLE && isUndoable && undoManager.Running) {
					oldPropertyValue = PropertiesHashtable[propertyName];
				}

				PropertiesHashtable[propertyName] = newPropertyValue;

				if (UNDOABLE && isUndoable) {
					undoManager.FireSetPropertyEvent(this, propertyName, oldPropertyValue, newPropertyValue);
				}
			}
		}


		#endregion

		#region - destroy stuff -


		/// <summary>
		/// Each child is destroyed under the lock, then the whole key is removed. AgeUp runs
		/// afterwards, and only if something was destroyed.
		/// </summary>
		public virtual void DestroyChildrenOfType(NodeProperty childName) // for PSEUDO TYPES
		{
			if (LockParentsAndChildren) {
				return;
			}

			if (Children != null) {
				var childrenOfTypeFound = false;
				var children = GetChildrenOfType(childName);
				if (children != null && children.Count > 0) {
					var numChildren = children.Count;

					LockParentsAndChildren = true;
					for (var i = numChildren - 1; i >= 0; i--) {
						(children[i] as Node).Destroy();
					}
					children.Clear();
					LockParentsAndChildren = false;

					Children.Remove(childName);

					childrenOfTypeFound = true;
				}

				if (childrenOfTypeFound) {
					AgeUp();
				}
			}
		}


		void DestroyParentsOfType(NodeProperty parentType) {
			if (LockParentsAndChildren) {
				return;
			}

			if (Parents != null) {
				var parentsOfTypeFound = false;
				var parents = GetParentsOfType(parentType);
				if (parents != null && parents.Count > 0) {
					var numParents = parents.Count;

					LockParentsAndChildren = true;
					for (var i = numParents - 1; i >= 0; i--) {
						(parents[i] as Node).Destroy();
					}
					parents.Clear();
					LockParentsAndChildren = false;

					Parents.Remove(parentType);
					parentsOfTypeFound = true;
				}

				if (parentsOfTypeFound) {
					AgeUp();
				}
			} else if (SingleParent != null && SingleParent.TypeName == parentType) {
				LockParentsAndChildren = true;
				SingleParent.Destroy();
				SingleParent = null;
				LockParentsAndChildren = false;

				AgeUp();
			}
		}


		public virtual void RemoveFromParents() {
			var parents = ParentsTypes;

			if (parents != null) {
				for (var i = parents.Count - 1; i >= 0; i--) {
					if (i < parents.Count) {
						var parentsType = (NodeProperty) parents[i];
						var thisParents = GetParentsOfType(parentsType);

						if (thisParents != null) {
							for (var j = thisParents.Count - 1; j >= 0; j--) {
								if (j < thisParents.Count) {
									(thisParents[j] as Node).RemoveChild(this);
								}
							}
						}
					}
				}
			}
		}


		public virtual void RemoveFromChildren() {
			var children = ChildrenTypes;

			if (children != null) {
				for (var i = children.Count - 1; i >= 0; i--) {
					if (i < children.Count) {
						var childrenType = (NodeProperty) children[i];
						var thisChildren = GetChildrenOfType(childrenType);

						if (thisChildren != null) {
							for (var j = thisChildren.Count - 1; j >= 0; j--) {
								if (j < thisChildren.Count) {
									(thisChildren[j] as Node).RemoveParent(this);
								}
							}
						}
					}
				}
			}
		}


		public virtual void RemoveAllChildren() {
			var children = ChildrenTypes;

			if (children != null) {
				for (var i = children.Count - 1; i >= 0; i--) {
					if (i < children.Count) {
						var childrenType = (NodeProperty) children[i];
						var thisChildren = GetChildrenOfType(childrenType);

						if (thisChildren != null) {
							for (var j = thisChildren.Count - 1; j >= 0; j--) {
								if (j < thisChildren.Count) {
									var child = (Node)thisChildren[j];
									RemoveChild(child);
								}
							}
						}
					}
				}
			}
		}


		public virtual void RemoveProperty(NodeProperty propertyName) {
			object oldPropertyValue = null;

			AgeUp();

			if (PropertiesHashtable != null) {
				if (UNDOABLE && isUndoable && undoManager.Running) {
					oldPropertyValue = PropertiesHashtable[propertyName];
				}

				PropertiesHashtable.Remove(propertyName);

				if (UNDOABLE && isUndoable) {
					undoManager.FireRemovePropertyEvent(this, propertyName, oldPropertyValue);
				}
			}
		}

		#endregion

		public virtual void CopyProperties(Node newObj) {
			var newProperties = newObj.Properties;
			if (newProperties != null) {
				for (int j = 0, k = newProperties.Count; j < k; j++) {
					var property = (NodeProperty) newProperties[j];

					var val = newObj.GetProperty(property);
					if (val != null) {
						var type = val.GetType();
						if (val is ArrayList && ((ArrayList) val).Count > 0) {
							var valList = (ArrayList) val;

							var newList = new ArrayList(valList.Count);

							foreach (var item in valList) {
								if (item != null) {
									if (item.GetType().IsClass) {
										// Items implementing ICloneable are cloned; others are
										// copied by reference.
										if (item is ICloneable) {
											var val2 = ((ICloneable) item).Clone();
											newList.Add(val2);
										} else {
											newList.Add(item);
										}
									} else {
										newList.Add(item);
									}
								}
							}

							SetProperty(property, newList);
						} else if (type.IsPrimitive) {
							SetProperty(property, val);
						} else if (type.IsClass) {
							MethodInfo clone = null;
							if (type.FullName.Equals("System.Drawing.Bitmap")) {
								clone = type.GetType().GetMethods().First(p => p.Name == "Clone");
							} else {
								clone = type.GetMethod("Clone");
							}

							if (clone != null) {
								var val2 = ((ICloneable) val).Clone();
								SetProperty(property, val2);
							} else {
								SetProperty(property, val);
							}
						} else {
							SetProperty(property, val); // reference passing through - don't change?
						}
					}
				}
			}

			// be careful with this, can really slow us down, or run us out of memory if objects are permanently
			// copied into PropertiesHashtables one by one
			if (newObj.PropertiesCount != PropertiesCount) {
				var props = Properties;
				if (props != null) {
					for (int j = 0, k = props.Count; j < k; j++) {
						var property = (NodeProperty) props[j];
						if (newObj.HasProperty(property)) {
							continue;
						}
						RemoveProperty(property);
						if (newObj.PropertiesCount == PropertiesCount) {
							break;
						}
					}
				}
			}
		}


		public virtual void RestoreProperties(Hashtable idTable) {
		}


		public virtual bool HasProperty(NodeProperty propertyName) {
			return (
				(PropertiesHashtable != null)
				&& (PropertiesHashtable[propertyName] != null)
				);
		}


		public virtual bool HasProperty(NodeProperty propertyName, Object propertyValue) {
			if (PropertiesHashtable != null) {
				var val = PropertiesHashtable[propertyName];
				if (val != null && val.Equals(propertyValue)) {
					return true;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Determine whether or not an object has a specific parent
		/// </summary>
		/// <param name="parentToCheckFor"></param>
		/// <returns></returns>
		public virtual bool HasParent(Node parentToCheckFor) {
			var result = false;

			if (Parents != null) {
				// Lookup uses the parent's own TypeName, so a parent linked under a different key
				// is not found.
				result = ContainsItemInHashtableVector(Parents, parentToCheckFor.TypeName, parentToCheckFor);
			} else {
				result = (parentToCheckFor == SingleParent);
			}

			return (result);
		}


		public virtual bool HasChild(Node childToCheckFor) {
			var result = false;

			if (Children != null && childToCheckFor != null) {
				result = ContainsItemInHashtableVector(Children, childToCheckFor.TypeName, childToCheckFor);
			}

			return (result);
		}


		/// <summary>
		/// True only if some child list is non-empty. A Children dictionary holding only empty
		/// lists counts as having no children.
		/// </summary>
		public virtual bool HasChild() {
			var result = false;
			var children = ChildrenTypes;

			if (children != null) {
				for (var i = 0; i < children.Count; i++) {
					var childrenType = (NodeProperty) children[i];
					var childrenVect = GetChildrenOfType(childrenType);

					if (childrenVect != null && childrenVect.Count > 0) {
						return true;
					}
				}
			}

			return false;
		}

		public virtual void RemovePropertyFromChildren(NodeProperty childName, NodeProperty propertyName) {
			RemovePropertyFromChildren(childName, propertyName, true);
		}


		public virtual void RemovePropertyFromChildren(NodeProperty childName, NodeProperty propertyName,
			bool checkHasPropertyFirst) {
			if (Children != null) {
				var children = GetChildrenOfType(childName);

				if (children != null) {
					for (var i = 0; i < children.Count; i++) {
						var child = (Node) children[i];
						if (checkHasPropertyFirst && (!child.HasProperty(propertyName))) {
							continue;
						}

						child.RemoveProperty(propertyName);
					}
				}
			}
		}


		private static ArrayList PlaceObjectInVectorAndPlaceInHashtable(object objectForNewVector,
			IDictionary destinationHashTable, NodeProperty TypeName) {
			var newVector = new ArrayList(1);
			newVector.Add(objectForNewVector);

			if (destinationHashTable != null) {
				destinationHashTable[TypeName] = newVector;
			}

			return newVector;
		}

		public virtual bool ResetCache() {
			return false; // suitable for CommandlessChemGraphicsObject
		}


		public override string ToString() {
			return base.ToString() + " Id: " + Id + " TypeName: " + TypeName;
		}


		/// <summary>
		/// `nodes` collects nodes already printed, which stops endless recursion through
		/// parent/child cycles. A repeated node prints as a single line.
		/// </summary>
		public string PrintTree(ArrayList nodes, string prefix) {
			if (nodes.Contains(this)) {
				return prefix + ToString() + Environment.NewLine;
			}
			nodes.Add(this);

			var treeString = prefix + ToString() + Environment.NewLine;
			prefix = " " + prefix;

			if (ChildrenTypes != null) {
				{
					treeString += prefix + "Children:" + Environment.NewLine;
					for (var i = 0; i < ChildrenTypes.Count; i++) {
						var childType = (NodeProperty) ChildrenTypes[i];
						treeString += prefix + "type " + childType + Environment.NewLine;

						var childrenVect = GetChildrenOfType(childType);
						if (childrenVect != null) {
							for (var j = 0; j < childrenVect.Count; j++) {
								var child = (Node) childrenVect[j];
								treeString += child.PrintTree(nodes, prefix) + Environment.NewLine;
							}
						}
					}
				}
			} else {
				{
					treeString += prefix + "No children" + Environment.NewLine;
				}
			}

			if (ParentsTypes != null) {
				{
					treeString += prefix + "Parents:" + Environment.NewLine;
					for (var i = 0; i < ParentsTypes.Count; i++) {
						var parentType = (NodeProperty) ParentsTypes[i];
						treeString += prefix + "type " + parentType + Environment.NewLine;

						var parentsVect = GetParentsOfType(parentType);
						if (parentsVect != null) {
							for (var j = 0; j < parentsVect.Count; j++) {
								var parent = (Node) parentsVect[j];
								treeString += parent.PrintTree(nodes, prefix) + Environment.NewLine;
							}
						}
					}
				}
			} else {
				{
					treeString += prefix + "No parents" + Environment.NewLine;
				}
			}

			return treeString;
		}


		public virtual void Rotate(Point3d centerOfRotation, Double theta) {
			// Override and use GetChildIterator() to rotate things.
		}


		public virtual void RotateX(Point3d centerOfRotation, Double theta) {
			// Override and use GetChildIterator() to rotate things.
		}


		public virtual void RotateY(Point3d centerOfRotation, Double theta) {
			// Override and use GetChildIterator() to rotate things.
		}


		public virtual void Resize(Double originx, Double originy, Double ratiox, Double ratioy) {
			// Override and use GetChildIterator() to resize things.
		}


		public virtual void Flip(Double centerVal, Double XorY) {
			// Override and use GetChildIterator() to flip things.
		}


		public virtual void Translate(Double xtrans, Double ytrans) {
			Translate(xtrans, ytrans, 0.0);
		}


		public virtual void Translate(Double xtrans, Double ytrans, Double ztrans) {
			// Override and use GetChildIterator() to translate things.
		}


		/// <summary>
		/// Throws when Children is null. Only stale or missing entries with at least
		/// SORT_CHILDREN_THRESHOLD children are rebuilt.
		/// </summary>
		public virtual void SortChildren() {
			foreach (var key in Children.Keys) {
				if (!SortedChildren.ContainsKey(key) || SortedChildren[key] == null) {
					var children = Children[key];

					if (children != null && children is ArrayList) {
						var tempList = (ArrayList)((ArrayList)children).Clone();

						if (tempList.Count >= SORT_CHILDREN_THRESHOLD) {
							tempList.Sort(_nodeComparer);

							if (SortedChildren.ContainsKey(key)) {
								SortedChildren[key] = tempList;
							} else {
								SortedChildren.Add(key, tempList);
							}
						}
					}
				}
			}
		}


		private int id = -1; // Object identifier

		protected internal IUndoableEditListener undoManager; // Allows object to fire events.

		private Boolean isUndoable;

		#region - fields -

		private IDictionary Parents;
		/// <summary>
		/// Set during linking so that the reciprocal call from the other node returns immediately
		/// instead of recursing.
		/// </summary>
		protected Boolean LockParentsAndChildren; // Avoid deadlock in doubly-linked trees.
		private IDictionary PropertiesHashtable;
		protected IDictionary Children;

		[XmlIgnore]
		public NodeProperty TypeName; // <Node> OBJECT TYPE NAME

		private bool maintainXMLChildOrder = false; // <Node> OBJECT FLAG

		#region For Web version - nodes have a single parent, no CommandList infrastructure here

		private Node singleParent;

		[XmlIgnore]
		private Node SingleParent {
			get {
				return singleParent;
			}
			set {
				singleParent = value;
			}
		}

		#endregion

		#region

		[XmlIgnore]
		public bool Replaced { // Initially, this is false.
			get {
				return _replaced;
			}
			set {
				_replaced = value;
			}
		}

		#endregion

		//
		// Ages is for determining when we are out of date for caching. For speed
		// we want to use caches, but also want to know when they are out of date.
		// To do this, we bump the age of all objects below us whenever we change
		// anything, so out of date objects won't match anyone's cached age.
		//
		private int[] ages = new int[AGESLOT_MAX];
		private int[] ages_last_read = new int[AGESLOT_MAX];
		private Boolean _replaced = false; // If buffered, whether the advancedBuffer contains this (a distinct copy of the clipboard's Node)

		public bool alwaysLiveAfterLosingChild = false; // <Node> OBJECT FLAG

		#endregion
	}
}
