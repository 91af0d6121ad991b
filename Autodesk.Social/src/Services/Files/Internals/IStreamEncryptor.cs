/*
 * Encrypts one stream into another with a password and salt, within a maximum input size. Decrypts
 * through a supplied CryptoStream factory.
 */
using System.IO;
using System.Security.Cryptography;

namespace Autodesk.Social.Services.Files.Internals
{
	internal interface IStreamEncryptor
	{
		void EncryptStream(Stream inputStream, Stream outputStream, string password, string salt, long maxInputStreamSize);

		Stream DecryptStream(Stream inputStream, string password, string salt, CryptoStreamFactory factory);
	}
}
