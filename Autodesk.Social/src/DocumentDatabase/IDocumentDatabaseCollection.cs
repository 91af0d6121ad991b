/*
 * A queryable set of document databases. WithName narrows it by name and returns another
 * collection, so filters can be chained.
 */
namespace Autodesk.Social.DocumentDatabase
{
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;

	public interface IDocumentDatabaseCollection : IQueryable<IDocumentDatabase>
	{
		[SuppressMessage("Microsoft.Design", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "With",
			Justification = "We like the name With")]

		IDocumentDatabaseCollection WithName(string databaseName);
	}
}
