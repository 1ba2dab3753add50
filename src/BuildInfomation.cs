/*
 * Holds static version strings and a build code; bundleVersion appends a fixed ".0" to
 * applicationVersion, giving "6.3.0".
 */
using UnityEngine;

public static class BuildInfomation
{
    public static string applicationVersion = "6.3";
    public static string assetBundleVersion = "6.1";
    public static int buildVersionCode = 34;

    public static string bundleVersion { get { return string.Format("{0}.{1}", applicationVersion, 0); } }
    public static int bundleVersionCode { get { return buildVersionCode; } }
}
