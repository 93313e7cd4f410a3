using System;

namespace vdIFC
{
    /// <summary>
    /// Kept only for compatibility with existing callers.
    /// </summary>
    public class IFCGlobals
    {
        /// <summary>
        /// This method is no longer in use. Parallel Loops automatically initialized for applications use .Net Framework 4.x and up
        /// </summary>
        /// <param name="bEnable">This is no longer in use.</param>
        [Obsolete("This method is no longer in use.Parallel Loops automatically initialized for applications use .Net Framework 4.x and up", false)]
        public void InitParallelLoops(bool bEnable)
        {

        }
    }
}
