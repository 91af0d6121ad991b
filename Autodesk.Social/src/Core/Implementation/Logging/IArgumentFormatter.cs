/*
 * Turns logged call arguments into log text, or a single argument into output data.
 */
namespace Autodesk.Social.Core.Implementation.Logging
{
	public interface IArgumentFormatter
	{
		string GetArgumentLogOutput(object[] arguments);

		OutputData GetOutputDataForObject(object argument);
	}
}
