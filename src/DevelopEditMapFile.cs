/*
 * Thin JSON read and write wrappers over DevelopFileSave for raid map files. The save directory
 * resolves to the folder two levels above Application.dataPath.
 */
using TALDAREN;
using UnityEngine;
using System.IO;

public class DevelopEditMapFile {

    public const string RaidMapExportFileName = "raidmap_export.json";
    public const string RaidMapSaveFileName = "raidmap_saved.json";

    public static string RaidMapSaveDirPath { get { return Path.GetFullPath(Path.Combine(Application.dataPath, "../..")); } }

    public static T Import<T>(string fileName) where T : class {
        return DevelopFileSave.JsonRead<T>(fileName);
    }

    public static bool Export<T>(string fileName, T exportData) where T : class {
        return DevelopFileSave.JsonWrite(fileName, exportData);
    }
}
