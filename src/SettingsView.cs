/*
 * Each time the settings panel is enabled, this copies the current values from
 * SettingsController.Instance.ss into its toggles and sliders. The controls therefore show the
 * stored state even if settings changed while the panel was closed.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsView : MonoBehaviour
{
    [SerializeField] private ToggleSettingsView soundToggle;
    [SerializeField] private ToggleSettingsView fogToggle;
    [SerializeField] private ToggleSettingsView colorCorrectionToggle;
    [SerializeField] private ToggleSettingsView reflectionsToggle;
    [SerializeField] private Slider waterQualitySlider;
    [SerializeField] private Slider sensitivitySlider;
    [SerializeField] private Slider cameraFarSlider;
    [SerializeField] private Slider graphicsQualitySlider;

    private void OnEnable()
    {
        soundToggle.IsOn = SettingsController.Instance.ss.Sound;
        fogToggle.IsOn = SettingsController.Instance.ss.Fog;
        colorCorrectionToggle.IsOn = SettingsController.Instance.ss.ColorCorrection;
        reflectionsToggle.IsOn = SettingsController.Instance.ss.WaterReflection;
        // Setting Slider.value clamps it to the slider's range and raises onValueChanged when the
        // value changes, so any handler attached to these sliders runs with the loaded value.
        waterQualitySlider.value = SettingsController.Instance.ss.WaterQuality;
        sensitivitySlider.value = SettingsController.Instance.ss.Sensitivity;
        cameraFarSlider.value = SettingsController.Instance.ss.CameraFarPlane;
        graphicsQualitySlider.value = SettingsController.Instance.ss.GraphicsQuality;
    }
}
