using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Expression;
using Autodesk.ProcessPower.PartsRepository;

namespace Autodesk.ProcessPower.P3dConnectionManager
{
  /// <summary><para>Joint collection object for Joints.</para></summary>
  [Serializable]
  public class P3dJointCollection : ICollection<P3dJoint>
  {
    /// <summary>
    /// The list keeps order and positions; the name map and end condition index below must be kept
    /// in step with it on every add, insert and remove.
    /// </summary>
    private ArrayList m_items;

    private Dictionary<string, P3dJoint> m_itemnamemap;
    /// <summary>
    /// Each key is an unordered, case insensitive pair of end conditions, and each value lists the
    /// joints that name that pair.
    /// </summary>
    private Dictionary<KeyValuePair<string, string>, ArrayList> m_econdindex;
    private P3dJointsConfiguration m_conf;

    /// <summary><para>Initializes a new instance of the <see cref="P3dJointCollection"/> class.</para></summary>
    ///
    /// <param name="conf"><see cref="P3dJointsConfiguration"/> that owns the collection.</param>
    public P3dJointCollection(P3dJointsConfiguration conf)
    {
      m_items = new ArrayList();
      m_econdindex =
        new Dictionary<KeyValuePair<string, string>, ArrayList>(P3dStringPairComparer.Default);
      // Names are unique without regard to case, so "Weld" and "weld" cannot both be added.
      m_itemnamemap = new Dictionary<string, P3dJoint>(StringComparer.InvariantCultureIgnoreCase);
      m_conf = conf;
    }

    /// <summary><para>Initializes a new instance of the <see cref="P3dJointCollection"/> class.</para></summary>
    public P3dJointCollection()
    {
      m_items = new ArrayList();
      m_econdindex =
       new Dictionary<KeyValuePair<string, string>, ArrayList>(P3dStringPairComparer.Default);
      m_itemnamemap = new Dictionary<string, P3dJoint>(StringComparer.InvariantCultureIgnoreCase);
      m_conf = null;
    }

    /// <summary>
    /// Gets a value that is the number of elements contained by this collection.
    /// </summary>
    public virtual int Count { get { return ( m_items.Count ); } }

    /// <summary>
    /// Gets a value that indicates if this collection will allow modifications.
    /// </summary>
    public virtual bool IsReadOnly { get { return ( false ); } }

    /// <summary>
    /// Adds a new element to the end of the collection.
    /// </summary>
    /// <param name="item">Value to add to the collection.</param>
    public virtual void Add(P3dJoint item)
    {
      // The duplicate check comes first so that a rejected joint leaves all three structures
      // untouched.
      if (m_itemnamemap.ContainsKey(item.Name))
        throw new Exception("Joint already exists");

      m_items.Add(item);
      m_itemnamemap.Add(item.Name, item);
      this.AddToECIndex(item);
      // The owner is set last, after the joint is in every structure.
      item.Owner = this;
    }

    /// <summary>
    /// Inserts a new element at the specified index.
    /// </summary>
    /// <param name="index">The location to insert the new item.</param>
    /// <param name="item">Value to insert into the collection.</param>
    public virtual void Insert(int index, P3dJoint item)
    {
      if (m_itemnamemap.ContainsKey(item.Name))
        throw new Exception("Joint already exists");

      // An index equal to Count is allowed and appends to the end.
      if ((index >= 0) && (index <= m_items.Count))
      {
        m_items.Insert(index, item);
        m_itemnamemap.Add(item.Name, item);
        this.AddToECIndex(item);
        item.Owner = this;
      }
      else
        throw new Exception("Invalid index");
    }

    /// <summary>
    /// Removes all items from the collection.
    /// </summary>
    public virtual void Clear()
    {
      if (this.Count > 0)
        do
        {
          // Removing through Remove keeps the name map and index in step; it always takes the
          // first item because the list shifts down after each removal.
          this.Remove(this[0]);
        } while (this.Count > 0);
    }

    /// <summary><para>Indicates if the the collection contains a Joint with a specified Name.</para></summary>
    ///
    /// <param name="name">Type of joint</param>
    ///
    /// <returns>
    /// <para>A <see cref="System.Boolean"/> value indicating whether the list of items contains a specific item.</para>
    /// <list type="bullet">
    /// <item>
    /// <term><c>True</c>: Indicates that the specified item is present in the list.</term>
    /// </item>
    /// <item>
    /// <term><c>False</c>: Indicates that the specified item is not present in the list.</term>
    /// </item>
    /// </list>
    /// </returns>
    public bool Contains(string name) { return ( m_itemnamemap.ContainsKey(name) ); }

    /// <summary><para>Indicates if the the collection contains a Joint matching two conditions.</para></summary>
    ///
    /// <param name="end1">The end1.</param>
    /// <param name="end2">The end2.</param>
    ///
    /// <returns>
    /// <para>A <see cref="System.Boolean"/> value indicating whether the list of items contains a specific item.</para>
    /// <list type="bullet">
    /// <item>
    /// <term><c>True</c>: Indicates that the specified item is present in the list.</term>
    /// </item>
    /// <item>
    /// <term><c>False</c>: Indicates that the specified item is not present in the list.</term>
    /// </item>
    /// </list>
    /// </returns>
    public bool Contains(string end1, string end2)
    {
      // Order and case of the two conditions do not matter here, as the index uses
      // P3dStringPairComparer.
      return (m_econdindex.ContainsKey(new KeyValuePair<string, string>(end1, end2)));
    }
    /// <summary>
    /// Indicates if the the collection contains a specific value.
    /// </summary>
    public virtual bool Contains(P3dJoint item) { return ( m_items.Contains(item) ); }

    /// <summary>
    /// Copies the collection items to an array.
    /// </summary>
    /// <param name="arr">Destination array.</param>
    /// <param name="startAt">Index to start copying into.</param>
    public virtual void CopyTo(P3dJoint[] arr, int startAt)
    {
      if (arr == null)
        throw (new ArgumentNullException());
      if (startAt < 0)
        throw (new ArgumentOutOfRangeException());

      // The target must hold every item from startAt on; for example 3 joints at startAt 2 need an
      // array of at least 5.
      if ((arr.Rank == 1) && (startAt <= arr.Length) && ((this.Count + startAt) <= arr.Length))
      {
        int x = 0;
        foreach (P3dJoint item in this)
        {
          arr[x + startAt] = item;
          x++;
        }
      }
      else
        throw (new ArgumentException());
    }

    /// <summary>
    /// Remove the object with the name specified.
    /// </summary>
    /// <param name="name">Name of the joint.</param>
    /// <returns>
    /// <para>A <see cref="System.Boolean"/> value indicating whether the item was successfully removed from the collection.</para>
    /// <list type="bullet">
    /// <item>
    /// <term><c>True</c>: Indicates that the item was successfully removed.</term>
    /// </item>
    /// <item>
    /// <term><c>False</c>: Indicates that the item was not successfully removed.</term>
    /// </item>
    /// </list>
    /// </returns>
    public bool Remove(string name)
    {
      // The name lookup ignores case, so the item found here can have a name spelled differently
      // from the argument.
      if (m_itemnamemap.ContainsKey(name))
      {
        P3dJoint item = this[name];
        m_items.Remove(item);
        m_itemnamemap.Remove(name);

        RemoveFromECIndex(item);
        item.Owner = null;

        return ( true );
      }
      else
        return ( false );
    }

    /// <summary>
    /// Removes the specified joint from the collection.
    /// </summary>
    /// <param name="item">Joint to remove.</param>
    /// <returns>
    /// <para>A <see cref="System.Boolean"/> value indicating whether the item was successfully removed from the collection.</para>
    /// <list type="bullet">
    /// <item>
    /// <term><c>True</c>: Indicates that the item was successfully removed.</term>
    /// </item>
    /// <item>
    /// <term><c>False</c>: Indicates that the item was not successfully removed.</term>
    /// </item>
    /// </list>
    /// </returns>
    public virtual bool Remove(P3dJoint item)
    {
      // The presence check goes by the joint list, which uses the joint's own Equals, so an equal
      // but separate joint can be found.
      if (!this.Contains(item))
        return ( false );

      m_items.Remove(item);
      // The name map is keyed by name, so this removes whatever joint holds that name.
      m_itemnamemap.Remove(item.Name);
      this.RemoveFromECIndex(item);
      item.Owner = null;

      return ( true );
    }

    /// <summary>
    /// Returns an enumerator for this collection.
    /// </summary>
    public virtual IEnumerator<P3dJoint> GetEnumerator() { return ( new P3dJointCollectionEnumerator(this) ); }

    /// <summary>
    /// Seeks the with the name specified.
    /// </summary>
    /// <value>The join.</value>
    /// <param name="name">Name of the join to seek.</param>
    /// <returns><see cref="P3dJoint"/> found with the joint Name specified.</returns>
    public virtual P3dJoint this[string name] { get { return ( m_itemnamemap[name] ); } }

    /// <summary>
    /// Gets the joint at the specified index.
    /// </summary>
    public virtual P3dJoint this[int index] { get { return ( (P3dJoint) m_items[index] ); } }

    /// <summary><para>Finds the joints with ec1 and ec2 configurations.</para></summary>
    ///
    /// <param name="ec1">End condition of part1.</param>
    /// <param name="ec2">End condition of part2.</param>
    ///
    /// <returns><see cref="ArrayList"/> of Joints with that condition or <strong>null</strong>.</returns>
    public ArrayList FindJointsForEndConditions(string ec1, string ec2)
    {
      KeyValuePair<string, string> key = new KeyValuePair<string, string>(ec1, ec2);
      ArrayList items = null;
      // Null, not an empty list, means no joint is indexed for the pair; the list returned is the
      // live index entry, so changing it changes the index.
      if (m_econdindex.TryGetValue(key, out items))
        return items;
      else
        return null;
    }

    internal virtual IEnumerator GetNonGenericEnumerator()
    {
      return this.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetNonGenericEnumerator();
    }

    /// <summary>
    /// This walks the joint's current end conditions, so it only finds its entries if those lists
    /// have not changed since the joint was added.
    /// </summary>
    internal bool RemoveFromECIndex(P3dJoint item)
    {
      ArrayList econditions = null;
      bool ret = false;
      foreach (object cond1 in item.EndConditions1)
      {
        foreach (object cond2 in item.EndConditions2)
        {
          string econdition2 = cond2.ToString();
          string econdition1 = cond1.ToString();

          KeyValuePair<string, string> key = new KeyValuePair<string, string>(econdition1, econdition2);
          if (m_econdindex.TryGetValue(key, out econditions))
          {
            econditions.Remove(item);
            // Empty entries are dropped so that Contains for a pair turns false once its last
            // joint goes.
            if (econditions.Count == 0)
              m_econdindex.Remove(key);
            ret = true;
          }
        }
      }

      return (ret);
    }

    /// <summary>
    /// One entry is made for every pairing of a side 1 condition with a side 2 condition; 2
    /// conditions on side 1 and 3 on side 2 give 6 pairs, and a joint with either list empty is
    /// never indexed.
    /// </summary>
    internal void AddToECIndex(P3dJoint item)
    {
      ArrayList econditions = null;
      foreach (object cond1 in item.EndConditions1)
      {
        foreach (object cond2 in item.EndConditions2)
        {
          string econdition1 = cond1.ToString();
          string econdition2 = cond2.ToString();

          KeyValuePair<string, string> key = new KeyValuePair<string, string>(econdition1, econdition2);
          if (!m_econdindex.TryGetValue(key, out econditions))
          {
            econditions = new ArrayList();
            m_econdindex.Add(key, econditions);
          }
          // The same joint can reach one key twice, for example through (A,B) and (B,A), and is
          // kept only once.
          if (!econditions.Contains(item))
            econditions.Add(item);
        }
      }
    }
  }

  ///
  /// <summary>
  /// <para>Defines an enumerator for a JoinCollection object.</para>
  /// <para>The class that implements IEnumerator for JoinCollection objects.</para>
  /// <para>Outside this namespace, an instance of this class is handled only via the interface IEnumerator.</para>
  /// </summary>
  public class P3dJointCollectionEnumerator : IEnumerator<P3dJoint>
  {
    /// <summary/>
    public P3dJointCollection m_coll;
    /// <summary/>
    public int m_pos;

    internal P3dJointCollectionEnumerator(P3dJointCollection coll)
    {
      m_coll = coll;
      m_pos = -1;
    }

    /// <summary>
    /// Gets a value that is the item at the current position.
    /// </summary>
    public virtual P3dJoint Current
    {
      get
      {
        // Current is invalid before the first MoveNext and after the end; it reads by position, so
        // changing the collection during enumeration can skip or repeat joints.
        if (m_pos >= 0)
        {
          if (m_pos < m_coll.Count)
            return ( m_coll[m_pos] );
          else
            throw new InvalidOperationException();
        }
        else
          throw new InvalidOperationException();
      }
    }

    /// <summary>
    /// <para>Moves the <see cref="P3dJointCollectionEnumerator"/> to the next element of the collection.</para>
    /// </summary>
    /// <returns>
    /// <para>A <see cref="System.Boolean"/> value indicating whether advancing to the next position succeed.</para>
    /// <list type="bullet">
    /// <item>
    /// <term><c>True</c>: Indicates it advanced successfully to the next item.</term>
    /// </item>
    /// <item>
    /// <term><c>False</c>: Indicates that the method tried to advance past the last item.</term>
    /// </item>
    /// </list>
    /// </returns>

    public virtual bool MoveNext()
    {
      m_pos++;
      return ( m_pos < m_coll.Count );
    }

    /// <summary>
    /// Restarts the enumeration.
    /// </summary>
    public virtual void Reset() { m_pos = -1; }
    object IEnumerator.Current { get { return ( Current ); } } 

    /// <summary>
    /// Releases the enumerator.
    /// </summary>
    public void Dispose() { }
  }
}
