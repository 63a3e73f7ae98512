/*
 * Keeps a local cache of server-listed resource files and loads them on request. The server's file
 * list gives each file a version, size, hash, key and pack. Cached copies, most of them encrypted,
 * are named from the md5 of the file name plus its version, so a new version becomes a different
 * file. A load looks a file up by name, reads and checks the cached copy, and downloads its pack
 * when that fails. Results come back through static fields such as result, data, bin, texture and
 * assetBundle, which each load overwrites; checkUpdateFiles and downloadAll fill the cache ahead
 * of time and report progress.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using UnityEngine;
using Ionic.Zip;

public class ResourceManager : MonoBehaviour {
	/// <summary>
	/// Stages of downloadAll. Update moves the displayed progress only while the stage is not Idle.
	/// </summary>
	private class State
	{
		public const int Idle = 0;
		public const int State1 = 1;
		public const int State2 = 2;
		public const int Complete = 3;
	}
	
	/// <summary>
	/// Shared loop index of the file-list loops. It is -1 before any of them has run.
	/// </summary>
	static public int count = -1; 
	
	static public string data;
	static public byte[] bin;
	static public AssetBundle assetBundle;
	static public Texture2D texture;
	static public bool result;
	static public float progress_rate;
	
	private JsonList file_list;
	private JsonDic file;
	static private int state = ResourceManager.State.Idle;
	static private int data_version;
	static private float _progress_rate;
	
	static public int updating_file_count_all;
	static public int updating_file_total_size;
	static public int updating_file_count_fin;
	static public int updating_file_size_fin;
	static public int now_downloading_file_size;
	static public float now_downloading_rate { get { return WWWManager.download_rate; } }
	
	private void initFileSize(int size = 0)
	{
		// Resets the per-file download rate and records the size being fetched.
		WWWManager.download_rate = 0f;
		ResourceManager.now_downloading_file_size = size;
	}
	
	private string create_filepath(JsonDic file)
	{
		return SaveLoad.GetDocumentsPath() + "/" + this.create_filename(file);
	}
	
	private string create_filename(JsonDic file) 
	{
		// For example, filename a.mp4 with version 3 gives the md5 of a.mp4, then 3, then .mp4.
		// Other files get no extension.
		string filename = WWWManager.md5(file.getString("filename")) + file.getString("version");
		if (file.getString("filename").EndsWith(".mp4"))
		{
			filename = filename + ".mp4";
		}
		return filename;
	}
	
	private static ResourceManager g_Inst;
	/// <summary>
	/// Found once by searching the scene and then cached. It is null when no ResourceManager
	/// exists.
	/// </summary>
	static public ResourceManager Instance { 
		get {
			if(g_Inst == null) {
				g_Inst = FindObjectOfType(typeof(ResourceManager)) as ResourceManager;
			}
			return g_Inst;
		}
	}
	
	private void Start ()
	{
	}
	
	private void Update ()
	{
		if (ResourceManager.state != ResourceManager.State.Idle)
		{
			// Moves the shown progress up by 0.005 per frame but never past _progress_rate, so the
			// bar creeps forward during a long file instead of jumping.
			ResourceManager.progress_rate += 0.005f;
			if (ResourceManager.progress_rate > ResourceManager._progress_rate)
			{
				ResourceManager.progress_rate = ResourceManager._progress_rate;
			}
		}
	}
	
	public IEnumerator downloadFileList()
	{
		WWWManager.Instance.initRequest();
		WWWManager.Instance.sendRequest(URL.GET_DOWNLOAD_LIST);
		while (!WWWManager.Instance.isDone())
		{
			yield return null;
		}
		// A negative error code shows the error window and leaves file_list unchanged.
		if (WWWManager.Instance.getError() < 0)
		{
			//エラー
			yield return CommErrorWindow.Instance.errorCheck(WWWManager.Instance.getError());
			yield break;
		}
		JsonDic recvText = new JsonDic(WWWManager.Instance.getResponseBody());
		this.file_list = recvText.getJsonList("download_list");
		ResourceManager.data_version = 0;
		int num_files = this.file_list.getJsonDicCount();
		JsonList array = this.file_list;
		for (ResourceManager.count = 0; ResourceManager.count < num_files; ResourceManager.count++)
		{
			this.file = array.getJsonDic(ResourceManager.count);
			// data_version is the sum of all entry versions, so versions 2, 3 and 5 give 10, and
			// raising any version raises the sum.
			ResourceManager.data_version += this.file.getInt("version");
		}
		Debug.Log("data_version " + ResourceManager.data_version);
		WWWManager.data_version = ResourceManager.data_version;

		yield break;
	}
	
	public IEnumerator checkUpdateFiles()
	{
		// Resets the counters, fetches a fresh list, and counts the files with no cached copy
		// together with their total size.
		ResourceManager.updating_file_count_all = 0;
		ResourceManager.updating_file_count_fin = 0;
		ResourceManager.updating_file_total_size = 0;
		ResourceManager.updating_file_size_fin = 0;
		yield return base.StartCoroutine(this.downloadFileList());
		if (WWWManager.Instance.getError() < 0)
		{
			yield break;
		}
		if (this.file_list == null)
		{
			yield break;
		}
		int num_files = this.file_list.getJsonDicCount();
		JsonList array = this.file_list;
		for (ResourceManager.count = 0; ResourceManager.count < num_files; ResourceManager.count++)
		{
			this.file = array.getJsonDic(ResourceManager.count);
			string filepath = this.create_filepath(this.file);
			if (!System.IO.File.Exists(filepath))
			{
				ResourceManager.updating_file_total_size += this.file.getInt("size");
				ResourceManager.updating_file_count_all++;
			}
		}
		yield break;
	}
	
	public IEnumerator downloadAll()
	{
		// When nothing is missing, there is no download and no change to progress.
		if (ResourceManager.updating_file_count_all == 0 && ResourceManager.updating_file_total_size == 0)
		{
			yield break;
		}
		ResourceManager.updating_file_count_fin = 0;
		ResourceManager.updating_file_size_fin = 0;
		ResourceManager.progress_rate = 0f;
		ResourceManager._progress_rate = 0.5f;
		ResourceManager.state = ResourceManager.State.State1;
		if (this.file_list == null)
		{
			yield break;
		}
		ResourceManager.progress_rate = 0.01f;
		int num_files = this.file_list.getJsonDicCount();
		JsonList array = this.file_list;
		ResourceManager.state = ResourceManager.State.State2;
		for (ResourceManager.count = 0; ResourceManager.count < num_files; ResourceManager.count++)
		{
			// dl_count counts files already present. For example, 10 files with 4 missing and none
			// finished gives 6, so progress is 0.01 + 6 × 0.099 = 0.604 and the target is 0.703.
			int dl_count = num_files - ResourceManager.updating_file_count_all + ResourceManager.updating_file_count_fin;
			ResourceManager.progress_rate = 0.01f + dl_count * (0.99f / num_files);
			ResourceManager._progress_rate = 0.01f + (dl_count + 1) * (0.99f / num_files);
			this.file = array.getJsonDic(ResourceManager.count);
			string filepath = this.create_filepath(this.file);
			if (!System.IO.File.Exists(filepath))
			{
				// A missing file downloads its whole pack. If data stays null the failure is only
				// logged, and the loop goes on to the next file.
				yield return base.StartCoroutine(this._download(this.file));
				if (ResourceManager.data != null)
				{
					this.initFileSize(0);
				}
				else
				{
					Debug.LogWarning("[ResourceManager]Error: " + this.file.getString("org_name") + " ダウンロード失敗");
				}
			}
			// Clears the shared buffers after each file so large data is not held between
			// iterations.
			ResourceManager.data = null;
			ResourceManager.bin = null;
		}
		ResourceManager.state = ResourceManager.State.Complete;
		ResourceManager.progress_rate = 1f;
		ResourceManager._progress_rate = 1f;
		Debug.Log(string.Concat(new object[]
		{
			"[ResourceManager]: updated ",
			ResourceManager.updating_file_count_fin,
			"/",
			num_files,
			" files."
		}));
		yield break;
	}
	
	public IEnumerator download(string filename)
	{
		if (this.file_list == null)
		{
			yield return base.StartCoroutine(this.downloadFileList());
			if (WWWManager.Instance.getError() < 0)
			{
				yield break;
			}
		}
		if (this.file_list == null)
		{
			yield break;
		}
		int num_files = this.file_list.getJsonDicCount();
		JsonList array = this.file_list;
		for (int i = 0; i < num_files; i++)
		{
			JsonDic file = array.getJsonDic(i);
			// Unlike load, this matches the full org_name including its extension, and it fetches
			// the file even when a cached copy exists.
			if (!(filename != file.getString("org_name")))
			{
				yield return base.StartCoroutine(this._download(file));
				break;
			}
		}
		yield break;
	}
	
	public IEnumerator load(string filename)
	{
		// Cleared first so that a failure at any step leaves result false and data null for the
		// caller.
		ResourceManager.result = false;
		ResourceManager.data = null;
		ResourceManager.bin = null;
		if (this.file_list == null)
		{
			yield return base.StartCoroutine(this.downloadFileList());
			if (WWWManager.Instance.getError() < 0)
			{
				Debug.Log("file list download failed!!");
				yield break;
			}
		}
		if (this.file_list == null)
		{
			Debug.Log("file list not found!!");
			yield break;
		}
		int num_files = this.file_list.getJsonDicCount();
		JsonList array = this.file_list;
		JsonDic file = null;
		bool is_find = false;
		for(int i=0; i<num_files; ++i)
		{
			file = array.getJsonDic(i);
			// Compares filename with org_name minus its extension, so the name foo finds foo.json.
			if (!(filename != System.IO.Path.GetFileNameWithoutExtension(file.getString("org_name"))))
			{
				ResourceManager.data = this._load(file);
				is_find = true;
				break;
			}
			file = null;
		}
		if (!is_find)
		{
			Debug.LogWarning("file not found!!filename=" + filename);
			yield break;
		}
		if (ResourceManager.data == null)
		{
			// A missing, undecryptable or hash-mismatched cache copy ends up here, and the
			// download refills data.
			yield return base.StartCoroutine(this._download(file));
		}
		if (ResourceManager.data != null)
		{
			ResourceManager.result = true;
		}
		yield break;
	}
	
	public string _load(JsonDic file)
	{
		string ret_data = null;
		string filepath = this.create_filepath(file);
		string ext = Path.GetExtension(file.getString("org_name"));
		if (!System.IO.File.Exists(filepath))
		{
			Debug.Log("file not found!!filepath=" + filepath);
			return null;
		}
		// Decrypts the cached file with the entry's key. On failure the file is deleted, so the
		// next load downloads it again.
		ResourceManager.bin = Aes.Decrypt2(filepath, file.getString("key"));
		if (ResourceManager.bin == null)
		{
			Debug.Log("file decrypt failed!!filepath=" + filepath);
			System.IO.File.Delete(filepath);
			return null;
		}
		int filesize = file.getInt("size");
		if (filesize > 0)
		{
			// Trims the decrypted bytes back to the listed size. A size of 0 or less keeps them as
			// they are.
			Array.Resize<byte>(ref ResourceManager.bin, filesize);
		}
		if (ext == ".json" || ext == ".txt")
		{
			ret_data = Encoding.UTF8.GetString(ResourceManager.bin);
		}
		else
		{
			// Non-text files return the marker binary so callers see success, and the bytes stay
			// in bin.
			ret_data = "binary";
		}
		if (ret_data == null)
		{
			Debug.Log("result is null!!filepath=" + filepath);
			return null;
		}
		
		string hash = WWWManager.md5(ResourceManager.bin);
		// A hash mismatch also deletes the cache file, so the next load makes a fresh download.
		if (hash != file.getString("hash"))
		{
			string temp = "ResourceManager::_load() : hash error.\n";
			temp = temp + "file[filename] : " + file.getString("filename") + "\n";
			temp = temp + "file[hash]     : " + file.getString("hash") + "\n";
			temp = temp + "new hash       : " + hash + "\n";
			Debug.LogWarning(temp);
			System.IO.File.Delete(filepath);
			
			return null;
		}
		return ret_data;
	}
	
	private IEnumerator _download(JsonDic file)
	{
		if(file.getString("packname") == "UNKNOWN")
		{
			Debug.LogWarning("Pack is UNKNOWN : "+ file.getString("filename"));
			yield break;
		}
		
		ResourceManager.data = null;
		ResourceManager.bin = null;
		JsonDic resultFile = file;
		string resultData = null;
		byte[] resultBin = null;
		
		byte[] substance_bin = null;
		
		WWWManager.Instance.setResourceDLSetting(true);
		
		//通信失敗をしてもリトライ可能に
		while(true)
		{
			// Repeats the request until the body base64-decodes to a non-empty pack, showing the
			// error window between tries, with no limit on retries.
			WWWManager.Instance.initRequest();
			WWWManager.Instance.sendRequest(file.getString("packname"));
			while (!WWWManager.Instance.isDone())
			{
				yield return null;
			}
			
			string substance = WWWManager.Instance.getResponseBody();
			if(!string.IsNullOrEmpty(substance))
			{
				substance_bin = WWWManager.base64_decode(substance);
				if(substance_bin != null && substance_bin.Length > 0)
				{
					break;
				}
			}
			
			
			yield return CommErrorWindow.Instance.errorCheck(-1000000, Error_Setting.eErrorAnswer.NoAction);
			
		}
		
		WWWManager.Instance.setResourceDLSetting(false);
					
		using (System.IO.MemoryStream inStream = new System.IO.MemoryStream(substance_bin))
		{
			using (ZipFile zip = ZipFile.Read(inStream))
			{
				// Every entry in the pack is handled, not only the requested file, so one download
				// can fill several cache files.
				foreach (ZipEntry entry in zip)
				{
					using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
					{
						string fileName = System.IO.Path.GetFileNameWithoutExtension(entry.FileName);
						
						//リソースだけ抽出
						int num_files = this.file_list.getJsonDicCount();
						// packsize is the sum of size over the whole file list and is recorded as
						// the current download size.
						int packsize = 0;
						for (int i = 0; i < num_files; i++)
						{
							JsonDic checkFile = this.file_list.getJsonDic(i);
							// Pack entries are matched to list entries by file name with the
							// extension removed.
							if (!(fileName != checkFile.getString("filename")))
							{
								file = checkFile;
							}
							
							packsize += checkFile.getInt("size");
						}
						
						//sizeセット
						this.initFileSize(packsize);
						
						//既にあったら無視
						if (System.IO.File.Exists(this.create_filepath(file)))
						{
							continue;
						}
						
						entry.Extract(ms);
						substance_bin = ms.ToArray();
						
						Aes.bUseAes = true;
						
						fileName = file.getString("filename");
						string originalName = file.getString("org_name");
						// mp4 entries are kept as they are, unity3d entries are only decrypted,
						// and all others are decrypted and then gunzipped.
						if (originalName.IndexOf(".mp4") >= 0)
						{
							ResourceManager.bin = substance_bin;
						}
						else
						{
							if (originalName.IndexOf("unity3d") >= 0)
							{
								ResourceManager.bin = Aes.Decrypt(substance_bin, file.getString("key"));
							}
							else
							{
								byte[] decrData = Aes.Decrypt(substance_bin, file.getString("key"));
								ResourceManager.bin = GZip.decompress(decrData);
							}
							if (ResourceManager.bin == null)
							{
								Debug.LogError("decrypt or decompress error : " + originalName);
								continue;
							}
						}
						int filesize = file.getInt("size");
						if (filesize > 0)
						{
							Array.Resize<byte>(ref ResourceManager.bin, filesize);
						}
						ResourceManager.data = Encoding.UTF8.GetString(ResourceManager.bin);
						if (ResourceManager.data == null)
						{
							continue;
						}
						
						if (ResourceManager.data != null)
						{
							string hash = WWWManager.md5(ResourceManager.bin);
							if (hash != file.getString("hash"))
							{
								string message = "ResourceManager::_download() : hash error.\n";
								message = message + "file[filename] : " + file.getString("filename") + "\n";
								message = message + "file[hash]     : " + file.getString("hash") + "\n";
								message = message + "new hash       : " + hash + "\n";
								Debug.LogWarning(message);
								ResourceManager.data = null;
								ResourceManager.bin = null;
							}
						}
						// Before writing, deletes every cached file whose name starts with this
						// file's md5, which removes older versions of it.
						System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(SaveLoad.GetDocumentsPath());
						System.IO.FileInfo[] fis = di.GetFiles(WWWManager.md5(file.getString("filename")) + "*");
						foreach (System.IO.FileInfo fi in fis)
						{
							System.IO.File.Delete(fi.FullName);
							Debug.Log(fi.FullName);
						}
						if (ResourceManager.data != null)
						{
							string filepath = this.create_filepath(file);
							if (file.getString("filename").EndsWith("mp4"))
							{
								System.IO.File.WriteAllBytes(filepath, ResourceManager.bin);
							}
							else
							{
								// Non-video files are stored re-encrypted with their key so that
								// _load can decrypt them.
								Aes.Encrypt2(ResourceManager.bin, filepath, file.getString("key"));
							}
							ResourceManager.updating_file_count_fin++;
							ResourceManager.updating_file_size_fin += file.getInt("size");
							// Only the data of the requested file is kept to return, and the
							// shared fields are set to it after the loop.
							if (resultFile.getString("filename") == file.getString("filename"))
							{
								resultData = ResourceManager.data;
								resultBin = ResourceManager.bin;
							}
						}
					}
				}
			}
		}
		ResourceManager.bin = resultBin;
		ResourceManager.data = resultData;
		yield break;
	}
	
	public IEnumerator loadAssetBundle(string filepath)
	{
		ResourceManager.assetBundle = null;
		// Bundle names get the _Android suffix before the lookup.
		filepath += "_Android";
		yield return base.StartCoroutine(this.load(filepath));
		if (!ResourceManager.result || ResourceManager.bin == null)
		{
			yield break;
		}
		ResourceManager.result = false;
		// Builds the bundle from the loaded bytes. result becomes true again only if a bundle was
		// created.
		AssetBundleCreateRequest req = AssetBundle.CreateFromMemory(ResourceManager.bin);
		yield return req;
		ResourceManager.assetBundle = req.assetBundle;
		if (ResourceManager.assetBundle == null)
		{
			yield break;
		}
		ResourceManager.result = true;
		yield break;
	}
	
	public IEnumerator loadTexture(string filepath)
	{
		ResourceManager.texture = null;
		yield return base.StartCoroutine(this.load(filepath));
		if (!ResourceManager.result || ResourceManager.bin == null)
		{
			yield break;
		}
		ResourceManager.result = false;
		ResourceManager.texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
		// An image that fails to decode leaves a 1 by 1 white texture, and result still becomes
		// true.
		if (!ResourceManager.texture.LoadImage(ResourceManager.bin))
		{
			ResourceManager.texture.SetPixel(0, 0, Color.white);
		}
		if (ResourceManager.texture == null)
		{
			yield break;
		}
		ResourceManager.result = true;
		yield break;
	}
	
	public IEnumerator loadParameter()
	{
		// Loads the server message text through Loader into TextMessage, then loads the master
		// data, in that order.
		yield return Loader.Instance.load<TextResource>("_Outside/Text/Parameter/Message_Server_J", (TextResource lt) =>
		{
			TextMessage.Instance.load(lt.text);
		});
		yield return base.StartCoroutine(MasterData.load());
	}
}
