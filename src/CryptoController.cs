/*
 * Turns one hex key string into keys for the anti-cheat obscured types and a DES key, then uses
 * the DES key to encrypt and decrypt strings. Awake runs Initialize, which walks the decoded bytes
 * with a running offset, so where each key starts depends on the sizes of all the keys before it.
 * Encrypt and Decrypt read desKey, so they work only after Awake has run. Encrypted output carries
 * its IV in front of the ciphertext, and DecryptFromBytes splits it off again. HashSHA256 is
 * static and does not use the key.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.IO;

public class CryptoController : Singleton<CryptoController>
{
	/// <summary>
	/// Raw bytes decoded from stringKey; Initialize reads them front to back.
	/// </summary>
	private byte[] bytesKey;
	/// <summary>
	/// Eight-byte DES key cut from bytesKey and used by both EncryptToBytes and DecryptFromBytes.
	/// </summary>
	private byte[] desKey;
	private byte[] bytes2;
	/// <summary>
	/// Hex text with two characters per byte; it must decode to at least the 113 bytes Initialize
	/// consumes, that is 226 hex characters.
	/// </summary>
	public string stringKey = "YOUR_HEX_ENCRYPTION_KEY";

	void Awake()
	{
		Initialize();	
	}

	private void Initialize()
	{
		bytesKey = GetBytesFromHexString(stringKey);

		// Initalize Obscured Keys
		int startPos = 0;
		// Offsets run bool 0, byte 1, char 2–3, decimal 4–11, double 12–19, float 20–23, int
		// 24–27, long 28–35, quaternion 36–39, sbyte 40, short 41–42, uint 43–46, ulong 47–54,
		// ushort 55–56, Vector2 57–60, Vector3 61–64, leaving startPos at 65.
		ObscuredBool.SetNewCryptoKey(		(bytesKey[startPos]));						startPos ++;
		ObscuredByte.SetNewCryptoKey(		(bytesKey[startPos]));						startPos ++;
		// BitConverter reads in the machine's byte order, so multi-byte keys follow platform
		// endianness.
		ObscuredChar.SetNewCryptoKey(		(BitConverter.ToChar(bytesKey, startPos))); startPos += 2;
		ObscuredDecimal.SetNewCryptoKey(	(BitConverter.ToInt64(bytesKey, startPos)));startPos += 8;
		ObscuredDouble.SetNewCryptoKey(		(BitConverter.ToInt64(bytesKey, startPos)));startPos += 8;
		ObscuredFloat.SetNewCryptoKey(		(BitConverter.ToInt32(bytesKey, startPos)));startPos += 4;
		ObscuredInt.SetNewCryptoKey(		(BitConverter.ToInt32(bytesKey, startPos)));startPos += 4;
		ObscuredLong.SetNewCryptoKey(		(BitConverter.ToInt64(bytesKey, startPos)));startPos += 8;
		ObscuredQuaternion.SetNewCryptoKey(	(BitConverter.ToInt32(bytesKey, startPos)));startPos += 4;
		ObscuredSByte.SetNewCryptoKey(		(sbyte)bytesKey[startPos]);					startPos ++;
		ObscuredShort.SetNewCryptoKey(		(BitConverter.ToInt16(bytesKey, startPos)));startPos += 2;
		ObscuredUInt.SetNewCryptoKey(		(BitConverter.ToUInt32(bytesKey, startPos)));startPos += 4;
		ObscuredULong.SetNewCryptoKey(		(BitConverter.ToUInt64(bytesKey, startPos)));startPos += 8;
		ObscuredUShort.SetNewCryptoKey(		(BitConverter.ToUInt16(bytesKey, startPos)));startPos += 2;
		ObscuredVector2.SetNewCryptoKey(	(BitConverter.ToInt32(bytesKey, startPos)));startPos += 4;
		ObscuredVector3.SetNewCryptoKey(	(BitConverter.ToInt32(bytesKey, startPos)));startPos += 4;


		// The next two 16-byte slices are bytes 65–80 and 81–96; myBytes is reused, so the second
		// copy overwrites the first.
		int numBytes = 16;
		byte[] myBytes = new byte[numBytes];
		Array.Copy( bytesKey, startPos, myBytes, 0, numBytes );
		startPos += numBytes;
		ObscuredPrefs.SetNewCryptoKey( myBytes.ToString() );

		Array.Copy( bytesKey, startPos, myBytes, 0, numBytes );
		startPos += numBytes;
		ObscuredString.SetNewCryptoKey( myBytes.ToString() );

		// DES has a 64-bit block, so numBytes becomes 8: desKey takes bytes 97–104 and bytes2
		// takes 105–112, ending at 113.
		numBytes = new DESCryptoServiceProvider().BlockSize/8;
		desKey = new byte[numBytes];
		bytes2 = new byte[numBytes];
		Array.Copy( bytesKey, startPos, desKey, 0, numBytes );
		startPos += numBytes;
		Array.Copy( bytesKey, startPos, bytes2, 0, numBytes );
		startPos += numBytes;
	}
	
	/// <summary>
	/// Copies raw UTF-16 code units, two bytes per char, with no text encoding, so "ab" gives 4
	/// bytes.
	/// </summary>
	private static byte[] GetBytes(string str)
	{
		byte[] bytes = new byte[str.Length * sizeof(char)];
		System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
		return bytes;
	}

	/// <summary>
	/// Parses two hex characters at each even index, so "0aff" gives { 0x0A, 0xFF }; an odd-length
	/// string makes the last Substring run past the end and throw, and non-hex characters throw
	/// from Convert.ToByte.
	/// </summary>
	private static byte[] GetBytesFromHexString( string hex )
	{
		return Enumerable.Range( 0, hex.Length ).
			Where( x => x % 2 == 0 ).
			Select( x => Convert.ToByte( hex.Substring( x, 2 ), 16 ) ).
			ToArray();
	}

	public string Encrypt( string stringToEncrypt )
	{
		// Null or empty input yields an empty array, which encodes to an empty string.
		return Convert.ToBase64String( EncryptToBytes(stringToEncrypt) );
	}

	public byte[] EncryptToBytes( string stringToEncrypt )
	{
		if ( string.IsNullOrEmpty( stringToEncrypt ) )
		{
			return new byte[0];
		}

		byte[] stringBytes = Encoding.UTF8.GetBytes(stringToEncrypt);

		using ( DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider() )
		{
			cryptoProvider.Key = desKey;
			cryptoProvider.Mode = CipherMode.CBC;
			cryptoProvider.Padding = PaddingMode.PKCS7;
			using ( MemoryStream msEncrypt = new MemoryStream() )
			{
				// A new provider makes a fresh random IV; writing it first lets DecryptFromBytes
				// recover it, and the same text gives different output each call.
				msEncrypt.Write( cryptoProvider.IV, 0, cryptoProvider.IV.Length );
				using ( ICryptoTransform cryptoTransform = cryptoProvider.CreateEncryptor() )
				{
					// PKCS7 pads up to whole 8-byte blocks: 5 bytes become 8 and exactly 8 become
					// 16, so "hello" yields 8 IV bytes plus 8 cipher bytes.
					byte[] encryptedBytes = cryptoTransform.TransformFinalBlock( stringBytes, 0, stringBytes.Length );
					msEncrypt.Write( encryptedBytes, 0, encryptedBytes.Length );
				}
				return msEncrypt.ToArray();
			}
		}
	}

	public string Decrypt( string encryptedString )
	{
		if ( string.IsNullOrEmpty( encryptedString ) )
		{
			return string.Empty;
		}
		// Text that is not valid Base64 throws FormatException here.
		return DecryptFromBytes( Convert.FromBase64String( encryptedString ) );
	}

	public string DecryptFromBytes( byte[] encryptedBytes )
	{
		if ( encryptedBytes == null || encryptedBytes.Length == 0 )
		{
			return string.Empty;
		}

		using ( DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider() )
		{
			cryptoProvider.Key = desKey;
			cryptoProvider.Mode = CipherMode.CBC;
			cryptoProvider.Padding = PaddingMode.PKCS7;
			// The first 8 bytes are taken as the IV; input shorter than that makes Array.Copy
			// throw.
			byte[] ivBytes = new byte[cryptoProvider.IV.Length];
			Array.Copy( encryptedBytes, 0, ivBytes, 0, ivBytes.Length );
			cryptoProvider.IV = ivBytes;
			using ( ICryptoTransform cryptoTransform = cryptoProvider.CreateDecryptor() )
			{
				// Decrypts everything after the IV, so a 24-byte input hands 16 ciphertext bytes
				// to the transform.
				byte[] decryptedBytes = cryptoTransform.TransformFinalBlock( encryptedBytes, cryptoProvider.IV.Length, encryptedBytes.Length - cryptoProvider.IV.Length );
				return Encoding.UTF8.GetString( decryptedBytes );
			}
		}
	}

	public static string HashSHA256( string strToEncrypt )
	{
		byte[] strBytes = System.Text.Encoding.UTF8.GetBytes(strToEncrypt);
		
		System.Security.Cryptography.SHA256Managed sha256hasher = new System.Security.Cryptography.SHA256Managed();
		byte[] hashedBytes = sha256hasher.ComputeHash(strBytes);

		// ToString gives dash-separated uppercase pairs; stripping dashes and lowercasing leaves
		// 64 lowercase hex characters for the 32-byte digest.
		return BitConverter.ToString(hashedBytes).Replace("-", String.Empty).ToLower();
	}
}
