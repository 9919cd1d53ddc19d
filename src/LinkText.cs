/*
 * On click, opens `link` in a Prime31 Android web view when `webView` is set, otherwise through
 * `Application.OpenURL`.
 */
using UnityEngine;

public class LinkText : MonoBehaviour 
{
	public string link;
	public bool webView;
	
	private void Start () 
	{
		GetComponent<tk2dUIItem>().OnClick += HandleOnClick;
	}

	void HandleOnClick()
	{
		if(webView)
		{
			Prime31.EtceteraAndroid.showCustomWebView(link, true, false);
		}
		else
		{
			Application.OpenURL(link);
		}
	}
}
