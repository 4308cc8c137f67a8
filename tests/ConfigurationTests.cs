/*
 * Checks that a joints configuration survives an XML save and load by three routes: a file path, a
 * raw stream, and a StreamWriter with a StreamReader. It tests both P3dJointsConfiguration
 * directly and P3dConnectorsConfiguration wrapped around it. Sample builds the data, RoundTrip
 * runs each save and load pair, and AssertLoaded compares the loaded result with the original. A
 * connectors configuration built on null writes nothing by any route.
 */
using System;
using System.IO;
using Autodesk.ProcessPower.P3dConnectionManager;
using Xunit;

public class ConfigurationTests
{
  private static P3dJointsConfiguration Sample()
  {
    // ConnectPipeToBendWithWeld is set so that AssertLoaded can check it is read back as false.
    P3dJointsConfiguration conf = new P3dJointsConfiguration { Name = "Sample", Description = "Two joints", ConnectPipeToBendWithWeld = false };
    P3dJoint flanged = Catalogue.Joint("Flanged", "FL", "BV", "E1.NominalDiameter=E2.NominalDiameter");
    // The gasket element gives the flanged joint a nested element, so the Equals check after
    // loading covers joint elements too.
    flanged.JointElements.Add(new P3dJointElement("Gasket", "S1", "S2", "NominalDiameter=E1.NominalDiameter"));
    conf.Joints.Add(flanged);
    conf.Joints.Add(Catalogue.Joint("Butt weld", "BV", "BV"));
    return ( conf );
  }

  private static void AssertLoaded(P3dJointsConfiguration expected, P3dJointsConfiguration loaded)
  {
    Assert.Equal("Sample", loaded.Name);
    Assert.Equal("Two joints", loaded.Description);
    Assert.False(loaded.ConnectPipeToBendWithWeld);
    Assert.Equal(2, loaded.Joints.Count);
    // Butt weld is read by index 1, so the loaded joints must keep the order in which they were
    // added.
    Assert.True(expected.Joints["Flanged"].Equals(loaded.Joints["Flanged"]));
    Assert.True(expected.Joints["Butt weld"].Equals(loaded.Joints[1]));
    // Loading must set each joint's Owner to the loaded collection and rebuild the end-condition
    // lookup, as the Contains("bv", "fl") check shows.
    Assert.Same(loaded.Joints, loaded.Joints["Flanged"].Owner);
    Assert.True(loaded.Joints.Contains("bv", "fl"));
  }

  /// <summary>
  /// Saves through a file, a stream and a writer, and checks what each load gives back.
  /// </summary>
  private static void RoundTrip(P3dJointsConfiguration conf,
    Action<string> toFile, Func<string, P3dJointsConfiguration> fromFile,
    Action<Stream> toStream, Func<Stream, P3dJointsConfiguration> fromStream,
    Action<StreamWriter> toWriter, Func<StreamReader, P3dJointsConfiguration> fromReader)
  {
    // GetTempFileName creates the file, and the finally block deletes it even when a save, load or
    // assert fails.
    string file = Path.GetTempFileName();
    try
    {
      toFile(file);
      AssertLoaded(conf, fromFile(file));
    }
    finally
    {
      File.Delete(file);
    }

    MemoryStream stream = new MemoryStream();
    toStream(stream);
    // Loading from a new MemoryStream over the saved bytes starts at position 0, wherever toStream
    // left the first stream.
    AssertLoaded(conf, fromStream(new MemoryStream(stream.ToArray())));

    stream = new MemoryStream();
    StreamWriter writer = new StreamWriter(stream);
    toWriter(writer);
    // Flush moves the writer's buffered text into the stream, and resetting Position to 0 lets the
    // reader start at the beginning.
    writer.Flush();
    stream.Position = 0;
    AssertLoaded(conf, fromReader(new StreamReader(stream)));
  }

  [Fact]
  public void JointsConfigurationRoundTripsThroughFileStreamAndWriter()
  {
    P3dJointsConfiguration conf = Sample();
    RoundTrip(conf, conf.ToXmlFile, P3dJointsConfiguration.FromXmlFile, conf.ToXmlStream, P3dJointsConfiguration.FromXmlStream,
      conf.ToXmlStreamWriter, P3dJointsConfiguration.FromXmlStreamReader);
  }

  [Fact]
  public void ConnectorsConfigurationRoundTripsThroughFileStreamAndWriter()
  {
    P3dConnectorsConfiguration conf = new P3dConnectorsConfiguration(Sample());
    // The connectors configuration is compared through its JointsConfiguration, so the same
    // AssertLoaded serves both types.
    RoundTrip(conf.JointsConfiguration,
      conf.ToXmlFile, file => P3dConnectorsConfiguration.FromXmlFile(file).JointsConfiguration,
      conf.ToXmlStream, stream => P3dConnectorsConfiguration.FromXmlStream(stream).JointsConfiguration,
      conf.ToXmlStreamWriter, reader => P3dConnectorsConfiguration.FromXmlStreamReader(reader).JointsConfiguration);
  }

  [Fact]
  public void ConnectorsConfigurationWithNoConfigurationWritesNothing()
  {
    P3dConnectorsConfiguration conf = new P3dConnectorsConfiguration(null);
    // The GUID gives a name that is never created beforehand, so File.Exists shows whether the
    // save made the file.
    string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
    MemoryStream stream = new MemoryStream();
    StreamWriter writer = new StreamWriter(stream);

    conf.ToXmlFile(file);
    conf.ToXmlStream(stream);
    conf.ToXmlStreamWriter(writer);
    writer.Flush();

    Assert.False(File.Exists(file));
    // A stream length of 0 shows that neither the stream save nor the writer save produced any
    // bytes.
    Assert.Equal(0, stream.Length);
    Assert.Null(conf.Joints);
  }
}
