/*
 * Serializable OAuth record holding an id, a token and a token secret.
 */
using System;

[Serializable]
public class UserOAuthToken {
    public string ID;
    public string Token;
    public string TokenSecret;
}
