/*
 * Reports, through Unity's Application.isEditor, whether the game runs inside the Unity editor.
 */
using UnityEngine;

public static class Platform
{
    public static bool IsUnityEditor
    {
        get { return Application.isEditor; }
    }
}
