// Replacement of the IFC toolkit: defined-type values (labels, numbers, measures) that property values and unit factors hold. Own code written from the callers in vdIFC; see README.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GeometryGym.Ifc
{
    /// <summary>A value of a select of defined types; written as NAME(value) where the attribute is a select.</summary>
    public interface IfcValue
    {
        object Value { get; }
    }

    /// <summary>Base of the defined-type values: holds the plain value.</summary>
    public abstract partial class IfcValueBase : IfcValue
    {
        protected IfcValueBase(object value) { Value = value; }
        public object Value { get; private set; }
    }

    /// <summary>A typed value read whose type has no class: keeps its value (read only).</summary>
    internal sealed partial class IfcOtherValue : IfcValueBase
    {
        internal IfcOtherValue(object value) : base(value) { }
    }

    public partial class IfcLabel : IfcValueBase { public IfcLabel(string value) : base(value) { } }
    public partial class IfcReal : IfcValueBase { public IfcReal(double value) : base(value) { } }
    public partial class IfcInteger : IfcValueBase { public IfcInteger(int value) : base(value) { } }
    public partial class IfcBoolean : IfcValueBase { public IfcBoolean(bool value) : base(value) { } }
    public partial class IfcNumericMeasure : IfcValueBase { public IfcNumericMeasure(double value) : base(value) { } }
    public partial class IfcLengthMeasure : IfcValueBase { public IfcLengthMeasure(double value) : base(value) { } }
    public partial class IfcAreaMeasure : IfcValueBase { public IfcAreaMeasure(double value) : base(value) { } }
    public partial class IfcVolumeMeasure : IfcValueBase { public IfcVolumeMeasure(double value) : base(value) { } }
    public partial class IfcMassMeasure : IfcValueBase { public IfcMassMeasure(double value) : base(value) { } }
    public partial class IfcTimeMeasure : IfcValueBase { public IfcTimeMeasure(double value) : base(value) { } }
    /// <summary>A date and time, held as its ISO 8601 text (IFC2X3 has no such type: written there as a label).</summary>
    public partial class IfcDateTime : IfcValueBase
    {
        public IfcDateTime(DateTime value) : base(value.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)) { }
        internal IfcDateTime(string value) : base(value) { }
    }

    /// <summary>An angle as degrees, minutes, seconds (with their fraction from the millionths); all parts share the angle's sign.</summary>
    public partial class IfcCompoundPlaneAngleMeasure : IfcValue
    {
        public int mDegrees, mMinutes;
        public double mSeconds;
        /// <summary>From decimal degrees, e.g. 37.975 gives 37, 58, 30.</summary>
        public IfcCompoundPlaneAngleMeasure(double degrees)
        {
            double a = Math.Abs(degrees);
            long micro = (long)Math.Round(a * 3600e6);
            int sign = degrees < 0 ? -1 : 1;
            mDegrees = sign * (int)(micro / 3600000000L);
            mMinutes = sign * (int)(micro / 60000000L % 60);
            mSeconds = sign * (micro % 60000000L) / 1e6;
        }
        /// <summary>From the STEP list (degrees, minutes, seconds[, millionths]).</summary>
        internal IfcCompoundPlaneAngleMeasure(List<int> parts)
        {
            mDegrees = parts.Count > 0 ? parts[0] : 0;
            mMinutes = parts.Count > 1 ? parts[1] : 0;
            mSeconds = (parts.Count > 2 ? parts[2] : 0) + (parts.Count > 3 ? parts[3] / 1e6 : 0);
        }
        /// <summary>The STEP list: degrees, minutes, seconds, millionths of a second.</summary>
        public object Value
        {
            get
            {
                long micro = (long)Math.Round(mSeconds * 1e6);
                return new List<int> { mDegrees, mMinutes, (int)(micro / 1000000), (int)(micro % 1000000) };
            }
        }
    }
}
