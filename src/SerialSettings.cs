/*
 * Stores the game settings as XML in settings.xml under Application.persistentDataPath, using
 * XmlSerializer on the SettingsSerializable struct. Save replaces the file. LoadSettings returns
 * the values, or a zeroed struct when there is no file. Load applies the stored values to
 * SettingsController and reports whether a file existed. GetSettings reads the file without an
 * existence check, so it requires the file to exist.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Core.UI;
using UnityEngine;

/// <summary>
/// XmlRoot names the root element Settings. XmlSerializer writes each public field as a child
/// element.
/// </summary>
[Serializable, XmlRoot("Settings")]
public struct SettingsSerializable
{
    public bool  Sound;
    public bool  Fog;
    public bool  ColorCorrection;
    public bool  WaterReflection;
    public int  WaterQuality;
    public int  Sensitivity;
    public float CameraFarPlane;
    public int  GraphicsQuality;

    public SettingsSerializable(bool sound, bool fog, bool colorCorrection, bool waterReflection, int waterQuality, int sensitivity, float cameraFarPlane, int graphicsQuality)
    {
        Sound           = sound;
        Fog             = fog;
        ColorCorrection = colorCorrection;
        WaterReflection = waterReflection;
        WaterQuality    = waterQuality;
        Sensitivity     = sensitivity;
        CameraFarPlane  = cameraFarPlane;
        GraphicsQuality = graphicsQuality;
    }
}

internal static class SaveLoadSetting
{
    private static readonly string filename = "settings.xml";

    private static string fullPath
    {
        // Built with the platform's separator character, unlike the "/" used by SaveController
        // paths.
        get { return Application.persistentDataPath + Path.DirectorySeparatorChar + filename; }
    }

    public static void Save(SettingsSerializable settings)
    {
        var       serializer = new XmlSerializer(typeof(SettingsSerializable));
        // FileMode.Create truncates an existing file, so each save fully replaces the previous
        // settings.
        var       fs         = new FileStream(fullPath, FileMode.Create);
        serializer.Serialize(fs, settings);
        fs.Close();
        Debug.Log("Serialization...");
        Debug.Log("fullPath = " + fullPath);
    }
    public static SettingsSerializable LoadSettings()
    {
        Debug.Log("Deserialization settings...");
        var serializer = new XmlSerializer(typeof(SettingsSerializable));

        // The default struct has every flag false and every number 0, including CameraFarPlane and
        // GraphicsQuality.
        if (!File.Exists(fullPath))  return  new SettingsSerializable();

        var fs = new FileStream(fullPath, FileMode.Open);
        var result = (SettingsSerializable) serializer.Deserialize(fs);
        fs.Close();

        return result;
    }
    public static bool Load()
    {
        Debug.Log("Deserialization settings...");
        var serializer = new XmlSerializer(typeof(SettingsSerializable));

        // Without a file nothing is applied, and callers must handle the false result themselves.
        if (!File.Exists(fullPath)) return false;

        var fs = new FileStream(fullPath, FileMode.Open);
        var obj = (SettingsSerializable) serializer.Deserialize(fs);
        SettingsController.Instance.SetupSettings(obj);
        fs.Close();
        return true;

    }
    public static SettingsSerializable GetSettings()
    {
        var serializer = new XmlSerializer(typeof(SettingsSerializable));
        // Opening a missing file throws FileNotFoundException, so callers should check first or
        // use LoadSettings.
        var         fs = new FileStream(fullPath, FileMode.Open);
        var      obj  = (SettingsSerializable) serializer.Deserialize(fs);
        fs.Close();

        return obj;
    }
}
