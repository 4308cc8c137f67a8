// Stand-in for the outside parts repository, which can't be had: a catalogue of parts held in an
// in-memory SQLite database (Microsoft.Data.Sqlite), filled from an SQL script. Only the members
// that the connection manager and its example call are here.
using System;
using System.Collections.Generic;
using System.Globalization;
using Autodesk.ProcessPower.DataObjects;
using Microsoft.Data.Sqlite;

namespace Autodesk.ProcessPower.PartsRepository
{
  /// <summary>
  /// The catalogue: one table per part type, named after it, with an INTEGER PartId key and one
  /// column per part property, and one table Port with PartId, PortName, EndType, NominalDiameter
  /// (REAL), NominalUnit and any other port property.
  /// </summary>
  public class PartsRepository
  {
    private readonly SqliteConnection m_connection;

    /// <summary>
    /// Opens a new in-memory database and runs the script that lays out and fills the catalogue.
    /// </summary>
    public PartsRepository(string specSql)
    {
      m_connection = new SqliteConnection("Data Source=:memory:");
      m_connection.Open();
      using (SqliteCommand command = m_connection.CreateCommand())
      {
        command.CommandText = specSql;
        command.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// The column of the part type's table with that name (any case), or null where there is none.
    /// </summary>
    public PnPColumn GetPartColumn(string partType, string name)
    {
      return ( GetColumn(partType, name) );
    }

    /// <summary>
    /// The column of the Port table with that name (any case), or null where there is none.
    /// </summary>
    public PnPColumn GetPortColumn(string name)
    {
      return ( GetColumn("Port", name) );
    }

    /// <summary>
    /// The parts of the part type's table that the where text (SQL, run as it is) selects; all of
    /// them when it is empty. An SQL error comes out as SQLite's exception.
    /// </summary>
    public PartQueryResults GetParts(string partType, string where)
    {
      string sql = "SELECT * FROM \"" + partType.Replace("\"", "\"\"") + "\"";
      if (!String.IsNullOrEmpty(where))
        sql += " WHERE " + where;

      PartQueryResults parts = new PartQueryResults();
      foreach (Dictionary<string, object> row in Query(sql, null))
      {
        List<Port> ports = Query("SELECT * FROM Port WHERE PartId = $partId", row["PartId"]).ConvertAll(values => new Port(values));
        parts.Add(new Part(this, partType, row, ports));
      }

      return ( parts );
    }

    private PnPColumn GetColumn(string table, string name)
    {
      using (SqliteCommand command = m_connection.CreateCommand())
      {
        command.CommandText = "SELECT name, type FROM pragma_table_info($table) WHERE name = $name COLLATE NOCASE";
        command.Parameters.AddWithValue("$table", table);
        command.Parameters.AddWithValue("$name", name);
        using (SqliteDataReader reader = command.ExecuteReader())
        {
          if (!reader.Read())
            return ( null );

          // The declared type's affinity, as SQLite reads it, gives the values' type.
          string declared = reader.GetString(1).ToUpperInvariant();
          Type type = typeof(string);
          if (declared.Contains("INT"))
            type = typeof(long);
          else if (declared.Contains("REAL") || declared.Contains("FLOA") || declared.Contains("DOUB"))
            type = typeof(double);

          return ( new PnPColumn(reader.GetString(0), type, 0) );
        }
      }
    }

    /// <summary>
    /// Runs the SQL, with the part id as the parameter $partId where one is given, and returns its
    /// rows, each a map of column name (any case) to value; NULL reads as null.
    /// </summary>
    private List<Dictionary<string, object>> Query(string sql, object partId)
    {
      List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
      using (SqliteCommand command = m_connection.CreateCommand())
      {
        command.CommandText = sql;
        if (partId != null)
          command.Parameters.AddWithValue("$partId", partId);

        using (SqliteDataReader reader = command.ExecuteReader())
          while (reader.Read())
          {
            Dictionary<string, object> row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < reader.FieldCount; i++)
              row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
            rows.Add(row);
          }
      }

      return ( rows );
    }
  }

  /// <summary>
  /// The parts a query found.
  /// </summary>
  public class PartQueryResults : List<Part>
  {
  }

  /// <summary>
  /// A catalogue part: its row's values and its ports.
  /// </summary>
  public class Part
  {
    private readonly PartsRepository m_repository;
    private readonly string m_partType;
    private readonly Dictionary<string, object> m_values;
    private readonly List<Port> m_ports;

    internal Part(PartsRepository repository, string partType, Dictionary<string, object> values, List<Port> ports)
    {
      m_repository = repository;
      m_partType = partType;
      m_values = values;
      m_ports = ports;
    }

    public string PartType
    {
      get { return ( m_partType ); }
    }

    public PartsRepository Repository
    {
      get { return ( m_repository ); }
    }

    /// <summary>
    /// The part's value of that column (any case); null where it is NULL or there is no such column.
    /// </summary>
    public object this[string name]
    {
      get { return ( m_values.TryGetValue(name, out object value) ? value : null ); }
    }

    /// <summary>
    /// The port of that name (any case), or null where the part has none.
    /// </summary>
    public Port GetPort(string name)
    {
      return ( m_ports.Find(port => String.Compare(port["PortName"] as string, name, StringComparison.OrdinalIgnoreCase) == 0) );
    }
  }

  /// <summary>
  /// A port of a catalogue part: its row of the Port table.
  /// </summary>
  public class Port
  {
    private readonly Dictionary<string, object> m_values;

    internal Port(Dictionary<string, object> values)
    {
      m_values = values;
    }

    /// <summary>
    /// The port's value of that column (any case); null where it is NULL or there is no such column.
    /// </summary>
    public object this[string name]
    {
      get { return ( m_values.TryGetValue(name, out object value) ? value : null ); }
    }

    /// <summary>
    /// The port's end type, such as BV or FL.
    /// </summary>
    public string EndCondition
    {
      get { return ( this["EndType"] as string ); }
    }

    /// <summary>
    /// The port's size in its units, or null where it has no size.
    /// </summary>
    public NominalDiameter NominalDiameter
    {
      get
      {
        object value = this["NominalDiameter"];
        if (value == null)
          return ( null );

        return ( new NominalDiameter(this["NominalUnit"] as string, Convert.ToDouble(value, CultureInfo.InvariantCulture)) );
      }
    }
  }

  /// <summary>
  /// A nominal size and its units; two are equal when the units are the same (any case) and the
  /// values are equal.
  /// </summary>
  public class NominalDiameter
  {
    private readonly string m_units;
    private readonly double m_value;

    public NominalDiameter(string units, double value)
    {
      m_units = units;
      m_value = value;
    }

    public string Units
    {
      get { return ( m_units ); }
    }

    public double Value
    {
      get { return ( m_value ); }
    }

    /// <summary>
    /// The value in the invariant culture ("4", "2.5"), so that SQL compares it with a REAL column.
    /// </summary>
    public override string ToString()
    {
      return ( m_value.ToString(CultureInfo.InvariantCulture) );
    }

    public override bool Equals(object obj)
    {
      return ( obj is NominalDiameter other && String.Compare(m_units, other.m_units, StringComparison.OrdinalIgnoreCase) == 0 && m_value == other.m_value );
    }

    public override int GetHashCode()
    {
      return ( m_value.GetHashCode() );
    }
  }
}
