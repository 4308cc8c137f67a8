/*
 * Checks equality and copying for P3dJoint and P3dJointElement, and how CompareLists treats
 * repeated or reordered list items.
 */
using System.Collections;
using Autodesk.ProcessPower.P3dConnectionManager;
using Xunit;

public class JointTests
{
  [Fact]
  public void ComparesAndCopiesJoints()
  {
    P3dJoint joint = Catalogue.Joint("Flanged", "FL", "FL", "E1.NominalDiameter=E2.NominalDiameter");
    joint.JointElements.Add(new P3dJointElement("Gasket", "S1", "S2", "NominalDiameter=E1.NominalDiameter"));
    P3dJoint copy = new P3dJoint();

    // CopyFrom returns true when it copies a joint and false for null.
    Assert.True(copy.CopyFrom(joint));
    Assert.False(copy.CopyFrom(null));
    Assert.True(copy.Equals(joint));
    Assert.True(copy.Equals((object)joint));
    // Comparing with an object of another type, here a string, gives false.
    Assert.False(joint.Equals((object)"Flanged"));

    P3dJoint other = Catalogue.Joint("Flanged", "FL", "FL", "E1.NominalDiameter=E2.NominalDiameter");
    other.JointElements.Add(new P3dJointElement("Gasket", "S1", "S2", "NominalDiameter=E2.NominalDiameter"));
    Assert.False(other.Equals(joint));
    // With the element restored, a blank MatchCondition alone is enough to make the joints differ.
    other.MatchCondition = "";
    other.JointElements[0] = new P3dJointElement("Gasket", "S1", "S2", "NominalDiameter=E1.NominalDiameter");
    Assert.False(other.Equals(joint));
  }

  [Fact]
  public void JointElementsAreEqualWhenEveryFieldIs()
  {
    P3dJointElement element = new P3dJointElement("Gasket", "S1", "S2", "NominalDiameter=E1.NominalDiameter");

    Assert.True(element.Equals((object)new P3dJointElement("Gasket", "S1", "S2", "NominalDiameter=E1.NominalDiameter")));
    Assert.False(element.Equals(new P3dJointElement("Gasket", "S1", "S3", "NominalDiameter=E1.NominalDiameter")));
    // Element names are compared with case, so "gasket" differs from "Gasket".
    Assert.False(element.Equals(new P3dJointElement("gasket", "S1", "S2", "NominalDiameter=E1.NominalDiameter")));
    Assert.False(element.Equals((object)null));
  }

  [Fact]
  public void RepeatedItemsDoNotMakeDifferentListsEqual()
  {
    P3dJoint twice = Catalogue.Joint("Weld", "BV", "BV");
    twice.EndConditions1.Add("BV");
    P3dJoint mixed = Catalogue.Joint("Weld", "BV", "BV");
    mixed.EndConditions1.Add("FL");
    P3dJoint reordered = Catalogue.Joint("Weld", "FL", "BV");
    reordered.EndConditions1.Add("BV");

    // BV, BV and BV, FL have the same length but different items, and the comparison fails in both
    // directions.
    Assert.False(twice.Equals(mixed));
    Assert.False(mixed.Equals(twice));
    // Order does not matter: FL, BV equals BV, FL.
    Assert.True(mixed.Equals(reordered));
    // Lists of different lengths are not equal, even when one holds every item of the other.
    Assert.False(P3dJoint.CompareLists(new ArrayList { "BV" }, new ArrayList { "BV", "FL" }));
  }
}
