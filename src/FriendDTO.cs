/*
 * Serializable friend entry: ids, name, icon URL, app flag and level.
 */
using System;

[Serializable]
public class FriendDTO {

    public string rdpId;
    public string facebookId;
	public string name;
    public string iconURL;
    public bool   hasApp;
	public int userLevel;
}
