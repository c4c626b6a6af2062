/*
 * Fills one robot collection row. SetRobot writes the normal robot's name in upper case and then
 * requests ten part icons: five for the normal robot's mk1 slots and five for the evolved robot's
 * mk2 slots. Each icon loads asynchronously and is tinted to show whether that part is owned.
 */
using UnityEngine;
using System;
using System.Collections;

using FENRIREX;

public class RobotCollectionListViewCell : ListViewCell
{
    public RobotCollectionListViewCell()
    {
    }
    
    private string CreateIconName(string assetIdentifier, string partType)
    {
        // E.g. the identifier "r01" and the part "arm_left" give "r01_arm_left_icon".
        return assetIdentifier + "_" + partType + "_icon";
    }
    
    /// <summary>
    /// Skips slots whose texture widget is missing, and ignores loads that return null. A reference
    /// is counted only for an icon that is shown. Owned parts appear untinted and missing ones as
    /// translucent black.
    /// </summary>
    private void SetIcon(AssetReferenceCounterUtil assetReferenceCounter, string destinationTexture, string assetIdentifier, string partType, bool hasItem)
    {
        UITexture textureElement = FindChildWithName<UITexture>(destinationTexture);
        if (textureElement == null)
        {
            return;
        }
        
        string iconName = CreateIconName(assetIdentifier, partType);
        
        Singleton<AssetBundles>.Instance.LoadAsset (iconName, "Icons/", true, delegate(UnityEngine.Object asset){
            if (asset == null)
            {
                return;
            }
            
            assetReferenceCounter.IncreaseReference(iconName, 1);
            textureElement.mainTexture = asset as Texture;
            textureElement.color = hasItem ? Color.white : new Color(0f, 0f, 0f, 0.2784314f);
        });
    }
    
    private void TextureIconLoaded(UnityEngine.Object asset, ArrayList passingData)
    {
        // Expects exactly two entries, the texture and then the ownership flag; any other shape is
        // ignored.
        if (asset == null || passingData == null || passingData.Count != 2)
        {
            return;
        }
        
        UITexture texture = passingData[0] as UITexture;
        bool hasItem = (bool)passingData[1];
        
        texture.mainTexture = asset as Texture;
        texture.color = hasItem ? Color.white : new Color(0f, 0f, 0f, 0.2784314f);
    }

    public void SetRobot(AssetReferenceCounterUtil assetReferenceCounter, RobotCollectionData normalRobot, RobotCollectionData evolvedRobot)
    {
        // Both robot records are dereferenced, so neither may be null.
        UILabel nameLabel = FindChildWithName<UILabel>("lbl_robot_name_label");
        if (nameLabel != null)
        {
            nameLabel.text = normalRobot.robotName.ToUpper();
        }
        
        SetIcon (assetReferenceCounter, "tex_mk1_head", normalRobot.assetIdentifier, "head", normalRobot.hasHead);
        SetIcon (assetReferenceCounter, "tex_mk1_torso", normalRobot.assetIdentifier, "torso", normalRobot.hasTorso);
        SetIcon (assetReferenceCounter, "tex_mk1_left_arm", normalRobot.assetIdentifier, "arm_left", normalRobot.hasLeftArm);
        SetIcon (assetReferenceCounter, "tex_mk1_right_arm", normalRobot.assetIdentifier, "arm_right", normalRobot.hasRightArm);
        SetIcon (assetReferenceCounter, "tex_mk1_legs", normalRobot.assetIdentifier, "legs", normalRobot.hasLegs);
        
        SetIcon (assetReferenceCounter, "tex_mk2_head", evolvedRobot.assetIdentifier, "head", evolvedRobot.hasHead);
        SetIcon (assetReferenceCounter, "tex_mk2_torso", evolvedRobot.assetIdentifier, "torso", evolvedRobot.hasTorso);
        SetIcon (assetReferenceCounter, "tex_mk2_left_arm", evolvedRobot.assetIdentifier, "arm_left", evolvedRobot.hasLeftArm);
        SetIcon (assetReferenceCounter, "tex_mk2_right_arm", evolvedRobot.assetIdentifier, "arm_right", evolvedRobot.hasRightArm);
        SetIcon (assetReferenceCounter, "tex_mk2_legs", evolvedRobot.assetIdentifier, "legs", evolvedRobot.hasLegs);
    }
}
