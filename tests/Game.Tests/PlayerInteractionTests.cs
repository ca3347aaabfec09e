/*
 * Drives player interactions through the Interact and Arianna inputs: choosing and running the
 * nearest climb reaction, riding a ladder between two LadderAction triggers, and carrying the
 * lifeless companion. Reaction builds an Interactable trigger linked to an InteractObject
 * component, Point supplies empty target transforms, and Lifeless lays the companion down. Each
 * test then presses input, steps time and checks the player's flags, collider, gravity and
 * animator state. Some states, such as Grabbing and Dropping, are played directly with
 * animator.Play before the checks that follow them.
 */
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlayerInteractionTests : PlayerTestBase
    {
        // An Interactable trigger (3 m box) at position whose reaction is T, set up by configure before it wakes.
        static T Reaction<T>(Vector3 position, System.Action<T> configure = null, Quaternion? rotation = null) where T : InteractObject
        {
            // Assigned inside the Build callback; interactObject is linked before configure runs,
            // so configure sees a reaction that is already attached.
            T reaction = null;
            Engine.Build(() =>
            {
                var interactable = InteractFixture.Trigger<Interactable>(position, new Vector3(3f, 3f, 3f));
                // A null rotation means identity; a yaw turns the trigger away from the player,
                // which the facing test relies on.
                interactable.transform.rotation = rotation ?? Quaternion.identity;
                reaction = interactable.gameObject.AddComponent<T>();
                interactable.interactObject = reaction;
                configure?.Invoke(reaction);
            });
            return reaction;
        }

        /// <summary>
        /// An empty named Transform whose only use is as a position for climb and ladder targets.
        /// </summary>
        static Transform Point(Vector3 position) => new GameObject("Target") { transform = { position = position } }.transform;

        [Fact]
        public void InteractStartsTheClosestReactionAndTheClimbMatchesTheHandToTheLedge()
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            // This reaction lies about 0.78 m from the origin horizontally (square root of 0.25
            // plus 0.36), against about 1.30 m for the second one (square root of 0.25 plus 1.44),
            // so it must be the nearest.
            var near = Reaction<ClimbWall>(new Vector3(0.5f, 1f, 0.6f), w => { w.animationToPlay = "ClimbUp"; w.target = Point(new Vector3(0f, 2f, 1.2f)); });
            Reaction<ClimbWall>(new Vector3(-0.5f, 1f, 1.2f), w => { w.animationToPlay = "ClimbUp"; w.target = Point(new Vector3(0f, 3f, 3f)); });
            Step(2);
            Assert.Same(near.GetComponent<Interactable>(), player.nearestInteractable);

            InputDevice.Press("Interact");
            // While climbing, the capsule is a trigger and gravity is off; both are expected back
            // once the climb has finished 2 s later.
            Step(10);
            Assert.True(player.climbing);
            Assert.True(player.capsuleCollider.isTrigger);
            Assert.False(player._rigidbody.useGravity);
            StepSeconds(0.5f);
            Assert.Equal(0.8f, player.transform.position.y, 2);
            Assert.Equal(1.0f, player.transform.position.z, 2);

            StepSeconds(1.5f);
            Assert.False(player.climbing);
            Assert.False(player.capsuleCollider.isTrigger);
            Assert.True(player._rigidbody.useGravity);
            // Masking with ACT_Interact isolates that one bit, so other flags stored in
            // ActionFlags do not affect the comparison.
            Assert.Equal(PlayerAction.ACT_Interact, (PlayerAction)GameController.instance.GetLevelVariable("ActionFlags").IntValue & PlayerAction.ACT_Interact);
        }

        [Fact]
        public void AReactionThePlayerDoesNotFaceIsNotOffered()
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            // Close and straight ahead like an offered reaction; only the 30 degree yaw differs,
            // so the null result comes from facing.
            Reaction<ClimbWall>(new Vector3(0f, 1f, 0.6f), w => w.animationToPlay = "ClimbUp", Quaternion.Euler(0f, 30f, 0f));
            Step(2);
            Assert.Null(player.nearestInteractable);
        }

        [Theory]
        [InlineData(false, -1f, "ExitLadderBottom")]
        [InlineData(true, 1f, "ExitLadderTop")]
        public void TheLadderIsClimbedOnFromTheBottomAndLeftAtEitherEnd(bool top, float vertical, string exit)
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            // The bottom end carries the enter animation and a target at z 0.6; the top end at y 6
            // has only an exit, of type FromTop.
            Reaction<LadderAction>(new Vector3(0f, 1f, 0.5f), l =>
            {
                l.enterAnimation = "EnterLadderBottom";
                l.exitAnimation = "ExitLadderBottom";
                l.enterTarget = Point(new Vector3(0f, 0f, 0.6f));
            });
            Reaction<LadderAction>(new Vector3(0f, 6f, 0.5f), l =>
            {
                l.exitAnimation = "ExitLadderTop";
                l.exitType = LadderAction.ExitType.FromTop;
            });
            Step(2);
            InputDevice.Press("Interact");
            StepSeconds(1.5f);
            Assert.True(player.usingLadder);
            Assert.True(player.animator.GetCurrentAnimatorStateInfo(0).IsName("Ladder"));
            Assert.Equal(0.6f, player.transform.position.z, 2);
            // Damage still applies while on the ladder; the check follows the message with no step
            // in between.
            player.SendMessage("TakeDamage", new Damage { value = 5, ignoreDefense = true, attackID = 900 });
            Assert.Equal(20, player.currentHealth);

            // In the top case the player is moved to 5 m, near the top trigger at 6 m, so pushing
            // Vertical up reaches the top exit; the bottom case pushes down from where it stands.
            if (top) player.transform.position = new Vector3(0f, 5f, 0.6f);
            InputDevice.SetAxis("Vertical", vertical);
            Step(3);
            Assert.True(player.animator.GetCurrentAnimatorStateInfo(0).IsName(exit));
            StepSeconds(1.5f);
            Assert.False(player.usingLadder);
            Assert.False(player.capsuleCollider.isTrigger);
        }

        // The companion lifeless on the ground half a metre ahead, settled in her Grounded pose.
        static Arianna Lifeless(Teseo player)
        {
            var companion = player.companion;
            companion.transform.position = new Vector3(0f, 0f, 0.5f);
            companion.SetLifeless();
            StepSeconds(2.2f);
            return companion;
        }

        [Fact]
        public void TheAriannaButtonPicksUpTheLifelessCompanionCarriesHerInHandAndPutsHerDownOnRelease()
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            var companion = Lifeless(player);
            InputDevice.Hold("Arianna");
            Step(2);
            Assert.True(player.isCarrying);
            Assert.True(player.animator.GetBool("Carry"));

            // Grabbing is played directly, and the carry is expected to be complete within the
            // following second.
            player.animator.Play("Grabbing");
            StepSeconds(1f);
            Assert.True(player.actionCarry.isCarryingCompanion);
            Assert.False(companion.capsuleCollider.enabled);
            Assert.Equal(1, companion.animator.GetInteger("Carried"));
            Transform left = player.animator.GetBoneTransform(HumanBodyBones.LeftHand), right = player.animator.GetBoneTransform(HumanBodyBones.RightHand);
            // The companion must end within 0.4 m of the midpoint between the two hand bones, that
            // is, held between the hands.
            Assert.True(Vector3.Distance(companion.transform.position, Vector3.Lerp(right.position, left.position, 0.5f)) < 0.4f);

            InputDevice.Release("Arianna");
            Step(2);
            Assert.Equal(0, player.animator.GetInteger("ActionState"));
            player.animator.Play("Dropping");
            StepSeconds(1f);
            Assert.False(player.isCarrying);
            // Carried reads 1 while held and 2 after a put-down by release.
            Assert.Equal(2, companion.animator.GetInteger("Carried"));
        }

        [Fact]
        public void AHitWhileCarryingDropsTheCompanion()
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            var companion = Lifeless(player);
            InputDevice.Hold("Arianna");
            Step(2);
            player.animator.Play("Grabbing");
            StepSeconds(1f);
            player.SendMessage("TakeDamage", new Damage { value = 5, ignoreDefense = true, attackID = 900 });
            Assert.False(player.isCarrying);
            Assert.True(companion.capsuleCollider.enabled);
            // A hit instead resets Carried to 0 and re-enables the companion's collider at once,
            // with no step after the damage message.
            Assert.Equal(0, companion.animator.GetInteger("Carried"));
        }
    }
}
