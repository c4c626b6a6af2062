/*
 * Switches room models and music when NotificationRoomSetRoom arrives. Awake subscribes and hides
 * the six room objects found under this transform. Each notification looks up the matching
 * RoomData. It swaps the model only if the room type changed, and the music only if the track
 * changed or force_audio is set. A model swap runs as a coroutine: it closes the door animation,
 * waits half a second, shows the new room, and reopens the doors unless that room keeps them shut.
 * Music plays only when enabled in PlayerPrefs and when an AudioController item bears the enum's
 * name.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class RoomsController : MonoBehaviour
{
    #region Inner Class

    /// <summary>
    /// Inspector entry that links a room type to its model object, its music item, and whether the
    /// doors stay shut after arriving.
    /// </summary>
    [System.Serializable]
    public class RoomData
    {
        public RoomType roomType = RoomType.Room_Profile;
        public RoomModel roomModel = RoomModel.Room_Profile;
        public RoomMusic roomMusic = RoomMusic.Room_Profile;
        public bool keepDoorsClosed;
    }

    #endregion

    #region Constants

    public const string NotificationRoomSetRoom = "NotificationRoomSetRoom";

    #endregion

    #region Inspector Exposed Members
    
    public List<RoomData> rooms = new List<RoomData>();
    
    #endregion

    #region Instance Variables

    public enum RoomType
    {
        Room_Battle,
        Room_Entrance,
        Room_Garage,
        Room_Profile,
        Room_Store,
        Room_Warehouse,
        Room_Main,
    }
    
    /// <summary>
    /// Each name must match a child object's name, because SetModelRoutine finds the room through
    /// ToString of this value.
    /// </summary>
    public enum RoomModel
    {
        Room_Battle,
        Room_Entrance,
        Room_Garage,
        Room_Profile,
        Room_Store,
        Room_Warehouse,
    }
    
    /// <summary>
    /// Names are matched against AudioController item names; None plays nothing.
    /// </summary>
    public enum RoomMusic
    {
        Room_Battle,
        Room_Entrance,
        Room_Garage,
        Room_Profile,
        Room_Store,
        None
    }
    
    private GameObject activeRoom;
    
    /// <summary>
    /// Tracks whether the doors were last told to open. It starts true, so the first animated swap
    /// closes them.
    /// </summary>
    private bool isOpen = true;
    
    /// <summary>
    /// Null until the first handled notification, which therefore sets both model and music.
    /// </summary>
    private RoomData currentRoomData;
    
    public Animator doorAnimator;
    
    #endregion

    #region Unity Lifecycle

    void Awake()
    {
        NotificationCenter.AddObserver(NotificationRoomSetRoom, OnSetRoom);
        
        // Throws if a named child is missing, because FindChildWithName then returns null.
        FindChildWithName("Room_Battle").SetActive(false);
        FindChildWithName("Room_Entrance").SetActive(false);
        FindChildWithName("Room_Garage").SetActive(false);
        FindChildWithName("Room_Store").SetActive(false);
        FindChildWithName("Room_Profile").SetActive(false);
        FindChildWithName("Room_Warehouse").SetActive(false);
    }
    
    void OnDestroy()
    {
        NotificationCenter.RemoveObserver(this);
    }
    
    #endregion
    
    #region Support
    
    protected GameObject FindChildWithName(string childName)
    {
        return FindChildWithName(transform, childName);
    }
    
    /// <summary>
    /// Depth-first search. Checks each direct child's name, then searches inside that child before
    /// moving to the next sibling. Returns the first match or null.
    /// </summary>
    private GameObject FindChildWithName(Transform parent, string childName)
    {
        foreach (Transform child in parent)
        {
            if (child.name == childName)
            {
                return child.gameObject;
            }
            
            GameObject childObject = FindChildWithName(child, childName);
            if (childObject != null)
            {
                return childObject;
            }
        }
        
        return null;
    }

    private void OnSetRoom(Notification notification)
    {
        // The room value arrives boxed; the cast to int unboxes it before converting to RoomType.
        RoomType roomType = (RoomType)(int)notification.Data["room"];
        // The first entry with that type wins. A room type with no entry leaves model, music and
        // currentRoomData unchanged.
        RoomData roomData = rooms.Find(x => x.roomType == roomType);
        
        bool forceAudio = false;
        if (notification.Data.ContainsKey("force_audio"))
        {
            forceAudio = (bool)notification.Data["force_audio"];
        }

        if (roomData != null)
        {
            if (currentRoomData == null || currentRoomData.roomType != roomData.roomType)
            {
                SetModel(roomData);
            }
            
            // Music is compared separately, so moving between two room types that share a track
            // does not restart it.
            if (currentRoomData == null || currentRoomData.roomMusic != roomData.roomMusic || forceAudio)
            {
                SetMusic(roomData.roomMusic);
            }
            
            currentRoomData = roomData;
        }
    }
        
    #endregion
    
    #region Room Model & Music
    
    private void SetModel(RoomData roomData, bool animated = true)
    {
        // Stops a swap still waiting on the door, so only the newest room is shown.
        StopAllCoroutines();
        StartCoroutine(SetModelRoutine(roomData, animated));
    }

    private IEnumerator SetModelRoutine(RoomData roomData, bool animated)
    {
        // When the doors are already closed, the room changes at once, with no wait.
        if (animated && isOpen)
        {
            // doorState 2 pairs with isOpen false here, and doorState 1 pairs with isOpen true
            // below.
            doorAnimator.SetInteger("doorState", 2);
            isOpen = false;
            yield return new WaitForSeconds(0.5f);
        } 

        // Change Room
        string roomName = roomData.roomModel.ToString();

        if (activeRoom != null)
        {
            activeRoom.SetActive(false);
        }

        activeRoom = FindChildWithName(roomName);

        if (activeRoom != null)
        {
            activeRoom.SetActive(true);
        }

        if (roomData.keepDoorsClosed)
        {
            // leave doors closed
        }
        else if (!isOpen)
        {
            doorAnimator.SetInteger("doorState", 1);
            isOpen = true;
        }
    }

    private void SetMusic(RoomMusic music)
    {
        // A missing setting counts as 1, meaning enabled. Any other stored value skips music.
        int musicEnabled = PlayerPrefs.GetInt("settings_music_enabled", 1);
        if (musicEnabled != 1)
        {
            return;
        }

        if (music == RoomMusic.None)
        {
            return;
        }
        
        string audioItem = music.ToString();
        
        // An enum name with no matching audio item plays nothing.
        if (HasAudioItem(audioItem))
        {
            AudioController.PlayMusic(audioItem);
        }
    }
    
    /// <summary>
    /// Scans every category's items in turn and returns true at the first exact name match.
    /// </summary>
    private bool HasAudioItem(string audioItemId)
    {
        var categories = SingletonMonoBehaviour<AudioController>.Instance.AudioCategories;
        foreach (var category in categories)
        {
            foreach (var item in category.AudioItems)
            {
                if (item.Name == audioItemId)
                {
                    return true;
                }
            }
        }
        
        return false;
    }
    
    #endregion
}
