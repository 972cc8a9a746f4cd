// Stands in for the EZ GUI kit (SpriteManager 2 sprites): SpriteRoot, SpriteBase, AutoSpriteBase,
// PackedSprite, SimpleSprite, UVAnimation and IUseCamera. Sprites keep their size, colour, anchor,
// hidden state and animation frame; nothing is drawn.
using System;
using UnityEngine;

public interface IUseCamera
{
	Camera RenderCamera { get; set; }
	void SetCamera(Camera c);
}

public class SpriteRoot : MonoBehaviour, IUseCamera
{
	public enum ANCHOR_METHOD
	{
		UPPER_LEFT, UPPER_CENTER, UPPER_RIGHT,
		MIDDLE_LEFT, MIDDLE_CENTER, MIDDLE_RIGHT,
		BOTTOM_LEFT, BOTTOM_CENTER, BOTTOM_RIGHT
	}

	public float width;
	public float height;
	public ANCHOR_METHOD anchor = ANCHOR_METHOD.MIDDLE_CENTER;
	public Color color = Color.white;
	public bool pixelPerfect;
	public bool autoResize = true;

	protected Camera renderCamera;
	protected bool m_hidden;
	protected bool m_started;
	protected Vector2 topLeft;
	protected Vector2 bottomRight;

	public bool Started { get { return m_started; } }

	public virtual void Start()
	{
		if (m_started)
			return;
		m_started = true;
		CalcEdges();
	}

	public virtual Camera RenderCamera
	{
		get { return renderCamera; }
		set { renderCamera = value; }
	}

	public virtual void SetCamera(Camera c)
	{
		// Only stores the camera. EZ GUI's SpriteRoot also uses the camera to recompute the size
		// of a pixel-perfect sprite, so pixelPerfect and autoResize change nothing in this stub.
		renderCamera = c;
	}

	public Color Color
	{
		get { return color; }
		set { SetColor(value); }
	}

	public virtual void SetColor(Color c)
	{
		// Only stores the colour, whereas EZ GUI also writes it into the mesh's vertex colours.
		color = c;
	}

	public virtual void Hide(bool tf)
	{
		// Only records the flag, whereas EZ GUI's Hide also turns the sprite's renderer off.
		m_hidden = tf;
	}

	public bool IsHidden()
	{
		return m_hidden;
	}

	public Vector2 PixelSize
	{
		get { return new Vector2(width, height); }
	}

	public void SetSize(float w, float h)
	{
		width = w;
		height = h;
		CalcEdges();
	}

	public void SetAnchor(ANCHOR_METHOD a)
	{
		anchor = a;
		CalcEdges();
	}

	// Edges in local space (y up), from the size and the anchor.
	public void CalcEdges()
	{
		int col = (int)anchor % 3;
		int row = (int)anchor / 3;
		topLeft = new Vector2(-width * col / 2f, height * row / 2f);
		bottomRight = new Vector2(topLeft.x + width, topLeft.y - height);
	}

	public Vector2 UnclippedTopLeft
	{
		get { return topLeft; }
	}

	public Vector2 UnclippedBottomRight
	{
		get { return bottomRight; }
	}

	public Vector3 GetCenterPoint()
	{
		return new Vector3((topLeft.x + bottomRight.x) / 2f, (topLeft.y + bottomRight.y) / 2f, 0);
	}
}

public class UVAnimation
{
	public string name;
	public float framerate = 15f;
	public int loopCycles;
	private readonly int _frameCount;

	public UVAnimation(string name, int frameCount)
	{
		this.name = name;
		_frameCount = frameCount;
	}

	public int GetFrameCount()
	{
		return _frameCount;
	}

	// Length in seconds of one play through.
	public float GetLength()
	{
		return framerate > 0 ? _frameCount / framerate : 0;
	}
}

public abstract class SpriteBase : SpriteRoot
{
	public delegate void AnimCompleteDelegate(SpriteBase sprite);

	protected UVAnimation curAnim;
	protected int curFrame;
	protected bool animating;
	protected bool playInReverse;
	protected float frameTimer;
	protected float framerateOverride = -1;
	private AnimCompleteDelegate _animCompleteDelegate;

	public abstract UVAnimation GetAnimByName(string name);
	public abstract UVAnimation GetAnimByIndex(int index);

	public void PlayAnim(string name)
	{
		PlayAnim(GetAnimByName(name), 0);
	}

	public void PlayAnim(int index)
	{
		PlayAnim(GetAnimByIndex(index), 0);
	}

	public void PlayAnim(UVAnimation anim)
	{
		PlayAnim(anim, 0);
	}

	public void PlayAnim(UVAnimation anim, int frame)
	{
		if (anim == null)
			return;
		curAnim = anim;
		playInReverse = false;
		curFrame = Math.Max(Math.Min(frame, anim.GetFrameCount() - 1), 0);
		frameTimer = 0;
		animating = anim.GetFrameCount() > 0;
	}

	public void PlayAnimInReverse(string name)
	{
		UVAnimation anim = GetAnimByName(name);
		if (anim == null)
			return;
		PlayAnim(anim, anim.GetFrameCount() - 1);
		playInReverse = true;
	}

	// Plays the named animation unless it is already the one playing.
	public void DoAnim(string name)
	{
		if (animating && curAnim != null && curAnim.name == name)
			return;
		PlayAnim(name);
	}

	public bool IsAnimating()
	{
		return animating;
	}

	public void PauseAnim()
	{
		animating = false;
	}

	public void StopAnim()
	{
		animating = false;
		curFrame = 0;
	}

	public void SetFramerate(float fps)
	{
		framerateOverride = fps;
	}

	public void SetAnimCompleteDelegate(AnimCompleteDelegate del)
	{
		_animCompleteDelegate = del;
	}

	public UVAnimation GetCurAnim()
	{
		return curAnim;
	}

	// Advances the current animation by the given time in seconds.
	public void StepAnim(float time)
	{
		if (curAnim == null)
			return;
		float fps = framerateOverride > 0 ? framerateOverride : curAnim.framerate;
		if (fps <= 0)
			return;
		frameTimer += time;
		while (animating && frameTimer >= 1f / fps)
		{
			frameTimer -= 1f / fps;
			curFrame += playInReverse ? -1 : 1;
			if (curFrame < 0 || curFrame >= curAnim.GetFrameCount())
			{
				if (curAnim.loopCycles != 0)
				{
					if (curAnim.loopCycles > 0)
						--curAnim.loopCycles;
					curFrame = playInReverse ? curAnim.GetFrameCount() - 1 : 0;
					continue;
				}
				curFrame = Math.Max(Math.Min(curFrame, curAnim.GetFrameCount() - 1), 0);
				animating = false;
				if (_animCompleteDelegate != null)
					_animCompleteDelegate(this);
			}
		}
	}

	public virtual void Update()
	{
		if (animating)
			StepAnim(Time.deltaTime);
	}
}

public class AutoSpriteBase : SpriteBase
{
	public UVAnimation[] animations = new UVAnimation[0];

	public UVAnimation GetAnim(string name)
	{
		return Array.Find(animations, a => a != null && a.name == name);
	}

	public UVAnimation GetAnim(int index)
	{
		return index >= 0 && index < animations.Length ? animations[index] : null;
	}

	public override UVAnimation GetAnimByName(string name)
	{
		return GetAnim(name);
	}

	public override UVAnimation GetAnimByIndex(int index)
	{
		return GetAnim(index);
	}

	public void PlayAnim(string name, int frame)
	{
		PlayAnim(GetAnim(name), frame);
	}

	public void PlayAnim(int index, int frame)
	{
		PlayAnim(GetAnim(index), frame);
	}

	// Shows one frame of an animation, stopped there.
	public void SetFrame(UVAnimation anim, int frame)
	{
		PlayAnim(anim, frame);
		animating = false;
	}

	public void SetFrame(string name, int frame)
	{
		SetFrame(GetAnim(name), frame);
	}
}

public class PackedSprite : AutoSpriteBase
{
}

public class SimpleSprite : SpriteBase
{
	protected Material material;
	protected Vector2 pixelDimensions;
	protected Rect uvRect;

	public override UVAnimation GetAnimByName(string name)
	{
		return null;
	}

	public override UVAnimation GetAnimByIndex(int index)
	{
		return null;
	}

	public void SetMaterial(Material mat)
	{
		material = mat;
	}

	// Size in pixels of the part of the texture the sprite shows.
	public void SetPixelDimensions(int w, int h)
	{
		pixelDimensions = new Vector2(w, h);
	}

	public void InitUVs()
	{
		Texture tex = material != null ? material.mainTexture : null;
		if (tex == null || tex.width == 0 || tex.height == 0)
			return;
		uvRect = new Rect(0, 0, pixelDimensions.x / tex.width, pixelDimensions.y / tex.height);
	}

	public void UpdateUVs()
	{
		InitUVs();
	}
}
