/*
 * Serializable pair of a Facebook user id and its access token.
 */
using System;

[Serializable]
public class FacebookDataDTO {
    public string facebookId;
    public string facebookAccessToken;
}
