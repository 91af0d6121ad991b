/*
 * A factory delegate that builds the CryptoStream wrapping a stream with a given transform and
 * mode.
 */
namespace Autodesk.Social.Services.Files.Internals
{
	using Autodesk.Social.Services.Files.Internals;
	using System.Security.Cryptography;
	using System.IO;

	internal delegate CryptoStream CryptoStreamFactory(Stream inputStream, ICryptoTransform transform, CryptoStreamMode mode);
}
