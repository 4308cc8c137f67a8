using System;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.P3dConnectionManager
{
  /// <summary><para>Provides a <see cref="T:System.Collections.Generic.KeyValuePair{String,String}"/> instance that can be used to perform insertion, lookup, and removal operations on a <see cref="T:System.Collections.Generic.Dictionary{TKey,TValue}"/> instance.</para></summary>
  public class P3dStringPairComparer : IEqualityComparer<KeyValuePair<string, string>>
  {
    /// <summary>
    /// One shared instance, since the comparer holds no state.
    /// </summary>
    private static P3dStringPairComparer s_comparer = new P3dStringPairComparer();

    /// <summary><para>Indicates whether a pair of <see cref="System.String"/> objects are equal.</para></summary>
    ///
    /// <param name="pair1">
    /// <para>The first in <see cref="T:System.Collections.Generic.KeyValuePair{String,String}"/> object.</para>
    /// <para><see cref="T:System.Collections.Generic.KeyValuePair{String,String}"/> object, where String is the type of key and value.</para>
    /// </param>
    /// <param name="pair2">
    /// <para>The second in <see cref="T:System.Collections.Generic.KeyValuePair{String,String}"/> object.</para>
    /// <para><see cref="T:System.Collections.Generic.KeyValuePair{String,String}"/> object, where String is the type of key and value.</para>
    /// </param>
    ///
    /// <returns>
    /// <para>A <see cref="System.Boolean"/> value indicating whether the two objects are equal.</para>
    /// <list type="bullet">
    /// <item>
    /// <term><c>True</c>: Indicates that they are equal.</term>
    /// </item>
    /// <item>
    /// <term><c>False</c>: Indicates that they are not equal.</term>
    /// </item>
    /// </list>
    /// </returns>
    public virtual bool Equals(KeyValuePair<string, string> pair1, KeyValuePair<string, string> pair2)
    {
      // A pair matches in either order and without regard to case, so ("BV","FL") and ("fl","bv")
      // are the same key; this lets the end condition index answer for two parts whichever side
      // each is on.
      if (((string.Compare(pair1.Key, pair2.Key, true) == 0) && (string.Compare(pair1.Value, pair2.Value, true) == 0)) || ((string.Compare(pair1.Key, pair2.Value, true) == 0) && (string.Compare(pair1.Value, pair2.Key, true) == 0)))
        return ( true );

      return ( false );
    }

    /// <summary><para>Returns the hash code created, using the combination of hash codes for a KeyValuePair, where String is the type of key and value.</para></summary>
    /// <param name="pair">
    /// <para>This is the in <see cref="T:System.Collections.Generic.KeyValuePair{String,String}"/> object, where String is the type of key and value, that contains the value to use as source for generating the hash code.</para>
    /// </param>
    ///
    /// <returns>
    /// <para>A hash code for this object.</para>
    /// <para><see cref="System.Int32"/> value.</para>
    /// </returns>
    public virtual int GetHashCode(KeyValuePair<string, string> pair)
    { return StringComparer.CurrentCultureIgnoreCase.GetHashCode(pair.Key) + StringComparer.CurrentCultureIgnoreCase.GetHashCode(pair.Value); }

    /// <summary><para>Gets the instance of KeyValuePair comparer.</para></summary>
    /// <value>
    /// <para>The instance of KeyValuePair comparer.</para>
    /// <para><see cref="P3dStringPairComparer"/>.</para>
    /// </value>
    public static P3dStringPairComparer Default { get { return ( s_comparer ); } }
  }
}
