/*
 * Checks how P3dConnectorsConfiguration.FindJoints chooses joints for two part ends: by end
 * condition, by listed part types, and by match conditions written over E1 and E2. Parts come from
 * the catalogue repository or are given by hand as P3dSimplePartProperties. Configuration wraps
 * joints in a connectors configuration. Fits builds one FL-FL joint and reports whether it is
 * found, so the rules for missing values, types and parsing can be tested one condition at a time.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.ProcessPower.P3dConnectionManager;
using Autodesk.ProcessPower.PartsRepository;
using Xunit;

public unsafe class FindJointsTests
{
  /// <summary>
  /// xUnit creates a new instance for each test, so each test opens its own repository.
  /// </summary>
  private readonly PartsRepository m_rep = Catalogue.Open();

  private static P3dConnectorsConfiguration Configuration(params P3dJoint[] joints)
  {
    P3dJointsConfiguration conf = new P3dJointsConfiguration();
    foreach (P3dJoint joint in joints)
      conf.Joints.Add(joint);
    return ( new P3dConnectorsConfiguration(conf) );
  }

  private static string[] Names(P3dJoint[] joints)
  {
    return ( joints.Select(joint => joint.Name).ToArray() );
  }

  /// <summary>
  /// A flange's flanged end given by hand, with the part values given.
  /// </summary>
  private P3dSimplePartProperties FlangeEnd(Dictionary<string, object> partProps, double nd = 4)
  {
    // The port carries the end type and the size in inches, and the part values come from
    // partProps, so a test can change the pressure class or schedule on its own.
    Dictionary<string, object> portProps = new Dictionary<string, object> { { "EndType", "FL" }, { "NominalDiameter", new NominalDiameter("in", nd) } };
    return ( new P3dSimplePartProperties(m_rep, "Flange", partProps, portProps) );
  }

  /// <summary>
  /// Whether a FL-FL joint with these conditions connects the two parts.
  /// </summary>
  private static bool Fits(P3dPartProperties e1, P3dPartProperties e2, string match, string optional = null)
  {
    P3dJoint joint = Catalogue.Joint("Flanged", "FL", "FL", match);
    joint.OptionalMatchCondition = optional;
    // A Length of 1 means the only joint in the configuration matched.
    return ( Configuration(joint).FindJoints(e1, e2, null, "in").Length == 1 );
  }

  [Fact]
  public void FindsTheJointsBetweenCatalogueParts()
  {
    P3dConnectorsConfiguration conf = Configuration(
      Catalogue.Joint("Butt weld", "BV", "BV", "E1.NominalDiameter=E2.NominalDiameter"),
      Catalogue.Joint("Flanged", "FL", "FL", "E1.NominalDiameter=E2.NominalDiameter AND E1.PressureClass=E2.PressureClass"));
    Part pipe = Catalogue.Get(m_rep, "Pipe", 1);
    Part flange150 = Catalogue.Get(m_rep, "Flange", 2);
    Part flange300 = Catalogue.Get(m_rep, "Flange", 3);

    // Port S1 of the pipe and of flange 2 are weld ends, so only the butt weld fits. The "s2" in
    // the next call shows that port names ignore case.
    Assert.Equal(new[] { "Butt weld" }, Names(conf.FindJoints(pipe, "S1", flange150, "S1", null, "in")));
    Assert.Equal(new[] { "Flanged" }, Names(conf.FindJoints(flange150, "s2", flange150, "S2", null, "in")));
    // Flanges 2 and 3 do not satisfy the pressure-class condition together, so the result is
    // empty.
    Assert.Empty(conf.FindJoints(flange150, "S2", flange300, "S2", null, "in"));
    // A weld end against a flanged end matches no joint's end conditions, which gives an empty
    // array, not null.
    Assert.Empty(conf.FindJoints(pipe, "S1", flange150, "S2", null, "in"));
    // The unknown port S3 gives null rather than an empty array.
    Assert.Null(conf.FindJoints(pipe, "S3", flange150, "S1", null, "in"));
    // With no joints configuration, the result is empty.
    Assert.Empty(new P3dConnectorsConfiguration(null).FindJoints(pipe, "S1", flange150, "S1", null, "in"));
  }

  [Fact]
  public void FindsTheJointsWithAPartGivenByHand()
  {
    P3dConnectorsConfiguration conf = Configuration(Catalogue.Joint("Flanged", "FL", "FL", "E1.NominalDiameter=E2.NominalDiameter AND E1.PressureClass=E2.PressureClass"));
    P3dPartProperties flange = Catalogue.Get(m_rep, "Flange", 2).GetP3dPartProperties("S2");

    // A hand-made end with pressure class 150 and size 4 matches flange 2's S2; class 300 or size
    // 6 breaks the condition.
    Assert.Equal(new[] { "Flanged" }, Names(conf.FindJoints(flange, FlangeEnd(new Dictionary<string, object> { { "PressureClass", 150 } }), null, "in")));
    Assert.Empty(conf.FindJoints(flange, FlangeEnd(new Dictionary<string, object> { { "PressureClass", 300 } }), null, "in"));
    Assert.Empty(conf.FindJoints(flange, FlangeEnd(new Dictionary<string, object> { { "PressureClass", 150 } }, 6), null, "in"));
  }

  [Fact]
  public void SidesFollowTheEndConditionsAndPartTypesMustBeListed()
  {
    P3dJoint joint = Catalogue.Joint("Pipe to flange", "BV", "FL", "E1.Schedule=E2.Schedule");
    // "pipe" is written in lower case yet still matches the catalogue pipe below, so part types
    // are compared ignoring case.
    joint.PartTypes1.Add("pipe");
    joint.PartTypes2.Add("Flange");
    P3dConnectorsConfiguration conf = Configuration(joint);
    P3dPartProperties pipe = Catalogue.Get(m_rep, "Pipe", 1).GetP3dPartProperties("S1");
    P3dPartProperties flange = Catalogue.Get(m_rep, "Flange", 3).GetP3dPartProperties("S2");

    // The flange comes first, yet the pipe, whose end condition is on side 1, is E1.
    Assert.Equal(new[] { "Pipe to flange" }, Names(conf.FindJoints(flange, pipe, null, "in")));
    Assert.Equal(new[] { "Pipe to flange" }, Names(conf.FindJoints(pipe, flange, null, "in")));
    // A flange's weld end on side 1 is not a part type of side 1.
    P3dPartProperties flangeWeldEnd = Catalogue.Get(m_rep, "Flange", 3).GetP3dPartProperties("S1");
    // The flange's weld end is BV, which puts it on side 1, but Flange is not listed in
    // PartTypes1.
    Assert.Empty(conf.FindJoints(flangeWeldEnd, flange, null, "in"));
    // Nor is a pipe's flanged end, given by hand, a part type of side 2.
    Dictionary<string, object> pipeEnd = new Dictionary<string, object> { { "EndType", "FL" } };
    // The hand-made pipe end is FL, which puts it on side 2, where only Flange is listed.
    Assert.Empty(conf.FindJoints(pipe, new P3dSimplePartProperties(m_rep, "Pipe", new Dictionary<string, object> { { "Schedule", "40" } }, pipeEnd), null, "in"));
  }

  [Fact]
  public void MissingValuesCompareByTheNullRules()
  {
    P3dPartProperties none = FlangeEnd(new Dictionary<string, object>());
    P3dPartProperties blank = FlangeEnd(new Dictionary<string, object> { { "Schedule", "" } });
    P3dPartProperties forty = FlangeEnd(new Dictionary<string, object> { { "Schedule", "40" }, { "PressureClass", 150 } });

    // A missing Schedule matches another missing one and, in either order, the blank one. A
    // missing value never matches a present value such as 40 or 150.
    Assert.True(Fits(none, none, "E1.Schedule=E2.Schedule"));
    Assert.True(Fits(none, blank, "E1.Schedule=E2.Schedule"));
    Assert.True(Fits(blank, none, "E1.Schedule=E2.Schedule"));
    Assert.False(Fits(none, forty, "E1.Schedule=E2.Schedule"));
    Assert.False(Fits(none, forty, "E1.PressureClass=E2.PressureClass"));
    Assert.False(Fits(forty, none, "E1.PressureClass=E2.PressureClass"));
  }

  [Fact]
  public void ConditionsCompareNumbersTextAndSizes()
  {
    P3dPartProperties catalogue = Catalogue.Get(m_rep, "Flange", 3).GetP3dPartProperties("S2");
    P3dPartProperties byHand = FlangeEnd(new Dictionary<string, object> { { "Schedule", "40" }, { "PressureClass", 300 } });

    // Property names in conditions ignore case (e1.SCHEDULE). Flange 3 and the hand-made end agree
    // on class 300, schedule 40 and size 4.
    Assert.True(Fits(catalogue, byHand, "E1.PressureClass=E2.PressureClass AND e1.SCHEDULE=E2.Schedule AND E1.NominalDiameter=E2.NominalDiameter"));
    // IN lists, lower-case and/not and quoted text all work: 300 is in (150, 300), and schedule 40
    // is not '80'.
    Assert.True(Fits(catalogue, byHand, "E1.PressureClass IN (150, 300) and not E2.Schedule = '80'"));
    // 300 is not in (150, 600) and the schedule is not 80, so both sides of the OR are false.
    Assert.False(Fits(catalogue, byHand, "E1.PressureClass IN (150, 600) OR E2.Schedule='80'"));
    // Both sizes are in inches, but 6 does not equal 4.
    Assert.False(Fits(catalogue, FlangeEnd(new Dictionary<string, object>(), 6), "E1.NominalDiameter=E2.NominalDiameter"));
  }

  [Fact]
  public void AConditionThatCannotBeParsedDecides()
  {
    P3dPartProperties flange = Catalogue.Get(m_rep, "Flange", 2).GetP3dPartProperties("S2");

    // An unknown property, the unknown side E3 and an incomplete expression each make the joint
    // fail to fit; none of them throws.
    Assert.False(Fits(flange, flange, "E1.Colour=E2.Colour"));
    Assert.False(Fits(flange, flange, "E3.PressureClass=E2.PressureClass"));
    Assert.False(Fits(flange, flange, "E1.PressureClass="));
    // With an empty match condition, a valid optional condition still applies: flange 2 fits
    // itself, but its class is not 300.
    Assert.True(Fits(flange, flange, "", "E1.PressureClass=E2.PressureClass"));
    Assert.False(Fits(flange, flange, "", "E1.PressureClass=300"));
    // An optional condition naming a property these parts lack is left out.
    Assert.True(Fits(flange, flange, "E1.PressureClass=150", "E1.Colour='Red'"));
  }
}
