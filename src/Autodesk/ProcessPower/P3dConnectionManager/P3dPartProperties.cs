using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;

namespace Autodesk.ProcessPower.P3dConnectionManager
{
  /// <summary>
  /// Part Properties abstract class will return part properties
  /// </summary>
  public abstract class P3dPartProperties
  {
    /// <summary>
    /// Gets the part type
    /// </summary>
    /// <returns>Part type</returns>
    public abstract string GetPartType();

    /// <summary>
    /// Gets the Part property definition
    /// </summary>
    /// <param name="propname">Property name</param>
    /// <returns>PnPColumn</returns>
    public abstract PnPColumn GetPartPropertyDefinition(string propname);

    /// <summary>
    /// Gets the Port property definition
    /// </summary>
    /// <param name="propname">Property name</param>
    /// <returns>PnPColumn</returns>
    public abstract PnPColumn GetPortPropertyDefinition(string propname);

    /// <summary>
    /// Gets the part property value
    /// </summary>
    /// <param name="propname">Property name</param>
    /// <returns>Property value</returns>
    public abstract object GetPartProperty(string propname);

    /// <summary>
    /// Gets the port property value
    /// </summary>
    /// <param name="propname">Property name</param>
    /// <returns>Property value</returns>
    public abstract object GetPortProperty(string propname);

    /// <summary>
    /// Gets the port end condition
    /// </summary>
    /// <returns>End condition</returns>
    public abstract string GetEndCondition();

    /// <summary>
    /// Gets the Nominal diameter of the port
    /// </summary>
    /// <returns>NominalDiameter</returns>
    /// @class{referto}
    /// @cmethod{Autodesk.ProcessPower.PartsRepository.Port,P:Autodesk.ProcessPower.PartsRepository.Port.NominalDiameter}
    public abstract NominalDiameter GetNominalDiameter();
  }
}
