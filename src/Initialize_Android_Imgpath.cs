/*
 * On Awake, lists the png files in StreamingAssets/Gacha_Pic into a semicolon-terminated string,
 * unless names_string was already set. It then splits that string into names and publishes them as
 * ImageCache._imanames.
 */
using UnityEngine;
using System.Collections.Generic;

public class Initialize_Android_Imgpath : MonoBehaviour {
	public List<string> names;
	public string names_string;
    void Awake()
    {
        if (names_string == string.Empty)
        {
            string[] fileEntries;
            fileEntries = System.IO.Directory.GetFileSystemEntries(Application.streamingAssetsPath + "/Gacha_Pic");

            for (int i = 0; i < fileEntries.Length; i++)
            {
                // Keeps the text after the last slash; a name counts as png only if its last
                // dot-part is exactly png, case included.
                string[] temp = fileEntries[i].Split('/');
                string pngname = temp[temp.Length - 1];
                string[] temp1 = pngname.Split('.');
                if (temp1[temp1.Length - 1] == "png")
                {
                    names_string = names_string + pngname + ";";
                }
            }
        }
        string[] names_ = names_string.Split(';');
        names.Clear();
        // The trailing semicolon leaves an empty last element, which the bound skips: a.png;b.png;
        // splits into 3 parts and adds 2 names.
        for (int j = 0; j < (names_.Length - 1); j++)
        {
            names.Add(names_[j]);
        }
        ImageCache._imanames = names.ToArray();
    }
	
}
