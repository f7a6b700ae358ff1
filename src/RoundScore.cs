/*
 * Serializable record of the points one turn scored in a given round.
 */
using UnityEngine;

[System.Serializable]
public class RoundScore
{
	public int turnId;
	public int round;
	public float points;

	public RoundScore(int _turnId, int _round, float _points)
	{
		turnId = _turnId;
		round = _round;
		points = _points;
	}
}
