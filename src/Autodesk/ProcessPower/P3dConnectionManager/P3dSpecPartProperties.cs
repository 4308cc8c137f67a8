using System.Xml.Serialization;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.P3dConnectionManager
{
  /// <summary>
  /// Spec based Part Properties class that retrieves part properties from a part in a Spec
  /// </summary>
  public class P3dSpecPartProperties : P3dPartProperties
  {
    private PartsRepository.Part m_part;
    private PartsRepository.Port m_port;

    /// <summary>
    /// Initializes a new instance of the <see cref="P3dSpecPartProperties"/> class
    /// </summary>
    /// <param name="part">Catalogue part</param>
    /// <param name="port">Port of the part</param>
    public P3dSpecPartProperties(PartsRepository.Part part, PartsRepository.Port port)
    {
      m_part = part;
      m_port = port;
    }

    /// <summary>
    /// Retrieves the part type
    /// </summary>
    /// <returns>Part type</returns>
    public override string GetPartType()
    {
      // Everything in this class reads through the catalogue part and port, so both must be set
      // before any getter is called.
      return ( m_part.PartType );
    }

    /// <summary>
    /// Gets the Part property definition
    /// </summary>
    /// <param name="propname">Property name</param>
    /// <returns>PnPColumn</returns>
    public override PnPColumn GetPartPropertyDefinition(string propname)
    {
      // The column is looked up under this part's own type, so the same property name can resolve
      // differently for other part types.
      return ( m_part.Repository.GetPartColumn(m_part.PartType, propname) );
    }

    /// <summary>
    /// Gets the Port property definition
    /// </summary>
    /// <param name="propname">Property name</param>
    /// <returns>PnPColumn</returns>
    public override PnPColumn GetPortPropertyDefinition(string propname)
    {
      return ( m_part.Repository.GetPortColumn(propname) );
    }

    /// <summary>
    /// Gets the part property value
    /// </summary>
    /// <param name="propname">Property name</param>
    /// <returns>Property value</returns>
    public override object GetPartProperty(string propname)
    {
      // Values come straight from the part indexer, so names follow whatever rules that indexer
      // uses.
      return m_part[propname];
    }

    /// <summary>
    /// Gets the port property value
    /// </summary>
    /// <param name="propname">Property name</param>
    /// <returns>Property value</returns>
    public override object GetPortProperty(string propname)
    {
      // Port values are read from the single port this object holds, not from the whole part.
      return m_port[propname];
    }

    /// <summary>
    /// Gets the port end condition
    /// </summary>
    /// <returns>End condition</returns>
    public override string GetEndCondition()
    {
      // This is the key used against the joint index in P3dJointCollection, so it must match the
      // strings written in EndConditions1 and EndConditions2.
      return ( m_port.EndCondition );
    }

    /// <summary>
    /// Gets the Nominal diameter of the port
    /// </summary>
    /// <returns>NominalDiameter</returns>
    /// @class{referto}
    /// @cmethod{Autodesk.ProcessPower.PartsRepository.Port,P:Autodesk.ProcessPower.PartsRepository.Port.NominalDiameter}
    public override PartsRepository.NominalDiameter GetNominalDiameter()
    {
      return ( m_port.NominalDiameter );
    }
  }

  /// <summary>
  /// Gets the part properties of catalogue parts
  /// </summary>
  public static class P3dPartExtensions
  {
    /// <summary>
    /// Gets the properties of a part at one of its ports
    /// </summary>
    /// <param name="part">Catalogue part</param>
    /// <param name="portName">Port name</param>
    /// <returns>P3dSpecPartProperties, or null when the part has no such port</returns>
    public static P3dSpecPartProperties GetP3dPartProperties(this PartsRepository.Part part, string portName)
    {
      PartsRepository.Port port = part.GetPort(portName);
      if (port == null)
        return ( null );

      return ( new P3dSpecPartProperties(part, port) );
    }
  }
}
