using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Autodesk.Social.DocumentDatabase
{
	/// <summary>
	/// IDocument is the interface that describes a document that is stored in the DB
	/// Documents are the main way that data is stored in the DB.
	/// Documents have 2 basic pieces - Id and Revision which are managed internally by the DB, and are unique within
	/// each DB instance.
	/// 
	/// The second piece is a collection of key value pairs, which is a dictionary.  Each value is an object, so this
	/// can be anything serializable.
	/// 
	/// Documents are capable of being updated (in a transaction middleware lingo "read my write")
	/// </summary>
	public interface IDocument
	{
		/// <summary>
		/// Id representing the document. Uniquely identifies the document
		/// </summary>
		string Id { get; }

		/// <summary>
		/// Document revisision Id - this will identify the revision or version of the document
		/// 
		/// Note - revions are in this format 1.{suffix} where the frst part is an integer representing the number
		/// of times the document has been updated, and then {suffix} is a randomized string
		/// 
		/// In other words - the forst time you write a document - it will be revision 1.xxxxxx (and the revision time goes up after you've updated the document
		/// </summary>
		string Revision { get; }


		/// <summary>
		/// Settable collection contents are kept on purpose; the fields are the document's payload.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "Doesn't make sense for this scenario")]
		Dictionary<string, object> Fields { get; }

		/// <summary>
		/// Used for the semantics to update the document
		/// </summary>
		/// <param name="newObject">new object which will replace the current value for the document.</param>
		/// <param name="extraFields">extra fields that will be added to the document</param>
		void ReviseDocument(object newObject, IDictionary<string, object> extraFields);

		/// <summary>
		/// Create a cloned copy of the document.  This is an opaque copy and won't be bound to the db instance.
		/// 
		/// You can use this copy to create documents or compare objects
		/// </summary>
		/// <returns></returns>
		IDocument Clone();

		/// <summary>
		/// Delete the document
		/// </summary>
		void Delete();

		/// <summary>
		/// Convert the document fields to an object of type T that is the deserialized type.  The fields also include all
		/// the associated fields, but will override any extra fields.  The associated fields are Id and Revision
		/// </summary>
		/// <typeparam name="T">type of the object</typeparam>
		/// <returns>Hydrated object of type T</returns>
		T DeserializeToObject<T>() where T : class, new();
	}
}
