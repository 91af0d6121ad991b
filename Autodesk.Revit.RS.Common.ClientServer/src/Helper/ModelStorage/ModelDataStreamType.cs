/*
 * Model data stream kinds numbered 0 to 13, in an order that differs from ModelDataResourceType.
 */
namespace Autodesk.Revit.RS.Common.ClientServer.Helper.ModelStorage
{
    public enum ModelDataStreamType
    {
        mdstGlobalData = 0,
        mdstHistoryTable,
        mdstElementTable,
        mdstWorksetTable,
        mdstIncrementTable,
        mdstFormats,
        mdstContents,
        mdstPreview,
        mdstBasicFileInfo,
        mdstContentDocuments,
        mdstTransmissionData,
        mdstProjectInformation,
        mdstLinkData,
        mdstElementStream,

        /// <summary>
        /// Aliases mark the first and last non-element streams, with earlier ends under the older
        /// names. The current end is mdstLinkData at 12, so mdstElementStream at 13 falls outside
        /// the non-element range.
        /// </summary>
        mdstFirstNonElementStream = mdstGlobalData,
        mdstLastNonElementStream2011 = mdstBasicFileInfo,
        mdstLastNonElementStream2012 = mdstTransmissionData,
        mdstLastNonElementStream2013 = mdstProjectInformation,
        mdstLastNonElementStream2015 = mdstLinkData,
        mdstLastNonElementStream = mdstLinkData,
    };
}
