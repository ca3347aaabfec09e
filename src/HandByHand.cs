/*
 * Runs a hand-holding walk between the player and the companion. Init caches the two hand anchors
 * under handByhandNode and leaves the component disabled. BeginInteraction sets the player's flags
 * and speed, aims one hand IK of each character at those anchors, and enables the component.
 * Update then keeps the node between both chests, eases the IK weight and speed, and adds time to
 * GameStats. Once the player's handByHand flag clears or a cinematic starts, Update calls
 * StopInteraction, which clears the targets and disables the component again.
 */
using UnityEngine;

public class HandByHand : MonoBehaviour
{
    public float crossFade;
    public float lerpSpeed;
    public float bringByHandMaxDistance;
    public float handByHandSpeed;
    public float ikWeight;

    public Transform handByhandNode;

    private Transform ariannHand;
    private Transform teseoHand;
    private Teseo player;
    private Arianna arianna;
    public float minPressTime = 0.2f;


    /// <summary>
    /// Must run before BeginInteraction. The node's first child becomes the player's hand anchor
    /// and the second the companion's, so child order in the hierarchy matters.
    /// </summary>
    public void Init(Teseo player, Arianna companion)
    {
        this.player = player;
        arianna = companion;

        teseoHand = handByhandNode.GetChild(0);
        ariannHand = handByhandNode.GetChild(1);

        this.enabled = false;
    }

    public void BeginInteraction()
    {
        // The enabled flag doubles as the "interaction running" state, so calling this again while
        // active does nothing.
        if (!enabled)
        {
            player.handByHand = true;
            player.clampedSpeed = handByHandSpeed;
            player.ResetLockOn();
            player.companion.forceFollow = false;

            // The weight starts at zero so the hands blend in through UpdateIKWeight instead of
            // snapping. Only the player's right hand and the companion's left hand get targets.
            ikWeight = 0f;
            SetIK(player.handsIK, null, teseoHand);
            SetIK(arianna.ikHands, ariannHand, null);

            player.SheathWeapon();
            player.SetAction(PlayerAction.ACT_HandNormal);

            enabled = true;
        }
    }

    public void StopInteraction()
    {
        // Flag and speed are reset even when not running. IK and the weapon are restored only when
        // the component was enabled.
        player.handByHand = false;
        player.clampedSpeed = 1f;
        ikWeight = 0f;

        if (enabled)
        {
            SetIK(player.handsIK, null, null);
            SetIK(arianna.ikHands, null, null);

            player.UnsheathWeapon();
            enabled = false;
        }
    }

    public void UpdateIKWeight()
    {
        // Iterate IK weight
        if (player.handByHand)
        {
            if (!player.meleeManager.hasWeapons)
            {
                // The lerp factor 2*deltaTime moves a fixed fraction per frame; at 60 fps the
                // first step from 0 gives about 0.033. Holding any weapon fades the weight back
                // toward 0.
                ikWeight = Mathf.Lerp(ikWeight, 1, 2 * Time.deltaTime);
            }
            else
            {
                ikWeight = Mathf.Lerp(ikWeight, 0, 2 * Time.deltaTime);
            }

            player.handsIK.rightHandWeight = ikWeight;
            arianna.ikHands.leftHandWeight = ikWeight;
        }
    }

    void SetIK(IKHands hands, Transform lh, Transform rh)
    {
        hands.leftHandTarget = lh;
        hands.rightHandTarget = rh;
        hands.leftHandWeight = ikWeight;
        hands.rightHandWeight = ikWeight;
    }

    void Update()
    {
        if (player.handByHand &&
            !player.cinematic)
        {
            // Position handByHand node between Teseo and Arianna
            Transform chest = player.animator.GetBoneTransform(HumanBodyBones.Chest);
            Transform ariannaChest = arianna.animator.GetBoneTransform(HumanBodyBones.Chest);
            // crossFade picks the point between the chests: 0 is the companion's chest, 1 the
            // player's, 0.5 the midpoint.
            Vector3 target = Vector3.Lerp(ariannaChest.position, chest.position, crossFade);
            handByhandNode.position = Vector3.Lerp(handByhandNode.position, target, Time.deltaTime * lerpSpeed);

            UpdateIKWeight();

            // Gradually set speed
            if (player.companion.animator.GetInteger(AnimatorStatics.ReadyToMove) != 0)
            {
                // Speed climbs toward handByHandSpeed while the companion's ReadyToMove is
                // non-zero and decays toward 0 otherwise, holding the player back.
                player.clampedSpeed = Mathf.Lerp(player.clampedSpeed, handByHandSpeed, 5 * Time.deltaTime);
            }
            else
            {
                player.clampedSpeed = Mathf.Lerp(player.clampedSpeed, 0, 2 * Time.deltaTime);
            }

            GameStats.Inc(GameStats.StatType.Handbyhand, Time.deltaTime);
        }
        else
        {
            StopInteraction();
        }
    }
}
