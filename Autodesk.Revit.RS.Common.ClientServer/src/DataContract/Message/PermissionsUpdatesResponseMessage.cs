/*
 * Carries one stream as the body of a wrapped WCF message contract and owns that stream, so
 * disposing the message closes it.
 */
using System;
using System.IO;
using System.ServiceModel;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Message
{
   [MessageContract(
      WrapperName = "PermissionsUpdatesResponseMessage",
      WrapperNamespace = "http://Autodesk.Revit.RS.Common.ClientServer.DataContract.Message",
      IsWrapped = true)]
   public class PermissionsUpdatesResponseMessage : IDisposable
   {
      [MessageBodyMember(Namespace = "http://Autodesk.Revit.RS.Common.ClientServer.DataContract.Message", Order = 0)]
      public Stream PermissionsUpdatesData { get; set; }

      #region IDispose
      public PermissionsUpdatesResponseMessage() { }

      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
      }

      protected virtual void Dispose(bool disposing)
      {
         // Closes the stream only on an explicit Dispose call, not from a finalizer, and skips it
         // when no stream was set.
         if ( disposing && PermissionsUpdatesData != null )
         {
            PermissionsUpdatesData.Close();
         }
      }
      #endregion

   }
}
