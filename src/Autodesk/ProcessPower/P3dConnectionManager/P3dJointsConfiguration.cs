using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Autodesk.ProcessPower.DataObjects.Expression;

namespace Autodesk.ProcessPower.P3dConnectionManager
{
  /// <summary><para>Joint configuration object.</para></summary>

  [XmlType("ConnectorsConfiguration", IncludeInSchema = false), Serializable]
  public sealed class P3dJointsConfiguration
  {
    /// <summary>
    /// One serializer serves all calls, since making an XmlSerializer for a type is costly.
    /// </summary>
    internal static XmlSerializer s_serializer = new XmlSerializer(typeof(P3dJointsConfiguration));
    private string m_name;
    private string m_description;
    private P3dJointCollection m_joints;
    private bool m_bPipeBend;

    /// <summary><para>Initializes a new instance of the <see cref="P3dJointsConfiguration"/> class.</para></summary>
    public P3dJointsConfiguration()
    {
      // The pipe to bend weld option is on unless the XML says otherwise.
      m_bPipeBend = true;
      // The collection is created here with a getter but no setter, so the serializer fills this
      // instance in place when loading.
      m_joints = new P3dJointCollection(this);
    }

    /// <summary><para>Sets/Gets the <see cref="P3dJointsConfiguration"/> configuration Name.</para></summary>
    /// <value><para><see cref="System.String"/> configuration name.</para></value>
    [XmlAttribute]
    public string Name
    {
      get { return m_name; }
      set { m_name = value; }
    }

    /// <summary><para>Sets/Gets the <see cref="P3dJointsConfiguration"/> Description.</para></summary>
    /// <value><para><see cref="System.String"/> configuration description</para></value>
    public string Description
    {
      get { return m_description; }
      set { m_description = value; }
    }

    /// <summary><para>Sets/Gets the flag for pipe bend welding option.</para></summary>
    /// <value>
    /// <para><see cref="System.Boolean"/> flag value.</para>
    /// <list type="bullet">
    /// <item>
    /// <term><c>True</c>: Indicates if pipe bend welding is selected.</term>
    /// </item>
    /// <item>
    /// <term><c>False</c>: Indicates if pipe bend welding is not selected.</term>
    /// </item>
    /// </list>
    /// </value>
    public bool ConnectPipeToBendWithWeld
    {
      get { return m_bPipeBend; }
      set { m_bPipeBend = value; }
    }

    /// <summary><para>Serialize configuration data to an <see cref="P3dJointsConfiguration"/> xml file.</para></summary>
    ///
    /// <param name="filename"> Name of the filename.</param>
    public void ToXmlFile(string filename)
    {
      // The writer is closed on both paths, so the file is released even when saving fails.
      StreamWriter xmlwriter = new StreamWriter(filename);
      try
      {
        s_serializer.Serialize(xmlwriter, this);
      }
      finally
      {
        xmlwriter.Close();
      }
    }

    /// <summary><para>Serialize configuration data to an <see cref="P3dJointsConfiguration"/> xml stream.</para></summary>
    ///
    /// <param name="stream"><see cref="System.IO.Stream"/> object blob.</param>
    public void ToXmlStream(Stream stream)
    {
      StreamWriter xmlwriter = new StreamWriter(stream);
      s_serializer.Serialize(xmlwriter, this);
      // Closing the writer also closes the stream passed in, so the caller cannot use it
      // afterwards.
      xmlwriter.Close();
    }

    /// <summary><para>Serializes configuration data to an <see cref="P3dJointsConfiguration"/> xml stream writer.</para></summary>
    ///
    /// <param name="writer"> <see cref="System.IO.StreamWriter"/> writer object.</param>
    public void ToXmlStreamWriter(StreamWriter writer)
    {
      // The writer is not closed or flushed here; the caller owns it.
      s_serializer.Serialize(writer, this);
    }

    /// <summary><para>Deserialize configuration data to an <see cref="P3dJointsConfiguration"/> xml file.</para></summary>
    ///
    /// <param name="filename">Name of the filename.</param>
    ///
    /// <returns><see cref="P3dJointsConfiguration"/> Object.</returns>
    public static P3dJointsConfiguration FromXmlFile(string filename)
    {
      // The reader is closed on both paths, so the file is released even when loading fails.
      StreamReader xmlreader = new StreamReader(filename);
      P3dJointsConfiguration conf = null;
      try
      {
        conf = P3dJointsConfiguration.FromXmlStreamReader(xmlreader);
      }
      catch (Exception e)
      {
        xmlreader.Close();
        // Rethrowing this way resets the stack trace of the exception.
        throw ( e );
      }

      xmlreader.Close();
      return ( conf );
    }

    /// <summary><para>Deserialize configuration data from an <see cref="P3dJointsConfiguration"/> xml stream.</para></summary>
    ///
    /// <param name="stream">Stream object.</param>
    ///
    /// <returns><see cref="P3dJointsConfiguration"/> Object.</returns>
    public static P3dJointsConfiguration FromXmlStream(Stream stream)
    {
      StreamReader xmlreader = new StreamReader(stream);
      P3dJointsConfiguration conf = null;

      try
      {
        conf = P3dJointsConfiguration.FromXmlStreamReader(xmlreader);
      }
      catch (Exception e)
      {
        xmlreader.Close();
        throw ( e );
      }
      // As with the file, closing the reader also closes the stream that was passed in.
      xmlreader.Close();
      return ( conf );
    }

    /// <summary><para>Deserialize configuration data to an <see cref="P3dJointsConfiguration"/> xml stream reader.</para></summary>
    ///
    /// <param name="reader">Stream reader.</param>
    ///
    /// <returns><see cref="P3dJointsConfiguration"/> Object.</returns>
    public static P3dJointsConfiguration FromXmlStreamReader(StreamReader reader)
    {
      return ( (P3dJointsConfiguration) s_serializer.Deserialize(reader) );
    }

    /// <summary>Gets P3d <see cref="P3dJoint"/> collection.</summary>
    /// <value>
    /// The <see cref="P3dJointCollection"/>.
    /// </value>
    public P3dJointCollection Joints { get { return ( m_joints ); } }
  }


  /// <summary>
  /// Connector Configuration class that returns joint configurations when passed two parts
  /// </summary>
  public partial class P3dConnectorsConfiguration
  {
    private P3dJointsConfiguration m_jointsconfiguration;

    /// <summary>
    /// Initializes a new instance of the <see cref="P3dConnectorsConfiguration"/> class.
    /// </summary>
    /// <param name="conf">Configuration data</param>
    public P3dConnectorsConfiguration(P3dJointsConfiguration conf)
    {
      m_jointsconfiguration = conf;
    }

    /// <summary>
    /// Gets the Joints from the joints configuration
    /// </summary>
    /// <returns>P3dJointCollection</returns>
    public P3dJointCollection Joints
    {
      get
      {
        // A connector configuration made with a null configuration gives null here instead of
        // throwing.
        return ( m_jointsconfiguration == null ? null : m_jointsconfiguration.Joints );
      }
    }

    /// <summary>
    /// Finds the joints that connect two parts at the given ports
    /// </summary>
    /// <param name="inpart">Part connected to port 1</param>
    /// <param name="inpname">name of port1</param>
    /// <param name="outpart">part connected to part 2</param>
    /// <param name="outport">name of port 2</param>
    /// <param name="errs">Collected errors</param>
    /// <param name="ndUnits">Nominal diameter units</param>
    /// <returns></returns>
    public unsafe P3dJoint[] FindJoints(PartsRepository.Part inpart, string inpname, PartsRepository.Part outpart, string outport, NativeBlock24C* errs, string ndUnits)
    {
      P3dPartProperties in_p3dpartproperties = inpart.GetP3dPartProperties(inpname);
      P3dPartProperties out_p3dpartproperties = outpart.GetP3dPartProperties(outport);

      // Null, not an empty array, comes back when either part has no properties for the named
      // port.
      if ((in_p3dpartproperties != null) && (out_p3dpartproperties != null))
        return ( FindJoints(in_p3dpartproperties, out_p3dpartproperties, errs, ndUnits) );
      else
        return ( null );
    }

    /// <summary>
    /// Finds the joints that connect two parts by end condition, part type and match conditions
    /// </summary>
    /// <param name="inprops">Properties of part 1 at its port</param>
    /// <param name="outprops">Properties of part 2 at its port</param>
    /// <param name="errs">Collected errors; nothing is written through it</param>
    /// <param name="ndUnits">Nominal diameter units</param>
    /// <returns>The joints that fit, in the index's order; empty when none does</returns>
    public unsafe P3dJoint[] FindJoints(P3dPartProperties inprops, P3dPartProperties outprops, NativeBlock24C* errs, string ndUnits)
    {
      ArrayList found = new ArrayList();
      string inEnd = inprops.GetEndCondition();
      string outEnd = outprops.GetEndCondition();
      // With no configuration set there are no joints to find.
      ArrayList candidates = (Joints == null) ? null : Joints.FindJointsForEndConditions(inEnd, outEnd);

      if (candidates != null)
        foreach (P3dJoint joint in candidates)
        {
          // E1 is the part whose end condition is on side 1 of the joint; inprops where both fit.
          bool inIsE1 = HasItem(joint.EndConditions1, inEnd) && HasItem(joint.EndConditions2, outEnd);
          P3dPartProperties e1 = inIsE1 ? inprops : outprops;
          P3dPartProperties e2 = inIsE1 ? outprops : inprops;

          if ((joint.PartTypes1.Count > 0 && !HasItem(joint.PartTypes1, e1.GetPartType())) ||
              (joint.PartTypes2.Count > 0 && !HasItem(joint.PartTypes2, e2.GetPartType())))
            continue;

          // A match condition that can't be parsed for these parts means the joint does not fit; an
          // optional one is left out then.
          if (!String.IsNullOrEmpty(joint.MatchCondition) && ConditionHolds(joint.MatchCondition, e1, e2, ndUnits) != true)
            continue;
          if (!String.IsNullOrEmpty(joint.OptionalMatchCondition) && ConditionHolds(joint.OptionalMatchCondition, e1, e2, ndUnits) == false)
            continue;

          found.Add(joint);
        }

      return ( (P3dJoint[]) found.ToArray(typeof(P3dJoint)) );
    }

    /// <summary>
    /// Whether the list holds the text, without regard to case
    /// </summary>
    private static bool HasItem(ArrayList list, string text)
    {
      foreach (object item in list)
        if (String.Compare(item.ToString(), text, true) == 0)
          return ( true );

      return ( false );
    }

    /// <summary>
    /// Evaluates a match condition with E1 and E2 standing for the two parts
    /// </summary>
    /// <returns>Whether it holds, or null when it can't be parsed for these parts</returns>
    private static bool? ConditionHolds(string condition, P3dPartProperties e1, P3dPartProperties e2, string ndUnits)
    {
      JointConditionContext ctx = new JointConditionContext(e1, e2, ndUnits);
      try
      {
        return ( PnPQryParser.Parse(condition, new JointProduction(ctx)).executeBExpr(ctx) );
      }
      catch (PnPExpressionException)
      {
        return ( null );
      }
    }

    /// <summary>
    /// Serialize the Join Configurations to Xml file as in filename
    /// </summary>
    /// <param name="filename">Xml file name</param>
    /// @class{referto}
    /// @cmethod{P3dJointsConfiguration,ToXmlFile}
    public void ToXmlFile(string filename)
    {
      // With no configuration set, the save methods do nothing and write no file.
      if (m_jointsconfiguration != null)
        m_jointsconfiguration.ToXmlFile(filename);
    }

    /// <summary>
    /// Serialize the Join Configurations to stream object as in stream
    /// </summary>
    /// <param name="stream">serialization stream</param>
    /// @class{referto}
    /// @cmethod{P3dJointsConfiguration,ToXmlStream}
    public void ToXmlStream(Stream stream)
    {
      if (m_jointsconfiguration != null)
        m_jointsconfiguration.ToXmlStream(stream);
    }

    /// <summary>
    /// Serialize the Join Configurations to a writer object as in writer
    /// </summary>
    /// <param name="writer">serialization stream</param>
    public void ToXmlStreamWriter(StreamWriter writer)
    {
      if (m_jointsconfiguration != null)
        m_jointsconfiguration.ToXmlStreamWriter(writer);
    }

    /// <summary>
    /// Deserializes the Join Configurations from Xml file as in filename
    /// </summary>
    /// <param name="jointsfile">Xml file name</param>
    public static P3dConnectorsConfiguration FromXmlFile(string jointsfile)
    {
      return ( new P3dConnectorsConfiguration(P3dJointsConfiguration.FromXmlFile(jointsfile)) );
    }

    /// <summary>
    /// Deserializes the Join Configurations from stream object as in stream
    /// </summary>
    /// <param name="jointsstream">Deserialization stream</param>
    public static P3dConnectorsConfiguration FromXmlStream(Stream jointsstream)
    {
      return ( new P3dConnectorsConfiguration(P3dJointsConfiguration.FromXmlStream(jointsstream)) );
    }

    /// <summary>
    /// Deserializes the Join Configurations from StreamReader object as in reader
    /// </summary>
    /// <param name="jointsreader">Deserialization reader</param>
    public static P3dConnectorsConfiguration FromXmlStreamReader(StreamReader jointsreader)
    {
      return ( new P3dConnectorsConfiguration(P3dJointsConfiguration.FromXmlStreamReader(jointsreader)) );
    }

    /// <summary>Gets or sets the joints configuration.</summary>
    /// <value>
    /// The joints configuration.
    /// </value>
    /// @class{referto}
    /// @cmethod{P3dJointsConfiguration}
    public P3dJointsConfiguration JointsConfiguration
    {
      get { return ( m_jointsconfiguration ); }

      set { m_jointsconfiguration = value; }
    }
  }
}
