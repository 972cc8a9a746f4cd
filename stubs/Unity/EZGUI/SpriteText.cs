// Stands in for the EZ GUI kit: SpriteText, a text label. It keeps its text, colours, anchor and hidden
// state and measures the text with a fixed-pitch font (one UI unit is one screen pixel); nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpriteText : MonoBehaviour, IUseCamera
{
	public enum Anchor_Pos
	{
		Upper_Left, Upper_Center, Upper_Right,
		Middle_Left, Middle_Center, Middle_Right,
		Lower_Left, Lower_Center, Lower_Right
	}

	private const float LineHeight = 16f;
	private const float CharWidth = 8f;

	public Color color = Color.white;
	public Color outlineColor = Color.black;
	public float maxWidth;

	// Saved with the object, as EZ GUI has it: a copy of a prefab shows the prefab's text.
	public string text = "";
	protected Anchor_Pos anchor = Anchor_Pos.Upper_Left;
	protected Camera renderCamera;
	protected bool m_hidden;
	protected bool m_started;

	public virtual void Start()
	{
		m_started = true;
	}

	public string Text
	{
		get { return text; }
		set { text = value ?? ""; }
	}

	public Color Color
	{
		get { return color; }
		set { SetColor(value); }
	}

	public void SetColor(Color c)
	{
		color = c;
	}

	public Anchor_Pos Anchor
	{
		get { return anchor; }
	}

	public void SetAnchor(Anchor_Pos a)
	{
		anchor = a;
	}

	public Camera RenderCamera
	{
		get { return renderCamera; }
		set { renderCamera = value; }
	}

	public void SetCamera(Camera c)
	{
		renderCamera = c;
	}

	public void Hide(bool tf)
	{
		m_hidden = tf;
	}

	public bool IsHidden()
	{
		return m_hidden;
	}

	// The lines the text shows, wrapped at word breaks to maxWidth when it is set.
	private List<string> GetLines(string str)
	{
		var lines = new List<string>();
		foreach (string paragraph in (str ?? "").Split('\n'))
		{
			if (maxWidth <= 0 || paragraph.Length * CharWidth <= maxWidth)
			{
				lines.Add(paragraph);
				continue;
			}
			string line = "";
			foreach (string word in paragraph.Split(' '))
			{
				string next = line.Length == 0 ? word : line + " " + word;
				if (line.Length > 0 && next.Length * CharWidth > maxWidth)
				{
					lines.Add(line);
					line = word;
				}
				else
					line = next;
			}
			lines.Add(line);
		}
		return lines;
	}

	public float GetWidth(string str)
	{
		int longest = 0;
		foreach (string line in GetLines(str))
			longest = Math.Max(longest, line.Length);
		return longest * CharWidth;
	}

	public float GetScreenWidth(string str)
	{
		return GetWidth(str);
	}

	public Vector2 PixelSize
	{
		get { return new Vector2(GetWidth(text), GetLines(text).Count * LineHeight); }
	}

	// Edges in local space (y up), from the size and the anchor.
	public Vector2 TopLeft
	{
		get
		{
			Vector2 size = PixelSize;
			int col = (int)anchor % 3;
			int row = (int)anchor / 3;
			return new Vector2(-size.x * col / 2f, size.y * row / 2f);
		}
	}

	public Vector2 BottomRight
	{
		get { return new Vector2(TopLeft.x + PixelSize.x, TopLeft.y - PixelSize.y); }
	}

	// World position just before the character at charIndex.
	public Vector3 GetInsertionPointPos(int charIndex)
	{
		int line = 0;
		int col = 0;
		for (int i = 0; i < charIndex && i < text.Length; ++i)
		{
			if (text[i] == '\n')
			{
				++line;
				col = 0;
			}
			else
				++col;
		}
		Vector2 topLeft = TopLeft;
		return transform.position + new Vector3(topLeft.x + col * CharWidth, topLeft.y - line * LineHeight, 0);
	}
}
