/*
 * Declares a wrapped WCF message contract whose only body member is a success flag, and gives it
 * the standard dispose pattern.
 */
using System;
using System.ServiceModel;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Message
{
   [MessageContract(
      WrapperName = "ForceRelinquishExceptPermissionsResponseMessage",
      WrapperNamespace = "http://Autodesk.Revit.RS.Common.ClientServer.DataContract.Message",
      IsWrapped = true)]
   public class ForceRelinquishExceptPermissionsResponseMessage : IDisposable
   {
      [MessageBodyMember(Namespace = "http://Autodesk.Revit.RS.Common.ClientServer.DataContract.Message", Order = 0)]
      public bool DidSucceed { get; set; }

      #region IDispose
      public ForceRelinquishExceptPermissionsResponseMessage() { }

      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
      }

      /// <summary>
      /// The message holds no resources, so this does nothing, but subclasses can override it to
      /// release their own when disposing is true.
      /// </summary>
      protected virtual void Dispose(bool disposing)
      {
      }
      #endregion
   }
}
