/*
 * Accepts a document to save while an object is being created.
 */
namespace Autodesk.Social.DocumentDatabase.RepositoryImplementation
{
	public interface ISaveDocumentDuringObjectCreation 
	{
		void SaveDocument(IDocument doc);
	}
}
