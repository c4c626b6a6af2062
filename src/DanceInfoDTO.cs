/*
 * Serializable configuration for one dance: display text, colors stored as comma-separated RGB
 * strings, per-difficulty score and reward arrays, costs and a preview window. AlbumColor and
 * AlbumColorSelected turn the color strings into Unity Colors through ParseColor. AssetBundle
 * derives a bundle name from the asset identifier. Clone builds a copy whose difficulty threshold
 * arrays are independent of the original.
 */
using System;
using UnityEngine;

[Serializable]
public class DanceInfoDTO {
    public int ID;

    public string Name;

    public string Description;

    public string Genre;

    public string Color;

    public string SelectedColor;

    public string AssetIdentifier;

    public string AffinityType;

    public string SupportedScenes;

    public int ExperienceRequirement;

    public bool IsVisibleInMenu;

    public bool IsAllowedInBattle;

    /// <summary>
    /// A new instance starts with a preview window from 0.2 to 0.4, with PreviewEnd set further
    /// down. Loaded data may replace both values.
    /// </summary>
    public float PreviewStart = 0.2f;


    public int[] RhythmPassScoreEasy;

    public int[] RhythmPassScoreMedium;

    public int[] RhythmPassScoreHard;

    public int[] StarThresholdEasy;

    public int[] StarThresholdMedium;

    public int[] StarThresholdHard;

    public int WearAndTear;

    public int[] RobotPartXP;

    public int[] UserXP;

    public int[] SoftCurrencyGift;

    public string[] PartPrizes;

    public int BatteryCost;

    public int[] ComboThresholds;
    public int[] ComboScores;

    public int StartsTutorial;
    public int ContinuesDance;

    public string ClipAssetIdentifier;

    public float PreviewEnd = 0.4f;

    /// <summary>
    /// The color string is parsed again on every read; no result is cached.
    /// </summary>
    public Color AlbumColor {
        get { return ParseColor( Color ); }
    }

    public Color AlbumColorSelected {
        get { return ParseColor( SelectedColor ); }
    }

    /// <summary>
    /// Expects exactly three comma-separated 0-255 components. For example "255,128,0" gives (1,
    /// 0.502, 0), while "255,128" or "1,2,3,4" give white. A null string throws on Split.
    /// </summary>
    private Color ParseColor( string colorString ) {
        var colors = colorString.Split(','); //RGB value string is seperated by a comma
        if ( colors.Length != 3 ) {
            return UnityEngine.Color.white;
        }
        var floatColors = new float[3];

        for ( var i = 0; i < 3; i++ ) {
            if ( float.TryParse( colors[ i ],
                                 out floatColors[ i ]
                               )
               ) {
                // Values outside 0-255 are not clamped, so a component of "510" becomes 2.
                floatColors[ i ] /= 255f; //convert from 0-255 to 0-1
            }
            else {
                // A component that fails to parse becomes full intensity, so "255,x,0" gives (1,
                // 1, 0).
                floatColors[ i ] = 1f;
            }
        }

        return new Color( floatColors[ 0 ],
                          floatColors[ 1 ],
                          floatColors[ 2 ]
                        );
    }

    public string AssetBundle {
        // An AssetIdentifier of "Salsa" yields "Dance_Salsa", and a null identifier yields
        // "Dance_".
        get { return "Dance_" + AssetIdentifier; }
    }

    /// <summary>
    /// The rhythm and star threshold arrays are copied, so editing them on the clone leaves the
    /// original unchanged; the other arrays are shared references. A null threshold array throws
    /// here.
    /// </summary>
    public DanceInfoDTO Clone() {
        DanceInfoDTO clone = new DanceInfoDTO {

            ID = ID,
            Name = Name,
            Description = Description,
            Genre = Genre,
            Color = Color,
            SelectedColor = SelectedColor,
            AssetIdentifier = AssetIdentifier,
            AffinityType = AffinityType,
            SupportedScenes = SupportedScenes,
            ExperienceRequirement = ExperienceRequirement,
            IsVisibleInMenu = IsVisibleInMenu,
            IsAllowedInBattle = IsAllowedInBattle,
            PreviewStart = PreviewStart,
            PreviewEnd = PreviewEnd,

            RhythmPassScoreEasy = RhythmPassScoreEasy.Clone() as int[],
            RhythmPassScoreMedium = RhythmPassScoreMedium.Clone() as int[],
            RhythmPassScoreHard = RhythmPassScoreHard.Clone() as int[],


            StarThresholdEasy = StarThresholdEasy.Clone() as int[],
            StarThresholdMedium = StarThresholdMedium.Clone() as int[],
            StarThresholdHard = StarThresholdHard.Clone() as int[],

            WearAndTear = WearAndTear,
            RobotPartXP = RobotPartXP,
            UserXP = UserXP,
            SoftCurrencyGift = SoftCurrencyGift,
            PartPrizes = PartPrizes,
            BatteryCost = BatteryCost,
            ComboThresholds = ComboThresholds,
            ComboScores = ComboScores,
            StartsTutorial = StartsTutorial,
            ContinuesDance = ContinuesDance,
            ClipAssetIdentifier = ClipAssetIdentifier
        };

        return clone;
    }
}
