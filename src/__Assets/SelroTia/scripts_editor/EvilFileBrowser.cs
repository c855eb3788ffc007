/*
 * Lists, as buttons, the folders under currentPath and, outside selectFolder mode, the files that
 * match the extension. Clicking a folder or .. moves currentPath. A choice ends in choose, which
 * hides the window and hands the callback a path with forward slashes. Select resets the state for
 * a new request and shows the window, and OnGUI draws it only while visible. Open keeps one shared
 * browser and makes, once, a Host object whose OnGUI draws it.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// The editors' file browser (IMGUI): walks the folders under a start path and hands the chosen
/// file (openFile), the typed new file name (newFile, with the extension added) or the folder
/// (selectFolder) to its callback. Open() shows one on its own; an editor may own one and draw it
/// from its OnGUI.
/// </summary>
public class EvilFileBrowser
{
    public bool visible;

    private string currentPath;
    private EvilFileBrowserMode mode;
    private EvilFileBrowserDelegate callback;
    private string extension;
    private string title;
    private string fileName = string.Empty;
    private Vector2 scroll;
    private Rect windowRect = new Rect(50, 50, 500, 400);

    private static EvilFileBrowser shared;

    private class Host : MonoBehaviour
    {
        void OnGUI()
        {
            if (shared != null)
                shared.OnGUI();
        }
    }

    /// <summary>
    /// The shared browser and its Host are made together on the first call and reused afterwards,
    /// so a second Open takes the window over from the first.
    /// </summary>
    public static void Open(string path, EvilFileBrowserMode mode, EvilFileBrowserDelegate callback, string extension = "", string title = "")
    {
        if (shared == null)
        {
            shared = new EvilFileBrowser();
            new GameObject("EvilFileBrowser").AddComponent<Host>();
        }
        shared.Select(path, mode, callback, extension, title);
    }

    public void Select(string path, EvilFileBrowserMode _mode, EvilFileBrowserDelegate _callback, string _extension = "", string _title = "")
    {
        // Without a trailing slash, Directory.GetParent gives the real parent rather than the
        // folder itself, and the Save path joins with a single '/'.
        currentPath = path.TrimEnd('/');
        mode = _mode;
        callback = _callback;
        extension = _extension ?? string.Empty;
        title = _title.IsNullOrEmpty() ? mode.ToString() : _title;
        fileName = string.Empty;
        visible = true;
    }

    public void OnGUI()
    {
        if (!visible)
            return;
        windowRect = GUI.Window(7331, windowRect, drawWindow, title);
    }

    private void drawWindow(int id)
    {
        GUILayout.Label(currentPath);
        scroll = GUILayout.BeginScrollView(scroll);
        DirectoryInfo parent = Directory.GetParent(currentPath);
        if (parent != null && GUILayout.Button(".."))
            currentPath = parent.FullName;
        if (Directory.Exists(currentPath))
        {
            foreach (string dir in Directory.GetDirectories(currentPath))
            {
                if (GUILayout.Button("[" + Path.GetFileName(dir) + "]"))
                    currentPath = dir;
            }
            if (mode != EvilFileBrowserMode.selectFolder)
            {
                // With an empty extension the pattern is "*" and every file is listed.
                foreach (string file in Directory.GetFiles(currentPath, "*" + extension))
                {
                    if (GUILayout.Button(Path.GetFileName(file)))
                    {
                        // In newFile mode a click only copies the file's name into the text field
                        // below, where it can be saved over or edited.
                        if (mode == EvilFileBrowserMode.openFile)
                            choose(file);
                        else
                            fileName = Path.GetFileName(file);
                    }
                }
            }
        }
        GUILayout.EndScrollView();

        GUILayout.BeginHorizontal();
        if (mode == EvilFileBrowserMode.newFile)
        {
            fileName = GUILayout.TextField(fileName);
            if (GUILayout.Button("Save") && fileName != string.Empty)
            {
                string file = currentPath + "/" + fileName;
                // E.g. extension ".txt" with the name "level" gives currentPath + "/level.txt",
                // while the name "level.txt" is left as it is.
                if (extension != string.Empty && !file.EndsWith(extension))
                    file += extension;
                choose(file);
            }
        }
        if (mode == EvilFileBrowserMode.selectFolder && GUILayout.Button("Select"))
            choose(currentPath);
        if (GUILayout.Button("Cancel"))
            visible = false;
        GUILayout.EndHorizontal();
    }

    private void choose(string path)
    {
        // The window is hidden before the callback runs, so a callback that calls Select again
        // keeps it open.
        visible = false;
        if (callback != null)
            callback(path.Replace('\\', '/'));
    }
}
