/*
 * Serializable lock outcomes numbered from 0 in declaration order, with Unknown as 0 so an unset
 * value reads as Unknown.
 */
using System.Runtime.Serialization;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Locks
{
    [DataContract(Name = "LockStatus", Namespace = "http://Autodesk.Revit.RevitServer.DataContract.Locks")]
    public enum LockStatus
    {
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        Locked,
        [EnumMember]
        Unlocked,
        [EnumMember]
        Busy,
        [EnumMember]
        Missing,
        [EnumMember]
        GaveUp,

        /// <summary>
        /// WasLocked is 6 and WasNotLocked is 7, following on from GaveUp at 5.
        /// </summary>
        [EnumMember]
        WasLocked,
        [EnumMember]
        WasNotLocked,
    }
}
