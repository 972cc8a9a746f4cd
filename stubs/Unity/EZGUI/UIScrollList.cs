// Stands in for the EZ GUI kit: UIScrollList, a vertical list of items, and UIListItemContainer, a list
// item made of child controls and sprites. The list holds its items, stacks them top to bottom under
// itself and scrolls them within its viewable area.
using System.Collections.Generic;
using UnityEngine;

public class UIListItemContainer : ControlBase, IUIListObject
{
	protected Vector2 topLeftEdge;
	protected Vector2 bottomRightEdge;
	protected List<Component> children = new List<Component>();

	public override string[] States
	{
		get { return null; }
	}

	public override EZTransitionList GetTransitions(int index)
	{
		return null;
	}

	public override EZTransitionList[] Transitions
	{
		get { return null; }
		set { }
	}

	// Outside its list's viewable area, so not shown.
	public bool IsClipped { get; internal set; }

	public float Height
	{
		get { return topLeftEdge.y - bottomRightEdge.y; }
	}

	public override void SetCamera(Camera c)
	{
		base.SetCamera(c);
		foreach (Component child in children)
			((IUseCamera)child).SetCamera(c);
	}

	public void AddChild(GameObject go)
	{
		go.transform.parent = transform;
		ScanChildren();
	}

	// Finds the sprites, texts and controls below the container.
	public void ScanChildren()
	{
		children.Clear();
		foreach (Component c in GetComponentsInChildren<Component>(true))
		{
			if (c != this && c is IUseCamera)
				children.Add(c);
		}
		FindOuterEdges();
	}

	// The box, in the container's space, around its sprites and texts.
	public void FindOuterEdges()
	{
		bool any = false;
		foreach (Component c in children)
		{
			Vector2 tl, br;
			if (c is SpriteRoot)
			{
				tl = ((SpriteRoot)c).UnclippedTopLeft;
				br = ((SpriteRoot)c).UnclippedBottomRight;
			}
			else if (c is SpriteText)
			{
				tl = ((SpriteText)c).TopLeft;
				br = ((SpriteText)c).BottomRight;
			}
			else
				continue;
			Vector3 offset = c.transform.position - transform.position;
			tl = new Vector2(tl.x + offset.x, tl.y + offset.y);
			br = new Vector2(br.x + offset.x, br.y + offset.y);
			topLeftEdge = any ? new Vector2(Mathf.Min(topLeftEdge.x, tl.x), Mathf.Max(topLeftEdge.y, tl.y)) : tl;
			bottomRightEdge = any ? new Vector2(Mathf.Max(bottomRightEdge.x, br.x), Mathf.Min(bottomRightEdge.y, br.y)) : br;
			any = true;
		}
		if (!any)
			topLeftEdge = bottomRightEdge = Vector2.zero;
	}
}

public class UIScrollList : MonoBehaviour
{
	public Vector2 viewableArea;
	public Camera renderCamera;
	public UISlider slider;
	public bool positionItemsImmediately = true;

	protected List<IUIListObject> items = new List<IUIListObject>();
	protected float scrollPos;
	protected float contentExtent;
	protected bool m_isDraggable = true;

	public int Count
	{
		get { return items.Count; }
	}

	public bool IsDraggable
	{
		get { return m_isDraggable; }
		set { m_isDraggable = value; }
	}

	public float UnviewableArea
	{
		get { return Mathf.Max(0, contentExtent - viewableArea.y); }
	}

	public float ScrollPosition
	{
		get { return scrollPos; }
		set { ScrollListTo(value); }
	}

	public IUIListObject GetItem(int index)
	{
		return index >= 0 && index < items.Count ? items[index] : null;
	}

	public void AddItem(IUIListObject item)
	{
		item.transform.parent = transform;
		item.SetCamera(renderCamera);
		items.Add(item);
		if (positionItemsImmediately)
			RepositionItems();
	}

	public void AddItem(GameObject itemGO)
	{
		AddItem(FindListObject(itemGO));
	}

	// Makes a copy of the prefab and adds it.
	public IUIListObject CreateItem(GameObject prefab)
	{
		GameObject go = (GameObject)Instantiate(prefab);
		IUIListObject item = FindListObject(go);
		if (item is UIListItemContainer)
			((UIListItemContainer)item).ScanChildren();
		AddItem(item);
		return item;
	}

	private static IUIListObject FindListObject(GameObject go)
	{
		foreach (Component c in go.GetComponents<Component>())
		{
			if (c is IUIListObject)
				return (IUIListObject)c;
		}
		return null;
	}

	public void RemoveItem(IUIListObject item, bool destroy)
	{
		if (!items.Remove(item))
			return;
		if (destroy)
			Destroy(item.gameObject);
		else
			item.transform.parent = null;
		RepositionItems();
	}

	public void ClearList(bool destroy)
	{
		foreach (IUIListObject item in items)
		{
			if (destroy)
				Destroy(item.gameObject);
			else
				item.transform.parent = null;
		}
		items.Clear();
		scrollPos = 0;
		RepositionItems();
	}

	private static float ItemHeight(IUIListObject item)
	{
		if (item is UIListItemContainer)
			return ((UIListItemContainer)item).Height;
		return 0;
	}

	// Stacks the items from the top of the viewable area down, shifted by the scroll position.
	public void RepositionItems()
	{
		float y = 0;
		contentExtent = 0;
		foreach (IUIListObject item in items)
			contentExtent += ItemHeight(item);
		float shift = scrollPos * UnviewableArea;
		foreach (IUIListObject item in items)
		{
			Vector3 pos = item.transform.localPosition;
			item.transform.localPosition = new Vector3(pos.x, viewableArea.y / 2f - y + shift, pos.z);
			y += ItemHeight(item);
		}
		ClipItems();
	}

	// Marks the items that lie wholly outside the viewable area as clipped.
	public void ClipItems()
	{
		float top = viewableArea.y / 2f;
		float bottom = -viewableArea.y / 2f;
		foreach (IUIListObject item in items)
		{
			if (!(item is UIListItemContainer))
				continue;
			float itemTop = item.transform.localPosition.y;
			((UIListItemContainer)item).IsClipped = itemTop - ItemHeight(item) >= top || itemTop <= bottom;
		}
	}

	public void ScrollListTo(float pos)
	{
		scrollPos = Mathf.Clamp01(pos);
		if (slider != null)
			slider.m_value = scrollPos;
		RepositionItems();
	}

	// Scrolls so that the item shows at the top of the viewable area, less the offset.
	public void ScrollToItem(IUIListObject item, float offset, float scrollTime)
	{
		float y = 0;
		foreach (IUIListObject i in items)
		{
			if (i == item)
				break;
			y += ItemHeight(i);
		}
		if (UnviewableArea > 0)
			ScrollListTo((y + offset) / UnviewableArea);
	}

	public void UpdateCamera()
	{
		foreach (IUIListObject item in items)
			item.SetCamera(renderCamera);
	}
}
