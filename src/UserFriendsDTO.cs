/*
 * Serializable wrapper holding a list of FriendDTO entries.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class UserFriendsDTO {

    public List<FriendDTO> friends;

}
