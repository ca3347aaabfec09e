// Stand-in for Amplify Color's camera effect: keeps its exposure, blend amount and LUT textures.
using UnityEngine;

public class AmplifyColorEffect : MonoBehaviour
{
    public float Exposure = 1f;
    public float BlendAmount = 0f;
    public Texture LutTexture;
    public Texture LutBlendTexture;
}
