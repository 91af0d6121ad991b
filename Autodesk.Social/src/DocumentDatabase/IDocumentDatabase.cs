using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Autodesk.Social.DocumentDatabase
{
	/// <summary>
	/// Interface defining a Document Database - this is responsible for modifying documents in the database.
	/// 
	/// Create is the basic method to create a document, which will create a document with the passed in fields
	/// 
	/// CreateDocument is a helper method which allows you to convert an object into a document and create it.
	/// 
	/// CreateDocumemntWithId allows you to create a document with a user-specified id (instead of using the server generated
	/// default id
	/// 
	/// AddDocumentsInBulk allows you to bulk create a bunch of documents
	/// 
	/// </summary>
	public interface IDocumentDatabase
	{
		/// <summary>
		/// Name of the database on the server.
		/// </summary>
		string Name { get; }

		string Server { get; }

		/// <summary>
		/// Returns an enumerable set of all documents in the database
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly",
			Justification = "Not Possible")]

		IEnumerable<IDocument> Documents { get; }

		/// <summary>
		/// Creates a new document with the given key/value fields.
		/// </summary>
		/// ///  <example>
		/// var fields = new Dictionary${string, object} ();
		/// fields.Add("Foo", "Bar");
		///	var createdDocumentInfo = db.Create(fields);
		/// </example>
		/// <param name="fields">A collection of key/value pairs comprising the new document.
		/// Cannot be empty. Cannot contain duplicate keys.</param>
		/// <returns>Created document info</returns>
		[SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures",
			Justification = "Dictionary is perfect candidate")]
		DocumentCreationInfo CreateDocument(IDictionary<string, object> fields);

		/// <summary>
		/// Creates a new document with the fields from the given object (plus the given additional fields).
		/// This document can be later retrieved and deserialized back onto the original object
		/// or other objects of the same type.
		/// </summary>
		///  <example>
		/// var fields = new Dictionary${string, object} ();
		/// fields.Add("Foo", "Bar");
		///	var createdDocumentInfo = db.CreateDocument(fields);
		///	var anotherObj = createdDocumentInfo.ToObject{ObjType}();
		/// </example>
		/// <param name="objectToAdd">The object with fields from which to create a new document.
		/// The object has to be .Net serializable.</param>
		/// <param name="additionalFields">A collection of additional user-specified fields,
		/// which are not present on the original object</param>
		/// <returns>Created document info</returns>
		[SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures",
			Justification = "Dictionary is perfect candidate")]
		DocumentCreationInfo CreateDocument(object objectToAdd, Dictionary<string, object> additionalFields);

		/// <summary>
		/// Creates a new document with the fields from the given object (plus the given additional fields).
		/// The new document will have a user-specified id as opposed to automatically autoincremented id.
		/// The passed in id has to be unique, if the document with such id alraedy exists, an InvalidOperationExceptions is thrown.
		/// The created document can be later retrieved and deserialized back onto the original object
		/// or other objects of the same type.
		/// </summary>
		/// <example>
		/// var fields = new Dictionary{string, object} ();
		/// fields.Add("Foo", "Bar");
		///	createdDocumentInfo = db.CreateDocumentWithId("foo", fields);
		///	var docId = createdDocumentInfo.Id
		///	var anotherObj = createdDocumentInfo.ToObject{ObjType}();
		/// </example>
		/// <param name="id">Document id, cannot be empty, must be unique</param>
		/// <param name="objectToAdd">The object with fields from which to create a new document.
		/// The object has to be .Net serializable.</param>
		/// <param name="additionalFields">A collection of additional user-specified fields,
		/// which are not present on the original object</param>
		/// <returns>The document id</returns>
		[SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures",
			Justification = "Dictionary is perfect candidate")]
		DocumentCreationInfo CreateDocumentWithId(string id, object objectToAdd, Dictionary<string, object> additionalFields);

		/// <summary>
		/// Creates new documents in bulk.
		/// </summary>
		/// <param name="objectsToAdd">Collection of objects wrapped with additional information in the BulkAddInfo object.
		/// The object has to be .Net serializable.</param>
		/// <returns>Created documents info enumerator</returns>
		[SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures",
			Justification = "List is perfect candidate")]
		IEnumerable<DocumentCreationInfo> AddDocumentsInBulk(IEnumerable<BulkAddInfo> objectsToAdd);
	}
}
