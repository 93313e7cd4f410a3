// Replacement of the IFC toolkit: the base of every IFC entity (index, database, STEP attribute order). Own code written from the callers in vdIFC; see README.
namespace GeometryGym.Ifc
{
    public abstract partial class BaseClassIfc
    {
        /// <summary>
        /// The release a database reads or writes. Nested, because PEnums.cs already declares an internal
        /// GeometryGym.Ifc.ReleaseVersion that a public class cannot expose; inside every entity class
        /// the simple name ReleaseVersion finds this one.
        /// </summary>
        public enum ReleaseVersion { IFC2x3, IFC4 }

        /// <summary>The #n of the entity.</summary>
        public int Index { get; internal set; }
        public DatabaseIfc Database { get; internal set; }
        /// <summary>Used by the reader (through reflection).</summary>
        protected BaseClassIfc() { }
        /// <summary>Registers the entity in the database (assigns Index).</summary>
        protected BaseClassIfc(DatabaseIfc db) { db?.appendObject(this); }
        /// <summary>
        /// STEP attributes in schema order for that release, as names of fields/properties of this class or its bases.
        /// "" = an attribute not kept (read: ignored, written: $); "*" = derived (written *).
        /// </summary>
        protected internal virtual string[] StepAttributes(ReleaseVersion release) { return new string[0]; }
        /// <summary>Called once for every entity after a file is read and all references resolved: fills inverse relations.</summary>
        protected internal virtual void Initialize() { }
    }
}
