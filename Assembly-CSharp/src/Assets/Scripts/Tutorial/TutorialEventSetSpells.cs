/*
 * Tutorial step that sends the local player's spell settings through the player action queue as
 * one set-spells command. The first parameter is the Type name and each listed spell key follows
 * in list order. The step completes as soon as the command is queued.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

[Serializable]
public class TutorialEventSetSpells : TutorialEvent
{
	[UsedImplicitly] public PlayerActionTutorialCommand.SetSpellsType Type;
	[UsedImplicitly] public List<String> Spells = new List<String>();
	public override String GetAutoDescription()
	{
		String spellDesc = String.Empty;
		foreach (String key in Spells)
		{
			if (spellDesc.Length > 0) spellDesc += ", ";
			spellDesc += key;
		}
		return String.Format("{0} Spell(s): {1}", Type.ToString(), spellDesc.Length > 0 ? spellDesc : "<none>");
	}
	public override void Begin(GameInstance gameInstance, TutorialMgr tutorialMgr)
	{
		PlayerActionTutorialCommand playerActionTc = new PlayerActionTutorialCommand(gameInstance.LocalPlayer, CommandType.SetSpells);
		playerActionTc.AddParam(Type.ToString());
		foreach (String key in Spells)
		{
			playerActionTc.AddParam(key);
		}
		gameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(playerActionTc);
		HasCompleted = true;
	}
}
