/*
 * Lists the comparison outcomes recorded for each aspect of a diffed item.
 */
using MpInfoModel;


namespace MpDiff.Core
{
    public enum DiffState
    {
        NotApplicable = 0,
        Added,
        Deleted,
        Moved,
        Changed,
        Unchanged
    }
}
