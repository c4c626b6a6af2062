/*
 * Runs the store hub that leads to the item store, the junkyard and the gacha screens. When it
 * transitions in, it hides the robot switch buttons, posts title and room notifications and fills
 * three advert textures from bundled Resources. It then asks ImageCache for remote versions, which
 * replace the bundled ones when their completion notifications arrive. When it transitions out, it
 * clears the textures. Only textures recorded in loadedResources are released with
 * Resources.UnloadAsset; remote ones are just detached. The back button returns to
 * backViewController and shows the switch buttons again.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using FENRIREX;

public class StoreMenuViewController : ViewController
{
    #region Private Declarations
    /// <summary>
    /// Names of child textures whose current texture came from Resources.Load and so may be
    /// released with Resources.UnloadAsset.
    /// </summary>
    private List<string> loadedResources = new List<string>();
    #endregion

    #region Public Declarations
    public ViewController backViewController;
    public GachaViewController gachaViewController;
    public StoreViewController storeViewController;
    public JunkyardViewController junkyardViewController;
    public SwitchRobotViewController switchRobotViewController;
    #endregion


    #region Methods

    void Start()
    {
        NotificationCenter.AddObserver("NotificationImageCacheRequestFinished", OnImageCacheRequestFinished);
        // The back button is stored as this view's cancel element.
        cancelElement = this.FindChildWithName<InteractableElement>("btn_back");
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        NotificationCenter.RemoveObserver(this);
    }

    private void OnImageCacheRequestFinished(Notification notification)
    {
        // Notifications from any image request arrive here, so incomplete or failed ones are
        // ignored.
        if (notification.Data == null)
        {
            return;
        }

        if (notification.Data.ContainsKey("success") == false)
        {
            return;
        }

        var success = (bool)notification.Data["success"];

        if (success == false)
        {
            return;
        }

        var imageName = notification.Data["imageName"] as string;
        var texture = notification.Data["image"] as Texture2D;

        var targetChildString = string.Empty;
        // Only the three advert names map to a child. Any other name leaves the target empty, and
        // the texture is applied only if a child with that name is found.
        switch (imageName)
        {
            case "gacha_advert.png":
                targetChildString = "tex_robots_advert_image";
                break;
            case "items_advert.png":
                targetChildString = "tex_items_advert_image";
                break;
            case "junkyard_advert.png":
                targetChildString = "tex_junkyard_advert_image";
                break;
            default:
                break;
        }

        var texControl = this.FindChildWithName<UITexture>(targetChildString);
        if (texControl != null)
        {
            // Releases the bundled placeholder first and drops it from loadedResources. The remote
            // texture set next is then not unloaded through Resources later.
            UnloadTexture(targetChildString);
            texControl.mainTexture = texture; 
        }
    }

    protected override void WillTransitionIn()
    {
        base.WillTransitionIn();

        // Hidden while the store is open. btn_back_OnClick shows them again.
        switchRobotViewController.HideSwitchButtons();

        var menuTitleArguments = new Hashtable();
        menuTitleArguments.Add("title", "STORE");
        NotificationCenter.PostNotification("NotificationSetMenuTitle", this, menuTitleArguments);
        MainMenuViewController.currentActivePanel = this;

        var menuArgs = new Hashtable();
        menuArgs.Add("room", RoomsController.RoomType.Room_Store);
        NotificationCenter.PostNotification("NotificationRoomSetRoom", this, menuArgs);

        // Bundled images are shown at once, until the remote ones arrive.
        LoadTexture("tex_robots_advert_image", "Misc/store_advert_image_robots");
        LoadTexture("tex_items_advert_image", "Misc/store_advert_image_items");
        LoadTexture("tex_junkyard_advert_image", "Misc/store_advert_image_junkyard");

        // cache: true asks ImageCache to keep these adverts for later visits.
        Singleton<ImageCache>.Instance.RequestImage("gacha_advert.png", Singleton<GameParameters>.Instance.GameInfo.StoreGachaAdvertImageURL, cache: true);
        Singleton<ImageCache>.Instance.RequestImage("items_advert.png", Singleton<GameParameters>.Instance.GameInfo.StoreItemsAdvertImageURL, cache: true);
        Singleton<ImageCache>.Instance.RequestImage("junkyard_advert.png", Singleton<GameParameters>.Instance.GameInfo.StoreJunkyardAdvertImageURL, cache: true);

        var descLabel = this.FindChildWithName<UILabel>("lbl_robots_msg");
        if (descLabel != null)
        {
            descLabel.text = Singleton<GameParameters>.Instance.GameInfo.StoreGachaAdvertText;
        }

        descLabel = this.FindChildWithName<UILabel>("lbl_item_msg");
        if (descLabel != null)
        {
            descLabel.text = Singleton<GameParameters>.Instance.GameInfo.StoreItemsAdvertText;
        }

        descLabel = this.FindChildWithName<UILabel>("lbl_junkyard_msg");
        if (descLabel != null)
        {
            descLabel.text = Singleton<GameParameters>.Instance.GameInfo.StoreJunkyardAdvertText;
        }
    }

    protected override void DidTransitionOut()
    {
        base.DidTransitionOut();

        // Clears all three textures. Only the bundled ones that are still tracked are unloaded.
        UnloadTexture("tex_robots_advert_image");
        UnloadTexture("tex_items_advert_image");
        UnloadTexture("tex_junkyard_advert_image");
    }

    void LoadTexture(string child, string resourcePath)
    {
        var texControl = this.FindChildWithName<UITexture>(child);
        if (texControl == null)
        {
            return;
        }

        texControl.mainTexture = Resources.Load<Texture>(resourcePath);

        // Records the child so that UnloadTexture knows this texture came from Resources.
        loadedResources.Add(child);
    }

    void UnloadTexture(string child)
    {
        var texControl = this.FindChildWithName<UITexture>(child);
        if (texControl != null)
        {
            var texture = texControl.mainTexture;
            texControl.mainTexture = null;

            // A remote texture is only detached here; it is not unloaded through Resources.
            if (texture != null && loadedResources.Contains(child) == true)
            {
                Resources.UnloadAsset(texture);
                loadedResources.Remove(child);
            }
        }
    }

    public void btn_back_OnClick()
    {
        AudioController.Play("Btn_Back");
        // Returning to the previous view undoes the hiding done in WillTransitionIn.
        TransitionToViewController(this.backViewController, true);
        switchRobotViewController.ShowSwitchButtons();
    }

    public void btn_items_OnClick()
    {
        AudioController.Play("Btn_Forward");
        // Each sub-screen gets this view as its back target before the transition, so its back
        // button returns here.
        storeViewController.backViewController = this;
        TransitionToViewController(storeViewController, true);
    }

    public void btn_junkyard_OnClick()
    {
        AudioController.Play("Btn_Forward");
        junkyardViewController.backViewController = this;
        TransitionToViewController(junkyardViewController, true);
    }

    public void btn_robots_OnClick()
    {
        AudioController.Play("Btn_Forward");
        gachaViewController.backViewController = this;
        TransitionToViewController(gachaViewController, true);
    }

    #endregion

}
