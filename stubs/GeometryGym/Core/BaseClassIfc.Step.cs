// Replacement of the IFC toolkit: helpers of the entity base for the STEP form. Own code written from the callers in vdIFC; see README.
namespace GeometryGym.Ifc
{
    public abstract partial class BaseClassIfc
    {
        /// <summary>The base's attribute names followed by more.</summary>
        internal static string[] Extend(string[] names, params string[] more)
        {
            string[] result = new string[names.Length + more.Length];
            names.CopyTo(result, 0);
            more.CopyTo(result, names.Length);
            return result;
        }
        /// <summary>The entity name written for that release (the class name unless a release lacks the entity).</summary>
        internal virtual string StepName(ReleaseVersion release) { return GetType().Name.ToUpperInvariant(); }
    }
}
