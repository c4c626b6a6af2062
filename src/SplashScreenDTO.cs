/*
 * Serializable splash screen entry; Name is the file name taken from the end of URL.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class SplashScreenDTO {
    public bool UseForTutorial;

    public string URL;

    public int Index;

    public string Name {
        get {
            return new FileInfo(URL).Name;
        }
    }
}
