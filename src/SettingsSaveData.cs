/*
 * Saves and restores menu settings as one value per line in a text file under the persistent data
 * path, and loads once when the component starts. Write and Read must list the same eleven fields
 * in the same order, because Read parses the lines by position.
 */
using System;
using System.IO;
using UnityEngine;

public class SettingsSaveData : MonoBehaviour, ISaveData
{
    private const string saveFile = "SettingsSaveData.txt";
    private static string savePath => Path.Combine(Application.persistentDataPath, saveFile);
    public SettingsMenu settingsMenu;

    void Start()
    {
        Load();
    }

    public void Load()
    {
        if (File.Exists(savePath))
        {
            StreamReader reader = null;
            try
            {
                reader = new StreamReader(savePath);
                Read(reader);
                Debug.Log("Save data loaded successfully");
            }
            catch (Exception e)
            {
                Debug.LogError("Error loading save data");
                Debug.LogException(e);
            }
            finally
            {
                reader?.Close();
            }
        }
    }

    public void Save()
    {
        StreamWriter writer = null;

        try
        {
            // Each save overwrites the file, and closing the writer in finally flushes whatever
            // Write produced even if it threw partway.
            writer = new StreamWriter(savePath);
            Write(writer);
            Debug.Log("Settings saved successfully");
        }
        catch (Exception e)
        {
            Debug.LogError("Error saving settings data");
            Debug.LogException(e);
        }
        finally
        {
            writer?.Close();
        }
    }

    public void Read(StreamReader reader)
    {
        try
        {
            // The saved dropdown index is stored on the menu and applied through
            // ResolutionDropdown instead of setting the dropdown value directly.
            settingsMenu.resIndex = int.Parse(reader.ReadLine());
            settingsMenu.ResolutionDropdown(settingsMenu.resIndex);
            settingsMenu.fullscreen.isOn = bool.Parse(reader.ReadLine());
            settingsMenu.vsync.isOn = bool.Parse(reader.ReadLine());
            settingsMenu.quality.value = int.Parse(reader.ReadLine());
            settingsMenu.musicVolume.value = float.Parse(reader.ReadLine());
            // The SFX volume is applied through LoadSFXVolume and then mirrored into the slider.
            float sfx = float.Parse(reader.ReadLine());
            settingsMenu.LoadSFXVolume(sfx);
            settingsMenu.sfxVolume.value = sfx;
            settingsMenu.controllerSensitivity.value = float.Parse(reader.ReadLine());
            settingsMenu.cameraSensitivity.value = float.Parse(reader.ReadLine());
            settingsMenu.fov.value = float.Parse(reader.ReadLine());
            settingsMenu.motionBlur.isOn = bool.Parse(reader.ReadLine());
            settingsMenu.camReset.isOn = bool.Parse(reader.ReadLine());
        }
        catch (Exception e)
        {
            // A malformed or missing line stops parsing there. Earlier settings stay applied,
            // later ones keep their current values, and Load still logs success because nothing is
            // rethrown.
            Debug.LogException(e);
        }
    }

    public void Write(StreamWriter writer)
    {
        // Booleans are written as True or False, which bool.Parse in Read accepts.
        writer.WriteLine(settingsMenu.resolution.value);
        writer.WriteLine(settingsMenu.fullscreen.isOn);
        writer.WriteLine(settingsMenu.vsync.isOn);
        writer.WriteLine(settingsMenu.quality.value);
        writer.WriteLine(settingsMenu.musicVolume.value);
        writer.WriteLine(settingsMenu.sfxVolume.value);
        writer.WriteLine(settingsMenu.controllerSensitivity.value);
        writer.WriteLine(settingsMenu.cameraSensitivity.value);
        writer.WriteLine(settingsMenu.fov.value);
        writer.WriteLine(settingsMenu.motionBlur.isOn);
        writer.WriteLine(settingsMenu.camReset.isOn);
    }

    public void Delete()
    {
        // File.Delete does not throw when the file is absent.
        File.Delete(savePath);
        Debug.Log("Deleted Save Data");
    }
}
