/// <summary>
/// Inherits all behaviour from LandingUIManager and adds nothing of its own.
/// </summary>
public class PinkiePie_LandingUIManager : LandingUIManager
{
}
