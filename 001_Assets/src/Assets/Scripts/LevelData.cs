using UnityEngine;

/*
The running level's tallies, per player (index = SplineRock.controlIndex), and its state.
The weights turn the tallies into points: the HUD shows them during the run, the results screen adds the bonuses.
*/
public class LevelData
{
	public static int destructionScore = 100;
	public static int buddiesFreedScore = 1000;
	public static int diamondsScore = 50;
	public static int extraTimeScore = 100;

	public int[] score = new int[2];
	public int[] destruction = new int[2];
	public int[] buddiesFreed = new int[2];
	public int[] diamondsCollected = new int[2];

	public int buddiesTotal;
	public float timeRemaining;
	public int powerUpPoints;
	public LevelState state = LevelState.PreCountdown;
	public bool victory;
}
