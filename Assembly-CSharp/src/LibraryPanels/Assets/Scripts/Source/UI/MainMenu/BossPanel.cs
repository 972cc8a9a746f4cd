/*
 * PrincePanel variant whose constructor sets its panel type to BOSS.
 */
using System;
using LanleVo.Simulation;
using UnityEngine;
using Object=UnityEngine.Object;

public class BossPanel : PrincePanel 
{
	public BossPanel()
	{
		PanelType = PrincePanelType.BOSS;
	}
	
	void Start () 
	{
	}
}
