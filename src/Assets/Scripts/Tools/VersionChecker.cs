/*
 * Downloads a text file at startup, takes its first line as the latest version and the remaining
 * lines as a changelog, reads the installed version from the "version" resource, and compares
 * them. Start opens the request and the Check coroutine polls it once per frame until it finishes.
 * ParseText then fills the changelog, loads the local version and calls Compare. Compare turns on
 * every notification object and shows the changelog only when the local version is lower.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VersionChecker : MonoBehaviour
{

    public GameObject[] notifications;
    public UILabel versionLabel;
    public UILabel changelogLabel;

    string info;

    public WWW myWWW;

    TextAsset text;

    [HideInInspector]
    public string currentVersion;
    [HideInInspector]
    public string latestVersion;
    [HideInInspector]
    [TextArea]
    public string changelog;

    string URL = "http://textuploader.com/d4l4s/raw";

    void Start()
    {
        myWWW = new WWW(URL);
        StartCoroutine(Check());
    }

    IEnumerator Check()
    {
        while (!myWWW.isDone)
        {
            yield return null;
        }

        info = myWWW.text;
        myWWW.Dispose();
        // Any exception from parsing, loading the resource or comparing ends here and shows the
        // server message instead.
        try
        {
            ParseText();
        }
        catch
        {
            changelogLabel.text = "can't access server";
        }

    }

    void ParseText()
    {
        string[] lines = info.Split('\n');
        latestVersion = lines[0];
        changelog = "Version " + latestVersion + "\n";
        for(int i = 1; i < lines.Length; i++)
        {
            changelog += lines[i];
            if(i != lines.Length-1)
                changelog += "\n";
        }

        var versionText = Resources.Load("version") as TextAsset;
        currentVersion = versionText.text;
        versionLabel.text = "Version " + currentVersion;
        Compare();
    }

    void Compare()
    {
        int current = GetVersionValue(currentVersion);
        int latest = GetVersionValue(latestVersion);

        if(current < latest)
        {
            foreach(var n in notifications)
            {
                n.SetActive(true);
            }

            changelogLabel.text = changelog;
        }
        else
        {
            changelogLabel.text = "your game is updated";
        }

    }

    int GetVersionValue(string version)
    {
        string[] exploded = version.Split('.');
        int part1 = int.Parse(exploded[0]);
        int part2 = int.Parse(exploded[1]);

        // Only the first two dot-separated parts count, e.g. "1.5" gives 105 and "2.10" gives 210,
        // so a minor part is assumed to stay below 100.
        return (part1 * 100) + part2;
    }

}
