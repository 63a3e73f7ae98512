/*
 * Saves and loads objects as XML files under a documents folder, either plain or through the Aes
 * helpers. On first use, init writes a "time" file holding the current date-time text, then caches
 * that file's decrypted text in time. The encrypted load and save pass time to Aes.Decrypt and
 * Aes.Encrypt. load calls init but save does not, so the stored text is only in use after init or
 * load has run.
 */
using System;
using System.IO;
using System.Security;
using UnityEngine;


public class SaveLoad{
	private static string time = string.Empty;

	/// <summary>
	/// AESの秘密鍵を一時保管する.
	/// </summary>
	public static void init()
	{
		// Runs at most once per process, because the cached text is reused after that.
		if (!string.IsNullOrEmpty(time))
		{
			return;
		}

		string fullPath = GetDocumentsPath() + "/time";

		if (!Aes.Exists(fullPath))
		{
			Aes.Encrypt(Xml.StringToUTF8ByteArray(DateTime.Now.ToString()), fullPath, string.Empty, true);
		}

		// Spaces are stripped from the date-time text before it is cached.
		time = Xml.UTF8ByteArrayToString(Aes.Decrypt(fullPath, string.Empty)).Replace(" ", string.Empty);
	}
	
	/// <summary>
	/// データ(XML)をロードする.
	/// </summary>
	/// <param name="fileName">ファイル名.</param>
	/// <param name="data">出力.</param>
	/// <param name="isAES">暗号化しますか.</param>
	/// <typeparam name="Type">型名.</typeparam>
	/// <returns>成功したらtrue.</returns>
	public static bool load<Type>(string fileName,ref Type data,bool isAES = true)
	{
		init();

		string fullPath = GetDocumentsPath() + "/" + fileName;
		
		// Encrypted files are checked with Aes.Exists and plain files with File.Exists.
		if (isAES)
		{
			if (!Aes.Exists(fullPath))
			{
				return false;
			}
		}
		else if (!File.Exists(fullPath))
		{
			return false;
		}
		
		byte[] utfString = LoadXML(fullPath, isAES);
		
		if (utfString == null)
		{
			return false;
		}

		string xmlString = Xml.UTF8ByteArrayToString(utfString);
		
		if (string.IsNullOrEmpty(xmlString))
		{
			return false;
		}

		// data is assigned only after every step succeeds, so any failure leaves the caller's
		// value unchanged.
		Type temp = (Type)Xml.DeserializeObject<Type>(xmlString);
		
		if (temp == null)
		{
			return false;
		}
		
		data = temp;

		return true;
	}

	/// <summary>
	/// データ(XML)をセーブする.
	/// </summary>
	/// <param name="fileName">ファイル名.</param>
	/// <param name="data">保存するデータ.</param>
	/// <param name="isAES">暗号化しますか.</param>
	/// <typeparam name="Type">型名.</typeparam>
	/// <returns>成功したらtrue.</returns>
	public static bool save<Type>(string fileName,Type data,bool isAES = true)
	{
		// XML化
		string xmlString = Xml.SerializeObject<Type>(data);
		
		if (string.IsNullOrEmpty(xmlString))
		{
			return false;
		}

		// バイトデータに変換
		byte[] utfString = Xml.StringToUTF8ByteArray(xmlString);
		
		if (utfString == null)
		{
			return false;
		}
		
		return CreateXML(GetDocumentsPath() + "/" + fileName, utfString, isAES);
	}
	
	/// <summary>
	/// ローカルに保存しているデータ(XML)を削除する.
	/// </summary>
	/// <param name="fileName">ファイルID.</param>
	/// <param name="isAES">暗号化されたファイルですか?.</param>
	/// <exception cref="ArgumentNullException">文字列が NULL です。</exception>
	/// <exception cref="ArgumentException">ファイル ID に対して指定された文字列が長さ 0 の文字列、空白文字のみで構成されている、または 1 つまたは複数の有効でない文字を含んでいます。</exception>
	/// <exception cref="SecurityException">アプリケーションに、パスを操作して情報を取得するのに必要な適切なアクセス許可がありません。</exception>
	public static void delete(string fileName,bool isAES = true)
	{
		string fullPath = GetDocumentsPath() + "/" + fileName;
		
		if (isAES)
		{
			if (Aes.Exists(fullPath))
			{
				Aes.Delete(fullPath);
			}
		}
		else if (File.Exists(fullPath))
		{
			File.Delete(fullPath);
		}
	}
	
	private static bool CreateXML(string path, byte[] data,bool isAES)
	{
		if (isAES)
		{
			Aes.Encrypt(data, path, time, true);
		}
		else
		{
			File.WriteAllBytes(path, data);
		}



		return true;
	}

	
	private static byte[] LoadXML(string path,bool isAES)
	{
		byte[] temp = null;

		if (isAES && !Aes.Exists(path))
		{
			return null;
		}
		
		if (isAES)
		{
			temp = Aes.Decrypt(path,time);
		}
		else
		{
			// Plain reads log any exception and return null, but the encrypted branch has no such
			// catch.
			try
			{
				temp = File.ReadAllBytes(path);
			}
			catch (Exception f)
			{
				Debug.LogWarning(f);

				return null;
			}
		}

		return temp;
	}
	
	/// <summary>
	/// Outside the editor this uses persistentDataPath. In the editor it uses a Documents folder
	/// beside the Assets folder, plus a subfolder named by URLObject.Instance.server_url_, which is
	/// created if missing.
	/// </summary>
	public static string GetDocumentsPath()
	{
		if (!Application.isEditor){
			return Application.persistentDataPath;
		}

		// エディタ上ならドキュメントフォルダを指す
		string path = Application.dataPath;
		path = path.Substring(0, path.LastIndexOf('/')) + "/Documents";
		path = path + "/" + URLObject.Instance.server_url_;
		System.IO.Directory.CreateDirectory(path);

		return path;
	}
}
