/*
 * Sets horizontal food spacing to 525 before the base table setup runs.
 */
using UnityEngine;

public class TwilightSparkle_TableUIManager_Season2 : TableUIManager
{

    protected override void Start()
    {
        foodSpacingX = 525.0f;

        base.Start();
    }
}
