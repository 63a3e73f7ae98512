/*
 * Inflates GZip bytes in memory, and returns null for null input.
 */
using System.IO;
using System.IO.Compression;
using UnityEngine;

/// <summary>
/// GZip形式の展開.
/// </summary>
public class GZip {
	/// <summary>
	/// GZipデータを展開する. 展開できなければ null.
	/// </summary>
	public static byte[] decompress(byte[] data) {
		if (data == null) {
			return null;
		}
		try {
			using (MemoryStream output = new MemoryStream())
			using (GZipStream gz = new GZipStream(new MemoryStream(data), CompressionMode.Decompress)) {
				gz.CopyTo(output);
				return output.ToArray();
			}
		} catch (System.Exception e) {
			Debug.LogWarning(e);
			return null;
		}
	}
}
