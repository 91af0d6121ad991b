/*
 * Version levels from BFISV_Orig at 0 to BFISV_ModelIdentity at 10. BFISV_Max is 11, one past the
 * last level, and so equals the number of levels.
 */
namespace Autodesk.Revit.RS.Common.ClientServer.Helper.ModelStorage
{
    public enum BasicFileInfoStreamVersion
    {
        BFISV_Orig = 0,
        BFISV_LastSavePath,
        BFISV_DetailedBuildVersion,
        BFISV_OpenWorksetDefault,
        BFISV_IsLT,

        BFISV_CentralModelIdentity,
        BFISV_LocaleWhenSaved,

        BFISV_AllLocalChangesSavedToCentral,
        BFISV_LatestCentralVersionAndEpisode,

        BFISV_UniqueDocumentVersionIdentifier,

        BFISV_ModelIdentity,

        BFISV_Max
    }
}
