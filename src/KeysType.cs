/// <summary>
/// The three keys of the game.
/// </summary>
public enum KeysType
{
    Diamond,
    Polygon,
    Square
}
