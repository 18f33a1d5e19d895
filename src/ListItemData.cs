/*
 * Serializable data for one list entry: level, cost, power, counters, unlock and mute flags, and a
 * 32-slot score array. New entries start with cost 100 and muted; everything else starts at zero
 * or false.
 */
using UnityEngine;

[System.SerializableAttribute]
public class ListItemData
{
	[UnityEngine.SerializeField]
	public int level;    //レベル
	public int cost;     //消費コスト
	public int power;    //攻撃力

	public int exNum;
	public int exThreshold;

	public int ownedNum;
	public int showedNum;

	public bool isShowingBuilding;
	public bool isUnlockBuilding;

	public bool isMuted;

	public int[] score;

	public ListItemData()
	{
		cost = 100;
		exNum = 0;
		exThreshold = 0;

		ownedNum = 0;
		showedNum = 0;

		isShowingBuilding = false;
		isUnlockBuilding = false;

		isMuted = true;

		score = new int[32];
	}
}
