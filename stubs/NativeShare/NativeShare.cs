// Stand-in for the NativeShare plug-in (legacy static API): instead of opening the system share
// sheet it logs what would be shared, and fails loudly when the file to share is missing.
using System.IO;
using UnityEngine;

public static class NativeShare
{
    public static void Share(string body, string filePath, string url, string subject, string mimeType, bool chooser, string chooserText)
    {
        if (!File.Exists(filePath))
            throw new FileNotFoundException("NativeShare: no file to share at " + filePath, filePath);

        Debug.Log(string.Format("NativeShare: share {0} ({1}, {2} bytes) subject \"{3}\" body \"{4}\" url \"{5}\"{6}",
            filePath, mimeType, new FileInfo(filePath).Length, subject, body, url, chooser ? " in chooser \"" + chooserText + "\"" : ""));
    }
}
