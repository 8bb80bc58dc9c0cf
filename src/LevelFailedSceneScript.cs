/*
 * Draws an immediate-mode failure screen on every OnGUI call: a box with a restart button, scaled
 * threefold around the screen centre; clicking the button loads the scene named "Level".
 */
using UnityEngine;

public class LevelFailedSceneScript : MonoBehaviour {
    void OnGUI()
    {
        Vector2 scale = new Vector2(3f, 3f);
        Vector2 pivot = new Vector2(Screen.width / 2, Screen.height / 2);
        GUIUtility.ScaleAroundPivot(scale, pivot);

        GUI.BeginGroup(new Rect(Screen.width / 2 - 50, Screen.height / 2 - 50, 200, 200));
        GUI.Box(new Rect(0, 0, 150, 150), "Level failed");
        if (GUI.Button(new Rect(25, 40, 100, 30), "Restart level"))
        {
            Application.LoadLevel("Level");
        }
        GUI.EndGroup();
    }
}
