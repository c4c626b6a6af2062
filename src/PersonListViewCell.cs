using UnityEngine;
using FENRIREX;

/// <summary>
/// One friend in the invite list. Its challenge and invite buttons carry the row index in
/// elementTag, which the popup's handlers read back; a friend who has the app can be challenged,
/// any other can be invited.
/// </summary>
public class PersonListViewCell : ListViewCell
{
    private UITexture textureIcon;

    public void SetData(int index, FriendDTO friend, bool showChallengeButton)
    {
        UILabel labelName = FindChildWithName<UILabel>("lbl_cell_person_name");
        if (labelName != null)
        {
            labelName.text = friend.name;
        }

        UILabel labelLevel = FindChildWithName<UILabel>("lbl_cell_person_level");
        if (labelLevel != null)
        {
            labelLevel.text = friend.hasApp ? friend.userLevel.ToString() : string.Empty;
        }

        InteractableElement challengeButton = FindChildWithName<InteractableElement>("btn_cell_challenge");
        if (challengeButton != null)
        {
            challengeButton.elementTag = index;
            challengeButton.gameObject.SetActive(showChallengeButton && friend.hasApp);
        }

        InteractableElement inviteButton = FindChildWithName<InteractableElement>("btn_cell_invite");
        if (inviteButton != null)
        {
            inviteButton.elementTag = index;
            inviteButton.gameObject.SetActive(!friend.hasApp);
        }

        // A reused cell must not keep the previous friend's picture until the new one arrives.
        Icon = null;
    }

    public Texture Icon
    {
        set
        {
            if (textureIcon == null)
            {
                textureIcon = FindChildWithName<UITexture>("tex_cell_thumbnail");
            }
            if (textureIcon != null)
            {
                textureIcon.mainTexture = value;
            }
        }
    }
}
