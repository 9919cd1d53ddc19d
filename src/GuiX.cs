/*
 * Static delegates wrap a caller's GUILayout drawing in a matching Begin/End horizontal or
 * vertical group, so the group is closed right after the block runs. They are assigned once in the
 * static constructor and belong inside GUILayout drawing code.
 */
using System;
using UnityEngine;

public static class GuiX
{
    public static Action<Action> Horizontal;
    
    public static Action<Action> Vertical;
    
    public static Action<GUIStyle, Action> VerticalStyled;

    static GuiX()
    {
        GuiX.Horizontal = (Action<Action>)(horizontalBlockActions =>
        {
            GUILayout.BeginHorizontal(new GUILayoutOption[0]);
            horizontalBlockActions();
            GUILayout.EndHorizontal();
        });
        GuiX.Vertical = (Action<Action>)(verticalBlockActions =>
        {
            GUILayout.BeginVertical(new GUILayoutOption[0]);
            verticalBlockActions();
            GUILayout.EndVertical();
        });
        GuiX.VerticalStyled = (Action<GUIStyle, Action>)((blockStyle, verticalBlockActions) =>
        {
            // A null style falls back to the unstyled vertical group rather than passing null to
            // the styled overload.
            if (blockStyle == null)
                GUILayout.BeginVertical(new GUILayoutOption[0]);
            else
                GUILayout.BeginVertical(blockStyle, new GUILayoutOption[0]);
            verticalBlockActions();
            GUILayout.EndVertical();
        });
    }
}
