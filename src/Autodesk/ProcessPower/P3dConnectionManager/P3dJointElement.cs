/*
 * Holds one joint element, made of a part type, the names of an in port and an out port, and a
 * filter expression text, and serializes it as an XML "JointElement". FindSpecParts parses the
 * filter, turns it into an SQL condition through FilterFormater, and asks the parts repository for
 * parts of the part type that match. References qualified E1 and E2 take the values of the in and
 * out part properties. The parsed filter is cached and dropped whenever Filter is set. Equality
 * looks only at the four strings.
 */
using Autodesk.ProcessPower.DataObjects.Expression;
using System;
using System.Collections.Specialized;
using System.Xml.Serialization;
using Autodesk.ProcessPower.PartsRepository;

namespace Autodesk.ProcessPower.P3dConnectionManager
{
    [XmlType("JointElement", IncludeInSchema = false)]
    [Serializable()]
    public partial class P3dJointElement : IDisposable, IEquatable<P3dJointElement>
    {
        protected string m_partType;
        protected string m_portIn;
        protected string m_portOut;
        protected string m_filter;
        /// <summary>
        /// Parsed form of m_filter; null means it has not been parsed yet, or the filter has
        /// changed since it was.
        /// </summary>
        protected PnPQryNode m_expr;
        /// <summary>
        /// Exposed through the get-only Queries property; callers can still add to or clear the
        /// collection itself.
        /// </summary>
        protected StringCollection m_queries;

        public P3dJointElement(string partType, string pIn, string pOut, string filter)
        {
            m_partType = partType;
            m_portIn = pIn;
            m_portOut = pOut;
            m_filter = filter;
            m_expr = null;
            // Either constructor leaves a non-null collection, so Queries can be used straight
            // away.
            m_queries = new StringCollection();
        }

        public P3dJointElement()
        {
            // Strings start empty rather than null, so two new elements compare equal and
            // FindSpecParts takes its empty-filter path.
            m_partType = String.Empty;
            m_portIn = String.Empty;
            m_portOut = String.Empty;
            m_filter = String.Empty;
            m_expr = null;
            m_queries = new StringCollection();
        }

        private void ReleaseManaged()
        {
        }

        private void ReleaseUnmanaged()
        {
        }

        [System.Xml.Serialization.XmlAttribute]
        public String PartType
        {
            get { return m_partType; }
            set { m_partType = value; }
        }

        public String Filter
        {
            get { return m_filter; }
            // Clearing the cache makes the next FindSpecParts call parse the new text instead of
            // reusing the old tree.
            set { m_filter = value; m_expr = null; }
        }

        public String PortIn
        {
            get { return m_portIn; }
            set { m_portIn = value; }
        }

        public String PortOut
        {
            get { return m_portOut; }
            set { m_portOut = value; }
        }

        public override bool Equals(object src)
        {
            P3dJointElement other = src as P3dJointElement;
            if (other == null)
            {
                return false;
            }

            // A null argument or any other type gives false; otherwise the typed overload decides.
            return Equals(other);
        }

        public virtual bool Equals(P3dJointElement src)
        {
            // String == compares ordinally and is case-sensitive. The query collection and the
            // cached tree are not part of equality.
            if (src != null
             && m_partType == src.m_partType
             && m_filter == src.m_filter
             && m_portIn == src.m_portIn
             && m_portOut == src.m_portOut)
            {
                return true;
            }

            return false;
        }

        public StringCollection Queries
        {                                               
            get { return m_queries; }
        }

        /// <summary>
        /// Finds the parts that this element's own filter selects.
        /// </summary>
        public unsafe PartQueryResults FindSpecParts(PartsRepository.PartsRepository rep, P3dPartProperties iprops, P3dPartProperties oprops, NativeBlock24C* errs)
        {
            return FindSpecParts(m_filter, rep, iprops, oprops, errs);
        }

        /// <summary>
        /// Finds the parts of this element's part type that the filter selects, its E1 and E2 names
        /// taking the values of iprops and oprops. An empty filter selects every part; one that
        /// can't be parsed throws PnPExpressionException. Nothing is written through errs.
        /// </summary>
        public unsafe PartQueryResults FindSpecParts(string filter, PartsRepository.PartsRepository rep, P3dPartProperties iprops, P3dPartProperties oprops, NativeBlock24C* errs)
        {
            if (String.IsNullOrEmpty(filter))
            {
                return rep.GetParts(m_partType, "");
            }

            // The element's own filter is parsed once and kept until Filter changes; any other
            // filter is parsed for this call alone.
            PnPQryNode expr;
            if (filter == m_filter)
            {
                if (m_expr == null)
                {
                    // Parsed with the plain PnPQryProduction, so the tree holds the library's own
                    // node kinds. E1 and E2 are resolved only later, by FilterFormater while the
                    // SQL is written.
                    m_expr = PnPQryParser.Parse(filter, new PnPQryProduction());
                }
                expr = m_expr;
            }
            else
            {
                expr = PnPQryParser.Parse(filter, new PnPQryProduction());
            }

            // For example, the filter "Material = E1.Material", with no Material value on the in
            // part, becomes an Is Null test on the left column. FilterFormater emits NULL for the
            // missing value, and its equality branch rewrites the comparison.
            return rep.GetParts(m_partType, expr.ToSQLString(new FilterFormater(iprops, oprops)));
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Both release methods are empty, so disposing changes no field and the element stays
            // usable afterwards.
            if (disposing)
            {
                ReleaseManaged();
            }
            else
            {
                ReleaseUnmanaged();
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
