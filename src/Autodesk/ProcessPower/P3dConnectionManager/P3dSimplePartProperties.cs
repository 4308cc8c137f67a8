using System;
using System.Collections.Generic;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;

namespace Autodesk.ProcessPower.P3dConnectionManager
{
  /// <summary>
  /// Simple Part Properties class that allows direct setting of part and port properties
  /// </summary>
  public partial class P3dSimplePartProperties : P3dPartProperties
  {
    /// <summary>
    /// The repository is used for property definitions only; the part and port values come from the
    /// two dictionaries below.
    /// </summary>
    private PartsRepository.PartsRepository partsRepository;
    private readonly Dictionary<string, object> partProps = null;
    private readonly Dictionary<string, object> portProps = null;
    private string m_partType;

    /// <summary>
    /// Initializes a new instance of the <see cref="P3dSimplePartProperties"/> class
    /// </summary>
    /// <param name="partsRepository">Repository that defines the properties</param>
    /// <param name="partType">Part type</param>
    /// <param name="partProps">Part property values by name</param>
    /// <param name="portProps">Port property values by name</param>
    public P3dSimplePartProperties(PartsRepository.PartsRepository partsRepository, string partType, Dictionary<string, object> partProps, Dictionary<string, object> portProps)
    {
      this.partsRepository = partsRepository;
      m_partType = partType;
      this.partProps = partProps;
      this.portProps = portProps;
    }

    /// <summary>
    /// Retrieves the Part type
    /// </summary>
    /// <returns>Part type</returns>
    public override string GetPartType()
    {
      return ( m_partType );
    }

    /// <summary>
    /// Gets the Part property definition
    /// </summary>
    /// <param name="propname">Property name</param>
    /// <returns>PnPColumn</returns>
    public override PnPColumn GetPartPropertyDefinition(string propname)
    {
      PnPColumn column = partsRepository.GetPartColumn(GetPartType(), propname);

      // A spec name column is not always defined for the part type, so a 255 character string
      // column is made up for it rather than returning null.
      if ((String.Compare (propname, P3dConstants.AcPp3dGetSpecNamePropertyName(), true) == 0) &&
          (column == null))
        return new PnPColumn (
          propname,
          typeof (string),
          255);

      // Null here means the repository has no column of that name for this part type.
      return ( column );
    }

    /// <summary>
    /// Gets the Port property definition
    /// </summary>
    /// <param name="propname">Property name</param>
    /// <returns>PnPColumn</returns>
    public override PnPColumn GetPortPropertyDefinition(string propname)
    {
      return ( partsRepository.GetPortColumn(propname) );
    }

    /// <summary>
    /// Gets the part property value
    /// </summary>
    /// <param name="propname">Property name</param>
    /// <returns>Property value</returns>
    public override object GetPartProperty(string propname)
    {
      object propvalue = null;

      // A property that was never set reads as null, the same as a property set to null.
      if (partProps.TryGetValue(propname, out propvalue))
        return ( propvalue );
      else
        return ( null );
    }

    /// <summary>
    /// Gets the port property value
    /// </summary>
    /// <param name="propname">Property name</param>
    /// <returns>Property value</returns>
    public override object GetPortProperty(string propname)
    {
      object propvalue = null;

      if (portProps.TryGetValue(propname, out propvalue))
        return ( propvalue );
      else
        return ( null );
    }

    /// <summary>
    /// Gets the port end condition
    /// </summary>
    /// <returns>End condition</returns>
    public override string GetEndCondition()
    {
      object propvalue = null;

      // The end condition is read from the port's "EndType" value; when it is missing the result
      // is an empty string, never null.
      if (portProps.TryGetValue("EndType", out propvalue))
        return ( propvalue.ToString() );
      else
        return ( "" );
    }

    /// <summary>
    /// Gets the Nominal diameter of the port
    /// </summary>
    /// <returns>The NominalDiameter set as the port's "NominalDiameter" value, or null</returns>
    public override NominalDiameter GetNominalDiameter()
    {
      return ( GetPortProperty("NominalDiameter") as NominalDiameter );
    }
  }
}
