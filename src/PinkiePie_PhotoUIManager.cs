/// <summary>
/// Inherits all behaviour from PhotoUIManager and adds nothing of its own.
/// </summary>
public class PinkiePie_PhotoUIManager : PhotoUIManager
{
}
