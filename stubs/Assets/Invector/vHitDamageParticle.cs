// Stand-in for Invector's vHitDamageParticle: receives TriggerHitParticle/TriggerDeadParticle and spawns the effect named by the hit.
using System.Collections.Generic;
using UnityEngine;

namespace Invector
{
    public class vHitDamageParticle : MonoBehaviour
    {
        public GameObject defaultHitEffect;
        public List<HitEffect> customHitEffects = new List<HitEffect>();
        // Spawned on death; without one, death uses the hit effect of the killing blow.
        public GameObject deadEffect;

        public void TriggerHitParticle(HittEffectInfo hitInfo)
        {
            Spawn(HitPrefab(hitInfo.hitName), hitInfo);
        }

        public void TriggerDeadParticle(HittEffectInfo hitInfo)
        {
            Spawn(deadEffect != null ? deadEffect : HitPrefab(hitInfo.hitName), hitInfo);
        }

        GameObject HitPrefab(string hitName)
        {
            if (!string.IsNullOrEmpty(hitName))
            {
                HitEffect custom = customHitEffects.Find(e => e != null && e.hitName == hitName);
                if (custom != null && custom.hitPrefab != null)
                {
                    return custom.hitPrefab;
                }
            }
            return defaultHitEffect;
        }

        void Spawn(GameObject prefab, HittEffectInfo hitInfo)
        {
            if (prefab != null)
            {
                Instantiate(prefab, hitInfo.position, hitInfo.rotation);
            }
        }
    }
}
