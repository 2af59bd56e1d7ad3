/// <summary>
/// Powerup store item with no behavior beyond StorePowerupBase.
/// </summary>
public class StoreShift : StorePowerupBase 
{
}
