/*
 * A document database server lists its databases as a filterable collection and creates or deletes
 * databases by name. It also exposes its own name.
 */
namespace Autodesk.Social.DocumentDatabase
{
	using System.Diagnostics.CodeAnalysis;

	public interface IDocumentDatabaseServer
	{
		IDocumentDatabaseCollection Databases { get; }

		void CreateDatabase(string databaseName);

		void DeleteDatabase(string databaseName);

		[SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Name")]
		[SuppressMessage("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly")]
		string Name { get; }
	}
}
