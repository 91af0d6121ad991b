/*
 * Subclasses the interop ManagedAdWebServices type, adding only a parameterless constructor that
 * calls the base one.
 */
using Autodesk.C4R.AdWebServicesInterop;


namespace Autodesk.C4R.AdWebServicesInteropWrapper
{
    public class ManagedAdWebServicesWrapper : ManagedAdWebServices
    {
        public ManagedAdWebServicesWrapper() : base()
        { }
    }
}
