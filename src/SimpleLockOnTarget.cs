/*
 * Places a sprite marker under the player's current lock-on target in each LateUpdate and hides it
 * when there is no target. Running in LateUpdate means it reads the target after Update work in
 * the frame. The marker is counter-scaled by the parent Canvas scale factor and dropped onto
 * ground found by a short downward ray.
 */
using UnityEngine;

public class SimpleLockOnTarget : MonoBehaviour
{
    public SpriteRenderer lockOnDecal;
    public float offset;

    PlayerAimingHelper helper;
    RaycastHit rayHit;
    // Use this for initialization
    void Start()
    {
        helper = Teseo.current.GetComponent<PlayerAimingHelper>();
    }

    // Update is called once per frame
    void LateUpdate()
    {
        UpdateAImImage();
    }

    void UpdateAImImage()
    {
        CapsuleCollider target = helper.GetCurrentTarget();
        // Cancels the canvas scaling: a scale factor of 2 gives a local scale of 0.5.
        float scale = 1 / GetComponentInParent<Canvas>().scaleFactor;
        lockOnDecal.transform.localScale = new Vector3(scale, scale, scale);
        if (target != null)
        {
            Vector3 position = target.bounds.center;
            // Moves from the capsule centre to 0.5 above its bottom; a height of 2 lowers the
            // point by 0.5. A hit within 2 units on the Ground layer then sets the height to the
            // hit point plus offset; otherwise the point stays where it is.
            position.y -= target.height * 0.5f - 0.5f;
            if (Physics.Raycast(position, Vector3.down, out rayHit, 2, LayerMask.GetMask("Ground")))
            {
                position.y = rayHit.point.y + offset;
            }
            lockOnDecal.enabled = true;
            lockOnDecal.transform.position = position;
        }
        else
        {
            lockOnDecal.enabled = false;
        }

    }
}
