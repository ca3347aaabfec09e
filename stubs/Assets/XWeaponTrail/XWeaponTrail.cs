// Stand-in for X-WeaponTrail: Activate/Deactivate switch the trail's object on and off; no mesh is drawn.
using UnityEngine;

namespace Xft
{
    public class XWeaponTrail : MonoBehaviour
    {
        public void Activate()
        {
            gameObject.SetActive(true);
        }

        public void Deactivate()
        {
            gameObject.SetActive(false);
        }
    }
}
