using System;

/// <summary>
/// The temporary login token: fetched from the server, authorized by Ixdalor (verifier) and posted
/// back whole to log in.
/// </summary>
[Serializable]
public class OAuthTokenDTO {
    public string token;
    public string verifier;
    public string facebookData;
}
