// Stand-in of the CAD host: constants, exceptions, the document component, ProgressMeter, undo history, and the namespaces the plug-in imports without calling anything. Not the host itself; see README.
using System;
using System.ComponentModel;
using VectorDraw.Professional.vdObjects;

namespace VectorDraw.Professional.Constants
{
    public enum VdConstHorJust
    {
        Left,
        Middle,
    }
    public enum VdConstVerJust
    {
        Baseline,
        Top,
    }
    public enum VdConstSplineFlag
    {
        SFlagNONE = 0,
        VdUniformQSplinePoly = 1,
        VdUniformCSplinePoly = 2,
    }
}

namespace VectorDraw.Professional.Exceptions
{
    /// <summary>Thrown for a table entry name the tables do not accept.</summary>
    public partial class InvalidTableNameException : Exception
    {
        /// <summary>False for an empty name or one holding any of &lt;&gt;/\":;?*|,=`.</summary>
        public static bool IsTableNameValid(string name)
        {
            return !string.IsNullOrEmpty(name) && name.IndexOfAny("<>/\\\":;?*|,=`".ToCharArray()) < 0;
        }
    }
}

namespace VectorDraw.Professional.Components
{
    /// <summary>A component that holds a document of its own.</summary>
    public partial class vdDocumentComponent : Component
    {
        public vdDocument Document { get; } = new vdDocument();
    }
}

namespace VectorDraw.Professional.ComponentModel
{
    public interface INamedObject
    {
        string Name { get; set; }
    }

    /// <summary>Shows each item of a collection as an expanded row in a property grid.</summary>
    public partial class CollectionTypeConverter : ExpandableObjectConverter
    {
    }
}

namespace VectorDraw.Professional.Utilities
{
    /// <summary>Counts the steps of a long operation (no window).</summary>
    public partial class ProgressMeter
    {
        public int Current { get; private set; }
        public bool IsStarted { get; private set; }

        public void start(string caption, int total)
        {
            Current = 0;
            IsStarted = true;
        }
        public void Progress()
        {
            if (IsStarted)
                Current++;
        }
        public void stop()
        {
            IsStarted = false;
        }
    }
}

namespace VectorDraw.Professional.UndoRedo
{
    public interface IUpdate
    {
    }

    /// <summary>Undo history (plain: it records nothing), with the stack of enabled states.</summary>
    public partial class vdUndoHistory
    {
        readonly System.Collections.Generic.Stack<bool> mEnable = new System.Collections.Generic.Stack<bool>();

        public bool Enabled { get; private set; } = true;
        public void PushEnable(bool enable)
        {
            mEnable.Push(Enabled);
            Enabled = enable;
        }
        public void PopEnable()
        {
            if (mEnable.Count > 0)
                Enabled = mEnable.Pop();
        }
    }
}

namespace VectorDraw.Professional.Threading
{
    /// <summary>Holds no members: it only makes the imported namespace exist.</summary>
    internal static partial class NamespaceAnchor
    {
    }
}
namespace VectorDraw.Professional.TXTypes
{
    /// <summary>Holds no members: it only makes the imported namespace exist.</summary>
    internal static partial class NamespaceAnchor
    {
    }
}
namespace VectorDraw.Professional.ObjInspector
{
    /// <summary>Holds no members: it only makes the imported namespace exist.</summary>
    internal static partial class NamespaceAnchor
    {
    }
}
namespace VectorDraw.Professional.VectorObjects
{
    /// <summary>Holds no members: it only makes the imported namespace exist.</summary>
    internal static partial class NamespaceAnchor
    {
    }
}
namespace VectorDraw.Professional.vdColors
{
    /// <summary>Holds no members: it only makes the imported namespace exist.</summary>
    internal static partial class NamespaceAnchor
    {
    }
}
namespace VectorDraw.Professional.vdCommandLine
{
    /// <summary>Holds no members: it only makes the imported namespace exist.</summary>
    internal static partial class NamespaceAnchor
    {
    }
}
namespace VectorDraw.Actions
{
    /// <summary>Holds no members: it only makes the imported namespace exist.</summary>
    internal static partial class NamespaceAnchor
    {
    }
}
