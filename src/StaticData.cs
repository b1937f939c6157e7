/*
 * Keeps local static data files matched to a manifest on the static URL. LoadStaticFileFromCdn
 * stores the callback and starts StaticDataInfo, which loads game.txt as Base64 BSON and passes it
 * to CheckHash. Missing files, or files whose SHA1 differs from the manifest, are queued.
 * LoadDataFile fetches them one at a time while the loading UI shows count and progress.
 * CompleteLoadFile releases the UI and runs the callback, also when the manifest itself fails to
 * load.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Kernys.Bson;
using System;
using System.Security.Cryptography;
using System.Text;

public class StaticData : MonoBehaviour {

	#region Public variables

	#endregion

	#region Private variables
	StaticDataFunc m_Func;
	
	List<BSONObject> m_DownloadList = new List<BSONObject>();
	
	int m_Cnt;
	
	WWW m_LoadWWW;
	Loading m_Loading;
	#endregion

	#region MonoBehaviour methods
	void Start () {
	
	}
	
	void Update () {

	// Shows the 1-based index of the file being fetched over the queue size. With 3 queued and
	// m_Cnt at 0 it reads "1/3".
	if(m_Loading)
		m_Loading.UpdateState(string.Format("{0}/{1}",m_Cnt+1,m_DownloadList.Count),m_LoadWWW.progress);

	}
	#endregion

	#region Public methods
	void CheckHash(BSONObject download_bson)
	{
		foreach (var key in download_bson.Keys)
		{

			// The manifest id may or may not end in ".txt". Stripping it and then adding it back
			// gives one local file name either way.
			var fileName = download_bson[key]["id"].stringValue.Replace(".txt",string.Empty);

			string filePath = Extern.GetBsonDataFilePath(fileName+".txt");



			string file = null;
			if(!Extern.GetFileExists(filePath))
			{
				m_DownloadList.Add(download_bson[key] as BSONObject);
			}
			else{
				file = Extern.LoadFile(filePath);
				// The local file holds Base64 text. The hash is taken over the decoded bytes and
				// compared as lowercase hex with the manifest's "hash" string.
				byte[] data = System.Convert.FromBase64String(file);

				SHA1 sha1 = new SHA1CryptoServiceProvider();
				
				byte[] hash = sha1.ComputeHash(data);
				StringBuilder sb = new StringBuilder();
				for (int j = 0; j < hash.Length; j++) {
					sb.Append(hash[j].ToString("x2"));
				}
				string hashvalue = sb.ToString();

				if(!download_bson[key]["hash"].stringValue.Equals(hashvalue)) {
					m_DownloadList.Add(download_bson[key] as BSONObject);
				}
			}
		}

		// Nothing queued means every local file matched, so completion is reported without showing
		// the loading UI.
		if(m_DownloadList.Count > 0)
		{
			DownloadStaticData();
			return;
		}

		CompleteLoadFile();

		
	}

	private void DownloadStaticData()
	{
		CreateLoading();
		StartCoroutine("LoadDataFile");
	}

	void ExitApp()
	{
		Extern.GoTitleScene();
	}

	public void LoadStaticFileFromCdn(StaticDataFunc func)
	{
		m_Func = func;
		StartCoroutine("StaticDataInfo");
	}
	
	IEnumerator StaticDataInfo()
	{
		string path = GetUrl()+"/game.txt";
		WWW w = new WWW(path);
		yield return w;
		
		if(w.error == null)
		{
			BSONObject download_json = SimpleBSON.Load(System.Convert.FromBase64String(w.text));

			CheckHash(download_json);


		}
		else
		{
			CompleteLoadFile();
		}
	}
	#endregion

	string GetUrl()
	{
		return Network.GetPtr().GetStaticUrl();
	}

	IEnumerator LoadDataFile()
	{
		string path = GetUrl()+m_DownloadList[m_Cnt]["source"].stringValue;
		m_LoadWWW = new WWW(path);
		yield return m_LoadWWW;

		if(m_LoadWWW.error == null)
		{
			SaveDownLoadFile(m_DownloadList[m_Cnt]["id"].stringValue,m_LoadWWW.text);
			// Files are fetched in sequence. Each success saves the file and starts a new
			// coroutine for the next index until the queue is done.
			if((++m_Cnt) < m_DownloadList.Count)
			{
				StartCoroutine("LoadDataFile");
			}else
			{
				CompleteLoadFile();
			}
		}else{
			// A failed download stops the queue and offers only a return to the title scene. The
			// stored callback is not run on this path.
			GameExtern.OkBox(Extern.GetMsg("UNSTABLE_NETWORK"),new PopupCallBackFunc(ExitApp));
		}

	}
	
	void SaveDownLoadFile(string path,string data)
	{
		string filePath = Extern.GetFilePath(path);

		Extern.SaveFile(filePath,data);

	}
	
	void CompleteLoadFile()
	{
		if(m_Loading)
			m_Loading.Release();
		
		if( m_Func != null)
			m_Func();
	}
	
	void CreateLoading()
	{
		GameObject loading = Instantiate(Resources.Load("Over100/UI/LoadingUI")) as GameObject;
		m_Loading = loading.AddComponent<Loading>();
		m_Loading.Init("now loading", false);
	}
}
