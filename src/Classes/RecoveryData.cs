/*
 * Plain data holder with two settable string properties, RpxName and TmpName, and an integer
 * Status; it has no logic or validation.
 */
#pragma warning disable RCS1036 // Remove unnecessary blank line.

namespace ActiveReports_Designer.Classes
{
    public class RecoveryData
    {
        public string RpxName
        {
            get;
            set;
        }

        public string TmpName
        {
            get;
            set;
        }

        public int Status
        {
            get;
            set;
        }

#pragma warning restore RCS1036 // Remove unnecessary blank line.
    }
}
