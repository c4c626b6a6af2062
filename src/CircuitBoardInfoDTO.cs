/*
 * Serializable circuit board record: keys, display text, asset and animation names, completion
 * score, line points, and a location list that starts empty.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CircuitBoardInfoDTO {
    public string DataKey;
    public string ID = null;

    public string Name;
    public string Description;
    public string AssetIdentifier;

    public string SpecialDanceAnimation;
    public string SpecialDanceFailedAnimation;

    public int CompletionScore;

    public int[] LinePoints;

    public List<string> Locations = new List<string>();
}
