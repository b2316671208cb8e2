/*
 * Flags an axis number as targeted; new instances start at axis 0, targeted.
 */
using System;

namespace MAWorks.Data
{
    public class CTargetAxis
    {
        public int No;
        public Boolean IsTarget;

        public CTargetAxis()
        {
            No = 0;
            IsTarget = true;
        }
    }

}
