using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Hashing and encryption shared with the server: the dance and battle result hashes, and the
/// Facebook data sent at login.
/// </summary>
public static class StringCipher
{
	private const int KeySize = 32;
	private const int SaltSize = 16;
	private const int DerivationIterations = 1000;

	/// <summary>
	/// Base64 of the SHA-256 hash of the UTF-8 text.
	/// </summary>
	public static string ComputeBase64Hash(string input)
	{
		using (SHA256 sha = SHA256.Create())
		{
			return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(input)));
		}
	}

	/// <summary>
	/// AES-256-CBC with a key derived from the pass phrase (PBKDF2, random salt). The result is
	/// Base64 of salt + IV + cipher text, so the server can decrypt it with the same pass phrase.
	/// </summary>
	public static string Encrypt(string plainText, string key)
	{
		byte[] salt = RandomNumberGenerator.GetBytes(SaltSize);

		using (Aes aes = Aes.Create())
		{
			aes.Key = Rfc2898DeriveBytes.Pbkdf2(key, salt, DerivationIterations, HashAlgorithmName.SHA256, KeySize);
			aes.GenerateIV();

			using (MemoryStream stream = new MemoryStream())
			{
				stream.Write(salt, 0, salt.Length);
				stream.Write(aes.IV, 0, aes.IV.Length);
				byte[] cipherBytes = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);
				stream.Write(cipherBytes, 0, cipherBytes.Length);
				return Convert.ToBase64String(stream.ToArray());
			}
		}
	}
}
