/*
 * Posts a form from a coroutine; once the reply is in, it raises onLoadProgress with "Loading
 * Complete", then on success parses the text as XML for onXMLReturn, while an error is only
 * printed. Awake stores the newest instance in the static field.
 */
using UnityEngine;
using System.Collections;
using System.Xml;

public class SendReceiveData : MonoBehaviour
{
	
	public static SendReceiveData instance;
	
	public delegate void XMLReturn(XmlDocument xmlDoc);
	public static event XMLReturn onXMLReturn;
	
	public delegate void LoadProgress(string progress);
	public static event LoadProgress onLoadProgress;
	
	void Awake ()
	{
		instance = this;
	}
	
	// posts the form to the server and hands on the reply
	public void LoadXML(string url, WWWForm form)
	{
		StartCoroutine(PostXML(url, form));
	}
	
	IEnumerator PostXML(string url, WWWForm form)
	{
		WWW www = new WWW(url, form);
		yield return www;
		
		if(onLoadProgress != null)
		{
			onLoadProgress("Loading Complete");
		}
		if(www.error != null)
		{
			print("SERVER ERROR: " + www.error);
		}
		else
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(www.text);
			if(onXMLReturn != null)
			{
				onXMLReturn(xmlDoc);
			}
		}
	}
}
