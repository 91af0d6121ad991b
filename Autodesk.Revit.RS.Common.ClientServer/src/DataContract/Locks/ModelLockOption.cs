/*
 * Combinable lock flags, for example LockRead | LockWrite gives 3, while LockNone is 0.
 */
using System;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Locks
{
    [Flags]
    public enum ModelLockOption
    {
        LockNone = 0,
        LockRead = 1,
        LockWrite = 2,

        LockNonExclusiveReadOrWrite = 128,
    }
}
