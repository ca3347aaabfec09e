using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Invector
{
    public abstract class vCharacter : MonoBehaviour
    {
        [Header("--- Health & Stamina ---")]
        public int maxHealth = 10;                              // max life of character - used to recover the currentHealth after respawn Ex: currentHealth = maxHealth;
        public int currentHealth;                                   // current life of character, used to reduce the current life
        public float maxStamina = 200f;                               // max stamina of character
        public float healthRecovery;                               // Amount of health that will recover
        public float healthRecoveryDelay;                          // delay time to start the health recovery
        public float staminaRecoveryNormal = 1.2f;
        public float staminaRecoveryWhileBlocking = 1.2f;

        public float currentStamina;
        public bool isPlayer;
        public bool lockMovement;                                   // lock the character to look to another direction
        public bool immunity;                                       // force immunity for any damage       
        public bool cinematic;
        protected float currentHealthRecoveryDelay;
        public bool killedByFloor;
        public bool noDamage { get; set; }

        protected bool recoveringStamina, canRecovery;              // stamina recovery checkers
        protected bool deadTriggered;                               // make sure the die animation only trigger once
        [System.NonSerialized]
        public float staminaRecoveryDelay;                       // used for internal reference [do not edit this field]

        [Header("--- Flags ---")]
        public bool respawnable = true;
        public bool affectedByTraps = true;
        [System.NonSerialized]
        public Transform cachedTransform;   // cached transform of the character
        [System.NonSerialized]
        public CapsuleCollider capsuleCollider; // cached collider of the character
        [System.NonSerialized]
        public Animator animator; // cached animator of the character
        [System.NonSerialized]
        public bool isDead;         // check if the character is dead - used on triggers
        [System.NonSerialized]
        public bool dashing;        // check if the character is dashing - with force
        [System.NonSerialized]
        public bool rolling;        // check if the character is rolling
        [System.NonSerialized]
        public bool climbing;
        [System.NonSerialized]
        public bool usingLadder;        // check if the character is using ladder
        [System.NonSerialized]
        public bool usingRope;        // check if the character is using rope
        [System.NonSerialized]
        public bool reloading;      // check if the character is reloading the weapón
        [System.NonSerialized]
        public bool inAttack;       // check if the character is attacking
        [System.NonSerialized]
        public bool hitReaction;    // check if the character is reaction attacking
        [System.NonSerialized]
        public bool hitRecoil;    // check if the character is reaction attacking
        [System.NonSerialized]
        public bool blocking;       // check if the character is blocking the attack
        [System.NonSerialized]
        public bool stunned;        // check if the character is stuned 
        [System.NonSerialized]
        public bool strafing;       // check if the character is in strafing movement
        [System.NonSerialized]
        public bool onGround;       // check if the character is on the ground
        [System.NonSerialized]
        public bool stopMove;       // use this bool to stop the character  
        [System.NonSerialized]
        public bool fastRotation;       // check this bool to activate fast rotation
        [System.NonSerialized]
        public bool sheatingWeapons;       // check if is doing the sheating movement
        [System.NonSerialized]
        public bool disarm;       // check if is doing the disarm movement of a weapon
        [System.NonSerialized]
        public bool sprinting;
        [System.NonSerialized]
        public bool canMove;
        [System.NonSerialized] public int customAction;
        [System.NonSerialized] public int exitLadder;
        [System.NonSerialized]
        public float groundDistance;
        protected AnimatorStateInfo baseLayerInfo;
        public bool disableAttack;


        public Transform GetTransform
        {
            get
            {
                return base.transform;
            }
        }

        public event Action onDeadEvent;

        public virtual Vector3 Center
        {
            get
            {
                return cachedTransform.position;
            }
        }

        public int HitAttackID
        {
            get
            {
                return hitAttackID;
            }
        }

        // Get Impact info from weapons and etc.        
        protected int hitAttackID = -1; // <= -1 = no impact,   0 = default reaction, > 0 = custom reactions
        protected HittEffectInfo hitInfo = new HittEffectInfo();   // use this variable to send extra information to CharacterReaction        

        List<TrapDamage> trapDamages = new List<TrapDamage>(4);

        public void SetImmunity()
        {


            immunity = true;

        }

        public void ResetImmunity()
        {
            immunity = false;

        }

        public virtual vCharacter companionCharacter
        {
            get
            {
                return null;
            }
        }

        # region Health & Stamina IEnumerator

        /// <summary>
        /// Reduce the stamina value over time
        /// </summary>
        /// <param name="value">Cost value</param>
        /// <param name="accumulative"> Reduce once or over time </param>
        /// <param name="deltaTime">DeltaTime</param>
        public void ReduceStamina(float value, bool accumulative, float deltaTime = 0f)
        {

            if (accumulative)
                currentStamina -= value * deltaTime;
            else
                currentStamina -= value;
            if (currentStamina < 0)
                currentStamina = 0;
        }

        /// <summary>
        /// Reduce the health of the character
        /// </summary>
        /// <param name="value">Value to reduce</param>
        public void ReduceHealth(int value)
        {
            if (noDamage) return;

            currentHealth -= value;

            if (currentHealth < 0)
                currentHealth = 0;
        }

        /// <summary>
        /// Increment health value
        /// </summary>
        /// <param name="value">Value to increment</param>
        public void IncrementHealth(int value)
        {
            currentHealth += value;
            if (currentHealth > maxHealth)
                currentHealth = maxHealth;
        }

        /// <summary>
        /// Set the current health to zero
        /// </summary>
        public void Die()
        {
            currentHealth = 00;
        }
        /// <summary>
        /// Start the recovery of stamina
        /// </summary>
        public void StaminaRecovery(bool blocking, float deltaTime)
        {
            if (staminaRecoveryDelay > 0)
            {
                staminaRecoveryDelay -= deltaTime;
            }
            else if (currentStamina < maxStamina)
            {
                if (!blocking)
                    currentStamina += staminaRecoveryNormal * deltaTime;
                else
                    currentStamina += staminaRecoveryWhileBlocking * deltaTime;
                if (currentStamina > maxStamina)
                    currentStamina = maxStamina;
            }
        }

        /// <summary>
        /// Check if is dead or can't take damage.
        /// </summary>
        /// <returns></returns>
        public bool IsDead()
        {
            return currentHealth <= 0 || isDead;
        }

        public bool IsAlive
        {
            get { return currentHealth > 0 && !isDead; }
        }

        public bool IsRolling(float moveTime)
        {
            return rolling && baseLayerInfo.normalizedTime < moveTime;
        }

        #endregion
        /// <summary>
        /// Revive the character, restart animator, and health values
        /// </summary>
        public void Revive()
        {
            animator.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
            animator.updateMode = AnimatorUpdateMode.Normal;
            currentHealth = maxHealth;
            currentStamina = maxStamina;
            recoveringStamina = false;
            currentHealthRecoveryDelay = 0f;
            staminaRecoveryDelay = 0f;
            isDead = false;
            deadTriggered = false;
            RemoveTrapDamages();
            ResetImmunity();
        }

        public void CheckHealth()
        {
            if (currentHealth <= 0 && !isDead)
            {
                isDead = true;
                OnDead();
            }
        }

        public virtual void SetLookAtTarget(Transform targetToLook)
        {

        }

        public virtual void OnAttackEnter(AttackParams attackParams)
        {

        }

        public virtual void StartAttack()
        {
            inAttack = true;
            if (isPlayer)
            {
                animator.SetBool(AnimatorStatics.InputWindow, true);
            }
        }

        public virtual void FinishAttack()
        {
            inAttack = false;
            if (isPlayer)
            {
                animator.SetBool(AnimatorStatics.InputWindow, false);
            }
        }

        public virtual void OnDead()
        {
            RemoveTrapDamages();
            if (onDeadEvent != null)
                onDeadEvent();
        }

        public virtual void OnFinishedDeadAnimation()
        {

        }

        public virtual void ResetOnSave()
        {


        }

        public virtual void OnWeaponChanged()
        {

        }


        public virtual void StartCinematic(bool reset)
        {

        }

        public virtual void EndCinematic()
        {

        }

        public void AddTrapDamage(TrapDamage trapDamage)
        {
            trapDamages.Add(trapDamage);
        }

        public void RemoveDamage(TrapDamage trapDamage)
        {
            trapDamages.Remove(trapDamage);
            trapDamage.OnRemove();
        }

        public void RemoveDamage(int trapID)
        {
            for (int i = 0; i < trapDamages.Count; i++)
            {
                if (trapDamages[i].trapID == trapID)
                {
                    trapDamages[i].OnRemove();
                    trapDamages.RemoveAt(i);
                    break;
                }
            }
        }

        public void DisableEnemyCollisions()
        {
            Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Enemy"), true);
        }

        public void EnableEnemyCollisions()
        {
            Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Enemy"), false);
        }

        protected void RemoveTrapDamages()
        {
            for (int i = 0; i < trapDamages.Count; i++)
            {
                if (trapDamages[i] != null)
                {
                    trapDamages[i].OnRemove();
                }
            }

            trapDamages.Clear();
        }

    }




}
