/*
 * Builds the test catalogue from one SQL script and gives tests short helpers: open a fresh
 * repository, fetch one part by type and id, list the ids of found parts, and make a joint with
 * one end condition on each side.
 */
using System.Linq;
using Autodesk.ProcessPower.P3dConnectionManager;
using Autodesk.ProcessPower.PartsRepository;

/// <summary>
/// A small catalogue for the tests: a pipe, two flanges (4" class 150 without a schedule, 4" class
/// 300 schedule 40) and four gaskets.
/// </summary>
internal static class Catalogue
{
  /// <summary>
  /// Gasket 7 alone matches flange 3 in size, class and schedule, and gasket 6 alone has size 6;
  /// both flanges have a BV end S1 and an FL end S2.
  /// </summary>
  private const string Sql = @"
    CREATE TABLE Pipe (PartId INTEGER PRIMARY KEY, NominalDiameter REAL, Schedule TEXT);
    CREATE TABLE Flange (PartId INTEGER PRIMARY KEY, NominalDiameter REAL, PressureClass INTEGER, Schedule TEXT);
    CREATE TABLE Gasket (PartId INTEGER PRIMARY KEY, NominalDiameter REAL, PressureClass INTEGER, Schedule TEXT);
    CREATE TABLE Port (PartId INTEGER, PortName TEXT, EndType TEXT, NominalDiameter REAL, NominalUnit TEXT);
    INSERT INTO Pipe VALUES (1, 4, '40');
    INSERT INTO Flange VALUES (2, 4, 150, NULL), (3, 4, 300, '40');
    INSERT INTO Gasket VALUES (4, 4, 150, NULL), (5, 4, 300, NULL), (6, 6, 150, NULL), (7, 4, 300, '40');
    INSERT INTO Port VALUES (1, 'S1', 'BV', 4, 'in'), (1, 'S2', 'BV', 4, 'in'),
      (2, 'S1', 'BV', 4, 'in'), (2, 'S2', 'FL', 4, 'in'), (3, 'S1', 'BV', 4, 'in'), (3, 'S2', 'FL', 4, 'in');";

  public static PartsRepository Open()
  {
    // Each call builds a new in-memory database, so no state carries between calls.
    return ( new PartsRepository(Sql) );
  }

  public static Part Get(PartsRepository rep, string partType, long partId)
  {
    // Single throws unless exactly one part of that type has the id; the cast needs PartId read as
    // a long from its INTEGER key.
    return ( rep.GetParts(partType, "").Single(part => (long)part["PartId"] == partId) );
  }

  public static long[] Ids(PartQueryResults parts)
  {
    return ( parts.Select(part => (long)part["PartId"]).ToArray() );
  }

  public static P3dJoint Joint(string name, string end1, string end2, string match = "")
  {
    P3dJoint joint = new P3dJoint { Name = name, MatchCondition = match };
    joint.EndConditions1.Add(end1);
    joint.EndConditions2.Add(end2);
    return ( joint );
  }
}
