/*
 * Shows a help page described by XML in a scroll list. SetHelpURL records the requested URL.
 * Update compares it with the current one, resets the list and starts LoadHelpFile. That coroutine
 * downloads and parses the file and queues one HelpItem per recognised child element. Each frame,
 * SetupDisplay moves at most one item into the list, and only when the item at the head of the
 * queue is ready. Items therefore appear in file order, and an image still downloading holds back
 * the ones after it. Tapping a link item's button requests the linked page the same way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class HelpWindow : MonoBehaviour
{
	[UsedImplicitly]
	public SpriteText Title;

	[UsedImplicitly]
	public GameObject ChatHeadingPrototype;

	[UsedImplicitly]
	public GameObject ChatTextPrototype;

	[UsedImplicitly]
	public GameObject ChatNamePrototype;

	[UsedImplicitly]
	public GameObject ChatLocationPrototype;

	[UsedImplicitly]
	public GameObject ChatBulletPrototype;

	[UsedImplicitly]
	public GameObject ParagraphPrototype;

	[UsedImplicitly]
	public GameObject TitlePrototype;

	[UsedImplicitly]
	public GameObject LinkPrototype;

	[UsedImplicitly]
	public GameObject ImagePrototype;

	[UsedImplicitly]
	public PackedSprite Spinner;

	[UsedImplicitly]
	public UIScrollList ScrollList;

	[UsedImplicitly]
	public UISlider Slider;

	[UsedImplicitly]
	public BTButton Back;

	private int _updateLength;

	/// <summary>
	/// True from a new request until its file is parsed and queued. It keeps the spinner visible.
	/// </summary>
	private bool _loading;
	/// <summary>
	/// _requestURL is the page wanted. _currentURL is the page whose load has been started. Update
	/// reloads whenever they differ.
	/// </summary>
	private string _requestURL;
	private string _currentURL;

	/// <summary>
	/// Items created for the page and not yet added to the scroll list, in file order.
	/// </summary>
	private List<HelpItem> _loadingObjs;

	[UsedImplicitly]
	public void ExitClicked()
	{
	}

	public void Setup(WOChat woChat, bool forceRefresh)
	{
    }

	private void DoReset()
	{
		ScrollList.ClearList(true);
		_updateLength = 0;
		ScrollList.ScrollPosition = 0;
		Slider.Hide(true);
	}

	/// <summary>
	/// With onlyIfEmpty, any earlier request wins. Requesting the same URL again does nothing. A
	/// new URL destroys the items still queued from the old page.
	/// </summary>
	public void SetHelpURL(string url, bool onlyIfEmpty = false)
	{
		if (onlyIfEmpty)
		{
			if (!String.IsNullOrEmpty(_requestURL))
			{
				return;
			}
		}

		if (_requestURL != url)
		{
			_requestURL = url;
			_loading = true;

			if (_loadingObjs != null)
			{
				for (int index = _loadingObjs.Count - 1; index >= 0; index--)
				{
					Destroy(_loadingObjs[index].gameObject);
				}
				_loadingObjs.Clear();
			}
		}
	}

	[UsedImplicitly]
	public void OnDisable()
	{
		if (Globals.GameInstance != null)
		{
			Globals.GameInstance.CameraController.RemoveOffsets(this);
		}
	}

	/// <summary>
	/// Clears any leftover items and resets the list before downloading.
	/// </summary>
	private IEnumerator LoadHelpFile(string url)
	{
		if (_loadingObjs == null)
		{
			_loadingObjs = new List<HelpItem>();
		}
		else
		{
			for (int index = _loadingObjs.Count - 1; index >= 0; index--)
			{
				Destroy(_loadingObjs[index].gameObject);
			}
			_loadingObjs.Clear();
		}

		DoReset();
		
		var realUrl = Globals.ConnectionMgr.Client.GameFS.GetUrl(url);
		
		var www = new WWW(realUrl);
		yield return www;

		//parse xml
		var xmlDoc = new XmlDocument();
		// No external resources are resolved while the XML loads.
		xmlDoc.XmlResolver = null;
		try
		{
			xmlDoc.LoadXml(www.text);
		}
		catch (Exception e)
		{
			// A parse failure clears the request only if it is still the current one, so Update
			// will not retry it. An older request that fails leaves the newer one alone.
			if (url == _requestURL)
			{
				_loading = false;
				_requestURL = String.Empty;
			}

			Assert.Test(false, "xml parse error: " + e.Message);
		}

		// If the request changed during the download, this response is dropped.
		if (url == _requestURL)
		{
			// create help item!
			XmlNode rootNode = xmlDoc.SelectSingleNode("root");

			foreach (XmlNode childNode in rootNode.ChildNodes)
			{
				GameObject newItem = null;
				// Only paragraph, title, link and image elements produce items. Other names, or a
				// prototype without a HelpItem, are skipped.
				switch (childNode.Name)
				{
					case "paragraph":
						newItem = Instantiate(ParagraphPrototype) as GameObject;
						break;
					case "title":
						newItem = Instantiate(TitlePrototype) as GameObject;
						break;
					case "link":
						newItem = Instantiate(LinkPrototype) as GameObject;
						break;
					case "image":
						newItem = Instantiate(ImagePrototype) as GameObject;
						break;
				}

				if (newItem == null)
				{
					continue;
				}

				var item = newItem.GetComponent<HelpItem>();

				if (item == null)
				{
					continue;
				}

				// attach item
                newItem.transform.parent = transform;
				_loadingObjs.Add(item);
				item.SetData(childNode);
			}

			_loading = false;
		}
	}

	[UsedImplicitly]
	public void Update()
	{
		// The frame Escape is pressed, the whole update is skipped.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			return;
		}

		// Update when contents have changed...
		if (_currentURL != _requestURL)
		{
			ScrollList.ClearList(true);

			_updateLength = 0;
			_currentURL = null;

			DoReset();
		}

		if (String.IsNullOrEmpty(_currentURL) && !String.IsNullOrEmpty(_requestURL))
		{
			_currentURL = _requestURL;
			StartCoroutine(LoadHelpFile(_currentURL));
		}

		if (Globals.GameInstance != null)
		{
			// Reserves camera space on the right equal to the Back button's on-screen width.
			// OnDisable removes it.
			Globals.GameInstance.CameraController.AddRightOffset(this, (int)Back.sizeOnScreen.x);
		}

		SetupDisplay();
	}

	private void SetupDisplay()
	{
		var gameInstance = Globals.GameInstance;

		if (gameInstance == null)
		{
			return;
		}

		var game = gameInstance.Game;

		if (game == null)
		{
			return;
		}

		// The spinner starts when loading begins and hides only once loading has finished and the
		// queue is empty.
		if (_loading && Spinner.IsHidden())
		{
			Spinner.Hide(false);
			Spinner.PlayAnim(0);
		}

		if (_loadingObjs == null || _loadingObjs.Count == 0)
		{
			if (!_loading)
			{
				Spinner.Hide(true);
			}
			return;
		}

		// Waits for the head item even if later ones are ready, which keeps the page order.
		if (!_loadingObjs[0].IsReady())
		{
			return;
		}

		var item = _loadingObjs[0];
		_loadingObjs.RemoveAt(0);
		item.ShowItem();

		// setup item...
		var container = item.gameObject.GetComponent<UIListItemContainer>();
		ScrollList.AddItem(container);

		if (item.Button)
		{
			item.Button.AddInputDelegate(ButtonInputDelegate);
		}

		// The slider shows only when the list has content out of view.
		Slider.Hide(ScrollList.UnviewableArea <= 0);
	}

	/// <summary>
	/// On a tap, the HelpItem is looked up on the parent of the tapped object. A non-empty link on
	/// that item becomes the new request.
	/// </summary>
	private void ButtonInputDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			if (ptr.targetObj != null)
			{
				HelpItem item = null;
				if (ptr.targetObj.transform != null)
				{
					if (ptr.targetObj.transform.parent != null)
					{
						item = ptr.targetObj.transform.parent.GetComponent<HelpItem>();
					}
				}

				if (item != null && !String.IsNullOrEmpty(item.LinkUrl))
				{
					SetHelpURL(item.LinkUrl);
				}
			}
		}
	}
}
