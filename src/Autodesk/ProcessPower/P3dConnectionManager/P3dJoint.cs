using System;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Expression;
using Autodesk.ProcessPower.PartsRepository;

namespace Autodesk.ProcessPower.P3dConnectionManager
{
  /// <summary><para>P3dJoint representing configuration of P3d Joints.</para></summary>
  [XmlType("Joint", IncludeInSchema = false), Serializable]
  public class P3dJoint : IEquatable<P3dJoint>
  {
    private string m_name;
    private string m_description;
    private ArrayList m_endconditions1;
    private ArrayList m_endconditions2;
    private ArrayList m_parttypes1;
    private ArrayList m_parttypes2;
    private string m_matchcondition;
    private string m_optionalmatchcondition;
    /// <summary>
    /// Set by the owning collection on add or insert and cleared on remove; it is not written to
    /// XML.
    /// </summary>
    private P3dJointCollection m_owner;
    private ArrayList m_jelements;
    private ArrayList m_fittings;
    private double m_slopeTolerance;
    private double m_offsetTolerance;

    private PnPQryNode m_bexpr;
    private bool m_bIsImperialMetric;

    /// <summary><para>Initializes a new instance of the <see cref="P3dJoint"/> class.</para></summary>
    public P3dJoint()
    {
      m_name = String.Empty;
      m_description = String.Empty;
      m_endconditions1 = new ArrayList();
      m_endconditions2 = new ArrayList();
      m_parttypes1 = new ArrayList();
      m_parttypes2 = new ArrayList();
      m_matchcondition = String.Empty;
      m_jelements = new ArrayList();
      m_fittings = new ArrayList();
      m_bexpr = null;

      // Set defaults in case nothing is present in the xml file
      m_slopeTolerance = 0;
      m_offsetTolerance = 0;
      m_bIsImperialMetric = false;
    }

    /// <summary><para>Overrides <c>Object.Equals()</c> and Determines if two <see cref="P3dJoint"/> objects are equal.</para></summary>
    ///
    /// <param name="src">The <see cref="System.Object"/> to test for equality.</param>
    ///
    /// <returns>
    /// <para>A <see cref="System.Boolean"/> that indicates if two <see cref="P3dJoint"/> objects are equal.</para>
    /// <list type="bullet">
    /// <item>
    /// <term><c>True</c>: Indicates if two <see cref="P3dJoint"/> objects are equal.</term>
    /// </item>
    /// <item>
    /// <term><c>False</c>: Indicates if two <see cref="P3dJoint"/> objects are not equal.</term>
    /// </item>
    /// </list>
    /// </returns>
    public override bool Equals(object src)
    {
      // Anything that is not a P3dJoint, including null, is unequal.
      if (src is P3dJoint src_joint)
        return Equals(src_joint);
      else
        return (false);
    }

    /// <summary>
    /// Implements a type-specific <see cref="Equals"/> method to verify the
    /// equality of two <see cref="P3dJoint"/> objects.
    /// </summary>
    /// <param name="src">Object to compare for equality to <strong>this.</strong></param>
    /// <returns>True if the list contents and Joint conditions contents are equal
    /// otherwise <strong>False</strong>.</returns>
    public virtual bool Equals(P3dJoint src)
    {
      // Description is compared through the property, so an empty description and one equal to the
      // name compare as the same.
      if (src != null)
        if (m_name == src.m_name && Description == src.Description && m_bIsImperialMetric == src.m_bIsImperialMetric &&
            m_matchcondition == src.m_matchcondition && m_offsetTolerance == src.m_offsetTolerance &&
            m_optionalmatchcondition == src.m_optionalmatchcondition && m_slopeTolerance == src.m_slopeTolerance &&
            CompareLists(m_endconditions1, src.m_endconditions1) &&
            CompareLists(m_endconditions2, src.m_endconditions2) &&
            CompareLists(m_parttypes1, src.m_parttypes1) &&
            CompareLists(m_parttypes2, src.m_parttypes2) &&
            CompareLists(m_jelements, src.m_jelements) &&
            CompareLists(m_fittings, src.m_fittings))
          return (true);

      return (false);
    }

    /// <summary><para>Copy values from <paramref name="src"/>.</para></summary>
    ///
    /// <param name="src"><see cref="P3dJoint"/> Object value to copy.</param>
    ///
    /// <returns>
    /// <para>A <see cref="System.Boolean"/> value that indicates if operation was success.</para>
    /// <list type="bullet">
    /// <item>
    /// <term><c>True</c>: Indicates if the operation was a success.</term>
    /// </item>
    /// <item>
    /// <term><c>False</c>: Indicates if the operation failed.</term>
    /// </item>
    /// </list>
    /// </returns>
    public bool CopyFrom(P3dJoint src)
    {
      if (src == null)
        return (false);

      m_name = src.m_name;
      m_description = src.Description;
      m_bIsImperialMetric = src.m_bIsImperialMetric;
      m_matchcondition = src.m_matchcondition;
      m_offsetTolerance = src.m_offsetTolerance;
      m_optionalmatchcondition = src.m_optionalmatchcondition;
      m_slopeTolerance = src.m_slopeTolerance;
      // The lists are shared with the source rather than copied, so a later edit to either joint's
      // lists shows in both.
      m_endconditions1 = src.m_endconditions1;
      m_endconditions2 = src.m_endconditions2;
      m_parttypes1 = src.m_parttypes1;
      m_parttypes2 = src.m_parttypes2;
      m_jelements = src.m_jelements;
      // The owner is left unchanged, so copying into a joint that sits in a collection keeps it in
      // that collection.
      m_fittings = src.m_fittings;

      return (true);
    }

    /// <summary><para>Sets/Gets joint Name.</para></summary>
    /// <value><para><see cref="System.String"/> joint name.</para></value>
    [XmlAttribute]
    public string Name
    {
      get { return m_name; }
      set { m_name = value; }
    }

    /// <summary><para>Sets/Gets the joint Description.</para></summary>
    /// <value>
    /// <para><see cref="System.String"/> joint description. If the
    /// description has no valid value return the joint Name.</para></value>
    public string Description
    {
      get
      {
        // Both null and empty fall back to the name, so this getter only returns an empty value
        // when the name is empty too.
        if (String.IsNullOrEmpty(m_description))
          return m_name;
        else
          return m_description;
      }
      set { m_description = value; }
    }

    /// <summary><para>Sets/Gets end conditions list for side 1.</para></summary>
    /// <value><para><see cref="ArrayList"/> of end conditions for side 1.</para></value>
    [XmlArray("EndConditions1"), XmlArrayItem("EndCondition", typeof(String))]
    public ArrayList EndConditions1
    {
      get { return m_endconditions1; }
      // Changing the end condition lists of a joint already in a collection does not update the
      // collection's index; remove the joint and add it again.
      set { m_endconditions1 = value; }
    }

    /// <summary><para>Sets/Gets end conditions list for side 2.</para></summary>
    /// <value><para><see cref="ArrayList"/> of end conditions for side 2.</para></value>
    [XmlArray("EndConditions2"), XmlArrayItem("EndCondition", typeof(String))]
    public ArrayList EndConditions2
    {
      get { return m_endconditions2; }
      set { m_endconditions2 = value; }
    }

    /// <summary><para>Sets/Gets part types list for side 1.</para></summary>
    /// <value><para><see cref="ArrayList"/> of part types for side 1.</para></value>
    [XmlArray("PartTypes1"), XmlArrayItem("PartType", typeof(String))]
    public ArrayList PartTypes1
    {
      get { return m_parttypes1; }
      set { m_parttypes1 = value; }
    }

    /// <summary><para>Sets/Gets part types list for side 2.</para></summary>
    /// <value><para><see cref="ArrayList"/> of part types for side 2.</para></value>
    [XmlArray("PartTypes2"), XmlArrayItem("PartType", typeof(String))]
    public ArrayList PartTypes2
    {
      get { return m_parttypes2; }
      set { m_parttypes2 = value; }
    }

    /// <summary><para>Sets/Gets the match condition string.</para></summary>
    /// <value><para><see cref="System.String"/> condition string.</para></value>
    public string MatchCondition
    {
      get { return m_matchcondition; }
      set { m_matchcondition = value; }
    }

    /// <summary><para>Sets/Gets the optional match condition string.</para></summary>
    /// <value><para><see cref="System.String"/> condition string.</para></value>
    public string OptionalMatchCondition
    {
      get { return m_optionalmatchcondition; }
      set { m_optionalmatchcondition = value; }
    }

    /// <summary><para>Sets/Gets the <see cref="P3dJointCollection"/> owner.</para></summary>
    /// <value><para><see cref="P3dJointCollection"/> Object.</para></value>
    [XmlIgnore]
    public P3dJointCollection Owner
    {
      get { return m_owner; }
      set { m_owner = value; }
    }

    /// <summary><para>Gets the joint element list.</para></summary>
    /// <value><para><see cref="ArrayList"/> of <see cref="P3dJointElement"/> objects.</para></value>
    /// <remarks>The Joint element list holds the joints that would be returned
    /// when the joint match conditions are true for the two parts that are being matched.</remarks>
    [XmlArray("JointElements"), XmlArrayItem("JointElement", typeof(P3dJointElement))]
    public ArrayList JointElements
    {
      get { return m_jelements; }
      set { m_jelements = value; }
    }

    /// <summary><para>Gets the fittings element list.</para></summary>
    /// <value><para><see cref="ArrayList"/> of <see cref="P3dJointElement"/> objects.</para></value>
    /// <remarks>The Fiiting element list holds the jointelements representing the ccomponents
    /// that are required between two parts being connected.</remarks>
    [XmlArray("FittingElements"), XmlArrayItem("FittingElement", typeof(P3dJointElement))]
    public ArrayList FittingElements
    {
      get { return m_fittings; }
      set { m_fittings = value; }
    }

    /// <summary><para>Sets/Gets the slope tolerance value.</para></summary>
    /// <value><para><see cref="System.Double"/> tolerance.</para></value>
    public double SlopeTolerance
    {
      get { return m_slopeTolerance; }
      set { m_slopeTolerance = value; }
    }

    /// <summary><para>Sets/Gets the offset tolerance value.</para></summary>
    /// <value><para><see cref="System.Double"/> tolerance.</para></value>
    public double OffsetTolerance
    {
      get { return m_offsetTolerance; }
      set { m_offsetTolerance = value; }
    }

    /// <summary><para>Sets/Gets the flag for imperial metric option.</para></summary>
    /// <value>
    /// <para><see cref="System.Boolean"/> flag value.</para>
    /// <list type="bullet">
    /// <item>
    /// <term><c>True</c>: Indicates if imperial metric is selected.</term>
    /// </item>
    /// <item>
    /// <term><c>False</c>: Indicates if imperial metric is not selected.</term>
    /// </item>
    /// </list>
    /// </value>
    public bool IsImperialMetric
    {
      get { return m_bIsImperialMetric; }
      set { m_bIsImperialMetric = value; }
    }

    /// <summary>
    /// Equal counts plus every item of the first list matched by an item of the second that matches
    /// no other, so ["A","A"] and ["A","B"] differ; the order does not matter.
    /// </summary>
    public static bool CompareLists(ArrayList sList, ArrayList tList)
    {
      // Two empty lists skip the loop and compare equal because found starts as true.
      if (sList.Count != tList.Count)
        return false;

      else
      {
        bool found = true;
        ArrayList unmatched = new ArrayList(tList);

        foreach (object item in sList)
        {
          found = false;
          var scondition = item as String;
          var elementCondition = item as P3dJointElement;

          foreach (object titem in unmatched)
          {
            // Items that are neither strings nor joint elements are never found, so any such item
            // makes the lists unequal.
            if (scondition != null)
            {
              // String matching is exact and case sensitive, unlike the end condition index.
              if (scondition.Equals(titem))
              {
                found = true;
                unmatched.Remove(titem);
                break;
              }
            }
            else if (elementCondition != null)
            {
              if (elementCondition.Equals(titem))
              {
                found = true;
                unmatched.Remove(titem);
                break;
              }
            }
          }

          if (found) continue;

          // Stop at the first item with no match; found stays false and is returned.
          break;
        }

        return found;
      }
    }
  }
}
