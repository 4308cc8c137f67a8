namespace Autodesk.ProcessPower.P3dConnectionManager
{
  /// <summary>
  /// Names that the connection manager shares with the catalogue
  /// </summary>
  public static class P3dConstants
  {
    /// <summary>
    /// Gets the name of the part property that holds the name of a part's spec
    /// </summary>
    /// <returns>Property name</returns>
    public static string AcPp3dGetSpecNamePropertyName()
    {
      return ( "Spec" );
    }
  }
}
