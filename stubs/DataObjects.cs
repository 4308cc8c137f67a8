// Stand-in for the outside data-objects library, which can't be had: identifiers, columns and the
// database helpers that the connection manager calls, written from those callers.
using System;
using System.Globalization;

namespace Autodesk.ProcessPower.DataObjects
{
  /// <summary>
  /// A database identifier (a column, table or qualifier name); identifiers compare without regard
  /// to case, as SQL names do.
  /// </summary>
  public struct PnPIdent : IEquatable<PnPIdent>
  {
    private readonly string m_body;

    public PnPIdent(string body)
    {
      m_body = body;
    }

    /// <summary>
    /// The identifier's text; an identifier that was never given one is empty.
    /// </summary>
    public string Body
    {
      get { return ( m_body ?? String.Empty ); }
    }

    public int CompareTo(PnPIdent other)
    {
      return ( String.Compare(Body, other.Body, StringComparison.OrdinalIgnoreCase) );
    }

    public bool Equals(PnPIdent other)
    {
      return ( CompareTo(other) == 0 );
    }

    public override bool Equals(object obj)
    {
      return ( obj is PnPIdent other && Equals(other) );
    }

    public override int GetHashCode()
    {
      return ( StringComparer.OrdinalIgnoreCase.GetHashCode(Body) );
    }
  }

  /// <summary>
  /// The definition of a column: its name and the .NET type of its values.
  /// </summary>
  public class PnPColumn
  {
    private readonly string m_name;
    private readonly Type m_columnType;

    /// <param name="size">The declared length of a text column; the stand-in keeps no use for it.</param>
    public PnPColumn(string name, Type columnType, int size)
    {
      m_name = name;
      m_columnType = columnType;
    }

    public string Name
    {
      get { return ( m_name ); }
    }

    public Type ColumnType
    {
      get { return ( m_columnType ); }
    }
  }

  /// <summary>
  /// Helpers for database names and SQL text.
  /// </summary>
  public static class PnPDatabase
  {
    /// <summary>
    /// Returns 0 when the two identifiers are the same name, without regard to case.
    /// </summary>
    public static int CompareIdentifiers(string ident1, string ident2)
    {
      return ( String.Compare(ident1, ident2, StringComparison.OrdinalIgnoreCase) );
    }

    /// <summary>
    /// Writes a value as an SQL literal: NULL, a quoted string with its quotes doubled, a number in
    /// the invariant culture, a bool as 1 or 0, and anything else as its quoted text.
    /// </summary>
    public static string ToSQLLiteral(object value)
    {
      if (value == null || value is DBNull)
        return ( "NULL" );
      if (value is bool b)
        return ( b ? "1" : "0" );
      if (value is string s)
        return ( "'" + s.Replace("'", "''") + "'" );
      if (IsNumber(value))
        return ( Convert.ToString(value, CultureInfo.InvariantCulture) );

      return ( ToSQLLiteral(value.ToString()) );
    }

    /// <summary>
    /// True for the .NET numeric types.
    /// </summary>
    internal static bool IsNumber(object value)
    {
      switch (Type.GetTypeCode(value.GetType()))
      {
        case TypeCode.SByte: case TypeCode.Byte: case TypeCode.Int16: case TypeCode.UInt16:
        case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64:
        case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal:
          return ( true );
        default:
          return ( false );
      }
    }
  }
}
