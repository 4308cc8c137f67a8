/*
 * Evaluates joint filter expressions against the properties of two parts: E1 names the in part and
 * E2 the out part. JointProduction makes parser nodes bound to a JointConditionContext. In those
 * nodes, PartPropertyReference resolves names and their types in prepareSExpr and reads values in
 * executeSExpr, and PartPropertyEq compares values with its own null rules. FilterFormater instead
 * writes a parsed filter out as SQL, with E1 and E2 values placed inline as literals; other
 * qualifiers can be renamed through QualifierMapper. prepareSExpr must run before executeSExpr,
 * because it sets the flags that executeSExpr reads.
 */
using System;
using System.Collections.Generic;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.DataObjects.Expression;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.P3dConnectionManager;

/// <summary>
/// Is passed to the node classes when they are made, and again as the object argument when they are
/// evaluated.
/// </summary>
class JointConditionContext
{
    public P3dPartProperties InProps;
    public P3dPartProperties OutProps;
    public String m_ndUnits;

    public JointConditionContext(P3dPartProperties inprops, P3dPartProperties outprops, string ndUnits)
    {
        InProps = inprops;
        OutProps = outprops;
        m_ndUnits = ndUnits;
    }
};

class PartPropertyReference : PnPQryObjectRef
{
    /// <summary>
    /// Set by prepareSExpr; true makes executeSExpr read InProps, false makes it read OutProps.
    /// </summary>
    protected Boolean m_bInProp;
    protected Boolean m_bPortProp;
    /// <summary>
    /// True for the NominalDiameter port property, whose value then comes from GetNominalDiameter.
    /// </summary>
    protected Boolean m_bNd;
    protected String m_name;
    protected JointConditionContext m_ctx;

    /// <summary>
    /// Used by Clone. If the copy throws, the half-built node is disposed and the exception
    /// continues.
    /// </summary>
    public PartPropertyReference(PartPropertyReference other) : 
        base()
    {
        bool success = false;
        try
        {
            CopyFrom(other);
            success = true;
        }
        finally
        {
            if(success == false)
            {
                Dispose(true);
            }
        }
    }

    public PartPropertyReference(JointConditionContext ctx) : 
        base()
    {
        bool success = false;
        try
        {
            m_bInProp = false;
            m_bPortProp = false;
            m_name = String.Empty;
            m_ctx = ctx;
            m_bNd = false;
            success = true;
        }
        finally
        {
            if(success == false)
            {
                Dispose(true);
            }
        }
    }

    public void CopyFrom(PartPropertyReference other)
    {
        // The base copy comes first. The flags resolved by prepareSExpr are copied too, so a clone
        // can execute without being prepared again. The context is shared, not copied.
        base.CopyFrom(other);
        m_bInProp = other.m_bInProp;
        m_bPortProp = other.m_bPortProp;
        m_name = other.m_name;
        m_ctx = other.m_ctx;
        m_bNd = other.m_bNd;
    }

    public override object Clone()
    {
        return new PartPropertyReference(this);
    }

    public override void prepareSExpr(
        ref System.Type t,
        object o)
    {
        try
        {
            P3dPartProperties pProps = null;
            PnPColumn pPortProp, pProp;

            // Only the E1 and E2 qualifiers are accepted. Any other qualifier leaves pProps null
            // and raises "Wrong qualifier.", which the catch below turns into
            // PnPExpressionException.
            if (this.Name.Schema.CompareTo(new PnPIdent("E1")) == 0)
            {
                pProps = m_ctx.InProps;
                m_bInProp = true;
            }
            else
            {
                if (this.Name.Schema.CompareTo(new PnPIdent("E2")) == 0)
                {
                    pProps = m_ctx.OutProps;
                    m_bInProp = false;
                }
            }

            if (pProps == null)
            {
                throw new System.Exception("Wrong qualifier.");
            }

            Boolean bPortProp = false;

            // Port definitions are checked before part definitions. FilterFormater and
            // executeSExpr use the same order.
            pPortProp = pProps.GetPortPropertyDefinition(this.Name.Name.Body);
            if (pPortProp != null)
            {
                bPortProp = true;
                // The name comparison goes through PnPDatabase.CompareIdentifiers. A match reports
                // the type NominalDiameter instead of the column's type, so later comparisons work
                // on that type.
                m_bNd = PnPDatabase.CompareIdentifiers(pPortProp.Name, "NominalDiameter") == 0;
                if (m_bNd)
                {
                    t = typeof(NominalDiameter);
                }
                else
                {
                    t = pPortProp.ColumnType;
                }
            }
            else
            {
                pProp = pProps.GetPartPropertyDefinition(this.Name.Name.Body);
                if (pProp != null)
                {
                    t = pProp.ColumnType;
                }
                else
                {
                    throw new System.Exception(String.Format("Property {0}not found.", this.Name.Name.Body));
                }
            }

            m_bPortProp = bPortProp;
            m_name = this.Name.Name.Body;

        }
        catch (Exception)
        {
            // Every failure becomes the same Qry_InvalidExpression error, and the inner message is
            // discarded.
            throw new PnPExpressionException(EQryError.Qry_InvalidExpression);
        }
    }


    public override object executeSExpr(object o)
    {
        P3dPartProperties pProps;

        // The context comes from the evaluation argument, not from m_ctx, so one prepared node can
        // be evaluated for other part pairs. Any other object type throws InvalidCastException.
        JointConditionContext ctx = (JointConditionContext)o;

        if (m_bInProp == true)
        {
            pProps = ctx.InProps;
        }
        else
        {
            pProps = ctx.OutProps;
        }

        if (m_bNd == true)
        {
            return pProps.GetNominalDiameter(); 
        }

        object value;
        if (m_bPortProp == true)
        {                
            value = pProps.GetPortProperty(m_name); 
        }
        else
        {                
            value = pProps.GetPartProperty(m_name);
        }

        // A missing value becomes DBNull, so PartPropertyEq's null rules apply to it.
        if (value == null)
        {
            return System.DBNull.Value;
        }

        return value;
    }


    public Boolean isND()
    {
        return m_bNd;
    }
}


class PartPropertyEq : PnPQryEq
{
    protected JointConditionContext m_ctx;
    public PartPropertyEq(PartPropertyEq other) : 
        base()
    {
        bool success = false;
        try
        {
            CopyFrom(other);
            success = true;
        }
        finally
        {
            if (success == false)
            {
                Dispose(true);
            }
        }

    }

    public PartPropertyEq(JointConditionContext ctx) : 
        base()
    {
        bool success = false;
        try
        {
            m_ctx = ctx;
            success = true;
        }
        finally
        {
            if(success == false)
            {
                Dispose(true);
            }
        }
    }

    public void CopyFrom(PartPropertyEq other)
    {
        base.CopyFrom(other);
        m_ctx = other.m_ctx;
    }

    public override object Clone()
    {
        return new PartPropertyEq(this);
    }


    /// <summary>
    /// Examples: DBNull against DBNull gives true. DBNull against "" gives true, but DBNull against
    /// "A" gives false. DBNull against 5 gives false. Anything else goes to the base comparison.
    /// </summary>
    public override Boolean executeBExpr(object o)
    {
        object l = Left.executeSExpr(o);
        object r = Right.executeSExpr(o);

        if (l == System.DBNull.Value && r == System.DBNull.Value)
        {
            return true;
        }

        if ((l == System.DBNull.Value && r.GetType() == typeof(string)) ||
            (r == System.DBNull.Value && l.GetType() == typeof(string)))
        {
            Object val = (l == System.DBNull.Value) ? r : l;
            return String.IsNullOrEmpty((String)val);
        }

        if ( l == System.DBNull.Value ||
             r == System.DBNull.Value )
        {
            return false;
        }           

        return base.compare(l, r);
    }
};  

/// <summary>
/// Only binds the context. The In test itself is evaluated by PnPQryIn, with no DBNull special
/// cases.
/// </summary>
class PartPropertyIn : PnPQryIn
{
    protected JointConditionContext m_ctx;

    public PartPropertyIn(PartPropertyIn other) :
        base()
    {
        bool success = false;
        try
        {
            CopyFrom(other);
            success = true;
        }
        finally
        {
            if (success == false)
            {
                Dispose(true);
            }
        }
    }

    public PartPropertyIn(JointConditionContext ctx) : 
        base()
    {
        bool success = false;
        try
        {
            m_ctx = ctx;
            success = true;
        }
        finally
        {
            if(success == false)
            {
                Dispose(true);
            }
        }
    }

    public void CopyFrom(PartPropertyIn other)
    {
        base.CopyFrom(other);
        m_ctx = other.m_ctx;
    }

    public override object Clone()
    {
        return new PartPropertyIn(this);
    }     
};    

/// <summary>
/// The parser asks this factory for nodes. Object references, equality tests and In tests come back
/// as the context-bound classes above; every other node kind keeps its default.
/// </summary>
class JointProduction : PnPQryProduction
{
    public JointProduction(JointConditionContext ctx) : 
        base()
    {
        bool success = false;
        try
        {
            m_ctx = ctx;
            success = true;
        }
        finally
        {
            if(success == false)
            {
                Dispose(true);
            }
        }
    }

    protected JointConditionContext m_ctx;    

    public override PnPQryObjectRef makeObjectRef()
    {
        // Every reference gets the same context; which of its two property sets to use is decided
        // later, in prepareSExpr.
        return new PartPropertyReference(m_ctx);
    }

    public override PnPQryCompare makeEq()
    {
        return new PartPropertyEq(m_ctx);
    }

    public override PnPQryIn makeIn()
    {
        return new PartPropertyIn(m_ctx);
    }
};

class FilterFormater : PnPSQLFormatter
{
    P3dPartProperties m_iprops;
    P3dPartProperties m_oprops;
    /// <summary>
    /// Renames qualifiers other than E1 and E2 in the SQL output; null means no renaming.
    /// </summary>
    Dictionary<PnPIdent, PnPIdent> m_qualifierMapper;
    /// <summary>
    /// Set when any reference is renamed and never cleared, so it covers everything this formatter
    /// has written.
    /// </summary>
    Boolean m_qualifierMapped;

    public FilterFormater(P3dPartProperties iprops, P3dPartProperties oprops)
    {
        m_iprops = iprops;
        m_oprops = oprops;
        m_qualifierMapper = null;
        m_qualifierMapped = false;
    }

    public Dictionary<PnPIdent, PnPIdent> QualifierMapper
    {
        get { return m_qualifierMapper; }
        set { m_qualifierMapper = value; }
    }

    public Boolean QualifierMapped
    {
        get { return m_qualifierMapped; }
    }

    public override string ToSQLString(System.ValueType ident)
    {
        return base.ToSQLString(ident);
    }

    public override string ToSQLString(PnPQryNode node)
    {
        PnPQryObjectRef objRef = null;
        P3dPartProperties pProps = null;
        Boolean bNd = false;

        if(node.Type() == EQryNodeType.Qry_ObjectRef)
        {
            objRef = (PnPQryObjectRef)node;

            // The flag is set before the qualifier is checked. It matters only once E1 or E2 has
            // chosen a property set.
            if (PnPDatabase.CompareIdentifiers(objRef.Name.Name.Body, "NominalDiameter") == 0)
            {
                bNd = true;
            }

            if (objRef.Name.Schema.CompareTo(new PnPIdent("E1")) == 0)
            {
                pProps = m_iprops;
            }
            else if (objRef.Name.Schema.CompareTo(new PnPIdent("E2")) == 0)
            {
                pProps = m_oprops;
            }
            else
            {
                if (m_qualifierMapper != null)
                {
                    if (m_qualifierMapper.ContainsKey(objRef.Name.Schema))
                    {
                        // The name is cloned so the parsed tree keeps its own qualifier. With a
                        // mapper {P→S}, the reference P.Size is written with S as its qualifier.
                        PnPQryObjectName qualName = (PnPQryObjectName)objRef.Name.Clone();
                        qualName.Schema = m_qualifierMapper[qualName.Schema];
                        m_qualifierMapped = true;
                        return qualName.ToSQLString(null);
                    }
                }
            }
        }
        else if (node.Type() == EQryNodeType.Qry_Eq)
        {
            string rightSql, leftSql;
            bool leftNull, rightNull;
            PnPQryEq pNode = (PnPQryEq)node;

            // Both sides pass through this formatter again, so E1 and E2 references inside them
            // are already literals when the NULL checks run.
            leftSql = pNode.Left.ToSQLString(this);
            rightSql = pNode.Right.ToSQLString(this);

            // The match ignores case. Both sides NULL gives "1=1", which is always true; one side
            // NULL gives an Is Null test on the other side.
            leftNull = String.Compare(leftSql, "NULL", true) == 0;
            rightNull = String.Compare(rightSql, "NULL", true) == 0;
            if (leftNull)
            {
                if (rightNull) return "1=1";
                return String.Format("{0} Is Null", rightSql);
            }
            if (rightNull)
            {
                return String.Format("{0} Is Null", leftSql);
            }
            return String.Format("{0}={1}", leftSql, rightSql);
        }

        if (pProps == null)
        {
            // Unqualified references, unmapped qualifiers and all other node kinds fall back to
            // the base formatter.
            return base.ToSQLString(node);
        }

        // A part with no size gives NULL, as a missing value does below.
        if (bNd)
        {
            NominalDiameter nd = pProps.GetNominalDiameter();
            return (nd == null) ? "NULL" : PnPDatabase.ToSQLLiteral(nd.ToString());
        }

        // Port value wins over part value; if neither exists NULL is emitted, which the Qry_Eq
        // branch turns into an Is Null test.
        object value = pProps.GetPortProperty(objRef.Name.Name.Body);
        if (value == null)
        {
            value = pProps.GetPartProperty(objRef.Name.Name.Body);
            if (value == null)
            {
                return "NULL";
            }
        }

        // The value is passed to PnPDatabase.ToSQLLiteral as an object, whatever its type.
        return PnPDatabase.ToSQLLiteral(value);
    }
};
