/*
 * Serializable record of a player's index, name and total points.
 */
using UnityEngine;

[System.Serializable]
public class WinScore
{
	public int index;
	public float totalPoints;
	public string name;

	public WinScore(int _index, float _points, string _name)
	{
		index = _index;
		totalPoints = _points;
		name = _name;
	}
}
