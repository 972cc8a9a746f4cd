/*
 * Holds one entry of a help page, filled from an XML node. SetData reads its text, link and image
 * url and keeps the text hidden until ShowItem. An item without an Image object is ready at once.
 * Otherwise Update starts a single LoadImage coroutine, which downloads the picture, sizes the
 * sprite and only then marks the item ready. HelpWindow checks IsReady before showing and listing
 * each item.
 */
using System.Collections;
using System.Xml;
using JetBrains.Annotations;
using UnityEngine;

public class HelpItem : MonoBehaviour
{
	[UsedImplicitly]
	public SpriteText Text;

	[UsedImplicitly]
	public GameObject Image;

	[UsedImplicitly]
	public UIButton Button;

	/// <summary>
	/// Pending image path. Update clears it right after starting the coroutine, so the download
	/// runs once.
	/// </summary>
	private string _loadImg;

	private bool _ready;

	public string LinkUrl;

	public void SetData(XmlNode node)
	{
		if (Text != null)
		{
			Text.Hide(true);
			Text.Text = ((XmlElement) node).GetAttribute("text");
		}

		// GetAttribute yields an empty string when the attribute is missing, which HelpWindow
		// treats as "no link".
		LinkUrl = ((XmlElement) node).GetAttribute("link");

		if (Image == null)
		{
			_ready = true;
			return;
		}

		Image.SetActive(false);
		_loadImg = ((XmlElement) node).GetAttribute("url");
	}

	public bool IsReady()
	{
		return _ready;
	}

	public void ShowItem()
	{
		if (Text != null)
		{
			Text.Hide(false);
		}

		if (Image != null)
		{
			Image.SetActive(true);
		}
	}

	public void Update()
	{
		if (string.IsNullOrEmpty(_loadImg))
		{
			return;
		}

		StartCoroutine(LoadImage(_loadImg));
		_loadImg = null;
	}

	private IEnumerator LoadImage(string url)
	{
		// The path from the XML is resolved through the game file system before the download.
		var realUrl = Globals.ConnectionMgr.Client.GameFS.GetUrl(url);

		var www = new WWW(realUrl);
		yield return www;

		var material =
			new Material(
				"Shader \"Custom/Transparent Texture\" { Properties {_MainTex (\"Base (RGB) Trans (A)\", 2D) = \"white\" {} } SubShader { Blend SrcAlpha OneMinusSrcAlpha Tags {\"Queue\" = \"Transparent\"} Pass { SetTexture [_MainTex] { Combine texture } } } }")
				{
					hideFlags = HideFlags.HideAndDontSave
				};
		material.shader.hideFlags = HideFlags.HideAndDontSave;

		var sprite = Image.GetComponent<SimpleSprite>();

		// A 4x4 placeholder. LoadImageIntoTexture replaces its size and contents with the
		// downloaded image.
		material.mainTexture = new Texture2D(4, 4, TextureFormat.ARGB32, false);
		
		www.LoadImageIntoTexture(material.mainTexture as Texture2D);

        // Width is capped at 200 with the aspect ratio kept. Example: 400x300 gives scale 0.5 and
        // a 200x150 sprite. Pixel dimensions stay at the texture's full size.
        if (material.mainTexture.width <= 200)
        {
            sprite.SetSize(material.mainTexture.width, material.mainTexture.height);
		}
        else
        {
            var scale = (200f / material.mainTexture.width);
            sprite.SetSize(material.mainTexture.width * scale, material.mainTexture.height * scale);
        }

		sprite.SetMaterial(material);
		sprite.SetPixelDimensions(material.mainTexture.width, material.mainTexture.height);
		sprite.Start();
		sprite.InitUVs();
		sprite.UpdateUVs();

		Globals.WindowMgr.SetRenderCameras(Image);

		// Set only after the sprite is fully built, so HelpWindow never shows a half-loaded image.
		_ready = true;
	}
}
