/*
 * Stores file records: create, restore, update, and delete, which returns a bool. Records are
 * fetched by id, searched by application, scoping id and attributes with paging, or listed by
 * upload status.
 */
using System.Collections.Generic;
using Autodesk.Social.DocumentDatabase;

namespace Autodesk.Social.Services.Files.Repository
{
	public interface IFileRepository
	{
		void CreateFile(File file);

		void RestoreFile(File file);

		void UpdateFile(File file);

		bool DeleteFile(File file);

		File GetFileById(string id);

		IEnumerable<File> GetFilesByAttributes(string applicationId, string scopingId,
			IEnumerable<KeyValuePair<string, object>> attributeValues, PagingAndSortingInfo pagingAndSortingInfo);

		IEnumerable<File> FilesByUploadStatus(UploadStatus status);
	}
}
