/*
 * Switches a set of character renderers to one boost material and back again. Activate gives every
 * listed renderer boostMaterial, then plays boostStart if it is set and not already playing.
 * Deactivate puts back the stored per-part originals. The two methods share no state beyond the
 * serialized references, so calling either one twice in a row changes nothing further. Every
 * renderer field and meshPlayer must be assigned, because neither method checks for null.
 */
using UnityEngine;
public class AttackBoost : MonoBehaviour
{
    public SkinnedMeshRenderer[] meshPlayer;
    public MeshRenderer meshForearm;
    public MeshRenderer meshHelm;
    public MeshRenderer meshBootLeft;
    public MeshRenderer meshBootRight;
    public SkinnedMeshRenderer meshCape1;
    public SkinnedMeshRenderer meshCape2;
    public SkinnedMeshRenderer meshPlatok;
    public MeshRenderer meshShulder;

    public Material originalMaterial;
    public Material originalMaterialForearm;
    public Material originalMaterialHelm;
    public Material originalMaterialBoots;
    public Material originalMaterialCape1;
    public Material originalMaterialCape2;
    public Material originalMaterialPlatok;
    public Material originalMaterialShulder;
    public Material boostMaterial;

    public Interactor boostStart;

    void Start()
    {

    }

    public void Activate()
    {
        //Material modification
        for (int i = 0; i < meshPlayer.Length; i++)
        {
            meshPlayer[i].material = boostMaterial;
        }
        meshForearm.material = boostMaterial;
        meshHelm.material = boostMaterial;
        meshBootLeft.material = boostMaterial;
        meshBootRight.material = boostMaterial;
        meshCape1.material = boostMaterial;
        meshCape2.material = boostMaterial;
        meshPlatok.material = boostMaterial;
        meshShulder.material = boostMaterial;
        // The interactor is optional and is only started when idle, so repeated activations do not
        // restart it mid-play.
        if (boostStart != null && !boostStart.isPlaying)
        {
            boostStart.Play();
        }
    }

    public void Deactivate()
    {
        //Material modification
        for (int i = 0; i < meshPlayer.Length; i++)
        {
            // Every body renderer in meshPlayer gets the same originalMaterial back, so any
            // per-renderer material in use before Activate is not recovered.
            meshPlayer[i].material = originalMaterial;
        }
        meshForearm.material = originalMaterialForearm;
        meshHelm.material = originalMaterialHelm;
        // Both boots restore from the single originalMaterialBoots; there is no separate left and
        // right original.
        meshBootLeft.material = originalMaterialBoots;
        meshBootRight.material = originalMaterialBoots;
        meshCape1.material = originalMaterialCape1;
        meshCape2.material = originalMaterialCape2;
        meshPlatok.material = originalMaterialPlatok;
        meshShulder.material = originalMaterialShulder;
    }
}
