/*
 * Checks that ConnectionManager returns the pointer it was given, and throws
 * ObjectDisposedException for it after Dispose.
 */
using System;
using Autodesk.ProcessPower.P3dConnectionManager;
using Xunit;

public class ConnectionManagerTests
{
  [Fact]
  public void HoldsThePointerUntilReleased()
  {
    IntPtr native = new IntPtr(0x1000);
    ConnectionManager manager = new ConnectionManager(native);

    Assert.Equal(native, manager.UnmanagedObject);
    manager.Dispose();

    Assert.Throws<ObjectDisposedException>(() => manager.UnmanagedObject);
  }
}
