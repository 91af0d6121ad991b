/*
 * A query object that runs against a given database with paging and sorting, yielding documents.
 */
using System.Collections.Generic;

namespace Autodesk.Social.DocumentDatabase
{
	public interface IDocumentDatabaseQuery
	{
		IEnumerable<IDocument> Execute(IDocumentDatabase database, PagingAndSortingInfo pagingAndSortingInfo);
	}
}
