// Stand-in for the outside data-objects library's condition expressions, which can't be had: the
// nodes, the production, the parser and the SQL formatter that the connection manager calls,
// written from those callers. It parses condition text, evaluates it and writes it as SQL.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Autodesk.ProcessPower.DataObjects.Expression
{
  public enum EQryNodeType
  {
    Qry_ObjectRef,
    Qry_Literal,
    Qry_Eq,
    Qry_In,
    Qry_And,
    Qry_Or,
    Qry_Not
  }

  public enum EQryError
  {
    Qry_InvalidExpression
  }

  /// <summary>
  /// Thrown when a condition can't be parsed or evaluated.
  /// </summary>
  public class PnPExpressionException : Exception
  {
    public PnPExpressionException(EQryError error) :
      base(error.ToString())
    {
    }
  }

  /// <summary>
  /// A node of a parsed condition. Conditions give a truth value (executeBExpr), values give a
  /// value (executeSExpr); every node can be written as SQL through a formatter.
  /// </summary>
  public abstract class PnPQryNode
  {
    public abstract EQryNodeType Type();

    /// <summary>
    /// A copy of the node and of every node below it.
    /// </summary>
    public virtual object Clone()
    {
      PnPQryNode copy = (PnPQryNode)MemberwiseClone();
      copy.CopyFrom(this);
      return ( copy );
    }

    /// <summary>
    /// Copies what the other node holds; each kind of node that holds child nodes copies them.
    /// </summary>
    public virtual void CopyFrom(PnPQryNode other)
    {
    }

    /// <summary>
    /// The stand-in's nodes hold managed objects only, so there is nothing of their own to release.
    /// </summary>
    protected void Dispose(bool disposing)
    {
    }

    /// <summary>
    /// Called by the parser once on each name it builds, with the production that made it.
    /// </summary>
    public virtual void prepareSExpr(ref Type t, object o)
    {
    }

    /// <summary>
    /// The value of a condition is its truth value.
    /// </summary>
    public virtual object executeSExpr(object o)
    {
      return ( executeBExpr(o) );
    }

    /// <summary>
    /// Only conditions have a truth value; the parser puts nothing else where one is asked for,
    /// and a name that no production bound to a value has none either.
    /// </summary>
    public virtual bool executeBExpr(object o)
    {
      throw new PnPExpressionException(EQryError.Qry_InvalidExpression);
    }

    public string ToSQLString(PnPSQLFormatter formatter)
    {
      return ( formatter.ToSQLString(this) );
    }

    /// <summary>
    /// The node's own SQL, its child nodes written through the formatter.
    /// </summary>
    internal abstract string ToDefaultSQLString(PnPSQLFormatter formatter);

    /// <summary>
    /// Numbers are equal when their values are, whatever their type; strings without regard to
    /// case; any other values by Equals.
    /// </summary>
    internal static bool CompareValues(object l, object r)
    {
      if (PnPDatabase.IsNumber(l) && PnPDatabase.IsNumber(r))
        return ( Convert.ToDouble(l, CultureInfo.InvariantCulture) == Convert.ToDouble(r, CultureInfo.InvariantCulture) );
      if (l is string ls && r is string rs)
        return ( String.Compare(ls, rs, StringComparison.OrdinalIgnoreCase) == 0 );

      return ( Equals(l, r) );
    }
  }

  /// <summary>
  /// A name, <c>Name</c> or <c>Qualifier.Name</c>; the schema of a name without a qualifier is empty.
  /// </summary>
  public class PnPQryObjectName
  {
    private PnPIdent m_schema;
    private PnPIdent m_name;

    public PnPQryObjectName(PnPIdent schema, PnPIdent name)
    {
      m_schema = schema;
      m_name = name;
    }

    public PnPIdent Schema
    {
      get { return ( m_schema ); }
      set { m_schema = value; }
    }

    public PnPIdent Name
    {
      get { return ( m_name ); }
    }

    public object Clone()
    {
      return ( MemberwiseClone() );
    }

    /// <summary>
    /// Writes <c>Schema.Name</c>, or the name alone where there is no qualifier; with no formatter
    /// the identifiers are written as they are.
    /// </summary>
    public string ToSQLString(PnPSQLFormatter formatter)
    {
      PnPSQLFormatter f = formatter ?? new PnPSQLFormatter();
      string name = f.ToSQLString(m_name);

      if (m_schema.Body.Length == 0)
        return ( name );

      return ( f.ToSQLString(m_schema) + "." + name );
    }
  }

  /// <summary>
  /// A reference to a named value.
  /// </summary>
  public class PnPQryObjectRef : PnPQryNode
  {
    private PnPQryObjectName m_name = new PnPQryObjectName(new PnPIdent(), new PnPIdent());

    public PnPQryObjectName Name
    {
      get { return ( m_name ); }
      set { m_name = value; }
    }

    public override EQryNodeType Type()
    {
      return ( EQryNodeType.Qry_ObjectRef );
    }

    public override void CopyFrom(PnPQryNode other)
    {
      m_name = (PnPQryObjectName)((PnPQryObjectRef)other).m_name.Clone();
    }

    internal override string ToDefaultSQLString(PnPSQLFormatter formatter)
    {
      return ( m_name.ToSQLString(formatter) );
    }
  }

  /// <summary>
  /// A text, a number or NULL (held as DBNull.Value).
  /// </summary>
  public class PnPQryLiteral : PnPQryNode
  {
    private readonly object m_value;

    public PnPQryLiteral(object value)
    {
      m_value = value;
    }

    public override EQryNodeType Type()
    {
      return ( EQryNodeType.Qry_Literal );
    }

    public override object executeSExpr(object o)
    {
      return ( m_value );
    }

    internal override string ToDefaultSQLString(PnPSQLFormatter formatter)
    {
      return ( PnPDatabase.ToSQLLiteral(m_value) );
    }
  }

  /// <summary>
  /// A node with a left and a right operand.
  /// </summary>
  public abstract class PnPQryBinary : PnPQryNode
  {
    private PnPQryNode m_left;
    private PnPQryNode m_right;

    public PnPQryNode Left
    {
      get { return ( m_left ); }
      set { m_left = value; }
    }

    public PnPQryNode Right
    {
      get { return ( m_right ); }
      set { m_right = value; }
    }

    public override void CopyFrom(PnPQryNode other)
    {
      PnPQryBinary src = (PnPQryBinary)other;
      m_left = (PnPQryNode)src.m_left?.Clone();
      m_right = (PnPQryNode)src.m_right?.Clone();
    }

    /// <summary>
    /// Writes both operands through the formatter into the given format.
    /// </summary>
    internal string ToSQLString(PnPSQLFormatter formatter, string format)
    {
      return ( String.Format(format, m_left.ToSQLString(formatter), m_right.ToSQLString(formatter)) );
    }
  }

  /// <summary>
  /// A comparison of two values.
  /// </summary>
  public abstract class PnPQryCompare : PnPQryBinary
  {
    protected bool compare(object l, object r)
    {
      return ( CompareValues(l, r) );
    }
  }

  public class PnPQryEq : PnPQryCompare
  {
    public override EQryNodeType Type()
    {
      return ( EQryNodeType.Qry_Eq );
    }

    public override bool executeBExpr(object o)
    {
      return ( compare(Left.executeSExpr(o), Right.executeSExpr(o)) );
    }

    internal override string ToDefaultSQLString(PnPSQLFormatter formatter)
    {
      return ( ToSQLString(formatter, "{0}={1}") );
    }
  }

  public class PnPQryAnd : PnPQryBinary
  {
    public override EQryNodeType Type()
    {
      return ( EQryNodeType.Qry_And );
    }

    public override bool executeBExpr(object o)
    {
      return ( Left.executeBExpr(o) && Right.executeBExpr(o) );
    }

    internal override string ToDefaultSQLString(PnPSQLFormatter formatter)
    {
      return ( ToSQLString(formatter, "({0} AND {1})") );
    }
  }

  public class PnPQryOr : PnPQryBinary
  {
    public override EQryNodeType Type()
    {
      return ( EQryNodeType.Qry_Or );
    }

    public override bool executeBExpr(object o)
    {
      return ( Left.executeBExpr(o) || Right.executeBExpr(o) );
    }

    internal override string ToDefaultSQLString(PnPSQLFormatter formatter)
    {
      return ( ToSQLString(formatter, "({0} OR {1})") );
    }
  }

  public class PnPQryNot : PnPQryNode
  {
    private PnPQryNode m_operand;

    public PnPQryNot(PnPQryNode operand)
    {
      m_operand = operand;
    }

    public override EQryNodeType Type()
    {
      return ( EQryNodeType.Qry_Not );
    }

    public override void CopyFrom(PnPQryNode other)
    {
      m_operand = (PnPQryNode)((PnPQryNot)other).m_operand.Clone();
    }

    public override bool executeBExpr(object o)
    {
      return ( !m_operand.executeBExpr(o) );
    }

    internal override string ToDefaultSQLString(PnPSQLFormatter formatter)
    {
      return ( "NOT (" + m_operand.ToSQLString(formatter) + ")" );
    }
  }

  /// <summary>
  /// True when its value compares equal to one of the list.
  /// </summary>
  public class PnPQryIn : PnPQryNode
  {
    private PnPQryNode m_value;
    private List<PnPQryNode> m_list = new List<PnPQryNode>();

    public PnPQryNode Value
    {
      get { return ( m_value ); }
      set { m_value = value; }
    }

    public List<PnPQryNode> Items
    {
      get { return ( m_list ); }
    }

    public override EQryNodeType Type()
    {
      return ( EQryNodeType.Qry_In );
    }

    public override void CopyFrom(PnPQryNode other)
    {
      PnPQryIn src = (PnPQryIn)other;
      m_value = (PnPQryNode)src.m_value?.Clone();
      m_list = src.m_list.ConvertAll(item => (PnPQryNode)item.Clone());
    }

    public override bool executeBExpr(object o)
    {
      object value = m_value.executeSExpr(o);
      return ( m_list.Exists(item => CompareValues(value, item.executeSExpr(o))) );
    }

    internal override string ToDefaultSQLString(PnPSQLFormatter formatter)
    {
      List<string> items = m_list.ConvertAll(item => item.ToSQLString(formatter));
      return ( m_value.ToSQLString(formatter) + " IN (" + String.Join(",", items) + ")" );
    }
  }

  /// <summary>
  /// Makes the nodes the parser builds for names, equalities and IN lists; a derived production
  /// puts its own nodes into the tree.
  /// </summary>
  public class PnPQryProduction
  {
    /// <summary>
    /// The plain production holds nothing of its own to release.
    /// </summary>
    protected void Dispose(bool disposing)
    {
    }

    public virtual PnPQryObjectRef makeObjectRef()
    {
      return ( new PnPQryObjectRef() );
    }

    public virtual PnPQryCompare makeEq()
    {
      return ( new PnPQryEq() );
    }

    public virtual PnPQryIn makeIn()
    {
      return ( new PnPQryIn() );
    }
  }

  /// <summary>
  /// Parses condition text: OR, AND, NOT (any case), parentheses, <c>=</c>, <c>IN (v, ...)</c>,
  /// literals ('text' with '' inside, numbers, NULL) and names <c>Name</c> or <c>Qualifier.Name</c>.
  /// </summary>
  public sealed class PnPQryParser
  {
    private readonly string m_text;
    private readonly PnPQryProduction m_production;
    private int m_pos;

    private PnPQryParser(string text, PnPQryProduction production)
    {
      m_text = text ?? String.Empty;
      m_production = production;
      m_pos = 0;
    }

    /// <summary>
    /// Returns the root node of the condition; a syntax error throws PnPExpressionException.
    /// </summary>
    public static PnPQryNode Parse(string expression, PnPQryProduction production)
    {
      PnPQryParser parser = new PnPQryParser(expression, production);
      PnPQryNode root = parser.ParseOr();

      parser.SkipSpace();
      if (parser.m_pos < parser.m_text.Length)
        throw Invalid();

      return ( root );
    }

    private PnPQryNode ParseOr()
    {
      PnPQryNode node = ParseAnd();
      while (TakeWord("OR"))
        node = new PnPQryOr { Left = node, Right = ParseAnd() };
      return ( node );
    }

    private PnPQryNode ParseAnd()
    {
      PnPQryNode node = ParseNot();
      while (TakeWord("AND"))
        node = new PnPQryAnd { Left = node, Right = ParseNot() };
      return ( node );
    }

    private PnPQryNode ParseNot()
    {
      if (TakeWord("NOT"))
        return ( new PnPQryNot(ParseNot()) );

      if (Take('('))
      {
        PnPQryNode inner = ParseOr();
        Expect(')');
        return ( inner );
      }

      PnPQryNode value = ParseValue();
      if (Take('='))
      {
        PnPQryCompare eq = m_production.makeEq();
        eq.Left = value;
        eq.Right = ParseValue();
        return ( eq );
      }

      if (TakeWord("IN"))
      {
        PnPQryIn node = m_production.makeIn();
        node.Value = value;
        Expect('(');
        do
          node.Items.Add(ParseValue());
        while (Take(','));
        Expect(')');
        return ( node );
      }

      throw Invalid();
    }

    private PnPQryNode ParseValue()
    {
      SkipSpace();
      if (m_pos >= m_text.Length)
        throw Invalid();

      char c = m_text[m_pos];
      if (c == '\'')
        return ( new PnPQryLiteral(ReadText()) );
      if (Char.IsDigit(c) || c == '-' || c == '.')
        return ( new PnPQryLiteral(ReadNumber()) );

      string word = ReadWord();
      if (String.Compare(word, "NULL", StringComparison.OrdinalIgnoreCase) == 0)
        return ( new PnPQryLiteral(DBNull.Value) );
      if (IsKeyword(word))
        throw Invalid();

      PnPIdent schema = new PnPIdent();
      PnPIdent name = new PnPIdent(word);
      if (Take('.'))
      {
        schema = name;
        SkipSpace();
        name = new PnPIdent(ReadWord());
      }

      PnPQryObjectRef objRef = m_production.makeObjectRef();
      objRef.Name = new PnPQryObjectName(schema, name);
      Type t = null;
      objRef.prepareSExpr(ref t, m_production);
      return ( objRef );
    }

    private string ReadText()
    {
      System.Text.StringBuilder text = new System.Text.StringBuilder();
      m_pos++;
      while (true)
      {
        int quote = m_text.IndexOf('\'', m_pos);
        if (quote < 0)
          throw Invalid();

        text.Append(m_text, m_pos, quote - m_pos);
        m_pos = quote + 1;
        if (m_pos < m_text.Length && m_text[m_pos] == '\'')
        {
          text.Append('\'');
          m_pos++;
        }
        else
          return ( text.ToString() );
      }
    }

    private object ReadNumber()
    {
      int start = m_pos;
      if (m_text[m_pos] == '-')
        m_pos++;
      while (m_pos < m_text.Length && (Char.IsDigit(m_text[m_pos]) || m_text[m_pos] == '.'))
        m_pos++;

      string number = m_text.Substring(start, m_pos - start);
      long whole;
      double real;
      if (Int64.TryParse(number, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out whole))
        return ( whole );
      if (Double.TryParse(number, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out real))
        return ( real );

      throw Invalid();
    }

    /// <summary>
    /// Reads a word that starts with a letter or '_' and goes on with letters, digits or '_'.
    /// </summary>
    private string ReadWord()
    {
      int start = m_pos;
      if (m_pos < m_text.Length && (Char.IsLetter(m_text[m_pos]) || m_text[m_pos] == '_'))
        while (m_pos < m_text.Length && (Char.IsLetterOrDigit(m_text[m_pos]) || m_text[m_pos] == '_'))
          m_pos++;

      if (m_pos == start)
        throw Invalid();

      return ( m_text.Substring(start, m_pos - start) );
    }

    private static bool IsKeyword(string word)
    {
      foreach (string keyword in new string[] { "AND", "OR", "NOT", "IN" })
        if (String.Compare(word, keyword, StringComparison.OrdinalIgnoreCase) == 0)
          return ( true );

      return ( false );
    }

    /// <summary>
    /// Moves past the keyword when it comes next as a whole word, in any case.
    /// </summary>
    private bool TakeWord(string keyword)
    {
      SkipSpace();
      int end = m_pos + keyword.Length;
      if (end > m_text.Length || String.Compare(m_text, m_pos, keyword, 0, keyword.Length, StringComparison.OrdinalIgnoreCase) != 0)
        return ( false );
      if (end < m_text.Length && (Char.IsLetterOrDigit(m_text[end]) || m_text[end] == '_'))
        return ( false );

      m_pos = end;
      return ( true );
    }

    private bool Take(char c)
    {
      SkipSpace();
      if (m_pos >= m_text.Length || m_text[m_pos] != c)
        return ( false );

      m_pos++;
      return ( true );
    }

    private void Expect(char c)
    {
      if (!Take(c))
        throw Invalid();
    }

    private void SkipSpace()
    {
      while (m_pos < m_text.Length && Char.IsWhiteSpace(m_text[m_pos]))
        m_pos++;
    }

    private static PnPExpressionException Invalid()
    {
      return ( new PnPExpressionException(EQryError.Qry_InvalidExpression) );
    }
  }

  /// <summary>
  /// Writes parsed conditions as SQL; a derived formatter sees every node, since child nodes are
  /// written through the formatter again.
  /// </summary>
  public class PnPSQLFormatter
  {
    /// <summary>
    /// Writes an identifier.
    /// </summary>
    public virtual string ToSQLString(ValueType ident)
    {
      return ( ((PnPIdent)ident).Body );
    }

    public virtual string ToSQLString(PnPQryNode node)
    {
      return ( node.ToDefaultSQLString(this) );
    }
  }
}
