using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Autodesk.Social.DocumentDatabase
{
	/// <summary>
	/// This factory defines methods for querying the document database
	/// 
	/// The CreateSingleFieldQuery defines making a query with a single field, and value pair
	/// 
	/// CreateMultipleFieldQuery allows you to pass in a dictionary object that defines a query that is field/value pairs anded together
	/// 
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Query",
	   Justification = "Removing Query from the name would be poor naming")]
	public interface IQueryFactory
	{
		/// <summary>
		/// Create a single field query.  This query, executed by an IDocumentDatabase, will return all documents
		/// in the database that have the single field/value pair
		/// </summary>
		
		IDocumentDatabaseQuery CreateSingleFieldQuery(string fieldName, string fieldValue);

		/// <summary>
		/// Create a single field range query.  This query, executed by an IDocumentDatabase, will return all documents
		/// in the database that have the single field/value pair that is in the range
		/// </summary>
		
		IDocumentDatabaseQuery CreateSingleFieldRangeQuery(string fieldName, string firstValue, string lastValue);

		/// <summary>
		/// Create a multiple field (and'd) query.  This query, executed by an IDocumentDatabase, will return all
		/// documents that have every one of the key/value pairs in the dictionary.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", MessageId = "System.Collections.Generic.IDictionary`2<System.String,System.Object>",
		   Justification = "Best type for this context")]
		IDocumentDatabaseQuery CreateMultipleFieldQuery(IDictionary<string, object> queryValues);

		/// <summary>
		/// Create a multiple field (and'd) query (with the option for an aggreagate function).  This query, executed by an IDocumentDatabase,
		/// will return all documents that have every one of the key/value pairs in the dictionary.
		/// 
		/// The aggregation function will count the number of unique values of the fieldToAggregate in the group of the query
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", MessageId = "System.Collections.Generic.IDictionary`2<System.String,System.Object>",
		   Justification = "Best type for this context")]
		IDocumentDatabaseQuery CreateMultipleFieldQueryWithIdFieldAggregation(IDictionary<string, object> queryValues, string fieldToAggregate);

		/// <summary>
		/// Create a multiple field (and'd) query (with bulk get option).  This query, executed by an IDocumentDatabase,
		/// will return all documents that have every one of the key/value pairs in the dictionary.
		/// 
		/// The additional parameter here is fieldToDoBulkGetOn, and fieldValues.
		/// 
		/// For the bulk get, instead of restricting the query to a single value of the field, bulk get allows you to specify
		/// a list of values.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", MessageId = "System.Collections.Generic.IDictionary`2<System.String,System.Object>", Justification = "Hashtable is the best type for this context")]
		[SuppressMessage("Microsoft.Design", "CA1020:AvoidNamespacesWithFewTypes", MessageId = "Autodesk.Social.DocumentDatabase", Justification = "This is how all the Social code is structured")]
		IDocumentDatabaseQuery CreateMultipleFieldQueryWithBulkGet(IDictionary<string, object> queryValues, string fieldToDoBulkGetOn, IEnumerable<object> fieldValues);


		/// <summary>
		/// Create a multiple field (and'd) query (with the grouping option).  This query, executed by an IDocumentDatabase,
		/// will return all documents that have every one of the key/value pairs in the dictionary.
		/// 
		/// The additional parameter here is fieldToGroupBy.
		/// 
		/// For the group by, results are collected into groups by the field and contain a "key" which is the groupBy
		/// value, and then "values" which are the documents that have that same field values.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", MessageId = "System.Collections.Generic.IDictionary`2<System.String,System.Object>", Justification = "Hashtable is the best type for this context")]
		[SuppressMessage("Microsoft.Design", "CA1020:AvoidNamespacesWithFewTypes", MessageId = "Autodesk.Social.DocumentDatabase", Justification = "This is how all the Social code is structured")]
		IDocumentDatabaseQuery CreateMultipleFieldQueryWithGrouping(IDictionary<string, object> queryValues, string fieldToGroupBy);

		/// <summary>
		/// Create a join (and'd) query.  This query, executed by an IDocumentDatabase,
		/// will return all documents that have every one of the key/value pairs in the query from the primary query AND
		/// that have the join field/value as defined in the query.
		/// 
		/// Example, given that you have a primary query of "Owner/TestOwner" and a join query "Scope.Id/TestScopingId" then
		/// the query will return all objects that have the Owner as TestOwner AND have the Scope.Id as TestScopingId
		/// 
		/// Join queries are restricted to a single document in the primary query, though the join part of the query can be multiple fields
		/// </summary>
		IDocumentDatabaseQuery CreateMultipleFieldJoinedQuery(PrimaryQueryInfoForJoin primaryQueryInfo, IEnumerable<JoinInfo> joins);

		/// <summary>
		/// Creates a query for a document with the specified id.
		/// </summary>
		IDocumentDatabaseQuery CreateByDocumentIdQuery(string documentId);

		/// <summary>
		/// Creates a query for a document with the specified id and revision.
		/// </summary>
		IDocumentDatabaseQuery CreateByDocumentIdAndRevisionQuery(string documentId, string revision);

		/// <summary>
		/// Queries the documents in the database where the object starts with the given string.
		/// Does not return the revisions, just the current version of the document. 
		/// </summary>
		/// <param name="queryValues">Some filters to apply - will do the equivalent of an "and" query on the filters
		/// in addition to the start with match</param>
		/// <param name="startsWithField">The field to match on</param>
		/// <param name="searchString">The value of the starts with search</param>
		IDocumentDatabaseQuery CreateStartsWithQuery(IDictionary<string, object> queryValues, string startsWithField, string searchString);

		/// <summary>
		/// Queries the documents in the database where a particular field starts with any of the words passed in from searchString.
		/// Only the current version of the document is returned, not the revisions.
		/// 
		/// This is equivalent to SQL: SELECT field FROM table WHERE table.field LIKE ('%' + $word + '%')
		/// </summary>
		/// <param name="queryValues">Some filters to apply - will do the equivalent of an "and" query on the filters
		/// in addition to the where match</param>
		/// <param name="startsWithField">Field to match on</param>
		/// <param name="searchString">The query string, which will be split based on whitespace, and then each element
		/// of the string is checked (i.e. it is an OR for all the words in the string) </param>
		IDocumentDatabaseQuery CreateSingleWordStartsWithQuery(IDictionary<string, object> queryValues, string startsWithField, string searchString);

		/// <summary>
		/// Create a query that finds all the documents with ids that are in the collection.  This is a document id, not a filed id
		/// </summary>
		IDocumentDatabaseQuery CreateByMultipleIdsQuery(IEnumerable<string> documentIds);
	}
}
