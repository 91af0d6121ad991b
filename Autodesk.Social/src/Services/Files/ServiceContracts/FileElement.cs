/*
 * Data contract describing a stored file: its id, size, creation time, uploading flag and
 * attribute dictionary. ExtensionData keeps members this type does not know about, so they survive
 * a round trip.
 */
namespace Autodesk.Social.Services.Files.ServiceContracts
{

	using System.Collections.Generic;
	using System.Runtime.Serialization;

	[System.Runtime.Serialization.DataContractAttribute(Name="FileElement", Namespace="http://autodesk.com/files/2009/01")]
	public class FileElement : IExtensibleDataObject
	{
		/// <summary>
		/// Starts as an empty dictionary, so a newly constructed element never has null attributes;
		/// the setter can still assign null.
		/// </summary>
		private IDictionary<string, object> _attributes = new Dictionary<string, object>();

		[DataMember(Name = "Id")]
		public string Id { get; set; }

		[DataMember(Name = "Size")]
		public long Size { get; set; }

		[DataMember(Name = "CreationTime")]
		public System.DateTime CreationTime { get; set; }

		[DataMember(Name = "IsUploading")]
		public bool IsUploading { get; set; }

		[DataMember(Name = "Attributes")]
		public IDictionary<string, object> Attributes
		{
			get { return _attributes; }
			set { _attributes = value; }
		}

		public ExtensionDataObject ExtensionData { get; set; }
	}
}
