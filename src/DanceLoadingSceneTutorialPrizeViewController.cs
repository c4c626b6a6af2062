/*
 * Shows the tutorial prize once. When the user's ShowedTutorialPrize flag is set, Start
 * instantiates the prefab at TutorialPrizePath as a child and fills its title and message labels
 * from game message MESSE-18. It then clears the flag.
 */
using System;
using UnityEngine;
using FENRIREX;

public class DanceLoadingSceneTutorialPrizeViewController : ViewController
{
    public string TutorialPrizePath;
    private const string messageKey = "MESSE-18";

    private void Start()
    {
        if (Singleton<GameParameters>.Instance.User.ShowedTutorialPrize)
        {
            UnityEngine.Object prefab = Resources.Load(TutorialPrizePath);
            GameObject go = GameObject.Instantiate(prefab) as GameObject;
            // Copying the prefab name drops the "(Clone)" suffix that Instantiate adds.
            go.name = prefab.name;
            go.transform.parent = transform;
            go.transform.localScale = Vector3.one;

            SetTutorialPrizeMessage();

            Singleton<GameParameters>.Instance.User.ShowedTutorialPrize = false;
        }
    }

    private void SetTutorialPrizeMessage()
    {
        MessagesInfoDTO message = Singleton<GameParameters>.Instance.GameInfo.Messages.Find(m => m.Key == messageKey);
        // Without a matching message, the labels keep the prefab's text.
        if (message != null)
        {
            UILabel title = this.FindChildWithName<UILabel>("lbl_panel_title");
            UILabel messageLabel = this.FindChildWithName<UILabel>("lbl_panel_message");

            title.text = message.AlertTitle;
            messageLabel.text = message.Messages;
        }
    }
}
