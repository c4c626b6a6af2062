/*
 * Serializable freestyle animation level with good and bad scores, a name, and an RGB color string
 * that GetColor converts into a Unity Color.
 */
using System;
using UnityEngine;

[Serializable]
public class FreestyleAnimationLevelsDTO {
    public string ID;

    public int GoodScore;

    public int BadScore;

    public string LevelName;

    public string LevelColor;

    public Color GetColor(float alpha = 1.0f) {
        // A null or empty string gives white at full alpha, ignoring the alpha argument.
        if ( string.IsNullOrEmpty(LevelColor) ) {
            return Color.white;
        }

        // Needs at least three comma-separated integers, and spaces are trimmed. For example "255,
        // 128, 0" gives (1, 0.502, 0, alpha); fewer parts or non-integers throw.
        var colors = LevelColor.Split(',');

        var red = int.Parse(colors[ 0 ].Trim());
        var green = int.Parse(colors[ 1 ].Trim());
        var blue = int.Parse(colors[ 2 ].Trim());

        var newColor = new Color(red / 255f,
                                 green / 255f,
                                 blue / 255f,
                                 alpha
                               );

        return newColor;
    }
}
