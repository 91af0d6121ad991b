/*
 * Supplies the document database server and the database name as read-only settings.
 */
namespace Autodesk.Social.DocumentDatabase
{
	public interface IDatabaseSettings
	{
		string DocumentDatabaseServer { get; }
		string DatabaseName { get; }
	}
}
