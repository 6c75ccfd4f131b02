/// <summary>
/// A player's bullet upgrades for the run; the session only makes a fresh one per player.
/// </summary>
public class BulletProgressHolder
{
}
