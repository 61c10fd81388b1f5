/*
 * Maps names to game objects, keeping two parallel serialized arrays, Names and Refs, in step with
 * a lookup dictionary built from them. Init builds the dictionary lazily on the first indexer read
 * or write or on enumeration. Until then Remove and ChangeName do nothing, and Add only grows the
 * arrays, which Init later picks up. Indexer writes replace an existing entry in both places or
 * append a new one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace SolriVio.Client.Olympus
{

	public class GameObjectRef : MonoBehaviour,System.Collections.IEnumerable, System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, GameObject>>
	{
		// public members

		public GameObject[] Refs;

		public string[] Names;

		// private members

		private Dictionary<string, GameObject> refMaps;
        
		// public methods
		System.Collections.IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		// unity methods
		public void Awake() 
		{

		}

		public void Init()
		{
			int length = Refs != null ? Refs.Length : 0;
			refMaps = new Dictionary<string, GameObject>(length);
			for (int i = 0; i < length; ++i)
			{
				// Names must have at least Refs.Length unique, non-null entries, since
				// Dictionary.Add throws on a duplicate or null key.
				refMaps.Add(Names[i], Refs[i]);
			}
		}
        
		public GameObject this[string key] 
		{
			get 
			{
				// The first read builds the map; before that, Remove sees nothing.
				if (null == refMaps)
				{
					Init();
				}
				if (null != refMaps && refMaps.ContainsKey(key)) 
				{
					return refMaps[key];
				}
				return null;
			}
			set 
			{

				if (null == refMaps)
				{
					// Before the first write the map is built from the serialized arrays.
					Init();
				}

				if (refMaps.ContainsKey(key)) 
				{
					// The key's position in Names is found again so the array slot is replaced
					// too.
					int pos = System.Array.IndexOf(Names, key);
					if (pos != -1) 
					{
						refMaps[key] = value;
						Refs[pos] = value;
					}
				} 
				else 
				{
					int nameLength = Names != null ? Names.Length : 0;
					int refLength = Refs != null ? Refs.Length : 0;
					// Grows both arrays by one slot; old entries are copied only when both arrays
					// exist.
					var newNames = new string[nameLength + 1];
					var newRefs = new GameObject[refLength + 1];
					if (Names != null && Refs != null) 
					{
						System.Array.Copy(Names, newNames, nameLength);
						System.Array.Copy(Refs, newRefs, refLength);
					}

					newNames[nameLength] = key;
					newRefs[refLength] = value;
					refMaps.Add(key, value);
					Names = newNames;
					Refs = newRefs;                    
				}

			}
		}
        
		public System.Collections.Generic.IEnumerator<KeyValuePair<string, GameObject>> GetEnumerator() 
		{
			// Builds the map on first use, like the indexer.
			if (null == refMaps)
			{
				Init();
			}
			return refMaps.GetEnumerator();
		}
        
		public void Remove(string key) 
		{
			if (null == refMaps || !refMaps.ContainsKey(key)) 
			{
				return;
			}
			if (Names == null || Names.Length <= 0 || Refs == null || Refs.Length <= 0)
			{
				return;
			}

			int pos = System.Array.IndexOf(Names, key);
			if (pos == -1) 
			{
				return;
			}

			var newNames = new string[Names.Length - 1];
			var newRefs = new GameObject[Refs.Length - 1];
			// Example: removing position 1 from [a, b, c] copies a, then copies c into position 1,
			// giving [a, c].
			System.Array.Copy(Names, 0, newNames, 0, pos);
			System.Array.Copy(Refs, 0, newRefs, 0, pos);
			// The tail copy is skipped when the removed entry was last.
			if (pos < Names.Length - 1) 
			{
				System.Array.Copy(Names, pos + 1, newNames, pos, Names.Length - pos - 1);
				System.Array.Copy(Refs, pos + 1, newRefs, pos, Refs.Length - pos - 1);
			}
			refMaps.Remove(key);
			Names = newNames;
			Refs = newRefs;
		}
        
		public void ChangeName(string oldName, string newName) 
		{
			if (null == refMaps || !refMaps.ContainsKey(oldName)) 
			{
				return;
			}
			if (Names == null || Names.Length <= 0)
			{
				return;
			}
			int pos = System.Array.IndexOf(Names, oldName);
			if (pos == -1) 
			{
				return;
			}
			GameObject go = refMaps[oldName];

			refMaps.Remove(oldName);
			// newName must not already be a key, since Add throws on a duplicate. Refs stays as it
			// is because the object doesn't change.
			refMaps.Add(newName, go);
			Names[pos] = newName;
		}
        
		public void Add(string name, GameObject go) 
		{
			int nameLength = Names != null ? Names.Length : 0;
			int refLength = Refs != null ? Refs.Length : 0;
			var newNames = new string[nameLength + 1];
			var newRefs = new GameObject[refLength + 1];
			if (Names != null && Refs != null) 
			{
				System.Array.Copy(Names, newNames, nameLength);
				System.Array.Copy(Refs, newRefs, refLength);
			}
			newNames[nameLength] = name;
			newRefs[refLength] = go;
			// The map entry is set by assignment, so an existing name points to the new object,
			// while the arrays still gain a new slot.
			if (null != refMaps && null != name)
			{
				refMaps[name] = go;
			}
			Names = newNames;
			Refs = newRefs;
		}

	}

}
