/*
 * Two serializable records: one card described by type, key and value, and one round's points for
 * a turn alongside a total.
 */
using UnityEngine;

[System.Serializable]
public class Cards
{
    public string cardType;
    public string cardKey;
    public int cardValue;
    /// <summary>
    /// The parameter order is type, value, key, which differs from the field order.
    /// </summary>
    public Cards(string _cardType, int _cardValue, string _cardKey)
    {
        cardType = _cardType;
        cardValue = _cardValue;
        cardKey = _cardKey;
    }
}

[System.Serializable]
public class Rounds
{
    public int turnId;
    public int round;
    public float points;
    public float totalPoints;
    public Rounds(int _turnId, int _round, float _points,float _totalPoints)
    {
        turnId = _turnId;
        round = _round;
        points = _points;
        totalPoints = _totalPoints;
    }
}
