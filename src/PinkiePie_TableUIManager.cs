/// <summary>
/// Sets food spacing to 500 on both axes before the base Start runs.
/// </summary>
public class PinkiePie_TableUIManager : TableUIManager
{
    protected override void Start()
    {
        foodSpacingX = 500;
        foodSpacingY = 500;

        base.Start();
    }
}
