/*
 * Exercises P3dJointCollection as a list of joints with two lookups: one by name, which ignores
 * case, and one by a pair of end conditions. The tests cover adding and inserting, the Owner
 * back-link, removal and copying to arrays. Each test builds its own collection with
 * Catalogue.Joint, so the tests share no state.
 */
using System;
using System.Linq;
using Autodesk.ProcessPower.P3dConnectionManager;
using Xunit;

public class CollectionTests
{
  [Fact]
  public void EditsAndQueriesTheJoints()
  {
    P3dJointCollection joints = new P3dJointCollection();
    P3dJoint weld = Catalogue.Joint("Weld", "BV", "BV");
    P3dJoint flanged = Catalogue.Joint("Flanged", "FL", "BV");

    joints.Add(weld);
    // Inserting at index 0 puts Flanged ahead of the Weld added first, so the order becomes
    // Flanged, Weld.
    joints.Insert(0, flanged);

    Assert.Equal(new[] { "Flanged", "Weld" }, joints.Select(joint => joint.Name).ToArray());
    // The name lookup ignores case, so "WELD" finds the joint that was added as "Weld".
    Assert.Same(weld, joints["WELD"]);
    Assert.Same(flanged, joints[0]);
    // Adding a joint sets its Owner to the collection, and Clear below sets it back to null.
    Assert.Same(joints, flanged.Owner);
    Assert.True(joints.Contains("weld"));
    Assert.True(joints.Contains(flanged));
    // The end-condition lookup ignores both case and side: the joint was made FL, BV and is found
    // by "bv", "fl".
    Assert.True(joints.Contains("bv", "fl"));
    Assert.Equal(new object[] { flanged }, joints.FindJointsForEndConditions("fl", "BV").ToArray());
    Assert.Equal(new object[] { flanged }, joints.FindJointsForEndConditions("bv", "FL").ToArray());
    // No joint has FL on both sides, so the lookup gives null and not an empty sequence.
    Assert.Null(joints.FindJointsForEndConditions("FL", "FL"));

    joints.Clear();

    Assert.Empty(joints);
    Assert.False(joints.Contains("Weld"));
    Assert.False(joints.Contains("BV", "BV"));
    Assert.Null(weld.Owner);
  }

  [Fact]
  public void AddAndInsertRejectADuplicateNameOrABadIndex()
  {
    P3dJointCollection joints = new P3dJointCollection();
    joints.Add(Catalogue.Joint("Weld", "BV", "BV"));

    // A name that differs only in case counts as a duplicate and raises a plain Exception.
    Assert.Throws<Exception>(() => joints.Add(Catalogue.Joint("weld", "FL", "FL")));
    Assert.Throws<Exception>(() => joints.Insert(0, Catalogue.Joint("WELD", "FL", "FL")));
    // With one item, 1 is the highest valid insert index, so 2 and -1 are both rejected.
    Assert.Throws<Exception>(() => joints.Insert(2, Catalogue.Joint("Flanged", "FL", "FL")));
    Assert.Throws<Exception>(() => joints.Insert(-1, Catalogue.Joint("Flanged", "FL", "FL")));
    // The failed calls leave nothing behind: there is still one item and no FL, FL pair.
    Assert.Single(joints);
    Assert.False(joints.Contains("FL", "FL"));

    joints.Insert(1, Catalogue.Joint("Flanged", "FL", "FL"));
    Assert.Equal("Flanged", joints[1].Name);
  }

  [Fact]
  public void RemoveKeepsTheNameMapAndIndexInStep()
  {
    P3dJointCollection joints = new P3dJointCollection();
    P3dJoint weld = Catalogue.Joint("Weld", "BV", "BV");
    P3dJoint socketWeld = Catalogue.Joint("Socket weld", "BV", "BV");
    joints.Add(weld);
    joints.Add(socketWeld);

    // Removing by name ignores case. BV, BV is still found because Socket weld shares that pair.
    Assert.True(joints.Remove("WELD"));
    Assert.False(joints.Contains("Weld"));
    Assert.Null(weld.Owner);
    Assert.True(joints.Contains("BV", "BV"));
    Assert.Equal(new object[] { socketWeld }, joints.FindJointsForEndConditions("BV", "BV").ToArray());

    // Removing a name or a joint that is already gone returns false and does not throw.
    Assert.False(joints.Remove("Weld"));
    Assert.False(joints.Remove(weld));
    Assert.True(joints.Remove(socketWeld));
    // After the last BV, BV joint is removed, the pair is no longer found.
    Assert.False(joints.Contains("BV", "BV"));
    Assert.Empty(joints);
  }

  [Fact]
  public void CopyToChecksItsBounds()
  {
    P3dJointCollection joints = new P3dJointCollection();
    joints.Add(Catalogue.Joint("Weld", "BV", "BV"));
    joints.Add(Catalogue.Joint("Flanged", "FL", "FL"));
    P3dJoint[] arr = new P3dJoint[4];

    // Copying two joints at index 2 fills slots 2 and 3 of the four-slot array and leaves slots 0
    // and 1 null.
    joints.CopyTo(arr, 2);

    Assert.Equal(new[] { null, null, "Weld", "Flanged" }, arr.Select(joint => joint?.Name).ToArray());
    Assert.Throws<ArgumentNullException>(() => joints.CopyTo(null, 0));
    Assert.Throws<ArgumentOutOfRangeException>(() => joints.CopyTo(arr, -1));
    // At index 3 there is one free slot for two joints, so ArgumentException; an empty array has
    // no room at all.
    Assert.Throws<ArgumentException>(() => joints.CopyTo(arr, 3));
    Assert.Throws<ArgumentException>(() => joints.CopyTo(new P3dJoint[0], 0));
    // An empty collection copies into an empty array at index 0 without error.
    new P3dJointCollection().CopyTo(new P3dJoint[0], 0);
  }
}
