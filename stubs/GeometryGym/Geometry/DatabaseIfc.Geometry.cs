// Replacement of the IFC toolkit: what the database keeps for the geometry it creates. Own code written from the callers in vdIFC; see README.
namespace GeometryGym.Ifc
{
    public partial class DatabaseIfc
    {
        /// <summary>The first geometric context made in this database: the context of the shape representations made.</summary>
        internal IfcGeometricRepresentationContext mGeometricContext;
    }
}
