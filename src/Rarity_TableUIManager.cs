/*
 * Sets both food spacing values to 500 before the base Start runs.
 */
using UnityEngine;

public class Rarity_TableUIManager : TableUIManager
{
    protected override void Start()
    {
        foodSpacingX = 500f;
        foodSpacingY = 500f;

        base.Start();
    }
}
