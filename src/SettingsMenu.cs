using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The settings controls. SettingsSaveData reads and writes their values; each change is applied
/// and then saved once at the end of the frame, so a load that sets every control saves once.
/// The menu must sit on an active object for its listeners to be in place when the save loads.
/// </summary>
public class SettingsMenu : MonoBehaviour
{
    public Dropdown resolution;
    public Toggle fullscreen;
    public Toggle vsync;
    public Dropdown quality;
    public Slider musicVolume;
    public Slider sfxVolume;
    public Slider controllerSensitivity;
    public Slider cameraSensitivity;
    public Slider fov;
    public Toggle motionBlur;
    public Toggle camReset;
    public int resIndex;

    public AK.Wwise.RTPC musicVolumeRTPC = new AK.Wwise.RTPC();
    public AK.Wwise.RTPC sfxVolumeRTPC = new AK.Wwise.RTPC();

    private SettingsSaveData saveData;
    private PlayerCamera playerCamera;
    private bool changed;

    void Start()
    {
        saveData = FindObjectOfType<SettingsSaveData>();
        playerCamera = FindObjectOfType<PlayerCamera>();

        // The values already in the controls (scene defaults, or a save loaded before this Start)
        // are applied once without saving.
        ResolutionDropdown(resolution.value);
        Screen.fullScreen = fullscreen.isOn;
        QualitySettings.vSyncCount = vsync.isOn ? 1 : 0;
        QualitySettings.SetQualityLevel(quality.value);
        musicVolumeRTPC.SetGlobalValue(musicVolume.value);
        LoadSFXVolume(sfxVolume.value);
        ApplyFov(fov.value);

        resolution.onValueChanged.AddListener(index => { ResolutionDropdown(index); changed = true; });
        musicVolume.onValueChanged.AddListener(volume => { musicVolumeRTPC.SetGlobalValue(volume); changed = true; });
        sfxVolume.onValueChanged.AddListener(volume => { LoadSFXVolume(volume); changed = true; });
        fov.onValueChanged.AddListener(value => { ApplyFov(value); changed = true; });
        fullscreen.onValueChanged.AddListener(isOn => { Screen.fullScreen = isOn; changed = true; });
        vsync.onValueChanged.AddListener(isOn => { QualitySettings.vSyncCount = isOn ? 1 : 0; changed = true; });
        quality.onValueChanged.AddListener(index => { QualitySettings.SetQualityLevel(index); changed = true; });
        // These have no place to apply to here; their controls hold the values that are saved.
        controllerSensitivity.onValueChanged.AddListener(_ => changed = true);
        cameraSensitivity.onValueChanged.AddListener(_ => changed = true);
        motionBlur.onValueChanged.AddListener(_ => changed = true);
        camReset.onValueChanged.AddListener(_ => changed = true);
    }

    void LateUpdate()
    {
        if (changed)
        {
            changed = false;
            saveData.Save();
        }
    }

    public void ResolutionDropdown(int index)
    {
        resIndex = index;
        Resolution res = Screen.resolutions[index];
        Screen.SetResolution(res.width, res.height, fullscreen.isOn);
        // Keeps the dropdown in step when the index comes from the save file.
        if (resolution.value != index)
        {
            resolution.value = index;
        }
    }

    public void LoadSFXVolume(float volume)
    {
        sfxVolumeRTPC.SetGlobalValue(volume);
    }

    private void ApplyFov(float value)
    {
        playerCamera.camera.fieldOfView = value;
    }
}
