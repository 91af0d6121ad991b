/*
 * Objects that set up their own state from a stored document.
 */
namespace Autodesk.Social.DocumentDatabase.RepositoryImplementation
{
	public interface ISettableFromDocument
	{
		void InitFromDocument(IDocument doc);
	}
}
