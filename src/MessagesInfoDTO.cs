using System;

/// <summary>
/// Server-provided alert texts, found by Key. Messages is a format string.
/// </summary>
[Serializable]
public class MessagesInfoDTO {
    public string Key;
    public string AlertTitle;
    public string AlertSubTitle;
    public string Messages;
}
