// Plain stand-in for the native web-services interop assembly, which can't be had here: only the
// public parameterless constructor that ManagedAdWebServicesWrapper calls; nothing calls any member.
namespace Autodesk.C4R.AdWebServicesInterop
{
    public class ManagedAdWebServices
    {
        public ManagedAdWebServices()
        {
        }
    }
}
