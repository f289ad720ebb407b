/*
 * Drives a cross-promotion widget from two remote XML feeds. Start downloads the button feed and
 * starts one LoadImage per /moreapps/app entry. It then starts ShowButton, which cycles the
 * downloaded sprites, and LoadAppsPanel, which reads the popup feed into PanelApp records,
 * inflates a panel entry for each active icon and collects the apps whose banner is active.
 * ShowBanner shows the chosen banner and randomly picks the next one. Feed and image downloads
 * retry after a fixed delay whenever they fail.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MoreAppsButton : MonoBehaviour {

	/// <summary>
	/// Feed for the rotating button images; uriPopup is the feed for the panel and banners.
	/// </summary>
	public string uriButton;
	public string uriPopup;

	public float showTime;

	public GameObject appHolderTemplate;
	public GameObject moreAppsPanel;
	public GameObject showObject;
	public GameObject bannerObject;
	public Image showImage;

	public GridLayoutResize grid;

	/// <summary>
	/// Filled in the order downloads finish, not in feed order, because each image loads in its own
	/// coroutine.
	/// </summary>
	public List<ButtonApp> appsButton = new List<ButtonApp>();
	public List<PanelApp> appsPanel = new List<PanelApp>();

	private PanelApp bannerApp;
	/// <summary>
	/// Positions in appsPanel of apps whose banner is active; the random banner pick draws from
	/// these.
	/// </summary>
	private List<int> bannerActiveIndexes = new List<int>();

	private XmlDocument xmlDoc;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.P))
        {
            ShowBanner();
        }
    }

    IEnumerator Start () {
		// All four objects stay hidden until content is ready or a caller shows them.
		moreAppsPanel.SetActive (false);
		appHolderTemplate.SetActive (false);
		showObject.SetActive (false);
		bannerObject.SetActive (false);

		Debug.Log ("Downloading more apps...");

		using var www = new WWW (uriButton);
		yield return www;

		if (string.IsNullOrEmpty (www.error)) {
			var content = www.text;
			xmlDoc = new XmlDocument();
			// With a null resolver, LoadXml does not fetch external DTDs or entities referenced by
			// the feed.
			xmlDoc.XmlResolver = null;
			xmlDoc.LoadXml (content);

			Debug.Log ("Content button: " + content);

			var nodelist = xmlDoc.SelectNodes ("/moreapps/app");
			Debug.Log ("Count button: " + nodelist.Count);
			foreach (XmlElement node in nodelist) {
				var id = node.GetAttribute ("id");
				var src = node.GetAttribute ("imagesrc");

				Debug.Log ("id: " + id + " -- imagesrc: " + src);

				StartCoroutine (LoadImage (id, src));
			}

			// ShowButton waits for the first image itself, so it can start before any image has
			// arrived.
			StartCoroutine (ShowButton ());
			StartCoroutine (LoadAppsPanel ());
		}
		else {
			Debug.Log ("Error downloading more apps, retrying in 4 seconds...");
			yield return new WaitForSeconds (4f);
			// The retry starts Start again as a new coroutine, which hides the objects again and
			// re-downloads the feed.
			StartCoroutine (Start ());
		}
	}

	IEnumerator LoadImage(string id, string imagesrc) {
		using (var image = new WWW (imagesrc)) {
			yield return image;

			if (string.IsNullOrEmpty (image.error)) {
				var texture = image.texture;
				var sprite = Sprite.Create (texture, new Rect(0,0, texture.width, texture.height), new Vector2(0,0));

				var button = new ButtonApp ();
				button.id = id;
				button.imagesrc = imagesrc;
				button.sprite = sprite;

				appsButton.Add (button);
			}
			else {
				Debug.Log ("Error downloading image " + id + " , retrying in 5 seconds...");
				yield return new WaitForSeconds (5f);
				// A failed image retries alone; the other images are unaffected.
				StartCoroutine (LoadImage (id, imagesrc));
			}
		}
	}

	IEnumerator LoadAppsPanel () {
		using (var www = new WWW (uriPopup)) {
			yield return www;

			if (string.IsNullOrEmpty (www.error)) {
				var content = www.text;
				// Replaces the button-feed document held in xmlDoc.
				xmlDoc = new XmlDocument();
				xmlDoc.XmlResolver = null;
				xmlDoc.LoadXml (content);

				Debug.Log ("Content popup: " + content);

				var nodelist = xmlDoc.SelectNodes ("/moreapps/app");
				Debug.Log ("Count popup: " + nodelist.Count);

				int index = 0;
				foreach (XmlElement node in nodelist) {
					var app = new PanelApp ();
					app.id = node.GetAttribute ("id");
					// Each of these child elements is read through InnerText, so every app entry
					// needs googleplayurl, applestoreurl, appbundleid, icon and banner elements. A
					// missing one makes SelectSingleNode return null and throws.
					app.googleplayurl = node.SelectSingleNode ("googleplayurl").InnerText;
					app.applestoreurl = node.SelectSingleNode ("applestoreurl").InnerText;
					app.appbundleid = node.SelectSingleNode ("appbundleid").InnerText;
					app.iconsrc = node.SelectSingleNode ("icon").InnerText;
					app.bannersrc = node.SelectSingleNode ("banner").InnerText;

					var bannerActive = (node.SelectSingleNode ("banner")as XmlElement).GetAttribute ("active");
					// Only the exact strings "1" or "true" count as active. An empty, absent or
					// any other value means inactive.
					app.bannerActive = !string.IsNullOrEmpty(bannerActive) && (bannerActive == "1" || bannerActive == "true");

					var iconActive = (node.SelectSingleNode ("icon") as XmlElement).GetAttribute ("active");
					app.iconActive = !string.IsNullOrEmpty(iconActive) && (iconActive == "1" || iconActive == "true");

					// The entry for this app itself is skipped before it is added or counted, so
					// index keeps matching its position in appsPanel.
					if (Application.identifier == app.appbundleid)
						continue;

					foreach (XmlElement title in node.SelectNodes ("title/translation")) {
						// Dictionary.Add throws if two translations share the same lang attribute.
						app.title.Add (title.GetAttribute ("lang"), title.InnerText);
					}

					// Icon and banner downloads are awaited inside the loop, so apps join
					// appsPanel in feed order.
					if (app.iconActive) {
						using (var icon = new WWW (app.iconsrc)) {
							yield return icon;
							var texture = icon.texture;
							app.icon = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), new Vector2 (0, 0));
						}

						app.Inflate (appHolderTemplate);
						app.Check ();
					}

					if (app.bannerActive) {
						using (var banner = new WWW(app.bannersrc)) {
							yield return banner;
							var texture = banner.texture;
							app.banner = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), new Vector2 (0, 0));
						}
						// bannerApp briefly holds the latest banner app; after the loop it is
						// replaced by a random pick.
						bannerApp = app;
						bannerActiveIndexes.Add (index);
					}

					appsPanel.Add (app);
					grid.UpdateSize ();

					index++;
				}

				if (bannerActiveIndexes.Count > 0) {
					// Random.Range with int bounds excludes the maximum. For example, banner
					// indexes [0, 2] give a pick of 0 or 1, which selects appsPanel[0] or
					// appsPanel[2].
					bannerApp = appsPanel [bannerActiveIndexes [Random.Range (0, bannerActiveIndexes.Count)]];
				} 

				if (bannerApp != null) {
					Debug.Log ("Banner Image: " + bannerApp.id);
				}
			}
			else {
				Debug.Log ("Error downloading panel apps, retrying in 1 second...");
				yield return new WaitForSeconds (1f);
				StartCoroutine (LoadAppsPanel ());
			}
		}
	}

	private void SaveImage () {

	}

	IEnumerator ShowButton() {
		Debug.Log ("Start corroutine ShowImages");
		while (appsButton.Count == 0)
			yield return null;

		int imageIndex = 0;

		var wait = new WaitForSeconds (showTime);
		
		while (true) {
			Debug.Log ("Showing: " + appsButton[imageIndex].id);
			showImage.sprite = appsButton [imageIndex].sprite;

			yield return wait;

			// Wraps around, for example 0, 1, 2, 0 with three images. Count is re-read on each
			// step, so images that arrive later join the rotation.
			imageIndex = ++imageIndex % appsButton.Count;
		}
	}

	/// <summary>
	/// Overload that only toggles the button's visibility; the coroutine of the same name does the
	/// image cycling.
	/// </summary>
	public void ShowButton (bool b) {
		showObject.SetActive (b);
	}

	public void OpenPanel () {
		moreAppsPanel.SetActive (true);
	}

	public void ClosePanel () {
		moreAppsPanel.SetActive (false);
	}

	/// <summary>
	/// Shows the current bannerApp and then picks the banner for the next call. The pick is random
	/// with replacement, so consecutive calls can show the same banner.
	/// </summary>
	public void ShowBanner () {
        if(bannerApp == null)
        {
            Debug.LogWarning("Banner app was null");
            return;
        }
		// The banner Image is expected on the first child of the first child of bannerObject.
		bannerObject.transform.GetChild (0).GetChild (0).GetComponent <Image> ().sprite = bannerApp.banner;
		// Copied into a local so the listener keeps this banner's link after bannerApp is picked
		// again below.
		var appUrl = bannerApp.googleplayurl;
		// Clearing listeners first stops repeated calls from stacking several OpenURL handlers.
		bannerObject.GetComponent<Button> ().onClick.RemoveAllListeners ();
		bannerObject.GetComponent<Button> ().onClick.AddListener (delegate {
			Application.OpenURL (appUrl);
		});

        bannerObject.SetActive (true);

        if (bannerActiveIndexes.Count > 0)
        {
            bannerApp = appsPanel[bannerActiveIndexes[Random.Range(0, bannerActiveIndexes.Count)]];
        }

        Debug.Log("Banner Image: " + bannerApp.id);
    }

	
}

/// <summary>
/// One rotating button image: the feed id, its source URL and the sprite built from the download.
/// </summary>
public class ButtonApp {
	public string id;
	public string imagesrc;
	public Sprite sprite;
}

/// <summary>
/// One entry from the popup feed, holding store links, activity flags, downloaded sprites and
/// titles keyed by language code.
/// </summary>
public class PanelApp {
	public string id;
	public string googleplayurl;
	public string applestoreurl;
	public string appbundleid;
	public bool iconActive;
	public bool bannerActive;
	public string iconsrc;
	public string bannersrc;
	public Sprite icon;
	public Sprite banner;

	public Dictionary<string, string> title = new Dictionary<string, string> ();

	public void Inflate (GameObject template) {
		if (Application.identifier == appbundleid)
			return;

		// The template is activated only while it is cloned, so the clone starts active, and is
		// hidden again at the end.
		template.SetActive (true);

		var go = GameObject.Instantiate (template, template.transform.parent);
		go.transform.GetChild (0).GetChild (0).GetComponent<Image> ().sprite = icon;

		var lang = ManagerUser.UserInfo.Language;
		// Falls back to "en" when the user's language has no title. If "en" is missing too, the
		// indexer below throws KeyNotFoundException. This also requires ManagerUser.UserInfo to be
		// loaded.
		if (!title.ContainsKey (lang)) {
			lang = "en";
		}
		go.transform.GetChild (0).GetChild (1).GetComponent<Text> ().text = title [lang];

		// Moving the clone to last sibling places entries in the order they are inflated.
		go.transform.SetAsLastSibling ();
		go.name = id;

		// Clicking the entry opens googleplayurl; applestoreurl is only logged by Check.
		go.GetComponent<Button> ().onClick.AddListener (delegate {
			Application.OpenURL (googleplayurl);
		});

		template.SetActive (false);
	}

	/// <summary>
	/// Logs every field and each title translation of this entry.
	/// </summary>
	public void Check () {
		Debug.Log (" -- APP -- ");
		Debug.Log ("Id: " + id);
		Debug.Log ("Googleplayurl: " + googleplayurl);
		Debug.Log ("Applestoreurl: " + applestoreurl);
		Debug.Log ("Appbundleid: " + appbundleid);
		Debug.Log ("Iconsrc: " + iconsrc);
		Debug.Log ("Bannersrc: " + bannersrc);

		foreach (var pair in title) {
			Debug.Log ("Title: " + pair.Key + " --> " + pair.Value);
		}
	}
}
