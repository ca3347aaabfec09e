/*
 * Applies one of three Beautify and post-processing profile pairs to this camera according to
 * GameSettings.qualitySettings, and focuses Beautify's depth of field on a fixed target.
 */
using BeautifyEffect;
using UnityEngine;
using UnityEngine.PostProcessing;

public class CameraPerfSettings : MonoBehaviour {

    public BeautifyProfile              B_low;
    public BeautifyProfile              B_medium;
    public BeautifyProfile              B_high;

    public PostProcessingProfile        P_low;
    public PostProcessingProfile        P_medium;
    public PostProcessingProfile        P_high;

    public Beautify                     beautify_component;
    public PostProcessingBehaviour      postprocess_component;

    /// <summary>
    /// If left empty, OnEnable fills it with the object tagged Player; every quality level focuses
    /// on it.
    /// </summary>
    [SerializeField]
    private GameObject                  Dof_Target;


    void                                Start()
    {
        beautify_component      = GetComponent<Beautify>();
        postprocess_component   = GetComponent<PostProcessingBehaviour>();
        // Applied again here once both components have been fetched from this GameObject.
        ApplyQualitySettings();
    }

    void                                OnEnable()
    {
        if (Dof_Target == null)
        {
            Dof_Target          = GameObject.FindGameObjectWithTag("Player");
        }
        // OnEnable runs before Start, so on first enable this call relies on component fields
        // already set in the inspector.
        ApplyQualitySettings();
    }

    /// <summary>
    /// Level 0 picks the low profiles and 1 the medium ones; 2 and any other value pick high.
    /// Autofocus is turned off in every case so Dof_Target is the focus.
    /// </summary>
    public void                         ApplyQualitySettings()
    {
        switch (GameSettings.qualitySettings)
        {
            case 0:
                beautify_component.profile              = B_low;
                beautify_component.depthOfFieldAutofocus = false;
                beautify_component.depthOfFieldTargetFocus = Dof_Target.transform;
                postprocess_component.profile           = P_low;
                break;
            case 1:
                beautify_component.profile              = B_medium;
                beautify_component.depthOfFieldAutofocus = false;
                beautify_component.depthOfFieldTargetFocus = Dof_Target.transform;
                postprocess_component.profile           = P_medium;
                break;
            case 2:
            default:
                beautify_component.profile              = B_high;
                beautify_component.depthOfFieldAutofocus = false;
                beautify_component.depthOfFieldTargetFocus = Dof_Target.transform;
                postprocess_component.profile           = P_high;
                break;
        }
    }
}
