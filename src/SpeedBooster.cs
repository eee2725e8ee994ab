/// <summary>
/// A speed booster: shown again elsewhere once picked up, as food is.
/// </summary>
public class SpeedBooster : foodPickUp
{
}
