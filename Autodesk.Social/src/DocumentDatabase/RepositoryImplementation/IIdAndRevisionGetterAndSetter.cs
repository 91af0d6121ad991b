/*
 * Objects that take the id and revision given when their document is created.
 */
namespace Autodesk.Social.DocumentDatabase.RepositoryImplementation
{
	public interface IIdAndRevisionGetterAndSetter
	{
		void SetIdFromDocumentCreation(string id, string revision);

		string Id { get; }
		string Revision { get; }
	}
}
