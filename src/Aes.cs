/*
 * Reads and writes files as AES ciphertext, or as plain bytes while bUseAes is false. The path
 * overloads wrap the byte[] overloads, and each call builds its cipher afresh from the key string
 * through create, so the flag is the only state calls share. A failed decryption comes back as
 * null, not as an exception.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// ファイルのAES暗号化・復号 (ローカルセーブとダウンロードファイル).
/// AES-256-CBC, PKCS7. 鍵は鍵文字列(UTF-8)のSHA-256, IVは同じ文字列のMD5.
/// ファイルは暗号文そのまま.
/// </summary>
public class Aes {
	/// <summary>
	/// false なら暗号化せずにそのまま読み書きする.
	/// </summary>
	public static bool bUseAes = true;

	public static bool Exists(string path) {
		return File.Exists(path);
	}

	public static void Delete(string path) {
		File.Delete(path);
	}

	/// <summary>
	/// データを暗号化してファイルに書く. overwrite が false なら既存のファイルは残す.
	/// </summary>
	public static void Encrypt(byte[] data, string path, string key, bool overwrite) {
		// With overwrite false, an existing file is left as it is, and data is neither encrypted
		// nor written.
		if (!overwrite && File.Exists(path)) {
			return;
		}
		File.WriteAllBytes(path, Encrypt(data, key));
	}

	/// <summary>
	/// ファイルを読んで復号する. 無いか復号できなければ null.
	/// </summary>
	public static byte[] Decrypt(string path, string key) {
		if (!File.Exists(path)) {
			return null;
		}
		return Decrypt(File.ReadAllBytes(path), key);
	}

	/// <summary>
	/// ダウンロードファイルの保存.
	/// </summary>
	public static void Encrypt2(byte[] data, string path, string key) {
		// Always overwrites, so a newer download replaces the saved copy.
		Encrypt(data, path, key, true);
	}

	/// <summary>
	/// 保存したダウンロードファイルの読み込み.
	/// </summary>
	public static byte[] Decrypt2(string path, string key) {
		return Decrypt(path, key);
	}

	private static byte[] Encrypt(byte[] data, string key) {
		// bUseAes is read on every call, so files written while it is off are read back as written
		// only while it is still off.
		if (!bUseAes) {
			return data;
		}
		using (var aes = create(key))
		using (var enc = aes.CreateEncryptor()) {
			return enc.TransformFinalBlock(data, 0, data.Length);
		}
	}

	/// <summary>
	/// 復号する. 復号できなければ null.
	/// </summary>
	public static byte[] Decrypt(byte[] data, string key) {
		if (!bUseAes || data == null) {
			return data;
		}
		try {
			using (var aes = create(key))
			using (var dec = aes.CreateDecryptor()) {
				return dec.TransformFinalBlock(data, 0, data.Length);
			}
		} catch (CryptographicException e) {
			Debug.LogWarning(e);
			return null;
		}
	}

	private static System.Security.Cryptography.Aes create(string key) {
		// A null key is read as the empty string, so both derive the same key and IV.
		byte[] text = Encoding.UTF8.GetBytes(key ?? string.Empty);
		var aes = System.Security.Cryptography.Aes.Create();
		aes.Mode = CipherMode.CBC;
		aes.Padding = PaddingMode.PKCS7;
		// The 32-byte SHA-256 digest gives a 256-bit key and the 16-byte MD5 digest fills exactly
		// one AES block for the IV, so one key string always yields the same cipher.
		aes.Key = SHA256.HashData(text);
		aes.IV = MD5.HashData(text);
		return aes;
	}
}
