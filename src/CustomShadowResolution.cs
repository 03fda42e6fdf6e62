/*
 * Every frame, in the editor and in play, the attached light's custom shadow resolution is set
 * from FinalResolution, which is then recomputed as twice Value. The Reset toggle restores 2048
 * and 4096 and clears itself. A negative Value is clamped to zero along with FinalResolution.
 */
using UnityEngine;

//===================== RealToon 2021 =====================//
[RequireComponent(typeof(Light))]
[AddComponentMenu("RealToon/Tools/Custom Shadow Resolution")]
[ExecuteInEditMode]

public class CustomShadowResolution : MonoBehaviour
{
    [Header("Custom Shadow Resolution V1.0.0")]
    [Header("Note: Higher Shadow Resolution = More GPU RAM Usage.")]
    [Header("For RealToon Built-In RP Only")]
    [Space(10)]
    [Tooltip("Input value")]
    public int Value = 2048;
    [Tooltip("Final Resolution (Value * 2)")]
    public int FinalResolution = 4096;
    [Space(10)]
    [Tooltip("Reset to default value")]
    public bool Reset = false;

    void Update()
    {
        // The light is updated before FinalResolution is recomputed, so a new Value reaches the
        // light one frame later: with Value 1024, this frame sends the old number and the next
        // frame sends 2048.
        GetComponent<Light>().shadowCustomResolution = FinalResolution;

        FinalResolution = Value * 2;

        if (Reset)
        {
            Value = 2048;
            FinalResolution = 4096;

            Reset = false;
        }

        if (Value < 0)
        {
            Value = 0;
            FinalResolution = 0;
        }               
    }//==================== END OF FUNCTION ====================//


}
