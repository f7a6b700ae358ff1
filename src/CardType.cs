/// <summary>
/// A card's suit. The values index PlayerBehaviour.cardTypeList, which holds clubs, hearts, spades and
/// diamonds in that order, so Spade is 2.
/// </summary>
public enum CardType
{
    Club,
    Heart,
    Spade,
    Diamond
}
