/// <summary>
/// A coin: shown again elsewhere once picked up, as food is.
/// </summary>
public class coinController : foodPickUp
{
}
