/*
 * Declares opaque value types that stand for native C++ objects. Each gives only a byte size
 * through StructLayout and holds one private placeholder field. Managed code can therefore point
 * to them and reserve space for them without knowing any members. NativeCppClass marks each one as
 * a native class. UnsafeValueType marks the ones the runtime should treat as holding a fixed
 * buffer that could overrun. Elsewhere they appear as pointer targets, as in ConnectionManager's
 * AcPp3dConnectionManager* and FindSpecParts' NativeBlock24C*.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

/// <summary>
/// The stated Size, not the single long, sets how many bytes the struct takes. Nothing here reads
/// the field.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 36)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock36
{
    private long m_storage;
}

[StructLayout(LayoutKind.Sequential, Size = 42)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock42
{
    private long m_storage;
}

[StructLayout(LayoutKind.Sequential, Size = 43)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock43
{
    private long m_storage;
}

[StructLayout(LayoutKind.Sequential, Size = 45)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock45
{
    private long m_storage;
}

[StructLayout(LayoutKind.Sequential, Size = 19)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock19
{
    private long m_storage;
}

[StructLayout(LayoutKind.Sequential, Size = 46)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock46
{
    private long m_storage;
}

[StructLayout(LayoutKind.Sequential, Size = 47)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock47
{
    private long m_storage;
}

[StructLayout(LayoutKind.Sequential, Size = 49)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock49
{
    private long m_storage;
}

[StructLayout(LayoutKind.Sequential, Size = 104)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock104
{
    private long m_storage;
}

/// <summary>
/// From here, some blocks use an int placeholder instead of a long; Size still sets the full 28
/// bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 28)]
[NativeCppClass]
internal struct NativeBlock28A
{
    private int m_storage;
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
internal struct NativeBlock12A
{
    private int m_storage;
}

[StructLayout(LayoutKind.Sequential, Size = 20)]
[NativeCppClass]
internal struct NativeBlock20
{
    private int m_storage;
}

/// <summary>
/// Same size as NativeBlock28A but a separate type, so a pointer to one cannot be passed where the
/// other is expected.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 28)]
[NativeCppClass]
internal struct NativeBlock28B
{
    private int m_storage;
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
internal struct NativeBlock12B
{
    private int m_storage;
}

[StructLayout(LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
internal struct NativeBlock24A
{
    private long m_storage;
}

[StructLayout(LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
internal struct NativeBlock24B
{
    private long m_storage;
}

/// <summary>
/// Target of ConnectionManager's pointer. The wrapper only stores its address and never copies the
/// 16 bytes into managed memory.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct AcPp3dConnectionManager
{
    private long m_storage;
}

[StructLayout(LayoutKind.Sequential, Size = 40)]
[NativeCppClass]
internal struct AcPp3dConnectionManagerImp
{
    private long m_storage;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct AcPp3dConnectorPart
{
    private long m_storage;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct AcPp3dConnectorParts
{
    private long m_storage;
}

/// <summary>
/// Unlike the other AcPp3d types, this one carries UnsafeValueType, so the runtime places it as a
/// possibly overrunning buffer.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 32)]
[UnsafeValueType]
[NativeCppClass]
internal struct AcPp3dNominalDiameter
{
    private long m_storage;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct AcPp3dNonSpecPart
{
    private long m_storage;
}

/// <summary>
/// Public, unlike most of these types, so it may appear in public signatures.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
public struct AcPp3dPartSizeProperties
{
    private long m_storage;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct AcPp3dSpecManager
{
    private long m_storage;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct AcPp3dSpecPart
{
    private long m_storage;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct AcPp3dSpecPort
{
    private long m_storage;
}

/// <summary>
/// Must be public because the public FindSpecParts takes a NativeBlock24C* parameter. C# rejects a
/// public method whose parameter type is less accessible.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
public struct NativeBlock24C
{
    private long m_storage;
}

[StructLayout(LayoutKind.Sequential, Size = 96)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock96
{
    private long m_storage;
}

[StructLayout(LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
internal struct AcPpStringArray
{
    private long m_storage;
}

/// <summary>
/// Another 24-byte type kept distinct from the numbered 24-byte blocks and from AcPpStringArray.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
internal struct AcPpValue
{
    private long m_storage;
}

[StructLayout(LayoutKind.Sequential, Size = 64)]
[NativeCppClass]
internal struct EHExceptionRecord
{
    private long m_storage;
}

/// <summary>
/// The only type here whose placeholder field fills the stated size exactly, with 4 bytes held by
/// an int.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct HINSTANCE__
{
    private int m_storage;
}
