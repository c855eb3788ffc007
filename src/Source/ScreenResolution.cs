/*
 * Stores screen width, height, fullscreen flag and quality level in PlayerPrefs as a single
 * string, "width,height,fullscreen", then a newline, then the level. loadAndApply reads it back,
 * and a resolution is applied only if Screen.resolutions lists it.
 */
using UnityEngine;
using System;

public class ScreenResolution {

    public static void loadAndApply()
    {
        string data = PlayerPrefs.GetString("VideoSettings");
        string[] dataSplit = data.Split('\n');

        if (dataSplit.Length == 0)
            return;

        string[] videoData = dataSplit[0].Split(',');

        // An empty or missing setting yields a single empty field and returns here;
        // "1920,1080,True" yields three fields.
        if (videoData.Length < 3)
            return;

        int width = 0;
        if (!int.TryParse(videoData[0], out width))
            return;

        int height = 0;
        if (!int.TryParse(videoData[1], out height))
            return;

        bool fullscreen = false;
        // bool.TryParse accepts the "True"/"False" text that the saved bool's ToString produces.
        if (!bool.TryParse(videoData[2], out fullscreen))
            return;


        // An unlisted size is skipped, but the quality level below is still applied.
        if (checkCompatibleResolution(width, height))
            Screen.SetResolution(width, height, fullscreen);

        if (dataSplit.Length >= 2)
            QualitySettings.SetQualityLevel(int.Parse(dataSplit[1]));

    }

    public static void apply(Resolution resolution, bool fullscreen)
    {
        if (checkCompatibleResolution(resolution.width, resolution.height))
            Screen.SetResolution(resolution.width, resolution.height, fullscreen);
    }

    public static bool checkCompatibleResolution(int width, int height)
    {
        Resolution[] resolutions = Screen.resolutions;
        for (int i = 0; i < resolutions.Length; i++)
        {
            if (resolutions[i].width == width && resolutions[i].height == height)
                return true;
        }

        return false;
    }

    public static void saveResolutionAndQuality()
    {
        PlayerPrefs.SetString("VideoSettings", Screen.width + "," + Screen.height + "," + Screen.fullScreen + "\n" + QualitySettings.GetQualityLevel().ToString());
    }
}
