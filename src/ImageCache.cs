using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Downloads images by URL and answers with the notification NotificationImageCacheRequestFinished
/// (success, imageName, image, error). Images requested with cache are kept under their name and
/// served from memory on the next request.
/// </summary>
public class ImageCache : Singleton<ImageCache>
{
	#region Member vars

	Dictionary<string, Texture2D> cachedImages = new Dictionary<string, Texture2D>();

	#endregion

	#region Image requests

	public void RequestImage(string imageName, string url, bool cache)
	{
		StartCoroutine(RequestImageRoutine(imageName, url, cache));
	}

	IEnumerator RequestImageRoutine(string imageName, string url, bool cache)
	{
		if(cachedImages.ContainsKey(imageName))
		{
			PostRequestFinished(true, imageName, cachedImages[imageName], null);
			yield break;
		}

		WWW www = new WWW(url);

		yield return www;

		if(!string.IsNullOrEmpty(www.error))
		{
			PostRequestFinished(false, imageName, null, www.error);
			yield break;
		}

		Texture2D image = www.texture;
		image.name = imageName;

		if(cache)
		{
			cachedImages[imageName] = image;
		}

		PostRequestFinished(true, imageName, image, null);
	}

	void PostRequestFinished(bool success, string imageName, Texture2D image, string error)
	{
		Hashtable data = new Hashtable();
		data.Add("success", success);
		data.Add("imageName", imageName);
		data.Add("image", image);
		data.Add("error", error);

		NotificationCenter.PostNotification("NotificationImageCacheRequestFinished", this, data);
	}

	#endregion
}
