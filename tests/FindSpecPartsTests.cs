/*
 * Checks P3dJointElement.FindSpecParts, which turns an element's filter into a query on the
 * catalogue and returns the ids of matching parts. E1 and E2 in the filter take the values of the
 * two part ends passed in. Find wraps the filter in a Gasket element and returns sorted-looking id
 * arrays through Catalogue.Ids. The fixture holds the flanged ends of flanges 2 and 3.
 */
using System.Collections.Generic;
using Autodesk.ProcessPower.DataObjects.Expression;
using Autodesk.ProcessPower.P3dConnectionManager;
using Autodesk.ProcessPower.PartsRepository;
using Xunit;

public unsafe class FindSpecPartsTests
{
  private readonly PartsRepository m_rep = Catalogue.Open();
  private readonly P3dPartProperties m_flange150;
  private readonly P3dPartProperties m_flange300;

  public FindSpecPartsTests()
  {
    // Both ends are port S2 of catalogue flanges, so E1 and E2 take catalogue values.
    m_flange150 = Catalogue.Get(m_rep, "Flange", 2).GetP3dPartProperties("S2");
    m_flange300 = Catalogue.Get(m_rep, "Flange", 3).GetP3dPartProperties("S2");
  }

  private long[] Find(string filter, P3dPartProperties iprops, P3dPartProperties oprops)
  {
    P3dJointElement element = new P3dJointElement("Gasket", "S1", "S2", filter);
    return ( Catalogue.Ids(element.FindSpecParts(m_rep, iprops, oprops, null)) );
  }

  [Fact]
  public void FindsThePartsThatTheFilterCallsFor()
  {
    string filter = "NominalDiameter=E1.NominalDiameter AND PressureClass=E1.PressureClass";

    // Swapping the ends swaps E1 and E2, so the same filter finds ids 5 and 7 instead of 4.
    Assert.Equal(new long[] { 4 }, Find(filter, m_flange150, m_flange300));
    Assert.Equal(new long[] { 5, 7 }, Find(filter, m_flange300, m_flange150));
  }

  [Fact]
  public void FiltersWriteAsSql()
  {
    // An empty filter selects every gasket, ids 4 to 7.
    Assert.Equal(new long[] { 4, 5, 6, 7 }, Find("", m_flange150, m_flange300));
    // E1's schedule is missing: the equality becomes an Is Null test.
    Assert.Equal(new long[] { 4, 6 }, Find("Schedule=E1.Schedule AND PressureClass=E1.PressureClass", m_flange150, m_flange300));
    // So does a part given by hand without a size.
    P3dPartProperties noSize = new P3dSimplePartProperties(m_rep, "Flange", new Dictionary<string, object>(), new Dictionary<string, object> { { "EndType", "FL" } });
    // The missing size turns into an Is Null test, and no gasket here passes it.
    Assert.Empty(Find("NominalDiameter=E1.NominalDiameter", noSize, m_flange300));
    Assert.Equal(new long[] { 7 }, Find("Schedule=E1.Schedule AND NOT (PressureClass=150 OR NominalDiameter=6)", m_flange300, m_flange150));
    // An IN list can mix E1 values with literals and can hold a single E2 value.
    Assert.Equal(new long[] { 5, 7 }, Find("NominalDiameter IN (E1.NominalDiameter, 8) AND PressureClass IN (E2.PressureClass)", m_flange150, m_flange300));
  }

  [Fact]
  public void TheElementFilterIsReparsedWhenItChanges()
  {
    P3dJointElement element = new P3dJointElement("Gasket", "S1", "S2", "PressureClass=E1.PressureClass");

    Assert.Equal(new long[] { 4, 6 }, Catalogue.Ids(element.FindSpecParts(m_rep, m_flange150, m_flange300, null)));
    // The overload that takes a filter string uses it for that call only; the next call goes back
    // to the element's own filter.
    Assert.Equal(new long[] { 6 }, Catalogue.Ids(element.FindSpecParts("NominalDiameter=6", m_rep, m_flange150, m_flange300, null)));
    Assert.Equal(new long[] { 4, 6 }, Catalogue.Ids(element.FindSpecParts(m_rep, m_flange150, m_flange300, null)));
    // Setting Filter makes the next search parse and use the new text.
    element.Filter = "PressureClass=E2.PressureClass";
    Assert.Equal(new long[] { 5, 7 }, Catalogue.Ids(element.FindSpecParts(m_rep, m_flange150, m_flange300, null)));
  }

  [Fact]
  public void AFilterThatCannotBeParsedThrows()
  {
    // Unlike a bad match condition in FindJoints, a filter that cannot be parsed throws
    // PnPExpressionException.
    Assert.Throws<PnPExpressionException>(() => Find("NominalDiameter=E1.NominalDiameter AND", m_flange150, m_flange300));
    Assert.Throws<PnPExpressionException>(() => Find("Schedule='40", m_flange150, m_flange300));
  }
}
