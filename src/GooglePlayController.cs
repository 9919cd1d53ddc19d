/*
 * On Android, holds back the Init scene until the main OBB expansion file exists and loads. After
 * half a second LoadMain either goes straight to Init or turns on the OnGUI check. OnGUI reads the
 * expansion path and requests a fetch if the main OBB is missing. In both cases the loadLevel
 * coroutine polls every 0.5 s until the path appears, loads the file through WWW and then loads
 * Init.
 */
using UnityEngine;
using System.Collections;

public class GooglePlayController : MonoBehaviour  {
	string nextScene = "Init";

	string expPath;
	string logtxt;
	bool downloadStarted, showGoogleDownloader, alreadyLogged;

	public bool isGooglePlay = true;

	void Start()  {
		StartCoroutine(LoadMain());
	}

	IEnumerator LoadMain()  {
		yield return new WaitForSeconds(0.5f);
		
		if(!isGooglePlay || !GooglePlayDownloader.RunningOnAndroid()){
			Debug.Log("Use GooglePlayDownloader only on Android device!");
			Application.LoadLevel(nextScene);						
		}else{
			showGoogleDownloader = true;
		}
	}

	void log(string t){
		logtxt += t + "\n";
		print("MYLOG " + t);
	}

	void OnGUI() {
		if(showGoogleDownloader){
			// A null path just retries on the next GUI event.
			if((expPath = GooglePlayDownloader.GetExpansionFilePath()) != null){
				string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
				if(!alreadyLogged){
					alreadyLogged = true;
					log("expPath = " + expPath);
					log("Main = " + mainPath);
					if(mainPath != null){
						log("Main = " + mainPath.Substring(expPath.Length));
						StartCoroutine(loadLevel());
					}
				}
				
				if(mainPath == null){
					showGoogleDownloader = false;
					GooglePlayDownloader.FetchOBB();
					StartCoroutine(loadLevel());
				}
			}
		}
	}

	protected IEnumerator loadLevel() {
		string mainPath;

		do{
			yield return new WaitForSeconds(0.5f);
			mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
			log("waiting mainPath " + mainPath);
		}while(mainPath == null);
		if (!this.downloadStarted) {
			this.downloadStarted = true;
			string str = "file://" + mainPath;
			log("downloading " + str);

			WWW www = WWW.LoadFromCacheOrDownload(str, 0);
			yield return www;
			// An error is only logged, and the scene stays here.
			if (www.error != null) {
				log("wwww error " + www.error);
			}
			else{
				yield return new WaitForSeconds(0.25f);	
				Application.LoadLevel(nextScene);						
			}
		}
		yield return null;
	}
}
