namespace Autodesk.Revit.RS.Common.ClientServer.Helper.ModelStorage
{
    /// <summary>
    /// WS_MAX is one past the last state.
    /// </summary>
    public enum WorksharingState
    {
        WS_Central = 0,     // this is a central model
        WS_Local,           // this is a local model
        WS_InProgress,      // checkout or create local is in progress
        WS_CreatedLocal,    // this local model was created from a central model
        WS_MAX
    }
}
