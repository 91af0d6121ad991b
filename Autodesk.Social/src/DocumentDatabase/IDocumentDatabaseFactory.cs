using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Autodesk.Social.DocumentDatabase
{
	/// <summary>
	/// Factory to create Document Databases and their related structures - documents and queries
	/// </summary>
	public interface IDocumentDatabaseFactory
	{
		///<summary>
		/// Gets a database server that can create, delete and return databases
		/// </summary>
		///<param name="serverUrl"> url that defines the server to connect to</param>
		[SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Server",
			Justification = "Makes the code easier to read")]
		IDocumentDatabaseServer GetServer(string serverUrl);

		/// <summary>
		/// Creates a wrapped collection of documents.
		/// </summary>
		IDocumentDatabaseCollection CreateDatabaseCollection(IQueryable<IDocumentDatabase> collection);

		/// <summary>
		/// Creates a database (internal) wrapper around a generic db
		/// </summary>
		/// <param name="serverUrl">url for server to connect to</param>
		/// <param name="databaseName">name of database</param>
		/// <returns>IDocumentDatabase for the database name on the server</returns>
		IDocumentDatabase CreateDatabase(string serverUrl, string databaseName);

		/// <summary>
		/// Creates a generic Document that can be saved to the database.
		/// </summary>
		/// <param name="serverUrl">the server url to connect to - defines the DB instance</param>
		/// <param name="databaseName">the database name to connect to - receives the generic document</param>
		/// <param name="id">unique id for the document</param>
		/// <param name="revision">There are two settings here - the first is "unsaved document" which is denoted by an
		/// empty string.  This is the default value, and if you save a document with a revision of "",
		/// the document gets saved with the next revision number.
		/// Alternatively, if you pass a document with a revision, then that revision gets used as the document
		/// value in the database.  This can allow you to force a revision number directly on the store document</param>
		/// <param name="fields">Collection of name value pairslist of field objects, which are all
		/// name value pairs that will make up the document fields</param>
		/// <returns>Document instance </returns>
		IDocument CreateDocument(string serverUrl, string databaseName, string id, string revision, IEnumerable<KeyValuePair<string, object>> fields);
	}
}
