/*
 * Runs the connection manager against the spec.sql catalogue and the Joints.xml configuration
 * found beside the program. It asks which joints fit pairs of catalogue part ends, and one pair
 * where an end is given by property maps instead of a catalogue row. It then prints the catalogue
 * parts each element of those joints calls for and writes the configuration out again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.P3dConnectionManager;
using Autodesk.ProcessPower.PartsRepository;

/// <summary>
/// Does the host's part: opens the catalogue and the joints, then asks the library which joints
/// connect some parts and which catalogue parts the flanged joint calls for.
/// </summary>
internal static class Program
{
  private static unsafe void Main()
  {
    string dir = AppContext.BaseDirectory;
    // The whole script runs in a fresh in-memory database, so the catalogue lasts only as long as
    // this repository object.
    PartsRepository rep = new PartsRepository(File.ReadAllText(Path.Combine(dir, "spec.sql")));
    P3dConnectorsConfiguration conf = P3dConnectorsConfiguration.FromXmlFile(Path.Combine(dir, "Joints.xml"));

    // Indexing [0] throws when the Pipe table has no rows.
    Part pipe = rep.GetParts("Pipe", "")[0];
    PartQueryResults flanges = rep.GetParts("Flange", "");
    // The cast unboxes, so the value must be held as a double, which is what the repository reads
    // from a REAL column; List.Find gives null when no flange has that size.
    Part flange4 = flanges.Find(part => (double)part["NominalDiameter"] == 4);
    Part flange6 = flanges.Find(part => (double)part["NominalDiameter"] == 6);

    Print("Pipe S1 to 4\" flange S1", conf.FindJoints(pipe, "S1", flange4, "S1", null, "in"));
    Print("4\" flange S2 to 4\" flange S2", conf.FindJoints(flange4, "S2", flange4, "S2", null, "in"));

    // A part given by hand: a 6" class 300 flange's flanged end.
    Dictionary<string, object> partProps = new Dictionary<string, object> { { "PressureClass", 300L } };
    // PressureClass is held as a long, the type the repository gives INTEGER columns.
    Dictionary<string, object> portProps = new Dictionary<string, object> { { "EndType", "FL" }, { "NominalDiameter", new NominalDiameter("in", 6) } };
    P3dPartProperties byHand = new P3dSimplePartProperties(rep, "Flange", partProps, portProps);
    P3dPartProperties flange6Props = flange6.GetP3dPartProperties("S2");
    P3dJoint[] joints = conf.FindJoints(flange6Props, byHand, null, "in");
    Print("6\" flange S2 to a 6\" class 300 flange given by hand", joints);

    // One line is printed for each catalogue part found for each element of each joint; a joint
    // with no elements, or an element with no parts, prints nothing.
    foreach (P3dJoint joint in joints)
      foreach (P3dJointElement element in joint.JointElements)
        foreach (Part part in element.FindSpecParts(rep, flange6Props, byHand, null))
          Console.WriteLine("  {0} calls for {1}: {2}", joint.Name, element.PartType, part["PartFamilyLongDesc"]);

    // Saving to the temp folder leaves the Joints.xml read at start unchanged.
    string saved = Path.Combine(Path.GetTempPath(), "Joints.saved.xml");
    conf.ToXmlFile(saved);
    Console.WriteLine("Saved the joints to {0}", saved);
  }

  private static void Print(string what, P3dJoint[] joints)
  {
    // An empty result prints "no joint"; otherwise the names are joined in the order FindJoints
    // returned them.
    Console.WriteLine("{0}: {1}", what, joints.Length == 0 ? "no joint" : String.Join(", ", joints.Select(joint => joint.Name)));
  }
}
