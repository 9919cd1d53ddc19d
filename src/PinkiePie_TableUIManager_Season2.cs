/*
 * Table screen that turns off centerpiece scaling before base.Start runs.
 */
using UnityEngine;

public class PinkiePie_TableUIManager_Season2 : TableUIManager
{
    protected override void Start()
    {
        centerpieceScales = false;

        base.Start();
    }
}
