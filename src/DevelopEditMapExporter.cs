/*
 * Writes the saved raid maps out as JSON, either all in one file or one file per map ID. Nothing
 * is written unless every map's metadata is marked verified.
 */
using TALDAREN;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DevelopEditMapExporter {

    static public void Export() {
        bool ret = Verify();
        if (!ret) return;

        var exportData = CreateExportData();
        DevelopEditMapFile.Export<DevelopEditMapExportData>("raidmap_export.json", exportData);
    }

    static public void SeparateExport() {
        bool ret = Verify();
        if (!ret) return;

        foreach (var pair in Singleton<DevelopEditMapList>.instance.saveData.maps) {
            var exportData = pair.Value;
            // Map IDs are zero-padded to four digits, so ID 7 produces
            // "raidmap_export.json_sep_0007.json".
            DevelopEditMapFile.Export<DevelopRaitMapInfo>("raidmap_export.json_sep_" + string.Format("{0:D4}", pair.Key) + ".json", exportData);
        }
    }

    static public bool Verify() {
        var all = new List<DevelopRaidMapMetaData>(Singleton<DevelopEditMapList>.instance.saveData.meta_data_list.Values);
        var verified = all.FindAll(meta => meta.verify);
        // An empty metadata list passes, since zero verified equals zero total.
        if (verified.Count != all.Count) return false;

        return true;
    }

    static public DevelopEditMapExportData CreateExportData() {
        var exportData = new DevelopEditMapExportData();
        var maps = Singleton<DevelopEditMapList>.instance.saveData.maps;
        exportData.maps= new List<DevelopRaitMapInfo>(maps.Values);
        return exportData;
    }
}
