/*
 * Sets food spacing to 500 on both axes before the base Start runs.
 */
using UnityEngine;

public class Fluttershy_TableUIManager : TableUIManager
{
    protected override void Start()
    {
        foodSpacingX = 500f;
        foodSpacingY = 500f;
        base.Start();
    }
}
