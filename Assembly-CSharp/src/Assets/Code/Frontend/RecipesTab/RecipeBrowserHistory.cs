/*
 * Keeps browser-style back and forward navigation over viewed goods. _back is a list of earlier
 * goods capped at MAX_SIZE, _current is the good being shown, and _forward is a stack of goods
 * left behind by going back. Every change raises OnHistoryChangedEvent.
 */
using System.Collections.Generic;

using LanleVo.Simulation;

public class RecipeBrowserHistory
{
	private LanleVo.Simulation.GoodDesc _current;
	
	private readonly List<LanleVo.Simulation.GoodDesc> _back = new List<LanleVo.Simulation.GoodDesc>(MAX_SIZE);
	private readonly Stack<LanleVo.Simulation.GoodDesc> _forward = new Stack<LanleVo.Simulation.GoodDesc>(MAX_SIZE);
	private const int MAX_SIZE = 100;
	
	public event OnRecipeHistoryChanged OnHistoryChangedEvent;

	public void Clear()
	{
		_back.Clear();
		_current = null;
		_forward.Clear();

		OnHistoryChangedEvent();
	}
	
	/// <summary>
	/// Example: setting A, B and C gives back [A, B] with current C; Back then returns B with
	/// forward [C], and a new SetCurrent clears forward.
	/// </summary>
	public void SetCurrent(LanleVo.Simulation.GoodDesc goodDesc)
	{
		if(goodDesc == _current)
			return;
			
		_forward.Clear();
		
		// When the list is full, the oldest entry at index 0 is dropped.
		if(_back.Count >= MAX_SIZE)
		{
			_back.RemoveAt(0);
		}

		if(_current != null)
		{
			_back.Add(_current);
		}
		
		_current = goodDesc;
		
		OnHistoryChangedEvent();
	}
	
	public LanleVo.Simulation.GoodDesc Forward()
	{
		if(_forward.Count == 0)
		{
			return null;
		}

		if(_current != null)
		{
			_back.Add(_current);
		}			
		
		_current = _forward.Pop();
		
		OnHistoryChangedEvent();
		
		return _current;
	}
	
	public LanleVo.Simulation.GoodDesc Back()
	{
		int count = _back.Count - 1;
		
		if(count < 0)
		{
			return null;
		}

		if(_current != null)
		{
			_forward.Push(_current);
		}
		
		_current = _back[count];
		
		_back.RemoveAt(count);
		
		OnHistoryChangedEvent();
		
		return _current;
	}

	public bool IsBackEmpty()
	{
		return _back.Count == 0;
	}
	
	public bool IsForwardEmpty()
	{
		return _forward.Count == 0;
	}
}
